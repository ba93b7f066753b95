using System;
using System.Collections.Generic;
using System.Linq;
using DalriZo.Utilities;

namespace DalriZo.Manufacturing
{
    /// <summary>
    /// The command line's printer models and the links each can use.
    /// </summary>
    public static class CommModelRegistry
    {
        /// <summary>
        /// The model names the help lists, ignoring case.
        /// </summary>
        private static readonly Dictionary<string, Printer> HelpNames = new Dictionary<string, Printer>(StringComparer.OrdinalIgnoreCase)
        {
            { "EDGE", Printers.EDGE },
            { "EDGEP", Printers.EDGEPLUS },
            { "TR80", Printers.TR80 },
            { "M9000V1", Printers.M9000V1 },
            { "M9000V2", Printers.M9000V2 },
            { "M9000V3", Printers.M9000V3 },
            { "E880", Printers.E880 },
            { "BOHAWS", Printers.BOHAWS },
            { "BOHAWST2", Printers.BOHAWST2 },
            { "M950", Printers.M950 },
            { "ULTRA", Printers.ULTRA },
        };

        /// <summary>
        /// The models each link allows: the printer choices ModelSelect enables for it (M9000 V3
        /// and USBPD stay enabled where it leaves them as designed).
        /// </summary>
        private static readonly Dictionary<MainForm.Comm, Printer[]> ModelsByComm = new Dictionary<MainForm.Comm, Printer[]>
        {
            { MainForm.Comm.Network, new[] { Printers.BOHAWS, Printers.M9000V1, Printers.M9000V2, Printers.M9000V3, Printers.USBPD } },
            { MainForm.Comm.USB, new[] { Printers.EDGE, Printers.EDGEPLUS, Printers.M950, Printers.M9000V1, Printers.M9000V2, Printers.M9000V3,
                Printers.E880, Printers.E8850, Printers.TR80, Printers.ULTRA, Printers.BOHAWST2, Printers.XLDOCKING, Printers.USBPD } },
            { MainForm.Comm.Serial, new[] { Printers.EDGE, Printers.EDGEPLUS, Printers.M950, Printers.M9000V1, Printers.M9000V2, Printers.M9000V3,
                Printers.E880, Printers.E8850, Printers.TR80, Printers.USBPD } },
            { MainForm.Comm.LPTx, new[] { Printers.EDGE, Printers.EDGEPLUS, Printers.M950, Printers.M9000V1, Printers.E880, Printers.E8850, Printers.TR80 } },
        };

        /// <summary>
        /// The Printers name for a help name, alias or printer name (any case); an unknown name is
        /// returned as given.
        /// </summary>
        public static string NormalizeModelName(string model)
        {
            Printer printer = HelpNames.TryGetValue(model, out Printer helpModel) ? helpModel : Printers.GetPrinter(model);
            return printer?.ToString() ?? model;
        }

        public static bool IsSupportedModel(MainForm.Comm comm, string model)
        {
            return ModelsByComm.TryGetValue(comm, out Printer[] models) && models.Any(p => p.ToString() == model);
        }
    }
}
