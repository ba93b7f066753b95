using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DalriZo.Utilities
{
    /// <summary>
    /// The printer's file commands. The byte values are chosen in the ESC ~ family the other
    /// commands use; the printer stand-in answers exactly these:
    /// authorize 1B 7E 61 (reply: a 4-byte challenge, answered with Fat_AuthAnswer),
    /// OpenFile 1B 7E 4F (callers add 72 read or 77 write, 20 and the NUL-terminated name),
    /// ReadFile 1B 7E 52 (callers add a 2-byte little-endian count; reply: up to that many bytes),
    /// WriteFile 1B 7E 57 (callers then send a 2-byte little-endian length and the data),
    /// CloseFile 1B 7E 43, ListDir 1B 7E 44 (reply: one "NAME,SIZE" line per file, CR LF ended),
    /// Reset 1B 7E 58 (no reply).
    /// </summary>
    public class FileManager
    {
        private static readonly Dictionary<string, byte> Commands = new Dictionary<string, byte>
        {
            { "authorize", 0x61 },
            { "OpenFile", 0x4F },
            { "ReadFile", 0x52 },
            { "WriteFile", 0x57 },
            { "CloseFile", 0x43 },
            { "ListDir", 0x44 },
            { "Reset", 0x58 },
        };

        /// <summary>
        /// A new array for each call, so callers may resize and fill it.
        /// </summary>
        public byte[] FileCmd(string command)
        {
            return new byte[] { 0x1B, 0x7E, Commands[command] };
        }

        /// <summary>
        /// The answer to the authorize challenge: each of its 4 bytes inverted.
        /// </summary>
        public byte[] Fat_AuthAnswer(byte[] challenge)
        {
            return challenge.Take(4).Select(b => (byte)~b).ToArray();
        }

        /// <summary>
        /// Splits a ListDir reply into [name, size] rows. Empty lines and NULs are skipped; null
        /// (no reply read) gives null.
        /// </summary>
        public string[][] ListFiles(byte[] dirReply)
        {
            if (dirReply == null) return null;

            return Encoding.ASCII.GetString(dirReply)
                .Split(new[] { '\r', '\n', '\0' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split(',').Select(field => field.Trim()).ToArray())
                .ToArray();
        }
    }
}
