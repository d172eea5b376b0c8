using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Phase-correlation guiding: the reference area, the current area and the measured shift
    /// in pixels.
    /// </summary>
    public partial class PhaseCorrGuiding_Window : Form
    {
        public PhaseCorrGuiding_Window()
        {
            InitializeComponent();
        }
    }
}
