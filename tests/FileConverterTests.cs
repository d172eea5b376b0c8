/*
 * Writes small SER films with the converter's own SER class, passes them through the
 * File_converter form by filling its named text boxes and clicking its buttons, then reads the
 * outputs back to check them. The outputs are TIFFs read with LibTiff, FITS files whose headers
 * and data are parsed here, and a time-corrected SER compared byte by byte. Pixel values come from
 * Pixel and frame times from Times, and the logs are built with known trigger or pulse times, so
 * every expected value can be worked out in advance. One test runs the program's entry point and
 * checks which window it opens, depending on whether a licence file is present in the temporary
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;
using File_converter;
using Xunit;

namespace Tests
{
    public class FileConverterTests
    {
        /// <summary>
        /// Every film is 3 x 2 pixels, so one frame is 6 bytes at 8 bits and 12 bytes at 16 bits.
        /// </summary>
        const int W = 3, H = 2;
        /// <summary>
        /// Log lines and the expected DATE-OBS values are formatted with the invariant culture, so
        /// they are the same on every machine.
        /// </summary>
        static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;
        /// <summary>
        /// Every film, trigger and pulse time is an offset from this instant.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2026, 12, 14, 21, 0, 0);

        /// <summary>
        /// Gives each depth, frame and pixel its own level, so a swapped or misplaced byte shows
        /// up. At 8 bits, frame 1 pixel 5 is 10+40+45 = 95. At 16 bits, frame 2 pixel 5 is
        /// 40000+2000+1500+1 = 43501, which is above 32767, so the high byte and the signed FITS
        /// storage are both exercised. At 8 bits the (byte) cast wraps levels past frame 5, but
        /// only the 64001-frame test goes that far, and it checks time stamps only.
        /// </summary>
        static int Pixel(int depth, int frame, int i)
        {
            return depth == 8 ? 10 + 40 * frame + 9 * i : 40000 + 1000 * frame + 300 * i + 1;
        }

        /// <summary>A SER (path + ".ser") of one frame per tick, written by the converter's own SER writer.</summary>
        static string MakeSer(string path, int depth, params DateTime[] times)
        {
            // Passes utc = false, so the film is stamped in local time.
            return MakeSer(path, depth, false, times);
        }

        /// <summary>
        /// The returned name expects the writer to add ".ser" to ResyncFileName; the tests then
        /// open that path.
        /// </summary>
        static string MakeSer(string path, int depth, bool utc, DateTime[] times)
        {
            var ser = new SER { Resync = true, ResyncFileName = path, IsUTC = utc };
            // The pixel format string is "Mono8" or "Mono16", built from the depth.
            ser.m_SetParameters(W, H, "Mono" + depth, "");
            for (int k = 0; k < times.Length; k++)
            {
                // At 16 bits each pixel is stored little-endian: the low byte first, then the high
                // byte.
                var frame = new byte[W * H * (depth > 8 ? 2 : 1)];
                for (int i = 0; i < W * H; i++)
                    if (depth > 8) { frame[2 * i] = (byte)Pixel(depth, k, i); frame[2 * i + 1] = (byte)(Pixel(depth, k, i) >> 8); }
                    else frame[i] = (byte)Pixel(depth, k, i);
                // The frame's time goes in as its tick count written as a string. The tests later
                // read these ticks back through m_ReadFrameTimestamp or from the trailer bytes.
                ser.m_WriteFrame(frame, 0, "", "", "", "", "", "", "", times[k].Ticks.ToString(), "", "", "");
            }
            // The file is closed before the name is returned, so the form and the readers can open
            // it.
            ser.m_CloseWriteFile();
            return path + ".ser";
        }

        /// <summary>
        /// Returns count instants stepMs apart. For example, Times(T0, 3, 100) gives T0, T0 + 100
        /// ms and T0 + 200 ms.
        /// </summary>
        static DateTime[] Times(DateTime start, int count, int stepMs)
        {
            return Enumerable.Range(0, count).Select(k => start.AddMilliseconds(k * stepMs)).ToArray();
        }

        /// <summary>A TimeBox GPS log at 10 frame/sec: 8 header lines, then one line per trigger with a 5 ms delay.</summary>
        static string TimeBoxLog(string path, string title, DateTime[] triggers)
        {
            // The header uses fixed columns: the title is padded to 27 characters and followed by
            // the date as dd/MM/yy, and the frame rate starts at column 52 after a 51-character
            // label.
            var lines = new List<string> { title.PadRight(27) + T0.ToString("dd/MM/yy", Inv), "Time base frequency".PadRight(51) + "10 frame/sec." };
            for (int i = 3; i <= 8; i++) lines.Add("header line " + i);
            // Each trigger line holds the index twice, the time and the 5 ms delay, for example
            // "0,0,21:00:00.000,0.005".
            for (int k = 0; k < triggers.Length; k++) lines.Add(k + "," + k + "," + triggers[k].ToString("HH:mm:ss.fff", Inv) + ",0.005");
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Returns the label text after the click; the tests check the "(n)" code it starts with.
        /// </summary>
        static string Synchronise(convertion_fichiers form, string log, string ser)
        {
            Ui.Find<TextBox>(form, "SynchLog_TextBox").Text = log;
            Ui.Find<TextBox>(form, "SynchSer_TextBox").Text = ser;
            Ui.Click(form, "Synch_Button");
            return Ui.Find<Label>(form, "Synch_Label").Text;
        }

        /// <summary>
        /// The first run points at a folder that does not exist; the second run must still be able
        /// to open the same SER file and write both frames.
        /// </summary>
        [Theory]
        [InlineData(8)]
        [InlineData(16)]
        public void SerToTiffWritesEachFrameWithTheSerPixels(int depth)
        {
            using (var dir = new Ui.TempFolder())
            using (var form = new convertion_fichiers())
            {
                Ui.Find<TextBox>(form, "TiffSer_TextBox").Text = MakeSer(dir.File("film"), depth, Times(T0, 2, 1000));
                // A run into a missing folder fails and leaves the SER file free for the next one.
                Ui.Find<TextBox>(form, "TiffFolder_TextBox").Text = dir.File("missing");
                Ui.Click(form, "Tiff_Button");
                Assert.DoesNotContain("written", Ui.Find<Label>(form, "Tiff_Label").Text);
                Ui.Find<TextBox>(form, "TiffFolder_TextBox").Text = dir.Path;
                Ui.Click(form, "Tiff_Button");
                // The progress bar ends at the number of frames written, which is two here.
                Assert.Equal(2, Ui.Find<ProgressBar>(form, "Tiff_ProgressBar").Value);
                for (int k = 0; k < 2; k++)
                    using (Tiff tif = Tiff.Open(dir.File("film_0000" + k + ".tif"), "r"))
                    {
                        Assert.Equal(depth, tif.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt());
                        var row = new byte[tif.ScanlineSize()];
                        for (int y = 0; y < H; y++)
                        {
                            tif.ReadScanline(row, y);
                            for (int x = 0; x < W; x++)
                                Assert.Equal(Pixel(depth, k, y * W + x), depth == 8 ? row[x] : row[2 * x] | row[2 * x + 1] << 8);
                        }
                    }
            }
        }

        /// <summary>The SER writer keeps every frame and its time stamp past its first 64000.</summary>
        [Fact]
        public void SerKeepsTheTimeStampsOfFramesPast64000()
        {
            // The film has 64001 frames 10 ms apart, so frame 64000 falls 640000 ms, or 640 s,
            // after T0.
            using (var dir = new Ui.TempFolder())
            {
                var ser = new SER { FileName = MakeSer(dir.File("long"), 8, Times(T0, 64001, 10)) };
                ser.m_ReadHeader();
                // The header must count every frame, one more than 64000.
                Assert.Equal(64001, ser.ReadHeader.Count);
                Assert.Equal(T0.AddSeconds(640).Ticks, ser.m_ReadFrameTimestamp(64000));
                ser.m_CloseReadFile();
            }
        }

        /// <summary>
        /// Each frame is stamped 12 ms after its trigger, so a DATE-OBS equal to the trigger shows
        /// that the log's time was used. The "Camera Model" line of film.txt should come out as
        /// INSTRUME.
        /// </summary>
        [Fact]
        public void SynchronisationWritesOneFitsPerFrameStampedWithItsTrigger()
        {
            using (var dir = new Ui.TempFolder())
            using (var form = new convertion_fichiers())
            {
                DateTime[] triggers = Times(T0, 3, 100);
                string ser = MakeSer(dir.File("film"), 16, Times(T0.AddMilliseconds(12), 3, 100));
                File.WriteAllText(dir.File("film.txt"), "Camera Model : TestCam\n");
                // A log ending in a blank line.
                File.AppendAllText(TimeBoxLog(dir.File("log.txt"), "TimeBox GPS Log v1.0", triggers), Environment.NewLine);
                // The test expects the label code "(10)" when the FITS files were written.
                Assert.StartsWith("(10)", Synchronise(form, dir.File("log.txt"), ser));
                Assert.True(File.Exists(ser + "_TimeBoxSynch.txt"));
                for (int k = 0; k < 3; k++)
                {
                    byte[] fits = File.ReadAllBytes(dir.File("film_Resynced/film_image_0000" + k + ".fits"));
                    // FITS files are made of whole 2880-byte blocks.
                    Assert.Equal(0, fits.Length % 2880);
                    string text = Encoding.ASCII.GetString(fits);
                    // Header cards are 80 characters each, up to the END card. The key is the
                    // first 8 characters, and the value is what follows column 10, with any
                    // comment after '/' and the quotes removed.
                    var cards = Enumerable.Range(0, text.IndexOf("END     ") / 80).Select(i => text.Substring(80 * i, 80))
                        .ToDictionary(c => c.Substring(0, 8).Trim(), c => c.Substring(10).Split('/')[0].Trim().Trim('\'').Trim());
                    Assert.Equal("T", cards["SIMPLE"]);
                    Assert.Equal("16", cards["BITPIX"]);
                    Assert.Equal(W + "," + H, cards["NAXIS1"] + "," + cards["NAXIS2"]);
                    Assert.Equal("32767", cards["BZERO"]);
                    Assert.Equal(triggers[k].ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff", Inv), cards["DATE-OBS"]);
                    Assert.Equal("TestCam", cards["INSTRUME"]);
                    // The data starts at the block after the one holding END. If END is in the
                    // first 2880 bytes, the data starts at byte 2880.
                    int data = (text.IndexOf("END     ") / 2880 + 1) * 2880;
                    for (int i = 0; i < W * H; i++)
                        Assert.Equal(Pixel(16, k, i) >> 1, (short)(fits[data + 2 * i] << 8 | fits[data + 2 * i + 1]) + 32767);
                }
            }
        }

        /// <summary>
        /// In each of the four cases the film_Resynced folder must not be created, and the log must
        /// be closed afterwards.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void SynchronisationTellsWhyItWroteNothing(int code)
        {
            using (var dir = new Ui.TempFolder())
            using (var form = new convertion_fichiers())
            {
                string ser = MakeSer(dir.File("film"), 8, Times(T0, 3, 100));
                // 0: no log file; 1: not a TimeBox log; 2: a single trigger; 3: triggers an hour away from the frames.
                DateTime[] triggers = Times(code == 3 ? T0.AddHours(1) : T0, code == 2 ? 1 : 3, 100);
                string log = TimeBoxLog(dir.File("log.txt"), code == 1 ? "GPS Log v1.0" : "TimeBox GPS Log v1.0", triggers);
                Assert.StartsWith("(" + code + ")", Synchronise(form, code == 0 ? dir.File("none.txt") : log, ser));
                Assert.False(Directory.Exists(dir.File("film_Resynced")));
                // The log is closed again, so another job can open it.
                File.Open(log, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            }
        }

        /// <summary>
        /// At Paris time, the frames of a local-time or a UTC SER (as SyreMex records with IsUTC=On)
        /// are stamped with their UTC time corrected against the log's GPS pulses.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PpsResyncStampsEachFrameWithItsGpsCorrectedTime(bool utc)
        {
            // TZ is saved, then set, and the time zone cache is cleared so TimeZoneInfo.Local
            // reads it again; the finally restores both.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (var dir = new Ui.TempFolder())
                using (var form = new convertion_fichiers())
                {
                    // One pulse a second; the PC clock, logged in local time, runs 0.3 s (plus 1 ms more each pulse) ahead of GPS.
                    var gps = Enumerable.Range(-1, 5).Select(s => T0.AddSeconds(s)).ToArray();
                    // In ticks, the PC clock is ahead by 3000000 (0.3 s) plus 10000 (1 ms) per
                    // pulse. Pulse 2, at GPS T0 + 1 s, is logged at T0 + 1.302 s.
                    var pc = gps.Select((g, k) => g.Ticks + 3000000 + 10000 * k).ToArray();
                    // This is Paris's offset at T0; in December that is UTC+1.
                    long local = TimeZoneInfo.Local.GetUtcOffset(T0).Ticks;
                    var lines = new List<string> { "MeldeVo PPS log file", "h2", "h3", "h4", "h5" };
                    // Each line holds "PPS" padded to 29 characters, the PC ticks plus the local
                    // offset as 18 digits, and the GPS date and time.
                    lines.AddRange(gps.Select((g, k) => "PPS".PadRight(29) + (pc[k] + local).ToString("D18") + " " + g.ToString("dd/MM/yyyy HH:mm:ss", Inv)));
                    File.WriteAllLines(dir.File("pps.txt"), lines);
                    DateTime[] frames = Times(T0.AddMilliseconds(250), 3, 500);
                    // A local-time film stores its frame times shifted by the local offset; a UTC
                    // film stores them as they are.
                    string ser = MakeSer(dir.File("film"), 8, utc, utc ? frames : frames.Select(f => f.AddTicks(local)).ToArray());

                    // Tried first as a TimeBox log, which it is not.
                    Assert.StartsWith("(1)", Synchronise(form, dir.File("pps.txt"), ser));
                    Ui.Find<TextBox>(form, "PpsSer_TextBox").Text = ser;
                    Ui.Find<TextBox>(form, "PpsLog_TextBox").Text = dir.File("pps.txt");
                    Ui.Click(form, "Pps_Button");

                    byte[] input = File.ReadAllBytes(ser), output = File.ReadAllBytes(dir.File("film_Time_Corrected.ser"));
                    int frameBytes = W * H * frames.Length;
                    // Both files have a 178-byte header. The 3 frames of 6 bytes (18 bytes) must
                    // be identical; only the time stamps may change.
                    Assert.Equal(input.Skip(178).Take(frameBytes), output.Skip(178).Take(frameBytes));
                    for (int i = 0; i < frames.Length; i++)
                    {
                        // Corrected with the first pulse not before the frame.
                        int k = Array.FindIndex(pc, t => t >= frames[i].Ticks);
                        // The corrected stamps are the 8-byte values after the frames, and they
                        // are in UTC whichever kind of film went in.
                        Assert.Equal(frames[i].Ticks - (pc[k] - gps[k].Ticks), BitConverter.ToInt64(output, 178 + frameBytes + 8 * i));
                    }
                    if (utc)
                    {
                        var resynced = new SER { FileName = dir.File("film_Time_Corrected.ser") };
                        resynced.m_ReadHeader();
                        resynced.m_CloseReadFile();
                        // In a UTC film, the header's UTC start time must match the first
                        // corrected stamp.
                        Assert.Equal(BitConverter.ToInt64(output, 178 + frameBytes), resynced.ReadHeader.STimeUTC);
                    }

                    // An output that cannot be created is reported, not counted as written.
                    File.Delete(dir.File("film_Time_Corrected.ser"));
                    // A folder at the output path makes it impossible to create the file.
                    Directory.CreateDirectory(dir.File("film_Time_Corrected.ser"));
                    Ui.Click(form, "Pps_Button");
                    Assert.DoesNotContain("written", Ui.Find<Label>(form, "Pps_Label").Text);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>
        /// Invoke returns only once the entry point does. Meanwhile the timer records and closes
        /// each form opened after the test started.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OpensOnlyWhereTheLicenceFileIs(bool licensed)
        {
            using (var dir = new Ui.TempFolder())
            {
                if (licensed) File.WriteAllText(dir.File("MeldeVo.ini"), "");
                var shown = new List<string>();
                // Forms already open are left out, so only the forms the program opens are
                // recorded.
                var before = Application.OpenForms.Cast<Form>().ToArray();
                using (var timer = new Timer { Interval = 300 })
                {
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().Except(before).ToArray())
                        {
                            // Mono's message box keeps its text in msgbox_text.
                            var text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                            // For a message box the recorded text is its message; for any other
                            // form it is the type name.
                            shown.Add(text != null ? (string)text.GetValue(f) : f.GetType().Name);
                            f.Close();
                        }
                    };
                    timer.Start();
                    typeof(SER).Assembly.EntryPoint.Invoke(null, null);
                }
                // Exactly one form must have appeared: the converter window with a licence, or the
                // missing-licence message without one.
                Assert.Equal(licensed ? "convertion_fichiers" : "Fichier de licence absent", shown.Single());
            }
        }
    }
}
