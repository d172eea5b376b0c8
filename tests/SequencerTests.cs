using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HarmonyLib;
using SyreMex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SyreMex's filter sequencer, the seeing monitor's auto start and the per-frame tools,
    /// through the main window's handlers, with the simulated Basler camera, ASCOM wheel and SSM.
    /// </summary>
    public class SequencerTests
    {
        /// <summary>
        /// Instance plus NonPublic, because every member read or invoked here is a private instance
        /// member of MainWindow.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// GetField returns null for a misspelt name, so the GetValue call then throws
        /// NullReferenceException and the test fails at once.
        /// </summary>
        static T Field<T>(MainWindow w, string name) { return (T)typeof(MainWindow).GetField(name, Any).GetValue(w); }
        static void SetField(MainWindow w, string name, object value) { typeof(MainWindow).GetField(name, Any).SetValue(w, value); }
        /// <summary>
        /// Invokes a private event handler with the (sender, EventArgs) pair it is wired with,
        /// passing null as the sender.
        /// </summary>
        static void Call(MainWindow w, string name) { typeof(MainWindow).GetMethod(name, Any).Invoke(w, new object[] { null, EventArgs.Empty }); }

        /// <summary>
        /// Waits through Ui.PumpUntil for at most ms milliseconds, 15 s by default; callers assert
        /// the result when the condition must be reached in time.
        /// </summary>
        static bool PumpUntil(Func<bool> done, int ms = 15000) { return Ui.PumpUntil(done, ms); }

        /// <summary>
        /// Because the condition never holds, this always waits the full ms and lets the window run
        /// for that long.
        /// </summary>
        static void Pump(int ms) { PumpUntil(() => false, ms); }

        /// <summary>Main window in a folder of its own; the licence is given by the test's own call.</summary>
        static MainWindow Start(Ui.TempFolder dir, string supplier, string ini = "")
        {
            // Written before the window is created, so the window built next finds it. Any extra
            // lines from a test land in GeneralConfiguration unless they open a section of their
            // own, as the seeing test's lines do.
            File.WriteAllText(dir.File("SyreMex.ini"), "[GeneralConfiguration]\nCamera_Supplier=" + supplier + "\nDirectory=" + dir.File("data") + "\n" + ini + SyreMexMainWindowTests.Sections);
            // Five filters, so filter index 0 is L, 1 is R, 2 is G, 3 is B and 4 is Ha; the tests'
            // filter indexes and wheel positions follow this order.
            File.WriteAllText(dir.File("FilterList.txt"), "L\nR\nG\nB\nHa\n");
            MainWindow w = new MainWindow();
            w.Show();
            SetField(w, "Licensed", true);
            return w;
        }

        static void Preview(MainWindow w)
        {
            Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = true;
            // Blocks until the first frame reaches the image field, so later steps act on a
            // streaming camera.
            Assert.True(PumpUntil(() => Field<ImageCam>(w, "image") != null), "no frame");
        }

        static void End(MainWindow w)
        {
            SyreMexMainWindowTests.End(w);
        }

        /// <summary>
        /// The sequencer's progress messages are read from this box; the tests search it for line
        /// entries and end messages.
        /// </summary>
        static string Status(MainWindow w) { return Ui.Find<TextBox>(w, "Seq_Status_TextBox").Text; }

        /// <summary>
        /// Fills sequence line n: ticks it, picks the filter by index (1 is R, 3 is B), enters the
        /// exposure, gain and Clock texts, and sets gamma 1, black 0 and the first binning entry.
        /// Controls are found by the suffix n, so n must be a line that exists on the form.
        /// </summary>
        static void Line(MainWindow w, int n, int filter, string exp, string gain, string clock)
        {
            Ui.Find<CheckBox>(w, "Activate_checkBox" + n).Checked = true;
            Ui.Find<ComboBox>(w, "Filter_comboBox" + n).SelectedIndex = filter;
            Ui.Find<TextBox>(w, "Exp_textBox" + n).Text = exp;
            Ui.Find<TextBox>(w, "Gain_textBox" + n).Text = gain;
            Ui.Find<TextBox>(w, "Gamma_textBox" + n).Text = "1";
            Ui.Find<TextBox>(w, "Black_textBox" + n).Text = "0";
            Ui.Find<TextBox>(w, "Clock_textBox" + n).Text = clock;
            Ui.Find<ComboBox>(w, "Bin_comboBox" + n).SelectedIndex = 0;
        }

        [Fact]
        public void SequenceSavedToASeqFileLoadsBackIntoTheLines()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "ZWO");
                try
                {
                    Line(w, 1, 1, "5", "0", "2");
                    Line(w, 3, 3, "12,5", "3", "4");
                    Ui.Find<TextBox>(w, "Sequence_Repetition_Textbox").Text = "2";
                    Ui.Find<TextBox>(w, "Sequence_DelayBetweenFilters_Textbox").Text = "1";
                    Ui.Find<TextBox>(w, "Sequence_DelayBetweenSequence_Textbox").Text = "30";
                    string file = dir.File("two.seq");
                    Ui.Click(w, "SequenceSave_Button");
                    Ui.AnswerFileDialog(file);
                    // Waits for the file to exist at its full 152 bytes, because the write can
                    // finish after the dialog is answered.
                    Assert.True(PumpUntil(() => File.Exists(file) && new FileInfo(file).Length == 152), "not saved");

                    // Three values are changed after saving, so the load has to put each of them
                    // back.
                    Ui.Find<CheckBox>(w, "Activate_checkBox3").Checked = false;
                    Ui.Find<TextBox>(w, "Exp_textBox1").Text = "99";
                    Ui.Find<TextBox>(w, "Sequence_Repetition_Textbox").Text = "";
                    Ui.Click(w, "SequenceLoad_Button");
                    Ui.AnswerFileDialog(file);
                    Assert.True(PumpUntil(() => Ui.Find<CheckBox>(w, "Activate_checkBox3").Checked), "not loaded");

                    // Exposures come back with two decimals, and the comma-typed 12,5 comes back
                    // as "12.50".
                    Assert.Equal("5.00", Ui.Find<TextBox>(w, "Exp_textBox1").Text);
                    Assert.Equal(1, Ui.Find<ComboBox>(w, "Filter_comboBox1").SelectedIndex);
                    // A line that was unticked when saved stays unticked after loading.
                    Assert.False(Ui.Find<CheckBox>(w, "Activate_checkBox2").Checked);
                    Assert.Equal("12.50", Ui.Find<TextBox>(w, "Exp_textBox3").Text);
                    Assert.Equal(3, Ui.Find<ComboBox>(w, "Filter_comboBox3").SelectedIndex);
                    Assert.Equal("3", Ui.Find<TextBox>(w, "Gain_textBox3").Text);
                    Assert.Equal("4", Ui.Find<TextBox>(w, "Clock_textBox3").Text);
                    Assert.Equal("2", Ui.Find<TextBox>(w, "Sequence_Repetition_Textbox").Text);
                    Assert.Equal("30", Ui.Find<TextBox>(w, "Sequence_DelayBetweenSequence_Textbox").Text);
                }
                finally
                {
                    w.Close();
                }
            }
        }

        /// <summary>
        /// Two lines: each turns the wheel to its filter, then records with its exposure and
        /// binning (2, then 1 on the full sensor); the recordings come in line order, each with
        /// the filter the wheel stood on.
        /// </summary>
        [Fact]
        public void SequenceTurnsTheWheelThenRecordsEachLineInTurn()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                // Taken before the try block, so the finally block can always move the wheel back
                // to 0.
                AscomFilterWheel wheel = Field<AscomFilterWheel>(w, "Ascom_Filterwheel");
                try
                {
                    SyreMexMainWindowTests.MenuClick(w, "chooseFilterwheelToolStripMenuItem");
                    SyreMexMainWindowTests.MenuClick(w, "connectFilterwheelToolStripMenuItem");
                    Assert.True(Field<bool>(w, "Ascom_FW_Connected"));
                    Ui.Find<RadioButton>(w, "FormatTIFF_Radio").Checked = true;
                    Preview(w);
                    Line(w, 1, 1, "5", "0", "1");
                    Line(w, 2, 3, "12.5", "3", "1");
                    Ui.Find<ComboBox>(w, "Bin_comboBox1").SelectedIndex = 1;
                    // A second between the lines (each run's folder is named to the second).
                    Ui.Find<TextBox>(w, "Sequence_DelayBetweenFilters_Textbox").Text = "1";

                    Ui.Click(w, "Sequence_Start_Button");
                    // The whole run may take up to 20 s; the status text is the failure message.
                    Assert.True(PumpUntil(() => Status(w).Contains("End of sequence"), 20000), Status(w));
                    // The start button is enabled again once the run has ended.
                    Assert.True(Ui.Find<Button>(w, "Sequence_Start_Button").Enabled);

                    string status = Status(w);
                    Assert.True(status.IndexOf("Line 1 : R, 5.00 ms") < status.IndexOf("Line 2 : B, 12.50 ms"), status);
                    string[] runs = Directory.GetDirectories(dir.File("data")).OrderBy(d => d).ToArray();
                    Assert.Equal(2, runs.Length);
                    // The parameters file can appear after the end message, so the test waits for
                    // it instead of reading it at once.
                    Assert.True(PumpUntil(() => runs.All(r => File.Exists(Path.Combine(r, "Acquisition parameters.txt")))));
                    Assert.Contains("Active filter : R", File.ReadAllText(Path.Combine(runs[0], "Acquisition parameters.txt")));
                    Assert.Contains("Active filter : B", File.ReadAllText(Path.Combine(runs[1], "Acquisition parameters.txt")));
                    Assert.Equal(new[] { 480, 960 }, runs.Select(r =>
                    {
                        using (var tiff = BitMiracle.LibTiff.Classic.Tiff.Open(Directory.GetFiles(r, "*.TIFF").First(), "r"))
                            return tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.IMAGELENGTH)[0].ToInt();
                    }));
                    Assert.Equal(3, wheel.GetPresentPosition());
                    Assert.Equal(12500, Field<GenCamera>(w, "Cameras").a_CameraParameters.ExposureTimeAbs, 0);
                }
                finally
                {
                    // Parks the wheel at 0 so the next test that uses it starts from the same
                    // position.
                    wheel.MoveToPosition(0);
                    End(w);
                }
            }
        }

        /// <summary>
        /// Auto mode starts a run on the first seeing value at or below the threshold, not on the
        /// ones above; the run ends at its time limit and bad seeing starts no other.
        /// </summary>
        [Fact]
        public void AutoStartRecordsWhenTheSeeingFallsToTheThreshold()
        {
            // Period is static and shared by every SeeingMonitor, so its old value is kept here
            // and restored in finally.
            int period = SSM.SeeingMonitor.Period;
            SSM.SeeingMonitor.Period = 300;
            using (var dir = new Ui.TempFolder())
            {
                // Threshold 2: a reading at or below 2 starts a run.
                MainWindow w = Start(dir, "Basler", "[SSMConfiguration]\nThreshold=2\nHDD=0\n");
                MonitorWindow monitor = null;
                try
                {
                    Ui.Find<RadioButton>(w, "FormatTIFF_Radio").Checked = true;
                    // A limit of 1 with the first limiter mode is the mode that ends with "End of
                    // freerun by time", which keeps the run short.
                    Ui.Find<TextBox>(w, "FreerunLimit_textbox").Text = "1";
                    Ui.Find<ListBox>(w, "FreeRunLimiterMode_Listbox").SelectedIndex = 0;
                    Preview(w);
                    SyreMexMainWindowTests.MenuClick(w, "SSMToolStripMenuItem");
                    monitor = Field<MonitorWindow>(w, "SSMWindow");
                    // Auto start is armed before the monitor connects, so the very first readings
                    // are already judged.
                    Ui.Click(w, "AutoStart_button");
                    // 3.5 and 3.2 are above the threshold and start nothing, and 1.5 starts the
                    // run; the thirty readings of 3.9 after it keep the seeing bad.
                    SSM.SeeingMonitor.Queue(3.5, 3.2, 1.5);
                    SSM.SeeingMonitor.Queue(Enumerable.Repeat(3.9, 30).ToArray());
                    Ui.Click(monitor, "Connect_Button");

                    Assert.True(PumpUntil(() => Field<bool>(w, "SavingInProgress")), Status(w));
                    // The label shows the reading that started the run, with two decimals.
                    Assert.Equal("SSM  1.50", Ui.Find<Label>(w, "SSM_Label").Text);
                    Assert.True(PumpUntil(() => Status(w).Contains("End of freerun by time")), Status(w));
                    // A further 1.5 s of bad readings after the end, to show that none of them
                    // starts a second run.
                    Pump(1500);
                    Assert.Single(Directory.GetDirectories(dir.File("data")));
                    Assert.False(Field<bool>(w, "SavingInProgress"));
                }
                finally
                {
                    if (monitor != null) monitor.Close();
                    // Values left in the stand-in's queue would go to the next test: read them out.
                    SSM.SeeingMonitor.Period = 1;
                    var drain = new SSM.SeeingMonitor();
                    drain.Open("drain");
                    for (int i = 0; i < 40; i++) drain.ReadSeeing();
                    drain.Close();
                    SSM.SeeingMonitor.Period = period;
                    End(w);
                }
            }
        }

        /// <summary>
        /// FireBall mode, map full screen (at the screen's corner) and saving on, every frame
        /// displayed: quiet frames are not saved, the frame with a bright transient (a meteor in
        /// the simulated sky) is, and its display logs no error.
        /// </summary>
        [Fact]
        public void FireBallSavesTheFrameWithATransientOnly()
        {
            using (var dir = new Ui.TempFolder())
            {
                // FireBall special function with StabilizationThreshold 20 and DisplayRefresh 1;
                // these lines go into the GeneralConfiguration section.
                MainWindow w = Start(dir, "Basler", "SpecialFunction1=FireBall\nStabilizationThreshold=20\nDisplayRefresh=1\n");
                try
                {
                    Ui.Find<RadioButton>(w, "FormatTIFF_Radio").Checked = true;
                    Preview(w);
                    PictureBox map = Field<FireballWindow>(w, "FireballWindow").pictureBox;
                    // OnDoubleClick raises the DoubleClick event as a user's double-click would,
                    // and the map's handler opens the full-screen window.
                    typeof(Control).GetMethod("OnDoubleClick", Any).Invoke(map, new object[] { EventArgs.Empty });
                    Assert.True(Field<bool>(w, "FullScreenInProgress"));
                    // The full-screen window must cover exactly the primary screen.
                    Assert.Equal(Screen.PrimaryScreen.Bounds, Field<FullScreenWindow>(w, "FS").Bounds);
                    Ui.Click(w, "FreerunStart_Button");

                    Pump(2000);
                    // Passes if, after 2 s of quiet frames, the data folder either does not exist
                    // or holds no TIFF in any subfolder.
                    Assert.False(Directory.Exists(dir.File("data")) && Directory.GetFiles(dir.File("data"), "*.TIFF", SearchOption.AllDirectories).Length > 0, "a quiet frame was saved");

                    // Puts a bright transient into the simulated sky.
                    PylonC.NET.SimulatedSky.Flash(-400, -300, 12);
                    // The saved transient is recognised by "_TIFF_Map_" in its file name.
                    Assert.True(PumpUntil(() => Directory.Exists(dir.File("data")) && Directory.GetFiles(dir.File("data"), "*_TIFF_Map_*", SearchOption.AllDirectories).Length > 0), "transient not saved");
                    Pump(1500);
                    // After another 1.5 s there must be one TIFF in total, so only the transient
                    // frame was saved.
                    Assert.Single(Directory.GetFiles(dir.File("data"), "*.TIFF", SearchOption.AllDirectories));
                    // If the exceptions log exists, its text becomes the failure message.
                    Assert.False(File.Exists(dir.File("exceptions_log.txt")), File.Exists(dir.File("exceptions_log.txt")) ? File.ReadAllText(dir.File("exceptions_log.txt")) : "");
                    Ui.Click(w, "FreerunStop_Button");
                }
                finally
                {
                    Field<FireballWindow>(w, "FireballWindow").Close();
                    Field<FullScreenWindow>(w, "FS").Close();
                    End(w);
                }
            }
        }

        /// <summary>
        /// Texts of all message boxes shown while the patch is active, in the order they were
        /// shown.
        /// </summary>
        static readonly List<string> s_Boxes = new List<string>();
        /// <summary>
        /// Harmony prefix: it records the text, sets __result to OK and returns false, so the real
        /// Show is skipped and no modal box waits for a click.
        /// </summary>
        static bool Box(string text, ref DialogResult __result) { s_Boxes.Add(text); __result = DialogResult.OK; return false; }

        /// <summary>
        /// The dark button asks for the cap, averages Darkmaxcount frames, counting them in the
        /// label, and reports the dark built (the boxes are answered OK). The dark is subtracted
        /// from the following frames (Mono8, clamped at 0): the planet of the dark is gone from
        /// the image, the sky stays black.
        /// </summary>
        [Fact]
        public void DarkButtonTakesADarkThatLaterFramesLoose()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                var harmony = new Harmony("tests.dark");
                // Only the Show(string) overload is patched.
                harmony.Patch(typeof(MessageBox).GetMethod("Show", new[] { typeof(string) }), prefix: new HarmonyMethod(typeof(SequencerTests).GetMethod(nameof(Box), BindingFlags.Static | BindingFlags.NonPublic)));
                s_Boxes.Clear();
                try
                {
                    Preview(w);
                    ImageCam frame = Field<ImageCam>(w, "image");
                    // Index of the middle pixel in the row-major 8-bit buffer; for 1280×960 that
                    // is 480 rows of 1280 (614400) plus 640, giving 615040.
                    int centre = frame.Width * frame.Height / 2 + frame.Width / 2;
                    Assert.InRange(frame.Buffer[centre], 100, 255);

                    Label count = Ui.Find<Label>(w, "DarkFrameCount_Label");
                    List<string> counted = new List<string>();
                    // Records every text the label takes, in order, including texts replaced
                    // before a check could read them.
                    count.TextChanged += delegate { counted.Add(count.Text); };
                    Ui.Click(w, "darkframe_button");
                    Assert.True(PumpUntil(() => count.Text == "Done"));
                    int frames = Field<int>(w, "Darkmaxcount");
                    // With Darkmaxcount 3, for example, the expected texts are Wait..., Exposing,
                    // 1, 2, 3, Done.
                    Assert.Equal(new[] { "Wait...", "Exposing" }.Concat(Enumerable.Range(1, frames).Select(k => k.ToString())).Concat(new[] { "Done" }), counted);
                    Assert.Equal(new[] { "Cover camera lens or sensor", "Dark constructed, you can remove cap" }, s_Boxes);
                    int[] dark = Field<int[]>(w, "darkframe");
                    Assert.Equal(frame.Width * frame.Height, dark.Length);
                    Assert.InRange(dark[centre], 100, 255);

                    ImageCam before = Field<ImageCam>(w, "image");
                    // Waits for a frame newer than the one in hand, so the checks read a frame
                    // taken after the dark was built.
                    Assert.True(PumpUntil(() => Field<ImageCam>(w, "image") != before));
                    // Copied so that all the checks below read the values of a single frame.
                    byte[] after = (byte[])Field<ImageCam>(w, "image").Buffer.Clone();
                    Assert.InRange(after[centre], 0, 20);
                    // In a byte, a pixel darker than the dark would wrap to near 255 unless
                    // clamped at 0; every value under 60 past the first two rows shows that none
                    // did.
                    Assert.True(after.Skip(frame.Width * 2).Max() < 60, "wrapped below 0");

                    // A second click turns the dark off.
                    Ui.Click(w, "darkframe_button");
                    Assert.False(Field<bool>(w, "Darkexists"));
                }
                finally
                {
                    // Removes the patch by its id, so later tests get the real MessageBox.
                    harmony.UnpatchAll("tests.dark");
                    End(w);
                }
            }
        }

        /// <summary>
        /// The focus aid in edge mode sums the slopes of the live frames and shows, over the
        /// image, a bar as high as the frame's sharpness against the best seen; off, the overlay
        /// goes.
        /// </summary>
        [Fact]
        public void FocusAidDrawsTheSharpnessBarOverTheImage()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                try
                {
                    Preview(w);
                    CheckBox focus = Ui.Find<CheckBox>(w, "Focus_Checkbox");
                    focus.Checked = true;
                    PictureBox overlay = Ui.Find<PictureBox>(w, "PictureBox1");
                    Assert.True(overlay.Visible);
                    // FocusMax rises above 0 once a frame's slopes have been summed.
                    Assert.True(PumpUntil(() => Field<int>(w, "FocusMax") > 0), "no slopes summed");
                    System.Drawing.Bitmap bar = Field<System.Drawing.Bitmap>(w, "FocusBMP1");
                    // The lock keeps this read apart from any drawing that locks the same bitmap;
                    // any pixel that is not fully transparent at (10, 2) counts as the bar.
                    lock (bar) Assert.True(bar.GetPixel(10, 2).A > 0, "no bar drawn");
                    focus.Checked = false;
                    Assert.False(overlay.Visible);
                    // Turning the aid off resets the best value to 0, so the next use measures
                    // from scratch.
                    Assert.Equal(0, Field<int>(w, "FocusMax"));
                }
                finally
                {
                    End(w);
                }
            }
        }
    }
}
