/*
 * Opens the converter form only if genie.bin or MeldeVo.ini exists; otherwise shows a
 * missing-licence message, in English when SolnovoENU.dll exists and in French otherwise.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace File_converter
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Relative names resolve against the current working directory, so launching from
            // another folder shows the message.
            if (File.Exists("genie.bin") || File.Exists("MeldeVo.ini"))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new convertion_fichiers());
            }
            else if (File.Exists("SolnovoENU.dll"))
                MessageBox.Show("License file not present");
            else
            {
                MessageBox.Show("Fichier de licence absent");
            }
        }
    }
}
