#region Namespace 

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Net;
using System.Windows.Forms;

// Calculations
using System.Threading;


// Camera



//timecorrection
using Microsoft.VisualBasic;

using System.Diagnostics.Eventing;

using ImageProcessor;
using DisplayProcessor;



#if Alvium
    using VimbaNET;
#endif
#if Atik
    using atcorecs;
#endif
#if QHY
    using UniControl.NET;
    using UniTransform.NET;
#endif
#if Basler
    using PylonC.NET;
#endif
#if BaslerGigE
    using PylonC.NET;
#endif
#if FLIR
    using FlyCapture2Managed;
#endif
#if FLIRGigE
    using FlyCapture2Managed;
#endif

#endregion

namespace SyreMex
{
    public partial class MainWindow : Form
    {

        #region variables

        // Acquisition timing
        public delegate void ClockOptimizationReadyEventHandler();


        #region Variables for image and calculations

        public struct TAOIStruct
        {
            public int TAIOX;
            public Int64 TAOIWidth;
            public Int64 TAOIHeight;
            public int TAOIY;
            public int TAOIStride;
            public bool TAOI;
            public bool TAOIHasBeenRedefined;
            public int TAOIcount;
            public Int64 TAOMax; 
        };

        #endregion

        #region "Flags"

        internal struct MEMORYSTATUSEX
        {
            internal uint dwLength;
            internal uint dwMemoryLoad;
            internal ulong ullTotalPhys;
            internal ulong ullAvailPhys;
            internal ulong ullTotalPageFile;
            internal ulong ullAvailPageFile;
            internal ulong ullTotalVirtual;
            internal ulong ullAvailVirtual;
            internal ulong ullAvailExtendedVirtual;
        }

        #endregion


        public delegate void SequenceUpdateStatusEventHandler();
        public class WebDownload : WebClient
        {
            /// <summary>
            /// Time in milliseconds
            /// </summary>
            public int Timeout { get; set; }

            public WebDownload() : this(5000) { } // Timeout in milliseconds, default = 5 seconds

            public WebDownload(int timeout)
            {
                this.Timeout = timeout;
            }

            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                if (request != null)
                {
                    request.Timeout = Timeout;
                }
                return request;
            }
        }

        public struct SequenceLine
        {
            public int Exp;
            public int Gain;
            public int Black;
            public float Gamma;
            public int Binning;
            public int Filter_Number;
            public int Clock;
            public bool Activated;
        };


        private struct Optics
        {
            public string Name;
            public float Aperture;
            public float FD;
        }

        internal delegate void m_SaveImage_Delegate(byte[] Rawbuffer, int Width, int Height);


        #endregion


        #region Display

