using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using SyreMex;
using Xunit;

namespace Tests
{
    public class RecordingWritersTests
    {
        /// <summary>
        /// GNK as m_InitializeGNK / m_SaveImage / m_CloseSave drive it: parameters, two Mono12
        /// frames, close; the file FileName + ".gnk" holds the count, geometry and each frame with
        /// its ticks and source.
        /// </summary>
        [Fact]
        public void GnkHoldsFramesAndTimestamps()
        {
            using (var dir = new Ui.TempFolder())
            {
                var GNK = new gnk();
                GNK.m_SetParameters(3, 2, "Mono12", dir.Path, false, 0, 120, 7.5f, 2000);
                var t0 = new DateTime(2026, 12, 14, 21, 5, 7, 42);
                for (int k = 0; k < 2; k++)
                {
                    DateTime t = t0.AddMilliseconds(40 * k);
                    byte[] frame = new byte[3 * 2 * 2];
                    for (int i = 0; i < frame.Length; i++) frame[i] = (byte)(10 * k + i);
                    GNK.m_WriteFrame(frame, (byte)k, t.Day.ToString("00"), t.Month.ToString("00"), t.Year.ToString("0000"), t.Hour.ToString("00"),
                        t.Minute.ToString("00"), t.Second.ToString("00"), t.Millisecond.ToString("0000"), t.Ticks.ToString(), "", "", "");
                }
                GNK.m_CloseWriteFile();

                Assert.Equal(dir.File("2026-12-14_T_21-05-07-0042") + ".gnk", GNK.FileName.Replace('\\', '/') + ".gnk");
                using (var r = new BinaryReader(File.OpenRead(GNK.FileName + ".gnk")))
                {
                    Assert.Equal("GNK ", Encoding.ASCII.GetString(r.ReadBytes(4)));
                    Assert.Equal(2, r.ReadInt32());
                    Assert.Equal(12, r.ReadInt32());
                    Assert.Equal(3, r.ReadInt32());
                    Assert.Equal(2, r.ReadInt32());
                    Assert.Equal("Mono12", r.ReadString());
                    Assert.False(r.ReadBoolean());
                    Assert.Equal(0, r.ReadInt32());
                    Assert.Equal(120, r.ReadInt32());
                    Assert.Equal(7.5f, r.ReadSingle());
                    Assert.Equal(2000, r.ReadInt32());
                    for (int k = 0; k < 2; k++)
                    {
                        Assert.Equal(t0.AddMilliseconds(40 * k).Ticks, r.ReadInt64());
                        Assert.Equal(k, r.ReadByte());
                        byte[] frame = r.ReadBytes(12);
                        Assert.Equal(10 * k + 11, frame[11]);
                    }
                    Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
                }
            }
        }

        /// <summary>A Mono8 display bitmap: 8-bit indexed, grey palette, top row starting with the given levels.</summary>
        static Bitmap Mono8(int w, int h, byte p0, byte p1)
        {
            var bmp = new Bitmap(w, h, PixelFormat.Format8bppIndexed);
            ColorPalette pal = bmp.Palette;
            for (int i = 0; i < 256; i++) pal.Entries[i] = Color.FromArgb(i, i, i);
            bmp.Palette = pal;
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            var pixels = new byte[data.Stride * h];
            pixels[0] = p0; pixels[1] = p1;
            System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// AVI as m_SaveImage feeds it clones of m_bitmap: Mono8 through AddFrameY800 (8-bit DIB
        /// with grey palette), colour through AddFrame (24-bit BGR); after Close the RIFF headers
        /// carry the frame count and rate, movi holds that many bottom-up 00db frames and idx1
        /// indexes them.
        /// </summary>
        [Theory]
        [InlineData(8)]
        [InlineData(24)]
        public void AviHasHeaderAndAllFrames(int bits)
        {
            using (var dir = new Ui.TempFolder())
            {
                const int W = 5, H = 3, N = 4;
                int stride = (W * bits / 8 + 3) & ~3;
                var avi = new AviWriter(dir.File("run.avi"), W, H, 25);
                for (int k = 0; k < N; k++)
                {
                    if (bits == 8) avi.AddFrameY800((Bitmap)Mono8(W, H, (byte)(10 * k), 117).Clone());
                    else
                    {
                        var bmp = new Bitmap(W, H, PixelFormat.Format24bppRgb);
                        bmp.SetPixel(0, 0, Color.FromArgb(10 * k, 10 * k, 10 * k));
                        bmp.SetPixel(1, 0, Color.FromArgb(200, 100, 50));
                        avi.AddFrame((Bitmap)bmp.Clone());
                    }
                }
                avi.Close();

                byte[] f = File.ReadAllBytes(dir.File("run.avi"));
                Func<int, string> cc = o => Encoding.ASCII.GetString(f, o, 4);
                Func<int, int> i32 = o => BitConverter.ToInt32(f, o);
                Assert.Equal("RIFF", cc(0)); Assert.Equal(f.Length - 8, i32(4)); Assert.Equal("AVI ", cc(8));
                Assert.Equal("LIST", cc(12)); Assert.Equal("hdrl", cc(20)); Assert.Equal("avih", cc(24));
                Assert.Equal(40000, i32(32));                               // microseconds per frame
                Assert.Equal(N, i32(48));                                   // total frames
                int strl = 32 + 56;
                Assert.Equal("strl", cc(strl + 8)); Assert.Equal("strh", cc(strl + 12)); Assert.Equal("vids", cc(strl + 20));
                Assert.Equal(25, i32(strl + 20 + 24) / i32(strl + 20 + 20)); // rate / scale
                Assert.Equal(N, i32(strl + 20 + 32));                       // length
                int strf = strl + 20 + 56;
                Assert.Equal("strf", cc(strf));
                Assert.Equal(W, i32(strf + 12)); Assert.Equal(H, i32(strf + 16));
                Assert.Equal(bits, BitConverter.ToInt16(f, strf + 22));
                int movi = strf + 8 + i32(strf + 4);
                Assert.Equal("LIST", cc(movi)); Assert.Equal("movi", cc(movi + 8));
                int idx1 = movi + 8 + i32(movi + 4);
                Assert.Equal("idx1", cc(idx1)); Assert.Equal(16 * N, i32(idx1 + 4));
                Assert.Equal(f.Length, idx1 + 8 + 16 * N);
                for (int k = 0; k < N; k++)
                {
                    int chunk = movi + 8 + i32(idx1 + 8 + 16 * k + 8);
                    Assert.Equal("00db", cc(chunk)); Assert.Equal(stride * H, i32(chunk + 4));
                    int top = chunk + 8 + (H - 1) * stride;                // bottom-up: the top row is last
                    Assert.Equal(10 * k, f[top]);
                    if (bits == 24) Assert.Equal(new byte[] { 50, 100, 200 }, new[] { f[top + 3], f[top + 4], f[top + 5] });
                    else Assert.Equal(117, f[top + 1]);
                }
            }
        }
    }
}
