// Stand-in for AdvLib, the ADV video recorder library (outside code): only the members SyreMex's
// ADVWriter calls. It writes its own plain layout, not the real ADV format. All numbers are
// little-endian and strings are BinaryWriter strings (length-prefixed UTF-8):
//   "ADV-STANDIN" (string), format version 1 (int)
//   metadata: count (int), then count pairs of name, value (strings): the named fields first,
//             then the user tags in the order added
//   status section: count (int), then the names of the recorded values (strings) in the order
//             Gain, Gamma, Shutter, CameraOffset (only those switched on)
//   image: width (ushort), height (ushort), camera bits per pixel (byte), image bits per pixel (byte)
//   frames until the end of the file, each: bytes per pixel (byte, 1 or 2), timestamp (long,
//             DateTime ticks UTC), exposure (uint), one float per recorded status value in the
//             order above, then width * height * bytes per pixel pixel bytes as given
using System;
using System.Collections.Generic;
using System.IO;

namespace AdvLib
{
    public enum AdvImageData
    {
        PixelDepth8Bit,
        PixelDepth16Bit
    }

    public struct AdvTimeStamp
    {
        public long TicksUtc;

        public static AdvTimeStamp FromDateTime(DateTime d)
        {
            AdvTimeStamp stamp = new AdvTimeStamp();
            stamp.TicksUtc = d.ToUniversalTime().Ticks;
            return stamp;
        }
    }

    public class AdvStatusSectionConfig
    {
        public bool RecordGain;
        public bool RecordGamma;
        public bool RecordShutter;
        public bool RecordCameraOffset;
    }

    public class AdvStatusEntry
    {
        public float Gain;
        public float Gamma;
        public float Shutter;
        public float CameraOffset;
    }

    public class AdvFileMetaData
    {
        public string RecorderName;
        public string RecorderVersion;
        public string RecorderTimerFirmwareVersion;
        public string CameraModel;
        public string CameraSerialNumber;
        public string CameraVendorNumber;
        public string CameraSensorInfo;
        public string CameraSensorResolution;
        public string CameraFirmwareVersion;
        public string CameraFirmwareBuildTime;
        public string CameraDriverVersion;

        internal readonly List<KeyValuePair<string, string>> UserTags = new List<KeyValuePair<string, string>>();

        public void AddUserTag(string name, string value)
        {
            UserTags.Add(new KeyValuePair<string, string>(name, value));
        }

        internal List<KeyValuePair<string, string>> All()
        {
            List<KeyValuePair<string, string>> all = new List<KeyValuePair<string, string>>();
            all.Add(new KeyValuePair<string, string>("RECORDER", RecorderName));
            all.Add(new KeyValuePair<string, string>("RECORDER-VERSION", RecorderVersion));
            all.Add(new KeyValuePair<string, string>("RECORDER-TIMER-FIRMWARE-VERSION", RecorderTimerFirmwareVersion));
            all.Add(new KeyValuePair<string, string>("CAMERA-MODEL", CameraModel));
            all.Add(new KeyValuePair<string, string>("CAMERA-SERIAL-NUMBER", CameraSerialNumber));
            all.Add(new KeyValuePair<string, string>("CAMERA-VENDOR-NUMBER", CameraVendorNumber));
            all.Add(new KeyValuePair<string, string>("CAMERA-SENSOR-INFO", CameraSensorInfo));
            all.Add(new KeyValuePair<string, string>("CAMERA-SENSOR-RESOLUTION", CameraSensorResolution));
            all.Add(new KeyValuePair<string, string>("CAMERA-FIRMWARE-VERSION", CameraFirmwareVersion));
            all.Add(new KeyValuePair<string, string>("CAMERA-FIRMWARE-BUILD-TIME", CameraFirmwareBuildTime));
            all.Add(new KeyValuePair<string, string>("CAMERA-DRIVER-VERSION", CameraDriverVersion));
            all.AddRange(UserTags);
            return all;
        }
    }

    public class AdvImageConfig
    {
        internal ushort Width, Height;
        internal byte CameraBitsPerPixel, ImageBitsPerPixel;

        public void SetImageParameters(ushort width, ushort height, byte cameraBitsPerPixel, byte imageBitsPerPixel)
        {
            Width = width;
            Height = height;
            CameraBitsPerPixel = cameraBitsPerPixel;
            ImageBitsPerPixel = imageBitsPerPixel;
        }
    }

    public class AdvRecorder
    {
        public AdvStatusSectionConfig StatusSectionConfig { get; } = new AdvStatusSectionConfig();
        public AdvFileMetaData FileMetaData { get; } = new AdvFileMetaData();
        public AdvImageConfig ImageConfig { get; } = new AdvImageConfig();

        BinaryWriter m_Writer;

        public void StartRecordingNewFile(string fileName)
        {
            m_Writer = new BinaryWriter(File.Create(fileName));
            m_Writer.Write("ADV-STANDIN");
            m_Writer.Write(1);
            var meta = FileMetaData.All();
            m_Writer.Write(meta.Count);
            foreach (var tag in meta)
            {
                m_Writer.Write(tag.Key ?? "");
                m_Writer.Write(tag.Value ?? "");
            }
            var status = StatusNames();
            m_Writer.Write(status.Count);
            foreach (string name in status) m_Writer.Write(name);
            m_Writer.Write(ImageConfig.Width);
            m_Writer.Write(ImageConfig.Height);
            m_Writer.Write(ImageConfig.CameraBitsPerPixel);
            m_Writer.Write(ImageConfig.ImageBitsPerPixel);
        }

        /// <summary>Frames are stored uncompressed whatever compress asks.</summary>
        public void AddVideoFrame(byte[] pixels, bool compress, AdvImageData imageData, AdvTimeStamp timeStamp, uint exposure, AdvStatusEntry status)
        {
            byte bytesPerPixel = (byte)(imageData == AdvImageData.PixelDepth8Bit ? 1 : 2);
            m_Writer.Write(bytesPerPixel);
            m_Writer.Write(timeStamp.TicksUtc);
            m_Writer.Write(exposure);
            if (StatusSectionConfig.RecordGain) m_Writer.Write(status.Gain);
            if (StatusSectionConfig.RecordGamma) m_Writer.Write(status.Gamma);
            if (StatusSectionConfig.RecordShutter) m_Writer.Write(status.Shutter);
            if (StatusSectionConfig.RecordCameraOffset) m_Writer.Write(status.CameraOffset);
            m_Writer.Write(pixels, 0, ImageConfig.Width * ImageConfig.Height * bytesPerPixel);
        }

        public void StopRecording()
        {
            m_Writer.Close();
            m_Writer = null;
        }

        List<string> StatusNames()
        {
            var names = new List<string>();
            if (StatusSectionConfig.RecordGain) names.Add("Gain");
            if (StatusSectionConfig.RecordGamma) names.Add("Gamma");
            if (StatusSectionConfig.RecordShutter) names.Add("Shutter");
            if (StatusSectionConfig.RecordCameraOffset) names.Add("CameraOffset");
            return names;
        }
    }
}
