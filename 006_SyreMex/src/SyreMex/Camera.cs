/*
 * Drives one camera through the pylon C API behind the GenCamera interface. It opens the device
 * and its stream grabber, reads camera features into a_CameraParameters and writes user settings
 * back, and runs acquisition on a dedicated grab thread. OneShot or ContinuousShot start Grab,
 * which calls SetupGrab to register and queue stream buffers, waits on the grabber's wait object,
 * and turns each filled buffer into an ImageCam appended to m_grabbedBuffers under m_lockObject.
 * Consumers read the oldest entry with GetCurrentImage and must call ReleaseImage to requeue its
 * buffer; when the list fills, the loop drops frames instead. CleanUpGrab undoes SetupGrab, and
 * Close releases grabber, removal callback and device in that order.
 */
namespace SyreMex
{
    using PylonC.NET;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    internal class Camera : GenCamera
    {
        /// <summary>
        /// Set when the pixel converter is created from the first non-Mono8 frame: true unless that
        /// frame's format is mono and not Bayer. It is passed to ImageCam as the colour flag for
        /// every converted image of the session.
        /// </summary>
        protected bool m_converterOutputFormatIsColor;
        /// <summary>
        /// Created lazily in EnqueueTakenImage for non-Mono8 frames and invalid between grabs.
        /// CleanUpGrab destroys it and SetupGrab marks it invalid, so the next session builds a new
        /// one.
        /// </summary>
        protected PYLON_FORMAT_CONVERTER_HANDLE m_hConverter;
        /// <summary>
        /// One conversion output buffer per stream buffer handle, reused frame after frame; created
        /// together with the converter, then disposed and set to null in CleanUpGrab.
        /// </summary>
        protected Dictionary<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>> m_convertedBuffers;
        /// <summary>
        /// Handle of the opened device that every feature read and write in this class goes
        /// through; assigned in Open and invalidated at the end of Close.
        /// </summary>
        protected PYLON_DEVICE_HANDLE m_hDevice;
        /// <summary>
        /// Stream grabber channel 0, opened in Open; SetupGrab, ReleaseImage and CleanUpGrab all
        /// queue or withdraw buffers through it.
        /// </summary>
        protected PYLON_STREAMGRABBER_HANDLE m_hGrabber;
        /// <summary>
        /// Registration of the removal callback, kept so Close can deregister it before closing the
        /// device.
        /// </summary>
        protected PYLON_DEVICECALLBACK_HANDLE m_hRemovalCallback;
        /// <summary>
        /// Wait object of the stream grabber, signalled when a filled buffer is ready; Grab waits
        /// on it with a 2000 ms timeout before retrieving a result.
        /// </summary>
        protected PYLON_WAITOBJECT_HANDLE m_hWait;
        /// <summary>
        /// Run flag of the grab loop. OneShot and ContinuousShot set it; Stop, device removal and
        /// the first image of a single shot clear it. ReleaseImage only requeues while it is true,
        /// and the stats window closes when it drops.
        /// </summary>
        protected bool m_grabThreadRun = false;
        /// <summary>
        /// Replaced by a new Thread each time acquisition starts, because a finished thread cannot
        /// be started again; IsAlive guards against starting a second loop.
        /// </summary>
        protected Thread m_grabThread;
        /// <summary>
        /// Set by OnDeviceOpenedEvent and cleared as soon as closing begins; OneShot,
        /// ContinuousShot, Stop and GetNodeFromDevice check it.
        /// </summary>
        protected bool m_open = false;
        /// <summary>
        /// True for OneShot: SetupGrab then selects SingleFrame acquisition and Grab leaves its
        /// loop after the first grabbed image.
        /// </summary>
        protected bool m_grabOnce = false;
        /// <summary>
        /// Set by the removal callback and reset by Close; while set, GetNodeFromDevice returns an
        /// invalid handle.
        /// </summary>
        protected bool m_removed = false;
        /// <summary>
        /// Number of stream buffers SetupGrab allocates and queues: 1 for a single shot,
        /// NUM_BUFFERS for continuous. Grab treats m_grabbedBuffers reaching this count as a full
        /// pipeline.
        /// </summary>
        protected uint m_numberOfBuffersUsed = 25;
        /// <summary>
        /// Guards m_grabbedBuffers, which the grab thread fills while consumer threads read and
        /// release entries.
        /// </summary>
        protected object m_lockObject;
        /// <summary>
        /// Cached error text handed out once by GetLastErrorMessage; filled from GenApi by
        /// UpdateLastError.
        /// </summary>
        protected string m_lastError = "";
        /// <summary>
        /// Every buffer registered with the stream grabber, keyed by the handle that a grab result
        /// reports, so EnqueueTakenImage can find the memory a filled buffer refers to.
        /// </summary>
        protected Dictionary<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>> m_buffers;
        /// <summary>
        /// Filled buffers in arrival order, oldest at index 0. Each entry keeps its stream buffer
        /// out of the grabber's queue until ReleaseImage requeues it, so held entries reduce the
        /// buffers the camera can fill.
        /// </summary>
        protected List<GrabResult> m_grabbedBuffers;
        /// <summary>
        /// Receives the pylon removal notification and forwards it to RemovalCallbackHandler, wired
        /// in the constructor.
        /// </summary>
        protected DeviceCallbackHandler m_callbackHandler;
        /// <summary>
        /// Thread running m_DisplayStats, started by Grab when SeeGrabStats is set and no stats
        /// window is already shown.
        /// </summary>
        protected Thread m_StatsDisplay;
        /// <summary>
        /// Buffer count for continuous grabbing; SetupGrab raises it to 30 for large AoIs and the
        /// raised value stays for later continuous sessions.
        /// </summary>
        private uint NUM_BUFFERS = 25;
        PylonGrabResult_t grabResult;
        PYLON_STREAMGRABBER_HANDLE hStreamGrabber;
        PYLON_EVENTGRABBER_HANDLE hEventGrabber;
        PYLON_EVENTADAPTER_HANDLE hEventAdapter;
        PYLON_WAITOBJECT_HANDLE hWaitStream;
        PYLON_WAITOBJECT_HANDLE hWaitEvent;
        PYLON_WAITOBJECTS_HANDLE hWaitObjects;
        NODEMAP_HANDLE hNodeMap;
        NODE_CALLBACK_HANDLE hCallback; // The node callback handle so we can deregister the callback
        NODE_HANDLE hNode;              // The node handle we will pass to the callback. 
        const uint NUM_DEVICES = 2;     // The number of devices to list.
        /// <summary>
        /// Packet size written in Open when the packet size feature is writable; m_Open and
        /// m_SetJumboFrames may replace it with 8000.
        /// </summary>
        const uint GIGE_PACKET_SIZE = 1500;
        const uint GIGE_PROTOCOL_OVERHEAD = 36;
        private DateTime ExposureStartTime;
        /// <summary>
        /// Device count from the last enumeration in m_GetCameraHandle; it bounds the close loop on
        /// the next refresh.
        /// </summary>
        public uint numDevicesAvail;
        uint payloadSize;
        int bufferIndex;
        Dictionary<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>> buffers;
        /// <summary>
        /// Length of m_grabbedBuffers sampled at the top of each grab loop pass; shown in the stats
        /// window and by m_GetBuffer.
        /// </summary>
        public int BuffersUsed = 0;
        /// <summary>
        /// Frames dropped because the pipeline was full, purged afterwards, or failed; reset at
        /// each grab start and when the stats window opens.
        /// </summary>
        public int LostFrames = 0;
        /// <summary>
        /// Wait timeouts counted outside trigger mode while buffers were still queued; reset at
        /// grab start.
        /// </summary>
        public int TimeOut = 0;
        /// <summary>
        /// Grab results that were missing or reported failure; reset at grab start.
        /// </summary>
        public int GrabError = 0;
        int nGrabs;
        byte[] buffer8;
        byte[] buffer8color;
        byte[] rawbuffer;
        byte min, max;
        uint nStreams;
        bool isAvail;
        bool isReady;
        public volatile bool GrabInProgress;
        public byte[] image;
        /// <summary>
        /// Sequence number given to each enqueued Mono8 image, reset to zero when Grab starts.
        /// </summary>
        long Number = 0;
        /// <summary>
        /// Frames still to purge after the pipeline filled: set to 3 when m_grabbedBuffers reaches
        /// m_numberOfBuffersUsed, then counted down by one per later frame that does not fill the
        /// list.
        /// </summary>
        int BufferPurge = 0;

        // Custom delegates and events
        public override event GenCamera.GrabTimeOutEventHandler GrabTimeOutEvent;
        public override event GenCamera.DeviceOpenedEventHandler DeviceOpenedEvent;
        public override event GenCamera.DeviceClosingEventHandler DeviceClosingEvent;
        public override event GenCamera.DeviceClosedEventHandler DeviceClosedEvent;
        public override event GenCamera.GrabbingStartedEventHandler GrabbingStartedEvent;
        public override event GenCamera.ImageReadyEventHandler ImageReadyEvent;
        public override event GenCamera.GrabbingStoppedEventHandler GrabbingStoppedEvent;
        public override event GenCamera.GrabErrorEventHandler GrabErrorEvent;
        public override event GenCamera.DeviceRemovedEventHandler DeviceRemovedEvent;
        public override event GenCamera.NewDeviceConnectedEventHandler NewDeviceConnectedEvent;
        public override event GenCamera.MainWindowSaturationEventHandler MainWindowSaturationEvent;
        public override event GenCamera.LostFrameEventHandler LostFrameEvent;
 
        /// <summary>
        /// ExceptionEvent carries progress messages as well as errors; ExceptionMessage is set
        /// before each raise. It is invoked without a null check throughout this class, so a
        /// handler must be attached before the first call.
        /// </summary>
        public override event GenCamera.ExceptionEventHandler ExceptionEvent;
        public override event GenCamera.LogEventHandler LogEvent;
        /// <summary>
        /// Set by m_SetExternalTriggerMode and cleared by m_DisableExternalTriggerMode; in Grab it
        /// turns a wait timeout into an expected, logged event instead of a counted TimeOut.
        /// </summary>
        private bool TriggerActive;
        /// <summary>
        /// True while m_DisplayStats runs, so Grab does not open a second stats window.
        /// </summary>
        private bool StatsWindowsInProgress;
        /// <summary>
        /// One row per enumerated device, filled by m_GetCameraHandle: column 0 holds the serial
        /// number, column 1 the model name, column 2 the friendly name.
        /// </summary>
        public string[,] CamerasInfo = new string[NUM_DEVICES, 3];
        /// <summary>
        /// Device handles from m_GetCameraHandle, indexed like CamerasInfo; they are separate from
        /// m_hDevice, which m_Open creates.
        /// </summary>
        public PYLON_DEVICE_HANDLE[] hDev = new PYLON_DEVICE_HANDLE[NUM_DEVICES];
        public PYLON_DEVICE_INFO_HANDLE[] iDev = new PYLON_DEVICE_INFO_HANDLE[NUM_DEVICES];
        private NodeCallbackHandler callbackHandler = new NodeCallbackHandler();
        private PylonEventResult_t eventMsg = new PylonEventResult_t();

        #region TO_BE_DEFINED
        public override void HandleMessage(int wParam, int lParam)
        {}
        public override void m_Initialize_Messages()
        {}
        #endregion TO_BE_DEFINED

        #region constructor et destructor
        /// <summary>
        /// Builds the grab thread object without starting it, so the IsAlive checks in OneShot,
        /// ContinuousShot and Stop have an object to test before the first acquisition. The removal
        /// handler is wired here so Open can register m_callbackHandler directly.
        /// </summary>
        public Camera()
        {
            m_grabThread = new System.Threading.Thread(new ThreadStart(Grab));
            m_lockObject = new object();
            m_buffers = new Dictionary<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>>();
            m_grabbedBuffers = new List<GrabResult>();
            m_hGrabber = new PYLON_STREAMGRABBER_HANDLE();
            m_hDevice = new PYLON_DEVICE_HANDLE();
            m_hRemovalCallback = new PYLON_DEVICECALLBACK_HANDLE();
            m_hConverter = new PYLON_FORMAT_CONVERTER_HANDLE();
            m_callbackHandler = new DeviceCallbackHandler();
            m_callbackHandler.CallbackEvent += RemovalCallbackHandler;
            a_CameraParameters.Make8bitsBufferFrom12bits = false;
        }

        #endregion constructor et destructor

        /// <summary>
        /// Appends the supplied context, usually the last GenApi error text, to the exception
        /// message, stores it in ExceptionMessage, raises ExceptionEvent and writes the same text
        /// through m_WriteException. The label warns that the error text may belong to an earlier
        /// call, because GetLastErrorMessage returns whatever was cached.
        /// </summary>
        private void ShowException(Exception e, string additionalErrorMessage)
        {
            string more = "\n\nLast error message (may not belong to the exception):\n" + additionalErrorMessage;
            ExceptionMessage = e.Message + more;
            ExceptionEvent();
            m_WriteException(e.Message + more);
        }

        #region functions called from the main program, general included in genCamera.cs

        /// <summary>
        /// Pylon.Initialize must run before any other pylon call, including enumeration in
        /// m_GetCameraHandle and device creation in m_Open.
        /// </summary>
        public override void m_InitializeCameraControl() 
        {
            Pylon.Initialize();
        }

        /// <summary>
        /// Writes the heartbeat timeout to the device's transport layer node map rather than its
        /// feature node map, and returns the previous value so a caller can restore it. Returns -1
        /// without changing anything when that node map or the HeartbeatTimeout node is missing;
        /// both cases are reported only on the console.
        /// </summary>
        private static long setHeartbeatTimeout(PYLON_DEVICE_HANDLE hDev, long timeout_ms)
        {
            NODEMAP_HANDLE hTLNodeMap = Pylon.DeviceGetTLNodeMap(hDev);
            if (!hTLNodeMap.IsValid)
            {
                Console.WriteLine("The device doesn't provide a transport layer node map. Cannot set heartbeat timeout.");
                return -1;
            }
            NODE_HANDLE hHeartbeat = GenApi.NodeMapGetNode(hTLNodeMap, "HeartbeatTimeout");
            if (!hHeartbeat.IsValid)
            {
                Console.WriteLine("There is no heartbeat timeout parameter. Cannot set heartbeat timeout.");
                return -1;
            }
            long oldTimeout = GenApi.IntegerGetValue(hHeartbeat);
            GenApi.IntegerSetValue(hHeartbeat, timeout_ms);
            return oldTimeout;
        }

        /// <summary>
        /// Snapshot of BuffersUsed as last sampled by the grab thread, read without taking
        /// m_lockObject.
        /// </summary>
        public int m_GetBuffer
        {
            get { return BuffersUsed; }
        }

        public int m_GetLostFrame
        {
            get { return LostFrames; }
        }

        /// <summary>
        /// Refreshes a_CameraParameters from the open device, group by group: sensor size, shutter,
        /// gain, digital gain, gamma, size, black level, pixel formats, exposure and frame rate,
        /// AoI and binning, burst count. Each group has its own try block, so a feature that throws
        /// leaves only that group partly filled and the later groups still run. Nothing is read
        /// when the device is closed, and CameraIndex is not used.
        /// </summary>
        public override void m_GetCameraParameters(int CameraIndex)
        {
            try
            {
                ExceptionMessage = "Camera Basler : Starting m_GetCameraParameters";
                ExceptionEvent();
                if (Pylon.DeviceIsOpen(m_hDevice))
                {
                    ExceptionMessage = "Camera Basler  m_GetCameraParameters :  camera is opened";
                    ExceptionEvent();
                    // Getting sensor size
                    try
                    {
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "SensorWidth"))
                        {
                            a_CameraParameters.SensorWidth = Pylon.DeviceGetIntegerFeature(m_hDevice, "SensorWidth");
                        }
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "SensorHeight"))
                        {
                            a_CameraParameters.SensorHeight = Pylon.DeviceGetIntegerFeature(m_hDevice, "SensorHeight");
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get sensor size " + this.GetLastErrorMessage());
                    }

                    // Trigger support is assumed for every device; HasGain below is set the same
                    // way.
                    a_CameraParameters.TriggerSupported = true;

                    // Getting shutter mode
                    try
                    {
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ShutterMode"))
                        {
                            // HasRollingShutter means the Rolling entry of ShutterMode is
                            // available; IsRollingShutter then reflects the current selection.
                            a_CameraParameters.HasRollingShutter = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_ShutterMode_Rolling");
                            if (a_CameraParameters.HasRollingShutter)
                            {
                                if (Pylon.DeviceFeatureToString(m_hDevice, "ShutterMode") == "Rolling")
                                {
                                    a_CameraParameters.IsRollingShutter = true;
                                }
                                else
                                {
                                    a_CameraParameters.IsRollingShutter = false;
                                }
                            }
                            else
                            {
                                a_CameraParameters.HasRollingShutter = false;
                            }
                        }
                        else
                        {
                            a_CameraParameters.HasRollingShutter = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Shutter mode " + this.GetLastErrorMessage());
                    }

                    ExceptionMessage = "Camera Basler  m_GetCameraParameters : Sensor size" + a_CameraParameters.SensorWidth.ToString() + " " + a_CameraParameters.SensorHeight.ToString();
                    ExceptionEvent();

                    a_CameraParameters.HasGain = true;
                    // Getting gain
                    try
                    {
                        // Integer GainRaw wins over float Gain. A float gain is stored in
                        // thousandths so it fits the integer fields: 2.5 becomes 2500, and
                        // m_SetGain divides by 1000 on the way back. GainInc is only read in the
                        // GainRaw branch.
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GainRaw"))
                        {
                            a_CameraParameters.GainMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "GainRaw");
                            a_CameraParameters.GainMin = Pylon.DeviceGetIntegerFeatureMin(m_hDevice, "GainRaw");
                            a_CameraParameters.GainInc = Pylon.DeviceGetIntegerFeatureInc(m_hDevice, "GainRaw");
                            a_CameraParameters.Gain = Pylon.DeviceGetIntegerFeature(m_hDevice, "GainRaw");
                        }
                        else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Gain"))
                        {
                            a_CameraParameters.GainMax = (int)(Pylon.DeviceGetFloatFeatureMax(m_hDevice, "Gain") * 1000);
                            a_CameraParameters.GainMin = (int)(Pylon.DeviceGetFloatFeatureMin(m_hDevice, "Gain") * 1000);
                            a_CameraParameters.Gain = (int)(Pylon.DeviceGetFloatFeature(m_hDevice, "Gain") * 1000);
                        }

                        a_CameraParameters.AdditionalBoolFeature1Supported = false;
                        a_CameraParameters.LogModeSupported = false;
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get Gain " + this.GetLastErrorMessage());
                    }

                    ExceptionMessage = "Camera Basler  m_GetCameraParameters : Gain " + a_CameraParameters.GainMin.ToString() + " " + a_CameraParameters.GainInc.ToString() + " " + a_CameraParameters.GainMax.ToString() + " " + a_CameraParameters.Gain.ToString();
                    ExceptionEvent();

                    // Getting digital gain
                    try
                    {
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GainSelector"))
                        {
                            if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_GainSelector_DigitalAll"))
                            {
                                // The digital range is read through GainRaw while the selector
                                // points at DigitalAll, then the selector goes back to AnalogAll
                                // so later GainRaw reads and m_SetGain address the analog gain
                                // again. If a read throws, the selector stays on DigitalAll.
                                Pylon.DeviceFeatureFromString(m_hDevice, "GainSelector", "DigitalAll");
                                a_CameraParameters.AlternateGainMax = (int)Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "GainRaw");
                                a_CameraParameters.AlternateGainMin = (int)Pylon.DeviceGetIntegerFeatureMin(m_hDevice, "GainRaw");
                                a_CameraParameters.AlternateGainInc = (int)Pylon.DeviceGetIntegerFeatureInc(m_hDevice, "GainRaw");
                                a_CameraParameters.AlternateGain = (int)Pylon.DeviceGetIntegerFeature(m_hDevice, "GainRaw");
                                Pylon.DeviceFeatureFromString(m_hDevice, "GainSelector", "AnalogAll");
                                a_CameraParameters.HasAlternateGain = true;
                                a_CameraParameters.AlternateGainName = "Digital Gain";
                            }
                        }
                        else
                        {
                            a_CameraParameters.AlternateGainName = "";
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get Digital Gain " + this.GetLastErrorMessage());
                    }

                    ExceptionMessage = "Camera Basler  m_GetCameraParameters : Digital Gain " + a_CameraParameters.AlternateGainMin.ToString() + " " + a_CameraParameters.AlternateGainInc.ToString() + " " + a_CameraParameters.AlternateGainMax.ToString() + " " + a_CameraParameters.AlternateGain.ToString();
                    ExceptionEvent();

                    // Getting Gamma
                    try
                    {
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Gamma"))
                        {
                            a_CameraParameters.GammaMax = Pylon.DeviceGetFloatFeatureMax(m_hDevice, "Gamma");
                            a_CameraParameters.GammaMin = Pylon.DeviceGetFloatFeatureMin(m_hDevice, "Gamma");
                            a_CameraParameters.Gamma = Pylon.DeviceGetFloatFeature(m_hDevice, "Gamma");
                            a_CameraParameters.Has_Gamma = true;
                        }
                        else
                        {
                            a_CameraParameters.Has_Gamma = false;
                        }
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GammaEnable"))
                        {
                            a_CameraParameters.Gamma_Enabled = Pylon.DeviceGetBooleanFeature(m_hDevice, "GammaEnable");
                        }

                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get Gamma " + this.GetLastErrorMessage());
                    }
                    ExceptionMessage = "Camera Basler  m_GetCameraParameters : Gamma " + a_CameraParameters.GammaMin.ToString() + " " + a_CameraParameters.GammaInc.ToString() + " " + a_CameraParameters.GammaMax.ToString() + " " + a_CameraParameters.Gamma.ToString();
                    ExceptionEvent();

                    // Getting Width and height
                    try
                    {
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Width"))
                        {
                            a_CameraParameters.WidthMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "Width");
                            a_CameraParameters.WidthMin = Pylon.DeviceGetIntegerFeatureMin(m_hDevice, "Width");
                            a_CameraParameters.WidthInc = Pylon.DeviceGetIntegerFeatureInc(m_hDevice, "Width");
                            a_CameraParameters.Width = Pylon.DeviceGetIntegerFeature(m_hDevice, "Width");
                        }
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Height"))
                        {
                            a_CameraParameters.HeightMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "Height");
                            a_CameraParameters.HeightMin = Pylon.DeviceGetIntegerFeatureMin(m_hDevice, "Height");
                            a_CameraParameters.HeightInc = Pylon.DeviceGetIntegerFeatureInc(m_hDevice, "Height");
                            a_CameraParameters.Height = Pylon.DeviceGetIntegerFeature(m_hDevice, "Height");
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get width height " + this.GetLastErrorMessage());
                    }
                    ExceptionMessage = "Camera Basler  m_GetCameraParameters : Width/Height Width " + a_CameraParameters.WidthMin.ToString() + a_CameraParameters.WidthMax.ToString() + " " + a_CameraParameters.Width.ToString() + " Height " + a_CameraParameters.HeightMin.ToString() + " " + a_CameraParameters.HeightMax.ToString() + " " + a_CameraParameters.Height.ToString();
                    ExceptionEvent();

