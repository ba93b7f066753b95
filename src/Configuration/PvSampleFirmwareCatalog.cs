using System;

namespace DalriZo.Configuration
{
    /// <summary>
    /// Central place for the PV sample firmware paths: looked up by key (PV_SAMPLE_FW_*) or by
    /// printer model text.
    /// </summary>
    public sealed class PvSampleFirmwareCatalog
    {
        private readonly ConfigurationTelleNo _config;

        public PvSampleFirmwareCatalog(ConfigurationTelleNo config)
        {
            if (config == null) throw new ArgumentNullException("config");
            _config = config;
        }

        /// <summary>
        /// Maps the keys PV_SAMPLE_FW_EPIC_EDGE, _PLUS and _950 to a configured absolute path.
        /// Returns null when the key is not recognized.
        /// </summary>
        public string GetPathByKey(string referenceKey)
        {
            if (string.IsNullOrWhiteSpace(referenceKey))
                return null;

            // The key is trimmed and upper-cased, so matching ignores case and surrounding spaces.
            var k = referenceKey.Trim().ToUpperInvariant();
            if (k == "PV_SAMPLE_FW_EPIC_EDGE")
                return _config.PvSampleFirmwareEdge;
            if (k == "PV_SAMPLE_FW_EPIC_EDGE_PLUS")
                return _config.PvSampleFirmwareEdgePlus;
            if (k == "PV_SAMPLE_FW_EPIC_950")
                return _config.PvSampleFirmwareE950;

            return null;
        }

        /// <summary>
        /// Printer model strings (e.g. contains Edge+ vs Edge vs 950) — best-effort.
        /// </summary>
        public string GetPathForPrinterModel(string printerModelText)
        {
            if (string.IsNullOrWhiteSpace(printerModelText))
                return null;

            var m = printerModelText.Trim().ToUpperInvariant();
            // The order matters: "EDGE+" also contains "EDGE", so the Plus check must run before
            // the plain Edge check.
            if (m.Contains("EDGE+") || m.Contains("PLUS"))
                return _config.PvSampleFirmwareEdgePlus;
            // A text holding both "950" and "EDGE" resolves to 950, because this check comes
            // before the Edge one.
            if (m.Contains("950"))
                return _config.PvSampleFirmwareE950;
            if (m.Contains("EDGE"))
                return _config.PvSampleFirmwareEdge;

            return null;
        }
    }
}
