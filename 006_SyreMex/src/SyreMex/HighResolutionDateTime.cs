/*
 * Gives UTC time from the precise system clock when the OS exports it, and otherwise falls back to
 * DateTime.UtcNow.
 */
using System;
using System.Runtime.InteropServices;

namespace SyreMex
{
    public static class HighResolutionDateTime
    {
        public static bool IsAvailable { get; private set; }

        [DllImport("Kernel32.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern void GetSystemTimePreciseAsFileTime(out long filetime);

        public static DateTime UtcNow
        {
            get
            {
                // Skips the native call when the startup probe failed.
                if (!IsAvailable)
                {
                    return DateTime.UtcNow;
                }

                GetSystemTimePreciseAsFileTime(out long filetime);
                // The value counts 100-nanosecond intervals since 1601 UTC.
                return DateTime.FromFileTimeUtc(filetime);
            }
        }

        /// <summary>
        /// Probes the native function once per process; a missing entry point is caught and
        /// switches callers to the fallback.
        /// </summary>
        static HighResolutionDateTime()
        {
            try
            {
                GetSystemTimePreciseAsFileTime(out long filetime);
                IsAvailable = true;
            }
            catch (EntryPointNotFoundException)
            {
                IsAvailable = false;
            }
        }
    }
}
