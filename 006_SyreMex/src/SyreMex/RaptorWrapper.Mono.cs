/*
 * Describes each supported camera model as a static class of compile-time constants and shared
 * byte arrays: image and sensor size, binning limits, exposure range, gain range, pixel format,
 * feature flags and pixel size. RaptorWrapper.cs uses these in two ways. Its model-specific
 * branches hard-code the same values, for example the blooming register values, the pixel sizes
 * and the set of models that have a trigger branch. Its serial and EEPROM routines send the byte
 * arrays, taken from KiteWrapper and Owl640Wrapper, for every model. The flags are plain constants
 * with no logic behind them, so they have to be kept in step with those branches by hand.
 */
namespace SyreMex
{
    public static partial class RaptorWrapper
    {
        /// <summary>
        /// Has no members. The protected constructor means instances can only come from derived
        /// classes.
        /// </summary>
        public abstract class RaptorCameraWrapper
        {
            protected RaptorCameraWrapper()
            {
            }
        }

        /// <summary>
        /// Its GetUnitSerial1, GetUnitSerial2, EnableEEPROM, DisableEEPROM and GetMicroVersion
        /// arrays are the ones m_GetSerial and m_GetMicroVersion send for every model, not only
        /// this one.
        /// </summary>
        public static class KiteWrapper
        {
            public const int Width = 658;
            /// <summary>
            /// Image height is two rows below SensorHeight (494 against 496). Kite is the only
            /// class where the two differ.
            /// </summary>
            public const int Height = 494;
            /// <summary>
            /// A bin factor of 4 is the largest that m_SetBinning can encode for Kite and Falcon,
            /// which map the factors 1, 2 and 4 to the codes 0, 1 and 3.
            /// </summary>
            public const int MaxBinX = 4;
            public const int MaxBinY = 4;

            public const int ExposureMin = 1000;
            /// <summary>
            /// 60 * 1000000 evaluates to 60000000. Through m_SetExposure's Kite conversion,
            /// (int)(60000000 / 1000f) * 20000 gives 1200000000, which still fits in an int.
            /// </summary>
            public const int ExposureMax = 60 * 1000000;
            public const int ExposureInc = 10;

            public const bool HasGain = true;
            /// <summary>
            /// Kite and Falcon gain is written to register 0x09 as a raw two-byte value, so any
            /// value up to GainMax = 3500 (0x0DAC) fits.
            /// </summary>
            public const string GainName = "EM gain";
            public const int GainMin = 0;
            public const int GainMax = 3500;

            /// <summary>
            /// These match the literals that the Kite branches of m_SetBlooming and
            /// m_SetAdditionnalBoolFeature write to register 0x0F. m_GetBlooming reports true only
            /// when the register reads back exactly BloomingOn; BloomingOff and any other value
            /// read as false.
            /// </summary>
            public const int BloomingOn = 2300;
            public const int BloomingOff = 1750;


            public const bool HasGamma = false;

            public const bool HasBlack = false;

            public const bool HasAutoExposure = false;

            public const bool HasMono8 = false;
            public const bool HasMono12 = false;
            public const bool HasMono14 = false;
            /// <summary>
            /// Each class sets exactly one of the four Mono flags to true.
            /// </summary>
            public const bool HasMono16 = true;

            public const bool HasBinX = true;
            public const bool HasBinY = true;

            public const bool HasTriggerBurst = true;

            public const bool HasShutterMode = false;

            public const bool HasHDR = false;

            public const bool HasCooling = true;
            /// <summary>
            /// Deep cooling corresponds to mode 2 in m_SetCooling. For Kite that mode sets an extra
            /// bit, so register 0 becomes 3 instead of 1.
            /// </summary>
            public const bool HasDeepCooling = true;
            public const bool HasSelectableTemp = false;

            public const int SensorWidth = 658;
            public const int SensorHeight = 496;
            public const bool HasAoI = true;

            public const bool HasAntiBloomingSelection = true;

            public const bool HasTempProbe = true;

            public const float PixelSize = 10;

            /// <summary>
            /// For Kite the additional boolean writes the same register 0x0F with the same values
            /// as the blooming methods, so the two controls always show the same state.
            /// </summary>
            public const bool HasAdditionnalBoolean1 = true;
            public const string AdditionnalBoolean1Name = "Antiblooming";

