namespace DalriZo.Forms
{
    partial class TelleNoHelpForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser HelpWebBrowser;
        private System.Windows.Forms.ListBox HelpListBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.HelpWebBrowser = new System.Windows.Forms.WebBrowser();
            this.HelpListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // HelpWebBrowser
            // 
            this.HelpWebBrowser.Dock = System.Windows.Forms.DockStyle.Right;
            this.HelpWebBrowser.Location = new System.Drawing.Point(339, 0);
            this.HelpWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.HelpWebBrowser.Name = "HelpWebBrowser";
            this.HelpWebBrowser.Size = new System.Drawing.Size(709, 625);
            this.HelpWebBrowser.TabIndex = 0;
            // 
            // HelpListBox
            // 
            this.HelpListBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.HelpListBox.FormattingEnabled = true;
            this.HelpListBox.ItemHeight = 21;
            this.HelpListBox.Location = new System.Drawing.Point(0, 0);
            this.HelpListBox.Name = "HelpListBox";
            this.HelpListBox.Size = new System.Drawing.Size(333, 625);
            this.HelpListBox.TabIndex = 1;
            // 
            // TelleNoHelpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1048, 625);
            this.Controls.Add(this.HelpListBox);
            this.Controls.Add(this.HelpWebBrowser);
            this.Name = "TelleNoHelpForm";
            this.Text = "TelleNoHelpForm";
            this.ResumeLayout(false);
        }
    }
}
