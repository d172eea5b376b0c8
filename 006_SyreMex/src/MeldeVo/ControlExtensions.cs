using System;
using System.Windows.Forms;

namespace SyreMex
{
    static class ControlExtensions
    {
        // Extension functions for easier thread marshalling
        public static void UIThread(this Control control, Action code)
        {
            if (control.InvokeRequired)
            {
                control.BeginInvoke(code);
                // Call and forget now!!!
                return;
            }
            code.Invoke();
        }
        public static void UIThreadInvoke(this Control control, Action code)
        {
            if (control.InvokeRequired)
            {
                // This blocks the worker, so it deadlocks if the UI thread is waiting on that
                // worker.
                control.Invoke(code);  // Call and continue as soon as GUI done!!!
                return;
            }
            code.Invoke();
        }
    }
}
