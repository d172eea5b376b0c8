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
            {
                switch (palette)
                {
                    case 1: // false-colour ramp, blue through green to red
                        pal.Entries[i] = Color.FromArgb(i < 128 ? 0 : (i - 128) * 2, i < 128 ? i * 2 : (255 - i) * 2, i < 128 ? 255 - i * 2 : 0);
                        break;
                    case 2: // inverted (white background)
                        pal.Entries[i] = Color.FromArgb(255 - i, 255 - i, 255 - i);
                        break;
                    case 3: // logarithmic stretch
                        int v = (int)(255 * Math.Log(1 + i) / Math.Log(256));
                        pal.Entries[i] = Color.FromArgb(v, v, v);
                        break;
                    default: // grey levels
                        pal.Entries[i] = Color.FromArgb(i, i, i);
                        break;
                }
            }
            bmp.Palette = pal;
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

        // The members below belong to the fireball, alignment and 12-bit tools of later issues.
        public static void UpdateBitmapFB(Bitmap bmp, Bitmap bmpFullScreen, byte[] map, int width, int height, bool color) { throw new NotImplementedException(); }
        public static void m_Convert12bitsTo8bits(byte[] source, ref byte[] dest) { throw new NotImplementedException(); }
        public static byte[] m_ExtractGreenLayerBufferFromBMP(Bitmap bmp) { throw new NotImplementedException(); }
        public static void m_SubstractandSubsample16(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold) { throw new NotImplementedException(); }
        public static void m_SubstractandSubsample16Control(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold) { throw new NotImplementedException(); }
        public static void m_SubstractandSubsample8(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold) { throw new NotImplementedException(); }
        public static void m_SubstractandSubsample8Control(ref byte[] map, byte[] image, byte[] previous, long width, long height, int threshold) { throw new NotImplementedException(); }
    }
}
