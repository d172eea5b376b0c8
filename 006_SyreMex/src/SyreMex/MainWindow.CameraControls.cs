/*
 * Connects the main window's camera, exposure and display controls to the Cameras object, and
 * handles the events the camera class raises. Each handler passes its control's value to Cameras
 * for the camera at CameraSelectedIndex, then reads a_CameraParameters back into labels or
 * controls. Changes to trigger mode, pixel depth, binning or a loaded configuration stop the grab
 * first and restart it with ContinuousShot when Stream_Preview_Checkbox is ticked; ContinuousShot
 * allocates buffers at the current AOI. Device events are re-posted to the UI thread with
 * BeginInvoke before they touch controls. Errors go to ShowException, which writes the trace and
 * Cameras.m_WriteException and lets nothing escape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using SyreMex.Properties;
using System.Threading;
using ASCOM.DriverAccess;

using System.Linq;
using System.Drawing.Imaging;
using System.Media;



namespace SyreMex
{
    public partial class MainWindow : System.Windows.Forms.Form
    {

        /// <summary>
        /// The label and ColorDisplayGain both take the raw track bar value, unscaled.
        /// </summary>
        void ColorDisplayGain_trackBar_Scroll(object sender, EventArgs e)
        {
            ColorDisplayGain_label.Text = ColorDisplayGain_trackBar.Value.ToString();
            ColorDisplayGain = ColorDisplayGain_trackBar.Value;
        }


        /// <summary>
        /// Switches between the colour (debayered) and mono display paths. Colour greys the STF
        /// stretch, palette and focal calculation and enables colour gain and ADC; mono does the
        /// reverse. The STF group stays visible in both modes.
        /// </summary>
        void Debayer_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            Debayer = Debayer_checkBox.Checked;
            if (Debayer)
            {
                STF_groupBox.Visible = true;
                STF_groupBox.Enabled = false;
                DisplayColorGain_groupBox.Enabled = true;
                Palette_button.Enabled = false;
                CalculateFocal_button.Enabled = false;
                ADC_checkBox.Enabled = true;

            }
            else
            {
                // The LUT limits must be set first, because the track bar ranges and values below
                // are built from LUTMax, LUTLow and LUTHigh.
                m_InitLUTLimits();
                STF_groupBox.Visible = true; STF_groupBox.Enabled = true;
                // Ranges are set before values because a TrackBar throws
                // ArgumentOutOfRangeException for a Value outside Minimum..Maximum. Low stops one
                // below LUTMax and High starts at 1, so each can stay apart from the other; e.g.
                // LUTMax 255 gives Low 0..254 and High 1..255.
                STF_High_trackBar.Minimum = 1;
                STF_Low_trackBar.Minimum = 0;
                STF_Low_trackBar.Maximum = LUTMax - 1;
                STF_High_trackBar.Maximum = LUTMax;
                STF_High_trackBar.Value = LUTHigh;
                STF_Low_trackBar.Value = LUTLow;
                DisplayColorGain_groupBox.Enabled = false;
                Palette_button.Enabled = true;
                CalculateFocal_button.Enabled = true;
                ADC_checkBox.Enabled = false;
            }
        }



        void ADC_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // Only reachable in Debayer mode, where the box is enabled.
            ADCMode = ADC_checkBox.Checked;
        }


        /// <summary>
        /// Ticking starts a grab only when none is running. Unticking clears the preview status and
        /// re-enables the camera button and acquisition controls every time, but stops the grab
        /// only when no save is in progress.
        /// </summary>
        private void Stream_Preview_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (Stream_Preview_Checkbox.Checked == true)
                {
                    if (!IsGrabActive)
                    {
                        // ContinuousShot already marks the grab active and disables the grab
                        // controls; the call below repeats the disabling.
                        ContinuousShot();
                        b_GetCameras.Enabled = false;
                        m_Disable_Grab_Acquisition_Controls();
                        Focus_Checkbox.Enabled = true;
                        Focus_Threshold_Checkbox.Enabled = true;
                        EntropyFocusMode_Checkbox.Enabled = true;
                        // For a TIS colour sensor, focus assist and the optical-alignment menu
                        // stay off even though the other focus modes are enabled.
                        if (Camera_Supplier == "TIS" && Cameras.a_CameraParameters.IsColorSensor)
                        { Focus_Checkbox.Enabled = false; alignementOptiqueToolStripMenuItem.Enabled = false; }
                        StreamPreviewStatus = true;
                        // Without the reticle, both the overlay picture box and the DirectX
                        // overlay are hidden for the stream.
                        if (reticleToolStripMenuItem.Checked == false)
                        {
                            PictureBox1.Visible = false;
                            PictureBoxDx.DisplayOverlay = false;
                        }

                    }
                }
                else
                {
                    // While SavingInProgress is true the camera keeps grabbing, although
                    // StreamPreviewStatus is cleared and the controls are re-enabled.
                    if (IsGrabActive && SavingInProgress == false)
                    {
                        // The camera-side flag is cleared before Stop so the camera class sees the
                        // grab as ended.
                        Cameras.GrabInProgress = false;
                        Stop();
                    }
                    StreamPreviewStatus = false;
                    b_GetCameras.Enabled = true;
                    m_Enable_Grab_Acquisition_Controls();
                }
            }

            catch (Exception GrabException) { ShowException(GrabException, "Stream preview checkbox " + Cameras.GetLastErrorMessage()); }

        }

        /// <summary>
        /// IsGrabActive is cleared before the camera is asked to stop, so it is false even if
        /// Cameras.Stop throws. Errors are reported only when Cameras exists, so calling Stop with
        /// no camera object ends quietly.
        /// </summary>
        private void Stop()
        {
            try
            {
                if (TraceOn) m_WriteTracefile("grab stopping");
                IsGrabActive = false;
                Cameras.Stop();
                
                if (TraceOn) m_WriteTracefile("grab stopped");
                StreamPreviewStatus = false;
                // Blocks the calling thread for 200 ms after the stop.
                System.Threading.Thread.Sleep(200);
            }
            catch (Exception StopException) { if (Cameras != null) { ShowException(StopException, "Grab stop main class " + Cameras.GetLastErrorMessage()); } }

        }

        /// <summary>
        /// The Cameras reference is kept after Close; only the provider is closed, and failures are
        /// reported rather than thrown.
        /// </summary>
        private void CloseTheImageProvider()
        {

            if (Cameras != null)
            {
                try
                {
                    Cameras.Close();
                    if (TraceOn) m_WriteTracefile("Image provider closed");
                }
                catch (Exception CloseException) { ShowException(CloseException, "Closing image provider " + Cameras.GetLastErrorMessage()); }
            }
        }


        private void OneShot()
        {
            try
            {
                Cameras.OneShot();
                if (TraceOn) m_WriteTracefile("One shot mode started");
            }
            catch (Exception OneShotException) { ShowException(OneShotException, "One shot " + Cameras.GetLastErrorMessage()); }
        }

        /// <summary>
        /// Buffers are allocated here from the current AOI, so every change of AOI, binning or
        /// format must end with this call rather than a bare Cameras.ContinuousShot. AutocenterBuf
        /// holds one byte per pixel, e.g. a 640x480 AOI gives 307200 bytes; the two bitmaps are
        /// 32-bit at the same size.
        /// </summary>
        private void ContinuousShot()
        {
            try
            {
                // The saved-image counter restarts with each grab.
                ImageSaved = 0;

                IsGrabActive = true;
                m_Disable_Grab_Acquisition_Controls();
                AutocenterBuf = new byte[Cameras.a_CameraParameters.AOI_X * Cameras.a_CameraParameters.AOI_Y];

                colorBMP = new System.Drawing.Bitmap((int)Cameras.a_CameraParameters.AOI_X, (int)Cameras.a_CameraParameters.AOI_Y, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                BitmapRGB32 = new System.Drawing.Bitmap(colorBMP.Width, colorBMP.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                Cameras.ContinuousShot();
                if (TraceOn) m_WriteTracefile("Continuous shot started");
                StreamPreviewStatus = true;
            }


            catch (Exception eContinuousShot) { ShowException(eContinuousShot, "Continous shot " + Cameras.GetLastErrorMessage()); }

        }


        /// <summary>
        /// Used for F5 and after a device removal. It follows the same stop, close and reopen order
        /// as b_GetCameras_Click and also greys the trigger modes.
        /// </summary>
        private void UpdateDeviceList()
        {
            try
            {
                // As b_GetCameras_Click: the camera is closed before it is opened again.
                Stop();
                CloseTheImageProvider();
                m_Disable_Acquisition_Controls();
                TriggerModes_GroupBox.Enabled = false;
                m_OpenFirstCamera();
            }
            catch (Exception e1) { ShowException(e1, "Updating devices list " + Cameras.GetLastErrorMessage()); }
        }


        /// <summary>
        /// The trigger mode is changed with the grab stopped and the preview restarted afterwards.
        /// Ticked calls m_SetExternalTriggerMode(1, true); unticked calls
        /// m_DisableExternalTriggerMode.
        /// </summary>
        private void HWTrigger_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (Stream_Preview_Checkbox.Checked == true)
            {
                Stop();
            }
            if (HWTrigger_checkBox.Checked == true)
            {
                Cameras.m_SetExternalTriggerMode(1, true);
            }
            else
            {
                Cameras.m_DisableExternalTriggerMode();
            }
            if (Stream_Preview_Checkbox.Checked == true)
            {
                ContinuousShot();
            }
        }

        #region "camera controls"
        // The unit radios choose which box and track bar take the exposure; the others are
        // greyed, as m_InitExposureControls does for the unit of the current exposure. The three
        // radios share this handler.
        private void ExposureUnit_Radio_CheckedChanged(object sender, EventArgs e)
        {
            Microseconds_InputBox.Enabled = Microseconds_Radio.Checked;
            Microseconds_Trackbar.Enabled = Microseconds_Radio.Checked;
            Milliseconds_InputBox.Enabled = Millisecond_Radio.Checked;
            Milliseconds_Trackbar.Enabled = Millisecond_Radio.Checked;
            Seconds_Trackbar.Enabled = Seconds_Radio.Checked;
        }

        // The track bars set the exposure (in µs for the camera) as the input boxes do, and the
        // exposure controls are then re-read from the camera parameters.
        private void Microseconds_Trackbar_Scroll(object sender, EventArgs e)
        {
            try
            {
                // The track bar is already in microseconds and is passed unscaled.
                Cameras.m_SetExposure(CameraSelectedIndex, Microseconds_Trackbar.Value);
                m_InitExposureControls();
            }
            catch (Exception ex) { ShowException(ex, "Exposure track bar " + Cameras.GetLastErrorMessage()); }
        }

        private void Milliseconds_Trackbar_Scroll(object sender, EventArgs e)
        {
            try
            {
                // Milliseconds are converted to microseconds, e.g. 25 becomes 25000.
                Cameras.m_SetExposure(CameraSelectedIndex, Milliseconds_Trackbar.Value * 1000f);
                m_InitExposureControls();
            }
            catch (Exception ex) { ShowException(ex, "Exposure track bar " + Cameras.GetLastErrorMessage()); }
        }

        private void Seconds_Trackbar_Scroll(object sender, EventArgs e)
        {
            try
            {
                // Seconds are converted to microseconds, e.g. 3 becomes 3000000.
                Cameras.m_SetExposure(CameraSelectedIndex, Seconds_Trackbar.Value * 1000000f);
                m_InitExposureControls();
            }
            catch (Exception ex) { ShowException(ex, "Exposure track bar " + Cameras.GetLastErrorMessage()); }
        }

        /// <summary>
        /// The camera's auto exposure on or off; the parameters are then read back, so the
        /// manual exposure controls follow the camera's mode and the exposure it arrived at.
        /// </summary>
        private void AutoExposure_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (AutoExposure_Checkbox.Checked == true)
                    Cameras.m_SetEnableExposureAuto(CameraSelectedIndex);
                else
                    Cameras.m_SetDisableExposureAuto(CameraSelectedIndex);
                Cameras.m_GetCameraParameters(CameraSelectedIndex);
                // The read-back value decides, not the checkbox. If the camera did not take auto
                // mode, ExposureAuto stays false and the manual controls stay enabled even though
                // the box is ticked.
                if (Cameras.a_CameraParameters.ExposureAuto == true)
                {
                    m_DisableExposureControls();
                }
                else
                {
                    m_EnableExposureControls();
                    m_InitExposureControls();
                }
            }
            catch (Exception ex) { ShowException(ex, "Auto exposure " + Cameras.GetLastErrorMessage()); }
        }

        private void Gain_Trackbar_Scroll(object sender, EventArgs e)
        {
            try
            {
                Cameras.m_SetGain(CameraSelectedIndex, Gain_Trackbar.Value);
                // The box shows the gain held in the parameters after the call, not the track bar
                // value.
                Gain_TextBox.Text = Cameras.a_CameraParameters.Gain.ToString();
            }
            catch (Exception ex) { ShowException(ex, "Gain track bar " + Cameras.GetLastErrorMessage()); }
        }

        private void BlackTrackbar_Scroll(object sender, EventArgs e)
        {
            try
            {
                Cameras.m_SetBlack(CameraSelectedIndex, BlackTrackbar.Value);
                // As for gain, the label shows the black level held in the parameters after the
                // call.
                BlackLabel.Text = Cameras.a_CameraParameters.Black.ToString();
            }
            catch (Exception ex) { ShowException(ex, "Black track bar " + Cameras.GetLastErrorMessage()); }
        }

        private void GammaCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                Cameras.m_SetGammaOnOff(CameraSelectedIndex, GammaCheckBox.Checked);
            }
            catch (Exception ex) { ShowException(ex, "Gamma on off " + Cameras.GetLastErrorMessage()); }
        }

        /// <summary>
        /// The track bar holds the gamma in hundredths (m_InitAcquisitionControls sets its
        /// range), e.g. 150 for a gamma of 1.5.
        /// </summary>
        private void GammaTrackbar_Scroll(object sender, EventArgs e)
        {
            try
            {
                Cameras.m_SetGamma(CameraSelectedIndex, GammaTrackbar.Value / 100f);
                // The label shows the parameter value with two decimals, e.g. 1.5 shows as 1.50.
                GammaLabel.Text = String.Format("{0:0.00}", Cameras.a_CameraParameters.Gamma);
            }
            catch (Exception ex) { ShowException(ex, "Gamma track bar " + Cameras.GetLastErrorMessage()); }
        }

        /// <summary>
        /// Ticked, the camera reads out 12 bits (16 when it has no 12-bit format); unticked,
        /// 8 bits. The format is switched with the grab stopped, then preview is restarted.
        /// </summary>
        private void PixelDepth_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (Stream_Preview_Checkbox.Checked == true)
                {
                    Stop();
                }
                if (PixelDepth_checkBox.Checked == true)
                {
                    // A camera with either a Mono12 or a Color12 format gets 12; otherwise ticking
                    // asks for 16.
                    if (Cameras.a_CameraParameters.Supports_Mono12 || Cameras.a_CameraParameters.Supports_Color12)
                        Cameras.m_SetPixelDepth(CameraSelectedIndex, 12);
                    else
                        Cameras.m_SetPixelDepth(CameraSelectedIndex, 16);
                }
                else
                {
                    Cameras.m_SetPixelDepth(CameraSelectedIndex, 8);
                }
                if (Stream_Preview_Checkbox.Checked == true)
                {
                    ContinuousShot();
                }
                // Written after the restart, so the trace shows the format the parameters report
                // after the change.
                if (TraceOn) m_WriteTracefile("Pixel format : " + Cameras.a_CameraParameters.PixelFormat);
            }
            catch (Exception ex) { ShowException(ex, "Pixel depth " + Cameras.GetLastErrorMessage()); }
        }

        /// <summary>
        /// Ticked, 2x2 binning; unticked, none. Binning is set with the grab stopped; the frame
        /// then becomes the whole binned sensor (m_CancelAoIDirect resets the AoI, resizes the
        /// display and restarts preview) and the controls are read back.
        /// </summary>
        private void Binning_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The same factor goes to both axes, so binning is always square.
                long Bin = Binning_checkBox.Checked ? 2 : 1;
                if (Stream_Preview_Checkbox.Checked == true)
                {
                    Stop();
                }
                Cameras.m_Set_BinningX(CameraSelectedIndex, Bin);
                Cameras.m_Set_BinningY(CameraSelectedIndex, Bin);
                m_CancelAoIDirect();
                // The acquisition controls are rebuilt after the frame changes, so their ranges
                // follow the binned sensor.
                m_InitAcquisitionControls();
                if (TraceOn) m_WriteTracefile("Binning : " + Binning_Label.Text);
            }
            catch (Exception ex) { ShowException(ex, "Binning " + Cameras.GetLastErrorMessage()); }
        }

        private void WB_R_trackBar_Scroll(object sender, EventArgs e)
        {
            // The value is stored in the parameters first, because each call sends both R and B
            // from there. The other channel therefore keeps its last value, and the green argument
            // is always 0.
            Cameras.a_CameraParameters.WB_R = WB_R_trackBar.Value;
            Cameras.m_SetColorWB(Cameras.a_CameraParameters.WB_R, 0, Cameras.a_CameraParameters.WB_B);
            WB_R_label.Text = "WB R " + WB_R_trackBar.Value.ToString();
        }

        private void WB_B_trackBar_Scroll(object sender, EventArgs e)
        {
            // Same as red: B is stored, then both channels are sent together.
            Cameras.a_CameraParameters.WB_B = WB_B_trackBar.Value;
            Cameras.m_SetColorWB(Cameras.a_CameraParameters.WB_R, 0, Cameras.a_CameraParameters.WB_B);
            WB_B_label.Text = "WB B " + WB_B_trackBar.Value.ToString();
        }

        private void ShowBlackref_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox state goes straight to the camera class; no read-back follows.
            Cameras.m_SetBlackReference(CameraSelectedIndex, ShowBlackref_checkBox.Checked);
        }

        /// <summary>
        /// The camera class asks for the file (.bas) and reads the parameters back; the grab is
        /// stopped meanwhile, as the sizes and format may change, and the controls follow.
        /// </summary>
        private void openCameraConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (Stream_Preview_Checkbox.Checked == true)
                {
                    Stop();
                }
                Cameras.m_LoadCameraParameters(CameraSelectedIndex);
                m_InitAcquisitionControls();
                m_enable_Acquisition_Controls();
                // The picture box is resized before any restart, because the loaded configuration
                // may have changed the frame size.
                m_ResizePictureBox();
                if (Stream_Preview_Checkbox.Checked == true)
                {
                    ContinuousShot();
                }
                if (TraceOn) m_WriteTracefile("Camera configuration loaded");
            }
            catch (Exception ex) { ShowException(ex, "Open camera configuration " + Cameras.GetLastErrorMessage()); }
        }

        private void saveCameraConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Without a file name the camera class asks for one.
            Cameras.m_SaveCameraParameters(CameraSelectedIndex, null);
        }
        #endregion

        #region "display controls"
        //affichage du ciel en monochrome noir et blanc ou couleur
        private void Palette_button_Click(object sender, EventArgs e)
        {
            // Each click advances Palette by one and wraps 3 back to 0; a value outside 0–3
            // matches no case and stays as it is. The button image is loaded from a gif in the
            // working directory only when the file exists, so a missing file leaves the previous
            // image.
            switch (Palette)
            {
                case 0:
                    if (System.IO.File.Exists("Ramp.gif"))
                    {
                        Palette_button.Image = System.Drawing.Image.FromFile("Ramp.gif");
                    }
                    Palette++;
                    break;
                case 1:
                    if (System.IO.File.Exists("WB.gif"))
                    {
                        Palette_button.Image = System.Drawing.Image.FromFile("WB.gif");
                    }
                    Palette++;
                    break;
                case 2:
                    if (System.IO.File.Exists("Log.gif"))
                    {
                        Palette_button.Image = System.Drawing.Image.FromFile("Log.gif");
                    }
                    Palette++;
                    break;
                case 3:
                    if (System.IO.File.Exists("BW.gif"))
                    {
                        Palette_button.Image = System.Drawing.Image.FromFile("BW.gif");
                    }
                    Palette = 0;
                    break;
            }

            // The display bitmap is rebuilt at the current image size and colour flag with the new
            // palette index. m_ApplyLUT then rewrites its entries with the current stretch limits.
            if (image != null)
                BitmapFactory.CreateBitmap(ref m_bitmap, image.Width, image.Height, image.Color, Palette);
            m_ApplyLUT();
        }

        private void HistogramLogMode_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // Only the flag is set; nothing is redrawn here.
            HistogramLogMode = HistogramLogMode_checkBox.Checked;
        }

        private void STF_Low_trackBar_Scroll(object sender, EventArgs e)
        {
            // Each scroll re-stretches the palette at once, with no need for a new frame.
            LUTLow = STF_Low_trackBar.Value;
            m_ApplyLUT();
        }

        private void STF_High_trackBar_Scroll(object sender, EventArgs e)
        {
            LUTHigh = STF_High_trackBar.Value;
            m_ApplyLUT();
        }

        /// <summary>
        /// The display stretch (STF) on the 8-bit display bitmap: levels LUTLow to LUTHigh take
        /// the whole palette, those below its first colour and those above its last. E.g. with
        /// 0 and 4, level 2 shows as level 127 would without stretch.
        /// </summary>
        private void m_ApplyLUT()
        {
            if (m_bitmap == null)
                return;
            if (m_bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                System.Drawing.Imaging.ColorPalette Stretched = m_bitmap.Palette;
                // Each level i maps to (i - LUTLow) * 255 / (LUTHigh - LUTLow), in integer
                // arithmetic and clamped to 0..255. With Low 50 and High 150, i = 100 gives 50 *
                // 255 / 100 = 127. When High is not above Low, the divisor is forced to 1 and the
                // map becomes a hard step: with Low 100, levels up to 100 give 0 and level 101 and
                // above give 255.
                for (int i = 0; i < 256; i++)
                    Stretched.Entries[i] = BitmapFactory.m_PaletteEntry(Palette, Math.Min(255, Math.Max(0, (i - LUTLow) * 255 / Math.Max(1, LUTHigh - LUTLow))));
                m_bitmap.Palette = Stretched;
            }
            // Shown at once: the display may still hold the bitmap the palette button replaced.
            m_Display();
        }
        #endregion


        /// <summary>
        /// Everything is inside a try with an empty catch, so a failing trace write or a missing
        /// Cameras object never escapes from an error path. The caller's message already contains
        /// the camera's last error, which may belong to an earlier failure.
        /// </summary>
        private void ShowException(Exception e, string additionalErrorMessage)
        {
            try
            {
                string detailedErrorMessage = "\n\nLast error message (may not belong to the exception):\n" + additionalErrorMessage;
                if (TraceOn) m_WriteTracefile("Exception caught: " + e.Message + "  " + detailedErrorMessage);
                Cameras.m_WriteException(e.Message + "  " + detailedErrorMessage);

            }
            catch
            {
            }
        }


        private void b_GetCameras_Click(object sender, EventArgs e)
        {
            try
            {
                // The running grab is stopped and the provider closed before the first camera is
                // opened again.
                Stop();
                CloseTheImageProvider();
                m_Disable_Acquisition_Controls();
                m_OpenFirstCamera();
                if (TraceOn) m_WriteTracefile("b_GetCameras_Click");
            }
            catch (Exception GetCamError)
            {

                // a failure occured. At least one previous instance of SyreMex may still be in use
                if (Cameras != null)
                {
                    // The error is reported only when a Cameras object exists; otherwise the
                    // failure passes silently.
                    ShowException(GetCamError, Cameras.GetLastErrorMessage() + " Get Camera");

                }


            }




        }

        private void deviceListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                // Handled stops the list view from processing F5 itself.
                e.Handled = true;
                UpdateDeviceList();
            }
        }




        /// <summary>
        /// Allocates working buffers from the current sizes, so it must run again after they
        /// change. OverlayBuffer is 4 bytes per sensor pixel, e.g. 1920x1200 gives 9216000 bytes.
        /// The gravity and focus bitmaps use the frame size, and the 32bpp PArgb output uses the
        /// picture box size.
        /// </summary>
        private void m_Init_Bitmaps()
        {
            try
            {
                System.GC.Collect(); // avoid memory clash
                // Compute the number of bytes per image (width * height) * (bytes per pixel)
                OverlayBuffer = new byte[Cameras.a_CameraParameters.SensorHeight * Cameras.a_CameraParameters.SensorWidth * 4];
                GravityBMP = new System.Drawing.Bitmap((int)Cameras.a_CameraParameters.Width, (int)Cameras.a_CameraParameters.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                FocusBMP = new System.Drawing.Bitmap((int)Cameras.a_CameraParameters.Width, (int)Cameras.a_CameraParameters.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                FocusBMP1 = new System.Drawing.Bitmap((int)Cameras.a_CameraParameters.Width, (int)Cameras.a_CameraParameters.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                BitmapFormat32bppPArgb = new System.Drawing.Bitmap(PictureBox.Width, PictureBox.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb); // output color image 


                // The fireball mode works at half resolution. Two half-size mono bitmaps and a
                // one-byte-per-pixel map are created, and the fireball window's picture box is
                // given the same size. E.g. a 1280x960 frame gives 640x480 and a 307200-byte map.
                if (SpecialFunction1 == "FireBall")
                {
                    BitmapFactory.CreateBitmap(ref FireballBMP, (int)(Cameras.a_CameraParameters.Width / 2), (int)(Cameras.a_CameraParameters.Height / 2), false, 0);
                    BitmapFactory.CreateBitmap(ref FireballBMPFS, (int)(Cameras.a_CameraParameters.Width / 2), (int)(Cameras.a_CameraParameters.Height / 2), false, 0);

                    FireBallMap = new byte[(int)(Cameras.a_CameraParameters.Width / 2) * (int)(Cameras.a_CameraParameters.Height / 2)];
                    if (FireballWindow != null)
                    {
                        FireballWindow.pictureBox.Width = (int)(Cameras.a_CameraParameters.Width / 2);
                        FireballWindow.pictureBox.Height = (int)(Cameras.a_CameraParameters.Height / 2);

                    }

                }
                if (TraceOn) m_WriteTracefile("Bitmaps initiated");
            }
            catch (Exception ere)
            {
                ShowException(ere, "init bitmap " + Cameras.GetLastErrorMessage());
            }
        }

        private void OnNewDeviceConnected()
        {


            // Only a new device with no camera connected triggers an open, so an arrival while a
            // camera is open changes nothing.
            if (!CameraConnected)
            {

                m_OpenFirstCamera();
            }



        }


        private void OnGrabTimeOutEventCallback()
        {
            // Only traced; the grab state is left as it is.
            if (TraceOn) m_WriteTracefile("Grab time out event from camera class");



        }

        private void OnGrabErrorEventCallback()
        {
            // Only traced, as for the time-out.
            if (TraceOn) m_WriteTracefile("OnGrabErrorEventCallback");

        }


        private void OnDeviceRemovedEventCallback()
        {
            // The destruction of an instance of the Camera class on the main thread can mess with events. This is a consequence of the architecture!
            if (this.InvokeRequired)
            {
                // When raised off the UI thread, the handler re-posts itself to the UI thread and
                // returns, so the code below always runs on the UI thread.
                this.BeginInvoke(new Camera.DeviceRemovedEventHandler(OnDeviceRemovedEventCallback));
                return;
            }

            if (TraceOn) m_WriteTracefile("OnDeviceRemovedEventCallback");
            // The UI reset applies only to these suppliers. For any supplier, the 300 ms pause and
            // the device-list refresh below still run.
            if (Camera_Supplier == "Basler" || Camera_Supplier == "IDS" || Camera_Supplier == "AVT" || Camera_Supplier == "TIS")
            {
                // Clearing SavingInProgress before unticking preview lets that checkbox's handler
                // stop the grab instead of skipping it; Stop is then called again explicitly.
                SavingInProgress = false;
                m_Disable_Acquisition_Controls();
                groupBox12.Enabled = false;
                Stream_Preview_Checkbox.Checked = false;
                Stop();
                CloseTheImageProvider();
                b_GetCameras.Enabled = true;
                CancelAoI_Button.Enabled = false;
                FreerunStart_Button.Enabled = false;
                Sequence_Start_Button.Enabled = false;
                CameraConnected = false;
                Camera_Model = ""; // For Gravity analysis


                // CameraConnected has just been set false, so only DirectX decides. The DirectX
                // box shows the DX resource image at 640x480 in place of the stream.
                if (DirectX && !CameraConnected)
                {
                    Display_Panel.Visible = true;
                    PictureBoxDx.Visible = true;
                    PictureBoxDx.Height = 480;
                    PictureBoxDx.Width = 640;
                    PictureBoxDx.Image = SyreMex.Properties.Resources.DX;
                    PictureBoxDx.Invalidate();
                }


            }
            System.Threading.Thread.Sleep(300);


            UpdateDeviceList();

        }

        private void OnDeviceOpenedEventCallback()
        {
            // This trace runs before the thread check, so it appears twice when the event comes
            // from another thread.
            if (TraceOn) m_WriteTracefile("On device opened event callback");
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Camera.DeviceOpenedEventHandler(OnDeviceOpenedEventCallback));
                return;
            }

            if (TraceOn) m_WriteTracefile("On device opened event callback :  Invoke over");
            // The parameters are read on the UI thread before the picture box is sized from them.
            // The preview checkbox is enabled only after that.
            Cameras.m_GetCameraParameters(CameraSelectedIndex);
            if (TraceOn) m_WriteTracefile("On device opened event callback : Get Camera parameters finished");
            
            m_ResizePictureBox();
            if (DirectX)
            {
                m_SetPictureBoxVisibilityAndSize();
            }

            Stream_Preview_Checkbox.Enabled = true;

            if (TraceOn) m_WriteTracefile("On device opened event callback :  Finished");



        }



        private void OnDeviceClosedEventCallback()
        {
            // As for removal, the handler re-posts itself to the UI thread first.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Camera.DeviceClosedEventHandler(OnDeviceClosedEventCallback));
                return;
            }
            m_Disable_Acquisition_Controls();
            CameraConnected = false;
            CancelAoI_Button.Enabled = false;
            FreerunStart_Button.Enabled = false;
            Sequence_Start_Button.Enabled = false;
            // Unlike removal, the preview checkbox is disabled here and the camera button is left
            // as it is.
            Stream_Preview_Checkbox.Enabled = false;
            groupBox12.Enabled = false;
            Camera_Model = ""; // For Gravity analysis
            if (TraceOn) m_WriteTracefile("OnDeviceClosedEventCallback");


        }

        private void OnGrabbingStartedEventCallback()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Camera.GrabbingStartedEventHandler(OnGrabbingStartedEventCallback));
                return;
            }
            if (TraceOn) m_WriteTracefile("OnGrabbingStartedEventCallback");
            // Disables the grab acquisition controls once the camera reports that grabbing
            // started, including grabs started outside ContinuousShot.
            m_Disable_Grab_Acquisition_Controls();

        }



    }
}
