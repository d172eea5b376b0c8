// The controls of the main window and their layout: the designer half of MainWindow, whose
// fields, constructor and methods live in the other MainWindow partial files.
namespace SyreMex
{
    partial class MainWindow
    {
        /// <summary>
        /// Built as the first step of InitializeComponent; Ephemeris_timer is constructed with this
        /// container, so the timer is registered in it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// First of four row toggles on the Sequence tab, one beside each Line_panel row at y 32,
        /// 64, 96 and 128; each is 22 pixels wide with empty text, so only the check square shows.
        /// </summary>
        private System.Windows.Forms.CheckBox Activate_checkBox1;
        private System.Windows.Forms.CheckBox Activate_checkBox2;
        private System.Windows.Forms.CheckBox Activate_checkBox3;
        private System.Windows.Forms.CheckBox Activate_checkBox4;
        private System.Windows.Forms.Label ActualFPS_Label;
        private System.Windows.Forms.CheckBox ADC_checkBox;
        private System.Windows.Forms.CheckBox AdditionnalBoolFeature1_Checkbox;
        private System.Windows.Forms.ToolStripMenuItem alignementOptiqueToolStripMenuItem;
        private System.Windows.Forms.Label Alt_label;
        private System.Windows.Forms.CheckBox Autocenter_checkBox;
        private System.Windows.Forms.CheckBox AutoExposure_Checkbox;
        private System.Windows.Forms.Button Autofocus_button;
        private System.Windows.Forms.CheckBox Autoguide_checkBox;
        private System.Windows.Forms.Button AutoStart_button;
        private System.Windows.Forms.Label Az_label;
        private System.Windows.Forms.Button b_GetCameras;
        private System.Windows.Forms.Label Bandwidth_Label;
        /// <summary>
        /// Bin_comboBox1 to 4 are drop-down lists holding "1" to "4"; no index is set here, so each
        /// starts with no selection.
        /// </summary>
        private System.Windows.Forms.ComboBox Bin_comboBox1;
        private System.Windows.Forms.ComboBox Bin_comboBox2;
        private System.Windows.Forms.ComboBox Bin_comboBox3;
        private System.Windows.Forms.ComboBox Bin_comboBox4;
        private System.Windows.Forms.CheckBox Binning_checkBox;
        private System.Windows.Forms.Label Binning_Label;
        /// <summary>
        /// The Exp, Gain, Gamma, Black and Clock boxes 1 to 4 are the value cells of the four
        /// sequence rows; they are children of their Line_panel, so their Locations are relative to
        /// that panel, not to the tab page.
        /// </summary>
        private System.Windows.Forms.TextBox Black_textBox1;
        private System.Windows.Forms.TextBox Black_textBox2;
        private System.Windows.Forms.TextBox Black_textBox3;
        private System.Windows.Forms.TextBox Black_textBox4;
        private System.Windows.Forms.Label BlackLabel;
        private System.Windows.Forms.TrackBar BlackTrackbar;
        private System.Windows.Forms.Label BufferSize_label;
        private System.Windows.Forms.Button CalculateFocal_button;
        private System.Windows.Forms.Button CancelAoI_Button;
        private System.Windows.Forms.Button CancelTAoI_Button;
        private System.Windows.Forms.ToolStripMenuItem chooseFilterwheelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem chooseFocuserToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem chooseMountToolStripMenuItem;
        private System.Windows.Forms.TextBox Clock_textBox1;
        private System.Windows.Forms.TextBox Clock_textBox2;
        private System.Windows.Forms.TextBox Clock_textBox3;
        private System.Windows.Forms.TextBox Clock_textBox4;
        private System.Windows.Forms.Label ColorDisplayGain_label;
        /// <summary>
        /// Range 1 to 10 starting at 1, which matches the "1" that ColorDisplayGain_label starts
        /// with.
        /// </summary>
        private System.Windows.Forms.TrackBar ColorDisplayGain_trackBar;
        private System.Windows.Forms.ToolStripMenuItem connectFilterwheelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectFocuserToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectMountToolStripMenuItem;
        private System.Windows.Forms.Button CopyToSequence_Button;
        private System.Windows.Forms.Button darkframe_button;
        private System.Windows.Forms.Label DarkFrameCount_Label;
        private System.Windows.Forms.CheckBox Debayer_checkBox;
        /// <summary>
        /// HideSelection is false, so the chosen camera stays highlighted after focus leaves the
        /// list.
        /// </summary>
        private System.Windows.Forms.ListView deviceListView;
        private System.Windows.Forms.Button Directory_Button;
        private System.Windows.Forms.Label DirectoryName_label;
        private System.Windows.Forms.Label DiskFreeSpace_label;
        /// <summary>
        /// Holds both PictureBox and PictureBoxDx at the same origin; AutoScroll lets the panel
        /// scroll when a child is larger than its visible 774 by 752 area.
        /// </summary>
        private CustomPanel Display_Panel;
        private System.Windows.Forms.GroupBox DisplayColorGain_groupBox;
        private System.Windows.Forms.CheckBox EntropyFocusMode_Checkbox;
        /// <summary>
        /// Details view with Parameter (260) and Value (160) columns, using 420 of its 440 pixels;
        /// FullRowSelect highlights whole rows.
        /// </summary>
        private System.Windows.Forms.ListView Ephemeris_Listview;
        private System.Windows.Forms.ComboBox Ephemeris_ObjectcomboBox;
        /// <summary>
        /// Ticks every 1000 ms on the UI thread and is enabled from construction, so
        /// Ephemeris_timer_Tick runs whether or not the Ephemeris tab is shown.
        /// </summary>
        private System.Windows.Forms.Timer Ephemeris_timer;
        private System.Windows.Forms.ComboBox EphemerisBarlow_comboBox;
        /// <summary>
        /// EphemerisDiameter_Input and EphemerisFD_Input are read-only, so they show values but
        /// take no typing.
        /// </summary>
        private System.Windows.Forms.TextBox EphemerisDiameter_Input;
        private System.Windows.Forms.TextBox EphemerisFD_Input;
        private System.Windows.Forms.TextBox Exp_textBox1;
        private System.Windows.Forms.TextBox Exp_textBox2;
        private System.Windows.Forms.TextBox Exp_textBox3;
        private System.Windows.Forms.TextBox Exp_textBox4;
        private System.Windows.Forms.Label ExpoMaxLabel;
        private System.Windows.Forms.Label ExpoMinLabel;
        private System.Windows.Forms.Label FIFO_label;
        private System.Windows.Forms.ProgressBar FIFO_progressBar;
        /// <summary>
        /// Filter_comboBox1 to 4 and MainFilter_comboBox are drop-down lists with no items added
        /// here, so their entries must be filled in before anything can be chosen.
        /// </summary>
        private System.Windows.Forms.ComboBox Filter_comboBox1;
        private System.Windows.Forms.ComboBox Filter_comboBox2;
        private System.Windows.Forms.ComboBox Filter_comboBox3;
        private System.Windows.Forms.ComboBox Filter_comboBox4;
        private System.Windows.Forms.CheckBox Focus_Checkbox;
        private System.Windows.Forms.CheckBox Focus_Threshold_Checkbox;
        private System.Windows.Forms.TextBox Focuser_textBox;
        private System.Windows.Forms.ToolStripMenuItem focuserJogWindowToolStripMenuItem;
        private System.Windows.Forms.Button FocuserMoveTo_button1;
        private System.Windows.Forms.Label FocuserPos_Label;
        private System.Windows.Forms.Label FocuserTemp_Label;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.RadioButton FormatADV_radio;
        private System.Windows.Forms.RadioButton FormatAVI_Radio;
        private System.Windows.Forms.RadioButton FormatTIFF_Radio;
        private System.Windows.Forms.GroupBox FreeRun_Group;
        private System.Windows.Forms.Label FreeRunElapsedTime_Label;
        private System.Windows.Forms.Label FreerunImagesSaved_Label;
        private System.Windows.Forms.CheckBox FreerunLimit_Checkbox;
        /// <summary>
        /// Created disabled; a disabled container disables its children, so FreerunLimit_textbox
        /// and FreeRunLimiterMode_Listbox stay inert until this group is enabled.
        /// </summary>
        private System.Windows.Forms.GroupBox Freerunlimit_Groupbox;
        private System.Windows.Forms.TextBox FreerunLimit_textbox;
        /// <summary>
        /// Offers "Seconds" and "Images" with nothing selected, so SelectedIndex is -1 until a
        /// choice is made.
        /// </summary>
        private System.Windows.Forms.ListBox FreeRunLimiterMode_Listbox;
        private System.Windows.Forms.Button FreerunStart_Button;
        private System.Windows.Forms.Button FreerunStop_Button;
        private System.Windows.Forms.TextBox Gain_TextBox;
        private System.Windows.Forms.TextBox Gain_textBox1;
        private System.Windows.Forms.TextBox Gain_textBox2;
        private System.Windows.Forms.TextBox Gain_textBox3;
        private System.Windows.Forms.TextBox Gain_textBox4;
        private System.Windows.Forms.TrackBar Gain_Trackbar;
        private System.Windows.Forms.TextBox Gamma_textBox1;
        private System.Windows.Forms.TextBox Gamma_textBox2;
        private System.Windows.Forms.TextBox Gamma_textBox3;
        private System.Windows.Forms.TextBox Gamma_textBox4;
        private System.Windows.Forms.CheckBox GammaCheckBox;
        private System.Windows.Forms.Label GammaLabel;
        private System.Windows.Forms.Label GammaMaxLabel;
        private System.Windows.Forms.Label GammaMinLabel;
        private System.Windows.Forms.TrackBar GammaTrackbar;
        private System.Windows.Forms.RadioButton GNK_radio;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox12;
        private System.Windows.Forms.PictureBox Histogram2_PictureBox;
        private System.Windows.Forms.PictureBox Histogram_PictureBox;
        private System.Windows.Forms.CheckBox HistogramLogMode_checkBox;
        private System.Windows.Forms.CheckBox HWTrigger_checkBox;
        private System.Windows.Forms.TrackBar IDS_BlackTrackbar_trackBar;
        private System.Windows.Forms.Label IDSBlack_label;
        private System.Windows.Forms.Label IDSBlackValue_label;
        private System.Windows.Forms.CheckBox IDSRollingshutter_checkbox;
        private System.Windows.Forms.Label Imagestackingtext_Label;
        /// <summary>
        /// Line_panel1 to 4 are 420 by 30 rows stacked 32 pixels apart; header captions line up
        /// because each panel sits at x 32, so the Exp cell at panel x 96 lands at tab x 128, where
        /// caption23 "Exp (ms)" is.
        /// </summary>
        private System.Windows.Forms.Panel Line_panel1;
        private System.Windows.Forms.Panel Line_panel2;
        private System.Windows.Forms.Panel Line_panel3;
        private System.Windows.Forms.Panel Line_panel4;
        private System.Windows.Forms.CheckBox LineAnalysis_checkBox;
        private System.Windows.Forms.CheckBox LogModeGain_Checkbox;
        private System.Windows.Forms.Label LostFrames_Label;
        private System.Windows.Forms.ComboBox MainFilter_comboBox;
        private System.Windows.Forms.Label MaxHisto_Label;
        private System.Windows.Forms.TextBox Microseconds_InputBox;
        /// <summary>
        /// The µs, ms and s radios share one group box, so checking one unchecks the others; all
        /// three use ExposureUnit_Radio_CheckedChanged, which runs twice per switch, once for the
        /// radio losing its check and once for the one gaining it.
        /// </summary>
        private System.Windows.Forms.RadioButton Microseconds_Radio;
        private System.Windows.Forms.TrackBar Microseconds_Trackbar;
        private System.Windows.Forms.RadioButton Millisecond_Radio;
        private System.Windows.Forms.TextBox Milliseconds_InputBox;
        private System.Windows.Forms.TrackBar Milliseconds_Trackbar;
        private System.Windows.Forms.Label MinHisto_Label;
        private System.Windows.Forms.CheckBox MosaicHelper_checkBox;
        /// <summary>
        /// This item and saveCameraConfigurationToolStripMenuItem start disabled, so neither can be
        /// clicked until they are enabled.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem openCameraConfigurationToolStripMenuItem;
        private System.Windows.Forms.ComboBox OpticsSelection_comboBox;
        private System.Windows.Forms.Button Palette_button;
        /// <summary>
        /// A CheckBox drawn as a button, so it stays pressed while checked and each press flips the
        /// state Pause_Button_CheckedChanged sees; created disabled.
        /// </summary>
        private System.Windows.Forms.CheckBox Pause_Button;
        /// <summary>
        /// 640 by 480 with StretchImage, so an image is scaled to the box size; it is also the
        /// parent of PictureBox1.
        /// </summary>
        private System.Windows.Forms.PictureBox PictureBox;
        /// <summary>
        /// Added to PictureBox.Controls rather than Display_Panel; a Transparent back colour in
        /// WinForms shows the parent's painting, so PictureBox's image shows through this overlay
        /// while it takes its own mouse events.
        /// </summary>
        private System.Windows.Forms.PictureBox PictureBox1;
        /// <summary>
        /// Starts hidden at the same place and size as PictureBox, with its own mouse, wheel and
        /// hover handlers.
        /// </summary>
        private PictureBoxSlimDX PictureBoxDx;
        private System.Windows.Forms.CheckBox PixelDepth_checkBox;
        private System.Windows.Forms.ComboBox PresetAoI_comboBox;
        private System.Windows.Forms.Label RAM_label;
        private System.Windows.Forms.Label RAMlabel_label;
        /// <summary>
        /// CheckOnClick makes each click flip the item's Checked state.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem reticleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveCameraConfigurationToolStripMenuItem;
        private System.Windows.Forms.Label SaveFPS_Label;
        private System.Windows.Forms.Label Seconds_Label;
        private System.Windows.Forms.RadioButton Seconds_Radio;
        /// <summary>
        /// Range 1 to 60 starting at 1; TrackBars given no range here, such as Gain_Trackbar or the
        /// STF bars, keep the default 0 to 10.
        /// </summary>
        private System.Windows.Forms.TrackBar Seconds_Trackbar;
        /// <summary>
        /// Multiline, read-only and vertically scrollable, so sequence status text can be shown and
        /// scrolled but not edited.
        /// </summary>
        private System.Windows.Forms.TextBox Seq_Status_TextBox;
        private System.Windows.Forms.TextBox Sequence_DelayBetweenFilters_Textbox;
        private System.Windows.Forms.TextBox Sequence_DelayBetweenSequence_Textbox;
        private System.Windows.Forms.TextBox Sequence_Repetition_Textbox;
        private System.Windows.Forms.Button Sequence_Start_Button;
        private System.Windows.Forms.Button SequenceLoad_Button;
        private System.Windows.Forms.Button SequenceSave_Button;
        private System.Windows.Forms.Button SequenceStop_Button;
        /// <summary>
        /// The TIFF, AVI, SER, GNK and ADV radios share Format_groupBox and exclude each other;
        /// each has its own CheckedChanged handler, which also fires when that radio is unchecked.
        /// </summary>
        private System.Windows.Forms.RadioButton SER_Radio;
        private System.Windows.Forms.CheckBox SEROptionsIsFlat_Checkbox;
        private System.Windows.Forms.CheckBox SEROptionsIsOffset_checkBox;
        private System.Windows.Forms.CheckBox ShowBlackref_checkBox;
        private System.Windows.Forms.Button ShowLastAcquisitionRepartition_button;
        private System.Windows.Forms.Label SSM_Label;
        private System.Windows.Forms.Label SSM_Label2;
        private System.Windows.Forms.ToolStripMenuItem SSMToolStripMenuItem;
        private System.Windows.Forms.CheckBox Stacking_Checkbox;
        private System.Windows.Forms.Label Status_FWConnected_name_Label;
        private System.Windows.Forms.Label Status_Parameters;
        private System.Windows.Forms.Label StatusFilterWheelPos_label;
        private System.Windows.Forms.Label StatusFocConnected_name_Label;
        private System.Windows.Forms.Label StatusFocuserPos_label;
        private System.Windows.Forms.Label StatusMountConnected_name_Label;
        private System.Windows.Forms.GroupBox STF_groupBox;
        private System.Windows.Forms.TrackBar STF_High_trackBar;
        private System.Windows.Forms.TrackBar STF_Low_trackBar;
        private System.Windows.Forms.CheckBox Stream_Preview_Checkbox;
        /// <summary>
        /// Anchored top, bottom and left, so on resize it grows only in height, while
        /// Display_Panel, anchored on all sides, takes the extra width.
        /// </summary>
        private System.Windows.Forms.TabControl TabControl;
        private System.Windows.Forms.CheckBox TAOI_Checkbox;
        /// <summary>
        /// The start time is split over the hour, minute and second boxes; these and the duration,
        /// pause and repeat boxes each wire a KeyPress and a LostFocus handler.
        /// </summary>
        private System.Windows.Forms.TextBox Timed_duration_Inputbox;
        private System.Windows.Forms.TextBox Timed_Hour_Inputbox;
        private System.Windows.Forms.TextBox Timed_Minutes_InputBox;
        private System.Windows.Forms.TextBox Timed_Pause_Inputbox;
        private System.Windows.Forms.TextBox Timed_Repeat_Inputbox;
        private System.Windows.Forms.TextBox timed_seconds_inputbox;
        private System.Windows.Forms.Button Timed_Start_Button;
        private System.Windows.Forms.Button Timed_Stop_Button;
        private System.Windows.Forms.Label Timed_TimeCount_Label;
        private System.Windows.Forms.Label TimedStatus_Label;
        private System.Windows.Forms.GroupBox TriggerModes_GroupBox;
        private System.Windows.Forms.Label WB_B_label;
        private System.Windows.Forms.TrackBar WB_B_trackBar;
        private System.Windows.Forms.Label WB_R_label;
        private System.Windows.Forms.TrackBar WB_R_trackBar;

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates every control, sets each one's properties and handlers, builds the parent-child
        /// tree, and only then adds the top-level parts to the form. Layout of MainMenu_Menu,
        /// TabControl and the form is suspended first and resumed last, so the many property
        /// changes cause one layout pass. Captions, tab pages and several group boxes are locals,
        /// reachable later only through their parents. Sizes fit the 1264 by 960 client area:
        /// TabControl spans y 28 to 874, the bottom edge of DisplayInfo_Panel (788 + 86), and the
        /// bottom-docked Status_Panel fills 878 to 960.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.MenuStrip MainMenu_Menu = new System.Windows.Forms.MenuStrip();
            this.TabControl = new System.Windows.Forms.TabControl();
            this.Display_Panel = new CustomPanel();
            this.PictureBox = new System.Windows.Forms.PictureBox();
            this.PictureBox1 = new System.Windows.Forms.PictureBox();
            this.PictureBoxDx = new PictureBoxSlimDX();
            System.Windows.Forms.Panel DisplayInfo_Panel = new System.Windows.Forms.Panel();
            System.Windows.Forms.Label caption1 = new System.Windows.Forms.Label();
            this.ActualFPS_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption2 = new System.Windows.Forms.Label();
            this.Bandwidth_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption3 = new System.Windows.Forms.Label();
            this.LostFrames_Label = new System.Windows.Forms.Label();
            this.Palette_button = new System.Windows.Forms.Button();
            this.HistogramLogMode_checkBox = new System.Windows.Forms.CheckBox();
            this.SSM_Label2 = new System.Windows.Forms.Label();
            this.STF_groupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label caption4 = new System.Windows.Forms.Label();
            this.STF_Low_trackBar = new System.Windows.Forms.TrackBar();
            System.Windows.Forms.Label caption5 = new System.Windows.Forms.Label();
            this.STF_High_trackBar = new System.Windows.Forms.TrackBar();
            this.DisplayColorGain_groupBox = new System.Windows.Forms.GroupBox();
            this.ColorDisplayGain_trackBar = new System.Windows.Forms.TrackBar();
            this.ColorDisplayGain_label = new System.Windows.Forms.Label();
            System.Windows.Forms.Panel Status_Panel = new System.Windows.Forms.Panel();
            this.Status_Parameters = new System.Windows.Forms.Label();
            this.Status_FWConnected_name_Label = new System.Windows.Forms.Label();
            this.StatusFilterWheelPos_label = new System.Windows.Forms.Label();
            this.StatusFocConnected_name_Label = new System.Windows.Forms.Label();
            this.StatusFocuserPos_label = new System.Windows.Forms.Label();
            this.StatusMountConnected_name_Label = new System.Windows.Forms.Label();
            this.FIFO_label = new System.Windows.Forms.Label();
            this.FIFO_progressBar = new System.Windows.Forms.ProgressBar();
            this.BufferSize_label = new System.Windows.Forms.Label();
            this.RAMlabel_label = new System.Windows.Forms.Label();
            this.RAM_label = new System.Windows.Forms.Label();
            this.DiskFreeSpace_label = new System.Windows.Forms.Label();
            System.Windows.Forms.TabPage Camera_TabPage = new System.Windows.Forms.TabPage();
            System.Windows.Forms.TabPage Acquisition_TabPage = new System.Windows.Forms.TabPage();
            System.Windows.Forms.TabPage Sequence_TabPage = new System.Windows.Forms.TabPage();
            System.Windows.Forms.TabPage Ephemeris_TabPage = new System.Windows.Forms.TabPage();
            System.Windows.Forms.TabPage Equipment_TabPage = new System.Windows.Forms.TabPage();
            System.Windows.Forms.GroupBox Camera_groupBox = new System.Windows.Forms.GroupBox();
            this.b_GetCameras = new System.Windows.Forms.Button();
            this.Stream_Preview_Checkbox = new System.Windows.Forms.CheckBox();
            this.deviceListView = new System.Windows.Forms.ListView();
            System.Windows.Forms.GroupBox Exposure_groupBox = new System.Windows.Forms.GroupBox();
            this.Microseconds_Radio = new System.Windows.Forms.RadioButton();
            this.Microseconds_InputBox = new System.Windows.Forms.TextBox();
            this.Microseconds_Trackbar = new System.Windows.Forms.TrackBar();
            this.Millisecond_Radio = new System.Windows.Forms.RadioButton();
            this.Milliseconds_InputBox = new System.Windows.Forms.TextBox();
            this.Milliseconds_Trackbar = new System.Windows.Forms.TrackBar();
            this.Seconds_Radio = new System.Windows.Forms.RadioButton();
            this.Seconds_Label = new System.Windows.Forms.Label();
            this.Seconds_Trackbar = new System.Windows.Forms.TrackBar();
            System.Windows.Forms.Label caption6 = new System.Windows.Forms.Label();
            this.ExpoMinLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption7 = new System.Windows.Forms.Label();
            this.ExpoMaxLabel = new System.Windows.Forms.Label();
            this.AutoExposure_Checkbox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.GroupBox Gain_groupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label caption8 = new System.Windows.Forms.Label();
            this.Gain_TextBox = new System.Windows.Forms.TextBox();
            this.Gain_Trackbar = new System.Windows.Forms.TrackBar();
            this.LogModeGain_Checkbox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label caption9 = new System.Windows.Forms.Label();
            this.BlackLabel = new System.Windows.Forms.Label();
            this.BlackTrackbar = new System.Windows.Forms.TrackBar();
            this.GammaCheckBox = new System.Windows.Forms.CheckBox();
            this.GammaLabel = new System.Windows.Forms.Label();
            this.GammaMinLabel = new System.Windows.Forms.Label();
            this.GammaTrackbar = new System.Windows.Forms.TrackBar();
            this.GammaMaxLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox Options_groupBox = new System.Windows.Forms.GroupBox();
            this.PixelDepth_checkBox = new System.Windows.Forms.CheckBox();
            this.Binning_checkBox = new System.Windows.Forms.CheckBox();
            this.Binning_Label = new System.Windows.Forms.Label();
            this.HWTrigger_checkBox = new System.Windows.Forms.CheckBox();
            this.AdditionnalBoolFeature1_Checkbox = new System.Windows.Forms.CheckBox();
            this.IDSRollingshutter_checkbox = new System.Windows.Forms.CheckBox();
            this.ShowBlackref_checkBox = new System.Windows.Forms.CheckBox();
            this.Debayer_checkBox = new System.Windows.Forms.CheckBox();
            this.ADC_checkBox = new System.Windows.Forms.CheckBox();
            this.IDSBlack_label = new System.Windows.Forms.Label();
            this.IDS_BlackTrackbar_trackBar = new System.Windows.Forms.TrackBar();
            this.IDSBlackValue_label = new System.Windows.Forms.Label();
            this.WB_R_label = new System.Windows.Forms.Label();
            this.WB_R_trackBar = new System.Windows.Forms.TrackBar();
            this.WB_B_label = new System.Windows.Forms.Label();
            this.WB_B_trackBar = new System.Windows.Forms.TrackBar();
            System.Windows.Forms.GroupBox AoI_groupBox = new System.Windows.Forms.GroupBox();
            this.CancelAoI_Button = new System.Windows.Forms.Button();
            this.CancelTAoI_Button = new System.Windows.Forms.Button();
            this.TAOI_Checkbox = new System.Windows.Forms.CheckBox();
            this.PresetAoI_comboBox = new System.Windows.Forms.ComboBox();
            this.MosaicHelper_checkBox = new System.Windows.Forms.CheckBox();
            this.Autocenter_checkBox = new System.Windows.Forms.CheckBox();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.Focus_Checkbox = new System.Windows.Forms.CheckBox();
            this.Focus_Threshold_Checkbox = new System.Windows.Forms.CheckBox();
            this.EntropyFocusMode_Checkbox = new System.Windows.Forms.CheckBox();
            this.LineAnalysis_checkBox = new System.Windows.Forms.CheckBox();
            this.darkframe_button = new System.Windows.Forms.Button();
            this.DarkFrameCount_Label = new System.Windows.Forms.Label();
            this.CopyToSequence_Button = new System.Windows.Forms.Button();
            this.Stacking_Checkbox = new System.Windows.Forms.CheckBox();
            this.Imagestackingtext_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption10 = new System.Windows.Forms.Label();
            this.Histogram_PictureBox = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.Label caption11 = new System.Windows.Forms.Label();
            this.MinHisto_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption12 = new System.Windows.Forms.Label();
            this.MaxHisto_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox Format_groupBox = new System.Windows.Forms.GroupBox();
            this.FormatTIFF_Radio = new System.Windows.Forms.RadioButton();
            this.FormatAVI_Radio = new System.Windows.Forms.RadioButton();
            this.SER_Radio = new System.Windows.Forms.RadioButton();
            this.GNK_radio = new System.Windows.Forms.RadioButton();
            this.FormatADV_radio = new System.Windows.Forms.RadioButton();
            this.SEROptionsIsFlat_Checkbox = new System.Windows.Forms.CheckBox();
            this.SEROptionsIsOffset_checkBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.GroupBox Directory_groupBox = new System.Windows.Forms.GroupBox();
            this.Directory_Button = new System.Windows.Forms.Button();
            this.DirectoryName_label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption13 = new System.Windows.Forms.Label();
            this.MainFilter_comboBox = new System.Windows.Forms.ComboBox();
            this.TriggerModes_GroupBox = new System.Windows.Forms.GroupBox();
            this.FreeRun_Group = new System.Windows.Forms.GroupBox();
            this.FreerunStart_Button = new System.Windows.Forms.Button();
            this.FreerunStop_Button = new System.Windows.Forms.Button();
            this.Pause_Button = new System.Windows.Forms.CheckBox();
            this.AutoStart_button = new System.Windows.Forms.Button();
            this.FreerunLimit_Checkbox = new System.Windows.Forms.CheckBox();
            this.Freerunlimit_Groupbox = new System.Windows.Forms.GroupBox();
            this.FreerunLimit_textbox = new System.Windows.Forms.TextBox();
            this.FreeRunLimiterMode_Listbox = new System.Windows.Forms.ListBox();
            System.Windows.Forms.Label caption14 = new System.Windows.Forms.Label();
            this.FreerunImagesSaved_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption15 = new System.Windows.Forms.Label();
            this.SaveFPS_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption16 = new System.Windows.Forms.Label();
            this.FreeRunElapsedTime_Label = new System.Windows.Forms.Label();
            this.ShowLastAcquisitionRepartition_button = new System.Windows.Forms.Button();
            this.SSM_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption17 = new System.Windows.Forms.Label();
            this.Histogram2_PictureBox = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.GroupBox Timed_GroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label caption18 = new System.Windows.Forms.Label();
            this.Timed_Hour_Inputbox = new System.Windows.Forms.TextBox();
            this.Timed_Minutes_InputBox = new System.Windows.Forms.TextBox();
            this.timed_seconds_inputbox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label caption19 = new System.Windows.Forms.Label();
            this.Timed_duration_Inputbox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label caption20 = new System.Windows.Forms.Label();
            this.Timed_Pause_Inputbox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label caption21 = new System.Windows.Forms.Label();
            this.Timed_Repeat_Inputbox = new System.Windows.Forms.TextBox();
            this.Timed_Start_Button = new System.Windows.Forms.Button();
            this.Timed_Stop_Button = new System.Windows.Forms.Button();
            this.TimedStatus_Label = new System.Windows.Forms.Label();
            this.Timed_TimeCount_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption22 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption23 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption24 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption25 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption26 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption27 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption28 = new System.Windows.Forms.Label();
            this.Activate_checkBox1 = new System.Windows.Forms.CheckBox();
            this.Line_panel1 = new System.Windows.Forms.Panel();
            this.Filter_comboBox1 = new System.Windows.Forms.ComboBox();
            this.Exp_textBox1 = new System.Windows.Forms.TextBox();
            this.Gain_textBox1 = new System.Windows.Forms.TextBox();
            this.Gamma_textBox1 = new System.Windows.Forms.TextBox();
            this.Black_textBox1 = new System.Windows.Forms.TextBox();
            this.Clock_textBox1 = new System.Windows.Forms.TextBox();
            this.Bin_comboBox1 = new System.Windows.Forms.ComboBox();
            this.Activate_checkBox2 = new System.Windows.Forms.CheckBox();
            this.Line_panel2 = new System.Windows.Forms.Panel();
            this.Filter_comboBox2 = new System.Windows.Forms.ComboBox();
            this.Exp_textBox2 = new System.Windows.Forms.TextBox();
            this.Gain_textBox2 = new System.Windows.Forms.TextBox();
            this.Gamma_textBox2 = new System.Windows.Forms.TextBox();
            this.Black_textBox2 = new System.Windows.Forms.TextBox();
            this.Clock_textBox2 = new System.Windows.Forms.TextBox();
            this.Bin_comboBox2 = new System.Windows.Forms.ComboBox();
            this.Activate_checkBox3 = new System.Windows.Forms.CheckBox();
            this.Line_panel3 = new System.Windows.Forms.Panel();
            this.Filter_comboBox3 = new System.Windows.Forms.ComboBox();
            this.Exp_textBox3 = new System.Windows.Forms.TextBox();
            this.Gain_textBox3 = new System.Windows.Forms.TextBox();
            this.Gamma_textBox3 = new System.Windows.Forms.TextBox();
            this.Black_textBox3 = new System.Windows.Forms.TextBox();
            this.Clock_textBox3 = new System.Windows.Forms.TextBox();
            this.Bin_comboBox3 = new System.Windows.Forms.ComboBox();
            this.Activate_checkBox4 = new System.Windows.Forms.CheckBox();
            this.Line_panel4 = new System.Windows.Forms.Panel();
            this.Filter_comboBox4 = new System.Windows.Forms.ComboBox();
            this.Exp_textBox4 = new System.Windows.Forms.TextBox();
            this.Gain_textBox4 = new System.Windows.Forms.TextBox();
            this.Gamma_textBox4 = new System.Windows.Forms.TextBox();
            this.Black_textBox4 = new System.Windows.Forms.TextBox();
            this.Clock_textBox4 = new System.Windows.Forms.TextBox();
            this.Bin_comboBox4 = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label caption29 = new System.Windows.Forms.Label();
            this.Sequence_Repetition_Textbox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label caption30 = new System.Windows.Forms.Label();
            this.Sequence_DelayBetweenFilters_Textbox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label caption31 = new System.Windows.Forms.Label();
            this.Sequence_DelayBetweenSequence_Textbox = new System.Windows.Forms.TextBox();
            this.SequenceLoad_Button = new System.Windows.Forms.Button();
            this.SequenceSave_Button = new System.Windows.Forms.Button();
            this.Sequence_Start_Button = new System.Windows.Forms.Button();
            this.SequenceStop_Button = new System.Windows.Forms.Button();
            this.Seq_Status_TextBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label caption32 = new System.Windows.Forms.Label();
            this.Ephemeris_ObjectcomboBox = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label caption33 = new System.Windows.Forms.Label();
            this.OpticsSelection_comboBox = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label caption34 = new System.Windows.Forms.Label();
            this.EphemerisBarlow_comboBox = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label caption35 = new System.Windows.Forms.Label();
            this.EphemerisFD_Input = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label caption36 = new System.Windows.Forms.Label();
            this.EphemerisDiameter_Input = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label caption37 = new System.Windows.Forms.Label();
            this.Az_label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption38 = new System.Windows.Forms.Label();
            this.Alt_label = new System.Windows.Forms.Label();
            this.CalculateFocal_button = new System.Windows.Forms.Button();
            this.Ephemeris_Listview = new System.Windows.Forms.ListView();
            this.Ephemeris_timer = new System.Windows.Forms.Timer(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label caption39 = new System.Windows.Forms.Label();
            this.FocuserPos_Label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label caption40 = new System.Windows.Forms.Label();
            this.FocuserTemp_Label = new System.Windows.Forms.Label();
            this.Focuser_textBox = new System.Windows.Forms.TextBox();
            this.FocuserMoveTo_button1 = new System.Windows.Forms.Button();
            this.Autofocus_button = new System.Windows.Forms.Button();
            System.Windows.Forms.GroupBox Guiding_groupBox = new System.Windows.Forms.GroupBox();
            this.Autoguide_checkBox = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openCameraConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveCameraConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ToolStripMenuItem displayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reticleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alignementOptiqueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SSMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ToolStripMenuItem ascomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ToolStripMenuItem filterwheelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chooseFilterwheelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectFilterwheelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ToolStripMenuItem focuserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chooseFocuserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectFocuserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.focuserJogWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ToolStripMenuItem mountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.chooseMountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectMountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            MainMenu_Menu.SuspendLayout();
            this.TabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainMenu_Menu
            // 
            MainMenu_Menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {fileToolStripMenuItem, displayToolStripMenuItem, ascomToolStripMenuItem});
            MainMenu_Menu.Name = "MainMenu_Menu";
            MainMenu_Menu.Location = new System.Drawing.Point(0, 0);
            MainMenu_Menu.Size = new System.Drawing.Size(1264, 24);
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {this.openCameraConfigurationToolStripMenuItem, this.saveCameraConfigurationToolStripMenuItem});
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Text = "Fichier / File";
            // 
            // openCameraConfigurationToolStripMenuItem
            // 
            this.openCameraConfigurationToolStripMenuItem.Name = "openCameraConfigurationToolStripMenuItem";
            this.openCameraConfigurationToolStripMenuItem.Text = "Open camera configuration...";
            this.openCameraConfigurationToolStripMenuItem.Enabled = false;
            this.openCameraConfigurationToolStripMenuItem.Click += new System.EventHandler(this.openCameraConfigurationToolStripMenuItem_Click);
            // 
            // saveCameraConfigurationToolStripMenuItem
            // 
            this.saveCameraConfigurationToolStripMenuItem.Name = "saveCameraConfigurationToolStripMenuItem";
            this.saveCameraConfigurationToolStripMenuItem.Text = "Save camera configuration...";
            this.saveCameraConfigurationToolStripMenuItem.Enabled = false;
            this.saveCameraConfigurationToolStripMenuItem.Click += new System.EventHandler(this.saveCameraConfigurationToolStripMenuItem_Click);
            // 
            // displayToolStripMenuItem
            // 
            displayToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {this.reticleToolStripMenuItem, this.alignementOptiqueToolStripMenuItem, this.SSMToolStripMenuItem});
            displayToolStripMenuItem.Name = "displayToolStripMenuItem";
            displayToolStripMenuItem.Text = "Affichage / Display";
            // 
            // reticleToolStripMenuItem
            // 
            this.reticleToolStripMenuItem.Name = "reticleToolStripMenuItem";
            this.reticleToolStripMenuItem.Text = "Reticle";
            this.reticleToolStripMenuItem.CheckOnClick = true;
            this.reticleToolStripMenuItem.Click += new System.EventHandler(this.reticleToolStripMenuItem_Click);
            // 
            // alignementOptiqueToolStripMenuItem
            // 
            this.alignementOptiqueToolStripMenuItem.Name = "alignementOptiqueToolStripMenuItem";
            this.alignementOptiqueToolStripMenuItem.Text = "Alignement optique";
            this.alignementOptiqueToolStripMenuItem.Click += new System.EventHandler(this.alignementOptiqueToolStripMenuItem_Click);
            // 
            // SSMToolStripMenuItem
            // 
            this.SSMToolStripMenuItem.Name = "SSMToolStripMenuItem";
            this.SSMToolStripMenuItem.Text = "SSM seeing monitor";
            this.SSMToolStripMenuItem.Click += new System.EventHandler(this.SSMToolStripMenuItem_Click);
            // 
            // ascomToolStripMenuItem
            // 
            ascomToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {filterwheelToolStripMenuItem, focuserToolStripMenuItem, mountToolStripMenuItem});
            ascomToolStripMenuItem.Name = "ascomToolStripMenuItem";
            ascomToolStripMenuItem.Text = "ASCOM";
            // 
            // filterwheelToolStripMenuItem
            // 
            filterwheelToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {this.chooseFilterwheelToolStripMenuItem, this.connectFilterwheelToolStripMenuItem});
            filterwheelToolStripMenuItem.Name = "filterwheelToolStripMenuItem";
            filterwheelToolStripMenuItem.Text = "Roue à filtres / Filterwheel";
            // 
            // chooseFilterwheelToolStripMenuItem
            // 
            this.chooseFilterwheelToolStripMenuItem.Name = "chooseFilterwheelToolStripMenuItem";
            this.chooseFilterwheelToolStripMenuItem.Text = "Choose filterwheel...";
            this.chooseFilterwheelToolStripMenuItem.Click += new System.EventHandler(this.chooseFilterwheelToolStripMenuItem_Click);
            // 
            // connectFilterwheelToolStripMenuItem
            // 
            this.connectFilterwheelToolStripMenuItem.Name = "connectFilterwheelToolStripMenuItem";
            this.connectFilterwheelToolStripMenuItem.Text = "Connect";
            this.connectFilterwheelToolStripMenuItem.Click += new System.EventHandler(this.connectFilterwheelToolStripMenuItem_Click);
            // 
            // focuserToolStripMenuItem
            // 
            focuserToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {this.chooseFocuserToolStripMenuItem, this.connectFocuserToolStripMenuItem, this.focuserJogWindowToolStripMenuItem});
            focuserToolStripMenuItem.Name = "focuserToolStripMenuItem";
            focuserToolStripMenuItem.Text = "Focuser";
            // 
            // chooseFocuserToolStripMenuItem
            // 
            this.chooseFocuserToolStripMenuItem.Name = "chooseFocuserToolStripMenuItem";
            this.chooseFocuserToolStripMenuItem.Text = "Choose focuser...";
            this.chooseFocuserToolStripMenuItem.Click += new System.EventHandler(this.chooseFocuserToolStripMenuItem_Click);
            // 
            // connectFocuserToolStripMenuItem
            // 
            this.connectFocuserToolStripMenuItem.Name = "connectFocuserToolStripMenuItem";
            this.connectFocuserToolStripMenuItem.Text = "Connect";
            this.connectFocuserToolStripMenuItem.Click += new System.EventHandler(this.connectFocuserToolStripMenuItem_Click);
            // 
            // focuserJogWindowToolStripMenuItem
            // 
            this.focuserJogWindowToolStripMenuItem.Name = "focuserJogWindowToolStripMenuItem";
            this.focuserJogWindowToolStripMenuItem.Text = "Focuser jog window";
            this.focuserJogWindowToolStripMenuItem.Click += new System.EventHandler(this.focuserJogWindowToolStripMenuItem_Click);
            // 
            // mountToolStripMenuItem
            // 
            mountToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {this.chooseMountToolStripMenuItem, this.connectMountToolStripMenuItem});
            mountToolStripMenuItem.Name = "mountToolStripMenuItem";
            mountToolStripMenuItem.Text = "Monture / Mount";
            // 
            // chooseMountToolStripMenuItem
            // 
            this.chooseMountToolStripMenuItem.Name = "chooseMountToolStripMenuItem";
            this.chooseMountToolStripMenuItem.Text = "Choose mount...";
            this.chooseMountToolStripMenuItem.Click += new System.EventHandler(this.chooseMountToolStripMenuItem_Click);
            // 
            // connectMountToolStripMenuItem
            // 
            this.connectMountToolStripMenuItem.Name = "connectMountToolStripMenuItem";
            this.connectMountToolStripMenuItem.Text = "Connect";
            this.connectMountToolStripMenuItem.Click += new System.EventHandler(this.connectMountToolStripMenuItem_Click);
            // 
            // TabControl
            // 
            this.TabControl.Name = "TabControl";
            this.TabControl.Location = new System.Drawing.Point(4, 28);
            this.TabControl.Size = new System.Drawing.Size(476, 846);
            this.TabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
            // 
            // Display_Panel
            // 
            this.Display_Panel.Name = "Display_Panel";
            this.Display_Panel.Location = new System.Drawing.Point(486, 32);
            this.Display_Panel.Size = new System.Drawing.Size(774, 752);
            this.Display_Panel.AutoScroll = true;
            this.Display_Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Display_Panel.BackColor = System.Drawing.Color.DimGray;
            this.Display_Panel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            // 
            // PictureBox
            // 
            this.PictureBox.Name = "PictureBox";
            this.PictureBox.Location = new System.Drawing.Point(0, 0);
            this.PictureBox.Size = new System.Drawing.Size(640, 480);
            this.PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseDown);
            this.PictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseMove);
            this.PictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseUp);
            this.PictureBox.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseWheel);
            // Wheel events go to the focused control: hovering gives the box focus, as
            // PictureBoxDx_MouseHover does for the DirectX box.
            this.PictureBox.MouseHover += new System.EventHandler(this.PictureBox_MouseHover);
            // 
            // PictureBox1
            // 
            this.PictureBox1.Name = "PictureBox1";
            this.PictureBox1.Location = new System.Drawing.Point(0, 0);
            this.PictureBox1.Size = new System.Drawing.Size(640, 480);
            this.PictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.PictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictureBox1_MouseDown);
            this.PictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PictureBox1_MouseMove);
            this.PictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox1_MouseUp);
            this.PictureBox1.MouseHover += new System.EventHandler(this.PictureBox1_MouseHover);
            // 
            // PictureBoxDx
            // 
            this.PictureBoxDx.Name = "PictureBoxDx";
            this.PictureBoxDx.Location = new System.Drawing.Point(0, 0);
            this.PictureBoxDx.Size = new System.Drawing.Size(640, 480);
            this.PictureBoxDx.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PictureBoxDx.Visible = false;
            this.PictureBoxDx.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictureBoxDx_MouseDown);
            this.PictureBoxDx.MouseHover += new System.EventHandler(this.PictureBoxDx_MouseHover);
            this.PictureBoxDx.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PictureBoxDx_MouseMove);
            this.PictureBoxDx.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBoxDx_MouseUp);
            this.PictureBoxDx.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.PictureBoxDx_MouseWheel);
            // 
            // DisplayInfo_Panel
            // 
            DisplayInfo_Panel.Name = "DisplayInfo_Panel";
            DisplayInfo_Panel.Location = new System.Drawing.Point(486, 788);
            DisplayInfo_Panel.Size = new System.Drawing.Size(774, 86);
            DisplayInfo_Panel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            // 
            // caption1
            // 
            caption1.Name = "caption1";
            caption1.AutoSize = false;
            caption1.Location = new System.Drawing.Point(4, 4);
            caption1.Size = new System.Drawing.Size(40, 20);
            caption1.Text = "FPS :";
            caption1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ActualFPS_Label
            // 
            this.ActualFPS_Label.Name = "ActualFPS_Label";
            this.ActualFPS_Label.AutoSize = false;
            this.ActualFPS_Label.Location = new System.Drawing.Point(46, 4);
            this.ActualFPS_Label.Size = new System.Drawing.Size(60, 20);
            this.ActualFPS_Label.Text = "0";
            this.ActualFPS_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption2
            // 
            caption2.Name = "caption2";
            caption2.AutoSize = false;
            caption2.Location = new System.Drawing.Point(4, 26);
            caption2.Size = new System.Drawing.Size(70, 20);
            caption2.Text = "MB/s :";
            caption2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Bandwidth_Label
            // 
            this.Bandwidth_Label.Name = "Bandwidth_Label";
            this.Bandwidth_Label.AutoSize = false;
            this.Bandwidth_Label.Location = new System.Drawing.Point(76, 26);
            this.Bandwidth_Label.Size = new System.Drawing.Size(60, 20);
            this.Bandwidth_Label.Text = "0";
            this.Bandwidth_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption3
            // 
            caption3.Name = "caption3";
            caption3.AutoSize = false;
            caption3.Location = new System.Drawing.Point(4, 48);
            caption3.Size = new System.Drawing.Size(80, 20);
            caption3.Text = "Lost frames :";
            caption3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LostFrames_Label
            // 
            this.LostFrames_Label.Name = "LostFrames_Label";
            this.LostFrames_Label.AutoSize = false;
            this.LostFrames_Label.Location = new System.Drawing.Point(86, 48);
            this.LostFrames_Label.Size = new System.Drawing.Size(50, 20);
            this.LostFrames_Label.Text = "0";
            this.LostFrames_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LostFrames_Label.Click += new System.EventHandler(this.LostFrames_Label_Click);
            // 
            // Palette_button
            // 
            this.Palette_button.Name = "Palette_button";
            this.Palette_button.Location = new System.Drawing.Point(140, 4);
            this.Palette_button.Size = new System.Drawing.Size(80, 24);
            this.Palette_button.Text = "Palette";
            this.Palette_button.Click += new System.EventHandler(this.Palette_button_Click);
            // 
            // HistogramLogMode_checkBox
            // 
            this.HistogramLogMode_checkBox.Name = "HistogramLogMode_checkBox";
            this.HistogramLogMode_checkBox.Location = new System.Drawing.Point(140, 32);
            this.HistogramLogMode_checkBox.Size = new System.Drawing.Size(120, 22);
            this.HistogramLogMode_checkBox.Text = "Histogram log";
            this.HistogramLogMode_checkBox.CheckedChanged += new System.EventHandler(this.HistogramLogMode_checkBox_CheckedChanged);
            // 
            // SSM_Label2
            // 
            this.SSM_Label2.Name = "SSM_Label2";
            this.SSM_Label2.AutoSize = false;
            this.SSM_Label2.Location = new System.Drawing.Point(140, 56);
            this.SSM_Label2.Size = new System.Drawing.Size(120, 20);
            this.SSM_Label2.Text = "SSM";
            this.SSM_Label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.SSM_Label2.Visible = false;
            // 
            // STF_groupBox
            // 
            this.STF_groupBox.Name = "STF_groupBox";
            this.STF_groupBox.Location = new System.Drawing.Point(266, 0);
            this.STF_groupBox.Size = new System.Drawing.Size(300, 84);
            this.STF_groupBox.Text = "STF (display stretch)";
            // 
            // caption4
            // 
            caption4.Name = "caption4";
            caption4.AutoSize = false;
            caption4.Location = new System.Drawing.Point(6, 18);
            caption4.Size = new System.Drawing.Size(40, 20);
            caption4.Text = "Low";
            caption4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // STF_Low_trackBar
            // 
            this.STF_Low_trackBar.Name = "STF_Low_trackBar";
            this.STF_Low_trackBar.AutoSize = false;
            this.STF_Low_trackBar.Location = new System.Drawing.Point(48, 16);
            this.STF_Low_trackBar.Size = new System.Drawing.Size(244, 30);
            this.STF_Low_trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.STF_Low_trackBar.Scroll += new System.EventHandler(this.STF_Low_trackBar_Scroll);
            // 
            // caption5
            // 
            caption5.Name = "caption5";
            caption5.AutoSize = false;
            caption5.Location = new System.Drawing.Point(6, 50);
            caption5.Size = new System.Drawing.Size(40, 20);
            caption5.Text = "High";
            caption5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // STF_High_trackBar
            // 
            this.STF_High_trackBar.Name = "STF_High_trackBar";
            this.STF_High_trackBar.AutoSize = false;
            this.STF_High_trackBar.Location = new System.Drawing.Point(48, 48);
            this.STF_High_trackBar.Size = new System.Drawing.Size(244, 30);
            this.STF_High_trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.STF_High_trackBar.Scroll += new System.EventHandler(this.STF_High_trackBar_Scroll);
            // 
            // DisplayColorGain_groupBox
            // 
            this.DisplayColorGain_groupBox.Name = "DisplayColorGain_groupBox";
            this.DisplayColorGain_groupBox.Location = new System.Drawing.Point(570, 0);
            this.DisplayColorGain_groupBox.Size = new System.Drawing.Size(200, 84);
            this.DisplayColorGain_groupBox.Text = "Color display gain";
            // 
            // ColorDisplayGain_trackBar
            // 
            this.ColorDisplayGain_trackBar.Name = "ColorDisplayGain_trackBar";
            this.ColorDisplayGain_trackBar.AutoSize = false;
            this.ColorDisplayGain_trackBar.Location = new System.Drawing.Point(6, 18);
            this.ColorDisplayGain_trackBar.Size = new System.Drawing.Size(150, 30);
            this.ColorDisplayGain_trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.ColorDisplayGain_trackBar.Minimum = 1;
            this.ColorDisplayGain_trackBar.Maximum = 10;
            this.ColorDisplayGain_trackBar.Value = 1;
            this.ColorDisplayGain_trackBar.Scroll += new System.EventHandler(this.ColorDisplayGain_trackBar_Scroll);
            // 
            // ColorDisplayGain_label
            // 
            this.ColorDisplayGain_label.Name = "ColorDisplayGain_label";
            this.ColorDisplayGain_label.AutoSize = false;
            this.ColorDisplayGain_label.Location = new System.Drawing.Point(160, 22);
            this.ColorDisplayGain_label.Size = new System.Drawing.Size(34, 20);
            this.ColorDisplayGain_label.Text = "1";
            this.ColorDisplayGain_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Status_Panel
            // 
            Status_Panel.Name = "Status_Panel";
            Status_Panel.Location = new System.Drawing.Point(0, 878);
            Status_Panel.Size = new System.Drawing.Size(1264, 82);
            Status_Panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            Status_Panel.Dock = System.Windows.Forms.DockStyle.Bottom;
            // 
            // Status_Parameters
            // 
            this.Status_Parameters.Name = "Status_Parameters";
            this.Status_Parameters.AutoSize = false;
            this.Status_Parameters.Location = new System.Drawing.Point(4, 2);
            this.Status_Parameters.Size = new System.Drawing.Size(760, 20);
            this.Status_Parameters.Text = "Parameters";
            this.Status_Parameters.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Status_FWConnected_name_Label
            // 
            this.Status_FWConnected_name_Label.Name = "Status_FWConnected_name_Label";
            this.Status_FWConnected_name_Label.AutoSize = false;
            this.Status_FWConnected_name_Label.Location = new System.Drawing.Point(4, 22);
            this.Status_FWConnected_name_Label.Size = new System.Drawing.Size(300, 20);
            this.Status_FWConnected_name_Label.Text = "Filterwheel";
            this.Status_FWConnected_name_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StatusFilterWheelPos_label
            // 
            this.StatusFilterWheelPos_label.Name = "StatusFilterWheelPos_label";
            this.StatusFilterWheelPos_label.AutoSize = false;
            this.StatusFilterWheelPos_label.Location = new System.Drawing.Point(308, 22);
            this.StatusFilterWheelPos_label.Size = new System.Drawing.Size(180, 20);
            this.StatusFilterWheelPos_label.Text = "Filter position";
            this.StatusFilterWheelPos_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StatusFocConnected_name_Label
            // 
            this.StatusFocConnected_name_Label.Name = "StatusFocConnected_name_Label";
            this.StatusFocConnected_name_Label.AutoSize = false;
            this.StatusFocConnected_name_Label.Location = new System.Drawing.Point(4, 42);
            this.StatusFocConnected_name_Label.Size = new System.Drawing.Size(300, 20);
            this.StatusFocConnected_name_Label.Text = "Focuser";
            this.StatusFocConnected_name_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StatusFocuserPos_label
            // 
            this.StatusFocuserPos_label.Name = "StatusFocuserPos_label";
            this.StatusFocuserPos_label.AutoSize = false;
            this.StatusFocuserPos_label.Location = new System.Drawing.Point(308, 42);
            this.StatusFocuserPos_label.Size = new System.Drawing.Size(180, 20);
            this.StatusFocuserPos_label.Text = "Focuser position";
            this.StatusFocuserPos_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StatusMountConnected_name_Label
            // 
            this.StatusMountConnected_name_Label.Name = "StatusMountConnected_name_Label";
            this.StatusMountConnected_name_Label.AutoSize = false;
            this.StatusMountConnected_name_Label.Location = new System.Drawing.Point(492, 22);
            this.StatusMountConnected_name_Label.Size = new System.Drawing.Size(270, 20);
            this.StatusMountConnected_name_Label.Text = "Mount";
            this.StatusMountConnected_name_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FIFO_label
            // 
            this.FIFO_label.Name = "FIFO_label";
            this.FIFO_label.AutoSize = false;
            this.FIFO_label.Location = new System.Drawing.Point(770, 2);
            this.FIFO_label.Size = new System.Drawing.Size(40, 20);
            this.FIFO_label.Text = "FIFO";
            this.FIFO_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FIFO_progressBar
            // 
            this.FIFO_progressBar.Name = "FIFO_progressBar";
            this.FIFO_progressBar.Location = new System.Drawing.Point(812, 2);
            this.FIFO_progressBar.Size = new System.Drawing.Size(300, 18);
            // 
            // BufferSize_label
            // 
            this.BufferSize_label.Name = "BufferSize_label";
            this.BufferSize_label.AutoSize = false;
            this.BufferSize_label.Location = new System.Drawing.Point(1116, 2);
            this.BufferSize_label.Size = new System.Drawing.Size(80, 20);
            this.BufferSize_label.Text = "0";
            this.BufferSize_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RAMlabel_label
            // 
            this.RAMlabel_label.Name = "RAMlabel_label";
            this.RAMlabel_label.AutoSize = false;
            this.RAMlabel_label.Location = new System.Drawing.Point(770, 22);
            this.RAMlabel_label.Size = new System.Drawing.Size(40, 20);
            this.RAMlabel_label.Text = "RAM";
            this.RAMlabel_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RAM_label
            // 
            this.RAM_label.Name = "RAM_label";
            this.RAM_label.AutoSize = false;
            this.RAM_label.Location = new System.Drawing.Point(812, 22);
            this.RAM_label.Size = new System.Drawing.Size(100, 20);
            this.RAM_label.Text = "0";
            this.RAM_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DiskFreeSpace_label
            // 
            this.DiskFreeSpace_label.Name = "DiskFreeSpace_label";
            this.DiskFreeSpace_label.AutoSize = false;
            this.DiskFreeSpace_label.Location = new System.Drawing.Point(770, 42);
            this.DiskFreeSpace_label.Size = new System.Drawing.Size(340, 20);
            this.DiskFreeSpace_label.Text = "Disk free space";
            this.DiskFreeSpace_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.DiskFreeSpace_label.Click += new System.EventHandler(this.DiskFreeSpace_label_Click);
            // 
            // Camera_TabPage
            // 
            Camera_TabPage.Name = "Camera_TabPage";
            Camera_TabPage.Text = "Caméra";
            Camera_TabPage.AutoScroll = true;
            Camera_TabPage.Padding = new System.Windows.Forms.Padding(3);
            // 
            // Acquisition_TabPage
            // 
            Acquisition_TabPage.Name = "Acquisition_TabPage";
            Acquisition_TabPage.Text = "Acquisition";
            Acquisition_TabPage.AutoScroll = true;
            Acquisition_TabPage.Padding = new System.Windows.Forms.Padding(3);
            // 
            // Sequence_TabPage
            // 
            Sequence_TabPage.Name = "Sequence_TabPage";
            Sequence_TabPage.Text = "Séquence";
            Sequence_TabPage.AutoScroll = true;
            Sequence_TabPage.Padding = new System.Windows.Forms.Padding(3);
            // 
            // Ephemeris_TabPage
            // 
            Ephemeris_TabPage.Name = "Ephemeris_TabPage";
            Ephemeris_TabPage.Text = "Éphémérides";
            Ephemeris_TabPage.AutoScroll = true;
            Ephemeris_TabPage.Padding = new System.Windows.Forms.Padding(3);
            // 
            // Equipment_TabPage
            // 
            Equipment_TabPage.Name = "Equipment_TabPage";
            Equipment_TabPage.Text = "Focuser / Guidage";
            Equipment_TabPage.AutoScroll = true;
            Equipment_TabPage.Padding = new System.Windows.Forms.Padding(3);
            // 
            // Camera_groupBox
            // 
            Camera_groupBox.Name = "Camera_groupBox";
            Camera_groupBox.Location = new System.Drawing.Point(4, 2);
            Camera_groupBox.Size = new System.Drawing.Size(444, 100);
            Camera_groupBox.Text = "Caméra / Camera";
            // 
            // b_GetCameras
            // 
            this.b_GetCameras.Name = "b_GetCameras";
            this.b_GetCameras.Location = new System.Drawing.Point(8, 18);
            this.b_GetCameras.Size = new System.Drawing.Size(100, 24);
            this.b_GetCameras.Text = "Get Cameras";
            this.b_GetCameras.Click += new System.EventHandler(this.b_GetCameras_Click);
            // 
            // Stream_Preview_Checkbox
            // 
            this.Stream_Preview_Checkbox.Name = "Stream_Preview_Checkbox";
            this.Stream_Preview_Checkbox.Location = new System.Drawing.Point(116, 18);
            this.Stream_Preview_Checkbox.Size = new System.Drawing.Size(130, 24);
            this.Stream_Preview_Checkbox.Text = "Stream preview";
            this.Stream_Preview_Checkbox.Enabled = false;
            this.Stream_Preview_Checkbox.CheckedChanged += new System.EventHandler(this.Stream_Preview_Checkbox_CheckedChanged);
            // 
            // deviceListView
            // 
            this.deviceListView.Name = "deviceListView";
            this.deviceListView.Location = new System.Drawing.Point(8, 46);
            this.deviceListView.Size = new System.Drawing.Size(428, 48);
            this.deviceListView.View = System.Windows.Forms.View.List;
            this.deviceListView.HideSelection = false;
            this.deviceListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.deviceListView_KeyDown);
            // 
            // Exposure_groupBox
            // 
            Exposure_groupBox.Name = "Exposure_groupBox";
            Exposure_groupBox.Location = new System.Drawing.Point(4, 104);
            Exposure_groupBox.Size = new System.Drawing.Size(444, 142);
            Exposure_groupBox.Text = "Exposition / Exposure";
            // 
            // Microseconds_Radio
            // 
            this.Microseconds_Radio.Name = "Microseconds_Radio";
            this.Microseconds_Radio.Location = new System.Drawing.Point(8, 18);
            this.Microseconds_Radio.Size = new System.Drawing.Size(44, 24);
            this.Microseconds_Radio.Text = "µs";
            this.Microseconds_Radio.CheckedChanged += new System.EventHandler(this.ExposureUnit_Radio_CheckedChanged);
            // 
            // Microseconds_InputBox
            // 
            this.Microseconds_InputBox.Name = "Microseconds_InputBox";
            this.Microseconds_InputBox.Location = new System.Drawing.Point(54, 20);
            this.Microseconds_InputBox.Size = new System.Drawing.Size(70, 20);
            // 
            // Microseconds_Trackbar
            // 
            this.Microseconds_Trackbar.Name = "Microseconds_Trackbar";
            this.Microseconds_Trackbar.AutoSize = false;
            this.Microseconds_Trackbar.Location = new System.Drawing.Point(130, 16);
            this.Microseconds_Trackbar.Size = new System.Drawing.Size(306, 30);
            this.Microseconds_Trackbar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Microseconds_Trackbar.Scroll += new System.EventHandler(this.Microseconds_Trackbar_Scroll);
            // 
            // Millisecond_Radio
            // 
            this.Millisecond_Radio.Name = "Millisecond_Radio";
            this.Millisecond_Radio.Location = new System.Drawing.Point(8, 48);
            this.Millisecond_Radio.Size = new System.Drawing.Size(44, 24);
            this.Millisecond_Radio.Text = "ms";
            this.Millisecond_Radio.CheckedChanged += new System.EventHandler(this.ExposureUnit_Radio_CheckedChanged);
            // 
            // Milliseconds_InputBox
            // 
            this.Milliseconds_InputBox.Name = "Milliseconds_InputBox";
            this.Milliseconds_InputBox.Location = new System.Drawing.Point(54, 50);
            this.Milliseconds_InputBox.Size = new System.Drawing.Size(70, 20);
            // 
            // Milliseconds_Trackbar
            // 
            this.Milliseconds_Trackbar.Name = "Milliseconds_Trackbar";
            this.Milliseconds_Trackbar.AutoSize = false;
            this.Milliseconds_Trackbar.Location = new System.Drawing.Point(130, 46);
            this.Milliseconds_Trackbar.Size = new System.Drawing.Size(306, 30);
            this.Milliseconds_Trackbar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Milliseconds_Trackbar.Scroll += new System.EventHandler(this.Milliseconds_Trackbar_Scroll);
            // 
            // Seconds_Radio
            // 
            this.Seconds_Radio.Name = "Seconds_Radio";
            this.Seconds_Radio.Location = new System.Drawing.Point(8, 78);
            this.Seconds_Radio.Size = new System.Drawing.Size(44, 24);
            this.Seconds_Radio.Text = "s";
            this.Seconds_Radio.CheckedChanged += new System.EventHandler(this.ExposureUnit_Radio_CheckedChanged);
            // 
            // Seconds_Label
            // 
            this.Seconds_Label.Name = "Seconds_Label";
            this.Seconds_Label.AutoSize = false;
            this.Seconds_Label.Location = new System.Drawing.Point(54, 80);
            this.Seconds_Label.Size = new System.Drawing.Size(70, 20);
            this.Seconds_Label.Text = "0";
            this.Seconds_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Seconds_Trackbar
            // 
            this.Seconds_Trackbar.Name = "Seconds_Trackbar";
            this.Seconds_Trackbar.AutoSize = false;
            this.Seconds_Trackbar.Location = new System.Drawing.Point(130, 76);
            this.Seconds_Trackbar.Size = new System.Drawing.Size(306, 30);
            this.Seconds_Trackbar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Seconds_Trackbar.Minimum = 1;
            this.Seconds_Trackbar.Maximum = 60;
            this.Seconds_Trackbar.Value = 1;
            this.Seconds_Trackbar.Scroll += new System.EventHandler(this.Seconds_Trackbar_Scroll);
            // 
            // caption6
            // 
            caption6.Name = "caption6";
            caption6.AutoSize = false;
            caption6.Location = new System.Drawing.Point(8, 112);
            caption6.Size = new System.Drawing.Size(36, 20);
            caption6.Text = "Min";
            caption6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ExpoMinLabel
            // 
            this.ExpoMinLabel.Name = "ExpoMinLabel";
            this.ExpoMinLabel.AutoSize = false;
            this.ExpoMinLabel.Location = new System.Drawing.Point(44, 112);
            this.ExpoMinLabel.Size = new System.Drawing.Size(70, 20);
            this.ExpoMinLabel.Text = "";
            this.ExpoMinLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption7
            // 
            caption7.Name = "caption7";
            caption7.AutoSize = false;
            caption7.Location = new System.Drawing.Point(118, 112);
            caption7.Size = new System.Drawing.Size(36, 20);
            caption7.Text = "Max";
            caption7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ExpoMaxLabel
            // 
            this.ExpoMaxLabel.Name = "ExpoMaxLabel";
            this.ExpoMaxLabel.AutoSize = false;
            this.ExpoMaxLabel.Location = new System.Drawing.Point(154, 112);
            this.ExpoMaxLabel.Size = new System.Drawing.Size(70, 20);
            this.ExpoMaxLabel.Text = "";
            this.ExpoMaxLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AutoExposure_Checkbox
            // 
            this.AutoExposure_Checkbox.Name = "AutoExposure_Checkbox";
            this.AutoExposure_Checkbox.Location = new System.Drawing.Point(290, 110);
            this.AutoExposure_Checkbox.Size = new System.Drawing.Size(146, 24);
            this.AutoExposure_Checkbox.Text = "Auto exposure";
            this.AutoExposure_Checkbox.CheckedChanged += new System.EventHandler(this.AutoExposure_Checkbox_CheckedChanged);
            // 
            // Gain_groupBox
            // 
            Gain_groupBox.Name = "Gain_groupBox";
            Gain_groupBox.Location = new System.Drawing.Point(4, 248);
            Gain_groupBox.Size = new System.Drawing.Size(444, 100);
            Gain_groupBox.Text = "Gain / Black / Gamma";
            // 
            // caption8
            // 
            caption8.Name = "caption8";
            caption8.AutoSize = false;
            caption8.Location = new System.Drawing.Point(8, 20);
            caption8.Size = new System.Drawing.Size(40, 20);
            caption8.Text = "Gain";
            caption8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Gain_TextBox
            // 
            this.Gain_TextBox.Name = "Gain_TextBox";
            this.Gain_TextBox.Location = new System.Drawing.Point(54, 20);
            this.Gain_TextBox.Size = new System.Drawing.Size(70, 20);
            // 
            // Gain_Trackbar
            // 
            this.Gain_Trackbar.Name = "Gain_Trackbar";
            this.Gain_Trackbar.AutoSize = false;
            this.Gain_Trackbar.Location = new System.Drawing.Point(130, 16);
            this.Gain_Trackbar.Size = new System.Drawing.Size(172, 30);
            this.Gain_Trackbar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Gain_Trackbar.Scroll += new System.EventHandler(this.Gain_Trackbar_Scroll);
            // 
            // LogModeGain_Checkbox
            // 
            this.LogModeGain_Checkbox.Name = "LogModeGain_Checkbox";
            this.LogModeGain_Checkbox.Location = new System.Drawing.Point(306, 18);
            this.LogModeGain_Checkbox.Size = new System.Drawing.Size(134, 24);
            this.LogModeGain_Checkbox.Text = "Log mode gain";
            // 
            // caption9
            // 
            caption9.Name = "caption9";
            caption9.AutoSize = false;
            caption9.Location = new System.Drawing.Point(8, 48);
            caption9.Size = new System.Drawing.Size(40, 20);
            caption9.Text = "Black";
            caption9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BlackLabel
            // 
            this.BlackLabel.Name = "BlackLabel";
            this.BlackLabel.AutoSize = false;
            this.BlackLabel.Location = new System.Drawing.Point(54, 48);
            this.BlackLabel.Size = new System.Drawing.Size(70, 20);
            this.BlackLabel.Text = "0";
            this.BlackLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BlackTrackbar
            // 
            this.BlackTrackbar.Name = "BlackTrackbar";
            this.BlackTrackbar.AutoSize = false;
            this.BlackTrackbar.Location = new System.Drawing.Point(130, 44);
            this.BlackTrackbar.Size = new System.Drawing.Size(306, 30);
            this.BlackTrackbar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.BlackTrackbar.Scroll += new System.EventHandler(this.BlackTrackbar_Scroll);
            // 
            // GammaCheckBox
            // 
            this.GammaCheckBox.Name = "GammaCheckBox";
            this.GammaCheckBox.Location = new System.Drawing.Point(8, 74);
            this.GammaCheckBox.Size = new System.Drawing.Size(70, 22);
            this.GammaCheckBox.Text = "Gamma";
            this.GammaCheckBox.CheckedChanged += new System.EventHandler(this.GammaCheckBox_CheckedChanged);
            // 
            // GammaLabel
            // 
            this.GammaLabel.Name = "GammaLabel";
            this.GammaLabel.AutoSize = false;
            this.GammaLabel.Location = new System.Drawing.Point(80, 76);
            this.GammaLabel.Size = new System.Drawing.Size(44, 20);
            this.GammaLabel.Text = "1";
            this.GammaLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // GammaMinLabel
            // 
            this.GammaMinLabel.Name = "GammaMinLabel";
            this.GammaMinLabel.AutoSize = false;
            this.GammaMinLabel.Location = new System.Drawing.Point(130, 76);
            this.GammaMinLabel.Size = new System.Drawing.Size(30, 20);
            this.GammaMinLabel.Text = "min";
            this.GammaMinLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // GammaTrackbar
            // 
            this.GammaTrackbar.Name = "GammaTrackbar";
            this.GammaTrackbar.AutoSize = false;
            this.GammaTrackbar.Location = new System.Drawing.Point(162, 72);
            this.GammaTrackbar.Size = new System.Drawing.Size(236, 26);
            this.GammaTrackbar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.GammaTrackbar.Scroll += new System.EventHandler(this.GammaTrackbar_Scroll);
            // 
            // GammaMaxLabel
            // 
            this.GammaMaxLabel.Name = "GammaMaxLabel";
            this.GammaMaxLabel.AutoSize = false;
            this.GammaMaxLabel.Location = new System.Drawing.Point(400, 76);
            this.GammaMaxLabel.Size = new System.Drawing.Size(36, 20);
            this.GammaMaxLabel.Text = "max";
            this.GammaMaxLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Options_groupBox
            // 
            Options_groupBox.Name = "Options_groupBox";
            Options_groupBox.Location = new System.Drawing.Point(4, 350);
            Options_groupBox.Size = new System.Drawing.Size(444, 150);
            Options_groupBox.Text = "Options";
            // 
            // PixelDepth_checkBox
            // 
            this.PixelDepth_checkBox.Name = "PixelDepth_checkBox";
            this.PixelDepth_checkBox.Location = new System.Drawing.Point(8, 16);
            this.PixelDepth_checkBox.Size = new System.Drawing.Size(140, 22);
            this.PixelDepth_checkBox.Text = "Pixel depth";
            this.PixelDepth_checkBox.CheckedChanged += new System.EventHandler(this.PixelDepth_checkBox_CheckedChanged);
            // 
            // Binning_checkBox
            // 
            this.Binning_checkBox.Name = "Binning_checkBox";
            this.Binning_checkBox.Location = new System.Drawing.Point(150, 16);
            this.Binning_checkBox.Size = new System.Drawing.Size(80, 22);
            this.Binning_checkBox.Text = "Binning";
            this.Binning_checkBox.CheckedChanged += new System.EventHandler(this.Binning_checkBox_CheckedChanged);
            // 
            // Binning_Label
            // 
            this.Binning_Label.Name = "Binning_Label";
            this.Binning_Label.AutoSize = false;
            this.Binning_Label.Location = new System.Drawing.Point(232, 17);
            this.Binning_Label.Size = new System.Drawing.Size(50, 20);
            this.Binning_Label.Text = "1x1";
            this.Binning_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // HWTrigger_checkBox
            // 
            this.HWTrigger_checkBox.Name = "HWTrigger_checkBox";
            this.HWTrigger_checkBox.Location = new System.Drawing.Point(290, 16);
            this.HWTrigger_checkBox.Size = new System.Drawing.Size(146, 22);
            this.HWTrigger_checkBox.Text = "Hardware trigger";
            this.HWTrigger_checkBox.CheckedChanged += new System.EventHandler(this.HWTrigger_checkBox_CheckedChanged);
            // 
            // AdditionnalBoolFeature1_Checkbox
            // 
            this.AdditionnalBoolFeature1_Checkbox.Name = "AdditionnalBoolFeature1_Checkbox";
            this.AdditionnalBoolFeature1_Checkbox.Location = new System.Drawing.Point(8, 38);
            this.AdditionnalBoolFeature1_Checkbox.Size = new System.Drawing.Size(140, 22);
            this.AdditionnalBoolFeature1_Checkbox.Text = "Additional feature";
            this.AdditionnalBoolFeature1_Checkbox.Visible = false;
            // 
            // IDSRollingshutter_checkbox
            // 
            this.IDSRollingshutter_checkbox.Name = "IDSRollingshutter_checkbox";
            this.IDSRollingshutter_checkbox.Location = new System.Drawing.Point(150, 38);
            this.IDSRollingshutter_checkbox.Size = new System.Drawing.Size(130, 22);
            this.IDSRollingshutter_checkbox.Text = "Rolling shutter";
            // 
            // ShowBlackref_checkBox
            // 
            this.ShowBlackref_checkBox.Name = "ShowBlackref_checkBox";
            this.ShowBlackref_checkBox.Location = new System.Drawing.Point(290, 38);
            this.ShowBlackref_checkBox.Size = new System.Drawing.Size(146, 22);
            this.ShowBlackref_checkBox.Text = "Show black reference";
            this.ShowBlackref_checkBox.CheckedChanged += new System.EventHandler(this.ShowBlackref_checkBox_CheckedChanged);
            // 
            // Debayer_checkBox
            // 
            this.Debayer_checkBox.Name = "Debayer_checkBox";
            this.Debayer_checkBox.Location = new System.Drawing.Point(8, 60);
            this.Debayer_checkBox.Size = new System.Drawing.Size(140, 22);
            this.Debayer_checkBox.Text = "Debayer";
            this.Debayer_checkBox.CheckedChanged += new System.EventHandler(this.Debayer_checkBox_CheckedChanged);
            // 
            // ADC_checkBox
            // 
            this.ADC_checkBox.Name = "ADC_checkBox";
            this.ADC_checkBox.Location = new System.Drawing.Point(150, 60);
            this.ADC_checkBox.Size = new System.Drawing.Size(130, 22);
            this.ADC_checkBox.Text = "ADC";
            this.ADC_checkBox.CheckedChanged += new System.EventHandler(this.ADC_checkBox_CheckedChanged);
            // 
            // IDSBlack_label
            // 
            this.IDSBlack_label.Name = "IDSBlack_label";
            this.IDSBlack_label.AutoSize = false;
            this.IDSBlack_label.Location = new System.Drawing.Point(8, 86);
            this.IDSBlack_label.Size = new System.Drawing.Size(60, 20);
            this.IDSBlack_label.Text = "Black IDS";
            this.IDSBlack_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // IDS_BlackTrackbar_trackBar
            // 
            this.IDS_BlackTrackbar_trackBar.Name = "IDS_BlackTrackbar_trackBar";
            this.IDS_BlackTrackbar_trackBar.AutoSize = false;
            this.IDS_BlackTrackbar_trackBar.Location = new System.Drawing.Point(70, 82);
            this.IDS_BlackTrackbar_trackBar.Size = new System.Drawing.Size(310, 26);
            this.IDS_BlackTrackbar_trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // IDSBlackValue_label
            // 
            this.IDSBlackValue_label.Name = "IDSBlackValue_label";
            this.IDSBlackValue_label.AutoSize = false;
            this.IDSBlackValue_label.Location = new System.Drawing.Point(384, 86);
            this.IDSBlackValue_label.Size = new System.Drawing.Size(52, 20);
            this.IDSBlackValue_label.Text = "0";
            this.IDSBlackValue_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // WB_R_label
            // 
            this.WB_R_label.Name = "WB_R_label";
            this.WB_R_label.AutoSize = false;
            this.WB_R_label.Location = new System.Drawing.Point(8, 118);
            this.WB_R_label.Size = new System.Drawing.Size(40, 20);
            this.WB_R_label.Text = "WB R";
            this.WB_R_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // WB_R_trackBar
            // 
            this.WB_R_trackBar.Name = "WB_R_trackBar";
            this.WB_R_trackBar.AutoSize = false;
            this.WB_R_trackBar.Location = new System.Drawing.Point(48, 114);
            this.WB_R_trackBar.Size = new System.Drawing.Size(170, 26);
            this.WB_R_trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.WB_R_trackBar.Scroll += new System.EventHandler(this.WB_R_trackBar_Scroll);
            // 
            // WB_B_label
            // 
            this.WB_B_label.Name = "WB_B_label";
            this.WB_B_label.AutoSize = false;
            this.WB_B_label.Location = new System.Drawing.Point(224, 118);
            this.WB_B_label.Size = new System.Drawing.Size(40, 20);
            this.WB_B_label.Text = "WB B";
            this.WB_B_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // WB_B_trackBar
            // 
            this.WB_B_trackBar.Name = "WB_B_trackBar";
            this.WB_B_trackBar.AutoSize = false;
            this.WB_B_trackBar.Location = new System.Drawing.Point(264, 114);
            this.WB_B_trackBar.Size = new System.Drawing.Size(172, 26);
            this.WB_B_trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.WB_B_trackBar.Scroll += new System.EventHandler(this.WB_B_trackBar_Scroll);
            // 
            // AoI_groupBox
            // 
            AoI_groupBox.Name = "AoI_groupBox";
            AoI_groupBox.Location = new System.Drawing.Point(4, 502);
            AoI_groupBox.Size = new System.Drawing.Size(444, 74);
            AoI_groupBox.Text = "AoI";
            // 
            // CancelAoI_Button
            // 
            this.CancelAoI_Button.Name = "CancelAoI_Button";
            this.CancelAoI_Button.Location = new System.Drawing.Point(8, 18);
            this.CancelAoI_Button.Size = new System.Drawing.Size(100, 24);
            this.CancelAoI_Button.Text = "Cancel AoI";
            this.CancelAoI_Button.Click += new System.EventHandler(this.CancelAoI_Button_Click);
            // 
            // CancelTAoI_Button
            // 
            this.CancelTAoI_Button.Name = "CancelTAoI_Button";
            this.CancelTAoI_Button.Location = new System.Drawing.Point(112, 18);
            this.CancelTAoI_Button.Size = new System.Drawing.Size(100, 24);
            this.CancelTAoI_Button.Text = "Cancel TAoI";
            this.CancelTAoI_Button.Click += new System.EventHandler(this.CancelTAoI_Button_Click);
            // 
            // TAOI_Checkbox
            // 
            this.TAOI_Checkbox.Name = "TAOI_Checkbox";
            this.TAOI_Checkbox.Location = new System.Drawing.Point(218, 18);
            this.TAOI_Checkbox.Size = new System.Drawing.Size(60, 24);
            this.TAOI_Checkbox.Text = "TAoI";
            this.TAOI_Checkbox.CheckedChanged += new System.EventHandler(this.TAOI_Checkbox_CheckedChanged);
            // 
            // PresetAoI_comboBox
            // 
            this.PresetAoI_comboBox.Name = "PresetAoI_comboBox";
            this.PresetAoI_comboBox.Location = new System.Drawing.Point(284, 19);
            this.PresetAoI_comboBox.Size = new System.Drawing.Size(152, 21);
            this.PresetAoI_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PresetAoI_comboBox.Items.AddRange(new object[] {"Full frame"});
            // 
            // MosaicHelper_checkBox
            // 
            this.MosaicHelper_checkBox.Name = "MosaicHelper_checkBox";
            this.MosaicHelper_checkBox.Location = new System.Drawing.Point(8, 46);
            this.MosaicHelper_checkBox.Size = new System.Drawing.Size(120, 22);
            this.MosaicHelper_checkBox.Text = "Mosaic helper";
            // 
            // Autocenter_checkBox
            // 
            this.Autocenter_checkBox.Name = "Autocenter_checkBox";
            this.Autocenter_checkBox.Location = new System.Drawing.Point(130, 46);
            this.Autocenter_checkBox.Size = new System.Drawing.Size(120, 22);
            this.Autocenter_checkBox.Text = "Autocenter";
            this.Autocenter_checkBox.CheckedChanged += new System.EventHandler(this.Autocenter_checkBox_CheckedChanged);
            // 
            // groupBox12
            // 
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Location = new System.Drawing.Point(4, 578);
            this.groupBox12.Size = new System.Drawing.Size(444, 100);
            this.groupBox12.Text = "Focus / Dark / Stacking";
            // 
            // Focus_Checkbox
            // 
            this.Focus_Checkbox.Name = "Focus_Checkbox";
            this.Focus_Checkbox.Location = new System.Drawing.Point(8, 16);
            this.Focus_Checkbox.Size = new System.Drawing.Size(70, 22);
            this.Focus_Checkbox.Text = "Focus";
            this.Focus_Checkbox.CheckedChanged += new System.EventHandler(this.Focus_Checkbox_CheckedChanged);
            // 
            // Focus_Threshold_Checkbox
            // 
            this.Focus_Threshold_Checkbox.Name = "Focus_Threshold_Checkbox";
            this.Focus_Threshold_Checkbox.Location = new System.Drawing.Point(80, 16);
            this.Focus_Threshold_Checkbox.Size = new System.Drawing.Size(132, 22);
            this.Focus_Threshold_Checkbox.Text = "Focus threshold";
            this.Focus_Threshold_Checkbox.CheckedChanged += new System.EventHandler(this.Focus_Threshold_Checkbox_CheckedChanged);
            // 
            // EntropyFocusMode_Checkbox
            // 
            this.EntropyFocusMode_Checkbox.Name = "EntropyFocusMode_Checkbox";
            this.EntropyFocusMode_Checkbox.Location = new System.Drawing.Point(214, 16);
            this.EntropyFocusMode_Checkbox.Size = new System.Drawing.Size(112, 22);
            this.EntropyFocusMode_Checkbox.Text = "Entropy mode";
            this.EntropyFocusMode_Checkbox.CheckedChanged += new System.EventHandler(this.EntropyFocusMode_Checkbox_CheckedChanged);
            // 
            // LineAnalysis_checkBox
            // 
            this.LineAnalysis_checkBox.Name = "LineAnalysis_checkBox";
            this.LineAnalysis_checkBox.Location = new System.Drawing.Point(328, 16);
            this.LineAnalysis_checkBox.Size = new System.Drawing.Size(112, 22);
            this.LineAnalysis_checkBox.Text = "Line analysis";
            // 
            // darkframe_button
            // 
            this.darkframe_button.Name = "darkframe_button";
            this.darkframe_button.Location = new System.Drawing.Point(8, 42);
            this.darkframe_button.Size = new System.Drawing.Size(100, 24);
            this.darkframe_button.Text = "Create dark";
            this.darkframe_button.Click += new System.EventHandler(this.darkframe_button_Click);
            // 
            // DarkFrameCount_Label
            // 
            this.DarkFrameCount_Label.Name = "DarkFrameCount_Label";
            this.DarkFrameCount_Label.AutoSize = false;
            this.DarkFrameCount_Label.Location = new System.Drawing.Point(112, 44);
            this.DarkFrameCount_Label.Size = new System.Drawing.Size(100, 20);
            this.DarkFrameCount_Label.Text = "disabled";
            this.DarkFrameCount_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CopyToSequence_Button
            // 
            this.CopyToSequence_Button.Name = "CopyToSequence_Button";
            this.CopyToSequence_Button.Location = new System.Drawing.Point(296, 42);
            this.CopyToSequence_Button.Size = new System.Drawing.Size(140, 24);
            this.CopyToSequence_Button.Text = "Copy to sequence";
            this.CopyToSequence_Button.Click += new System.EventHandler(this.CopyToSequence_Button_Click);
            // 
            // Stacking_Checkbox
            // 
            this.Stacking_Checkbox.Name = "Stacking_Checkbox";
            this.Stacking_Checkbox.Location = new System.Drawing.Point(8, 70);
            this.Stacking_Checkbox.Size = new System.Drawing.Size(100, 22);
            this.Stacking_Checkbox.Text = "Stacking";
            this.Stacking_Checkbox.CheckedChanged += new System.EventHandler(this.Stacking_Checkbox_CheckedChanged);
            // 
            // Imagestackingtext_Label
            // 
            this.Imagestackingtext_Label.Name = "Imagestackingtext_Label";
            this.Imagestackingtext_Label.AutoSize = false;
            this.Imagestackingtext_Label.Location = new System.Drawing.Point(112, 71);
            this.Imagestackingtext_Label.Size = new System.Drawing.Size(200, 20);
            this.Imagestackingtext_Label.Text = "Image stacking";
            this.Imagestackingtext_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption10
            // 
            caption10.Name = "caption10";
            caption10.AutoSize = false;
            caption10.Location = new System.Drawing.Point(8, 682);
            caption10.Size = new System.Drawing.Size(80, 20);
            caption10.Text = "Histogram";
            caption10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Histogram_PictureBox
            // 
            this.Histogram_PictureBox.Name = "Histogram_PictureBox";
            this.Histogram_PictureBox.Location = new System.Drawing.Point(8, 702);
            this.Histogram_PictureBox.Size = new System.Drawing.Size(260, 100);
            this.Histogram_PictureBox.BackColor = System.Drawing.Color.LightGray;
            // 
            // caption11
            // 
            caption11.Name = "caption11";
            caption11.AutoSize = false;
            caption11.Location = new System.Drawing.Point(276, 702);
            caption11.Size = new System.Drawing.Size(34, 20);
            caption11.Text = "Min";
            caption11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MinHisto_Label
            // 
            this.MinHisto_Label.Name = "MinHisto_Label";
            this.MinHisto_Label.AutoSize = false;
            this.MinHisto_Label.Location = new System.Drawing.Point(312, 702);
            this.MinHisto_Label.Size = new System.Drawing.Size(60, 20);
            this.MinHisto_Label.Text = "";
            this.MinHisto_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption12
            // 
            caption12.Name = "caption12";
            caption12.AutoSize = false;
            caption12.Location = new System.Drawing.Point(276, 724);
            caption12.Size = new System.Drawing.Size(34, 20);
            caption12.Text = "Max";
            caption12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MaxHisto_Label
            // 
            this.MaxHisto_Label.Name = "MaxHisto_Label";
            this.MaxHisto_Label.AutoSize = false;
            this.MaxHisto_Label.Location = new System.Drawing.Point(312, 724);
            this.MaxHisto_Label.Size = new System.Drawing.Size(60, 20);
            this.MaxHisto_Label.Text = "";
            this.MaxHisto_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Format_groupBox
            // 
            Format_groupBox.Name = "Format_groupBox";
            Format_groupBox.Location = new System.Drawing.Point(4, 2);
            Format_groupBox.Size = new System.Drawing.Size(444, 70);
            Format_groupBox.Text = "Format";
            // 
            // FormatTIFF_Radio
            // 
            this.FormatTIFF_Radio.Name = "FormatTIFF_Radio";
            this.FormatTIFF_Radio.Location = new System.Drawing.Point(8, 18);
            this.FormatTIFF_Radio.Size = new System.Drawing.Size(60, 22);
            this.FormatTIFF_Radio.Text = "TIFF";
            this.FormatTIFF_Radio.CheckedChanged += new System.EventHandler(this.FormatTIFF_Radio_CheckedChanged);
            // 
            // FormatAVI_Radio
            // 
            this.FormatAVI_Radio.Name = "FormatAVI_Radio";
            this.FormatAVI_Radio.Location = new System.Drawing.Point(72, 18);
            this.FormatAVI_Radio.Size = new System.Drawing.Size(60, 22);
            this.FormatAVI_Radio.Text = "AVI";
            this.FormatAVI_Radio.CheckedChanged += new System.EventHandler(this.FormatAVI_Radio_CheckedChanged);
            // 
            // SER_Radio
            // 
            this.SER_Radio.Name = "SER_Radio";
            this.SER_Radio.Location = new System.Drawing.Point(136, 18);
            this.SER_Radio.Size = new System.Drawing.Size(60, 22);
            this.SER_Radio.Text = "SER";
            this.SER_Radio.CheckedChanged += new System.EventHandler(this.SER_Radio_CheckedChanged);
            // 
            // GNK_radio
            // 
            this.GNK_radio.Name = "GNK_radio";
            this.GNK_radio.Location = new System.Drawing.Point(200, 18);
            this.GNK_radio.Size = new System.Drawing.Size(60, 22);
            this.GNK_radio.Text = "GNK";
            this.GNK_radio.CheckedChanged += new System.EventHandler(this.GNK_radio_CheckedChanged);
            // 
            // FormatADV_radio
            // 
            this.FormatADV_radio.Name = "FormatADV_radio";
            this.FormatADV_radio.Location = new System.Drawing.Point(264, 18);
            this.FormatADV_radio.Size = new System.Drawing.Size(60, 22);
            this.FormatADV_radio.Text = "ADV";
            this.FormatADV_radio.CheckedChanged += new System.EventHandler(this.FormatADV_radio_CheckedChanged);
            // 
            // SEROptionsIsFlat_Checkbox
            // 
            this.SEROptionsIsFlat_Checkbox.Name = "SEROptionsIsFlat_Checkbox";
            this.SEROptionsIsFlat_Checkbox.Location = new System.Drawing.Point(8, 42);
            this.SEROptionsIsFlat_Checkbox.Size = new System.Drawing.Size(100, 22);
            this.SEROptionsIsFlat_Checkbox.Text = "Flat";
            this.SEROptionsIsFlat_Checkbox.CheckedChanged += new System.EventHandler(this.SEROptionsIsFlat_Checkbox_CheckedChanged);
            // 
            // SEROptionsIsOffset_checkBox
            // 
            this.SEROptionsIsOffset_checkBox.Name = "SEROptionsIsOffset_checkBox";
            this.SEROptionsIsOffset_checkBox.Location = new System.Drawing.Point(112, 42);
            this.SEROptionsIsOffset_checkBox.Size = new System.Drawing.Size(120, 22);
            this.SEROptionsIsOffset_checkBox.Text = "Offset / Dark";
            this.SEROptionsIsOffset_checkBox.CheckedChanged += new System.EventHandler(this.SEROptionsIsOffset_checkBox_CheckedChanged);
            // 
            // Directory_groupBox
            // 
            Directory_groupBox.Name = "Directory_groupBox";
            Directory_groupBox.Location = new System.Drawing.Point(4, 74);
            Directory_groupBox.Size = new System.Drawing.Size(444, 74);
            Directory_groupBox.Text = "Répertoire / Directory";
            // 
            // Directory_Button
            // 
            this.Directory_Button.Name = "Directory_Button";
            this.Directory_Button.Location = new System.Drawing.Point(8, 18);
            this.Directory_Button.Size = new System.Drawing.Size(90, 24);
            this.Directory_Button.Text = "Directory...";
            this.Directory_Button.Click += new System.EventHandler(this.Directory_Button_Click);
            // 
            // DirectoryName_label
            // 
            this.DirectoryName_label.Name = "DirectoryName_label";
            this.DirectoryName_label.AutoSize = false;
            this.DirectoryName_label.Location = new System.Drawing.Point(104, 20);
            this.DirectoryName_label.Size = new System.Drawing.Size(332, 20);
            this.DirectoryName_label.Text = "";
            this.DirectoryName_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption13
            // 
            caption13.Name = "caption13";
            caption13.AutoSize = false;
            caption13.Location = new System.Drawing.Point(8, 46);
            caption13.Size = new System.Drawing.Size(50, 20);
            caption13.Text = "Filter";
            caption13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MainFilter_comboBox
            // 
            this.MainFilter_comboBox.Name = "MainFilter_comboBox";
            this.MainFilter_comboBox.Location = new System.Drawing.Point(60, 46);
            this.MainFilter_comboBox.Size = new System.Drawing.Size(160, 21);
            this.MainFilter_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MainFilter_comboBox.SelectedIndexChanged += new System.EventHandler(this.MainFilter_comboBox_SelectedIndexChanged);
            // 
            // TriggerModes_GroupBox
            // 
            this.TriggerModes_GroupBox.Name = "TriggerModes_GroupBox";
            this.TriggerModes_GroupBox.Location = new System.Drawing.Point(4, 150);
            this.TriggerModes_GroupBox.Size = new System.Drawing.Size(444, 466);
            this.TriggerModes_GroupBox.Text = "Modes";
            // 
            // FreeRun_Group
            // 
            this.FreeRun_Group.Name = "FreeRun_Group";
            this.FreeRun_Group.Location = new System.Drawing.Point(6, 16);
            this.FreeRun_Group.Size = new System.Drawing.Size(432, 236);
            this.FreeRun_Group.Text = "Freerun";
            // 
            // FreerunStart_Button
            // 
            this.FreerunStart_Button.Name = "FreerunStart_Button";
            this.FreerunStart_Button.Location = new System.Drawing.Point(8, 18);
            this.FreerunStart_Button.Size = new System.Drawing.Size(80, 26);
            this.FreerunStart_Button.Text = "Start";
            this.FreerunStart_Button.Enabled = false;
            this.FreerunStart_Button.Click += new System.EventHandler(this.FreerunStart_Button_Click);
            // 
            // FreerunStop_Button
            // 
            this.FreerunStop_Button.Name = "FreerunStop_Button";
            this.FreerunStop_Button.Location = new System.Drawing.Point(92, 18);
            this.FreerunStop_Button.Size = new System.Drawing.Size(80, 26);
            this.FreerunStop_Button.Text = "Stop";
            this.FreerunStop_Button.Enabled = false;
            this.FreerunStop_Button.Click += new System.EventHandler(this.FreerunStop_Button_Click);
            // 
            // Pause_Button
            // 
            this.Pause_Button.Name = "Pause_Button";
            this.Pause_Button.Location = new System.Drawing.Point(176, 18);
            this.Pause_Button.Size = new System.Drawing.Size(80, 26);
            this.Pause_Button.Text = "Pause";
            this.Pause_Button.Appearance = System.Windows.Forms.Appearance.Button;
            this.Pause_Button.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Pause_Button.Enabled = false;
            this.Pause_Button.CheckedChanged += new System.EventHandler(this.Pause_Button_CheckedChanged);
            // 
            // AutoStart_button
            // 
            this.AutoStart_button.Name = "AutoStart_button";
            this.AutoStart_button.Location = new System.Drawing.Point(260, 18);
            this.AutoStart_button.Size = new System.Drawing.Size(90, 26);
            this.AutoStart_button.Text = "Auto start";
            this.AutoStart_button.Enabled = false;
            this.AutoStart_button.Click += new System.EventHandler(this.AutoStart_button_Click);
            // 
            // FreerunLimit_Checkbox
            // 
            this.FreerunLimit_Checkbox.Name = "FreerunLimit_Checkbox";
            this.FreerunLimit_Checkbox.Location = new System.Drawing.Point(8, 50);
            this.FreerunLimit_Checkbox.Size = new System.Drawing.Size(120, 22);
            this.FreerunLimit_Checkbox.Text = "Limit";
            this.FreerunLimit_Checkbox.CheckedChanged += new System.EventHandler(this.FreerunLimit_Checkbox_CheckedChanged);
            // 
            // Freerunlimit_Groupbox
            // 
            this.Freerunlimit_Groupbox.Name = "Freerunlimit_Groupbox";
            this.Freerunlimit_Groupbox.Location = new System.Drawing.Point(8, 72);
            this.Freerunlimit_Groupbox.Size = new System.Drawing.Size(250, 74);
            this.Freerunlimit_Groupbox.Text = "Limit";
            this.Freerunlimit_Groupbox.Enabled = false;
            // 
            // FreerunLimit_textbox
            // 
            this.FreerunLimit_textbox.Name = "FreerunLimit_textbox";
            this.FreerunLimit_textbox.Location = new System.Drawing.Point(8, 20);
            this.FreerunLimit_textbox.Size = new System.Drawing.Size(80, 20);
            this.FreerunLimit_textbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FreerunLimit_textbox_KeyPress);
            this.FreerunLimit_textbox.TextChanged += new System.EventHandler(this.FreerunLimit_textbox_TextChanged);
            // 
            // FreeRunLimiterMode_Listbox
            // 
            this.FreeRunLimiterMode_Listbox.Name = "FreeRunLimiterMode_Listbox";
            this.FreeRunLimiterMode_Listbox.Location = new System.Drawing.Point(96, 16);
            this.FreeRunLimiterMode_Listbox.Size = new System.Drawing.Size(146, 50);
            this.FreeRunLimiterMode_Listbox.Items.AddRange(new object[] {"Seconds", "Images"});
            this.FreeRunLimiterMode_Listbox.SelectedIndexChanged += new System.EventHandler(this.FreeRunLimiterMode_Listbox_SelectedIndexChanged);
            // 
            // caption14
            // 
            caption14.Name = "caption14";
            caption14.AutoSize = false;
            caption14.Location = new System.Drawing.Point(266, 78);
            caption14.Size = new System.Drawing.Size(90, 20);
            caption14.Text = "Images saved";
            caption14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FreerunImagesSaved_Label
            // 
            this.FreerunImagesSaved_Label.Name = "FreerunImagesSaved_Label";
            this.FreerunImagesSaved_Label.AutoSize = false;
            this.FreerunImagesSaved_Label.Location = new System.Drawing.Point(358, 78);
            this.FreerunImagesSaved_Label.Size = new System.Drawing.Size(66, 20);
            this.FreerunImagesSaved_Label.Text = "0";
            this.FreerunImagesSaved_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption15
            // 
            caption15.Name = "caption15";
            caption15.AutoSize = false;
            caption15.Location = new System.Drawing.Point(266, 100);
            caption15.Size = new System.Drawing.Size(90, 20);
            caption15.Text = "Save fps";
            caption15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SaveFPS_Label
            // 
            this.SaveFPS_Label.Name = "SaveFPS_Label";
            this.SaveFPS_Label.AutoSize = false;
            this.SaveFPS_Label.Location = new System.Drawing.Point(358, 100);
            this.SaveFPS_Label.Size = new System.Drawing.Size(66, 20);
            this.SaveFPS_Label.Text = "0";
            this.SaveFPS_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.SaveFPS_Label.Click += new System.EventHandler(this.SaveFPS_Label_Click);
            // 
            // caption16
            // 
            caption16.Name = "caption16";
            caption16.AutoSize = false;
            caption16.Location = new System.Drawing.Point(266, 122);
            caption16.Size = new System.Drawing.Size(90, 20);
            caption16.Text = "Elapsed time";
            caption16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FreeRunElapsedTime_Label
            // 
            this.FreeRunElapsedTime_Label.Name = "FreeRunElapsedTime_Label";
            this.FreeRunElapsedTime_Label.AutoSize = false;
            this.FreeRunElapsedTime_Label.Location = new System.Drawing.Point(358, 122);
            this.FreeRunElapsedTime_Label.Size = new System.Drawing.Size(66, 20);
            this.FreeRunElapsedTime_Label.Text = "0";
            this.FreeRunElapsedTime_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ShowLastAcquisitionRepartition_button
            // 
            this.ShowLastAcquisitionRepartition_button.Name = "ShowLastAcquisitionRepartition_button";
            this.ShowLastAcquisitionRepartition_button.Location = new System.Drawing.Point(8, 152);
            this.ShowLastAcquisitionRepartition_button.Size = new System.Drawing.Size(200, 26);
            this.ShowLastAcquisitionRepartition_button.Text = "Last acquisition repartition";
            this.ShowLastAcquisitionRepartition_button.Click += new System.EventHandler(this.ShowLastAcquisitionRepartition_button_Click);
            // 
            // SSM_Label
            // 
            this.SSM_Label.Name = "SSM_Label";
            this.SSM_Label.AutoSize = false;
            this.SSM_Label.Location = new System.Drawing.Point(216, 155);
            this.SSM_Label.Size = new System.Drawing.Size(200, 20);
            this.SSM_Label.Text = "SSM";
            this.SSM_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.SSM_Label.Visible = false;
            // 
            // caption17
            // 
            caption17.Name = "caption17";
            caption17.AutoSize = false;
            caption17.Location = new System.Drawing.Point(8, 186);
            caption17.Size = new System.Drawing.Size(200, 20);
            caption17.Text = "Histogram";
            caption17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Histogram2_PictureBox
            // 
            this.Histogram2_PictureBox.Name = "Histogram2_PictureBox";
            this.Histogram2_PictureBox.Location = new System.Drawing.Point(216, 180);
            this.Histogram2_PictureBox.Size = new System.Drawing.Size(208, 50);
            this.Histogram2_PictureBox.BackColor = System.Drawing.Color.LightGray;
            this.Histogram2_PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // Timed_GroupBox
            // 
            Timed_GroupBox.Name = "Timed_GroupBox";
            Timed_GroupBox.Location = new System.Drawing.Point(6, 256);
            Timed_GroupBox.Size = new System.Drawing.Size(432, 200);
            Timed_GroupBox.Text = "Timed";
            // 
            // caption18
            // 
            caption18.Name = "caption18";
            caption18.AutoSize = false;
            caption18.Location = new System.Drawing.Point(8, 20);
            caption18.Size = new System.Drawing.Size(110, 20);
            caption18.Text = "Start (h : m : s)";
            caption18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Timed_Hour_Inputbox
            // 
            this.Timed_Hour_Inputbox.Name = "Timed_Hour_Inputbox";
            this.Timed_Hour_Inputbox.Location = new System.Drawing.Point(120, 20);
            this.Timed_Hour_Inputbox.Size = new System.Drawing.Size(40, 20);
            this.Timed_Hour_Inputbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Timed_Hour_Inputbox_KeyPress);
            this.Timed_Hour_Inputbox.LostFocus += new System.EventHandler(this.Timed_Hour_Inputbox_LostFocus);
            // 
            // Timed_Minutes_InputBox
            // 
            this.Timed_Minutes_InputBox.Name = "Timed_Minutes_InputBox";
            this.Timed_Minutes_InputBox.Location = new System.Drawing.Point(166, 20);
            this.Timed_Minutes_InputBox.Size = new System.Drawing.Size(40, 20);
            this.Timed_Minutes_InputBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Timed_Minutes_InputBox_KeyPress);
            this.Timed_Minutes_InputBox.LostFocus += new System.EventHandler(this.Timed_Minutes_InputBox_LostFocus);
            // 
            // timed_seconds_inputbox
            // 
            this.timed_seconds_inputbox.Name = "timed_seconds_inputbox";
            this.timed_seconds_inputbox.Location = new System.Drawing.Point(212, 20);
            this.timed_seconds_inputbox.Size = new System.Drawing.Size(40, 20);
            this.timed_seconds_inputbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.timed_seconds_inputbox_KeyPress);
            this.timed_seconds_inputbox.LostFocus += new System.EventHandler(this.timed_seconds_inputbox_LostFocus);
            // 
            // caption19
            // 
            caption19.Name = "caption19";
            caption19.AutoSize = false;
            caption19.Location = new System.Drawing.Point(8, 48);
            caption19.Size = new System.Drawing.Size(110, 20);
            caption19.Text = "Duration (s)";
            caption19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Timed_duration_Inputbox
            // 
            this.Timed_duration_Inputbox.Name = "Timed_duration_Inputbox";
            this.Timed_duration_Inputbox.Location = new System.Drawing.Point(120, 48);
            this.Timed_duration_Inputbox.Size = new System.Drawing.Size(60, 20);
            this.Timed_duration_Inputbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Timed_duration_Inputbox_KeyPress);
            this.Timed_duration_Inputbox.LostFocus += new System.EventHandler(this.Timed_duration_Inputbox_LostFocus);
            // 
            // caption20
            // 
            caption20.Name = "caption20";
            caption20.AutoSize = false;
            caption20.Location = new System.Drawing.Point(8, 76);
            caption20.Size = new System.Drawing.Size(110, 20);
            caption20.Text = "Pause (s)";
            caption20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Timed_Pause_Inputbox
            // 
            this.Timed_Pause_Inputbox.Name = "Timed_Pause_Inputbox";
            this.Timed_Pause_Inputbox.Location = new System.Drawing.Point(120, 76);
            this.Timed_Pause_Inputbox.Size = new System.Drawing.Size(60, 20);
            this.Timed_Pause_Inputbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Timed_Pause_Inputbox_KeyPress);
            this.Timed_Pause_Inputbox.LostFocus += new System.EventHandler(this.Timed_Pause_Inputbox_LostFocus);
            // 
            // caption21
            // 
            caption21.Name = "caption21";
            caption21.AutoSize = false;
            caption21.Location = new System.Drawing.Point(8, 104);
            caption21.Size = new System.Drawing.Size(110, 20);
            caption21.Text = "Repeat";
            caption21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Timed_Repeat_Inputbox
            // 
            this.Timed_Repeat_Inputbox.Name = "Timed_Repeat_Inputbox";
            this.Timed_Repeat_Inputbox.Location = new System.Drawing.Point(120, 104);
            this.Timed_Repeat_Inputbox.Size = new System.Drawing.Size(60, 20);
            this.Timed_Repeat_Inputbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Timed_Repeat_Inputbox_KeyPress);
            this.Timed_Repeat_Inputbox.LostFocus += new System.EventHandler(this.Timed_Repeat_Inputbox_LostFocus);
            // 
            // Timed_Start_Button
            // 
            this.Timed_Start_Button.Name = "Timed_Start_Button";
            this.Timed_Start_Button.Location = new System.Drawing.Point(8, 134);
            this.Timed_Start_Button.Size = new System.Drawing.Size(80, 26);
            this.Timed_Start_Button.Text = "Start";
            this.Timed_Start_Button.Click += new System.EventHandler(this.Timed_Start_Button_Click);
            // 
            // Timed_Stop_Button
            // 
            this.Timed_Stop_Button.Name = "Timed_Stop_Button";
            this.Timed_Stop_Button.Location = new System.Drawing.Point(92, 134);
            this.Timed_Stop_Button.Size = new System.Drawing.Size(80, 26);
            this.Timed_Stop_Button.Text = "Stop";
            this.Timed_Stop_Button.Enabled = false;
            this.Timed_Stop_Button.Click += new System.EventHandler(this.Timed_Stop_Button_Click);
            // 
            // TimedStatus_Label
            // 
            this.TimedStatus_Label.Name = "TimedStatus_Label";
            this.TimedStatus_Label.AutoSize = false;
            this.TimedStatus_Label.Location = new System.Drawing.Point(8, 168);
            this.TimedStatus_Label.Size = new System.Drawing.Size(260, 20);
            this.TimedStatus_Label.Text = "";
            this.TimedStatus_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Timed_TimeCount_Label
            // 
            this.Timed_TimeCount_Label.Name = "Timed_TimeCount_Label";
            this.Timed_TimeCount_Label.AutoSize = false;
            this.Timed_TimeCount_Label.Location = new System.Drawing.Point(272, 168);
            this.Timed_TimeCount_Label.Size = new System.Drawing.Size(150, 20);
            this.Timed_TimeCount_Label.Text = "";
            this.Timed_TimeCount_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption22
            // 
            caption22.Name = "caption22";
            caption22.AutoSize = false;
            caption22.Location = new System.Drawing.Point(34, 6);
            caption22.Size = new System.Drawing.Size(90, 20);
            caption22.Text = "Filter";
            caption22.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption23
            // 
            caption23.Name = "caption23";
            caption23.AutoSize = false;
            caption23.Location = new System.Drawing.Point(128, 6);
            caption23.Size = new System.Drawing.Size(52, 20);
            caption23.Text = "Exp (ms)";
            caption23.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption24
            // 
            caption24.Name = "caption24";
            caption24.AutoSize = false;
            caption24.Location = new System.Drawing.Point(184, 6);
            caption24.Size = new System.Drawing.Size(52, 20);
            caption24.Text = "Gain";
            caption24.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption25
            // 
            caption25.Name = "caption25";
            caption25.AutoSize = false;
            caption25.Location = new System.Drawing.Point(240, 6);
            caption25.Size = new System.Drawing.Size(52, 20);
            caption25.Text = "Gamma";
            caption25.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption26
            // 
            caption26.Name = "caption26";
            caption26.AutoSize = false;
            caption26.Location = new System.Drawing.Point(296, 6);
            caption26.Size = new System.Drawing.Size(52, 20);
            caption26.Text = "Black";
            caption26.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption27
            // 
            caption27.Name = "caption27";
            caption27.AutoSize = false;
            caption27.Location = new System.Drawing.Point(352, 6);
            caption27.Size = new System.Drawing.Size(52, 20);
            caption27.Text = "Clock";
            caption27.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption28
            // 
            caption28.Name = "caption28";
            caption28.AutoSize = false;
            caption28.Location = new System.Drawing.Point(408, 6);
            caption28.Size = new System.Drawing.Size(40, 20);
            caption28.Text = "Bin";
            caption28.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Activate_checkBox1
            // 
            this.Activate_checkBox1.Name = "Activate_checkBox1";
            this.Activate_checkBox1.Location = new System.Drawing.Point(8, 32);
            this.Activate_checkBox1.Size = new System.Drawing.Size(22, 22);
            this.Activate_checkBox1.Text = "";
            // 
            // Line_panel1
            // 
            this.Line_panel1.Name = "Line_panel1";
            this.Line_panel1.Location = new System.Drawing.Point(32, 28);
            this.Line_panel1.Size = new System.Drawing.Size(420, 30);
            // 
            // Filter_comboBox1
            // 
            this.Filter_comboBox1.Name = "Filter_comboBox1";
            this.Filter_comboBox1.Location = new System.Drawing.Point(2, 4);
            this.Filter_comboBox1.Size = new System.Drawing.Size(90, 21);
            this.Filter_comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // Exp_textBox1
            // 
            this.Exp_textBox1.Name = "Exp_textBox1";
            this.Exp_textBox1.Location = new System.Drawing.Point(96, 4);
            this.Exp_textBox1.Size = new System.Drawing.Size(52, 20);
            this.Exp_textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Exp_textBox1_KeyPress_1);
            // 
            // Gain_textBox1
            // 
            this.Gain_textBox1.Name = "Gain_textBox1";
            this.Gain_textBox1.Location = new System.Drawing.Point(152, 4);
            this.Gain_textBox1.Size = new System.Drawing.Size(52, 20);
            this.Gain_textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Gain_textBox1_KeyPress_1);
            // 
            // Gamma_textBox1
            // 
            this.Gamma_textBox1.Name = "Gamma_textBox1";
            this.Gamma_textBox1.Location = new System.Drawing.Point(208, 4);
            this.Gamma_textBox1.Size = new System.Drawing.Size(52, 20);
            this.Gamma_textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Gamma_textBox1_KeyPress_1);
            // 
            // Black_textBox1
            // 
            this.Black_textBox1.Name = "Black_textBox1";
            this.Black_textBox1.Location = new System.Drawing.Point(264, 4);
            this.Black_textBox1.Size = new System.Drawing.Size(52, 20);
            this.Black_textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Black_textBox1_KeyPress_1);
            // 
            // Clock_textBox1
            // 
            this.Clock_textBox1.Name = "Clock_textBox1";
            this.Clock_textBox1.Location = new System.Drawing.Point(320, 4);
            this.Clock_textBox1.Size = new System.Drawing.Size(52, 20);
            this.Clock_textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Clock_textBox1_KeyPress_1);
            // 
            // Bin_comboBox1
            // 
            this.Bin_comboBox1.Name = "Bin_comboBox1";
            this.Bin_comboBox1.Location = new System.Drawing.Point(376, 4);
            this.Bin_comboBox1.Size = new System.Drawing.Size(40, 21);
            this.Bin_comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Bin_comboBox1.Items.AddRange(new object[] {"1", "2", "3", "4"});
            // 
            // Activate_checkBox2
            // 
            this.Activate_checkBox2.Name = "Activate_checkBox2";
            this.Activate_checkBox2.Location = new System.Drawing.Point(8, 64);
            this.Activate_checkBox2.Size = new System.Drawing.Size(22, 22);
            this.Activate_checkBox2.Text = "";
            // 
            // Line_panel2
            // 
            this.Line_panel2.Name = "Line_panel2";
            this.Line_panel2.Location = new System.Drawing.Point(32, 60);
            this.Line_panel2.Size = new System.Drawing.Size(420, 30);
            // 
            // Filter_comboBox2
            // 
            this.Filter_comboBox2.Name = "Filter_comboBox2";
            this.Filter_comboBox2.Location = new System.Drawing.Point(2, 4);
            this.Filter_comboBox2.Size = new System.Drawing.Size(90, 21);
            this.Filter_comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // Exp_textBox2
            // 
            this.Exp_textBox2.Name = "Exp_textBox2";
            this.Exp_textBox2.Location = new System.Drawing.Point(96, 4);
            this.Exp_textBox2.Size = new System.Drawing.Size(52, 20);
            this.Exp_textBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Exp_textBox2_KeyPress);
            // 
            // Gain_textBox2
            // 
            this.Gain_textBox2.Name = "Gain_textBox2";
            this.Gain_textBox2.Location = new System.Drawing.Point(152, 4);
            this.Gain_textBox2.Size = new System.Drawing.Size(52, 20);
            this.Gain_textBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Gain_textBox2_KeyPress);
            // 
            // Gamma_textBox2
            // 
            this.Gamma_textBox2.Name = "Gamma_textBox2";
            this.Gamma_textBox2.Location = new System.Drawing.Point(208, 4);
            this.Gamma_textBox2.Size = new System.Drawing.Size(52, 20);
            this.Gamma_textBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Gamma_textBox2_KeyPress);
            // 
            // Black_textBox2
            // 
            this.Black_textBox2.Name = "Black_textBox2";
            this.Black_textBox2.Location = new System.Drawing.Point(264, 4);
            this.Black_textBox2.Size = new System.Drawing.Size(52, 20);
            this.Black_textBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Black_textBox2_KeyPress);
            // 
            // Clock_textBox2
            // 
            this.Clock_textBox2.Name = "Clock_textBox2";
            this.Clock_textBox2.Location = new System.Drawing.Point(320, 4);
            this.Clock_textBox2.Size = new System.Drawing.Size(52, 20);
            this.Clock_textBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Clock_textBox2_KeyPress);
            // 
            // Bin_comboBox2
            // 
            this.Bin_comboBox2.Name = "Bin_comboBox2";
            this.Bin_comboBox2.Location = new System.Drawing.Point(376, 4);
            this.Bin_comboBox2.Size = new System.Drawing.Size(40, 21);
            this.Bin_comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Bin_comboBox2.Items.AddRange(new object[] {"1", "2", "3", "4"});
            // 
            // Activate_checkBox3
            // 
            this.Activate_checkBox3.Name = "Activate_checkBox3";
            this.Activate_checkBox3.Location = new System.Drawing.Point(8, 96);
            this.Activate_checkBox3.Size = new System.Drawing.Size(22, 22);
            this.Activate_checkBox3.Text = "";
            // 
            // Line_panel3
            // 
            this.Line_panel3.Name = "Line_panel3";
            this.Line_panel3.Location = new System.Drawing.Point(32, 92);
            this.Line_panel3.Size = new System.Drawing.Size(420, 30);
            // 
            // Filter_comboBox3
            // 
            this.Filter_comboBox3.Name = "Filter_comboBox3";
            this.Filter_comboBox3.Location = new System.Drawing.Point(2, 4);
            this.Filter_comboBox3.Size = new System.Drawing.Size(90, 21);
            this.Filter_comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // Exp_textBox3
            // 
            this.Exp_textBox3.Name = "Exp_textBox3";
            this.Exp_textBox3.Location = new System.Drawing.Point(96, 4);
            this.Exp_textBox3.Size = new System.Drawing.Size(52, 20);
            this.Exp_textBox3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Exp_textBox3_KeyPress);
            // 
            // Gain_textBox3
            // 
            this.Gain_textBox3.Name = "Gain_textBox3";
            this.Gain_textBox3.Location = new System.Drawing.Point(152, 4);
            this.Gain_textBox3.Size = new System.Drawing.Size(52, 20);
            this.Gain_textBox3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Gain_textBox3_KeyPress);
            // 
            // Gamma_textBox3
            // 
            this.Gamma_textBox3.Name = "Gamma_textBox3";
            this.Gamma_textBox3.Location = new System.Drawing.Point(208, 4);
            this.Gamma_textBox3.Size = new System.Drawing.Size(52, 20);
            this.Gamma_textBox3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Gamma_textBox3_KeyPress);
            // 
            // Black_textBox3
            // 
            this.Black_textBox3.Name = "Black_textBox3";
            this.Black_textBox3.Location = new System.Drawing.Point(264, 4);
            this.Black_textBox3.Size = new System.Drawing.Size(52, 20);
            this.Black_textBox3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Black_textBox3_KeyPress);
            // 
            // Clock_textBox3
            // 
            this.Clock_textBox3.Name = "Clock_textBox3";
            this.Clock_textBox3.Location = new System.Drawing.Point(320, 4);
            this.Clock_textBox3.Size = new System.Drawing.Size(52, 20);
            this.Clock_textBox3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Clock_textBox3_KeyPress);
            // 
            // Bin_comboBox3
            // 
            this.Bin_comboBox3.Name = "Bin_comboBox3";
            this.Bin_comboBox3.Location = new System.Drawing.Point(376, 4);
            this.Bin_comboBox3.Size = new System.Drawing.Size(40, 21);
            this.Bin_comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Bin_comboBox3.Items.AddRange(new object[] {"1", "2", "3", "4"});
            // 
            // Activate_checkBox4
            // 
            this.Activate_checkBox4.Name = "Activate_checkBox4";
            this.Activate_checkBox4.Location = new System.Drawing.Point(8, 128);
            this.Activate_checkBox4.Size = new System.Drawing.Size(22, 22);
            this.Activate_checkBox4.Text = "";
            // 
            // Line_panel4
            // 
            this.Line_panel4.Name = "Line_panel4";
            this.Line_panel4.Location = new System.Drawing.Point(32, 124);
            this.Line_panel4.Size = new System.Drawing.Size(420, 30);
            // 
            // Filter_comboBox4
            // 
            this.Filter_comboBox4.Name = "Filter_comboBox4";
            this.Filter_comboBox4.Location = new System.Drawing.Point(2, 4);
            this.Filter_comboBox4.Size = new System.Drawing.Size(90, 21);
            this.Filter_comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // Exp_textBox4
            // 
            this.Exp_textBox4.Name = "Exp_textBox4";
            this.Exp_textBox4.Location = new System.Drawing.Point(96, 4);
            this.Exp_textBox4.Size = new System.Drawing.Size(52, 20);
            // 
            // Gain_textBox4
            // 
            this.Gain_textBox4.Name = "Gain_textBox4";
            this.Gain_textBox4.Location = new System.Drawing.Point(152, 4);
            this.Gain_textBox4.Size = new System.Drawing.Size(52, 20);
            // 
            // Gamma_textBox4
            // 
            this.Gamma_textBox4.Name = "Gamma_textBox4";
            this.Gamma_textBox4.Location = new System.Drawing.Point(208, 4);
            this.Gamma_textBox4.Size = new System.Drawing.Size(52, 20);
            // 
            // Black_textBox4
            // 
            this.Black_textBox4.Name = "Black_textBox4";
            this.Black_textBox4.Location = new System.Drawing.Point(264, 4);
            this.Black_textBox4.Size = new System.Drawing.Size(52, 20);
            // 
            // Clock_textBox4
            // 
            this.Clock_textBox4.Name = "Clock_textBox4";
            this.Clock_textBox4.Location = new System.Drawing.Point(320, 4);
            this.Clock_textBox4.Size = new System.Drawing.Size(52, 20);
            // 
            // Bin_comboBox4
            // 
            this.Bin_comboBox4.Name = "Bin_comboBox4";
            this.Bin_comboBox4.Location = new System.Drawing.Point(376, 4);
            this.Bin_comboBox4.Size = new System.Drawing.Size(40, 21);
            this.Bin_comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Bin_comboBox4.Items.AddRange(new object[] {"1", "2", "3", "4"});
            // 
            // caption29
            // 
            caption29.Name = "caption29";
            caption29.AutoSize = false;
            caption29.Location = new System.Drawing.Point(8, 164);
            caption29.Size = new System.Drawing.Size(180, 20);
            caption29.Text = "Repetitions";
            caption29.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Sequence_Repetition_Textbox
            // 
            this.Sequence_Repetition_Textbox.Name = "Sequence_Repetition_Textbox";
            this.Sequence_Repetition_Textbox.Location = new System.Drawing.Point(190, 164);
            this.Sequence_Repetition_Textbox.Size = new System.Drawing.Size(60, 20);
            this.Sequence_Repetition_Textbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Sequence_Repetition_Textbox_KeyPress);
            // 
            // caption30
            // 
            caption30.Name = "caption30";
            caption30.AutoSize = false;
            caption30.Location = new System.Drawing.Point(8, 190);
            caption30.Size = new System.Drawing.Size(180, 20);
            caption30.Text = "Delay between filters (s)";
            caption30.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Sequence_DelayBetweenFilters_Textbox
            // 
            this.Sequence_DelayBetweenFilters_Textbox.Name = "Sequence_DelayBetweenFilters_Textbox";
            this.Sequence_DelayBetweenFilters_Textbox.Location = new System.Drawing.Point(190, 190);
            this.Sequence_DelayBetweenFilters_Textbox.Size = new System.Drawing.Size(60, 20);
            this.Sequence_DelayBetweenFilters_Textbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Sequence_DelayBetweenFilters_Textbox_KeyPress);
            // 
            // caption31
            // 
            caption31.Name = "caption31";
            caption31.AutoSize = false;
            caption31.Location = new System.Drawing.Point(8, 216);
            caption31.Size = new System.Drawing.Size(180, 20);
            caption31.Text = "Delay between sequences (s)";
            caption31.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Sequence_DelayBetweenSequence_Textbox
            // 
            this.Sequence_DelayBetweenSequence_Textbox.Name = "Sequence_DelayBetweenSequence_Textbox";
            this.Sequence_DelayBetweenSequence_Textbox.Location = new System.Drawing.Point(190, 216);
            this.Sequence_DelayBetweenSequence_Textbox.Size = new System.Drawing.Size(60, 20);
            this.Sequence_DelayBetweenSequence_Textbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Sequence_DelayBetweenSequence_Textbox_KeyPress);
            // 
            // SequenceLoad_Button
            // 
            this.SequenceLoad_Button.Name = "SequenceLoad_Button";
            this.SequenceLoad_Button.Location = new System.Drawing.Point(8, 246);
            this.SequenceLoad_Button.Size = new System.Drawing.Size(100, 26);
            this.SequenceLoad_Button.Text = "Load...";
            this.SequenceLoad_Button.Click += new System.EventHandler(this.SequenceLoad_Button_Click);
            // 
            // SequenceSave_Button
            // 
            this.SequenceSave_Button.Name = "SequenceSave_Button";
            this.SequenceSave_Button.Location = new System.Drawing.Point(112, 246);
            this.SequenceSave_Button.Size = new System.Drawing.Size(100, 26);
            this.SequenceSave_Button.Text = "Save...";
            this.SequenceSave_Button.Click += new System.EventHandler(this.SequenceSave_Button_Click);
            // 
            // Sequence_Start_Button
            // 
            this.Sequence_Start_Button.Name = "Sequence_Start_Button";
            this.Sequence_Start_Button.Location = new System.Drawing.Point(236, 246);
            this.Sequence_Start_Button.Size = new System.Drawing.Size(100, 26);
            this.Sequence_Start_Button.Text = "Start";
            this.Sequence_Start_Button.Enabled = false;
            this.Sequence_Start_Button.Click += new System.EventHandler(this.Sequence_Start_Button_Click);
            // 
            // SequenceStop_Button
            // 
            this.SequenceStop_Button.Name = "SequenceStop_Button";
            this.SequenceStop_Button.Location = new System.Drawing.Point(340, 246);
            this.SequenceStop_Button.Size = new System.Drawing.Size(100, 26);
            this.SequenceStop_Button.Text = "Stop";
            this.SequenceStop_Button.Enabled = false;
            this.SequenceStop_Button.Click += new System.EventHandler(this.SequenceStop_Button_Click);
            // 
            // Seq_Status_TextBox
            // 
            this.Seq_Status_TextBox.Name = "Seq_Status_TextBox";
            this.Seq_Status_TextBox.Location = new System.Drawing.Point(8, 280);
            this.Seq_Status_TextBox.Size = new System.Drawing.Size(440, 380);
            this.Seq_Status_TextBox.Multiline = true;
            this.Seq_Status_TextBox.ReadOnly = true;
            this.Seq_Status_TextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // caption32
            // 
            caption32.Name = "caption32";
            caption32.AutoSize = false;
            caption32.Location = new System.Drawing.Point(8, 10);
            caption32.Size = new System.Drawing.Size(90, 20);
            caption32.Text = "Object";
            caption32.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Ephemeris_ObjectcomboBox
            // 
            this.Ephemeris_ObjectcomboBox.Name = "Ephemeris_ObjectcomboBox";
            this.Ephemeris_ObjectcomboBox.Location = new System.Drawing.Point(100, 10);
            this.Ephemeris_ObjectcomboBox.Size = new System.Drawing.Size(160, 21);
            this.Ephemeris_ObjectcomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Ephemeris_ObjectcomboBox.SelectedIndexChanged += new System.EventHandler(this.Ephemeris_ObjectcomboBox_SelectedIndexChanged);
            // 
            // caption33
            // 
            caption33.Name = "caption33";
            caption33.AutoSize = false;
            caption33.Location = new System.Drawing.Point(8, 38);
            caption33.Size = new System.Drawing.Size(90, 20);
            caption33.Text = "Optics";
            caption33.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // OpticsSelection_comboBox
            // 
            this.OpticsSelection_comboBox.Name = "OpticsSelection_comboBox";
            this.OpticsSelection_comboBox.Location = new System.Drawing.Point(100, 38);
            this.OpticsSelection_comboBox.Size = new System.Drawing.Size(160, 21);
            this.OpticsSelection_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OpticsSelection_comboBox.SelectedIndexChanged += new System.EventHandler(this.OpticsSelection_comboBox_SelectedIndexChanged);
            // 
            // caption34
            // 
            caption34.Name = "caption34";
            caption34.AutoSize = false;
            caption34.Location = new System.Drawing.Point(8, 66);
            caption34.Size = new System.Drawing.Size(90, 20);
            caption34.Text = "Barlow";
            caption34.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EphemerisBarlow_comboBox
            // 
            this.EphemerisBarlow_comboBox.Name = "EphemerisBarlow_comboBox";
            this.EphemerisBarlow_comboBox.Location = new System.Drawing.Point(100, 66);
            this.EphemerisBarlow_comboBox.Size = new System.Drawing.Size(160, 21);
            this.EphemerisBarlow_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.EphemerisBarlow_comboBox.SelectedIndexChanged += new System.EventHandler(this.EphemerisBarlow_comboBox_SelectedIndexChanged);
            // 
            // caption35
            // 
            caption35.Name = "caption35";
            caption35.AutoSize = false;
            caption35.Location = new System.Drawing.Point(8, 94);
            caption35.Size = new System.Drawing.Size(90, 20);
            caption35.Text = "F/D";
            caption35.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EphemerisFD_Input
            // 
            this.EphemerisFD_Input.Name = "EphemerisFD_Input";
            this.EphemerisFD_Input.Location = new System.Drawing.Point(100, 94);
            this.EphemerisFD_Input.Size = new System.Drawing.Size(70, 20);
            this.EphemerisFD_Input.ReadOnly = true;
            // 
            // caption36
            // 
            caption36.Name = "caption36";
            caption36.AutoSize = false;
            caption36.Location = new System.Drawing.Point(8, 120);
            caption36.Size = new System.Drawing.Size(90, 20);
            caption36.Text = "Diameter (mm)";
            caption36.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EphemerisDiameter_Input
            // 
            this.EphemerisDiameter_Input.Name = "EphemerisDiameter_Input";
            this.EphemerisDiameter_Input.Location = new System.Drawing.Point(100, 120);
            this.EphemerisDiameter_Input.Size = new System.Drawing.Size(70, 20);
            this.EphemerisDiameter_Input.ReadOnly = true;
            // 
            // caption37
            // 
            caption37.Name = "caption37";
            caption37.AutoSize = false;
            caption37.Location = new System.Drawing.Point(276, 10);
            caption37.Size = new System.Drawing.Size(30, 20);
            caption37.Text = "Az";
            caption37.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Az_label
            // 
            this.Az_label.Name = "Az_label";
            this.Az_label.AutoSize = false;
            this.Az_label.Location = new System.Drawing.Point(310, 10);
            this.Az_label.Size = new System.Drawing.Size(90, 20);
            this.Az_label.Text = "";
            this.Az_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption38
            // 
            caption38.Name = "caption38";
            caption38.AutoSize = false;
            caption38.Location = new System.Drawing.Point(276, 38);
            caption38.Size = new System.Drawing.Size(30, 20);
            caption38.Text = "Alt";
            caption38.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Alt_label
            // 
            this.Alt_label.Name = "Alt_label";
            this.Alt_label.AutoSize = false;
            this.Alt_label.Location = new System.Drawing.Point(310, 38);
            this.Alt_label.Size = new System.Drawing.Size(90, 20);
            this.Alt_label.Text = "";
            this.Alt_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CalculateFocal_button
            // 
            this.CalculateFocal_button.Name = "CalculateFocal_button";
            this.CalculateFocal_button.Location = new System.Drawing.Point(276, 92);
            this.CalculateFocal_button.Size = new System.Drawing.Size(150, 26);
            this.CalculateFocal_button.Text = "Calculate focal";
            this.CalculateFocal_button.Click += new System.EventHandler(this.CalculateFocal_button_Click);
            // 
            // Ephemeris_Listview
            // 
            this.Ephemeris_Listview.Name = "Ephemeris_Listview";
            this.Ephemeris_Listview.Location = new System.Drawing.Point(8, 150);
            this.Ephemeris_Listview.Size = new System.Drawing.Size(440, 200);
            this.Ephemeris_Listview.View = System.Windows.Forms.View.Details;
            this.Ephemeris_Listview.FullRowSelect = true;
            this.Ephemeris_Listview.Columns.Add("Parameter", 260);
            this.Ephemeris_Listview.Columns.Add("Value", 160);
            // 
            // Ephemeris_timer
            // 
            this.Ephemeris_timer.Interval = 1000;
            this.Ephemeris_timer.Enabled = true;
            this.Ephemeris_timer.Tick += new System.EventHandler(this.Ephemeris_timer_Tick);
            // 
            // groupBox1
            // 
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Location = new System.Drawing.Point(4, 4);
            this.groupBox1.Size = new System.Drawing.Size(444, 130);
            this.groupBox1.Text = "Focuser";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // caption39
            // 
            caption39.Name = "caption39";
            caption39.AutoSize = false;
            caption39.Location = new System.Drawing.Point(8, 22);
            caption39.Size = new System.Drawing.Size(70, 20);
            caption39.Text = "Position";
            caption39.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FocuserPos_Label
            // 
            this.FocuserPos_Label.Name = "FocuserPos_Label";
            this.FocuserPos_Label.AutoSize = false;
            this.FocuserPos_Label.Location = new System.Drawing.Point(80, 22);
            this.FocuserPos_Label.Size = new System.Drawing.Size(90, 20);
            this.FocuserPos_Label.Text = "";
            this.FocuserPos_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // caption40
            // 
            caption40.Name = "caption40";
            caption40.AutoSize = false;
            caption40.Location = new System.Drawing.Point(180, 22);
            caption40.Size = new System.Drawing.Size(90, 20);
            caption40.Text = "Temperature";
            caption40.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FocuserTemp_Label
            // 
            this.FocuserTemp_Label.Name = "FocuserTemp_Label";
            this.FocuserTemp_Label.AutoSize = false;
            this.FocuserTemp_Label.Location = new System.Drawing.Point(272, 22);
            this.FocuserTemp_Label.Size = new System.Drawing.Size(90, 20);
            this.FocuserTemp_Label.Text = "";
            this.FocuserTemp_Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Focuser_textBox
            // 
            this.Focuser_textBox.Name = "Focuser_textBox";
            this.Focuser_textBox.Location = new System.Drawing.Point(8, 52);
            this.Focuser_textBox.Size = new System.Drawing.Size(90, 20);
            this.Focuser_textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Focuser_textBox_KeyPress);
            this.Focuser_textBox.LostFocus += new System.EventHandler(this.Focuser_textBox_LostFocus);
            // 
            // FocuserMoveTo_button1
            // 
            this.FocuserMoveTo_button1.Name = "FocuserMoveTo_button1";
            this.FocuserMoveTo_button1.Location = new System.Drawing.Point(104, 50);
            this.FocuserMoveTo_button1.Size = new System.Drawing.Size(90, 26);
            this.FocuserMoveTo_button1.Text = "Move to";
            this.FocuserMoveTo_button1.Click += new System.EventHandler(this.FocuserMoveTo_button1_Click);
            // 
            // Autofocus_button
            // 
            this.Autofocus_button.Name = "Autofocus_button";
            this.Autofocus_button.Location = new System.Drawing.Point(8, 88);
            this.Autofocus_button.Size = new System.Drawing.Size(120, 26);
            this.Autofocus_button.Text = "Autofocus";
            this.Autofocus_button.Click += new System.EventHandler(this.Autofocus_button_Click);
            // 
            // Guiding_groupBox
            // 
            Guiding_groupBox.Name = "Guiding_groupBox";
            Guiding_groupBox.Location = new System.Drawing.Point(4, 140);
            Guiding_groupBox.Size = new System.Drawing.Size(444, 60);
            Guiding_groupBox.Text = "Guidage / Guiding";
            // 
            // Autoguide_checkBox
            // 
            this.Autoguide_checkBox.Name = "Autoguide_checkBox";
            this.Autoguide_checkBox.Location = new System.Drawing.Point(8, 22);
            this.Autoguide_checkBox.Size = new System.Drawing.Size(140, 24);
            this.Autoguide_checkBox.Text = "Autoguide";
            this.Autoguide_checkBox.CheckedChanged += new System.EventHandler(this.Autoguide_checkBox_CheckedChanged);
            // 
            // folderBrowserDialog
            // 
            // 
            // parents
            // 
            this.Display_Panel.Controls.Add(this.PictureBox);
            this.Display_Panel.Controls.Add(this.PictureBoxDx);
            this.PictureBox.Controls.Add(this.PictureBox1);
            DisplayInfo_Panel.Controls.Add(caption1);
            DisplayInfo_Panel.Controls.Add(this.ActualFPS_Label);
            DisplayInfo_Panel.Controls.Add(caption2);
            DisplayInfo_Panel.Controls.Add(this.Bandwidth_Label);
            DisplayInfo_Panel.Controls.Add(caption3);
            DisplayInfo_Panel.Controls.Add(this.LostFrames_Label);
            DisplayInfo_Panel.Controls.Add(this.Palette_button);
            DisplayInfo_Panel.Controls.Add(this.HistogramLogMode_checkBox);
            DisplayInfo_Panel.Controls.Add(this.SSM_Label2);
            DisplayInfo_Panel.Controls.Add(this.STF_groupBox);
            DisplayInfo_Panel.Controls.Add(this.DisplayColorGain_groupBox);
            this.STF_groupBox.Controls.Add(caption4);
            this.STF_groupBox.Controls.Add(this.STF_Low_trackBar);
            this.STF_groupBox.Controls.Add(caption5);
            this.STF_groupBox.Controls.Add(this.STF_High_trackBar);
            this.DisplayColorGain_groupBox.Controls.Add(this.ColorDisplayGain_trackBar);
            this.DisplayColorGain_groupBox.Controls.Add(this.ColorDisplayGain_label);
            Status_Panel.Controls.Add(this.Status_Parameters);
            Status_Panel.Controls.Add(this.Status_FWConnected_name_Label);
            Status_Panel.Controls.Add(this.StatusFilterWheelPos_label);
            Status_Panel.Controls.Add(this.StatusFocConnected_name_Label);
            Status_Panel.Controls.Add(this.StatusFocuserPos_label);
            Status_Panel.Controls.Add(this.StatusMountConnected_name_Label);
            Status_Panel.Controls.Add(this.FIFO_label);
            Status_Panel.Controls.Add(this.FIFO_progressBar);
            Status_Panel.Controls.Add(this.BufferSize_label);
            Status_Panel.Controls.Add(this.RAMlabel_label);
            Status_Panel.Controls.Add(this.RAM_label);
            Status_Panel.Controls.Add(this.DiskFreeSpace_label);
            this.TabControl.Controls.Add(Camera_TabPage);
            this.TabControl.Controls.Add(Acquisition_TabPage);
            this.TabControl.Controls.Add(Sequence_TabPage);
            this.TabControl.Controls.Add(Ephemeris_TabPage);
            this.TabControl.Controls.Add(Equipment_TabPage);
            Camera_TabPage.Controls.Add(Camera_groupBox);
            Camera_TabPage.Controls.Add(Exposure_groupBox);
            Camera_TabPage.Controls.Add(Gain_groupBox);
            Camera_TabPage.Controls.Add(Options_groupBox);
            Camera_TabPage.Controls.Add(AoI_groupBox);
            Camera_TabPage.Controls.Add(this.groupBox12);
            Camera_TabPage.Controls.Add(caption10);
            Camera_TabPage.Controls.Add(this.Histogram_PictureBox);
            Camera_TabPage.Controls.Add(caption11);
            Camera_TabPage.Controls.Add(this.MinHisto_Label);
            Camera_TabPage.Controls.Add(caption12);
            Camera_TabPage.Controls.Add(this.MaxHisto_Label);
            Camera_groupBox.Controls.Add(this.b_GetCameras);
            Camera_groupBox.Controls.Add(this.Stream_Preview_Checkbox);
            Camera_groupBox.Controls.Add(this.deviceListView);
            Exposure_groupBox.Controls.Add(this.Microseconds_Radio);
            Exposure_groupBox.Controls.Add(this.Microseconds_InputBox);
            Exposure_groupBox.Controls.Add(this.Microseconds_Trackbar);
            Exposure_groupBox.Controls.Add(this.Millisecond_Radio);
            Exposure_groupBox.Controls.Add(this.Milliseconds_InputBox);
            Exposure_groupBox.Controls.Add(this.Milliseconds_Trackbar);
            Exposure_groupBox.Controls.Add(this.Seconds_Radio);
            Exposure_groupBox.Controls.Add(this.Seconds_Label);
            Exposure_groupBox.Controls.Add(this.Seconds_Trackbar);
            Exposure_groupBox.Controls.Add(caption6);
            Exposure_groupBox.Controls.Add(this.ExpoMinLabel);
            Exposure_groupBox.Controls.Add(caption7);
            Exposure_groupBox.Controls.Add(this.ExpoMaxLabel);
            Exposure_groupBox.Controls.Add(this.AutoExposure_Checkbox);
            Gain_groupBox.Controls.Add(caption8);
            Gain_groupBox.Controls.Add(this.Gain_TextBox);
            Gain_groupBox.Controls.Add(this.Gain_Trackbar);
            Gain_groupBox.Controls.Add(this.LogModeGain_Checkbox);
            Gain_groupBox.Controls.Add(caption9);
            Gain_groupBox.Controls.Add(this.BlackLabel);
            Gain_groupBox.Controls.Add(this.BlackTrackbar);
            Gain_groupBox.Controls.Add(this.GammaCheckBox);
            Gain_groupBox.Controls.Add(this.GammaLabel);
            Gain_groupBox.Controls.Add(this.GammaMinLabel);
            Gain_groupBox.Controls.Add(this.GammaTrackbar);
            Gain_groupBox.Controls.Add(this.GammaMaxLabel);
            Options_groupBox.Controls.Add(this.PixelDepth_checkBox);
            Options_groupBox.Controls.Add(this.Binning_checkBox);
            Options_groupBox.Controls.Add(this.Binning_Label);
            Options_groupBox.Controls.Add(this.HWTrigger_checkBox);
            Options_groupBox.Controls.Add(this.AdditionnalBoolFeature1_Checkbox);
            Options_groupBox.Controls.Add(this.IDSRollingshutter_checkbox);
            Options_groupBox.Controls.Add(this.ShowBlackref_checkBox);
            Options_groupBox.Controls.Add(this.Debayer_checkBox);
            Options_groupBox.Controls.Add(this.ADC_checkBox);
            Options_groupBox.Controls.Add(this.IDSBlack_label);
            Options_groupBox.Controls.Add(this.IDS_BlackTrackbar_trackBar);
            Options_groupBox.Controls.Add(this.IDSBlackValue_label);
            Options_groupBox.Controls.Add(this.WB_R_label);
            Options_groupBox.Controls.Add(this.WB_R_trackBar);
            Options_groupBox.Controls.Add(this.WB_B_label);
            Options_groupBox.Controls.Add(this.WB_B_trackBar);
            AoI_groupBox.Controls.Add(this.CancelAoI_Button);
            AoI_groupBox.Controls.Add(this.CancelTAoI_Button);
            AoI_groupBox.Controls.Add(this.TAOI_Checkbox);
            AoI_groupBox.Controls.Add(this.PresetAoI_comboBox);
            AoI_groupBox.Controls.Add(this.MosaicHelper_checkBox);
            AoI_groupBox.Controls.Add(this.Autocenter_checkBox);
            this.groupBox12.Controls.Add(this.Focus_Checkbox);
            this.groupBox12.Controls.Add(this.Focus_Threshold_Checkbox);
            this.groupBox12.Controls.Add(this.EntropyFocusMode_Checkbox);
            this.groupBox12.Controls.Add(this.LineAnalysis_checkBox);
            this.groupBox12.Controls.Add(this.darkframe_button);
            this.groupBox12.Controls.Add(this.DarkFrameCount_Label);
            this.groupBox12.Controls.Add(this.CopyToSequence_Button);
            this.groupBox12.Controls.Add(this.Stacking_Checkbox);
            this.groupBox12.Controls.Add(this.Imagestackingtext_Label);
            Acquisition_TabPage.Controls.Add(Format_groupBox);
            Acquisition_TabPage.Controls.Add(Directory_groupBox);
            Acquisition_TabPage.Controls.Add(this.TriggerModes_GroupBox);
            Format_groupBox.Controls.Add(this.FormatTIFF_Radio);
            Format_groupBox.Controls.Add(this.FormatAVI_Radio);
            Format_groupBox.Controls.Add(this.SER_Radio);
            Format_groupBox.Controls.Add(this.GNK_radio);
            Format_groupBox.Controls.Add(this.FormatADV_radio);
            Format_groupBox.Controls.Add(this.SEROptionsIsFlat_Checkbox);
            Format_groupBox.Controls.Add(this.SEROptionsIsOffset_checkBox);
            Directory_groupBox.Controls.Add(this.Directory_Button);
            Directory_groupBox.Controls.Add(this.DirectoryName_label);
            Directory_groupBox.Controls.Add(caption13);
            Directory_groupBox.Controls.Add(this.MainFilter_comboBox);
            this.TriggerModes_GroupBox.Controls.Add(this.FreeRun_Group);
            this.TriggerModes_GroupBox.Controls.Add(Timed_GroupBox);
            this.FreeRun_Group.Controls.Add(this.FreerunStart_Button);
            this.FreeRun_Group.Controls.Add(this.FreerunStop_Button);
            this.FreeRun_Group.Controls.Add(this.Pause_Button);
            this.FreeRun_Group.Controls.Add(this.AutoStart_button);
            this.FreeRun_Group.Controls.Add(this.FreerunLimit_Checkbox);
            this.FreeRun_Group.Controls.Add(this.Freerunlimit_Groupbox);
            this.FreeRun_Group.Controls.Add(caption14);
            this.FreeRun_Group.Controls.Add(this.FreerunImagesSaved_Label);
            this.FreeRun_Group.Controls.Add(caption15);
            this.FreeRun_Group.Controls.Add(this.SaveFPS_Label);
            this.FreeRun_Group.Controls.Add(caption16);
            this.FreeRun_Group.Controls.Add(this.FreeRunElapsedTime_Label);
            this.FreeRun_Group.Controls.Add(this.ShowLastAcquisitionRepartition_button);
            this.FreeRun_Group.Controls.Add(this.SSM_Label);
            this.FreeRun_Group.Controls.Add(caption17);
            this.FreeRun_Group.Controls.Add(this.Histogram2_PictureBox);
            this.Freerunlimit_Groupbox.Controls.Add(this.FreerunLimit_textbox);
            this.Freerunlimit_Groupbox.Controls.Add(this.FreeRunLimiterMode_Listbox);
            Timed_GroupBox.Controls.Add(caption18);
            Timed_GroupBox.Controls.Add(this.Timed_Hour_Inputbox);
            Timed_GroupBox.Controls.Add(this.Timed_Minutes_InputBox);
            Timed_GroupBox.Controls.Add(this.timed_seconds_inputbox);
            Timed_GroupBox.Controls.Add(caption19);
            Timed_GroupBox.Controls.Add(this.Timed_duration_Inputbox);
            Timed_GroupBox.Controls.Add(caption20);
            Timed_GroupBox.Controls.Add(this.Timed_Pause_Inputbox);
            Timed_GroupBox.Controls.Add(caption21);
            Timed_GroupBox.Controls.Add(this.Timed_Repeat_Inputbox);
            Timed_GroupBox.Controls.Add(this.Timed_Start_Button);
            Timed_GroupBox.Controls.Add(this.Timed_Stop_Button);
            Timed_GroupBox.Controls.Add(this.TimedStatus_Label);
            Timed_GroupBox.Controls.Add(this.Timed_TimeCount_Label);
            Sequence_TabPage.Controls.Add(caption22);
            Sequence_TabPage.Controls.Add(caption23);
            Sequence_TabPage.Controls.Add(caption24);
            Sequence_TabPage.Controls.Add(caption25);
            Sequence_TabPage.Controls.Add(caption26);
            Sequence_TabPage.Controls.Add(caption27);
            Sequence_TabPage.Controls.Add(caption28);
            Sequence_TabPage.Controls.Add(this.Activate_checkBox1);
            Sequence_TabPage.Controls.Add(this.Line_panel1);
            Sequence_TabPage.Controls.Add(this.Activate_checkBox2);
            Sequence_TabPage.Controls.Add(this.Line_panel2);
            Sequence_TabPage.Controls.Add(this.Activate_checkBox3);
            Sequence_TabPage.Controls.Add(this.Line_panel3);
            Sequence_TabPage.Controls.Add(this.Activate_checkBox4);
            Sequence_TabPage.Controls.Add(this.Line_panel4);
            Sequence_TabPage.Controls.Add(caption29);
            Sequence_TabPage.Controls.Add(this.Sequence_Repetition_Textbox);
            Sequence_TabPage.Controls.Add(caption30);
            Sequence_TabPage.Controls.Add(this.Sequence_DelayBetweenFilters_Textbox);
            Sequence_TabPage.Controls.Add(caption31);
            Sequence_TabPage.Controls.Add(this.Sequence_DelayBetweenSequence_Textbox);
            Sequence_TabPage.Controls.Add(this.SequenceLoad_Button);
            Sequence_TabPage.Controls.Add(this.SequenceSave_Button);
            Sequence_TabPage.Controls.Add(this.Sequence_Start_Button);
            Sequence_TabPage.Controls.Add(this.SequenceStop_Button);
            Sequence_TabPage.Controls.Add(this.Seq_Status_TextBox);
            this.Line_panel1.Controls.Add(this.Filter_comboBox1);
            this.Line_panel1.Controls.Add(this.Exp_textBox1);
            this.Line_panel1.Controls.Add(this.Gain_textBox1);
            this.Line_panel1.Controls.Add(this.Gamma_textBox1);
            this.Line_panel1.Controls.Add(this.Black_textBox1);
            this.Line_panel1.Controls.Add(this.Clock_textBox1);
            this.Line_panel1.Controls.Add(this.Bin_comboBox1);
            this.Line_panel2.Controls.Add(this.Filter_comboBox2);
            this.Line_panel2.Controls.Add(this.Exp_textBox2);
            this.Line_panel2.Controls.Add(this.Gain_textBox2);
            this.Line_panel2.Controls.Add(this.Gamma_textBox2);
            this.Line_panel2.Controls.Add(this.Black_textBox2);
            this.Line_panel2.Controls.Add(this.Clock_textBox2);
            this.Line_panel2.Controls.Add(this.Bin_comboBox2);
            this.Line_panel3.Controls.Add(this.Filter_comboBox3);
            this.Line_panel3.Controls.Add(this.Exp_textBox3);
            this.Line_panel3.Controls.Add(this.Gain_textBox3);
            this.Line_panel3.Controls.Add(this.Gamma_textBox3);
            this.Line_panel3.Controls.Add(this.Black_textBox3);
            this.Line_panel3.Controls.Add(this.Clock_textBox3);
            this.Line_panel3.Controls.Add(this.Bin_comboBox3);
            this.Line_panel4.Controls.Add(this.Filter_comboBox4);
            this.Line_panel4.Controls.Add(this.Exp_textBox4);
            this.Line_panel4.Controls.Add(this.Gain_textBox4);
            this.Line_panel4.Controls.Add(this.Gamma_textBox4);
            this.Line_panel4.Controls.Add(this.Black_textBox4);
            this.Line_panel4.Controls.Add(this.Clock_textBox4);
            this.Line_panel4.Controls.Add(this.Bin_comboBox4);
            Ephemeris_TabPage.Controls.Add(caption32);
            Ephemeris_TabPage.Controls.Add(this.Ephemeris_ObjectcomboBox);
            Ephemeris_TabPage.Controls.Add(caption33);
            Ephemeris_TabPage.Controls.Add(this.OpticsSelection_comboBox);
            Ephemeris_TabPage.Controls.Add(caption34);
            Ephemeris_TabPage.Controls.Add(this.EphemerisBarlow_comboBox);
            Ephemeris_TabPage.Controls.Add(caption35);
            Ephemeris_TabPage.Controls.Add(this.EphemerisFD_Input);
            Ephemeris_TabPage.Controls.Add(caption36);
            Ephemeris_TabPage.Controls.Add(this.EphemerisDiameter_Input);
            Ephemeris_TabPage.Controls.Add(caption37);
            Ephemeris_TabPage.Controls.Add(this.Az_label);
            Ephemeris_TabPage.Controls.Add(caption38);
            Ephemeris_TabPage.Controls.Add(this.Alt_label);
            Ephemeris_TabPage.Controls.Add(this.CalculateFocal_button);
            Ephemeris_TabPage.Controls.Add(this.Ephemeris_Listview);
            Equipment_TabPage.Controls.Add(this.groupBox1);
            Equipment_TabPage.Controls.Add(Guiding_groupBox);
            this.groupBox1.Controls.Add(caption39);
            this.groupBox1.Controls.Add(this.FocuserPos_Label);
            this.groupBox1.Controls.Add(caption40);
            this.groupBox1.Controls.Add(this.FocuserTemp_Label);
            this.groupBox1.Controls.Add(this.Focuser_textBox);
            this.groupBox1.Controls.Add(this.FocuserMoveTo_button1);
            this.groupBox1.Controls.Add(this.Autofocus_button);
            Guiding_groupBox.Controls.Add(this.Autoguide_checkBox);
            // 
            // MainWindow
            // 
            this.ClientSize = new System.Drawing.Size(1264, 960);
            this.Controls.Add(this.Display_Panel);
            this.Controls.Add(DisplayInfo_Panel);
            this.Controls.Add(this.TabControl);
            this.Controls.Add(Status_Panel);
            this.Controls.Add(MainMenu_Menu);
            this.MainMenuStrip = MainMenu_Menu;
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SyreMex";
            MainMenu_Menu.ResumeLayout(false);
            MainMenu_Menu.PerformLayout();
            this.TabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
