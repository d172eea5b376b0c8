/*
 * Turns a left-button drag on the display picture boxes into either a camera area-of-interest
 * (AoI) change, a TAOI region or a ruler measurement, depending on the selected tab. Mouse down
 * records ptOriginal and sets bHaveMouse, mouse move redraws a reversible rubber band to ptLast,
 * and mouse up erases it, converts both points to scrolled content coordinates and acts on them.
 * Both points use -1 in X as the "unset" marker and are reset to -1 after each release. The rest
 * resets AoI or TAOI state, shows a GPS window and mirrors its positions into labels, and writes a
 * time-corrected copy of a GNK recording from a DCD timing file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace MeldeVo
{
	public partial class MainWindow : Form
	{
		/// <summary>
		/// Mouse-up for PictureBox1: hides the overlay, erases the last rubber band, adds the
		/// scroll offsets and validates the points against PictureBox, then opens the AoI dialog on
		/// tabs 0 and 1 or shows a ruler distance on other tabs.
		/// </summary>
		private void PictureBox1_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button != MouseButtons.Left)
				{
					return;
				}
				this.bHaveMouse = false;
				if (TraceOn)
				{
					m_WriteTracefile("TAOI mouse up");
				}
				// Clears the GravityBMP overlay to transparent and hides PictureBox1 so no
				// leftover drawing stays on top of the image.
				Graphics val = Graphics.FromImage(GravityBMP);
				val.Clear(System.Drawing.Color.Transparent);
				PictureBox1.Image = GravityBMP;
				PictureBox1.Visible = false;
				// The rubber band is drawn reversibly, so drawing the same rectangle again erases
				// it; this is skipped when no move happened and ptLast.X is still -1.
				if (ptLast.X != -1)
				{
					MyDrawReversibleRectangle(ptOriginal, ptLast);
				}
				// Taken before the scroll offsets are added, because after that an unset -1 would
				// no longer read as -1.
				bool pointsSet = ptOriginal.X != -1 && ptLast.X != -1;
				ptOriginal.X = ptOriginal.X + Display_Panel.HorizontalScroll.Value;
				ptLast.X = ptLast.X + Display_Panel.HorizontalScroll.Value;
				ptOriginal.Y = ptOriginal.Y + Display_Panel.VerticalScroll.Value;
				ptLast.Y = ptLast.Y + Display_Panel.VerticalScroll.Value;
				// Both corners must lie inside PictureBox (not PictureBox1); since all four values
				// are then non-negative, the sum test only rejects the case where both corners are
				// (0,0).
				if (pointsSet && ptLast.X >= 0 && ptLast.Y >= 0 && ptOriginal.X >= 0 && ptOriginal.Y >= 0 && ptLast.X <= PictureBox.Width && ptLast.Y <= PictureBox.Height && ptOriginal.X <= PictureBox.Width && ptOriginal.Y <= PictureBox.Height && ptLast.X + ptLast.Y + ptOriginal.X + ptOriginal.Y > 0)
				{
					if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1)
					{
						AoI_Window aoiWindow = new AoI_Window();
						AoIParams.EnableAoI = true;
						AoIParams.EnableTAoI = true;
						// The AoI option is offered only when the current AoI equals WidthMax by
						// HeightMax, so a new AoI can only be picked from the full frame; the TAOI
						// option only when no TAOI is active.
						if (Cameras.a_CameraParameters.AOI_X != Cameras.a_CameraParameters.WidthMax || Cameras.a_CameraParameters.AOI_Y != Cameras.a_CameraParameters.HeightMax)
						{
							AoIParams.EnableAoI = false;
						}
						if (TAOI)
						{
							AoIParams.EnableTAoI = false;
						}
						// Normalizes the drag so the direction does not matter: dragging from
						// (300,200) to (100,50) gives X=100, Y=50, width 200, height 150.
						int selX = Math.Min(ptOriginal.X, ptLast.X);
						int selY = Math.Min(ptOriginal.Y, ptLast.Y);
						int selWidth = Math.Abs(ptOriginal.X - ptLast.X);
						int selHeight = Math.Abs(ptOriginal.Y - ptLast.Y);
						// Maps display pixels to image pixels; at Zoom 2 the 200 by 150 selection
						// becomes 100 by 75 at (50,25), with casts truncating toward zero.
						if (Zoom != 1f)
						{
							selX = (int)(selX / Zoom);
							selY = (int)(selY / Zoom);
							selWidth = (int)(selWidth / Zoom);
							selHeight = (int)(selHeight / Zoom);
						}
						AoIParams.OffsetX = selX;
						AoIParams.OffsetY = selY;
						AoIParams.Width = selWidth;
						AoIParams.height = selHeight;
						AoIParams.MaxWidth = (int)Cameras.a_CameraParameters.SensorWidth;
						AoIParams.MaxHeight = (int)Cameras.a_CameraParameters.SensorHeight;
						AoIParams.ActualAoIX = (int)Cameras.a_CameraParameters.AoI_PosX;
						AoIParams.ActualAoIY = (int)Cameras.a_CameraParameters.AoI_PosY;
						AoIParams.ActualAoIWidth = (int)Cameras.a_CameraParameters.AOI_X;
						AoIParams.ActualAoIHeight = (int)Cameras.a_CameraParameters.AOI_Y;
						AoIParams.ActualTAoIX = TAIOX;
						AoIParams.ActualTAoIY = TAOIY;
						AoIParams.ActualTAoIWidth = (int)TAOIWidth;
						AoIParams.ActualTAoIHeight = (int)TAOIHeight;
						AoIParams.BinningMode = Binning_Label.Text;
						// The dialog is modal, so AoIParams is read back only after it closes,
						// carrying the user's choice and the IsCancel, IsTAoI and IsAoI flags.
						aoiWindow.AoIParam = AoIParams;
						aoiWindow.ShowDialog();
						AoIParams = aoiWindow.AoIParam;
						if (!AoIParams.IsCancel)
						{
							if (AoIParams.IsTAoI)
							{
								// The old TAOI is reset first so the overlay is cleared before the
								// new region is stored.
								m_TAOI_Reset();
								TAIOX = AoIParams.OffsetX;
								TAOIY = AoIParams.OffsetY;
								TAOIWidth = AoIParams.Width;
								TAOIHeight = AoIParams.height;
								TAOI = true;
								// Stride is the camera width minus the TAOI width, e.g. 1280 - 100
								// = 1180.
								TAOIStride = (int)(Cameras.a_CameraParameters.Width - TAOIWidth);
								// With width 1280, TAOIY 25, TAIOX 50 and height 75 this gives
								// 25*1280 + 50 + 75*1280 = 128050.
								TAOMax = TAOIY * Cameras.a_CameraParameters.Width + TAIOX + TAOIHeight * Cameras.a_CameraParameters.Width;
								TAOI_Checkbox.Enabled = true;
								TAOI_Checkbox.Checked = true;
								if (TraceOn)
								{
									m_WriteTracefile("TAOI set : " + TAOIWidth.ToString() + " " + TAOIHeight.ToString() + " Stride : " + TAOIStride.ToString());
								}
							}
							// Can run in the same pass as the TAOI branch; it calls m_TAOI_Reset
							// further down, which clears any TAOI just set above.
							if (AoIParams.IsAoI)
							{
								int offsetX = AoIParams.OffsetX;
								int offsetY = AoIParams.OffsetY;
								int width = AoIParams.Width;
								int height = AoIParams.height;
								m_Disable_Acquisition_Controls();
								// Width and height are rounded down to a multiple of 4, e.g. 203
								// becomes 200 and 98 becomes 96; the offsets are left as chosen.
								if (width % 4 != 0)
								{
									width -= width % 4;
								}
								if (height % 4 != 0)
								{
									height -= height % 4;
								}
								// Streaming is stopped and 500 ms allowed to pass before the AoI
								// fields are written and m_Set_AOI_Rectangle is called; the stream
								// is restarted only after a second pause further down.
								if (Stream_Preview_Checkbox.Checked)
								{
									Stop();
								}
								Thread.Sleep(500);
								Cameras.a_CameraParameters.AoI_PosX = offsetX;
								Cameras.a_CameraParameters.AoI_PosY = offsetY;
								Cameras.a_CameraParameters.AOI_X = width;
								Cameras.a_CameraParameters.AOI_Y = height;
								Cameras.m_Set_AOI_Rectangle();
								Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
								// For suppliers other than the one tested here the acquisition
								// controls are rebuilt before the stream restarts; for that
								// supplier this happens after the restart and the binning
								// trackbars are then disabled.
								if (Camera_Supplier != "AVT")
								{
									m_InitAcquisitionControls();
								}
								// The bandwidth value is divided by one million and rounded to two
								// decimals for display.
								Bandwidth_Label.Text = Math.Round(Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000.0, 2).ToString();
								double frameRate = Math.Round(Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs, 4);
								LimitFPS_Label.Text = String.Format("{0:0.00}", frameRate);
								m_ResizePictureBox();
								m_TAOI_Reset();
								// The dark frame is marked as absent and its controls reset, since
								// it was taken with the previous frame geometry.
								Darkexists = false;
								darkframe_button.Text = "Create dark";
								DarkFrameCount_Label.Text = "disabled";
								Thread.Sleep(500);
								if (Stream_Preview_Checkbox.Checked)
								{
									ContinuousShot();
								}
								if (Camera_Supplier == "AVT")
								{
									m_InitAcquisitionControls();
									BinningX_Trackbar.Enabled = false;
									BinningY_Trackbar.Enabled = false;
								}
								m_enable_Acquisition_Controls();
								if (TraceOn)
								{
									m_WriteTracefile("AOI set Onscreen mode: " + offsetX.ToString() + " " + offsetY.ToString() + " size : " + width.ToString() + " " + height.ToString());
								}
							}
						}
					}
					else
					{
						// Ruler mode: the straight-line length of the drag in display pixels, e.g.
						// a 3 by 4 drag gives 5.
						int dx = Math.Abs(ptOriginal.X - ptLast.X);
						int dy = Math.Abs(ptOriginal.Y - ptLast.Y);
						double distance = Math.Sqrt(dx * dx + dy * dy);
						float zoomFactor = 1f / Zoom;
						// When Distance_Label has text, scale =
						// p*0.001*FocalizationDistance/FocalLength - p*0.001 with p parsed from
						// PixelSize_Label; p=5, distance 1000, focal length 50 gives 0.1 - 0.005 =
						// 0.095; otherwise the scale is 1.
						double pixelScale = ((Distance_Label.Text != "") ? (float.Parse(PixelSize_Label.Text) * 0.001f * FocalizationDistance / FocalLength - float.Parse(PixelSize_Label.Text) * 0.001) : 1.0);
						// Continuing the example at Zoom 1: 5 * 0.095 * 1 = 0.475, shown with two
						// decimals.
						Ruler_Label.Text = String.Format("{0:0.00}", distance * pixelScale * zoomFactor);
					}
				}
				// Both points go back to -1 whether or not the selection was accepted, so the next
				// move and release start clean.
				ptLast.X = -1;
				ptLast.Y = -1;
				ptOriginal.X = -1;
				ptOriginal.Y = -1;
				if (reticleToolStripMenuItem.Checked)
				{
					m_UpdateReticle();
				}
			}
			catch (Exception ex)
			{
				// The camera layer's last error text is added to the message so failures there are
				// visible.
				ShowException(ex, Cameras.GetLastErrorMessage() + " button up");
			}
		}

		/// <summary>
		/// While the left button is held after a mouse down, erases the previous rubber band and
		/// draws one from ptOriginal to the current point, both stored minus the scroll offsets.
		/// </summary>
		private void PictureBox1_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				System.Drawing.Point p = new System.Drawing.Point(e.X - Display_Panel.HorizontalScroll.Value, e.Y - Display_Panel.VerticalScroll.Value);
				if (bHaveMouse)
				{
					if (ptLast.X != -1)
					{
						MyDrawReversibleRectangle(ptOriginal, ptLast);
					}
					ptLast = p;
					MyDrawReversibleRectangle(ptOriginal, p);
				}
			}
		}

		/// <summary>
		/// Left button starts a selection only when Camera_Model is non-empty, storing the start
		/// point with AOISelectionOffsetX/Y added and scroll offsets removed; any other button
		/// picks the line and column used for scan profiles.
		/// </summary>
		private void PictureBoxDx_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left)
				{
					if (Camera_Model != "")
					{
						bHaveMouse = true;
						ptOriginal.X = e.X + AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = e.Y + AOISelectionOffsetY - Display_Panel.VerticalScroll.Value;
						ptLast.X = -1;
						ptLast.Y = -1;
					}
				}
				else
				{
					LinescanLine = (int)(e.Y / Zoom);
					Columnscanline = (int)(e.X / Zoom);
					if (TabControl.SelectedIndex == 2)
					{
						GNKBrowser_Trackbar_Scroll(null, null);
					}
				}
			}
			catch (Exception ex)
			{
				ShowException(ex, Cameras.GetLastErrorMessage() + " Picturebox mouse down");
			}
		}

		/// <summary>
		/// Same sequence as PictureBox1_MouseUp, except the bounds are checked against
		/// PictureBoxDx; the overlay cleared is still the one on PictureBox1.
		/// </summary>
		private void PictureBoxDx_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button != MouseButtons.Left)
				{
					return;
				}
				bHaveMouse = false;
				if (TraceOn)
				{
					m_WriteTracefile("TAOI mouse up");
				}
				Graphics val = Graphics.FromImage(GravityBMP);
				val.Clear(System.Drawing.Color.Transparent);
				PictureBox1.Image = GravityBMP;
				PictureBox1.Visible = false;
				if (ptLast.X != -1)
				{
					MyDrawReversibleRectangle(ptOriginal, ptLast);
				}
				bool pointsSet = ptOriginal.X != -1 && ptLast.X != -1;
				ptOriginal.X = ptOriginal.X + Display_Panel.HorizontalScroll.Value;
				ptLast.X = ptLast.X + Display_Panel.HorizontalScroll.Value;
				ptOriginal.Y = ptOriginal.Y + Display_Panel.VerticalScroll.Value;
				ptLast.Y = ptLast.Y + Display_Panel.VerticalScroll.Value;
				if (pointsSet && ptLast.X >= 0 && ptLast.Y >= 0 && ptOriginal.X >= 0 && ptOriginal.Y >= 0 && ptLast.X <= PictureBoxDx.Width && ptLast.Y <= PictureBoxDx.Height && ptOriginal.X <= PictureBoxDx.Width && ptOriginal.Y <= PictureBoxDx.Height && ptLast.X + ptLast.Y + ptOriginal.X + ptOriginal.Y > 0)
				{
					if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1)
					{
						AoI_Window aoiWindow = new AoI_Window();
						AoIParams.EnableAoI = true;
						AoIParams.EnableTAoI = true;
						if (Cameras.a_CameraParameters.AOI_X != Cameras.a_CameraParameters.WidthMax || Cameras.a_CameraParameters.AOI_Y != Cameras.a_CameraParameters.HeightMax)
						{
							AoIParams.EnableAoI = false;
						}
						if (TAOI)
						{
							AoIParams.EnableTAoI = false;
						}
						int selX = Math.Min(ptOriginal.X, ptLast.X);
						int selY = Math.Min(ptOriginal.Y, ptLast.Y);
						int selWidth = Math.Abs(ptOriginal.X - ptLast.X);
						int selHeight = Math.Abs(ptOriginal.Y - ptLast.Y);
						if (Zoom != 1f)
						{
							selX = (int)(selX / Zoom);
							selY = (int)(selY / Zoom);
							selWidth = (int)(selWidth / Zoom);
							selHeight = (int)(selHeight / Zoom);
						}
						AoIParams.OffsetX = selX;
						AoIParams.OffsetY = selY;
						AoIParams.Width = selWidth;
						AoIParams.height = selHeight;
						AoIParams.MaxWidth = (int)Cameras.a_CameraParameters.SensorWidth;
						AoIParams.MaxHeight = (int)Cameras.a_CameraParameters.SensorHeight;
						AoIParams.ActualAoIX = (int)Cameras.a_CameraParameters.AoI_PosX;
						AoIParams.ActualAoIY = (int)Cameras.a_CameraParameters.AoI_PosY;
						AoIParams.ActualAoIWidth = (int)Cameras.a_CameraParameters.AOI_X;
						AoIParams.ActualAoIHeight = (int)Cameras.a_CameraParameters.AOI_Y;
						AoIParams.ActualTAoIX = TAIOX;
						AoIParams.ActualTAoIY = TAOIY;
						AoIParams.ActualTAoIWidth = (int)TAOIWidth;
						AoIParams.ActualTAoIHeight = (int)TAOIHeight;
						AoIParams.BinningMode = Binning_Label.Text;
						aoiWindow.AoIParam = AoIParams;
						aoiWindow.ShowDialog();
						AoIParams = aoiWindow.AoIParam;
						if (!AoIParams.IsCancel)
						{
							if (AoIParams.IsTAoI)
							{
								m_TAOI_Reset();
								TAIOX = AoIParams.OffsetX;
								TAOIY = AoIParams.OffsetY;
								TAOIWidth = AoIParams.Width;
								TAOIHeight = AoIParams.height;
								TAOI = true;
								TAOIStride = (int)(Cameras.a_CameraParameters.Width - TAOIWidth);
								TAOMax = TAOIY * Cameras.a_CameraParameters.Width + TAIOX + TAOIHeight * Cameras.a_CameraParameters.Width;
								TAOI_Checkbox.Enabled = true;
								TAOI_Checkbox.Checked = true;
								if (TraceOn)
								{
									m_WriteTracefile("TAOI set : " + TAOIWidth.ToString() + " " + TAOIHeight.ToString() + " Stride : " + TAOIStride.ToString());
								}
							}
							if (AoIParams.IsAoI)
							{
								int offsetX = AoIParams.OffsetX;
								int offsetY = AoIParams.OffsetY;
								int width = AoIParams.Width;
								int height = AoIParams.height;
								m_Disable_Acquisition_Controls();
								if (width % 4 != 0)
								{
									width -= width % 4;
								}
								if (height % 4 != 0)
								{
									height -= height % 4;
								}
								if (Stream_Preview_Checkbox.Checked)
								{
									Stop();
								}
								Thread.Sleep(500);
								Cameras.a_CameraParameters.AoI_PosX = offsetX;
								Cameras.a_CameraParameters.AoI_PosY = offsetY;
								Cameras.a_CameraParameters.AOI_X = width;
								Cameras.a_CameraParameters.AOI_Y = height;
								Cameras.m_Set_AOI_Rectangle();
								Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
								if (Camera_Supplier != "AVT")
								{
									m_InitAcquisitionControls();
								}
								double bandwidth = Math.Round(Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000.0, 2);
								Bandwidth_Label.Text = bandwidth.ToString();
								double frameRate = Math.Round(Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs, 4);
								LimitFPS_Label.Text = String.Format("{0:0.00}", frameRate);
								m_ResizePictureBox();
								m_TAOI_Reset();
								Darkexists = false;
								darkframe_button.Text = "Create dark";
								DarkFrameCount_Label.Text = "disabled";
								Thread.Sleep(500);
								if (Stream_Preview_Checkbox.Checked)
								{
									ContinuousShot();
								}
								if (Camera_Supplier == "AVT")
								{
									m_InitAcquisitionControls();
									BinningX_Trackbar.Enabled = false;
									BinningY_Trackbar.Enabled = false;
								}
								m_enable_Acquisition_Controls();
								if (TraceOn)
								{
									m_WriteTracefile("AOI set Onscreen mode: " + offsetX.ToString() + " " + offsetY.ToString() + " size : " + width.ToString() + " " + height.ToString());
								}
							}
						}
					}
					else
					{
						int dx = Math.Abs(ptOriginal.X - ptLast.X);
						int dy = Math.Abs(ptOriginal.Y - ptLast.Y);
						double distance = Math.Sqrt(dx * dx + dy * dy);
						float zoomFactor = 1f / Zoom;
						double pixelScale = ((Distance_Label.Text != "") ? (float.Parse(PixelSize_Label.Text) * 0.001f * FocalizationDistance / FocalLength - float.Parse(PixelSize_Label.Text) * 0.001) : 1.0);
						Ruler_Label.Text = String.Format("{0:0.00}", distance * pixelScale * zoomFactor);
					}
				}
				ptLast.X = -1;
				ptLast.Y = -1;
				ptOriginal.X = -1;
				ptOriginal.Y = -1;
				if (reticleToolStripMenuItem.Checked)
				{
					m_UpdateReticle();
				}
				return;
			}
			catch (Exception ex)
			{
				ShowException(ex, Cameras.GetLastErrorMessage() + " button up");
			}
		}

		/// <summary>
		/// Same rubber-band update as PictureBox1_MouseMove, with failures reported through
		/// ShowException instead of escaping the event.
		/// </summary>
		private void PictureBoxDx_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left)
				{
					System.Drawing.Point p = new System.Drawing.Point(e.X - Display_Panel.HorizontalScroll.Value, e.Y - Display_Panel.VerticalScroll.Value);
					if (bHaveMouse)
					{
						if (ptLast.X != -1)
						{
							MyDrawReversibleRectangle(ptOriginal, ptLast);
						}
						ptLast = p;
						MyDrawReversibleRectangle(ptOriginal, p);
					}
				}
			}
			catch (Exception ex)
			{
				ShowException(ex, Cameras.GetLastErrorMessage() + " Picturebox mouse move");
			}
		}

		/// <summary>
		/// Each wheel step changes Zoom by Delta/2000, so one 120 notch is 0.06; the change is
		/// applied only if the result stays above 10%, e.g. Zoom 0.15 scrolled down would reach
		/// 0.09 and is left unchanged.
		/// </summary>
		private void PictureBoxDx_MouseWheel(object sender, MouseEventArgs e)
		{
			if (Zoom * 100f + e.Delta / 2000f * 100f > 10f)
			{
				Zoom += e.Delta / 2000f;
			}
			// Labels and zoom menu checks are updated even when the zoom was not changed.
			m_UpdateZoomLabel();
			m_UncheckAllZoomItem();
			if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1)
			{
				m_SetPictureBoxVisibilityAndSize();
				if (TraceOn)
				{
					m_WriteTracefile("Zoom event, PictureBoxes size : " + PictureBox.Width.ToString() + "/" + PictureBox.Height.ToString());
				}
			}
			if (TabControl.SelectedIndex == 2)
			{
				m_SetPictureBoxVisibilityAndSizeGNKViewer();
				GNKBrowser_Trackbar_Scroll(null, null);
			}
		}

		private void PictureBoxDx_MouseHover(object sender, EventArgs e)
		{
			// Takes focus on hover because WinForms delivers wheel events to the focused control,
			// which lets PictureBoxDx_MouseWheel fire.
			PictureBoxDx.Focus();
		}

		private void TAOI_Checkbox_CheckedChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Converts two form-client points to screen coordinates, shifts them by Display_Panel's
		/// location and draws on screen; drawing the same shape twice restores the original pixels,
		/// which is how callers erase it.
		/// </summary>
		private void MyDrawReversibleRectangle(System.Drawing.Point p1, System.Drawing.Point p2)
		{
			System.Drawing.Rectangle rectangle = default(System.Drawing.Rectangle);
			p1 = this.PointToScreen(p1);
			p2 = this.PointToScreen(p2);
			p1.X = p1.X + Display_Panel.Location.X;
			p1.Y = p1.Y + Display_Panel.Location.Y;
			p2.X = p2.X + Display_Panel.Location.X;
			p2.Y = p2.Y + Display_Panel.Location.Y;
			// Builds a rectangle with non-negative width and height whichever corner is first.
			if (p1.X < p2.X)
			{
				rectangle.X = p1.X;
				rectangle.Width = p2.X - p1.X;
			}
			else
			{
				rectangle.X = p2.X;
				rectangle.Width = p1.X - p2.X;
			}
			if (p1.Y < p2.Y)
			{
				rectangle.Y = p1.Y;
				rectangle.Height = p2.Y - p1.Y;
			}
			else
			{
				rectangle.Y = p2.Y;
				rectangle.Height = p1.Y - p2.Y;
			}
			// Tabs 0 and 1 get a thick frame for region selection; other tabs get a line between
			// the unnormalized points for the ruler.
			if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1)
			{
				ControlPaint.DrawReversibleFrame(rectangle, System.Drawing.Color.LightGreen, FrameStyle.Thick);
				return;
			}
			ControlPaint.DrawReversibleLine(p1, p2, System.Drawing.Color.LightGreen);
		}

		/// <summary>
		/// Restores the full-frame AoI at offset 0,0 with WidthMax by HeightMax, stopping the
		/// stream first and pausing 500 ms before and after the change.
		/// </summary>
		private void CancelAoI_Button_Click(object sender, EventArgs e)
		{
			if (Stream_Preview_Checkbox.Checked)
			{
				Stop();
			}
			Thread.Sleep(500);
			Cameras.a_CameraParameters.AoI_PosX = 0L;
			Cameras.a_CameraParameters.AoI_PosY = 0L;
			Cameras.a_CameraParameters.AOI_X = Cameras.a_CameraParameters.WidthMax;
			Cameras.a_CameraParameters.AOI_Y = Cameras.a_CameraParameters.HeightMax;
			// For the supplier tested here streaming restarts before the AoI rectangle is applied
			// and binning is re-enabled; other suppliers restart at the end instead.
			if (Camera_Supplier == "AVT" && Stream_Preview_Checkbox.Checked)
			{
				ContinuousShot();
				BinningY_Trackbar.Enabled = true;
				BinningX_Trackbar.Enabled = true;
			}
			Cameras.m_Set_AOI_Rectangle();
			Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
			// Camera parameters are re-read so the width, height and frame rate used below reflect
			// the restored AoI.
			Cameras.m_GetCameraParameters(CameraSelectedIndex);
			double bandwidth = Math.Round(Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000.0, 2);
			Bandwidth_Label.Text = bandwidth.ToString();
			double frameRate = Math.Round(Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs, 4);
			LimitFPS_Label.Text = String.Format("{0:0.00}", frameRate);
			m_ResizePictureBox();
			// In DirectX mode the picture box sizes and visibility are updated as well.
			if (DirectX)
			{
				m_SetPictureBoxVisibilityAndSize();
			}
			m_TAOI_Reset();
			Darkexists = false;
			darkframe_button.Text = "Create dark";
			DarkFrameCount_Label.Text = "disabled";
			Thread.Sleep(500);
			if (Stream_Preview_Checkbox.Checked && Camera_Supplier != "AVT")
			{
				ContinuousShot();
			}
			if (TraceOn)
			{
				m_WriteTracefile("AOI reset size : " + Cameras.a_CameraParameters.AOI_X.ToString() + " " + Cameras.a_CameraParameters.AOI_Y.ToString());
			}
		}

		private void CancelTAoI_Button_Click(object sender, EventArgs e)
		{
			m_TAOI_Reset();
		}

		/// <summary>
		/// Makes the TAOI cover the whole frame and turns it off: offsets 0, size equal to the
		/// camera Width and Height, stride 0, and TAOMax becomes Height*Width, e.g. 1280*1024 =
		/// 1310720.
		/// </summary>
		private void m_TAOI_Reset()
		{
			TAIOX = 0;
			TAOIY = 0;
			TAOIWidth = Cameras.a_CameraParameters.Width;
			TAOIHeight = Cameras.a_CameraParameters.Height;
			TAOI = false;
			TAOIStride = 0;
			TAOMax = TAOIY * Cameras.a_CameraParameters.Width + TAIOX + TAOIHeight * Cameras.a_CameraParameters.Width;
			TAOI_Checkbox.Checked = false;
			TAOI_Checkbox.Enabled = false;
			// The overlay bitmap is cleared, then the controls are updated through UIThread
			// because this method is called from several handlers.
			Graphics val = Graphics.FromImage(GravityBMP);
			val.Clear(System.Drawing.Color.Transparent);
			this.UIThread(() =>
			{
				// Without DirectX the overlay goes on PictureBox1; with DirectX it is handed to
				// PictureBoxDx; in both cases the reticle is redrawn only when its menu item is
				// checked.
				if (!DirectX)
				{
					PictureBox1.Image = GravityBMP;
					if (!reticleToolStripMenuItem.Checked)
					{
						PictureBox1.Visible = false;
					}
					else
					{
						PictureBox1.Visible = true;
						m_UpdateReticle();
					}
				}
				else
				{
					if (!reticleToolStripMenuItem.Checked)
					{
						PictureBoxDx.DisplayOverlay = false;
					}
					else
					{
						PictureBoxDx.DisplayOverlay = true;
						m_UpdateReticle();
					}
					PictureBoxDx.ImageOverlay = GravityBMP;
				}
			});
			if (TraceOn)
			{
				m_WriteTracefile("TAOI resetted");
			}
		}

		/// <summary>
		/// The GPS window is created and subscribed once; later clicks only make it visible again,
		/// so the handler is never attached twice.
		/// </summary>
		private void GPS_Button_Click(object sender, EventArgs e)
		{
			if (this.GPS == null)
			{
				this.GPS = new GPS_Window(NMEA_GPS_PORT);
				this.GPS.NewPositionAcquired += new EventHandler(OnGPSNewPositionAcquired);
				this.GPS.Show();
				if (TraceOn)
				{
					m_WriteTracefile("GPS window shows");
				}
			}
			else if (!this.GPS.Visible)
			{
				this.GPS.Visible = true;
			}
		}

		/// <summary>
		/// Same behaviour as GPS_Button_Click, reached from the menu.
		/// </summary>
		private void gPSToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.GPS == null)
			{
				this.GPS = new GPS_Window(NMEA_GPS_PORT);
				this.GPS.NewPositionAcquired += new EventHandler(OnGPSNewPositionAcquired);
				this.GPS.Show();
				if (TraceOn)
				{
					m_WriteTracefile("GPS window shows");
				}
			}
			else if (!this.GPS.Visible)
			{
				this.GPS.Visible = true;
			}
		}

		/// <summary>
		/// A value of "0" from the GPS window counts as no fix; GPS_Available follows latitude
		/// only, and altitude is updated separately, keeping its previous value when "0".
		/// </summary>
		private void OnGPSNewPositionAcquired(object sender, EventArgs e)
		{
			if (this.GPS.Latitude != "0")
			{
				Latitude = this.GPS.Latitude;
				// The event can be raised off the UI thread, so label updates are posted with
				// BeginInvoke when InvokeRequired is true.
				if (Latitude_Label.InvokeRequired)
				{
					Label latitude_Label = Latitude_Label;
					MethodInvoker setLatitude = delegate
					{
						Latitude_Label.Text = Latitude;
					};
					latitude_Label.BeginInvoke(setLatitude);
				}
				else
				{
					Latitude_Label.Text = Latitude;
				}
				Longitude = this.GPS.Longitude;
				if (Longitude_Label.InvokeRequired)
				{
					Label longitude_Label = Longitude_Label;
					MethodInvoker setLongitude = delegate
					{
						Longitude_Label.Text = Longitude;
					};
					longitude_Label.BeginInvoke(setLongitude);
				}
				else
				{
					Longitude_Label.Text = Longitude;
				}
				GPS_Available = 1;
			}
			else
			{
				GPS_Available = 0;
			}
			if (this.GPS.Altitude != "0")
			{
				Altitude = this.GPS.Altitude;
				if (Altitude_Label.InvokeRequired)
				{
					Label altitude_Label = Altitude_Label;
					MethodInvoker setAltitude = delegate
					{
						Altitude_Label.Text = Altitude;
					};
					altitude_Label.BeginInvoke(setAltitude);
				}
				else
				{
					Altitude_Label.Text = Altitude;
				}
			}
			if (TraceOn)
			{
				m_WriteTracefile("GPS position acquired event : " + this.GPS.Latitude + " " + this.GPS.Longitude + " " + this.GPS.Altitude);
			}
		}

		/// <summary>
		/// Loads a DCD timing file and, when it covers the currently open GNK recording, writes a
		/// copy whose per-frame timestamps are corrected through Timestamping and then opens that
		/// copy.
		/// </summary>
		private void DCD_Resync_Button_Click(object sender, EventArgs e)
		{
			try
			{
				Timestamp = new Timestamping();
				OpenSTPDialog.DefaultExt = "*.stp";
				OpenSTPDialog.Filter = "stp files (*.stp)|*.stp";
				DialogResult dialogResult = OpenSTPDialog.ShowDialog();
				// A cancelled dialog yields an empty name, which ends the handler without action.
				string fileName = (dialogResult == DialogResult.OK) ? OpenSTPDialog.FileName : "";
				if (fileName != "")
				{
					string errorMessage = "";
					// A false return is fatal and stops here, showing text only if some was given;
					// text with a true return is shown as a non-fatal warning and processing
					// continues.
					if (!Timestamp.m_OpenDCDFile(fileName, ref errorMessage))
					{
						if (errorMessage != "")
						{
							MessageBox.Show(errorMessage, "Fatal Error find in the timing file");
						}
						return;
					}
					if (errorMessage != "")
					{
						MessageBox.Show(errorMessage, "Non fatal Error find in the timing file");
					}
					// The timing file must cover the recording. The first frame must not be before
					// TickStart, and the last frame (index FrameCount - 1) must not be after TickEnd.
					GNK.m_ReadFrameTimeStamp(0);
					bool overlaps = true;
					if (GNK.m_timestamp.Ticks < Timestamp.TickStart)
					{
						overlaps = false;
					}
					GNK.m_ReadFrameTimeStamp(GNK.FrameCount - 1);
					if (GNK.m_timestamp.Ticks > Timestamp.TickEnd)
					{
						overlaps = false;
					}
					if (overlaps)
					{
						Wait_Window frm = new Wait_Window("Duplicating GNK file : " + GNK.FileName);
						frm.Show();
						frm.m_SetLabel = "Duplicating GNK file : " + GNK.FileName;
						this.UseWaitCursor = true;
						// The copy name drops the last four characters of the source name, e.g.
						// "run1.gnk" becomes "run1_Time_Corrected.gnk"; an existing copy is never
						// overwritten.
						if (!File.Exists(GNK.FileName.Substring(0, GNK.FileName.Length - 4) + "_Time_Corrected.gnk"))
						{
							File.Copy(GNK.FileName, GNK.FileName.Substring(0, GNK.FileName.Length - 4) + "_Time_Corrected.gnk");
							frm.m_SetLabel = "Correcting time stamps";
							GNKProgressBar.Visible = true;
							GNKProgressBar.Maximum = GNK.FrameCount;
							GNKProgressBar.Value = 0;
							gnk correctedGnk = new gnk();
							correctedGnk.m_OpenGNKForRewrite(GNK.FileName.Substring(0, GNK.FileName.Length - 4) + "_Time_Corrected.gnk");
							correctedGnk.gnk_Writer.Seek(159L, SeekOrigin.Begin);
							for (int i = 0; i < GNK.FrameCount; i++)
							{
								// The progress bar is updated and DoEvents called only on frames
								// 0, 1000, 2000 and so on, so the window keeps repainting during
								// the long synchronous loop without paying for it each frame.
								if (i % 1000 == 0)
								{
									GNKProgressBar.Value = i;
									Application.DoEvents();
								}
								GNK.m_ReadFrameTimeStamp(i);
								// Each frame's original tick count is mapped to a corrected time
								// and written at the same frame index with the source payload
								// size; the three trailing text fields are written empty.
								DateTime dateTime = Timestamp.m_GetCorrectedTime(GNK.m_timestamp.Ticks);
								correctedGnk.m_WriteTimesstampPos(i, GNK.PayloadSize, dateTime.Day, dateTime.Month, dateTime.Year, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond, dateTime.Ticks, "", "", "");
							}
							this.UseWaitCursor = false;
							correctedGnk.m_CloseWriteFile();
							GNKProgressBar.Visible = false;
							frm.m_SetLabel = "Opening corrected file";
							// NomDeFichier is set to the copy before the source is closed, and
							// OpenGNKFile is then invoked with the same arguments to load the
							// corrected file.
							NomDeFichier = GNK.FileName.Substring(0, GNK.FileName.Length - 4) + "_Time_Corrected.gnk";
							GNK.m_CloseReadFile();
							OpenGNKFile(sender, e);
						}
						else
						{
							MessageBox.Show("File already exists");
						}
						// The wait window is hidden and disposed whether or not the copy was
						// written.
						frm.Hide();
						frm.Dispose();
					}
					else
					{
						MessageBox.Show("File does not overlap with GNK file", "DCD Timing file");
					}
				}
			}
			catch (Exception ex2)
			{
				ShowException(ex2, Cameras.GetLastErrorMessage() + " DCD resync");
			}
		}

		private void BinningX_Trackbar_Scroll(object sender, EventArgs e)
		{
		}

		private void BinningY_Trackbar_Scroll(object sender, EventArgs e)
		{
		}

		public delegate void ClockOptimizationReadyEventHandler();

		internal delegate void m_SaveImage_Delegate(byte[] Rawbuffer, int Width, int Height);
	}
}
