/*
 * Holds the switches for the per-frame tools: stacking, autocenter, dark frame, optical alignment,
 * the focus aid and the FireBall full-screen mode. Most handlers only set flags and objects that
 * the frame path reads, such as ImageStacking, AutocenterInProgress and Darkinprogress. The focus
 * aid is the exception: checking it creates AutoEvent, then starts a thread that waits on that
 * event for up to one second and runs m_Focus on the current image.Buffer. m_Focus writes a
 * per-pixel overlay and adds up a score over several passes before drawing a bar or a number.
 * Unchecking it clears FocusInProgress before joining the thread, so the loop can end.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using IniParser.Model;

namespace SyreMex
{
    /// <summary>
    /// The per-frame tools' switches: the checkboxes, buttons and menu items whose flags
    /// OnImageReadyEventCallback and the display thread read (focus aid, dark frame, stacking,
    /// autocenter, optical alignment) and the FireBall mode with its windows.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Number of frames per stack, passed to Image_Stacking when stacking is switched on and
        /// shown in the label.
        /// </summary>
        private int ImageStackingCount = 4;
        /// <summary>
        /// Copied into HotPixelMapInProgress when a dark frame is started.
        /// </summary>
        private bool HotPixelCorrection;
        /// <summary>
        /// Created on each check of the focus aid and joined when it is unchecked.
        /// </summary>
        private Thread FocusThread;
        // Focus aid: a pixel is an edge (or, in noise mode, has changed) above this many levels.
        private int Focus_Seuil = 10;
        /// <summary>
        /// Highest averaged slope score seen since the focus aid was switched on; the bar height is
        /// scaled against it, and unchecking resets it to 0.
        /// </summary>
        private int FocusMax;

        /// <summary>
        /// The tools' settings come from SyreMex.ini (m_ReadIni). In FireBall mode
        /// (SpecialFunction1), its windows and analysis.
        /// </summary>
        private void m_InitPerFrameTools()
        {
            // The label shows the stack size in use, for example "Image stacking (4)".
            Imagestackingtext_Label.Text = "Image stacking (" + ImageStackingCount + ")";

            // FireBall setup runs only when SpecialFunction1 is exactly "FireBall" and a camera
            // object exists.
            if (SpecialFunction1 == "FireBall" && Cameras != null)
            {
                FireballWindow = new FireballWindow();
                // The detections are saved only while the map is shown full screen: a double
                // click on the map goes full screen, Escape or a double click there comes back.
                FireballWindow.pictureBox.DoubleClick += new System.EventHandler(this.FireballPictureBox_DoubleClick);
                FireballWindow.Show();
                FS = new FullScreenWindow();
                FS.VisibleChanged += new System.EventHandler(this.FS_VisibleChanged);
                m_Init_Bitmaps();
                try
                {
                    // A failure here is reported with the camera's last error, and setup goes on,
                    // so the status box still shows FireBall mode.
                    m_ResetFireballOnAoI();
                }
                catch (Exception ex)
                {
                    ShowException(ex, "FireBall init " + Cameras.GetLastErrorMessage());
                }
                Seq_Status_TextBox.Text = "FireBall mode" + Environment.NewLine;
            }
        }

        private static string m_IniValue(IniData data, string section, string key)
        {
            // Returns null when the section is absent rather than indexing into it.
            return data.Sections.ContainsSection(section) ? data[section][key] : null;
        }

        private void FireballPictureBox_DoubleClick(object sender, EventArgs e)
        {
            m_FullScreen();
        }

        private void FS_VisibleChanged(object sender, EventArgs e)
        {
            // Hiding the full-screen window by any route clears FullScreenInProgress, which ends
            // the saving of detections.
            if (!FS.Visible)
            {
                FullScreenInProgress = false;
                if (TraceOn) m_WriteTracefile("Full screen off");
            }
        }

        private void m_FullScreen()
        {
            if (TraceOn) m_WriteTracefile("Full screen mode");
            // The screen the main window is on, whether or not a window manager maximizes it.
            FS.Bounds = Screen.FromControl(this).Bounds;
            FS.Show();
            FS.BringToFront();
            FullScreenInProgress = true;
        }

        #region dark frame
        private void darkframe_button_Click(object sender, EventArgs e)
        {
            // Both branches restart the dark frame count at zero.
            Darkcount = 0;
            if (Darkexists)
            {
                darkframe_button.Text = "Take Dark";
                DarkFrameCount_Label.Text = "No Dark";
                Darkexists = false;
            }
            else
            {
                DarkFrameCount_Label.Text = "Wait...";
                if (Stream_Preview_Checkbox.Checked) Stop();
                // Waits the exposure time divided by 1000, plus 100, so that a frame already being
                // exposed can finish; for example 50000 gives 150 ms.
                System.Threading.Thread.Sleep(
                    (int)(((double)Cameras.a_CameraParameters.ExposureTimeAbs / 1000.0) + 100));
                    MessageBox.Show("Cover camera lens or sensor");
                    ContinuousShot();
                    DarkFrameCount_Label.Text = "Exposing";
                    m_CreateDarkFrameBuffer();
                    // The hot pixel map is built alongside the dark frame only when
                    // HotPixelCorrection is set.
                    HotPixelMapInProgress = HotPixelCorrection;
                    Darkinprogress = true;
            }

        }
        #endregion

        #region stacking and autocenter
        /// <summary>
        /// Stacking on: frames fill a new stack of StackSize frames; each full stack is averaged
        /// and shown (and saved) in place of the frames.
        /// </summary>
        private void Stacking_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            // Checking it always starts an empty stack of ImageStackingCount frames; unchecking
            // keeps the old object and only clears the flag.
            if (Stacking_Checkbox.Checked)
                ImageStacking = new Image_Stacking(ImageStackingCount);
            ImageStackingEnabled = Stacking_Checkbox.Checked;
            if (TraceOn) m_WriteTracefile("Image stacking : " + ImageStackingEnabled);
        }

        /// <summary>Autocenter on: every frame is shifted to bring the object's barycentre to the centre.</summary>
        private void Autocenter_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // Restarts the autocenter counter on each toggle.
            AutoCenterCount = 0;
            AutocenterInProgress = Autocenter_checkBox.Checked;
            if (TraceOn) m_WriteTracefile("Autocenter : " + AutocenterInProgress);
        }
        #endregion

        #region optical alignment
        /// <summary>
        /// Opens the alignment window; the next click on the image picks the star, around which
        /// the camera AoI is set (PictureBox_MouseUp), and the display thread feeds the window.
        /// </summary>
        private void alignementOptiqueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A closed modeless form is disposed, so it is rebuilt then and the closing handler is
            // attached again.
            if (AlignementWindow == null || AlignementWindow.IsDisposed)
            {
                AlignementWindow = new AlignmentWindow();
                AlignementWindow.FormClosed += new FormClosedEventHandler(this.AlignementWindow_FormClosed);
            }
            AlignementWindow.PSFGreen = PSFSize;
            AlignementWindow.DigitalSampling = DigitalSampling;
            AlignementWindow.Show();
            AlignementWindow.m_InitPSFGraph();
            // Set after the window is shown, so the next click on the image picks the star.
            AlignementTargetAoIInProgress = true;
        }

        private void AlignementWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the window ends target picking, the alignment AoI and alignment mode
            // together.
            AlignementTargetAoIInProgress = false;
            AlignementAoIActivated = false;
            AlignmentModeActive = false;
        }
        #endregion

        #region focus aid
        private void m_Focus(Byte[] buffer)
        {
            try
            {
                // Runs only while FlagNextImageReady is false and sets it when done, so each pass
                // needs the flag cleared before the next one.
                if (!FlagNextImageReady)
                {

                    int SlopesSum = 0;
                    pad = 1;
                    int diff = 0;
                    long sl1;

                    // In gradient mode at high bandwidth, every other pixel is skipped to save
                    // time.
                    if (Bandwidth > Perf_Threshold && FocusMode) pad = 2;
                    try
                    {
                        // Starting one row plus one pixel in and stopping one row before the end
                        // keeps the pixel above (sl1 - Width) and the one to the right (sl1 + 1)
                        // inside the buffer.
                        for (sl1 = 1 + Cameras.a_CameraParameters.Width; sl1 < buffer.Length - Cameras.a_CameraParameters.Width; sl1 += pad)
                        {
                            if (FocusMode)
                            {
                                // OverlayBuffer has four bytes per pixel; sl1*4-1 and sl1*4-3 are
                                // the fourth and second bytes of a group. With Width 640 and sl1 =
                                // 641, they are 2563 and 2561, in group 2560–2563.
                                OverlayBuffer[sl1 * 4 - 1] = 255;
                                // Gradient: the larger of the absolute steps to the pixel above
                                // and to the right. For values 120, 100 and 135 the step is
                                // max(20, 15) = 20, above the default threshold of 10.
                                diff = (int)System.Math.Max(Math.Abs(buffer[sl1] - buffer[sl1 - Cameras.a_CameraParameters.Width]), Math.Abs(buffer[sl1] - buffer[sl1 + 1]));//derivate
                                if (diff > Focus_Seuil)
                                {
                                    SlopesSum += (diff);
                                    OverlayBuffer[sl1 * 4 - 3] = 255;
                                    OverlayBuffer[sl1 * 4 - 1] = 255;

                                }
                                else
                                {
                                    OverlayBuffer[sl1 * 4 - 3] = 0;
                                    OverlayBuffer[sl1 * 4 - 1] = 0;
                                }
                            }
                            else
                            {
                                OverlayBuffer[sl1 * 4 - 1] = 255;
                                // Noise mode compares with the previous pass's pixel and stores
                                // the new one, so the score counts changed pixels rather than
                                // summing steps.
                                int temp = Math.Abs(buffer[sl1] - oldbuffer[sl1]);
                                oldbuffer[sl1] = buffer[sl1];
                                // numérical
                                if (temp > Focus_Seuil)
                                {
                                    SlopesSum++;
                                    OverlayBuffer[sl1 * 4 - 3] = 255;
                                    OverlayBuffer[sl1 * 4 - 1] = 255;
                                }
                                else
                                {
                                    OverlayBuffer[sl1 * 4 - 3] = 0;
                                    OverlayBuffer[sl1 * 4 - 1] = 0;
                                }
                            }
                        }
                    }
                    catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus analysis, buffer access"); }


                    // The first four passes only add their scores into focusmaximage; the next
                    // pass draws and does not add its own score.
                    if (FocusMaximageindex < 4)
                    {
                        focusmaximage += SlopesSum;
                        FocusMaximageindex++;
                    }
                    else
                    {
                        // clear curve area
                        try
                        {
                            // Both overlay graphics are cleared before each draw so that old bars
                            // or text do not pile up.
                            FocusGraph.Clear(Color.Transparent);
                            FocusGraphZoom.Clear(Color.Transparent);

                        }
                        catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus analysis : Graphics clear"); }
                        // View threshold
                        if (ViewThresholdChecked == true)
                        {
                            // The lock keeps other users of FocusBMP1 away while its pixels are
                            // overwritten.
                            lock (FocusBMP1)
                            {
                                try
                                {
                                BitmapData FocusBMP1Lock = FocusBMP1.LockBits(new Rectangle(0, 0,
                                FocusBMP1.Width,
                                FocusBMP1.Height),
                                ImageLockMode.ReadWrite, FocusBMP1.PixelFormat);
                                IntPtr Scan0 = FocusBMP1Lock.Scan0;
                                // Copies Stride × Height bytes of the overlay into the bitmap, so
                                // OverlayBuffer must hold at least that many.
                                System.Runtime.InteropServices.Marshal.Copy(OverlayBuffer, 0, Scan0, FocusBMP1Lock.Stride * FocusBMP1.Height);
                                FocusBMP1.UnlockBits(FocusBMP1Lock);
                                }
                                catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus analysis : View threshold bit transfert"); }
                            }
                        }
                        // Histo mode
                        if (FocusMode == true)
                        {
                            try
                            {
                                // The four summed scores are divided by 3, and the peak is raised
                                // if this value is higher.
                                SlopesSum = focusmaximage / 3;
                                if (SlopesSum > FocusMax)
                                {
                                    FocusMax = SlopesSum;
                                }
                                // Bar height is Height × (score/peak)^4. A score at half the peak
                                // gives 1/16 of the height, which makes the bar sharp near best
                                // focus.
                                FocusGraph.FillRectangle(BrushFocus, 0, 0, 20, (float)((double)FocusBMP1.Height * System.Math.Pow((double)SlopesSum / (double)FocusMax, 4)));
                                // Only gradient mode resets the pass counter. In noise mode it
                                // stays at 4, so after the first four passes each pass redraws
                                // with its own count.
                                FocusMaximageindex = 0;
                            }
                            catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus analysis : fill rectangle"); }
                        }
                        // Entropie mode
                        if (FocusMode == false)
                        {
                            try
                            {
                                FocusGraph.DrawString(SlopesSum.ToString(), font1, BrushFocus2, 50, 50);
                                if (TraceOn == true) m_WriteTracefile("Noise calculation done : " + SlopesSum.ToString());
                            }
                            catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus analysis : Entropie mode draw text in graph"); }
                        }
                        // resize graph
                        if (!DirectX && Zoom != 1.0f) // directx created picturebox are split from the class, no need to resize bitmap now
                        {
                            try
                            {
                                // A local Graphics on the zoom bitmap, created and disposed here,
                                // separate from the FocusGraphZoom field cleared above.
                                Graphics FocusGraphZoom = Graphics.FromImage(FocusBMPZoom1);
                                FocusGraphZoom.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                                // Nearest-neighbour scaling to the picture box size keeps the
                                // overlay pixels sharp when zoomed.
                                FocusGraphZoom.DrawImage(FocusBMP1, 0, 0, PictureBox.Width, PictureBox.Height);
                                FocusGraphZoom.Dispose();
                            }
                            catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus analysis : Resize Zoom != 1"); }
                        }
                        // The sum restarts after each draw in both modes.
                        focusmaximage = 0;
                    }

                    FlagNextImageReady = true;
                    if (TraceOn == true)
                    {
                        m_WriteTracefile("Focus done");
                    }

                }
            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " Focus");
            }
        }

        private void Focus_Checkbox_CheckedChanged(object sender, EventArgs e)
        {

            if (Focus_Checkbox.Checked == false)
            {
                FocusInProgress = false;
                // Waits for the loop to see the cleared flag; this can take up to one 1000 ms wait
                // plus a pass.
                FocusThread.Join();
                FocusMaximageindex = 0;
                focusmaximage = 0;
                FocusMax = 0;
                // Clears the overlay and hides it on both display paths before the controls are
                // enabled again.
                Graphics GravityGraph = System.Drawing.Graphics.FromImage(GravityBMP);
                GravityGraph.Clear(Color.Transparent);
                PictureBox1.Image = GravityBMP;
                PictureBox1.Visible = false;
                PictureBoxDx.ImageOverlay = GravityBMP;
                PictureBoxDx.DisplayOverlay = false;
                m_enable_Acquisition_Controls();
                m_EnableExposureControls();
            }
            else if (Focus_Checkbox.Checked)
            {

                FocusInProgress = true;
                // Created before the thread starts, because the thread loop waits on it.
                AutoEvent = new System.Threading.AutoResetEvent(false);
                m_Disable_Acquisition_Controls();
                // Runs before the thread starts, since the thread takes Graphics on FocusBMP1 and
                // FocusBMPZoom1.
                m_Init_Bitmaps();
                if (!DirectX)
                {
                    PictureBox1.Visible = true;
                }
                else
                {
                    PictureBoxDx.DisplayOverlay = true;
                }
                FocusThread = new System.Threading.Thread(new System.Threading.ThreadStart(m_FocusThread));
                FocusThread.Name = "Focus thread";
                FocusThread.Start();
                if (TraceOn == true)
                {
                    m_WriteTracefile("Focusing started");
                }
            }

            // Applies the current entropy checkbox state, so FocusMode and the control state match
            // the mode already chosen.
            EntropyFocusMode_Checkbox_CheckedChanged(sender, e);
        }
        private void EntropyFocusMode_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            // Acquisition controls stay disabled only when the focus aid is on in gradient mode;
            // noise mode, or focus off, leaves them enabled.
            if (EntropyFocusMode_Checkbox.Checked == true)
            {
                FocusMode = false;
                m_enable_Acquisition_Controls();
            }
            else
            {
                FocusMode = true;
                m_Disable_Acquisition_Controls();
            }
            if (!Focus_Checkbox.Checked) m_enable_Acquisition_Controls();
        }

        private void m_FocusThread()
        {
            try
            {
                // The previous-frame copy is sized from the current frame, so the frame size must
                // not change while the aid runs.
                oldbuffer = new byte[image.Buffer.Length];
                FocusGraph = System.Drawing.Graphics.FromImage(FocusBMP1);
                FocusGraphZoom = System.Drawing.Graphics.FromImage(FocusBMPZoom1);
                while (FocusInProgress)
                {
                    // Wakes on the event or after 1000 ms, whichever comes first, so the loop also
                    // runs without signals.
                    AutoEvent.WaitOne(1000);
                    try
                    {
                        m_Focus(image.Buffer);
                    }
                    catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus thread loop"); }
                }
                // The Graphics objects are disposed only after FocusInProgress goes false and the
                // loop ends.
                FocusGraph.Dispose();
                FocusGraphZoom.Dispose();
            }
            catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus thread"); }
        }

        private void Focus_Threshold_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            if (Focus_Threshold_Checkbox.Checked == true)
            {
                // Turning the threshold view on starts from a blank overlay.
                m_InitOverlayBuffer();
                PictureBox1.Visible = true;
            }
            ViewThresholdChecked = Focus_Threshold_Checkbox.Checked;
        }

        private void m_InitOverlayBuffer()
        {
            try
            {
                if (OverlayBuffer != null) // to avoid the display of the RVBA buffer at start
                {
                    // Zeroes every byte, so the overlay shows nothing until the next focus pass
                    // writes it.
                    for (int i = 0; i < OverlayBuffer.Length; i++)
                    {
                        OverlayBuffer[i] = 0;
                    }
                }
                if (GravityBMP != null) // to avoid the display of the RVBA buffer at start
                {
                    System.Drawing.Graphics GravityGraph = System.Drawing.Graphics.FromImage(GravityBMP);
                    GravityGraph.Clear(Color.Transparent);
                    // With DirectX the cleared bitmap is not put back in PictureBox1.
                    if (!DirectX) PictureBox1.Image = GravityBMP;
                }

                if (TraceOn == true)
                {
                    m_WriteTracefile("Overlay buffers initiated");
                }
                // The reticle is redrawn because clearing GravityBMP has wiped it.
                if (reticleToolStripMenuItem.Checked) m_UpdateReticle();

            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " init overlay buffers");
            }
        }
        #endregion
    }
}
