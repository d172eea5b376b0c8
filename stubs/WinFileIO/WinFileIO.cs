// Stand-in for WinFileIO, the outside Win32 (kernel32 ReadFile/WriteFile) block file-I/O class that
// SER.cs uses when UseWin32 is set. Written from SER.cs's calls only: the constructor takes the
// buffer, OpenForWriting creates the file, WriteBlocks(n) writes the buffer's first n bytes, Close
// closes it. Here a FileStream does the writing.
using System.IO;

namespace File_converter
{
    class WinFileIO
    {
        private readonly byte[] buffer;
        private FileStream stream;

        public WinFileIO(byte[] buffer)
        {
            this.buffer = buffer;
        }

        public void OpenForWriting(string fileName)
        {
            stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
        }

        public void WriteBlocks(int numBytes)
        {
            stream.Write(buffer, 0, numBytes);
        }

        public void Close()
        {
            stream.Close();
        }
    }
}
