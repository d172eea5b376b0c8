// Stand-in for FlyCapture2Managed (FLIR / Point Grey FlyCapture2 SDK): the bus manager and the
// camera classes SyreMex's CameraPGR.cs calls. They hand every call to the one simulated camera
// on the bus (SimulatedCamera.cs). Failures are thrown as exceptions, as CameraPGR expects.
using System;
using System.Collections.Generic;

namespace FlyCapture2Managed
{
    /// <summary>Enumerates the cameras on the bus: here the one simulated camera.</summary>
    public class ManagedBusManager
    {
        private static readonly List<KeyValuePair<ManagedCallbackType, EnumCallback>> s_callbacks = new List<KeyValuePair<ManagedCallbackType, EnumCallback>>();

        public uint GetNumOfCameras()
        {
            return 1;
        }

        public ManagedPGRGuid GetCameraFromIndex(uint index)
        {
            if (index >= GetNumOfCameras())
                throw new ArgumentException("Invalid parameter: no camera at index " + index + ".");
            ManagedPGRGuid guid = new ManagedPGRGuid();
            guid.SerialNumber = SimulatedCamera.Device.SerialNumber;
            return guid;
        }

        public InterfaceType GetInterfaceTypeFromGuid(ManagedPGRGuid guid)
        {
            return SimulatedCamera.Find(guid).Interface;
        }

        /// <summary>
        /// Keeps the handler for bus events (reset, arrival, removal) and returns its handle. The
        /// simulated camera stays on the bus, so none of these events happens.
        /// </summary>
        public IntPtr RegisterCallback(EnumCallback callback, ManagedCallbackType type, IntPtr parameter)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");
            lock (s_callbacks)
            {
                s_callbacks.Add(new KeyValuePair<ManagedCallbackType, EnumCallback>(type, callback));
                return new IntPtr(s_callbacks.Count);
            }
        }
    }

    /// <summary>A camera driven through IIDC / Format7 calls (USB).</summary>
    public class ManagedCamera
    {
        private SimulatedCamera m_device;

        internal SimulatedCamera Device
        {
            get
            {
                if (m_device == null)
                    throw new InvalidOperationException("Camera is not connected.");
                return m_device;
            }
        }

        public void Connect(ManagedPGRGuid guid)
        {
            SimulatedCamera device = SimulatedCamera.Find(guid);
            if ((this is ManagedGigECamera) && (device.Interface != InterfaceType.GigE))
                throw new InvalidOperationException("The camera is not a GigE camera.");
            m_device = device;
        }

        public void Disconnect()
        {
            if (m_device != null)
                m_device.StopCapture();
            m_device = null;
        }

        public void Dispose()
        {
            Disconnect();
        }

        public bool IsConnected()
        {
            return m_device != null;
        }

        public CameraInfo GetCameraInfo()
        {
            CameraInfo info = new CameraInfo();
            info.modelName = Device.ModelName;
            info.serialNumber = Device.SerialNumber;
            return info;
        }

        public FC2Config GetConfiguration()
        {
            return Device.GetConfiguration();
        }

        public void SetConfiguration(FC2Config config)
        {
            Device.SetConfiguration(config);
        }

        public Format7Info GetFormat7Info(Mode mode, ref bool supported)
        {
            return Device.GetFormat7Info(mode, ref supported);
        }

        public void GetFormat7Configuration(Format7ImageSettings settings, ref uint packetSize, ref float percentage)
        {
            Device.GetFormat7Configuration(settings, ref packetSize, ref percentage);
        }

        public void SetFormat7Configuration(Format7ImageSettings settings, float percentSpeed)
        {
            Device.SetFormat7Configuration(settings, percentSpeed);
        }

        public CameraProperty GetProperty(PropertyType type)
        {
            return Device.GetProperty(type);
        }

        public CameraPropertyInfo GetPropertyInfo(PropertyType type)
        {
            return Device.GetPropertyInfo(type);
        }

        public void SetProperty(CameraProperty prop)
        {
            Device.SetProperty(prop);
        }

        /// <summary>Number of user memory channels; channel 0 holds the factory defaults.</summary>
        public uint GetMemoryChannelInfo()
        {
            return Device.MemoryChannels;
        }

        public void RestoreFromMemoryChannel(uint channel)
        {
            Device.RestoreFromMemoryChannel(channel);
        }

        public void WriteRegister(uint address, uint value)
        {
            Device.WriteRegister(address, value);
        }

        public void StartCapture()
        {
            Device.StartCapture();
        }

        public void StopCapture()
        {
            Device.StopCapture();
        }

        /// <summary>Waits for the next frame (see FC2Config) and hands it out in image.</summary>
        public void RetrieveBuffer(ManagedImage image)
        {
            Device.RetrieveBuffer(image);
        }
    }

    /// <summary>A GigE Vision camera: the camera calls plus image settings, imaging modes and GigE properties.</summary>
    public class ManagedGigECamera : ManagedCamera
    {
        public GigEConfig GetGigEConfig()
        {
            return Device.GetGigEConfig();
        }

        public void SetGigEConfig(GigEConfig config)
        {
            Device.SetGigEConfig(config);
        }

        public GigEImageSettingsInfo GetGigEImageSettingsInfo()
        {
            return Device.GetGigEImageSettingsInfo();
        }

        public GigEImageSettings GetGigEImageSettings()
        {
            return Device.GetGigEImageSettings();
        }

        public void SetGigEImageSettings(GigEImageSettings settings)
        {
            Device.SetGigEImageSettings(settings);
        }

        public bool QueryGigEImagingMode(Mode mode)
        {
            return SimulatedCamera.Binning(mode) > 0;
        }

        public void SetGigEImagingMode(Mode mode)
        {
            Device.SetImagingMode(mode);
        }

        public void GetGigEImageBinningSettings(ref uint horz, ref uint vert)
        {
            horz = vert = (uint)Device.CurrentBinning;
        }

        /// <summary>Binning is square, 1 or 2; it selects imaging mode Mode0 or Mode1.</summary>
        public void SetGigEImageBinningSettings(uint horz, uint vert)
        {
            if ((horz != vert) || (horz < 1) || (horz > 2))
                throw new ArgumentException("Invalid parameter: binning " + horz + " x " + vert + " is not supported.");
            Device.SetImagingMode(horz == 2 ? Mode.Mode1 : Mode.Mode0);
        }

        public GigEProperty GetGigEProperty(GigEPropertyType type)
        {
            return Device.GetGigEProperty(type);
        }

        public void SetGigEProperty(GigEProperty prop)
        {
            Device.SetGigEProperty(prop);
        }

        public uint ReadGVCPRegister(uint address)
        {
            return Device.ReadGVCPRegister(address);
        }

        public void WriteGVCPRegister(uint address, uint value)
        {
            Device.WriteGVCPRegister(address, value);
        }
    }
}
