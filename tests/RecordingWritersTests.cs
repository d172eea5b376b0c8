/*
 * Tests that record a free run from the simulated Mono8 camera in every output format by pressing
 * the main window's controls, then read the written file back. Open writes an ini file that points
 * recording at a temp folder, shows the window and sets its private Licensed field by reflection.
 * Record picks the format, starts, waits until the private ImageSaved count reaches three, runs
 * any extra step, stops, and hands the still-open window to a read-back callback before closing
 * it. Further tests cover pausing, FIFO output, the image limiter and timed capture.
 */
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
        /// <summary>
        /// Reads a private instance field by name. A misspelt name makes GetField return null, and
        /// the call then throws.
        /// </summary>
        static object Field(MainWindow w, string name)
        {
            return typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w);
        }

        /// <summary>
        /// The main window on the simulated camera, recording into the test folder (more ini
        /// lines if given), with Licensed set by the test if asked.
        /// </summary>
        static MainWindow Open(Ui.TempFolder dir, string ini = "", bool licensed = true)
        {
            // The extra ini lines follow the Directory line, so they fall in the
            // GeneralConfiguration section, before the shared sections.
            File.WriteAllText(dir.File("SyreMex.ini"), "[GeneralConfiguration]\nCamera_Supplier=Basler\nDirectory=" + dir.Path + "\n" + ini + SyreMexMainWindowTests.Sections);
            MainWindow w = new MainWindow();
            w.Show();
            // Licensed is set after Show, so the value seen by the tests is the test's own.
            typeof(MainWindow).GetField("Licensed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(w, licensed);
            return w;
        }

        static void Close(MainWindow w)
        {
            SyreMexMainWindowTests.End(w);
        }

        /// <summary>
        /// Records at least three frames in the format of the radio (stream preview off unless
        /// asked), doing what "during" does once they are saved; returns the frames saved.
        /// </summary>
        static int Record(Ui.TempFolder dir, string radio, Action<MainWindow> readBack, string ini = "", Action<MainWindow> during = null, bool preview = false)
        {
            MainWindow w = Open(dir, ini);
            try
            {
                // Preview is set before anything waits on it. With preview on, the first displayed
                // frame must arrive within the PumpUntil limit.
                Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = preview;
                Assert.True(Ui.PumpUntil(() => !preview || Ui.Find<PictureBox>(w, "PictureBox").Image != null), "no frame displayed");
                Ui.Find<RadioButton>(w, radio).Checked = true;
                Ui.Click(w, "FreerunStart_Button");
                // This wait's result is not asserted here; the saved count check after the stop
                // catches a run that saved too few frames.
                Ui.PumpUntil(() => (int)Field(w, "ImageSaved") >= 3);
                if (during != null) during(w);
                Ui.Click(w, "FreerunStop_Button");
                // The count the stop reports: a preview, restarted by the stop, sets ImageSaved back to 0.
                int saved = int.Parse(System.Text.RegularExpressions.Regex.Match(Ui.Find<TextBox>(w, "Seq_Status_TextBox").Text, @"Images acquired : (\d+)").Groups[1].Value);
                // The failure message includes exceptions_log.txt when it exists.
                Assert.True(saved >= 3, "frames saved: " + saved + (File.Exists("exceptions_log.txt") ? File.ReadAllText("exceptions_log.txt") : ""));
                // Read-back runs before Close, while the window's writer fields still hold this
                // run's file names.
                readBack(w);
                return saved;
            }
            finally { Close(w); }
        }

        /// <summary>The frame time stamps of the window's last SER file, read back with SER.</summary>
        static long[] SerStamps(MainWindow w)
        {
            // The stored name has no extension and may use backslashes. They are turned into
            // slashes so the path opens on Unix. The reader is closed even if a read throws.
            var ser = new SER { FileName = ((SER)Field(w, "ser")).FileName.Replace('\\', '/') + ".ser" };
            ser.m_ReadHeader();
            try { return Enumerable.Range(0, ser.ReadHeader.Count).Select(ser.m_ReadFrameTimestamp).ToArray(); }
            finally { ser.m_CloseReadFile(); }
        }

        static string Only(string folder, string pattern)
        {
            // Single throws unless exactly one file matches.
            return Directory.GetFiles(folder, pattern).Single();
        }

        [Fact]
        public void GnkRunHoldsItsFramesAndTimestamps()
        {
            using (var dir = new Ui.TempFolder())
            {
                string name = null;
                // The GNK writer's file name is captured during read-back for the .txt check
                // below.
                int saved = Record(dir, "GNK_radio", w => name = ((gnk)Field(w, "GNK")).FileName);
                using (var r = new BinaryReader(File.OpenRead(Only(dir.Path, "*.gnk"))))
                {
                    // Layout read here: "GNK " tag, frame count, frame size, two ints whose
                    // product is the frame size (one byte per Mono8 pixel), the pixel format
                    // string, then 17 skipped bytes.
                    Assert.Equal("GNK ", Encoding.ASCII.GetString(r.ReadBytes(4)));
                    Assert.Equal(saved, r.ReadInt32());
                    int frameBytes = r.ReadInt32();
                    Assert.Equal(r.ReadInt32() * r.ReadInt32(), frameBytes);
                    Assert.Equal("Mono8", r.ReadString());
                    r.ReadBytes(1 + 4 * 4);
                    long previous = 0;
                    for (int k = 0; k < saved; k++)
                    {
                        // Each frame is 8 bytes of ticks, one byte and the pixels. The ticks must
                        // rise and lie within a minute of the current UTC time.
                        long ticks = r.ReadInt64();
                        Assert.True(ticks > previous && Math.Abs((new DateTime(ticks) - DateTime.UtcNow).TotalMinutes) < 1);
                        previous = ticks;
                        r.ReadByte();
                        r.ReadBytes(frameBytes);
                    }
                    // The file must end right after the last frame.
                    Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
                }
                Assert.True(new FileInfo(name.Replace('\\', '/') + ".txt").Length > 0);
            }
        }

        /// <summary>
        /// With the preview on; each frame is the one saved, read by the frame number the
        /// simulated camera writes in its first 32 pixels (numbers rise, none repeats).
        /// </summary>
        [Fact]
        public void AviRunHasItsHeaderAndFrames()
        {
            using (var dir = new Ui.TempFolder())
            {
                // The preview is on so the test covers recording while frames are also displayed.
                int saved = Record(dir, "FormatAVI_Radio", w => { }, preview: true);
                byte[] f = File.ReadAllBytes(Only(dir.Path, "*.avi"));
                Func<int, string> cc = o => Encoding.ASCII.GetString(f, o, 4);
                Func<int, int> i32 = o => BitConverter.ToInt32(f, o);
                // The RIFF size counts everything after its own 8 bytes.
                Assert.Equal("RIFF", cc(0)); Assert.Equal(f.Length - 8, i32(4)); Assert.Equal("AVI ", cc(8));
                Assert.Equal("hdrl", cc(20)); Assert.Equal("avih", cc(24));
                // The avih data starts at 32, and total frames sits 16 bytes into it.
                Assert.Equal(saved, i32(48));                                // total frames
                // avih holds 56 bytes, so the stream LIST starts at 88. Its strh chunk follows the
                // 12-byte LIST header.
                int strl = 32 + 56;
                Assert.Equal("strh", cc(strl + 12)); Assert.Equal("vids", cc(strl + 20));
                Assert.True(i32(strl + 20 + 24) > 0);                       // rate
                Assert.Equal(saved, i32(strl + 20 + 32));                   // length
                // strh holds 56 bytes after its 8-byte chunk header, which gives the strf chunk's
                // offset.
                int strf = strl + 20 + 56;
                Assert.Equal("strf", cc(strf));
                // Width, height and bit count are read from the bitmap info header inside strf.
                int width = i32(strf + 12), height = i32(strf + 16);
                Assert.Equal(8, BitConverter.ToInt16(f, strf + 22));         // Mono8: 8-bit grey DIB
                // movi follows strf's header and data. idx1 follows the movi LIST's header and
                // data.
                int movi = strf + 8 + i32(strf + 4);
                Assert.Equal("movi", cc(movi + 8));
                int idx1 = movi + 8 + i32(movi + 4);
                // Each index entry is 16 bytes.
                Assert.Equal("idx1", cc(idx1)); Assert.Equal(16 * saved, i32(idx1 + 4));
                long previous = -1;
                for (int k = 0; k < saved; k++)
                {
                    // Entry field 8 is the chunk offset, counted from the "movi" tag.
                    int chunk = movi + 8 + i32(idx1 + 8 + 16 * k + 8);
                    // Rows are padded to 4 bytes, so a 5-pixel-wide frame would use 8 bytes per
                    // row.
                    Assert.Equal("00db", cc(chunk)); Assert.Equal(((width + 3) & ~3) * height, i32(chunk + 4));
                    int top = chunk + 8 + (height - 1) * ((width + 3) & ~3);   // bottom-up rows
                    // Bit i of the frame number is set when pixel i of the top row is brighter
                    // than 127.
                    long number = Enumerable.Range(0, 32).Sum(i => f[top + i] > 127 ? 1L << i : 0);
                    Assert.True(number > previous, "frame " + k + " is number " + number + " after " + previous);
                    previous = number;
                }
                // The file must end with the index.
                Assert.Equal(f.Length, idx1 + 8 + 16 * saved);
            }
        }

        [Fact]
        public void SerRunHasItsHeaderFramesAndTimestamps()
        {
            using (var dir = new Ui.TempFolder())
            {
                string name = null;
                // The name is captured before the window closes and has no extension.
                int saved = Record(dir, "SER_Radio", w => name = ((SER)Field(w, "ser")).FileName.Replace('\\', '/'));
                var ser = new SER { FileName = name + ".ser" };
                ser.m_ReadHeader();
                try
                {
                    Assert.Equal(saved, ser.ReadHeader.Count);
                    Assert.Equal(8, ser.ReadHeader.PixelDepth);
                    Assert.True(ser.m_ReadFrameTimestamp(saved - 1) > ser.m_ReadFrameTimestamp(0));
                    // The size is a 178-byte header plus, per frame, one byte per pixel and an
                    // 8-byte stamp.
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
                // TIFF frames go to the window's Tiff_Directory, one .TIFF file per frame.
                int saved = Record(dir, "FormatTIFF_Radio", w => folder = ((string)Field(w, "Tiff_Directory")).Replace('\\', '/'));
                string[] files = Directory.GetFiles(folder, "*.TIFF");
                Assert.Equal(saved, files.Length);
                using (Tiff tif = Tiff.Open(files[0], "r"))
                {
                    Assert.Equal(8, tif.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt());
                    // Reading the last scanline shows the first page holds its full height.
                    Assert.True(tif.ReadScanline(new byte[tif.ScanlineSize()], tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt() - 1));
                }
                Assert.True(new FileInfo(Path.Combine(folder, "Acquisition parameters.txt")).Length > 0);
            }
        }

        /// <summary>In a time zone east of UTC (Paris), each frame's stamp is the UTC time it was taken.</summary>
        [Fact]
        public void AdvRunHoldsItsFrames()
        {
            // Paris is east of UTC, so a stamp written in local time would fall outside the UTC
            // range checked below.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (var dir = new Ui.TempFolder())
                {
                    // Lower bound for every frame stamp.
                    long from = DateTime.UtcNow.Ticks;
                    int saved = Record(dir, "FormatADV_radio", w => { });
                    // The AdvLib stand-in's plain layout (stubs/AdvLib/AdvRecorder.cs).
                    using (var r = new BinaryReader(File.OpenRead(Only(dir.Path, "*.adv"))))
                    {
                        // Tag, one skipped int, a count of string pairs, a status count and names,
                        // width × height, then 2 skipped bytes.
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
                            // Per frame: bytes per pixel, UTC ticks, then 4 bytes, 4 per status
                            // entry and the pixels.
                            int bytes = r.ReadByte();
                            Assert.InRange(r.ReadInt64(), from, DateTime.UtcNow.Ticks);
                            r.ReadBytes(4 + 4 * status + bytes * pixels);
                        }
                        Assert.Equal(saved, frames);
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    

        [Fact]
        public void StartIsRefusedWhileNotLicensed()
        {
            using (var dir = new Ui.TempFolder())
            {
                // Licensed is false, so the start button must stay disabled.
                MainWindow w = Open(dir, licensed: false);
                try { Assert.False(Ui.Find<Button>(w, "FreerunStart_Button").Enabled); }
                finally { Close(w); }
            }
        }

        [Fact]
        public void PauseStopsWritingAndResumeContinues()
        {
            using (var dir = new Ui.TempFolder())
            {
                long[] stamps = null;
                int saved = Record(dir, "SER_Radio", w => stamps = SerStamps(w), during: w =>
                {
                    Ui.Click(w, "Pause_Button");
                    // Since the condition never holds, this only pumps messages for 200 ms, which
                    // lets a frame already in flight finish.
                    Ui.PumpUntil(() => false, 200);
                    int paused = (int)Field(w, "ImageSaved");
                    // No frame may be saved during 800 ms of pause.
                    Ui.PumpUntil(() => false, 800);
                    Assert.Equal(paused, (int)Field(w, "ImageSaved"));
                    // The second click resumes, and three more frames must follow.
                    Ui.Click(w, "Pause_Button");
                    Assert.True(Ui.PumpUntil(() => (int)Field(w, "ImageSaved") >= paused + 3), "no frame saved after resume");
                });
                Assert.Equal(saved, stamps.Length);
                // A gap over 0.8 s between two stamps shows the pause in the file.
                Assert.True(Enumerable.Range(1, saved - 1).Max(k => stamps[k] - stamps[k - 1]) > 8 * TimeSpan.TicksPerSecond / 10);
            }
        }

        [Fact]
        public void FifoRunRecordsEveryFrameItSaved()
        {
            using (var dir = new Ui.TempFolder())
            {
                long[] stamps = null;
                string log = null;
                // OutputFIFO=On switches writing to FIFO mode, which the .txt log must name.
                int saved = Record(dir, "SER_Radio", w => { stamps = SerStamps(w); log = File.ReadAllText(((SER)Field(w, "ser")).FileName.Replace('\\', '/') + ".txt"); }, ini: "OutputFIFO=On\n");
                Assert.Contains("FIFO writing mode", log);
                Assert.Equal(saved, stamps.Length);
                // Every stamp must be later than the one before it, so no frame is out of order or
                // repeated.
                Assert.True(Enumerable.Range(1, saved - 1).All(k => stamps[k] > stamps[k - 1]));
            }
        }

        [Fact]
        public void LimiterStopsTheRunAfterItsNumberOfImages()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Open(dir);
                try
                {
                    Ui.Find<RadioButton>(w, "SER_Radio").Checked = true;
                    Ui.Click(w, "FreerunLimit_Checkbox");
                    Ui.Find<TextBox>(w, "FreerunLimit_textbox").Text = "6";
                    // List index 1 is the mode under which the typed number of images ends the
                    // run.
                    Ui.Find<ListBox>(w, "FreeRunLimiterMode_Listbox").SelectedIndex = 1;
                    Ui.Click(w, "FreerunStart_Button");
                    // The run has to stop by itself, with no stop click.
                    Assert.True(Ui.PumpUntil(() => !(bool)Field(w, "FreerunInProgress")), "the run did not stop");
                    // The limiter stops one image early; the frame then in flight is still saved.
                    Assert.InRange(SerStamps(w).Length, 5, 6);
                    // The flat preset's number, typed once the preset is on, limits a flat run.
                    Ui.Click(w, "SEROptionsIsFlat_Checkbox");
                    Ui.Find<TextBox>(w, "FreerunLimit_textbox").Text = "4";
                    // The mode is chosen again for the flat run.
                    Ui.Find<ListBox>(w, "FreeRunLimiterMode_Listbox").SelectedIndex = 1;
                    Ui.Click(w, "FreerunStart_Button");
                    Assert.True(Ui.PumpUntil(() => !(bool)Field(w, "FreerunInProgress")), "the flat run did not stop");
                    Assert.InRange(SerStamps(w).Length, 3, 4);
                }
                finally { Close(w); }
            }
        }

        /// <summary>
        /// Sets the box's text, then raises its lost-focus event by reflection, so the window takes
        /// the value as it would when a user leaves the box.
        /// </summary>
        static void Enter(MainWindow w, string box, int value)
        {
            TextBox t = Ui.Find<TextBox>(w, box);
            t.Text = value.ToString();
            typeof(Control).GetMethod("OnLostFocus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(t, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void TimedCaptureStartsAndStopsAtTheTimesEntered()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Open(dir);
                try
                {
                    Ui.Find<RadioButton>(w, "SER_Radio").Checked = true;
                    // The start time is 3 s ahead so the entries are in before it passes.
                    DateTime start = DateTime.Now.AddSeconds(3);
                    // Drops the fraction of a second, for example 14:05:07.740 becomes
                    // 14:05:07.000, because only whole seconds are entered.
                    start = start.AddTicks(-(start.Ticks % TimeSpan.TicksPerSecond));
                    Enter(w, "Timed_Hour_Inputbox", start.Hour);
                    Enter(w, "Timed_Minutes_InputBox", start.Minute);
                    Enter(w, "timed_seconds_inputbox", start.Second);
                    // A two-second capture, run once.
                    Enter(w, "Timed_duration_Inputbox", 2);
                    Enter(w, "Timed_Repeat_Inputbox", 1);
                    // Backspace passes the boxes' digit filters.
                    foreach (string box in new[] { "Timed_Hour_Inputbox", "Timed_Minutes_InputBox", "timed_seconds_inputbox", "Timed_duration_Inputbox", "Timed_Pause_Inputbox", "Timed_Repeat_Inputbox" })
                    {
                        var backspace = new KeyPressEventArgs('\b');
                        // The handler runs as for a typed key, and a box that rejected backspace
                        // would set Handled.
                        typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Ui.Find<TextBox>(w, box), new object[] { backspace });
                        Assert.False(backspace.Handled, box);
                    }
                    Ui.Click(w, "Timed_Start_Button");
                    // RunInProgress clears once the timed run ends.
                    Assert.True(Ui.PumpUntil(() => !(bool)Field(w, "RunInProgress")), "the timed run did not end");
                    long[] stamps = SerStamps(w);
                    // Every frame counted as saved must be in the SER.
                    Assert.Equal((int)Field(w, "ImageSaved"), stamps.Length);
                    // Frame stamps are UTC; the loop polls every 200 ms, and a loaded machine hands
                    // on the last frames later.
                    long from = start.ToUniversalTime().Ticks;
                    // At least four frames, the first no earlier than 0.2 s before the start, the
                    // last before start + 3 s. The message shows the times when the check fails.
                    Assert.True(stamps.Length > 3 && stamps[0] > from - TimeSpan.TicksPerSecond / 5 && stamps[stamps.Length - 1] < from + 3 * TimeSpan.TicksPerSecond,
                        stamps.Length + " frames, " + new DateTime(stamps[0]).ToString("HH:mm:ss.fff") + " - " + new DateTime(stamps[stamps.Length - 1]).ToString("HH:mm:ss.fff") + " for " + start.ToUniversalTime().ToString("HH:mm:ss"));
                    // Once over, the run stops the camera and gives the acquisition controls back.
                    Assert.False((bool)Field(w, "IsGrabActive"));
                    Assert.True(Ui.PumpUntil(() => Ui.Find<RadioButton>(w, "Millisecond_Radio").Enabled), "acquisition controls still disabled");
                }
                finally { Close(w); }
            }
        }
    }
}
