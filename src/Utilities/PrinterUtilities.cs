/*
 * Maps printer models to USB vendor and product IDs. Printers defines the known models as numbered
 * EnumItem values and resolves a name or alias to one of them. UsbDeviceDescriptor is a service
 * that holds one UsbDeviceInfo per registered printer. UsbDeviceInfo parses the two IDs from
 * hexadecimal text and formats them back.
 */
using LibUsbDotNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DalriZo.Workstation;
using static DalriZo.Utilities.Printers;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Lookups for an unregistered printer return 0 or null rather than throwing; the registry
    /// starts empty, InitializeService adds nothing, and both UnloadDescriptors and service
    /// unloading empty it.
    /// </summary>
    public class UsbDeviceDescriptor : IService
    {
        /// <summary>
        /// Keyed by Printer, whose equality and hash come from its EnumItem number, so two Printer
        /// objects with the same number share one entry.
        /// </summary>
        private Dictionary<Printer, UsbDeviceInfo> usbDeviceDescriptors = new Dictionary<Printer, UsbDeviceInfo>();

        internal UsbDeviceDescriptor() { }


        public int GetVendorId(Printer printer)
        {
            if (usbDeviceDescriptors.ContainsKey(printer))
            {
                return usbDeviceDescriptors[printer].VendorId;
            }
            return 0;
        }

        public int GetProductId(Printer printer)
        {
            if (usbDeviceDescriptors.ContainsKey(printer))
            {
                return usbDeviceDescriptors[printer].ProductId;
            }
            return 0;
        }

        public string GetVendorIdHex(Printer printer)
        {
            if (usbDeviceDescriptors.ContainsKey(printer))
            {
                return usbDeviceDescriptors[printer].GetVendorIdHex();
            }
            return null;
        }

        public string GetProductIdHex(Printer printer)
        {
            if (usbDeviceDescriptors.ContainsKey(printer))
            {
                return usbDeviceDescriptors[printer].GetProductIdHex();
            }
            return null;
        }

        public UsbDeviceInfo GetDescriptor(Printer printer)
        {
            if (usbDeviceDescriptors.ContainsKey(printer))
            {
                return usbDeviceDescriptors[printer];
            }
            return null;
        }

        /// <summary>
        /// Adds a new entry or replaces the existing one, so the last registration for a printer
        /// wins.
        /// </summary>
        public void RegisterDescriptor(Printer printer, UsbDeviceInfo descriptor)
        {
            if (!usbDeviceDescriptors.ContainsKey(printer))
            {
                usbDeviceDescriptors.Add(printer, descriptor);
                return;
            }
            usbDeviceDescriptors[printer] = descriptor;
        }

        public void UnloadDescriptors()
        {
            usbDeviceDescriptors.Clear();
        }

        void IService.InitializeService()
        {
        }
        void IService.UnloadService()
        {
            usbDeviceDescriptors.Clear();
        }
    }

    public class UsbDeviceInfo
    {
        public int VendorId { get; private set; }

        public int ProductId { get; private set; }

        /// <summary>
        /// Parses both IDs as base-16 text, e.g. "0483" gives 1155; text that is not hex throws
        /// FormatException.
        /// </summary>
        public UsbDeviceInfo(string vendorIdHex, string productIdHex)
        {
            VendorId = Convert.ToInt32(vendorIdHex, 16);
            ProductId = Convert.ToInt32(productIdHex, 16);
        }

        /// <summary>
        /// Gives at least four uppercase hex digits, zero-padded, e.g. 1155 becomes "0483"; values
        /// above 0xFFFF give more digits.
        /// </summary>
        public string GetVendorIdHex()
        {
            return VendorId.ToString("X4");
        }

        public string GetProductIdHex()
        {
            return ProductId.ToString("X4");
        }
    }

    public class Printer : EnumItem
    {
        public Printer( string name ) : base( name ) { }
    }

    [ DataContract( Namespace = "" ) ]  // All Class that use Enums should include this Data Contract, or they won't get loaded
    public class Printers
    {
        /// <summary>
        /// Static initializers run in textual order, so these get EnumItem numbers 1 to 14 from
        /// EDGE to USBPD; moving one renumbers those after it, and with that changes which printers
        /// compare equal.
        /// </summary>
        public readonly static Printer EDGE       = new Printer("Edge");             // 0x0008:0x2229
        public readonly static Printer EDGEPLUS   = new Printer("Edge+");            // 0x0008:0x2229
        public readonly static Printer TR80       = new Printer("TR80");             // 0x0008:0x2209
        public readonly static Printer M9000V1    = new Printer("M9000 V1");         // 0x0483:0x5740
        public readonly static Printer M9000V2    = new Printer("M9000 V2");         // 0x0483:0x5740
        public readonly static Printer M9000V3    = new Printer("M9000 V3");         // 0x0483:0x5740
        public readonly static Printer E880       = new Printer("E880");            // 0x6868:0x0203   - MTX Was Originally 0x0CE1 / 0x2060 or 0x23b0 
        public readonly static Printer E8850      = new Printer("E8850");           // 0x0D82:0x8088
        public readonly static Printer BOHAWST2   = new Printer("BOHA! WS_T2" );     // 0x10C4:0x8469
        public readonly static Printer M950       = new Printer("M950");             // 0x10C4:0xea60 
        public readonly static Printer XLDOCKING  = new Printer("XL Docking");       // 0x0483:0x5740
        public readonly static Printer BOHAWS     = new Printer("BOHA! WS");         // 0x0483:0x5740
        public readonly static Printer ULTRA      = new Printer("Ultra");            // 0x0483:0x5740
        public readonly static Printer USBPD      = new Printer("USBPD");            // 0x0000:0x0000

        /// <summary>
        /// Checks PrinterAliasMap first, then the display names, both ignoring case; e.g. "m9k2"
        /// gives M9000V2 through the alias, "edge+" gives EDGEPLUS by name, and an unknown name
        /// gives null.
        /// </summary>
        public static Printer GetPrinter(string name)
        {
            Printer printer;

            // Aliases are checked before the printer names.
            if (PrinterAliasMap.TryGetValue(name, out printer))
            {
                return printer;
            }

            var printers = new[] { EDGE, EDGEPLUS, TR80, M9000V1, M9000V2, M9000V3, E880, E8850, BOHAWST2, M950, XLDOCKING, BOHAWS, ULTRA, USBPD };
            return printers.FirstOrDefault(p => p.ToString().Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Declared after the printer fields, so they are already set when this map is built;
        /// placed above them, it would store nulls.
        /// </summary>
        public static readonly Dictionary<string, Printer> PrinterAliasMap = new Dictionary<string, Printer>(StringComparer.OrdinalIgnoreCase)
        {
            // Add alias here.
            { "E950",    M950      },
            { "EDGE",    EDGE      },
            { "PLUS",    EDGEPLUS  },
            { "M9K1",    M9000V1   },
            { "M9K2",    M9000V2   },
            { "M9K3",    M9000V3   },
            { "BHS1",    BOHAWS    },
            { "BHS2",    BOHAWST2  },
            { "ULT1",    ULTRA     }
        };
    }
}
