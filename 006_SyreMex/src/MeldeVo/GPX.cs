/*
 * Writes a GPS track as GPX 1.1 text through one shared TextWriter, so the calls must come in
 * order: CreateGPXFile opens the file, AddGPXHeader writes the root and metadata, OpenGPXSegment
 * starts a track and its segment, AddGPXPoint adds one point per call, and CloseGPXFile closes the
 * open elements and the file. Every method catches and discards its own exceptions, so a failed
 * step does not stop the later ones.
 */
using System;
using System.Threading;
using System.Globalization;
using System.IO;

namespace MeldeVo
{
    class GPX
    {
        /// <summary>
        /// Set by CreateGPXFile and used by every later write; it stays null if the file could not
        /// be opened.
        /// </summary>
        internal System.IO.TextWriter GPXWriter;

        public void CreateGPXFile(string GNKFileName)
        {
            try
            {
                GPXWriter = new StreamWriter(GNKFileName);
            }
            catch
            {
            }
        }

        public void AddGPXHeader(string GNKFileName, string year, string month, string day, string hour, string minute, string second)
        {
            try
            {
                GPXWriter.WriteLine(@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""no"" ?>  ");
                GPXWriter.WriteLine(@"<gpx xmlns=""http://www.topografix.com/GPX/1/1""");
                GPXWriter.WriteLine(@"creator=""MeldeVo""");
                GPXWriter.WriteLine(@"version=""1.1""");
                GPXWriter.WriteLine(@"xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""");
                GPXWriter.WriteLine(@"xsi:schemaLocation=""");
                GPXWriter.WriteLine(@"http://www.topografix.com/GPX/1/1 ");
                GPXWriter.WriteLine(@"http://www.topografix.com/GPX/1/1/gpx.xsd"">");
                GPXWriter.WriteLine(@" <metadata> ");
                GPXWriter.WriteLine(@"<link href=""http://www.Quamevik.com""> ");
                GPXWriter.WriteLine(@"<text>MeldeVo</text>");
                GPXWriter.WriteLine(@"</link>");
                // The date and time parts are joined exactly as passed, with a trailing Z for UTC,
                // so callers must give them already zero-padded.
                GPXWriter.WriteLine(@"<time>" + year + "-" + month + "-" + day + "T" + hour + ":" + minute + ":" + second + "Z</time>");
                GPXWriter.WriteLine(@"</metadata>");
            }
            catch
            {
            }
        }

        public void OpenGPXSegment(string GNKFileName)
        {
            try
            {
                GPXWriter.WriteLine(@"<trk>");
                // The track is named with the passed file name; its trkseg stays open until
                // CloseGPXFile writes the closing tags.
                GPXWriter.WriteLine(@"<name>" + GNKFileName + "</name>");
                GPXWriter.WriteLine(@"<extensions> ");
                GPXWriter.WriteLine(@"<gpxx:TrackExtension");
                GPXWriter.WriteLine(@"xmlns:gpxx=""http://www.garmin.com/xmlschemas/GpxExtensions/v3"">");
                GPXWriter.WriteLine(@"<gpxx:DisplayColor>Transparent</gpxx:DisplayColor>");
                GPXWriter.WriteLine(@"</gpxx:TrackExtension>");
                GPXWriter.WriteLine(@"</extensions>");
                GPXWriter.WriteLine(@"<trkseg>");
            }
            catch
            {
            }
        }

        public void AddGPXPoint(string Latitude, string Longitude, string Altitude, string year, string month, string day, string hour, string minute, string second)
        {
            try
            {
                string latitude = ConvertToGPXFormat(Latitude);
                string longitude = ConvertToGPXFormat(Longitude);
                // The altitude is parsed before the culture switch below, so it is read with the
                // caller's culture; only its output uses en-US.
                float altitude = float.Parse(Altitude);

                CultureInfo oldCI = Thread.CurrentThread.CurrentCulture;
                // en-US makes the altitude print with a dot as the decimal separator, as GPX
                // requires; the old culture is put back after the four lines are written.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                GPXWriter.WriteLine(@"<trkpt lat=""" + latitude + @""" lon=""" + longitude + @""">");
                GPXWriter.WriteLine(@"<ele>" + altitude.ToString() + "</ele>");
                GPXWriter.WriteLine(@"<time>" + year + "-" + month + "-" + day + "T" + hour + ":" + minute + ":" + second + "Z</time>");
                GPXWriter.WriteLine(@"</trkpt> ");

                Thread.CurrentThread.CurrentCulture = oldCI;
            }
            catch
            {
            }
        }

        public void CloseGPXFile()
        {
            try
            {
                GPXWriter.WriteLine(@"</trkseg>");
                GPXWriter.WriteLine(@"</trk>");
                GPXWriter.WriteLine(@"</gpx>");
                // Closing the writer flushes what it buffered to the file.
                GPXWriter.Close();
            }

            catch
            {
            }
        }

        /// <summary>
        /// Turns degrees and decimal minutes with a trailing hemisphere letter into signed decimal
        /// degrees, e.g. "48.0703N" gives degrees "48", minutes "07", decimals "03", so 7.03 / 60 =
        /// 0.117167 and the result is "48.117167".
        /// </summary>
        public string ConvertToGPXFormat(string position)
        {
            string sign = "";
            int index = 0;
            string degrees;
            string degreesDec = "";
            string minutes;
            string minutesDec = "";
            position = position.Trim().ToString();

            index = position.IndexOf(".");
            // Either a dot or a comma may separate the whole degrees from the minutes.
            if (index == -1)
                index = position.IndexOf(",");

            degrees = position.Substring(0, index);
            minutes = position.Substring(index + 1, 2);
            // The length leaves out the separator, the two minute digits and the one trailing
            // hemisphere letter.
            minutesDec = position.Substring(index + 3, position.Length - 4 - index);
            string result;

            CultureInfo oldCI = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            float vmin = float.Parse(minutes + "." + minutesDec);
            minutes = vmin.ToString();
            minutesDec = ((float.Parse(minutes)) / 60f).ToString();

            if (position.Contains("S") || position.Contains("W"))
            {
                sign = "-";
            }

            // The "#" integer part prints nothing for a value below 1, so the output starts at the
            // dot and is appended directly to the degrees.
            minutes = string.Format("{0:#.000000}", double.Parse(minutesDec));
            result = sign + degrees + minutes;
            System.Threading.Thread.CurrentThread.CurrentCulture = oldCI;

            return result;
        }
    }
}
