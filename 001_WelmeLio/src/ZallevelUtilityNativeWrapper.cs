/*
 * P/Invoke declarations for atutility.dll, all StdCall and returning an int status, which
 * ZallevelUtility calls to start the library, convert pixel buffers and stop it.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio
{
    public class ZallevelUtilityNativeWrapper
    {

        /// <summary>
        /// Pixel encodings go out as UTF-16 strings and sizes as 64-bit values; [In] on
        /// outputBuffer covers only the pointer value, and native code still writes through it.
        /// </summary>
        [DllImport("atutility.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_ConvertBuffer(
            [In]IntPtr inputBuffer
            , [In]IntPtr outputBuffer
            , Int64 width
            , Int64 height
            , Int64 stride
            , [In][MarshalAs(UnmanagedType.LPWStr)]string inPixEncdng
            , [In][MarshalAs(UnmanagedType.LPWStr)]string outPixEncdng
            );

        [DllImport("atutility.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_InitialiseUtilityLibrary();

        [DllImport("atutility.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_FinaliseUtilityLibrary();

    }
}
