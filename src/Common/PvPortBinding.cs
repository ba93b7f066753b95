using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using DalriZo.Configuration;

namespace DalriZo.Common
{
    /// <summary>
    /// Handles binding a ConfigurationTelleNo's Pv printer port list:
    /// 1) calls PvPortEnumerator to build the friendly list
    /// 2) populates a ComboBox
    /// 3) restores the previously-selected COM port
    /// </summary>
    internal static class PvPortBinding
    {
        /// <summary>
        /// Populate <paramref name="combo"/> with the current PV printer ports
        /// from <paramref name="cfg"/>, and restore the selection based on
        /// <paramref name="previousCom"/> if provided, otherwise the current selection.
        /// </summary>
        public static void BindPvPortsToComboBox(
            ConfigurationTelleNo cfg,
            ComboBox combo,
            string previousCom = null,
            Action<string> setModelText = null)
        {
            if (cfg == null) throw new ArgumentNullException(nameof(cfg));
            if (combo == null) throw new ArgumentNullException(nameof(combo));

            // 1) Get the friendly, sorted list from the real PV printers.
            //    e.g. ["E950 (01A2:023E) — USB Serial Port (COM5)", "COM7 (4B43:3028) — CH340 (COM7)"]
            List<string> items = PvPortEnumerator.GetFriendlyPvPrinterPorts(cfg);

            combo.BeginUpdate();
            try
            {
                // Clearing resets SelectedIndex, so the current selection's COM is taken first.
                string currentCom = GetSelectedComFromComboBox(combo);
                combo.Items.Clear();

                foreach (var item in items)
                    combo.Items.Add(item);

                int targetIndex = -1;

                // 2) Prefer explicitly previous COM (before disconnect), else the current selection
                if (!string.IsNullOrWhiteSpace(previousCom))
                {
                    targetIndex = FindIndexByCom(items, previousCom);
                }
                else
                {
                    targetIndex = FindIndexByCom(items, currentCom);
                }

                // 3) Fallback: first item if nothing matched
                if (targetIndex < 0 && items.Count > 0)
                    targetIndex = 0;

                // Setting -1 leaves nothing selected when the list is empty.
                combo.SelectedIndex = targetIndex; // may be -1 if no items
            }
            finally
            {
                combo.EndUpdate();
            }

            // Optional: update the model text after selection
            if (setModelText != null)
            {
                string selectedItem = combo.SelectedItem as string;
                // Called after EndUpdate so it reads the final selection; receives null when
                // nothing is selected.
                setModelText(ExtractModelFromCaption(selectedItem));
            }
        }

        /// <summary>
        /// Convenience helper to read currently selected COM from the ComboBox.
        /// </summary>
        public static string GetSelectedComFromComboBox(ComboBox combo)
        {
            if (combo == null)
                return null;

            string item = combo.SelectedItem as string;
            return ExtractComFromCaption(item);
        }

        /// <summary>
        /// Convenience helper to read the model from the selected caption.
        /// Caption format: "E950 (01A2:023E) — USB Serial Port (COM5)"
        /// Model:           "E950"
        /// </summary>
        public static string GetSelectedModelFromComboBox(ComboBox combo)
        {
            if (combo == null)
                return null;

            string item = combo.SelectedItem as string;
            return ExtractModelFromCaption(item);
        }

        /// <summary>
        /// Try to find an index in items whose COM portion matches targetCom.
        /// If none, return -1.
        /// </summary>
        private static int FindIndexByCom(List<string> items, string targetCom)
        {
            if (items == null || items.Count == 0 || string.IsNullOrWhiteSpace(targetCom))
                return -1;

            targetCom = targetCom.ToUpperInvariant();

            for (int i = 0; i < items.Count; i++)
            {
                string com = ExtractComFromCaption(items[i]);
                if (string.Equals(com, targetCom, StringComparison.OrdinalIgnoreCase))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Extract COM from caption like "... (COM5) ..." or "... COM7..." 
        /// Returns uppercase "COM7" or null if not found.
        /// </summary>
        private static string ExtractComFromCaption(string caption)
        {
            if (string.IsNullOrWhiteSpace(caption))
                return null;

            // Word boundaries let a COM name be found anywhere in the caption; the first match
            // wins, which is the leading one in a caption without a model.
            var m = Regex.Match(caption, @"\b(COM\d+)\b", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.ToUpperInvariant() : null;
        }

        /// <summary>
        /// Extract MODEL from caption like "E950 (01A2:023E) — USB Serial Port (COM5)".
        /// Returns "E950" or null if not found.
        /// </summary>
        private static string ExtractModelFromCaption(string caption)
        {
            if (string.IsNullOrWhiteSpace(caption))
                return null;

            int idx = caption.IndexOf(" (", StringComparison.Ordinal);
            if (idx > 0)
            {
                string left = caption.Substring(0, idx).Trim();
                // A caption without a model starts with the COM name: no model.
                if (!string.IsNullOrWhiteSpace(left) && !Regex.IsMatch(left, @"^COM\d+\b", RegexOptions.IgnoreCase))
                    return left;
            }

            return null;
        }
    }
}
