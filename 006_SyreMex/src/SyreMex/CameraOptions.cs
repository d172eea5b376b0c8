/*
 * Keeps public fields in step with the camera settings dialog: each control's change handler
 * copies that control's current value into a field, so code holding the form can read the chosen
 * cooling, temperature and correction mode.
 */
using System;
using System.Windows.Forms;

namespace SyreMex
{
    public partial class CameraOptions : Form
    {
        public bool ActivateCooling;
        public int TargetTemp;
        string[] temperatures;
        public bool IsDeepCoolingAvailable;
        public bool IsDeepCoolingActivated;
        public bool IsCoolingActivable = true;
        public bool HasSelectableTemp;
        public bool HasNUC;
        public int NUC_Mode;

        public CameraOptions()
        {
            InitializeComponent();
        }

        private void Cooling_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            ActivateCooling = Cooling_checkBox.Checked;
        }

        private void Apply_button_Click(object sender, EventArgs e)
        {

        }

        private void TargetTemp_Combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Parses the selected item's text, so choosing "-15" stores the integer -15.
            TargetTemp = Int32.Parse(TargetTemp_Combo.Text);
        }

        private void Deepcooling_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            IsDeepCoolingActivated = Deepcooling_checkBox.Checked;
        }

        private void NUC_comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the list position: 0 to 3 for the four modes in the order the designer adds
            // them, or -1 when nothing is selected.
            NUC_Mode = NUC_comboBox.SelectedIndex;
        }
    }
}
