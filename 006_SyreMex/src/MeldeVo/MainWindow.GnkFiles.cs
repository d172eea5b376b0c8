/*
 * Turns a loaded GNK recording, held in the shared GNK object, into outputs. It writes one TIFF
 * per frame, a timestamp text log or a GPX track, each written beside the source file. It also
 * draws the row and column intensity profile overlay and handles mouse selection on the display.
 * Long runs update GNKRepartitionInprogressIndex while m_GNKrepartitionWaitingBar, started on its
 * own thread, polls that counter to move a trackbar. Left-drag selects a rectangle. On release it
 * becomes an AOI or TAOI in the first two tabs or a ruler measurement otherwise. Any other button
 * moves the probe line and column used by the overlay.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using System.Threading;
using System.IO;
using SlimDX.Windows;
using System.Drawing.Imaging;
using BitMiracle.LibTiff.Classic;

namespace MeldeVo
{
    // Main Window Class
    // Display Solnovo VideoFeed and reticle, AOI and TAOI sets
    // Offline processing for GNK files, Tiff saving, Dark and gravity recovery

    public partial class MainWindow : Form
    {
        // Read GNK file, dump frames to Tiff files


        #region GNK File GUI
        void m_GNKConvertToTIFF()
        {
            // Folder that receives the TIFFs: the GNK path with its last four characters (the
            // extension) removed, so "run1.gnk" gives the folder "run1".
            string base_Path;
            // Per-frame file-name suffix built from the frame's own timestamp, so files sort by
            // capture time rather than by index.
            string TimeStamp;

            // Any failure while reading or saving a frame ends the whole run and is reported
            // through ShowException; frames already written stay on disk.
            try
            {
                // Creation d'un répertoire
                base_Path = NomDeFichier.Substring(0, NomDeFichier.Length - 4);
                // Creation errors are swallowed here, so a folder that could not be made only
                // surfaces later, as an exception from the first TIFF save.
                if (!System.IO.Directory.Exists(base_Path))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(base_Path);
                    }
                    catch
                    {
                     
                    }
                }
                // Every UI update in this method checks InvokeRequired, so it can run on a worker
                // thread as well as on the UI thread.
                if (TraceOn == true)
                {
                    m_WriteTracefile("Tiff directory created");
                }

                // Transcoding loop
                for (int i = 0; i < GNK.FrameCount; i++)
                    {
                        // Display progress bar
                        if (GNKProgressBar.InvokeRequired)
                            GNKProgressBar.BeginInvoke((MethodInvoker)(() => GNKProgressBar.Value = i));
                        else
                            GNKProgressBar.Value = i;
                        // Image File Name
                        GNK.m_ReadFrameTimeStamp(i);
                        // Fields are concatenated without zero padding: hour 9, minute 5, second
                        // 3, millisecond 7 give "...-9h5m3s7". Two frames whose timestamps agree
                        // to the millisecond produce the same name, and the later frame overwrites
                        // the earlier file.
                        TimeStamp = GNK.m_timestamp.Year + "-" + GNK.m_timestamp.Month + "-" + GNK.m_timestamp.Day +
                            "-" + GNK.m_timestamp.Hour + "h" + GNK.m_timestamp.Minute +
                            "m" + GNK.m_timestamp.Second + "s" + GNK.m_timestamp.millisecond;

                        // The override is written back into GNK.Pixel_Depth, so after the first
                        // frame the recording stays reported as Mono12 for the rest of the loop
                        // and for any later use of GNK.
                        if (GNK.Pixel_Depth == "Mono16" && ForceMono12_Checkbox.Checked == true) 
                        {
                            GNK.Pixel_Depth = "Mono12";
                        }

                        // Only these four exact texts produce a file; a frame whose Pixel_Depth
                        // matches none of them is skipped with no error.
                        switch (GNK.Pixel_Depth)
                        {
                            // The label text includes a trailing space, so only a Pixel_Depth with
                            // that exact six-character text selects the 8-bit path.
                            case "Mono8 ":
                                // 8-bit frames are first turned into m_bitmap and saved from that
                                // bitmap. The deeper formats below pass the raw frame bytes
                                // straight to the matching TIFF writer.
                                m_CreateBitmapFromBuffer(GNK.m_ReadFrame(i), (int)GNK.Width, (int)GNK.Height, false);
                                FichierTiff.Sauvegarde_Image_Tiff(base_Path + "\\TIFF_Image_" + (TimeStamp) + ".TIFF", m_bitmap, "Mono8");
                                break;
                            // Width and Height are cast to int for every writer; each call reads
                            // the frame again from GNK.
                            case "Mono12":
                                FichierTiff.Sauvegarde_Image_Tiff12(base_Path + "\\TIFF_Image_" + (TimeStamp) + ".TIFF", GNK.m_ReadFrame(i), (int)GNK.Width, (int)GNK.Height);
                                break;
                            case "Mono14":
                                FichierTiff.Sauvegarde_Image_Tiff14(base_Path + "\\TIFF_Image_" + (TimeStamp) + ".TIFF", GNK.m_ReadFrame(i), (int)GNK.Width, (int)GNK.Height);
                                break;
                            case "Mono16":
                                FichierTiff.Sauvegarde_Image_Tiff16(base_Path + "\\TIFF_Image_" + (TimeStamp) + ".TIFF", GNK.m_ReadFrame(i), (int)GNK.Width, (int)GNK.Height);
                                break;
                           }
               } 
                // Update User Interface (invoke from thread)
                if (GNKProgressBar.InvokeRequired)
                    GNKProgressBar.BeginInvoke((MethodInvoker)(() => { GNKProgressBar.Visible = false; GNKProgressBar.Minimum = 0; GNKProgressBar.Maximum = GNK.FrameCount; }));
                else
                {
                    // The progress bar is hidden and its range reset to the full frame count,
                    // ready for the next long operation.
                    GNKProgressBar.Visible = false;
                    GNKProgressBar.Minimum = 0;
                    GNKProgressBar.Maximum = GNK.FrameCount;
                }
                // The GNK controls are re-enabled one by one, each marshalled to its own control's
                // thread when needed.
                if (GNKSaveToTiff_Button.InvokeRequired)
                    GNKSaveToTiff_Button.BeginInvoke((MethodInvoker)(() => GNKSaveToTiff_Button.Enabled = true));
                else
                    GNKSaveToTiff_Button.Enabled = true;

                // Re-enables timestamp extraction.
                if (GNKExtractTimeStamps_Button.InvokeRequired)
                    GNKExtractTimeStamps_Button.BeginInvoke((MethodInvoker)(() => GNKExtractTimeStamps_Button.Enabled = true));
                else
                    GNKExtractTimeStamps_Button.Enabled = true;

                // Re-enables resync.
                if (DCD_Resync_Button.InvokeRequired)
                    DCD_Resync_Button.BeginInvoke((MethodInvoker)(() => DCD_Resync_Button.Enabled = true));
                else
                    DCD_Resync_Button.Enabled = true;


                // Opening another GNK file is allowed again only after the conversion loop has
                // finished.
                if (Opengnk_Button.InvokeRequired)
                    Opengnk_Button.BeginInvoke((MethodInvoker)(() => Opengnk_Button.Enabled = true));
                else
                    Opengnk_Button.Enabled = true;
            }
            catch (Exception ex)
            {
                // The camera's last error text is prefixed to the message, even though this path
                // reads a file.
                ShowException(ex, Cameras.GetLastErrorMessage() + " GNK convert to tiff");
            }
        }

        /// <summary>
        /// Runs on its own thread and shows progress for work that the UI thread does
        /// synchronously. It waits on the shared counter GNKRepartitionInprogressIndex.
        /// </summary>
        void m_GNKrepartitionWaitingBar()
        {
            // A new WaitBar per call; it is closed at the end of this method, so it never outlives
            // the operation it tracks.
            WaitBar Fenetre_Attente = new WaitBar();
            Fenetre_Attente.Show();
            Fenetre_Attente.FileAnalysis_Trackbar.Minimum = 0;
            // This window is created on the polling thread, which pumps its messages in the
            // polling loop below.
            Fenetre_Attente.FileAnalysis_Trackbar.Maximum = GNK.FrameCount;

            // Exits once the counter reaches FrameCount - 2. With 100 frames it stops at 98 or
            // more. The error paths set the counter to FrameCount so this loop also ends after a
            // failure.
            while (GNKRepartitionInprogressIndex < GNK.FrameCount - 2)
            {
                // Polls twice a second, so the trackbar can lag the real progress by up to half a
                // second.
                Thread.Sleep(500);
                Fenetre_Attente.FileAnalysis_Trackbar.Value = GNKRepartitionInprogressIndex;
                Application.DoEvents();
            }
            Fenetre_Attente.Close();
        }

        /// <summary>
        /// Puts the GNK panel back to its no-file state: it disables the GNK actions and blanks
        /// every descriptive label. Opengnk_Button is left as it is, so a file can still be opened.
        /// </summary>
        void m_GNKResetDisplay()
        {
            GNKRepartition_Checkbox.Enabled = false;
            GNKSaveToTiff_Button.Enabled = false;
            GNKBrowser_Trackbar.Enabled = false;
            DCD_Resync_Button.Enabled = false; 
            GNKExtractTimeStamps_Button.Enabled = false;
            GNKDuration_Label.Text = "";
            gnkFilename_label.Text = ""; 
            GNKFormat_label.Text = ""; 
            GNKHeight_Label.Text = ""; 
            GNKWidth_Label.Text = "";
        }

        /// <summary>
        /// Toggles the time-distribution (repartition) overlay. The first time it is checked, the
        /// overlay bitmap is built while the waiting bar runs on its own thread.
        /// </summary>
        void GNKRepartition_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The overlay picture box is resized to the zoomed image size before either
                // branch, so it lines up with the video display.
                PictureBox1.Width = (int)(GNK.Width * Zoom);
                PictureBox1.Height = (int)(GNK.Height * Zoom);

                if (GNKRepartition_Checkbox.Checked == true)
                {
                    // GNKRepartitionready gates the rebuild; while it is false, each check of the
                    // box starts a new build.
                    if (GNKRepartitionready == false)
                    // Start background thread
                    {
                        // The shared counter must be zeroed before the waiting-bar thread starts,
                        // or that thread could see a finished count and close at once.
                        GNKRepartitionInprogressIndex = 0;
                        GNKProgressBar.Minimum = 0;
                        GNKProgressBar.Maximum = GNK.FrameCount;
                        GNKSaveToTiff_Button.Enabled = false;
                        Opengnk_Button.Enabled = false;
                        DCD_Resync_Button.Enabled = false;
                        GNKExtractTimeStamps_Button.Enabled = false;
                        // GNKConvertToTiff is reused as the handle for whichever waiting-bar
                        // thread is running.
                        GNKConvertToTiff = new Thread(m_GNKrepartitionWaitingBar);
                        GNKConvertToTiff.Start();
                        // The bitmap is built synchronously on this thread from the range fin -
                        // debut starting at debut, while the other thread only reports progress.
                        GNKPrepareRepartitionBitmap(m_GNKTimerepartition(fin - debut, debut));
                    }
                    // The GDI path shows GravityBMP in PictureBox1; the DirectX path passes it to
                    // PictureBoxDx as an overlay.
                    if (DirectX == false)
                    {
                        PictureBox1.Visible = true;
                        if (Zoom != 1.0f)
                        {
                            // Repeated here because this block is the one that redraws the zoomed
                            // copy.
                            PictureBox1.Width = (int)(GNK.Width * Zoom);
                            PictureBox1.Height = (int)(GNK.Height * Zoom);

                            // Redraws the full GravityBMP scaled into GravityBMPZoom with bicubic
                            // filtering; the zoomed bitmap is cleared first so no earlier overlay
                            // shows through.
                            Graphics ZoomGraph = Graphics.FromImage(GravityBMPZoom);
                            ZoomGraph.Clear(Color.Transparent);
                            ZoomGraph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            ZoomGraph.DrawImage(GravityBMP, 0, 0, PictureBox1.Width, PictureBox1.Height);
                            // The Graphics is disposed before the bitmap is given to the picture
                            // box.
                            ZoomGraph.Dispose();
                            PictureBox1.Image = GravityBMPZoom;
                        }
                        else
                        {
                            // At zoom 1 the source bitmap is shown directly, with no copy.
                            PictureBox1.Image = GravityBMP;
                        }
                    }
                    else
                    {
                        // The DirectX display gets the unscaled GravityBMP.
                        PictureBoxDx.DisplayOverlay = true;
                        PictureBoxDx.ImageOverlay = GravityBMP;
                        // Invalidate forces the DirectX control to repaint with the new overlay.
                        PictureBoxDx.Invalidate();
                    }
                    // The buttons disabled above are enabled again here, after the synchronous
                    // build has returned.
                    GNKSaveToTiff_Button.Enabled = true;
                    Opengnk_Button.Enabled = true;
                    DCD_Resync_Button.Enabled = true;
                    GNKExtractTimeStamps_Button.Enabled = true;
                    
                }
                else
                {
                    // Unchecking only hides the overlay; the built bitmap and the ready flag are
                    // kept, so re-checking shows it again without rebuilding.
                    if (DirectX == false)
                    {
                        PictureBox1.Visible = false;
                    }
                    else
                    {
                        // The DirectX overlay is turned off and repainted rather than cleared.
                        PictureBoxDx.DisplayOverlay = false;
                        PictureBoxDx.Invalidate();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors during the build or display are reported with the camera's last error
                // text.
                ShowException(ex, Cameras.GetLastErrorMessage() + " GNK repartition processing");
            }
        }

        /// <summary>
        /// Writes one text line per frame with its raw tick value, its date and time fields and the
        /// tick difference from the previous frame.
        /// </summary>
        void m_GNKTimeStampExtract()
        {
            // Starts at 0, so frame 0's interframe gap equals its own full tick value. Later gaps
            // are true differences: ticks 1000000 then 1400000 give 400000.
            Int64 lastFrameTicks=0;
            if (TraceOn == true)
            {
                m_WriteTracefile("Time extract started");
            }
            try
            {
                // The output file is the GNK path with its extension replaced by
                // "_TimeStamps.txt"; an existing file of that name is overwritten.
                System.IO.StreamWriter Logfile = new System.IO.StreamWriter(NomDeFichier.Substring(0, NomDeFichier.Length - 4) + "_TimeStamps.txt");
                Logfile.WriteLine("GNK Time stamps data : " + NomDeFichier);
                Logfile.WriteLine("Total frames :" + GNK.FrameCount.ToString());
                Logfile.WriteLine("Duration : " + GNKDuration_Label.Text);
                // The header states the unit of the tick and gap values written below.
                Logfile.WriteLine("Scale : 100nS");
                for (int i = 0; i < GNK.FrameCount; i++)
                {
                    // m_ReadFrameTimeStamp fills GNK.m_timestamp, which is read right after, so
                    // the read must come before the line is built.
                    GNK.m_ReadFrameTimeStamp(i);
                    Logfile.WriteLine("Frame " + i.ToString() +
                                        " Time_stamp: " + GNK.m_timestamp.Ticks +
                                        " Date: " + GNK.m_timestamp.Day +
                                        " " + GNK.m_timestamp.Month +
                                        " " + GNK.m_timestamp.Year +
                                        " Time: " + GNK.m_timestamp.Hour +
                                        " " + GNK.m_timestamp.Minute +
                                        " " + GNK.m_timestamp.Second +
                                        " " + GNK.m_timestamp.millisecond +
                                        " Interframe_gap: " + (GNK.m_timestamp.Ticks - lastFrameTicks).ToString()
                    );
                    // Advances the shared counter polled by the waiting-bar thread; after all
                    // frames it equals FrameCount, which ends the poll loop.
                    GNKRepartitionInprogressIndex++;
                    lastFrameTicks = GNK.m_timestamp.Ticks;
                }
                // On an exception before this line, the writer is not closed here.
                Logfile.Close();
            }
            catch (Exception ex)
            {
                // Forcing the counter to FrameCount lets the waiting-bar thread leave its loop and
                // close its window after a failure.
                GNKRepartitionInprogressIndex = GNK.FrameCount;
                ShowException(ex, Cameras.GetLastErrorMessage() + " Time extraction GNK");
            }
                    
            // Written on both success and failure.
            if (TraceOn == true)
            {
                m_WriteTracefile("Time extract done");
            }
  
        }

        /// <summary>
        /// Timestamp extraction runs on the UI thread, so the panel is blocked until it finishes
        /// while the separate thread shows progress.
        /// </summary>
        void GNKExtractTimeStamps_Button_Click(object sender, EventArgs e)
        {
            // The counter is reset before the waiting-bar thread starts so it begins from zero.
            GNKRepartitionInprogressIndex = 0;
            GNKProgressBar.Minimum = 0;
            GNKProgressBar.Maximum = GNK.FrameCount;
            // The buttons that could start another GNK operation are disabled for the duration and
            // enabled again below.
            GNKSaveToTiff_Button.Enabled = false;
            DCD_Resync_Button.Enabled = false;
            Opengnk_Button.Enabled = false;
            // The progress window runs on its own thread and reads the counter that
            // m_GNKTimeStampExtract advances.
            GNKConvertToTiff = new Thread(m_GNKrepartitionWaitingBar);
            GNKConvertToTiff.Start();
            // Synchronous call; the buttons below are re-enabled only after it returns.
            m_GNKTimeStampExtract();
            GNKSaveToTiff_Button.Enabled = true;
            Opengnk_Button.Enabled = true;
            DCD_Resync_Button.Enabled = true;
        }

        #region gpx
        /// <summary>
        /// Exports the GPS positions stored with each frame as a GPX track named after the GNK
        /// file.
        /// </summary>
        void GPXExtract_Button_Click(object sender, EventArgs e)
        {
            try
            {
                if (TraceOn == true)
                {
                    m_WriteTracefile("GPX extract started");
                }


                // The progress range covers all frames even though fewer points are written.
                GNKProgressBar.Minimum = 0;
                GNKProgressBar.Maximum = GNK.FrameCount;
                GNKConvertToTiff = new Thread(m_GNKrepartitionWaitingBar);
                GNKConvertToTiff.Start();

                // Same base name as the GNK file with ".gpx" as the extension.
                gpx.CreateGPXFile(NomDeFichier.Substring(0, NomDeFichier.Length - 4) + ".gpx");
                // Frame 0 supplies only the header date and time; it is not added as a track
                // point.
                GNK.m_ReadFrameTimeStamp(0);
                gpx.AddGPXHeader(
                    NomDeFichier,
                    GNK.m_timestamp.Year,
                    GNK.m_timestamp.Month,
                    GNK.m_timestamp.Day,
                    GNK.m_timestamp.Hour,
                    GNK.m_timestamp.Minute,
                    GNK.m_timestamp.Second
                );
                // Every point below goes into a single segment.
                gpx.OpenGPXSegment(NomDeFichier);
                // Points come from frames 1 through FrameCount - 2. With 10 frames that is frames
                // 1 to 8, 8 points, and the counter rises by 8, which meets the waiting bar's
                // FrameCount - 2 exit.
                for (int i = 1; i < GNK.FrameCount - 1; i++)
                {
                    GNK.m_ReadFrameTimeStamp(i);
                    // The first character of the altitude text is dropped before it is written.
                    gpx.AddGPXPoint(GNK.Latitude, GNK.Longitude, GNK.Altitude.Substring(1),
                        GNK.m_timestamp.Year, GNK.m_timestamp.Month, GNK.m_timestamp.Day, GNK.m_timestamp.Hour, GNK.m_timestamp.Minute, GNK.m_timestamp.Second);
                    GNKRepartitionInprogressIndex++;
                }
                gpx.CloseGPXFile();
            }
            catch (Exception ex)
            {
                // GNK is checked for null here because the exception may have come from GNK being
                // absent.
                if (GNK != null)
                    GNKRepartitionInprogressIndex = GNK.FrameCount;
                ShowException(ex, Cameras.GetLastErrorMessage() + " GPX");
            }
            
            if (TraceOn == true)
            {
                m_WriteTracefile("GPX Extract done");
            }
        }
        #endregion
        #endregion

        #region Display part
      
        #region GNK
        /// <summary>
        /// Draws the intensity profiles of the probe row and probe column of an 8-bit frame buffer,
        /// with guide lines, onto a new bitmap used as the display overlay.
        /// </summary>
        void m_GNKShowOverlay(byte[] buffer)
        {
            // Shared loop index for the profile loops below.
            int i=0;
            try
            {
                // With no GNK loaded, nothing is drawn and the previous overlay stays.
                if (GNK != null)
                {
                       // A new bitmap is made for every call and sized to the zoomed picture box.
                       FocusBMPZoom = new Bitmap(PictureBox1.Width, PictureBox1.Height);

                        Graphics graph = Graphics.FromImage(FocusBMPZoom);
                        graph.SmoothingMode = SmoothingMode.None;

                        // One sample per column for the row profile, one per row for the column
                        // profile.
                        int[] DataBufferX = new int[GNK.Width];
                        int[] DataBufferY = new int[GNK.Height];
                        long newwidth = 0, newheight = 0;
                        // Scales every drawn coordinate; the DirectX branch sets it to 1 and draws
                        // at native frame size.
                        float ResultingZoom = Zoom;
                        if (!DirectX)
                        {
                            newwidth = PictureBox.Width;
                            newheight = PictureBox.Height;

                        }
                        else
                        {
                            newwidth = GNK.Width;
                            newheight = GNK.Height;
                            ResultingZoom = 1.0f;
                            // DirectX replaces the first bitmap with one at frame resolution, so
                            // the plot is drawn in sensor pixels.
                            FocusBMPZoom = new Bitmap((int)newwidth, (int)newheight);
                            graph = Graphics.FromImage(FocusBMPZoom);
                            graph.SmoothingMode = SmoothingMode.None;                       
                        }
                        // Create data plot arrays
                        for (i = 0; i < GNK.Width; i++)
                        {
                            DataBufferX[i] = buffer[i + LinescanLine * (int)GNK.Width];

                        }
                        int j = 0;
                        // Steps one full row at a time from the probe column, collecting that
                        // column top to bottom. With width 640 and column 5 it reads indexes 5,
                        // 645, 1285 and so on, one per row.
                        for (i = Columnscanline; i < GNK.Height * GNK.Width; i += (int)GNK.Width)
                        {
                            DataBufferY[j] = buffer[i];
                            j++;
                        }

                        // The value at the crossing of the two probe lines is shown as "column /
                        // line : value".
                        ProbeValue = buffer[LinescanLine * (int)GNK.Width + Columnscanline];
                        GNKProbe_label.Text = Columnscanline.ToString() + " / " + LinescanLine.ToString() + " : " + ProbeValue.ToString();


                       

                        // np and mp hold the previous point, so each segment joins it to the
                        // current one; the first segment starts at (0, 0), which maps to the
                        // bottom-left corner for the row plot.
                        int np = 0;
                        int mp = 0;
                        for (i = 0; i < GNK.Width; i++)
                        {
                            // The row profile is drawn upside down against the frame height, so
                            // brighter pixels rise: a value of 200 in a 480-high frame is plotted
                            // at y = 280 before zoom.
                            graph.DrawLine(pen7, np * ResultingZoom, (int)(-mp + GNK.Height) * ResultingZoom, i * ResultingZoom, (int)(-DataBufferX[i] + GNK.Height) * ResultingZoom);
                            np = i;
                            mp = DataBufferX[i];
                        }
                        // Horizontal guide marking the probed row.
                        graph.DrawLine(pen2, 0, LinescanLine * ResultingZoom, GNK.Width * ResultingZoom, LinescanLine * ResultingZoom);

                        np = 0;
                        mp = 0;
                        for (i = 0; i < GNK.Height; i++)
                        {
                            // The column profile uses the value as x and the row index as y, so
                            // brighter pixels extend to the right.
                            graph.DrawLine(pen8, np * ResultingZoom, mp * ResultingZoom, (DataBufferY[i] * ResultingZoom), i * ResultingZoom);
                            np = DataBufferY[i];
                            mp = i;

                        }

                        // Vertical guide marking the probed column.
                        graph.DrawLine(pen3, Columnscanline * ResultingZoom, 0, Columnscanline * ResultingZoom, GNK.Height * ResultingZoom);




                        // In GDI mode the drawing is finished and the Graphics disposed here; in
                        // DirectX mode the Graphics is left undisposed.
                        if (!DirectX)
                        {
                            graph.InterpolationMode = InterpolationMode.NearestNeighbor;
                            graph.DrawImage(FocusBMPZoom, 0, 0, PictureBox1.Width, PictureBox1.Height);
                            graph.Dispose();
                        }

                        try
                        {
                            // The picture box updates are passed to UIThread as a delegate because
                            // this method may be called from a non-UI thread.
                            this.UIThread(delegate
                            {
                                if (!DirectX)
                                {
                                    PictureBox1.Image = FocusBMPZoom;
                                }

                                // The overlay is made visible only while the reticle menu item is
                                // checked.
                                if (reticleToolStripMenuItem.Checked == true)
                                {
                                    if (!DirectX)
                                    {
                                        PictureBox1.Visible = true;
                                    }
                                }
                            });
                            // A forced collection runs while ShowHorizontalLine is set, because a
                            // new overlay bitmap is allocated on every call.
                            if (ShowHorizontalLine == true)
                            {
                                GC.Collect();
                            }
                            // SlimDX


                            if (DirectX == true)
                            {
                                // The DirectX overlay image is replaced, and its visibility
                                // follows the reticle menu item.
                                this.UIThread(delegate
                                {
                                    {
                                        PictureBoxDx.ImageOverlay = FocusBMPZoom;
                                        if (reticleToolStripMenuItem.Checked == true)
                                        {
                                            PictureBoxDx.DisplayOverlay = true;
                                        }
                                        else
                                        {
                                            PictureBoxDx.DisplayOverlay = false;
                                        }
                                    }
                                });



                                
                            }

                        }
                        catch (Exception ex)
                        {
                            // Display errors are reported separately, so a failed update does not
                            // hide errors from the drawing above.
                            ShowException(ex, "Display reticles " + Cameras.GetLastErrorMessage());
                        }

                   
                }
            }
            catch (Exception ex)
            {
                // Errors from building the profiles, such as a probe position outside the frame,
                // are reported here.
                ShowException(ex, Cameras.GetLastErrorMessage() + " Show GNK overlay");
            }
        }

        /// <summary>
        /// The left button starts a selection drag; any other button moves the probe line and
        /// column.
        /// </summary>
        void PictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // bHaveMouse gates drawing in the move handler until the button is released.
                bHaveMouse = true;
                // Positions are stored relative to the panel's scroll offset; the mouse-up handler
                // adds the offset back.
                ptOriginal.X = e.X - Display_Panel.HorizontalScroll.Value;
                ptOriginal.Y = e.Y - Display_Panel.VerticalScroll.Value;

                // -1 marks "no drag movement yet", so mouse-up can tell a click from a drag.
                ptLast.X = -1;
                ptLast.Y = -1;
            }
            else
            {
                LinescanLine = (int)(e.Y / Zoom);
                Columnscanline = (int)(e.X / Zoom);

                // Tab 2 is the GNK browser; re-running its scroll handler redraws the current
                // frame with the new probe position.
                if (TabControl.SelectedIndex == 2)
                {
                    GNKBrowser_Trackbar_Scroll(null, null);
                }
            }
        }
        #endregion


        /// <summary>
        /// Ends a left-button drag and turns the rectangle into an AOI/TAOI request or a ruler
        /// reading, depending on the selected tab.
        /// </summary>
        void PictureBox_MouseUp(object sender, MouseEventArgs e)
        {
           try
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Clears the flag first, so later move events stop drawing.
                    bHaveMouse = false;

                    if (TraceOn == true)
                    {
                        m_WriteTracefile("TAOI mouse up");
                    }
                    // The gravity overlay is cleared and hidden so it does not cover the new
                    // selection.
                    Graphics ZoomGraph = Graphics.FromImage(GravityBMP);
                    ZoomGraph.Clear(Color.Transparent);

                    PictureBox1.Image = GravityBMP;
                    PictureBox1.Visible = false;

                    // Redraws the last rectangle so the move handler's outline is removed; the
                    // handler draws the same rectangle twice to erase it.
                    if (ptLast.X != -1)
                    {
                        Point Ptnew = new Point(e.X - Display_Panel.HorizontalScroll.Value, e.Y - Display_Panel.VerticalScroll.Value);
                        MyDrawReversibleRectangle(ptOriginal, ptLast);
                    }

                    // Must be computed before the scroll offsets are added, because those
                    // additions change the -1 markers.
                    bool pointsSet = ptOriginal.X != -1 && ptLast.X != -1;
                    // Converts both corners back to picture coordinates by adding the scroll
                    // offsets removed on mouse-down.
                    ptOriginal.X += Display_Panel.HorizontalScroll.Value;
                    ptLast.X += Display_Panel.HorizontalScroll.Value;
                    ptOriginal.Y += Display_Panel.VerticalScroll.Value;
                    ptLast.Y += Display_Panel.VerticalScroll.Value;

                    // Accepts only a dragged rectangle with both corners inside the picture and
                    // not all four coordinates zero.
                    if (pointsSet && (ptLast.X >= 0)
                        && (ptLast.Y >= 0)
                        && (ptOriginal.X >= 0)
                        && (ptOriginal.Y >= 0)
                        && (ptLast.X <= PictureBox.Width)
                        && (ptLast.Y <= PictureBox.Height)
                        && (ptOriginal.X <= PictureBox.Width)
                        && (ptOriginal.Y <= PictureBox.Height)
                        && ((ptLast.X + ptLast.Y + ptOriginal.X + ptOriginal.Y) > 0)
                        )
                    {
                        // Tabs 0 and 1 open the AOI dialog; every other tab measures distance.
                        if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1)
                        {
                            AoI_Window Fenetre_AOI = new AoI_Window(); 
                            // Both options start enabled, then each is turned off if its window is
                            // already in use.
                            AoIParams.EnableAoI = true;
                            AoIParams.EnableTAoI = true;
                            // A hardware AOI can be offered only while the current AOI covers the
                            // full sensor.
                            if (Cameras.a_CameraParameters.AOI_X != Cameras.a_CameraParameters.WidthMax ||
                                Cameras.a_CameraParameters.AOI_Y != Cameras.a_CameraParameters.HeightMax)
                            {
                                AoIParams.EnableAoI = false;
                            }
                            // Only one TAOI is offered while one is already set.
                            if (TAOI == true)
                            {
                                AoIParams.EnableTAoI = false;
                            }
                            // The top-left corner and size are taken regardless of drag direction.
                            int OffX = (int)Math.Min(ptOriginal.X, ptLast.X);
                            int OffY = (int)Math.Min(ptOriginal.Y, ptLast.Y);

                            int width = (int)Math.Abs(ptOriginal.X - ptLast.X);
                            int height = (int)Math.Abs(ptOriginal.Y - ptLast.Y);

                            // Display pixels are converted to sensor pixels: at zoom 2, a drag
                            // from (100, 60) to (300, 260) gives offset (50, 30), size 100 x 100.
                            if (Zoom != 1.0f)
                            {
                                OffX = (int)((int)OffX / Zoom);
                                OffY = (int)((int)OffY / Zoom);
                                width = (int)(width / Zoom);
                                height = (int)(height / Zoom);
                            }

                            AoIParams.OffsetX = OffX;
                            AoIParams.OffsetY = OffY;
                            AoIParams.Width = (int)width;
                            AoIParams.height = (int)height;
                            // The sensor and current AOI/TAOI values are passed so the dialog can
                            // show and check the choice against them.
                            AoIParams.MaxWidth = (int)Cameras.a_CameraParameters.SensorWidth;
                            AoIParams.MaxHeight = (int)Cameras.a_CameraParameters.SensorHeight;

                            AoIParams.ActualAoIX = (int)Cameras.a_CameraParameters.AoI_PosX;
                            AoIParams.ActualAoIY = (int)Cameras.a_CameraParameters.AoI_PosY;
                            AoIParams.ActualAoIWidth = (int)Cameras.a_CameraParameters.AOI_X;
                            AoIParams.ActualAoIHeight = (int)Cameras.a_CameraParameters.AOI_Y;

                            AoIParams.ActualTAoIX = TAIOX;
                            AoIParams.ActualTAoIY = TAOIY;
                            AoIParams.ActualTAoIWidth = (int)TAOIWidth;
                            AoIParams.ActualTAoIHeight = (int)TAOIHeight;

                            AoIParams.BinningMode = Binning_Label.Text;
                            Fenetre_AOI.AoIParam = AoIParams;
                            Fenetre_AOI.ShowDialog();

                            // The dialog's edited parameters replace AoIParams, including the
                            // cancel and type flags read next.
                            AoIParams = Fenetre_AOI.AoIParam;

                            if (AoIParams.IsCancel == false)
                            {
                                if (AoIParams.IsTAoI == true)
                                {
                                    // TAOI Buffer reset
                                    m_TAOI_Reset();

                                    TAIOX = AoIParams.OffsetX;
                                    TAOIY = AoIParams.OffsetY;
                                    TAOIWidth = AoIParams.Width;
                                    TAOIHeight = AoIParams.height;

                                    TAOI = true;

                                    //TAOI Width to read, stride for skipping unused bytes
                                    TAOIStride = (int)(Cameras.a_CameraParameters.Width - TAOIWidth);

                                    // Equals (TAOIY + TAOIHeight) × camera width + TAIOX. With Y
                                    // 100, height 50, width 1280 and X 20 that is 150 × 1280 + 20
                                    // = 192020.
                                    TAOMax = TAOIY * Cameras.a_CameraParameters.Width + TAIOX + TAOIHeight * Cameras.a_CameraParameters.Width;

                                    TAOI_Checkbox.Enabled = true;
                                    // Checking the box turns on TAOI use at once.
                                    TAOI_Checkbox.Checked = true;
                                    if (TraceOn == true)
                                    {
                                        m_WriteTracefile("TAOI set : " + TAOIWidth.ToString() + " " + TAOIHeight.ToString() + " Stride : " + TAOIStride.ToString());
                                    }
                                }

                                // AOI

                                if (AoIParams.IsAoI == true)
                                {
                                    // The hardware AOI uses the dialog's values, not the dragged
                                    // rectangle.
                                    int OffsetX = AoIParams.OffsetX;
                                    int OffsetY = AoIParams.OffsetY;
                                    int Width = AoIParams.Width;
                                    height = AoIParams.height;
                                    // Acquisition controls stay disabled until the camera has been
                                    // reconfigured below.
                                    m_Disable_Acquisition_Controls();

                                    // Width and height are rounded down to a multiple of 4: 203
                                    // becomes 200, and 3 becomes 0.
                                    if (Width % 4 != 0)
                                    {
                                        Width = Width - (Width % 4);
                                    }
                                    if (height % 4 != 0)
                                    {
                                        height = height - (height % 4);
                                    }

                                    // A running preview is stopped and given 500 ms before the AOI
                                    // changes, then restarted later.
                                    if (Stream_Preview_Checkbox.Checked == true)
                                        Stop();
                                    Thread.Sleep(500);
                                    Cameras.a_CameraParameters.AoI_PosX = OffsetX;
                                    Cameras.a_CameraParameters.AoI_PosY = OffsetY;

                                    Cameras.a_CameraParameters.AOI_X = Width;
                                    Cameras.a_CameraParameters.AOI_Y = height;
                                    // Pushes the new rectangle to the camera and then recomputes
                                    // the frame rate the new size allows.
                                    Cameras.m_Set_AOI_Rectangle();
                                    Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);

                                    // Non-AVT cameras reload their controls before the stream
                                    // restarts; AVT cameras do it after.
                                    if (Camera_Supplier != "AVT")
                                    {
                                        m_InitAcquisitionControls();
                                    }
                                    // Bandwidth from the camera is divided by one million and
                                    // rounded to two decimals.
                                    Bandwidth_Label.Text = Math.Round((Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000), 2).ToString();
                                    double rate = Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs;
                                    double Trounded = Math.Round(rate, 4);
                                    LimitFPS_Label.Text = string.Format("{0:0.00}", Trounded);
                                    // The display is resized to the new frame size before the
                                    // stream restarts.
                                    m_ResizePictureBox();

                                    // The TAOI is reset again because its stored coordinates
                                    // belonged to the previous frame size.
                                    m_TAOI_Reset();

                                    
                                    // The dark-frame state is cleared, so a new dark must be
                                    // created for the new window.
                                    Darkexists = false;
                                    darkframe_button.Text = "Create dark";
                                    DarkFrameCount_Label.Text = "disabled";
                                    Thread.Sleep(500);
                                    if (Stream_Preview_Checkbox.Checked == true)
                                        ContinuousShot();


                                    // After the restart, AVT cameras reload their controls and
                                    // have both binning trackbars disabled.
                                    if (Camera_Supplier == "AVT")
                                    {
                                            m_InitAcquisitionControls();
                                            BinningX_Trackbar.Enabled = false;
                                            BinningY_Trackbar.Enabled = false;

                                    }
                                    m_enable_Acquisition_Controls();
                                    if (TraceOn == true)
                                    {
                                        m_WriteTracefile("AOI set Onscreen mode: " + OffsetX.ToString() + " " + OffsetY.ToString()
                                            + " size : " + Width.ToString() + " " + height.ToString());
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Ruler mode: the diagonal of the dragged rectangle in display pixels,
                            // so a 30 × 40 drag gives 50.
                            int width = (int)Math.Abs(ptOriginal.X - ptLast.X);
                            int height = (int)Math.Abs(ptOriginal.Y - ptLast.Y);
                            double distance = Math.Sqrt(width * width + height * height);

                            // Dividing by zoom turns display pixels into frame pixels: 50 display
                            // pixels at zoom 2 become 25.
                            float composition = 1.0f / Zoom;
                            double distanceSol;
                            if (Distance_Label.Text != "")
                            {
                                // When the distance label has text, the scale uses the pixel size
                                // (× 0.001), the focusing distance and the focal length. A
                                // pixel-size text that does not parse throws, and the outer catch
                                // reports it.
                                distanceSol = ((float.Parse(PixelSize_Label.Text) * 0.001f * FocalizationDistance) / (FocalLength) - (float.Parse(PixelSize_Label.Text) * (0.001)));
                            }
                            else
                            {
                                // With no distance set, the result stays in frame pixels, so the
                                // example above shows "25.00".
                                distanceSol = 1;
                            }
                            Ruler_Label.Text = string.Format("{0:0.00}", distance * distanceSol * composition);
                        }
                        
                    }

                    // All corners go back to -1, so the next release without a drag fails the
                    // pointsSet check.
                    ptLast.X = -1;
                    ptLast.Y = -1;
                    ptOriginal.X = -1;
                    ptOriginal.Y = -1;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " button up");
            }
        }

        /// <summary>
        /// Draws the rubber-band rectangle while the left button is held after a mouse-down on the
        /// picture.
        /// </summary>
        void PictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point ptNew = new Point();
                ptNew.X = e.X - Display_Panel.HorizontalScroll.Value;
                ptNew.Y = e.Y - Display_Panel.VerticalScroll.Value;

                // Ignores moves that did not start with a left-button press on this control.
                if (bHaveMouse)
                {
                    // Draws the previous outline again to remove it, skipping this on the first
                    // move while ptLast is still -1.
                    if (ptLast.X != -1)
                        MyDrawReversibleRectangle(ptOriginal, ptLast);
                    ptLast = ptNew;
                    // ptLast is updated before drawing, so the next move or the mouse-up erases
                    // this outline.
                    MyDrawReversibleRectangle(ptOriginal, ptNew);
                }
               
            }
        }

        /// <summary>
        /// Same handling as PictureBox_MouseDown, for the overlay picture box that covers the image
        /// when it is visible.
        /// </summary>
        void PictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {

                // Starts a drag with the origin in scroll-adjusted coordinates.
                bHaveMouse = true;
                ptOriginal.X = e.X - Display_Panel.HorizontalScroll.Value;
                ptOriginal.Y = e.Y - Display_Panel.VerticalScroll.Value;

                // Marks that no movement has happened yet.
                ptLast.X = -1;
                ptLast.Y = -1;

            }
            else
            {
                // Frame coordinates of the probe, from the display position divided by zoom.
                LinescanLine = (int)(e.Y / Zoom);
                Columnscanline = (int)(e.X /Zoom);
                // Redraws the GNK frame with the new probe when the browser tab is active.
                if (TabControl.SelectedIndex == 2)
                {
                    GNKBrowser_Trackbar_Scroll(null, null);
                }
            }
        }
       #endregion
    }
}
