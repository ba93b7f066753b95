/*
 * Shows a modal settings dialog with two groups of options. One group sets firmware download
 * options: hiding Cancel during a download, and sample firmware paths for three printer models.
 * The other sets print validation options: serial port parameters, I/O logging, status auto-poll
 * with its interval, print delay and showing the printer model. The constructor fills the combo
 * boxes with fixed choices and hooks up the handlers. On Load, the serial combos are overwritten
 * from `_configTelleNo` when it is set. Callers read and write every value through the public
 * string and bool properties, which map directly onto the controls, and check `DialogResult` after
 * the dialog closes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DalriZo.Common;
using DalriZo.Configuration;
using DalriZo.Properties;

namespace DalriZo.Forms.Sales
{
    public class FirmwareDownloadConfigForm : Form
    {
        /// <summary>
        /// Read only by the Load handler to prefill the serial combos. While it is null, the combos
        /// keep the defaults chosen in `PopulatePortSettings`.
        /// </summary>
        private ConfigurationTelleNo _configTelleNo;

        public FirmwareDownloadConfigForm()
        {
            // Must run first, because every later step in the constructor touches controls that it
            // creates.
            InitializeComponent();

            // Set form icon
            Icon = Resources.transact_main_printer_fw_download;

            // Set minimum form size
            int height = Height;
            // The minimum and maximum both use the current height, so the user can only widen the
            // form, from 700 pixels up, and never resize it vertically.
            MinimumSize = new Size(700, height);
            MaximumSize = new Size(int.MaxValue, height);

            // Bold headers for group boxes
            UIHelper.BoldGroupBoxHeader(FwOptionGroupBox);
            UIHelper.BoldGroupBoxHeader(PvOptionGroupBox);

            // Set up event handlers
            EdgeFileBrowseButton.DialogResult = DialogResult.None;
            // The layout code gives each browse button `DialogResult.OK`. In a modal form, that
            // would close the whole dialog after the file picker. Resetting them to `None` keeps
            // the dialog open.
            EdgePlusBrowseButton.DialogResult = DialogResult.None;
            E950BrowseButton.DialogResult = DialogResult.None;
            EdgeFileBrowseButton.Click += EdgeSampleFileBrowseButton_Click;
            EdgePlusBrowseButton.Click += EdgePlusSampleFileBrowseButton_Click;
            E950BrowseButton.Click += E950SampleFileBrowseButton_Click;

            // Validation of PrintDelayTextBox to allow only 0–5000
            PrintDelayTextBox.Validating += PrintDelayTextBox_Validating;

            // Populate COM port settings
            PopulatePortSettings();
            
            // Set up tooltips
            SetToolTipStrings();
            // The handler is subscribed before the sync call, and the sync call sets the initial
            // enabled state of the interval box, because `CheckedChanged` does not fire for the
            // starting value.
            EnableStatusAutoPollCheckBox.CheckedChanged += EnableStatusAutoPollCheckBox_CheckedChanged;
            SyncStatusAutoPollControls();
            // Load current settings
            Load += FirmwareDownloadConfigForm_Load;
        }

        /// <summary>
        /// One shared `ToolTip` holds all hint texts for the dialog's controls.
        /// </summary>
        private readonly ToolTip _toolTip = new ToolTip();
        private void SetToolTipStrings()
        {
            // Hints stay up for 8 seconds, appear after 400 ms, and switch between controls after
            // 200 ms. `ShowAlways` lets hints show even when the form is not the active window.
            _toolTip.AutoPopDelay = 8000;
            _toolTip.InitialDelay = 400;
            _toolTip.ReshowDelay = 200;
            _toolTip.ShowAlways = true;
            _toolTip.SetToolTip(HideCancelButtonCheckBox, "When checked, hides the Cancel button during a firmware download." +
                "\nPrevents the user from aborting an in-progress transfer.");
            _toolTip.SetToolTip(BaudRateComboBox, "Baud rate used when interfacing with the printer for Print Validation." +
                                    "\nCurrent printers communicate at 9600 baud by default." +
                                    "\nThese settings are provided for future flexibility and normally do not need to be changed.");
            _toolTip.SetToolTip(DataBitsComboBox, "Number of data bits in each character. Common value: 8.");
            _toolTip.SetToolTip(FlowControlComboBox, "Select the flow control method used by the printer port (None, XON/XOFF, or Hardware).");
            _toolTip.SetToolTip(StopBitsComboBox, "Number of stop bits used to mark the end of a byte.\nUsually 1.");
            _toolTip.SetToolTip(ParityComboBox, "Select the parity checking mode for the serial port (None, Even, Odd, Mark, or Space).");
            _toolTip.SetToolTip(EnableDataLogCheckBox, "When enabled, the application logs printer communication (commands and responses)" +
                "\nto the runtime status window for troubleshooting.");
            _toolTip.SetToolTip(EdgeSampleFileTextBox, "Path to the sample test firmware used by Print Validation for the Epic Edge printer.");
            _toolTip.SetToolTip(EdgeFileBrowseButton, "Browse for the Epic Edge sample test firmware file (.cbt).");
            _toolTip.SetToolTip(EdgePlusSampleFileTextBox, "Path to the sample test firmware used by Print Validation for the Epic Edge+ printer.");
            _toolTip.SetToolTip(EdgePlusBrowseButton, "Browse for the Epic Edge+ sample test firmware file (.cbt).");
            _toolTip.SetToolTip(E950SampleFileTextBox, "Path to the sample test firmware used by Print Validation for the Epic 950 printer.");
            _toolTip.SetToolTip(E950BrowseButton, "Browse for the Epic 950 sample test firmware file (.cbt).");
            _toolTip.SetToolTip(EnableDataLogCheckBox, "When enabled, the application logs printer communication (commands and responses)" +
                                                       "\nto the runtime status window for troubleshooting.");
            _toolTip.SetToolTip(EnableStatusAutoPollCheckBox,
                "When enabled, Print Validation automatically polls the attached printer status" +
                "\nat the configured interval instead of requiring manual Get Status button presses.");
            _toolTip.SetToolTip(PollingIntervalTextBox,
                "Polling interval in milliseconds for automatic printer status checks." +
                "\nTypical values are 500–2000 ms. Minimum 500 ms, maximum 5000 ms.");

            _toolTip.SetToolTip(EnableStatusAutoPollCheckBox,
                "When enabled, Print Validation automatically polls the attached printer status" +
                "\nat the configured interval instead of requiring manual Get Status button presses.");

            _toolTip.SetToolTip(PollingIntervalTextBox,
                "Polling interval in milliseconds for automatic printer status checks." +
                "\nTypical values are 500–2000 ms. Minimum 500 ms, maximum 5000 ms.");

            _toolTip.SetToolTip(PrintDelayTextBox,
                "Delay in milliseconds between repeated print jobs in Print Validation." +
                "\nApplies when multiple copies are requested. Typical values are 0–5000 ms.");

            // Assigning a tip to a control that already has one replaces the earlier text, so the
            // last call for each control decides what is shown.
            _toolTip.SetToolTip(EnableDataLogCheckBox,
                "When enabled, the application logs printer communication (commands and responses)\nto the runtime status window for troubleshooting.");
        }

        private void EnableStatusAutoPollCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            SyncStatusAutoPollControls();
        }

        public bool HideCancelButton
        {
            get => HideCancelButtonCheckBox.Checked;
            set => HideCancelButtonCheckBox.Checked = value;
        }

        public bool EnableDataLog
        {
            get => EnableDataLogCheckBox.Checked;
            set => EnableDataLogCheckBox.Checked = value;
        }

        public bool EnableStatusAutoPoll
        {
            get => EnableStatusAutoPollCheckBox.Checked;
            set => EnableStatusAutoPollCheckBox.Checked = value;
        }

        /// <summary>
        /// The text is returned unparsed. Unlike `PrintDelayMs`, this box has no `Validating`
        /// handler.
        /// </summary>
        public string StatusPollIntervalMs
        {
            get => PollingIntervalTextBox.Text ?? string.Empty;
            set => PollingIntervalTextBox.Text = value ?? string.Empty;
        }

        public string PrintDelayMs
        {
            get => PrintDelayTextBox.Text ?? string.Empty;
            set => PrintDelayTextBox.Text = value ?? string.Empty;
        }

        public string SerialDataBits
        {
            get => DataBitsComboBox.SelectedItem?.ToString() ?? string.Empty;
            // The setter goes through `SelectComboValue`. A null or empty value leaves the current
            // choice. An unknown value selects the first item: for example, "4800" is not in the
            // baud list, so the combo falls back to "9600".
            set => SelectComboValue(DataBitsComboBox, value);
        }

        public string SerialBaudRate
        {
            get => BaudRateComboBox.SelectedItem?.ToString() ?? string.Empty;
            set => SelectComboValue(BaudRateComboBox, value);
        }

        public string SerialParity
        {
            get => ParityComboBox.SelectedItem?.ToString() ?? string.Empty;
            // Matching ignores case, so assigning "even" selects the "Even" item. Reading it back
            // then returns "Even".
            set => SelectComboValue(ParityComboBox, value);
        }

        public string SerialStopBits
        {
            get => StopBitsComboBox.SelectedItem?.ToString() ?? string.Empty;
            set => SelectComboValue(StopBitsComboBox, value);
        }

        public string SerialFlowControl
        {
            get => FlowControlComboBox.SelectedItem?.ToString() ?? string.Empty;
            set => SelectComboValue(FlowControlComboBox, value);
        }

        public string SampleFirmwareEdgePath
        {
            get => EdgeSampleFileTextBox.Text;
            set => EdgeSampleFileTextBox.Text = value ?? string.Empty;
        }

        public string SampleFirmwareEdgePlusPath
        {
            get => EdgePlusSampleFileTextBox.Text;
            set => EdgePlusSampleFileTextBox.Text = value ?? string.Empty;
        }

        public string SampleFirmwareE950Path
        {
            get => E950SampleFileTextBox.Text;
            set => E950SampleFileTextBox.Text = value ?? string.Empty;
        }

        public bool ShowPrinterModel
        {
            get => ShowPrinterModelCheckBox.Checked;
            set => ShowPrinterModelCheckBox.Checked = value;
        }

        public event EventHandler<bool> EnableDataLogChanged;
        public event EventHandler<bool> HideCancelButtonChanged;

        /// <summary>
        /// Runs once, when the form is first shown, after the constructor has added the combo items
        /// that `SelectComboValue` matches against. Any value a caller set through the properties
        /// before showing the dialog is replaced here when a configuration object is present.
        /// </summary>
        private void FirmwareDownloadConfigForm_Load(object sender, EventArgs e)
        {
            if (_configTelleNo == null)
                return;

            // Prefill serial settings from configuration
            SelectComboValue(DataBitsComboBox, _configTelleNo.SerialDataBits.ToString());
            SelectComboValue(BaudRateComboBox, _configTelleNo.SerialBaudRate.ToString());
            SelectComboValue(ParityComboBox, _configTelleNo.SerialParity);
            SelectComboValue(StopBitsComboBox, _configTelleNo.SerialStopBits);
            SelectComboValue(FlowControlComboBox, _configTelleNo.SerialFlowControl);
        }

        /// <summary>
        /// The interval box is editable only while auto-poll is checked. Its text is kept when it
        /// is disabled.
        /// </summary>
        private void SyncStatusAutoPollControls()
        {
            PollingIntervalTextBox.Enabled = EnableStatusAutoPollCheckBox.Checked;
        }

        /// <summary>
        /// Opens a file picker seeded from the path already in `target`, and writes the chosen file
        /// back only when the user confirms with OK. Cancelling leaves the text unchanged.
        /// </summary>
        private void BrowseForSampleFirmware(TextBox target)
        {
            if (target == null)
                return;

            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = "Select sample firmware";
                dialog.Filter = "Firmware Files (*.cbt)|*.cbt|All Files (*.*)|*.*";
                // `CheckFileExists` rejects names of missing files inside the dialog itself.
                // `RestoreDirectory` puts the process's current directory back after the dialog
                // closes.
                dialog.CheckFileExists = true;
                dialog.RestoreDirectory = true;

                if (!string.IsNullOrWhiteSpace(target.Text))
                {
                    try
                    {
                        // For a bare name such as "x.cbt", `GetDirectoryName` returns an empty
                        // string. `Directory.Exists` is false for that, so the dialog then starts
                        // in the images folder.
                        dialog.InitialDirectory = System.IO.Path.GetDirectoryName(target.Text);
                        dialog.FileName = System.IO.Path.GetFileName(target.Text);
                        // The images folder only when the box's folder is gone.
                        if (!System.IO.Directory.Exists(dialog.InitialDirectory))
                            dialog.InitialDirectory = TelleNoDirectories.PvImagesPath;
                    }
                    catch
                    {
                        // Ignore invalid existing paths
                    }
                }

                // Passing `this` as owner keeps the picker modal over this dialog.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    target.Text = dialog.FileName;
                }
            }
        }

        private void EdgeSampleFileBrowseButton_Click(object sender, EventArgs e)
        {
            BrowseForSampleFirmware(EdgeSampleFileTextBox);
        }

        private void EdgePlusSampleFileBrowseButton_Click(object sender, EventArgs e)
        {
            BrowseForSampleFirmware(EdgePlusSampleFileTextBox);
        }

        private void E950SampleFileBrowseButton_Click(object sender, EventArgs e)
        {
            BrowseForSampleFirmware(E950SampleFileTextBox);
        }

        /// <summary>
        /// Normalizes the delay when focus leaves the box. `e.Cancel` is never set, so focus can
        /// always move on. Whitespace-only text returns early and is left exactly as typed.
        /// </summary>
        private void PrintDelayTextBox_Validating(object sender, CancelEventArgs e)
        {
            string text = PrintDelayTextBox.Text;

            // If field is empty, leave it empty
            if (string.IsNullOrWhiteSpace(text))
                return;

            // Keep only digits
            text = new string(text.Where(char.IsDigit).ToArray());

            // If no digits remain, leave it empty
            if (string.IsNullOrEmpty(text))
            {
                // Reached when the text had no digit characters at all, for example "abc"; the box
                // is then cleared.
                PrintDelayTextBox.Text = "";
                return;
            }

            // Try to parse the integer
            int value;
            // Digits are kept and all other characters dropped: "1,2a3" becomes "123", and "-40"
            // becomes "40". A digit run too long for `int`, such as "99999999999", fails the parse
            // and becomes 0.
            if (!int.TryParse(text, out value))
                value = 0;

            // Clamp to valid range 0–5000
            if (value < 0) value = 0;
            // Example: "7000" is clamped to "5000", and "0012" is written back as "12".
            if (value > 5000) value = 5000;

            // Write normalized value back to the textbox
            PrintDelayTextBox.Text = value.ToString();
        }

        /// <summary>
        /// Matches on each item's `ToString()`, ignoring case, and selects the first match.
        /// </summary>
        private void SelectComboValue(ComboBox combo, string value)
        {
            if (combo == null || string.IsNullOrEmpty(value))
                return;

            foreach (object item in combo.Items)
            {
                if (string.Equals(item.ToString(), value, StringComparison.OrdinalIgnoreCase))
                {
                    // Assigning the stored item object, not the passed string, keeps
                    // `SelectedItem` pointing at an entry that is actually in the list.
                    combo.SelectedItem = item;
                    return;
                }
            }

            // Fallback: if value not found, select the first item
            if (combo.Items.Count > 0)
                combo.SelectedIndex = 0;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Setting `DialogResult` before `Close` gives a caller of `ShowDialog` the OK result
            // to test.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelDialogButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void PopulatePortSettings()
        {
            // Items are appended, not replaced, so this must run only once, from the constructor.
            // It must run before any `SelectComboValue` call, which needs items to match against.
            BaudRateComboBox.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" });
            // Each default is a string equal to one of the added strings, so the selection finds
            // its item. These defaults stay in effect when Load has no configuration to apply.
            BaudRateComboBox.SelectedItem = "115200";
            DataBitsComboBox.Items.AddRange(new object[] { "5", "6", "7", "8" });
            DataBitsComboBox.SelectedItem = "8";
            ParityComboBox.Items.AddRange(new object[] { "None", "Even", "Odd", "Mark", "Space" });
            ParityComboBox.SelectedItem = "None";
            StopBitsComboBox.Items.AddRange(new object[] { "1", "1.5", "2" });
            StopBitsComboBox.SelectedItem = "1";
            FlowControlComboBox.Items.AddRange(new object[] { "None", "RTS/CTS", "XON/XOFF" });
            FlowControlComboBox.SelectedItem = "None";
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            // `components` is only disposed when it was created and disposal is explicit
            // (`disposing` true). The base class then releases the form and its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// These controls are created and placed in `InitializeComponent`. The public properties
        /// above read and write them directly.
        /// </summary>
        private CheckBox HideCancelButtonCheckBox;
        private GroupBox FwOptionGroupBox;
        private Button CancelDialogButton;
        private Button OKButton;
        private GroupBox PvOptionGroupBox;
        private Label DataBitsLabel;
        private Label BaudRateLabel;
        private ComboBox StopBitsComboBox;
        private ComboBox ParityComboBox;
        private ComboBox FlowControlComboBox;
        private ComboBox DataBitsComboBox;
        private ComboBox BaudRateComboBox;
        private Label StopBitsLabel;
        private Label ParityLabel;
        private Label FlowControlLabel;
        private CheckBox EnableDataLogCheckBox;
        private Label E950SampleFileLabel;
        private Label EdgePlusSampleFileLabel;
        private Label EdgeSampleFileLabel;
        private Button E950BrowseButton;
        private Button EdgePlusBrowseButton;
        private Button EdgeFileBrowseButton;
        private TextBox E950SampleFileTextBox;
        private TextBox EdgePlusSampleFileTextBox;
        private TextBox EdgeSampleFileTextBox;
        private Label PollingIntervalLabel;
        private TextBox PollingIntervalTextBox;
        private CheckBox EnableStatusAutoPollCheckBox;
        private Label PrintDelayLabel;
        private TextBox PrintDelayTextBox;
        private CheckBox ShowPrinterModelCheckBox;

        /// <summary>
        /// Creates every control, adds them to the two group boxes and the form, and sets
        /// positions, sizes, anchors and tab order. Layout is suspended while this happens and
        /// resumed at the end. The browse buttons receive `DialogResult.OK` here, which the
        /// constructor then overrides. OK and Cancel are wired to their click handlers here rather
        /// than in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            HideCancelButtonCheckBox = new CheckBox();
            FwOptionGroupBox = new GroupBox();
            E950BrowseButton = new Button();
            EdgePlusBrowseButton = new Button();
            EdgeSampleFileTextBox = new TextBox();
            EdgeFileBrowseButton = new Button();
            EdgeSampleFileLabel = new Label();
            E950SampleFileTextBox = new TextBox();
            EdgePlusSampleFileLabel = new Label();
            EdgePlusSampleFileTextBox = new TextBox();
            E950SampleFileLabel = new Label();
            CancelDialogButton = new Button();
            OKButton = new Button();
            PvOptionGroupBox = new GroupBox();
            ShowPrinterModelCheckBox = new CheckBox();
            PrintDelayLabel = new Label();
            PrintDelayTextBox = new TextBox();
            PollingIntervalLabel = new Label();
            PollingIntervalTextBox = new TextBox();
            EnableStatusAutoPollCheckBox = new CheckBox();
            ParityLabel = new Label();
            StopBitsLabel = new Label();
            DataBitsLabel = new Label();
            EnableDataLogCheckBox = new CheckBox();
            ParityComboBox = new ComboBox();
            DataBitsComboBox = new ComboBox();
            FlowControlLabel = new Label();
            BaudRateLabel = new Label();
            BaudRateComboBox = new ComboBox();
            FlowControlComboBox = new ComboBox();
            StopBitsComboBox = new ComboBox();
            FwOptionGroupBox.SuspendLayout();
            PvOptionGroupBox.SuspendLayout();
            SuspendLayout();
            // 
            // HideCancelButtonCheckBox
            // 
            HideCancelButtonCheckBox.AutoSize = true;
            HideCancelButtonCheckBox.Location = new Point(47, 47);
            HideCancelButtonCheckBox.Name = "HideCancelButtonCheckBox";
            HideCancelButtonCheckBox.Size = new Size(346, 25);
            HideCancelButtonCheckBox.TabIndex = 0;
            HideCancelButtonCheckBox.Text = "Hide Cancel Button During Download";
            HideCancelButtonCheckBox.UseVisualStyleBackColor = true;
            // 
            // FwOptionGroupBox
            // 
            FwOptionGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            FwOptionGroupBox.BackColor = SystemColors.ControlLight;
            FwOptionGroupBox.Controls.Add(E950BrowseButton);
            FwOptionGroupBox.Controls.Add(HideCancelButtonCheckBox);
            FwOptionGroupBox.Controls.Add(EdgePlusBrowseButton);
            FwOptionGroupBox.Controls.Add(EdgeSampleFileTextBox);
            FwOptionGroupBox.Controls.Add(EdgeFileBrowseButton);
            FwOptionGroupBox.Controls.Add(EdgeSampleFileLabel);
            FwOptionGroupBox.Controls.Add(E950SampleFileTextBox);
            FwOptionGroupBox.Controls.Add(EdgePlusSampleFileLabel);
            FwOptionGroupBox.Controls.Add(EdgePlusSampleFileTextBox);
            FwOptionGroupBox.Controls.Add(E950SampleFileLabel);
            FwOptionGroupBox.Location = new Point(12, 28);
            FwOptionGroupBox.Name = "FwOptionGroupBox";
            FwOptionGroupBox.Size = new Size(1052, 269);
            FwOptionGroupBox.TabIndex = 1;
            FwOptionGroupBox.TabStop = false;
            FwOptionGroupBox.Text = "FIRMWARE DOWNLOAD OPTIONS";
            // 
            // E950BrowseButton
            // 
            E950BrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            E950BrowseButton.DialogResult = DialogResult.OK;
            E950BrowseButton.Location = new Point(931, 189);
            E950BrowseButton.Name = "E950BrowseButton";
            E950BrowseButton.Size = new Size(92, 49);
            E950BrowseButton.TabIndex = 18;
            E950BrowseButton.Text = "Browse";
            E950BrowseButton.UseVisualStyleBackColor = true;
            // 
            // EdgePlusBrowseButton
            // 
            EdgePlusBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            EdgePlusBrowseButton.DialogResult = DialogResult.OK;
            EdgePlusBrowseButton.Location = new Point(931, 138);
            EdgePlusBrowseButton.Name = "EdgePlusBrowseButton";
            EdgePlusBrowseButton.Size = new Size(92, 49);
            EdgePlusBrowseButton.TabIndex = 17;
            EdgePlusBrowseButton.Text = "Browse";
            EdgePlusBrowseButton.UseVisualStyleBackColor = true;
            // 
            // EdgeSampleFileTextBox
            // 
            EdgeSampleFileTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            EdgeSampleFileTextBox.BorderStyle = BorderStyle.FixedSingle;
            EdgeSampleFileTextBox.Location = new Point(305, 98);
            EdgeSampleFileTextBox.Name = "EdgeSampleFileTextBox";
            EdgeSampleFileTextBox.Size = new Size(619, 32);
            EdgeSampleFileTextBox.TabIndex = 14;
            // 
            // EdgeFileBrowseButton
            // 
            EdgeFileBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            EdgeFileBrowseButton.DialogResult = DialogResult.OK;
            EdgeFileBrowseButton.Location = new Point(931, 86);
            EdgeFileBrowseButton.Name = "EdgeFileBrowseButton";
            EdgeFileBrowseButton.Size = new Size(92, 49);
            EdgeFileBrowseButton.TabIndex = 5;
            EdgeFileBrowseButton.Text = "Browse";
            EdgeFileBrowseButton.UseVisualStyleBackColor = true;
            // 
            // EdgeSampleFileLabel
            // 
            EdgeSampleFileLabel.AutoSize = true;
            EdgeSampleFileLabel.Location = new Point(84, 104);
            EdgeSampleFileLabel.Name = "EdgeSampleFileLabel";
            EdgeSampleFileLabel.Size = new Size(210, 21);
            EdgeSampleFileLabel.TabIndex = 11;
            EdgeSampleFileLabel.Text = "Sample Firmware Edge:";
            // 
            // E950SampleFileTextBox
            // 
            E950SampleFileTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            E950SampleFileTextBox.BorderStyle = BorderStyle.FixedSingle;
            E950SampleFileTextBox.Location = new Point(305, 197);
            E950SampleFileTextBox.Name = "E950SampleFileTextBox";
            E950SampleFileTextBox.Size = new Size(619, 32);
            E950SampleFileTextBox.TabIndex = 16;
            // 
            // EdgePlusSampleFileLabel
            // 
            EdgePlusSampleFileLabel.AutoSize = true;
            EdgePlusSampleFileLabel.Location = new Point(73, 156);
            EdgePlusSampleFileLabel.Name = "EdgePlusSampleFileLabel";
            EdgePlusSampleFileLabel.Size = new Size(221, 21);
            EdgePlusSampleFileLabel.TabIndex = 12;
            EdgePlusSampleFileLabel.Text = "Sample Firmware Edge+:";
            // 
            // EdgePlusSampleFileTextBox
            // 
            EdgePlusSampleFileTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            EdgePlusSampleFileTextBox.BorderStyle = BorderStyle.FixedSingle;
            EdgePlusSampleFileTextBox.Location = new Point(305, 148);
            EdgePlusSampleFileTextBox.Name = "EdgePlusSampleFileTextBox";
            EdgePlusSampleFileTextBox.Size = new Size(619, 32);
            EdgePlusSampleFileTextBox.TabIndex = 15;
            // 
            // E950SampleFileLabel
            // 
            E950SampleFileLabel.AutoSize = true;
            E950SampleFileLabel.Location = new Point(94, 203);
            E950SampleFileLabel.Name = "E950SampleFileLabel";
            E950SampleFileLabel.Size = new Size(200, 21);
            E950SampleFileLabel.TabIndex = 13;
            E950SampleFileLabel.Text = "Sample Firmware 950:";
            // 
            // CancelDialogButton
            // 
            CancelDialogButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            CancelDialogButton.DialogResult = DialogResult.Cancel;
            CancelDialogButton.Location = new Point(943, 646);
            CancelDialogButton.Name = "CancelDialogButton";
            CancelDialogButton.Size = new Size(92, 49);
            CancelDialogButton.TabIndex = 2;
            CancelDialogButton.Text = "Cancel";
            CancelDialogButton.UseVisualStyleBackColor = true;
            CancelDialogButton.Click += CancelDialogButton_Click;
            // 
            // OKButton
            // 
            OKButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            OKButton.DialogResult = DialogResult.OK;
            OKButton.Location = new Point(841, 646);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(92, 49);
            OKButton.TabIndex = 3;
            OKButton.Text = "OK";
            OKButton.UseVisualStyleBackColor = true;
            OKButton.Click += OKButton_Click;
            // 
            // PvOptionGroupBox
            // 
            PvOptionGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            PvOptionGroupBox.BackColor = SystemColors.ControlLight;
            PvOptionGroupBox.Controls.Add(ShowPrinterModelCheckBox);
            PvOptionGroupBox.Controls.Add(PrintDelayLabel);
            PvOptionGroupBox.Controls.Add(PrintDelayTextBox);
            PvOptionGroupBox.Controls.Add(PollingIntervalLabel);
            PvOptionGroupBox.Controls.Add(PollingIntervalTextBox);
            PvOptionGroupBox.Controls.Add(EnableStatusAutoPollCheckBox);
            PvOptionGroupBox.Controls.Add(ParityLabel);
            PvOptionGroupBox.Controls.Add(StopBitsLabel);
            PvOptionGroupBox.Controls.Add(DataBitsLabel);
            PvOptionGroupBox.Controls.Add(EnableDataLogCheckBox);
            PvOptionGroupBox.Controls.Add(ParityComboBox);
            PvOptionGroupBox.Controls.Add(DataBitsComboBox);
            PvOptionGroupBox.Controls.Add(FlowControlLabel);
            PvOptionGroupBox.Controls.Add(BaudRateLabel);
            PvOptionGroupBox.Controls.Add(BaudRateComboBox);
            PvOptionGroupBox.Controls.Add(FlowControlComboBox);
            PvOptionGroupBox.Controls.Add(StopBitsComboBox);
            PvOptionGroupBox.Location = new Point(13, 319);
            PvOptionGroupBox.Name = "PvOptionGroupBox";
            PvOptionGroupBox.Size = new Size(1051, 305);
            PvOptionGroupBox.TabIndex = 4;
            PvOptionGroupBox.TabStop = false;
            PvOptionGroupBox.Text = "PRINT VALIDATION OPTIONS";
            // 
            // ShowPrinterModelCheckBox
            // 
            ShowPrinterModelCheckBox.AutoSize = true;
            ShowPrinterModelCheckBox.Location = new Point(785, 241);
            ShowPrinterModelCheckBox.Name = "ShowPrinterModelCheckBox";
            ShowPrinterModelCheckBox.Size = new Size(200, 25);
            ShowPrinterModelCheckBox.TabIndex = 16;
            ShowPrinterModelCheckBox.Text = "Show Printer Model";
            ShowPrinterModelCheckBox.UseVisualStyleBackColor = true;
            // 
            // PrintDelayLabel
            // 
            PrintDelayLabel.AutoSize = true;
            PrintDelayLabel.Location = new Point(460, 169);
            PrintDelayLabel.Name = "PrintDelayLabel";
            PrintDelayLabel.Size = new Size(151, 21);
            PrintDelayLabel.TabIndex = 15;
            PrintDelayLabel.Text = "Print Delay (ms):";
            // 
            // PrintDelayTextBox
            // 
            PrintDelayTextBox.BorderStyle = BorderStyle.FixedSingle;
            PrintDelayTextBox.Location = new Point(621, 163);
            PrintDelayTextBox.Name = "PrintDelayTextBox";
            PrintDelayTextBox.Size = new Size(88, 32);
            PrintDelayTextBox.TabIndex = 14;
            // 
            // PollingIntervalLabel
            // 
            PollingIntervalLabel.AutoSize = true;
            PollingIntervalLabel.Location = new Point(72, 245);
            PollingIntervalLabel.Name = "PollingIntervalLabel";
            PollingIntervalLabel.Size = new Size(174, 21);
            PollingIntervalLabel.TabIndex = 13;
            PollingIntervalLabel.Text = "Polling Interfal (ms):";
            // 
            // PollingIntervalTextBox
            // 
            PollingIntervalTextBox.BorderStyle = BorderStyle.FixedSingle;
            PollingIntervalTextBox.Location = new Point(262, 239);
            PollingIntervalTextBox.Name = "PollingIntervalTextBox";
            PollingIntervalTextBox.Size = new Size(88, 32);
            PollingIntervalTextBox.TabIndex = 12;
            // 
            // EnableStatusAutoPollCheckBox
            // 
            EnableStatusAutoPollCheckBox.AutoSize = true;
            EnableStatusAutoPollCheckBox.Location = new Point(46, 207);
            EnableStatusAutoPollCheckBox.Name = "EnableStatusAutoPollCheckBox";
            EnableStatusAutoPollCheckBox.Size = new Size(295, 25);
            EnableStatusAutoPollCheckBox.TabIndex = 11;
            EnableStatusAutoPollCheckBox.Text = "Enable Printer Status Auto Poll";
            EnableStatusAutoPollCheckBox.UseVisualStyleBackColor = true;
            // 
            // ParityLabel
            // 
            ParityLabel.AutoSize = true;
            ParityLabel.Location = new Point(467, 90);
            ParityLabel.Name = "ParityLabel";
            ParityLabel.Size = new Size(63, 21);
            ParityLabel.TabIndex = 9;
            ParityLabel.Text = "Parity:";
            // 
            // StopBitsLabel
            // 
            StopBitsLabel.AutoSize = true;
            StopBitsLabel.Location = new Point(67, 134);
            StopBitsLabel.Name = "StopBitsLabel";
            StopBitsLabel.Size = new Size(96, 21);
            StopBitsLabel.TabIndex = 10;
            StopBitsLabel.Text = "Stop Bits:";
            // 
            // DataBitsLabel
            // 
            DataBitsLabel.AutoSize = true;
            DataBitsLabel.Location = new Point(436, 50);
            DataBitsLabel.Name = "DataBitsLabel";
            DataBitsLabel.Size = new Size(94, 21);
            DataBitsLabel.TabIndex = 7;
            DataBitsLabel.Text = "Data Bits:";
            // 
            // EnableDataLogCheckBox
            // 
            EnableDataLogCheckBox.AutoSize = true;
            EnableDataLogCheckBox.Location = new Point(472, 239);
            EnableDataLogCheckBox.Name = "EnableDataLogCheckBox";
            EnableDataLogCheckBox.Size = new Size(237, 25);
            EnableDataLogCheckBox.TabIndex = 1;
            EnableDataLogCheckBox.Text = "Show I/O Traffic in Log";
            EnableDataLogCheckBox.UseVisualStyleBackColor = true;
            // 
            // ParityComboBox
            // 
            ParityComboBox.FormattingEnabled = true;
            ParityComboBox.Location = new Point(536, 86);
            ParityComboBox.Name = "ParityComboBox";
            ParityComboBox.Size = new Size(173, 29);
            ParityComboBox.TabIndex = 3;
            // 
            // DataBitsComboBox
            // 
            DataBitsComboBox.FormattingEnabled = true;
            DataBitsComboBox.Location = new Point(536, 46);
            DataBitsComboBox.Name = "DataBitsComboBox";
            DataBitsComboBox.Size = new Size(173, 29);
            DataBitsComboBox.TabIndex = 1;
            // 
            // FlowControlLabel
            // 
            FlowControlLabel.AutoSize = true;
            FlowControlLabel.Location = new Point(42, 94);
            FlowControlLabel.Name = "FlowControlLabel";
            FlowControlLabel.Size = new Size(121, 21);
            FlowControlLabel.TabIndex = 8;
            FlowControlLabel.Text = "Flow Control:";
            // 
            // BaudRateLabel
            // 
            BaudRateLabel.AutoSize = true;
            BaudRateLabel.Location = new Point(58, 54);
            BaudRateLabel.Name = "BaudRateLabel";
            BaudRateLabel.Size = new Size(105, 21);
            BaudRateLabel.TabIndex = 6;
            BaudRateLabel.Text = "Baud Rate:";
            // 
            // BaudRateComboBox
            // 
            BaudRateComboBox.FormattingEnabled = true;
            BaudRateComboBox.Location = new Point(170, 50);
            BaudRateComboBox.Name = "BaudRateComboBox";
            BaudRateComboBox.Size = new Size(173, 29);
            BaudRateComboBox.TabIndex = 0;
            // 
            // FlowControlComboBox
            // 
            FlowControlComboBox.FormattingEnabled = true;
            FlowControlComboBox.Location = new Point(170, 90);
            FlowControlComboBox.Name = "FlowControlComboBox";
            FlowControlComboBox.Size = new Size(173, 29);
            FlowControlComboBox.TabIndex = 2;
            // 
            // StopBitsComboBox
            // 
            StopBitsComboBox.FormattingEnabled = true;
            StopBitsComboBox.Location = new Point(170, 130);
            StopBitsComboBox.Name = "StopBitsComboBox";
            StopBitsComboBox.Size = new Size(173, 29);
            StopBitsComboBox.TabIndex = 4;
            // 
            // FirmwareDownloadConfigForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(11F, 21F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(215, 215, 215);
            ClientSize = new Size(1076, 712);
            Controls.Add(PvOptionGroupBox);
            Controls.Add(OKButton);
            Controls.Add(CancelDialogButton);
            Controls.Add(FwOptionGroupBox);
            Name = "FirmwareDownloadConfigForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "FW & PV Configs";
            FwOptionGroupBox.ResumeLayout(false);
            FwOptionGroupBox.PerformLayout();
            PvOptionGroupBox.ResumeLayout(false);
            PvOptionGroupBox.PerformLayout();
            ResumeLayout(false);
        }
    }
}
