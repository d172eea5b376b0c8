// Stand-in for the SSM seeing monitor, the serial/USB device that measures the scintillation of
// the Sun or a star and delivers a seeing value in arcseconds about once a second. SyreMex's
// MonitorWindow opens it on a port and reads its values; how the real device is reached is not in
// the code, so this library takes its place: a simulated seeing that drifts slowly between about
// 1 and 4 arcseconds (five-minute swell plus a little noise), or, first, the values handed to
// Queue in their order (a test plays a known seeing sequence this way).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace SSM
{
    public class SeeingMonitor
    {
        /// <summary>Time between two values, in milliseconds.</summary>
        public static int Period = 1000;

        static readonly ConcurrentQueue<double> queued = new ConcurrentQueue<double>();

        /// <summary>Values delivered next, in this order, before the simulated seeing resumes.</summary>
        public static void Queue(params double[] values)
        {
            foreach (double v in values) queued.Enqueue(v);
        }

        readonly ManualResetEvent closed = new ManualResetEvent(true);
        readonly Random noise = new Random();
        public string Port { get; private set; }
        public bool IsOpen { get { return !closed.WaitOne(0); } }

        public void Open(string port)
        {
            if (string.IsNullOrEmpty(port)) throw new IOException("No port given");
            Port = port;
            closed.Reset();
        }

        public void Close()
        {
            closed.Set();
        }

        /// <summary>Waits for the next value and returns it; throws IOException once the port is closed.</summary>
        public double ReadSeeing()
        {
            if (closed.WaitOne(Period)) throw new IOException("Port " + Port + " is closed");
            double v;
            if (queued.TryDequeue(out v)) return v;
            double t = DateTime.Now.TimeOfDay.TotalSeconds;
            return 2.5 + 1.5 * Math.Sin(2 * Math.PI * t / 300.0) + 0.1 * (noise.NextDouble() - 0.5);
        }
    }
}
