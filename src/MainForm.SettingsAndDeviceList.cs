/*
 * Keeps the main form's controls, a pending-changes dictionary and the stored configuration in
 * step, and also lists USB devices through WMI so one can be picked as the connection target.
 * Control handlers record each setting that differs from the configuration in SettingsChangedDict
 * and drop it again once it matches. On closing, those entries are offered for saving through the
 * two LoadConfig methods and Config.Save. The USB path runs from the list button through the WMI
 * lookups to ConnectSelectedDevice, which builds the USB filter. Tab access depends on the current
 * Model and interface, and config verification compares a loaded snapshot with one read from the
 * device.
 */
#pragma warning disable CA1416 // Validate platform compatibility

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LibUsbDotNet.Main;
using DalriZo.Common;
using DalriZo.Configuration;
using DalriZo.Forms;
using DalriZo.Utilities;

namespace DalriZo
{
    public partial class MainForm : Form, IPrinterWriter
    {
        /// <summary>
        /// Copies the configuration into the controls, assigning only where a value differs. Each
        /// assignment fires the control's change handler, which compares against Config and removes
        /// the entry. The dictionary is cleared at the end anyway, so the form starts with no
        /// pending changes.
        /// </summary>
        private void UpdateMainFormOptions()
        {
            if (AsciicheckBox.Checked != Config.ReportAsciiOption)
            {
                AsciicheckBox.Checked = Config.ReportAsciiOption;
            }

            if (DelayNumericUpDown.Value != Config.PrintDelayMs)
            {
                DelayNumericUpDown.Value = Config.PrintDelayMs;
            }

            if (TranscriptCheckBox.Checked != Config.TranscriptOption)
            {
                TranscriptCheckBox.Checked = Config.TranscriptOption;
            }

            if (RemovePreambleCheckBox.Checked != Config.RemovePreambleOption)
            {
                RemovePreambleCheckBox.Checked = Config.RemovePreambleOption;
            }

            if (PrinterStatusCheckBox.Checked != Config.PrinterStatusRequired)
            {
                PrinterStatusCheckBox.Checked = Config.PrinterStatusRequired;
            }

            // An empty stored file name or command leaves the text box as it is rather than
            // blanking it.
            if (!string.IsNullOrEmpty(Config.FileNameText) && !SelectFileTextBox.Text.Equals(Config.FileNameText))
            {
                SelectFileTextBox.Text = Config.FileNameText;
            }

            if (!string.IsNullOrEmpty(Config.CommandText) && !CommandTextBox.Text.Equals(Config.CommandText))
            {
                CommandTextBox.Text = Config.CommandText;
            }

            // Runs on whatever the box now holds, whether it came from Config or was already
            // there.
            UpdatePrnDataString(SelectFileTextBox.Text);

            Model = Config.PrinterName;
            MainStatusStrip.DirtyData = false;
            SettingsChangedDict.Clear();
            MainStatusStrip.ResetInterfaceStatusLabel();
        }

        /// <summary>
        /// Shared handler for the four option check boxes. The dictionary holds only net changes:
        /// ticking a box away from Config adds "Key: True/False", and ticking it back removes the
        /// key. A sender that is not a CheckBox leaves cb null, which matches no branch, so nothing
        /// happens.
        /// </summary>
        private void PrintControlCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;

            if (Equals(cb, AsciicheckBox))
            {
                if (Config.ReportAsciiOption != cb.Checked)
                {
                    AddChangedDictionary("ReportAscii", cb.Checked.ToString());
                }
                else
                {
                    RemoveFromChangedDictionary("ReportAscii");
                }
            }
            else if (Equals(cb, TranscriptCheckBox))
            {
                if (Config.TranscriptOption != cb.Checked)
                {
                    AddChangedDictionary("Transcript", cb.Checked.ToString());
                }
                else
                {
                    RemoveFromChangedDictionary("Transcript");
                }
            }
            else if (Equals(cb, RemovePreambleCheckBox))
            {
                if (Config.RemovePreambleOption != cb.Checked)
                {
                    AddChangedDictionary("RemovePreamble", cb.Checked.ToString());
                }
                else
                {
                    RemoveFromChangedDictionary("RemovePreamble");
                }
            }
            else if (Equals(cb, PrinterStatusCheckBox))
            {
                if (Config.PrinterStatusRequired != cb.Checked)
                {
                    AddChangedDictionary("PrinterStatus", cb.Checked.ToString());
                }
                else
                {
                    RemoveFromChangedDictionary("PrinterStatus");
                }
            }
        }

