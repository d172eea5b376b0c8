/*
 * Declares the P/Invoke entry points into atcore.dll that WelmeLioDevice and WelmeLioDeviceFactory
 * call, plus the numeric constants they compare against. Every entry point uses StdCall and
 * returns an int status where AT_SUCCESS is 0, and feature names go out as null-terminated UTF-16
 * strings. Apart from library start and stop and AT_Open, each takes a device handle as its first
 * Int32. Results come back through out parameters or caller-supplied buffers, so a caller checks
 * the return code before trusting them.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WelmeLio
{

    public class WelmeLioDeviceNativeWrapper
    {

        /// <summary>
        /// Called from each WelmeLioDeviceFactory constructor, before any AT_Open; its status is
        /// discarded there.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_InitialiseLibrary();

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_FinaliseLibrary();

        /// <summary>
        /// The factory uses the handle written to hndl only when the return is AT_SUCCESS;
        /// otherwise it throws and the handle is dropped.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Open(
            Int32 cameraIndex
            , out Int32 hndl
        );

        /// <summary>
        /// Reached from WelmeLioDevice.Dispose(true), which drops the returned status, so a failed
        /// close goes unreported.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Close(
            Int32 hndl
        );

        /// <summary>
        /// The delegate is turned into a native function pointer only for this call and the runtime
        /// does not keep it alive afterwards, so the caller must hold a reference to it for as long
        /// as it stays registered.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_RegisterFeatureCallback(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , [MarshalAs(UnmanagedType.FunctionPtr)]FeatureCallback evCallback
            , IntPtr context
        );

        /// <summary>
        /// Takes the same delegate and context that were registered.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_UnregisterFeatureCallback(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , [MarshalAs(UnmanagedType.FunctionPtr)]FeatureCallback evCallback
            , IntPtr context
        );

        /// <summary>
        /// Flags such as implemented arrive as Int32; WelmeLioDevice maps any value above 0 to
        /// true, so 1 (AT_TRUE) gives true and 0 or a negative value gives false.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsImplemented(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int32 implemented
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsReadable(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int32 readable
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsWritable(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int32 writable
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsReadOnly(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int32 readOnly
        );

        /// <summary>
        /// Integer features travel as 64-bit values, while booleans and enum indexes below use
        /// 32-bit Int32.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetInt(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , Int64 value
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetInt(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int64 value
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetIntMax(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int64 maxValue
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetIntMin(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int64 minValue
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetFloat(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , double value
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetFloat(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out double value
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetFloatMax(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out double maxValue
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetFloatMin(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out double minValue
        );

        /// <summary>
        /// The value is an Int32 rather than bool, so callers pass AT_TRUE (1) or AT_FALSE (0), and
        /// GetBool hands back the raw integer without converting it.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetBool(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , Int32 value
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetBool(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int32 value
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetEnumIndex(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , Int32 value
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetEnumString(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , [In][MarshalAs(UnmanagedType.LPWStr)]string String
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumIndex(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int32 value
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumCount(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int32 count
        );

        /// <summary>
        /// WelmeLioDevice returns available here as the raw Int32, unlike IsImplemented, which
        /// converts its flag to bool.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsEnumIndexAvailable(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , Int32 index
            , out Int32 available
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_IsEnumIndexImplemented(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , Int32 index
            , out Int32 implemented
        );

        /// <summary>
        /// The StringBuilder is marshalled as an in/out UTF-16 buffer of Capacity plus one
        /// characters, the extra one for the terminator; WelmeLioDevice uses capacity 255 and
        /// passes 255 + 1 = 256 as stringLength, matching that buffer.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetEnumStringByIndex(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , Int32 index
            , [MarshalAs(UnmanagedType.LPWStr)] StringBuilder String
            , Int32 stringLength
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Command(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_SetString(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , [In][MarshalAs(UnmanagedType.LPWStr)]string String
        );

        /// <summary>
        /// Sized as for AT_GetEnumStringByIndex: WelmeLioDevice.GetString always passes 256,
        /// whatever AT_GetStringMaxLength reports.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetString(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , [MarshalAs(UnmanagedType.LPWStr)] StringBuilder String
            , Int32 stringLength
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_GetStringMaxLength(
            Int32 hndl
            , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
            , out Int32 maxStringLength
        );

        /// <summary>
        /// bufferSize is a byte count; the UInt16 overload of WelmeLioDevice.QueueBuffer converts
        /// to it.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_QueueBuffer(
            Int32 hndl
            , [In]IntPtr buffer
            , Int32 bufferSize
        );

        /// <summary>
        /// Returns an address and a size rather than a managed array; WelmeLioDevice passes both
        /// back unchanged, so the caller reads the data through the IntPtr. The timeout is
        /// unsigned, so AT_INFINITE (0xFFFFFFFF) fits.
        /// </summary>
        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_WaitBuffer(
            Int32 hndl
            , out IntPtr ptr
            , out Int32 ptrSize
            , UInt32 timeout
        );

        [DllImport("atcore.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AT_Flush(
            Int32 hndl
        );
    }

    /// <summary>
    /// Plain constants to compare against the int statuses, flags and handles that the externs use.
    /// </summary>
    public class WelmeLioDeviceNativeConstants
    {
        /// <summary>
        /// 0xFFFFFFFF equals UInt32.MaxValue and only fits an unsigned type, matching the UInt32
        /// timeout of AT_WaitBuffer.
        /// </summary>
        public const UInt32 AT_INFINITE = 0xFFFFFFFF;

        public const int AT_CALLBACK_SUCCESS = 0;

        public const int AT_TRUE = 1;

        public const int AT_FALSE = 0;

        public const int AT_SUCCESS = 0;

        public const int AT_HANDLE_UNINITIALISED = -1;

        /// <summary>
        /// WelmeLioDeviceFactory.CreateGlobal wraps this value directly, without calling AT_Open.
        /// </summary>
        public const int AT_HANDLE_SYSTEM = 1;

        /// <summary>
        /// Same value as WelmeLioErrorCodes.AT_ERR_NOTIMPLEMENTED; change both together.
        /// </summary>
        public const int AT_ERR_NOTIMPLEMENTED = 2;
    }
}
