using System;

namespace DalriZo.RBAC_PV.PrintingValidation.Models
{
    /// <summary>
    /// All flags are nullable: null means the reply held no byte carrying that bit, false means
    /// the bit was read and clear.
    /// </summary>
    public sealed class StatusDto
    {
        public DateTime Timestamp { get; set; }

        // Byte 0 (special vendor bits)
        public bool? PaperOut { get; set; }     // special-0 bit
        public bool? CoverOpen { get; set; }    // special-0 bit
        // Byte 1 (ZXXX)
        public bool? PaperJam { get; set; }     // ZXXX bit
        public bool? RackOpen { get; set; }     // special-0 bit
        /// <summary>
        /// True if either the special-0 or the ZXXX top-of-form bit is set.
        /// </summary>
        public bool? TopForm { get; set; }      // OR(special-0, ZXXX)
        public bool? TicketLow { get; set; }
        public bool? TicketInPath { get; set; }
        public bool? TicketInPrn { get; set; }

        // Derived
        public bool Ready { get; set; }

        // Debug
        public byte[] Raw { get; set; } = Array.Empty<byte>();
        public string RawAscii { get; set; }
    }
}
