/*
 * Runs timed acquisitions: a set number of capture windows of fixed length with a pause between
 * them, optionally starting at a given clock time. LostFocus handlers check the entered values and
 * store them in the Timed_* fields, converting duration and pause from seconds to milliseconds.
 * Timed_Start_Button_Click prepares a GNK or SER writer and a save thread, then starts
 * m_Timed_Control_Loop on its own thread. That loop polls every 200 ms and opens or closes each
 * window by setting SavingInProgress. The loop ends itself after Timed_Repeat windows, or
 * Timed_Stop_Button_Click clears TimedInProgress and joins it. KeyPress handlers limit the timed,
 * sequence and filter wheel boxes to digits, allowing decimal separators in some boxes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ASCOM.DriverAccess;
using System.Threading;

using ASCOM.DeviceInterface;

namespace SyreMex
{
    partial class MainWindow
    {
        #region "Timed parameters events"
        /// <summary>
        /// Empty text leaves Timed_Start_Hours as it was. A value outside 0 to 24 clears the box
        /// and also keeps the old value.
        /// </summary>
        private void Timed_Hour_Inputbox_LostFocus(object sender, EventArgs e)
        {
            if (!(Timed_Hour_Inputbox.Text == ""))
            {
                if ((int.Parse(Timed_Hour_Inputbox.Text) < 0 || int.Parse(Timed_Hour_Inputbox.Text) > 24))
                {
                    MessageBox.Show("Incorrect hour format");
                    Timed_Hour_Inputbox.Text = "";
                }
                else
                {
                    Timed_Start_Hours = int.Parse(Timed_Hour_Inputbox.Text);
                }
            }
        }
        /// <summary>
        /// Digits and control keys pass, and any other key is dropped by setting Handled. Every
        /// digit-only box below uses this same filter.
        /// </summary>
        private void Timed_Hour_Inputbox_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Minutes accept 0 to 59; out-of-range input clears the box and keeps the previous
        /// Timed_Start_Minutes.
        /// </summary>
        private void Timed_Minutes_InputBox_LostFocus(object sender, EventArgs e)
        {
            if (!(Timed_Minutes_InputBox.Text == ""))
            {
                if ((int.Parse(Timed_Minutes_InputBox.Text) < 0 || int.Parse(Timed_Minutes_InputBox.Text) > 59))
                {
                    MessageBox.Show("Incorrect minutes format");
                    Timed_Minutes_InputBox.Text = "";
                }
                else
                {
                    Timed_Start_Minutes = int.Parse(Timed_Minutes_InputBox.Text);
                }
            }
        }
        private void Timed_Minutes_InputBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Seconds follow the same 0 to 59 rule and keep the previous Timed_Start_Seconds when the
        /// input is rejected.
        /// </summary>
        private void timed_seconds_inputbox_LostFocus(object sender, EventArgs e)
        {
            if (!(timed_seconds_inputbox.Text == ""))
            {
                if ((int.Parse(timed_seconds_inputbox.Text) < 0 || int.Parse(timed_seconds_inputbox.Text) > 59))
                {
                    MessageBox.Show("Incorrect seconds format");
                    timed_seconds_inputbox.Text = "";
                }
                else
                {
                    Timed_Start_Seconds = int.Parse(timed_seconds_inputbox.Text);
                }
            }
        }
        private void timed_seconds_inputbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Zero is rejected. Any other value is taken as seconds and stored in milliseconds, so 90
        /// becomes 90,000. Empty text keeps the previous Timed_Duration.
        /// </summary>
        private void Timed_duration_Inputbox_LostFocus(object sender, EventArgs e)
        {
            if (!(Timed_duration_Inputbox.Text == ""))
            {
                if ((int.Parse(Timed_duration_Inputbox.Text) == 0))
                {
                    MessageBox.Show("Incorrect format");
                    Timed_duration_Inputbox.Text = "";
                }
                else
                {
                    Timed_Duration = long.Parse(Timed_duration_Inputbox.Text) * 1000;
                }
            }
        }
        private void Timed_duration_Inputbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Same rule as the duration: 30 becomes 30,000 ms in Timed_Pause, and zero is rejected. An
        /// empty box becomes a zero pause only when Start is clicked.
        /// </summary>
        private void Timed_Pause_Inputbox_LostFocus(object sender, EventArgs e)
        {
            if (!(Timed_Pause_Inputbox.Text == ""))
            {
                if ((int.Parse(Timed_Pause_Inputbox.Text) == 0))
                {
                    MessageBox.Show("Incorrect format");
                    Timed_Pause_Inputbox.Text = "";
                }
                else
                {
                    Timed_Pause = int.Parse(Timed_Pause_Inputbox.Text) * 1000;
                }
            }
        }

        private void Timed_Pause_Inputbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Stored without a range check. The loop ends once SequenceNumber reaches this value, so 0
        /// and 1 both give a single window.
        /// </summary>
        private void Timed_Repeat_Inputbox_LostFocus(object sender, EventArgs e)
        {
            if (!(Timed_Repeat_Inputbox.Text == ""))
            {
                Timed_Repeat = int.Parse(Timed_Repeat_Inputbox.Text);
            }
        }
        private void Timed_Repeat_Inputbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Refuses to start while Timed_Duration is zero. Otherwise it resets the counters and
        /// display, fills the empty start, pause and repeat fields, and prepares the writer and
        /// save thread. The control loop is started last, so both are in place before it runs.
        /// </summary>
        private void Timed_Start_Button_Click(object sender, EventArgs e)
        {
            GNK_InProgress = false;
            if (Timed_Duration == 0)
            {
                MessageBox.Show("Duration equal 0");
            }
            else
            {
                Timed_Stop_Button.Enabled = true;
                m_ResetTimer();
                Timed_Start_Button.Enabled = false;
                SavedLostFrames = 0;
                LostFrames_Label.Text = "0";
                m_InitTimeDisplay();
                // An empty hour box means start now, and the current hour, minute and second are
                // copied in. The minutes and seconds boxes are not checked here.
                if (Timed_Hour_Inputbox.Text == "")
                {
                    Timed_Start_Hours = DateTime.Now.Hour;
                    Timed_Start_Minutes = DateTime.Now.Minute;
                    Timed_Start_Seconds = DateTime.Now.Second;
                }
                if (Timed_Pause_Inputbox.Text == "")
                {
                    Timed_Pause = 0;
                }
                if (Timed_Repeat_Inputbox.Text == "")
                {
                    Timed_Repeat = 0;
                }

                TimedInProgress = true;
                // With a start time entered, only the loop's time match starts the first
                // sequence; without one, the next-sequence test starts it at once.
                NextSequenceStartTime = Timed_Hour_Inputbox.Text == "" ? 0 : double.MaxValue;
                StartTime = m_GetSysTime();
                ImageSaved = 0;
                SequenceNumber = 0;
                Tiff_Directory_Exists = false;
                // Created here but started at the end, after the writer and save thread are set
                // up.
                TimedThread = new System.Threading.Thread(m_Timed_Control_Loop);
                TimedStatus_Label.Text = "Started";

                m_Disable_Acquisition_Controls();
                if (GNK_radio.Checked)
                {
                    // Each writer branch sets RunInProgress and starts its own save thread running
                    // m_SaveImageLoop.
                    GNK = new gnk();
                    m_SetGNKParameters(GNK, Cameras);
                    RunInProgress = true;
                    ImageSaveThread = new System.Threading.Thread(m_SaveImageLoop);
                    ImageSaveThread.Start();
                }
                // Like the GNK writer, the SER writer depends on the radio button alone.
                if (SER_Radio.Checked)
                {
                    ser = new SER();
                    string Pix = Cameras.a_CameraParameters.PixelFormat;
                    // For AVT cameras set to Mono16, the SER writer gets Mono12 when AVTDepth is
                    // 12, or Mono14 when it is 14; any other depth stays Mono16.
                    if (Camera_Supplier == "AVT" && Cameras.a_CameraParameters.PixelFormat == "Mono16" && Cameras.a_CameraParameters.AVTDepth == 12) Pix = "Mono12";
                    if (Camera_Supplier == "AVT" && Cameras.a_CameraParameters.PixelFormat == "Mono16" && Cameras.a_CameraParameters.AVTDepth == 14) Pix = "Mono14";
                    ser.m_SetParameters(Cameras.a_CameraParameters.Width, Cameras.a_CameraParameters.Height, Pix, directory);
                    RunInProgress = true;
                    ImageSaveThread = new System.Threading.Thread(m_SaveImageLoop);
                    ImageSaveThread.Start();
                }
                TimedThread.Start();

            }
            if (TraceOn) m_WriteTracefile("Timed started");
        }
        /// <summary>
        /// Polls on a worker thread until TimedInProgress is cleared. Each pass runs three checks
        /// in order: the start-time match, the next-window time, and the end of the current window.
        /// The start checks need SavingInProgress false and the end check needs it true, so at most
        /// one window is open at a time. Label changes go through BeginInvoke when called off the
        /// UI thread.
        /// </summary>
        private void m_Timed_Control_Loop()
        {
            double InitSequence = m_GetSysTime();
            double NowLong = 0;
            while (TimedInProgress)
            {
                Now = System.DateTime.Now;
                NowLong = m_ConvertTime(Now);
                // Matches on the exact second. With a 200 ms poll each second is seen several
                // times, and the !SavingInProgress test prevents a second start within it.
                if (Timed_Start_Hours == Now.Hour && Timed_Start_Minutes == Now.Minute && Timed_Start_Seconds == Now.Second && !SavingInProgress) //lancement de la premiere sequence
                {
                    SequenceStartTime = NowLong;
                    SequenceEnd = SequenceStartTime + Timed_Duration;
                    SavingInProgress = true;
                    // When the preview is already streaming, only the saving flag changes;
                    // otherwise continuous grabbing starts here.
                    if (Stream_Preview_Checkbox.Checked == false) ContinuousShot();
                    if (TimedStatus_Label.InvokeRequired) TimedStatus_Label.BeginInvoke((MethodInvoker)delegate () { TimedStatus_Label.Text = "Acquiring first sequence"; });
                    else TimedStatus_Label.Text = "Acquiring first sequence";
                }
                // Also opens the first window when no start time was entered, since
                // NextSequenceStartTime was then set to 0. Example with a 60 s duration, a 30 s
                // pause and a repeat of 3: windows open at T, at about T+90 s and at about T+180
                // s, each closing about 60 s after it opens.
                if (NextSequenceStartTime < NowLong && !SavingInProgress)
                {
                    SequenceStartTime = NowLong;
                    SequenceEnd = SequenceStartTime + Timed_Duration;
                    SavingInProgress = true;
                    if (Stream_Preview_Checkbox.Checked == false) ContinuousShot();
                    if (TimedStatus_Label.InvokeRequired) TimedStatus_Label.BeginInvoke((MethodInvoker)delegate () { TimedStatus_Label.Text = "Acquiring sequence " + SequenceNumber.ToString(); });
                    else TimedStatus_Label.Text = "Acquiring sequence " + SequenceNumber.ToString();
                }
                // Closes the window on the first poll past SequenceEnd, so a window can run up to
                // one poll interval longer than Timed_Duration. The next start is counted from
                // this moment plus Timed_Pause.
                if (SequenceEnd < NowLong && SavingInProgress)
                {
                    SavingInProgress = false;
                    SequenceNumber++;
                    NextSequenceStartTime = NowLong + Timed_Pause;

                    if (TimedStatus_Label.InvokeRequired) TimedStatus_Label.BeginInvoke((MethodInvoker)delegate () { TimedStatus_Label.Text = "Paused"; });
                    else TimedStatus_Label.Text = "Paused";

                    // With a Timed_Repeat of 3 this is reached when the third window closes. The
                    // loop exits after this pass, and the grab is stopped unless the preview is
                    // on.
                    if (SequenceNumber >= Timed_Repeat)
                    {
                        SavingInProgress = false;
                        TimedInProgress = false;
                        if (Stream_Preview_Checkbox.Checked == false) Stop();
                        if (TimedStatus_Label.InvokeRequired) TimedStatus_Label.BeginInvoke((MethodInvoker)delegate () { TimedStatus_Label.Text = "Sequence over"; });
                        else TimedStatus_Label.Text = "Sequence over";
                        if (Timed_Stop_Button.InvokeRequired) Timed_Stop_Button.BeginInvoke((MethodInvoker)delegate () { Timed_Stop_Button.Enabled = false; });
                        else Timed_Stop_Button.Enabled = false;
                        if (Timed_Start_Button.InvokeRequired) Timed_Start_Button.BeginInvoke((MethodInvoker)delegate () { Timed_Start_Button.Enabled = true; m_enable_Acquisition_Controls(); });
                        else { Timed_Start_Button.Enabled = true; m_enable_Acquisition_Controls(); }
                    }
                }
                if (Timed_TimeCount_Label.InvokeRequired) TimedStatus_Label.BeginInvoke((MethodInvoker)delegate () { Timed_TimeCount_Label.Text = (((NowLong - InitSequence) / 1000.0)).ToString(); });
                else Timed_TimeCount_Label.Text = (((NowLong - InitSequence) / 1000.0)).ToString();
                // This 200 ms sleep sets the timing resolution of every start and end above.
                Thread.Sleep(200);
            }
            // Once the loop ends, controls are re-enabled, any open writer is closed and the save
            // thread ends. A failure there is reported and not rethrown.
            if (Stream_Preview_Checkbox.InvokeRequired) Stream_Preview_Checkbox.BeginInvoke((MethodInvoker)delegate () { Stream_Preview_Checkbox.Enabled = true; HWTrigger_checkBox.Enabled = Cameras.a_CameraParameters.TriggerSupported; });
            else { Stream_Preview_Checkbox.Enabled = true; HWTrigger_checkBox.Enabled = Cameras.a_CameraParameters.TriggerSupported; }
            try
            {
                // Which writer is closed depends on GNK_InProgress and SER_InProgress, not on the
                // radio buttons.
                if (GNK_InProgress) GNK.m_CloseWriteFile();
                if (SER_InProgress) ser.m_CloseWriteFile();
            }
            catch (Exception except)
            {
                ShowException(except, Cameras.GetLastErrorMessage() + "Close GNK file");
            }
            RunInProgress = false;
        }
        /// <summary>
        /// Runs on the UI thread. Clearing TimedInProgress first lets the loop leave on its next
        /// pass, and Join then waits for it, about one 200 ms sleep at most. The loop's BeginInvoke
        /// calls are queued rather than awaited, so they do not hold up the Join and run after this
        /// handler returns.
        /// </summary>
        private void Timed_Stop_Button_Click(object sender, EventArgs e)
        {
            TimedInProgress = false;
            Timed_Stop_Button.Enabled = false;
            Timed_Start_Button.Enabled = true;
            TimedThread.Join();
            NextSequenceStartTime = 0;
            if (Stream_Preview_Checkbox.Checked == false) Stop();
            m_enable_Acquisition_Controls();
            SavingInProgress = false;
            if (Tiff_Directory_Exists) { Tiff_Directory_Exists = false; }
            // Writes the acquisition parameters to a text file named after the open output file,
            // then closes that file. This requires both the radio selection and the in-progress
            // flag to hold.
            if (GNK_radio.Checked && GNK_InProgress)
            {
                m_SaveAcquisitionParameterToTXT(GNK.FileName + ".txt");
                GNK.m_CloseWriteFile();
            }
            if (SER_Radio.Checked && SER_InProgress)
            {
                m_SaveAcquisitionParameterToTXT(ser.FileName + ".txt");
                ser.m_CloseWriteFile();
            }
            RunInProgress = false;
            if (TraceOn) m_WriteTracefile("Timed stopped");
        }
        /// <summary>
        /// The sequence delay and repetition boxes use the same digit-only filter.
        /// </summary>
        private void Sequence_DelayBetweenFilters_Textbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }
        private void Sequence_DelayBetweenSequence_Textbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }

        private void Sequence_Repetition_Textbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }
        #endregion

        #region "filter wheel param KeyPress"
        /// <summary>
        /// The exposure and gamma boxes accept '.' and ',' as well as digits and control keys, so
        /// either decimal separator can be typed.
        /// </summary>
        private void Exp_textBox1_KeyPress_1(object sender, KeyPressEventArgs e)
        {

            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != '.') && (e.KeyChar != ','))
            {

                e.Handled = true;
            }
        }

        /// <summary>
        /// The gain, black and clock boxes accept whole numbers only.
        /// </summary>
        private void Gain_textBox1_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }



        private void Gamma_textBox1_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != '.') && (e.KeyChar != ','))
            {

                e.Handled = true;
            }
        }

        private void Black_textBox1_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }

        private void Clock_textBox1_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }

        /// <summary>
        /// The second and third filter wheel rows repeat the first row's filters: decimal for
        /// exposure and gamma, digits only for the rest.
        /// </summary>
        private void Exp_textBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != '.') && (e.KeyChar != ','))
            {

                e.Handled = true;
            }
        }

        private void Gain_textBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }

        private void Gamma_textBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != '.') && (e.KeyChar != ','))
            {

                e.Handled = true;
            }
        }

        private void Black_textBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }

        private void Clock_textBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }


        private void Exp_textBox3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != '.') && (e.KeyChar != ','))
            {

                e.Handled = true;
            }
        }

        private void Gain_textBox3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }



        private void Gamma_textBox3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != '.') && (e.KeyChar != ','))
            {

                e.Handled = true;
            }
        }

        private void Black_textBox3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }

        private void Clock_textBox3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
            {

                e.Handled = true;
            }
        }
        #endregion
    }
}
