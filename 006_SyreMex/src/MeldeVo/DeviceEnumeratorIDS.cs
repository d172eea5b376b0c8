/*
 * Builds a list of camera descriptors by reading the camera count from the wrapper, sizing a
 * camera-list structure to that count and passing it to GetCameraList, then copying each entry's
 * identifiers into a Device.
 */
using System;
using System.Collections.Generic;


namespace MeldeVo
{
    class DeviceEnumeratorIDS
    {
        public static List<Device> EnumerateDevices()
        {
            List<Device> devices = new List<Device>();

            uEye_Wrapper myUeyeWrapperObj = new uEye_Wrapper();
            Int32 camera_count = 0;
            // The count is read first because the list's array and dwCount are both sized from it.
            uEye_Wrapper.GetNumberOfCameras(ref camera_count);
            uEye_Wrapper.UEYE_CAMERA_LIST count;
            count = new uEye_Wrapper.UEYE_CAMERA_LIST();
            count.uci = new uEye_Wrapper.UEYE_CAMERA_INFO[camera_count];
            count.dwCount = camera_count;
            myUeyeWrapperObj.GetCameraList(ref count);

            for (int i = 0; i < camera_count; ++i)
            {
                Device devInfo = new Device();
                
                {
                    // Device ID and serial are joined with no separator, so ID 1 with serial
                    // "4002" gives "14002".
                    devInfo.Name = count.uci[i].dwDeviceID.ToString() + count.uci[i].SerNo.ToString();
                    devInfo.Model = count.uci[i].Model;
                    devInfo.Serial = count.uci[i].SerNo;
                    // Index is the entry's position in the returned camera list.
                    devInfo.Index = (uint)i;
                    devices.Add(devInfo);
                }
            }

            return devices;
        }

        public class Device
        {
            public string Name;
            public uint Index;
            public string Model;
            public string Serial;
        }

    }
}
