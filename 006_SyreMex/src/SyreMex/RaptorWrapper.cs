/*
 * Controls several camera models through a native capture library, almost entirely by register
 * reads and writes over its serial port, with the Model string choosing the register address and
 * the scaling in each method. m_OpenCamera must succeed first: it is the only place the library is
 * opened and the serial port on unit 1 configured. Every register access then goes through
 * m_SetCommand or m_GetCommand, which send one framed write per byte. Each write waits for an
 * acknowledgement ending in 'P' (m_PassCommandWOACK), or collects a reply up to 'P'
 * (m_GetCommandResultWOACK and m_GetResultWOACK). m_GetManufacturerData derives the ADC/DAC
 * calibration factors that callers pass into m_GetCCDTemp and m_SetCCDTemp. Unknown model strings
 * generally fall through to false or a fixed default.
 */
using System;
using System.Linq;
using System.Text;

using System.Runtime.InteropServices;

namespace SyreMex
{
    public static partial class RaptorWrapper
    {

        #region Windows Api

        /// <summary>
        /// These are the standard Win32 values. The WAIT_* constants are the codes
        /// WaitForSingleObject returns, and INFINITE makes it wait without a timeout.
        /// </summary>
        public const uint INFINITE = 0xFFFFFFFF;
        public const uint WAIT_ABANDONED = 0x00000080;
        public const uint WAIT_OBJECT_0 = 0x00000000;
        public const uint WAIT_TIMEOUT = 0x00000102;
        #endregion

        #region DLL IMPORT

        /// <summary>
        /// The callers in this file treat a negative result from these imports as failure.
        /// </summary>
        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_PIXCIopen(string c_driverparms, string c_formatname, string c_formatfile);

        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_PIXCIclose();

        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_mesgFault(int c_unitmap);

        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_doSnap(int c_unitmap, int c_buffer, int c_timeout);

        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_goSnap(int c_unitmap, int c_buffer);

        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_goLive(int c_unitmap, int c_buffer);

        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_goUnLive(int c_unitmap);

        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_imageXdim();

        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_imageYdim();

        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_imageBdim();

        [DllImport("XCLIBWNT.dll")]
        private static extern double pxd_imageAspectRatio();

        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_capturedFieldCount(int c_unitmap);

        /// <summary>
        /// The returned handle is the kind WaitForSingleObject, declared below, can wait on.
        /// </summary>
        [DllImport("XCLIBWNT.dll")]
        public static extern IntPtr pxd_eventCapturedFieldCreate(int unitmap);

        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_renderStretchDIBits(int c_unitmap,
            int c_buf,
            int c_ulx,
            int c_uly,
            int c_lrx,
            int c_lry,
            int c_options,
            IntPtr c_hDC,
            int c_nX,
            int c_nY,
            int c_nWidth,
            int c_nHeight,
            int c_winoptions);

        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_setVideoResolution(int unitmap, int xdim, int ydim, int hoffset, int voffset);

        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_saveBmp(int c_unitmap, string c_name, int c_buf, int c_ulx, int c_uly, int c_lrx, int c_lry, int c_savemode, int c_options);

        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_readuchar(int c_unitmap,
                         int c_framebuf,
                         int c_ulx,
                         int c_uly,
                         int c_lrx,
                         int c_lry,
                         byte[] c_membuf,
                         int c_cnt,
                         string c_colorspace);


        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_readushort(int c_unitmap,
                         int c_framebuf,
                         int c_ulx,
                         int c_uly,
                         int c_lrx,
                         int c_lry,
                         byte[] c_membuf,
                         int c_cnt,
                         string c_colorspace);


        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_writeuchar(int c_unitmap,
                                                 int c_framebuf,
                                                 int c_ulx,
                                                 int c_uly,
                                                 int c_lrx,
                                                 int c_lry,
                                                 byte[] c_membuf,
                                                 int c_cnt,
                                                 string c_colorspace);


        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_defineImage(int c_unitmap,
                             int c_framebuf,
                             int c_ulx,
                             int c_uly,
                             int c_lrx,
                             int c_lry,
                             string c_colorspace);

        /// <summary>
        /// Called only by m_OpenCamera, for unit 1, which is the unit every serial read and write
        /// in this file uses.
        /// </summary>
        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_serialConfigure(int unitmap,
                                                      int rsvd0,
                                                      double baud,
                                                      int bits,
                                                      int parity,
                                                      int stopbits,
                                                      int rsvd1,
                                                      int rsvd2,
                                                      int rsvd3);

        /// <summary>
        /// The read loops below treat a return of 0 as "no byte yet" and sleep before polling
        /// again.
        /// </summary>
        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_serialRead(int unitmap,
                                                 int rsvd0,
                                                 byte[] data,
                                                 int SizeOfData);


        [DllImport("XCLIBWNT.dll")]
        private static extern int pxd_serialWrite(int unitmap,
                                                  int rsvd0,
                                                  byte[] data,
                                                  int SizeOfData);

        /// <summary>
        /// Returns a pointer to a native C string, which m_ConvertErrorMessageToString turns into a
        /// managed string. Using it requires compiling with unsafe code enabled.
        /// </summary>
        [DllImport("XCLIBWNT.dll")]
        private static extern unsafe sbyte* pxd_mesgErrorCode(int errorcode);


        [DllImport("XCLIBWNT.dll")]
        public static extern int pxd_setGPOut(int c_unitmap, int Value);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        #endregion

        #region Functions

        /// <summary>
        /// Closes any open session first, then opens the library, then configures the serial port.
        /// It returns true only when both steps succeed.
        /// </summary>
        public static bool m_OpenCamera(string Model)
        {
            string File = "default";
            string f = "";
            // Kite, Falcon, Owl640 and Kingfisher694 all get the same format file. Kingfisher674
            // and any other string leave f empty.
            if (Model == "Kite") f = "Kite_xcvidset.fmt";
            if (Model == "Falcon") f = "Kite_xcvidset.fmt";
            if (Model == "Owl640") f = "Kite_xcvidset.fmt";
            if (Model == "Kingfisher694") f = "Kite_xcvidset.fmt";

            //Close all potiantial camera available
            pxd_PIXCIclose();

            // A negative open result calls pxd_mesgFault(0) and returns false without configuring
            // the serial port.
            if (pxd_PIXCIopen("-DM 3", File, f) < 0)
            {
                pxd_mesgFault(0);
                return false;
            }

            //Check if Serial configuration could take place and close if it couldn't
            if (pxd_serialConfigure(1, 0, 115200, 8, 0, 1, 0, 0, 0) < 0)
            {
                // A failed serial configuration closes the library again, so a false result never
                // leaves a session open.
                pxd_PIXCIclose();
                return false;
            }
            return true;
        }

