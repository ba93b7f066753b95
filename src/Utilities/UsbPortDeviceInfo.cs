/*
 * Holds four descriptive strings for a port device, set by the constructor; the private setters
 * keep them read-only outside the class.
 */
namespace DalriZo.Utilities
{
    class UsbPortDeviceInfo
    {
        public UsbPortDeviceInfo(string deviceID, string pnpDeviceID, string description, string name)
        {
            DeviceID = deviceID;
            PnpDeviceID = pnpDeviceID;
            Description = description;
            Name = name;
        }

        public string DeviceID { get; private set; }
        public string PnpDeviceID { get; private set; }
        public string Description { get; private set; }
        public string Name { get; private set; }
    }
}
