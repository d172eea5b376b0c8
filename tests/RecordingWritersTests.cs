using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;
using SyreMex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A free run recorded in each file format as the buttons run it (format radio, Freerun start:
    /// m_PrepareSave and the save thread's m_SaveImage, Freerun stop: m_CloseSave), with the Pylon
    /// stand-in's simulated camera (Mono8) and Licensed set by the test; the file is then read back.
    /// </summary>
    public class RecordingWritersTests
    {
        static object Field(MainWindow w, string name)
        {
            return typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w);
        }

        static bool PumpUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>
        /// Records at least three frames in the format of the radio, with the stream preview on
        /// if asked (AVI frames are the displayed bitmaps); returns the frames saved.
        /// </summary>
        static int Record(Ui.TempFolder dir, string radio, Action<MainWindow> readBack, bool preview = false)
        {
            File.WriteAllText(dir.File("SyreMex.ini"), "[GeneralConfiguration]\nCamera_Supplier=Basler\nDirectory=" + dir.Path + "\n");
            MainWindow w = new MainWindow();
            w.Show();
            try
            {
                typeof(MainWindow).GetField("Licensed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(w, true);
                Ui.Find<RadioButton>(w, radio).Checked = true;
                if (preview)
                {
                    Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = true;
                    Assert.True(PumpUntil(() => Ui.Find<PictureBox>(w, "PictureBox").Image != null), "no frame displayed");
                }
                Ui.Click(w, "FreerunStart_Button");
                PumpUntil(() => (int)Field(w, "ImageSaved") >= 3);
                // The preview is switched off first (the grab goes on while saving), else the stop
                // restarts the preview grab, which zeroes ImageSaved.
                Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = false;
                Ui.Click(w, "FreerunStop_Button");
                int saved = (int)Field(w, "ImageSaved");
                Assert.True(saved >= 3, "frames saved: " + saved + (File.Exists("exceptions_log.txt") ? File.ReadAllText("exceptions_log.txt") : ""));
                readBack(w);
                return saved;
            }
            finally
            {
                typeof(MainWindow).GetMethod("CloseTheImageProvider", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(w, null);
                w.Close();
            }
        }

        static string Only(string folder, string pattern)
        {
            return Directory.GetFiles(folder, pattern).Single();
        }

        [Fact]
        public void GnkRunHoldsItsFramesAndTimestamps()
        {
            using (var dir = new Ui.TempFolder())
            {
                string name = null;
                int saved = Record(dir, "GNK_radio", w => name = ((gnk)Field(w, "GNK")).FileName);
                using (var r = new BinaryReader(File.OpenRead(Only(dir.Path, "*.gnk"))))
                {
                    Assert.Equal("GNK ", Encoding.ASCII.GetString(r.ReadBytes(4)));
                    Assert.Equal(saved, r.ReadInt32());
                    int frameBytes = r.ReadInt32();
                    Assert.Equal(r.ReadInt32() * r.ReadInt32(), frameBytes);
                    Assert.Equal("Mono8", r.ReadString());
                    r.ReadBytes(1 + 4 * 4);
                    long previous = 0;
                    for (int k = 0; k < saved; k++)
                    {
                        long ticks = r.ReadInt64();
                        Assert.True(ticks > previous && Math.Abs((new DateTime(ticks) - DateTime.UtcNow).TotalMinutes) < 1);
                        previous = ticks;
                        r.ReadByte();
                        r.ReadBytes(frameBytes);
                    }
                    Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
                }
                Assert.True(new FileInfo(name.Replace('\\', '/') + ".txt").Length > 0);
            }
        }

        [Fact]
        public void AviRunHasItsHeaderAndFrames()
        {
            using (var dir = new Ui.TempFolder())
            {
                int saved = Record(dir, "FormatAVI_Radio", w => { }, true);
                byte[] f = File.ReadAllBytes(Only(dir.Path, "*.avi"));
                Func<int, string> cc = o => Encoding.ASCII.GetString(f, o, 4);
                Func<int, int> i32 = o => BitConverter.ToInt32(f, o);
                Assert.Equal("RIFF", cc(0)); Assert.Equal(f.Length - 8, i32(4)); Assert.Equal("AVI ", cc(8));
                Assert.Equal("hdrl", cc(20)); Assert.Equal("avih", cc(24));
                Assert.Equal(saved, i32(48));                                // total frames
                int strl = 32 + 56;
                Assert.Equal("strh", cc(strl + 12)); Assert.Equal("vids", cc(strl + 20));
                Assert.True(i32(strl + 20 + 24) > 0);                       // rate
                Assert.Equal(saved, i32(strl + 20 + 32));                   // length
                int strf = strl + 20 + 56;
                Assert.Equal("strf", cc(strf));
                int width = i32(strf + 12), height = i32(strf + 16);
                Assert.Equal(8, BitConverter.ToInt16(f, strf + 22));         // Mono8: 8-bit grey DIB
                int movi = strf + 8 + i32(strf + 4);
                Assert.Equal("movi", cc(movi + 8));
                int idx1 = movi + 8 + i32(movi + 4);
                Assert.Equal("idx1", cc(idx1)); Assert.Equal(16 * saved, i32(idx1 + 4));
                for (int k = 0; k < saved; k++)
                {
                    int chunk = movi + 8 + i32(idx1 + 8 + 16 * k + 8);
                    Assert.Equal("00db", cc(chunk)); Assert.Equal(((width + 3) & ~3) * height, i32(chunk + 4));
                }
                Assert.Equal(f.Length, idx1 + 8 + 16 * saved);
            }
        }

        [Fact]
        public void SerRunHasItsHeaderFramesAndTimestamps()
        {
            using (var dir = new Ui.TempFolder())
            {
                string name = null;
                int saved = Record(dir, "SER_Radio", w => name = ((SER)Field(w, "ser")).FileName.Replace('\\', '/'));
                var ser = new SER { FileName = name + ".ser" };
                ser.m_ReadHeader();
                try
                {
                    Assert.Equal(saved, ser.ReadHeader.Count);
                    Assert.Equal(8, ser.ReadHeader.PixelDepth);
                    Assert.True(ser.m_ReadFrameTimestamp(saved - 1) > ser.m_ReadFrameTimestamp(0));
                    Assert.Equal(178 + (long)saved * (ser.ReadHeader.Width * ser.ReadHeader.Height + 8), new FileInfo(name + ".ser").Length);
                }
                finally { ser.m_CloseReadFile(); }
                Assert.True(new FileInfo(name + ".txt").Length > 0);
            }
        }

        [Fact]
        public void TiffRunWritesOnePagePerFrame()
        {
            using (var dir = new Ui.TempFolder())
            {
                string folder = null;
                int saved = Record(dir, "FormatTIFF_Radio", w => folder = ((string)Field(w, "Tiff_Directory")).Replace('\\', '/'));
                string[] files = Directory.GetFiles(folder, "*.TIFF");
                Assert.Equal(saved, files.Length);
                using (Tiff tif = Tiff.Open(files[0], "r"))
                {
                    Assert.Equal(8, tif.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt());
                    Assert.True(tif.ReadScanline(new byte[tif.ScanlineSize()], tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt() - 1));
                }
                Assert.True(new FileInfo(Path.Combine(folder, "Acquisition parameters.txt")).Length > 0);
            }
        }

        [Fact]
        public void AdvRunHoldsItsFrames()
        {
            using (var dir = new Ui.TempFolder())
            {
                int saved = Record(dir, "FormatADV_radio", w => { });
                // The AdvLib stand-in's plain layout (stubs/AdvLib/AdvRecorder.cs).
                using (var r = new BinaryReader(File.OpenRead(Only(dir.Path, "*.adv"))))
                {
                    Assert.Equal("ADV-STANDIN", r.ReadString());
                    r.ReadInt32();
                    for (int i = r.ReadInt32() * 2; i > 0; i--) r.ReadString();
                    int status = r.ReadInt32();
                    for (int i = 0; i < status; i++) r.ReadString();
                    int pixels = r.ReadUInt16() * r.ReadUInt16();
                    r.ReadBytes(2);
                    int frames = 0;
                    for (; r.BaseStream.Position < r.BaseStream.Length; frames++)
                    {
                        int bytes = r.ReadByte();
                        r.ReadBytes(8 + 4 + 4 * status + bytes * pixels);
                    }
                    Assert.Equal(saved, frames);
                }
            }
        }
    }
}
