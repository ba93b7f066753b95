using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalriZo
{
    /// <summary>
    /// A Port menu dialog that edits one value. OK keeps the dialog open with a message while
    /// Accept refuses the text.
    /// </summary>
    public abstract class OneValueDialog : Form
    {
        protected TextBox ValueTextBox;
        private Label ErrorLabel;
        private Button OkButton;
        private Button CancelBtn;

        protected OneValueDialog(string title, string caption, string textBoxName, string value)
        {
            InitializeComponent(title, caption, textBoxName);
            ValueTextBox.Text = value;
        }

        /// <summary>
        /// Stores the trimmed text where the caller reads it; returns the message to show instead
        /// when the text is refused, or null.
        /// </summary>
        protected abstract string Accept(string text);

        private void OkButton_Click(object sender, EventArgs e)
        {
            string error = Accept(ValueTextBox.Text.Trim());
            ErrorLabel.Text = error;
            if (error == null)
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Builds the controls and layout of the form
        /// </summary>
        private void InitializeComponent(string title, string caption, string textBoxName)
        {
            this.SuspendLayout();
            this.Controls.Add(new Label { Text = caption, Location = new Point(12, 15), AutoSize = true });
            this.ValueTextBox = new TextBox { Name = textBoxName, Location = new Point(110, 12), Size = new Size(170, 20) };
            this.ErrorLabel = new Label { Name = "ErrorLabel", Location = new Point(12, 40), Size = new Size(268, 17) };
            this.OkButton = new Button { Name = "OkButton", Text = "OK", Location = new Point(124, 65), Size = new Size(75, 23) };
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            this.CancelBtn = new Button { Name = "CancelBtn", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(205, 65), Size = new Size(75, 23) };
            this.Controls.Add(this.ValueTextBox);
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
            this.Name = GetType().Name;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = title;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
