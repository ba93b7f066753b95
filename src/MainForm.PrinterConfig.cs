/*
 * Reads a printer's configuration over the selected link (serial, USB, network or parallel), shows
 * it in the config text box, saves it to a .cfg file and writes editable fields back. A read first
 * asks for the firmware revision, then picks and checks a map file and an option file from it.
 * Inside diagnostic mode it fetches each table's raw bytes and each single-item value, folding
 * them into ParsedMapTable before ConfigGroupItemsNValues and UpdateTextBoxWithCurrentValues
 * render them. Save and write both work from ParsedMapTable, so a successful read has to come
 * first. Write runs on a worker thread, marshals UI work through InvokeIfRequired, and can finish
 * by running the read again.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using DalriZo.Communication;
using DalriZo.Configuration;
using DalriZo.User_Controls;
using DalriZo.Utilities;
using DalriZo.Common;
using DalriZo.Manufacturing;
using TelleNo.Common;
using static DalriZo.MainForm;

namespace DalriZo
{
    public partial class MainForm : Form, IPrinterWriter
    {

        // Helpers to avoid invalid-thread/dispose exceptions when accessed from non-UI threads
        private void InvokeIfRequired(Action action)
        {
                // Called from another thread, Control.Invoke runs the action on the UI thread and
                // blocks until it has finished, so the caller sees its effects on return.
                if (this.InvokeRequired)
                {
                        this.Invoke(action);
                }
                else
                {
                        action();
                }
        }

        /// <summary>
        /// Same marshalling, but it returns the delegate's result: Invoke hands back an object,
        /// which is cast to T, so the bool from EnterDiagnosticMode comes back unboxed.
        /// </summary>
        private T InvokeIfRequired<T>(Func<T> func)
        {
                if (this.InvokeRequired)
                {
                        return (T)this.Invoke(func);
                }
                return func();
        }

#region CommTypeMenu
        /// <summary>
        /// Link chosen in the communication menu. SendBytesToPrinter, EnterDiagnosticMode and
        /// ExitDiagnosticMode switch on it, while ConfigRead_Click picks its link from the menu
        /// items' Checked states instead.
        /// </summary>
        public static Comm ComMenuItmChk;
#endregion CommTypeMenu
        /// <summary>
        /// A read sets this false and a write sets it true. The write loop sends a field only while
        /// it is true, and the write's finally block clears it again.
        /// </summary>
        public static bool ConfigOpenTab;
		/// <summary>
		/// Static, so every MainForm shares this flag; both a read and a write raise it, and
		/// neither clears it.
		/// </summary>
		public static bool BohaConfig;

#region ConfigReadButttonClick

		/// <summary>
		/// Handles the READ button, and is also called by PerformWriteConfig with ConfigWriteButton
		/// as sender. Each failing stage shows a message, restores the READ button and returns, so
		/// no partial table reaches the text box; from the table reads onward it also leaves
		/// diagnostic mode.
		/// </summary>
		private void ConfigRead_Click(object sender, EventArgs e)
        {
            // Each read gets fresh USB and parallel helpers; several failure paths dispose the USB
            // one.
            PrinterConfigTool ptool = new PrinterConfigTool();
            Print2USB usbPrinter = new Print2USB();
            LptComm lptComm = new LptComm();

            BohaConfig = true;
            ConfigOpenTab = false;
            PrintConfigTextBox.Clear();
            // Clearing the map first means that a read failing before the map is parsed leaves
            // Save and Write with nothing to act on.
            ParsedMapTable = null;
            ConfigReadButton.Text = "Reading...";
            ConfigReadButton.BackColor = Color.LightGreen;
            // DoEvents lets the button repaint as "Reading..." before the blocking I/O below holds
            // the UI thread.
            Application.DoEvents();

            ShowOutputView(OutputViewType.TextBox);
            MainStatusStrip.ResetMapFileStatusLabel();
            // The auto read after a write passes ConfigWriteButton as sender, which is how it is
            // told apart from a button press.
            if (sender == ConfigWriteButton)
            {
                OutputControl.PrintMessage("Auto read config data", false);
            }

            // the printer needs some time to respond to this command, hence need to retry
            string fwFieldVal = DeviceConfigManager.FindModelFwRev(this);
            if (string.IsNullOrEmpty(fwFieldVal))
            {
                // Up to two more tries after the first, so at most three requests with a 50 ms
                // sleep after each failed retry; if the second request answers, the loop breaks
                // before sleeping.
                for (int i = 2; i > 0; i--)
                {
                    fwFieldVal = DeviceConfigManager.FindModelFwRev(this);
                    if (!string.IsNullOrEmpty(fwFieldVal))
                    {
                        break;
                    }
                    // Although the printer response time is 10ms, the timer overhead due to RichTextBox, 
                    // sleep time has to be increased to 50ms.
                    Thread.Sleep(50);
                }
            }

            // Still empty after every try: the read stops before any map file is touched.
            if (string.IsNullOrEmpty(fwFieldVal))
            {
                MessageBox.Show("Failed to receive the firmware version string from the printer.",
                    "Printer Configuration Read", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ResetReadState();
                ExitDiagnosticMode();
                usbPrinter.Dispose();
                return;
            }
            else
            {
                // Trailing CR, LF and '*' are stripped before the revision is used as a lookup
                // key; e.g. "X1*\r\n" becomes "X1".
                fwFieldVal = fwFieldVal.TrimEnd('\r', '\n', '*');
                OutputControl.PrintMessage($"Firmware revision: \"{fwFieldVal}\"", false);
            }

            // The firmware revision selects the map file in the config folder, and that map
            // decides which tables and items are read.
            string fwValMapFileName = TelleNo.Common.FileUtilities.GetLatestMapFilePath(fwFieldVal, TelleNoDirectories.ConfigPath);

			ptool.file2parse = fwValMapFileName;
            if (ptool.FindFile(ptool.file2parse) == false)
            {
                MessageBox.Show($"Map file \"{fwValMapFileName}\" does not exist in config folder. Please check the file name.");
                ResetReadState();
                return;
            }
            else
            {
                // We are waiting for result. This needs to be done here since the timer thread is dependent on 
                // resulting Config Groups
                ParsedMapTable = ptool.ReadMap(out bool mapverMatch);
                // ParsedMapTable already holds the parsed map here, even though the read is
                // abandoned when the versions do not match.
                if (mapverMatch == false)
                {
                    string mapVer = Path.GetFileNameWithoutExtension(ptool.file2parse);
                    MessageBox.Show($"Map version \"{mapVer}\" did not match the target \"Firmware\" field of the {mapFileName} file." +
                        $"\n\nTerminating the config read & verify operation.", "Config Read Handler",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    ResetReadState();
                    return;
                }
                // The status shows only the file name, not the folder.
                MapFileNameStatus = Path.GetFileName(fwValMapFileName);
            }

            // VERIFY HERE IF THE MAP & OPT FILE IS GENUINE or NOT
            ConfigVerifyMapOptFile cvm = new ConfigVerifyMapOptFile();
            // found and compared carry the calculated and stored lock values. Only the Engineering
            // role sees them in the message; other roles get the warning text.
            if (cvm.ConfigVerifyMap(out string found, out string compared) == false)
			{
                string msg = $"Encountered Lock Value Error, reading file failed: {fwFieldVal}.map" +
                    $"\n\nWARNING: Do not modify a map file. Modification of a map file can render your printer unusable."
                        + "\nObtain map files from your printer manufacturer.";
                if (Config.LastLoggedRole == "Engineering")
                {
                    msg = $"Encountered Lock Value Error for {fwFieldVal}.map file: Calculated={found}, File={compared}";
                }
                MessageBox.Show(msg);
                ResetReadState();
                return;
            }

			// opt file processing
			string optFile = ptool.FindOptFilebyModel(ParsedMapTable[0][1], ptool.file2parse);
			// The option file is located from the first map row's second column and the map path;
			// an empty result stops the read.
			if (string.IsNullOrEmpty(optFile))
			{
				MessageBox.Show("Opt File Does Not Exist in Config Folder");
                ResetReadState();
                return;
			}
            // The option file goes through the same lock check as the map before it is parsed.
            if (cvm.ConfigVerifyOpt(optFile, out string optfound, out string optcompared) == false)
			{
				string fileName = Path.GetFileName(optFile);
				string _msg = $"Encountered bad opt file Lock value, reading file failed: {fileName}" +
					$"\n\nWARNING: Do not modify a option file. Modification of a option file can render your printer unusable." +
						"\nObtain option files from your printer manufacturer.";
				MessageBox.Show(_msg);
                ResetReadState();
                return;
			}
			// The write loop's canbewritten lookup and ConfigGroupItemsNValues both read
			// ParsedOptTable later.
			ParsedOptTable = PrinterConfigTool.ParseOptFile(optFile);

			// Each TableNBytes row holds a table number and a byte count; e.g. {3, 20} asks for 20
			// bytes of table 3. The loop below sends one request per row.
			TableNBytes = ptool.getTablesandBytes(ParsedMapTable);

            byte[][] dataString;
            try
            {
                // Diagnostic mode is entered before any table request, and every exit path from
                // here on sends ExitDiagnosticMode.
                EnterDiagnosticMode();

                OutputControl.PrintMessage("Reading config table...", false);
                // One slot per table, filled in TableNBytes order so PopulateCurrentValues can
                // pair slots and rows by index.
                dataString = new byte[TableNBytes.Length][];
                for (int i = 0; i < TableNBytes.Length; i++)
                {
                    int tableNum = TableNBytes[i][0];
                    int nBytes = TableNBytes[i][1];

                    byte[] stringBytesToSend = ptool.BuildCommand(TableNBytes[i][0], TableNBytes[i][1]);

                    // The link is chosen by which menu item is checked, tested in serial, USB,
                    // network, parallel order.
                    if (SerialToolStripMenuItem.Checked)
                    {
                        const int maxRetries = 3; // total attempts will be maxRetries+1
                        const int unitTimeoutMs = 500; // per attempt timeout
                        bool success = false;
                        // The loop ends on the first good frame, and each continue uses up an
                        // attempt. With maxRetries 3 there are at most four sends, each waiting
                        // 500 ms, so about 2 s in the worst case.
                        for (int attempt = 0; attempt <= maxRetries && !success; attempt++)
                        {
                            if (attempt > 0)
                            {
                                OutputControl.PrintMessage($"Retrying get byte attempt {attempt}", false);
                            }
                            // Reset before each write so a stale frame from an earlier request is
                            // not taken as this table's reply.
                            SerialCollector.Reset();
                            Serial3Write(stringBytesToSend, stringBytesToSend.Length);
                            if (!SerialCollector.WaitForResponse(unitTimeoutMs))
                            {
                                continue; // retry
                            }
                            var frames = SerialCollector.GetFrameArray();
                            // Only the first collected frame is used, and it must hold at least
                            // the three header bytes.
                            if (frames.Length == 0 || frames[0] == null || frames[0].Length < 3)
                            {
                                continue; // invalid frame
                            }
                            byte[] frame = frames[0];
                            // A reply frame must start with 0x7E 0x67, followed by a payload
                            // length byte.
                            if (frame[0] != (byte)0x7E || frame[1] != (byte)0x67)
                            {
                                continue; // wrong header
                            }
                            int payloadLen = frame[2];
                            // The frame must hold the whole declared payload; e.g. a length byte
                            // of 20 needs at least 23 bytes. Any extra trailing bytes are ignored.
                            if (payloadLen < 0 || payloadLen > byte.MaxValue || (3 + payloadLen) > frame.Length)
                            {
                                continue; // length mismatch
                            }
                            byte[] payload = new byte[payloadLen];
                            Array.Copy(frame, 3, payload, 0, payloadLen);
                            dataString[i] = payload;
                            success = true;
                        }
                        // All attempts spent: the whole read stops rather than leave a null slot
                        // for PopulateCurrentValues.
                        if (!success)
                        {
                            MessageBox.Show($"Serial communication failed after {maxRetries + 1} attempts for table index {i}.", "Config Read Operation",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            ExitDiagnosticMode();
                            ResetReadState();
                            return;
                        }
                    }
                    else if (UsbToolStripMenuItem.Checked)
                    {
                        usbPrinter.ReadUsbData(); // ensure we have any startup banner
                        // Only a failed first send aborts the read; the two repeat sends below are
                        // not checked.
                        if (!usbPrinter.SendUsbData(stringBytesToSend))
                        {
                            ExitDiagnosticMode();
                            ResetReadState();
                            return;
                        }
                        Thread.Sleep(30);

                        // duplicating the above statement only for Get_All_Labels
                        usbPrinter.SendUsbData(stringBytesToSend);

                        Thread.Sleep(30);

                        usbPrinter.SendUsbData(stringBytesToSend);

                        Thread.Sleep(50);

                        // Only the buffer state after the last send is examined. It must start
                        // with the same 0x7E 0x67 header as the serial reply, but unlike serial a
                        // zero payload length is rejected.
                        int btRead = usbPrinter.UsbReceivedByteCount;
                        if (btRead >= 3 &&
                            usbPrinter.UsbReceiveDataBuffer[0] == 0x7e &&
                            usbPrinter.UsbReceiveDataBuffer[1] == 0x67)
                        {
                            int payloadLen = usbPrinter.UsbReceiveDataBuffer[2];
                            if (payloadLen > 0 && btRead >= 3 + payloadLen)
                            {
                                byte[] payload = new byte[payloadLen];
                                Array.Copy(usbPrinter.UsbReceiveDataBuffer, 3, payload, 0, payloadLen);
                                dataString[i] = payload;
                            }
                            else
                            {
                                MessageBox.Show(
                                    $"USB payload length invalid or incomplete for table index {i}.",
                                    "Config Read Operation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                ExitDiagnosticMode();
                                ResetReadState();
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Show($"Invalid USB response header for table index {i}.", "Config Read Operation",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            ExitDiagnosticMode();
                            ResetReadState();
                            return;
                        }
                    }
                    else if (NetworkToolStripMenuItem.Checked)
                    {
                        NetWrkRecieve reply;
                        // For this model, the request byte at index 5 is raised by one before
                        // sending.
                        if (Model == Printers.BOHAWS.ToString())
                        { stringBytesToSend[5] += 1; }

                        reply = NetworkComm.NetworkListener(IPAddrText, stringBytesToSend, "read", false);
                        // Any reply that holds the three header items is accepted, and they are
                        // dropped. The payload length byte is not checked, so the payload is the
                        // rest of the reply.
                        if (reply.nmbItems > 2)
                        {
                            dataString[i] = new byte[reply.nmbItems - 3];
                            for (int k = 3; k < reply.nmbItems; k++)
                            {
                                dataString[i][k - 3] = reply.RtnItems[k];
                            }
                        }
                        else
                        {
                            MessageBox.Show("No Items Returned");
                            ExitDiagnosticMode();
                            ResetReadState();
                            return;
                        }
                    }
                    else if (lPTxToolStripMenuItem.Checked)
                    {
                        // The reply is taken from lptReceived, using lptbytesRead bytes, and its
                        // first three bytes are dropped as header, as on the other links.
                        if (!lptComm.SendLptData(stringBytesToSend, LptComm.Action.ReadWrite))
                        {
                            ExitDiagnosticMode();
                            ResetReadState();
                            return;
                        }
                        dataString[i] = new byte[lptComm.lptbytesRead - 3];
                        for (int k = 0; k < (lptComm.lptbytesRead - 3); k++)
                        {
                            dataString[i][k] = lptComm.lptReceived[k + 3];
                        }
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show($"Encountered error {err.Message} while receiving table dataString", "Processing Map File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExitDiagnosticMode();
                usbPrinter.Dispose();
                ResetReadState();
                return;
            }

			try
			{
                // Decodes each table payload into the map items' current values, pairing
                // dataString rows with TableNBytes rows by index.
                ptool.PopulateCurrentValues(ParsedMapTable, dataString, TableNBytes);
			}
			catch (Exception err)
			{
				MessageBox.Show($"Encountered error \"{err.Message}\" while parsing map table",
					"Populating ParsedMapTable", MessageBoxButtons.OK, MessageBoxIcon.Error);
				ExitDiagnosticMode();
				usbPrinter.Dispose();
                ResetReadState();
                return;
			}
			try
			{
                string msg;
				for (int i = 0; i < ParsedMapTable.Length; i++)
				{
					// Second pass: map rows whose second column is "00" get a request of their
					// own, built from the row itself; the firmware row is left out.
					if (ParsedMapTable[i][1].ToLower() == "00" &&
						ParsedMapTable[i][0].ToLower() != "firmware")
					{
						byte[] stringBytesToSend = ptool.BuildCommand(ParsedMapTable[i]);

                        // Serial waits 500 ms once, with no retry. On a timeout it shows a message
                        // and leaves the loop, so the remaining "00" rows get no value appended,
                        // but the read still goes on to display.
                        if (SerialToolStripMenuItem.Checked)
                        {
                            SerialCollector.Reset();
                            Serial3Write(stringBytesToSend, stringBytesToSend.Length);
                            if (!SerialCollector.WaitForResponse(500))
                            {
                                MessageBox.Show("No Serial Messages Returned From ConfigRead_Click() Function");
                                break;
                            }
                            var flattened = SerialCollector.GetFlattenedBytes();
                            msg = string.Empty;
                            // Bytes after the three-byte header become the value text. If the
                            // row's second column contains a dot, each byte becomes two hex digits
                            // and a space (0x0A 0xFF gives "0A FF "); otherwise each byte is cast
                            // to a char.
                            for (int j = 3; j < flattened.Length; j++)
                            {
                                if (ParsedMapTable[i][1].IndexOf(".", StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    msg = msg + flattened[j].ToString("X2") + " ";
                                }
                                else
                                {
                                    msg += ((char)flattened[j]).ToString();
                                }
                            }
                            // The same text is passed for both values that AppendValues takes.
                            ptool.AppendValues(ref ParsedMapTable[i], msg, msg);
                        }
                        else if (UsbToolStripMenuItem.Checked)
                        {
                            // retry mechanism: some device firmware echoes enter-diag on first read
                            int prevLen = -1;
                            int attempts = 0;
                            int finalLen = 0;
                            // Resends until two consecutive sends leave the same received count of
                            // at least 4, with at most six sends. E.g. counts 4, 9, 9 stop on the
                            // third send with finalLen 9; counts below 4 never latch prevLen.
                            for (; attempts < 6; attempts++)
                            {
                                if (!usbPrinter.SendUsbData(stringBytesToSend))
                                {
                                    MessageBox.Show("Send USB data error", "Read Config Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    ExitDiagnosticMode();
                                    ResetReadState();
                                    return;
                                }
                                Thread.Sleep(30);
                                finalLen = usbPrinter.UsbReceivedByteCount;
                                if (finalLen >= 4)
                                {
                                    if (finalLen == prevLen)
                                    {
                                        // stable length across two attempts -> success
                                        break;
                                    }
                                    prevLen = finalLen; // latch first candidate and try once more
                                }
                            }
                            // finalLen is the count after the last send, so six unstable counts of
                            // 4 or more still pass, and the last buffer is used.
                            if (finalLen < 4)
                            {
                                MessageBox.Show("No valid data received after retries", "Read Config Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                ExitDiagnosticMode();
                                ResetReadState();
                                return;
                            }
                            msg = string.Empty;
                            // Same header skip and hex-or-char rule as the serial branch, read
                            // from the USB receive buffer.
                            for (int j = 3; j < finalLen; j++)
                            {
                                if (ParsedMapTable[i][1].IndexOf(".", StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    msg = msg + usbPrinter.UsbReceiveDataBuffer[j].ToString("X2") + " ";
                                }
                                else
                                {
                                    msg += ((char)usbPrinter.UsbReceiveDataBuffer[j]).ToString();
                                }
                            }
                            ptool.AppendValues(ref ParsedMapTable[i], msg, msg);
                        }
						else if (NetworkToolStripMenuItem.Checked)
						{
							// The reply length is not checked: with three items or fewer, the loop
							// adds nothing and an empty value is appended.
							NetWrkRecieve reply = NetworkComm.NetworkListener(IPAddrText, stringBytesToSend, "read", false);
							msg = string.Empty;
							for (int j = 3; j < reply.nmbItems; j++)
							{
								if (ParsedMapTable[i][1].IndexOf(".", StringComparison.OrdinalIgnoreCase) != -1)
								{
									msg = msg + reply.RtnItems[j].ToString("X2") + " ";
								}
								else
								{
									msg += ((char)reply.RtnItems[j]).ToString();
								}
							}
							ptool.AppendValues(ref ParsedMapTable[i], msg, msg);
						}
						else if (lPTxToolStripMenuItem.Checked)
						{
							// A failed parallel send abandons the read after leaving diagnostic
							// mode.
							if (!lptComm.SendLptData(stringBytesToSend, LptComm.Action.ReadWrite))
							{
								ExitDiagnosticMode();
								ResetReadState();
								return;
							}
							msg = string.Empty;
							// Same header skip and hex-or-char rule, over the lptbytesRead bytes
							// just received.
							for (int j = 3; j < lptComm.lptbytesRead; j++)
							{
								if (ParsedMapTable[i][1].IndexOf(".", StringComparison.OrdinalIgnoreCase) != -1)
								{
									msg = msg + lptComm.lptReceived[j].ToString("X2") + " ";
								}
								else
								{
									msg += ((char)lptComm.lptReceived[j]).ToString();
								}
							}
							ptool.AppendValues(ref ParsedMapTable[i], msg, msg);
						}
					}
				}
			}
			catch (Exception err)
			{
				MessageBox.Show("Encountered error " + err.Message, "Parse Map table", MessageBoxButtons.OK, MessageBoxIcon.Error);
				ExitDiagnosticMode();
				usbPrinter.Dispose();
                ResetReadState();
                return;
            }
            finally
            {
                // Runs whether the per-item pass succeeded or returned early, so the serial port
                // is closed before the display stage.
                SafeCloseSerialPort(serialPort3);
            }

            try
			{
				// Runs before the text box update, which walks ConfigGroupNValues.
				ptool.ConfigGroupItemsNValues(ParsedOptTable);
				UpdateTextBoxWithCurrentValues();
                // capture read-back snapshot for verify enablement
                _actualSnapshot = DeviceConfigManager.BuildSnapshotFromParsedMapTable();
                UpdateVerifyButtonState();
            }
            catch (Exception err)
			{
				MessageBox.Show("Encountered error " + err.Message, "Update Result Window", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				// On a display failure over USB, pending input is read and the receive buffer
				// cleared before the helper is disposed.
				if (UsbToolStripMenuItem.Checked)
				{
					usbPrinter.ReadUsbData();
					usbPrinter.ClearUsbReceived();
					usbPrinter.Dispose();
				}
			}
            finally
            {
                // Every read that gets this far leaves diagnostic mode and restores the READ
                // button, whether display succeeded or not.
                ExitDiagnosticMode();
                ResetReadState();
                Application.DoEvents();
            }
        }

        // Removes the response header from a received frame
        private byte[] StripHeader(byte[] input, int headerLength = 3)
        {
            // Null or shorter-than-header input gives an empty array; e.g. a 10-byte frame with
            // the default header of 3 returns its last 7 bytes.
            if (input == null || input.Length < headerLength) return Array.Empty<byte>();
            byte[] result = new byte[input.Length - headerLength];
            Array.Copy(input, headerLength, result, 0, result.Length);
            return result;
        }

		// SHORT FUNCTIONS TO RESET BUTTOND STATE ON EXIT
        private void ResetReadState()
        {
            // Restores the READ button after any read, successful or not.
            ConfigReadButton.Text = "READ";
            ConfigReadButton.BackColor = SystemColors.GradientInactiveCaption;
        }

        private void ResetWriteState()
        {
            // Undoes every button change PerformWriteConfig makes, including re-enabling READ,
            // which the write disables.
            ConfigWriteButton.Text = "WRITE";
            ConfigWriteButton.BackColor = SystemColors.GradientInactiveCaption;
            ConfigWriteButton.Enabled = true;
            ConfigReadButton.Enabled = true;
        }
        #endregion ConfigReadButttonClick

        private void EditButton_Click(object sender, EventArgs e)
        {
            ConfigEditForm form = new ConfigEditForm();
            // ShowDialog blocks until the edit form closes; LoadSuccessful then decides between
            // redrawing the values and reporting that no config data was loaded.
            form.ShowDialog();
            ShowOutputView(OutputViewType.TextBox);
            if (form.LoadSuccessful == true)
            {
                UpdateTextBoxWithCurrentValues();
            }
            else
            {
                MessageBox.Show("Form could not be loaded. Please load config data first.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #region SaveConfigButtonClicked
        /// <summary>
        /// Writes a .cfg file in three parts: a fixed comment banner, the text box's name = value
        /// lines turned into '//' comment lines, and a machine-readable list of map item names and
        /// values.
        /// </summary>
        private void SaveConfigButton_Click(object sender, EventArgs e)
        {
            // The banner is written first and replaces any existing file content; the later parts
            // are appended after it.
            string comments = "/////////////////////////////////////////////////////////////////" + "\n" +
                              "// This section is for custom comments only.                   //" + "\n" +
                              "//                                                             //" + "\n" +
                              "// NOTE: Comment lines MUST start with the '&' character       //" + "\n" +
                              "//                                                             //" + "\n" +
                              "/////////////////////////////////////////////////////////////////" + "\n" +
                              "/////////////////////////////////////////////////////////////////" + "\n" +
                              "// This section is Human Readable Information only.            //" + "\n" +
                              "// Any edit to this section will have no effect and will       //" + "\n" +
                              "// be overwritten.                                             //" + "\n" +
                              "/////////////////////////////////////////////////////////////////" + "\n\r";

            ShowOutputView(OutputViewType.TextBox);
            if (ParsedMapTable == null)
            {
                MessageBox.Show("Form could not be saved. There is nothing to save.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            else
            {
                SaveFileDialog save = new SaveFileDialog()
                {
                    Filter = "Configuration File|*.cfg",
                    Title = "Save Configuration File"
                };
                save.ShowDialog();

                // A cancelled dialog leaves FileName empty, so nothing is written.
                if (save.FileName != "")
                {
                    File.WriteAllText(save.FileName, comments);
                    // The appending writer starts after the banner and is closed once all lines
                    // are written.
                    StreamWriter sw = File.AppendText(save.FileName);

                    string txtboxformat;

                    // Only text box lines containing '=' are copied, with "//" prepended; headings
                    // are dropped. A line with exactly one '=' is realigned, e.g. "//
                    // Speed\t= 5" becomes "//      Speed" padded to 30 characters, then " = 5";
                    // lines with two or more '=' stay as they are.
                    for (int i = 0; i < PrintConfigTextBox.Lines.Length; i++)
                    {
                        txtboxformat = $"//{PrintConfigTextBox.Lines[i]}";
                        if (txtboxformat.Contains('='))
                        {
                            string[] parts = txtboxformat.Split('=');
                            if (parts.Length == 2)
                            {
                                txtboxformat = $"{parts[0].Trim(),-30} = {parts[1].Trim()}";
                            }

                            sw.WriteLine(txtboxformat);
                        }

                    }

                    txtboxformat = "\n" +
                        "/////////////////////////////////////////////////////////////////" + "\n" +
                        "// This is the machine Readable Information section.           //" + "\n" +
                        "/////////////////////////////////////////////////////////////////" + "\n";
                    sw.WriteLine(txtboxformat);

                    // Rows before the first "setup" row are written; a map without a setup row
                    // writes every row.
                    for (int i = 0; i < ParsedMapTable.Length; i++)
                    {
                        // Stop when reaching the "setup" item.
                        if (ParsedMapTable[i][0].ToLower() == "setup") { break; }

                        // Format the value  
                        string value = ParsedMapTable[i][ParsedMapTable[i].Length - 1].ToString();
                        // The value is the row's last column. Embedded NULs become spaces and the
                        // ends are trimmed, so a zero-padded "AB\0\0" becomes AB and, not being an
                        // integer, is then written quoted.
                        if (value.IndexOf('\0') != -1)
                        {
                            value = value.Replace('\0', ' ');
                            value = value.Trim();
                        }
                        if (int.TryParse(value, out int n) == false) { value = '\"' + value + '\"'; }  // Non number use ""

                        // Format the Line
                        txtboxformat = $"{ParsedMapTable[i][0], -25} {value}";

                        // print each line to cfg file
                        sw.WriteLine(txtboxformat);

                    }
                    // Closing flushes the machine-readable section to disk.
                    sw.Close();
                }

            }
        }
        #endregion SaveConfigButtonClicked
        /// <summary>
        /// Redraws the config text box from ConfigGroupNValues. Each group's first entry becomes a
        /// bold heading, and the rest become indented name = value lines, leaving out names with an
        /// empty current value. A first pass measures the longest name so the second pass can pad
        /// names to a common width.
        /// </summary>
        public void UpdateTextBoxWithCurrentValues()
        {
            PrinterConfigTool tool = new PrinterConfigTool();
            PrintConfigTextBox.Clear();

            string setting;
            // One tab stop, in pixels, for the tab placed before each '='.
            PrintConfigTextBox.SelectionTabs = new int[] { 36 };
            // Need to find the longest value string first
            int MaxValueLength = 0;

            // Loop through all non header lines to find the lonest Value string
            for (int i = 0; i < ConfigGroupNValues.Length; i++)
            {
                for (int j = 0; j < ConfigGroupNValues[i].Length; j++)
                {
                    if (j > 0)                              // Skip the header line
                    {
                        // Underscores become spaces before measuring, matching how the names are
                        // shown below.
                        string s = ConfigGroupNValues[i][j].Replace('_', ' ');
                        if (s.Length > MaxValueLength)
                        {
                            MaxValueLength = s.Length;
                        }
                    }

                }
            }

            // Loop through all lines
            for (int i = 0; i < ConfigGroupNValues.Length; i++)
            {
                for (int j = 0; j < ConfigGroupNValues[i].Length; j++)
                {
                    if (j == 0)
                    { // The heading line Name stored at byte 0
                        string s = ConfigGroupNValues[i][j].Replace('_', ' ');


                        if (s == "None") { s = "Printer"; }                    // Change none to printer to removg the (none)


                        // The heading's text range is selected and made bold; the caret is then
                        // moved to the end with a regular font, so the following text is not bold.
                        int start = PrintConfigTextBox.TextLength;
                        PrintConfigTextBox.AppendText(s + Environment.NewLine); // Add the heading and new line
                        int end = PrintConfigTextBox.TextLength;
                        PrintConfigTextBox.Select(start, (end - start));        // Bold this line
                        PrintConfigTextBox.SelectionFont = new Font(PrintConfigTextBox.Font, FontStyle.Bold);
                        PrintConfigTextBox.Select(PrintConfigTextBox.TextLength, 0);
                        PrintConfigTextBox.SelectionFont = new Font(PrintConfigTextBox.Font, FontStyle.Regular);
                    }
                    else
                    {   // This is not a heading Title, it's a Name Value Pair so build the string.

                        Font regularFont = new Font(PrintConfigTextBox.Font, FontStyle.Regular);
                        PrintConfigTextBox.SelectionFont = regularFont;

                        setting = tool.GetCurrentVal(ConfigGroupNValues[i][j]);
                        // TrimStart with an empty array removes leading whitespace.
                        setting = setting.TrimStart(Array.Empty<char>());

                        // Items whose current value is empty are not listed at all.
                        if (!string.IsNullOrEmpty(setting))
                        {
                            // Format option name to be left justified and a constant width.
                            string txt = ConfigGroupNValues[i][j].Replace('_', ' ');
                            string formattedTxt;
                            // Short names get extra padding: under 5 characters add 11, under 9
                            // add 8, and others pad to the longest name. E.g. with MaxValueLength
                            // 20, "Mode" is padded to 31 and "Density" to 28.
                            if (txt.Length < 5)
                            {
                                formattedTxt = txt.PadRight(MaxValueLength + 11);
                            }
                            else if (txt.Length < 9)
                            {
                                formattedTxt = txt.PadRight(MaxValueLength + 8);
                            }
                            else
                            {
                                formattedTxt = txt.PadRight(MaxValueLength);
                            }

                            // add indent tab, trimmed setting name, left justified setting value to constant width, trailing null characters removed from value
                            string str = $"      {formattedTxt}\t= {setting.TrimEnd(new char[1]),-6}";

                            PrintConfigTextBox.AppendText(str + Environment.NewLine);   // Add the string and a new line
                            PrintConfigTextBox.Update();                                // And process the message queue so that it prints each line in real time.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The write command for one map field, the same bytes DeviceConfigManager writes; null
        /// when the field cannot be encoded.
        /// </summary>
        private byte[] BuildWriteCommandForField(string[][] map, string[][] opt, int index, out string name)
        {
            return DeviceConfigManager.BuildWriteCommand(map, index, out name);
        }
       
        /// <summary>
        /// Sends one prepared command over the link named by ComMenuItmChk. USB and parallel return
        /// the send result; serial and network leave the initial true. Serial then waits 100 ms and
        /// network 50 ms.
        /// </summary>
        public bool SendBytesToPrinter(string header, byte[] stringBytesToSend)
        {
            bool returnBool = true;

            switch (ComMenuItmChk)
            {
                case Comm.USB:
                    Print2USB usbPrinter = new Print2USB();
                    returnBool = usbPrinter.SendUsbData(stringBytesToSend);
                    break;
                case Comm.Serial:
                    // Reset before writing so the collector holds only what follows this command.
                    SerialCollector.Reset();
                    Serial3Write(stringBytesToSend, stringBytesToSend.Length);
                    Thread.Sleep(100);
                    break;
                case Comm.Network:
                    // For the M9000V1 model, a separate writer is used with no reply; other models
                    // go through NetworkListener in write mode.
                    if (Model != nameof(Printers.M9000V1))
                    {
                        NetWrkRecieve reply = NetworkComm.NetworkListener(IPAddrText, stringBytesToSend, "write", false);
                        if (reply.RtnItems.Length != 0)
                            returnBool = true;
                    }
                    else
                    {
                        NetworkComm.M9000NetworkWriter(IPAddrText, stringBytesToSend);
                    }
                    Thread.Sleep(50);
                    break;
                case Comm.LPTx:
                    LptComm lptComm = new LptComm();
                    returnBool = lptComm.SendLptData(stringBytesToSend, LptComm.Action.Write);
                    break;
            }
            return returnBool;
        }

        /// <summary>
        /// Sends DeviceConfigManager's enter-diagnostic command over the current link. For USB and
        /// parallel, true reflects the send; serial needs a positive Serial3Write return; over the
        /// network a non-empty reply is needed, and the M9000V1 path leaves false.
        /// </summary>
        public bool EnterDiagnosticMode()
        {
            bool returnBool = false;

            OutputControl.PrintMessage("[Enter Diag Mode]", false);
            switch (ComMenuItmChk)
            {
                case Comm.USB:
                    Print2USB usbPrinter = new Print2USB();

                    byte[] diagByteArray = DeviceConfigManager.GetPrinterDiagMode();
                    returnBool = usbPrinter.SendUsbData(diagByteArray);
                    break;
                case Comm.Serial:
                    byte[] dBytes = DeviceConfigManager.GetPrinterDiagMode();
                    SerialCollector.Reset();
                    // Reset first so the collector holds only what follows the command.
                    returnBool = Serial3Write(dBytes, dBytes.Length) > 0;
                    break;
                case Comm.Network:
                    if (Model != nameof(Printers.M9000V1))
                    {
                        NetWrkRecieve reply = NetworkComm.NetworkListener(IPAddrText,
                            DeviceConfigManager.GetPrinterDiagMode(), "write", true);

                        if (reply.RtnItems.Count() > 0) { returnBool = true; }
                    }
                    else
                    {
                        NetworkComm.M9000NetworkWriter(IPAddrText, DeviceConfigManager.GetPrinterDiagMode());
                    }
                    break;
                case Comm.LPTx:
                    LptComm lptComm = new LptComm();
                    returnBool = lptComm.SendLptData(DeviceConfigManager.GetPrinterDiagMode(), LptComm.Action.Write);
                    break;
            }
            return returnBool;
        }

        /// <summary>
        /// Counterpart of EnterDiagnosticMode using the end-diagnostic command. The network branch
        /// sets true once the command has been sent, and every path waits 50 ms before returning,
        /// giving callers that read or close a port next a short settle time.
        /// </summary>
        public bool ExitDiagnosticMode()
        {
            bool returnBool = false;

            OutputControl.PrintMessage("[Exit Diag Mode]", false);
            switch (ComMenuItmChk)
            {
                case Comm.USB:
                    Print2USB usbPrinter = new Print2USB();
                    byte[] diagByteArray = DeviceConfigManager.GetEndPrinterDiagMode();
                    returnBool = usbPrinter.SendUsbData(diagByteArray);
                    break;
                case Comm.Serial:
                    byte[] dBytes = DeviceConfigManager.GetEndPrinterDiagMode();
                    SerialCollector.Reset();
                    returnBool = Serial3Write(dBytes, dBytes.Length) > 0;
                    break;
                case Comm.Network:
                    if (Model != nameof(Printers.M9000V1))
                    {
                        NetworkComm.NetworkListener(IPAddrText, DeviceConfigManager.GetEndPrinterDiagMode(), "read", true);
                    }
                    else
                    {
                        NetworkComm.M9000NetworkWriter(IPAddrText, DeviceConfigManager.GetEndPrinterDiagMode());
                    }
                    returnBool = true;
                    break;
                case Comm.LPTx:
                    LptComm lptComm = new LptComm();
                    returnBool = lptComm.SendLptData(DeviceConfigManager.GetEndPrinterDiagMode(), LptComm.Action.Write);
                    break;
            }
            Thread.Sleep(50);
            return returnBool;
        }

        #region WriteButtonClicked
        /// <summary>
        /// Runs the write on a thread-pool thread and resumes when it ends; inside, everything that
        /// touches controls goes through InvokeIfRequired.
        /// </summary>
        private async void Writebutton_Click(object sender, EventArgs e)
        {
            await Task.Run(() => 
            {
                PerformWriteConfig();
            });
        }

        /// <summary>
        /// Inside diagnostic mode, builds and sends the write command for each map row whose option
        /// entry is marked writable. Afterwards it resets the buttons, leaves diagnostic mode and,
        /// if enabled, reads the configuration back. It works from the ParsedMapTable and
        /// ParsedOptTable left by the last read.
        /// </summary>
        private void PerformWriteConfig()
        {
            BohaConfig = true;

            byte[] writeBytes;
            ConfigOpenTab = true;

            InvokeIfRequired(() => ShowOutputView(OutputViewType.TextBox));

            // No map table from a read means there is nothing to write.
            if (ParsedMapTable == null || ParsedMapTable.Length == 0)
            {
                this.InvokeIfRequired(() => MessageBox.Show("Nothing to write. Terminating WRITE operation",
                    "Write configuration operation", MessageBoxButtons.OK, MessageBoxIcon.Error));
                return;
            }

            // disable write button while writing
            InvokeIfRequired(() =>
            {
                // Both buttons are disabled so no read or second write starts while this one runs;
                // ResetWriteState re-enables them.
                ConfigWriteButton.Text = "Writing...";
                ConfigWriteButton.BackColor = Color.LightGreen;
                ConfigWriteButton.Enabled = false;
                ConfigReadButton.Enabled = false;
            });

            // A failed entry stops before any field is sent, and diagnostic mode is not exited on
            // this path.
            if (!this.InvokeIfRequired(() => EnterDiagnosticMode()))
            {
                this.InvokeIfRequired(() => MessageBox.Show("Enter diagmode failed", "Write Config", MessageBoxButtons.OK, MessageBoxIcon.Error));
                InvokeIfRequired(() => ResetWriteState());
                return;
            }

            try
            {
                bool doWrite;
                string config;
                for (int j = 0; j < ParsedMapTable.Length; j++)
                {
                    doWrite = false;

                    // Map and option rows are matched by first column, ignoring case; only the
                    // first matching option row with canbewritten in its last column is
                    // considered.
                    config = ParsedMapTable[j][0].ToLower();
                    for (int i = 0; i < ParsedOptTable.Length; i++)
                    {
                        if (config == ParsedOptTable[i][0].ToLower() &&
                            ParsedOptTable[i][ParsedOptTable[i].Length - 1].IndexOf("canbewritten", StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            // The last column is split once on space or tab, and its first token
                            // must start with 'y' or 'Y'. E.g. "Yes canbewritten" enables the
                            // write, while "canbewritten yes" does not.
                            string[] optParts = ParsedOptTable[i][ParsedOptTable[i].Length - 1].Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                            string token = optParts[0].Trim();
                            if (string.IsNullOrEmpty(token) || Char.ToLowerInvariant(token[0]) != 'y')
                            {
                                // canbewritten value not an explicit 'y'; treat as not writable
                                break;
                            }
                            doWrite = true;
                            break;
                        }
                    }

                    if (doWrite && ConfigOpenTab)
                    {
                        writeBytes = BuildWriteCommandForField(ParsedMapTable, ParsedOptTable, j, out string _);
                        // A null command means the field cannot be encoded; that field is skipped
                        // and the loop goes on.
                        if (writeBytes == null) { continue; }
                        // The send result is not checked, so one failed field does not stop the
                        // others.
                        SendBytesToPrinter(config, writeBytes);
                    }
                }
            }
            catch (Exception err)
            {
                this.InvokeIfRequired(() => MessageBox.Show("Encountered error " + err.Message, "Write configuration operation",
                    MessageBoxButtons.OK, MessageBoxIcon.Error));
                // After the error message the method returns, but the finally block below still
                // resets the buttons, exits diagnostic mode and may run the auto read.
                return;
            }
            finally
            {
                ConfigOpenTab = false;

                // safe UI reset
                InvokeIfRequired(() => ResetWriteState());

                // Pause before leaving diagnostic mode; TR80 waits a further 500 ms, 600 ms in
                // all.
                Thread.Sleep(100);

                // TR80 historically needed longer delay before exit diag
                if (Model == nameof(Printers.TR80))
                {
                    Thread.Sleep(500);
                }
                this.InvokeIfRequired(() => ExitDiagnosticMode());

                // auto read after write only if enabled in settings using full Read_Click logic
                if (Config.AutoConfigRead == true && !Config.SimulatorModeEnabled)
                {
                    // Runs the full read on the UI thread with ConfigWriteButton as sender, so it
                    // logs as an automatic read. Invoke blocks this worker until that read
                    // completes. Simulator mode skips it.
                    InvokeIfRequired(() => ConfigRead_Click(ConfigWriteButton, EventArgs.Empty));
                }

                // close port on UI thread
                InvokeIfRequired(() => SafeCloseSerialPort(serialPort3));
            }
        }
#endregion WriteButtonClicked

    }
}
