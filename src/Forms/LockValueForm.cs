/*
 * Lets the user pick a .map or .opt file from the config folder and checks its lock value with
 * ConfigVerifyMapOptFile, filling read-only boxes with the file name, the stored value, the
 * calculated value (Engineering role only) and a green or red verdict. Map files are parsed by
 * PrinterConfigTool.ParseMapFile before the check; any other file is passed to ConfigVerifyOpt by
 * path.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DalriZo.Configuration;
using DalriZo.Utilities;
using DalriZo.Workstation;

namespace DalriZo.Forms
{
    /// <summary>
    /// Shows the stored lock value of a map or opt file picked from the config folder (the
    /// calculated one only to the Engineering role), and whether they match (see
    /// ConfigVerifyMapOptFile).
    /// </summary>
    public class LockValueForm : Form
    {
        private Button OpenFileButton;
        private Button CloseButton;
        private Label FileLabel;
        private Label CalculatedLabel;
        private Label StoredLabel;
        private TextBox FileTextBox;
        private TextBox CalculatedTextBox;
        private TextBox StoredTextBox;
        private Label ResultLabel;

        public LockValueForm()
        {
            InitializeComponent();
        }

        private void OpenFileButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                InitialDirectory = TelleNoDirectories.ConfigPath,
                Title = "Select A Map Or Opt File",
                Filter = "Map and Opt Files (*.map;*.opt)|*.map;*.opt"
            };
            // A cancelled file dialog leaves every box and the verdict as they were.
            if (dlg.ShowDialog() != DialogResult.OK) return;

            ConfigVerifyMapOptFile cvm = new ConfigVerifyMapOptFile();
            string calculated;
            string stored;
            bool matches;
            try
            {
                // The extension test ignores case, so "A.MAP" takes the map path; every other
                // extension, .opt included, takes the opt path.
                matches = Path.GetExtension(dlg.FileName).Equals(".map", StringComparison.OrdinalIgnoreCase)
                    ? cvm.ConfigVerifyMap(PrinterConfigTool.ParseMapFile(dlg.FileName), out calculated, out stored)
                    : cvm.ConfigVerifyOpt(dlg.FileName, out calculated, out stored);
            }
            catch (Exception ex)
            {
                // Any exception from parsing or verifying lands here, and the boxes keep the
                // values of the last file that was read without error.
                MessageBox.Show("Reading the file failed: " + ex.Message, "Lock Values", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            FileTextBox.Text = Path.GetFileName(dlg.FileName);
            // Only the Engineering role sees the calculated lock value, as in the config read.
            if (WorkstationTelleNo.Instance.Config.LastLoggedRole == "Engineering")
            {
                // For other roles the calculated box is not written, so it keeps the text it
                // already had.
                CalculatedTextBox.Text = calculated;
            }
            StoredTextBox.Text = stored;
            // The same matches flag sets both the text and the colour, so the two always agree.
            ResultLabel.Text = matches ? "Lock value OK" : "Lock value does not match: do not use this file";
            ResultLabel.ForeColor = matches ? Color.DarkGreen : Color.Red;
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.OpenFileButton = new Button();
            this.CloseButton = new Button();
            this.FileLabel = new Label();
            this.CalculatedLabel = new Label();
            this.StoredLabel = new Label();
            this.FileTextBox = new TextBox();
            this.CalculatedTextBox = new TextBox();
            this.StoredTextBox = new TextBox();
            this.ResultLabel = new Label();
            this.SuspendLayout();
            // 
            // FileLabel
            // 
            this.FileLabel.AutoSize = true;
            this.FileLabel.Location = new Point(12, 19);
            this.FileLabel.Name = "FileLabel";
            this.FileLabel.Text = "File:";
            // 
            // FileTextBox
            // 
            this.FileTextBox.Location = new Point(90, 16);
            this.FileTextBox.Name = "FileTextBox";
            this.FileTextBox.ReadOnly = true;
            this.FileTextBox.Size = new Size(300, 20);
            this.FileTextBox.TabIndex = 1;
            // 
            // OpenFileButton
            // 
            this.OpenFileButton.Location = new Point(400, 14);
            this.OpenFileButton.Name = "OpenFileButton";
            this.OpenFileButton.Size = new Size(88, 24);
            this.OpenFileButton.TabIndex = 0;
            this.OpenFileButton.Text = "Open...";
            this.OpenFileButton.UseVisualStyleBackColor = true;
            this.OpenFileButton.Click += new EventHandler(this.OpenFileButton_Click);
            // 
            // CalculatedLabel
            // 
            this.CalculatedLabel.AutoSize = true;
            this.CalculatedLabel.Location = new Point(12, 49);
            this.CalculatedLabel.Name = "CalculatedLabel";
            this.CalculatedLabel.Text = "Calculated:";
            // 
            // CalculatedTextBox
            // 
            this.CalculatedTextBox.Location = new Point(90, 46);
            this.CalculatedTextBox.Name = "CalculatedTextBox";
            this.CalculatedTextBox.ReadOnly = true;
            this.CalculatedTextBox.Size = new Size(398, 20);
            this.CalculatedTextBox.TabIndex = 2;
            // 
            // StoredLabel
            // 
            this.StoredLabel.AutoSize = true;
            this.StoredLabel.Location = new Point(12, 79);
            this.StoredLabel.Name = "StoredLabel";
            this.StoredLabel.Text = "Stored:";
            // 
            // StoredTextBox
            // 
            this.StoredTextBox.Location = new Point(90, 76);
            this.StoredTextBox.Name = "StoredTextBox";
            this.StoredTextBox.ReadOnly = true;
            this.StoredTextBox.Size = new Size(398, 20);
            this.StoredTextBox.TabIndex = 3;
            // 
            // ResultLabel
            // 
            this.ResultLabel.AutoSize = true;
            this.ResultLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.ResultLabel.Location = new Point(12, 112);
            this.ResultLabel.Name = "ResultLabel";
            this.ResultLabel.Text = "Open a map or opt file from the config folder.";
            // 
            // CloseButton
            // 
            this.CloseButton.DialogResult = DialogResult.Cancel;
            this.CloseButton.Location = new Point(400, 106);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new Size(88, 24);
            this.CloseButton.TabIndex = 4;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new EventHandler(this.CloseButton_Click);
            // 
            // LockValueForm
            // 
            this.AcceptButton = this.OpenFileButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CloseButton;
            this.ClientSize = new Size(500, 142);
            this.Controls.Add(this.FileLabel);
            this.Controls.Add(this.FileTextBox);
            this.Controls.Add(this.OpenFileButton);
            this.Controls.Add(this.CalculatedLabel);
            this.Controls.Add(this.CalculatedTextBox);
            this.Controls.Add(this.StoredLabel);
            this.Controls.Add(this.StoredTextBox);
            this.Controls.Add(this.ResultLabel);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LockValueForm";
            this.Text = "Lock Values";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
