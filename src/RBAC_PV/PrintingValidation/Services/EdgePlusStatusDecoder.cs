using System;
using System.Linq;
using DalriZo.RBAC_PV.PrintingValidation.Contracts;
using DalriZo.RBAC_PV.PrintingValidation.Models;

namespace DalriZo.RBAC_PV.PrintingValidation.Services
{
    public sealed class EdgePlusStatusDecoder : IPrinterStatusDecoder
    {
        // Special-0 bit positions (counting from LSB)
        // bit0 = DLE ack (READY), bit1 = Top Of Form, bit3 = Head Is Up, bit4 = Chassis Is Open, bit5 = Out Of Ticket
        private const byte S_BIT_READY = 1 << 0;
        private const byte S_BIT_TOP_OF_FORM = 1 << 1;
        private const byte S_BIT_HEAD_IS_UP = 1 << 3;
        private const byte S_BIT_CHASSIS_OPEN = 1 << 4;
        private const byte S_BIT_OUT_OF_TKT = 1 << 5;

        // Framed reply looks like: 1D 79 <byte0> <byte1>
        private const byte GS = 0x1D;
        /// <summary>
        /// Input of four or more bytes must start with these two bytes to be read as framed;
        /// otherwise the first two bytes are taken raw.
        /// </summary>
        private const byte CMD_Y = 0x79; // 'y'

        // ZXXX (byte1) bits using LSB-first layout:
        // bit7 = Paper Jam; bit0/1/2/6 = Ticket Low / In Printer / Top Of Form / In Path.
        private const byte Z_TICKET_LOW = 1 << 0;
        private const byte Z_TICKET_IN_PRN = 1 << 1;
        private const byte Z_TOP_OF_FORM = 1 << 2;
        private const byte Z_TICKET_IN_PATH = 1 << 6;
        private const byte Z_PAPER_JAM = 1 << 7;

        public StatusDto Decode(byte[] payload)
        {
            var dto = new StatusDto
            {
                Timestamp = DateTime.Now,
                Raw = payload ?? Array.Empty<byte>(),
                RawAscii = SafeAscii(payload)
            };

            // Null or empty input gives all flags null and Ready false, and Raw becomes an empty
            // array.
            if (payload == null || payload.Length == 0)
            {
                dto.Ready = false;
                dto.TopForm = null;
                dto.PaperOut = null;
                dto.CoverOpen = null;
                dto.PaperJam = null;
                dto.RackOpen = null;
                dto.TicketLow = null;
                dto.TicketInPath = null;
                dto.TicketInPrn = null;
                return dto;
            }

            byte b0 = 0, b1 = 0;
            bool got0 = false, have1 = false;

            // ---- Framing handling ----
            // Prefer "1D 79 LL HH" (REQ_STATUS typical)
            if (payload.Length >= 4 && payload[0] == GS && payload[1] == CMD_Y)
            {
                b0 = payload[2];
                b1 = payload[3];
                got0 = true;
                have1 = true;
            }
            // If caller passed a single status byte (special-0 only)
            else if (payload.Length == 1)
            {
                b0 = payload[0];
                got0 = true;
            }
            // If we received two raw bytes (special-0 + ZXXX without 1D 79)
            else if (payload.Length >= 2)
            {
                b0 = payload[0];
                b1 = payload[1];
                got0 = true;
                have1 = true;
            }

            // Any non-empty input sets got0, so the else branch never runs.
            if (got0)
            {
                // Special-0 → set the flags:
                bool ready = (b0 & S_BIT_READY) != 0;      // ACK_DLE (“READY”)
                bool topForm = (b0 & S_BIT_TOP_OF_FORM) != 0;
                bool headUp = (b0 & S_BIT_HEAD_IS_UP) != 0;      // mapped to CoverOpen
                bool chassis = (b0 & S_BIT_CHASSIS_OPEN) != 0;     // mapped to RackOpen
                bool ootSeen = (b0 & S_BIT_OUT_OF_TKT) != 0;     // mapped to PaperOut

                dto.Ready = ready;
                dto.TopForm = topForm;
                dto.CoverOpen = headUp;
                // RackOpen is set from the chassis bit but is not part of the hard-stop test.
                dto.RackOpen = chassis;
                dto.PaperOut = ootSeen;
            }
            else
            {
                dto.Ready = false;
                dto.TopForm = null;
                dto.CoverOpen = null;
                dto.RackOpen = null;
                dto.PaperOut = null;
            }

            // ZXXX (byte1) → Ticket/Jam bits
            if (have1)
            {
                // Example: b1 = 0x42 gives ticket in printer and ticket in path with no jam.
                bool ticketLow = (b1 & Z_TICKET_LOW) != 0;
                bool ticketInPrn = (b1 & Z_TICKET_IN_PRN) != 0;
                bool topFormZ = (b1 & Z_TOP_OF_FORM) != 0;
                bool inPath = (b1 & Z_TICKET_IN_PATH) != 0;
                bool paperJam = (b1 & Z_PAPER_JAM) != 0;

                // OR the ZXXX top form with the special-0 top form
                if (dto.TopForm.HasValue)
                    dto.TopForm = dto.TopForm.Value || topFormZ;
                else
                    dto.TopForm = topFormZ;

                dto.PaperJam = paperJam;

                // No out of ticket bit in ZXXX; keep the special-0 value
                dto.PaperOut = dto.PaperOut ?? false;

                // Ticket/Path/In-Prn bits:
                dto.TicketLow = ticketLow;
                dto.TicketInPath = inPath;
                dto.TicketInPrn = ticketInPrn;

                // If printer isn’t ready or we have serious bits set, force Ready=false
                dto.Ready = dto.Ready && !(dto.PaperOut == true || dto.CoverOpen == true || paperJam);
            }
            else
            {
                // With one byte, ZXXX flags other than TopForm stay null.
                dto.PaperJam = null;
                dto.Ready = dto.Ready && !(dto.PaperOut == true || dto.CoverOpen == true);
            }

            return dto;
        }

        public bool IsReady(StatusDto dto)
        {
            if (dto == null) return false;
            return dto.Ready;
        }

        private static string SafeAscii(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return string.Empty;
            var c = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                // Bytes outside 32 to 126 become '.', so the text has the same length as the
                // payload.
                c[i] = (b >= 32 && b <= 126) ? (char)b : '.';
            }
            return new string(c);
        }
    }
}
