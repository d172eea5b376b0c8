/*
 * Runs the camera's acquisition modes from the main form: a timed mode, an external-trigger mode,
 * a detection mode and a gravity mode, each with start and stop handlers. In the timed mode a
 * background loop polls the clock, runs a set number of capture sequences separated by pauses, and
 * hands its label and button updates back to the UI thread. Start handlers lock the other mode
 * radios and the acquisition controls, reset counters and prepare the chosen save format (TIFF,
 * GNK or SER). Stop handlers undo this, write the acquisition parameters to a .txt file beside any
 * open GNK or SER file before closing it, and clear RunInProgress. Flags such as TimedInProgress,
 * SavingInProgress, TriggerInProgress and DetectionInProgress hold the state that the UI thread
 * and the timed loop thread share. The input-box handlers let only digits and control keys
 * through, and clamp values on focus loss before copying them into the fields the modes use.
 */
using QlmLicenseLib;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ATTO_Cores;
using IniParser;
using System.Management;
using QlmControls;

namespace MeldeVo
{
    public partial class MainWindow : Form
    {
        // The main control loop for periodic images. This thread should not directly interact with the UI because Cameras.GetLastErrorMessage()
        // last error message could become incorrect.
        private void m_Timed_Control_Loop()
        {
            // The whole loop sits inside this try, so an exception ends the loop and is passed to
            // ShowException instead of escaping the thread.
            try
            {
                // Starts measuring elapsed time at first loop
                long InitSequence = m_GetSysTime();
                // NowLong holds the current poll's time in the units m_ConvertTime returns, and
                // all start, end and pause comparisons below use it.
                long NowLong = 0;
                // For each ATSpooler loop
                while (TimedInProgress)
                {
                    // Gets high precision windows time
                    Now = DateTime.Now;
                    NowLong = m_ConvertTime(Now);

                    // A fixed start time fires only when hour, minute and second all match the
                    // clock and no sequence is running. Polling every 200 ms sees the same second
                    // several times, and setting SavingInProgress here keeps the later polls in
                    // that second from starting the sequence again.
                    if (Timed_Start_Hours == Now.Hour && Timed_Start_Minutes == Now.Minute && Timed_Start_Seconds == Now.Second && !SavingInProgress)
                    {
                        SequenceStartTime = NowLong;
                        // A sequence's end time is its start plus Timed_Duration; for example a
                        // start of 1000 with a duration of 5000 makes the sequence end at the
                        // first poll after 6000.
                        SequenceEnd = SequenceStartTime + Timed_Duration;
                        SavingInProgress = true;
                        // When the preview is already streaming, the camera is running, so
                        // acquisition is started only when the preview is off.
                        if (!Stream_Preview_Checkbox.Checked)
                        {
                            ContinuousShot();
                        }

                        // This code runs on the timed thread, so label changes are posted with
                        // BeginInvoke, which does not wait for the UI thread and lets the loop
                        // keep polling.
                        if (TimedStatus_Label.InvokeRequired)
                        {
                            TimedStatus_Label.BeginInvoke((MethodInvoker)(() => TimedStatus_Label.Text = "Acquiring first sequence"));
                        }
                        else
                        {
                            TimedStatus_Label.Text = "Acquiring first sequence";
                        }
                    }

                    // Later sequences start once the pause has passed. With no start time
                    // entered, NextSequenceStartTime is zero until the first sequence ends, so
                    // this test also starts the first sequence on the first poll.
                    if (NextSequenceStartTime < NowLong && !SavingInProgress)
                    {
                        // SavingInProgress set here also blocks this same test on later polls
                        // until the end test below clears it.
                        SequenceStartTime = NowLong;
                        SequenceEnd = SequenceStartTime + Timed_Duration;
                        SavingInProgress = true;
                        if (!Stream_Preview_Checkbox.Checked)
                        {
                            ContinuousShot();
                        }

                        if (TimedStatus_Label.InvokeRequired)
                        {
                            // SequenceNumber grows only when a sequence ends, so the label shows
                            // how many sequences have already finished.
                            TimedStatus_Label.BeginInvoke((MethodInvoker)(() => TimedStatus_Label.Text = ("Acquiring sequence " + SequenceNumber.ToString())));
                        }
                        else
                        {
                            TimedStatus_Label.Text = "Acquiring sequence " + SequenceNumber.ToString();
                        }
                    }

                    // The test is a strict comparison made once per poll, so a sequence ends at
                    // the first poll after SequenceEnd and can run up to one poll interval longer
                    // than Timed_Duration.
                    if (SequenceEnd < NowLong && SavingInProgress)
                    {
                        SavingInProgress = false;
                        SequenceNumber++;
                        // The pause counts from the poll that ended the sequence; an end seen at
                        // 6100 with a pause of 3000 lets the next sequence start at the first poll
                        // after 9100.
                        NextSequenceStartTime = NowLong + Timed_Pause;

                        if (TimedStatus_Label.InvokeRequired)
                        {
                            TimedStatus_Label.BeginInvoke((MethodInvoker)(() => TimedStatus_Label.Text = "Paused"));
                        }
                        else
                        {
                            TimedStatus_Label.Text = "Paused";
                        }

                        // Once the finished count reaches Timed_Repeat the run ends. Clearing
                        // TimedInProgress makes this the last loop pass, the camera is stopped
                        // unless the preview still needs it, and the mode controls are enabled
                        // again on the UI thread.
                        if (SequenceNumber >= Timed_Repeat)
                        {
                            SavingInProgress = false;
                            TimedInProgress = false;
                            if (!Stream_Preview_Checkbox.Checked)
                            {
                                Stop();
                            }

                            if (TimedStatus_Label.InvokeRequired)
                            {
                                TimedStatus_Label.BeginInvoke((MethodInvoker)(() => TimedStatus_Label.Text = "Sequence over"));
                            }
                            else
                            {
                                TimedStatus_Label.Text = "Sequence over";
                            }

                            if (Timed_Stop_Button.InvokeRequired)
                            {
                                Timed_Stop_Button.BeginInvoke((MethodInvoker)(() => Timed_Stop_Button.Enabled = false));
                            }
                            else
                            {
                                Timed_Stop_Button.Enabled = false;
                            }

                            if (Timed_Start_Button.InvokeRequired)
                            {
                                // m_enable_Acquisition_Controls runs inside the same posted
                                // delegate so it also executes on the UI thread.
                                Timed_Start_Button.BeginInvoke((MethodInvoker)(() => { Timed_Start_Button.Enabled = true; m_enable_Acquisition_Controls(); }));
                            }
                            else
                            {
                                Timed_Start_Button.Enabled = true;
                                m_enable_Acquisition_Controls();
                            }

                            if (Trigger_Radiobutton.InvokeRequired)
                            {
                                Timed_Start_Button.BeginInvoke((MethodInvoker)(() => Trigger_Radiobutton.Enabled = true));
                            }
                            else
                            {
                                Timed_Start_Button.Enabled = true;
                            }

                            if (FreeRun_Radio.InvokeRequired)
                            {
                                TimedStatus_Label.BeginInvoke((MethodInvoker)(() => FreeRun_Radio.Enabled = true));
                            }
                            else
                            {
                                FreeRun_Radio.Enabled = true;
                            }

                            if (Entropy_Radio.InvokeRequired)
                            {
                                TimedStatus_Label.BeginInvoke((MethodInvoker)(() => Entropy_Radio.Enabled = true));
                            }
                            else
                            {
                                Entropy_Radio.Enabled = true;
                            }

                            if (Gravity_Radio.InvokeRequired)
                            {
                                TimedStatus_Label.BeginInvoke((MethodInvoker)(() => Gravity_Radio.Enabled = true));
                            }
                            else
                            {
                                Gravity_Radio.Enabled = true;
                            }
                        }
                    }

                    // The elapsed count is refreshed on every pass; the difference from
                    // InitSequence is divided by 1000 with integer division, so a difference of
                    // 12500 shows 12.
                    if (Timed_TimeCount_Label.InvokeRequired)
                    {
                        TimedStatus_Label.BeginInvoke((MethodInvoker)(() => Timed_TimeCount_Label.Text = ((NowLong - InitSequence) / 1000).ToString()));
                    }
                    else
                    {
                        Timed_TimeCount_Label.Text = ((NowLong - InitSequence) / 1000).ToString();
                    }

                    // The 200 ms sleep sets how finely starts, ends and pauses are detected and
                    // keeps the loop from spinning.
                    Thread.Sleep(200);
                }

                // These lines run once the loop has exited, whether after the last sequence or
                // after the stop button, so the preview checkboxes can be used again.
                if (Stream_Preview_Checkbox.InvokeRequired)
                {
                    Stream_Preview_Checkbox.BeginInvoke((MethodInvoker)(() => Stream_Preview_Checkbox.Enabled = true));
                }
                else
                {
                    StreamPreview2_Checkbox.Enabled = true;
                }

                if (StreamPreview2_Checkbox.InvokeRequired)
                {
                    Stream_Preview_Checkbox.BeginInvoke((MethodInvoker)(() => StreamPreview2_Checkbox.Enabled = true));
                }
                else
                {
                    StreamPreview2_Checkbox.Enabled = true;
                }

                // This inner try keeps a failure while closing a save file from skipping the
                // RunInProgress reset that follows.
                try
                {
                    // If a GNK save file was in progress, force it to be close
                    if (GNK_InProgress)
                    {
                        GNK.m_CloseWriteFile();
                    }

                    // If a SER save file was in progress, force it to be close
                    if (SER_InProgress)
                    {
                        ser.m_CloseWriteFile();
                    }
                }
                catch (Exception ex)
                {
                    ShowException(ex, Cameras.GetLastErrorMessage() + " Timed control loop");
                }
                // Cleared here because this is the loop thread's last step for the run.
                RunInProgress = false;
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + "Timed main loop");
            }
        }