        public static bool m_CloseCamera()
        {
            // Any result of 0 or above counts as a successful close.
            if (pxd_PIXCIclose() > -1) return true;
            return false;
        }

        #region Fpga common functions

        #region microcodeChecksum
        /// <summary>
        /// Only the two Kingfisher models send anything. The frame is DisableEEPROM's three bytes
        /// followed by 0x0D, and any exception becomes false.
        /// </summary>
        public static bool m_ActivateChecksum(string Model)
        {
            if (Model == "Kingfisher694" || Model == "Kingfisher674")
            {
                try
                {
                    return m_PassCommandWOACK(new byte[] { (byte)'O', 0x12, (byte)'P', 0x0D });
                }
                catch
                {
                    return false;
                }
            }
            else { return false; }
        }
        #endregion

        #region microCommandFreerun
        /// <summary>
        /// This single frame is byte for byte what m_SetCommand(0xD4, 1, { 0x84 }) sends, which is
        /// also the Kingfisher branch of m_StartLiveAcquire.
        /// </summary>
        public static bool m_SetFreeRunKF(string Model)
        {
            if (Model == "Kingfisher694" || Model == "Kingfisher674")
            {
                try
                {
                    return m_PassCommandWOACK(new byte[] { (byte)'S', 0xE0, 0x02, 0xD4, 0x84, (byte)'P' });
                }
                catch
                {
                    return false;
                }
            }
            else { return false; }
        }
        #endregion

        #region Get camera serial number

        /// <summary>
        /// Returns the serial as a decimal string, null when the read fails, or an empty string for
        /// an unknown model.
        /// </summary>
        public static string m_GetSerial(string Model)
        {
            if (Model == "Kite" || Model == "Falcon" || Model == "Owl640" || Model == "Kingfisher694" || Model == "Kingfisher674")
            {
                // The acknowledgement of the EEPROM enable is ignored. Only the acknowledgement of
                // GetUnitSerial1 decides whether GetUnitSerial2 is sent.
                m_PassCommandWOACK(KiteWrapper.EnableEEPROM);
                byte[] res = null;
                if (m_PassCommandWOACK(KiteWrapper.GetUnitSerial1))
                {
                    res = m_GetCommandResultWOACK(KiteWrapper.GetUnitSerial2);
                }
                if (res != null)
                {
                    m_PassCommandWOACK(KiteWrapper.DisableEEPROM);
                    // The reply is read little-endian: the bytes { 0x39, 0x30 } give 57 + 48 * 256
                    // = 12345.
                    return ((res[0] + (res[1] * 256))).ToString();
                }
                // DisableEEPROM is sent on the failure path as well.
                m_PassCommandWOACK(KiteWrapper.DisableEEPROM);
                return null;
            }
            else return "";
        }

        #endregion

        #region Get camera firmware version

        public static string m_GetMicroVersion(string Model)
        {
            if (Model == "Kite" || Model == "Falcon" || Model == "Owl640" || Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                byte[] res = m_GetCommandResultWOACK(KiteWrapper.GetMicroVersion);
                if (res != null)
                {
                    // Joins the first two reply bytes as decimal numbers, so the reply { 3, 14 }
                    // returns "3.14".
                    return res[0].ToString() + "." + res[1].ToString();
                }
                return null;
            }
            else return null;
        }

        #endregion

        #region Exposure

        /// <summary>
        /// set exposure
        /// </summary>
        /// <param name="exposure">exposure in microsecond</param>
        /// <returns></returns>
        public static bool m_SetExposure(int exposure, string Model)
        {
            if (Model == "Kite")
            {
                // The float division is truncated to whole thousands before scaling. For example,
                // 1500 gives (int)1.5 = 1, then 20000; m_GetExposure then reads back 20000 / 20 =
                // 1000.
                byte[] exp = BitConverter.GetBytes((int)(exposure / 1000f) * 20000);
                if (m_SetCommand(0xEE, 4, exp))
                {
                    return true;
                }
                return false;
            }
            else if (Model == "Falcon")
            {
                // Same scheme with a factor of 36000. For example, 2500 gives (int)2.5 = 2, then
                // 72000, which m_GetExposure reads back as 72000 / 36 = 2000.
                byte[] exp = BitConverter.GetBytes((int)(exposure / 1000f) * 36000);
                if (m_SetCommand(0xEE, 4, exp))
                {
                    return true;
                }
                return false;
            }
            else if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                //Setting exposure Exposure RegEd
                byte[] exp = new byte[5]; //cmd + Exposure + payload -1

                // Only the first four bytes are filled. exp[4] stays 0, and because m_SetCommand
                // sends the highest index first, that zero goes to 0xED and the int's bytes
                // follow, most significant first, at 0xEE to 0xF1.
                byte[] bt = BitConverter.GetBytes((int)(exposure / 1000f) * 20000);
                for (int i = 0; i < bt.Length; i++)
                {
                    exp[i] = bt[i];
                }

                // m_MicroDisable runs only after a successful write. Its own result is ignored.
                if (m_SetCommand(0xED, 5, exp))
                {
                    //Returning in microdisable mode
                    m_MicroDisable(Model);
                    return true;
                }
                return false;

            }

            return false;
        }
        #endregion

        #region Exposure

