using System;
using System.Text;

namespace WelmeLio
{
    /// <summary>
    /// Thin per-handle wrapper. Every method forwards to atcore.dll with the handle fixed at
    /// construction and returns the native status unchanged, so nothing here throws on failure.
    /// </summary>
    public class WelmeLioDevice : IDisposable
    {
        private readonly Int32 hndl;

        /// <summary>
        /// Internal so that handles come from WelmeLioDeviceFactory, either from AT_Open or as
        /// AT_HANDLE_SYSTEM.
        /// </summary>
        internal WelmeLioDevice(Int32 hndl)
        {
            this.hndl = hndl;
        }

        /// <summary>
        /// Registers a callback function to be called when the specified feature is changed
        /// </summary>
        /// <param name="feature">The feature for the callback to respond to</param>
        /// <param name="evCallback">The function to call when the feature changes</param>
        /// <param name="context">Context to the callback function</param>
        /// <returns>AT_SUCCESS if the callback is registered correctly</returns>
        public int RegisterFeatureCallback(string feature, FeatureCallback evCallback, IntPtr context)
        {
            return WelmeLioDeviceNativeWrapper.AT_RegisterFeatureCallback(hndl, feature, evCallback, context);
        }

        /// <summary>
        /// Removes a callback function
        /// </summary>
        /// <param name="feature">The feature associated with the callback</param>
        /// <param name="evCallback">The registered callback function</param>
        /// <param name="context">The registered context</param>
        /// <returns>AT_SUCCESS when the callback is removed sucessfully</returns>
        public int UnregisterFeatureCallback(string feature, FeatureCallback evCallback, IntPtr context)
        {
            return WelmeLioDeviceNativeWrapper.AT_UnregisterFeatureCallback(hndl, feature, evCallback, context);
        }

        /// <summary>
        /// Determine whether the specified feature is implemented
        /// </summary>
        /// <param name="feature">Name of feature to check</param>
        /// <param name="implemented">True if the feature is implemented, otherwise will be false</param>
        /// <returns>AT_SUCCESS if the call succeeded</returns>
        public int IsImplemented(string feature, out bool implemented)
        {

            // Preset to 0 so the flag reads false if the native call leaves it unwritten.
            int nativeImplemented = 0;
            int returnValue = WelmeLioDeviceNativeWrapper.AT_IsImplemented(hndl, feature, out nativeImplemented);

            // Any positive native value counts as true, not only AT_TRUE (1).
            implemented = nativeImplemented > 0;

            return returnValue;

        }

        /// <summary>
        /// Determine if the specified feature capable of delivering a data value
        /// </summary>
        /// <param name="feature">Name of feature to check</param>
        /// <param name="readable">True if the feature is readable, otherwise will be false</param>
        /// <returns>AT_SUCCESS if function succeeds</returns>
        public int IsReadable(string feature, out bool readable)
        {
            int nativeReadable = 0;
            int returnValue = WelmeLioDeviceNativeWrapper.AT_IsReadable(hndl, feature, out nativeReadable);

            readable = nativeReadable > 0;

            return returnValue;
        }

        /// <summary>
        /// Determine if the specified feature is capable of receiving a data value
        /// </summary>
        /// <param name="feature">Name of feature to check</param>
        /// <param name="writable">True if the feature is writable, otherwise will be false</param>
        /// <returns>AT_SUCCESS if function succeeds</returns>
        public int IsWritable(string feature, out bool writable)
        {
            int nativeWritable = 0;
            int returnValue = WelmeLioDeviceNativeWrapper.AT_IsWritable(hndl, feature, out nativeWritable);

            writable = nativeWritable > 0;

            return returnValue;
        }

        /// <summary>
        /// Determine if a feature is currently not writable
        /// </summary>
        /// <param name="feature">Name of feature to check</param>
        /// <param name="readOnly">True if the feature is currently read-only, otherwise will be false</param>
        /// <returns>AT_SUCCESS if function succeeds</returns>
        public int IsReadOnly(string feature, out bool readOnly)
        {
            int nativeReadOnly = 0;
            int returnValue = WelmeLioDeviceNativeWrapper.AT_IsReadOnly(hndl, feature, out nativeReadOnly);

            readOnly = nativeReadOnly > 0;

            return returnValue;
        }

        /// <summary>
        /// Set the value of a the specified feature of type integer
        /// </summary>
        /// <param name="feature">The name of the feature to set</param>
        /// <param name="value">The value to set the feature too</param>
        /// <returns>AT_SUCCESS if function succeeds</returns>
        public int SetInt(string feature, Int64 value)
        {
            return WelmeLioDeviceNativeWrapper.AT_SetInt(hndl, feature, value);
        }

        public int GetInt(string feature, out Int64 value)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetInt(hndl, feature, out value);
        }

