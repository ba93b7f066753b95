using System.Collections.Generic;
using System.Management;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Lists the USB devices Windows knows, through WMI.
    /// </summary>
    internal class GetUSBDevice
    {
        /// <summary>
        /// One entry per Win32_PnPEntity whose DeviceID is a USB one.
        /// </summary>
        public List<UsbPortDeviceInfo> GetUSBDevices()
        {
            var devices = new List<UsbPortDeviceInfo>();
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE 'USB%'"))
            using (ManagementObjectCollection collection = searcher.Get())
            {
                foreach (ManagementBaseObject device in collection)
                {
                    devices.Add(new UsbPortDeviceInfo((string)device["DeviceID"], (string)device["PNPDeviceID"],
                        (string)device["Description"], (string)device["Name"]));
                }
            }
            return devices;
        }
    }
}
