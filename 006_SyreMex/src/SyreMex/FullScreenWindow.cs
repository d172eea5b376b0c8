using System;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Full-screen view (main window field FS): a borderless black screen with FullScreen_PictureBox,
    /// which the main window fills and draws on. Escape or a double click hides it.
    /// </summary>
    public partial class FullScreenWindow : Form
    {
        public FullScreenWindow()
        {
            InitializeComponent();
        }

        private void FullScreenWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) Hide();
        }

        private void FullScreen_PictureBox_DoubleClick(object sender, EventArgs e)
        {
            Hide();
        }
    }
}
