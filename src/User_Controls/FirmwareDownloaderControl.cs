/*
 * A WinForms control for a serial-only firmware flashing panel: it collects a COM endpoint, a baud
 * preset and a .cbt file path, and raises events so the parent form does the device work. The
 * parent pushes results back through SetEndpoints, SetPrinterInfo, SetCompatibilityOk and
 * SetState, or runs a transfer through RunDownloadAsync, which drives the progress bar and log and
 * then locks the panel. A UiState value plus the compatibility flag decide which buttons are
 * enabled, and ValidateInputs reapplies that state after each input change. The _isInitializing
 * flag mutes change handlers during programmatic updates, and settings go to the shared
 * configuration through an 800 ms debounced save. The expected order is: assign Config, Load,
 * Refresh, SetEndpoints, select, download, then refresh again to leave the post-download lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalriZo.Common;
using DalriZo.Configuration;

namespace DalriZo.User_Controls
{
    public partial class FirmwareDownloaderControl : UserControl
    {
        /// <summary>
        /// Starts at PreRefresh, so endpoint selection, info and download stay disabled until the
        /// parent passes a non-empty list to SetEndpoints, which moves the state to Ready.
        /// </summary>
        private FirmwareDownloaderControl.UiState _state = FirmwareDownloaderControl.UiState.PreRefresh;

        // This control doesn't own the config; parent assigns it.
        private ConfigurationTelleNo _config;

        /// <summary>
        /// Holds the last reason given to SetCompatibilityOk; the next call compares against it
        /// ignoring case, so a repeated block reason is logged only once.
        /// </summary>
        private string _compatMsgPrev;

        /// <summary>
        /// Deterministic compatibility gate set by the parent form.
        /// Download stays disabled unless SetCompatibilityOk() says OK.
        /// </summary>
        private bool _compatOk = true;

        // ---- LOG ----
        private const int MaxLogChars = 200_000;   // Set higher/lower if you want.
        /// <summary>
        /// Set while the control changes endpoint, file or baud values itself; the TextChanged,
        /// SelectedIndexChanged and ValueChanged handlers return early while it is true, so
        /// programmatic updates do not persist, log or raise events.
        /// </summary>
        private bool _isInitializing;

        // simple duplicate suppression (optional)
        private string _lastLog;
        /// <summary>
        /// Time of the last written log line; together with _lastLog it drops an identical message
        /// repeated within 1500 ms.
        /// </summary>
        private DateTime _lastLogAt;

        // ---- ENDPOINT/PRINTER ----
        // When endpoints refresh, remember what to restore from config.
        private string _pendingEndpointText;

        /// <summary>
        /// Right-click menu for the log box, built once in the constructor.
        /// </summary>
        private ContextMenuStrip _statusLogContextMenu;

        // Preset the 5 baud steps so the small list stays identical to before.
        private readonly int[] _baudOptions = new[] { 9600, 19200, 38400, 115200, 460800 };

        // --- Tooltips ---
        private readonly ToolTip _toolTip = new ToolTip();

        /// <summary>
        /// Each button raises one of these events and does no device I/O itself; the parent does
        /// the work and reports back through the public methods.
        /// </summary>
        public event EventHandler DownloadRequested;
        public event EventHandler AbortRequested;
        public event EventHandler RefreshEndpointsRequested;
        public event EventHandler GetPrinterInfoRequested;
        public event EventHandler<string> LogProduced;
        public event EventHandler FirmwarePathChanged;
        public event EventHandler EndpointChanged;

        /// <summary>
        /// Setting a non-null configuration applies the cancel policy at once: Abort is hidden when
        /// EnableCancelFirmwareDownload is true. The stored path, endpoint and baud tick are read
        /// only in Load, so a Config assigned after Load gets only this visibility rule.
        /// </summary>
        public ConfigurationTelleNo Config
        {
            get { return _config; }
            set
            {
                _config = value;
                if (_config != null)
                    this.btnAbort.Visible = !_config.EnableCancelFirmwareDownload;
            }
        }

        /// <summary>
        /// True only in PostDownloadLock, which FreezePostDownload enters; ClearLockAfterRefresh or
        /// a SetEndpoints call moves the state out of it.
        /// </summary>
        public bool IsLocked
        {
            get { return _state == UiState.PostDownloadLock; }
        }

        /// <summary>
        /// Returns the download button itself so the host can use it directly; its Enabled state is
        /// still driven by SetState.
        /// </summary>
        public Button AcceptBtn
        {
            get { return this.btnDownload; }
        }

        public Button CancelBtn
        {
            get { return this.btnAbort; }
        }

        /// <summary>
        /// The getter clamps the slider tick and indexes the preset table, e.g. tick 3 gives
        /// 115200. The setter snaps any number to the nearest preset: 57600 is 19200 from 38400 and
        /// 57600 from 115200, so it becomes tick 2. The explicit UpdateBaudUiFromTick call also
        /// updates the label and the config when the tick is unchanged, because then no
        /// ValueChanged event fires.
        /// </summary>
        public int BaudRate
        {
            get { return _baudOptions[Clamp(this.tbarBaud.Value, this.tbarBaud.Minimum, this.tbarBaud.Maximum)]; }
            set
            {
                int tick = ClosestBaudIndex(value);
                this.tbarBaud.Value = tick;
                this.UpdateBaudUiFromTick(tick, persist: true);
            }
        }

        public string SelectedComPort
        {
            get
            {
                // An EndpointItem that carries its own port name is used as is, with no text
                // parsing.
                var item = this.cmbEndpoint.SelectedItem as EndpointItem;
                if (item != null && !string.IsNullOrWhiteSpace(item.ComPortName))
                    return item.ComPortName;

                // Plain string items and typed text are searched for a whole-word COM followed by
                // digits, ignoring case, e.g. "USB Serial (com7)" gives "COM7"; with no match the
                // result is null.
                string text = this.cmbEndpoint.SelectedItem?.ToString() ?? this.cmbEndpoint.Text ?? string.Empty;
                var match = Regex.Match(text, @"\bCOM\d+\b", RegexOptions.IgnoreCase);
                if (!match.Success)
                    return null;
                return match.Value.ToUpperInvariant();
            }
        }

        public string SelectedBaudText
        {
            // The label mirrors the current preset through UpdateBaudUiFromTick; the tick number
            // is returned only if the label is null.
            get { return this.lblBaudVal?.Text ?? this.tbarBaud.Value.ToString(); }
        }

        public string SelectedStopBits
        {
            // Stop bits and the handshake profile are fixed values, not read from any control.
            get { return StopBits.Two.ToString(); }
        }

        public string SelectedHandshakeProfile
        {
            get { return "RTS/CTS+XON/XOFF"; }
        }

        /// <summary>
        /// When set, choosing a sample item also resolves its path through this catalog by key, in
        /// addition to the Config-based handler.
        /// </summary>
        public PvSampleFirmwareCatalog SampleFirmwareCatalog { get; set; }

        public FirmwareDownloaderControl()
        {
            // Order matters: the designer builds the controls, tooltips attach to them, and the
            // sample list is filled and set to index 0 before WireUi attaches handlers, so that
            // first selection triggers none of them.
            this.InitializeComponent();
            this.ConfigureTooltips();
            UIHelper.BoldGroupBoxHeader(this.grpComm);
            UIHelper.BoldGroupBoxHeader(this.grpInfo);
            UIHelper.BoldGroupBoxHeader(this.grpDownload);

            // Populate sample firmware dropdown
            this.cmbSampleFirmware.Items.Add("(None – use custom file)");
            // These item texts must match, character for character including the dash, the switch
            // in the catalog handler and the names passed to SetSampleFirmwareCombo.
            this.cmbSampleFirmware.Items.Add("Epic Edge – PV sample firmware");
            this.cmbSampleFirmware.Items.Add("Epic Edge+ – PV sample firmware");
            this.cmbSampleFirmware.Items.Add("Epic 950 – PV sample firmware");
            this.cmbSampleFirmware.SelectedIndex = 0; // default to "(None..)" unless catalog is set
            // Set here and cleared only at the end of Load, so any property assignment between
            // construction and Load stays silent.
            this._isInitializing = true;
            this.ConfigureStatusLogContextMenu();

            Load += FirmwareDownloaderControl_Load;
            this.WireUi();
        }

        /// <summary>
        /// Runs when the control is first loaded and restores only stored UI values (file path,
        /// pending endpoint text, baud tick) without scanning or probing devices.
        /// </summary>
        private void FirmwareDownloaderControl_Load(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            // Set again so the FirmwarePath assignment below neither syncs the sample combo nor
            // raises FirmwarePathChanged, and the slider's ValueChanged handler returns early.
            _isInitializing = true;
            try
            {
                // IMPORTANT:
                // Do NOT touch printer/device state here (no scan, no probing).
                // Just show whatever the parent chose (panel may be hidden).

                if (this.Config != null)
                {
                    // UI policy: optionally hide Cancel button
                    this.btnAbort.Visible = !this.Config.EnableCancelFirmwareDownload;

                    // Load firmware file path (but DO NOT activate endpoints/devices here)
                    if (!string.IsNullOrEmpty(this.Config.FirmwareFileNameText))
                        this.FirmwarePath = this.Config.FirmwareFileNameText;

                    // Endpoint restore is DEFERRED until SetEndpoints() is called by the parent
                    _pendingEndpointText = this.Config.LastSelectedEndpointText;

                    // No live printer interaction here
                    // cmbEndpoint must remain empty until SetEndpoints() is called
                    this.cmbEndpoint.SelectedIndex = -1;
                    // All three are cleared so neither SelectedItem nor leftover editable text
                    // counts as a selection in SetState.
                    this.cmbEndpoint.SelectedItem = null;
                    this.cmbEndpoint.Text = string.Empty;

                    // Baud slider restore
                    if (this.Config.TbarBaudValue >= this.tbarBaud.Minimum && this.Config.TbarBaudValue <= this.tbarBaud.Maximum)
                        this.tbarBaud.Value = this.Config.TbarBaudValue;
                    // With persist false, restoring the stored tick does not write it back; a
                    // stored tick outside the slider range is ignored and the designer default (4,
                    // the 460800 preset) remains.
                    this.UpdateBaudUiFromTick(this.tbarBaud.Value, persist: false);
                }

                // This panel is Serial-only; never switch radios/devices
                if (this.cmbInterface.Items.Contains("Serial"))
                    this.cmbInterface.SelectedItem = "Serial";
                else
                    this.cmbInterface.Items.Add("Serial");

                // Assigned again after the branch so the item added in the else path also becomes
                // the selection.
                this.cmbInterface.SelectedItem = "Serial";
                this.cmbInterface.Enabled = false; // force locked
            }
            finally
            {
                // IMPORTANT: end init BEFORE validation so the right buttons get enabled
                _isInitializing = false;
                this.ValidateInputs();
            }
        }

        // ---------- DEBOUNCED CONFIG SAVE ----------
        private System.Windows.Forms.Timer _saveDebounceTimer;

        /// <summary>
        /// Debounces saves: each call restarts an 800 ms WinForms timer, so a burst such as
        /// dragging the slider across several ticks ends in one Config.Save 800 ms after the last
        /// change. The timer is created on first use and ticks on the UI thread.
        /// </summary>
        private void RequestConfigSave()
        {
            if (_saveDebounceTimer == null)
            {
                _saveDebounceTimer = new System.Windows.Forms.Timer { Interval = 800 };
                _saveDebounceTimer.Tick += (s, e) =>
                {
                    // Stopped first so the save runs once per burst instead of every 800 ms.
                    _saveDebounceTimer.Stop();
                    Config?.Save();
                };
            }
            // Stop followed by Start resets the countdown to a full 800 ms.
            _saveDebounceTimer.Stop();
            _saveDebounceTimer.Start();
        }
        private void WireUi()
        {
            // Runs once from the constructor. cmbSampleFirmware gets two SelectedIndexChanged
            // handlers, one resolving paths from Config and one from SampleFirmwareCatalog, and
            // both run on each change in the order they were attached.
            this.btnRefreshEndpoints.Click += BtnRefreshEndpoints_Click;
            this.btnGetPrinterInfo.Click += BtnGetPrinterInfo_Click;
            this.btnSelectFile.Click += BtnSelectFile_Click;
            this.btnDownload.Click += BtnDownload_Click;
            this.btnAbort.Click += BtnAbort_Click;

            // Drag & drop a .cbt onto the firmware path box
            this.txtFirmwareFile.AllowDrop = true;
            this.txtFirmwareFile.TextChanged += (s, e) =>
            {
                if (_isInitializing)
                    return;

                // Re-validates after each edit so Download reflects whether the text now names an
                // existing .cbt file.
                this.ValidateInputs();
                this.FirmwarePathChanged?.Invoke(this, EventArgs.Empty);
            };
            this.txtFirmwareFile.DragEnter += (s, e) =>
            {
                // Without Effect set to Copy the drop is refused, so drags that carry no files
                // show the no-drop cursor and DragDrop never fires.
                if (e.Data?.GetDataPresent(DataFormats.FileDrop) == true)
                    e.Effect = DragDropEffects.Copy;
            };

            this.txtFirmwareFile.DragDrop += (s, e) =>
            {
                var files = e.Data?.GetData(DataFormats.FileDrop) as string[];
                // Only the first dropped file is used. Its extension is checked ignoring case, so
                // "FW.CBT" is accepted; whether the file exists is left to IsInputValid.
                if (files?.Length > 0)
                {
                    var path = files[0];
                    if (string.Equals(Path.GetExtension(path), ".cbt", StringComparison.OrdinalIgnoreCase))
                    {
                        AppendLog("Selected: " + path);
                        this.FirmwarePath = path;
                    }
                    else
                    {
                        MessageBox.Show(this.FindForm(),
                                        "Please drop a .cbt firmware file.",
                                        "Invalid File",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                    }
                }
            };

            // Enable/disable controls based on sample firmware selection
            this.cmbSampleFirmware.SelectedIndexChanged += CmbSampleFirmware_SelectedIndexChangedFromConfig;

            // Commit endpoint selection
            this.cmbEndpoint.SelectedIndexChanged += CmbEndpoint_SelectedIndexChanged;
            // Not gated by _isInitializing; it stores the endpoint text directly in Config on each
            // committed pick.
            this.cmbEndpoint.SelectionChangeCommitted += CmbEndpoint_SelectionChangeCommitted;

            // Baud slider wiring
            this.tbarBaud.ValueChanged += TbarBaud_ValueChanged;
            this.cmbSampleFirmware.SelectedIndexChanged += CmbSampleFirmware_SelectedIndexChangedFromCatalog;
        }

        private void ConfigureStatusLogContextMenu()
        {
            // Returns without a menu if the log box was not created.
            if (this.txtStatus == null)
                return;

            this._statusLogContextMenu = new ContextMenuStrip();

            var saveMenuItem = new ToolStripMenuItem("Save Log…");
            saveMenuItem.Click += (s, e) => this.SaveStatusLogToFile();
            var clearMenuItem = new ToolStripMenuItem("Clear Log");
            clearMenuItem.Click += (s, e) => this.ClearStatusLog();

            this._statusLogContextMenu.Items.Add(saveMenuItem);
            this._statusLogContextMenu.Items.Add(new ToolStripSeparator());
            this._statusLogContextMenu.Items.Add(clearMenuItem);

            this.txtStatus.ContextMenuStrip = this._statusLogContextMenu;
        }

        private void SaveStatusLogToFile()
        {
            // Reads Text rather than Rtf, so the saved file is plain text without the log colors;
            // a whitespace-only log is refused with a message.
            string logText = this.txtStatus.Text;
            if (string.IsNullOrWhiteSpace(logText))
            {
                MessageBox.Show(this.FindForm(),
                                "There is no log content to save.",
                                "Save Log",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return;
            }

            using (var dlg = new SaveFileDialog())
            {
                dlg.Title = "Save Firmware Downloader Log";
                dlg.Filter = "Log files (*.log)|*.log|Text files (*.txt)|*.txt|All files (*.*)|*.*";
                dlg.DefaultExt = "log";
                dlg.AddExtension = true;
                dlg.FileName = "FirmwareDownloaderLog.log";

                var owner = this.FindForm();
                // The dialog is owned by the containing form when there is one, otherwise shown
                // without an owner.
                var result = (owner != null) ? dlg.ShowDialog(owner) : dlg.ShowDialog();

                if (result == DialogResult.OK)
                    File.WriteAllText(dlg.FileName, logText);
            }
        }

        private void ClearStatusLog()
        {
            // An empty log returns without prompting.
            if (this.txtStatus.TextLength == 0)
                return;

            var owner = this.FindForm();
            // The confirmation defaults to No (Button2), so pressing Enter does not clear the log.
            var confirm = (owner != null)
                ? MessageBox.Show(owner,
                    "Clear the log window?",
                    "Clear Log",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2)
                : MessageBox.Show(
                    "Clear the log window?",
                    "Clear Log",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2);

            if (confirm == DialogResult.Yes)
                this.txtStatus.Clear();
        }

        /// <summary>
        /// Called by the parent whenever compatibility is recomputed.
        /// Blocks/unblocks Download and logs the reason once when blocked.
        /// </summary>
        public void SetCompatibilityOk(bool ok, string messageIfNotOk = null)
        {
            // True when the flag flips or the message differs ignoring case: calling twice with
            // (false, "Mismatch") and then with (false, "MISMATCH") logs only on the first call.
            bool changed = (ok != _compatOk) || !string.Equals(messageIfNotOk, _compatMsgPrev, StringComparison.OrdinalIgnoreCase);
            _compatOk = ok;
            _compatMsgPrev = messageIfNotOk;
            // Logged only while Ready, so a reason that arrives during a busy or locked state is
            // stored but not shown. BeginInvoke posts the log line to the UI thread's message
            // queue, which needs the control's handle to exist.
            if (!ok && changed && this._state == UiState.Ready && !string.IsNullOrWhiteSpace(messageIfNotOk))
            {
                this.BeginInvoke((Action)(() => AppendLog(messageIfNotOk, LogLevel.Warning)));
            }
            // ValidateInputs re-runs SetState, whose Ready rule includes _compatOk when enabling
            // Download.
            this.ValidateInputs();
        }

        /// <summary>
        /// Freeze downloader after a download so Info/Download actions
        /// cannot be triggered until the endpoints are refreshed.
        /// </summary>
        public void FreezePostDownload()
        {
            // Enforce the "locked" rules via state (keeps everything consistent)
            SetState(UiState.PostDownloadLock);

            // SetState has already disabled every action; this line tells the user that Refresh
            // leads out of the lock.
            AppendLog("Endpoints locked - click Refresh to re-enable", LogLevel.Info);
        }

        /// <summary>
        /// Called after a Refresh.
        /// This clears the lock and allows firmware downloads again.
        /// </summary>
        public void ClearLockAfterRefresh()
        {
            // We reset the lock by moving to PreRefresh (still refusing actions),
            // and SetEndpoints() will move to Ready as normal.

            SetState(UiState.PreRefresh);
        }

        // -------- API (Parent calls these) --------

        /// <summary>Set/Get firmware file path (.cbt).</summary>
        public string FirmwarePath
        {
            // Returns the raw box text, untrimmed and possibly quoted; only IsInputValid strips
            // spaces and quotes.
            get { return this.txtFirmwareFile.Text; }
            set
            {
                // Kept so the change event fires only when the text actually differs, ignoring
                // case.
                string prev = this.txtFirmwareFile.Text ?? string.Empty;

                // ✅ DO NOT call FindForm() during InitializeComponent/designer construction.
                // If we're still constructing (or designer hasn't established host/site), keep it silent.
                this._isInitializing = this._isInitializing || this.DesignMode;
                // Assigning Text raises the box's TextChanged at once; that handler returns early
                // during init, otherwise it validates and raises FirmwarePathChanged.
                this.txtFirmwareFile.Text = value ?? string.Empty;

                // A null or empty value clears the box but leaves the stored path in Config
                // unchanged.
                if (!string.IsNullOrEmpty(value) && this.Config != null)
                {
                    this.Config.FirmwareFileNameText = value;
                    this.RequestConfigSave();
                }

                // Moves the caret to the end so a long path shows its file name instead of its
                // drive prefix; does nothing before the box's handle exists.
                this.RevealFileTail();

                if (!this._isInitializing)
                {
                    // Keeps the sample combo consistent with the path: a path equal to a
                    // configured sample selects its item, anything else selects the None entry.
                    UpdateSampleFirmwareSelection(value);
                }
                this.ValidateInputs();

                if (!this._isInitializing &&
                    !string.Equals(prev, this.txtFirmwareFile.Text, StringComparison.OrdinalIgnoreCase))
                {
                    this.FirmwarePathChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Chooses the configured PV sample firmware path based on the connected printer model.
        /// </summary>
        public void ApplyPvSampleFirmwareForModel(string printerModelText)
        {
            if (Config == null)
                return;

            // Trimmed and upper-cased so the token checks below ignore case and surrounding
            // spaces.
            string m = (printerModelText ?? string.Empty).Trim().ToUpperInvariant();
            string path = null;

            // The plus-variant check comes before the plain check because a plus model name also
            // contains the plain token, so such a name never reaches the last branch.
            if (m.Contains("EDGE+") || m.Contains("PLUS"))
                path = Config.PvSampleFirmwareEdgePlus;
            else if (m.Contains("950"))
                path = Config.PvSampleFirmwareE950;
            else if (m.Contains("EDGE"))
                path = Config.PvSampleFirmwareEdge;

            // An unmatched model and an unconfigured path both end here with a warning, leaving
            // FirmwarePath as it was.
            if (string.IsNullOrWhiteSpace(path))
            {
                AppendLog("No PV sample firmware is configured for the selected printer model.", LogLevel.Warning);
                return;
            }

            // Goes through the setter, so the path is persisted, the sample combo is synced and
            // validation re-runs.
            FirmwarePath = path;
        }

        /// <summary>Current interface selection (Serial/USB/etc.).</summary>
        public string SelectedInterface
        {
            // Always "Serial", whatever cmbInterface shows.
            get { return "Serial"; }
        }

        /// <summary>The firmware file to program (settable for programmatic assignment if needed).</summary>
        public string SelectedFirmwarePath
        {
            get { return this.FirmwarePath; }
            set { this.FirmwarePath = value; }
        }

        /// <summary>
        /// Backward-compatible toggle from the older plugin UI.
        /// Lets the host hide the endpoint dropdown without changing its stored value.
        /// </summary>
        public bool EndpointEnabled
        {
            // Any later SetState call overwrites this, since each defined state assigns
            // cmbEndpoint.Enabled.
            get { return this.cmbEndpoint.Enabled; }
            set { this.cmbEndpoint.Enabled = value; }
        }

        /// <summary>
        /// Selected endpoint metadata. Prefer this over parsing the endpoint text.
        /// </summary>
        public EndpointItem SelectedEndpointItem
        {
            // Null when nothing is selected or when the list holds plain strings from the string
            // overload of SetEndpoints.
            get { return this.cmbEndpoint.SelectedItem as EndpointItem; }
        }

        /// <summary>Backward-compatible selected endpoint text.</summary>
        public string SelectedEndpoint
        {
            get
            {
                // Returns the item's Text for EndpointItem entries, otherwise ToString of the
                // selected object, or null with no selection.
                var item = this.cmbEndpoint.SelectedItem as EndpointItem;
                if (item != null)
                    return item.Text;
                return this.cmbEndpoint.SelectedItem?.ToString();
            }
            set
            {
                // Muted so a programmatic selection neither persists LastSelectedEndpointText,
                // logs, nor raises EndpointChanged.
                _isInitializing = true;
                try
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        this.cmbEndpoint.SelectedIndex = -1;
                        // A return inside try still runs finally, so validation happens on every
                        // path.
                        return;
                    }

                    foreach (var item in this.cmbEndpoint.Items)
                    {
                        var text = item != null ? item.ToString() : null;
                        // Matches ignoring case, and the first matching item wins.
                        if (string.Equals(text, value, StringComparison.OrdinalIgnoreCase))
                        {
                            this.cmbEndpoint.SelectedItem = item;
                            return;
                        }
                    }

                    // With no matching item the text is only placed in the editable box, leaving
                    // no item selected, which SetState treats as no endpoint.
                    this.cmbEndpoint.Text = value;
                }
                finally
                {
                    _isInitializing = false;
                    this.ValidateInputs();
                }
            }
        }


        /// <summary>Populate the COM endpoint list (serial).</summary>
        public void SetEndpoints(IEnumerable<string> endpoints)
        {
            // Muted during repopulation so clearing and reselecting items does not persist an
            // empty endpoint or write log lines.
            _isInitializing = true;
            // Repainting is suspended until EndUpdate in finally, which runs even if an item add
            // throws.
            this.cmbEndpoint.BeginUpdate();

            try
            {
                this.cmbEndpoint.Items.Clear();
                // Entries are trimmed and duplicates dropped ignoring case, so " COM3 " and "com3"
                // give one item (the first seen); blank entries are skipped.
                var seen = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);

                if (endpoints != null)
                {
                    foreach (var ep in endpoints)
                    {
                        var item = (ep ?? "").Trim();
                        if (item.Length == 0) continue;
                        if (seen.Add(item))
                            this.cmbEndpoint.Items.Add(item);
                    }
                }

                // Selects the persisted endpoint if present, otherwise leaves nothing selected.
                this.ReselectLastOrFirst();
            }
            finally
            {
                this.cmbEndpoint.EndUpdate();
                _isInitializing = false;
            }

            // Decided after the flag is cleared so SetState sees the final selection. A non-empty
            // list goes to Ready even with nothing selected, which enables only the dropdown; an
            // empty or null list returns to PreRefresh. Either way this leaves PostDownloadLock.
            this.SetState(this.cmbEndpoint.Items.Count > 0 ? UiState.Ready : UiState.PreRefresh);
        }

        /// <summary>
        /// Populate endpoint items while preserving hidden metadata such as VID/PID/port/model.
        /// Use this instead of SetEndpoints(IEnumerable<string>) when the items carry that metadata.
        /// </summary>
        public void SetEndpoints(IEnumerable<EndpointItem> endpoints)
        {
            _isInitializing = true;
            this.cmbEndpoint.BeginUpdate();

            try
            {
                this.cmbEndpoint.Items.Clear();
                // The dedup key is the trimmed Text, but the original object is stored, so its
                // port, model, VID and PID stay with it.
                var seen = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);

                if (endpoints != null)
                {
                    foreach (var item in endpoints)
                    {
                        // Null items and items with blank text are skipped.
                        if (item == null) continue;
                        var text = (item.Text ?? "").Trim();
                        if (text.Length == 0) continue;

                        if (seen.Add(text))
                            this.cmbEndpoint.Items.Add(item);
                    }
                }

                // Matches on ToString, which for EndpointItem is its Text.
                this.ReselectLastOrFirst();

                // mirror plugin behavior:
                // if nothing selected after refresh, retry pending endpoint text
                if (this.cmbEndpoint.SelectedIndex < 0 &&
                    !string.IsNullOrWhiteSpace(_pendingEndpointText) &&
                    SelectByTextIfPresent(_pendingEndpointText))
                {
                    AppendLog(
                        "Previously saved device \"" + _pendingEndpointText + "\" is available and has been restored.",
                        LogLevel.Success);
                }
            }
            finally
            {
                this.cmbEndpoint.EndUpdate();
                _isInitializing = false;
            }

            // Same rule as the string overload: Ready with items, PreRefresh without.
            this.SetState(this.cmbEndpoint.Items.Count > 0 ? UiState.Ready : UiState.PreRefresh);
        }

        /// <summary>Clear the selected endpoint if the selection is invalid (e.g., USB gone).</summary>
        public void ClearSelectedEndpoint()
        {
            // All three assignments are muted so clearing does not persist an empty endpoint or
            // raise EndpointChanged.
            _isInitializing = true;
            try
            {
                this.cmbEndpoint.SelectedIndex = -1;
                this.cmbEndpoint.SelectedItem = null;
                this.cmbEndpoint.Text = string.Empty;
            }
            finally
            {
                _isInitializing = false;
            }
            // Validation disables Info and Download because no item is selected. Resetting
            // compatibility to OK with no message clears the stored reason, so the next block
            // counts as a change and is logged.
            this.ValidateInputs();
            this.SetCompatibilityOk(true, null);
        }
        private void ReselectLastOrFirst()
        {
            // Reads the persisted text at call time, so a value saved since Load is used.
            string last = Config?.LastSelectedEndpointText; // persisted endpoint selection
            if (!string.IsNullOrEmpty(last))
            {
                foreach (var item in this.cmbEndpoint.Items)
                {
                    var text = item != null ? item.ToString() : null;
                    // Compared with current-culture rules ignoring case; the first matching item
                    // is selected.
                    if (string.Equals(text, last, StringComparison.CurrentCultureIgnoreCase))
                    {
                        this.cmbEndpoint.SelectedItem = item;
                        return;
                    }
                }
            }
            this.cmbEndpoint.SelectedIndex = -1; // force explicit choice if not found
        }

        /// <summary>Display some basic printer info (boot/fw/flash).</summary>
        public void SetPrinterInfo(string boot, string fw, string flash)
        {
            // Null values show as empty boxes.
            this.txtBootRev.Text = boot ?? "";
            this.txtFwRev.Text = fw ?? "";
            this.txtFlashId.Text = flash ?? "";
        }

        /// <summary>Parent flips this to enable/disable controls during download.</summary>
        public void SetState(FirmwareDownloaderControl.UiState state)
        {
            // Stored before the enable rules run, so later ValidateInputs calls reapply the same
            // state.
            _state = state;

            bool inputsOk = IsInputValid();
            // Needs both a selected item and non-blank text; typed text without a matching item
            // does not count.
            bool endpointSelected = (this.cmbEndpoint.SelectedItem != null) && !string.IsNullOrWhiteSpace(this.cmbEndpoint.Text);

            switch (state)
            {
                case UiState.PreRefresh:
                    this.cmbEndpoint.Enabled = false;
                    this.btnGetPrinterInfo.Enabled = false;
                    this.btnDownload.Enabled = false;
                    this.btnAbort.Enabled = false;
                    break;

                // Only Ready reads the inputs: with a valid .cbt, an item selected and _compatOk
                // false, Info is enabled but Download is not.
                case UiState.Ready:
                    this.cmbEndpoint.Enabled = (this.cmbEndpoint.Items.Count > 0);
                    this.btnGetPrinterInfo.Enabled = endpointSelected;
                    this.btnDownload.Enabled = inputsOk && endpointSelected && _compatOk;
                    this.btnAbort.Enabled = false;
                    break;

                case UiState.InfoBusy:
                    this.cmbEndpoint.Enabled = false;
                    this.btnGetPrinterInfo.Enabled = false;
                    this.btnDownload.Enabled = false;
                    this.btnAbort.Enabled = false;
                    break;

                // Abort is the only action enabled while downloading, although the Config policy
                // may have hidden it.
                case UiState.DownloadBusy:
                    this.cmbEndpoint.Enabled = false;
                    this.btnGetPrinterInfo.Enabled = false;
                    this.btnDownload.Enabled = false;
                    this.btnAbort.Enabled = true;
                    break;
                case UiState.PostDownloadLock:
                    this.cmbEndpoint.Enabled = false;
                    this.btnGetPrinterInfo.Enabled = false;
                    this.btnDownload.Enabled = false;
                    this.btnAbort.Enabled = false;
                    break;
                // An undefined value is stored but leaves every control as it was.
                default:
                    break;
            }
        }


        /// <summary>
        /// Clear endpoint SELECTION only (UI state), without changing cmbEndpoint.Items.
        /// Used during PID identification when the SetEndpoints gate is closed.
        /// </summary>
        public void ClearSelectedEndpointUiOnly()
        {
            // Prevent recursion: ValidateInputs() -> SetState() -> ... -> ClearSelectedEndpointUiOnly()
            _isInitializing = true;
            try
            {
                // Same clearing steps as ClearSelectedEndpoint, muted so no selection handler
                // persists or logs the empty value.
                this.cmbEndpoint.SelectedIndex = -1;
                this.cmbEndpoint.SelectedItem = null;
                this.cmbEndpoint.Text = string.Empty;
            }
            finally
            {
                _isInitializing = false;
            }

            // Optional: one-time state refresh, but without re-triggering this handler
            this.ValidateInputs();

            // Also runs only once (guarded setter will return early if same value)
            this.SetCompatibilityOk(true, null);
        }

        /// <summary>
        /// Compares EndpointItem.Text directly and other items by ToString, ignoring case, and
        /// selects the first match by index. Its caller sets _isInitializing first, so the
        /// resulting SelectedIndexChanged is muted.
        /// </summary>
        private bool SelectByTextIfPresent(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;

            for (int i = 0; i < this.cmbEndpoint.Items.Count; i++)
            {
                var item = this.cmbEndpoint.Items[i];
                string itemText;

                var ei = item as EndpointItem;
                if (ei != null)
                    itemText = ei.Text;
                else
                    itemText = item != null ? item.ToString() : null;

                if (string.Equals(itemText, text, StringComparison.OrdinalIgnoreCase))
                {
                    this.cmbEndpoint.SelectedIndex = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps the chosen item to a path stored in Config by looking for tokens in the item text;
        /// a missing Config or the None entry does nothing.
        /// </summary>
        private void CmbSampleFirmware_SelectedIndexChangedFromConfig(object sender, EventArgs e)
        {
            if (this.Config == null)
                return;

            string selected = this.cmbSampleFirmware.SelectedItem as string;
            if (string.IsNullOrWhiteSpace(selected) || selected.StartsWith("(None"))
                return;

            string firmwarePath = null;
            // The plus check runs first because a plus item's text also contains the plain token.
            if (selected.Contains("Edge+") || selected.Contains("PLUS"))
                firmwarePath = this.Config.PvSampleFirmwareEdgePlus;
            else if (selected.Contains("Edge"))
                firmwarePath = this.Config.PvSampleFirmwareEdge;
            else if (selected.Contains("950"))
                firmwarePath = this.Config.PvSampleFirmwareE950;

            if (!string.IsNullOrWhiteSpace(firmwarePath))
            {
                // The setter persists the path and syncs the combo; SetSampleFirmwareCombo
                // detaches this handler during that sync, so it does not re-enter.
                this.FirmwarePath = firmwarePath;
                this.AppendLog("Selected sample firmware: " + firmwarePath);
            }
            else
            {
                this.AppendLog("Sample firmware path not configured.", LogLevel.Warning);
            }
        }

        // -------- UI handlers --------
        private void BtnRefreshEndpoints_Click(object sender, EventArgs e)
        {
            // Tell parent to scan + populate endpoints
            this.RefreshEndpointsRequested?.Invoke(this, EventArgs.Empty);

            // Don't manually repopulate here; parent will call SetEndpoints(...)
            if (this.Config != null &&
                !string.IsNullOrEmpty(this.Config.LastSelectedEndpointText) &&
                this.cmbEndpoint.Items.Contains(this.Config.LastSelectedEndpointText))
            {
                // The Refresh event runs its handlers synchronously; if the parent repopulated the
                // list during that call, the stored endpoint is restored here with the selection
                // handler muted, then validation, the log line and EndpointChanged are done
                // explicitly.
                _isInitializing = true;
                this.cmbEndpoint.SelectedItem = this.Config.LastSelectedEndpointText;
                _isInitializing = false;
                this.ValidateInputs();
                AppendLog("Endpoint selected: " + this.cmbEndpoint.Text, LogLevel.Info);
                this.EndpointChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void BtnGetPrinterInfo_Click(object sender, EventArgs e)
        {
            // Only raises the event; the parent reads the printer and fills the boxes through
            // SetPrinterInfo.
            this.GetPrinterInfoRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles user picks and unmuted programmatic changes: persists the endpoint text
        /// (requesting a save only when it differs ignoring case), logs, and when no firmware path
        /// is set yet picks a sample firmware for the endpoint.
        /// </summary>
        private void CmbEndpoint_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isInitializing)
                return;

            string text = this.cmbEndpoint.Text ?? string.Empty;

            // persist for restore (dropdown path is unchanged behaviorally)
            if (this.Config != null &&
                !string.Equals(this.Config.LastSelectedEndpointText, text, StringComparison.OrdinalIgnoreCase))
            {
                this.Config.LastSelectedEndpointText = text;
                this.RequestConfigSave();
            }

            this.AppendLog("Endpoint selected: " + text, LogLevel.Info);

            // Keep this local – DO NOT radio switch here
            if (string.IsNullOrWhiteSpace(this.FirmwarePath) && Config != null)
            {
                // Uses the item's Model when present, otherwise the display text, so plain string
                // endpoints are matched by their visible name.
                string modelForSample =
                    (this.cmbEndpoint.SelectedItem as EndpointItem)?.Model ?? text;

                ApplyPvSampleFirmwareForModel(modelForSample);
            }

            this.ValidateInputs();
            this.EndpointChanged?.Invoke(this, EventArgs.Empty);
        }

        private void CmbEndpoint_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Writes the text straight into Config without requesting a debounced save.
            if (this.Config != null)
                this.Config.LastSelectedEndpointText = this.cmbEndpoint.Text;
        }

        private void RevealFileTail()
        {
            if (txtFirmwareFile.IsHandleCreated && !txtFirmwareFile.IsDisposed)
            {
                txtFirmwareFile.SelectionStart = txtFirmwareFile.TextLength;
                txtFirmwareFile.SelectionLength = 0;
                txtFirmwareFile.ScrollToCaret();   // ensure caret is visible
            }
        }

        private void BtnSelectFile_Click(object sender, EventArgs e)
        {
            // CheckFileExists makes the dialog reject typed names of missing files. The filter
            // also offers All files, so a non-.cbt pick is accepted here and only IsInputValid
            // keeps Download disabled.
            using (var ofd = new OpenFileDialog
            {
                Filter = "DorleNix Firmware (*.cbt)|*.cbt|All files (*.*)|*.*",
                CheckFileExists = true
            })
            {
                var owner = this.FindForm();
                if (ofd.ShowDialog(owner) == DialogResult.OK)
                {
                    AppendLog("Selected: " + ofd.FileName);
                    this.FirmwarePath = ofd.FileName; // fires TextChanged => validation + event
                    // Syncs the sample combo again after the setter's own sync.
                    UpdateSampleFirmwareSelection(ofd.FileName);
                }
            }
        }

        private void BtnDownload_Click(object sender, EventArgs e)
        {
            // Re-checks the file at click time, since it may have been removed or renamed after
            // validation enabled the button; endpoint and compatibility are not re-checked here.
            if (!IsInputValid())
            {
                MessageBox.Show(this.FindForm(),
                                "Please select a valid .cbt file.",
                                "Firmware Downloader",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }
            // Parent shows modal progress dialog and runs the actual transfer logic.
            this.DownloadRequested?.Invoke(this, EventArgs.Empty);
        }

        private void BtnAbort_Click(object sender, EventArgs e)
        {
            // Parent decides whether to cancel; we just request cancel.
            this.AbortRequested?.Invoke(this, EventArgs.Empty);
        }

        private void TbarBaud_ValueChanged(object sender, EventArgs e)
        {
            // Muted during init so restoring the stored tick does not write it back or schedule a
            // save.
            if (_isInitializing)
                return;

            this.UpdateBaudUiFromTick(this.tbarBaud.Value, persist: true);
            RequestConfigSave();
        }

        /// <summary>
        /// Clamping guards the array index: tick 4 gives 460800, and a tick of 7 would be clamped
        /// to 4. With persist set, only the index is stored, not the baud number.
        /// </summary>
        private void UpdateBaudUiFromTick(int tick, bool persist)
        {
            // Map 0..4 → preset baud and update the label.
            tick = Clamp(tick, this.tbarBaud.Minimum, this.tbarBaud.Maximum);
            int baud = _baudOptions[tick];
            this.lblBaudVal.Text = baud.ToString();

            if (persist && this.Config != null)
                this.Config.TbarBaudValue = tick; // keep index model
        }

        private static int Clamp(int v, int min, int max)
        {
            if (v < min) return min;
            if (v > max) return max;
            return v;
        }

        /// <summary>
        /// Linear search for the smallest absolute difference. Ties keep the lower index because
        /// only a strictly smaller delta replaces best: 28800 is 9600 from both 19200 and 38400 and
        /// gives index 1.
        /// </summary>
        private int ClosestBaudIndex(int baud)
        {
            int best = 0;
            int bestDelta = int.MaxValue;
            for (int i = 0; i < _baudOptions.Length; i++)
            {
                int delta = Math.Abs(_baudOptions[i] - baud);
                if (delta < bestDelta) { bestDelta = delta; best = i; }
            }
            return best;
        }

        private bool IsInputValid()
        {
            // Trims whitespace, then quotes and spaces at both ends, so a pasted path wrapped in
            // quotes still validates; the path must exist and end in .cbt, ignoring case.
            var p = txtFirmwareFile.Text != null ? txtFirmwareFile.Text.Trim().Trim('"', ' ') : "";
            return p.Length > 0 && File.Exists(p) && string.Equals(Path.GetExtension(p), ".cbt", StringComparison.OrdinalIgnoreCase);
        }

        private bool HasEndpointSelected()
        {
            return (this.cmbEndpoint.SelectedItem != null) && !string.IsNullOrWhiteSpace(this.cmbEndpoint.Text);
        }

        private void ValidateInputs()
        {
            // While downloading, input changes leave the busy layout untouched; in any other state
            // the current state's enable rules run again.
            if (_state == UiState.DownloadBusy)
                return;

            // Reuse your state-driven enable logic
            this.SetState(_state);
        }

        // ---------------- LOG ----------------

        public void AppendLog(string message, LogLevel level = LogLevel.Info)
        {
            // The body runs inside try so ObjectDisposedException or InvalidOperationException,
            // for example BeginInvoke before a handle exists, drops the line instead of reaching
            // the caller.
            try
            {
                if (this.txtStatus.IsDisposed) return;

                if (this.txtStatus.InvokeRequired)
                {
                    // Calls from other threads are posted to the UI thread with the same
                    // arguments, and this call returns at once.
                    this.txtStatus.BeginInvoke((Action)(() => AppendLog(message, level)));
                    return;
                }
                // duplicate suppression (only blocks immediate repeats)
                if (string.Equals(message, _lastLog, StringComparison.OrdinalIgnoreCase)
                    && (DateTime.Now - _lastLogAt).TotalMilliseconds < 1500)
                {
                    // Suppression ignores case and only checks the single previous line, so A, B,
                    // A within 1500 ms all print.
                    return;
                }
                _lastLog = message;
                _lastLogAt = DateTime.Now;

                // Local time of day only, with no date.
                var ts = DateTime.Now.ToString("HH:mm:ss");
                var line = "[" + ts + "] " + message + Environment.NewLine;

                // fast append
                var box = this.txtStatus;

                if (box != null)
                {
                    Color color;
                    switch (level)
                    {
                        case LogLevel.Warning:
                            color = Color.DarkOrange;
                            break;
                        case LogLevel.Error:
                            color = Color.FromArgb(220, 0, 0);
                            break;
                        case LogLevel.Success:
                            color = Color.ForestGreen;
                            break;
                        default:
                            color = box.ForeColor;
                            break;
                    }

                    // Captured before appending so Select covers exactly the new line, including
                    // its newline characters.
                    int start = box.TextLength;
                    box.AppendText(line);
                    // Color ONLY the newly appended text
                    box.Select(start, line.Length);
                    box.SelectionColor = color;

                    // Leave caret at end and reset to normal color so
                    // future manual edits don't keep the injected color
                    box.SelectionLength = 0;
                    // Resetting the selection color makes text appended later start in the default
                    // color.
                    box.SelectionColor = box.ForeColor;
                }
                else
                {
                    // Fallback if control missing
                    if (txtStatus.TextLength > 0)
                        txtStatus.AppendText(Environment.NewLine);
                    txtStatus.AppendText(line);
                }
                // Always auto-scroll to bottom (no conditions)
                this.txtStatus.SelectionStart = txtStatus.TextLength;
                // Scrolls to the end after every line, even if the user had scrolled up.
                this.txtStatus.ScrollToCaret();

                // Cap by TextLength; keep the cap high.
                TrimLogIfNeeded();
            }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private void TrimLogIfNeeded()
        {
            if (txtStatus.TextLength <= MaxLogChars)
                return;  // No need to trim

            // Removes exactly the excess from the start: at 200,050 characters the first 50 go.
            // The cut can fall mid-line, leaving a partial first line.
            int charsToRemove = txtStatus.TextLength - MaxLogChars;

            // Cut from the top using RichTextBox-safe selection
            txtStatus.Select(0, charsToRemove);
            // Replacing the selection edits the rich text in place, so the remaining lines keep
            // their colors.
            txtStatus.SelectedText = string.Empty;

            // Keep view anchored at bottom
            txtStatus.SelectionStart = txtStatus.TextLength;
            txtStatus.ScrollToCaret();
        }

        public async Task RunDownloadAsync(
            Func<string, IProgress<int>, CancellationToken, Task<Tuple<bool, string>>> doDownloadAsync,
            CancellationToken token)
        {
            // Read once, so edits to the box during the transfer do not change the file passed to
            // the delegate.
            string filePath = this.FirmwarePath;

            // Progress<int> captures the current synchronization context, so when this runs on the
            // UI thread, worker reports update the bar there. Values are clamped to 0..100, e.g.
            // 130 becomes 100.
            var progress = new Progress<int>(delegate (int value)
            {
                this.progressBarDownload.Value = Math.Max(0, Math.Min(value, 100));
            });

            try
            {
                // Set before the await so Info, Download and the endpoint list stay disabled for
                // the whole transfer, and ValidateInputs leaves them that way.
                SetState(UiState.DownloadBusy);
                this.progressBarDownload.Value = 0;

                AppendLog("Starting download: " + filePath, LogLevel.Info);

                // The delegate returns a success flag and a message; the continuation resumes on
                // the captured context.
                var result = await doDownloadAsync(filePath, progress, token);

                bool ok = result.Item1;
                string message = result.Item2;

                // Counts as canceled when the token was signaled or the message equals the fixed
                // cancel text, ignoring case.
                bool canceled =
                token.IsCancellationRequested ||
                string.Equals(message, "Canceled by user.", StringComparison.OrdinalIgnoreCase);

                // A success result wins even when cancellation was also requested.
                if (ok)
                {
                    AppendLog("SUCCESS: " + message, LogLevel.Info);
                }
                else if (canceled)
                {
                    const string cancelMsg =
                        "⚠ Firmware download canceled by user. " +
                        "The printer may be in an unstable state. " +
                        "Please power-cycle the printer and then restart the firmware download.";

                    // Show a single WARNING line (no ERROR / EXCEPTION spam)
                    AppendLog(cancelMsg, LogLevel.Warning);
                }
                else
                {
                    AppendLog("ERROR: " + message, LogLevel.Error);
                }
            }
            catch (OperationCanceledException)
            {
                // A thrown OperationCanceledException gives the same single warning as a returned
                // cancel.
                const string cancelMsg =
                    "⚠ Firmware download canceled by user. " +
                    "The printer may be in an unstable state. " +
                    "Please power-cycle the printer and then restart the firmware download.";

                // Show a single WARNING line
                AppendLog(cancelMsg, LogLevel.Warning);
            }
            catch (Exception ex)
            {
                // Other exceptions are logged, not rethrown, so the caller's await completes
                // normally. The finally block then locks the panel for every outcome, success
                // included, until SetEndpoints or ClearLockAfterRefresh moves the state on.
                AppendLog("EXCEPTION: " + ex.Message, LogLevel.Error);
            }

            finally
            {
                // Post-download policy freeze:
                // Keep downloader UI locked so Info/Download actions cannot disturb
                // the newly enumerated post-flash mode.
                this.FreezePostDownload();
            }
        }

        private void ConfigureTooltips()
        {
            _toolTip.AutoPopDelay = 16000;   // visible for 16 seconds
            _toolTip.InitialDelay = 400;    // short hover delay
            _toolTip.ReshowDelay = 200;
            // ShowAlways shows the tooltips even when the containing form is not the active
            // window.
            _toolTip.ShowAlways = true;

            // Endpoint / Printer port dropdown
            _toolTip.SetToolTip(cmbEndpoint,
                "Lists available printer communication ports.\r\n" +
                "Select the port connected to your printer.");

            // Data Channel label (static text)
            _toolTip.SetToolTip(lblDataChannel,
                "Displays the currently selected data channel.\r\n" +
                "These entries are refreshed by clicking 'Refresh'.");

            // Refresh button
            _toolTip.SetToolTip(btnRefreshEndpoints,
                "Re-detects all connected printer ports and updates the Data Channel list.");

            // Baud Rate slider
            _toolTip.SetToolTip(tbarBaud,
                "Adjusts the communication speed (baud rate) for serial downloads.");

            // Baud Rate value label
            _toolTip.SetToolTip(lblBaudVal,
                "Displays the current baud rate.");

            // Printer Information / Read Printer Information button
            _toolTip.SetToolTip(btnGetPrinterInfo,
                "Queries the connected printer for bootloader, firmware, and flash information.");

            // Firmware file path
            _toolTip.SetToolTip(txtFirmwareFile,
                "Shows the selected firmware file (.cbt) to download.");

            // Browse button
            _toolTip.SetToolTip(btnSelectFile,
                "Browse for a firmware (.cbt) file to program into the printer.");

            // Download button
            _toolTip.SetToolTip(btnDownload,
                "Starts the firmware download process to the selected printer.");

            // Abort button
            _toolTip.SetToolTip(btnAbort,
                "Stops an in-progress download.");

            _toolTip.SetToolTip(txtStatus,
                "Real-time log output.\r\nRight-click to save or clear the log.");

            _toolTip.SetToolTip(cmbSampleFirmware,
                "Select a predefined sample firmware used for Print Validation.\r\n" +
                "Choosing a sample firmware automatically fills the Firmware File field.\r\n" +
                "Select '(None – use custom file)' to browse or use your own firmware file.");
        }

        /// <summary>
        /// Runs after the Config handler for the same change. It needs an EndpointItem selection;
        /// plain string endpoints count as none, so with the string overload of SetEndpoints this
        /// handler only warns.
        /// </summary>
        private void CmbSampleFirmware_SelectedIndexChangedFromCatalog(object sender, EventArgs e)
        {
            if (this.SampleFirmwareCatalog == null)
                return;

            // 🔥 Check if an endpoint is selected first
            if (this.SelectedEndpointItem == null)
            {
                this.AppendLog("Select a printer endpoint before choosing a sample firmware.", LogLevel.Warning);
                return;
            }

            string key = null;

            // Matches the exact item text; any other item, including None, returns without a key.
            switch (this.cmbSampleFirmware.SelectedItem as string)
            {
                case "Epic Edge – PV sample firmware":
                    key = "PV_SAMPLE_FW_EPIC_EDGE";
                    break;
                case "Epic Edge+ – PV sample firmware":
                    key = "PV_SAMPLE_FW_EPIC_EDGE_PLUS";
                    break;
                case "Epic 950 – PV sample firmware":
                    key = "PV_SAMPLE_FW_EPIC_950";
                    break;
                default:
                    return; // "(None..." selected - do nothing
            }

            string path = this.SampleFirmwareCatalog.GetPathByKey(key);

            // Unlike the Config handler, the catalog path must also exist on disk before it is
            // assigned.
            if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
            {
                this.FirmwarePath = path;
            }
            else
            {
                this.AppendLog("Configured sample firmware file is missing or invalid.", LogLevel.Warning);
            }
        }

        private void UpdateSampleFirmwareSelection(string selectedPath)
        {
            // A blank path or missing Config selects the None entry.
            if (string.IsNullOrWhiteSpace(selectedPath) || this.Config == null)
            {
                this.SelectNoneSampleFirmware();
                return;
            }

            // Both sides are trimmed and upper-cased, so paths that differ only in case or
            // surrounding spaces match, while other spellings such as relative paths do not.
            string normalizedSelectedPath = selectedPath.Trim().ToUpperInvariant();

            // Checked in a fixed order; if two configured paths are equal, the first branch wins.
            if (!string.IsNullOrWhiteSpace(this.Config.PvSampleFirmwareEdgePlus) &&
                normalizedSelectedPath == this.Config.PvSampleFirmwareEdgePlus.Trim().ToUpperInvariant())
            {
                this.SetSampleFirmwareCombo("Epic Edge+ – PV sample firmware");
                return;
            }

            if (!string.IsNullOrWhiteSpace(this.Config.PvSampleFirmwareEdge) &&
                normalizedSelectedPath == this.Config.PvSampleFirmwareEdge.Trim().ToUpperInvariant())
            {
                this.SetSampleFirmwareCombo("Epic Edge – PV sample firmware");
                return;
            }

            if (!string.IsNullOrWhiteSpace(this.Config.PvSampleFirmwareE950) &&
                normalizedSelectedPath == this.Config.PvSampleFirmwareE950.Trim().ToUpperInvariant())
            {
                this.SetSampleFirmwareCombo("Epic 950 – PV sample firmware");
                return;
            }

            this.SelectNoneSampleFirmware();
        }

        private void SetSampleFirmwareCombo(string itemText)
        {
            for (int i = 0; i < this.cmbSampleFirmware.Items.Count; i++)
            {
                if (string.Equals(this.cmbSampleFirmware.Items[i].ToString(), itemText, StringComparison.OrdinalIgnoreCase))
                {
                    // The Config handler is detached around the index change so syncing the combo
                    // from a path does not assign a path back; the catalog handler stays attached.
                    this.cmbSampleFirmware.SelectedIndexChanged -= CmbSampleFirmware_SelectedIndexChangedFromConfig;
                    this.cmbSampleFirmware.SelectedIndex = i;
                    this.cmbSampleFirmware.SelectedIndexChanged += CmbSampleFirmware_SelectedIndexChangedFromConfig;
                    return;
                }
            }
        }

        private void SelectNoneSampleFirmware()
        {
            for (int i = 0; i < this.cmbSampleFirmware.Items.Count; i++)
            {
                // Found by prefix rather than by index 0, so the None entry may sit anywhere in
                // the list.
                if (this.cmbSampleFirmware.Items[i].ToString().StartsWith("(None"))
                {
                    this.cmbSampleFirmware.SelectedIndexChanged -= CmbSampleFirmware_SelectedIndexChangedFromConfig;
                    this.cmbSampleFirmware.SelectedIndex = i;
                    this.cmbSampleFirmware.SelectedIndexChanged += CmbSampleFirmware_SelectedIndexChangedFromConfig;
                    return;
                }
            }
        }

        /// <summary>
        /// Display text plus metadata for an endpoint list entry. ToString returns Text (empty when
        /// null), which the combo displays and which the text-based matching compares.
        /// </summary>
        public class EndpointItem
        {
            public string Text { get; set; }
            public string Value { get; set; }
            public string Model { get; set; }
            public string ComPortName { get; set; }
            public string Vid { get; set; }
            public string Pid { get; set; }

            public override string ToString()
            {
                return Text ?? "";
            }
        }

        /// <summary>
        /// Chooses the line color in AppendLog: Warning orange, Error red, Success green, Info the
        /// box's normal color.
        /// </summary>
        public enum LogLevel
        {
            Info = 0,
            Warning = 1,
            Error = 2,
            Success = 3,
        }

        /// <summary>
        /// Each value maps to a fixed enable layout in SetState; only Ready looks at the inputs.
        /// </summary>
        public enum UiState
        {
            PreRefresh = 0,
            Ready = 1,
            InfoBusy = 2,
            DownloadBusy = 3,
            PostDownloadLock = 4,
        }
    }
}
