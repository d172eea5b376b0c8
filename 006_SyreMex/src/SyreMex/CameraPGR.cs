/*
 * Drives one FlyCapture2 camera, either USB or GigE, behind the GenCamera interface. It opens the
 * device at bus index 0, reads its limits into a_CameraParameters, applies setting changes and
 * runs a grab loop that queues frames for the application. IsGigE is set while opening and
 * decides, for every later operation, whether the cam or the GigEcam object is used. OneShot and
 * ContinuousShot run Grab on a new thread; Grab calls SetupGrab to program the format and start
 * capture, then copies each retrieved frame into a GrabResult that it appends to m_grabbedBuffers
 * under m_lockObject. Consumers read the oldest entry with GetCurrentImage or GetRawBuffer and
 * drop it with ReleaseImage, while Stop clears m_grabThreadRun and joins the thread. Progress and
 * failures are reported by setting ExceptionMessage and raising ExceptionEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FlyCapture2Managed;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text;

namespace SyreMex
{
    /// <summary>
    /// State here is shared between the caller's thread and the grab thread. m_grabThreadRun is
    /// written by Stop on the caller side and by Grab on its own thread. The frame queue is filled
    /// by Grab and emptied by ReleaseImage from the consumer. LostFrames is reset by the stats
    /// thread and incremented by the grab thread. Only the queue is guarded by m_lockObject.
    /// </summary>
    class CameraPGR: GenCamera
    {
        // PointGrey/FLIR objects and process variables
        private FlyCapture2Managed.ManagedCamera cam;
        /// <summary>
        /// Used only when IsGigE is true; cam is used for USB 2 and USB 3 devices. m_OpenCamera
        /// creates and connects exactly one of the two, so any call that reaches the other object
        /// finds it unassigned.
        /// </summary>
        private FlyCapture2Managed.ManagedGigECamera GigEcam;
        /// <summary>
        /// The most recent ImageCam built by the grab loop. A new instance is created for each
        /// queued frame and stored in that frame's GrabResult, so replacing this field does not
        /// change frames already in the queue.
        /// </summary>
        private ImageCam ImageData;
        protected bool m_converterOutputFormatIsColor = false;  // If true, color conversion is performed
        /// <summary>
        /// The loop condition of Grab. OneShot and ContinuousShot set it before starting the
        /// thread. It is cleared by Stop, by the first queued frame in single-shot mode, and by the
        /// "transfer not started" error branch. m_DisplayStats also polls it, so clearing it closes
        /// the statistics window too.
        /// </summary>
        protected bool m_grabThreadRun = false;
        protected bool m_open = false;
        /// <summary>
        /// When true, Grab clears m_grabThreadRun right after it queues a frame, so the loop ends
        /// after exactly one queued image.
        /// </summary>
        protected bool m_grabOnce = false;
        protected bool m_removed = false;
        protected Thread m_grabThread;
        /// <summary>
        /// Guards m_grabbedBuffers. Every add, remove, clear and read of element 0 in this class
        /// happens inside lock on this object, because the grab thread and the consumer touch the
        /// list concurrently.
        /// </summary>
        protected object m_lockObject;
        /// <summary>
        /// A FIFO of grabbed frames: EnqueueTakenImage appends at the end, and GetCurrentImage,
        /// GetRawBuffer and ReleaseImage all work on index 0, the oldest entry. Entries leave only
        /// through ReleaseImage or CleanUpGrab, which clears the whole list.
        /// </summary>
        protected List<GrabResult> m_grabbedBuffers;
        /// <summary>
        /// The result handed to EnqueueTakenImage, which reads this field instead of a parameter.
        /// The grab loop assigns a fresh GrabResult before each enqueue, so the queued object is
        /// never reused for a later frame.
        /// </summary>
        private GrabResult CurrentgrabResult;
        
        /// <summary>
        /// Thread running m_DisplayStats. Grab starts it when SeeGrabStats is set and no statistics
        /// window is already open.
        /// </summary>
        protected Thread m_StatsDisplay;

        /// <summary>
        /// Sets the first dimension of CamerasInfo. Opening does not use it to choose a camera.
        /// </summary>
        private const uint NUM_DEVICES = 2;
        /// <summary>
        /// Hard cap on queued frames, checked in EnqueueTakenImage. With 50 entries already
        /// waiting, a new frame is counted as lost instead of being queued.
        /// </summary>
        private const uint NUM_BUFFERS = 50;
        /// <summary>
        /// Recomputed on each grab-loop pass from the exposure settings; see the worked values in
        /// Grab.
        /// </summary>
        private uint GrabWaitingDelay;
        private const uint GIGE_PACKET_SIZE = 1500;
        private const uint GIGE_PROTOCOL_OVERHEAD = 36;

        public delegate void GrabTimeOutEventHandler();
        /// <summary>
        /// Raised directly by the grab loop each time RetrieveBuffer fails with the timeout
        /// message, after TimeOut has been incremented.
        /// </summary>
        public override event GenCamera.GrabTimeOutEventHandler GrabTimeOutEvent;


        public uint numDevicesAvail = 0;
        /// <summary>
        /// Counters displayed by m_DisplayStats. BuffersUsed is sampled from the queue size on each
        /// loop pass, LostFrames counts dropped and failed frames, TimeOut counts retrieve timeouts
        /// and GrabError counts frame errors. Grab resets the last three when it starts.
        /// </summary>
        public int BuffersUsed = 0;
        public int LostFrames = 0;
        public int TimeOut = 0;
        public int GrabError = 0;

        protected string m_lastError = "";
        /// <summary>
        /// The per-mode queue limit checked in the grab loop. OneShot sets it to 1 and
        /// ContinuousShot to 100. With 100, the 50-entry cap in EnqueueTakenImage is reached first,
        /// so drops happen there.
        /// </summary>
        protected uint m_numberOfBuffersUsed = 100;
        int BufferPurge = 0;

        /// <summary>
        /// Allocated by Grab as AOI_X*AOI_Y bytes, one byte per pixel whatever the pixel format.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Holds the copied frame bytes, AOI_X*AOI_Y*pixelSize long. The grab loop replaces it with
        /// a new array before every copy, so each queued ImageCam keeps its own data.
        /// </summary>
        private byte[] rawbuffer;

        private uint payloadSize;
        private int bufferIndex; // index of current buffer
        private int nGrabs; // number of total images acquired (count)
        byte min; // min pixel value of each image acquired
        byte max; // max pixel value of each image acquired
        public string[,] CamerasInfo = new string[NUM_DEVICES, 3] ;
        private uint nStreams;
        private bool isAvail;
        private bool isReady;
        /// <summary>
        /// Cleared by CleanUpGrab and by Grab's outer error handler. OnDeviceRemovedEvent reads it
        /// to decide whether a removal is reported while the camera is open. It is volatile because
        /// these threads differ.
        /// </summary>
        public volatile bool GrabInProgress;
        public byte[] image;

        /// <summary>
        /// Set only by m_SetExternalTriggerMode and cleared by m_DisableExternalTriggerMode. When
        /// true, OneShot and ContinuousShot call Grab on the caller's thread, and Grab sets up
        /// capture but skips its retrieve loop.
        /// </summary>
        bool TriggerActive = false;
        /// <summary>
        /// True while m_DisplayStats has its window open. Grab checks it so that repeated grab
        /// starts do not open a second statistics window.
        /// </summary>
        bool StatsWindowsInProgress = false;
        /// <summary>
        /// Chosen in m_OpenCamera from the interface type of the camera at bus index 0: USB 2 or
        /// USB 3 gives false, GigE gives true. Any other type leaves the previous value, initially
        /// false.
        /// </summary>
        bool IsGigE = false;


        public delegate void DeviceClosedEventHandler();
        public override event GenCamera.DeviceClosedEventHandler DeviceClosedEvent;

        public delegate void DeviceClosingEventHandler();
        public override event GenCamera.DeviceClosingEventHandler DeviceClosingEvent;

        public delegate void DeviceOpenedEventHandler();
        public override event GenCamera.DeviceOpenedEventHandler DeviceOpenedEvent;

        public delegate void ExceptionEventHandler();
        public override event GenCamera.ExceptionEventHandler ExceptionEvent;

        public delegate void GrabbingStartedEventHandler();
        public override event GenCamera.GrabbingStartedEventHandler GrabbingStartedEvent;

        public delegate void ImageReadyEventHandler();
        public override event GenCamera.ImageReadyEventHandler ImageReadyEvent;

        public delegate void GrabbingStoppedEventHandler();
        public override event GenCamera.GrabbingStoppedEventHandler GrabbingStoppedEvent;

        public delegate void GrabErrorEventHandler();
        public override event GenCamera.GrabErrorEventHandler GrabErrorEvent;

        public delegate void DeviceRemovedEventHandler();
        public override event GenCamera.DeviceRemovedEventHandler DeviceRemovedEvent;

        public delegate void NewDeviceConnectedEventHandler();
        public override event GenCamera.NewDeviceConnectedEventHandler NewDeviceConnectedEvent;

        public delegate void MainWindowSaturationEventHandler();
        public override event GenCamera.MainWindowSaturationEventHandler MainWindowSaturationEvent;

        public delegate void LostFrameEventHandler();
        public override event GenCamera.LostFrameEventHandler LostFrameEvent;

        public delegate void LogEventHandler();
        public override event GenCamera.LogEventHandler LogEvent;

        public override void HandleMessage(int wParam, int lParam)
        {
            
        }

        /// <summary>
        /// Holds a grabbed frame and its raw buffer.
        /// </summary>
        protected class GrabResult
        {
            // Contains the frame grabbed from the camera
            public ImageCam ImageData;
            public byte[] RawBuffer;

            public GrabResult()
            {
            }
        }

        /// <summary>
        /// Initialize the class state.
        /// </summary>
        public CameraPGR()
        {
            // The lock object, queue and first GrabResult are created before the bus callbacks are
            // registered below. Bus removal then reaches OnDeviceRemovedEvent and bus arrival
            // raises NewDeviceConnectedEvent, whether or not a camera has been opened yet.
            m_lockObject = new object();
            m_grabbedBuffers = new List<GrabResult>();
            CurrentgrabResult = new GrabResult();
            a_CameraParameters.Make8bitsBufferFrom12bits = false;

            // Bus enumeration events
           ManagedBusManager busMgr = new ManagedBusManager();

            // Convenient list for removing callbacks later
            List<IntPtr> pPtrs = new List<IntPtr>();

            // Hook up bus reset event 
            IntPtr pbusReset = busMgr.RegisterCallback(new EnumCallback(OnBusReset), ManagedCallbackType.BusReset, IntPtr.Zero);

            // Hook up bus arrival event 
            IntPtr pbusArrival = busMgr.RegisterCallback(new EnumCallback(OnBusArrival), ManagedCallbackType.Arrival, IntPtr.Zero);

            // Hook up bus removal event 
            IntPtr pbusRemoval = busMgr.RegisterCallback(new EnumCallback(OnBusRemoval), ManagedCallbackType.Removal, IntPtr.Zero);

            // Keep a copy of our pointers so we can remove our callbacks later
            pPtrs.Add(pbusReset);
            pPtrs.Add(pbusArrival);
            pPtrs.Add(pbusRemoval);
        }

        /// <summary>
        /// Callback function for bus enumeration events.
        /// </summary>
        /// <param name="ptr">Bus manager object suppplied by the callback.</param>
        /// <param name="serialNumber">Serial Number for the bus that caused the event.</param>
        private void OnBusRemoval(IntPtr ptr, uint serialNumber)
        {
            // Removal is filtered by OnDeviceRemovedEvent, which withholds DeviceRemovedEvent
            // while an open camera has GrabInProgress set.
            OnDeviceRemovedEvent();
        }

        private void OnBusReset(IntPtr ptr, uint serialNumber)
        {
        }

        /// <summary>
        /// Callback function for bus enumeration events.
        /// </summary>
        /// <param name="ptr">Bus manager object suppplied by the callback.</param>
        /// <param name="serialNumber">Serial Number for the bus that caused the event.</param>
        private void OnBusArrival(IntPtr ptr, uint serialNumber)
        {
            // Arrival raises NewDeviceConnectedEvent straight from the bus callback, on the thread
            // that delivers the callback.
            NewDeviceConnectedEvent();
        }

        /// <summary>
        /// Report an exception's message
        /// </summary>
        /// <param name="e">The exception to report</param>
        /// <param name="additionalErrorMessage">Context and last error message</param>
        private void ShowException(Exception e, string additionalErrorMessage)
        {
            // Builds one text from the exception message plus a labelled section holding the
            // caller's context. It sets that text as ExceptionMessage, raises ExceptionEvent and
            // hands the same text to m_WriteException. Callers usually append GetLastErrorMessage,
            // which also clears the stored error.
            string lastError = "\n\nLast error message (may not belong to the exception):\n" + additionalErrorMessage;
            ExceptionMessage = e.Message + lastError;
            ExceptionEvent();
            m_WriteException(e.Message + lastError);
        }

        override public void m_Initialize_Messages()
        {
        }


        override public void m_InitializeCameraControl()
        {

        }

        /// <summary>
        /// Copies the camera's current limits and values into a_CameraParameters. The branch is
        /// chosen by IsGigE, so m_OpenCamera must set IsGigE and connect the matching object first.
        /// Each property is read as a pair: GetProperty gives the current value and GetPropertyInfo
        /// gives presence and range. A failure in the inner Format7 or GigE image-settings block
        /// falls back to defaults and reading continues; any other failure jumps to the outer
        /// catch, leaving the remaining fields as they were.
        /// </summary>
        override public void m_GetCameraParameters(int CameraIndex)
        {
            try
            {
                // ExceptionMessage followed by ExceptionEvent is the logging channel used
                // throughout this class. These trace lines are emitted even when nothing failed.
                ExceptionMessage = "Camera PGR m_GetCameraParameters : Entry point";
                ExceptionEvent();

                if (cam == null)
                {
                    ExceptionMessage = "Camera PGR m_GetCameraParameters : USB camera is null !";
                    ExceptionEvent();

                }
                if (GigEcam == null)
                {
                    ExceptionMessage = "Camera PGR m_GetCameraParameters : GigE camera is null !";
                    ExceptionEvent();

                }
                // Work proceeds if either object exists, but the branch below is picked by IsGigE
                // alone, not by which object is non-null.
                if ((cam != null) || (GigEcam != null))
                {
                    if (IsGigE == false) // USB 3.0 camera
                    {
                        ExceptionMessage = "Camera PGR USB m_GetCameraParameters : get USB camera parameters";
                        ExceptionEvent();

                        cam.GetCameraInfo();

                        bool supported = false;
                        // Mode0 Format7 info supplies the full sensor size stored in SensorWidth
                        // and SensorHeight. The same info is the fallback for AOI and Width when
                        // the Format7 configuration cannot be read.
                        Format7Info fmt7Info = cam.GetFormat7Info(Mode.Mode0, ref supported);

                        FlyCapture2Managed.FC2Config cnf = cam.GetConfiguration();
                        ExceptionMessage = "Camera PGR USB m_GetCameraParameters : got Format7 infos";
                        ExceptionEvent();

                        a_CameraParameters.HasRollingShutter = false;
                        a_CameraParameters.IsRollingShutter = false;

                        a_CameraParameters.SensorWidth = fmt7Info.maxWidth;
                        a_CameraParameters.SensorHeight = fmt7Info.maxHeight;

                       ExceptionMessage = "Camera PGR USB m_GetCameraParameters sensor size : " + fmt7Info.maxWidth.ToString() + " " + fmt7Info.maxHeight.ToString();
                        ExceptionEvent();

                        CameraProperty propget;
                        CameraPropertyInfo prop;


                        propget = cam.GetProperty(PropertyType.Gain);
                        prop = cam.GetPropertyInfo(PropertyType.Gain);

                        a_CameraParameters.HasGain = prop.present;

                        if (a_CameraParameters.HasGain)
                        {
                            // Gain is stored as 1000 times the library's absolute value; m_SetGain
                            // divides by 1000 again. For example, absMax 24 becomes GainMax 24000.
                            // If gain is absent, the three fields keep their earlier values.
                            a_CameraParameters.GainMax = (long)prop.absMax * 1000;
                            a_CameraParameters.GainMin = (long)prop.absMin * 1000;
                            a_CameraParameters.Gain = (long)propget.absValue * 1000;
                        }

                        a_CameraParameters.LogModeSupported = false;

                        ExceptionMessage = "Camera PGR USB m_GetCameraParameters Gain : " + a_CameraParameters.GainMin.ToString() + " / " + a_CameraParameters.Gain.ToString() + " / " + a_CameraParameters.GainMax.ToString();
                        ExceptionEvent();

                        propget = cam.GetProperty(PropertyType.Shutter);
                        prop = cam.GetPropertyInfo(PropertyType.Shutter);

                        // Exposure uses the same 1000 scale as gain, with the float kept: absValue
                        // 12.5 becomes ExposureTimeAbs 12500, and m_SetExposure divides by 1000 to
                        // return to 12.5.
                        a_CameraParameters.ExposureAutoSupported = prop.autoSupported;
                        a_CameraParameters.ExposureAuto = propget.autoManualMode;              
                        a_CameraParameters.ExposureTimeAbsMax = prop.absMax * 1000;
                        a_CameraParameters.ExposureTimeAbsMin = prop.absMin * 1000;
                        a_CameraParameters.ExposureTimeAbs = propget.absValue * 1000;

                        ExceptionMessage = "Camera PGR USB m_GetCameraParameters Exposure : " + a_CameraParameters.ExposureTimeAbsMin.ToString() + " / " + a_CameraParameters.ExposureTimeAbs.ToString() + " / " + a_CameraParameters.ExposureTimeAbsMax.ToString();
                        ExceptionEvent();

                        propget = cam.GetProperty(PropertyType.Brightness);
                        prop = cam.GetPropertyInfo(PropertyType.Brightness);

                        // Brightness is read from the integer valueA with no scaling and stored as
                        // the black level. When it is absent, Has_Black and the range keep their
                        // earlier values.
                        if (prop.present)
                        {
                            a_CameraParameters.BlackMax = (int)prop.max;
                            a_CameraParameters.BlackMin = (int)prop.min;
                            a_CameraParameters.Black = (int)propget.valueA;
                            a_CameraParameters.Has_Black = true;
                        }

                        ExceptionMessage = "Camera PGR USB m_GetCameraParameters Black : " + a_CameraParameters.BlackMin.ToString() + " / " + a_CameraParameters.Black.ToString() + " / " + a_CameraParameters.BlackMax.ToString();
                        ExceptionEvent();

                        propget = cam.GetProperty(PropertyType.Gamma);
                        prop = cam.GetPropertyInfo(PropertyType.Gamma);

                        // Gamma is kept unscaled as the float absValue. Gamma_Enabled mirrors the
                        // property's on/off state.
                        if (prop.present)
                        {
                            a_CameraParameters.Has_Gamma = true;
                            if (propget.onOff)
                                a_CameraParameters.Gamma_Enabled = true;
                            else
                                a_CameraParameters.Gamma_Enabled = false;

                            a_CameraParameters.GammaMax = prop.absMax;
                            a_CameraParameters.GammaMin = prop.absMin;
                            a_CameraParameters.Gamma = propget.absValue;
                        }
                        else
                            a_CameraParameters.Has_Gamma = false;

                        ExceptionMessage = "Camera PGR USB m_GetCameraParameters Gamma : " + a_CameraParameters.GammaMin.ToString() + " / " + a_CameraParameters.Gamma.ToString() + " / " + a_CameraParameters.GammaMax.ToString();
                        ExceptionEvent();

                        // Query for available Format 7 modes

                        Format7ImageSettings RoiSetting = new Format7ImageSettings();
                        Format7Info RoiInfo = new Format7Info();
                        uint packetSize = 0;
                        float percentage = 0;
                        try
                        {


                            // Only the pixel format of the current Format7 configuration is used
                            // here. If the read fails, the catch sets a full-sensor 8-bit unbinned
                            // layout from the Mode0 info and reports the exception without
                            // stopping the rest of the read.
                            cam.GetFormat7Configuration(RoiSetting, ref packetSize, ref percentage);
                            supported = false;

                            FlyCapture2Managed.Format7Info camFmt7Info = cam.GetFormat7Info(Mode.Mode7, ref supported);


                            // A format other than these three leaves the PixelFormat string
                            // unchanged from its earlier value.
                            if (RoiSetting.pixelFormat == PixelFormat.PixelFormatMono8)
                                a_CameraParameters.PixelFormat = "Mono8";

                            if (RoiSetting.pixelFormat == PixelFormat.PixelFormatMono12)
                                a_CameraParameters.PixelFormat = "Mono12";

                            if (RoiSetting.pixelFormat == PixelFormat.PixelFormatMono16)
                                a_CameraParameters.PixelFormat = "Mono16";
                        }
                        catch (Exception except)
                        {
                            a_CameraParameters.AoI_PosX = 0;
                            a_CameraParameters.AoI_PosY = 0;
                            a_CameraParameters.AOI_X =fmt7Info.maxWidth;
                            a_CameraParameters.AOI_Y = fmt7Info.maxHeight;
                            a_CameraParameters.Width = fmt7Info.maxWidth;
                            a_CameraParameters.Height = fmt7Info.maxHeight;
                            a_CameraParameters.PixelFormat = "Mono8";
                            a_CameraParameters.BinningX = 1;
                            a_CameraParameters.BinningY = 1;
                            ShowException(except, "Get exposure parameters format7 ");
                        }

                        // A zero Width or Height, for example on a first read, is replaced by the
                        // sensor maximum, so m_GetBandwidth and SetupGrab have a non-zero size to
                        // work from.
                        if (a_CameraParameters.Width == 0)
                            a_CameraParameters.Width = fmt7Info.maxWidth;
                        
                        if (a_CameraParameters.Height == 0)
                            a_CameraParameters.Height = fmt7Info.maxHeight;
                    
                        // All three depths are declared supported for this camera without querying
                        // the device.
                        a_CameraParameters.Supports_Mono8 = true;
                        a_CameraParameters.Supports_Mono12 = true;
                        a_CameraParameters.Supports_Mono16 = true;

                        prop = cam.GetPropertyInfo(PropertyType.FrameRate);
                        propget = cam.GetProperty(PropertyType.FrameRate);

                        // The frame-rate range and enable state are copied only when the property
                        // exists; otherwise the earlier values stay.
                        if (prop.present)
                        {
                            a_CameraParameters.AcquisitionFrameRateAbsMax = prop.absMax;
                            a_CameraParameters.AcquisitionFrameRateAbsMin = prop.absMin;
                            a_CameraParameters.AcquisitionFrameRateEnabled = propget.onOff;
                        }
                       

                        propget.autoManualMode = true;

                        ExceptionMessage = "Camera PGR USB m_GetCameraParameters Framerate : " + a_CameraParameters.AcquisitionFrameRateAbsMin.ToString() + " / " + a_CameraParameters.AcquisitionFrameRateAbsMax.ToString();
                        ExceptionEvent();

                        supported = false;
                        // Support for Format7 Mode1 is taken as 2x2 binning support. Without it,
                        // both maxima are 1 and m_Set_BinningX rejects any value above 1.
                        fmt7Info = cam.GetFormat7Info(Mode.Mode1, ref supported);
                        if (supported == true)
                        {
                            a_CameraParameters.BinninXSupported = true;
                            a_CameraParameters.BinninYSupported = true;
                            a_CameraParameters.BinningXMax = 2;
                            a_CameraParameters.BinningYMax = 2;
                        }
                        else
                        {
                            a_CameraParameters.BinninXSupported = false;
                            a_CameraParameters.BinninYSupported = false;
                            a_CameraParameters.BinningYMax = 1;
                            a_CameraParameters.BinningXMax = 1;
                        }

                        a_CameraParameters.SupportTriggerBurst = false;


                    }
                    else // GigE camera
                    {
                        // The GigE branch reads the same properties through GigEcam. Sensor size
                        // and AOI come from the GigE image settings rather than Format7.
                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters : getting GigE camera parameters";
                        ExceptionEvent();


                        a_CameraParameters.HasRollingShutter = false;
                        a_CameraParameters.IsRollingShutter = false;


                        CameraProperty propget;
                        CameraPropertyInfo prop;

                        propget = GigEcam.GetProperty(PropertyType.Gain);
                        prop = GigEcam.GetPropertyInfo(PropertyType.Gain);

                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters : got gain infos";
                        ExceptionEvent();

                        a_CameraParameters.HasGain = prop.present;

                        if (a_CameraParameters.HasGain)
                        {

                            a_CameraParameters.GainMax = (long)prop.absMax * 1000;
                            a_CameraParameters.GainMin = (long)prop.absMin * 1000;
                            a_CameraParameters.Gain = (long)propget.absValue * 1000;
                        }

                        a_CameraParameters.LogModeSupported = false;

                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters Gain : " + a_CameraParameters.GainMin.ToString() + " / " + a_CameraParameters.Gain.ToString() + " / " + a_CameraParameters.GainMax.ToString();
                        ExceptionEvent();

                        propget = GigEcam.GetProperty(PropertyType.Shutter);
                        prop = GigEcam.GetPropertyInfo(PropertyType.Shutter);

                        a_CameraParameters.ExposureAutoSupported = prop.autoSupported;
                        a_CameraParameters.ExposureAuto = propget.autoManualMode;
                        a_CameraParameters.ExposureTimeAbsMax = prop.absMax * 1000;
                        a_CameraParameters.ExposureTimeAbsMin = prop.absMin * 1000;
                        a_CameraParameters.ExposureTimeAbs = propget.absValue * 1000;

                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters Exposure : " + a_CameraParameters.ExposureTimeAbsMin.ToString() + " / " + a_CameraParameters.ExposureTimeAbs.ToString() + " / " + a_CameraParameters.ExposureTimeAbsMax.ToString();
                        ExceptionEvent();

                        propget = GigEcam.GetProperty(PropertyType.Brightness);
                        prop = GigEcam.GetPropertyInfo(PropertyType.Brightness);

                        if (prop.present)
                        {
                            a_CameraParameters.BlackMax = (int)prop.max;
                            a_CameraParameters.BlackMin = (int)prop.min;
                            a_CameraParameters.Black = (int)propget.valueA;
                            a_CameraParameters.Has_Black = true;
                        }

                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters Black : " + a_CameraParameters.BlackMin.ToString() + " / " + a_CameraParameters.Black.ToString() + " / " + a_CameraParameters.BlackMax.ToString();
                        ExceptionEvent();


                        propget = GigEcam.GetProperty(PropertyType.Gamma);
                        prop = GigEcam.GetPropertyInfo(PropertyType.Gamma);

                        if (prop.present)
                        {
                            a_CameraParameters.Has_Gamma = true;
                            if (propget.onOff)
                                a_CameraParameters.Gamma_Enabled = true;
                            else
                                a_CameraParameters.Gamma_Enabled = false;

                            a_CameraParameters.GammaMax = prop.absMax;
                            a_CameraParameters.GammaMin = prop.absMin;
                            a_CameraParameters.Gamma = propget.absValue;
                        }
                        else
                            a_CameraParameters.Has_Gamma = false;

                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters Gamma : " + a_CameraParameters.GammaMin.ToString() + " / " + a_CameraParameters.Gamma.ToString() + " / " + a_CameraParameters.GammaMax.ToString();
                        ExceptionEvent();


                        bool overlapSupported;

                        try
                        {
                            ExceptionMessage = "Camera PGR GigE m_GetCameraParameters Getting GigE configuration";
                            ExceptionEvent();
                            // Reading parameters also enables packet resend on the GigE link as a
                            // side effect. SetupGrab enables it again before each capture start.
                            FlyCapture2Managed.GigEConfig gen = GigEcam.GetGigEConfig();
                            ExceptionMessage = "Camera PGR GigE m_GetCameraParameters got GigEConfig";
                            ExceptionEvent();
                            gen.enablePacketResend = true;
                            GigEcam.SetGigEConfig(gen);

                            FlyCapture2Managed.GigEImageSettingsInfo settings = GigEcam.GetGigEImageSettingsInfo();
                            ExceptionMessage = "Camera PGR GigE m_GetCameraParameters got GigEImageSettingsInfo";
                            ExceptionEvent();

                            FlyCapture2Managed.GigEImageSettings imginfo = GigEcam.GetGigEImageSettings();
                            ExceptionMessage = "Camera PGR GigE m_GetCameraParameters got GigEImageSettings";
                            ExceptionEvent();


                            a_CameraParameters.HasRollingShutter = false;
                            a_CameraParameters.IsRollingShutter = false;

                        ExceptionMessage = "Getting all GigE configuration : done";
                        ExceptionEvent();

                            // The maximum size from the image-settings info becomes the sensor
                            // size. The current offsets and size become the AOI.
                            a_CameraParameters.SensorWidth = settings.maxWidth;
                            a_CameraParameters.SensorHeight = settings.maxHeight;

                            ExceptionMessage = "Camera PGR GigE m_GetCameraParameters sensor size : " + a_CameraParameters.SensorWidth.ToString() + " " + a_CameraParameters.SensorHeight.ToString();
                            ExceptionEvent();

                            // Offsets and size are cast from the library's unsigned values to int
                            // for a_CameraParameters.
                            a_CameraParameters.AoI_PosX = (int)imginfo.offsetX;
                            a_CameraParameters.AoI_PosY = (int)imginfo.offsetY;
                            a_CameraParameters.AOI_X = (int)imginfo.width;
                            a_CameraParameters.AOI_Y = (int)imginfo.height;

                            ExceptionMessage = "Camera PGR GigE m_GetCameraParameters AoI : " + a_CameraParameters.AoI_PosX.ToString() + " " + a_CameraParameters.AoI_PosY.ToString() + " " + a_CameraParameters.AOI_X.ToString() + " " + a_CameraParameters.AOI_Y.ToString();
                            ExceptionEvent();

                            a_CameraParameters.Width = (int)imginfo.width;
                            a_CameraParameters.Height = (int)imginfo.height;
                            // Mono8 is the default; it is overwritten below only if the camera
                            // reports Mono12 or Mono16.
                            a_CameraParameters.PixelFormat = "Mono8";
                              
                            if (imginfo.pixelFormat == PixelFormat.PixelFormatMono8)
                                a_CameraParameters.PixelFormat = "Mono8";
                          
                            if (imginfo.pixelFormat == PixelFormat.PixelFormatMono12)
                                a_CameraParameters.PixelFormat = "Mono12";

                            if (imginfo.pixelFormat == PixelFormat.PixelFormatMono16)
                                a_CameraParameters.PixelFormat = "Mono16";
                        }
                        catch(Exception gigEexcept)
                        {
                            // On failure the GigE AOI and size fields keep their previous values,
                            // and the zero checks below fall back to the sensor size.
                            ShowException(gigEexcept, "Get exposure parameters GigE GigEConfig/GigEImageSettingsInfo/GigEImageSettings");
                        }

                        if (a_CameraParameters.Width == 0)
                            a_CameraParameters.Width = a_CameraParameters.SensorWidth;

                        if (a_CameraParameters.Height == 0)
                            a_CameraParameters.Height = a_CameraParameters.SensorHeight;

                        a_CameraParameters.Supports_Mono8 = true;
                        a_CameraParameters.Supports_Mono12 = true;
                        a_CameraParameters.Supports_Mono16 = true;

                        prop = GigEcam.GetPropertyInfo(PropertyType.FrameRate);
                        propget = GigEcam.GetProperty(PropertyType.FrameRate);

                        if (prop.present)
                        {
                            a_CameraParameters.AcquisitionFrameRateAbsMax = prop.absMax;
                            a_CameraParameters.AcquisitionFrameRateAbsMin = prop.absMin;
                            a_CameraParameters.AcquisitionFrameRateEnabled = propget.onOff;
                        }

                        propget.autoManualMode = true;

                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters Framerate : " + a_CameraParameters.AcquisitionFrameRateAbsMin.ToString() + " / " + a_CameraParameters.AcquisitionFrameRateAbsMax.ToString();
                        ExceptionEvent();



                        // As on USB, support for imaging Mode1 is taken as 2x2 binning support.
                        overlapSupported = GigEcam.QueryGigEImagingMode(Mode.Mode1);

                        if (overlapSupported == true)
                        {
                            a_CameraParameters.BinninXSupported = true;
                            a_CameraParameters.BinninYSupported = true;
                            a_CameraParameters.BinningXMax = 2;
                            a_CameraParameters.BinningYMax = 2;
                        }
                        else
                        {
                            a_CameraParameters.BinninXSupported = false;
                            a_CameraParameters.BinninYSupported = false;
                            a_CameraParameters.BinningYMax = 1;
                            a_CameraParameters.BinningXMax = 1;
                        }

                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters support binning Mode1 : " + overlapSupported.ToString();
                        ExceptionEvent();


                        a_CameraParameters.SupportTriggerBurst = false;

                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters : done ! ";
                        ExceptionEvent();
                    }
                   
                }
             }
            catch (Exception e)
            {
                // Any failure not caught by an inner block ends the read here. Fields already
                // assigned keep their new values, and fields not yet reached keep their old ones.
                ShowException(e, "Get exposure parameters " + GetLastErrorMessage());
            }

            // This trace line is emitted after success and after a caught failure alike.
            ExceptionMessage = "Camera PGR m_GetCameraParameters : finished";
            ExceptionEvent();


            
        }

        /// <summary>
        /// Parameters are not loaded from file for this camera; the method reports failure by
        /// returning false.
        /// </summary>
        override public bool m_LoadCameraParameters(int CameraIndex)
        {
            return false;
        }

        override public bool m_SaveCameraParameters(int CameraIndex, string FilepathName)
        {
            return false;
        }

        /// <summary>
        /// Sets the shutter from Exposure, which is on the 1000-scaled unit used by
        /// m_GetCameraParameters. It also chooses BufferPurgeMax from the new exposure. Exposure is
        /// checked only against the maximum and is ignored while auto exposure is on.
        /// </summary>
        override public void m_SetExposure(int CameraIndex, float Exposure)
        {
            // There is no lower bound here. A value above ExposureTimeAbsMax, or any call while
            // ExposureAuto is true, returns without touching the camera or the parameters.
            if ((Exposure <= a_CameraParameters.ExposureTimeAbsMax) && (a_CameraParameters.ExposureAuto == false))
            {
                try
                {
                    if (IsGigE == false)
                    {
                        CameraProperty pc = cam.GetProperty(PropertyType.Shutter);
                        // Float division returns to the library's absolute unit: 20000 becomes 20.
                        // The parameter is updated even when the property is absent and nothing is
                        // sent.
                        pc.absValue = Exposure / 1000;
                      
                        if (pc.present)
                            cam.SetProperty(pc);

                        a_CameraParameters.ExposureTimeAbs = Exposure;

                        // Short exposures get a larger purge count: an exposure of 4000 gives 30,
                        // and 5000 or more gives 10.
                        if (a_CameraParameters.ExposureTimeAbs < 5000)
                            BufferPurgeMax = 30;
                        else
                            BufferPurgeMax = 10;

                    }
                    else
                    {
                        CameraProperty pc = GigEcam.GetProperty(PropertyType.Shutter);
                        pc.absValue = Exposure / 1000;

                        if (pc.present)
                            GigEcam.SetProperty(pc);

                        ExceptionMessage = "Set Exposure : done, " + pc.absValue;
                        ExceptionEvent();


                        a_CameraParameters.ExposureTimeAbs = Exposure;

                        if (a_CameraParameters.ExposureTimeAbs < 5000)
                            BufferPurgeMax = 30;
                        else
                            BufferPurgeMax = 10;
                    }
                }
                catch (Exception except)
                {
                    ShowException(except, "PointGrey Set exposure" + GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Switches the shutter property to automatic and turns the AutoExposure property on in
        /// automatic mode. Each write happens only if that property is present. The parameters then
        /// record auto exposure as on and supported, whatever the camera reported.
        /// </summary>
        override public void m_SetEnableExposureAuto(int CameraIndex)
        {
            try
            {
                if (IsGigE == false)
                {
                    CameraProperty pc = cam.GetProperty(PropertyType.Shutter);
                    pc.autoManualMode = true;

                    if (pc.present)
                        cam.SetProperty(pc);

                    // Each property is fetched, changed and written back as a whole, so fields not
                    // changed here keep the camera's current values.
                    pc = cam.GetProperty(PropertyType.AutoExposure);
                    pc.autoManualMode = true;
                    pc.onOff = true;
                    if (pc.present)
                        cam.SetProperty(pc);

                    a_CameraParameters.ExposureAuto = true;
                    a_CameraParameters.ExposureAutoSupported = true;
                }
                else
                {
                    CameraProperty pc = GigEcam.GetProperty(PropertyType.Shutter);
                    pc.autoManualMode = true;

                    if (pc.present)
                        GigEcam.SetProperty(pc);

                    pc = GigEcam.GetProperty(PropertyType.AutoExposure);
                    pc.autoManualMode = true;
                    pc.onOff = true;
                    if (pc.present)
                        GigEcam.SetProperty(pc);


                   ExceptionMessage = "Set Exposure Auto : done, " + pc.absValue;
                    ExceptionEvent();

                    a_CameraParameters.ExposureAuto = true;
                    a_CameraParameters.ExposureAutoSupported = true;
                }
            }
            catch (Exception except)
            {
                ShowException(except, "Generic enable auto exposure" + GetLastErrorMessage());
            }
           
        }

        /// <summary>
        /// Turns only the shutter's automatic mode off. The AutoExposure property that
        /// m_SetEnableExposureAuto switched on is left as it is.
        /// </summary>
        override public void m_SetDisableExposureAuto(int CameraIndex)
        {
            try
            {
                if (IsGigE == false)
                {
                    CameraProperty pc = cam.GetProperty(PropertyType.Shutter);
                    pc.autoManualMode = false;

                    if (pc.present)
                        cam.SetProperty(pc);

                    a_CameraParameters.ExposureAuto = false;

                }
                else
                { 
                    CameraProperty pc = GigEcam.GetProperty(PropertyType.Shutter);
                    pc.autoManualMode = false;

                    if (pc.present)
                        GigEcam.SetProperty(pc);

                    a_CameraParameters.ExposureAuto = false;
                }

            }
            catch (Exception except)
            {
                ShowException(except, "Generic Disable auto exposure " + GetLastErrorMessage());
            }
            
        }

        /// <summary>
        /// Applies a gain on the 1000-scaled unit, after checking it against GainMin and GainMax
        /// inclusive. An out-of-range value is ignored without a message.
        /// </summary>
        override public void m_SetGain(int CameraIndex, long Gain)
        {
            if ((Gain <= a_CameraParameters.GainMax) && (Gain >= a_CameraParameters.GainMin))
            {
                try
                {
                    if (IsGigE == false)
                    {
                        CameraProperty pc = cam.GetProperty(PropertyType.Gain);
                        // For example, 12500 becomes an absolute gain of 12.5. The cast to float
                        // comes before the division, so fractions are kept.
                        pc.absValue = (float)(Gain)/1000;
                        if (pc.present)
                            cam.SetProperty(pc);

                        a_CameraParameters.Gain = Gain;
                    }
                    else
                    {
                        CameraProperty pc = GigEcam.GetProperty(PropertyType.Gain);
                        pc.absValue = (float)(Gain) / 1000;
                        if (pc.present)
                            GigEcam.SetProperty(pc);

                        ExceptionMessage = "Set Gain : done, " + pc.absValue;
                        ExceptionEvent();


                        a_CameraParameters.Gain = Gain;


                    }
                }
                catch (Exception except)
                {
                    ShowException(except, "PointGrey Set Gain " + GetLastErrorMessage());
                }

            }
        }

        override public void m_SetAlternateGain(int CameraIndex, int Gain)
        {

        }

        /// <summary>
        /// Writes the black level to the Brightness property as the raw integer valueA, after an
        /// inclusive range check. A value outside BlackMin..BlackMax is ignored.
        /// </summary>
        override public void m_SetBlack(int CameraIndex, long Black)
        {
            if ((Black <= a_CameraParameters.BlackMax) && (Black >= a_CameraParameters.BlackMin))
            {
                try
                {
                    if (IsGigE == false)
                    {
                        CameraProperty pc = cam.GetProperty(PropertyType.Brightness);
                        pc.valueA = (uint)Black;
                        if (pc.present)
                            cam.SetProperty(pc);

                        a_CameraParameters.Black = Black;
                    }
                    else
                    {
                        CameraProperty pc = GigEcam.GetProperty(PropertyType.Brightness);
                        pc.valueA = (uint)Black;
                        if (pc.present)
                            GigEcam.SetProperty(pc);

                        ExceptionMessage = "Set Brightness : done, " + pc.absValue;
                        ExceptionEvent();

                        a_CameraParameters.Black = Black;

                    }
                }
                catch (Exception except)
                {
                    ShowException(except, "Generic Set Black " + GetLastErrorMessage());
                }

            }
        }

        /// <summary>
        /// Turns the Gamma property on or off with a separate branch per interface. Gamma_Enabled
        /// is updated even when the property is absent and nothing is written.
        /// </summary>
        override public void m_SetGammaOnOff(int CameraIndex, bool Gamma_On)
        {
            try
            {
                if (Gamma_On)
                {
                    if (IsGigE == false)
                    {
                        CameraProperty pc = cam.GetProperty(PropertyType.Gamma);
                        pc.onOff = true;
                        if (pc.present)
                            cam.SetProperty(pc);

                        a_CameraParameters.Gamma_Enabled = true;
                    }
                    else
                    {
                        CameraProperty pc = GigEcam.GetProperty(PropertyType.Gamma);
                        pc.onOff = true;
                        if (pc.present)
                            GigEcam.SetProperty(pc);

                        ExceptionMessage = "Set Gamme on.off : done, " + pc.absValue;
                        ExceptionEvent();

                        a_CameraParameters.Gamma_Enabled = true;
                    }

                }
                else
                {
                    if (IsGigE == false)
                    {
                        CameraProperty pc = cam.GetProperty(PropertyType.Gamma);
                        pc.onOff = false;
                        if (pc.present)
                            cam.SetProperty(pc);

                        a_CameraParameters.Gamma_Enabled = false;

                    }
                    else
                    {
                        CameraProperty pc = GigEcam.GetProperty(PropertyType.Gamma);
                        pc.onOff = false;
                        if (pc.present)
                            GigEcam.SetProperty(pc);

                        a_CameraParameters.Gamma_Enabled = false;


                    }
                }
            }
            catch (Exception except)
            {
                ShowException(except, "Generic Set gamma off " + GetLastErrorMessage());
            }
        }

        /// <summary>
        /// Writes Gamma as the absolute value with no range check. The parameter is stored before
        /// the camera call, so it changes even if the write fails.
        /// </summary>
        override public void m_SetGamma(int CameraIndex, float Gamma)
        {
            try
            {
                if (IsGigE == false)
                {
                    a_CameraParameters.Gamma = Gamma;

                    CameraProperty pc = cam.GetProperty(PropertyType.Gamma);
                    pc.absValue = Gamma;
                    if (pc.present)
                        cam.SetProperty(pc);

                }
                else
                {
                    a_CameraParameters.Gamma = Gamma;

                    CameraProperty pc = GigEcam.GetProperty(PropertyType.Gamma);
                    pc.absValue = Gamma;
                    if (pc.present)
                        GigEcam.SetProperty(pc);

                    ExceptionMessage = "Set Gamma : done, " + pc.absValue;
                    ExceptionEvent();
                }


              

            }
            catch (Exception except)
            {
                ShowException(except, "PointGrey set gamma" + GetLastErrorMessage());
            }
        }

        /// <summary>
        /// Writes a raw pixel format into the camera's current image settings for depths 8, 12 and
        /// 16; any other depth does nothing. The PixelFormat string is set to the Mono name, and
        /// SetupGrab later picks the format again from that string when grabbing starts.
        /// </summary>
        override public void m_SetPixelDepth(int CameraIndex, int PixelDepth)
        {
             if (PixelDepth==8)
                {
                    try
                    {
                        if (IsGigE == false)
                        {
                            a_CameraParameters.PixelFormat = "Mono8";

                            Format7ImageSettings imageSettings = new Format7ImageSettings();
                            uint packetSize = 0;
                            float percentage = 0;
                            cam.GetFormat7Configuration(imageSettings, ref packetSize, ref percentage);
                            // Format7 settings are read, changed and written back, so the other
                            // fields and the packet percentage stay as the camera had them.
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw8;
                            cam.SetFormat7Configuration(imageSettings, percentage);
                        }
                        else
                        {
                            a_CameraParameters.PixelFormat = "Mono8";

                            FlyCapture2Managed.GigEImageSettings imageSettings = new GigEImageSettings();
                            imageSettings = GigEcam.GetGigEImageSettings();
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw8;
                            GigEcam.SetGigEImageSettings(imageSettings);

                        }

                    }
                    catch (Exception except)
                    {
                        ShowException(except, "PointGrey Set 8BPP" + GetLastErrorMessage());
                    }
                }

             if (PixelDepth==12)
                {
                    try
                    {
                        if (IsGigE == false)
                        {
                            a_CameraParameters.PixelFormat = "Mono12";

                            Format7ImageSettings imageSettings = new Format7ImageSettings();
                            uint packetSize = 0;
                            float percentage = 0;
                            cam.GetFormat7Configuration(imageSettings, ref packetSize, ref percentage);
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw12;
                            cam.SetFormat7Configuration(imageSettings, percentage);
                        }
                        else
                        {
                            a_CameraParameters.PixelFormat = "Mono12";

                            FlyCapture2Managed.GigEImageSettings imageSettings = new GigEImageSettings();
                            imageSettings = GigEcam.GetGigEImageSettings();
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw12;
                            GigEcam.SetGigEImageSettings(imageSettings);

                        }
                    }
                    catch (Exception except)
                    {
                        ShowException(except, "PointGrey Set Mono12 " + GetLastErrorMessage());
                    }
                }

                if (PixelDepth == 16)
                {
                    try
                    {
                        if (IsGigE == false)
                        {
                            a_CameraParameters.PixelFormat = "Mono16";

                            Format7ImageSettings imageSettings = new Format7ImageSettings();
                            uint packetSize = 0;
                            float percentage = 0;
                            cam.GetFormat7Configuration(imageSettings, ref packetSize, ref percentage);
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw16;
                            cam.SetFormat7Configuration(imageSettings, percentage);
                        }
                        else
                        {
                            a_CameraParameters.PixelFormat = "Mono16";

                            FlyCapture2Managed.GigEImageSettings imageSettings = new GigEImageSettings();
                            imageSettings = GigEcam.GetGigEImageSettings();
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw16;
                            GigEcam.SetGigEImageSettings(imageSettings);

                        }
                    }
                    catch (Exception except)
                    {
                        ShowException(except, "PointGrey Set Mono16" + GetLastErrorMessage());
                    }
                }
            }

        override public void m_SetFrameRateEnabled(int CameraIndex, bool FrameRateEnabled)
        {
        }

        override public void m_SetFrameRate(int CameraIndex, float FrameRate)
        {
        }

        /// <summary>
        /// Copies the frame rate the camera currently reports into AcquisitionFrameRateAbs. Nothing
        /// is sent to the camera.
        /// </summary>
        override public void m_UpdateResultingFrameRate(int CameraIndex)
        {
            try
            {
                // Note: resulting fps changes depending on OffsetX, OffsetY,
                // Width, Height, ExposureTime, and AcquisitionFrameRate.
                //

                if (IsGigE == false)
                {
                    CameraProperty pc = cam.GetProperty(PropertyType.FrameRate);
                    a_CameraParameters.AcquisitionFrameRateAbs = (float)pc.absValue;
                }
                else
                {
                    CameraProperty pc = GigEcam.GetProperty(PropertyType.FrameRate);
                    a_CameraParameters.AcquisitionFrameRateAbs = (float)pc.absValue;
                }
            }
            catch (Exception except)
            {
                ShowException(except, "Generic Update bandwidth " + GetLastErrorMessage());
            }
        }

        /// <summary>
        /// Estimates bytes per frame from the current size and pixel format; a failure is reported
        /// and yields 0.
        /// </summary>
        override public double m_GetBandwidth(int CameraIndex)
        {
            try
            {
                int factor = 1;

                if (a_CameraParameters.PixelFormat == "Mono8")
                    factor = 1;
                else
                    factor = 2;

                // Any format other than Mono8 counts as 2 bytes per pixel. For example, Mono12 at
                // 1920x1200 gives 2*1200*1920 = 4,608,000.
                return (double)(factor * a_CameraParameters.Height * a_CameraParameters.Width);
            }
            catch (Exception e)
            {
                ShowException(e, "PointGrey get Bandwidth " + GetLastErrorMessage());
                return 0;
            }
        }

        override public void m_GetPixelClockLimits(int CameraIndex)
        {

        }

        /// <summary>
        /// Returns the stored Bandwidth parameter without querying the camera.
        /// </summary>
        override public double m_GetBufferUnderun(int CameraIndex)
        {
            return (double)a_CameraParameters.Bandwidth;
        }


        override public double m_GetPixelClock(int CameraIndex)
        {
            return 0;
        }

        override public void m_SetPixelClock(int CameraIndex,int PixelClock, bool sens)
        {
            return;
        }

        override public void m_SetPixelDepthMono8(int CameraIndex)
        {
        }
        override public void m_SetIDSShutterMode(int CameraIndex,int ShutterMode)
        {
            return;
        }

        /// <summary>
        /// Sets the AOI width when it lies within WidthMin..WidthMax inclusive. The offset is not
        /// checked here. Out-of-range values are ignored without a message.
        /// </summary>
        override public void m_Set_AOI_X(int CameraIndex, long AOI_X)
        {
            if ((AOI_X >= a_CameraParameters.WidthMin) && (AOI_X <= ((a_CameraParameters.WidthMax))))
            {
                try
                {
                    // The parameters change before the camera call, so after a failed write they
                    // hold the requested width, not the camera's.
                    a_CameraParameters.AOI_X = AOI_X;
                    a_CameraParameters.Width = AOI_X;

                    // Note: Other nodes speciffic to a certain camera model
                    // may need to be set to ensure desired AOI values.
                    // settings and new AOI values may need to be read

                    if (IsGigE == false)
                    {
                        Format7ImageSettings imageSettings = new Format7ImageSettings();
                        uint packetSize = 0;
                        float percentage = 0;
                        cam.GetFormat7Configuration(imageSettings, ref packetSize, ref percentage);
                        imageSettings.width = (uint)AOI_X;

                        cam.SetFormat7Configuration(imageSettings, percentage);

                    }
                    else
                    {
                        FlyCapture2Managed.GigEImageSettings imageSettings = new GigEImageSettings();
                        imageSettings = GigEcam.GetGigEImageSettings();
                        imageSettings.width = (uint)AOI_X;
                        GigEcam.SetGigEImageSettings(imageSettings);
                    }
                 }
                catch (Exception except)
                {
                    ShowException(except, "Generic Set AoIX" + GetLastErrorMessage());
                }

            }
        }

        /// <summary>
        /// Sets the AOI height in the same way as m_Set_AOI_X, bounded by HeightMin..HeightMax. The
        /// parameters are updated before the camera call.
        /// </summary>
        override public void m_Set_AOI_Y(int CameraIndex, long AOI_Y)
        {

            if ((AOI_Y >= a_CameraParameters.HeightMin) && (AOI_Y <= ((a_CameraParameters.HeightMax))))
            {
                try
                {
                    a_CameraParameters.AOI_Y = AOI_Y;
                    a_CameraParameters.Height = AOI_Y;
                    // Note: Other nodes speciffic to a certain camera model
                    // may need to be set to ensure desired AOI values.
                    // settings and new AOI values may need to be read

                    if (IsGigE == false)
                    {
                        Format7ImageSettings imageSettings = new Format7ImageSettings();
                        uint packetSize = 0;
                        float percentage = 0;
                        cam.GetFormat7Configuration(imageSettings, ref packetSize, ref percentage);
                        imageSettings.height = (uint)AOI_Y;

                        cam.SetFormat7Configuration(imageSettings, percentage);
                    }
                    else
                    {
                        FlyCapture2Managed.GigEImageSettings imageSettings = new GigEImageSettings();
                        imageSettings = GigEcam.GetGigEImageSettings();
                        imageSettings.height = (uint)AOI_Y;
                        GigEcam.SetGigEImageSettings(imageSettings);
                    }
                }
                catch (Exception except)
                {
                    ShowException(except, "Generic Set AOIY" + GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Writes the whole AOI rectangle from a_CameraParameters in one settings update. It
        /// applies only when the size is within its limits and the area fits on the sensor;
        /// otherwise it returns without a message.
        /// </summary>
        override public void m_Set_AOI_Rectangle()
        {
            // The fit test adds offset and size: with PosX 100, AOI_X 1800 and SensorWidth 1920,
            // 1900 fits; with PosX 200, the sum of 2000 is rejected.
            if ((a_CameraParameters.AOI_X >= a_CameraParameters.WidthMin) &&
                (a_CameraParameters.AOI_X <= (a_CameraParameters.WidthMax)) &&
                (a_CameraParameters.AOI_Y >= a_CameraParameters.HeightMin) &&
                (a_CameraParameters.AOI_Y <= (a_CameraParameters.HeightMax)) &&
                (a_CameraParameters.AoI_PosX >= 0) &&
                (a_CameraParameters.AoI_PosX >= 0) &&
                ((a_CameraParameters.AoI_PosX + a_CameraParameters.AOI_X) <= a_CameraParameters.SensorWidth) &&
                ((a_CameraParameters.AoI_PosY + a_CameraParameters.AOI_Y) <= a_CameraParameters.SensorHeight))
            {
                try
                {
                    if (IsGigE == false)
                    {
                    Format7ImageSettings imageSettings = new Format7ImageSettings();
                    uint packetSize = 0;
                    float percentage = 0;

                        cam.GetFormat7Configuration(imageSettings, ref packetSize, ref percentage);

                        imageSettings.height = (uint)a_CameraParameters.AOI_Y;
                        imageSettings.width = (uint)a_CameraParameters.AOI_X;

                        imageSettings.offsetX = (uint)a_CameraParameters.AoI_PosX;
                        imageSettings.offsetY = (uint)a_CameraParameters.AoI_PosY;
                        // Width and Height follow the new AOI, so m_GetBandwidth and later buffer
                        // sizes use the rectangle instead of the full sensor.
                        a_CameraParameters.Width = (uint)(a_CameraParameters.AOI_X);
                        a_CameraParameters.Height = (uint)(a_CameraParameters.AOI_Y);

                        cam.SetFormat7Configuration(imageSettings, percentage);

                    }
                    else
                    {
                        FlyCapture2Managed.GigEImageSettings imageSettings = new GigEImageSettings();

                        imageSettings = GigEcam.GetGigEImageSettings();

                        imageSettings.height = (uint)a_CameraParameters.AOI_Y;
                        imageSettings.width = (uint)a_CameraParameters.AOI_X;

                        imageSettings.offsetX = (uint)a_CameraParameters.AoI_PosX;
                        imageSettings.offsetY = (uint)a_CameraParameters.AoI_PosY;
                        a_CameraParameters.Width = (uint)(a_CameraParameters.AOI_X);
                        a_CameraParameters.Height = (uint)(a_CameraParameters.AOI_Y);

                        GigEcam.SetGigEImageSettings(imageSettings);

                        ExceptionMessage = "Set AoI Rectangle : done,  " + imageSettings.offsetX.ToString() + " " + imageSettings.offsetY.ToString() + " " + imageSettings.width.ToString() + " " + imageSettings.height.ToString();
                        ExceptionEvent();
                    }

                }
                catch (Exception except)
                {
                    ShowException(except, "PGR Set AOI Rectangle " + GetLastErrorMessage());
                }
            }
        }



        /// <summary>
        /// Sets a square binning factor. The AOI is reset to the full image of the binned mode, and
        /// the parameters are updated so the next SetupGrab chooses the matching mode. The USB
        /// branch only queries mode limits; the camera's mode changes when SetupGrab applies its
        /// settings.
        /// </summary>
        override public void m_Set_BinningX(int CameraIndex, long BinX)
        {
            // A zero factor is treated as 1 and reported before the range check.
            if (BinX == 0)
            {
                BinX = 1;
                ExceptionMessage = ("m_SetBinningX : Bin was 0, forced to 1");
                ExceptionEvent();
            }
            if ((BinX <= a_CameraParameters.BinningXMax) && (a_CameraParameters.BinninXSupported == true))
            {
                try
                {
                    a_CameraParameters.BinningX = BinX;
                    // Both axes take the X factor. m_Set_BinningY alone does not change the
                    // camera's binning.
                    a_CameraParameters.BinningY = BinX;


                    // Note: Other nodes speciffic to a certain camera model
                    // may need to be set to ensure desired AOI values.
                    // settings and new AOI values may need to be read

                    if (IsGigE == false)
                    {
                        bool supported = false;
                        // The mode is Mode7 when supported, otherwise Mode0, and Mode1 for any
                        // factor above 1; SetupGrab applies the same rule.
                        Mode mode = Mode.Mode7;
                        Format7Info fmt7Info = cam.GetFormat7Info(mode, ref supported);
                        if (!supported)
                            mode = Mode.Mode0;

                        if (BinX > 1)
                            mode = Mode.Mode1;

                        // When the chosen mode is supported, its maximum size becomes the AOI,
                        // WidthMax, HeightMax, Width and Height, with offsets at 0. For example, a
                        // factor of 2 on a mode reporting 960x600 gives a 960x600 AOI.
                        fmt7Info = cam.GetFormat7Info(mode, ref supported);
                        if (supported)
                        {
                            a_CameraParameters.AOI_X = (int)fmt7Info.maxWidth;
                            a_CameraParameters.AOI_Y = (int)fmt7Info.maxHeight;
                            a_CameraParameters.AoI_PosX = 0;
                            a_CameraParameters.AoI_PosY = 0;

                            a_CameraParameters.WidthMax = a_CameraParameters.AOI_X;
                            a_CameraParameters.HeightMax = a_CameraParameters.AOI_Y;
                            a_CameraParameters.Width = a_CameraParameters.AOI_X;
                            a_CameraParameters.Height = a_CameraParameters.AOI_Y;
                        }
                     }
                    else
                    {
                      // On GigE the binning is written to the camera at once, then read back.
                      GigEcam.SetGigEImageBinningSettings((uint)BinX, (uint)BinX);

                      ExceptionMessage = ("m_SetBinningX : Binning enforced");
                      ExceptionEvent();

                      uint tempUint1 = 0;
                      uint tempUint2 = 0;

                      // The limits are refreshed only if the horizontal factor read back equals
                      // the request; otherwise they stay as before.
                      GigEcam.GetGigEImageBinningSettings(ref tempUint1, ref tempUint2);
                      if (tempUint1 == BinX)
                      {
                        FlyCapture2Managed.GigEImageSettingsInfo imageInfo = new GigEImageSettingsInfo();
                        imageInfo = GigEcam.GetGigEImageSettingsInfo();

                        a_CameraParameters.AOI_X = (int)imageInfo.maxWidth;
                        a_CameraParameters.AOI_Y = (int)imageInfo.maxHeight;
                        a_CameraParameters.AoI_PosX = 0;
                        a_CameraParameters.AoI_PosY = 0;

                        a_CameraParameters.WidthMax = a_CameraParameters.AOI_X;
                        a_CameraParameters.HeightMax = a_CameraParameters.AOI_Y;
                        a_CameraParameters.Width = a_CameraParameters.AOI_X;
                        a_CameraParameters.Height = a_CameraParameters.AOI_Y;
                      }
                    }

                    // In every branch the AOI ends at WidthMax by HeightMax, so an AOI smaller
                    // than full size is discarded after a binning change.
                    a_CameraParameters.AOI_X = a_CameraParameters.WidthMax;
                    a_CameraParameters.AOI_Y = a_CameraParameters.HeightMax;
                }
                catch (Exception except)
                {
                    ShowException(except, "Generic Set Binning X" + GetLastErrorMessage());
                }
            }

        }

        /// <summary>
        /// Records a vertical factor within BinningYMax and trims AOI_Y to HeightMax. Nothing is
        /// sent to the camera.
        /// </summary>
        override public void m_Set_BinningY(int CameraIndex, long BinY)
        {
            if ((BinY <= a_CameraParameters.BinningYMax) && (a_CameraParameters.BinninYSupported == true))
            {

                try
                {

                    a_CameraParameters.BinningY = BinY;
                    // Note: Other nodes speciffic to a certain camera model
                    // may need to be set to ensure desired AOI values.
                    // settings and new AOI values may need to be read

                    if (a_CameraParameters.AOI_Y > a_CameraParameters.HeightMax)
                        a_CameraParameters.AOI_Y = a_CameraParameters.HeightMax;

                }
                catch (Exception except)
                {
                    ShowException(except, "Generic Set Binning Y" + GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Reads the black level from the camera as the integer Brightness value. There is no try
        /// block, so a library exception reaches the caller.
        /// </summary>
        override public int m_GetCameraBlack(int CameraIndex)
        {
            if (IsGigE == false)
            {
                CameraProperty pc = cam.GetProperty(PropertyType.Brightness);
                return ((int)pc.valueA);
            }
            else
            {
                CameraProperty pc = GigEcam.GetProperty(PropertyType.Brightness);
                return ((int)pc.valueA);
            }
        }

        override public void m_SetLogMode(int CameraIndex,bool Mode)
        {
            return;
        }

        override public void m_SetLogValue(int CameraIndex, int Value)
        {
            return;
        }

        override public void m_SetAdditionnalBoolFeature1(int CameraIndex, bool Value)
        {
            return;
        }

        override public void m_SetHotPixelCorrection(int CameraIndex, bool Value, int Mode)
        {
            return;
        }

        override public int m_GetOptimalPixelClock(int CameraIndex)
        {
            return 0;
        }

        override public void m_SetFixedPatternCorrection(int CameraIndex, bool Value, int mode)
        {
            return;
        }

        override public void m_SetJumboFrames(int CameraIndex, bool value)
        {
            return;
        }

        override public void m_SetBlackReference(int CameraIndex, bool value)
        { 
            return;
        }
        
        override public void m_SetReverseX(int CameraIndex, bool value)
        {
            return;
        }
        
        /// <summary>
        /// Returns the sensor temperature in °C, or 0 when the property is absent. CurrentTarget is
        /// always 0.
        /// </summary>
        override public float m_GetCameraTemp(int CameraIndex,out double CurrentTarget)
        {
            CurrentTarget = 0;
            double temperature = 0;

            if (IsGigE == false)
            {
                CameraProperty pc = cam.GetProperty(PropertyType.Temperature);
                // valueA is read as tenths of a kelvin. For example, 3000 gives 300.0 − 273.15 =
                // 26.85 °C.
                if ((pc!=null) && (pc.present))
                    temperature =  ((double)pc.valueA / 10.0) - 273.15;
            }
            else
            {
                CameraProperty pc = GigEcam.GetProperty(PropertyType.Temperature);
                if ((pc != null) && (pc.present))
                    temperature = ((double)pc.valueA / 10.0) - 273.15;
            }
            return ((float)temperature);
        }

        override public void m_SetCameraTemp(int CameraIndex,float TargetTemp, int Parameter2)
        {
            return;
        }

        override public string m_GetFanStatus(int CameraIndex)
        {
            return "9999";
        }
        
        override public void m_SetCameraFan(int CameraIndex, int FanSpeed)
        {
            return;
        }

        override public void m_SetThroughputLimit(int CameraIndex, int Limit)
        {
            return;
        }

        override public void m_SetNUC(int CameraIndex, int Value)
        {
            return;
        }

        override public void m_SetColorWB(Int64 WB_R, Int64 WB_G, Int64 WB_B)
        {
            return;
        }

       public bool IsOpen
        {
            get { return m_open; }
        }

        /// <summary>
        /// Open the camera with the given index.
        /// </summary>
        override public void m_Open(uint index)
        {
            // DeviceOpenedEvent, raised through Open, follows only a successful m_OpenCamera; a
            // failed open raises no open event.
            if (m_OpenCamera((int)index)) Open();

        }
        
        /// <summary>
        /// Connects the first camera on the bus and resets it to a known state. The steps are: read
        /// the interface type to set IsGigE, connect, read parameters with m_GetCameraParameters,
        /// then set full-sensor size, grab configuration and manual properties. It returns false on
        /// any failure; some steps report and return at once, others reach the outer catch.
        /// </summary>
        public bool m_OpenCamera(Int32 CameraIndex)
        {
            try
            {
                // Create a camera object to hold our device
                FlyCapture2Managed.ManagedBusManager managedBus = new FlyCapture2Managed.ManagedBusManager();

                // The camera count is only logged. The camera at index 0 is used whatever the
                // count, and CameraIndex only reaches m_GetCameraParameters.
                uint count = managedBus.GetNumOfCameras();

                ExceptionMessage = "m_OpenCamera PointGrey, nb found = " + count;
                ExceptionEvent();

                FlyCapture2Managed.ManagedPGRGuid camera = managedBus.GetCameraFromIndex(0);

                InterfaceType ift = managedBus.GetInterfaceTypeFromGuid(camera);

                ExceptionMessage = "m_OpenCamera PointGrey, first camera type : " + ift.ToString();
                ExceptionEvent();

                // IsGigE must be settled before any other call, because every later branch in this
                // class depends on it.
                if ((ift == InterfaceType.Usb2) || (ift == InterfaceType.Usb3))
                    IsGigE = false;

                if (ift == InterfaceType.GigE)
                    IsGigE = true;

                if (IsGigE == false)
                {
                    ExceptionMessage = "Starting to open USB camera";
                    ExceptionEvent();

                    cam = new ManagedCamera();

                 
                    cam.Connect(camera);

                    // Get the camera information
                    CameraInfo camInfo = cam.GetCameraInfo();

                    ExceptionMessage = "USB Camera connected : " + camInfo.modelName + " serial " + camInfo.serialNumber;
                    ExceptionEvent();

                    // Parameters are read from the camera's state as connected, before the reset
                    // below, so SensorWidth and SensorHeight are known when the full-size settings
                    // are built.
                    m_GetCameraParameters(CameraIndex);

                    a_CameraParameters.BinningX = 1;
                    a_CameraParameters.BinningY = 1;

                    m_open = true;

                    // When the camera has stored memory channels, channel 0 is restored first, so
                    // the writes below apply on top of those stored settings.
                    if (cam.GetMemoryChannelInfo() > 0)
                    {
                        cam.RestoreFromMemoryChannel(0);
                    }

                    // Set the settings to max

                    float percentage = 100;
                    // Full sensor from the current offsets, 8-bit mono, Mode0, 100 percent packet
                    // size. SetupGrab replaces this layout when a grab starts.
                    FlyCapture2Managed.Format7ImageSettings settings = new FlyCapture2Managed.Format7ImageSettings();

                    // Use max image size

                    settings.offsetX = (uint)a_CameraParameters.AoI_PosX;
                    settings.offsetY = (uint)a_CameraParameters.AoI_PosY;
                    settings.width = (uint)a_CameraParameters.SensorWidth;
                    settings.height = (uint)a_CameraParameters.SensorHeight;

                    settings.pixelFormat = PixelFormat.PixelFormatMono8;
                    settings.mode = Mode.Mode0;

                    // The AOI and maxima are set to the full sensor to match the settings written
                    // below.
                    a_CameraParameters.AOI_X = (int)(a_CameraParameters.SensorWidth);
                    a_CameraParameters.AOI_Y = (int)(a_CameraParameters.SensorHeight);
                    a_CameraParameters.WidthMax = a_CameraParameters.SensorWidth;
                    a_CameraParameters.HeightMax = a_CameraParameters.SensorHeight;
                    try
                    {

                        cam.SetFormat7Configuration(settings, percentage);

                     }
                    catch (Exception except)
                    {
                         ShowException(except, "Opening camera : resetting the image format error : " + GetLastErrorMessage());

                        // Failure ends the open with false, so m_Open raises no DeviceOpenedEvent.
                        return (false);
                    }

                    uint value = 0;

                    try
                    {
                        // Writes 0 to the register at 0x1068. A failure here also ends the open
                        // with false.
                        cam.WriteRegister(0x1068, value);
                    }
                    catch (Exception except)
                    {
                        ShowException(except, "Writing register for 16 bits LSB/MSB " + GetLastErrorMessage());
                        return (false);
                    }


                    // USB grabbing uses a 10000 ms retrieve timeout, 10 driver buffers and frame
                    // dropping.
                    FlyCapture2Managed.FC2Config config = new FlyCapture2Managed.FC2Config();
                    config = cam.GetConfiguration();
                    config.grabTimeout = 10000;
                    config.numBuffers = 10;
                    config.grabMode = GrabMode.DropFrames;

                    try
                    {
                        cam.SetConfiguration(config);
                    }
                    catch (Exception except)
                    {
                        ShowException(except, "Opening camera : setting the camera config error : " + GetLastErrorMessage());
                        return (false);
                    }

                    // Gain and frame rate are switched off and to manual. Shutter and gain are
                    // switched to manual absolute control, auto exposure and sharpness are turned
                    // off, and gamma is turned on. Each write happens only when the camera reports
                    // the property present.
                    FlyCapture2Managed.CameraProperty pc = cam.GetProperty(PropertyType.Gain);
                    pc.autoManualMode = false;
                    pc.onOff = false;
                    if (pc.present)
                        cam.SetProperty(pc);

                    pc = cam.GetProperty(PropertyType.FrameRate);
                    pc.autoManualMode = false;
                    pc.onOff = false;
                    if (pc.present)
                        cam.SetProperty(pc);

                    pc = cam.GetProperty(PropertyType.Shutter);
                    pc.autoManualMode = false;
                    pc.onePush = false;
                    pc.absControl = true;
                    if (pc.present)
                        cam.SetProperty(pc);

                    pc = cam.GetProperty(PropertyType.Gain);
                    pc.autoManualMode = false;
                    pc.onePush = false;
                    pc.absControl = true;
                    if (pc.present)
                        cam.SetProperty(pc);

                    pc = cam.GetProperty(PropertyType.Gamma);
                    pc.onOff = true;
                    pc.absControl = true;
                    if (pc.present)
                        cam.SetProperty(pc);

                    pc = cam.GetProperty(PropertyType.AutoExposure);
                    pc.autoManualMode = false;
                    pc.onOff = false;
                    pc.onePush = false;
                    if (pc.present)
                        cam.SetProperty(pc);
                    
                    pc = cam.GetProperty(PropertyType.Sharpness);
                    pc.autoManualMode = false;
                    pc.onOff = false;
                    if (pc.present)
                        cam.SetProperty(pc);

                    ExceptionMessage = "USB Camera resetted";
                    ExceptionEvent();

                    return (true);
                }
                else // Setting GigE camera
                {

                    ExceptionMessage = "Starting to open GigE camera";
                    ExceptionEvent();

                    // The GigE path configures the link first, then reads parameters. It uses a
                    // single driver buffer in BufferFrames mode, where USB uses 10 buffers and
                    // drops frames.
                    GigEcam = new ManagedGigECamera();

                    GigEcam.Connect(camera);

                    FlyCapture2Managed.GigEProperty prop = new FlyCapture2Managed.GigEProperty();
                    prop.propType = GigEPropertyType.HeartbeatTimeout;
                    prop = GigEcam.GetGigEProperty(GigEPropertyType.HeartbeatTimeout);
                    prop.value = 10000; // 10000ms if you put 0, "heartbeat" disabled
                    GigEcam.SetGigEProperty(prop);
                    prop = GigEcam.GetGigEProperty(GigEPropertyType.HeartbeatTimeout);

                    ExceptionMessage = "GigE Camera open, heartbeat is : " + prop;
                    ExceptionEvent();
                    
                    // With JumboFrames requested, the packet size is set to 9000 bytes and the
                    // value read back is logged.
                    if (a_CameraParameters.JumboFrames)
                    {
                        FlyCapture2Managed.GigEProperty prop2 = new FlyCapture2Managed.GigEProperty();
                        prop.propType = GigEPropertyType.PacketSize;
                        prop2 = GigEcam.GetGigEProperty(GigEPropertyType.PacketSize);
                        prop2.value = 9000; // Jumbo frames activated
                        GigEcam.SetGigEProperty(prop2);
                        prop2 = GigEcam.GetGigEProperty(GigEPropertyType.PacketSize);
                        ExceptionMessage = "GigE Camera open, Packet size set to : " + prop2;
                        ExceptionEvent();
                    }

                    GigEcam.WriteGVCPRegister(0x954, 1);
                    
                    uint regValue = GigEcam.ReadGVCPRegister(0x954);


                    FlyCapture2Managed.CameraInfo camInfo = GigEcam.GetCameraInfo();

                    ExceptionMessage = "GigE Camera connected : " + camInfo.modelName + " serial " + camInfo.serialNumber;
                    ExceptionEvent();


                    // Parameters are read after the link settings, then AOI and maxima are forced
                    // to the full sensor size.
                    m_GetCameraParameters(CameraIndex);

                    a_CameraParameters.BinningX = 1;
                    a_CameraParameters.BinningY = 1;

                    a_CameraParameters.WidthMax = a_CameraParameters.SensorWidth;
                    a_CameraParameters.HeightMax = a_CameraParameters.SensorHeight;

                    a_CameraParameters.AOI_X = a_CameraParameters.SensorWidth;
                    a_CameraParameters.AOI_Y = a_CameraParameters.SensorHeight;

                    m_open = true;


                    GigEImageSettingsInfo imageInfo = new GigEImageSettingsInfo();

                    uint value = 0;

                    try
                    {
                        GigEcam.WriteRegister(0x1068, value);
                        ExceptionMessage = "m_OpenCamera GigE : set MSB/MSB order done !";
                        ExceptionEvent();

                    }
                    catch (Exception except)
                    {
                        ShowException(except, "Writing register for 16 bits LSB/MSB " + GetLastErrorMessage());
                        return (false);
                    }

                    // GigE grabbing uses a 10000 ms retrieve timeout, 1 driver buffer and
                    // BufferFrames mode.
                    FlyCapture2Managed.FC2Config config = new FlyCapture2Managed.FC2Config();
                    config = GigEcam.GetConfiguration();
                    config.grabTimeout = 10000;
                    config.numBuffers = 1;
                    config.grabMode = GrabMode.BufferFrames;

                    try
                    {
                        GigEcam.SetConfiguration(config);
                        ExceptionMessage = "m_OpenCamera GigE : set GigE link buffers/timeout done !";
                        ExceptionEvent();
                    }
                    catch (Exception except)
                    {
                        ShowException(except, "Opening camera : setting the camera config error : " + GetLastErrorMessage());
                        return (false);
                    }

                   

                    // The same property reset as USB follows, with absolute control also set on
                    // gain; each step is logged.
                    FlyCapture2Managed.CameraProperty pc = GigEcam.GetProperty(PropertyType.Gain);
                    pc.autoManualMode = false;
                    pc.onOff = false;
                    pc.absControl = true;
                    if (pc.present)
                        GigEcam.SetProperty(pc);

                    ExceptionMessage = "m_OpenCamera GigE : Reinit Gain settings done !";
                    ExceptionEvent();

                    pc = GigEcam.GetProperty(PropertyType.FrameRate);
                    pc.autoManualMode = false;
                    pc.onOff = false;
                    if (pc.present)
                        GigEcam.SetProperty(pc);

                    ExceptionMessage = "m_OpenCamera GigE : Reinit Framerate settings done !";
                    ExceptionEvent();

                    pc = GigEcam.GetProperty(PropertyType.Shutter);
                    pc.autoManualMode = false;
                    pc.onePush = false;
                    pc.absControl = true;
                    if (pc.present)
                        GigEcam.SetProperty(pc);

                    ExceptionMessage = "m_OpenCamera GigE : Reinit Shutter settings done !";
                    ExceptionEvent();

                    pc = GigEcam.GetProperty(PropertyType.Gamma);
                    pc.onOff = true;
                    pc.absControl = true;
                    if (pc.present)
                        GigEcam.SetProperty(pc);

                    ExceptionMessage = "m_OpenCamera GigE : Reinit Gamma settings done !";
                    ExceptionEvent();

                    pc = GigEcam.GetProperty(PropertyType.AutoExposure);
                    pc.autoManualMode = false;
                    pc.onOff = false ;
                    pc.onePush = false;
                    if (pc.present)
                        GigEcam.SetProperty(pc);

                    ExceptionMessage = "m_OpenCamera GigE : Reinit auto exposure settings done !";
                    ExceptionEvent();

                    pc = GigEcam.GetProperty(PropertyType.Sharpness);
                    pc.autoManualMode = false;
                    pc.onOff = false;
                    if (pc.present)
                        GigEcam.SetProperty(pc);

                    ExceptionMessage = "m_OpenCamera GigE : Reinit sharpness settings done !";
                    ExceptionEvent();

                    ExceptionMessage = "GigE Camera resetted";
                    ExceptionEvent();

                    return (true);
                }
            }
            catch (Exception e)
            {
                ShowException(e, "Generic Open Camera " + GetLastErrorMessage());
                return false;
            }
        }

        /// <summary>
        /// Close the camera.
        /// </summary>
        /// <returns>true if operation carried out</returns>
        public bool m_CloseCamera(int CameraIndex)
        {
            try
            {
                // Disconnects whichever object IsGigE selects and clears m_open, without raising
                // device events. A failure is reported and returns false.
                if (IsGigE == false)
                    cam.Disconnect();
                else
                    GigEcam.Disconnect();

                m_open = false;

                return true;
            }
            catch (Exception e)
            {
                ShowException(e, "Generic Close camera" + GetLastErrorMessage());
                return false;
            }
        }

        override public void Close()
        {
            // Raises DeviceClosingEvent, which also clears m_open, before the disconnect.
            OnDeviceClosingEvent();

            if (IsGigE == false)
            {
                // A device is only disconnected when it reports itself connected; for USB the
                // object is then disposed as well. m_open stays false through the closing event
                // either way.
                if (cam.IsConnected() == true)
                { 
                    cam.Disconnect();
                    cam.Dispose();
                    m_open = false;
                }
            }
            else
            {
                if (GigEcam.IsConnected() == true)
                {
                    GigEcam.Disconnect();
                    m_open = false;
                }
            }
        }
        
        /// Grab a single frame.
        override public void OneShot()
        {
            // Starts a single-frame grab only when the camera is open and no earlier grab thread
            // is alive.
            if ((m_open) && ((m_grabThread == null) || (m_grabThread.IsAlive == false)))
            {
                // A queue limit of 1 together with m_grabOnce makes the loop end after the first
                // queued frame.
                m_numberOfBuffersUsed = 1;
                m_grabOnce = true;

                // In trigger mode Grab runs on the caller's thread; with TriggerActive set it
                // prepares capture and returns without entering its loop.
                if (TriggerActive == true)
                {
                    Grab();
                    return;
                }

                // The flag is set before Start, so the new thread sees it true on its first loop
                // test.
                m_grabThreadRun = true;
                m_grabThread = new Thread(new ThreadStart(Grab));
                m_grabThread.Start();
     
                m_grabThread.Name = "Generic Grab Thread";
            }
        }

        /// Start continuous grabbing until Stop is called.
        override public void ContinuousShot()
        {
            // Starts continuous grabbing only when open and no loop is flagged as running. Frames
            // are queued until Stop clears m_grabThreadRun.
            if ((m_open) && (m_grabThreadRun == false))
            {
                m_grabOnce = false;
                // The limit of 100 exceeds NUM_BUFFERS, so overflow is handled by
                // EnqueueTakenImage's cap of 50.
                m_numberOfBuffersUsed = 100;
                if (TriggerActive == true)
                {
                    Grab();
                    return;
                }
                m_grabThreadRun = true;
                m_grabThread = new Thread(new ThreadStart(Grab));
                m_grabThread.Start();

                m_grabThread.Name = "Generic Grab Thread";
            }
        }

        /// <summary>
        /// Ends a running grab loop and waits for its thread to exit. When no loop is flagged, it
        /// only waits 200 ms.
        /// </summary>
        override public void Stop()
        {
            if (m_open && (m_grabThreadRun == false))
            {
                try
                {
                    // No loop is flagged, so the only work is the delay.
                    Thread.Sleep(200);
                }
                catch (Exception e)
                {
                    ShowException(e, "Generic stopping grab" + GetLastErrorMessage());
                }
            }
            else
            if ((m_open) && (m_grabThreadRun == true))
            {
                try
                {
                    // After the delay the flag is cleared and Join blocks until Grab finishes its
                    // current pass, runs CleanUpGrab (which waits a further 500 ms) and raises
                    // GrabbingStoppedEvent.
                    Thread.Sleep(200);
                    m_grabThreadRun = false;
                    m_grabThread.Join();
                }
                catch (Exception e)
                {
                    ShowException(e, "Generic stopping grab Grab running" + GetLastErrorMessage());
                }
            }
        }
        /// <summary>
        /// Returns the oldest queued image without removing it, or null when the queue is empty.
        /// The same image comes back until ReleaseImage drops it.
        /// </summary>
        override public ImageCam GetCurrentImage()
        {
            lock (m_lockObject)
            {
                if (m_grabbedBuffers.Count > 0)
                {
                    return (m_grabbedBuffers[0]).ImageData;
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the RawBuffer of the oldest GrabResult, or null when the queue is empty.
        /// </summary>
        public byte[] GetRawBuffer()
        {
            lock (m_lockObject)
            {
                if (m_grabbedBuffers.Count > 0)
                {
                    return ((GrabResult)m_grabbedBuffers[0]).RawBuffer;
                }
            }
            return null;
        }



        /// <summary>
        /// Runs on its own thread, started by Grab. It shows a FrameCounter window and refreshes it
        /// every 100 ms while m_grabThreadRun is true, then closes it. LostFrames is reset when the
        /// window opens.
        /// </summary>
        override public void m_DisplayStats()
        {
            FrameCounter CounterSetting = new FrameCounter();
            CounterSetting.Show();
            LostFrames = 0;

            StatsWindowsInProgress = true;

            int diff = 0;

            while (m_grabThreadRun == true)
            {
                System.Threading.Thread.Sleep(100);

                if (ProgressBarActive == true)
                {
                    CounterSetting.Exposure_progressBar.Visible = true;
                    CounterSetting.Exposure_progressBar.Minimum = 0;
                    CounterSetting.Exposure_progressBar.Maximum = (int)a_CameraParameters.ExposureTimeAbs;

                    // Ticks are 100 ns units, so dividing by 10 gives microseconds since
                    // ExposureStartTick. These are compared with ExposureTimeAbs as the bar
                    // maximum.
                    diff = (int)((System.DateTime.Now.Ticks - ExposureStartTick) / 10);

                    // The value is held within the bar's range: past the maximum shows full, and a
                    // negative difference also shows full.
                    if (diff > CounterSetting.Exposure_progressBar.Maximum)
                        CounterSetting.Exposure_progressBar.Value = CounterSetting.Exposure_progressBar.Maximum;
                    else
                        if (diff < 0)
                            CounterSetting.Exposure_progressBar.Value = CounterSetting.Exposure_progressBar.Maximum;
                    else
                            CounterSetting.Exposure_progressBar.Value = diff;
                }
                else
                    CounterSetting.Exposure_progressBar.Visible = false;

                CounterSetting.BufferUsed_Label.Text = BuffersUsed.ToString();
                CounterSetting.Lostframes_Label.Text = LostFrames.ToString();
                CounterSetting.TimeOut_Label.Text = TimeOut.ToString();
                CounterSetting.GrabError_Label.Text = GrabError.ToString();
                StatsWindowsInProgress = true;
                // This thread has no message loop of its own, so DoEvents processes the window's
                // messages on every pass.
                Application.DoEvents();
            }
            StatsWindowsInProgress = false;
            CounterSetting.Close();
        }

        /// Release the Image
         
        override public bool ReleaseImage()
        {
            // Drops the oldest queued frame and updates BufferUsed with the remaining count. It
            // returns false when nothing was queued. The grab loop also calls it when the
            // single-shot limit is reached.
            lock (m_lockObject)
            {
                if (m_grabbedBuffers.Count > 0)
                {
                    m_grabbedBuffers.RemoveAt(0);
                    BufferUsed = m_grabbedBuffers.Count;
                  
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the stored error text and clears it, so each message is returned once. When
        /// nothing is stored it refreshes from GetLastErrorText first.
        /// </summary>
        override public string GetLastErrorMessage()
        {
            if (m_lastError.Length == 0)
            {
                UpdateLastError();
            }
            string err = m_lastError;
            m_lastError = "";
            return err;
        }

        // External trigger management

        override public void m_SetExternalTriggerMode(int Count, bool TriggerMode)
        {
            // Only sets TriggerActive; the camera's trigger is not configured here, and Count and
            // TriggerMode are not used.
            try
            {
                TriggerActive = true;
            }
            catch (Exception e)
            {
                ShowException(e, "Generic set external trigger mode " + GetLastErrorMessage());
            }
        }


        override public void m_DisableExternalTriggerMode()
        {
            try
            {
                TriggerActive = false;
            }
            catch (Exception e)
            {
                ShowException(e, "Generic set external trigger off " + GetLastErrorMessage());
            }
        }

        override public void m_SetExternalOutputTriggerExposureActive()
        {

        }
         
        override public void m_SetExternalOutputTriggerSoftwareTrigger()
        {

        }

        override public void m_SetExternalTriggerOn()
        {

        }
        override public void m_SetExternalTriggerOff()
        {

        }

      
        /// <summary>
        /// Raises the opened event through OnDeviceOpenedEvent, which also sets m_open.
        /// </summary>
        protected void Open()
        {
            OnDeviceOpenedEvent();
        }



        /// <summary>
        /// Setup the camera for grabbing and start capturing.
        /// </summary>
        protected void SetupGrab()
        {
            // Clearing the queue first means frames left from an earlier grab are not served as
            // new ones.
            lock (m_lockObject)
            {
                m_grabbedBuffers.Clear();
            }

            try
            {
                if (IsGigE == false) // USB or IEEE
                {
                    bool supported = false;
                    // On USB, the mode and pixel format are chosen from a_CameraParameters,
                    // written with SetFormat7Configuration, and capture is started.
                    bool OverlapProcessing = true;

                    Format7Info fmt7Info = new Format7Info();
                    fmt7Info = cam.GetFormat7Info(Mode.Mode7, ref supported);

                    // Overlap processing needs both camera support for Mode7 and a non-zero
                    // Overlapping parameter.
                    if ((!supported) || (a_CameraParameters.Overlapping == 0))
                        OverlapProcessing = false;

                    StringBuilder infoText = new StringBuilder();
                    infoText.AppendFormat("Max image pixels: ({0}, {1})\n", fmt7Info.maxWidth, fmt7Info.maxHeight);
                    infoText.AppendFormat("Image Unit size: ({0}, {1})\n", fmt7Info.imageHStepSize, fmt7Info.imageVStepSize);
                    infoText.AppendFormat("Offset Unit size: ({0}, {1})", fmt7Info.offsetHStepSize, fmt7Info.offsetVStepSize);
                    ExceptionMessage = infoText.ToString();
                    ExceptionEvent();

                    // A zero AOI takes the full Width and Height when unbinned and half of them
                    // when binned. For example, with binning 2 and Width 1920, AOI_X becomes 960.
                    if ((a_CameraParameters.BinningX == 1) || (a_CameraParameters.BinningX == 0))
                    {
                        if (a_CameraParameters.AOI_X == 0)
                            a_CameraParameters.AOI_X = a_CameraParameters.Width;
                        if (a_CameraParameters.AOI_Y == 0)
                            a_CameraParameters.AOI_Y = a_CameraParameters.Height;
                    }
                    else
                    {
                        if (a_CameraParameters.AOI_X == 0)
                            a_CameraParameters.AOI_X = a_CameraParameters.Width / 2;
                        if (a_CameraParameters.AOI_Y == 0)
                            a_CameraParameters.AOI_Y = a_CameraParameters.Height / 2;
                    }

                    Format7ImageSettings imageSettings = new Format7ImageSettings();
                    // Capture uses 100 percent of the packet size. The offsets and size come
                    // straight from the AOI parameters, with no check against the sensor size.
                    float percentage = 100;

                    imageSettings.offsetX = (uint)a_CameraParameters.AoI_PosX;
                    imageSettings.offsetY = (uint)a_CameraParameters.AoI_PosY;
                    imageSettings.width = (uint)a_CameraParameters.AOI_X;
                    imageSettings.height = (uint)a_CameraParameters.AOI_Y;

                    // Mode rule: unbinned gives Mode7 with overlap, otherwise Mode0; any binning
                    // above 1 gives Mode1. The mode is chosen here so its pixel-format list can be
                    // queried.
                    if ((a_CameraParameters.BinningX == 1) || (a_CameraParameters.BinningX == 0))
                    {
                        if (OverlapProcessing == true)
                            imageSettings.mode = Mode.Mode7;
                        else
                            imageSettings.mode = Mode.Mode0;
                    }
                    else
                        imageSettings.mode = Mode.Mode1;

                    // The format bit field of the chosen mode decides whether a raw variant is
                    // available.
                    Format7Info modeInfo = cam.GetFormat7Info(imageSettings.mode, ref supported);

                    // A raw format is used only when the mode lists it and the Raw parameter is
                    // true; otherwise the mono format with the same depth is used. A PixelFormat
                    // string other than the three names leaves the format unset.
                    if (a_CameraParameters.PixelFormat == "Mono8")
                    {
                        if (((modeInfo.pixelFormatBitField & ((uint)PixelFormat.PixelFormatRaw8)) == (uint)PixelFormat.PixelFormatRaw8) &&
                            (a_CameraParameters.Raw == true))
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw8;
                        else
                            imageSettings.pixelFormat = PixelFormat.PixelFormatMono8;
                    }

                    if (a_CameraParameters.PixelFormat == "Mono12")
                    {
                        if (((modeInfo.pixelFormatBitField & ((uint)PixelFormat.PixelFormatRaw12)) == (uint)PixelFormat.PixelFormatRaw12) &&
                            (a_CameraParameters.Raw == true))
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw12;
                        else
                            imageSettings.pixelFormat = PixelFormat.PixelFormatMono12;
                    }

                    if (a_CameraParameters.PixelFormat == "Mono16")
                    {
                        if (((modeInfo.pixelFormatBitField & ((uint)PixelFormat.PixelFormatRaw16)) == (uint)PixelFormat.PixelFormatRaw16) &&
                            (a_CameraParameters.Raw == true))
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw16;
                        else
                            imageSettings.pixelFormat = PixelFormat.PixelFormatMono16;
                    }

                    // The mode is assigned again with the same rule. A binning value of 0 is
                    // normalised to 1 on both axes for later calls.
                    if ((a_CameraParameters.BinningX == 1) || (a_CameraParameters.BinningX == 0))
                    {
                        if (OverlapProcessing == true)
                            imageSettings.mode = Mode.Mode7;
                        else
                            imageSettings.mode = Mode.Mode0;

                        if (a_CameraParameters.BinningX == 0)
                            a_CameraParameters.BinningX = 1;

                        if (a_CameraParameters.BinningY == 0)
                            a_CameraParameters.BinningY = 1;
                    }
                    else
                        imageSettings.mode = Mode.Mode1;

                    ExceptionMessage = "Setting up grab in USB/IEEE, Image size and mode are : " + imageSettings.offsetX + ", " + imageSettings.offsetY + ", " + imageSettings.width + ", " + imageSettings.height + ", " + imageSettings.pixelFormat + ", " + imageSettings.mode;
                    ExceptionEvent();

                    // A failure here or in StartCapture goes to the outer catch, which reports it;
                    // Grab then goes on to allocate buffers and enter its loop.
                    cam.SetFormat7Configuration(imageSettings, percentage);

                    // Start capturing images
                    cam.StartCapture();

                    ExceptionMessage = "USB/IEEE Fomat7 set and grab started.";
                    ExceptionEvent();

                    // A 200 ms pause follows the capture start on USB.
                    System.Threading.Thread.Sleep(200);
                }
                else // GigE camera
                {

                    // Packet resend is enabled before each GigE capture. A failure is reported and
                    // setup continues.
                    try
                    {
                        FlyCapture2Managed.GigEConfig gen = GigEcam.GetGigEConfig();
                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters got GigEConfig";
                        ExceptionEvent();

                        gen.enablePacketResend = true;

                        GigEcam.SetGigEConfig(gen);

                        ExceptionMessage = "Camera PGR GigE m_GetCameraParameters set GigEConfig";
                        ExceptionEvent();
                    }
                    catch (Exception gigEexcept)
                    {
                        ShowException(gigEexcept, "PGR GigE Setup grab : packet resend" + GetLastErrorMessage());
                    }

                    // Same zero-AOI fallback as USB: full Width and Height, or half when binned.
                    if ((a_CameraParameters.BinningX ==1)||(a_CameraParameters.BinningX ==0))
                    {
                        if (a_CameraParameters.AOI_X == 0)
                            a_CameraParameters.AOI_X = a_CameraParameters.Width;
                        if (a_CameraParameters.AOI_Y == 0)
                            a_CameraParameters.AOI_Y = a_CameraParameters.Height;

                        ExceptionMessage = "Setupgrab : GigE format setting AoI." + a_CameraParameters.Width + " " + a_CameraParameters.Height;
                        ExceptionEvent();
                    }
                    else
                    { 
                        if (a_CameraParameters.AOI_X == 0)
                            a_CameraParameters.AOI_X = a_CameraParameters.Width/2;
                        if (a_CameraParameters.AOI_Y == 0)
                            a_CameraParameters.AOI_Y = a_CameraParameters.Height/2;

                        ExceptionMessage = "Setupgrab : GigE format setting AoI Bin2." + a_CameraParameters.Width + " " + a_CameraParameters.Height;
                        ExceptionEvent();
                    }

                    if (a_CameraParameters.BinningX == 1 || (a_CameraParameters.BinningX == 0))
                    {
                        ExceptionMessage = "Setupgrab : GigE format setting Bin1 : done.";
                        ExceptionEvent();

                    }
                    else
                    {

                        ExceptionMessage = "Setupgrab : GigE format setting Bin2 : done.";
                        ExceptionEvent();
                    }


                    // The current GigE settings are read first, so fields not set below keep the
                    // camera's values.
                    GigEImageSettings imageSettings = GigEcam.GetGigEImageSettings();

                    ExceptionMessage = "Setupgrab : get GigE image setting : done.";
                    ExceptionEvent();

                    imageSettings.offsetX = (uint)a_CameraParameters.AoI_PosX;
                    imageSettings.offsetY = (uint)a_CameraParameters.AoI_PosY;
                    imageSettings.width = (uint)a_CameraParameters.AOI_X;
                    imageSettings.height = (uint)a_CameraParameters.AOI_Y;



                    GigEImageSettingsInfo GigEcamInfo = new GigEImageSettingsInfo();

                    GigEcamInfo = GigEcam.GetGigEImageSettingsInfo();

                    // Raw versus mono follows the same rule as USB, checked against the GigE
                    // format bit field.
                    if (a_CameraParameters.PixelFormat == "Mono8")
                    {
                        if (((GigEcamInfo.pixelFormatBitField & ((uint)PixelFormat.PixelFormatRaw8)) == (uint)PixelFormat.PixelFormatRaw8) &&
                            (a_CameraParameters.Raw == true))
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw8;
                        else
                            imageSettings.pixelFormat = PixelFormat.PixelFormatMono8;

                    }

                    if (a_CameraParameters.PixelFormat == "Mono12")
                    {
                        if (((GigEcamInfo.pixelFormatBitField & ((uint)PixelFormat.PixelFormatRaw12)) == (uint)PixelFormat.PixelFormatRaw12) &&
                            (a_CameraParameters.Raw == true))
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw12;
                        else
                            imageSettings.pixelFormat = PixelFormat.PixelFormatMono12;

                    }


                    if (a_CameraParameters.PixelFormat == "Mono16")
                    {
                        if (((GigEcamInfo.pixelFormatBitField & ((uint)PixelFormat.PixelFormatRaw16)) == (uint)PixelFormat.PixelFormatRaw16) &&
                            (a_CameraParameters.Raw == true))
                            imageSettings.pixelFormat = PixelFormat.PixelFormatRaw16;
                        else
                            imageSettings.pixelFormat = PixelFormat.PixelFormatMono16;
                    }

                    FlyCapture2Managed.Mode mode = FlyCapture2Managed.Mode.Mode0;
                    bool OverlapProcessing = true;

                    // Here Mode7 is chosen from the Overlapping parameter alone; unlike the USB
                    // path, camera support for Mode7 is not queried.
                    if (a_CameraParameters.Overlapping == 0)
                        OverlapProcessing = false;

                    if (a_CameraParameters.BinningX == 1 || (a_CameraParameters.BinningX == 0))
                    {
                        if (OverlapProcessing == true)
                            mode = FlyCapture2Managed.Mode.Mode7;
                        else
                            mode = FlyCapture2Managed.Mode.Mode0;

                        if (a_CameraParameters.BinningX == 0)
                            a_CameraParameters.BinningX = 1;

                        if (a_CameraParameters.BinningY == 0)
                            a_CameraParameters.BinningY = 1;

                    }
                    else
                        mode = FlyCapture2Managed.Mode.Mode1;

                    ExceptionMessage = "Setting up grab in GigE, Image size and mode are : " + imageSettings.offsetX + ", " + imageSettings.offsetY + ", " + imageSettings.width + ", " + imageSettings.height + ", " + imageSettings.pixelFormat + ", " + mode;
                    ExceptionEvent();

                    // The imaging mode is written before the image settings, with a write of 0 to
                    // the register at 0x614 in between.
                    GigEcam.SetGigEImagingMode(mode);
                    
                    ExceptionMessage = "GigE Mode passed";
                    ExceptionEvent();
                    
                    GigEcam.WriteRegister(0x614, 0);            
                    
                    GigEcam.SetGigEImageSettings(imageSettings);

                    ExceptionMessage = "GigE setting passed";
                    ExceptionEvent();

                    // Capture starts last, after mode and settings have been written.
                    GigEcam.StartCapture();
                    
                    ExceptionMessage = "GigE grab started";
                    ExceptionEvent();
                }
            }
            catch (Exception e)
            {
                ShowException(e, "PGR Setup grab" + GetLastErrorMessage());
            }
        }

        /// <summary>
        /// The grab loop. Retrieves frames from the camera and queues them.
        /// </summary>
        protected unsafe void Grab()
        {
            // Runs the acquisition. It announces the start, opens the statistics window if
            // requested, resets the counters and calls SetupGrab. It then sizes the buffers from
            // the AOI and, unless in trigger mode, loops: retrieve a frame, copy it, wrap it in an
            // ImageCam and queue it. The loop stops when m_grabThreadRun goes false, then
            // CleanUpGrab runs and GrabbingStoppedEvent is raised.
            ExceptionMessage = "Grab loop : Entering method";
            ExceptionEvent();

            // GrabbingStartedEvent is raised before any setup, so listeners hear of the start even
            // if SetupGrab then fails.
            OnGrabbingStartedEvent();

            ExceptionMessage = "Grab loop : Main notified";
            ExceptionEvent();

            // The statistics thread is started only when none is showing, which is tracked by
            // StatsWindowsInProgress.
            if ((StatsWindowsInProgress == false) && (SeeGrabStats == true))
            {
                m_StatsDisplay = new Thread(m_DisplayStats);
                m_StatsDisplay.Start();

                m_StatsDisplay.Name = "Stats display Thread";
            }

            LostFrames = 0;
            TimeOut = 0;
            GrabError = 0;

            try
            {
                // Setup the grab object

                SetupGrab();


                LostFrames = 0;
                int pixelSize = 1;
                uint nCounter = 0;

                // Mono12 and Mono16 use 2 bytes per pixel; any other format string uses 1.
                if ((a_CameraParameters.PixelFormat == "Mono12") || (a_CameraParameters.PixelFormat == "Mono16"))
                {
                    pixelSize = 2;
                }
                // Sizes follow the AOI at grab start. For example, a 640x480 AOI in Mono12 gives
                // buffer 307,200 bytes and rawbuffer and localbuffer 614,400 bytes each. AOI
                // changes made during a grab do not resize them.
                buffer = new byte[a_CameraParameters.AOI_X * a_CameraParameters.AOI_Y ];
                rawbuffer = new byte[a_CameraParameters.AOI_X * a_CameraParameters.AOI_Y * pixelSize];

                // localbuffer is allocated once, and the same array is passed to every ImageCam
                // built in this grab.
                byte[] localbuffer = new byte[a_CameraParameters.AOI_X * a_CameraParameters.AOI_Y * pixelSize];

                // A single ManagedImage is reused for every retrieve; its data is copied out
                // before its buffer is released.
                ManagedImage image1 = new ManagedImage();

                // In trigger mode the loop is skipped entirely, so nothing here stops capture or
                // raises GrabbingStoppedEvent.
                if (TriggerActive == false)
                {
                    ExceptionMessage = "Grab loop : Entering loop";
                    ExceptionEvent();

                    while (m_grabThreadRun == true)
                    {


                        // The queue count is read without the lock, for display only.
                        BuffersUsed = m_grabbedBuffers.Count;

                        ExceptionMessage = "Grab loop buffer count : " + m_grabbedBuffers.Count;
                        ExceptionEvent();

                        // Manual exposure gives ExposureTimeAbs/1000 + 2000, so 50000 gives 2050.
                        // Auto exposure gives (ExposureTimeAbsMax+1000)/1000 + 1000, so a maximum
                        // of 30000 gives 1031.
                        if (a_CameraParameters.ExposureAuto == false)
                            GrabWaitingDelay = ((uint)((((double)a_CameraParameters.ExposureTimeAbs) / 1000) + 2000));
                        else
                            GrabWaitingDelay = ((uint)((((double)a_CameraParameters.ExposureTimeAbsMax + 1000) / 1000) + 1000));

                        // Retrieve an image. When an image is not available
                        // within the timeout, an exception is thrown.
                        try
                        {
                            ExceptionMessage = "Grab loop : try to retrieve image";
                            ExceptionEvent();



                            // RetrieveBuffer waits for the next frame. A failure, including the
                            // configured timeout, goes to the catch below.
                            if (IsGigE == false)
                                cam.RetrieveBuffer(image1);

                            else
                                GigEcam.RetrieveBuffer(image1);


                            if (image1 == null)
                            {
                                ExceptionMessage = "Grab loop retrieve image, raw image is null !!";
                                ExceptionEvent();


                            }
                            if (image1 != null)
                            {
                                lock (image1)
                                {


                                    // Only a frame with data is copied; a frame with null data
                                    // clears nCounter so nothing is queued on this pass.
                                    if (image1.data != null)
                                    {

                                        ExceptionMessage = "Grab loop : received rawImage size: " + image1.receivedDataSize;
                                        ExceptionEvent();

                                        // Copy image local buffer
                                        rawbuffer = new byte[rawbuffer.Length];
                                        // Copies exactly rawbuffer.Length bytes,
                                        // AOI_X*AOI_Y*pixelSize, from the frame's native data, so
                                        // the frame must hold at least that many bytes. After the
                                        // copy the native buffer can be released and reused.
                                        Marshal.Copy((IntPtr)image1.data, rawbuffer, 0, rawbuffer.Length);

                                        // Release the buffer if done so the image buffer can be reused
                                        image1.ReleaseBuffer();

                                        // nCounter marks a frame as ready to be queued after the
                                        // try block.
                                        nCounter = 1;

                                        ExceptionMessage = "Grab loop : rawImage has been copied to buffer and released";
                                        ExceptionEvent();

                                        // Logs the first eleven bytes, so rawbuffer must be at
                                        // least 11 bytes long.
                                        ExceptionMessage = "Grab loop : rawImage first values :" + rawbuffer[0] + " " + rawbuffer[1] + " " + rawbuffer[2] + " " + rawbuffer[3] + " " + rawbuffer[4] + " " + rawbuffer[5] + " " + rawbuffer[6] + " " + rawbuffer[7] + " " + rawbuffer[8] + " " + rawbuffer[9] + " " + rawbuffer[10] + " ";
                                        ExceptionEvent();

                                    }
                                    else
                                    {
                                        // Null data means no frame; a 5 ms pause follows before
                                        // the next pass.
                                        nCounter = 0;

                                        ExceptionMessage = "Grab loop : No image has been acquired, data = null !";
                                        ExceptionEvent();

                                        // Sleep for very brief period
                                        System.Threading.Thread.Sleep(5);
                                    }
                                }
                            }

                         }
                        catch (Exception e)
                        {
                            string message = GetLastErrorText();


                            // Errors are recognised by exact message text; a library message with
                            // any other wording takes the generic path at the end of this catch.
                            if (e.Message == "Isochronous image transfer is not started.")
                            {
                                ShowException(e, "PGR grab error not started : " + GetLastErrorMessage());

                                ExceptionMessage = "PGR grab error not started : " + GetLastErrorMessage();
                                ExceptionEvent();

                                // Clearing the flag here ends the loop. There is no continue, so
                                // execution goes on to the generic reporting below before the loop
                                // test fails; CleanUpGrab then runs again after the loop.
                                m_grabThreadRun = false;
                                CleanUpGrab();
                            }

                            // An inconsistent frame is counted by OnFrameError and capture is
                            // stopped and restarted, and the loop then retries.
                            if (e.Message == "There is an image consistency issue with this image.")
                            {
                                ExceptionMessage = "PGR grab error image inconsistency : " + GetLastErrorMessage();
                                ExceptionEvent();

                                ShowException(e, "PGR grab error image inconsistency : " + GetLastErrorMessage());
                                OnFrameError(0);

                                if (IsGigE == false)
                                {
                                    cam.StopCapture();
                                    cam.StartCapture();
                                }
                                else
                                {
                                    GigEcam.StopCapture();
                                    GigEcam.StartCapture();
                                }
                                ShowException(e, "PGR grab error image inconsistency : Acquisition restarted");

                                continue;
                            }

                            // A timeout is counted and announced, and the loop retries without
                            // counting a lost frame.
                            if (e.Message == "No buffer arrived within the specified timeout.")
                            {
                                TimeOut++;
                               
                                GrabTimeOutEvent();

                                continue;
                            }
                            // Any other error is reported, counted as a frame error, and the loop
                            // retries.
                            ShowException(e, "Generic grab error swallow" + GetLastErrorMessage());
                            
                            ExceptionMessage = "Generic grab error swallow " + GetLastErrorMessage();
                            ExceptionEvent();

                            if (image1 == null)
                            {
                                ExceptionMessage = "Grab loop error swallowing, raw image was null !!";
                                ExceptionEvent();

                            }
                            OnFrameError(0);
                            continue;
                        }

                        // Every catch branch ends with continue, so this point is only reached
                        // after a retrieve that did not throw.
                        if (nCounter > 0)
                        {
                            // With the single-shot limit of 1 and a frame still queued, the old
                            // frame is released and the new one discarded. The next pass then
                            // queues into the emptied list and ends the loop.
                            if (m_grabbedBuffers.Count == m_numberOfBuffersUsed)
                            {
                                ReleaseImage();
                                LostFrameEvent();
                            }
                            else
                            {
                                DateTime timestamp = System.DateTime.Now;

                                // The start time is now minus ExposureTimeAbs*10 ticks. For
                                // example, 20000 subtracts 200,000 ticks, which is 20 ms, and the
                                // date strings below are formatted from that instant.
                                DateTime grabstart = new DateTime((HighResolutionDateTime.UtcNow.Ticks) - ((long)a_CameraParameters.ExposureTimeAbs * 10));

                                // The image is sized by the AOI taken at grab start. Its date and
                                // time fields are zero-padded strings: two digits for day, month,
                                // hour, minute and second, and four for year and millisecond.
                                ImageData = new ImageCam((int)a_CameraParameters.AOI_X,
                                                        (int)a_CameraParameters.AOI_Y, null, null, false,
                                                         localbuffer, 
                                                         String.Format("{0:00}", grabstart.Day),
                                                         String.Format("{0:00}", grabstart.Month),
                                                         String.Format("{0:0000}", grabstart.Year),
                                                         String.Format("{0:00}", grabstart.Hour),
                                                         String.Format("{0:00}", grabstart.Minute),
                                                         String.Format("{0:00}", grabstart.Second),
                                                         String.Format("{0:0000}", grabstart.Millisecond),
                                                         grabstart.Ticks.ToString());

                                // The fresh rawbuffer copied for this frame is attached here. For
                                // 8-bit formats it also serves as Buffer; for Mono12 and Mono16,
                                // Buffer is not set here.
                                ImageData.Rawbuffer = rawbuffer;

                                if ((a_CameraParameters.PixelFormat != "Mono12") && (a_CameraParameters.PixelFormat != "Mono16"))
                                    ImageData.Buffer = ImageData.Rawbuffer;

                                // A new GrabResult per frame keeps queued entries independent of
                                // later frames.
                                CurrentgrabResult = new GrabResult();
                                CurrentgrabResult.ImageData = ImageData;

                                // EnqueueTakenImage may still drop the frame when the 50-entry cap
                                // is reached.
                                EnqueueTakenImage();
                                
                                ExceptionMessage = "Generic Grab : Image enqueued";
                                ExceptionEvent();
                                // Single-frame mode ends after the first frame enqueued.
                                if (m_grabOnce == true)
                                {
                                    // Only a frame that passed the limit check ends single-shot
                                    // mode; a frame discarded there does not.
                                    m_grabThreadRun = false;
                                }
                            }
                        }
                        else 
                        {
                            ExceptionMessage = "Generic Grab : No frame available";
                            ExceptionEvent();
                        }
                    }

                    // After a normal loop exit, capture is stopped and the queue cleared before
                    // GrabbingStoppedEvent is raised.
                    CleanUpGrab();

                    OnGrabbingStoppedEvent();
                }
            }
            catch (Exception e)
            {
                // A failure outside the per-frame catch, such as a buffer allocation error, ends
                // the grab: cleanup is attempted, with its own errors ignored, and
                // GrabbingStoppedEvent is still raised.
                string message = GetLastErrorText();

                ShowException(e, "Generic global grab exception" + GetLastErrorMessage());
                try
                {
                    CleanUpGrab();
                    GrabInProgress = false;
                }
                catch
                { }

                OnGrabbingStoppedEvent();
            }                             
        }

        /// <summary>
        /// Appends CurrentgrabResult under the lock and raises ImageReadyEvent while the lock is
        /// still held. A handler that reads the queue on another thread waits until it returns.
        /// When 50 frames are already waiting, the frame is counted as lost instead.
        /// </summary>
        protected void EnqueueTakenImage( )
        {
            lock (m_lockObject)
            {
                // NUM_BUFFERS is a uint, so the count is compared as an unsigned value.
                if (m_grabbedBuffers.Count < NUM_BUFFERS)
                {
                    m_grabbedBuffers.Add(CurrentgrabResult);
                    ExceptionMessage = ("EnqueueTakenImage : Image enqueued");
                    ExceptionEvent();

                    OnImageReadyEvent();
                }
                else
                {
                    // A dropped frame increments LostFrames and raises LostFrameEvent; GrabError
                    // is not changed.
                    LostFrames++;
                   LostFrameEvent();

                    ExceptionMessage = ("EnqueueTakenImage : Image dropped");
                    ExceptionEvent();
                }
             }
        }

        /// Clean up the grab state.
        protected void CleanUpGrab()
        {
            try
            {
                ExceptionMessage = "Cleaning up grab";
                ExceptionEvent();

                // Capture stops on whichever object IsGigE selects. A failure is reported, and
                // then GrabInProgress and the queue are left as they were.
                if (IsGigE == false)
                {
                    cam.StopCapture();
                }
                else
                {
                    GigEcam.StopCapture();
                }
                // From here on OnDeviceRemovedEvent reports removals even while the camera is
                // open.
                GrabInProgress = false;

                // Clearing discards any frames the consumer had not yet released, so
                // GetCurrentImage returns null after a grab ends.
                lock (m_lockObject)
                {
                    m_grabbedBuffers.Clear();
                }

                // Every cleanup ends with a 500 ms wait, which Stop's Join also waits through.
                System.Threading.Thread.Sleep(500);
            }
            catch (Exception e)
            {
                ShowException(e, "Generic Clean up grab" + GetLastErrorMessage());
            }
        }

        private string GetLastErrorText()
        {
            return "";
        }

        /// Update status for last error.
        private void UpdateLastError()
        {
            m_lastError = GetLastErrorText();
        }

   


        /// Emit an event that the device was opened.
        
        protected void OnDeviceOpenedEvent()
        {
            // m_open is set before the handlers run, so they see the camera as open.
            m_open = true;
            if (DeviceOpenedEvent != null)
            {
                DeviceOpenedEvent();
            }
        }

        /// Emit an event stating that the device is about to close.
        protected void OnDeviceClosingEvent()
        {
            // Marks the camera closed before notifying, so handlers see IsOpen as false.
            m_open = false;
            if (DeviceClosingEvent != null)
            {
                DeviceClosingEvent();
            }
        }


        /// Emit an event that the device was closed.
        protected void OnDeviceClosedEvent()
        {
            // Clears m_open and raises DeviceClosedEvent when handlers are attached.
            m_open = false;
            if (DeviceClosedEvent != null)
            {
                DeviceClosedEvent();
            }
        }

        /// Emit an event that we started grabbing in the main grab processing thread.
        protected void OnGrabbingStartedEvent()
        {
            // Each On...Event helper checks for handlers before raising, so having no subscribers
            // is allowed on these paths.
            if (GrabbingStartedEvent != null)
            {
                GrabbingStartedEvent();
            }
        }

        /// Emit an event that new image data is available.
        protected void OnImageReadyEvent()
        {
            if (ImageReadyEvent != null)
            {
                ImageReadyEvent();
            }
        }


        protected void OnFrameReadyEvent(uint i)
        {
            uint nCounter = 0;

            if (TriggerActive == true) // Video mode
            {
                BuffersUsed = m_grabbedBuffers.Count;

                if (nCounter > 0)
                {
                    ImageData = new ImageCam((int)a_CameraParameters.AOI_X,
                                                (int)a_CameraParameters.AOI_Y, buffer, null, false,
                                                 rawbuffer,
                                                 String.Format("{0:00}", System.DateTime.Now.Day),
                                                 String.Format("{0:00}", System.DateTime.Now.Month),
                                                 String.Format("{0:0000}", System.DateTime.Now.Year),
                                                 String.Format("{0:00}", System.DateTime.Now.Hour),
                                                 String.Format("{0:00}", System.DateTime.Now.Minute),
                                                 String.Format("{0:00}", System.DateTime.Now.Second),
                                                 String.Format("{0:0000}", System.DateTime.Now.Millisecond),
                                                 System.DateTime.Now.Ticks.ToString());

                    if ((a_CameraParameters.PixelFormat != "Mono12") &&
                        (a_CameraParameters.PixelFormat != "Mono16"))
                        ImageData.Buffer = ImageData.Rawbuffer;

                    CurrentgrabResult.ImageData = ImageData;

                    EnqueueTakenImage();
                }
            }
        }

        /// Emit an event that the previous frame was dropped.
        protected void OnFrameDropped(uint i)
        {
            // A dropped frame counts in both LostFrames and GrabError and raises LostFrameEvent.
            LostFrames++;
            
            LostFrameEvent();

            GrabError++;
        }

        /// Emit an event that we stopped grabbing in the main grab processing thread.
        protected void OnGrabbingStoppedEvent()
        {
            if (GrabbingStoppedEvent != null)
            {
                GrabbingStoppedEvent();
            }
        }

        protected void OnDeviceRemovedEvent()
        {
            // While the camera is open, a removal is announced only when GrabInProgress is false.
            // When the camera is not open it is always announced.
            if (m_open == true)
            { 
                if (GrabInProgress == false)
                    DeviceRemovedEvent();
            }
            else
              DeviceRemovedEvent();
        }

        protected void OnFrameError(uint i)
        {
            // Shared by the grab loop's error branches: one failed frame adds 1 to LostFrames and
            // 1 to GrabError and raises LostFrameEvent. The argument is not used.
            LostFrames++;
            
            LostFrameEvent();

            GrabError++;
        }
    }   
}
