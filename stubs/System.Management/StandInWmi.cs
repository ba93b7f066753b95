// Stand-in for the WMI repository (a Windows host service): answers WQL queries on
// Win32_PnPEntity and Win32_USBControllerDevice from the USB devices the stand-ins play: the
// printer stand-in's USB link (when it runs), a USB serial port for each serial link named COMn in
// the current directory (the path Mono's SerialPort opens for that port name) and the docking board
// played by the native Windows-API stand-in. Other classes have no instances here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using StandIn;

namespace System.Management
{
    internal static class StandInWmi
    {
        private const string UsbDeviceClassGuid = "{88bae032-5a81-49f0-bc3d-a4ff138216d6}";

        // select <properties> from <class> [where <property> (= | like) '<text>']
        private static readonly Regex Wql = new Regex(
            @"^\s*select\s+.+?\s+from\s+(\w+)(?:\s+where\s+(\w+)\s*(=|like)\s*(['""])((?:\\.|.)*?)\4)?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Runs a WQL data query. Property lists are not applied: every object has all its
        /// properties.
        /// </summary>
        internal static List<ManagementBaseObject> Query(string query)
        {
            Match match = Wql.Match(query);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid query: " + query);
            }

            IEnumerable<ManagementBaseObject> instances = Instances(match.Groups[1].Value);
            if (match.Groups[2].Success)
            {
                string property = match.Groups[2].Value;
                string text = Regex.Replace(match.Groups[5].Value, @"\\(.)", "$1");
                var pattern = new Regex(match.Groups[3].Value == "="
                    ? "^" + Regex.Escape(text) + "$"
                    : "^" + Regex.Escape(text).Replace("%", ".*").Replace("_", ".") + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                instances = instances.Where(o => o[property] != null && pattern.IsMatch(o[property].ToString()));
            }
            return instances.ToList();
        }

        private static List<ManagementBaseObject> Instances(string className)
        {
            var entities = new List<ManagementBaseObject>();
            using (TcpClient printer = StandInDevices.ConnectPrinter(out int vid, out int pid))
            {
                if (printer != null)
                {
                    entities.Add(PnPEntity(vid, pid, "1", "USB Printing Support", "USB Printing Support", "Microsoft",
                        "usbprint", "{36fc9e60-c465-11cf-8056-444553540000}"));
                }
                // The printer's identity when it is reached, none otherwise.
                foreach (string link in Directory.GetFiles(".", "COM*").Select(Path.GetFileName).Where(n => Regex.IsMatch(n, @"^COM\d+$")))
                {
                    entities.Add(PnPEntity(vid, pid, (entities.Count + 3).ToString(), "USB Serial Port (" + link + ")", "USB Serial Port", "Microsoft",
                        "usbser", "{4d36e978-e325-11ce-bfc1-08002be10318}"));
                }
            }
            entities.Add(PnPEntity(StandInDevices.DockingBoardVid, StandInDevices.DockingBoardPid, "2", "USB-PD Docking Board",
                "WinUsb Device", "WinUsb Device", "WINUSB", UsbDeviceClassGuid));

            switch (className.ToLowerInvariant())
            {
                case "win32_pnpentity":
                    return entities;
                case "win32_usbcontrollerdevice":
                    return entities.Select(UsbControllerDevice).ToList();
                default:
                    return new List<ManagementBaseObject>();
            }
        }

        /// <summary>A device on port <paramref name="port"/> of the first root hub; VID 0: no USB identity.</summary>
        private static ManagementBaseObject PnPEntity(int vid, int pid, string port, string name, string description,
            string manufacturer, string service, string classGuid)
        {
            string hardwareId = vid == 0 ? @"USB\UNKNOWN" : string.Format(@"USB\VID_{0:X4}&PID_{1:X4}", vid, pid);
            string deviceId = hardwareId + @"\5&2C4E3A1B&0&" + port;
            var properties = new PropertyDataCollection();
            properties.Add("Caption", name);
            properties.Add("ClassGuid", classGuid);
            properties.Add("ConfigManagerErrorCode", 0u);
            properties.Add("CreationClassName", "Win32_PnPEntity");
            properties.Add("Description", description);
            properties.Add("DeviceID", deviceId);
            properties.Add("HardwareID", new[] { hardwareId + "&REV_0100", hardwareId });
            properties.Add("Manufacturer", manufacturer);
            properties.Add("Name", name);
            properties.Add("PNPClass", classGuid == UsbDeviceClassGuid ? "USBDevice" : "USB");
            properties.Add("PNPDeviceID", deviceId);
            properties.Add("Present", true);
            properties.Add("Service", service);
            properties.Add("Status", "OK");
            properties.Add("SystemName", Environment.MachineName);
            return new ManagementObject(properties);
        }

        /// <summary>
        /// The association of a device with the USB controller it hangs on, as WMI object paths
        /// (backslashes in key values doubled).
        /// </summary>
        private static ManagementBaseObject UsbControllerDevice(ManagementBaseObject entity)
        {
            string root = @"\\" + Environment.MachineName + @"\root\cimv2:";
            var properties = new PropertyDataCollection();
            properties.Add("Antecedent", root + @"Win32_USBController.DeviceID=""PCI\\VEN_8086&DEV_A36D\\3&11583659&0&A0""");
            properties.Add("Dependent", root + "Win32_PnPEntity.DeviceID=\"" + entity["DeviceID"].ToString().Replace(@"\", @"\\") + "\"");
            return new ManagementObject(properties);
        }
    }
}
