using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SyreMex
{
    /// <summary>
    /// Display bitmaps built from camera buffers. Mono frames (one byte per pixel) go into an
    /// 8-bit indexed bitmap whose palette is chosen by the palette number; colour frames (three
    /// bytes per pixel, blue green red) into a 24-bit bitmap.
    /// </summary>
    static class BitmapFactory
    {
        public static void CreateBitmap(ref Bitmap bmp, int width, int height, bool color, int palette)
        {
            if (bmp != null) bmp.Dispose();
            if (color)
            {
                bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                return;
            }
            bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            ColorPalette pal = bmp.Palette;
            for (int i = 0; i < 256; i++)
                pal.Entries[i] = m_PaletteEntry(palette, i);
            bmp.Palette = pal;
        }

        /// <summary>The colour of an 8-bit level in the palette of that number.</summary>
        public static Color m_PaletteEntry(int palette, int i)
        {
            switch (palette)
            {
                case 1: // false-colour ramp, blue through green to red
                    return Color.FromArgb(i < 128 ? 0 : (i - 128) * 2, i < 128 ? i * 2 : (255 - i) * 2, i < 128 ? 255 - i * 2 : 0);
                case 2: // inverted (white background)
                    return Color.FromArgb(255 - i, 255 - i, 255 - i);
                case 3: // logarithmic stretch
                    int v = (int)(255 * Math.Log(1 + i) / Math.Log(256));
                    return Color.FromArgb(v, v, v);
                default: // grey levels
                    return Color.FromArgb(i, i, i);
            }
        }

        public static bool IsCompatible(Bitmap bmp, int width, int height, bool color)
        {
            return bmp != null && bmp.Width == width && bmp.Height == height
                && bmp.PixelFormat == (color ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed);
        }

        public static void UpdateBitmap(Bitmap bmp, byte[] buffer, int width, int height, bool color)
        {
            int rowBytes = width * (color ? 3 : 1);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            try
            {
                for (int y = 0; y < height; y++)
                    Marshal.Copy(buffer, y * rowBytes, data.Scan0 + y * data.Stride, rowBytes);
            }
            finally
            {
                bmp.UnlockBits(data);
            }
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
            int w = bmp.Width, h = bmp.Height, stride, bpp;
            byte[] raw = m_ReadBitmapBytes(bmp, out stride, out bpp);
            byte[] green = new byte[w * h];
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                    green[j * w + i] = raw[j * stride + i * bpp + 1];
            return green;
        }

        /// <summary>A copy of the bitmap's rows as stored (stride bytes a row, bpp bytes a pixel).</summary>
        internal static byte[] m_ReadBitmapBytes(Bitmap bmp, out int stride, out int bpp)
        {
            bpp = Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            stride = data.Stride;
            byte[] raw = new byte[stride * bmp.Height];
            Marshal.Copy(data.Scan0, raw, 0, raw.Length);
            bmp.UnlockBits(data);
            return raw;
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
            m_Subsample(map, image, previous, width, height, threshold, true);
        }

        /// <summary>Half-resolution 8-bit view of a 16-bit frame.</summary>
        public static void m_SubstractandSubsample16Control(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold)
        {
            m_Subsample(map, image, null, width, height, threshold, true);
        }

        /// <summary>Difference map of two 8-bit frames.</summary>
        public static void m_SubstractandSubsample8(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold)
        {
            if (previous == null)
                return;
            m_Subsample(map, image, previous, width, height, threshold, false);
        }

        /// <summary>Half-resolution view of an 8-bit frame.</summary>
        public static void m_SubstractandSubsample8Control(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold)
        {
            m_Subsample(map, image, null, width, height, threshold, false);
        }

        private static int m_Pixel16(byte[] buffer, long offset)
        {
            return buffer[2 * offset] | (buffer[2 * offset + 1] << 8);
        }

        /// <summary>
        /// One pixel of every 2 x 2 in 8 bits (the high byte of a 16-bit pixel); with a previous
        /// frame, its rise since that frame when above the threshold, else 0.
        /// </summary>
        private static void m_Subsample(byte[] map, byte[] image, byte[] previous, long width, long height, int threshold, bool Is16bits)
        {
            long w2 = width / 2, h2 = height / 2;
            for (long j = 0; j < h2; j++)
                for (long i = 0; i < w2; i++)
                {
                    long o = 2 * j * width + 2 * i;
                    int v = Is16bits ? m_Pixel16(image, o) >> 8 : image[o];
                    if (previous != null)
                    {
                        v = v - (Is16bits ? m_Pixel16(previous, o) >> 8 : previous[o]);
                        if (v <= threshold) v = 0;
                    }
                    map[j * w2 + i] = (byte)Math.Min(255, v);
                }
        }
    }
}
