/*
 * Downloads an update list over HTTP and applies it to the working folder while showing progress
 * in a form. The constructor does all the work before the message loop starts. It shows the form,
 * reads the online release version, then walks the list, deleting and downloading files and
 * showing news text. Both text helpers call Application.DoEvents so the form repaints during this
 * synchronous work. The Close button is enabled only once processing ends, successfully or not.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.IO;
using Microsoft.Win32;

namespace Updater
{
    public partial class Updater : Form
    {
        /// <summary>
        /// Set by m_CheckForOnlineRelease; stays null when reading or parsing the release file
        /// fails.
        /// </summary>
        System.Version OnlineReleaseVersion;

        public Updater()
        {
            InitializeComponent();

            // The form is shown here because Application.Run has not been reached yet; without
            // this the log would not be visible while the update runs.
            this.Show();            

            Thread.Sleep(200);

            // A null result from a failed check concatenates as empty text, so the line reads just
            // the prefix.
            m_UpdateLogTextbox("Update to release " + m_CheckForOnlineRelease());

            m_UpdateFileFromList();
        }

        private bool m_RemoteFileExists(string url)
        {
            // Sends a HEAD request and gives true only for a 200 response; any exception,
            // including the WebException GetResponse throws for error statuses, gives false.
            try
            {
                //Creating the HttpWebRequest
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                //Setting the Request method HEAD, you can also use GET too.
                request.Method = "HEAD";
                //Getting the Web Response.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                //Returns TRUE if the Status code == 200
                return (response.StatusCode == HttpStatusCode.OK);
            }
            catch
            {
                //Any exception will returns false.
                return false;
            }
        }

        // Entries of the update list are relative to the working folder and must stay inside it
        private static bool m_IsInsideBaseFolder(string path)
        {
            string baseFolder = Path.GetFullPath(Directory.GetCurrentDirectory());
            // The trailing separator keeps a sibling such as C:\AppOld from passing the prefix
            // test for C:\App.
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves .. segments, so with base C:\App\ the entry ..\x.dll becomes
            // C:\x.dll and is rejected; an absolute entry replaces the base in Combine and is
            // checked the same way.
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, path));
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        void m_UpdateFileFromList()
        {
            WebClient client = new WebClient();

            WebClient client2 = new WebClient();

            try
            {
                Stream Update_File_Stream;

                StreamReader Update_List;

                string update_file;

                // The list has a first line DELETE, then paths to delete up to COPY, then paths to
                // download up to NEWs, then free text for the news box; any other first line
                // changes nothing.
                Update_File_Stream = client.OpenRead("http://updates.example/Drivers/MeldeVo_x64/MeldeVo_Update.txt");

                Update_List = new StreamReader(Update_File_Stream);

                update_file = "";

                //Parsing file list and transfering files
                if (Update_List.ReadLine() == "DELETE")
                {
                    update_file = Update_List.ReadLine();


                    while (update_file != null && update_file != "COPY")
                    {
                        // Missing files are skipped silently; only existing files inside the
                        // working folder are deleted and logged.
                        if (File.Exists(update_file) && m_IsInsideBaseFolder(update_file))
                        {
                            File.Delete(update_file);

                            m_UpdateLogTextbox("Delete : " + update_file);
                        }

                        update_file = Update_List.ReadLine();

                    }
                    // Moves past the COPY marker line.
                    update_file = Update_List.ReadLine();

                    while (update_file != "NEWs")
                    {
                        if (m_IsInsideBaseFolder(update_file))
                        {
                            // The existing file is removed first so the download replaces it; the
                            // remote path is the base address with the entry appended unchanged.
                            if (File.Exists(update_file))
                            {
                                File.Delete(update_file);
                            }

                            client2.DownloadFile("http://updates.example/Drivers/MeldeVo_x64/" + update_file, update_file);

                            m_UpdateLogTextbox("Copy : " + update_file);
                        }

                        update_file = Update_List.ReadLine();
                    }

                    Application.DoEvents();

                    // Peek returns -1 at end of stream, so every remaining line is read; blank
                    // lines are dropped.
                    while (Update_List.Peek() >= 0)
                    {
                        update_file = Update_List.ReadLine();

                        if (update_file != "")
                        {
                            m_UpdateWhatsNewTextbox(update_file);
                        }
                    }

                    Application.DoEvents();

                    Update_List.Close();
                }

                Application.DoEvents();

                // Enabling Close marks the end of processing.
                CloseButton_button.Enabled = true;
            }
            catch
            {
                // Any failure in download, file access or deletion lands here, leaving earlier
                // deletions and copies in place.
                m_UpdateWhatsNewTextbox("Error accessing online file");

                CloseButton_button.Enabled = true;
            }
        }

        System.Version m_CheckForOnlineRelease()
        {
            WebClient client = new WebClient();

            try
            {
                // get online release file
                Stream Update_File_Stream;

                StreamReader Update_Measure_List;

                Update_File_Stream = client.OpenRead("http://updates.example/Drivers/MeldeVo_x64/MeldeVo_Release.txt");

                Update_Measure_List = new StreamReader(Update_File_Stream);

                string Release_Number;

                Release_Number = Update_Measure_List.ReadLine();

                // Version needs two to four numeric parts, such as 2.1.0; a missing line or other
                // text throws and the method returns null.
                OnlineReleaseVersion = new System.Version(Release_Number);

                Update_Measure_List.Close();

                return OnlineReleaseVersion;
            }
            catch
            {
                return(null);
            }
        }

        // Update/Use Textbox with time stamp and new line
        void m_UpdateLogTextbox(string Log)
        {
            // Time parts are not zero-padded, so 9:05:03 is written as 9:5:3.
            Log_textBox.Text = Log_textBox.Text + System.DateTime.Now.Hour.ToString() + ":" + System.DateTime.Now.Minute.ToString() + ":" + System.DateTime.Now.Second.ToString() + " " + Log + Environment.NewLine;
            // Moving the caret to the end and scrolling keeps the newest line in view.
            Log_textBox.SelectionStart = Log_textBox.Text.Length;
            this.Log_textBox.ScrollToCaret();

            // DoEvents lets the form repaint between steps, since all work runs on the UI thread
            // inside the constructor.
            Application.DoEvents();
        }

        // Update/Use Textbox with new line (Whats New)
        void m_UpdateWhatsNewTextbox(string Log)
        {
            WhatIsNew_textBox.Text = WhatIsNew_textBox.Text + Log + Environment.NewLine;
            WhatIsNew_textBox.SelectionStart = WhatIsNew_textBox.Text.Length;
            this.WhatIsNew_textBox.ScrollToCaret();

            Application.DoEvents();
        }

        private void CloseButton_button_Click(object sender, EventArgs e)
        {
            // Closing the only form ends Application.Run and with it the program.
            Close();
        }
    }
}
