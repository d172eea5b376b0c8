using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MeldeVo
{

    /// <summary>
    /// This is not a standard ser file format : header is 178 bytes and HEADER from User buffer is written in the file
    /// All programs must be adapted to read FSER_HEADER
    /// </summary>
    class SER
    {
        private string NomApplication = "MeldeVo";


        /// <summary>
        /// Header with User data
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct FSER_Header
        {
            /// <summary>
            /// Name of the acquisition software
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string AppName;

            /// <summary>
            /// Used if frame monochrome
            /// </summary>
            public Int32 LuID;

            /// <summary>
            /// Generally empty
            /// </summary>
            public Int32 ColorID;

            /// <summary>
            /// Always 0 for PC
            /// </summary>
            public Int32 LittleEndian;

            /// <summary>
            /// Width of frame
            /// </summary>
            public Int32 Width;

            /// <summary>
            /// Height of frame
            /// </summary>
            public Int32 Height;

            /// <summary>
            /// Generally 8 bits
            /// </summary>
            public Int32 PixelDepth;

            /// <summary>
            /// Number of frames. Should be equal to number of timestamps
            /// </summary>
            public Int32 Count;

            /// <summary>
            /// Not used
            /// </summary>
            public Int16 Pad;

            /// <summary>
            /// Observer name
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Observer;

            /// <summary>
            /// Instrument name
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Instrument;

            /// <summary>
            /// Telescope name
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Telescope;

            /// <summary>
            /// Date and Time of start acquisition in local ticks
            /// </summary>
            public Int64 STime;

            /// <summary>
            /// Date and Time of start acquisition in UTC ticks
            /// </summary>
            public Int64 STimeUTC;
        }

        /// <summary>
        /// Marshalled with sequential layout and Pack = 2 this is 178 bytes: 12 + 7*4 + 2 + 40*3 + 8*2
        /// (120-byte names, two 8-byte times), so name fields start at 42 and STime at 162.
        /// </summary>
        private FSER_Header Header = new FSER_Header();
        /// <summary>
        /// Initial capacity of 64000; m_WriteFrame doubles it when it is full.
        /// </summary>
        private Int64[] Timestamps = new Int64[64000];

        private BinaryWriter SER_Writer;
        public Int64 Height, Width;


        public string Pixel_Depth;
        private string Directory;
        private int awidth, aheight, apixeldepth;

        public string FileName;
        private int count;


        public SER()
        {
        }

        /// <summary>
        /// Set up the ser file dimensions
        /// </summary>
        /// <param name="width">Width of frame</param>
        /// <param name="height">Height of frame</param>
        /// <param name="pixel_depth">Pixel depth</param>
        public void m_SetParameters(Int64 width, Int64 height, string pixel_depth, string directory)
        {
            awidth = (int)width;
            aheight = (int)height;
            // Any other format string leaves apixeldepth at its previous value, 0 on a fresh
            // instance.
            if (pixel_depth == "Mono8")
            {
                apixeldepth = 8;
            }

            if (pixel_depth == "Mono12")
            {
                apixeldepth = 12;
            }

            if (pixel_depth == "Mono14")
            {
                apixeldepth = 14;
            }

            if (pixel_depth == "Mono16")
            {
                apixeldepth = 16;
            }

            Directory = directory;
        }

        /// <summary>
        /// Create a new ser file
        /// </summary>
        private void m_CreateHeader()
        {

            try
            {
                // The name is built to the millisecond, so two files started in the same
                // millisecond would collide and FileMode.Create would overwrite the first.
                FileName = Directory + "\\" + string.Format("{0:00}", DateTime.Now.Day) + "-" + string.Format("{0:00}", DateTime.Now.Month) + "-" + string.Format("{0:0000}", DateTime.Now.Year) +
            "_time_" + string.Format("{0:00}", DateTime.Now.Hour) + "-" + string.Format("{0:00}", DateTime.Now.Minute) + "-" + string.Format("{0:00}", DateTime.Now.Second) + "-" + string.Format("{0:0000}", (DateTime.Now.Millisecond));

                // 512 KB write buffer for sequential frame writes.
                FileStream serfile = new FileStream(FileName + ".ser", FileMode.Create, FileAccess.Write, FileShare.None, 0x80000, FileOptions.SequentialScan);

                Header.AppName = NomApplication;
                Header.Observer = "Observer";
                Header.Telescope = "Telescope";
                Header.Instrument = "Instrument";
                SER_Writer = new BinaryWriter(serfile);

                byte[] HeaderByte = new byte[178];
                IntPtr Buffer = Marshal.AllocCoTaskMem(178);
                Marshal.StructureToPtr(Header, Buffer, false);
                Marshal.Copy(Buffer, HeaderByte, 0, 178);
                Marshal.FreeCoTaskMem(Buffer);

                SER_Writer.Write(HeaderByte, 0, 178);
                // Offset 26 is 12 (AppName) + 3*4 (LuID, ColorID, LittleEndian), so width, height
                // and depth overwrite the marshalled fields in place.
                SER_Writer.BaseStream.Seek(26, SeekOrigin.Begin);
                SER_Writer.Write((int)awidth);
                SER_Writer.Write((int)aheight);
                SER_Writer.Write((Int32)apixeldepth);

                // 162 is where STime starts; STime and STimeUTC are rewritten as raw Int64 after
                // the marshalled copy.
                SER_Writer.BaseStream.Seek(162, SeekOrigin.Begin);
                SER_Writer.Write(Header.STime);
                SER_Writer.Write(Header.STimeUTC);
                // Frames are appended from offset 178, so the header size and every seek above
                // must stay in step with the struct.
                SER_Writer.BaseStream.Seek(178, SeekOrigin.Begin);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Write image ant its timestamp to file
        /// </summary>
        /// <param name="buffer">Raw image file</param>
        /// <param name="source">1=Global clock 2=Camera clock</param>
        /// <param name="Day">Acquisition date "Day" in 2 char</param>
        /// <param name="Month">Acquisition date "Month" in 2 char</param>
        /// <param name="Year">Acquisition date "Year" in 4 char</param>
        /// <param name="Hour">Acquisition time " Hh" in 2 char</param>
        /// <param name="Minute">Acquisition time " mm" in 2 char</param>
        /// <param name="Second">Acquisition time " ss" in 2 char</param>
        /// <param name="Millisecond">Acquisition time "msmsms" in 3 char</param>
        /// <param name="Ticks">Acquisition time in ticks</param>
        public void m_WriteFrame(byte[] buffer, byte source, string Day, string Month, string Year, string Hour, string Minute, string Second, string Millisecond, string Ticks, string latitude, string longitude, string altitude)
        {
            // The header is created on the first frame, so the start time comes from that frame's
            // ticks rather than from when recording was armed.
            if (count == 0)
            {
                Header.STime = Int64.Parse(Ticks);
                DateTime origin = new DateTime(Header.STime);
                // ToUniversalTime treats the ticks as local time, so STimeUTC depends on the
                // machine's time zone at recording.
                Header.STimeUTC = origin.ToUniversalTime().Ticks;
                m_CreateHeader();
            }
            try
            {
                SER_Writer.Write(buffer);
                // The frame is written before its timestamp is stored; if Ticks fails to parse,
                // the frame stays in the file with no timestamp and count is not advanced.
                if (count == Timestamps.Length)
                    Array.Resize(ref Timestamps, Timestamps.Length * 2);
                Timestamps[count] = Int64.Parse(Ticks);
                count++;

            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Close ser file
        /// </summary>
        public void m_CloseWriteFile()
        {
            try
            {
                // The timestamp table follows the last frame, one Int64 per frame, in write order.
                for (int i = 0; i < count; i++)
                {
                    SER_Writer.Write(Timestamps[i]);
                }
                //ecriture du nombre d'images
                SER_Writer.BaseStream.Seek(38, SeekOrigin.Begin);
                SER_Writer.Write(count);
                //fermeture du fichier
                SER_Writer.Close();
            }

            catch
            {
            }
        }
    }
}
