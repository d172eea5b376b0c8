/*
 * Reads the text log that sits beside a capture file and turns its "key : value" lines into one
 * LogInfo.Info record. m_GetInfoFromLogTxt replaces the capture path's last four characters with
 * ".txt" and scans the log line by line. Each line is tested against a fixed list of key prefixes,
 * and the text after a matching prefix is parsed into the field for that key. On the pixel depth
 * line it calls m_GetBSCALE to get the format's largest sample value, which it stores as BZERO
 * with BSCALE 1. Any exception ends the scan, and the fields filled so far are returned.
 */
using System;
using System.Linq;
using System.IO;
using System.Globalization;

namespace File_converter
{
    /// <summary>
    /// Both methods are static and share no fields, so they can be called in any order.
    /// </summary>
    static class LogParser
    {
        /// <summary>
        /// Maps a MonoN pixel format name to 2^N - 1, the largest value an N-bit sample can hold:
        /// "Mono12" gives 4095 and "Mono10" gives 1023. Names are matched exactly and
        /// case-sensitively, and any other name, including Bayer names and null, gives 65535.
        /// </summary>
        public static int m_GetBSCALE(string mode)
        {
            // Because 65535 is the starting value, every unmatched name gets the 16-bit maximum,
            // and the Mono16 case returns the same value as the default.
            int bzero = 65535;

            switch (mode)
            {
                case "Mono8":
                    bzero = 255;
                    break;
                case "Mono12":
                    bzero = 4095;
                    break;
                case "Mono16":
                    bzero = 65535;
                    break;
                case "Mono14":
                    bzero = 16383;
                    break;
                case "Mono11":
                    bzero = 2047;
                    break;
                case "Mono10":
                    bzero = 1023;
                    break;

                default:
                    break;
            }
            return bzero;
        }
        /// <summary>
        /// Returns the acquisition settings logged for a capture whose path is Filename, for
        /// example "C:\cap\moon.ser" becomes "C:\cap\moon.txt". If that log does not exist, or the
        /// name is shorter than four characters so that Substring throws into the catch, the record
        /// holds only what the LogInfo constructor set plus HasBeenResync = false.
        /// </summary>
        public static LogInfo.Info m_GetInfoFromLogTxt( string Filename )
        {
            LogInfo log = new LogInfo();
            // This parser never sets the flag to true; it is cleared here for the caller.
            log.Information.HasBeenResync = false;

            try
            {
                // Reassigning the parameter changes only this method's copy; the caller's string
                // is unchanged.
                Filename = Filename.Substring(0, Filename.Length - 4) + ".txt";
                if (File.Exists(Filename))
                {
                    string path = Filename;
                    string readText;

                    // The using block closes the reader even when a parse failure throws out of
                    // the loop into the catch below.
                    using (StreamReader sr = new StreamReader(path))
                    {
                        string result = "";
                        string pattern;

                        // Every line is tested against every key, with no break after a match. No
                        // key is a prefix of another: "AoI X Offset : 10" does not start with "AoI
                        // X : " because its seventh character is 'O' rather than ':'. If a key
                        // appears on several lines, the last one wins.
                        while ((readText = sr.ReadLine()) != null)
                        {
                            // Every key is at least seven characters long, so lines of five
                            // characters or fewer could never match and are skipped before the
                            // per-key tests.
                            if (readText.Length > 5)
                            {
                                pattern = "Exposure in µS : ";
                                // The line must be strictly longer than the key. This keeps the
                                // Substring in range and ensures the value is not empty, so a line
                                // holding only the key is ignored.
                                if (pattern.Length < readText.Length)
                                {
                                    // The == test compares the start of the line with the key
                                    // ordinally and case-sensitively, including the spaces around
                                    // the colon.
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        // The value is everything after the key, untrimmed, so
                                        // "Exposure in µS : 2500.5" yields "2500.5".
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        // The invariant culture makes a dot the decimal separator
                                        // on any machine. A value that does not parse throws and
                                        // ends the whole scan, so later keys and lines go unread.
                                        log.Information.Exposure = float.Parse(result, CultureInfo.InvariantCulture);
                                    }
                                }

                                pattern = "SSM Average : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.SSMAvg = float.Parse(result, CultureInfo.InvariantCulture);
                                    }
                                }
                                pattern = "Camera Model : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        // Text fields are copied verbatim, with no trimming and no
                                        // length limit.
                                        log.Information.CameraName = result;
                                    }
                                }
                                pattern = "Telescope : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.Telescope = result;
                                    }
                                }

                                pattern = "Observer : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.Observer = result;
                                    }
                                }
                                
                                pattern = "Active filter : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.Filter = result;
                                    }
                                }
                                
                                pattern = "Object : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.Object = result;
                                    }
                                }
                                
                                pattern = "Pixel depth : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        // The raw depth text, such as "Mono12", is kept as
                                        // PixelFormat. Its maximum sample value (4095 here)
                                        // becomes BZERO with BSCALE 1, and an unmatched format
                                        // such as "BayerBG8" gets 65535.
                                        log.Information.PixelFormat = result;
                                        log.Information.BSCALE = 1;
                                        log.Information.BZERO = m_GetBSCALE(result);
                                    }
                                }
                                pattern = "Pixel size : ";
                                if (pattern.Length < readText.Length )
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.PixelSize = float.Parse(result, CultureInfo.InvariantCulture);
                                    }
                                }

                                pattern = "Black (as read from camera) : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        // Integer keys use int.Parse with the current culture, so
                                        // a decimal value such as "10.5" throws and stops the scan
                                        // like a float failure does.
                                        log.Information.Black = int.Parse(result);
                                    }
                                }

                                pattern = "Gain : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.Gain = int.Parse(result);
                                    }
                                }

                                pattern = "Gamma : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.Gamma = float.Parse(result, CultureInfo.InvariantCulture);
                                    }
                                }
                                pattern = "BinX : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        // Binning values are stored exactly as logged; nothing
                                        // here checks that they are positive or that they agree
                                        // with the AoI size.
                                        log.Information.BinX = int.Parse(result);
                                    }
                                }

                                pattern = "BinY : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.BinY = int.Parse(result);
                                    }
                                }

                                pattern = "AoI X : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        // AoIX, AoIY, OffsetX and OffsetY are parsed independently
                                        // of each other and are not range-checked.
                                        log.Information.AoIX = int.Parse(result);
                                    }
                                }

                                pattern = "AoI Y : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.AoIY = int.Parse(result);
                                    }
                                }
                                pattern = "AoI X Offset : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.OffsetX = int.Parse(result);
                                    }
                                }

                                pattern = "AoI Y Offset : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        log.Information.OffsetY = int.Parse(result);
                                    }
                                }
                                // Temperature
                                pattern = "Temperature if available : ";
                                if (pattern.Length < readText.Length)
                                {
                                    if (readText.Substring(0, pattern.Length) == pattern)
                                    {
                                        result = readText.Substring(pattern.Length, readText.Length - pattern.Length);
                                        // A non-numeric value here throws, so any log lines after
                                        // it go unread.
                                        log.Information.Temperature = float.Parse(result, CultureInfo.InvariantCulture);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is printed and the exception is not rethrown, so the caller
                // cannot tell a failed parse from a log that lacks some keys.
                Console.WriteLine(e.Message);
            }
            // Returns the record as filled so far, whether the scan finished, stopped partway or
            // never started.
            return log.Information;
        }

    }
}
