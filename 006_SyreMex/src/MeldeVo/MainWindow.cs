/*
 * Holds the state of the main acquisition window. This includes the Windows Forms controls for
 * camera listing, exposure, gain, black level, gamma, frame rate, binning, histogram, trigger
 * modes, recorded-file browsing and menus. It also includes fields for camera, image, display,
 * saving, timing, trigger-mode, dark-frame and focusing state. Several modes pair an InProgress
 * flag with a Thread field, and three AutoResetEvent fields let one thread wake a single waiter
 * per signal. Fields marked internal or public can be read and written by other classes in the
 * assembly. The Dispose override releases the components container before handing over to the Form
 * base class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SlimDX.Direct3D9;

using System.Threading;

using Microsoft.Win32;

using System.Management;

using System.Drawing.Printing;
using System.Net.Mail;
using System.Security.Cryptography;

using BaslerCS;
/// <summary>
/// Main window with the GUI and most of the logic.
/// </summary>

namespace MeldeVo
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Container released by Dispose when disposing is true, so anything added to it is
        /// disposed together with the form. It stays null unless assigned, which is why Dispose
        /// tests it before use.
        /// </summary>
        private System.ComponentModel.IContainer components;
        public void m_WriteException(string ExceptionText)
        {
        }
        /// <summary>
        /// Internal, so other classes in the assembly can write to this writer. Instance members of
        /// a plain TextWriter are not guaranteed thread-safe, so use from several threads needs
        /// TextWriter.Synchronized or a lock.
        /// </summary>
        internal TextWriter ExceptionLog;
        private Button b_GetCameras;
        /// <summary>
        /// The field has the same name as its type. C# resolves such a name by context, so both the
        /// TabControl field and the TabControl type stay usable inside this class.
        /// </summary>
        private TabControl TabControl;
        private TabPage Tab_Camera_Control;
        private ListView ListView_Camera_List;
        private ColumnHeader FriendlyName;
        private ColumnHeader Model;
        private ColumnHeader Serial;
        private CheckBox Stream_Preview_Checkbox;
        private GroupBox Camera_Control_Group;
        /// <summary>
        /// TrackBar.Value is an int that must lie between Minimum and Maximum; assigning a value
        /// outside that range throws ArgumentOutOfRangeException, so values typed into the matching
        /// input box need clamping before they reach the bar.
        /// </summary>
        private TrackBar Milliseconds_Trackbar;
        private GroupBox groupBox1;
        private TextBox Milliseconds_InputBox;
        private TrackBar Microseconds_Trackbar;
        /// <summary>
        /// With AutoCheck on, checking a RadioButton unchecks the other RadioButtons in the same
        /// parent container, so which group box each radio is added to decides which choices
        /// exclude each other.
        /// </summary>
        private RadioButton Millisecond_Radio;
        private RadioButton Microseconds_Radio;
        private TextBox Microseconds_InputBox;
        private GroupBox Gain_groupBox;
        private TrackBar Gain_Trackbar;
        private TextBox Gain_TextBox;
        private Label GainMinLabel;
        private Label GainMaxLabel;
        private Label ExpoMaxLabel;
        private Label ExpoMinLabel;
        private GroupBox groupBox3;
        private Label BlackMaxLabel;
        private Label BlackMinLabel;
        private Label BlackLabel;
        private TrackBar BlackTrackbar;
        private GroupBox Gamma_groupBox;
        private Label GammaMaxLabel;
        private Label GammaMinLabel;
        private Label GammaLabel;
        private TrackBar GammaTrackbar;
        private CheckBox GammaCheckBox;
        private GroupBox groupBox6;
        private Label ActualFPS_Label;
        private Label LimitFPS_Label;
        private Label label2;
        private Label label1;
        private TextBox FPS_Inputbox;
        private CheckBox FPSEnabledCheckbox;
        private GroupBox groupBox5;
        /// <summary>
        /// The 16-bit and 8-bit radios exclude each other only if they share a parent container;
        /// reading one Checked value is then enough to know the chosen depth.
        /// </summary>
        private RadioButton BPP16Radio;
        private RadioButton BPP8Radio;
        private GroupBox groupBox8;
        private TrackBar BinningY_Trackbar;
        private TrackBar BinningX_Trackbar;
        /// <summary>
        /// Pairs with Histogram_Bitmap below. A Bitmap shown in a PictureBox should not be disposed
        /// while the box still references it as its Image.
        /// </summary>
        private PictureBox Histogram_PictureBox;
        private Label MaxHisto_Label;
        private Label MinHisto_Label;
        private Label label6;
        private Label label5;
        private CheckBox Histogram_Checkbox;
        private TextBox HistogramRefreshRate_Textbox;
        private Label label7;
        private TabPage Tab_AcquisitionControl_;
        private PictureBox PictureBox;
        private GroupBox groupBox9;
        private RadioButton FormatTIFF_Radio;
        private RadioButton FormatAVI_Radio;
        private CheckBox StreamPreview2_Checkbox;
        private GroupBox TriggerModes_GroupBox;
        private RadioButton FreeRun_Radio;
        private GroupBox FreeRun_Group;
        private CheckBox FreerunLimit_Checkbox;
        private GroupBox Freerunlimit_Groupbox;
        private TextBox FreerunLimit_textbox;
        private Button FreerunStop_Button;
        private Button FreerunStart_Button;
        private ListBox FreeRunLimiterMode_Listbox;
        private Label FreerunImagesSaved_Label;
        private Button Directory_Button;
        private Label SaveFPS_Label;
        private Label label9;
        private Label FreeRunElapsedTime_Label;
        private Label label10;
        private GroupBox Timed_GroupBox;
        private Button Timed_Stop_Button;
        private Button Timed_Start_Button;
        private TextBox Timed_Repeat_Inputbox;
        private Label label16;
        private TextBox Timed_Pause_Inputbox;
        private Label label15;
        private TextBox Timed_duration_Inputbox;
        private Label t;
        private Label label14;
        private Label label13;
        private Label label12;
        private TextBox timed_seconds_inputbox;
        private TextBox Timed_Minutes_InputBox;
        private TextBox Timed_Hour_Inputbox;
        private Label label11;
        private RadioButton Timed_Radio;
        private Label TimedStatus_Label;
        private Label label17;
        private Label Timed_TimeCount_Label;
        private Label label18;
        private GroupBox Trigger_Group;
        private Button Trigger_Stop_Button;
        private Button Trigger_Start_Button;
        private TextBox Trigger_NumberImages_InputBox;
        private Label label19;
        private GroupBox groupBox10;
        private RadioButton Trigger_FallingEdge_Radio;
        private RadioButton Trigger_RisingEdge_Radio;
        private RadioButton Trigger_Radiobutton;
        private Label MedianHisto_Label;
        private Label label20;
        private RadioButton Detection_Radio;
        private GroupBox Detection_GroupBox;
        private Button DetectionStop_Button;
        private Button DetectionStart_button;
        private Label label23;
        private TextBox detectionChange_inputbox;
        private Label label22;
        private GroupBox groupBox11;
        private CheckBox DetectionMax_Checkbox;
        private CheckBox DetectionMedian_Checkbox;
        private CheckBox DetectionMinimum_Checkbox;
        private Label label21;
        private PictureBox Detection_PictureBox;
        private GroupBox HighPixel_GroupBox;
        private Label HighPixelsCount_Label;
        private Label label24;
        private TextBox HighPixel_Inputbox;
        private CheckBox HighPixel_Checkbox;
        private TextBox DetectionRecalibrateTimer_Inputbox;
        private Label label25;
        private Label CalibrationStatus_Label;
        private GroupBox Gravity_Group;
        private TextBox gravity_Textbox;
        private Label label27;
        private Label label26;
        private RadioButton Gravity_Radio;
        private Button GravityStop_Button;
        private Button GravityStart_Button;
        private Label GravityActual_Label;
        private CheckBox GravityInvert_Checkbox;
        private TextBox GravityThreshold_Textbox;
        private Label label28;
        private PictureBox PictureBox1;
        /// <summary>
        /// A third exposure scale beside the millisecond and microsecond bars. Like them it has its
        /// own radio button, and the same TrackBar range rule applies.
        /// </summary>
        private TrackBar Seconds_Trackbar;
        private RadioButton Seconds_Radio;
        private Label Seconds_Label;
        private Label DetectionCalibrationImages_Label;
        private Button darkframe_button;
        private Label DarkFrameCount_Label;
        private Label Reference_Max;
        private Label Reference_Med;
        private Label Reference_Min;
        private Label Last_Max;
        private Label Last_Med;
        private Label Last_Min;
        private Label label32;
        private Label label31;
        private Label Min;
        private Label label30;
        private Label label29;
        private Label NextRecalibrate_Label;
        private Label label33;
        private TextBox DetectionHighPixelThreshold_Inputbox;
        private Label label34;
        private CheckBox GravityFast_Checkbox;
        private Label label8;
        private CheckBox Focus_Checkbox;
        private GroupBox groupBox12;
        private CheckBox Focus_Threshold_Checkbox;
        private CheckBox Gravity_ViewThreshold_Checkbox;
        private TrackBar FocusSensitivity_trackbar;
        private RadioButton GNK_radio;
        private TabPage GNKBrowserTab;
        private Button Opengnk_Button;
        /// <summary>
        /// ShowDialog returns DialogResult.OK only when the user picks a file; FileName is
        /// meaningful only in that case.
        /// </summary>
        private OpenFileDialog OpenGNK_Dialog;
        private Label label35;
        private Label label36;
        private Label gnkFilename_label;
        private Label GNKFormat_label;
        private Label GNKHeight_Label;
        private Label GNKWidth_Label;
        private Label label39;
        private Label label38;
        private Label label37;
        private Label GNKNumberFrames_Label;
        private GroupBox GNKBrowser_Group;
        private GroupBox groupBox13;
        private Label GNKBrowserFrameNumber_Label;
        private TrackBar GNKBrowser_Trackbar;
        private Label GNKBrowserDateTime_Label;
        private Label GNKDuration_Label;
        private Label label40;
        private Button GNKSaveToTiff_Button;
        private ProgressBar GNKProgressBar;
        private CheckBox GNKRepartition_Checkbox;
        private CheckBox GNKGravity;
        private CheckBox GNKDetectionHigh;
        private CheckBox GNKDetectionMax;
        private CheckBox GNKDetectionMedian;
        private CheckBox GNK_DetectionMin;
        private Label Bandwidth_Label;
        private Label label41;
        /// <summary>
        /// Public, unlike the other controls, so code outside this class can reach it. A WinForms
        /// control must still be changed on the thread that created it, through Invoke or
        /// BeginInvoke when called from a worker thread.
        /// </summary>
        public Label LostFrames_Label;
        private Label label43;
        private Button LicenceButton;
        private TabControl Triggers_Tab;
        private TabPage StandardTrigger_Tab;
        private TabPage SmartTriggers_Tab;
        private Button GNKExtractTimeStamps_Button;
        private Button Full_Screen_Button;
        private CheckBox AutoExposure_Checkbox;
        private CheckBox ForceMono12_Checkbox;
        private CheckBox Detection_ViewMinMax_Checkbox;
        private CheckBox GNKEntropy;
        private TabPage SmartTriggers2_Tab;
        private GroupBox Entropy_Group;
        private Button EntropyStart_Button;
        private RadioButton Entropy_Radio;
        private CheckBox EntropyShowPixel_Checkbox;
        private Label EntropyActualCount_Label;
        private Label EntropyCalibrationStatus_Label;
        private Label label45;
        private Label label44;
        private Label label42;
        private Button EntropyStop_Button;
        private TextBox EntropyPixelChangeThreshold_Input;
        private TextBox EntropyNoiseThreshold_Input;
        private Button CameraSelection_Button;
        private CheckBox TAOI_Checkbox;
        private Button GPS_Button;
        private Label Latitude_Label;
        private Label Longitude_Label;
        private Label Altitude_Label;
        private Label AltitudeValue_Label;
        private Label LongValue_Label;
        private Label LatValue_Label;
        private Label Alt_Label;
        private Label Long_Label;
        private Label Lat_Label;
        private Label Localization_Label;
        private Button GPXExtract_Button;
        private Button Google_Earth_Button;
        private GroupBox LensData_Groupbox;
        private Label Ruler_Label;
        private Label PixelSize_Label;
        private Label Distance_Label;
        private Label Focal_Label;
        private Label label49;
        private Label label48;
        private Label label47;
        private Label label46;
        private Label RulerScale_Label;
        private CheckBox Entropy_SaveReference_Checkbox;
        private Label GainExplicit_Label;
        private Label Binning_Label;
        private CheckBox IDSRollingshutter_checkbox;
        private Button CancelAoI_Button;
        private Button CancelTAoI_Button;
        private TabPage Photometry_Tab;
        private GroupBox Photometry_Group;
        private Button Photometry_Stop_Button;
        private Button Photometry_Start_Button;
        private RadioButton Photometry_Radio;
        private Label label50;
        private Label StarNumber_Label;
        private Label PhotometryMedian_Label;
        private Label label51;
        private Label photometryThreshold_Label;
        private Label label53;
        private Label label52;
        private TrackBar Photometry_MultTrackbar;
        private Label photometryMultiplier_Label;
        private RadioButton SER_Radio;
        private CheckBox LogModeGain_Checkbox;
        private TextBox PhotometryThreshold_Input;
        private Label label54;
        private CheckBox GainBoost_Checkbox;
        private CheckBox IDSAlternate_Timing_Checkbox;
        private MenuStrip MainMenu_Menu;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openCameraConfigurationToolStripMenuItem;
        private ToolStripMenuItem saveCameraConfigurationToolStripMenuItem;
        private ToolStripMenuItem optionToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem licenseManagerToolStripMenuItem;
        private ToolStripMenuItem gPSToolStripMenuItem;
        private CheckBox EntropyFocusMode_Checkbox;
        private Button IDSGetPixelClock_Button;
        private ToolStripMenuItem zoomToolStripMenuItem;
        private ToolStripMenuItem Zoom25_Menu;
        private ToolStripMenuItem zoom50_Menu;
        private ToolStripMenuItem Zoom100_Menu;
        private ToolStripMenuItem zoom200_Menu;
        private Button DCD_Resync_Button;
        private OpenFileDialog OpenSTPDialog;
        /// <summary>
        /// SelectedPath is valid only after ShowDialog returns DialogResult.OK.
        /// </summary>
        private FolderBrowserDialog folderBrowserDialog;
        private CheckBox Stacking_Checkbox;
        private Label Imagestacking_Imagenumber_label;
        private Label Imagestackingtext_Label;
        private ToolStripMenuItem aboutToolStripMenuItem1;
        private Label SensorGainValue_label;
        private Label SensorGain_label;
        private TrackBar SensorGain_trackBar;
        private ToolStripMenuItem updateToolStripMenuItem;
        private Label Directory_label;
        private CheckBox ShowBlackref_checkBox;
        private Label IDSBlackValue_label;
        private TrackBar IDS_BlackTrackbar_trackBar;
        private Button Palette_button;
        private Label Status_Parameters;
        private Label Status_parameters2;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem reticleToolStripMenuItem;
        private CheckBox LineAnalysis_checkBox;
        private GroupBox EntropyMode_groupBox;
        private RadioButton Entropy_Previous_frame_mode_radioButton;
        private RadioButton Entropy_ReferenceMode_radioButton;
        private ToolStripMenuItem openSolnovoConfigurationToolStripMenuItem;
        private ToolStripMenuItem saveSolnovoConfigurationToolStripMenuItem;
        /// <summary>
        /// Fully qualified because System.Threading, also imported here, defines its own Timer. A
        /// Windows Forms timer raises Tick on the UI thread, so its handler can touch controls
        /// directly but blocks the UI while it runs.
        /// </summary>
        private System.Windows.Forms.Timer US_timer;
        private ToolStripSeparator toolStripSeparator2;
        private CheckBox HistogramLogMode_checkBox;
        private ToolStripMenuItem deleteLicenseKeysToolStripMenuItem;
        private CustomPanel Display_Panel;
        private PictureBoxSlimDX PictureBoxDx;
        private Label Zoom_label;
        private ToolStripMenuItem cameraControlToolStripMenuItem;
        private ToolStripMenuItem setFanToolStripMenuItem;
        private ToolStripMenuItem offToolStripMenuItem;
        private ToolStripMenuItem lowToolStripMenuItem;
        private ToolStripMenuItem onToolStripMenuItem;
        private ToolStripMenuItem setTempToolStripMenuItem;
        private Label Probe_label;
        private Label label3;
        private Label GNKProbe_label;
        private Label label4;
        private GPS_Window GPS;  // GPS window
        private GPX gpx; // GPX class to create a GPX file
        private Update Updater;  //update class
        private StarAnalysis StarClass;  //Star analysis class
        private Timestamping Timestamp; // timestamping class
        //GPS parameters
        private byte GPS_Available;
        /// <summary>
        /// Three string fields declared together. Each is null until assigned, so code that formats
        /// or displays them must handle null.
        /// </summary>
        private string Latitude, Longitude, Altitude;

        // Camera Class
        private GenCamera Cameras;
        /// <summary>
        /// String field, null until assigned.
        /// </summary>
        private string Camera_Supplier;

        //ImageClass
        private ImageCam image;

        // Image display

        // SlimDX display parameters
        private Bitmap m_bitmap;
        private Bitmap m_bitmapZoom;
        private Bitmap Histogram_Bitmap;
        private bool IsGrabActive;
        internal bool GrabImageThreadActive;
        /// <summary>
        /// volatile makes each read of the reference see the latest write from any thread, but it
        /// covers only the reference. The Bitmap's pixels are not protected, and GDI+ throws when
        /// two threads use one Bitmap at once.
        /// </summary>
        private volatile Bitmap bmp;
        private bool HotPixelCorrection;
        private bool FixedPatternCorrection;  // reserved to 1024*1280 images

        // General camera parameters
        private AutoResetEvent DisplayEvent;  //thread event used to trigger the display
        private Thread DisplayThread; // Display thread
        private bool StreamPreviewStatus;   // boolean to set the drawing event to display only one image
        private bool PreviewInProgress;

        private int Palette;

        private bool Overlapping; // 0 no overlapping, 1 keep if only one is detected, zero if both are detected. Used for morphomteric experiment.
        /// <summary>
        /// Null until an instance is created and assigned.
        /// </summary>
        private CameraOptions CamOptionWindows;

        //Ultra sonic loading parameters
        private bool USLoadCameraConfigFile;
        private bool USLoadDefaultConfigFile;
        private bool USOpenFirstCam;
        private int USTriggerModeOnStart;
        private bool USAutolaunchGrab;
        /// <summary>
        /// Clock optimal setting
        /// </summary>
        private Thread GetOptimalClockThread;

        private ClockOptimizationReadyEventHandler bo;

        //Internal video Display Variables
        private DateTime M1;
        private DateTime M2;
        private long T0;  //variable used for timings
        private long T0Save;  //Variable used for timings.

        //Dispaly refresh variables
        private int Refresh_histogram_frequency;
        private long StartTime;   // video acquisition starttime

        // Stats variables

        private long FreeRun_ElapsedTime;
        private int LapseNoAcquisition;
        private long Lapse_Last_Acquisition_Time;

        /// <summary>
        /// A float keeps about seven significant digits, which is ample for a frame rate.
        /// </summary>
        private float fps;

        private long DisplayRefreshLastRefresh;
        /// <summary>
        /// The explicit false equals the default a bool field gets anyway. Field initializers run
        /// before the constructor body.
        /// </summary>
        private bool DisplayBool = false;

        //Histogram variables
        private int MinHisto;  // lowest value in image package
        private int MaxHisto;  // highest value in image package
        private int MoyenneHisto;  // Average pixel value in image package
        private int Histomediane;

        /// <summary>
        /// Null until an array is allocated; its Length fixes how many histogram bins can be
        /// indexed.
        /// </summary>
        private int[] Histogram;   // Histogram
        private int HistoValeurMax;  // Highest value of all values within the histogram bar in histogram
        private int DetectionHistovaleurMax;
        private int HistoCount;

        /// <summary>
        /// A float, so fractional delays survive, unlike the int refresh frequency.
        /// </summary>
        private float Delai_depuis_refresh_histogram;
        private int count;  // used to count the number of images resized to show the hi res. only show the loaded files in the list.

        private double average;
        private bool ShowHorizontalLine;

        /// <summary>
        /// Both scan arrays are null until allocated; indexes must stay below their Length or an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        private int[] Linescan;  //linescans
        private int[] Columnscan;
        private int LinescanLine;  // line used for linescan
        private int Columnscanline;
        private int ProbeValue;

        private bool Reticle_Metric;  // Show metric unit and mm instead of pixels and
        /// <summary>
        /// Both values are float, so fractional sampling and spacing are kept.
        /// </summary>
        private float DigitalSampling;
        private float reticle_Spacing;  // reticle spacing if using a metric scale

        //Discord and saving variables
        private bool SavingInProgress;
        private bool TriggerInProgress;

        // file variables
        private bool AVI_File_Opened;   // an avi file has been opened
        private string NomDeFichier; // file name 
        private int ImageSaved;   //number of images saved as hi res.
        private bool Tiff_Directory_Exists;

        //Display threads
        protected Thread StatDisplay = null;  //  status display thread

        /// <summary>
        /// The license flag is false until assigned.
        /// </summary>
        private bool Licensed;
        /// <summary>
        /// Internal, so another class in the assembly can switch tracing and share TraceFile; the
        /// same TextWriter threading rule as ExceptionLog applies.
        /// </summary>
        internal bool TraceOn;
        internal TextWriter TraceFile;
        /// <summary>
        /// Focal distance and length are ints, while PixelSize is a float and so can hold sub-unit
        /// sizes.
        /// </summary>
        private int FocalizationDistance;
        private int FocalLength;
        private float PixelSize;
        private bool ImageReady;
        private bool RunInProgress;
        /// <summary>
        /// Public, so code outside this class can read or change it.
        /// </summary>
        public bool FullScreenInProgress;
        protected Thread ImageSaveThread;
        private int SavedLostFrames;
        /// <summary>
        /// A double, unlike the int frame counters around it.
        /// </summary>
        private double Bandwidth;
        private int FrameCount;
        private bool Backoff;

        // Trigger Class
        private bool TriggerOutOnImageSaved;  //Using an ouput of the trigger card when image has been saved on the hard drive
        private bool TriggerOutOnTimer;  // output out on timer
        private int TriggerOutOnTimerDelay;  // timer out delay
        private int TriggerOutOnTimerDuration; // timer out duration, only used if timeroutontimer is on
        private int TAIOX;  // Topology of the AOI selected for transfer only when alt pressed
        private int TAOIY;  //
        private int TAOIStride;
        private int TAOIcount;
        /// <summary>
        /// A long, so its range reaches about 9.2e18, beyond the int range of the neighbouring AOI
        /// fields.
        /// </summary>
        private long TAOMax;
        private bool bHaveMouse;  // define mouse interaction

        /// <summary>
        /// Both offsets are 0 until assigned, which leaves coordinates unshifted.
        /// </summary>
        private int AOISelectionOffsetX;  // offset introduced by the DCD system
        private int AOISelectionOffsetY;  // same

        //GNK binary file
        private gnk GNK;
        private bool GNK_InProgress;
        /// <summary>
        /// Null until a conversion thread is created. The same one-Start-per-Thread rule applies as
        /// for GetOptimalClockThread.
        /// </summary>
        protected Thread GNKConvertToTiff = null;
        private int GNKRepartitionValeurMax;
        private bool GNKRepartitionInProgress;
        private bool GNKRepartitionready;
        /// <summary>
        /// Both are long, so tick or time values wider than int fit.
        /// </summary>
        private long debut;
        private long fin;
        private int GNKRepartitionInprogressIndex;
        /// <summary>
        /// A byte, limited to 0 to 255.
        /// </summary>
        private byte GNKacquisitionSource;

        //SER file
        private SER ser;
        private bool SER_InProgress;

        //Dark frame
        internal int[] darkframe;
        private int Darkcount;
        private bool Darkinprogress;
        private bool Darkexists;

        // Gravity display

        private Bitmap GravityBMP;
        private Bitmap PhotometryBMP;
        private Bitmap FocusBMP;
        private Bitmap FocusBMP1;
        private Bitmap FocusBMPZoom;
        private Bitmap FocusBMPZoom1;
        private Bitmap GravityBMPZoom;
        /// <summary>
        /// Null until allocated, like the other buffers here.
        /// </summary>
        private byte[] OverlayBuffer;
        /// <summary>
        /// A Graphics tied to a Bitmap must be disposed before that Bitmap. One Graphics is not
        /// safe to use from two threads at once.
        /// </summary>
        private Graphics FocusGraph;
        private Graphics FocusGraphZoom;


        /// <summary>
        /// A separate field from ImageReady declared earlier. The two names differ only by the
        /// underscore, so each read or write must pick the intended one.
        /// </summary>
        private bool Image_Ready;
        /// <summary>
        /// Same AutoResetEvent rule as DisplayEvent: one Set wakes one waiter, and Set calls made
        /// before a wait do not add up.
        /// </summary>
        private AutoResetEvent SaveEvent;

        //Timed variables
        private int Timed_Start_Hours;  //hour
        private int Timed_Start_Minutes; //minutes
        private int Timed_Start_Seconds; // seconds

        private int Timed_Repeat; // number of time this timed sequence is repeated
        /// <summary>
        /// A long, while Timed_Pause is an int, though the comments give both in seconds.
        /// </summary>
        private long Timed_Duration; // duration of the timed thread in seconds
        private int Timed_Pause; // pause time between repeat in seconds.
        private bool TimedInProgress;
        protected Thread TimedThread = null; // timed tread
        private long SequenceStartTime;
        private long SequenceEnd;
        private long NextSequenceStartTime;
        private int SequenceNumber; // timed sequence numb
        /// <summary>
        /// Inside this class an unqualified Now means this field, not DateTime.Now. The current
        /// time needs the DateTime.Now form, and the field holds default(DateTime) until assigned.
        /// </summary>
        private DateTime Now;  // used for timed trigger

        // trigger variables
        private uint Trigger_ImageCount;  // field containing image count for trigger thread.
        private bool Trigger_Mode; //  0 if int., 1 if ext. Trigger 

        //special mode Detection trigger
        private int DetectionReferenceImageCount;
        private int DetectionMoyenneReference;  // reference average
        private int DetectionMinReference; // reference low
        private int DetectionMaxReference; // reference high
        private int DetectionMin;  //mini actual
        private int DetectionMax;  // maxi actual
        private int DetectionMedian; // Actual intensity
        private bool DetectionInProgress;
        private int HighPixels;  // High pixels
        private int HighPixelReference;  // High pixel ref;
        /// <summary>
        /// Both timer fields are long, so tick-based values fit.
        /// </summary>
        private long RecalibrateTimer; // Recalibration timer;
        private long RecalibrateT0;  // last recalibrate
        private int DetectionSeuilPixelsChauds;  // Threshold of hilhg pixels
        private int DetectionSeuilPixelsChaudsreference;

        //special mode Gravity Trigger
        private int GravityX;
        private int GravityReferenceX;
        private int GravityY;
        private int GravityReferenceY;
        private bool GravityInProgress;
        private bool GravityReferenceAcquired;
        /// <summary>
        /// int sums like these carry the same 2,147,483,647 ceiling as the detection fields.
        /// </summary>
        private int PoidsX;  //  sum of weights 
        private int PoidsY;  // sim of Weights
        private int GravityDistance;  //  Sum of distance
        private int GravityInvert;  // set to 1 when inversion is desired
        private int GravityDistanceActual;
        /// <summary>
        /// Protected and initialized to null, like the other mode threads.
        /// </summary>
        protected Thread GravityThread = null; // gravity thread
        private bool GravityNewImage;

        // Entropy
        private int EntropyReferenceImageCount;// Number of image per entropy reference sample
        private int EntropyThreshold;
        private int EntropyNoiseThreshold;
        private int EntropyCurrentCount; // Sum of current entr
        private int EntropyReferenceCount; // Entropy Reference sum.
        private bool EntropyReferenceAcquired;  // Entropy Reference acquired
        private bool EntropyInProgress;
        /// <summary>
        /// Null until a reference image is stored; its length must match the frame it is compared
        /// with.
        /// </summary>
        private int[] EntropyReferenceImage;  // entropy reference image

        //Photometry
        private bool PhotometryInProgress;
        /// <summary>
        /// A third AutoResetEvent, following the same release-one-waiter rule as DisplayEvent and
        /// SaveEvent.
        /// </summary>
        private AutoResetEvent AutoEvent;
        protected Thread PhotometryThread = null; // photometry thread
        private bool HistomedianCalculated;  // histofirst acquired
        private int PhotometryReferenceHistoMediane;  // Reference histo diane
        private int PhotometryStarNumber;  // Actual star number above the threshold
        private bool PhotometryDisplayBool; // manages star rectangle displays

        // Focusing variables
        private int FocusMax;
        /// <summary>
        /// Null until allocated. FocusMaximageindex must stay below its Length when used as an
        /// index.
        /// </summary>
        private int[] FocusMaximage;  // maximum of image
        private int focusmaximage;
        private int FocusMaximageindex;  //index used to calculate mean max.
        /// <summary>
        /// A bool array, so each entry is false until set.
        /// </summary>
        private bool[] focus_threshold;  //Detects if frame well enough focused.
        protected Thread FocusThread = null;
        private bool FocusInProgress;   // Flags for focus thread.
        private bool ViewThresholdChecked;
        private bool FocusMode;  //double mode

        /// <summary>
        /// Null until a buffer is allocated.
        /// </summary>
        private byte[] oldbuffer;  //image buffer;
        private bool FlagNextImageReady;

        //Thread variables
        public bool IsAoI;
        public AoI_Window.Parameters AoIParams;
        /// <summary>
        /// Null until a stacking object is assigned; ImageStackingEnabled is false by default.
        /// </summary>
        private Image_Stacking ImageStacking;
        private bool ImageStackingEnabled;

        /// <summary>
        /// disposing is true when called through Dispose() and false from a finalizer. Managed
        /// objects such as the container are released only in the first case, because during
        /// finalization they may already be collected.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components stays null when nothing was ever added to it, so the check avoids a
            // NullReferenceException.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs in both cases so that Form releases its own window handle and resources.
            base.Dispose(disposing);
        }

    }
}
