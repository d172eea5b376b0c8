/*
 * Loads a text log in which each data line pairs a PC tick count with a GPS second, and uses it to
 * correct PC timestamps. m_OpenDCDFile checks the header line and takes TickStart from the first
 * data line. It then counts the remaining lines and takes TickEnd from the last one. Finally it
 * rewinds the file and fills TimeStampsArray with one entry per data line. m_GetCorrectedTime uses
 * m_FindWindowsIndexBeforeTick to pick an entry, then shifts a tick by that entry's offset between
 * PC ticks and local GPS time. m_OpenDCDFile must succeed before the lookups run, since they index
 * TimeStampsArray.
 */
using System;
using System.IO;
using System.IO.Ports;

using System.Runtime.InteropServices;

namespace SyreMex
{
    class Timestamping
    {
        private StreamReader DCDFile;

        private string WorkingString;
        

        public long TickStart;
        public long TickEnd;

        /// <summary>
        /// One log line: WindowsTicks is the PC tick read from the line, WindowsDateTime is the
        /// same instant converted from local time to UTC, GPS_PPS is the GPS second at the end of
        /// the line, and Difference is GPS_Tick minus WindowsTicks.
        /// </summary>
        public struct TimeStamps
        {
            public DateTime GPS_PPS;
            public long GPS_Tick;

            public DateTime WindowsDateTime;
            public long WindowsTicks;
            public long Difference;

        };

        public TimeStamps[] TimeStampsArray;

        public static long ConvertDateTimeToTicks(DateTime dtInput)
        {
            return dtInput.Ticks;
        }

        public static DateTime ConvertTicksToDateTime(long lticks)
        {
            return new DateTime(lticks);
        }

        /// <summary>
        /// Keeps the low 16 bits of the HRESULT, which hold the Win32 error code; 32 and 33 are the
        /// sharing-violation and lock-violation codes.
        /// </summary>
        private static bool IsFileLocked(Exception exception)
        {
            int errorCode = Marshal.GetHRForException(exception) & ((1 << 16) - 1);
            return errorCode == 32 || errorCode == 33;
        }

        /// <summary>
        /// Any IOException, including a missing file, counts as locked; the probe handle is closed
        /// before returning.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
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

