using System;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Start-up form run by Program.Main: shows the program name briefly, then creates and shows
    /// the main window, and ends the program when the main window closes.
    /// </summary>
    public partial class Splash : Form
    {
        public Splash()
        {
            InitializeComponent();
        }

        private void Splash_Shown(object sender, EventArgs e)
        {
            SplashTimer.Start();
        }

        private void SplashTimer_Tick(object sender, EventArgs e)
        {
            SplashTimer.Stop();
            MainWindow main = new MainWindow();
            main.FormClosed += new FormClosedEventHandler(this.main_FormClosed);
            Hide();
            main.Show();
        }

        private void main_FormClosed(object sender, FormClosedEventArgs e)
        {
            Close();
        }
    }
}
