namespace File_converter
{
    /// <summary>
    /// What the capture log beside a recording tells about it (filled by LogParser), carried into
    /// the header of each FITS file written from the recording.
    /// </summary>
    class LogInfo
    {
        public Info Information = new Info();

        public class Info
        {
            public bool HasBeenResync;
            public float Exposure;
            public float SSMAvg;
            public string CameraName = "";
            public string Telescope = "";
            public string Observer = "";
            public string Filter = "";
            public string Object = "";
            public string PixelFormat = "";
            public int BSCALE = 1;
            public int BZERO;
            public float PixelSize;
            public int Black;
            public int Gain;
            public float Gamma;
            public int BinX = 1;
            public int BinY = 1;
            public int AoIX;
            public int AoIY;
            public int OffsetX;
            public int OffsetY;
            public float Temperature;
        }
    }
}
