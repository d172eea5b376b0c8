/*
 * Handles mouse input on the image picture boxes of the main window: left-button drags select a
 * region, other buttons place a mark, and the wheel zooms. The drag path is split across three
 * handlers that share ptOriginal, ptLast (-1 meaning "not set") and bHaveMouse. MouseDown stores
 * the start point, MouseMove erases and redraws an XOR rubber band through
 * MyDrawReversibleRectangle, and MouseUp erases it, converts the ends back to picture coordinates
 * and opens AoI_Window. The dialog's answer either sets the software target area (TAOIData) or
 * reprograms the camera AoI, which needs streaming stopped first and restarted afterwards. In
 * alignment mode a single click instead centres a fixed square AoI of AlignmentImageSize on the
 * clicked point.
 */
#define TRACE

using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ASCOM.DeviceInterface;
using ASCOM.DriverAccess;
using IMP = ImageProcessor;
using DISP = DisplayProcessor;
using System.Media;
using PylonC.NET;

namespace SyreMex
{
	public partial class MainWindow : Form 
	{
		#region mouse events

		/// <summary>
		/// Ends a left-button drag on PictureBox1 and turns it into either a target area or a new
		/// camera AoI chosen in AoI_Window, or, in alignment mode, into an AoI centred on the
		/// clicked point; any exception is reported through ShowException with the camera's last
		/// error message.
		/// </summary>
		private void PictureBox1_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left)
				{
					// Normal selection runs only when a camera model is set and no alignment
					// target selection is pending; the alignment branch below handles the other
					// case.
					if (Camera_Model != "" && !AlignementTargetAoIInProgress)
					{
						bHaveMouse = false;
						if (TraceOn) m_WriteTracefile("TAOI mouse up");

						// ptLast stays -1 when the mouse never moved, and then no rubber band is
						// on screen; drawing the same XOR rectangle again erases the one MouseMove
						// left behind.
						if (ptLast.X != -1)
						{
							Point p = new Point(e.X + AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value, e.Y + AOISelectionOffsetY - Display_Panel.VerticalScroll.Value);
							MyDrawReversibleRectangle(ptOriginal, ptLast);
						}
						// pointsSet must be captured before the scroll conversion below, because
						// that conversion turns the -1 markers into ordinary-looking values.
						// Example: a stored X of 60 with AOISelectionOffsetX 10 and horizontal
						// scroll 50 converts to 60 - 10 + 50 = 100.
						bool pointsSet = ptOriginal.X != -1 && ptLast.X != -1;
						// add for Frame scrolling
						ptOriginal.X = ptOriginal.X - AOISelectionOffsetX + Display_Panel.HorizontalScroll.Value;
						ptLast.X = ptLast.X - AOISelectionOffsetX + Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = ptOriginal.Y - AOISelectionOffsetY + Display_Panel.VerticalScroll.Value;
						ptLast.Y = ptLast.Y - AOISelectionOffsetY + Display_Panel.VerticalScroll.Value;


						// to process AoI function, reduce the user selection if out of picture 

						if (pointsSet && (ptLast.X >= 0) && (ptLast.Y >= 0) && (ptOriginal.X >= 0) && (ptOriginal.Y >= 0) && (ptLast.X <= PictureBox.Width) && (ptLast.Y <= PictureBox.Height)
						   && (ptOriginal.X <= PictureBox.Width) && (ptOriginal.Y <= PictureBox.Height) && ((ptLast.X + ptLast.Y + ptOriginal.X + ptOriginal.Y) > 0))
						{
							// Reached only when both converted corners lie inside the picture box
							// and are not all zero. The dialog is offered only on tabs 0 to 2, and
							// the selection is discarded on other tabs.
							if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1 || TabControl.SelectedIndex == 2)
							{
                                AoI_Window AoI_Window = new AoI_Window();
                                AoIParams.EnableAoI = Cameras.a_CameraParameters.AoISupported;
                                AoIParams.EnableTAoI = true;
                                // A camera AoI may only be chosen while the current AoI is within
                                // 8 pixels of the full frame in both directions. Example: AOI_X
                                // 1280 against WidthMax 1288 differs by 8 and still allows it,
                                // while 1270 would not.
                                if (Math.Abs(Cameras.a_CameraParameters.AOI_X - Cameras.a_CameraParameters.WidthMax) > 8 || Math.Abs(Cameras.a_CameraParameters.AOI_Y - Cameras.a_CameraParameters.HeightMax) > 8)
                                {
                                    AoIParams.EnableAoI = false;
                                }
                                // No new target area is offered while one is active or focus mode
                                // is checked.
                                if (TAOIData.TAOI || Focus_Checkbox.Checked)
                                {
                                    AoIParams.EnableTAoI = false;
                                }

                                // The corners may be dragged in any direction, so the top-left
                                // comes from the minimum of each axis and the size from the
                                // absolute difference.
                                int AoIOffsetX = Math.Min(ptOriginal.X, ptLast.X);
								int AoIOffsetY = Math.Min(ptOriginal.Y, ptLast.Y);
								int AoIWidth = Math.Abs(ptOriginal.X - ptLast.X);
								int AoIHeight = Math.Abs(ptOriginal.Y - ptLast.Y);
								// Screen pixels are turned into image pixels by dividing by Zoom
								// and truncating. Example: a 300-pixel drag at Zoom 1.5 becomes
								// 200 image pixels.
								if (Zoom != 1.0F)
								{
									AoIOffsetX = (int)((Int32)(AoIOffsetX / Zoom));
									AoIOffsetY = (int)((Int32)(AoIOffsetY / Zoom));
									AoIWidth = (int)((Int32)(AoIWidth / Zoom));
									AoIHeight = (int)((Int32)(AoIHeight / Zoom));
								}
                                AoIParams.OffsetX = AoIOffsetX;
                                AoIParams.OffsetY = AoIOffsetY;
                                AoIParams.Width = AoIWidth;
                                AoIParams.height = AoIHeight;
                                // The sensor size and the current AoI and target area are passed
                                // in so the dialog can show and check the selection against them.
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

                                AoI_Window.AoIParam = AoIParams;
                                AoI_Window.ShowDialog();
                                // The dialog edits its own AoIParam, so the result is read back
                                // and replaces the form's AoIParams before anything is applied.
                                AoIParams = AoI_Window.AoIParam;
                                if (!AoIParams.IsCancel)
                                {
                                    if (AoIParams.IsTAoI)
                                    {
                                        // first, reset all TAOI area
                                        m_TAOI_Reset();
                                        TAOIData.TAIOX = AoIParams.OffsetX;
                                        TAOIData.TAOIY = AoIParams.OffsetY;
                                        TAOIData.TAOIWidth = AoIParams.Width;
                                        TAOIData.TAOIHeight = AoIParams.height;
                                        TAOIData.TAOI = true;
                                        TAOIData.TAOIHasBeenRedefined = true;
                                        // Stride is the number of pixels in a frame row that lie
                                        // outside the target area. Example: frame width 1280 and
                                        // target width 200 give 1080.
                                        TAOIData.TAOIStride = (int)(Cameras.a_CameraParameters.Width - TAOIData.TAOIWidth);
                                        // TAOMax is a linear pixel index: the start index of the
                                        // area (Y * width + X) plus its height in whole rows.
                                        // Example: Y 100, X 50, height 200, width 1280 gives
                                        // 128000 + 50 + 256000 = 384050.
                                        TAOIData.TAOMax = TAOIData.TAOIY * Cameras.a_CameraParameters.Width + TAOIData.TAIOX + TAOIData.TAOIHeight * Cameras.a_CameraParameters.Width;
                                        // Activate the reticle
                                        m_UpdateReticle();
                                        if (TraceOn) m_WriteTracefile("TAOI set : " + TAOIData.TAOIWidth.ToString() + " " + TAOIData.TAOIHeight.ToString() + " Stride : " + TAOIData.TAOIStride.ToString());

                                    }
                                    if (AoIParams.IsAoI)
                                    {
                                        // Set the PictureBox to the selected AoI
                                        AoIOffsetX = AoIParams.OffsetX;
                                        AoIOffsetY = AoIParams.OffsetY;
                                        AoIWidth = AoIParams.Width;
                                        AoIHeight = AoIParams.height;
                                        // Acquisition controls stay disabled for the whole camera
                                        // reconfiguration and are re-enabled only at the end of
                                        // this branch.
                                        m_Disable_Acquisition_Controls();
                                        // some cameras need multiple of 16 AoI dimension
                                        // this adjust the selected posted to a multiple of 16 (always inferior)
                                        if (AoIWidth % 16 != 0) AoIWidth = AoIWidth - (AoIWidth % 16);
                                        // The same truncation is applied to height and both
                                        // offsets, and it can only shrink or shift the region
                                        // toward the origin. Example: a height of 250 leaves 250 %
                                        // 16 = 10 and becomes 240, and an X offset of 37 becomes
                                        // 32.
                                        if (AoIHeight % 16 != 0) AoIHeight = AoIHeight - (AoIHeight % 16);
                                        if (AoIOffsetX % 16 != 0) AoIOffsetX = AoIOffsetX - (AoIOffsetX % 16);
                                        if (AoIOffsetY % 16 != 0) AoIOffsetY = AoIOffsetY - (AoIOffsetY % 16);

                                        // Streaming is stopped and autoguiding switched off before
                                        // the camera AoI is rewritten, then a 500 ms pause follows
                                        // before the new rectangle is sent.
                                        if (Stream_Preview_Checkbox.Checked)
                                            Stop();
                                        if (Autoguide_checkBox.Checked)
                                            Autoguide_checkBox.Checked = false;
                                        Thread.Sleep(500);

                                        // The mark is cleared because its position referred to the
                                        // previous frame.
                                        MarkX = 0;
                                        MarkY = 0;

                                      
                                        // The rounded values are stored in the camera parameters
                                        // first, because m_Set_AOI_Rectangle and the frame-rate
                                        // update read them from there.
                                        Cameras.a_CameraParameters.AoI_PosX = AoIOffsetX;
                                        Cameras.a_CameraParameters.AoI_PosY = AoIOffsetY;
                                        Cameras.a_CameraParameters.AOI_X = AoIWidth;
                                        Cameras.a_CameraParameters.AOI_Y = AoIHeight;
                                        Cameras.m_Set_AOI_Rectangle();
                                        Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
                                        // For suppliers other than AVT the controls are
                                        // re-initialised before streaming restarts; the AVT branch
                                        // below does it after the restart and also disables
                                        // binning.
                                        if (Camera_Supplier != "AVT")
                                            m_InitAcquisitionControls();                                   // needed to keep the Gain control enabled 
                                        // The label shows the bandwidth divided by one million,
                                        // rounded to two decimals.
                                        Bandwidth_Label.Text = Math.Round(Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000, 2).ToString();
                                        if (SpecialFunction1 == "FireBall")
                                            m_ResetFireballOnAoI();
                                        double actualFramerate = Math.Round(Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs, 4);
                                        // After the frame size changes, the picture box is resized
                                        // and the target area is cleared, since its stride and
                                        // TAOMax were computed from the old frame width.
                                        m_ResizePictureBox();
                                        m_TAOI_Reset();
                                        // A dark frame taken at the previous AoI is dropped, and
                                        // its button and counter are put back into the "create"
                                        // state.
                                        Darkexists = false;
                                        darkframe_button.Text = "Create dark";
                                        DarkFrameCount_Label.Text = "disabled";
                                        Thread.Sleep(500);
                                        // Streaming restarts only if preview was checked; it was
                                        // stopped above under the same condition.
                                        if (Stream_Preview_Checkbox.Checked)
                                            ContinuousShot();

                                        if (Camera_Supplier == "AVT")
                                        {
                                            m_InitAcquisitionControls();                                      // needed to keep the Gain control enabled 
                                            Binning_checkBox.Enabled = false;
                                        }
                                        m_enable_Acquisition_Controls();

                                        // Passes the new AoI size to both processors and clears
                                        // the mark again.
                                        m_AoIHasChanged();
                                        if (TraceOn) m_WriteTracefile("AOI set Onscreen mode: " + AoIOffsetX.ToString() + " " + AoIOffsetY.ToString() + " size : " + AoIWidth.ToString() + " " + AoIHeight.ToString());

                                    }
                                }
 
                            }

						}
						// Both corners go back to the -1 marker so that the next drag starts clean
						// and MouseMove draws nothing stale.
						ptLast.X = -1;
						ptLast.Y = -1;
						ptOriginal.X = -1;
						ptOriginal.Y = -1;

					}
					// The alignment branch uses ptOriginal exactly as MouseDown stored it and
					// accepts the click only if it is at least AlignmentImageSize / 2 from every
					// edge of the current AoI.
					if (AlignementTargetAoIInProgress)
					{
						// to keep the zoomt out to see the star
						if ((ptOriginal.X < AlignmentImageSize / 2) || ((Cameras.a_CameraParameters.AOI_X - ptOriginal.X) < AlignmentImageSize / 2)
							|| (ptOriginal.Y < AlignmentImageSize / 2) || ((Cameras.a_CameraParameters.AOI_Y - ptOriginal.Y) < AlignmentImageSize / 2))
						{
							MessageBox.Show("Center to close from the image border, please center image", "AoI definition error");
						}
						else
						{

						
							// Example: AlignmentImageSize 256 and a click at (500, 300) inside a
							// 1280 x 960 AoI give an AoI at (372, 172) of size 256 x 256.
							int AoIOffsetX = ptOriginal.X - AlignmentImageSize / 2;
							int AoIOffsetY = ptOriginal.Y - AlignmentImageSize / 2;
							int AoIWidth = AlignmentImageSize;
							int AoIHeight = AlignmentImageSize;

							// The camera is reprogrammed in the same order as in the normal AoI
							// path: stop, pause, write the rectangle, update frame rate and
							// bandwidth, resize, reset the target area and dark frame, then
							// restart.
							m_Disable_Acquisition_Controls();
							if (Stream_Preview_Checkbox.Checked)
								Stop();
							Thread.Sleep(500);
							Cameras.a_CameraParameters.AoI_PosX = AoIOffsetX;
							Cameras.a_CameraParameters.AoI_PosY = AoIOffsetY;
							Cameras.a_CameraParameters.AOI_X = AoIWidth;
							Cameras.a_CameraParameters.AOI_Y = AoIHeight;
							Cameras.m_Set_AOI_Rectangle();
							Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
							if (Camera_Supplier != "AVT")
								m_InitAcquisitionControls();                                // needed to keep the Gain control enabled 
							Bandwidth_Label.Text = Math.Round(Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000, 2).ToString();
							double actualFramerate = Math.Round(Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs, 4);
							m_ResizePictureBox();
							m_TAOI_Reset();
							Darkexists = false;
							darkframe_button.Text = "Create dark";
							DarkFrameCount_Label.Text = "disabled";

							// AlignmentModeActive is set before streaming restarts.
							AlignmentModeActive = true;
							Thread.Sleep(500);
							if (Stream_Preview_Checkbox.Checked)
								ContinuousShot();

							if (Camera_Supplier == "AVT")
							{
								m_InitAcquisitionControls();                                // needed to keep the Gain control enabled 
								Binning_checkBox.Enabled = false;
							}
							m_enable_Acquisition_Controls();
                            
							try
							{
								// These three flags end target selection, so later clicks go back
								// to normal selection, and they tell the alignment window that the
								// AoI exists.
								AlignementTargetAoIInProgress = false;					// finished to specify AoI
								AlignementAoIActivated = true;							// The AoI has been defined
								AlignementWindow.AlignmentInProgress = true;			// let know the alignment window the Aoi has been selected
							}
							catch (Exception frameException)
							{
								ShowException(frameException, Cameras.GetLastErrorMessage() + " Picturebox1 mouse down, alignment code");
							}
						}

					}
				}
			}
			catch (Exception frameException)
			{
				// Any failure in the handler is shown to the user together with the camera's last
				// error text rather than being propagated.
				ShowException(frameException, Cameras.GetLastErrorMessage() + " Picturebox1 mouse up");
			}
		}

		/// <summary>
		/// Starts a selection with the left button and places or removes a mark with any other
		/// button.
		/// </summary>
		private void PictureBoxDx_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left)
				{
                    // Left mouse button
					if (Camera_Model != "" && !AlignementTargetAoIInProgress)
					{
						// bHaveMouse lets MouseMove draw the rubber band only between this press
						// and the matching release.
						bHaveMouse = true;

						// Stored positions include AOISelectionOffset and subtract the panel
						// scroll; MouseUp reverses this before using them.
						ptOriginal.X = e.X + AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = e.Y + AOISelectionOffsetY - Display_Panel.VerticalScroll.Value;
						// Resetting ptLast tells MouseMove and MouseUp that nothing has been drawn
						// yet.
						ptLast.X = -1;
						ptLast.Y = -1;
					}
					// In alignment mode only the start point is recorded; MouseUp uses it as the
					// centre of the AoI.
					if (AlignementTargetAoIInProgress)
					{
						ptOriginal.X = e.X + AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = e.Y + AOISelectionOffsetY - Display_Panel.VerticalScroll.Value;
					}

				}
				else
				{
					// A click within 5 pixels of the current mark on both axes removes it.
					// Example: with the mark at (100, 100), a click at (104, 97) clears it. The
					// raw click is compared with the stored values.
					if (Math.Abs(e.X - MarkX) < 6 && Math.Abs(e.Y - MarkY) < 6)
					{
						MarkX = 0;
						MarkY = 0;
					}
					else
					{
						// The scan lines and the mark are stored in image pixels by dividing the
						// click by Zoom. Example: a click at (300, 150) at Zoom 2 gives (150, 75).
						LinescanLine = (int)(e.Y / Zoom);
						Columnscanline = (int)(e.X / Zoom);
						MarkX = (int)(e.X / Zoom);
						MarkY = (int)(e.Y / Zoom);
					}
					// Placing or clearing a mark turns the reticle menu item on and redraws the
					// reticle.
					if (!reticleToolStripMenuItem.Checked)
						reticleToolStripMenuItem.Checked = true;
					m_UpdateReticle();
				}
			}
			catch (Exception frameException)
			{
				ShowException(frameException, Cameras.GetLastErrorMessage() + " Picturebox mouse down");
			}
		}

		/// <summary>
		/// Does the same work as PictureBox1_MouseUp for PictureBoxDx, but bounds are checked
		/// against PictureBoxDx, very short drags are ignored, and the picture box visibility and
		/// size are refreshed after the AoI changes.
		/// </summary>
		private void PictureBoxDx_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left)
				{
					if (Camera_Model != "" && !AlignementTargetAoIInProgress)
					{
						bHaveMouse = false;
						if (TraceOn) m_WriteTracefile("TAOI mouse up");

						if (ptLast.X != -1)
						{
							Point p = new Point(e.X + AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value, e.Y + AOISelectionOffsetY - Display_Panel.VerticalScroll.Value);
							MyDrawReversibleRectangle(ptOriginal, ptLast);
						}
						// pointsSet is taken before the -1 markers are shifted by the scroll
						// conversion that follows.
						bool pointsSet = ptOriginal.X != -1 && ptLast.X != -1;
						// add for Frame scrolling
						ptOriginal.X = ptOriginal.X - AOISelectionOffsetX + Display_Panel.HorizontalScroll.Value;
						ptLast.X = ptLast.X - AOISelectionOffsetX + Display_Panel.HorizontalScroll.Value;
						ptOriginal.Y = ptOriginal.Y - AOISelectionOffsetY + Display_Panel.VerticalScroll.Value;
						ptLast.Y = ptLast.Y - AOISelectionOffsetY + Display_Panel.VerticalScroll.Value;


						// to process AoI function, reduce the user selection if out of picture 

						if (pointsSet && (ptLast.X >= 0) && (ptLast.Y >= 0) && (ptOriginal.X >= 0) && (ptOriginal.Y >= 0) && (ptLast.X <= PictureBoxDx.Width) && (ptLast.Y <= PictureBoxDx.Height)
						   && (ptOriginal.X <= PictureBoxDx.Width) && (ptOriginal.Y <= PictureBoxDx.Height) && ((ptLast.X + ptLast.Y + ptOriginal.X + ptOriginal.Y) > 0)
						   && ((Math.Abs(ptLast.X - ptOriginal.X) + Math.Abs(ptLast.Y - ptOriginal.Y)) > 5))
						{
							// The extra condition above ignores drags whose horizontal plus
							// vertical extent is 5 pixels or less. Example: a 3 x 2 drag sums to 5
							// and opens no dialog.
							if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1 || TabControl.SelectedIndex == 2)
							{
								AoI_Window AoI_Window = new AoI_Window();
								AoIParams.EnableAoI = Cameras.a_CameraParameters.AoISupported;
								AoIParams.EnableTAoI = true;
								// A camera AoI is offered only while the current one is within 8
								// pixels of the full frame; a target area is not offered while one
								// exists or focus mode is on.
								if (Math.Abs(Cameras.a_CameraParameters.AOI_X - Cameras.a_CameraParameters.WidthMax) > 8 || Math.Abs(Cameras.a_CameraParameters.AOI_Y - Cameras.a_CameraParameters.HeightMax) > 8)
								{
									AoIParams.EnableAoI = false;								
								}
								if (TAOIData.TAOI || Focus_Checkbox.Checked)
								{
									AoIParams.EnableTAoI = false;
								}
								int AoIOffsetX = Math.Min(ptOriginal.X, ptLast.X);
								int AoIOffsetY = Math.Min(ptOriginal.Y, ptLast.Y);
								int AoIWidth = Math.Abs(ptOriginal.X - ptLast.X);
								int AoIHeight = Math.Abs(ptOriginal.Y - ptLast.Y);
								// Example: at Zoom 0.5 a 100-pixel drag becomes 200 image pixels,
								// and the result is truncated toward zero.
								if (Zoom != 1.0F)
								{
									AoIOffsetX = (int)((Int32)(AoIOffsetX / Zoom));
									AoIOffsetY = (int)((Int32)(AoIOffsetY / Zoom));
									AoIWidth = (int)((Int32)(AoIWidth / Zoom));
									AoIHeight = (int)((Int32)(AoIHeight / Zoom));
								}
								AoIParams.OffsetX = AoIOffsetX;
								AoIParams.OffsetY = AoIOffsetY;
								AoIParams.Width = AoIWidth;
								AoIParams.height = AoIHeight;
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
								AoI_Window.AoIParam = AoIParams;
								AoI_Window.ShowDialog();
								AoIParams = AoI_Window.AoIParam;
								// A cancelled dialog leaves both the target area and the camera
								// untouched.
								if (!AoIParams.IsCancel)
								{
									if (AoIParams.IsTAoI)
									{
										// first, reset all TAOI area
										m_TAOI_Reset();
										TAOIData.TAIOX = AoIParams.OffsetX;
										TAOIData.TAOIY = AoIParams.OffsetY;
										TAOIData.TAOIWidth = AoIParams.Width;
										TAOIData.TAOIHeight = AoIParams.height;
										TAOIData.TAOI = true;
										TAOIData.TAOIHasBeenRedefined = true;
										// Stride and TAOMax follow from the current frame width.
										// Example: width 640 with a 100 x 50 area at (20, 10)
										// gives stride 540 and TAOMax 6400 + 20 + 32000 = 38420.
										TAOIData.TAOIStride = (int)(Cameras.a_CameraParameters.Width - TAOIData.TAOIWidth);
										TAOIData.TAOMax = TAOIData.TAOIY * Cameras.a_CameraParameters.Width + TAOIData.TAIOX + TAOIData.TAOIHeight * Cameras.a_CameraParameters.Width;
										// Activate the reticle
										m_UpdateReticle();
										if (TraceOn) m_WriteTracefile("TAOI set : " + TAOIData.TAOIWidth.ToString() + " " + TAOIData.TAOIHeight.ToString() + " Stride : " + TAOIData.TAOIStride.ToString());

									}
									if (AoIParams.IsAoI)
									{
										// Set the PictureBox to the selected AoI
										AoIOffsetX = AoIParams.OffsetX;
										AoIOffsetY = AoIParams.OffsetY;
										AoIWidth = AoIParams.Width;
										AoIHeight = AoIParams.height;
										m_Disable_Acquisition_Controls();
										// some cameras need multiple of 16 AoI dimension
										// this adjust the selected posted to a multiple of 16 (always inferior)
										if ((AoIWidth % 16) != 0) AoIWidth = AoIWidth - (AoIWidth % 16);
										// Example: a width of 333 loses 333 % 16 = 13 and becomes
										// 320; offsets are truncated down in the same way.
										if ((AoIHeight % 16) != 0) AoIHeight = AoIHeight - (AoIHeight % 16);
										if ((AoIOffsetX % 16) != 0) AoIOffsetX = AoIOffsetX - (AoIOffsetX % 16);
										if ((AoIOffsetY % 16) != 0) AoIOffsetY = AoIOffsetY - (AoIOffsetY % 16);

										// Streaming and autoguiding must be off before the AoI is
										// written, and the 500 ms pauses surround the
										// reconfiguration.
										if (Stream_Preview_Checkbox.Checked)
											Stop();
										if (Autoguide_checkBox.Checked)
											Autoguide_checkBox.Checked = false;
										Thread.Sleep(500);

										MarkX = 0;
										MarkY = 0;
                                        Cameras.a_CameraParameters.AoI_PosX = AoIOffsetX;
                                        Cameras.a_CameraParameters.AoI_PosY = AoIOffsetY;
                                        Cameras.a_CameraParameters.AOI_X = AoIWidth;
                                        Cameras.a_CameraParameters.AOI_Y = AoIHeight;
										Cameras.m_Set_AOI_Rectangle();
										Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
										if (Camera_Supplier != "AVT")
											m_InitAcquisitionControls();                                   // needed to keep the Gain control enabled 
										Bandwidth_Label.Text = Math.Round(Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000, 2).ToString();
										if (SpecialFunction1 == "FireBall")
											m_ResetFireballOnAoI();
										double actualFramerate = Math.Round(Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs, 4);
										m_ResizePictureBox();
										m_TAOI_Reset();
										Darkexists = false;
										darkframe_button.Text = "Create dark";
										DarkFrameCount_Label.Text = "disabled";
										Thread.Sleep(500);
										if (Stream_Preview_Checkbox.Checked)
											ContinuousShot();

										// Runs after streaming restarts so that the picture box
										// matches the new frame size.
										m_SetPictureBoxVisibilityAndSize();
										if (Camera_Supplier == "AVT")
										{
											m_InitAcquisitionControls();                                    // needed to keep the Gain control enabled 
											Binning_checkBox.Enabled = false;
										}
										m_enable_Acquisition_Controls();

										m_AoIHasChanged();
										if (TraceOn) m_WriteTracefile("AOI set Onscreen mode: " + AoIOffsetX.ToString() + " " + AoIOffsetY.ToString() + " size : " + AoIWidth.ToString() + " " + AoIHeight.ToString());

									}
								}

							}

						}
						// The corners are cleared whether or not a dialog was shown.
						ptLast.X = -1;
						ptLast.Y = -1;
						ptOriginal.X = -1;
						ptOriginal.Y = -1;

					}
					// Same border rule as PictureBox1_MouseUp: the fixed square must fit inside
					// the current AoI around the clicked point.
					if (AlignementTargetAoIInProgress)
					{
						// to keep the zoomt out to see the star
						if ((ptOriginal.X < AlignmentImageSize / 2) || ((Cameras.a_CameraParameters.AOI_X - ptOriginal.X) < AlignmentImageSize / 2)
							|| (ptOriginal.Y < AlignmentImageSize / 2) || ((Cameras.a_CameraParameters.AOI_Y - ptOriginal.Y) < AlignmentImageSize / 2))
						{
							MessageBox.Show("Center to close from the image border, please center image", "AoI definition error");
						}
						else
						{
							// The AoI is the square of side AlignmentImageSize centred on the
							// click.
							int AoIOffsetX = ptOriginal.X - AlignmentImageSize / 2;
							int AoIOffsetY = ptOriginal.Y - AlignmentImageSize / 2;
							int AoIWidth = AlignmentImageSize;
							int AoIHeight = AlignmentImageSize;

							m_Disable_Acquisition_Controls();
							if (Stream_Preview_Checkbox.Checked)
								Stop();
							Thread.Sleep(500);
							// The values are written into the camera parameters before
							// m_Set_AOI_Rectangle, which reads them from there.
							Cameras.a_CameraParameters.AoI_PosX = AoIOffsetX;
							Cameras.a_CameraParameters.AoI_PosY = AoIOffsetY;
							Cameras.a_CameraParameters.AOI_X = AoIWidth;
							Cameras.a_CameraParameters.AOI_Y = AoIHeight;
							Cameras.m_Set_AOI_Rectangle();
							Cameras.m_UpdateResultingFrameRate(CameraSelectedIndex);
							if (Camera_Supplier != "AVT")
								m_InitAcquisitionControls();                                // needed to keep the Gain control enabled 
							Bandwidth_Label.Text = Math.Round(Cameras.m_GetBandwidth(CameraSelectedIndex) / 1000000, 2).ToString();
							double actualFramerate = Math.Round(Cameras.a_CameraParameters.AcquisitionResultingFrameRateAbs, 4);
							m_ResizePictureBox();
							m_TAOI_Reset();
							Darkexists = false;
							darkframe_button.Text = "Create dark";
							DarkFrameCount_Label.Text = "disabled";

							// Alignment mode is marked active before acquisition restarts.
							AlignmentModeActive = true;
							Thread.Sleep(500);
							if (Stream_Preview_Checkbox.Checked)
								ContinuousShot();

							if (Camera_Supplier == "AVT")
							{
								m_InitAcquisitionControls();                                // needed to keep the Gain control enabled 
								Binning_checkBox.Enabled = false;
							}
							m_enable_Acquisition_Controls();
							// Clearing AlignementTargetAoIInProgress returns later clicks to
							// normal selection, and the alignment window is told the AoI is ready.
							try
							{
								AlignementTargetAoIInProgress = false;					// finished to specify AoI
								AlignementAoIActivated = true;							// The AoI has been defined
								AlignementWindow.AlignmentInProgress = true;			// let know the alignment window the Aoi has been selected
							}
							catch (Exception frameException)
							{
								ShowException(frameException, Cameras.GetLastErrorMessage() + " Picturebox1 mouse down, alignment code");
							}

						}

					}
				}
			}
			catch (Exception frameException)
			{
				ShowException(frameException, Cameras.GetLastErrorMessage() + " Picturebox mouse up");
			}
		}

		/// <summary>
		/// Redraws the rubber band while the left button is held during a normal selection.
		/// </summary>
		private void PictureBoxDx_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Button == MouseButtons.Left)
				{
					if (Camera_Model != "" && !AlignementTargetAoIInProgress)
					{
						// p uses the same offset-and-scroll form as MouseDown so that both corners
						// share one coordinate space.
						Point p = new Point(e.X + AOISelectionOffsetX - Display_Panel.HorizontalScroll.Value, e.Y + AOISelectionOffsetY - Display_Panel.VerticalScroll.Value);

						if (bHaveMouse)
						{
							// Redrawing the previous rectangle with XOR erases it; a -1 X means
							// nothing has been drawn yet.
							if (ptLast.X != -1)
							{
								MyDrawReversibleRectangle(ptOriginal, ptLast);
							}
							// The new corner is stored before drawing so that the next move or
							// MouseUp can erase exactly this rectangle.
							ptLast = p;
							MyDrawReversibleRectangle(ptOriginal, p);
						}
					}
				}
			}
			catch (Exception frameException)
			{
				ShowException(frameException, Cameras.GetLastErrorMessage() + " Picturebox mouse move");
			}
		}

		/// <summary>
		/// Changes Zoom in steps of Delta / 2000 and refreshes the display; the three wheel
		/// handlers share the same body.
		/// </summary>
		private void PictureBoxDx_MouseWheel(object sender, MouseEventArgs e)
		{
			// The step is applied only if the new zoom stays above 0.1. Example: one notch (Delta
			// 120) adds 0.06; at Zoom 0.15 a notch down would give 0.09, so Zoom stays 0.15.
			if (((Zoom * 100 + (e.Delta / 2000.0F) * 100)) > 10)
			{
				// Label updates and helper changes below run even when the zoom did not change.
				Zoom = (Zoom + (e.Delta / 2000.0F));

			}
			m_UpdateZoomLabel();
			MosaicHelper_checkBox.Checked = false;
			m_UncheckAllZoomItem();
			MosaicHelper_checkBox.Enabled = true;
			Autocenter_checkBox.Enabled = true;
			// Tabs 0 to 2 resize the picture boxes and log their size; tab 3 resizes and repaints
			// the DirectX box when DirectX is on.
			if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1 || TabControl.SelectedIndex == 2 )
			{
				m_SetPictureBoxVisibilityAndSize();
				if (TraceOn) m_WriteTracefile("Zoom event, PictureBoxes size : " + PictureBox.Width.ToString() + "/" + PictureBox.Height.ToString());
			}
			if (TabControl.SelectedIndex == 3)
			{
				m_SetPictureBoxVisibilityAndSize();
				if (DirectX) PictureBoxDx.Invalidate();
			}
		}

		/// <summary>
		/// Same zoom rule as PictureBoxDx_MouseWheel, with the same 0.1 floor and refresh steps.
		/// </summary>
		private void PictureBox_MouseWheel(object sender, MouseEventArgs e)
		{
			if (((Zoom * 100 + (e.Delta / 2000.0F) * 100)) > 10)
			{
				Zoom = (Zoom + (e.Delta / 2000.0F));

			}
			m_UpdateZoomLabel();
			MosaicHelper_checkBox.Checked = false;
			m_UncheckAllZoomItem();
			MosaicHelper_checkBox.Enabled = true;
			Autocenter_checkBox.Enabled = true;
			if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1 || TabControl.SelectedIndex == 2)
			{
				m_SetPictureBoxVisibilityAndSize();
				if (TraceOn) m_WriteTracefile("Zoom event, PictureBoxes size : " + PictureBox.Width.ToString() + "/" + PictureBox.Height.ToString());
			}
			if (TabControl.SelectedIndex == 3)
			{
				m_SetPictureBoxVisibilityAndSize();
				if (DirectX) PictureBoxDx.Invalidate();
			}
		}

		/// <summary>
		/// Same zoom rule again, for PictureBox1.
		/// </summary>
		private void PictureBox1_MouseWheel(object sender, MouseEventArgs e)
		{
			if (((Zoom * 100 + (e.Delta / 2000.0F) * 100)) > 10)
			{
				Zoom = (Zoom + (e.Delta / 2000.0F));

			}
			m_UpdateZoomLabel();
			MosaicHelper_checkBox.Checked = false;
			m_UncheckAllZoomItem();
			MosaicHelper_checkBox.Enabled = true;
			Autocenter_checkBox.Enabled = true;
			if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1 || TabControl.SelectedIndex == 2)
			{
				m_SetPictureBoxVisibilityAndSize();
				if (TraceOn) m_WriteTracefile("Zoom event, PictureBoxes size : " + PictureBox.Width.ToString() + "/" + PictureBox.Height.ToString());
			}
			if (TabControl.SelectedIndex == 3)
			{
				m_SetPictureBoxVisibilityAndSize();
				if (DirectX) PictureBoxDx.Invalidate();
			}
		}

		/// <summary>
		/// Hovering gives the box keyboard focus, because Windows Forms sends wheel events to the
		/// focused control.
		/// </summary>
		private void PictureBoxDx_MouseHover(object sender, EventArgs e)
		{
			PictureBoxDx.Focus();
		}

		private void PictureBox_MouseHover(object sender, EventArgs e)
		{
			PictureBox.Focus();
		}

		private void PictureBox1_MouseHover(object sender, EventArgs e)
		{
			PictureBox1.Focus();
		}
		#endregion


		#region AoI managment
		/// <summary>
		/// Tells the image and display processors the new AoI size and clears the mark; it is
		/// called after every camera AoI change.
		/// </summary>
		private void m_AoIHasChanged()
		{
			// AOI_X and AOI_Y are cast to int before being passed to both processors.
			imageprocessor.m_NewAoIInSolnovo((int)Cameras.a_CameraParameters.AOI_X, (int)Cameras.a_CameraParameters.AOI_Y);
			displayprocessor.m_NewAoIInSolnovo((int)Cameras.a_CameraParameters.AOI_X, (int)Cameras.a_CameraParameters.AOI_Y);
			MarkX = 0;
			MarkY = 0;
		}
		#endregion

		#region TAOI management
		private void TAOI_Checkbox_CheckedChanged(object sender, EventArgs e)
		{

		}
		#endregion

		#region 	MyDrawReversibleRectangle

		/// <summary>
		/// Draws or erases an XOR rectangle or line on screen between two points; calling it twice
		/// with the same points restores the original pixels, and the mouse handlers rely on this.
		/// </summary>
		private void MyDrawReversibleRectangle(Point p1, Point p2)
		{

			System.Drawing.Rectangle rc = new System.Drawing.Rectangle();

			// ControlPaint draws in screen coordinates, so the points are converted from form
			// client coordinates and then shifted by the panel's location.
			p1 = this.PointToScreen(p1);
			p2 = this.PointToScreen(p2);

			p1.X = p1.X + Display_Panel.Location.X;
			p1.Y = p1.Y + Display_Panel.Location.Y;
			p2.X = p2.X + Display_Panel.Location.X;
			p2.Y = p2.Y + Display_Panel.Location.Y;


			// The rectangle is normalised so its width and height are never negative, whatever the
			// drag direction. Example: (200, 50) to (120, 90) gives X 120, Y 50, width 80, height
			// 40.
			if (p1.X < p2.X)
			{
				rc.X = p1.X;
				rc.Width = p2.X - p1.X;
			}
			else
			{
				rc.X = p2.X;
				rc.Width = p1.X - p2.X;
			}

			if (p1.Y < p2.Y)
			{
				rc.Y = p1.Y;
				rc.Height = p2.Y - p1.Y;
			}
			else
			{
				rc.Y = p2.Y;
				rc.Height = p1.Y - p2.Y;
			}
			// Image tabs 0 to 2 get a thick frame; other tabs get a single line between the
			// points.
			if (TabControl.SelectedIndex == 0 || TabControl.SelectedIndex == 1 || TabControl.SelectedIndex == 2)
				ControlPaint.DrawReversibleFrame(rc, Color.LightGreen, FrameStyle.Thick);
			else
				ControlPaint.DrawReversibleLine(p1, p2, Color.LightGreen);
				
		}
		#endregion
	}
}
