/*
 * Writes grayscale images as uncompressed TIFF files, using LibTiff.Classic for raw buffers and
 * System.Drawing for a ready-made Bitmap. Each raw writer opens the file, sets width, height, one
 * sample per pixel, top-left orientation, a single strip and black-is-zero photometry. It then
 * copies one packed row at a time from the caller's buffer into a scratch array and writes it with
 * WriteScanline. The 12- and 14-bit writers shift each 16-bit word left by 4 or 2 bits, so their
 * samples span the 16-bit range of the written file. createRandomTiff builds a noise test image
 * the same way and opens it.
 */
using System;
using BitMiracle.LibTiff.Classic;

using System.IO;

using System.Drawing.Imaging;
using System.Drawing;

namespace SyreMex
{
    public class TIFF_Writer
    {

        #region random tiff

        /// <summary>
        /// Writes a 100x150 8-bit noise image to random.tif in the current directory, then opens it
        /// with the shell's associated viewer.
        /// </summary>
        private void createRandomTiff()
        {
            int width = 100;
            int height = 150;
            string filename = "random.tif";

            using (Tiff image = Tiff.Open(filename, "w"))
            {
                // set the bitdepth to 8
                image.SetField(TiffTag.BITSPERSAMPLE, new object[] { 8 });

                // set the size of the image
                image.SetField(TiffTag.IMAGEWIDTH, new object[] { width });
                image.SetField(TiffTag.IMAGELENGTH, new object[] { height });

                // set some other stuff
                image.SetField(TiffTag.SAMPLESPERPIXEL, new object[] { 1 });
                image.SetField(TiffTag.ORIENTATION, new object[] { Orientation.TOPLEFT });
                // A single strip holds every row of the image.
                image.SetField(TiffTag.ROWSPERSTRIP, new object[] { height });
                image.SetField(TiffTag.XRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.YRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.RESOLUTIONUNIT, new object[] { ResUnit.INCH });
                image.SetField(TiffTag.PLANARCONFIG, new object[] { PlanarConfig.CONTIG });
                // MINISBLACK makes sample 0 black, with larger values brighter.
                image.SetField(TiffTag.PHOTOMETRIC, new object[] { Photometric.MINISBLACK });
                image.SetField(TiffTag.COMPRESSION, new object[] { Compression.NONE });
                image.SetField(TiffTag.FILLORDER, new object[] { FillOrder.MSB2LSB });

                var rnd = new Random();
                for (int i = 0; i < height; i++)
                {
                    byte[] scanline = new byte[width];

                    for (int j = 0; j < width; j++)
                    {
                        // Next(255) returns 0 to 254, so no pixel reaches 255.
                        scanline[j] = (byte)rnd.Next(255);
                    }

                    image.WriteScanline(scanline, i);
                }

                image.WriteDirectory();
            }

            System.Diagnostics.Process.Start(filename);
        }
        #endregion




        #region Image_save

        /// <summary>
        /// Writes only when PixelFormat is exactly "Mono8" (ordinal, case-sensitive); any other
        /// value leaves no file. FileMode.Create replaces an existing file.
        /// </summary>
        public void Sauvegarde_Image_Tiff(String Fichier_TIFF, Bitmap bmp, String PixelFormat)

        {
            if (PixelFormat == "Mono8" || String.Equals(PixelFormat, "Mono8"))
            {
                FileStream f = new FileStream(Fichier_TIFF, FileMode.Create);
                bmp.Save(f, ImageFormat.Tiff);
                f.Close();


            }


        }


