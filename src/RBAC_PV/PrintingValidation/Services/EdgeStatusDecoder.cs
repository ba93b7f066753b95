/*
 * Turns a raw status reply into a StatusDto with nullable flags, and provides a lookup from model
 * name to decoder. Decode first records the raw bytes and a printable copy, then picks the status
 * byte and an optional sensor byte by the reply's length and framing. It sets flags from the
 * status byte and merges the sensor byte into them. Ready is then cleared by paper-out, cover-open
 * and, when a sensor byte is present, a jam. StatusDecoders holds one shared instance per
 * registered model key.
 */
using System;
using System.Collections.Generic;
using DalriZo.RBAC_PV.PrintingValidation.Contracts;
using DalriZo.RBAC_PV.PrintingValidation.Models;

namespace DalriZo.RBAC_PV.PrintingValidation.Services
{
    /// <summary>
    /// EDGE status byte decoder.
    ///
    /// Accepted replies:
    ///   GS 121 sn sn2 (framed), a single sn byte, or a raw sn sn2 pair.
    ///   GS=0x1D, CMD_Y=0x79, sn (status bits), sn2 (ticket sensors).
    /// </summary>
    public sealed class EdgeStatusDecoder : IPrinterStatusDecoder
    {
        // sn bits
        private const byte S_BIT_READY           = 0x01; // 1
        private const byte S_BIT_TOP_OF_FORM     = 0x02; // 2
        private const byte S_BIT_HEAD_IS_UP      = 0x08; // 8
        private const byte S_BIT_CHASSIS_OPEN    = 0x10; // 16
        private const byte S_BIT_OUT_OF_TKT      = 0x20; // 32 (out of ticket)

        // Framing
        private const byte GS    = 0x1D;
        private const byte CMD_Y = 0x79; // ASCII 'y'

        // sn2 ticket sensors
        private const byte Z_TICKET_LOW    = 0x01; // ticket near end
        private const byte Z_TICKET_IN_PRN = 0x02; // ticket in printer
        private const byte Z_TOP_OF_FORM   = 0x04; // top of form
        private const byte Z_TICKET_IN_PATH= 0x40; // ticket in ticket path
        private const byte Z_PAPER_JAM     = 0x80; // paper jam

