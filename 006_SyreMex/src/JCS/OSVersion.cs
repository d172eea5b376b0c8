/*
 * Builds a readable, multi-line report of operating system details. It reads static properties of
 * OSVersionInfo and appends one labelled line per property to a StringBuilder, which is returned
 * as a single string.
 */
#pragma warning disable

namespace JCS
{
    using System;
    using System.Text;



    class OSVersion
    {
        public String m_getversion()
        {
            StringBuilder builder = new StringBuilder(String.Empty);

            builder.AppendLine("Operating System Information");
            builder.AppendLine("----------------------------");
            builder.AppendLine(String.Format("Name = {0}", OSVersionInfo.Name));
            builder.AppendLine(String.Format("Edition = {0}", OSVersionInfo.Edition));
            // Only an empty service pack string is shown as "None"; any other value, including
            // whitespace, is printed as it is.
            if (OSVersionInfo.ServicePack != String.Empty)
            {
                builder.AppendLine(String.Format("Service Pack = {0}", OSVersionInfo.ServicePack));
            }
            else
            {
                builder.AppendLine("Service Pack = None");
            }
            builder.AppendLine(String.Format("Version = {0}", OSVersionInfo.VersionString));
            builder.AppendLine(String.Format("ProcessorBits = {0}", OSVersionInfo.ProcessorBits));
            builder.AppendLine(String.Format("OSBits = {0}", OSVersionInfo.OSBits));
            builder.AppendLine(String.Format("ProgramBits = {0}", OSVersionInfo.ProgramBits));

            return builder.ToString();
        }
    }

}
