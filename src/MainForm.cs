/*
 * Main window of a desktop tool that sends commands, files and settings to printers over USB,
 * serial, network or LPT links, and also talks to a USB-PD docking board. The constructor logs the
 * user in against Config.UserRoles, then trims tabs and menu items for a missing role. OnLoad
 * first runs MainForm_Load through base.OnLoad, which wires handlers and opens the configured
 * link. It then either shows the form or, for the Sales role, shows only the sales firmware dialog
 * and closes. Static fields such as Model, Config and the serial settings hold state shared across
 * the program; changing Model raises the static ModelChanged event that feeds the status strip.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalriZo.Common;
using DalriZo.Communication;
using DalriZo.Configuration;
using DalriZo.Forms;
using DalriZo.Forms.Sales;
using DalriZo.Security;
using DalriZo.Utilities;
using DalriZo.Utilities.Manufacturing;
using DalriZo.Workstation;

namespace DalriZo;
public partial class MainForm : Form, IPrinterWriter
{
    /// <summary>
    /// Set by the constructor and read only by ValidateUserPassword, which matches them against the
    /// name and password of each entry in Config.UserRoles.
    /// </summary>
    private string UserPassword;
    private string UserName;

    public static byte[] SerialRtnInfo;
    public static byte[] CMDval;
    public static string IPAddrText;
    public static string[][] ParsedMapTable;
    public static string[][] ParsedOptTable;
    public static byte[][] TableNBytes;
    public static string[][] ConfigGroupNValues;

    private const string DeviceInterfaceGuid = "{88bae032-5a81-49f0-bc3d-a4ff138216d6}";
    private bool _usbRxReceived = false;
    [DllImport("User32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
    public static extern nint SendMessage(nint h, int msg, int wParam, int[] lParam);
    private const string VendorID = "0613";
    private const string ProductID = "9909";
    private const int EM_SETTABSTOPS = 203;
    private ManagementEventWatcher _deviceArrivedWatcher;
    private bool _deviceDetected;
    private SafeFileHandle _deviceHandle;
    private bool _deviceReady;
    private ManagementEventWatcher _deviceRemovedWatcher;
    private WinUsbCommunications.SafeWinUsbHandle _winUsbHandle;
    private CancellationTokenSource _flashCancelTokenSource;
    public static int PrinterInfoPass;
    private string mapFileName;
    private WinUsbCommunications.DeviceInfo _myDeviceInfo = new WinUsbCommunications.DeviceInfo();
    private readonly DeviceManagement _myDeviceManagement = new DeviceManagement();
    private readonly DalriZo.Utilities.WinUsbCommunications _myWinUsbCommunications = new DalriZo.Utilities.WinUsbCommunications();
    /// <summary>
    /// Holds settings edited on the form that differ from the saved configuration; its
    /// OnSettingsChanged event drives the status strip's dirty flag through
    /// SettingsChangedDict_OnCountChanged.
    /// </summary>
    private SettingsChangedDictionary<string, string> SettingsChangedDict = new SettingsChangedDictionary<string, string>();
    private ConfigSnapshot _expectedSnapshot;
    private ConfigSnapshot _actualSnapshot;
    public SerialResponseCollector SerialCollector = new SerialResponseCollector(50, 3);
    /// <summary>
    /// Set by ValidateUserPassword for the Sales role or a forced sales preview, and read by OnLoad
    /// to swap the main window for the sales dialog.
    /// </summary>
    private bool _launchSales;
    /// <summary>
    /// Either a full path to an existing .cbt file or null, as filtered by ValidateInitialFirmware;
    /// it is passed to the sales dialog.
    /// </summary>
    private string _initialFirmwareFile;
    private readonly List<byte> _serialInputBuffer = new List<byte>();
    public static WorkstationTelleNo Workstation;
    public static ConfigurationTelleNo Config;
    /// <summary>
    /// Backing field for the static Model property; it is shared by every MainForm instance.
    /// </summary>
    private static string model;

    // Serial link settings (set by the Serial port dialog and the command line).
    public static string SerialComPort, SerialComPortBaudRt, SerialComPortParity, SerialComPortHS, SerialComPortStopBits, SerialComPortDataBits;
    public static int vid = 0x0613, pid;
    public static string LPTPortName;
    public static bool RemovePreamble;
    private string fileNameString;
    private string convertedPrnFile;
    private bool SerialComPortEnabled;
    private int KillPrint, NetwrkErr;
    // BOHA! WS_T2 mechanism select prefix sent ahead of a command.
    private readonly byte[] SendMech = { 5, 0x65 };

    // Docking board packets and counters.
    private byte[] Data2Send = new byte[AppDefaults.DataBufferLength];
    private byte[] GetUsbData = new byte[AppDefaults.DataBufferLength];
    private byte[] Datareturn = new byte[AppDefaults.DataBufferLength];
    private int TransferSent, ReceiveSent, ProgDevice, GetSwVersion, CountPacket;
    private byte calval;

    // File transfer progress.
    private int ProgressStatus, progressBarVal, totalbytesrd, filelen, progressPercent, serialPort3RecBytesThres;
    private bool PortRead;

    public enum Comm { USB, Serial, Network, LPTx }

    public struct NetWrkRecieve
    {
        public int nmbItems;
        public byte[] RtnItems;
    }

    private enum OutputViewType { TextBox, DataGrid }

    private enum FormActions { AddItemToListBox, ScrollToBottomOfListBox, EnableCmdSendandReceiveViaBulkTransfers }

    /// <summary>
    /// Has the same (action, text) signature as AccessForm, whose action strings are FormActions
    /// member names.
    /// </summary>
    private delegate void MarshalToForm(string action, string text);

    private delegate void SendToDeviceDelegate(WinUsbCommunications.SafeWinUsbHandle winUsbHandle, WinUsbCommunications.DeviceInfo deviceInfo,
        uint bytesToWrite, ref byte[] dataBuffer, ref uint bytesWritten, ref bool success);

    private delegate void ReceiveFromDeviceDelegate(WinUsbCommunications.SafeWinUsbHandle winUsbHandle, WinUsbCommunications.DeviceInfo deviceInfo,
        uint bytesToRead, ref byte[] dataBuffer, ref uint bytesRead, ref bool success);

    /// <summary>
    /// Command bytes of the USB-PD docking board; the board echoes the command in reply[0].
    /// </summary>
    private enum DataCommands : byte
    {
        GetButtonStatus = 0x81,
        ReadStatus = 0x82,
        ReadUsbPdResetVer = 0x83,
        ReadUsbPdBLVer = 0x84,
        BootLoadStart = 0x03,
        BootLoadSendDatalo = 0x04,
        BootLoadComplete = 0x05
    }

    /// <summary>
    /// WinUSB device speeds (WinUsb_QueryDeviceInformation DEVICE_SPEED).
    /// </summary>
    private enum DeviceSpeed : byte { Low = 1, High = 3 }

    /// <summary>
    /// The Win32_PnPEntity properties listed when the docking board is found.
    /// </summary>
    private enum WmiDeviceProperties { Name, Caption, Description, Manufacturer, PNPDeviceID, DeviceID, ClassGuid }

    private delegate void ProgBarEventHandler(object source, ProgBarEventArgs e);

    private class ProgBarEventArgs : EventArgs { }

    /// <summary>
    /// Raises ProgressChanged each time NewVal is set, so the progress bar follows a transfer.
    /// </summary>
    private class ProgressReporter
    {
        public event ProgBarEventHandler ProgressChanged;

        /// <summary>
        /// The assigned value is not stored, and ProgBarEventArgs carries no data, so handlers must
        /// read the progress from elsewhere.
        /// </summary>
        public int NewVal
        {
            set { ProgressChanged?.Invoke(this, new ProgBarEventArgs()); }
        }
    }

    private IContainer components;
    private MenuStrip mainMenuStrip;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem SaveOutputToolStripMenuItem;
    private ToolStripMenuItem portToolStripMenuItem;
    private ToolStripMenuItem helpToolStripMenuItem;
    private ToolStripMenuItem NetworkToolStripMenuItem;
    private ToolStripMenuItem LockValueToolStripMenuItem;
    private ToolStripMenuItem programmersToolStripMenuItem;
    private ToolStripMenuItem aboutToolStripMenuItem;
    private OpenFileDialog openFileDialog1;
    private ToolStripMenuItem UsbToolStripMenuItem;
    private ToolStripMenuItem SerialToolStripMenuItem;
    private TabControl MainTabControl;
    private GroupBox PrintGroupBox;
    private Button SendPrnButton;
    private Button SelectPRN;
    private TextBox SelectFileTextBox;
    private TabPage Downloader;
    private TabPage FileTransfer;
    private TabPage PrinterConfig;
    private RadioButton BothMechsRadioButton;
    private RadioButton RightMechRadioButton;
    private RadioButton LeftMechRadioButton;
    private GroupBox CommandGroupBox;
    private TabPage USBViewPort;
    private Button GetPortsButton;
    private TextBox UsbVewPortTextBox;
    private GroupBox PrinterConfigGroupBox;
    private Button ConfigVerifyButton;
    private Button ConfigEditButton;
    private Button ConfigReadButton;
    private Button ConfigSaveButton;
    private Button OpenConfigButton;
    private Button SelectScriptButton;
    private TextBox CommandTextBox;
    private Button CommandButton;
    private GroupBox PrinterFwDownloadGroupBox;
    private Button AbortDownloadButton;
    private Button DownloadButton;
    private Button getFileDLbutton;
    private TextBox FwSelectTextBox;
    private GroupBox PrinterInfoGroupBox;
    private Button GetPrinterInfoButton;
    private TextBox BootLoaderTextBox;
    private TextBox FlashIdTextBox;
    private TextBox FirmwareRevTextBox;
    private Label FirmwareRevLabel;
    private Label FlashIdLabel;
    private Label BootLoaderLabel;
    public GroupBox MechOptionsGroupBox;
    private GroupBox PrintJobCntrlsGroupBox;
    private NumericUpDown DelayNumericUpDown;
    private NumericUpDown LabelCountNumericUpDown;
    private Label DelayLabel;
    private Label LabelCountLabel;
    private SerialPort serialPort2;
    private NumericUpDown RepeatCountNumericUpDown;
    private Label RepeatCountLabel;
    private RichTextBox PrintConfigTextBox;
    private Button ConfigWriteButton;
    private CheckBox TranscriptCheckBox;
    private Button GetFiles;
    private ListBox FileslistBox;
    public SerialPort serialPort3;
    private Label label9;
    private Button FreeSpacebutton;
    private Button ROMtoFilebutton;
    private Button ReadSavebutton;
    private Button ResetPrinterbutton;
    private Button DeleteAllbutton;
    private Button DeleteFilebutton;
    private Label FileTransferStatusLabel;
    public ProgressBar FileTransferProgressBar;
    public System.Windows.Forms.Timer timer1;
    public TabPage TicketPrint;
    public TextBox MainRespTextBox;
    private Button KillPrt;
    private CheckBox RemovePreambleCheckBox;
    private ToolStripMenuItem helpTopicsToolStripMenuItem;
    private ToolStripMenuItem lPTxToolStripMenuItem;
    private CheckBox AsciicheckBox;
    public SerialPort serialPort;
    private GroupBox SerialBaudRateGroupBox;
    private RadioButton radioButton_460;
    private RadioButton radioButton_115;
    private RadioButton radioButton_230;
    private RadioButton radioButton_38k;
    private RadioButton radioButton_19k;
    private GroupBox DockingBoardGroupBox;
    private ListBox LstResults;
    private Button CmdFindDevice;
    private Button PowerButtonIndicator;
    private Button CancelPrintButtonIndicator;
    private Button InfoButtonIndicator;
    private CheckBox BT_Paired;
    private CheckBox EthernetBridgeResetCheckBox;
    private CheckBox DockingBoardOnOff_CB;
    private CheckBox UsbPdResetCheckBox;
    private CheckBox ExtUsbPortEnableCheckBox;
    private CheckBox WifiCheckBox;
    private CheckBox SysStatus;
    private Button EthernetBridgeReset_button;
    private Button UsbPdReset_button;
    private Button ExtUsbPortEnable_button;
    private Button WifiLed_button;
    private Button SysStatusLed_button;
    private Button BtPairedLed_button;
    private Button DockingBoardOnOff_button;
    private System.Windows.Forms.Timer UsbPdTimer;
    private Label SwVersionLabel;
    private Button SwVerbutton;
    private GroupBox FwDownloadGroupBox;
    private TextBox HexFileTextBox;
    private Button SelectHexFileButton;
    private Button BootloaderVersionButton;
    private Button HexDownloadButton;
    private Button EraseButton;
    private Button Command07Button;
    private Label BootloaderVersionLabel;
    private Label ProgressLabel;
    private ProgressBar HexDownloadProgressBar;
    private Label DLProgress;
    private TextBox textBox8;
    private Label PushTwiceLabel;
    private TabPage RTCPage;
    private Label CalValueLabel;
    private Button SendCal;
    private Button RTCGetbutton;
    private Button RTCSetbutton;
    private GroupBox CalibrationGroupBox;
    private GroupBox RtcCmndGroupBox;
    private TextBox CalValueTextBox;
    private TextBox MeasFrq;
    private Label MeasuredFreqLabel;
    private TextBox RtcOutputTextBox;
    private GroupBox CopiesGroupBox;
    private Panel TicketPrintTabPanel;
    private Panel ConfigPanel;
    private Panel RtcPanel;
    public DalriZo.User_Controls.TelleNoStatusStrip MainStatusStrip;
    private Panel MainPanel;
    private Label CommandLabel;
    private Label ResponseLabel;
    private ToolStripMenuItem settingsToolStripMenuItem;
    private ToolStripMenuItem editSettingsToolStripMenuItem;
    private CheckBox PrinterStatusCheckBox;
    private ToolTip MainToolTip;
    private ToolStripMenuItem openLogFileToolStripMenuItem;
    private ToolStripMenuItem GotoConfigFolderToolStripMenuItem;
    private Panel UsbViewPanel;
    private Button ListUsbDevicesButton;
    private ListBox DeviceListBox;
    private Label DeviceListStatusLabel;
    private Label SelectDeviceLabel;
    private ToolStripMenuItem ConfigUSBHardwareIDToolStripMenuItem;
    private DataGridView verifyGridView;
    private RadioButton radioButton_57k;
    public SerialPort serialPort1;
    //**********************************************************************************
    //Object  : Main application form
    //Purpose : This form is designed to provide printer configuration access to
    //          printers.
    //===================================================================
    public MainForm() : this(ConfigurationTelleNo.DefaultUser, null) { }
    /// <summary>
    /// The order of calls matters: ValidateUserPassword sets CurrentUserRole and _launchSales,
    /// ApplyUserPermissions reads CurrentUserRole, and all three need Config loaded first. Message
    /// suppression is copied from Config last, so PrintConfigSettings in MainForm_Load sees it.
    /// </summary>
    public MainForm(string userName, string userPassword, string initialFirmwareFile = null)
    {
        InitializeComponent();

        // Register the legacy COM-port controls with SerialHost first.
        SerialHost.RegisterLegacyPorts(serialPort, serialPort1, serialPort2, serialPort3);

        ServiceManager.Initialize();

        // Workstation and Config are read from WorkstationTelleNo only after
        // ConfigurationTelleNo.Initialize, and the role and permission steps below depend on
        // Config.
        ConfigurationTelleNo.Initialize();
        Workstation = WorkstationTelleNo.Instance;
        Config = WorkstationTelleNo.Instance.Config;
        // ModelChanged is static, so this handler stays attached to the event for as long as the
        // event lives, not only while this form is open.
        ModelChanged += MainForm_ModelChanged;

        SettingsChangedDict.OnSettingsChanged += SettingsChangedDict_OnCountChanged;

        UserName = userName;
        UserPassword = userPassword;
        // May show modal dialogs and save Config before the form is shown, because it runs inside
        // the constructor.
        ValidateUserPassword();
        ApplyUserPermissions();
        ApplySimulatorVisual();
        _initialFirmwareFile = ValidateInitialFirmware(initialFirmwareFile);
        CommandLineUtilities.SuppressMessages = Config.SuppressMessages;
    }

    /// <summary>
    /// Matches the action against FormActions names by exact string and ignores any other string.
    /// An exception from the list box is shown to the user and then rethrown to the caller.
    /// </summary>
    private void AccessForm(string action, string formText)
    {
        try
        {
            switch (action)
            {
                case "AddItemToListBox":
                    LstResults.Items.Add(formText);
                    break;
                case "ScrollToBottomOfListBox":
                    // Selecting the last index scrolls the list to the newest entry; with an empty
                    // list this sets -1, which clears the selection.
                    LstResults.SelectedIndex = LstResults.Items.Count - 1;
                    break;
            }
        }
        catch (Exception ex)
        {
            DisplayException(Name, ex);
            throw;
        }
    }

    /// <summary>
    /// Returns the full path only when the file exists and has a .cbt extension, in any letter
    /// case; anything else gives null. For example, a relative "fw.CBT" in the working directory
    /// comes back as its absolute path.
    /// </summary>
    private static string ValidateInitialFirmware(string path)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            // GetFullPath resolves a relative path against the current directory and throws on a
            // malformed path; the catch below turns that into null.
            string full = Path.GetFullPath(path);
            if (!File.Exists(full))
            {
                return null;
            }
            if (!string.Equals(Path.GetExtension(full), ".cbt", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return full;
        }
        catch
        {
            return null;
        }
    }
    /// <summary>
    /// Any exception from reading Config, including Config not yet being set, counts as false.
    /// </summary>
    private static bool IsForceSalesEnabled()
    {
        try
        {
            if (Config.ForceSalesPreview) return true;
        }
        catch { }

        return false;
    }

    /// <summary>
    /// Writes to the console only; CommandLineUtilities.SuppressMessages is copied from Config in
    /// the constructor.
    /// </summary>
    private static void PrintConfigSettings()
    {
        if (!CommandLineUtilities.SuppressMessages)
        {
            Console.WriteLine($@"Printer Name   : {Config.PrinterName}");
            Console.WriteLine($@"Comm Interface : {Config.CommInterface}");
        }

    }
    /// <summary>
    /// Builds a modal dialog in code so the message can use a larger font than MessageBox allows;
    /// the OK button's DialogResult closes it.
    /// </summary>
    private void ShowLargeTextMessage(string message, string title)
    {
        var dlg = new Form
        {
            Width = 550,
            Height = 200,
            Text = title,
            StartPosition = FormStartPosition.CenterScreen
        };

        var label = new Label
        {
            Text = message,
            Dock = DockStyle.Fill,
            Font = new Font("Segoe UI", 14, FontStyle.Regular),
            TextAlign = ContentAlignment.MiddleCenter
        };

        var button = new Button
        {
            Text = "OK",
            DialogResult = DialogResult.OK,
            Dock = DockStyle.Bottom,
            Height = 40

        };

        // The label is added first, so it sits at the front of the z-order; docking lays out the
        // bottom-docked button first, and the filled label takes the space left above it.
        dlg.Controls.Add(label);
        dlg.Controls.Add(button);
        // AcceptButton lets Enter close the dialog as OK.
        dlg.AcceptButton = button;

        dlg.ShowDialog();  // Modal dialog
        dlg.Dispose();
        label.Font.Dispose();
    }
    /// <summary>
    /// Works out the logged-in role. It tries an exact name and password match first, then the
    /// Engineering password, and persists a changed role. It shows a one-time welcome, then sets
    /// CurrentUserRole, the window title and the sales launch flag. If Config.UserRoles is null,
    /// every lookup gives null.
    /// </summary>
    private void ValidateUserPassword()
    {
        // Find user with matching password
        var matchedUser = Config.UserRoles?.FirstOrDefault(role =>
            role.RoleName == UserName &&
            role.Password == UserPassword);

        // Otherwise accept the password if it matches the Engineering role
        if (matchedUser == null)
        {
            // A role name that doesn't match still logs in if the password is Engineering's, and
            // the role becomes Engineering. For example, UserName "Sales" with the Engineering
            // password ends with LastLoggedRole "Engineering".
            matchedUser = Config.UserRoles?.FirstOrDefault(role =>
                role.RoleName == "Engineering" &&
                role.Password == UserPassword);
        }
        // Validate
        if (matchedUser == null && !string.IsNullOrEmpty(UserPassword))
        {
            // Reached only when nothing matched and a password was given. An empty password with
            // no match keeps whatever LastLoggedRole was saved before.
            MessageBox.Show($@"Invalid Password Entered for {UserName} User!");

            // Revert and save dirty state
            Config.LastLoggedRole = ConfigurationTelleNo.DefaultUser;
            Config.WelcomeMessageShown = false;
            Config.Save();
        }
        else if (matchedUser != null && Config.LastLoggedRole != matchedUser.RoleName)
        {

            // Saves only when the role differs, so repeat logins with the same role don't rewrite
            // the file. Clearing WelcomeMessageShown makes the new role get its welcome below.
            Config.LastLoggedRole = matchedUser.RoleName;
            Config.WelcomeMessageShown = false;
            Config.Save(); // Persist to disk
        }

        // Show welcome only once if role is unchanged and not already shown which is not forced sales
        if (!Config.WelcomeMessageShown && !IsForceSalesEnabled())
        {
            // The welcome is skipped while a forced sales preview is on, so WelcomeMessageShown
            // stays false until a normal start.
            ShowLargeTextMessage($"TelleNo is now configured for the {Config.LastLoggedRole} role. Welcome!", "Role Based Access Control (RBAC)");

            Config.WelcomeMessageShown = true;

            Config.Save();
        }
        if (IsForceSalesEnabled())
        {
            // This override changes only the in-memory role; it comes after the saves above, so it
            // is not written by this method.
            Config.LastLoggedRole = "Sales";
        }
        // Set current user role for runtime gating
        CurrentUserRole = Config.UserRoles?.FirstOrDefault(role => role.RoleName == Config.LastLoggedRole);

        // CurrentUserRole, set just above, is null when no role is named LastLoggedRole;
        // ApplyUserPermissions treats that as the restricted case.
        Text = "TRANSACT TOOL SET - " + Config.LastLoggedRole;
        if (CurrentUserRole != null && CurrentUserRole.RoleName != null
            && CurrentUserRole.RoleName.Equals("Sales", StringComparison.OrdinalIgnoreCase))
        {
            // Compared ignoring case, so a role named "sales" also launches the sales dialog.
            _launchSales = true;
            return;
        }
        // Reached under a forced preview only when the lookup found no Sales role, for example
        // when no entry in UserRoles is named "Sales".
        if (IsForceSalesEnabled())
        {
            Config.LastLoggedRole = "Sales";
            _launchSales = true;
            return;
        }
    }

    /// <summary>
    /// Acts only when no role was resolved. It removes the RTC and file transfer tabs and the
    /// USB-PD tab, and hides two menu items; a resolved role of any kind keeps everything.
    /// </summary>
    private void ApplyUserPermissions()
    {
        if (CurrentUserRole == null)
        {
            MainTabControl.TabPages.Remove(RTCPage);
            MainTabControl.TabPages.Remove(FileTransfer);

            // Simple and safe removal by title
            foreach (TabPage tab in MainTabControl.TabPages)
            {
                // Matched by its visible title rather than by a field. The break stops the loop
                // right after the removal, so at most one USB-PD tab goes.
                if (tab.Text == "USB-PD")
                {
                    MainTabControl.TabPages.Remove(tab);
                    break; // Exit loop after removal
                }
            }

            // Hide the Configure USB HardWare ID and Lock Setting menu item
            ConfigUSBHardwareIDToolStripMenuItem.Visible = false;
            LockValueToolStripMenuItem.Visible = false;
        }
    }
    /// <summary>
    /// Runs from base.OnLoad before OnLoad checks _launchSales, so this setup also happens for the
    /// Sales role.
    /// </summary>
    private void MainForm_Load(object sender, EventArgs e)
    {
        var mvf = new ConfigVerifyMapOptFile();  //validate config setting files

        // Always re-register so that a release build in production always
        // reflects the descriptors in THIS binary (upgrade path).
        Config.UsbDeviceDescriptors.RegisterDescriptorsConfig();


        UpdateMainFormOptions();
        Startup();
        RequestToSendDataViaBulkTransfer(Data2Send);
        // Under a forced sales preview, no printer link is opened here and the port menu gets no
        // check mark.
        if (!Config.ForceSalesPreview)
        {
            UpdateCommunicationInterface(true);
        }
        // The Role Manager and Simulation Mode items exist only when the installer script file is
        // present.
        if (ConfigAppForm.IsInstallerScriptFileExist())
        {
            var roleManagerMenuItem = new ToolStripMenuItem("Role Manager");
            roleManagerMenuItem.Click += RoleManager_Click;
            mainMenuStrip.Items.Add(roleManagerMenuItem);

            var simModeItem = new ToolStripMenuItem("Simulation Mode")
            {
                CheckOnClick = true,
                Checked = Config.SimulatorModeEnabled
            };
            simModeItem.Click += SimulatorModeToolStripMenuItem_Click;
            // Finds the top-level item whose text is exactly "Settings"; if none exists, the
            // simulation item becomes a top-level menu entry.
            var settingsItem = mainMenuStrip.Items.OfType<ToolStripMenuItem>().FirstOrDefault(mi => mi.Text == "Settings");
            if (settingsItem != null)
            {
                settingsItem.DropDownItems.Add(simModeItem);
            }
            else
            {
                mainMenuStrip.Items.Add(simModeItem);
            }
        }
        UpdateDelayEnabledState();
        // Attached after the initial enable state is set, so loading the form doesn't go through
        // the value-clamping handler.
        LabelCountNumericUpDown.ValueChanged += LabelCountNumericUpDown_ValueChanged;
        MainStatusStrip.ResetMapFileStatusLabel();
        MainStatusStrip.ResetDirtyData();
        // The serial DataReceived handlers are attached at load, not in the constructor, so no
        // serial data is handled before the form loads.
        serialPort1.DataReceived += SerialPort1_DataReceived;
        serialPort2.DataReceived += SerialPort2_DataReceived;
        serialPort3.DataReceived += SerialPort3_DataReceived;
        verifyGridView.AutoGenerateColumns = true;
        UpdateVerifyButtonState();
        ShowOutputView(OutputViewType.TextBox);
        PrintConfigSettings();

    }
    protected override void OnLoad(EventArgs e)
    {
        // Raises Load, so MainForm_Load has already run when the code below executes.
        base.OnLoad(e);

        // Hide immediately during load to avoid flash
        if (_launchSales)
        {
            // Keep main form hidden while the sales popup is active.
            Opacity = 0;
            ShowInTaskbar = false;

            // Show the sales dialog as your "startup screen"
            using (var salesForm = new SalesFirmwareDownloadForm(_initialFirmwareFile))
            {
                salesForm.StartPosition = FormStartPosition.CenterScreen;
                // ShowDialog blocks until the sales dialog closes. Close then ends MainForm, and
                // with it the program's main window, without ever showing it.
                salesForm.ShowDialog(this); // modal
            }

            // After download flow completes, close MainForm entirely
            Close();
            return;
        }

        // Normal mode → show form in taskbar immediately
        Opacity = 1;
        // Restores visibility for every role other than Sales.
        ShowInTaskbar = true;
    }
    private void LabelCountNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
        // Clamps values below 1 up to 1. Setting Value raises ValueChanged again, and that second
        // run finds 1 and only updates the delay state.
        if (LabelCountNumericUpDown.Value < 1)
        {
            // Reset to minimum value
            LabelCountNumericUpDown.Value = decimal.One;
        }
        UpdateDelayEnabledState();
    }
    /// <summary>
    /// The delay between labels applies only when more than one label is printed; a count of 1
    /// disables it.
    /// </summary>
    private void UpdateDelayEnabledState()
    {
        if (LabelCountNumericUpDown.Value > 1)
        {
            DelayNumericUpDown.Enabled = true;
        }
        else
        {
            DelayNumericUpDown.Enabled = false;
        }
    }
    private void RoleManager_Click(object sender, EventArgs e)
    {
        var roleManager = new RoleManagerForm();
        roleManager.ShowDialog();
        roleManager.Dispose();
    }
    /// <summary>
    /// Dirty whenever at least one changed setting is recorded.
    /// </summary>
    private void SettingsChangedDict_OnCountChanged(object sender, EventArgs e)
    {
        MainStatusStrip.DirtyData = !SettingsChangedDict.IsEmpty();
    }

    private void UpdatePrnDataString(string dmoFilePath)
    {
        var convert = new DmoConverter();
        // Matching ignores case and finds ".dmo" anywhere in the path, not only at the end; any
        // other file leaves convertedPrnFile empty.
        if (dmoFilePath.ToLower().IndexOf(".dmo") != -1)         //if dmo file, convert to data
        {
            // CopyFile's return value becomes the data to send; DMOtoPRN is then run on the same
            // source file.
            convertedPrnFile = convert.CopyFile(dmoFilePath);       //get extracted data from dmo file
            convert.DMOtoPRN(dmoFilePath);
        }
        else
        {
            convertedPrnFile = string.Empty;            //invalid file type
        }
    }
    /// <summary>
    /// Runs on every Model change, since Model's setter raises ModelChanged only when the value
    /// differs.
    /// </summary>
    private void MainForm_ModelChanged(object sender, EventArgs e)
    {
        MainStatusStrip.ModelName = Model;
    }
    public string MapFileNameStatus
    {
        get => mapFileName;
        // Stores the name and mirrors it to the status strip, so both always show the same map
        // file.
        set
        {
            mapFileName = value;
            MainStatusStrip.StatusMapFile = value;
        }
    }
    public static string Model
    {
        get => model;
        set
        {
            // Setting the same value again raises no event; the first set from null to any string
            // does raise it.
            if (model != value)
            {
                model = value;
                OnModelChanged(EventArgs.Empty);
            }
        }
    }
    public UserRole CurrentUserRole { get; private set; }
    public static event EventHandler ModelChanged;
    /// <summary>
    /// Opens the link named by Config.CommInterface. The name must equal "Network", "USB", "Serial"
    /// or "LPTx" exactly; any other value only shows an error. Any interface other than USB also
    /// uninstalls the USB filter, if one was created.
    /// </summary>
    private void UpdateCommunicationInterface(bool newConfigData = false)
    {
        // Checks the matching Port submenu item. Other items are not unchecked here, and
        // CommandButton_Click uses these check marks to pick the link.
        CheckMenuItemByText(portToolStripMenuItem, Config.CommInterface);
        switch (Config.CommInterface)
        {
            case "Network":
                InitializeNetworkInterface();
                break;
            case "USB":
                InitializeUsbInterface(newConfigData, false);
                break;
            case "Serial":
                InitializeSerialInterface(newConfigData);
                break;
            case "LPTx":
                InitializeLptInterface();
                break;
            default:
                MessageBox.Show(@"Comm Interface is not set", @"User Settings Error",
                    MessageBoxButtons.OK);
                break;
        }
        if (!Config.CommInterface.Equals(@"USB"))
        {
            if (UsbFilter.IsInstantiated)
            {
                UsbFilter.Instance.UninstallUsbFilter();
            }
        }

    }
    /// <summary>
    /// Checks the first drop-down item whose text equals searchText, comparing case-sensitively.
    /// Separators and other non-menu items are skipped by the type test; with no match, nothing
    /// changes.
    /// </summary>
    private void CheckMenuItemByText(ToolStripMenuItem parentMenuItem, string searchText)
    {
        foreach (object item in parentMenuItem.DropDownItems)
        {
            if (item is ToolStripMenuItem menuItem && menuItem.Text.Equals(searchText))
            {
                menuItem.Checked = true;
                break;
            }
        }
    }
    /// <summary>
    /// Builds the command bytes from CommandTextBox and writes them to the log. It then sends them
    /// on each link whose port menu item is checked, shows any reply in hex or ASCII, and finally
    /// records whether the command text differs from the saved one. It is async void, so exceptions
    /// after the await are not returned to any caller.
    /// </summary>
    private async void CommandButton_Click(object sender, EventArgs e)
    {
        if (!TranscriptCheckBox.Checked)    //means transcript, list command sent and response recieved transactions
        {
            MainRespTextBox.Clear();     // replaces no preamble
        }
        // GetCmdValues turns the typed text into CMDval bytes; if nothing parses, CMDval is empty
        // and the else branch below substitutes 0x0A 0x0D.
        var parseCmdObj = new ParseCmd { CommandString = CommandTextBox.Text };   //create parse object
        parseCmdObj.GetCmdValues();         //parse command string

        BohaConfig = false;
        MainRespTextBox.Text += $"Command Sent to Printers:\t{CommandTextBox.Text,5} {Environment.NewLine}";
        var commandBytes = parseCmdObj.CMDval;
        if (commandBytes.Length != 0)     // valid command values                     
        {
            // Each byte is shown as two hex digits in a padded column, e.g. bytes 1B 40 appear as
            // "1Bh" then "   40h".
            MainRespTextBox.Text += $"Command In Hex:\t{commandBytes[0].ToString("X2"),20}h";
            for (int i = 1; i < commandBytes.Length; i++)
                MainRespTextBox.Text += $@"{commandBytes[i].ToString("X2"),5}h";
            MainRespTextBox.Text += $@"{Environment.NewLine}";
        }
        else
        {
            MainRespTextBox.Text += "Command In Hex:\t0x0A\t 0x0D";
            MainRespTextBox.Text += $@"{Environment.NewLine}";
            commandBytes = new byte[] { 0x0A, 0x0D };
        }
        #region -----NEW USB COMMAND INTERFACE COMMENT-OUT--------------------------
        // The USB, network and serial blocks are separate ifs, each keyed on its own menu item's
        // check mark.
        if (UsbToolStripMenuItem.Checked)                   //USB port selected
        {
            var usb2Print = new Print2USB();

            // For BOHAWST2, SendMech goes out ahead of every command; if that send fails, nothing
            // else is sent.
            if (Model == Printers.BOHAWST2.ToString())       //T720 direct unit needs mech select string
            {
                if (usb2Print.SendUsbData(SendMech) == false)  // Send to both mechs
                {
                    MessageBox.Show(@"Send USB Data failed", "Send Command Data",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            // An empty text box sends 0x0A 0x0D even if the parse above produced bytes.
            if (string.IsNullOrEmpty(CommandTextBox.Text))
            {
                commandBytes = new byte[] { 0x0A, 0x0D };                            //no cmd sent
                if (usb2Print.SendUsbData(commandBytes) == false)
                {
                    MessageBox.Show(@"Send USB Data failed", "Send Command Data",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            else
            {
                if (usb2Print.SendUsbData(commandBytes) == false)
                {
                    MessageBox.Show(@"Send USB Data failed", "Send Command Data",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            byte[] readUsbdata;
            // BOHA - T720 sends 010B 025F 000D in response for Get Info Raw Data cmd ie. "?V)<"
            await Task.Delay(20);
            // After a 20 ms wait, a reply shorter than 2 bytes from one of these four models
            // triggers a read, a resend of the command and further reads. Other models, or longer
            // replies, use the first buffer as it stands.
            if (usb2Print.UsbReceivedByteCount < 2 &&
                (Model == Printers.TR80.ToString() ||
                 Model == Printers.M9000V2.ToString() ||
                 Model == Printers.M9000V3.ToString() ||
                 Model == Printers.BOHAWST2.ToString()))
            {
                usb2Print.ReadUsbData();
                usb2Print.SendUsbData(commandBytes);
                readUsbdata = new byte[usb2Print.UsbReceivedByteCount];
                int j = 0;
                // Six rounds: each copies the latest packet in at offset j, moves j past it, reads
                // again and grows the array by the new packet's size.
                for (int i = 0; i <= 5; i++)
                {
                    for (int u = 0; u < usb2Print.UsbReceivedByteCount; u++)
                        readUsbdata[j + u] = usb2Print.UsbReceiveDataBuffer[u];
                    j = j + usb2Print.UsbReceivedByteCount;
                    usb2Print.ReadUsbData();
                    Array.Resize(ref readUsbdata, readUsbdata.Length + usb2Print.UsbReceivedByteCount);
                }
            }
            else
            {
                // Copies only UsbReceivedByteCount bytes; a count of 0 gives an empty reply and
                // only the heading is printed.
                readUsbdata = new byte[usb2Print.UsbReceivedByteCount];
                for (int i = 0; i < usb2Print.UsbReceivedByteCount; i++)
                    readUsbdata[i] = usb2Print.UsbReceiveDataBuffer[i];     //get response from unit
            }
            MainRespTextBox.Text += $@"Response from Unit: {Environment.NewLine}";

            for (int i = 0; i < readUsbdata.Length; i++)
            {
                if (AsciicheckBox.Checked)
                {
                    // Bytes 0 to 32, control codes and the space, appear as "." in ASCII mode;
                    // higher bytes are cast straight to char.
                    if (readUsbdata[i] <= 32)
                        MainRespTextBox.Text += $@".";
                    else
                        MainRespTextBox.Text += $@"{Convert.ToChar(readUsbdata[i])}";
                }
                else
                    MainRespTextBox.Text += $@"{readUsbdata[i].ToString("X2"),5}h";
            }
            MainRespTextBox.Text += $@"{Environment.NewLine}";
        }
        #endregion COMMENT OUT
        #region -----NEW NETWORK COMMUNICATION INTERFACE COMMMENT OUT---------------------------
        if (NetworkToolStripMenuItem.Checked)               //Network port selected
        {
            // Sends to IPAddrText and waits for the reply; nmbItems gives how many leading bytes
            // of RtnItems to show, first as 0x-prefixed hex and then as characters.
            var nxtReceived = NetworkComm.NetworkListener(IPAddrText, commandBytes, "write", false);
            MainRespTextBox.Text += $@"Response from Unit: {Environment.NewLine}";
            for (int i = 0; i < nxtReceived.nmbItems; i++)     //number of bytes recieved
                MainRespTextBox.Text += $@"0x{nxtReceived.RtnItems[i].ToString("X2")}    ";

            for (int i = 0; i < nxtReceived.nmbItems; i++)     //number of bytes recieved
                MainRespTextBox.Text += $@"{((char)nxtReceived.RtnItems[i])}";     //print ascii characters

            MainRespTextBox.Text += $@"{Environment.NewLine}";
        }
        #endregion COMMENT OUT
        if (SerialToolStripMenuItem.Checked)
        {
            // Only writes the command; this handler reads no serial reply and prints just the
            // heading.
            Serial1Write(commandBytes, commandBytes.Length);
            MainRespTextBox.Text += $@"Response from Printer:{Environment.NewLine}";

        }

        // Compared with the saved Config.CommandText, so typing back the saved command removes the
        // entry and can clear the dirty flag.
        if (!CommandTextBox.Text.Equals(Config.CommandText)) { AddChangedDictionary("Command", CommandTextBox.Text); }
        else { RemoveFromChangedDictionary("Command"); }
    }
}
