/*
 * Holds the main window's shared state and the helpers its other parts call. The constructor
 * creates the wait events and the four sequence lines, reads SyreMex.ini, opens the camera class
 * named there, loads the filter names and then starts the background histogram and display loops.
 * Frames reach the display, histogram, dark and focus code through 8-bit buffers built from 12 or
 * 16 bit raw data. The histogram fills MinHisto, MaxHisto and Histomediane, which the histogram
 * bitmap and the focal length calculation then read. Sequencer lines are read from and written to
 * controls found by name. Status text travels through Sequence_Status_UpdateMessage and
 * UpdateStatusEvent onto the UI thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IniParser;
using IniParser.Model;

namespace SyreMex
{
    /// <summary>
    /// The main window's fields, constructor, settings reading, camera opening and the helper
    /// methods the other MainWindow files call.
    /// </summary>
    public partial class MainWindow : Form
    {
        #region fields
        /// <summary>
        /// Set by the sequencer to the filter of the line being recorded. It is the wheel's
        /// reported position name when a wheel is connected, otherwise the FilterList entry at the
        /// line's index, or empty when that index is out of range.
        /// </summary>
        private string ActiveFilterName;
        private string ActiveObjectName;
        private bool ADCMode;
        private bool ADV_InProgress;
        private ADVWriter ADVwriter;
        private bool AlignementAoIActivated;
        private bool AlignementTargetAoIInProgress;
        private AlignmentWindow AlignementWindow;
        private Bitmap AlignmentBMPForColorExtraction;
        /// <summary>
        /// Side, in pixels, of the alignment image; 128 unless changed.
        /// </summary>
        private int AlignmentImageSize = 128;
        private bool AlignmentModeActive;
        private double Altitude;
        private AoI_Window.Parameters AoIParams;
        private int AOISelectionOffsetX;
        private int AOISelectionOffsetY;
        private double ApparentDiameter;
        private AscomFilterWheel Ascom_Filterwheel = new AscomFilterWheel();
        private bool Ascom_Foc_Connected;
        private AscomFocuser Ascom_Focuser = new AscomFocuser();
        /// <summary>
        /// Gates every wheel move in the sequencer: while it is false, lines still record but the
        /// wheel is not turned.
        /// </summary>
        private bool Ascom_FW_Connected;
        private AscomMount Ascom_Mount = new AscomMount();
        private bool Ascom_Mount_Connected;
        private bool ASCOMMinimumGuiding;
        private byte[] AutocenterBuf;
        private int AutoCenterCount;
        private bool AutocenterInProgress;
        private AutoResetEvent AutoEvent;
        private bool Autofocus_InProgress;
        private ImageCam AutofocusCurrentImage;
        private int AutofocusCurrentStep;
        private AutoResetEvent AutofocusEvent;
        private ImageCam AutofocusImageFinalStack;
        private double[] AutofocusImageStack;
        private double[,] AutofocusScores;
        /// <summary>
        /// Autofocus defaults: 11 focuser positions, 100 steps apart, with 3 frames stacked at
        /// each. The AutofocusConfiguration keys Steps, StepSize and StackSize replace them.
        /// </summary>
        private int AutofocusStackSize = 3;
        private int AutofocusSteps = 11;
        private int AutofocusStepSize = 100;
        private Thread AutofocusThread;
        private bool AutomodeActive;
        private bool AutomodeEngaged;
        private bool AVI_File_Opened;
        private double Azimuth;
        private int BacklashComp;
        private double Bandwidth;
        private bool bHaveMouse;
        private Bitmap BitmapFormat32bppPArgb;
        private Bitmap BitmapRGB32;
        private Brush Brush3;
        private Brush BrushFocus = new SolidBrush(Color.Yellow);
        private Brush BrushFocus2 = new SolidBrush(Color.Yellow);
        private bool CalculateFLInProgress;
        private string Camera_Model = "";
        private string Camera_Supplier;
        private bool CameraConnected;
        private GenCamera Cameras;
        /// <summary>
        /// Index passed to every Cameras setter and getter here, and the camera m_OpenFirstCamera
        /// opens; 0 unless it was set before.
        /// </summary>
        private int CameraSelectedIndex;
        private CoG_GuidingWindow CoG_GuidingWin;
        private Bitmap colorBMP;
        private int ColorDisplayGain;
        private int Columnscanline;
        private bool ConstructorInProgress;
        private Copy_To_Sequencer_Window Copy_To_Sequence_wnd;
        private Bitmap CurrentBMP;
        /// <summary>
        /// Set once a dark has been averaged (m_Darkframe). The sequencer clears it when a line
        /// changes the binning, because the stored dark no longer has the frame's size.
        /// </summary>
        private bool Darkexists;
        /// <summary>
        /// Holds per-pixel sums while darks are collected, then their mean. Its length is one int
        /// per pixel for Mono8 and twice that otherwise (m_CreateDarkFrameBuffer).
        /// </summary>
        private int[] darkframe;
        private int Darkcount;
        private bool Darkinprogress;
        private int DarkLimitMode;
        private int DarkLimitNumber;
        // Frames averaged into one dark.
        private int Darkmaxcount = 10;
        private bool Debayer;
        private int DequeuedFrame;
        private int Diameter;
        private float DigitalSampling;
        /// <summary>
        /// Folder for saved files: the ini Directory key, or else a sequences folder under the
        /// working directory.
        /// </summary>
        private string directory = "";
        private bool DirectX;
        private bool DisplayBool;
        private AutoResetEvent DisplayEvent;
        private DisplayProcessor.DisplayProcessing displayprocessor = new DisplayProcessor.DisplayProcessing();
        private bool displayprocessorActive;
        /// <summary>
        /// Read in milliseconds from the ini, then kept in ticks from m_ReadIni on. A missing or
        /// zero value becomes 25 ms, which is 250,000 ticks.
        /// </summary>
        private long DisplayRefreshDelayInms;
        private long DisplayRefreshLastRefresh;
        private string DistanceUnit;
        private Ephemeris ephemeris;
        private string Ephemeris_Actual_Barlow_Name;
        private float Ephemeris_Actual_Barlow_Value;
        private float[] Ephemeris_Barlow_Values;
        private string[] Ephemeris_Object_Names;
        /// <summary>
        /// Filled by m_CheckAndStoreSequence when it returns true; the sequencer start shows it in
        /// a message box.
        /// </summary>
        private string errormsg;
        private Graphics EvenGraphic;
        private Graphics EvenGraphicFS;
        private StarAnalysis EventAnalysis;
        private TextWriter ExceptionLog;
        private float FD;
        private AviWriter FichierAvi;
        private TIFF_Writer FichierTiff;
        private string FileFormat = "";
        private string FilePrefix = "";
        private FileListSemiColimnSeparator_Parser FileSemicolumn_Parser;
        /// <summary>
        /// Filter names from FilterList.txt. A name's index is the sequence line's Filter_Number,
        /// and the sequencer casts that index to the wheel position it moves to.
        /// </summary>
        private string[] FilterList;
        private int[] FilterlistOffsets;
        private string FilterwheelName;
        private Bitmap FireballBMP;
        private Bitmap FireballBMPFS;
        private byte[] FireBallImage;
        private byte[] FireBallMap;
        private byte[] FireBallPreviousImage;
        private bool FireBallSaveInProgress;
        private bool FireBallToggleToRealImage;
        private bool FireBallTriggerOutActive;
        private FireballWindow FireballWindow;
        private bool FlagNextImageReady;
        private int FlatLimitMode;
        private int FlatLimitNumber;
        private int FocalizationDistance;
        private int FocalLength;
        private Bitmap FocusBMP;
        private Bitmap FocusBMP1;
        private Bitmap FocusBMPZoom;
        private Bitmap FocusBMPZoom1;
        private Graphics FocusGraph;
        private Graphics FocusGraphZoom;
        private int FocuserCurrentPos;
        private double FocuserCurrentTemp;
        private string FocuserName;
        private Thread FocuserTickThread;
        private bool FocusInProgress;
        private int focusmaximage;
        private int FocusMaximageindex;  //index used to calculate mean max.
        private bool FocusMode;  //double mode
        private Font font1 = new Font(FontFamily.GenericSansSerif, 20f);
        private double fps;
        private FPS_Repartition FPS_Window;
        private int fpsaverage = 10;
        private int fpscount;
        private double fpssum;
        private int FrameCount;
        private long FreeRun_ElapsedTime;
        private bool FreerunEndedAuto;
        private bool FreerunInProgress;
        private FullScreenWindow FS;
        private bool FullScreenInProgress;
        private int GCCollectAfterNDequeuedFrames = 100;
        private bool GetFocuserStats;
        private gnk GNK;
        private bool GNK_InProgress;
        private byte GNKacquisitionSource;
        private Bitmap GravityBMP;
        private Bitmap GravityBMPZoom;
        private bool GravityInProgress;
        private int GravityInvert;
        private bool GravityNewImage;
        private bool GravityReferenceAcquired;
        private int GravityReferenceX;
        private int GravityReferenceY;
        private int GravitySeuil;
        private int GravityX;
        private int GravityY;
        private Bitmap GuidingBMP;
        private bool GuidingCalculationInProgress;
        private AutoResetEvent GuidingEvent;
        private AutoResetEvent GuidingEvent2;
        private bool GuidingInProgress;
        private long GuidingPhaseCorrLastReferenceImage;
        private Thread GuidingThread;
        private Thread GuidingThread2;
        private Bitmap HistoBMP;
        /// <summary>
        /// Sized 3 by 256, but m_FillHistogram fills only row 0; rows 1 and 2 stay zero.
        /// </summary>
        private int[,] Histogram;   // Histogram
        private AutoResetEvent HistogramEvent;
        private int HistogramHeight = 100;
        private bool HistogramInProgress;
        private bool HistogramLogMode;
        private int HistogramWidth = 256;
        private int Histomediane;
        private Pen Histopen1;
        private Pen Histopen2;
        private Pen Histopen3;
        /// <summary>
        /// 500 ms expressed in ticks, i.e. 5,000,000.
        /// </summary>
        private long HistoRefreshDelayInms = 500 * TimeSpan.TicksPerMillisecond;
        private long HistoRefreshLastRefresh;
        private int HistoValeurMax;
        private bool HotPixelMapInProgress;
        private ImageCam image;
        private bool Image_Ready;
        /// <summary>
        /// ConcurrentQueue lets one thread enqueue frames while another dequeues them without
        /// taking a lock.
        /// </summary>
        private ConcurrentQueue<ImageCam> ImageCollection = new ConcurrentQueue<ImageCam>();
        private ImageProcessor.ImageProcessing imageprocessor = new ImageProcessor.ImageProcessing();
        private bool imageprocessorActive;
        private int ImageSaved;
        private Thread ImageSaveThread;
        private Image_Stacking ImageStacking;
        private bool ImageStackingEnabled;
        private bool ImageStackingProcessWithImageReady;
        private bool IsGrabActive;
        private bool IsUTC;
        private FocuserJog Jog;
        private long Lapse_Last_Acquisition_Time;
        private int LapseNoAcquisition;
        private int LastChangedIndex;
        private int LastDuration;
        private int LastFilter;
        private long LastGuidingTick;
        private int LastGuidingXCoordinate;
        private int LastGuidingYCoordinate;
        private double Latitude;
        private bool Licensed;
        private bool Limit;
        private int LimitFRNumber;
        private int LimitMode;
        private int LimitNumber;
        private int LinescanLine;
        private double Longitude;
        private bool LUTEnabled;
        /// <summary>
        /// Display limits on the 8-bit scale; m_InitLUTLimits pulls them back into 0..255.
        /// </summary>
        private int LUTHigh = 255;
        private int LUTLow = 0;
        private int LUTMax = 255;
        private Bitmap m_bitmap;
        private Bitmap m_bitmapZoom;
        private Bitmap m_bitmapFocus;
        private DateTime M1;
        private DateTime M2;
        /// <summary>
        /// Reticle centre in image pixels; a 0 on an axis makes m_UpdateReticle use the image
        /// centre on that axis.
        /// </summary>
        private int MarkX;
        private int MarkY;
        private int MaxHisto;
        private int MaxOutputFIFO = 20;
        private int MinHisto;
        private string MountName;
        private bool MountReverseDec;
        private bool MountReverseRA;
        private bool NeedFirstCoGforGuiding;
        private bool Needguiding;
        private double NextSequenceStartTime;
        private DateTime Now;
        private double ObjectDiameterOnSensor;
        private double ObjectDistance;
        private string Observer;
        private byte[] oldbuffer;  //image buffer;
        private float OpticalResolution;
        private Optics[] opticslist;
        // Pixel step of the histogram and focus scans (4 and 2 above Perf_Threshold).
        private int pad;
        private byte[] OverlayBuffer;
        private int Palette;
        private FileIniDataParser parser;
        private Pen pen2;
        private Pen pen3;
        // Bandwidth (bytes/s) above which the histogram and focus scans sample fewer pixels.
        private int Perf_Threshold;
        private bool PhaseCorrelation;
        private PhaseCorrGuiding_Window PhaseCorrGuidingWin;
        private int PhaseCorrX;
        private int PhaseCorrY;
        private Bitmap PhotometryBMP;
        private bool PhotometryInProgress;
        private float PixelSize;
        private PlanetsDataCalculation PlanetData;
        private bool PreviewInProgress;
        private float PSFSize;
        private Point ptLast;
        private Point ptOriginal;
        private double RAM;
        private Bitmap ReferenceBMP;
        private double ResolutionOnObject;
        private bool RunInProgress;
        private bool SaveCameraConf;
        private int SavedLostFrames;
        private AutoResetEvent SaveEvent;
        private bool SavingInProgress;
        private StreamWriter SeeingMonitorWriter;
        /// <summary>
        /// Four lines, filled from the sequencer tab by m_CheckAndStoreSequence and run by the
        /// sequencer thread. Exp is held in µs and Clock in seconds.
        /// </summary>
        private SequenceLine[] Sequence;
        /// <summary>
        /// The sequencer waits these two values times 1000 ms: DelayBetweenSequence between
        /// repetitions and Pause_between_Filters after each line. A box that does not parse stores
        /// 0.
        /// </summary>
        private long Sequence_DelayBetweenSequence;
        private long Sequence_Pause_between_Filters;
        /// <summary>
        /// A stored 0 or negative count still runs once, because the sequencer takes Math.Max(1,
        /// Sequence_Repetition).
        /// </summary>
        private int Sequence_Repetition;
        /// <summary>
        /// Single shared slot for status text: set it, then raise UpdateStatusEvent, which copies
        /// it before the UI thread appends it.
        /// </summary>
        private string Sequence_Status_UpdateMessage = "";
        private double SequenceEnd;
        /// <summary>
        /// Polled by the sequencer loops and by m_SequenceWait every 50 ms. Clearing it cuts short
        /// a running line's wait and ends the repetitions.
        /// </summary>
        private bool SequenceInProgress;
        /// <summary>
        /// Current repetition, counted from 1 by the sequencer loop.
        /// </summary>
        private int SequenceNumber;
        private double SequenceStartTime;
        private Thread SequenceThread;
        private SER ser;
        private bool SER_InProgress;
        private int[] SERFrameTimRepartition = new int[10000];
        private string SerialNumber;
        private int[] SERPacketLostRepartition = new int[10000];
        private bool ShowPhaseCorrWindow;
        private bool SkipAlignment;
        private string SpecialFunction1;
        private int SSM_HDD;
        private double SSM_Threshold;
        private bool SSMConnected;
        private List<double> SSMSeeingListDuringAcquisition = new List<double>();
        private List<long> SSMSeeingTimeListDuringAcquisition = new List<long>();
        private MonitorWindow SSMWindow;
        private int StabilizationThreshold;
        private int StartGuidingXCoordinate;
        private int StartGuidingYCoordinate;
        private long StartTime;
        private DateTime StartTimeDT;
        private double StdDev;
        private bool StreamPreviewStatus;
        private double T0;
        private long T0Save;
        private TAOIStruct TAOIData;
        private int TargetPosition;
        private string Telescope_Name;
        private string Tiff_Directory;
        private bool Tiff_Directory_Exists;
        private long TimeBetweenGuiding;
        private long TimeBetweenPhaseCorrGuiding;
        private long Timed_Duration;
        private int Timed_Pause;
        private int Timed_Repeat;
        private int Timed_Start_Hours;
        private int Timed_Start_Minutes;
        private int Timed_Start_Seconds;
        private bool TimedInProgress;
        private Thread TimedThread;
        /// <summary>
        /// Set only when the ini Trace key is exactly On. Each trace call shown here checks it
        /// first.
        /// </summary>
        private bool TraceOn;
        private bool TriggerInProgress;
        private bool UseOutputFIFO;
        private bool ViewThresholdChecked;
        private string UserField;
        private bool Win32Save;
        /// <summary>
        /// Display scale. At 1 the frame is shown pixel for pixel; any other value makes the GDI
        /// path draw through m_bitmapZoom (m_Display).
        /// </summary>
        private float Zoom = 1f;
        private TextWriter TraceFile;
        private Thread DisplayThread;
        private Thread HistogramThread;

        /// <summary>
        /// Raised after Sequence_Status_UpdateMessage is set; the constructor subscribes
        /// m_UpdateSequenceStatus, which adds the message to the status box.
        /// </summary>
        public event SequenceUpdateStatusEventHandler UpdateStatusEvent;
        #endregion

        #region constructor
        /// <summary>
        /// Order matters here. The wait events must exist before the threads that wait on them
        /// start. The ini must be read before the camera opens, because Camera_Supplier chooses the
        /// camera class. The filter list must be loaded before the filter combo boxes are filled.
        /// The two loops start last.
        /// </summary>
        public MainWindow()
        {
            ConstructorInProgress = true;
            InitializeComponent();

            // One parser object serves both reading the ini (m_ReadIni) and rewriting it
            // (m_WriteASCOMNamesInINIFile).
            parser = new FileIniDataParser();
            // Each AutoResetEvent starts unset, releases one waiter per Set and then resets
            // itself. The display loop waits on DisplayEvent for up to 500 ms.
            AutoEvent = new AutoResetEvent(false);
            DisplayEvent = new AutoResetEvent(false);
            HistogramEvent = new AutoResetEvent(false);
            GuidingEvent = new AutoResetEvent(false);
            GuidingEvent2 = new AutoResetEvent(false);
            SaveEvent = new AutoResetEvent(false);
            // Four sequence lines, as on the sequencer tab (Exp_textBox1 to Exp_textBox4).
            Sequence = new SequenceLine[4];
            FichierTiff = new TIFF_Writer();
            PlanetData = new PlanetsDataCalculation();

            // Histogram: red, green and blue bars, min/max markers in pen2 and the median in pen3.
            Histopen1 = new Pen(Color.Red);
            Histopen2 = new Pen(Color.Green);
            Histopen3 = new Pen(Color.Blue);
            pen2 = new Pen(Color.Black);
            pen3 = new Pen(Color.Orange);
            Brush3 = new SolidBrush(Color.White);
            // Two columns wider than the 256 bins, and as tall as the 100 rows the bars are drawn
            // over.
            HistoBMP = new Bitmap(HistogramWidth + 2, HistogramHeight);

            // Subscribed before anything can raise it: callers invoke UpdateStatusEvent() without
            // a null check, so raising it with no handler attached would throw.
            UpdateStatusEvent += m_UpdateSequenceStatus;
            Microseconds_InputBox.KeyPress += Microseconds_InputBox_KeyPress;
            Milliseconds_InputBox.KeyPress += Milliseconds_InputBox_KeyPress;
            Gain_TextBox.KeyPress += Gain_TextBox_KeyPress;

            // Must run before m_OpenFirstCamera, which picks the camera class from the
            // Camera_Supplier read here.
            m_ReadIni();
            DirectoryName_label.Text = directory;

            m_OpenFirstCamera();
            // Fills the main and four sequencer filter combo boxes, so the designer controls must
            // already exist.
            m_GetFilterlistFromFile();
            m_InitPerFrameTools();

            // The ephemeris tab: optics and Barlow lists, objects, figures for now at the ini's place.
            m_InitOpticsList();
            m_EphemerisInit();

            // Both flags must be true before the threads start, since each loop runs only while
            // its flag holds; MainWindow_FormClosed clears them.
            HistogramInProgress = true;
            PreviewInProgress = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainWindow_FormClosed);
            // IsBackground lets the process exit without waiting for these loops to return.
            HistogramThread = new Thread(m_HistogramThread);
            HistogramThread.Name = "Histogram Thread";
            HistogramThread.IsBackground = true;
            HistogramThread.Start();

            DisplayThread = new Thread(m_DisplayThread);
            DisplayThread.Name = "Display Thread";
            DisplayThread.IsBackground = true;
            DisplayThread.Start();

            ConstructorInProgress = false;
        }

        /// <summary>Closing the window ends the histogram, display and focus loops.</summary>
        private void MainWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The loops notice these flags on their next pass. The display loop's 500 ms wait
            // bounds how long it can keep running after the window closes.
            HistogramInProgress = false;
            PreviewInProgress = false;
            FocusInProgress = false;
        }
        #endregion

        #region ini file
        /// <summary>
        /// Reads SyreMex.ini from the working folder. The general and camera keys are parsed inside
        /// empty catches, so a missing or malformed key keeps the field's current value; a
        /// malformed value in the other sections is reported. If the file is absent, only the
        /// defaults and camera settings below are applied.
        /// </summary>
        private void m_ReadIni()
        {
            // Relative name, so the file is looked up in the current working directory, not in the
            // executable's folder.
            if (File.Exists("SyreMex.ini"))
            {

                IniData data = parser.LoadFile("SyreMex.ini");

                // Read outside any try; when it is null, the check after this block sets it to
                // Basler.
                Camera_Supplier = data["GeneralConfiguration"]["Camera_Supplier"];

                try
                {
                    directory = data["GeneralConfiguration"]["Directory"];
                }
                catch { }



                try
                {
                    // Missing or unparsable values leave the field at 0, and the next line turns 0
                    // into 40,000,000.
                    Perf_Threshold = Int32.Parse(data["GeneralConfiguration"]["Perf_Threshold"]);
                }
                catch { }

                if (Perf_Threshold == 0) Perf_Threshold = 40000000;

                try
                {
                    LapseNoAcquisition = Int32.Parse(data["GeneralConfiguration"]["LapseDelay"]);
                }
                catch { }



                // The fallback "sequences" folder is built from the current working directory, not
                // the executable's folder. It is made if missing, as the files written there
                // (autofocus runs...) expect it.
                if (directory == "")
                {
                    directory = Directory.GetCurrentDirectory() + @"\sequences";
                    Directory.CreateDirectory(directory);
                }

                // The comparison is exact and case-sensitive. Any other text leaves TraceOn as it
                // was, which is false on a first read.
                if (data["GeneralConfiguration"]["Trace"] == "On")
                    TraceOn = true;

                // "On" queues the frames in memory (m_InitFIFO) for the save thread to drain.
                if (data["GeneralConfiguration"]["OutputFIFO"] == "On")
                    UseOutputFIFO = true;

                // Unlike Trace and OutputFIFO, DirectX is set both ways, so anything but On turns
                // it off.
                if (data["GeneralConfiguration"]["DirectX"] == "On")
                    DirectX = true;
                else
                    DirectX = false;


                if (data["CameraConfiguration"]["HotPixelCorrection"] == "On")
                    HotPixelCorrection = true;
                else
                    HotPixelCorrection = false;


                // If the value does not parse, the stack size does not change.
                try
                {
                    ImageStackingCount = Int32.Parse(data["CameraConfiguration"]["StackSize"]);
                }
                catch { }

                try
                {
                    DisplayRefreshDelayInms = Int64.Parse(data["GeneralConfiguration"]["DisplayRefresh"]);
                }
                catch { }

                // Example: DisplayRefresh=40 gives 40 ms, which the next line turns into 400,000
                // ticks; a missing or 0 value gives 25 ms.
                if (DisplayRefreshDelayInms == 0)
                    DisplayRefreshDelayInms = 25;

                DisplayRefreshDelayInms = DisplayRefreshDelayInms * TimeSpan.TicksPerMillisecond;


                // A value of "0" keeps the current focal length. The same rule applies to
                // Distance and PixelSize below.
                if (data["OpticConfiguration"]["Focal"] != "0")
                    FocalLength = Int32.Parse(data["OpticConfiguration"]["Focal"]);

                if (data["OpticConfiguration"]["Distance"] != "0")
                    FocalizationDistance = Int32.Parse(data["OpticConfiguration"]["Distance"]);

                if (data["OpticConfiguration"]["PixelSize"] != "0")
                {
                    try
                    {
                        // Parsed with the current culture. Under a French culture "5.6" fails and
                        // "5,6" is expected; a failure only shows the message and keeps the old
                        // value.
                        PixelSize = float.Parse(data["OpticConfiguration"]["PixelSize"]);
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value for Pixel Size, separator issue ?");
                    }
                }


                // "FireBall" turns on the meteor mode: map window, full screen saving of the
                // detections.
                SpecialFunction1 = data["GeneralConfiguration"]["SpecialFunction1"];

                // Levels above the background for autocenter and FireBall.
                if (data["GeneralConfiguration"]["StabilizationThreshold"] != null)
                {
                    try
                    {
                        // The value is only parsed when the key is present. A bad value shows a
                        // message and keeps the old threshold.
                        StabilizationThreshold = Int32.Parse(data["GeneralConfiguration"]["StabilizationThreshold"]);
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value for StabilizationThreshold");
                    }
                }

                // "On": the camera time stamps are UTC, as both camera classes stamp them, and
                // are written so in the SER header and the acquisition log.
                if (data["GeneralConfiguration"]["IsUTC"] == "On")
                    IsUTC = true;
                else
                    IsUTC = false;

                // The other sections are optional: a missing key keeps the field's current
                // value, a malformed one is reported. Decimals take a point, whatever the culture.

                // Autofocus sweep: number of focuser positions, focuser steps between them and
                // frames stacked at each one.
                if (m_IniValue(data, "AutofocusConfiguration", "Steps") != null)
                {
                    try
                    {
                        // The three keys are parsed in order. If StepSize fails, Steps already
                        // holds its new value while StepSize and StackSize keep their old ones.
                        AutofocusSteps = Int32.Parse(data["AutofocusConfiguration"]["Steps"]);
                        AutofocusStepSize = Int32.Parse(data["AutofocusConfiguration"]["StepSize"]);
                        AutofocusStackSize = Int32.Parse(data["AutofocusConfiguration"]["StackSize"]);
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value for autofocus Steps, StepSize or StackSize");
                    }
                }

                // "On" polls the connected focuser's position and temperature into the labels.
                if (m_IniValue(data, "ASCOMConfiguration", "FocuserStats") == "On")
                    GetFocuserStats = true;
                else
                    GetFocuserStats = false;

                // Observer's place for the ephemeris (degrees, north and east positive).
                if (m_IniValue(data, "SiteConfiguration", "Latitude") != null)
                {
                    try
                    {
                        // Invariant culture, so "45.5" parses the same under any UI language. If
                        // Longitude fails, Latitude is already updated.
                        Latitude = double.Parse(data["SiteConfiguration"]["Latitude"], CultureInfo.InvariantCulture);
                        Longitude = double.Parse(data["SiteConfiguration"]["Longitude"], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value for Latitude or Longitude");
                    }
                }

                // Seeing monitor: seeing in arcseconds at or below which auto mode starts a run,
                // and the free gigabytes the disk must keep.
                if (m_IniValue(data, "SSMConfiguration", "Threshold") != null)
                {
                    try
                    {
                        // Parsed with the invariant culture, so a decimal point is required
                        // whatever the UI language.
                        SSM_Threshold = double.Parse(data["SSMConfiguration"]["Threshold"], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value for SSM Threshold");
                    }
                }

                if (m_IniValue(data, "SSMConfiguration", "HDD") != null)
                {
                    try
                    {
                        // Whole gigabytes as an integer; a decimal value fails to parse and is
                        // reported.
                        SSM_HDD = Int32.Parse(data["SSMConfiguration"]["HDD"]);
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value for SSM HDD");
                    }
                }

                // Guiding: phase correlation in place of the centre of gravity, its window, the
                // delays (ms) between two corrections and between two phase correlation
                // references, no pulse under 200 ms, and the mount's axes reversed.
                if (m_IniValue(data, "GuidingConfiguration", "PhaseCorrelation") == "On")
                    PhaseCorrelation = true;
                else
                    PhaseCorrelation = false;

                if (m_IniValue(data, "GuidingConfiguration", "ShowPhaseCorrWindow") == "On")
                    ShowPhaseCorrWindow = true;
                else
                    ShowPhaseCorrWindow = false;

                if (m_IniValue(data, "GuidingConfiguration", "TimeBetweenGuiding") != null)
                {
                    try
                    {
                        // Milliseconds in the ini become ticks here: 1000 becomes 10,000,000.
                        TimeBetweenGuiding = Int64.Parse(data["GuidingConfiguration"]["TimeBetweenGuiding"]) * TimeSpan.TicksPerMillisecond;
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value for TimeBetweenGuiding");
                    }
                }

                if (m_IniValue(data, "GuidingConfiguration", "TimeBetweenPhaseCorrGuiding") != null)
                {
                    try
                    {
                        // Same conversion: milliseconds times TicksPerMillisecond.
                        TimeBetweenPhaseCorrGuiding = Int64.Parse(data["GuidingConfiguration"]["TimeBetweenPhaseCorrGuiding"]) * TimeSpan.TicksPerMillisecond;
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value for TimeBetweenPhaseCorrGuiding");
                    }
                }

                if (m_IniValue(data, "GuidingConfiguration", "ASCOMMinimumGuiding") == "On")
                    ASCOMMinimumGuiding = true;
                else
                    ASCOMMinimumGuiding = false;

                if (m_IniValue(data, "GuidingConfiguration", "MountReverseRA") == "On")
                    MountReverseRA = true;
                else
                    MountReverseRA = false;

                if (m_IniValue(data, "GuidingConfiguration", "MountReverseDec") == "On")
                    MountReverseDec = true;
                else
                    MountReverseDec = false;

            }

            //verifier si Camera_Supplier existe sinon patin
            if (Camera_Supplier == null)
                Camera_Supplier = "Basler";



            // Each time the ini is read with tracing on, the method closes any open trace file,
            // deletes an old Trace.txt if present, and opens a new trace file named from the
            // current time.
            if (TraceOn)
            {

                try
                {
                    // An open trace file is flushed and closed first, so the new writer does not
                    // leave the old one unflushed.
                    if (TraceFile != null)
                    {
                        TraceFile.Flush();
                        TraceFile.Close();
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, Cameras.GetLastErrorMessage() + " Trace flush");
                }


                // Trace.txt is a fixed name in the working folder; if it cannot be deleted, the
                // error is ignored.
                if (File.Exists("Trace.txt"))
                {
                    try
                    {
                        System.IO.File.Delete("Trace.txt");
                    }
                    catch { }

                }



                try
                {
                    // The date and time parts are not zero-padded, so 9:05:07 is written as 9-5-7
                    // in the name.
                    string filename = "Trace " + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + " - " + DateTime.Now.Hour.ToString() + "-" + DateTime.Now.Minute.ToString() + "-" + DateTime.Now.Second.ToString() + ".txt";
                    // new StreamWriter creates the file in the working folder, or overwrites one
                    // of the same name. A failure only shows a message and leaves TraceFile as it
                    // was.
                    TraceFile = new StreamWriter(filename);
                }
                catch
                {
                    MessageBox.Show("Cannot create trace file, is it opened by another application ?", "Trace file creation");
                }



            }

            // Hot pixel settings go to the selected camera only when a camera object exists.
            if (Cameras != null)
            {
                // The 0 third argument is passed to the correction call as given.
                Cameras.m_SetHotPixelCorrection(CameraSelectedIndex, HotPixelCorrection, 0);

            }

        }
        #endregion

        #region camera
        /// <summary>
        /// Creates the camera class of Camera_Supplier (Basler: Camera, PGR: CameraPGR), subscribes
        /// its events, initialises it and opens the first camera. Any other supplier opens none, as
        /// when no camera is found. The device opened event then reads the parameters and sizes
        /// the display.
        /// </summary>
        private void m_OpenFirstCamera()
        {
            // Exact, case-sensitive match on the ini text. A missing supplier was already turned
            // into Basler by m_ReadIni.
            if (Camera_Supplier == "Basler")
                Cameras = new Camera();
            else if (Camera_Supplier == "PGR")
                Cameras = new CameraPGR();
            else
            {
                // With an unknown supplier no camera class is made, CameraConnected stays false,
                // and none of the controls below are enabled.
                CameraConnected = false;
                if (TraceOn) m_WriteTracefile("No camera class for supplier " + Camera_Supplier);
                return;
            }

            // The handlers are attached before m_Open, so events raised while the device opens
            // already reach the window.
            Cameras.GrabTimeOutEvent += OnGrabTimeOutEventCallback;
            Cameras.DeviceOpenedEvent += OnDeviceOpenedEventCallback;
            Cameras.DeviceClosedEvent += OnDeviceClosedEventCallback;
            Cameras.GrabbingStartedEvent += OnGrabbingStartedEventCallback;
            Cameras.ImageReadyEvent += OnImageReadyEventCallback;
            Cameras.GrabErrorEvent += OnGrabErrorEventCallback;
            Cameras.DeviceRemovedEvent += OnDeviceRemovedEventCallback;
            Cameras.NewDeviceConnectedEvent += OnNewDeviceConnected;
            Cameras.LostFrameEvent += OnLostFrameEventCallback;
            Cameras.ExceptionEvent += OnExceptionEventCallback;

            try
            {
                // The camera control is initialised before the device is opened; m_Open takes the
                // index as an unsigned value.
                Cameras.m_InitializeCameraControl();
                Cameras.m_Open((uint)CameraSelectedIndex);
                CameraConnected = true;
                Camera_Model = Camera_Supplier;
                deviceListView.Items.Clear();
                deviceListView.Items.Add(Camera_Model + " " + CameraSelectedIndex.ToString());
                // Reads the parameters of the camera just opened and sets the exposure, gain,
                // black and gamma controls to its ranges.
                m_InitAcquisitionControls();
                m_enable_Acquisition_Controls();
                TriggerModes_GroupBox.Enabled = true;
                groupBox12.Enabled = true;
                // The start buttons follow Licensed, while the other groups are enabled whenever
                // the open succeeds.
                FreerunStart_Button.Enabled = Licensed;
                Sequence_Start_Button.Enabled = Licensed;
                b_GetCameras.Enabled = true;
                if (TraceOn) m_WriteTracefile("Camera opened : " + Camera_Supplier);
            }
            catch (Exception OpenException)
            {
                // A failed open leaves CameraConnected false, with Cameras created and its events
                // still subscribed.
                CameraConnected = false;
                ShowException(OpenException, "Open first camera " + Cameras.GetLastErrorMessage());
            }
        }

        private void OnExceptionEventCallback()
        {
            if (TraceOn) m_WriteTracefile("Camera class : " + Cameras.ExceptionMessage);
        }

        private void OnLostFrameEventCallback()
        {
            if (TraceOn) m_WriteTracefile("Lost frame event from camera class");
        }

        /// <summary>
        /// Enter in the exposure boxes sets the exposure (µs or ms) on the camera; the exposure
        /// controls are then re-read from the camera parameters.
        /// </summary>
        private void Microseconds_InputBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Enter acts. Setting Handled stops the key from being processed further by the
            // text box.
            if (e.KeyChar == (char)Keys.Return)
            {
                e.Handled = true;
                try
                {
                    // Parsed with the current culture. A bad value, or a camera that refuses it,
                    // goes to ShowException, and the controls are not refreshed.
                    Cameras.m_SetExposure(CameraSelectedIndex, float.Parse(Microseconds_InputBox.Text));
                    m_InitExposureControls();
                }
                catch (Exception ex) { ShowException(ex, "Exposure entry " + Cameras.GetLastErrorMessage()); }
            }
        }

        private void Milliseconds_InputBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                e.Handled = true;
                try
                {
                    // The box takes milliseconds and the camera takes µs: typing 2.5 sends 2500.
                    Cameras.m_SetExposure(CameraSelectedIndex, float.Parse(Milliseconds_InputBox.Text) * 1000);
                    m_InitExposureControls();
                }
                catch (Exception ex) { ShowException(ex, "Exposure entry " + Cameras.GetLastErrorMessage()); }
            }
        }

        private void Gain_TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                e.Handled = true;
                try
                {
                    // The camera may adjust the gain it is sent. The trackbar takes the stored
                    // gain clamped to its range, because a TrackBar throws when Value falls
                    // outside Minimum..Maximum.
                    Cameras.m_SetGain(CameraSelectedIndex, long.Parse(Gain_TextBox.Text));
                    Gain_Trackbar.Value = (int)Math.Min(Math.Max(Cameras.a_CameraParameters.Gain, Gain_Trackbar.Minimum), Gain_Trackbar.Maximum);
                }
                catch (Exception ex) { ShowException(ex, "Gain entry " + Cameras.GetLastErrorMessage()); }
            }
        }

        private void m_UpdateSequenceStatus()
        {
            // Copied on the raising thread, because another caller may overwrite the shared field
            // before the UI thread runs the delegate.
            string message = Sequence_Status_UpdateMessage;
            this.UIThread(delegate
            {
                Seq_Status_TextBox.AppendText(String.Format("{0:00}", DateTime.Now.Hour) + ":" + String.Format("{0:00}", DateTime.Now.Minute) + ":" + String.Format("{0:00}", DateTime.Now.Second) + " - " + message + Environment.NewLine);
            });
        }
        #endregion

        #region display
        /// <summary>
        /// Loops until PreviewInProgress is cleared. Each pass waits for DisplayEvent or 500 ms,
        /// whichever comes first, so a stop is seen within half a second.
        /// </summary>
        private void m_DisplayThread()
        {

            while (PreviewInProgress)
            {
                DisplayEvent.WaitOne(500);

                try
                {

                    // The full screen shows the FireBall map, whose detections turn the frame's
                    // 8-bit buffer into the half-size map for saving.
                    if (image != null && !FullScreenInProgress)
                    {

                        // Bitmap creation and display run through UIThread, and their errors are
                        // reported here so the loop keeps running.
                        this.UIThread(delegate
                        {
                            try
                            {
                                m_DisplayProcessing();
                            }
                            catch (Exception ex)
                            {
                                // Errors in the UI-thread part are reported from inside the
                                // delegate, so one bad frame does not end the loop.
                                ShowException(ex, Cameras.GetLastErrorMessage() + " display thread loop create bitmap");
                            }
                            return;
                        });

                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, Cameras.GetLastErrorMessage() + " display thread loop");
                }

            }



        }

        /// <summary>
        /// Create or update the display bitmap from the image
        /// </summary>
        /// <param name="image"></param>
        private void m_CreateBitmaps(ImageCam image, int Palette)
        {
            // The bitmap is reused while its size and colour match the frame and is created anew
            // otherwise, for example after a binning change. Either way the frame's 8-bit pixels
            // are copied in.
            try
            {
                //
                // Create a bitmap from the converted buffer to display
                //
                if (BitmapFactory.IsCompatible(m_bitmap, image.Width, image.Height, image.Color))
                {
                    BitmapFactory.UpdateBitmap(m_bitmap, image.Buffer, image.Width, image.Height, image.Color);
                    if (TraceOn)
                    {
                        m_WriteTracefile("Bitmap updated ");
                    }
                }
                else
                {
                    BitmapFactory.CreateBitmap(ref m_bitmap, image.Width, image.Height, image.Color, this.Palette);
                    BitmapFactory.UpdateBitmap(m_bitmap, image.Buffer, image.Width, image.Height, image.Color);
                    if (TraceOn)
                    {
                        m_WriteTracefile("Bitmap created and updated ");
                    }
                }
                // A full garbage collection runs after each bitmap update made here.
                GC.Collect();


            }
            catch (Exception Err)
            {
                ShowException(Err, Cameras.GetLastErrorMessage() + " Create bitmaps");

            }


        }

        /// <summary>
        /// Same reuse rule as m_CreateBitmaps, applied to the focus bitmap, built with the Palette
        /// argument it is given and without tracing.
        /// </summary>
        private void m_CreateBitmapsFocus(ImageCam image, int Palette)
        {
            try
            {
                if (!BitmapFactory.IsCompatible(m_bitmapFocus, image.Width, image.Height, image.Color))
                    BitmapFactory.CreateBitmap(ref m_bitmapFocus, image.Width, image.Height, image.Color, Palette);
                BitmapFactory.UpdateBitmap(m_bitmapFocus, image.Buffer, image.Width, image.Height, image.Color);
            }
            catch (Exception Err)
            {
                ShowException(Err, Cameras.GetLastErrorMessage() + " Create focus bitmaps");
            }
        }

        private void m_Display()
        {
            //Display images

                try
                {
                    // Zoom is tested before full screen, so a zoomed display keeps drawing into
                    // the main window even while full screen is on.
                    if (Zoom != 1)
                    {

                        this.UIThread(delegate
                        {

                            if (!DirectX)
                            {
                                // GDI path: the frame is scaled to the picture box size with
                                // nearest neighbour, so at Zoom 2 each frame pixel becomes a sharp
                                // 2×2 block.
                                Graphics ZGraph = Graphics.FromImage(m_bitmapZoom);
                                ZGraph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;


                                ZGraph.DrawImage(m_bitmap, 0, 0, PictureBox.Width, PictureBox.Height);
                                ZGraph.Dispose();

                                // The graphics object is disposed before the box takes the bitmap,
                                // so the drawing is complete when it is shown.
                                PictureBox.Image = m_bitmapZoom;

                            }
                            else
                            {
                                if (reticleToolStripMenuItem.Checked)
                                {
                                    PictureBoxDx.Image = m_bitmap;
                                }
                                else
                                {
                                    PictureBoxDx.Image = m_bitmap;
                                }

                                // The DirectX box scales the frame itself; Invalidate makes it
                                // repaint with the new image.
                                PictureBoxDx.Invalidate();

                            }

                        });


                    }
                    else if (FullScreenInProgress)
                    {

                        this.UIThread(delegate
                        {
                            // Full screen shows the unzoomed frame in the full screen window.
                            FS.FullScreen_PictureBox.Image = m_bitmap;
                        });

                    }
                    else
                    {
                        this.UIThread(delegate
                        {
                            if (!DirectX)
                            {
                                PictureBox.Image = m_bitmap;
                            }
                            else
                            {
                                PictureBoxDx.Image = m_bitmap;
                                PictureBoxDx.Invalidate();
                            }

                        });

                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, Cameras.GetLastErrorMessage() + " m_display");
                }
        }

        private void m_SetPictureBoxVisibilityAndSize()
        {
            try
            {

                // DirectX: the Dx box is sized to the zoomed frame while m_bitmapZoom keeps the
                // frame's own size; the two GDI boxes are hidden.
                if (DirectX)
                {
                    PictureBoxDx.Visible = true;
                    PictureBox1.Visible = false;
                    PictureBox.Visible = false;
                    PictureBoxDx.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBoxDx.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    m_bitmapZoom = new Bitmap(
                        (int)Cameras.a_CameraParameters.Width,
                        (int)Cameras.a_CameraParameters.Height);
                    // The overlay is shown when the reticle is checked or focusing is in progress.
                    if (reticleToolStripMenuItem.Checked || FocusInProgress)
                    {
                        PictureBoxDx.DisplayOverlay = true;
                    }
                    else
                    {
                        PictureBoxDx.DisplayOverlay = false;
                    }
                }
                else
                {
                    // GDI: the frame box and the overlay box above it (PictureBox1, which carries
                    // the reticle) are given the same zoomed size.
                    PictureBoxDx.Visible = false;
                    PictureBox1.Visible = true;
                    PictureBox.Visible = true;
                    PictureBox.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    PictureBox1.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox1.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    m_bitmapZoom = new Bitmap((int)(Cameras.a_CameraParameters.Width * Zoom), (int)(Cameras.a_CameraParameters.Height * Zoom));
                }
                // Redraws the reticle and tracking frame for the new size.
                m_UpdateReticle();
            }
            catch (Exception exc)
            {
                ShowException(exc, "m_SetPictureBoxVisibilityAndSize " + Cameras.GetLastErrorMessage());
            }
        }

        // display m_bitmap images, adapted to the center of gravity GUI
        private void m_ResizePictureBox()
        {
            // Example: a 640×480 frame at Zoom 1.5 gives 960×720 picture boxes, while the gravity
            // and focus zoom bitmaps are half the frame, 320×240.
            try
            {
                long width = Cameras.a_CameraParameters.Width;
                long height = Cameras.a_CameraParameters.Height;


                // dmk41bu02 bug : the driver set up MAX width and height values automatically, for this camera, in ColorFormat mode
                if (Camera_Supplier == "AVT")
                {
                    width = Cameras.a_CameraParameters.AOI_X;
                    height = Cameras.a_CameraParameters.AOI_Y;
                    Cameras.a_CameraParameters.Width = width;
                    Cameras.a_CameraParameters.Height = height;
                }


                PictureBox.Width = (int)(width * Zoom);
                PictureBox.Height = (int)(height * Zoom);

                PictureBox1.Width = (int)(width * Zoom);
                PictureBox1.Height = (int)(height * Zoom);

                // Made at the box size, so the GDI zoom draw in m_Display fills it exactly.
                m_bitmapZoom = new Bitmap(PictureBox.Width, PictureBox.Height);
                GravityBMPZoom = new Bitmap((int)(width * 0.5f), (int)(height * 0.5f));
                FocusBMPZoom = new Bitmap((int)(width * 0.5f), (int)(height * 0.5f));
                FocusBMPZoom1 = new Bitmap((int)(width * 0.5f), (int)(height * 0.5f));

                m_Init_Bitmaps();

                // The tracking area is reset to the whole frame: origin 0,0 and full size.
                TAOIData.TAOI = false;
                TAOIData.TAIOX = 0;
                TAOIData.TAOIY = 0;
                TAOIData.TAOIWidth = Cameras.a_CameraParameters.Width;
                TAOIData.TAOIHeight = Cameras.a_CameraParameters.Height;
                // With the origin at 0,0 this is Width×Height, the end index for the histogram
                // loop, e.g. 307,200 for 640×480.
                TAOIData.TAOMax = TAOIData.TAOIY * Cameras.a_CameraParameters.Width + TAOIData.TAIOX + TAOIData.TAOIHeight * Cameras.a_CameraParameters.Width;
                if (reticleToolStripMenuItem.Checked) m_UpdateReticle();

                if (TraceOn == true)
                {
                    m_WriteTracefile("Picture boxes resized : " + PictureBox.Width.ToString() + "/" + PictureBox.Height.ToString());
                }

            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " Resize picture box");
            }
        }

        /// <summary>
        /// Draws the reticle (a cross through MarkX/MarkY, or the image centre when no mark is set)
        /// on the transparent overlay when the reticle menu item is checked, and the tracking area
        /// (TAoI) as a frame while one is set; both in image pixels, the overlay box stretching
        /// them with the zoom. Either one shows the overlay (the right-click mark checks the reticle
        /// item without its click).
        /// </summary>
        private void m_UpdateReticle()
        {
            // Nothing is drawn before the overlay bitmap and the camera object exist.
            if (GravityBMP == null || Cameras == null) return;
            using (Graphics g = Graphics.FromImage(GravityBMP))
            {
                // Cleared to transparent, so only the lines drawn below show over the frame.
                g.Clear(Color.Transparent);
                if (reticleToolStripMenuItem.Checked)
                {
                    // Example: on a 640×480 overlay with no mark, the cross goes through 320,240;
                    // MarkX 100 with MarkY 0 gives 100,240.
                    int x = MarkX != 0 ? MarkX : GravityBMP.Width / 2;
                    int y = MarkY != 0 ? MarkY : GravityBMP.Height / 2;
                    // A width of 1/Zoom image pixels is about one screen pixel: at Zoom 0.5 the
                    // pen is 2 pixels wide, and at Zoom 2 it stays 1.
                    using (Pen cross = new Pen(Color.Red, Math.Max(1, 1 / Zoom)))
                    {
                        g.DrawLine(cross, x, 0, x, GravityBMP.Height);
                        g.DrawLine(cross, 0, y, GravityBMP.Width, y);
                    }
                }
                // The rectangle is one pixel smaller than the area, so its right and bottom edges
                // fall on the area's last column and row.
                if (TAOIData.TAOI)
                    using (Pen frame = new Pen(Color.LightGreen, 2 / Zoom))
                        g.DrawRectangle(frame, TAOIData.TAIOX, TAOIData.TAOIY, TAOIData.TAOIWidth - 1, TAOIData.TAOIHeight - 1);
            }
            if (DirectX)
            {
                PictureBoxDx.ImageOverlay = GravityBMP;
                // This method only turns the overlay on; reticleToolStripMenuItem_Click is what
                // turns it off.
                if (reticleToolStripMenuItem.Checked || TAOIData.TAOI) PictureBoxDx.DisplayOverlay = true;
                PictureBoxDx.Invalidate();
            }
            else
            {
                PictureBox1.Image = GravityBMP;
                if (reticleToolStripMenuItem.Checked || TAOIData.TAOI) PictureBox1.Visible = true;
                PictureBox1.Invalidate();
            }
        }

        private void reticleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The overlay's visibility follows the item's Checked state, and the reticle is then
            // redrawn.
            if (!DirectX) PictureBox1.Visible = reticleToolStripMenuItem.Checked;
            else PictureBoxDx.DisplayOverlay = reticleToolStripMenuItem.Checked;
            m_UpdateReticle();
        }

        private void m_UncheckAllZoomItem()
        {
            // SyreMex has no preset zoom menu items to uncheck.
        }
        private void m_UpdateZoomLabel()
        {
            // SyreMex has no zoom label: the zoom shows in the picture boxes' size only.
        }

        private void m_InitLUTLimits()
        {
            // 8-bit display limits: High is kept in 1..255 and Low in 0..254, so High 300 becomes
            // 255 and Low -3 becomes 0.
            LUTMax = 255;
            if (LUTHigh > LUTMax || LUTHigh < 1) LUTHigh = LUTMax;
            if (LUTLow > LUTMax - 1 || LUTLow < 0) LUTLow = 0;
        }
        #endregion

        #region 8 bit buffers
        /// <summary>
        /// Builds the 8-bit Buffer from the raw 12 or 16 bit data (low byte first): Mono12 is
        /// divided by 16 and Mono16 keeps the high byte, as the dark subtraction does.
        /// </summary>
        private void m_Create8BitBufferAnyCase(ref ImageCam image)
        {
            // Only Mono12 and Mono16 frames with raw data are converted; for other formats, or
            // without a raw buffer, Buffer is left as it is.
            string format = Cameras.a_CameraParameters.PixelFormat;
            if (image.Rawbuffer == null || (format != "Mono12" && format != "Mono16"))
                return;
            // Two bytes per pixel, low byte first.
            int pixels = image.Rawbuffer.Length / 2;
            // The existing buffer is reused when its length already matches the pixel count.
            if (image.Buffer == null || image.Buffer.Length != pixels)
                image.Buffer = new byte[pixels];
            for (int i = 0; i < pixels; i++)
            {
                // Mono12 example: low byte 64 and high byte 6 give 1600, and 1600/16 gives 100.
                // Mono16 keeps only the high byte, i.e. value/256, so 51,200 gives 200.
                if (format == "Mono12")
                    image.Buffer[i] = (byte)Math.Min(255, (image.Rawbuffer[2 * i + 1] * 256 + image.Rawbuffer[2 * i]) / 16);
                else
                    image.Buffer[i] = image.Rawbuffer[2 * i + 1];
            }
        }

        private void m_Create8BitBuffer(ref ImageCam image)
        {
            // Builds only when no 8-bit buffer exists yet, so one already made is kept.
            if (image.Buffer == null)
                m_Create8BitBufferAnyCase(ref image);
        }

        private void m_Create8BitBufferForHistogram(ref ImageCam image)
        {
            // Unlike m_Create8BitBuffer, this always rebuilds from raw, as does the focus variant
            // below.
            m_Create8BitBufferAnyCase(ref image);
        }

        private void m_Create8BitBufferFocus(ref ImageCam image)
        {
            m_Create8BitBufferAnyCase(ref image);
        }
        #endregion

        #region histogram
        private int[,] m_FillHistogram(byte[] buffer)
        {
            
            int Count = 0;
            // Every pixel is counted unless the bandwidth test below raises the step.
            pad = 1;
            bool MedianTaken = false;
            Histogram = new int[3, 256];
            MinHisto = 0;
            MaxHisto = 255;
            HistoValeurMax = 0;
            int bufferLength = buffer.GetLength(0);

            // Every fourth pixel is sampled only on the full frame above Perf_Threshold; a
            // tracking area is always scanned fully.
            if (Bandwidth > Perf_Threshold && !TAOIData.TAOI)
            {
               
                pad = 4;
            }
            // calcule de l'histogramme
            TAOIData.TAOIcount = 0;
            try
            {

                // Starts at the area's top-left index, TAOIY×Width + TAIOX, and stops before
                // TAOMax. After TAOIWidth samples, pl jumps by TAOIStride and the sample count
                // restarts.
                for (int pl = (int)(TAOIData.TAIOX + (TAOIData.TAOIY) * Cameras.a_CameraParameters.Width); pl < TAOIData.TAOMax; pl += pad)
                {
                    Histogram[0, ((int)buffer[pl])]++;
                    
                    // The tallest bin so far; the bitmap scales all bars to it.
                    if (Histogram[0, ((int)buffer[pl])] > HistoValeurMax) HistoValeurMax = Histogram[0, ((int)buffer[pl])];

                    TAOIData.TAOIcount++;
                    if (TAOIData.TAOIcount > TAOIData.TAOIWidth - 1)
                    {
                        pl = (pl + TAOIData.TAOIStride);
                        TAOIData.TAOIcount = 0;
                    }
                }
                // MinHisto becomes the first non-empty bin above 0. MaxHisto becomes the first
                // empty bin after the last non-empty one, or 255 when bin 255 has pixels. Example:
                // pixels in 10..200 give MinHisto 10 and MaxHisto 201.
                for (int i = 0; i < 256; i++)
                {
                    //// min value
                    if (MinHisto == 0 && Histogram[0, i] != 0)
                    {
                        MinHisto = i;
                    }
                    // max value, if no further pixels, calculation is stopped
                    if (MinHisto != 0 && Histogram[0, i] == 0 && MaxHisto == (255))
                    {
                        MaxHisto = i;
                    }
                    // eventuellement, s'il n'y a plus de pixels, on réinitialise le calcul max
                    if (MaxHisto != (255) && Histogram[0, i] != 0)
                    {
                        MaxHisto = (255);
                    }
                    Count = Count + Histogram[0, i];
                    // The median is the first bin where the running count passes
                    // Width×Height/(2×pad). For 640×480 that means 153,601 pixels at pad 1, or
                    // 38,401 samples at pad 4.
                    if (Count > (Cameras.a_CameraParameters.Width * Cameras.a_CameraParameters.Height / (2 * pad)) && !MedianTaken)
                    {
                        Histomediane = i;
                        MedianTaken = true;
                    }
                }
                // The labels are set through UIThread, because the caller may be a worker thread.
                this.UIThread(delegate
                {
                    MinHisto_Label.Text = MinHisto.ToString();
                    MaxHisto_Label.Text = MaxHisto.ToString();
                });

                if (TraceOn == true)
                {
                    m_WriteTracefile("Histogram done : " + MinHisto.ToString() + "/" + Histomediane.ToString() + "/" + MaxHisto.ToString());
                }


                return Histogram;
            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " Histogram");
            }
            // Reached only after an exception, so the caller gets null instead of a histogram.
            return null;
        }
        // to display histogram
        private void m_CreateHistogramBitmap(int[,] Histogram)
        {
            try
            {
                this.UIThread(delegate
                {
                    Graphics HistoGraph = System.Drawing.Graphics.FromImage(HistoBMP);
                    //Cadre
                    Rectangle rec = new Rectangle(0, 0, 258, 100);
                    SolidBrush sb = new SolidBrush(Color.LightGray);
                    HistoGraph.Clear(Color.LightGray);
                    if (HistogramLogMode)
                    {
                        // Log scale, squared: a bin of the tallest height fills 100 rows. With a
                        // tallest bin of 999, a bin of 9 gives (log 10 / log 1000)² = 1/9, about
                        // 11 rows.
                        for (int plop = 0; plop < 256; plop++)
                        {
                            HistoGraph.DrawLine(
                                Histopen3, plop, (float)(100 - (System.Math.Pow((System.Math.Log(((double)(Histogram[0, plop] + 1)))) / ((System.Math.Log((double)HistoValeurMax + 1))), 2) * 100)), plop, 100);
                        }
                    }
                    else
                    {
                        // Linear scale: a bin of 250 under a tallest bin of 1000 draws 25 rows up
                        // from the bottom.
                        for (int plop = 0; plop < 256; plop++)
                        {
                            HistoGraph.DrawLine(
                            Histopen3, plop, 100 - (float)Histogram[0, plop] / ((float)HistoValeurMax) * 100, plop, 100);
                        }
                    }
                    // Black lines mark the minimum and maximum, and an orange line marks the
                    // median.
                    HistoGraph.DrawLine(pen2, MinHisto, 0, MinHisto, 100);
                    HistoGraph.DrawLine(pen2, MaxHisto, 0, MaxHisto, 100);
                    HistoGraph.DrawLine(pen3, Histomediane, 0, Histomediane, 100);

                    // Both boxes show the same bitmap object, so one redraw updates both.
                    Histogram_PictureBox.Image = HistoBMP;
                    Histogram2_PictureBox.Image = HistoBMP;
                });
            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " Create Histogram bitmaps");
            }
        }
        #endregion

        #region acquisition helpers
        /// <summary>
        /// Re-reads the camera parameters (ranges change with the AoI and binning) and refreshes
        /// the exposure and gain controls from them.
        /// </summary>
        private void m_InitAcquisitionControls()
        {
            try
            {
                // Read first, because the ranges below come from parameters that change with the
                // AoI and binning.
                Cameras.m_GetCameraParameters(CameraSelectedIndex);
                m_InitExposureControls();
                if (Cameras.a_CameraParameters.HasGain)
                {
                    // Maximum is kept at least Minimum and the value is clamped into the range,
                    // since a TrackBar throws on an out-of-range Value.
                    Gain_Trackbar.Minimum = (int)Cameras.a_CameraParameters.GainMin;
                    Gain_Trackbar.Maximum = (int)Math.Max(Cameras.a_CameraParameters.GainMin, Cameras.a_CameraParameters.GainMax);
                    Gain_Trackbar.Value = (int)Math.Min(Math.Max(Cameras.a_CameraParameters.Gain, Gain_Trackbar.Minimum), Gain_Trackbar.Maximum);
                    Gain_TextBox.Text = Cameras.a_CameraParameters.Gain.ToString();
                }
                if (Cameras.a_CameraParameters.Has_Black)
                {
                    BlackTrackbar.Minimum = (int)Cameras.a_CameraParameters.BlackMin;
                    BlackTrackbar.Maximum = (int)Math.Max(Cameras.a_CameraParameters.BlackMin, Cameras.a_CameraParameters.BlackMax);
                    BlackTrackbar.Value = (int)Math.Min(Math.Max(Cameras.a_CameraParameters.Black, BlackTrackbar.Minimum), BlackTrackbar.Maximum);
                    BlackLabel.Text = Cameras.a_CameraParameters.Black.ToString();
                }
                // The gamma track bar counts hundredths (GammaTrackbar_Scroll).
                if (Cameras.a_CameraParameters.Has_Gamma)
                {
                    // The bar counts hundredths: GammaMin 0.25 and GammaMax 4.0 give a 25..400 bar
                    // with gamma 1.0 at 100. The minimum rounds up and the maximum rounds down, so
                    // the bar never passes the camera's limits.
                    GammaTrackbar.Minimum = (int)Math.Ceiling(Cameras.a_CameraParameters.GammaMin * 100);
                    GammaTrackbar.Maximum = (int)Math.Max(GammaTrackbar.Minimum, Math.Floor(Cameras.a_CameraParameters.GammaMax * 100));
                    GammaTrackbar.Value = (int)Math.Min(Math.Max(Math.Round(Cameras.a_CameraParameters.Gamma * 100), GammaTrackbar.Minimum), GammaTrackbar.Maximum);
                    GammaMinLabel.Text = String.Format("{0:0.00}", Cameras.a_CameraParameters.GammaMin);
                    GammaMaxLabel.Text = String.Format("{0:0.00}", Cameras.a_CameraParameters.GammaMax);
                    GammaLabel.Text = String.Format("{0:0.00}", Cameras.a_CameraParameters.Gamma);
                    GammaCheckBox.Checked = Cameras.a_CameraParameters.Gamma_Enabled;
                }
                // Shown as X then Y, e.g. "2x2".
                Binning_Label.Text = Cameras.a_CameraParameters.BinningX.ToString() + "x" + Cameras.a_CameraParameters.BinningY.ToString();
            }
            catch (Exception Ex)
            {
                ShowException(Ex, "Init acquisition controls " + Cameras.GetLastErrorMessage());
            }
        }

        private void m_InitTimeDisplay()
        {
            SaveFPS_Label.Text = "";
            FreeRunElapsedTime_Label.Text = "0";
            FreerunImagesSaved_Label.Text = "";
        }

        private void m_ResetTimer()
        {
            FreeRun_ElapsedTime = 0;
            // Milliseconds since local midnight, from m_GetSysTime.
            StartTime = m_GetSysTime();
            Timed_TimeCount_Label.Text = "0";
        }

        private void m_CreateDarkFrameBuffer()
        {
            // Mono8 needs one sum per pixel; other formats get an array twice that length.
            if (Cameras.a_CameraParameters.PixelFormat == "Mono8")
            {
                darkframe = new int[Cameras.a_CameraParameters.Width * Cameras.a_CameraParameters.Height];
            }
            else
            {
                darkframe = new int[Cameras.a_CameraParameters.Width * Cameras.a_CameraParameters.Height * 2];
            }
        }
        private void m_Darkframe(Byte[] buffer)
        {
            try
            {
                // Frames are added only while fewer than Darkmaxcount have been summed.
                if (Darkcount < Darkmaxcount)
                {
                    for (int i = 0; i < (Cameras.a_CameraParameters.Height * Cameras.a_CameraParameters.Width); i++)
                    {
                        if (Cameras.a_CameraParameters.PixelFormat == "Mono8")
                        {
                            darkframe[i] = darkframe[i] + (int)(buffer[i]);
                        }
                        else
                        {
                            // Non-Mono8 pixels are read as 16-bit values, low byte first, the same
                            // byte order m_Create8BitBufferAnyCase reads.
                            darkframe[i] = (darkframe[i] + (int)((int)(buffer[2 * i + 1]) * 256 + (int)(buffer[2 * i])));
                        }
                    }
                    Darkcount++;
                    DarkFrameCount_Label.Text = Darkcount.ToString();
                    if (TraceOn == true)
                    {
                        m_WriteTracefile("Dark frame acquired : " + Darkcount.ToString());
                    }
                    if (Darkcount == Darkmaxcount)
                    {
                        // Each sum is divided by Darkmaxcount with integer division: ten frames
                        // summing 135 give 13.
                        for (int i = 0; i < buffer.Length; i++)
                        {
                            darkframe[i] = darkframe[i] / Darkmaxcount;
                        }
                        // The counter is reset so the next dark starts from zero, and Darkexists
                        // marks this one as ready to use.
                        Darkinprogress = false;
                        Darkcount = 0;
                        Darkexists = true;

                        // The grab stops here unless stream preview is checked. The message box
                        // then blocks the calling thread until it is closed.
                        if (!Stream_Preview_Checkbox.Checked) Stop();
                        MessageBox.Show("Dark constructed, you can remove cap");
                        DarkFrameCount_Label.Text = "Done";
                        darkframe_button.Text = "cancel dark";
                        if (TraceOn == true)
                        {
                            m_WriteTracefile("Dark built ");
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " Dark");
            }
        }

        private void m_BuildHotPixelCorrectionMap()
        {
            // Pixels at the top of the 8-bit range on the current frame are taken as hot; their
            // absolute sensor coordinates go to the camera class, which patches them.
            List<int[]> hot = new List<int[]>();
            // Example: width 640 and index 1283 give x = 3 + AoI_PosX and y = 2 + AoI_PosY, since
            // 1283 = 2×640 + 3.
            int width = image.Width;
            for (int i = 0; i < image.Buffer.Length; i++)
            {
                if (image.Buffer[i] == 255)
                    hot.Add(new int[] { (int)Cameras.a_CameraParameters.AoI_PosX + i % width, (int)Cameras.a_CameraParameters.AoI_PosY + i / width });
            }
            // The whole list is replaced each time. A frame with no pixel at 255 leaves an empty
            // list and turns correction off.
            Cameras.HotPixels = hot.ToArray();
            Cameras.HotPixelNumbers = hot.Count;
            Cameras.HotPixelActivated = hot.Count > 0;
            HotPixelMapInProgress = false;
            if (TraceOn) m_WriteTracefile("Hot pixel map : " + hot.Count);
        }

        /// <summary>
        /// Focal length from the apparent diameter of the object on the sensor: the object's
        /// diameter in pixels (histogram threshold across the middle row) times the pixel size,
        /// over the apparent angle; shown in the status box.
        /// </summary>
        private void m_CalculateFL()
        {
            // One-shot: the request flag is cleared before the measurement runs.
            CalculateFLInProgress = false;
            // Rebuilds Buffer from raw for 12 and 16 bit frames; Mono8 frames keep the buffer they
            // have.
            m_Create8BitBufferAnyCase(ref image);
            int row = image.Height / 2 * image.Width;
            int first = -1, last = -1;
            // The threshold is halfway between the histogram limits: MinHisto 20 and MaxHisto 201
            // give 110.
            int threshold = (MinHisto + MaxHisto) / 2;
            // First and last pixels above the threshold on the middle row give the object's width
            // in pixels.
            for (int x = 0; x < image.Width; x++)
            {
                if (image.Buffer[row + x] > threshold)
                {
                    if (first < 0) first = x;
                    last = x;
                }
            }
            // Nothing bright on the row, or no apparent diameter set: the focal length stays as it
            // was.
            if (first < 0 || ApparentDiameter <= 0) return;
            // Example: 100 pixels of PixelSize 5 at binning 1 give 0.5. With ApparentDiameter 30
            // (arcseconds, as the next line converts), the angle is 0.00014544 rad, and 0.5/tan of
            // that rounds to 3438.
            double diameter = (last - first + 1) * PixelSize * Cameras.a_CameraParameters.BinningX / 1000.0;
            double angle = ApparentDiameter / 3600.0 * Math.PI / 180.0;
            FocalLength = (int)Math.Round(diameter / Math.Tan(angle));
            if (TraceOn) m_WriteTracefile("Focal length calculated : " + FocalLength);
            Sequence_Status_UpdateMessage = "Focal length : " + FocalLength + " mm";
            UpdateStatusEvent();
        }

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        /// <summary>
        /// Available physical memory in bytes.
        /// </summary>
        private ulong m_getMemory()
        {
            MEMORYSTATUSEX status = new MEMORYSTATUSEX();
            // dwLength must hold the structure's size before the call, as GlobalMemoryStatusEx
            // requires.
            status.dwLength = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            GlobalMemoryStatusEx(ref status);
            return status.ullAvailPhys;
        }

        private bool m_DriveFreeBytes(string directory, out ulong freeBytes)
        {
            freeBytes = 0;
            try
            {
                // The drive is found from the full path of the folder. Any failure, such as a bad
                // path or an unready drive, returns false with 0 bytes.
                freeBytes = (ulong)new DriveInfo(Path.GetFullPath(directory)).AvailableFreeSpace;
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void m_UpdateFreeSpaceDisplay()
        {
            ulong FreeBytesAvailable;
            // Decimal gigabytes with truncation: 250,900,000,000 bytes show as 250 GB. If the
            // drive cannot be read, the label is left unchanged.
            if (m_DriveFreeBytes(directory, out FreeBytesAvailable))
                DiskFreeSpace_label.Text = (FreeBytesAvailable / (1000 * 1000 * 1000)).ToString() + " GB";
        }

        private void m_TiffDirectoryCreate()
        {
            // Named prefix_TIFF_ plus the time to the second, under the save folder;
            // Directory.CreateDirectory also creates missing parent folders.
            Tiff_Directory = directory + "\\" + FilePrefix + "_TIFF_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            Directory.CreateDirectory(Tiff_Directory);
            Tiff_Directory_Exists = true;
        }

        private bool AVI_File_Create()
        {
            try
            {
                Directory.CreateDirectory(directory);
                // Sized to the camera's current width and height and built with the current fps
                // value. A failure is reported and returns false.
                FichierAvi = new AviWriter(directory + "\\" + FilePrefix + "_AVI_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".avi", (int)Cameras.a_CameraParameters.Width, (int)Cameras.a_CameraParameters.Height, fps);
                return true;
            }
            catch (Exception ex)
            {
                ShowException(ex, "AVI file create " + Cameras.GetLastErrorMessage());
                return false;
            }
        }
        #endregion

        #region sequence and filters
        /// <summary>The controls of one sequencer line.</summary>
        private class SequenceLineControls
        {
            /// <summary>
            /// Controls of one sequencer line.
            /// </summary>
            public CheckBox Active;
            public ComboBox Filter, Bin;
            public TextBox Exp, Gain, Gamma, Black, Clock;
        }

        /// <summary>The controls of sequencer line i (0 to 3), found by their names ending in i + 1.</summary>
        private SequenceLineControls m_SequenceLineControls(int i)
        {
            // n is 1-based, so i = 0 looks up Activate_checkBox1 and so on. Find searches all
            // nested controls, and [0] throws when no control has the name.
            string n = (i + 1).ToString();
            SequenceLineControls line = new SequenceLineControls();
            line.Active = (CheckBox)Controls.Find("Activate_checkBox" + n, true)[0];
            line.Filter = (ComboBox)Controls.Find("Filter_comboBox" + n, true)[0];
            line.Bin = (ComboBox)Controls.Find("Bin_comboBox" + n, true)[0];
            line.Exp = (TextBox)Controls.Find("Exp_textBox" + n, true)[0];
            line.Gain = (TextBox)Controls.Find("Gain_textBox" + n, true)[0];
            line.Gamma = (TextBox)Controls.Find("Gamma_textBox" + n, true)[0];
            line.Black = (TextBox)Controls.Find("Black_textBox" + n, true)[0];
            line.Clock = (TextBox)Controls.Find("Clock_textBox" + n, true)[0];
            return line;
        }

        private void m_CheckAndDisplaySequence()
        {
            for (int i = 0; i <= 3; i++)
            {
                SequenceLineControls line = m_SequenceLineControls(i);
                line.Active.Checked = Sequence[i].Activated;
                // Exp is held in µs and shown in ms with two decimals: 12500 shows as 12.50.
                line.Exp.Text = string.Format("{0:0.00}", Sequence[i].Exp / 1000.0);
                line.Gain.Text = Sequence[i].Gain.ToString();
                line.Gamma.Text = Sequence[i].Gamma.ToString();
                line.Black.Text = Sequence[i].Black.ToString();
                line.Clock.Text = Sequence[i].Clock.ToString();
                line.Bin.Text = Sequence[i].Binning.ToString();
                // The filter is only selected when its index exists in the current list; otherwise
                // the box keeps its selection.
                if (Sequence[i].Filter_Number < line.Filter.Items.Count) line.Filter.SelectedIndex = Sequence[i].Filter_Number;
            }
            Sequence_Repetition_Textbox.Text = Sequence_Repetition.ToString();
            Sequence_DelayBetweenFilters_Textbox.Text = Sequence_Pause_between_Filters.ToString();
            Sequence_DelayBetweenSequence_Textbox.Text = Sequence_DelayBetweenSequence.ToString();
        }

        /// <summary>
        /// Stores the sequencer lines, repetitions and delays into Sequence and its fields. Returns
        /// true with the reason in errormsg when an active line does not parse (the sequence is
        /// then neither saved nor started), false when all went in. The exposure is typed in ms
        /// and kept in µs, as the camera takes it.
        /// </summary>
        private bool m_CheckAndStoreSequence()
        {
            for (int i = 0; i <= 3; i++)
            {
                SequenceLineControls line = m_SequenceLineControls(i);
                // Activated is always stored. Lines that are not active skip the rest and keep
                // their old values.
                Sequence[i].Activated = line.Active.Checked;
                if (!line.Active.Checked) continue;
                try
                {
                    // Comma or point is accepted: "2,5" and "2.5" both become 2500 µs.
                    Sequence[i].Exp = (int)Math.Round(double.Parse(line.Exp.Text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) * 1000);
                    Sequence[i].Gain = int.Parse(line.Gain.Text);
                    Sequence[i].Gamma = float.Parse(line.Gamma.Text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                    Sequence[i].Black = int.Parse(line.Black.Text);
                    Sequence[i].Clock = int.Parse(line.Clock.Text);
                    Sequence[i].Binning = int.Parse(line.Bin.Text);
                    // SelectedIndex is -1 when nothing is selected, which the sequencer turns into
                    // an empty filter name.
                    Sequence[i].Filter_Number = line.Filter.SelectedIndex;
                }
                catch
                {
                    // The first bad line stops the method: later lines, the repetitions and the
                    // delays are not stored.
                    errormsg = "Sequence line " + (i + 1) + " : incorrect value";
                    return true;
                }
            }
            // TryParse stores 0 on failure, so an empty repetition box still gives one run and
            // empty delay boxes give no wait.
            int.TryParse(Sequence_Repetition_Textbox.Text, out Sequence_Repetition);
            long.TryParse(Sequence_DelayBetweenFilters_Textbox.Text, out Sequence_Pause_between_Filters);
            long.TryParse(Sequence_DelayBetweenSequence_Textbox.Text, out Sequence_DelayBetweenSequence);
            return false;
        }

        /// <summary>
        /// Filter names from FilterList.txt in the working folder, one per line.
        /// </summary>
        private void m_GetFilterlistFromFile()
        {
            // Relative name in the working folder. Each line, blank ones included, becomes one
            // entry, and a missing file gives an empty list.
            FilterList = File.Exists("FilterList.txt") ? File.ReadAllLines("FilterList.txt") : new string[0];
            m_UpdateControlsFromFilterlist();
        }

        private void m_UpdateControlsFromFilterlist()
        {
            // The main filter box and the four sequencer line boxes all get the same list, in file
            // order.
            foreach (ComboBox box in new ComboBox[] { MainFilter_comboBox, Filter_comboBox1, Filter_comboBox2, Filter_comboBox3, Filter_comboBox4 })
            {
                box.Items.Clear();
                foreach (string name in FilterList)
                    box.Items.Add(name);
                // The first name is selected; an empty list leaves no selection.
                if (box.Items.Count > 0) box.SelectedIndex = 0;
            }
        }

        private void m_WriteASCOMNamesInINIFile()
        {
            // Names are written only when the ini already exists, and the whole file is saved
            // again through the parser.
            if (File.Exists("SyreMex.ini"))
            {
                IniData data = parser.LoadFile("SyreMex.ini");
                data["ASCOMConfiguration"]["Filterwheel"] = FilterwheelName;
                data["ASCOMConfiguration"]["Focuser"] = FocuserName;
                data["ASCOMConfiguration"]["Mount"] = MountName;
                parser.SaveFile("SyreMex.ini", data);
            }
        }
        #endregion

        #region trace and time
        private void m_WriteTracefile(string trace)
        {
            try
            {
                // Time parts are not zero-padded, so 9:05:07.042 is written as 9:5:7.42. Each line
                // is flushed as soon as it is written.
                TraceFile.WriteLine(System.DateTime.Now.Hour.ToString() + ":" + System.DateTime.Now.Minute.ToString() + ":" + System.DateTime.Now.Second.ToString() + "." + System.DateTime.Now.Millisecond.ToString() + "  " + trace);
                TraceFile.Flush();
            }
            catch
            {
            }
        }

        private long ConverSysTime()
        {
            // Returns milliseconds since local midnight and stores the reading in M2: 01:02:03.004
            // gives 3,600,000 + 120,000 + 3,000 + 4 = 3,723,004.
            M2 = System.DateTime.Now;   // recupère la date système
            long day, hours;
            day = M2.Day;
            hours = day * 3600000 * 24;
            day = M2.Hour;
            hours = day * 3600000;
            day = M2.Minute;
            hours += day * 60000;
            day = M2.Second;
            hours += day * 1000;
            day = M2.Millisecond;
            hours += day;
            return ((long)hours);
        }
        private long ConverSysTimeSave()
        {
            // Same count as ConverSysTime, but the reading is stored in M1.
            M1 = System.DateTime.Now;   // recupère la date système
            long day, hours;
            day = M1.Day;
            hours = day * 3600000 * 24;
            day = M1.Hour;
            hours = day * 3600000;
            day = M1.Minute;
            hours += day * 60000;
            day = M1.Second;
            hours += day * 1000;
            day = M1.Millisecond;
            hours += day;
            return ((long)hours);
        }

        /// <summary>
        /// Same milliseconds-since-midnight count, taken from a local DateTime and stored in no
        /// field.
        /// </summary>
        private long m_GetSysTime()
        {
            long day, hours;
            DateTime Batch=System.DateTime.Now;
            day = Batch.Day;
            hours = day * 3600000 * 24;
            day = Batch.Hour;
            hours = day * 3600000;
            day = Batch.Minute;
            hours += day * 60000;
            day = Batch.Second;
            hours += day * 1000;
            day = Batch.Millisecond;
            hours += day;
            return ((long)hours);
        }
        /// <summary>
        /// The same count for a given DateTime, so readings taken with the helpers above can be
        /// compared.
        /// </summary>
        private long m_ConvertTime(DateTime Now)
        {
            
            long day, hours;
            day = Now.Day;
            hours = day * 3600000 * 24;
            day = Now.Hour;
            hours = day * 3600000;
            day = Now.Minute;
            hours += day * 60000;
            day = Now.Second;
            hours += day * 1000;
            day = Now.Millisecond;
            hours += day;
            return ((long)hours);
        }
        #endregion
    }
}
