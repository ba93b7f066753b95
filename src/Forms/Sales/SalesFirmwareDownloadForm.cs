/*
 * Hosts two tabs that share one configuration object. The firmware tab lists serial ports found
 * through WMI and SerialPort, turns the chosen endpoint's text into a model key, and checks the
 * firmware file name against the prefixes allowed for that key. It then reads three identity
 * replies from the printer, and only after that runs FlashProcessor. The validation tab streams a
 * file to a COM port in copies, converting a .dmo file first, and queries printer status by hand
 * or on a timer. Endpoint selections are copied into MainForm's static fields and into the
 * validation tab, where a model change forces reconfirmation; hotplug messages are debounced by a
 * timer created in Load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using DalriZo.Common;
using DalriZo.Configuration;
using DalriZo.RBAC_PV.PrintingValidation.Contracts;
using DalriZo.RBAC_PV.PrintingValidation.Models;
using DalriZo.RBAC_PV.PrintingValidation.Services;
using DalriZo.User_Controls;
using DalriZo.Utilities;
using DalriZo.Workstation;
using DalriZo.Forms.Sales;
namespace DalriZo.Forms.Sales
{
    public class SalesFirmwareDownloadForm : Form
    {
        /// <summary>
        /// Windows device-change message. WndProc wakes the debounce timer only for the arrival and
        /// remove-complete event codes below; other device events pass straight through.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// Maps a (VID, PID) pair of four-digit hex strings to a short model token. TupleComparer
        /// makes both parts case-insensitive, so "0a1b" and "0A1B" find the same entry.
        /// BuildSerialPortItemsStructured uses the token as the endpoint text prefix and as
        /// EndpointItem.Model. ResolveSelectedModelFromText uses it only when the text has no
        /// separator. More than one pair can map to the same token.
        /// </summary>
        private static readonly Dictionary<Tuple<string, string>, string> KnownUsbPrinters =
    new Dictionary<Tuple<string, string>, string>(TupleComparer.OrdinalIgnoreCase)
    {
        // VID:PID      ->  Friendly model
        { Tuple.Create("0613", "0961"), "EDGE" },
        { Tuple.Create("0613", "1051"), "PLUS" },
        { Tuple.Create("0613", "6001"), "E950" },
        { Tuple.Create("0613", "9900"), "BHS2" },
        { Tuple.Create("0613", "9000"), "M9Kn" },
        { Tuple.Create("0613", "8880"), "T888" },          // put specific before generic MK3
        { Tuple.Create("0613", "8881"), "TR80" },          // put specific before generic MK3
        { Tuple.Create("0403", "6001"), "E950" }           // FTDI, 
    };
        /// <summary>
        /// Keyed by the string form of Printers members, which is what
        /// CanonicalModelFromEndpointText returns for recognised models. NameMatchesModelTokenSets
        /// accepts a firmware file whose upper-cased name without extension starts with any token
        /// in any set. A key absent from this table places no constraint on the name. A one-letter
        /// token such as "E" accepts every name that starts with E.
        /// </summary>
        private static readonly Dictionary<string, string[][]> FirmwareNameTokenSetsByModel = new Dictionary<string, string[][]>(StringComparer.OrdinalIgnoreCase)
        {
            { Printers.EDGE.ToString(),        new[]{ new[]{ "EDGE" }, new[]{ "E" } } },
            { Printers.EDGEPLUS.ToString(),    new[]{ new[]{ "PLUS" }, new[]{ "R"  } } },
            { Printers.BOHAWST2.ToString(),    new[]{ new[]{ "BHS2" }, new[]{ "BOHA" } } },
            { Printers.TR80.ToString(),        new[]{ new[]{ "TR80" }, new[]{ "P"    } } },
            { Printers.M950.ToString(),        new[]{ new[]{ "E950" }, new[]{ "IUU","IUN","V","S","U","W","H" } } },
            { Printers.M9000V1.ToString(),     new[]{ new[]{ "M9K1" }, new[]{ "PE","V1" } } },
            { Printers.M9000V2.ToString(),     new[]{ new[]{ "M9K2" }, new[]{ "PE","V2" } } },
            { Printers.M9000V3.ToString(),     new[]{ new[]{ "M9K3" }, new[]{ "PE","V3" } } }
        };

        /// <summary>
        /// Holds the three texts decoded by GetPrinterInfoAsync. IsPrinterInfoAvailable requires
        /// all three to contain a letter or digit before a download may proceed.
        /// </summary>
        public class PrinterInfo
        {
            public string FirmwareVersion { get; set; }
            public string BootVersion { get; set; }
            public string FlashId { get; set; }
        }

        /// <summary>
        /// Always true here, so ApplyEndpointSelectionToBoth forces a reconfirmation on the
        /// validation tab whenever the canonical model key changes.
        /// </summary>
        private static readonly bool Feature_ReconfirmOnModelKey = true;
        /// <summary>
        /// Stays false until the first Refresh. Until then OnDevicesMaybeChanged only clears the
        /// selection and nudges the user instead of rebuilding the list.
        /// </summary>
        private bool _endpointsInitialized = false;
        private bool _resizeTipShown;
        private User_Controls.FirmwareDownloaderControl firmwareDownloaderControl1;
        private User_Controls.PrintValidationControl printValidationControl1;
        /// <summary>
        /// The list last pushed into the firmware control. It is compared with a fresh build on
        /// hotplug, so an unchanged set of devices leaves the UI alone.
        /// </summary>
        private List<User_Controls.FirmwareDownloaderControl.EndpointItem> _lastEndpointsSnapshot;
        /// <summary>
        /// Together with the timestamp below, limits the "Devices changed" warning to one every six
        /// seconds; MinValue lets the first one through.
        /// </summary>
        private static readonly TimeSpan DevicesChangedNoticeCooldown = TimeSpan.FromSeconds(6);
        private DateTime _lastDevicesChangedNoticeUtc = DateTime.MinValue;
        private readonly ConfigurationTelleNo _configTelleNo;
        private System.Windows.Forms.Timer _devChangeDebounceTimer;
        private System.Windows.Forms.Timer _statusPollTimer;

        /// <summary>
        /// Set from the constructor argument; when Load preloads a path, it is preferred over the
        /// configured firmware file.
        /// </summary>
        private readonly string _initialFirmwareFile;
        /// <summary>
        /// Cancelled by AbortRequested and replaced on each download; the flash task observes its
        /// token.
        /// </summary>
        private CancellationTokenSource _downloadCts;
        /// <summary>
        /// Replaced by RestartCts at the start of every information read.
        /// </summary>
        private CancellationTokenSource _getInfoCts;
        /// <summary>
        /// Exists only while a print job runs. CancelPrintRequested cancels it, and the print
        /// method's finally block disposes it and sets it back to null.
        /// </summary>
        private CancellationTokenSource _pvPrintCts;

        /// <summary>
        /// Last canonical model key applied to the validation tab. It starts null, so the first
        /// ApplyEndpointSelectionToBoth call counts as a change even when the key is "UNKNOWN", and
        /// it forces a reconfirmation.
        /// </summary>
        private string _lastModelKeyForPv;
        private PrinterInfo _lastPrinterInfo;
        /// <summary>
        /// Set for the length of one timer-driven status query. Ticks that fire while it awaits are
        /// skipped rather than overlapping on the port.
        /// </summary>
        private bool _statusPollInFlight;
        private bool _isBusy;
        /// <summary>
        /// These three cache the texts of the last successful read in GetPrinterInfoAsync, using
        /// "-" for a null field.
        /// </summary>
        private string _bootRev;
        private string _firmwareRev;
        private string _flashId;
        private TelleNoHelpForm _helpForm;

        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip;
        private ToolStripMenuItem fileMenu;
        private ToolStripMenuItem exitItem;
        private Label lblSelectedInterface;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem applicationConfigToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private TabPage tabPrintValidationPage;
        private TabPage tabFwDownloaderPage;
        private TabControl SalesTabControl;
        private ToolStripMenuItem userGuideToolStripMenuItem;

        /// <summary>
        /// The same readiness test that the endpoint and refresh handlers write out inline: both
        /// texts are non-blank and the file exists on disk. Callers treat "not ready" as
        /// compatible, so no mismatch warning appears until both a device and a file are chosen.
        /// </summary>
        private bool IsReadyForCompat()
        {
            return !string.IsNullOrWhiteSpace(firmwareDownloaderControl1.SelectedEndpoint) &&
                   !string.IsNullOrWhiteSpace(firmwareDownloaderControl1.SelectedFirmwarePath) &&
                   File.Exists(firmwareDownloaderControl1.SelectedFirmwarePath);
        }

        /// <summary>
        /// Builds both tab controls and wires every event handler. Setup that depends on saved
        /// values, such as the file preload and the port lists, is left to Load.
        /// </summary>
        public SalesFirmwareDownloadForm(string initialFirmwareFile = null)
        {
            // Stored before InitializeComponent because Load, not the constructor, applies it.
            _initialFirmwareFile = initialFirmwareFile;
            InitializeComponent();
            this.Size = new System.Drawing.Size(930, 530);
            this.BackColor = Color.FromArgb(200, 200, 200);
            SalesTabControl.BackColor = Color.FromArgb(245, 245, 245);
            // Index 0 is the firmware page because InitializeComponent adds tabFwDownloaderPage
            // before tabPrintValidationPage. The designer contents are cleared and replaced by the
            // control created next. Other handlers read SelectedIndex 0 and 1 with the same
            // meaning.
            var tabFw = SalesTabControl.TabPages[0];
            tabFw.Controls.Clear();
            firmwareDownloaderControl1 = new User_Controls.FirmwareDownloaderControl
            {
                Name = "firmwareDownloaderControl1",
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(215, 215, 215)
            };
            tabFw.Controls.Add(firmwareDownloaderControl1);
            firmwareDownloaderControl1.FirmwarePathChanged += (s, e) =>
            {
                // Until both a device and an existing file are chosen, the indicator is set to OK,
                // so a half-filled form shows no error.
                if (!IsReadyForCompat())
                {
                    firmwareDownloaderControl1.SetCompatibilityOk(true);
                    return;
                }
                string fail;
                // The reason text from CheckFirmwareCompatibility is passed unchanged to the
                // control's indicator.
                if (CheckFirmwareCompatibility(out fail))
                {
                    firmwareDownloaderControl1.SetCompatibilityOk(true);
                }
                else
                {
                    firmwareDownloaderControl1.SetCompatibilityOk(false, fail);
                }
            };

            firmwareDownloaderControl1.EndpointChanged += (s, e) =>
            {
                // Compatibility is rechecked first, then the selection is copied into MainForm and
                // the validation tab. The copy also happens when the check fails or nothing is
                // selected, so clearing the selection sets the validation tab's label to "Unknown
                // Printer".
                if (!string.IsNullOrWhiteSpace(firmwareDownloaderControl1.SelectedEndpoint) &&
                    !string.IsNullOrWhiteSpace(firmwareDownloaderControl1.SelectedFirmwarePath) &&
                    File.Exists(firmwareDownloaderControl1.SelectedFirmwarePath))
                {
                    string fail;
                    if (CheckFirmwareCompatibility(out fail))
                        firmwareDownloaderControl1.SetCompatibilityOk(true);
                    else
                        firmwareDownloaderControl1.SetCompatibilityOk(false, fail);
                }
                else
                {
                    firmwareDownloaderControl1.SetCompatibilityOk(true);
                }

                ApplyEndpointSelectionToBoth();
            };

            Icon = DalriZo.Properties.Resources.dorlenix_main_printer_fw_download;
            AutoScaleMode = AutoScaleMode.Dpi;
            Size = new Size(920, 575);
            _configTelleNo = WorkstationTelleNo.Instance.Config;

            firmwareDownloaderControl1.Config = _configTelleNo;

            // Attach the Enter key to the Download button
            this.AcceptButton = firmwareDownloaderControl1.AcceptBtn;

            // Materialize endpoints ONLY on Refresh
            firmwareDownloaderControl1.RefreshEndpointsRequested += (s, e) =>
            {
                // 0) If a previous endpoint was locked because it was removed,
                //    clear the lock now (this also clears the text box because
                //    ClearLockAfterRefresh sets LastAppliedEndpoint = null)
                if (firmwareDownloaderControl1.IsLocked)
                {
                    firmwareDownloaderControl1.ClearLockAfterRefresh();
                }

                // 1) Rebuild endpoints from the system NOW
                var endpoints = GetEndpointsForControl();

                // 2) Push them to the control (it will usually auto-select first)
                firmwareDownloaderControl1.SetEndpoints(endpoints);

                // 3) Update our snapshot so the dynamic watcher stays in sync
                _lastEndpointsSnapshot = endpoints;
                // Once this is true, later hotplug ticks in OnDevicesMaybeChanged compare against
                // this snapshot instead of only asking the user to press Refresh.
                _endpointsInitialized = true;

                // 4) robust post-refresh compatibility
                bool hasEndpoint = !string.IsNullOrWhiteSpace(firmwareDownloaderControl1.SelectedEndpoint);
                bool hasFile = !string.IsNullOrWhiteSpace(firmwareDownloaderControl1.SelectedFirmwarePath) &&
                               File.Exists(firmwareDownloaderControl1.SelectedFirmwarePath);

                // The outcome works out as follows. With no endpoint or no file, OK is shown. With
                // both present and a matching name, OK is shown. With both present and a mismatch,
                // the reason from CheckFirmwareCompatibility is shown.
                bool ok = false;
                string failReason = null;

                if (hasEndpoint && hasFile)
                {
                    ok = CheckFirmwareCompatibility(out failReason);
                }

                if (!hasEndpoint || !hasFile)
                    firmwareDownloaderControl1.SetCompatibilityOk(true);
                else if (ok)
                    firmwareDownloaderControl1.SetCompatibilityOk(true);
                else
                    firmwareDownloaderControl1.SetCompatibilityOk(false, failReason);

                // 5) ensure Sales model/UI aligns with freshly selected endpoint
                ApplyEndpointSelectionToBoth();
            };

            // Read Info
            firmwareDownloaderControl1.GetPrinterInfoRequested += async (s, e) =>
            {
                // This async handler returns void to the event source, so every exception is
                // caught here and turned into a log line. GetPrinterInfoAsync returns null on its
                // own failures; a null result still fills the three fields with "-" and logs a
                // failure.
                try
                {
                    var info = await GetPrinterInfoAsync();
                    firmwareDownloaderControl1.SetPrinterInfo(info?.BootVersion ?? "-", info?.FirmwareVersion ?? "-", info?.FlashId ?? "-");

                    if (IsPrinterInfoAvailable(info))
                        firmwareDownloaderControl1.AppendLog("✅ Printer information read successfully.", User_Controls.FirmwareDownloaderControl.LogLevel.Success);
                    else
                        firmwareDownloaderControl1.AppendLog("⚠ Printer information read failed.", User_Controls.FirmwareDownloaderControl.LogLevel.Error);
                }
                catch (OperationCanceledException)
                {
                    firmwareDownloaderControl1.AppendLog("⚠ Information read canceled.", User_Controls.FirmwareDownloaderControl.LogLevel.Warning);
                }
                catch (Exception ex)
                {
                    firmwareDownloaderControl1.AppendLog("⚠ Error reading printer information: " + ex.Message, User_Controls.FirmwareDownloaderControl.LogLevel.Error);
                }
            };

            // Download
            firmwareDownloaderControl1.DownloadRequested += async (s, e) =>
            {
                // A download runs in fixed order: file name check, selection copied into MainForm,
                // a preflight information read that must succeed, a fresh cancellation source, the
                // flash driven by the control, a result message, and finally the endpoint UI is
                // cleared. Each early return leaves the printer unflashed.
                string why;
                if (!CheckFirmwareCompatibility(out why))
                {
                    firmwareDownloaderControl1.AppendLog("⚠ " + why, User_Controls.FirmwareDownloaderControl.LogLevel.Error);
                    return;
                }
                // Runs before the preflight so that MainForm.Model and the serial fields match the
                // chosen endpoint when FlashProcessor is created in DownloadDelegateAsync.
                ApplyEndpointSelectionToBoth();

                // Preflight: require valid printer info before enabling the download UX
                try
                {
                    RestartCts(ref _getInfoCts);
                    var info = await GetPrinterInfoAsync();
                    firmwareDownloaderControl1.SetPrinterInfo(info?.BootVersion ?? "-", info?.FirmwareVersion ?? "-", info?.FlashId ?? "-");
                    // The preflight is a hard gate. If the firmware, bootloader or flash text
                    // lacks a letter or digit, nothing is sent to the flasher.
                    if (IsPrinterInfoAvailable(info) == false)
                    {
                        firmwareDownloaderControl1.AppendLog("⚠ Failed to read printer information. Halting the firmware download.",
                            User_Controls.FirmwareDownloaderControl.LogLevel.Error);
                        return;
                    }
                }
                catch (OperationCanceledException)
                {
                    firmwareDownloaderControl1.AppendLog("⚠ Information read canceled.", User_Controls.FirmwareDownloaderControl.LogLevel.Warning);
                    return;
                }
                catch (Exception ex)
                {
                    firmwareDownloaderControl1.AppendLog("⚠ Error reading printer information: " + ex.Message,
                        User_Controls.FirmwareDownloaderControl.LogLevel.Error);
                    return;
                }

                // The previous source is cancelled and disposed before a new one is stored, so
                // AbortRequested reaches the run that is starting now.
                _downloadCts?.Cancel();
                _downloadCts?.Dispose();
                _downloadCts = new CancellationTokenSource();

                bool ok = false;
                string note = null;

                // We wrap the existing DownloadDelegateAsync so it can report endOk/endNote
                Func<string, IProgress<int>, CancellationToken, Task<System.Tuple<bool, string>>> runner =
                    async (path, progress, token) =>
                    {
                        // The runner records the outcome in the captured ok and note variables.
                        // This handler therefore knows the result after RunDownloadAsync returns,
                        // whatever the control does with the tuple.
                        var result = await DownloadDelegateAsync(path, progress, token);
                        ok = result.Item1;
                        note = result.Item2;
                        return result;
                    };

                await firmwareDownloaderControl1.RunDownloadAsync(runner, _downloadCts.Token);

                // A failed run counts as cancelled when the token was cancelled or when the note
                // is the exact text DownloadDelegateAsync returns for OperationCanceledException.
                // Example: the user presses Cancel, the flash throws, the note is "Canceled by
                // user.", and neither message below is logged.
                bool canceled =
                    (!ok) && (_downloadCts.IsCancellationRequested ||
                              string.Equals(note, "Canceled by user.", StringComparison.OrdinalIgnoreCase));

                if (ok)
                {
                    firmwareDownloaderControl1.AppendLog(
                        "✅ Flashed successfully.\r\n" +
                        "🔌 Power-cycle the printer to exit bootloader.\r\n" +
                        "Then click Refresh to re-enable controls.",
                        User_Controls.FirmwareDownloaderControl.LogLevel.Success
                    );
                }
                else if (!canceled)
                {
                    firmwareDownloaderControl1.AppendLog(
                        "⚠ Flash attempt finished.\r\n" +
                        "If the printer is unresponsive, power-cycle it.\r\n" +
                        "Then click Refresh to re-enable controls.",
                        User_Controls.FirmwareDownloaderControl.LogLevel.Warning
                    );
                }
                
                // Runs after success, failure and cancellation alike. The next action therefore
                // needs a fresh device selection, which the log messages ask for through Refresh.
                firmwareDownloaderControl1.ClearSelectedEndpointUiOnly();
                
            };

            // Cancel
            firmwareDownloaderControl1.AbortRequested += (s, e) =>
            {
                // Cancels only the download source; the preflight information read uses its own
                // source.
                _downloadCts?.Cancel();
            };

            // Tab 2: PV control
            var tabPV = SalesTabControl.TabPages[1];
            // Index 1 is the validation page. Its designer contents are replaced by the control
            // created here, which shares the same configuration object.
            tabPV.Controls.Clear();
            printValidationControl1 = new User_Controls.PrintValidationControl
            {
                Name = "printValidationControl1",
                Dock = DockStyle.Fill,
                Config = _configTelleNo
            };
            tabPV.Controls.Add(printValidationControl1);
            tabPV.ResumeLayout(true);
            tabPV.PerformLayout();

            printValidationControl1.CancelPrintRequested += (s, e) =>
            {
                // Null when no print job is running, so a cancel click then does nothing.
                _pvPrintCts?.Cancel();
            };

            printValidationControl1.PrintRequested += async (s, e) =>
            {
                // OnPvPrintRequestedAsync catches exceptions from its checks and sends, and always
                // releases the busy state in its finally block.
                await OnPvPrintRequestedAsync();
            };

            // The control calls this delegate whenever it re-enumerates ports, including on
            // RefreshPrinterPorts(true) below. Failures yield an empty list rather than an
            // exception.
            printValidationControl1.RequestPrinterPorts = GetFriendlyPrinterPortsForValidation;
            printValidationControl1.RefreshPortsRequested += (s, e) =>
            {
                printValidationControl1.RefreshPrinterPorts(true);
            };
            printValidationControl1.PortSelectionChanged += (s, portText) =>
            {
                // Saves only when the port text actually changes, storing a null selection as an
                // empty string. Polling is re-evaluated either way because it requires a selected
                // port.
                if (_configTelleNo != null && _configTelleNo.PvSerialComPort != portText)
                {
                    _configTelleNo.PvSerialComPort = portText ?? string.Empty;
                    _configTelleNo.Save();
                }

                // Respect the “Confirm + COM” rule for autopoll
                UpdateStatusPollingState();
            };

            printValidationControl1.PrintFileChanged += (s, txt) =>
            {
                // Saved on every change so Load can restore the file name next time; a null text
                // is stored as empty.
                if (_configTelleNo != null)
                {
                    _configTelleNo.FileNameText = txt ?? string.Empty;
                    _configTelleNo.Save();
                }
            };

            printValidationControl1.DataLogToggled += (s, enabled) =>
            {
                // Saved immediately; Load copies the flag back into the control on the next start.
                _configTelleNo.EnableDataLog = enabled;
                _configTelleNo.Save();

                if (_configTelleNo.ShowPrinterStatusDetails)
                {
                    PVLog(enabled ? "Data log enabled." : "Data log disabled.", User_Controls.PrintValidationControl.LogLevel.Info);
                }
            };

            SalesTabControl.SelectedIndexChanged += (sender, args) =>
            {
                // Index 1 is the validation tab, and its model label is refreshed from
                // configuration on each visit. Polling is re-evaluated on every switch, which
                // stops the timer when the user leaves that tab.
                if (SalesTabControl.SelectedIndex == 1)
                {
                    SyncPvModelFromConfig();
                }
                UpdateStatusPollingState();
            };
            printValidationControl1.GetStatusRequested += async (sender, e) =>
            {
                // Manual status queries skip the polling conditions and use the port and model key
                // supplied by the control.
                await QueryAndRenderStatusAsync(e.PortName, e.ModelKey);
            };
            printValidationControl1.UserConfirmChanged += (s, e) =>
            {
                // Polling requires the confirm box to be checked, so each change to it can start
                // or stop the timer.
                UpdateStatusPollingState();
            };

            // Both handlers below restrict dropping to the firmware tab.
            AllowDrop = true;
            DragEnter += SalesFirmwareDownloadForm_DragEnter;
            DragDrop += SalesFirmwareDownloadForm_DragDrop;

            Load += SalesFirmwareDownloadForm_Load;

        }
        protected override void WndProc(ref Message m)
        {
            // Arrival and removal events come in bursts. Each one stops and restarts the 300 ms
            // timer, so OnDevicesMaybeChanged runs once, 300 ms after the last event. Before Load
            // creates the timer, the null-conditional calls do nothing.
            if (m.Msg == WM_DEVICECHANGE)
            {
                var ev = (int)m.WParam;
                if (ev == DBT_DEVICEARRIVAL || ev == DBT_DEVICEREMOVECOMPLETE)
                {
                    _devChangeDebounceTimer?.Stop();
                    _devChangeDebounceTimer?.Start(); // debounce to SP > windows settles
                }
            }

            // Every message, device changes included, is still passed on to the base window
            // procedure.
            base.WndProc(ref m);
        }

        private void SalesFirmwareDownloadForm_Load(object sender, EventArgs e)
        {
            // 1) Firmware preload
            string firmwareToLoad = _initialFirmwareFile;
            // A firmware path passed to the constructor wins; otherwise the last saved firmware
            // file name from configuration is used.
            if (string.IsNullOrWhiteSpace(firmwareToLoad))
                firmwareToLoad = _configTelleNo.FirmwareFileNameText;
            if (!string.IsNullOrWhiteSpace(firmwareToLoad))
                firmwareDownloaderControl1.FirmwarePath = firmwareToLoad;

            // The User Guide item is enabled or disabled according to whether the help file exists
            // at this moment.
            ConfigureHelpMenu();
            // 2) Show resize tip once
            MaybeShowResizeTip();

            // 3) Start device watchers (single source of truth for hotplug)
            StartDeviceWatchers();
            
            // 4) Build friendly list for Print Validation UI
            var ports = GetFriendlyPrinterPortsForValidation();
            // The data log flag and file name are restored from configuration before the ports are
            // set; both are empty or off when configuration is null.
            printValidationControl1.DataLogEnabled = _configTelleNo != null && _configTelleNo.EnableDataLog;
            printValidationControl1.FileNameText = _configTelleNo?.FileNameText ?? string.Empty;

            string desiredPort = _configTelleNo?.PvSerialComPort ?? string.Empty;
            // The saved port text is offered as the preferred selection. The control decides what
            // happens when that port is not in the list.
            printValidationControl1.SetPorts(ports, desiredPort);

            if (_configTelleNo.ShowPrinterStatusDetails)
            {
                // Count() enumerates the port sequence again. The message appears only when the
                // status-details option is on.
                PVLog($"Initialized printer ports ({ports.Count()} found).",
                      User_Controls.PrintValidationControl.LogLevel.Info);
            }

            // Always sync once on Load
            if (SalesTabControl.SelectedIndex == 1)
            {
                // The model label is synced here only if the validation tab is already current;
                // otherwise the tab-switch handler syncs it on the first visit.
                SyncPvModelFromConfig();
            }

            // Evaluated last, after the port and confirm state are restored, because polling
            // depends on both.
            UpdateStatusPollingState();

        }

        /// <summary>
        /// Otherwise Effect keeps its default of None, so the drop is refused on the validation tab
        /// and for data that is not files.
        /// </summary>
        private void SalesFirmwareDownloadForm_DragEnter(object sender, DragEventArgs e)
        {
            // Only allow drag‑and‑drop when firmware-download tab is active
            if (SalesTabControl.SelectedIndex == 0 && e.Data != null &&
                e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void SalesFirmwareDownloadForm_DragDrop(object sender, DragEventArgs e)
        {
            // only allow drag-drop on firmware-download tab
            if (SalesTabControl.SelectedIndex != 0 || e.Data == null) return;

            // Only the first dropped file is used; the rest of a multi-file drop is ignored.
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || files.Length == 0) return;

            string path = files[0];
            // The extension check ignores case, so "FW.CBT" is accepted. Any other file shows a
            // message box and leaves the path unchanged.
            if (!string.Equals(Path.GetExtension(path), ".cbt", StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show(this, "Please drop a .cbt firmware file.", "Invalid File",
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // switch to firmware tab and set path (fires FirmwarePathChanged)
            SalesTabControl.SelectedIndex = 0;
            // The path is not checked for existence here; IsReadyForCompat and
            // CheckFirmwareCompatibility do that.
            firmwareDownloaderControl1.FirmwarePath = path;
        }

        /// <summary>
        /// Runs one validation print. It checks confirmation, port and file, converts a .dmo file
        /// into a print file, and reads the serial profile from configuration. It then sends the
        /// file once per copy, with an optional delay between copies that can be cancelled, and
        /// logs every outcome to the validation panel.
        /// </summary>
        private async Task OnPvPrintRequestedAsync()
        {
            // Lock the controls + show sending
            printValidationControl1.SetPrintBusy(true);

            // Cancellation support
            _pvPrintCts = new System.Threading.CancellationTokenSource();
            // The token is checked only between copies and during the delay; a copy already being
            // written runs to the end because SendFileToSerialAsync takes no token. The busy state
            // set just above is released in finally, including on every early return below.
            var token = _pvPrintCts.Token;

            try
            {
                // Printing is refused until the user ticks the confirmation on the validation tab.
                if (!EnsureConfirmed())
                {
                    printValidationControl1.AppendLogLine("Blocked: please confirm firmware before printing.",
                        User_Controls.PrintValidationControl.LogLevel.Info);
                    return;
                }
                var portName = printValidationControl1.SelectedComPort;
                if (string.IsNullOrWhiteSpace(portName))
                {
                    printValidationControl1.AppendLogLine("No printer port selected.",
                        User_Controls.PrintValidationControl.LogLevel.Info);
                    return;
                }

                var filePath = printValidationControl1.FileNameText;
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    printValidationControl1.AppendLogLine("No file selected to print.",
                        User_Controls.PrintValidationControl.LogLevel.Info);
                    return;
                }

                string pathToSend = filePath;
                // A .dmo file is not sent as it is. The converter copies it and converts it, and
                // the path returned by CopyFile is what gets sent, provided that file exists
                // afterwards.
                bool isDmo = filePath.EndsWith(".dmo", StringComparison.OrdinalIgnoreCase);

                if (isDmo)
                {
                    try
                    {
                        var conv = new DmoConverter();
                        string printPath = conv.CopyFile(filePath);
                        conv.DMOtoPRN(filePath);

                        if (!File.Exists(printPath))
                        {
                            printValidationControl1.AppendLogLine("Unable to prepare print data (PRN not generated from DMO).",
                                User_Controls.PrintValidationControl.LogLevel.Error);
                            return;
                        }
                        pathToSend = printPath;
                    }
                    catch (Exception ex)
                    {
                        printValidationControl1.AppendLogLine("Unable to prepare print data from DMO: " + ex.Message,
                            User_Controls.PrintValidationControl.LogLevel.Error);
                        return;
                    }
                }

                // Checks whichever file will actually be sent, the original or the converted one.
                if (!File.Exists(pathToSend))
                {
                    printValidationControl1.AppendLogLine("File not found: " + pathToSend,
                        User_Controls.PrintValidationControl.LogLevel.Info);
                    return;
                }

                // -------- Serial profile from config ----------
                var cfg = _configTelleNo;

                // Without configuration the profile is 9600 baud, 8 data bits, no parity, one stop
                // bit and no flow control. The text values are parsed later by ParseParity,
                // ParseStopBits and ParseHandshake.
                uint baud = cfg?.PvSerialBaudRate ?? 9600u;
                uint dataBits = cfg?.SerialDataBits ?? 8u;
                string parity = cfg?.SerialParity ?? "None";
                string stop = cfg?.SerialStopBits ?? "One";
                string flow = cfg?.SerialFlowControl ?? "None";

                // SerialPort accepts 5 to 8 data bits; any other value stops the job here, before
                // a port is opened.
                if (dataBits < 5 || dataBits > 8)
                {
                    printValidationControl1.AppendLogLine("Invalid serial data bits in config.",
                        User_Controls.PrintValidationControl.LogLevel.Info);
                    return;
                }

                // Copies from the UI, the optional delay from config, sent in a loop
                int totalCopies = printValidationControl1.CopiesToPrint; // from UI
                // A copies value below 1, such as 0, still sends one copy.
                if (totalCopies < 1) totalCopies = 1;

                // Optional inter-copy delay, stored as a plain config entry.
                // Falls back to 0 ms when no config is available.
                uint delayMs = cfg?.PrintDelayMs ?? 0;

                // The name logged is that of the selected file, even when a converted file is what
                // gets sent.
                var fileName = Path.GetFileName(filePath);
                printValidationControl1.AppendLogLine(
                    $"Sending print job \"{fileName}\" to {portName} [{baud}/{dataBits}/{parity}/{stop}/{flow}] …",
                    User_Controls.PrintValidationControl.LogLevel.Action);

                int completedCopies = 0;
                bool canceled = false;

                // Cancellation is checked before each copy and during the delay, not while a copy
                // is being written. A failing copy throws out of the loop into the catch below, so
                // completedCopies counts only copies that finished.
                for (int i = 1; i <= totalCopies; i++)
                {
                    // Check for cancel BEFORE starting a new copy
                    if (token.IsCancellationRequested)
                    {
                        canceled = true;
                        printValidationControl1.AppendLogLine(
                            "Send print job canceled by user before starting next copy.",
                            User_Controls.PrintValidationControl.LogLevel.Warning);
                        break;
                    }

                    if (totalCopies > 1)
                    {
                        printValidationControl1.AppendLogLine(
                            $"Sending copy {i} of {totalCopies}…",
                            User_Controls.PrintValidationControl.LogLevel.Info);
                    }

                    await SendFileToSerialAsync(
                        portName,
                        pathToSend,
                        (int)baud,
                        (int)dataBits,
                        parity,
                        stop,
                        flow);

                    completedCopies++;

                    // Optional delay between copies, but stop if cancel is requested
                    if (i < totalCopies && delayMs > 0)
                    {
                        printValidationControl1.AppendLogLine(
                            $"Waiting {delayMs} ms before sending next copy…",
                            User_Controls.PrintValidationControl.LogLevel.Info);

                        // The delay runs in slices of at most 100 ms so a cancel is noticed within
                        // about 100 ms. Example: a 250 ms delay waits 100, then 100, then 50.
                        int remaining = (int)delayMs;
                        while (remaining > 0 && !token.IsCancellationRequested)
                        {
                            int chunk = Math.Min(100, remaining);
                            await Task.Delay(chunk);
                            remaining -= chunk;
                        }

                        if (token.IsCancellationRequested)
                        {
                            canceled = true;
                            printValidationControl1.AppendLogLine(
                                "Send next copy canceled by user during inter-copy delay.",
                                User_Controls.PrintValidationControl.LogLevel.Warning);
                            break;
                        }
                    }
                }

                // With several copies, the summary reports either a cancelled count or a completed
                // count, such as "Completed sending 3 of 3 copies.". A single copy logs completion
                // only when it finished; if it was cancelled before starting, only the cancel
                // warning appears.
                if (totalCopies > 1)
                {
                    if (canceled)
                    {
                        printValidationControl1.AppendLogLine(
                            $"Print canceled after {completedCopies} of {totalCopies} copies.",
                            User_Controls.PrintValidationControl.LogLevel.Warning);
                    }
                    else
                    {
                        printValidationControl1.AppendLogLine(
                            $"Completed sending {completedCopies} of {totalCopies} copies.",
                            User_Controls.PrintValidationControl.LogLevel.Success);
                    }
                }
                else if (completedCopies == 1)
                {
                    // A single copy ends with the plain completion message
                    printValidationControl1.AppendLogLine("Print job completed.",
                        User_Controls.PrintValidationControl.LogLevel.Success);
                }
            }
            catch (Exception ex)
            {
                // Errors from conversion, sending or anything else end the job here.
                // SendFileToSerialAsync has already logged its own failure line before rethrowing.
                printValidationControl1.AppendLogLine("Print preflight failed: " + ex.Message,
                    User_Controls.PrintValidationControl.LogLevel.Info);
            }
            finally
            {
                // ALWAYS unlock the controls and clear the cancel button reference
                printValidationControl1.SetPrintBusy(false);

                // Disposing and clearing the source makes later cancel clicks do nothing until the
                // next job creates a new one.
                if (_pvPrintCts != null)
                {
                    _pvPrintCts.Dispose();
                    _pvPrintCts = null;
                }
                await Task.Yield();
            }
        }

        /// <summary>
        /// Streams the file to the port in 2 KB blocks on a worker thread and mirrors each block to
        /// the IO console. Errors are logged here and rethrown, so the copy loop stops and does not
        /// count the copy as completed.
        /// </summary>
        private async Task SendFileToSerialAsync(
            string portName,
            string filePath,
            int baud,
            int dataBits,
            string parityStr,
            string stopBitsStr,
            string flowStr)
        {
            // The whole send, including the open retries and their sleeps, runs on a thread-pool
            // thread. The port is opened and closed on each call, so each copy reopens it.
            await Task.Run(() =>
            {
                SerialPort sp = null;
                FileStream fs = null;
                long totalBytes = 0;
                var swTx = System.Diagnostics.Stopwatch.StartNew();

                try
                {
                    var parity = ParseParity(parityStr);
                    var stopBits = ParseStopBits(stopBitsStr);
                    var handshake = ParseHandshake(flowStr);

                    // DTR and RTS are asserted only when no handshake is configured.
                    sp = new SerialPort(portName, baud, parity, dataBits, stopBits)
                    {
                        Handshake = handshake,
                        ReadTimeout = 500,
                        WriteTimeout = 1500,
                        DtrEnable = (handshake == Handshake.None),
                        RtsEnable = (handshake == Handshake.None)
                    };

                    // Try a few times to open (handles transient file-lock races)
                    const int maxTries = 5;
                    // Only UnauthorizedAccessException, the error SerialPort raises when the port
                    // is already open elsewhere, is retried. The waits grow 25, 50, 75 and 100 ms,
                    // and the fifth failure is rethrown; any other open error goes straight to the
                    // outer catch.
                    for (int attempt = 1; attempt <= maxTries; attempt++)
                    {
                        try
                        {
                            sp.Open();
                            break; // success
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (attempt == maxTries) throw; // final failure; bubble to outer catch
                            printValidationControl1.AppendLogLine(
                                $"Port {portName} is busy (attempt {attempt}/{maxTries}), retrying…",
                                User_Controls.PrintValidationControl.LogLevel.Warning);
                            Thread.Sleep(attempt * 25);
                        }
                    }

                    printValidationControl1.AppendLogLine("Started sending to " + portName + ".", User_Controls.PrintValidationControl.LogLevel.Action);

                    // Opens the file with read sharing, a 4 KB buffer and a sequential-scan hint.
                    fs = new FileStream(
                        filePath, FileMode.Open, FileAccess.Read,
                        FileShare.Read, bufferSize: 4096, options: FileOptions.SequentialScan);

                    var buffer = new byte[2048];
                    int read;

                    // Each 2 KB block is written synchronously. A write that cannot finish within
                    // the 1500 ms write timeout throws TimeoutException into the outer catch.
                    while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        sp.Write(buffer, 0, read);
                        totalBytes += read;

                        // Mirror TX to the status console without changing send behavior
                        try
                        {
                            // Safe even if the IO console isn't visible
                            printValidationControl1.EnqueueIoTx(buffer, read);
                        }
                        catch { /* non-fatal */ }
                    }
                    // Waits on the worker thread for the console mirror to drain. Any error there
                    // is ignored and does not change the byte count.
                    try { printValidationControl1.FlushIoAsync(1200, 40).GetAwaiter().GetResult(); } catch { }
                    swTx.Stop();

                    // Logs the control's displayed file name, which can differ from the converted
                    // file actually sent.
                    var fileName = Path.GetFileName(printValidationControl1.DisplayedSelectedFilePath);

                    printValidationControl1.AppendLogLine($"Host sent {totalBytes} bytes for \"{fileName}\" to {portName}.", PrintValidationControl.LogLevel.Success);
                }
                catch (Exception ex)
                {
                    swTx.Stop();
                    printValidationControl1.AppendLogLine("Print failed on " + portName + ": " + ex.Message, PrintValidationControl.LogLevel.Error);
                    // Rethrown after logging so the print loop stops and this copy is not counted.
                    throw;
                }
                finally
                {
                    // Cleanup errors are swallowed so they cannot replace the exception being
                    // rethrown.
                    try { fs?.Dispose(); } catch { }
                    try { if (sp != null) { if (sp.IsOpen) sp.Close(); sp.Dispose(); } } catch { }
                }
            });
        }

        /// <summary>
        /// Trimmed and case-insensitive. Blank or unrecognised text, such as "N", means no parity;
        /// " Even " gives Even.
        /// </summary>
        private static Parity ParseParity(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return Parity.None;
            switch (s.Trim().ToLowerInvariant())
            {
                case "even": return Parity.Even;
                case "odd": return Parity.Odd;
                case "mark": return Parity.Mark;
                case "space": return Parity.Space;
                default: return Parity.None;
            }
        }

        /// <summary>
        /// Accepts the words or the digits "1.5" and "2". Blank or any other text, "1" included,
        /// gives one stop bit.
        /// </summary>
        private static StopBits ParseStopBits(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return StopBits.One;
            switch (s.Trim().ToLowerInvariant())
            {
                case "none": return StopBits.None;
                case "one": return StopBits.One;
                case "onepointfive":
                case "1.5": return StopBits.OnePointFive;
                case "two":
                case "2": return StopBits.Two;
                default: return StopBits.One;
            }
        }

        /// <summary>
        /// Accepts both the slash and the plain spellings. "rts/cts" gives hardware handshaking,
        /// "both" or the combined spellings give hardware plus software handshaking, and anything
        /// else gives none.
        /// </summary>
        private static Handshake ParseHandshake(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return Handshake.None;
            switch (s.Trim().ToLowerInvariant())
            {
                case "xonxoff":
                case "xon/xoff": return Handshake.XOnXOff;
                case "rts/cts":
                case "rtscts": return Handshake.RequestToSend;
                case "both":
                case "rts/cts+xon/xoff":
                case "rtscts+xonxoff": return Handshake.RequestToSendXOnXOff;
                default: return Handshake.None;
            }
        }

        private bool EnsureConfirmed()
        {
            // Reads the control's confirmation flag; the print method checks it before anything
            // else.
            return printValidationControl1.IsUserConfirmed;
        }

        private IEnumerable<string> GetFriendlyPrinterPortsForValidation()
        {
            var cfg = _configTelleNo;
            // Returns an empty list instead of throwing when configuration is missing or
            // enumeration fails, so the control can always bind the result.
            if (cfg == null) return new List<string>(0);

            try { return PvPortEnumerator.GetFriendlyPvPrinterPorts(cfg); }
            catch { return new List<string>(0); }
        }

        /// <summary>
        /// Picks the validation tab's model label in this order. First a configured printer name
        /// other than "Unknown Printer", then the label derived from the firmware endpoint text,
        /// then the label already shown unless it starts with "Unknown", and last "Unknown
        /// Printer". The configured name is shown as stored, without mapping.
        /// </summary>
        private void SyncPvModelFromConfig()
        {
            // A) Try config snapshot first
            if (!string.IsNullOrWhiteSpace(_configTelleNo.PvPrinterName) &&
            !string.Equals(_configTelleNo.PvPrinterName, "Unknown Printer", StringComparison.OrdinalIgnoreCase))
            {
                printValidationControl1.SetPrinterModel(_configTelleNo.PvPrinterName);
                return;
            }

            // B) Fallback to friendly endpoint text
            string original = OriginalModelFromFriendly(firmwareDownloaderControl1.SelectedEndpoint);

            // C) If still empty, use whatever PV currently shows
            if (string.IsNullOrWhiteSpace(original))
            {
                string shownModel = printValidationControl1.CurrentPrinterModel?.Trim();
                original = string.IsNullOrWhiteSpace(shownModel) || shownModel.StartsWith("Unknown", StringComparison.OrdinalIgnoreCase)
                    ? "Unknown Printer" : shownModel;
            }

            printValidationControl1.SetPrinterModel(original);
        }

        private void MaybeShowResizeTip()
        {
            // The tip is logged once per form instance; the flag is set before logging.
            if (_resizeTipShown) return;
            _resizeTipShown = true;
            firmwareDownloaderControl1.AppendLog("Tip: You can resize this window to see more content.", User_Controls.FirmwareDownloaderControl.LogLevel.Info);
        }

        /// <summary>
        /// Writes the selection into MainForm's static fields. FlashProcessor construction in
        /// DownloadDelegateAsync reads the model from there.
        /// </summary>
        private void ApplyEndpointSelectionToMainForm()
        {
            var item = firmwareDownloaderControl1.SelectedEndpointItem;

            // Choose comm mode based on whether a COM port is chosen
            string comPort = firmwareDownloaderControl1.SelectedComPort;
            // No COM port means USB mode and a COM port means serial mode; only in serial mode are
            // the serial fields below overwritten.
            MainForm.ComMenuItmChk = string.IsNullOrWhiteSpace(comPort) ? MainForm.Comm.USB : MainForm.Comm.Serial;

            // If Serial selected, fill the legacy fields the app expects
            if (MainForm.ComMenuItmChk == MainForm.Comm.Serial)
            {
                MainForm.SerialComPort = comPort;
                MainForm.SerialComPortBaudRt = firmwareDownloaderControl1.SelectedBaudText;
                MainForm.SerialComPortHS = firmwareDownloaderControl1.SelectedHandshakeProfile;
                MainForm.SerialComPortStopBits = firmwareDownloaderControl1.SelectedStopBits;
            }

            // Ensure VID/PID is set (the control already resolves this)
            if (!int.TryParse(item?.Vid, NumberStyles.HexNumber, null, out MainForm.vid) ||
                !int.TryParse(item?.Pid, NumberStyles.HexNumber, null, out MainForm.pid))
            {
                // Keep prior logic as fallback if for some reason the item didn’t carry VID/PID
                string src = item?.Value ?? item?.Text ?? string.Empty;
                // If the VID parse fails, the PID parse is skipped by the short-circuit.
                // int.TryParse has then written 0 into MainForm.vid, and the fallback overwrites
                // both values only when it finds a match. Example: "(ABCD:1234)" gives 43981 and
                // 4660.
                if (TryParseVidPid(src, out int vidNum, out int pidNum))
                {
                    MainForm.vid = vidNum;
                    MainForm.pid = pidNum;
                }
            }

            // Model: prefer the canonical model from the selected endpoint/text
            string canonical = (!string.IsNullOrWhiteSpace(item?.Model))
                ? item.Model
                : CanonicalModelFromEndpointText(item?.Text ?? firmwareDownloaderControl1.SelectedEndpoint);

            // item.Model holds a token from KnownUsbPrinters, such as "E950", while the fallback
            // returns Printers names, so MainForm.Model can hold either form. A blank result
            // leaves the previous model in place.
            if (!string.IsNullOrWhiteSpace(canonical))
            {
                MainForm.Model = canonical;
            }
        }

        /// <summary>
        /// Copies the selection into MainForm first, then sets the validation tab's label and
        /// decides whether that tab must be reconfirmed. Called after every selection change,
        /// refresh and hotplug rebuild, and before a download.
        /// </summary>
        private void ApplyEndpointSelectionToBoth()
        {
            ApplyEndpointSelectionToMainForm();

            // Determine current endpoint text
            var txt = (firmwareDownloaderControl1.SelectedEndpointItem == null
                ? firmwareDownloaderControl1.SelectedEndpoint
                : firmwareDownloaderControl1.SelectedEndpointItem.Text) ?? string.Empty;

            // Canonicalize to a model key (UPPERCASE)
            string modelKey = CanonicalModelFromEndpointText(txt);
            // A blank key becomes "UNKNOWN". Moving between selections that both resolve to
            // nothing, such as clearing the selection twice, is therefore not a model change.
            if (string.IsNullOrWhiteSpace(modelKey))
                modelKey = "UNKNOWN";

            // Human-readable casing for UI/status
            string modelDisplay = OriginalModelFromFriendly(txt); // e.g., "Epic Edge", "Epic 950"
            // The label comes from OriginalModelFromFriendly, which recognises fewer models than
            // the key does. A resolved key can therefore still show "Unknown Printer".
            if (string.IsNullOrWhiteSpace(modelDisplay))
                modelDisplay = "Unknown Printer";

            // 2) Update UI labels on the Print page
            printValidationControl1.SetPrinterModel(modelDisplay);

            // 3) Model changed? stop status polling and force reconfirm
            if (Feature_ReconfirmOnModelKey &&
                !string.Equals(_lastModelKeyForPv, modelKey, StringComparison.OrdinalIgnoreCase))
            {
                // The stored key is updated right after forcing reconfirmation, so selecting the
                // same model again later does not force it again.
                printValidationControl1.ForceReconfirm($"Printer model changed to \"{modelDisplay}\".");
                _lastModelKeyForPv = modelKey;

                // Advisory only: the selected port is not checked
                printValidationControl1.AppendLogLine(
                    "Target printer has changed. Please verify that the selected printer port matches the connected printer.",
                    User_Controls.PrintValidationControl.LogLevel.Warning);
            }
        }

        /// <summary>
        /// Returns (success, note) on every path. A missing file, a cancellation or any exception
        /// becomes false with a fixed note, and "Canceled by user." is the text the download
        /// handler matches to stay silent.
        /// </summary>
        private async Task<System.Tuple<bool, string>> DownloadDelegateAsync(string path, IProgress<int> progress, CancellationToken token)
        {
            if (!File.Exists(path))
            {
                return System.Tuple.Create(false, "Firmware file not found.");
            }

            FlashProcessor flasher;
            try
            {
                // FlashProcessor takes its model from MainForm.Model, which
                // ApplyEndpointSelectionToBoth sets just before the download. The flash itself
                // runs on the thread pool.
                flasher = new FlashProcessor(MainForm.Model, null, token, progress, null);
                // If the token is already cancelled, Task.Run does not start the flash and throws
                // OperationCanceledException, which is caught below.
                bool ok = await Task.Run(() => flasher.FlashFirmware(path), token);
                return System.Tuple.Create(ok, ok ? "Firmware flash completed." : "Firmware flash did not complete.");
            }
            catch (OperationCanceledException) { return System.Tuple.Create(false, "Canceled by user."); }
            catch (Exception ex) { return System.Tuple.Create(false, "Exception: " + ex.Message); }
        }

        /// <summary>
        /// Rate-limits hotplug warnings. Example: a notice at 0 s is logged, one at 4 s is
        /// suppressed, and one at 7 s is logged and restarts the window.
        /// </summary>
        private bool ShouldLogDevicesChangedNotice()
        {
            var now = DateTime.UtcNow;
            if ((now - _lastDevicesChangedNoticeUtc) < DevicesChangedNoticeCooldown)
                return false;

            _lastDevicesChangedNoticeUtc = now;
            return true;
        }

        private void StartDeviceWatchers()
        {
            // Only creates the timer; WndProc starts it. A second call finds the timer already
            // there and does nothing, so the Tick handler is attached once.
            if (_devChangeDebounceTimer == null)
            {
                _devChangeDebounceTimer = new System.Windows.Forms.Timer { Interval = 300 }; // ms debounce
                _devChangeDebounceTimer.Tick += (s, e) =>
                {
                    // Stopping first makes the timer fire once per burst of device messages.
                    _devChangeDebounceTimer.Stop();
                    OnDevicesMaybeChanged();
                    // Logged on the validation tab after every debounced tick, whether or not the
                    // endpoint list changed.
                    PVLog("Device change detected; firmware endpoints refreshed. Use the Print Validation tab to refresh printer ports if needed.", User_Controls.PrintValidationControl.LogLevel.Info);

                };
            }
        }

        /// <summary>
        /// Reacts to a settled burst of device events. Before the first Refresh it only clears the
        /// selection. After that it rebuilds the list, and if the set of texts changed and no
        /// download lock is held, it replaces the list and reapplies the selection. It then tells
        /// the user whether the old device vanished or a saved one came back.
        /// </summary>
        private void OnDevicesMaybeChanged()
        {
            // Until first Refresh, do not materialize endpoints; just enforce “reselect” if needed
            if (!_endpointsInitialized)
            {
                // Clearing forces the user to reselect, since the listed device may be gone.
                if (!string.IsNullOrWhiteSpace(firmwareDownloaderControl1.SelectedEndpoint))
                    firmwareDownloaderControl1.ClearSelectedEndpointUiOnly();

                if (ShouldLogDevicesChangedNotice())
                    firmwareDownloaderControl1.AppendLog("Devices changed — press Refresh to update the list.", User_Controls.FirmwareDownloaderControl.LogLevel.Warning);

                return;
            }

            // Recompute snapshot AFTER first refresh
            var newSnapshot = GetEndpointsForControl();

            // No change → nothing to do
            if (EndpointListsEqual(_lastEndpointsSnapshot, newSnapshot))
                return;

            // If locked (user in the middle of downloading), keep selection and just nudge
            if (firmwareDownloaderControl1.IsLocked)
            {
                // While locked, the list and selection stay as they are and _lastEndpointsSnapshot
                // is not updated, so the same difference is found again on the next tick.
                if (ShouldLogDevicesChangedNotice())
                    firmwareDownloaderControl1.AppendLog("Devices changed — press Refresh to update the list.", User_Controls.FirmwareDownloaderControl.LogLevel.Warning);
                return;
            }

            // Captured before SetEndpoints, which may change the selection.
            string prevSelected = firmwareDownloaderControl1.SelectedEndpoint ?? string.Empty;
            bool hadNoSelection = string.IsNullOrWhiteSpace(prevSelected);

            // Was there a previously saved endpoint (UI hint)?
            string lastSaved = (firmwareDownloaderControl1.Config != null
                                ? firmwareDownloaderControl1.Config.LastSelectedEndpointText
                                : null) ?? string.Empty;
            // The saved endpoint text from configuration is used only to recognise an automatic
            // restore below.
            bool hadSavedHint = !string.IsNullOrWhiteSpace(lastSaved);

            // IMPORTANT ORDER: set the new list first
            firmwareDownloaderControl1.SetEndpoints(newSnapshot);

            // Now that items exist, apply mapping so Sales FW aligns to the new selection
            ApplyEndpointSelectionToBoth();

            // Update our local snapshot
            _lastEndpointsSnapshot = newSnapshot;

            // If a previous selection now disappeared, inform the user to reselect
            if (!string.IsNullOrWhiteSpace(prevSelected) &&
                !newSnapshot.Any(it => string.Equals(it?.Text, prevSelected, StringComparison.OrdinalIgnoreCase)))
            {
                // Form-side UI will clear itself (your control’s logic), but mirror it on the Sales side too
                firmwareDownloaderControl1.ClearSelectedEndpointUiOnly();
                // Reapplied after clearing so MainForm and the validation tab drop the vanished
                // device's model as well. The match on the old text ignores case.
                ApplyEndpointSelectionToBoth();

                firmwareDownloaderControl1.AppendLog("Previously selected device is no longer available. Please select a device.", User_Controls.FirmwareDownloaderControl.LogLevel.Warning);
                return;
            }

            // Optional niceties: if we previously had NO selection but there WAS a saved hint,
            // and that saved text just appeared → reassure the user it was auto-restored.
            string nowSelected = firmwareDownloaderControl1.SelectedEndpoint ?? string.Empty;
            // The restore is logged only when there was no selection before, a saved text exists,
            // and the control now selects exactly that text, ignoring case.
            if (hadNoSelection && hadSavedHint &&
                string.Equals(nowSelected, lastSaved, StringComparison.OrdinalIgnoreCase))
            {
                firmwareDownloaderControl1.AppendLog("Previously saved device \"" + lastSaved + "\" is available and has been restored.", User_Controls.FirmwareDownloaderControl.LogLevel.Success);

                // Ensure Sales-side mapping is also applied for the restored selection
                ApplyEndpointSelectionToBoth();
            }
        }

        private static bool EndpointListsEqual(
            List<User_Controls.FirmwareDownloaderControl.EndpointItem> a,
            List<User_Controls.FirmwareDownloaderControl.EndpointItem> b)
        {
            // After a count check, compares the lists as sets of visible texts ignoring case, so
            // order does not matter and null items count as "". Example: [A, A, B] and [A, B, B]
            // have equal counts and equal sets, so they compare equal.
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null) return false;
            if (a.Count != b.Count) return false;

            // Compare by visible text (friendly strings) to see if the devices differ
            var aSet = new HashSet<string>(a.Select(x => x?.Text ?? ""),
                                           StringComparer.OrdinalIgnoreCase);
            var bSet = new HashSet<string>(b.Select(x => x?.Text ?? ""),
                                           StringComparer.OrdinalIgnoreCase);

            return aSet.SetEquals(bSet);
        }
        /// <summary>
        /// Returns false with the first reason that applies: missing file, no endpoint, unresolved
        /// model, then name mismatch. A model key absent from FirmwareNameTokenSetsByModel passes.
        /// Example: with token sets {EDGE} and {E}, "E_v2.cbt" passes on the E prefix, while
        /// "X1.cbt" fails with "Expected: Starts with: EDGE, E."
        /// </summary>
        private bool CheckFirmwareCompatibility(out string failReason)
        {
            failReason = null;

            var path = firmwareDownloaderControl1.SelectedFirmwarePath;
            var epText = firmwareDownloaderControl1.SelectedEndpoint;
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                failReason = "Firmware file path is empty or not found."; return false;
            }
            if (string.IsNullOrWhiteSpace(epText))
            {
                failReason = "No endpoint selected."; return false;
            }

            var modelKey = CanonicalModelFromEndpointText(epText); // EDGE / PLUS / BHS2 / TR80 / E950 / UNKNOWN
            // A blank key comes back only for text with no usable prefix and no known VID:PID.
            // Unless the alias map knows it, a port-first text such as "COM3 — name" resolves to
            // "COM3", which has no token sets and so passes the name check below.
            if (string.IsNullOrWhiteSpace(modelKey))
            {
                failReason = "Could not determine printer model from the selected device."; return false;
            }

            string expect;
            // Only the file name is matched; directory names play no part.
            var fileName = Path.GetFileName(path);

            if (!NameMatchesModelTokenSets(fileName, modelKey, out expect ))
            {
                failReason = "Selected file does not match expected naming for " + modelKey + "."
                           + (string.IsNullOrEmpty(expect) ? "" : (" Expected: " + expect + "."))
                           + " Selected: " + fileName;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes the text before the earlier of " (" and " — ", provided that separator is past
        /// position 0. Example: "E950 (ABCD:1234) — Port (COM3)" gives "E950". Only text where
        /// neither separator qualifies reaches the VID:PID lookup, which needs a whole-word
        /// "hhhh:hhhh".
        /// </summary>
        private string ResolveSelectedModelFromText(string endpointText)
        {
            if (string.IsNullOrWhiteSpace(endpointText)) return null;

            int p1 = endpointText.IndexOf(" (", StringComparison.Ordinal);
            int p2 = endpointText.IndexOf(" — ", StringComparison.Ordinal);

            // When only one separator exists, its index is used. When neither exists, cut is -1
            // and the prefix step is skipped.
            int cut = (p1 > 0 && p2 > 0) ? Math.Min(p1, p2) : (p1 > 0 ? p1 : p2);
            if (cut > 0)
            {
                var m = endpointText.Substring(0, cut).Trim();
                if (!string.IsNullOrWhiteSpace(m)) return m;
            }

            // VID/PID fallback using KnownUsbPrinters
            if (TryParseVidPid(endpointText, out string vidHex, out string pidHex))
            {
                if (KnownUsbPrinters.TryGetValue(Tuple.Create(vidHex, pidHex), out var mk))
                    return mk;
            }
            return null;
        }

        /// <summary>
        /// Extract the *friendly model label* from the endpoint text, independent of the
        /// selected file. Examples:
        ///   "EDGE ..."  -> "Epic Edge"
        ///   "PLUS ..."  -> "Epic Edge+"
        ///   "E950 ..."  -> "Epic 950"
        ///   "0403:6001" -> "Epic 950" (FTDI variant)
        /// Returns null if not recognized (callers can fallback to UNKNOWN).
        /// </summary>
        private static string OriginalModelFromFriendly(string endpointText)
        {
            // The VID:PID special case is checked before the leading token, so it wins even when
            // the text starts with another token.
            if (string.IsNullOrWhiteSpace(endpointText)) return null;

            // Special-case FTDI E950 first
            if (endpointText.IndexOf("0403:6001", StringComparison.OrdinalIgnoreCase) >= 0)
                return "Epic 950";

            // Handle the common cases that lead the friendly text
            var m = System.Text.RegularExpressions.Regex.Match(
                endpointText, @"^\s*(EDGE|PLUS|E950)\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The token must start the text and end at a word boundary, so "EDGE2 ..." and a
            // port-first text such as "COM3 (...)" both give null.
            if (!m.Success) return null;

            var token = m.Groups[1].Value.ToUpperInvariant();

            switch (token)
            {
                case "EDGE": return "Epic Edge";
                case "PLUS": return "Epic Edge+";
                case "E950": return "Epic 950";
            }
            return null;
        }
        /// <summary>
        /// Resolution order: the first four-character upper-case word looked up in
        /// Printers.PrinterAliasMap, then the prefix from ResolveSelectedModelFromText, then the
        /// special VID:PID, then the switch below. An unrecognised prefix comes back upper-cased
        /// rather than null.
        /// </summary>
        private string CanonicalModelFromEndpointText(string endpointText)
        {
            if (string.IsNullOrWhiteSpace(endpointText)) return null;
            var alias = TryExtractAliasFromFriendly(endpointText);
            var printer = TryAliasToPrinter(alias);
            if (printer != null) return printer.ToString();
            string model = ResolveSelectedModelFromText(endpointText);
            if (string.IsNullOrWhiteSpace(model)) return null;
            // Runs only after a prefix was found, and overrides whatever that prefix said.
            if (endpointText.IndexOf("0403:6001", StringComparison.OrdinalIgnoreCase) >= 0)
                return Printers.M950.ToString();
            switch (model.ToUpperInvariant())
            {
                case "PLUS": return Printers.EDGEPLUS.ToString();
                case "EDGE": return Printers.EDGE.ToString();
                case "TR80": return Printers.TR80.ToString();
                case "BHS2":
                case "BOHA":
                case "BOHAWST2": return Printers.BOHAWST2.ToString();
                case "E950": return Printers.M950.ToString();
                case "M9K1":
                case "M9000 V1": return Printers.M9000V1.ToString();
                case "M9K2":
                case "M9000 V2": return Printers.M9000V2.ToString();
                case "M9K3":
                case "M9000 V3": return Printers.M9000V3.ToString();
                // For example "com3" becomes "COM3", so every endpoint with a prefix yields a
                // non-blank key.
                default: return model.ToUpperInvariant();
            }
        }

        /// <summary>
        /// Used by the polling timer. The last key applied by ApplyEndpointSelectionToBoth wins
        /// unless it is blank or "UNKNOWN". After that come the mapped validation label, then the
        /// firmware endpoint text, and "UNKNOWN" if all of these fail. The label mapping returns
        /// short tokens such as "E950", not Printers names.
        /// </summary>
        private string ResolveModelKey()
        {
            // 1) Prefer the locally selected model
            if (!string.IsNullOrWhiteSpace(_lastModelKeyForPv) &&
                !string.Equals(_lastModelKeyForPv, "UNKNOWN", StringComparison.OrdinalIgnoreCase))
                return _lastModelKeyForPv;

            // 2) Or from the UI label (human-readable and mappable)
            string uiModel = null;
            if (printValidationControl1 != null && !printValidationControl1.IsDisposed)
                uiModel = printValidationControl1.CurrentPrinterModel;
            var fromUi = CanonicalModelFromUiModel(uiModel);
            if (!string.IsNullOrWhiteSpace(fromUi)) return fromUi;

            // 3) As a last resort, derive from the endpoint text (for pretty strings)
            var endpointText = (firmwareDownloaderControl1.SelectedEndpointItem == null
                ? firmwareDownloaderControl1.SelectedEndpoint
                : firmwareDownloaderControl1.SelectedEndpointItem.Text) ?? string.Empty;

            var canon = CanonicalModelFromEndpointText(endpointText); // keep this for pretty strings
            if (!string.IsNullOrWhiteSpace(canon)) return canon;

            // 4) Final safety
            return "UNKNOWN";
        }

        /// <summary>
        /// Checks "950" first, then the plus forms, then "EDGE", so a label containing "Edge+"
        /// yields "PLUS" rather than "EDGE". Labels starting with "UNKNOWN" are rejected before any
        /// check. Example: "Model 950" gives "E950".
        /// </summary>
        private static string CanonicalModelFromUiModel(string modelText)
        {
            if (string.IsNullOrWhiteSpace(modelText)) return null;
            var t = modelText.Trim().ToUpperInvariant();

            // Defensive: avoid picking up “Unknown Printer”
            if (t.StartsWith("UNKNOWN")) return null;

            if (t.Contains("950")) return "E950";
            if (t.Contains("EDGE+") || t.Contains("EDGE PLUS") || t.Contains("PLUS")) return "PLUS";
            if (t.Contains("EDGE")) return "EDGE";
            return null;
        }

        /// <summary>
        /// Finds only the colon form as a whole word and returns both parts upper-cased, so "x
        /// (0a1b:2c3d)" gives "0A1B" and "2C3D", in the same form as the KnownUsbPrinters keys.
        /// </summary>
        private static bool TryParseVidPid(string s, out string vidHex, out string pidHex)
        {
            vidHex = pidHex = null;
            if (string.IsNullOrEmpty(s)) return false;
            var m = System.Text.RegularExpressions.Regex.Match(s, @"\b([0-9A-Fa-f]{4}):([0-9A-Fa-f]{4})\b");
            if (!m.Success) return false;
            vidHex = m.Groups[1].Value.ToUpperInvariant();
            pidHex = m.Groups[2].Value.ToUpperInvariant();
            return true;
        }

        private static CancellationTokenSource RestartCts(ref CancellationTokenSource cts)
        {
            // Stores a new source in the referenced field and returns that same instance, so the
            // caller can take its token without reading the field again.
            cts = new CancellationTokenSource();
            return cts;
        }

        private Printer TryAliasToPrinter(string alias)
        {
            // A blank alias or one missing from Printers.PrinterAliasMap gives null, letting the
            // caller fall through to text parsing.
            if (string.IsNullOrWhiteSpace(alias)) return null;
            if (Printers.PrinterAliasMap.TryGetValue(alias, out var printer))
                return printer;
            return null;
        }

        private string TryExtractAliasFromFriendly(string friendly)
        {
            if (string.IsNullOrEmpty(friendly)) return null;
            // Case-sensitive: only upper-case letters and digits, exactly four of them as a whole
            // word. "EDGE ..." gives "EDGE", "Edge ..." gives nothing, and "COM3 ..." gives
            // "COM3"; "COM10" has five characters and is skipped.
            var m = System.Text.RegularExpressions.Regex.Match(friendly, @"\b([A-Z0-9]{4})\b");
            return m.Success ? m.Groups[1].Value : null;
        }

        private void SetBusy(bool busy)
        {
            // Only records the flag; no control is enabled or disabled here.
            _isBusy = busy;
        }

        // Downloaders use the Serial COM interface
        private bool IsSerialSelected => string.Equals(firmwareDownloaderControl1.SelectedInterface, "Serial", StringComparison.OrdinalIgnoreCase);

        // Returns null if nothing sane, else a trimmed string
        private static string TryAscii(byte[] data, int minPrintable = 0)
        {
            // Decodes a reply as text only after LooksMostlyAscii accepts it, so every kept byte
            // is printable and at least three remain after NUL, CR, LF and space are trimmed from
            // both ends. With minPrintable set, the share of non-space characters must reach that
            // percentage. Example: "V 1.2" has 4 non-space characters out of 5, which is 80%, so
            // it passes at 80 and fails at 81.
            if (!LooksMostlyAscii(data, 3)) return null;

            int start = 0, end = data.Length - 1;
            while (start <= end && (data[start] == 0x00 || data[start] == 0x0D || data[start] == 0x0A || data[start] == 0x20)) start++;
            while (end >= start && (data[end] == 0x00 || data[end] == 0x0D || data[end] == 0x0A || data[end] == 0x20)) end--;
            if (start > end) return null;

            var s = Encoding.ASCII.GetString(data, start, end - start + 1);

            // Printable ratio guard
            if (minPrintable > 0)
            {
                int printable = 0;
                for (int i = 0; i < s.Length; i++) if (!char.IsWhiteSpace(s[i])) printable++;
                // Integer percentage; s is never empty here because start <= end was already
                // checked.
                if ((printable * 100) / s.Length < minPrintable) return null;
            }
            return s;
        }

        private static bool IsAllZeros(byte[] data)
        {
            // Null and empty arrays count as all zeros.
            if (data == null || data.Length == 0) return true;
            for (int i = 0; i < data.Length; i++) if (data[i] != 0x00) return false;
            return true;
        }

        /// <summary>
        /// Despite the name, every significant byte must be printable ASCII once padding is
        /// trimmed. Example: 00 31 2E 30 0D trims to "1.0", length 3, which passes with minLength 3
        /// and fails with 4.
        /// </summary>
        private static bool LooksMostlyAscii(byte[] data, int minLength = 3)
        {
            if (data == null || data.Length == 0) return false;

            // Trim common padding/terminators so lengths are sane
            int start = 0, end = data.Length - 1;
            while (start <= end && (data[start] == 0x00 || data[start] == 0x0D || data[start] == 0x0A || data[start] == 0x20)) start++;
            while (end >= start && (data[end] == 0x00 || data[end] == 0x0D || data[end] == 0x0A || data[end] == 0x20)) end--;
            if (start > end) return false;

            int len = end - start + 1;
            if (len < minLength) return false;

            // Every significant byte must be printable ASCII (32..126)
            for (int i = start; i <= end; i++)
            {
                byte b = data[i];
                if (b < 0x20 || b > 0x7E) return false;
            }
            return true;
        }

        // JEDEC Manufacturer ID (byte0) + Device ID (byte1/byte2)
        static string JedecFlashInfo(byte[] data)
        {
            // Formats the first three bytes as hex, prefixed by a vendor label when the first byte
            // is in the table below. Extra bytes are ignored, and fewer than three give null so
            // the caller falls back to ToHex. Example: 12 34 56 gives "JEDEC 12 34 56".
            if (data == null || data.Length < 3) return null;
            byte mfg = data[0], id1 = data[1], id2 = data[2];

            string vendor = null;
            switch (mfg)
            {
                case 0xEF: vendor = "Winbond"; break;
                case 0xC2: vendor = "Macronix"; break;
                case 0x1F: vendor = "Adesto/Atmel"; break;
                case 0x01: vendor = "Spansion/Cypress"; break;
                case 0x20: vendor = "Micron/Numonyx"; break;
                case 0xC8: vendor = "GigaDevice"; break;
                case 0xBF: vendor = "SST"; break;
                case 0x9D: vendor = "ISSI"; break;
                default: vendor = null; break;
            }

            return vendor != null
                ? string.Format("{0} (JEDEC {1:X2} {2:X2} {3:X2})", vendor, mfg, id1, id2)
                : string.Format("JEDEC {0:X2} {1:X2} {2:X2}", mfg, id1, id2);
        }

        private static string ToHex(byte[] data)
        {
            // Null or empty input gives the em dash that IsPrinterInfoAvailable treats as a
            // placeholder. Example: 02 4B gives "02 4B".
            if (data == null || data.Length == 0) return "—";
            var sb = new StringBuilder(data.Length * 3);
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parses VID/PID from strings like:
        /// - VID_0403&PID_6001 / VID:0403 PID:6001
        /// - (VID_0403&PID_6001)
        /// </summary>
        private static bool TryParseVidPid(string text, out int vid, out int pid)
        {
            // VID and PID are searched for independently anywhere in the text, with upper-case
            // labels only, each optionally followed by "_" or ":" and then four hex digits.
            // Example: "VID_ABCD&PID_1234" gives 43981 and 4660. The bracketed colon form is tried
            // only when either label is missing.
            vid = pid = 0;
            if (string.IsNullOrWhiteSpace(text)) return false;

            // Accept formats from Win32_PnPEntity / composite strings
            // Preferred: VID_XXXX&PID_YYYY
            var mVid = Regex.Match(text, @"VID[_:]?([0-9A-Fa-f]{4})");
            var mPid = Regex.Match(text, @"PID[_:]?([0-9A-Fa-f]{4})");

            if (mVid.Success && mPid.Success)
            {
                vid = Convert.ToInt32(mVid.Groups[1].Value, 16);
                pid = Convert.ToInt32(mPid.Groups[1].Value, 16);
                return true;
            }

            // Fallback: look for "(XXXX:YYYY)"
            var mg = Regex.Match(text, @"\(([0-9A-Fa-f]{4}):([0-9A-Fa-f]{4})\)");
            if (mg.Success)
            {
                vid = Convert.ToInt32(mg.Groups[1].Value, 16);
                pid = Convert.ToInt32(mg.Groups[2].Value, 16);
                return true;
            }

            return false;
        }

        private static bool IsPrinterInfoAvailable(PrinterInfo info)
        {
            // A field is valid when, after trimming, it is non-empty, is not a lone hyphen or em
            // dash, and contains at least one letter or digit. Example: "1.0" is valid; "--" is
            // not.
            bool IsValid(string s)
            {
                var t = s?.Trim();
                if (string.IsNullOrEmpty(t)) return false;           // null/empty

                // Common placeholders we see in logs
                if (t == "-" || t == "—") return false;

                // If everything is punctuation/whitespace, treat as invalid
                return t.Any(char.IsLetterOrDigit);
            }

            if (info == null) return false;
            return IsValid(info.FirmwareVersion)
                && IsValid(info.BootVersion)
                && IsValid(info.FlashId);
        }

        /// <summary>
        /// Reads firmware, bootloader and flash replies over the serial interface only. It returns
        /// null rather than throwing when serial is not chosen, no port is set, opening fails, the
        /// read is cancelled or the replies fail the checks; on success the three texts are also
        /// cached. The port is opened through the shared SerialHost with the fixed info profile and
        /// closed in finally.
        /// </summary>
        private async Task<PrinterInfo> GetPrinterInfoAsync()
        {
            // Printer commands
            byte[] CMD_FIRMWARE_REV = new byte[] { 0x02, 0x4B };       // <STX>K
            byte[] CMD_BOOTLOADER_REV = new byte[] { 0x00, 0x02, 0x42 };   // <NUL><STX>B
            byte[] CMD_FLASH_ID = new byte[] { 0x02, 0x45 };       // <STX>E

            // Fresh action
            var cts = RestartCts(ref _getInfoCts);
            // The open, every read and every delay in this method observe this token.
            var ct = cts.Token;

            // Only serial is supported for Values now
            if (!IsSerialSelected)
            {
                // These early returns happen before SetBusy(true), so the busy flag is not
                // touched.
                SetStatus("Select a serial COM port first.");
                return null;
            }

            string portName = firmwareDownloaderControl1.SelectedComPort;
            if (string.IsNullOrWhiteSpace(portName))
            {
                SetStatus("Please select a serial COM port.");
                return null;
            }

            // Busy state + logging
            SetBusy(true);
            firmwareDownloaderControl1.AppendLog("Reading printer information…", User_Controls.FirmwareDownloaderControl.LogLevel.Info);

            IDisposable connection = null;
            try
            {
                // Always open at 19200, N-8-2 for info
                const int BAUD = 19200;
                // DefaultInfoProfile fixes eight data bits, no parity, two stop bits and combined
                // handshaking, whatever the user's serial settings are.
                var serialSettings = SerialPrinterClient.DefaultInfoProfile(portName, BAUD);

                var spClient = await SerialPrinterClient.OpenAsync(serialSettings, ct);
                connection = spClient;

                // Clear any stale bytes
                spClient.DiscardInOut();
                await Task.Delay(30, ct);

                // Up to 2 tight attempts
                int maxTries = 2;
                // At most two passes. A second pass runs only when any of the three replies has
                // fewer than three bytes. Each read waits up to 800 ms and stops 40 ms after the
                // last byte, so one silent pass takes about 2.4 s.
                int attempt = 1;
                byte[] fwBytes, bootBytes, flashBytes;

                while (true)
                {
                    firmwareDownloaderControl1.AppendLog($"Reading firmware revision… (try {attempt}/{maxTries})", User_Controls.FirmwareDownloaderControl.LogLevel.Info);
                    fwBytes = await spClient.SendAndReadAsync(CMD_FIRMWARE_REV, 40, 800, ct);

                    firmwareDownloaderControl1.AppendLog($"Reading bootloader revision… (try {attempt}/{maxTries})", User_Controls.FirmwareDownloaderControl.LogLevel.Info);
                    bootBytes = await spClient.SendAndReadAsync(CMD_BOOTLOADER_REV, 40, 800, ct);

                    firmwareDownloaderControl1.AppendLog($"Reading flash ID… (try {attempt}/{maxTries})", User_Controls.FirmwareDownloaderControl.LogLevel.Info);
                    flashBytes = await spClient.SendAndReadAsync(CMD_FLASH_ID, 40, 800, ct);

                    // If all three responses are long enough, proceed; otherwise retry once
                    bool needsRetry = (fwBytes?.Length ?? 0) < 3
                                   || (bootBytes?.Length ?? 0) < 3
                                   || (flashBytes?.Length ?? 0) < 3;

                    // After the second pass the loop exits even with short replies; the checks
                    // below then reject them.
                    if (!needsRetry || attempt >= maxTries)
                        break;

                    // Brief clear and retry so we don’t consume the next printer’s responses
                    spClient.DiscardInOut();
                    await Task.Delay(30, ct);
                    attempt++;
                }

                // Sanity gate: ensure at least firmware/bootloader look like ASCII text
                const int MIN_INFO_LEN = 3;
                // Firmware and bootloader replies must be printable text of at least three
                // characters after trimming. Otherwise null is returned with a warning to check
                // the port and device.
                if (!LooksMostlyAscii(fwBytes, MIN_INFO_LEN) ||
                    !LooksMostlyAscii(bootBytes, MIN_INFO_LEN))
                {
                    firmwareDownloaderControl1.AppendLog("⚠ Printer information response did not look like ASCII text. Check that the correct COM port and device are selected.", User_Controls.FirmwareDownloaderControl.LogLevel.Warning);
                    return null;
                }

                // Both passed the printable check above, so a version holding a space stays text.
                string fw = TryAscii(fwBytes)
                             ?? ToHex(fwBytes);

                string boot = TryAscii(bootBytes)
                               ?? ToHex(bootBytes);

                // The flash reply is kept as text only when at least 80% of it is non-space.
                // Otherwise it is formatted as a JEDEC identifier, or as hex when it is shorter
                // than three bytes.
                string flash = TryAscii(flashBytes, minPrintable: 80)
                             ?? JedecFlashInfo(flashBytes)
                             ?? ToHex(flashBytes);

                // Require all three responses to be present and sensible.
                if ((fwBytes?.Length ?? 0) < MIN_INFO_LEN || (bootBytes?.Length ?? 0) < MIN_INFO_LEN || (flashBytes?.Length ?? 0) < MIN_INFO_LEN)
                {
                    // Treat as a failed read so the caller stays locked and shows the Refresh button.
                    return null;
                }

                // The firmware and bootloader checks have already passed by this point, so the
                // deciding part here is the flash reply: an all-zero reply such as 00 00 00 is
                // rejected. The length check just above rejects a flash reply shorter than three
                // bytes.
                var fwIsAscii = LooksMostlyAscii(fwBytes, MIN_INFO_LEN);
                var bootIsAscii = LooksMostlyAscii(bootBytes, MIN_INFO_LEN);
                var flashIsNonZero = !IsAllZeros(flashBytes);
                if (!fwIsAscii || !bootIsAscii || !flashIsNonZero)
                {
                    firmwareDownloaderControl1.AppendLog("Warning: Unexpected data received while reading printer information. Verify that the correct serial port is selected.",
                        User_Controls.FirmwareDownloaderControl.LogLevel.Warning);
                    return null; // keeps device locked (refresh button visible)
                }
                var info = new PrinterInfo
                {
                    FirmwareVersion = fw,
                    BootVersion = boot,
                    FlashId = flash
                };

                // Cached copies kept on the form, with "-" in place of null.
                _firmwareRev = info.FirmwareVersion ?? "-";
                _bootRev = info.BootVersion ?? "-";
                _flashId = info.FlashId ?? "-";
                _lastPrinterInfo = info;
                return info;
            }
            catch (OperationCanceledException)
            {
                firmwareDownloaderControl1.AppendLog("⚠ Information read canceled.", User_Controls.FirmwareDownloaderControl.LogLevel.Warning);
                return null;
            }
            catch (Exception ex)
            {
                // Line breaks in the exception message become spaces so the log entry stays on one
                // line.
                string oneLine = System.Text.RegularExpressions.Regex.Replace(ex.Message, @"\r\n?|\n", " ");
                SetStatus("⚠ Error reading printer information: " + oneLine);
                return null;
            }
            finally
            {
                // Disposing the client closes the shared port and clears the info overrides. The
                // busy flag is cleared on every outcome.
                try { connection?.Dispose(); } catch { /* ignore */ }
                SetBusy(false);
            }
        }

        private List<User_Controls.FirmwareDownloaderControl.EndpointItem> GetEndpointsForControl()
        {
            // Sorts by the first COMn number found in the visible text, then by text; items
            // without one go last with int.MaxValue. Example: "E950 (...) — Port (COM3)" sorts as
            // 3, ahead of "COM10 — ...".
            return BuildSerialPortItemsStructured()
                .OrderBy(it => GetComPortNumberFromItem(it.Text))
                .ThenBy(it => it.Text, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Joins WMI devices whose Name contains "(COM" with the port names SerialPort reports
        /// right now, keeping only devices whose COM port is present. VID and PID come from the PNP
        /// device ID, and a known pair supplies the model. Text takes one of three forms; an
        /// unknown pair gives, for example, "COM4 (ABCD:1234) — USB Serial Device (COM4)".
        /// </summary>
        private List<User_Controls.FirmwareDownloaderControl.EndpointItem> BuildSerialPortItemsStructured()
        {
            var items = new List<User_Controls.FirmwareDownloaderControl.EndpointItem>();
            // Upper-cased so that ExtractComFromName's upper-case result can be found; the set
            // also ignores case.
            var presentPorts = new HashSet<string>(SerialPort.GetPortNames().Select(s => s.ToUpperInvariant()),
                                                   StringComparer.OrdinalIgnoreCase);

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Name, PNPDeviceID FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        string name = obj["Name"] as string ?? string.Empty;
                        string pnpId = obj["PNPDeviceID"] as string ?? string.Empty;
                        string com = ExtractComFromName(name);
                        // Skips devices that WMI still reports but whose port SerialPort does not
                        // list, and names with no COMn word.
                        if (string.IsNullOrEmpty(com) || !presentPorts.Contains(com))
                            continue;

                        string vid = null;
                        string pid = null;
                        string model = null;

                        // Upper-case "VID_" and "PID_" labels, as they appear in PNP device IDs.
                        // Without both matches the model stays unresolved.
                        var mVid = Regex.Match(pnpId, "VID_([0-9A-Fa-f]{4})");
                        var mPid = Regex.Match(pnpId, "PID_([0-9A-Fa-f]{4})");
                        if (mVid.Success) vid = mVid.Groups[1].Value.ToUpperInvariant();
                        if (mPid.Success) pid = mPid.Groups[1].Value.ToUpperInvariant();

                        if (!string.IsNullOrEmpty(vid) && !string.IsNullOrEmpty(pid))
                            KnownUsbPrinters.TryGetValue(Tuple.Create(vid, pid), out model);

                        string text;
                        if (!string.IsNullOrEmpty(model) && !string.IsNullOrEmpty(vid) && !string.IsNullOrEmpty(pid))
                            text = model + " (" + vid + ":" + pid + ") — " + name;
                        else if (!string.IsNullOrEmpty(vid) && !string.IsNullOrEmpty(pid))
                            text = com + " (" + vid + ":" + pid + ") — " + name;
                        else
                            text = com + " — " + name;

                        items.Add(new User_Controls.FirmwareDownloaderControl.EndpointItem
                        {
                            Text = text,
                            Value = pnpId,
                            Model = model,
                            ComPortName = com,
                            Vid = vid,
                            Pid = pid
                        });
                    }
                }
            }
            catch
            {
                // WMI unavailable: fall back to bare COM port names
                foreach (var port in presentPorts.OrderBy(ComNum))
                {
                    // Fallback items carry only the port name, with no VID, PID or model, so later
                    // model resolution works from the port text alone.
                    items.Add(new User_Controls.FirmwareDownloaderControl.EndpointItem
                    {
                        Text = port,
                        Value = port,
                        Model = null,
                        ComPortName = port
                    });
                }
            }

            // Sorted by the parsed COM number and then by text, so COM2 comes before COM10, which
            // plain text order would reverse.
            return items
                .OrderBy(it => ComNum(it.ComPortName))
                .ThenBy(it => it.Text, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        private static int GetComPortNumberFromItem(string text)
        {
            // Example: "E950 (...) — Port (COM12)" gives 12; text without a COMn word gives
            // int.MaxValue.
            var m = Regex.Match(text ?? "", @"\bCOM(\d+)\b", RegexOptions.IgnoreCase);
            int num;
            if (!m.Success || !int.TryParse(m.Groups[1].Value, out num))
                return int.MaxValue;
            return num;
        }

        private static string ExtractComFromName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return null;
            // Returns the first COMn word upper-cased, so "Device (com12)" gives "COM12". The word
            // boundary stops "XCOM3" from matching.
            var m = Regex.Match(name, @"\b(COM\d+)\b", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.ToUpperInvariant() : null;
        }

        private static int ComNum(string com)
        {
            // "COM12" gives 12, while "LPT1", null or "COMx" give int.MaxValue so they sort last.
            if (string.IsNullOrWhiteSpace(com) || !com.StartsWith("COM", StringComparison.OrdinalIgnoreCase))
                return int.MaxValue;
            int num;
            if (!int.TryParse(com.Substring(3), out num))
                return int.MaxValue;
            return num;
        }

        /// <summary>
        /// Serial lifetime wrapper + one-shot write/read for info queries.
        /// </summary>
        internal sealed class SerialPrinterClient : IDisposable
        {
            /// <summary>
            /// The only instances are created by OpenAsync with true, so disposing a client always
            /// closes the shared SerialHost port and removes the overrides.
            /// </summary>
            private readonly bool _ownsPort;

            private SerialPrinterClient(bool ownsPort)
            {
                _ownsPort = ownsPort;
            }

            /// <summary>
            /// Fixed profile for identity queries: 8 data bits, no parity, two stop bits, hardware
            /// plus software handshaking, DTR on, RTS off, and 500 ms read and write timeouts.
            /// </summary>
            public static SerialHost.SerialSettings DefaultInfoProfile(string portName, int baud)
            {
                return new SerialHost.SerialSettings
                {
                    PortName = portName,
                    BaudRate = baud,
                    Parity = Parity.None,
                    DataBits = 8,
                    StopBits = StopBits.Two,
                    Handshake = Handshake.RequestToSendXOnXOff, // <-- important
                    DtrEnable = true,
                    RtsEnable = false,
                    ReadTimeoutMs = 500,
                    WriteTimeoutMs = 500
                };
            }

            /// <summary>
            /// Pushes the settings as SerialHost overrides and opens the shared port. A false
            /// result becomes an IOException naming the port and baud rate, which
            /// GetPrinterInfoAsync reports. The client holds no port itself and does all I/O
            /// through SerialHost.
            /// </summary>
            public static async Task<SerialPrinterClient> OpenAsync(SerialHost.SerialSettings settings, CancellationToken ct)
            {
                ct.ThrowIfCancellationRequested();

                // open/reconfigure the device as the info profile expects,
                // regardless of radio selection or assistant auto-open.
                SerialHost.SetOverrides(settings);
                bool ok = SerialHost.EnsureOpen();
                if (!ok)
                    throw new System.IO.IOException($"Unable to open {settings.PortName} at {settings.BaudRate}.");

                // The 50 ms settle also observes the token.
                await Task.Delay(50, ct); // small settle after open

                return new SerialPrinterClient(ownsPort: true);
            }

            /// <summary>
            /// Sends a one-shot command and collects the reply until 'quietMs' or 'maxMs'.
            /// Stays on the interface-abstracted SerialHost.
            /// </summary>
            public async Task<byte[]> SendAndReadAsync(byte[] command, int quietMs, int maxMs, CancellationToken ct)
            {
                // A null or empty command returns an empty reply without touching the port.
                if (command == null || command.Length == 0) return Array.Empty<byte>();

                ct.ThrowIfCancellationRequested();

                var sp = SerialHost.GetPortOrNull();
                if (sp == null || !sp.IsOpen)
                    throw new InvalidOperationException("Serial port not open.");

                // Clear any stale bytes
                SerialHost.DiscardInOut();
                await Task.Delay(10, ct);

                // Write & flush
                SerialHost.Write(command, 0, command.Length);
                SerialHost.FlushWrites(500);

                // Read loop with quiet/overall timeouts
                var sw = System.Diagnostics.Stopwatch.StartNew();
                // -1 means nothing has been received yet, which stops the quiet rule from ending
                // the loop before the first byte. Example with quietMs 40 and maxMs 800: bytes
                // arriving until 20 ms end the loop at about 60 ms, and a silent printer ends it
                // at 800 ms with an empty array.
                long lastRxMs = -1;

                using (var ms = new System.IO.MemoryStream())
                {
                    var temp = new byte[4096];
                    while (true)
                    {
                        ct.ThrowIfCancellationRequested();

                        int avail = 0;
                        // A failure while reading the port's state or data ends the loop and
                        // returns whatever has been collected so far.
                        try { avail = sp.BytesToRead; } catch { break; }

                        if (avail > 0)
                        {
                            // Reads at most 4 KB per pass; a larger backlog is drained over
                            // further passes.
                            int n = Math.Min(avail, temp.Length);
                            int got = 0;
                            try { got = sp.Read(temp, 0, n); } catch { break; }

                            if (got > 0)
                            {
                                ms.Write(temp, 0, got);
                                lastRxMs = sw.ElapsedMilliseconds;
                            }
                        }
                        else
                        {
                            if ((lastRxMs >= 0 && (sw.ElapsedMilliseconds - lastRxMs) >= quietMs) ||
                                sw.ElapsedMilliseconds >= maxMs)
                            {
                                break;
                            }

                            // Polls every 5 ms while idle; this delay also observes the token.
                            await Task.Delay(5, ct);
                        }
                    }

                    return ms.ToArray();
                }
            }

            public void DiscardInOut()
            {
                SerialHost.DiscardInOut();
            }

            public void Dispose()
            {
                if (_ownsPort)
                {
                    SerialHost.SafeClose();
                    SerialHost.ClearOverrides();
                }
            }
        }

        private void AboutSalesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The About dialog reads its version text from VersionFile.txt in the configuration
            // folder.
            string versionFile = Path.Combine(TelleNoDirectories.ConfigPath, "VersionFile.txt");
            VersionDisplayHelper.ShowAboutDialog(this, "Printer Validation Tool", versionFile);

        }

        private sealed class TupleComparer : IEqualityComparer<Tuple<string, string>>
        {
            public static readonly TupleComparer OrdinalIgnoreCase = new TupleComparer();
            /// <summary>
            /// Both parts are compared ordinally ignoring case, and the hash combines (h1 * 397) ^
            /// h2 from case-insensitive hashes, so keys that compare equal also hash alike.
            /// </summary>
            public bool Equals(Tuple<string, string> x, Tuple<string, string> y)
                => string.Equals(x.Item1, y.Item1, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(x.Item2, y.Item2, StringComparison.OrdinalIgnoreCase);
            public int GetHashCode(Tuple<string, string> obj)
                => StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item1) * 397 ^
                   StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item2);
        }

        private sealed class CmbItem
        {
            public string Text;
            public string Value;     // logic key, e.g. "vid=0403&pid=6001"
            public string Model;     // optional model name
            public CmbItem(string text, string value, string model = null)
            { Text = text; Value = value; Model = model; }
            public override string ToString() => Text; // IMPORTANT: control shows this
        }

        private struct DmoBuildStats
        {
            public long OriginalBytes;
            public int KeptLines;
            public int SkippedLines;
            public int PayloadBytes;
        }

        /// <summary>
        /// CheckFirmwareCompatibility passes a file name here. The extension is dropped and the
        /// rest upper-cased before ordinal prefix tests. Returns true when the model has no entry
        /// or a token matches, and false with an expectation message when none matches; blank
        /// inputs return false with no message.
        /// </summary>
        private static bool NameMatchesModelTokenSets(string filePath, string modelToken, out string expectation)
        {
            expectation = null;
            if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(modelToken)) return false;

            var fileName = (Path.GetFileNameWithoutExtension(filePath) ?? string.Empty).ToUpperInvariant();

            string[][] tokenSets;
            if (!FirmwareNameTokenSetsByModel.TryGetValue(modelToken, out tokenSets) || tokenSets == null || tokenSets.Length == 0)
                return true; // no constraints known

            // Accept if ANY token in ANY set matches a prefix
            foreach (var set in tokenSets)
            {
                if (set == null || set.Length == 0) continue;
                foreach (var t in set)
                {
                    if (string.IsNullOrWhiteSpace(t)) continue;
                    var tok = t.ToUpperInvariant();
                    if (fileName.StartsWith(tok, StringComparison.Ordinal))
                        return true;
                }
            }

            // Craft a friendly expectation string for the error message
            var expect = tokenSets
                .Where(s => s != null)
                .SelectMany(s => s ?? Array.Empty<string>())
                .Where(t => !string.IsNullOrWhiteSpace(t))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();

            // Tokens from all sets are flattened in table order without duplicates. Example: sets
            // {M9K1} and {PE, V1} give "Starts with: M9K1, PE, V1".
            expectation = expect.Length == 0
                ? "Starts with one of the model’s configured prefixes."
                : $"Starts with: {string.Join(", ", expect)}";

            return false;
        }

        private void SetStatus(string message)
        {
            // Never touch UI controls from the background thread.
            // Route to the FW log, which already marshals to the UI thread.
            firmwareDownloaderControl1.AppendLog(message ?? string.Empty, User_Controls.FirmwareDownloaderControl.LogLevel.Info);
        }

        private void UpdateStatusPollingState()
        {
            // With polling disabled in configuration, the timer stops and the control's auto-poll
            // display is switched off, whichever tab is shown.
            if (!_configTelleNo.PvStatusAutoPollEnabled)
            {
                _statusPollTimer?.Stop();
                printValidationControl1.AutoPollEnabled = false;
                return;
            }

            // Keep PV control in sync with config while its tab is visible
            if (printValidationControl1 != null && !printValidationControl1.IsDisposed &&
                SalesTabControl.SelectedIndex == 1)
                printValidationControl1.AutoPollEnabled = _configTelleNo.PvStatusAutoPollEnabled;

            // Visible + COM selected + confirm box checked
            bool allow = _configTelleNo.PvStatusAutoPollEnabled
                          && SalesTabControl.SelectedIndex == 1                // Print Validation tab
                          && printValidationControl1 != null
                          && !printValidationControl1.IsDisposed
                          && !string.IsNullOrWhiteSpace(printValidationControl1.SelectedComPort)
                          && printValidationControl1.UserConfirmCheckBoxChecked;

            // Any missing condition, such as leaving the validation tab or unticking the confirm
            // box, stops the timer without disposing it.
            if (!allow)
            {
                _statusPollTimer?.Stop();
                return;
            }

            // Create the timer lazily
            if (_statusPollTimer == null)
            {
                // Created the first time all conditions hold, so only one Tick handler is ever
                // attached.
                _statusPollTimer = new System.Windows.Forms.Timer();
                _statusPollTimer.Tick += async (s, e) =>
                {
                    // A tick is skipped while the previous query is still awaiting or while a
                    // print is running, so polls do not start during a print job.
                    if (_statusPollInFlight) return;

                    // If PV control is busy drawing/processing or logging, skip this tick
                    if (printValidationControl1 != null && !printValidationControl1.IsDisposed &&
                        printValidationControl1.IsPrintBusy)
                        return;

                    _statusPollInFlight = true;
                    try
                    {
                        // Use the currently selected PV COM port (from PV combobox)
                        var portName = printValidationControl1.SelectedComPort;

                        // Use the model you selected in the Firmware Download tab
                        // (e.g. EDGE/PLUS/BHS2/TR80/E950/M9Kn/T888)
                        var modelKey = ResolveModelKey();

                        // ResolveModelKey prefers the key last applied from the firmware tab,
                        // while the port comes from the validation tab's own selection, so the two
                        // can refer to different ports.
                        await QueryAndRenderStatusAsync(portName, modelKey);
                    }
                    finally
                    {
                        // Cleared in finally so a failing query does not block later ticks.
                        _statusPollInFlight = false;
                    }
                };
            }

            // (Re)apply interval each time allow==true
            int interval = _configTelleNo.PvStatusPollIntervalMs;
            // The configured interval is clamped to 500–5000 ms here: a stored 200 polls every 500
            // ms and 8000 polls every 5000 ms. It is reapplied on each call, so settings edits
            // take effect without reopening the form.
            if (interval < 500)  interval = 500;
            if (interval > 5000) interval = 5000;
            _statusPollTimer.Interval = interval;

            _statusPollTimer.Start();
        }

        private void ApplicationConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Seeds the dialog from configuration. After OK, only values that differ are written,
            // then configuration is saved once and the runtime flags, polling state and repaint
            // follow. A numeric field that fails to parse keeps its stored value, except the print
            // delay, which resets to 0.
            using (var dlg = new FirmwareDownloadConfigForm())
            {
                // Seed dialog with current values
                dlg.HideCancelButton = _configTelleNo.EnableCancelFirmwareDownload;
                dlg.EnableDataLog = _configTelleNo.EnableDataLog;

                dlg.SerialDataBits = _configTelleNo.SerialDataBits.ToString();
                dlg.SerialBaudRate = _configTelleNo.PvSerialBaudRate.ToString();
                dlg.SerialParity = _configTelleNo.SerialParity;
                dlg.SerialStopBits = _configTelleNo.SerialStopBits;
                dlg.SerialFlowControl = _configTelleNo.SerialFlowControl;

                dlg.SampleFirmwareEdgePath = _configTelleNo.PvSampleFirmwareEdge;
                dlg.SampleFirmwareEdgePlusPath = _configTelleNo.PvSampleFirmwareEdgePlus;
                dlg.SampleFirmwareE950Path = _configTelleNo.PvSampleFirmwareE950;

                dlg.EnableStatusAutoPoll = _configTelleNo.PvStatusAutoPollEnabled;
                dlg.StatusPollIntervalMs = _configTelleNo.PvStatusPollIntervalMs.ToString();
                dlg.PrintDelayMs = _configTelleNo.PrintDelayMs.ToString();

                dlg.ShowPrinterModel = _configTelleNo.PvShowPrinterModel;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    bool changed = false;
                    if (dlg.ShowPrinterModel != _configTelleNo.PvShowPrinterModel)
                    {
                        _configTelleNo.PvShowPrinterModel = dlg.ShowPrinterModel;
                        changed = true;
                    }

                    // The dialog's HideCancelButton value is seeded from and stored to
                    // EnableCancelFirmwareDownload, and ApplyRuntimeFlags hides the Cancel button
                    // when that setting is true.
                    if (dlg.HideCancelButton != _configTelleNo.EnableCancelFirmwareDownload)
                    {
                        _configTelleNo.EnableCancelFirmwareDownload = dlg.HideCancelButton;
                        changed = true;
                    }

                    if (dlg.EnableDataLog != _configTelleNo.EnableDataLog)
                    {
                        _configTelleNo.EnableDataLog = dlg.EnableDataLog;
                        changed = true;
                    }

                    uint newBits;
                    // Text that is not a non-negative integer leaves the data bits unchanged; the
                    // 5–8 range is enforced only when printing.
                    if (uint.TryParse(dlg.SerialDataBits, out newBits) && newBits != _configTelleNo.SerialDataBits)
                    {
                        _configTelleNo.SerialDataBits = newBits;
                        changed = true;
                    }

                    uint newBaud;
                    if (uint.TryParse(dlg.SerialBaudRate, out newBaud) && newBaud != _configTelleNo.PvSerialBaudRate)
                    {
                        _configTelleNo.PvSerialBaudRate = newBaud;
                        changed = true;
                    }

                    // These comparisons ignore case, so a change of case alone is not saved.
                    if (!string.Equals(dlg.SerialParity, _configTelleNo.SerialParity, StringComparison.OrdinalIgnoreCase))
                    {
                        _configTelleNo.SerialParity = dlg.SerialParity;
                        changed = true;
                    }

                    if (!string.Equals(dlg.SerialStopBits, _configTelleNo.SerialStopBits, StringComparison.OrdinalIgnoreCase))
                    {
                        _configTelleNo.SerialStopBits = dlg.SerialStopBits;
                        changed = true;
                    }

                    if (!string.Equals(dlg.SerialFlowControl, _configTelleNo.SerialFlowControl, StringComparison.OrdinalIgnoreCase))
                    {
                        _configTelleNo.SerialFlowControl = dlg.SerialFlowControl;
                        changed = true;
                    }

                    // Store sample firmware paths per model
                    if (!string.Equals(dlg.SampleFirmwareE950Path,
                                       _configTelleNo.PvSampleFirmwareE950,
                                       StringComparison.OrdinalIgnoreCase))
                    {
                        _configTelleNo.PvSampleFirmwareE950 = dlg.SampleFirmwareE950Path;
                        changed = true;
                    }
                    if (!string.Equals(dlg.SampleFirmwareEdgePath,
                                       _configTelleNo.PvSampleFirmwareEdge,
                                       StringComparison.OrdinalIgnoreCase))
                    {
                        _configTelleNo.PvSampleFirmwareEdge = dlg.SampleFirmwareEdgePath;
                        changed = true;
                    }
                    if (!string.Equals(dlg.SampleFirmwareEdgePlusPath,
                                       _configTelleNo.PvSampleFirmwareEdgePlus,
                                       StringComparison.OrdinalIgnoreCase))
                    {
                        _configTelleNo.PvSampleFirmwareEdgePlus = dlg.SampleFirmwareEdgePlusPath;
                        changed = true;
                    }
                    // Auto status poll toggle
                    if (dlg.EnableStatusAutoPoll != _configTelleNo.PvStatusAutoPollEnabled)
                    {
                        _configTelleNo.PvStatusAutoPollEnabled = dlg.EnableStatusAutoPoll;
                        changed = true;
                    }

                    // Poll interval (clamped)
                    int newInterval;
                    // Clamped to 200–5000 ms before the comparison, so "100" stores 200, which the
                    // poller then raises to 500. Text that does not parse keeps the current
                    // interval.
                    if (int.TryParse(dlg.StatusPollIntervalMs, out newInterval))
                    {
                        if (newInterval < 200) newInterval = 200;
                        if (newInterval > 5000) newInterval = 5000;

                        if (newInterval != _configTelleNo.PvStatusPollIntervalMs)
                        {
                            _configTelleNo.PvStatusPollIntervalMs = newInterval;
                            changed = true;
                        }
                    }
                    uint newPrintDelay;
                    // Valid non-negative text is stored. Empty or invalid text resets the delay to
                    // 0, which removes the pause between copies.
                    if (uint.TryParse(dlg.PrintDelayMs, out newPrintDelay))
                    {
                        if (_configTelleNo.PrintDelayMs != newPrintDelay)
                        {
                            _configTelleNo.PrintDelayMs = newPrintDelay;
                            changed = true;
                        }
                    }
                    else
                    {
                        // Invalid or empty → revert to default 0 ms delay.
                        if (_configTelleNo.PrintDelayMs != 0U)
                        {
                            _configTelleNo.PrintDelayMs = 0U;
                            changed = true;
                        }
                    }
                    if (changed)
                    {
                        _configTelleNo.Save();
                        ApplyRuntimeFlags();
                        UpdateStatusPollingState();
                        Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Pushes three settings into the live controls: the data log flag into the validation
        /// control, the visibility of the downloader's Cancel button (hidden when
        /// EnableCancelFirmwareDownload is true), and the model label switch.
        /// </summary>
        private void ApplyRuntimeFlags()
        {
            // DATA LOG: drive the PV control directly
            if (printValidationControl1 != null && !printValidationControl1.IsDisposed)
                printValidationControl1.DataLogEnabled = _configTelleNo.EnableDataLog;

            if (!firmwareDownloaderControl1.IsDisposed)
            {
                var cancelBtn = firmwareDownloaderControl1.CancelBtn;

                if (cancelBtn != null)
                    cancelBtn.Visible = !_configTelleNo.EnableCancelFirmwareDownload;
            }

            if (printValidationControl1 != null && !printValidationControl1.IsDisposed)
                printValidationControl1.ShowPrinterModel = _configTelleNo.PvShowPrinterModel;
        }

        private void PVLog(string msg, User_Controls.PrintValidationControl.LogLevel lvl = User_Controls.PrintValidationControl.LogLevel.Info)
        {
            // Writes to the validation control's log; before that control exists it does nothing.
            if (printValidationControl1 != null)
                printValidationControl1.AppendLog(msg, lvl);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
        }

        public void SetStatusBusy(bool busy)
        {
            // A call from another thread is re-posted to the UI thread with BeginInvoke and
            // returns at once. On the UI thread it starts the control's status loader.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => SetStatusBusy(busy)));
                return;
            }

            // Declaratively drive the PV control’s loader/status:
            printValidationControl1.BeginGetStatusUi();
        }
        
        private Task<TransportResult> TransportSendAndReceiveAsync(string portName, byte[] command)
        {
            // Opens its own SerialPort for each query from configuration values. Open failures and
            // I/O errors come back as a failed TransportResult with a message, and the port is
            // closed and disposed in finally.
            return Task.Run(() =>
            {
                if (string.IsNullOrWhiteSpace(portName))
                    return TransportResult.Fail("No port name provided.");
                if (command == null || command.Length == 0)
                    return TransportResult.Fail("Empty command.");

                SerialPort sp = null;
                try
                {
                    int baud = (int)_configTelleNo.PvSerialBaudRate;
                    // Enum.TryParse here is case-sensitive and matches member names, unlike
                    // ParseParity, so "even" falls back to no parity while "Even" works. Stop bits
                    // fall back to one in the same way.
                    var parity = Enum.TryParse(_configTelleNo.SerialParity, out Parity p) ? p : Parity.None;
                    int dataBits = (int)_configTelleNo.SerialDataBits;
                    var stopBits = Enum.TryParse(_configTelleNo.SerialStopBits, out StopBits s) ? s : StopBits.One;

                    // Flow control is always off for status queries, whatever the configuration
                    // says.
                    sp = new SerialPort(portName, baud, parity, dataBits, stopBits)
                    {
                        Handshake = Handshake.None,
                        ReadTimeout = 50,   // small; we'll loop our own read window
                        WriteTimeout = 200
                    };

                    try { sp.Open(); }
                    catch (UnauthorizedAccessException ex) { return TransportResult.Fail($"Access denied to {portName}. Is it already open or blocked by another app?", ex); }
                    catch (IOException ex) { return TransportResult.Fail($"I/O error opening {portName}. Device unplugged or driver issue.", ex); }
                    catch (Exception ex) { return TransportResult.Fail($"Failed to open {portName}. {ex.Message}", ex); }

                    try
                    {
                        // Flush any leftovers
                        sp.DiscardInBuffer();
                        sp.DiscardOutBuffer();

                        // Write the request
                        sp.Write(command, 0, command.Length);

                        // ---- Read window ----
                        // Collect bytes for up to ~600ms total,
                        // stopping early after ~150ms without a new byte.
                        var buf = new List<byte>(64);
                        // sinceLastByte starts together with the overall clock, so a printer that
                        // never replies ends the loop after about 150 ms (checked at each 50 ms
                        // read timeout), not after 600 ms. A reply whose last byte arrives at 40
                        // ms ends the loop near 190 ms.
                        var overall = Stopwatch.StartNew();
                        var sinceLastByte = Stopwatch.StartNew();

                        const int overallMaxMs = 600;   // hard cap per query
                        const int idleAfterDataMs = 150;   // stop when the line goes idle

                        // The 600 ms cap bounds a reply that keeps streaming without a 150 ms gap.
                        while (overall.ElapsedMilliseconds < overallMaxMs)
                        {
                            try
                            {
                                int b = sp.ReadByte(); // blocking but short due to ReadTimeout=50
                                buf.Add((byte)b);
                                sinceLastByte.Restart();
                            }
                            catch (TimeoutException)
                            {
                                // No byte this instant; stop once the line has been silent long enough.
                                if (sinceLastByte.ElapsedMilliseconds >= idleAfterDataMs)
                                    break;
                            }
                        }

                        // An empty reply is still a success with zero bytes; the caller decides
                        // what it means.
                        return TransportResult.Success(buf.ToArray());
                    }
                    catch (IOException ex) { return TransportResult.Fail("I/O error during read/write.", ex); }
                    catch (InvalidOperationException ex) { return TransportResult.Fail("Serial port is not open or is in an invalid state.", ex); }
                    catch (Exception ex) { return TransportResult.Fail("Unexpected serial error.", ex); }
                }
                finally
                {
                    if (sp != null)
                    {
                        try { sp.Close(); } catch { }
                        try { sp.Dispose(); } catch { }
                    }
                }
            });
        }

        public sealed class TransportResult
        {
            public bool Ok { get; private set; }
            public byte[] Data { get; private set; }
            public string Error { get; private set; }
            public Exception Exception { get; private set; }

            private TransportResult() { }
            /// <summary>
            /// Success replaces null data with an empty array, and Fail replaces a null message
            /// with "Unknown error".
            /// </summary>
            public static TransportResult Success(byte[] data) => new TransportResult { Ok = true, Data = data ?? new byte[0] };
            public static TransportResult Fail(string error, Exception ex = null) => new TransportResult { Ok = false, Error = error ?? "Unknown error", Exception = ex };
        }

        /// <summary>
        /// A blank port renders a not-ready status and returns. Otherwise it builds the status
        /// command for the model key, mirrors it to the IO console, sends it, trims the reply to
        /// the status frame and decodes it with that model's decoder. An I/O failure renders
        /// not-ready with a timestamp; an empty reply renders a null status.
        /// </summary>
        private async Task QueryAndRenderStatusAsync(string portName, string modelKey)
        {
            if (string.IsNullOrWhiteSpace(portName))
            {
                printValidationControl1.AppendLogLine("No printer port selected.", User_Controls.PrintValidationControl.LogLevel.Info);
                printValidationControl1.RenderStatus(new StatusDto { Ready = false, Raw = new byte[0] });
                return;
            }

            string effectiveModelKey = modelKey;
            if (string.IsNullOrWhiteSpace(effectiveModelKey)
             || string.Equals(effectiveModelKey, "UNKNOWN", StringComparison.OrdinalIgnoreCase))
            {
                var sel = printValidationControl1.SelectedComPort;
                // Only an informational note is logged; the unknown key is still passed unchanged
                // to the command builder and the decoder.
                if (sel != null && sel.Contains("0403:6001")) // VID==0403 && PID==6001
                {
                    printValidationControl1.AppendLogLine("Note: This USB-Serial adapter can be used with Edge, Edge+, and Epic 950 printers. The printer model shown here is informational and reflects what was last selected on the Firmware Download tab. Printing and status will work as long as the COM port is connected to a supported printer.",
                        User_Controls.PrintValidationControl.LogLevel.Info);
                }
            }

            byte[] command = PrinterCommandBuilder.BuildGetStatusCommand(effectiveModelKey);
            // Here the details switch is read from MainForm.Config, whereas other methods of the
            // form read _configTelleNo.
            if (MainForm.Config.ShowPrinterStatusDetails)
            {
                printValidationControl1.AppendLog("TX[" + effectiveModelKey + "] → " + portName + ": " + ToHex(command), User_Controls.PrintValidationControl.LogLevel.Info);
            }
            // The TX bytes are mirrored before sending, so the console shows the request even when
            // the transfer fails.
            printValidationControl1.EnqueueIoTx(command, command.Length);
            
            var xfer = await TransportSendAndReceiveAsync(portName, command);

            if (!xfer.Ok)
            {
                printValidationControl1.AppendLogLine("Status I/O failed on " + portName + ": " + xfer.Error, User_Controls.PrintValidationControl.LogLevel.Info);

                printValidationControl1.RenderStatus(new StatusDto
                {
                    Ready = false,
                    Raw = new byte[0],
                    RawAscii = string.Empty,
                    Timestamp = DateTime.Now
                });
                return;
            }

            var raw = ExtractStatusFrame(xfer.Data ?? (new byte[0]));
            if (MainForm.Config.ShowPrinterStatusDetails)
            {
                printValidationControl1.AppendLog("RX[" + effectiveModelKey + "] ← " + portName + ": " + ToHex(raw), User_Controls.PrintValidationControl.LogLevel.Info);
            }
            IPrinterStatusDecoder decoder = DalriZo.RBAC_PV.PrintingValidation.Services.StatusDecoders.For(effectiveModelKey);
            StatusDto dto = null;

            if (raw.Length != 0)
            {
                // Decoding is skipped for an empty frame, which leaves dto null for RenderStatus.
                dto = decoder.Decode(raw);
            }
            printValidationControl1.EnqueueIoRx(raw, raw.Length);
            // Blocks until the mirror flush finishes; errors are ignored.
            try { printValidationControl1.FlushIoAsync(1200, 40).GetAwaiter().GetResult(); } catch { }
            printValidationControl1.RenderStatus(dto);
        }

        /// <summary>
        /// Example: 00 1D 79 05 gives 1D 79 05. Bytes before the first marker are dropped and
        /// everything after it is kept. The loop stops one byte short of the end, so a lone 1D as
        /// the last byte is not a match.
        /// </summary>
        private static byte[] ExtractStatusFrame(byte[] raw)
        {
            if (raw == null || raw.Length == 0) return Array.Empty<byte>();
            for (int i = 0; i < raw.Length - 1; i++)
            {
                if (raw[i] == 0x1D && raw[i + 1] == 0x79)
                {
                    int len = raw.Length - i; // to end of buffer
                    var frame = new byte[len];
                    Array.Copy(raw, i, frame, 0, len);
                    return frame;
                }
            }
            // If no GS y found, return raw as-is (decoders may still be OK with off-spec responses)
            return raw;
        }

        private void ConfigureHelpMenu()
        {
            if (userGuideToolStripMenuItem == null)
                return;

            // The item's state is set once, at Load; the click handler checks for the file again
            // before opening it.
            bool hasHelp = HelpFileExists();
            userGuideToolStripMenuItem.Enabled = hasHelp;
        }

        /// <summary>
        /// The User Guide item is enabled only when Help\TelleNoHelp.html exists under the startup
        /// folder.
        /// </summary>
        private static bool HelpFileExists()
        {
            var baseDir = Application.StartupPath;
            var helpPath = Path.Combine(Path.Combine(baseDir, "Help"), "TelleNoHelp.html");
            return File.Exists(helpPath);
        }

        private void UserGuideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!HelpFileExists())
                return;

            // One help window per form: a closed or disposed window is replaced, and an open one
            // is brought to the front. FormClosed clears the field so the next click creates a new
            // window.
            if (_helpForm == null || _helpForm.IsDisposed)
            {
                _helpForm = new TelleNoHelpForm("fw-downloader");
                _helpForm.StartPosition = FormStartPosition.CenterParent;
                _helpForm.FormClosed += (s, args) => { _helpForm = null; };
                _helpForm.Show();
            }
            else
            {
                _helpForm.BringToFront();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The timers are not in components: stop them with the window.
                _statusPollTimer?.Dispose();
                _devChangeDebounceTimer?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The order in which the tabs are added fixes the indices the code relies
        /// on, firmware page at 0 and validation page at 1. Exit closes the form, and the
        /// constructor replaces both tabs' contents.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.exitItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.applicationConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userGuideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lblSelectedInterface = new System.Windows.Forms.Label();
            this.tabPrintValidationPage = new System.Windows.Forms.TabPage();
            this.tabFwDownloaderPage = new System.Windows.Forms.TabPage();
            this.SalesTabControl = new System.Windows.Forms.TabControl();
            this.menuStrip.SuspendLayout();
            this.SalesTabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.GripMargin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.menuStrip.ImageScalingSize = new System.Drawing.Size(28, 28);
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.settingsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(996, 38);
            this.menuStrip.TabIndex = 0;
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitItem});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Size = new System.Drawing.Size(62, 34);
            this.fileMenu.Text = "File";
            // 
            // exitItem
            // 
            this.exitItem.Name = "exitItem";
            this.exitItem.Size = new System.Drawing.Size(164, 40);
            this.exitItem.Text = "Exit";
            this.exitItem.Click += (s, e) => Close();
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.applicationConfigToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(105, 34);
            this.settingsToolStripMenuItem.Text = "Settings";
            // 
            // applicationConfigToolStripMenuItem
            // 
            this.applicationConfigToolStripMenuItem.Name = "applicationConfigToolStripMenuItem";
            this.applicationConfigToolStripMenuItem.Size = new System.Drawing.Size(318, 40);
            this.applicationConfigToolStripMenuItem.Text = "Application Config...";
            this.applicationConfigToolStripMenuItem.Click += new System.EventHandler(this.ApplicationConfigToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.userGuideToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(74, 34);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // userGuideToolStripMenuItem
            // 
            this.userGuideToolStripMenuItem.Name = "userGuideToolStripMenuItem";
            this.userGuideToolStripMenuItem.Size = new System.Drawing.Size(232, 40);
            this.userGuideToolStripMenuItem.Text = "User Guide";
            this.userGuideToolStripMenuItem.Click += new System.EventHandler(this.UserGuideToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(232, 40);
            this.aboutToolStripMenuItem.Text = "About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutSalesToolStripMenuItem_Click);
            // 
            // lblSelectedInterface
            // 
            this.lblSelectedInterface.AutoSize = true;
            this.lblSelectedInterface.Location = new System.Drawing.Point(12, 9);
            this.lblSelectedInterface.Name = "lblSelectedInterface";
            this.lblSelectedInterface.Size = new System.Drawing.Size(334, 30);
            this.lblSelectedInterface.TabIndex = 1;
            this.lblSelectedInterface.Text = "Selected Interface: Interface Name";
            // 
            // tabPrintValidationPage
            // 
            this.tabPrintValidationPage.BackColor = System.Drawing.Color.FromArgb(0, 56, 215);
            this.tabPrintValidationPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabPrintValidationPage.Location = new System.Drawing.Point(4, 36);
            this.tabPrintValidationPage.Name = "tabPrintValidationPage";
            this.tabPrintValidationPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabPrintValidationPage.Size = new System.Drawing.Size(988, 535);
            this.tabPrintValidationPage.TabIndex = 1;
            this.tabPrintValidationPage.Text = "Print Validation";
            // 
            // tabFwDownloaderPage
            // 
            this.tabFwDownloaderPage.BackColor = System.Drawing.Color.FromArgb(0, 56, 215);
            this.tabFwDownloaderPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabFwDownloaderPage.Location = new System.Drawing.Point(4, 36);
            this.tabFwDownloaderPage.Name = "tabFwDownloaderPage";
            this.tabFwDownloaderPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabFwDownloaderPage.Size = new System.Drawing.Size(988, 535);
            this.tabFwDownloaderPage.TabIndex = 0;
            this.tabFwDownloaderPage.Text = "Firmware Downloader";
            // 
            // SalesTabControl
            // 
            this.SalesTabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.SalesTabControl.Controls.Add(this.tabFwDownloaderPage);
            this.SalesTabControl.Controls.Add(this.tabPrintValidationPage);
            this.SalesTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SalesTabControl.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.SalesTabControl.ItemSize = new System.Drawing.Size(128, 32);
            this.SalesTabControl.Location = new System.Drawing.Point(0, 38);
            this.SalesTabControl.Name = "SalesTabControl";
            this.SalesTabControl.Padding = new System.Drawing.Point(14, 6);
            this.SalesTabControl.SelectedIndex = 0;
            this.SalesTabControl.Size = new System.Drawing.Size(996, 575);
            this.SalesTabControl.TabIndex = 7;
            // 
            // SalesFirmwareDownloadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 30F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(996, 613);
            this.Controls.Add(this.SalesTabControl);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.lblSelectedInterface);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.MainMenuStrip = this.menuStrip;
            this.MinimumSize = new System.Drawing.Size(890, 540);
            this.Name = "SalesFirmwareDownloadForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DorleNix Tools - FW & PV";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.SalesTabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
