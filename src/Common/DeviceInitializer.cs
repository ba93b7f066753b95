/*
 * Maps printer model names to USB product IDs and passes the VID and PID, as four-digit uppercase
 * hex, to the shared UsbFilter before it builds its filter. The CLI path configures the filter
 * only when it is not yet configured and reports failures through an error string. SetupUsbFilter
 * rebuilds the filter on every call except for the USBPD model, and ShouldConfigureUsbFilter tells
 * callers when that is needed.
 */
using DalriZo.Configuration;
using DalriZo.Utilities;
using System;
using System.Windows.Forms;

namespace DalriZo.Common
{
    public static class DeviceInitializer
    {
        public static bool TryInitializeUsbInterfaceForCli(string model, int vid, out string error)
        {
            error = null;
            // A PID of 0 is the switch's fallback for any unlisted name, so it doubles as the
            // unsupported-model signal.
            int pid = GetPidFromModel(model);
            if (pid == 0)
            {
                error = $"Model \"{model}\" is not supported with USB Interface.";
                return false;
            }

            try
            {
                var usbFilter = UsbFilter.Instance;
                if (!usbFilter.IsConfigured)
                {
                    // X4 pads to four uppercase hex digits, e.g. vid 418 becomes "01A2".
                    usbFilter.Vid = vid.ToString("X4");
                    usbFilter.Pid = pid.ToString("X4");
                    usbFilter.UsbBuildFilter();
                }

                // no UI work here!
                return true;
            }
            catch (Exception ex)
            {
                error = $"CLI USB initialization failed: {ex.Message}";
                return false;
            }
        }
        /// <summary>
        /// Matching is exact and case-sensitive; null or any other string yields 0.
        /// </summary>
        public static int GetPidFromModel(string model) =>
            model switch
            {
                "Edge" => TelleNoUsbDeviceDescriptors.EdgeDescriptor.ProductId,
                "Edge+" => TelleNoUsbDeviceDescriptors.EdgePlusDescriptor.ProductId,
                "TR80" => TelleNoUsbDeviceDescriptors.TR80Descriptor.ProductId,
                "M9000 V1" => TelleNoUsbDeviceDescriptors.M9000V1Descriptor.ProductId,
                "M9000 V2" => TelleNoUsbDeviceDescriptors.M9000V2Descriptor.ProductId,
                "M9000 V3" => TelleNoUsbDeviceDescriptors.M9000V3Descriptor.ProductId,
                "E880" => TelleNoUsbDeviceDescriptors.E880Descriptor.ProductId,
                "E8850" => TelleNoUsbDeviceDescriptors.E8850Descriptor.ProductId,
                "BOHA! WS_T2" => TelleNoUsbDeviceDescriptors.BohaWsT2Descriptor.ProductId,
                "M950" => TelleNoUsbDeviceDescriptors.M950Descriptor.ProductId,
                "Ultra" => TelleNoUsbDeviceDescriptors.UltraDescriptor.ProductId,
                "USBPD" => TelleNoUsbDeviceDescriptors.USBPDDescriptor.ProductId,
                _ => 0
            };

        /// <summary>
        /// True when no filter instance exists yet or the caller reports a device change.
        /// </summary>
        public static bool ShouldConfigureUsbFilter(bool usbDeviceChanged) =>
            !UsbFilter.IsInstantiated || usbDeviceChanged;

        public static void SetupUsbFilter(string model, int vid, int pid)
        {
            var usbFilter = UsbFilter.Instance;
            // Unlike the CLI path, this ignores IsConfigured and rebuilds whenever the model is
            // not USBPD.
            if (model != Printers.USBPD.ToString())
            {
                usbFilter.Vid = vid.ToString("X4");
                usbFilter.Pid = pid.ToString("X4");
                usbFilter.UsbBuildFilter();
            }
        }
    }
}