        /// <summary>
        /// Stops a timed run from the UI thread: the mode controls are enabled first, then the
        /// handler waits for the loop thread before stopping the camera and closing any save file.
        /// </summary>
        private void Timed_Stop_Button_Click(System.Object sender, System.EventArgs e)
        {

            try
            {
                // Wait for the control loop to finish running
                TimedInProgress = false;
                Timed_Stop_Button.Enabled = false;
                Timed_Start_Button.Enabled = true;
                Gravity_Radio.Enabled = true;
                Detection_Radio.Enabled = true;
                Trigger_Radiobutton.Enabled = true;
                FreeRun_Radio.Enabled = true;
                Photometry_Radio.Enabled = true;
                Entropy_Radio.Enabled = true;
                openSolnovoConfigurationToolStripMenuItem.Enabled = true;
                saveSolnovoConfigurationToolStripMenuItem.Enabled = true;
                // Join blocks the UI thread until the loop sees TimedInProgress cleared, at most
                // about one sleep plus one pass. The loop does not deadlock on this wait because
                // it posts UI updates with BeginInvoke and never waits for them; the posted
                // updates run after this handler returns.
                TimedThread.Join();
                // Reset so that a new timed run with no start time entered begins its first
                // sequence on its first poll.
                NextSequenceStartTime = 0;
                if (!Stream_Preview_Checkbox.Checked)
                {
                    Stop();
                }
                m_enable_Acquisition_Controls();
                SavingInProgress = false;
                // If tiff LogFilex64 directory exists, deactivate it at AT loop end
                if (Tiff_Directory_Exists)
                {
                    Tiff_Directory_Exists = false;
                }

                // If a GNK save file was in progress, force it to be close
                if (GNK_radio.Checked && GNK_InProgress)
                {
                    // The parameter file is written before the data file is closed and takes the
                    // data file's name with ".txt" appended, so a FileName of X gives X.txt.
                    m_SaveAcquisitionParameterToTXT(GNK.FileName + ".txt");
                    GNK.m_CloseWriteFile();
                }

                // If a SER save file was in progress, force it to be close
                if (SER_Radio.Checked && SER_InProgress)
                {
                    m_SaveAcquisitionParameterToTXT(ser.FileName + ".txt");
                    ser.m_CloseWriteFile();
                }
                // Cleared after the save files are closed, so the run is marked finished only once
                // its output is complete.
                RunInProgress = false;

                if (TraceOn)
                {
                    m_WriteTracefile("Timed stopped");
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " Timed stop");
            }
        }

