using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>Centre-of-gravity guiding: shows the measured area with the star's centre.</summary>
    public partial class CoG_GuidingWindow : Form
    {
        public CoG_GuidingWindow()
        {
            InitializeComponent();
        }
    }
}
