/*
 * Drives a panel for checking a serial printer and sending it a test file: the user picks a model
 * and a COM port, ticks a confirmation box, queries status, then chooses a .dmo or .prn file and
 * prints. The control does no serial I/O itself. It raises events such as GetStatusRequested,
 * PrintRequested, CancelPrintRequested and PortSelectionChanged, and the host calls back through
 * RenderStatus, SetPrintBusy, SetActionsEnabled and the Enqueue/Log methods. Print is enabled only
 * when four things hold: the box is confirmed, a status arrived for the current port, that status
 * said ready, and the file exists; a port change or a cleared confirmation goes back to Offline.
 * TX/RX bytes are formatted on the caller's thread, queued, and drained into the log by a
 * background pump, while Config, which must be set before Load, holds the saved model, port and
 * file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Diagnostics;
using DalriZo.Common;
using DalriZo.Configuration;
using DalriZo.PrintingValidation.Contracts;
using DalriZo.RBAC_PV.PrintingValidation.Models;
using DalriZo.Utilities;

namespace DalriZo.User_Controls
{
    /// <summary>
    /// Most members touch child controls directly and expect the UI thread; only IsUserConfirmed,
    /// SetActionsEnabled, SetPrintBusy, ForceReconfirm, ClearUserConfirmationSilently and AppendLog
    /// marshal themselves with Invoke or BeginInvoke.
    /// </summary>
    public class PrintValidationControl : UserControl
    {
        /// <summary>
        /// Returns a Task so the Get Status click can await the host's query and catch whatever the
        /// handler throws.
        /// </summary>
        public delegate Task GetStatusRequestedHandler(object sender, GetStatusRequest e);

        /// <summary>
        /// Each value picks a log colour in ResolveLogColor; Info and any value outside the switch
        /// use the log box's own ForeColor.
        /// </summary>
        public enum LogLevel
        {
            Info = 0,
            Warning = 1,
            Error = 2,
            Success = 3,
            Action = 4
        }

        // ---- Last-line de-dupe so the same log line can't repeat instantly for us
        private string _lastPvLog;
        /// <summary>
        /// Paired with _lastPvLog: AppendLog drops a message equal to the previous one (ignoring
        /// case) within 1500 ms, for example the same text at 0 s and 1.2 s shows once, at 0 s and
        /// 1.6 s twice. The check covers every caller, I/O lines included.
        /// </summary>
        private DateTime _lastPvLogAt;
        // Holds the last snapshot we rendered so we only log on CHANGES
        private HashSet<string> _lastPortSnapshot = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Written only by the one-argument RefreshPrinterPortsAsync overload when its result is
        /// applied.
        /// </summary>
        private List<string> _cachedPorts = new List<string>();
        /// <summary>
        /// Supplied by the host and invoked on a thread-pool thread by both refresh overloads, so
        /// it must not touch controls; when it is null the refresh sees an empty list.
        /// </summary>
        public Func<IEnumerable<string>> RequestPrinterPorts;
        private ContextMenuStrip _pvLogContextMenu;
        private bool _getStatusClickHooked;
        /// <summary>
        /// A refresh requested while another is running is dropped, not queued; the flag is cleared
        /// in the UI-thread continuation.
        /// </summary>
        private bool _refreshInProgress;
        /// <summary>
        /// True while the port dropdown is open; the two-argument refresh overload discards its
        /// result in that state so the list does not change under the open dropdown.
        /// </summary>
        private bool _userSelectingPorts;
        private bool _dataLogEnabled;
        /// <summary>
        /// Previous confirmation value, kept so ApplyUserConfirmGate logs only on a change of
        /// state.
        /// </summary>
        private bool _lastConfirmState;
        private const string LogFontFamily = "Consolas";
        private bool _autoPollEnabled;
        /// <summary>
        /// While true the Print button acts as Cancel, and UpdatePrintButtonGate keeps it enabled
        /// regardless of the other gates.
        /// </summary>
        private bool _isPrintBusy;   // locked state (Printing… or Canceling…)
        /// <summary>
        /// Path of the PRN produced from a .dmo selection; null for any other file or after a
        /// failed conversion, in which case FilePathForPrinting returns the text box path.
        /// </summary>
        private string _effectivePrintPath;

        // ---- High-rate TX/RX I/O log pump
        private CancellationTokenSource _ioCts;
        /// <summary>
        /// The running drain loop; StartIoPump replaces it and StopIoPump clears it.
        /// </summary>
        private Task _ioPump;
        private readonly ConcurrentQueue<string> _ioQueue = new ConcurrentQueue<string>();
        /// <summary>
        /// With IoBurst the pump writes at most 30 lines per tick of about 33 ms, roughly 900 lines
        /// a second; if more than 200 remain after a tick, the oldest excess is discarded.
        /// </summary>
        private const int IoMaxQueue = 200;  // bounded backlog
        private const int IoBurst = 30;       // max lines written per pump tick

        // ---- UI gating / readiness
        private bool _hasFreshStatus;       // we got a response for the CURRENT port + model
        /// <summary>
        /// Meaningful only together with _hasFreshStatus; both must be true before Print can be
        /// enabled.
        /// </summary>
        private bool _statusReady;          // last response said READY

        // ---- Printer model row layout
        private Point _origModelLabelLocation;
        private Point _origModelComboLocation;
        private Point _origPortLabelLocation;
        private Point _origPortComboLocation;
        private bool _showPrinterModel = true;
        /// <summary>
        /// Gap in pixels between the bottom of the model combo and the top of the port combo when
        /// the model row is shown.
        /// </summary>
        private const int ExtraPortPaddingUnderModel = 6;

        private ToolTip _tip;

        public event EventHandler RefreshPortsRequested;
        public event EventHandler PrintRequested;
        public event EventHandler<bool> DataLogToggled;
        public event EventHandler<string> PortSelectionChanged;
        public event EventHandler<string> PrintFileChanged;
        public event EventHandler<string> PrinterModelChanged;
        public event EventHandler UserConfirmChanged;
        public event EventHandler CancelPrintRequested;
        /// <summary>
        /// Raised only from the Get Status click, after the confirmation and port checks pass.
        /// </summary>
        public event GetStatusRequestedHandler GetStatusRequested;

        public ConfigurationTelleNo Config { get; set; }

        /// <summary>
        /// False when Config is null; gates the port-change and data-log on/off lines.
        /// </summary>
        private bool ShowStatusDetails => Config != null && Config.ShowPrinterStatusDetails;

        public IPrinterStatusUi StatusUi { get; set; }

        /// <summary>
        /// The getter trims and may return null; the setter turns null into an empty string, and
        /// any assignment fires TextChanged, which reruns the .dmo conversion, the print gate and
        /// PrintFileChanged.
        /// </summary>
        public string FileNameText
        {
            get => SelectedFileTextBox?.Text?.Trim();
            set
            {
                if (SelectedFileTextBox != null)
                    SelectedFileTextBox.Text = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Assigning the same value returns early, so the pump is never restarted needlessly; while
        /// disabled, EnqueueIoTx/EnqueueIoRx drop their data and FlushIoAsync waits only its settle
        /// delay.
        /// </summary>
        public bool DataLogEnabled
        {
            get => _dataLogEnabled;
            set
            {
                if (_dataLogEnabled == value) return;
                _dataLogEnabled = value;

                if (_dataLogEnabled) StartIoPump();
                else StopIoPump();

                if (ShowStatusDetails)
                    AppendLog(_dataLogEnabled ? "I/O Data log ENABLED." : "I/O Data log disabled.", LogLevel.Success);
            }
        }

        public string CurrentPrinterModel => PrinterModelComboBox.Text?.Trim() ?? string.Empty;

        /// <summary>
        /// Full combo caption rather than the COMx token; null when nothing is selected or the item
        /// is not a string.
        /// </summary>
        public string SelectedPortCaption => PrinterPortComboBox.SelectedItem as string;

        /// <summary>
        /// From a worker thread it blocks in Invoke until the UI thread runs the recursive call and
        /// reads the checkbox.
        /// </summary>
        public bool IsUserConfirmed
        {
            get
            {
                if (InvokeRequired)
                    return (bool)Invoke(new Func<bool>(() => IsUserConfirmed));
                return UserConfirmCheckBox.Checked;
            }
        }

        /// <summary>
        /// Returns the converted PRN when the .dmo conversion produced a file, otherwise the raw
        /// text box text, which unlike FileNameText is not trimmed.
        /// </summary>
        public string FilePathForPrinting
        {
            get
            {
                var converted = _effectivePrintPath;
                return string.IsNullOrEmpty(converted) ? SelectedFileTextBox.Text : converted;
            }
        }

        public string DisplayedSelectedFilePath => SelectedFileTextBox.Text;

        public bool UserConfirmCheckBoxChecked => UserConfirmCheckBox != null && UserConfirmCheckBox.Checked;

        /// <summary>
        /// When on, manual Get Status stays disabled; a change reapplies the confirmation gate,
        /// which may log a transition.
        /// </summary>
        public bool AutoPollEnabled
        {
            get => _autoPollEnabled;
            set
            {
                if (_autoPollEnabled == value) return;
                _autoPollEnabled = value;
                ApplyUserConfirmGate(suppressLog: false);
            }
        }

        public bool IsPrintBusy => _isPrintBusy;

        /// <summary>
        /// Reports 1 when the spinner is absent; the setter clamps to the spinner's range of 1 to
        /// 999 set in the constructor, so 0 becomes 1 and 1500 becomes 999.
        /// </summary>
        public int CopiesToPrint
        {
            get
            {
                if (CopiesNumericUpDown == null) return 1;
                return (int)CopiesNumericUpDown.Value;
            }
            set
            {
                if (CopiesNumericUpDown == null) return;
                int min = (int)CopiesNumericUpDown.Minimum;
                int max = (int)CopiesNumericUpDown.Maximum;
                if (value < min) value = min;
                if (value > max) value = max;
                CopiesNumericUpDown.Value = value;
            }
        }

        /// <summary>
        /// Changing the value moves the port row up into the model row's place or back below it.
        /// </summary>
        public bool ShowPrinterModel
        {
            get => _showPrinterModel;
            set
            {
                if (_showPrinterModel == value) return;
                _showPrinterModel = value;
                ApplyPrinterModelVisibility();
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because the tooltip, context menu and location
        /// capture steps all read the controls it creates.
        /// </summary>
        public PrintValidationControl()
        {
            InitializeComponent();
            ConfigureTooltips();
            ConfigurePvLogContextMenu();

            UIHelper.BoldGroupBoxHeader(PrinterSetupGroupBox);
            UIHelper.BoldGroupBoxHeader(TestFileGroupBox);

            // Log appearance
            DataLogRichTextBox.Font = new Font(LogFontFamily, 9f);

            // Captured before ApplyPrinterModelVisibility moves anything, so these are always the
            // designer positions.
            _origModelLabelLocation = PrinterModelLabel.Location;
            _origModelComboLocation = PrinterModelComboBox.Location;
            _origPortLabelLocation = PrinterPortLabel.Location;
            _origPortComboLocation = PrinterPortComboBox.Location;
            ApplyPrinterModelVisibility();

            if (CopiesNumericUpDown != null)
            {
                CopiesNumericUpDown.Minimum = 1;
                CopiesNumericUpDown.Maximum = 999;
                CopiesNumericUpDown.Value = 1;
                CopiesNumericUpDown.TextAlign = HorizontalAlignment.Center;
                // The spinner starts disabled; ApplyUserConfirmGate enables it once the user
                // confirms.
                CopiesNumericUpDown.Enabled = false;
            }

            // Printer model dropdown
            PrinterModelComboBox.Items.AddRange(new object[] { "Epic Edge", "Epic Edge+", "Epic 950" });

            // Confirm checkbox toggles minimal UI gates only
            UserConfirmCheckBox.CheckedChanged += UserConfirmCheckBox_CheckedChanged;

            // Load selection / port population
            Load += (s, e) =>
            {
                // Config is read without a null check here, so the host must assign it before the
                // control loads; turning on DataLogEnabled starts the pump and FileNameText
                // triggers the file handling.
                DataLogEnabled = Config.EnableDataLog;
                FileNameText = Config.FileNameText ?? string.Empty;
                SetPrinterModel(Config.PvPrinterName);
                ShowPrinterModel = Config?.PvShowPrinterModel ?? true;

                // All actions start disabled; ticking the confirmation box runs
                // ApplyUserConfirmGate, which enables them.
                GetStatusButton.Enabled = false;
                PrintFileButton.Enabled = false;
                BrowseButton.Enabled = false;
                SelectedFileTextBox.Enabled = false;

                // The saved port is reduced to its COMx token and passed as the preferred
                // selection; the two arguments bind to the overload that takes a preference.
                var prefer = ExtractComToken(Config?.SerialComPort);
                RefreshPrinterPortsAsync(false, prefer);
            };
            // Refresh ports only when user opens the dropdown.
            PrinterPortComboBox.DropDown += (s, e) =>
            {
                // The one-argument call binds to the overload that does not check
                // _userSelectingPorts, so this refresh updates the list even while the dropdown is
                // still open. BeginInvoke lets the DropDown event finish first.
                this.BeginInvoke(new Action(() => RefreshPrinterPortsAsync(true)));
            };

            // A second TextChanged handler added in WireHandlers raises PrintFileChanged for the
            // same edit.
            SelectedFileTextBox.TextChanged += (s, e) => HandleSelectedFileChanged();

            if (DataLogRichTextBox != null)
            {
                // Keeps the 9-point size set above while reapplying the family; a font creation
                // failure is ignored.
                try { DataLogRichTextBox.Font = new Font("Consolas", DataLogRichTextBox.Font.Size); } catch { }
            }
            WireHandlers();
            WireHandlersOnce();
        }

        /// <summary>
        /// One Print button serves two events, picked by _isPrintBusy at click time.
        /// </summary>
        private void WireHandlers()
        {
            PrintFileButton.Click += (s, e) =>
            {
                if (_isPrintBusy) CancelPrintRequested?.Invoke(this, EventArgs.Empty);
                else PrintRequested?.Invoke(this, EventArgs.Empty);
            };

            // These two flags bracket the dropdown's open period for the two-argument refresh
            // overload.
            PrinterPortComboBox.DropDown += (s, e) => { _userSelectingPorts = true; };
            PrinterPortComboBox.DropDownClosed += (s, e) => { _userSelectingPorts = false; };

            PrinterPortComboBox.SelectionChangeCommitted += PrinterPortComboBox_SelectionChangeCommitted;

            SelectedFileTextBox.TextChanged += (s, e) =>
                PrintFileChanged?.Invoke(this, SelectedFileTextBox.Text?.Trim() ?? string.Empty);

            // Picking an item can raise both SelectedIndexChanged and TextChanged, so
            // ForceReconfirm and PrinterModelChanged may run twice; the second ForceReconfirm
            // returns early because the box is already unchecked.
            PrinterModelComboBox.SelectedIndexChanged += (s, e) =>
            {
                var modelText = CurrentPrinterModel;
                if (Config != null) { Config.PvPrinterName = modelText; Config.Save(); }
                if (!string.IsNullOrWhiteSpace(modelText))
                    ForceReconfirm($"Printer model manually set to \"{modelText}\".");
                PrinterModelChanged?.Invoke(this, modelText);
            };
            PrinterModelComboBox.TextChanged += (s, e) =>
            {
                var modelText = CurrentPrinterModel;
                // Saves only when the text differs from the stored name, so an event carrying an
                // already-saved name writes nothing.
                if (Config.PvPrinterName != modelText) { Config.PvPrinterName = modelText; Config.Save(); }
                if (!string.IsNullOrWhiteSpace(modelText))
                    ForceReconfirm($"Printer model manually set to \"{modelText}\".");
                PrinterModelChanged?.Invoke(this, modelText);
            };
        }

        /// <summary>
        /// Attaches Save and Clear items to the log box's right-click menu; it skips everything
        /// when the box does not exist.
        /// </summary>
        private void ConfigurePvLogContextMenu()
        {
            if (DataLogRichTextBox == null) return;
            _pvLogContextMenu = new ContextMenuStrip();
            var saveItem = new ToolStripMenuItem("Save Log…");
            saveItem.Click += (s2, e2) => SavePvLogToFile();
            var clearItem = new ToolStripMenuItem("Clear Log");
            clearItem.Click += (s2, e2) => ClearPvLog();
            _pvLogContextMenu.Items.Add(saveItem);
            _pvLogContextMenu.Items.Add(new ToolStripSeparator());
            _pvLogContextMenu.Items.Add(clearItem);
            DataLogRichTextBox.ContextMenuStrip = _pvLogContextMenu;
        }

        /// <summary>
        /// At designer sizes the model combo sits at y 40 with height 29, so its bottom is 69 and
        /// the port combo goes to 75. The label sits 4 px below the combo (84 vs 80), so it goes to
        /// 79. When hidden, the port row takes the model row's y values.
        /// </summary>
        private void ApplyPrinterModelVisibility()
        {
            if (_showPrinterModel)
            {
                PrinterModelLabel.Visible = true;
                PrinterModelLabel.Location = _origModelLabelLocation;
                PrinterModelComboBox.Visible = true;
                PrinterModelComboBox.Location = _origModelComboLocation;
                int portComboTop = PrinterModelComboBox.Bottom + ExtraPortPaddingUnderModel;
                PrinterPortComboBox.Location = new Point(_origPortComboLocation.X, portComboTop);
                int labelToComboOffsetY = _origPortComboLocation.Y - _origPortLabelLocation.Y;
                int portLabelTop = portComboTop - labelToComboOffsetY;
                PrinterPortLabel.Location = new Point(_origPortLabelLocation.X, portLabelTop);
            }
            else
            {
                PrinterModelLabel.Visible = false;
                PrinterModelComboBox.Visible = false;
                PrinterPortLabel.Location = new Point(_origPortLabelLocation.X, _origModelLabelLocation.Y);
                PrinterPortComboBox.Location = new Point(_origPortComboLocation.X, _origModelComboLocation.Y);
            }
        }

        /// <summary>
        /// Saves plain text only, so log colours are lost; an empty or whitespace-only log shows a
        /// message instead of the dialog.
        /// </summary>
        private void SavePvLogToFile()
        {
            // Prefer plain text for simplicity + smaller files
            var text = DataLogRichTextBox.Text;
            if (string.IsNullOrWhiteSpace(text))
            {
                MessageBox.Show(this.FindForm(), "There is no log content to save.", "Save Log",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (var sfd = new SaveFileDialog())
            {
                sfd.Title = "Save Print Validation Log";
                sfd.Filter = "Log files (*.log)|*.log|Text files (*.txt)|*.txt|All files (*.*)|*.*";
                sfd.DefaultExt = "log";
                sfd.AddExtension = true;
                sfd.FileName = "PrintValidationLog.log";

                var owner = this.FindForm();
                if (sfd.ShowDialog(owner) == DialogResult.OK)
                    System.IO.File.WriteAllText(sfd.FileName, text);
            }
        }

        /// <summary>
        /// Asks first, with No as the default button, and does nothing when the log is already
        /// empty.
        /// </summary>
        private void ClearPvLog()
        {
            if (DataLogRichTextBox.TextLength == 0) return;

            var owner = this.FindForm();
            var confirm = MessageBox.Show(owner, "Clear the log window?", "Clear Log",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (confirm == DialogResult.Yes)
                DataLogRichTextBox.Clear();
        }

        /// <summary>
        /// Runs on every text change; the old conversion is invalidated first so a PRN made for an
        /// earlier file is never printed for a new selection.
        /// </summary>
        private void HandleSelectedFileChanged()
        {
            var path = SelectedFileTextBox.Text?.Trim();
            _effectivePrintPath = null; // invalidate any prior conversion
            if (string.IsNullOrEmpty(path)) { UpdatePrintButtonGate(); return; }

            // Only .dmo files are converted, compared ignoring case; other files are printed from
            // the text box path as they are.
            if (path.EndsWith(".dmo", StringComparison.OrdinalIgnoreCase))
            {
                // 1) Non-fatal DMO→PRN conversion on selection
                try
                {
                    // CopyFile returns the PRN path that DMOtoPRN then fills; the result is used
                    // only if that file exists afterwards.
                    var converter = new DmoConverter();
                    var tmpPrn = converter.CopyFile(path);
                    converter.DMOtoPRN(path);

                    if (System.IO.File.Exists(tmpPrn))
                        _effectivePrintPath = tmpPrn;        // print this converted file later
                }
                catch
                {
                    _effectivePrintPath = null; // ignore - we'll fall back to original path later if needed
                }
            }
            UpdatePrintButtonGate();
        }
        /// <summary>
        /// Clears both readiness flags, paints the indicator red and regates Print; the optional
        /// reason is logged as a warning.
        /// </summary>
        private void ResetStatusToOffline(string reasonLog = null)
        {
            _hasFreshStatus = false;
            _statusReady = false;

            StatusPanel.BackColor = Color.IndianRed;
            StatusLabel.Text = "Printer Offline";
            if (!string.IsNullOrWhiteSpace(reasonLog))
                AppendLogLine(reasonLog, LogLevel.Warning);

            UpdatePrintButtonGate();
        }
        /// <summary>
        /// Checks the text box path with File.Exists on every call, not the converted PRN path.
        /// </summary>
        private void UpdatePrintButtonGate()
        {
            // Busy mode must never be disabled: user can click to cancel
            if (_isPrintBusy)
            {
                if (PrintFileButton != null) PrintFileButton.Enabled = true;
                return;
            }

            // normal gating
            var path = SelectedFileTextBox.Text;
            bool fileExists = !string.IsNullOrWhiteSpace(path) && File.Exists(path);
            bool confirmed = UserConfirmCheckBox.Checked;

            // All four must hold: confirmed, a status for this port, that status ready, and the
            // file present.
            PrintFileButton.Enabled = confirmed && _hasFreshStatus && _statusReady && fileExists;
        }
        /// <summary>
        /// Stops any earlier loop first so at most one pump drains the queue. The loop runs on the
        /// thread pool, and AppendLogLine posts each line to the UI thread with BeginInvoke.
        /// </summary>
        private void StartIoPump()
        {
            StopIoPump();
            _ioCts = new CancellationTokenSource();
            var ct = _ioCts.Token;
            _ioPump = Task.Run(async () =>
            {
                // Limits the drop notice to one per overflow episode; it resets after any tick
                // whose backlog is within the cap.
                bool droppedNoticeShown = false;

                while (!ct.IsCancellationRequested)
                {
                    // Drain up to a small burst per tick to keep UI fluid
                    int burst = 0;
                    while (burst < IoBurst && _ioQueue.TryDequeue(out var line))
                    {
                        AppendLogLine(line, isIoData: true);
                        burst++;
                    }

                    // Backlog control — drop oldest if we exceed the cap
                    int qCount = _ioQueue.Count;
                    // For example, 260 lines left after a burst means 60 of the oldest are
                    // discarded, leaving 200.
                    if (qCount > IoMaxQueue)
                    {
                        int toDrop = qCount - IoMaxQueue;
                        for (int i = 0; i < toDrop; i++) _ioQueue.TryDequeue(out _);
                        if (!droppedNoticeShown)
                        {
                            AppendLogLine("…log backlog: dropping old I/O entries…", LogLevel.Info, isIoData: true);
                            droppedNoticeShown = true;
                        }
                    }
                    else
                    {
                        droppedNoticeShown = false;
                    }

                    // Cancelling the token makes this delay throw, which ends the loop;
                    // StopIoPump's Wait absorbs that exception.
                    await Task.Delay(33, ct); // ~30 fps refresh
                }
            }, ct);
        }

        /// <summary>
        /// Cancels, waits at most 100 ms for the loop, then disposes; lines still queued stay in
        /// the queue for the next StartIoPump.
        /// </summary>
        private void StopIoPump()
        {
            try { _ioCts?.Cancel(); } catch { }
            try { _ioPump?.Wait(100); } catch { }
            _ioCts?.Dispose();
            _ioCts = null;
            _ioPump = null;
        }
        /// <summary>
        /// Queue a human-readable (hex + ASCII) TX block. Non-blocking.
        /// </summary>
        public void EnqueueIoTx(byte[] buffer, int count)
        {
            // Writes a header and then rows of up to 22 bytes; count 30 gives "TX n=30", one
            // 22-byte row and one 8-byte row.
            if (!DataLogEnabled) return;
            if (buffer == null || count <= 0) return;

            // The header and rows share one FIFO queue, so the pump prints them in this order.
            _ioQueue.Enqueue($"TX n={count}");

            // 22 bytes per chunk aligns like your legacy look and wraps cleanly
            int offset = 0;
            while (offset < count)
            {
                int len = Math.Min(22, count - offset);

                // Hex
                var hex = new StringBuilder(len * 3);
                for (int i = 0; i < len; i++) { if (i > 0) hex.Append(' '); hex.Append(buffer[offset + i].ToString("X2")); }
                // A full row of 22 bytes is 44 hex digits plus 21 spaces, which is 65 characters,
                // so shorter rows are padded to keep the ASCII column aligned.
                if (hex.Length < 65) hex.Append(' ', 65 - hex.Length);

                // ASCII (printable only; else '.')
                var ascii = new StringBuilder(len);
                for (int i = 0; i < len; i++)
                {
                    byte b = buffer[offset + i];
                    // Only bytes 32 to 126 appear as characters; control and high bytes show as a
                    // dot.
                    ascii.Append(b >= 32 && b <= 126 ? (char)b : '.');
                }

                _ioQueue.Enqueue("  " + hex + "  " + ascii);
                offset += len;
            }
        }

        /// <summary>
        /// Queue a human-readable (hex + ASCII) RX block. Non-blocking.
        /// </summary>
        public void EnqueueIoRx(byte[] buffer, int count)
        {
            // Same layout as EnqueueIoTx, with an RX header.
            if (!DataLogEnabled) return;
            if (buffer == null || count <= 0) return;

            _ioQueue.Enqueue($"RX n={count}");

            int offset = 0;
            while (offset < count)
            {
                int len = Math.Min(22, count - offset);

                var hex = new StringBuilder(len * 3);
                for (int i = 0; i < len; i++) { if (i > 0) hex.Append(' '); hex.Append(buffer[offset + i].ToString("X2")); }
                if (hex.Length < 65) hex.Append(' ', 65 - hex.Length);

                var ascii = new StringBuilder(len);
                for (int i = 0; i < len; i++)
                {
                    byte b = buffer[offset + i];
                    ascii.Append(b >= 32 && b <= 126 ? (char)b : '.');
                }

                _ioQueue.Enqueue("  " + hex + "  " + ascii);
                offset += len;
            }
        }

        /// <summary>
        /// Waits (bounded) until the UI pump drains queued I/O lines so they
        /// appear in order before any state lines like "Print completed."
        /// </summary>
        public async Task FlushIoAsync(int timeoutMs = 1200, int settleMs = 40)
        {
            // Polls every 25 ms until the queue is empty, logging is off or the timeout passes. An
            // empty queue means lines were posted, not yet painted, so the settle delay follows;
            // all exceptions are swallowed.
            try
            {
                var sw = Stopwatch.StartNew();
                // wait for queue to empty or timeout
                while (DataLogEnabled && _ioQueue != null && !_ioQueue.IsEmpty && sw.ElapsedMilliseconds < timeoutMs)
                {
                    await Task.Delay(25).ConfigureAwait(false);
                }

                // tiny extra beat so the UI can append the last visible lines
                await Task.Delay(settleMs).ConfigureAwait(false);
            }
            catch { /* ignore */ }
        }

        /// <summary>
        /// Only disables and relabels; the click handler's finally block decides what is enabled
        /// again.
        /// </summary>
        public void BeginGetStatusUi()
        {
            // Disable buttons AND file box while request is in-flight
            GetStatusButton.Enabled = false;
            PrintFileButton.Enabled = false;
            SelectedFileTextBox.Enabled = false;

            GetStatusButton.Text = "Getting status…";   // progress cue
        }

        /// <summary>
        /// Callable from any thread, but from a worker it posts asynchronously, so the change is
        /// not yet visible when the call returns.
        /// </summary>
        public void SetActionsEnabled(bool enabled)
        {
            if (IsDisposed) return;
            if (InvokeRequired) { BeginInvoke(new Action(() => SetActionsEnabled(enabled))); return; }

            var confirmed = UserConfirmCheckBox != null && UserConfirmCheckBox.Checked;
            GetStatusButton.Enabled = enabled && confirmed;
            UpdatePrintButtonGate();
        }
        /// <summary>
        /// Busy disables every input except Print, which becomes Cancel; leaving busy restores the
        /// inputs from the confirmation and auto-poll state and regates Print.
        /// </summary>
        public void SetPrintBusy(bool busy)
        {
            if (IsDisposed) return;
            if (InvokeRequired) { BeginInvoke(new Action(() => SetPrintBusy(busy))); return; }

            _isPrintBusy = busy;

            if (busy)
            {
                GetStatusButton.Enabled = false;
                BrowseButton.Enabled = false;
                SelectedFileTextBox.Enabled = false;
                if (CopiesNumericUpDown != null) CopiesNumericUpDown.Enabled = false;
                PrintFileButton.Enabled = true;          // keep enabled so user can cancel
                PrintFileButton.Text = "Cancel";   // Cancel mid-print
            }
            else
            {
                var confirmed = UserConfirmCheckBox != null && UserConfirmCheckBox.Checked;
                GetStatusButton.Enabled = confirmed && !_autoPollEnabled;
                BrowseButton.Enabled = confirmed;
                SelectedFileTextBox.Enabled = confirmed;
                if (CopiesNumericUpDown != null) CopiesNumericUpDown.Enabled = confirmed;
                PrintFileButton.Text = "Print File";
                UpdatePrintButtonGate();
            }
        }
        /// <summary>
        /// For example, "COM7 — USB-SERIAL" gives "COM7"; a caption with no COM token comes back
        /// trimmed as it is.
        /// </summary>
        public string SelectedComPort
        {
            get
            {
                if (PrinterPortComboBox.SelectedItem == null)
                    return string.Empty;

                // Your combo items look like "COM7 — USB-SERIAL" etc.
                var raw = PrinterPortComboBox.SelectedItem.ToString();
                var m = Regex.Match(raw, @"\b(COM\d+)\b", RegexOptions.IgnoreCase);
                // If no friendly name present, assume raw is already "COMx"
                return m.Success ? m.Groups[1].Value.ToUpperInvariant() : raw.Trim();
            }
        }

        /// <summary>
        /// Unchecking the box fires CheckedChanged, which resets the status and logs the
        /// transition; the reason line is logged after that.
        /// </summary>
        public void ForceReconfirm(string reason = null)
        {
            if (IsDisposed) return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ForceReconfirm(reason)));
                return;
            }

            // Nothing to do if it's already unchecked
            if (UserConfirmCheckBox == null || !UserConfirmCheckBox.Checked)
                return;

            // This fires UserConfirmCheckBox_CheckedChanged(false)
            UserConfirmCheckBox.Checked = false;

            if (!string.IsNullOrWhiteSpace(reason))
                AppendLog(reason, PrintValidationControl.LogLevel.Info);
            else
                AppendLog("User confirmation cleared.", PrintValidationControl.LogLevel.Info);
        }
        /// <summary>
        /// Public entry for the host's status results; a null status is accepted and shows Offline
        /// with an error line.
        /// </summary>
        public void RenderStatus(StatusDto dto) => UpdateStatusUI(dto);

        /// <summary>
        /// The flag keeps the click handler from being subscribed twice if this runs again.
        /// </summary>
        private void WireHandlersOnce()
        {
            if (_getStatusClickHooked) return;
            GetStatusButton.Click += GetStatusButton_Click;
            _getStatusClickHooked = true;
        }

        /// <summary>
        /// The gate runs before UserConfirmChanged so listeners read the already updated enable
        /// state.
        /// </summary>
        private void UserConfirmCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ApplyUserConfirmGate(suppressLog: false);
            UserConfirmChanged?.Invoke(this, EventArgs.Empty);
        }


   /// <summary>
   /// Checks confirmation and port, disables the button while the host's query runs, and on every
   /// exit path, early return included, restores the button and file box from the confirmation and
   /// auto-poll state.
   /// </summary>
   private async void GetStatusButton_Click(object sender, EventArgs e)
        {
            if (!UserConfirmCheckBox.Checked)
            {
                AppendLogLine("Blocked: Please confirm the firmware matches the selected printer.", PrintValidationControl.LogLevel.Info);
                return;
            }

            var port = TryGetSelectedPortName();
            if (string.IsNullOrWhiteSpace(port))
            {
                AppendLogLine("No printer port selected.", PrintValidationControl.LogLevel.Info);
                return;
            }

            var modelKey = ResolveModelKey();
            GetStatusButton.Enabled = false;



            try
            {
                var handler = GetStatusRequested;
                if (handler != null)
                {
                    AppendLogLine($"Querying status on {port} …", LogLevel.Action);
                    // With several subscribers, invoking a Task-returning multicast delegate
                    // awaits only the last subscriber's task.
                    await handler.Invoke(this, new GetStatusRequest(port, modelKey));
                    return;
                }

                AppendLogLine("No handler attached for GetStatusRequested.", PrintValidationControl.LogLevel.Info);
            }
            catch (Exception ex)
            {
                // Handler exceptions are logged at Info level rather than rethrown, since an async
                // void handler has no caller to receive them.
                AppendLogLine($"Get Status failed: {ex.Message}", PrintValidationControl.LogLevel.Info);
            }
            finally
            {
                // Re-enabled only as the confirm and auto-poll gates allow.
                GetStatusButton.Enabled = UserConfirmCheckBox.Checked && !_autoPollEnabled;
                SelectedFileTextBox.Enabled = UserConfirmCheckBox.Checked;
            }
        }

        /// <summary>
        /// Unchecking resets the status to Offline, so after reconfirming a new status query is
        /// needed before Print can be enabled.
        /// </summary>
        private void ApplyUserConfirmGate(bool suppressLog)
        {
            bool confirmed = UserConfirmCheckBox != null && UserConfirmCheckBox.Checked;

            GetStatusButton.Enabled = confirmed && !_autoPollEnabled;      // manual Get Status only when Auto Poll is OFF
            BrowseButton.Enabled = confirmed;

            if (!confirmed)
            {
                SelectedFileTextBox.Enabled = false;
                if (CopiesNumericUpDown != null) CopiesNumericUpDown.Enabled = false;
                ResetStatusToOffline(null);
            }
            else
            {
                SelectedFileTextBox.Enabled = true;
                if (CopiesNumericUpDown != null) CopiesNumericUpDown.Enabled = true;
                UpdatePrintButtonGate();
            }

            // For example, going from unchecked to checked logs the Success line once; a repeat
            // call with the same state logs nothing.
            if (!suppressLog && confirmed != _lastConfirmState)
            {
                string msg = confirmed
                    ? "User confirmation received — controls unlocked."
                    : "User confirmation cleared; status reset to Offline.";
                AppendLog(msg, confirmed ? PrintValidationControl.LogLevel.Success : PrintValidationControl.LogLevel.Warning);
            }

            _lastConfirmState = confirmed;
        }

        /// <summary>
        /// Populates the Printer Port combo with COMx, Description.
        /// Only adds lines when the set of ports actually changes; prints one line per change.
        /// </summary>
        public void RefreshPrinterPortsAsync(bool preserveSelection = true)
        {
            // Must be called on the UI thread, because the continuation is scheduled with
            // FromCurrentSynchronizationContext.
            if (_refreshInProgress) return;
            _refreshInProgress = true;

            // Capture whatever the user had selected to try to preserve it
            var prefer = ExtractComToken(PrinterPortComboBox.Text);

            // Enumerates ports on the thread pool; the preferred token was read from the combo
            // beforehand on the calling thread.
            Task.Run(() =>
            {
                var list = (RequestPrinterPorts?.Invoke() ?? Enumerable.Empty<string>()).ToList();
                return (ports: list, prefer: prefer);
            }).ContinueWith(t =>
            {
                // The flag is cleared before the disposed check, so a later refresh can start
                // again.
                _refreshInProgress = false;
                if (IsDisposed) return;

                var ports = t.Result.ports;
                _cachedPorts = ports;        // cache (no box open)
                // Unlike the two-argument overload, this applies the list even while the dropdown
                // is open.
                SetPorts(_cachedPorts, t.Result.prefer);   // safe; no disruptive selection changes
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// Synchronous wrapper – ensures callers (auto-refresh timer) always
        /// route through the async path so nothing freezes the UI.
        /// </summary>
        public void RefreshPrinterPorts(bool preserveSelection = true)
        {
            // Passing null explicitly binds to the two-argument overload; the preference then
            // comes from the current combo text.
            RefreshPrinterPortsAsync(preserveSelection, null);
        }

        /// <summary>
        /// Single async refresh. If preferSelectCom is provided, we try to select that exact COMx first.
        /// </summary>
        public void RefreshPrinterPortsAsync(bool preserveSelection = true, string preferSelectCom = null)
        {
            // Same single-flight guard as the other overload; both share _refreshInProgress.
            if (_refreshInProgress) return;
            _refreshInProgress = true;

            // Read here on the calling thread because the combo must not be read from the pool
            // thread.
            var preferFromCurrent = ExtractComToken(PrinterPortComboBox.Text);

            Task.Run(() =>
            {
                var list = (RequestPrinterPorts?.Invoke() ?? Enumerable.Empty<string>()).ToList();
                // An explicit preference wins over the token taken from the current text.
                return (ports: list, prefer: preferSelectCom ?? preferFromCurrent);
            })
            .ContinueWith(t =>
            {
                _refreshInProgress = false;
                if (IsDisposed) return;

                // If the user is interacting with the dropdown, DO NOT touch the combo.
                if (_userSelectingPorts) return;

                // A result skipped because the dropdown was open is not retried; the next refresh
                // repopulates the list.
                SetPorts(t.Result.ports, t.Result.prefer);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Empty text or text starting with "COM" is replaced by the saved model name, or "Unknown
        /// Printer" when none is saved. Writing Text fires the model handlers, which save, clear
        /// confirmation and raise PrinterModelChanged.
        /// </summary>
        public void SetPrinterModel(string modelText)
        {
            if (string.IsNullOrWhiteSpace(modelText) ||
                modelText.StartsWith("COM", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrWhiteSpace(Config.PvPrinterName))
                    modelText = Config.PvPrinterName;
                else
                    modelText = "Unknown Printer";
            }

            var targetCanon = modelText.Trim();
            var currentCanon = PrinterModelComboBox.Text.Trim();
            // Compared ignoring case, so a difference only in case changes nothing and saves
            // nothing.
            if (!string.Equals(currentCanon, targetCanon, System.StringComparison.OrdinalIgnoreCase))
            {
                PrinterModelComboBox.Text = targetCanon;
                Config.PvPrinterName = targetCanon;
                Config.Save();
            }
        }

        /// <summary>
        /// Apply a port snapshot to the UI.
        /// Logs a line ONLY when the set of COM ports differs from the last snapshot.
        /// </summary>
        public void SetPorts(IEnumerable<string> items, string preferSelectCom = null)
        {
            // Rebuilds the list, restores a selection and logs only the COM tokens that appeared
            // or disappeared since the last snapshot.
            if (PrinterPortComboBox == null) return;

            // Read before Items.Clear so the earlier choice can be matched again afterwards.
            var prior = PrinterPortComboBox.Text?.Trim();
            PrinterPortComboBox.BeginUpdate();
            try
            {
                // --- Normalize into a COM-keyed set ---
                var comSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (items != null)
                {
                    foreach (var s in items)
                    {
                        // Captions without a COM token are still listed but are left out of the
                        // snapshot and its change log.
                        var com = ExtractComToken(s);
                        if (!string.IsNullOrEmpty(com)) comSet.Add(com);
                    }
                }

                // --- Compute delta BEFORE replacing the snapshot ---
                var added = comSet.Except(_lastPortSnapshot).ToList();
                var removed = _lastPortSnapshot.Except(comSet).ToList();
                // For example, a snapshot of {COM3, COM7} and a new set of {COM7, COM9} give added
                // [COM9] and removed [COM3].
                bool changed = added.Count > 0 || removed.Count > 0;

                // --- Rebuild items ---
                PrinterPortComboBox.Items.Clear();
                if (items != null)
                {
                    foreach (var i in items)
                        if (!string.IsNullOrWhiteSpace(i))
                            PrinterPortComboBox.Items.Add(i);
                }

                // --- Selection policy ---
                bool selected = false;

                // 1) Exact caption
                if (!string.IsNullOrWhiteSpace(preferSelectCom))
                {
                    // Step 1 matches only a whole caption; a bare token like "COM7" finds a
                    // descriptive caption only in step 2.
                    var want = preferSelectCom.Trim();
                    foreach (var it in PrinterPortComboBox.Items)
                    {
                        var s = it?.ToString();
                        if (!string.IsNullOrEmpty(s) &&
                            string.Equals(s.Trim(), want, StringComparison.OrdinalIgnoreCase))
                        { PrinterPortComboBox.SelectedItem = it; selected = true; break; }
                    }
                }
                // 2) Token safety net
                if (!selected)
                {
                    // The preference is tried before the text that was shown earlier.
                    var target = ExtractCom(preferSelectCom) ?? ExtractCom(prior);
                    if (!string.IsNullOrEmpty(target))
                    {
                        foreach (var it in PrinterPortComboBox.Items)
                        {
                            if (ExtractCom(it?.ToString()) == target)
                            { PrinterPortComboBox.SelectedItem = it; selected = true; break; }
                        }
                    }
                }
                // 3) First item
                if (!selected && PrinterPortComboBox.Items.Count > 0)
                    PrinterPortComboBox.SelectedIndex = 0;

                // A status read on another port does not hold for the one now selected.
                if (_hasFreshStatus && ExtractCom(PrinterPortComboBox.SelectedItem?.ToString()) != ExtractCom(prior))
                    ResetStatusToOffline();

                // --- Update snapshot ---
                _lastPortSnapshot = comSet;

                // --- Logging: ONLY when delta exists ---
                if (changed && ShowStatusDetails)
                {
                    if (added.Count == 0 && removed.Count == 0)
                    {
                        AppendLog("Printer ports checked (no changes).", PrintValidationControl.LogLevel.Info);
                    }
                    else
                    {
                        var parts = new List<string>();
                        // The earlier example logs "Printer ports updated: +COM9; -COM3.".
                        if (added.Count > 0) parts.Add("+" + string.Join(", +", added));
                        if (removed.Count > 0) parts.Add("-" + string.Join(", -", removed));

                        // Prefer the clean token in the message
                        AppendLog("Printer ports updated: " + string.Join("; ", parts) + ".",
                                  PrintValidationControl.LogLevel.Info);
                    }
                }
            }
            finally
            {
                // In finally so drawing resumes even when something inside throws.
                PrinterPortComboBox.EndUpdate();
            }

            // --- local helpers ---
            string ExtractCom(string text)
            {
                // Same pattern and upper-casing as ExtractComToken.
                if (string.IsNullOrEmpty(text)) return null;
                var m = Regex.Match(text, @"\bCOM\d+\b", RegexOptions.IgnoreCase);
                return m.Success ? m.Value.ToUpperInvariant() : null;
            }
        }

        /// <summary>
        /// Append a line to the Data Log and colourize by log level or I/O direction.
        /// Central place so Serial/PRN/Status logs stay in sync.
        /// </summary>
        public void AppendLog(string message, LogLevel level = LogLevel.Info, bool isIoData = false)
        {
            // From another thread the call is posted with BeginInvoke, so lines from one thread
            // keep their order.
            if (DataLogRichTextBox.IsDisposed) return;

            if (DataLogRichTextBox.InvokeRequired)
            {
                DataLogRichTextBox.BeginInvoke(new Action(() => AppendLog(message, level, isIoData)));
                return;
            }

            // Cheap de-dupe against last line (1500ms window)
            if (string.Equals(message, _lastPvLog, StringComparison.OrdinalIgnoreCase) &&
                (DateTime.Now - _lastPvLogAt).TotalMilliseconds < 1500)
                return;

            _lastPvLog = message;
            _lastPvLogAt = DateTime.Now;

            // The timestamp is 24-hour local time, for example "[14:05:09] Printer port changed to
            // COM7".
            string time = DateTime.Now.ToString("HH:mm:ss");
            string fullLine = $"[{time}] {message}" + Environment.NewLine;

            var rich = DataLogRichTextBox; // RichTextBox — we’ll colorize by level
            if (rich != null)
            {
                var color = ResolveLogColor(level, isIoData);
                // The starting offset is taken before the append so exactly the new line is
                // coloured.
                int start = rich.TextLength;

                rich.AppendText(fullLine);

                // Paint newly appended range
                rich.Select(start, fullLine.Length);
                rich.SelectionColor = color;
                // Collapsing the selection and resetting the colour keeps the next append from
                // inheriting this line's colour.
                rich.SelectionLength = 0;

                // Restore to default for subsequent appends
                rich.SelectionColor = rich.ForeColor;
            }
            else
            {
                // fallback (shouldn’t happen)
                DataLogRichTextBox.AppendText(fullLine);
            }

            // Moves the caret to the end after every line so the newest entry stays in view.
            DataLogRichTextBox.SelectionStart = DataLogRichTextBox.TextLength;
            DataLogRichTextBox.ScrollToCaret();
        }
        /// <summary>
        /// Same behaviour as AppendLog; both names are kept for callers.
        /// </summary>
        public void AppendLogLine(string message, LogLevel level = LogLevel.Info, bool isIoData = false) =>
            AppendLog(message, level, isIoData);

        /// <summary>Map log level and I/O direction to a sensible color.</summary>
        private Color ResolveLogColor(LogLevel level, bool isIoData)
        {
            // Protocol / I/O traffic → FORCE black for maximum contrast
            if (isIoData)
            {
                // I/O rows are black whatever level they carry.
                return Color.Black;
            }

            switch (level)
            {
                case LogLevel.Success: return Color.ForestGreen;   // Connections, successful events
                case LogLevel.Warning: return Color.DarkOrange;   // Disconnections, warnings
                case LogLevel.Error: return Color.Firebrick;     // Errors
                case LogLevel.Action: return Color.MediumBlue;    // User-initiated state changes
                case LogLevel.Info:    // generic info – keep default theme foreground
                default:
                    return DataLogRichTextBox.ForeColor;
            }
        }
        /// <summary>
        /// Each helper fixes the level; LogIo also marks the line as I/O so it is drawn black.
        /// </summary>
        public void LogInfo(string text) => AppendLog(text, PrintValidationControl.LogLevel.Info);
        public void LogSuccess(string text) => AppendLog(text, PrintValidationControl.LogLevel.Success);
        public void LogWarn(string text) => AppendLog(text, PrintValidationControl.LogLevel.Warning);
        public void LogError(string text) => AppendLog(text, PrintValidationControl.LogLevel.Error);
        public void LogAction(string text) => AppendLog(text, PrintValidationControl.LogLevel.Action);
        public void LogIo(string text) => AppendLog(text, PrintValidationControl.LogLevel.Info, isIoData: true);
        // ---------------- internal wiring ----------------

        private void PrinterPortComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Deferred with BeginInvoke so SelectedItem already holds the committed choice when
            // this runs.
            BeginInvoke(new Action(() =>
            {
                // Capture the latest selection
                var port = PrinterPortComboBox.SelectedItem?.ToString()
                           ?? PrinterPortComboBox.Text?.Trim()
                           ?? string.Empty;
                AppendLog($"Printer port changed to {port}", LogLevel.Action);

                // Persist new port immediately so the next read loop uses it
                if (Config != null)
                {
                    // The whole caption is saved, not the token; the Load handler reduces it back
                    // to COMx with ExtractComToken.
                    Config.SerialComPort = port;
                    Config.Save();
                }

                // ---- IMPORTANT: gate status/print and reset the LED immediately
                _hasFreshStatus = false;   // no fresh answer yet for this (new) port
                // Both flags drop so Print cannot stay enabled on the strength of the old port's
                // answer.
                _statusReady = false;   // cannot be ready until a fresh status arrives

                // Force any "Print File" visual state to recompute now
                UpdatePrintButtonGate();

                // Clear the UI to an Offline-like state immediately
                var offlineDto = new StatusDto
                {
                    Ready = false,
                    Raw = Array.Empty<byte>(),
                    RawAscii = string.Empty,
                    Timestamp = DateTime.Now
                };
                // UpdateStatusUI sets _hasFreshStatus back to true with _statusReady false, so
                // Print stays off until a ready status arrives; it also logs an Offline status
                // line.
                RenderStatus(offlineDto);

                // Let the rest of the app know the user changed the selection.
                PortSelectionChanged?.Invoke(this, port);

            }));
        }

        /// <summary>
        /// The delays are milliseconds: tips appear after 350 ms, stay 9 s and reappear 150 ms
        /// after moving between controls.
        /// </summary>
        private void ConfigureTooltips()
        {
            _tip = new ToolTip
            {
                AutoPopDelay = 9000,
                InitialDelay = 350,
                ReshowDelay = 150,
                ShowAlways = true
            };

            // Shown only if CopiesNumericUpDown was created by InitializeComponent.
            _tip.SetToolTip(CopiesNumericUpDown,
                "Number of copies to print.\r\n" +
                "The tool will send each print job sequentially.");

            _tip.SetToolTip(PrinterModelComboBox,
                "Changing the printer model does not affect or auto-select the printer port.\r\n" +
                "Please verify the correct printer port is selected before printing or checking status.");
            _tip.SetToolTip(PrinterPortComboBox, "Select the Serial COM port connected to the printer.");
            _tip.SetToolTip(UserConfirmCheckBox, "ⓘ Confirm that Sample Firmware is installed before running the test.");
            _tip.SetToolTip(SelectedFileTextBox, "Choose a .DMO or .PRN file to send for the print validation.");
            _tip.SetToolTip(BrowseButton, "Browse for a .DMO or .PRN test file.");
            _tip.SetToolTip(GetStatusButton, "Query the printer and update readiness status.");
            _tip.SetToolTip(PrintFileButton, "Send the selected file to the printer. Enabled only when Ready.");
            _tip.SetToolTip(DataLogRichTextBox, "Real-time log output.\r\nRight-click to save or clear the log.");
            _tip.SetToolTip(StatusPanel, "Printer readiness indicator.");
        }

        /// <summary>
        /// Starts in the folder of the current path, else the saved one; an invalid path that makes
        /// GetDirectoryName throw is caught and logged.
        /// </summary>
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            try
            {
                using (var dlg = new OpenFileDialog())
                {
                    dlg.Title = "Select DMO or PRN file to print";
                    dlg.CheckFileExists = true;
                    dlg.Multiselect = false;
                    dlg.Filter = "DMO and PRN files (*.dmo;*.prn)|*.dmo;*.prn|All files (*.*)|*.*";

                    // Pick a sane initial folder:
                    // 1) Current text box dir if present
                    // 2) Otherwise last saved config dir
                    string initDir = null;
                    if (!string.IsNullOrWhiteSpace(SelectedFileTextBox.Text))
                        initDir = Path.GetDirectoryName(SelectedFileTextBox.Text);
                    else if (Config != null && !string.IsNullOrWhiteSpace(Config.FileNameText))
                        initDir = Path.GetDirectoryName(Config.FileNameText);

                    if (!string.IsNullOrWhiteSpace(initDir) && Directory.Exists(initDir))
                        dlg.InitialDirectory = initDir;

                    var owner = this.FindForm();
                    if (dlg.ShowDialog(owner) == DialogResult.OK)
                    {
                        // Setting the text already raises PrintFileChanged through TextChanged, so
                        // listeners get a second notice from the line below.
                        SelectedFileTextBox.Text = dlg.FileName;
                        PrintFileChanged?.Invoke(this, dlg.FileName);
                        // Updates Config in memory only; nothing is saved here.
                        if (Config != null) { Config.FileNameText = dlg.FileName; }
                        AppendLog($"Selected file: {Path.GetFileName(dlg.FileName)}", LogLevel.Success);

                        // Move keyboard focus to Print File so Enter prints
                        if (PrintFileButton.Enabled)
                        {
                            PrintFileButton.Focus();
                            PrintFileButton.Select();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppendLog($"Browse failed: {ex.Message}", LogLevel.Error);
            }
        }
        // Extracts the upper-case COMx token from a port caption
        private static string ExtractComToken(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            var m = Regex.Match(text, @"\bCOM\d+\b", RegexOptions.IgnoreCase);
            return m.Success ? m.Value.ToUpperInvariant() : null;
        }

        /// <summary>
        /// Expects a non-null status and always ends with a STATUS log line, because
        /// IsDataLogEnabled returns true.
        /// </summary>
        public void ShowStatus(StatusDto dto)
        {
            ReadyIndicatorSet(dto.Ready);
            ReadyLabelSet(dto.Ready ? "Ready" : "Offline");

            SetChipState("PaperOut", dto.PaperOut);
            SetChipState("CoverOpen", dto.CoverOpen);
            SetChipState("PaperJam", dto.PaperJam);
            SetChipState("RackOpen", dto.RackOpen);

            StatusLastUpdatedLabelSet(dto.Timestamp.ToString("HH:mm:ss"));
            RawHexTextBoxSet(ToHex(dto.Raw));
            RawAsciiTextBoxSet(dto.RawAscii ?? string.Empty);

            // Single-line status log
            TryLogStatus(dto);
        }

        // -------- helpers --------

        private void SetChipState(string key, bool? value) { }
        private void ReadyIndicatorSet(bool ready) { }
        private void ReadyLabelSet(string text) { }
        private void StatusLastUpdatedLabelSet(string text) { }
        private void RawHexTextBoxSet(string hex) { }
        private void RawAsciiTextBoxSet(string ascii) { }

        /// <summary>
        /// For example, bytes 0x0A and 0xFF give "0A FF"; null or empty input gives "(no
        /// response)".
        /// </summary>
        private string ToHex(byte[] data)
        {
            if (data == null || data.Length == 0) return "(no response)";
            var sb = new StringBuilder(data.Length * 3);
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only flags equal to true are listed, so a null flag counts as clear; PaperOut alone
        /// gives "STATUS: Ready=False [PaperOut]  Raw: …".
        /// </summary>
        private void TryLogStatus(StatusDto dto)
        {
            if (!IsDataLogEnabled()) return;

            var parts = new List<string>();
            if (dto.PaperOut == true) parts.Add("PaperOut");
            if (dto.CoverOpen == true) parts.Add("CoverOpen");
            if (dto.PaperJam == true) parts.Add("PaperJam");
            if (dto.RackOpen == true) parts.Add("RackOpen");

            string line =
                $"STATUS: Ready={dto.Ready} [{string.Join(", ", parts)}]  Raw: {ToHex(dto.Raw)}";

            AppendLogLine(line);
        }

        private bool IsDataLogEnabled()
        {
            // Returns true on every call, so TryLogStatus does not look at DataLogEnabled.
            return true;
        }
        /// <summary>
        /// Sets the readiness flags and the indicator, writes one summary log line and regates
        /// Print; a null status goes straight to Offline.
        /// </summary>
        private void UpdateStatusUI(StatusDto dto)
        {
            // No response: show offline and exit
            if (dto == null)
            {
                _hasFreshStatus = false;
                _statusReady = false;

                StatusPanel.BackColor = Color.IndianRed;
                StatusLabel.Text = "Printer Offline";
                AppendLogLine("Error: No status response from printer. Marked as Offline.");
                UpdatePrintButtonGate();
                return;
            }

            var ready = dto.Ready;

            _hasFreshStatus = true;   // we got a fresh status for THIS port + model
            _statusReady = ready;

            StatusPanel.BackColor = ready ? Color.MediumSeaGreen : Color.IndianRed;
            StatusLabel.Text = ready ? "Printer Ready" : "Printer Offline";

            // ---- LOG SECTION -----------------------------------------------------

            // Build a short list of specific issues (already in your DTO)
            var issues = new List<string>();
            if (dto.PaperOut == true) issues.Add("Paper Out");
            if (dto.CoverOpen == true) issues.Add("Cover Open");
            if (dto.PaperJam == true) issues.Add("Paper Jam");
            if (dto.RackOpen == true) issues.Add("Rack Open");
            // TopForm false counts as an issue, while null is ignored like the other flags.
            if (dto.TopForm == false) issues.Add("Not Top of Form");

            // If not ready and no faults are flagged, we still need something
            string faultDetails;
            // Not ready with no flags still needs some text to show.
            if (!ready && issues.Count == 0)
            {
                faultDetails = "Fault status unavailable (printer offline or no response)";
            }
            else
            {
                faultDetails = issues.Count > 0
                    ? string.Join(", ", issues)
                    : "No faults detected";
            }

            // Config is read without a null check; for example, Ready false with PaperOut gives "✖
            // Status: Offline | Paper Out", or "✖ Status: Offline | Printer faults detected" when
            // details are off.
            if (!Config.ShowPrinterStatusDetails)
            {
                if (faultDetails == "Fault status unavailable (printer offline or no response)")
                    faultDetails = "Printer offline";
                else if (faultDetails == "No faults detected")
                    faultDetails = "No faults detected";
                else
                    faultDetails = "Printer faults detected";
            }

            // Friendly single-line log
            string statusLine = $"{(ready ? "✔ " : "✖ ")}Status: {(ready ? "Ready" : "Offline")} | {faultDetails}";

            // Keep it human; IO-traffic styling stays for TX/RX lines
            AppendLogLine(statusLine, ready ? PrintValidationControl.LogLevel.Success : PrintValidationControl.LogLevel.Error);

            // ---------------------------------------------------------------------
            UpdatePrintButtonGate();
        }

        /// <summary>
        /// Null when nothing is selected, so the click handler logs "No printer port selected." and
        /// stops.
        /// </summary>
        private string TryGetSelectedPortName()
        {
            var item = PrinterPortComboBox.SelectedItem?.ToString();
            if (string.IsNullOrWhiteSpace(item))
                return null;

            // Takes the COMx token wherever the caption holds it, else the trimmed text.
            // For example, "COM7 — X" gives "COM7", "PLUS (0613:1051) — USB Serial Port (COM25)" gives "COM25".
            return ExtractComToken(item) ?? item.Trim();
        }
        /// <summary>
        /// The PLUS test must come first, because any text matching its longer form also contains
        /// the EDGE substring; the EDGE test needs the full two-word phrase, so a one-word model
        /// name gives UNKNOWN.
        /// </summary>
        private string ResolveModelKey()
        {
            var model = PrinterModelComboBox != null
                        ? PrinterModelComboBox.Text.Trim()
                        : string.Empty;

            // Check MORE SPECIFIC (Edge+ / Epic Edge+) BEFORE generic Edge / Epic Edge
            if (model.IndexOf("Edge+", StringComparison.OrdinalIgnoreCase) >= 0 ||
                model.IndexOf("Epic Edge+", StringComparison.OrdinalIgnoreCase) >= 0)
                return "PLUS";

            if (model.IndexOf("Epic Edge", StringComparison.OrdinalIgnoreCase) >= 0)
                return "EDGE";

            if (model.IndexOf("Epic 950", StringComparison.OrdinalIgnoreCase) >= 0)
                return "E950";

            return "UNKNOWN";
        }
        /// <summary>
        /// CheckedChanged still runs the gate with logging and raises UserConfirmChanged; the
        /// second pass logs nothing, and unlike ForceReconfirm no reason line is added.
        /// </summary>
        public void ClearUserConfirmationSilently()
        {
            if (IsDisposed) return;
            if (InvokeRequired) { BeginInvoke(new Action(ClearUserConfirmationSilently)); return; }
            if (UserConfirmCheckBox == null || !UserConfirmCheckBox.Checked) return;

            UserConfirmCheckBox.Checked = false;   // this will fire your CheckedChanged if subscribed
            ApplyUserConfirmGate(suppressLog: true); // reuse your existing gating but no log
        }


        /// <summary>
        /// Best-effort selection of the correct USB/COM port based on the currently
        /// selected printer model. Matching is done against the combo text, which
        /// contains friendly names plus VID:PID.
        /// </summary>
        public void TryAutoSelectPortForCurrentModel()
        {
            // Empty model text leaves the current port alone.
            var modelText = PrinterModelComboBox.Text;
            if (string.IsNullOrWhiteSpace(modelText))
                return;

            // The upper-cased name must equal one of the listed names exactly; any extra word
            // means no automatic selection.
            var normalized = modelText.Trim().ToUpperInvariant();
            string[] primaryVidPids;
            // Tried only after every primary token fails to give exactly one match.
            string fallbackVidPid = "0403:6001";

            // Map model → expected native USB VID:PID (with FTDI fallback as a last resort)
            if (normalized == "EPIC EDGE" || normalized == "EDGE")
            {
                primaryVidPids = new[] { "0613:0961" };
            }
            else if (normalized == "EPIC EDGE+" || normalized == "EDGE+")
            {
                primaryVidPids = new[] { "0613:1051" };
            }
            else if (normalized == "M950" || normalized == "EPIC M950" || normalized == "EPIC 950")
            {
                primaryVidPids = new[] { "0613:0950" };
            }
            else
            {
                // Unknown model → do not override current port
                return;
            }

            // Returns quietly after a successful selection; otherwise the failure is written to
            // the log.
            if (TrySelectPortByVidPidPriority(primaryVidPids, fallbackVidPid, modelText))
            {
                return;
            }

            // Nothing matched – make this explicit, since the underlying port
            // (e.g., FTDI for Epic Edge) may look exactly like other printers
            // (e.g., M950), so auto-detect is not reliable.
            AppendLogLine($"Printer model is set to {modelText}, but no matching port could be selected automatically. Please select the correct printer port manually.", LogLevel.Info);
        }

        /// <summary>
        /// Try to select a port whose caption contains one of the preferred VID:PID
        /// tokens (in priority order). If none of those are present, fall back to the
        /// supplied fallback VID:PID. We only auto-select if there is EXACTLY ONE
        /// candidate.
        /// </summary>
        private bool TrySelectPortByVidPidPriority(string[] primaryVidPids, string fallbackVidPid, string modelLabel)
        {
            // The first primary token with exactly one match wins; a token with several matches
            // logs and moves on to the next token, then to the fallback.
            foreach (var vidPid in primaryVidPids)
            {
                if (TrySelectUniquePortContaining(vidPid,
                    $"Auto-selected native USB port {vidPid} for {modelLabel}."))
                {
                    return true;
                }
            }

            if (!string.IsNullOrWhiteSpace(fallbackVidPid))
            {
                if (TrySelectUniquePortContaining(fallbackVidPid,
                    $"Auto-selected FTDI data channel ({fallbackVidPid}) for {modelLabel}."))
                {
                    return true;
                }
            }

            // No automatic selection was made
            return false;
        }

        /// <summary>
        /// Find combo items whose caption contains the given token.
        /// If exactly one match is found, select it and emit the supplied
        /// info message. If 0 or 2+ matches, select nothing and return false.
        /// </summary>
        private bool TrySelectUniquePortContaining(string token, string infoMessageIfSelected)
        {
            // Collects item indexes whose caption contains the token, ignoring case; non-string
            // items are skipped.
            var candidates = new List<int>();

            for (int i = 0; i < PrinterPortComboBox.Items.Count; i++)
            {
                var item = PrinterPortComboBox.Items[i] as string;
                if (!string.IsNullOrEmpty(item) && item.IndexOf(token, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    candidates.Add(i);
                }
            }

            if (candidates.Count == 0)
                return false;

            // Ambiguous match → warn and let the operator choose manually
            if (candidates.Count > 1)
            {
                AppendLogLine(
                    $"Multiple ports matched '{token}'. Unable to auto-select printer port — please choose manually.",
                    LogLevel.Info);
                return false;
            }

            // Exactly one candidate → safe to select
            var index = candidates[0];
            // When the match is already selected it still returns true, without logging or saving
            // again.
            if (PrinterPortComboBox.SelectedIndex != index)
            {
                // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
                // handler is called directly below.
                PrinterPortComboBox.SelectedIndex = index;
                AppendLogLine(infoMessageIfSelected, LogLevel.Info);
                // As a user's pick: the Ready status is dropped and the port saved.
                PrinterPortComboBox_SelectionChangeCommitted(PrinterPortComboBox, EventArgs.Empty);
            }

            return true;
        }

        // ---------------- designer ----------------

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created by InitializeComponent; the constructor and handlers dereference them on the
        /// assumption that they exist afterwards.
        /// </summary>
        private GroupBox PrinterSetupGroupBox;
        private GroupBox TestFileGroupBox;
        private ComboBox PrinterPortComboBox;
        private ComboBox PrinterModelComboBox;
        private Button BrowseButton;
        private TextBox SelectedFileTextBox;
        private CheckBox UserConfirmCheckBox;
        private Button GetStatusButton;
        private Label StatusLabel;
        private Panel StatusPanel;
        private Button PrintFileButton;
        private RichTextBox DataLogRichTextBox;
        private Label PrinterPortLabel;
        private Label PrinterModelLabel;
        private Label PrintTestFileLabel;
        private Label CopiesLabel;
        private NumericUpDown CopiesNumericUpDown;
        private Label ActiveLogLabel;
        private Label SeparatorLabel;

        /// <summary>
        /// Disposes the designer components and stops the I/O pump with its CancellationTokenSource.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Stopping the pump on disposal keeps the loop from posting lines to a disposed log
            // box.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
                StopIoPump();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout; only the Browse click is wired here, and every other handler is
        /// attached in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.PrinterSetupGroupBox = new System.Windows.Forms.GroupBox();
            this.PrinterPortLabel = new System.Windows.Forms.Label();
            this.PrinterModelLabel = new System.Windows.Forms.Label();
            this.PrinterPortComboBox = new System.Windows.Forms.ComboBox();
            this.PrinterModelComboBox = new System.Windows.Forms.ComboBox();
            this.TestFileGroupBox = new System.Windows.Forms.GroupBox();
            this.CopiesLabel = new System.Windows.Forms.Label();
            this.CopiesNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.GetStatusButton = new System.Windows.Forms.Button();
            this.PrintFileButton = new System.Windows.Forms.Button();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.StatusPanel = new System.Windows.Forms.Panel();
            this.PrintTestFileLabel = new System.Windows.Forms.Label();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.SelectedFileTextBox = new System.Windows.Forms.TextBox();
            this.UserConfirmCheckBox = new System.Windows.Forms.CheckBox();
            this.DataLogRichTextBox = new System.Windows.Forms.RichTextBox();
            this.ActiveLogLabel = new System.Windows.Forms.Label();
            this.SeparatorLabel = new System.Windows.Forms.Label();
            this.PrinterSetupGroupBox.SuspendLayout();
            this.TestFileGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CopiesNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // PrinterSetupGroupBox
            // 
            this.PrinterSetupGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PrinterSetupGroupBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.PrinterSetupGroupBox.Controls.Add(this.PrinterPortLabel);
            this.PrinterSetupGroupBox.Controls.Add(this.PrinterModelLabel);
            this.PrinterSetupGroupBox.Controls.Add(this.PrinterPortComboBox);
            this.PrinterSetupGroupBox.Controls.Add(this.PrinterModelComboBox);
            this.PrinterSetupGroupBox.Location = new System.Drawing.Point(16, 12);
            this.PrinterSetupGroupBox.Margin = new System.Windows.Forms.Padding(5);
            this.PrinterSetupGroupBox.Name = "PrinterSetupGroupBox";
            this.PrinterSetupGroupBox.Padding = new System.Windows.Forms.Padding(8);
            this.PrinterSetupGroupBox.Size = new System.Drawing.Size(992, 134);
            this.PrinterSetupGroupBox.TabIndex = 0;
            this.PrinterSetupGroupBox.TabStop = false;
            this.PrinterSetupGroupBox.Text = "PRINTER SETUP";
            // 
            // PrinterPortLabel
            // 
            this.PrinterPortLabel.AutoSize = true;
            this.PrinterPortLabel.Location = new System.Drawing.Point(118, 84);
            this.PrinterPortLabel.Name = "PrinterPortLabel";
            this.PrinterPortLabel.Size = new System.Drawing.Size(110, 21);
            this.PrinterPortLabel.TabIndex = 3;
            this.PrinterPortLabel.Text = "Printer Port:";
            // 
            // PrinterModelLabel
            // 
            this.PrinterModelLabel.AutoSize = true;
            this.PrinterModelLabel.Location = new System.Drawing.Point(102, 44);
            this.PrinterModelLabel.Name = "PrinterModelLabel";
            this.PrinterModelLabel.Size = new System.Drawing.Size(126, 21);
            this.PrinterModelLabel.TabIndex = 2;
            this.PrinterModelLabel.Text = "Printer Model:";
            // 
            // PrinterPortComboBox
            // 
            this.PrinterPortComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PrinterPortComboBox.FormattingEnabled = true;
            this.PrinterPortComboBox.Location = new System.Drawing.Point(234, 80);
            this.PrinterPortComboBox.Name = "PrinterPortComboBox";
            this.PrinterPortComboBox.Size = new System.Drawing.Size(241, 29);
            this.PrinterPortComboBox.TabIndex = 1;
            // 
            // PrinterModelComboBox
            // 
            this.PrinterModelComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PrinterModelComboBox.Location = new System.Drawing.Point(234, 40);
            this.PrinterModelComboBox.Name = "PrinterModelComboBox";
            this.PrinterModelComboBox.Size = new System.Drawing.Size(241, 29);
            this.PrinterModelComboBox.TabIndex = 0;
            // 
            // TestFileGroupBox
            // 
            this.TestFileGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TestFileGroupBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.TestFileGroupBox.Controls.Add(this.CopiesLabel);
            this.TestFileGroupBox.Controls.Add(this.CopiesNumericUpDown);
            this.TestFileGroupBox.Controls.Add(this.GetStatusButton);
            this.TestFileGroupBox.Controls.Add(this.PrintFileButton);
            this.TestFileGroupBox.Controls.Add(this.StatusLabel);
            this.TestFileGroupBox.Controls.Add(this.StatusPanel);
            this.TestFileGroupBox.Controls.Add(this.PrintTestFileLabel);
            this.TestFileGroupBox.Controls.Add(this.BrowseButton);
            this.TestFileGroupBox.Controls.Add(this.SelectedFileTextBox);
            this.TestFileGroupBox.Controls.Add(this.UserConfirmCheckBox);
            this.TestFileGroupBox.Location = new System.Drawing.Point(16, 164);
            this.TestFileGroupBox.Margin = new System.Windows.Forms.Padding(5);
            this.TestFileGroupBox.Name = "TestFileGroupBox";
            this.TestFileGroupBox.Padding = new System.Windows.Forms.Padding(8);
            this.TestFileGroupBox.Size = new System.Drawing.Size(992, 200);
            this.TestFileGroupBox.TabIndex = 1;
            this.TestFileGroupBox.TabStop = false;
            this.TestFileGroupBox.Text = "TEST PRINTER";
            // 
            // CopiesLabel
            // 
            this.CopiesLabel.AutoSize = true;
            this.CopiesLabel.Location = new System.Drawing.Point(371, 148);
            this.CopiesLabel.Name = "CopiesLabel";
            this.CopiesLabel.Size = new System.Drawing.Size(76, 21);
            this.CopiesLabel.TabIndex = 6;
            this.CopiesLabel.Text = "Copies:";
            // 
            // CopiesNumericUpDown
            // 
            this.CopiesNumericUpDown.Location = new System.Drawing.Point(455, 142);
            this.CopiesNumericUpDown.Name = "CopiesNumericUpDown";
            this.CopiesNumericUpDown.Size = new System.Drawing.Size(120, 32);
            this.CopiesNumericUpDown.TabIndex = 5;
            // 
            // GetStatusButton
            // 
            this.GetStatusButton.Location = new System.Drawing.Point(50, 134);
            this.GetStatusButton.Name = "GetStatusButton";
            this.GetStatusButton.Size = new System.Drawing.Size(161, 49);
            this.GetStatusButton.TabIndex = 3;
            this.GetStatusButton.Text = "Get Status";
            this.GetStatusButton.UseVisualStyleBackColor = true;
            // 
            // PrintFileButton
            // 
            this.PrintFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PrintFileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.PrintFileButton.Font = new System.Drawing.Font("Gulim", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.PrintFileButton.Location = new System.Drawing.Point(828, 134);
            this.PrintFileButton.Name = "PrintFileButton";
            this.PrintFileButton.Size = new System.Drawing.Size(124, 49);
            this.PrintFileButton.TabIndex = 3;
            this.PrintFileButton.Text = "Print File";
            this.PrintFileButton.UseVisualStyleBackColor = true;
            // 
            // StatusLabel
            // 
            this.StatusLabel.AutoSize = true;
            this.StatusLabel.Location = new System.Drawing.Point(110, 96);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(123, 21);
            this.StatusLabel.TabIndex = 1;
            this.StatusLabel.Text = "Printer Offline";
            // 
            // StatusPanel
            // 
            this.StatusPanel.BackColor = System.Drawing.Color.Red;
            this.StatusPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.StatusPanel.Location = new System.Drawing.Point(50, 83);
            this.StatusPanel.Name = "StatusPanel";
            this.StatusPanel.Padding = new System.Windows.Forms.Padding(2);
            this.StatusPanel.Size = new System.Drawing.Size(49, 37);
            this.StatusPanel.TabIndex = 0;
            // 
            // PrintTestFileLabel
            // 
            this.PrintTestFileLabel.AutoSize = true;
            this.PrintTestFileLabel.Location = new System.Drawing.Point(314, 96);
            this.PrintTestFileLabel.Name = "PrintTestFileLabel";
            this.PrintTestFileLabel.Size = new System.Drawing.Size(133, 21);
            this.PrintTestFileLabel.TabIndex = 4;
            this.PrintTestFileLabel.Text = "Print Test File:";
            // 
            // BrowseButton
            // 
            this.BrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BrowseButton.Location = new System.Drawing.Point(706, 134);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(116, 49);
            this.BrowseButton.TabIndex = 2;
            this.BrowseButton.Text = "Browse...";
            this.BrowseButton.UseVisualStyleBackColor = true;
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // SelectedFileTextBox
            // 
            this.SelectedFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SelectedFileTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SelectedFileTextBox.Location = new System.Drawing.Point(455, 90);
            this.SelectedFileTextBox.Name = "SelectedFileTextBox";
            this.SelectedFileTextBox.Size = new System.Drawing.Size(497, 32);
            this.SelectedFileTextBox.TabIndex = 1;
            // 
            // UserConfirmCheckBox
            // 
            this.UserConfirmCheckBox.AutoSize = true;
            this.UserConfirmCheckBox.Location = new System.Drawing.Point(55, 43);
            this.UserConfirmCheckBox.Name = "UserConfirmCheckBox";
            this.UserConfirmCheckBox.Size = new System.Drawing.Size(363, 25);
            this.UserConfirmCheckBox.TabIndex = 0;
            this.UserConfirmCheckBox.Text = "ⓘ Confirm sample firmware is installed";
            this.UserConfirmCheckBox.UseVisualStyleBackColor = true;
            // 
            // DataLogRichTextBox
            // 
            this.DataLogRichTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DataLogRichTextBox.BackColor = System.Drawing.Color.WhiteSmoke;
            this.DataLogRichTextBox.DetectUrls = false;
            this.DataLogRichTextBox.HideSelection = false;
            this.DataLogRichTextBox.Location = new System.Drawing.Point(16, 437);
            this.DataLogRichTextBox.Name = "DataLogRichTextBox";
            this.DataLogRichTextBox.ReadOnly = true;
            this.DataLogRichTextBox.Size = new System.Drawing.Size(992, 161);
            this.DataLogRichTextBox.TabIndex = 4;
            this.DataLogRichTextBox.Text = "";
            // 
            // ActiveLogLabel
            // 
            this.ActiveLogLabel.AutoSize = true;
            this.ActiveLogLabel.Location = new System.Drawing.Point(21, 410);
            this.ActiveLogLabel.Name = "ActiveLogLabel";
            this.ActiveLogLabel.Size = new System.Drawing.Size(102, 21);
            this.ActiveLogLabel.TabIndex = 4;
            this.ActiveLogLabel.Text = "Active Log";
            // 
            // SeparatorLabel
            // 
            this.SeparatorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SeparatorLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.SeparatorLabel.Location = new System.Drawing.Point(12, 384);
            this.SeparatorLabel.Name = "SeparatorLabel";
            this.SeparatorLabel.Size = new System.Drawing.Size(996, 12);
            this.SeparatorLabel.TabIndex = 8;
            // 
            // PrintValidationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(215)))), ((int)(((byte)(215)))));
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.SeparatorLabel);
            this.Controls.Add(this.ActiveLogLabel);
            this.Controls.Add(this.PrinterSetupGroupBox);
            this.Controls.Add(this.TestFileGroupBox);
            this.Controls.Add(this.DataLogRichTextBox);
            this.Name = "PrintValidationControl";
            this.Size = new System.Drawing.Size(1024, 611);
            this.PrinterSetupGroupBox.ResumeLayout(false);
            this.PrinterSetupGroupBox.PerformLayout();
            this.TestFileGroupBox.ResumeLayout(false);
            this.TestFileGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CopiesNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
