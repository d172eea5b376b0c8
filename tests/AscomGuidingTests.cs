using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using ASCOM.DriverAccess;
using HarmonyLib;
using SyreMex;
using Xunit;

namespace Tests
{
    public class AscomGuidingTests
    {
        static FieldInfo Field(string name)
        {
            return typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
        }

        /// <summary>
        /// In the running program: mount chosen and connected from its menu, live preview,
        /// centre-of-gravity guiding started from its checkbox. Once the reference is taken it is
        /// moved 10 pixels right (the star now lies 10 pixels left of it): the guiding thread sends
        /// RA+ pulses (west, 667 ms at 1"/pixel) and no Dec pulse.
        /// </summary>
        [Fact]
        public void GuidingSendsThePulseThatCorrectsTheShift()
        {
            using (var dir = new Ui.TempFolder())
            {
                File.WriteAllText(dir.File("SyreMex.ini"), "[GeneralConfiguration]\nCamera_Supplier=Basler\n" + SyreMexMainWindowTests.Sections);
                MainWindow w = new MainWindow();
                w.Show();
                CheckBox preview = Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox");
                CheckBox guide = Ui.Find<CheckBox>(w, "Autoguide_checkBox");
                try
                {
                    preview.Checked = true;
                    SyreMexMainWindowTests.MenuClick(w, "chooseMountToolStripMenuItem");
                    SyreMexMainWindowTests.MenuClick(w, "connectMountToolStripMenuItem");
                    Assert.Equal("Mount connected : ASCOM.Simulator.Telescope", Ui.Find<Label>(w, "StatusMountConnected_name_Label").Text);
                    Assert.True(guide.Enabled);
                    var scope = new Telescope("ASCOM.Simulator.Telescope");
                    double ra = scope.RightAscension, dec = scope.Declination;

                    Field("DigitalSampling").SetValue(w, 1f);
                    Field("ASCOMMinimumGuiding").SetValue(w, true);
                    guide.Checked = true;
                    Assert.True(Ui.PumpUntil(() => !(bool)Field("NeedFirstCoGforGuiding").GetValue(w)), "no reference taken");
                    Assert.NotEqual(0, (int)Field("StartGuidingXCoordinate").GetValue(w));
                    Field("StartGuidingXCoordinate").SetValue(w, (int)Field("StartGuidingXCoordinate").GetValue(w) + 10);
                    Assert.True(Ui.PumpUntil(() => scope.RightAscension < ra - 0.5 / 3600), "no west pulse");
                    Assert.Equal(dec, scope.Declination, 9);
                }
                finally
                {
                    guide.Checked = false;
                    // The last pulse ends before the next test uses the mount.
                    var thread = (Thread)Field("GuidingThread").GetValue(w);
                    if (thread != null) thread.Join(5000);
                    var cog = (Form)Field("CoG_GuidingWin").GetValue(w);
                    if (cog != null) cog.Close();
                    SyreMexMainWindowTests.End(w);
                }
            }
        }

        static bool NoBox(ref DialogResult __result) { __result = DialogResult.OK; return false; }

        /// <summary>
        /// Autofocus from its button on the live image, with the sweep from SyreMex.ini (5 steps
        /// of 100 from 60 past the simulated sky's best focus) and no output folder set, focuser
        /// polling on: the run file lands in the working folder's "sequences" with one scored
        /// line per step and the fit, and the focuser ends within a step of best focus. The "best
        /// focus" box is answered OK.
        /// </summary>
        [Fact]
        public void AutofocusButtonFindsTheBestFocusAndWritesTheRunFile()
        {
            using (var dir = new Ui.TempFolder())
            {
                File.WriteAllText(dir.File("SyreMex.ini"), "[GeneralConfiguration]\nCamera_Supplier=Basler\nDirectory=\n[AutofocusConfiguration]\nSteps=5\nStepSize=100\nStackSize=3\n[ASCOMConfiguration]\nFocuserStats=On\n" + SyreMexMainWindowTests.Sections);
                var harmony = new Harmony("tests.autofocus");
                harmony.Patch(typeof(MessageBox).GetMethod("Show", new[] { typeof(string) }),
                    prefix: new HarmonyMethod(typeof(AscomGuidingTests).GetMethod(nameof(NoBox), BindingFlags.Static | BindingFlags.NonPublic)));
                MainWindow w = new MainWindow();
                w.Show();
                CheckBox preview = Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox");
                try
                {
                    preview.Checked = true;
                    SyreMexMainWindowTests.MenuClick(w, "chooseFocuserToolStripMenuItem");
                    SyreMexMainWindowTests.MenuClick(w, "connectFocuserToolStripMenuItem");
                    var focuser = (AscomFocuser)Field("Ascom_Focuser").GetValue(w);
                    int best = PylonC.NET.SimulatedSky.BestFocus;
                    Assert.True(focuser.MoveFocuserToPositionAbsolute(best + 60));
                    // The sweep is centred on the position the focuser polling last read.
                    Assert.True(Ui.PumpUntil(() => (int)Field("FocuserCurrentPos").GetValue(w) == best + 60), "focuser position not polled");
                    Ui.Click(w, "Autofocus_button");
                    var thread = (Thread)Field("AutofocusThread").GetValue(w);
                    Assert.True(Ui.PumpUntil(() => !thread.IsAlive, 30000), "autofocus still running");
                    string[] lines = File.ReadAllLines(Directory.GetFiles(dir.File("sequences"), "AutofocusRun_*.txt").Single());
                    int[][] scored = lines.Where(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\d+ ; \d+$")).Select(l => l.Split(';').Select(int.Parse).ToArray()).ToArray();
                    Assert.Equal(5, scored.Length);
                    Assert.Contains(lines, l => l.StartsWith("Gaussian fit. Average : "));
                    // The scores change with the focus, and the focuser ends within a step of the sky's best focus.
                    Assert.True(scored.Max(p => p[1]) > 1.2 * scored.Min(p => p[1]), "the scores do not change with the focus");
                    Assert.InRange(focuser.GetFocuserPresentPosition(), best - 100, best + 100);
                    // The chart window is the UI thread's, whose message loop keeps it drawn.
                    FocusChartWindow chart = Application.OpenForms.OfType<FocusChartWindow>().Single();
                    Assert.False(chart.InvokeRequired);
                    chart.Close();

                    // Disconnected: the polling thread's next reads answer 0 (the failure kept in
                    // LastException) instead of throwing out of the thread, and the thread ends.
                    SyreMexMainWindowTests.MenuClick(w, "connectFocuserToolStripMenuItem");
                    Assert.True(((Thread)Field("FocuserTickThread").GetValue(w)).Join(5000), "focuser polling still running");
                    Assert.Equal(0, (int)Field("FocuserCurrentPos").GetValue(w));
                    Assert.NotEqual("", focuser.LastException);
                }
                finally
                {
                    harmony.UnpatchAll("tests.autofocus");
                    if (((AscomFocuser)Field("Ascom_Focuser").GetValue(w)).FocuserConnected) SyreMexMainWindowTests.MenuClick(w, "connectFocuserToolStripMenuItem");
                    SyreMexMainWindowTests.End(w);
                }
            }
        }
    }
}
