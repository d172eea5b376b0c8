using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Phase-correlation guiding: the reference area, the current area and the measured shift
    /// in pixels.
    /// </summary>
    public class PhaseCorrGuiding_Window : Form
    {
        public PictureBox Reference_pictureBox;
        public PictureBox ActualImage_pictureBox;
        public Label DeltaX_label;
        public Label DeltaY_label;

        public PhaseCorrGuiding_Window()
        {
            Text = "Guiding - phase correlation";
            ClientSize = new Size(532, 320);
            Controls.Add(new Label { Text = "Reference", Location = new Point(8, 4), AutoSize = true });
            Controls.Add(new Label { Text = "Current image", Location = new Point(272, 4), AutoSize = true });
            Reference_pictureBox = new PictureBox { Location = new Point(8, 24), Size = new Size(256, 256), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };
            ActualImage_pictureBox = new PictureBox { Location = new Point(272, 24), Size = new Size(256, 256), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };
            Controls.Add(Reference_pictureBox);
            Controls.Add(ActualImage_pictureBox);
            Controls.Add(new Label { Text = "Delta X :", Location = new Point(8, 290), AutoSize = true });
            DeltaX_label = new Label { Text = "0", Location = new Point(70, 290), AutoSize = true };
            Controls.Add(DeltaX_label);
            Controls.Add(new Label { Text = "Delta Y :", Location = new Point(272, 290), AutoSize = true });
            DeltaY_label = new Label { Text = "0", Location = new Point(334, 290), AutoSize = true };
            Controls.Add(DeltaY_label);
        }
    }
}
