/*
 * Extracts one frame from a SER video file and writes it as a grayscale TIFF. Each public entry
 * point reads the fixed header at byte 14 into FSER_Header by pinning a byte buffer and
 * marshalling it, and stores the result in the shared F_Header field. It then calls
 * Verifie_Entete, which reads F_Header, before touching any pixel data. Frames start at byte 178
 * and lie back to back, one or two bytes per pixel, so frame n is reached by a seek computed from
 * width, height and depth. Depths 8, 12, 14 and 16 each have a branch, with 12- and 14-bit samples
 * scaled up to fill 16 bits; the reader-based variant writes 8-bit frames through System.Drawing
 * instead of LibTiff.
 */
using System;
using BitMiracle.LibTiff.Classic;
using System.Diagnostics;
using System.IO ;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;


namespace File_converter
{
    public class SER_To_TIFF
    {
        /// <summary>
        /// Sequential layout with Pack = 1 leaves no padding, so the struct spans 7 × 4 + 3 × 40 +
        /// 2 × 8 = 164 bytes; 14 + 164 = 178 is the frame offset used throughout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        struct FSER_Header
        {
            public Int32 LuID;
            public Int32 ColorID;
            /// <summary>
            /// Read but never consulted: every decoder here takes the first byte of a sample as the
            /// low byte.
            /// </summary>
            public Int32 LittleEndian;
            public Int32 Width;
            public Int32 Height;
            /// <summary>
            /// Chooses the branch in both public methods; only 8, 12, 14 and 16 produce output, and
            /// any other value writes nothing.
            /// </summary>
            public Int32 PixelDepth;
            /// <summary>
            /// Not compared with the frame index; Verifie_Entete bounds the index by the file
            /// length instead.
            /// </summary>
            public Int32 Count;
            /// <summary>
            /// ByValTStr with CharSet.Ansi maps each of these strings to a fixed 40-byte ANSI text
            /// field in the header.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Observer;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Instrument;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string Telescope;
            /// <summary>
            /// The two 8-byte integers close the header; the conversion never reads them.
            /// </summary>
            public Int64 STime;
            public Int64 STimeUTC;
        }


        /// <summary>
        /// Overwritten by each public method on every call; Verifie_Entete and every depth branch
        /// read it, so it must be parsed first.
        /// </summary>
        FSER_Header F_Header;


        /// <summary>
        /// Checks that the header and the requested frame index fit the file before any frame is
        /// read. Depths outside 8, 12, 14 and 16 return with no checks, and every depth branch in
        /// the callers is then skipped. It throws InvalidDataException for a non-positive width or
        /// height, a negative index, a frame or padded 8-bit bitmap larger than int.MaxValue bytes,
        /// or a frame whose end lies past the stream's length.
        /// </summary>
        private void Verifie_Entete(Stream flux, int image)
        {
            int octets;
            // 12- and 14-bit samples take two bytes each, like 16-bit ones.
            if (F_Header.PixelDepth == 8)
                octets = 1;
            else if (F_Header.PixelDepth == 12 || F_Header.PixelDepth == 14 || F_Header.PixelDepth == 16)
                octets = 2;
            else
                return;

            if (F_Header.Width <= 0 || F_Header.Height <= 0 || image < 0)
                throw new InvalidDataException("Invalid SER image dimensions or frame index.");

            // Frame size in bytes, computed in long so width × height × 2 cannot overflow before
            // the int.MaxValue test; 640 × 480 × 2 gives 614400.
            long taille = (long)F_Header.Width * F_Header.Height * octets;
            // Row stride rounded up to a multiple of 4 bytes, the layout the 8-bit Bitmap buffer
            // uses: 641 pixels at 8 bits gives (5128 + 31) / 32 × 4 = 644.
            long ligne = ((long)F_Header.Width * 8 * octets + 31) / 32 * 4;
            // The frame spans 178 + image × taille up to 178 + (image + 1) × taille; with taille
            // 614400 and image 2 the file must hold at least 1843378 bytes. The 1L keeps that
            // product in long.
            if (taille > int.MaxValue || ligne * F_Header.Height > int.MaxValue
                || 178 + (image + 1L) * taille > flux.Length)
                throw new InvalidDataException("SER frame exceeds the file size.");
        }