        /// <summary>
        /// chunk holds one byte per pixel with rows packed without padding, so it needs at least
        /// Width*Height bytes.
        /// </summary>
        public void Sauvegarde_Image_Tiff8Indexed(String Fichier_TIFF, Byte[] chunk, int Width, int Height)
        {
            using (Tiff image = Tiff.Open(Fichier_TIFF, "w"))
            {

                image.SetField(TiffTag.IMAGEWIDTH, Width);
                image.SetField(TiffTag.IMAGELENGTH, Height);
                image.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                image.SetField(TiffTag.BITSPERSAMPLE, new object[] { 8 });
                image.SetField(TiffTag.ORIENTATION, new object[] { Orientation.TOPLEFT });
                image.SetField(TiffTag.ROWSPERSTRIP, Height);
                image.SetField(TiffTag.XRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.YRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.RESOLUTIONUNIT, new object[] { ResUnit.INCH });
                image.SetField(TiffTag.PLANARCONFIG, new object[] { PlanarConfig.CONTIG });
                image.SetField(TiffTag.PHOTOMETRIC, new object[] { Photometric.MINISBLACK });
                image.SetField(TiffTag.COMPRESSION, new object[] { Compression.NONE });

                image.WriteBufferSetup(chunk, chunk.Length);

                // One row buffer is reused for every scanline.
                Byte[] ChunkOfLine = new Byte[Width];

                for (int i = 0; i < Height; i++)
                {
                    // Row i starts at byte i*Width; with Width 640, row 2 starts at byte 1280.
                    System.Buffer.BlockCopy(chunk, i * Width, ChunkOfLine, 0, Width);

                    // Write all the scanlines out into th image
                    image.WriteScanline(ChunkOfLine, i);


                }

                image.WriteDirectory();

            }



        }


        /// <summary>
        /// chunk holds two bytes per pixel with rows packed, at least Width*Height*2 bytes, and
        /// those bytes are written unchanged. This writer makes no WriteDirectory call; the file is
        /// closed when the using block disposes the Tiff.
        /// </summary>
        public void Sauvegarde_Image_Tiff16(String Fichier_TIFF, Byte[] chunk, int Width, int Height)
        {
            // Open the TIFF document for writing. 
            using (Tiff image = Tiff.Open(Fichier_TIFF, "w"))
            {

                // Basic tags for the image
                image.SetField(TiffTag.IMAGEWIDTH, Width);
                image.SetField(TiffTag.IMAGELENGTH, Height);
                image.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                image.SetField(TiffTag.BITSPERSAMPLE, new object[] { 16 });
                image.SetField(TiffTag.ORIENTATION, new object[] { Orientation.TOPLEFT });
                image.SetField(TiffTag.ROWSPERSTRIP, Height);
                image.SetField(TiffTag.XRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.YRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.RESOLUTIONUNIT, new object[] { ResUnit.INCH });
                image.SetField(TiffTag.PLANARCONFIG, new object[] { PlanarConfig.CONTIG });
                image.SetField(TiffTag.PHOTOMETRIC, new object[] { Photometric.MINISBLACK });
                image.SetField(TiffTag.COMPRESSION, new object[] { Compression.NONE });
                image.SetField(TiffTag.FILLORDER, new object[] { FillOrder.MSB2LSB });
                ushort[] shortrow = new ushort[Width];

                Byte[] ChunkOfLine = new Byte[Width * 2];

                for (int i = 0; i < Height; i++)
                {
                    // Row i starts at byte i*Width*2; with Width 640, row 1 starts at byte 1280.
                    System.Buffer.BlockCopy(chunk, i * Width * 2, ChunkOfLine, 0, Width * 2);

                    // Write all the scanlines out into th image
                    image.WriteScanline(ChunkOfLine, i);


                }



            }
        }


