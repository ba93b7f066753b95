using DalriZo.Security;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Creates the application's services once and initializes them.
    /// </summary>
    public static class ServiceManager
    {
        public static UsbDeviceDescriptor UsbDeviceDescriptor { get; private set; }

        public static void Initialize()
        {
            UsbDeviceDescriptor = new UsbDeviceDescriptor();
            var featureAllocator = new FeatureAllocator();
            ((IService)UsbDeviceDescriptor).InitializeService();
            ((IService)featureAllocator).InitializeService();
        }
    }
}
