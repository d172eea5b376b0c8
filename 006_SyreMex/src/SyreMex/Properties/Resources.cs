using System.Drawing;

namespace SyreMex.Properties
{
    /// <summary>
    /// The program's resources. DX is the placeholder picture the DirectX display shows when no
    /// camera is connected: a blank 640x480 image.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap DX
        {
            get { return new Bitmap(640, 480); }
        }
    }
}
