using System;
using System.Windows.Forms;

namespace MeldeVo
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Splash is the main form, so the application exits when it closes.
            Application.Run(new Splash());
        }
    }
}
