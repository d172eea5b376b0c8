using System;
using System.Threading;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// The start side of the filter sequencer: the stop handler (MainWindow.SequenceAndPicture.cs) ends what this
    /// starts. Each active line turns the filter wheel, sets exposure, gain, black, gamma and
    /// binning, then records for its Clock seconds through the recording path (m_PrepareSave,
    /// SavingInProgress, m_CloseSave) with SequenceInProgress set, as a free run does.
    /// </summary>
    public partial class MainWindow
    {
        private void Sequence_Start_Button_Click(object sender, EventArgs e)
        {
            // As on save: true means an active line did not parse, errormsg says which.
            if (m_CheckAndStoreSequence())
            {
                if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                    MessageBox.Show(errormsg, "erreur dans la séquence");
                else
                    MessageBox.Show(errormsg, "Error in Sequence");
                return;
            }

            FreeRun_Group.Enabled = false;
            Sequence_Start_Button.Enabled = false;
            SequenceStop_Button.Enabled = true;
            Line_panel1.Enabled = false;
            Line_panel2.Enabled = false;
            Line_panel3.Enabled = false;
            Line_panel4.Enabled = false;
            m_Disable_Acquisition_Controls();
            SequenceInProgress = true;
            if (!IsGrabActive) ContinuousShot();
            if (TraceOn) m_WriteTracefile("Sequence started");

            SequenceThread = new Thread(m_SequenceThread);
            SequenceThread.Name = "Sequence thread";
            SequenceThread.IsBackground = true;
            SequenceThread.Start();
        }

        /// <summary>
        /// Runs the active lines Sequence_Repetition times (at least once), with
        /// Sequence_Pause_between_Filters seconds after each line and Sequence_DelayBetweenSequence
        /// seconds between repetitions. At its natural end it goes through the stop handler, as a
        /// free run that reaches its limit goes through FreerunStop_Button_Click.
        /// </summary>
        private void m_SequenceThread()
        {
            try
            {
                int repetitions = Math.Max(1, Sequence_Repetition);
                for (SequenceNumber = 1; SequenceInProgress && SequenceNumber <= repetitions; SequenceNumber++)
                {
                    for (int i = 0; i <= 3 && SequenceInProgress; i++)
                    {
                        if (!Sequence[i].Activated) continue;
                        m_SequenceRunLine(i);
                        m_SequenceWait(Sequence_Pause_between_Filters * 1000);
                    }
                    if (SequenceNumber < repetitions) m_SequenceWait(Sequence_DelayBetweenSequence * 1000);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Sequence thread " + Cameras.GetLastErrorMessage());
            }

            if (SequenceInProgress)
            {
                Sequence_Status_UpdateMessage = Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra" ? "Fin de séquence" : "End of sequence";
                UpdateStatusEvent();
                this.UIThread(delegate { SequenceStop_Button_Click(null, null); });
            }
        }

        private void m_SequenceRunLine(int i)
        {
            SequenceLine line = Sequence[i];
            string filterName = line.Filter_Number >= 0 && line.Filter_Number < FilterList.Length ? FilterList[line.Filter_Number] : "";

            if (Ascom_FW_Connected)
            {
                if (!Ascom_Filterwheel.MoveToPosition((short)line.Filter_Number))
                {
                    Sequence_Status_UpdateMessage = "Filter wheel : " + Ascom_Filterwheel.LastException;
                    UpdateStatusEvent();
                }
                filterName = Ascom_Filterwheel.GetPresentPositionName();
                string position = "Position " + Ascom_Filterwheel.GetPresentPosition().ToString() + " " + filterName;
                this.UIThread(delegate { StatusFilterWheelPos_label.Text = position; });
            }
            ActiveFilterName = filterName;

            // Exposure is kept in µs in the line (shown in ms on the tab).
            Cameras.m_SetExposure(CameraSelectedIndex, line.Exp);
            Cameras.m_SetGain(CameraSelectedIndex, line.Gain);
            Cameras.m_SetBlack(CameraSelectedIndex, line.Black);
            Cameras.m_SetGamma(CameraSelectedIndex, line.Gamma);
            if (line.Binning > 0 && line.Binning != Cameras.a_CameraParameters.BinningX)
            {
                // A new binning changes the frame size: grab stopped, the full sensor set back as
                // the AoI, display resized.
                this.UIThreadInvoke(delegate
                {
                    Stop();
                    Cameras.m_Set_BinningX(CameraSelectedIndex, line.Binning);
                    Cameras.m_Set_BinningY(CameraSelectedIndex, line.Binning);
                    Cameras.a_CameraParameters.AoI_PosX = 0;
                    Cameras.a_CameraParameters.AoI_PosY = 0;
                    Cameras.a_CameraParameters.AOI_X = Cameras.a_CameraParameters.WidthMax;
                    Cameras.a_CameraParameters.AOI_Y = Cameras.a_CameraParameters.HeightMax;
                    Cameras.m_Set_AOI_Rectangle();
                    Cameras.m_GetCameraParameters(CameraSelectedIndex);
                    m_ResizePictureBox();
                    Darkexists = false;
                    ContinuousShot();
                });
            }

            Sequence_Status_UpdateMessage = "Line " + (i + 1) + " : " + filterName + ", " + string.Format("{0:0.00}", line.Exp / 1000.0) + " ms, gain " + line.Gain + ", " + line.Clock + " s";
            UpdateStatusEvent();

            this.UIThreadInvoke(delegate
            {
                m_InitExposureControls();
                SavedLostFrames = 0;
                StartTimeDT = DateTime.Now;
                m_ResetTimer();
                m_PrepareSave(filterName);
                ImageSaved = 0;
                SavingInProgress = true;
            });

            m_SequenceWait(line.Clock * 1000L);

            SavingInProgress = false;
            RunInProgress = false;
            if (ImageSaveThread != null) ImageSaveThread.Join();
            this.UIThreadInvoke(m_CloseSave);
            Sequence_Status_UpdateMessage = (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra" ? "Images acquises : " : "Images acquired : ") + ImageSaved;
            UpdateStatusEvent();
        }

        /// <summary>Waits, but returns as soon as the sequence is stopped.</summary>
        private void m_SequenceWait(long ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (SequenceInProgress && DateTime.Now < end)
                Thread.Sleep(50);
        }
    }
}
