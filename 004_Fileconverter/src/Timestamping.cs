/*
 * Reads a PPS log text file in which each data line holds a Windows tick count and a GPS
 * date-time, and uses the resulting table to map Windows tick values onto GPS-aligned times.
 * m_OpenDCDFile must run first, because it fills TimeStampsArray, TickStart and TickEnd, which the
 * search and correction methods then read. A correction finds the first logged entry whose Windows
 * time is not earlier than the requested tick, then shifts the tick by that entry's
 * Windows-minus-GPS offset.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace File_converter
{
    class Timestamping
    {
        private System.IO.StreamReader DCDFile;
        private string WorkingString;
        /// <summary>
        /// One parsed data line; Difference is GPS ticks minus raw Windows ticks, so it is positive
        /// when the Windows clock lags GPS.
        /// </summary>
        public struct TimeStamps
        {
            public DateTime GPS_PPS;
            public long GPS_Tick;
            public DateTime WindowsDateTime;
            public long WindowsTicks;
            public long Difference;

        };

        /// <summary>
        /// Raw Windows ticks of the first and last data lines; they are equal when the file has a
        /// single data line.
        /// </summary>
        public long TickStart;
        public long TickEnd;

        public Timestamping.TimeStamps[] TimeStampsArray;

        public static long ConvertDateTimeToTicks(DateTime dtInput)
        {
            return dtInput.Ticks;
        }

        public static DateTime ConvertTicksToDateTime(long lticks)
        {
            DateTime DT = new DateTime(lticks);

            // new DateTime(long) has Kind Unspecified, so ToUniversalTime treats the ticks as
            // local time and shifts them to UTC.
            return DT.ToUniversalTime();
        }

        private static Boolean IsFileLocked(Exception exception)
        {
            // The low 16 bits of the HRESULT hold the Win32 code: 32 is a sharing violation and 33
            // is a lock violation.
            int errorCode = Marshal.GetHRForException(exception) & ((1 << 16) - 1);
            return errorCode == 32 || errorCode == 33;
        }

        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // FileShare.None fails with an IOException while any other handle is open;
                // FileNotFoundException is also an IOException, so a missing file counts as
                // locked.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        public bool m_OpenDCDFile(String filename, ref String message)
        {
            // Starts at 1 so that the first data line, already read below, is counted with the
            // rest.
            int i = 1;
            FileInfo F = new FileInfo(filename);
            // Try to open an existing DCD...
            if (File.Exists(filename) && !IsFileLocked(F))
            {
                DCDFile = new StreamReader(filename);
                // Check the DCD is a SOLNOVO one...
                WorkingString = DCDFile.ReadLine();

                if (WorkingString != "MeldeVo PPS log file")
                {
                    DCDFile.Close();
                    message = "This file is not a MeldeVo timing file";
                    return false;
                }

                // The four lines after the header are skipped, which makes the sixth line the
                // first data line.
                DCDFile.ReadLine();
                DCDFile.ReadLine();
                DCDFile.ReadLine();
                DCDFile.ReadLine();


                WorkingString = DCDFile.ReadLine();

                TickStart = m_GetTickFromLine(WorkingString);

                // The loop only counts lines so the array can be sized; WorkingString ends up
                // holding the last line.
                while (!DCDFile.EndOfStream)
                {
                    WorkingString = DCDFile.ReadLine();
                    i++;
                }

                TickEnd = m_GetTickFromLine(WorkingString);

                TimeStampsArray = new TimeStamps[i];

                // DiscardBufferedData is needed after moving the position; otherwise the reader
                // would keep returning text buffered from the end of the file.
                DCDFile.BaseStream.Position = 0;
                DCDFile.DiscardBufferedData();
                // Skips the header and the four lines after it again, so j = 0 matches the first
                // data line.
                DCDFile.ReadLine();
                DCDFile.ReadLine();
                DCDFile.ReadLine();
                DCDFile.ReadLine();
                DCDFile.ReadLine();

                int j = 0;
                int secTest = 0;

                while (!DCDFile.EndOfStream)
                {
                    WorkingString = DCDFile.ReadLine();
                    // get the absolute Windows Tick
                    TimeStampsArray[j].WindowsTicks = (long)m_GetTickFromLine(WorkingString);
                    TimeStampsArray[j].WindowsDateTime = ConvertTicksToDateTime(TimeStampsArray[j].WindowsTicks);
                    TimeStampsArray[j].WindowsDateTime = TimeStampsArray[j].WindowsDateTime.ToUniversalTime();
                    TimeStampsArray[j].GPS_PPS = (DateTime)m_GetGPSDateTimeFromLine(WorkingString);
                    TimeStampsArray[j].GPS_Tick = TimeStampsArray[j].GPS_PPS.Ticks;
                    TimeStampsArray[j].Difference = TimeStampsArray[j].GPS_PPS.Ticks - TimeStampsArray[j].WindowsTicks;
                    if (j > 0)
                    {
                        // Consecutive GPS seconds must step by one and wrap, so 59 must be
                        // followed by 0. A gap only sets the message, and the method still returns
                        // true.
                        if (TimeStampsArray[j].GPS_PPS.Second != ((secTest+1) % 60))
                            message = "Inconsistency in the timing sequence";
                    }
                    secTest = TimeStampsArray[j].GPS_PPS.Second;
                    j++;
                }

                DCDFile.Close();


                return true;
            }
            else
            {
                message = "File does not exist or is already opened";
                return false;
            }
        }


        public DateTime m_GetGPSDateTimeFromLine(string line)
        {
            // Uses the last 19 characters as dd?MM?yyyy?HH?mm?ss; the separators at offsets 2, 5,
            // 10, 13 and 16 are not checked.
            string GPSTimeString = line.Substring(line.Length - 19, 19);
            Int32 d = Int32.Parse(GPSTimeString.Substring(0, 2));
            Int32 M = Int32.Parse(GPSTimeString.Substring(3, 2));
            Int32 y = Int32.Parse(GPSTimeString.Substring(6, 4));
            Int32 h = Int32.Parse(GPSTimeString.Substring(11, 2));
            Int32 m = Int32.Parse(GPSTimeString.Substring(14, 2));
            Int32 s = Int32.Parse(GPSTimeString.Substring(17, 2));
            return new DateTime(y, M, d, h, m, s);
        }

        public long m_GetTickFromLine(string line)
        {
            // The tick is a fixed-width field at characters 29 to 46; Int64.Parse throws if that
            // field is not numeric.
            string Tick = line.Substring(29, 18);
            return Int64.Parse(Tick);
        }

        public Int32 m_FindWindowsIndexBeforeTick(long W_Tick)                    // Returns the first index in windows timestamps before W_Tick
        {
            Int32 index = 0;

            // Converts the stored UTC time back to local ticks so it matches local W_Tick values.
            // The scan stops at the first entry at or after W_Tick, or at the last entry if none
            // qualifies.
            while (index < TimeStampsArray.Length - 1 && TimeStampsArray[index].WindowsDateTime.ToLocalTime().Ticks < W_Tick)
                index++;

            return index;

        }


        public Int32 m_FindWindowsIndexBeforeTickFromUTC(long W_Tick)                    // Returns the first index in windows timestamps before W_Tick
        {
            Int32 index = 0;

            while (index < TimeStampsArray.Length - 1 && TimeStampsArray[index].WindowsDateTime.Ticks < W_Tick)
                index++;

            return index;

        }


        public DateTime m_GetCorrectedTime(long W_Tick)
        {
            long diff;
            Int32 index = m_FindWindowsIndexBeforeTick(W_Tick);
            // GPS_PPS has Kind Unspecified, so ToLocalTime treats it as UTC. For example, if
            // Windows read 2,000,000 ticks (0.2 s) ahead of GPS, diff is 2,000,000, and that
            // amount is subtracted from W_Tick.
            diff = TimeStampsArray[index].WindowsTicks - TimeStampsArray[index].GPS_PPS.ToLocalTime().Ticks;
            return ConvertTicksToDateTime(W_Tick - diff);
        }

        public DateTime m_GetCorrectedTimeFromUTC(long W_Tick)
        {
            long diff;
            Int32 index = m_FindWindowsIndexBeforeTickFromUTC(W_Tick);
            diff = TimeStampsArray[index].WindowsTicks - TimeStampsArray[index].GPS_PPS.ToLocalTime().Ticks;
            // The result is tagged as UTC directly, without the local-to-UTC conversion that
            // m_GetCorrectedTime applies.
            return new DateTime(W_Tick - diff, DateTimeKind.Utc);
        }

    }
}
