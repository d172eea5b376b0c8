/*
 * Checks that settings written into a SyreMex.ini in a temporary folder reach the main window's
 * private fields and change how it behaves. Open writes the ini before it constructs and shows the
 * window, so the window always starts from that content, and the caller owns the returned window
 * and must close it. Private fields are read through M.Field and written through SetField by
 * reflection, so a test can force a state such as Licensed or DigitalSampling without using the
 * UI. Tests that change process-wide state, such as the thread culture or the TZ variable, restore
 * it in finally.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ASCOM.DriverAccess;
using SyreMex;
using Xunit;
using M = Tests.SyreMexMainWindowTests;

namespace Tests
{
    /// <summary>SyreMex's settings from SyreMex.ini, read by m_ReadIni when the main window opens.</summary>
    public class SyreMexIniTests
    {
        /// <summary>
        /// GetField returns null when no private instance field has this name, so a misspelt or
        /// renamed field makes SetValue throw and the test fails at this point.
        /// </summary>
        static void SetField(MainWindow w, string name, object value)
        {
            typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(w, value);
        }

        /// <summary>
        /// The ini is fully written before the MainWindow constructor runs, so anything the window
        /// reads while it is built or shown sees only this content.
        /// </summary>
        static MainWindow Open(Ui.TempFolder dir, string ini)
        {
            File.WriteAllText(dir.File("SyreMex.ini"), ini);
            MainWindow w = new MainWindow();
            w.Show();
            return w;
        }

        /// <summary>Under a French culture the decimal point of the ini still reads.</summary>
        [Fact]
        public void SitePlaceReadsUnderAFrenchCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // fr-FR uses a comma as its decimal separator, so a reader that parsed "48.8566" with
            // the current culture would misread or reject it. Exact equality below proves the ini
            // is read independently of culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Open(dir, "[GeneralConfiguration]\nCamera_Supplier=ZWO\n" + M.Sections + "[SiteConfiguration]\nLatitude=48.8566\nLongitude=2.3522\n");
                try
                {
                    Assert.Equal(48.8566, M.Field<double>(w, "Latitude"));
                    Assert.Equal(2.3522, M.Field<double>(w, "Longitude"));
                }
                finally
                {
                    w.Close();
                    // The culture is restored only after Close, so code that runs while the window
                    // closes still sees fr-FR, and a failed assert cannot leave fr-FR on the
                    // thread.
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }

        /// <summary>
        /// With the SyreMex.ini shipped (IsUTC=On) and the machine at Paris time, a SER run's
        /// header and log give the first frame's UTC time as its UTC start.
        /// </summary>
        [Fact]
        public void SerHeaderUtcTimeIsTheFrameUtcTimeWithTheShippedIni()
        {
            string tz = Environment.GetEnvironmentVariable("TZ");
            // Paris time is one or two hours ahead of UTC, so a header that stored local time
            // would fail the range check on first below.
            Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
            // Clearing the cached zone data makes local-time conversions pick up the new TZ value
            // instead of the zone cached at startup.
            TimeZoneInfo.ClearCachedData();
            using (var dir = new Ui.TempFolder())
            {
                // The ini copied next to the test assembly is used unchanged, so the test covers
                // the settings as shipped, including IsUTC=On.
                MainWindow w = Open(dir, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SyreMex.ini")));
                try
                {
                    SetField(w, "Licensed", true);
                    Ui.Find<RadioButton>(w, "SER_Radio").Checked = true;
                    Ui.Click(w, "FreerunStart_Button");
                    // At least two frames must be saved before the run stops; if PumpUntil gives
                    // up, the test fails with "no frame saved".
                    Assert.True(Ui.PumpUntil(() => M.Field<int>(w, "ImageSaved") >= 2), "no frame saved");
                    Ui.Click(w, "FreerunStop_Button");

                    // Backslashes become slashes so the name works as a path here. The same base
                    // name gives both the ".ser" data file and the ".txt" log.
                    string file = M.Field<SER>(w, "ser").FileName.Replace('\\', '/');
                    var ser = new SER { FileName = file + ".ser" };
                    ser.m_ReadHeader();
                    long first = ser.m_ReadFrameTimestamp(0);
                    ser.m_CloseReadFile();
                    // The header's UTC start must equal frame 0's timestamp exactly, and that
                    // value, taken as ticks, must lie 0 to 60 s before now in UTC. A local Paris
                    // time would lie ahead of UTC and fail.
                    Assert.Equal(first, ser.ReadHeader.STimeUTC);
                    Assert.InRange((DateTime.UtcNow - new DateTime(first)).TotalSeconds, 0, 60);
                    // The run's log gives its start in UTC too.
                    string start = File.ReadAllLines(file + ".txt").Single(l => l.StartsWith("Start UTC time : "));
                    // Substring(17) skips the 17 characters of "Start UTC time : ". The logged
                    // start may differ from frame 0 by up to a minute either way.
                    Assert.InRange((new DateTime(first) - DateTime.Parse(start.Substring(17))).TotalSeconds, -60, 60);
                }
                finally
                {
                    M.End(w);
                    // Passing back a null value removes TZ again if it was unset before the test.
                    Environment.SetEnvironmentVariable("TZ", tz);
                    TimeZoneInfo.ClearCachedData();
                }
            }
        }

        /// <summary>
        /// PhaseCorrelation=On: ticking Autoguide, with the mount connected and the mark set by
        /// a right click on the live image, opens the phase-correlation window; a reference
        /// moved by 10 pixels makes the guiding thread send the RA pulse that corrects it.
        /// </summary>
        [Fact]
        public void PhaseCorrelationGuidingIsSwitchedOnFromTheIni()
        {
            using (var dir = new Ui.TempFolder())
            {
                MainWindow w = Open(dir, "[GeneralConfiguration]\nCamera_Supplier=Basler\n" + M.Sections +
                    "[GuidingConfiguration]\nPhaseCorrelation=On\nShowPhaseCorrWindow=On\nTimeBetweenGuiding=500\nTimeBetweenPhaseCorrGuiding=60000\nASCOMMinimumGuiding=On\n");
                CheckBox guide = Ui.Find<CheckBox>(w, "Autoguide_checkBox");
                try
                {
                    Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = true;
                    M.Field<ToolStripMenuItem>(w, "chooseMountToolStripMenuItem").PerformClick();
                    M.Field<ToolStripMenuItem>(w, "connectMountToolStripMenuItem").PerformClick();
                    var scope = new Telescope("ASCOM.Simulator.Telescope");
                    double ra = scope.RightAscension;
                    // OnMouseDown is protected on Control, so it is invoked by reflection to
                    // deliver a right click at (640, 480) on the live image, as a user click
                    // would.
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(Ui.Find<PictureBox>(w, "PictureBox"), new object[] { new MouseEventArgs(MouseButtons.Right, 1, 640, 480, 0) });
                    SetField(w, "DigitalSampling", 1f);

                    guide.Checked = true;
                    // The phase-correlation window must be visible as soon as the box is ticked,
                    // without pumping.
                    Assert.True(M.Field<Form>(w, "PhaseCorrGuidingWin").Visible);
                    // The reference is taken, then correlated once with itself.
                    Assert.True(Ui.PumpUntil(() => M.Field<long>(w, "LastGuidingTick") != 0), "no reference taken");
                    // Once the first reference exists, ReferenceBMP is replaced by a patch taken
                    // at x = 394 and y = 224, which is 10 pixels further along x than along y from
                    // the click point minus 256. This moves the reference on one axis only.
                    SetField(w, "ReferenceBMP", Calculations.m_ExtractFFTBMPFromBMP(M.Field<Bitmap>(w, "GuidingBMP"), 640 - 256 + 10, 480 - 256));
                    // RightAscension is in hours, so 0.5 / 3600 is half a second of RA. Any change
                    // larger than that counts as the correcting pulse.
                    Assert.True(Ui.PumpUntil(() => Math.Abs(scope.RightAscension - ra) > 0.5 / 3600), "no RA pulse");
                }
                finally
                {
                    // Unticking stops guiding. The thread is given up to 5 s to end before M.End
                    // tears the window down.
                    guide.Checked = false;
                    Thread thread = M.Field<Thread>(w, "GuidingThread");
                    if (thread != null) thread.Join(5000);
                    M.End(w);
                }
            }
        }
    }
}