        /// <summary>
        /// Writes a 100 × 150 8-bit grayscale TIFF of random pixels named random.tif in the current
        /// directory, then passes that name to Process.Start. It uses neither F_Header nor any SER
        /// file.
        /// </summary>
        private void createRandomTiff()
        {

            int imageWidth = 100;
            int imageLength = 150;

            string outputfile = "random.tif";

            using (Tiff image = Tiff.Open(outputfile, "w"))
            {
                // Specify the Tiff format
                image.SetField(TiffTag.IMAGEWIDTH, imageWidth);
                image.SetField(TiffTag.IMAGELENGTH, imageLength);
                // One 8-bit sample per pixel with MINISBLACK, so 0 is black and 255 is white.
                image.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                image.SetField(TiffTag.BITSPERSAMPLE, 8);
                image.SetField(TiffTag.ORIENTATION, Orientation.TOPLEFT);
                // ROWSPERSTRIP equal to the image height puts the whole image in one strip.
                image.SetField(TiffTag.ROWSPERSTRIP, imageLength);
                image.SetField(TiffTag.XRESOLUTION, 88.0);
                image.SetField(TiffTag.YRESOLUTION, 88.0);
                image.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                image.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                image.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                image.SetField(TiffTag.COMPRESSION, Compression.NONE);
                image.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);


                Random r = new Random();
                for (int y = 0; y < imageLength; y++)
                {
                    // Build image pixel row
                    byte[] data = new byte[imageWidth];
                    for (int b = 0; b < imageWidth; b++)
                    {
                        // Next(255) returns 0 to 254, so the value 255 never appears.
                        data[b] = (byte)(r.Next(255));
                    }

                    // Write the information to the file
                    image.WriteScanline(data, y);
                }

                // The Tiff is disposed at the end of the using, closing random.tif before
                // Process.Start runs.
                image.WriteDirectory();
            }

            // show the result image
            Process.Start(outputfile);

        }

