using System;
using System.IO;
using System.Linq;

namespace TelleNo.Common
{
    public static class FileUtilities
    {
        /// <summary>
        /// The newest map file in configDir for a firmware revision. A map's name is the revision,
        /// with '-' or '_' between its parts, optionally followed by "_n", the map's own revision:
        /// for "PLUS-2-22-1", PLUS-2-22-1.map and PLUS_2_22_1_3.map both fit, and the highest n
        /// (none counts as 0) is the newest. When none fits, the path the map would have.
        /// </summary>
        public static string GetLatestMapFilePath(string fwRev, string configDir)
        {
            string wanted = fwRev.Replace('_', '-').ToUpperInvariant();
            int MapRevision(string path)
            {
                string name = Path.GetFileNameWithoutExtension(path).Replace('_', '-').ToUpperInvariant();
                if (name == wanted) return 0;
                string rest = name.StartsWith(wanted + "-") ? name.Substring(wanted.Length + 1) : string.Empty;
                return rest.Length > 0 && rest.All(char.IsDigit) ? int.Parse(rest) : -1;
            }

            string newest = Directory.GetFiles(configDir, "*.map")
                .Where(path => MapRevision(path) >= 0)
                .OrderBy(MapRevision)
                .LastOrDefault();
            return newest ?? Path.Combine(configDir, fwRev + ".map");
        }
    }
}