        public Boolean m_OpenDCDFile(string filename, ref string message)
        {
                       

            FileInfo fileInfo = new FileInfo(filename);

            if ((File.Exists(filename)) && (!IsFileLocked(fileInfo)))        
            {
                int N=1;

            DCDFile = new StreamReader(filename);

            


            // The first line must equal the expected header exactly; otherwise the file is closed
            // and rejected.
            WorkingString = DCDFile.ReadLine();

            if (WorkingString != "Solnovo Trigger PPS log file")
            {
                // Wrong file

                DCDFile.Close();
                message = "This file is not a Solnovo Trigger timing file";

                return false;
            }

            // Four more header lines precede the data, which begin on the sixth line.
            DCDFile.ReadLine();
            DCDFile.ReadLine();
            DCDFile.ReadLine();
            DCDFile.ReadLine();

            WorkingString = DCDFile.ReadLine();
            TickStart = m_GetTickFromLine(WorkingString);

            // Read up to the last line for the end tick

                while (DCDFile.EndOfStream == false)
                {
                    WorkingString = DCDFile.ReadLine();
                    // N starts at 1 for the line already read, so it ends as the count of data
                    // lines. For example, 5 header lines plus 100 data lines give N = 100, and the
                    // second pass fills the array exactly.
                    N++;
                }

                TickEnd = m_GetTickFromLine(WorkingString);


                // Allocate memory for the array

                TimeStampsArray = new TimeStamps[N];


                // Come back to beggining of the file

                DCDFile.BaseStream.Position = 0;
                // Without this, the reader would keep serving text buffered from the first pass
                // after the stream is rewound.
                DCDFile.DiscardBufferedData();


                DCDFile.ReadLine();
                DCDFile.ReadLine();
                DCDFile.ReadLine();
                DCDFile.ReadLine();
                DCDFile.ReadLine();


            int i = 0;
            int lastsecond=0;

            while (DCDFile.EndOfStream == false)
            {
                WorkingString = DCDFile.ReadLine();

                TimeStampsArray[i].WindowsTicks = m_GetTickFromLine(WorkingString);
                TimeStampsArray[i].WindowsDateTime = ConvertTicksToDateTime(TimeStampsArray[i].WindowsTicks);
                TimeStampsArray[i].WindowsDateTime = TimeStampsArray[i].WindowsDateTime.ToUniversalTime();

                TimeStampsArray[i].GPS_PPS = m_GetGPSDateTimeFromLine(WorkingString);
                TimeStampsArray[i].GPS_Tick = TimeStampsArray[i].GPS_PPS.Ticks;
                TimeStampsArray[i].Difference = TimeStampsArray[i].GPS_PPS.Ticks - TimeStampsArray[i].WindowsTicks ;

                // The nested if covers only the check; the following assignment runs for every
                // line, including the first, which seeds lastsecond. A gap sets message, but
                // loading continues and still returns true. A 59 followed by 0 passes through the
                // modulo.
                if (i > 0)
                    if (TimeStampsArray[i].GPS_PPS.Second != ((lastsecond+1)%60))
                    {
                        message = "Inconsistency in the timing sequence";
                    }
                    lastsecond = TimeStampsArray[i].GPS_PPS.Second ;

                i++;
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

        /// <summary>
        /// Reads the last 19 characters: two-digit day, month, hour, minute and second and a
        /// four-digit year at offsets 0, 3, 6, 11, 14 and 17. The result has an unspecified Kind.
        /// </summary>
        public DateTime m_GetGPSDateTimeFromLine(string line)
        {


            // find and get the GPS date and time within the string


            string GPSDateTimeField = line.Substring(line.Length - 19,19);

            int Day = Int32.Parse(GPSDateTimeField.Substring(0, 2));
            int Month = Int32.Parse(GPSDateTimeField.Substring(3, 2));
            int Year = Int32.Parse(GPSDateTimeField.Substring(6, 4));
            int Hour = Int32.Parse(GPSDateTimeField.Substring(11, 2));
            int Minute = Int32.Parse(GPSDateTimeField.Substring(14, 2));
            int Second = Int32.Parse(GPSDateTimeField.Substring(17, 2));

            return new DateTime(Year, Month, Day, Hour, Minute, Second);

        }

        public Int64 m_GetTickFromLine(string line)
        {


            // The PC tick is the 18 characters starting at index 29.
            return Int64.Parse(line.Substring(29, 18));



        }

        /// <summary>
        /// Returns the first entry whose local time is not earlier than W_Tick. A tick later than
        /// the last entry returns the last entry.
        /// </summary>
        public int m_FindWindowsIndexBeforeTick(Int64 W_Tick)
        {
            int i=0;


            // ToLocalTime reverses the UTC conversion made at load time, so the comparison is in
            // local ticks like W_Tick; a tick before the first entry returns 0.
            while (i < TimeStampsArray.Length - 1 && TimeStampsArray[i].WindowsDateTime.ToLocalTime().Ticks < W_Tick)
            {
                i++;

            }

            return i;
        }

        public DateTime m_GetCorrectedTime(Int64 W_Tick)
        {
            int i = m_FindWindowsIndexBeforeTick(W_Tick);


            // ToLocalTime treats the unspecified GPS time as UTC. Example: WindowsTicks 1,000,500
            // and a local GPS time of 1,000,000 give a correction of 500, so W_Tick 1,200,800
            // becomes 1,200,300.
            Int64 CorrectionTicks = ((TimeStampsArray[i].WindowsTicks) - (TimeStampsArray[i].GPS_PPS.ToLocalTime().Ticks));

            return ConvertTicksToDateTime(W_Tick - CorrectionTicks);

        }

    }


}
