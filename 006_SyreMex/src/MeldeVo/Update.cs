/*
 * Reads the first line of a release text file from a fixed URL and parses it as a System.Version.
 * The result is stored and returned.
 */
using System;
using System.Net;
using System.IO;

namespace MeldeVo
{
    class Update
    {
        private System.Version OnlineReleaseVersion;
        public System.Version m_CheckForOnlineRelease()
        {
            WebClient webclient = new WebClient();
            try
            {
                Stream stream = webclient.OpenRead("http://updates.example/Drivers/MeldeVo_x64/MeldeVo_Release.txt");
                StreamReader reader = new StreamReader(stream);
                String ReleaseVersion = reader.ReadLine();
                OnlineReleaseVersion = new System.Version(ReleaseVersion);
                return OnlineReleaseVersion;
            }
            catch
            {
                // Any failure returns null, whether in the download, an empty file (ReadLine gives
                // null) or a malformed version string.
                return null;
            }
        }
    }
}
