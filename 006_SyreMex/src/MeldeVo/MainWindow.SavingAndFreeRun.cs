/*
 * Saves camera frames to disk and drives the free-run and timed acquisition modes of the main
 * window. A start handler resets counters and opens the chosen output: an AVI file, a TIFF
 * directory, or a GNK or SER writer. For GNK and SER it also starts a background thread running
 * m_SaveImageLoop, which waits on SaveEvent and, whenever the shared Image_Ready flag is set,
 * passes the shared image fields to m_SaveImage, which writes the frame to each selected format
 * according to its pixel format. The free-run stop handler closes the outputs, writes a text log
 * of camera parameters beside a GNK or SER file, and clears RunInProgress so the loop ends. Timed
 * mode checks its start time, duration, pause and repeat boxes, prepares the same writers, then
 * starts m_Timed_Control_Loop on its own thread.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Reflection;

namespace MeldeVo
{
	public partial class MainWindow : System.Windows.Forms.Form
	{

		#region "Save image"

		/// <summary>
		/// Save image with the corresponding format, if enabled
		/// </summary>
		/// <param name="buffer"></param> Buffer containing image
		/// <param name="Width"></param> Width of the image
		/// <param name="Height"></param> Height of the image
		/// <param name="Day"></param> Day
		/// <param name="Month"></param> Month
		/// <param name="Year"></param> Year
		/// <param name="Hour"></param>	Hour
		/// <param name="Minute"></param>Minutes
		/// <param name="Second"></param>Seconds
		/// <param name="Millisecond"></param> milliseconds
		/// <param name="Ticks"></param> Ticks for the day  
		private void m_SaveImage(byte[] buffer, int Width, int Height, string Day, string Month, string Year, string Hour, string Minute, string Second, string Millisecond, string Ticks)
		{
			try
			{
				// The lapse reference is parsed from the shared image's Ticks, not from the Ticks
				// argument. A non-numeric value throws here and is reported by the catch below, so
				// nothing is saved for that frame.
				Lapse_Last_Acquisition_Time = long.Parse(image.Ticks);


				// These holders only give the lambdas below the MethodInvoker delegate type, which
				// Control.BeginInvoke needs because it takes a plain Delegate.
				MethodInvoker mi_Start_Time_Display = null;
				MethodInvoker mi_SaveFPS = null;

				// A pixel format other than Mono8, Mono12 or Mono16 matches no case, so nothing is
				// written and ImageSaved does not grow, yet the FPS label below is still updated.
				switch (Cameras.a_CameraParameters.PixelFormat)
				{
					case "Mono8":
						
						if (TraceOn)
						{
							m_WriteTracefile("Saving image Mono8, image ticks : " + image.Ticks + " Lapse delay reset to : " + Lapse_Last_Acquisition_Time.ToString());
						}

						// AVI frames come from the display bitmap m_bitmap rather than from a byte
						// buffer, so the file receives whatever that bitmap currently holds; only
						// this Mono8 branch writes AVI.
						if (FormatAVI_Radio.Checked == true)
						{
							FichierAvi.AddFrameY800(m_bitmap);
						}

						if (FormatTIFF_Radio.Checked == true)
						{
							// The start handlers clear this flag, so the first TIFF frame of each
							// run creates a fresh directory and later frames reuse it.
							if (Tiff_Directory_Exists == false)
							{
								m_TiffDirectoryCreate();
							}

							FichierTiff.Sauvegarde_Image_Tiff8Indexed(Tiff_Directory + "\\TIFF_Image_" + Day + "-" + Month + "-" + Year + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", image.Buffer, Width, Height);
							
						}

						if (GNK_radio.Checked == true)
						{
							// Marks that this run reached the GNK writer; the free-run stop
							// handler writes the log and closes the GNK file only when this is
							// set.
							GNK_InProgress = true;
							GNK.m_WriteFrame(image.Buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, Latitude, Longitude, Altitude);
						}

						if (SER_Radio.Checked == true)
						{
							SER_InProgress = true;
							ser.m_WriteFrame(image.Buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, Latitude, Longitude, Altitude);
						}

						ImageSaved += 1;

						break;

					case "Mono12":
						if (TraceOn)
						{
							m_WriteTracefile("Saving image Mono12");
						}

						if (FormatTIFF_Radio.Checked == true)
						{
							if (Tiff_Directory_Exists == false)
							{
								m_TiffDirectoryCreate();
							}
							FichierTiff.Sauvegarde_Image_Tiff12(Tiff_Directory + "\\TIFF_Image_" + Day + "-" + Month + "-" + Year + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
							
						}
						if (GNK_radio.Checked == true)
						{
							GNK_InProgress = true;
							GNK.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, Latitude, Longitude, Altitude);
						}

						if (SER_Radio.Checked == true)
						{
							SER_InProgress = true;
							ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, Latitude, Longitude, Altitude);
						}

						ImageSaved += 1;
						break;

					case "Mono16":
						if (TraceOn)
						{
							m_WriteTracefile("Saving image Mono16");
						}

						if (FormatTIFF_Radio.Checked == true)
						{
							if (Tiff_Directory_Exists == false)
							{
								m_TiffDirectoryCreate();
							}
							// AVT cameras at 14-bit depth use the 14-bit TIFF writer; every other
							// Mono16 source, AVT at 12 bits included, is written as 16-bit TIFF.
							if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.AVTDepth == 14))
							{
								FichierTiff.Sauvegarde_Image_Tiff14(Tiff_Directory + "\\TIFF_Image_" + Day + "-" + Month + "-" + Year + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
							}
							else
							{
								FichierTiff.Sauvegarde_Image_Tiff16(Tiff_Directory + "\\TIFF_Image_" + Day + "-" + Month + "-" + Year + "_time_" + Hour + "-" + Minute + "-" + Second + "-" + Millisecond + ".TIFF", buffer, Width, Height);
							}
							
						}
						
						if (GNK_radio.Checked == true)
						{
							GNK_InProgress = true;
							GNK.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, Latitude, Longitude, Altitude);
						}

						if (SER_Radio.Checked == true)
						{
							SER_InProgress = true;
							ser.m_WriteFrame(buffer, GNKacquisitionSource, Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks, Latitude, Longitude, Altitude);
						}

						ImageSaved += 1;
						break;

				}	// End of switch

				// The saved-image counter is refreshed only while a trigger run is active.
				if (TriggerInProgress == true)
				{
					// When called from m_SaveImageLoop this runs on the save thread, so label
					// updates are marshalled to the UI thread with BeginInvoke, which returns
					// without waiting for the update.
					if (FreerunImagesSaved_Label.InvokeRequired)
					{
						FreerunImagesSaved_Label.BeginInvoke(mi_Start_Time_Display = () =>
						{
							FreerunImagesSaved_Label.Text = ImageSaved.ToString();
						});
					}
					else
					{
						FreerunImagesSaved_Label.Text = ImageSaved.ToString();
					}
				}

				// The label shows 1000 divided by the time since the previous save; an interval of
				// 40 gives 25. Float division does not throw, so a zero interval displays
				// Infinity.
				float Delai_inter_frame = ConverSysTimeSave() - T0Save;

				if (SaveFPS_Label.InvokeRequired)
				{
					SaveFPS_Label.BeginInvoke(mi_SaveFPS = () =>
					{
						SaveFPS_Label.Text = ((1000.0f / Delai_inter_frame)).ToString();
					});
				}
				else
				{
					// Only this UI-thread path rounds the rate; the BeginInvoke path above shows
					// it unrounded.
					SaveFPS_Label.Text = Math.Round((1000.0f / Delai_inter_frame)).ToString();
				}

				// The reference is reset after the writes, so the next interval runs from the end
				// of this save to the end of the next frame's writes.
				T0Save = ConverSysTime();
				
			}
			catch (Exception Err)
			{
				// A failure in a writer lands here before ImageSaved is incremented, so that frame
				// is not counted.
				ShowException(Err, Cameras.GetLastErrorMessage() + " Save image");
				
			}

		}


		/// <summary>
		/// Create or update the display bitmap from the image
		/// </summary>
		/// <param name="image"></param>
		private void m_CreateBitmaps(ImageCam image)
		{
			// The existing bitmap is reused when its size and colour mode fit. Otherwise
			// CreateBitmap replaces m_bitmap through ref before the pixels are copied, and any
			// earlier reference still points to the old bitmap.
			try
			{
				//
				// Create a bitmap from the converted buffer to display
				//
				if (BitmapFactory.IsCompatible(m_bitmap, image.Width, image.Height, image.Color))
				{
					BitmapFactory.UpdateBitmap(m_bitmap, image.Buffer, image.Width, image.Height, image.Color);
					if (TraceOn)
					{
						m_WriteTracefile("Bitmap updated ");
					}
				}
				else
				{
					BitmapFactory.CreateBitmap(ref m_bitmap, image.Width, image.Height, image.Color, this.Palette);
					BitmapFactory.UpdateBitmap(m_bitmap, image.Buffer, image.Width, image.Height, image.Color);
					if (TraceOn)
					{
						m_WriteTracefile("Bitmap created and updated ");
					}
				}
				// A full garbage collection is forced after every bitmap update, on each frame
				// this method handles.
				GC.Collect();


			}
			catch (Exception Err)
			{
				ShowException(Err, Cameras.GetLastErrorMessage() + " Create bitmaps");

			}


		}

		/// <summary>
		/// Set the parameters for GNK
		/// </summary>
		/// <param name="GNK"></param> Instance of GNK class
		/// <param name="cameras"></param>Instance of GenCamera class
		private void m_SetGNKParameters(gnk GNK, GenCamera cameras)
		{
			// Everything is read from the Cameras field except the binning, which comes from the
			// cameras parameter.
			string GNKPixelFormat = Cameras.a_CameraParameters.PixelFormat;
			long GNKwidth;
			long GNKheight;

			GNKwidth = Cameras.a_CameraParameters.Width;
			GNKheight = Cameras.a_CameraParameters.Height;
			// For AVT cameras the written frame size is the AOI size instead of Width and Height.
			if (Camera_Supplier == "AVT")
			{
				GNKwidth = Cameras.a_CameraParameters.AOI_X;
				GNKheight = Cameras.a_CameraParameters.AOI_Y;
			}
			// AVT cameras deliver 12- or 14-bit data in a Mono16 format, so the header is labelled
			// with the configured depth; any other depth keeps Mono16.
			if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.PixelFormat == "Mono16") && (Cameras.a_CameraParameters.AVTDepth == 12))
			{
				GNKPixelFormat = "Mono12";  // Note that AVT GC640 cameras are defacto 12 bits
			}

			if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.PixelFormat == "Mono16") && (Cameras.a_CameraParameters.AVTDepth == 14))
			{
				GNKPixelFormat = "Mono14";  // Note that AVT cameras can be operated in 12,14 or 16 bits
			}

			// The pixel size passed on is scaled by horizontal binning: a PixelSize of 5.6 with
			// BinningX 2 gives 11.2.
			GNK.m_SetParameters(GNKwidth, GNKheight, GNKPixelFormat, directory, false, GPS_Available, FocalizationDistance, PixelSize * cameras.a_CameraParameters.BinningX, FocalLength);
		}


		/// <summary>
		/// Initialisation for saving frames
		/// </summary>
		private void m_InitializeGNK()
		{
			try
			{
				// A new writer is built for each run and configured before the save thread starts.
				// RunInProgress is set first because m_SaveImageLoop returns as soon as it finds
				// it false.
				GNK = new gnk();
				m_SetGNKParameters(GNK, Cameras);

				// SavingInProgress is left false here; FreerunStart_Button_Click raises it to true
				// right after this call returns.
				SavingInProgress = false;
				RunInProgress = true;

				ImageSaveThread = new Thread(new ThreadStart(m_SaveImageLoop));
				ImageSaveThread.Start();
			}
			catch (Exception Err)
			{
				ShowException(Err, Cameras.GetLastErrorMessage() + " Init GNK");

			}


		}


		/// <summary>
		/// Initialisation for saving images as SER format
		/// </summary>
		private void m_InitializeSER()
		{
			try
			{
				ser = new SER();

				string PixelFormatSER = Cameras.a_CameraParameters.PixelFormat;
				if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.PixelFormat == "Mono16"))
				{
					if (Cameras.a_CameraParameters.AVTDepth == 12)
					{
						PixelFormatSER = "Mono12";
					}
					if (Cameras.a_CameraParameters.AVTDepth == 14)
					{
						PixelFormatSER = "Mono14";
					}
				}

				// Unlike GNK, SER always takes the camera Width and Height, even for AVT cameras
				// where GNK uses the AOI size.
				ser.m_SetParameters(Cameras.a_CameraParameters.Width, Cameras.a_CameraParameters.Height, PixelFormatSER, directory);
				SavingInProgress = false;
				RunInProgress = true;

				ImageSaveThread = new Thread(new ThreadStart(m_SaveImageLoop));
				ImageSaveThread.Start();
			}
			catch (Exception Err)
			{
				ShowException(Err, Cameras.GetLastErrorMessage() + " init SER");
				return;
			}


		}


		/// <summary>
		/// Create bitmap from buffer
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="Width"></param>
		/// <param name="Height"></param>
		private void m_CreateBitmapFromBuffer(Byte[] buffer, int Width, int Height, Boolean Color)
		{

			//
			// Create a bitmap from the converted buffer to display
			//
			try
			{
				// Same reuse-or-create logic as m_CreateBitmaps, but the buffer and geometry come
				// as arguments and no garbage collection is forced.
				if (BitmapFactory.IsCompatible(m_bitmap, Width, Height, Color))
				{
					BitmapFactory.UpdateBitmap(m_bitmap, buffer, Width, Height, Color);
					if (TraceOn)
					{
						m_WriteTracefile("Bitmap updated");
					}
				}
				else
				{
					BitmapFactory.CreateBitmap(ref m_bitmap, Width, Height, Color, this.Palette);
					BitmapFactory.UpdateBitmap(m_bitmap, buffer, Width, Height, Color);
					if (TraceOn)
					{
						m_WriteTracefile("Bitmap created and updated");
					}

				}
			}

			catch (Exception Err)
			{
				ShowException(Err, Cameras.GetLastErrorMessage() + " Create bitmap from buffer");


			}


		}



		/// <summary>
		/// Image save loop
		/// </summary>
		private void m_SaveImageLoop()
		{
			// Runs until RunInProgress is cleared, which FreerunStop_Button_Click does as its last
			// step.
			while (RunInProgress)
			{

				// The 1000 ms timeout makes the loop re-check RunInProgress about once a second
				// even if SaveEvent is never signalled. The wait result is ignored, so Image_Ready
				// alone decides whether a frame is saved.
				SaveEvent.WaitOne(1000, false);
				if (Image_Ready)
				{
					try
					{
						m_SaveImage(image.Rawbuffer, image.Width, image.Height, image.Day, image.Month, image.Year, image.Hour, image.Minute, image.Second, image.Millisecond, image.Ticks);
						// Cleared only after m_SaveImage returns; since m_SaveImage catches its
						// own exceptions, a frame whose write failed is still cleared and not
						// retried.
						Image_Ready = false;

						if (TraceOn)
						{
							m_WriteTracefile("Image saved from the m_SaveImageLoop");
						}
						// When FrameCount is zero, the acquisition source passed to the GNK and
						// SER writers goes back to 0.
						if (FrameCount == 0)
						{
							GNKacquisitionSource = 0;
						}

					}

					catch (Exception Err)
					{
						ShowException(Err, Cameras.GetLastErrorMessage() + " Save image loop");

					}

				}

			}
		}



		/// <summary>
		/// Saves the main camera parameters in a log file for future reference
		/// </summary>
		private void m_SaveAcquisitionParameterToTXT(string Filename)
		{
			try
			{
				// new StreamWriter creates or overwrites the file. A camera must be selected in
				// ListView_Camera_List: with none, SelectedItems[0] throws and the catch reports
				// it, leaving the log unfinished.
				TextWriter LogWriter = new StreamWriter(Filename);

				ListViewItem ListItem = ListView_Camera_List.SelectedItems[0];
				LogWriter.WriteLine("***********************  MELDEVO CAPTURE LOG FILE ************************************");
				LogWriter.WriteLine();

				Assembly assemblyinfo = Assembly.GetExecutingAssembly();

				// The release shown is the file version of the running assembly, followed by GDI
				// or DirectX according to the DirectX flag.
				FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(assemblyinfo.Location);

				string version = fileVersion.FileVersion;
				string DirectXmessage = "GDI";
				if (DirectX == true)
				{
					DirectXmessage = "DirectX";
				}
				LogWriter.WriteLine("SyreMex 64 bits release : " + version + " Mode " + DirectXmessage);
				LogWriter.WriteLine();
				LogWriter.WriteLine(Filename);
				LogWriter.WriteLine();
				LogWriter.WriteLine("Camera manufacturer : " + this.Camera_Supplier);
				LogWriter.WriteLine("Camera name : " + ListItem.SubItems[0].Text + " " + ListItem.SubItems[1].Text + " " + ListItem.SubItems[2].Text);
				LogWriter.WriteLine();
				LogWriter.WriteLine("Time information available for freerun only");
				LogWriter.WriteLine("-------------------------------------------");
				LogWriter.WriteLine("Number of images : " + ImageSaved.ToString());
				LogWriter.WriteLine("Acquisition Length in mS: " + FreeRun_ElapsedTime.ToString());
				// The float casts mean a zero elapsed time yields Infinity or NaN instead of
				// throwing; 500 images over 20000 ms gives 1000 * 500 / 20000 = 25.
				LogWriter.WriteLine("Mean FPS : " + ((float)ImageSaved / (float)FreeRun_ElapsedTime * 1000).ToString());
				LogWriter.WriteLine();
				LogWriter.WriteLine("---------------------- Camera parameters -----------------------------------------------------");
				LogWriter.WriteLine();
				LogWriter.WriteLine("Exposure in µS : " + Cameras.a_CameraParameters.ExposureTimeAbs.ToString());
				LogWriter.WriteLine("Auto-exposure : " + Cameras.a_CameraParameters.ExposureAuto.ToString());
				LogWriter.WriteLine("Gain : " + Cameras.a_CameraParameters.Gain.ToString());
				LogWriter.WriteLine("Black (as read from camera) : " + Cameras.m_GetCameraBlack(0).ToString());
				LogWriter.WriteLine("Gamma : " + Cameras.a_CameraParameters.Gamma.ToString());
				LogWriter.WriteLine("Gamma enabled : " + Cameras.a_CameraParameters.Gamma_Enabled.ToString());
				string PixelFormatMessage;
				PixelFormatMessage = Cameras.a_CameraParameters.PixelFormat;
				// The same AVT relabelling as in m_SetGNKParameters, so the log and the GNK header
				// report the same depth.
				if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.PixelFormat == "Mono16") && (Cameras.a_CameraParameters.AVTDepth == 12))
				{
					PixelFormatMessage = "Mono12";  // Note that AVT GC640 cameras are defacto 12 bits
				}

				if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.PixelFormat == "Mono16") && (Cameras.a_CameraParameters.AVTDepth == 14))
				{
					PixelFormatMessage = "Mono14";
				}
				LogWriter.WriteLine("Pixel depth : " + PixelFormatMessage);
				LogWriter.WriteLine("BinX : " + Cameras.a_CameraParameters.BinningX.ToString());
				LogWriter.WriteLine("BinY : " + Cameras.a_CameraParameters.BinningY.ToString());
				LogWriter.WriteLine("AoI X : " + Cameras.a_CameraParameters.AOI_X.ToString());
				LogWriter.WriteLine("AoI Y : " + Cameras.a_CameraParameters.AOI_Y.ToString());
				LogWriter.WriteLine("AoI X Offset : " + Cameras.a_CameraParameters.AoI_PosX.ToString());
				LogWriter.WriteLine("AoI Y Offset : " + Cameras.a_CameraParameters.AoI_PosY.ToString());
				LogWriter.WriteLine("Forced FPS : " + Cameras.a_CameraParameters.AcquisitionFrameRateEnabled.ToString());
				LogWriter.WriteLine("Forced FPS Value : " + Cameras.a_CameraParameters.AcquisitionFrameRateAbs.ToString());
				LogWriter.WriteLine("resulting FPS : " + Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs.ToString());

				// IDS-specific settings are appended only when the supplier string is exactly IDS.
				if (Camera_Supplier == "IDS")
				{
					LogWriter.WriteLine();
					LogWriter.WriteLine("IDS specific parameters");
					LogWriter.WriteLine("-----------------------");
					LogWriter.WriteLine("Gain boost : " + Cameras.a_CameraParameters.GainBoostEnabled.ToString());
					LogWriter.WriteLine("Rolling shutter mode : " + Cameras.a_CameraParameters.IsRollingShutter.ToString());
					LogWriter.WriteLine("IDS Alternate timing : " + Cameras.a_CameraParameters.IDSIsAlternatetiming.ToString());
					LogWriter.WriteLine("IDS Global start : " + Cameras.a_CameraParameters.IDSIsGlobalStart.ToString());
					LogWriter.WriteLine("IDS Pixel Clock value : " + Cameras.a_CameraParameters.PixelClock.ToString());
					LogWriter.WriteLine("Log mode : " + Cameras.a_CameraParameters.LogMode_Enabled.ToString());
					LogWriter.WriteLine("Log Mode value : " + Cameras.a_CameraParameters.Log.ToString());
				}


				LogWriter.WriteLine();
				LogWriter.WriteLine("***********************  END OF FILE ************************************");
				LogWriter.Flush();
				LogWriter.Close();
			}

			catch (Exception Err)
			{
				ShowException(Err, Cameras.GetLastErrorMessage() + " Save acquisition parameters to txt");

			}

		}
		#endregion

		#region FreeRun
		private void FreeRun_Radio_CheckedChanged(object sender, EventArgs e)
		{
			// Acts only when this radio becomes checked; the uncheck event raised by selecting
			// another mode falls through.
			if (FreeRun_Radio.Checked == true)
			{
				Trigger_Group.Enabled = false;
				FreeRun_Group.Enabled = true;
				Entropy_Group.Enabled = false;
				Timed_GroupBox.Enabled = false;
				Detection_Radio.Enabled = true;
				Detection_GroupBox.Enabled = false;
				FreerunStop_Button.Enabled = false;
				Entropy_Group.Enabled = false;
				Entropy_Radio.Enabled = true;
				Gravity_Group.Enabled = false;

				// Unchecks the other mode radios so only free run stays selected. AVI is enabled
				// just below for Mono8 cameras and is never disabled here.
				FreeRun_Radio.Checked = true;
				Timed_Radio.Checked = false;
				Trigger_Radiobutton.Checked = false;
				Detection_Radio.Checked = false;
				Gravity_Radio.Checked = false;
				Entropy_Radio.Checked = false;
				Photometry_Group.Enabled = false;
				Photometry_Radio.Enabled = true;
				Photometry_Radio.Checked = false;

				// Specific options for Freerun
				if (Cameras.a_CameraParameters.PixelFormat == "Mono8")
				{ FormatAVI_Radio.Enabled = true; };

				// The limit settings are usable only while the limit box is ticked;
				// FreerunLimit_Checkbox_CheckedChanged keeps them in step afterwards.
				Freerunlimit_Groupbox.Enabled = FreerunLimit_Checkbox.Checked;

				m_ResetGroupsColor();
				FreeRun_Group.BackColor = Color.Lavender;


			}
		}


		private void FreerunLimit_Checkbox_CheckedChanged(object sender, EventArgs e)
		{
			Freerunlimit_Groupbox.Enabled = FreerunLimit_Checkbox.Checked;
		}

		private void FreerunStart_Button_Click(object sender, EventArgs e)
		{
			try
			{
				// Cleared so the stop handler writes a GNK log only if this run actually reached
				// the GNK writer.
				GNK_InProgress = false;
				m_ResetTimer();

				FreerunStart_Button.Enabled = false;
				FreerunStop_Button.Enabled = true;
				Trigger_Radiobutton.Enabled = false;

				Entropy_Radio.Enabled = false;
				Timed_Radio.Enabled = false;
				Gravity_Radio.Enabled = false;

				Photometry_Radio.Enabled = false;

				openSolnovoConfigurationToolStripMenuItem.Enabled = false;
				saveSolnovoConfigurationToolStripMenuItem.Enabled = false;

				m_InitTimeDisplay();

				this.SavedLostFrames = 0;
				this.LostFrames_Label.Text = "0";

				StartTime = m_GetSysTime();

				// If the preview is already streaming, acquisition reuses that stream; otherwise
				// continuous capture starts here. The stop handler stops capture only in the same
				// case.
				if (Stream_Preview_Checkbox.Checked == false)
				{
					ContinuousShot();
				}

				m_Disable_Acquisition_Controls();

				// An AVI file is created only if none is open, and SavingInProgress follows
				// whether creation succeeded.
				if ((FormatAVI_Radio.Checked == true) && (AVI_File_Opened == false))
				{
					AVI_File_Opened = AVI_File_Create();
					SavingInProgress = AVI_File_Opened;
				}

				if (FormatTIFF_Radio.Checked == true)
				{
					SavingInProgress = true;
					// Clearing the flag makes m_SaveImage create a new TIFF directory on the first
					// frame.
					Tiff_Directory_Exists = false;
				}

				if (GNK_radio.Checked == true)
				{
					// The initializer sets SavingInProgress false before starting the save thread;
					// it is raised to true here once the call returns.
					m_InitializeGNK();
					SavingInProgress = true;
				}

				if (SER_Radio.Checked == true)
				{
					m_InitializeSER();
					SavingInProgress = true;
				}

				if (TraceOn)
				{
					m_WriteTracefile("Freerun started");
				}

			}

			catch (Exception Err)
			{
				ShowException(Err, Cameras.GetLastErrorMessage() + " Freerun start");

			}


		}

		private void FreerunStop_Button_Click(object sender, EventArgs e)
		{
			try
			{
				FreerunStart_Button.Enabled = true;
				FreerunStop_Button.Enabled = false;
				Trigger_Radiobutton.Enabled = true;
				Detection_Radio.Enabled = true;
				Gravity_Radio.Enabled = true;
				Timed_Radio.Enabled = true;
				Entropy_Radio.Enabled = true;
				Photometry_Radio.Enabled = true;

				openSolnovoConfigurationToolStripMenuItem.Enabled = true;
				saveSolnovoConfigurationToolStripMenuItem.Enabled = true;

				if (Stream_Preview_Checkbox.Checked == false)
				{
					Stop();
				}
				m_enable_Acquisition_Controls();
				// Saving is switched off before any output is closed.
				SavingInProgress = false;

				if (AVI_File_Opened == true)
				{
					FichierAvi.Close();
					AVI_File_Opened = false;
				}

				// Resetting the flag gives the next TIFF run a new directory.
				if (Tiff_Directory_Exists == true)
				{
					Tiff_Directory_Exists = false;
				}

				// The parameter log is written beside the output file, named as its file name plus
				// .txt, before the writer is closed. This happens only if a frame reached that
				// writer during the run.
				if ((GNK_radio.Checked == true) && (GNK_InProgress == true))
				{
					m_SaveAcquisitionParameterToTXT(GNK.FileName + ".txt");
					GNK.m_CloseWriteFile();
				}

				if ((SER_Radio.Checked == true) && (SER_InProgress == true))
				{
					m_SaveAcquisitionParameterToTXT(ser.FileName + ".txt");
					ser.m_CloseWriteFile();
				}
				// Cleared last; the save loop notices it after its current wait, within about a
				// second.
				RunInProgress = false;

				if (TraceOn)
				{
					m_WriteTracefile("Freerun stopped");
				}

			}

			catch (Exception Err)
			{
				ShowException(Err, Cameras.GetLastErrorMessage() + " Freerun stop");

			}



		}


		private void FreerunLimit_textbox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Lets through keys whose character is a decimal digit, or a control character such as
			// Backspace. Any other key is marked Handled, which keeps it out of the box. Each
			// Timed input box below uses the same filter.
			if
				(
				!Regex.IsMatch(e.KeyChar.ToString(), @"\d+")
				&&
				!char.IsControl(e.KeyChar)
				)
			{
				e.Handled = true;
			}
		}

		#endregion

		#region Timed
		private void Timed_Radio_CheckedChanged(object sender, EventArgs e)
		{
			if (Timed_Radio.Checked == true)
			{
				Timed_GroupBox.Enabled = true;
				FreeRun_Group.Enabled = false;
				Entropy_Group.Enabled = false;

				// Timed mode does not offer AVI; the format defaults to GNK, with TIFF still
				// selectable.
				FormatAVI_Radio.Enabled = false;
				FormatAVI_Radio.Checked = false;
				FormatTIFF_Radio.Enabled = true;
				FormatTIFF_Radio.Checked = false;
				GNK_radio.Checked = true;

				Trigger_Group.Enabled = false;
				Detection_Radio.Enabled = true;
				Detection_GroupBox.Enabled = false;
				Gravity_Group.Enabled = false;


				m_ResetGroupsColor();
				Timed_GroupBox.BackColor = Color.Lavender;

				FreeRun_Radio.Checked  = false;
				Timed_Radio.Checked = true;
				Trigger_Radiobutton.Checked =false;
				Detection_Radio.Checked = false;
				Gravity_Radio.Checked = false;
				Entropy_Group.Enabled = false;
				Entropy_Radio.Enabled = true;
				Entropy_Radio.Checked = false;
				Photometry_Group.Enabled = false;
				Photometry_Radio.Enabled = true;
				Photometry_Radio.Checked = false;
			}

		}

		#region Timed Inputboxes
		private void Timed_Hour_Inputbox_LostFocus(object sender, EventArgs e)
		{
			// An empty box is ignored and keeps the previous Timed_Start_Hours. Values 0 to 24 are
			// accepted, 24 included; any other value shows a message and clears the box, leaving
			// the stored hour unchanged.
			if (Timed_Hour_Inputbox.Text != "")
			{
				if (int.Parse(Timed_Hour_Inputbox.Text) < 0 || int.Parse(Timed_Hour_Inputbox.Text) > 24)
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

		private void Timed_Hour_Inputbox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if
				(
				!Regex.IsMatch(e.KeyChar.ToString(), @"\d+")
				&&
				!char.IsControl(e.KeyChar)
				)
			{
				e.Handled = true;
			}
		}


		private void Timed_Minutes_InputBox_LostFocus(object sender, EventArgs e)
		{
			if (Timed_Minutes_InputBox.Text != "")
			{
				// Accepts 0 to 59. Out-of-range values clear the box and keep the previously
				// stored minutes; the seconds box below follows the same rule.
				if (int.Parse(Timed_Minutes_InputBox.Text) < 0 || int.Parse(Timed_Minutes_InputBox.Text) > 59)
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
			if
				(
				!Regex.IsMatch(e.KeyChar.ToString(), @"\d+")
				&&
				!char.IsControl(e.KeyChar)
				)
			{
				e.Handled = true;
			}
		}


		private void timed_seconds_inputbox_LostFocus(object sender, EventArgs e)
		{
			if (timed_seconds_inputbox.Text != "")
			{
				if (int.Parse(timed_seconds_inputbox.Text) < 0 || int.Parse(timed_seconds_inputbox.Text) > 59)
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
			if
				(
				!Regex.IsMatch(e.KeyChar.ToString(), @"\d+")
				&&
				!char.IsControl(e.KeyChar)
				)
			{
				e.Handled = true;
			}
		}

		private void Timed_duration_Inputbox_LostFocus(object sender, EventArgs e)
		{
			if (Timed_duration_Inputbox.Text != "")
			{
				// Zero is rejected; any other value is in seconds and is stored as milliseconds,
				// so 90 becomes 90000.
				if (int.Parse(Timed_duration_Inputbox.Text) == 0)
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
			if
				(
				!Regex.IsMatch(e.KeyChar.ToString(), @"\d+")
				&&
				!char.IsControl(e.KeyChar)
				)
			{
				e.Handled = true;
			}
		}

		private void Timed_Pause_Inputbox_LostFocus(object sender, EventArgs e)
		{
			if (Timed_Pause_Inputbox.Text != "")
			{
				// Same rule as the duration box: 5 becomes a pause of 5000.
				if (int.Parse(Timed_Pause_Inputbox.Text) == 0)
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
			if
				(
				!Regex.IsMatch(e.KeyChar.ToString(), @"\d+")
				&&
				!char.IsControl(e.KeyChar)
				)
			{
				e.Handled = true;
			}
		}

		private void Timed_Repeat_Inputbox_LostFocus(object sender, EventArgs e)
		{
			// Any digits are accepted with no range check. An empty box keeps the previous value,
			// which Timed_Start_Button_Click then resets to 0.
			if (Timed_Repeat_Inputbox.Text != "")
			{
				Timed_Repeat = int.Parse(Timed_Repeat_Inputbox.Text);
			}

		}
		private void Timed_Repeat_Inputbox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if
				(
				!Regex.IsMatch(e.KeyChar.ToString(), @"\d+")
				&&
				!char.IsControl(e.KeyChar)
				)
			{
				e.Handled = true;
			}
		}
		#endregion

		/// <summary>
		/// Start of timed mode
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Timed_Start_Button_Click(object sender, EventArgs e)
		{
			try
			{
				GNK_InProgress = false;
				// A zero duration refuses to start, but the trace line after this block is still
				// written in that case.
				if (Timed_Duration == 0)
				{
					MessageBox.Show("Duration equal 0");
				}
				else
				{

					Timed_Stop_Button.Enabled = true;


					m_ResetTimer();

					Timed_Start_Button.Enabled = false;
					Trigger_Radiobutton.Enabled = false;
					FreeRun_Radio.Enabled = false;
					Gravity_Radio.Enabled = false;
					Entropy_Radio.Enabled = false;
					Photometry_Radio.Enabled = false;

					openSolnovoConfigurationToolStripMenuItem.Enabled = false;
					saveSolnovoConfigurationToolStripMenuItem.Enabled = false;

					SavedLostFrames = 0;
					this.LostFrames_Label.Text = "0";


					m_InitTimeDisplay();

					//If no start time was chosen, the default start time is "now"
					if (Timed_Hour_Inputbox.Text == "")
					{
						// Only the hour box is tested; when it is filled, whatever minutes and
						// seconds are already stored are used as they stand.
						Timed_Start_Hours = DateTime.Now.Hour;
						Timed_Start_Minutes = DateTime.Now.Minute;
						Timed_Start_Seconds = DateTime.Now.Second;
					}

					// Empty pause and repeat boxes reset the stored values here, because their
					// LostFocus handlers ignore empty text.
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
					NextSequenceStartTime = Timed_Hour_Inputbox.Text == "" ? 0 : long.MaxValue;

					StartTime = m_GetSysTime();
					// Counters restart for each timed session, and clearing the TIFF flag gives
					// the session a fresh directory.
					ImageSaved = 0;
					SequenceNumber = 0;
					Tiff_Directory_Exists = false;


					// The control thread is created here but started last, after the GNK or SER
					// writer and the save thread exist.
					TimedThread = new Thread(new ThreadStart(m_Timed_Control_Loop));
					TimedStatus_Label.Text = "Started";

					m_Disable_Acquisition_Controls();

					// Unlike m_InitializeGNK, this path starts the save thread without changing
					// SavingInProgress.
					if (GNK_radio.Checked == true)
					{
						GNK = new gnk();
						m_SetGNKParameters(GNK, Cameras);


						RunInProgress = true;
						ImageSaveThread = new Thread(new ThreadStart(m_SaveImageLoop));
						ImageSaveThread.Start();

					}

					// The SER output is prepared whenever SER is the selected format.
					if (SER_Radio.Checked == true)
					{
						ser = new SER();
						string PixelFormatSER = Cameras.a_CameraParameters.PixelFormat;
						if ((Camera_Supplier == "AVT") && (Cameras.a_CameraParameters.PixelFormat == "Mono16"))
						{
							// Labelled with the real AVT depth. A depth other than 12 or 14 stays Mono16.
							if (Cameras.a_CameraParameters.AVTDepth == 12)
							{
								PixelFormatSER = "Mono12";
							}
							if (Cameras.a_CameraParameters.AVTDepth == 14)
							{
								PixelFormatSER = "Mono14";
							}
						}
						ser.m_SetParameters(Cameras.a_CameraParameters.Width, Cameras.a_CameraParameters.Height, PixelFormatSER, directory);
						RunInProgress = true;
						ImageSaveThread = new Thread(new ThreadStart(m_SaveImageLoop));
						ImageSaveThread.Start();
					}

					TimedThread.Start();

				}

				if (TraceOn)
				{
					m_WriteTracefile("Timed started");
				}

			}

			catch (Exception Err)
			{
				ShowException(Err, Cameras.GetLastErrorMessage() + " Timed start");

			}



		}

		#endregion	
	}
}