                    // Getting black level
                    try
                    {
                        // BlackLevelRaw is preferred; a float BlackLevel is truncated toward zero,
                        // so 4.7 becomes 4 in Black, BlackMin and BlackMax.
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "BlackLevelRaw"))
                        {
                            a_CameraParameters.BlackMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "BlackLevelRaw");
                            a_CameraParameters.BlackMin = Pylon.DeviceGetIntegerFeatureMin(m_hDevice, "BlackLevelRaw");
                            a_CameraParameters.BlackInc = Pylon.DeviceGetIntegerFeatureInc(m_hDevice, "BlackLevelRaw");
                            a_CameraParameters.Black = Pylon.DeviceGetIntegerFeature(m_hDevice, "BlackLevelRaw");
                            a_CameraParameters.Has_Black = true;
                        }
                        else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "BlackLevel"))
                        {
                            a_CameraParameters.BlackMax = (long)Math.Truncate(Pylon.DeviceGetFloatFeatureMax(m_hDevice, "BlackLevel"));
                            a_CameraParameters.BlackMin = (long)Math.Truncate(Pylon.DeviceGetFloatFeatureMin(m_hDevice, "BlackLevel"));
                            a_CameraParameters.Black = (long)Math.Truncate(Pylon.DeviceGetFloatFeature(m_hDevice, "BlackLevel"));
                            a_CameraParameters.Has_Black = true;
                        }
                        else
                        {
                            a_CameraParameters.Has_Black = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get black " + this.GetLastErrorMessage());
                    }
                    ExceptionMessage = "Camera Basler  m_GetCameraParameters : Black";
                    ExceptionEvent();

                    // Getting pixel type of the sensor
                    try
                    {
                        // Colour probing tries Bayer layouts in the order BG, GR, GB, RG; the
                        // first layout whose 8-bit entry is available decides IsColorSensor,
                        // ColorAlignment and the 12 and 16-bit flags. With none available the
                        // sensor counts as mono and ColorAlignment keeps its earlier value.
                        a_CameraParameters.Supports_Mono8 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_Mono8");
                        a_CameraParameters.Supports_Mono12 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_Mono12");
                        a_CameraParameters.Supports_Mono16 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_Mono16");
                        a_CameraParameters.IsColorSensor = false;
                        a_CameraParameters.Supports_Color8 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerBG8");
                        if (a_CameraParameters.Supports_Color8)
                        {
                            a_CameraParameters.IsColorSensor = true;
                            a_CameraParameters.Supports_Color12 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerBG12");
                            a_CameraParameters.Supports_Color16 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerBG16");
                            a_CameraParameters.ColorAlignment = "BG";
                        }
                        else
                        {
                            a_CameraParameters.Supports_Color8 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGR8");
                            if (a_CameraParameters.Supports_Color8)
                            {
                                a_CameraParameters.IsColorSensor = true;
                                a_CameraParameters.Supports_Color12 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGR12");
                                a_CameraParameters.Supports_Color16 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGR16");
                                a_CameraParameters.ColorAlignment = "GR";
                            }
                            else
                            {
                                a_CameraParameters.Supports_Color8 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGB8");
                                if (a_CameraParameters.Supports_Color8)
                                {
                                    a_CameraParameters.IsColorSensor = true;
                                    a_CameraParameters.Supports_Color12 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGB12");
                                    a_CameraParameters.Supports_Color16 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGB16");
                                    a_CameraParameters.ColorAlignment = "GB";
                                }
                                else
                                {
                                    a_CameraParameters.Supports_Color8 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerRG8");
                                    if (a_CameraParameters.Supports_Color8)
                                    {
                                        a_CameraParameters.IsColorSensor = true;
                                        a_CameraParameters.Supports_Color12 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerRG12");
                                        a_CameraParameters.Supports_Color16 = Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerRG16");
                                        a_CameraParameters.ColorAlignment = "RG";
                                    }
                                }
                            }
                        }

                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                        {
                            a_CameraParameters.PixelFormat = Pylon.DeviceFeatureToString(m_hDevice, "PixelFormat");
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get dynamic " + this.GetLastErrorMessage());
                    }
                    ExceptionMessage = "Camera Basler  m_GetCameraParameters : Pixel Depth";
                    ExceptionEvent();

                    // Getting frame-rate and exposure
                    try
                    {
                        // Any ExposureAuto value other than Off counts as automatic exposure;
                        // m_SetExposure refuses to write while this cached flag is on.
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ExposureAuto"))
                        {
                            a_CameraParameters.ExposureAutoSupported = true;
                            if (Pylon.DeviceFeatureToString(m_hDevice, "ExposureAuto") == "Off")
                            {
                                a_CameraParameters.ExposureAuto = false;
                            }
                            else
                            {
                                a_CameraParameters.ExposureAuto = true;
                            }
                        }
                        else
                        {
                            a_CameraParameters.ExposureAutoSupported = false;
                        }

                        
                        // Exposure comes from the first implemented of ExposureTimeAbs,
                        // ExposureTime and ExposureTimeRaw. A reported minimum of 0 is replaced by
                        // 50 in the cached minimum only; the camera itself is not changed.
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ExposureTimeAbs"))
                        {
                            a_CameraParameters.ExposureTimeAbsMax = Pylon.DeviceGetFloatFeatureMax(m_hDevice, "ExposureTimeAbs");
                            a_CameraParameters.ExposureTimeAbsMin = Pylon.DeviceGetFloatFeatureMin(m_hDevice, "ExposureTimeAbs");
                            a_CameraParameters.ExposureTimeAbs = Pylon.DeviceGetFloatFeature(m_hDevice, "ExposureTimeAbs");
                            if (a_CameraParameters.ExposureTimeAbsMin == 0)
                            {
                                a_CameraParameters.ExposureTimeAbsMin = 50;
                            }
                        }
                        else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ExposureTime"))
                        {
                            a_CameraParameters.ExposureTimeAbsMax = Pylon.DeviceGetFloatFeatureMax(m_hDevice, "ExposureTime");
                            a_CameraParameters.ExposureTimeAbsMin = Pylon.DeviceGetFloatFeatureMin(m_hDevice, "ExposureTime");
                            a_CameraParameters.ExposureTimeAbs = Pylon.DeviceGetFloatFeature(m_hDevice, "ExposureTime");
                            if (a_CameraParameters.ExposureTimeAbsMin == 0)
                            {
                                a_CameraParameters.ExposureTimeAbsMin = 50;
                            }
                        }
                        else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ExposureTimeRaw"))
                        {
                            a_CameraParameters.ExposureTimeAbsMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "ExposureTimeRaw");
                            a_CameraParameters.ExposureTimeAbsMin = Pylon.DeviceGetIntegerFeatureMin(m_hDevice, "ExposureTimeRaw");
                            a_CameraParameters.ExposureTimeAbs = Pylon.DeviceGetIntegerFeature(m_hDevice, "ExposureTimeRaw");
                            if (a_CameraParameters.ExposureTimeAbsMin == 0)
                            {
                                a_CameraParameters.ExposureTimeAbsMin = 50;
                            }
                        }

                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameRateAbs"))
                        {
                            a_CameraParameters.AcquisitionFrameRateAbsMax = Pylon.DeviceGetFloatFeatureMax(m_hDevice, "AcquisitionFrameRateAbs");
                            a_CameraParameters.AcquisitionFrameRateAbsMin = Pylon.DeviceGetFloatFeatureMin(m_hDevice, "AcquisitionFrameRateAbs");
                            // The current rate is read in its own try so a throw keeps the
                            // previous cached value while the range just read stays set.
                            try
                            {
                                a_CameraParameters.AcquisitionFrameRateAbs = Pylon.DeviceGetFloatFeature(m_hDevice, "AcquisitionFrameRateAbs");
                            }
                            catch
                            {
                               
                            }
                        }
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameRateEnable"))
                        {
                            // With AcquisitionFrameRateEnable present, the current rate is read
                            // again and ResultingFrameRateAbs is cached as well.
                            a_CameraParameters.AcquisitionFrameRateEnabled = Pylon.DeviceGetBooleanFeature(m_hDevice, "AcquisitionFrameRateEnable");
                            try
                            {
                               if ( Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameRateAbs")  )
                                    {
                                    a_CameraParameters.AcquisitionFrameRateAbs = Pylon.DeviceGetFloatFeature(m_hDevice, "AcquisitionFrameRateAbs");
                                }
                            }
                            catch
                            {
                                
                            }
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ResultingFrameRateAbs"))
                            {
                                a_CameraParameters.AcquisitionResultingFrameRateAbs = Pylon.DeviceGetFloatFeature(m_hDevice, "ResultingFrameRateAbs");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get exposure parameters " + this.GetLastErrorMessage());
                    }
                    ExceptionMessage = "Camera Basler m_GetCameraParameters : Framerate and exposure";
                    ExceptionEvent();

                    // Getting center and AoI
                    try
                    {
                        // Both centring flags are written to false while reading parameters, which
                        // changes camera state; CenterY is written whenever CenterX is
                        // implemented.
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "CenterX"))
                        {
                            Pylon.DeviceSetBooleanFeature(m_hDevice, "CenterX", false);
                            Pylon.DeviceSetBooleanFeature(m_hDevice, "CenterY", false);
                        }
                        ExceptionMessage = "Camera Basler  m_GetCameraParameters : Center";
                        ExceptionEvent();
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Height"))
                        {
                            // AOI_X and AOI_Y mirror the current Width and Height; Width is read
                            // inside the Height check, and the height limits are read a second
                            // time here.
                            a_CameraParameters.AOI_X = Pylon.DeviceGetIntegerFeature(m_hDevice, "Width");
                            a_CameraParameters.AOI_Y = Pylon.DeviceGetIntegerFeature(m_hDevice, "Height");
                            a_CameraParameters.HeightMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "Height");
                            a_CameraParameters.HeightMin = Pylon.DeviceGetIntegerFeatureMin(m_hDevice, "Height");
                        }
                        // Getting binning
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "BinningHorizontal"))
                        {
                            a_CameraParameters.BinningXMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "BinningHorizontal");
                            a_CameraParameters.BinningX = Pylon.DeviceGetIntegerFeature(m_hDevice, "BinningHorizontal");
                            a_CameraParameters.BinninXSupported = true;
                        }
                        else
                        {
                            // Without binning support the cached factor and maximum are 1, the
                            // no-binning value.
                            a_CameraParameters.BinningXMax = 1;
                            a_CameraParameters.BinningX = 1;
                            a_CameraParameters.BinninXSupported = false;
                        }
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "BinningVertical"))
                        {
                            a_CameraParameters.BinningYMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "BinningVertical");
                            a_CameraParameters.BinningY = Pylon.DeviceGetIntegerFeature(m_hDevice, "BinningVertical");
                            a_CameraParameters.BinninYSupported = true;
                        }
                        else
                        {
                            a_CameraParameters.BinningYMax = 1;
                            a_CameraParameters.BinningY = 1;
                            a_CameraParameters.BinninYSupported = false;
                        }
                        ExceptionMessage = "Camera Basler  m_GetCameraParameters : Binning";
                        ExceptionEvent();
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get AoI and binning " + this.GetLastErrorMessage());
                    }

                    // Getting trigger parameters and burst counting
                    try
                    {
                        // The burst range comes from AcquisitionFrameCount or, failing that,
                        // AcquisitionBurstFrameCount, the same features m_SetExternalTriggerMode
                        // writes. When neither exists SupportTriggerBurst keeps its earlier value.
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameCount"))
                        {
                            a_CameraParameters.SupportTriggerBurst = Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameCount");
                            if (a_CameraParameters.SupportTriggerBurst)
                            {
                                a_CameraParameters.TriggerBurstMax = (UInt32)Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "AcquisitionFrameCount");
                                 a_CameraParameters.TriggerBurstMin = (UInt32)Pylon.DeviceGetIntegerFeatureMin(m_hDevice, "AcquisitionFrameCount");
                                a_CameraParameters.SupportTriggerBurst = true;
                            }
                        }
                        else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionBurstFrameCount"))
                        {
                            a_CameraParameters.SupportTriggerBurst = Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionBurstFrameCount");
                            if (a_CameraParameters.SupportTriggerBurst)
                            {
                                a_CameraParameters.TriggerBurstMax = (UInt32)Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "AcquisitionBurstFrameCount");
                                a_CameraParameters.TriggerBurstMin = (UInt32)Pylon.DeviceGetIntegerFeatureMin(m_hDevice, "AcquisitionBurstFrameCount");
                                a_CameraParameters.SupportTriggerBurst = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Get triggering parameters " + this.GetLastErrorMessage());
                    }
                    ExceptionMessage = "Camera Basler  m_GetCameraParameters : Burst mode";
                    ExceptionEvent();
                }

                ExceptionMessage = "Camera Basler : finishing m_GetCameraParameters";
                ExceptionEvent();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Get acquisition parameters" + this.GetLastErrorMessage());
            }
        }
        
        /// <summary>
        /// Asks for a .bas file on a separate thread in a single-threaded apartment, which WinForms
        /// file dialogs require, and blocks on Join until the dialog and the load finish. The file
        /// holds one length-prefixed string as written by m_SaveCameraParameters; it is loaded into
        /// the device node map and a_CameraParameters is refreshed. Cancelling leaves FileName
        /// empty and nothing is loaded. The result is true in every case, including cancel and load
        /// failure.
        /// </summary>
        public override bool m_LoadCameraParameters(int CameraIndex)
        {
            string Config = "";
            // The node map is fetched on the calling thread before the dialog thread starts; the
            // lambda captures it together with Config.
            NODEMAP_HANDLE NodeMap = Pylon.DeviceGetNodeMap(m_hDevice);
            Thread th = new Thread(() =>
            {
                // Filter for display only or in the file Save As dialog box.
                OpenFileDialog fileDialog = new OpenFileDialog
                {
                    Title = "Basler configuration load",
                    DefaultExt = ".Bas",
                    Filter = "Bas files (*.bas)|*.bas"
                };
                fileDialog.ShowDialog();
                string FilepathName = fileDialog.FileName;
                if (FilepathName != "")
                {
                    try
                    {
                        using (BinaryReader Fichier = new BinaryReader(new FileStream(FilepathName, FileMode.Open)))
                        {
                            Config = Fichier.ReadString();
                        }
                        Pylon.FeaturePersistenceLoadFromString(NodeMap, Config, true);
                        m_GetCameraParameters(CameraIndex);
                    }
                    catch (Exception ex)
                    {
                        m_WriteException("Load camera file Exception load nodemap");
                        ShowException(ex, "Load camera file Exception Nodemap load  " + this.GetLastErrorMessage());
                    }

                }
            });
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            th.Join();
            return true;
        }

        /// <summary>
        /// Serialises the device node map to a string and writes it with BinaryWriter.Write, which
        /// prefixes the length so m_LoadCameraParameters can read it back with ReadString. A null
        /// path opens a save dialog on an STA thread that is not joined, so the method returns
        /// false before the file is written. A non-empty path gets the suffix _Camera_Conf.bas, for
        /// example run1 becomes run1_Camera_Conf.bas, and returns true; an empty path writes
        /// nothing and returns false.
        /// </summary>
        public override bool m_SaveCameraParameters(int CameraIndex, string FilepathName)
        {
            string Config = "";
            // Getting the parameters
            NODEMAP_HANDLE NodeMap;
            try
            {
                NodeMap = Pylon.DeviceGetNodeMap(m_hDevice);
                // If saving the node map throws, Config stays empty and an empty string is still
                // written to the chosen file.
                Config = Pylon.FeaturePersistenceSaveToString(NodeMap);
            }
            catch (Exception ex)
            {
                m_WriteException("Save camera file Exception");
                ShowException(ex, "Save camera file Exception " + this.GetLastErrorMessage());
            }

            if (FilepathName == null)
            {
                Thread th = new Thread(() =>
                {
                    SaveFileDialog fileDialog = new SaveFileDialog();
                    fileDialog.Title = "Basler configuration save";
                    fileDialog.AddExtension = true;
                    fileDialog.DefaultExt = "Bas";
                    fileDialog.Filter = "Bas files (*.bas)|*.bas";
                    fileDialog.ShowDialog();
                    FilepathName = fileDialog.FileName;
                    if (!string.IsNullOrEmpty(FilepathName))
                    {
                        BinaryWriter Fichier = new BinaryWriter(new FileStream(FilepathName, FileMode.Create));
                        Fichier.Write(Config);
                        Fichier.Close();
                    }
                });
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
            }
            else if (FilepathName != "")
            {
                FilepathName += "_Camera_Conf.bas";
                BinaryWriter Fichier = new BinaryWriter(new FileStream(FilepathName, FileMode.Create));
                Fichier.Write(Config);
                Fichier.Close();
                return true;
            }

            return false;
        }
       
        /// <summary>
        /// CameraIndex is passed to the library as an enumeration index; neither hDev nor m_hDevice
        /// is consulted.
        /// </summary>
        public override bool m_IsCameraAvailable(int CameraIndex)
        {
            return Pylon.IsDeviceAccessible((uint)CameraIndex, 1);
        }

        /// <summary>
        /// Writes only when Exposure is at most the cached maximum and automatic exposure is off;
        /// no lower bound is checked here. Exposures above 990000 switch on the progress bar in the
        /// stats window. The first implemented of ExposureTimeAbs, ExposureTime and ExposureTimeRaw
        /// receives the value, the raw one truncated to int, for example 1234.7 becomes 1234.
        /// </summary>
        public override void m_SetExposure(int CameraIndex, float Exposure)
        {
            if (Exposure <= a_CameraParameters.ExposureTimeAbsMax && !a_CameraParameters.ExposureAuto)
            {
                if (Exposure > 990000)
                {
                    ProgressBarActive = true;
                }
                else
                {
                    ProgressBarActive = false;
                }
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ExposureTimeAbs"))
                    {
                        Pylon.DeviceSetFloatFeature(m_hDevice, "ExposureTimeAbs", Exposure);
                    }
                    else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ExposureTime"))
                    {
                        Pylon.DeviceSetFloatFeature(m_hDevice, "ExposureTime", Exposure);
                    }
                    else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ExposureTimeRaw"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "ExposureTimeRaw", (int)Exposure);
                    }
                    // The cache is updated even when none of the three features exists.
                    // BufferPurgeMax becomes 30 below 5000 and 10 from 5000 up, so 4999 gives 30
                    // and 5000 gives 10.
                    a_CameraParameters.ExposureTimeAbs = Exposure;
                    if (a_CameraParameters.ExposureTimeAbs < 5000)
                    {
                        BufferPurgeMax = 30;
                    }
                    else
                    {
                        BufferPurgeMax = 10;
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, " Set exposure " + this.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Sets continuous automatic exposure on the camera; the cached ExposureAuto flag is not
        /// changed, so m_SetExposure keeps following the last m_GetCameraParameters reading.
        /// </summary>
        public override void m_SetEnableExposureAuto(int CameraIndex)
        {
            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ExposureAuto"))
            {
                Pylon.DeviceFeatureFromString(m_hDevice, "ExposureAuto", "Continuous");
            }
        }

        /// <summary>
        /// Turns automatic exposure off on the camera only; a_CameraParameters.ExposureAuto keeps
        /// its old value until parameters are read again.
        /// </summary>
        public override void m_SetDisableExposureAuto(int CameraIndex)
        {
            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ExposureAuto"))
            {
                Pylon.DeviceFeatureFromString(m_hDevice, "ExposureAuto", "Off");
            }
        }
        /// <summary>
        /// Accepts Gain only within the cached GainMin..GainMax, inclusive, and ignores other
        /// values silently. For a float Gain feature the value is taken as thousandths, so 2500
        /// writes 2.5, matching how m_GetCameraParameters scaled the range.
        /// </summary>
        public override void m_SetGain(int CameraIndex, long Gain)
        {
            if (Gain <= a_CameraParameters.GainMax && Gain >= a_CameraParameters.GainMin)
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GainRaw"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "GainRaw", Gain);
                        a_CameraParameters.Gain = Gain;
                    }
                    else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Gain"))
                    {
                        Pylon.DeviceSetFloatFeature(m_hDevice, "Gain", (double)(Gain / 1000f));
                        a_CameraParameters.Gain = Gain;
                    }
                    ExceptionMessage = "Camera Basler : Set gain " + Gain.ToString();
                    ExceptionEvent();
                }
                catch (Exception ex)
                {
                    ShowException(ex, " Set gain " + this.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Selects the digital gain channel, writes GainRaw, then selects AnalogAll again so
        /// GainRaw goes back to addressing the analog gain used by m_SetGain. If the write throws,
        /// the selector is left on DigitalAll.
        /// </summary>
        public override void m_SetAlternateGain(int CameraIndex, int Gain)
        {
            if (Gain <= a_CameraParameters.AlternateGainMax && Gain >= a_CameraParameters.AlternateGainMin)
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GainSelector"))
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "GainSelector", "DigitalAll");
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "GainRaw", Gain);
                        a_CameraParameters.AlternateGain = Gain;
                        Pylon.DeviceFeatureFromString(m_hDevice, "GainSelector", "AnalogAll");
                    }
                    ExceptionMessage = "Camera Basler : Set alternate gain " + Gain.ToString();
                    ExceptionEvent();
                }
                catch (Exception ex)
                {
                    ShowException(ex, " Set alternate gain " + this.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Turns packet resend on or off through the EnableResend node of the stream grabber's node
        /// map, not the device's. A missing or non-boolean node raises an exception that the empty
        /// catch swallows, so the call then has no effect and reports nothing. SetupGrab calls it
        /// with true after sizing buffers and before preparing the grab.
        /// </summary>
        private void m_SetResend(bool Resend)
        {
            try
            {
                string name = "EnableResend";

                // Get the node using the node name.

                NODE_HANDLE hFeature = GenApi.NodeMapGetNode(
                        Pylon.StreamGrabberGetNodeMap(m_hGrabber), name);
                if (!hFeature.IsValid)
                {
                    throw new Exception("There is no feature named '" + name + "'.");
                }
                // Check if the feature is a boolean type.
                EGenApiNodeType type = GenApi.NodeGetType(hFeature);
                if (EGenApiNodeType.BooleanNode != type)
                {
                    throw new Exception("'" + name + "' is not a boolean feature.");
                }


                if (Resend)
                {
                    GenApi.BooleanSetValue(hFeature, true);
                }
                else
                {
                    GenApi.BooleanSetValue(hFeature, false);
                }


            }
            catch
            {

            }
        }

        /// <summary>
        /// Range checked against the cached black limits; a float BlackLevel receives the long
        /// value, so only whole numbers are written, matching the truncated range from
        /// m_GetCameraParameters.
        /// </summary>
        public override void m_SetBlack(int CameraIndex, long Black)
        {
            if (Black <= a_CameraParameters.BlackMax && Black >= a_CameraParameters.BlackMin)
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "BlackLevelRaw"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "BlackLevelRaw", Black);
                        a_CameraParameters.Black = Black;
                    }
                    else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "BlackLevel"))
                    {
                        Pylon.DeviceSetFloatFeature(m_hDevice, "BlackLevel", Black);
                        a_CameraParameters.Black = Black;
                    }
                    ExceptionMessage = "Camera Basler : Set Black " + Black.ToString();
                    ExceptionEvent();
                }
                catch (Exception ex)
                {
                    ShowException(ex, " Set Black " + this.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Reads GammaEnable and writes it only when the requested state differs, updating
        /// Gamma_Enabled only after such a write. Exceptions while enabling are swallowed without a
        /// report, while those while disabling go to ShowException.
        /// </summary>
        public override void m_SetGammaOnOff(int CameraIndex, bool Gamma_On)
        {
            // Testing GammaEnable
            if (Gamma_On)
            {

                if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GammaEnable"))
                {
                    bool gametest;
                    gametest = Pylon.DeviceGetBooleanFeature(m_hDevice, "GammaEnable");
                    if (gametest == false)
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GammaEnable"))
                            {
                                Pylon.DeviceSetBooleanFeature(m_hDevice, "GammaEnable", true);
                                a_CameraParameters.Gamma_Enabled = Gamma_On;
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                else
                {
                    a_CameraParameters.Gamma_Enabled = true;
                }

            }
            else
            {
                // Testing GammaEnable
                if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GammaEnable"))
                {
                    bool gametest;
                    gametest = Pylon.DeviceGetBooleanFeature(m_hDevice, "GammaEnable");
                    if (gametest == true)
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GammaEnable"))
                            {
                                Pylon.DeviceSetBooleanFeature(m_hDevice, "GammaEnable", false);
                                a_CameraParameters.Gamma_Enabled = Gamma_On;
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set Gamma on off " + this.GetLastErrorMessage());
                        }
                    }
                }
                else
                {
                    a_CameraParameters.Gamma_Enabled = true;
                }
            }
        }

        public override void m_SetGamma(int CameraIndex, float Gamma)
        {
            // Range checked against cached GammaMin and GammaMax; the cached Gamma changes only
            // after the device accepts the write.
            if (Gamma <= a_CameraParameters.GammaMax && Gamma >= a_CameraParameters.GammaMin)
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Gamma"))
                    {
                            Pylon.DeviceSetFloatFeature(m_hDevice, "Gamma", Gamma);
                            a_CameraParameters.Gamma = Gamma;
                    }
                    
                }
                catch (Exception ex)
                {
                    ShowException(ex, " Set gamma value " + this.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Accepts 8, 12 or 16 and ignores any other depth. Colour sensors get the Bayer format
        /// matching ColorAlignment, stored in PixelFormat under the device's name.
        /// </summary>
        public override void m_SetPixelDepth(int CameraIndex, int PixelDepth)
        {
            // Mono formats are chosen only for mono sensors and Bayer formats only for colour
            // sensors, so one call makes at most one write. Each branch needs the enum entry to be
            // available and PixelFormat to be implemented; otherwise the format stays as it was
            // and no error is shown.
            if (PixelDepth == 8 && !a_CameraParameters.IsColorSensor)
            {
                if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_Mono8"))
                {
                    try
                    {
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                        {
                            Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "Mono8");
                            a_CameraParameters.PixelFormat = "Mono8";
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, " Set pixel depth 8 " + this.GetLastErrorMessage());
                    }
                }
            }

            if (PixelDepth == 8 && a_CameraParameters.IsColorSensor)
            {
               if (a_CameraParameters.ColorAlignment == "BG")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerBG8"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerBG8");
                                a_CameraParameters.PixelFormat = "BayerBG8";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 8 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
                if (a_CameraParameters.ColorAlignment == "GR")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGR8"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerGR8");
                                a_CameraParameters.PixelFormat = "BayerGR8";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 8 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
                if (a_CameraParameters.ColorAlignment == "GB")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGB8"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerGB8");
                                a_CameraParameters.PixelFormat = "BayerGB8";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 8 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
                if (a_CameraParameters.ColorAlignment == "RG")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerRG8"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerRG8");
                                a_CameraParameters.PixelFormat = "BayerRG8";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 8 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
            }

            if (PixelDepth == 12 && !a_CameraParameters.IsColorSensor)
            {
                if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_Mono12"))
                {
                    try
                    {
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                        {
                            Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "Mono12");
                            a_CameraParameters.PixelFormat = "Mono12";
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Set pixel depth 12 " + this.GetLastErrorMessage());
                    }
                }
            }

            if (PixelDepth == 12 && a_CameraParameters.IsColorSensor)
            {
                if (a_CameraParameters.ColorAlignment == "BG")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerBG12"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerBG12");
                                a_CameraParameters.PixelFormat = "BayerBG12";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 12 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
                if (a_CameraParameters.ColorAlignment == "GR")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGR12"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerGR12");
                                a_CameraParameters.PixelFormat = "BayerGR12";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 12 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
                if (a_CameraParameters.ColorAlignment == "GB")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGB12"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerGB12");
                                a_CameraParameters.PixelFormat = "BayerGB12";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 12 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
                if (a_CameraParameters.ColorAlignment == "RG")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerRG12"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerRG12");
                                a_CameraParameters.PixelFormat = "BayerRG12";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 12 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
            }

            if (PixelDepth == 16 && !a_CameraParameters.IsColorSensor)
            {
                if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_Mono16"))
                {
                    try
                    {
                        if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                        {
                            Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "Mono16");
                            a_CameraParameters.PixelFormat = "Mono16";
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "Set pixel depth 16 " + this.GetLastErrorMessage());
                    }
                }
            }
            if (PixelDepth == 16 && a_CameraParameters.IsColorSensor)
            {
                if (a_CameraParameters.ColorAlignment == "BG")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerBG16"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerBG16");
                                a_CameraParameters.PixelFormat = "BayerBG16";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 16 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
                if (a_CameraParameters.ColorAlignment == "GR")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGR16"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerGR16");
                                a_CameraParameters.PixelFormat = "BayerGR16";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 16 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
                if (a_CameraParameters.ColorAlignment == "GB")
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_BayerGB16"))
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "BayerGB16");
                                a_CameraParameters.PixelFormat = "BayerGB16";
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " Set pixel depth 16 Color " + this.GetLastErrorMessage());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forces Mono8 regardless of IsColorSensor, for example on a colour camera that also
        /// offers Mono8.
        /// </summary>
        public override void m_SetPixelDepthMono8(int CameraIndex)
        {
            if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_PixelFormat_Mono8"))
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "PixelFormat"))
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "PixelFormat", "Mono8");
                        a_CameraParameters.PixelFormat = "Mono8";
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, " Set pixel depth 8 " + this.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Requires the feature to be both available and implemented; the cache follows only after
        /// a successful write.
        /// </summary>
        public override void m_SetFrameRateEnabled(int CameraIndex, bool FrameRateEnabled)
        {
            if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "AcquisitionFrameRateEnable"))
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameRateEnable"))
                    {
                        Pylon.DeviceSetBooleanFeature(m_hDevice, "AcquisitionFrameRateEnable", FrameRateEnabled);
                        a_CameraParameters.AcquisitionFrameRateEnabled = FrameRateEnabled;
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, " Set frame rate enabled mode " + this.GetLastErrorMessage());
                }
            }
        }
        /// <summary>
        /// Writes only AcquisitionFrameRateAbs and only within the cached Abs limits; a camera that
        /// lacks that feature keeps its rate and no error is shown.
        /// </summary>
        public override void m_SetFrameRate(int CameraIndex, float FrameRate)
        {
            if (FrameRate <= a_CameraParameters.AcquisitionFrameRateAbsMax && FrameRate >= a_CameraParameters.AcquisitionFrameRateAbsMin)
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameRateAbs"))
                    {
                        Pylon.DeviceSetFloatFeature(m_hDevice, "AcquisitionFrameRateAbs", FrameRate);
                        a_CameraParameters.AcquisitionFrameRateAbs = FrameRate;
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, " Set frame rate " + this.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Re-reads ResultingFrameRateAbs after other settings change; without the feature the
        /// cached value stays.
        /// </summary>
        public override void m_UpdateResultingFrameRate(int CameraIndex)
        {
            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ResultingFrameRateAbs"))
            {
                a_CameraParameters.AcquisitionResultingFrameRateAbs = Pylon.DeviceGetFloatFeature(m_hDevice, "ResultingFrameRateAbs");
            }
        }
        /// <summary>
        /// Estimates bytes per frame from cached values: Mono8 counts one byte per pixel and every
        /// other format two. Example: 1920 × 1080 in Mono12 gives 2 × 1920 × 1080 = 4,147,200. The
        /// cached Width and Height are used, not the device.
        /// </summary>
        public override double m_GetBandwidth(int CameraIndex)
        {
            
            try
            {
                int bpp = 1;
                if (a_CameraParameters.PixelFormat == "Mono8")
                {
                    bpp = 1;
                }
                else
                {
                    bpp = 2;
                }
                return bpp*a_CameraParameters.Height*a_CameraParameters.Width;
            }
            catch (Exception ex)
            {
                ShowException(ex, "Basler get Bandwidth " + this.GetLastErrorMessage());
                return 0.0;
            }
        }

        /// <summary>
        /// Reads the buffer underrun statistic into a_CameraParameters.Bandwidth and returns it;
        /// when the statistic is not implemented the earlier Bandwidth value is returned unchanged.
        /// </summary>
        public override double m_GetBufferUnderun(int CameraIndex)
        {
            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Statistic_Buffer_Underrun_Count"))
            {
                a_CameraParameters.Bandwidth = Pylon.DeviceGetIntegerFeature(m_hDevice, "Statistic_Buffer_Underrun_Count");
            }
            return a_CameraParameters.Bandwidth;
        }

        public override double m_GetPixelClock(int CameraIndex)
        {
            return 0;
        }
        public override void m_GetPixelClockLimits(int CameraIndex)
        {
            
        }

        public override void m_SetPixelClock(int CameraIndex, int PixelClock, bool sens)
        {
              
        }

        /// <summary>
        /// ShutterMode 1 selects Global and any other value Rolling; the feature is written without
        /// checking that it is implemented, so an absent feature ends in ShowException.
        /// </summary>
        public override void m_SetIDSShutterMode(int CameraIndex, int ShutterMode)
        {
            try
            {
                if (ShutterMode == 1)
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "ShutterMode", "Global");
                }
                else
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "ShutterMode", "Rolling");
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Basler Set shutter mode " + this.GetLastErrorMessage());
            }
        }

        public override void m_Set_AOI_X(int CameraIndex, long AOI_X)
        {
            
            // Range checked against the cached width limits; on success AOI_X and Width both hold
            // the new value, since this class keeps them equal.
            if (AOI_X >= a_CameraParameters.WidthMin && AOI_X <= a_CameraParameters.WidthMax)
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Width"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "Width", AOI_X);
                        a_CameraParameters.AOI_X = AOI_X;
                        a_CameraParameters.Width = AOI_X;
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, " Set AoI X " + this.GetLastErrorMessage());
                }
            }
        }

        public override void m_Set_AOI_Y(int CameraIndex, long AOI_Y)
        {
            // Same rule as m_Set_AOI_X for the height: AOI_Y and Height are updated together after
            // the device accepts the value.
            if (AOI_Y >= a_CameraParameters.HeightMin && AOI_Y <= a_CameraParameters.HeightMax)
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Height"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "Height", AOI_Y);
                        a_CameraParameters.AOI_Y = AOI_Y;
                        a_CameraParameters.Height = AOI_Y;
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, "Set AoI Y" + this.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Applies AoI_PosX, AoI_PosY, AOI_X and AOI_Y to the camera after checking them against
        /// cached limits and the sensor size. Height and Width are first dropped to their minimum
        /// so offsets limited by the current size can be written: on a 1920-wide sensor at full
        /// width, OffsetX 100 would not fit, but after shrinking, OffsetX 100 and then Width 800
        /// both fit within 1920.
        /// </summary>
        public override void m_Set_AOI_Rectangle()
        {
            if (a_CameraParameters.AOI_X >= a_CameraParameters.WidthMin && a_CameraParameters.AOI_X <= a_CameraParameters.WidthMax
                && a_CameraParameters.AOI_Y >= a_CameraParameters.HeightMin && a_CameraParameters.AOI_Y <= a_CameraParameters.HeightMax
                && a_CameraParameters.AoI_PosX >= 0 && a_CameraParameters.AoI_PosX >= 0
                && a_CameraParameters.AoI_PosX + a_CameraParameters.AOI_X <= a_CameraParameters.SensorWidth
                && a_CameraParameters.AoI_PosY + a_CameraParameters.AOI_Y <= a_CameraParameters.SensorHeight)
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "CenterX"))
                    {
                        Pylon.DeviceSetBooleanFeature(m_hDevice, "CenterX", false);
                        Pylon.DeviceSetBooleanFeature(m_hDevice, "CenterY", false);
                    }
                    int posx = (int)a_CameraParameters.AoI_PosX;
                    int posy = (int)a_CameraParameters.AoI_PosY;
                    int aoix = (int)a_CameraParameters.AOI_X;
                    int aoiy = (int)a_CameraParameters.AOI_Y;
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Height"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "Height", a_CameraParameters.HeightMin);
                    }
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Width"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "Width", a_CameraParameters.WidthMin);
                    }
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "OffsetX"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "OffsetX", posx);
                        a_CameraParameters.AoI_PosX = posx;
                    }
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "OffsetY"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "OffsetY", posy);
                        a_CameraParameters.AoI_PosY = posy;
                    }
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Height"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "Height", aoiy);
                        a_CameraParameters.AOI_Y = aoiy;
                        a_CameraParameters.Height = aoiy;
                    }
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "Width"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "Width", aoix);
                        a_CameraParameters.AOI_X = aoix;
                        a_CameraParameters.Width = aoix;
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, "AoI rectangle  : " + this.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Applies BinX to both horizontal and vertical binning, then re-reads WidthMax, HeightMax
        /// and the current Width and Height, which change with binning. Only the upper bound
        /// BinningXMax is checked.
        /// </summary>
        public override void m_Set_BinningX(int CameraIndex, long BinX)
        {
            if (BinX <= a_CameraParameters.BinningXMax)
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "BinningHorizontal"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "BinningHorizontal", BinX);
                        a_CameraParameters.BinningX = BinX;
                        a_CameraParameters.WidthMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "Width");
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "BinningVertical", BinX);
                        a_CameraParameters.BinningY = BinX;
                        a_CameraParameters.HeightMax = Pylon.DeviceGetIntegerFeatureMax(m_hDevice, "Height");
                        a_CameraParameters.AOI_X = Pylon.DeviceGetIntegerFeature(m_hDevice, "Width");
                        a_CameraParameters.AOI_Y = Pylon.DeviceGetIntegerFeature(m_hDevice, "Height");
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, "m_Set_BinningX " + this.GetLastErrorMessage());
                }
            }
        }

        public override void m_Set_BinningY(int CameraIndex, long BinY)
        {

        }
        /// <summary>
        /// Prefers the integer raw black level, truncates a float BlackLevel toward zero, and
        /// returns 9999 when the camera has neither feature.
        /// </summary>
        public override int m_GetCameraBlack(int CameraIndex)
        {
            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "BlackLevelRaw"))
            {
                return (int)Pylon.DeviceGetIntegerFeature(m_hDevice, "BlackLevelRaw");
            }
            else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "BlackLevel"))
            {
                return (int)Math.Truncate(Pylon.DeviceGetFloatFeature(m_hDevice, "BlackLevel"));
            }
            else
            {
                return 9999;
            }
        }

        public override void m_SetLogMode(int CameraIndex, bool Mode) { }

        public override void m_SetLogValue(int CameraIndex, int Value) { }

        public override void m_SetAdditionnalBoolFeature1(int CameraIndex, bool Value) { }

        /// <summary>
        /// Switches the camera's own defect pixel correction; Mode is not used. The software
        /// correction in EnqueueTakenImage is controlled separately by HotPixelActivated.
        /// </summary>
        public override void m_SetHotPixelCorrection(int CameraIndex, bool Value, int Mode)
        {
            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "VendorDefectPixelCorr"))
            {
                Pylon.DeviceSetBooleanFeature(m_hDevice, "VendorDefectPixelCorr", Value);
            }

        }
        public override void m_SetFixedPatternCorrection(int CameraIndex, bool Value, int mode) { }

        public override int m_GetOptimalPixelClock(int CameraIndex)
        {
            return 0;
        }

        /// <summary>
        /// Writes packet size 8000 for jumbo frames and 1500 otherwise, the same two values Open
        /// and m_Open use.
        /// </summary>
        public override void m_SetJumboFrames(int CameraIndex, bool value)
        {
            try
            {
                if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GevSCPSPacketSize"))
                {
                    if (value == true)
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "GevSCPSPacketSize", 8000);
                    }
                    else
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "GevSCPSPacketSize", 1500);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, this.GetLastErrorMessage());
            }
        }

        public override void m_SetBlackReference(int CameraIndex, bool value)
        {
        }

        public override void m_SetReverseX(int CameraIndex, bool value)
        {
            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ReverseX"))
            {
                Pylon.DeviceSetBooleanFeature(m_hDevice, "ReverseX", value);
            }
        }

        /// <summary>
        /// Temperature is not read from this camera: CurrentTarget is set to 0 and 9999 is
        /// returned.
        /// </summary>
        public override float m_GetCameraTemp(int CameraIndex, out double CurrentTarget)
        {
            CurrentTarget = 0;
            return 9999;
        }

        public override void m_SetCameraTemp(int CameraIndex, float TargetTemp, int Parameter2) { }

        public override string m_GetFanStatus(int CameraIndex)
        {
            return "9999";
        }

        public override void m_SetCameraFan(int CameraIndex, int FanSpeed) { }

        /// <summary>
        /// Turns the link throughput limit on and writes Limit multiplied by one million, so 100
        /// becomes 100,000,000. Errors are reported through ExceptionEvent only, without
        /// m_WriteException.
        /// </summary>
        public override void m_SetThroughputLimit(int CameraIndex, int Limit)
        {
            try
            {
                if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "DeviceLinkThroughputLimitMode"))
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "DeviceLinkThroughputLimitMode", "On");
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "DeviceLinkThroughputLimit"))
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "DeviceLinkThroughputLimit", (long)(Limit * 1000000));
                    }
                    a_CameraParameters.ThroughputLimit = Limit;
                }
            }
            catch (Exception ex)
            {
                ExceptionMessage = "Set throughput limit : Camera Basler Exception caught : " + ex.Message;
                ExceptionEvent();
            }

        }
        public override void m_SetNUC(int CameraIndex, int Value)
        {
        }

        public override void m_SetColorWB(long WB_R, long WB_G, long WB_B)
        {

        }

        #endregion functions called from the main program, general included in genCamera.cs

        #region functions called from the Basler specific part

        /// <summary>
        /// Refreshes the device list: closes any handles in hDev still open, enumerates devices,
        /// then for each index creates a device, opens it for control, records serial number, model
        /// name and friendly name in CamerasInfo, and closes it again. An open failure is ignored
        /// and the readable properties are still tried. These handles are not the one m_Open uses.
        /// </summary>
        public void m_GetCameraHandle()
        {
            for (int i = 0; i < numDevicesAvail; i++)
            {
                if (Pylon.DeviceIsOpen(hDev[i]))
                {
                    Pylon.DeviceClose(hDev[i]);
                }
            }
            numDevicesAvail = Pylon.EnumerateDevices();
            for (int i = 0; i < numDevicesAvail; i++)
            {
                hDev[i] = Pylon.CreateDeviceByIndex((uint)i);
                if (!Pylon.DeviceIsOpen(hDev[i]))
                {
                    try
                    {
                        Pylon.DeviceOpen(hDev[i], Pylon.cPylonAccessModeControl);
                    }
                    catch { }
                }
                if (Pylon.DeviceFeatureIsReadable(hDev[i], "DeviceModelName"))
                {
                    string modelName = Pylon.DeviceFeatureToString(hDev[i], "DeviceModelName");
                    CamerasInfo[i, 1] = modelName;
                }

                try
                {
                    iDev[i] = Pylon.DeviceGetDeviceInfoHandle(hDev[i]);
                    string serialNumber = Pylon.DeviceInfoGetPropertyValueByName(iDev[i], "SerialNumber");
                    CamerasInfo[i, 0] = serialNumber;

                    string FriendlyName = Pylon.DeviceInfoGetPropertyValueByName(iDev[i], "FriendlyName");
                    CamerasInfo[i, 2] = FriendlyName;

                    Pylon.DeviceClose(hDev[i]);
                }
                catch
                {
                    
                }
            }
            
        }

        public bool m_OpenCamera(int CameraIndex)
        {
            try
            {
                // Opens m_hDevice with control, stream and event access and reports any failure as
                // false; CameraIndex is not used.
                Pylon.DeviceOpen(m_hDevice, Pylon.cPylonAccessModeControl | Pylon.cPylonAccessModeStream | Pylon.cPylonAccessModeEvent);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool m_CloseCamera(int CameraIndex)
        {
            try
            {
                Pylon.DeviceClose(m_hDevice);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Joins GenApi's last error message and detail, adding a Details heading only when the
        /// detail text is not empty.
        /// </summary>
        string GetLastErrorText()
        {
            string LastErrorMessage = GenApi.GetLastErrorMessage();
            string LastErrorDetail = GenApi.GetLastErrorDetail();
            string LastErrorText = LastErrorMessage;
            if (LastErrorDetail.Length > 0) LastErrorText += "\n\nDetails:\n";
            LastErrorText += LastErrorDetail;
            return LastErrorText;
        }

        void UpdateLastError()
        {
            m_lastError = GetLastErrorText();
        }

        public bool IsOpen { get { return m_open; } }

        // Function for calling from the node callback.
        // It reads the value from the node.
        static void endOfExposureCallback(NODE_HANDLE hNode)
        {
            // The timestamp is read and discarded; only a failed read produces output, on standard
            // error.
            try
            {
                Int64 timestamp = GenApi.IntegerGetValue(hNode);
            }
            catch (Exception e)
            {
                string moreInfo;
                moreInfo = GenApi.GetLastErrorMessage() + "\n" + GenApi.GetLastErrorDetail();
                Console.Error.WriteLine("Exception caught:");
                Console.Error.WriteLine(e.Message);
                // When both error texts are empty moreInfo is a single newline, so nothing extra
                // is printed.
                if (moreInfo != "\n")
                {
                    Console.Error.WriteLine("Last error message:");
                    Console.Error.WriteLine(moreInfo);
                }
            }
        }

        #region Private event trigger methods

        protected void OnDeviceOpenedEvent()
        {
            // m_open is set before subscribers run, so handlers can already start grabbing.
            m_open = true;
            if (DeviceOpenedEvent != null)
            {
                DeviceOpenedEvent();
            }
        }

        protected void OnDeviceClosingEvent()
        {
            // m_open is cleared before Close releases anything, so OneShot, ContinuousShot and
            // Stop refuse to act during teardown.
            m_open = false;
            if (DeviceClosingEvent != null)
            {
                DeviceClosingEvent();
            }
        }

        protected void OnDeviceClosedEvent()
        {
            m_open = false;
            if (DeviceClosedEvent != null)
            {
                DeviceClosedEvent();
            }
        }

        protected void OnGrabbingStartedEvent()
        {
            if (GrabbingStartedEvent != null)
            {
                GrabbingStartedEvent();
            }
        }

        protected void OnImageReadyEvent()
        {
            if (ImageReadyEvent != null)
            {
                ImageReadyEvent();
            }
        }

        protected void OnGrabbingStoppedEvent()
        {
            if (GrabbingStoppedEvent != null)
            {
                GrabbingStoppedEvent();
            }
        }

        protected void OnDeviceRemovedEvent()
        {
            // Marks the device removed and clears the grab loop flag so Grab leaves its loop at
            // its next check; the device stays open until Close.
            m_removed = true;
            m_grabThreadRun = false;

            if (DeviceRemovedEvent != null)
            {
                DeviceRemovedEvent();
            }
        }

        #endregion Private event trigger methods

        // This event handler is registered to handle the case in which the camera is unplugged.
        protected void RemovalCallbackHandler(PYLON_DEVICE_HANDLE hDevice)
        {
            // Forwards the removal notification; Close is not called here.
            OnDeviceRemovedEvent();
        }

        /// <summary>
        /// Creates the device at index and opens it through Open, then lifts the frame rate and
        /// gain limits where the camera has ParameterSelector, switches to 8000-byte packets when
        /// JumboFrames is set, overriding the 1500 that Open wrote, and routes ExposureActive to an
        /// output line. If Open throws, the exception leaves this method before any of these steps.
        /// </summary>
        public override void m_Open(uint index)
        {
            Open(Pylon.CreateDeviceByIndex(index));
            try
            {
                if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ParameterSelector"))
                {
                    try
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "ParameterSelector", "Framerate");
                        Pylon.DeviceSetBooleanFeature(m_hDevice, "RemoveLimits", true);
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "m_Open : Remove limit framerate " + this.GetLastErrorMessage());
                    }
                }
                if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "ParameterSelector"))
                {
                    try
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "ParameterSelector", "Gain");
                        Pylon.DeviceSetBooleanFeature(m_hDevice, "RemoveLimits", true);
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "m_Open : Remove limit gain " + this.GetLastErrorMessage());
                    }
                }
                if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "GevSCPSPacketSize") && a_CameraParameters.JumboFrames)
                {
                    try
                    {
                        Pylon.DeviceSetIntegerFeature(m_hDevice, "GevSCPSPacketSize", 8000);
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "m_Open : Set jumbo frames " + this.GetLastErrorMessage());
                    }
                }
                m_SetExternalOutputTriggerExposureActive();
            }
            catch
            {
                ExceptionMessage = "m_Open : Camera Basler Exception caught :  m_GetCameraParameters Remove limits/Jumbo frames";
                ExceptionEvent();
            }
            ExceptionMessage = "Camera Basler  m_GetCameraParameters : Remove limits";
            ExceptionEvent();
        }

        public override void OneShot()
        {
            // Starts a single-frame acquisition on a new grab thread using one stream buffer;
            // ignored when the device is closed or a grab thread is still running.
            if (m_open && !m_grabThread.IsAlive)
            {
                m_numberOfBuffersUsed = 1;
                m_grabOnce = true;
                m_grabThreadRun = true;
                m_grabThread = new Thread(new ThreadStart(Grab));
                m_grabThread.Start();
                m_grabThread.Name = "Basler Grab Thread";
                
            }
        }

        public override void ContinuousShot()
        {
            // Starts continuous acquisition with NUM_BUFFERS stream buffers on a new thread;
            // ignored when closed or already grabbing.
            if (m_open && !m_grabThread.IsAlive)
            {
                m_numberOfBuffersUsed = NUM_BUFFERS;
                m_grabOnce = false;
                m_grabThreadRun = true;
                m_grabThread = new Thread(new ThreadStart(Grab));
                m_grabThread.Start();
                m_grabThread.Name = "Basler Grab Thread";
                
            }
        }

        public override void Stop()
        {
            // Clears the run flag so Grab can finish its current pass, waits 200 ms, then aborts
            // the thread.
            if (m_open && m_grabThread.IsAlive)
            {

                m_grabThreadRun = false;
                System.Threading.Thread.Sleep(200);
                 m_grabThread.Abort();
            }
        }

        public override ImageCam GetCurrentImage()
        {
            // Returns the oldest grabbed image without removing it, or null when none is waiting;
            // the entry stays until ReleaseImage, so repeated calls return the same image.
            lock (m_lockObject)
            {
                if (m_grabbedBuffers.Count > 0)
                {
                    return m_grabbedBuffers[0].ImageData;
                }
                else
                {
                    return null;
                }
            }
        }

        public byte[] GetRawBuffer()
        {
            // Raw buffer of the oldest held entry, or null when none is waiting; read under the
            // same lock as GetCurrentImage.
            lock (m_lockObject)
            {
                if (m_grabbedBuffers.Count > 0)
                {
                    return m_grabbedBuffers[0].RawBuffer;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Runs on its own thread and pumps its window with DoEvents every 100 ms while the grab
        /// loop flag stays set, then closes the window. The progress bar spans the exposure value,
        /// and elapsed time since ExposureStartTick is ticks divided by 10, that is microseconds;
        /// 2,500,000 ticks give 250,000. An elapsed value beyond the exposure or negative pins the
        /// bar at its maximum.
        /// </summary>
        public override void m_DisplayStats()
        {
            FrameCounter MyFrameCounter = new FrameCounter();
            MyFrameCounter.Show();
            LostFrames = 0;
            StatsWindowsInProgress = true;
            int diff;
            while (m_grabThreadRun)
            {
                Thread.Sleep(100);
                if (ProgressBarActive)
                {
                    MyFrameCounter.Exposure_progressBar.Visible = true;
                    MyFrameCounter.Exposure_progressBar.Minimum = 0;
                    MyFrameCounter.Exposure_progressBar.Maximum = (int)a_CameraParameters.ExposureTimeAbs;
                    diff = (int)((System.DateTime.Now.Ticks - ExposureStartTick) / 10);
                    if (diff > MyFrameCounter.Exposure_progressBar.Maximum || diff < 0)
                    {
                        MyFrameCounter.Exposure_progressBar.Value = MyFrameCounter.Exposure_progressBar.Maximum;
                    }
                    else
                    {
                        MyFrameCounter.Exposure_progressBar.Value = diff;
                    }
                }
                else
                {
                    MyFrameCounter.Exposure_progressBar.Visible = false;
                }
                MyFrameCounter.BufferUsed_Label.Text = this.BuffersUsed.ToString();
                MyFrameCounter.Lostframes_Label.Text = this.LostFrames.ToString();
                MyFrameCounter.TimeOut_Label.Text = this.TimeOut.ToString();
                MyFrameCounter.GrabError_Label.Text = this.GrabError.ToString();
                StatsWindowsInProgress = true;
                System.Windows.Forms.Application.DoEvents();
            }
            StatsWindowsInProgress = false;
            MyFrameCounter.Close();
        }

        public override bool ReleaseImage()
        {
            // Requeues the oldest grabbed buffer into the stream grabber and drops it from
            // m_grabbedBuffers, returning true. When the list is empty or the grab loop flag is
            // clear, nothing happens and false is returned. Grab also calls it to drop frames.
            lock (m_lockObject)
            {
                if (m_grabbedBuffers.Count > 0 && m_grabThreadRun)
                {
                    try
                    {
                        Pylon.StreamGrabberQueueBuffer(m_hGrabber, m_grabbedBuffers[0].Handle, 0);
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "releaseImage, requeue buffer in streamgrabber" + this.GetLastErrorMessage());
                    }
                    try
                    {
                        m_grabbedBuffers.RemoveAt(0);
                    }
                    catch (Exception ex)
                    {
                        ShowException(ex, "releaseImage, remove buffer from Grabbedbuffers" + this.GetLastErrorMessage());
                    }
                    return true;
                }
            }
            return false;
        }

        public override string GetLastErrorMessage()
        {
            // Returns the cached error if there is one, otherwise fetches the current GenApi
            // error, and clears the cache either way, so each text is handed out once.
            if (m_lastError.Length == 0)
            {
                UpdateLastError();
            }
            string result = m_lastError;
            m_lastError = "";
            return result;
        }

        public NODE_HANDLE GetNodeFromDevice(string name)
        {
            // Returns an invalid NODE_HANDLE when the device is closed or was removed, so callers
            // test IsValid before use.
            if (m_open && !m_removed)
            {
                return GenApi.NodeMapGetNode(Pylon.DeviceGetNodeMap(m_hDevice), name);
            }
            else return new NODE_HANDLE();
        }

        public override void m_SetExternalOutputTriggerExposureActive()
        {
            // Routes ExposureActive to an output line. Where LineSource is available it is set for
            // the currently selected line; otherwise Line2 is selected first. Failures only update
            // the cached last error.
            if (Pylon.DeviceFeatureIsAvailable(m_hDevice,"LineSource"))
            {
                try
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "LineSource", "ExposureActive");
                }
                catch
                {
                    UpdateLastError();
                }
            }
            else if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "LineSelector"))
            {
                try
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "LineSelector", "Line2");
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "LineSource"))
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "LineSource", "ExposureActive");
                    }
                }
                catch
                {
                    UpdateLastError();
                }
            }
        }

        /// <summary>
        /// Makes a line a user-controlled output: Out1 is selected and set to Output when
        /// LineSelector exists, with errors there ignored, then LineSource becomes UserOutput.
        /// m_SetExternalTriggerOn and Off then drive it through UserOutputValueAll.
        /// </summary>
        public override void m_SetExternalOutputTriggerSoftwareTrigger()
        {
            try
            {
                if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "LineSelector"))
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "LineSelector", "Out1");
                    Pylon.DeviceFeatureFromString(m_hDevice, "LineMode", "Output");
                }
            }
            catch
            {
                
            }
            if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "LineSource"))
            {
                try
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "LineSource", "UserOutput");
                }
                catch
                {
                    UpdateLastError();
                }
            }
        }

        /// <summary>
        /// Arms the hardware trigger on Line1: AcquisitionStart is selected, or FrameBurstStart
        /// when that throws, then TriggerMode goes On and Count is written as the burst length.
        /// TriggerMode false means falling edge and true rising edge. TriggerActive is set last, so
        /// Grab then treats wait timeouts as expected.
        /// </summary>
        public override void m_SetExternalTriggerMode(int Count, bool TriggerMode)
        {
            try
            {
                Pylon.DeviceFeatureFromString(m_hDevice, "TriggerSelector", "AcquisitionStart");
            }
            catch
            {
                Pylon.DeviceFeatureFromString(m_hDevice, "TriggerSelector", "FrameBurstStart");
            }
            Pylon.DeviceFeatureFromString(m_hDevice, "TriggerMode", "On");
            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameCount"))
            {
                try
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "AcquisitionFrameCount", Count.ToString());
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionBurstFrameCount"))
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "AcquisitionBurstFrameCount", Count.ToString());
                    }
                }
                catch
                {
                }
            }
            // Source, status selector and activation are written unguarded, so a camera lacking
            // any of them throws to the caller and TriggerActive keeps its previous value.
            Pylon.DeviceFeatureFromString(m_hDevice, "TriggerSource", "Line1");            
            Pylon.DeviceFeatureFromString(m_hDevice, "AcquisitionStatusSelector", "FrameTriggerWait");
            if (TriggerMode == false) Pylon.DeviceFeatureFromString(m_hDevice, "TriggerActivation", "FallingEdge");
            else Pylon.DeviceFeatureFromString(m_hDevice, "TriggerActivation", "RisingEdge");
            TriggerActive = true;
        }

        public override void m_SetExternalTriggerOn()
        {
            // Sets all user outputs to 1; with m_SetExternalTriggerOff this toggles the output
            // configured by m_SetExternalOutputTriggerSoftwareTrigger. Errors are ignored.
            if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "UserOutputValueAll"))
            {
                try
                {
                    Pylon.DeviceSetIntegerFeature(m_hDevice, "UserOutputValueAll", 1);
                }
                catch
                {
                }
            }

        }

        public override void m_SetExternalTriggerOff()
        {
            if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "UserOutputValueAll"))
            {
                try
                {
                    Pylon.DeviceSetIntegerFeature(m_hDevice, "UserOutputValueAll", 0);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// For each of the AcquisitionStart and FrameStart selector families the camera offers,
        /// turns TriggerMode off for that selector and for FrameBurstStart and resets the burst
        /// count to 1. TriggerActive is cleared only when none of these writes throws to the outer
        /// catch.
        /// </summary>
        public override void m_DisableExternalTriggerMode()
        {
            try
            {
                if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_TriggerSelector_AcquisitionStart"))
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerSelector", "AcquisitionStart");
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerMode", "Off");
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerSelector", "FrameBurstStart");
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerMode", "Off");
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameCount"))
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "AcquisitionFrameCount", "1");
                    }
                    else if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionBurstFrameCount"))
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "AcquisitionBurstFrameCount", "1");
                    }
                }
                if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_TriggerSelector_FrameStart"))
                {

                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerSelector", "FrameStart");
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerMode", "Off");
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerSelector", "FrameBurstStart");
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerMode", "Off");
                    if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionFrameCount"))
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "AcquisitionFrameCount", "1");
                    }
                    else
                    {
                        try
                        {
                            if (Pylon.DeviceFeatureIsImplemented(m_hDevice, "AcquisitionBurstFrameCount"))
                            {
                                Pylon.DeviceFeatureFromString(m_hDevice, "AcquisitionBurstFrameCount", "1");
                            }
                        }
                        catch (Exception ex)
                        {
                            ShowException(ex, " m_DisableExternalTriggerMode " + this.GetLastErrorMessage());
                        }
                    }
                }
                TriggerActive = false;
            }
            catch (Exception ex)
            {
                ShowException(ex, " m_DisableExternalTriggerMode " + this.GetLastErrorMessage());
            }
        }

        /// <summary>
        /// Writes 1 to GevSCBWR when the feature is available; Open calls it right after setting
        /// the packet size.
        /// </summary>
        private void m_SetBandwidthReserve()
        {
            try
            {
                if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "GevSCBWR"))
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "GevSCBWR", "1");
                }
            }
            catch (Exception ex)
            {
                ShowException(ex,"Set bandwidth reserve " + this.GetLastErrorMessage());
            }
        }

        /// <summary>
        /// Opens the device with control and stream access, registers the removal callback, and
        /// prepares it: 1500-byte packets where writable, bandwidth reserve, chunk mode off, and
        /// triggering off for AcquisitionStart and FrameStart. It then opens stream grabber channel
        /// 0 and takes its wait object, which Grab needs. On any failure the last error is cached,
        /// a message box appears when the text matches the library's open failure, Close releases
        /// whatever was acquired, and the exception is rethrown. OnDeviceOpenedEvent runs only on
        /// success.
        /// </summary>
        protected void Open(PYLON_DEVICE_HANDLE device)
        {
            try
            {
                m_hDevice = device;
                // Open the device in exclusive mode so we can change the max. packet size.
                ExceptionMessage = "Opening Basler Camera";
                ExceptionEvent();
                Pylon.DeviceOpen(m_hDevice, Pylon.cPylonAccessModeControl | Pylon.cPylonAccessModeStream);
                ExceptionMessage = "Camera opened";
                ExceptionEvent();
                // The the device is removed, the RemovalHandler will be called.
                m_hRemovalCallback = Pylon.DeviceRegisterRemovalCallback(m_hDevice, m_callbackHandler);
                // Set the max. packet size to 1500 if GigE Vision jumbo frames are not enabled on your system/network. !
                // 8000 if jumbo frames are enabled.
                // Changing the size only works if the device is in exclusive mode.
                if (Pylon.DeviceFeatureIsWritable(m_hDevice, "GevSCPSPacketSize")
                    && Pylon.DeviceFeatureIsImplemented(m_hDevice, "GevSCPSPacketSize"))
                {
                    Pylon.DeviceSetIntegerFeature(m_hDevice, "GevSCPSPacketSize", GIGE_PACKET_SIZE);
                }
                m_SetBandwidthReserve();
                // Disable chunk mode.
                if (Pylon.DeviceFeatureIsWritable(m_hDevice, "ChunkModeActive"))
                {
                    Pylon.DeviceSetBooleanFeature(m_hDevice, "ChunkModeActive", false);
                }

                // Free-running start: triggering is turned off for whichever of AcquisitionStart
                // and FrameStart the camera offers, leaving the selector on the last one touched.
                if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_TriggerSelector_AcquisitionStart"))
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerSelector", "AcquisitionStart");
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerMode", "Off");
                }
                if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "EnumEntry_TriggerSelector_FrameStart"))
                {
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerSelector", "FrameStart");
                    Pylon.DeviceFeatureFromString(m_hDevice, "TriggerMode", "Off");
                }
                // A device without stream channels cannot grab, so opening stops here and the
                // catch below closes it.
                if(Pylon.DeviceGetNumStreamGrabberChannels(m_hDevice) < 1)
                {
                    throw new Exception("The transport layer doesn't support image streams.");
                }
                m_hGrabber = Pylon.DeviceGetStreamGrabber(m_hDevice, 0);
                Pylon.StreamGrabberOpen(m_hGrabber);
                ExceptionMessage = "Camera Basler : Streamgrabber opened";
                ExceptionEvent();

                // Get a handle for the stream grabber's wait object. The wait object
                // allows waiting for buffers to be filled with grabbed data.
                m_hWait = Pylon.StreamGrabberGetWaitObject(m_hGrabber);
                ExceptionMessage = "Camera Basler : Got a handle to streamgrabber wait object";
                ExceptionEvent();

            }

            catch
            {
                UpdateLastError();
                if (GenApi.GetLastErrorMessage() == "PylonC error #c2000001 'Failed to open device.'")
                {
                    System.Windows.Forms.MessageBox.Show("Camera already opened by another application", "Basler camera control");
                }
                try
                {
                    Close();
                }
                catch { }
                // throw keeps the original exception and stack trace; an exception from Close is
                // swallowed so it does not replace the first one.
                throw;
            }
            OnDeviceOpenedEvent();
        }

        /// <summary>
        /// Releases in a fixed order: stream grabber, removal callback, device connection, then the
        /// device object. Each step has its own try so a failure does not skip the rest; only the
        /// last exception caught is rethrown, after the handles are invalidated and
        /// DeviceClosedEvent has fired. m_removed is reset so GetNodeFromDevice works again after a
        /// later open.
        /// </summary>
        public override void Close()
        {
            OnDeviceClosingEvent();
            Exception ex = null;
            m_removed = false;
            if (m_hGrabber.IsValid)
            {
                try
                {
                    Pylon.StreamGrabberClose(m_hGrabber);
                }
                catch (Exception e)
                {
                    ex = e;
                    UpdateLastError();
                }
            }
            
            if (m_hDevice.IsValid)
            {
                // Deregister the removal callback.
                try
                {
                    if (m_hRemovalCallback.IsValid)
                    {
                        Pylon.DeviceDeregisterRemovalCallback(m_hDevice, m_hRemovalCallback);
                    }
                }
                catch (Exception e)
                {
                    ex = e;
                    UpdateLastError();
                }
                try
                {
                    if (Pylon.DeviceIsOpen(m_hDevice))
                    {
                        Pylon.DeviceClose(m_hDevice);
                    }
                }
                catch (Exception e)
                {
                    ex = e;
                    UpdateLastError();
                }
                try
                {
                    Pylon.DestroyDevice(m_hDevice);
                }
                catch (Exception e)
                {
                    ex = e;
                    UpdateLastError();
                }
            }

            // Handles are invalidated even if releasing them failed, so a second Close skips every
            // release step.
            m_hGrabber.SetInvalid();
            m_hRemovalCallback.SetInvalid();
            m_hDevice.SetInvalid();

            OnDeviceClosedEvent();
            if (ex != null)
            {
                throw ex;
            }
        }

        // Prepares everything for grabbing using an internal buffer.
        protected void SetupGrab()
        {
            // Runs on the grab thread before the wait loop; Grab calls it at start and again after
            // a failed grab, following CleanUpGrab. Every stage has its own try, so a failed stage
            // is reported and the later stages still run.
            try
            {
                // Cancel async grab then queue all buffers again for grabbing
                lock (m_lockObject)
                {
                    // Entries from a previous session refer to buffers about to be freed below, so
                    // they are dropped first.
                    m_grabbedBuffers.Clear();
                }

                // Overlapping 0 selects Normal sensor readout and any other value Fast; cameras
                // without SensorReadoutMode skip this.
                if (a_CameraParameters.Overlapping == 0)
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice,"SensorReadoutMode"))
                    {
                        try
                        {
                            Pylon.DeviceFeatureFromString(m_hDevice, "SensorReadoutMode", "Normal");
                        }
                        catch (Exception ex)
                        {
                            m_WriteException("Exception in Setup Grab acquisition mode set readout mode");
                            ShowException(ex, "Setup Grab set readout mode Normal" + this.GetLastErrorMessage());
                        }
                    }
                }
                else
                {
                    if (Pylon.DeviceFeatureIsAvailable(m_hDevice, "SensorReadoutMode"))
                    {
                        try
                        {
                            Pylon.DeviceFeatureFromString(m_hDevice, "SensorReadoutMode", "Fast");
                        }
                        catch (Exception ex)
                        {
                            m_WriteException("Exception in Setup Grab acquisition mode set readout mode");
                            ShowException(ex, "Setup Grab set readout mode Fast" + this.GetLastErrorMessage());
                        }
                    }
                }
                if (m_grabOnce)
                {
                    // SingleFrame is written outside its own try, so a failure jumps to the outer
                    // catch and skips buffer setup and AcquisitionStart.
                    Pylon.DeviceFeatureFromString(m_hDevice, "AcquisitionMode", "SingleFrame");
                }
                else
                {
                    try
                    {
                        Pylon.DeviceFeatureFromString(m_hDevice, "AcquisitionMode", "Continuous");
                    }
                    catch (Exception ex)
                    {
                        m_WriteException("Exception in Setup Grab acquisition mode");
                        ShowException(ex, "Setup Grab " + this.GetLastErrorMessage());
                    }
                }

                // Buffers left from a previous session are disposed here too; after CleanUpGrab
                // the dictionary is already empty.
                foreach (KeyValuePair<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>> pair in m_buffers)
                {
                    // Release all buffers.
                    pair.Value.Dispose();
                }

                m_buffers.Clear();

                payloadSize = 0;
                try
                {
                    // checked makes an out-of-range payload size throw instead of wrapping;
                    // payloadSize then stays 0.
                    payloadSize = checked((uint)Pylon.DeviceGetIntegerFeature(m_hDevice, "PayloadSize"));
                }
                catch (Exception ex)
                {
                    m_WriteException("Exception in Setup Grab, get payload size");
                    ShowException(ex, "Setup Grab get payload size" + this.GetLastErrorMessage());
                }
                // AoIs above 2,000,000 pixels get 30 buffers. Example: 1936 × 1216 = 2,354,176
                // pixels, so 30 buffers are used.
                // ContinuousShot copies NUM_BUFFERS back into m_numberOfBuffersUsed, so a count
                // raised here carries over to later continuous sessions.
                if (a_CameraParameters.AOI_X * a_CameraParameters.AOI_Y > 2000000)
                {
                    m_numberOfBuffersUsed = 30;
                    NUM_BUFFERS = m_numberOfBuffersUsed;
                }

                try
                {
                    // The grabber learns the buffer count and size before PrepareGrab; the size is
                    // the payload size read above.
                    Pylon.StreamGrabberSetMaxNumBuffer(m_hGrabber, m_numberOfBuffersUsed);
                    Pylon.StreamGrabberSetMaxBufferSize(m_hGrabber, payloadSize);
                }
                catch (Exception ex)
                {
                    m_WriteException("Exception in Setup Grab acquisition mode set buffer number and size, buffer number : " + NUM_BUFFERS.ToString());
                    ShowException(ex, "Setup Grab set buffer numer and size" + this.GetLastErrorMessage());
                }

                // Enables resending of lost packets.
                m_SetResend(true);

                try
                {
                    // Buffers are registered only after PrepareGrab has run.
                    Pylon.StreamGrabberPrepareGrab(m_hGrabber);
                }
                catch (Exception ex)
                {
                    m_WriteException("Exception in Setup Grab Prepare grab");
                    ShowException(ex, "Setup Grab Prepare grab" + this.GetLastErrorMessage());
                }
                try
                {
                    // Each buffer is registered so the grabber may write into it; its handle
                    // becomes the key that the grab result returns and m_buffers is indexed by.
                    for (UInt32 i = 0; i < m_numberOfBuffersUsed; ++i)
                    {
                        PylonBuffer<byte> buffer = new PylonBuffer<byte>(payloadSize, true); // Create a buffer.
                        PYLON_STREAMBUFFER_HANDLE handle = Pylon.StreamGrabberRegisterBuffer<byte>(m_hGrabber, ref buffer); // Let the stream grabber know about the buffer.
                        m_buffers.Add(handle, buffer);
                    }
                }
                catch (Exception ex)
                {
                    m_WriteException("Exception in Setup Create buffers");
                    ShowException(ex, "Setup Grab create buffers" + this.GetLastErrorMessage());
                }
                int bufferIndex = 0;
                // Queuing every registered buffer hands them all to the grabber; a buffer the
                // camera is to fill must be queued first.
                try
                {
                    foreach (KeyValuePair<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>> pair in m_buffers)
                    {
                        // Put the buffer into the grab queue for grabbing.
                        Pylon.StreamGrabberQueueBuffer(m_hGrabber, pair.Key, bufferIndex++);
                    }
                }
                catch (Exception ex)
                {
                    m_WriteException("Exception in Setup Grab Queue buffers");
                    ShowException(ex, "Setup Grab Queue buffers" + this.GetLastErrorMessage());
                }
                // Invalidate color converter so the required resources are reallocated when the grab has started.
                m_hConverter.SetInvalid();

                // Acquisition starts only after the buffers are queued, so the first frames have
                // somewhere to land.
                Pylon.DeviceExecuteCommandFeature(m_hDevice, "AcquisitionStart");
            }
            catch (Exception ex)
            {
                m_WriteException("Setup grab");
                ShowException(ex, "Set up Grab " + this.GetLastErrorMessage());
            }
        }

        /// <summary>
        /// Body of the grab thread. It opens the stats window if requested, calls SetupGrab, resets
        /// counters and scratch arrays, then loops while m_grabThreadRun: wait up to 2000 ms,
        /// retrieve a result, restart the grab on a failed result, otherwise enqueue the image and
        /// either announce it or drop it. On exit it calls CleanUpGrab and raises
        /// GrabbingStoppedEvent.
        /// </summary>
        protected void Grab()
        {
            OnGrabbingStartedEvent();
            if ((!StatsWindowsInProgress) && SeeGrabStats)
            {
                m_StatsDisplay = new System.Threading.Thread(new ThreadStart(this.m_DisplayStats));
                m_StatsDisplay.Start();
                m_StatsDisplay.Name = "Stats Display Thread";
            }
            Number = 0;
            try
            {
                SetupGrab();
                LostFrames = 0;
                TimeOut = 0;
                GrabError = 0;
                BufferPurgeCounter = 0;
                // Scratch arrays sized from the cached AoI: 1936 × 1216 gives 2,354,176 bytes for
                // buffer8 and four times that for buffer8color.
                buffer8 = new byte[a_CameraParameters.AOI_X * a_CameraParameters.AOI_Y];
                buffer8color = new byte[a_CameraParameters.AOI_X * a_CameraParameters.AOI_Y * 4];
                while (m_grabThreadRun)
                {
                    // Read without the lock; the count is only for display.
                    BuffersUsed = m_grabbedBuffers.Count;
                    // m_buffers is the "LibraryBuffers" Dictionnary
                    PylonGrabResult_t grabResult;

                    // Wait for the grabbed image with timeout.
                    try
                    {
                        // On timeout, a list that is not full counts as TimeOut and raises
                        // GrabTimeOutEvent unless triggering is active, where waiting is expected
                        // and only logged. A full list means every buffer is held by consumers, so
                        // no frame could arrive and nothing is counted.
                        if (!Pylon.WaitObjectWait(m_hWait, 2000))
                        {
                            lock (m_lockObject)
                            {
                                if (m_grabbedBuffers.Count != m_numberOfBuffersUsed)
                                {
                                    if (TriggerActive == false)
                                    {
                                        TimeOut++;
                                        GrabTimeOutEvent();
                                        continue;
                                    }
                                    ExceptionMessage = "Camera expected time out, trigger mode";
                                    ExceptionEvent();
                                }
                                continue;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        m_WriteException("Exception in wait object");
                        ShowException(ex, "Grab " + this.GetLastErrorMessage());
                        continue;
                    }
                    // Get the grab result from the grabber's result queue
                    try
                    {
                        // No result even though the wait object fired counts as a grab error.
                        if (!Pylon.StreamGrabberRetrieveResult(m_hGrabber, out grabResult))
                        {
                            m_WriteException("No Grab result available");
                            GrabErrorEvent();
                            GrabError++;
                            continue;
                        }
                    }
                    // This exception is raised when the camera is unplugged.
                    catch (Exception ex)
                    {
                        m_WriteException("Exception in reteive result");
                        ShowException(ex, "Grab " + this.GetLastErrorMessage());
                        continue;
                    }

                    // A failed result restarts acquisition: the oldest held image is released,
                    // everything is torn down with CleanUpGrab and rebuilt with SetupGrab, which
                    // also clears m_grabbedBuffers.
                    if (grabResult.Status == EPylonGrabStatus.Failed)
                    {
                        // Grabbing failed.
                        m_WriteException("Grab failed EPylonGrabStatus.Failed" + this.GetLastErrorMessage());
                        GrabErrorEvent();
                        LostFrames++;
                        GrabError++;
                        ReleaseImage();
                        CleanUpGrab();
                        SetupGrab();
                        continue;

                    }
                    else if (grabResult.Status == EPylonGrabStatus.Grabbed)
                    {
                        // timespan initialisation
                        ExceptionMessage = "Timestamping  : " + ExposureStartTime.Ticks.ToString();
                        ExceptionEvent();
                        // ExposureStartTick marks the arrival of this frame; the stats window
                        // measures the next exposure's progress from it.
                        ExposureStartTick = System.DateTime.Now.Ticks;
                        try
                        {
                            EnqueueTakenImage(grabResult);
                        }
                        catch (Exception ex)
                        {
                            m_WriteException("Exception Enqueue image call");
                            ShowException(ex, "Enqueue image call " + this.GetLastErrorMessage());
                            continue;
                        }
                        // A full list means consumers have fallen behind: the oldest image is
                        // released to free a buffer, and BufferPurge is set to 3. Each of the next
                        // three frames that do not fill the list is added while the oldest held
                        // image is released, so the list stops growing and those frames raise no
                        // ImageReadyEvent.
                        if (m_grabbedBuffers.Count == m_numberOfBuffersUsed)
                        {
                            LostFrames++;
                            LostFrameEvent();
                            BufferPurge = 3;
                            BufferPurgeCounter++;
                            ReleaseImage();
                        }
                        else
                        {
                            if (BufferPurge > 0)
                            {
                                ReleaseImage();
                                LostFrames++;
                                LostFrameEvent();
                                BufferPurge--;
                            }
                            else
                            {
                                OnImageReadyEvent();
                                // In trigger mode each delivered image is also logged.
                                if (TriggerActive)
                                {
                                    ExceptionMessage = "Trigger mode, image ready; notification sent to main window.";
                                    ExceptionEvent();
                                }
                            }
                        }
                        // A single shot ends after the first grabbed image, even when that image
                        // went through the purge branch.
                        if (m_grabOnce == true)
                        {
                            m_grabThreadRun = false;
                            break;
                        }
                        // BufferPurgeCounter is reset once consumers have brought the list below
                        // two entries.
                        if (m_grabbedBuffers.Count < 2)
                        {
                            BufferPurgeCounter = 0;
                        }
                    }
                }

                // Reached when the run flag is cleared; buffers are torn down before
                // GrabbingStoppedEvent.
                CleanUpGrab();
            }
            catch (Exception ex)
            {
                m_WriteException("Exception in grab loop");
                ShowException(ex, "Overall grab loop " + this.GetLastErrorMessage());
                try
                {
                    CleanUpGrab();
                }
                catch { }
                OnGrabbingStoppedEvent();
            }
            OnGrabbingStoppedEvent();
        }

        /// <summary>
        /// Turns one filled stream buffer into a GrabResult and appends it to m_grabbedBuffers
        /// under the lock. The timestamp is the current UTC time minus the cached exposure,
        /// treating the exposure as microseconds: 10,000 becomes 100,000 ticks, 10 ms earlier.
        /// Mono8 frames are wrapped straight from the stream buffer; other formats go through the
        /// pixel converter. The entry is appended even when hot pixel correction or conversion
        /// threw, in which case ImageData may be null.
        /// </summary>
        protected void EnqueueTakenImage(PylonGrabResult_t grabResult)
        {
            // Grabbing was successful, process image.
            DateTime ImageEndTime = new DateTime(HighResolutionDateTime.UtcNow.Ticks - (long)a_CameraParameters.ExposureTimeAbs * 10);

            PylonBuffer<byte> buffer = null;
            // Find the buffer the handle is referring to.
            if (!m_buffers.TryGetValue(grabResult.hBuffer, out buffer))
            {
                // An unknown handle throws to Grab, which reports it and moves on to the next
                // wait.
                throw new Exception("Failed to find the buffer associated with the handle returned in grab result.");
            }
            try
            {
                // Hot pixels are patched in the raw stream buffer only at binning 1 × 1, where
                // sensor coordinates map one to one onto AoI pixels. Each listed pixel takes the
                // value of its left neighbour: 8-bit formats copy one byte, others two bytes per
                // pixel, so offset 100 copies bytes 198 and 199 into 200 and 201. Offsets of -1, 0
                // and 1 are skipped.
                if (HotPixelActivated && a_CameraParameters.BinningX == 1 && a_CameraParameters.BinningY == 1)
                {
                    // Full resolution so 1:1 correspondance of the hot pixel
                    for (int CI = 0; CI < HotPixelNumbers; CI++)
                    {
                        long offsetfinal = m_GetAoIOffsetFromAbsolute(HotPixels[CI][0], HotPixels[CI][1]);
                        if (offsetfinal != -1 && offsetfinal > 1)
                        {
                            if (a_CameraParameters.PixelFormat == "Mono8" || a_CameraParameters.PixelFormat == "BayerBG8" || a_CameraParameters.PixelFormat == "BayerGR8" || a_CameraParameters.PixelFormat == "BayerGB8" || a_CameraParameters.PixelFormat == "BayerRG8")
                            {
                                buffer.Array[offsetfinal] = buffer.Array[offsetfinal - 1];
                            }
                            else
                            {
                                buffer.Array[offsetfinal * 2] = buffer.Array[offsetfinal * 2 - 2];
                                buffer.Array[offsetfinal * 2 + 1] = buffer.Array[offsetfinal * 2 - 1];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Enqueing frame : Hot pixel correction " + this.GetLastErrorMessage());
            }
            // Add grabresult to the list of grabbed buffers.
            GrabResult result = new GrabResult();

            result.Handle = grabResult.hBuffer;
            try
            {
                // Mono8 goes into ImageCam without conversion; the colour flag passed is always
                // false in this branch.
                if ((int)grabResult.PixelType == (int)EPixelType.Mono8)
                {

                    result.ImageData = new ImageCam((int)grabResult.SizeX, (int)grabResult.SizeY,
                        buffer.Array, null, (grabResult.PixelType == EPixelType.Mono8) ? false : true, null, String.Format("{0:00}", ImageEndTime.Day),
                        String.Format("{0:00}", ImageEndTime.Month),
                        String.Format("{0:0000}", ImageEndTime.Year),
                        String.Format("{0:00}", ImageEndTime.Hour),
                        String.Format("{0:00}", ImageEndTime.Minute),
                        String.Format("{0:00}", ImageEndTime.Second),
                        String.Format("{0:0000}", ImageEndTime.Millisecond),
                        ImageEndTime.Ticks.ToString());
                    result.ImageData.Number = Number++;
                    ExceptionMessage = "Image 8 bits enqueued : " + result.ImageData.Number.ToString() + " Stamp : " + result.ImageData.Ticks.ToString();
                    ExceptionEvent();
                }
                else
                {
                    // The converter and its output dictionary are created on the first non-Mono8
                    // frame of a session and then reused; the colour flag comes from that frame's
                    // pixel type.
                    if (!m_hConverter.IsValid)
                    {
                        m_convertedBuffers = new Dictionary<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>>();
                        m_hConverter = Pylon.PixelFormatConverterCreate(m_hDevice, 1);
                        m_converterOutputFormatIsColor = !Pylon.IsMono(grabResult.PixelType) || Pylon.IsBayer(grabResult.PixelType);
                    }
                    PylonBuffer<byte> bufferConverted = null;
                    // Each stream buffer gets its own converted buffer, created by its first
                    // conversion and stored under the same handle, so an image still held by a
                    // consumer is not overwritten by conversions of other buffers.
                    bool foundConverted = m_convertedBuffers.TryGetValue(grabResult.hBuffer, out bufferConverted);
                    Pylon.PixelFormatConverterConvert<byte, byte>(m_hConverter, ref bufferConverted, buffer);
                    // The color converter is created lazily only when we grab the first image. The reason is that
                    // we need the actual buffers allocated by the stream grabber in order to be sure that we use the
                    // correct buffers for the conversion. The buffers might change if we dynamically have to change the
                    // payload size of the image.
                    if (!foundConverted)
                    {
                        // Add to list.
                        m_convertedBuffers.Add(grabResult.hBuffer, bufferConverted);
                    }

                    // Converted images also carry the raw stream buffer array alongside the
                    // converted data.
                    result.ImageData = new ImageCam((int)grabResult.SizeX, (int)grabResult.SizeY,
                        bufferConverted.Array, null, m_converterOutputFormatIsColor, buffer.Array, String.Format("{0:00}", ImageEndTime.Day),
                        String.Format("{0:00}", ImageEndTime.Month),
                        String.Format("{0:0000}", ImageEndTime.Year),
                        String.Format("{0:00}", ImageEndTime.Hour),
                        String.Format("{0:00}", ImageEndTime.Minute),
                        String.Format("{0:00}", ImageEndTime.Second),
                        String.Format("{0:0000}", ImageEndTime.Millisecond),
                        ImageEndTime.Ticks.ToString());
                    ExceptionMessage = "Image 12 bits enqueued : " + result.ImageData.Number.ToString() + " Stamp : " + result.ImageData.Ticks.ToString();
                    ExceptionEvent();
                }

            }
            catch (Exception ex)
            {
                ShowException(ex, "Enqueing frame : format conversion " + this.GetLastErrorMessage());
            }

            try
            {
                // The lock pairs with GetCurrentImage, GetRawBuffer and ReleaseImage on consumer
                // threads.
                lock (m_lockObject)
                {
                    m_grabbedBuffers.Add(result);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Enqueing frame : Finally add result in m_grabbedBuffers " + this.GetLastErrorMessage());
            }
        }

        // Restart Grab
        protected void PurgeGrab()
        {
            // Tears down and rebuilds acquisition, then runs the grab loop on the calling thread
            // until the run flag clears.
            CleanUpGrab();
            SetupGrab();
            Grab();
        }

        // Cleans up memory after grabbing is finished or grabbing was canceled.
        protected void CleanUpGrab()
        {
            // Cancel async grab then queue all buffers again for grabbing
            ExceptionMessage = "Cleaning up grab";
            ExceptionEvent();
            // Teardown follows the stream grabber life cycle: stop the camera, drop the converter,
            // cancel queued buffers, drain finished results, deregister and free buffers, then
            // FinishGrab. Deregistering needs every buffer back from the grabber, which the cancel
            // and drain steps provide. Each step has its own try so one failure does not leave the
            // rest undone.
            try
            {
                Pylon.DeviceExecuteCommandFeature(m_hDevice, "AcquisitionStop");
            }
            catch (Exception ex)
            {
                ShowException(ex, "CleanUpgrab : Acquisition Stop " + this.GetLastErrorMessage());
            }
            if (m_hConverter.IsValid)
            {
                try
                {
                    Pylon.PixelFormatConverterDestroy(m_hConverter);
                }
                catch (Exception ex)
                {
                    ShowException(ex, "CleanUpgrab : destroy converter " + this.GetLastErrorMessage());
                }
                try
                {
                    m_hConverter.SetInvalid();
                }
                catch (Exception ex)
                {
                    ShowException(ex, "CleanUpgrab : Converter invalidated " + this.GetLastErrorMessage());
                }
                // Free the image conversion buffers.
                try
                {
                    foreach (KeyValuePair<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>> pair in m_convertedBuffers)
                    {
                        // Release the buffer.
                        pair.Value.Dispose();
                    }
                    // Set to null so the next session builds a fresh dictionary with its new
                    // converter.
                    m_convertedBuffers = null;
                }
                catch (Exception ex)
                {
                    ShowException(ex, "CleanUpgrab : release converted buffers " + this.GetLastErrorMessage());
                }
            }
            // This will discard all buffers that are in the grabber's input queue.
            try
            {
                Pylon.StreamGrabberCancelGrab(m_hGrabber);
            }
            catch (Exception ex)
            {
                ShowException(ex, "CleanUpgrab : Send cancel grab to stream grabber " + this.GetLastErrorMessage());
            }
            // Retrieve all pending buffers from the stream grabber's output queue.
            try
            {
                bool bRet;

                // Results are retrieved and discarded until none are left; m_grabbedBuffers is not
                // touched here, SetupGrab clears it.
                do
                {
                    PylonGrabResult_t grabResult;
                    bRet = Pylon.StreamGrabberRetrieveResult(m_hGrabber, out grabResult);
                } while (bRet);
            }
            catch (Exception ex)
            {
                ShowException(ex, "CleanUpgrab : Scan et retrieve grabresults " + this.GetLastErrorMessage());
            }
            // Dequeue all buffers and remove them from the m_buffers list as well as from the PylonStreamGrabber internal input list
            try
            {
                foreach (KeyValuePair<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>> pair in m_buffers)
                {
                    Pylon.StreamGrabberDeregisterBuffer(m_hGrabber, pair.Key);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "CleanUpgrab : Deresgistering buffers from grabber " + this.GetLastErrorMessage());
            }
            // Free all allocated memory
            try
            {
                foreach (KeyValuePair<PYLON_STREAMBUFFER_HANDLE, PylonBuffer<byte>> pair in m_buffers)
                {
                    // Don't forget to free your buffers.
                    pair.Value.Dispose();
                }
                m_buffers.Clear();

            }
            catch (Exception ex)
            {
                ShowException(ex, "CleanUpgrab : Dispose buffers " + this.GetLastErrorMessage());
            }
            // All pending images where canceled so the stream grabber is back in its just-initialized state
            try
            {
                Pylon.StreamGrabberFinishGrab(m_hGrabber);
            }
            catch (Exception ex)
            {
                ShowException(ex, "CleanUpgrab : Finish grab " + this.GetLastErrorMessage());
            }

        }
  #endregion functions called from the Basler specific part

        /// <summary>
        /// One held frame: the image handed to consumers and the stream buffer handle ReleaseImage
        /// needs to requeue it.
        /// </summary>
        protected class GrabResult
        {
            public ImageCam ImageData;
            public PYLON_STREAMBUFFER_HANDLE Handle;
            public byte[] RawBuffer;
        }

        /// <summary>
        /// Parameterless delegate types nested in this class; the events above use the GenCamera
        /// types of the same names, so handlers take no arguments either way.
        /// </summary>
        public delegate void DeviceClosedEventHandler();
        public delegate void DeviceClosingEventHandler();
        public delegate void DeviceOpenedEventHandler();
        public delegate void DeviceRemovedEventHandler();
        public delegate void ExceptionEventHandler();
        public delegate void GrabErrorEventHandler();
        public delegate void GrabTimeOutEventHandler();
        public delegate void GrabbingStartedEventHandler();
        public delegate void GrabbingStoppedEventHandler();
        public delegate void ImageReadyEventHandler();
        public delegate void LogEventHandler();
        public delegate void LostFrameEventHandler();
        public delegate void MainWindowSaturationEventHandler();
        public delegate void NewDeviceConnectedEventHandler();
    }
}
