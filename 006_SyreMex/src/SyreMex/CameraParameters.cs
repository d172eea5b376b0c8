namespace SyreMex
{
    /// <summary>
    /// Ranges, capabilities and current settings of the opened camera, as the camera drivers
    /// read them from the device and as the main window shows and edits them. Sizes and offsets
    /// are in pixels, ExposureTimeAbs in microseconds; PixelFormat holds the device's name
    /// ("Mono8", "BayerBG8"...).
    /// </summary>
    public class CameraParameters
    {
        public double AcquisitionFrameRateAbs;
        public double AcquisitionFrameRateAbsMax;
        public double AcquisitionFrameRateAbsMin;
        public bool AcquisitionFrameRateEnabled;
        public double AcquisitionResultingFrameRateAbs;
        public bool AdditionalBoolFeature1;
        public bool AdditionalBoolFeature1Supported;
        public int AlternateGain;
        public int AlternateGainInc;
        public int AlternateGainMax;
        public int AlternateGainMin;
        public string AlternateGainName;
        public long AoI_PosX;
        public long AoI_PosY;
        public long AOI_X;
        public long AOI_Y;
        // Both camera drivers take an AoI (Width/Height/OffsetX/OffsetY, Format7) and neither
        // reads this flag from its device, so it starts true.
        public bool AoISupported = true;
        public int AVTDepth;
        public long Bandwidth;
        public long BinningX;
        public long BinningXMax;
        public long BinningY;
        public long BinningYMax;
        public bool BinninXSupported;
        public bool BinninYSupported;
        public long Black;
        public long BlackInc;
        public long BlackMax;
        public long BlackMin;
        public string ColorAlignment;
        public bool ExposureAuto;
        public bool ExposureAutoSupported;
        public double ExposureTimeAbs;
        public double ExposureTimeAbsMax;
        public double ExposureTimeAbsMin;
        public long Gain;
        public long GainInc;
        public long GainMax;
        public long GainMin;
        public double Gamma;
        public bool Gamma_Enabled;
        public double GammaInc;
        public double GammaMax;
        public double GammaMin;
        public bool Has_Black;
        public bool Has_Gamma;
        public bool HasAlternateGain;
        public bool HasGain;
        public bool HasRollingShutter;
        public long Height;
        public long HeightInc;
        public long HeightMax;
        public long HeightMin;
        public bool IDSHasBlackReference;
        public bool IDSIsAlternatetiming;
        public bool IDSIsGlobalStart;
        public bool IsColorSensor;
        public bool IsRollingShutter;
        public bool JumboFrames;
        public int Log;
        public bool LogMode_Enabled;
        public bool LogModeSupported;
        public bool Make8bitsBufferFrom12bits;
        public int Overlapping;
        public int PixelClock;
        public string PixelFormat;
        public bool Raw;
        public long SensorHeight;
        public long SensorWidth;
        public bool Supports_Color12;
        public bool Supports_Color16;
        public bool Supports_Color8;
        public bool Supports_Mono12;
        public bool Supports_Mono14;
        public bool Supports_Mono16;
        public bool Supports_Mono8;
        public bool SupportTriggerBurst;
        public string TempStatus;
        public int ThroughputLimit;
        public uint TriggerBurstMax;
        public uint TriggerBurstMin;
        public bool TriggerSupported;
        public long WB_B;
        public long WB_R;
        public long Width;
        public long WidthInc;
        public long WidthMax;
        public long WidthMin;
    }
}
