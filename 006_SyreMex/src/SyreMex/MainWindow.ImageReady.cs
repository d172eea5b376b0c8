/*
 * Handles each frame the camera reports as ready, on the UI thread. The frame is fetched and given
 * back to the camera, and timing, frame rate and bandwidth labels are refreshed. Then it runs in
 * fixed order: optional external processing, autocentering, the FireBall difference view, the
 * stacking gate, dark subtraction, the histogram and preview signals, focus, autofocus, and
 * sequence saving with the freerun stop rules. Saving threads receive frames either through the
 * Image_Ready flag plus SaveEvent or through the ImageCollection FIFO. DisplayBool is armed by a
 * timer at the start of a call and cleared at its end.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using Microsoft.VisualBasic;
using System.Resources;
using System.Collections.Concurrent;
using System.Media;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace SyreMex
{
	public partial class MainWindow:System.Windows.Forms.Form
	{
		#region Callbacks
		//get the image
		private void OnImageReadyEventCallback()            //called by multithread network callback ou wait handle thread fron camera in polling mode
		{
			// Set when the histogram is signalled for this frame; the preview signal further down
			// is skipped for that frame, so at most one of the two is raised per call.
			bool DisplayWanted = false;

			// Frames arriving after grabbing stops are ignored. On the UI thread the flag is read
			// again when the posted call runs.
			if (IsGrabActive)
			{
				// this function is executed on the GUI thread as it changes GUI fields
				if (this.InvokeRequired)
				{
					// Posts the same method to the UI thread without waiting and leaves this
					// thread at once, so the network or polling thread is never blocked by display
					// work.
					this.BeginInvoke(new Camera.ImageReadyEventHandler(OnImageReadyEventCallback));
					return;
				}
				if(TraceOn) m_WriteTracefile("OnImageReadyEventCallback entry");

				try
				{
					try
					{
						// The buffer is given back right after fetching, before any processing
						// below. If either call throws, the error is shown and the rest of the
						// method carries on with whatever the image field then holds.
						image = Cameras.GetCurrentImage();
						if(TraceOn) m_WriteTracefile("OnImageReadyEventCallback : got image on buffers - " + Cameras.BufferUsed);
						Cameras.ReleaseImage();
						if(TraceOn) m_WriteTracefile("OnImageReadyEventCallback : Image released - " + Cameras.BufferUsed);
					}
					catch (Exception ex)
					{
						ShowException(ex, "Image ready event callback  : Get current Image and release" + Cameras.GetLastErrorMessage());
					}
					if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback Cameras.GetCurrentImage() Done");
					// Opens the display gate once the tick difference since the last refresh
					// exceeds DisplayRefreshDelayInms. The gate stays open for the rest of this
					// call and is closed at the end of the method.
					if (DateTime.Now.Ticks - DisplayRefreshLastRefresh > DisplayRefreshDelayInms) // display every ~DisplayRefreshDelayInms ms
					{
						DisplayBool = true;
						DisplayRefreshLastRefresh=DateTime.Now.Ticks;
					}
					if ( (TraceOn) && (image != null))
					{
						if (image.Buffer != null) m_WriteTracefile("OnImageReadyEventCallback : Image acquired, buffer size " + image.Buffer.Length);
						if (image.Rawbuffer != null) m_WriteTracefile("OnImageReadyEventCallback : Image acquired, Rawbuffer size " + image.Rawbuffer.Length);
					}
					if ((TraceOn) && (image == null))
					{
						m_WriteTracefile("OnImageReadyEventCallback : Image acquired but image is null !!");
					}
					if (image != null)
					{
						// The image timestamp arrives as text and is parsed on every frame. T0
						// holds the previous frame's timestamp, so deltaTicks is the time between
						// frames, and the first frame after start is measured from T0's initial
						// value.
						double deltaTicks = Double.Parse(image.Ticks) - T0;
						fpssum = fpssum + deltaTicks;
						fpscount = fpscount+1;
						if (fpscount >= fpsaverage)
						{
							// The constant 10000000 is ticks per second at 100 ns per tick. For
							// example, 10 frames summing 4,000,000 ticks give an average of
							// 400,000 and 25 fps. The same average scales the bandwidth: a camera
							// value of 2,000,000 gives 2e6/4e5*1e7 = 5e7, shown as 50.
							fps = 10000000 / (fpssum / fpscount);
							Bandwidth = (Cameras.m_GetBandwidth(CameraSelectedIndex) / (fpssum / fpscount))*1e7;
							ActualFPS_Label.Text = Math.Round((fps)).ToString();
							Bandwidth_Label.Text = String.Format("{0:0}", (Bandwidth/1e6)); 
							// The sum and count restart after each report, so the labels show
							// averages over blocks of fpsaverage frames, not a running average.
							fpscount =0;
							fpssum = 0;
							Status_Parameters.Text = String.Format("{0:0.00}", (Cameras.a_CameraParameters.ExposureTimeAbs/1000d)) + "ms | Gain : " + Cameras.a_CameraParameters.Gain + " | Gamma : " + String.Format("{0:0.0}", (Cameras.a_CameraParameters.Gamma)) + " | " + Cameras.a_CameraParameters.PixelFormat + " | " + Cameras.a_CameraParameters.AOI_X + " x " + Cameras.a_CameraParameters.AOI_Y + " | Filter : " + ActiveFilterName ;
						}
						T0 = Double.Parse(image.Ticks);
						LostFrames_Label.Text = SavedLostFrames.ToString();
						if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback fps calculated = " + fps);
					}

					// ImageProcessing

					if( image != null && StreamPreviewStatus)
					{
						if( TraceOn) m_WriteTracefile("OnImageReadyEventCallback : Image acquired, number :" + image.Number);
						if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback, Image tick : " + image.Ticks + " Last image save + Lapse delay : " + (Lapse_Last_Acquisition_Time + LapseNoAcquisition * 10000));

						if(imageprocessorActive)
						{
							if(TraceOn) m_WriteTracefile("OnImageReadyEventCallback : External ImageProcessing is going to be called !");

							try
							{
								// update imageprocessor with current camera data format : must be done, fastness is in imageprocessing externally, not here
								imageprocessor.ImageFormat = Cameras.a_CameraParameters.PixelFormat;
								// Copies the frame fields into the processor's own image type.
								// After processing, only Buffer and Rawbuffer are copied back onto
								// the frame; width, height, colour and time stamps stay as
								// received.
								ImageProcessor.ImageCam tmpimage = new ImageProcessor.ImageCam(image.Width,image.Height,image.Buffer,null,image.Color,image.Rawbuffer,image.Day,image.Month,image.Year,image.Hour,image.Minute,image.Second,image.Millisecond,image.Ticks);
								imageprocessor.m_ProcessImage(ref tmpimage);
								image.Buffer = tmpimage.Buffer;
								image.Rawbuffer = tmpimage.Rawbuffer;
								if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : External ImageProcessing has been called !");
							}
							catch (Exception ex)
							{
								ShowException(ex, "Image ready event callback  : Calling external image processor" + Cameras.GetLastErrorMessage());
							}
						}

						// autocenter part
						//si auto : calcul gravite et demande translation convenable

						if( AutocenterInProgress && !image.HasBeenStabilized )
						{
							if(TraceOn) m_WriteTracefile("OnImageReadyEventCallback : Autocenter");
							// The barycentre threshold is the histogram minimum plus the
							// stabilization margin.
							GravitySeuil = MinHisto + StabilizationThreshold;
							GravityReferenceAcquired = true;
							if( DisplayBool)
							{
								// The barycentre is recomputed only on frames where the display
								// gate is open. Frames in between shift by the last
								// GravityX/GravityY.
								Calculations.m_GetBarycentre(TAOIData, image,  GravityInvert, GravitySeuil, (int)Cameras.a_CameraParameters.Width, ref GravityReferenceAcquired,ref  GravityNewImage, ref GravityX,ref  GravityY ,ref GravityReferenceX,ref GravityReferenceY);
								AutoCenterCount=0;
							}
							//always update to follow moving source
							if(image.Color)
							{
								// Adding the remainder makes each coordinate even (301 becomes
								// 302, -3 becomes -4). Colour raw data is therefore shifted by an
								// even number of pixels.
								GravityX = GravityX + (GravityX % 2);
								GravityY = GravityY + (GravityY % 2);
								// The shift moves the barycentre to the AOI centre. For example,
								// AOI_X 640 and GravityX 300 give a horizontal shift of 320 - 300
								// = 20. Colour frames shift the raw buffer, read from a deep clone
								// of the image; mono frames shift the 8-bit buffer.
								Calculations.m_ShiftBuffer(ReflectionCloner.DeepFieldClone(image).Rawbuffer,ref AutocenterBuf ,(int)(Cameras.a_CameraParameters.AOI_X / 2)-GravityX,(int)Cameras.a_CameraParameters.AOI_Y / 2-GravityY,(int)Cameras.a_CameraParameters.AOI_X,(int)Cameras.a_CameraParameters.AOI_Y);
								image.Rawbuffer = AutocenterBuf;
							}
							else
							{
								Calculations.m_ShiftBuffer(image.Buffer,ref AutocenterBuf ,(int)(Cameras.a_CameraParameters.AOI_X / 2)-GravityX,(int)Cameras.a_CameraParameters.AOI_Y / 2-GravityY,(int)Cameras.a_CameraParameters.AOI_X,(int)Cameras.a_CameraParameters.AOI_Y);
								image.Buffer = AutocenterBuf;
							}
							AutoCenterCount = AutoCenterCount + 1;

							// Marks the frame so the autocenter step is not applied to it a second
							// time.
							image.HasBeenStabilized = true;
						}
						if(SpecialFunction1 =="FireBall")
						{
							// In full-AOI FireBall mode, the external trigger output is switched
							// off at the start of each frame. It is switched back on below only
							// when a star is detected in full-screen display.
							if(!TAOIData.TAOI)//FireBall full screen
							{
								if (FireBallTriggerOutActive == true )
								{
									Cameras.m_SetExternalTriggerOff();
									FireBallTriggerOutActive = false;
								}
								if(Cameras.a_CameraParameters.PixelFormat=="Mono12")
								{
									// Mono12 frames are only converted to 8 bits here and do not
									// update the previous-frame buffer. Mono16 and Mono8 frames
									// are differenced against the previous frame, using StdDev
									// plus the stabilization margin as threshold. The result goes
									// into FireBallMap, and the current frame then becomes the
									// previous one.
									SyreMex.BitmapFactory.m_Convert12bitsTo8bits(image.Rawbuffer,ref FireBallImage);
								}
								if(Cameras.a_CameraParameters.PixelFormat=="Mono16")
								{
									FireBallImage = ReflectionCloner.DeepFieldClone(image).Rawbuffer;
									if(FireBallToggleToRealImage == false)
									{
										// New 11.0 faster internal function which does diff then divide by 2 and subsample only
										SyreMex.BitmapFactory.m_SubstractandSubsample16(ref FireBallMap,FireBallImage ,FireBallPreviousImage,Cameras.a_CameraParameters.AOI_X,Cameras.a_CameraParameters.AOI_Y, (int)(StdDev + StabilizationThreshold));
									}
									else
									{
										SyreMex.BitmapFactory.m_SubstractandSubsample16Control(ref FireBallMap, FireBallImage, FireBallPreviousImage, Cameras.a_CameraParameters.AOI_X, Cameras.a_CameraParameters.AOI_Y, (int)(StdDev + StabilizationThreshold));
									}
									FireBallPreviousImage = FireBallImage;
								}
								if(Cameras.a_CameraParameters.PixelFormat=="Mono8")
								{
									FireBallImage = ReflectionCloner.DeepFieldClone(image).Buffer;
									if(FireBallToggleToRealImage == false)
									{
										// New 11.0 faster internal function which does diff then divide by 2 and subsample only
										SyreMex.BitmapFactory.m_SubstractandSubsample8(ref FireBallMap,FireBallImage ,FireBallPreviousImage,Cameras.a_CameraParameters.AOI_X,Cameras.a_CameraParameters.AOI_Y, (int)(StdDev + StabilizationThreshold));
									}
									else
									{
										SyreMex.BitmapFactory.m_SubstractandSubsample8Control(ref FireBallMap,FireBallImage ,FireBallPreviousImage,Cameras.a_CameraParameters.AOI_X,Cameras.a_CameraParameters.AOI_Y, (int)(StdDev + StabilizationThreshold));
									}
									FireBallPreviousImage = FireBallImage;
								}
								// If there is no previous frame yet, this frame only seeds it and
								// nothing is drawn or detected. Otherwise the map is turned into
								// the FireBall bitmap and analysed.
								if (FireBallPreviousImage == null)
								{
									FireBallPreviousImage = ReflectionCloner.DeepFieldClone(FireBallImage);
								}
								else
								{
									SyreMex.BitmapFactory.UpdateBitmapFB(FireballBMP,FireballBMPFS,FireBallMap, FireballBMP.Width,FireballBMP.Height,false);
									if (FireballWindow.pictureBox.IsDisposed==false)
									{
										// A new Graphics is taken from the picture box on every
										// frame, and the old one is disposed first so handles do
										// not pile up.
										if (EvenGraphic != null) EvenGraphic.Dispose();
										EvenGraphic = FireballWindow.pictureBox.CreateGraphics();
									}

									double xratio = 1.0f;
									double yratio = 1.0f;
									if (FullScreenInProgress)
									{
										if (EvenGraphicFS != null) EvenGraphicFS.Dispose();
										EvenGraphicFS = FS.FullScreen_PictureBox.CreateGraphics();
										// These ratios map window coordinates onto the full-screen
										// box. For example, a 640-pixel-wide window and a
										// 1920-pixel full-screen box give xratio 3.0.
										xratio = (FS.FullScreen_PictureBox.Width / (double)FireballWindow.pictureBox.Width);
										yratio = (FS.FullScreen_PictureBox.Height / (double)FireballWindow.pictureBox.Height);
									}
									// A diameter above zero counts as a detection. It drives the
									// trigger output and, when FireBall saving is on, the save of
									// the difference map.
									int D = EventAnalysis.m_StarDetectionInBuffer(FireBallMap, ref EvenGraphic,ref EvenGraphicFS,xratio,yratio);  // Star detection algorithm with AForge, returns star diameter

									EvenGraphic.DrawImage(FireballBMP, 0, 0, FireballBMP.Width, FireballBMP.Height);
									if (FullScreenInProgress)
									{
										FS.FullScreen_PictureBox.Image = FireballBMP;
										if ((D > 0) && (FireBallTriggerOutActive == false))
										{
											Cameras.m_SetExternalTriggerOn();
											FireBallTriggerOutActive = true;
										}
										if ((D > 0) && (FireBallSaveInProgress == true))
										{
											// The saved frame carries the difference map in place
											// of the camera buffer.
											image.Buffer = FireBallMap;
											if (UseOutputFIFO == false)
											{
												// Image_Ready is a one-slot handoff to the saving
												// thread. If it is still set, the previous frame has
												// not been taken, so this frame is counted as lost
												// instead of overwriting it.
												if (Image_Ready)
												{
													SavedLostFrames = SavedLostFrames + 1;
													if ((FreerunInProgress == true ) && ((FreeRun_ElapsedTime < 10000000)))
													{
														// Loss histogram indexed by elapsed seconds,
														// rounded. For example, 2,600 ms elapsed adds one to
														// slot 3. The test against 10,000,000 ms limits the
														// index to 10,000.
														SERPacketLostRepartition[(int)Math.Round((double)(FreeRun_ElapsedTime / 1000d))] += 1;
													}
												}
												else
												{
													Image_Ready = true;
													SaveEvent.Set();                                           // Signal for image saving asynchronously, so that display is not interrupted
												}
												if(TraceOn) m_WriteTracefile("OnImageReadyEventCallback : Asynchronous save flag set, no FIFO output");
											}
											else
											{
												// The FIFO is bounded by MaxOutputFIFO; when full,
												// the frame is counted as lost rather than queued.
												if (ImageCollection.Count< MaxOutputFIFO)
												{
													if (TraceOn)
													{
														m_WriteTracefile("OnImageReadyEventCallback : FIFO mode save, readu to enqueue image");
														if (image == null)
														{
															m_WriteTracefile("OnImageReadyEventCallback : FIFO mode save, image is null !!");
														}
													}

													// A deep clone is queued so later changes to the
													// shared image field do not reach the queued frame.
													// The purge counter and the one-slot flag are reset
													// after a successful enqueue.
													ImageCollection.Enqueue(ReflectionCloner.DeepFieldClone(image));
													Cameras.BufferPurgeCounter = 0;
													Image_Ready = false;

													if (TraceOn)
													{
														m_WriteTracefile("OnImageReadyEventCallback : Enqueuing new image for FireBall, count is : " + ImageCollection.Count + " Image first bytes : ");
														// Reading indices 0 to 10 needs a buffer of at least
														// 11 bytes, and this line runs only while tracing is
														// on.
														m_WriteTracefile(image.Buffer[0] + " " + image.Buffer[1] + " " + image.Buffer[2] + " " + image.Buffer[3] + " " + image.Buffer[4] + " " + image.Buffer[5] + " " + image.Buffer[6] + " " + image.Buffer[7] + " " + image.Buffer[8] + " " + image.Buffer[9] + " " + image.Buffer[10]);
													}
												}
												else
												{
													SavedLostFrames = SavedLostFrames + 1;
													if ((FreerunInProgress == true) && ((FreeRun_ElapsedTime < 10000000)))
													{
														SERPacketLostRepartition[(int)Math.Round((double)(FreeRun_ElapsedTime / 1000d))] += 1;
													}
												}
											}
										}
									}
								}
							}
							else   //fireball AOI
							{
								//si TAOI has been redefined, we need to refresh the display completely, then it will refresh partially
								if (TAOIData.TAOIHasBeenRedefined)
								{
									// The flag is cleared first so the full redraw happens once
									// per redefinition.
									TAOIData.TAOIHasBeenRedefined = false;
									// The redraw is a half-size bitmap cleared to black, with the
									// TAOI rectangle filled using Brush3 at half coordinates. For
									// example, a TAOI at 100,60 of 200x100 becomes a rectangle at
									// 50,30 of 100x50.
									Bitmap bmp = new Bitmap((int)Cameras.a_CameraParameters.AOI_X / 2, (int)Cameras.a_CameraParameters.AOI_Y / 2);
									Graphics FRefreshFB = Graphics.FromImage(bmp);
									FRefreshFB.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

									FRefreshFB.Clear(Color.Black);
									Rectangle sidewhite = new Rectangle((TAOIData.TAIOX) / 2, (TAOIData.TAOIY) / 2, (int)(TAOIData.TAOIWidth / 2), (int)(TAOIData.TAOIHeight / 2));
									FRefreshFB.FillRectangle(Brush3, sidewhite);
									FRefreshFB.DrawImage(bmp, 0, 0, (int)Cameras.a_CameraParameters.AOI_X / 2, (int)Cameras.a_CameraParameters.AOI_Y / 2);
									FRefreshFB.Dispose();
									if (!FullScreenInProgress)
									{
										// The bitmap goes to whichever surface is in use: the
										// FireBall window or the full-screen box.
										FireballWindow.pictureBox.Image = bmp;
									}
									else
									{
										FS.FullScreen_PictureBox.Image = bmp;
									}
								}
							}
						}
					 
						if(CalculateFLInProgress)
						{
							if( TraceOn) m_WriteTracefile("OnImageReadyEventCallback : FL calculation");
							m_CalculateFL();
						} 
 
						if( HotPixelMapInProgress)
						{
							m_BuildHotPixelCorrectionMap();
						}

						// The flag defaults to true so unstacked frames run the rest of the
						// pipeline. Storing a frame in a stack that is not full clears it, and
						// that frame then skips dark subtraction, display, focus and saving.
						ImageStackingProcessWithImageReady = true;
						if (ImageStackingEnabled && ImageStacking.StackFull == false)
						{
							ImageStacking.m_StackingStoreImage(image);
							ImageStackingProcessWithImageReady = false;

							if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : Enqueuing image stacking : " + ImageStacking.IndexPosition + " " + image.Buffer[0]);
						}
						if (ImageStackingEnabled && ImageStacking.StackFull == true )
						{
							// When the stack is full, the combined result replaces the current
							// frame and continues through the pipeline. The stack is then flushed
							// so the next stack starts empty.
							image = ImageStacking.m_StackingStackImages();
							ImageStackingProcessWithImageReady = true;
							if (TraceOn)
							{
								m_WriteTracefile("OnImageReadyEventCallback : Stack full, processing as usual. ");
								m_WriteTracefile("OnImageReadyEventCallback : Stack full, first pixel value : " + image.Buffer[0]);
							}
							ImageStacking.m_StackingFlushArray();  // New 8.0.3 otherwise stacking array can only be emptied by a disable/enable process
							ImageStacking.ImageIsStacked = false;
						}

						if (ImageStackingProcessWithImageReady)
						{
							if (Darkexists)
							{
								if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : dark exists");
								if (Cameras.a_CameraParameters.PixelFormat == "Mono8")
								{
									for (int i = 0; i < image.Buffer.Length; i++)
									{
										// Mono8 dark subtraction is per byte and clamped at zero.
										// For example, 40 - 55 gives 0.
										image.Buffer[i] = (Byte)Math.Max(image.Buffer[i] - darkframe[i], 0);
									}
								}
								else
								{
									//Rawbuffer
									byte temp1;
									byte temp2;
									byte temp3;
									byte temp4;
									int temp5;
									// Raw data is read as little-endian 16-bit pixels: low byte at
									// i, high byte at i+1, with darkframe[i/2] holding the
									// matching dark value. For example, raw 3000 minus dark 200
									// leaves 2800, stored back as high byte 10 and low byte 240.
									// Results at or below zero become 0.
									for (int i = 0; i < image.Rawbuffer.Length; i = i + 2)
									{
										temp1 = (Byte)(darkframe[i / 2] % 256);
										temp2 = (Byte)(darkframe[i / 2] / 256);
										temp3 = image.Rawbuffer[i + 1];
										temp4 = image.Rawbuffer[i];
										if (temp3 * 256 + temp4 - (temp2 * 256 + temp1) > 0)
										{
											temp5 = (temp4 + temp3 * 256) - (temp1 + temp2 * 256);
											image.Rawbuffer[i + 1] = (Byte)(temp5 / 256);
											image.Rawbuffer[i] = (Byte)(temp5 % 256);
										}
										else
										{
											image.Rawbuffer[i] = 0;
											image.Rawbuffer[i + 1] = 0;
										}
										//display buffer (8 bits)
										if (Cameras.a_CameraParameters.PixelFormat == "Mono12")
										{
											// Mono12 is brought to 8 bits by dividing by 16, so
											// 4095 maps to 255 and 2800 to 175. Mono16 keeps only
											// the high byte.
											image.Buffer[i/2]=(byte)((image.Rawbuffer[i+1] * 256 + image.Rawbuffer[i])/16);
										}
										if (Cameras.a_CameraParameters.PixelFormat == "Mono16")
										{
											image.Buffer[i / 2] = image.Rawbuffer[i + 1] ;
										}

									}
								}
							}

							// The histogram is signalled at most once per HistoRefreshDelayInms
							// tick interval. An 8-bit buffer is built first when the frame has
							// none.
							if ((DateTime.Now.Ticks - HistoRefreshLastRefresh > HistoRefreshDelayInms) && (IsGrabActive == true))
							{
								try
								{
									if(TraceOn) m_WriteTracefile("OnImageReadyEventCallback : display histogram");
									DisplayWanted = true;
									if (image.Buffer == null) m_Create8BitBufferForHistogram(ref image);
									// The histogram event may be null if its tab was closed, so it
									// is only set when present.
									if (HistogramEvent != null) // Main Window may be displayed but histogram tab may be closed in the meanwhile
									{
										HistogramEvent.Set();
									}


									HistoRefreshLastRefresh=DateTime.Now.Ticks;
								}
								catch (Exception ex)
								{
									ShowException(ex, "Histogram on image callback " + Cameras.GetLastErrorMessage());
								}
							}

							//display preview     

							if(DisplayWanted == false)
							{
								if(TraceOn) m_WriteTracefile("OnImageReadyEventCallback : preview");
								try
								{
									// The preview is signalled only when the checkbox is on and
									// the display gate opened this call, which limits preview
									// updates to the display timer rate.
									if(( Stream_Preview_Checkbox.Checked == true) && (DisplayBool == true))
									{
										if (DisplayEvent != null)
										{
											DisplayEvent.Set();
										}
									}
								}
								catch (Exception ex)
								{
									ShowException(ex, "Display on image callback" + Cameras.GetLastErrorMessage());
								}
							}
							//dark acquisition
							if(Darkinprogress)
							{
								if(TraceOn) m_WriteTracefile("OnImageReadyEventCallback : dark in progress");
								// The dark frame is accumulated from the 8-bit buffer for Mono8
								// and from the raw buffer for other formats, matching the
								// subtraction above.
								if (Cameras.a_CameraParameters.PixelFormat == "Mono8")
								{
									m_Darkframe(image.Buffer);
								}
								else
								{
									m_Darkframe(image.Rawbuffer);
								}
							}
							//focus
							if(FocusInProgress)
							{
								// Focus display is paused while saving or gravity processing is
								// running.
								if ((!SavingInProgress) && (!GravityInProgress))
								{
									if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : Focus mode");


									// When FlagNextImageReady is set, the prepared focus bitmap is
									// shown and the flag is cleared. When it is not set, AutoEvent
									// is signalled instead.
									if (FlagNextImageReady == true)
									{
										try
										{
											if (DirectX == false)
											{
												if (Zoom == 1.0f)
												{
													// The prepared bitmap is cloned under its lock so
													// the displayed copy is separate from the one being
													// rebuilt. The zoomed source is used whenever Zoom
													// is not 1.
													lock (FocusBMP1)
													{
														FocusBMP = (Bitmap)FocusBMP1.Clone();        //no zoom, no treatment
														GC.Collect();
													}
												}
												else
												{
													lock (FocusBMPZoom1)
													{
														FocusBMP = (Bitmap)FocusBMPZoom1.Clone();       //zoom 1 with mono12, mono16 or color
														GC.Collect();
													}
												}

												PictureBox1.Image = FocusBMP;
											}
											else
											{
												// On the DirectX path the bitmap is passed directly
												// as an overlay, and setting DisplayOverlay shows
												// it.
												PictureBoxDx.ImageOverlay = FocusBMP1;     // No need to Clone since it is WICBitmap imageoverlay signal is send when DisplayOverlay is true
												PictureBoxDx.DisplayOverlay = true;
											}
											if (TraceOn)
											{
												m_WriteTracefile("OnImageReadyEventCallback : focusing event set");
											}

											FlagNextImageReady = false;
										}
										catch (Exception ex)
										{
											ShowException(ex, "Focusing image callback " + Cameras.GetLastErrorMessage());
										}
									}
									else
									{
										AutoEvent.Set();
									}
								}

							}//end if focusfinprogress
							//Autofocus

							if (Autofocus_InProgress)
							{
								if ((!SavingInProgress) && (!GravityInProgress))
								{
									if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : autoFocus mode");

									//advance image to autofocus event calculator
									if (FlagNextImageReady == true)
									{
										// Autofocus gets its own deep copy of the frame before its
										// event is signalled, so later changes to the shared image
										// field do not reach it.
										AutofocusCurrentImage = ReflectionCloner.DeepFieldClone(image);

										AutofocusEvent.Set();

									}
								}
							}//end If autofocus
							//save sequence
							if (SavingInProgress && (SpecialFunction1 != "FireBall")) //if fireball special is checked, no streaming preview from camera buffer is done
							{
								if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : saving in progress");

								// The elapsed time is in milliseconds and is shown in seconds on
								// the label.
								FreeRun_ElapsedTime = m_GetSysTime() - StartTime;
								FreeRunElapsedTime_Label.Text = (FreeRun_ElapsedTime / 1000d).ToString();
								// Images per second from the elapsed milliseconds; the float
								// division keeps a first frame at 0 ms from throwing (and losing
								// that frame's save).
								SaveFPS_Label.Text = String.Format("{0:0}", ImageSaved / (float)FreeRun_ElapsedTime * 1000);
								//Asynchronous image saving (see CameraBufferPurger function if using GNK / SER / TIFF / AVI Format)

								if ((GNK_radio.Checked) || (SER_Radio.Checked) || (FormatTIFF_Radio.Checked) || (FormatAVI_Radio.Checked) || (FormatADV_radio.Checked))
								{
									// These formats save asynchronously. Without the FIFO, they
									// use the same one-slot Image_Ready handoff as FireBall; with
									// the FIFO, frames are queued up to MaxOutputFIFO.
									if (SequenceInProgress || (UseOutputFIFO == false)) // SequenceInProgress is Legacy, was used for using FIFO in freerun mode (SequenceInProgress==false), keep for futur use
									{
										if (Image_Ready)  //if there is already an image to process, hence we are not fast enough for saving operation (BOTTLENECK!), but other thread will save this (number of images is controlled)
										{
											// Not the case here of camera circulative buffer, we use another internal circulative variable
											SavedLostFrames = SavedLostFrames + 1;
											if ((FreerunInProgress == true ) && ((FreeRun_ElapsedTime < 10000000)))
											{
												SERPacketLostRepartition[(int)Math.Round((double)(FreeRun_ElapsedTime / 1000d))] += 1;
												 
											}
										}
										else
										{
											Image_Ready = true;    //on recopie l'image (1-2 ms)
											SaveEvent.Set();       // Signal for image saving asynchronously, so that display is not interrupted
										}
										if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : Asynchronous save flag set, no FIFO output");
									}
									else
									{
										if (ImageCollection.Count < MaxOutputFIFO)
										{
											if (TraceOn)
											{
												m_WriteTracefile("OnImageReadyEventCallback : FIFO mode save, ready to enqueue image");
												if (image == null)
												{
													m_WriteTracefile("OnImageReadyEventCallback : FIFO mode save, image is null !!");
												}
											}

											ImageCollection.Enqueue(ReflectionCloner.DeepFieldClone(image));
											Cameras.BufferPurgeCounter = 0;
											Image_Ready = false;

											if (TraceOn)
											{
												m_WriteTracefile("OnImageReadyEventCallback : Enqueuing new image, count is : " + ImageCollection.Count + " Image first bytes : ");
												m_WriteTracefile(image.Buffer[0] + " " + image.Buffer[1] + " " + image.Buffer[2] + " " + image.Buffer[3] + " " + image.Buffer[4] + " " + image.Buffer[5] + " " + image.Buffer[6] + " " + image.Buffer[7] + " " + image.Buffer[8] + " " + image.Buffer[9] + " " + image.Buffer[10]);
											}
										}
										else // if buffer is full we drop to avoid memory saturation, reset to 0 memory of image full flag
										{
											SavedLostFrames = SavedLostFrames + 1;
											if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : FIFO is full, dropping");
											if ((FreerunInProgress == true) && ((FreeRun_ElapsedTime < 10000000)))
											{
												SERPacketLostRepartition[(int)Math.Round((double)(FreeRun_ElapsedTime / 1000d))] += 1;
											}
										}
									}
								}
								else
								{
									// Other formats are saved synchronously on the UI thread from
									// the raw buffer, which holds up this callback until the write
									// returns.
									m_SaveImage(image.Rawbuffer, image.Width, image.Height, image.Day, image.Month, image.Year, image.Hour, image.Minute, image.Second, image.Millisecond, image.Ticks);
									Cameras.BufferPurgeCounter = 0;
									if (TraceOn)
									{
										m_WriteTracefile("OnImageReadyEventCallback : Synchronous image save method, image saved count : " + ImageSaved);
									}
								}
								// FrameCount counts down to zero and does not go below it.
								if (FrameCount > 0) FrameCount--;
									// Limits apply only during freerun, when the limit box is
									// checked and LimitNumber is positive. Mode 0 compares
									// LimitNumber with elapsed seconds; mode 1 compares it with
									// saved plus queued images.
									if (FreerunInProgress && FreerunLimit_Checkbox.Checked && LimitNumber > 0)                     //if freerun option to stop free run, either by time either by number of images
									{
										int FIFOInBuffer=0;
										if (TraceOn)
										{
											if (ImageCollection != null) FIFOInBuffer = ImageCollection.Count;
											m_WriteTracefile("OnImageReadyEventCallback : Freerun limit specified / Time / Count : " + LimitNumber + "/" + (FreeRun_ElapsedTime / 1000d) + "/" + (ImageSaved+FIFOInBuffer));
										}
										//fin par temps
										if ( (FreeRunLimiterMode_Listbox.SelectedIndex == 0)  && (LimitNumber < FreeRun_ElapsedTime / 1000d))
										{
											if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : end of time limit");
											// Status messages are in French when the UI culture's
											// three-letter language is fra, otherwise in English.
											// With the FIFO in use, counts and rates include the
											// frames still queued.
											if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
											{
												Sequence_Status_UpdateMessage = "Fin de la limite de temps";
												UpdateStatusEvent();
												if (UseOutputFIFO == false)
												{
													Sequence_Status_UpdateMessage = "Images acquises : " + ImageSaved;
												}
												else
												{
													Sequence_Status_UpdateMessage = "Images acquises (buffer inclus) : " + (ImageSaved + ImageCollection.Count);
												}
												UpdateStatusEvent();
												Sequence_Status_UpdateMessage = "Images perdues : " + SavedLostFrames;
												UpdateStatusEvent();
												Sequence_Status_UpdateMessage = "Durée : " + FreeRun_ElapsedTime + "ms";
												UpdateStatusEvent();
												if (UseOutputFIFO == false)
												{
													Sequence_Status_UpdateMessage = "Débit : " + String.Format("{0:0}", (ImageSaved / ((float)FreeRun_ElapsedTime) * 1000));
												}
												else
												{
													Sequence_Status_UpdateMessage = "Débit : " + String.Format("{0:0}", ((ImageSaved + ImageCollection.Count) / ((float)FreeRun_ElapsedTime) * 1000));

												}
												UpdateStatusEvent();
											}
											else
											{
												Sequence_Status_UpdateMessage = "End of freerun by time";
												UpdateStatusEvent();
												if (UseOutputFIFO == false)
												{
													Sequence_Status_UpdateMessage = "Images acquired : " + ImageSaved;
												}
												else
												{
													Sequence_Status_UpdateMessage = "Images acquired (buffer included) : " + (ImageSaved + ImageCollection.Count);
												}
												UpdateStatusEvent();
												Sequence_Status_UpdateMessage = "Lost frames : " + SavedLostFrames;
												UpdateStatusEvent();
												Sequence_Status_UpdateMessage = "Duration : " + FreeRun_ElapsedTime + "ms";
												UpdateStatusEvent();
												if (UseOutputFIFO == false)
												{
													Sequence_Status_UpdateMessage = "FPS : " + String.Format("{0:0}", (ImageSaved / ((float)FreeRun_ElapsedTime) * 1000));
												}
												else
												{
													Sequence_Status_UpdateMessage = "FPS : " + String.Format("{0:0}", ((ImageSaved + ImageCollection.Count) / ((float)FreeRun_ElapsedTime) * 1000));
												}
												UpdateStatusEvent();
											}

											try
											{
												// FreerunEndedAuto is set before the stop handler is
												// called. ImageSaved is zeroed afterwards, so the
												// summary above shows the final count.
												FreerunEndedAuto = true;
												FreerunStop_Button_Click(null, null);
												SystemSounds.Beep.Play();
												ImageSaved = 0;

											}
											catch (Exception ex)
											{
												ShowException(ex, "Image ready event callback, end of freerun by time " + Cameras.GetLastErrorMessage());
											}

										}
										FIFOInBuffer = 0;
										if (ImageCollection != null) FIFOInBuffer = ImageCollection.Count;
										// For example, with LimitNumber 100, the run stops once
										// saved plus queued images reach 99.
										if ((FreeRunLimiterMode_Listbox.SelectedIndex == 1 ) && (LimitNumber-2 < ImageSaved+FIFOInBuffer))
										{
											//2019 / 02 We stop earlier if input is more than 2 images than the limit

											if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
											{
												Sequence_Status_UpdateMessage = "Nombre d'images atteint";
												UpdateStatusEvent();
												if (UseOutputFIFO == false)
												{
													Sequence_Status_UpdateMessage = "Images acquises : " + ImageSaved;
												}
												else
												{
													Sequence_Status_UpdateMessage = "Images acquises (buffer inclus) : " + (ImageSaved + ImageCollection.Count);
												}
												UpdateStatusEvent();
												Sequence_Status_UpdateMessage = "Images perdues : " + SavedLostFrames;
												UpdateStatusEvent();
												Sequence_Status_UpdateMessage = "Durée : " + FreeRun_ElapsedTime + "ms";
												UpdateStatusEvent();
												if (UseOutputFIFO == false)
												{
													Sequence_Status_UpdateMessage = "Débit : " + String.Format("{0:0}", (ImageSaved / ((float)FreeRun_ElapsedTime) * 1000));
												}
												else
												{
													Sequence_Status_UpdateMessage = "Débit : " + String.Format("{0:0}", ((ImageSaved + ImageCollection.Count) / ((float)FreeRun_ElapsedTime) * 1000));
												}
												UpdateStatusEvent();
											}
											else
											{
												Sequence_Status_UpdateMessage = "End of freerun by number of images";
												UpdateStatusEvent();
												if (UseOutputFIFO == false)
												{
													Sequence_Status_UpdateMessage = "Images acquired : " + ImageSaved;
												}
												else
												{
													Sequence_Status_UpdateMessage = "Images acquired (buffer included) : " + (ImageSaved + ImageCollection.Count);
												}
												UpdateStatusEvent();
												Sequence_Status_UpdateMessage = "Lost frames : " + SavedLostFrames;
												UpdateStatusEvent();
												Sequence_Status_UpdateMessage = "Duration : " + FreeRun_ElapsedTime + "ms";
												UpdateStatusEvent();
												if (UseOutputFIFO == false)
												{
													Sequence_Status_UpdateMessage = "FPS : " + String.Format("{0:0}", (ImageSaved / ((float)FreeRun_ElapsedTime) * 1000));
												}
												else
												{
													Sequence_Status_UpdateMessage = "FPS : " + String.Format("{0:0}", ((ImageSaved + ImageCollection.Count) / ((float)FreeRun_ElapsedTime) * 1000));
												}
												UpdateStatusEvent();
											}
											FreerunEndedAuto = true;
											if (TraceOn) m_WriteTracefile("OnImageReadyEventCallback : End of frame limit (limit/image saved) : " + LimitNumber + " / " + ImageSaved);
											try
											{
												FreerunStop_Button_Click(null, null);
												SystemSounds.Beep.Play();
												ImageSaved = 0;
											}
											catch (Exception ex)
											{
												ShowException(ex, "Image ready event callback, end of freerun by number limit " + Cameras.GetLastErrorMessage());
											}
										}
									}//end if freerun 
							}//end if saving in progress and not fireball

							// The saved-image label is refreshed on every frame that passes the
							// stacking gate, even when not saving.
							FreerunImagesSaved_Label.Text = ImageSaved.ToString();
							if( TraceOn) m_WriteTracefile("OnImageReadyEventCallback : image saved count " + ImageSaved);
						}

						if( TraceOn) m_WriteTracefile("OnImageReadyEventCallback : Image released" );

					}  // end if stream preview 

					// Closing the display gate here means only the timer check at the top of the
					// next call can reopen it.
					DisplayBool = false;
				}
				catch (Exception ex)
				{
					ShowException(ex, "Main image call back " + Cameras.GetLastErrorMessage());
				}
			}
		}
		#endregion
	}
}
