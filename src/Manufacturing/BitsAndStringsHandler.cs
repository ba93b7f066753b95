/*
 * Writes one identity string (serial, part or vendor serial number, or manufacturing date) into a
 * numbered printer table over whichever link the main form has selected. HandleBitsAndStrings
 * wraps the work in the main form's diagnostic mode, maps the command type to a table id, lets
 * PrepareTableData build the command bytes and hands them to SendData, which dispatches on
 * MainForm.ComMenuItmChk to USB, serial, network or parallel code. The serial port, USB and
 * parallel link objects live in static fields, so every handler instance shares them, and each USB
 * send replaces the shared Print2USB object. ReadData uses the same links to send a request and
 * poll for a reply until its length settles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DalriZo.Communication;
using DalriZo.Utilities;

namespace DalriZo.Manufacturing
{
    public class BitsAndStringsHandler
    {
        private static readonly byte TempTableId;

        /// <summary>
        /// Slot [3] holds the table id; PrepareTableData overwrites it on every call, so this array
        /// is per-instance state that changes between writes.
        /// </summary>
        private byte[] WriteConfigBytes = new byte[] { 0x1B, 0x7E, 0x77, TempTableId }; // for write config and bitmaps and printer information
        private byte[] ReadConfigBytes = new byte[] { 0x1B, 0x7E, 0x72, TempTableId }; // for read every information

        /// <summary>
        /// Placed ahead of the write command only when MainForm.Model names the BOHAWS printer.
        /// </summary>
        private readonly byte[] OtaPrintjobHeader = new byte[]
            {0x1B, 0x52, 0x73, 0x1B, 0x43, 0x00, 0x01, 0x05, 0x65};  //Use with modelCheck.

        /// <summary>
        /// Holds the last stable serial reply; ReadData returns this same array, so a later read
        /// replaces the field but not an array already handed out.
        /// </summary>
        private byte[] DataBytes;

        private readonly MainForm _mainProgram;
        private static SerialPort _port;
        private static Print2USB _print2Usb;
        private static LptComm _lptComm;

        /// <summary>
        /// The setter ignores null, so once a port is assigned it cannot be cleared through this
        /// property; the value is static and shared by all instances.
        /// </summary>
        public static SerialPort Port
        {
            get => _port;
            set
            {
                if (value != null)
                    _port = value;
            }
        }

        /// <summary>
        /// Same null-ignoring setter; HandleUsbComm also assigns here on every USB send, so readers
        /// see the object created by the latest send.
        /// </summary>
        public static Print2USB Print2Usb
        {
            get => _print2Usb;
            set
            {
                if (value != null)
                    _print2Usb = value;
            }
        }

        /// <summary>
        /// Null is ignored here too; SendData calls SendLptData on this static object when the LPT
        /// link is selected.
        /// </summary>
        public static LptComm LptComm
        {
            get => _lptComm;
            set
            {
                if (value != null)
                    _lptComm = value;
            }
        }

        public BitsAndStringsHandler(MainForm mainProgram)
        {
            _mainProgram = mainProgram;
        }

        /// <summary>
        /// Returns true only when the command was built and the selected link reported success;
        /// every failure path logs to standard error or through OutputControl and returns false
        /// instead of throwing. A null commandType or value throws inside the try, is caught and
        /// logged, and still reaches the finally.
        /// </summary>
        public bool HandleBitsAndStrings(string value, string commandType)
        {
            var result = false;

            // Enter diagnostic mode
            if (!_mainProgram.EnterDiagnosticMode())
            {
                // Entry failure returns before the try, so ExitDiagnosticMode is not called on
                // this path.
                Console.Error.WriteLine("[CLI] Error: Failed to enter diagnostic mode.");
                return false;
            }

            try
            {
                // Lowercasing first makes the lookup case-insensitive, e.g. "SerialNumber" finds
                // table 4; the lowered string also drives the switch in PrepareTableData.
                var type = commandType.ToLower();
                var typeMap = new Dictionary<string, byte>
                {
                    ["serialnumber"] = 4,
                    ["partnumber"] = 7,
                    ["manufacturingdate"] = 8,
                    ["vendorserialnumber"] = 12
                };

                if (!typeMap.TryGetValue(type, out byte table))
                {
                    Console.Error.WriteLine($"[CLI] Warning: Unsupported command type '{commandType}'");
                    // This return is inside the try, so the finally still leaves diagnostic mode
                    // for an unsupported type.
                    return false;
                }

                var outputData = PrepareTableData(table, value, type);

                if (SendData(outputData))
                {
                    // Waits another 50 ms after a successful send, on top of the pauses inside
                    // SendData, before reporting.
                    Thread.Sleep(50);
                    OutputControl.PrintMessage($"Config data \"{value}\" sent to printer");
                    result = true;
                }
                else
                {
                    Console.Error.WriteLine("[CLI] Error: Failed to send data to device.");
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("[CLI] Exception: " + ex.Message);
            }
            finally
            {
                _mainProgram.ExitDiagnosticMode();
            }

            return result;
        }

        /// <summary>
        /// Prints one row per byte with index, hex, decimal and a printable character, e.g. byte
        /// 0x41 at index 0 prints 0, 0x41, 65 and A; bytes outside 32 to 126 show as a dot.
        /// </summary>
        private void PrintByteArrayDetails(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                OutputControl.PrintMessage("No data to display.");
                return;
            }

            OutputControl.PrintMessage("Index\tHex\tDec\tASCII");

            for (var i = 0; i < data.Length; i++)
            {
                var b = data[i];
                var asciiChar = (b >= 32 && b <= 126) ? (char)b : '.'; // Printable ASCII, else '.'

                OutputControl.PrintMessage($"{i}\t0x{b:X2}\t{b}\t{asciiChar}");
            }
        }

        /// <summary>
        /// Builds the write command for one table: the value gets a trailing NUL if it lacks one,
        /// is turned into bytes by BohaWS.GetBytes, and is passed to ConcatStrings after
        /// WriteConfigBytes, with OtaPrintjobHeader placed first for the BOHAWS model. E.g. "A123"
        /// becomes "A123\0" before encoding.
        /// </summary>
        private byte[] PrepareTableData(byte table, string inputValue, string dataType)
        {
            byte[] outputData = null;

            BohaWS b = new BohaWS();

            // Ordinal check, so a value that already ends in NUL is not terminated twice.
            if (!inputValue.EndsWith("\0", StringComparison.Ordinal))
                inputValue += "\0";

            byte[] stringData = b.GetBytes(inputValue);

            // Writes the table id into both command arrays; these are instance fields, so the most
            // recent call decides slot [3] for any later use of either array.
            WriteConfigBytes[3] = table;
            ReadConfigBytes[3] = table;

            var typ = dataType.ToLower();

            switch (typ)
            {
                case "serialnumber":
                case "partnumber":
                case "manufacturingdate":
                case "vendorserialnumber":
                    {
                        if (MainForm.Model == Printers.BOHAWS.ToString())
                        {
                            outputData = b.ConcatStrings(OtaPrintjobHeader, WriteConfigBytes,
                            stringData);
                        }
                        else
                        {
                            outputData = b.ConcatStrings(WriteConfigBytes,
                            stringData);
                        }
                    }
                break;
                // Reached only for types outside the four above, which HandleBitsAndStrings
                // filters out; it returns the WriteConfigBytes array itself, not a copy.
                default:
                    outputData = WriteConfigBytes;
                break;

            }

            return outputData;
        }

        /// <summary>
        /// Uses ordinal string equality; on a match writes test to the writer and returns 1,
        /// otherwise writes nothing and returns -1.
        /// </summary>
        private int CompareResultsWithOriginal(string test, string ComparOriginal, BinaryWriter writer)
        {
            if (test == ComparOriginal)
            {
                writer.Write(test);
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Sends one buffer over the link chosen in MainForm.ComMenuItmChk and returns whether it
        /// went out; any exception is reported through OutputControl and turned into false, and
        /// every path ends with a 50 ms pause.
        /// </summary>
        private bool SendData(byte[] dataToSend)
        {
            var bResult = false;
            try
            {
                switch (MainForm.ComMenuItmChk)
                {
                    case MainForm.Comm.USB:
                        bResult = HandleUsbComm(dataToSend);
                        break;
                    case MainForm.Comm.Serial:
                        // Serial writes count as success as soon as Port.Write returns, after a
                        // 150 ms pause; no reply is checked here.
                        Port.Write(dataToSend, 0, dataToSend.Length);
                        Thread.Sleep(150);
                        bResult = true;
                        break;
                    case MainForm.Comm.Network:
                        {
                            // M9000V1 uses its own writer; either network path counts as success
                            // unless it throws.
                            if (MainForm.Model != Printers.M9000V1.ToString())
                            {
                                NetworkComm.NetworkListener(MainForm.IPAddrText, dataToSend, "write",false);
                            }
                            else
                            {
                                NetworkComm.M9000NetworkWriter(MainForm.IPAddrText, dataToSend);
                            }
                            bResult = true;
                            break;
                        }
                    case MainForm.Comm.LPTx:
                        bResult = LptComm.SendLptData(dataToSend, LptComm.Action.Write);
                        break;
                    default:
                        OutputControl.PrintMessage("No valid communication type selected.");
                        bResult = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                OutputControl.PrintMessage("Error Send data " + ex.Message, true);
                bResult = false;
            }

            Thread.Sleep(50);

            return bResult;
        }

        /// <summary>
        /// Sends getTableCommand, then polls the active link for a reply whose length has settled,
        /// resending writeDataBytes between polls. Returns the reply bytes, or null when the first
        /// send fails, the USB reply never settles, or the link is neither serial nor USB.
        /// </summary>
        private byte[] ReadData(byte[] getTableCommand, byte[] writeDataBytes)
        {
            byte[] usbReceiveDataBuffer = null;

            if (!SendData(getTableCommand))
            {
                return null;
            }

            switch (MainForm.ComMenuItmChk)
            {
                case MainForm.Comm.Serial:
                    {
                        var prevCount = 0;
                        var stableCount = 0;

                        // Up to six polls 50 ms apart; a count is stable once at least 5 bytes are
                        // buffered and the same count is seen twice in a row. E.g. counts 0, 7,
                        // 12, 12 give stable counts 0, 1, 1, 2, so the loop stops after the fourth
                        // poll and 12 bytes are read.
                        for (var i = 0; i < 6 && stableCount < 2; i++)
                        {
                            var currentCount = Port.BytesToRead;

                            if (currentCount >= 5)
                            {
                                if (currentCount == prevCount)
                                    stableCount++;
                                else
                                {
                                    stableCount = 1;
                                    prevCount = currentCount;
                                }
                            }
                            else
                            {
                                // Below 5 bytes clears the run but leaves prevCount, so e.g.
                                // counts 7, 3, 7 give stable counts 1, 0, 1.
                                stableCount = 0;
                            }

                            // Retry if needed
                            if (stableCount < 2)
                                Port.Write(writeDataBytes, 0, writeDataBytes.Length);

                            Thread.Sleep(50);
                        }

                        if (prevCount >= 5 && stableCount >= 2)
                        {
                            DataBytes = new byte[prevCount];
                            Port.Read(DataBytes, 0, DataBytes.Length);
                            usbReceiveDataBuffer = DataBytes;
                        }
                        else
                        {
                            // ExitWithError prints Process_ID and Error_Code and ends the process
                            // with exit code 22, so this path returns nothing to the caller.
                            CommandLineErrorHandler.ExitWithError(3, 22, "Failed to receive stable serial response.");
                        }
                    }
                    break;

                case MainForm.Comm.USB:
                    {
                        int previousCount = -1, byteCount;
                        const int maxRetries = 6;

                        // Each attempt resends writeDataBytes through SendData, which builds a new
                        // Print2USB, so the byte count read next comes from that fresh object; two
                        // consecutive attempts with the same count of at least 4 bytes end the
                        // loop. E.g. counts 0, 6, 6 return 6 bytes on the third attempt.
                        for (var i = 0; i < maxRetries; i++)
                        {
                            if (!SendData(writeDataBytes))
                            {
                                OutputControl.PrintMessage("SendData failed.");
                                return null;
                            }

                            Thread.Sleep(10);
                            byteCount = Print2Usb.UsbReceivedByteCount;

                            if (byteCount >= 4)
                            {
                                if (byteCount == previousCount)
                                {
                                    usbReceiveDataBuffer = new byte[byteCount];
                                    // Copies only byteCount bytes into a new array, so the result
                                    // is sized to the reply.
                                    Array.Copy(Print2Usb.UsbReceiveDataBuffer, usbReceiveDataBuffer, byteCount);
                                    return usbReceiveDataBuffer;
                                }
                                previousCount = byteCount;
                            }
                        }

                        // After six unsettled attempts the buffer is still null, and null is what
                        // the method returns.
                        OutputControl.PrintMessage(string.Format("Failed to stabilize response after {0} attempts.", maxRetries));
                    }
                    break;
            }


            Thread.Sleep(30);

            return usbReceiveDataBuffer;
        }

        /// <summary>
        /// Replaces the shared static Print2Usb with a new object before every send and waits 30
        /// ms; ReadData's USB branch reads its byte count from whatever object this leaves in
        /// place.
        /// </summary>
        private bool HandleUsbComm(byte[] sendData)
        {
            Print2Usb = new Print2USB();

            var result = Print2Usb.SendUsbData(sendData);
            Thread.Sleep(30);

            return result;
        }

        /// <summary>
        /// Runs six times (i from 0 to 5), appending the current buffer before each ReadUsbData
        /// call, so the first chunk is whatever was already buffered and the data from the last
        /// read is not added. The current byte count only sets the list's starting capacity; it
        /// still grows as needed.
        /// </summary>
        private byte[] ReadUsbDataMultipleTimes(byte[] dataToSend)
        {
            var combined = new List<byte>(Print2Usb.UsbReceivedByteCount);

            for (var i = 0; i <= 5; i++)
            {
                combined.AddRange(Print2Usb.UsbReceiveDataBuffer);
                Print2Usb.ReadUsbData();
            }

            OutputControl.PrintMessage($"Total received USB data after multiple reads: {combined.Count} bytes.");
            return combined.ToArray();
        }
    }
}
