/*
 * Drains the camera image queue to disk on a background loop, writes a plain-text acquisition log
 * next to each saved capture, and wires the form's save-format, output-folder, frame-limit and
 * free-run controls. A free-run start resets counters and histograms and calls m_PrepareSave,
 * which initialises the writer chosen through FileFormat. It then raises SavingInProgress.
 * m_SaveBufferedImageLoop dequeues ImageCam frames from ImageCollection while RunInProgress holds
 * and passes them to m_SaveImage, while m_CloseSave ends the session per format and calls
 * m_SaveAcquisitionParameterToTXT for the log. The flat and offset preset checkboxes share the
 * limiter controls with the user's own limit, and their handlers fire one another's change events
 * to swap the stored numbers and modes in and out.
 */
#region "imports"

using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;

#endregion

namespace SyreMex
{
    public partial class MainWindow : Form
    {
        #region "SaveImageLogic"

        /// <summary>
        /// Consumer side of the image FIFO, meant to run on its own thread: the outer loop lasts
        /// while RunInProgress is true and the inner loop drains ImageCollection until it reports
        /// empty.
        /// </summary>
        private void m_SaveBufferedImageLoop()
        {
            // Counts only frames handled by this call; it feeds the trace messages alone and
            // starts again at zero each time the loop is started.
            var ImageSavedCount = 0;
            if (TraceOn) m_WriteTracefile("m_SaveBufferedImageLoop : Thread started");
            while (RunInProgress)
            {
                try
                {
                    // In FireBall mode each outer pass yields 1 ms before looking at the queue; in
                    // other modes the outer loop re-checks an empty queue without pausing.
                    if (SpecialFunction1 == "FireBall") Thread.Sleep(1);
                    while (!ImageCollection.IsEmpty)
                    {
                        ImageCam ReadImage = null;
                        // IsEmpty and TryDequeue are separate calls on the concurrent queue, so a
                        // false return is possible; it is handled by going round the inner loop
                        // again.
                        if (ImageCollection.TryDequeue(out ReadImage))
                        {
                            if (ReadImage != null)
                            {
                                if (TraceOn)
                                {
                                    m_WriteTracefile("Dequeuing FIFO buffer, FIFO count is : " + ImageCollection.Count + ", Image count : " + ImageSavedCount + " Image first bytes : ");
                                    // With tracing on, the first eleven bytes of Buffer are
                                    // logged, so Buffer must hold at least 11 entries or this
                                    // throws and the catch below reports it.
                                    m_WriteTracefile(ReadImage.Buffer[0] + " " + ReadImage.Buffer[1] + " " + ReadImage.Buffer[2] + " " + ReadImage.Buffer[3] + " " + ReadImage.Buffer[4] + " " + ReadImage.Buffer[5] + " " + ReadImage.Buffer[6] + " " + ReadImage.Buffer[7] + " " + ReadImage.Buffer[8] + " " + ReadImage.Buffer[9] + " " + ReadImage.Buffer[10]);
                                }
                                // The progress bar shows the remaining queue length, so it falls
                                // as frames are written and rises when capture outpaces saving.
                                this.UIThread(delegate ()
                                {
                                    // le thread va modifier un contrôle, il est obligatoire d'utiliser la ligne suivante
                                    FIFO_progressBar.Value = ImageCollection.Count;
                                });

                                // Normal mode saves one file per frame, preferring Rawbuffer when
                                // it is present and falling back to Buffer otherwise.
                                if (SpecialFunction1 != "FireBall")
                                {
                                    // Saving Loop Operations

                                    if (ReadImage.Rawbuffer != null)
                                    {
                                        m_SaveImage(ReadImage.Rawbuffer, ReadImage.Width, ReadImage.Height, ReadImage.Day, ReadImage.Month, ReadImage.Year, ReadImage.Hour, ReadImage.Minute, ReadImage.Second, ReadImage.Millisecond, ReadImage.Ticks);
                                    }
                                    else
                                    {
                                        m_SaveImage(ReadImage.Buffer, ReadImage.Width, ReadImage.Height, ReadImage.Day, ReadImage.Month, ReadImage.Year, ReadImage.Hour, ReadImage.Minute, ReadImage.Second, ReadImage.Millisecond, ReadImage.Ticks);
                                    }

                                    // end Saving Loop Operations
                                    DequeuedFrame++;
                                    // remove Tiff memory garbage bug. avoid OutOfmemory expetion from Wic encoder
                                    if (DequeuedFrame > GCCollectAfterNDequeuedFrames)
                                    {
                                        // The counter is reset before collecting, so a full
                                        // collection runs once per GCCollectAfterNDequeuedFrames +
                                        // 1 saved frames; with a setting of 100 it runs on the
                                        // 101st, 202nd and so on. FireBall frames never advance
                                        // this counter.
                                        DequeuedFrame = 0;
                                        GC.Collect();
                                    }
                                }

                                else
                                {
                                    // FireBall mode
                                    // save data as 8 bits Tiff index image
                                    m_SaveImage(ReadImage.Rawbuffer, ReadImage.Width, ReadImage.Height, ReadImage.Day, ReadImage.Month, ReadImage.Year, ReadImage.Hour, ReadImage.Minute, ReadImage.Second, ReadImage.Millisecond, ReadImage.Ticks);
                                    // FireBall mode writes two outputs per frame: Rawbuffer
                                    // through m_SaveImage, and Buffer as an 8-bit indexed TIFF map
                                    // at half the frame's width and height by integer division,
                                    // e.g. 641 x 480 gives 320 x 240. The map name joins
                                    // Tiff_Directory, FilePrefix and the frame's date and time
                                    // parts without zero padding, so minute 5 is written as 5.
                                    FichierTiff.Sauvegarde_Image_Tiff8Indexed(Tiff_Directory + "\\" + FilePrefix + "_TIFF_Map_" + ReadImage.Year + "-" + ReadImage.Month + "-" + ReadImage.Day + "_time_" + ReadImage.Hour + "-" + ReadImage.Minute + "-" + ReadImage.Second + "-" + ReadImage.Millisecond + ".TIFF", ReadImage.Buffer, (ReadImage.Width / 2), (ReadImage.Height / 2));
                                }
                                if (TraceOn)
                                {
                                    m_WriteTracefile("Image saved from the m_SaveBufferedImageLoop, FIFO count is " + ImageCollection.Count);
                                }

                                // Fills the timing histogram reset by FreerunStart_Button_Click:
                                // FreeRun_ElapsedTime, in milliseconds, is divided by 1000 to pick
                                // a one-second bucket, e.g. 2500 ms lands in bucket 2. The
                                // 10,000,000 ms bound keeps the index at 9999 or below, inside the
                                // 10000-entry array.
                                if (FreeRun_ElapsedTime < 10000000) SERFrameTimRepartition[(int)Math.Truncate((double)(FreeRun_ElapsedTime / 1000d))] += 1;

                                ImageSavedCount++;
                            }
                            else
                            {
                                // A null item was dequeued; it is dropped after a 1 ms pause and
                                // is not counted as saved.
                                Thread.Sleep(1);
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // A failure on one frame is reported and the outer loop carries on while
                    // RunInProgress stays true; the frame in hand is not retried.
                    ShowException(exp, "Save image loop " + Cameras.GetLastErrorMessage());
                }
            }
        }

        #endregion

        #region "Save log file"

        /// <summary>
        /// Save the parameters used for the image acquisition (camera settings, PC time, observation details...)
        /// </summary>
        /// <param name="Filename">File name</param>
        private void m_SaveAcquisitionParameterToTXT(string Filename)
        {
            // Writes the log as fixed sections in order: header and write modes, capture identity,
            // counts and timing, SSM summary, ephemeris and optics, camera parameters with vendor
            // extras, then the per-sample SSM list. An exception escaping the inner try blocks is
            // reported and ends the log at that point.
            try
            
            {
                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : Entry point");

                // Get culture info as the one of EN-US to force decimal point instead of comma for SSMSeeingListDuringAcquisition writing
                var BackupCulture = Thread.CurrentThread.CurrentCulture;
                // The UI culture's three-letter code is kept only to pick the French or English
                // seeing message later; the thread culture is then switched to en-US so every
                // number written uses a decimal point.
                string BackupcultureString = Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName;
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : Culture saved, creating file stream");
                // StreamWriter creates or overwrites Filename; callers pass names such as the SER
                // file name plus .txt or a file inside the TIFF directory.
                TextWriter tw = new StreamWriter(Filename);
                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : Stream opened");

                // header
                tw.WriteLine("***********************  SYREMEX CAPTURE LOG FILE ************************************");
                tw.WriteLine();
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                string myVersion = myFileVersionInfo.FileVersion;
                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : Got assembly");
                // The capture back end is logged from the DirectX flag.
                string myCaptureMode = "GDI";
                if (DirectX) myCaptureMode = "DirectX";
                tw.WriteLine("SyreMex 32 bits release : " + myVersion + " Mode " + myCaptureMode);
                if (Win32Save)
                {
                    tw.WriteLine("Win32 write mode");
                }
                else
                {
                    tw.WriteLine("Filestream write mode");
                }
                // A capture that is part of a sequence is logged as direct-to-disk even when
                // UseOutputFIFO is set.
                if (
                    (UseOutputFIFO) &&
                    (!SequenceInProgress)
                    )
                {
                    tw.WriteLine("FIFO writing mode");
                }
                else
                {
                    tw.WriteLine("Direct to disk writing mode");
                }
                tw.WriteLine();
                tw.WriteLine("Observer : " + Observer);
                tw.WriteLine();

                // Details on acquisition

                tw.WriteLine(Filename);
                tw.WriteLine();
                tw.WriteLine("Camera manufacturer : " + Camera_Supplier);
                tw.WriteLine("Camera Model : " + Camera_Model);
                if (Cameras.a_CameraParameters.IsColorSensor) tw.WriteLine("Camera is color matrix, bayer pattern : " + Cameras.a_CameraParameters.ColorAlignment);
                tw.WriteLine();

                // filter details
                tw.WriteLine("Active filter : " + ActiveFilterName);
                tw.WriteLine();
                tw.WriteLine("Number of images : " + ImageSaved);
                // for sequenced capture, needs to consider acquisition started at debut dof second not at the beginning of sequence for FPS calculation.
                var AcquisitionLength = (DateTime.Now - StartTimeDT).TotalSeconds;
                // Outside a sequence the free-run timer in milliseconds gives the rate, e.g. 3000
                // images in 60000 ms give (3000 / 60000) * 1000 = 50 FPS; inside a sequence the
                // wall-clock span since StartTimeDT is used, e.g. 3000 images over 75 s give 40
                // FPS. The float casts keep both divisions from truncating.
                if (!SequenceInProgress)
                {
                    tw.WriteLine("Part of a sequence : No");
                    tw.WriteLine("Acquisition Length in mS: " + FreeRun_ElapsedTime);
                    tw.WriteLine("Mean FPS : " + ((ImageSaved / (float)FreeRun_ElapsedTime) * 1000).ToString());
                }
                else
                {
                    tw.WriteLine("Part of a sequence : Yes");
                    tw.WriteLine("Acquisition Length in mS : " + (AcquisitionLength * 1000));
                    tw.WriteLine("Mean FPS : " + (ImageSaved / ((float)(AcquisitionLength))));
                }
                // Half the acquisition length is added to the UTC start to get the midpoint for
                // the Winjupos line; minutes carry seconds as a fraction, e.g. 12 min 30 s prints
                // as 12.50.
                var StartTimeDT_UTC = StartTimeDT.ToUniversalTime();
                tw.WriteLine("Lost frames : " + SavedLostFrames);
                tw.WriteLine();
                // When IsUTC is false, local and UTC times are both written and the midpoint date
                // is month/day/year; when true, only UTC is written and the midpoint date is
                // year/month/day.
                if (IsUTC == false)
                {
                    tw.WriteLine("Start Time local time : " + StartTimeDT + " UTC time : " + StartTimeDT_UTC);
                    tw.WriteLine("End Time local time   : " + DateTime.Now + " UTC time : " + DateTime.Now.ToUniversalTime());
                    StartTimeDT_UTC = StartTimeDT_UTC.AddMilliseconds(AcquisitionLength * 1000 / 2);
                    tw.WriteLine("SER file mid acquisition time UTC (Winjupos hh:mm.mm) : " + String.Format("{0:00}", StartTimeDT_UTC.Month) + "/" + String.Format("{0:00}", StartTimeDT_UTC.Day) + "/" + StartTimeDT_UTC.Year + " " + String.Format("{0:00}", StartTimeDT_UTC.Hour) + ":" + String.Format("{0:00.00}", StartTimeDT_UTC.Minute + StartTimeDT_UTC.Second / 60f));
                }
                else
                {
                    tw.WriteLine("Start UTC time : " + StartTimeDT_UTC.ToString());
                    tw.WriteLine("End UTC time   : " + DateTime.UtcNow.ToString());
                    // This branch stores the midpoint in the StartTimeDT field itself, so after
                    // the call that field holds the mid-acquisition UTC time rather than the
                    // start.
                    StartTimeDT = StartTimeDT_UTC.AddMilliseconds(AcquisitionLength * 1000 / 2);
                    tw.WriteLine("SER file mid acquisition time UTC (Winjupos hh:mm.mm) : " + StartTimeDT.Year + "/" + String.Format("{0:00}", StartTimeDT.Month) + "/" + String.Format("{0:00}", StartTimeDT.Day) + " " + String.Format("{0:00}", StartTimeDT.Hour) + ":" + String.Format("{0:00.00}", StartTimeDT.Minute + StartTimeDT.Second / 60f));
                }

                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : General info saved, proceed to SSM");

                if (AutomodeActive)
                {
                    tw.WriteLine("Auto acquisition mode by SSM, trigger threshold was : " + SSM_Threshold);
                }
                // The statistics need at least one seeing sample, since Min, Max and Average throw
                // on an empty sequence; the same guard protects the per-sample list written at the
                // end.
                if ((SSMConnected) && (SSMSeeingListDuringAcquisition.Count > 0))
                {
                    tw.WriteLine("SSM Connected!");

                    tw.WriteLine("SSM Min : " + String.Format("{0:00.00}", SSMSeeingListDuringAcquisition.Min()));
                    tw.WriteLine("SSM Average : " + String.Format("{0:00.00}", SSMSeeingListDuringAcquisition.Average()));
                    tw.WriteLine("SSM Max : " + String.Format("{0:00.00}", SSMSeeingListDuringAcquisition.Max()));

                    // Display seeing result after accumulation
                    this.UIThread(delegate ()
                    {

                        // The status message repeats the three statistics on the UI thread, in
                        // French when the saved UI language code is fra, then UpdateStatusEvent
                        // shows it.
                        if (BackupcultureString == "fra") Sequence_Status_UpdateMessage = "Seeing Min/Moyen/Max : " + String.Format("{0:00.00}", SSMSeeingListDuringAcquisition.Min()) + " / " + String.Format("{0:00.00}", SSMSeeingListDuringAcquisition.Average()) + " / " + String.Format("{0:00.00}", SSMSeeingListDuringAcquisition.Max());
                        else Sequence_Status_UpdateMessage = "Seeing Min/Average/Max : " + String.Format("{0:00.00}", SSMSeeingListDuringAcquisition.Min()) + " / " + String.Format("{0:00.00}", SSMSeeingListDuringAcquisition.Average()) + " / " + String.Format("{0:00.00}", SSMSeeingListDuringAcquisition.Max());

                        UpdateStatusEvent();
                    });
                }
                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : SSM done, proceed to ephemeris");

                // Planet ephemeris calculation and save to log file
                // Recalculate ephemerids to avoid display issues.
                PlanetData = new PlanetsDataCalculation();
                // A fresh PlanetsDataCalculation is built from the stored latitude and longitude;
                // if the calculation throws, the error is shown and the log continues with
                // whatever PlanetData then holds.
                try
                {
                    PlanetData.Latitude = Latitude;
                    PlanetData.Longitude = Longitude;
                    PlanetData.CalculatePlanetPosition();
                }
                catch(Exception exp) { 
                    ShowException (exp, "Planet init ephemeris calculation ");
                }
                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : Ephemeris calculated");
                tw.WriteLine();
                tw.WriteLine("User field : " + UserField);

                tw.WriteLine();
                tw.WriteLine("---------------------- Ephemeris data --------------------------------------------------------");
                tw.WriteLine("Axis : Geocenter, planetary theory : INPOP10, J2000 epoch");
                tw.WriteLine("Crédit : Institut de Mécanique Céleste, 77, avenue Denfert Rochereau, 75014 PARIS, FRANCE");
                tw.WriteLine();
                tw.WriteLine("Object : " + ActiveObjectName);
                // The distance is read from PlanetData.gDist at the index selected in the
                // ephemeris object combo box, so the written value belongs to the shown object
                // only while both lists share the same order.
                tw.WriteLine("Distance (AU or terrestrial radii for Moon) : " + PlanetData.gDist[Ephemeris_ObjectcomboBox.SelectedIndex].ToString());
                
                tw.WriteLine("Telescope : " + Telescope_Name);
                tw.WriteLine("Diameter : " + Diameter);
                tw.WriteLine("Native F/D : " + FD);
                tw.WriteLine("Amplifier : x" + Ephemeris_Actual_Barlow_Value);
                tw.WriteLine("Optical resolution : " + OpticalResolution);
                tw.WriteLine("Pixel size : " + PixelSize);
                // The format 00.00 pads to two integer digits, e.g. 1.5 prints as 01.50, while the
                // altitude and azimuth format 0.00 prints it as 1.50.
                tw.WriteLine("Digital sampling : " + String.Format("{0:00.00}", DigitalSampling));
                tw.WriteLine("Apparent object diameter : " + String.Format("{0:00.00}", ApparentDiameter));
                tw.WriteLine("Object diameter in pixels : " + String.Format("{0:00.00}", ObjectDiameterOnSensor));
                tw.WriteLine("Resolution on object : " + String.Format("{0:00.00}", ResolutionOnObject));
                tw.WriteLine("Altitude : " + String.Format("{0:0.00}", Altitude) + "°");
                tw.WriteLine("Azimuth : " + String.Format("{0:0.00}", Azimuth) + "°");

                tw.WriteLine();
                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : Ephemeris written, proceed to camara parameters");
                tw.WriteLine("---------------------- Camera parameters -----------------------------------------------------");
                tw.WriteLine();
                // Optional lines appear only when the camera parameters report the feature, such
                // as rolling shutter or alternate gain.
                if (Cameras.a_CameraParameters.HasRollingShutter) tw.WriteLine("Rolling shutter mode : " + Cameras.a_CameraParameters.IsRollingShutter);
                tw.WriteLine("Exposure in µS : " + Cameras.a_CameraParameters.ExposureTimeAbs);
                tw.WriteLine("Auto-exposure : " + Cameras.a_CameraParameters.ExposureAuto);
                tw.WriteLine("Gain : " + Cameras.a_CameraParameters.Gain);
                if (Cameras.a_CameraParameters.HasAlternateGain) tw.WriteLine("Alternate Gain (sensor gain for CMOSIS) : " + Cameras.a_CameraParameters.AlternateGain);
                try
                {
                    // Reading the black level queries the camera, so it has its own try block; a
                    // failure is reported and this line is left out without ending the log.
                    tw.WriteLine("Black (as read from camera) : " + Cameras.m_GetCameraBlack(0));
                }
                catch (Exception exp)
                {
                    ShowException(exp, " Saving Acquisition parameters : Get Black " + Cameras.GetLastErrorMessage());
                }
                tw.WriteLine("Gamma : " + Cameras.a_CameraParameters.Gamma);
                tw.WriteLine("Gamma enabled : " + Cameras.a_CameraParameters.Gamma_Enabled);
                tw.WriteLine("Pixel depth : " + Cameras.a_CameraParameters.PixelFormat);
                tw.WriteLine("BinX : " + Cameras.a_CameraParameters.BinningX);
                tw.WriteLine("BinY : " + Cameras.a_CameraParameters.BinningY);
                tw.WriteLine("AoI X : " + Cameras.a_CameraParameters.AOI_X);
                tw.WriteLine("AoI Y : " + Cameras.a_CameraParameters.AOI_Y);
                tw.WriteLine("AoI X Offset : " + Cameras.a_CameraParameters.AoI_PosX);
                tw.WriteLine("AoI Y Offset : " + Cameras.a_CameraParameters.AoI_PosY);
                tw.WriteLine("Forced FPS : " + Cameras.a_CameraParameters.AcquisitionFrameRateEnabled);
                tw.WriteLine("Forced FPS Value : " + Cameras.a_CameraParameters.AcquisitionFrameRateAbs);
                tw.WriteLine("resulting FPS : " + Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs);
                tw.WriteLine("Temperature if available : " + Cameras.a_CameraParameters.TempStatus);
                // Vendor blocks are keyed on the exact Camera_Supplier string; a supplier matching
                // none of them gets only the common parameters.
                if (Camera_Supplier == "IDS")
                {
                    tw.WriteLine();
                    tw.WriteLine("IDS specific parameters");
                    tw.WriteLine("-----------------------");
                    tw.WriteLine("Gain boost : " + Cameras.a_CameraParameters.AdditionalBoolFeature1);
                    tw.WriteLine("IDS Alternate timing : " + Cameras.a_CameraParameters.IDSIsAlternatetiming);
                    tw.WriteLine("IDS Global start : " + Cameras.a_CameraParameters.IDSIsGlobalStart);
                    tw.WriteLine("IDS Pixel Clock value : " + Cameras.a_CameraParameters.PixelClock);
                    tw.WriteLine("Log mode : " + Cameras.a_CameraParameters.LogMode_Enabled);
                    tw.WriteLine("Log Mode value : " + Cameras.a_CameraParameters.Log);
                }
                if (Camera_Supplier == "WelmeLio")
                {
                    tw.WriteLine("Zallevel specific parameters");
                    tw.WriteLine("-----------------------");
                    tw.WriteLine("Zallevel Pixel Clock value : " + Cameras.a_CameraParameters.PixelClock);
                    tw.WriteLine("Zallevel overlapping : " + Cameras.a_CameraParameters.Overlapping);
                }
                if (Camera_Supplier == "ZWO")
                {
                    tw.WriteLine("ZWO specific parameters");
                    tw.WriteLine("-----------------------");
                    tw.WriteLine("10 bits mode (high speed lower quality) : " + Cameras.a_CameraParameters.Overlapping);
                    tw.WriteLine("White balance Red : " + Cameras.a_CameraParameters.WB_R);
                    tw.WriteLine("White balance Blue : " + Cameras.a_CameraParameters.WB_B);
                }
                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : cameras parameters done, proceed to SSM details");
                if ((SSMConnected) && (SSMSeeingListDuringAcquisition.Count > 0))
                {
                    tw.WriteLine("---------------------- SSM Seeing index -----------------------------------------------------");
                    // Each seeing value is paired with the tick count at the same index in
                    // SSMSeeingTimeListDuringAcquisition and printed as hh:mm:ss.fff = value; a
                    // bad entry, such as a missing time, is reported and the loop moves on to the
                    // next sample.
                    for (int i = 0; i < SSMSeeingListDuringAcquisition.Count; i++)
                    {
                        try
                        {
                            DateTime MyDate = new DateTime(SSMSeeingTimeListDuringAcquisition[i]);
                            tw.WriteLine(String.Format("{0:00}", MyDate.Hour) + ":" + String.Format("{0:00}", MyDate.Minute) + ":" + String.Format("{0:00}", MyDate.Second) + "." + String.Format("{0:000}", MyDate.Millisecond) + " = " + String.Format("{0:0.00}", SSMSeeingListDuringAcquisition[i]));
                        }
                        catch (Exception exp)
                        {
                            ShowException(exp, "Saving SSM data in log file " + Cameras.GetLastErrorMessage());
                        }
                    }
                    if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : SSM details done");
                }
                tw.WriteLine();
                tw.WriteLine("***********************  END OF FILE ************************************");
                // The writer is flushed and closed before the thread culture is put back, so all
                // text is formatted under en-US.
                tw.Flush();
                tw.Close();
                if (TraceOn) m_WriteTracefile("m_SaveAcquisitionParameterToTXT : File flushed"); 

                // restor culture
                Thread.CurrentThread.CurrentCulture = BackupCulture;

            }
            catch (Exception ex)
            {
                ShowException(ex, "Save acquisition parameters");
            }
        }
        #endregion

        #region "Utilities"

        // access to referential directory
        private void Directory_Button_Click(object sender, EventArgs e)
        {
            // The dialog opens on a new STA thread, since Windows Forms common dialogs need a
            // single-threaded apartment, and the click handler returns at once. On OK the label
            // and free-space display are refreshed on the UI thread, and the choice is written to
            // SyreMex.ini under GeneralConfiguration/Directory only if that file already exists in
            // the working directory.
            folderBrowserDialog.SelectedPath = directory;
            Thread goodThread = new Thread(delegate (object param)
            {
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    directory = folderBrowserDialog.SelectedPath;
                    this.UIThread(delegate ()
                    {
                        DirectoryName_label.Text = directory;
                        m_UpdateFreeSpaceDisplay();
                    });
                    if (File.Exists("SyreMex.ini"))
                    {
                        var data = parser.LoadFile("SyreMex.ini");
                        data["GeneralConfiguration"]["Directory"] = directory;
                        parser.SaveFile("SyreMex.ini", data);
                    }
                }
            });
            goodThread.SetApartmentState(ApartmentState.STA);
            goodThread.Start();
        }

        //Parameterize save use
        private void m_PrepareSave(string Filter_Name)
        {
            // Initialises the writer named by FileFormat; Filter_Name is used only for SER files
            // written during a sequence. Errors from any initialiser are reported rather than
            // thrown.
            if (TraceOn) m_WriteTracefile("m_PrepareSave : Entry point");
            try
            {
                // AVI is initialised only when no AVI file is open, so a repeated call keeps
                // writing to the file already open.
                if (
                    (FileFormat == "AVI") &&
                    (AVI_File_Opened == false)
                )
                {
                    m_InitializeAVI();
                }

                if (FileFormat == "TIFF")
                {
                    m_InitializeTIFF();
                    // The flag is cleared after initialisation; m_CloseSave writes the TIFF
                    // parameter log only when it is true.
                    Tiff_Directory_Exists = false;
                }

                if (FileFormat == "GNK")
                {
                    m_InitializeGNK();
                }

                if (FileFormat == "ADV")
                {
                    m_InitializeADV();
                }

                if (FileFormat == "SER")
                {
                    if (TraceOn) m_WriteTracefile("m_PrepareSave : SER Init");
                    m_InitializeSER();
                    // The filter name comes from Filter_Name during a sequence and from the main
                    // filter combo box otherwise; a non-empty FilePrefix gains a trailing
                    // underscore, e.g. Jup becomes Jup_, while an empty one leaves ser.FilePrefix
                    // untouched.
                    if (SequenceInProgress)
                    {
                        ser.FilterName = Filter_Name;
                        if (FilePrefix != "")
                        {
                            ser.FilePrefix = FilePrefix + "_";
                        }

                    }
                    else if (MainFilter_comboBox.InvokeRequired)
                    {
                        // Off the UI thread the combo box is read through BeginInvoke, which
                        // queues the work and returns at once, so the SER filter name and prefix
                        // may be set after m_PrepareSave has returned.
                        MainFilter_comboBox.BeginInvoke((MethodInvoker)delegate ()
                        {
                            ser.FilterName = MainFilter_comboBox.Text;
                            if (FilePrefix != "")
                            {
                                ser.FilePrefix = FilePrefix + "_";
                            }
                        });
                    }
                    else
                    {
                        ser.FilterName = MainFilter_comboBox.Text;
                        if (FilePrefix != "")
                        {
                            ser.FilePrefix = FilePrefix + "_";
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ShowException(exp, "Prepare save " + Cameras.GetLastErrorMessage());
            }
        }

        // close save
        private void m_CloseSave()
        {
            // Ends the session for each format whose flags show it open, so several blocks can run
            // in one call; formats are picked by their radio buttons and in-progress flags, not by
            // FileFormat.
            if (TraceOn) m_WriteTracefile("Entering m_CloseSave");
            if (AVI_File_Opened == true)
            {
                FichierAvi.Close();
                AVI_File_Opened = false;
                if (TraceOn) m_WriteTracefile("m_CloseSave : AVI closed");
            }

            // TIFF frames are separate files, so closing only writes the parameter log into the
            // TIFF directory and clears the flag, which makes a second call skip it.
            if (Tiff_Directory_Exists == true)
            {
                m_SaveAcquisitionParameterToTXT(Tiff_Directory + "\\" + "Acquisition parameters.txt");
                Tiff_Directory_Exists = false;
                if (TraceOn) m_WriteTracefile("m_CloseSave : Tiff termination");
            }

            // For GNK and ADV the log is written before the writer is closed; for SER the file is
            // closed first and the log follows, named after ser.FileName.
            if ((GNK_radio.Checked == true) && (GNK_InProgress == true))
            {
                m_SaveAcquisitionParameterToTXT(GNK.FileName + ".txt");
                GNK.m_CloseWriteFile();
                if (TraceOn) m_WriteTracefile("m_CloseSave : GNK closed");
            }

            if ((FormatADV_radio.Checked == true) && (ADV_InProgress == true))
            {
                m_SaveAcquisitionParameterToTXT(ADVwriter.filename + ".txt");
                ADVwriter.m_CloseFile();
                if (TraceOn) m_WriteTracefile("m_CloseSave : ADV closed");
            }


            if ((SER_Radio.Checked == true) && (SER_InProgress == true))
            {
                if (TraceOn) m_WriteTracefile("m_CloseSave : SER closing");

                ser.m_CloseWriteFile();

                if (TraceOn) m_WriteTracefile("m_CloseSave : SER closed");

                if (TraceOn) m_WriteTracefile("m_CloseSave : closing SER, saving acquisition parameters t file :" + ser.FileName + ".txt");

                m_SaveAcquisitionParameterToTXT(ser.FileName + ".txt");

                if (TraceOn) m_WriteTracefile("m_CloseSave : closing SER, acquisition parameters saved");


                // Save camera params
                if (SaveCameraConf)
                {
                    // Camera configuration is saved alongside the SER file only when
                    // SaveCameraConf is on and no sequence is running.
                    if (!SequenceInProgress)
                    {
                        Cameras.m_SaveCameraParameters(CameraSelectedIndex, ser.FileName);
                        if (TraceOn) m_WriteTracefile("m_CloseSave : SER closed, camera conf saved");
                    }
                }
            }
            // Free space is refreshed after the writers have closed their files.
            m_UpdateFreeSpaceDisplay();
        }

        #endregion

        #region "File Format"

        /// <summary>
        /// Each format handler sets FileFormat, the string m_PrepareSave compares to choose an
        /// initialiser.
        /// </summary>
        private void FormatAVI_Radio_CheckedChanged(object sender, EventArgs e)
        {
            FileFormat = "AVI";
        }

        private void FormatTIFF_Radio_CheckedChanged(object sender, EventArgs e)
        {
            FileFormat = "TIFF";
        }

        private void GNK_radio_CheckedChanged(object sender, EventArgs e)
        {
            FileFormat = "GNK";
        }

        private void SER_Radio_CheckedChanged(object sender, EventArgs e)
        {
            FileFormat = "SER";
        }

        private void FormatADV_radio_CheckedChanged(object sender, EventArgs e)
        {
            FileFormat = "ADV";
        }

        #endregion

        #region "Freerun limiter"

        /// <summary>
        /// Flat and offset presets exclude each other and force the limiter on with their own
        /// stored number and mode. Unchecking the offset box here fires its handler, which skips
        /// its restore step because this box is already checked; setting the limiter checkbox, text
        /// box and mode list fires their handlers, which store into the flat preset fields rather
        /// than into Limit, LimitFRNumber and LimitMode.
        /// </summary>
        private void SEROptionsIsFlat_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            if (SEROptionsIsFlat_Checkbox.Checked == true)
            {
                SEROptionsIsOffset_checkBox.Checked = false;
                FreerunLimit_Checkbox.Checked = true;
                FreerunLimit_textbox.Text = FlatLimitNumber.ToString();
                FreeRunLimiterMode_Listbox.SelectedIndex = FlatLimitMode;
                LimitNumber = FlatLimitNumber;
            }
            // With both presets off, the user's own limiter settings return; setting the text box
            // fires its TextChanged, which copies LimitFRNumber back into LimitNumber.
            if (
                (SEROptionsIsFlat_Checkbox.Checked == false) &&
                (SEROptionsIsOffset_checkBox.Checked == false)
                )
            {
                FreerunLimit_Checkbox.Checked = Limit;
                FreerunLimit_textbox.Text = LimitFRNumber.ToString();
                FreeRunLimiterMode_Listbox.SelectedIndex = LimitMode;
            }
        }

        /// <summary>
        /// Mirror of the flat handler using the dark preset values; unchecking the flat box fires
        /// that handler, whose restore step is skipped because this box is checked.
        /// </summary>
        private void SEROptionsIsOffset_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (SEROptionsIsOffset_checkBox.Checked == true)
            {
                SEROptionsIsFlat_Checkbox.Checked = false;
                FreerunLimit_Checkbox.Checked = true;
                FreerunLimit_textbox.Text = DarkLimitNumber.ToString();
                LimitNumber = DarkLimitNumber;
                FreeRunLimiterMode_Listbox.SelectedIndex = DarkLimitMode;
            }

            if (
                (SEROptionsIsFlat_Checkbox.Checked == false) &&
                (SEROptionsIsOffset_checkBox.Checked == false)
                )
            {
                FreerunLimit_Checkbox.Checked = Limit;
                FreerunLimit_textbox.Text = LimitFRNumber.ToString();
                FreeRunLimiterMode_Listbox.SelectedIndex = LimitMode;
            }
        }

        private void FreerunLimit_Checkbox_CheckedChanged(object sender, EventArgs e)
        {
            // The group box always follows the checkbox, but Limit records the state only while no
            // preset is active, so a preset forcing the limiter on leaves the user's own choice
            // intact.
            Freerunlimit_Groupbox.Enabled = FreerunLimit_Checkbox.Checked;
            if (
            (SEROptionsIsFlat_Checkbox.Checked == false) &&
            (SEROptionsIsOffset_checkBox.Checked == false)
            )
            {
                Limit = FreerunLimit_Checkbox.Checked;
            }
        }

        /// <summary>
        /// Empty text, or text that does not parse as an int, is ignored.
        /// </summary>
        private void FreerunLimit_textbox_TextChanged(object sender, EventArgs e)
        {
            // Typing 500 with flat on sets FlatLimitNumber and LimitNumber to 500 and leaves
            // LimitFRNumber as it was; with no preset both LimitNumber and LimitFRNumber become
            // 500.
            int ParsedLimit;
            if ((FreerunLimit_textbox.Text != "") && int.TryParse(FreerunLimit_textbox.Text, out ParsedLimit))
            {
                // With a preset on, its number is also the active limit.
                if (SEROptionsIsFlat_Checkbox.Checked == true)
                {
                    FlatLimitNumber = ParsedLimit;
                    LimitNumber = FlatLimitNumber;
                };
                if (SEROptionsIsOffset_checkBox.Checked == true)
                {
                    DarkLimitNumber = ParsedLimit;
                    LimitNumber = DarkLimitNumber;
                };

                if (
                    (SEROptionsIsFlat_Checkbox.Checked == false) &&
                    (SEROptionsIsOffset_checkBox.Checked == false)
                    )
                {
                    LimitNumber = ParsedLimit;
                    LimitFRNumber = ParsedLimit;
                }
            }
        }

        private void FreeRunLimiterMode_Listbox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The mode index is stored for whichever preset is checked, or as the user's LimitMode
            // when neither is.
            if (SEROptionsIsFlat_Checkbox.Checked == true)
            {
                FlatLimitMode = FreeRunLimiterMode_Listbox.SelectedIndex;
            }
            if (SEROptionsIsOffset_checkBox.Checked == true)
            {
                DarkLimitMode = FreeRunLimiterMode_Listbox.SelectedIndex;
            }
            if (
                    (SEROptionsIsFlat_Checkbox.Checked == false) &&
                    (SEROptionsIsOffset_checkBox.Checked == false)
                    )
            {
                LimitMode = FreeRunLimiterMode_Listbox.SelectedIndex;
            }
        }

        #endregion

        #region "Freerun"

        private void FreerunStart_Button_Click(object sender, EventArgs e)
        {
            // Outside FireBall mode a start clears the run state: lost-frame count, SSM lists,
            // timers and both histograms before saving begins.
            if (SpecialFunction1 != "FireBall")
            {
                ShowLastAcquisitionRepartition_button.Enabled = false;
                FreerunEndedAuto = false;
                GNK_InProgress = false;

                

                m_ResetTimer();

                this.FreerunStart_Button.Enabled = false;
                this.FreerunStop_Button.Enabled = true;

                SSMSeeingListDuringAcquisition.Clear();
                SSMSeeingTimeListDuringAcquisition.Clear();

                m_InitTimeDisplay();

                SavedLostFrames = 0;
                LostFrames_Label.Text = "0";

                StartTime = m_GetSysTime();


                // enable the video thread
                FreerunInProgress = true;

                // The 10000 buckets match the elapsed-time bound checked in
                // m_SaveBufferedImageLoop.
                SERFrameTimRepartition = new int[10000];
                for (int i = 0; i < 10000; i++)
                {
                    SERFrameTimRepartition[i] = 0;
                }

                SERPacketLostRepartition = new int[10000];
                for (int i = 0; i < 10000; i++)
                {
                    SERPacketLostRepartition[i] = 0;
                }

                // Start continuous acquisition
                if (Stream_Preview_Checkbox.Checked == false)
                {
                    // When streaming preview is checked, ContinuousShot is not called here.
                    ContinuousShot();
                }

                // Allow user change for some settings
                m_Disable_Acquisition_Controls();

                // An empty filter name is passed, so outside a sequence the SER filter name is
                // read from the main filter combo box; SavingInProgress is raised only after the
                // writer has been prepared.
                m_PrepareSave("");
                SavingInProgress = true;

                Pause_Button.Checked = false;
                Pause_Button.Enabled = true;
                Pause_Button.Text = "Pause";
                Seq_Status_TextBox.Text = String.Format("{0:00.00}", DateTime.Now.Hour) + ":" + String.Format("{0:00.00}", DateTime.Now.Minute) + ":" + String.Format("{0:00.00}", DateTime.Now.Second) + " - Starting New Freerun" + Environment.NewLine;

                if (TraceOn) m_WriteTracefile("Freerun started");
            }

            else
            {
                // FireBall mode
                FireBallSaveInProgress = true;
                // A FireBall start only resets the timer, prepares the writer and raises
                // FireBallSaveInProgress and SavingInProgress; the SSM lists, lost-frame count and
                // histograms keep their previous contents.
                FreerunStart_Button.Enabled = false;
                FreerunStop_Button.Enabled = true;
                
                m_ResetTimer();
                m_PrepareSave("");
                SavingInProgress = true;
                m_InitTimeDisplay();
                Seq_Status_TextBox.Text = String.Format("{0:00.00}", DateTime.Now.Hour) + ":" + String.Format("{0:00.00}", DateTime.Now.Minute) + ":" + String.Format("{0:00.00}", DateTime.Now.Second) + " - FireBall mode, image saving activated" + Environment.NewLine;
            }
        }

        #endregion

    }
}