        /// <summary>
        /// The chosen directory is kept in memory even when the ini file is absent; it is saved
        /// only when MeldeVo.ini exists in the working directory.
        /// </summary>
        private void Directory_Button_Click(object sender, EventArgs e)
        {
            try
            {
                // Open a file browser to allow user to change LogFilex64 directory, change current LogFilex64 directory on screen
                folderBrowserDialog.SelectedPath = directory;

                // On Cancel the old directory is kept, yet the steps below still run and write
                // that same value back to the ini file and the label.
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    directory = folderBrowserDialog.SelectedPath;
                }

                // Modify config file to write new LogFilex64 directory

                if (File.Exists("MeldeVo.ini"))
                {
                    // The value goes to key Directory in section GeneralConfiguration, and the
                    // whole file is loaded and saved again with the new value.
                    IniData data = parser.LoadFile("MeldeVo.ini");
                    data["GeneralConfiguration"]["Directory"] = directory;
                    parser.SaveFile("MeldeVo.ini", data);
                }

                Directory_label.Text = directory;
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " Directory click");
            }
        }

        /// <summary>
        /// Checking the trigger radio switches the form to trigger mode: only the trigger group is
        /// enabled and highlighted, AVI is disabled and GNK becomes the selected format. Unchecking
        /// happens when another mode is chosen and only enables the preview checkboxes again.
        /// </summary>
        private void Trigger_Radiobutton_CheckedChanged(object sender, EventArgs e)
        {
            if (Trigger_Radiobutton.Checked)
            {
                Trigger_Group.Enabled = true;
                // Cameras without trigger burst support take one image per trigger, so the count
                // is fixed at 1 and the box is locked.
                if (!Cameras.a_CameraParameters.SupportTriggerBurst)
                {
                    Trigger_NumberImages_InputBox.Text = "1";
                    Trigger_NumberImages_InputBox.Enabled = false;
                }
                else
                {
                    Trigger_NumberImages_InputBox.Enabled = true;
                }
                FreeRun_Group.Enabled = false;
                Detection_GroupBox.Enabled = false;
                Timed_GroupBox.Enabled = false;
                FormatAVI_Radio.Enabled = false;
                FormatAVI_Radio.Checked = false;
                FormatTIFF_Radio.Enabled = true;
                FormatTIFF_Radio.Checked = false;
                GNK_radio.Checked = true;
                Gravity_Group.Enabled = false;
                // All group colours are reset before the trigger group is highlighted, so only the
                // active mode stays Lavender.
                m_ResetGroupsColor();
                Trigger_Group.BackColor = Color.Lavender;
                // Clearing the other mode radios runs their CheckedChanged handlers with Checked
                // false; setting this radio to true again changes nothing, so its own handler is
                // not raised a second time.
                FreeRun_Radio.Checked = false;
                Entropy_Group.Enabled = false;
                Timed_Radio.Checked = false;
                Trigger_Radiobutton.Checked = true;
                Detection_Radio.Checked = false;
                Gravity_Radio.Checked = false;
                Entropy_Group.Enabled = false;
                Entropy_Radio.Enabled = true;
                Entropy_Radio.Checked = false;
                Photometry_Group.Enabled = false;
                Photometry_Radio.Enabled = true;
                Photometry_Radio.Checked = false;
                // With the WelmeLio supplier, trigger start stays disabled here.
                if (Camera_Supplier == "WelmeLio")
                {
                    Trigger_Start_Button.Enabled = false;
                }
            }
            else
            {
                Stream_Preview_Checkbox.Enabled = true;
                StreamPreview2_Checkbox.Enabled = true;
            }
        }

        /// <summary>
        /// Trigger_Mode is true for rising edge and false otherwise, and the trigger start handler
        /// passes it to m_SetExternalTriggerMode.
        /// </summary>
        private void Trigger_RisingEdge_Radio_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            if (Trigger_RisingEdge_Radio.Checked)
            {
                Trigger_Mode = true;
            }
            else
            {
                Trigger_Mode = false;
            }
        }

        // Restrict acquisition of Trigger images between 1 and camera max
        private void Trigger_NumberImages_InputBox_LostFocus(System.Object sender, System.EventArgs e)
        {
            // An empty box or a value of 0 is refused with a message and replaced by 1.
            if (string.IsNullOrEmpty(Trigger_NumberImages_InputBox.Text) || int.Parse(Trigger_NumberImages_InputBox.Text) == 0)
            {
                _ = MessageBox.Show("Incorrect image count value");
                Trigger_NumberImages_InputBox.Text = "1";
                Trigger_ImageCount = 1;
            }
            else
            {
                // The count is parsed before clamping, and the clamps below overwrite it when
                // needed; with a camera maximum of 16, entering 40 leaves both the box and
                // Trigger_ImageCount at 16.
                Trigger_ImageCount = uint.Parse(Trigger_NumberImages_InputBox.Text);

                if (int.Parse(Trigger_NumberImages_InputBox.Text) < 1)
                {
                    Trigger_NumberImages_InputBox.Text = "1";
                    Trigger_ImageCount = 1;
                }

                if (int.Parse(Trigger_NumberImages_InputBox.Text) > Cameras.a_CameraParameters.TriggerBurstMax)
                {
                    Trigger_NumberImages_InputBox.Text = Cameras.a_CameraParameters.TriggerBurstMax.ToString();
                    Trigger_ImageCount = Cameras.a_CameraParameters.TriggerBurstMax;
                }
            }
        }

        private void Trigger_NumberImages_InputBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only accept numbers and no control keys
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+") &&
              !char.IsControl(e.KeyChar))
            {
                // Marking the key handled drops it; the second test lets control characters such
                // as Backspace through, so the box can still be edited.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts trigger acquisition: the preview stream is stopped, the camera is put in external
        /// trigger mode with the burst count from the box and edge from Trigger_Mode, acquisition
        /// is restarted, and the selected save format is prepared.
        /// </summary>
        private void Trigger_Start_Button_Click(object sender, EventArgs e)
        {
            GNK_InProgress = false;
            TriggerInProgress = true;
            m_ResetTimer();
            Timed_Radio.Enabled = false;
            FreeRun_Radio.Enabled = false;
            Trigger_Start_Button.Enabled = false;
            Trigger_Stop_Button.Enabled = true;
            Entropy_Radio.Enabled = false;
            Gravity_Radio.Enabled = false;
            Photometry_Radio.Enabled = false;
            // StartTime marks the run start for the time display initialised below.
            StartTime = m_GetSysTime();

            // The lost-frame count and its label restart at zero for each run.
            SavedLostFrames = 0;
            LostFrames_Label.Text = "0";
            m_InitTimeDisplay();

            if (Stream_Preview_Checkbox.Checked)
            {
                // Streaming is stopped before the trigger mode is set, and ContinuousShot restarts
                // acquisition afterwards, so the camera ends up running in trigger mode whether or
                // not the preview was on.
                Stop();
            }

            Cameras.m_SetExternalTriggerMode(int.Parse(Trigger_NumberImages_InputBox.Text), Trigger_Mode);
            ContinuousShot();

            m_Disable_Acquisition_Controls();

            // If tiff save mode is selected, activate as soon as TriggerInProgress=True
            if (FormatTIFF_Radio.Checked)
            {
                // For TIFF, saving is switched on at once and Tiff_Directory_Exists is cleared, so
                // the run starts without a directory flagged from an earlier run.
                SavingInProgress = true;
                Tiff_Directory_Exists = false;
            }

            // If GNK save mode is selected, init parameters here
            if (GNK_radio.Checked)
            {
                m_InitializeGNK();
                SavingInProgress = true;
            }

            // If SER save mode is selected, init parameters here
            if (SER_Radio.Checked)
            {
                m_InitializeSER();
                SavingInProgress = true;
            }

            if (TraceOn)
            {
                m_WriteTracefile("Trigger started, trigger image count is " + Trigger_ImageCount.ToString());
            }
        }

        /// <summary>
        /// Ends trigger acquisition in the reverse order of the start: the camera is stopped,
        /// trigger mode is turned off, the parameter files are written and open files closed, and
        /// then streaming resumes only if the preview is on.
        /// </summary>
        private void Trigger_Stop_Button_Click(object sender, EventArgs e)
        {
            TriggerInProgress = false;
            Trigger_Start_Button.Enabled = true;
            Trigger_Stop_Button.Enabled = false;
            Gravity_Radio.Enabled = true;
            Detection_Radio.Enabled = true;
            Timed_Radio.Enabled = true;
            FreeRun_Radio.Enabled = true;
            Entropy_Radio.Enabled = true;
            Photometry_Radio.Enabled = true;
            Stop();
            m_enable_Acquisition_Controls();
            SavingInProgress = false;
            // Trigger mode is turned off before any restart of the stream below, so the preview
            // runs without external triggers.
            Cameras.m_DisableExternalTriggerMode();
            // If tiff LogFilex64 directory exists, deactivate it at AT loop end
            if (Tiff_Directory_Exists)
            {
                Tiff_Directory_Exists = false;
            }

            // If a GNK save file was in progress, force it to be close
            if (GNK_radio.Checked && GNK_InProgress)
            {
                m_SaveAcquisitionParameterToTXT(GNK.FileName + ".txt");
                GNK.m_CloseWriteFile();
            }

            // If a SER save file was in progress, force it to be close
            if (SER_Radio.Checked && SER_InProgress)
            {
                m_SaveAcquisitionParameterToTXT(ser.FileName + ".txt");
                ser.m_CloseWriteFile();
            }

            // Restarted only after trigger mode is off, so the preview streams freely again.
            if (Stream_Preview_Checkbox.Checked)
            {
                ContinuousShot();
            }

            RunInProgress = false;
            if (TraceOn)
            {
                m_WriteTracefile("trigger stopped");
            }
        }

        /// <summary>
        /// The detection change value defaults to 10 when the box is empty and is clamped to 1 to
        /// 100; for example 250 becomes 100 and 0 becomes 1.
        /// </summary>
        private void detectionChange_inputbox_LostFocus(System.Object sender, System.EventArgs e)
        {
            if (detectionChange_inputbox.Text == "")
            {
                detectionChange_inputbox.Text = "10";
            }

            // Assigned before clamping; the checks below overwrite both the field and the box when
            // the value is out of range.
            DetectionThreshold = int.Parse(detectionChange_inputbox.Text);

            if (int.Parse(detectionChange_inputbox.Text) < 1)
            {
                detectionChange_inputbox.Text = "1";
                DetectionThreshold = 1;
            }

            if (int.Parse(detectionChange_inputbox.Text) > 100)
            {
                detectionChange_inputbox.Text = "100";
                DetectionThreshold = 100;
            }
        }
        private void detectionChange_inputbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only accept numbers and no control keys
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+") &&
              !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void DetectionHighPixelThreshold_Inputbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only accept numbers and no control keys
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+") &&
              !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hot-pixel threshold: values below 1 become 1, and values above 255 are reset to 100, not
        /// to 255. An empty box shows the threshold in use again.
        /// </summary>
        private void DetectionHighPixelThreshold_Inputbox_LostFocus(System.Object sender, System.EventArgs e)
        {
            if (DetectionHighPixelThreshold_Inputbox.Text == "")
            {
                DetectionHighPixelThreshold_Inputbox.Text = DetectionSeuilPixelsChaudsThreshold.ToString();
            }
            // Parsed before the range checks, which overwrite both the field and the box; 300
            // becomes 100 and 0 becomes 1.
            DetectionSeuilPixelsChaudsThreshold = int.Parse(DetectionHighPixelThreshold_Inputbox.Text);

            if (int.Parse(DetectionHighPixelThreshold_Inputbox.Text) < 1)
            {
                DetectionHighPixelThreshold_Inputbox.Text = "1";
                DetectionSeuilPixelsChaudsThreshold = 1;
            }

            if (int.Parse(DetectionHighPixelThreshold_Inputbox.Text) > 255)
            {
                DetectionHighPixelThreshold_Inputbox.Text = "100";
                DetectionSeuilPixelsChaudsThreshold = 100;
            }
        }

        /// <summary>
        /// Switches the form to detection mode, with only the detection group enabled and
        /// highlighted and GNK selected. There is no unchecked branch, so leaving this mode changes
        /// nothing here.
        /// </summary>
        private void Detection_Radio_CheckedChanged(object sender, System.EventArgs e)
        {
            if (Detection_Radio.Checked)
            {
                Detection_GroupBox.Enabled = true;
                FreeRun_Group.Enabled = false;
                Timed_GroupBox.Enabled = false;
                Trigger_Group.Enabled = false;
                Gravity_Group.Enabled = false;
                FreeRun_Radio.Enabled = true;
                Timed_Radio.Enabled = true;
                Trigger_Radiobutton.Enabled = true;
                FormatAVI_Radio.Enabled = false;
                FormatTIFF_Radio.Enabled = true;
                FormatTIFF_Radio.Checked = false;
                FormatAVI_Radio.Checked = false;
                GNK_radio.Checked = true;
                m_ResetGroupsColor();
                Detection_GroupBox.BackColor = Color.Lavender;
                FreeRun_Radio.Checked = false;
                Timed_Radio.Checked = false;
                Trigger_Radiobutton.Checked = false;
                Detection_Radio.Checked = true;
                Gravity_Radio.Checked = false;
                Entropy_Group.Enabled = false;
                Entropy_Radio.Enabled = true;
                Entropy_Radio.Checked = false;
                Photometry_Group.Enabled = false;
                Photometry_Radio.Enabled = true;
                Photometry_Radio.Checked = false;
            }
        }

        /// <summary>
        /// Starts detection: streaming is started if needed, the change threshold is clamped,
        /// counters and the reference values are reset for a fresh calibration, the save format is
        /// prepared, and the threshold boxes are locked for the run.
        /// </summary>
        private void DetectionStart_button_Click(object sender, EventArgs e)
        {

            // Enable stream behind detection
            if (!Stream_Preview_Checkbox.Checked)
            {
                ContinuousShot();
            }

            // Make sure we did not forget to enter a change of # detection
            if (detectionChange_inputbox.Text == "")
            {
                detectionChange_inputbox.Text = "10";
            }
            // The same 1 to 100 clamp as the box's focus-loss handler is applied, so the run uses
            // a valid threshold.
            DetectionThreshold = int.Parse(detectionChange_inputbox.Text);
            if (int.Parse(detectionChange_inputbox.Text) < 1)
            {
                detectionChange_inputbox.Text = "1";
                DetectionThreshold = 1;
            }

            if (int.Parse(detectionChange_inputbox.Text) > 100)
            {
                detectionChange_inputbox.Text = "100";
                DetectionThreshold = 100;
            }

            m_ResetTimer();
            GNK_InProgress = false;
            DetectionStart_button.Enabled = false;
            DetectionStop_Button.Enabled = true;
            Trigger_Radiobutton.Enabled = false;
            Entropy_Radio.Enabled = false;
            Timed_Radio.Enabled = false;
            FreeRun_Radio.Enabled = false;
            Photometry_Radio.Enabled = false;
            Gravity_Radio.Enabled = false;
            Tiff_Directory_Exists = false;
            openSolnovoConfigurationToolStripMenuItem.Enabled = false;
            saveSolnovoConfigurationToolStripMenuItem.Enabled = false;
            StartTime = m_GetSysTime();
            // The reference counters start from zero so calibration begins again on every start,
            // as the Calibrating status shows.
            DetectionReferenceImageCount = 0;
            DetectionMaxReference = 0;
            DetectionMinReference = 0;
            FrameCount = 0;
            Histogram_Checkbox.Checked = false;
            Histogram_Checkbox.Enabled = false;
            HistogramLogMode_checkBox.Enabled = false;
            CalibrationStatus_Label.Text = "Calibrating";
            DetectionInProgress = true;
            // RecalibrateT0 marks the start of the recalibration period, whose length the
            // recalibration box sets as seconds times 1000.
            RecalibrateT0 = m_GetSysTime();

            SavedLostFrames = 0;
            LostFrames_Label.Text = "0";
            m_InitTimeDisplay();

            // If tiff save mode is selected, activate Tiff logFile creation as soon as DetectionInProgress=True
            if (FormatTIFF_Radio.Checked)
            {
                // The TIFF directory is created before saving is switched off below.
                m_TiffDirectoryCreate();
            }

            m_InitReferenceHistogram();
            m_Disable_Acquisition_Controls();

            // Disable manual start / stop of tiff logFile creation when continous + detection mode is selected
            if (FormatTIFF_Radio.Checked)
            {
                SavingInProgress = false;
            }

            // If GNK save mode is selected, init parameters here
            if (GNK_radio.Checked)
            {
                m_InitializeGNK();
            }

            // If SER save mode is selected, init parameters here
            if (SER_Radio.Checked)
            {
                m_InitializeSER();
            }


            // The threshold and recalibration boxes stay locked until stop, so their values cannot
            // change during a run.
            detectionChange_inputbox.Enabled = false;
            DetectionHighPixelThreshold_Inputbox.Enabled = false;
            DetectionRecalibrateTimer_Inputbox.Enabled = false;

            // The min/max overlay picture box is shown only when its option is checked and DirectX
            // display is off.
            if (Detection_ViewMinMax_Checkbox.Checked && !DirectX)
            {
                PictureBox1.Visible = true;
            }
            else
            {
                PictureBox1.Visible = false;
            }

        }
        /// <summary>
        /// Stops detection: flags and counters are reset, the camera is stopped unless the preview
        /// needs it, parameter files are written and open files closed, and the threshold boxes are
        /// unlocked.
        /// </summary>
        private void DetectionStop_Button_Click(object sender, EventArgs e)
        {
            DetectionStart_button.Enabled = true;
            DetectionStop_Button.Enabled = false;
            Timed_Radio.Enabled = true;
            Trigger_Radiobutton.Enabled = true;
            Gravity_Radio.Enabled = true;
            FreeRun_Radio.Enabled = true;
            Entropy_Radio.Enabled = true;
            Photometry_Radio.Enabled = true;
            DetectionReferenceImageCount = 0;
            DetectionInProgress = false;
            SavingInProgress = false;
            Histogram_Checkbox.Enabled = true;
            HistogramLogMode_checkBox.Enabled = true;
            openSolnovoConfigurationToolStripMenuItem.Enabled = true;
            saveSolnovoConfigurationToolStripMenuItem.Enabled = true;
            FreeRun_ElapsedTime = 0;
            ImageSaved = 0;

            if (!Stream_Preview_Checkbox.Checked)
            {
                Stop();
            }

            m_enable_Acquisition_Controls();

            // If tiff LogFilex64 directory exists, deactivate it at AT loop end
            if (Tiff_Directory_Exists)
            {
                Tiff_Directory_Exists = false;
            }

            // If a GNK save file was in progress, force it to be close
            if (GNK_radio.Checked && GNK_InProgress)
            {
                m_SaveAcquisitionParameterToTXT(GNK.FileName + ".txt");
                GNK.m_CloseWriteFile();
            }

            // If a SER save file was in progress, force it to be close
            if (SER_Radio.Checked && SER_InProgress)
            {
                m_SaveAcquisitionParameterToTXT(ser.FileName + ".txt");
                ser.m_CloseWriteFile();
            }

            detectionChange_inputbox.Enabled = true;
            DetectionHighPixelThreshold_Inputbox.Enabled = true;
            DetectionRecalibrateTimer_Inputbox.Enabled = true;

            RunInProgress = false;

            // The overlay buffer is reset before the overlay display is decided below.
            m_InitOverlayBuffer();

            if (TraceOn)
            {
                m_WriteTracefile("Detection stopped");
            }

            // Overlays are hidden, then shown again only when the reticle menu item is checked, in
            // which case the reticle is redrawn for both the picture box and the DirectX view.
            PictureBox1.Visible = false;
            PictureBoxDx.DisplayOverlay = false;
            if (reticleToolStripMenuItem.Checked)
            {
                PictureBox1.Visible = true;
                m_UpdateReticle();
                PictureBoxDx.DisplayOverlay = true;
            }

        }

        private void HighPixel_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            // The high-pixel box can be edited only while its checkbox is checked.
            if (HighPixel_Checkbox.Checked)
            {
                HighPixel_Inputbox.Enabled = true;
            }
            else
            {
                HighPixel_Inputbox.Enabled = false;
            }
        }

        private void HighPixel_Inputbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+") &&
              !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void HighPixel_Inputbox_LostFocus(System.Object sender, System.EventArgs e)
        {
            // An empty box leaves HighPixelsThreshold at its previous value; there is no upper
            // limit, and values below 1 become 1.
            if (HighPixel_Inputbox.Text != "")
            {
                HighPixelsThreshold = int.Parse(HighPixel_Inputbox.Text);
                if (int.Parse(HighPixel_Inputbox.Text) < 1)
                {
                    HighPixel_Inputbox.Text = "1";
                    HighPixelsThreshold = 1;
                }
            }
        }

        private void DetectionRecalibrateTimer_Inputbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+") &&
              !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void DetectionRecalibrateTimer_Inputbox_LostFocus(System.Object sender, System.EventArgs e)
        {
            // The box holds seconds and the field milliseconds, so 30 becomes 30000; an empty box
            // or 0 keeps the previous value.
            if (DetectionRecalibrateTimer_Inputbox.Text != "" && int.Parse(DetectionRecalibrateTimer_Inputbox.Text) > 0)
            {
                RecalibrateTimer = int.Parse(DetectionRecalibrateTimer_Inputbox.Text) * 1000;
            }
        }

        /// <summary>
        /// Switches the form to gravity mode: the gravity group is enabled and highlighted, GNK is
        /// selected, the second preview checkbox is checked, and the stop button stays disabled
        /// until a run starts.
        /// </summary>
        private void Gravity_Radio_CheckedChanged(object sender, EventArgs e)
        {
            if (Gravity_Radio.Checked)
            {
                Detection_GroupBox.Enabled = false;
                FreeRun_Group.Enabled = false;
                Detection_Radio.Enabled = true;
                Detection_GroupBox.Enabled = false;
                Timed_GroupBox.Enabled = false;
                Trigger_Group.Enabled = false;
                FreeRun_Radio.Enabled = true;
                Timed_Radio.Enabled = true;
                Trigger_Radiobutton.Enabled = true;
                FormatAVI_Radio.Enabled = false;
                FormatTIFF_Radio.Enabled = true;
                FormatTIFF_Radio.Checked = false;
                FormatAVI_Radio.Checked = false;
                GNK_radio.Checked = true;
                Gravity_Group.Enabled = true;
                StreamPreview2_Checkbox.Checked = true;
                GravityStop_Button.Enabled = false;
                m_ResetGroupsColor();
                Gravity_Group.BackColor = Color.Lavender;
                FreeRun_Radio.Checked = false;
                Timed_Radio.Checked = false;
                Trigger_Radiobutton.Checked = false;
                Detection_Radio.Checked = false;
                Gravity_Radio.Checked = true;
                Entropy_Group.Enabled = false;
                Entropy_Radio.Enabled = true;
                Entropy_Radio.Checked = false;
                Photometry_Group.Enabled = false;
                Photometry_Radio.Enabled = true;
                Photometry_Radio.Checked = false;
            }
        }

        private void gravity_Textbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+") &&
              !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        private void GravityThreshold_Textbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+") &&
              !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts gravity mode: thresholds are read from their boxes, the boxes are locked,
        /// counters reset, streaming and the chosen save format are started, and m_GetBarycentre
        /// runs on a new thread.
        /// </summary>
        private void GravityStart_Button_Click(object sender, EventArgs e)
        {
            try
            {
                PictureBox1.Visible = true;
                m_ResetTimer();
                GNK_InProgress = false;
                GravityStart_Button.Enabled = false;
                GravityStop_Button.Enabled = true;
                Trigger_Radiobutton.Enabled = false;
                Entropy_Radio.Enabled = false;
                Timed_Radio.Enabled = false;
                FreeRun_Radio.Enabled = false;
                Photometry_Radio.Enabled = false;
                Detection_Radio.Enabled = false;
                openSolnovoConfigurationToolStripMenuItem.Enabled = false;
                saveSolnovoConfigurationToolStripMenuItem.Enabled = false;
                StartTime = m_GetSysTime();
                GravityReferenceAcquired = false;
                // An empty or non-numeric box makes int.Parse throw; the exception goes to the
                // catch below and none of the later steps run.
                GravitySeuil = int.Parse(GravityThreshold_Textbox.Text);
                GravityDistance = int.Parse(gravity_Textbox.Text);

                GravityThreshold_Textbox.Enabled = false;
                gravity_Textbox.Enabled = false;
                GravityInvert_Checkbox.Enabled = false;

                m_InitTimeDisplay();

                SavedLostFrames = 0;
                FrameCount = 0;
                LostFrames_Label.Text = "0";

                // GravityInvert holds 255 when the invert checkbox is checked and 0 otherwise.
                if (GravityInvert_Checkbox.Checked)
                {
                    GravityInvert = 255;
                }
                else
                {
                    GravityInvert = 0;
                }

                if (!Stream_Preview_Checkbox.Checked)
                {
                    ContinuousShot();
                }

                m_Disable_Acquisition_Controls();

                // Disable manual start / stop of tiff logFile creation when continous + detection mode is selected
                if (FormatTIFF_Radio.Checked)
                {
                    SavingInProgress = false;
                    Tiff_Directory_Exists = false;
                }

                // If GNK save mode is selected, init parameters here
                if (GNK_radio.Checked)
                {
                    m_InitializeGNK();
                }

                // if SER save mode is selected, init parameters here
                if (SER_Radio.Checked)
                {
                    m_InitializeSER();
                }

                // The flag is set before the thread starts, so it is already true when
                // m_GetBarycentre begins.
                GravityInProgress = true;
                // A new thread object is created for every start.
                GravityThread = new Thread(m_GetBarycentre);
                GravityThread.Start();

                if (TraceOn)
                {
                    m_WriteTracefile("Gravity started");
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, Cameras.GetLastErrorMessage() + " Gravity strated");

            }
        }
    }
}
