/*
 * Flashes a firmware file to the printer. The whole file is read into memory, and a serial link is
 * first taken through a 19200 baud step to the user's chosen rate. The data is then sent in chunks
 * over serial or USB. Link type and baud rate come from static MainForm settings that this code
 * also rewrites. Progress goes to the status strip when one was given, otherwise to an IProgress,
 * and in CLI mode to asterisks on the console. When a real token was given, cancellation is
 * checked before each chunk, and SerialHost ports are closed after the transfer attempt.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DalriZo.Manufacturing;
using DalriZo.User_Controls;
using DalriZo.Utilities;
using DalriZo.Utilities.Manufacturing;

namespace DalriZo.Common
{
    public class FlashProcessor
    {
        private readonly string _model;
        private readonly CancellationToken _cancellationToken;
        private readonly TelleNoStatusStrip _statusStrip;
        /// <summary>
        /// CancellationToken.None equals default, so only a real token passed to the constructor
        /// turns this on; otherwise no cancellation checks are made.
        /// </summary>
        private readonly bool _supportsAbort;

        /// <summary>
        /// Used only when no status strip is given; the strip takes precedence for both progress
        /// and status reporting.
        /// </summary>
        private readonly IProgress<int>? _progress;
        private readonly Action<string?>? _statusCb;

        [Obsolete("Use FlashProcessor(string model, TelleNoStatusStrip strip, CancellationToken token) instead.")]
        public FlashProcessor(string model,
                              MainForm mainForm,
                              TelleNoStatusStrip statusStrip,
                              CancellationToken cancellationToken = default)
            : this(model, statusStrip, cancellationToken)
        {
            // MainForm kept only for back-compat; ignore it.
        }

        public FlashProcessor(string model,
                              TelleNoStatusStrip statusStrip,
                              CancellationToken cancellationToken = default)
        {
            _model = model;
            _statusStrip = statusStrip;
            _cancellationToken = cancellationToken;
            _supportsAbort = cancellationToken != CancellationToken.None;
        }
        public FlashProcessor(
    string model,
    TelleNoStatusStrip statusStrip,
    CancellationToken token,
    IProgress<int>? progress,
    Action<string?>? statusCallback = null)
    : this(model, statusStrip, token)
        {
            _progress = progress;
            _statusCb = statusCallback;
        }

        /// <summary>
        /// Returns false on a missing or unreadable file, a failed baud command, a failed chunk,
        /// cancellation or any other exception during the transfer.
        /// </summary>
        public bool FlashFirmware(string firmwarePath)
        {
            if (!File.Exists(firmwarePath))
            {
                OutputControl.PrintMessage($"Firmware file not found: {firmwarePath}", false);
                return false;
            }

            byte[] firmwareData = TryLoadFirmwareFile(firmwarePath, out int totalLength);
            if (firmwareData == null)
            {
                OutputControl.PrintMessage($"Load {firmwarePath} failed", false);
                return false;
            }

            // Serial only: the port is opened at 19200 and the 19200 select command is sent, then
            // the command for the chosen rate, and the port is reopened at that rate.
            if (MainForm.ComMenuItmChk == MainForm.Comm.Serial)
            {
                // Saved before the stored rate is overwritten with 19200, since it is needed for
                // the second command.
                string chosen = MainForm.SerialComPortBaudRt;

                // Enter “flash bootloader” speed first
                MainForm.SerialComPortBaudRt = "19200";
                // Failing to open here goes to ExitWithError instead of returning false.
                SerialHost.CloseAll();
                Thread.Sleep(50);
                if (!SerialHost.EnsureOpen())
                    CommandLineErrorHandler.ExitWithError(ErrorClass.SERIAL, ErrorCode.OPEN_FAILED, "Unable to open the serial port at 19200.");
                Thread.Sleep(50);

                // Send 19200 select
                var cmd19200 = CommandLineUtilities.GetBaudRateCommand("19200", out _);
                if (cmd19200 == null || cmd19200.Length == 0)
                {
                    OutputControl.PrintMessage("Failed to build 19200 baud command.", false);
                    return false;
                }
                if (SerialHost.Write(cmd19200, cmd19200.Length) < 1)
                {
                    OutputControl.PrintMessage("Failed to send 19200 baud command.", false);
                    return false;
                }
                // Each command is flushed and followed by a short pause so it has left the port
                // before the next step.
                SerialHost.FlushWrites(500);
                Thread.Sleep(60);

                // Send user-chosen baud
                // The canonical form may differ from the saved text, e.g. "057600", and is what
                // gets written back.
                var cmdChosen = CommandLineUtilities.GetBaudRateCommand(chosen, out var chosenCanonical);
                if (cmdChosen == null || cmdChosen.Length == 0)
                {
                    OutputControl.PrintMessage($"Failed to build baud command for {chosen}.", false);
                    return false;
                }
                if (SerialHost.Write(cmdChosen, cmdChosen.Length) < 1)
                {
                    OutputControl.PrintMessage($"Failed to send baud command for {chosen}.", false);
                    return false;
                }
                SerialHost.FlushWrites(500);
                Thread.Sleep(120);

                // Reopen at chosen speed
                SerialHost.CloseAll();
                // Written back before reopening so the port comes up at the canonical rate, which
                // is also what the chunk-size check below compares.
                MainForm.SerialComPortBaudRt = chosenCanonical; // e.g., "057600"
                Thread.Sleep(80);
                // One retry after a 150 ms grace period before giving up.
                if (!SerialHost.EnsureOpen())
                {
                    // quick grace window then fail
                    Thread.Sleep(150);
                    if (!SerialHost.EnsureOpen())
                        CommandLineErrorHandler.ExitWithError(ErrorClass.SERIAL, ErrorCode.OPEN_FAILED, $"Unable to open the serial port at selected baud ({chosenCanonical}).");
                }
                Thread.Sleep(40);
            }

            try
            {
                // Exact text match: only a stored rate of "460800" or a USB link gets 2000-byte
                // chunks; every other serial rate gets 1000.
                int chunkSize = (MainForm.SerialComPortBaudRt == "460800" || MainForm.ComMenuItmChk == MainForm.Comm.USB)
                                 ? 2000 : 1000;

                if (!SendFirmwareChunks(firmwareData, chunkSize))
                    return false;
            }
            catch (OperationCanceledException)
            {
                // User-initiated abort: stop cleanly
                OutputControl.PrintMessage("\nFirmware download was aborted by user.", false);
                return false;
            }
            catch (Exception ex)
            {
                OutputControl.PrintMessage($"Firmware download error: {ex.Message}", false);
                return false;
            }
            finally
            {
                // Only reset progress UI if NOT in CLI mode
                if (!CommandLineUtilities.IsRunningCli)
                {
                    ResetProgress();
                }
                // Runs on success, failure and abort alike, and also after USB transfers.
                SerialHost.CloseAll();
            }

            return true;
        }

        /// <summary>
        /// Reads the whole file into one buffer sized from the stream length; any exception is
        /// printed and turned into a null return, which FlashFirmware checks.
        /// </summary>
        private byte[] TryLoadFirmwareFile(string path, out int totalLength)
        {
            totalLength = 0;
            try
            {
                var stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                totalLength = (int)stream.Length;
                byte[] buffer = new byte[totalLength];
                stream.Read(buffer, 0, totalLength);
                stream.Close();
                return buffer;
            }
            catch (Exception ex)
            {
                OutputControl.PrintMessage($"Failed to load firmware file: {ex.Message}", false);
                return null;
            }
        }

        private bool SendFirmwareChunks(byte[] firmwareData, int chunkSize)
        {
            int transferCount = 0;
            int dataLength = firmwareData.Length;

            // Only reset the progress bar if NOT in CLI mode.
            if (!CommandLineUtilities.IsRunningCli)
            {
                ResetProgress();
            }

            // This model ignores chunkSize and the link setting: the data goes through Print2USB
            // in exactly ten parts, with one console star per part in CLI mode.
            if (_model == Printers.BOHAWST2.ToString())
            {
                dataLength = firmwareData.Length;
                // The last part takes the remainder: 1005 bytes gives nine 100-byte parts and a
                // 105-byte tenth. Under 10 bytes the partition size is 0, so the first nine parts
                // are empty and the tenth carries everything.
                int partitionSize = dataLength / 10;
                var print2usb = new Utilities.Print2USB();
                for (int k = 0; k < 10; k++)
                {
                    if (_supportsAbort)
                        _cancellationToken.ThrowIfCancellationRequested();

                    int offset = k * partitionSize;
                    int chunk = (k == 9) ? dataLength - offset : partitionSize;
                    byte[] part = new byte[chunk];
                    Array.Copy(firmwareData, offset, part, 0, chunk);
                    if (!print2usb.SendUsbData(part)) return false;
                    // Percent of bytes sent so far, truncated: for 1005 bytes the first part gives
                    // 100/1005*100 = 9.95, reported as 9.
                    int progress = (int)(((float)(offset + chunk) / dataLength) * 100.0f);

                    if (!CommandLineUtilities.IsRunningCli)
                        ReportProgress(progress);
                    else
                        Console.Write("*");
                }
                Console.WriteLine(); // Add a newline after progress bar
                return true;
            }

            for (int i = 0; i < dataLength; i += chunkSize)
            {
                if (_supportsAbort)
                    _cancellationToken.ThrowIfCancellationRequested();

                // Shortens the last chunk: 2500 bytes at 1000 per chunk go as 1000, 1000 and 500.
                int currentChunkSize = Math.Min(chunkSize, firmwareData.Length - i);
                byte[] chunk = new byte[currentChunkSize];
                Array.Copy(firmwareData, i, chunk, 0, currentChunkSize);

                bool success = false;
                if (MainForm.ComMenuItmChk == MainForm.Comm.Serial)
                {
                    // Polls until the output buffer drains, then pauses 100 ms; only a Write
                    // result of -1 counts as failure here.
                    int result = SerialHost.Write(chunk, currentChunkSize);
                    while (SerialHost.BytesToWrite > 0) System.Threading.Thread.Sleep(1);
                    System.Threading.Thread.Sleep(100);
                    success = result != -1;
                }
                else if (MainForm.ComMenuItmChk == MainForm.Comm.USB)
                {
                    var print2USB = new Utilities.Print2USB();
                    success = print2USB.SendUsbData(chunk);
                }

                // If the link is neither serial nor USB, success stays false and the first chunk
                // fails.
                if (!success)
                {
                    OutputControl.PrintMessage($"Failed to send chunk at offset {i}", false);
                    return false;
                }

                transferCount += currentChunkSize;

                // Only update UI in non-CLI mode.
                if (!CommandLineUtilities.IsRunningCli)
                {
                    // E.g. the second 1000-byte chunk of 2500 bytes reports 2000/2500*100 = 80.
                    int progress = (int)(((float)(i + currentChunkSize) / dataLength) * 100.0f);
                    ReportProgress(progress);
                }
                else
                {
                    // In CLI mode, output a progress marker at regular intervals
                    if (transferCount >= 16384)
                    {
                        // Write to console directly; no need for OutputControl for this.
                        Console.Write("*");
                        // Reset to 0 rather than reduced by 16384, so with 1000-byte chunks a star
                        // appears every 17 chunks (17000 bytes) and with 2000-byte chunks every 9.
                        transferCount = 0;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sends the percentage to the status strip if there is one, else to _progress clamped to
        /// 0..100.
        /// </summary>
        private void ReportProgress(int percent)
        {
            // Invoke runs the update on the strip's UI thread when called from another thread; the
            // return keeps _progress from also being reported.
            if (_statusStrip != null)
            {
                // WinForms status strip path
                if (_statusStrip.InvokeRequired)
                    _statusStrip.Invoke(new Action(() => _statusStrip.UpdateProgress(percent)));
                else
                    _statusStrip.UpdateProgress(percent);
                return;
            }

            // Generic progress path (no WinForms)
            _progress?.Report(Math.Max(0, Math.Min(100, percent)));
        }

        private void ResetProgress()
        {
            // Resets the strip via ResetProgressBar(100), or reports 0 to _progress when there is
            // no strip.
            if (_statusStrip != null)
            {
                if (_statusStrip.InvokeRequired)
                    _statusStrip.Invoke(new Action(() => _statusStrip.ResetProgressBar(100)));
                else
                    _statusStrip.ResetProgressBar(100);
                return;
            }
            _progress?.Report(0);
        }

        private void ReportStatus(string text)
        {
            // Text goes to the callback only when there is no status strip; with a strip it is
            // dropped.
            if (_statusStrip == null)
            {
                // Route to callback
                _statusCb?.Invoke(text);
            }
        }
        internal void ResetPrinterAfterFlash()
        {
            // Builds the Reset command through FileManager and sends it on whichever link MainForm
            // currently selects; nothing is sent for any other link.
            FileManager FileMgr = new FileManager();
            byte[] CmdBuffer = FileMgr.FileCmd("Reset");

            if (MainForm.ComMenuItmChk == MainForm.Comm.Serial)
            {
                SerialHost.Write(CmdBuffer, CmdBuffer.Length);
            }
            else if (MainForm.ComMenuItmChk == MainForm.Comm.USB)
            {
                var print2USB = new Utilities.Print2USB();
                print2USB.SendUsbData(CmdBuffer);
            }
        }
        // Tolerant, UI-free printer alias
        private static string GetPrinterAlias(Printer p)
        {
                // Reads a string property named Alias by reflection; a null or empty value, a
                // missing property or any exception falls through to ToString, and a null printer
                // gives an empty string.
                try
                {
                    var pi = p?.GetType().GetProperty("Alias");
                    if (pi != null)
                    {
                        var val = pi.GetValue(p, null) as string;
                        if (!string.IsNullOrEmpty(val)) return val!;
                    }
                }
                catch { /* safe to ignore */ }

            // Fallback
            return p?.ToString() ?? string.Empty;
        }
    }
}
