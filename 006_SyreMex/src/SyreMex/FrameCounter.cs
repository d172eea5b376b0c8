using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Grab statistics window opened by the camera drivers' m_DisplayStats while grabbing:
    /// buffers in use, lost frames, time-outs, grab errors and, for long exposures, the exposure
    /// progress. The driver's thread writes the controls and pumps the window.
    /// </summary>
    public class FrameCounter : Form
    {
        public ProgressBar Exposure_progressBar = new ProgressBar();
        public Label BufferUsed_Label = new Label();
        public Label Lostframes_Label = new Label();
        public Label TimeOut_Label = new Label();
        public Label GrabError_Label = new Label();

        public FrameCounter()
        {
            Text = "Grab statistics";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(230, 150);
            string[] names = { "Buffers used", "Lost frames", "Time outs", "Grab errors" };
            Label[] values = { BufferUsed_Label, Lostframes_Label, TimeOut_Label, GrabError_Label };
            for (int i = 0; i < names.Length; i++)
            {
                Label Title = new Label();
                Title.Text = names[i];
                Title.Location = new Point(10, 10 + 25 * i);
                Title.Size = new Size(100, 20);
                Controls.Add(Title);
                values[i].Name = new[] { "BufferUsed_Label", "Lostframes_Label", "TimeOut_Label", "GrabError_Label" }[i];
                values[i].Text = "0";
                values[i].Location = new Point(120, 10 + 25 * i);
                values[i].Size = new Size(100, 20);
                Controls.Add(values[i]);
            }
            Exposure_progressBar.Name = "Exposure_progressBar";
            Exposure_progressBar.Location = new Point(10, 115);
            Exposure_progressBar.Size = new Size(210, 20);
            Exposure_progressBar.Visible = false;
            Controls.Add(Exposure_progressBar);
        }
    }
}
