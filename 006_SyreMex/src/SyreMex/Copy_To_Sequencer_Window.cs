using System;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Dialog of "copy to sequencer": the main window fills the filter list and the duration,
    /// the user picks the sequence line and the filter; CopyButton tells that it was closed with
    /// Copy (Cancel or the close box leave it false).
    /// </summary>
    public partial class Copy_To_Sequencer_Window : Form
    {
        public bool CopyButton;

        public Copy_To_Sequencer_Window()
        {
            InitializeComponent();
            Line_Comboxbox.SelectedIndex = 0;
        }

        private void Copy_Button_Click(object sender, EventArgs e)
        {
            CopyButton = true;
            Close();
        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            CopyButton = false;
            Close();
        }
    }
}