        /// <summary>
        /// Copies the printer name, interface and connection strings into Config. Each connection
        /// string that is null or empty leaves its stored value untouched.
        /// </summary>
        private void LoadConfigFromUi()
        {
            Config.PrinterName = Model;

            Config.CommInterface = ComMenuItmChk.ToString();

            if (!string.IsNullOrEmpty(SerialComPortBaudRt))
            {
                // Convert.ToUInt32 turns "9600" into 9600, but throws FormatException on
                // non-numeric text.
                Config.SerialBaudRate = Convert.ToUInt32(SerialComPortBaudRt);
            }

            if (!string.IsNullOrEmpty(SerialComPort))
            {
                Config.SerialComPort = SerialComPort;
            }

            if (!string.IsNullOrEmpty(SerialComPortParity))
            {
                Config.SerialParity = SerialComPortParity;
            }

            if (!string.IsNullOrEmpty(SerialComPortDataBits))
            {
                Config.SerialDataBits = Convert.ToUInt32(SerialComPortDataBits);
            }

            if (!string.IsNullOrEmpty(SerialComPortHS))
            {
                Config.SerialFlowControl = SerialComPortHS;
            }

            if (!string.IsNullOrEmpty(SerialComPortStopBits))
            {
                Config.SerialStopBits = SerialComPortStopBits;
            }

            if (!string.IsNullOrEmpty(IPAddrText))
            {
                Config.IPAddress = IPAddrText;
            }

            if (!string.IsNullOrEmpty(LPTPortName))
            {
                Config.LptPort = LPTPortName;
            }
        }

        /// <summary>
        /// Writes every main-form control back into Config and then calls LoadConfigFromUi for the
        /// connection settings. The check boxes are written whether or not they were recorded as
        /// changed.
        /// </summary>
        private void LoadConfigFromMainUi()
        {
            if (AsciicheckBox.Checked != Config.ReportAsciiOption)
            {
                Config.ReportAsciiOption = AsciicheckBox.Checked;
            }

            if (PrinterStatusCheckBox.Checked != Config.PrinterStatusRequired)
            {
                Config.PrinterStatusRequired = PrinterStatusCheckBox.Checked;
            }

            if (TranscriptCheckBox.Checked != Config.TranscriptOption)
            {
                Config.TranscriptOption = TranscriptCheckBox.Checked;
            }

            if (RemovePreambleCheckBox.Checked != Config.RemovePreambleOption)
            {
                Config.RemovePreambleOption = RemovePreambleCheckBox.Checked;
            }

            if (DelayNumericUpDown.Value != Config.PrintDelayMs)
            {
                // Convert.ToUInt32 rounds the decimal control value to the nearest whole number
                // and throws OverflowException if it is negative.
                Config.PrintDelayMs = Convert.ToUInt32(DelayNumericUpDown.Value);
            }

            if (Model != Config.PrinterName)
            {
                Config.PrinterName = Model;
            }

            if (!ComMenuItmChk.ToString().Equals(Config.CommInterface))
            {
                Config.CommInterface = ComMenuItmChk.ToString();
            }

            if (!SelectFileTextBox.Text.Equals(Config.FileNameText))
            {
                Config.FileNameText = SelectFileTextBox.Text;
            }

            if (!CommandTextBox.Text.Equals(Config.CommandText))
            {
                Config.CommandText = CommandTextBox.Text;
            }

            LoadConfigFromUi();
        }

        /// <summary>
        /// Prompts only when changes are pending, listing them one per line as "Key: Value". Yes
        /// writes the controls into Config and saves. No closes without saving. Closing is never
        /// cancelled here.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (SettingsChangedDict.Count() > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var kv in SettingsChangedDict.Items)
                {
                    sb.AppendLine(kv.Key + ": " + kv.Value);
                }

