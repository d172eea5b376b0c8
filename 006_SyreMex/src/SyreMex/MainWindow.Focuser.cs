/*
 * Drives an ASCOM focuser and mount from the main window. A polling loop reads focuser position
 * and temperature every 3 seconds into shared fields and pushes them to labels through UIThread.
 * Focuser moves and reads requested by buttons or the jog window each run on a new background
 * thread, so the UI handlers return at once. Mount menu handlers stop the preview, choose, connect
 * or disconnect the mount, then restart the preview, and allow autoguiding only when the mount
 * supports pulse guiding. Errors go to ShowException, and m_WriteException appends timestamped
 * text to a log file.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Threading;


namespace SyreMex
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Polls until Ascom_Foc_Connected or GetFocuserStats turns false. The flags are checked
        /// only at the top of each cycle, so clearing one takes effect after the current sleep and
        /// reads finish. The call blocks its thread for as long as polling continues.
        /// </summary>
        private void FocuserGetPosTemp()
        {
            // The try wraps the whole while, so any exception ends polling for good rather than
            // skipping one cycle.
            try
            {
            while (Ascom_Foc_Connected && GetFocuserStats)
            {
                // The sleep comes before the reads, so the first values appear about 3 seconds
                // after polling starts.
                System.Threading.Thread.Sleep(3000);
                if (TraceOn) m_WriteTracefile("Getting ASCOM focuser data");
                FocuserCurrentPos = Ascom_Focuser.GetFocuserPresentPosition();
                if (TraceOn) m_WriteTracefile("ASCOM focuser position :" + FocuserCurrentPos.ToString());
                FocuserCurrentTemp = Ascom_Focuser.GetFocusertemp();
                if (TraceOn) m_WriteTracefile("ASCOM focuser temp :" + FocuserCurrentTemp.ToString());

                // Label writes are marshalled to the UI thread. The status label queries the
                // focuser again instead of reusing FocuserCurrentPos, so the two labels can
                // briefly show different positions.
                this.UIThread(delegate
                {
                    FocuserPos_Label.Text = FocuserCurrentPos.ToString();
                    FocuserTemp_Label.Text = string.Format("{0:0.00}", FocuserCurrentTemp);
                    StatusFocuserPos_label.Text = "Position " + Ascom_Focuser.GetFocuserPresentPosition().ToString();
                });
            }
            }
            catch (Exception exp) { ShowException(exp, " ASCOM focuser position Get" + Ascom_Focuser.LastException + ""); }
        }

        /// <summary>
        /// Acts only on absolute focusers; for a relative focuser it does nothing. It reads the
        /// shared TargetPosition field, and the position label changes only when the move call
        /// reports success.
        /// </summary>
        private void FocuserMoveTo()
        {
            try
            {
            if (Ascom_Focuser.FocuserAbsolute)
            {
                if (Ascom_Focuser.MoveFocuserToPositionAbsolute(TargetPosition))
                {
                    this.UIThread(delegate
                    {
                        FocuserPos_Label.Text = Ascom_Focuser.GetFocuserPresentPosition().ToString();
                    });
                }
            }
            }
            catch (Exception exp) { ShowException(exp, " ASCOM focuser absolute move" + Ascom_Focuser.LastException + ""); }
        }

        /// <summary>
        /// Each click starts a new thread with no check for a move already running, so repeated
        /// clicks issue overlapping move requests.
        /// </summary>
        private void FocuserMoveTo_button1_Click(object sender, EventArgs e)
        {
            ThreadStart FocuserMoveTo_thread = new ThreadStart(FocuserMoveTo);
            Thread FocuserMoveTo_running = new Thread(FocuserMoveTo_thread);
            FocuserMoveTo_running.Name = "Focuser Move threead";
            FocuserMoveTo_running.Start();
        }

        /// <summary>
        /// The jog window is created once and kept in Jog. Later opens re-show that instance, bring
        /// it forward and re-enable its PosTimer instead of building a new one.
        /// </summary>
        private void focuserJogWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (Jog == null)
                {
                    Jog = new FocuserJog(this);
                    Jog.Owner = this;
                    Jog.Show(this);
                }
                else
                {
                    Jog.Show(this);
                    Jog.BringToFront();
                    Jog.PosTimer.Enabled = true;
                }
            }
            catch (Exception exp)
            {
                ShowException(exp, " Error in opening focuser jog window");
            }
        }

        /// <summary>
        /// Silently does nothing when there is no focuser object or it is not connected. Otherwise
        /// the move runs on its own thread, and calls are not serialized.
        /// </summary>
        public void m_MoveFocuserToRelative(int move)
        {
            if (Ascom_Focuser != null)
            {
                if (Ascom_Focuser.FocuserConnected == true)
                {
                    Thread focuser = new Thread(() => m_moveFocuserToRelativeThread(move));
                    focuser.Start();
                }
            }
        }

        private void m_moveFocuserToRelativeThread(int move)
        {
            try
            {
                Ascom_Focuser.MoveFocuserToPositionRelative(move);
            }
            catch (Exception exp) { ShowException(exp, " ASCOM focuser relative move from Jog" + Ascom_Focuser.LastException + ""); }
        }

        /// <summary>
        /// Same guard and threading as the relative move, but the value is a target position rather
        /// than an offset.
        /// </summary>
        public void m_MoveFocuserToAbsolute(int move)
        {
             if (Ascom_Focuser != null)
            {
                if (Ascom_Focuser.FocuserConnected == true)
                {
                    Thread focuser = new Thread(() => m_moveFocuserToAbsoluteThread(move));
                    focuser.Start();
                }
            }
        }
        private void m_moveFocuserToAbsoluteThread(int move)
        {
                try
                {
                    Ascom_Focuser.MoveFocuserToPositionAbsolute(move);
                }
                catch (Exception exp) { ShowException(exp, " ASCOM focuser relative move from Jog" + Ascom_Focuser.LastException + ""); }
        }

        /// <summary>
        /// Returns the cached FocuserCurrentPos right away, before the thread started here has
        /// refreshed it, so the value comes from an earlier read. It returns 0 when disconnected,
        /// which a caller cannot tell apart from a real position of 0.
        /// </summary>
        public int m_GetFocuserPosJog()
        {
            try
            {
                if (Ascom_Focuser != null)
                {
                    if (Ascom_Focuser.FocuserConnected == true)
                    {
                        Thread Getfoc = new Thread(() => m_GetFocuserPosJogThread());
                        Getfoc.Start();
                        return FocuserCurrentPos;
                    }
                }
                return 0;
            }
            catch (Exception exp)
            {
                ShowException(exp, "Getfoc pos " + Cameras.GetLastErrorMessage());
                return 0;
            }
        }

        /// <summary>
        /// Writes the same shared fields as the polling loop, so whichever thread finishes last
        /// sets the values.
        /// </summary>
        public void m_GetFocuserPosJogThread()
        {
            try
            {
                FocuserCurrentTemp = Ascom_Focuser.GetFocusertemp();
                FocuserCurrentPos = Ascom_Focuser.GetFocuserPresentPosition();
            }
            catch (Exception exp) { ShowException(exp, " ASCOM focuser position Get" + Ascom_Focuser.LastException + ""); }
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }

        private void DiskFreeSpace_label_Click(object sender, EventArgs e)
        {

        }

        private void SaveFPS_Label_Click(object sender, EventArgs e)
        {

        }

        private void LostFrames_Label_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The preview is stopped while the chooser runs. An empty name is treated as no choice and
        /// leaves the connect item and INI file untouched. If ChooseMount throws, ContinuousShot is
        /// skipped and the preview stays stopped.
        /// </summary>
        private void chooseMountToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.Stop();
                MountName = Ascom_Mount.ChooseMount();
                if(MountName != "")
                {
                    connectMountToolStripMenuItem.Enabled = true;
                    connectMountToolStripMenuItem.Text = "Connect";
                    StatusMountConnected_name_Label.Text = "Mount chosen : " + MountName;
                    m_WriteASCOMNamesInINIFile();
                }
                this.ContinuousShot();
                if (TraceOn) m_WriteTracefile("Mount selected :" + MountName);
            }
            catch (Exception exp)
            {
                ShowException(exp, " ASCOM choose mount" + Ascom_Mount.LastException + "");
            }
        }

        /// <summary>
        /// Acts as a toggle: it connects when MountConnected is false and disconnects otherwise.
        /// </summary>
        private void connectMountToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Ascom_Mount.MountConnected == false)
            {
                try
                {
                    // The preview is stopped only if streaming is checked, and it is restarted
                    // under the same condition below.
                    if (Stream_Preview_Checkbox.Checked == true)
                    {
                        this.Stop();
                    }
                    if (Ascom_Mount.ConnectionMount() == true)
                    {
                        if (TraceOn) m_WriteTracefile("Mount connected : " + MountName);
                        StatusMountConnected_name_Label.Text = "Mount connected : " + MountName;
                        connectMountToolStripMenuItem.Text = "Disconnect";
                    }
                    // Copies the mount's real state even when the connection attempt returned
                    // false, so the flag never claims a failed connection.
                    Ascom_Mount_Connected = Ascom_Mount.MountConnected;
                    if (Stream_Preview_Checkbox.Checked == true)
                    {
                        this.ContinuousShot();
                    }
                    // Autoguiding needs both a live connection and pulse-guide support. Otherwise
                    // the checkbox is disabled, which also covers a failed connect.
                    if( Ascom_Mount.MountConnected == true && Ascom_Mount.HasMountPulseGuide() == true)
                    {
                        Autoguide_checkBox.Enabled = true;
                    }
                    else
                    {
                        Autoguide_checkBox.Enabled = false;
                    }
                }
                catch (Exception exp)
                {
                    StatusMountConnected_name_Label.Text = "Error connecting Mount : " + MountName;
                    ShowException(exp, " ASCOM connect Mount" + Ascom_Mount.LastException + "");
                }
            }
            else
            {
                try
                {
                    // The labels and flag change only when the disconnect reports success;
                    // otherwise the menu still reads "Disconnect".
                    if(Ascom_Mount.Deconnectionmount() == true)
                    {
                        connectMountToolStripMenuItem.Text = "Connect";
                        StatusMountConnected_name_Label.Text = "Disconnected Mount : " + MountName;
                        Ascom_Mount_Connected = Ascom_Mount.MountConnected;
                        Autoguide_checkBox.Enabled = false;
                    }
                }
                catch (Exception exp)
                {
                    StatusMountConnected_name_Label.Text = "Error disconnecting Mount : " + MountName + " connection status : " + Ascom_Mount.Connected.ToString();
                    ShowException(exp, " ASCOM connect Mount" + Ascom_Mount.LastException + "");
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Opens the log for each call, appending if the file exists and creating it otherwise. The
        /// relative path resolves against the current working directory.
        /// </summary>
        public void m_WriteException(string ExceptionText)
        {
            try
            {
                if (System.IO.File.Exists("exceptions_log.txt"))
                {
                    ExceptionLog = new System.IO.StreamWriter("exceptions_log.txt", true);
                }
                else
                {
                    ExceptionLog = new System.IO.StreamWriter("exceptions_log.txt");
                }
                // Timestamp parts are not zero-padded, so 9:05:03 is written as 9:5:3.
                ExceptionLog.WriteLine("Exception added : " + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + " / " + DateTime.Now.Hour.ToString() + ":" + DateTime.Now.Minute.ToString() + ":" + DateTime.Now.Second.ToString() + ":" + DateTime.Now.Millisecond.ToString());
                ExceptionLog.WriteLine(ExceptionText);
                // Closing after each entry flushes it to disk and releases the file before the
                // next call reopens it.
                ExceptionLog.Close();
            }
            catch
            {
            }
        }
    }
}
