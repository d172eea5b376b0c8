// Part of the stand-in for Basler's pylon C .NET wrapper: the one simulated camera behind it,
// a 1280 x 960 monochrome sensor with 12-bit readout, its node map and its acquisition thread,
// which fills the stream grabber's queued buffers with generated frames; SimulatedSky adds
// transients (meteors) to the next frame and blurs the disc with the distance of the ASCOM
// stand-in's focuser from its best focus.
using System;
using System.Threading;

namespace PylonC.NET
{
    internal class SimCamera
    {
        public const string Model = "SimCam-1280m (simulated)";
        public const string Serial = "40000001";
        private const int SensorW = 1280, SensorH = 960;
        // Transfer limit of the simulated link, bytes per second.
        private const double LinkBytesPerSecond = 300e6;

        public readonly NodeMap Nodes = new NodeMap();
        public readonly NodeMap TLNodes = new NodeMap();
        public Grabber Grabber = new Grabber();
        public Device Owner;
        public DeviceCallbackHandler Removal;

        private readonly Feature m_width, m_height, m_offsetX, m_offsetY, m_centerX, m_centerY, m_binH, m_binV;
        private readonly Feature m_gain, m_black, m_gamma, m_gammaEnable, m_exposure, m_exposureAuto;
        private readonly Feature m_fps, m_fpsEnable, m_pixelFormat, m_acqMode, m_trigSelector, m_trigMode;
        private readonly double[] m_triggerModes = new double[2];
        private volatile bool m_acquiring;
        private Thread m_thread;
        private uint m_frameNumber;

