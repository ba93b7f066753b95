using System;
using System.Drawing;
using System.Windows.Forms;
using DalriZo.Workstation;

namespace DalriZo
{
    /// <summary>
    /// Parallel port settings of the Port menu: the port's name (LPT1 on Windows, a device path
    /// such as /dev/lp0 elsewhere), opening on the one in use (MainForm.LPTPortName, or the saved
    /// one while that is empty). OK stores it in MainForm.LPTPortName.
    /// </summary>
    public class LPT_Setup : Form
    {
        private TextBox LptPortTextBox;
        private Label ErrorLabel;
        private Button OkButton;
        private Button CancelBtn;

        public LPT_Setup()
        {
            InitializeComponent();

            LptPortTextBox.Text = string.IsNullOrEmpty(MainForm.LPTPortName) ? WorkstationTelleNo.Instance.Config.LptPort : MainForm.LPTPortName;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (LptPortTextBox.Text.Trim().Length == 0)
            {
                ErrorLabel.Text = "Enter the parallel port name.";
                return;
            }

            MainForm.LPTPortName = LptPortTextBox.Text.Trim();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Builds the controls and layout of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Controls.Add(new Label { Text = "Port name", Location = new Point(12, 15), AutoSize = true });
            this.LptPortTextBox = new TextBox { Name = "LptPortTextBox", Location = new Point(110, 12), Size = new Size(170, 20) };
            this.ErrorLabel = new Label { Name = "ErrorLabel", Location = new Point(12, 40), Size = new Size(268, 17) };
            this.OkButton = new Button { Name = "OkButton", Text = "OK", Location = new Point(124, 65), Size = new Size(75, 23) };
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            this.CancelBtn = new Button { Name = "CancelBtn", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(205, 65), Size = new Size(75, 23) };
            this.Controls.Add(this.LptPortTextBox);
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
            this.Name = "LPT_Setup";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "LPT Setup";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
