using System.Threading;
using SyreMex;
using Xunit;

namespace Tests
{
    public class PgrCameraTests
    {
        /// <summary>
        /// The FLIR/Point Grey driver on the FlyCapture2Managed stand-in, driven the way the main
        /// window does: events subscribed, open, AoI rectangle and pixel depth set, continuous
        /// grab, then the frame fetched and released on ImageReady.
        /// </summary>
        [Fact]
        public void ContinuousShotDeliversAFrameOfTheSetSizeAndPixelFormat()
        {
            using (var dir = new Ui.TempFolder())
            {
                GenCamera cameras = new CameraPGR();
                var ready = new ManualResetEvent(false);
                cameras.ExceptionEvent += () => { };
                cameras.LostFrameEvent += () => { };
                cameras.GrabTimeOutEvent += () => { };
                cameras.ImageReadyEvent += () => ready.Set();

                cameras.m_Open(0);
                Assert.Equal(1920, cameras.a_CameraParameters.SensorWidth);
                // The AoI centred on the sensor, as the AoI window sets it.
                cameras.a_CameraParameters.AoI_PosX = 640;
                cameras.a_CameraParameters.AoI_PosY = 368;
                cameras.a_CameraParameters.AOI_X = 640;
                cameras.a_CameraParameters.AOI_Y = 464;
                cameras.m_Set_AOI_Rectangle();
                cameras.m_SetPixelDepth(0, 16);
                cameras.ContinuousShot();
                try
                {
                    Assert.True(ready.WaitOne(10000), "no frame");
                    ImageCam image = cameras.GetCurrentImage();
                    Assert.Equal(640, image.Width);
                    Assert.Equal(464, image.Height);
                    Assert.Equal(640 * 464 * 2, image.Rawbuffer.Length);
                    // Mono16, low byte first: 12-bit levels shifted up 4 bits; the planet disc in
                    // the middle is brighter than the sky in the corner.
                    int centre = (232 * 640 + 320) * 2, corner = (460 * 640 + 630) * 2;
                    int centreLevel = image.Rawbuffer[centre] + 256 * image.Rawbuffer[centre + 1];
                    int cornerLevel = image.Rawbuffer[corner] + 256 * image.Rawbuffer[corner + 1];
                    Assert.Equal(0, centreLevel & 15);
                    Assert.True(centreLevel > 4 * cornerLevel + 1000, centreLevel + " vs " + cornerLevel);
                    Assert.True(cameras.ReleaseImage());
                }
                finally
                {
                    cameras.Stop();
                    cameras.Close();
                }
            }
        }
    }
}
