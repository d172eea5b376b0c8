/*
 * Resynchronizes the frames of a SER video against a TimeBox GPS trigger log and writes each
 * matched frame as a FITS image stamped with its trigger's UTC time. Synchronize checks both files
 * and the log header. ProcessTB then parses the log into trigger records. ProcessALL reads every
 * SER frame timestamp through Analyse_SER, finds a first trigger/frame pair within tolerance, then
 * walks forward pairing triggers with frames. These methods share the log reader fileTB and the
 * lists held in fields, so ProcessTB must run before ProcessALL; mismatches go to an error log,
 * kept pairs to two text files, images to a _Resynced folder.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using File_converter.FITS_Classes;
using File_converter.SER_Classes;

using System.Runtime;

namespace File_converter

{
    /// <summary>
    /// Holds one synchronization job: the constructor fixes the two paths and the tolerance,
    /// Synchronize is the only public entry point, and all results are files written beside the SER
    /// file.
    /// </summary>
    internal class SynchSER
    {
        /// <summary>
        /// The SER path is also the base name for every output file and for the _Resynced folder.
        /// </summary>
        string TBlogFileName;
        string SERstampsFileName;
        /// <summary>
        /// Result of Synchronize: 0 a file is missing, 1 the log is too short or lacks its header,
        /// 2 ProcessTB failed, otherwise the 3 (no starting pair) or 10 (success) returned by
        /// ProcessALL.
        /// </summary>
        int StatusSending;
        /// <summary>
        /// Log reader opened by Synchronize; ProcessTB and ProcessALL each rewind it before use,
        /// and Synchronize closes it at the end.
        /// </summary>
        StreamReader fileTB;
        /// <summary>
        /// Last parsed trigger time, kept across log lines so a data line without a valid time
        /// field reuses the previous one.
        /// </summary>
        DateTimeMicroseconds dataTimeElement;
        /// <summary>
        /// Last parsed trigger delay, also carried across lines; reset to zero after a delay above
        /// 950 ms has been folded into the time.
        /// </summary>
        TimeSpan DelayTriggerTimeSpan;
        /// <summary>
        /// Tolerance as a percentage of the frameRate base chosen in ProcessALL.
        /// </summary>
        double ToleranceValue;
        double currentFrequency;
        FSER_Header F_Header;
        /// <summary>
        /// Trigger records in log order, rebuilt on each ProcessTB call.
        /// </summary>
        System.Collections.ArrayList TBTriggerArray = new System.Collections.ArrayList();
        /// <summary>
        /// When true, the trigger's delay is subtracted from each SER frame time before that time
        /// is compared with the trigger time.
        /// </summary>
        Boolean checkedSynchoCorrectionValue = true;
        /// <summary>
        /// SER frame records indexed by frame number from 0, filled by Analyse_SER.
        /// </summary>
        System.Collections.ArrayList SERheaderDateTime = new System.Collections.ArrayList();
        /// <summary>
        /// Accepted trigger/frame pairs built by ProcessALL; they drive the three text outputs and
        /// the FITS export.
        /// </summary>
        System.Collections.ArrayList SERcorrectedByTBDateTimes = new System.Collections.ArrayList();
        /// <summary>
        /// Triggers whose delay exceeded 950 ms, listed in the second section of the error log.
        /// </summary>
        System.Collections.ArrayList TBTriggerElementPPSErrorArray = new System.Collections.ArrayList();

        /// <summary>
        /// Pairs one trigger with the SER frame it was matched to.
        /// </summary>
        class SERtoTBcorrectedElement
        {
            public SERtoTBcorrectedElement(TBTriggerElement TriggerIN, SERImageElement SERtimeIN)
            {
                TBtriggerTime = TriggerIN;
                SERimageTime = SERtimeIN;
            }
            public TBTriggerElement TBtriggerTime { get; private set; }
            public SERImageElement SERimageTime { get; private set; }
        }

        /// <summary>
        /// One data line of the log: frame number, frame number within its second, UTC time and
        /// trigger delay.
        /// </summary>
        class TBTriggerElement
        {
            public TBTriggerElement(int frameNbIN, int frameInSecIN, DateTimeMicroseconds UTCTimeIN, System.TimeSpan DelayTriggerTimeSpanIN)
            {
                frameNb = frameNbIN;
                frameInSec = frameInSecIN;
                UTCTime = UTCTimeIN;
                DelayTriggerTimeSpanFrame = DelayTriggerTimeSpanIN;
            }
            /// <summary>
            /// Leaves every property at its default, with UTCTime null.
            /// </summary>
            public TBTriggerElement() { }
            public int frameNb { get; private set; }
            public int frameInSec { get; private set; }
            public DateTimeMicroseconds UTCTime { get; private set; }
            public System.TimeSpan DelayTriggerTimeSpanFrame { get; private set; }
        }

        /// <summary>
        /// Same fields as TBTriggerElement, kept as a separate type for triggers whose delay above
        /// 950 ms was rounded into the time.
        /// </summary>
        class TBTriggerElementPPSError
        {
            public TBTriggerElementPPSError(int frameNbIN, int frameInSecIN, DateTimeMicroseconds UTCTimeIN, System.TimeSpan DelayTriggerTimeSpanIN)
            {
                frameNb = frameNbIN;
                frameInSec = frameInSecIN;
                UTCTime = UTCTimeIN;
                DelayTriggerTimeSpanFrame = DelayTriggerTimeSpanIN;
            }
            public int frameNb { get; private set; }
            public int frameInSec { get; private set; }
            public DateTimeMicroseconds UTCTime { get; private set; }
            public System.TimeSpan DelayTriggerTimeSpanFrame { get; private set; }
        }

        /// <summary>
        /// One SER frame: its index in the file and its recorded timestamp to the millisecond.
        /// </summary>
        class SERImageElement
        {
            public SERImageElement(int frameNbIN, DateTimeMicroseconds SERtimeIN)
            {
                frameNb = frameNbIN;
                SERtime = SERtimeIN;
            }
            public int frameNb { get; private set; }
            public DateTimeMicroseconds SERtime { get; private set; }
        }

        /// <summary>
        /// Date and time split into parts plus a microsecond field; nothing is validated here, so a
        /// bad part only fails when it is turned into a DateTime, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        class DateTimeMicroseconds
        {
            public DateTimeMicroseconds(int yearIN, int monthIN, int dayIN, int hourIN, int minuteIN, int secondIN, int millisecondIN, int microsecondIN)
            {
                year = yearIN;
                month = monthIN;
                day = dayIN;
                hour = hourIN;
                minute = minuteIN;
                second = secondIN;
                millisecond = millisecondIN;
                microsecond = microsecondIN;
            }
            public int year { get; private set; }
            public int month { get; private set; }
            public int day { get; private set; }
            public int hour { get; private set; }
            public int minute { get; private set; }
            public int second { get; private set; }
            public int millisecond { get; private set; }
            public int microsecond { get; private set; }
        }
        /// <summary>
        /// Layout for marshalling the SER header bytes that follow the 14-byte file ID; each
        /// ByValTStr string takes a fixed 40 bytes.
        /// </summary>
        private struct FSER_Header
        {
            public int LuID;
            public int ColorID;
            public int LittleEndian;
            public int Width;
            public int Height;
            public int PixelDepth;
            public int Count;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Observer;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Instrument;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Telescope;
            public Int64 STime;
            public Int64 STimeUTC;
        };

        /// <summary>
        /// Only stores the paths and the tolerance; no file is touched until Synchronize runs.
        /// </summary>
        public SynchSER(string TBlogFileNameIN, string SERstampsFileNameIN, double ToleranceINT)
        {
            this.TBlogFileName = TBlogFileNameIN;
            this.SERstampsFileName = SERstampsFileNameIN;
            this.ToleranceValue = ToleranceINT;
        }

        /// <summary>
        /// Validates both files and the log header, then runs ProcessTB and ProcessALL; the flag
        /// chooses whether trigger delays are subtracted from frame times.
        /// </summary>
        public int Synchronize(Boolean checkedSynchoCorrection)
        {
            string TBlogLine;
            int count = 0;
            // Stored in a field because ProcessALL reads the field, not this parameter.
            checkedSynchoCorrectionValue = checkedSynchoCorrection;
            if (File.Exists(TBlogFileName) && File.Exists(SERstampsFileName))
            {
                fileTB = new StreamReader(this.TBlogFileName);
                while (fileTB.ReadLine() != null)
                {
                    count++;
                }
                if (count > 8)
                {
                    // DiscardBufferedData must come with the seek; seeking the base stream alone
                    // would leave text already in the buffer to be read again as if it were the
                    // start.
                    fileTB.DiscardBufferedData();
                    fileTB.BaseStream.Seek(0, SeekOrigin.Begin);
                    fileTB.BaseStream.Position = 0;
                    TBlogLine = fileTB.ReadLine();
                    // Encoding.ASCII turns every non-ASCII character into '?', so this strips a
                    // leading literal '?' as well as any leading non-ASCII character.
                    byte[] TBlogLineBytes = System.Text.Encoding.ASCII.GetBytes(TBlogLine);
                    if (TBlogLineBytes!= null && TBlogLineBytes.Length!= 0&& TBlogLineBytes[0] == '?')
                    {
                        TBlogLine = TBlogLine.Substring(1);
                    }
                    // Both conditions must hold: the line is not empty, and the header text starts
                    // at position 0.
                    int TBLogFileVersionBegin = TBlogLine.IndexOf("TimeBox GPS Log v");
                    if (TBlogLine != String.Empty & TBLogFileVersionBegin == 0 )
                    { 
                        // ProcessTB must succeed first, because ProcessALL relies on
                        // TBTriggerArray, currentFrequency and the delay records that it fills.
                        if (ProcessTB() == true)
                        {
                            StatusSending = ProcessALL(); //Proceed synchronisation and create FITS file
                        }
                        else 
                        { StatusSending = 2; }
                    }
                    else 
                    {  StatusSending = 1;}
                }
                else { StatusSending = 1; }
                // Runs on every path where the reader was opened, including when ProcessALL
                // returned 3.
                fileTB.Close();
            }
            else { StatusSending = 0; } //One of the files does not exist
            return(StatusSending);
        }

        private bool ProcessTB()
        {
            int TriggerYear = DateTime.UtcNow.Year;
            int TriggerMonth = DateTime.UtcNow.Month;
            int TriggerDay = DateTime.UtcNow.Day;
            int TriggerCount = 0;

            fileTB.DiscardBufferedData();
            fileTB.BaseStream.Seek(0, SeekOrigin.Begin);
            fileTB.BaseStream.Position = 0;
            string[] stringArrayTB, stringArray1TB, stringArray2TB, stringArray3TB;
            // Counts from 1 and advances on skipped lines too, so the header positions stay
            // correct.
            Int64 lineNb = 1;
            TBTriggerArray = new System.Collections.ArrayList();
            string line;
            while ((line = fileTB.ReadLine()) != null)
            {
                byte[] TBlogLineBytes = System.Text.Encoding.ASCII.GetBytes(line);
                if (TBlogLineBytes != null && TBlogLineBytes.Length != 0 && TBlogLineBytes[0] == '?')
                {
                    line = line.Substring(1);
                }
                if (lineNb == 1)
                {
                    // Takes 8 characters from column 27 and splits them on '/' as day/month/year;
                    // e.g. '05/03/21' gives day 5, month 3, year 21, and 2000 is added to the year
                    // later. A line shorter than 35 characters makes Substring throw.
                    string[] sSplitDate = line.Substring(27, 8).Trim().Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                    if (sSplitDate.Length == 3)
                    {
                        if (!Int32.TryParse(sSplitDate[2], out TriggerYear) ||
                            !Int32.TryParse(sSplitDate[1], out TriggerMonth) ||
                           !Int32.TryParse(sSplitDate[0], out TriggerDay))
                        { return false; }
                    }
                    // -------Time base frequency 
                }
                if (lineNb == 2)
                {
                    // The frequency text runs from column 51 up to 'frame/sec.'; commas become
                    // dots and invariant culture is used, so '10,0' and '10.0' both parse as 10.
                    if (!Double.TryParse(line.Substring(51, line.IndexOf("frame/sec.") - 51).Trim().Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out currentFrequency))
                    {
                        return false;
                    }
                }
                if ((lineNb > 8) )// if lineNb>8 then there are some data in the log
                {
                    // Data lines are split on commas with empty fields dropped; a line with fewer
                    // than two fields is skipped without a record.
                    stringArrayTB = line.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (stringArrayTB.Length < 2)
                    {
                        lineNb++;
                        continue;
                    }
                    // An upper bound of 3 means exactly four fields: frame number, frame in
                    // second, time and delay.
                    TriggerCount = stringArrayTB.GetUpperBound(0);
                    // A line with a different field count adds no new time. If it has at least
                    // two fields, the element below still gets added, carrying the time and delay
                    // left over from an earlier line.
                    if (stringArrayTB != null && TriggerCount == 3)
                    {
                        if ((stringArrayTB[2].Length != 0) && (stringArrayTB[2] != null))
                        {
                            // The time must split into hours, minutes and seconds.milliseconds;
                            // e.g. '21:15:07.250' gives 21, 15, 7 and 250, with the microsecond
                            // part set to 0.
                            stringArray1TB = stringArrayTB[2].Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            TriggerCount = stringArray1TB.GetUpperBound(0);
                            if (stringArray1TB != null && TriggerCount == 2 && stringArray1TB != null
                                && stringArray1TB.Length != 0 && stringArray1TB[0] != null
                                && stringArray1TB[0].Length != 0 && stringArray1TB[1] != null
                                && stringArray1TB[1].Length != 0 && stringArray1TB[2] != null && stringArray1TB[2].Length != 0)
                            {
                                stringArray2TB = stringArray1TB[2].Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                                TriggerCount = stringArray2TB.GetUpperBound(0);
                                if (stringArray2TB != null && TriggerCount == 1)
                                {
                                    dataTimeElement = new DateTimeMicroseconds(2000 + TriggerYear, TriggerMonth, TriggerDay,
                                  Convert.ToInt32(stringArray1TB[0]), Convert.ToInt32(stringArray1TB[1]),
                                  Convert.ToInt32(stringArray2TB[0]), Convert.ToInt32(stringArray2TB[1]), 0);
                                }
                            }
                       }
                        if ((stringArrayTB[3].Length != 0) && (stringArrayTB[3] != null))
                        {
                            // The delay is seconds and milliseconds split on '.'; e.g. '0.120'
                            // gives 120 ms. Convert.ToInt16 throws on values outside the Int16
                            // range.
                            stringArray3TB = stringArrayTB[3].Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            TriggerCount = stringArray3TB.GetUpperBound(0);
                            DelayTriggerTimeSpan = new TimeSpan(0, 0, 0, (int)Convert.ToInt16(stringArray3TB[0]), (int)Convert.ToInt16(stringArray3TB[1]));
                        }
                    }
                    // A delay above 950 ms is treated as whole seconds of lag. The rounded seconds
                    // are added to the time, so 21:15:07.250 with a 1.020 s delay becomes
                    // 21:15:08.250. The case is logged as a PPS error, and the delay is zeroed so
                    // the record below carries none.
                    if (DelayTriggerTimeSpan.TotalMilliseconds > 950)
                    {
                        DateTime dateAndTimeFirstTB = new DateTime(dataTimeElement.year, dataTimeElement.month, dataTimeElement.day,
                                                dataTimeElement.hour, dataTimeElement.minute, dataTimeElement.second, dataTimeElement.millisecond);

                        dateAndTimeFirstTB = dateAndTimeFirstTB.AddSeconds(Convert.ToInt32(Math.Round(DelayTriggerTimeSpan.TotalSeconds)));
                        dataTimeElement = new DateTimeMicroseconds(dateAndTimeFirstTB.Year, dateAndTimeFirstTB.Month,
                            dateAndTimeFirstTB.Day, dateAndTimeFirstTB.Hour, dateAndTimeFirstTB.Minute,
                            dateAndTimeFirstTB.Second, dateAndTimeFirstTB.Millisecond, 0);
                        TBTriggerElementPPSError triggerPPSError = new TBTriggerElementPPSError(Convert.ToInt32(stringArrayTB[0]),
                            Convert.ToInt32(stringArrayTB[1]), dataTimeElement, DelayTriggerTimeSpan);

                        TBTriggerElementPPSErrorArray.Add(triggerPPSError);
                        DelayTriggerTimeSpan = new TimeSpan();
                    }
                    // Added for every line with at least two fields; the frame numbers come from
                    // fields 0 and 1, and Convert.ToInt32 throws if either is not an integer.
                    TBTriggerElement triggerLine = new TBTriggerElement(Convert.ToInt32(stringArrayTB[0]), Convert.ToInt32(stringArrayTB[1]), dataTimeElement, DelayTriggerTimeSpan);
                    TBTriggerArray.Add(triggerLine);
                }
                lineNb++;
            }
            // At least two trigger records are needed for success.
            if (TBTriggerArray.Count > 1)
            { return true; }
            else { return false; }
        }

        /// <summary>
        /// Matches triggers to SER frames and writes all outputs. Returns 3 when no trigger/frame
        /// pair falls within tolerance; otherwise returns 10 after writing the three text files and
        /// one FITS file per kept pair.
        /// </summary>
        private int ProcessALL()
        {
            int frameRate=0;

            fileTB.DiscardBufferedData();
            fileTB.BaseStream.Seek(0, SeekOrigin.Begin);
            fileTB.BaseStream.Position = 0;

            LogInfo.Info MyHeader=null;
            // Header details for the FITS files come from LogParser for the SER path and are
            // marked as resynchronized; the same object is handed to every FITS file written
            // below.
            MyHeader = LogParser.m_GetInfoFromLogTxt(SERstampsFileName);
            MyHeader.HasBeenResync = true;
            BinaryReader SERreader = new BinaryReader(File.Open(SERstampsFileName, FileMode.Open));

            byte[] headerBuffer = new byte[168]; //size 168
            // Reads the 168 bytes after the 14-byte file ID; the buffer is pinned so
            // Marshal.PtrToStructure can copy from its address, and it is freed right after.
            SERreader.BaseStream.Seek(14, SeekOrigin.Begin);
            SERreader.Read(headerBuffer, 0, 168);
            GCHandle pinnedPacket = GCHandle.Alloc(headerBuffer, GCHandleType.Pinned);
            this.F_Header = (FSER_Header)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(),
                               typeof(FSER_Header));
            pinnedPacket.Free();

            SERreader.Close();


            FITS FITS = new FITS();
            // Analyse_SER refills the field and also returns it, so this assigns the same list.
            SERheaderDateTime = Analyse_SER(SERstampsFileName);

            // frameRate is the millisecond base of the tolerance window. The frequency is rounded
            // by Convert.ToInt16 (halves go to even), and only the listed values change the 1000
            // ms default; e.g. 10 frames/s gives 95, so a 50% tolerance allows 95*50/100 = 47.5
            // ms.
            frameRate = 1000; //if the frameRate is not found
            if (currentFrequency >=1) {
                switch (Convert.ToInt16(currentFrequency))
                {
                    case 2: frameRate = 500; break;
                    case 4: frameRate = 240; break;
                    case 6: frameRate = 160; break;
                    case 8: frameRate = 120; break;
                    case 10: frameRate = 95; break;
                    case 15: frameRate = 65; break;
                    case 20: frameRate = 47; break;
                    case 24: frameRate = 40; break;
                }
             }   // select the frame rate to be assumed for error calculation
 


            Int32 TBtriggerNb = 0;
            Int32 SERFrameNb = 0;
            // Starting bound of 23:59:59 for the first comparison.
            TimeSpan TBtoSERT_MaxvalueMINUS =new TimeSpan(23,59,59);
            Boolean stampFound = false;
            
            // Searches for a starting pair trigger by trigger, trying every SER frame in order for
            // each trigger.
            for (int TB_count = 0; TB_count < TBTriggerArray.Count; TB_count++)
            {
                DateTime TBT = new DateTime(((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.year, ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.month, ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.day,
                                    ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.hour, ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.minute, ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.second,
                                    ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.millisecond);
                for (int SER_count = 0; SER_count < SERheaderDateTime.Count; SER_count++)
                {

                    DateTime SERT = new DateTime(((SERImageElement)SERheaderDateTime[SER_count]).SERtime.year, ((SERImageElement)SERheaderDateTime[SER_count]).SERtime.month, ((SERImageElement)SERheaderDateTime[SER_count]).SERtime.day,
                                    ((SERImageElement)SERheaderDateTime[SER_count]).SERtime.hour, ((SERImageElement)SERheaderDateTime[SER_count]).SERtime.minute, ((SERImageElement)SERheaderDateTime[SER_count]).SERtime.second,
                                    ((SERImageElement)SERheaderDateTime[SER_count]).SERtime.millisecond);

                    if (checkedSynchoCorrectionValue) //if specified the following chages the SER Frame Time to the trigger equivalent according to the Delay time of the trigger
                    {
                        TimeSpan TS_Trigger = ((TBTriggerElement)TBTriggerArray[TB_count]).DelayTriggerTimeSpanFrame;
                        SERT = SERT.Subtract(TS_Trigger);
                    }

                    // The difference is frame minus trigger; Convert.ToInt32 below rounds it to
                    // whole milliseconds and throws OverflowException beyond about 24.8 days.
                    TimeSpan TS_TBtoSERT = SERT.Subtract(TBT);
                    
                    // Pushing both counters past their ends stops both loops at the first pair
                    // within tolerance, so the earliest suitable trigger wins, not the closest
                    // pair. With a 47.5 ms window, a frame 30 ms after trigger 0 is taken even if
                    // a later trigger matches within 2 ms.
                    if (Math.Abs(TBtoSERT_MaxvalueMINUS.TotalMilliseconds) > Math.Abs(TS_TBtoSERT.TotalMilliseconds)
                        && Math.Abs( Convert.ToInt32(TS_TBtoSERT.TotalMilliseconds))<Math.Abs(frameRate*ToleranceValue/100))
                    {
                        TBtoSERT_MaxvalueMINUS = SERT.Subtract(TBT);
                        TBtriggerNb = TB_count;
                        SERFrameNb = SER_count;
                        stampFound = true;
                        TB_count = TBTriggerArray.Count + 1;
                        SER_count = SERheaderDateTime.Count+1;
                    }
                }
            }
            // Returns before any output file is written.
            if (stampFound == false) return 3; //No Timestamps found in the given time frame
            // Error log beside the SER file, overwritten on each run; its first section lists
            // triggers that did not fit the next frame.
            StreamWriter writeErrorFile = new StreamWriter(SERstampsFileName + "_TimeBoxSynchError.txt");
            writeErrorFile.WriteLine("TimeBox ERROR Log, Date of synchronization (UTC)" + DateTime.UtcNow.ToString("dd/MM/yy HH:mm:ss.fff"));
            writeErrorFile.WriteLine("Tolerance: " + ToleranceValue + "%");
            writeErrorFile.WriteLine("Error type, Trigger #, Trigger # in sec, Trigger Time, SER #, SER Time");
            writeErrorFile.WriteLine("-----------------------------------------------------------------");
            // Walks forward from the starting pair. SERFrameNb moves only when a frame is paired,
            // so each trigger is tried against the next unused frame. Once the frames run out, the
            // guard below skips every remaining trigger without logging it.
            for (int TB_count = TBtriggerNb; TB_count < TBTriggerArray.Count; TB_count++)
            {
                if (TB_count >= 0 && TB_count < TBTriggerArray.Count && SERFrameNb < SERheaderDateTime.Count)
                {
                    DateTime SERT_count = new DateTime(((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.year, ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.month, ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.day,
                                       ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.hour, ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.minute, ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.second,
                                       ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.millisecond);
                    DateTime TBT_count = new DateTime(((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.year, ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.month,
                        ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.day, ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.hour, ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.minute,
                        ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.second, ((TBTriggerElement)TBTriggerArray[TB_count]).UTCTime.millisecond);

                    if (checkedSynchoCorrectionValue) //if specified the following chages the SER Frame Time to the trigger equivalent according to the Delay time of the trigger
                    {
                        TimeSpan TS_Trigger = ((TBTriggerElement)TBTriggerArray[TB_count]).DelayTriggerTimeSpanFrame;
                        SERT_count = SERT_count.Subtract(TS_Trigger);
                    }
                    // The sign here is trigger minus frame, the reverse of the search, but only
                    // the magnitude is used.
                    TimeSpan TBtoSERTresult=TBT_count.Subtract(SERT_count);

                    // Within tolerance: the two are paired and the next frame becomes the
                    // candidate.
                    if (Math.Abs( Convert.ToInt32(TBtoSERTresult.TotalMilliseconds))<Math.Abs(frameRate*ToleranceValue/100))
                    {
                        SERcorrectedByTBDateTimes.Add(new SERtoTBcorrectedElement(((TBTriggerElement)TBTriggerArray[TB_count]), ((SERImageElement)SERheaderDateTime[SERFrameNb])));
                        SERFrameNb++;
                    }
                    else
                    {
                        // Logs the trigger with the next unused frame and that frame's time,
                        // delay-corrected when correction is on.
                        writeErrorFile.WriteLine("Above tolerance," + ((TBTriggerElement)TBTriggerArray[TB_count]).frameNb + ","
                            + ((TBTriggerElement)TBTriggerArray[TB_count]).frameInSec + "," + TBT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "," +
                            ((SERImageElement)SERheaderDateTime[SERFrameNb]).frameNb + "," + SERT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                        //we search for another SER frame time that fulfills the requirement
                        //starting with the following SER frame
                        Boolean correctionMade = false;
                        // Every later frame within tolerance of this trigger is added as a pair.
                        // The loop does not stop at the first match, so SERFrameNb ends on the
                        // last matching frame. Unlike the check above, the milliseconds are not
                        // rounded here.
                        for (int SERcount = SERFrameNb + 1; SERcount < SERheaderDateTime.Count; SERcount++)
                        {
                            SERT_count = new DateTime(((SERImageElement)SERheaderDateTime[SERcount]).SERtime.year, ((SERImageElement)SERheaderDateTime[SERcount]).SERtime.month,
                                ((SERImageElement)SERheaderDateTime[SERcount]).SERtime.day,
                                ((SERImageElement)SERheaderDateTime[SERcount]).SERtime.hour, ((SERImageElement)SERheaderDateTime[SERcount]).SERtime.minute,
                                ((SERImageElement)SERheaderDateTime[SERcount]).SERtime.second, ((SERImageElement)SERheaderDateTime[SERcount]).SERtime.millisecond);
                            // The delay correction is applied to the frame time here too.
                            if (checkedSynchoCorrectionValue)
                            {
                                SERT_count = SERT_count.Subtract(((TBTriggerElement)TBTriggerArray[TB_count]).DelayTriggerTimeSpanFrame);
                            }
                            TimeSpan TBtoSERTresultCorr = SERT_count.Subtract(TBT_count);
                            if (Math.Abs(TBtoSERTresultCorr.TotalMilliseconds)<Math.Abs(frameRate*ToleranceValue)/100)
                            {

                                SERcorrectedByTBDateTimes.Add(new SERtoTBcorrectedElement(((TBTriggerElement)TBTriggerArray[TB_count]),
                                    ((SERImageElement)SERheaderDateTime[SERcount])));
                                SERFrameNb = SERcount ;
                                correctionMade = true;
                            }
                        }
                        // Logs the last matched frame with its raw time, without the delay
                        // subtraction, then moves past that frame.
                        if (correctionMade == true)
                        {
                            SERT_count = new DateTime(((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.year, ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.month,
                                        ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.day,
                                        ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.hour, ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.minute,
                                        ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.second, ((SERImageElement)SERheaderDateTime[SERFrameNb]).SERtime.millisecond);
                            writeErrorFile.WriteLine("Correction," + ((TBTriggerElement)TBTriggerArray[TB_count]).frameNb + ","
                                + ((TBTriggerElement)TBTriggerArray[TB_count]).frameInSec + "," + TBT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "," +
                                ((SERImageElement)SERheaderDateTime[SERFrameNb]).frameNb + "," + SERT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                            SERFrameNb++;
                        }
                        else
                        {
                            // No frame fits this trigger; the frame pointer stays put, so the same
                            // frame is tried against the next trigger.
                            writeErrorFile.WriteLine("Missing Trigger," + ((TBTriggerElement)TBTriggerArray[TB_count]).frameNb + ","
                                + ((TBTriggerElement)TBTriggerArray[TB_count]).frameInSec + "," + TBT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)); ;
                        }
                    }
                }

            }
            writeErrorFile.WriteLine("-----------------------------------------------------------------");
            writeErrorFile.WriteLine("Error type, Trigger #, Trigger # in sec, Trigger Time, Delay (sec)");
            // Second section: triggers whose delay above 950 ms was rounded into the time, each
            // shown with that delay in seconds.
            foreach (TBTriggerElementPPSError triggerLine in TBTriggerElementPPSErrorArray)
            {
                DateTime TBT_count = new DateTime(triggerLine.UTCTime.year, triggerLine.UTCTime.month, triggerLine.UTCTime.day, triggerLine.UTCTime.hour,
                                                triggerLine.UTCTime.minute, triggerLine.UTCTime.second, triggerLine.UTCTime.millisecond);

                writeErrorFile.WriteLine("Corrected Trigger Time," + triggerLine.frameNb + "," + triggerLine.frameInSec + "," + TBT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "," + triggerLine.DelayTriggerTimeSpanFrame.TotalSeconds);
            }

            writeErrorFile.WriteLine("-----------------------------------------------------------------");
            writeErrorFile.WriteLine("Error type, Trigger #, Trigger # in sec, Trigger Time, SER #, SER Time");

            // Indices of the pairs to drop, collected in ascending order.
            System.Collections.ArrayList NonSynchronousTBandSER = new System.Collections.ArrayList();
            // All pairs are checked again, applying the delay correction to the frame time when
            // it is enabled. A pair outside tolerance is reported and dropped.
            for (int count = 0; count < SERcorrectedByTBDateTimes.Count; count++)
            {
                SERtoTBcorrectedElement SERTBelement = (SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count];

                DateTime SERT_count = new DateTime(SERTBelement.SERimageTime.SERtime.year, SERTBelement.SERimageTime.SERtime.month, 
                    SERTBelement.SERimageTime.SERtime.day, SERTBelement.SERimageTime.SERtime.hour, SERTBelement.SERimageTime.SERtime.minute,
                                    SERTBelement.SERimageTime.SERtime.second, SERTBelement.SERimageTime.SERtime.millisecond);
                DateTime TBT_count = new DateTime(SERTBelement.TBtriggerTime.UTCTime.year, SERTBelement.TBtriggerTime.UTCTime.month,
                    SERTBelement.TBtriggerTime.UTCTime.day, SERTBelement.TBtriggerTime.UTCTime.hour, SERTBelement.TBtriggerTime.UTCTime.minute,
                    SERTBelement.TBtriggerTime.UTCTime.second, SERTBelement.TBtriggerTime.UTCTime.millisecond);

                // Same test as the pairing: trigger time against frame time, minus the delay when
                // correction is on. A pair exactly at the limit is kept, because only '>' rejects.
                if (Math.Abs(TBT_count.Subtract(checkedSynchoCorrectionValue ? SERT_count.Subtract(SERTBelement.TBtriggerTime.DelayTriggerTimeSpanFrame) : SERT_count).TotalMilliseconds) > Math.Abs(frameRate*ToleranceValue)/100)
                {
                    NonSynchronousTBandSER.Add(count);
                    writeErrorFile.WriteLine("Non synchronous, " + SERTBelement.TBtriggerTime.frameNb + "," +
                        SERTBelement.TBtriggerTime.frameInSec + "," + TBT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "," +
                        SERTBelement.SERimageTime.frameNb + "," + SERT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                }
            }

            // Reversed so removal runs from the highest index down, keeping lower indices valid;
            // e.g. indices 2 and 5 remove 5 first, then 2.
            NonSynchronousTBandSER.Reverse();
            foreach (int NonSynchronousTBandSERCount in NonSynchronousTBandSER)
            {
                SERcorrectedByTBDateTimes.RemoveAt(NonSynchronousTBandSERCount);
            }

            writeErrorFile.WriteLine("-----------------------------------------------------------------");
            writeErrorFile.Close();
            writeErrorFile.Dispose();

            //to write the file _TimeBoxSynchFramesDetail.txt with the list of SER#&TBT#
            writeErrorFile = new StreamWriter(SERstampsFileName + "_TimeBoxSynchFramesDetail.txt");
            writeErrorFile.WriteLine("TimeBox GPS synchronization details, Date of synchronization (UTC)" + DateTime.UtcNow.ToString("dd/MM/yy HH:mm:ss.fff"));
            writeErrorFile.WriteLine("Tolerance: " + ToleranceValue + "%");
            writeErrorFile.WriteLine("Trigger #, Trigger # in sec, Trigger Time, SER #, SER Time");
            writeErrorFile.WriteLine("-----------------------------------------------------------------");

            // One line per kept pair, with the trigger time and the raw SER frame time.
            foreach (SERtoTBcorrectedElement SERTBelement in SERcorrectedByTBDateTimes)
            {

                DateTime TBT_count = new DateTime(SERTBelement.TBtriggerTime.UTCTime.year, SERTBelement.TBtriggerTime.UTCTime.month, SERTBelement.TBtriggerTime.UTCTime.day,
                    SERTBelement.TBtriggerTime.UTCTime.hour, SERTBelement.TBtriggerTime.UTCTime.minute, SERTBelement.TBtriggerTime.UTCTime.second, SERTBelement.TBtriggerTime.UTCTime.millisecond);
                DateTime SERT_count = new DateTime(SERTBelement.SERimageTime.SERtime.year, SERTBelement.SERimageTime.SERtime.month,
                    SERTBelement.SERimageTime.SERtime.day, SERTBelement.SERimageTime.SERtime.hour, SERTBelement.SERimageTime.SERtime.minute,
                    SERTBelement.SERimageTime.SERtime.second, SERTBelement.SERimageTime.SERtime.millisecond);
                writeErrorFile.WriteLine("" + SERTBelement.TBtriggerTime.frameNb + "," + SERTBelement.TBtriggerTime.frameInSec + "," + TBT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "," +
               SERTBelement.SERimageTime.frameNb + "," + SERT_count.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));


            }

            writeErrorFile.WriteLine("-----------------------------------------------------------------");
            writeErrorFile.Close();
            writeErrorFile.Dispose();

            //to write the file _TimeBoxSynch.txt with the list of HH,MM,SS and DEC# corresponding to the SER# 
            writeErrorFile = new StreamWriter(SERstampsFileName + "_TimeBoxSynch.txt");
            writeErrorFile.WriteLine("TimeBox GPS Log, Date of synchronization (UTC)" + DateTime.UtcNow.ToString("dd/MM/yy HH:mm:ss.fff"));
            // Reads the first kept pair, so at least one pair must survive the recheck; the date
            // parts are written without zero padding, e.g. 5/3/2021.
            writeErrorFile.WriteLine("Date of recording (UTC, dd/mm/yyyy): " + ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[0]).TBtriggerTime.UTCTime.day
                + "/" + ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[0]).TBtriggerTime.UTCTime.month + "/" + ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[0]).TBtriggerTime.UTCTime.year);
            writeErrorFile.WriteLine("Tolerance: " + ToleranceValue + "%");
            writeErrorFile.WriteLine("SER # frame, Time (HH:MM:SS.mmm.uuu)");
            writeErrorFile.WriteLine("-----------------------------------------------------------------");

            // Maps each kept SER frame number to its trigger time. 'D'+2 forms the format 'D2',
            // which pads to two digits. ProcessTB sets every microsecond to 0, so the last group
            // prints 000.
            for (int count=0; count<SERcorrectedByTBDateTimes.Count; count++)
            {
                writeErrorFile.WriteLine("" + ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).SERimageTime.frameNb + ","
                   + ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).TBtriggerTime.UTCTime.hour.ToString("D" + 2) + ":" +
                   ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).TBtriggerTime.UTCTime.minute.ToString("D" + 2) + ":" +
                   ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).TBtriggerTime.UTCTime.second.ToString("D" + 2) + "." +
                   ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).TBtriggerTime.UTCTime.millisecond.ToString("D" + 3) + "." +
                   ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).TBtriggerTime.UTCTime.microsecond.ToString("D" + 3));
            }

            writeErrorFile.WriteLine("-----------------------------------------------------------------");
            writeErrorFile.Close();
            writeErrorFile.Dispose();

            //to synchronize the SER- The new Frame corresponds to the equivalent UTCTime of the OLD SER Frame# in UTCTIme 

            SER MySER = new SER();
            // A progress window kept on top; DoEvents lets it paint before the loop below, which
            // runs on the same thread.
            var resyncWait = new ResyncWait();
            resyncWait.TopMost = true;
            resyncWait.StartPosition = FormStartPosition.CenterParent;
            resyncWait.Show();
            System.Windows.Forms.Application.DoEvents();
            for (int count = 0; count < SERcorrectedByTBDateTimes.Count; count++)
            {
                int SERoldFrame = ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).SERimageTime.frameNb;
                DateTimeMicroseconds TBTriggerTimeInUTC = ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).TBtriggerTime.UTCTime;




                // The output folder is '<name>_Resynced' beside the SER file, created on first
                // need.
                if (!Directory.Exists(Path.GetDirectoryName(SERstampsFileName) +"\\"+ Path.GetFileNameWithoutExtension(SERstampsFileName) + "_Resynced\\"))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(SERstampsFileName) + "\\" + Path.GetFileNameWithoutExtension(SERstampsFileName) + "_Resynced\\");
                }

                // The file name carries the old frame number padded to five digits; e.g. frame 42
                // gives '<name>_image_00042.fits'.
                string FITSstampsFileName = Path.GetDirectoryName(SERstampsFileName) + "\\" + Path.GetFileNameWithoutExtension(SERstampsFileName) + "_Resynced\\" + 
                    Path.GetFileNameWithoutExtension(SERstampsFileName) + "_image_" + String.Format("{0:00000}", SERoldFrame) + ".fits";

                // The SER header is read again for each frame, and the file is closed at the end
                // of each iteration.
                MySER.FileName = SERstampsFileName;
                MySER.m_ReadHeader();
                int sizePixel;
                // 8-bit samples take one byte and any other depth takes two; e.g. 640x480 at 16
                // bits needs a 614400-byte buffer.
                if (MySER.ReadHeader.PixelDepth == 8)
                { sizePixel = 1; }
                else { sizePixel = 2; }
                byte[] buffer = new byte[MySER.ReadHeader.Width * MySER.ReadHeader.Height * sizePixel];

                FITS = new FITS();
                // Every FITS file shares the one MyHeader object, so BZERO below is set on it
                // again for each frame.
                FITS.HeaderInformation = MyHeader;
                 // The frame's originally recorded timestamp is kept alongside the new one.
                 FITS.OriginalDateTime = MySER.m_ReadFrameTimestamp(((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).SERimageTime.frameNb);
                FITS.m_OpenWriteSingleFits(FITSstampsFileName, MySER.ReadHeader.Width, MySER.ReadHeader.Height, sizePixel * 8);
                DateTime UTCtemp = new DateTime(TBTriggerTimeInUTC.year, TBTriggerTimeInUTC.month, TBTriggerTimeInUTC.day, TBTriggerTimeInUTC.hour, TBTriggerTimeInUTC.minute,
                    TBTriggerTimeInUTC.second, TBTriggerTimeInUTC.millisecond, DateTimeKind.Utc);
                // One microsecond is 10 ticks, so microsecond*10 ticks are added; only the Ticks
                // of this value are used.
                DateTime UTCnew = new DateTime(UTCtemp.Ticks + TBTriggerTimeInUTC.microsecond * 10);
                MySER.m_ReadFrame(SERoldFrame, ref buffer);
                // Deeper samples are stored with BZERO 32767 after 11-, 12-, 14- and 16-bit data
                // is converted to 15 bits; other depths above 8 are saved as read.
                if (MySER.ReadHeader.PixelDepth > 8)
                {
                    FITS.HeaderInformation.BZERO = 32767;
                    if (MySER.ReadHeader.PixelDepth == 12)
                        buffer = FormatConverter.m_ConvertMono12ToMono15(buffer);
                    if (MySER.ReadHeader.PixelDepth == 16)
                        buffer = FormatConverter.m_ConvertMono16ToMono15(buffer);
                    if (MySER.ReadHeader.PixelDepth == 14)
                        buffer = FormatConverter.m_ConvertMono14ToMono15(buffer);
                    if (MySER.ReadHeader.PixelDepth == 11)
                        buffer = FormatConverter.m_ConvertMono11ToMono15(buffer);
                }
                else
                    FITS.HeaderInformation.BZERO = 0;
                // Written under the old frame number, with the trigger's UTC ticks as the new
                // time.
                FITS.m_SaveSingleFitsImage(buffer, ((SERtoTBcorrectedElement)SERcorrectedByTBDateTimes[count]).SERimageTime.frameNb, UTCnew.Ticks);
                FITS.CloseFits();
                MySER.m_CloseReadFile();
            }
            // The window closes only after every FITS file has been written.
            resyncWait.Close();
            // Frees the log reader here; Synchronize closes it again afterwards.
            fileTB.Dispose();
            fileTB.Close();
            return 10; //for success of synchronization

        }

        /// <summary>
        /// Opens the SER file and reads one timestamp per frame, up to the header's Count, into a
        /// list that is also stored in SERheaderDateTime. Each timestamp is treated as DateTime
        /// ticks; the part below a millisecond is dropped, and the microsecond is set to 0.
        /// </summary>
        private System.Collections.ArrayList Analyse_SER(string SERFilenameString)
        {
            SERheaderDateTime = new System.Collections.ArrayList();
            SER MySER = new SER();
            MySER.FileName = SERFilenameString;
            MySER.m_ReadHeader();
            for (int NumberSerHeaders = 0; NumberSerHeaders < MySER.ReadHeader.Count; NumberSerHeaders++)
            {
                DateTime tempDateTime = new DateTime(MySER.m_ReadFrameTimestamp(NumberSerHeaders));
                SERImageElement SERimageLine = new SERImageElement(NumberSerHeaders, new DateTimeMicroseconds(tempDateTime.Year, tempDateTime.Month,
                    tempDateTime.Day, tempDateTime.Hour, tempDateTime.Minute, tempDateTime.Second, tempDateTime.Millisecond, 0));
                SERheaderDateTime.Add(SERimageLine);

            }
            MySER.m_CloseReadFile();
            return SERheaderDateTime;

        }
    }
}
