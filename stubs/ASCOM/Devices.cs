// Stand-in for ASCOM.DriverAccess (Telescope, Focuser, FilterWheel) and the platform's simulator
// drivers behind them: one mount, one focuser and one filter wheel, simulated in this process
// (state kept per device, shared by every driver object opened on it, as a local server does).
// The mount moves when pulse-guided (IsPulseGuiding stays true for the pulse duration), the
// focuser moves at a finite speed and reports a temperature, the wheel has names and focus
// offsets and turns to a slot in a time. The Pylon stand-in's sky reads the focuser's position
// (Simulators.Focuser) to focus its disc. Written from the calls of SyreMex's wrappers, not from the vendor's platform.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ASCOM.DeviceInterface;

namespace ASCOM.DriverAccess
{
    /// <summary>The simulated devices, one of each type, with their ProgIDs.</summary>
    internal static class Simulators
    {
        public const string TelescopeId = "ASCOM.Simulator.Telescope";
        public const string FocuserId = "ASCOM.Simulator.Focuser";
        public const string FilterWheelId = "ASCOM.Simulator.FilterWheel";

        public static readonly SimMount Mount = new SimMount();
        public static readonly SimFocuser Focuser = new SimFocuser();
        public static readonly SimWheel Wheel = new SimWheel();

        public static string ProgIdOf(string deviceType)
        {
            switch ((deviceType ?? "").ToLowerInvariant())
            {
                case "telescope": return TelescopeId;
                case "focuser": return FocuserId;
                case "filterwheel": return FilterWheelId;
                default: return "";
            }
        }

        public static void CheckId(string id, string expected)
        {
            if (id != expected)
                throw new DriverException("Cannot create driver '" + id + "': not registered");
        }

        public static readonly Stopwatch Clock = Stopwatch.StartNew();
        public static double Now { get { return Clock.Elapsed.TotalSeconds; } }
    }

    internal class SimMount
    {
        public const double SiderealDegPerSec = 15.041 / 3600;
        public bool Connected;
        public double GuideRateRA = 0.5 * SiderealDegPerSec;
        public double GuideRateDec = 0.5 * SiderealDegPerSec;
        double baseRAHours = 6.0;
        double baseDecDeg = 20.0;
        // Pulses still running: start time, duration (s), axis rate (deg/s, signed), RA axis?
        readonly List<Pulse> pulses = new List<Pulse>();

        struct Pulse { public double Start, Duration, Rate; public bool RA; }

        public void PulseGuide(GuideDirections direction, int durationMs)
        {
            lock (this)
            {
                Fold();
                bool ra = direction == GuideDirections.guideEast || direction == GuideDirections.guideWest;
                double rate = ra ? GuideRateRA : GuideRateDec;
                if (direction == GuideDirections.guideSouth || direction == GuideDirections.guideWest)
                    rate = -rate;
                Pulse p = new Pulse();
                p.Start = Simulators.Now;
                p.Duration = durationMs / 1000.0;
                p.Rate = rate;
                p.RA = ra;
                pulses.Add(p);
            }
        }

        public bool IsPulseGuiding
        {
            get { lock (this) { Fold(); return pulses.Count > 0; } }
        }

        public double RightAscension
        {
            get { lock (this) { Fold(); return baseRAHours + Running(true) / 15.0; } }
        }

        public double Declination
        {
            get { lock (this) { Fold(); return baseDecDeg + Running(false); } }
        }

        // Degrees moved so far by the pulses still running on one axis.
        double Running(bool ra)
        {
            double moved = 0;
            foreach (Pulse p in pulses)
                if (p.RA == ra)
                    moved += p.Rate * Math.Min(Simulators.Now - p.Start, p.Duration);
            return moved;
        }

        // Moves finished pulses into the base position.
        void Fold()
        {
            double now = Simulators.Now;
            for (int i = pulses.Count - 1; i >= 0; i--)
            {
                Pulse p = pulses[i];
                if (now - p.Start >= p.Duration)
                {
                    if (p.RA) baseRAHours += p.Rate * p.Duration / 15.0;
                    else baseDecDeg += p.Rate * p.Duration;
                    pulses.RemoveAt(i);
                }
            }
        }
    }

    internal class SimFocuser
    {
        public const int MaxStep = 100000;
        public const double StepsPerSecond = 4000;
        public bool Connected;
        double from = 25000, target = 25000, moveStart;

        public int Position
        {
            get
            {
                lock (this)
                {
                    double t = Simulators.Now - moveStart;
                    double travelled = Math.Min(Math.Abs(target - from), t * StepsPerSecond);
                    return (int)Math.Round(from + Math.Sign(target - from) * travelled);
                }
            }
        }

        public bool IsMoving { get { return Position != (int)target; } }

        public void Move(int position)
        {
            if (position < 0 || position > MaxStep)
                throw new InvalidValueException("Focuser position " + position + " outside 0.." + MaxStep);
            lock (this)
            {
                from = Position;
                target = position;
                moveStart = Simulators.Now;
            }
        }

