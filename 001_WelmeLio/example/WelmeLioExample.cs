/*
 * Shows the call order a caller of the WelmeLio library follows, and prints each result to the
 * console. A factory opens device 0, and exposure and image features are read and set by name. Two
 * buffers are sized from ImageSizeBytes, pinned and queued before acquisition starts. Each
 * returned frame pointer is matched against the pinned addresses, and the pins are freed only
 * after the stop and the flush. The first buffer is then converted to Mono8 with ZallevelUtility.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio
{
    /// <summary>
    /// What a caller of the library does: start the factory, open camera 0, read and set the
    /// exposure, queue two buffers, acquire both frames, convert one with ZallevelUtility.
    /// </summary>
    class WelmeLioExample
    {
        static void Main()
        {
            // The nested usings dispose the device before the factory that created it.
            using (WelmeLioDeviceFactory factory = new WelmeLioDeviceFactory())
            using (WelmeLioDevice device = factory.Create(0))
            {
                double exposure;
                device.GetFloat("ExposureTime", out exposure);
                Console.WriteLine("ExposureTime read : " + exposure + " s");
                // SetFloat's return value is printed as a status, and the value is re-read
                // afterwards to show what the device accepted.
                Console.WriteLine("ExposureTime set  : status " + device.SetFloat("ExposureTime", 0.02));
                device.GetFloat("ExposureTime", out exposure);
                Console.WriteLine("ExposureTime now  : " + exposure + " s");

                // ImageSizeBytes, not width times height, sizes the queued buffers; stride is kept
                // for the conversion below.
                long width, height, stride, imageSize;
                int encodingIndex;
                string encoding;
                device.GetInt("AOIWidth", out width);
                device.GetInt("AOIHeight", out height);
                device.GetInt("AOIStride", out stride);
                device.GetInt("ImageSizeBytes", out imageSize);
                device.GetEnumIndex("PixelEncoding", out encodingIndex);
                // The index read just above selects the encoding name, and 256 is passed as the
                // string capacity.
                device.GetEnumStringByIndex("PixelEncoding", encodingIndex, out encoding, 256);
                Console.WriteLine("Image             : " + width + " x " + height + " " + encoding + ", " + imageSize + " bytes");

                // The native side writes into the buffers after QueueBuffer returns: keep them pinned until then.
                byte[][] buffers = { new byte[imageSize], new byte[imageSize] };
                // Pinning gives each buffer a fixed address, which is also what identifies a
                // returned frame below.
                GCHandle[] pins = { GCHandle.Alloc(buffers[0], GCHandleType.Pinned), GCHandle.Alloc(buffers[1], GCHandleType.Pinned) };
                foreach (byte[] buffer in buffers)
                {
                    device.QueueBuffer(buffer, (int)imageSize);
                }
                // Acquisition starts only after both buffers are queued, so the first frames have
                // somewhere to land.
                device.Command("AcquisitionStart");
                for (int i = 0; i < 2; i++)
                {
                    IntPtr ptr;
                    int ptrSize;
                    // 1000 is the wait timeout, and ptr and ptrSize describe the filled buffer.
                    int status = device.WaitBuffer(out ptr, out ptrSize, 1000);
                    // The buffer the frame went into, 1 or 2 (0: neither).
                    int bufferNumber = 0;
                    // The loop stops at the first pinned address equal to ptr; if none matches,
                    // bufferNumber stays 0.
                    for (int j = 0; j < pins.Length && bufferNumber == 0; j++)
                    {
                        if (pins[j].AddrOfPinnedObject() == ptr)
                        {
                            bufferNumber = j + 1;
                        }
                    }
                    Console.WriteLine("Frame " + (i + 1) + "           : status " + status + ", " + ptrSize + " bytes, buffer " + bufferNumber);
                }
                device.Command("AcquisitionStop");
                device.Flush();
                // The pins are freed only after AcquisitionStop and Flush, so the buffers no
                // longer move while the native side may still write to them.
                foreach (GCHandle pin in pins)
                {
                    pin.Free();
                }

                // Mono8 takes one byte per pixel with no row padding; for example, 640 x 480 gives
                // 307200 bytes.
                byte[] converted = new byte[width * height];
                using (ZallevelUtility utility = new ZallevelUtility())
                {
                    // The source encoding comes from the device, and the stride is passed
                    // separately from the width.
                    int status = utility.ConvertBuffer(buffers[0], converted, width, height, stride, encoding, "Mono8");
                    Console.WriteLine("Frame 1 as Mono8  : status " + status + ", first pixels " + string.Join(" ", converted[0], converted[1], converted[2])
                        + ", last pixel " + converted[converted.Length - 1]);
                }
            }
        }
    }
}
