using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Tests change the working folder (the programs read their settings files from it): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Finds a form's controls by name and raises their events as the user would.</summary>
    static class Ui
    {
        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public static void Click(Control root, string name)
        {
            Control c = root.Controls.Find(name, true).Single();
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>Pumps the UI thread (camera events come in through BeginInvoke) until done, or ms have passed.</summary>
        public static bool PumpUntil(Func<bool> done, int ms = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>Answers the file dialog a handler opened on its own thread, as the user would.</summary>
        public static void AnswerFileDialog(string path)
        {
            Type dialogForm = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic);
            // The dialog pumps on its own thread: this one waits without pumping meanwhile, as Mono's
            // X11 driver crashes when two threads paint at once.
            Form form = null;
            for (int i = 0; i < 200 && form == null; i++)
            {
                Thread.Sleep(50);
                form = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.GetType() == dialogForm && f.Visible);
            }
            Assert.True(form != null, "no file dialog");
            object dialog = dialogForm.GetField("owner", Any).GetValue(form);
            ComboBox name = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog);
            Button ok = (Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog);
            object view = typeof(FileDialog).GetField("mwfFileView", Any).GetValue(dialog);
            MethodInfo changeDirectory = view.GetType().GetMethod("ChangeDirectory", Any | BindingFlags.Public, null, new[] { typeof(object), typeof(string) }, null);
            form.Invoke((Action)delegate
            {
                changeDirectory.Invoke(view, new object[] { null, Path.GetDirectoryName(path) });
                name.Text = Path.GetFileName(path);
                ok.PerformClick();
            });
            for (int i = 0; i < 200 && !form.IsDisposed && form.Visible; i++) Thread.Sleep(50);
        }

        /// <summary>A new empty folder made the working folder; the old one comes back on Dispose.</summary>
        public sealed class TempFolder : IDisposable
        {
            readonly string old = Environment.CurrentDirectory;
            public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "suite-test-" + Guid.NewGuid().ToString("N"));
            public TempFolder() { Directory.CreateDirectory(Path); Environment.CurrentDirectory = Path; }
            public string File(string name) { return System.IO.Path.Combine(Path, name); }
            public void Dispose() { Environment.CurrentDirectory = old; try { Directory.Delete(Path, true); } catch (IOException) { } }
        }
    }
}