        public SimCamera()
        {
            Feature f = Nodes.Add(new Feature("DeviceModelName", EGenApiNodeType.StringNode));
            f.Text = Model;
            f.ReadOnly = true;
            f = Nodes.Add(new Feature("SensorWidth", EGenApiNodeType.IntegerNode));
            f.Value = SensorW;
            f.Min = SensorW;
            f.Max = SensorW;
            f.ReadOnly = true;
            f = Nodes.Add(new Feature("SensorHeight", EGenApiNodeType.IntegerNode));
            f.Value = SensorH;
            f.Min = SensorH;
            f.Max = SensorH;
            f.ReadOnly = true;
            m_binH = Nodes.Add(new Feature("BinningHorizontal", EGenApiNodeType.IntegerNode));
            m_binH.Value = 1;
            m_binH.Min = 1;
            m_binH.Max = 4;
            m_binH.Locked = Acquiring;
            m_binH.Changed = FitAoI;
            m_binV = Nodes.Add(new Feature("BinningVertical", EGenApiNodeType.IntegerNode));
            m_binV.Value = 1;
            m_binV.Min = 1;
            m_binV.Max = 4;
            m_binV.Locked = Acquiring;
            m_binV.Changed = FitAoI;
            // The AoI must stay on the (binned) sensor: each size limits the offset and back.
            m_width = Nodes.Add(new Feature("Width", EGenApiNodeType.IntegerNode));
            m_width.Value = SensorW;
            m_width.Min = 16;
            m_width.Locked = Acquiring;
            m_width.Changed = Center;
            m_height = Nodes.Add(new Feature("Height", EGenApiNodeType.IntegerNode));
            m_height.Value = SensorH;
            m_height.Min = 16;
            m_height.Locked = Acquiring;
            m_height.Changed = Center;
            m_offsetX = Nodes.Add(new Feature("OffsetX", EGenApiNodeType.IntegerNode));
            m_offsetX.Min = 0;
            m_offsetY = Nodes.Add(new Feature("OffsetY", EGenApiNodeType.IntegerNode));
            m_offsetY.Min = 0;
            m_width.MaxOf = WidthMax;
            m_height.MaxOf = HeightMax;
            m_offsetX.MaxOf = OffsetXMax;
            m_offsetY.MaxOf = OffsetYMax;
            m_centerX = Nodes.Add(new Feature("CenterX", EGenApiNodeType.BooleanNode));
            m_centerX.Changed = Center;
            m_centerY = Nodes.Add(new Feature("CenterY", EGenApiNodeType.BooleanNode));
            m_centerY.Changed = Center;
            m_offsetX.Locked = CenteredX;
            m_offsetY.Locked = CenteredY;
            // GainRaw is in steps of 0.1 dB; BlackLevelRaw in 12-bit digital numbers.
            m_gain = Nodes.Add(new Feature("GainRaw", EGenApiNodeType.IntegerNode));
            m_gain.Min = 0;
            m_gain.Max = 360;
            m_black = Nodes.Add(new Feature("BlackLevelRaw", EGenApiNodeType.IntegerNode));
            m_black.Value = 16;
            m_black.Min = 0;
            m_black.Max = 255;
            m_gamma = Nodes.Add(new Feature("Gamma", EGenApiNodeType.FloatNode));
            m_gamma.Value = 1;
            m_gamma.Min = 0.25;
            m_gamma.Max = 4;
            m_gammaEnable = Nodes.Add(new Feature("GammaEnable", EGenApiNodeType.BooleanNode));
            m_exposureAuto = Nodes.Add(new Feature("ExposureAuto", EGenApiNodeType.EnumerationNode));
            m_exposureAuto.Entries = new string[] { "Off", "Once", "Continuous" };
            m_exposure = Nodes.Add(new Feature("ExposureTimeAbs", EGenApiNodeType.FloatNode));
            m_exposure.Value = 10000;
            m_exposure.Min = 20;
            m_exposure.Max = 10000000;
            m_exposure.Locked = ExposureAutoContinuous;
            m_fpsEnable = Nodes.Add(new Feature("AcquisitionFrameRateEnable", EGenApiNodeType.BooleanNode));
            m_fps = Nodes.Add(new Feature("AcquisitionFrameRateAbs", EGenApiNodeType.FloatNode));
            m_fps.Value = 30;
            m_fps.Min = 0.1;
            m_fps.Max = 500;
            f = Nodes.Add(new Feature("ResultingFrameRateAbs", EGenApiNodeType.FloatNode));
            f.ReadOnly = true;
            f.ValueOf = ResultingFrameRate;
            m_pixelFormat = Nodes.Add(new Feature("PixelFormat", EGenApiNodeType.EnumerationNode));
            m_pixelFormat.Entries = Enum.GetNames(typeof(EPixelType));
            m_pixelFormat.Locked = Acquiring;
            f = Nodes.Add(new Feature("PayloadSize", EGenApiNodeType.IntegerNode));
            f.ReadOnly = true;
            f.ValueOf = PayloadSize;
            m_acqMode = Nodes.Add(new Feature("AcquisitionMode", EGenApiNodeType.EnumerationNode));
            m_acqMode.Entries = new string[] { "Continuous", "SingleFrame" };
            m_acqMode.Locked = Acquiring;
            f = Nodes.Add(new Feature("AcquisitionStart", EGenApiNodeType.CommandNode));
            f.Changed = Start;
            f = Nodes.Add(new Feature("AcquisitionStop", EGenApiNodeType.CommandNode));
            f.Changed = Stop;
            // Trigger: one mode per selector; in trigger mode the camera waits for a pulse on
            // Line1, which nothing drives here.
            m_trigSelector = Nodes.Add(new Feature("TriggerSelector", EGenApiNodeType.EnumerationNode));
            m_trigSelector.Entries = new string[] { "FrameStart", "FrameBurstStart" };
            m_trigMode = Nodes.Add(new Feature("TriggerMode", EGenApiNodeType.EnumerationNode));
            m_trigMode.Entries = new string[] { "Off", "On" };
            m_trigSelector.Changed = TriggerSelectorChanged;
            m_trigMode.Changed = TriggerModeChanged;
            f = Nodes.Add(new Feature("TriggerSource", EGenApiNodeType.EnumerationNode));
            f.Entries = new string[] { "Line1", "Software" };
            f = Nodes.Add(new Feature("TriggerActivation", EGenApiNodeType.EnumerationNode));
            f.Entries = new string[] { "RisingEdge", "FallingEdge" };
            f = Nodes.Add(new Feature("AcquisitionStatusSelector", EGenApiNodeType.EnumerationNode));
            f.Entries = new string[] { "FrameTriggerWait", "FrameBurstTriggerWait" };
            f = Nodes.Add(new Feature("AcquisitionBurstFrameCount", EGenApiNodeType.IntegerNode));
            f.Value = 1;
            f.Min = 1;
            f.Max = 255;
            f = TLNodes.Add(new Feature("HeartbeatTimeout", EGenApiNodeType.IntegerNode));
            f.Value = 3000;
            f.Min = 500;
            f.Max = 60000;
        }

