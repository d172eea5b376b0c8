/*
 * Moves the main window's controls as a user would and checks the effect on the camera's
 * parameters, the live frames, the display bitmaps, or the focuser and filter wheel. Each test
 * opens the window with Start and ends with Close, which puts the camera back to fixed settings
 * because they carry over to the next window. Scroll and Enter call the protected OnScroll and
 * OnKeyPress methods by reflection, since setting Value or Text alone raises neither event. Camera
 * rereads camera 0's parameters through GenCamera. Waits for frames or display changes go through
 * Ui.PumpUntil with a condition.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using SyreMex;
using Xunit;
using static Tests.SyreMexMainWindowTests;

namespace Tests
{
    /// <summary>
    /// The main window's camera, display and device controls as the user moves them, with the
    /// stand-in cameras, focuser and filter wheel: what they set reaches the camera's frames, the
    /// display or the device.
    /// </summary>
    public class SyreMexControlsTests
    {
        /// <summary>
        /// These flags reach the protected On... methods and the window's private fields.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// The value is set first, then OnScroll runs so the window's Scroll handler sees the new
        /// value, as it would after a drag.
        /// </summary>
        static void Scroll(MainWindow w, string name, int value)
        {
            TrackBar bar = Ui.Find<TrackBar>(w, name);
            bar.Value = value;
            typeof(TrackBar).GetMethod("OnScroll", Any).Invoke(bar, new object[] { EventArgs.Empty });
        }

        static void Enter(MainWindow w, string name, string text)
        {
            TextBox box = Ui.Find<TextBox>(w, name);
            box.Text = text;
            // The '\r' acts as the Enter key, which makes the window take the typed text.
            typeof(Control).GetMethod("OnKeyPress", Any).Invoke(box, new object[] { new KeyPressEventArgs('\r') });
        }

        /// <summary>
        /// The parameters are fetched again before returning, so each call reflects the camera's
        /// current state.
        /// </summary>
        static CameraParameters Camera(MainWindow w)
        {
            GenCamera cameras = Field<GenCamera>(w, "Cameras");
            cameras.m_GetCameraParameters(0);
            return cameras.a_CameraParameters;
        }

        static ImageCam Preview(MainWindow w)
        {
            Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = true;
            Assert.True(Ui.PumpUntil(() => Field<ImageCam>(w, "image") != null), "no frame");
            return Field<ImageCam>(w, "image");
        }

        /// <summary>
        /// Closes the window with the camera back at its power-up settings, which the stand-in
        /// keeps from one window to the next.
        /// </summary>
        static void Close(MainWindow w)
        {
            // Close always ends with End, even if a camera call throws.
            try
            {
                Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = false;
                Call(w, "Stop");
                GenCamera cameras = Field<GenCamera>(w, "Cameras");
                // Automatic exposure is turned off before the fixed exposure of 10000 is set.
                cameras.m_SetDisableExposureAuto(0);
                cameras.m_GetCameraParameters(0);
                cameras.m_SetExposure(0, 10000);
                cameras.m_SetGain(0, 0);
                cameras.m_SetBlack(0, 16);
                cameras.m_SetGammaOnOff(0, false);
                cameras.m_SetPixelDepth(0, 8);
            }
            finally { End(w); }
        }

        /// <summary>Mean level of the last 8-bit frame.</summary>
        static double Mean(MainWindow w)
        {
            // NaN makes every comparison in a PumpUntil condition false until a frame exists.
            ImageCam image = Field<ImageCam>(w, "image");
            return image == null ? double.NaN : image.Buffer.Average(b => (double)b);
        }

        [Fact]
        public void ExposureUnitsTrackBarsAndAutoExposureReachTheCamera()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                try
                {
                    Ui.Find<RadioButton>(w, "Seconds_Radio").Checked = true;
                    // A value of 5 in seconds mode gives 5000000 µs.
                    Scroll(w, "Seconds_Trackbar", 5);
                    Assert.Equal(5000000, Camera(w).ExposureTimeAbs);
                    Assert.False(Ui.Find<TextBox>(w, "Milliseconds_InputBox").Enabled);
                    // From 5 s the ms radio brings its box and track bar back, and so down to µs.
                    Ui.Find<RadioButton>(w, "Millisecond_Radio").Checked = true;
                    Assert.True(Ui.Find<TextBox>(w, "Milliseconds_InputBox").Enabled);
                    // A value of 200 in milliseconds mode gives 200000 µs, and a value of 800 in
                    // microseconds mode gives 800 µs.
                    Scroll(w, "Milliseconds_Trackbar", 200);
                    Assert.Equal(200000, Camera(w).ExposureTimeAbs);
                    Ui.Find<RadioButton>(w, "Microseconds_Radio").Checked = true;
                    Scroll(w, "Microseconds_Trackbar", 800);
                    Assert.Equal(800, Camera(w).ExposureTimeAbs);

                    Preview(w);
                    CheckBox auto = Ui.Find<CheckBox>(w, "AutoExposure_Checkbox");
                    auto.Checked = true;
                    Assert.False(Ui.Find<TrackBar>(w, "Microseconds_Trackbar").Enabled);
                    // Starting from 800 µs, automatic exposure must raise the exposure above 5000
                    // µs.
                    Assert.True(Ui.PumpUntil(() => Camera(w).ExposureTimeAbs > 5000), "auto exposure did not brighten the frames");
                    auto.Checked = false;
                    double exposure = Camera(w).ExposureTimeAbs;
                    Assert.True(Ui.Find<TextBox>(w, "Milliseconds_InputBox").Enabled);
                    // When automatic exposure is turned off, the exposure is written to the box in
                    // whole milliseconds; for example, 12345 µs shows as "12".
                    Assert.Equal(Math.Round(exposure / 1000).ToString(), Ui.Find<TextBox>(w, "Milliseconds_InputBox").Text);
                    // The camera gets 300 ms; the exposure must not change, which shows that
                    // automatic exposure has stopped.
                    Ui.PumpUntil(() => false, 300);
                    Assert.Equal(exposure, Camera(w).ExposureTimeAbs);
                }
                finally { Close(w); }
            }
        }

        [Fact]
        public void GainBlackAndGammaChangeTheFramesBrightness()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                try
                {
                    Preview(w);
                    double plain = Mean(w);
                    Scroll(w, "Gain_Trackbar", 200);
                    // A gain of 200 must at least double the mean level.
                    Assert.True(Ui.PumpUntil(() => Mean(w) > 2 * plain), "gain");
                    Assert.Equal("200", Ui.Find<TextBox>(w, "Gain_TextBox").Text);
                    // A typed gain must also move the track bar and bring the brightness back
                    // down.
                    Enter(w, "Gain_TextBox", "0");
                    Assert.Equal(0, Ui.Find<TrackBar>(w, "Gain_Trackbar").Value);
                    Assert.True(Ui.PumpUntil(() => Mean(w) < 1.5 * plain), "typed gain");

                    Scroll(w, "BlackTrackbar", 200);
                    Assert.Equal("200", Ui.Find<Label>(w, "BlackLabel").Text);
                    // A black level of 200 must raise the mean by more than 8 levels.
                    Assert.True(Ui.PumpUntil(() => Mean(w) > plain + 8), "black");
                    double black = Mean(w);
                    Scroll(w, "GammaTrackbar", 50);
                    Ui.Find<CheckBox>(w, "GammaCheckBox").Checked = true;
                    Assert.True(Ui.PumpUntil(() => Mean(w) > black + 20), "gamma");
                    // A GammaTrackbar value of 50 is sent to the camera as a gamma of 0.5.
                    Assert.Equal(0.5, Camera(w).Gamma, 3);
                }
                finally { Close(w); }
            }
        }

        [Fact]
        public void PixelDepthRecordsA12BitSer()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                try
                {
                    // The private Licensed field is set to true by reflection before recording
                    // starts.
                    typeof(MainWindow).GetField("Licensed", Any).SetValue(w, true);
                    Ui.Find<RadioButton>(w, "SER_Radio").Checked = true;
                    Ui.Find<CheckBox>(w, "PixelDepth_checkBox").Checked = true;
                    Assert.Equal("Mono12", Camera(w).PixelFormat);
                    Ui.Click(w, "FreerunStart_Button");
                    Assert.True(Ui.PumpUntil(() => Field<int>(w, "ImageSaved") >= 3), "not recording");
                    Ui.Click(w, "FreerunStop_Button");
                    int saved = Field<int>(w, "ImageSaved");
                    // The stored name has no extension: backslashes are turned into slashes and
                    // ".ser" is appended.
                    var ser = new SER { FileName = Field<SER>(w, "ser").FileName.Replace('\\', '/') + ".ser" };
                    ser.m_ReadHeader();
                    try
                    {
                        Assert.Equal(12, ser.ReadHeader.PixelDepth);
                        Assert.Equal(saved, ser.ReadHeader.Count);
                        // The size is a 178-byte header plus, for each frame, 2 bytes per pixel
                        // and an 8-byte time stamp. For example, 3 frames of 2 x 2 pixels make 178
                        // + 3 * (8 + 8) = 226 bytes.
                        Assert.Equal(178 + (long)saved * (2 * ser.ReadHeader.Width * ser.ReadHeader.Height + 8), new FileInfo(ser.FileName).Length);
                    }
                    finally { ser.m_CloseReadFile(); }
                }
                finally { Close(w); }
            }
        }

        [Fact]
        public void BinningHalvesTheFramesAndTheDisplay()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                try
                {
                    Assert.Equal(1280, Preview(w).Width);
                    Ui.Find<CheckBox>(w, "Binning_checkBox").Checked = true;
                    // The condition checks for a null frame first, because the frame can be
                    // missing while the camera switches mode.
                    Assert.True(Ui.PumpUntil(() => Field<ImageCam>(w, "image") != null && Field<ImageCam>(w, "image").Width == 640), "binned frames");
                    Assert.Equal("2x2", Ui.Find<Label>(w, "Binning_Label").Text);
                    // The display follows the binned width, 640 pixels.
                    Assert.Equal(640, Ui.Find<PictureBox>(w, "PictureBox").Width);
                    Ui.Find<CheckBox>(w, "Binning_checkBox").Checked = false;
                    Assert.True(Ui.PumpUntil(() => Field<ImageCam>(w, "image") != null && Field<ImageCam>(w, "image").Width == 1280), "unbinned frames");
                    Assert.Equal("1x1", Ui.Find<Label>(w, "Binning_Label").Text);
                }
                finally { Close(w); }
            }
        }

        /// <summary>
        /// The displayed picture's palette: level 2 turns blue with the ramp palette, then green
        /// once the stretch spreads levels 0 to 4 over the palette (2 shows as 127 did); the log
        /// histogram shows the disc's sparse levels that the linear one leaves flat.
        /// </summary>
        [Fact]
        public void PaletteStretchAndLogHistogramChangeTheDisplay()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                try
                {
                    Preview(w);
                    PictureBox display = Ui.Find<PictureBox>(w, "PictureBox");
                    // This reads palette entry 2 of the displayed 8-bit bitmap, that is, the
                    // colour shown for level 2.
                    Func<Color> level2 = () => ((Bitmap)display.Image).Palette.Entries[2];
                    Assert.True(Ui.PumpUntil(() => display.Image != null), "no display");
                    Assert.Equal(Color.FromArgb(2, 2, 2).ToArgb(), level2().ToArgb());
                    Ui.Click(w, "Palette_button");
                    Assert.True(Ui.PumpUntil(() => level2().ToArgb() == Color.FromArgb(0, 4, 251).ToArgb()), "ramp palette");
                    // A high value of 4 spreads levels 0 to 4 over the palette, which moves level
                    // 2 to the middle.
                    Scroll(w, "STF_High_trackBar", 4);
                    Assert.True(Ui.PumpUntil(() => level2().ToArgb() == Color.FromArgb(0, 254, 1).ToArgb()), "stretch");

                    PictureBox histogram = Ui.Find<PictureBox>(w, "Histogram_PictureBox");
                    int background = Color.LightGray.ToArgb();
                    // Counts the histogram pixels that differ from the LightGray background.
                    Func<int> drawn = () =>
                    {
                        Bitmap b = (Bitmap)histogram.Image;
                        int n = 0;
                        for (int x = 0; x < b.Width; x++)
                            for (int y = 0; y < b.Height; y++)
                                if (b.GetPixel(x, y).ToArgb() != background) n++;
                        return n;
                    };
                    Assert.True(Ui.PumpUntil(() => histogram.Image != null && drawn() > 0), "no histogram");
                    int linear = drawn();
                    Ui.Find<CheckBox>(w, "HistogramLogMode_checkBox").Checked = true;
                    // The log scale must more than double the number of drawn pixels.
                    Assert.True(Ui.PumpUntil(() => drawn() > 2 * linear), "log histogram");
                }
                finally { Close(w); }
            }
        }

        [Fact]
        public void CameraConfigurationSavedAndOpenedBringsItsValuesBack()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                try
                {
                    string file = dir.File("night.bas");
                    Scroll(w, "Gain_Trackbar", 120);
                    Scroll(w, "BlackTrackbar", 40);
                    MenuClick(w, "saveCameraConfigurationToolStripMenuItem");
                    Ui.AnswerFileDialog(file);
                    // Saving goes to the chosen file; no default _Camera_Conf.bas file may appear
                    // beside it.
                    Assert.True(Ui.PumpUntil(() => File.Exists(file) && new FileInfo(file).Length > 0), "not saved");
                    Assert.False(File.Exists(dir.File("_Camera_Conf.bas")));

                    Scroll(w, "Gain_Trackbar", 0);
                    Scroll(w, "BlackTrackbar", 0);
                    Assert.Equal(0, Camera(w).Gain);
                    // Opening waits for its dialog: it is answered from another thread.
                    Task answer = Task.Run(() => Ui.AnswerFileDialog(file));
                    MenuClick(w, "openCameraConfigurationToolStripMenuItem");
                    answer.Wait();
                    Assert.Equal(120, Camera(w).Gain);
                    Assert.Equal(40, Camera(w).Black);
                    Assert.Equal(120, Ui.Find<TrackBar>(w, "Gain_Trackbar").Value);
                    Assert.Equal("40", Ui.Find<Label>(w, "BlackLabel").Text);

                    // A file that is not a configuration is reported and changes nothing.
                    File.WriteAllText(dir.File("empty.bas"), "");
                    answer = Task.Run(() => Ui.AnswerFileDialog(dir.File("empty.bas")));
                    MenuClick(w, "openCameraConfigurationToolStripMenuItem");
                    answer.Wait();
                    Assert.Equal(120, Camera(w).Gain);
                    // An empty file leaves the gain unchanged, and the failure is written to
                    // exceptions_log.txt.
                    Assert.Contains("Load camera file", File.ReadAllText("exceptions_log.txt"));
                }
                finally { Close(w); }
            }
        }

        [Fact]
        public void FilterComboTurnsTheWheelAndMoveToDrivesTheFocuser()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                AscomFilterWheel wheel = Field<AscomFilterWheel>(w, "Ascom_Filterwheel");
                AscomFocuser focuser = Field<AscomFocuser>(w, "Ascom_Focuser");
                try
                {
                    MenuClick(w, "chooseFilterwheelToolStripMenuItem");
                    MenuClick(w, "connectFilterwheelToolStripMenuItem");
                    ComboBox filter = Ui.Find<ComboBox>(w, "MainFilter_comboBox");
                    // Choosing "G" must turn the wheel to position 2 and show that position on the
                    // status label.
                    filter.SelectedIndex = filter.Items.IndexOf("G");
                    Assert.Equal(2, wheel.GetPresentPosition());
                    Assert.Equal("Position 2 G", Ui.Find<Label>(w, "StatusFilterWheelPos_label").Text);

                    MenuClick(w, "chooseFocuserToolStripMenuItem");
                    MenuClick(w, "connectFocuserToolStripMenuItem");
                    // The simulated sky is focused by this focuser: it goes back where it was.
                    int start = focuser.GetFocuserPresentPosition();
                    TextBox position = Ui.Find<TextBox>(w, "Focuser_textBox");
                    position.Text = "26000";
                    // The typed position is taken when the box loses focus, before the Move To
                    // click.
                    typeof(Control).GetMethod("OnLostFocus", Any).Invoke(position, new object[] { EventArgs.Empty });
                    Ui.Click(w, "FocuserMoveTo_button1");
                    Assert.True(Ui.PumpUntil(() => Ui.Find<Label>(w, "FocuserPos_Label").Text == "26000"), "focuser not moved");
                    Assert.Equal(26000, focuser.GetFocuserPresentPosition());
                    // The focuser goes back to its starting position, since it focuses the
                    // simulated sky that later windows see.
                    Assert.True(focuser.MoveFocuserToPositionAbsolute(start));
                }
                finally
                {
                    // The wheel goes back to position 0 before the connect items are clicked again
                    // and the window is closed.
                    wheel.MoveToPosition(0);
                    MenuClick(w, "connectFilterwheelToolStripMenuItem");
                    MenuClick(w, "connectFocuserToolStripMenuItem");
                    Close(w);
                }
            }
        }

        /// <summary>
        /// With preview running, a 200 ms exposure (5 frames a second) shows on the FPS label;
        /// F5 in the device list closes the camera and opens it again, and it streams.
        /// </summary>
        [Fact]
        public void FpsFollowsA200msExposureAndF5ReopensTheCamera()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                GenCamera before = Field<GenCamera>(w, "Cameras");
                try
                {
                    Label fps = Ui.Find<Label>(w, "ActualFPS_Label");
                    Preview(w);
                    // Frames already counted towards the 10-frame average when it drops to 1.
                    Assert.True(Ui.PumpUntil(() => Field<int>(w, "fpscount") >= 2), "no frames counted");
                    Enter(w, "Milliseconds_InputBox", "200");
                    // With 200 ms frames, the label must reach 5 frames a second.
                    Assert.True(Ui.PumpUntil(() => fps.Text == "5"), "fps label: " + fps.Text);

                    Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = false;
                    ListView devices = Ui.Find<ListView>(w, "deviceListView");
                    // F5 sent to the device list must leave a camera connected, through a new
                    // GenCamera, with one device listed.
                    typeof(Control).GetMethod("OnKeyDown", Any).Invoke(devices, new object[] { new KeyEventArgs(Keys.F5) });
                    Assert.True(Field<bool>(w, "CameraConnected"));
                    Assert.NotSame(before, Field<GenCamera>(w, "Cameras"));
                    Assert.Equal(1, devices.Items.Count);
                    // The last frame's stamp before preview restarts shows whether new frames
                    // arrive after F5.
                    string stamp = Field<ImageCam>(w, "image").Ticks;
                    Preview(w);
                    Assert.True(Ui.PumpUntil(() => Field<ImageCam>(w, "image").Ticks != stamp), "no frame after F5");
                }
                finally
                {
                    Close(w);
                    // The GenCamera that F5 replaced is closed too, after the window.
                    before.Close();
                }
            }
        }
    }
}
