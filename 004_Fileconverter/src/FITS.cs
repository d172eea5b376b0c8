using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace File_converter.FITS_Classes
{
    /// <summary>
    /// Writes one image as a single-HDU FITS file: a header of 80-character cards in 2880-byte
    /// blocks, then the pixels big-endian, padded to a whole block. Pixels come in as the SER
    /// stores them (one byte, or two bytes low first) and are written as value - BZERO, so a
    /// reader gets the value back as BZERO + BSCALE × stored.
    /// </summary>
    class FITS
    {
        public LogInfo.Info HeaderInformation = new LogInfo.Info();
        /// <summary>
        /// Ticks of the frame's own timestamp in the SER file, kept in the header as DATE-SER.
        /// </summary>
        public long OriginalDateTime;

        private FileStream FitsFile;
        private int Width, Height, Bitpix;

        public void m_OpenWriteSingleFits(string filename, int width, int height, int bitpix)
        {
            Width = width;
            Height = height;
            Bitpix = bitpix;
            FitsFile = new FileStream(filename, FileMode.Create, FileAccess.Write);
        }

        /// <summary>
        /// Ticks is the time the frame was taken (UTC), written as DATE-OBS.
        /// </summary>
        public void m_SaveSingleFitsImage(byte[] data, int frameNumber, long Ticks)
        {
            LogInfo.Info info = HeaderInformation;
            StringBuilder header = new StringBuilder();
            Card(header, "SIMPLE", "T", "file conforms to FITS standard");
            Card(header, "BITPIX", Bitpix.ToString(), "bits per data value");
            Card(header, "NAXIS", "2", "number of data axes");
            Card(header, "NAXIS1", Width.ToString(), "image width");
            Card(header, "NAXIS2", Height.ToString(), "image height");
            Card(header, "BZERO", info.BZERO.ToString(), "physical = BZERO + BSCALE * stored");
            Card(header, "BSCALE", info.BSCALE.ToString(), "");
            Card(header, "DATE-OBS", Text(new DateTime(Ticks).ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff", CultureInfo.InvariantCulture)), "UTC time of the frame");
            Card(header, "DATE-SER", Text(new DateTime(OriginalDateTime).ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff", CultureInfo.InvariantCulture)), "frame time as stored in the SER file");
            Card(header, "FRAME", frameNumber.ToString(), "frame number in the SER file");
            Card(header, "RESYNC", info.HasBeenResync ? "T" : "F", "time resynchronised");
            Card(header, "EXPTIME", Number(info.Exposure / 1e6), "exposure (s)");
            Card(header, "INSTRUME", Text(info.CameraName), "camera");
            Card(header, "TELESCOP", Text(info.Telescope), "");
            Card(header, "OBSERVER", Text(info.Observer), "");
            Card(header, "FILTER", Text(info.Filter), "");
            Card(header, "OBJECT", Text(info.Object), "");
            Card(header, "PIXFMT", Text(info.PixelFormat), "camera pixel format");
            Card(header, "XPIXSZ", Number(info.PixelSize), "pixel size (um)");
            Card(header, "GAIN", info.Gain.ToString(), "");
            Card(header, "GAMMA", Number(info.Gamma), "");
            Card(header, "BLACK", info.Black.ToString(), "black level");
            Card(header, "XBINNING", info.BinX.ToString(), "");
            Card(header, "YBINNING", info.BinY.ToString(), "");
            Card(header, "XORGSUBF", info.OffsetX.ToString(), "area of interest X offset");
            Card(header, "YORGSUBF", info.OffsetY.ToString(), "area of interest Y offset");
            Card(header, "CCD-TEMP", Number(info.Temperature), "sensor temperature (C)");
            header.Append("END".PadRight(80));
            while (header.Length % 2880 != 0)
                header.Append(' ');
            byte[] headerBytes = Encoding.ASCII.GetBytes(header.ToString());
            FitsFile.Write(headerBytes, 0, headerBytes.Length);

            int bytesPerPixel = Bitpix / 8;
            long dataLength = (long)Width * Height * bytesPerPixel;
            byte[] pixels = new byte[(dataLength + 2879) / 2880 * 2880];
            for (int i = 0; i < Width * Height; i++)
            {
                if (bytesPerPixel == 1)
                {
                    pixels[i] = (byte)((data[i] - info.BZERO) / info.BSCALE);
                }
                else
                {
                    int stored = ((data[2 * i] | (data[2 * i + 1] << 8)) - info.BZERO) / info.BSCALE;
                    pixels[2 * i] = (byte)(stored >> 8);
                    pixels[2 * i + 1] = (byte)stored;
                }
            }
            FitsFile.Write(pixels, 0, pixels.Length);
        }

        public void CloseFits()
        {
            FitsFile.Close();
        }

        /// <summary>
        /// One card: keyword in columns 1-8, "= " and the value right-aligned to column 30 (strings
        /// start at column 11), then the comment.
        /// </summary>
        private static void Card(StringBuilder header, string keyword, string value, string comment)
        {
            string card = keyword.PadRight(8) + "= " + (value.StartsWith("'") ? value.PadRight(20) : value.PadLeft(20));
            if (comment != "")
                card += " / " + comment;
            header.Append(card.Length > 80 ? card.Substring(0, 80) : card.PadRight(80));
        }

        private static string Text(string s)
        {
            return "'" + (s ?? "").Replace("'", "''").PadRight(8) + "'";
        }

        private static string Number(double d)
        {
            return d.ToString("G7", CultureInfo.InvariantCulture);
        }
    }
}
