using System;
using System.Threading;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Wait notice shown while the buffered images are written: the caller shows it and then
    /// blocks its UI thread on the save thread, so the window handles its pending messages (its
    /// painting) once shown.
    /// </summary>
    public partial class FIFOWaitWindow : Form
    {
        public FIFOWaitWindow()
        {
            InitializeComponent();
            if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
            { message.Text = "Sauvegarde des images bufferisées, patientez..."; Text = "Sauvegarde"; }
            else
            { message.Text = "Saving buffered images, please wait..."; Text = "Saving"; }
        }

        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value);
            if (value) Application.DoEvents();
        }
    }
}