        /// <summary>
        /// set exposure
        /// </summary>
        /// <param name="exposure">exposure in microsecond</param>
        /// <returns></returns>
        public static bool m_SetExposureOwl(int exposure, bool HighGainMode, string Model)
        {
            if (Model == "Owl640")
            {
                double FrameRate = 0;
                if (HighGainMode)
                {
                    // The two ifs cover both values of HighGainMode, so the added offset is 10 in
                    // high-gain mode and 6 otherwise.
                    FrameRate = 1000 / (exposure / 1000f + 10);
                }
                if (!HighGainMode)
                {
                    FrameRate = 1000 / (exposure / 1000f + 6);
                }
                // Together with the line above, this gives (exposure / 1000 + offset) * 40000. For
                // example, 10000 in high-gain mode gives 1000 / 20 = 50, then 1 / 50 * 1000 *
                // 40000 = 800000.
                FrameRate = 1 / FrameRate * (double)1000 * 40000;
                byte[] OwlFps = BitConverter.GetBytes((int)FrameRate);
                // The frame register 0xDD is written first. If it fails, the exposure register is
                // left unchanged.
                if (!m_SetCommand(0xDD, 4, OwlFps)) { return false; }
                // Here the fractional thousands are kept before the cast: 10000 gives 10 * 40000 =
                // 400000, which m_GetExposure divides by 40 to return 10000.
                byte[] exp = BitConverter.GetBytes((int)(exposure / 1000f * 40000f));
                if (m_SetCommand(0xEE, 4, exp))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public static int m_GetExposure(string Model)
        {
            if (Model == "Kite")
            {
                byte StartAddress = 0xEE;
                byte[] temp = new byte[4];
                temp = m_GetCommand(StartAddress, 4);
                // m_GetCommand returns the bytes already reversed, so BitConverter reads the
                // register as a little-endian int. A raw value of 20000 returns 1000.
                return (int)(BitConverter.ToInt32(temp, 0) / 20f);
            }
            else if (Model == "Falcon")
            {
                byte StartAddress = 0xEE;
                byte[] temp = new byte[4];
                temp = m_GetCommand(StartAddress, 4);
                return (int)(BitConverter.ToInt32(temp, 0) / 36f);
            }
            else if (Model == "Owl640")
            {
                byte StartAddress = 0xEE;
                byte[] temp = new byte[4];
                temp = m_GetCommand(StartAddress, 4);
                return (int)(BitConverter.ToInt32(temp, 0) / 40f);
            }
            else if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                byte StartAddress = 0xED;
                // Five register bytes are read starting at 0xED. After reversal the first four are
                // the int that m_SetExposure wrote, and the byte from 0xED ends up last, where
                // ToInt32 ignores it.
                byte[] temp = new byte[5];
                temp = m_GetCommand(StartAddress, 5);
                return (int)(BitConverter.ToInt32(temp, 0) / 20f);
            }

            // Any model without a branch reads as 1000.
            return 1000;
        }
        #endregion

        #region Gain (EM Gain, video gain)

        public static bool m_SetGain(int gain, string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                // Only the low two bytes of the four-byte int are sent. For example, 3500 = 0x0DAC
                // puts 0x0D at 0x09 and 0xAC at 0x0A.
                byte[] Gain = BitConverter.GetBytes(gain);
                if (m_SetCommand(0x09, 2, Gain))
                {
                    return true;
                }
                return false;
            }
            if (Model == "Owl640")
            {
                // Owl640 stores the gain in the high byte, so a gain of 10 is written as 2560
                // (0x0A00).
                gain = gain * 256;
                byte[] Gain = BitConverter.GetBytes(gain);
                if (m_SetCommand(0xC6, 2, Gain))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public static int m_GetGain(string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte StartAddress = 0x09;
                byte[] temp = new byte[2];
                temp = m_GetCommand(StartAddress, 2);
                return BitConverter.ToInt16(temp, 0);
            }
            if (Model == "Owl640")
            {
                byte StartAddress = 0xC6;
                byte[] temp = new byte[2];
                temp = m_GetCommand(StartAddress, 2);
                // Reverses the Owl640 scaling: a raw 2560 gives 10.
                return (int)(BitConverter.ToInt16(temp, 0) / 256f);
            }

            // Any model without a branch reads as 256.
            return 256;
        }

        #endregion

        #region Mode additional

        public static bool m_SetAdditionnalBoolFeature(bool value, string Model)
        {
            if (Model == "Owl640")
            {
                byte p = 0;
                // Register 0xF2 is read, modified and written back. Bit 6 (0x40, the trigger bit
                // set by m_StartTriggerOneShotAcquire) is preserved as 64, and 0x06 is added when
                // value is true. For example, true with bit 6 set writes 70.
                m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);
                if (GetBits(m_GetCommand(0xF2, 1)[0], 6, 1) == 1)
                {
                    p = 64;
                }
                m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);
                byte q = 0;
                if (value) { q = 6; }
                byte[] val = new byte[1] { (byte)(q + p) };
                if (m_SetCommand(0xF2, 1, val)) { return true; }
                return false;
            }
            if (Model == "Kite")
            {
                byte[] val;
                // Without a cast, GetBytes(1750) yields four bytes, but only Exp[1] and Exp[0] are
                // sent. 1750 = 0x06D6 therefore puts 0x06 at 0x0F and 0xD6 at 0x10, the same as
                // the ushort case.
                if (value) { val = BitConverter.GetBytes((UInt16)2300); }
                else { val = BitConverter.GetBytes(1750); }
                if (m_SetCommand(0x0F, 2, val)) { return true; }
                return false;
            }
            if (Model == "Falcon")
            {
                byte[] val;
                if (value) { val = BitConverter.GetBytes((UInt16)2700); }
                else { val = BitConverter.GetBytes(2389); }
                if (m_SetCommand(0x0F, 2, val)) { return true; }
                return false;
            }
            return false;
        }

        public static bool m_GetAdditionnalBoolFeature(string Model)
        {
            if (Model == "Owl640")
            {
                m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);
                // Only bit 1 is tested. It is one of the 0x06 bits the setter writes.
                if (GetBits(m_GetCommand(0xF2, 1)[0], 1, 1) == 1)
                { return true; }
                return false;
            }
            if (Model == "Kite")
            {
                byte[] res = m_GetCommand(0x0F, 2);
                // The register reads back little-endian after reversal, so { 0xFC, 0x08 } gives
                // 0x08FC = 2300, the Kite "on" value.
                if ((res[1] * 256 + res[0]) == 2300)
                { return true; }
                return false;
            }
            if (Model == "Falcon")
            {
                byte[] res = m_GetCommand(0x0F, 2);
                if ((res[1] * 256 + res[0]) == 2700)
                { return true; }
                return false;
            }
            return false;
        }

        #endregion

        #region Mode NUC

        /// <summary>
        /// The Model argument is not checked, so the register is written for any model. An
        /// out-of-range mode leaves Imic at 0x00, the same value as mode 1.
        /// </summary>
        public static bool m_SetNUCMode(int NUCmode, string Model)
        {
            byte Imic = 0x00;
            switch (NUCmode)
            {
                case 0:
                    Imic = 0x40;
                    break;
                case 1:
                    Imic = 0x00;
                    break;
                case 2:
                    Imic = 0x20;
                    break;
                case 3:
                    Imic = 0x60;
                    break;
                default:
                    break;
            }
            // The Int16 gives two bytes, but with Iteration 1 only Exp[0], the low byte holding
            // Imic, is sent.
            byte[] val = BitConverter.GetBytes((Int16)(Imic));
            if (m_SetCommand(0xF9, 1, val)) { return true; }
            return false;
        }

        public static int m_GetNUCMode(string Model)
        {
            if (Model == "Owl640")
            {
                // Only Owl640 reads the register. Unknown register values and all other models
                // return 0.
                switch (m_GetCommand(0xF9, 1)[0])
                {
                    case 0x40:
                        return 0;
                    case 0x00:
                        return 1;
                    case 0x20:
                        return 2;
                    case 0x60:
                        return 3;
                    default:
                        break;
                }
            }
            return 0;
        }

        #endregion

        #region AoI

        #region AoIOffsetX
        public static int m_GetAoIOffsetX(string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte StartAddress = 0xDD;
                byte[] temp = new byte[2];
                temp = m_GetCommand(StartAddress, 2);
                // The get and set methods for the Kite/Falcon area of interest combine bytes in
                // reverse order. Register 0xDD = 0x02 and 0xDE = 0x01 come back reversed as {
                // 0x01, 0x02 }, and 0x01 * 256 + 0x02 gives 258.
                int downTo = temp[0] * 256 + temp[1];
                return downTo;
            }
            return 0;
        }
        #endregion

        #region AoIOffsetY
        public static int m_GetAoIOffsetY(string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte StartAddress = 0xD9;
                byte[] temp = new byte[2];
                temp = m_GetCommand(StartAddress, 2);
                int downTo = temp[0] * 256 + temp[1];
                return downTo;
            }
            return 0;
        }
        #endregion

        #region AoIX
        public static int m_GetAoIX(string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte StartAddress = 0xDF;
                byte[] temp = new byte[2];
                temp = m_GetCommand(StartAddress, 2);
                int downTo = temp[0] * 256 + temp[1];
                return downTo;
            }
            return 0;
        }

        #endregion

        #region AoIY
        public static int m_GetAoIY(string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte StartAddress = 0xDB;
                byte[] temp = new byte[2];
                temp = m_GetCommand(StartAddress, 2);
                int downTo = temp[0] * 256 + temp[1];
                return downTo;
            }
            return 0;
        }
        #endregion

        #region AoIOffsetX
        public static bool m_SetAoIOffsetX(UInt16 OffsetX, string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte[] aoiOffX = BitConverter.GetBytes(OffsetX);
                // Reversing before m_SetCommand puts the low byte at the lower address. For
                // example, 258 gives { 0x02, 0x01 }, reversed { 0x01, 0x02 }, so 0x02 goes to 0xDD
                // and 0x01 to 0xDE, which is what m_GetAoIOffsetX expects.
                Array.Reverse(aoiOffX);
                if (m_SetCommand(0xDD, 2, aoiOffX))
                { return true; }
                return false;
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                // There is no reversal for Kingfisher, so the high byte lands at the lower
                // address: 258 puts 0x01 at 0xB6 and 0x02 at 0xB7.
                byte[] aoiOffX = BitConverter.GetBytes(OffsetX);
                if (m_SetCommand(0xB6, 2, aoiOffX))
                { return true; }
                return false;
            }
            return false;
        }

        #endregion

        #region AoIOffsetY
        public static bool m_SetAoIOffsetY(UInt16 OffsetY, string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte[] aoiOffY = BitConverter.GetBytes(OffsetY);
                Array.Reverse(aoiOffY);
                if (m_SetCommand(0xD9, 2, aoiOffY))
                { return true; }
                return false;
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                byte[] aoiOffY = BitConverter.GetBytes(OffsetY);
                if (m_SetCommand(0xBA, 2, aoiOffY))
                { return true; }
                return false;
            }
            return false;
        }
        #endregion

        #region AoIX
        public static bool m_SetAoIX(UInt16 AoIX, string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte[] aoiX = BitConverter.GetBytes(AoIX);
                Array.Reverse(aoiX);
                if (m_SetCommand(0xDF, 2, aoiX))
                { return true; }
                return false;
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                byte[] aoiX = BitConverter.GetBytes(AoIX);
                if (m_SetCommand(0xB4, 2, aoiX))
                { return true; }
                return false;
            }
            return false;
        }
        #endregion

        #region AoIY
        public static bool m_SetAoIY(UInt16 AoIY, string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte[] aoiY = BitConverter.GetBytes(AoIY);
                Array.Reverse(aoiY);
                if (m_SetCommand(0xDB, 2, aoiY))
                { return true; }
                return false;
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                // Only the Kingfisher Y setter enables the FPGA first, and the result of that
                // enable is ignored.
                m_SetFPGAEnable(Model);
                byte[] aoiY = BitConverter.GetBytes(AoIY);
                if (m_SetCommand(0xB8, 2, aoiY))
                { return true; }
                return false;
            }
            return false;
        }
        #endregion

        #endregion

        #region CCD temp

        public static bool m_SetCCDTemp(string Model, int Temp, double DACM, double DACOffset)
        {
            if (Model == "Owl640")
            {
                // This inverts the linear calibration from m_GetManufacturerData. For example,
                // with DACM = 0.1 and DACOffset = -100, Temp = 20 gives (20 + 100) / 0.1 = 1200 =
                // 0x04B0, so 0x04 goes to 0xFB and 0xB0 to 0xFA.
                double tmp = ((Temp - DACOffset) / DACM);
                byte[] t = BitConverter.GetBytes((int)tmp);
                byte[] b7 = SubArray<byte>(t, 0, 1); // byte LSB (7 to 0 downted to ADC_T)
                byte[] b13 = SubArray<byte>(t, 1, 1); // byte MSB (13 to 8 downted to ADC_T)
                // The result of the high-byte write is ignored. The return value reflects only the
                // low-byte write.
                m_SetCommand(0xFB, 1, b13);
                if (m_SetCommand(0xFA, 1, b7)) //adc_t halbytes 0 up to 3
                {
                    return true;
                }

                return false;
            }
            // Models other than Owl640 report success without writing anything.
            return true;
        }

        public static double m_GetCCDTemp(string Model, double ADCM, double ADCOffset)
        {
            if (Model == "Kite")
            {

                byte StartAddress = 0x6E;
                byte[] temp = m_GetCommand(StartAddress, 2);

                if (temp != null)
                {
                    // The raw count is scaled to volts and passed through a logarithm. For
                    // example, raw 1024 gives V = 2.5, then 100 * 2.5 / 7.5 / 27.404 ≈ 1.216,
                    // whose logarithm divided by -0.0446 is about -4.39.
                    float Vtemp = BitConverter.ToInt16(temp, 0) * 5f / 2048f;
                    return Math.Log((double)(100f * Vtemp / (10f - Vtemp) / 27.404f)) / -0.044599998742341995;
                }

            }
            if (Model == "Falcon")
            {

                byte StartAddress = 0x6F;
                byte[] temp = m_GetCommand(StartAddress, 1);

                if (temp != null)
                {
                    // The value is a single byte mapped linearly. For example, raw 100 gives 100 *
                    // -0.45 + 28.3 = -16.7.
                    return temp[0] * -0.45f + 28.3f;
                }
            }
            if (Model == "Owl640" || Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                byte StartAddress = 0x6E;
                byte[] temp = m_GetCommand(StartAddress, 2);
                if (temp != null)
                {
                    int val = BitConverter.ToInt16(temp, 0);

                    // This uses the factors from m_GetManufacturerData. With ADCM = 0.1 and
                    // ADCOffset = -100, raw 1000 gives 0.
                    return (float)(ADCM * val + ADCOffset);

                }
            }
            // 999 is returned when the register read fails or the model has no branch.
            return 999;
        }

        #endregion

        #region Mode Blooming

        /// <summary>
        /// Reads the same register and compares against the same values as
        /// m_GetAdditionnalBoolFeature for Kite and Falcon.
        /// </summary>
        public static bool m_GetBlooming(string Model)
        {
            if (Model == "Kite")
            {
                byte[] res = m_GetCommand(0x0F, 2);
                if ((res[1] * 256 + res[0]) == 2300)
                { return true; }
                return false;
            }
            if (Model == "Falcon")
            {
                byte[] res = m_GetCommand(0x0F, 2);
                if ((res[1] * 256 + res[0]) == 2700)
                { return true; }
                return false;
            }
            return false;
        }

        public static bool m_SetBlooming(bool Blooming, string Model)
        {
            if (Model == "Kite")
            {
                byte[] val;
                // The off values are written from four-byte ints, but as in
                // m_SetAdditionnalBoolFeature only the low two bytes reach the register.
                if (Blooming) { val = BitConverter.GetBytes((UInt16)2300); }
                else { val = BitConverter.GetBytes(1750); }
                if (m_SetCommand(0x0F, 2, val)) { return true; }
                return false;
            }

            if (Model == "Falcon")
            {
                byte[] val;
                if (Blooming) { val = BitConverter.GetBytes((UInt16)2700); }
                else { val = BitConverter.GetBytes(2389); }
                if (m_SetCommand(0x0F, 2, val)) { return true; }
                return false;
            }

            return false;
        }

        #endregion

        #region Binning

        public static int[] m_GetBinning(string Model)
        {
            // Models other than Kite, Falcon and the Kingfishers get the default { 1, 1 }.
            int[] bin = new int[] { 1, 1 };
            if (Model == "Kite" || Model == "Falcon")
            {
                byte StartAddress = 0xEB;
                byte[] temp = new byte[1];
                temp = m_GetCommand(StartAddress, 1);
                // The high nibble holds the X code and the low nibble the Y code. For example,
                // 0x13 gives the codes 1 and 3, which the switches below turn into 2 and 4.
                bin[0] = 8 * GetBits(temp[0], 7, 1) + 4 * GetBits(temp[0], 6, 1) + 2 * GetBits(temp[0], 5, 1) + GetBits(temp[0], 4, 1);
                bin[1] = 8 * GetBits(temp[0], 3, 1) + 4 * GetBits(temp[0], 2, 1) + 2 * GetBits(temp[0], 1, 1) + GetBits(temp[0], 0, 1);

                // A code of 2, or any code above 3, is returned unchanged rather than mapped.
                switch (bin[0])
                {
                    case 0:
                        bin[0] = 1;
                        break;
                    case 1:
                        bin[0] = 2;
                        break;
                    case 3:
                        bin[0] = 4;
                        break;
                    default:
                        break;
                }
                switch (bin[1])
                {
                    case 0:
                        bin[1] = 1;
                        break;
                    case 1:
                        bin[1] = 2;
                        break;
                    case 3:
                        bin[1] = 4;
                        break;
                    default:
                        break;
                }
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                byte StartAddress = 0xA1;
                byte[] temp = new byte[1];
                temp = m_GetCommand(StartAddress, 1);
                // Kingfisher stores the factor minus one, so a register value of 1 means binning
                // by 2.
                bin[0] = temp[0] + 1;
                StartAddress = 0xA2;
                temp = m_GetCommand(StartAddress, 1);
                bin[1] = temp[0] + 1;
            }
            return bin;
        }

        public static bool m_SetBinning(byte[] Binning, string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                byte[] binxy = new byte[2];
                // Binning must have at least two elements. Values other than 1, 2 and 4 leave the
                // code at 0, which reads back as 1.
                if (Binning[0] == 1) { binxy[0] = 0; }
                if (Binning[0] == 2) { binxy[0] = 1; }
                if (Binning[0] == 4) { binxy[0] = 3; }
                if (Binning[1] == 1) { binxy[1] = 0; }
                if (Binning[1] == 2) { binxy[1] = 1; }
                if (Binning[1] == 4) { binxy[1] = 3; }
                byte[] bin = new byte[] { 0 };
                // For example, { 2, 4 } becomes the codes 1 and 3, written as 1 * 16 + 3 = 0x13.
                bin[0] = (byte)(binxy[0] * 16 + binxy[1]);
                if (m_SetCommand(0xEB, 1, bin))
                {
                    return true;
                }
                return false;
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                byte[] val = new byte[1];
                // The byte cast wraps, so a factor of 0 would be written as 255.
                val[0] = (byte)(Binning[0] - 1);
                if (m_SetCommand(0xA1, 1, val))
                {
                    val[0] = (byte)(Binning[1] - 1);
                    // Y is written only when the X write succeeded.
                    if (m_SetCommand(0xA2, 1, val))
                    { return true; }
                    return false;
                }
                return false;
            }
            return false;
        }

        #endregion

        #region Pixelsize

        /// <summary>
        /// Returns the same values as the PixelSize constants of the model classes. Unknown models
        /// get 10.
        /// </summary>
        public static float m_GetPixelSize(string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                return 10;
            }
            if (Model == "Owl640")
            {
                return 15;
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                return 4.54f;
            }
            return 10;
        }

        #endregion

        #region microDisable

        public static bool m_MicroDisable(string Model)
        {
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                try
                {
                    // Only the Kingfisher models send this two-byte frame. m_SetExposure calls it
                    // after a successful write.
                    return m_PassCommandWOACK(new byte[] { (byte)'T', (byte)'P' });
                }
                catch
                {
                    return false;

                }
            }
            else { return false; }
        }
        #endregion

        #region Set and Get cooling

        public static bool m_SetCooling(int Mode, string Model)
        {
            if (Model == "Kite")
            {
                byte[] value = new byte[1];
                value[0] = 0;
                // For Kite: mode 0 writes 0, mode 1 writes 1, and mode 2 or above writes 3.
                // Negative modes write 0.
                if (Mode >= 1) { value[0]++; }
                if (Mode >= 2) { value[0] = (byte)(2 + value[0]); }

                if (m_SetCommand(0, 1, value)) { return true; }
                return false;
            }
            if (Model == "Falcon")
            {
                byte[] value = new byte[1];
                value[0] = 0;
                if (Mode >= 1) { value[0]++; }
                // For Falcon, deep cooling uses bit 4 instead, so mode 2 or above writes 17.
                if (Mode >= 2) { value[0] = (byte)(16 + value[0]); }

                if (m_SetCommand(0, 1, value)) { return true; }
                return false;
            }
            if (Model == "Owl640")
            {
                byte[] value = new byte[1];
                value[0] = 0;
                if (Mode >= 1) { value[0]++; }
                // Bits 7 and 2 are always set for Owl640, so mode 0 writes 132 and any higher mode
                // writes 133. These are the same bits m_GetManufacturerData forces on.
                value[0] += 128;
                value[0] += 4;
                if (m_SetCommand(0, 1, value)) { return true; }

                return false;
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                byte[] value = new byte[1];
                value[0] = 0;
                // Kingfisher has only off and on, written as 0 or 1.
                if (Mode >= 1) { value[0]++; }

                if (m_SetCommand(0, 1, value)) { return true; }
                return false;
            }
            return false;
        }

        public static int m_GetCooling(string Model)
        {
            if (Model == "Kite" || Model == "Falcon" || Model == "Owl640" || Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                //default start address 0x00
                byte StartAddress = 0x00;
                byte[] temp = new byte[1];
                // This is register 0x00, the one m_SetCooling writes. For Owl640 and Kingfisher
                // values written there, bit 1 is never set, so the result is 0 or 1.
                temp = m_GetCommand(StartAddress, 1);
                // Bit 0 clear gives 0; otherwise the deep cooling bit (bit 4 on the Falcon, bit 1
                // elsewhere) clear gives 1; otherwise 2. Unknown models return 0.
                if (GetBits(temp[0], 0, 1) == 0)
                { return 0; }
                if (GetBits(temp[0], Model == "Falcon" ? 4 : 1, 1) == 0)
                { return 1; }
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Any failure leaves the ref arguments unchanged, because every exception, including one
        /// from a short or null reply, is caught and ignored.
        /// </summary>
        public static void m_GetManufacturerData(string Model, ref int SerialNumber, ref double ADCM, ref double ADCOffset, ref double DACM, ref double DACOffset)
        {
            if (Model == "Owl640" || Model == "Kite" || Model == "Falcon")
            {
                try
                {
                    byte[] c2 = m_GetCommand(0, 1);
                    // Register 0 is corrected only when needed: bit 1 is cleared and bits 7 and 2
                    // are set. For example, 0x03 becomes 0x01, then 0x81, then 0x85, which is then
                    // written back.
                    if ((GetBits(c2[0], 1, 1) == 1) || (GetBits(c2[0], 7, 1) == 0) || (GetBits(c2[0], 2, 1) == 0))
                    {
                        if (GetBits(c2[0], 1, 1) == 1)
                        {
                            c2[0] = (byte)(c2[0] - 2);
                        }
                        if ((GetBits(c2[0], 7, 1) == 0))
                        {
                            c2[0] = (byte)(c2[0] + 128);
                        }
                        if ((GetBits(c2[0], 2, 1) == 0))
                        {
                            c2[0] = (byte)(c2[0] + 4);
                        }
                        m_SetCommand(0, 1, c2);
                    }


                    bool b = false;

                    // Each step runs only if the previous one was acknowledged. The reply itself
                    // is read without checking whether it is null.
                    b = m_PassCommandWOACK(Owl640Wrapper.EnableEEPROM);
                    if (b) { b = m_PassCommandWOACK(new byte[] { (byte)'S', 0xAE, 0x05, 0x01, 0x00, 0x00, 0x02, 0x00, (byte)'P' }); }
                    if (b)
                    {
                        // The reply is read as little-endian 16-bit words and must hold at least
                        // 18 bytes, since word 8 occupies indexes 16 and 17.
                        byte[] Res = m_GetCommandResultWOACK(new byte[] { (byte)'S', 0xAF, 0x12, (byte)'P' });
                        b = m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);

                        SerialNumber = (int)((Res[1] * 256 + Res[0]));
                        double ADC_25 = (Res[5 * 2 + 1] * 256 + Res[5 * 2]);
                        double ADC_m20 = (Res[6 * 2 + 1] * 256 + Res[6 * 2]);
                        double DAC_25 = (Res[7 * 2 + 1] * 256 + Res[7 * 2]);
                        double DAC_m20 = (Res[8 * 2 + 1] * 256 + Res[8 * 2]);

                        // This simplifies to ADCM = -40 / (ADC_25 - ADC_m20). For example, ADC_25
                        // = 1000 and ADC_m20 = 1400 give 0.1 and an offset of -100, so raw 1400
                        // maps to 40 and raw 1000 to 0.
                        ADCM = (1 / ((ADC_25 - ADC_m20) / (-40)));
                        ADCOffset = (-ADC_m20) * ADCM + 40;
                        // The DAC factors use the same form, and m_SetCCDTemp applies them
                        // inverted.
                        DACM = (1 / ((DAC_25 - DAC_m20) / (-40)));
                        DACOffset = (-DAC_m20) * DACM + 40;
                    }
                }
                catch
                {

                }
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                try
                {
                    // The Kingfisher sequence uses the FPGA enable frame in place of EnableEEPROM.
                    // Both carry the same bytes.
                    m_SetFPGAEnable(Model);

                    bool b = m_PassCommandWOACK(new byte[] { (byte)'S', 0xAE, 0x05, 0x01, 0x00, 0x00, 0x02, 0x00, (byte)'P' });
                    if (b)
                    {
                        byte[] Res = m_GetCommandResultWOACK(new byte[] { (byte)'S', 0xAF, 0x12, (byte)'P' });
                        m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);

                        SerialNumber = (int)((Res[1] * 256 + Res[0]));
                        double ADC_25 = (Res[5 * 2 + 1] * 256 + Res[5 * 2]);
                        double ADC_m20 = (Res[6 * 2 + 1] * 256 + Res[6 * 2]);
                        double DAC_25 = (Res[7 * 2 + 1] * 256 + Res[7 * 2]);
                        double DAC_m20 = (Res[8 * 2 + 1] * 256 + Res[8 * 2]);

                        ADCM = (1 / ((ADC_25 - ADC_m20) / (-40)));
                        ADCOffset = (-ADC_m20) * ADCM + 40;
                        DACM = (1 / ((DAC_25 - DAC_m20) / (-40)));
                        DACOffset = (-DAC_m20) * DACM + 40;
                    }

                    // The reset runs whether or not the command was acknowledged, but is skipped
                    // if an exception was thrown earlier.
                    m_SetFPGAReset(Model);
                }
                catch
                {

                }
            }
        }

        #endregion

        #region FPGA Enable / reset commands

        /// <summary>
        /// The reset and enable frames carry the same bytes as DisableEEPROM and EnableEEPROM.
        /// Falcon and Owl640 return false without sending anything.
        /// </summary>
        public static bool m_SetFPGAReset(string Model)
        {
            if (Model == "Kite" || Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                try
                {
                    return m_PassCommandWOACK(new byte[] { (byte)'O', 0x12, (byte)'P' });
                }
                catch
                {
                    return false;
                }
            }
            else { return false; }
        }

        public static bool m_SetFPGAEnable(string Model)
        {
            if (Model == "Kite" || Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                try
                {
                    return m_PassCommandWOACK(new byte[] { (byte)'O', 0x13, (byte)'P' });
                }
                catch
                {
                    return false;
                }
            }
            else { return false; }
        }

        #endregion

        #region Aquisition commands

        #region Start live aquire (only memory 1)

        public static bool m_StartLiveAcquire(string Model)
        {
            if (Model == "Kite" || Model == "Falcon")
            {
                // For Kite this clears trigger register 0xEA first. For Falcon the stop call has
                // no branch and sends nothing.
                m_StopTriggerOneShotAcquire(Model);
                byte[] Res = new byte[] { 0x10 };
                if (m_SetCommand(0xF2, 1, Res)) { return true; }
                return false;
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                // m_StopTriggerOneShotAcquire has no Kingfisher branch, so only the 0x84 write to
                // 0xD4 takes effect. This is the same frame m_SetFreeRunKF sends.
                m_StopTriggerOneShotAcquire(Model);
                byte[] Res = new byte[] { 0x84 };
                if (m_SetCommand(0xD4, 1, Res)) { return true; }
                return false;
            }
            if (Model == "Owl640")
            {
                byte imaRateOri = 0; //set image rate
                m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);
                // Keeps the 0x06 gain bits from register 0xF2 and clears everything else,
                // including the trigger bit 0x40.
                if (GetBits(m_GetCommand(0xF2, 1)[0], 1, 1) == 1)
                {
                    imaRateOri = 0x06; // mode HighGain
                }
                m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);
                byte LiveMode = 0x00;
                byte[] val = new byte[] { (byte)(imaRateOri + LiveMode) };
                if (m_SetCommand(0xF2, 1, val)) { return true; }
                return false;
            }
            return false;
        }
        #endregion


        #region Start trigger one shot

        public static bool m_StartTriggerOneShotAcquire(string Model)
        {
            if (Model == "Kite")
            {
                // Kite leaves live mode (0 to register 0xF2) before setting 0x02 in register 0xEA.
                m_StopLiveAcquire(Model);
                byte[] Res = new byte[] { 0x02 };
                if (m_SetCommand(0xEA, 1, Res)) { return true; }
                return false;
            }
            if (Model == "Kingfisher674" || Model == "Kingfisher694")
            {
                // As in the live branch, the stop call sends nothing for Kingfisher. Only the 0xC0
                // write to 0xD4 is sent.
                m_StopTriggerOneShotAcquire(Model);
                byte[] Res = new byte[] { 0xC0 };
                if (m_SetCommand(0xD4, 1, Res)) { return true; }
                return false;
            }
            if (Model == "Owl640")
            {
                byte imaRateOri = 0; //set image rate
                m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);
                if (GetBits(m_GetCommand(0xF2, 1)[0], 1, 1) == 1)
                {
                    imaRateOri = 0x06; // mode HighGain
                }
                m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);
                // 0x40 is bit 6 of register 0xF2, which m_SetAdditionnalBoolFeature preserves.
                // Falcon has no branch here and returns false.
                byte LiveMode = 0x40;
                byte[] val = new byte[] { (byte)(imaRateOri + LiveMode) };
                if (m_SetCommand(0xF2, 1, val)) { return true; }
                return false;
            }
            return false;
        }

        #endregion

        #region stop Onestop

        public static bool m_StopTriggerOneShotAcquire(string Model)
        {
            if (Model == "Kite")
            {
                byte[] Res = new byte[] { 0x00 };
                if (m_SetCommand(0xEA, 1, Res)) { return true; }
                return false;
            }
            if (Model == "Owl640")
            {
                // For Owl640, stopping a trigger writes the same value that m_StartLiveAcquire
                // writes.
                byte imaRateOri = 0; //set image rate
                m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);
                if (GetBits(m_GetCommand(0xF2, 1)[0], 1, 1) == 1)
                {
                    imaRateOri = 0x06; // mode HighGain
                }
                m_PassCommandWOACK(Owl640Wrapper.DisableEEPROM);
                byte LiveMode = 0x00;
                byte[] val = new byte[] { (byte)(imaRateOri + LiveMode) };
                if (m_SetCommand(0xF2, 1, val)) { return true; }
                return false;
            }
            return false;
        }

        #endregion

        #region stop Live Aquire

        public static bool m_StopLiveAcquire(string Model)
        {
            // Only Kite and Falcon use register 0xF2 this way. The other models return false
            // without sending anything.
            if (Model == "Kite" || Model == "Falcon")
            {
                byte[] Res = new byte[] { 0x00 };
                if (m_SetCommand(0xF2, 1, Res)) { return true; }
                return false;
            }
            return false;
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #region COM Funtions

        private static int GetBits(byte b, int offset, int count)
        {
            // Shifts the byte right and masks count bits. For example, b = 0xB5, offset 4, count 4
            // gives 0xB.
            return (b >> offset) & ((1 << count) - 1);
        }

        private static byte[] m_GetCommand(byte StartAddress, int Iteration)
        {
            try
            {
                byte StAdressTmp = StartAddress;
                byte[] result = new byte[Iteration];
                for (int i = 0; i < Iteration; i++)
                {
                    // The acknowledgement of the address frame is ignored. The next frame fetches
                    // a reply whose first byte is the register value.
                    m_PassCommandWOACK(new byte[] { (byte)'S', 0xE0, 0x01, StAdressTmp, (byte)'P' });
                    byte[] buf2 = new byte[] { (byte)'S', 0xE1, 0x01, (byte)'P' };
                    // A failed read yields a null reply, and indexing it throws inside the try, so
                    // one bad byte makes the whole call return null.
                    result[i] = m_GetCommandResultWOACK(buf2)[0];
                    StAdressTmp++;
                }
                // The bytes are read in ascending address order and then reversed, so the byte
                // from the highest address comes first. BitConverter then reads values that
                // m_SetCommand wrote as little-endian.
                Array.Reverse(result);
                return result;
            }
            catch
            {
                return null;
            }
        }

        private static bool m_SetCommand(byte StartAddress, int Iteration, byte[] Exp)
        {
            try
            {
                byte StAdressTmp = StartAddress;
                bool In_error = false;
                for (int i = 0; i < Iteration; i++)
                {
                    // Bytes are sent from the highest index down to increasing addresses. For
                    // example, 2300 = { 0xFC, 0x08 } puts 0x08 at the start address and 0xFC at
                    // the next. The result is the acknowledgement of the last frame sent, so an
                    // Iteration of 0 returns false.
                    In_error = m_PassCommandWOACK(new byte[] { (byte)'S', 0xE0, 0x02, (byte)StAdressTmp, (byte)(Exp[Iteration - 1 - i]), (byte)'P' });
                    StAdressTmp++;
                }
                return In_error;
            }
            catch
            {
                return false;
            }
        }

        private static byte[] m_GetCommandResultWOACK(byte[] Command)
        {
            // A negative write result is converted to the library's message text and null is
            // returned. Otherwise the reply is read.
            int i = pxd_serialWrite(1, 0, Command, Command.Length);
            if (i > -1)
            {
                byte[] res = m_GetResultWOACK();
                return res;
            }
            else
            {
                m_ConvertErrorMessageToString(i);
                return null;

            }
        }

        private static bool m_PassCommandWOACK(byte[] Command)
        {
            // Success requires both a non-negative write result and an acknowledgement byte 'P'
            // within one second.
            if (pxd_serialWrite(1, 0, Command, Command.Length) >= 0)
            {
                if (m_WaitForACK())
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        private static byte[] m_GetResultWOACK()
        {
            // timeout will occur at the latest one second from call time
            // maximum number of bytes to be read is 1000
            // bytes read are counted
            DateTime TimeOut = DateTime.Now.AddMilliseconds(1000);
            byte[] dummy = new byte[1];
            byte[] result = new byte[1000];
            int CountBytes = 0;
            while ((dummy[0] != (byte)'P') && (TimeOut > DateTime.Now) && (CountBytes < 1000))
            {
                // A zero result means no byte arrived, so the loop sleeps 30 ms before polling
                // again, giving about 33 polls before the deadline.
                if (pxd_serialRead(1, 0, dummy, 1) == 0)
                {
                    System.Threading.Thread.Sleep(30);
                }
                else
                {
                    result[CountBytes] = dummy[0];
                    CountBytes++;
                }
            }

            // At least one byte must precede 'P'. A bare 'P', a timeout, or 1000 bytes without 'P'
            // all return null.
            if ((dummy[0] == (byte)'P') && (CountBytes > 1))
            {
                // Success: correct end character was found
                // Result has to minus one byte for the end character 'P'
                byte[] Res = new byte[CountBytes - 1];
                Array.Copy(result, Res, (CountBytes - 1));
                return Res;
            }
            else
            {
                return null;
            }
        }

        private static bool m_WaitForACK()
        {
            // timeout will occur at the latest one second from call time
            DateTime TimeOut = DateTime.Now.AddMilliseconds(1000);
            byte[] dummy = new byte[1];
            int CountBytes = 0;
            // The loop throws away every byte until it reads 'P'. CountBytes is never increased,
            // so only 'P' or the one-second deadline ends it.
            while ((dummy[0] != (byte)'P') && (TimeOut > DateTime.Now) && (CountBytes < 1000))
            {
                if (pxd_serialRead(1, 0, dummy, 1) == 0)
                {
                    System.Threading.Thread.Sleep(30);
                }
            }
            if ((dummy[0] == (byte)'P'))
                return true;
            else
                return false;
        }

        private static unsafe string m_ConvertErrorMessageToString(int ErrorMessage)
        {
            sbyte* aa = pxd_mesgErrorCode(ErrorMessage);

            // The string(sbyte*) constructor copies up to the first zero byte, using the system
            // default code page.
            return new string(aa);
        }
        /// <summary>
        /// Extension method that copies length elements starting at index into a new array.
        /// Array.Copy throws if that range runs past the end of data.
        /// </summary>
        private static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
        #endregion

    }
}
