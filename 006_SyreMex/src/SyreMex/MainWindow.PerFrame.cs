using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IniParser.Model;

namespace SyreMex
{
    /// <summary>
    /// The per-frame tools' switches: the checkboxes, buttons and menu items whose flags
    /// OnImageReadyEventCallback and the display thread read (focus aid, dark frame, stacking,
    /// autocenter, optical alignment), the FireBall mode with its windows, and the SyreMex.ini
    /// keys these tools and the seeing monitor's auto start take their settings from.
    /// </summary>
    public partial class MainWindow
    {
        private int ImageStackingCount = 4;
        private bool HotPixelCorrection;
        private Thread FocusThread;
        // Focus aid: a pixel is an edge (or, in noise mode, has changed) above this many levels.
        private int Focus_Seuil = 10;
        private int FocusMax;
        private byte[] FocusPreviousBuffer;

        /// <summary>
        /// SyreMex.ini keys of the tools: [GeneralConfiguration] SpecialFunction1 (FireBall) and
        /// StabilizationThreshold (levels above the background for autocenter and FireBall),
        /// [CameraConfiguration] StackSize and HotPixelCorrection (On), [SSMConfiguration]
        /// Threshold (seeing in arcseconds at or below which auto mode starts a run) and HDD
        /// (free gigabytes the disk must keep). Then, in FireBall mode, its windows and analysis.
        /// </summary>
        private void m_InitPerFrameTools()
        {
            if (File.Exists("SyreMex.ini"))
            {
                IniData data = parser.LoadFile("SyreMex.ini");
                SpecialFunction1 = m_IniValue(data, "GeneralConfiguration", "SpecialFunction1") ?? "";
                int.TryParse(m_IniValue(data, "GeneralConfiguration", "StabilizationThreshold"), out StabilizationThreshold);
                int stack;
                if (int.TryParse(m_IniValue(data, "CameraConfiguration", "StackSize"), out stack) && stack > 0)
                    ImageStackingCount = stack;
                HotPixelCorrection = m_IniValue(data, "CameraConfiguration", "HotPixelCorrection") == "On";
                double.TryParse(m_IniValue(data, "SSMConfiguration", "Threshold"), NumberStyles.Float, CultureInfo.InvariantCulture, out SSM_Threshold);
                int.TryParse(m_IniValue(data, "SSMConfiguration", "HDD"), out SSM_HDD);
            }
            Imagestackingtext_Label.Text = "Image stacking (" + ImageStackingCount + ")";

            if (SpecialFunction1 == "FireBall" && Cameras != null)
            {
                FireballWindow = new FireballWindow();
                // The detections are saved only while the map is shown full screen: a double
                // click on the map goes full screen, Escape or a double click there comes back.
                FireballWindow.pictureBox.DoubleClick += delegate { m_FullScreen(); };
                FireballWindow.Show();
                FS = new FullScreenWindow();
                FS.VisibleChanged += delegate
                {
                    if (!FS.Visible)
                    {
                        FullScreenInProgress = false;
                        if (TraceOn) m_WriteTracefile("Full screen off");
                    }
                };
                m_Init_Bitmaps();
                try
                {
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
            return data.Sections.ContainsSection(section) ? data[section][key] : null;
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
        /// <summary>
        /// Toggles the dark: without one, the next frame (lens covered) becomes the dark that
        /// OnImageReadyEventCallback subtracts from every later frame (and, with
        /// HotPixelCorrection, its saturated pixels the camera's hot-pixel map); with one, it is
        /// dropped.
        /// </summary>
        private void darkframe_button_Click(object sender, EventArgs e)
        {
            if (Darkexists || Darkinprogress)
            {
                Darkinprogress = false;
                Darkexists = false;
                darkframe_button.Text = "Create dark";
                DarkFrameCount_Label.Text = "disabled";
                if (TraceOn) m_WriteTracefile("Dark dropped");
            }
            else
            {
                darkframe_button.Text = "Cancel dark";
                DarkFrameCount_Label.Text = "Exposing";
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
            if (Stacking_Checkbox.Checked)
                ImageStacking = new Image_Stacking(ImageStackingCount);
            ImageStackingEnabled = Stacking_Checkbox.Checked;
            if (TraceOn) m_WriteTracefile("Image stacking : " + ImageStackingEnabled);
        }

        /// <summary>Autocenter on: every frame is shifted to bring the object's barycentre to the centre.</summary>
        private void Autocenter_checkBox_CheckedChanged(object sender, EventArgs e)
        {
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
            if (AlignementWindow == null || AlignementWindow.IsDisposed)
            {
                AlignementWindow = new AlignmentWindow();
                AlignementWindow.FormClosed += delegate
                {
                    AlignementTargetAoIInProgress = false;
                    AlignementAoIActivated = false;
                    AlignmentModeActive = false;
                };
            }
            AlignementWindow.PSFGreen = PSFSize;
            AlignementWindow.DigitalSampling = DigitalSampling;
            AlignementWindow.Show();
            AlignementWindow.m_InitPSFGraph();
            AlignementTargetAoIInProgress = true;
        }
        #endregion

        #region focus aid
        /// <summary>
        /// Focus aid on: a worker analyses the frames OnImageReadyEventCallback hands it (AutoEvent)
        /// into FocusBMP1, which the callback then shows over the image (PictureBox1).
        /// </summary>
        private void Focus_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            if (Focus_Checkbox.Checked)
            {
                FocusMax = 0;
                FocusPreviousBuffer = null;
                FlagNextImageReady = false;
                FocusInProgress = true;
                if (DirectX) PictureBoxDx.DisplayOverlay = true;
                else PictureBox1.Visible = true;
                FocusThread = new Thread(m_FocusThread);
                FocusThread.Name = "Focus thread";
                FocusThread.IsBackground = true;
                FocusThread.Start();
                if (TraceOn) m_WriteTracefile("Focusing started");
            }
            else
            {
                FocusInProgress = false;
                FocusThread.Join();
                FlagNextImageReady = false;
                // Back to the reticle overlay (hidden without the reticle).
                m_UpdateReticle();
                PictureBox1.Visible = reticleToolStripMenuItem.Checked;
                PictureBoxDx.DisplayOverlay = reticleToolStripMenuItem.Checked;
                if (TraceOn) m_WriteTracefile("Focusing stopped");
            }
        }

        private void m_FocusThread()
        {
            while (FocusInProgress)
            {
                if (!AutoEvent.WaitOne(1000)) continue;
                try
                {
                    ImageCam current = image;
                    if (FocusInProgress && !FlagNextImageReady && current != null && current.Buffer != null)
                        m_Focus(current.Buffer, current.Width, current.Height);
                }
                catch (Exception ex)
                {
                    ShowException(ex, "Focus thread " + Cameras.GetLastErrorMessage());
                }
            }
        }

        /// <summary>
        /// Edge mode: a pixel whose step to the pixel above or to the right exceeds Focus_Seuil is
        /// an edge; the bar on the left grows with the sum of those steps relative to the best
        /// seen, to the fourth power (sharper near focus). Noise mode (EntropyFocusMode_Checkbox):
        /// the pixels that changed by more than Focus_Seuil since the last analysed frame are
        /// counted and the count written. With Focus_Threshold_Checkbox the counted pixels are
        /// painted red.
        /// </summary>
        private void m_Focus(byte[] buffer, int width, int height)
        {
            bool noiseMode = EntropyFocusMode_Checkbox.Checked;
            bool showThreshold = Focus_Threshold_Checkbox.Checked;
            if (noiseMode && (FocusPreviousBuffer == null || FocusPreviousBuffer.Length != buffer.Length))
                FocusPreviousBuffer = (byte[])buffer.Clone();

            lock (FocusBMP1)
            {
                if (FocusBMP1.Width != width || FocusBMP1.Height != height)
                    return;
                int[] overlay = new int[width * height];
                long sum = 0;
                int red = Color.Red.ToArgb();
                for (int y = 1; y < height; y++)
                {
                    for (int x = 0; x < width - 1; x++)
                    {
                        int i = y * width + x;
                        int d;
                        if (noiseMode)
                        {
                            d = Math.Abs(buffer[i] - FocusPreviousBuffer[i]);
                            FocusPreviousBuffer[i] = buffer[i];
                        }
                        else
                        {
                            d = Math.Max(Math.Abs(buffer[i] - buffer[i - width]), Math.Abs(buffer[i] - buffer[i + 1]));
                        }
                        if (d > Focus_Seuil)
                        {
                            sum += noiseMode ? 1 : d;
                            if (showThreshold) overlay[i] = red;
                        }
                    }
                }

                BitmapData data = FocusBMP1.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < height; y++)
                    System.Runtime.InteropServices.Marshal.Copy(overlay, y * width, data.Scan0 + y * data.Stride, width);
                FocusBMP1.UnlockBits(data);

                using (Graphics g = Graphics.FromImage(FocusBMP1))
                {
                    if (noiseMode)
                    {
                        g.DrawString(sum.ToString(), new Font(FontFamily.GenericSansSerif, 20f), Brushes.Yellow, 30, 30);
                    }
                    else
                    {
                        if (sum > FocusMax) FocusMax = (int)Math.Min(sum, int.MaxValue);
                        float bar = FocusMax > 0 ? (float)(height * Math.Pow((double)sum / FocusMax, 4)) : 0;
                        g.FillRectangle(Brushes.Yellow, 0, height - bar, 20, bar);
                    }
                }
                if (!DirectX && Zoom != 1.0f)
                {
                    lock (FocusBMPZoom1)
                    {
                        using (Graphics gz = Graphics.FromImage(FocusBMPZoom1))
                        {
                            gz.Clear(Color.Transparent);
                            gz.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                            gz.DrawImage(FocusBMP1, 0, 0, FocusBMPZoom1.Width, FocusBMPZoom1.Height);
                        }
                    }
                }
            }
            FlagNextImageReady = true;
        }
        #endregion
    }
}
