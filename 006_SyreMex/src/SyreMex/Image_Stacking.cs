using System;

namespace SyreMex
{
    /// <summary>
    /// Stacking of the live frames: m_StackingStoreImage keeps copies of the frames until the
    /// stack holds its size (StackFull); m_StackingStackImages averages them, pixel by pixel, into
    /// a new frame carrying the time stamp of the last one; m_StackingFlushArray empties the stack.
    /// The 8-bit Buffer is averaged byte by byte; a Rawbuffer of two bytes per pixel as 16-bit
    /// little-endian values, any other Rawbuffer byte by byte.
    /// </summary>
    public class Image_Stacking
    {
        private ImageCam[] Stack;
        public int IndexPosition;
        public bool StackFull;
        public bool ImageIsStacked;

        public Image_Stacking(int stackSize)
        {
            Stack = new ImageCam[stackSize];
        }

        public void m_StackingStoreImage(ImageCam image)
        {
            if (StackFull) return;
            Stack[IndexPosition] = ReflectionCloner.DeepFieldClone(image);
            IndexPosition++;
            StackFull = IndexPosition == Stack.Length;
        }

        public ImageCam m_StackingStackImages()
        {
            ImageCam last = Stack[IndexPosition - 1];
            ImageCam result = new ImageCam(last.Width, last.Height, null, null, last.Color, null,
                last.Day, last.Month, last.Year, last.Hour, last.Minute, last.Second, last.Millisecond, last.Ticks);
            result.Number = last.Number;
            if (last.Buffer != null) result.Buffer = m_Average8(false, last.Buffer.Length);
            if (last.Rawbuffer != null)
            {
                if (last.Rawbuffer.Length == 2 * last.Width * last.Height) result.Rawbuffer = m_Average16(last.Rawbuffer.Length);
                else result.Rawbuffer = m_Average8(true, last.Rawbuffer.Length);
            }
            ImageIsStacked = true;
            return result;
        }

        public void m_StackingFlushArray()
        {
            Array.Clear(Stack, 0, Stack.Length);
            IndexPosition = 0;
            StackFull = false;
        }

        /// <summary>Byte by byte average of the frames' Rawbuffer (raw) or Buffer.</summary>
        private byte[] m_Average8(bool raw, int length)
        {
            int[] sum = new int[length];
            for (int i = 0; i < IndexPosition; i++)
            {
                byte[] b = raw ? Stack[i].Rawbuffer : Stack[i].Buffer;
                for (int j = 0; j < length; j++) sum[j] += b[j];
            }
            byte[] result = new byte[length];
            for (int j = 0; j < length; j++) result[j] = (byte)Math.Round((double)sum[j] / IndexPosition);
            return result;
        }

        private byte[] m_Average16(int length)
        {
            long[] sum = new long[length / 2];
            for (int i = 0; i < IndexPosition; i++)
            {
                byte[] b = Stack[i].Rawbuffer;
                for (int j = 0; j < sum.Length; j++) sum[j] += b[2 * j] + 256 * b[2 * j + 1];
            }
            byte[] result = new byte[length];
            for (int j = 0; j < sum.Length; j++)
            {
                int v = (int)Math.Round((double)sum[j] / IndexPosition);
                result[2 * j] = (byte)(v % 256);
                result[2 * j + 1] = (byte)(v / 256);
            }
            return result;
        }
    }
}
