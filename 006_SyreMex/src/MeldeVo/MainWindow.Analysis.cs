/*
 * Drives the analysis modes of the acquisition window (gravity stop, entropy and photometry start
 * and stop) and the browser for recorded GNK files. Each start handler locks the mode radios and
 * acquisition controls, resets counters, starts streaming unless the preview stream already runs,
 * opens the GNK or SER writer and sets its in-progress flag near the end. Each stop handler
 * reverses this: it clears the flag, stops streaming when preview is off, writes the acquisition
 * parameters beside the recording and closes it. The gravity and photometry stop handlers also
 * join their worker thread. The GNK browser opens a file, sizes the bitmaps and picture boxes to
 * it, then reuses the trackbar scroll handler to decode and display one frame with its timestamp,
 * acquisition-mode bits and GPS data.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms.VisualStyles;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text.RegularExpressions;

using System.Windows.Forms;
using Microsoft.Win32;
using PixelFarm;
using SlimDX;
using Bitmap = System.Drawing.Bitmap;
using Debug = System.Diagnostics.Debug;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using SDXPixelFormat = SlimDX.DXGI.Format;
using Matrix = SlimDX.Matrix;

namespace MeldeVo


{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// /
        /// / GRAVITY
        /// /
        /// ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        #region gravity

        //-----------------------------------------------------------Gravity

        //Stop
        private void GravityStop_Button_Click(object sender, EventArgs e)
        {
            // The whole stop sequence runs inside one try, so a failure at any step skips the
            // remaining steps and is reported through ShowException together with the camera's
            // last error message.
            try
            {
                GravityStart_Button.Enabled = true;
                GravityStop_Button.Enabled = false;
                Timed_Radio.Enabled = true;
                Trigger_Radiobutton.Enabled = true;
                FreeRun_Radio.Enabled = true;
                Detection_Radio.Enabled = true;

                // The in-progress flags are cleared early in the handler, well before
                // GravityThread.Join further down.
                GravityInProgress = false;
                SavingInProgress = false;
                Entropy_Radio.Enabled = true;
                GravityInvert_Checkbox.Enabled = true;
                Photometry_Radio.Enabled = true;
                openSolnovoConfigurationToolStripMenuItem.Enabled = true;
                saveSolnovoConfigurationToolStripMenuItem.Enabled = true;
                // Elapsed time and saved-image count go back to zero so the next run starts
                // counting from scratch.
                FreeRun_ElapsedTime = 0;
                ImageSaved = 0;
                m_InitOverlayBuffer();
                GravityThreshold_Textbox.Enabled = true;
                gravity_Textbox.Enabled = true;
                // When the preview stream is checked, the camera keeps streaming after the
                // analysis stops; only with preview off is acquisition ended here. This mirrors
                // the start handlers, which call ContinuousShot only when preview is off.
                if (Stream_Preview_Checkbox.Checked == false)
                {
                    Stop();
                }
                m_enable_Acquisition_Controls();
                if (Tiff_Directory_Exists)
                {
                    Tiff_Directory_Exists = false;
                }
                // The writer is closed only when its format is still selected and a write was
                // started. The acquisition parameters are saved first, to the recording's FileName
                // with ".txt" appended.
                if (GNK_radio.Checked && GNK_InProgress)
                {
                    m_SaveAcquisitionParameterToTXT(GNK.FileName + ".txt");
                    GNK.m_CloseWriteFile();
                }
                if (SER_Radio.Checked && SER_InProgress)
                {
                    m_SaveAcquisitionParameterToTXT(ser.FileName + ".txt");
                    ser.m_CloseWriteFile();
                }
                // Join blocks the UI thread until GravityThread returns, so this handler does not
                // finish while that thread is still running.
                GravityThread.Join();
                if (TraceOn)
                {
                    m_WriteTracefile("Gravity stopped");
                }
                RunInProgress = false;
                // The analysis overlay is hidden in both picture paths. It is shown again only
                // when the reticle menu item is checked, so the reticle survives a stop while the
                // analysis drawings disappear.
                PictureBox1.Visible = false;
                PictureBoxDx.DisplayOverlay = false;

                if (reticleToolStripMenuItem.Checked)
                {
                    PictureBox1.Visible = true;
                    m_UpdateReticle();
                    PictureBoxDx.DisplayOverlay = true;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " Gravity stop");
            }
        }

        private void GravityFast_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            // Switching the fast option rebuilds the overlay buffer, which discards anything drawn
            // with the previous setting.
            m_InitOverlayBuffer();
        }

        /// <summary>
        /// Only the checked transition does anything here. Unchecking is handled by whichever mode
        /// radio becomes checked and reconfigures the panel.
        /// </summary>
        private void Entropy_Radio_CheckedChanged(object sender, EventArgs e)
        {
            //   Entropy groupbox is enabled if radio is checked

            if (Entropy_Radio.Checked)
            {
                // The other modes' group boxes are disabled, but their radios stay enabled so the
                // user can still switch mode.
                Detection_GroupBox.Enabled = false;
                FreeRun_Group.Enabled = false;
                Detection_Radio.Enabled = false;
                Entropy_Radio.Enabled = true;
                Detection_GroupBox.Enabled = false;
                Timed_GroupBox.Enabled = false;
                Trigger_Group.Enabled = false;
                FreeRun_Radio.Enabled = true;
                Timed_Radio.Enabled = true;
                Trigger_Radiobutton.Enabled = true;
                // Entropy output is forced to GNK: AVI is disabled, both TIFF and AVI are
                // unchecked, and GNK is checked.
                FormatAVI_Radio.Enabled = false;
                FormatTIFF_Radio.Enabled = true;
                FormatTIFF_Radio.Checked = false;
                FormatAVI_Radio.Checked = false;
                GNK_radio.Checked = true;

                Gravity_Group.Enabled = false;

                EntropyStart_Button.Enabled = true;
                EntropyStop_Button.Enabled = false;

                // m_ResetGroupsColor runs before the entropy group is tinted. In the other order
                // the reset would wipe the highlight.
                m_ResetGroupsColor();

                Entropy_Group.BackColor = Color.Lavender;

                // Setting Checked to false on the other radios raises their CheckedChanged events
                // as well, following standard WinForms behaviour.
                FreeRun_Radio.Checked = false;
                Timed_Radio.Checked = false;
                Trigger_Radiobutton.Checked = false;
                Detection_Radio.Checked = false;
                Gravity_Radio.Checked = false;
                Entropy_Group.Enabled = true;
                Detection_Radio.Enabled = true;

                Photometry_Group.Enabled = false;
                Photometry_Radio.Enabled = true;
                Photometry_Radio.Checked = false;
            }
        }

        #endregion

        #region entropy

        /// <summary>
        /// ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// /
        /// / ENTROPY
        /// /
        /// ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// 
        /// 
        private void EntropyNoiseThreshold_Input_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A typed character is kept only if it is a decimal digit or a control key such as
            // backspace; setting Handled discards anything else. The field therefore holds digits
            // only, which keeps the later Int32.Parse in the start handler from seeing letters.
            if (!Regex.IsMatch(e.KeyChar.ToString(), "\\d+") && !Char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void EntropyPixelChangeThreshold_Input_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same digits-or-control filter as the noise threshold field.
            if (!Regex.IsMatch(e.KeyChar.ToString(), "\\d+") && !Char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void EntropyStart_Button_Click(object sender, EventArgs e)
        {
            //Start

            try
            {
                // The start sequence sets everything up before EntropyInProgress becomes true at
                // the very end, so the flag goes up only after the writers are initialized.
                PictureBox1.Visible = true;
                // reset timer
                m_ResetTimer();
                GNK_InProgress = false;
                EntropyStart_Button.Enabled = false;
                EntropyStop_Button.Enabled = true;
                Trigger_Radiobutton.Enabled = false;
                Timed_Radio.Enabled = false;
                FreeRun_Radio.Enabled = false;
                Detection_Radio.Enabled = false;
                Gravity_Radio.Enabled = false;
                // StartTime marks the beginning of the run for the time display initialized below.
                StartTime = m_GetSysTime();

                // Clearing this flag makes the run acquire a new reference instead of reusing one
                // from an earlier run.
                EntropyReferenceAcquired = false;
                Photometry_Radio.Enabled = false;
                EntropyMode_groupBox.Enabled = false;
                openSolnovoConfigurationToolStripMenuItem.Enabled = false;
                saveSolnovoConfigurationToolStripMenuItem.Enabled = false;

                // GravityBMP is cleared to transparent and attached to PictureBox1 as the overlay.
                // EntropyShowPixel then decides whether that overlay is visible during the run.
                Graphics g = Graphics.FromImage(GravityBMP);
                g.Clear(Color.Transparent);
                PictureBox1.Image = GravityBMP;

                if (EntropyShowPixel_Checkbox.Checked)
                {
                    PictureBox1.Visible = true;
                }
                else
                {
                    PictureBox1.Visible = false;
                }
                //Checking nmber enter is not empty
                if (EntropyNoiseThreshold_Input.Text == "")
                {
                    EntropyNoiseThreshold_Input.Text = "5";
                }


                if (EntropyPixelChangeThreshold_Input.Text == "")
                {
                    EntropyPixelChangeThreshold_Input.Text = "1";
                }

                //init noise threshold property of entropy from login threshold entered in Gui
                EntropyNoiseThreshold = Int32.Parse(EntropyNoiseThreshold_Input.Text);
                EntropyThreshold = Int32.Parse(EntropyPixelChangeThreshold_Input.Text);
                // The threshold inputs are locked for the whole run and unlocked again by the stop
                // handler.
                EntropyNoiseThreshold_Input.Enabled = false;
                EntropyPixelChangeThreshold_Input.Enabled = false;
                //init reference image for calibration and diff computation
                EntropyReferenceImage = new int[Cameras.a_CameraParameters.Width * Cameras.a_CameraParameters.Height];

                m_InitReferenceEntropyImage();
                m_InitTimeDisplay();
                SavedLostFrames = 0;
                LostFrames_Label.Text = "0";
                if (Stream_Preview_Checkbox.Checked == false)
                {
                    // Streaming starts here only when the preview is not already running it.
                    ContinuousShot();
                }
                m_Disable_Acquisition_Controls();
                // With TIFF output, both the saving flag and the directory flag are reset, so the
                // run creates a fresh directory.
                if (FormatTIFF_Radio.Checked)
                {
                    SavingInProgress = false;
                    Tiff_Directory_Exists = false;
                }
                if (GNK_radio.Checked)
                {
                    // At most one writer is prepared, according to the selected output radio. The
                    // stop handler closes it through the matching in-progress flag.
                    m_InitializeGNK();
                }
                if (SER_Radio.Checked)
                {
                    m_InitializeSER();
                }

                EntropyInProgress = true;
                if (TraceOn)
                {
                    m_WriteTracefile("Entropy started");
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + "Entropy started");
            }
        }

        private void EntropyStop_Button_Click(object sender, EventArgs e)
        {
            //Stop
            try
            {
                // No worker thread is joined here. This handler restores the controls, resets the
                // counters and closes the writer.
                EntropyStart_Button.Enabled = true;
                EntropyStop_Button.Enabled = false;
                Timed_Radio.Enabled = true;
                Trigger_Radiobutton.Enabled = true;
                FreeRun_Radio.Enabled = true;
                Detection_Radio.Enabled = true;
                Gravity_Radio.Enabled = true;
                Photometry_Radio.Enabled = true;
                EntropyInProgress = false;
                SavingInProgress = false;
                openSolnovoConfigurationToolStripMenuItem.Enabled = true;
                saveSolnovoConfigurationToolStripMenuItem.Enabled = true;
                FreeRun_ElapsedTime = 0;
                ImageSaved = 0;
                // FrameCount is reset here and in the photometry stop handler, but not in the
                // gravity stop handler.
                FrameCount = 0;
                // The reference image is cleared and its count set to zero, so the next run
                // calibrates again from its first frames.
                m_InitReferenceEntropyImage();
                EntropyReferenceImageCount = 0;
                EntropyMode_groupBox.Enabled = true;
                m_InitOverlayBuffer();
                EntropyNoiseThreshold_Input.Enabled = true;
                EntropyPixelChangeThreshold_Input.Enabled = true;
                if (Stream_Preview_Checkbox.Checked == false)
                {
                    Stop();
                }
                m_enable_Acquisition_Controls();
                if (Tiff_Directory_Exists)
                {
                    Tiff_Directory_Exists = false;
                }
                if (GNK_radio.Checked && GNK_InProgress)
                {
                    m_SaveAcquisitionParameterToTXT(GNK.FileName + ".txt");
                    GNK.m_CloseWriteFile();
                }
                if (SER_Radio.Checked && SER_InProgress)
                {
                    m_SaveAcquisitionParameterToTXT(ser.FileName + ".txt");
                    ser.m_CloseWriteFile();
                }
                RunInProgress = false;
                if (TraceOn)
                {
                    m_WriteTracefile("Entropy stopped");
                }
                PictureBox1.Visible = false;
                PictureBoxDx.DisplayOverlay = false;
                if (reticleToolStripMenuItem.Checked)
                {
                    PictureBox1.Visible = true;
                    m_UpdateReticle();
                    PictureBoxDx.DisplayOverlay = true;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " Entropy stopped");
            }
        }

        private void Entropy_ReferenceMode_radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // EntropyReferencedMode follows this radio. The calibration status label and the
            // save-reference checkbox only apply to reference mode, so they are shown only when it
            // is checked.
            if (Entropy_ReferenceMode_radioButton.Checked)
            {
                EntropyReferencedMode = true;
                EntropyCalibrationStatus_Label.Visible = true;
                Entropy_SaveReference_Checkbox.Visible = true;
            }
            else
            {
                EntropyReferencedMode = false;
                EntropyCalibrationStatus_Label.Visible = false;
                Entropy_SaveReference_Checkbox.Visible = false;
            }
        }

        private void Entropy_Previous_frame_mode_radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The reference handler reads only Entropy_ReferenceMode_radioButton.Checked, so
            // passing nulls is enough. A change on either radio brings the mode flag and the two
            // controls back in sync.
            Entropy_ReferenceMode_radioButton_CheckedChanged(null, null);
        }

        //Photometry
        private void Photometry_Radio_CheckedChanged_1(object sender, EventArgs e)
        {
            // Like the entropy handler, this reconfigures the panel only on the checked
            // transition. It forces GNK output, disables the other mode groups and leaves their
            // radios enabled for switching.
            if (Photometry_Radio.Checked)
            {
                Photometry_Group.Enabled = true;
                Photometry_Radio.Enabled = true;
                Photometry_Start_Button.Enabled = true;
                Photometry_Stop_Button.Enabled = false;
                Photometry_Group.BackColor = Color.Lavender;

                Detection_GroupBox.Enabled = false;
                FreeRun_Group.Enabled = false;
                Detection_Radio.Enabled = true;
                Entropy_Radio.Enabled = true;
                Detection_GroupBox.Enabled = false;
                Timed_GroupBox.Enabled = false;
                Trigger_Group.Enabled = false;
                FreeRun_Radio.Enabled = true;
                Timed_Radio.Enabled = true;
                Trigger_Radiobutton.Enabled = true;
                FormatAVI_Radio.Enabled = false;
                FormatTIFF_Radio.Enabled = true;
                FormatTIFF_Radio.Checked = false;
                FormatAVI_Radio.Checked = false;
                GNK_radio.Checked = true;
                Gravity_Group.Enabled = false;

                EntropyStart_Button.Enabled = true;
                EntropyStop_Button.Enabled = false;

                // m_ResetGroupsColor clears the tint set a few lines above, so the Lavender color
                // is applied again afterwards.
                m_ResetGroupsColor();

                Photometry_Group.BackColor = Color.Lavender;

                FreeRun_Radio.Checked = false;
                Timed_Radio.Checked = false;
                Trigger_Radiobutton.Checked = false;
                Detection_Radio.Checked = false;
                Gravity_Radio.Checked = false;
                Entropy_Group.Enabled = false;
                Detection_Radio.Enabled = true;

                // Entropy_Radio is unchecked last. Its own handler acts only when it becomes
                // checked, so this does not undo the photometry setup.
                Entropy_Radio.Checked = false;
            }
        }

        /// <summary>
        /// 
        /// 
        /// PHOTOMETRY
        /// /
        /// /
        /// </summary>
        private void Photometry_Start_Button_Click_1(object sender, EventArgs e)
        {
            //Start
            try
            {
                // PictureBox1 carries the overlay only on the GDI path. With DirectX, the overlay
                // goes through PictureBoxDx instead.
                if (DirectX == false)
                {
                    PictureBox1.Visible = true;
                }
                // reset timer
                m_ResetTimer();
                GNK_InProgress = false;
                Photometry_Start_Button.Enabled = false;
                Photometry_Stop_Button.Enabled = true;
                Trigger_Radiobutton.Enabled = false;
                Timed_Radio.Enabled = false;
                FreeRun_Radio.Enabled = false;
                Detection_Radio.Enabled = false;
                Gravity_Radio.Enabled = false;
                Entropy_Radio.Enabled = false;

                // Both flags start false on every run, so the histogram median is computed again
                // and the display waits for new results.
                HistomedianCalculated = false;
                PhotometryDisplayBool = false;
                openSolnovoConfigurationToolStripMenuItem.Enabled = false;
                saveSolnovoConfigurationToolStripMenuItem.Enabled = false;
                StartTime = m_GetSysTime();
                m_InitTimeDisplay();
                SavedLostFrames = 0;
                LostFrames_Label.Text = "0";
                // Each run gets a new StarAnalysis. It is configured with the TAOI rectangle and
                // with the image size taken from the camera's AOI_X and AOI_Y. StarMapContructed
                // starts false, so the star map is built anew.
                StarClass = new StarAnalysis();
                StarClass.TAOI_Height = (int)TAOIHeight;
                StarClass.TAOI_Width = (int)TAOIWidth;
                StarClass.TAOI_X = TAIOX;
                StarClass.TAOI_Y = TAOIY;
                StarClass.ImageHeight = (int)Cameras.a_CameraParameters.AOI_Y;
                StarClass.ImageWidth = (int)Cameras.a_CameraParameters.AOI_X;
                StarClass.StarMapContructed = false;

                // A new AutoResetEvent, created unsignaled, replaces any earlier one before the
                // photometry thread starts.
                AutoEvent = new AutoResetEvent(false);

                // Photometry forces 8-bit pixels. Checking BPP8Radio raises its CheckedChanged
                // handler, which applies the change.
                if (!BPP8Radio.Checked)
                {
                    BPP8Radio.Checked = true;

                }
                if (Stream_Preview_Checkbox.Checked == false)
                {
                    ContinuousShot();
                }
                m_Disable_Acquisition_Controls();
                if (FormatTIFF_Radio.Checked)
                {
                    SavingInProgress = false;
                    Tiff_Directory_Exists = false;
                }
                if (GNK_radio.Checked)
                {
                    m_InitializeGNK();
                }
                if (SER_Radio.Checked)
                {
                    m_InitializeSER();
                }

                // The worker is started and named before PhotometryInProgress is set. The stop
                // handler joins it after clearing that flag.
                PhotometryThread = new Thread(new ThreadStart(m_PhotometryThread));
                PhotometryThread.Name = "Photometry thread";
                PhotometryThread.Start();

                PhotometryInProgress = true;
                if (TraceOn)
                {
                    m_WriteTracefile("Photometry started");
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + "Photometry started");
            }
        }

        private void Photometry_Stop_Button_Click_1(object sender, EventArgs e)
        {
            //Stop
            try
            {
                // The Start and Stop buttons swap their enabled state, so this handler runs only
                // after a start has created StarClass and PhotometryThread.
                Photometry_Start_Button.Enabled = true;
                Photometry_Stop_Button.Enabled = false;
                Timed_Radio.Enabled = true;
                Trigger_Radiobutton.Enabled = true;
                FreeRun_Radio.Enabled = true;
                Detection_Radio.Enabled = true;
                Gravity_Radio.Enabled = true;
                Photometry_Radio.Enabled = true;
                Entropy_Radio.Enabled = true;
                PhotometryInProgress = false;
                SavingInProgress = false;
                openSolnovoConfigurationToolStripMenuItem.Enabled = true;
                saveSolnovoConfigurationToolStripMenuItem.Enabled = true;
                FreeRun_ElapsedTime = 0;
                ImageSaved = 0;
                FrameCount = 0;
                m_InitOverlayBuffer();
                // The star map flag and the star list are cleared before the thread is joined.
                StarClass.StarMapContructed = false;
                StarClass.m_PurgeStarList();
                // Join blocks the UI thread until m_PhotometryThread returns.
                PhotometryThread.Join();
                if (Stream_Preview_Checkbox.Checked == false)
                {
                    Stop();
                }
                m_enable_Acquisition_Controls();
                if (Tiff_Directory_Exists)
                {
                    Tiff_Directory_Exists = false;
                }
                if (GNK_radio.Checked && GNK_InProgress)
                {
                    m_SaveAcquisitionParameterToTXT(GNK.FileName + ".txt");
                    GNK.m_CloseWriteFile();
                }
                if (SER_Radio.Checked && SER_InProgress)
                {
                    m_SaveAcquisitionParameterToTXT(ser.FileName + ".txt");
                    ser.m_CloseWriteFile();
                }
                RunInProgress = false;
                if (TraceOn)
                {
                    m_WriteTracefile("Photometry stopped");
                }
                PictureBox1.Visible = false;
                PictureBoxDx.DisplayOverlay = false;
                if (reticleToolStripMenuItem.Checked)
                {
                    PictureBox1.Visible = true;
                    m_UpdateReticle();
                    PictureBoxDx.DisplayOverlay = true;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + "Photometry stopped");
            }
        }

        private void Photometry_MultTrackbar_Scroll(object sender, EventArgs e)
        {
            // The label mirrors the trackbar's integer value on every scroll.
            photometryMultiplier_Label.Text = Photometry_MultTrackbar.Value.ToString();
        }

        private void PhotometryThreshold_Input_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same digits-or-control key filter as the entropy threshold fields.
            if (!Regex.IsMatch(e.KeyChar.ToString(), "\\d+") && !Char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void PhotometryThreshold_Input_LostFocus(object sender, EventArgs e)
        {
            // An empty field leaves PhotometryThreshold unchanged. Otherwise the value is parsed,
            // and anything below 1 is raised to 1 in both the field and the variable. For example,
            // "0" becomes 1.
            if (PhotometryThreshold_Input.Text != "")
            {
                PhotometryThreshold = Int32.Parse(PhotometryThreshold_Input.Text);

                if (Int32.Parse(PhotometryThreshold_Input.Text) < 1)
                {
                    PhotometryThreshold_Input.Text = "1";
                    PhotometryThreshold = 1;
                }
            }
        }

        #endregion

        private void m_ShowGPSFields()
        {
            // Shows the nine location controls. m_HideGPSFields hides exactly the same set, and
            // OpenGNKFile picks one or the other from the file's GPS flag.
            Lat_Label.Visible = true;
            Long_Label.Visible = true;
            Localization_Label.Visible = true;
            Alt_Label.Visible = true;
            AltitudeValue_Label.Visible = true;
            LatValue_Label.Visible = true;
            LongValue_Label.Visible = true;
            GPXExtract_Button.Visible = true;
            Google_Earth_Button.Visible = true;
        }

        private void m_HideGPSFields()
        {
            Lat_Label.Visible = false;
            Long_Label.Visible = false;
            Localization_Label.Visible = false;
            Alt_Label.Visible = false;
            AltitudeValue_Label.Visible = false;
            LatValue_Label.Visible = false;
            LongValue_Label.Visible = false;
            GPXExtract_Button.Visible = false;
            Google_Earth_Button.Visible = false;
        }


        #region GNKbrowse

        // GNK Section :  Browser
        private void OpenGNKFile(object sender, EventArgs e)
        {
            // The lens labels are cleared first, so an empty file name leaves them blank and
            // changes nothing else. A failure while opening is reported with the camera's last
            // error message.
            try
            {
                Distance_Label.Text = "";
                Focal_Label.Text = "";
                PixelSize_Label.Text = "";
                Ruler_Label.Text = "";

                if (NomDeFichier != "")
                {
                    // A new gnk object is created for every open. The overlay, zoom and gravity
                    // bitmaps are reallocated at the file's width and height so that later drawing
                    // matches the frame size.
                    GNK = new gnk();
                    GNK.m_OpenGNK(NomDeFichier);
                    GravityBMP = new Bitmap((int)GNK.Width, (int)GNK.Height, PixelFormat.Format32bppArgb);
                    m_bitmapZoom = new Bitmap((int)GNK.Width, (int)GNK.Height);
                    GravityBMPZoom = new Bitmap((int)GNK.Width, (int)GNK.Height);

                    LensData_Groupbox.Visible = true;

                    // A nonzero Distance means the file stores lens data. The ruler is then scaled
                    // in millimetres; otherwise it stays in pixels.
                    if (GNK.Distance != 0)
                    {
                        Distance_Label.Text = GNK.Distance.ToString();
                        Focal_Label.Text = GNK.Focal.ToString();
                        PixelSize_Label.Text = GNK.PixelSize.ToString();
                        RulerScale_Label.Text = "(mm)";
                    }
                    else
                    {
                        RulerScale_Label.Text = "(pixels)";
                    }

                    GNKRepartition_Checkbox.Enabled = true;
                    DCD_Resync_Button.Enabled = true;
                    // Both picture boxes get the frame size times Zoom. For example, 1280 by 960
                    // at zoom 0.5 gives 640 by 480.
                    PictureBox.Width = (int)(GNK.Width * Zoom);
                    PictureBox.Height = (int)(GNK.Height * Zoom);
                    PictureBox1.Width = (int)(GNK.Width * Zoom);
                    PictureBox1.Height = (int)(GNK.Height * Zoom);
                    GNKBrowser_Trackbar.Enabled = true;
                    gnkFilename_label.Text = NomDeFichier;
                    GNKWidth_Label.Text = GNK.Width.ToString();
                    GNKHeight_Label.Text = GNK.Height.ToString();
                    GNKFormat_label.Text = GNK.Pixel_Depth;
                    GNKNumberFrames_Label.Text = GNK.FrameCount.ToString();
                    GNKBrowser_Trackbar.Minimum = 0;
                    // The Math.Max keeps the range valid for an empty file: FrameCount 0 gives a
                    // maximum of 0 instead of -1.
                    GNKBrowser_Trackbar.Maximum = Math.Max(((int)GNK.FrameCount - 1), 0);
                    GNKBrowser_Trackbar.Value = 0;
                    // The duration runs from frame 0 to frame FrameCount - 2. The tick difference
                    // is divided by 1e7 for display, so 25,000,000 ticks shows as 2.5.
                    GNK.m_ReadFrameTimeStamp(0);
                    debut = GNK.m_timestamp.Ticks;
                    GNK.m_ReadFrameTimeStamp((int)GNK.FrameCount - 2);
                    fin = GNK.m_timestamp.Ticks;

                    GNKDuration_Label.Text = (((fin - debut) / 1e+7f)).ToString();
                    // Calling the scroll handler directly displays frame 0 along with its
                    // timestamp and mode bits.
                    GNKBrowser_Trackbar_Scroll(sender, e);
                    GNKSaveToTiff_Button.Enabled = true;
                    GNKExtractTimeStamps_Button.Enabled = true;
                    // All repartition state is reset, so a histogram built for the previous file
                    // is never reused.
                    GNKRepartitionValeurMax = 0;
                    GNKRepartitionInProgress = false;
                    GNKRepartitionready = false;
                    GNKRepartitionInprogressIndex = 0;
                    GNKRepartition_Checkbox.Checked = false;
                    PictureBox1.Visible = false;
                    Zoom100_Menu_Click(null, null);
                    // GPS value 1 shows the location controls; any other value hides them.
                    if (GNK.GPS == 1)
                    {
                        m_ShowGPSFields();
                    }
                    else
                    {
                        m_HideGPSFields();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " Open GNK");
            }
        }

        private void Opengnk_Button_Click(object sender, EventArgs e)
        {
            // Whatever FileName holds after the dialog closes becomes NomDeFichier. If it is
            // empty, OpenGNKFile changes nothing beyond the lens labels.
            OpenGNK_Dialog.Filter = "gnk files (*.gnk)|*.gnk";
            OpenGNK_Dialog.ShowDialog();
            NomDeFichier = OpenGNK_Dialog.FileName;
            OpenGNKFile(sender, e);
        }

        /// <summary>
        /// Builds a timestamp histogram with one bin per image column. The step is the duration
        /// divided by the width, and each frame from index 1 to FrameCount - 2 lands in bin
        /// round((ticks - start) / step). For example, duration 1000 and width 100 give step 10, so
        /// an offset of 237 goes to bin 24.
        /// </summary>
        private int[] m_GNKTimerepartition(long duration, long start)
        {
            try
            {
                // The buffer has ten spare entries beyond the width, so rounding slightly past the
                // last column still stays inside the array.
                int[] timestampbuffer = new int[GNK.Width + 10];
                float step = duration / GNK.Width;
                for (int index = 1; index < GNK.FrameCount - 1; index++)
                {
                    GNK.m_ReadFrameTimeStamp(index);
                    timestampbuffer[((int)Math.Round((double)((GNK.m_timestamp.Ticks - start) / step)))]++;
                    // This counter grows with each frame read, so other code can follow the
                    // progress of the pass.
                    GNKRepartitionInprogressIndex++;
                }
                //calcul de la valeur max

                for (int index = 0; index < GNK.Width; index++)
                {
                    if (timestampbuffer[index] > GNKRepartitionValeurMax)
                    {
                        GNKRepartitionValeurMax = timestampbuffer[index];
                    }
                }
                GNKRepartitionready = true;
                return timestampbuffer;
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + "GNK repartition");
            }
            // Reached only after an exception has been shown, so callers get null instead of a
            // histogram.
            return null;

        }

        private void GNKPrepareRepartitionBitmap(int[] Repartition)
        {
            try
            {
                // Draws one vertical line per column, starting at y = 100 and extending by that
                // bin's count relative to GNKRepartitionValeurMax, scaled to 100 pixels. For
                // example, count 5 with maximum 20 draws from 100 to 125, and the fullest bin
                // reaches 200.
                Graphics g = Graphics.FromImage(GravityBMP);
                g.Clear(Color.Transparent);

                for (int index = 0; index < GNK.Width; index++)
                {
                    g.DrawLine(pen1, index, 100, index, (int)(100 + (float)Repartition[index] / (float)GNKRepartitionValeurMax * 100));

                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + "GNK prepare bitmap");
            }
        }

        private void GNKBrowser_Trackbar_Scroll(object sender, EventArgs e)
        {
            try
            {
                // A null frame is treated as unreadable: a message is shown and nothing on screen
                // changes. The timestamp labels below read GNK.m_timestamp right after this read.
                byte[] FrameBuffer = GNK.m_ReadFrame(GNKBrowser_Trackbar.Value);
                if (FrameBuffer == null)
                {
                    MessageBox.Show("File seems corrupted, impossible to read image");
                    return;

                }
                // Trackbar positions are zero-based, but the label counts frames from 1.
                GNKBrowserFrameNumber_Label.Text = (GNKBrowser_Trackbar.Value + 1).ToString();
                GNKBrowserDateTime_Label.Text = GNK.m_timestamp.Year + " " + GNK.m_timestamp.Month + " " +
                                                GNK.m_timestamp.Day + " Hour : " + GNK.m_timestamp.Hour + ":" +
                                                GNK.m_timestamp.Minute + ":" + GNK.m_timestamp.Second + ":" +
                                                GNK.m_timestamp.millisecond;
                byte[] ConvertedBuffer;
                // The depth is compared with the literal "Mono8 ", including the trailing space.
                // Any other depth is converted to 8 bits into a buffer half the payload size, for
                // example 2,000,000 bytes down to 1,000,000. Mono16 with ForceMono12 checked uses
                // the 12-bit conversion. A depth matching none of the three branches leaves the
                // buffer zero-filled.
                if (GNK.Pixel_Depth != "Mono8 ")
                {
                    ConvertedBuffer = new byte[GNK.PayloadSize / 2];
                    if ((GNK.Pixel_Depth == "Mono12") || ((GNK.Pixel_Depth == "Mono16") && ForceMono12_Checkbox.Checked))
                    {
                        BitmapFactory.m_Convert12bitsTo8bits(FrameBuffer, ref ConvertedBuffer);
                    }
                    if ((GNK.Pixel_Depth == "Mono16") && (!ForceMono12_Checkbox.Checked))
                    {
                        BitmapFactory.m_Convert16bitsTo8bits(FrameBuffer, ref ConvertedBuffer);
                    }
                    if ((GNK.Pixel_Depth == "Mono14"))
                    {
                        BitmapFactory.m_Convert14bitsTo8bits(FrameBuffer, ref ConvertedBuffer);
                    }
                    m_CreateBitmapFromBuffer(ConvertedBuffer, (int)GNK.Width, (int)GNK.Height, false);

                    // The overlay is drawn from the same 8-bit buffer that was displayed, so it
                    // lines up with the image.
                    if (GNKOverlay)
                    {
                        m_GNKShowOverlay(ConvertedBuffer);
                    }
                }
                else
                {
                    m_CreateBitmapFromBuffer(FrameBuffer, (int)GNK.Width, (int)GNK.Height, false);
                    if (GNKOverlay)
                    {
                        m_GNKShowOverlay(FrameBuffer);
                    }
                }
                // On the GDI path, any zoom other than 1 redraws m_bitmap scaled into m_bitmapZoom
                // with nearest-neighbour sampling, which keeps pixels sharp. At zoom 1, m_bitmap
                // is shown directly. On the DirectX path, the bitmap is handed over and repainted.
                if (!DirectX)
                {
                    if (Zoom != 1 || DirectX)
                    {
                        Graphics g = Graphics.FromImage(m_bitmapZoom);

                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

                        g.DrawImage(m_bitmap, 0, 0, PictureBox.Width, PictureBox.Height);
                        g.Dispose();
                        PictureBox.Image = m_bitmapZoom;

                    }
                    else
                    {
                        PictureBox.Image = m_bitmap;
                    }
                }
                else
                {
                    PictureBoxDx.Image = m_bitmap;
                    PictureBoxDx.Invalidate();
                }

                // Bits 2 to 7 of AcquisitionSource, each read with GetBits at that position and
                // length 1, tick one checkbox apiece: entropy, detection min, median, max, high,
                // and gravity.
                if (GetBits(GNK.AcquisitionSource, 2, 1) == 1)
                {
                    GNKEntropy.Checked = true;
                }
                else
                {
                    GNKEntropy.Checked = false;
                }
                if (GetBits(GNK.AcquisitionSource, 3, 1) == 1)
                {
                    GNK_DetectionMin.Checked = true;
                }
                else
                {
                    GNK_DetectionMin.Checked = false;
                }
                if (GetBits(GNK.AcquisitionSource, 4, 1) == 1)
                {
                    GNKDetectionMedian.Checked = true;
                }
                else
                {
                    GNKDetectionMedian.Checked = false;
                }
                if (GetBits(GNK.AcquisitionSource, 5, 1) == 1)
                {
                    GNKDetectionMax.Checked = true;
                }
                else
                {
                    GNKDetectionMax.Checked = false;
                }
                if (GetBits(GNK.AcquisitionSource, 6, 1) == 1)
                {
                    GNKDetectionHigh.Checked = true;
                }
                else
                {
                    GNKDetectionHigh.Checked = false;
                }
                if (GetBits(GNK.AcquisitionSource, 7, 1) == 1)
                {
                    GNKGravity.Checked = true;
                }
                else
                {
                    GNKGravity.Checked = false;
                }

                // The GPS labels are updated only when the file carries GPS data. Otherwise they
                // keep their last text and stay hidden.
                if (GNK.GPS == 1)
                {
                    //We are fetching GPS datas
                    LatValue_Label.Text = GNK.Latitude;
                    LongValue_Label.Text = GNK.Longitude;
                    AltitudeValue_Label.Text = GNK.Altitude;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " GNK browse");
            }
        }

        #endregion

        private void GNKSaveToTiff_Button_Click(object sender, EventArgs e)
        {
            try
            {
                // The progress bar runs from 0 to FrameCount. The open, export, resync and
                // timestamp buttons are disabled so no other file operation starts during the
                // conversion.
                GNKProgressBar.Visible = true;
                GNKProgressBar.Minimum = 0;
                GNKProgressBar.Maximum = (int)GNK.FrameCount;
                GNKSaveToTiff_Button.Enabled = false;
                Opengnk_Button.Enabled = false;

                DCD_Resync_Button.Enabled = false;
                GNKExtractTimeStamps_Button.Enabled = false;

                // The conversion runs on its own thread, and this handler returns right after
                // starting it. The buttons are not re-enabled in this handler.
                GNKConvertToTiff = new Thread(new ThreadStart(m_GNKConvertToTIFF));
                GNKConvertToTiff.Start();
                if (TraceOn)
                {
                    m_WriteTracefile("Tiff conversion started");
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " GNK to tiff");
            }
        }

    }
}
