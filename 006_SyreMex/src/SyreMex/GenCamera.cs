using System;
using System.IO;

namespace SyreMex
{
    /// <summary>
    /// Common base of the camera drivers (Camera for Basler, CameraPGR for FLIR/Point Grey). The
    /// main window holds one instance as Cameras and talks to the driver only through these
    /// members. Events are parameterless: a handler reads what it needs (ExceptionMessage,
    /// GetCurrentImage...) from the camera.
    /// </summary>
    public abstract class GenCamera
    {
        public delegate void GrabTimeOutEventHandler();
        public delegate void DeviceOpenedEventHandler();
        public delegate void DeviceClosingEventHandler();
        public delegate void DeviceClosedEventHandler();
        public delegate void GrabbingStartedEventHandler();
        public delegate void ImageReadyEventHandler();
        public delegate void GrabbingStoppedEventHandler();
        public delegate void GrabErrorEventHandler();
        public delegate void DeviceRemovedEventHandler();
        public delegate void NewDeviceConnectedEventHandler();
        public delegate void MainWindowSaturationEventHandler();
        public delegate void LostFrameEventHandler();
        public delegate void ExceptionEventHandler();
        public delegate void LogEventHandler();

        public abstract event GrabTimeOutEventHandler GrabTimeOutEvent;
        public abstract event DeviceOpenedEventHandler DeviceOpenedEvent;
        public abstract event DeviceClosingEventHandler DeviceClosingEvent;
        public abstract event DeviceClosedEventHandler DeviceClosedEvent;
        public abstract event GrabbingStartedEventHandler GrabbingStartedEvent;
        public abstract event ImageReadyEventHandler ImageReadyEvent;
        public abstract event GrabbingStoppedEventHandler GrabbingStoppedEvent;
        public abstract event GrabErrorEventHandler GrabErrorEvent;
        public abstract event DeviceRemovedEventHandler DeviceRemovedEvent;
        public abstract event NewDeviceConnectedEventHandler NewDeviceConnectedEvent;
        public abstract event MainWindowSaturationEventHandler MainWindowSaturationEvent;
        public abstract event LostFrameEventHandler LostFrameEvent;
        public abstract event ExceptionEventHandler ExceptionEvent;
        public abstract event LogEventHandler LogEvent;

        /// <summary>Ranges and current values of the opened camera, filled by m_GetCameraParameters and the setters.</summary>
        public CameraParameters a_CameraParameters = new CameraParameters();
        /// <summary>Set before each ExceptionEvent so the handler can read it.</summary>
        public string ExceptionMessage = "";
        public int BufferPurgeCounter;
        public int BufferPurgeMax;
        public int BufferUsed;
        public bool GrabInProgress;
        public bool ProgressBarActive;
        /// <summary>DateTime.Now.Ticks at the start of the current exposure.</summary>
        public long ExposureStartTick;
        /// <summary>When true, Grab opens the statistics window (m_DisplayStats).</summary>
        public bool SeeGrabStats;
        public bool HotPixelActivated;
        public int HotPixelNumbers;
        /// <summary>Absolute sensor coordinates {x, y} of the hot pixels.</summary>
        public int[][] HotPixels;

