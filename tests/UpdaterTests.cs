/*
 * Tests the Updater form against a local HTTP server that runs as a separate process. Server
 * starts UpdateServer.exe under mono on a folder, reads its first output line to learn the
 * address, and installs that address as the default web proxy, so the updater's requests reach it.
 * Each test prepares the served folder and local files first, then constructs the Updater, and
 * reads its text boxes right away. The form must therefore have finished updating by the end of
 * its constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class UpdaterTests
    {
        /// <summary>Starts the stand-in update server (stubs/UpdateServer) on a folder and makes it the proxy of
        /// this process, as http_proxy does for the program: the updater's fixed address then reaches it.</summary>
        sealed class Server : IDisposable
        {
            readonly Process process;
            public Server(string folder)
            {
                var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer.exe");
                process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + folder + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                // ReadLine blocks until the server prints this line, so the proxy is set only
                // after the server is listening. Split(' ')[2] takes the third word, the URL.
                string line = process.StandardOutput.ReadLine();   // "Listening on http://127.0.0.1:PORT/ serving ..."
                // DefaultWebProxy is process-wide and is not reset by Dispose.
                WebRequest.DefaultWebProxy = new WebProxy(line.Split(' ')[2]);
            }
            /// <summary>
            /// Kill ends the server as soon as the test leaves its using block, including when an
            /// assert throws.
            /// </summary>
            public void Dispose() { process.Kill(); process.Dispose(); }
        }

        [Fact]
        public void UpdateDeletesAndDownloadsTheListedFilesAndShowsTheNews()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateData");
            using (var dir = new Ui.TempFolder())
            using (new Server(data))
            {
                // This file stands for an old local file that the served update list tells the
                // updater to delete.
                File.WriteAllText(dir.File("MeldeVo_Old.txt"), "old");
                using (var form = new Updater.Updater())
                {
                    Assert.Contains("Update to release 1.2.0.0", Ui.Find<TextBox>(form, "Log_textBox").Text);
                    Assert.Equal("Release 1.2.0.0\r\n- MeldeVo_Old.txt replaced by MeldeVo_Notes.txt\r\n".Replace("\r\n", Environment.NewLine), Ui.Find<TextBox>(form, "WhatIsNew_textBox").Text);
                    Assert.True(Ui.Find<Button>(form, "CloseButton_button").Enabled);
                }
                // The listed old file is gone, and the new notes file matches the served copy byte
                // for byte.
                Assert.False(File.Exists(dir.File("MeldeVo_Old.txt")));
                Assert.Equal(File.ReadAllText(Path.Combine(data, "Drivers/MeldeVo_x64/MeldeVo_Notes.txt")), File.ReadAllText(dir.File("MeldeVo_Notes.txt")));
            }
        }

        [Fact]
        public void PathOutsideTheBaseFolderIsNeitherDeletedNorDownloaded()
        {
            using (var dir = new Ui.TempFolder())
            {
                string list = Directory.CreateDirectory(dir.File("server/Drivers/MeldeVo_x64")).FullName;
                File.WriteAllText(Path.Combine(list, "MeldeVo_Release.txt"), "1.2.0.0\n");
                // Both the DELETE and the COPY entry name ../outside.txt, a path that climbs out
                // of the base folder.
                File.WriteAllText(Path.Combine(list, "MeldeVo_Update.txt"), "DELETE\n../outside.txt\nCOPY\n../outside.txt\nNEWs\nDone\n");
                // list/../outside.txt resolves to server/Drivers/outside.txt, so the server really
                // has content for that path.
                File.WriteAllText(Path.Combine(list, "../outside.txt"), "served");
                File.WriteAllText(dir.File("outside.txt"), "kept");
                // With the base folder as the current directory, ../outside.txt would resolve to
                // the file holding "kept".
                Environment.CurrentDirectory = Directory.CreateDirectory(dir.File("base")).FullName;
                using (new Server(dir.File("server")))
                using (var form = new Updater.Updater())
                {
                    // Only the text after NEWs reaches the "what is new" box.
                    Assert.Equal("Done" + Environment.NewLine, Ui.Find<TextBox>(form, "WhatIsNew_textBox").Text);
                }
                // "kept" rather than a missing file or "served" shows the path was neither deleted
                // nor overwritten.
                Assert.Equal("kept", File.ReadAllText(dir.File("outside.txt")));
            }
        }
    }
}