        // Ambient temperature falling slowly through the night: 12 °C, -1 °C per hour.
        public double Temperature { get { return 12.0 - Simulators.Now / 3600.0; } }
    }

    internal class SimWheel
    {
        public bool Connected;
        public readonly string[] Names = { "L", "R", "G", "B", "Ha" };
        public readonly int[] FocusOffsets = { 0, 12, 8, 20, 35 };
        public const double SecondsPerSlot = 0.2;
        short from = 0, target = 0;
        double moveStart;

        /// <summary>Slot the wheel stands at, -1 while it turns (SecondsPerSlot per slot).</summary>
        public short Position
        {
            get
            {
                lock (this)
                    return Simulators.Now - moveStart < Math.Abs(target - from) * SecondsPerSlot ? (short)-1 : target;
            }
            set
            {
                if (value < 0 || value >= Names.Length)
                    throw new InvalidValueException("Filter position " + value + " outside 0.." + (Names.Length - 1));
                lock (this)
                {
                    from = target;
                    target = value;
                    moveStart = Simulators.Now;
                }
            }
        }
    }

    /// <summary>Base of the three drivers: connection state of the device.</summary>
    public abstract class DeviceBase : IDisposable
    {
        protected abstract bool DeviceConnected { get; set; }

        public bool Connected
        {
            get { return DeviceConnected; }
            set { DeviceConnected = value; }
        }

        protected void CheckConnected()
        {
            if (!DeviceConnected)
                throw new NotConnectedException(GetType().Name + " is not connected");
        }

        public void Dispose() { }
    }

    public class Telescope : DeviceBase
    {
        readonly SimMount m;

        public Telescope(string telescopeId)
        {
            Simulators.CheckId(telescopeId, Simulators.TelescopeId);
            m = Simulators.Mount;
        }

        protected override bool DeviceConnected { get { return m.Connected; } set { m.Connected = value; } }

        public bool CanPulseGuide { get { CheckConnected(); return true; } }
        public bool CanSetGuideRates { get { CheckConnected(); return true; } }
        public bool IsPulseGuiding { get { CheckConnected(); return m.IsPulseGuiding; } }

        /// <summary>Guide rate in right ascension, degrees per second.</summary>
        public double GuideRateRightAscension
        {
            get { CheckConnected(); return m.GuideRateRA; }
            set { CheckConnected(); m.GuideRateRA = value; }
        }

        /// <summary>Guide rate in declination, degrees per second.</summary>
        public double GuideRateDeclination
        {
            get { CheckConnected(); return m.GuideRateDec; }
            set { CheckConnected(); m.GuideRateDec = value; }
        }

        /// <summary>Hours.</summary>
        public double RightAscension { get { CheckConnected(); return m.RightAscension; } }
        /// <summary>Degrees.</summary>
        public double Declination { get { CheckConnected(); return m.Declination; } }

        /// <summary>Starts a guide pulse and returns at once.</summary>
        public void PulseGuide(GuideDirections direction, int duration)
        {
            CheckConnected();
            if (duration < 0)
                throw new InvalidValueException("Pulse duration " + duration);
            m.PulseGuide(direction, duration);
        }
    }

    public class Focuser : DeviceBase
    {
        readonly SimFocuser f;

        public Focuser(string focuserId)
        {
            Simulators.CheckId(focuserId, Simulators.FocuserId);
            f = Simulators.Focuser;
        }

        protected override bool DeviceConnected { get { return f.Connected; } set { f.Connected = value; } }

        public bool Absolute { get { CheckConnected(); return true; } }
        public int MaxStep { get { CheckConnected(); return SimFocuser.MaxStep; } }
        public int Position { get { CheckConnected(); return f.Position; } }
        public bool IsMoving { get { CheckConnected(); return f.IsMoving; } }
        public double Temperature { get { CheckConnected(); return f.Temperature; } }

        /// <summary>Starts a move to an absolute position and returns at once.</summary>
        public void Move(int position)
        {
            CheckConnected();
            f.Move(position);
        }
    }

    public class FilterWheel : DeviceBase
    {
        readonly SimWheel w;

        public FilterWheel(string filterWheelId)
        {
            Simulators.CheckId(filterWheelId, Simulators.FilterWheelId);
            w = Simulators.Wheel;
        }

        protected override bool DeviceConnected { get { return w.Connected; } set { w.Connected = value; } }

        public string[] Names { get { CheckConnected(); return (string[])w.Names.Clone(); } }
        public int[] FocusOffsets { get { CheckConnected(); return (int[])w.FocusOffsets.Clone(); } }
        /// <summary>Reading gives -1 while the wheel turns; setting starts a move and returns at once.</summary>
        public short Position { get { CheckConnected(); return w.Position; } set { CheckConnected(); w.Position = value; } }
    }
}
