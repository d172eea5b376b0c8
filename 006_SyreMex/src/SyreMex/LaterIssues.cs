using System;
using System.Drawing;
using System.Windows.Forms;

// Declarations of types that later issues write for real (file writers, the FIFO wait
// window). They carry only the members MainWindow uses, so that it
// compiles; each body throws until its issue implements it. Nothing on the start / camera /
// preview path reaches them.

namespace SyreMex
{
    class gnk
    {
        public string FileName;
        public gnk() { throw new NotImplementedException(); }
        public void m_SetParameters(long width, long height, string pixelFormat, string directory, bool flag, int value, int focalizationDistance, float pixelSize, int focalLength) { throw new NotImplementedException(); }
        public void m_WriteFrame(byte[] buffer, byte source, string day, string month, string year, string hour, string minute, string second, string millisecond, string ticks, string latitude, string longitude, string altitude) { throw new NotImplementedException(); }
        public void m_CloseWriteFile() { throw new NotImplementedException(); }
    }

    class SER
    {
        public struct FSER_Header
        {
            public uint ColorID;
            public string Observer;
            public string Instrument;
            public string Telescope;
        }
        public FSER_Header Header;
        public string FileName;
        public string FilterName;
        public string FilePrefix;
        public bool Is_Flat;
        public bool Is_Offset;
        public bool UseWin32;
        public bool IsUTC;
        public SER() { throw new NotImplementedException(); }
        public void m_SetParameters(long width, long height, string pixel_depth, string directory) { throw new NotImplementedException(); }
        public void m_WriteFrame(byte[] buffer, byte source, string Day, string Month, string Year, string Hour, string Minute, string Second, string Millisecond, string Ticks, string latitude, string longitude, string altitude) { throw new NotImplementedException(); }
        public void m_CloseWriteFile() { throw new NotImplementedException(); }
    }

    class AviWriter
    {
        public AviWriter(string fileName, int width, int height, double frameRate) { throw new NotImplementedException(); }
        public void AddFrame(Bitmap frame) { throw new NotImplementedException(); }
        public void AddFrameY800(Bitmap frame) { throw new NotImplementedException(); }
        public void Close() { throw new NotImplementedException(); }
    }

    class FIFOWaitWindow : Form
    {
        public FIFOWaitWindow() { throw new NotImplementedException(); }
    }

}