        /// <summary>
        /// Takes 14-bit samples stored in 16-bit words and scales them to the 16-bit range before
        /// writing.
        /// </summary>
        public void Sauvegarde_Image_Tiff14(String Fichier_TIFF, Byte[] chunk, int Width, int Height)
        {
            // Open the TIFF document for writing. 
            using (Tiff image = Tiff.Open(Fichier_TIFF, "w"))
            {

                // Basic tags for the image
                image.SetField(TiffTag.IMAGEWIDTH, Width);
                image.SetField(TiffTag.IMAGELENGTH, Height);
                image.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                image.SetField(TiffTag.BITSPERSAMPLE, new object[] { 16 });
                image.SetField(TiffTag.ORIENTATION, new object[] { Orientation.TOPLEFT });
                image.SetField(TiffTag.ROWSPERSTRIP, Height);
                image.SetField(TiffTag.XRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.YRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.RESOLUTIONUNIT, new object[] { ResUnit.INCH });
                image.SetField(TiffTag.PLANARCONFIG, new object[] { PlanarConfig.CONTIG });
                image.SetField(TiffTag.PHOTOMETRIC, new object[] { Photometric.MINISBLACK });
                image.SetField(TiffTag.COMPRESSION, new object[] { Compression.NONE });
                image.SetField(TiffTag.FILLORDER, new object[] { FillOrder.MSB2LSB });
                ushort[] shortrow = new ushort[Width];

                Byte[] ChunkOfLine = new Byte[Width * 2];

                for (int i = 0; i < Height; i++)
                {
                    // Buffer.BlockCopy counts bytes, so Width*2 bytes fill exactly Width ushort
                    // elements.
                    System.Buffer.BlockCopy(chunk, i * Width * 2, shortrow, 0, Width * 2);


                    for (int j = 0; j < Width; j++)
                    {
                        // Example: the 14-bit maximum 16383 becomes 65532. The ushort cast drops
                        // any bits shifted past bit 15, so input above 16383 loses its top bits.
                        shortrow[j] = (ushort)(shortrow[j] << 2);
                    }

                    // Copies the shifted words back into a byte row, because WriteScanline takes
                    // bytes.
                    System.Buffer.BlockCopy(shortrow, 0, ChunkOfLine, 0, Width * 2);

                    // Write all the scanlines out into th image
                    image.WriteScanline(ChunkOfLine, i);

                }

                image.WriteDirectory();
            }



        }


        /// <summary>
        /// Works like the 14-bit writer, but for 12-bit samples shifted by 4.
        /// </summary>
        public void Sauvegarde_Image_Tiff12(String Fichier_TIFF, Byte[] chunk, int Width, int Height)
        {
            // Open the TIFF document for writing. 
            using (Tiff image = Tiff.Open(Fichier_TIFF, "w"))
            {

                // Basic tags for the image
                image.SetField(TiffTag.IMAGEWIDTH, Width);
                image.SetField(TiffTag.IMAGELENGTH, Height);
                image.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                image.SetField(TiffTag.BITSPERSAMPLE, new object[] { 16 });
                image.SetField(TiffTag.ORIENTATION, new object[] { Orientation.TOPLEFT });
                image.SetField(TiffTag.ROWSPERSTRIP, Height);
                image.SetField(TiffTag.XRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.YRESOLUTION, new object[] { 88.0 });
                image.SetField(TiffTag.RESOLUTIONUNIT, new object[] { ResUnit.INCH });
                image.SetField(TiffTag.PLANARCONFIG, new object[] { PlanarConfig.CONTIG });
                image.SetField(TiffTag.PHOTOMETRIC, new object[] { Photometric.MINISBLACK });
                image.SetField(TiffTag.COMPRESSION, new object[] { Compression.NONE });
                image.SetField(TiffTag.FILLORDER, new object[] { FillOrder.MSB2LSB });
                ushort[] shortrow = new ushort[Width];

                Byte[] ChunkOfLine = new Byte[Width * 2];

                for (int i = 0; i < Height; i++)
                {
                    System.Buffer.BlockCopy(chunk, i * Width * 2, shortrow, 0, Width * 2);


                    for (int j = 0; j < Width; j++)
                    {
                        // Example: 4095 becomes 65520; input above 4095 loses its top bits in the
                        // ushort cast.
                        shortrow[j] = (ushort)(shortrow[j] << 4);
                    }

                    System.Buffer.BlockCopy(shortrow, 0, ChunkOfLine, 0, Width * 2);

                    // Write all the scanlines out into th image
                    image.WriteScanline(ChunkOfLine, i);

                }

                image.WriteDirectory();
            }



        }




    }

    #endregion


}