        private void m_DisplayProcessing()
        {
            m_Create8BitBuffer(ref image);

            if (TraceOn)
            {
                m_WriteTracefile("Display thread : 8 bits buffer done");
            }

            // External image processing

            if (displayprocessorActive)
            {
                if (TraceOn)
                {
                    m_WriteTracefile("Display : External ImageProcessing is going to be called !");
                }

                try
                {
                    displayprocessor.ImageFormat = Cameras.a_CameraParameters.PixelFormat;

                    if (image.DisplayBuffer != null)
                    {
                        DisplayProcessor.ImageCam DisplayImage = new DisplayProcessor.ImageCam(image.Width, image.Height, image.DisplayBuffer, null, image.Color, image.Rawbuffer, image.Day, image.Month, image.Year, image.Hour, image.Minute, image.Second, image.Millisecond, image.Ticks);
                        displayprocessor.m_ProcessImage(ref DisplayImage);
                        image.DisplayBuffer = ReflectionCloner.DeepFieldClone<byte[]>(DisplayImage.Buffer);
                    }
                    else
                    {
                        DisplayProcessor.ImageCam BufferImage = new DisplayProcessor.ImageCam(image.Width, image.Height, image.Buffer, null, image.Color, image.Rawbuffer, image.Day, image.Month, image.Year, image.Hour, image.Minute, image.Second, image.Millisecond, image.Ticks);
                        displayprocessor.m_ProcessImage(ref BufferImage);
                        image.Buffer = ReflectionCloner.DeepFieldClone<byte[]>(BufferImage.Buffer);
                    }

                    if (TraceOn)
                    {
                        m_WriteTracefile("OnImageReadyEventCallback : External ImageProcessing has been called !");
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, "Image ready event callback  : Calling external image processor" + Cameras.GetLastErrorMessage());
                }
            }

            m_CreateBitmaps(image, Palette);

            if (TraceOn)
            {
                m_WriteTracefile("Display thread : Bitmap created");
            }

            m_Display();

            if (TraceOn)
            {
                m_WriteTracefile("Display thread : done !");
            }

            // Guiding

            if (GuidingInProgress && !GuidingCalculationInProgress)
            {
                if (NeedFirstCoGforGuiding || DateTime.Now.Ticks - LastGuidingTick > TimeBetweenGuiding)
                {
                    GuidingBMP = m_bitmap.Clone(new Rectangle(0, 0, m_bitmap.Width, m_bitmap.Height), m_bitmap.PixelFormat);
                    GuidingCalculationInProgress = true;
                    GuidingEvent2.Set();
                }
            }

            // Alignment

            if (image != null && AlignementAoIActivated && AlignmentModeActive && !AlignementWindow.ImageReady && image.Buffer != null)
            {
                if (SpecialFunction1 != "StarTrail")
                {
                    try
                    {
                        if (!Cameras.a_CameraParameters.IsColorSensor)
                        {
                            AlignementWindow.Alignment128buffer = m_ExtractBufferArea(image.Buffer, (int)Cameras.a_CameraParameters.AOI_X / 2 - AlignmentImageSize / 2, (int)Cameras.a_CameraParameters.AOI_Y / 2 - AlignmentImageSize / 2, AlignmentImageSize, AlignmentImageSize);
                            AlignementWindow.m_DisplayStoreCenteredImage();
                        }
                        else
                        {
                            AlignmentBMPForColorExtraction = m_bitmap.Clone(new Rectangle((int)Cameras.a_CameraParameters.AOI_X / 2 - AlignmentImageSize / 2, (int)Cameras.a_CameraParameters.AOI_Y / 2 - AlignmentImageSize / 2, AlignmentImageSize, AlignmentImageSize), m_bitmap.PixelFormat);
                            AlignementWindow.Alignment128buffer = BitmapFactory.m_ExtractGreenLayerBufferFromBMP(AlignmentBMPForColorExtraction);
                            AlignementWindow.m_DisplayStoreCenteredImage();
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "m_DisplayThread : Alignment mode standard " + Cameras.GetLastErrorMessage());
                    }
                }
                else
                {
                    try
                    {
                        if (AlignementWindow.RecenterRequest)
                        {
                            GravitySeuil = MinHisto + StabilizationThreshold;
                            Calculations.m_GetBarycentre(TAOIData, image, 0, GravitySeuil, (int)Cameras.a_CameraParameters.Width, ref GravityReferenceAcquired, ref GravityNewImage, ref GravityX, ref GravityY, ref GravityReferenceX, ref GravityReferenceY);
                            AlignementWindow.RecenterRequest = false;
                            SkipAlignment = true;
                        }

                        if (AlignementWindow.SaveCameraConfRequested)
                        {
                            Cameras.m_SaveCameraParameters(CameraSelectedIndex, directory + "\\Seeing_Monitor_");
                            AlignementWindow.SaveCameraConfRequested = false;
                        }

                        AlignementWindow.Alignment128buffer = m_ExtractBufferArea(image.Buffer, GravityX - AlignmentImageSize / 2, GravityY - AlignmentImageSize / 2, AlignmentImageSize, AlignmentImageSize);
                        AlignementWindow.Skip = SkipAlignment;
                        SkipAlignment = false;
                        AlignementWindow.m_DisplayStoreCenteredImage();
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "m_DisplayThread : Alignment mode Startrails " + Cameras.GetLastErrorMessage());
                    }
                }
            }
        }

        #endregion


    }
}
