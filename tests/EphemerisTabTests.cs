using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using HarmonyLib;
using SyreMex;
using Xunit;
using M = Tests.SyreMexMainWindowTests;

namespace Tests
{
    /// <summary>
    /// SyreMex's ephemeris tab in the main window started as Splash starts it, with the simulated
    /// Basler camera, the place from SyreMex.ini and the Optics.txt / Barlow.txt beside the program.
    /// </summary>
    public class EphemerisTabTests
    {
        static DateTime s_Now;
        static bool FixedNow(ref DateTime __result) { __result = s_Now.ToLocalTime(); return false; }

        const string Ini = "[GeneralConfiguration]\nCamera_Supplier=Basler\n[OpticConfiguration]\nFocal=0\nDistance=0\nPixelSize=3.75\n[CameraConfiguration]\n[SiteConfiguration]\nLatitude=48.8566\nLongitude=2.3522\n";

        static MainWindow Start()
        {
            File.WriteAllText("SyreMex.ini", Ini);
            MainWindow w = new MainWindow();
            w.Show();
            return w;
        }

        static void End(MainWindow w)
        {
            SyreMexMainWindowTests.End(w);
        }

        static string Row(Form w, int i)
        {
            return Ui.Find<ListView>(w, "Ephemeris_Listview").Items[i].SubItems[1].Text;
        }

        [Fact]
        public void ChoosingSaturnShowsItsFiguresForParisOn2026Jan10At22hUtc()
        {
            // PyEphem 4.1.4 for Paris 48.8566 N 2.3522 E, no refraction: Saturn at 9.8703 AU,
            // altitude 0.91, azimuth 263.92; the tab's apparent diameter (radius 60200 km) is 16.82".
            s_Now = new DateTime(2026, 1, 10, 22, 0, 0, DateTimeKind.Utc);
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start();
                var harmony = new Harmony("tests.ephemeristab");
                harmony.Patch(AccessTools.PropertyGetter(typeof(DateTime), nameof(DateTime.Now)),
                    prefix: new HarmonyMethod(typeof(EphemerisTabTests).GetMethod(nameof(FixedNow), BindingFlags.Static | BindingFlags.NonPublic)));
                try
                {
                    Ui.Find<ComboBox>(w, "Ephemeris_ObjectcomboBox").SelectedIndex = 6;
                    Assert.InRange(double.Parse(Row(w, 5)), 9.8703 - 0.01, 9.8703 + 0.01);
                    Assert.InRange(double.Parse(Row(w, 3)), 16.82 - 0.05, 16.82 + 0.05);
                    Assert.InRange(double.Parse(Ui.Find<Label>(w, "Alt_label").Text.TrimEnd('°')), 0.91 - 0.2, 0.91 + 0.2);
                    Assert.InRange(double.Parse(Ui.Find<Label>(w, "Az_label").Text.TrimEnd('°')), 263.92 - 0.2, 263.92 + 0.2);
                }
                finally
                {
                    harmony.UnpatchAll("tests.ephemeristab");
                    End(w);
                }
            }
        }

        [Fact]
        public void BarlowMultipliesTheFocalLengthOfTheSampling()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start();
                try
                {
                    // The first optic of Optics.txt, C14: 356 mm at F/D 11; sampling = 206 * pixel / (Barlow * F/D * D).
                    Assert.Equal("0.20", Row(w, 2));
                    ComboBox barlow = Ui.Find<ComboBox>(w, "EphemerisBarlow_comboBox");
                    barlow.SelectedIndex = barlow.Items.IndexOf("Powermate 2.5x");
                    float sampling = (float)typeof(MainWindow).GetField("DigitalSampling", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w);
                    Assert.Equal(206f * 3.75f / (2.5f * 11f * 356f), sampling, 5);
                    Assert.Equal("0.08", Row(w, 2));
                }
                finally
                {
                    End(w);
                }
            }
        }

        /// <summary>
        /// Calculate focal on the live planet of the simulated camera (a disc of 384 pixels of
        /// 3.75 µm): the focal length is shown in the status box; the ephemeris' diameter on the
        /// sensor (pixels) stays.
        /// </summary>
        [Fact]
        public void CalculateFocalShowsTheFocalLengthFromTheDiscOnTheSensor()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Start();
                try
                {
                    Ui.Find<ComboBox>(w, "Ephemeris_ObjectcomboBox").SelectedIndex = 6;
                    double pixels = M.Field<double>(w, "ObjectDiameterOnSensor"), angle = M.Field<double>(w, "ApparentDiameter") / 3600 * Math.PI / 180;
                    Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = true;
                    Assert.True(Ui.PumpUntil(() => M.Field<int>(w, "MaxHisto") > 0), "no histogram");
                    Ui.Click(w, "CalculateFocal_button");
                    TextBox status = Ui.Find<TextBox>(w, "Seq_Status_TextBox");
                    Assert.True(Ui.PumpUntil(() => status.Text.Contains("Focal length : ")), status.Text);
                    double focal = double.Parse(status.Text.Substring(status.Text.IndexOf("Focal length : ") + 15).Split(' ')[0]);
                    Assert.InRange(focal, 0.95 * 384 * 0.00375 / Math.Tan(angle), 1.02 * 384 * 0.00375 / Math.Tan(angle));
                    Assert.Equal(pixels, M.Field<double>(w, "ObjectDiameterOnSensor"));
                }
                finally
                {
                    Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = false;
                    End(w);
                }
            }
        }

        /// <summary>
        /// The main window of the program loaded from a copy of its folder (SyreMex.exe, which
        /// reads Barlow.txt beside itself), whose Barlow.txt has a line without a value.
        /// </summary>
        [Fact]
        public void BarlowFileLineWithoutAValueIsReportedAndLeavesNoBarlow()
        {
            using (var dir = new Ui.TempFolder())
            {
                string copy = dir.File("program");
                Directory.CreateDirectory(copy);
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(typeof(MainWindow).Assembly.Location)))
                    File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
                File.WriteAllText(Path.Combine(copy, "Barlow.txt"), "Barlow 2x;2\nBarlow 3x\n");
                File.WriteAllText("SyreMex.ini", Ini);
                Form w = (Form)Activator.CreateInstance(Assembly.LoadFile(Path.Combine(copy, "SyreMex.exe")).GetType("SyreMex.MainWindow"));
                w.Show();
                try
                {
                    Assert.Empty(Ui.Find<ComboBox>(w, "EphemerisBarlow_comboBox").Items);
                    Assert.Contains("Barlow 3x", File.ReadAllText("exceptions_log.txt"));
                    Assert.Equal("0.20", Row(w, 2));
                }
                finally
                {
                    SyreMexMainWindowTests.End(w);
                }
            }
        }
    }
}
