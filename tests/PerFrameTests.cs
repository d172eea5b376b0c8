using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SyreMex;
using Xunit;

namespace Tests
{
    /// <summary>SyreMex's per-frame tools and the seeing monitor window.</summary>
    public class PerFrameTests
    {
        /// <summary>A pixel's level: 16-bit from the Rawbuffer of a 12-bit frame, else 8-bit.</summary>
        static int Level(ImageCam frame, int i)
        {
            return frame.Rawbuffer == null ? frame.Buffer[i] : frame.Rawbuffer[2 * i] + 256 * frame.Rawbuffer[2 * i + 1];
        }

        /// <summary>RMS difference of neighbouring pixels over 100 x 100 pixels in the middle of the planet.</summary>
        static double Noise(ImageCam frame)
        {
            double sum = 0;
            for (int y = 430; y < 530; y++)
                for (int x = 590; x < 690; x++)
                    sum += Math.Pow(Level(frame, y * frame.Width + x + 1) - Level(frame, y * frame.Width + x), 2);
            return Math.Sqrt(sum / 10000);
        }

        /// <summary>
        /// The window's next frame after the given one that is a stack: one of its first 32
        /// pixels, the bits of the frame number (see below), is neither 0 nor full scale.
        /// </summary>
        static ImageCam Stack(MainWindow w, ImageCam after)
        {
            ImageCam image = null;
            Assert.True(Ui.PumpUntil(() => (image = SyreMexMainWindowTests.Field<ImageCam>(w, "image")) != null && image != after
                && Enumerable.Range(0, 32).Any(i => Level(image, i) % (image.Rawbuffer == null ? 255 : 4095) != 0)
                && (after == null || Enumerable.Range(0, 32).Any(i => Level(image, i) != Level(after, i))), 20000), "no new stack");
            return image;
        }

        /// <summary>
        /// Stacking ticked on the live 8-bit or 12-bit frames of the simulated camera, with
        /// StackSize=3: the frames that go on are averages of three, and each stack is followed
        /// by a new one. The camera writes each frame's number in bits over its first 32 pixels
        /// (0 or full scale), which three frames average to thirds of full scale; the noise on
        /// the planet falls by the square root of 3.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StackingAveragesTheStoredFramesAsOnImageReadyFeedsIt(bool twelveBits)
        {
            using (var dir = new Ui.TempFolder())
            {
                File.WriteAllText(dir.File("SyreMex.ini"), "[GeneralConfiguration]\nCamera_Supplier=Basler\n" + SyreMexMainWindowTests.Sections + "StackSize=3\n");
                MainWindow w = new MainWindow();
                w.Show();
                try
                {
                    Ui.Find<CheckBox>(w, "PixelDepth_checkBox").Checked = twelveBits;
                    Ui.Find<CheckBox>(w, "Stream_Preview_Checkbox").Checked = true;
                    ImageCam frame = null;
                    Assert.True(Ui.PumpUntil(() => (frame = SyreMexMainWindowTests.Field<ImageCam>(w, "image")) != null), "no frame");
                    Assert.Equal(twelveBits, frame.Rawbuffer != null);
                    double noise = Noise(frame);

                    CheckBox stacking = Ui.Find<CheckBox>(w, "Stacking_Checkbox");
                    Assert.True(stacking.Enabled);
                    stacking.Checked = true;
                    ImageCam stack = Stack(w, null);
                    for (int i = 0; i < 32; i++)
                        Assert.Equal(0, Level(stack, i) % (twelveBits ? 1365 : 85));
                    Assert.InRange(Noise(stack) / noise, 0.5, 0.66);
                    Stack(w, stack);
                }
                finally
                {
                    if (twelveBits) SyreMexMainWindowTests.PixelDepth(w, false);
                    SyreMexMainWindowTests.End(w);
                }
            }
        }

        [Fact]
        public void MonitorWindowHandsOnTheDeviceSeeingValues()
        {
            int period = SSM.SeeingMonitor.Period;
            SSM.SeeingMonitor.Period = 20;
            try
            {
                using (MonitorWindow window = new MonitorWindow())
                {
                    List<double> values = new List<double>();
                    bool connected = false, disconnected = false;
                    AutoResetEvent got = new AutoResetEvent(false);
                    window.SSMConnectedEvent += () => connected = true;
                    window.SSMDisconnectedEvent += () => disconnected = true;
                    window.SSMNewValueEvent += () => { lock (values) values.Add(window.Lastseeing); got.Set(); };

                    SSM.SeeingMonitor.Queue(3.2, 1.4);
                    Ui.Click(window, "Connect_Button");
                    Assert.True(connected);
                    while (true)
                    {
                        Assert.True(got.WaitOne(5000));
                        lock (values) if (values.Count >= 2) break;
                    }
                    Ui.Click(window, "Disconnect_Button");
                    Assert.True(disconnected);
                    Assert.Equal(new[] { 3.2, 1.4 }, values.GetRange(0, 2));
                    int count = values.Count;
                    Thread.Sleep(100);
                    Assert.Equal(count, values.Count); // no value after disconnecting
                }
            }
            finally { SSM.SeeingMonitor.Period = period; }
        }
    }
}
