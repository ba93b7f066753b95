/*
 * Reads and writes a printer's stored configuration over USB, serial, network or parallel links,
 * and compares configuration snapshots. ReadDeviceConfig first gets the firmware revision from
 * FindModelFwRev and uses it to pick the map and OPT files. It then reads every listed table
 * through ReadAllTables and the "00"-address strings through ReadZeroAddressFields, and finally
 * turns the map's last column into a dictionary. WriteConfiguration walks the same parsed map,
 * encodes each must-be-written row with BuildWriteCommand and sends it through an IPrinterWriter.
 * State is shared through MainForm's static members (comm type, model, baud rate, ParsedMapTable,
 * ParsedOptTable), so the map must be parsed before writes or snapshots. Each read or write pass
 * enters diagnostic mode and leaves it in a finally block.
 */
using MainForm = DalriZo.MainForm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalriZo.Communication;
using DalriZo.Common.TelleNo.Communication;
using DalriZo.Configuration;
using DalriZo.Manufacturing;
using DalriZo.Utilities;
using DalriZo.Utilities.Manufacturing;

namespace DalriZo.Common
{
    /// <summary>
    /// Holds no fields of its own; every method works on its arguments or on MainForm's static
    /// state.
    /// </summary>
    public static class DeviceConfigManager
    {
        /// <summary>
        /// Returns the IPrinterComm implementation for the selected communication type:
        ///   * Comm.USB      → UsbPrinterComm
        ///   * Comm.Serial   → SerialPrinterComm (serialPort3)
        ///   * Comm.Network  → NetworkPrinterComm
        ///   * Comm.LPTx     → LptPrinterComm
        /// Throws for any other comm type.
        /// </summary>
        public static IPrinterComm BuildAdapterForSelectedComm(
            MainForm.Comm comMethod,
            string ipAddr = "",
            System.IO.Ports.SerialPort serialPort3 = null,
            SerialResponseCollector serialCollector = null)
        {
            // The serial adapter receives the caller's port and collector as given, and the
            // network adapter the given address; these default to null and "" when the caller
            // omits them.
            switch (comMethod)
            {
                case MainForm.Comm.USB:
                    return new UsbPrinterComm();

                case MainForm.Comm.Serial:
                    // Use the shared Port-3 handle
                    return new SerialPrinterComm(serialPort3, serialCollector);

                case MainForm.Comm.Network:
                    return new NetworkPrinterComm(ipAddr);
                
                case MainForm.Comm.LPTx:
                    return new LptPrinterComm();
                default:
                    // Any other enum value, including an integer cast to the enum that names no
                    // member, ends here.
                    throw new InvalidOperationException("Unsupported or undefined communication type.");
            }
        }

        // The bytes that are sent to the printer to enter diagnostic mode.
        public static byte[] GetPrinterDiagMode()
        {
            // A new array is built on each call, so a caller can change its copy without affecting
            // later calls.
            return new byte[] { 0x1B, 0x79, 0x02, 0x1B, 0x79, 0x08, 0x1B, 0x7E, 0x7E, 0x01, };
        }

        /// <summary>
        /// Byte sequence for leaving diagnostic mode, paired with GetPrinterDiagMode; like it, a
        /// fresh array is built per call.
        /// </summary>
        public static byte[] GetEndPrinterDiagMode()
        {
            return new byte[] { 0x1B, 0x7E, 0x7E, 0xFF, };
        }

