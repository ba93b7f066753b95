/*
 * Edits the USB product id of each model in PidSettings, with row i of the form bound to entry i.
 * The constructor fills each box by reading the named property of the shared configuration through
 * reflection. OK checks every box before writing any of them back the same way, then saves the
 * configuration and registers the USB descriptors again. ModelName must be set before the form is
 * shown, because OnLoad uses it to pick the box that gets the focus.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DalriZo.Configuration;
using DalriZo.Utilities;
using DalriZo.Workstation;

namespace DalriZo.Forms
{
    /// <summary>
    /// Settings -> Configure USB hardware IDs: the USB product id of each model, 4 hex digits.
    /// OK saves them and registers the USB descriptors again, so the new ids are used at once.
    /// </summary>
    public class UsbHardwareIdForm : Form
    {
        /// <summary>
        /// The model in use in the main window; its box has the focus when the form opens.
        /// </summary>
        public string ModelName { get; set; }

        // Each USB model with the setting that holds its product id; a box is named after its setting.
        private static readonly (Printer Model, string Setting)[] PidSettings =
        {
            (Printers.EDGE, nameof(ConfigurationTelleNo.EdgePid)),
            (Printers.EDGEPLUS, nameof(ConfigurationTelleNo.EdgePlusPid)),
            (Printers.TR80, nameof(ConfigurationTelleNo.TR80Pid)),
            (Printers.M9000V1, nameof(ConfigurationTelleNo.M9000V1Pid)),
            (Printers.M9000V2, nameof(ConfigurationTelleNo.M9000V2Pid)),
            (Printers.M9000V3, nameof(ConfigurationTelleNo.M9000V3Pid)),
            (Printers.E880, nameof(ConfigurationTelleNo.E880Pid)),
            (Printers.E8850, nameof(ConfigurationTelleNo.E8850Pid)),
            (Printers.BOHAWST2, nameof(ConfigurationTelleNo.BohaWsT2Pid)),
            (Printers.M950, nameof(ConfigurationTelleNo.M950Pid)),
            (Printers.ULTRA, nameof(ConfigurationTelleNo.UltraPid)),
            (Printers.USBPD, nameof(ConfigurationTelleNo.UsbPdPid)),
            (Printers.XLDOCKING, nameof(ConfigurationTelleNo.XlDockingPid)),
        };

        /// <summary>
        /// This is the shared configuration object, so writes made on OK go straight into it before
        /// Save is called.
        /// </summary>
        private readonly ConfigurationTelleNo Config = WorkstationTelleNo.Instance.Config;
        /// <summary>
        /// This array runs parallel to PidSettings, and each box's Name is its setting name.
        /// </summary>
        private TextBox[] PidTextBoxes;
        private Label ErrorLabel;
        private Button OkButton;
        private Button CancelBtn;

        public UsbHardwareIdForm()
        {
            InitializeComponent();

            for (int i = 0; i < PidSettings.Length; i++)
            {
                // The cast assumes every listed setting is a string property of
                // ConfigurationTelleNo.
                PidTextBoxes[i].Text = (string)Setting(i).GetValue(Config);
            }
        }

        private static PropertyInfo Setting(int index)
        {
            // The property is looked up by the name stored in PidSettings, which nameof keeps in
            // step with the real property.
            return typeof(ConfigurationTelleNo).GetProperty(PidSettings[index].Setting);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The model name is matched to ModelName without regard to case. With no match, or a
            // null ModelName, the default focus is kept.
            int index = Array.FindIndex(PidSettings, p => p.Model.ToString().Equals(ModelName, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
            {
                ActiveControl = PidTextBoxes[index];
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // The descriptors parse each id with Convert.ToInt32(id, 16), so all are checked
            // before any is stored.
            for (int i = 0; i < PidSettings.Length; i++)
            {
                // The box is trimmed before the check, so " 1a2B " passes as "1a2B". A box that is
                // empty or holds "12G4" fails, and the loop stops at the first bad row.
                if (!Regex.IsMatch(PidTextBoxes[i].Text.Trim(), "^[0-9A-Fa-f]{4}$"))
                {
                    ErrorLabel.Text = $"The {PidSettings[i].Model} product id must be 4 hex digits.";
                    PidTextBoxes[i].Focus();
                    return;
                }
            }

            // The trimmed text is stored, so the saved value is the same text that was checked.
            for (int i = 0; i < PidSettings.Length; i++)
            {
                Setting(i).SetValue(Config, PidTextBoxes[i].Text.Trim());
            }

            Config.Save();
            // Registration runs after Save, so it picks up the new ids.
            Config.UsbDeviceDescriptors.RegisterDescriptorsConfig();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Builds the controls and layout of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.PidTextBoxes = new TextBox[PidSettings.Length];
            for (int i = 0; i < PidSettings.Length; i++)
            {
                this.Controls.Add(new Label { Text = PidSettings[i].Model.ToString(), Location = new Point(12, 15 + i * 27), AutoSize = true });
                this.PidTextBoxes[i] = new TextBox { Name = PidSettings[i].Setting, MaxLength = 4, Location = new Point(110, 12 + i * 27), Size = new Size(60, 20) };
                this.Controls.Add(this.PidTextBoxes[i]);
            }
            int bottom = 12 + PidSettings.Length * 27;
            this.ErrorLabel = new Label { Name = "ErrorLabel", Location = new Point(12, bottom), Size = new Size(268, 17) };
            this.OkButton = new Button { Name = "OkButton", Text = "OK", Location = new Point(124, bottom + 25), Size = new Size(75, 23) };
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            this.CancelBtn = new Button { Name = "CancelBtn", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(205, bottom + 25), Size = new Size(75, 23) };
            this.Controls.Add(this.ErrorLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelBtn);
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(292, bottom + 60);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Name = "UsbHardwareIdForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "USB Hardware IDs";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
