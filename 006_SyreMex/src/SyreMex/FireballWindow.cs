using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// FireBall (meteor) detection view: the main window sizes pictureBox to half the frame,
    /// shows the difference map in it and draws the detections on its graphics.
    /// </summary>
    public class FireballWindow : Form
    {
        public PictureBox pictureBox;

        public FireballWindow()
        {
            Text = "FireBall";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pictureBox = new PictureBox { Name = "pictureBox", Location = new Point(0, 0), Size = new Size(640, 480), SizeMode = PictureBoxSizeMode.StretchImage, BackColor = Color.Black };
            Controls.Add(pictureBox);
        }
    }
}
