using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Full-screen view (main window field FS): a borderless black screen with FullScreen_PictureBox,
    /// which the main window fills and draws on. Escape or a double click hides it.
    /// </summary>
    public class FullScreenWindow : Form
    {
        public PictureBox FullScreen_PictureBox;

        public FullScreenWindow()
        {
            Text = "Full screen";
            FormBorderStyle = FormBorderStyle.None;
            WindowState = FormWindowState.Maximized;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.Black;
            KeyPreview = true;
            FullScreen_PictureBox = new PictureBox { Name = "FullScreen_PictureBox", Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.StretchImage, BackColor = Color.Black };
            Controls.Add(FullScreen_PictureBox);
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Hide(); };
            FullScreen_PictureBox.DoubleClick += (s, e) => Hide();
        }
    }
}
