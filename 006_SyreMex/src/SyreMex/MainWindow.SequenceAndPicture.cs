/*
 * Handles the sequencer buttons and the mouse work on the live image. The Load and Save buttons
 * move the four sequence lines and three global timing values to and from a binary .seq file. The
 * Copy button puts the camera's current settings into one sequencer line. On the picture boxes, a
 * left-button drag draws a rubber-band rectangle that becomes an AOI or TAOI through AoI_Window,
 * and other buttons place or clear a reticle mark. MouseDown, MouseMove and MouseUp share
 * bHaveMouse, ptOriginal and ptLast, and a value of -1 in those points means no rectangle has been
 * drawn yet.
 */
namespace SyreMex
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Threading;

	public partial class MainWindow : System.Windows.Forms.Form
	{
		#region Sequencer

		//****Sequence management

		private void SequenceStop_Button_Click(System.Object sender, System.EventArgs e)
		{
			// Acquisition is stopped first. SequenceInProgress is then cleared before the Join, so
			// the wait starts only after the stop signal has been set.
			this.Stop();
			this.SequenceInProgress = false;
			// The Join runs only when the state is exactly Running. A thread that is sleeping or
			// blocked reports WaitSleepJoin and is not waited for.
			if (this.SequenceThread.ThreadState == ThreadState.Running)
			{
				this.SequenceThread.Join();
			}

			this.m_InitAcquisitionControls();
			this.m_enable_Acquisition_Controls();

			// Puts the UI back in manual mode. Each sequencer line panel is enabled again only if
			// its Activate checkbox is ticked.
			this.FreeRun_Group.Enabled = true;
			this.Sequence_Start_Button.Enabled = true;
			this.SequenceStop_Button.Enabled = false;
			Line_panel1.Enabled = this.Activate_checkBox1.Checked;
			Line_panel2.Enabled = this.Activate_checkBox2.Checked;
			Line_panel3.Enabled = this.Activate_checkBox3.Checked;
			Line_panel4.Enabled = this.Activate_checkBox4.Checked;
			RunInProgress = false;
			if (TraceOn)
			{
				this.m_WriteTracefile("Sequence stopped by user");
			}
			// After a short pause, ContinuousShot restarts the live preview.
			Thread.Sleep(500);
			this.ContinuousShot();
		}



		private void SequenceLoad_Button_Click(System.Object sender, System.EventArgs e)
		{
			// The file dialog runs on its own thread, and that thread is set to STA before Start
			// because WinForms file dialogs need a single-threaded apartment. The file is then
			// read inside the delegate passed to UIThread.
			Thread SequenceLoadThread = new Thread(() =>
			{
				OpenFileDialog Open_Seq_Dialog = new OpenFileDialog();
				Open_Seq_Dialog.Filter = "Sequence files (*.seq)|*.seq";
				Open_Seq_Dialog.ShowDialog();
				this.UIThread(() =>
				{
					string Filename;
					Filename = Open_Seq_Dialog.FileName;
					// An empty FileName means the dialog was cancelled, so nothing is loaded.
					if (Filename != "")
					{
						if (File.Exists(Filename))
						{
							BinaryReader reader = new BinaryReader(new FileStream(Filename, FileMode.Open));
							// The record layout must match SequenceSave_Button_Click field for
							// field. Each of the four lines holds a bool, six Int32 values and a
							// double gamma, and the file ends with two Int64 values and one Int32.
							// A different order or type would shift every later field.
							for (int i = 0; i <= 3; i++)
							{
								Sequence[i].Activated = reader.ReadBoolean();
								Sequence[i].Binning = reader.ReadInt32();
								Sequence[i].Black = reader.ReadInt32();
								Sequence[i].Clock = reader.ReadInt32();
								Sequence[i].Exp = reader.ReadInt32();
								Sequence[i].Filter_Number = reader.ReadInt32();
								Sequence[i].Gain = reader.ReadInt32();
								Sequence[i].Gamma = (float)reader.ReadDouble();
							}
							Sequence_DelayBetweenSequence = reader.ReadInt64();
							Sequence_Pause_between_Filters = reader.ReadInt64();
							Sequence_Repetition = reader.ReadInt32();
							reader.Close();
							// m_CheckAndDisplaySequence runs after all fields are loaded, so the
							// controls show the complete sequence.
							this.m_CheckAndDisplaySequence();
							if (TraceOn)
							{
								this.m_WriteTracefile("Sequence Loaded");
							}
						}
						else
						{
							MessageBox.Show("No such file");
						}
					}
				});
			});
			SequenceLoadThread.SetApartmentState(ApartmentState.STA);
			SequenceLoadThread.Start();
		}


		private void SequenceSave_Button_Click(System.Object sender, System.EventArgs e)
		{
			// The file is written only when m_CheckAndStoreSequence returns false, which the else
			// branch treats as no error. When it returns true, errormsg is shown instead.
			if (this.m_CheckAndStoreSequence() == false)
			{
				// Uses the same STA dialog thread pattern as loading. DefaultExt "seq" adds the
				// extension when the user types a bare name.
				Thread Sequencesave_UIThread = new Thread(() =>
				{
					SaveFileDialog Save_Seq_Dialog = new SaveFileDialog();
					Save_Seq_Dialog.DefaultExt = "seq";
					Save_Seq_Dialog.ShowDialog();
					this.UIThread(() =>
					{
						string Filename;
						Filename = Save_Seq_Dialog.FileName;
						if (Filename != "")
						{
							// FileMode.Create overwrites an existing file. Gamma is widened to
							// double so that it matches the ReadDouble used when loading.
							BinaryWriter writer = new BinaryWriter(new FileStream(Filename, FileMode.Create));
							for (int i = 0; i <= 3; i++)
							{
								writer.Write(Sequence[i].Activated);
								writer.Write(Sequence[i].Binning);
								writer.Write(Sequence[i].Black);
								writer.Write(Sequence[i].Clock);
								writer.Write(Sequence[i].Exp);
								writer.Write(Sequence[i].Filter_Number);
								writer.Write(Sequence[i].Gain);
								writer.Write((double)Sequence[i].Gamma);
							}
							writer.Write(Sequence_DelayBetweenSequence);
							writer.Write(Sequence_Pause_between_Filters);
							writer.Write(Sequence_Repetition);
							writer.Close();
							if (TraceOn)
							{
								this.m_WriteTracefile("Sequence Saved");
							}
						}
					});
				});
				Sequencesave_UIThread.SetApartmentState(ApartmentState.STA);
				Sequencesave_UIThread.Start();
			}
			else
			{
				// Only the caption of the message box is localised. A French UI culture ("fra")
				// gets a French title, and every other culture gets English.
				if (Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName == "fra")
				{
					MessageBox.Show(errormsg, "erreur dans la séquence");
				}
				else
				{
					MessageBox.Show(errormsg, "Error in Sequence");
				}
			}
		}


		private void CopyToSequence_Button_Click(System.Object sender, System.EventArgs e)
		{
			// A new copy window is built on every click. Its filter list is filled from
			// FilterList, using as many entries as Filter_comboBox1 holds.
			Copy_To_Sequence_wnd = new Copy_To_Sequencer_Window();
			for (int i = 0; i < Filter_comboBox1.Items.Count; i++)
			{
				Copy_To_Sequence_wnd.Filter_Combobox.Items.Add(FilterList[i]);
			}

			// Chooses the filter shown first. Without an ASCOM filter wheel, it proposes the
			// filter after the last one copied, held at the last entry. For example, with 5
			// filters, LastFilter 2 gives 3 and LastFilter 4 stays at 4. With a wheel connected,
			// it mirrors the main filter selection.
			if (!Ascom_FW_Connected)
			{
				if (LastFilter < Copy_To_Sequence_wnd.Filter_Combobox.Items.Count - 1)
				{
					Copy_To_Sequence_wnd.Filter_Combobox.SelectedIndex = LastFilter + 1;
				}
				else
				{
					Copy_To_Sequence_wnd.Filter_Combobox.SelectedIndex = Copy_To_Sequence_wnd.Filter_Combobox.Items.Count - 1;
				}
			}
			else
			{
				Copy_To_Sequence_wnd.Filter_Combobox.SelectedIndex = this.MainFilter_comboBox.SelectedIndex;
			}

			// Proposes the next sequencer line after the last one filled. After line index 3
			// nothing is preselected, so the user must choose a line or the copy is skipped.
			if (LastChangedIndex < 3)
			{
				Copy_To_Sequence_wnd.Line_Comboxbox.SelectedIndex = LastChangedIndex + 1;
			}

			Copy_To_Sequence_wnd.Duration_textBox.Text = LastDuration.ToString();
			Copy_To_Sequence_wnd.ShowDialog();

			// Copying happens only if the user pressed Copy and both a line and a filter are
			// selected.
			if (Copy_To_Sequence_wnd.CopyButton && Copy_To_Sequence_wnd.Line_Comboxbox.SelectedIndex != -1 && Copy_To_Sequence_wnd.Filter_Combobox.SelectedIndex != -1)
			{
				//sauvegarde l'état courant du squenceur pour affichage dans le menu copy to sequencer
				this.LastFilter = Copy_To_Sequence_wnd.Filter_Combobox.SelectedIndex;
				// Non-numeric duration text keeps the previous duration.
				int parsedDuration;
				if (int.TryParse(Copy_To_Sequence_wnd.Duration_textBox.Text, out parsedDuration))
				{
					this.LastDuration = parsedDuration;
				}
				this.LastChangedIndex = Copy_To_Sequence_wnd.Line_Comboxbox.SelectedIndex;

				//copie les paramètres courants dans le sequenceur
				switch (this.LastChangedIndex)
				{
					// Each case fills one sequencer line from the live camera parameters and ticks
					// its Activate box. Exposure is ExposureTimeAbs divided by 1000 with two
					// decimals, so 25000 shows as "25.00". The clock field gets the duration just
					// entered.
					case 0:
						Activate_checkBox1.Checked = true;
						Filter_comboBox1.SelectedIndex = LastFilter;
						Exp_textBox1.Text = string.Format("{0:0.00}", Cameras.a_CameraParameters.ExposureTimeAbs / 1000.0);
						Gain_textBox1.Text = Cameras.a_CameraParameters.Gain.ToString();
						Black_textBox1.Text = Cameras.a_CameraParameters.Black.ToString();
						Gamma_textBox1.Text = Cameras.a_CameraParameters.Gamma.ToString();
						Clock_textBox1.Text = LastDuration.ToString();
						// FindString returns the index of the first item that starts with the
						// binning text, or -1 when there is none. A result of -1 leaves the combo
						// box with no selection.
						Bin_comboBox1.SelectedIndex = Bin_comboBox1.FindString(Cameras.a_CameraParameters.BinningX.ToString());
						break;

					case 1:
						Activate_checkBox2.Checked = true;
						Filter_comboBox2.SelectedIndex = LastFilter;
						Exp_textBox2.Text = string.Format("{0:0.00}", Cameras.a_CameraParameters.ExposureTimeAbs / 1000.0);
						Gain_textBox2.Text = Cameras.a_CameraParameters.Gain.ToString();
						Black_textBox2.Text = Cameras.a_CameraParameters.Black.ToString();
						Gamma_textBox2.Text = Cameras.a_CameraParameters.Gamma.ToString();
						Clock_textBox2.Text = LastDuration.ToString();
						Bin_comboBox2.SelectedIndex = Bin_comboBox1.FindString(Cameras.a_CameraParameters.BinningX.ToString());
						break;

					case 2:
						Activate_checkBox3.Checked = true;
						Filter_comboBox3.SelectedIndex = LastFilter;
						Exp_textBox3.Text = string.Format("{0:0.00}", Cameras.a_CameraParameters.ExposureTimeAbs / 1000.0);
						Gain_textBox3.Text = Cameras.a_CameraParameters.Gain.ToString();
						Black_textBox3.Text = Cameras.a_CameraParameters.Black.ToString();
						Gamma_textBox3.Text = Cameras.a_CameraParameters.Gamma.ToString();
						Clock_textBox3.Text = LastDuration.ToString();
						Bin_comboBox3.SelectedIndex = Bin_comboBox1.FindString(Cameras.a_CameraParameters.BinningX.ToString());
						break;

					case 3:
						Activate_checkBox4.Checked = true;
						Filter_comboBox4.SelectedIndex = LastFilter;
						Exp_textBox4.Text = string.Format("{0:0.00}", Cameras.a_CameraParameters.ExposureTimeAbs / 1000.0);
						Gain_textBox4.Text = Cameras.a_CameraParameters.Gain.ToString();
						Black_textBox4.Text = Cameras.a_CameraParameters.Black.ToString();
						Gamma_textBox4.Text = Cameras.a_CameraParameters.Gamma.ToString();
						Clock_textBox4.Text = LastDuration.ToString();
						Bin_comboBox4.SelectedIndex = Bin_comboBox1.FindString(Cameras.a_CameraParameters.BinningX.ToString());
						break;
				}
			}
			// The copy window is closed on every path, whether or not anything was copied.
			Copy_To_Sequence_wnd.Close();
		}
		#endregion

		//****** Start AOI management tools *************

		private void m_ResetFireballOnAoI()
		{
			// Acts only in FireBall mode. It rebuilds the star analysis on a half-size image.
			// AOI_X and AOI_Y are cast to int before halving, so integer division drops any odd
			// pixel.
			if (SpecialFunction1 == "FireBall")
			{
				EventAnalysis = new StarAnalysis();
				EventAnalysis.TAOI_Height = (int)Cameras.a_CameraParameters.AOI_Y / 2;
				EventAnalysis.TAOI_Width = (int)Cameras.a_CameraParameters.AOI_X / 2;
				EventAnalysis.TAOI_X = 0;
				EventAnalysis.TAOI_Y = 0;
				EventAnalysis.ImageHeight = (int)Cameras.a_CameraParameters.AOI_Y / 2;
				EventAnalysis.ImageWidth = (int)Cameras.a_CameraParameters.AOI_X / 2;
				EventAnalysis.StarMapContructed = false;

				if (FireballWindow != null)
				{
					FireballWindow.pictureBox.Width = (int)(Cameras.a_CameraParameters.Width / 2);
					FireballWindow.pictureBox.Height = (int)(Cameras.a_CameraParameters.Height / 2);
				}
				// The fireball map has one byte per half-size pixel. For example, with Width 1280
				// and Height 960 it holds 640 × 480 = 307200 bytes.
				FireBallMap = new Byte[(int)(Cameras.a_CameraParameters.Width / 2) * (int)((Cameras.a_CameraParameters.Height / 2))];
				m_AoIHasChanged();
			}
		}

		/// <summary>
		/// Left button: starts a rubber-band selection, or records the target centre in alignment
		/// mode. Any other button places or clears the reticle mark.
		/// </summary>
		private void PictureBox_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left)
				{
					if (Camera_Model != "" && !AlignementTargetAoIInProgress)
					{
						bHaveMouse = true;
						// Points are stored in drawing coordinates, meaning the click plus the
						// selection offset minus the panel scroll. MouseUp undoes this before
						// using them.
						ptOriginal.X = e.X + this.AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = e.Y + this.AOISelectionOffsetY - Display_Panel.VerticalScroll.Value;
						// A value of -1 in ptLast means no rectangle has been drawn yet, so
						// MouseMove has nothing to erase.
						ptLast.X = -1;
						ptLast.Y = -1;
					}
					if (AlignementTargetAoIInProgress)
					{
						ptOriginal.X = e.X + this.AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = e.Y + this.AOISelectionOffsetY - Display_Panel.VerticalScroll.Value;
					}
				}
				else
				{
					// A click within 5 pixels of the current mark clears it, and the mark is reset
					// to 0,0. Otherwise the click becomes the new line and column scan position,
					// divided by Zoom to get image pixels.
					if (Math.Abs(e.X - MarkX) < 6 && Math.Abs(e.Y - MarkY) < 6)
					{
						MarkX = 0;
						MarkY = 0;
					}
					else
					{
						LinescanLine = (int)(e.Y / Zoom);
						Columnscanline = (int)(e.X / Zoom);
						MarkX = (int)(e.X / Zoom);
						MarkY = (int)(e.Y / Zoom);
					}

					// Placing or clearing a mark also switches the reticle display on.
					if (!reticleToolStripMenuItem.Checked)
					{
						reticleToolStripMenuItem.Checked = true;
					}

					m_UpdateReticle();
				}
			}
			catch (Exception ex)
			{
				ShowException(ex, Cameras.GetLastErrorMessage() + " Picturebox mouse down");
			}
		}


		private void PictureBox_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left)
				{
					if (Camera_Model != "" && !AlignementTargetAoIInProgress)
					{
						bHaveMouse = false;
						if (TraceOn)
						{
							this.m_WriteTracefile("TAOI mouse up");
						}
						// Drawing the same reversible rectangle a second time erases it from the
						// screen.
						if (ptLast.X != -1)
						{
							Point pt = new Point(e.X + this.AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value, e.Y + this.AOISelectionOffsetY - Display_Panel.VerticalScroll.Value);
							MyDrawReversibleRectangle(ptOriginal, ptLast);
						}
						// pointsSet is taken before the conversion back to picture coordinates,
						// while -1 still marks an unset point.
						bool pointsSet = ptOriginal.X != -1 && ptLast.X != -1;
						ptOriginal.X = ptOriginal.X - this.AOISelectionOffsetX + Display_Panel.HorizontalScroll.Value;
						ptLast.X = ptLast.X - this.AOISelectionOffsetX + Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = ptOriginal.Y - this.AOISelectionOffsetY + Display_Panel.VerticalScroll.Value;
						ptLast.Y = ptLast.Y - this.AOISelectionOffsetY + Display_Panel.VerticalScroll.Value;
						// Accepts the rectangle only if both corners lie inside the picture box
						// and the coordinate sum is not zero. This rejects a drag that never moved
						// off the origin.
						if (pointsSet && ptLast.X >= 0 && ptLast.Y >= 0 && ptOriginal.X >= 0 && ptOriginal.Y >= 0 && ptLast.X <= PictureBox.Width && ptLast.Y <= PictureBox.Height && ptOriginal.X <= PictureBox.Width && ptOriginal.Y <= PictureBox.Height
							&& ptLast.X + ptLast.Y + ptOriginal.X + ptOriginal.Y > 0)
						{
							// AOI and TAOI definition is offered only on the first three tabs.
							if ((TabControl.SelectedIndex == 0) || (TabControl.SelectedIndex == 1) || (TabControl.SelectedIndex == 2))
							{
								AoI_Window DialogForm = new AoI_Window();
								AoIParams.EnableAoI = Cameras.a_CameraParameters.AoISupported;
								AoIParams.EnableTAoI = true;
								// A camera AOI can be offered only when the current AOI is within
								// 8 pixels of the full sensor size on both axes. A new TAOI is
								// refused while one exists or focus mode is on.
								if ((Math.Abs(Cameras.a_CameraParameters.AOI_X - Cameras.a_CameraParameters.WidthMax) > 8) || (Math.Abs(Cameras.a_CameraParameters.AOI_Y - Cameras.a_CameraParameters.HeightMax) > 8))
								{
									AoIParams.EnableAoI = false; ;
								}
								if (TAOIData.TAOI || Focus_Checkbox.Checked)
								{
									AoIParams.EnableTAoI = false;
								}

								int xx = Math.Min(ptOriginal.X, ptLast.X);
								int yy = Math.Min(ptOriginal.Y, ptLast.Y);
								int width = Math.Abs(ptOriginal.X - ptLast.X);
								int height = Math.Abs(ptOriginal.Y - ptLast.Y);
								// Screen coordinates are divided by Zoom to get sensor pixels. At
								// Zoom 2, a 400-pixel drag becomes a 200-pixel width.
								if (Zoom != 1)
								{
									xx = (int)(xx / Zoom);
									yy = (int)(yy / Zoom);
									width = (int)(width / Zoom);
									height = (int)(height / Zoom);
								}

								AoIParams.OffsetX = xx;
								AoIParams.OffsetY = yy;
								AoIParams.Width = width;
								AoIParams.height = height;
								AoIParams.MaxWidth = (int)Cameras.a_CameraParameters.SensorWidth;
								AoIParams.MaxHeight = (int)Cameras.a_CameraParameters.SensorHeight;
								AoIParams.ActualAoIX = (int)Cameras.a_CameraParameters.AoI_PosX;
								AoIParams.ActualAoIY = (int)Cameras.a_CameraParameters.AoI_PosY;
								AoIParams.ActualAoIWidth = (int)Cameras.a_CameraParameters.AOI_X;
								AoIParams.ActualAoIHeight = (int)Cameras.a_CameraParameters.AOI_Y;
								AoIParams.ActualTAoIX = TAOIData.TAIOX;
								AoIParams.ActualTAoIY = TAOIData.TAOIY;
								AoIParams.ActualTAoIWidth = (int)TAOIData.TAOIWidth;
								AoIParams.ActualTAoIHeight = (int)TAOIData.TAOIHeight;
								AoIParams.BinningMode = Binning_Label.Text;

								DialogForm.AoIParam = AoIParams;
								DialogForm.ShowDialog();
								// AoI_Window may change the values, so AoIParams is read back from
								// it after the dialog closes.
								AoIParams = DialogForm.AoIParam;

								if (!AoIParams.IsCancel)
								{
									if (AoIParams.IsTAoI)
									{
										m_TAOI_Reset();
										TAOIData.TAIOX = AoIParams.OffsetX;
										TAOIData.TAOIY = AoIParams.OffsetY;
										TAOIData.TAOIWidth = AoIParams.Width;
										TAOIData.TAOIHeight = AoIParams.height;
										TAOIData.TAOI = true;
										// The stride is the number of pixels skipped on each row
										// outside the TAOI. For example, with Width 1280 and a
										// TAOI at X 100, Y 50, size 200 × 100, the stride is 1080
										// and TAOMax is 50×1280 + 100 + 100×1280 = 192100.
										TAOIData.TAOIStride = (int)(Cameras.a_CameraParameters.Width - TAOIData.TAOIWidth);
										TAOIData.TAOIHasBeenRedefined = true;
										TAOIData.TAOMax = (TAOIData.TAOIY * Cameras.a_CameraParameters.Width) + TAOIData.TAIOX + (TAOIData.TAOIHeight * Cameras.a_CameraParameters.Width);
										m_UpdateReticle();
										if (TraceOn)
										{
											m_WriteTracefile("TAOI set : " + TAOIData.TAOIWidth.ToString() + " " + TAOIData.TAOIHeight.ToString() + " Stride : " + TAOIData.TAOIStride.ToString());
										}
									}
									if (AoIParams.IsAoI)
									{
										xx = AoIParams.OffsetX;
										yy = AoIParams.OffsetY;
										width = AoIParams.Width;
										height = AoIParams.height;
										//Disable all buttons etc to avoid parameter change while video preview stopped
										this.m_Disable_Acquisition_Controls();

										//Set new AOIPixels
										if ((width % 16) != 0)
										{
											// Offset and size are each rounded down to a multiple
											// of 16. For example, a width of 250 becomes 240 and
											// an X of 37 becomes 32.
											width = width - (width % 16);
										}
										if ((height % 16) != 0)
										{
											height = height - (height % 16);
										}
										if ((xx % 16) != 0)
										{
											xx = xx - (xx % 16);
										}
										if ((yy % 16) != 0)
										{
											yy = yy - (yy % 16);
										}

										// The order matters here. Streaming and autoguiding are
										// stopped, and the thread pauses, before the camera AOI is
										// changed.
										if (this.Stream_Preview_Checkbox.Checked == true)
										{
											this.Stop();
										}

										if (this.Autoguide_checkBox.Checked)
										{
											this.Autoguide_checkBox.Checked = false;
										}

										Thread.Sleep(500);
										//********** cleans reticle *******
										MarkX = 0;
										MarkY = 0;
										//******* apply new AOI
										Cameras.a_CameraParameters.AoI_PosX = xx;
										Cameras.a_CameraParameters.AoI_PosY = yy;
										Cameras.a_CameraParameters.AOI_X = width;
										Cameras.a_CameraParameters.AOI_Y = height;
										// m_Set_AOI_Rectangle is called after all four AOI fields
										// are set.
										Cameras.m_Set_AOI_Rectangle();
				
										Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);

										//UI and camera max fps depends to image size 
										if (Camera_Supplier != "AVT")
										{
											this.m_InitAcquisitionControls();
										}

										// Bandwidth is shown divided by 1,000,000 and rounded to
										// two decimals.
										Bandwidth_Label.Text = Math.Round(Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000.0, 2).ToString();

										//new dimension for  fireball map 
										if (SpecialFunction1 == "FireBall")
										{
											m_ResetFireballOnAoI();
										}
										Math.Round(Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs, 4);
										this.m_ResizePictureBox();
										// A new AOI resets the TAOI and marks the dark frame as
										// missing, so a dark of the old size is not used.
										m_TAOI_Reset();
										Darkexists = false;
										this.darkframe_button.Text = "Create dark";
										this.DarkFrameCount_Label.Text = "disabled";
										Thread.Sleep(500);
										if (this.Stream_Preview_Checkbox.Checked == true)
										                        {
											this.ContinuousShot();
										}
										if (Camera_Supplier == "AVT")
										{
											this.m_InitAcquisitionControls();
											Binning_checkBox.Enabled = false;
										}
										//enable all buttons etc
										this.m_enable_Acquisition_Controls();

										if (TraceOn)
										{
											this.m_WriteTracefile("AOI set Onscreen mode: " + xx.ToString() + " " + yy.ToString() + " size : " + width.ToString() + " " + height.ToString());
										}
										this.m_AoIHasChanged();
									}
								}
							}
						}
						// All corner points return to -1, so the next drag starts clean.
						ptLast.X = -1;
						ptLast.Y = -1;
						ptOriginal.X = -1;
						ptOriginal.Y = -1;
					}
					if (AlignementTargetAoIInProgress)
					{
						// The alignment target needs at least half of AlignmentImageSize of room
						// on every side of the AOI. For example, with a size of 200 and a 1280 ×
						// 960 AOI, X must be between 100 and 1180.
						if (ptOriginal.X < AlignmentImageSize / 2 || Cameras.a_CameraParameters.AOI_X - ptOriginal.X < AlignmentImageSize / 2 ||
							ptOriginal.Y < AlignmentImageSize / 2 || Cameras.a_CameraParameters.AOI_Y - ptOriginal.Y < AlignmentImageSize / 2)
						{
							MessageBox.Show("Center to close from the image border, please center image", "AoI definition error");
						}
						else
						{
							// The alignment AOI is a square of AlignmentImageSize centred on the
							// click. Unlike the drawn AOI, it is not rounded to multiples of 16.
							int xx = ptOriginal.X - AlignmentImageSize / 2;
							int yy = ptOriginal.Y - AlignmentImageSize / 2;
							int width = AlignmentImageSize;
							int height = AlignmentImageSize;

							this.m_Disable_Acquisition_Controls();

							if (this.Stream_Preview_Checkbox.Checked == true)
							{
								this.Stop();
							}
							Thread.Sleep(500);

							//****** apply new AOI
							Cameras.a_CameraParameters.AoI_PosX = xx;
							Cameras.a_CameraParameters.AoI_PosY = yy;
							Cameras.a_CameraParameters.AOI_X = width;
							Cameras.a_CameraParameters.AOI_Y = height;
							Cameras.m_Set_AOI_Rectangle();

							Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);

							//UI and camera max fps depends to image size
							if (Camera_Supplier != "AVT")
							{
								this.m_InitAcquisitionControls();
							}

							Bandwidth_Label.Text = Math.Round(Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000.0, 2).ToString();

							Math.Round(Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs, 4);
							this.m_ResizePictureBox();
							m_TAOI_Reset();
							Darkexists = false;
							this.darkframe_button.Text = "Create dark";
							this.DarkFrameCount_Label.Text = "disabled";
							// The camera reconfiguration follows the same stop, apply and restart
							// order as the drawn AOI, and also turns alignment mode on.
							AlignmentModeActive = true;

							Thread.Sleep(500);
							if (this.Stream_Preview_Checkbox.Checked == true)
							{
								this.ContinuousShot();
							}
							if (Camera_Supplier == "AVT")
							{
								this.m_InitAcquisitionControls();
								Binning_checkBox.Enabled = false;
							}

							this.m_enable_Acquisition_Controls();
							// Ends the target selection and starts alignment in AlignementWindow.
							// Errors from that window are reported through ShowException.
							try
							{
								AlignementTargetAoIInProgress = false;
								AlignementAoIActivated = true;
								AlignementWindow.AlignmentInProgress = true;
							}
							catch (Exception except)
							{
								ShowException(except, Cameras.GetLastErrorMessage() + " Picturebox1 mouse down, alignment code");
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				ShowException(ex, Cameras.GetLastErrorMessage() + " Picturebox mouse up");
			}
		}


		/// <summary>
		/// While the left button is held after a MouseDown, this erases the previous rectangle and
		/// draws a new one to the current point. Reversible drawing means drawing twice restores
		/// the image.
		/// </summary>
		private void PictureBox_MouseMove(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left && Camera_Model != "" && !AlignementTargetAoIInProgress)
				{
					Point pt = new Point(e.X + this.AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value, e.Y + this.AOISelectionOffsetY - Display_Panel.VerticalScroll.Value);
					if (bHaveMouse == true)
					{
						if (ptLast.X != -1)
						{
							MyDrawReversibleRectangle(ptOriginal, ptLast);
						}
						ptLast = pt;
						MyDrawReversibleRectangle(ptOriginal, pt);
					}
				}
			}
			catch (Exception ex)
			{
				ShowException(ex, Cameras.GetLastErrorMessage() + " Picturebox mouse move");
			}
		}

		/// <summary>
		/// Does the same rubber-band drawing for the second picture box. Unlike the first, it does
		/// not check the alignment flag.
		/// </summary>
		private void PictureBox1_MouseMove(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left && Camera_Model != "")
				{
					Point pt = new Point(e.X + this.AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value, e.Y + this.AOISelectionOffsetY - Display_Panel.VerticalScroll.Value);
					if (bHaveMouse == true)
					{
						if (ptLast.X != -1)
						{
							MyDrawReversibleRectangle(ptOriginal, ptLast);
						}
						ptLast = pt;
						MyDrawReversibleRectangle(ptOriginal, pt);
					}
				}
			}
			catch (Exception ex)
			{
				ShowException(ex, Cameras.GetLastErrorMessage() + " Picturebox1 mouse move");
			}
		}

		/// <summary>
		/// Handles presses on the second picture box the same way as PictureBox_MouseDown. The
		/// difference is that placing a mark here does not switch on the reticle menu item.
		/// </summary>
		private void PictureBox1_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left)
				{
					if (Camera_Model != "" && !AlignementTargetAoIInProgress)
					{
						bHaveMouse = true;
						ptOriginal.X = e.X + this.AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = e.Y + this.AOISelectionOffsetY - Display_Panel.VerticalScroll.Value;
						ptLast.X = -1;
						ptLast.Y = -1;
					}
					if (AlignementTargetAoIInProgress)
					{
						ptOriginal.X = e.X + this.AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = e.Y + this.AOISelectionOffsetY - Display_Panel.VerticalScroll.Value;
					}
				}
				else
				{
					if (Math.Abs(e.X - MarkX) < 6 && Math.Abs(e.Y - MarkY) < 6)
					{
						MarkX = 0;
						MarkY = 0;
					}
					else
					{
						LinescanLine = (int)(e.Y / Zoom);
						Columnscanline = (int)(e.X / Zoom);
						MarkX = (int)(e.X / Zoom);
						MarkY = (int)(e.Y / Zoom);
					}
					m_UpdateReticle();
				}
			}
			catch (Exception ex)
			{
				ShowException(ex, Cameras.GetLastErrorMessage() + " Picturebox mouse down");
			}
		}
	}
}
