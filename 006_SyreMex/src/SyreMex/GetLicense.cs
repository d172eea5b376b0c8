/*
 * Asks the shell to open a prefilled license-request email carrying the camera serial, then closes
 * the dialog.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;


namespace SyreMex
{
    public partial class GetLicense : Form
    {
        public GetLicense()
        {
            InitializeComponent();
        }

        private void CreateMail_button_Click(object sender, EventArgs e)
        {
            // The caller must set Serial before the click, since it is appended to the message
            // body.
            string proc = "mailto:info@camera-vendor.example?subject=SyreMex Licence_Activation&body= " + Serial;

            // UseShellExecute lets the system hand the mailto URI to the default mail client.
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = proc,
                UseShellExecute = true,
                RedirectStandardOutput = false

            };

            var process = new Process
            {
                StartInfo = startInfo
            };
            process.Start();
            this.Close();
        }
    }
}
