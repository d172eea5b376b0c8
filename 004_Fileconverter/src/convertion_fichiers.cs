using System;
using System.Drawing;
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
    public class convertion_fichiers : Form
    {
        private GroupBox Tiff_GroupBox, Synch_GroupBox, Pps_GroupBox;
        private TextBox TiffSer_TextBox, TiffFolder_TextBox, SynchLog_TextBox, SynchSer_TextBox, Tolerance_TextBox, PpsSer_TextBox, PpsLog_TextBox;
        private Button Tiff_Button, Synch_Button, Pps_Button;
        private CheckBox Correction_CheckBox;
        private ProgressBar Tiff_ProgressBar;
        private Label Tiff_Label, Synch_Label, Pps_Label;

        public convertion_fichiers()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Tiff_GroupBox = Group("Conversion SER -> TIFF", 8, 112);
            TiffSer_TextBox = PathRow(Tiff_GroupBox, "TiffSer", "Fichier SER", 20, false);
            TiffFolder_TextBox = PathRow(Tiff_GroupBox, "TiffFolder", "Dossier TIFF", 48, true);
            Tiff_Button = RunButton(Tiff_GroupBox, "Tiff_Button", "Convertir", 78, Tiff_Button_Click);
            Tiff_ProgressBar = new ProgressBar { Name = "Tiff_ProgressBar", Location = new Point(120, 80), Size = new Size(200, 20) };
            Tiff_GroupBox.Controls.Add(Tiff_ProgressBar);
            Tiff_Label = StatusLabel(Tiff_GroupBox, "Tiff_Label", 330, 82);

            Synch_GroupBox = Group("Synchronisation TimeBox GPS -> FITS", 126, 140);
            SynchLog_TextBox = PathRow(Synch_GroupBox, "SynchLog", "Log TimeBox", 20, false);
            SynchSer_TextBox = PathRow(Synch_GroupBox, "SynchSer", "Fichier SER", 48, false);
            Synch_GroupBox.Controls.Add(new Label { Text = "Tolérance (%)", Location = new Point(10, 79), AutoSize = true });
            Tolerance_TextBox = new TextBox { Name = "Tolerance_TextBox", Text = "40", Location = new Point(110, 76), Size = new Size(50, 20) };
            Synch_GroupBox.Controls.Add(Tolerance_TextBox);
            Correction_CheckBox = new CheckBox { Name = "Correction_CheckBox", Text = "Correction du délai de déclenchement (trigger delay)", Checked = true, Location = new Point(180, 76), AutoSize = true };
            Synch_GroupBox.Controls.Add(Correction_CheckBox);
            Synch_Button = RunButton(Synch_GroupBox, "Synch_Button", "Synchroniser", 106, Synch_Button_Click);
            Synch_Label = StatusLabel(Synch_GroupBox, "Synch_Label", 120, 110);

            Pps_GroupBox = Group("Resynchronisation PPS (DCD)", 272, 112);
            PpsSer_TextBox = PathRow(Pps_GroupBox, "PpsSer", "Fichier SER", 20, false);
            PpsLog_TextBox = PathRow(Pps_GroupBox, "PpsLog", "Log PPS", 48, false);
            Pps_Button = RunButton(Pps_GroupBox, "Pps_Button", "Resync", 78, Pps_Button_Click);
            Pps_Label = StatusLabel(Pps_GroupBox, "Pps_Label", 120, 82);

            ClientSize = new Size(560, 392);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "convertion_fichiers";
            Text = "Conversion de fichiers";
            Load += convertion_fichiers_Load;
        }

        private GroupBox Group(string text, int y, int height)
        {
            GroupBox group = new GroupBox { Text = text, Location = new Point(8, y), Size = new Size(544, height) };
            Controls.Add(group);
            return group;
        }

        /// <summary>
        /// A label, the path's text box and a "..." button that fills it from a file or folder
        /// dialog.
        /// </summary>
        private TextBox PathRow(GroupBox group, string name, string label, int y, bool folder)
        {
            TextBox box = new TextBox { Name = name + "_TextBox", Location = new Point(110, y), Size = new Size(380, 20) };
            Button browse = new Button { Name = name + "_Button", Text = "...", Location = new Point(498, y - 1), Size = new Size(34, 22) };
            browse.Click += (s, e) =>
            {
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
            };
            group.Controls.Add(new Label { Text = label, Location = new Point(10, y + 3), AutoSize = true });
            group.Controls.Add(box);
            group.Controls.Add(browse);
            return box;
        }

        private Button RunButton(GroupBox group, string name, string text, int y, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text, Location = new Point(10, y), Size = new Size(100, 24) };
            button.Click += click;
            group.Controls.Add(button);
            return button;
        }

        private Label StatusLabel(GroupBox group, string name, int x, int y)
        {
            Label label = new Label { Name = name, Location = new Point(x, y), Size = new Size(530 - x, 16) };
            group.Controls.Add(label);
            return label;
        }

        private void convertion_fichiers_Load(object sender, EventArgs e)
        {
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
                ser.m_ReadHeader();
                int count = ser.ReadHeader.Count;
                ser.m_CloseReadFile();

                SER_To_TIFF converter = new SER_To_TIFF();
                string name = Path.GetFileNameWithoutExtension(TiffSer_TextBox.Text);
                Tiff_ProgressBar.Maximum = count;
                for (int i = 0; i < count; i++)
                {
                    converter.Sauvegarde_Image_Tiff(TiffSer_TextBox.Text, Path.Combine(TiffFolder_TextBox.Text, name + "_" + String.Format("{0:00000}", i) + ".tif"), i);
                    Tiff_ProgressBar.Value = i + 1;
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
                double tolerance = Double.Parse(Tolerance_TextBox.Text.Replace(",", "."), CultureInfo.InvariantCulture);
                int status = new SynchSER(SynchLog_TextBox.Text, SynchSer_TextBox.Text, tolerance).Synchronize(Correction_CheckBox.Checked);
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
                if (count == 0 || ser.m_ReadFrameTimestamp(0) < start || ser.m_ReadFrameTimestamp(count - 1) > end)
                {
                    ser.m_CloseReadFile();
                    Pps_Label.Text = "The SER frames are not within the PPS log";
                    return;
                }

                SER resynced = new SER();
                resynced.Resync = true;
                resynced.IsUTC = ser.ReadFileIsUTC;
                resynced.ResyncFileName = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PpsSer_TextBox.Text)), Path.GetFileNameWithoutExtension(PpsSer_TextBox.Text) + "_Time_Corrected");
                resynced.Header.ColorID = (uint)ser.ReadHeader.ColorID;
                resynced.Header.Observer = ser.ReadHeader.Observer;
                resynced.Header.Instrument = ser.ReadHeader.Instrument;
                resynced.Header.Telescope = ser.ReadHeader.Telescope;
                resynced.m_SetParameters(ser.ReadHeader.Width, ser.ReadHeader.Height, "Mono" + ser.ReadHeader.PixelDepth, "");
                byte[] buffer = null;
                for (int i = 0; i < count; i++)
                {
                    long tick = ser.m_ReadFrameTimestamp(i);
                    DateTime corrected = ser.ReadFileIsUTC ? timestamping.m_GetCorrectedTimeFromUTC(tick) : timestamping.m_GetCorrectedTime(tick);
                    ser.m_ReadFrame(i, ref buffer);
                    resynced.m_WriteFrame(buffer, 0, corrected.Day.ToString(), corrected.Month.ToString(), corrected.Year.ToString(), corrected.Hour.ToString(),
                        corrected.Minute.ToString(), corrected.Second.ToString(), corrected.Millisecond.ToString(), corrected.Ticks.ToString(), "", "", "");
                }
                resynced.m_CloseWriteFile();
                ser.m_CloseReadFile();
                Pps_Label.Text = (message != "" ? message + "; " : "") + count + " frame(s) written to " + Path.GetFileName(resynced.ResyncFileName) + ".ser";
            }
            catch (Exception ex)
            {
                Pps_Label.Text = ex.Message;
            }
        }
    }
}
