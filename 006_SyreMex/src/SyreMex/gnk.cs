using System;
using System.IO;
using System.Text;

namespace SyreMex
{
    /// <summary>
    /// SyreMex's own frame-sequence file (FileName + ".gnk"), little-endian:
    /// "GNK " | Int32 frame count | Int32 bytes per frame | Int32 width | Int32 height |
    /// string pixel format (BinaryWriter length-prefixed) | bool flag | Int32 value |
    /// Int32 focalization distance | float pixel size | Int32 focal length,
    /// then per frame: Int64 ticks | byte source | the frame bytes.
    /// The file is created on the first frame and named from that frame's date and time; the count
    /// is written on close. The date parts and ticks passed per frame are the same instant, so the
    /// ticks hold the timestamp.
    /// </summary>
    public class gnk
    {
        public string FileName;

        private long Width, Height;
        private string PixelFormat, Directory;
        private bool Flag;
        private int Value, FocalizationDistance, FocalLength;
        private float PixelSize;
        private BinaryWriter GNK_Writer;
        private int count;

        public void m_SetParameters(long width, long height, string pixelFormat, string directory, bool flag, int value, int focalizationDistance, float pixelSize, int focalLength)
        {
            Width = width; Height = height; PixelFormat = pixelFormat; Directory = directory;
            Flag = flag; Value = value; FocalizationDistance = focalizationDistance; PixelSize = pixelSize; FocalLength = focalLength;
        }

        public void m_WriteFrame(byte[] buffer, byte source, string day, string month, string year, string hour, string minute, string second, string millisecond, string ticks, string latitude, string longitude, string altitude)
        {
            if (count == 0)
            {
                FileName = Directory + "\\" + year + "-" + month + "-" + day + "_T_" + hour + "-" + minute + "-" + second + "-" + millisecond;
                GNK_Writer = new BinaryWriter(new FileStream(FileName + ".gnk", FileMode.Create, FileAccess.Write, FileShare.Read, 256 * 1024), Encoding.ASCII);
                GNK_Writer.Write(Encoding.ASCII.GetBytes("GNK "));
                GNK_Writer.Write(0);
                GNK_Writer.Write(buffer.Length);
                GNK_Writer.Write((int)Width);
                GNK_Writer.Write((int)Height);
                GNK_Writer.Write(PixelFormat);
                GNK_Writer.Write(Flag);
                GNK_Writer.Write(Value);
                GNK_Writer.Write(FocalizationDistance);
                GNK_Writer.Write(PixelSize);
                GNK_Writer.Write(FocalLength);
            }
            GNK_Writer.Write(Int64.Parse(ticks));
            GNK_Writer.Write(source);
            GNK_Writer.Write(buffer);
            count++;
        }

        public void m_CloseWriteFile()
        {
            GNK_Writer.Seek(4, SeekOrigin.Begin);
            GNK_Writer.Write(count);
            GNK_Writer.Close();
        }
    }
}
