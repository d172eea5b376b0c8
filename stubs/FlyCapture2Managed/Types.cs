// Stand-in for FlyCapture2Managed, the .NET wrapper of the FLIR (Point Grey) FlyCapture2 SDK:
// the enums, the settings and information classes, and the image class, with only the members
// SyreMex's CameraPGR.cs uses. Written from those call sites; the values of the enums are this
// stand-in's own. The settings classes are reference types: the camera fills them in place.
using System;
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public delegate void EnumCallback(IntPtr parameter, uint serialNumber);

    public enum InterfaceType { Usb2, Usb3, GigE }

    public enum ManagedCallbackType { BusReset, Arrival, Removal }

    /// <summary>Imaging modes: Mode0 full resolution, Mode1 2 x 2 binning; Mode7 is not offered by the simulated camera.</summary>
    public enum Mode { Mode0 = 0, Mode1 = 1, Mode7 = 7 }

    /// <summary>Pixel formats, bit flags so that a mode can list those it supports in one value.</summary>
    public enum PixelFormat : uint
    {
        PixelFormatMono8 = 0x01,
        PixelFormatMono12 = 0x02,
        PixelFormatMono16 = 0x04,
        PixelFormatRaw8 = 0x08,
        PixelFormatRaw12 = 0x10,
        PixelFormatRaw16 = 0x20,
    }

    public enum PropertyType { Brightness, AutoExposure, Sharpness, Gamma, Shutter, Gain, FrameRate, Temperature }

    public enum GigEPropertyType { HeartbeatTimeout, PacketSize }

    /// <summary>DropFrames hands out the newest frame; BufferFrames the oldest of up to numBuffers kept frames.</summary>
    public enum GrabMode { DropFrames, BufferFrames }

    /// <summary>Identifies a camera on the bus.</summary>
    public class ManagedPGRGuid
    {
        internal uint SerialNumber;
    }

    public class CameraInfo
    {
        public string modelName;
        public uint serialNumber;
    }

    /// <summary>
    /// A camera property (shutter in ms, gain in dB, ...). With absControl the camera takes
    /// absValue, otherwise the integer valueA.
    /// </summary>
    public class CameraProperty
    {
        internal PropertyType type;
        public bool present;
        public bool onOff;
        public bool autoManualMode;
        public bool absControl;
        public bool onePush;
        public float absValue;
        public uint valueA;
    }

    public class CameraPropertyInfo
    {
        public bool present;
        public bool autoSupported;
        public float absMin;
        public float absMax;
        public uint min;
        public uint max;
    }

    public class FC2Config
    {
        public uint numBuffers;
        public GrabMode grabMode;
        /// <summary>Milliseconds RetrieveBuffer waits for a frame; negative waits for ever.</summary>
        public int grabTimeout;
    }

    public class Format7ImageSettings
    {
        public Mode mode;
        public uint offsetX;
        public uint offsetY;
        public uint width;
        public uint height;
        public PixelFormat pixelFormat;
    }

    public class Format7Info
    {
        public uint maxWidth;
        public uint maxHeight;
        public uint offsetHStepSize;
        public uint offsetVStepSize;
        public uint imageHStepSize;
        public uint imageVStepSize;
        public uint pixelFormatBitField;
    }

    public class GigEConfig
    {
        public bool enablePacketResend;
    }

    public class GigEImageSettings
    {
        public uint offsetX;
        public uint offsetY;
        public uint width;
        public uint height;
        public PixelFormat pixelFormat;
    }

    public class GigEImageSettingsInfo
    {
        public uint maxWidth;
        public uint maxHeight;
        public uint pixelFormatBitField;
    }

    public class GigEProperty
    {
        public GigEPropertyType propType;
        public uint value;

        public override string ToString()
        {
            return value.ToString();
        }
    }

    /// <summary>
    /// A frame handed out by RetrieveBuffer: data points at receivedDataSize bytes of unmanaged
    /// memory, valid until ReleaseBuffer (or the next RetrieveBuffer into the same image).
    /// </summary>
    public unsafe class ManagedImage
    {
        public byte* data;
        public uint receivedDataSize;
        private int m_capacity;

        public void ReleaseBuffer()
        {
            if (data != null)
            {
                Marshal.FreeHGlobal((IntPtr)data);
                data = null;
                m_capacity = 0;
            }
        }

        internal void Store(byte[] frame, int length)
        {
            if (m_capacity < length)
            {
                ReleaseBuffer();
                data = (byte*)Marshal.AllocHGlobal(length);
                m_capacity = length;
            }
            Marshal.Copy(frame, 0, (IntPtr)data, length);
            receivedDataSize = (uint)length;
        }
    }
}
