using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SyreMex
{
    /// <summary>
    /// Image measurements for autocentring, guiding and autofocus: centre of gravity, buffer
    /// shift and extraction, FFT phase correlation, Sobel focus score and the Gaussian fit of
    /// the focus curve.
    /// </summary>
    public static class Calculations
    {
        /// <summary>Side of the square areas the phase correlation works on (a power of 2).</summary>
        public const int FFTSize = 512;

        #region Centre of gravity

        /// <summary>
        /// Centre of gravity of the frame's pixels brighter than threshold, inside the TAoI when one
        /// is set, else in the whole frame; each pixel weighs its value above the threshold. With
        /// invert 255 the pixel values are inverted first (dark object on a bright field). x and y
        /// are frame coordinates, both 0 when no pixel passes. When referenceAcquired is false the
        /// result also becomes the reference and referenceAcquired is set.
        /// </summary>
        public static void m_GetBarycentre(MainWindow.TAOIStruct taoi, ImageCam image, int invert, int threshold, int width,
            ref bool referenceAcquired, ref bool newImage, ref int x, ref int y, ref int referenceX, ref int referenceY)
        {
            int height = image.Height;
            // Colour frames carry several bytes per pixel: the green one is used.
            int bpp = Math.Max(1, image.Buffer.Length / (width * height));
            m_Centroid(image.Buffer, width, height, bpp, bpp > 1 ? 1 : 0, taoi, invert, threshold, out x, out y);
            newImage = true;
            if (!referenceAcquired)
            {
                referenceX = x;
                referenceY = y;
                referenceAcquired = true;
            }
        }

        /// <summary>
        /// m_GetBarycentre on a displayed bitmap; returns a picture of the measured area (the TAoI
        /// or the whole frame): the pixels kept for the centre in green, the centre as a red cross.
        /// </summary>
        public static Image m_GetBarycentreForGuiding(MainWindow.TAOIStruct taoi, Bitmap bmp, int invert, int threshold, int width,
            ref bool referenceAcquired, ref bool newImage, ref int x, ref int y, ref int referenceX, ref int referenceY)
        {
            int w = bmp.Width, h = bmp.Height;
            byte[] gray = m_GrayBuffer(bmp);
            m_Centroid(gray, w, h, 1, 0, taoi, invert, threshold, out x, out y);
            newImage = true;
            if (!referenceAcquired)
            {
                referenceX = x;
                referenceY = y;
                referenceAcquired = true;
            }

            Rectangle area = m_Area(taoi, w, h);
            byte[] view = new byte[area.Width * area.Height * 3];
            for (int j = 0; j < area.Height; j++)
                for (int i = 0; i < area.Width; i++)
                {
                    byte p = gray[(area.Y + j) * w + area.X + i];
                    int o = (j * area.Width + i) * 3;
                    bool kept = Math.Abs(p - invert) > threshold;
                    view[o] = kept ? (byte)0 : p;
                    view[o + 1] = p;
                    view[o + 2] = kept ? (byte)0 : p;
                }
            Bitmap result = m_Bitmap24(view, area.Width, area.Height);
            if (x != 0 && y != 0)
            {
                using (Graphics g = Graphics.FromImage(result))
                using (Pen pen = new Pen(Color.Red))
                {
                    int cx = x - area.X, cy = y - area.Y;
                    g.DrawLine(pen, cx - 10, cy, cx + 10, cy);
                    g.DrawLine(pen, cx, cy - 10, cx, cy + 10);
                }
            }
            return result;
        }

        private static Rectangle m_Area(MainWindow.TAOIStruct taoi, int width, int height)
        {
            if (!taoi.TAOI)
                return new Rectangle(0, 0, width, height);
            return Rectangle.Intersect(new Rectangle(0, 0, width, height),
                new Rectangle(taoi.TAIOX, taoi.TAOIY, (int)taoi.TAOIWidth, (int)taoi.TAOIHeight));
        }

        private static void m_Centroid(byte[] buffer, int width, int height, int bpp, int channel, MainWindow.TAOIStruct taoi,
            int invert, int threshold, out int x, out int y)
        {
            Rectangle area = m_Area(taoi, width, height);
            double sum = 0, sx = 0, sy = 0;
            for (int j = area.Top; j < area.Bottom; j++)
                for (int i = area.Left; i < area.Right; i++)
                {
                    int v = Math.Abs(buffer[(j * width + i) * bpp + channel] - invert) - threshold;
                    if (v > 0)
                    {
                        sum += v;
                        sx += v * (double)i;
                        sy += v * (double)j;
                    }
                }
            x = sum > 0 ? (int)Math.Round(sx / sum) : 0;
            y = sum > 0 ? (int)Math.Round(sy / sum) : 0;
        }

        #endregion

        #region Buffers

        /// <summary>
        /// Copies source into dest moved by (shiftX, shiftY) pixels; what comes in from outside
        /// the frame is black. Works for any number of bytes per pixel.
        /// </summary>
        public static void m_ShiftBuffer(byte[] source, ref byte[] dest, int shiftX, int shiftY, int width, int height)
        {
            int bpp = Math.Max(1, source.Length / (width * height));
            if (dest == null || dest.Length != source.Length)
                dest = new byte[source.Length];
            else
                Array.Clear(dest, 0, dest.Length);
            int x0 = Math.Max(0, shiftX), x1 = Math.Min(width, width + shiftX);
            if (x1 <= x0)
                return;
            for (int j = Math.Max(0, shiftY); j < Math.Min(height, height + shiftY); j++)
                Buffer.BlockCopy(source, ((j - shiftY) * width + x0 - shiftX) * bpp, dest, (j * width + x0) * bpp, (x1 - x0) * bpp);
        }

        /// <summary>
        /// The width x height area at (x, y) of an 8-bit frame whose rows are aoiWidth bytes long;
        /// pixels outside the frame (or the sensor) are black.
        /// </summary>
        public static byte[] m_ExtractBufferArea(byte[] source, int x, int y, int width, int height, int sensorWidth, int sensorHeight, int aoiWidth)
        {
            byte[] area = new byte[width * height];
            int rows = Math.Min(source.Length / aoiWidth, sensorHeight);
            int columns = Math.Min(aoiWidth, sensorWidth);
            for (int j = 0; j < height; j++)
            {
                int sy = y + j;
                if (sy < 0 || sy >= rows)
                    continue;
                for (int i = 0; i < width; i++)
                {
                    int sx = x + i;
                    if (sx >= 0 && sx < columns)
                        area[j * width + i] = source[sy * aoiWidth + sx];
                }
            }
            return area;
        }

        #endregion

        #region Phase correlation

        /// <summary>The FFTSize x FFTSize area at (x, y) of a bitmap, as a grey bitmap.</summary>
        public static Bitmap m_ExtractFFTBMPFromBMP(Bitmap bmp, int x, int y)
        {
            byte[] gray = m_GrayBuffer(bmp);
            byte[] area = m_ExtractBufferArea(gray, x, y, FFTSize, FFTSize, bmp.Width, bmp.Height, bmp.Width);
            byte[] rgb = new byte[FFTSize * FFTSize * 3];
            for (int i = 0; i < area.Length; i++)
                rgb[3 * i] = rgb[3 * i + 1] = rgb[3 * i + 2] = area[i];
            return m_Bitmap24(rgb, FFTSize, FFTSize);
        }

        /// <summary>
        /// Whole-pixel shift between two square power-of-2 bitmaps by phase correlation. dx, dy are
        /// the reference position minus the current one: when the scene moved by +3 pixels in x
        /// in current, dx is -3 (the same sign as the centre-of-gravity offset start - last).
        /// </summary>
        public static void m_PhaseCorrelationShift(Bitmap reference, Bitmap current, ref int dx, ref int dy)
        {
            int n = reference.Width;
            double[] re1, im1, re2, im2;
            m_WindowedSpectrum(reference, out re1, out im1);
            m_WindowedSpectrum(current, out re2, out im2);
            // Normalised cross-power spectrum F1 * conj(F2) / |F1 * conj(F2)|
            for (int i = 0; i < re1.Length; i++)
            {
                double re = re1[i] * re2[i] + im1[i] * im2[i];
                double im = im1[i] * re2[i] - re1[i] * im2[i];
                double mod = Math.Sqrt(re * re + im * im) + 1e-12;
                re1[i] = re / mod;
                im1[i] = im / mod;
            }
            m_FFT2D(re1, im1, n, true);
            int peak = 0;
            for (int i = 1; i < re1.Length; i++)
                if (re1[i] > re1[peak])
                    peak = i;
            int px = peak % n, py = peak / n;
            dx = px > n / 2 ? px - n : px;
            dy = py > n / 2 ? py - n : py;
        }

        // Mean-removed, Hann-windowed grey levels of a bitmap, transformed.
        private static void m_WindowedSpectrum(Bitmap bmp, out double[] re, out double[] im)
        {
            int n = bmp.Width;
            byte[] gray = m_GrayBuffer(bmp);
            double mean = 0;
            foreach (byte b in gray)
                mean += b;
            mean /= gray.Length;
            double[] hann = new double[n];
            for (int i = 0; i < n; i++)
                hann[i] = 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / n);
            re = new double[n * n];
            im = new double[n * n];
            for (int j = 0; j < n; j++)
                for (int i = 0; i < n; i++)
                    re[j * n + i] = (gray[j * n + i] - mean) * hann[i] * hann[j];
            m_FFT2D(re, im, n, false);
        }

        private static void m_FFT2D(double[] re, double[] im, int n, bool inverse)
        {
            double[] r = new double[n], m = new double[n];
            for (int j = 0; j < n; j++)
            {
                Array.Copy(re, j * n, r, 0, n);
                Array.Copy(im, j * n, m, 0, n);
                m_FFT(r, m, inverse);
                Array.Copy(r, 0, re, j * n, n);
                Array.Copy(m, 0, im, j * n, n);
            }
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++) { r[j] = re[j * n + i]; m[j] = im[j * n + i]; }
                m_FFT(r, m, inverse);
                for (int j = 0; j < n; j++) { re[j * n + i] = r[j]; im[j * n + i] = m[j]; }
            }
        }

        // In-place radix-2 FFT (unscaled).
        private static void m_FFT(double[] re, double[] im, bool inverse)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    double t = re[i]; re[i] = re[j]; re[j] = t;
                    t = im[i]; im[i] = im[j]; im[j] = t;
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = 2 * Math.PI / len * (inverse ? 1 : -1);
                double wr = Math.Cos(angle), wi = Math.Sin(angle);
                for (int i = 0; i < n; i += len)
                {
                    double cr = 1, ci = 0;
                    for (int k = 0; k < len / 2; k++)
                    {
                        int a = i + k, b = i + k + len / 2;
                        double tr = re[b] * cr - im[b] * ci;
                        double ti = re[b] * ci + im[b] * cr;
                        re[b] = re[a] - tr; im[b] = im[a] - ti;
                        re[a] += tr; im[a] += ti;
                        double nr = cr * wr - ci * wi;
                        ci = cr * wi + ci * wr;
                        cr = nr;
                    }
                }
            }
        }

        #endregion

        #region Autofocus

        /// <summary>
        /// Focus score: mean squared Sobel gradient of the grey levels (higher is sharper). dest
        /// receives the gradient magnitude image.
        /// </summary>
        public static double FocusScoreSobel(Bitmap bmp, out Bitmap dest)
        {
            int w = bmp.Width, h = bmp.Height;
            byte[] g = m_GrayBuffer(bmp);
            byte[] edges = new byte[w * h * 3];
            double sum = 0;
            for (int j = 1; j < h - 1; j++)
                for (int i = 1; i < w - 1; i++)
                {
                    int o = j * w + i;
                    int gx = g[o - w + 1] + 2 * g[o + 1] + g[o + w + 1] - g[o - w - 1] - 2 * g[o - 1] - g[o + w - 1];
                    int gy = g[o + w - 1] + 2 * g[o + w] + g[o + w + 1] - g[o - w - 1] - 2 * g[o - w] - g[o - w + 1];
                    double m2 = (double)gx * gx + (double)gy * gy;
                    sum += m2;
                    edges[3 * o] = edges[3 * o + 1] = edges[3 * o + 2] = (byte)Math.Min(255, Math.Sqrt(m2));
                }
            dest = m_Bitmap24(edges, w, h);
            return w > 2 && h > 2 ? sum / ((w - 2) * (h - 2)) : 0;
        }

        /// <summary>
        /// Fits a Gaussian to the points (x, y) by the weighted log-parabola method (weights y²,
        /// points with y &lt;= 0 take no part). average receives the mean and sigma the variance
        /// σ² (the autofocus passes Math.Sqrt(sigma) on as the standard deviation).
        /// </summary>
        public static void GaussianFitFast(double[] x, double[] y, ref double average, ref double sigma)
        {
            // Positions are centred and scaled so the normal equations stay well conditioned.
            double min = double.MaxValue, max = double.MinValue;
            foreach (double v in x) { min = Math.Min(min, v); max = Math.Max(max, v); }
            double centre = (min + max) / 2, scale = Math.Max((max - min) / 2, 1e-9);

            // Normal equations of  sum y² (ln y - a - b t - c t²)²  for t = (x - centre) / scale
            double[,] m = new double[3, 4];
            for (int k = 0; k < x.Length; k++)
            {
                if (y[k] <= 0)
                    continue;
                double t = (x[k] - centre) / scale, w = y[k] * y[k], l = Math.Log(y[k]);
                double[] p = { 1, t, t * t };
                for (int r = 0; r < 3; r++)
                {
                    for (int c = 0; c < 3; c++)
                        m[r, c] += w * p[r] * p[c];
                    m[r, 3] += w * p[r] * l;
                }
            }
            // Gauss-Jordan elimination with partial pivoting
            for (int col = 0; col < 3; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 3; r++)
                    if (Math.Abs(m[r, col]) > Math.Abs(m[pivot, col]))
                        pivot = r;
                for (int c = 0; c < 4; c++)
                {
                    double t = m[col, c]; m[col, c] = m[pivot, c]; m[pivot, c] = t;
                }
                for (int r = 0; r < 3; r++)
                {
                    if (r == col)
                        continue;
                    double f = m[r, col] / m[col, col];
                    for (int c = col; c < 4; c++)
                        m[r, c] -= f * m[col, c];
                }
            }
            double b = m[1, 3] / m[1, 1], c2 = m[2, 3] / m[2, 2];
            average = centre + scale * (-b / (2 * c2));
            sigma = scale * scale * (-1 / (2 * c2));
        }

        /// <summary>Normal probability density at x for the given mean and standard deviation.</summary>
        public static double GaussianLaw(double x, double mean, double sigma)
        {
            double d = (x - mean) / sigma;
            return Math.Exp(-0.5 * d * d) / (sigma * Math.Sqrt(2 * Math.PI));
        }

        #endregion

        #region Bitmaps

        /// <summary>Grey level of every pixel of an 8-bit indexed (palette index), 24- or 32-bit bitmap.</summary>
        internal static byte[] m_GrayBuffer(Bitmap bmp)
        {
            int w = bmp.Width, h = bmp.Height, stride, bpp;
            byte[] raw = BitmapFactory.m_ReadBitmapBytes(bmp, out stride, out bpp);
            byte[] gray = new byte[w * h];
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int o = j * stride + i * bpp;
                    gray[j * w + i] = bpp == 1 ? raw[o] : (byte)((raw[o] + raw[o + 1] + raw[o + 2]) / 3);
                }
            return gray;
        }

        /// <summary>A 24-bit bitmap from packed 3-byte pixels.</summary>
        internal static Bitmap m_Bitmap24(byte[] pixels, int w, int h)
        {
            Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, bmp.PixelFormat);
            for (int j = 0; j < h; j++)
                Marshal.Copy(pixels, j * w * 3, data.Scan0 + j * data.Stride, w * 3);
            bmp.UnlockBits(data);
            return bmp;
        }

        #endregion
    }
}
