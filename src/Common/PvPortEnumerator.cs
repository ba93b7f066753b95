using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using DalriZo.Configuration;

namespace DalriZo.Common
{
    public sealed class PvEndpointInfo
    {
        public string Caption { get; set; }
        public string Model { get; set; } // printer model , if mapped
        public string Vid { get; set; }
        public string Pid { get; set; }
        public string ComPort { get; set; } // serial comm port assigned to usb device
        public string FriendlyName { get; set; }
        public string PnpDeviceId { get; set; }

        public override string ToString() => Caption ?? base.ToString();
    }

    /// <summary>
    /// Lists serial ports from Windows PnP devices through WMI and tags the ones whose VID/PID maps
    /// to a printer model.
    /// </summary>
    internal static class PvPortEnumerator
    {
        /// <summary>
        /// One entry per COMx (serial port) found among the PnP devices.
        /// Duplicates are removed by (ComPort, Vid, Pid).
        /// </summary>
        public static List<PvEndpointInfo> GetPvPrinterEndpoints(ConfigurationTelleNo cfg)
        {
            if (cfg == null) throw new ArgumentNullException(nameof(cfg));

            // Build VID/PID → model map
            var map = UsbPrinterMaps.BuildPvUsbPrintersMap(cfg);

            var raw = new List<PvEndpointInfo>();

            foreach (var r in EnumeratePnPComPorts())
            {
                // Devices without a VID/PID in their id are still listed, with a null model.
                TryParseVidPid(r.PnpDeviceId, out var vid, out var pid);

                string model = null;
                if (!string.IsNullOrEmpty(vid) && !string.IsNullOrEmpty(pid))
                {
                    UsbPrinterMaps.TryResolveModelFromVidPid(map, vid, pid, out model);
                }

                var caption = MakeCaption(model, vid, pid, r.FriendlyName, r.ComPort);

                raw.Add(new PvEndpointInfo
                {
                    Caption = caption,
                    Model = model,                 // null if unknown
                    Vid = vid,
                    Pid = pid,
                    ComPort = r.ComPort,
                    FriendlyName = r.FriendlyName,
                    PnpDeviceId = r.PnpDeviceId
                });
            }

            // De-dupe by (ComPort, Vid, Pid)
            var deduped = raw
                .GroupBy(e => $"{(e.ComPort ?? "").ToUpperInvariant()}|{(e.Vid ?? "").ToUpperInvariant()}|{(e.Pid ?? "").ToUpperInvariant()}",
                         StringComparer.Ordinal)
                .Select(g => g.First());

            // Stable sort: numeric COM if present, else caption
            return deduped
                .OrderBy(r => ExtractComOrdinal(r.ComPort))
                .ThenBy(r => r.Caption, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Thin wrapper that returns FRIENDLY ENTRIES ONLY (combo/dropdown).
        /// </summary>
        public static List<string> GetFriendlyPvPrinterPorts(ConfigurationTelleNo cfg)
            => GetPvPrinterEndpoints(cfg).Select(e => e.Caption).ToList();

        // ------------------- Internals -------------------

        // Tolerant friendly name → COM extraction:
        //   "USB Serial Port (COM5)", "Silicon Labs CP210x USB to UART Bridge (COM5)"
        //   "Prolific USB-to-Serial Comm Port (COM5)" etc.
        private static IEnumerable<_PnPRow> EnumeratePnPComPorts()
        {
            var q = new SelectQuery("SELECT Name, PNPDeviceID FROM Win32_PnPEntity");
            using (var searcher = new ManagementObjectSearcher(q))
            using (var coll = searcher.Get())
            {
                // Only entries whose Name contains "(COMn)" are kept; the enumeration is lazy, so
                // the searcher stays open until the caller finishes.
                foreach (ManagementObject mo in coll)
                {
                    var name = Convert.ToString(mo["Name"], CultureInfo.InvariantCulture);
                    if (string.IsNullOrWhiteSpace(name)) continue;
                    if (name.IndexOf("(COM", StringComparison.OrdinalIgnoreCase) < 0) continue;

                    var com = ExtractComFromName(name);
                    if (string.IsNullOrEmpty(com)) continue;

                    var pnp = Convert.ToString(mo["PNPDeviceID"], CultureInfo.InvariantCulture);

                    yield return new _PnPRow
                    {
                        FriendlyName = name,
                        PnpDeviceId = pnp,
                        ComPort = com
                    };
                }
            }
        }

        private static string ExtractComFromName(string name)
        {
            var m = Regex.Match(name ?? string.Empty, @"\((COM\d+)\)", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.ToUpperInvariant() : null;
        }

        private static int ExtractComOrdinal(string com)
        {
            if (string.IsNullOrWhiteSpace(com)) return int.MaxValue;
            var m = Regex.Match(com, @"^COM(\d+)$", RegexOptions.IgnoreCase);
            return (m.Success && int.TryParse(m.Groups[1].Value, out var n)) ? n : int.MaxValue;
        }

        private static void TryParseVidPid(string pnpDeviceId, out string vid, out string pid)
        {
            vid = null; pid = null;
            if (string.IsNullOrWhiteSpace(pnpDeviceId)) return;

            // Handles VID_xxxx&PID_xxxx and VID_xxxx&PID_xxxx&MI_xx etc.
            var m = Regex.Match(pnpDeviceId, @"VID[_\-]?([0-9A-Fa-f]{4}).*PID[_\-]?([0-9A-Fa-f]{4})");
            if (m.Success)
            {
                vid = m.Groups[1].Value.ToUpperInvariant();
                pid = m.Groups[2].Value.ToUpperInvariant();
            }
        }

        // Show VID/PID when known. If model is known, show it too.
        // Example:
        //   "E950 (01A2:023E) — USB Serial Port (COM5)"
        //   "COM7 (4B43:3028) — CH340 (COM7)"   // model unknown yet
        private static string MakeCaption(string model, string vid, string pid, string friendlyName, string com)
        {
            // The model appears first so the caption parsers can read it as the text before " (".
            if (!string.IsNullOrWhiteSpace(model) && !string.IsNullOrWhiteSpace(vid) && !string.IsNullOrWhiteSpace(pid))
                return $"{model} ({vid}:{pid}) — {SafeName(friendlyName, com)}";

            if (!string.IsNullOrWhiteSpace(vid) && !string.IsNullOrWhiteSpace(pid))
                return $"{com ?? "COM?"} ({vid ?? "0000"}:{pid ?? "0000"}) — {SafeName(friendlyName, com)}";

            // Extremely defensive fallback
            return $"{com ?? "COM?"} — {SafeName(friendlyName, com)}";
        }

        private static string SafeName(string friendlyName, string com)
        {
            // Use friendly name if present, else something generic.
            return !string.IsNullOrWhiteSpace(friendlyName) ? friendlyName : (com ?? "Serial Port");
        }

        private sealed class _PnPRow
        {
            public string FriendlyName { get; set; }
            public string PnpDeviceId { get; set; }
            public string ComPort { get; set; } // normalized UPPER
        }
    }
}
