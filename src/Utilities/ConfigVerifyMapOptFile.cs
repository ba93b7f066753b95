using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Checks the lock values of the map and opt files, so that a changed file is not used.
    /// The lock value is the SHA-256 (64 hex digits) of the file's rows as PrinterConfigTool parses
    /// them (ParseMapFile / ParseOptFile), less the lock line, each row's columns joined by one
    /// space and each row ended by "\n"; comments, blank lines and spacing are not part of it.
    /// A map stores it on its last row, "Setup LockValue &lt;hex&gt;": the field code passes over
    /// that row (no '.' or "00" address) and a saved .cfg stops at "Setup". An opt file stores it
    /// on a line "LockValue &lt;hex&gt;", which ParseOptFile skips (it has only two fields).
    /// </summary>
    public class ConfigVerifyMapOptFile
    {
        private const string LockName = "LockValue";

        public ConfigVerifyMapOptFile()
        {
        }

        /// <summary>
        /// Checks the map just read into MainForm.ParsedMapTable.
        /// </summary>
        public bool ConfigVerifyMap(out string calculated, out string stored)
        {
            return ConfigVerifyMap(MainForm.ParsedMapTable, out calculated, out stored);
        }

        /// <summary>
        /// Checks a map as ParseMapFile returns it.
        /// </summary>
        public bool ConfigVerifyMap(string[][] parsedMap, out string calculated, out string stored)
        {
            stored = parsedMap.Where(IsMapLockRow).Select(row => row[2]).FirstOrDefault() ?? string.Empty;
            calculated = LockValue(parsedMap.Where(row => !IsMapLockRow(row)));
            return calculated.Equals(stored, StringComparison.OrdinalIgnoreCase);
        }

        public bool ConfigVerifyOpt(string optPath, out string calculated, out string stored)
        {
            stored = File.ReadLines(optPath)
                .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(row => row.Length == 2 && row[0].Equals(LockName, StringComparison.OrdinalIgnoreCase))
                .Select(row => row[1])
                .FirstOrDefault() ?? string.Empty;
            calculated = LockValue(PrinterConfigTool.ParseOptFile(optPath));
            return calculated.Equals(stored, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsMapLockRow(string[] row)
        {
            return row.Length == 3 && row[0].Equals("Setup", StringComparison.OrdinalIgnoreCase)
                && row[1].Equals(LockName, StringComparison.OrdinalIgnoreCase);
        }

        private static string LockValue(IEnumerable<string[]> rows)
        {
            string text = string.Concat(rows.Select(row => string.Join(" ", row) + "\n"));
            using (SHA256 sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));
            }
        }
    }
}
