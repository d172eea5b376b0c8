// Stand-in for the FLIR (Point Grey) camera that FlyCapture2 drives: ONE simulated monochrome
// camera on the bus, a 1920 x 1200 sensor read out at 12 bits. It keeps its properties with
// their limits (shutter, gain, brightness = black level, gamma, frame rate, auto exposure,
// sharpness, temperature), its Format7 / GigE image settings (mode, size, offset, pixel format,
// checked against the mode's limits and steps), its registers and its link settings, and while
// capturing it delivers generated frames at the set size and pixel format, paced by exposure,
// readout, link speed and frame rate: a banded planet disc whose brightness follows exposure and
// gain, with shot and read noise, black level, gamma, binning, and the frame number drawn in the
// top left corner. It reports itself as a USB 3 camera; the environment variable
// FLYCAPTURE2_SIM_INTERFACE (Usb2, Usb3 or GigE) makes it another kind.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace FlyCapture2Managed
{
    /// <summary>
    /// Imitates a FlyCapture2 camera entirely in memory, with every getter and setter working on
    /// fields guarded by the single m_sync lock, and most setters refusing changes while capturing.
    /// StartCapture schedules the first frame one frame period ahead. RetrieveBuffer then waits on
    /// that lock until the frame is due, skipping frames per the grab mode. It copies the current
    /// settings into a Shot and renders the pixels outside the lock, so property changes made
    /// meanwhile do not alter that frame. AutoExpose then retunes the shutter from the rendered
    /// peak. SetProperty and StopCapture pulse the lock so a waiting RetrieveBuffer rechecks its
    /// deadline or stops.
    /// </summary>
    internal sealed class SimulatedCamera
    {
        public static readonly SimulatedCamera Device = new SimulatedCamera();

        public readonly uint SerialNumber = 19120001;
        public readonly string ModelName = "FlyCapture2 simulated mono camera 1920x1200";
        public readonly InterfaceType Interface;
        public readonly uint MemoryChannels = 1;

        private const uint SensorWidth = 1920, SensorHeight = 1200;
        private const uint ImageHStep = 8, ImageVStep = 2, OffsetHStep = 4, OffsetVStep = 2;
        private const uint AllFormats = 0x3F;        // every PixelFormat value
        private const double MaxPacketBytes = 16384;
        private const uint ByteOrderRegister = 0x1068; // 0: 16-bit pixels low byte first; else high byte first
        private const double LineTimeMs = 0.005, ReadoutOverheadMs = 0.5;
        private const double UsbBytesPerMs = 380000, GigEBytesPerMs = 117000;
        private const double PlanetRadius = 180;       // sensor pixels
        private const double PlanetElectronsPerMs = 400, SkyElectronsPerMs = 0.5, FullWell = 20000;
        private const double ElectronsPerDN = 5, ReadNoiseDN = 2;

        private class Prop
        {
            public bool present, autoSupported, readOnly;
            public float absMin, absMax;
            public uint min, max;
            public bool onOff, autoManualMode, absControl, onePush;
            public float absValue;
            public uint valueA;
        }

        private readonly object m_sync = new object();
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private readonly double[] m_gauss = new double[4096];
        private Dictionary<PropertyType, Prop> m_props;
        private Dictionary<uint, uint> m_registers;
        private readonly Dictionary<uint, uint> m_gvcp = new Dictionary<uint, uint>();
        private Mode m_mode;
        private uint m_offsetX, m_offsetY, m_width, m_height;
        private PixelFormat m_format;
        private float m_percentSpeed;
        private FC2Config m_config;
        private bool m_packetResend;
        private uint m_heartbeat, m_packetSize;
        private bool m_capturing;
        private double m_nextFrameMs;
        private long m_frameNumber;
        private byte[] m_frame = new byte[0];

        private SimulatedCamera()
        {
            InterfaceType type;
            Interface = Enum.TryParse(Environment.GetEnvironmentVariable("FLYCAPTURE2_SIM_INTERFACE"), true, out type) ? type : InterfaceType.Usb3;
            Random random = new Random(1);
            for (int i = 0; i < m_gauss.Length; i++)
                m_gauss[i] = Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
            FactoryDefaults();
        }

        public static SimulatedCamera Find(ManagedPGRGuid guid)
        {
            if ((guid == null) || (guid.SerialNumber != Device.SerialNumber))
                throw new ArgumentException("Invalid parameter: no camera with this GUID is on the bus.");
            return Device;
        }

        /// <summary>Bin factor of an imaging mode, 0 when the camera lacks the mode.</summary>
        public static int Binning(Mode mode)
        {
            return mode == Mode.Mode0 ? 1 : (mode == Mode.Mode1 ? 2 : 0);
        }

        public int CurrentBinning
        {
            get { lock (m_sync) return Binning(m_mode); }
        }

        private static int BytesPerPixel(PixelFormat format)
        {
            return ((format == PixelFormat.PixelFormatMono8) || (format == PixelFormat.PixelFormatRaw8)) ? 1 : 2;
        }

        private double Now
        {
            get { return m_clock.Elapsed.TotalMilliseconds; }
        }

        private static Prop P(float absMin, float absMax, uint min, uint max, float abs, bool absControl, bool onOff, bool autoSupported)
        {
            Prop p = new Prop();
            p.present = true;
            p.absMin = absMin;
            p.absMax = absMax;
            p.min = min;
            p.max = max;
            p.absControl = absControl;
            p.onOff = onOff;
            p.autoSupported = autoSupported;
            p.absValue = abs;
            p.valueA = (uint)Math.Round(min + (abs - absMin) / (absMax - absMin) * (max - min));
            return p;
        }

        /// <summary>Power-up state, also what memory channel 0 restores.</summary>
        private void FactoryDefaults()
        {
            m_props = new Dictionary<PropertyType, Prop>();
            // Black level in 12-bit DN (valueA); absValue in percent of full scale.
            m_props.Add(PropertyType.Brightness, P(0, 255 * 100f / 4095, 0, 255, 16 * 100f / 4095, false, true, false));
            // Auto exposure target, in EV around half of full scale.
            m_props.Add(PropertyType.AutoExposure, P(-2, 2, 0, 1023, 0, false, false, true));
            m_props.Add(PropertyType.Sharpness, P(0, 4095, 0, 4095, 1024, false, true, false));
            m_props.Add(PropertyType.Gamma, P(0.5f, 4, 512, 4095, 1, true, false, false));
            // Shutter in ms.
            m_props.Add(PropertyType.Shutter, P(0.02f, 2000, 1, 4095, 10, true, true, true));
            // Gain in dB.
            m_props.Add(PropertyType.Gain, P(0, 24, 0, 1023, 0, true, true, false));
            // Frame rate in frames per second; the maximum follows the image settings.
            m_props.Add(PropertyType.FrameRate, P(1, 4095, 1, 4095, 30, true, true, true));
            // Temperature, valueA in tenths of a kelvin, read only.
            m_props.Add(PropertyType.Temperature, P(0, 4095, 0, 4095, 0, false, true, false));
            m_props[PropertyType.Temperature].readOnly = true;
            m_registers = new Dictionary<uint, uint>();
            m_registers.Add(ByteOrderRegister, 1);
            m_mode = Mode.Mode0;
            m_offsetX = m_offsetY = 0;
            m_width = SensorWidth;
            m_height = SensorHeight;
            m_format = PixelFormat.PixelFormatMono8;
            m_percentSpeed = 100;
            m_config = new FC2Config();
            m_config.numBuffers = 10;
            m_config.grabMode = GrabMode.DropFrames;
            m_config.grabTimeout = 5000;
            m_heartbeat = 3000;
            m_packetSize = 1400;
        }

        private void RequireIdle()
        {
            if (m_capturing)
                throw new InvalidOperationException("Invalid while the camera is capturing.");
        }

        // ---- Link configuration ----

        public FC2Config GetConfiguration()
        {
            FC2Config config = new FC2Config();
            lock (m_sync)
            {
                config.numBuffers = m_config.numBuffers;
                config.grabMode = m_config.grabMode;
                config.grabTimeout = m_config.grabTimeout;
            }
            return config;
        }

        public void SetConfiguration(FC2Config config)
        {
            if ((config.numBuffers < 1) || (config.numBuffers > 100))
                throw new ArgumentException("Invalid parameter: numBuffers must be 1 to 100.");
            lock (m_sync)
            {
                RequireIdle();
                m_config = new FC2Config();
                m_config.numBuffers = config.numBuffers;
                m_config.grabMode = config.grabMode;
                m_config.grabTimeout = config.grabTimeout;
            }
        }

        // ---- Image settings (Format7 and GigE) ----

        public Format7Info GetFormat7Info(Mode mode, ref bool supported)
        {
            int bin = Binning(mode);
            supported = bin > 0;
            if (!supported)
                return new Format7Info();
            Format7Info info = new Format7Info();
            info.maxWidth = SensorWidth / (uint)bin;
            info.maxHeight = SensorHeight / (uint)bin;
            info.offsetHStepSize = OffsetHStep;
            info.offsetVStepSize = OffsetVStep;
            info.imageHStepSize = ImageHStep;
            info.imageVStepSize = ImageVStep;
            info.pixelFormatBitField = AllFormats;
            return info;
        }

        public void GetFormat7Configuration(Format7ImageSettings settings, ref uint packetSize, ref float percentage)
        {
            lock (m_sync)
            {
                settings.mode = m_mode;
                settings.offsetX = m_offsetX;
                settings.offsetY = m_offsetY;
                settings.width = m_width;
                settings.height = m_height;
                settings.pixelFormat = m_format;
                percentage = m_percentSpeed;
                packetSize = (uint)(MaxPacketBytes * m_percentSpeed / 100);
            }
        }

        public void SetFormat7Configuration(Format7ImageSettings settings, float percentSpeed)
        {
            if ((percentSpeed <= 0) || (percentSpeed > 100))
                throw new ArgumentException("Invalid parameter: packet size percentage " + percentSpeed + " is not in 0 to 100.");
            lock (m_sync)
            {
                RequireIdle();
                Check(settings.mode, settings.offsetX, settings.offsetY, settings.width, settings.height, settings.pixelFormat);
                m_mode = settings.mode;
                m_offsetX = settings.offsetX;
                m_offsetY = settings.offsetY;
                m_width = settings.width;
                m_height = settings.height;
                m_format = settings.pixelFormat;
                m_percentSpeed = percentSpeed;
            }
        }

        /// <summary>Throws unless the geometry and format fit the mode: within the mode's size, on its steps.</summary>
        private void Check(Mode mode, uint offsetX, uint offsetY, uint width, uint height, PixelFormat format)
        {
            bool supported = false;
            Format7Info info = GetFormat7Info(mode, ref supported);
            if (!supported)
                throw new ArgumentException("Invalid parameter: imaging mode " + mode + " is not supported.");
            if ((info.pixelFormatBitField & (uint)format) == 0 || (((uint)format & ((uint)format - 1)) != 0))
                throw new ArgumentException("Invalid parameter: pixel format " + format + " is not supported.");
            if ((width == 0) || (height == 0) || (width % info.imageHStepSize != 0) || (height % info.imageVStepSize != 0))
                throw new ArgumentException("Invalid parameter: image size " + width + " x " + height + " is not a multiple of " + info.imageHStepSize + " x " + info.imageVStepSize + ".");
            if ((offsetX % info.offsetHStepSize != 0) || (offsetY % info.offsetVStepSize != 0))
                throw new ArgumentException("Invalid parameter: offset " + offsetX + ", " + offsetY + " is not a multiple of " + info.offsetHStepSize + ", " + info.offsetVStepSize + ".");
            if (((ulong)offsetX + width > info.maxWidth) || ((ulong)offsetY + height > info.maxHeight))
                throw new ArgumentException("Invalid parameter: image " + offsetX + ", " + offsetY + ", " + width + " x " + height + " exceeds " + info.maxWidth + " x " + info.maxHeight + ".");
        }

        public GigEImageSettingsInfo GetGigEImageSettingsInfo()
        {
            bool supported = false;
            Format7Info info = GetFormat7Info(CurrentMode(), ref supported);
            GigEImageSettingsInfo settingsInfo = new GigEImageSettingsInfo();
            settingsInfo.maxWidth = info.maxWidth;
            settingsInfo.maxHeight = info.maxHeight;
            settingsInfo.pixelFormatBitField = info.pixelFormatBitField;
            return settingsInfo;
        }

        private Mode CurrentMode()
        {
            lock (m_sync)
                return m_mode;
        }

        public GigEImageSettings GetGigEImageSettings()
        {
            GigEImageSettings settings = new GigEImageSettings();
            lock (m_sync)
            {
                settings.offsetX = m_offsetX;
                settings.offsetY = m_offsetY;
                settings.width = m_width;
                settings.height = m_height;
                settings.pixelFormat = m_format;
            }
            return settings;
        }

        public void SetGigEImageSettings(GigEImageSettings settings)
        {
            lock (m_sync)
            {
                RequireIdle();
                Check(m_mode, settings.offsetX, settings.offsetY, settings.width, settings.height, settings.pixelFormat);
                m_offsetX = settings.offsetX;
                m_offsetY = settings.offsetY;
                m_width = settings.width;
                m_height = settings.height;
                m_format = settings.pixelFormat;
            }
        }

        /// <summary>Switches mode (binning); the image becomes the mode's full frame.</summary>
        public void SetImagingMode(Mode mode)
        {
            bool supported = false;
            Format7Info info = GetFormat7Info(mode, ref supported);
            if (!supported)
                throw new ArgumentException("Invalid parameter: imaging mode " + mode + " is not supported.");
            lock (m_sync)
            {
                RequireIdle();
                m_mode = mode;
                m_offsetX = m_offsetY = 0;
                m_width = info.maxWidth;
                m_height = info.maxHeight;
            }
        }

        // ---- GigE link ----

        public GigEConfig GetGigEConfig()
        {
            GigEConfig config = new GigEConfig();
            lock (m_sync)
                config.enablePacketResend = m_packetResend;
            return config;
        }

        public void SetGigEConfig(GigEConfig config)
        {
            // The packet resend flag is only stored and returned; frame delivery here never loses
            // packets, so the setting has no effect on capture.
            lock (m_sync)
                m_packetResend = config.enablePacketResend;
        }

        public GigEProperty GetGigEProperty(GigEPropertyType type)
        {
            GigEProperty prop = new GigEProperty();
            prop.propType = type;
            lock (m_sync)
                prop.value = type == GigEPropertyType.HeartbeatTimeout ? m_heartbeat : m_packetSize;
            return prop;
        }

        /// <summary>Heartbeat timeout 500 to 65535 ms; packet size 576 to 9000 bytes (jumbo frames).</summary>
        public void SetGigEProperty(GigEProperty prop)
        {
            lock (m_sync)
            {
                if (prop.propType == GigEPropertyType.HeartbeatTimeout)
                {
                    if ((prop.value < 500) || (prop.value > 65535))
                        throw new ArgumentException("Invalid parameter: heartbeat timeout " + prop.value + " ms is out of range.");
                    m_heartbeat = prop.value;
                }
                else
                {
                    if ((prop.value < 576) || (prop.value > 9000))
                        throw new ArgumentException("Invalid parameter: packet size " + prop.value + " is out of range.");
                    RequireIdle();
                    m_packetSize = prop.value;
                }
            }
        }

        // ---- Registers and memory channels ----

        public void WriteRegister(uint address, uint value)
        {
            // Any address is accepted and just stored. Of all registers, only ByteOrderRegister is
            // ever read back (when a frame is rendered), so other writes change nothing here,
            // whereas on a real camera a register write acts on the device.
            lock (m_sync)
                m_registers[address] = value;
        }

        public void WriteGVCPRegister(uint address, uint value)
        {
            lock (m_sync)
                m_gvcp[address] = value;
        }

        public uint ReadGVCPRegister(uint address)
        {
            uint value;
            lock (m_sync)
                return m_gvcp.TryGetValue(address, out value) ? value : 0;
        }

        /// <summary>Nothing saves to a user channel, so every channel holds the factory defaults.</summary>
        public void RestoreFromMemoryChannel(uint channel)
        {
            // Channel 0 and channel 1 both reset to FactoryDefaults. A real camera would restore
            // whatever was last saved to a user channel, but nothing here can save one.
            if (channel > MemoryChannels)
                throw new ArgumentException("Invalid parameter: memory channel " + channel + " does not exist.");
            lock (m_sync)
            {
                RequireIdle();
                FactoryDefaults();
            }
        }

        // ---- Properties ----

        public CameraPropertyInfo GetPropertyInfo(PropertyType type)
        {
            lock (m_sync)
            {
                Prop p = m_props[type];
                CameraPropertyInfo info = new CameraPropertyInfo();
                info.present = p.present;
                info.autoSupported = p.autoSupported;
                info.absMin = p.absMin;
                info.absMax = AbsMax(type);
                info.min = p.min;
                info.max = p.max;
                return info;
            }
        }

        private float AbsMax(PropertyType type)
        {
            return type == PropertyType.FrameRate ? (float)(1000 / MinFramePeriodMs()) : m_props[type].absMax;
        }

        public CameraProperty GetProperty(PropertyType type)
        {
            lock (m_sync)
            {
                Prop p = m_props[type];
                CameraProperty c = new CameraProperty();
                c.type = type;
                c.present = p.present;
                c.onOff = p.onOff;
                c.autoManualMode = p.autoManualMode;
                c.absControl = p.absControl;
                c.onePush = p.onePush;
                c.absValue = p.absValue;
                c.valueA = p.valueA;
                if (type == PropertyType.FrameRate)
                    c.absValue = (float)Math.Max(p.absMin, 1000 / FramePeriodMs());
                if (type == PropertyType.Temperature)
                {
                    // Warms from 30 C towards 42 C over the minutes after power-up.
                    double celsius = 30 + 12 * (1 - Math.Exp(-m_clock.Elapsed.TotalMinutes / 5));
                    // The temperature comes from a formula of the time since this object was
                    // created, not from any sensor reading as on a real camera. After 5 minutes it
                    // is about 30 + 12 × 0.63 ≈ 37.6 °C, which gives a valueA of about 3108 in
                    // tenths of a kelvin.
                    c.valueA = (uint)Math.Round((celsius + 273.15) * 10);
                }
                return c;
            }
        }

        /// <summary>
        /// Takes absValue when absControl is set, else valueA; either must lie within the
        /// property's limits. The flags (on/off, auto, one push, abs control) are taken as given.
        /// </summary>
        public void SetProperty(CameraProperty prop)
        {
            lock (m_sync)
            {
                Prop p = m_props[prop.type];
                if (!p.present)
                    throw new InvalidOperationException("Property " + prop.type + " is not present.");
                if (p.readOnly)
                    throw new InvalidOperationException("Property " + prop.type + " is read only.");
                float absMax = AbsMax(prop.type);
                if (prop.absControl)
                {
                    if ((prop.absValue < p.absMin * 0.9999f) || (prop.absValue > absMax * 1.0001f))
                        throw new ArgumentException("Invalid parameter: " + prop.type + " value " + prop.absValue + " is not in " + p.absMin + " to " + absMax + ".");
                    p.absValue = Math.Max(p.absMin, Math.Min(absMax, prop.absValue));
                    p.valueA = (uint)Math.Round(p.min + (p.absValue - p.absMin) / (p.absMax - p.absMin) * (p.max - p.min));
                }
                else
                {
                    if ((prop.valueA < p.min) || (prop.valueA > p.max))
                        throw new ArgumentException("Invalid parameter: " + prop.type + " value " + prop.valueA + " is not in " + p.min + " to " + p.max + ".");
                    p.valueA = prop.valueA;
                    p.absValue = p.absMin + (float)(p.valueA - p.min) / (p.max - p.min) * (p.absMax - p.absMin);
                }
                p.onOff = prop.onOff;
                p.autoManualMode = prop.autoManualMode;
                p.absControl = prop.absControl;
                p.onePush = prop.onePush;
                if (m_capturing)
                {
                    // A shorter frame period takes effect with the next frame.
                    m_nextFrameMs = Math.Min(m_nextFrameMs, Now + FramePeriodMs());
                    Monitor.PulseAll(m_sync);
                }
            }
        }

        // ---- Timing ----

        /// <summary>Shortest frame period the readout and the link allow for the current image, ms.</summary>
        private double MinFramePeriodMs()
        {
            int bin = Binning(m_mode);
            double readout = ReadoutOverheadMs + m_height * bin * LineTimeMs;
            double bytesPerMs = Interface == InterfaceType.GigE
                ? GigEBytesPerMs * m_packetSize / (m_packetSize + 36.0)
                : UsbBytesPerMs * m_percentSpeed / 100;
            double transfer = (double)m_width * m_height * BytesPerPixel(m_format) / bytesPerMs;
            return Math.Max(readout, transfer);
        }

        /// <summary>Frame period: at least the exposure and the readout, and 1 / frame rate when that is on and manual.</summary>
        private double FramePeriodMs()
        {
            double period = Math.Max(MinFramePeriodMs(), m_props[PropertyType.Shutter].absValue);
            Prop rate = m_props[PropertyType.FrameRate];
            if (rate.onOff && !rate.autoManualMode)
                period = Math.Max(period, 1000 / rate.absValue);
            return period;
        }

        // ---- Capture ----

        public void StartCapture()
        {
            lock (m_sync)
            {
                if (m_capturing)
                    throw new InvalidOperationException("Isochronous transfer has already been started.");
                m_capturing = true;
                m_nextFrameMs = Now + FramePeriodMs();
            }
        }

        public void StopCapture()
        {
            lock (m_sync)
            {
                m_capturing = false;
                Monitor.PulseAll(m_sync);
            }
        }

        /// <summary>
        /// Waits for the next frame, at most grabTimeout ms. Frames completed since the last call
        /// are handed out per the grab mode: DropFrames gives the newest, BufferFrames the oldest
        /// still kept in the numBuffers buffers; the others are lost.
        /// </summary>
        public void RetrieveBuffer(ManagedImage image)
        {
            Shot shot;
            lock (m_sync)
            {
                double deadline = m_config.grabTimeout < 0 ? double.MaxValue : Now + m_config.grabTimeout;
                while (true)
                {
                    if (!m_capturing)
                        throw new InvalidOperationException("Isochronous image transfer is not started.");
                    double now = Now;
                    if (now >= m_nextFrameMs)
                        break;
                    if (now >= deadline)
                        throw new TimeoutException("No buffer arrived within the specified timeout.");
                    Monitor.Wait(m_sync, TimeSpan.FromMilliseconds(Math.Min(m_nextFrameMs, deadline) - now + 0.5));
                }
                double period = FramePeriodMs();
                // Frames that fell due while nobody was retrieving are counted rather than
                // rendered. For example, at a 10 ms period and 35 ms late, late is 3. DropFrames
                // skips all 3, advancing the frame number by 3. BufferFrames with 10 buffers skips
                // max(0, 3 − 9) = 0 and hands out the oldest.
                long late = (long)((Now - m_nextFrameMs) / period);
                long skipped = m_config.grabMode == GrabMode.DropFrames ? late : Math.Max(0, late - (m_config.numBuffers - 1));
                m_frameNumber += skipped;
                m_nextFrameMs += (skipped + 1) * period;

                shot = new Shot();
                shot.Number = m_frameNumber++;
                shot.Bin = Binning(m_mode);
                shot.OffsetX = m_offsetX;
                shot.OffsetY = m_offsetY;
                shot.Width = (int)m_width;
                shot.Height = (int)m_height;
                shot.Format = m_format;
                shot.ExposureMs = m_props[PropertyType.Shutter].absValue;
                shot.GainDb = m_props[PropertyType.Gain].absValue;
                shot.Black = m_props[PropertyType.Brightness].valueA;
                shot.Gamma = m_props[PropertyType.Gamma].onOff ? m_props[PropertyType.Gamma].absValue : 1;
                shot.LowByteFirst = m_registers[ByteOrderRegister] == 0;
                int length = shot.Width * shot.Height * BytesPerPixel(shot.Format);
                if (m_frame.Length != length)
                    m_frame = new byte[length];
            }

            // The frame is computed on the CPU at the moment it is retrieved, not received from
            // hardware. Rendering a full 1920 × 1200 frame therefore adds its own time to each
            // RetrieveBuffer call on top of the simulated frame period.
            int peak = Render(shot, m_frame);
            image.Store(m_frame, m_frame.Length);

            lock (m_sync)
                AutoExpose(shot, peak);
        }

        /// <summary>With the shutter on auto, steers the exposure so the brightest part of the image sits at the target.</summary>
        private void AutoExpose(Shot shot, int peak)
        {
            Prop shutter = m_props[PropertyType.Shutter];
            if (!shutter.autoManualMode || (peak - shot.Black < 8))
                return;
            double target = 2048 * Math.Pow(2, m_props[PropertyType.AutoExposure].absValue);
            double exposure = shutter.absValue * Math.Sqrt((target - shot.Black) / (peak - shot.Black));
            shutter.absValue = (float)Math.Max(shutter.absMin, Math.Min(shutter.absMax, exposure));
            shutter.valueA = (uint)Math.Round(shutter.min + (shutter.absValue - shutter.absMin) / (shutter.absMax - shutter.absMin) * (shutter.max - shutter.min));
        }

        private struct Shot
        {
            public long Number;
            public int Bin, Width, Height;
            public uint OffsetX, OffsetY, Black;
            public PixelFormat Format;
            public double ExposureMs, GainDb, Gamma;
            public bool LowByteFirst;
        }

        private static readonly string[] s_digits =
        {
            "111101101101111", "010110010010111", "111001111100111", "111001111001111", "101101111001001",
            "111100111001111", "111100111101111", "111001001001001", "111101111101111", "111101111001111",
        };

        /// <summary>Draws the frame into buffer; returns the brightest 12-bit value of the scene.</summary>
        private int Render(Shot s, byte[] buffer)
        {
            // Output value of each 12-bit level: black is already in, gamma applied, scaled to the format.
            int shift = BytesPerPixel(s.Format) == 1 ? -4 : ((s.Format == PixelFormat.PixelFormatMono16) || (s.Format == PixelFormat.PixelFormatRaw16) ? 4 : 0);
            int[] lut = new int[4096];
            for (int i = 0; i < 4096; i++)
            {
                int v = s.Gamma == 1 ? i : (int)Math.Round(4095 * Math.Pow(i / 4095.0, 1 / s.Gamma));
                lut[i] = shift >= 0 ? v << shift : v >> -shift;
            }

            ulong rng = (ulong)s.Number * 0x9E3779B97F4A7C15UL + 0x2545F4914F6CDD1DUL;

            int bin = s.Bin;
            double dnPerElectron = Math.Pow(10, s.GainDb / 20) / ElectronsPerDN;
            double binArea = bin * bin;
            double sky = SkyElectronsPerMs * s.ExposureMs * binArea;
            double planet = PlanetElectronsPerMs * s.ExposureMs * binArea;
            double fullWell = FullWell * binArea;
            // Seeing moves the disc by up to a couple of pixels from frame to frame.
            double cx = SensorWidth / 2 + 1.5 * Gauss(ref rng), cy = SensorHeight / 2 + 1.5 * Gauss(ref rng);
            double r2max = PlanetRadius * PlanetRadius;
            int bpp = BytesPerPixel(s.Format);
            int peak = 0;

            for (int y = 0; y < s.Height; y++)
            {
                double dy = (s.OffsetY + y + 0.5) * bin - cy;
                // Cloud belts across the disc.
                double belts = 1 - 0.25 * Math.Pow(Math.Cos(dy / PlanetRadius * 4.5), 2);
                int row = y * s.Width;
                for (int x = 0; x < s.Width; x++)
                {
                    double dx = (s.OffsetX + x + 0.5) * bin - cx;
                    double r2 = dx * dx + dy * dy;
                    double electrons = sky;
                    if (r2 < r2max)
                        electrons += planet * belts * (0.4 + 0.6 * Math.Sqrt(1 - r2 / r2max));   // limb darkening
                    if (electrons > fullWell)
                        electrons = fullWell;
                    double dn = s.Black + (electrons + Math.Sqrt(electrons) * Gauss(ref rng)) * dnPerElectron + ReadNoiseDN * Gauss(ref rng);
                    int level = dn < 0 ? 0 : (dn > 4095 ? 4095 : (int)dn);
                    if (level > peak)
                        peak = level;
                    Put(buffer, row + x, lut[level], bpp, s.LowByteFirst);
                }
            }

            // Frame number, 3 x 5 digits drawn twice their size at full scale.
            string number = s.Number.ToString();
            for (int d = 0; d < number.Length; d++)
                for (int i = 0; i < 15; i++)
                    if (s_digits[number[d] - '0'][i] == '1')
                        for (int k = 0; k < 4; k++)
                        {
                            int x = 4 + d * 8 + (i % 3) * 2 + (k & 1), y = 4 + (i / 3) * 2 + (k >> 1);
                            if ((x < s.Width) && (y < s.Height))
                                Put(buffer, y * s.Width + x, lut[4095], bpp, s.LowByteFirst);
                        }
            return peak;
        }

        /// <summary>The next of the frame's normal deviates; rng steps a xorshift generator.</summary>
        private double Gauss(ref ulong rng)
        {
            rng ^= rng << 13; rng ^= rng >> 7; rng ^= rng << 17;
            return m_gauss[(int)(rng & 4095)];
        }

        private static void Put(byte[] buffer, int pixel, int value, int bpp, bool lowByteFirst)
        {
            if (bpp == 1)
            {
                buffer[pixel] = (byte)value;
                return;
            }
            buffer[2 * pixel + (lowByteFirst ? 0 : 1)] = (byte)value;
            buffer[2 * pixel + (lowByteFirst ? 1 : 0)] = (byte)(value >> 8);
        }
    }
}
