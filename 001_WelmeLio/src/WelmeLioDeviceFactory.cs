/*
 * Initialises the native library when constructed, hands out WelmeLioDevice objects for either the
 * fixed system handle or a handle opened by device index, and finalises the library on an explicit
 * Dispose. Every handle it hands out is used against the library initialised here.
 */
using System;
using System.Threading;

namespace WelmeLio
{
    public class WelmeLioDeviceFactory : IDisposable
    {

        private static ReaderWriterLockSlim handleMutex;
        /// <summary>
        /// Serialises the AT_Open calls made through this one factory instance; another factory has
        /// its own lock.
        /// </summary>
        private readonly object createLock = new object();

        public WelmeLioDeviceFactory()
        {
            handleMutex = new ReaderWriterLockSlim();
            WelmeLioDeviceNativeWrapper.AT_InitialiseLibrary();
        }

        public WelmeLioDevice CreateGlobal()
        {
            // No native open happens: the device wraps the constant AT_HANDLE_SYSTEM (1) as its
            // handle.
            return new WelmeLioDevice(WelmeLioDeviceNativeConstants.AT_HANDLE_SYSTEM);
        }

        public WelmeLioDevice Create(Int32 deviceIndex)
        {

            lock (createLock)
            {
                Int32 hndl = 0;
                Int32 returnValue = WelmeLioDeviceNativeWrapper.AT_Open(deviceIndex, out hndl);

                // Any code other than AT_SUCCESS (0) throws, and the native error code itself is
                // not passed on to the caller.
                if (returnValue != WelmeLioDeviceNativeConstants.AT_SUCCESS)
                {
                    throw new InvalidOperationException("Could not open a device with the specified device index");
                }

                return new WelmeLioDevice(hndl);
            }
        }

        ~WelmeLioDeviceFactory()
        {
            // Dispose(false) does nothing, so a factory that is only finalised never calls
            // AT_FinaliseLibrary.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                WelmeLioDeviceNativeWrapper.AT_FinaliseLibrary();
            }
        }

    }
}
