namespace DalriZo
{
    partial class MainForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SaveOutputToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GotoConfigFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openLogFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.portToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UsbToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SerialToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NetworkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lPTxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ConfigUSBHardwareIDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LockValueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpTopicsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.programmersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MainStatusStrip = new DalriZo.User_Controls.TelleNoStatusStrip();
            this.MainPanel = new System.Windows.Forms.Panel();
            this.MainTabControl = new System.Windows.Forms.TabControl();
            this.TicketPrint = new System.Windows.Forms.TabPage();
            this.Downloader = new System.Windows.Forms.TabPage();
            this.PrinterConfig = new System.Windows.Forms.TabPage();
            this.USBViewPort = new System.Windows.Forms.TabPage();
            this.FileTransfer = new System.Windows.Forms.TabPage();
            this.RTCPage = new System.Windows.Forms.TabPage();
            this.USBPD = new System.Windows.Forms.TabPage();
            this.TicketPrintTabPanel = new System.Windows.Forms.Panel();
            this.PrintGroupBox = new System.Windows.Forms.GroupBox();
            this.SelectFileTextBox = new System.Windows.Forms.TextBox();
            this.SelectPRN = new System.Windows.Forms.Button();
            this.SendPrnButton = new System.Windows.Forms.Button();
            this.KillPrt = new System.Windows.Forms.Button();
            this.MechOptionsGroupBox = new System.Windows.Forms.GroupBox();
            this.LeftMechRadioButton = new System.Windows.Forms.RadioButton();
            this.RightMechRadioButton = new System.Windows.Forms.RadioButton();
            this.BothMechsRadioButton = new System.Windows.Forms.RadioButton();
            this.PrintJobCntrlsGroupBox = new System.Windows.Forms.GroupBox();
            this.CopiesGroupBox = new System.Windows.Forms.GroupBox();
            this.LabelCountLabel = new System.Windows.Forms.Label();
            this.LabelCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.RepeatCountLabel = new System.Windows.Forms.Label();
            this.RepeatCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.DelayLabel = new System.Windows.Forms.Label();
            this.DelayNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.PrinterStatusCheckBox = new System.Windows.Forms.CheckBox();
            this.RemovePreambleCheckBox = new System.Windows.Forms.CheckBox();
            this.CommandGroupBox = new System.Windows.Forms.GroupBox();
            this.CommandLabel = new System.Windows.Forms.Label();
            this.CommandTextBox = new System.Windows.Forms.TextBox();
            this.CommandButton = new System.Windows.Forms.Button();
            this.SelectScriptButton = new System.Windows.Forms.Button();
            this.TranscriptCheckBox = new System.Windows.Forms.CheckBox();
            this.AsciicheckBox = new System.Windows.Forms.CheckBox();
            this.ResponseLabel = new System.Windows.Forms.Label();
            this.MainRespTextBox = new System.Windows.Forms.TextBox();
            this.PrinterInfoGroupBox = new System.Windows.Forms.GroupBox();
            this.FirmwareRevLabel = new System.Windows.Forms.Label();
            this.FirmwareRevTextBox = new System.Windows.Forms.TextBox();
            this.BootLoaderLabel = new System.Windows.Forms.Label();
            this.BootLoaderTextBox = new System.Windows.Forms.TextBox();
            this.FlashIdLabel = new System.Windows.Forms.Label();
            this.FlashIdTextBox = new System.Windows.Forms.TextBox();
            this.GetPrinterInfoButton = new System.Windows.Forms.Button();
            this.SerialBaudRateGroupBox = new System.Windows.Forms.GroupBox();
            this.radioButton_19k = new System.Windows.Forms.RadioButton();
            this.radioButton_38k = new System.Windows.Forms.RadioButton();
            this.radioButton_57k = new System.Windows.Forms.RadioButton();
            this.radioButton_115 = new System.Windows.Forms.RadioButton();
            this.radioButton_230 = new System.Windows.Forms.RadioButton();
            this.radioButton_460 = new System.Windows.Forms.RadioButton();
            this.PrinterFwDownloadGroupBox = new System.Windows.Forms.GroupBox();
            this.FwSelectTextBox = new System.Windows.Forms.TextBox();
            this.getFileDLbutton = new System.Windows.Forms.Button();
            this.DownloadButton = new System.Windows.Forms.Button();
            this.AbortDownloadButton = new System.Windows.Forms.Button();
            this.ConfigPanel = new System.Windows.Forms.Panel();
            this.PrinterConfigGroupBox = new System.Windows.Forms.GroupBox();
            this.OpenConfigButton = new System.Windows.Forms.Button();
            this.ConfigReadButton = new System.Windows.Forms.Button();
            this.ConfigWriteButton = new System.Windows.Forms.Button();
            this.ConfigEditButton = new System.Windows.Forms.Button();
            this.ConfigSaveButton = new System.Windows.Forms.Button();
            this.ConfigVerifyButton = new System.Windows.Forms.Button();
            this.PrintConfigTextBox = new System.Windows.Forms.RichTextBox();
            this.verifyGridView = new System.Windows.Forms.DataGridView();
            this.UsbViewPanel = new System.Windows.Forms.Panel();
            this.GetPortsButton = new System.Windows.Forms.Button();
            this.UsbVewPortTextBox = new System.Windows.Forms.TextBox();
            this.ListUsbDevicesButton = new System.Windows.Forms.Button();
            this.DeviceListStatusLabel = new System.Windows.Forms.Label();
            this.SelectDeviceLabel = new System.Windows.Forms.Label();
            this.DeviceListBox = new System.Windows.Forms.ListBox();
            this.FileslistBox = new System.Windows.Forms.ListBox();
            this.GetFiles = new System.Windows.Forms.Button();
            this.ReadSavebutton = new System.Windows.Forms.Button();
            this.ROMtoFilebutton = new System.Windows.Forms.Button();
            this.FreeSpacebutton = new System.Windows.Forms.Button();
            this.DeleteFilebutton = new System.Windows.Forms.Button();
            this.DeleteAllbutton = new System.Windows.Forms.Button();
            this.ResetPrinterbutton = new System.Windows.Forms.Button();
            this.FileTransferProgressBar = new System.Windows.Forms.ProgressBar();
            this.label9 = new System.Windows.Forms.Label();
            this.FileTransferStatusLabel = new System.Windows.Forms.Label();
            this.RtcPanel = new System.Windows.Forms.Panel();
            this.RtcCmndGroupBox = new System.Windows.Forms.GroupBox();
            this.RTCSetbutton = new System.Windows.Forms.Button();
            this.RTCGetbutton = new System.Windows.Forms.Button();
            this.CalibrationGroupBox = new System.Windows.Forms.GroupBox();
            this.MeasuredFreqLabel = new System.Windows.Forms.Label();
            this.MeasFrq = new System.Windows.Forms.TextBox();
            this.CalValueLabel = new System.Windows.Forms.Label();
            this.CalValueTextBox = new System.Windows.Forms.TextBox();
            this.SendCal = new System.Windows.Forms.Button();
            this.RtcOutputTextBox = new System.Windows.Forms.TextBox();
            this.DockingBoardGroupBox = new System.Windows.Forms.GroupBox();
            this.CmdFindDevice = new System.Windows.Forms.Button();
            this.SwVerbutton = new System.Windows.Forms.Button();
            this.SwVersionLabel = new System.Windows.Forms.Label();
            this.SysStatus = new System.Windows.Forms.CheckBox();
            this.SysStatusLed_button = new System.Windows.Forms.Button();
            this.DockingBoardOnOff_CB = new System.Windows.Forms.CheckBox();
            this.DockingBoardOnOff_button = new System.Windows.Forms.Button();
            this.BT_Paired = new System.Windows.Forms.CheckBox();
            this.BtPairedLed_button = new System.Windows.Forms.Button();
            this.WifiCheckBox = new System.Windows.Forms.CheckBox();
            this.WifiLed_button = new System.Windows.Forms.Button();
            this.ExtUsbPortEnableCheckBox = new System.Windows.Forms.CheckBox();
            this.ExtUsbPortEnable_button = new System.Windows.Forms.Button();
            this.UsbPdResetCheckBox = new System.Windows.Forms.CheckBox();
            this.UsbPdReset_button = new System.Windows.Forms.Button();
            this.EthernetBridgeResetCheckBox = new System.Windows.Forms.CheckBox();
            this.EthernetBridgeReset_button = new System.Windows.Forms.Button();
            this.PowerButtonIndicator = new System.Windows.Forms.Button();
            this.CancelPrintButtonIndicator = new System.Windows.Forms.Button();
            this.InfoButtonIndicator = new System.Windows.Forms.Button();
            this.LstResults = new System.Windows.Forms.ListBox();
            this.FwDownloadGroupBox = new System.Windows.Forms.GroupBox();
            this.HexFileTextBox = new System.Windows.Forms.TextBox();
            this.SelectHexFileButton = new System.Windows.Forms.Button();
            this.textBox8 = new System.Windows.Forms.TextBox();
            this.BootloaderVersionButton = new System.Windows.Forms.Button();
            this.BootloaderVersionLabel = new System.Windows.Forms.Label();
            this.EraseButton = new System.Windows.Forms.Button();
            this.HexDownloadButton = new System.Windows.Forms.Button();
            this.Command07Button = new System.Windows.Forms.Button();
            this.PushTwiceLabel = new System.Windows.Forms.Label();
            this.ProgressLabel = new System.Windows.Forms.Label();
            this.HexDownloadProgressBar = new System.Windows.Forms.ProgressBar();
            this.DLProgress = new System.Windows.Forms.Label();
            this.MainToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.UsbPdTimer = new System.Windows.Forms.Timer(this.components);
            this.serialPort = new System.IO.Ports.SerialPort(this.components);
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.serialPort2 = new System.IO.Ports.SerialPort(this.components);
            this.serialPort3 = new System.IO.Ports.SerialPort(this.components);
            this.mainMenuStrip.SuspendLayout();
            this.MainPanel.SuspendLayout();
            this.MainTabControl.SuspendLayout();
            this.TicketPrint.SuspendLayout();
            this.Downloader.SuspendLayout();
            this.PrinterConfig.SuspendLayout();
            this.USBViewPort.SuspendLayout();
            this.FileTransfer.SuspendLayout();
            this.RTCPage.SuspendLayout();
            this.USBPD.SuspendLayout();
            this.TicketPrintTabPanel.SuspendLayout();
            this.PrintGroupBox.SuspendLayout();
            this.MechOptionsGroupBox.SuspendLayout();
            this.PrintJobCntrlsGroupBox.SuspendLayout();
            this.CopiesGroupBox.SuspendLayout();
            this.CommandGroupBox.SuspendLayout();
            this.PrinterInfoGroupBox.SuspendLayout();
            this.SerialBaudRateGroupBox.SuspendLayout();
            this.PrinterFwDownloadGroupBox.SuspendLayout();
            this.ConfigPanel.SuspendLayout();
            this.PrinterConfigGroupBox.SuspendLayout();
            this.UsbViewPanel.SuspendLayout();
            this.RtcPanel.SuspendLayout();
            this.RtcCmndGroupBox.SuspendLayout();
            this.CalibrationGroupBox.SuspendLayout();
            this.DockingBoardGroupBox.SuspendLayout();
            this.FwDownloadGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LabelCountNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepeatCountNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DelayNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.verifyGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenuStrip
            // 
            this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.portToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.mainMenuStrip.Name = "mainMenuStrip";
            this.mainMenuStrip.Size = new System.Drawing.Size(1000, 24);
            this.mainMenuStrip.TabIndex = 2;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SaveOutputToolStripMenuItem,
            this.GotoConfigFolderToolStripMenuItem,
            this.openLogFileToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "File";
            // 
            // SaveOutputToolStripMenuItem
            // 
            this.SaveOutputToolStripMenuItem.Name = "SaveOutputToolStripMenuItem";
            this.SaveOutputToolStripMenuItem.Text = "Save Output";
            this.SaveOutputToolStripMenuItem.Click += new System.EventHandler(this.SaveOutputToolStripMenuItem_Click);
            // 
            // GotoConfigFolderToolStripMenuItem
            // 
            this.GotoConfigFolderToolStripMenuItem.Name = "GotoConfigFolderToolStripMenuItem";
            this.GotoConfigFolderToolStripMenuItem.Text = "Go to Config Folder";
            this.GotoConfigFolderToolStripMenuItem.Click += new System.EventHandler(this.GotoConfigFolderToolStripMenuItem_Click);
            // 
            // openLogFileToolStripMenuItem
            // 
            this.openLogFileToolStripMenuItem.Name = "openLogFileToolStripMenuItem";
            this.openLogFileToolStripMenuItem.Text = "Open Log File";
            // 
            // portToolStripMenuItem
            // 
            this.portToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.UsbToolStripMenuItem,
            this.SerialToolStripMenuItem,
            this.NetworkToolStripMenuItem,
            this.lPTxToolStripMenuItem});
            this.portToolStripMenuItem.Name = "portToolStripMenuItem";
            this.portToolStripMenuItem.Text = "Port";
            // 
            // UsbToolStripMenuItem
            // 
            this.UsbToolStripMenuItem.Name = "UsbToolStripMenuItem";
            this.UsbToolStripMenuItem.Text = "USB";
            this.UsbToolStripMenuItem.Click += new System.EventHandler(this.UsbToolStripMenuItem_Click);
            // 
            // SerialToolStripMenuItem
            // 
            this.SerialToolStripMenuItem.Name = "SerialToolStripMenuItem";
            this.SerialToolStripMenuItem.Text = "Serial";
            this.SerialToolStripMenuItem.Click += new System.EventHandler(this.SerialToolStripMenuItem_Click);
            // 
            // NetworkToolStripMenuItem
            // 
            this.NetworkToolStripMenuItem.Name = "NetworkToolStripMenuItem";
            this.NetworkToolStripMenuItem.Text = "Network";
            this.NetworkToolStripMenuItem.Click += new System.EventHandler(this.NetworkToolStripMenuItem_Click);
            // 
            // lPTxToolStripMenuItem
            // 
            this.lPTxToolStripMenuItem.Name = "lPTxToolStripMenuItem";
            this.lPTxToolStripMenuItem.Text = "LPTx";
            this.lPTxToolStripMenuItem.Click += new System.EventHandler(this.lPTxToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editSettingsToolStripMenuItem,
            this.ConfigUSBHardwareIDToolStripMenuItem,
            this.LockValueToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Text = "Settings";
            // 
            // editSettingsToolStripMenuItem
            // 
            this.editSettingsToolStripMenuItem.Name = "editSettingsToolStripMenuItem";
            this.editSettingsToolStripMenuItem.Text = "Edit Settings";
            this.editSettingsToolStripMenuItem.Click += new System.EventHandler(this.ConfigToolStripMenuItem_Click);
            // 
            // ConfigUSBHardwareIDToolStripMenuItem
            // 
            this.ConfigUSBHardwareIDToolStripMenuItem.Name = "ConfigUSBHardwareIDToolStripMenuItem";
            this.ConfigUSBHardwareIDToolStripMenuItem.Text = "Configure USB Hardware ID";
            this.ConfigUSBHardwareIDToolStripMenuItem.Click += new System.EventHandler(this.ConfigUSBHardwareIDToolStripMenuItem_Click);
            // 
            // LockValueToolStripMenuItem
            // 
            this.LockValueToolStripMenuItem.Name = "LockValueToolStripMenuItem";
            this.LockValueToolStripMenuItem.Text = "Lock Settings";
            this.LockValueToolStripMenuItem.Click += new System.EventHandler(this.LockValueToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.helpTopicsToolStripMenuItem,
            this.programmersToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
            // 
            // helpTopicsToolStripMenuItem
            // 
            this.helpTopicsToolStripMenuItem.Name = "helpTopicsToolStripMenuItem";
            this.helpTopicsToolStripMenuItem.Text = "Help Topics";
            // 
            // programmersToolStripMenuItem
            // 
            this.programmersToolStripMenuItem.Name = "programmersToolStripMenuItem";
            this.programmersToolStripMenuItem.Text = "Programmers";
            // 
            // MainStatusStrip
            // 
            this.MainStatusStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.MainStatusStrip.Location = new System.Drawing.Point(0, 643);
            this.MainStatusStrip.Name = "MainStatusStrip";
            this.MainStatusStrip.Size = new System.Drawing.Size(1000, 57);
            this.MainStatusStrip.TabIndex = 1;
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.MainTabControl);
            this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPanel.Location = new System.Drawing.Point(0, 24);
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.Size = new System.Drawing.Size(1000, 619);
            this.MainPanel.TabIndex = 0;
            // 
            // MainTabControl
            // 
            this.MainTabControl.Controls.Add(this.TicketPrint);
            this.MainTabControl.Controls.Add(this.Downloader);
            this.MainTabControl.Controls.Add(this.PrinterConfig);
            this.MainTabControl.Controls.Add(this.USBViewPort);
            this.MainTabControl.Controls.Add(this.FileTransfer);
            this.MainTabControl.Controls.Add(this.RTCPage);
            this.MainTabControl.Controls.Add(this.USBPD);
            this.MainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainTabControl.Location = new System.Drawing.Point(0, 0);
            this.MainTabControl.Name = "MainTabControl";
            this.MainTabControl.SelectedIndex = 0;
            this.MainTabControl.Size = new System.Drawing.Size(1000, 619);
            this.MainTabControl.TabIndex = 0;
            this.MainTabControl.SelectedIndexChanged += new System.EventHandler(this.MainTabControl_SelectedIndexChanged);
            this.MainTabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.MainTabControl_Selecting);
            this.MainTabControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MainTabControl_MouseClick);
            // 
            // TicketPrint
            // 
            this.TicketPrint.Controls.Add(this.TicketPrintTabPanel);
            this.TicketPrint.Location = new System.Drawing.Point(4, 22);
            this.TicketPrint.Name = "TicketPrint";
            this.TicketPrint.Size = new System.Drawing.Size(992, 593);
            this.TicketPrint.TabIndex = 0;
            this.TicketPrint.Text = "Ticket Print";
            // 
            // Downloader
            // 
            this.Downloader.Controls.Add(this.PrinterInfoGroupBox);
            this.Downloader.Controls.Add(this.SerialBaudRateGroupBox);
            this.Downloader.Controls.Add(this.PrinterFwDownloadGroupBox);
            this.Downloader.Location = new System.Drawing.Point(4, 22);
            this.Downloader.Name = "Downloader";
            this.Downloader.Size = new System.Drawing.Size(992, 593);
            this.Downloader.TabIndex = 1;
            this.Downloader.Text = "Downloader";
            // 
            // PrinterConfig
            // 
            this.PrinterConfig.Controls.Add(this.ConfigPanel);
            this.PrinterConfig.Location = new System.Drawing.Point(4, 22);
            this.PrinterConfig.Name = "PrinterConfig";
            this.PrinterConfig.Size = new System.Drawing.Size(992, 593);
            this.PrinterConfig.TabIndex = 2;
            this.PrinterConfig.Text = "Printer Config";
            // 
            // USBViewPort
            // 
            this.USBViewPort.Controls.Add(this.UsbViewPanel);
            this.USBViewPort.Location = new System.Drawing.Point(4, 22);
            this.USBViewPort.Name = "USBViewPort";
            this.USBViewPort.Size = new System.Drawing.Size(992, 593);
            this.USBViewPort.TabIndex = 3;
            this.USBViewPort.Text = "USB View Port";
            // 
            // FileTransfer
            // 
            this.FileTransfer.Controls.Add(this.FileslistBox);
            this.FileTransfer.Controls.Add(this.GetFiles);
            this.FileTransfer.Controls.Add(this.ReadSavebutton);
            this.FileTransfer.Controls.Add(this.ROMtoFilebutton);
            this.FileTransfer.Controls.Add(this.FreeSpacebutton);
            this.FileTransfer.Controls.Add(this.DeleteFilebutton);
            this.FileTransfer.Controls.Add(this.DeleteAllbutton);
            this.FileTransfer.Controls.Add(this.ResetPrinterbutton);
            this.FileTransfer.Controls.Add(this.FileTransferProgressBar);
            this.FileTransfer.Controls.Add(this.label9);
            this.FileTransfer.Controls.Add(this.FileTransferStatusLabel);
            this.FileTransfer.Location = new System.Drawing.Point(4, 22);
            this.FileTransfer.Name = "FileTransfer";
            this.FileTransfer.Size = new System.Drawing.Size(992, 593);
            this.FileTransfer.TabIndex = 4;
            this.FileTransfer.Text = "File Transfer";
            // 
            // RTCPage
            // 
            this.RTCPage.Controls.Add(this.RtcPanel);
            this.RTCPage.Location = new System.Drawing.Point(4, 22);
            this.RTCPage.Name = "RTCPage";
            this.RTCPage.Size = new System.Drawing.Size(992, 593);
            this.RTCPage.TabIndex = 5;
            this.RTCPage.Text = "RTC";
            // 
            // USBPD
            // 
            this.USBPD.Controls.Add(this.DockingBoardGroupBox);
            this.USBPD.Controls.Add(this.FwDownloadGroupBox);
            this.USBPD.Location = new System.Drawing.Point(4, 22);
            this.USBPD.Name = "USBPD";
            this.USBPD.Size = new System.Drawing.Size(992, 593);
            this.USBPD.TabIndex = 6;
            this.USBPD.Text = "USB-PD";
            // 
            // TicketPrintTabPanel
            // 
            this.TicketPrintTabPanel.Controls.Add(this.PrintGroupBox);
            this.TicketPrintTabPanel.Controls.Add(this.KillPrt);
            this.TicketPrintTabPanel.Controls.Add(this.MechOptionsGroupBox);
            this.TicketPrintTabPanel.Controls.Add(this.PrintJobCntrlsGroupBox);
            this.TicketPrintTabPanel.Controls.Add(this.CommandGroupBox);
            this.TicketPrintTabPanel.Controls.Add(this.ResponseLabel);
            this.TicketPrintTabPanel.Controls.Add(this.MainRespTextBox);
            this.TicketPrintTabPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TicketPrintTabPanel.Location = new System.Drawing.Point(0, 0);
            this.TicketPrintTabPanel.Name = "TicketPrintTabPanel";
            this.TicketPrintTabPanel.Size = new System.Drawing.Size(992, 593);
            this.TicketPrintTabPanel.TabIndex = 0;
            // 
            // PrintGroupBox
            // 
            this.PrintGroupBox.Controls.Add(this.SelectFileTextBox);
            this.PrintGroupBox.Controls.Add(this.SelectPRN);
            this.PrintGroupBox.Controls.Add(this.SendPrnButton);
            this.PrintGroupBox.Location = new System.Drawing.Point(10, 10);
            this.PrintGroupBox.Name = "PrintGroupBox";
            this.PrintGroupBox.Size = new System.Drawing.Size(620, 60);
            this.PrintGroupBox.TabIndex = 0;
            this.PrintGroupBox.Text = "Print File";
            // 
            // SelectFileTextBox
            // 
            this.SelectFileTextBox.AllowDrop = true;
            this.SelectFileTextBox.Location = new System.Drawing.Point(10, 23);
            this.SelectFileTextBox.Name = "SelectFileTextBox";
            this.SelectFileTextBox.Size = new System.Drawing.Size(400, 20);
            this.SelectFileTextBox.TabIndex = 0;
            this.SelectFileTextBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.PrnFile_DragDrop);
            this.SelectFileTextBox.DragEnter += new System.Windows.Forms.DragEventHandler(this.PrnFile_DragEnter);
            // 
            // SelectPRN
            // 
            this.SelectPRN.Location = new System.Drawing.Point(420, 21);
            this.SelectPRN.Name = "SelectPRN";
            this.SelectPRN.Size = new System.Drawing.Size(90, 25);
            this.SelectPRN.TabIndex = 1;
            this.SelectPRN.Text = "Select File";
            this.SelectPRN.Click += new System.EventHandler(this.SelectPrnDmoFile_Click);
            // 
            // SendPrnButton
            // 
            this.SendPrnButton.Location = new System.Drawing.Point(515, 21);
            this.SendPrnButton.Name = "SendPrnButton";
            this.SendPrnButton.Size = new System.Drawing.Size(95, 25);
            this.SendPrnButton.TabIndex = 2;
            this.SendPrnButton.Text = "Send File";
            this.SendPrnButton.Click += new System.EventHandler(this.SendPrintButton_Click);
            // 
            // KillPrt
            // 
            this.KillPrt.Location = new System.Drawing.Point(640, 27);
            this.KillPrt.Name = "KillPrt";
            this.KillPrt.Size = new System.Drawing.Size(100, 28);
            this.KillPrt.TabIndex = 1;
            this.KillPrt.Text = "Kill Print";
            this.KillPrt.Click += new System.EventHandler(this.KillPrt_Click);
            // 
            // MechOptionsGroupBox
            // 
            this.MechOptionsGroupBox.Controls.Add(this.LeftMechRadioButton);
            this.MechOptionsGroupBox.Controls.Add(this.RightMechRadioButton);
            this.MechOptionsGroupBox.Controls.Add(this.BothMechsRadioButton);
            this.MechOptionsGroupBox.Location = new System.Drawing.Point(10, 80);
            this.MechOptionsGroupBox.Name = "MechOptionsGroupBox";
            this.MechOptionsGroupBox.Size = new System.Drawing.Size(150, 100);
            this.MechOptionsGroupBox.TabIndex = 2;
            this.MechOptionsGroupBox.Text = "Mechanism";
            // 
            // LeftMechRadioButton
            // 
            this.LeftMechRadioButton.AutoSize = true;
            this.LeftMechRadioButton.Checked = true;
            this.LeftMechRadioButton.Location = new System.Drawing.Point(15, 22);
            this.LeftMechRadioButton.Name = "LeftMechRadioButton";
            this.LeftMechRadioButton.Size = new System.Drawing.Size(54, 17);
            this.LeftMechRadioButton.TabIndex = 0;
            this.LeftMechRadioButton.Text = "Left";
            // 
            // RightMechRadioButton
            // 
            this.RightMechRadioButton.AutoSize = true;
            this.RightMechRadioButton.Location = new System.Drawing.Point(15, 46);
            this.RightMechRadioButton.Name = "RightMechRadioButton";
            this.RightMechRadioButton.Size = new System.Drawing.Size(60, 17);
            this.RightMechRadioButton.TabIndex = 1;
            this.RightMechRadioButton.Text = "Right";
            // 
            // BothMechsRadioButton
            // 
            this.BothMechsRadioButton.AutoSize = true;
            this.BothMechsRadioButton.Location = new System.Drawing.Point(15, 70);
            this.BothMechsRadioButton.Name = "BothMechsRadioButton";
            this.BothMechsRadioButton.Size = new System.Drawing.Size(54, 17);
            this.BothMechsRadioButton.TabIndex = 2;
            this.BothMechsRadioButton.Text = "Both";
            // 
            // PrintJobCntrlsGroupBox
            // 
            this.PrintJobCntrlsGroupBox.Controls.Add(this.CopiesGroupBox);
            this.PrintJobCntrlsGroupBox.Controls.Add(this.DelayLabel);
            this.PrintJobCntrlsGroupBox.Controls.Add(this.DelayNumericUpDown);
            this.PrintJobCntrlsGroupBox.Controls.Add(this.PrinterStatusCheckBox);
            this.PrintJobCntrlsGroupBox.Controls.Add(this.RemovePreambleCheckBox);
            this.PrintJobCntrlsGroupBox.Location = new System.Drawing.Point(170, 80);
            this.PrintJobCntrlsGroupBox.Name = "PrintJobCntrlsGroupBox";
            this.PrintJobCntrlsGroupBox.Size = new System.Drawing.Size(460, 100);
            this.PrintJobCntrlsGroupBox.TabIndex = 3;
            this.PrintJobCntrlsGroupBox.Text = "Print Job Controls";
            // 
            // CopiesGroupBox
            // 
            this.CopiesGroupBox.Controls.Add(this.LabelCountLabel);
            this.CopiesGroupBox.Controls.Add(this.LabelCountNumericUpDown);
            this.CopiesGroupBox.Controls.Add(this.RepeatCountLabel);
            this.CopiesGroupBox.Controls.Add(this.RepeatCountNumericUpDown);
            this.CopiesGroupBox.Location = new System.Drawing.Point(10, 15);
            this.CopiesGroupBox.Name = "CopiesGroupBox";
            this.CopiesGroupBox.Size = new System.Drawing.Size(250, 78);
            this.CopiesGroupBox.TabIndex = 0;
            this.CopiesGroupBox.Text = "Copies";
            // 
            // LabelCountLabel
            // 
            this.LabelCountLabel.AutoSize = true;
            this.LabelCountLabel.Location = new System.Drawing.Point(10, 24);
            this.LabelCountLabel.Name = "LabelCountLabel";
            this.LabelCountLabel.TabIndex = 0;
            this.LabelCountLabel.Text = "Labels";
            // 
            // LabelCountNumericUpDown
            // 
            this.LabelCountNumericUpDown.Location = new System.Drawing.Point(70, 22);
            this.LabelCountNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.LabelCountNumericUpDown.Name = "LabelCountNumericUpDown";
            this.LabelCountNumericUpDown.Size = new System.Drawing.Size(70, 20);
            this.LabelCountNumericUpDown.TabIndex = 1;
            this.LabelCountNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // RepeatCountLabel
            // 
            this.RepeatCountLabel.AutoSize = true;
            this.RepeatCountLabel.Location = new System.Drawing.Point(10, 50);
            this.RepeatCountLabel.Name = "RepeatCountLabel";
            this.RepeatCountLabel.TabIndex = 2;
            this.RepeatCountLabel.Text = "Repeat";
            // 
            // RepeatCountNumericUpDown
            // 
            this.RepeatCountNumericUpDown.Location = new System.Drawing.Point(70, 48);
            this.RepeatCountNumericUpDown.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.RepeatCountNumericUpDown.Name = "RepeatCountNumericUpDown";
            this.RepeatCountNumericUpDown.Size = new System.Drawing.Size(70, 20);
            this.RepeatCountNumericUpDown.TabIndex = 3;
            this.RepeatCountNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // DelayLabel
            // 
            this.DelayLabel.AutoSize = true;
            this.DelayLabel.Location = new System.Drawing.Point(275, 24);
            this.DelayLabel.Name = "DelayLabel";
            this.DelayLabel.TabIndex = 1;
            this.DelayLabel.Text = "Delay (ms)";
            // 
            // DelayNumericUpDown
            // 
            this.DelayNumericUpDown.Enabled = false;
            this.DelayNumericUpDown.Location = new System.Drawing.Point(350, 22);
            this.DelayNumericUpDown.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.DelayNumericUpDown.Name = "DelayNumericUpDown";
            this.DelayNumericUpDown.Size = new System.Drawing.Size(90, 20);
            this.DelayNumericUpDown.TabIndex = 2;
            this.DelayNumericUpDown.ValueChanged += new System.EventHandler(this.DelayNumericUpDown_ValueChanged);
            // 
            // PrinterStatusCheckBox
            // 
            this.PrinterStatusCheckBox.AutoSize = true;
            this.PrinterStatusCheckBox.Location = new System.Drawing.Point(275, 50);
            this.PrinterStatusCheckBox.Name = "PrinterStatusCheckBox";
            this.PrinterStatusCheckBox.Size = new System.Drawing.Size(114, 17);
            this.PrinterStatusCheckBox.TabIndex = 3;
            this.PrinterStatusCheckBox.Text = "Printer Status";
            this.PrinterStatusCheckBox.CheckedChanged += new System.EventHandler(this.PrintControlCheckBox_CheckedChanged);
            // 
            // RemovePreambleCheckBox
            // 
            this.RemovePreambleCheckBox.AutoSize = true;
            this.RemovePreambleCheckBox.Location = new System.Drawing.Point(275, 74);
            this.RemovePreambleCheckBox.Name = "RemovePreambleCheckBox";
            this.RemovePreambleCheckBox.Size = new System.Drawing.Size(120, 17);
            this.RemovePreambleCheckBox.TabIndex = 4;
            this.RemovePreambleCheckBox.Text = "Remove Preamble";
            this.RemovePreambleCheckBox.CheckedChanged += new System.EventHandler(this.PrintControlCheckBox_CheckedChanged);
            this.RemovePreambleCheckBox.CheckedChanged += new System.EventHandler(this.RemovePreambleCheckBox_CheckedChanged);
            // 
            // CommandGroupBox
            // 
            this.CommandGroupBox.Controls.Add(this.CommandLabel);
            this.CommandGroupBox.Controls.Add(this.CommandTextBox);
            this.CommandGroupBox.Controls.Add(this.CommandButton);
            this.CommandGroupBox.Controls.Add(this.SelectScriptButton);
            this.CommandGroupBox.Controls.Add(this.TranscriptCheckBox);
            this.CommandGroupBox.Controls.Add(this.AsciicheckBox);
            this.CommandGroupBox.Location = new System.Drawing.Point(10, 190);
            this.CommandGroupBox.Name = "CommandGroupBox";
            this.CommandGroupBox.Size = new System.Drawing.Size(970, 80);
            this.CommandGroupBox.TabIndex = 4;
            this.CommandGroupBox.Text = "Command";
            // 
            // CommandLabel
            // 
            this.CommandLabel.AutoSize = true;
            this.CommandLabel.Location = new System.Drawing.Point(10, 26);
            this.CommandLabel.Name = "CommandLabel";
            this.CommandLabel.TabIndex = 0;
            this.CommandLabel.Text = "Command:";
            // 
            // CommandTextBox
            // 
            this.CommandTextBox.Location = new System.Drawing.Point(75, 23);
            this.CommandTextBox.Name = "CommandTextBox";
            this.CommandTextBox.Size = new System.Drawing.Size(650, 20);
            this.CommandTextBox.TabIndex = 1;
            this.CommandTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CommandTextBox_KeyPress);
            // 
            // CommandButton
            // 
            this.CommandButton.Location = new System.Drawing.Point(735, 21);
            this.CommandButton.Name = "CommandButton";
            this.CommandButton.Size = new System.Drawing.Size(110, 25);
            this.CommandButton.TabIndex = 2;
            this.CommandButton.Text = "Send Command";
            this.CommandButton.Click += new System.EventHandler(this.CommandButton_Click);
            // 
            // SelectScriptButton
            // 
            this.SelectScriptButton.Location = new System.Drawing.Point(850, 21);
            this.SelectScriptButton.Name = "SelectScriptButton";
            this.SelectScriptButton.Size = new System.Drawing.Size(110, 25);
            this.SelectScriptButton.TabIndex = 3;
            this.SelectScriptButton.Text = "Select Script";
            this.SelectScriptButton.Click += new System.EventHandler(this.SelectScript_Click);
            // 
            // TranscriptCheckBox
            // 
            this.TranscriptCheckBox.AutoSize = true;
            this.TranscriptCheckBox.Location = new System.Drawing.Point(75, 52);
            this.TranscriptCheckBox.Name = "TranscriptCheckBox";
            this.TranscriptCheckBox.Size = new System.Drawing.Size(90, 17);
            this.TranscriptCheckBox.TabIndex = 4;
            this.TranscriptCheckBox.Text = "Transcript";
            this.TranscriptCheckBox.CheckedChanged += new System.EventHandler(this.PrintControlCheckBox_CheckedChanged);
            // 
            // AsciicheckBox
            // 
            this.AsciicheckBox.AutoSize = true;
            this.AsciicheckBox.Location = new System.Drawing.Point(180, 52);
            this.AsciicheckBox.Name = "AsciicheckBox";
            this.AsciicheckBox.Size = new System.Drawing.Size(60, 17);
            this.AsciicheckBox.TabIndex = 5;
            this.AsciicheckBox.Text = "ASCII";
            this.AsciicheckBox.CheckedChanged += new System.EventHandler(this.PrintControlCheckBox_CheckedChanged);
            // 
            // ResponseLabel
            // 
            this.ResponseLabel.AutoSize = true;
            this.ResponseLabel.Location = new System.Drawing.Point(10, 280);
            this.ResponseLabel.Name = "ResponseLabel";
            this.ResponseLabel.TabIndex = 5;
            this.ResponseLabel.Text = "Response:";
            // 
            // MainRespTextBox
            // 
            this.MainRespTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MainRespTextBox.Location = new System.Drawing.Point(10, 298);
            this.MainRespTextBox.Multiline = true;
            this.MainRespTextBox.Name = "MainRespTextBox";
            this.MainRespTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.MainRespTextBox.Size = new System.Drawing.Size(970, 285);
            this.MainRespTextBox.TabIndex = 6;
            this.MainRespTextBox.TextChanged += new System.EventHandler(this.MainRespTextBox_TextChanged);
            // 
            // PrinterInfoGroupBox
            // 
            this.PrinterInfoGroupBox.Controls.Add(this.FirmwareRevLabel);
            this.PrinterInfoGroupBox.Controls.Add(this.FirmwareRevTextBox);
            this.PrinterInfoGroupBox.Controls.Add(this.BootLoaderLabel);
            this.PrinterInfoGroupBox.Controls.Add(this.BootLoaderTextBox);
            this.PrinterInfoGroupBox.Controls.Add(this.FlashIdLabel);
            this.PrinterInfoGroupBox.Controls.Add(this.FlashIdTextBox);
            this.PrinterInfoGroupBox.Controls.Add(this.GetPrinterInfoButton);
            this.PrinterInfoGroupBox.Location = new System.Drawing.Point(10, 10);
            this.PrinterInfoGroupBox.Name = "PrinterInfoGroupBox";
            this.PrinterInfoGroupBox.Size = new System.Drawing.Size(480, 150);
            this.PrinterInfoGroupBox.TabIndex = 0;
            this.PrinterInfoGroupBox.Text = "Printer Info";
            // 
            // FirmwareRevLabel
            // 
            this.FirmwareRevLabel.AutoSize = true;
            this.FirmwareRevLabel.Location = new System.Drawing.Point(15, 28);
            this.FirmwareRevLabel.Name = "FirmwareRevLabel";
            this.FirmwareRevLabel.TabIndex = 0;
            this.FirmwareRevLabel.Text = "Firmware Rev";
            // 
            // FirmwareRevTextBox
            // 
            this.FirmwareRevTextBox.Location = new System.Drawing.Point(110, 25);
            this.FirmwareRevTextBox.Name = "FirmwareRevTextBox";
            this.FirmwareRevTextBox.Size = new System.Drawing.Size(350, 20);
            this.FirmwareRevTextBox.TabIndex = 1;
            // 
            // BootLoaderLabel
            // 
            this.BootLoaderLabel.AutoSize = true;
            this.BootLoaderLabel.Location = new System.Drawing.Point(15, 58);
            this.BootLoaderLabel.Name = "BootLoaderLabel";
            this.BootLoaderLabel.TabIndex = 2;
            this.BootLoaderLabel.Text = "Boot Loader";
            // 
            // BootLoaderTextBox
            // 
            this.BootLoaderTextBox.Location = new System.Drawing.Point(110, 55);
            this.BootLoaderTextBox.Name = "BootLoaderTextBox";
            this.BootLoaderTextBox.Size = new System.Drawing.Size(350, 20);
            this.BootLoaderTextBox.TabIndex = 3;
            // 
            // FlashIdLabel
            // 
            this.FlashIdLabel.AutoSize = true;
            this.FlashIdLabel.Location = new System.Drawing.Point(15, 88);
            this.FlashIdLabel.Name = "FlashIdLabel";
            this.FlashIdLabel.TabIndex = 4;
            this.FlashIdLabel.Text = "Flash ID";
            // 
            // FlashIdTextBox
            // 
            this.FlashIdTextBox.Location = new System.Drawing.Point(110, 85);
            this.FlashIdTextBox.Name = "FlashIdTextBox";
            this.FlashIdTextBox.Size = new System.Drawing.Size(350, 20);
            this.FlashIdTextBox.TabIndex = 5;
            // 
            // GetPrinterInfoButton
            // 
            this.GetPrinterInfoButton.Location = new System.Drawing.Point(110, 115);
            this.GetPrinterInfoButton.Name = "GetPrinterInfoButton";
            this.GetPrinterInfoButton.Size = new System.Drawing.Size(140, 25);
            this.GetPrinterInfoButton.TabIndex = 6;
            this.GetPrinterInfoButton.Text = "Get Printer Info";
            this.GetPrinterInfoButton.Click += new System.EventHandler(this.GetPrinterInfoButton_Click);
            // 
            // SerialBaudRateGroupBox
            // 
            this.SerialBaudRateGroupBox.Controls.Add(this.radioButton_19k);
            this.SerialBaudRateGroupBox.Controls.Add(this.radioButton_38k);
            this.SerialBaudRateGroupBox.Controls.Add(this.radioButton_57k);
            this.SerialBaudRateGroupBox.Controls.Add(this.radioButton_115);
            this.SerialBaudRateGroupBox.Controls.Add(this.radioButton_230);
            this.SerialBaudRateGroupBox.Controls.Add(this.radioButton_460);
            this.SerialBaudRateGroupBox.Location = new System.Drawing.Point(500, 10);
            this.SerialBaudRateGroupBox.Name = "SerialBaudRateGroupBox";
            this.SerialBaudRateGroupBox.Size = new System.Drawing.Size(200, 150);
            this.SerialBaudRateGroupBox.TabIndex = 1;
            this.SerialBaudRateGroupBox.Text = "Serial Baud Rate";
            // 
            // radioButton_19k
            // 
            this.radioButton_19k.AutoSize = true;
            this.radioButton_19k.Checked = true;
            this.radioButton_19k.Location = new System.Drawing.Point(15, 25);
            this.radioButton_19k.Name = "radioButton_19k";
            this.radioButton_19k.Size = new System.Drawing.Size(60, 17);
            this.radioButton_19k.TabIndex = 0;
            this.radioButton_19k.Text = "19.2k";
            // 
            // radioButton_38k
            // 
            this.radioButton_38k.AutoSize = true;
            this.radioButton_38k.Location = new System.Drawing.Point(15, 55);
            this.radioButton_38k.Name = "radioButton_38k";
            this.radioButton_38k.Size = new System.Drawing.Size(60, 17);
            this.radioButton_38k.TabIndex = 1;
            this.radioButton_38k.Text = "38.4k";
            // 
            // radioButton_57k
            // 
            this.radioButton_57k.AutoSize = true;
            this.radioButton_57k.Location = new System.Drawing.Point(15, 85);
            this.radioButton_57k.Name = "radioButton_57k";
            this.radioButton_57k.Size = new System.Drawing.Size(60, 17);
            this.radioButton_57k.TabIndex = 2;
            this.radioButton_57k.Text = "57.6k";
            // 
            // radioButton_115
            // 
            this.radioButton_115.AutoSize = true;
            this.radioButton_115.Location = new System.Drawing.Point(105, 25);
            this.radioButton_115.Name = "radioButton_115";
            this.radioButton_115.Size = new System.Drawing.Size(66, 17);
            this.radioButton_115.TabIndex = 3;
            this.radioButton_115.Text = "115.2k";
            // 
            // radioButton_230
            // 
            this.radioButton_230.AutoSize = true;
            this.radioButton_230.Location = new System.Drawing.Point(105, 55);
            this.radioButton_230.Name = "radioButton_230";
            this.radioButton_230.Size = new System.Drawing.Size(66, 17);
            this.radioButton_230.TabIndex = 4;
            this.radioButton_230.Text = "230.4k";
            // 
            // radioButton_460
            // 
            this.radioButton_460.AutoSize = true;
            this.radioButton_460.Location = new System.Drawing.Point(105, 85);
            this.radioButton_460.Name = "radioButton_460";
            this.radioButton_460.Size = new System.Drawing.Size(66, 17);
            this.radioButton_460.TabIndex = 5;
            this.radioButton_460.Text = "460.8k";
            // 
            // PrinterFwDownloadGroupBox
            // 
            this.PrinterFwDownloadGroupBox.Controls.Add(this.FwSelectTextBox);
            this.PrinterFwDownloadGroupBox.Controls.Add(this.getFileDLbutton);
            this.PrinterFwDownloadGroupBox.Controls.Add(this.DownloadButton);
            this.PrinterFwDownloadGroupBox.Controls.Add(this.AbortDownloadButton);
            this.PrinterFwDownloadGroupBox.Location = new System.Drawing.Point(10, 170);
            this.PrinterFwDownloadGroupBox.Name = "PrinterFwDownloadGroupBox";
            this.PrinterFwDownloadGroupBox.Size = new System.Drawing.Size(690, 90);
            this.PrinterFwDownloadGroupBox.TabIndex = 2;
            this.PrinterFwDownloadGroupBox.Text = "Firmware Download";
            // 
            // FwSelectTextBox
            // 
            this.FwSelectTextBox.Location = new System.Drawing.Point(15, 25);
            this.FwSelectTextBox.Name = "FwSelectTextBox";
            this.FwSelectTextBox.Size = new System.Drawing.Size(460, 20);
            this.FwSelectTextBox.TabIndex = 0;
            // 
            // getFileDLbutton
            // 
            this.getFileDLbutton.Location = new System.Drawing.Point(485, 23);
            this.getFileDLbutton.Name = "getFileDLbutton";
            this.getFileDLbutton.Size = new System.Drawing.Size(100, 25);
            this.getFileDLbutton.TabIndex = 1;
            this.getFileDLbutton.Text = "Select File";
            this.getFileDLbutton.Click += new System.EventHandler(this.GetFileDwnldButton_Click);
            // 
            // DownloadButton
            // 
            this.DownloadButton.Location = new System.Drawing.Point(15, 55);
            this.DownloadButton.Name = "DownloadButton";
            this.DownloadButton.Size = new System.Drawing.Size(120, 25);
            this.DownloadButton.TabIndex = 2;
            this.DownloadButton.Text = "Download";
            this.DownloadButton.Click += new System.EventHandler(this.DownloadButton_Click);
            // 
            // AbortDownloadButton
            // 
            this.AbortDownloadButton.Location = new System.Drawing.Point(145, 55);
            this.AbortDownloadButton.Name = "AbortDownloadButton";
            this.AbortDownloadButton.Size = new System.Drawing.Size(120, 25);
            this.AbortDownloadButton.TabIndex = 3;
            this.AbortDownloadButton.Text = "Abort";
            this.AbortDownloadButton.Click += new System.EventHandler(this.AbortDownloadButton_Click);
            // 
            // ConfigPanel
            // 
            this.ConfigPanel.Controls.Add(this.PrinterConfigGroupBox);
            this.ConfigPanel.Controls.Add(this.PrintConfigTextBox);
            this.ConfigPanel.Controls.Add(this.verifyGridView);
            this.ConfigPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ConfigPanel.Location = new System.Drawing.Point(0, 0);
            this.ConfigPanel.Name = "ConfigPanel";
            this.ConfigPanel.Size = new System.Drawing.Size(992, 593);
            this.ConfigPanel.TabIndex = 0;
            // 
            // PrinterConfigGroupBox
            // 
            this.PrinterConfigGroupBox.Controls.Add(this.OpenConfigButton);
            this.PrinterConfigGroupBox.Controls.Add(this.ConfigReadButton);
            this.PrinterConfigGroupBox.Controls.Add(this.ConfigWriteButton);
            this.PrinterConfigGroupBox.Controls.Add(this.ConfigEditButton);
            this.PrinterConfigGroupBox.Controls.Add(this.ConfigSaveButton);
            this.PrinterConfigGroupBox.Controls.Add(this.ConfigVerifyButton);
            this.PrinterConfigGroupBox.Location = new System.Drawing.Point(10, 10);
            this.PrinterConfigGroupBox.Name = "PrinterConfigGroupBox";
            this.PrinterConfigGroupBox.Size = new System.Drawing.Size(970, 60);
            this.PrinterConfigGroupBox.TabIndex = 0;
            this.PrinterConfigGroupBox.Text = "Printer Configuration";
            // 
            // OpenConfigButton
            // 
            this.OpenConfigButton.Location = new System.Drawing.Point(15, 20);
            this.OpenConfigButton.Name = "OpenConfigButton";
            this.OpenConfigButton.Size = new System.Drawing.Size(100, 28);
            this.OpenConfigButton.TabIndex = 0;
            this.OpenConfigButton.Text = "Open";
            this.OpenConfigButton.Click += new System.EventHandler(this.OpenConfig_Click);
            // 
            // ConfigReadButton
            // 
            this.ConfigReadButton.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.ConfigReadButton.Location = new System.Drawing.Point(125, 20);
            this.ConfigReadButton.Name = "ConfigReadButton";
            this.ConfigReadButton.Size = new System.Drawing.Size(100, 28);
            this.ConfigReadButton.TabIndex = 1;
            this.ConfigReadButton.Text = "READ";
            this.ConfigReadButton.Click += new System.EventHandler(this.ConfigRead_Click);
            // 
            // ConfigWriteButton
            // 
            this.ConfigWriteButton.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.ConfigWriteButton.Location = new System.Drawing.Point(235, 20);
            this.ConfigWriteButton.Name = "ConfigWriteButton";
            this.ConfigWriteButton.Size = new System.Drawing.Size(100, 28);
            this.ConfigWriteButton.TabIndex = 2;
            this.ConfigWriteButton.Text = "WRITE";
            this.ConfigWriteButton.Click += new System.EventHandler(this.Writebutton_Click);
            // 
            // ConfigEditButton
            // 
            this.ConfigEditButton.Location = new System.Drawing.Point(345, 20);
            this.ConfigEditButton.Name = "ConfigEditButton";
            this.ConfigEditButton.Size = new System.Drawing.Size(100, 28);
            this.ConfigEditButton.TabIndex = 3;
            this.ConfigEditButton.Text = "Edit";
            this.ConfigEditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // ConfigSaveButton
            // 
            this.ConfigSaveButton.Location = new System.Drawing.Point(455, 20);
            this.ConfigSaveButton.Name = "ConfigSaveButton";
            this.ConfigSaveButton.Size = new System.Drawing.Size(100, 28);
            this.ConfigSaveButton.TabIndex = 4;
            this.ConfigSaveButton.Text = "Save";
            this.ConfigSaveButton.Click += new System.EventHandler(this.SaveConfigButton_Click);
            // 
            // ConfigVerifyButton
            // 
            this.ConfigVerifyButton.Enabled = false;
            this.ConfigVerifyButton.Location = new System.Drawing.Point(565, 20);
            this.ConfigVerifyButton.Name = "ConfigVerifyButton";
            this.ConfigVerifyButton.Size = new System.Drawing.Size(100, 28);
            this.ConfigVerifyButton.TabIndex = 5;
            this.ConfigVerifyButton.Text = "Verify";
            this.ConfigVerifyButton.Click += new System.EventHandler(this.ConfigVerifyButton_Click);
            // 
            // PrintConfigTextBox
            // 
            this.PrintConfigTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PrintConfigTextBox.Location = new System.Drawing.Point(10, 80);
            this.PrintConfigTextBox.Name = "PrintConfigTextBox";
            this.PrintConfigTextBox.Size = new System.Drawing.Size(970, 503);
            this.PrintConfigTextBox.TabIndex = 1;
            // 
            // verifyGridView
            // 
            this.verifyGridView.AllowUserToAddRows = false;
            this.verifyGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.verifyGridView.Location = new System.Drawing.Point(10, 80);
            this.verifyGridView.Name = "verifyGridView";
            this.verifyGridView.ReadOnly = true;
            this.verifyGridView.Size = new System.Drawing.Size(970, 503);
            this.verifyGridView.TabIndex = 2;
            this.verifyGridView.Visible = false;
            // 
            // UsbViewPanel
            // 
            this.UsbViewPanel.Controls.Add(this.GetPortsButton);
            this.UsbViewPanel.Controls.Add(this.UsbVewPortTextBox);
            this.UsbViewPanel.Controls.Add(this.ListUsbDevicesButton);
            this.UsbViewPanel.Controls.Add(this.DeviceListStatusLabel);
            this.UsbViewPanel.Controls.Add(this.SelectDeviceLabel);
            this.UsbViewPanel.Controls.Add(this.DeviceListBox);
            this.UsbViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UsbViewPanel.Location = new System.Drawing.Point(0, 0);
            this.UsbViewPanel.Name = "UsbViewPanel";
            this.UsbViewPanel.Size = new System.Drawing.Size(992, 593);
            this.UsbViewPanel.TabIndex = 0;
            // 
            // GetPortsButton
            // 
            this.GetPortsButton.Location = new System.Drawing.Point(10, 10);
            this.GetPortsButton.Name = "GetPortsButton";
            this.GetPortsButton.Size = new System.Drawing.Size(130, 28);
            this.GetPortsButton.TabIndex = 0;
            this.GetPortsButton.Text = "Get Ports";
            this.GetPortsButton.Click += new System.EventHandler(this.GetPortsButton_Click);
            // 
            // UsbVewPortTextBox
            // 
            this.UsbVewPortTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.UsbVewPortTextBox.Location = new System.Drawing.Point(10, 45);
            this.UsbVewPortTextBox.Multiline = true;
            this.UsbVewPortTextBox.Name = "UsbVewPortTextBox";
            this.UsbVewPortTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.UsbVewPortTextBox.Size = new System.Drawing.Size(480, 538);
            this.UsbVewPortTextBox.TabIndex = 1;
            this.UsbVewPortTextBox.WordWrap = false;
            // 
            // ListUsbDevicesButton
            // 
            this.ListUsbDevicesButton.Location = new System.Drawing.Point(500, 10);
            this.ListUsbDevicesButton.Name = "ListUsbDevicesButton";
            this.ListUsbDevicesButton.Size = new System.Drawing.Size(150, 28);
            this.ListUsbDevicesButton.TabIndex = 2;
            this.ListUsbDevicesButton.Text = "List USB Devices";
            this.ListUsbDevicesButton.Click += new System.EventHandler(this.ListUsbDevicesButton_Click);
            // 
            // DeviceListStatusLabel
            // 
            this.DeviceListStatusLabel.AutoSize = true;
            this.DeviceListStatusLabel.Location = new System.Drawing.Point(660, 17);
            this.DeviceListStatusLabel.Name = "DeviceListStatusLabel";
            this.DeviceListStatusLabel.TabIndex = 3;
            // 
            // SelectDeviceLabel
            // 
            this.SelectDeviceLabel.AutoSize = true;
            this.SelectDeviceLabel.Location = new System.Drawing.Point(500, 45);
            this.SelectDeviceLabel.Name = "SelectDeviceLabel";
            this.SelectDeviceLabel.TabIndex = 4;
            this.SelectDeviceLabel.Text = "Select a device to connect:";
            // 
            // DeviceListBox
            // 
            this.DeviceListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DeviceListBox.Location = new System.Drawing.Point(500, 65);
            this.DeviceListBox.Name = "DeviceListBox";
            this.DeviceListBox.Size = new System.Drawing.Size(480, 511);
            this.DeviceListBox.TabIndex = 5;
            this.DeviceListBox.SelectedIndexChanged += new System.EventHandler(this.DeviceListBox_SelectedIndexChanged);
            // 
            // FileslistBox
            // 
            this.FileslistBox.Location = new System.Drawing.Point(10, 10);
            this.FileslistBox.Name = "FileslistBox";
            this.FileslistBox.Size = new System.Drawing.Size(480, 472);
            this.FileslistBox.TabIndex = 0;
            this.FileslistBox.SelectedIndexChanged += new System.EventHandler(this.FileslistBox_SelectedIndexChanged);
            // 
            // GetFiles
            // 
            this.GetFiles.Location = new System.Drawing.Point(500, 10);
            this.GetFiles.Name = "GetFiles";
            this.GetFiles.Size = new System.Drawing.Size(120, 28);
            this.GetFiles.TabIndex = 1;
            this.GetFiles.Text = "Get Files";
            // 
            // ReadSavebutton
            // 
            this.ReadSavebutton.Location = new System.Drawing.Point(500, 45);
            this.ReadSavebutton.Name = "ReadSavebutton";
            this.ReadSavebutton.Size = new System.Drawing.Size(120, 28);
            this.ReadSavebutton.TabIndex = 2;
            this.ReadSavebutton.Text = "Read File";
            this.ReadSavebutton.Click += new System.EventHandler(this.ReadSavebutton_Click);
            // 
            // ROMtoFilebutton
            // 
            this.ROMtoFilebutton.Location = new System.Drawing.Point(500, 80);
            this.ROMtoFilebutton.Name = "ROMtoFilebutton";
            this.ROMtoFilebutton.Size = new System.Drawing.Size(120, 28);
            this.ROMtoFilebutton.TabIndex = 3;
            this.ROMtoFilebutton.Text = "ROM to File";
            this.ROMtoFilebutton.Click += new System.EventHandler(this.ROMtoFilebutton_Click);
            // 
            // FreeSpacebutton
            // 
            this.FreeSpacebutton.Location = new System.Drawing.Point(500, 115);
            this.FreeSpacebutton.Name = "FreeSpacebutton";
            this.FreeSpacebutton.Size = new System.Drawing.Size(120, 28);
            this.FreeSpacebutton.TabIndex = 4;
            this.FreeSpacebutton.Text = "Free Space";
            this.FreeSpacebutton.Click += new System.EventHandler(this.FreeSpacebutton_Click);
            // 
            // DeleteFilebutton
            // 
            this.DeleteFilebutton.Location = new System.Drawing.Point(500, 150);
            this.DeleteFilebutton.Name = "DeleteFilebutton";
            this.DeleteFilebutton.Size = new System.Drawing.Size(120, 28);
            this.DeleteFilebutton.TabIndex = 5;
            this.DeleteFilebutton.Text = "Delete File";
            // 
            // DeleteAllbutton
            // 
            this.DeleteAllbutton.Location = new System.Drawing.Point(500, 185);
            this.DeleteAllbutton.Name = "DeleteAllbutton";
            this.DeleteAllbutton.Size = new System.Drawing.Size(120, 28);
            this.DeleteAllbutton.TabIndex = 6;
            this.DeleteAllbutton.Text = "Delete All";
            // 
            // ResetPrinterbutton
            // 
            this.ResetPrinterbutton.Location = new System.Drawing.Point(500, 220);
            this.ResetPrinterbutton.Name = "ResetPrinterbutton";
            this.ResetPrinterbutton.Size = new System.Drawing.Size(120, 28);
            this.ResetPrinterbutton.TabIndex = 7;
            this.ResetPrinterbutton.Text = "Reset Printer";
            // 
            // FileTransferProgressBar
            // 
            this.FileTransferProgressBar.Location = new System.Drawing.Point(10, 495);
            this.FileTransferProgressBar.Name = "FileTransferProgressBar";
            this.FileTransferProgressBar.Size = new System.Drawing.Size(480, 23);
            this.FileTransferProgressBar.TabIndex = 8;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 528);
            this.label9.Name = "label9";
            this.label9.TabIndex = 9;
            this.label9.Text = "Status:";
            // 
            // FileTransferStatusLabel
            // 
            this.FileTransferStatusLabel.AutoSize = true;
            this.FileTransferStatusLabel.Location = new System.Drawing.Point(60, 528);
            this.FileTransferStatusLabel.Name = "FileTransferStatusLabel";
            this.FileTransferStatusLabel.TabIndex = 10;
            this.FileTransferStatusLabel.Text = "IDLE";
            // 
            // RtcPanel
            // 
            this.RtcPanel.Controls.Add(this.RtcCmndGroupBox);
            this.RtcPanel.Controls.Add(this.CalibrationGroupBox);
            this.RtcPanel.Controls.Add(this.RtcOutputTextBox);
            this.RtcPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RtcPanel.Location = new System.Drawing.Point(0, 0);
            this.RtcPanel.Name = "RtcPanel";
            this.RtcPanel.Size = new System.Drawing.Size(992, 593);
            this.RtcPanel.TabIndex = 0;
            // 
            // RtcCmndGroupBox
            // 
            this.RtcCmndGroupBox.Controls.Add(this.RTCSetbutton);
            this.RtcCmndGroupBox.Controls.Add(this.RTCGetbutton);
            this.RtcCmndGroupBox.Location = new System.Drawing.Point(10, 10);
            this.RtcCmndGroupBox.Name = "RtcCmndGroupBox";
            this.RtcCmndGroupBox.Size = new System.Drawing.Size(260, 70);
            this.RtcCmndGroupBox.TabIndex = 0;
            this.RtcCmndGroupBox.Text = "Real Time Clock";
            // 
            // RTCSetbutton
            // 
            this.RTCSetbutton.Location = new System.Drawing.Point(15, 25);
            this.RTCSetbutton.Name = "RTCSetbutton";
            this.RTCSetbutton.Size = new System.Drawing.Size(110, 28);
            this.RTCSetbutton.TabIndex = 0;
            this.RTCSetbutton.Text = "Set RTC";
            this.RTCSetbutton.Click += new System.EventHandler(this.RtcSetButton_Click);
            // 
            // RTCGetbutton
            // 
            this.RTCGetbutton.Location = new System.Drawing.Point(135, 25);
            this.RTCGetbutton.Name = "RTCGetbutton";
            this.RTCGetbutton.Size = new System.Drawing.Size(110, 28);
            this.RTCGetbutton.TabIndex = 1;
            this.RTCGetbutton.Text = "Get RTC";
            this.RTCGetbutton.Click += new System.EventHandler(this.RtcGetButton_Click);
            // 
            // CalibrationGroupBox
            // 
            this.CalibrationGroupBox.Controls.Add(this.MeasuredFreqLabel);
            this.CalibrationGroupBox.Controls.Add(this.MeasFrq);
            this.CalibrationGroupBox.Controls.Add(this.CalValueLabel);
            this.CalibrationGroupBox.Controls.Add(this.CalValueTextBox);
            this.CalibrationGroupBox.Controls.Add(this.SendCal);
            this.CalibrationGroupBox.Location = new System.Drawing.Point(280, 10);
            this.CalibrationGroupBox.Name = "CalibrationGroupBox";
            this.CalibrationGroupBox.Size = new System.Drawing.Size(520, 70);
            this.CalibrationGroupBox.TabIndex = 1;
            this.CalibrationGroupBox.Text = "Calibration";
            // 
            // MeasuredFreqLabel
            // 
            this.MeasuredFreqLabel.AutoSize = true;
            this.MeasuredFreqLabel.Location = new System.Drawing.Point(15, 28);
            this.MeasuredFreqLabel.Name = "MeasuredFreqLabel";
            this.MeasuredFreqLabel.TabIndex = 0;
            this.MeasuredFreqLabel.Text = "Measured Freq (kHz)";
            // 
            // MeasFrq
            // 
            this.MeasFrq.Location = new System.Drawing.Point(130, 25);
            this.MeasFrq.Name = "MeasFrq";
            this.MeasFrq.Size = new System.Drawing.Size(100, 20);
            this.MeasFrq.TabIndex = 1;
            this.MeasFrq.TextChanged += new System.EventHandler(this.MeasFreq_TextChanged);
            // 
            // CalValueLabel
            // 
            this.CalValueLabel.AutoSize = true;
            this.CalValueLabel.Location = new System.Drawing.Point(245, 28);
            this.CalValueLabel.Name = "CalValueLabel";
            this.CalValueLabel.TabIndex = 2;
            this.CalValueLabel.Text = "Cal Value";
            // 
            // CalValueTextBox
            // 
            this.CalValueTextBox.Location = new System.Drawing.Point(305, 25);
            this.CalValueTextBox.Name = "CalValueTextBox";
            this.CalValueTextBox.Size = new System.Drawing.Size(60, 20);
            this.CalValueTextBox.TabIndex = 3;
            // 
            // SendCal
            // 
            this.SendCal.Location = new System.Drawing.Point(380, 23);
            this.SendCal.Name = "SendCal";
            this.SendCal.Size = new System.Drawing.Size(120, 25);
            this.SendCal.TabIndex = 4;
            this.SendCal.Text = "Send Cal";
            this.SendCal.Click += new System.EventHandler(this.SendCal_Click);
            // 
            // RtcOutputTextBox
            // 
            this.RtcOutputTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RtcOutputTextBox.Location = new System.Drawing.Point(10, 90);
            this.RtcOutputTextBox.Multiline = true;
            this.RtcOutputTextBox.Name = "RtcOutputTextBox";
            this.RtcOutputTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.RtcOutputTextBox.Size = new System.Drawing.Size(970, 493);
            this.RtcOutputTextBox.TabIndex = 2;
            // 
            // DockingBoardGroupBox
            // 
            this.DockingBoardGroupBox.Controls.Add(this.CmdFindDevice);
            this.DockingBoardGroupBox.Controls.Add(this.SwVerbutton);
            this.DockingBoardGroupBox.Controls.Add(this.SwVersionLabel);
            this.DockingBoardGroupBox.Controls.Add(this.SysStatus);
            this.DockingBoardGroupBox.Controls.Add(this.SysStatusLed_button);
            this.DockingBoardGroupBox.Controls.Add(this.DockingBoardOnOff_CB);
            this.DockingBoardGroupBox.Controls.Add(this.DockingBoardOnOff_button);
            this.DockingBoardGroupBox.Controls.Add(this.BT_Paired);
            this.DockingBoardGroupBox.Controls.Add(this.BtPairedLed_button);
            this.DockingBoardGroupBox.Controls.Add(this.WifiCheckBox);
            this.DockingBoardGroupBox.Controls.Add(this.WifiLed_button);
            this.DockingBoardGroupBox.Controls.Add(this.ExtUsbPortEnableCheckBox);
            this.DockingBoardGroupBox.Controls.Add(this.ExtUsbPortEnable_button);
            this.DockingBoardGroupBox.Controls.Add(this.UsbPdResetCheckBox);
            this.DockingBoardGroupBox.Controls.Add(this.UsbPdReset_button);
            this.DockingBoardGroupBox.Controls.Add(this.EthernetBridgeResetCheckBox);
            this.DockingBoardGroupBox.Controls.Add(this.EthernetBridgeReset_button);
            this.DockingBoardGroupBox.Controls.Add(this.PowerButtonIndicator);
            this.DockingBoardGroupBox.Controls.Add(this.CancelPrintButtonIndicator);
            this.DockingBoardGroupBox.Controls.Add(this.InfoButtonIndicator);
            this.DockingBoardGroupBox.Controls.Add(this.LstResults);
            this.DockingBoardGroupBox.Location = new System.Drawing.Point(10, 10);
            this.DockingBoardGroupBox.Name = "DockingBoardGroupBox";
            this.DockingBoardGroupBox.Size = new System.Drawing.Size(970, 330);
            this.DockingBoardGroupBox.TabIndex = 0;
            this.DockingBoardGroupBox.Text = "Docking Board";
            // 
            // CmdFindDevice
            // 
            this.CmdFindDevice.Location = new System.Drawing.Point(15, 25);
            this.CmdFindDevice.Name = "CmdFindDevice";
            this.CmdFindDevice.Size = new System.Drawing.Size(110, 28);
            this.CmdFindDevice.TabIndex = 0;
            this.CmdFindDevice.Text = "Find Device";
            this.CmdFindDevice.Click += new System.EventHandler(this.CmdFindDevice_Click);
            // 
            // SwVerbutton
            // 
            this.SwVerbutton.Location = new System.Drawing.Point(135, 25);
            this.SwVerbutton.Name = "SwVerbutton";
            this.SwVerbutton.Size = new System.Drawing.Size(110, 28);
            this.SwVerbutton.TabIndex = 1;
            this.SwVerbutton.Text = "SW Version";
            this.SwVerbutton.Click += new System.EventHandler(this.SwVerbutton_Click);
            // 
            // SwVersionLabel
            // 
            this.SwVersionLabel.AutoSize = true;
            this.SwVersionLabel.Location = new System.Drawing.Point(255, 33);
            this.SwVersionLabel.Name = "SwVersionLabel";
            this.SwVersionLabel.TabIndex = 2;
            this.SwVersionLabel.Text = "Rev";
            // 
            // SysStatus
            // 
            this.SysStatus.AutoSize = true;
            this.SysStatus.Location = new System.Drawing.Point(15, 70);
            this.SysStatus.Name = "SysStatus";
            this.SysStatus.Size = new System.Drawing.Size(108, 17);
            this.SysStatus.TabIndex = 3;
            this.SysStatus.Text = "System Status";
            this.SysStatus.CheckedChanged += new System.EventHandler(this.SysStatus_CheckedChanged);
            // 
            // SysStatusLed_button
            // 
            this.SysStatusLed_button.Location = new System.Drawing.Point(170, 66);
            this.SysStatusLed_button.Name = "SysStatusLed_button";
            this.SysStatusLed_button.Size = new System.Drawing.Size(40, 23);
            this.SysStatusLed_button.TabIndex = 4;
            // 
            // DockingBoardOnOff_CB
            // 
            this.DockingBoardOnOff_CB.AutoSize = true;
            this.DockingBoardOnOff_CB.Location = new System.Drawing.Point(15, 105);
            this.DockingBoardOnOff_CB.Name = "DockingBoardOnOff_CB";
            this.DockingBoardOnOff_CB.Size = new System.Drawing.Size(150, 17);
            this.DockingBoardOnOff_CB.TabIndex = 5;
            this.DockingBoardOnOff_CB.Text = "Docking Board On/Off";
            this.DockingBoardOnOff_CB.CheckedChanged += new System.EventHandler(this.DockingBoardOnOff_CB_CheckedChanged);
            // 
            // DockingBoardOnOff_button
            // 
            this.DockingBoardOnOff_button.Location = new System.Drawing.Point(170, 101);
            this.DockingBoardOnOff_button.Name = "DockingBoardOnOff_button";
            this.DockingBoardOnOff_button.Size = new System.Drawing.Size(40, 23);
            this.DockingBoardOnOff_button.TabIndex = 6;
            // 
            // BT_Paired
            // 
            this.BT_Paired.AutoSize = true;
            this.BT_Paired.Location = new System.Drawing.Point(15, 140);
            this.BT_Paired.Name = "BT_Paired";
            this.BT_Paired.Size = new System.Drawing.Size(84, 17);
            this.BT_Paired.TabIndex = 7;
            this.BT_Paired.Text = "BT Paired";
            this.BT_Paired.CheckedChanged += new System.EventHandler(this.BT_Paired_CheckedChanged);
            // 
            // BtPairedLed_button
            // 
            this.BtPairedLed_button.Location = new System.Drawing.Point(170, 136);
            this.BtPairedLed_button.Name = "BtPairedLed_button";
            this.BtPairedLed_button.Size = new System.Drawing.Size(40, 23);
            this.BtPairedLed_button.TabIndex = 8;
            // 
            // WifiCheckBox
            // 
            this.WifiCheckBox.AutoSize = true;
            this.WifiCheckBox.Location = new System.Drawing.Point(15, 175);
            this.WifiCheckBox.Name = "WifiCheckBox";
            this.WifiCheckBox.Size = new System.Drawing.Size(54, 17);
            this.WifiCheckBox.TabIndex = 9;
            this.WifiCheckBox.Text = "WiFi";
            this.WifiCheckBox.CheckedChanged += new System.EventHandler(this.WifiCheckBox_CheckedChanged);
            // 
            // WifiLed_button
            // 
            this.WifiLed_button.Location = new System.Drawing.Point(170, 171);
            this.WifiLed_button.Name = "WifiLed_button";
            this.WifiLed_button.Size = new System.Drawing.Size(40, 23);
            this.WifiLed_button.TabIndex = 10;
            // 
            // ExtUsbPortEnableCheckBox
            // 
            this.ExtUsbPortEnableCheckBox.AutoSize = true;
            this.ExtUsbPortEnableCheckBox.Location = new System.Drawing.Point(15, 210);
            this.ExtUsbPortEnableCheckBox.Name = "ExtUsbPortEnableCheckBox";
            this.ExtUsbPortEnableCheckBox.Size = new System.Drawing.Size(144, 17);
            this.ExtUsbPortEnableCheckBox.TabIndex = 11;
            this.ExtUsbPortEnableCheckBox.Text = "Ext USB Port Enable";
            this.ExtUsbPortEnableCheckBox.CheckedChanged += new System.EventHandler(this.ExtUsbPortEnableCheckBox_CheckedChanged);
            // 
            // ExtUsbPortEnable_button
            // 
            this.ExtUsbPortEnable_button.Location = new System.Drawing.Point(170, 206);
            this.ExtUsbPortEnable_button.Name = "ExtUsbPortEnable_button";
            this.ExtUsbPortEnable_button.Size = new System.Drawing.Size(40, 23);
            this.ExtUsbPortEnable_button.TabIndex = 12;
            // 
            // UsbPdResetCheckBox
            // 
            this.UsbPdResetCheckBox.AutoSize = true;
            this.UsbPdResetCheckBox.Location = new System.Drawing.Point(15, 245);
            this.UsbPdResetCheckBox.Name = "UsbPdResetCheckBox";
            this.UsbPdResetCheckBox.Size = new System.Drawing.Size(102, 17);
            this.UsbPdResetCheckBox.TabIndex = 13;
            this.UsbPdResetCheckBox.Text = "USB-PD Reset";
            this.UsbPdResetCheckBox.CheckedChanged += new System.EventHandler(this.UsbPdResetCheckBox_CheckedChanged);
            // 
            // UsbPdReset_button
            // 
            this.UsbPdReset_button.Location = new System.Drawing.Point(170, 241);
            this.UsbPdReset_button.Name = "UsbPdReset_button";
            this.UsbPdReset_button.Size = new System.Drawing.Size(40, 23);
            this.UsbPdReset_button.TabIndex = 14;
            // 
            // EthernetBridgeResetCheckBox
            // 
            this.EthernetBridgeResetCheckBox.AutoSize = true;
            this.EthernetBridgeResetCheckBox.Location = new System.Drawing.Point(15, 280);
            this.EthernetBridgeResetCheckBox.Name = "EthernetBridgeResetCheckBox";
            this.EthernetBridgeResetCheckBox.Size = new System.Drawing.Size(156, 17);
            this.EthernetBridgeResetCheckBox.TabIndex = 15;
            this.EthernetBridgeResetCheckBox.Text = "Ethernet Bridge Reset";
            this.EthernetBridgeResetCheckBox.CheckedChanged += new System.EventHandler(this.EthernetBridgeResetCheckBox_CheckedChanged);
            // 
            // EthernetBridgeReset_button
            // 
            this.EthernetBridgeReset_button.Location = new System.Drawing.Point(170, 276);
            this.EthernetBridgeReset_button.Name = "EthernetBridgeReset_button";
            this.EthernetBridgeReset_button.Size = new System.Drawing.Size(40, 23);
            this.EthernetBridgeReset_button.TabIndex = 16;
            // 
            // PowerButtonIndicator
            // 
            this.PowerButtonIndicator.Location = new System.Drawing.Point(230, 66);
            this.PowerButtonIndicator.Name = "PowerButtonIndicator";
            this.PowerButtonIndicator.Size = new System.Drawing.Size(190, 28);
            this.PowerButtonIndicator.TabIndex = 17;
            this.PowerButtonIndicator.Text = "Power Button";
            // 
            // CancelPrintButtonIndicator
            // 
            this.CancelPrintButtonIndicator.Location = new System.Drawing.Point(230, 101);
            this.CancelPrintButtonIndicator.Name = "CancelPrintButtonIndicator";
            this.CancelPrintButtonIndicator.Size = new System.Drawing.Size(190, 28);
            this.CancelPrintButtonIndicator.TabIndex = 18;
            this.CancelPrintButtonIndicator.Text = "Cancel Print Button";
            // 
            // InfoButtonIndicator
            // 
            this.InfoButtonIndicator.Location = new System.Drawing.Point(230, 136);
            this.InfoButtonIndicator.Name = "InfoButtonIndicator";
            this.InfoButtonIndicator.Size = new System.Drawing.Size(190, 28);
            this.InfoButtonIndicator.TabIndex = 19;
            this.InfoButtonIndicator.Text = "Info Button";
            // 
            // LstResults
            // 
            this.LstResults.Location = new System.Drawing.Point(430, 25);
            this.LstResults.Name = "LstResults";
            this.LstResults.Size = new System.Drawing.Size(525, 290);
            this.LstResults.TabIndex = 20;
            // 
            // FwDownloadGroupBox
            // 
            this.FwDownloadGroupBox.Controls.Add(this.HexFileTextBox);
            this.FwDownloadGroupBox.Controls.Add(this.SelectHexFileButton);
            this.FwDownloadGroupBox.Controls.Add(this.textBox8);
            this.FwDownloadGroupBox.Controls.Add(this.BootloaderVersionButton);
            this.FwDownloadGroupBox.Controls.Add(this.BootloaderVersionLabel);
            this.FwDownloadGroupBox.Controls.Add(this.EraseButton);
            this.FwDownloadGroupBox.Controls.Add(this.HexDownloadButton);
            this.FwDownloadGroupBox.Controls.Add(this.Command07Button);
            this.FwDownloadGroupBox.Controls.Add(this.PushTwiceLabel);
            this.FwDownloadGroupBox.Controls.Add(this.ProgressLabel);
            this.FwDownloadGroupBox.Controls.Add(this.HexDownloadProgressBar);
            this.FwDownloadGroupBox.Controls.Add(this.DLProgress);
            this.FwDownloadGroupBox.Location = new System.Drawing.Point(10, 350);
            this.FwDownloadGroupBox.Name = "FwDownloadGroupBox";
            this.FwDownloadGroupBox.Size = new System.Drawing.Size(970, 165);
            this.FwDownloadGroupBox.TabIndex = 1;
            this.FwDownloadGroupBox.Text = "Firmware Download";
            // 
            // HexFileTextBox
            // 
            this.HexFileTextBox.Location = new System.Drawing.Point(15, 25);
            this.HexFileTextBox.Name = "HexFileTextBox";
            this.HexFileTextBox.Size = new System.Drawing.Size(500, 20);
            this.HexFileTextBox.TabIndex = 0;
            // 
            // SelectHexFileButton
            // 
            this.SelectHexFileButton.Location = new System.Drawing.Point(525, 23);
            this.SelectHexFileButton.Name = "SelectHexFileButton";
            this.SelectHexFileButton.Size = new System.Drawing.Size(100, 25);
            this.SelectHexFileButton.TabIndex = 1;
            this.SelectHexFileButton.Text = "Select File";
            this.SelectHexFileButton.Click += new System.EventHandler(this.SelectHexFileButton_Click);
            // 
            // textBox8
            // 
            this.textBox8.Location = new System.Drawing.Point(635, 25);
            this.textBox8.Name = "textBox8";
            this.textBox8.Size = new System.Drawing.Size(150, 20);
            this.textBox8.TabIndex = 2;
            // 
            // BootloaderVersionButton
            // 
            this.BootloaderVersionButton.Location = new System.Drawing.Point(15, 58);
            this.BootloaderVersionButton.Name = "BootloaderVersionButton";
            this.BootloaderVersionButton.Size = new System.Drawing.Size(110, 28);
            this.BootloaderVersionButton.TabIndex = 3;
            this.BootloaderVersionButton.Text = "BL Version";
            this.BootloaderVersionButton.Click += new System.EventHandler(this.BootloaderVersionButton_Click);
            // 
            // BootloaderVersionLabel
            // 
            this.BootloaderVersionLabel.AutoSize = true;
            this.BootloaderVersionLabel.Location = new System.Drawing.Point(135, 66);
            this.BootloaderVersionLabel.Name = "BootloaderVersionLabel";
            this.BootloaderVersionLabel.TabIndex = 4;
            this.BootloaderVersionLabel.Text = "BL Rev";
            // 
            // EraseButton
            // 
            this.EraseButton.Location = new System.Drawing.Point(15, 93);
            this.EraseButton.Name = "EraseButton";
            this.EraseButton.Size = new System.Drawing.Size(110, 28);
            this.EraseButton.TabIndex = 5;
            this.EraseButton.Text = "Erase";
            this.EraseButton.Click += new System.EventHandler(this.EraseButton_Click);
            // 
            // HexDownloadButton
            // 
            this.HexDownloadButton.Location = new System.Drawing.Point(135, 93);
            this.HexDownloadButton.Name = "HexDownloadButton";
            this.HexDownloadButton.Size = new System.Drawing.Size(110, 28);
            this.HexDownloadButton.TabIndex = 6;
            this.HexDownloadButton.Text = "Download";
            this.HexDownloadButton.Click += new System.EventHandler(this.HexDownloadButton_Click);
            // 
            // Command07Button
            // 
            this.Command07Button.Location = new System.Drawing.Point(255, 93);
            this.Command07Button.Name = "Command07Button";
            this.Command07Button.Size = new System.Drawing.Size(110, 28);
            this.Command07Button.TabIndex = 7;
            this.Command07Button.Text = "Command 07";
            this.Command07Button.Click += new System.EventHandler(this.Command07Button_Click);
            // 
            // PushTwiceLabel
            // 
            this.PushTwiceLabel.AutoSize = true;
            this.PushTwiceLabel.Location = new System.Drawing.Point(375, 101);
            this.PushTwiceLabel.Name = "PushTwiceLabel";
            this.PushTwiceLabel.TabIndex = 8;
            this.PushTwiceLabel.Text = "Push twice";
            // 
            // ProgressLabel
            // 
            this.ProgressLabel.AutoSize = true;
            this.ProgressLabel.Location = new System.Drawing.Point(15, 135);
            this.ProgressLabel.Name = "ProgressLabel";
            this.ProgressLabel.TabIndex = 9;
            this.ProgressLabel.Text = "Progress";
            // 
            // HexDownloadProgressBar
            // 
            this.HexDownloadProgressBar.Location = new System.Drawing.Point(80, 130);
            this.HexDownloadProgressBar.Name = "HexDownloadProgressBar";
            this.HexDownloadProgressBar.Size = new System.Drawing.Size(400, 23);
            this.HexDownloadProgressBar.TabIndex = 10;
            // 
            // DLProgress
            // 
            this.DLProgress.AutoSize = true;
            this.DLProgress.Location = new System.Drawing.Point(490, 135);
            this.DLProgress.Name = "DLProgress";
            this.DLProgress.TabIndex = 11;
            this.DLProgress.Text = "0 %";
            // 
            // UsbPdTimer
            // 
            this.UsbPdTimer.Interval = 500;
            this.UsbPdTimer.Tick += new System.EventHandler(this.UsbPdTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.MainPanel);
            this.Controls.Add(this.MainStatusStrip);
            this.Controls.Add(this.mainMenuStrip);
            this.MainMenuStrip = this.mainMenuStrip;
            this.Name = "MainForm";
            this.Text = "TelleNo";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.mainMenuStrip.ResumeLayout(false);
            this.mainMenuStrip.PerformLayout();
            this.MainPanel.ResumeLayout(false);
            this.MainTabControl.ResumeLayout(false);
            this.TicketPrint.ResumeLayout(false);
            this.Downloader.ResumeLayout(false);
            this.PrinterConfig.ResumeLayout(false);
            this.USBViewPort.ResumeLayout(false);
            this.FileTransfer.ResumeLayout(false);
            this.FileTransfer.PerformLayout();
            this.RTCPage.ResumeLayout(false);
            this.USBPD.ResumeLayout(false);
            this.TicketPrintTabPanel.ResumeLayout(false);
            this.TicketPrintTabPanel.PerformLayout();
            this.PrintGroupBox.ResumeLayout(false);
            this.PrintGroupBox.PerformLayout();
            this.MechOptionsGroupBox.ResumeLayout(false);
            this.MechOptionsGroupBox.PerformLayout();
            this.PrintJobCntrlsGroupBox.ResumeLayout(false);
            this.PrintJobCntrlsGroupBox.PerformLayout();
            this.CopiesGroupBox.ResumeLayout(false);
            this.CopiesGroupBox.PerformLayout();
            this.CommandGroupBox.ResumeLayout(false);
            this.CommandGroupBox.PerformLayout();
            this.PrinterInfoGroupBox.ResumeLayout(false);
            this.PrinterInfoGroupBox.PerformLayout();
            this.SerialBaudRateGroupBox.ResumeLayout(false);
            this.SerialBaudRateGroupBox.PerformLayout();
            this.PrinterFwDownloadGroupBox.ResumeLayout(false);
            this.PrinterFwDownloadGroupBox.PerformLayout();
            this.ConfigPanel.ResumeLayout(false);
            this.PrinterConfigGroupBox.ResumeLayout(false);
            this.UsbViewPanel.ResumeLayout(false);
            this.UsbViewPanel.PerformLayout();
            this.RtcPanel.ResumeLayout(false);
            this.RtcPanel.PerformLayout();
            this.RtcCmndGroupBox.ResumeLayout(false);
            this.CalibrationGroupBox.ResumeLayout(false);
            this.CalibrationGroupBox.PerformLayout();
            this.DockingBoardGroupBox.ResumeLayout(false);
            this.DockingBoardGroupBox.PerformLayout();
            this.FwDownloadGroupBox.ResumeLayout(false);
            this.FwDownloadGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LabelCountNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RepeatCountNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DelayNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.verifyGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabPage USBPD;
    }
}