            public const bool HasFanControl = false;

            public const bool HasNuc = false;

            public const int NucMode = 0;
            /// <summary>
            /// m_StartTriggerOneShotAcquire has a Kite branch, so trigger requests are carried out
            /// for this model.
            /// </summary>
            public const bool TriggerPossible = true;

            /// <summary>
            /// Command frames open with a letter byte and close with 'P'. The reply reader in
            /// RaptorWrapper.cs stops at 'P'. These are public static arrays rather than constants,
            /// so changing an element changes the bytes sent by every caller.
            /// </summary>
            public static byte[] GetUnitSerial1 = new byte[] { (byte)'S', 0xAE, 0x05, 0x01, 0x00, 0x00, 0x02, 0x00, (byte)'P' };
            public static byte[] GetUnitSerial2 = new byte[] { (byte)'S', 0xAF, 0x02, (byte)'P' };

            /// <summary>
            /// m_GetSerial sends EnableEEPROM before the serial read and DisableEEPROM after it, on
            /// both the success and failure paths.
            /// </summary>
            public static byte[] EnableEEPROM = new byte[] { (byte)'O', 0x13, (byte)'P' };
            public static byte[] DisableEEPROM = new byte[] { (byte)'O', 0x12, (byte)'P' };

            public static byte[] GetMicroVersion = new byte[] { (byte)'V', (byte)'P' };
        }

        /// <summary>
        /// Same layout as KiteWrapper, with a larger sensor, a longer ExposureMax, different
        /// blooming register values and no trigger support.
        /// </summary>
        public static class FalconWrapper
        {
            public const int Width = 1004;
            public const int Height = 1002;
            public const int MaxBinX = 4;
            public const int MaxBinY = 4;

            public const int ExposureMin = 1000;
            public const int ExposureMax = 110 * 1000000;
            public const int ExposureInc = 10;

            public const bool HasGain = true;
            public const string GainName = "EM gain";
            public const int GainMin = 0;
            public const int GainMax = 3500;

            /// <summary>
            /// These are the literals that the Falcon branches of m_SetBlooming and
            /// m_SetAdditionnalBoolFeature write to register 0x0F.
            /// </summary>
            public const int BloomingOn = 2700;
            public const int BloomingOff = 2389;


            public const bool HasGamma = false;

            public const bool HasBlack = false;

            public const bool HasAutoExposure = false;

            public const bool HasMono8 = false;
            public const bool HasMono12 = false;
            public const bool HasMono14 = false;
            public const bool HasMono16 = true;

            public const bool HasBinX = true;
            public const bool HasBinY = true;

            public const bool HasTriggerBurst = true;

            public const bool HasShutterMode = false;

            public const bool HasHDR = false;

            public const bool HasCooling = true;
            public const bool HasDeepCooling = true;
            public const bool HasSelectableTemp = false;

            public const int SensorWidth = 1004;
            public const int SensorHeight = 1002;
            public const bool HasAoI = true;

            public const bool HasAntiBloomingSelection = true;

            public const bool HasTempProbe = true;

            public const float PixelSize = 10;

            public const bool HasAdditionnalBoolean1 = true;
            public const string AdditionnalBoolean1Name = "Antiblooming";

            public const bool HasFanControl = false;

            public const bool HasNuc = false;

            public const int NucMode = 0;
            /// <summary>
            /// m_StartTriggerOneShotAcquire has no Falcon branch and returns false for this model,
            /// which agrees with this flag.
            /// </summary>
            public const bool TriggerPossible = false;

            public static byte[] GetUnitSerial1 = new byte[] { (byte)'S', 0xAE, 0x05, 0x01, 0x00, 0x00, 0x02, 0x00, (byte)'P' };
            public static byte[] GetUnitSerial2 = new byte[] { (byte)'S', 0xAF, 0x02, (byte)'P' };

            public static byte[] EnableEEPROM = new byte[] { (byte)'O', 0x13, (byte)'P' };
            public static byte[] DisableEEPROM = new byte[] { (byte)'O', 0x12, (byte)'P' };

            public static byte[] GetMicroVersion = new byte[] { (byte)'V', (byte)'P' };

        }

