// Stand-in for the ASCOM platform pieces SyreMex's wrappers call: the Chooser
// (ASCOM.Utilities), the GuideDirections enum (ASCOM.DeviceInterface) and the driver
// exceptions (ASCOM). The chooser picks the one simulated device of the asked type (see
// Devices.cs) instead of showing the platform's dialog. Written from the wrappers' calls.
using System;

namespace ASCOM
{
    /// <summary>Thrown by a driver when it is used while not connected.</summary>
    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message) : base(message) { }
    }

    /// <summary>Thrown by a driver for a value out of its range.</summary>
    public class InvalidValueException : Exception
    {
        public InvalidValueException(string message) : base(message) { }
    }

    /// <summary>Thrown when a driver cannot be created or fails.</summary>
    public class DriverException : Exception
    {
        public DriverException(string message) : base(message) { }
    }
}

namespace ASCOM.DeviceInterface
{
    public enum GuideDirections
    {
        guideNorth = 0,
        guideSouth = 1,
        guideEast = 2,
        guideWest = 3
    }
}

namespace ASCOM.Utilities
{
    /// <summary>Device chooser: returns the ProgID of the simulated device of DeviceType.</summary>
    public class Chooser : IDisposable
    {
        public string DeviceType { get; set; } = "Telescope";

        /// <summary>Returns the chosen driver's ProgID ("" when the type has no device).</summary>
        public string Choose(string progId)
        {
            return ASCOM.DriverAccess.Simulators.ProgIdOf(DeviceType);
        }

        public string Choose()
        {
            return Choose("");
        }

        public void Dispose() { }
    }
}
