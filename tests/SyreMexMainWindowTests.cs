using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SyreMex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SyreMex's main window created as Splash creates it, in a working folder holding SyreMex.ini,
    /// with the simulated cameras of the Pylon and FlyCapture2 stand-ins.
    /// </summary>
    public class SyreMexMainWindowTests
    {
        internal static T Field<T>(MainWindow w, string name)
        {
            return (T)typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w);
        }

        internal static void MenuClick(MainWindow w, string name)
        {
            Field<ToolStripMenuItem>(w, name).PerformClick();
        }

        internal static void Call(MainWindow w, string name)
        {
            typeof(MainWindow).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(w, null);
        }

        /// <summary>The SyreMex.ini sections m_ReadIni needs besides [GeneralConfiguration].</summary>
        internal const string Sections = "[OpticConfiguration]\nFocal=0\nDistance=0\nPixelSize=0\n[CameraConfiguration]\n";

        internal static MainWindow Start(Ui.TempFolder dir, string supplier)
        {
            File.WriteAllText(dir.File("SyreMex.ini"), "[GeneralConfiguration]\nCamera_Supplier=" + supplier + "\n" + Sections);
            MainWindow w = new MainWindow();
            w.Show();
            return w;
        }

        /// <summary>Closes a main window, also one of SyreMex.exe loaded from another folder.</summary>
        internal static void End(Form w)
        {
            Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = false;
            w.GetType().GetMethod("CloseTheImageProvider", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(w, null);
            w.Close();
            // The display thread's last pass would log into the next test's folder.
            ((Thread)w.GetType().GetField("DisplayThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w)).Join(1000);
        }

        /// <summary>
        /// The pixel depth box ticked (12 bits) or not (8), with preview stopped a second
        /// meanwhile as the user would: the box's own stop and restart during preview do not wait
        /// for the grab thread to end.
        /// </summary>
        internal static void PixelDepth(MainWindow w, bool twelveBits)
        {
            CheckBox preview = Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox");
            bool previewing = preview.Checked;
            preview.Checked = false;
            Ui.PumpUntil(() => false, 1000);
            Ui.Find<CheckBox>(w, "PixelDepth_checkBox").Checked = twelveBits;
            preview.Checked = previewing;
        }

        /// <summary>
        /// Either supplier's camera from the start: with the pixel depth box ticked, preview shows
        /// live frames of the whole sensor, two bytes a pixel, with the planet in the middle;
        /// unticked, one byte a pixel again; an exposure entry reaches the camera.
        /// </summary>
        [Theory]
        [InlineData("Basler", typeof(Camera), 1280, 960)]
        [InlineData("PGR", typeof(CameraPGR), 1920, 1200)]
        public void StreamPreviewShowsLiveFramesAndAnExposureEntryReachesTheCamera(string supplier, Type camera, int width, int height)
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, supplier);
                try
                {
                    Assert.IsType(camera, Field<GenCamera>(w, "Cameras"));
                    CheckBox preview = Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox");
                    Assert.True(preview.Enabled);
                    Ui.Find<CheckBox>(w, "PixelDepth_checkBox").Checked = true;
                    preview.Checked = true;
                    PictureBox display = Ui.Find<PictureBox>(w, "PictureBox");
                    Assert.True(Ui.PumpUntil(() => display.Image != null), "no frame displayed");
                    Assert.Equal(new[] { width, height }, new[] { display.Image.Width, display.Image.Height });
                    int centre = width * height / 2 + width / 2, corner = width * height - 10;
                    ImageCam frame = null;
                    Assert.True(Ui.PumpUntil(() => (frame = Field<ImageCam>(w, "image")) != null && frame.Rawbuffer != null && frame.Rawbuffer.Length == 2 * width * height), "no frame of two bytes a pixel");
                    int disc = frame.Rawbuffer[2 * centre] + 256 * frame.Rawbuffer[2 * centre + 1], sky = frame.Rawbuffer[2 * corner] + 256 * frame.Rawbuffer[2 * corner + 1];
                    Assert.True(disc > 255 && disc > 4 * sky + 64, disc + " vs " + sky);
                    ImageCam later = null;
                    Assert.True(Ui.PumpUntil(() => (later = Field<ImageCam>(w, "image")) != null && later.Ticks != frame.Ticks), "no later frame");
                    // Each FLIR frame keeps pixels of its own.
                    if (camera == typeof(CameraPGR)) Assert.NotSame(frame.Rawbuffer, later.Rawbuffer);
                    Assert.True(Ui.PumpUntil(() => Ui.Find<Label>(w, "ActualFPS_Label").Text != "0" && Ui.Find<Label>(w, "ActualFPS_Label").Text != ""), "fps not measured");

                    PixelDepth(w, false);
                    Assert.True(Ui.PumpUntil(() => (frame = Field<ImageCam>(w, "image")) != null && (frame.Rawbuffer == null || frame.Rawbuffer.Length == width * height)), "no frame of one byte a pixel");
                    Assert.True(frame.Buffer[centre] > 4 * frame.Buffer[corner] + 4, "no planet in the middle");

                    // 40 ms typed into the millisecond box and Enter.
                    TextBox ms = Ui.Find<TextBox>(w, "Milliseconds_InputBox");
                    ms.Text = "40";
                    typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ms, new object[] { new KeyPressEventArgs('\r') });
                    GenCamera cameras = Field<GenCamera>(w, "Cameras");
                    cameras.a_CameraParameters.ExposureTimeAbs = 0;
                    cameras.m_GetCameraParameters(0);
                    Assert.Equal(40000, cameras.a_CameraParameters.ExposureTimeAbs);
                    // The stand-in camera keeps its settings for the next window, which starts at 10 ms.
                    cameras.m_SetExposure(0, 10000);
                }
                finally
                {
                    End(w);
                }
            }
        }

        /// <summary>
        /// An AoI drawn on the FLIR camera's live picture (as AoiTests draws one on the Basler's)
        /// reaches the camera and gives frames of its size; Cancel AoI gives the whole sensor back.
        /// </summary>
        [Fact]
        public void AoIChosenOnTheFlirCamerasPictureSizesItsFrames()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "PGR");
                try
                {
                    Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = true;
                    PictureBox display = Ui.Find<PictureBox>(w, "PictureBox");
                    Assert.True(Ui.PumpUntil(() => display.Image != null), "no frame displayed");
                    Assert.True(AoiTests.Drag(w, 349, 260, 699, 660, "AoI_Button"), "AoI not offered");
                    Assert.True(Ui.PumpUntil(() => display.Image.Width == 336 && display.Image.Height == 400), "no frame of the AoI's size");
                    var settings = new FlyCapture2Managed.Format7ImageSettings();
                    uint packet = 0;
                    float speed = 0;
                    ((FlyCapture2Managed.ManagedCamera)typeof(CameraPGR).GetField("cam", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Field<GenCamera>(w, "Cameras"))).GetFormat7Configuration(settings, ref packet, ref speed);
                    Assert.Equal(new uint[] { 336, 256, 336, 400 }, new[] { settings.offsetX, settings.offsetY, settings.width, settings.height });
                    Ui.Click(w, "CancelAoI_Button");
                    Assert.True(Ui.PumpUntil(() => display.Image.Width == 1920 && display.Image.Height == 1200), "no full frame");
                }
                finally
                {
                    End(w);
                }
            }
        }

        /// <summary>A supplier without a camera class (ZWO) opens none: preview stays disabled.</summary>
        [Fact]
        public void SupplierWithoutACameraClassOpensNone()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "ZWO");
                try
                {
                    Assert.Null(Field<GenCamera>(w, "Cameras"));
                    Assert.False(Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Enabled);
                }
                finally
                {
                    w.Close();
                }
            }
        }
    }
}
