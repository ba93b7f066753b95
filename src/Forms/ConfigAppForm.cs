using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DalriZo.Configuration;
using DalriZo.Utilities;
using DalriZo.Workstation;

namespace DalriZo.Forms
{
    /// <summary>
    /// Settings -> Edit settings: the saved application settings the main window reads again
    /// after OK (printer, link, options, serial settings) and the ones no other window edits.
    /// The form opens on the saved values with the main window's unsaved changes laid over them,
    /// and OK saves them all.
    /// </summary>
    public class ConfigAppForm : Form
    {
        /// <summary>
        /// The installer's script, kept in the config folder of an installation that was built
        /// from it. The tools meant for its maintainers (Role Manager, Simulation Mode) show only
        /// when it is there.
        /// </summary>
        private const string InstallerScriptFileName = "TelleNoInstaller.iss";

        /// <summary>
        /// The main window's unsaved changes (setting name -> value), as MainForm keeps them.
        /// </summary>
        public Dictionary<string, string> MainGuiUpdates { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The model in use in the main window; the printer list opens on it.
        /// </summary>
        public string ModelName { get; set; }

        private readonly ConfigurationTelleNo Config = WorkstationTelleNo.Instance.Config;
        private readonly List<(PropertyInfo Setting, string ChangeKey, Control Editor)> Rows = new List<(PropertyInfo, string, Control)>();
        private Button OkButton;
        private Button CancelBtn;

        public ConfigAppForm()
        {
            InitializeComponent();
        }

        public static bool IsInstallerScriptFileExist()
        {
            return File.Exists(Path.Combine(TelleNoDirectories.ConfigPath, InstallerScriptFileName));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            foreach (var row in Rows)
            {
                string value = Convert.ToString(row.Setting.GetValue(Config), CultureInfo.InvariantCulture);
                if (row.Setting.Name == nameof(ConfigurationTelleNo.PrinterName) && !string.IsNullOrEmpty(ModelName))
                {
                    value = ModelName;
                }
                if (row.ChangeKey != null && MainGuiUpdates.TryGetValue(row.ChangeKey, out string changed))
                {
                    value = changed;
                }

                if (row.Editor is CheckBox checkBox)
                {
                    checkBox.Checked = bool.Parse(value);
                }
                else if (row.Editor is NumericUpDown numeric)
                {
                    numeric.Value = decimal.Parse(value, CultureInfo.InvariantCulture);
                }
                else if (row.Editor is ComboBox box)
                {
                    // A value the list lacks (a port not plugged in now) is added so it is kept.
                    if (!box.Items.Contains(value))
                    {
                        box.Items.Add(value);
                    }
                    box.SelectedItem = value;
                }
                else
                {
                    row.Editor.Text = value;
                }
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            foreach (var row in Rows)
            {
                object value = row.Editor is CheckBox checkBox ? checkBox.Checked
                    : row.Editor is NumericUpDown numeric ? numeric.Value
                    : (object)row.Editor.Text;
                row.Setting.SetValue(Config, Convert.ChangeType(value, row.Setting.PropertyType, CultureInfo.InvariantCulture));
            }

            Config.Save();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Adds a label and the editor of one setting: a check box for a switch, a list for the
        /// given choices, a number box for the print delay and a text box otherwise. changeKey is
        /// the name MainForm's change list gives the setting, or null when it keeps none.
        /// </summary>
        private void AddRow(string setting, string changeKey, string label, IEnumerable<object> choices = null)
        {
            PropertyInfo property = typeof(ConfigurationTelleNo).GetProperty(setting);
            Point location = new Point(180, 12 + Rows.Count * 27);
            Control editor;
            if (property.PropertyType == typeof(bool))
            {
                editor = new CheckBox { Location = location, AutoSize = true };
            }
            else if (choices != null)
            {
                ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = location, Size = new Size(200, 21) };
                box.Items.AddRange(choices.Select(c => (object)c.ToString()).ToArray());
                editor = box;
            }
            else if (property.PropertyType == typeof(uint))
            {
                // The main window's delay box goes up to 5000 ms.
                editor = new NumericUpDown { Maximum = 5000, Location = location, Size = new Size(80, 20) };
            }
            else
            {
                editor = new TextBox { Location = location, Size = new Size(200, 20) };
            }
            editor.Name = setting;
            Controls.Add(new Label { Text = label, Location = new Point(12, location.Y + 3), AutoSize = true });
            Controls.Add(editor);
            Rows.Add((property, changeKey, editor));
        }

        /// <summary>
        /// Builds the controls and layout of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            AddRow(nameof(ConfigurationTelleNo.PrinterName), "Printer", "Printer",
                typeof(Printers).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(Printer)).Select(f => f.GetValue(null)));
            AddRow(nameof(ConfigurationTelleNo.CommInterface), "Interface", "Interface", new object[] { "USB", "Serial", "Network", "LPTx" });
            AddRow(nameof(ConfigurationTelleNo.IPAddress), "IPAddress", "IP address");
            AddRow(nameof(ConfigurationTelleNo.LptPort), "LptPort", "LPT port");
            AddRow(nameof(ConfigurationTelleNo.SerialComPort), "ComPort", "Serial port", CommPortSettingsUtility.GetAvailableComPorts());
            AddRow(nameof(ConfigurationTelleNo.SerialBaudRate), "BaudRate", "Baud rate", CommPortSettingsUtility.GetBaudRates().Cast<object>());
            AddRow(nameof(ConfigurationTelleNo.SerialDataBits), "DataBits", "Data bits", CommPortSettingsUtility.GetDataBits().Cast<object>());
            AddRow(nameof(ConfigurationTelleNo.SerialParity), "Parity", "Parity", CommPortSettingsUtility.GetParityOptions());
            AddRow(nameof(ConfigurationTelleNo.SerialStopBits), "StopBits", "Stop bits", CommPortSettingsUtility.GetStopBitsOptions());
            AddRow(nameof(ConfigurationTelleNo.SerialFlowControl), "FlowControl", "Handshake", CommPortSettingsUtility.GetHandshakeOptions());
            AddRow(nameof(ConfigurationTelleNo.FileNameText), "PrintFileName", "Print file");
            AddRow(nameof(ConfigurationTelleNo.CommandText), "Command", "Command");
            AddRow(nameof(ConfigurationTelleNo.PrintDelayMs), "PrintDelay", "Print delay (ms)");
            AddRow(nameof(ConfigurationTelleNo.ReportAsciiOption), "ReportAscii", "Report ASCII");
            AddRow(nameof(ConfigurationTelleNo.TranscriptOption), "Transcript", "Transcript");
            AddRow(nameof(ConfigurationTelleNo.RemovePreambleOption), "RemovePreamble", "Remove preamble");
            AddRow(nameof(ConfigurationTelleNo.PrinterStatusRequired), "PrinterStatus", "Printer status check");
            AddRow(nameof(ConfigurationTelleNo.AutoConfigRead), null, "Read config on open");
            AddRow(nameof(ConfigurationTelleNo.SuppressMessages), null, "Suppress console messages");
            AddRow(nameof(ConfigurationTelleNo.ForceSalesPreview), null, "Sales window at start");
            int bottom = 12 + Rows.Count * 27;
            this.OkButton = new Button { Name = "OkButton", Text = "OK", Location = new Point(224, bottom), Size = new Size(75, 23) };
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            this.CancelBtn = new Button { Name = "CancelBtn", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(305, bottom), Size = new Size(75, 23) };
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelBtn);
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(392, bottom + 35);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Name = "ConfigAppForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
