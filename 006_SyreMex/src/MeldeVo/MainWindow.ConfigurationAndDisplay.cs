/*
 * Loads program settings from MeldeVo.ini into form fields and then applies the trigger-output,
 * correction and overlap settings to the camera object when one exists. Saves and restores the
 * detection settings held in the form's controls to and from .trg INI files. Runs the preview
 * loop, which waits on DisplayEvent, builds bitmaps from the current image and shows them in the
 * picture box chosen by the zoom, full-screen and DirectX state. Handles the palette and zoom menu
 * clicks, which resize the picture boxes and zoom bitmaps. Choosing a different camera supplier in
 * the options dialog closes the camera object and creates a new one.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Drawing.Imaging;
using System.Timers;
using IniParser;
using System.Security.AccessControl;
using GPS;

namespace MeldeVo
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Reads MeldeVo.ini from the executable's folder. Most keys are parsed inside empty
        /// catches, so a missing or malformed key keeps the field's current value. If the file is
        /// absent, only the defaults and camera settings below are applied.
        /// </summary>
        private void m_ReadIni()
        {
            // The INI path is the executable's folder plus a fixed name, so it does not depend on
            // the working directory. The "sequences" fallback and the trace files below are
            // resolved against the working directory instead.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\MeldeVo.ini"))
            {

                // Loads through the shared parser field; m_LoadConfiguration uses the same field
                // and m_SaveConfiguration creates its own.
                IniData data = parser.LoadFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\MeldeVo.ini");

                // Read without a try. A null result is replaced by "Basler" after the file block,
                // so the supplier always has a value when this method returns.
                Camera_Supplier = data["GeneralConfiguration"]["Camera_Supplier"];

                try
                {
                    directory = data["GeneralConfiguration"]["Directory"];
                }
                catch { }

                try
                {
                    FrameCountMax = Int32.Parse(data["GeneralConfiguration"]["FrameCountMax"]);
                }
                catch { }



                try
                {
                    Perf_Threshold = Int32.Parse(data["GeneralConfiguration"]["Perf_Threshold"]);
                }
                catch { }

                // A zero here, whether from the file or from a missing or unparsable key that left
                // the field at 0, is replaced by 40000000.
                if (Perf_Threshold == 0) Perf_Threshold = 40000000;

                try
                {
                    LapseNoAcquisition = Int32.Parse(data["GeneralConfiguration"]["LapseDelay"]);
                }
                catch { }

                // A nonzero LapseDelay overrides the FrameCountMax read above and sets it to 0.
                // FrameCountMax is also forced to 0 further down whenever SaveImageOnTrigger is
                // false.
                if (LapseNoAcquisition != 0)
                {
                    FrameCountMax = 0;
                }



                // An empty Directory value falls back to a "sequences" subfolder of the current
                // working directory, not of the executable's folder.
                if (directory == "")
                    directory = Directory.GetCurrentDirectory() + @"\sequences";

                // This flag is only ever set to true here, so re-reading an INI that no longer
                // says "On" leaves tracing on for the rest of the session.
                if (data["GeneralConfiguration"]["Trace"] == "On")
                    TraceOn = true;



                // Like the other On/Off keys, this uses an exact, case-sensitive string
                // comparison. Any value other than "On", including "on", turns the flag off.
                if (data["CameraConfiguration"]["Overlapping"] == "On")
                    Overlapping = true;
                else
                    Overlapping = false;

                if (data["GeneralConfiguration"]["DirectX"] == "On")
                    DirectX = true;
                else
                    DirectX = false;

                if (data["GeneralConfiguration"]["Backoff"] == "On")
                    Backoff = true;
                else
                    Backoff = false;


                if (data["CameraConfiguration"]["HotPixelCorrection"] == "On")
                    HotPixelCorrection = true;
                else
                    HotPixelCorrection = false;


                if (data["CameraConfiguration"]["FixedPatternCorrection"] == "On")
                    FixedPatternCorrection = true;
                else
                    FixedPatternCorrection = false;


                // Parsing and stack setup share one try. If StackSize does not parse, the stack
                // size, the stacking array and the label all keep their previous state. The label
                // is only written when it already exists.
                try
                {
                    ImageStackingCount = Int32.Parse(data["CameraConfiguration"]["StackSize"]);
                    ImageStacking.stacksize = ImageStackingCount;
                    ImageStacking.m_StackingArrayInit(ImageStackingCount);
                    if (Imagestacking_Imagenumber_label != null) Imagestacking_Imagenumber_label.Text = ImageStackingCount.ToString();
                }
                catch { }

                try
                {
                    // DisplayRefresh is given in milliseconds. A zero result falls back to 25 ms.
                    DisplayRefreshDelayInms = Int64.Parse(data["GeneralConfiguration"]["DisplayRefresh"]);
                }
                catch { }

                if (DisplayRefreshDelayInms == 0)
                    DisplayRefreshDelayInms = 25;

                // Converts milliseconds to ticks. For example, 25 ms × 10000 ticks per ms gives
                // 250000 ticks.
                DisplayRefreshDelayInms = DisplayRefreshDelayInms * TimeSpan.TicksPerMillisecond;

                // Only the exact values "Exposure", "ImageSaved" and "Timer" are recognised, and
                // each sets exactly one of the three flags. Any other value leaves all three flags
                // as they were.
                string TriggerMode = data["GeneralConfiguration"]["TriggerOutMode"];

                if (TriggerMode == "Exposure")
                {
                    TriggerOutOnExposure = true;
                    TriggerOutOnImageSaved = false;
                    TriggerOutOnTimer = false;
                }
                if (TriggerMode == "ImageSaved")
                {
                    TriggerOutOnExposure = false;
                    TriggerOutOnImageSaved = true;
                    TriggerOutOnTimer = false;
                }
                if (TriggerMode == "Timer")
                {
                    TriggerOutOnExposure = false;
                    TriggerOutOnImageSaved = false;
                    TriggerOutOnTimer = true;
                }


                // The timer delay and duration are only sent to the camera further down, when
                // TriggerOutOnTimer is set.
                try
                {
                    TriggerOutOnTimerDelay = Int32.Parse(data["GeneralConfiguration"]["TriggerOutTimerDelay"]);
                }
                catch { }


                try
                {
                    TriggerOutOnTimerDuration = Int32.Parse(data["GeneralConfiguration"]["TriggerOutTimerDuration"]);
                }
                catch { }



                // Unlike the On/Off keys, this one expects the lowercase text "true".
                if (data["GeneralConfiguration"]["SaveOnTrigger"] == "true")
                    SaveImageOnTrigger = true;
                else
                    SaveImageOnTrigger = false;


                // Focal and Distance are parsed without a try. A non-numeric value throws out of
                // m_ReadIni to its caller, and the remaining settings are not read.
                if (data["OpticConfiguration"]["Focal"] != "0")
                    FocalLength = Int32.Parse(data["OpticConfiguration"]["Focal"]);

                if (data["OpticConfiguration"]["Distance"] != "0")
                    FocalizationDistance = Int32.Parse(data["OpticConfiguration"]["Distance"]);

                // float.Parse uses the current culture, so the decimal separator in the file must
                // match the system's. On failure a message is shown and PixelSize keeps its value.
                if (data["OpticConfiguration"]["PixelSize"] != "0")
                {
                    try
                    {
                        PixelSize = float.Parse(data["OpticConfiguration"]["PixelSize"]);
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value for Pixel Size, separator issue ?");
                    }
                }


                // A value of "0" skips this block and keeps the current port. Any other value must
                // parse as an integer, or a message box is shown.
                if ((data["GPSConfiguration"]["NMEA_GPS_Port"] != "0"))
                {
                    try
                    {
                        NMEA_GPS_PORT = Int32.Parse(data["GPSConfiguration"]["NMEA_GPS_Port"]);
                    }
                    catch
                    {
                        MessageBox.Show("Incorrect value NMEA GPS Port number");
                    }
                }




                // Unlike most keys, reticle failures are reported through ShowException instead of
                // being ignored. The field keeps its previous value.
                try
                {
                    Reticle_Radius = Int32.Parse(data["ReticleConfiguration"]["Radius"]);
                }
                catch (Exception ex)
                {
                    ShowException(ex, "Error writing ini file : Reticle radius");
                }


                try
                {
                    Reticle_ticks = Int32.Parse(data["ReticleConfiguration"]["Ticks"]);
                }
                catch (Exception ex)
                {
                    ShowException(ex, "Error writing ini file : Reticle Ticks");
                }



                // An "On" value for ArcSec sets Reticle_Metric.
                if (data["ReticleConfiguration"]["ArcSec"] == "On")
                    Reticle_Metric = true;
                else
                    Reticle_Metric = false;


                if (data["UnattendedStartConfiguration"]["LoadCameraConfigFile"] == "On")
                    USLoadCameraConfigFile = true;
                else
                    USLoadCameraConfigFile = false;

                // A configuration file name is only taken if that file exists. Otherwise
                // USCameraConfigFile keeps its previous value. The same applies to ConfigFileName
                // below.
                if (data["UnattendedStartConfiguration"]["CameraConfigFileName"] != "")

                    if (File.Exists(data["UnattendedStartConfiguration"]["CameraConfigFileName"]))
                        USCameraConfigFile = data["UnattendedStartConfiguration"]["CameraConfigFileName"];


                if (data["UnattendedStartConfiguration"]["LoadConfigFile"] == "On")
                    USLoadDefaultConfigFile = true;
                else
                    USLoadDefaultConfigFile = false;

                if (data["UnattendedStartConfiguration"]["ConfigFileName"] != "")

                    if (File.Exists(data["UnattendedStartConfiguration"]["ConfigFileName"]))
                        USDefaultConfigFile = data["UnattendedStartConfiguration"]["ConfigFileName"];


                if (data["UnattendedStartConfiguration"]["OpenFirstCam"] == "On")
                    USOpenFirstCam = true;
                else
                    USOpenFirstCam = false;

                if (data["UnattendedStartConfiguration"]["GrabOnStart"] == "On")
                    USAutolaunchGrab = true;
                else
                    USAutolaunchGrab = false;

                // Parsed without a try, so a missing or non-numeric TriggerMode throws out of the
                // method after all the other file settings have been applied.
                USTriggerModeOnStart = Int32.Parse(data["UnattendedStartConfiguration"]["TriggerMode"]);


            }

            //verifier si Camera_Supplier existe sinon patin
            if (Camera_Supplier == null)
                Camera_Supplier = "Basler";



            // When tracing is on, each call closes the previous trace writer, deletes any
            // "Trace.txt" in the working directory and opens a new timestamped file.
            if (TraceOn)
            {

                try
                {
                    // Flushing and closing here means a re-read from the options dialog does not
                    // leave the earlier writer open on its file.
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
                    // The time fields are not zero-padded, so a minute of 5 appears as "5" rather
                    // than "05" in the file name. The file is created relative to the working
                    // directory.
                    string filename = "Trace " + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + " - " + DateTime.Now.Hour.ToString() + "-" + DateTime.Now.Minute.ToString() + "-" + DateTime.Now.Second.ToString() + ".txt";
                    TraceFile = new StreamWriter(filename);
                }
                catch
                {
                    MessageBox.Show("Cannot create trace file, is it opened by another application ?", "Trace file creation");
                }



            }

            // These three checks run on every call, even without an INI file, and use whatever
            // trigger flags are currently set. Nothing is sent while Cameras is null.
            if (TriggerOutOnExposure && Cameras != null)
            {
                Cameras.m_SetExternalOutputTriggerExposureActive();
            }

            if (TriggerOutOnImageSaved && Cameras != null)
            {
                Cameras.m_SetExternalOutputTriggerSoftwareTrigger();
            }

            if (TriggerOutOnTimer && Cameras != null)
            {
                Cameras.m_SetExternalOutputTriggerTimer();
                Cameras.m_SetTimerDelayAndDuration(TriggerOutOnTimerDelay, TriggerOutOnTimerDuration);
            }

            // This runs even when the INI file is absent, so FrameCountMax is 0 unless
            // SaveImageOnTrigger is true.
            if (!SaveImageOnTrigger)
            {
                FrameCountMax = 0;
            }

            if (Cameras != null)
            {
                // Both corrections are applied to the currently selected camera. Overlapping is
                // stored on the camera parameters as 1 or 0.
                Cameras.m_SetHotPixelCorrection(CameraSelectedIndex, HotPixelCorrection, 0);
                Cameras.m_SetFixedPatternCorrection(CameraSelectedIndex, FixedPatternCorrection, 0);
                if (Overlapping)
                    Cameras.a_CameraParameters.Overlapping = 1;
                if (!Overlapping)
                    Cameras.a_CameraParameters.Overlapping = 0;

            }

        }


        /// <summary>
        /// Opens the camera selector modally, then re-reads the INI and rebuilds the stacking
        /// buffers, overlays and picture boxes to match the new settings.
        /// </summary>
        private void optionToolStripMenuItem_Click_1(object sender, EventArgs e)
        {

            // The supplier is captured before the dialog so the code below can tell whether it
            // changed after m_ReadIni.
            string camerainuse = Camera_Supplier;

            CameraSelectorWindow camerawindow = new CameraSelectorWindow();
            camerawindow.ShowDialog();
            m_ReadIni();
            // Runs after m_ReadIni, which may have changed the stack size and reallocated the
            // stacking array.
            ImageStacking.m_StackingInitBuffers();

            if (FocusBMPZoom != null)
            {

                // Clearing to Transparent removes the previous zoomed focus drawing so it is not
                // shown over the new layout.
                Graphics ZoomFocusGraph = Graphics.FromImage(FocusBMPZoom);
                ZoomFocusGraph.Clear(Color.Transparent);
            }

            m_SetPictureBoxVisibilityAndSize();

            if (reticleToolStripMenuItem.Checked)
            {
                m_UpdateReticle();


                // Without DirectX the reticle is shown through PictureBox1. With DirectX it is
                // drawn as an overlay on PictureBoxDx.
                if (!DirectX)
                    PictureBox1.Visible = true;
                else
                    PictureBoxDx.DisplayOverlay = true;

            }


            // A supplier change stops acquisition, closes and drops the current camera object,
            // creates a new camera class and re-lists cameras by calling the Get Cameras button
            // handler directly.
            if (camerainuse != Camera_Supplier)
            {
                this.Stop();
                Cameras.Close();
                // Unchecking the preview box here means the overlay buffer below is not rebuilt
                // after a supplier change.
                Stream_Preview_Checkbox.Checked = false;
                Cameras = null;

                m_Camera_Class_Instanciation();

                b_GetCameras_Click(sender, e);
            }

            // The overlay buffer is only rebuilt while preview is on.
            if (Stream_Preview_Checkbox.Checked)
                m_InitOverlayBuffer();




        }

        /// <summary>
        /// Builds a new INI document from the detection controls and writes it to FileName,
        /// replacing any existing file.
        /// </summary>
        private void m_SaveConfiguration(string FileName)
        {
            // Uses a local parser, unlike the load paths, which use the shared parser field.
            FileIniDataParser parser = new FileIniDataParser();
            IniData data = new IniData();
            bool save = false;

            //delete old file if it exists
            if (File.Exists(FileName))
            {
                // If the old file cannot be deleted, save stays false and nothing is written. The
                // error is reported and the old file remains.
                try
                {
                    File.Delete(FileName);
                    save = true;
                }
                catch (Exception ex)
                {
                    ShowException(ex, Cameras.GetLastErrorMessage() + " error deleting configuration file");
                }
            }
            else
                save = true;


            if (save)
            {
                // Seven sections are written. m_LoadConfiguration reads the same section and key
                // names, so a key renamed in one method must be renamed in the other.
                data.Sections.AddSection("FreerunConfiguration");
                data.Sections.AddSection("TimedConfiguration");
                data.Sections.AddSection("CameraTriggerConfiguration");
                data.Sections.AddSection("HistogramConfiguration");
                data.Sections.AddSection("BarycenterConfiguration");
                data.Sections.AddSection("EntropyConfiguration");
                data.Sections.AddSection("ParticleConfiguration");

                // bool.ToString writes "True" or "False", which Boolean.Parse accepts when the
                // file is loaded.
                data["FreerunConfiguration"].AddKey("Limit", FreerunLimit_Checkbox.Checked.ToString());
                data["FreerunConfiguration"].AddKey("LimitNumber", FreerunLimit_textbox.Text);
                data["FreerunConfiguration"].AddKey("LimitMode", FreeRunLimiterMode_Listbox.SelectedIndex.ToString());

                data["TimedConfiguration"].AddKey("Duration", Timed_duration_Inputbox.Text);
                data["TimedConfiguration"].AddKey("Pause", Timed_Pause_Inputbox.Text);
                data["TimedConfiguration"].AddKey("Repeat", Timed_Repeat_Inputbox.Text);

                // Only the rising-edge radio is stored. On load, the falling-edge radio is set to
                // its negation.
                data["CameraTriggerConfiguration"].AddKey("TriggerModeRisingEdge", Trigger_RisingEdge_Radio.Checked.ToString());
                data["CameraTriggerConfiguration"].AddKey("triggerNumberOfImages", Trigger_NumberImages_InputBox.Text);


                data["HistogramConfiguration"].AddKey("Minimum", DetectionMinimum_Checkbox.Checked.ToString());
                data["HistogramConfiguration"].AddKey("Maximum", DetectionMax_Checkbox.Checked.ToString());
                data["HistogramConfiguration"].AddKey("Median", DetectionMedian_Checkbox.Checked.ToString());
                data["HistogramConfiguration"].AddKey("ADU", detectionChange_inputbox.Text);
                data["HistogramConfiguration"].AddKey("Recalibration", DetectionRecalibrateTimer_Inputbox.Text);
                data["HistogramConfiguration"].AddKey("Highpixels", HighPixel_Checkbox.Checked.ToString());
                data["HistogramConfiguration"].AddKey("HighPixelsValue", DetectionHighPixelThreshold_Inputbox.Text);
                data["HistogramConfiguration"].AddKey("HighPixelsCount", HighPixel_Inputbox.Text);
                data["HistogramConfiguration"].AddKey("ViewMinMax", Detection_ViewMinMax_Checkbox.Checked.ToString());

                data["BarycenterConfiguration"].AddKey("Move", gravity_Textbox.Text);
                data["BarycenterConfiguration"].AddKey("Threshold", GravityThreshold_Textbox.Text);
                data["BarycenterConfiguration"].AddKey("Invert", GravityInvert_Checkbox.Checked.ToString());
                data["BarycenterConfiguration"].AddKey("Fastcalculation", GravityFast_Checkbox.Checked.ToString());
                data["BarycenterConfiguration"].AddKey("View", Gravity_ViewThreshold_Checkbox.Checked.ToString());

                data["EntropyConfiguration"].AddKey("FirstImageIsReference", Entropy_ReferenceMode_radioButton.Checked.ToString());
                data["EntropyConfiguration"].AddKey("Noise", EntropyNoiseThreshold_Input.Text);
                data["EntropyConfiguration"].AddKey("Threshold", EntropyPixelChangeThreshold_Input.Text);
                data["EntropyConfiguration"].AddKey("DisplayDeviant", EntropyShowPixel_Checkbox.Checked.ToString());
                data["EntropyConfiguration"].AddKey("SaveReference", Entropy_SaveReference_Checkbox.Checked.ToString());

                // The trackbar's integer Value is saved. On load it is assigned back to the
                // trackbar directly.
                data["ParticleConfiguration"].AddKey("Offset", Photometry_MultTrackbar.Value.ToString());
                data["ParticleConfiguration"].AddKey("TriggerThreshold", PhotometryThreshold_Input.Text);

                parser.SaveFile(FileName, data);
            }
        }
        /// <summary>
        /// A file that does not exist is ignored without a message.
        /// </summary>
        private void m_LoadConfiguration(string FileName)
        {
            if (File.Exists(FileName))
            {
                // All assignments share one try. The first key that is missing or fails to parse
                // stops the rest, and the controls already set keep their new values.
                try
                {
                    IniData data = parser.LoadFile(FileName);

                    FreerunLimit_Checkbox.Checked = Boolean.Parse(data["FreerunConfiguration"]["Limit"]);
                    FreerunLimit_textbox.Text = data["FreerunConfiguration"]["LimitNumber"];
                    // An index outside the list's range throws, which ends loading at this point.
                    FreeRunLimiterMode_Listbox.SelectedIndex = Int32.Parse(data["FreerunConfiguration"]["LimitMode"]);

                    Timed_duration_Inputbox.Text = data["TimedConfiguration"]["Duration"];
                    Timed_Pause_Inputbox.Text = data["TimedConfiguration"]["Pause"];
                    Timed_Repeat_Inputbox.Text = data["TimedConfiguration"]["Repeat"];

                    Trigger_RisingEdge_Radio.Checked = Boolean.Parse(data["CameraTriggerConfiguration"]["TriggerModeRisingEdge"]);
                    // Setting both radios explicitly keeps exactly one of them checked whatever
                    // order the assignments run in.
                    Trigger_FallingEdge_Radio.Checked = !Boolean.Parse(data["CameraTriggerConfiguration"]["TriggerModeRisingEdge"]);
                    Trigger_NumberImages_InputBox.Text = data["CameraTriggerConfiguration"]["triggerNumberOfImages"];

                    DetectionMinimum_Checkbox.Checked = Boolean.Parse(data["HistogramConfiguration"]["Minimum"]);
                    DetectionMax_Checkbox.Checked = Boolean.Parse(data["HistogramConfiguration"]["Maximum"]);
                    DetectionMedian_Checkbox.Checked = Boolean.Parse(data["HistogramConfiguration"]["Median"]);
                    detectionChange_inputbox.Text = data["HistogramConfiguration"]["ADU"];
                    DetectionRecalibrateTimer_Inputbox.Text = data["HistogramConfiguration"]["Recalibration"];
                    HighPixel_Checkbox.Checked = Boolean.Parse(data["HistogramConfiguration"]["Highpixels"]);
                    DetectionHighPixelThreshold_Inputbox.Text = data["HistogramConfiguration"]["HighPixelsValue"];
                    HighPixel_Inputbox.Text = data["HistogramConfiguration"]["HighPixelsCount"];
                    Detection_ViewMinMax_Checkbox.Checked = Boolean.Parse(data["HistogramConfiguration"]["ViewMinMax"]);


                    gravity_Textbox.Text = data["BarycenterConfiguration"]["Move"];
                    GravityThreshold_Textbox.Text = data["BarycenterConfiguration"]["Threshold"];
                    GravityInvert_Checkbox.Checked = Boolean.Parse(data["BarycenterConfiguration"]["Invert"]);
                    GravityFast_Checkbox.Checked = Boolean.Parse(data["BarycenterConfiguration"]["Fastcalculation"]);
                    Gravity_ViewThreshold_Checkbox.Checked = Boolean.Parse(data["BarycenterConfiguration"]["View"]);

                    Entropy_ReferenceMode_radioButton.Checked = Boolean.Parse(data["EntropyConfiguration"]["FirstImageIsReference"]);
                    // Like the trigger radios, the previous-frame mode is the negation of the
                    // saved reference-mode flag.
                    Entropy_Previous_frame_mode_radioButton.Checked = !Boolean.Parse(data["EntropyConfiguration"]["FirstImageIsReference"]);
                    EntropyNoiseThreshold_Input.Text = data["EntropyConfiguration"]["Noise"];
                    EntropyPixelChangeThreshold_Input.Text = data["EntropyConfiguration"]["Threshold"];
                    EntropyShowPixel_Checkbox.Checked = Boolean.Parse(data["EntropyConfiguration"]["DisplayDeviant"]);
                    Entropy_SaveReference_Checkbox.Checked = Boolean.Parse(data["EntropyConfiguration"]["SaveReference"]);


                    // Assigning a value outside the trackbar's Minimum–Maximum range throws
                    // ArgumentOutOfRangeException and skips the last two assignments.
                    Photometry_MultTrackbar.Value = Int32.Parse(data["ParticleConfiguration"]["Offset"]);
                    // The label is set from the trackbar's value so it matches the loaded setting.
                    photometryMultiplier_Label.Text = Photometry_MultTrackbar.Value.ToString();
                    PhotometryThreshold_Input.Text = data["ParticleConfiguration"]["TriggerThreshold"];

                }
                catch (Exception ex)
                {
                    ShowException(ex, Cameras.GetLastErrorMessage() + "Error reading configuration file");
                }
            }
        }

        /// <summary>
        /// The dialog result is not checked. A cancelled dialog leaves FileName empty, so nothing
        /// is loaded.
        /// </summary>
        private void openSolnovoConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openGens = new OpenFileDialog();
            openGens.Title = "Solnovo configuration load";
            openGens.DefaultExt = ".trg";
            openGens.Filter = "trg files (*.trg)|*.trg";
            openGens.ShowDialog();
            string fileName = openGens.FileName;

            if (fileName != "")
            {
                m_LoadConfiguration(fileName);
            }
        }

        /// <summary>
        /// Saving is only offered while no free run, timed run, detection, barycenter or photometry
        /// session is in progress. Otherwise the click does nothing.
        /// </summary>
        private void saveSolnovoConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!FreerunStop_Button.Enabled && !TimedInProgress && !DetectionInProgress && !GravityInProgress && !PhotometryInProgress)
            {
                SaveFileDialog saveGens = new SaveFileDialog();
                saveGens.Title = "MeldeVo configuration save";
                saveGens.AddExtension = true;
                saveGens.DefaultExt = "trg";
                saveGens.Filter = "trg files (*.trg)|*.trg";
                saveGens.ShowDialog();
                string fileName = saveGens.FileName;

                // An empty name from a cancelled dialog skips the save.
                if (fileName != "")
                {
                    m_SaveConfiguration(fileName);
                }

            }
        }
        /// <summary>
        /// Runs while PreviewInProgress is true and exits on the first check after the flag is
        /// cleared.
        /// </summary>
        private void m_DisplayThread()
        {

            while (PreviewInProgress)
            {
                // The return value of WaitOne is ignored. After a 500 ms timeout the current image
                // is rebuilt and redisplayed just as if the event had been signalled, and the loop
                // flag is re-checked at least that often.
                DisplayEvent.WaitOne(500);

                try
                {

                    if (image != null)
                    {

                        // Bitmap creation goes through UIThread, and its exceptions are caught
                        // inside the lambda. A failure there is reported, and m_Display still runs
                        // afterward with the previous bitmap contents.
                        this.UIThread(() =>
                        {
                            try
                            {
                                m_CreateBitmaps(image);
                            }
                            catch (Exception ex)
                            {
                                ShowException(ex, Cameras.GetLastErrorMessage() + " display thread loop create bitmap");
                            }
                            return;
                        });

                        m_Display();

                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, Cameras.GetLastErrorMessage() + " display thread loop");
                }

            }



        }
        /// <summary>
        /// Picks the target in order: any zoom other than 1 first, then full screen, then the
        /// normal picture box. Each branch assigns the image through UIThread.
        /// </summary>
        private void m_Display()
        {
            //Display images

                try
                {
                    // The full-screen branch is only reached at 100% zoom. At any other zoom,
                    // full-screen mode still draws to the main picture boxes.
                    if (Zoom != 1)
                    {

                        this.UIThread(() =>
                        {

                            if (!DirectX)
                            {
                                // Without DirectX, the frame is scaled into m_bitmapZoom at the
                                // picture box size. For example, a 1280×1024 camera at 50% zoom
                                // gives a 640×512 box, and nearest-neighbour sampling copies
                                // source pixels without blending.
                                Graphics ZGraph = Graphics.FromImage(m_bitmapZoom);
                                ZGraph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;


                                ZGraph.DrawImage(m_bitmap, 0, 0, PictureBox.Width, PictureBox.Height);
                                ZGraph.Dispose();

                                PictureBox.Image = m_bitmapZoom;

                            }
                            else
                            {
                                // The DirectX path shows the unscaled m_bitmap whether or not the
                                // reticle is shown. Invalidate then requests a repaint.
                                if (reticleToolStripMenuItem.Checked)
                                {
                                    PictureBoxDx.Image = m_bitmap;
                                }
                                else
                                {
                                    PictureBoxDx.Image = m_bitmap;
                                }

                                PictureBoxDx.Invalidate();

                            }

                        });


                    }
                    else if (FullScreenInProgress)
                    {

                        this.UIThread(() =>
                        {
                            // Full screen gets the unscaled bitmap.
                            FS.FullScreen_PictureBox.Image = m_bitmap;
                        });

                    }
                    else
                    {
                        // At 100% zoom the frame bitmap is shown directly, with no intermediate
                        // zoom bitmap.
                        this.UIThread(() =>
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
        //affichage du ciel en monochrome noir et blanc ou couleur
        private void Palette_button_Click(object sender, EventArgs e)
        {
            // Cycles through the palette values 0→1→2→3→0 and shows the matching GIF from the
            // working directory on the button. The palette still advances if a GIF is missing.
            switch (Palette)
            {
                case 0:
                    if (File.Exists("Ramp.gif"))
                    {
                        Palette_button.Image = System.Drawing.Image.FromFile("Ramp.gif");
                    }
                    Palette++;
                    break;
                case 1:
                    if (File.Exists("WB.gif"))
                    {
                        Palette_button.Image = System.Drawing.Image.FromFile("WB.gif");
                    }
                    Palette++;
                    break;
                case 2:
                    if (File.Exists("Log.gif"))
                    {
                        Palette_button.Image = System.Drawing.Image.FromFile("Log.gif");
                    }
                    Palette++;
                    break;
                case 3:
                    if (File.Exists("BW.gif"))
                    {
                        Palette_button.Image = System.Drawing.Image.FromFile("BW.gif");
                    }
                    // From 3 the value wraps to 0, so four clicks return to the starting palette.
                    Palette = 0;
                    break;
            }

            // Rebuilds m_bitmap with the new palette at the current image size, so the next
            // display pass uses it.
            if (image != null)
                BitmapFactory.CreateBitmap(ref m_bitmap, image.Width, image.Height, image.Color, Palette);
        }

        /// <summary>
        /// Each zoom handler calls this and then checks its own item, so exactly one of the four
        /// zoom items is checked.
        /// </summary>
        private void m_UncheckAllZoomItem()
        {
            Zoom100_Menu.Checked = false;
            zoom200_Menu.Checked = false;
            Zoom25_Menu.Checked = false;
            zoom50_Menu.Checked = false;
        }
        private void m_UpdateZoomLabel()
        {
            // Truncate drops fractions. For example, 0.25 × 100 gives "Zoom 25%".
            Zoom_label.Text = "Zoom " + Math.Truncate(Zoom * 100) + "%";
        }

        /// <summary>
        /// On the first two tabs the boxes and zoom bitmap are sized from the camera dimensions. On
        /// other tabs they are sized from GNK at a fixed 0.25 factor, and the browser view is
        /// redrawn.
        /// </summary>
        private void Zoom25_Menu_Click(object sender, EventArgs e)
        {
            Zoom = 0.25F;


            m_UncheckAllZoomItem();
            m_UpdateZoomLabel();
            Zoom25_Menu.Checked = true;
            try
            {
                if ((TabControl.SelectedIndex == 0) || (TabControl.SelectedIndex == 1))
                {
                    // For example, a 1280×1024 camera at 0.25 gives 320×256. The int cast
                    // truncates, so 1023 × 0.25 gives 255.
                    PictureBox.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    PictureBox1.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox1.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    m_bitmapZoom = new Bitmap((int)(Cameras.a_CameraParameters.Width * Zoom), (int)(Cameras.a_CameraParameters.Height * Zoom));
                    if (TraceOn)
                        m_WriteTracefile("Zoom event, PictureBoxes size : " + PictureBox.Width + "/" + PictureBox.Height);
                    // The reticle is redrawn after the boxes are resized so it matches the new
                    // dimensions.
                    m_UpdateReticle();
                    m_SetPictureBoxVisibilityAndSize();


                }
                else
                {
                    m_bitmapZoom = new Bitmap((int)(GNK.Width * 0.25F), (int)(GNK.Height * 0.25F));
                    GravityBMPZoom = new Bitmap((int)(GNK.Width * 0.25F), (int)(GNK.Height * 0.25F));
                    PictureBox.Width = (int)(GNK.Width * 0.25F);
                    PictureBox.Height = (int)(GNK.Height * 0.25F);
                    PictureBox1.Width = (int)(GNK.Width * 0.25F);
                    PictureBox1.Height = (int)(GNK.Height * 0.25F);
                    m_bitmapZoom = new Bitmap((int)(GNK.Width * 0.25F), (int)(GNK.Height * 0.25F));

                    GravityBMPZoom = new Bitmap((int)(GNK.Width * 0.25F), (int)(GNK.Height * 0.25F));

                    // Calls the trackbar scroll handler directly to redraw the selected frame into
                    // the newly allocated bitmaps. The repartition view is redrawn only when its
                    // checkbox is checked.
                    GNKBrowser_Trackbar_Scroll(sender, e);

                    if (GNKRepartition_Checkbox.Checked)
                        GNKRepartition_Checkbox_CheckedChanged(sender, e);

                }
            }
            catch (Exception ex)
            {
                // Any failure while resizing, such as a missing camera object, is reported here.
                // Zoom and the menu check have already changed by this point.
                ShowException(ex, Cameras.GetLastErrorMessage() + " Zoom25");
            }
        }

        /// <summary>
        /// Same as the 25% handler at a 0.5 factor. Here the trace is written after the reticle and
        /// layout update, so it logs the sizes as they stand after
        /// m_SetPictureBoxVisibilityAndSize.
        /// </summary>
        private void zoom50_Menu_Click(object sender, EventArgs e)
        {
            Zoom = 0.5F;
            m_UpdateZoomLabel();
            m_UncheckAllZoomItem();
            zoom50_Menu.Checked = true;
            try
            {
                if ((TabControl.SelectedIndex == 0) || (TabControl.SelectedIndex == 1))
                {

                    // For example, a 1280×1024 camera gives 640×512 picture boxes and zoom bitmap.
                    PictureBox.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    PictureBox1.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox1.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    m_bitmapZoom = new Bitmap((int)(Cameras.a_CameraParameters.Width * Zoom), (int)(Cameras.a_CameraParameters.Height * Zoom));
                    m_UpdateReticle();
                    m_SetPictureBoxVisibilityAndSize();
                    if (TraceOn)
                        m_WriteTracefile("Zoom event, PictureBoxes size : " + PictureBox.Width + "/" + PictureBox.Height);


                }
                else
                {
                    m_bitmapZoom = new Bitmap((int)(GNK.Width * 0.5F), (int)(GNK.Height * 0.5F));
                    GravityBMPZoom = new Bitmap((int)(GNK.Width * 0.5F), (int)(GNK.Height * 0.5F));
                    PictureBox.Width = (int)(GNK.Width * 0.5F);
                    PictureBox.Height = (int)(GNK.Height * 0.5F);
                    PictureBox1.Width = (int)(GNK.Width * 0.5F);
                    PictureBox1.Height = (int)(GNK.Height * 0.5F);
                    m_bitmapZoom = new Bitmap((int)(GNK.Width * 0.5F), (int)(GNK.Height * 0.5F));

                    GravityBMPZoom = new Bitmap((int)(GNK.Width * 0.5F), (int)(GNK.Height * 0.5F));

                    GNKBrowser_Trackbar_Scroll(sender, e);

                    if (GNKRepartition_Checkbox.Checked)
                        GNKRepartition_Checkbox_CheckedChanged(sender, e);

                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " Zoom50");
            }
        }

        /// <summary>
        /// At 100% the boxes match the source size. m_Display then shows m_bitmap directly and does
        /// not use the m_bitmapZoom allocated here.
        /// </summary>
        private void Zoom100_Menu_Click(object sender, EventArgs e)
        {
            Zoom = 1;
            m_UncheckAllZoomItem();

            m_UpdateZoomLabel();
            Zoom100_Menu.Checked = true;
            try
            {
                if ((TabControl.SelectedIndex == 0) || (TabControl.SelectedIndex == 1))
                {
                    PictureBox.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    PictureBox1.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox1.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    m_bitmapZoom = new Bitmap((int)(Cameras.a_CameraParameters.Width * Zoom), (int)(Cameras.a_CameraParameters.Height * Zoom));
                    m_UpdateReticle();
                    m_SetPictureBoxVisibilityAndSize();
                    if (TraceOn)
                        m_WriteTracefile("Zoom event, PictureBoxes size : " + PictureBox.Width + "/" + PictureBox.Height);


                }
                else
                {
                    // Outside the first two tabs the bitmaps and boxes take GNK's full dimensions,
                    // truncated to int.
                    m_bitmapZoom = new Bitmap((int)GNK.Width, (int)GNK.Height);
                    GravityBMPZoom = new Bitmap((int)GNK.Width, (int)GNK.Height);
                    PictureBox.Width = (int)GNK.Width;
                    PictureBox.Height = (int)GNK.Height;
                    PictureBox1.Width = (int)GNK.Width;
                    PictureBox1.Height = (int)GNK.Height;

                    m_bitmapZoom = new Bitmap((int)GNK.Width, (int)GNK.Height);

                    GravityBMPZoom = new Bitmap((int)GNK.Width, (int)GNK.Height);

                    // The view is redrawn through the same handlers as the other zoom levels so
                    // the new bitmaps are filled.
                    GNKBrowser_Trackbar_Scroll(sender, e);

                    if (GNKRepartition_Checkbox.Checked)
                        GNKRepartition_Checkbox_CheckedChanged(sender, e);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " Zoom 100");
            }

        }
    }
}
