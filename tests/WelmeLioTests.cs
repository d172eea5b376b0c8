/*
 * Exercises the WelmeLio wrapper. A WelmeLioDeviceFactory opens cameras by index, and each device
 * gets and sets typed features by name, returning 0 on success or a WelmeLioErrorCodes value.
 * Devices also take pinned buffers in a queue and hand them back filled once acquisition starts,
 * while ZallevelUtility converts pixel buffers between encodings. Every device is disposed before
 * its factory, as the nested using blocks require.
 */
using System;
using System.Runtime.InteropServices;
using WelmeLio;
using Xunit;

namespace Tests
{
    /// <summary>The WelmeLio library against the camera SDK stand-in (stubs/WelmeLioSdk).</summary>
    public class WelmeLioTests
    {
        [Fact]
        public void SetsAndGetsFeaturesWithinTheirRange()
        {
            using (var factory = new WelmeLioDeviceFactory())
            using (var device = factory.Create(0))
            {
                double exposure, min, max;
                Assert.Equal(0, device.GetFloatMin("ExposureTime", out min));
                Assert.Equal(0, device.GetFloatMax("ExposureTime", out max));
                // Setting exactly the maximum succeeds and reads back unchanged. Together with the
                // OUTOFRANGE result for widthMax + 1, this shows the limits are inclusive.
                Assert.Equal(0, device.SetFloat("ExposureTime", max));
                Assert.Equal(0, device.GetFloat("ExposureTime", out exposure));
                Assert.Equal(max, exposure);
                Assert.True(min < max);

                long width, widthMax, size;
                Assert.Equal(0, device.GetIntMax("AOIWidth", out widthMax));
                Assert.Equal(0, device.SetInt("AOIWidth", widthMax));
                Assert.Equal(0, device.GetInt("AOIWidth", out width));
                Assert.Equal(widthMax, width);
                Assert.Equal((int)WelmeLioErrorCodes.AT_ERR_OUTOFRANGE, device.SetInt("AOIWidth", widthMax + 1));

                // Mono32 takes 4 bytes per pixel, and ImageSizeBytes is read after the change, so
                // it must already be recomputed. A 640 × 480 area, for example, would give 640 ×
                // 480 × 4 = 1,228,800 bytes.
                Assert.Equal(0, device.SetEnumString("PixelEncoding", "Mono32"));
                Assert.Equal(0, device.GetInt("ImageSizeBytes", out size));
                long height;
                device.GetInt("AOIHeight", out height);
                Assert.Equal(widthMax * height * 4, size);
            }
        }

        [Fact]
        public void SettingAReadOnlyOrUnknownFeatureReturnsTheSdkError()
        {
            using (var factory = new WelmeLioDeviceFactory())
            using (var device = factory.Create(0))
            {
                // ImageSizeBytes and SerialNumber can be read but not written. An unknown name
                // gives NOTIMPLEMENTED rather than an exception.
                Assert.Equal((int)WelmeLioErrorCodes.AT_ERR_READONLY, device.SetInt("ImageSizeBytes", 16));
                Assert.Equal((int)WelmeLioErrorCodes.AT_ERR_READONLY, device.SetString("SerialNumber", "X"));
                Assert.Equal((int)WelmeLioErrorCodes.AT_ERR_NOTIMPLEMENTED, device.SetFloat("NoSuchFeature", 1));
            }
        }

        [Fact]
        public void WaitBufferReturnsQueuedBuffersInOrderThenTimesOut()
        {
            using (var factory = new WelmeLioDeviceFactory())
            using (var device = factory.Create(0))
            {
                long size;
                device.GetInt("ImageSizeBytes", out size);
                // Each ushort array holds size / 2 elements, that is size bytes, one full frame.
                // Pinning keeps each array at a fixed address while the device writes into it.
                var buffers = new[] { new ushort[size / 2], new ushort[size / 2] };
                var pins = new[] { GCHandle.Alloc(buffers[0], GCHandleType.Pinned), GCHandle.Alloc(buffers[1], GCHandleType.Pinned) };
                try
                {
                    Assert.Equal(0, device.QueueBuffer(buffers[0], (int)size / 2));
                    Assert.Equal(0, device.QueueBuffer(buffers[1], (int)size / 2));
                    Assert.Equal(0, device.Command("AcquisitionStart"));
                    foreach (var pin in pins)
                    {
                        IntPtr ptr;
                        int ptrSize;
                        // Buffers come back in the order they were queued. Each returned pointer
                        // is the pinned address of the matching array, with the full frame size.
                        Assert.Equal(0, device.WaitBuffer(out ptr, out ptrSize, 1000));
                        Assert.Equal(pin.AddrOfPinnedObject(), ptr);
                        Assert.Equal(size, ptrSize);
                    }
                    Assert.Equal(10 + 1, buffers[1][0]);   // 10 ms exposure, second frame
                    IntPtr none;
                    int noneSize;
                    // With both queued buffers used up, a 20 ms wait returns TIMEDOUT instead of
                    // blocking.
                    Assert.Equal((int)WelmeLioErrorCodes.AT_ERR_TIMEDOUT, device.WaitBuffer(out none, out noneSize, 20));
                    device.Command("AcquisitionStop");
                }
                finally
                {
                    // The handles are freed even when an assert fails, so no array stays pinned
                    // after the test.
                    foreach (var pin in pins) pin.Free();
                }
            }
        }

        [Fact]
        public void ConvertBufferConvertsBetweenEncodings()
        {
            // Two Mono16 pixels per row, rows 6 bytes apart (2 bytes of padding).
            byte[] mono16 = { 1, 0, 0x2C, 0x01, 0, 0, 255, 0, 0, 1, 0, 0 };
            byte[] mono8 = new byte[4];
            using (var utility = new ZallevelUtility())
            {
                // The 6 passed here is the row stride in bytes, covering 2 pixels of 2 bytes plus
                // 2 bytes of padding. Asking for "RGB" output returns STRINGNOTIMPLEMENTED.
                Assert.Equal(0, utility.ConvertBuffer(mono16, mono8, 2, 2, 6, "Mono16", "Mono8"));
                Assert.Equal((int)WelmeLioErrorCodes.AT_ERR_STRINGNOTIMPLEMENTED, utility.ConvertBuffer(mono16, mono8, 2, 2, 6, "Mono16", "RGB"));
            }
            // The check runs after the failed "RGB" call, so that call must not have altered the
            // Mono8 result.
            Assert.Equal(new byte[] { 1, 255, 255, 255 }, mono8);
        }

        [Fact]
        public void CreateOnAMissingCameraThrows()
        {
            using (var factory = new WelmeLioDeviceFactory())
            {
                // A missing camera index makes Create throw InvalidOperationException rather than
                // return an error code.
                Assert.Throws<InvalidOperationException>(() => factory.Create(1));
            }
        }

        [Fact]
        public void DisposingADeviceLeavesTheFactoryUsable()
        {
            using (var factory = new WelmeLioDeviceFactory())
            {
                // Disposing one device must not close the factory. A second Create on the same
                // index must give a device whose features still answer.
                factory.Create(0).Dispose();
                using (var device = factory.Create(0))
                {
                    double exposure;
                    Assert.Equal(0, device.GetFloat("ExposureTime", out exposure));
                }
            }
        }
    }
}
