// Stand-in for the rzdevicedll COM server's device enumerator (coclass rzdevicedllLib.DeviceEnumerator): lists the attached devices.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace rzdevicedllLib
{
    /// <summary>
    /// Enumerates the devices attached to the machine. Plugging a device in is adding it to Devices; unplugging it is removing it.
    /// </summary>
    public class DeviceEnumerator
    {
        /// <summary>
        /// The attached devices, in the order the server enumerates them
        /// </summary>
        public static List<Device> Devices = new List<Device>();

        /// <summary>
        /// Gives the device at the index; past the last one it fails, as the server does
        /// </summary>
        public void EnumDevices(uint index, out Device ppDevice)
        {
            lock (Devices)
            {
                if (index >= Devices.Count)
                {
                    throw new COMException("No more devices", unchecked((int)0x80070103));
                }
                ppDevice = Devices[(int)index];
            }
        }
    }
}