        /// <summary>
        /// Returns the cleaned firmware revision text, or an empty string when diagnostic mode
        /// cannot be entered or left, when a serial reply times out, or when USB returns fewer than
        /// 4 bytes. Example: a raw reply "~rAB 12\r\n" loses its control characters to give "~rAB
        /// 12", then its "~r" prefix to give "AB 12", then its spaces to give "AB12".
        /// </summary>
        public static string FindModelFwRev(MainForm mainForm)
        {
            MainForm.NetWrkRecieve networkReply;

            byte[] fwRevCommand;
            string fwRev = string.Empty;

            // Saved so CleanupSerial can restore the baud rate after the serial branch below
            // switches it to "19200".
            string prevSerialComPortBaudRate = MainForm.SerialComPortBaudRt;

            // Used only by the USB branch; CleanupSerial clears and disposes it when USB is the
            // selected link.
            Print2USB print2Usb = new Print2USB();
            // Set true only after EnterDiagnosticMode succeeds, so CleanupDiagMode never tries to
            // exit a mode that was not entered, as with the serial models handled without it.
            bool inDiagMode = false;

            // Runs from the finally block on every exit path. Under serial it puts back the saved
            // baud rate and closes port 3; under USB it empties the receive buffer and disposes
            // the USB object; network and LPT need nothing.
            void CleanupSerial()
            {
                if (MainForm.ComMenuItmChk == MainForm.Comm.Serial)
                {
                    MainForm.SerialComPortBaudRt = prevSerialComPortBaudRate;
                    mainForm.SafeCloseSerialPort(mainForm.serialPort3, null);
                }
                else if (MainForm.ComMenuItmChk == MainForm.Comm.USB)
                {
                    print2Usb.ClearUsbReceiveBuffer();
                    print2Usb.Dispose();
                }
            }

            // Returns false only when diagnostic mode was entered and leaving it fails, after
            // reporting that on the console in CLI runs or in a message box otherwise; the caller
            // then discards any revision it read.
            bool CleanupDiagMode()
            {
                if (inDiagMode && !mainForm.ExitDiagnosticMode())
                {
                    if (CommandLineUtilities.IsRunningCli)
                        OutputControl.PrintMessage("Exit diagnostic mode failed", false);
                    else
                        System.Windows.Forms.MessageBox.Show("Exit diagnostic mode failed",
                            "Find Model Firware Rev", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    return false;
                }
                return true;
            }

            // The finally block runs CleanupSerial on the early returns below as well as on the
            // normal one.
            try
            {
                // ---------------------------------------- wait M2d - TRxx
                if (MainForm.Model == Printers.TR80.ToString())
                {
                    // For TR80 on serial, port 3 is closed and reopened first; the 3.5 second wait
                    // then applies to TR80 on any link before the query is sent.
                    if (MainForm.ComMenuItmChk == MainForm.Comm.Serial)
                    {
                        mainForm.SafeCloseSerialPort(mainForm.serialPort3, null);
                        mainForm.EnsurePort3Open();
                    }
                    System.Threading.Thread.Sleep(3500);
                }
                // ---------------------------------------- care of serial
                if (MainForm.ComMenuItmChk == MainForm.Comm.Serial && (MainForm.Model == Printers.M950.ToString() || MainForm.Model == Printers.EDGE.ToString() || MainForm.Model == Printers.EDGEPLUS.ToString() || MainForm.Model == Printers.TR80.ToString()))
                {
                    // These serial models are queried without entering diagnostic mode; TR80 gets
                    // one set of query bytes and M950, EDGE and EDGEPLUS share another.
                    if (MainForm.Model == Printers.TR80.ToString())
                    {
                        fwRevCommand = new byte[] { 0x1B, 0x7E, 0x66 };
                    }
                    else
                    {
                        fwRevCommand = new byte[] { 0x00, 0x02, (byte)'K' };
                    }
                    // The baud rate is forced to "19200" for this query; CleanupSerial restores
                    // the saved value afterwards.
                    MainForm.SerialComPortBaudRt = "19200";
                    // All serial ports are closed after the rate change, followed by a 50 ms pause
                    // before the query is written.
                    mainForm.CloseAllSerialPorts();
                    System.Threading.Thread.Sleep(50);
                    inDiagMode = false; // serial dance: no exit
                }
                else
                {
                    // Every other model or link enters diagnostic mode first; a failure returns
                    // the still-empty string, and the finally block still cleans up the link.
                    if (!mainForm.EnterDiagnosticMode())
                    {
                        UIHelper.DisplayMessage("Enter diagnostic mode failed", "Get Firmware Revision", false);
                        return fwRev;
                    }
                    inDiagMode = true;
                    // Query bytes used in diagnostic mode on every link that reaches this branch.
                    fwRevCommand = new byte[] { 0x1B, 0x7E, 0x72, 0x05 };
                }

                OutputControl.PrintMessage("Requesting firmware revision...", false);

                if (MainForm.ComMenuItmChk == MainForm.Comm.Serial)
                {
                    // Reset before writing so the collector holds only bytes that arrive after
                    // this query.
                    mainForm.SerialCollector.Reset();
                    mainForm.Serial3Write(fwRevCommand, fwRevCommand.Length);
                    System.Threading.Thread.Sleep(100);

                    // A serial timeout exits the diagnostic mode that serial models outside the
                    // list above entered, then returns empty.
                    if (!mainForm.SerialCollector.WaitForResponse(2000))
                    {
                        if (CommandLineUtilities.IsRunningCli)
                            OutputControl.PrintMessage($"No firmware revision received from \"{MainForm.Model}\"", false);
                        CleanupDiagMode();
                        return string.Empty;
                    }

                    // Control characters are already dropped here; the shared cleanup below then
                    // trims, strips the prefix and removes spaces.
                    fwRev = mainForm.SerialCollector.GetAsciiString(wantControlCharacters: false);
                }
                else if (MainForm.ComMenuItmChk == MainForm.Comm.USB)
                {
                    // The USB reply is polled until its byte count settles: a count of at least 4
                    // must repeat on three consecutive reads, or the five attempts run out.
                    // Example: counts 10, 10, 10 on attempts 1 to 3 set lastCount, then
                    // stableCount 1 and 2, and the loop stops.
                    int stableCount = 0;
                    int lastCount = -1;
                    for (int attempt = 0; attempt < 5; attempt++)
                    {
                        // The first attempt reads to clear stale data; if that read fails the
                        // attempt ends without sending, and if it succeeds the command is sent in
                        // the same pass.
                        if (attempt == 0 && !print2Usb.ReadUsbData())
                        {
                            continue;
                        }

                        print2Usb.SendUsbData(fwRevCommand);
                        System.Threading.Thread.Sleep(50);
                        int currentCount = print2Usb.UsbReceivedByteCount;
                        // Counts below 4 leave lastCount and stableCount untouched, so a short
                        // read neither confirms nor resets stability.
                        if (currentCount >= 4)
                        {
                            if (currentCount == lastCount)
                            {
                                stableCount++;
                                if (stableCount >= 2) break;
                            }
                            else
                            {
                                stableCount = 0;
                                lastCount = currentCount;
                            }
                        }
                    }

                    // Fewer than 4 bytes after polling counts as no answer: diagnostic mode is
                    // left and the still-empty string is returned.
                    if (print2Usb.UsbReceivedByteCount < 4)
                    {
                        OutputControl.PrintMessage("[USB] Invalid response or incomplete firmware string.", false);
                        CleanupDiagMode();
                        return fwRev;
                    }

                    // A valid reply starts with '~' 'r'. Byte 2 is skipped and text is gathered
                    // from byte 3 up to the first zero byte, keeping only printable ASCII 32 to
                    // 126. Any other header only prints a message and leaves fwRev empty, which
                    // later yields an empty result.
                    if (print2Usb.UsbReceiveDataBuffer[0] == '~' &&
                        print2Usb.UsbReceiveDataBuffer[1] == 'r')
                    {
                        for (int i = 3; i < print2Usb.UsbReceivedByteCount; i++)
                        {
                            byte b = print2Usb.UsbReceiveDataBuffer[i];
                            if (b == 0x00) break;
                            if (b >= 32 && b <= 126)
                                fwRev += ((char)b).ToString();
                        }
                    }
                    else
                    {
                        OutputControl.PrintMessage("[USB] Invalid response or unexpected header.", false);
                    }
                }
                else if (MainForm.ComMenuItmChk == MainForm.Comm.Network)
                {
                    // The network reply is taken without a header check: its first three items are
                    // skipped and each later item is converted to a character.
                    networkReply = NetworkComm.NetworkListener(MainForm.IPAddrText, fwRevCommand, "read", false);
                    for (int i = 3; i < networkReply.nmbItems; i++)
                    {
                        fwRev += Convert.ToChar(networkReply.RtnItems[i]).ToString();
                    }
                }
                else if (MainForm.ComMenuItmChk == MainForm.Comm.LPTx)
                {
                    // A new LptComm is used for each query, and its receive buffer is cleared
                    // before sending.
                    LptComm lpt = new LptComm();

                    Array.Clear(lpt.lptReceived, 0, lpt.lptReceived.Length);
                    lpt.SendLptData(fwRevCommand, LptComm.Action.ReadWrite);

                    // If the combined write-and-read returns fewer than 3 bytes, a second
                    // read-only pass is made; whatever it yields is then taken from byte 3 onward.
                    if (lpt.lptbytesRead < 3)
                    {
                        lpt.SendLptData(fwRevCommand, LptComm.Action.Read);
                    }
                    for (int i = 3; i < lpt.lptbytesRead; i++)
                    {
                        fwRev += Convert.ToChar(lpt.lptReceived[i]).ToString();
                    }
                }

                // Diagnostic mode must be left successfully before the text counts; a failure
                // discards whatever was read.
                if (!CleanupDiagMode())
                    return string.Empty;

                fwRev = fwRev.Trim('\0'); // Remove leading and trailing null bytes

                // Remove control characters
                string cleaned = new string(
                    fwRev
                    .Where(c => !char.IsControl(c))  // Remove invisible characters
                    .ToArray()
                );

                // Check if string starts with ~r/~f
                if (cleaned.StartsWith("~r", StringComparison.OrdinalIgnoreCase) ||
                    cleaned.StartsWith("~f", StringComparison.OrdinalIgnoreCase))
                {
                    // Drops a leading "~r" or "~f" in either case, as in the worked example on the
                    // method.
                    if (cleaned.Length >= 2)
                    {
                        cleaned = cleaned.Substring(2);
                    }
                }

                // Spaces are removed last, so "AB 12" is returned as "AB12".
                return cleaned.Replace(" ", string.Empty);
            }
            finally
            {
                CleanupSerial();
            }
        }

        /// <summary>
        /// Reads the whole device configuration and returns field name to current value, throwing
        /// when no firmware revision is read. The steps run in a fixed order because the map file
        /// chosen by revision decides which tables are read and where results are stored.
        /// </summary>
        public static Dictionary<string, string> ReadDeviceConfig(MainForm mainForm)
        {
            string fwRev = FindModelFwRev(mainForm);
            // Trailing CR, LF and '*' characters are stripped, so "AB12*" is looked up as "AB12".
            fwRev = fwRev.TrimEnd(new char[] { '\r', '\n', '*' });

            if (string.IsNullOrWhiteSpace(fwRev))
            {
                throw new Exception("Unable to read firmware rev string.");
            }

            OutputControl.PrintMessage($"Firmware Rev: {fwRev}", false);

            // Build the communication adapter that matches the current COM type
            IPrinterComm iface = DeviceConfigManager.BuildAdapterForSelectedComm(MainForm.ComMenuItmChk, MainForm.IPAddrText, mainForm.serialPort3, mainForm.SerialCollector);

            // The serial adapter shares port 3, which FindModelFwRev closed during its cleanup, so
            // the port is reopened here.
            if (iface is SerialPrinterComm)
            {
                mainForm.EnsurePort3Open();
            }

            // 2. Locate the map file
            string mapPath = global::TelleNo.Common.FileUtilities.GetLatestMapFilePath(fwRev, TelleNoDirectories.ConfigPath);
            // Stored in MainForm's static table, which the later steps and
            // BuildSnapshotFromParsedMapTable read and fill.
            MainForm.ParsedMapTable = PrinterConfigTool.ParseMapFile(mapPath);

            PrinterConfigTool tool = new PrinterConfigTool();

            // 3. Load the OPT file for the model
            string optPath = tool.FindOptFilebyModel(MainForm.ParsedMapTable[0][1], mapPath);
            // The first map row's second column is passed to select the OPT file that goes with
            // this map.
            PrinterConfigTool.ParseOptFile(optPath);

            // 4. Build the “query” commands
            byte[][] tableNBytes = tool.getTablesandBytes(MainForm.ParsedMapTable);

            // 5. Read all tables from the printer
            byte[][] receivedBytes = ReadAllTables(tableNBytes, tool, mainForm, iface);

            // 6. Populate the currentValues from the received bytes
            new PrinterConfigTool().PopulateCurrentValues(MainForm.ParsedMapTable, receivedBytes, tableNBytes);

            // 7. Read "zero-address" fields
            ReadZeroAddressFields(iface, mainForm, tool, MainForm.ParsedMapTable);

            // 8. Convert the parsed map’s “currentValue” column into a dictionary
            var snapshot = DeviceConfigManager.BuildSnapshotFromParsedMapTable();

            // Copied into a new dictionary built with the default comparer, so keys in the
            // returned value are matched case-sensitively.
            return snapshot.Values.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Sends each command and reads the resulting values into a two-dimensional array.
        /// Uses the unified IPrinterComm for reading and releasing buffers.
        /// </summary>
        public static byte[][] ReadAllTables(
            byte[][] tableNBytes,
            PrinterConfigTool pcTool,
            MainForm mainForm,
            IPrinterComm iface) // <-- unified comm
        {
            // On the non-USB path each table gets four attempts in all: the first try plus three
            // retries.
            const int maxRetries = 3;
            // One slot per table, filled in the same order as tableNBytes so PopulateCurrentValues
            // can pair the two by index.
            byte[][] dataByte = new byte[tableNBytes.Length][];

            OutputControl.PrintMessage("Reading config values...", false);
            // Diagnostic mode is entered once for the whole pass and left in the finally block,
            // whether the pass completes or throws.
            mainForm.EnterDiagnosticMode();

            try
            {
                for (int index = 0; index < tableNBytes.Length; index++)
                {
                    // The first two bytes of each entry become that table's read command.
                    byte[] command = pcTool.BuildCommand(tableNBytes[index][0], tableNBytes[index][1]);
                    bool success = false;

                    // USB does not go through SendReadCommand. One read clears the buffer, the
                    // command is sent three times 30 ms apart, and after a final 50 ms the buffer
                    // is parsed from offset 0.
                    if (iface is UsbPrinterComm usbIfc)
                    {
                        // --- USB-specific retry logic inline ---
                        var print2Usb = usbIfc.GetPrint2Usb();

                        // Clear initial buffer state
                        print2Usb.ReadUsbData();

                        // Send command three times
                        for (int attempt = 0; attempt < 3; attempt++)
                        {
                            print2Usb.SendUsbData(command);
                            System.Threading.Thread.Sleep(30);
                        }
                        System.Threading.Thread.Sleep(50); // collect final response

                        int totalBytes = print2Usb.UsbReceivedByteCount;

                        // A reply is '~', 'g', a length byte, then that many data bytes. Example:
                        // '~' 'g' 02 AA BB needs at least 5 bytes and yields {AA, BB}. On USB a
                        // zero length counts as failure.
                        if (totalBytes >= 3 &&
                            print2Usb.UsbReceiveDataBuffer[0] == (byte)'~' &&
                            print2Usb.UsbReceiveDataBuffer[1] == (byte)'g')
                        {
                            int length = print2Usb.UsbReceiveDataBuffer[2];
                            if (length > 0 && totalBytes >= 3 + length)
                            {
                                byte[] data = new byte[length];
                                Array.Copy(print2Usb.UsbReceiveDataBuffer, 3, data, 0, length);
                                dataByte[index] = data;
                                success = true;
                            }
                        }

                        // A bad USB reply is not retried; the exception ends the whole read once
                        // diagnostic mode has been left.
                        if (!success)
                            throw new IOException($"USB read failed for table index {index}.");
                    }
                    else
                    {
                        // Serial/Network: internal retry logic
                        for (int attempt = 0; attempt <= maxRetries && !success; attempt++)
                        {
                            // Attempt 0 runs silently; each later attempt logs a retry message.
                            if (attempt > 0)
                                OutputControl.PrintMessage($"Retrying get byte attempt {attempt} for table index {index}", false);

                            try
                            {
                                // Accepts the same '~' 'g' length-prefixed format as USB, but here
                                // a zero length is accepted and stores an empty array.
                                byte[] resp = iface.SendReadCommand(command);
                                if (resp != null)
                                {
                                    // Validate header ~g and length
                                    if (resp.Length >= 3 && resp[0] == (byte)'~' && resp[1] == (byte)'g')
                                    {
                                        int length = resp[2];
                                        if (length >= 0 && length <= 255 && resp.Length >= 3 + length)
                                        {
                                            byte[] data = new byte[length];
                                            Array.Copy(resp, 3, data, 0, length);
                                            dataByte[index] = data;
                                            success = true;
                                        }
                                    }
                                }

                                // After an unusable reply, leftover response data is read off and
                                // a 50 ms pause given, so the next attempt starts without stale
                                // bytes.
                                if (!success)
                                {
                                    iface.ReadResponseData(); // drain collector
                                    System.Threading.Thread.Sleep(50);
                                }
                            }
                            catch (IOException)
                            {
                                // Continue to next attempt
                            }
                        }

                        // Reached when all four attempts fail, including ones that threw
                        // IOException; exceptions of other types are not caught and escape at
                        // once.
                        if (!success)
                            throw new IOException($"Failed to read table index {index} after {maxRetries + 1} attempts.");
                    }
                }

                return dataByte;
            }
            finally
            {
                mainForm.ExitDiagnosticMode();
            }
        }

        /// <summary>
        /// Reads “zero-address” fields from the parsed map. Those are fields with address "00".
        /// </summary>
        private static void ReadZeroAddressFields(
            IPrinterComm iface,
            MainForm mainForm,
            PrinterConfigTool pcTool,
            string[][] mapTable)
        {
            // Also sets the USB loop bound, maxRetries + 3, so at most six sends per field.
            const int maxRetries = 3;

            OutputControl.PrintMessage("Reading config strings...", false);
            // Entered separately from ReadAllTables, which left diagnostic mode in its own finally
            // block, and exited again in this method's finally block.
            mainForm.EnterDiagnosticMode();

            try
            {
                for (int i = 0; i < mapTable.Length; i++)
                {
                    // Column 1 holds the address and column 0 the field name. Only "00" rows other
                    // than the firmware row are read, each with its own command built from the
                    // whole row.
                    string addr = mapTable[i][1];
                    string fieldName = mapTable[i][0];

                    if (addr.Equals("00", StringComparison.OrdinalIgnoreCase) &&
                        !fieldName.Equals("firmware", StringComparison.OrdinalIgnoreCase))
                    {
                        byte[] command = pcTool.BuildCommand(mapTable[i]);
                        string asciiResponse = string.Empty;

                        if (iface is UsbPrinterComm usbIfc)
                        {
                            // --- USB-specific retry logic inline ---
                            var print2Usb = usbIfc.GetPrint2Usb();

                            // Each USB attempt resends the command, and the loop stops once the
                            // byte count is at least 4 and equal to the previous attempt's.
                            // Example: counts 3, 9, 9 stop on the third attempt.
                            int lastCount = -1;
                            int attempt = 0;
                            int totalBytes = 0;

                            for (; attempt < maxRetries + 3; attempt++)
                            {
                                if (attempt == 0)
                                    print2Usb.ReadUsbData(); // clear buffer

                                // A failed send throws at once rather than counting as a used
                                // attempt.
                                if (!print2Usb.SendUsbData(command))
                                    throw new IOException($"USB send failed for field {fieldName}");

                                System.Threading.Thread.Sleep(30);
                                totalBytes = print2Usb.UsbReceivedByteCount;

                                // Stop early if we’ve got enough bytes and count is unchanged
                                if (totalBytes >= 4)
                                {
                                    if (totalBytes == lastCount)
                                        break;

                                    lastCount = totalBytes;
                                }
                            }

                            // Fewer than 4 bytes after all attempts aborts the whole pass, not
                            // just this field.
                            if (totalBytes < 4)
                                throw new IOException($"No valid data received for field {fieldName} after retries");

                            // Extract payload starting at byte 3
                            for (int j = 3; j < totalBytes; j++)
                            {
                                // Bytes from index 3 on form the value. For an address with a '.'
                                // each byte is written as two hex digits and a space; otherwise
                                // each byte becomes one character.
                                if (addr.Contains("."))
                                    asciiResponse += print2Usb.UsbReceiveDataBuffer[j].ToString("X2") + " ";
                                else
                                    asciiResponse += ((char)print2Usb.UsbReceiveDataBuffer[j]).ToString();
                            }
                        }
                        else
                        {
                            // Serial reads bypass SendReadCommand and use the adapter's collector
                            // directly, resetting it first so only this field's reply is
                            // collected, with a 500 timeout.
                            if (iface is SerialPrinterComm serialIface)
                            {
                                serialIface.SerialCollector.Reset();
                                serialIface.SerialWrite(command, command.Length);

                                if (!serialIface.SerialCollector.WaitForResponse(500))
                                    throw new IOException($"No Serial response for field {fieldName}");

                                byte[] responseBytes = serialIface.SerialCollector.GetFlattenedBytes();

                                if (responseBytes.Length < 4)
                                    throw new IOException($"No data received for field {fieldName}");

                                for (int j = 3; j < responseBytes.Length; j++)
                                {
                                    if (addr.Contains("."))
                                        asciiResponse += responseBytes[j].ToString("X2") + " ";
                                    else
                                        asciiResponse += ((char)responseBytes[j]).ToString();
                                }
                            }
                            else
                            {
                                // Network / LPT: use SendReadCommand
                                byte[] respBytes = iface.SendReadCommand(command);
                                // Network and LPT replies need at least 4 bytes; a null reply is
                                // treated the same as a short one.
                                if (respBytes == null || respBytes.Length < 4)
                                    throw new IOException($"No data received for field {fieldName}");

                                for (int j = 3; j < respBytes.Length; j++)
                                {
                                    if (addr.Contains("."))
                                        asciiResponse += respBytes[j].ToString("X2") + " ";
                                    else
                                        asciiResponse += ((char)respBytes[j]).ToString();
                                }
                            }
                        }

                        // The response text is passed as both value arguments, and the ref lets
                        // AppendValues replace the row in the caller's map table.
                        pcTool.AppendValues(ref mapTable[i], asciiResponse, asciiResponse);
                    }
                }
            }
            finally
            {
                mainForm.ExitDiagnosticMode();
            }
        }
    
        /// <summary>
        /// Writes each map row whose OPT entry is marked must-be-written, stopping at the first
        /// failure, and returns true only when every such row was sent. Rows with no matching OPT
        /// entry are skipped without a message.
        /// </summary>
        public static bool WriteConfiguration(MainForm mainForm, IPrinterWriter printerWriter)
        {
            try
            {
                // 1) Enter diagnostic mode
                if (!mainForm.EnterDiagnosticMode())
                {
                    Console.Error.WriteLine("EnterDiagnosticMode failed.");
                    return false;
                }

                // 2) Write all must be written
                int written = 0;
                // MainForm.ParsedMapTable and ParsedOptTable must be filled beforehand; a null
                // table throws, and the catch block reports it.
                for (int i = 0; i < MainForm.ParsedMapTable.Length; i++)
                {
                    string mapKeyString = MainForm.ParsedMapTable[i][0].ToLower();

                    // -- must-be-written rule
                    // Find an OPT row that matches 'mapKeyString' + "can be written"
                    bool canWrite = MainForm.ParsedOptTable.Any(opt =>
                        opt[0].Equals(mapKeyString, StringComparison.OrdinalIgnoreCase)
                        && opt[opt.Length - 1].IndexOf("canbewritten", StringComparison.OrdinalIgnoreCase) != -1
                        && DeviceConfigManager.IsMustBeWritten(opt[opt.Length - 1]));
                    
                    if (canWrite)
                    {
                        // Attempt to build & send the command
                        if (!WriteCommandToPrinter(i, printerWriter))
                        {
                            Console.Error.WriteLine("Failed to write parameter " + mapKeyString + ".");
                            return false; // any failure is fatal
                        }
                        written++;
                        // Prints one '*' for every 64 writes as progress, for example after the
                        // 64th and the 128th.
                        if (written % 64 == 0) Console.Write("*");
                    }
                }

                // If everything in the set was written successfully:
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("WriteConfiguration exception: " + ex.Message);
                return false;
            }
            finally
            {
                // Exit diag mode
                if (!mainForm.ExitDiagnosticMode())
                {
                    // The finally runs on every return, including the one after a failed entry, so
                    // leaving diagnostic mode is attempted each time; a failed exit is passed to
                    // ExitWithError with codes 3 and 22.
                    CommandLineErrorHandler.ExitWithError(3, 22, "Enter diagmode failed.");
                }
            }
        }
        /// <summary>
        /// Same flow as WriteConfiguration with a stricter OPT test. Names are compared after
        /// lowercasing, and the last column's first word, split on single spaces or tabs, must be
        /// exactly "y", so "yes" does not qualify here but does in IsMustBeWritten.
        /// </summary>
        public static bool WriteConfiguration_saved(MainForm mainForm, IPrinterWriter printerWriter)
        {
            try
            {
                // 1) Enter diagnostic mode
                if (!mainForm.EnterDiagnosticMode())
                {
                    Console.Error.WriteLine("EnterDiagnosticMode failed.");
                    return false;
                }

                // 2) Write any must-be-written fields first
                int written = 0;
                for (int i = 0; i < MainForm.ParsedMapTable.Length; i++)
                {
                    string mapKeyString = MainForm.ParsedMapTable[i][0].ToLower();

                    // -- must-be-written rule
                    // Find an OPT row that matches 'mapKeyString' + "can be written"
                    bool canWrite = MainForm.ParsedOptTable.Any(opt =>
                        opt[0].ToLower() == mapKeyString
                        && opt[opt.Length - 1].IndexOf("canbewritten", StringComparison.OrdinalIgnoreCase) != -1
                        && opt[opt.Length - 1].Split(new[] { ' ', '\t' })[0].Trim().ToLower() == "y");

                    if (canWrite)
                    {
                        // Attempt to build & send the command
                        if (!WriteCommandToPrinter(i, printerWriter))
                        {
                            Console.Error.WriteLine("Failed to write parameter " + mapKeyString + ".");
                            return false; // any failure is fatal
                        }
                        written++;
                        if (written % 64 == 0) Console.Write("*");
                    }
                }

                // If everything in the set was written successfully:
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("WriteConfiguration exception: " + ex.Message);
                return false;
            }
            finally
            {
                // Exit diag mode
                if (!mainForm.ExitDiagnosticMode())
                {
                    CommandLineErrorHandler.ExitWithError(3, 22, "Enter diagmode failed.");
                }
            }
        }
        /// <summary>
        /// WriteCommandToPrinter: builds the write command bytes for one map entry
        /// (zero-page string or bit/byte field), then calls printerWriter.SendBytesToPrinter(...).
        /// </summary>
        private static bool WriteCommandToPrinter(int index, IPrinterWriter printerWriter)
        {
            // BuildWriteCommand also returns the lowercased field name, which is passed on
            // together with the bytes.
            byte[] command = BuildWriteCommand(MainForm.ParsedMapTable, index, out string mapKeyString);
            // Short-circuit: a row that cannot be encoded returns false without sending anything,
            // and WriteConfiguration treats that as fatal.
            return command != null && printerWriter.SendBytesToPrinter(mapKeyString, command);
        }

        /// <summary>
        /// The write command bytes for one map entry, or null when the entry cannot be encoded.
        /// </summary>
        internal static byte[] BuildWriteCommand(string[][] map, int index, out string mapKeyString)
        {
            // Set first so the out parameter has a value even when reading the row throws and the
            // catch block returns.
            mapKeyString = null;
            try
            {
                // Prefix for string writes; the bit and byte prefixes are set up inside the '.'
                // branch.
                byte[] writeStringCommand = new byte[] { 0x1b, 0x7e, 0x77 };
                byte[] writeCommand = new byte[2];
                byte tempValue = 0;

                mapKeyString = map[index][0].ToLower();

                // Column 1 chooses the encoding: exactly "00" is a string write, an address
                // containing '.' is a bit or byte write, and anything else returns null.
                if (map[index][1] == "00")
                {
                    // Writing to the zero page:  must convert entire string to ascii codes
                    byte bank = (byte)Convert.ToInt32(map[index][3]);
                    // Column 3 gives the bank byte and the last column the text. Example: text
                    // "AB" gets a zero byte appended, so the command is the 3 prefix bytes, the
                    // bank, then 'A', 'B', 0, seven bytes in all.
                    string label = map[index][map[index].Length - 1];

                    if (!label.Contains('\0'))
                        label += Convert.ToChar(tempValue).ToString(); // pad with zero byte
                    // The ASCII encoder turns each non-ASCII character into '?'.
                    byte[] ascii = System.Text.Encoding.ASCII.GetBytes(label);

                    // Resize writeCommand array to accommodate prefix and ascii bytes
                    Array.Resize(ref writeCommand, writeStringCommand.Length + ascii.Length + 1);
                    writeStringCommand.CopyTo(writeCommand, 0);
                    writeCommand[writeStringCommand.Length] = bank;
                    ascii.CopyTo(writeCommand, writeStringCommand.Length + 1);
                }
                else if (map[index][1].Contains('.'))
                {
                    byte[] writeBitsCommand = new byte[] { 0x1b, 0x7e, 0x62 };
                    byte[] writeBytesCommand = new byte[] { 0x1b, 0x7e, 0x63 };

                    // Column 3 is the page, column 2 the field width in bits, and the last column
                    // the decimal value; a value that is not an integer returns null.
                    byte page = (byte)Convert.ToInt32(map[index][3]);
                    int bits = Convert.ToInt32(map[index][2]);
                    if (!int.TryParse(map[index][map[index].Length - 1], out int number))
                    {
                        return null;
                    }

                    // The address has the form "byte.bit": the part before '.' is the byte address
                    // and the part after it is the bit position the value is shifted to.
                    string[] addrBit = map[index][1].Split('.');
                    byte addr = (byte)Convert.ToInt32(addrBit[0].Trim());
                    int setBit = Convert.ToInt32(addrBit[1].Trim());

                    // Wider fields are written as bits / 8 bytes, most significant first. Example
                    // on a little-endian machine: bits 16 and value 4660 (0x1234) give bytes 34 12
                    // 00 00, cut to 34 12 and reversed to 12 34, so the command is prefix, page,
                    // addr, 2, 0x12, 0x34.
                    if (bits > 8)
                    {
                        // Write all bytes, most significant first
                        byte nbBytes = (byte)(bits / 8);
                        byte[] numberBytes = BitConverter.GetBytes(number);
                        Array.Resize(ref numberBytes, nbBytes);
                        byte[] reversedNumberBytes = Enumerable.Reverse(numberBytes).ToArray();

                        writeCommand = new byte[writeBytesCommand.Length + reversedNumberBytes.Length + 3];
                        writeBytesCommand.CopyTo(writeCommand, 0);
                        writeCommand[writeBytesCommand.Length] = page;
                        writeCommand[writeBytesCommand.Length + 1] = addr;
                        writeCommand[writeBytesCommand.Length + 2] = nbBytes;
                        reversedNumberBytes.CopyTo(writeCommand, writeBytesCommand.Length + 3);
                    }// end of "bits > 8"
                    else
                    {
                        // An exactly 8-bit field is a one-byte write with a count of 1; the value
                        // is cut to its low byte, so 300 is sent as 44.
                        if (bits == 8)
                        {
                            writeCommand = new byte[writeBytesCommand.Length + 4];
                            writeBytesCommand.CopyTo(writeCommand, 0);
                            writeCommand[writeBytesCommand.Length] = page;
                            writeCommand[writeBytesCommand.Length + 1] = addr;
                            writeCommand[writeBytesCommand.Length + 2] = 0x01;
                            writeCommand[writeBytesCommand.Length + 3] = (byte)number;
                        }
                        else
                        {
                            // Narrower fields send a mask and a shifted value. Example: 3 bits at
                            // bit position 2 give mask 7 << 2 = 0x1C, and value 5 is sent as 5 <<
                            // 2 = 0x14; the value itself is not masked.
                            byte bitMask = BuildBitMask(bits);
                            bitMask = (byte)(bitMask << setBit);

                            // write a single byte with bits
                            writeCommand = new byte[writeBitsCommand.Length + 4];
                            writeBitsCommand.CopyTo(writeCommand, 0);
                            writeCommand[writeBytesCommand.Length] = page;
                            writeCommand[writeBytesCommand.Length + 1] = addr;
                            writeCommand[writeBytesCommand.Length + 2] = bitMask;
                            writeCommand[writeBytesCommand.Length + 3] = (byte)(number << setBit);
                        }
                    }// end of else after "bits > 8"
                }
                else
                {
                    return null;
                }// end of chain

                return writeCommand;
            }
            catch (Exception ex)
            {
                // Any parse or conversion error, such as a bank or bit count that is not a number
                // or nothing after the '.', is logged and yields null.
                Console.WriteLine("WriteCommandToPrinter Exception: " + ex.Message);
                return null;
            }
        }

        private static byte BuildBitMask(int numberOfBits)
        {
            // Sets the low numberOfBits bits: 3 gives 7 and 8 gives 0xFF; from 9 up the cast to
            // byte keeps only the low 8 bits.
            return (byte)((1 << numberOfBits) - 1);
        }

        /// <summary>
        /// Splits each config line into a name and the rest of the line, drops lines with no value,
        /// and keys the result without regard to case; a name repeated in any case makes
        /// ToDictionary throw.
        /// </summary>
        public static ConfigSnapshot BuildSnapshotFromConfigFile(string cfgPath)
        {
            var dict = PrinterConfigTool.ParseConfigFile(cfgPath)
                .Select(line => line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries))
                .Where(parts => parts.Length == 2)
                .ToDictionary(
                    parts => parts[0].Trim(),
                    parts => parts[1].Trim(),
                    StringComparer.OrdinalIgnoreCase
                );

            // Labelled "Expected"; BuildSnapshotFromParsedMapTable builds the matching "Actual"
            // side from the device's map.
            return new ConfigSnapshot("Expected", dict);
        }

        public static ConfigSnapshot BuildSnapshotFromParsedMapTable()
        {
            // Each map row with at least two columns maps its name to its last column, and a null
            // last cell becomes "". A name repeated in any case makes ToDictionary throw.
            var dict = MainForm.ParsedMapTable
                .Where(row => row.Length >= 2)
                .ToDictionary(
                    row => row[0],
                    row => row[row.Length - 1] ?? string.Empty,
                    StringComparer.OrdinalIgnoreCase
                );

            return new ConfigSnapshot("Actual", dict);
        }

        /// <summary>
        /// Reports only fields present on both sides whose normalised values differ; an expected
        /// field with no matching actual key is skipped rather than reported.
        /// </summary>
        public static List<ConfigMismatch> CompareSnapshots(
            Dictionary<string, string> expectedValues,
            Dictionary<string, string> actualValues)
        {
            var mismatches = new List<ConfigMismatch>();

            OutputControl.PrintMessage("Comparing snapshots...", false);

            foreach (var kvp in expectedValues)
            {
                string fieldID = kvp.Key;
                string expected = kvp.Value;
                // Only the exact name "Firmware" is renamed, so "Firmware" on one side matches
                // "Firmware_ID" on the other; the key comparison itself is case-sensitive.
                string normalizedFieldID = ResolveFieldID(fieldID);
                string normalizedExpected = Normalise(expected);

                // Look for a matching actual field ignoring friendly/normalized name
                var actualKey = actualValues.Keys
                    .FirstOrDefault(k => ResolveFieldID(k) == normalizedFieldID);

                if (actualKey != null)
                {
                    string normalizedActual = Normalise(actualValues[actualKey]);
                    // Both sides are normalised before the comparison, and the mismatch records
                    // the normalised forms rather than the raw text.
                    if (!StringEquals(normalizedExpected, normalizedActual))
                    {
                        mismatches.Add(new ConfigMismatch
                        {
                            FieldID = normalizedFieldID,
                            Expected = normalizedExpected,
                            Actual = normalizedActual
                        });
                    }
                }
            }

            return mismatches;
        }

        /// <summary>
        /// A field counts as writable when its OPT row has at least two columns and the first word
        /// of its last column is exactly Y in either case; "yes" does not count, unlike in
        /// IsMustBeWritten. Both lists hold those writable names, one taken from the map and one
        /// from the OPT table, and each list is null when its table is null.
        /// </summary>
        public static void PopulateOriginFieldIDs(ConfigSnapshot snapshot, string[][] parsedMapTable, string[][] parsedOptTable)
        {
            var writableFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var row in parsedOptTable ?? Array.Empty<string[]>())
            {
                if (row.Length >= 2)
                {
                    var words = row[row.Length - 1].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length > 0 && words[0].Equals("Y", StringComparison.OrdinalIgnoreCase))
                    {
                        writableFields.Add(row[0]);
                    }
                }
            }

