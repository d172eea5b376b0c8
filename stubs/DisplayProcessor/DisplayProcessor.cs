// Stand-in for the DisplayProcessor plug-in assembly that SyreMex loads to process each displayed frame
// (MainWindow.Declarations.cs, when displayprocessorActive). The real plug-in is outside code that can't be had
// here: this one hands the image back as it got it.
namespace DisplayProcessor
{
    public class ImageCam
    {
        public int Width;
        public int Height;
        public byte[] Buffer;
        public byte[] DisplayBuffer;
        public bool Color;
        public byte[] Rawbuffer;
        public string Day, Month, Year, Hour, Minute, Second, Millisecond, Ticks;

        public ImageCam(int width, int height, byte[] buffer, byte[] displayBuffer, bool color, byte[] rawbuffer,
            string day, string month, string year, string hour, string minute, string second, string millisecond, string ticks)
        {
            Width = width; Height = height; Buffer = buffer; DisplayBuffer = displayBuffer; Color = color; Rawbuffer = rawbuffer;
            Day = day; Month = month; Year = year; Hour = hour; Minute = minute; Second = second; Millisecond = millisecond; Ticks = ticks;
        }
    }

    public class DisplayProcessing
    {
        public string ImageFormat;

        public void m_ProcessImage(ref ImageCam image) { }

        public void m_NewAoIInSolnovo(int width, int height) { }
    }
}
