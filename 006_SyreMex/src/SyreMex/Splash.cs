using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Start-up form run by Program.Main: shows the program name briefly, then creates and shows
    /// the main window, and ends the program when the main window closes.
    /// </summary>
    public class Splash : Form
    {
        private Timer SplashTimer;

        public Splash()
        {
            Text = "SyreMex";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(400, 200);
            BackColor = Color.Black;
            Label title = new Label();
            title.Text = "SyreMex";
            title.ForeColor = Color.White;
            title.Font = new Font(FontFamily.GenericSansSerif, 28, FontStyle.Bold);
            title.Dock = DockStyle.Fill;
            title.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(title);

            SplashTimer = new Timer();
            SplashTimer.Interval = 1500;
            SplashTimer.Tick += SplashTimer_Tick;
            Shown += delegate { SplashTimer.Start(); };
        }

        private void SplashTimer_Tick(object sender, EventArgs e)
        {
            SplashTimer.Stop();
            MainWindow main = new MainWindow();
            main.FormClosed += delegate { Close(); };
            Hide();
            main.Show();
        }
    }
}