            snapshot.OriginFieldIDsFromMap = parsedMapTable?
                .Where(row => writableFields.Contains(row[0]))
                .Select(row => row[0])
                .Distinct()
                .ToList();

            snapshot.OriginFieldIDsFromOpt = parsedOptTable?
                .Where(row => writableFields.Contains(row[0]))
                .Select(row => row[0])
                .Distinct()
                .ToList();
        }

        private static string ResolveFieldID(string fieldID)
        {
            // Exact, case-sensitive match: "firmware" in lower case is left unchanged.
            return fieldID == "Firmware" ? "Firmware_ID" : fieldID;
        }

        private static string Normalise(string val)
        {
            // Null and "" both normalise to "". Example: " \"ab\0\" " becomes "AB" by removing
            // zero bytes, then the outer spaces, then the outer quotes, then upper-casing.
            if (string.IsNullOrEmpty(val))
                return string.Empty;

            return val.Replace("\0", string.Empty)
                      .Trim()
                      .Trim('\"')
                      .ToUpperInvariant();
        }

        // Useful for fields with partial matches like Firmware_ID
        private static bool StringEquals(string expected, string actual)
        {
            // Callers pass Normalise output, which is never null, so this check only matters for
            // other callers.
            if (expected == null || actual == null)
                return false;

            // If the client specified a wildcard (e.g. "FWRev_R*"), 
            // it means "the actual must start with 'FWRev_R'."
            if (expected.EndsWith("*"))
            {
                // Normalise has already upper-cased the expected value, so "fwrev_r*" becomes
                // "FWREV_R*" and matches an actual "FWREV_R12"; a lone "*" matches any value.
                return actual.StartsWith(
                    expected.TrimEnd('*'),
                    StringComparison.OrdinalIgnoreCase
                );
            }
            else
            {
                // Otherwise, a simple exact match
                return expected.Equals(actual, StringComparison.OrdinalIgnoreCase);
            }
        }

        // “Must-be-written” rule: 
        //   1) s must contain a character
        //   2) def = first word of s
        //   3) valid if def starts with y/Y
        internal static bool IsMustBeWritten(string s)
        {
            // Example: "Y canbewritten" and "yes" both pass, while "n" and a blank string fail.
            if (string.IsNullOrWhiteSpace(s))
                return false; // rule #1 fails if no character at all

            // Split on spaces and tabs
            var parts = s.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return false; // no words to check

            string def = parts[0].Trim();
            if (def.Length == 0)
                return false;

            // Return true if the first char is y or Y
            char d = char.ToLowerInvariant(def[0]);
            // ToLowerInvariant makes 'Y' and 'y' equal, and nothing past the first letter of the
            // first word is checked.
            return d == 'y';
        }
    }
}
