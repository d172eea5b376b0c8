/*
 * UI tests for SyreMex's main window on the simulated Basler camera. Each test starts the window
 * with the preview running, then feeds it mouse input by calling Control's protected handlers
 * through reflection. The dialog that a drag opens is answered by a timer. Results are read from
 * the camera device's integer features through pylon and from the window's private fields. Each
 * test closes its window in a finally block, so a failed assertion does not leave it open.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PylonC.NET;
using SyreMex;
using Xunit;
using M = Tests.SyreMexMainWindowTests;

namespace Tests
{
    /// <summary>
    /// SyreMex's AoI and TAoI drawn with the mouse on the live picture of the simulated Basler
    /// camera (1280 x 960) and chosen with AoI_Window's buttons; zoom by the wheel.
    /// </summary>
    public class AoiTests
    {
        static void Mouse(Control c, string on, int x, int y, int delta = 0)
        {
            // With a nonzero delta the event carries no button and stands for a wheel turn.
            // Otherwise it is a single left-button event at (x, y).
            typeof(Control).GetMethod(on, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(c, new object[] { new MouseEventArgs(delta == 0 ? MouseButtons.Left : MouseButtons.None, 1, x, y, delta) });
        }

        /// <summary>
        /// Drags on the picture box; the AoI_Window this opens is answered with the named button.
        /// Returns whether that button was enabled.
        /// </summary>
        internal static bool Drag(MainWindow w, int x0, int y0, int x1, int y1, string button)
        {
            PictureBox box = Ui.Find<PictureBox>(w, "PictureBox");
            bool enabled = false;
            // A WinForms timer ticks on the UI thread, so it can answer the dialog from inside
            // whatever message loop runs while the mouse events are being handled.
            using (Timer answer = new Timer { Interval = 300 })
            {
                answer.Tick += delegate
                {
                    AoI_Window dialog = Application.OpenForms.OfType<AoI_Window>().FirstOrDefault();
                    if (dialog == null || !dialog.Visible) return;
                    // The timer is stopped before the click so that a later tick cannot press the
                    // button a second time.
                    answer.Stop();
                    // The button's enabled state is read before the click. If no visible dialog
                    // ever appears, `enabled` stays false and the timer is disposed unused.
                    enabled = Ui.Find<Button>(dialog, button).Enabled;
                    Ui.Click(dialog, button);
                };
                answer.Start();
                Mouse(box, "OnMouseDown", x0, y0);
                Mouse(box, "OnMouseMove", x1, y1);
                Mouse(box, "OnMouseUp", x1, y1);
            }
            return enabled;
        }

        /// <summary>OffsetX, OffsetY, Width, Height as the camera device holds them.</summary>
        static long[] DeviceAoI(MainWindow w)
        {
            // The pylon device handle is taken from Camera's private m_hDevice field, on the
            // object held in the window's Cameras field.
            var device = (PYLON_DEVICE_HANDLE)typeof(Camera).GetField("m_hDevice", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(M.Field<GenCamera>(w, "Cameras"));
            // The features are read in a fixed order, so callers compare against arrays laid out
            // as offset X, offset Y, width, height.
            return new[] { "OffsetX", "OffsetY", "Width", "Height" }.Select(f => Pylon.DeviceGetIntegerFeature(device, f)).ToArray();
        }

        static MainWindow StartPreview(Ui.TempFolder dir)
        {
            MainWindow w = M.Start(dir, "Basler");
            Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = true;
            // PumpUntil keeps the UI processing until a first frame appears, so later steps act on
            // a live picture.
            Assert.True(Ui.PumpUntil(() => Ui.Find<PictureBox>(w, "PictureBox").Image != null), "no frame displayed");
            return w;
        }

        [Fact]
        public void AoIChosenOnThePictureReachesTheCameraAndCancelAoIRestoresTheFullSensor()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = StartPreview(dir);
                try
                {
                    PictureBox box = Ui.Find<PictureBox>(w, "PictureBox");
                    // 350 x 400 at (349, 260); offsets and sizes go down to multiples of 16.
                    Assert.True(Drag(w, 349, 260, 699, 660, "AoI_Button"), "AoI not offered");
                    Assert.Equal(new long[] { 336, 256, 336, 400 }, DeviceAoI(w));
                    Assert.True(Ui.PumpUntil(() => box.Image.Width == 336 && box.Image.Height == 400), "no frame of the AoI's size");
                    // A box width of 336 means the AoI frame is shown at its own size.
                    Assert.Equal(336, box.Width);

                    Assert.True(Ui.Find<Button>(w, "CancelAoI_Button").Enabled);
                    Ui.Click(w, "CancelAoI_Button");
                    // Cancelling puts the device back to zero offsets and the whole 1280 x 960
                    // sensor.
                    Assert.Equal(new long[] { 0, 0, 1280, 960 }, DeviceAoI(w));
                    Assert.True(Ui.PumpUntil(() => box.Image.Width == 1280 && box.Image.Height == 960), "no full frame");
                }
                finally
                {
                    M.End(w);
                }
            }
        }

        [Fact]
        public void TAoIChosenOnTheZoomedPictureSetsTheTrackingArea()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = StartPreview(dir);
                try
                {
                    PictureBox box = Ui.Find<PictureBox>(w, "PictureBox");
                    // Five wheel notches down: zoom 0.7, the picture shrinks with it.
                    for (int i = 0; i < 5; i++)
                        Mouse(box, "OnMouseWheel", 100, 100, -120);
                    float zoom = M.Field<float>(w, "Zoom");
                    Assert.Equal(0.7, zoom, 3);
                    // At this zoom, (int)(1280 * 0.7) gives a box width of 896.
                    Assert.Equal((int)(1280 * zoom), box.Width);

                    // 71 screen pixels at zoom 0.7 are 101 image pixels.
                    Assert.True(Drag(w, 71, 36, 142, 107, "TAOI_Button"), "TAoI not offered");
                    var taoi = M.Field<MainWindow.TAOIStruct>(w, "TAOIData");
                    Assert.True(taoi.TAOI);
                    // The stride is the part of a full 1280-pixel row that lies beyond the
                    // tracking area's width: 1280 - 101 = 1179. The y values follow the same
                    // scaling as x: 36 / 0.7 truncates to 51, and a 71-pixel height becomes 101.
                    Assert.Equal(new long[] { 101, 51, 101, 101, 1280 - 101 }, new long[] { taoi.TAIOX, taoi.TAOIY, taoi.TAOIWidth, taoi.TAOIHeight, taoi.TAOIStride });
                    PictureBox reticle = Ui.Find<PictureBox>(w, "PictureBox1");
                    Assert.True(reticle.Visible, "tracking area not shown");
                    // One notch on the tracking area (PictureBox's child), as the window system delivers it: one step.
                    Message notch = Message.Create(reticle.Handle, 0x020A, (IntPtr)(120 << 16), IntPtr.Zero);
                    typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reticle, new object[] { notch });
                    // One notch up adds 0.06 to the zoom: 0.7 + 0.06 = 0.76.
                    Assert.Equal(0.76, M.Field<float>(w, "Zoom"), 3);
                    // Setting a TAoI leaves the camera's own AoI at the full sensor.
                    Assert.Equal(new long[] { 0, 0, 1280, 960 }, DeviceAoI(w));

                    Ui.Click(w, "CancelTAoI_Button");
                    // CancelTAoI_Button clears the TAOI flag in the window's TAOIData.
                    Assert.False(M.Field<MainWindow.TAOIStruct>(w, "TAOIData").TAOI);
                }
                finally
                {
                    M.End(w);
                }
            }
        }
    }
}
