using System;
using System.IO;
using System.Text.RegularExpressions;

namespace DalriZo.Common
{
    /// <summary>
    /// Small helpers to (a) parse CBT filenames and (b) parse printer-reported firmware revision strings.
    /// </summary>
    public static class FirmwareMatcher
    {
        // --- Patterns ------------------------------------------------------------

        // CBT filename: MODEL-VARIANT-REV.cbt  (e.g. E950-31-006.cbt)
        private static readonly Regex CbtNameRx =
            new Regex(@"^(?<model>[A-Z0-9]+)-(?<variant>\d{2})-(?<rev>\d{3})\.cbt$",
                      RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        // Printer firmware name with explicit variant:
        //   "E950 32 5.05"   "E950-32-5.05"  "E950 032 5.05"  "E950-032-5.05"
        private static readonly Regex PrinterRevWithVariantRx =
            new Regex(@"^(?<model>[A-Z0-9]+)[\s\-]+(?<variant>\d{2,3})[\s\-]+(?<maj>\d+)\.(?<min>\d{2})$",
                      RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        // Older style without variant: "E950 5.05"
        private static readonly Regex PrinterRevNoVariantRx =
            new Regex(@"^(?<model>[A-Z0-9]+)[\s\-]+(?<maj>\d+)\.(?<min>\d{2})$",
                      RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        // --- Public API ----------------------------------------------------------

        /// <summary>
        /// Parse a CBT file name (a path is allowed). Returns true if it matches MODEL-VAR-REV.cbt.
        /// </summary>
        public static bool TryParseCbt(string path, out string model, out string variant2, out int revNum)
        {
            // Outputs are reset first so a failed match leaves empty strings and -1 rather than
            // unassigned values.
            model = "";
            variant2 = "";
            revNum = -1;

            string file = Path.GetFileName(path);
            // A null path gives a null file name; matching against "" makes that a plain false.
            var m = CbtNameRx.Match(file ?? "");
            if (!m.Success) return false;

            model = m.Groups["model"].Value.ToUpperInvariant();
            variant2 = m.Groups["variant"].Value; // keep as "32" etc (2 digits)
            // The regex guarantees exactly three digits, so the parse cannot fail; leading zeros
            // drop, "006" becomes 6.
            revNum = int.Parse(m.Groups["rev"].Value); // 006 => 6
            return true;
        }

        /// <summary>
        /// Parse a printer FW-REV string like:
        ///   "E950 32 5.05"  "E950-32-5.05"  "E950 032 5.05"  "E950 5.05"
        /// Also returns whether the printer explicitly reported a variant.
        /// </summary>
        public static bool TryParsePrinterRev(string fwRevString, out string model, out int revNum, out string variant2OrNull)
        {
            model = "";
            revNum = -1;
            variant2OrNull = null;

            // Surrounding whitespace is trimmed because both patterns are anchored with ^ and $.
            string s = (fwRevString ?? "").Trim();

            // Try explicit-variant forms first
            var m1 = PrinterRevWithVariantRx.Match(s);
            // The variant form is tried first; "E950 32 5.05" cannot match the no-variant pattern,
            // so order only matters for clarity and reporting.
            if (m1.Success)
            {
                model = m1.Groups["model"].Value.ToUpperInvariant();
                int maj = int.Parse(m1.Groups["maj"].Value);
                int min = int.Parse(m1.Groups["min"].Value);
                // Major and minor fold into one comparable number: "5.05" gives 5*100+5 = 505.
                // Minor is always two digits, so it stays below 100.
                revNum = maj * 100 + min;

                string rawVar = m1.Groups["variant"].Value.Trim();
                // Normalize to 2 digits (e.g. "32" stays "32", "032" => "32")
                if (int.TryParse(rawVar, out int v))
                {
                    // Variant is normalised to two digits so it compares equal to the CBT variant:
                    // "032" gives 32, formatted "32"; "7" is impossible since the regex needs 2-3
                    // digits.
                    variant2OrNull = v.ToString("00");
                }
                else
                {
                    // Shouldn’t happen with the regex, but be safe.
                    variant2OrNull = (rawVar.Length >= 2) ? rawVar.Substring(rawVar.Length - 2, 2) : rawVar.PadLeft(2, '0');
                }
                return true;
            }

            // Fall back to no-variant style
            var m2 = PrinterRevNoVariantRx.Match(s);
            if (m2.Success)
            {
                model = m2.Groups["model"].Value.ToUpperInvariant();
                int maj = int.Parse(m2.Groups["maj"].Value);
                int min = int.Parse(m2.Groups["min"].Value);
                revNum = maj * 100 + min;
                // Null, not empty, marks that the printer gave no variant, so callers can tell it
                // apart from a reported one.
                variant2OrNull = null; // Not reported
                return true;
            }

            return false;
        }
    }
}
