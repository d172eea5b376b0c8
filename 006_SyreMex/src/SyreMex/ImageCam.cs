namespace SyreMex
{
    /// <summary>
    /// One frame as the camera drivers hand it to the main window: size, the 8-bit (or
    /// converted) pixels, the raw sensor bytes when they differ, whether it is colour, and the
    /// time stamp of the end of exposure split into text parts (Ticks as a number in text).
    /// </summary>
    public class ImageCam
    {
        public int Width;
        public int Height;
        public byte[] Buffer;
        public byte[] DisplayBuffer;
        public bool Color;
        public byte[] Rawbuffer;
        public string Day;
        public string Month;
        public string Year;
        public string Hour;
        public string Minute;
        public string Second;
        public string Millisecond;
        public string Ticks;
        /// <summary>Frame counter within a grab session.</summary>
        public long Number;
        public bool HasBeenStabilized;

        public ImageCam(int width, int height, byte[] buffer, byte[] displayBuffer, bool color, byte[] rawbuffer,
            string day, string month, string year, string hour, string minute, string second, string millisecond, string ticks)
        {
            Width = width;
            Height = height;
            Buffer = buffer;
            DisplayBuffer = displayBuffer;
            Color = color;
            Rawbuffer = rawbuffer;
            Day = day;
            Month = month;
            Year = year;
            Hour = hour;
            Minute = minute;
            Second = second;
            Millisecond = millisecond;
            Ticks = ticks;
        }
    }
}
