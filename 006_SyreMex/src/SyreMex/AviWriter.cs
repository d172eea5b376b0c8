using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SyreMex
{
    /// <summary>
    /// The AVI file behind FichierAvi: uncompressed RIFF AVI with one video stream. AddFrame stores
    /// 24-bit BGR frames, AddFrameY800 8-bit grey frames (a DIB with a grey palette), both
    /// bottom-up, each in a "00db" chunk of "movi". The first frame fixes size and depth and
    /// writes the headers; Close adds the idx1 index and rewrites the headers with the frame
    /// count, sizes and rate. The frames passed are the caller's clones and are disposed once written.
    /// </summary>
    public class AviWriter
    {
        private readonly BinaryWriter Avi;
        private readonly Stopwatch Clock = new Stopwatch();
        private double FrameRate;
        private int Width, Height, BitCount, Stride, Frames;

        /// <summary>
        /// width and height are the camera's; the frames' own size is what the file takes. A
        /// frameRate of 0 or less (the measured rate not known yet) is replaced on Close by the
        /// rate the frames came in at.
        /// </summary>
        public AviWriter(string fileName, int width, int height, double frameRate)
        {
            Avi = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 256 * 1024));
            FrameRate = frameRate;
        }

        public void AddFrame(Bitmap frame) { m_WriteFrame(frame, 24); }

        public void AddFrameY800(Bitmap frame) { m_WriteFrame(frame, 8); }

        private void m_WriteFrame(Bitmap frame, int bitCount)
        {
            if (Frames == 0)
            {
                Width = frame.Width; Height = frame.Height; BitCount = bitCount;
                Stride = (Width * BitCount / 8 + 3) & ~3;
                m_WriteHeaders();
                Clock.Start();
            }
            // An 8-bit indexed bitmap gives its grey levels as they are; any other bitmap is read
            // as 24-bit BGR and, for Y800, turned into grey.
            bool indexed = BitCount == 8 && frame.PixelFormat == PixelFormat.Format8bppIndexed;
            BitmapData data = frame.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, indexed ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
            byte[] row = new byte[data.Stride];
            byte[] dib = new byte[Stride * Height];
            for (int y = 0; y < Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
                int line = (Height - 1 - y) * Stride;
                if (BitCount == 24 || indexed)
                { Buffer.BlockCopy(row, 0, dib, line, Width * BitCount / 8); }
                else
                { for (int x = 0; x < Width; x++) dib[line + x] = (byte)((row[3 * x] + row[3 * x + 1] + row[3 * x + 2]) / 3); }
            }
            frame.UnlockBits(data);
            frame.Dispose();
            FourCC("00db");
            Avi.Write(dib.Length);
            Avi.Write(dib);
            Frames++;
        }

        public void Close()
        {
            if (Frames > 0)
            {
                if (FrameRate <= 0)
                { FrameRate = Frames > 1 ? (Frames - 1) / Clock.Elapsed.TotalSeconds : 1; }
                FourCC("idx1");
                Avi.Write(16 * Frames);
                for (int i = 0; i < Frames; i++)
                {
                    FourCC("00db");
                    Avi.Write(0x10);                           // AVIIF_KEYFRAME
                    Avi.Write(4 + i * (8 + Stride * Height));  // from the "movi" fourcc
                    Avi.Write(Stride * Height);
                }
                m_WriteHeaders();
            }
            Avi.Close();
        }

        /// <summary>
        /// RIFF/hdrl(avih, strl(strh, strf))/LIST movi header; the same length every time, so
        /// Close rewrites it in place.
        /// </summary>
        private void m_WriteHeaders()
        {
            int imageSize = Stride * Height;
            int strfSize = 40 + (BitCount == 8 ? 256 * 4 : 0);
            Avi.Seek(0, SeekOrigin.Begin);
            FourCC("RIFF"); Avi.Write((int)(Avi.BaseStream.Length - 8)); FourCC("AVI ");
            FourCC("LIST"); Avi.Write(4 + 64 + 12 + 64 + 8 + strfSize); FourCC("hdrl");
            FourCC("avih"); Avi.Write(56);
            Avi.Write((int)Math.Round(1000000 / FrameRate));        // microseconds per frame
            Avi.Write((int)Math.Round(imageSize * FrameRate));      // max bytes per second
            Avi.Write(0);                                           // padding granularity
            Avi.Write(0x10);                                        // AVIF_HASINDEX
            Avi.Write(Frames);
            Avi.Write(0);                                           // initial frames
            Avi.Write(1);                                           // streams
            Avi.Write(imageSize);                                   // suggested buffer size
            Avi.Write(Width);
            Avi.Write(Height);
            Avi.Write(new byte[16]);
            FourCC("LIST"); Avi.Write(4 + 64 + 8 + strfSize); FourCC("strl");
            FourCC("strh"); Avi.Write(56);
            FourCC("vids"); FourCC("DIB ");
            Avi.Write(0);                                           // flags
            Avi.Write(0);                                           // priority, language
            Avi.Write(0);                                           // initial frames
            Avi.Write(1000);                                        // scale
            Avi.Write((int)Math.Round(FrameRate * 1000));           // rate: rate / scale = frames per second
            Avi.Write(0);                                           // start
            Avi.Write(Frames);                                      // length
            Avi.Write(imageSize);
            Avi.Write(-1);                                          // quality
            Avi.Write(0);                                           // sample size
            Avi.Write((short)0); Avi.Write((short)0); Avi.Write((short)Width); Avi.Write((short)Height);
            FourCC("strf"); Avi.Write(strfSize);
            Avi.Write(40); Avi.Write(Width); Avi.Write(Height);     // positive height: bottom-up
            Avi.Write((short)1); Avi.Write((short)BitCount);
            Avi.Write(0);                                           // BI_RGB
            Avi.Write(imageSize);
            Avi.Write(0); Avi.Write(0);
            Avi.Write(BitCount == 8 ? 256 : 0);                     // colours used
            Avi.Write(0);
            if (BitCount == 8)
            { for (int i = 0; i < 256; i++) { Avi.Write((byte)i); Avi.Write((byte)i); Avi.Write((byte)i); Avi.Write((byte)0); } }
            FourCC("LIST"); Avi.Write(4 + Frames * (8 + imageSize)); FourCC("movi");
            Avi.Seek(0, SeekOrigin.End);
        }

        private void FourCC(string code) { Avi.Write(Encoding.ASCII.GetBytes(code)); }
    }
}
