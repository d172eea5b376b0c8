using System.Threading;
using SyreMex;
using Xunit;

namespace Tests
{
    public class PylonCameraTests
    {
        /// <summary>
        /// The Basler driver on the PylonC.NET stand-in, driven the way the main window does:
        /// events subscribed, open (parameters read when the device reports it is open), AoI and
        /// pixel depth set, continuous grab, then the frame fetched and released on ImageReady;
        /// then stopped and restarted in another pixel format.
        /// </summary>
        [Fact]
        public void ContinuousShotDeliversAFrameOfTheSetSizeAndPixelFormat()
        {
            using (var dir = new Ui.TempFolder())
            {
                GenCamera cameras = new Camera();
                var ready = new ManualResetEvent(false);
                cameras.ExceptionEvent += () => { };
                cameras.LostFrameEvent += () => { };
                cameras.GrabTimeOutEvent += () => { };
                cameras.GrabErrorEvent += () => { };
                cameras.DeviceOpenedEvent += () => cameras.m_GetCameraParameters(0);
                cameras.ImageReadyEvent += () => ready.Set();

                cameras.m_InitializeCameraControl();
                cameras.m_Open(0);
                Assert.Equal(1280, cameras.a_CameraParameters.SensorWidth);
                cameras.m_Set_AOI_X(0, 320);
                cameras.m_Set_AOI_Y(0, 240);
                cameras.m_SetPixelDepth(0, 12);
                cameras.ContinuousShot();
                try
                {
                    Assert.True(ready.WaitOne(5000), "no frame");
                    ImageCam image = cameras.GetCurrentImage();
                    Assert.Equal(cameras.a_CameraParameters.AOI_X, image.Width);
                    Assert.Equal(cameras.a_CameraParameters.AOI_Y, image.Height);
                    Assert.Equal(320 * 240, image.Width * image.Height);
                    Assert.Equal("Mono12", cameras.a_CameraParameters.PixelFormat);
                    Assert.Equal(320 * 240 * 2, image.Rawbuffer.Length);
                    Assert.Equal(320 * 240, image.Buffer.Length);
                    Assert.False(image.Color);
                    Assert.True(cameras.ReleaseImage());

                    // Stopped, set to 8 bits and restarted: frames come straight from the stream buffer.
                    cameras.Stop();
                    Thread.Sleep(200);
                    cameras.m_SetPixelDepth(0, 8);
                    ready.Reset();
                    cameras.ContinuousShot();
                    Assert.True(ready.WaitOne(5000), "no frame after restart");
                    image = cameras.GetCurrentImage();
                    Assert.Equal("Mono8", cameras.a_CameraParameters.PixelFormat);
                    Assert.Equal(320 * 240, image.Buffer.Length);
                    Assert.Null(image.Rawbuffer);
                }
                finally
                {
                    cameras.Stop();
                    // The simulated camera keeps its settings like a real one: give the next test the full sensor.
                    cameras.m_Set_AOI_X(0, 1280);
                    cameras.m_Set_AOI_Y(0, 960);
                    cameras.Close();
                }
            }
        }
    }
}
