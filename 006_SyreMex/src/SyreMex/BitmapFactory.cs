using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SyreMex
{
    /// <summary>
    /// Display bitmaps from frame buffers (8-bit indexed with the chosen palette for mono
    /// frames, 24-bit for colour ones) and the buffer conversions of the fireball detection.
    /// </summary>
    public static class BitmapFactory
    {
        /// <summary>
        /// New bitmap of the frame's size. Mono frames get an 8-bit palette: 0 black and white,
        /// 1 colour ramp, 2 inverted (white to black), 3 logarithmic.
        /// </summary>
        public static void CreateBitmap(ref Bitmap bmp, int width, int height, bool color, int palette)
        {
            if (color)
            {
                bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                return;
            }
            bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            ColorPalette pal = bmp.Palette;
            for (int i = 0; i < 256; i++)
            {
                switch (palette)
                {
                    case 1:
                        pal.Entries[i] = m_Ramp(i);
                        break;
                    case 2:
                        pal.Entries[i] = Color.FromArgb(255 - i, 255 - i, 255 - i);
                        break;
                    case 3:
                        int l = (int)Math.Round(255 * Math.Log(1 + i) / Math.Log(256));
                        pal.Entries[i] = Color.FromArgb(l, l, l);
                        break;
                    default:
                        pal.Entries[i] = Color.FromArgb(i, i, i);
                        break;
                }
            }
            bmp.Palette = pal;
        }

        // Black, blue, cyan, green, yellow, red, white in six equal steps.
        private static Color m_Ramp(int i)
        {
            int[,] stops = { { 0, 0, 0 }, { 0, 0, 255 }, { 0, 255, 255 }, { 0, 255, 0 }, { 255, 255, 0 }, { 255, 0, 0 }, { 255, 255, 255 } };
            double pos = i * 6 / 255.0;
            int k = Math.Min(5, (int)pos);
            double f = pos - k;
            return Color.FromArgb((int)(stops[k, 0] + f * (stops[k + 1, 0] - stops[k, 0])),
                                  (int)(stops[k, 1] + f * (stops[k + 1, 1] - stops[k, 1])),
                                  (int)(stops[k, 2] + f * (stops[k + 1, 2] - stops[k, 2])));
        }

        /// <summary>True when bmp can take a frame of this size and kind.</summary>
        public static bool IsCompatible(Bitmap bmp, int width, int height, bool color)
        {
            return bmp != null && bmp.Width == width && bmp.Height == height &&
                   bmp.PixelFormat == (color ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed);
        }

        /// <summary>
        /// Copies a frame into the bitmap: one byte per pixel for mono, three (B, G, R) or four
        /// (B, G, R, A) for colour.
        /// </summary>
        public static void UpdateBitmap(Bitmap bmp, byte[] buffer, int width, int height, bool color)
        {
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            if (!color)
            {
                for (int j = 0; j < height; j++)
                    Marshal.Copy(buffer, j * width, data.Scan0 + j * data.Stride, width);
            }
            else
            {
                int bpp = buffer.Length / (width * height);
                byte[] row = new byte[width * 3];
                for (int j = 0; j < height; j++)
                {
                    if (bpp == 3)
                        Buffer.BlockCopy(buffer, j * width * 3, row, 0, width * 3);
                    else
                        for (int i = 0; i < width; i++)
                        {
                            int o = (j * width + i) * bpp;
                            row[3 * i] = buffer[o];
                            row[3 * i + 1] = buffer[o + 1];
                            row[3 * i + 2] = buffer[o + 2];
                        }
                    Marshal.Copy(row, 0, data.Scan0 + j * data.Stride, width * 3);
                }
            }
            bmp.UnlockBits(data);
        }

        /// <summary>The fireball map into its window bitmap and its full-screen bitmap.</summary>
        public static void UpdateBitmapFB(Bitmap bmp, Bitmap bmpFullScreen, byte[] map, int width, int height, bool color)
        {
            UpdateBitmap(bmp, map, width, height, color);
            UpdateBitmap(bmpFullScreen, map, width, height, color);
        }

        /// <summary>12-bit pixels in 16-bit little-endian words to 8 bits (the 8 high bits).</summary>
        public static void m_Convert12bitsTo8bits(byte[] source, ref byte[] dest)
        {
            int n = source.Length / 2;
            if (dest == null || dest.Length != n)
                dest = new byte[n];
            for (int i = 0; i < n; i++)
                dest[i] = (byte)(((source[2 * i + 1] << 8) | source[2 * i]) >> 4);
        }

        /// <summary>Green level of every pixel of a 24- or 32-bit bitmap, row after row.</summary>
        public static byte[] m_ExtractGreenLayerBufferFromBMP(Bitmap bmp)
        {
            int w = bmp.Width, h = bmp.Height;
            int bpp = Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, bmp.PixelFormat);
            byte[] raw = new byte[data.Stride * h];
            Marshal.Copy(data.Scan0, raw, 0, raw.Length);
            bmp.UnlockBits(data);
            byte[] green = new byte[w * h];
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                    green[j * w + i] = raw[j * data.Stride + i * bpp + 1];
            return green;
        }

        // The fireball detection works on half-resolution maps (one pixel of every 2 x 2). The
        // difference maps keep, in 8 bits, how much brighter each pixel got since the previous
        // frame when that exceeds the threshold (0 elsewhere); the Control maps show the frame
        // itself. On the first frame (no previous one) the map is left as it is.

        /// <summary>Difference map of two 16-bit frames.</summary>
        public static void m_SubstractandSubsample16(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold)
        {
            if (previous == null)
                return;
            m_Subsample(map, width, height, (o) =>
            {
                int d = (m_Pixel16(image, o) >> 8) - (m_Pixel16(previous, o) >> 8);
                return d > threshold ? d : 0;
            });
        }

        /// <summary>Half-resolution 8-bit view of a 16-bit frame.</summary>
        public static void m_SubstractandSubsample16Control(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold)
        {
            m_Subsample(map, width, height, (o) => m_Pixel16(image, o) >> 8);
        }

        /// <summary>Difference map of two 8-bit frames.</summary>
        public static void m_SubstractandSubsample8(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold)
        {
            if (previous == null)
                return;
            m_Subsample(map, width, height, (o) =>
            {
                int d = image[o] - previous[o];
                return d > threshold ? d : 0;
            });
        }

        /// <summary>Half-resolution view of an 8-bit frame.</summary>
        public static void m_SubstractandSubsample8Control(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold)
        {
            m_Subsample(map, width, height, (o) => image[o]);
        }

        private static int m_Pixel16(byte[] buffer, long offset)
        {
            return buffer[2 * offset] | (buffer[2 * offset + 1] << 8);
        }

        private static void m_Subsample(byte[] map, long width, long height, Func<long, int> value)
        {
            long w2 = width / 2, h2 = height / 2;
            for (long j = 0; j < h2; j++)
                for (long i = 0; i < w2; i++)
                    map[j * w2 + i] = (byte)Math.Min(255, value(2 * j * width + 2 * i));
        }
    }
}
