using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using DalriZo.Workstation;

namespace DalriZo
{
    /// <summary>
    /// Network settings of the Port menu: the printer's IP address, opening on the one in use
    /// (MainForm.IPAddrText, or the saved one while that is empty). OK takes only an address that
    /// parses and stores it in MainForm.IPAddrText.
    /// </summary>
    public class NetworkSetup : Form
    {
        private TextBox IpAddressTextBox;
        private Label ErrorLabel;
        private Button OkButton;
        private Button CancelBtn;

        public NetworkSetup()
        {
            InitializeComponent();

            IpAddressTextBox.Text = string.IsNullOrEmpty(MainForm.IPAddrText) ? WorkstationTelleNo.Instance.Config.IPAddress : MainForm.IPAddrText;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (!IPAddress.TryParse(IpAddressTextBox.Text.Trim(), out IPAddress address))
            {
                ErrorLabel.Text = "Enter a valid IP address.";
                return;
            }

            // The parsed form is stored, so the address shown is the one the link connects to.
            MainForm.IPAddrText = address.ToString();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Builds the controls and layout of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Controls.Add(new Label { Text = "IP address", Location = new Point(12, 15), AutoSize = true });
            this.IpAddressTextBox = new TextBox { Name = "IpAddressTextBox", Location = new Point(110, 12), Size = new Size(170, 20) };
            this.ErrorLabel = new Label { Name = "ErrorLabel", Location = new Point(12, 40), Size = new Size(268, 17) };
            this.OkButton = new Button { Name = "OkButton", Text = "OK", Location = new Point(124, 65), Size = new Size(75, 23) };
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            this.CancelBtn = new Button { Name = "CancelBtn", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(205, 65), Size = new Size(75, 23) };
            this.Controls.Add(this.IpAddressTextBox);
            this.Controls.Add(this.ErrorLabel);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelBtn);
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(292, 100);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Name = "NetworkSetup";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Network Setup";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
