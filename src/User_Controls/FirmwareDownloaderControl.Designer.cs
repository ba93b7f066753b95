using System.Windows.Forms;
using System.Drawing;

namespace DalriZo.User_Controls
{
    public partial class FirmwareDownloaderControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private GroupBox grpComm;
        private ComboBox cmbInterface;
        private Label lblBaud;
        private TrackBar tbarBaud;
        private Label lblBaudVal;
        private ComboBox cmbEndpoint;
        private Button btnRefreshEndpoints;
        private Label lblPrinterPort;
        private Label lblDataChannel;
        private GroupBox grpInfo;
        private Button btnGetPrinterInfo;
        private Label lblBoot;
        private TextBox txtBootRev;
        private Label lblFw;
        private TextBox txtFwRev;
        private Label lblFlash;
        private TextBox txtFlashId;
        private GroupBox grpDownload;
        private Label lblSelectFirmware;
        private Button btnSelectFile;
        private Label lblFwFile;
        private TextBox txtFirmwareFile;
        private Button btnDownload;
        private Button btnAbort;
        private ProgressBar progressBarDownload;
        private RichTextBox txtStatus;
        private ComboBox cmbSampleFirmware;
        private Label lblSampleFirmware;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.grpComm = new System.Windows.Forms.GroupBox();
            this.lblDataChannel = new System.Windows.Forms.Label();
            this.lblPrinterPort = new System.Windows.Forms.Label();
            this.btnRefreshEndpoints = new System.Windows.Forms.Button();
            this.cmbEndpoint = new System.Windows.Forms.ComboBox();
            this.cmbInterface = new System.Windows.Forms.ComboBox();
            this.lblBaud = new System.Windows.Forms.Label();
            this.tbarBaud = new System.Windows.Forms.TrackBar();
            this.lblBaudVal = new System.Windows.Forms.Label();
            this.grpInfo = new System.Windows.Forms.GroupBox();
            this.btnGetPrinterInfo = new System.Windows.Forms.Button();
            this.lblBoot = new System.Windows.Forms.Label();
            this.txtBootRev = new System.Windows.Forms.TextBox();
            this.lblFw = new System.Windows.Forms.Label();
            this.txtFwRev = new System.Windows.Forms.TextBox();
            this.lblFlash = new System.Windows.Forms.Label();
            this.txtFlashId = new System.Windows.Forms.TextBox();
            this.grpDownload = new System.Windows.Forms.GroupBox();
            this.cmbSampleFirmware = new System.Windows.Forms.ComboBox();
            this.lblSampleFirmware = new System.Windows.Forms.Label();
            this.lblSelectFirmware = new System.Windows.Forms.Label();
            this.lblFwFile = new System.Windows.Forms.Label();
            this.txtFirmwareFile = new System.Windows.Forms.TextBox();
            this.btnSelectFile = new System.Windows.Forms.Button();
            this.progressBarDownload = new System.Windows.Forms.ProgressBar();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnAbort = new System.Windows.Forms.Button();
            this.txtStatus = new System.Windows.Forms.RichTextBox();
            this.lblActiveLog = new System.Windows.Forms.Label();
            this.SeparatorLabel = new System.Windows.Forms.Label();
            this.grpComm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbarBaud)).BeginInit();
            this.grpInfo.SuspendLayout();
            this.grpDownload.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpComm
            // 
            this.grpComm.BackColor = System.Drawing.SystemColors.ControlLight;
            this.grpComm.Controls.Add(this.lblDataChannel);
            this.grpComm.Controls.Add(this.lblPrinterPort);
            this.grpComm.Controls.Add(this.btnRefreshEndpoints);
            this.grpComm.Controls.Add(this.cmbEndpoint);
            this.grpComm.Controls.Add(this.cmbInterface);
            this.grpComm.Controls.Add(this.lblBaud);
            this.grpComm.Controls.Add(this.tbarBaud);
            this.grpComm.Controls.Add(this.lblBaudVal);
            this.grpComm.Location = new System.Drawing.Point(15, 12);
            this.grpComm.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grpComm.Name = "grpComm";
            this.grpComm.Padding = new System.Windows.Forms.Padding(8);
            this.grpComm.Size = new System.Drawing.Size(611, 232);
            this.grpComm.TabIndex = 2;
            this.grpComm.TabStop = false;
            this.grpComm.Text = "1. CONNECT TO PRINTER";
            // 
            // lblDataChannel
            // 
            this.lblDataChannel.AutoSize = true;
            this.lblDataChannel.Location = new System.Drawing.Point(33, 100);
            this.lblDataChannel.Name = "lblDataChannel";
            this.lblDataChannel.Size = new System.Drawing.Size(130, 21);
            this.lblDataChannel.TabIndex = 0;
            this.lblDataChannel.Text = "Data Channel:";
            // 
            // lblPrinterPort
            // 
            this.lblPrinterPort.AutoSize = true;
            this.lblPrinterPort.Location = new System.Drawing.Point(54, 55);
            this.lblPrinterPort.Name = "lblPrinterPort";
            this.lblPrinterPort.Size = new System.Drawing.Size(110, 21);
            this.lblPrinterPort.TabIndex = 1;
            this.lblPrinterPort.Text = "Printer Port:";
            // 
            // btnRefreshEndpoints
            // 
            this.btnRefreshEndpoints.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefreshEndpoints.Font = new System.Drawing.Font("Gulim", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnRefreshEndpoints.Location = new System.Drawing.Point(445, 41);
            this.btnRefreshEndpoints.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnRefreshEndpoints.Name = "btnRefreshEndpoints";
            this.btnRefreshEndpoints.Size = new System.Drawing.Size(134, 48);
            this.btnRefreshEndpoints.TabIndex = 2;
            this.btnRefreshEndpoints.Text = "Refresh";
            this.btnRefreshEndpoints.UseVisualStyleBackColor = true;
            // 
            // cmbEndpoint
            // 
            this.cmbEndpoint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbEndpoint.Location = new System.Drawing.Point(169, 97);
            this.cmbEndpoint.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbEndpoint.Name = "cmbEndpoint";
            this.cmbEndpoint.Size = new System.Drawing.Size(410, 29);
            this.cmbEndpoint.TabIndex = 3;
            // 
            // cmbInterface
            // 
            this.cmbInterface.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbInterface.Enabled = false;
            this.cmbInterface.Items.AddRange(new object[] {
            "Serial"});
            this.cmbInterface.Location = new System.Drawing.Point(169, 51);
            this.cmbInterface.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbInterface.Name = "cmbInterface";
            this.cmbInterface.Size = new System.Drawing.Size(235, 29);
            this.cmbInterface.TabIndex = 4;
            // 
            // lblBaud
            // 
            this.lblBaud.AutoSize = true;
            this.lblBaud.Location = new System.Drawing.Point(54, 156);
            this.lblBaud.Name = "lblBaud";
            this.lblBaud.Size = new System.Drawing.Size(105, 21);
            this.lblBaud.TabIndex = 5;
            this.lblBaud.Text = "Baud Rate:";
            // 
            // tbarBaud
            // 
            this.tbarBaud.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbarBaud.LargeChange = 1;
            this.tbarBaud.Location = new System.Drawing.Point(176, 151);
            this.tbarBaud.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tbarBaud.Maximum = 4;
            this.tbarBaud.Name = "tbarBaud";
            this.tbarBaud.Size = new System.Drawing.Size(319, 80);
            this.tbarBaud.TabIndex = 6;
            this.tbarBaud.Value = 4;
            // 
            // lblBaudVal
            // 
            this.lblBaudVal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBaudVal.AutoSize = true;
            this.lblBaudVal.Location = new System.Drawing.Point(504, 156);
            this.lblBaudVal.Name = "lblBaudVal";
            this.lblBaudVal.Size = new System.Drawing.Size(76, 21);
            this.lblBaudVal.TabIndex = 7;
            this.lblBaudVal.Text = "460800";
            // 
            // grpInfo
            // 
            this.grpInfo.BackColor = System.Drawing.Color.FromArgb(210, 210, 210);
            this.grpInfo.Controls.Add(this.btnGetPrinterInfo);
            this.grpInfo.Controls.Add(this.lblBoot);
            this.grpInfo.Controls.Add(this.txtBootRev);
            this.grpInfo.Controls.Add(this.lblFw);
            this.grpInfo.Controls.Add(this.txtFwRev);
            this.grpInfo.Controls.Add(this.lblFlash);
            this.grpInfo.Controls.Add(this.txtFlashId);
            this.grpInfo.Location = new System.Drawing.Point(15, 268);
            this.grpInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grpInfo.Name = "grpInfo";
            this.grpInfo.Padding = new System.Windows.Forms.Padding(8);
            this.grpInfo.Size = new System.Drawing.Size(611, 219);
            this.grpInfo.TabIndex = 3;
            this.grpInfo.TabStop = false;
            this.grpInfo.Text = "OPTIONAL: PRINTER DETAILS";
            // 
            // btnGetPrinterInfo
            // 
            this.btnGetPrinterInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGetPrinterInfo.Location = new System.Drawing.Point(25, 34);
            this.btnGetPrinterInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnGetPrinterInfo.Name = "btnGetPrinterInfo";
            this.btnGetPrinterInfo.Size = new System.Drawing.Size(566, 38);
            this.btnGetPrinterInfo.TabIndex = 0;
            this.btnGetPrinterInfo.Text = "Read Printer Information";
            this.btnGetPrinterInfo.UseVisualStyleBackColor = true;
            // 
            // lblBoot
            // 
            this.lblBoot.AutoSize = true;
            this.lblBoot.Location = new System.Drawing.Point(36, 92);
            this.lblBoot.Name = "lblBoot";
            this.lblBoot.Size = new System.Drawing.Size(147, 21);
            this.lblBoot.TabIndex = 1;
            this.lblBoot.Text = "Bootloader Rev:";
            // 
            // txtBootRev
            // 
            this.txtBootRev.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBootRev.Location = new System.Drawing.Point(190, 86);
            this.txtBootRev.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtBootRev.Name = "txtBootRev";
            this.txtBootRev.ReadOnly = true;
            this.txtBootRev.Size = new System.Drawing.Size(397, 32);
            this.txtBootRev.TabIndex = 2;
            // 
            // lblFw
            // 
            this.lblFw.AutoSize = true;
            this.lblFw.Location = new System.Drawing.Point(54, 134);
            this.lblFw.Name = "lblFw";
            this.lblFw.Size = new System.Drawing.Size(130, 21);
            this.lblFw.TabIndex = 3;
            this.lblFw.Text = "Firmware Rev:";
            // 
            // txtFwRev
            // 
            this.txtFwRev.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFwRev.Location = new System.Drawing.Point(190, 128);
            this.txtFwRev.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtFwRev.Name = "txtFwRev";
            this.txtFwRev.ReadOnly = true;
            this.txtFwRev.Size = new System.Drawing.Size(397, 32);
            this.txtFwRev.TabIndex = 4;
            // 
            // lblFlash
            // 
            this.lblFlash.AutoSize = true;
            this.lblFlash.Location = new System.Drawing.Point(99, 176);
            this.lblFlash.Name = "lblFlash";
            this.lblFlash.Size = new System.Drawing.Size(83, 21);
            this.lblFlash.TabIndex = 5;
            this.lblFlash.Text = "Flash ID:";
            // 
            // txtFlashId
            // 
            this.txtFlashId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFlashId.Location = new System.Drawing.Point(190, 170);
            this.txtFlashId.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtFlashId.Name = "txtFlashId";
            this.txtFlashId.ReadOnly = true;
            this.txtFlashId.Size = new System.Drawing.Size(397, 32);
            this.txtFlashId.TabIndex = 6;
            // 
            // grpDownload
            // 
            this.grpDownload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDownload.BackColor = System.Drawing.SystemColors.ControlLight;
            this.grpDownload.Controls.Add(this.cmbSampleFirmware);
            this.grpDownload.Controls.Add(this.lblSampleFirmware);
            this.grpDownload.Controls.Add(this.lblSelectFirmware);
            this.grpDownload.Controls.Add(this.lblFwFile);
            this.grpDownload.Controls.Add(this.txtFirmwareFile);
            this.grpDownload.Controls.Add(this.btnSelectFile);
            this.grpDownload.Controls.Add(this.progressBarDownload);
            this.grpDownload.Controls.Add(this.btnDownload);
            this.grpDownload.Controls.Add(this.btnAbort);
            this.grpDownload.Location = new System.Drawing.Point(648, 15);
            this.grpDownload.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grpDownload.Name = "grpDownload";
            this.grpDownload.Padding = new System.Windows.Forms.Padding(8);
            this.grpDownload.Size = new System.Drawing.Size(728, 465);
            this.grpDownload.TabIndex = 4;
            this.grpDownload.TabStop = false;
            this.grpDownload.Text = "2. SELECT FIRMWARE TO FLASH";
            // 
            // cmbSampleFirmware
            // 
            this.cmbSampleFirmware.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSampleFirmware.FormattingEnabled = true;
            this.cmbSampleFirmware.Location = new System.Drawing.Point(203, 108);
            this.cmbSampleFirmware.Name = "cmbSampleFirmware";
            this.cmbSampleFirmware.Size = new System.Drawing.Size(375, 29);
            this.cmbSampleFirmware.TabIndex = 8;
            // 
            // lblSampleFirmware
            // 
            this.lblSampleFirmware.AutoSize = true;
            this.lblSampleFirmware.Location = new System.Drawing.Point(33, 112);
            this.lblSampleFirmware.Name = "lblSampleFirmware";
            this.lblSampleFirmware.Size = new System.Drawing.Size(156, 21);
            this.lblSampleFirmware.TabIndex = 7;
            this.lblSampleFirmware.Text = "Sample firmware:";
            // 
            // lblSelectFirmware
            // 
            this.lblSelectFirmware.AutoSize = true;
            this.lblSelectFirmware.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.lblSelectFirmware.Location = new System.Drawing.Point(25, 50);
            this.lblSelectFirmware.Name = "lblSelectFirmware";
            this.lblSelectFirmware.Size = new System.Drawing.Size(342, 30);
            this.lblSelectFirmware.TabIndex = 0;
            this.lblSelectFirmware.Text = "Select a .cbt firmware file to flash";
            // 
            // lblFwFile
            // 
            this.lblFwFile.AutoSize = true;
            this.lblFwFile.Location = new System.Drawing.Point(65, 167);
            this.lblFwFile.Name = "lblFwFile";
            this.lblFwFile.Size = new System.Drawing.Size(124, 21);
            this.lblFwFile.TabIndex = 1;
            this.lblFwFile.Text = "Firmware File:";
            // 
            // txtFirmwareFile
            // 
            this.txtFirmwareFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFirmwareFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtFirmwareFile.Location = new System.Drawing.Point(203, 161);
            this.txtFirmwareFile.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtFirmwareFile.Name = "txtFirmwareFile";
            this.txtFirmwareFile.Size = new System.Drawing.Size(375, 32);
            this.txtFirmwareFile.TabIndex = 2;
            // 
            // btnSelectFile
            // 
            this.btnSelectFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSelectFile.Location = new System.Drawing.Point(588, 156);
            this.btnSelectFile.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnSelectFile.Name = "btnSelectFile";
            this.btnSelectFile.Size = new System.Drawing.Size(105, 42);
            this.btnSelectFile.TabIndex = 3;
            this.btnSelectFile.Text = "Browse...";
            this.btnSelectFile.UseVisualStyleBackColor = true;
            // 
            // progressBarDownload
            // 
            this.progressBarDownload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarDownload.Location = new System.Drawing.Point(29, 222);
            this.progressBarDownload.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.progressBarDownload.Name = "progressBarDownload";
            this.progressBarDownload.Size = new System.Drawing.Size(667, 24);
            this.progressBarDownload.TabIndex = 4;
            // 
            // btnDownload
            // 
            this.btnDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDownload.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDownload.Font = new System.Drawing.Font("Gulim", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnDownload.Location = new System.Drawing.Point(428, 275);
            this.btnDownload.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(140, 48);
            this.btnDownload.TabIndex = 5;
            this.btnDownload.Text = "Download";
            this.btnDownload.UseVisualStyleBackColor = true;
            // 
            // btnAbort
            // 
            this.btnAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAbort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAbort.Location = new System.Drawing.Point(574, 280);
            this.btnAbort.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(119, 38);
            this.btnAbort.TabIndex = 6;
            this.btnAbort.Text = "Abort";
            this.btnAbort.UseVisualStyleBackColor = true;
            // 
            // txtStatus
            // 
            this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStatus.BackColor = System.Drawing.Color.WhiteSmoke;
            this.txtStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtStatus.DetectUrls = false;
            this.txtStatus.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStatus.HideSelection = false;
            this.txtStatus.Location = new System.Drawing.Point(15, 557);
            this.txtStatus.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.Size = new System.Drawing.Size(1364, 127);
            this.txtStatus.TabIndex = 5;
            this.txtStatus.Text = "";
            this.txtStatus.WordWrap = false;
            // 
            // lblActiveLog
            // 
            this.lblActiveLog.AutoSize = true;
            this.lblActiveLog.Location = new System.Drawing.Point(23, 531);
            this.lblActiveLog.Name = "lblActiveLog";
            this.lblActiveLog.Size = new System.Drawing.Size(102, 21);
            this.lblActiveLog.TabIndex = 6;
            this.lblActiveLog.Text = "Active Log";
            // 
            // SeparatorLabel
            // 
            this.SeparatorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SeparatorLabel.BackColor = System.Drawing.Color.FromArgb(180, 180, 180);
            this.SeparatorLabel.Location = new System.Drawing.Point(23, 504);
            this.SeparatorLabel.Name = "SeparatorLabel";
            this.SeparatorLabel.Size = new System.Drawing.Size(1354, 10);
            this.SeparatorLabel.TabIndex = 7;
            // 
            // FirmwareDownloaderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(215, 215, 215);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.SeparatorLabel); 
            this.Controls.Add(this.lblActiveLog);
            this.Controls.Add(this.grpDownload);
            this.Controls.Add(this.grpInfo);
            this.Controls.Add(this.grpComm);
            this.Controls.Add(this.txtStatus);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "FirmwareDownloaderControl";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(1395, 703);
            this.grpComm.ResumeLayout(false);
            this.grpComm.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbarBaud)).EndInit();
            this.grpInfo.ResumeLayout(false);
            this.grpInfo.PerformLayout();
            this.grpDownload.ResumeLayout(false);
            this.grpDownload.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private Label lblActiveLog;
        private Label SeparatorLabel;
    }
}
