using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DalriZo.Properties;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Provides utilities to display version and description
    /// information in a unified, consistent format.
    /// </summary>
    public static class VersionDisplayHelper
    {
        public static void ShowAboutDialog(Form parentForm, string appName, string versionFilePath)
        {
            // 1. Read version data
            VersionFileData vData = VersionFileHandler.ReadVersionFileData(versionFilePath);

            // 2. Safe fallbacks
            string appVersion = string.IsNullOrEmpty(vData.appVersion) ? "????" : vData.appVersion;
            // A missing file or a failed read gives blank data, so these fields show "????" while
            // description and build show empty.
            string rbacVersion = string.IsNullOrEmpty(vData.rbacVersion) ? "????" : vData.rbacVersion;
            string rbacDesc = string.IsNullOrEmpty(vData.rbacDescription) ? "????" : vData.rbacDescription;
            // Empty rather than "????", so the line reads "Description: " with nothing after it.
            string appDesc = string.IsNullOrEmpty(vData.appDescription) ? "" : vData.appDescription;
            string buildCfg = string.IsNullOrEmpty(vData.buildConfig) ? "" : vData.buildConfig;

            // The check is an exact, case-sensitive match; only "TelleNo" is renamed, and the
            // "Sales" check below runs on the renamed value.
            if (appName == "TelleNo")
            {
                appName = "Dorlenix Tool";
            }

            // 3. Prepare text lines
            string line1 = $"{appName}";
            string line2 = $"Dorlenix Tool Version: {appVersion}";
            string line3 = $"RBAC Version: {rbacVersion}";
            string line4 = $"RBAC Description: {rbacDesc}";
            string line5 = $"Description: {appDesc}";
            string line6Base = $"Build: {buildCfg}";

            // 4. If appName includes "Sales", also show the RBAC version on the Build line
            if (appName.IndexOf("Sales", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Uses the raw field, not the "????" fallback, so an empty RBAC version gives
                // "Build: X — " with nothing after the dash.
                line6Base += $" — {vData.rbacVersion}";
            }

            // The year comes from the current clock, not from the build or the version file.
            string line7 = $"© {DateTime.Now.Year} Dorlenix Technologies";

            // 5. Determine max line length
            var allLines = new[] { line1, line2, line5, line6Base, line4, line7 };
            // Line3 is left out of the width check, so a long RBAC version line can be wider than
            // the separators.
            int maxLen = allLines.Max(s => s.Length);

            // 6. Build a separator of '─' for each line
            string separator = new string('─', maxLen);

            // 7. Assemble final text with separators before/after Build line
            var builder = new StringBuilder();
            builder.AppendLine($"{line1}");
            builder.AppendLine(separator);            // top separator
            builder.AppendLine($"{line2}");
            builder.AppendLine($"{line5}");  // Description line
            builder.AppendLine($"{line3}");         // RBAC Version line
            builder.AppendLine($"{line4}");  // RBAC Description line
            builder.AppendLine($"{line6Base}");
            builder.AppendLine(separator);            // bottom separator
            builder.Append($"{line7}");

            string message = builder.ToString();

            // 8. Show as standard MessageBox 
            Image aboutImage = Resources.dorlenix_main_printer_fw_download.ToBitmap();

            // The dialog is modal to parentForm and uses the standard information icon.
            MessageBox.Show(
                owner: parentForm,
                text: message,
                caption: "Dorlenix Tool — About",
                buttons: MessageBoxButtons.OK,
                icon: MessageBoxIcon.Information
            );
        }
    }
}
