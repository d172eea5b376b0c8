namespace JCS
{
    using System;

    /// <summary>
    /// Operating system and process facts for the OSVersion report and the main window, read
    /// from Environment.
    /// </summary>
    public static class OSVersionInfo
    {
        public enum SoftwareArchitecture
        {
            Bit32,
            Bit64
        }

        public static string Name
        {
            get { return Environment.OSVersion.Platform.ToString(); }
        }

        /// <summary>Not available from Environment: empty.</summary>
        public static string Edition
        {
            get { return String.Empty; }
        }

        public static string ServicePack
        {
            get { return Environment.OSVersion.ServicePack; }
        }

        public static string VersionString
        {
            get { return Environment.OSVersion.Version.ToString(); }
        }

        public static SoftwareArchitecture ProcessorBits
        {
            get { return Environment.Is64BitOperatingSystem ? SoftwareArchitecture.Bit64 : SoftwareArchitecture.Bit32; }
        }

        public static SoftwareArchitecture OSBits
        {
            get { return Environment.Is64BitOperatingSystem ? SoftwareArchitecture.Bit64 : SoftwareArchitecture.Bit32; }
        }

        public static SoftwareArchitecture ProgramBits
        {
            get { return Environment.Is64BitProcess ? SoftwareArchitecture.Bit64 : SoftwareArchitecture.Bit32; }
        }
    }
}
