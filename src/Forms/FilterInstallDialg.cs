using System.Drawing;
using System.Windows.Forms;

namespace DalriZo
{
    /// <summary>
    /// Asked when the USB model changes, before the USB filter driver is installed for the newly
    /// selected device: Yes installs it, No leaves the USB link unset.
    /// </summary>
    public class FilterInstallDialg : Form
    {
        private Button YesButton;
        private Button NoButton;

        public FilterInstallDialg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the controls and layout of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Controls.Add(new Label
            {
                Text = "The selected USB device needs the USB filter driver before it can be used.\r\n\r\nInstall the filter driver now?",
                Location = new Point(12, 12),
                Size = new Size(300, 60)
            });
            this.YesButton = new Button { Name = "YesButton", Text = "Yes", DialogResult = DialogResult.Yes, Location = new Point(156, 80), Size = new Size(75, 23) };
            this.NoButton = new Button { Name = "NoButton", Text = "No", DialogResult = DialogResult.No, Location = new Point(237, 80), Size = new Size(75, 23) };
            this.Controls.Add(this.YesButton);
            this.Controls.Add(this.NoButton);
            this.AcceptButton = this.YesButton;
            this.CancelButton = this.NoButton;
            this.ClientSize = new Size(324, 115);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Name = "FilterInstallDialg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "USB Filter Driver";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
