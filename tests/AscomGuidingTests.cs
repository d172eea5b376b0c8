using System;
using System.Diagnostics;
using System.Drawing;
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
        /// <summary>
        /// Mount as the menu items and the guiding thread use it: choose, connect, guide rate,
        /// a 400 ms west pulse that lasts 400 ms and moves the mount, then disconnect.
        /// </summary>
        [Fact]
        public void MountConnectsAndPulseGuides()
        {
            var mount = new AscomMount();
            string name = mount.ChooseMount();
            Assert.NotEqual("", name);
            Assert.True(mount.ConnectionMount());
            Assert.True(mount.MountConnected && mount.HasMountPulseGuide());
            mount.MountSetGuidingSpeed();
            var scope = new Telescope(name);
            double ra = scope.RightAscension, dec = scope.Declination;

            mount.MountMove(4, 400);
            Assert.True(mount.IsPulseGuilding());
            Thread.Sleep(600);
            Assert.False(mount.IsPulseGuilding());
            // 15"/s for 0.4 s = 6" = 0.4 s of time, westwards (RA decreases)
            Assert.Equal(-0.4 / 3600, scope.RightAscension - ra, 6);
            Assert.Equal(dec, scope.Declination, 9);

            Assert.True(mount.Deconnectionmount());
            Assert.False(mount.MountConnected);
            Assert.False(mount.Connected);
        }

        /// <summary>
        /// Focuser: absolute move, then a relative move inwards with backlash compensation,
        /// both ending on the asked position; temperature read; disconnect.
        /// </summary>
        [Fact]
        public void FocuserConnectsAndMoves()
        {
            var focuser = new AscomFocuser();
            Assert.NotEqual("", focuser.ChooseFocuser());
            Assert.True(focuser.ConnectionFocuser());
            Assert.True(focuser.IsConnectedFocuser() && focuser.FocuserAbsolute);
            int start = focuser.GetFocuserPresentPosition();
            focuser.BacklashComp = 50;

            Assert.True(focuser.MoveFocuserToPositionAbsolute(30000));
            Assert.Equal(30000, focuser.GetFocuserPresentPosition());
            focuser.MoveFocuserToPositionRelative(-200);
            Assert.Equal(29800, focuser.GetFocuserPresentPosition());
            Assert.InRange(focuser.GetFocusertemp(), -20.0, 40.0);
            // Out of the focuser's range: false, and the driver's message is kept
            Assert.False(focuser.MoveFocuserToPositionAbsolute(200000));
            Assert.Contains("200000", focuser.LastException);
            // Back where it was: the simulated camera's sky is focused by this focuser.
            Assert.True(focuser.MoveFocuserToPositionAbsolute(start));

            Assert.True(focuser.DeconnectionFocuser());
            Assert.False(focuser.FocuserConnected || focuser.IsConnectedFocuser());
        }

        /// <summary>
        /// Filter wheel: connecting before a wheel is chosen fails with the reason kept; after
        /// choosing, names, offsets and the present filter are read.
        /// </summary>
        [Fact]
        public void FilterWheelConnectsAndListsFilters()
        {
            var wheel = new AscomFilterWheel();
            Assert.False(wheel.Connection());
            Assert.NotEqual("", wheel.LastException);

            Assert.NotEqual("", wheel.Choose());
            Assert.True(wheel.Connection());
            Assert.True(wheel.Connected);
            string[] names = wheel.GetNames();
            Assert.Equal(names.Length, wheel.GetOffsets().Length);
            Assert.Equal(names[wheel.GetPresentPosition()], wheel.GetPresentPositionName());
            Assert.True(wheel.Deconnection());
            Assert.False(wheel.Connected);
        }

        /// <summary>Autofocus fit: scores along a Gaussian give back its peak and variance.</summary>
        [Fact]
        public void GaussianFitFindsThePeakOfTheScores()
        {
            double[] positions = new double[11], scores = new double[11];
            for (int k = 0; k < 11; k++)
            {
                positions[k] = 4500 + 100 * k;
                scores[k] = 1e6 * Calculations.GaussianLaw(positions[k], 5130, 250);
            }
            double average = 0, sigma = 0;
            Calculations.GaussianFitFast(positions, scores, ref average, ref sigma);
            Assert.Equal(5130, average, 3);
            Assert.Equal(250, Math.Sqrt(sigma), 3);
        }

        // A 8-bit star field: background 10, Gaussian stars, all moved by (dx, dy).
        private static byte[] StarField(int w, int h, int dx, int dy)
        {
            int[,] stars = { { 300, 280, 200 }, { 150, 120, 120 }, { 480, 400, 90 }, { 220, 430, 160 }, { 400, 150, 70 } };
            byte[] frame = new byte[w * h];
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    double v = 10;
                    for (int s = 0; s < stars.GetLength(0); s++)
                    {
                        double rx = i - stars[s, 0] - dx, ry = j - stars[s, 1] - dy;
                        v += stars[s, 2] * Math.Exp(-(rx * rx + ry * ry) / 8.0);
                    }
                    frame[j * w + i] = (byte)Math.Min(255, v);
                }
            return frame;
        }

        /// <summary>
        /// Two frames with the star field moved by (6, -4): the centre of gravity in a TAoI
        /// around one star moves by (6, -4); the phase correlation of the 512 x 512 areas around
        /// the mark on the displayed bitmaps gives the correction (-6, 4).
        /// </summary>
        [Fact]
        public void CentreOfGravityAndPhaseCorrelationMeasureTheShift()
        {
            const int w = 640, h = 560;
            byte[] first = StarField(w, h, 0, 0), second = StarField(w, h, 6, -4);

            var taoi = new MainWindow.TAOIStruct { TAOI = true, TAIOX = 260, TAOIY = 240, TAOIWidth = 80, TAOIHeight = 80 };
            bool reference = false, newImage = false;
            int x0 = 0, y0 = 0, x1 = 0, y1 = 0, refX = 0, refY = 0;
            Calculations.m_GetBarycentre(taoi, new ImageCam(w, h, first, null, false, null, null, null, null, null, null, null, null, null),
                0, 30, w, ref reference, ref newImage, ref x0, ref y0, ref refX, ref refY);
            Assert.Equal(new[] { 300, 280, 300, 280 }, new[] { x0, y0, refX, refY });
            Calculations.m_GetBarycentre(taoi, new ImageCam(w, h, second, null, false, null, null, null, null, null, null, null, null, null),
                0, 30, w, ref reference, ref newImage, ref x1, ref y1, ref refX, ref refY);
            Assert.Equal(new[] { 6, -4 }, new[] { x1 - x0, y1 - y0 });
            Assert.Equal(new[] { 300, 280 }, new[] { refX, refY });

            Bitmap firstBmp = null, secondBmp = null;
            BitmapFactory.CreateBitmap(ref firstBmp, w, h, false, 0);
            BitmapFactory.UpdateBitmap(firstBmp, first, w, h, false);
            BitmapFactory.CreateBitmap(ref secondBmp, w, h, false, 0);
            BitmapFactory.UpdateBitmap(secondBmp, second, w, h, false);
            int markX = 310, markY = 280, dx = 0, dy = 0;
            Bitmap referenceArea = Calculations.m_ExtractFFTBMPFromBMP(firstBmp, markX - 256, markY - 256);
            Bitmap currentArea = Calculations.m_ExtractFFTBMPFromBMP(secondBmp, markX - 256, markY - 256);
            Calculations.m_PhaseCorrelationShift(referenceArea, currentArea, ref dx, ref dy);
            Assert.Equal(new[] { -6, 4 }, new[] { dx, dy });
        }
    
        static FieldInfo Field(string name)
        {
            return typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
        }

        static void MenuClick(MainWindow w, string name)
        {
            var item = (ToolStripItem)Field(name).GetValue(w);
            typeof(ToolStripItem).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, new object[] { EventArgs.Empty });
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
                    MenuClick(w, "chooseMountToolStripMenuItem");
                    MenuClick(w, "connectMountToolStripMenuItem");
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
                    MenuClick(w, "chooseFocuserToolStripMenuItem");
                    MenuClick(w, "connectFocuserToolStripMenuItem");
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

                    // Disconnected: the polling thread's next reads answer 0 (the failure kept in
                    // LastException) instead of throwing out of the thread, and the thread ends.
                    MenuClick(w, "connectFocuserToolStripMenuItem");
                    Assert.True(((Thread)Field("FocuserTickThread").GetValue(w)).Join(5000), "focuser polling still running");
                    Assert.Equal(0, (int)Field("FocuserCurrentPos").GetValue(w));
                    Assert.NotEqual("", focuser.LastException);
                }
                finally
                {
                    harmony.UnpatchAll("tests.autofocus");
                    if (((AscomFocuser)Field("Ascom_Focuser").GetValue(w)).FocuserConnected) MenuClick(w, "connectFocuserToolStripMenuItem");
                    SyreMexMainWindowTests.End(w);
                }
            }
        }
    }
}