        public int GetIntMax(string feature, out Int64 maxValue)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetIntMax(hndl, feature, out maxValue);
        }

        public int GetIntMin(string feature, out Int64 minValue)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetIntMin(hndl, feature, out minValue);
        }

        public int SetFloat(string feature, double value)
        {
            return WelmeLioDeviceNativeWrapper.AT_SetFloat(hndl, feature, value);
        }

        public int GetFloat(string feature, out double value)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetFloat(hndl, feature,out value);
        }

        public int GetFloatMax(string feature, out double maxValue)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetFloatMax(hndl, feature, out maxValue);
        }

        public int GetFloatMin(string feature, out double minValue)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetFloatMin(hndl, feature, out minValue);
        }

        public int SetBool(string feature, Int32 value)
        {
            return WelmeLioDeviceNativeWrapper.AT_SetBool(hndl, feature, value);
        }

        public int GetBool(string feature, out Int32 value)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetBool(hndl, feature,out value);
        }

        public int SetEnumIndex(string feature, Int32 value)
        {
            return WelmeLioDeviceNativeWrapper.AT_SetEnumIndex(hndl, feature, value);
        }

        public int SetEnumString(string feature, string String)
        {
            return WelmeLioDeviceNativeWrapper.AT_SetEnumString(hndl, feature, String);
        }

        public int GetEnumIndex(string feature, out Int32 value)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetEnumIndex(hndl, feature, out value);
        }

        public int GetEnumCount(string feature, out Int32 count)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetEnumCount(hndl, feature, out count);
        }

        public int IsEnumIndexAvailable(string feature, Int32 index, out Int32 available)
        {
            return WelmeLioDeviceNativeWrapper.AT_IsEnumIndexAvailable(hndl, feature, index, out available);
        }

        public int IsEnumIndexImplemented(string feature, Int32 index, out Int32 implemented)
        {
            return WelmeLioDeviceNativeWrapper.AT_IsEnumIndexImplemented(hndl, feature, index, out implemented);
        }

        public int GetEnumStringByIndex(string feature, int index, out string String, int stringLength)
        {
            // Capacity 255 becomes a length of 256. That matches the 255 characters plus
            // terminator the marshaler allocates, so longer enum strings do not fit.
            StringBuilder builder = new StringBuilder(255);

            int returnValue =  WelmeLioDeviceNativeWrapper.AT_GetEnumStringByIndex(hndl, feature, index, builder, builder.Capacity + 1);

            String = builder.ToString();

            return returnValue;
        }

        public int Command(string feature)
        {
            return WelmeLioDeviceNativeWrapper.AT_Command(hndl, feature);
        }

        public int SetString(string feature, string String)
        {
            return WelmeLioDeviceNativeWrapper.AT_SetString(hndl, feature, String);
        }

        public int GetString(string feature, out string String)
        {
            StringBuilder builder = new StringBuilder(255);

            // Same 256-character limit as GetEnumStringByIndex. GetStringMaxLength reports what a
            // feature may need.
            int returnValue = WelmeLioDeviceNativeWrapper.AT_GetString(hndl, feature, builder, builder.Capacity + 1);

            String = builder.ToString();

            return returnValue;
        }

        public int GetStringMaxLength(string feature, out Int32 maxStringLength)
        {
            return WelmeLioDeviceNativeWrapper.AT_GetStringMaxLength(hndl, feature, out maxStringLength);
        }

        /// <summary>
        /// bufferSize is passed through as a byte count. The array is pinned only until this call
        /// returns.
        /// </summary>
        public int QueueBuffer(byte[] buffer, Int32 bufferSize)
        {

            unsafe
            {

                fixed (byte* ptr = buffer)
                {

                    return WelmeLioDeviceNativeWrapper.AT_QueueBuffer(hndl, (IntPtr)ptr, bufferSize);
                }

            }

        }

        /// <summary>
        /// bufferSize counts UInt16 elements and is doubled to bytes. For example, 1024 pixels
        /// queue 2048 bytes.
        /// </summary>
        public int QueueBuffer(UInt16[] buffer, Int32 bufferSize)
        {

            unsafe
            {

                fixed (ushort* ptr = buffer)
                {

                    return WelmeLioDeviceNativeWrapper.AT_QueueBuffer(hndl, (IntPtr)ptr, bufferSize * 2);
                }

            }

        }

        /// <summary>
        /// ptr and ptrSize are copied straight from the native call. On a non-success return they
        /// hold whatever it left there, starting from Zero and 0.
        /// </summary>
        public int WaitBuffer(out IntPtr ptr, out Int32 ptrSize, UInt32 timeout)
        {

            IntPtr nativePtr = IntPtr.Zero;
            int nativeSize = 0;
            int returnValue = WelmeLioDeviceNativeWrapper.AT_WaitBuffer(hndl, out nativePtr, out nativeSize, timeout);


            ptr = nativePtr;
            ptrSize = nativeSize;

            return returnValue;
        }

        public int Flush()
        {
            return WelmeLioDeviceNativeWrapper.AT_Flush(hndl);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only from Dispose(). This class has no finalizer, so a device that is never
        /// disposed makes no native call. AT_Close releases this device's handle only; the library
        /// stays up for the factory.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                WelmeLioDeviceNativeWrapper.AT_Close(hndl);
            }
        }

    }
}
