/*
 * Starts the WinForms application: declares the process DPI-aware, applies visual styles, hooks an
 * assembly resolver for PylonC.NET, then runs the Splash form on this STA thread until it closes.
 */
using System;

using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SyreMex
{
    static class Program
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetProcessDPIAware();


        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Called before any window exists, so Windows does not bitmap-scale the forms on
            // high-DPI screens.
            SetProcessDPIAware();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);


            Form activeForm = Form.ActiveForm;

            // The resolver answers only for PylonC.NET, matched case-insensitively, and loads it
            // from a folder under the SDK ROOT environment variable; every other name gets null.
            AppDomain.CurrentDomain.AssemblyResolve += delegate (object sender, ResolveEventArgs eventArgs) {

                AssemblyName name = new AssemblyName(eventArgs.Name);
                string resourceName = name.Name + ".dll";
                if (!string.Equals(name.Name, "PylonC.NET", StringComparison.OrdinalIgnoreCase))
                    return null;
                return Assembly.LoadFile(Path.Combine(Environment.GetEnvironmentVariable("SDK ROOT"), @"pylonc.net\bin\PylonC.NET.dll"));
            };

            Application.Run(new Splash());


        }
    }
}