        // Limits and locks the node map computes from other nodes.
        private bool Acquiring() { return m_acquiring; }
        private double WidthMax() { return SensorW / m_binH.Value - m_offsetX.Value; }
        private double HeightMax() { return SensorH / m_binV.Value - m_offsetY.Value; }
        private double OffsetXMax() { return SensorW / m_binH.Value - m_width.Value; }
        private double OffsetYMax() { return SensorH / m_binV.Value - m_height.Value; }
        private bool CenteredX() { return m_centerX.Value != 0; }
        private bool CenteredY() { return m_centerY.Value != 0; }
        private bool ExposureAutoContinuous() { return m_exposureAuto.Value == 2; }
        private double PayloadSize() { return Payload; }
        private void TriggerSelectorChanged() { m_trigMode.Value = m_triggerModes[(int)m_trigSelector.Value]; }
        private void TriggerModeChanged() { m_triggerModes[(int)m_trigSelector.Value] = m_trigMode.Value; }

        private int BytesPerPixel { get { return m_pixelFormat.Value == (int)EPixelType.Mono8 ? 1 : 2; } }
        private long Payload { get { return (long)(m_width.Value * m_height.Value) * BytesPerPixel; } }

        /// <summary>Limited by the exposure, the link and, when enabled, the set frame rate.</summary>
        private double ResultingFrameRate()
        {
            double rate = Math.Min(1e6 / m_exposure.Value, LinkBytesPerSecond / Payload);
            return m_fpsEnable.Value != 0 ? Math.Min(rate, m_fps.Value) : rate;
        }

        private void FitAoI()
        {
            m_width.Value = Math.Min(m_width.Value, SensorW / m_binH.Value);
            m_height.Value = Math.Min(m_height.Value, SensorH / m_binV.Value);
            m_offsetX.Value = Math.Min(m_offsetX.Value, SensorW / m_binH.Value - m_width.Value);
            m_offsetY.Value = Math.Min(m_offsetY.Value, SensorH / m_binV.Value - m_height.Value);
            Center();
        }

        private void Center()
        {
            if (m_centerX.Value != 0) m_offsetX.Value = Math.Floor((SensorW / m_binH.Value - m_width.Value) / 2);
            if (m_centerY.Value != 0) m_offsetY.Value = Math.Floor((SensorH / m_binV.Value - m_height.Value) / 2);
        }

        public void Start()
        {
            if (m_acquiring) return;
            m_acquiring = true;
            m_frameNumber = 0;
            m_thread = new Thread(Acquire);
            m_thread.IsBackground = true;
            m_thread.Name = "Simulated camera acquisition";
            m_thread.Start();
        }

        public void Stop()
        {
            m_acquiring = false;
            if (m_thread != null && m_thread != Thread.CurrentThread) m_thread.Join();
            m_thread = null;
        }

        /// <summary>
        /// One frame per frame period while acquiring: it goes into the oldest queued buffer, or
        /// is lost when no buffer is queued.
        /// </summary>
        private void Acquire()
        {
            DateTime next = DateTime.UtcNow;
            while (m_acquiring)
            {
                next = next.AddSeconds(1 / ResultingFrameRate());
                TimeSpan wait = next - DateTime.UtcNow;
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                else next = DateTime.UtcNow;
                if (!m_acquiring) break;
                if (m_triggerModes[0] != 0 || m_triggerModes[1] != 0) continue;

                Grabber g = Grabber;
                StreamBuffer sb;
                lock (g)
                {
                    if (g.Input.Count == 0)
                    {
                        m_frameNumber++;
                        continue;
                    }
                    sb = g.Input.Dequeue();
                }
                PylonGrabResult_t result = new PylonGrabResult_t();
                result.hBuffer = new PYLON_STREAMBUFFER_HANDLE();
                result.hBuffer.Target = sb;
                result.Context = sb.Context;
                if (sb.Buffer.Array.Length < Payload)
                {
                    result.Status = EPylonGrabStatus.Failed;
                }
                else
                {
                    Expose(sb.Buffer);
                    result.Status = EPylonGrabStatus.Grabbed;
                    result.PixelType = sb.Buffer.PixelType;
                    result.SizeX = sb.Buffer.SizeX;
                    result.SizeY = sb.Buffer.SizeY;
                }
                m_frameNumber++;
                lock (g)
                {
                    g.Output.Add(result);
                    Monitor.PulseAll(g);
                }
                if (m_acqMode.Value == 1) m_acquiring = false;
            }
        }

