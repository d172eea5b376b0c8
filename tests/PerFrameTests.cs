using System.Collections.Generic;
using System.Threading;
using SyreMex;
using Xunit;

namespace Tests
{
    /// <summary>SyreMex's per-frame tools and the seeing monitor window.</summary>
    public class PerFrameTests
    {
        static ImageCam Frame(byte pixel, int raw)
        {
            // 2 x 1 mono frame: 8-bit Buffer and 16-bit little-endian Rawbuffer
            byte[] rawbuffer = { (byte)(raw % 256), (byte)(raw / 256), (byte)(raw % 256), (byte)(raw / 256) };
            return new ImageCam(2, 1, new byte[] { pixel, pixel }, null, false, rawbuffer, "14", "12", "2026", "21", "30", "00", "0000", raw.ToString());
        }

        [Fact]
        public void StackingAveragesTheStoredFramesAsOnImageReadyFeedsIt()
        {
            Image_Stacking stacking = new Image_Stacking(3);
            // The camera reuses its frame object: the stack must keep its own copies.
            ImageCam camera = Frame(10, 1000);
            int[] raws = { 1000, 1300, 2100 };
            byte[] pixels = { 10, 20, 60 };
            ImageCam stacked;
            for (int n = 0; n < 3; n++)
            {
                camera.Buffer[0] = camera.Buffer[1] = pixels[n];
                camera.Rawbuffer[0] = camera.Rawbuffer[2] = (byte)(raws[n] % 256);
                camera.Rawbuffer[1] = camera.Rawbuffer[3] = (byte)(raws[n] / 256);
                Assert.False(stacking.StackFull);
                stacking.m_StackingStoreImage(camera);
            }
            Assert.True(stacking.StackFull);
            stacked = stacking.m_StackingStackImages();
            stacking.m_StackingFlushArray();
            Assert.False(stacking.StackFull);

            Assert.Equal(new byte[] { 30, 30 }, stacked.Buffer);
            Assert.Equal(1467, stacked.Rawbuffer[0] + 256 * stacked.Rawbuffer[1]);
            Assert.Equal(2, stacked.Width);
            Assert.NotSame(camera.Buffer, stacked.Buffer);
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
