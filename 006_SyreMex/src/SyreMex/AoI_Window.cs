/*
 * A dialog for choosing a rectangle on a camera sensor. The caller fills AoIParam, shows the form
 * and reads AoIParam back after it closes. When shown, the form copies the values into text boxes,
 * sizes the picture box to the sensor's aspect ratio and draws the layout. Key presses in the four
 * text boxes let only digits and control keys through. Leaving a box checks the value against the
 * sensor size, stores it in AoIParam, redraws the layout and rewrites the boxes. Each of the three
 * buttons sets one of IsAoI, IsTAoI and IsCancel and clears the other two before closing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;
namespace SyreMex
{
    public partial class AoI_Window : Form
    {
        /// <summary>
        /// Shared by every handler and by the caller. Parameters is a struct, so reading this field
        /// from outside gives a copy.
        /// </summary>
        public Parameters AoIParam;
        /// <summary>
        /// Set twice in AoI_Window_Shown: first as the height-to-width ratio, then as picture-box
        /// pixels per sensor pixel. m_Update_Layout relies on the second value.
        /// </summary>
        private float ratio;
        private Bitmap LayoutBMP;
        /// <summary>
        /// The drawing treats OffsetX/OffsetY and ActualTAoIX/ActualTAoIY as offsets from the
        /// ActualAoI origin.
        /// </summary>
        public struct Parameters
        {
            public int OffsetX;
            public int OffsetY;
            public int Width;
            public int height;
            public bool IsAoI;
            public bool IsTAoI;
            public bool IsCancel;
            public bool EnableAoI;
            public bool EnableTAoI;
            public int MaxWidth;
            public int MaxHeight;
            public int ActualAoIX;
            public int ActualAoIY;
            public int ActualAoIWidth;
            public int ActualAoIHeight;
            public int ActualTAoIX;
            public int ActualTAoIY;
            public int ActualTAoIWidth;
            public int ActualTAoIHeight;
            public string BinningMode;

        }

        public AoI_Window()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exactly one of the three result flags is left true for the caller to check.
        /// </summary>
        private void AoI_Button_Click(object sender, EventArgs e)
        {
            AoIParam.IsCancel = false;
            AoIParam.IsTAoI = false;
            AoIParam.IsAoI = true;
            this.Close();
        }

        private void AoI_Window_Shown(object sender, EventArgs e)
        {
            OffsetX_Label.Text = AoIParam.OffsetX.ToString();
            OffsetY_Label.Text = AoIParam.OffsetY.ToString();
            Width_Label.Text = AoIParam.Width.ToString();
            Height_Label.Text= AoIParam.height.ToString();
            SensorSize_Label.Text = AoIParam.MaxWidth.ToString() + " x " + AoIParam.MaxHeight.ToString();
            Binning_Label.Text = AoIParam.BinningMode;

            // Buttons are only ever disabled here, never enabled again.
            if (AoIParam.EnableTAoI == false)
            {
                TAOI_Button.Enabled = false;
            }

            if (AoIParam.EnableAoI == false)
            {
                AoI_Button.Enabled = false;
            }
            // With MaxWidth 2048, MaxHeight 1024 and a 256-pixel-wide picture box, ratio is 0.5
            // and the box height becomes 128.
            ratio = (float)AoIParam.MaxHeight / (float)AoIParam.MaxWidth;
            SensorLayout_Picturebox.Height = (int)Math.Round(SensorLayout_Picturebox.Width*ratio);

            // Same example: 256 / 2048 gives a scale of 0.125 sensor-to-screen.
            ratio = (float)SensorLayout_Picturebox.Width / (float)AoIParam.MaxWidth;
            m_Update_Layout();
        }
        /// <summary>
        /// Builds a new bitmap on every call, paints it black, then draws three layers in order:
        /// the red actual AoI, the blue TAoI and a white outline of the current selection. Later
        /// layers cover earlier ones.
        /// </summary>
        private void m_Update_Layout()
        {
            
            LayoutBMP = new Bitmap(SensorLayout_Picturebox.Width, SensorLayout_Picturebox.Height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(LayoutBMP);
            g.Clear(System.Drawing.Color.Transparent);
            System.Drawing.Brush bkg = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            g.FillRectangle(bkg, 0, 0, SensorLayout_Picturebox.Width, SensorLayout_Picturebox.Height);


           //AoI Red Block
            System.Drawing.Brush Redaoi = new System.Drawing.SolidBrush(System.Drawing.Color.Red);
            // All coordinates are multiplied by ratio as floats, so a 1024-wide AoI at scale 0.125
            // draws 128 pixels wide.
            g.FillRectangle(Redaoi, AoIParam.ActualAoIX * ratio, AoIParam.ActualAoIY * ratio, AoIParam.ActualAoIWidth * ratio, AoIParam.ActualAoIHeight * ratio);

            //Blue TAoI Block
            System.Drawing.Brush Blueaoi = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);
            // TAoI coordinates are measured from the AoI origin, so the AoI position is added
            // before scaling.
            g.FillRectangle(Blueaoi, AoIParam.ActualTAoIX * ratio +AoIParam.ActualAoIX*ratio, AoIParam.ActualTAoIY * ratio +AoIParam.ActualAoIY * ratio, AoIParam.ActualTAoIWidth * ratio, AoIParam.ActualTAoIHeight * ratio);
            
           //White selected TAoI Block
            System.Drawing.Pen percentboxblock = new System.Drawing.Pen(System.Drawing.Color.White, 2);
            // The selection is also placed relative to the AoI origin. A 2-pixel pen keeps the
            // outline visible at small scales.
            g.DrawRectangle(percentboxblock, AoIParam.OffsetX * ratio+AoIParam.ActualAoIX * ratio, AoIParam.OffsetY * ratio+ AoIParam.ActualAoIY * ratio, AoIParam.Width * ratio, AoIParam.height * ratio);

            g.DrawImage(LayoutBMP, 0, 0 , SensorLayout_Picturebox.Width, SensorLayout_Picturebox.Height);
            g.Dispose();

           
            SensorLayout_Picturebox.Image = LayoutBMP;
        }

        private void Cancel_button_Click(object sender, EventArgs e)
        {
            AoIParam.IsCancel = true;
            AoIParam.IsTAoI = false;
            AoIParam.IsAoI = false;
            this.Close();
        }

        private void TAOI_Button_Click(object sender, EventArgs e)
        {
            AoIParam.IsCancel = false;
            AoIParam.IsTAoI = true;
            AoIParam.IsAoI = false;
            this.Close();
        }

        /// <summary>
        /// Tests only the single typed character. Digits pass, and so do control characters such as
        /// Backspace. Any other key is swallowed by setting Handled.
        /// </summary>
        private void OffsetX_Label_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+")) //testing to make sure that it is a Number
            {
                if (!Char.IsControl(e.KeyChar))
                {
                    // Stop the character from being entered into the control since it is non-numerical.
                    e.Handled = true;
                }
            }
        }

        private void OffsetY_Label_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+"))
            {
                if (!Char.IsControl(e.KeyChar))
                {
                    // Stop the character from being entered into the control since it is non-numerical.
                    e.Handled = true;
                }
            }
        }

        private void Width_Label_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+"))
            {
                if (!Char.IsControl(e.KeyChar))
                {
                    // Stop the character from being entered into the control since it is non-numerical.
                    e.Handled = true;
                }
            }
        }

        private void Height_Label_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Regex.IsMatch(e.KeyChar.ToString(), @"\d+"))
            {
                if (!Char.IsControl(e.KeyChar))
                {
                    // Stop the character from being entered into the control since it is non-numerical.
                    e.Handled = true;
                }
            }
        }

       
        /// <summary>
        /// Writes the stored, possibly corrected values back so the boxes show what AoIParam
        /// actually holds. DoEvents lets pending window messages run right away.
        /// </summary>
        private void m_UpdateAoIFields()
        {
            OffsetX_Label.Text = AoIParam.OffsetX.ToString();
            OffsetY_Label.Text = AoIParam.OffsetY.ToString();
            Width_Label.Text = AoIParam.Width.ToString();
            Height_Label.Text = AoIParam.height.ToString();
            Application.DoEvents();
        }
        /// <summary>
        /// Leaving the box runs three steps in order: correct the text, store the offset, then
        /// redraw and refresh the boxes.
        /// </summary>
        private void OffsetX_Label_LostFocus(object sender, EventArgs e)
        {
            int parsedX;
            // Text that is not an int, including values too large for int, and negative numbers
            // become 0.
            if (!int.TryParse(OffsetX_Label.Text, out parsedX) || parsedX < 0)
            {
                OffsetX_Label.Text = "0";
            }
            AoIParam.OffsetX = int.Parse(OffsetX_Label.Text);
            // An offset that would push the selection past the sensor edge is reset to 0, not
            // clamped. With MaxWidth 2048 and Width 1024, typing 1500 gives 2524 > 2048, so
            // OffsetX becomes 0.
            if (uint.Parse(OffsetX_Label.Text) < 0 || uint.Parse(OffsetX_Label.Text) > AoIParam.MaxWidth || uint.Parse(Width_Label.Text) + AoIParam.OffsetX > AoIParam.MaxWidth)
            {
                AoIParam.OffsetX = 0;
            }
            else
            {
                AoIParam.OffsetX = int.Parse(OffsetX_Label.Text);
            }
            m_Update_Layout();
            m_UpdateAoIFields();
        }

        /// <summary>
        /// Mirrors the X handler, using MaxHeight and the height box.
        /// </summary>
        private void OffsetY_Label_LostFocus(object sender, EventArgs e)
        {
            int parsedY;
            if (!int.TryParse(OffsetY_Label.Text, out parsedY) || parsedY < 0)
            {
                OffsetY_Label.Text = "0";
            }
            AoIParam.OffsetY = int.Parse(OffsetY_Label.Text);
            if (uint.Parse(OffsetY_Label.Text) < 0 || uint.Parse(OffsetY_Label.Text) > AoIParam.MaxHeight || uint.Parse(Height_Label.Text) + AoIParam.OffsetY > AoIParam.MaxHeight)
            {
                AoIParam.OffsetY = 0;
            }
            else 
            {
                AoIParam.OffsetY = int.Parse(OffsetY_Label.Text);
            }
            m_Update_Layout();
            m_UpdateAoIFields();
        }

        private void Width_Label_LostFocus(object sender, EventArgs e)
        {

            uint parsedWidth;
            // Unlike the offset handlers, a bad or oversized width is clamped to the space left
            // after the offset. With MaxWidth 2048 and OffsetX 512, typing 1600 gives 2112 > 2048,
            // so the width becomes 1536.
            if (!uint.TryParse(Width_Label.Text, out parsedWidth) || parsedWidth < 0 || parsedWidth > AoIParam.MaxWidth || parsedWidth + AoIParam.OffsetX >AoIParam.MaxWidth)
            {
                Width_Label.Text = (AoIParam.MaxWidth - AoIParam.OffsetX).ToString();
            }
           
            AoIParam.Width = int.Parse(Width_Label.Text);
            m_Update_Layout();
            m_UpdateAoIFields();
        }

        private void Height_Label_LostFocus(object sender, EventArgs e)
        {
            uint parsedHeight;
            // Same rule as the width: too tall or unparsable becomes MaxHeight minus OffsetY.
            if (!uint.TryParse(Height_Label.Text, out parsedHeight) || parsedHeight < 0 || parsedHeight > AoIParam.MaxHeight || parsedHeight + AoIParam.OffsetY > AoIParam.MaxHeight)
            {
                Height_Label.Text = (AoIParam.MaxHeight - AoIParam.OffsetY).ToString();
            }
            
            AoIParam.height = int.Parse(Height_Label.Text);
            
            // Redraw before rewriting the boxes, following the same order as the other LostFocus
            // handlers.
            m_Update_Layout();
            m_UpdateAoIFields();
        }

        
    }
}
