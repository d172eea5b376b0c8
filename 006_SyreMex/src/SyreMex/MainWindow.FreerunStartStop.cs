/*
 * Ends a free-run capture, toggles pausing, and connects a seeing monitor window to the automatic
 * start and stop of capture. The stop handler marks the run finished and stops the grab. It then
 * waits for ImageSaveThread to end, closes the output with m_CloseSave, and posts result lines
 * through Sequence_Status_UpdateMessage and UpdateStatusEvent. Monitor events are marshalled with
 * UIThread: in auto mode, a good enough seeing value calls FreerunStart_Button_Click, while short
 * disk space, a disconnect or a closed monitor window calls FreerunStop_Button_Click.
 * AutoStart_button_Click sets AutomodeActive and AutomodeEngaged, which both the stop handler and
 * the seeing handler read.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SyreMex
{
    partial class MainWindow
    {
        #region "Freerun start and stop control"
        /// <summary>
        /// SpecialFunction1 picks one of two branches: the FireBall branch only ends saving, while
        /// the other stops the grab and reports statistics. The SSM handlers also call this method
        /// directly with null arguments, and nothing here reads sender or e.
        /// </summary>
        private void FreerunStop_Button_Click(object sender, EventArgs e)
        {
            if (TraceOn) m_WriteTracefile("FreerunStop_Button_Click : Entry point");

            try
            {
                if (SpecialFunction1 != "FireBall")
                {
                    int FIFO_Size = 0;
                    // Full teardown runs when auto mode is off, or when auto mode is active,
                    // engaged and saving. While auto mode waits for seeing, SavingInProgress is
                    // false, so the teardown is skipped. Only the block further down runs,
                    // disabling both buttons without touching the grab or the save thread.
                    if (!AutomodeActive || (AutomodeActive && (SavingInProgress == true && AutomodeEngaged == true)))
                    {
                        ShowLastAcquisitionRepartition_button.Enabled = true;
                        FreerunStart_Button.Enabled = Licensed;
                        if (SSMConnected == true) AutoStart_button.Enabled = Licensed;
                        FreerunStop_Button.Enabled = false;
                        FreerunInProgress = false;
                        if (TraceOn) m_WriteTracefile("FreerunStop_Button_Click : Stopping grab");
                        try
                        {
                            // A failure to stop is shown but not rethrown, so the rest of the
                            // cleanup and the save thread join still happen.
                            Stop();
                        }
                        catch (Exception except)
                        {
                            ShowException(except, " Stopping grab from Freerun stop event " + Cameras.GetLastErrorMessage());
                        }

                        m_enable_Acquisition_Controls();
                        // These flags are cleared before the save thread is joined below.
                        SavingInProgress = false;
                        RunInProgress = false;
                        Pause_Button.Checked = false;
                        Pause_Button.Enabled = false;
                        Pause_Button.Text = "Pause";

                        // With the output FIFO on and no sequence running, the image count in
                        // ImageCollection is reported. A wait window stays open while the buffered
                        // images are written. Join blocks the UI thread until the save thread
                        // returns.
                        if (UseOutputFIFO && SequenceInProgress == false)
                        {
                            FIFO_Size = ImageCollection.Count();

                            if (System.Threading.Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                            {
                                Sequence_Status_UpdateMessage = "Sauve " + FIFO_Size.ToString() + " images bufferisées";

                            }
                            else
                            {
                                Sequence_Status_UpdateMessage = "Saving " + FIFO_Size.ToString() + " buffered images";
                            }
                            UpdateStatusEvent();
                            FIFOWaitWindow newFIFOWindow = new FIFOWaitWindow();
                            newFIFOWindow.Show();
                            if (TraceOn) m_WriteTracefile("FreerunStop_Button_Click : Waiting FIFO thread to stop");
                            ImageSaveThread.Join();
                            if (TraceOn) m_WriteTracefile("FreerunStop_Button_Click : FIFO thread terminated");
                            newFIFOWindow.Close();
                            // Forces a collection once the buffered images have been handled.
                            System.GC.Collect();
                            System.GC.WaitForPendingFinalizers();
                            if (TraceOn) m_WriteTracefile("FreerunStop_Button_Click : GC done");
                        }
                        else
                        {
                            ImageSaveThread.Join();
                        }

                        if (TraceOn) m_WriteTracefile("Freerun stopping : Image save thread terminated");
                        // Runs only after the save thread has ended, so no writer is still using
                        // the output when it is closed.
                        m_CloseSave();
                        if (TraceOn) m_WriteTracefile("Freerun stopping : close save done");

                        // When FreerunEndedAuto is set, none of the end or statistics lines are
                        // posted here.
                        if (!FreerunEndedAuto)
                        {  // didn't stop by itself, so a message to update!

                            if (AutomodeActive == false)
                            {
                                if (System.Threading.Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                                {
                                    Sequence_Status_UpdateMessage = "Fin de freerun manuelle";
                                }
                                else
                                {
                                    Sequence_Status_UpdateMessage = "End of freerun by user";
                                }
                            }
                            else
                            {
                                if (System.Threading.Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                                {
                                    Sequence_Status_UpdateMessage = "Fin d'acquisition programmée";
                                }
                                else
                                {
                                    Sequence_Status_UpdateMessage = "End of automatic acquisition";
                                }
                            }
                            // The first UpdateStatusEvent posts the end message chosen above, and
                            // four result lines follow. The rate is images per second from a
                            // millisecond duration: 3000 images in 60000 ms give 3000 / 60000 *
                            // 1000 = 50.
                            if (System.Threading.Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                            {
                                UpdateStatusEvent();
                                Sequence_Status_UpdateMessage = "Images acquises : " + ImageSaved.ToString();
                                UpdateStatusEvent();
                                Sequence_Status_UpdateMessage = "Images perdues : " + SavedLostFrames.ToString();
                                UpdateStatusEvent();
                                Sequence_Status_UpdateMessage = "Durée : " + FreeRun_ElapsedTime.ToString() + "ms";
                                UpdateStatusEvent();
                                Sequence_Status_UpdateMessage = "Débit/s : " + string.Format("{0:0}", ImageSaved / (float)FreeRun_ElapsedTime * 1000.0f);
                                UpdateStatusEvent();
                            }
                            else
                            {
                                UpdateStatusEvent();
                                Sequence_Status_UpdateMessage = "Images acquired : " + ImageSaved.ToString();
                                UpdateStatusEvent();
                                Sequence_Status_UpdateMessage = "Lost frames : " + SavedLostFrames.ToString();
                                UpdateStatusEvent();
                                Sequence_Status_UpdateMessage = "Duration : " + FreeRun_ElapsedTime.ToString() + "ms";
                                UpdateStatusEvent();
                                Sequence_Status_UpdateMessage = "FPS : " + string.Format("{0:0}", ImageSaved / (float)FreeRun_ElapsedTime * 1000.0f);
                                UpdateStatusEvent();
                            }
                        }
                        // Restarts continuous grabbing so the live preview resumes after the stop;
                        // a failure is shown and not rethrown.
                        if (Stream_Preview_Checkbox.Checked == true)
                        {
                            try
                            {
                                ContinuousShot();
                            }
                            catch (Exception except)
                            {
                                ShowException(except, " Restarting grab from Freerun stop event " + Cameras.GetLastErrorMessage());
                            }

                        }
                        if (TraceOn) m_WriteTracefile("Freerun stopped");
                    }
                    // In auto mode, start and stop both stay disabled whether or not the teardown
                    // ran, which leaves the auto button as the way out.
                    if (AutomodeActive == true)
                    {
                        FreerunStart_Button.Enabled = false;
                        FreerunStop_Button.Enabled = false;
                        if (TraceOn) m_WriteTracefile("Freerun stopped in Autostart mode");
                    }
                }
                else
                {
                    // FireBall branch: there is no Stop call and no statistics, only the flags,
                    // the save thread join and m_CloseSave.
                    FireBallSaveInProgress = false;
                    FreerunStart_Button.Enabled = true;
                    FreerunStop_Button.Enabled = false;
                    SavingInProgress = false;
                    RunInProgress = false;
                    if (UseOutputFIFO)
                    {
                        FIFOWaitWindow newFIFOWindow = new FIFOWaitWindow();
                        newFIFOWindow.Show();
                        ImageSaveThread.Join();
                        newFIFOWindow.Close();
                    }
                    else
                    {
                        ImageSaveThread.Join();
                    }
                    m_CloseSave();
                    // Replaces the status box text rather than appending to it. Each time part is
                    // an int formatted with "00.00", so 21:05:09 shows as 21.00:05.00:09.00.
                    this.Seq_Status_TextBox.Text = string.Format("{0:00.00}", DateTime.Now.Hour) + ":" + string.Format("{0:00.00}", DateTime.Now.Minute) + ":" + string.Format("{0:00.00}", DateTime.Now.Second) + " - FireBall mode, image saving de-activated" + Environment.NewLine;

                }
            }
            catch (Exception except)
            {
                // Any exception from either branch lands here, so the later steps of the branch
                // that threw are skipped.
                ShowException(except, " Freerun Stop button " + Cameras.GetLastErrorMessage());
            }

        }
        /// <summary>
        /// Pausing flips SavingInProgress only while FreerunInProgress is set; outside a free run
        /// only the button text changes. Unchecking the button resumes saving.
        /// </summary>
        private void Pause_Button_CheckedChanged(object sender, EventArgs e)
        {
            if (!Pause_Button.Checked)
            {
                Pause_Button.Text = "Pause";
                if (FreerunInProgress)
                {
                    SavingInProgress = true;
                }
            }
            else
            {
                Pause_Button.Text = "Paused";
                if (FreerunInProgress)
                {
                    SavingInProgress = false;
                }
            }
        }
        /// <summary>
        /// Keeps digits and control keys such as backspace; any other key is swallowed by setting
        /// Handled, so it never reaches the box. Only one character is tested, so \d+ works as a
        /// single-digit test.
        /// </summary>
        private void FreerunLimit_textbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (!(Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) && !char.IsControl(e.KeyChar))
                {
                    e.Handled = true;
                }
            }
            catch (Exception except)
            {
                ShowException(except, " Freerun input limit key pressed : " + Cameras.GetLastErrorMessage());
            }
        }
        #endregion

        private void ShowLastAcquisitionRepartition_button_Click(object sender, EventArgs e)
        {
            // The last argument is the run length in whole seconds plus one, using banker's
            // rounding: 12400 ms gives 12 + 1 = 13, and 12500 ms also gives 12 + 1 = 13.
            FPS_Window = new FPS_Repartition(SERFrameTimRepartition, SERPacketLostRepartition, (int)(Math.Round((double)FreeRun_ElapsedTime / 1000.0) + 1));
            FPS_Window.ShowDialog();
        }
        /// <summary>
        /// A window is built only when none exists or the last one was disposed, and only then are
        /// the four handlers attached. Showing an existing window keeps its earlier subscriptions.
        /// </summary>
        private void SSMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SSMWindow == null || SSMWindow.IsDisposed)
            {
                SSMWindow = new MonitorWindow();
                SSMWindow.Show();
                SSMWindow.MonitorWindowClosedEvent += OnSSMWindowClosed;
                SSMWindow.SSMConnectedEvent += OnSSMConnected;
                SSMWindow.SSMDisconnectedEvent += OnSSMDisconnected;
                SSMWindow.SSMNewValueEvent += OnSSMNewValue;
            }
            else
            {
                SSMWindow.Show();
            }
        }
        private void OnSSMNewValue()
        {
            // The labels, status messages and start or stop calls all run inside the UIThread
            // delegate, since they touch controls.
            this.UIThread(delegate
            {
                SSM_Label.Text = "SSM  " + string.Format("{0:0.00}", SSMWindow.Lastseeing);
                SSM_Label2.Text = "SSM  " + string.Format("{0:0.00}", SSMWindow.Lastseeing);
                // Lower seeing counts as better. Capture starts only when the value is at or below
                // SSM_Threshold, auto mode is active and nothing is being saved; a value of zero
                // or less is ignored.
                if (SSMWindow.Lastseeing <= SSM_Threshold && AutomodeActive == true && SavingInProgress == false && SSMWindow.Lastseeing > 0)
                {
                    m_UpdateFreeSpaceDisplay();
                    ulong FreeBytesAvailable;
                    m_DriveFreeBytes(directory, out FreeBytesAvailable);

                    ulong FreeHD = 0;
                    // Free space in decimal gigabytes, truncated: 25,600,000,000 bytes give 25.
                    // This must be strictly greater than SSM_HDD, so 25 against an SSM_HDD of 25
                    // fails.
                    FreeHD = FreeBytesAvailable / (1000 * 1000 * 1000);
                    if ((int)FreeHD > SSM_HDD)
                    {

                        if (System.Threading.Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                        {
                            Sequence_Status_UpdateMessage = "Seeing = " + string.Format("{0:0.00}", SSMWindow.Lastseeing);
                            UpdateStatusEvent();
                            Sequence_Status_UpdateMessage = "Démarrage automatique de l'acquisition";
                            UpdateStatusEvent();
                        }
                        else
                        {
                            Sequence_Status_UpdateMessage = "Seeing is " + string.Format("{0:0.00}", SSMWindow.Lastseeing);
                            UpdateStatusEvent();
                            Sequence_Status_UpdateMessage = "Starting auto acquisition";
                            UpdateStatusEvent();
                        }
                        // Starts capture through the same handler as the start button.
                        FreerunStart_Button_Click(null, null);

                    }
                    else
                    {
                        if (System.Threading.Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                        {
                            Sequence_Status_UpdateMessage = "Arrêt du mode auto : espace disque insuffisant";
                        }
                        else
                        {
                            Sequence_Status_UpdateMessage = "Stopping auto mode : not enough disk space";
                        }
                        UpdateStatusEvent();
                        // Auto mode is active and SavingInProgress is false here, so the stop
                        // handler skips its teardown and only disables the start and stop buttons.
                        // AutomodeActive stays set.
                        FreerunStop_Button_Click(null, null);
                    }
                }
                // While saving with a connected monitor, each positive value is kept together with
                // its tick time, building the seeing record for the acquisition.
                if (SSMConnected == true && SSMWindow.Lastseeing > 0 && SavingInProgress == true)
                {
                    SSMSeeingListDuringAcquisition.Add(SSMWindow.Lastseeing);
                    SSMSeeingTimeListDuringAcquisition.Add(DateTime.Now.Ticks);
                }
            });
        }
        private void OnSSMDisconnected()
        {
            // The flag is set before the UIThread delegate runs; the label and button changes
            // happen inside it.
            SSMConnected = false;
            this.UIThread(delegate
            {
                SSM_Label.Visible = false;
                SSM_Label2.Visible = false;
                AutoStart_button.Enabled = false;
                // In auto mode the stop handler runs. With saving in progress it tears the run
                // down; otherwise it only disables start and stop.
                if (AutomodeActive == true) FreerunStop_Button_Click(null, null);
            });

        }
        private void OnSSMConnected()
        {
            SSMConnected = true;
            this.UIThread(delegate
            {
                SSM_Label.Visible = true;
                SSM_Label2.Visible = true;
                // Auto start is offered only once a camera object exists, and then only if
                // licensed.
                if (Cameras != null)
                {
                    AutoStart_button.Enabled = Licensed;
                }
            });
        }
        private void OnSSMWindowClosed()
        {
            SSMConnected = false;
            this.UIThread(delegate
            {
                if (AutomodeActive == true)
                {
                    FreerunStop_Button_Click(null, null);
                }
                SSM_Label.Visible = false;
                SSM_Label2.Visible = false;
                AutoStart_button.Enabled = false;
            });
            // The window is disposed here, so the next menu click builds a new one and attaches
            // fresh handlers.
            SSMWindow.Dispose();
        }
        /// <summary>
        /// Toggles auto mode. Disengaging clears both auto flags and re-enables start if licensed.
        /// Engaging first checks disk space against SSM_HDD, then sets both flags and disables
        /// start and stop so that only the seeing handler starts a run. It also checks
        /// FreerunLimit_Checkbox.
        /// </summary>
        private void AutoStart_button_Click(object sender, EventArgs e)
        {
            if (AutomodeEngaged)
            {
                AutoStart_button.Text = "Auto";
                AutomodeEngaged = false;
                AutomodeActive = false;
                FreerunStart_Button.Enabled = Licensed;
            }
            else
            {
                m_UpdateFreeSpaceDisplay();
                ulong FreeBytesAvailable;
                m_DriveFreeBytes(directory, out FreeBytesAvailable);

                ulong FreeHD = 0;
                // Same truncated decimal-gigabyte test as in OnSSMNewValue.
                FreeHD = FreeBytesAvailable / (1000 * 1000 * 1000);
                if ((int)FreeHD > SSM_HDD)
                {
                    AutoStart_button.Text = "Auto stop";
                    AutoStart_button.Enabled = Licensed;
                    FreerunStart_Button.Enabled = false;
                    FreerunStop_Button.Enabled = false;
                    AutomodeActive = true;
                    AutomodeEngaged = true;
                    if (System.Threading.Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                    {
                        Sequence_Status_UpdateMessage = "Mode auto, attend que le seeing passe en dessous de :" + SSM_Threshold.ToString();
                    }
                    else
                    {
                        Sequence_Status_UpdateMessage = "Automode active, waiting for seeing better than :" + SSM_Threshold.ToString();
                    }
                    UpdateStatusEvent();

                    FreerunLimit_Checkbox.Checked = true;
                }
                else
                {
                    if (System.Threading.Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                    {
                        Sequence_Status_UpdateMessage = "Espace disque insuffisant pour lancer le mode auto";
                    }
                    else
                    {
                        Sequence_Status_UpdateMessage = "Not enough disk space to launch auto mode";
                    }
                    UpdateStatusEvent();
                }
            }
        }
    }
}
