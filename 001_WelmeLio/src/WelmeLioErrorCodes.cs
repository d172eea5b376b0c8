/*
 * Declares the numeric status codes that the native calls return as int, and the delegate type
 * that feature-change callbacks must match. The wrappers return raw ints, so a caller casts one to
 * WelmeLioErrorCodes to name a failure; success is 0 and has no member here.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio
{
    public enum WelmeLioErrorCodes
    {
        AT_ERR_NOTINITIALISED = 1,
        AT_ERR_NOTIMPLEMENTED = 2,
        AT_ERR_READONLY = 3,
        AT_ERR_NOTREADABLE = 4,
        AT_ERR_NOTWRITABLE = 5,
        AT_ERR_OUTOFRANGE = 6,
        AT_ERR_INDEXNOTAVAILABLE = 7,
        AT_ERR_INDEXNOTIMPLEMENTED = 8,
        AT_ERR_EXCEEDEDMAXSTRINGLENGTH = 9,
        AT_ERR_CONNECTION = 10,
        AT_ERR_NODATA = 11,
        AT_ERR_INVALIDHANDLE = 12,
        AT_ERR_TIMEDOUT = 13,
        AT_ERR_BUFFERFULL = 14,
        AT_ERR_INVALIDSIZE = 15,
        AT_ERR_INVALIDALIGNMENT = 16,
        AT_ERR_COMM = 17,
        AT_ERR_STRINGNOTAVAILABLE = 18,
        AT_ERR_STRINGNOTIMPLEMENTED = 19,

        /// <summary>
        /// Codes 20 to 36 are each named for a specific argument given as null.
        /// </summary>
        AT_ERR_NULL_FEATURE = 20,
        AT_ERR_NULL_HANDLE = 21,
        AT_ERR_NULL_IMPLEMENTED_VAR = 22,
        AT_ERR_NULL_READABLE_VAR = 23,
        AT_ERR_NULL_READONLY_VAR = 24,
        AT_ERR_NULL_WRITABLE_VAR = 25,
        AT_ERR_NULL_MINVALUE = 26,
        AT_ERR_NULL_MAXVALUE = 27,
        AT_ERR_NULL_VALUE = 28,
        AT_ERR_NULL_STRING = 29,
        AT_ERR_NULL_COUNT_VAR = 30,
        AT_ERR_NULL_ISAVAILABLE_VAR = 31,
        AT_ERR_NULL_MAXSTRINGLENGTH = 32,
        AT_ERR_NULL_EVCALLBACK = 33,
        AT_ERR_NULL_QUEUE_PTR = 34,
        AT_ERR_NULL_WAIT_PTR = 35,
        AT_ERR_NULL_PTRSIZE = 36,
        AT_ERR_NOMEMORY = 37,
        AT_ERR_DEVICEINUSE = 38,
        /// <summary>
        /// Sits apart from the run 1 to 38, so the values from 39 to 99 have no name here.
        /// </summary>
        AT_ERR_HARDWARE_OVERFLOW = 100
    };

    /// <summary>
    /// StdCall matches the native caller; the feature name arrives as a UTF-16 string and the int
    /// returned is a status, with AT_CALLBACK_SUCCESS equal to 0.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int FeatureCallback(
        Int32 hndl
        , [In][MarshalAs(UnmanagedType.LPWStr)]string feature
        , IntPtr context
    );
}
