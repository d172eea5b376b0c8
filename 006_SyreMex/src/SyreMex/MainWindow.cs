/*
 * Draws the camera histogram and drives the two worker loops that refresh the histogram and the
 * photometry display, as part of the main window. m_HistogramThread wakes on HistogramEvent, or
 * after a 2 s timeout, and reads the shared image under a lock. It then builds either a grey or a
 * three-channel histogram and passes it to a drawing method that renders into HistoBMP.
 * m_PhotometryThread wakes on AutoEvent and hands PhotometryBMP, scaled when zoomed, to
 * PictureBox1 on the UI thread, skipping frames at high frame rates. The remaining methods convert
 * between buffer offsets and pixel coordinates and switch the acquisition and exposure controls on
 * or off from the connected camera's capabilities and supplier.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Windows.Forms;
using ASCOM;
using ASCOM.DeviceInterface;
using ASCOM.DriverAccess;
using ImageProcessor;
using System.Linq;
using PylonC.NET;
using ASCOM.Utilities;



namespace SyreMex
{
    public partial class MainWindow : Form
    {

        /// <summary>
        /// Renders a 3×256 histogram into HistoBMP, one vertical line per bin at x = bin index,
        /// from the bar top down to the bottom edge. The drawing and both picture-box assignments
        /// are passed together as one delegate to UIThread. For colour sensors, rows 0, 1 and 2 are
        /// drawn with Histopen1, Histopen2 and Histopen3. For mono sensors only row 0 is drawn,
        /// with Histopen3. The result is then overlaid with the MinHisto, MaxHisto and Histomediane
        /// markers.
        /// </summary>
        private void m_CreateHistogramBitmapColor(int[,] Histogram)
        {
            try
            {
                this.UIThread(delegate
                {
                    Graphics g = Graphics.FromImage(HistoBMP);
                    Rectangle r1 = new Rectangle(0, 0, HistogramWidth + 2, HistogramHeight);
                    SolidBrush grayBrush = new SolidBrush(Color.LightGray);
                    g.Clear(Color.LightGray);
                    // Log mode places the bar top at H − (ln(c+1)/ln(max+1))² × H, with c the bin
                    // count, max HistoValeurMax and H HistogramHeight. The +1 keeps empty bins at
                    // ln 1 = 0 rather than ln 0. Example: H=100, max=255, c=15 gives ln16/ln256 =
                    // 0.5, squared 0.25, so the top is at y = 75 and the bar is 25 px tall.
                    if (HistogramLogMode == true)
                    {

                        for (int i = 0; i < 256; i++)
                        {
                            // Colour sensors get three overlapping bars per bin. Mono sensors fall
                            // to the else branch and draw only channel 0.
                            if (Cameras.a_CameraParameters.IsColorSensor == true)
                            {
                                // Every bar runs from its top down to y = H, so a line drawn later
                                // covers an earlier one up to its own height. Drawing the largest
                                // channel first, then the middle one, then the smallest keeps all
                                // three heights visible. This block handles bins where channel 0
                                // is strictly the largest.
                                if (Histogram[0, i] > Histogram[1, i] && Histogram[0, i] > Histogram[2, i])
                                {
                                    g.DrawLine(Histopen1, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[0, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                    if (Histogram[1, i] > Histogram[2, i])
                                    {
                                        g.DrawLine(Histopen2, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[1, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                        g.DrawLine(Histopen3, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[2, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                    }
                                    else
                                    {
                                        g.DrawLine(Histopen3, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[2, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                        g.DrawLine(Histopen2, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[1, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                    }
                                }

                                // Same ordering for bins where channel 1 is strictly the largest;
                                // the inner test picks which of channels 0 and 2 goes second.
                                if (Histogram[1, i] > Histogram[0, i] && Histogram[1, i] > Histogram[2, i])
                                {
                                    g.DrawLine(Histopen2, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[1, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                    if (Histogram[0, i] > Histogram[2, i])
                                    {
                                        g.DrawLine(Histopen1, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[0, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                        g.DrawLine(Histopen3, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[2, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                    }
                                    else
                                    {
                                        g.DrawLine(Histopen3, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[2, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                        g.DrawLine(Histopen1, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[0, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                    }
                                }

                                // Same ordering for bins where channel 2 is strictly the largest;
                                // channel 0 or 1 follows depending on which count is higher.
                                if (Histogram[2, i] > Histogram[0, i] && Histogram[2, i] > Histogram[1, i])
                                {
                                    g.DrawLine(Histopen3, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[2, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                    if (Histogram[0, i] > Histogram[1, i])
                                    {
                                        g.DrawLine(Histopen1, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[0, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                        g.DrawLine(Histopen2, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[1, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                    }
                                    else
                                    {
                                        g.DrawLine(Histopen2, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[1, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                        g.DrawLine(Histopen1, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[0, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                                    }
                                }
                            }
                            else
                                g.DrawLine(Histopen3, i, (float)(HistogramHeight - Math.Pow(Math.Log(Histogram[0, i] + 1) / Math.Log(HistoValeurMax + 1), 2) * HistogramHeight), i, HistogramHeight);
                        }
                    }
                    else
                    {
                        // Linear mode places the bar top at H − c/max × H. The cast to float
                        // before dividing keeps the fraction, since integer division would give 0
                        // for every c < max. Example: H=100, max=256, c=64 gives 100 − 0.25×100 =
                        // 75.
                        for (int i = 0; i < 256; i++)
                        {
                            if (Cameras.a_CameraParameters.IsColorSensor == true)
                            {
                                if (Histogram[0, i] > Histogram[1, i] && Histogram[0, i] > Histogram[2, i])
                                {
                                    g.DrawLine(Histopen1, i, HistogramHeight - (float)Histogram[0, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                    if (Histogram[1, i] > Histogram[2, i])
                                    {
                                        g.DrawLine(Histopen2, i, HistogramHeight - (float)Histogram[1, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                        g.DrawLine(Histopen3, i, HistogramHeight - (float)Histogram[2, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                    }
                                    else
                                    {
                                        g.DrawLine(Histopen3, i, HistogramHeight - (float)Histogram[2, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                        g.DrawLine(Histopen2, i, HistogramHeight - (float)Histogram[1, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                    }
                                }

                                if (Histogram[1, i] > Histogram[0, i] && Histogram[1, i] > Histogram[2, i])
                                {
                                    g.DrawLine(Histopen2, i, HistogramHeight - (float)Histogram[1, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                    if (Histogram[0, i] > Histogram[2, i])
                                    {
                                        g.DrawLine(Histopen1, i, HistogramHeight - (float)Histogram[0, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                        g.DrawLine(Histopen3, i, HistogramHeight - (float)Histogram[2, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                    }
                                    else
                                    {
                                        g.DrawLine(Histopen3, i, HistogramHeight - (float)Histogram[2, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                        g.DrawLine(Histopen1, i, HistogramHeight - (float)Histogram[0, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                    }
                                }

                                if (Histogram[2, i] > Histogram[0, i] && Histogram[2, i] > Histogram[1, i])
                                {
                                    g.DrawLine(Histopen3, i, HistogramHeight - (float)Histogram[2, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                    if (Histogram[0, i] > Histogram[1, i])
                                    {
                                        g.DrawLine(Histopen1, i, HistogramHeight - (float)Histogram[0, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                        g.DrawLine(Histopen2, i, HistogramHeight - (float)Histogram[1, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                    }
                                    else
                                    {
                                        g.DrawLine(Histopen2, i, HistogramHeight - (float)Histogram[1, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                        g.DrawLine(Histopen1, i, HistogramHeight - (float)Histogram[0, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                                    }
                                }
                            }
                            else
                                g.DrawLine(Histopen3, i, HistogramHeight - (float)Histogram[0, i] / HistoValeurMax * HistogramHeight, i, HistogramHeight);
                        }
                    }
                    // draws the histogram's lines specifying the dynamic
                    g.DrawLine(pen2, MinHisto, 0, MinHisto, HistogramHeight);
                    // The markers are drawn after all bars so they stay on top of them.
                    g.DrawLine(pen2, MaxHisto, 0, MaxHisto, HistogramHeight);
                    // The median marker uses pen3, while the min and max markers use pen2.
                    g.DrawLine(pen3, Histomediane, 0, Histomediane, HistogramHeight);
                    // Both picture boxes are given the same HistoBMP instance, so each later
                    // redraw of HistoBMP shows in both.
                    Histogram_PictureBox.Image = HistoBMP;
                    Histogram2_PictureBox.Image = HistoBMP;
                });

            }
            catch (Exception Ex)
            {
                // Any failure while drawing is reported through ShowException, with the camera
                // layer's last error message appended.
                ShowException(Ex, "Create Histogram Bitmap " + Cameras.GetLastErrorMessage());
            }
        }

        //***********************************************************//
        //       reset the histograms' display                       //
        //***********************************************************//

        private void m_reset_histogram()
        {
            try
            {
                // Clears only Histogram_PictureBox's surface; Histogram2_PictureBox and HistoBMP
                // are not touched here.
                Rectangle r1 = new Rectangle(0, 0, HistogramWidth + 2, HistogramHeight);
                SolidBrush grayBrush = new SolidBrush(Color.LightGray);
                // The fill goes onto the control's surface through CreateGraphics, not into its
                // Image, so it lasts until the control next repaints.
                Histogram_PictureBox.CreateGraphics().FillRectangle(grayBrush, r1);
                // Emptying the min/max labels matches the cleared display.
                MinHisto_Label.Text = "";
                MaxHisto_Label.Text = "";
            }
            catch (Exception Ex)
            {
                ShowException(Ex, "Reset histogram " + Cameras.GetLastErrorMessage());
            }
        }

        //***************************************************************************//
        //                      The histogram's thread                               //
        //        Loops on updating the histogram when the camera sends new buffer   //
        //***************************************************************************//

        private void m_HistogramThread()
        {
            // Runs until HistogramInProgress is cleared. Because the wait below has a timeout, the
            // flag is rechecked at least every 2 s even when no frames arrive.
            while (HistogramInProgress)
            // loop indefinitely until Histogram thread is stopped
            {
                // A timeout is not treated as a stop. After 2 s without a signal the body still
                // runs and redraws from whatever image holds, as long as the conditions below are
                // met.
                HistogramEvent.WaitOne(2000); // wait for a buffer captured event signaled by the camera's driver
                try
                {
                    // While the FireBall map is full screen, its detections turn the frame's
                    // 8-bit buffer into the half-size map for saving.
                    if (image != null && IsGrabActive && !FullScreenInProgress)
                    {
                        // Locking image keeps this conversion and read from interleaving with any
                        // other code that locks the same image object.
                        lock (image)
                        {
                            // Net effect of this branch and its else: when Debayer is true, the
                            // buffer goes straight to the three-channel drawing. In every other
                            // case, m_Create8BitBufferAnyCase first brings the buffer to 8 bits
                            // and the single-channel m_CreateHistogramBitmap draws it.
                            if (Debayer == false && (Cameras.a_CameraParameters.PixelFormat == "Mono8" || Cameras.a_CameraParameters.PixelFormat == "BayerBG8" || Cameras.a_CameraParameters.PixelFormat == "BayerGR8" || Cameras.a_CameraParameters.PixelFormat == "BayerGB8" || Cameras.a_CameraParameters.PixelFormat == "BayerRG8"))
                            {
                                // image is passed by ref, so the call can replace the reference
                                // before image.Buffer is read on the next line.
                                m_Create8BitBufferAnyCase(ref image);
                                m_CreateHistogramBitmap(m_FillHistogram(image.Buffer));
                            }
                            else
                            {
                                if (Debayer == true)
                                {
                                    // The debayered buffer is handed as is to m_FillHistogram,
                                    // whose result is indexed here as [channel, bin] by the colour
                                    // renderer.
                                    m_CreateHistogramBitmapColor(m_FillHistogram(image.Buffer));
                                }
                                else
                                {
                                    m_Create8BitBufferAnyCase(ref image);
                                    m_CreateHistogramBitmap(m_FillHistogram(image.Buffer));
                                }
                            }
                        }
                    }
                }
                catch (Exception Ex)
                {
                    // Exceptions are reported and the loop continues, so one bad frame does not
                    // end the thread.
                    ShowException(Ex, Cameras.GetLastErrorMessage() + " Histogram thread loop");
                }
            }
        }


        //***********************************************************//
        //         Returns the buffer  offset from coordinate        //
        //***********************************************************//


        private long m_GetBufferOffsetFromCoordinates(int X, int Y)
        {

            // Row-major offset with AOI_X as the row length. Example: AOI_X=640, X=10, Y=2 gives
            // 640×2 + 10 = 1290.
            return (Cameras.a_CameraParameters.AOI_X * Y + X);
        }


        //***********************************************************//
        //         Returns the x,yh coordinates from buffer          //
        //                   offset                                  //
        //***********************************************************//


        private void m_GetCoordinatesFromBufferOffset(int Offset, ref int X, ref int Y)
        {
            // Inverse of m_GetBufferOffsetFromCoordinates: the remainder is the column and the
            // quotient is the row. Example: offset 1290 with AOI_X=640 gives X=10, Y=2.
            X = (int)(Offset % Cameras.a_CameraParameters.AOI_X);
            Y = (int)(Offset / Cameras.a_CameraParameters.AOI_X);
        }


        //***************************************************************//
        //          Extracts a rectangular area of the image source      //
        //***************************************************************//

        private byte[] m_ExtractBufferArea(byte[] Source, int X, int Y, int Width, int Height)
        {


            // Delegates to Calculations, passing the camera's Width and Height and AOI_X as the
            // row length of Source.
            return Calculations.m_ExtractBufferArea(Source, X, Y, Width, Height, (int)Cameras.a_CameraParameters.Width,
                (int)Cameras.a_CameraParameters.Height, (int)Cameras.a_CameraParameters.AOI_X);

        }


        //***********************************************************//
        //           The photometry' thread.                         //
        //***********************************************************//

        private void m_PhotometryThread()
        {
            // Jump is the number of wake-ups skipped after each displayed frame; Slow counts down
            // the skips still pending. Both start at 0, so the first wake-up always displays.
            int Jump = 0;
            int Slow = 0;

            // g is tied to PhotometryBMP for the life of the loop and is used below as the lock
            // object; it is disposed after the loop ends.
            Graphics g = Graphics.FromImage(PhotometryBMP);

            g.CompositingQuality = CompositingQuality.HighSpeed;
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.SmoothingMode = SmoothingMode.None;

            // fps is read once at thread start. At or below 30, Jump stays 0 and every wake-up
            // displays. Above 30, Jump = fps/20 truncated. Example: fps=60 gives Jump 3, so one
            // wake-up in four displays; fps=45 gives 2.25, truncated to 2.
            if (fps > 30)
                Jump = (int)(fps / 20.0);


            // loop indefinitely until Photometry thread is stopped
            while (PhotometryInProgress)
            {

                // Waits up to 1 s for AutoEvent; a timeout falls through to the same display step,
                // so the picture is refreshed at least about once a second while running.
                AutoEvent.WaitOne(1000);
                try
                {
                    // Display only when no skips are pending; otherwise just count one skip down.
                    if (Slow == 0)
                    {
                        // Holding the lock on g serialises this hand-off with any other code that
                        // locks the same Graphics object.
                        lock (g)
                        {
                            if (Zoom != 1)
                            {
                                // When zoomed, PhotometryBMP is scaled into GravityBMPZoom at the
                                // PictureBox size with nearest-neighbour sampling, which keeps
                                // pixels sharp and the scaling cheap. The drawing runs on the UI
                                // thread, which also paints GravityBMPZoom.
                                MethodInvoker drawZoom = delegate
                                {
                                    Graphics gz = Graphics.FromImage(GravityBMPZoom);

                                    gz.CompositingQuality = CompositingQuality.HighSpeed;
                                    gz.InterpolationMode = InterpolationMode.NearestNeighbor;
                                    gz.SmoothingMode = SmoothingMode.None;
                                    gz.Clear(Color.Transparent);
                                    gz.DrawImage(PhotometryBMP, 0, 0, PictureBox.Width, PictureBox.Height);
                                    gz.Dispose();
                                    PictureBox1.Image = GravityBMPZoom;
                                };

                                if (Display_Panel.InvokeRequired)
                                {
                                    // BeginInvoke queues the drawing and assignment and returns
                                    // at once, so the worker never waits on the UI thread.
                                    Display_Panel.BeginInvoke(drawZoom);
                                }
                                else
                                    drawZoom();
                            }
                            else
                            {
                                // At zoom 1 no scaling is done and PhotometryBMP itself is
                                // assigned, again through BeginInvoke when called off the UI
                                // thread.
                                if (Display_Panel.InvokeRequired)
                                {
                                    Display_Panel.BeginInvoke((MethodInvoker)delegate
                                    {
                                        PictureBox1.Image = PhotometryBMP;
                                    });
                                }
                                else
                                    PictureBox1.Image = PhotometryBMP;
                            }
                        }
                        // Arms the skip counter. With Jump 0, Slow stays 0 and every wake-up
                        // displays.
                        Slow = Slow + Jump;
                    }
                    else
                    {
                        // Consumes one pending skip; the next display happens once Slow is back at
                        // 0.
                        Slow--;

                        if (TraceOn)
                            m_WriteTracefile("Particle thread : display jump, jump value =" + Jump.ToString());
                    }

                }
                catch (Exception Ex)
                {
                    ShowException(Ex, "Photometry thread " + Cameras.GetLastErrorMessage());
                }
            }

            // Reached only once PhotometryInProgress is false and the loop exits.
            g.Dispose();
        }
        /// <summary>
        /// Disables the acquisition, exposure, gain, black, gamma, LUT and tool controls, and
        /// m_enable_Acquisition_Controls re-enables them from camera capabilities. The supplier
        /// blocks touch only the controls that exist for that supplier.
        /// </summary>
        private void m_Disable_Acquisition_Controls()
        {
            darkframe_button.Enabled = false;
            Microseconds_InputBox.Enabled = false;
            Microseconds_Radio.Enabled = false;
            Microseconds_Trackbar.Enabled = false;
            Millisecond_Radio.Enabled = false;
            Milliseconds_InputBox.Enabled = false;
            Milliseconds_Trackbar.Enabled = false;
            AutoExposure_Checkbox.Enabled = false;
            Seconds_Radio.Enabled = false;
            Seconds_Trackbar.Enabled = false;
            Stream_Preview_Checkbox.Enabled = false;
            HWTrigger_checkBox.Enabled = false;
            Gain_TextBox.Enabled = false;
            Gain_Trackbar.Enabled = false;
            BlackLabel.Enabled = false;
            BlackTrackbar.Enabled = false;
            GammaCheckBox.Enabled = false;
            GammaLabel.Enabled = false;
            GammaMaxLabel.Enabled = false;
            GammaMinLabel.Enabled = false;
            GammaTrackbar.Enabled = false;

            PixelDepth_checkBox.Enabled = false;
            Binning_checkBox.Enabled = false;
            LogModeGain_Checkbox.Enabled = false;
            AdditionnalBoolFeature1_Checkbox.Enabled = false;
            Stacking_Checkbox.Enabled = false;
            Imagestackingtext_Label.Enabled = false;
            LineAnalysis_checkBox.Enabled = false;
            CopyToSequence_Button.Enabled = false;
            HistogramLogMode_checkBox.Enabled = false;

            MosaicHelper_checkBox.Enabled = false;
            Autocenter_checkBox.Enabled = false;

            PresetAoI_comboBox.Enabled = false;

            // The black-reference box stays visible only for cameras that report one, and is
            // disabled either way.
            if (Cameras.a_CameraParameters.IDSHasBlackReference == true)
            {
                ShowBlackref_checkBox.Visible = true;
                ShowBlackref_checkBox.Enabled = false;
            }
            else
            {
                ShowBlackref_checkBox.Visible = false;
                ShowBlackref_checkBox.Enabled = false;
            }


            // The white-balance controls are handled only for ZWO colour sensors, the same
            // condition under which m_enable_Acquisition_Controls turns them on.
            if (Camera_Supplier == "ZWO" && Cameras.a_CameraParameters.IsColorSensor == true)
            {
                WB_B_label.Enabled = false;
                WB_R_label.Enabled = false;
                WB_B_trackBar.Enabled = false;
                WB_R_trackBar.Enabled = false;
            }

            // For Basler, IDS and AVT the configuration open/save menu items are disabled, and
            // they are re-enabled for the same suppliers in m_enable_Acquisition_Controls.
            if (Camera_Supplier == "Basler")
            {
                openCameraConfigurationToolStripMenuItem.Enabled = false;
                saveCameraConfigurationToolStripMenuItem.Enabled = false;
            }


            // IDS also disables its rolling-shutter and IDS black-level controls.
            if (Camera_Supplier == "IDS")
            {
                IDSRollingshutter_checkbox.Enabled = false;
                openCameraConfigurationToolStripMenuItem.Enabled = false;
                saveCameraConfigurationToolStripMenuItem.Enabled = false;
                IDSBlack_label.Enabled = false;
                IDSBlackValue_label.Enabled = false;
                IDS_BlackTrackbar_trackBar.Enabled = false;
            }

            if (Camera_Supplier == "AVT")
            {
                openCameraConfigurationToolStripMenuItem.Enabled = false;
                saveCameraConfigurationToolStripMenuItem.Enabled = false;
            }
            if (TraceOn)
                m_WriteTracefile("Acquisition controls disabled");

            if (LUTEnabled)
            {
                STF_groupBox.Visible = true;
                STF_groupBox.Enabled = false;
            }
            else
            {
                STF_groupBox.Visible = true;
                STF_groupBox.Enabled = false;
            }
        }
        private void m_Disable_Grab_Acquisition_Controls()
        {
        }

        private void m_Enable_Grab_Acquisition_Controls()
        {
            // This method only hides the pixel-depth box and never sets Visible back to true.
            PixelDepth_checkBox.Enabled = true;

            // Hidden when the camera has no 8-bit mono or colour format to switch to.
            if ((!Cameras.a_CameraParameters.Supports_Mono8) && (!Cameras.a_CameraParameters.Supports_Color8))
                PixelDepth_checkBox.Visible = false;
            // Also hidden when the camera has none of the deeper formats (mono 12/14/16 or colour
            // 12/16). The box therefore remains only when both an 8-bit and a deeper format exist.
            if ((!Cameras.a_CameraParameters.Supports_Mono12) &&
                (!Cameras.a_CameraParameters.Supports_Mono14) &&
                (!Cameras.a_CameraParameters.Supports_Mono16) &&
                (!Cameras.a_CameraParameters.Supports_Color12) &&
                (!Cameras.a_CameraParameters.Supports_Color16))
                PixelDepth_checkBox.Visible = false;

            // Here binning follows X-binning support alone. m_enable_Acquisition_Controls requires
            // both X and Y.
            Binning_checkBox.Enabled = Cameras.a_CameraParameters.BinninXSupported;

            if (TraceOn)
                m_WriteTracefile("Grab controls enabled");
        }

        /// <summary>
        /// Turns off the microsecond, millisecond and seconds controls but leaves
        /// AutoExposure_Checkbox alone, so the auto-exposure path can keep that box usable.
        /// </summary>
        private void m_DisableExposureControls()
        {
            Microseconds_InputBox.Enabled = false;
            Microseconds_Radio.Enabled = false;
            Microseconds_Trackbar.Enabled = false;
            Millisecond_Radio.Enabled = false;
            Milliseconds_InputBox.Enabled = false;
            Milliseconds_Trackbar.Enabled = false;
            Seconds_Radio.Enabled = false;
            Seconds_Trackbar.Enabled = false;
            if (TraceOn)
                m_WriteTracefile("Exposure controls disabled");

        }

        /// <summary>
        /// Sets a broad enabled state from the camera's exposure limits. m_InitExposureControls,
        /// called after it, then narrows this to the range matching the current exposure.
        /// </summary>
        private void m_EnableExposureControls()
        {
            if (TraceOn)
                m_WriteTracefile("Exposure controls enabling");
            // Enables the exposure controls
            Microseconds_InputBox.Enabled = true;
            Microseconds_Radio.Enabled = true;
            Microseconds_Trackbar.Enabled = true;
            Millisecond_Radio.Enabled = true;
            Milliseconds_InputBox.Enabled = true;
            Milliseconds_Trackbar.Enabled = true;
            // Stacking is offered only for mono sensors; the label is enabled for both.
            if (Cameras.a_CameraParameters.IsColorSensor == false)
                Stacking_Checkbox.Enabled = true;
            Imagestackingtext_Label.Enabled = true;
            // Exposure values are in microseconds. The microsecond track bar tops out at 5000 (5
            // ms), so a camera whose minimum exceeds 5000 µs has no usable microsecond range and
            // those controls stay off.
            if (Cameras.a_CameraParameters.ExposureTimeAbsMin > 5000)
            {
                Microseconds_InputBox.Enabled = false;
                Microseconds_Radio.Enabled = false;
                Microseconds_Trackbar.Enabled = false;
            }
            else
            {
                Microseconds_InputBox.Enabled = true;
                Microseconds_Radio.Enabled = true;
                Microseconds_Trackbar.Enabled = true;
            }

            // The seconds controls need a camera maximum of at least 3 000 000 µs (3 s).
            if (Cameras.a_CameraParameters.ExposureTimeAbsMax >= 3000000)
            {
                Seconds_Radio.Enabled = true;
                Seconds_Trackbar.Enabled = true;
            }
            else
            {
                Seconds_Radio.Enabled = false;
                Seconds_Trackbar.Enabled = false;
            }
            // Auto exposure is only ever enabled here, never disabled.
            if (Cameras.a_CameraParameters.ExposureAutoSupported)
                AutoExposure_Checkbox.Enabled = true;


            // STF_groupBox is shown and enabled only when the LUT is on. The ranges are set before
            // the values so each Value is checked against the new bounds.
            if (LUTEnabled)
            {
                STF_groupBox.Visible = true;
                STF_groupBox.Enabled = true;
                STF_High_trackBar.Minimum = 1;// if one pixel =0 then the LUT is not applied
                STF_Low_trackBar.Minimum = 0;
                // Low tops out one below LUTMax and High starts at 1, so LUTLow must lie in
                // 0..LUTMax−1 and LUTHigh in 1..LUTMax, or assigning Value throws
                // ArgumentOutOfRangeException.
                STF_Low_trackBar.Maximum = LUTMax - 1;
                STF_High_trackBar.Maximum = LUTMax;
                STF_High_trackBar.Value = LUTHigh;
                STF_Low_trackBar.Value = LUTLow;

            }

            if (TraceOn)
                m_WriteTracefile("Exposure controls enabled");
        }
        /// <summary>
        /// Sets the exposure track-bar ranges from the camera limits, then selects one of three
        /// unit modes from the current ExposureTimeAbs (µs): below 5 ms microseconds, 5 ms to under
        /// 3 s milliseconds, 3 s and over seconds. Only the chosen mode's input controls end up
        /// enabled.
        /// </summary>
        private void m_InitExposureControls()
        {
            try
            {

                if (TraceOn)
                    m_WriteTracefile("Exposure controls initializing");
                // The microsecond range runs from the camera minimum to 5000 µs, the point where
                // the millisecond mode takes over.
                Microseconds_Trackbar.Minimum = (int)Cameras.a_CameraParameters.ExposureTimeAbsMin;
                Microseconds_Trackbar.Maximum = 5000;
                Milliseconds_Trackbar.Minimum = 1;
                // The millisecond maximum is the camera maximum in ms, capped at 3000 ms. Example:
                // ExposureTimeAbsMax = 2 000 000 µs gives a maximum of 2000 ms.
                if (Cameras.a_CameraParameters.ExposureTimeAbsMax < 3000000)//because of tips that does not work properly
                    Milliseconds_Trackbar.Maximum = (int)(Cameras.a_CameraParameters.ExposureTimeAbsMax / 1000.0);
                else
                    Milliseconds_Trackbar.Maximum = 3000;
                // Under Mono a new range leaves the position as it was, and creating the track
                // bar's window then brings it into range with a Scroll event, which would set that
                // exposure: the positions are brought into range here.
                Microseconds_Trackbar.Value = Math.Min(Math.Max(Microseconds_Trackbar.Value, Microseconds_Trackbar.Minimum), Microseconds_Trackbar.Maximum);
                Milliseconds_Trackbar.Value = Math.Min(Math.Max(Milliseconds_Trackbar.Value, Milliseconds_Trackbar.Minimum), Milliseconds_Trackbar.Maximum);

                // fpsaverage is 10 for exposures under 100 ms and 1 for longer ones.
                if (Cameras.a_CameraParameters.ExposureTimeAbs < 100000)
                    fpsaverage = 10;
                else
                    fpsaverage = 1;

                // Refresh the exposure controls depending on the actual exposure time
                //**************************
                if (Cameras.a_CameraParameters.ExposureTimeAbs < 5000)
                {
                    // Microsecond mode: millisecond and seconds inputs are off, and the dark-frame
                    // button is enabled only for mono sensors.
                    Milliseconds_Trackbar.Enabled = false;
                    Milliseconds_InputBox.Enabled = false;
                    Seconds_Trackbar.Enabled = false;
                    Microseconds_InputBox.Enabled = true;
                    Seconds_Radio.Enabled = true;
                    Microseconds_Radio.Enabled = true;
                    Microseconds_Radio.Checked = true;
                    Microseconds_Trackbar.Enabled = true;
                    DarkFrameCount_Label.Text = "";
                    if (Cameras.a_CameraParameters.IsColorSensor == false)
                        darkframe_button.Enabled = true;
                    // The value is below 5000 here, so it fits the 5000 maximum set above,
                    // provided it is not below the camera minimum used as the track bar's Minimum.
                    Microseconds_Trackbar.Value = (int)(Cameras.a_CameraParameters.ExposureTimeAbs);
                    Microseconds_InputBox.Text = ((int)(Cameras.a_CameraParameters.ExposureTimeAbs)).ToString();
                    ExpoMinLabel.Text = ((int)(Cameras.a_CameraParameters.ExposureTimeAbsMin)).ToString();
                    ExpoMaxLabel.Text = (1000).ToString();

                }

                // case  exposureTime between 5ms and less than 3s
                //*************************
                if (Cameras.a_CameraParameters.ExposureTimeAbs > 4999 && Cameras.a_CameraParameters.ExposureTimeAbs < 3000000)
                {
                    // Millisecond mode, for 5 000 µs up to just under 3 000 000 µs.
                    Microseconds_Trackbar.Enabled = false;
                    Microseconds_InputBox.Enabled = false;
                    Millisecond_Radio.Enabled = true;
                    Millisecond_Radio.Checked = true;
                    Seconds_Trackbar.Enabled = false;
                    Seconds_Radio.Enabled = true;
                    Milliseconds_Trackbar.Enabled = true;
                    DarkFrameCount_Label.Text = "";
                    if (Cameras.a_CameraParameters.IsColorSensor == false)
                        darkframe_button.Enabled = true;
                    Milliseconds_Trackbar.TickFrequency = 1;
                    // Math.Round rounds halves to even. Example: 5600 µs → 5.6 → 6 ms, and 6500 µs
                    // → 6.5 → 6 ms. The zero check keeps the value at or above the track bar's
                    // Minimum of 1.
                    int LocalExposureTimeAbs = (int)System.Math.Round(Cameras.a_CameraParameters.ExposureTimeAbs / 1000.0);
                    if (LocalExposureTimeAbs == 0)
                        LocalExposureTimeAbs++;
                    Milliseconds_Trackbar.Value = LocalExposureTimeAbs;
                    Milliseconds_InputBox.Text = Milliseconds_Trackbar.Value.ToString();
                    ExpoMinLabel.Text = "1";
                    // The max label shows the camera maximum in ms below 1 s and is fixed at
                    // "1000" otherwise.
                    if ((int)Cameras.a_CameraParameters.ExposureTimeAbsMax < 1000000)
                        ExpoMaxLabel.Text = ((int)(Cameras.a_CameraParameters.ExposureTimeAbsMax / 1000.0)).ToString();
                    else
                        ExpoMaxLabel.Text = "1000";

                    Milliseconds_InputBox.Enabled = true;
                    Microseconds_Radio.Checked = false;

                }


                ///for exposure >= 3000 ms
                //**************************

                if (Cameras.a_CameraParameters.ExposureTimeAbs >= 3000000)
                {

                    // Seconds mode: both the microsecond and millisecond inputs are off, and the
                    // seconds radio is checked.
                    Microseconds_Trackbar.Enabled = false;
                    Microseconds_InputBox.Enabled = false;
                    Millisecond_Radio.Enabled = true;
                    Millisecond_Radio.Checked = false;

                    Milliseconds_Trackbar.Enabled = false;
                    Milliseconds_InputBox.Enabled = false;

                    DarkFrameCount_Label.Text = "";
                    if (Cameras.a_CameraParameters.IsColorSensor == false)
                        darkframe_button.Enabled = true;
                    Seconds_Radio.Enabled = true;
                    Seconds_Radio.Checked = true;
                    Seconds_Trackbar.Enabled = true;
                    ExpoMinLabel.Text = "1";
                    // Whole seconds, truncated. Example: a maximum of 60 000 000 µs shows "60".
                    ExpoMaxLabel.Text = ((int)(Cameras.a_CameraParameters.ExposureTimeAbsMax / 1000000.0)).ToString();
                    Seconds_Trackbar.TickFrequency = 1;
                    // Truncates to whole seconds. Example: 7 400 000 µs sets the track bar and
                    // label to 7.
                    Seconds_Trackbar.Value = (int)(Cameras.a_CameraParameters.ExposureTimeAbs / 1000000);
                    Seconds_Label.Text = ((int)(Cameras.a_CameraParameters.ExposureTimeAbs) / 1000000).ToString();
                    Milliseconds_InputBox.Enabled = false;
                    Microseconds_Radio.Checked = false;
                }
                // Here the seconds radio needs a maximum strictly above 3 000 000 µs. When it is
                // not, both the radio and the seconds track bar are turned off, overriding the
                // mode chosen above.
                if (Cameras.a_CameraParameters.ExposureTimeAbsMax > 3000000)
                {
                    Seconds_Radio.Enabled = true;
                }
                else
                {

                    Seconds_Radio.Enabled = false;
                    Seconds_Trackbar.Enabled = false;
                }


                if (TraceOn)
                    m_WriteTracefile("Exposure controls initialized");
            }
            catch (Exception Ex)
            {
                // Any failure in range or value assignment is reported and leaves the controls as
                // far as they had been set.
                ShowException(Ex, "Init exposure control  " + Cameras.GetLastErrorMessage());
            }
        }

        /// <summary>
        /// Re-enables the controls turned off by m_Disable_Acquisition_Controls, gating each one on
        /// the camera's capability flags or the supplier name.
        /// </summary>
        private void m_enable_Acquisition_Controls()
        {
            if (TraceOn)
                m_WriteTracefile("Acquisition controls enabling");

            // The dark-frame button starts off. With manual exposure, m_InitExposureControls turns
            // it back on for mono sensors; with auto exposure it stays off.
            darkframe_button.Enabled = false;

            // Enable must run before Init: Init overrides Enable's broad settings to match the
            // current exposure, and the reverse order would leave every unit mode enabled.
            if (Cameras.a_CameraParameters.ExposureAuto == false)
            {
                m_EnableExposureControls();
                m_InitExposureControls();
            }
            else
            {
                // With auto exposure, only the auto checkbox stays usable among the exposure
                // controls.
                m_DisableExposureControls();
                AutoExposure_Checkbox.Enabled = true;
            }
            Stream_Preview_Checkbox.Enabled = true;
            // Hardware trigger follows TriggerSupported.
            HWTrigger_checkBox.Enabled = Cameras.a_CameraParameters.TriggerSupported;
            Autocenter_checkBox.Enabled = true;
            MosaicHelper_checkBox.Enabled = true;
            if (Cameras.a_CameraParameters.HasGain == true)
            {
                Gain_TextBox.Enabled = true;
                Gain_Trackbar.Enabled = true;
            }

            if (Cameras.a_CameraParameters.Has_Black == true)
            {
                BlackLabel.Enabled = true;
                BlackTrackbar.Enabled = true;
            }
            if (Camera_Supplier == "ZWO" && Cameras.a_CameraParameters.IsColorSensor == true)
            {
                WB_B_label.Enabled = true;
                WB_R_label.Enabled = true;
                WB_B_trackBar.Enabled = true;
                WB_R_trackBar.Enabled = true;
            }

            // For IDS the generic black controls are enabled even when Has_Black is false,
            // together with the IDS-specific black controls.
            if (Camera_Supplier == "IDS")
            {
                BlackLabel.Enabled = true;
                BlackTrackbar.Enabled = true;
                IDSBlack_label.Enabled = true;
                IDSBlackValue_label.Enabled = true;
                IDS_BlackTrackbar_trackBar.Enabled = true;
            }

            if (Cameras.a_CameraParameters.Has_Gamma == true)
            {
                GammaCheckBox.Enabled = true;
                GammaLabel.Enabled = true;
                GammaMaxLabel.Enabled = true;
                GammaMinLabel.Enabled = true;
                GammaTrackbar.Enabled = true;
            }
            if (Cameras.a_CameraParameters.AoISupported)
            {
                PresetAoI_comboBox.Enabled = true;
            }
            PixelDepth_checkBox.Enabled = true;
            if (Cameras.a_CameraParameters.IsColorSensor == false)
                Stacking_Checkbox.Enabled = true;
            Imagestackingtext_Label.Enabled = true;

            if (Cameras.a_CameraParameters.IsColorSensor == false)
            {
                MosaicHelper_checkBox.Enabled = true;
                Autocenter_checkBox.Enabled = true;
            }

            // Binning here needs both X and Y support.
            if (Cameras.a_CameraParameters.BinninXSupported == true && Cameras.a_CameraParameters.BinninYSupported == true)
                Binning_checkBox.Enabled = true;

            // The extra feature checkbox is shown only when supported, and is preloaded from the
            // camera's current value.
            if (Cameras.a_CameraParameters.AdditionalBoolFeature1Supported == true)
            {
                AdditionnalBoolFeature1_Checkbox.Enabled = true;
                AdditionnalBoolFeature1_Checkbox.Visible = true;
                AdditionnalBoolFeature1_Checkbox.Checked = Cameras.a_CameraParameters.AdditionalBoolFeature1;
            }
            else
            {
                AdditionnalBoolFeature1_Checkbox.Enabled = false;
                AdditionnalBoolFeature1_Checkbox.Visible = false;
            }

            if (Cameras.a_CameraParameters.LogModeSupported == true)
            {
                LogModeGain_Checkbox.Enabled = true;
                LogModeGain_Checkbox.Visible = true;
            }
            else
            {
                LogModeGain_Checkbox.Enabled = false;
                LogModeGain_Checkbox.Visible = false;
            }

            // The rolling-shutter box is hidden but its Enabled state is left unchanged when the
            // camera has no rolling shutter.
            if (Cameras.a_CameraParameters.HasRollingShutter == true)
            {
                IDSRollingshutter_checkbox.Visible = true;
                IDSRollingshutter_checkbox.Enabled = true;
            }
            else
            {
                IDSRollingshutter_checkbox.Visible = false;
            }


            // Same visibility rule for the black reference as in m_Disable_Acquisition_Controls,
            // but enabled here.
            if (Cameras.a_CameraParameters.IDSHasBlackReference == true)
            {
                ShowBlackref_checkBox.Visible = true;
                ShowBlackref_checkBox.Enabled = true;
            }
            else
            {
                ShowBlackref_checkBox.Visible = false;
                ShowBlackref_checkBox.Enabled = false;
            }

            if (Camera_Supplier == "Basler" || Camera_Supplier == "AVT")
            {
                openCameraConfigurationToolStripMenuItem.Enabled = true;
                saveCameraConfigurationToolStripMenuItem.Enabled = true;
            }

            if (Camera_Supplier == "IDS")
            {
                IDSRollingshutter_checkbox.Enabled = true;

                // For IDS, Cameras.m_UpdateResultingFrameRate is called for the selected camera
                // before the rolling-shutter box is set again from HasRollingShutter.
                Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
                if (Cameras.a_CameraParameters.HasRollingShutter == true)
                    IDSRollingshutter_checkbox.Enabled = true;
                else
                    IDSRollingshutter_checkbox.Enabled = false;
                openCameraConfigurationToolStripMenuItem.Enabled = true;
                saveCameraConfigurationToolStripMenuItem.Enabled = true;

            }

            // The line-analysis, copy-to-sequence and histogram log-mode controls are re-enabled
            // unconditionally.
            LineAnalysis_checkBox.Enabled = true;
            CopyToSequence_Button.Enabled = true;
            HistogramLogMode_checkBox.Enabled = true;
            if (TraceOn)
                m_WriteTracefile("Acquisition controls enabled");

        }
    }
}
