/*
 * Drives the camera preview and its analysis overlays on this form. Zoom and the current image
 * size set the size of the display: either the GDI pair PictureBox and PictureBox1, where
 * PictureBox1 carries the overlay, or the DirectX box PictureBoxDx. The focus pass and the
 * histogram pass write per-pixel marks into the four-byte-per-pixel OverlayBuffer, which is then
 * copied into FocusBMP1 or GravityBMP for display. The focus pass runs on its own thread, paced by
 * AutoEvent and gated by FlagNextImageReady. The other code handles full-screen letterboxing,
 * timestamped trace lines, dark-frame averaging, millisecond clock values and the drawing of the
 * histogram.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;  // zum Lesen wichtig: "Marshal"
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using ATCORECS;
using PylonC.NET;
using UniControl.NET;
using UniTransform.NET;
using GASEOUSDETECTOR;
using QlmLicenseLib;
using System.Net.NetworkInformation;
using System.Management;
using QuickLicensing;
using INIFileParser;
using System.Net.Mail;
using atcorecs;
using atcorecs.Photometry;
using SlimDX;
using SlimDX.Direct3D9;
using BitMiracle.LibTiff.Classic;
using System.IO.Ports;
using Microsoft.Win32;
using System.Management.Instrumentation;
using UniControl.NET.XdControls;
using atcorecs.Photometry.AIC;
using atcorecs.Auxiliary;
using MeldeVo.Photometry;
using QuickLicensing.Messages;
using System.Media;

using System.Runtime;

namespace MeldeVo
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        // zoom x2 picturebox preview
        // comportement des controles mis à jour
        #region Zoom tool strip menu item click
        private void zoom200_Menu_Click(object sender, EventArgs e)
        {
            // Zoom is set first because every size computed below multiplies by it. The menu
            // checks are cleared before this item alone is checked again.
            Zoom = 2.0f;
            m_UncheckAllZoomItem();
            m_UpdateZoomLabel();
            zoom200_Menu.Checked = true;
            try
            {
               

                // Tabs 0 and 1 are sized from the camera frame, and every other tab from the GNK
                // image. For example, a 640x480 frame at 2.0 gives a 1280x960 PictureBox1.
                if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1)
                {
                    PictureBox.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox.Height = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox1.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox1.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    // m_bitmapZoom is replaced each time the zoom changes, so no earlier bitmap of
                    // another size stays in use.
                    m_bitmapZoom = new Bitmap((int)(Cameras.a_CameraParameters.Width * Zoom), (int)(Cameras.a_CameraParameters.Width * Zoom));
                    m_UpdateReticle();
                    // Sizing is applied again through the display path that is active, DirectX or
                    // GDI, using the same Zoom, and the reticle is redrawn to match.
                    m_SetPictureBoxVisibilityAndSize();
                    if (TraceOn == true)
                    {
                        m_WriteTracefile("Zoom event, PictureBoxes size : " + PictureBox.Width.ToString() + "/" + PictureBox.Height.ToString());
                    }
                }
                else
                {
                    

                    // In the GNK view, both zoomed bitmaps are recreated at the GNK size times
                    // Zoom before the boxes are resized.
                    m_bitmapZoom = new Bitmap((int)(GNK.Width * Zoom), (int)(GNK.Height * Zoom));
                    GravityBMPZoom = new Bitmap((int)(GNK.Width * Zoom), (int)(GNK.Height * Zoom));
                    PictureBox.Width = (int)(GNK.Width * Zoom);
                    PictureBox.Height = (int)(GNK.Height * Zoom);
                    PictureBox1.Width = (int)(GNK.Width * Zoom);
                    PictureBox1.Height = (int)(GNK.Height * Zoom);
                    m_bitmapZoom = new Bitmap((int)(GNK.Width * Zoom), (int)(GNK.Height * Zoom));
                    GravityBMPZoom = new Bitmap((int)(GNK.Width * Zoom), (int)(GNK.Height * Zoom));
                    // The trackbar handler is called directly so that the current GNK image is
                    // redrawn at the new size. The repartition view is rebuilt only when its
                    // checkbox is on.
                    GNKBrowser_Trackbar_Scroll(sender, e);
                    if (GNKRepartition_Checkbox.Checked) GNKRepartition_Checkbox_CheckedChanged(sender, e);

                }

            }
            catch (Exception exc)
            {
                // Any failure while resizing is reported together with the camera's last error
                // message, and the form stays open.
                ShowException(exc, Cameras.GetLastErrorMessage() + " Zoom 200");
            }
        }
        #endregion


        #region display preview pictureboxes
        /// <summary>
        /// Chooses the display path from DirectX and sizes it from the camera frame times Zoom. In
        /// DirectX mode only PictureBoxDx is visible. Otherwise PictureBox shows the image and
        /// PictureBox1 shows the overlay above it.
        /// </summary>
        private void m_SetPictureBoxVisibilityAndSize()
        {
            try
            {

                if (DirectX)
                {
                    PictureBoxDx.Visible = true;
                    PictureBox1.Visible = false;
                    PictureBox.Visible = false;
                    PictureBoxDx.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBoxDx.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    // In DirectX mode m_bitmapZoom keeps the native camera size while PictureBoxDx
                    // itself is scaled, so the scaling is done by the control and not by this
                    // bitmap.
                    m_bitmapZoom = new Bitmap(
                        (int)Cameras.a_CameraParameters.Width,
                        (int)Cameras.a_CameraParameters.Height);
                    // The overlay layer is drawn while the reticle menu item is checked or while
                    // focusing is running, and it is hidden in every other case.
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
                    PictureBoxDx.Visible = false;
                    PictureBox1.Visible = true;
                    PictureBox.Visible = true;
                    PictureBox.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    PictureBox1.Width = (int)(Cameras.a_CameraParameters.Width * Zoom);
                    PictureBox1.Height = (int)(Cameras.a_CameraParameters.Height * Zoom);
                    // In GDI mode the bitmap is built at the zoomed size so that it matches both
                    // boxes pixel for pixel.
                    m_bitmapZoom = new Bitmap((int)(Cameras.a_CameraParameters.Width * Zoom), (int)(Cameras.a_CameraParameters.Height * Zoom));
                }
                // The reticle is redrawn after either path, because its position depends on the
                // new box sizes.
                m_UpdateReticle();
            }
            catch (Exception exc)
            {
                ShowException(exc, "m_SetPictureBoxVisibilityAndSize " + Cameras.GetLastErrorMessage());
            }
        }
        /// <summary>
        /// Does the same as m_SetPictureBoxVisibilityAndSize but takes its sizes from the GNK
        /// image. When GNK is null nothing changes. No reticle update is done here.
        /// </summary>
        private void m_SetPictureBoxVisibilityAndSizeGNKViewer()
        {
            try
            {

                if (GNK != null)
                {
                    if (DirectX)
                    {
                        PictureBoxDx.Visible = true;
                        PictureBox1.Visible = false;
                        PictureBox.Visible = false;
                        PictureBoxDx.Width = (int)(GNK.Width * Zoom);
                        PictureBoxDx.Height = (int)(GNK.Height * Zoom);
                        m_bitmapZoom = new Bitmap(
                            (int)GNK.Width,
                            (int)GNK.Height);
                        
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
                        PictureBoxDx.Visible = false;
                        PictureBox1.Visible = true;
                        PictureBox.Visible = true;
                        PictureBox.Width = (int)(GNK.Width * Zoom);
                        PictureBox.Height = (int)(GNK.Height * Zoom);
                        PictureBox1.Width = (int)(GNK.Width * Zoom);
                        PictureBox1.Height = (int)(GNK.Height * Zoom);
                        m_bitmapZoom = new Bitmap((int)(GNK.Width * Zoom), (int)(GNK.Height * Zoom));
                    }
                }
            }
            catch (Exception exc)
            {
                ShowException(exc, "m_SetPictureBoxVisibilityAndSizeforGNK " + Cameras.GetLastErrorMessage());
            }
        }
        // display m_bitmap images, adapted to the center of gravity GUI
        private void m_ResizePictureBox()
        {
            try
            {
                // The camera's Width and Height are the default sizes. The AVT branch below
                // replaces them with the AOI values.
                long width = Cameras.a_CameraParameters.Width;
                long height = Cameras.a_CameraParameters.Height;


                // dmk41bu02 bug : the driver set up MAX width and height values automatically, for this camera, in ColorFormat mode
                if (Camera_Supplier == "AVT")
                {
                    // The AOI sizes are written back into the camera parameters, so that all later
                    // code reading Width and Height sees the same values.
                    width = Cameras.a_CameraParameters.AOI_X;
                    height = Cameras.a_CameraParameters.AOI_Y;
                    Cameras.a_CameraParameters.Width = width;
                    Cameras.a_CameraParameters.Height = height;
                }


                PictureBox.Width = (int)(width * Zoom);
                PictureBox.Height = (int)(height * Zoom);

                PictureBox1.Width = (int)(width * Zoom);
                PictureBox1.Height = (int)(height * Zoom);

                // m_bitmapZoom takes the zoomed box size exactly.
                m_bitmapZoom = new Bitmap(PictureBox.Width, PictureBox.Height);
                // The gravity and focus bitmaps are half the frame size, with truncation. For
                // example, 1280x960 gives 640x480, and an odd width of 641 gives 320.
                GravityBMPZoom = new Bitmap((int)(width * 0.5f), (int)(height * 0.5f));
                FocusBMPZoom = new Bitmap((int)(width * 0.5f), (int)(height * 0.5f));
                FocusBMPZoom1 = new Bitmap((int)(width * 0.5f), (int)(height * 0.5f));

                // m_Init_Bitmaps runs only after the bitmaps above have been recreated, so it
                // works on the new sizes.
                m_Init_Bitmaps();

                // The analysis window is reset to the whole frame, with zero offsets and the full
                // width and height.
                TAOI = false;
                TAIOX = 0;
                TAOIY = 0;
                TAOIWidth = Cameras.a_CameraParameters.Width;
                TAOIHeight = Cameras.a_CameraParameters.Height;
                // With both offsets at zero, TAOMax equals Height*Width. For example, 640x480
                // gives 307200, the index at which the histogram loop stops.
                TAOMax = TAOIY * Cameras.a_CameraParameters.Width + TAIOX + TAOIHeight * Cameras.a_CameraParameters.Width;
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

        

        #endregion

        #region: draw the transparent overlay : GravityBMP and GravityBMPZoom bitmaps
        /// <summary>
        /// Makes the overlay fully transparent. Each field is checked for null, so the method can
        /// run before the buffers exist.
        /// </summary>
        private void m_InitOverlayBuffer()
        {
            try
            {
                // Every byte, alpha included, is set to zero. Any later copy of this buffer into a
                // bitmap therefore shows nothing.
                if (OverlayBuffer != null) // to avoid the display of the RVBA buffer at start
                {
                    for (int i = 0; i < OverlayBuffer.Length; i++)
                    {
                        OverlayBuffer[i] = 0;
                    }
                }
                if (GravityBMP != null) // to avoid the display of the RVBA buffer at start
                {
                    // GravityBMP is cleared to transparent. Only the GDI path assigns it to
                    // PictureBox1, because DirectX receives its overlay through ImageOverlay.
                    System.Drawing.Graphics GravityGraph = System.Drawing.Graphics.FromImage(GravityBMP);
                    GravityGraph.Clear(Color.Transparent);
                    if (!DirectX) PictureBox1.Image = GravityBMP;
                }

                if (TraceOn == true)
                {
                    m_WriteTracefile("Overlay buffers initiated");
                }
                // If the reticle is enabled, it is redrawn after the clearing above.
                if (reticleToolStripMenuItem.Checked) m_UpdateReticle();

            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " init overlay buffers");
            }
        }
        /// <summary>
        /// Zeroes every byte of OverlayBuffer. No bitmap is touched, so the change appears only on
        /// the next copy into GravityBMP or FocusBMP1. Exceptions go to ShowException.
        /// </summary>
        private void m_EraseOverlayBuffer()
        {
            try
            {
                for (int i = 0; i < OverlayBuffer.Length; i++)
                {
                    OverlayBuffer[i] = 0;
                }
            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " Erase overlay buffer");
            }
        }
        #endregion

        #region full screen preview

        /// <summary>
        /// Opens the full-screen form and letterboxes the stream inside it, keeping the camera's
        /// aspect ratio.
        /// </summary>
        private void Full_Screen_Button_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing happens while a trigger is in progress.
                if (!TriggerInProgress)
                {
                    // Streaming is switched on and the zoom is forced to 100% before showing, so
                    // the preview runs at native scale.
                    if (!Stream_Preview_Checkbox.Checked) Stream_Preview_Checkbox.Checked = true;
                    if (Zoom != 1.0f) Zoom100_Menu_Click(sender, e);
                    if (TraceOn == true)
                    {
                        m_WriteTracefile("Full screen mode");
                    }
                    // FS is shown before the sizing, because the code below reads FS.Width and
                    // FS.Height.
                    FS.Show();

                    // calcul size of full screen stream preview
                    float ratio = (float)FS.Width / (float)FS.Height;
                    // Example: on a 1920x1080 screen the ratio is 1.778, and a 1280x1024 camera
                    // gives a vratio of 1.25. This takes the else branch: width 1350, height 1080,
                    // x offset (1920-1350)/2 = 285.
                    float vratio = (float)Cameras.a_CameraParameters.Width / (float)Cameras.a_CameraParameters.Height;
                    // A frame wider than the screen fills the width and is centred vertically.
                    // Otherwise it fills the height and is centred horizontally.
                    if (vratio > ratio)
                    {
                        FS.FullScreen_PictureBox.Width = FS.Width;
                        FS.FullScreen_PictureBox.Height = (int)((float)FS.Width / vratio);
                        FS.FullScreen_PictureBox.Location = new System.Drawing.Point(
                            0,
                            (int)(((float)FS.Height - (float)FS.FullScreen_PictureBox.Height) / 2));
                    }
                    else
                    {
                        FS.FullScreen_PictureBox.Width = (int)((float)FS.Height * vratio);
                        FS.FullScreen_PictureBox.Height = FS.Height;
                        FS.FullScreen_PictureBox.Location = new System.Drawing.Point(
                            (int)(((float)FS.Width - (float)FS.FullScreen_PictureBox.Width) / 2),
                            0);
                    }
                    // FullScreenInProgress stays true until OnFullfScreenHideWindow_EventCallback
                    // clears it.
                    FullScreenInProgress = true;
                }
            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " Full screen");
            }
        }
        /// <summary>
        /// Runs when the full-screen window is hidden. It clears the flag set by
        /// Full_Screen_Button_Click.
        /// </summary>
        private void OnFullfScreenHideWindow_EventCallback()
        {
            FullScreenInProgress = false;
            if (TraceOn == true)
            {
                m_WriteTracefile("Full screen off");
            }
        }
        #endregion

        #region trace file
        /// <summary>
        /// Appends one timestamped line to TraceFile. Any exception, including a null or closed
        /// TraceFile, is swallowed, so tracing never interrupts the caller.
        /// </summary>
        private void m_WriteTracefile(string trace)
        {
            try
            {
                // Time parts are not zero-padded. For example, 9:05:03.007 is written as
                // "9:5:3.7", followed by two spaces and the text.
                TraceFile.WriteLine(System.DateTime.Now.Hour.ToString() + ":" + System.DateTime.Now.Minute.ToString() + ":" + System.DateTime.Now.Second.ToString() + "." + System.DateTime.Now.Millisecond.ToString() + "  " + trace);
                // The file is flushed after each line, so every line is on disk as soon as this
                // call returns.
                TraceFile.Flush();
            }
            catch
            {
            }
        }
        #endregion

        #region: Camera Selection
        /// <summary>
        /// Opens the camera selector as a modal dialog and then reloads the settings.
        /// </summary>
        private void CameraSelection_Button_Click(object sender, EventArgs e)
        {
            CameraSelectorWindow CSW = new CameraSelectorWindow();
            CSW.ShowDialog();
            // ShowDialog blocks until the selector closes, so the INI file is read only after any
            // change made in it.
            m_ReadIni();
            if (Stream_Preview_Checkbox.Checked)
            {
                m_InitOverlayBuffer();
            }
        }
        #endregion
        #region: Bit extraction

        /// <summary>
        /// Returns count bits of b starting at bit offset. For example, b=180 (10110100), offset 2
        /// and count 3: 180&gt;&gt;2 = 45, and 45&amp;7 = 5.
        /// </summary>
        private static int GetBits(byte b, int offset, int count)
        {
            return (b >> offset) & ((1 << count) - 1);
        }
        #endregion

        #region Methods to convert SYSTEM time
        /// <summary>
        /// Returns milliseconds since midnight and stores the time it read in M2. The hour
        /// assignment replaces the day-based value, then the minute, second and millisecond terms
        /// are added. For example, 13:05:02.250 gives 46800000+300000+2000+250 = 47102250.
        /// </summary>
        private long ConverSysTime()
        {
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
        /// <summary>
        /// Same computation as ConverSysTime, but the time read is stored in M1. The difference
        /// between an M2-based value and an M1-based value is a gap in milliseconds.
        /// </summary>
        private long ConverSysTimeSave()
        {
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
        /// Same millisecond-since-midnight value for the current time, without storing the DateTime
        /// in any field.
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
        /// Same millisecond-since-midnight value, computed for a given DateTime instead of the
        /// current time.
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
        #region dark frame
        /// <summary>
        /// Sizes the dark accumulator: one int per pixel for Mono8, and two per pixel for any other
        /// pixel format. This must run before m_Darkframe adds into it.
        /// </summary>
        private void m_CreateDarkFrameBuffer()
        {
            if (Cameras.a_CameraParameters.PixelFormat == "Mono8")
            {
                darkframe = new int[Cameras.a_CameraParameters.Width * Cameras.a_CameraParameters.Height];
            }
            else
            {
                darkframe = new int[Cameras.a_CameraParameters.Width * Cameras.a_CameraParameters.Height * 2];
            }
        }
        /// <summary>
        /// Adds one frame into darkframe. When Darkmaxcount frames have been added, it turns the
        /// sums into averages and marks the dark frame as ready.
        /// </summary>
        private void m_Darkframe(Byte[] buffer)
        {
            try
            {
                // Frames that arrive after the count has been reached are ignored.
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
                            // Two bytes form one little-endian 16-bit value. For example, bytes
                            // 0x34 and 0x12 give 0x12*256+0x34 = 4660.
                            darkframe[i] = (darkframe[i] + (int)((int)(buffer[2 * i + 1]) * 256 + (int)(buffer[2 * i])));
                        }
                    }
                    Darkcount++;
                    DarkFrameCount_Label.Text = Darkcount.ToString();
                    if (TraceOn == true)
                    {
                        m_WriteTracefile("Dark frame acquired : " + Darkcount.ToString());
                    }
                    // On the last frame every sum is divided by Darkmaxcount with integer
                    // division. For example, 10 frames summing to 257 give 25.
                    if (Darkcount == Darkmaxcount)
                    {
                        for (int i = 0; i < buffer.Length; i++)
                        {
                            darkframe[i] = darkframe[i] / Darkmaxcount;
                        }
                        // Darkcount returns to zero and Darkexists is set, so the next click on
                        // darkframe_button discards this dark frame.
                        Darkinprogress = false;
                        Darkcount = 0;
                        Darkexists = true;

                        // Acquisition is stopped here only when the preview was off, because
                        // darkframe_button_Click started ContinuousShot itself.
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
        /// <summary>
        /// Toggles the dark frame. If one exists, it is dropped and the button resets. Otherwise
        /// acquisition is restarted for a new accumulation.
        /// </summary>
        private void darkframe_button_Click(object sender, EventArgs e)
        {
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
                // After stopping the stream, the wait is ExposureTimeAbs/1000 + 100 ms, which lets
                // the last exposure end. For example, 50000 gives 150 ms.
                if (Stream_Preview_Checkbox.Checked) Stop();
                System.Threading.Thread.Sleep(
                    (int)(((double)Cameras.a_CameraParameters.ExposureTimeAbs / 1000.0) + 100));
                    // The modal message blocks until the user confirms the lens is covered. Only
                    // then does ContinuousShot start and Darkinprogress become true.
                    MessageBox.Show("Cover camera lens or sensor");
                    ContinuousShot();
                    DarkFrameCount_Label.Text = "Exposing";
                    Darkinprogress = true;
            }

        }
        #endregion
        #region:Init Detection parameters
        /// <summary>
        /// Clears the save-rate and saved-image labels and sets the elapsed-time label back to "0".
        /// </summary>
        private void m_InitTimeDisplay()
        {
            SaveFPS_Label.Text = "";
            FreeRunElapsedTime_Label.Text = "0";
            FreerunImagesSaved_Label.Text = "";
        }
        #endregion
        #region focus
        /// <summary>
        /// Runs one focus pass over a frame and marks the overlay. In histogram mode (FocusMode
        /// true) it sums local gradients. In entropy mode it counts pixels that changed since the
        /// previous frame. Every few passes it draws the result into FocusBMP1.
        /// </summary>
        private void m_Focus(Byte[] buffer)
        {
            try
            {
                // A pass runs only while FlagNextImageReady is false. The end of the pass sets it
                // true, so further calls do nothing until something clears it.
                if (!FlagNextImageReady)
                {

                    int SlopesSum = 0;
                    pad = 1;
                    int diff = 0;
                    long sl1;

                    // When Bandwidth is above Perf_Threshold in histogram mode, every second pixel
                    // is sampled to halve the work.
                    if (Bandwidth > Perf_Threshold && FocusMode) pad = 2;
                    try
                    {
                        // The loop starts one row and one pixel in and ends one row before the
                        // end, so sl1 - Width and sl1 + 1 stay inside the buffer.
                        for (sl1 = 1 + Cameras.a_CameraParameters.Width; sl1 < buffer.Length - Cameras.a_CameraParameters.Width; sl1 += pad)
                        {
                            if (FocusMode)
                            {
                                OverlayBuffer[sl1 * 4 - 1] = 255;
                                // The gradient is the larger difference to the pixel above and to
                                // the pixel on the right. For example, 100 against 90 above and
                                // 130 to the right gives max(10,30) = 30.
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
                                // The difference is taken against the value kept from the previous
                                // pass, and then that value is replaced. The comparison is always
                                // between consecutive passes.
                                int temp = Math.Abs(buffer[sl1] - oldbuffer[sl1]);
                                oldbuffer[sl1] = buffer[sl1];
                                // numérical
                                if (temp > Focus_Seuil)
                                {
                                    // In entropy mode each changed pixel adds 1, so the sum counts
                                    // pixels and not the size of the change.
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


                    // The first four passes only accumulate SlopesSum. The next pass clears and
                    // redraws the graph from the accumulated total.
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
                            FocusGraph.Clear(Color.Transparent);
                            FocusGraphZoom.Clear(Color.Transparent);

                        }
                        catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus analysis : Graphics clear"); }
                        // View threshold
                        if (ViewThresholdChecked == true)
                        {
                            // FocusBMP1 is locked while OverlayBuffer is copied into its pixel
                            // memory, so the threshold marks appear on it.
                            lock (FocusBMP1)
                            {
                                try
                                {
                                BitmapData FocusBMP1Lock = FocusBMP1.LockBits(new Rectangle(0, 0,
                                FocusBMP1.Width,
                                FocusBMP1.Height),
                                ImageLockMode.ReadWrite, FocusBMP1.PixelFormat);
                                IntPtr Scan0 = FocusBMP1Lock.Scan0;
                                // Stride*Height bytes are copied, so OverlayBuffer must be at
                                // least that long.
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
                                // The four-pass total is divided by 3, and FocusMax keeps the
                                // largest such value seen since the last reset.
                                SlopesSum = focusmaximage / 3;
                                if (SlopesSum > FocusMax)
                                {
                                    FocusMax = SlopesSum;
                                }
                                // Bar height is Height*(value/FocusMax)^4, which makes changes
                                // near the peak stand out. For example, a ratio of 0.8 on a
                                // 100-pixel bitmap gives a 41-pixel bar.
                                FocusGraph.FillRectangle(BrushFocus, 0, 0, 20, (float)((double)FocusBMP1.Height * System.Math.Pow((double)SlopesSum / (double)FocusMax, 4)));
                                // Only histogram mode resets the index. In entropy mode it stays
                                // at 4, so every later pass takes this drawing branch.
                                FocusMaximageindex = 0;
                            }
                            catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus analysis : fill rectangle"); }
                        }
                        // Entropie mode
                        if (FocusMode == false)
                        {
                            try
                            {
                                // Entropy mode writes the raw count of changed pixels as text at
                                // (50,50).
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
                                // In GDI mode with a zoom other than 1, FocusBMP1 is scaled into
                                // FocusBMPZoom1 at the box size with nearest-neighbour sampling,
                                // so marked pixels stay sharp.
                                Graphics FocusGraphZoom = Graphics.FromImage(FocusBMPZoom1);
                                FocusGraphZoom.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                                FocusGraphZoom.DrawImage(FocusBMP1, 0, 0, PictureBox.Width, PictureBox.Height);
                                FocusGraphZoom.Dispose();
                            }
                            catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus analysis : Resize Zoom != 1"); }
                        }
                        // The accumulator restarts after each draw.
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

        /// <summary>
        /// Moves the gradient or change threshold to the trackbar value. FocusMax is reset so that
        /// the bar scale is rebuilt from the new sums.
        /// </summary>
        private void FocusSensitivity_trackbar_Scroll(object sender, EventArgs e)
        {
            Focus_Seuil = FocusSensitivity_trackbar.Value;
            FocusMax = 0;
            if (TraceOn == true)
            {
                m_WriteTracefile("Focus sensitivity changed : " + Focus_Seuil.ToString());
            }
        }

        /// <summary>
        /// Starts or stops the focus thread and switches the overlay and controls to match.
        /// </summary>
        private void Focus_Checkbox_CheckedChanged(object sender, EventArgs e)
        {

            if (Focus_Checkbox.Checked == false)
            {
                // The flag is cleared before Join so the thread's loop can end. Join can block the
                // UI for up to the one-second wait plus one m_Focus pass.
                FocusInProgress = false;
                FocusThread.Join();
                FocusMaximageindex = 0;
                focusmaximage = 0;
                FocusMax = 0;
                // The overlay is cleared to transparent and hidden on both display paths.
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
                // A fresh AutoEvent is created before the thread starts, because the thread waits
                // on it from its first loop.
                AutoEvent = new System.Threading.AutoResetEvent(false);
                m_Disable_Acquisition_Controls();
                // Bitmaps are initialised before the thread creates its Graphics objects from
                // FocusBMP1 and FocusBMPZoom1.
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

            // The entropy handler runs on both paths, so FocusMode and the acquisition controls
            // match the current checkboxes.
            EntropyFocusMode_Checkbox_CheckedChanged(sender, e);
        }
        /// <summary>
        /// Chooses entropy mode (FocusMode false, controls enabled) or histogram mode (FocusMode
        /// true, controls disabled).
        /// </summary>
        private void EntropyFocusMode_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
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
            // When focusing is off, the controls end up enabled whatever mode is chosen.
            if (!Focus_Checkbox.Checked) m_enable_Acquisition_Controls();
        }

        /// <summary>
        /// Body of the focus thread. It owns FocusGraph and FocusGraphZoom for its lifetime and
        /// runs m_Focus on image.Buffer until FocusInProgress is cleared.
        /// </summary>
        private void m_FocusThread()
        {
            try
            {
                // oldbuffer starts all zero, so the first entropy pass compares against zeros.
                oldbuffer = new byte[image.Buffer.Length];
                FocusGraph = System.Drawing.Graphics.FromImage(FocusBMP1);
                FocusGraphZoom = System.Drawing.Graphics.FromImage(FocusBMPZoom1);
                while (FocusInProgress)
                {
                    // WaitOne returns when signalled or after 1000 ms, so the loop rechecks
                    // FocusInProgress at least about once per second.
                    AutoEvent.WaitOne(1000);
                    try
                    {
                        m_Focus(image.Buffer);
                    }
                    catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus thread loop"); }
                }
                // The Graphics objects are disposed only after the loop ends, so m_Focus never
                // draws with a disposed one.
                FocusGraph.Dispose();
                FocusGraphZoom.Dispose();
            }
            catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Focus thread"); }
        }

        /// <summary>
        /// When checked, the overlay is cleared and shown. The flag is read by m_Focus to decide
        /// whether to copy OverlayBuffer into FocusBMP1.
        /// </summary>
        private void Focus_Threshold_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            if (Focus_Threshold_Checkbox.Checked == true)
            {
                m_InitOverlayBuffer();
                PictureBox1.Visible = true;
            }
            ViewThresholdChecked = Focus_Threshold_Checkbox.Checked;
        }

        /// <summary>
        /// Loops without waiting while ImageStackingEnabled is true, and stacks once whenever the
        /// stack is full and not yet stacked.
        /// </summary>
        private void m_ImageStackThread()
        {
            try
            {
                while (ImageStackingEnabled)
                {
                    // stack if not done and if full
                    if (!ImageStacking.ImageIsStacked && ImageStacking.StackFull)
                    {
                        // ImageIsStacked is set after stacking, so each full stack is processed
                        // only once.
                        ImageStacking.m_StackingStackImages();
                        ImageStacking.ImageIsStacked = true;
                    }
                }
            }
            catch (Exception exc) { ShowException(exc, Cameras.GetLastErrorMessage() + " Image stack thread"); }
        }
        /// <summary>
        /// Each running mode is stopped through its own stop handler with null arguments, and then
        /// the preview is switched off.
        /// </summary>
        private void m_StopAllTriggers()
        {
            // stop triggered CCD, otherwise it may conflict when saving images
            if (TimedInProgress) Timed_Stop_Button_Click(null, null);
            if (DetectionInProgress) DetectionStop_Button_Click(null, null);
            if (GravityInProgress) GravityStop_Button_Click(null, null);
            if (EntropyInProgress) EntropyStop_Button_Click(null, null);
            if (PhotometryInProgress) Photometry_Stop_Button_Click_1(null, null);
            Stream_Preview_Checkbox.Checked = false;
        }

        #endregion

        #region Linear horizontal probe analysis
        /// <summary>
        /// Turns the line and column probe on or off. The reticle menu item is forced on so that
        /// the probe lines can be drawn.
        /// </summary>
        private void LineAnalysis_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            ShowHorizontalLine = LineAnalysis_checkBox.Checked;
            reticleToolStripMenuItem.Checked = true;
            m_UpdateReticle();

            if (!LineAnalysis_checkBox.Checked)
            {
                m_UpdateReticle();
            }


        }
        #endregion

        #region Histogram computation

        /// <summary>
        /// Builds a 256-bin histogram over the analysis window. It also sets MinHisto, MaxHisto,
        /// the median and HighPixels, marks out-of-range pixels in the overlay, and fills the line
        /// and column probes.
        /// </summary>
        private int[] m_FillHistogram(byte[] buffer)
        {
            
            int Count = 0;
            pad = 1;
            bool MedianTaken = false;
            Histogram = new int[256];
            MinHisto = 0;
            MaxHisto = 255;
            HistoValeurMax = 0;
            int bufferLength = buffer.GetLength(0);

            // Every fourth pixel is sampled under high bandwidth, but only when no analysis window
            // is set.
            if (Bandwidth > Perf_Threshold && !TAOI)
            {
               
                pad = 4;
            }
            // calcule de l'histogramme
            TAOIcount = 0;
            try
            {

                // The loop runs from the window's first pixel up to TAOMax. With the defaults from
                // m_ResizePictureBox this covers the whole frame.
                for (int pl = (int)(TAIOX + (TAOIY) * Cameras.a_CameraParameters.Width); pl < TAOMax; pl += pad)
                {
                    Histogram[((int)buffer[pl])]++;
                    
                    if (Histogram[((int)buffer[pl])] > HistoValeurMax) HistoValeurMax = Histogram[((int)buffer[pl])];

                    // With min/max view on, each sampled pixel gets its fourth overlay byte set.
                    // Pixels outside DetectionMin..DetectionMax keep it set and have their second
                    // byte set to 255, and pixels inside have both zeroed.
                    if (Detection_ViewMinMax_Checkbox.Checked && DisplayBool)//by default this map is transparent
                    {
                        OverlayBuffer[(pl + 1) * 4 - 1] = 255;
                        if (buffer[pl] > DetectionMax || buffer[pl] < DetectionMin)
                        {
                            OverlayBuffer[(pl + 1) * 4 - 3] = 255; //red
                            
                            OverlayBuffer[(pl + 1) * 4 - 1] = 255; //opacity
                        }
                        else
                        {
                            OverlayBuffer[(pl + 1) * 4 - 3] = 0; //red
                          
                            OverlayBuffer[(pl + 1) * 4 - 1] = 0; //opacity
                        }
                       
                    }
                    // After TAOIWidth samples the index jumps by TAOIStride, which skips the
                    // pixels outside the window on that row.
                    TAOIcount++;
                    if (TAOIcount > TAOIWidth - 1)
                    {
                        pl = (pl + TAOIStride);
                        TAOIcount = 0;
                    }
                }
                // MinHisto becomes the first nonzero bin. MaxHisto becomes the first empty bin
                // after the last nonzero one, or stays 255. For example, bins 10..50 and 80..90
                // filled give a minimum of 10 and a maximum of 91.
                for (int i = 0; i < 256; i++)
                {
                    //// min value
                    if (MinHisto == 0 && Histogram[i] != 0)
                    {
                        MinHisto = i;
                    }
                    // max value, if no further pixels, calculation is stopped
                    if (MinHisto != 0 && Histogram[i] == 0 && MaxHisto == (255))
                    {
                        MaxHisto = i;
                    }
                    // eventuellement, s'il n'y a plus de pixels, on réinitialise le calcul max
                    if (MaxHisto != (255) && Histogram[i] != 0)
                    {
                        MaxHisto = (255);
                    }
                    Count = Count + Histogram[i];
                    // The median is the first bin where the running count passes
                    // Width*Height/(2*pad). For example, 640x480 at pad 1 needs more than 153600
                    // pixels.
                    if (Count > (Cameras.a_CameraParameters.Width * Cameras.a_CameraParameters.Height / (2 * pad)) && !MedianTaken)
                    {
                        Histomediane = i;
                        MedianTaken = true;
                    }
                }
                // HighPixels is the count of saturated pixels, value 255.
                HighPixels = Histogram[255];
                MedianHisto_Label.Text = Histomediane.ToString();
                MinHisto_Label.Text = MinHisto.ToString();
                MaxHisto_Label.Text = MaxHisto.ToString();

                // line and column analysis
                if (ShowHorizontalLine)
                {

                    // Copies row LinescanLine into Linescan, using AOI_X as the row length.
                    int iterations = (int)(LinescanLine * Cameras.a_CameraParameters.AOI_X);
                    for (int i = 0; i < Cameras.a_CameraParameters.AOI_X; i++)
                    {
                        Linescan[i] = buffer[i + iterations];
                    }
                    int colscaniter = 0;
                    // Copies column Columnscanline into Columnscan by stepping one row at a time.
                    for (int colscanit = Columnscanline; colscanit < (Cameras.a_CameraParameters.AOI_Y * Cameras.a_CameraParameters.AOI_X); colscanit += (int)Cameras.a_CameraParameters.AOI_X)
                    {
                        Columnscan[colscaniter] = buffer[colscanit];
                        colscaniter++;
                    }
                    // The probe value is the pixel where the chosen line and column cross.
                    ProbeValue = buffer[LinescanLine * Cameras.a_CameraParameters.AOI_X + Columnscanline];
                    Probe_label.Text = (Columnscanline).ToString() + " / " + (LinescanLine).ToString() + " : " + ProbeValue.ToString();

                    m_UpdateReticle();
                }

                // The overlay is copied into a cleared GravityBMP so that only this pass's marks
                // are shown.
                if (Detection_ViewMinMax_Checkbox.Checked && DisplayBool) //by default this map is transparent
                {
                    Graphics GravityGraph = System.Drawing.Graphics.FromImage(GravityBMP);
                    GravityGraph.Clear(Color.Transparent);
                    Graphics GravityGraphZoom = System.Drawing.Graphics.FromImage(GravityBMPZoom);
                    GravityGraphZoom.Clear(Color.Transparent);
                    BitmapData GravityBMPLock = GravityBMP.LockBits(new Rectangle(0, 0,
                    GravityBMP.Width,
                    GravityBMP.Height),
                    ImageLockMode.ReadWrite, GravityBMP.PixelFormat);
                    IntPtr Scan0 = GravityBMPLock.Scan0;
                    System.Runtime.InteropServices.Marshal.Copy(OverlayBuffer, 0, Scan0, GravityBMPLock.Stride * GravityBMP.Height);
                    GravityBMP.UnlockBits(GravityBMPLock);
                    // resize graph and display

                    if (!DirectX)
                    {
                        // In GDI mode with zoom, GravityBMP is scaled into GravityBMPZoom with
                        // nearest-neighbour sampling. At zoom 1 it is shown directly.
                        if (Zoom != 1.0f)  // AVT + directx created picturebox are split from the class, no need to resize bitmap now
                        {
                            Graphics GravityGraphZoom1 = Graphics.FromImage(GravityBMPZoom);
                            GravityGraphZoom1.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                            GravityGraphZoom1.DrawImage(GravityBMP, 0, 0, PictureBox.Width, PictureBox.Height);
                            GravityGraphZoom1.Dispose();
                            PictureBox1.Image = GravityBMPZoom;
                        }
                        else
                        {
                            PictureBox1.Image = GravityBMP;
                        }
                    }
                    else
                    {
                        // DirectX receives the unscaled GravityBMP as its overlay.
                        PictureBoxDx.DisplayOverlay = true;
                        PictureBoxDx.ImageOverlay = GravityBMP;
                    }

                }
                if (TraceOn == true)
                {
                    m_WriteTracefile("Histogram done : " + MinHisto.ToString() + "/" + Histomediane.ToString() + "/" + MaxHisto.ToString());
                }


                // The returned array is the same one stored in the Histogram field. If an
                // exception occurs, null is returned instead.
                return Histogram;
            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " Histogram");
            }
            return null;
        }
        // to display histogram
        private void m_CreateHistogramBitmap(int[] Histogram)
        {
            try
            {
                // Draws into HistoBMP one vertical line per bin on a 100-pixel scale, then the
                // marker lines.
                Graphics HistoGraph = System.Drawing.Graphics.FromImage(HistoBMP);
                //Cadre
                Rectangle rec = new Rectangle(0, 0, 258, 100);
                SolidBrush sb = new SolidBrush(Color.LightGray);
                HistoGraph.Clear(Color.LightGray);
                // Log mode height is (ln(h+1)/ln(max+1))^2*100. For example, h = 99 with a maximum
                // of 9999 gives 0.5² = 25 pixels.
                if (HistogramLogMode)
                {
                    for (int plop = 0; plop < 256; plop++)
                    {
                        HistoGraph.DrawLine(
                            pen1, plop, (float)(100 - (System.Math.Pow((System.Math.Log(((double)(Histogram[plop] + 1)))) / ((System.Math.Log((double)HistoValeurMax + 1))), 2) * 100)), plop, 100);
                    }
                }
                else
                {
                    for (int plop = 0; plop < 256; plop++)
                    {
                        // Linear mode height is h/HistoValeurMax*100, so the tallest bin reaches
                        // the top.
                        HistoGraph.DrawLine(
                        pen1, plop, 100 - (float)Histogram[plop] / ((float)HistoValeurMax) * 100, plop, 100);
                    }
                }
                // MinHisto and MaxHisto are drawn with pen2 and the median with pen3, at their bin
                // positions.
                HistoGraph.DrawLine(pen2, MinHisto, 0, MinHisto, 100);
                HistoGraph.DrawLine(pen2, MaxHisto, 0, MaxHisto, 100);
                HistoGraph.DrawLine(pen3, Histomediane, 0, Histomediane, 100);

                Histogram_PictureBox.Image = HistoBMP;
            }
            catch (Exception exc)
            {
                ShowException(exc, Cameras.GetLastErrorMessage() + " Create Histogram bitmaps");
            }
        }



        /// <summary>
        /// Zeroes all 256 bins of DetectionReferenceHistogram and, for each bin, every one of the
        /// DetectionReferenceImageMax per-image counts.
        /// </summary>
        private void m_InitReferenceHistogram()
        {
            for (int i = 0; i < 256; i++)
            {
                for (int j = 0; j < DetectionReferenceImageMax; j++)
                {
                    DetectionReferenceImageHistograms[i, j] = 0;
                }
                DetectionReferenceHistogram[i] = 0;
            }
            if (TraceOn == true) m_WriteTracefile("Reference histogram flushed");
        }
        #endregion

    }


}
