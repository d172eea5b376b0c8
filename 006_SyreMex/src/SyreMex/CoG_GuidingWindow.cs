using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>Centre-of-gravity guiding: shows the measured area with the star's centre.</summary>
    public class CoG_GuidingWindow : Form
    {
        public PictureBox pictureBox;

        public CoG_GuidingWindow()
        {
            Text = "Guiding - centre of gravity";
            ClientSize = new Size(320, 320);
            pictureBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };
            Controls.Add(pictureBox);
        }
    }
}
