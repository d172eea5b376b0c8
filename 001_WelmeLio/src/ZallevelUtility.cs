/*
 * Wraps a separate native utility library: the constructor initialises it, ConvertBuffer pins two
 * managed byte arrays for one conversion call, and Dispose finalises it.
 */
using System;

namespace WelmeLio
{
    public class ZallevelUtility : IDisposable
    {
        readonly private int hndl;

        public ZallevelUtility()
        {
            // Library must be initialized ...
            ZallevelUtilityNativeWrapper.AT_InitialiseUtilityLibrary();
        }

        public int ConvertBuffer(byte[] inBuffer, byte[] outBuffer, long width, long height, long stride, string inpxlencdng, string outpxlencdng)
        {

            unsafe
            {

                // Both arrays are pinned only while the native call runs; no buffer length is
                // passed, so the output array must already be large enough for width, height,
                // stride and output encoding.
                fixed (byte* inPtr = inBuffer)
                fixed (byte* outPtr = outBuffer)
                {

                    return ZallevelUtilityNativeWrapper.AT_ConvertBuffer(
                        (IntPtr)inPtr, (IntPtr)outPtr, (Int64)width, (Int64)height, (Int64)stride, inpxlencdng, outpxlencdng
                    );

                }

            }

        }

        public void Dispose()
        {

            // The class has no finalizer, so only an explicit Dispose finalises the library.
            ZallevelUtilityNativeWrapper.AT_FinaliseUtilityLibrary();

        }
    }
}
