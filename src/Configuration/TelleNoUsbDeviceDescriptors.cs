/*
 * Fills the shared USB descriptor registry in ServiceManager with one entry per printer key. Each
 * entry pairs the single vendor id held here with a product id read from the workstation
 * configuration. The static properties read entries back by key from the same registry.
 * Construction alone registers nothing; the configured entries appear only after
 * RegisterDescriptorsConfig runs.
 */
using DalriZo.Utilities;
using DalriZo.Workstation;

namespace DalriZo.Configuration
{
    public class TelleNoUsbDeviceDescriptors : Printers
    {
        /// <summary>
        /// Every entry registered below uses this one vendor id. The field is static and writable,
        /// so a change made before RegisterDescriptorsConfig applies to all entries it registers.
        /// </summary>
        public static string TactVendorId = "0613";

        /// <summary>
        /// Stays null until RegisterDescriptorsConfig assigns it from the workstation singleton.
        /// </summary>
        private ConfigurationTelleNo Config;
        
        /// <summary>
        /// Calls only RegisterNonConfigurableDescriptors, whose body is empty, so constructing an
        /// instance leaves the registry untouched.
        /// </summary>
        public TelleNoUsbDeviceDescriptors()
        {
            RegisterNonConfigurableDescriptors();
        }
        
        /// <summary>
        /// Each getter queries the registry on every access rather than caching, so it returns
        /// whatever was registered most recently under that key.
        /// </summary>
        public static UsbDeviceInfo EdgeDescriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.EDGE);
        public static UsbDeviceInfo EdgePlusDescriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.EDGEPLUS);
        public static UsbDeviceInfo TR80Descriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.TR80);
        public static UsbDeviceInfo E880Descriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.E880);
        public static UsbDeviceInfo E8850Descriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.E8850);
        public static UsbDeviceInfo M9000V1Descriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.M9000V1);
        public static UsbDeviceInfo M9000V2Descriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.M9000V2);
        public static UsbDeviceInfo M9000V3Descriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.M9000V3);
        public static UsbDeviceInfo M950Descriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.M950);
        public static UsbDeviceInfo UltraDescriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.ULTRA);
        public static UsbDeviceInfo USBPDDescriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.USBPD);
        public static UsbDeviceInfo BohaWsT2Descriptor => ServiceManager.UsbDeviceDescriptor.GetDescriptor(Printers.BOHAWST2);

        private static void RegisterNonConfigurableDescriptors()
        {
        }

        public void RegisterDescriptorsConfig()
        {
            // Reads the configuration at call time, so a later call picks up product ids that have
            // changed since.
            Config = WorkstationTelleNo.Instance.Config;

            UsbDeviceDescriptor descriptor = ServiceManager.UsbDeviceDescriptor;
            // Runs before any registration, so the entries below go into a registry this call has
            // just unloaded.
            descriptor.UnloadDescriptors();

            descriptor.RegisterDescriptor(Printers.EDGE, new UsbDeviceInfo(TactVendorId, Config.EdgePid));
            descriptor.RegisterDescriptor(Printers.EDGEPLUS, new UsbDeviceInfo(TactVendorId, Config.EdgePlusPid));
            descriptor.RegisterDescriptor(Printers.TR80, new UsbDeviceInfo(TactVendorId, Config.TR80Pid));
            descriptor.RegisterDescriptor(Printers.M9000V1, new UsbDeviceInfo(TactVendorId, Config.M9000V1Pid));
            descriptor.RegisterDescriptor(Printers.M9000V2, new UsbDeviceInfo(TactVendorId, Config.M9000V2Pid));
            descriptor.RegisterDescriptor(Printers.M9000V3, new UsbDeviceInfo(TactVendorId, Config.M9000V3Pid));
            descriptor.RegisterDescriptor(Printers.E880, new UsbDeviceInfo(TactVendorId, Config.E880Pid));
            descriptor.RegisterDescriptor(Printers.E8850, new UsbDeviceInfo(TactVendorId, Config.E8850Pid));
            descriptor.RegisterDescriptor(Printers.BOHAWST2, new UsbDeviceInfo(TactVendorId, Config.BohaWsT2Pid));
            descriptor.RegisterDescriptor(Printers.M950, new UsbDeviceInfo(TactVendorId, Config.M950Pid));
            descriptor.RegisterDescriptor(Printers.ULTRA, new UsbDeviceInfo(TactVendorId, Config.UltraPid));
            descriptor.RegisterDescriptor(Printers.USBPD, new UsbDeviceInfo(TactVendorId, Config.UsbPdPid));
            // XLDOCKING is registered here, but no static property in this class reads it back.
            descriptor.RegisterDescriptor(Printers.XLDOCKING, new UsbDeviceInfo(TactVendorId, Config.XlDockingPid));
        }
    }
}
