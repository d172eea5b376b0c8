using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Optical alignment window (main window field AlignementWindow): the display thread hands it
    /// a square crop centred on the star (Alignment128buffer, 8-bit) while ImageReady is false;
    /// it shows the crop enlarged with a circle of the expected PSF diameter (PSFGreen pixels).
    /// Its buttons ask the display thread to recenter on the star or to save the camera settings.
    /// </summary>
    public partial class AlignmentWindow : Form
    {
        public byte[] Alignment128buffer;
        public bool AlignmentInProgress;
        public bool ImageReady;
        public bool RecenterRequest;
        public bool SaveCameraConfRequested;
        public bool Skip;
        public float DigitalSampling;
        public float PSFGreen;

        public AlignmentWindow()
        {
            InitializeComponent();
        }

        private void Recenter_Button_Click(object sender, EventArgs e)
        {
            RecenterRequest = true;
        }

        private void SaveConf_Button_Click(object sender, EventArgs e)
        {
            SaveCameraConfRequested = true;
        }

        /// <summary>PSF size and sampling changed (ephemeris/optics): shown under the image.</summary>
        public void m_InitPSFGraph()
        {
            string text = "PSF : " + string.Format("{0:0.0}", PSFGreen) + " px, sampling : " + string.Format("{0:0.00}", DigitalSampling) + "\"/px";
            if (IsHandleCreated) BeginInvoke((MethodInvoker)delegate () { PSF_Label.Text = text; });
        }

        /// <summary>
        /// Takes the crop in Alignment128buffer (called from the display thread); no further crop is
        /// sent (ImageReady) until it is on screen. A crop marked Skip (just recentred) is dropped.
        /// </summary>
        public void m_DisplayStoreCenteredImage()
        {
            byte[] buffer = Alignment128buffer;
            if (Skip || buffer == null || !IsHandleCreated) return;
            int size = (int)Math.Sqrt(buffer.Length);
            Bitmap bmp = new Bitmap(size, size, PixelFormat.Format24bppRgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, size, size), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[data.Stride];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    byte v = buffer[y * size + x];
                    row[3 * x] = v; row[3 * x + 1] = v; row[3 * x + 2] = v;
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
            }
            bmp.UnlockBits(data);
            if (PSFGreen > 0)
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.DrawEllipse(Pens.LimeGreen, (size - PSFGreen) / 2f, (size - PSFGreen) / 2f, PSFGreen, PSFGreen);
                }
            }
            ImageReady = true;
            BeginInvoke((MethodInvoker)delegate ()
            {
                Image old = Centered_pictureBox.Image;
                Centered_pictureBox.Image = bmp;
                if (old != null) old.Dispose();
                if (AlignmentInProgress && PSFGreen <= 0) PSF_Label.Text = "Alignment in progress";
                ImageReady = false;
            });
        }
    }
}
