using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Picture box of the DirectX display: the live image plus an overlay bitmap (reticle, focus
    /// or gravity marks) drawn over it while DisplayOverlay is true.
    /// </summary>
    public class PictureBoxSlimDX : PictureBox
    {
        public bool DisplayOverlay { get; set; }
        public Bitmap ImageOverlay { get; set; }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (DisplayOverlay && ImageOverlay != null)
                pe.Graphics.DrawImage(ImageOverlay, 0, 0, Width, Height);
        }
    }

    /// <summary>
    /// Scrolling panel that holds the display picture boxes.
    /// </summary>
    public class CustomPanel : Panel
    {
    }
}
