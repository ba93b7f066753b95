/*
 * Handles the printer tools behind the Downloader tab and the serial links the form shares. It
 * queries firmware, boot loader and flash ID text, picks a firmware file, runs the flash in the
 * background with cancellation, and then resets the printer. Four SerialPort fields are configured
 * from the same SerialComPort* setting strings, and every open path calls CloseAllSerialPorts
 * first, so opening one closes the others. Replies arrive on SerialPort DataReceived threads.
 * PrinterInfoPass, set by the info query, tells the serialPort1 handler where to write. The
 * serialPort3 handler reassembles '~'-prefixed frames in the locked _serialInputBuffer before
 * passing them to SerialCollector.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalriZo.Common;
using DalriZo.Communication;
using DalriZo.Manufacturing;
using DalriZo.Utilities;
using DalriZo.Utilities.Manufacturing;

namespace DalriZo
{
    public partial class MainForm : Form, IPrinterWriter
    {
        /// <summary>
        /// Sends three queries over the transport chosen in the Communications menu, one query per
        /// loop pass, and fills the three info boxes with the replies. USB and LPT replies are read
        /// and appended inside the pass. Serial replies arrive later through
        /// SerialPort1_DataReceived. The saved baud string is put back after the loop, so a
        /// temporary 19200 setting does not outlast the query.
        /// </summary>
        private async void GetPrinterInfoButton_Click(object sender, EventArgs e)
        {
            string savedSerialBaudRate = SerialComPortBaudRt;
            Print2USB print2Usb = new Print2USB();
            LptComm LPT = new LptComm();

            // The boxes must be emptied first because every reply path appends text one character
            // at a time. Update repaints the group box before the blocking transport calls start.
            BootLoaderTextBox.Clear();
            FirmwareRevTextBox.Clear();
            FlashIdTextBox.Clear();
            PrinterInfoGroupBox.Update();

            // Network is checked before the other menu items. With Network checked, the handler
            // returns even if another transport is also checked.
            if (NetworkToolStripMenuItem.Checked)
            {
                MessageBox.Show("Network communication is not supported");
                return;
            }

            if (!SerialToolStripMenuItem.Checked && !UsbToolStripMenuItem.Checked && !lPTxToolStripMenuItem.Checked)
            {
                MessageBox.Show("No Communications Selected");
                return;
            }
            else
            {
                // For BOHAWST2 over USB, SendMech is sent before any query. If that send fails,
                // the handler ends with the boxes already cleared. Other models skip this step.
                if (UsbToolStripMenuItem.Checked && ((Model == Printers.BOHAWST2.ToString() &&
                    (!print2Usb.SendUsbData(SendMech)))))
                        return;

                if (SerialToolStripMenuItem.Checked)
                {
                    // For these models the rate is forced to 19200. serialPort1 is then closed, so
                    // the next Serial1Write reopens it with the new rate before sending a single
                    // zero byte. The 50 ms pause gives the printer time before the first query.
                    if(Model == Printers.M950.ToString() || Model == Printers.TR80.ToString() ||
                        Model == Printers.M9000V1.ToString() || Model == Printers.M9000V2.ToString())
                    {
                        SerialComPortBaudRt = "19200";
                        SafeCloseSerialPort(serialPort1);
                        Serial1Write(new byte[1], 1);
                        await Task.Delay(50);
                    }
                }

                // The first byte stays fixed. Only the second byte is overwritten in each pass,
                // from GetCommandByte.
                byte[] command = new byte[] { 0x02, 0x00 };
                for (int i=0;i<3; i++)
                {
                    // PrinterInfoPass runs 1..3 and tells SerialPort1_DataReceived which text box
                    // gets the serial reply for this pass. It must be set before the write,
                    // because the reply arrives on another thread.
                    PrinterInfoPass = i + 1;

                    command[1] = GetCommandByte(i);
                    // Only one transport is used in each pass. If several menu items are checked,
                    // the else-if chain uses serial first, then USB, then LPT.
                    if (SerialToolStripMenuItem.Checked)
                    {
                        // Nothing is read here. The reply is written into a box by
                        // SerialPort1_DataReceived, based on PrinterInfoPass.
                        Serial1Write(command, command.Length);
                    }
                    else if (UsbToolStripMenuItem.Checked)
                    {
                        // Pending USB data is read before the query is sent. If either call fails,
                        // the handler returns right away and keeps any text already appended from
                        // earlier passes.
                        if (!print2Usb.ReadUsbData() || !print2Usb.SendUsbData(command))
                            return;                                             // if send/receive USB data failed, exit

                        // if standard read fails (and the printer supports the BCK command), retry with explicit send.
                        if (print2Usb.UsbReceivedByteCount < 2)
                        {
                            if ((Model == Printers.TR80.ToString() || Model == Printers.M9000V2.ToString() || Model == Printers.M9000V3.ToString()
                                || Model == Printers.EDGEPLUS.ToString()))
                            {
                                // For the listed models, a reply shorter than two bytes triggers
                                // one more read and one more send. The buffer then appended is
                                // whatever that second exchange left.
                                print2Usb.ReadUsbData();
                                if (!print2Usb.SendUsbData(command))
                                    return;
                            }
                        }
                        // The pass index, not the command byte, picks the text box: 0 goes to
                        // FirmwareRevTextBox, 1 to BootLoaderTextBox, 2 to FlashIdTextBox.
                        AppendUsbText(print2Usb.UsbReceiveDataBuffer, print2Usb.UsbReceivedByteCount, i);
                    }
                    else if (lPTxToolStripMenuItem.Checked)
                    {
                        // ReadWrite sends the command and fills lptReceived and lptbytesRead,
                        // which are then appended to the box for pass i.
                        LPT.SendLptData(command, LptComm.Action.ReadWrite);
                        AppendLptText(LPT.lptReceived, LPT.lptbytesRead, i);
                    }
                    // The 200 ms wait leaves time for the serial reply of this pass to land before
                    // PrinterInfoPass moves on to the next box.
                    await Task.Delay(200);
                }
                // This blocks the UI thread for 200 ms before the rate string is put back. Putting
                // it back changes only the setting: an already open serialPort1 keeps its rate
                // until it is closed and reopened.
                System.Threading.Thread.Sleep(200);
                SerialComPortBaudRt = savedSerialBaudRate;
            }
        }

        /// <summary>
        /// Maps the pass index 0..2 to the second command byte. BOHAWST2 swaps the first two bytes,
        /// so pass 0 sends 0x42 for that model and 0x4B for all others. Any index outside 0..2
        /// gives 0x00.
        /// </summary>
        private byte GetCommandByte(int index)
        {
            if (Model == Printers.BOHAWST2.ToString())
            {
                switch (index)
                {
                    case 0: return 0x42; // 'B' - Boot Loader
                    case 1: return 0x4B; // 'K' - Firmware Version
                    case 2: return 0x45; // 'E' - Flashing Command
                    default: return 0x00;
                }
            }
            else
            {
                switch (index)
                {
                    case 0: return 0x4B; // 'K' - Firmware Version
                    case 1: return 0x42; // 'B' - Boot Loader
                    case 2: return 0x45; // 'E' - Flashing Command
                    default: return 0x00;
                }
            }
        }

        /// <summary>
        /// Turns each of the first count bytes into the character with the same code, so 0x41
        /// becomes 'A'. It appends them to the box picked by index: 0 firmware, 1 boot loader, 2
        /// flash ID. Any other index drops the data, and count 0 appends nothing.
        /// </summary>
        private void AppendUsbText(byte[] data, int count, int index)
        {
            for (int j = 0; j < count; j++)
            {
                char k = Convert.ToChar(data[j]);
                if (index == 0)
                {
                    FirmwareRevTextBox.Text += k.ToString();
                }
                else if (index == 1)
                {
                    BootLoaderTextBox.Text += k.ToString();
                }
                else if (index == 2)
                {
                    FlashIdTextBox.Text += k.ToString();
                }
            }
        }

        /// <summary>
        /// Uses the same byte-to-character rule and the same index-to-box mapping as AppendUsbText,
        /// applied to the buffer filled by LptComm.
        /// </summary>
        private void AppendLptText(byte[] data, int count, int index)
        {
            for (int l = 0; l < count; l++)
            {
                char x = Convert.ToChar(data[l]);
                if (index == 0)
                {
                    FirmwareRevTextBox.Text += x.ToString();
                }
                else if (index == 1)
                {
                    BootLoaderTextBox.Text += x.ToString();
                }
                else if (index == 2)
                {
                    FlashIdTextBox.Text += x.ToString();
                }
            }
        }

        /// <summary>
        /// Lets the user pick the firmware file. The path is stored in fileNameString, which
        /// DownloadButton_Click later checks and flashes.
        /// </summary>
        private void GetFileDwnldButton_Click(object sender, EventArgs e)
        {
            FwSelectTextBox.Clear();
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Title = "Select A File",
                Filter = "Files (*.cbt,*.prn,*.sbt)|*.cbt;*.prn;*.sbt|All Files (*.*)|*.*",

            };

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) //_OK - the return value
            {
                // If the dialog is cancelled, fileNameString keeps its previous value, and the
                // cleared box is filled with that old path again.
                fileNameString = fileDialog.FileName;
            }

            FwSelectTextBox.Text = fileNameString;
        }

        /// <summary>
        /// Runs a firmware flash of the selected file. The button is disabled for the whole run and
        /// re-enabled in finally. Every exit inside the try, including the early returns, still
        /// closes all serial ports and re-enables the button.
        /// </summary>
        private async void DownloadButton_Click(object sender, EventArgs e)
        {
            // This check runs before the button is disabled and before the try, so returning here
            // leaves the button and the ports as they were.
            if (CheckCommSelected() == 0)
                return;
            DownloadButton.Enabled = false;
            try
            {
                if (string.IsNullOrEmpty(fileNameString))
                {
                    MessageBox.Show("Select Download File");
                    return;
                }
                // For serial, the call also stores the chosen rate in SerialComPortBaudRt through
                // its out argument, so FlashProcessor can use it. The returned bytes are not kept
                // here. A null return means no rate was checked, and the warning has already been
                // shown.
                if (ComMenuItmChk == Comm.Serial && GetSelectedBaudRateCommand() == null)
                    return;

                // Each download gets a new token source, and AbortDownloadButton_Click cancels the
                // current one. Cancelling has an effect only if FlashProcessor checks the token it
                // is given.
                _flashCancelTokenSource = new CancellationTokenSource();
                FlashProcessor flasher = new FlashProcessor(Model, MainStatusStrip, _flashCancelTokenSource.Token);
                
                // FlashFirmware runs on a thread-pool thread, so the UI stays responsive and the
                // abort button can be clicked while it runs.
                bool result = await Task.Run(() => flasher.FlashFirmware(fileNameString));

                // On success the reset command is sent before the ports are closed in finally. A
                // false result becomes an exception, so it is reported by the general catch below.
                if (result)
                {
                    ResetPrinterAfterFlash();
                    MainStatusStrip.ResetProgressBar(100);
                    MessageBox.Show($"firmware download of \"{Path.GetFileName(fileNameString)}\" completed successfully.", "firmware download", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                    throw new Exception("User cancelled firmware download or error occurred during flash download");
            }
            catch (OperationCanceledException)
            {
                MessageBox.Show("Firmware download was aborted by user.", "Operation Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Firmware Downloader", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // All four ports are closed after every run, so the next serial access reopens a
                // port with the current setting strings.
                CloseAllSerialPorts();
                DownloadButton.Enabled = true;

                // Ensure Serial port used by the downloader is displayed in the status bar
                if (ComMenuItmChk == Comm.Serial)
                {
                    // The status text is rebuilt because the download can change
                    // SerialComPortBaudRt through the baud rate selection.
                    MainStatusStrip.StatusInterface = FormatSerialStatus();
                }
            }
        }

        /// <summary>
        /// Returns the command for the first checked radio button in SerialBaudRateGroupBox, and
        /// writes the matching baud string into SerialComPortBaudRt through the out argument. If no
        /// button is checked, the field is left alone, a warning is shown and null is returned.
        /// </summary>
        public byte[] GetSelectedBaudRateCommand()
        {
            foreach (var control in SerialBaudRateGroupBox.Controls)
            {
                if (control is RadioButton rb && rb.Checked)
                {
                    return CommandLineUtilities.GetBaudRateCommand(rb.Text, out SerialComPortBaudRt);
                }
            }

            MessageBox.Show(
                "Please select a baud rate before proceeding.",
                "Baud Rate Selection Required",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning
            );
            return null;
        }

        /// <summary>
        /// Sends the command bytes that FileManager returns for "Reset" over the transport picked
        /// from the menu items, using the same serial-then-USB-then-LPT priority as the info query.
        /// The serial path goes through serialPort1, so the port may reopen at the current rate.
        /// </summary>
        private void ResetPrinterAfterFlash()
        {
            FileManager fileManager = new FileManager();
            byte[] cmdBuffer = fileManager.FileCmd("Reset");

            if (SerialToolStripMenuItem.Checked)
            {
                Serial1Write(cmdBuffer, cmdBuffer.Length);
            }
            else if (UsbToolStripMenuItem.Checked)
            {
                Print2USB usb = new Print2USB();
                usb.SendUsbData(cmdBuffer);
            }
            else if (lPTxToolStripMenuItem.Checked)
            {
                LptComm lpt = new LptComm();
                lpt.SendLptData(cmdBuffer, LptComm.Action.Write);
            }
        }

        /// <summary>
        /// Builds the status bar text from the setting strings. For example, COM3, 19200, 8, None,
        /// One and None give "Serial \t Comm Port: COM3 \t Settings: 19200:8:None:One;None". The
        /// handshake is separated by ';', not ':'.
        /// </summary>
        private string FormatSerialStatus()
        {
            return $"Serial \t Comm Port: {Convert.ToString(SerialComPort)} \t Settings: {Convert.ToString(SerialComPortBaudRt)}:{Convert.ToString(SerialComPortDataBits)}:{Convert.ToString(SerialComPortParity)}:{Convert.ToString(SerialComPortStopBits)};{Convert.ToString(SerialComPortHS)}";
        }

        /// <summary>
        /// Opens serialPort only when the selected comm is Serial and the port is closed. Otherwise
        /// it returns true without doing anything. A non-numeric rate or data-bits string, an
        /// unknown enum name, or a port that cannot be opened throws to the caller.
        /// </summary>
        public bool EnsureSerialPortOpen()
        {
            if (ComMenuItmChk != Comm.Serial || serialPort.IsOpen)
                return true;

            CloseAllSerialPorts();
            serialPort.PortName = Convert.ToString(SerialComPort);
            serialPort.BaudRate = Convert.ToInt32(SerialComPortBaudRt);
            serialPort.DataBits = Convert.ToInt16(SerialComPortDataBits);
            // These Enum.Parse calls are case-sensitive, while EnsurePort3Open ignores case, so
            // "none" works for serialPort3 but throws here.
            serialPort.Parity = (Parity)Enum.Parse(typeof(Parity), SerialComPortParity);
            serialPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), SerialComPortStopBits);
            serialPort.Handshake = (Handshake)Enum.Parse(typeof(Handshake), SerialComPortHS);
            serialPort.ReadTimeout = 5000;
            serialPort.Open();

            return serialPort.IsOpen;
        }

        /// <summary>
        /// Reads a whole file into one array, with its length cast to int. On any exception it
        /// shows the message and returns null. totalLength stays 0 if the open fails, and keeps the
        /// file length if the failure comes later.
        /// </summary>
        private byte[] TryLoadFirmwareFile(string path, out int totalLength)
        {
            totalLength = 0;
            try
            {
                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                totalLength = (int)fs.Length;

                byte[] data = new byte[totalLength];
                fs.Read(data, 0, totalLength);
                fs.Close();

                // The progress bar is reset only after the read has finished.
                MainStatusStrip.ResetProgressBar(100);
                return data;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to load firmware file: " + ex.Message,
                                "Firmware Load Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Prepares the printer before flashing. For the listed models it sends three queries in
        /// the fixed order 0x42, 0x4B, 0x45, and over serial it then sends the programming-speed
        /// command. After that, serialPort is opened if needed and diagModeCmds is sent to models
        /// outside the excluded sets. Returns false after showing a message, or true.
        /// </summary>
        private async Task<bool> SendInitCommandsAsync(byte[] diagModeCmds)
        {
            Print2USB print2Usb = new Print2USB();
            byte[] command = new byte[] { 0x02, 0x00 };

            if (Model == Printers.EDGE.ToString() || Model == Printers.EDGEPLUS.ToString() ||
                Model == Printers.M9000V2.ToString() || Model == Printers.M9000V3.ToString() ||
                Model == Printers.M950.ToString() || Model == Printers.TR80.ToString())
            {
                for (int i = 0; i <= 2; i++)
                {
                    // The rate change and the zero byte happen once, before the first query only.
                    if (i == 0)
                    {
                        // M950 and TR80 are first set to 19200, then sent a zero byte, before the
                        // first query, matching the query path in GetPrinterInfoButton_Click.
                        // Closing serialPort1 makes the next Serial1Write reopen it at that rate.
                        if (Model == Printers.M950.ToString() || Model == Printers.TR80.ToString())
                        {
                            SerialComPortBaudRt = "19200";
                            SafeCloseSerialPort(serialPort1);
                            MainStatusStrip.StatusInterface = FormatSerialStatus();
                            Serial1Write(new byte[1], 1);
                        }
                    }

                    // Pass 0 sends 0x42, pass 1 sends 0x4B and pass 2 sends 0x45. This order is
                    // fixed for every model, unlike GetCommandByte.
                    command[1] = (i == 0) ? (byte)0x42 : (i == 1) ? (byte)0x4B : (byte)0x45;

                    if (SerialToolStripMenuItem.Checked)
                    {
                        Serial1Write(command, command.Length);
                        // Only these two models get 150 ms between serial queries. The other
                        // models send all three back to back.
                        if (Model == Printers.M950.ToString() || Model == Printers.TR80.ToString())
                            await Task.Delay(150);
                    }
                    else if (UsbToolStripMenuItem.Checked)
                    {
                        if (!print2Usb.SendUsbData(command))
                        {
                            MessageBox.Show("Download Failed");
                            return false;
                        }

                        // After a 50 ms wait, attempts 0 to 2 always read. From attempt 3 on, the
                        // loop stops once the last reported count is 0. So there are at least
                        // three and at most six reads, and the replies are not shown anywhere.
                        await Task.Delay(50);
                        for (int attempt = 0; attempt <= 5; attempt++)
                        {
                            if (print2Usb.UsbReceivedByteCount == 0 && attempt >= 3)
                                break;
                            print2Usb.ReadUsbData();
                        }
                    }
                }

                if (SerialToolStripMenuItem.Checked)
                {
                    // selectedMhz stays 0 at 19200 because the short command below does not carry
                    // it.
                    byte selectedMhz = 0;

                    if (radioButton_19k.Checked)
                    {
                        SerialComPortBaudRt = "19200";
                    }
                    else if (radioButton_38k.Checked)
                    {
                        selectedMhz = 0x26;
                        SerialComPortBaudRt = "38400";
                    }
                    else if (radioButton_115.Checked)
                    {
                        selectedMhz = 0x73;
                        SerialComPortBaudRt = "115200";
                    }
                    else if (radioButton_230.Checked)
                    {
                        selectedMhz = 0xE6;
                        SerialComPortBaudRt = "230400";
                    }
                    else if (radioButton_460.Checked)
                    {
                        selectedMhz = 0x2E;
                        SerialComPortBaudRt = "460800";
                    }
                    else
                    {
                        MessageBox.Show("Programming speed not selected");
                        return false;
                    }

                    // 19200 gets the three-byte command. Any other rate appends the selected byte
                    // after the fixed bytes; for example 115200 sends 00 02 42 02 48 73.
                    byte[] cmd = (SerialComPortBaudRt == "19200")
                        ? new byte[] { 0x00, 0x02, 0x42 }
                        : new byte[] { 0x00, 0x02, 0x42, 0x02, 0x48, selectedMhz };

                    // Serial1Write reuses serialPort1 if it is still open, so this command goes
                    // out at the old rate. The new SerialComPortBaudRt applies only to ports
                    // opened afterward, and the status bar already shows it.
                    Serial1Write(cmd, cmd.Length);
                    MainStatusStrip.StatusInterface = FormatSerialStatus();
                    // DoEvents lets the status strip repaint before the 120 ms pause.
                    Application.DoEvents();
                    await Task.Delay(120);
                }
            }

            // Open port only for comm types that need it
            if (ComMenuItmChk == Comm.Serial && !EnsureSerialPortOpen())
            {
                MessageBox.Show("Unable to open serial port.");
                return false;
            }

            // Serial sends diagModeCmds through serialPort via SerialWrite, and USB sends it
            // through Print2USB. Each transport skips a different set of models. If neither branch
            // applies, the method still returns true.
            if (SerialToolStripMenuItem.Checked &&
                !(Model == Printers.EDGE.ToString()) &&
                !(Model == Printers.EDGEPLUS.ToString()) &&
                !(Model == Printers.M950.ToString()) &&
                !(Model == Printers.TR80.ToString()))
            {
                if (SerialWrite(diagModeCmds, diagModeCmds.Length) == -1)
                    return false;
            }
            else if (UsbToolStripMenuItem.Checked &&
                     !(Model == Printers.EDGE.ToString()) &&
                     !(Model == Printers.EDGEPLUS.ToString()) &&
                     !(Model == Printers.TR80.ToString()) &&
                     !(Model == Printers.BOHAWST2.ToString()))
            {
                if (!print2Usb.SendUsbData(diagModeCmds))
                {
                    MessageBox.Show("Download Failed");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Does nothing before the first download or after cancellation has already been requested.
        /// It only signals the token; it does not wait for the flash to stop.
        /// </summary>
        private void AbortDownloadButton_Click(object sender, EventArgs e)
        {
            if (_flashCancelTokenSource != null && !_flashCancelTokenSource.IsCancellationRequested)
            {
                _flashCancelTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Opens serialPort1 lazily with the current setting strings, closing all ports first. An
        /// already open port is reused even if the settings have changed since. Errors are shown
        /// and not rethrown, so callers cannot tell that the write failed.
        /// </summary>
        public void Serial1Write(byte[] ReadFileData, int TotalLength)
        {
            try
            {
                if (!serialPort1.IsOpen)
                {
                    CloseAllSerialPorts();

                    serialPort1.PortName = Convert.ToString(SerialComPort);
                    serialPort1.BaudRate = Convert.ToInt32(SerialComPortBaudRt);
                    serialPort1.DataBits = Convert.ToInt16(SerialComPortDataBits);
                    serialPort1.Parity = (Parity)Enum.Parse(typeof(Parity), SerialComPortParity);
                    serialPort1.StopBits = (StopBits)Enum.Parse(typeof(StopBits), SerialComPortStopBits);
                    serialPort1.Handshake = (Handshake)Enum.Parse(typeof(Handshake), SerialComPortHS);
                    serialPort1.ReadTimeout = 5000;
                    serialPort1.Open();
                }
                serialPort1.Write(ReadFileData, 0, TotalLength);
            }
            catch (Exception ex)
            {
                UIHelper.DisplayMessage("Write to serialPort1 failed: " + ex.Message, "SerialWrite", true);
            }
        }

        /// <summary>
        /// Opens serialPort3 with case-insensitive parsing of the setting strings and attaches the
        /// framing handler. If the port is already open, it returns at once. Failures are shown and
        /// swallowed, so the port may still be closed when this returns.
        /// </summary>
        public void EnsurePort3Open()
        {
            try
            {
                if (serialPort3.IsOpen)
                    return;

                CloseAllSerialPorts();

                serialPort3.PortName = SerialComPort;
                serialPort3.BaudRate = int.Parse(SerialComPortBaudRt);
                serialPort3.DataBits = int.Parse(SerialComPortDataBits);
                serialPort3.Parity = (Parity)Enum.Parse(typeof(Parity), SerialComPortParity, true);
                serialPort3.StopBits = (StopBits)Enum.Parse(typeof(StopBits), SerialComPortStopBits, true);
                serialPort3.Handshake = (Handshake)Enum.Parse(typeof(Handshake), SerialComPortHS, true);
                // A threshold of 1 raises DataReceived for every byte that arrives.
                // SerialPort3_DataReceived reassembles the frames.
                serialPort3.ReceivedBytesThreshold = 1;
                serialPort3.ReadTimeout = 5000;
                serialPort3.WriteTimeout = 5000;

                // 🔧 Attach the handler using true evented parsing logic
                serialPort3.DataReceived -= SerialPort3_DataReceived;
                serialPort3.DataReceived += SerialPort3_DataReceived;

                serialPort3.Open();
                // Stale bytes are dropped, and the pause runs before the caller's first write.
                serialPort3.DiscardInBuffer();
                Thread.Sleep(50);  // <<< THIS is the crucial delay to mimic the old behavior
            }
            catch (Exception ex)
            {
                UIHelper.DisplayMessage("Failed to open Serial Port 3:\n" + ex.Message, "EnsurePort3Open", true);
            }
        }

        /// <summary>
        /// Returns 1 after a write, or -1 after showing the error. A failed open in EnsurePort3Open
        /// shows its own message, and then Write on the closed port throws, so the user sees both
        /// messages.
        /// </summary>
        public int Serial3Write(byte[] data, int len)
        {
            try
            {
                EnsurePort3Open();
                serialPort3.Write(data, 0, len);
                return 1;
            }
            catch (Exception ex)
            {
                UIHelper.DisplayMessage("Serial write error: " + ex.Message, "Serial3Write", true);
                return -1;
            }
        }

        /// <summary>
        /// Returns 1 or -1 and catches every exception, including those from EnsureSerialPortOpen.
        /// When the selected comm is not Serial, the port is not opened, so Write on a closed port
        /// throws and -1 is returned.
        /// </summary>
        public int SerialWrite(byte[] WriteFileData, int TotalLength)
        {
            try
            {
                EnsureSerialPortOpen();
                serialPort.Write(WriteFileData, 0, TotalLength);
            }
            catch
            {
                UIHelper.DisplayMessage("Exception Found in SerialWrite", "SerialWrite", true);
                return -1;
            }
            return 1;
        }
        /// <summary>
        /// Closes whichever of the four ports are open. DataReceived handlers stay attached, so a
        /// reopened port raises them again.
        /// </summary>
        public void CloseAllSerialPorts()
        {
            if(serialPort3.IsOpen)
                serialPort3.Close();
            if (serialPort2.IsOpen)
                serialPort2.Close();
            if (serialPort1.IsOpen)
                serialPort1.Close();
            if (serialPort.IsOpen)
                serialPort.Close();
        }

        /// <summary>
        /// Runs on a SerialPort event thread, which is why every control access goes through
        /// Invoke. It reads all waiting bytes and keeps them in SerialRtnInfo. On the Downloader
        /// tab it appends them as characters to the info box chosen by PrinterInfoPass. On
        /// TicketPrint, with the transcript box checked, it writes a hex line and then an ASCII
        /// line.
        /// </summary>
        public void SerialPort1_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            char Strg;

            int BytesToRead = serialPort1.BytesToRead;
            // Reading the selected tab needs the UI thread. This call blocks until the UI thread
            // handles it.
            var activeTabName = this.Invoke(new Func<string>(() => MainTabControl.SelectedTab.Name)) as string;

            if (BytesToRead > 0)
            {
                byte[] bytes = new byte[BytesToRead];
                serialPort1.Read(bytes, 0, BytesToRead);
                // SerialRtnInfo holds only the latest chunk; each event replaces it.
                SerialRtnInfo = bytes;

                // Convert raw bytes to ASCII and output to text box(es)
                for (int I = 0; I < BytesToRead; I++)
                {
                    Strg = Convert.ToChar(bytes[I]);
                    // On the Downloader tab, the bytes go to the box chosen by PrinterInfoPass (1
                    // firmware, 2 boot loader, 3 flash ID). Any other value shows nothing.
                    if (activeTabName == "Downloader")
                    {
                        if (PrinterInfoPass == 1)
                        {
                            // Invoke is synchronous, so the lambda reads Strg before the next
                            // iteration overwrites it.
                            FirmwareRevTextBox.Invoke(new Action(() =>FirmwareRevTextBox.Text = FirmwareRevTextBox.Text + Strg.ToString()));
                        }
                        if (PrinterInfoPass == 2)
                        {
                            BootLoaderTextBox.Invoke(new Action(() =>BootLoaderTextBox.Text = BootLoaderTextBox.Text + Strg.ToString()));
                        }
                        if (PrinterInfoPass == 3)
                        {
                            FlashIdTextBox.Invoke(new Action(() =>FlashIdTextBox.Text = FlashIdTextBox.Text + Strg.ToString()));
                        }
                    }
                    else if ((activeTabName == "TicketPrint") && TranscriptCheckBox.Checked)
                    {
                        // Each byte is written as two hex digits, right-aligned in five columns
                        // and followed by 'h'. For example, 0x1B becomes "   1Bh".
                        MainRespTextBox.Invoke(new Action(() =>MainRespTextBox.Text = MainRespTextBox.Text + string.Format("{0,5}h", bytes[I].ToString("X2"))));
                    }
                }
                // Display Hex and ASCII vals retrieved in serial port read operation.
                if ((activeTabName == "TicketPrint") && TranscriptCheckBox.Checked)
                {
                    MainRespTextBox.Invoke(new Action(() =>MainRespTextBox.Text = MainRespTextBox.Text + "\r\nASCII:  "));
                    for (int I = 0; I < BytesToRead; I++)
                    {
                        Strg = Convert.ToChar(bytes[I]);
                        MainRespTextBox.Invoke(new Action(() => MainRespTextBox.Text = MainRespTextBox.Text + Strg.ToString()));
                    }
                    MainRespTextBox.Invoke(new Action(() =>MainRespTextBox.Text = MainRespTextBox.Text + "\r\n"));
                }
            }
        }

        /// <summary>
        /// Reads every waiting byte from serialPort2 and stores it in SerialRtnInfo. The loop
        /// converts each byte but does not display it.
        /// </summary>
        private void SerialPort2_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            int BytesToRead = serialPort2.BytesToRead;
            var activeTabName = this.Invoke(new Func<string>(() => MainTabControl.SelectedTab.Name)) as string;

            if (BytesToRead > 0)
            {
                byte[] bytes = new byte[BytesToRead];
                serialPort2.Read(bytes, 0, BytesToRead);
                SerialRtnInfo = bytes;

                // Convert raw bytes to ASCII and output to text box(es)
                for (int I = 0; I < BytesToRead; I++)
                {
                    char Strg = Convert.ToChar(bytes[I]);
                }
            }
        }

        /// <summary>
        /// Reads from serialPort3 into an array of the requested size. Read may return fewer bytes
        /// than asked for, and the rest stay zero. A timeout is recognized from the exception text
        /// and gives a one-byte array; for example, asking for 8 bytes gives { 0x00 }. A size of 0
        /// gives an empty array, and a negative size throws before the try.
        /// </summary>
        public byte[] ReadSerialPort3(int BytesToRead)
        {
            byte[] bytes = new byte[BytesToRead];
            try
            {
                if (BytesToRead > 0)
                {
                    serialPort3.Read(bytes, 0, BytesToRead);
                }
            }
            catch (Exception e)
            {
                    // Any other exception shows a box and returns the full-length array, with
                    // whatever was read before the failure.
                    if (e.ToString().ToLower().IndexOf("the operation has timed out") != -1)
                    {
                    // handle problem as a noted response
                        Array.Resize<byte>(ref bytes, 1);
                        return bytes;
                    }
                    else
                    MessageBox.Show("SerialPort3 Exception Encountered");

            }
            return bytes;
        }


        /// <summary>
        /// Adds each chunk read to _serialInputBuffer under a lock, then cuts out as many whole
        /// frames as possible and passes each one to SerialCollector.OnDataReceived. An incomplete
        /// frame breaks out of the loop and waits for the next event. Exceptions are printed, not
        /// shown in a dialog.
        /// </summary>
        private void SerialPort3_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int bytesAvailable = serialPort3.BytesToRead;
                if (bytesAvailable <= 0) return;

                byte[] readBuffer = new byte[bytesAvailable];
                serialPort3.Read(readBuffer, 0, bytesAvailable);

                lock (_serialInputBuffer)
                {
                    _serialInputBuffer.AddRange(readBuffer);

                    // Each pass either removes at least one byte or breaks, so the loop always
                    // ends.
                    while (_serialInputBuffer.Count >= 1)
                    {
                        // Frames with a two-byte prefix need at least three bytes. Shorter buffers
                        // fall through to the generic cases below.
                        if (_serialInputBuffer.Count >= 3)
                        {
                            byte b0 = _serialInputBuffer[0];
                            byte b1 = _serialInputBuffer[1];

                            // Case 1: ~g OTP response
                            if (b0 == 0x7E && b1 == (byte)'g')
                            {
                                // The third byte is the payload length, and the header is three
                                // bytes. For example, 7E 67 04 followed by four bytes makes a
                                // 7-byte frame; with only 5 bytes buffered, the loop waits.
                                int payloadLength = _serialInputBuffer[2];
                                int totalFrameLength = 3 + payloadLength;

                                if (_serialInputBuffer.Count < totalFrameLength)
                                    break;

                                byte[] otpData = _serialInputBuffer.Take(totalFrameLength).ToArray();
                                _serialInputBuffer.RemoveRange(0, totalFrameLength);
                                SerialCollector.OnDataReceived(otpData);
                                continue;
                            }

                            // Case 2: ~r version response
                            if (b0 == 0x7E && b1 == (byte)'r')
                            {
                                // The search starts at index 2, and the frame includes the zero
                                // byte. A zero at index 9 gives a 10-byte frame.
                                int end = _serialInputBuffer.IndexOf(0x00, 2);
                                if (end == -1)
                                    break;

                                int frameLength = end + 1;
                                byte[] versionFrame = _serialInputBuffer.Take(frameLength).ToArray();
                                _serialInputBuffer.RemoveRange(0, frameLength);
                                SerialCollector.OnDataReceived(versionFrame);
                                continue;
                            }

                            // Case 3: ~f Final frame indicator, plus text after it.
                            if (b0 == 0x7E && b1 == (byte)'f')
                            {
                                // Any bytes that follow, even the start of a later frame, go out
                                // in this same chunk.
                                byte[] noteFrame = _serialInputBuffer.ToArray();  // take everything
                                _serialInputBuffer.Clear();                        // discard it
                                SerialCollector.OnDataReceived(noteFrame);         // pass along the ~f response
                                continue;
                            }
                        }

                        // Case 4: ~ text or responses response - Generic text string (DO LAST)
                        if (_serialInputBuffer[0] == 0x7E)
                        {
                            if (_serialInputBuffer.Count < 3)
                                break;

                            // The text runs up to the next '~', or to the end of the buffer if
                            // there is none. So text with no '~' after it is passed on at once and
                            // may reach SerialCollector in pieces split at read boundaries.
                            int end = _serialInputBuffer.IndexOf((byte)0x7E, 1);
                            int cutoff = (end == -1) ? _serialInputBuffer.Count : end;

                            byte[] textFrame = _serialInputBuffer.Take(cutoff).ToArray();
                            _serialInputBuffer.RemoveRange(0, cutoff);
                            SerialCollector.OnDataReceived(textFrame);
                        }
                        else
                        {
                            // Bytes before the first '~' go out as their own chunk. The next pass
                            // then starts on a '~' frame, or finds the buffer empty.
                            int end = _serialInputBuffer.IndexOf((byte)0x7E, 0);
                            int cutoff = (end == -1) ? _serialInputBuffer.Count : end;

                            if (cutoff == 0)
                                break;

                            byte[] noise = _serialInputBuffer.Take(cutoff).ToArray();
                            _serialInputBuffer.RemoveRange(0, cutoff);
                            SerialCollector.OnDataReceived(noise);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OutputControl.PrintMessage("SerialPort3_DataReceived exception:\n" + ex, false);
            }
        }



        /// <summary>
        /// A different framing of serialPort3 input. It waits until at least three bytes are
        /// buffered, handles ~g and ~r the same way, and otherwise cuts frames at CRLF. A text
        /// frame is removed in any case, but it is passed on only if every byte before the CRLF is
        /// printable ASCII.
        /// </summary>
        private void SerialPort3_DataReceivedOld(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int bytesAvailable = serialPort3.BytesToRead;
                if (bytesAvailable > 0)
                {
                    byte[] readBuffer = new byte[bytesAvailable];
                    serialPort3.Read(readBuffer, 0, bytesAvailable);

                    lock (_serialInputBuffer)
                    {
                        _serialInputBuffer.AddRange(readBuffer);

                        while (_serialInputBuffer.Count >= 3)
                        {
                            byte b0 = _serialInputBuffer[0];
                            byte b1 = _serialInputBuffer[1];
                            int frameLen = 0;

                            // frame start is ~g - firmware report response
                            if (b0 == 0x7E && // '~'
                                       b1 == 0x67 && // 'g'
                                       _serialInputBuffer.Count >= 3)
                            {
                                int payloadLength = _serialInputBuffer[2];   // 3rd byte = payload length
                                frameLen = 3 + payloadLength;              // 3-byte header + payload

                                if (_serialInputBuffer.Count < frameLen)
                                    break;                                 // wait for full frame

                                byte[] rawFrame = _serialInputBuffer.Take(frameLen).ToArray();
                                _serialInputBuffer.RemoveRange(0, frameLen);
                                SerialCollector.OnDataReceived(rawFrame);
                            }
                            //2nd case: version response ~r..Version:x......\x00
                            else if (b0 == 0x7E && b1 == 0x72) // '~r'
                            {
                                int end = _serialInputBuffer.IndexOf(0x00, 2);  // look for \x00 terminator
                                if (end == -1)
                                    break;                                      // wait for rest

                                int frameLength = end + 1;
                                byte[] rawFrame = _serialInputBuffer.Take(frameLength).ToArray();
                                _serialInputBuffer.RemoveRange(0, frameLength);
                                SerialCollector.OnDataReceived(rawFrame);
                            }
                            //3rd case:plain text
                            else
                            {
                                // Find next starting with '\r' followed by '\n'
                                int end = DalriZo.Utilities.ByteListExtensions.FindCRLFFrameEnd(_serialInputBuffer);
                                if (end == -1) break;

                                // If the CR is at index 2, as in "OK\r\n", then 2 + 2 gives a
                                // 4-byte frame.
                                int frameLength = end + 2; // Includes '\r\n'
                                byte[] rawFrame = _serialInputBuffer.Take(frameLength).ToArray();
                                _serialInputBuffer.RemoveRange(0, frameLength);

                                // Only raise event for valid text frames
                                if (rawFrame.Take(frameLength - 2).All(b => b >= 0x20 && b <= 0x7E))
                                {
                                    SerialCollector.OnDataReceived(rawFrame);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("SerialPort3_DataReceived exception:\n" + ex.ToString());
            }
        }

        /// <summary>
        /// Ignores a null or closed port. The handler is detached only when the port is open, and
        /// the input buffer is discarded before closing. IO and invalid-state errors are shown;
        /// other exceptions reach the caller.
        /// </summary>
        public void SafeCloseSerialPort(SerialPort port, SerialDataReceivedEventHandler handler = null)
        {
            if (port == null) return;

            try
            {
                if (port.IsOpen)
                {
                    if (handler != null)
                        port.DataReceived -= handler;

                    port.DiscardInBuffer();   // Clear read buffer
                    port.Close();             // Close the port
                }
            }
            catch (IOException ex)
            {
                UIHelper.DisplayMessage("Error closing port " + port.PortName + ": " + ex.Message, "SafeCloseSerialPort");
            }
            catch (InvalidOperationException ex)
            {
                UIHelper.DisplayMessage("Port " + port.PortName + " is in an invalid state: " + ex.Message, "SafeCloseSerialPort", true);
            }
        }


        /// <summary>
        /// Closes and disposes each open port, removes the USB filter if it was created, and then
        /// ends the process. Ports that are already closed are not disposed here.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Close any open serial ports
            if (serialPort.IsOpen)
            {
                serialPort.Close();
                serialPort.Dispose();
            }
            if (serialPort1.IsOpen)
            {
                serialPort1.Close();
                serialPort1.Dispose();
            }
            if (serialPort2.IsOpen)
            {
                serialPort2.Close();
                serialPort2.Dispose();
            }
            if (serialPort3.IsOpen)
            {
                serialPort3.Close();
                serialPort3.Dispose();
            }

            if (UsbFilter.IsInstantiated)
                UsbFilter.Instance.UninstallUsbFilter();

            // Close the process - just to make sure it dies and doesn't hang around in Task Manager
            // Kill ends the process immediately, so nothing runs after this handler.
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Keeps tab-specific state in step with the selected tab. The UPD timer runs only while
        /// the tab whose name matches Printers.USBPD is selected.
        /// </summary>
        private void MainTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            TabPage selectedTab = MainTabControl.SelectedTab;

            // stop UPD 2000 tab timer in all cases
            UsbPdTimer.Enabled = false;

            // if UPD 2000 tab selected, start up UPD timer
            if (selectedTab.Name.Equals(Printers.USBPD.ToString()))
            {
                UsbPdTimer.Enabled = true;
                UsbPdTimer.Start();
            }

            // Debug display for in the Printer Configuration - only for Bohaw models
            if ((selectedTab == PrinterConfig) &&
                (MainTabControl.SelectedTab == PrinterConfig) &&
                (ComMenuItmChk==Comm.Network) &&
                (Model == (Printers.BOHAWS.ToString())))
            {
                // The port in the status text is the fixed value 9101, not a setting.
                MainStatusStrip.StatusInterface = $"{ComMenuItmChk} IPAddress: {IPAddrText} {"Port"}: 9101";
            }

            // Serial baud rate radio buttons are only available if Comm path is Serial
            else if (selectedTab == Downloader)
            {
                // The group is updated only when the Downloader tab is selected, so a comm change
                // made on another tab is reflected on the next switch to it.
                if (ComMenuItmChk == Comm.Serial)
                    SerialBaudRateGroupBox.Enabled = true;
                else
                    SerialBaudRateGroupBox.Enabled = false;
            }
        }

        // Get list of USB devices available
        private void GetPortsButton_Click(object sender, EventArgs e)
        {
           
            // Lists each device on its own line, with its ID left-aligned and padded to 50
            // characters before its description.
            GetUSBDevice usb = new GetUSBDevice();
             UsbVewPortTextBox.Clear();

           var devices = usb.GetUSBDevices();
            foreach (UsbPortDeviceInfo usbPortDevice in devices)
            {
                UsbVewPortTextBox.Text += string.Format("Device ID: {0,-50}\t Description: {1} \r\n",
                   (usbPortDevice.DeviceID), (usbPortDevice.Description));
            }


        }
    }
}
