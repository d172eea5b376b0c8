using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// FireBall (meteor) detection view: the main window sizes pictureBox to half the frame,
    /// shows the difference map in it and draws the detections on its graphics.
    /// </summary>
    public partial class FireballWindow : Form
    {
        public FireballWindow()
        {
            InitializeComponent();
        }
    }
}
