using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DalriZo.Configuration;
using DalriZo.Utilities;
using DalriZo.Workstation;

namespace DalriZo
{
    /// <summary>
    /// Serial settings of the Port menu. The lists open on the settings in use (MainForm's
    /// SerialComPort* fields, or the saved settings while a field is empty). OK writes the choices
    /// back to those fields as the text the serial code parses: numbers for baud rate and data
    /// bits, enum names for parity, stop bits and handshake. Cancel leaves them as they were.
    /// </summary>
    public class SerialPortSettingsForm : Form
    {
        private ComboBox PortComboBox;
        private ComboBox BaudRateComboBox;
        private ComboBox DataBitsComboBox;
        private ComboBox ParityComboBox;
        private ComboBox StopBitsComboBox;
        private ComboBox HandshakeComboBox;
        private Label ErrorLabel;
        private Button OkButton;
        private Button CancelBtn;

        public SerialPortSettingsForm()
        {
            InitializeComponent();

            ConfigurationTelleNo config = WorkstationTelleNo.Instance.Config;
            Fill(PortComboBox, CommPortSettingsUtility.GetAvailableComPorts(), Current(MainForm.SerialComPort, config.SerialComPort));
            Fill(BaudRateComboBox, CommPortSettingsUtility.GetBaudRates(), Current(MainForm.SerialComPortBaudRt, config.SerialBaudRate));
            Fill(DataBitsComboBox, CommPortSettingsUtility.GetDataBits(), Current(MainForm.SerialComPortDataBits, config.SerialDataBits));
            Fill(ParityComboBox, CommPortSettingsUtility.GetParityOptions(), Current(MainForm.SerialComPortParity, config.SerialParity));
            Fill(StopBitsComboBox, CommPortSettingsUtility.GetStopBitsOptions(), Current(MainForm.SerialComPortStopBits, config.SerialStopBits));
            Fill(HandshakeComboBox, CommPortSettingsUtility.GetHandshakeOptions(), Current(MainForm.SerialComPortHS, config.SerialFlowControl));
        }

        private static string Current(string inUse, object saved)
        {
            return string.IsNullOrEmpty(inUse) ? saved.ToString() : inUse;
        }

        /// <summary>
        /// Lists the choices and selects the current value. A current value the list lacks (a
        /// port not plugged in now, a rate set by the downloader) is added so it is kept.
        /// </summary>
        private static void Fill<T>(ComboBox box, List<T> choices, string current)
        {
            foreach (T choice in choices)
            {
                box.Items.Add(choice.ToString());
            }

            if (current.Length > 0 && !box.Items.Contains(current))
            {
                box.Items.Add(current);
            }

            box.SelectedItem = current;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Every list but the port always holds a selection.
            if (PortComboBox.Text.Length == 0)
            {
                ErrorLabel.Text = "Choose a serial port.";
                return;
            }

            MainForm.SerialComPort = PortComboBox.Text;
            MainForm.SerialComPortBaudRt = BaudRateComboBox.Text;
            MainForm.SerialComPortDataBits = DataBitsComboBox.Text;
            MainForm.SerialComPortParity = ParityComboBox.Text;
            MainForm.SerialComPortStopBits = StopBitsComboBox.Text;
            MainForm.SerialComPortHS = HandshakeComboBox.Text;

            DialogResult = DialogResult.OK;
        }

        private ComboBox AddRow(string name, string label, int row)
        {
            Controls.Add(new Label { Text = label, Location = new Point(12, 15 + row * 27), AutoSize = true });
            ComboBox box = new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 12 + row * 27), Size = new Size(170, 21) };
            Controls.Add(box);
            return box;
        }

        /// <summary>
        /// Builds the controls and layout of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.PortComboBox = AddRow("PortComboBox", "Port", 0);
            this.BaudRateComboBox = AddRow("BaudRateComboBox", "Baud rate", 1);
            this.DataBitsComboBox = AddRow("DataBitsComboBox", "Data bits", 2);
            this.ParityComboBox = AddRow("ParityComboBox", "Parity", 3);
            this.StopBitsComboBox = AddRow("StopBitsComboBox", "Stop bits", 4);
            this.HandshakeComboBox = AddRow("HandshakeComboBox", "Handshake", 5);
            this.ErrorLabel = new Label { Name = "ErrorLabel", Location = new Point(12, 180), Size = new Size(268, 17) };
            this.OkButton = new Button { Name = "OkButton", Text = "OK", Location = new Point(124, 205), Size = new Size(75, 23) };
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            this.CancelBtn = new Button { Name = "CancelBtn", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(205, 205), Size = new Size(75, 23) };
            this.Controls.Add(this.ErrorLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelBtn);
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(292, 240);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Name = "SerialPortSettingsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Serial Port Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