        /// <summary>
        /// The only model here without binning, with 14-bit pixels, a selectable temperature and
        /// NUC support. Its gain and exposure scaling in RaptorWrapper.cs also differ from the
        /// other models.
        /// </summary>
        public static class Owl640Wrapper
        {
            public const int Width = 640;
            public const int Height = 512;

            public const int MaxBinX = 1;
            public const int MaxBinY = 1;

            public const int ExposureMin = 1;
            public const int ExposureMax = 107 * 1000000;
            public const int ExposureInc = 1;

            public const bool HasGain = true;
            public const string GainName = "Video gain";
            public const int GainMin = 0;
            /// <summary>
            /// m_SetGain multiplies Owl640 gain by 256 before writing two bytes, so GainMax 255
            /// becomes 65280 (0xFF00), the largest value that fits.
            /// </summary>
            public const int GainMax = 255;

            /// <summary>
            /// No blooming method has an Owl640 branch, and HasAntiBloomingSelection is false.
            /// These two values are only carried along.
            /// </summary>
            public const int BloomingOn = 2700;
            public const int BloomingOff = 2389;


            public const bool HasGamma = false;

            public const bool HasBlack = false;

            public const bool HasAutoExposure = false;

            public const bool HasMono8 = false;
            public const bool HasMono12 = false;
            public const bool HasMono14 = true;
            public const bool HasMono16 = false;

            public const bool HasBinX = false;
            public const bool HasBinY = false;

            public const bool HasTriggerBurst = false;

            public const bool HasShutterMode = false;

            public const bool HasHDR = false;

            public const bool HasCooling = true;
            public const bool HasDeepCooling = false;
            /// <summary>
            /// m_SetCCDTemp writes a temperature set point only for Owl640, which matches this
            /// being the only class with a selectable temperature.
            /// </summary>
            public const bool HasSelectableTemp = true;

            public const int SensorWidth = 640;
            public const int SensorHeight = 512;
            public const bool HasAoI = false;

            public const bool HasAntiBloomingSelection = false;

            public const bool HasTempProbe = true;

            public const float PixelSize = 15;

            public const bool HasAdditionnalBoolean1 = true;
            /// <summary>
            /// For Owl640 this boolean is the 0x06 bits of register 0xF2. The acquisition start and
            /// stop methods read those bits and preserve them.
            /// </summary>
            public const string AdditionnalBoolean1Name = "ROIC Gain High";

            public const bool HasFanControl = false;

            /// <summary>
            /// m_GetNUCMode reads the register only for Owl640, the one class with HasNuc set.
            /// </summary>
            public const bool HasNuc = true;

            /// <summary>
            /// In m_SetNUCMode, mode 0 maps to the register value 0x40.
            /// </summary>
            public const int NucMode = 0;
            public const bool TriggerPossible = true;

            public static byte[] GetUnitSerial1 = new byte[] { (byte)'S', 0xAE, 0x05, 0x01, 0x00, 0x00, 0x02, 0x00, (byte)'P' };
            public static byte[] GetUnitSerial2 = new byte[] { (byte)'S', 0xAF, 0x02, (byte)'P' };

            /// <summary>
            /// m_GetManufacturerData and the register 0xF2 read-modify-write sequences send these
            /// EEPROM frames for several models, not just Owl640.
            /// </summary>
            public static byte[] EnableEEPROM = new byte[] { (byte)'O', 0x13, (byte)'P' };
            public static byte[] DisableEEPROM = new byte[] { (byte)'O', 0x12, (byte)'P' };

        }

        /// <summary>
        /// HasGain is false, and m_SetGain and m_GetGain have no Kingfisher branch. GainMin and
        /// GainMax are therefore never applied to this model there.
        /// </summary>
        public static class Kingfisher674Wrapper
        {
            public const int Width = 1940;
            public const int Height = 1460;

            public const int MaxBinX = 4;
            public const int MaxBinY = 4;

            public const int ExposureMin = 1000;
            /// <summary>
            /// Equals 1200000000, the largest ExposureMax in this file.
            /// </summary>
            public const int ExposureMax = 1200000000;
            public const int ExposureInc = 10;

            public const bool HasGain = false;
            public const string GainName = "";
            public const int GainMin = 0;
            public const int GainMax = 3500;

            public const int BloomingOn = 2300;
            public const int BloomingOff = 1750;


