using System;
using System.Collections.Generic;
using System.Globalization;
using DalriZo.Configuration;

namespace DalriZo.Common
{
    internal static class UsbPrinterMaps
    {
        /// <summary>
        /// Builds the VID:PID → Printer Model map from config (PV-only).
        /// VID is ConfigurationTelleNo.TactVendorId. PIDs come from ConfigurationTelleNo.
        /// </summary>
        public static Dictionary<string, string> BuildPvUsbPrintersMap(ConfigurationTelleNo cfg)
        {
            if (cfg == null) throw new ArgumentNullException("cfg");

            // The VID goes through the same normalizer as the lookup keys, so "0x04b8", "04B8" and
            // a decimal form all end up in one spelling.
            var vid = NormalizeHex16(ConfigurationTelleNo.TactVendorId);
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Keys look like "VID:PID" with both sides normalized to 4-hex uppercase.
            AddIfValid(map, vid, cfg.PvEdgePid, "EDGE");
            AddIfValid(map, vid, cfg.PvEdgePlusPid, "PLUS");
            AddIfValid(map, vid, cfg.PvM950Pid, "M950");

            return map;
        }

        /// <summary>
        /// Returns a friendly model name for a given VID:PID. If not found, returns false.
        /// </summary>
        public static bool TryResolveModelFromVidPid(Dictionary<string, string> vidPidToModel,
                                                     string vid, string pid, out string model)
        {
            model = null;
            if (vidPidToModel == null) return false;

            var key = MakeKey(NormalizeHex16(vid), NormalizeHex16(pid));
            // A bad or empty vid or pid normalizes to "0000", so it can only match an entry whose
            // key was also built from bad input.
            return vidPidToModel.TryGetValue(key, out model);
        }

        // ---------------------------
        // Internals
        // ---------------------------
        private static void AddIfValid(Dictionary<string, string> map, string vid, string pidStr, string model)
        {
            if (string.IsNullOrWhiteSpace(pidStr) || string.IsNullOrEmpty(model)) return;

            var pid = NormalizeHex16(pidStr);
            var key = MakeKey(vid, pid);

            // When two models share a PID, the first one added wins: EDGE, then PLUS, then M950.
            if (!map.ContainsKey(key))
                map.Add(key, model);
        }

        private static string MakeKey(string vid, string pid)
        {
            // Keep TryResolveModelFromVidPid and BuildPvUsbPrintersMap in sync.
            vid = NormalizeHex16(vid);
            pid = NormalizeHex16(pid);
            return vid + ":" + pid;
        }

        private static string NormalizeHex16(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex)) return "0000";
            hex = hex.Trim();
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                hex = hex.Substring(2);

            ushort val;
            // Hex is tried first, so "1234" is read as 0x1234. The decimal fallback only runs for
            // strings that are not valid hex, and no string of digits alone ever reaches it.
            if (!ushort.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val))
            {
                // fallback: maybe numeric decimal
                if (!ushort.TryParse(hex, NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
                    return "0000";
            }
            // The result is padded to 4 uppercase digits; for example, "0x4b8" gives "04B8".
            return val.ToString("X4", CultureInfo.InvariantCulture);
        }
    }
}
