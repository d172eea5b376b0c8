using System;
using System.Drawing;
using System.Windows.Forms;

// Declarations of types that later issues write for real (ASCOM wrappers, file writers, tool
// windows, calculations, plug-ins). They carry only the members MainWindow uses, so that it
// compiles; each body throws until its issue implements it. Nothing on the start / camera /
// preview path reaches them.

namespace SyreMex
{
    static class Calculations
    {
        public static void m_GetBarycentre(MainWindow.TAOIStruct taoi, ImageCam image, int invert, int threshold, int width, ref bool referenceAcquired, ref bool newImage, ref int x, ref int y, ref int referenceX, ref int referenceY) { throw new NotImplementedException(); }
        public static Image m_GetBarycentreForGuiding(MainWindow.TAOIStruct taoi, Bitmap bmp, int invert, int threshold, int width, ref bool referenceAcquired, ref bool newImage, ref int x, ref int y, ref int referenceX, ref int referenceY) { throw new NotImplementedException(); }
        public static void m_ShiftBuffer(byte[] source, ref byte[] dest, int shiftX, int shiftY, int width, int height) { throw new NotImplementedException(); }
        public static byte[] m_ExtractBufferArea(byte[] source, int x, int y, int width, int height, int sensorWidth, int sensorHeight, int aoiWidth) { throw new NotImplementedException(); }
        public static Bitmap m_ExtractFFTBMPFromBMP(Bitmap bmp, int x, int y) { throw new NotImplementedException(); }
        public static void m_PhaseCorrelationShift(Bitmap reference, Bitmap current, ref int dx, ref int dy) { throw new NotImplementedException(); }
        public static double FocusScoreSobel(Bitmap bmp, out Bitmap dest) { throw new NotImplementedException(); }
        public static void GaussianFitFast(double[] x, double[] y, ref double average, ref double sigma) { throw new NotImplementedException(); }
        public static double GaussianLaw(double x, double mean, double sigma) { throw new NotImplementedException(); }
    }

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

    class AscomFilterwheel
    {
        public bool Connected;
        public string LastException;
        public string Choose() { throw new NotImplementedException(); }
        public bool Connection() { throw new NotImplementedException(); }
        public bool Deconnection() { throw new NotImplementedException(); }
        public string[] GetNames() { throw new NotImplementedException(); }
        public int[] GetOffsets() { throw new NotImplementedException(); }
        public short GetPresentPosition() { throw new NotImplementedException(); }
        public string GetPresentPositionName() { throw new NotImplementedException(); }
    }

    class AscomFocuser
    {
        public bool FocuserConnected;
        public bool FocuserAbsolute;
        public int BacklashComp;
        public string LastException;
        public string ChooseFocuser() { throw new NotImplementedException(); }
        public bool ConnectionFocuser() { throw new NotImplementedException(); }
        public bool DeconnectionFocuser() { throw new NotImplementedException(); }
        public bool IsConnectedFocuser() { throw new NotImplementedException(); }
        public int GetFocuserPresentPosition() { throw new NotImplementedException(); }
        public double GetFocusertemp() { throw new NotImplementedException(); }
        public bool MoveFocuserToPositionAbsolute(int position) { throw new NotImplementedException(); }
        public void MoveFocuserToPositionRelative(int steps) { throw new NotImplementedException(); }
    }

    class AscomMount
    {
        public bool MountConnected;
        public bool Connected;
        public string LastException;
        public string ChooseMount() { throw new NotImplementedException(); }
        public bool ConnectionMount() { throw new NotImplementedException(); }
        public bool Deconnectionmount() { throw new NotImplementedException(); }
        public bool HasMountPulseGuide() { throw new NotImplementedException(); }
        public bool IsPulseGuilding() { throw new NotImplementedException(); }
        public void MountMove(int direction, int durationMs) { throw new NotImplementedException(); }
        public void MountSetGuidingSpeed() { throw new NotImplementedException(); }
    }

    class FIFOWaitWindow : Form
    {
        public FIFOWaitWindow() { throw new NotImplementedException(); }
    }

    class FocusChartWindow : Form
    {
        public FocusChartWindow() { throw new NotImplementedException(); }
        public void ChartWindow_Resize(object sender, EventArgs e) { throw new NotImplementedException(); }
        public void m_AddPoint(int position, double score) { throw new NotImplementedException(); }
        public void m_AddPointGaussian(int position, double value) { throw new NotImplementedException(); }
        public void m_Updategraphic() { throw new NotImplementedException(); }
    }

    class CoG_GuidingWindow : Form
    {
        public PictureBox pictureBox;
        public CoG_GuidingWindow() { throw new NotImplementedException(); }
    }

    class PhaseCorrGuiding_Window : Form
    {
        public PictureBox Reference_pictureBox;
        public PictureBox ActualImage_pictureBox;
        public Label DeltaX_label;
        public Label DeltaY_label;
        public PhaseCorrGuiding_Window() { throw new NotImplementedException(); }
    }

    class FocuserJog : Form
    {
        public Timer PosTimer;
        public FocuserJog(MainWindow owner) { throw new NotImplementedException(); }
    }

}

