using System;

namespace DalriZo.Common
{
    internal static class PrinterCommandBuilder
    {
        /// <summary>
        /// CLI status probe command for the given model key.
        /// </summary>
        public static byte[] BuildGetStatusCommand(string modelKey)
        {
            // Default: GS y for every model.
            if (string.IsNullOrWhiteSpace(modelKey)) return new byte[] { 0x1D, 0x79 }; // GS y

            var key = modelKey.Trim();
            if (key.Equals("E950", StringComparison.OrdinalIgnoreCase)) return new byte[] { 0x1D, 0x79 };
            if (key.Equals("EDGE", StringComparison.OrdinalIgnoreCase)) return new byte[] { 0x1D, 0x79 };
            if (key.Equals("PLUS", StringComparison.OrdinalIgnoreCase)) return new byte[] { 0x1D, 0x79 };

            return new byte[] { 0x1D, 0x79 };
        }
    }
}