        /// <summary>
        /// Appends a time-stamped entry to exceptions_log.txt in the working folder; a failed
        /// write is ignored.
        /// </summary>
        public void m_WriteException(string text)
        {
            try
            {
                using (StreamWriter log = new StreamWriter("exceptions_log.txt", true))
                {
                    DateTime now = DateTime.Now;
                    log.WriteLine("Exception added : " + now.Year + "-" + now.Month + "-" + now.Day + " / " + now.Hour + ":" + now.Minute + ":" + now.Second + ":" + now.Millisecond);
                    log.WriteLine(text);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pixel index inside the current AoI of the absolute sensor pixel (x, y), or -1 when the
        /// pixel lies outside the AoI.
        /// </summary>
        protected long m_GetAoIOffsetFromAbsolute(long x, long y)
        {
            long ax = x - a_CameraParameters.AoI_PosX;
            long ay = y - a_CameraParameters.AoI_PosY;
            if (ax < 0 || ay < 0 || ax >= a_CameraParameters.AOI_X || ay >= a_CameraParameters.AOI_Y)
            {
                return -1;
            }
            return ay * a_CameraParameters.AOI_X + ax;
        }

        public virtual bool m_IsCameraAvailable(int CameraIndex)
        {
            return false;
        }

        public abstract void Close();
        public abstract void ContinuousShot();
        public abstract ImageCam GetCurrentImage();
        public abstract string GetLastErrorMessage();
        public abstract void HandleMessage(int wParam, int lParam);
        public abstract void m_DisableExternalTriggerMode();
        public abstract void m_DisplayStats();
        public abstract double m_GetBandwidth(int CameraIndex);
        public abstract double m_GetBufferUnderun(int CameraIndex);
        public abstract int m_GetCameraBlack(int CameraIndex);
        public abstract void m_GetCameraParameters(int CameraIndex);
        public abstract float m_GetCameraTemp(int CameraIndex, out double CurrentTarget);
        public abstract string m_GetFanStatus(int CameraIndex);
        public abstract int m_GetOptimalPixelClock(int CameraIndex);
        public abstract double m_GetPixelClock(int CameraIndex);
        public abstract void m_GetPixelClockLimits(int CameraIndex);
        public abstract void m_Initialize_Messages();
        public abstract void m_InitializeCameraControl();
        public abstract bool m_LoadCameraParameters(int CameraIndex);
        public abstract void m_Open(uint index);
        public abstract bool m_SaveCameraParameters(int CameraIndex, string FilepathName);
        public abstract void m_Set_AOI_Rectangle();
        public abstract void m_Set_AOI_X(int CameraIndex, long AOI_X);
        public abstract void m_Set_AOI_Y(int CameraIndex, long AOI_Y);
        public abstract void m_Set_BinningX(int CameraIndex, long BinX);
        public abstract void m_Set_BinningY(int CameraIndex, long BinY);
        public abstract void m_SetAdditionnalBoolFeature1(int CameraIndex, bool Value);
        public abstract void m_SetAlternateGain(int CameraIndex, int Gain);
        public abstract void m_SetBlack(int CameraIndex, long Black);
        public abstract void m_SetBlackReference(int CameraIndex, bool value);
        public abstract void m_SetCameraFan(int CameraIndex, int FanSpeed);
        public abstract void m_SetCameraTemp(int CameraIndex, float TargetTemp, int Parameter2);
        public abstract void m_SetColorWB(long WB_R, long WB_G, long WB_B);
        public abstract void m_SetDisableExposureAuto(int CameraIndex);
        public abstract void m_SetEnableExposureAuto(int CameraIndex);
        public abstract void m_SetExposure(int CameraIndex, float Exposure);
        public abstract void m_SetExternalOutputTriggerExposureActive();
        public abstract void m_SetExternalOutputTriggerSoftwareTrigger();
        public abstract void m_SetExternalTriggerMode(int Count, bool TriggerMode);
        public abstract void m_SetExternalTriggerOff();
        public abstract void m_SetExternalTriggerOn();
        public abstract void m_SetFixedPatternCorrection(int CameraIndex, bool Value, int mode);
        public abstract void m_SetFrameRate(int CameraIndex, float FrameRate);
        public abstract void m_SetFrameRateEnabled(int CameraIndex, bool FrameRateEnabled);
        public abstract void m_SetGain(int CameraIndex, long Gain);
        public abstract void m_SetGamma(int CameraIndex, float Gamma);
        public abstract void m_SetGammaOnOff(int CameraIndex, bool Gamma_On);
        public abstract void m_SetHotPixelCorrection(int CameraIndex, bool Value, int Mode);
        public abstract void m_SetIDSShutterMode(int CameraIndex, int ShutterMode);
        public abstract void m_SetJumboFrames(int CameraIndex, bool value);
        public abstract void m_SetLogMode(int CameraIndex, bool Mode);
        public abstract void m_SetLogValue(int CameraIndex, int Value);
        public abstract void m_SetNUC(int CameraIndex, int Value);
        public abstract void m_SetPixelClock(int CameraIndex, int PixelClock, bool sens);
        public abstract void m_SetPixelDepth(int CameraIndex, int PixelDepth);
        public abstract void m_SetPixelDepthMono8(int CameraIndex);
        public abstract void m_SetReverseX(int CameraIndex, bool value);
        public abstract void m_SetThroughputLimit(int CameraIndex, int Limit);
        public abstract void m_UpdateResultingFrameRate(int CameraIndex);
        public abstract void OneShot();
        public abstract bool ReleaseImage();
        public abstract void Stop();
    }
}
