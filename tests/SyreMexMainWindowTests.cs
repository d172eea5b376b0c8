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

        internal static void End(MainWindow w)
        {
            Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = false;
            Call(w, "CloseTheImageProvider");
            w.Close();
            // The display thread's last pass would log into the next test's folder.
            Field<Thread>(w, "DisplayThread").Join(1000);
        }

        [Fact]
        public void StreamPreviewShowsLiveFramesAndAnExposureEntryReachesTheCamera()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, "Basler");
                try
                {
                    Assert.IsType<Camera>(Field<GenCamera>(w, "Cameras"));
                    CheckBox preview = Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox");
                    Assert.True(preview.Enabled);
                    preview.Checked = true;
                    PictureBox display = Ui.Find<PictureBox>(w, "PictureBox");
                    Assert.True(Ui.PumpUntil(() => display.Image != null), "no frame displayed");
                    Assert.Equal((int)Field<GenCamera>(w, "Cameras").a_CameraParameters.AOI_X, display.Image.Width);
                    Assert.True(Ui.PumpUntil(() => Ui.Find<Label>(w, "ActualFPS_Label").Text != "0" && Ui.Find<Label>(w, "ActualFPS_Label").Text != ""), "fps not measured");

                    // 40 ms typed into the millisecond box and Enter.
                    TextBox ms = Ui.Find<TextBox>(w, "Milliseconds_InputBox");
                    ms.Text = "40";
                    typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ms, new object[] { new KeyPressEventArgs('\r') });
                    GenCamera cameras = Field<GenCamera>(w, "Cameras");
                    cameras.a_CameraParameters.ExposureTimeAbs = 0;
                    cameras.m_GetCameraParameters(0);
                    Assert.Equal(40000, cameras.a_CameraParameters.ExposureTimeAbs);
                }
                finally
                {
                    End(w);
                }
            }
        }

        /// <summary>Camera_Supplier picks the camera class; a supplier without one opens none.</summary>
        [Theory]
        [InlineData("PGR", typeof(CameraPGR))]
        [InlineData("ZWO", null)]
        public void CameraSupplierPicksTheCameraClass(string supplier, Type expected)
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start(dir, supplier);
                try
                {
                    GenCamera cameras = Field<GenCamera>(w, "Cameras");
                    Assert.Equal(expected, cameras == null ? null : cameras.GetType());
                    Assert.Equal(expected != null, Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Enabled);
                }
                finally
                {
                    if (expected != null) End(w); else w.Close();
                }
            }
        }
    }
}