        /// <summary>
        /// Fills the buffer with one frame: a limb-darkened planet disc on a faint sky (its edge
        /// spread over one pixel of seeing, and a pixel per 50 steps of the focuser from
        /// SimulatedSky.BestFocus), in 12-bit numbers proportional to exposure and gain, with
        /// photon and read noise, black level and gamma, then written in the pixel format; the
        /// first 32 pixels carry the frame number in binary (bit 0 first, full scale for 1). Auto
        /// exposure then aims the disc centre at 3000 of 4095.
        /// </summary>
        private void Expose(PylonBuffer<byte> buffer)
        {
            int w = (int)m_width.Value, h = (int)m_height.Value, bx = (int)m_binH.Value, by = (int)m_binV.Value;
            int ox = (int)m_offsetX.Value, oy = (int)m_offsetY.Value;
            EPixelType format = (EPixelType)(int)m_pixelFormat.Value;
            double gain = Math.Pow(10, m_gain.Value * 0.1 / 20) * bx * by;
            double exposure = m_exposure.Value;
            double discRate = 0.2, skyRate = 0.002, readNoise = 3; // per sensor pixel, digital numbers per µs at gain 0
            double cx = SensorW / 2.0, cy = SensorH / 2.0, radius = 0.2 * Math.Min(SensorW, SensorH);
            double black = m_black.Value;
            double defocus = (ASCOM.DriverAccess.Simulators.Focuser.Position - SimulatedSky.BestFocus) / 50.0;
            double blur = Math.Sqrt(1 + defocus * defocus);

            ushort[] lut = new ushort[4096];
            double gamma = m_gammaEnable.Value != 0 ? m_gamma.Value : 1;
            for (int v = 0; v < 4096; v++) lut[v] = (ushort)Math.Round(4095 * Math.Pow(v / 4095.0, gamma));

            int[] flash = SimulatedSky.Next();
            uint rng = 2463534242u ^ (m_frameNumber * 2654435761u);
            byte[] a = buffer.Array;
            for (int y = 0; y < h; y++)
            {
                double sy = (oy + y + 0.5) * by - cy;
                for (int x = 0; x < w; x++)
                {
                    double sx = (ox + x + 0.5) * bx - cx;
                    double r = Math.Sqrt(sx * sx + sy * sy);
                    double inside = Math.Max(0, Math.Min(1, (radius - r) / blur + 0.5));
                    double r2 = Math.Min(1, r * r / (radius * radius));
                    double rate = skyRate + inside * (discRate * (0.4 + 0.6 * Math.Sqrt(1 - r2)) - skyRate);
                    double signal = rate * exposure * gain;
                    double noise = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        rng ^= rng << 13; rng ^= rng >> 17; rng ^= rng << 5;
                        noise += rng / 4294967296.0;
                    }
                    noise = (noise - 2) * 1.7320508 * Math.Sqrt(signal + readNoise * readNoise);
                    int value = (int)Math.Round(signal + noise + black);
                    if (flash != null && (sx - flash[0]) * (sx - flash[0]) + (sy - flash[1]) * (sy - flash[1]) < flash[2] * flash[2]) value = 4095;
                    int i = y * w + x;
                    if (i < 32) value = (m_frameNumber >> i & 1) != 0 ? 4095 : 0;
                    value = lut[value < 0 ? 0 : value > 4095 ? 4095 : value];
                    switch (format)
                    {
                        case EPixelType.Mono8: a[i] = (byte)(value >> 4); break;
                        case EPixelType.Mono12: a[2 * i] = (byte)value; a[2 * i + 1] = (byte)(value >> 8); break;
                        default: int v16 = value << 4; a[2 * i] = (byte)v16; a[2 * i + 1] = (byte)(v16 >> 8); break;
                    }
                }
            }
            buffer.PixelType = format;
            buffer.SizeX = w;
            buffer.SizeY = h;

            if (m_exposureAuto.Value != 0)
            {
                double target = (3000 - black) / (discRate * gain);
                m_exposure.Value = Math.Max(m_exposure.Min, Math.Min(m_exposure.Max, target));
                if (m_exposureAuto.Value == 1) m_exposureAuto.Value = 0;
            }
        }
    }

    /// <summary>
    /// Transients in the simulated sky (a meteor crossing the field): each one queued shows on
    /// the next frame exposed as a full-scale disc, then is gone. The planet is in focus at
    /// BestFocus.
    /// </summary>
    public static class SimulatedSky
    {
        /// <summary>Focuser position (of the ASCOM stand-in's focuser) at which the disc is sharp.</summary>
        public const int BestFocus = 25300;

        private static readonly System.Collections.Generic.Queue<int[]> s_flashes = new System.Collections.Generic.Queue<int[]>();

        /// <summary>A disc of the given radius at (x, y) sensor pixels from the sensor centre.</summary>
        public static void Flash(int x, int y, int radius)
        {
            lock (s_flashes) s_flashes.Enqueue(new[] { x, y, radius });
        }

        internal static int[] Next()
        {
            lock (s_flashes) return s_flashes.Count > 0 ? s_flashes.Dequeue() : null;
        }
    }
}