        public StatusDto Decode(byte[] payload)
        {
            var dto = new StatusDto
            {
                Timestamp = DateTime.Now,
                Raw       = payload ?? Array.Empty<byte>(),
                RawAscii  = SafeAscii(payload)
            };

            // Null or empty input leaves every flag null and Ready false, with Raw set to an empty
            // array and RawAscii empty.
            if (payload == null || payload.Length == 0)
            {
                dto.Ready     = false;
                dto.TopForm   = null;
                dto.PaperOut  = null;
                dto.CoverOpen = null;
                dto.PaperJam  = null;
                dto.RackOpen  = null;
                dto.TicketLow = null;
                dto.TicketInPath = null;
                dto.TicketInPrn  = null;
                return dto;
            }

            byte snByte  = 0;
            byte sn2Byte = 0;
            bool snFound = false;
            bool sn2Found = false;

            // Parse sequence:  GS 121 sn sn2  (framed)  OR  sn  (single byte)  OR  sn sn2  (raw pair)
            if (payload.Length >= 4 && payload[0] == GS && payload[1] == CMD_Y)
            {
                // Framing needs at least four bytes starting 0x1D 0x79; a shorter reply with that
                // start, such as 1D 79 05, falls to the raw-pair branch and uses 0x1D as the
                // status byte.
                snByte = payload[2];
                sn2Byte = payload[3];
                snFound = true;
                sn2Found = true;
            }
            else if (payload.Length == 1)
            {
                // naked sn byte
                snByte = payload[0];
                snFound = true;
            }
            else if (payload.Length >= 2)
            {
                // raw sn sn2 pair, no framing
                snByte  = payload[0];
                // Any bytes after the first two of an unframed reply are ignored.
                sn2Byte = payload[1];
                snFound  = true;
                sn2Found = true;
            }

            if (snFound)
            {
                bool ready       = (snByte & S_BIT_READY)       != 0;
                bool topForm     = (snByte & S_BIT_TOP_OF_FORM) != 0;
                bool headUp      = (snByte & S_BIT_HEAD_IS_UP)  != 0;
                bool chassisOpen = (snByte & S_BIT_CHASSIS_OPEN)!= 0;
                bool outOfTicket = (snByte & S_BIT_OUT_OF_TKT)  != 0;

                dto.Ready     = ready;
                dto.TopForm   = topForm;
                // The head-up bit is what sets CoverOpen, and the chassis-open bit sets RackOpen.
                dto.CoverOpen = headUp;
                dto.RackOpen  = chassisOpen;
                dto.PaperOut  = outOfTicket;
            }
            else
            {
                dto.Ready     = false;
                dto.TopForm   = null;
                dto.CoverOpen = null;
                dto.RackOpen  = null;
                dto.PaperOut  = null;
            }

            if (sn2Found)
            {
                // E.g. the framed reply 1D 79 01 84 gives status 0x01 and sensor 0x84, so TopForm
                // becomes true from bit 0x04, PaperJam true from bit 0x80, and Ready ends false
                // because of the jam.
                bool ticketLow    = (sn2Byte & Z_TICKET_LOW)    != 0;
                bool ticketInPrn  = (sn2Byte & Z_TICKET_IN_PRN) != 0;
                bool topFormZ     = (sn2Byte & Z_TOP_OF_FORM)   != 0;
                bool ticketInPath = (sn2Byte & Z_TICKET_IN_PATH)!= 0;
                bool paperJam     = (sn2Byte & Z_PAPER_JAM)    != 0;

                // TopForm is true if either the status byte bit 0x02 or the sensor byte bit 0x04
                // is set.
                dto.TopForm    = dto.TopForm.HasValue ? (dto.TopForm.Value | topFormZ) : topFormZ;
                dto.PaperJam   = paperJam;
                // PaperOut was already set from the status byte; this only turns a null into
                // false.
                dto.PaperOut   = dto.PaperOut.GetValueOrDefault();
                dto.TicketLow  = ticketLow;
                dto.TicketInPath = ticketInPath;
                dto.TicketInPrn  = ticketInPrn;

                // Ready only with paper present, cover closed and no jam
                dto.Ready = dto.Ready && !dto.PaperOut.GetValueOrDefault() && !dto.CoverOpen.GetValueOrDefault() && !paperJam;
            }
            else
            {
                dto.PaperJam = null;
                // With only a status byte, jam stays unknown and Ready depends on paper-out and
                // cover-open alone; e.g. a single byte 0x09 sets Ready and CoverOpen, so Ready
                // ends false.
                dto.Ready = dto.Ready && !dto.PaperOut.GetValueOrDefault() && !dto.CoverOpen.GetValueOrDefault();
            }

            return dto;
        }

        /// <summary>
        /// A null dto or a null Ready both count as not ready.
        /// </summary>
        public bool IsReady(StatusDto dto) => dto?.Ready ?? false;

        /// <summary>
        /// Maps each byte to itself when printable (32 to 126) and to a dot otherwise, e.g. 1D 79
        /// gives ".y".
        /// </summary>
        static string SafeAscii(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return string.Empty;
            var chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                chars[i] = (b >= 32 && b <= 126) ? (char)b : '.';
            }
            return new string(chars);
        }
    }

    /// <summary>
    /// Factory mapping model key → decoder implementation.
    /// </summary>
    public static class StatusDecoders
    {
        /// <summary>
        /// Lookups ignore case, and each registered model shares one decoder instance across all
        /// callers.
        /// </summary>
        static readonly Dictionary<string, IPrinterStatusDecoder> _byModel =
            new Dictionary<string, IPrinterStatusDecoder>(StringComparer.OrdinalIgnoreCase)
            {
                { "PLUS", new EdgePlusStatusDecoder() },
                { "EDGE", new EdgeStatusDecoder() },
                { "E950", new E950StatusDecoder() },
            };

        public static IPrinterStatusDecoder For(string modelKey)
        {
            if (!string.IsNullOrWhiteSpace(modelKey) && _byModel.TryGetValue(modelKey, out var decoder))
                return decoder;
            // A null, blank or unknown key gets a new EdgePlusStatusDecoder on every call rather
            // than the shared one.
            return new EdgePlusStatusDecoder();
        }
    }
}
