/*
 * A Windows form that runs three file jobs, each started by its own button. Browse buttons fill
 * the path boxes through m_Browse. Each job runs synchronously on the UI thread, catches any
 * exception and shows its message in its group's label. The TIFF job reads the frame count from
 * the SER header and converts one frame index at a time. The sync job parses the tolerance and
 * maps SynchSER's status code to a message. The PPS job opens the DCD log, checks that the SER
 * frame times lie within the log, and writes a new SER with corrected timestamps.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace File_converter
{
    /// <summary>
    /// The converter's main window: one group per job (SER to TIFF, TimeBox GPS synchronisation to
    /// FITS, PPS resynchronisation of the SER timestamps), each with its files, its button and a
    /// line telling how the job ended.
    /// </summary>
    public partial class convertion_fichiers : Form
    {
        public convertion_fichiers()
        {
            // Builds the controls and wires the click and Load handlers.
            InitializeComponent();
        }

        /// <summary>
        /// Fills box from a file dialog, or from a folder dialog when folder is true.
        /// </summary>
        private void m_Browse(TextBox box, bool folder)
        {
            // If the dialog is cancelled, the box keeps its old text.
            if (folder)
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                    if (dialog.ShowDialog(this) == DialogResult.OK) box.Text = dialog.SelectedPath;
            }
            else
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                    if (dialog.ShowDialog(this) == DialogResult.OK) box.Text = dialog.FileName;
            }
        }

        private void TiffSer_Button_Click(object sender, EventArgs e)
        {
            m_Browse(TiffSer_TextBox, false);
        }

        private void TiffFolder_Button_Click(object sender, EventArgs e)
        {
            m_Browse(TiffFolder_TextBox, true);
        }

        private void SynchLog_Button_Click(object sender, EventArgs e)
        {
            m_Browse(SynchLog_TextBox, false);
        }

        private void SynchSer_Button_Click(object sender, EventArgs e)
        {
            m_Browse(SynchSer_TextBox, false);
        }

        private void PpsSer_Button_Click(object sender, EventArgs e)
        {
            m_Browse(PpsSer_TextBox, false);
        }

        private void PpsLog_Button_Click(object sender, EventArgs e)
        {
            m_Browse(PpsLog_TextBox, false);
        }

        private void convertion_fichiers_Load(object sender, EventArgs e)
        {
            // Runs on Load, after InitializeComponent has created every control the theme walks
            // over.
            new Theme().UseTheme(this, "Black");
        }

        /// <summary>
        /// Writes each frame of the SER file as &lt;name&gt;_00000.tif, &lt;name&gt;_00001.tif, ... in the
        /// chosen folder.
        /// </summary>
        private void Tiff_Button_Click(object sender, EventArgs e)
        {
            try
            {
                SER ser = new SER();
                ser.FileName = TiffSer_TextBox.Text;
                // The header is read only for the frame count, and the read file is closed again
                // because the converter takes the path and a frame index itself.
                ser.m_ReadHeader();
                int count = ser.ReadHeader.Count;
                ser.m_CloseReadFile();

                SER_To_TIFF converter = new SER_To_TIFF();
                string name = Path.GetFileNameWithoutExtension(TiffSer_TextBox.Text);
                // The value i + 1 reaches Maximum on the last frame; with zero frames the loop is
                // skipped and the label reports 0.
                Tiff_ProgressBar.Maximum = count;
                for (int i = 0; i < count; i++)
                {
                    // The {0:00000} format pads the index to five digits, so frame 7 of jup.ser
                    // becomes jup_00007.tif.
                    converter.Sauvegarde_Image_Tiff(TiffSer_TextBox.Text, Path.Combine(TiffFolder_TextBox.Text, name + "_" + String.Format("{0:00000}", i) + ".tif"), i);
                    Tiff_ProgressBar.Value = i + 1;
                    // The loop blocks the message pump, so Refresh forces the bar to repaint for
                    // each frame.
                    Tiff_ProgressBar.Refresh();
                }
                Tiff_Label.Text = count + " image(s) TIFF written";
            }
            catch (Exception ex)
            {
                Tiff_Label.Text = ex.Message;
            }
        }

        private void Synch_Button_Click(object sender, EventArgs e)
        {
            try
            {
                // Replacing the comma lets "40,5" and "40.5" both parse as 40.5; text that does
                // not parse throws and lands in the catch.
                double tolerance = Double.Parse(Tolerance_TextBox.Text.Replace(",", "."), CultureInfo.InvariantCulture);
                int status = new SynchSER(SynchLog_TextBox.Text, SynchSer_TextBox.Text, tolerance).Synchronize(Correction_CheckBox.Checked);
                // A status not listed here leaves the label text as it was.
                switch (status)
                {
                    case 0: Synch_Label.Text = "(0) TimeBox log or SER file not found"; break;
                    case 1: Synch_Label.Text = "(1) Not a TimeBox GPS log, or no trigger in it"; break;
                    case 2: Synch_Label.Text = "(2) TimeBox log unreadable, or fewer than two triggers"; break;
                    case 3: Synch_Label.Text = "(3) No SER frame within tolerance of any trigger"; break;
                    case 10: Synch_Label.Text = "(10) Synchronised: FITS files in " + Path.GetFileNameWithoutExtension(SynchSer_TextBox.Text) + "_Resynced"; break;
                }
            }
            catch (Exception ex)
            {
                Synch_Label.Text = ex.Message;
            }
        }

        /// <summary>
        /// Writes &lt;name&gt;_Time_Corrected.ser beside the SER file: the same frames, each stamped
        /// with its time corrected against the GPS pulses of the PPS log.
        /// </summary>
        private void Pps_Button_Click(object sender, EventArgs e)
        {
            try
            {
                SER ser = new SER();
                Timestamping timestamping = new Timestamping();
                string message = "";
                // When the log cannot be opened, its message is shown and nothing else runs; on
                // success, the message may still carry text that is prefixed to the final label.
                if (!timestamping.m_OpenDCDFile(PpsLog_TextBox.Text, ref message))
                {
                    Pps_Label.Text = message;
                    return;
                }

                ser.FileName = PpsSer_TextBox.Text;
                ser.m_ReadHeader();
                int count = ser.ReadHeader.Count;
                // The log's ticks are local time; a UTC file is compared with their UTC value.
                long start = timestamping.TickStart, end = timestamping.TickEnd;
                if (ser.ReadFileIsUTC)
                {
                    start = Timestamping.ConvertTicksToDateTime(start).Ticks;
                    end = Timestamping.ConvertTicksToDateTime(end).Ticks;
                }
                // The count check comes first so that frame count - 1 is never read from an empty
                // file; only the first and last frames are compared with the log span.
                if (count == 0 || ser.m_ReadFrameTimestamp(0) < start || ser.m_ReadFrameTimestamp(count - 1) > end)
                {
                    // This early return closes the read file itself, since the success path's
                    // close is not reached.
                    ser.m_CloseReadFile();
                    Pps_Label.Text = "The SER frames are not within the PPS log";
                    return;
                }

                SER resynced = new SER();
                resynced.Resync = true;
                resynced.IsUTC = ser.ReadFileIsUTC;
                // The path has no extension and is resolved to a full path so that a relative
                // input still gives a directory; C:\obs\jup.ser gives C:\obs\jup_Time_Corrected.
                resynced.ResyncFileName = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PpsSer_TextBox.Text)), Path.GetFileNameWithoutExtension(PpsSer_TextBox.Text) + "_Time_Corrected");
                resynced.Header.ColorID = (uint)ser.ReadHeader.ColorID;
                resynced.Header.Observer = ser.ReadHeader.Observer;
                resynced.Header.Instrument = ser.ReadHeader.Instrument;
                resynced.Header.Telescope = ser.ReadHeader.Telescope;
                // The format string joins Mono and the pixel depth; for example, a depth of 16
                // gives "Mono16".
                resynced.m_SetParameters(ser.ReadHeader.Width, ser.ReadHeader.Height, "Mono" + ser.ReadHeader.PixelDepth, "");
                // The buffer starts null and is passed by reference to m_ReadFrame for each frame
                // before that frame is written.
                byte[] buffer = null;
                for (int i = 0; i < count; i++)
                {
                    long tick = ser.m_ReadFrameTimestamp(i);
                    // The choice of correction matches the bounds above: UTC ticks go through the
                    // UTC variant, local ticks through the plain one.
                    DateTime corrected = ser.ReadFileIsUTC ? timestamping.m_GetCorrectedTimeFromUTC(tick) : timestamping.m_GetCorrectedTime(tick);
                    ser.m_ReadFrame(i, ref buffer);
                    resynced.m_WriteFrame(buffer, 0, corrected.Day.ToString(), corrected.Month.ToString(), corrected.Year.ToString(), corrected.Hour.ToString(),
                        corrected.Minute.ToString(), corrected.Second.ToString(), corrected.Millisecond.ToString(), corrected.Ticks.ToString(), "", "", "");
                }
                // The output is closed before the input, and the label then adds the .ser
                // extension to the name.
                resynced.m_CloseWriteFile();
                ser.m_CloseReadFile();
                // For example, an empty message and 120 frames give "120 frame(s) written to
                // jup_Time_Corrected.ser".
                Pps_Label.Text = (message != "" ? message + "; " : "") + count + " frame(s) written to " + Path.GetFileName(resynced.ResyncFileName) + ".ser";
            }
            catch (Exception ex)
            {
                Pps_Label.Text = ex.Message;
            }
        }
    }
}
