/*
 * Writes and reads SER image-sequence files, which hold a 178-byte header, the raw frames back to
 * back, then one 8-byte timestamp per frame. For writing, m_SetParameters fixes the frame size and
 * output folder. The first m_WriteFrame call then builds the name and header through
 * m_CreateHeader, each call appends a frame and keeps its ticks, and m_CloseWriteFile appends the
 * timestamps and patches the frame count. Output goes through a BinaryWriter, or through WinFileIO
 * and the shared ArrayWin32 buffer when UseWin32 is set. For reading, m_ReadHeader opens FileName
 * and fills ReadHeader, whose fields give the offsets that m_ReadFrame and m_ReadFrameTimestamp
 * use.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace File_converter
{
    /// <summary>
    /// The counter count is never reset, so one instance writes one file; reading uses the separate
    /// SER_Reader and ReadHeader.
    /// </summary>
    public class SER
    {
        /// <summary>
        /// This is the in-memory header used for writing. Only its first 178 marshalled bytes reach
        /// the file, and m_CreateHeader then rewrites ColorID, the geometry and both timestamps at
        /// fixed offsets.
        /// </summary>
        public struct FSER_Header
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string AppName;
            public UInt32 LuID;
            public UInt32 ColorID;
            public UInt32 LittleEndian;
            public UInt32 Width;
            public UInt32 Height;
            public UInt32 PixelDepth;
            public UInt32 Count;
            public Int16 Pad;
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
        /// This layout is matched to file bytes 14 to 181 as read by m_ReadHeader. LuID lands on
        /// 14, ColorID on 18, Width on 26, Count on 38, and the three 40-byte text fields on 42, 82
        /// and 122. Its timestamp members are then replaced by m_ReadHeader's direct read at offset
        /// 162.
        /// </summary>
        public struct FSER_Header_Reader
        {
            public Int32 LuID;
            public Int32 ColorID;
            public Int32 LittleEndian;
            public Int32 Width;
            public Int32 Height;
            public Int32 PixelDepth;
            public Int32 Count;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Observer;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Instrument;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Telescope;
            public Int16 Pad;
            public Int64 STime;
            public Int64 STimeUTC;
        };
        private BinaryWriter SER_Writer;
        private BinaryReader SER_Reader;
        private string NomApplication = "SyreMex";
        /// <summary>
        /// Counts the frames written so far. It indexes Timestamps, and m_WriteFrame creates the
        /// header when it is 0. Its final value is written at offset 38.
        /// </summary>
        private int count;

        public long Height, Width;
        public string Pixel_Depth;
        private string Directory;
        public string FileName;
        /// <summary>
        /// Always appended after the last underscore of a generated name, so leaving it empty makes
        /// the name end in '_'.
        /// </summary>
        public String FilterName="";
        public string FilePrefix;
        public FSER_Header Header;
        public FSER_Header_Reader ReadHeader;

        /// <summary>
        /// Transfer buffer for the UseWin32 path, one frame (PayloadSize) long. The header, each
        /// frame and each timestamp are placed at its start before WriteBlocks, so PayloadSize must
        /// be at least 178.
        /// </summary>
        private byte[] ArrayWin32;
        /// <summary>
        /// Geometry from m_SetParameters; these fields, not Header.Width/Height/PixelDepth, are
        /// what gets written at offsets 26 to 37.
        /// </summary>
        private int awidth = 0;
        private int aheight = 0;
        private int apixeldepth = 0;
        
        private Int64[] Timestamps;

        public Boolean Is_Flat;
        public Boolean Is_Offset;
        public Boolean Resync = false;
        public String ResyncFileName="";
        /// <summary>
        /// m_ReadHeader sets this field, and it also backs IsUTC, which m_WriteFrame consults.
        /// Reading a file therefore changes how a later first frame stores STimeUTC.
        /// </summary>
        public bool ReadFileIsUTC;
        // The recorder's clock runs on UTC: STimeUTC is written equal to STime, as m_ReadHeader tells a UTC file.
        public bool IsUTC { get { return ReadFileIsUTC; } set { ReadFileIsUTC = value; } }
        /// <summary>
        /// Chooses the write path and must stay unchanged from the first frame to m_CloseWriteFile,
        /// since each path uses only its own writer.
        /// </summary>
        public bool UseWin32 = false;
        private WinFileIO winfileIO;
        /// <summary>
        /// Bytes per frame: width*height for 8-bit formats and twice that for 12 to 16 bits, so
        /// 640x480 Mono12 gives 614400.
        /// </summary>
        private int PayloadSize = 0;

        public SER()
        {
            Header = new FSER_Header();
            ReadHeader = new FSER_Header_Reader();
            Header.AppName = NomApplication;
            // Holds one timestamp per written frame; m_WriteFrame doubles it when it is full.
            Timestamps = new Int64[64000];
        }

        /// <summary>
        /// This must run before the first m_WriteFrame, which builds the header from these values.
        /// Format names are matched exactly. An unlisted one such as "BayerRG8" leaves apixeldepth
        /// and PayloadSize unchanged (0 on a new instance), although width, height and directory
        /// are still stored.
        /// </summary>
        public void m_SetParameters( long width, long height, string pixel_depth, string directory )
        {
            awidth = (int)width;
            aheight = (int)height;

            if (pixel_depth == "Mono8" || pixel_depth == "BayerBG8" || pixel_depth=="BayerGB8")
            {
                apixeldepth = 8;
                PayloadSize = awidth * aheight;
            }
            
            if (pixel_depth == "Mono12" || pixel_depth == "BayerBG12" ||pixel_depth=="BayerGB12")
            {
                apixeldepth = 12;
                PayloadSize = awidth * aheight * 2;
            }

            if (pixel_depth == "Mono14")
            {
                apixeldepth = 14;
                PayloadSize = awidth * aheight * 2;
            }

            if (pixel_depth == "Mono16" || pixel_depth == "BayerBG16")
            {
                apixeldepth = 16;
                PayloadSize = awidth * aheight * 2;
            }

            Directory = directory;
       }
        /// <summary>
        /// Runs from the first m_WriteFrame and picks the output name. With Resync set,
        /// ResyncFileName is used as given. Otherwise the name is Directory, a backslash, the
        /// optional prefix and FLAT/OFFSET tag, the local time as
        /// year-month-day_T_hour-minute-second-milliseconds, then "_" and FilterName. Milliseconds
        /// are padded to four digits, so 7 ms gives 0007.
        /// </summary>
        private void m_CreateHeader()
        {
            string start = "";
 
            if (!Resync)
            {
                if (Is_Flat)
                {
                    start = "FLAT";
                }
                // This is checked after Is_Flat, so when both flags are set the tag is OFFSET.
                if (Is_Offset)
                {
                    start = "OFFSET";
                }

                // A null or empty prefix falls to the else branch, where the tag alone leads.
                // Prefix "Moon" with Is_Flat gives "MoonFLAT_" then the time, and with no prefix
                // or tag the name starts with the year.
                if (FilePrefix != null && FilePrefix!="" )
                {
                    FileName = Directory + "\\" + FilePrefix + start + "_"
                        +
                        String.Format("{0:0000}", System.DateTime.Now.Year)
                        + "-"
                        + String.Format("{0:00}", System.DateTime.Now.Month)
                        + "-"
                        + String.Format("{0:00}", System.DateTime.Now.Day)
                        + "_T_"
                        + String.Format("{0:00}", System.DateTime.Now.Hour)
                        + "-"
                        + String.Format("{0:00}", System.DateTime.Now.Minute)
                        + "-"
                        + String.Format("{0:00}", System.DateTime.Now.Second)
                        + "-"
                        + String.Format("{0:0000}", System.DateTime.Now.Millisecond)
                        + "_"
                        + FilterName;
                }
                else
                {
                    if (start != "")
                    {
                        FileName = Directory + "\\" + start + "_"
                            +
                            String.Format("{0:0000}", System.DateTime.Now.Year)
                            + "-"
                            + String.Format("{0:00}", System.DateTime.Now.Month)
                            + "-"
                            + String.Format("{0:00}", System.DateTime.Now.Day)
                            + "_T_"
                            + String.Format("{0:00}", System.DateTime.Now.Hour)
                            + "-"
                            + String.Format("{0:00}", System.DateTime.Now.Minute)
                            + "-"
                            + String.Format("{0:00}", System.DateTime.Now.Second)
                            + "-"
                            + String.Format("{0:0000}", System.DateTime.Now.Millisecond)
                            + "_"
                            + FilterName;
                    }
                    else
                    {
                        FileName = Directory + "\\"
                            +
                            String.Format("{0:0000}", System.DateTime.Now.Year)
                            + "-"
                            + String.Format("{0:00}", System.DateTime.Now.Month)
                            + "-"
                            + String.Format("{0:00}", System.DateTime.Now.Day)
                            + "_T_"
                            + String.Format("{0:00}", System.DateTime.Now.Hour)
                            + "-"
                            + String.Format("{0:00}", System.DateTime.Now.Minute)
                            + "-"
                            + String.Format("{0:00}", System.DateTime.Now.Second)
                            + "-"
                            + String.Format("{0:0000}", System.DateTime.Now.Millisecond)
                            + "_"
                            + FilterName;
                    }
                }
            }
            else
            {
                // ".ser" is appended when the file is opened, so this name is used without an
                // extension.
                FileName = ResyncFileName;
            }
            if (!UseWin32)
            {
                // File.Create replaces any existing file of that name. The 256 KB buffer and
                // SequentialScan hint suit the long run of frame writes that follows.
                try
                {
                    // Header
                    FileStream fichier = File.Create(FileName + ".ser", 256 * 1024, FileOptions.SequentialScan);

                    SER_Writer = new BinaryWriter(fichier);

                    byte[] buffer = new byte[178];
                    IntPtr pnt = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(FSER_Header)));
                    // ColorID is zeroed before marshalling, then written as a 4-byte value at
                    // offset 18, where m_ReadHeader's layout reads it. Header.ColorID stays 0
                    // afterwards.
                    UInt32 oldColorID = Header.ColorID;
                    Header.ColorID = 0;
                    Marshal.StructureToPtr(Header, pnt, false);
                    Marshal.Copy(pnt, buffer, 0, 178);
                    SER_Writer.Write(buffer, 0, 178);
                    SER_Writer.BaseStream.Seek(18, SeekOrigin.Begin);
                    SER_Writer.Write(oldColorID);
                    SER_Writer.BaseStream.Seek(26, SeekOrigin.Begin);
                    // Width, height and bit depth go out as three consecutive Int32 values at 26,
                    // 30 and 34.
                    SER_Writer.Write(awidth);
                    SER_Writer.Write(aheight);
                    SER_Writer.Write(apixeldepth);
                    // STime and STimeUTC, set by m_WriteFrame just before this call, go to 162 and
                    // 170, where m_ReadHeader reads them back.
                    SER_Writer.BaseStream.Seek(162, SeekOrigin.Begin);
                    SER_Writer.Write(Header.STime);
                    SER_Writer.Write(Header.STimeUTC);
                    // The stream is left at the end of the header, so the first frame follows it
                    // directly.
                    SER_Writer.BaseStream.Seek(178, SeekOrigin.Begin);
                }
                catch
                {
                    // A failure to create the file propagates out of m_WriteFrame before count is
                    // incremented.
                    throw;
                }
            }
            else
            {
                ArrayWin32 = new byte[PayloadSize];

                winfileIO = new WinFileIO(ArrayWin32);
                winfileIO.OpenForWriting(FileName + ".ser");

                IntPtr pnt = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(FSER_Header)));
                // On this path only ColorID's low byte reaches offset 18. The geometry, timestamps
                // and count are patched by m_CloseWriteFile after WinFileIO is closed.
                byte bcolorid = (byte)Header.ColorID;
                Header.ColorID = 0;
                Marshal.StructureToPtr(Header, pnt, false);
                Marshal.Copy(pnt, ArrayWin32, 0, 178);
                ArrayWin32[18] = bcolorid;
                winfileIO.WriteBlocks(178);
            }
        }
        /// <summary>
        /// Opens FileName exactly as set, with no ".ser" added, and keeps the reader open until
        /// m_CloseReadFile. Bytes 14 to 181 fill ReadHeader, and the two timestamps are then read
        /// directly from their file offsets.
        /// </summary>
        public void m_ReadHeader()
        {
            // Header
            FileStream fichier = File.Open(FileName, FileMode.Open);
            SER_Reader = new BinaryReader(fichier);

            // Length of the header: 178
            byte[] buffer = new byte[168];
            SER_Reader.BaseStream.Seek(14, SeekOrigin.Begin);
            // If the file is shorter than 182 bytes, the tail of the buffer stays zero, and those
            // zeros become zero fields.
            SER_Reader.Read(buffer, 0, 168);

            // Pinning keeps the buffer's address fixed while PtrToStructure copies from it; the
            // handle is freed straight after.
            GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            ReadHeader = (FSER_Header_Reader)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(FSER_Header_Reader));
            gch.Free();

            SER_Reader.BaseStream.Seek(162, SeekOrigin.Begin);
            ReadHeader.STime = SER_Reader.ReadInt64();
            ReadHeader.STimeUTC = SER_Reader.ReadInt64();

            // Equal timestamps mark a UTC file, which matches how m_WriteFrame fills STimeUTC when
            // IsUTC is set. A local-time recording made where the UTC offset is zero also reads as
            // UTC.
            if (ReadHeader.STime == ReadHeader.STimeUTC)
            {
                ReadFileIsUTC = true;
            }
            else
            {
                ReadFileIsUTC = false;
            }
        }
        /// <summary>
        /// Appends one raw frame and records Ticks, a DateTime tick count in decimal text. If Ticks
        /// does not parse as Int64, the call throws before the frame is written or counted.
        /// </summary>
        public void m_WriteFrame(byte[] buffer, byte source, string Day, string Month, string Year, string Hour, string Minute, string Second, string Millisecond, string Ticks, string latitude, string longitude, string altitude)
        {
            if (count == Timestamps.Length)
                Array.Resize(ref Timestamps, Timestamps.Length * 2);
            // The slot is filled before the write, and count advances only after a successful
            // write. After a failed write, the next frame's ticks overwrite the same slot.
            Timestamps[count] = Int64.Parse(Ticks);
            // The first frame's ticks become the start time, so the header and file name exist
            // only once a frame arrives.
            if (count == 0)
            {
                Header.STime = Int64.Parse(Ticks);
                DateTime dt = new DateTime(Header.STime);
                // Unless IsUTC, the ticks are treated as local time, so STimeUTC differs from
                // STime by the machine's UTC offset at that date.
                Header.STimeUTC = IsUTC ? Header.STime : dt.ToUniversalTime().Ticks;
                m_CreateHeader();
            }

            if (!UseWin32)
            {
                try
                {
                    // Write failures are swallowed: the frame is dropped and count does not
                    // change.
                    SER_Writer.Write(buffer);

                    count++;
                }
                catch
                {
                }
            } 
            else
            {
                // The frame is copied to the start of ArrayWin32. A frame longer than PayloadSize
                // makes BlockCopy throw, uncaught here.
                System.Buffer.BlockCopy(buffer, 0, ArrayWin32, 0, buffer.Length);
                winfileIO.WriteBlocks(buffer.Length);

                count++;
            }
        }
        /// <summary>
        /// Timestamps follow all frames at 8 bytes each. For 640x480 at 8 bits with Count 100, the
        /// frames take 30,720,000 bytes, so Index 2 is read at 178 + 30,720,000 + 16 = 30,720,194.
        /// Any error, including an index past the end, returns 0.
        /// </summary>
        public Int64 m_ReadFrameTimestamp(int Index)
        {
            int octetPerPixel = 1;
            // Depths above 8 bits use two bytes per pixel, matching PayloadSize on the write side.
            if (ReadHeader.PixelDepth > 8)
            {
                octetPerPixel = 2;
            }
            try
            {
                // Count is widened to long first, so the offset sum is computed in 64 bits;
                // Width*Height*octetPerPixel itself is an int product.
                SER_Reader.BaseStream.Seek(178L + (long)ReadHeader.Count * (ReadHeader.Width * ReadHeader.Height * octetPerPixel) + Index * 8, SeekOrigin.Begin);
                return SER_Reader.ReadInt64();
            }
            catch
            {
            }
            return 0;
        }
        /// <summary>
        /// Replaces buffer with a new array holding frame index (counted from 0). Index 3 of a
        /// 640x480 16-bit file starts at 178 + 3*614400 = 1,843,378. Near the end of the file
        /// ReadBytes returns a shorter array, and on an exception buffer keeps its old reference.
        /// </summary>
        public void m_ReadFrame(int index, ref byte[] buffer)
        {
            int octetPerPixel = 1;
            if (ReadHeader.PixelDepth > 8)
            {
                octetPerPixel = 2;
            }
            try
            {
                SER_Reader.BaseStream.Seek(178L + (long)index * (ReadHeader.Width * ReadHeader.Height * octetPerPixel), SeekOrigin.Begin);
                buffer = SER_Reader.ReadBytes(ReadHeader.Width * ReadHeader.Height * octetPerPixel);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Appends count timestamps after the last frame and stores count at offset 38. On the
        /// BinaryWriter path, calling it before any frame was written throws inside the try and
        /// does nothing.
        /// </summary>
        public void m_CloseWriteFile()
        {
            if (!UseWin32)
            {
                try
                {
                    for (int i = 0; i < count; i++)
                    {
                        // BinaryWriter writes each Int64 little-endian, 8 bytes per frame,
                        // starting where the frame data ended.
                        SER_Writer.Write(Timestamps[i]);
                    }
                    // Complement du header
                    SER_Writer.BaseStream.Seek(38, SeekOrigin.Begin);
                    // The count is written as a 4-byte int into the Count field that m_ReadHeader
                    // reads back.
                    SER_Writer.Write(count);

                    SER_Writer.Close();
                }
                catch
                {
                }
            } 
            else
            {
                for (int i = 0; i < count; i++)
                {
                    // Each timestamp is split lowest byte first, the order BinaryWriter uses, so
                    // 0x0102030405060708 becomes 08 07 06 05 04 03 02 01.
                    ArrayWin32[0] = (byte)Timestamps[i];
                    ArrayWin32[1] = (byte)(Timestamps[i] >> 8);
                    ArrayWin32[2] = (byte)(Timestamps[i] >> 16);
                    ArrayWin32[3] = (byte)(Timestamps[i] >> 24);
                    ArrayWin32[4] = (byte)(Timestamps[i] >> 32);
                    ArrayWin32[5] = (byte)(Timestamps[i] >> 40);
                    ArrayWin32[6] = (byte)(Timestamps[i] >> 48);
                    ArrayWin32[7] = (byte)(Timestamps[i] >> 56);
                    winfileIO.WriteBlocks(8);
                }
                try
                {
                    winfileIO.Close();
                }
                catch
                {
                }

                // A second handle patches in the geometry, both timestamps and the frame count,
                // which the Win32 header left out. File.OpenWrite keeps the existing bytes and
                // starts at offset 0.
                FileStream fichier = File.OpenWrite(FileName + ".ser");
                SER_Writer = new BinaryWriter(fichier);
                // Complement du header
                SER_Writer.BaseStream.Seek(26, SeekOrigin.Begin);
                SER_Writer.Write(awidth);
                SER_Writer.Write(aheight);
                SER_Writer.Write(apixeldepth);

                SER_Writer.BaseStream.Seek(162, SeekOrigin.Begin);
                SER_Writer.Write(Header.STime);
                SER_Writer.Write(Header.STimeUTC);

                SER_Writer.BaseStream.Seek(38, SeekOrigin.Begin);
                SER_Writer.Write(count);
                fichier.Close();
            }
        }
        /// <summary>
        /// Must follow m_ReadHeader, which opens the reader. After this call, frame and timestamp
        /// reads fail inside their try blocks.
        /// </summary>
        public void m_CloseReadFile()
        {
            SER_Reader.Close();
        }
    }
}