                if (MessageBox.Show(string.Format("User settings changed:\n\n{0}\n\nSave changes?", sb), "Save User Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    LoadConfigFromMainUi();

                    Config.Save();
                }
            }
        }

        /// <summary>
        /// Same add/remove pattern as the check boxes, under the "PrintDelay" key, so returning the
        /// spinner to the stored delay clears the pending change.
        /// </summary>
        private void DelayNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (Config.PrintDelayMs != DelayNumericUpDown.Value)
            {
                AddChangedDictionary("PrintDelay", DelayNumericUpDown.Value.ToString());
            }
            else
            {
                RemoveFromChangedDictionary("PrintDelay");
            }
        }

        /// <summary>
        /// Greys the tab caption text and sets Enabled on each direct child of the page. Disabling
        /// a container child also makes its own children unusable.
        /// </summary>
        private void EnableDisableTabPage(TabPage tabPage, bool enable)
        {
            if (enable)
            {
                tabPage.ForeColor = Color.Black;

                foreach (Control c in tabPage.Controls)
                {
                    c.Enabled = true;
                }
            }
            else
            {
                tabPage.ForeColor = Color.Gray;

                foreach (Control c in tabPage.Controls)
                {
                    c.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Enables the RTC page only when Model is the BOHAWST2 name, and the USB-PD page only when
        /// Model is the USBPD name. Each tab is looked up by its Name, so a missing tab is skipped.
        /// </summary>
        private void EnableDisableTabPage()
        {
            // RTC Tab enable/disable
            var tabPage = MainTabControl.TabPages.Cast<TabPage>().FirstOrDefault(tp => tp.Name.Equals("RTCPage"));

            if (tabPage != null)
            {
                if (!Model.Equals(Utilities.Printers.BOHAWST2.ToString()))
                {
                    EnableDisableTabPage(tabPage, false);
                }
                else
                {
                    EnableDisableTabPage(tabPage, true);
                }
            }

            // USB-PD Tab enable/disable
            var tabPageUsb = MainTabControl.TabPages.Cast<TabPage>().FirstOrDefault(tp => tp.Name.Equals(Utilities.Printers.USBPD.ToString()));

            if (tabPageUsb != null)
            {
                if (!Model.Equals(Utilities.Printers.USBPD.ToString()))
                {
                    EnableDisableTabPage(tabPageUsb, false);
                }
                else
                {
                    EnableDisableTabPage(tabPageUsb, true);
                }
            }

            // The Downloader tab only gates the serial baud-rate group, which is usable only while
            // the Serial interface is chosen.
            var tabPageDownloader = MainTabControl.TabPages.Cast<TabPage>().FirstOrDefault(tp => tp.Name.Equals("Downloader"));

            if (tabPageDownloader != null)
            {
                if (ComMenuItmChk == Comm.Serial)
                {
                    SerialBaudRateGroupBox.Enabled = true;
                }
                else
                {
                    SerialBaudRateGroupBox.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Blocks switching to a tab the current model does not support. Setting e.Cancel keeps the
        /// previous tab selected. The FileTransfer tab is refused for every model.
        /// </summary>
        private void MainTabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // RTC Tab selection
            if (!Model.Equals(Utilities.Printers.BOHAWST2.ToString()))
            {
                // Also greys the refused page so it looks unavailable, matching the state set by
                // the parameterless EnableDisableTabPage.
                if (e.TabPage.Name.Equals("RTCPage"))
                {
                    e.Cancel = true;
                    EnableDisableTabPage(e.TabPage, false);
                }
            }
            else
            {
                if (e.TabPage.Name.Equals("RTCPage"))
                {
                    e.Cancel = false;
                    EnableDisableTabPage(e.TabPage, true);
                }
            }

            // USB-PD Tab selection
            if (!Model.Equals(Utilities.Printers.USBPD.ToString()))
            {
                if (e.TabPage.Name.Equals(Utilities.Printers.USBPD.ToString()))
                {
                    e.Cancel = true;
                    EnableDisableTabPage(e.TabPage, false);
                }
            }
            else
            {
                if (e.TabPage.Name.Equals(Utilities.Printers.USBPD.ToString()))
                {
                    e.Cancel = false;
                    EnableDisableTabPage(e.TabPage, true);
                }
            }

            if (e.TabPage.Name.Equals("FileTransfer"))
            {
                e.Cancel = true;
            }
        }

        private void SaveOutputToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens Explorer on the configuration folder, or reports that the folder is missing
        /// instead of starting Explorer on a bad path.
        /// </summary>
        private void GotoConfigFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string configPath = TelleNoDirectories.ConfigPath;

            if (System.IO.Directory.Exists(configPath))
            {
                Process.Start("explorer.exe", configPath);
            }
            else
            {
                MessageBox.Show("Directory does not exist");
            }
        }

        /// <summary>
        /// Raises the static ModelChanged event with a null sender, so subscribers cannot tell
        /// which form raised it.
        /// </summary>
        private static void OnModelChanged(EventArgs e)
        {
            ModelChanged?.Invoke(null, e);
        }

        /// <summary>
        /// Disables the button and clears the list first. Application.DoEvents then repaints the
        /// label before the WMI enumeration blocks the UI thread. The progress bar is reset to 0
        /// once listing finishes.
        /// </summary>
        private void ListUsbDevicesButton_Click(object sender, EventArgs e)
        {
            ListUsbDevicesButton.Enabled = false;
            DeviceListStatusLabel.Text = "Inspecting USB device information...";
            DeviceListBox.Items.Clear();
            Application.DoEvents();

            EnumerateUsbDevices();

            DeviceListStatusLabel.Text = "Done!";
            ListUsbDevicesButton.Enabled = true;
            MainStatusStrip.UpdateProgress(0);
        }

        /// <summary>
        /// Walks every USB-controller-to-device association and adds a list entry for each device
        /// that GetPrinterInfo accepts.
        /// </summary>
        private void EnumerateUsbDevices()
        {
            try
            {
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice");
                // Get() runs the query once to size the progress bar. The loop below runs it a
                // second time, so the count can differ if devices change in between.
                int totalCount = searcher.Get().Count;

                MainStatusStrip.toolStripProgressBar.Maximum = totalCount;
                MainStatusStrip.toolStripProgressBar.Minimum = 0;

                int progress = 0;

                foreach (ManagementObject device in searcher.Get())
                {
                    string dependent = device["Dependent"]?.ToString();
                    if (!string.IsNullOrEmpty(dependent))
                    {
                        // Dependent holds a WMI object path. The text after its first '=', with
                        // the quotes trimmed, is used as the device ID.
                        string pnpDeviceId = dependent.Split('=')[1].Trim('"');
                        string printerInfo = GetPrinterInfo(pnpDeviceId);

                        if (!string.IsNullOrEmpty(printerInfo))
                        {
                            DeviceListBox.Items.Add(printerInfo);
                        }
                    }

                    // Counted for every association, including ones without a Dependent, so
                    // progress reaches the bar's Maximum.
                    progress++;
                    MainStatusStrip.UpdateProgress(progress);
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the walk, but the entries added before it stay in the list.
                MessageBox.Show("Error listing USB printers: " + ex.Message);
            }
        }

        /// <summary>
        /// Looks up the PnP entity with the given ID and returns "Description - DeviceID" for the
        /// first one whose description contains "Printer" or "USB". Returns null when none
        /// qualifies or the query fails.
        /// </summary>
        private string GetPrinterInfo(string pnpDeviceId)
        {
            try
            {
                // Single quotes are backslash-escaped so the ID fits inside the quoted WQL
                // literal.
                string escapedDeviceId = pnpDeviceId?.Replace("'", "\\'");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_PnPEntity WHERE DeviceID = '{escapedDeviceId}'");
                foreach (ManagementObject device in searcher.Get())
                {
                    // Check for printer-specific information
                    string description = device["Description"]?.ToString();
                    string deviceId = device["DeviceID"]?.ToString();

                    if (description != null && (description.Contains("Printer") || description.Contains("USB")))
                    {
                        return $"{description} - {deviceId}";
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error retrieving printer info for PNPDeviceID {pnpDeviceId}: {ex.Message}");
            }
            return null;
        }

        private void DeviceListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DeviceListBox.SelectedItem != null)
            {
                string selectedDevice = DeviceListBox.SelectedItem.ToString();

                ConnectSelectedDevice(selectedDevice);
            }
        }

        /// <summary>
        /// Turns a listed entry into a USB connection. It reads the device ID back from the entry,
        /// resolves its DeviceID, checks it against VendorID and parses the product ID. It then
        /// rebuilds the USB filter, except for the USBPD model.
        /// </summary>
        private void ConnectSelectedDevice(string selectedDevice)
        {
            // Extract PNPDeviceID from selection: it follows the last " - " of the listed item, as
            // the description before it may hold hyphens of its own.
            string pnpDeviceId = selectedDevice.Substring(selectedDevice.LastIndexOf(" - ") + 3).Trim();

            // Get the correct USB port from Win32_PnPEntity
            string usbPort = GetUsbPortToConnect(pnpDeviceId);

            // A null port or one lacking "VID_" plus VendorID goes straight to the error box, and
            // the filter is never touched.
            if (!string.IsNullOrEmpty(usbPort) && usbPort.Contains("VID_" + VendorID))
            {
                try
                {
                    var regex = new Regex(@"PID_([0-9A-Fa-f]{4})");
                    var match = regex.Match(usbPort);

                    if (match.Success)
                    {
                        // For a port containing "PID_5678", group 1 is "5678", which parses as hex
                        // to 22136 and is stored in pid.
                        pid = int.Parse(match.Groups[1].Value, System.Globalization.NumberStyles.HexNumber);
                    }
                    else
                    {
                        throw new Exception("No PID found in Device ID = " + usbPort);
                    }

                    UsbFilter filter = UsbFilter.Instance;

                    // For every model but USBPD, any existing filter is uninstalled before being
                    // rebuilt with the new IDs. Uninstalling first means the rebuild does not
                    // stack a second filter.
                    if (Model != Printers.USBPD.ToString())
                    {
                        if (UsbFilter.IsInstantiated)
                        {
                            filter.UninstallUsbFilter();
                        }

                        // "X4" gives four uppercase hex digits, so pid 22136 becomes "5678".
                        filter.Vid = vid.ToString("X4");
                        filter.Pid = pid.ToString("X4");

                        filter.UsbBuildFilter();
                    }

                    // The status bar shows the IDs even for USBPD, where no filter is built.
                    MainStatusStrip.StatusInterface = $"USB Vid: 0x{vid.ToString("X4")} Pid: 0x{pid.ToString("X4")}";
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Failed to connect to device: " + ex.Message);
                }
            }
            else
            {
                MessageBox.Show("Error, It does not match the proper vendor id = 0x0613", "Manual USB Connect", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Scans every PnP entity and returns the DeviceID of the first whose PNPDeviceID contains
        /// the given text. Because it is a substring match, an entity with a longer ID can be
        /// returned first. Returns null on no match or a WMI error.
        /// </summary>
        private string GetUsbPortToConnect(string pnpDeviceId)
        {
            try
            {
                // Search Win32_PnPEntity for the device with the given PNPDeviceID
                ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_PnPEntity");

                foreach (ManagementObject pnpDevice in searcher.Get())
                {
                    // Check if the PNPDeviceID matches the selected device
                    if (pnpDevice["PNPDeviceID"] != null && pnpDevice["PNPDeviceID"].ToString().Contains(pnpDeviceId))
                    {
                        // Return the DeviceID, which is the USB port (e.g., USB\VID_XXXX&PID_YYYY)
                        return pnpDevice["DeviceID"]?.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error retrieving USB port: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Shows the lock-value dialog modally, centred on the main form.
        /// </summary>
        private void LockValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DalriZo.Forms.LockValueForm lockValueForm = new DalriZo.Forms.LockValueForm()
            {
                StartPosition = FormStartPosition.CenterParent
            };

            lockValueForm.ShowDialog();
        }

        /// <summary>
        /// Unlike the other options, this setting is saved at once rather than waiting for the
        /// closing prompt. It is only saved when the menu's check state differs from Config. The
        /// tab colours and message always follow the stored value.
        /// </summary>
        private void SimulatorModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;

            if (menuItem.Checked != Config.SimulatorModeEnabled)
            {
                Config.SimulatorModeEnabled = menuItem.Checked;

                Config.Save();
            }

            ApplySimulatorVisual();

            string enabledText = Config.SimulatorModeEnabled ? "enabled" : "disabled";
            MessageBox.Show($"Simulator mode {enabledText}.", "Simulator Mode", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Console.WriteLine($"[CONFIG] Simulator Mode set to {Config.SimulatorModeEnabled}");
        }

        /// <summary>
        /// Every tab page turns light pink while simulator mode is on and returns to the system
        /// caption colour when it is off.
        /// </summary>
        private void ApplySimulatorVisual()
        {
            Color simOn = Color.LightPink;
            Color simOff = System.Drawing.SystemColors.GradientActiveCaption;

            Color tabColor = Config.SimulatorModeEnabled ? simOn : simOff;

            foreach (TabPage tabPage in MainTabControl.TabPages)
            {
                tabPage.BackColor = tabColor;
            }
        }

        /// <summary>
        /// Verification needs both a loaded expected snapshot and one read from the device.
        /// </summary>
        private void UpdateVerifyButtonState()
        {
            ConfigVerifyButton.Enabled = _expectedSnapshot != null && _actualSnapshot != null;
        }

        /// <summary>
        /// Compares the expected snapshot, restricted to field IDs taken from the option table,
        /// against every field read from the device. The text view is shown when all match, and a
        /// grid of mismatches otherwise.
        /// </summary>
        private void ConfigVerifyButton_Click(object sender, EventArgs e)
        {
            if (_expectedSnapshot == null || _actualSnapshot == null)
            {
                MessageBox.Show(
                    "Please open a config file and read from the device before verifying.",
                    "Verify Config",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // ✅ Ensure OriginFieldIDsFromOpt are populated before comparing
            DeviceConfigManager.PopulateOriginFieldIDs(_expectedSnapshot, ParsedMapTable, ParsedOptTable);

            // A null ID list becomes an empty set, which filters out every expected field.
            var validFieldIDs = new HashSet<string>(_expectedSnapshot.OriginFieldIDsFromOpt ?? Enumerable.Empty<string>());

            var expectedFields = _expectedSnapshot.Values
                .Where(kvp => validFieldIDs.Contains(kvp.Key))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            // Actual fields are not filtered, so CompareSnapshots receives the device's full set.
            var actualFields = _actualSnapshot.Values
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            var mismatches = DeviceConfigManager.CompareSnapshots(expectedFields, actualFields);

            if (mismatches.Count == 0)
            {
                ShowOutputView(OutputViewType.TextBox);
                MessageBox.Show("✅ Configuration verified successfully.", "Verify", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Clearing the data source leaves no stale mismatch rows from an earlier run.
                verifyGridView.DataSource = null;
            }
            else
            {
                // The plural suffix gives "1 mismatch found." and "3 mismatches found."
                MessageBox.Show($"❌ {mismatches.Count} mismatch{(mismatches.Count > 1 ? "es" : "")} found.", "Verify", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // ✅ Show detailed mismatches in the grid
                verifyGridView.DataSource = mismatches;
                verifyGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                verifyGridView.DefaultCellStyle.WrapMode = DataGridViewTriState.False;

                ShowOutputView(OutputViewType.DataGrid);
            }
        }

        // Helper view toggling based on result type
        private void ShowOutputView(OutputViewType view)
        {
            PrintConfigTextBox.Visible = (view == OutputViewType.TextBox);
            verifyGridView.Visible = (view == OutputViewType.DataGrid);
        }

        /// <summary>
        /// Disposes the designer's component container when disposing is true, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
