using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DalriZo.Configuration;

namespace DalriZo.Common
{
    public static class PvModelResolver
    {
        /// <summary>
        /// Tries sources in order: UI selection, saved COM port, last saved caption text, then any
        /// endpoint whose VID/PID maps to a model. Returns null if none works.
        /// </summary>
        public static string ResolveBestEffortPvModel(ConfigurationTelleNo cfg, ComboBox pvComboBox)
        {
            if (cfg == null)
                return null;

            // 1) Prefer what the user explicitly chose in the combo box.
            var fromUi = ExtractModelFromCaption(pvComboBox?.SelectedItem as string);
            if (!string.IsNullOrEmpty(fromUi))
                return fromUi;

            // 2) Try real Pv endpoint enumeration using saved PvSerialComPort.
            string savedCom = SafeUpper(cfg.PvSerialComPort);
            if (!string.IsNullOrEmpty(savedCom))
            {
                var endpoints = PvPortEnumerator.GetPvPrinterEndpoints(cfg);
                // COM names are compared upper-cased and trimmed on both sides.
                var exact = endpoints.FirstOrDefault(x =>
                    string.Equals(SafeUpper(x.ComPort), savedCom, StringComparison.Ordinal));

                if (exact != null && !string.IsNullOrEmpty(exact.Model))
                    return exact.Model;
            }

            // 3) Fall back to LastSelectedEndpointText if it includes a model.
            var fromLastText = ExtractModelFromCaption(SafeUpper(cfg.LastSelectedEndpointText));
            if (!string.IsNullOrEmpty(fromLastText))
                return fromLastText;

            // 4) As a last resort, resolve the model from each endpoint's VID/PID.
            var usbMap = UsbPrinterMaps.BuildPvUsbPrintersMap(cfg);
            // The first endpoint in COM order that resolves wins.
            foreach (var ep in PvPortEnumerator.GetPvPrinterEndpoints(cfg))
            {
                if (string.IsNullOrEmpty(ep.Vid) || string.IsNullOrEmpty(ep.Pid))
                    continue;

                if (UsbPrinterMaps.TryResolveModelFromVidPid(usbMap, ep.Vid, ep.Pid, out var model)
                    && !string.IsNullOrEmpty(model))
                {
                    return model;
                }
            }

            return null;
        }

        /// <summary>
        /// Expected caption format: "E950 (01A2:023E) — USB Serial (COM5)"
        /// We extract "E950".
        /// </summary>
        public static string ExtractModelFromCaption(string caption)
        {
            // Takes the text before the first " (". A caption without a model starts with the COM
            // name, so "COM7 (4B43:3028) — ..." yields null.
            if (string.IsNullOrWhiteSpace(caption))
                return null;

            int idx = caption.IndexOf(" (", StringComparison.Ordinal);
            if (idx > 0)
            {
                var left = caption.Substring(0, idx).Trim();
                if (!string.IsNullOrWhiteSpace(left) && !Regex.IsMatch(left, @"^COM\d+\b", RegexOptions.IgnoreCase))
                    return left;
            }

            return null;
        }

        private static string SafeUpper(string s)
            => string.IsNullOrWhiteSpace(s) ? null : s.Trim().ToUpperInvariant();
    }
}
