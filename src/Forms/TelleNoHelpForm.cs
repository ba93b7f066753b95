/*
 * Shows an HTML help file in a browser pane beside a list of sections, where each section maps to
 * a URL fragment in that one file. The constructor only stores an optional starting anchor; the
 * Load handler checks that the file exists, builds its base URL, fills the list, and then opens
 * either the requested section or the first one. Picking a list entry navigates to the base URL
 * plus that entry's fragment, and no navigation happens until Load has set the base URL.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DalriZo.Properties;

namespace DalriZo.Forms
{
    public partial class TelleNoHelpForm : Form
    {
        private readonly string _sectionAnchor;
        /// <summary>
        /// Set only in Load, once the help file has been found; while it is null, NavigateToAnchor
        /// does nothing.
        /// </summary>
        private string _helpBaseUrl;

        public TelleNoHelpForm(string sectionAnchor = null)
        {
            InitializeComponent();
            Icon = Resources.dorlenix_main_printer_fw_download;

            _sectionAnchor = sectionAnchor;

            Text = "TelleNo Help";

            ConfigureLayout();

            Load += TelleNoHelpForm_Load;
            HelpListBox.SelectedIndexChanged += HelpListBox_SelectedIndexChanged;
        }

        private void ConfigureLayout()
        {
            if (HelpListBox != null)
            {
                HelpListBox.Dock = DockStyle.Left;
                HelpListBox.Width = 200;
                HelpListBox.IntegralHeight = false;
            }

            if (HelpWebBrowser != null)
            {
                HelpWebBrowser.Dock = DockStyle.Fill;
                HelpWebBrowser.AllowWebBrowserDrop = false;
                HelpWebBrowser.IsWebBrowserContextMenuEnabled = false;
                HelpWebBrowser.ScriptErrorsSuppressed = true;
            }

            // Docking is laid out from the end of the Controls collection backwards, so putting
            // the Fill browser at index 0 lets it take only the space left after the list docks
            // left.
            if (HelpWebBrowser != null && HelpListBox != null)
            {
                Controls.SetChildIndex(HelpWebBrowser, 0);
                Controls.SetChildIndex(HelpListBox, 1);
            }

            MinimumSize = new Size(600, 400);
        }

        private void TelleNoHelpForm_Load(object sender, EventArgs e)
        {
            try
            {
                string helpDir = Path.Combine(Application.StartupPath, "Help");
                string helpFilePath = Path.Combine(helpDir, "TelleNoHelp.html");

                if (!File.Exists(helpFilePath))
                {
                    MessageBox.Show(this, "Help file not found.\r\nExpected at: " + helpFilePath, "Help",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Turns the local path into a file URI, so a fragment can be appended to it later.
                _helpBaseUrl = new Uri(helpFilePath).AbsoluteUri;
                PopulateSections();

                if (!string.IsNullOrWhiteSpace(_sectionAnchor))
                {
                    string anchor = TrimHash(_sectionAnchor);
                    // Setting SelectedIndex raises SelectedIndexChanged, which navigates as well;
                    // the explicit call after it still opens the anchor when no list entry matches
                    // it.
                    SelectSectionByAnchor(anchor);
                    NavigateToAnchor(anchor);
                }
                else if (HelpListBox.Items.Count > 0)
                {
                    // The index starts at -1, so this change fires SelectedIndexChanged too.
                    HelpListBox.SelectedIndex = 0;
                    var first = HelpListBox.SelectedItem as HelpItem;
                    if (first != null)
                    {
                        NavigateToAnchor(first.Anchor);
                    }
                    else
                    {
                        NavigateToAnchor(null);
                    }
                }
                else
                {
                    NavigateToAnchor(null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unable to open help: " + ex.Message, "Help",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private void PopulateSections()
        {
            HelpListBox.BeginUpdate();
            try
            {
                HelpListBox.Items.Clear();
                // An empty anchor means the top of the page; a requested anchor of "#" trims to
                // empty and so selects this entry.
                HelpListBox.Items.Add(new HelpItem { Title = "Overview", Anchor = string.Empty });
                HelpListBox.Items.Add(new HelpItem { Title = "Firmware Downloader", Anchor = "fw-downloader" });
                HelpListBox.Items.Add(new HelpItem { Title = "Print Validation", Anchor = "print-validation" });
                HelpListBox.Items.Add(new HelpItem { Title = "Application Configuration", Anchor = "app-config" });
            }
            finally
            {
                HelpListBox.EndUpdate();
            }
        }

        private void HelpListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var item = HelpListBox.SelectedItem as HelpItem;
            if (item != null)
            {
                NavigateToAnchor(item.Anchor);
            }
        }

        private void NavigateToAnchor(string anchor)
        {
            if (string.IsNullOrEmpty(_helpBaseUrl) || HelpWebBrowser == null)
            {
                return;
            }

            string url = _helpBaseUrl;
            // Example: "print-validation" gives base URL + "#print-validation", while empty or
            // null gives the base URL alone.
            anchor = TrimHash(anchor);
            if (!string.IsNullOrWhiteSpace(anchor))
            {
                url += "#" + anchor;
            }

            HelpWebBrowser.Navigate(url);
        }

        private void SelectSectionByAnchor(string anchor)
        {
            anchor = TrimHash(anchor);
            // The match ignores case, and if no entry matches, the current selection is left
            // unchanged.
            for (int i = 0; i < HelpListBox.Items.Count; i++)
            {
                var item = HelpListBox.Items[i] as HelpItem;
                if (item != null && string.Equals(TrimHash(item.Anchor), anchor, StringComparison.OrdinalIgnoreCase))
                {
                    HelpListBox.SelectedIndex = i;
                    return;
                }
            }
        }

        private static string TrimHash(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            // Only one leading '#' is removed: "#app-config" becomes "app-config", "##x" becomes
            // "#x", and null or whitespace becomes empty.
            return value[0] == '#' ? value.Substring(1) : value;
        }

        private sealed class HelpItem
        {
            public string Title { get; set; }
            public string Anchor { get; set; }

            /// <summary>
            /// ListBox shows each item's ToString, so the list displays Title.
            /// </summary>
            public override string ToString()
            {
                return Title ?? base.ToString();
            }
        }
    }
}
