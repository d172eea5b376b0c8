/*
 * Runs telescope autoguiding, an autofocus sweep and the filter-wheel and focuser menu handlers of
 * the main window. Ticking the autoguide box starts two worker threads that share flags and events
 * with this form: m_AutoGuide measures drift on each frame, either as a centre of gravity or as a
 * phase-correlation shift inside a window around the mark, and signals GuidingEvent when a
 * correction is due. Autofocus_Thread moves an absolute focuser across a range centred on its
 * current position and averages a stack of frames at each step. It scores each stacked frame with
 * a Sobel focus measure, fits a Gaussian to the scores and drives the focuser to the fitted peak.
 * The connect and choose handlers pause the preview, talk to the ASCOM devices and refresh labels
 * and combo boxes from what the devices report.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.VisualBasic;


namespace SyreMex
{
    public partial class MainWindow : System.Windows.Forms.Form
    {

        #region Sequences

        #region "EVENTS"
        /// <summary>
        /// Starts or stops guiding from the checkbox state. Starting needs a connected mount that
        /// supports pulse guiding and a non-null camera object; without them the box is disabled
        /// and left as it is. Both guiding methods start m_GuidingThread and m_AutoGuide after
        /// raising GuidingInProgress, because m_AutoGuide's loop ends as soon as that flag reads
        /// false.
        /// </summary>
        private void Autoguide_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (Autoguide_checkBox.Checked)
            {
                if (((Ascom_Mount.MountConnected && Ascom_Mount.HasMountPulseGuide() && Cameras != null)))
                {
                    // Centre-of-gravity method: only this branch sets the mount guiding speed and
                    // opens the CoG window; the phase-correlation branch does neither.
                    if (!PhaseCorrelation)
                    {
                        // Tells m_AutoGuide to take its first frame as the reference position
                        // before it measures any drift.
                        NeedFirstCoGforGuiding = true;
                        Ascom_Mount.MountSetGuidingSpeed();
                        GuidingInProgress = true;
                        GuidingThread = new Thread(m_GuidingThread);
                        GuidingThread.Name = "Guiding Thread";
                        GuidingThread.Start();
                        GuidingThread2 = new Thread(m_AutoGuide);
                        GuidingThread2.Name = "Guiding Thread2";
                        // Cleared before m_AutoGuide starts, so its first pass waits for a fresh
                        // frame and does not reuse a stale request.
                        GuidingCalculationInProgress = false;
                        GuidingThread2.Start();
                        // m_AutoGuide writes its barycentre image into this window's picture box
                        // on the first frame, so the window has to exist by then.
                        CoG_GuidingWin = new CoG_GuidingWindow();
                        CoG_GuidingWin.Show();
                    }
                    else
                    {
                        // The correlation window is cut out starting at MarkX - 256, MarkY - 256,
                        // so the mark needs at least 256 pixels on every side. With AOI_X = 1280
                        // and MarkX = 1100, AOI_X - MarkX is 180, which is under 256, so guiding
                        // is refused.
                        if (MarkX < 256 || Cameras.a_CameraParameters.AOI_X - MarkX < 256 || MarkY < 256 ||
                            Cameras.a_CameraParameters.AOI_Y - MarkY < 256)
                        {
                            if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                                MessageBox.Show(
                                "La marque n'est pas définie à une distance d'au moins 256 pixels du bord, redéfinir la marque avec clic droit sur l'image",
                                "Erreur de lancement du guidage");
                            else
                                MessageBox.Show(
                                "Mark isn't defined at a minimum of 256 pixels from the boudaries, redefine the mark with right click on the image",
                                "Error with phase correlation guiding");
                            // Setting Checked to false raises CheckedChanged again, which runs the
                            // stop branch of this handler before the return.
                            Autoguide_checkBox.Checked = false;
                            return;

                        }
                        NeedFirstCoGforGuiding = true;
                        // The phase-correlation window is created once and shown again on later
                        // starts; the stop branch sets it to null after disposing it, so a
                        // disposed form is not reused.
                        if (ShowPhaseCorrWindow)
                        {
                            if (PhaseCorrGuidingWin == null)
                            {
                                PhaseCorrGuidingWin = new PhaseCorrGuiding_Window();
                                PhaseCorrGuidingWin.Show();
                            }
                            else
                                PhaseCorrGuidingWin.Show();

                        }
                        GuidingInProgress = true;
                        // GuidingInProgress is already true here, so the reticle is redrawn in its
                        // guiding state; the menu item is then forced on and its click handler
                        // runs as if the user had chosen it.
                        m_UpdateReticle();
                        reticleToolStripMenuItem.Checked = true;
                        reticleToolStripMenuItem_Click(null, null);
                        GuidingThread = new Thread(m_GuidingThread);
                        GuidingThread.Name = "Guiding Thread";
                        GuidingThread.Start();
                        GuidingThread2 = new Thread(m_AutoGuide);
                        GuidingThread2.Name = "Guiding Thread2";
                        GuidingCalculationInProgress = false;
                        GuidingThread2.Start();
                    }

                }
                else
                    Autoguide_checkBox.Enabled = false;
            }
            else
            {
                // Clearing this ends m_AutoGuide's loop on its next pass, which happens at the
                // latest after its 500 ms wait.
                GuidingInProgress = false;
                // Dropping the reference makes a later phase-correlation start build a new one
                // from its first frame.
                ReferenceBMP = null;
                m_UpdateReticle();
                // Both guiding windows are closed here only when ShowPhaseCorrWindow is set.
                if (ShowPhaseCorrWindow)
                {
                    if (PhaseCorrGuidingWin != null)
                    {
                        PhaseCorrGuidingWin.Close();
                        PhaseCorrGuidingWin.Dispose();
                        PhaseCorrGuidingWin = null;
                    }
                    if (CoG_GuidingWin != null)
                    {
                        CoG_GuidingWin.Close();
                        CoG_GuidingWin.Dispose();
                        CoG_GuidingWin = null;
                    }

                }
            }
        }

        /// <summary>
        /// Drift-measuring loop run on its own thread. Each pass waits for GuidingEvent2 and does
        /// work only when GuidingCalculationInProgress is true. On the first such frame it stores
        /// the reference; after that it measures drift at most once per TimeBetweenGuiding. When a
        /// correction is needed it raises Needguiding and sets GuidingEvent.
        /// </summary>
        private void m_AutoGuide()
        {
            while (GuidingInProgress)
            {

                // The 500 ms timeout makes the loop re-read GuidingInProgress even when no frame
                // arrives, so stopping does not wait for another frame.
                GuidingEvent2.WaitOne(500);
                if (GuidingCalculationInProgress)
                {
                    // Cleared at once so one request is processed only once; it is cleared again
                    // at the end of the pass.
                    GuidingCalculationInProgress = false;
                    //If we are at the first guide, we take the reference
                    if (NeedFirstCoGforGuiding)
                    {
                        if (!PhaseCorrelation)
                        {
                            // GravitySeuil is fixed from StabilizationThreshold only when the
                            // reference is taken, and later CoG passes reuse that value. The
                            // reference barycentre goes into
                            // StartGuidingXCoordinate/StartGuidingYCoordinate and
                            // GravityReferenceX/Y through the ref arguments.
                            GravityReferenceAcquired = true;
                            GravitySeuil = StabilizationThreshold;
                            try
                            {
                                CoG_GuidingWin.pictureBox.Image = Calculations.m_GetBarycentreForGuiding(TAOIData, GuidingBMP, GravityInvert,
                                    GravitySeuil, (int)Cameras.a_CameraParameters.Width, ref GravityReferenceAcquired,
                                    ref GravityNewImage, ref StartGuidingXCoordinate, ref StartGuidingYCoordinate,
                                    ref GravityReferenceX, ref GravityReferenceY);

                            }
                            catch (Exception e)
                            {
                                ShowException(e, "m_DisplayThread : CoG calculation for guiding " + Cameras.GetLastErrorMessage());
                            }
                            // Cleared even when the calculation threw, so a failed first frame is
                            // not retried as a reference.
                            NeedFirstCoGforGuiding = false;
                            // Restarting the interval clock here delays the first CoG correction
                            // by a full TimeBetweenGuiding after the reference. The
                            // phase-correlation branch does not reset it, so its first shift can
                            // be measured in the same pass.
                            LastGuidingTick = DateTime.Now.Ticks;
                            ControlExtensions.UIThread(this, () =>
                                {
                                    m_UpdateReticle();
                                });
                        }
                        else
                        {
                            try
                            {
                                // The reference patch starts 256 pixels up and left of the mark,
                                // the same offsets used for every later patch, so the two patches
                                // are compared at the same place.
                                ReferenceBMP = Calculations.m_ExtractFFTBMPFromBMP(GuidingBMP, MarkX - 256, MarkY - 256);
                            }
                            catch (Exception e)
                            {
                                ShowException(e, "m_DisplayThread : Phase correlation extraction for guiding " + Cameras.GetLastErrorMessage());
                            }
                            NeedFirstCoGforGuiding = false;
                            if (ShowPhaseCorrWindow)
                            {
                                if (PhaseCorrGuidingWin != null)
                                    PhaseCorrGuidingWin.Reference_pictureBox.Image = ReferenceBMP;
                            }

                        }
                    }



                    // DateTime ticks are 100 ns units, so a TimeBetweenGuiding of 20,000,000 means
                    // a measurement at most every 2 s. GuidingInProgress is checked again because
                    // guiding may have been stopped during the wait.
                    if ((DateTime.Now.Ticks - LastGuidingTick) > TimeBetweenGuiding && GuidingInProgress)
                    {
                        //1. CoG Method
                        if (!PhaseCorrelation)
                        {
                            // Set to true before each call, the same way as for the reference
                            // frame.
                            GravityReferenceAcquired = true;
                            System.Drawing.Image GuidingImage = null;
                            try
                            {
                                // This call writes the current barycentre into
                                // LastGuidingXCoordinate/LastGuidingYCoordinate, keeping the
                                // reference pair apart from the latest measurement.
                                GuidingImage = Calculations.m_GetBarycentreForGuiding(TAOIData, GuidingBMP, GravityInvert,
                                    GravitySeuil, (int)Cameras.a_CameraParameters.Width, ref GravityReferenceAcquired, ref GravityNewImage,
                                    ref LastGuidingXCoordinate, ref LastGuidingYCoordinate, ref GravityReferenceX, ref GravityReferenceY);
                            }
                            catch (Exception e)
                            {
                                ShowException(e, "m_DisplayThread : CoG calculation for guiding " + Cameras.GetLastErrorMessage());
                            }
                            ControlExtensions.UIThread(this, () =>
                            {
                                if (CoG_GuidingWin != null && !CoG_GuidingWin.IsDisposed)
                                    CoG_GuidingWin.pictureBox.Image = GuidingImage;
                            });
                            // A zero on either axis counts as no measurement, and in that case no
                            // correction is requested.
                            if (LastGuidingXCoordinate != 0 && LastGuidingYCoordinate != 0)
                            {
                                ControlExtensions.UIThread(this, () =>
                                {
                                    m_UpdateReticle();
                                });
                                // Needguiding and GuidingEvent pass the correction to whichever
                                // thread waits on that event, so the mount is pulsed outside this
                                // measurement loop.
                                Needguiding = true;
                                GuidingEvent.Set();

                            }
                        }
                        else
                        //2. Phase correlation method
                        {

                            try
                            {
                                // CurrentBMP is cut out with the same offsets as the reference; it
                                // is always shown in the window below, even when no reference
                                // exists yet.
                                CurrentBMP = Calculations.m_ExtractFFTBMPFromBMP(GuidingBMP, MarkX - 256, MarkY - 256);
                                if (ReferenceBMP != null)
                                {
                                    // The measured shift between the reference patch and the
                                    // current patch is written into PhaseCorrX/PhaseCorrY.
                                    Calculations.m_PhaseCorrelationShift(ReferenceBMP, CurrentBMP, ref PhaseCorrX, ref PhaseCorrY);
                                    if (ShowPhaseCorrWindow && PhaseCorrGuidingWin != null)
                                    {
                                        ControlExtensions.UIThread(this, () =>
                                        {
                                            PhaseCorrGuidingWin.DeltaX_label.Text = PhaseCorrX.ToString();
                                            PhaseCorrGuidingWin.DeltaY_label.Text = PhaseCorrY.ToString();
                                        });
 
                                    }
                                    // A zero shift on both axes means no drift, so no correction
                                    // is signalled.
                                    if (PhaseCorrX != 0 || PhaseCorrY != 0)
                                    {
                                        if (GuidingInProgress)
                                        {
                                            ControlExtensions.UIThread(this, () =>
                                            {
                                                m_UpdateReticle();
                                            });
                                            Needguiding = true;
                                            GuidingEvent.Set();
                                        }
                                    }

                                    // The reference is renewed after TimeBetweenPhaseCorrGuiding
                                    // ticks, but only while the first entry of
                                    // Ephemeris_ObjectcomboBox is selected. Any other selection
                                    // keeps the first reference for the whole session.
                                    if ((DateTime.Now.Ticks - GuidingPhaseCorrLastReferenceImage) >
                                        TimeBetweenPhaseCorrGuiding && Ephemeris_ObjectcomboBox.SelectedIndex == 0)
                                    {
                                        // The current patch becomes the new reference, so later
                                        // shifts are measured from this frame and not from the
                                        // first one.
                                        ReferenceBMP = CurrentBMP;
                                        if (ShowPhaseCorrWindow && PhaseCorrGuidingWin != null)
                                        {
                                            ControlExtensions.UIThread(this, () =>
                                            {
                                                PhaseCorrGuidingWin.Reference_pictureBox.Image = ReferenceBMP;                                              
                                            });
 
                                        }
                                        GuidingPhaseCorrLastReferenceImage = DateTime.Now.Ticks;
                                    }
                                }
                                if (ShowPhaseCorrWindow && PhaseCorrGuidingWin != null)
                                {
                                    ControlExtensions.UIThread(this, () =>
                                    {
                                        PhaseCorrGuidingWin.ActualImage_pictureBox.Image = CurrentBMP;                                      
                                    });
 
                                }
                            }
                            catch (Exception e)
                            {
                                ShowException(e, "m_DisplayThread : Phase correlation extraction for guiding " + Cameras.GetLastErrorMessage());
                            }

                        }
                        // Stamped after every measurement, whether or not a correction was sent,
                        // so the spacing between measurements stays at least TimeBetweenGuiding.
                        LastGuidingTick = DateTime.Now.Ticks;
                    }

                    GuidingCalculationInProgress = false;
                }
            }
        }

        /// <summary>
        /// Starts an autofocus run only with a connected focuser that reports absolute positions.
        /// It allocates the score table and the frame buffer the worker fills, then starts
        /// Autofocus_Thread and posts a start message to the status bar.
        /// </summary>
        private void Autofocus_button_Click(object sender, EventArgs e)
        {
            //Starting autofocus if we have a connected focuser with an absolute position
            if ((Ascom_Focuser.IsConnectedFocuser() && Ascom_Focuser.FocuserAbsolute))
            {
                // A new event and a new thread are made on every click; Autofocus_Thread waits on
                // this event with a 500 ms timeout.
                AutofocusEvent = new AutoResetEvent(false);
                AutofocusThread = new Thread(Autofocus_Thread);
                Autofocus_InProgress = true;
                // One row per focuser step: column 0 holds the focuser position and column 1 the
                // focus score measured there.
                AutofocusScores = new double[AutofocusSteps, 2];
                // Holds the averaged 8-bit stack for one step and is sized to the camera's area of
                // interest (AOI_X * AOI_Y bytes), so that area must not change during a run.
                AutofocusImageFinalStack = new ImageCam((int)Cameras.a_CameraParameters.AOI_X,
                                                        (int)Cameras.a_CameraParameters.AOI_Y, new byte[Cameras.a_CameraParameters.AOI_X * Cameras.a_CameraParameters.AOI_Y],
                                                        null, false, null, null, null, null, null, null, null, null, null);
                AutofocusThread.Start();
                // Raised after the thread starts, so frames offered for autofocus arrive once the
                // worker is already waiting.
                FlagNextImageReady = true;
                ControlExtensions.UIThread(this, () =>
                    {
                        // The time stamp is built as HH:mm:ss from two-digit hour, minute and
                        // second, and the text is chosen by UI language.
                        if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                            Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) + ":" +
                                                            string.Format("{0:00}", DateTime.Now.Minute) + ":" +
                                                            string.Format("{0:00}", DateTime.Now.Second) +
                                                " - démarrage de la séquence d'autofocus";
                        else
                        Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) + ":" +
                                                            string.Format("{0:00}", DateTime.Now.Minute) + ":" +
                                                            string.Format("{0:00}", DateTime.Now.Second) +
                                                " - Starting New Autofocus Sequence";
                    UpdateStatusEvent();
                    });

            }

        }

        /// <summary>
        /// Autofocus worker thread. It moves the focuser to the start of a sweep centred on the
        /// current position and averages AutofocusStackSize frames at each of AutofocusSteps
        /// positions. Each stack gets a Sobel score, which is logged to a text file and plotted.
        /// After the last step a Gaussian is fitted to position against score, and the focuser is
        /// sent to the fitted centre.
        /// </summary>
        private void Autofocus_Thread()
        {
            try
            {
                Double MaxSobel = 0;
                // Starts far above any expected score so the first measured score becomes the
                // minimum.
                Double MinSobel = 1000000000;
                //Create file for logging autofocus analysis
                var StartTimeRun = DateTime.Now;
                var DayRun = StartTimeRun.Day;
                var MonthRun = StartTimeRun.Month;
                var YearRun = StartTimeRun.Year;
                var HourRun = StartTimeRun.Hour;
                var MinRun = StartTimeRun.Minute;
                var SecondRun = StartTimeRun.Second;
                var MilliSecondRun = StartTimeRun.Millisecond;
                // The time stamp holds day, month, year, hour, minute, second and milliseconds
                // separated by spaces, which gives each run its own log file name inside
                // directory.
                string m_datetimeRun = DayRun.ToString("00") + " " + MonthRun.ToString("00") + " " + YearRun.ToString("0000") +
                                    " time " + HourRun.ToString("00") + " " + MinRun.ToString("00") + " " + SecondRun.ToString("00") + " " + MilliSecondRun.ToString("0000");
                string FileRunPath = directory + "\\AutofocusRun_" + m_datetimeRun + ".txt";

                // The log is closed only after the last step; if the run stops early or throws,
                // the writer is left open.
                SeeingMonitorWriter = new StreamWriter(FileRunPath);
                SeeingMonitorWriter.WriteLine("*******************************************************");
                SeeingMonitorWriter.WriteLine("          Autofocus attempt log ");
                SeeingMonitorWriter.WriteLine("");
                SeeingMonitorWriter.WriteLine("Start time : " + m_datetimeRun);
                SeeingMonitorWriter.WriteLine("*******************************************************");
                SeeingMonitorWriter.WriteLine("Position ; Focus score");

                int CurrentFocuserPos = m_GetFocuserPosJog();
                // Centres the sweep on the current position. With position 5000, step size 100 and
                // 11 steps: 5000 - trunc(100 * 10 / 2) = 4500, so the sweep covers 4500 to 5500.
                // The 2f divisor keeps a half step, such as 25 * 9 / 2 = 112.5, until
                // Math.Truncate drops it to 112.
                int firststepposition = CurrentFocuserPos - (int)Math.Truncate(AutofocusStepSize * (AutofocusSteps - 1) / 2f);
                AutofocusCurrentStep = 0;
                int AutofocusCurrentStack = 0;
                // Sum of each pixel over the frames of the current stack, held in doubles so the
                // sum does not overflow a byte.
                AutofocusImageStack = new double[Cameras.a_CameraParameters.AOI_X * Cameras.a_CameraParameters.AOI_Y];

                // The chart window belongs to the UI thread, which pumps its messages; this
                // thread reaches it through UIThread.
                FocusChartWindow FocusWindow = null;
                // FocusWindow is used right after this call, so it must already be assigned when
                // UIThreadInvoke returns.
                ControlExtensions.UIThreadInvoke(this, () =>
                {
                    FocusWindow = new FocusChartWindow();
                    FocusWindow.Show();
                    FocusWindow.ChartWindow_Resize(null, null);
                });

                // A start position of zero or below stops the run before any move.
                if (firststepposition > 0)
                {
                    ControlExtensions.UIThread(this, () =>
                        {
                            if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                                Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) + ":" +
                                                            string.Format("{0:00}", DateTime.Now.Minute) + ":" +
                                                            string.Format("{0:00}", DateTime.Now.Second) +
                                                            " - Position de départ à " + firststepposition.ToString();
                            else
                                Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) + ":" +
                                                            string.Format("{0:00}", DateTime.Now.Minute) + ":" +
                                                            string.Format("{0:00}", DateTime.Now.Second) +
                                                            " - Start position at " + firststepposition.ToString();
                        UpdateStatusEvent();
                        });
                    ControlExtensions.UIThread(FocusWindow, () => { FocusWindow.Text = "Moving to first position " + firststepposition.ToString(); });
                    Ascom_Focuser.MoveFocuserToPositionAbsolute(firststepposition);
                    // Gives the focuser a short pause before its position is read back for the
                    // status message.
                    Thread.Sleep(250);
                    CurrentFocuserPos = m_GetFocuserPosJog();
                    ControlExtensions.UIThread(this, () =>
                    {
                        if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                            Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) + ":" +
                                                        string.Format("{0:00}", DateTime.Now.Minute) + ":" +
                                                        string.Format("{0:00}", DateTime.Now.Second) +
                                                        " - Focuser en position : " + CurrentFocuserPos.ToString();
                        else
                            Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) + ":" +
                                                        string.Format("{0:00}", DateTime.Now.Minute) + ":" +
                                                        string.Format("{0:00}", DateTime.Now.Second) +
                                                        " - Focuser at position : " + CurrentFocuserPos.ToString();
                    UpdateStatusEvent();
                    });
                    ControlExtensions.UIThread(FocusWindow, () => { FocusWindow.Text = "Running autofocus sequence"; });
                    while (Autofocus_InProgress)
                    {
                        // The 500 ms timeout makes the loop re-check AutofocusCurrentImage and
                        // Autofocus_InProgress even when the event is not set.
                        AutofocusEvent.WaitOne(500);

                        // A frame is processed only after it has been stored in
                        // AutofocusCurrentImage; the reference is cleared at the end of the pass
                        // so the same frame is not counted twice.
                        if (AutofocusCurrentImage != null)
                        {
                            // Lowered while the frame is used and raised again afterwards, so the
                            // next frame is offered only when this pass is done.
                            FlagNextImageReady = false;
                            if (AutofocusCurrentStack < AutofocusStackSize)
                            {
                                // Each frame is converted to its 8-bit buffer before its pixels
                                // are added to the running sum.
                                m_Create8BitBuffer(ref AutofocusCurrentImage);
                                for (int i = 0; i < Cameras.a_CameraParameters.AOI_X * Cameras.a_CameraParameters.AOI_Y; i++)
                                    AutofocusImageStack[i] = AutofocusImageStack[i] + AutofocusCurrentImage.Buffer[i];
                                AutofocusCurrentStack++;

                            }
                            // Once the stack is full, each pixel is averaged and rounded to a
                            // byte. With a stack of 3 and pixel values 10, 11 and 13 the sum is
                            // 34, and 34 / 3 = 11.33 rounds to 11.
                            if (AutofocusCurrentStack == AutofocusStackSize)
                            {
                                for (int j = 0; j < Cameras.a_CameraParameters.AOI_X * Cameras.a_CameraParameters.AOI_Y; j++)
                                {
                                    AutofocusImageFinalStack.Buffer[j] = (byte)Math.Round(AutofocusImageStack[j] / AutofocusStackSize);
                                }
                                // A new zeroed accumulator and a zero count start the next
                                // position's stack.
                                AutofocusImageStack = new double[Cameras.a_CameraParameters.AOI_X * Cameras.a_CameraParameters.AOI_Y];
                                AutofocusCurrentStack = 0;
                                m_Create8BitBufferFocus(ref AutofocusImageFinalStack);
                                m_CreateBitmapsFocus(AutofocusImageFinalStack, 0);
                                Bitmap DestBitmap = new Bitmap((int)Cameras.a_CameraParameters.AOI_X, (int)Cameras.a_CameraParameters.AOI_Y);

                                // The score is taken from m_bitmapFocus, the bitmap just built
                                // from the averaged stack. DestBitmap is replaced by the out
                                // argument.
                                Double SobelLap = Calculations.FocusScoreSobel(m_bitmapFocus, out DestBitmap);
                                CurrentFocuserPos = m_GetFocuserPosJog();
                                // The position is read back from the focuser and not computed, so
                                // the table holds where the focuser actually stood.
                                AutofocusScores[AutofocusCurrentStep, 0] = CurrentFocuserPos;
                                AutofocusScores[AutofocusCurrentStep, 1] = SobelLap;
                                // MinSobel and MaxSobel are later used to shift and scale the
                                // fitted curve onto the measured scores.
                                if (MinSobel > SobelLap)
                                    MinSobel = SobelLap;
                                if (MaxSobel < SobelLap)
                                {
                                    MaxSobel = SobelLap;
                                }
                                // "{0:00}" writes the score rounded to a whole number with at
                                // least two digits: 5.6 is written as 06 and 1234.4 as 1234.
                                // Flushing after each line keeps the log current if the run stops.
                                SeeingMonitorWriter.WriteLine(CurrentFocuserPos.ToString() + " ; " + string.Format("{0:00}", SobelLap));
                                SeeingMonitorWriter.Flush();
                                // The point is added on this thread; only the redraw is sent to
                                // the window's UI thread.
                                FocusWindow.m_AddPoint(CurrentFocuserPos, SobelLap);
                                ControlExtensions.UIThread(FocusWindow, () => { FocusWindow.m_Updategraphic(); });
                                ControlExtensions.UIThread(this, () =>
                                {
                                    if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                                        Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) +
                                                                    ":" + string.Format("{0:00}", DateTime.Now.Minute) +
                                                                    ":" + string.Format("{0:00}", DateTime.Now.Second) +
                                                                    " - Score position " + CurrentFocuserPos.ToString() +
                                                                    ":" + string.Format("{0:00}", SobelLap);
                                    else
                                        Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) +
                                                                    ":" + string.Format("{0:00}", DateTime.Now.Minute) +
                                                                    ":" + string.Format("{0:00}", DateTime.Now.Second) +
                                                                    " - Score at " + CurrentFocuserPos.ToString() +
                                                                    ":" + string.Format("{0:00}", SobelLap);

                                    UpdateStatusEvent();
                                });
                                AutofocusCurrentStep++;
                                // While steps remain, the focuser moves out by one step size from
                                // where it stands, so the positions climb from the start position.
                                if (AutofocusCurrentStep < AutofocusSteps)
                                {
                                    Ascom_Focuser.MoveFocuserToPositionRelative(AutofocusStepSize);
                                    Thread.Sleep(250);
                                    CurrentFocuserPos = m_GetFocuserPosJog();

                                }
                                else
                                {
                                    // Clearing the flag ends the loop after this pass.
                                    Autofocus_InProgress = false;
                                    double[] ArrayofPosition = new double[AutofocusSteps];
                                    double[] ArrayofSobel = new double[AutofocusSteps];
                                    for (int k = 0; k < AutofocusSteps; k++)
                                    {
                                        ArrayofPosition[k] = AutofocusScores[k, 0];
                                        // Subtracting the lowest score puts the weakest step at
                                        // zero, so the fit sees a peak above a zero baseline.
                                        ArrayofSobel[k] = AutofocusScores[k, 1] - MinSobel;
                                    }
                                    double GaussianAverage = 0;
                                    double GaussianSigma = 0;
                                    double CurrentGaussPosition = 0;
                                    Calculations.GaussianFitFast(ArrayofPosition, ArrayofSobel, ref GaussianAverage, ref GaussianSigma);
                                    SeeingMonitorWriter.WriteLine("*******************************************************");
                                    SeeingMonitorWriter.WriteLine("Gaussian fit. Average : " + string.Format("{0:00}", GaussianAverage) + ", Sigma : " + string.Format("{0:00}", GaussianSigma));
                                    // The square root of GaussianSigma is passed as the width, so
                                    // this call treats GaussianSigma as a variance. Evaluating the
                                    // curve at its own centre gives its peak height.
                                    double scaleFactor = Calculations.GaussianLaw(GaussianAverage, GaussianAverage, Math.Sqrt(GaussianSigma));
                                    // Scales the peak to MaxSobel - MinSobel. Adding MinSobel back
                                    // to each point below then lifts the drawn curve onto the same
                                    // scale as the measured points.
                                    double datascaleFactor = (MaxSobel - MinSobel) / scaleFactor;
                                    // Draws the fitted curve every 10 focuser units from the first
                                    // recorded position up to, but not including, the last one.
                                    for (int i = (int)AutofocusScores[0, 0]; i < (int)AutofocusScores[AutofocusSteps - 1, 0]; i = i + 10)
                                    {
                                        CurrentGaussPosition = Calculations.GaussianLaw(i, GaussianAverage, Math.Sqrt(GaussianSigma)) * datascaleFactor;
                                        CurrentGaussPosition = CurrentGaussPosition + MinSobel;
                                        FocusWindow.m_AddPointGaussian(i, CurrentGaussPosition);
                                        ControlExtensions.UIThread(FocusWindow, () => { FocusWindow.m_Updategraphic(); });
                                    }
                                    // MessageBox.Show is modal and blocks this thread, so the
                                    // focuser moves to best focus only after the message is
                                    // dismissed.
                                    System.Windows.Forms.MessageBox.Show("Best focus at position :" + ((int)GaussianAverage).ToString());
                                    ControlExtensions.UIThread(FocusWindow, () => { FocusWindow.Text = "Moving to best focus"; });
                                    // The fitted centre is truncated to an integer position, so
                                    // 5123.8 becomes 5123.
                                    Ascom_Focuser.MoveFocuserToPositionAbsolute((int)GaussianAverage);
                                    SeeingMonitorWriter.Close();

                                }

                            }
                            AutofocusCurrentImage = null;
                            FlagNextImageReady = true;
                        }

                    }
                }
                else
                {
                    // This status message is set and posted on this worker thread. The chart
                    // window and the log file opened above stay open.
                    if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                        Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) + ":" +
                                                        string.Format("{0:00}", DateTime.Now.Minute) + ":" +
                                                        string.Format("{0:00}", DateTime.Now.Second) +
                                                        " - position mini inférieure à 0, autofocus stoppé";
                    else
                        Sequence_Status_UpdateMessage = string.Format("{0:00}", DateTime.Now.Hour) + ":" +
                                                        string.Format("{0:00}", DateTime.Now.Minute) + ":" +
                                                        string.Format("{0:00}", DateTime.Now.Second) +
                                                        " - First position below minimum, autofocus process stopped";
                    UpdateStatusEvent();


                }
            }
            catch (Exception e)
            {
                // Any exception ends the run and is reported together with the camera's last error
                // message.
                ShowException(e, "Autofocusing thread " + Cameras.GetLastErrorMessage());
            }

        }
        #endregion

        #region EVENTS
        /// <summary>
        /// Stops the preview, lets the user pick a filter wheel and restarts the preview whether or
        /// not one was chosen. An empty name means nothing was picked; the connect item and the INI
        /// file then keep their earlier state.
        /// </summary>
        private void chooseFilterwheelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Stop();
                FilterwheelName = Ascom_Filterwheel.Choose();
                if (FilterwheelName != "")
                {
                    connectFilterwheelToolStripMenuItem.Enabled = true;
                    connectFilterwheelToolStripMenuItem.Text = "Connect";
                    Status_FWConnected_name_Label.Text = "Filterwheel chosen : " + FilterwheelName;
                    m_WriteASCOMNamesInINIFile();
                }
                ContinuousShot();
                if (TraceOn)
                    m_WriteTracefile("Filterwheel selected :" + FilterwheelName);
            }
            catch (Exception ex)
            {
                ShowException(ex, " ASCOM choose filter wheel" + Ascom_Filterwheel.LastException);
            }
        }

        /// <summary>
        /// Follows the same steps as the filter-wheel choice: stop the preview, pick a device,
        /// enable Connect and save the name only when the name is not empty, then restart the
        /// preview.
        /// </summary>
        private void chooseFocuserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Stop();
                FocuserName = Ascom_Focuser.ChooseFocuser();
                if (FocuserName != "")
                {
                    connectFocuserToolStripMenuItem.Enabled = true;
                    connectFocuserToolStripMenuItem.Text = "Connect";
                    StatusFocConnected_name_Label.Text = "Focuser chosen : " + FocuserName;
                    m_WriteASCOMNamesInINIFile();
                }
                ContinuousShot();
                if (TraceOn)
                    m_WriteTracefile("Focuser selected :" + FocuserName);
            }
            catch (Exception ex)
            {
                ShowException(ex, " ASCOM choose Focuser" + Ascom_Focuser.LastException);
            }

        }

        private void connectFilterwheelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (TraceOn) m_WriteTracefile("connectFilterwheelToolStripMenuItem_Click : entry point");
            //Connecting filterwheel
            if (Ascom_Filterwheel.Connected == false)
            {
                if (TraceOn) m_WriteTracefile("connectFilterwheelToolStripMenuItem_Click : FW not connected yet");
                try
                {
                    //Stop preview for a while
                    if (Stream_Preview_Checkbox.Checked)
                        Stop();
                    if (TraceOn) m_WriteTracefile("connectFilterwheelToolStripMenuItem_Click : Connecting to FW");
                    // Everything up to the button text and position labels runs only when
                    // Connection() reports success. Ascom_FW_Connected is still updated from the
                    // driver afterwards either way.
                    if (Ascom_Filterwheel.Connection())
                    {
                        if (TraceOn)
                        {
                            m_WriteTracefile("Filterwheel connected : " + FilterwheelName);
                        }
                        FilterList = Ascom_Filterwheel.GetNames();
                        if (TraceOn) m_WriteTracefile("connectFilterwheelToolStripMenuItem_Click : Got FW names");
                        if (TraceOn)
                        {
                            foreach (string i in FilterList)
                                m_WriteTracefile("Filterwheel filter name : " + i);
                        }
                        int[] offsetArray = null;
                        // GetOffsets may throw when the driver has no offsets; the throw is logged
                        // and FilterlistOffsets keeps its earlier contents.
                        try
                        {
                            offsetArray = Ascom_Filterwheel.GetOffsets();

                        }
                        catch
                        {
                            if (TraceOn) m_WriteTracefile("Filterwheel get offset not supported");
                        }
                        if (TraceOn) m_WriteTracefile("connectFilterwheelToolStripMenuItem_Click : got offset (or tried)");
                        if (offsetArray != null)
                            FilterlistOffsets = offsetArray;
                        if (TraceOn) m_WriteTracefile("Filterwheel position : " + MainFilter_comboBox.SelectedIndex.ToString());
                        //We update controls after the connection...
                        m_UpdateControlsFromFilterlist();
                        if (TraceOn) m_WriteTracefile("connectFilterwheelToolStripMenuItem_Click : Controls updated");
                        //...and we update the name of the button and the chosen filterwheel
                        connectFilterwheelToolStripMenuItem.Text = "Disconnect";
                        Status_FWConnected_name_Label.Text = "Filterwheel connected : " + FilterwheelName + "," + FilterList.Count().ToString() + " Positions";
                        // This assignment can raise MainFilter_comboBox_SelectedIndexChanged.
                        // Ascom_FW_Connected is updated only further down, so if it still reads
                        // false here that handler sends no move command.
                        MainFilter_comboBox.SelectedIndex = Convert.ToInt32(Ascom_Filterwheel.GetPresentPosition());
                        StatusFilterWheelPos_label.Text = "Position " + MainFilter_comboBox.SelectedIndex.ToString() + " " + Ascom_Filterwheel.GetPresentPositionName();
                        if (TraceOn) m_WriteTracefile("connectFilterwheelToolStripMenuItem_Click : Status updated");
                    }
                    // Copied from the driver whether or not Connection() succeeded, so the flag
                    // follows the actual device state.
                    Ascom_FW_Connected = Ascom_Filterwheel.Connected;
                    // The preview is restarted only when its checkbox is ticked, since Stop was
                    // called only in that case.
                    if (Stream_Preview_Checkbox.Checked)
                        ContinuousShot();

                }
                catch (Exception ex)
                {
                    Status_FWConnected_name_Label.Text = "Error connecting Filterwheel : " + FilterwheelName;
                    ShowException(ex, "connectFilterwheelToolStripMenuItem_Click ASCOM connect filter wheel" + Ascom_Filterwheel.LastException);
                }
            }
            else
            {
                if (TraceOn) m_WriteTracefile("connectFilterwheelToolStripMenuItem_Click : already connected, we disconnect");
                try
                {
                    if (Ascom_Filterwheel.Deconnection())
                    {
                        connectFilterwheelToolStripMenuItem.Text = "Connect";
                        // After a disconnect the filter names come back from the saved list
                        // instead of the wheel.
                        m_GetFilterlistFromFile();
                        Status_FWConnected_name_Label.Text = "Disconnected Filterwheel : " + FilterwheelName;
                        StatusFilterWheelPos_label.Text = "Filter position";
                        Ascom_FW_Connected = Ascom_Filterwheel.Connected;
                        if (TraceOn) m_WriteTracefile("connectFilterwheelToolStripMenuItem_Click : Disconnected");
                    }
                }
                catch (Exception ex)
                {
                    Status_FWConnected_name_Label.Text = "Error disconnecting Filterwheel : " + FilterwheelName +
                                                         " connection status : " +
                                                         Ascom_Filterwheel.Connected.ToString();
                    ShowException(ex, " ASCOM connect filter wheel" + Ascom_Filterwheel.LastException);
                }
            }
        }

        /// <summary>
        /// Connects or disconnects the focuser depending on its current state. On connect it fills
        /// the temperature and position labels, passes BacklashComp to the driver and can start a
        /// low-priority thread that polls position and temperature.
        /// </summary>
        private void connectFocuserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //Connecting focuser
            if (Ascom_Focuser.FocuserConnected == false)
            {
                try
                {
                    //Stop preview for a while
                    if (Stream_Preview_Checkbox.Checked)
                        Stop();
                    if (Ascom_Focuser.ConnectionFocuser())
                    {
                        if (TraceOn)
                        {
                            m_WriteTracefile("Focuser connected : " + FocuserName);
                        }
                        if (TraceOn)
                        {
                            m_WriteTracefile("Focuser position : " + Ascom_Focuser.GetFocuserPresentPosition().ToString());
                        }
                        connectFocuserToolStripMenuItem.Text = "Disconnect";
                        if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                            StatusFocConnected_name_Label.Text = "Focuser connecté : " + FocuserName;
                        else
                            StatusFocConnected_name_Label.Text = "Focuser connected : " + FocuserName;
                        FocuserTemp_Label.Text = Ascom_Focuser.GetFocusertemp().ToString();
                        // The position label beside the focuser controls is filled only for an
                        // absolute focuser; the status-bar position is shown in both cases.
                        if (Ascom_Focuser.FocuserAbsolute)
                            FocuserPos_Label.Text = Ascom_Focuser.GetFocuserPresentPosition().ToString();
                        StatusFocuserPos_label.Text = "Position " + Ascom_Focuser.GetFocuserPresentPosition().ToString();
                        Ascom_Focuser.BacklashComp = BacklashComp;
                        // Set before the polling starts: its loop ends at once while this is false.
                        Ascom_Foc_Connected = Ascom_Focuser.FocuserConnected;
                        if (GetFocuserStats)
                        {
                            FocuserTickThread = new Thread(FocuserGetPosTemp);
                            FocuserTickThread.Name = "Focuser Update Thread";
                            // Lowest priority so the polling thread yields to the camera and
                            // guiding threads.
                            FocuserTickThread.Priority = ThreadPriority.Lowest;
                            FocuserTickThread.Start();
                        }
                    }
                    // Enabled whenever no exception was thrown, including when ConnectionFocuser
                    // returned false.
                    focuserJogWindowToolStripMenuItem.Enabled = true;
                    if (Stream_Preview_Checkbox.Checked)
                        ContinuousShot();

                }
                catch (Exception ex)
                {
                    if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                        StatusFocConnected_name_Label.Text = "Erreur lors de la connexion du focuser : " + FocuserName;
                    else
                        StatusFocConnected_name_Label.Text = "Error connecting Focuser : " + FocuserName;
                    ShowException(ex, " ASCOM connect focuser" + Ascom_Focuser.LastException);
                }
            }
            else
            {
                try
                {
                    if (Ascom_Focuser.DeconnectionFocuser())
                    {
                        connectFocuserToolStripMenuItem.Text = "Connect";
                        if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                            StatusFocConnected_name_Label.Text = "Focuser déconnecté : " + FocuserName;
                        else
                            StatusFocConnected_name_Label.Text = "Disconnected focuser : " + FocuserName;
                        StatusFocuserPos_label.Text = "Focuser position";
                        // Copied from the driver after disconnecting; the polling thread ends once
                        // this flag is false.
                        Ascom_Foc_Connected = Ascom_Focuser.FocuserConnected;
                        FocuserTemp_Label.Text = "";
                        FocuserPos_Label.Text = "";
                        focuserJogWindowToolStripMenuItem.Enabled = false;
                    }

                }
                catch (Exception ex)
                {
                    if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
                        StatusFocConnected_name_Label.Text = "Erreur en deconnectant le focuser : " + FocuserName + " statut de connection : " + Ascom_Focuser.FocuserConnected.ToString();
                    else
                        StatusFocConnected_name_Label.Text = "Error disconnecting focuser : " + FocuserName + " connection status : " + Ascom_Focuser.FocuserConnected.ToString();
                    ShowException(ex, " ASCOM connect focuser" + Ascom_Focuser.LastException);
                }
            }
        }

        /// <summary>
        /// Lets through one decimal digit, or a control character such as Backspace, per key press;
        /// every other key is marked handled and dropped.
        /// </summary>
        private void Focuser_textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), "\\d+") && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void Focuser_textBox_LostFocus(object sender, EventArgs e)
        {
            // The typed position is the one Move to drives the focuser to.
            if (Focuser_textBox.Text != "")
            {
                // The text comes only from the filtered key presses above, so it is expected to
                // hold digits only.
                TargetPosition = int.Parse(Focuser_textBox.Text);
            }
        }

        private void MainFilter_comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With the wheel connected, the chosen filter is turned in (the combo holds the
            // wheel's names in slot order).
            if (Ascom_FW_Connected)
            {
                try
                {
                    // A refused move leaves the label on the slot the wheel stands at.
                    if (!Ascom_Filterwheel.MoveToPosition((short)MainFilter_comboBox.SelectedIndex) && TraceOn)
                        m_WriteTracefile("Filterwheel move refused : " + Ascom_Filterwheel.LastException);
                    // The label is refilled from the position and name the wheel reports, not from
                    // the combo index.
                    StatusFilterWheelPos_label.Text = "Position " + Ascom_Filterwheel.GetPresentPosition().ToString() + " " + Ascom_Filterwheel.GetPresentPositionName();
                    if (TraceOn) m_WriteTracefile("Filterwheel position : " + StatusFilterWheelPos_label.Text);
                }
                catch (Exception ex)
                {
                    ShowException(ex, " ASCOM filter wheel move" + Ascom_Filterwheel.LastException);
                }
            }
        }


        #endregion

        #endregion


    }
}
