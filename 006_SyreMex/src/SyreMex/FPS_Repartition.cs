/*
 * Draws two line graphs into a bitmap for the form's picture box, frames per second in blue and
 * lost frames in red, and writes each series' peak into a label. All drawing happens once in the
 * constructor, from the two arrays and the sample count the caller passes.
 */
using System.Drawing;
using System.Windows.Forms;


namespace SyreMex
{
    public partial class FPS_Repartition : Form
    {
        public FPS_Repartition(int[] FPSArray, int[] LostFPSArray, int count)
        {
            this.InitializeComponent();

            int lastX = 0;
            int lastY = 0;

            // find the maximum global FPS
            int MaxFPS = 1;
            int LostFPS = 0;

            // Create graph 
            Bitmap RepartitionBitmap = new Bitmap(this.FPS_pictureBox.Width, this.FPS_pictureBox.Height);


            Pen pen1 = new Pen(Color.Blue, 2);
            Pen pen2 = new Pen(Color.Red, 2);

            Graphics g = Graphics.FromImage(RepartitionBitmap);

            Rectangle Rec = new Rectangle(0, 0, this.FPS_pictureBox.Width, this.FPS_pictureBox.Height);
            SolidBrush brushFPS = new SolidBrush(Color.LightGray);

            g.Clear(Color.LightGray);

            // Both arrays must hold at least count entries; the lost series is scaled by MaxFPS
            // too, so both curves share one vertical axis.
            for (int i = 0; i < count; i++)
            {
                if (FPSArray[i] > MaxFPS) MaxFPS = FPSArray[i];
                if (LostFPSArray[i] > LostFPS) LostFPS = LostFPSArray[i];
            }

            for (int i = 0; i < count; i++)
            {
                // Each segment joins sample i to the previous one, and since lastX and lastY start
                // at 0 the first segment rises from the bottom-left corner. Example: width 400,
                // count 100, MaxFPS 50, value 25 gives x = 4*i and y = 100 - 2*25 = 50.
                g.DrawLine(pen1, ((float)this.FPS_pictureBox.Width / count) * i, this.FPS_pictureBox.Height - ((float)this.FPS_pictureBox.Height / MaxFPS) * FPSArray[i], ((float)this.FPS_pictureBox.Width / count) * lastX, this.FPS_pictureBox.Height - ((float)this.FPS_pictureBox.Height / MaxFPS) * lastY);
                lastX = i;
                lastY = FPSArray[i];
            }

            // Drops the curve from its last point to the bottom-right corner.
            g.DrawLine(pen1, this.FPS_pictureBox.Width, this.FPS_pictureBox.Height, ((float)this.FPS_pictureBox.Width / count) * lastX, this.FPS_pictureBox.Height - ((float)this.FPS_pictureBox.Height / MaxFPS) * lastY);

            // Reset so the red curve also starts at the bottom-left corner.
            lastX = 0;
            lastY = 0;
            for (int i = 0; i < count; i++)
            {
                g.DrawLine(pen2, ((float)this.FPS_pictureBox.Width / count) * i, this.FPS_pictureBox.Height - ((float)this.FPS_pictureBox.Height / MaxFPS) * LostFPSArray[i], ((float)this.FPS_pictureBox.Width / count) * lastX, this.FPS_pictureBox.Height - ((float)this.FPS_pictureBox.Height / MaxFPS) * lastY);
                lastX = i;
                lastY = LostFPSArray[i];
            }

            g.DrawLine(pen2, this.FPS_pictureBox.Width, this.FPS_pictureBox.Height, ((float)this.FPS_pictureBox.Width / count) * lastX, this.FPS_pictureBox.Height - ((float)this.FPS_pictureBox.Height / MaxFPS) * lastY);

            this.FPS_pictureBox.Image = RepartitionBitmap;

            this.MaxFPS_Label.Text = MaxFPS.ToString();

            this.FPSLost_Label.Text = LostFPS.ToString();

        }

        

    }
}