            public const bool HasGamma = false;

            public const bool HasBlack = false;

            public const bool HasAutoExposure = false;

            public const bool HasMono8 = false;
            public const bool HasMono12 = false;
            public const bool HasMono14 = false;
            public const bool HasMono16 = true;

            public const bool HasBinX = true;
            public const bool HasBinY = true;

            public const bool HasTriggerBurst = true;

            public const bool HasShutterMode = false;

            public const bool HasHDR = false;

            public const bool HasCooling = true;
            public const bool HasDeepCooling = false;
            public const bool HasSelectableTemp = false;

            public const int SensorWidth = 1940;
            public const int SensorHeight = 1460;
            public const bool HasAoI = true;

            public const bool HasAntiBloomingSelection = false;

            public const bool HasTempProbe = true;

            /// <summary>
            /// m_GetPixelSize returns the same 4.54 for both Kingfisher models.
            /// </summary>
            public const float PixelSize = 4.54F;

            public const bool HasAdditionnalBoolean1 = false;
            public const string AdditionnalBoolean1Name = "";

            public const bool HasFanControl = false;

            public const bool HasNuc = false;

            public const int NucMode = 0;
            public const bool TriggerPossible = true;

            public static byte[] GetUnitSerial1 = new byte[] { (byte)'S', 0xAE, 0x05, 0x01, 0x00, 0x00, 0x02, 0x00, (byte)'P' };
            public static byte[] GetUnitSerial2 = new byte[] { (byte)'S', 0xAF, 0x02, (byte)'P' };

            public static byte[] EnableEEPROM = new byte[] { (byte)'O', 0x13, (byte)'P' };
            public static byte[] DisableEEPROM = new byte[] { (byte)'O', 0x12, (byte)'P' };

            public static byte[] GetMicroVersion = new byte[] { (byte)'V', (byte)'P' };
        }

        /// <summary>
        /// Identical to Kingfisher674Wrapper except for Width, Height, SensorWidth and
        /// SensorHeight.
        /// </summary>
        public static class Kingfisher694Wrapper
        {
            public const int Width = 2758;
            public const int Height = 2208;

            public const int MaxBinX = 4;
            public const int MaxBinY = 4;

            public const int ExposureMin = 1000;
            public const int ExposureMax = 1200000000;
            public const int ExposureInc = 10;

            public const bool HasGain = false;
            public const string GainName = "";
            public const int GainMin = 0;
            public const int GainMax = 3500;

            public const int BloomingOn = 2300;
            public const int BloomingOff = 1750;


            public const bool HasGamma = false;

            public const bool HasBlack = false;

            public const bool HasAutoExposure = false;

            public const bool HasMono8 = false;
            public const bool HasMono12 = false;
            public const bool HasMono14 = false;
            public const bool HasMono16 = true;

            public const bool HasBinX = true;
            public const bool HasBinY = true;

            public const bool HasTriggerBurst = true;

            public const bool HasShutterMode = false;

            public const bool HasHDR = false;

            public const bool HasCooling = true;
            public const bool HasDeepCooling = false;
            public const bool HasSelectableTemp = false;

            public const int SensorWidth = 2758;
            public const int SensorHeight = 2208;
            public const bool HasAoI = true;

            public const bool HasAntiBloomingSelection = false;

            public const bool HasTempProbe = true;

            public const float PixelSize = 4.54F;

            public const bool HasAdditionnalBoolean1 = false;
            public const string AdditionnalBoolean1Name = "";

            public const bool HasFanControl = false;

            public const bool HasNuc = false;

            public const int NucMode = 0;
            public const bool TriggerPossible = true;

            public static byte[] GetUnitSerial1 = new byte[] { (byte)'S', 0xAE, 0x05, 0x01, 0x00, 0x00, 0x02, 0x00, (byte)'P' };
            public static byte[] GetUnitSerial2 = new byte[] { (byte)'S', 0xAF, 0x02, (byte)'P' };

            public static byte[] EnableEEPROM = new byte[] { (byte)'O', 0x13, (byte)'P' };
            public static byte[] DisableEEPROM = new byte[] { (byte)'O', 0x12, (byte)'P' };

            public static byte[] GetMicroVersion = new byte[] { (byte)'V', (byte)'P' };
        }
    }
}