        /// <summary>
        /// Reads frame image (zero-based) of the SER file and writes it to Fichier_TIFF. 8-bit
        /// frames stay 8-bit, 12- and 14-bit frames are scaled up to fill 16 bits, and 16-bit
        /// frames are copied as they are. The reader is closed whichever way the method ends.
        /// </summary>
        public void Sauvegarde_Image_Tiff(string Fichier_SER, string Fichier_TIFF, int image)
        {
            // FileMode.Open makes a missing file throw here, before try, so the finally block
            // always has a reader to close.
            BinaryReader BR = new BinaryReader(File.Open(Fichier_SER, FileMode.Open));
            try
            {
                // 168 bytes are read, but the marshalled struct uses only the first 164.
                byte[] Tampon = new byte[168];
                BR.BaseStream.Seek(14, SeekOrigin.Begin);
                BR.Read(Tampon, 0, 168);

                //read the Header of Ser file to memory
                GCHandle pinnedPacket = GCHandle.Alloc(Tampon, GCHandleType.Pinned);
                // The pinned buffer's address stays fixed while PtrToStructure copies it into a
                // new struct; the handle is freed right after, since the struct holds its own
                // copy.
                F_Header = (FSER_Header)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(),
                                typeof(FSER_Header));
                pinnedPacket.Free();

                // Must follow the header parse because it reads F_Header; if it throws, no output
                // file has been created yet.
                Verifie_Entete(BR.BaseStream, image);



                // Each depth has a separate if, but PixelDepth holds one value, so at most one
                // branch runs; for any other depth no TIFF file is created.
                if (F_Header.PixelDepth == 8)
                {
                    // Offset 178 + image × width × height; the long cast keeps the product from
                    // overflowing int for later frames.
                    BR.BaseStream.Seek(178 + image * ((long)F_Header.Width * F_Header.Height), SeekOrigin.Begin);
                    // ReadBytes returns a new array that replaces this one; Verifie_Entete has
                    // already ensured the whole frame lies inside the file.
                    byte[] data= new byte[F_Header.Width * F_Header.Height];

                    // Read the image data
                    data = BR.ReadBytes(data.Length);

                    // Tiff.Open with "w" creates Fichier_TIFF or overwrites an existing file.
                    using (Tiff output = Tiff.Open(Fichier_TIFF, "w"))
                        {
                            // Specify the Tiff format
                            output.SetField(TiffTag.IMAGEWIDTH, F_Header.Width);
                            output.SetField(TiffTag.IMAGELENGTH, F_Header.Height);
                            output.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                            output.SetField(TiffTag.BITSPERSAMPLE, 8);
                            output.SetField(TiffTag.ORIENTATION, Orientation.TOPLEFT);
                            output.SetField(TiffTag.ROWSPERSTRIP, F_Header.Height);
                            output.SetField(TiffTag.XRESOLUTION, 88.0);
                            output.SetField(TiffTag.YRESOLUTION, 88.0);
                            output.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                            output.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                            output.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                            output.SetField(TiffTag.COMPRESSION, Compression.NONE);

                             output.WriteBufferSetup(data, data.Length);
                            byte[] row = new byte[F_Header.Width];
                            for (int y=0;y<F_Header.Height;y++){
                                    // One row buffer is reused: BlockCopy takes width bytes
                                    // starting at y × width, the start of row y in the packed
                                    // frame.
                                    Buffer.BlockCopy(data, y * F_Header.Width, row, 0, F_Header.Width);
                                    output.WriteScanline(row, y);
                                  }
                            output.WriteDirectory();
                        }
                        BR.Close();
                    }
    /////////////////////////////////// Pixel_VP12 ///////////////////////////////////////////
                if (F_Header.PixelDepth == 12)
                {
                    // Two bytes per sample double the offset: frame 1 of a 640 × 480 file starts
                    // at 178 + 614400.
                    BR.BaseStream.Seek(178 + image * ((long)F_Header.Width * F_Header.Height) * 2, SeekOrigin.Begin);
                    byte[] data  = new byte[F_Header.Width * F_Header.Height*2];
                    UInt16 Ligne;
                    byte byte_lowv;
                    byte byte_highv;

                    // Read the image
                    for (int i = 0; i < (F_Header.Width * F_Header.Height); i++)
                    {
                        // Each sample is read one byte at a time, low byte first.
                        byte_lowv = BR.ReadByte();
                        byte_highv = BR.ReadByte();
                        // Multiplying by 16 moves the 12 significant bits to the top of 16: 4095
                        // becomes 65520. The UInt16 cast keeps only the low 16 bits, so a raw
                        // value above 4095 wraps.
                        Ligne = (UInt16)((256 * byte_highv + byte_lowv) * 16);
                        // Stored low byte first, the same order as the source.
                        data[2 * i] = (byte)(Ligne % 256);
                        data[2 * i + 1] = (byte)(Ligne / 256);
                    }

                    using (Tiff output = Tiff.Open(Fichier_TIFF, "w"))
                    {
                        // Specify the Tiff format
                        output.SetField(TiffTag.IMAGEWIDTH, F_Header.Width);
                        output.SetField(TiffTag.IMAGELENGTH, F_Header.Height);
                        output.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                        // 16 bits per sample hold the scaled data; the other tags match the 8-bit
                        // branch.
                        output.SetField(TiffTag.BITSPERSAMPLE, 16);
                        output.SetField(TiffTag.ORIENTATION, Orientation.TOPLEFT);
                        output.SetField(TiffTag.ROWSPERSTRIP, F_Header.Height);
                        output.SetField(TiffTag.XRESOLUTION, 88.0);
                        output.SetField(TiffTag.YRESOLUTION, 88.0);
                        output.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                        output.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                        output.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                        output.SetField(TiffTag.COMPRESSION, Compression.NONE);
                        output.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);


                        for (int y = 0; y < F_Header.Height; y++)
                        {
                            // Build image pixel row
                            byte[] row = new byte[F_Header.Width*2];
                            // Row y occupies bytes y × width × 2 through (y + 1) × width × 2 − 1
                            // of data; a new row array is allocated for each row.
                            for (int b = 0; b < F_Header.Width*2; b++)
                            {
                                row[b]=data[(y*F_Header.Width*2) + b];
                            }
                            // Write the information to the file
                            output.WriteScanline(row, y);
                        }
                        output.WriteDirectory();
                        BR.Close();
                    }
            }
    /////////////////////////////////// Pixel_VP14 ///////////////////////////////////////////
                if (F_Header.PixelDepth == 14)
                {
                    BR.BaseStream.Seek(178 + image * ((long)F_Header.Width * F_Header.Height) * 2, SeekOrigin.Begin);
                    byte[] data = new byte[F_Header.Width * F_Header.Height * 2];
                    UInt16 Ligne;
                    byte byte_lowv;
                    byte byte_highv;

                    // Read the image
                    for (int i = 0; i < (F_Header.Width * F_Header.Height); i++)
                    {
                        byte_lowv = BR.ReadByte();
                        byte_highv = BR.ReadByte();
                        // Multiplying by 4 lifts 14 significant bits to 16: 16383 becomes 65532.
                        Ligne = (UInt16)((256 * byte_highv + byte_lowv) * 4);
                        data[2 * i] = (byte)(Ligne % 256);
                        data[2 * i + 1] = (byte)(Ligne / 256);
                    }

                    using (Tiff output = Tiff.Open(Fichier_TIFF, "w"))
                    {
                        // Specify the Tiff format
                        output.SetField(TiffTag.IMAGEWIDTH, F_Header.Width);
                        output.SetField(TiffTag.IMAGELENGTH, F_Header.Height);
                        output.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                        output.SetField(TiffTag.BITSPERSAMPLE, 16);
                        output.SetField(TiffTag.ORIENTATION, Orientation.TOPLEFT);
                        output.SetField(TiffTag.ROWSPERSTRIP, F_Header.Height);
                        output.SetField(TiffTag.XRESOLUTION, 88.0);
                        output.SetField(TiffTag.YRESOLUTION, 88.0);
                        output.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                        output.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                        output.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                        output.SetField(TiffTag.COMPRESSION, Compression.NONE);
                        output.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);


                        for (int y = 0; y < F_Header.Height; y++)
                        {
                            // Build image pixel row
                            byte[] row = new byte[F_Header.Width * 2];
                            for (int b = 0; b < F_Header.Width * 2; b++)
                            {
                                row[b] = data[(y * F_Header.Width * 2) + b];
                            }
                            // Write the information to the file
                            output.WriteScanline(row, y);
                        }
                        output.WriteDirectory();
                        BR.Close();
                    }
                }
                /////////////////////////////////// Pixel_VP16 ///////////////////////////////////////////
                if (F_Header.PixelDepth == 16)
                {
                    // Same two-byte layout and offset as the 12- and 14-bit branches, with no
                    // scaling.
                    BR.BaseStream.Seek(178 + image * ((long)F_Header.Width * F_Header.Height) * 2, SeekOrigin.Begin);
                    byte[] data  = new byte[F_Header.Width * F_Header.Height*2];
                    UInt16 Ligne ; 
                    byte byte_lowv;
                    byte byte_highv;

                    // Read the image
                    for(int i=0;i<(F_Header.Width*F_Header.Height);i++){
                               byte_lowv=BR.ReadByte();
                               byte_highv=BR.ReadByte();
                               // With no multiplier, the decode and re-encode below yield the same
                               // two bytes that were read, so samples pass through unchanged.
                               Ligne = (UInt16) (256 * byte_highv + byte_lowv) ;
                               data[2*i] = ( byte ) (Ligne  % 256) ; 
                               data[2*i+1] = ( byte ) (Ligne / 256) ;
                            }

                using (Tiff output = Tiff.Open(Fichier_TIFF, "w"))
                {
                    // Specify the Tiff format
                    output.SetField(TiffTag.IMAGEWIDTH, F_Header.Width);
                    output.SetField(TiffTag.IMAGELENGTH, F_Header.Height);
                    output.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    output.SetField(TiffTag.BITSPERSAMPLE, 16);
                    output.SetField(TiffTag.ORIENTATION, Orientation.TOPLEFT);
                    output.SetField(TiffTag.ROWSPERSTRIP, F_Header.Height);
                    output.SetField(TiffTag.XRESOLUTION, 88.0);
                    output.SetField(TiffTag.YRESOLUTION, 88.0);
                    output.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    output.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    output.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    output.SetField(TiffTag.COMPRESSION, Compression.NONE);
                    output.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);


                    for (int y = 0; y < F_Header.Height; y++)
                    {
                        // Build image pixel row
                        byte[] row = new byte[F_Header.Width*2];
                        for (int b = 0; b < F_Header.Width*2; b++)
                        {
                            row[b]=data[(y*F_Header.Width*2) + b];
                        }
                        // Write the information to the file
                        output.WriteScanline(row, y);
                    }
                    output.WriteDirectory();
                    BR.Close();
                }
                
                }
            }
            finally
            {
                // Runs on every exit, including exceptions from Verifie_Entete or a short read;
                // calling Close on a reader that a branch already closed does not throw.
                BR.Close();
            }
        }


        /// <summary>
        /// Converts like Sauvegarde_Image_Tiff but reads from a BinaryReader the caller has opened,
        /// seeking from the stream start, so any current position is ignored. There is no
        /// try/finally: the 8- and 12-bit branches close fsource after writing, the 14- and 16-bit
        /// branches leave it open, and an exception leaves it open as well.
        /// </summary>
        public void Sauvegarde_Image_Tiff_FileOpen(BinaryReader fsource, string Fichier_TIFF, int image)
        { 
            byte[] Tampon = new byte[168];

            fsource.BaseStream.Seek(14, SeekOrigin.Begin);

            fsource.Read(Tampon, 0, 168);

            GCHandle pinnedPacket = GCHandle.Alloc(Tampon, GCHandleType.Pinned);
            F_Header = (FSER_Header)Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(),  typeof(FSER_Header));
            pinnedPacket.Free();

            // Uses fsource.BaseStream.Length, so the stream must support Length, as a FileStream
            // does.
            Verifie_Entete(fsource.BaseStream, image);

            // The pixels go into a 4-byte-aligned buffer that an indexed Bitmap wraps, and GDI+
            // saves it with its TIFF encoder.
            if (F_Header.PixelDepth == 8)
            {
                fsource.BaseStream.Seek(178 + image * ((long)F_Header.Width * F_Header.Height), SeekOrigin.Begin);
                byte[] data = new byte[F_Header.Width * F_Header.Height];

                data=fsource.ReadBytes(data.Length);

                // Bitmap rows must start on 4-byte boundaries; Verifie_Entete already checked that
                // stride × height fits in int. Width 641 gives 644.
                int stride = 4 * ((F_Header.Width * 8 + 31) / 32);
                // A [Height, stride] array is stored row after row, matching the Bitmap's memory
                // layout, and its padding bytes stay zero.
                byte[,] datab = new byte[F_Header.Height, stride];
                // Pinned because the Bitmap reads pixels straight from this address, so the pin
                // must outlast Save.
                GCHandle pinnedArray = GCHandle.Alloc(datab, GCHandleType.Pinned);
                Bitmap bmp = new Bitmap(F_Header.Width, F_Header.Height, stride, PixelFormat.Format8bppIndexed, pinnedArray.AddrOfPinnedObject());

                // The palette getter returns a copy, so the edited palette only takes effect once
                // assigned back below. Setting R, G and B to i makes index i the gray level i
                // across all entries.
                ColorPalette palette = bmp.Palette;
                for(int i=0;i<palette.Entries.Length;i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }

                bmp.Palette  = palette;
                // Filling datab after the Bitmap is built still reaches it, because both share the
                // pinned memory.
                for (int j = 0; j < F_Header.Height; j++)
                    for (int i = 0; i < F_Header.Width; i++)
                            datab[j, i] = (byte)data[(j * F_Header.Width + i)];

                //create a fileStream for the file 
                FileStream fileStream = new FileStream(Fichier_TIFF, FileMode.Create);

                 //save as a Tiff
                bmp.Save(fileStream, ImageFormat.Tiff);
                //tidy up 
                fileStream.Close();
                // Freed only after Save has read the pixels.
                pinnedArray.Free();
                fsource.Close();
        }

            // Same decoding and TIFF tags as the 12-bit branch of Sauvegarde_Image_Tiff, and
            // fsource is closed at the end of the using.
            if (F_Header.PixelDepth == 12)
            {
                fsource.BaseStream.Seek(178 + image * ((long)F_Header.Width * F_Header.Height) * 2, SeekOrigin.Begin);
                byte[] data  = new byte[F_Header.Width * F_Header.Height * 2];
                UInt16 Ligne ;
                byte byte_lowv;
                byte byte_highv;

                // Read the image
                for (int i = 0; i < (F_Header.Width * F_Header.Height); i++)
                {
                    byte_lowv = fsource.ReadByte();
                    byte_highv = fsource.ReadByte();
                    // A raw 0x0ABC, which is 2748, becomes 2748 × 16 = 43968.
                    Ligne = (UInt16)((256 * byte_highv + byte_lowv) * 16);
                    data[2 * i] = (byte)(Ligne % 256);
                    data[2 * i + 1] = (byte)(Ligne / 256);
                }

                using (Tiff output = Tiff.Open(Fichier_TIFF, "w"))
                {
                    // Specify the Tiff format
                    output.SetField(TiffTag.IMAGEWIDTH, F_Header.Width);
                    output.SetField(TiffTag.IMAGELENGTH, F_Header.Height);
                    output.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    output.SetField(TiffTag.BITSPERSAMPLE, 16);
                    output.SetField(TiffTag.ORIENTATION, Orientation.TOPLEFT);
                    output.SetField(TiffTag.ROWSPERSTRIP, F_Header.Height);
                    output.SetField(TiffTag.XRESOLUTION, 88.0);
                    output.SetField(TiffTag.YRESOLUTION, 88.0);
                    output.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    output.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    output.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    output.SetField(TiffTag.COMPRESSION, Compression.NONE);
                    output.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);


                    for (int y = 0; y < F_Header.Height; y++)
                    {
                        // Build image pixel row
                        byte[] row = new byte[F_Header.Width * 2];
                        for (int b = 0; b < F_Header.Width * 2; b++)
                        {
                            row[b] = data[(y * F_Header.Width * 2) + b];
                        }
                        // Write the information to the file
                        output.WriteScanline(row, y);
                    }
                    output.WriteDirectory();
                    fsource.Close();
                }
            }
            /////////////////////////////////// Pixel_VP14 ///////////////////////////////////////////
            if (F_Header.PixelDepth == 14)
            {
                // 14-bit samples are scaled by 4; unlike the 12-bit branch, this one leaves
                // fsource open.
                fsource.BaseStream.Seek(178 + image * ((long)F_Header.Width * F_Header.Height) * 2, SeekOrigin.Begin);
                byte[] data = new byte[F_Header.Width * F_Header.Height * 2];
                UInt16 Ligne;
                byte byte_lowv;
                byte byte_highv;

                // Read the image
                for (int i = 0; i < (F_Header.Width * F_Header.Height); i++)
                {
                    byte_lowv = fsource.ReadByte();
                    byte_highv = fsource.ReadByte();
                    // A raw 1000 becomes 4000.
                    Ligne = (UInt16)((256 * byte_highv + byte_lowv) * 4);
                    data[2 * i] = (byte)(Ligne % 256);
                    data[2 * i + 1] = (byte)(Ligne / 256);
                }

                using (Tiff output = Tiff.Open(Fichier_TIFF, "w"))
                {
                    // Specify the Tiff format
                    output.SetField(TiffTag.IMAGEWIDTH, F_Header.Width);
                    output.SetField(TiffTag.IMAGELENGTH, F_Header.Height);
                    output.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    output.SetField(TiffTag.BITSPERSAMPLE, 16);
                    output.SetField(TiffTag.ORIENTATION, Orientation.TOPLEFT);
                    output.SetField(TiffTag.ROWSPERSTRIP, F_Header.Height);
                    output.SetField(TiffTag.XRESOLUTION, 88.0);
                    output.SetField(TiffTag.YRESOLUTION, 88.0);
                    output.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    output.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    output.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    output.SetField(TiffTag.COMPRESSION, Compression.NONE);
                    output.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);


                    for (int y = 0; y < F_Header.Height; y++)
                    {
                        // Build image pixel row
                        byte[] row = new byte[F_Header.Width * 2];
                        for (int b = 0; b < F_Header.Width * 2; b++)
                        {
                            row[b] = data[(y * F_Header.Width * 2) + b];
                        }
                        // Write the information to the file
                        output.WriteScanline(row, y);
                    }
                    output.WriteDirectory();
                }
            }
            /////////////////////////////////// Pixel_VP16 ///////////////////////////////////////////
            if (F_Header.PixelDepth == 16)
            {
                // 16-bit samples are rewritten unchanged, and fsource stays open after this
                // branch.
                fsource.BaseStream.Seek(178 + image * ((long)F_Header.Width * F_Header.Height) * 2, SeekOrigin.Begin);
                byte[] data = new byte[F_Header.Width * F_Header.Height * 2];
                UInt16 Ligne;
                byte byte_lowv;
                byte byte_highv;

                // Read the image
                for (int i = 0; i < (F_Header.Width * F_Header.Height); i++)
                {
                    byte_lowv = fsource.ReadByte();
                    byte_highv = fsource.ReadByte();
                    Ligne = (UInt16)(256 * byte_highv + byte_lowv);
                    data[2 * i] = (byte)(Ligne % 256);
                    data[2 * i + 1] = (byte)(Ligne / 256);
                }

                using (Tiff output = Tiff.Open(Fichier_TIFF, "w"))
                {
                    // Specify the Tiff format
                    output.SetField(TiffTag.IMAGEWIDTH, F_Header.Width);
                    output.SetField(TiffTag.IMAGELENGTH, F_Header.Height);
                    output.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    output.SetField(TiffTag.BITSPERSAMPLE, 16);
                    output.SetField(TiffTag.ORIENTATION, Orientation.TOPLEFT);
                    output.SetField(TiffTag.ROWSPERSTRIP, F_Header.Height);
                    output.SetField(TiffTag.XRESOLUTION, 88.0);
                    output.SetField(TiffTag.YRESOLUTION, 88.0);
                    output.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    output.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    output.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    output.SetField(TiffTag.COMPRESSION, Compression.NONE);
                    output.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);


                    for (int y = 0; y < F_Header.Height; y++)
                    {
                        // Build image pixel row
                        byte[] row = new byte[F_Header.Width * 2];
                        for (int b = 0; b < F_Header.Width * 2; b++)
                        {
                            row[b] = data[(y * F_Header.Width * 2) + b];
                        }
                        // Write the information to the file
                        output.WriteScanline(row, y);
                    }
                    output.WriteDirectory();
                }
            }
        }

    }
}
