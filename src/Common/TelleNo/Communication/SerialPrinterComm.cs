/*
 * Sends printer commands over a serial port and gathers replies through a SerialResponseCollector.
 * The port-name constructors build and open a port they own and feed its chunks to their own
 * collector. The third constructor borrows a caller's port and collector and never opens or
 * disposes them. A read resets the collector, writes and flushes, then returns the first frame
 * that arrives; a write returns once the bytes are flushed.
 */
using System;
using System.IO;
using System.IO.Ports;
using DalriZo.Utilities;

namespace DalriZo.Common.TelleNo.Communication
{
    public class SerialPrinterComm : IPrinterComm, IDisposable
    {
        private readonly SerialPort _serialPort;
        /// <summary>
        /// Set only by the port-name constructors; Dispose closes and disposes the port only when
        /// this is true.
        /// </summary>
        private readonly bool _ownsPort;

        // With an existing port the caller's collector; otherwise one fed by this port
        public SerialResponseCollector SerialCollector { get; private set; }

        // → Opens a new SerialPort of its own
        public SerialPrinterComm(string comName, int baud, Parity parity, int dataBits, StopBits stopBits)
        {
            _serialPort = new SerialPort(comName, baud, parity, dataBits, stopBits);
            CollectReplies();
            OpenIfNeeded();
            _ownsPort = true;
        }

        public SerialPrinterComm(string comName, string baud, string parity, string dataBits, string stopBits)
        {
            //Convert string values to int/enum manually
            int baudRate = int.TryParse(baud, out int b) ? b : 115200;
            // Unparseable or null values fall back to 115200, None, 8 and One. Enum names match
            // case-insensitively and numeric strings also parse, so "even" gives Parity.Even and
            // "2" gives StopBits.Two.
            Parity parityEnum = Enum.TryParse(parity, true, out Parity p) ? p : Parity.None;
            int dataBitsInt = int.TryParse(dataBits, out int d) ? d : 8;
            StopBits stopBitsEnum = Enum.TryParse(stopBits, true, out StopBits s) ? s : StopBits.One;

            _serialPort = new SerialPort(comName, baudRate, parityEnum, dataBitsInt, stopBitsEnum);
            CollectReplies();
            OpenIfNeeded();
            _ownsPort = true;
        }

        // → Uses an already-open port & listener; does NOT open anything
        public SerialPrinterComm(SerialPort existingPort, SerialResponseCollector collector)
        {
            _serialPort = existingPort ?? throw new ArgumentNullException(nameof(existingPort));
            _ownsPort = false;
            SerialCollector = collector;
        }

        /// <summary>
        /// Returns length when the port is open and 0 when it is closed; a write error or timeout
        /// escapes as an exception.
        /// </summary>
        public int SerialWrite(byte[] buffer, int length)
        {
            if (_serialPort != null && _serialPort.IsOpen)
            {
                _serialPort.Write(buffer, 0, length);
                return length;
            }
            return 0;
        }

        public byte[] SendReadCommand(byte[] cmd)
        {
            // Reset runs before the write, so it cannot clear a reply to this command that arrives
            // during the write.
            SerialCollector.Reset();

            // ——— SEND REQUEST ———
            _serialPort.Write(cmd, 0, cmd.Length);
            // wait for all bytes to go out
            _serialPort.BaseStream.Flush();

            // ——— WAIT FOR REPLY ———
            if (!SerialCollector.WaitForResponse(500))
                throw new IOException("No serial response received.");

            // This check and the missing-reply check both throw IOException, so the method never
            // returns null; frames after the first are ignored.
            var frames = SerialCollector.GetFrameArray(false, 0);
            if (frames.Length == 0 || frames[0] == null)
                throw new IOException("Invalid or empty response received.");
            return frames[0]; // just the first frame
        }

        public bool SendWriteCommand(byte[] cmd)
        {
            try
            {
                // Any exception from Write or Flush becomes false, including a closed port or a
                // write timeout; no reply is awaited.
                _serialPort.Write(cmd, 0, cmd.Length);
                _serialPort.BaseStream.Flush();
                return true;
            }
            catch
            {
                return false;
            }
            // nothing more—SerialCollector is your ACK handler
        }

        /// <summary>Non-blocking: returns immediately. Replies reach SerialCollector as they arrive.</summary>
        public bool ReadResponseData()
        {
            return true;
        }


        #region Port Opening

        // The port-name constructors hand every chunk their port receives to their own collector.
        private void CollectReplies()
        {
            SerialCollector = new SerialResponseCollector();
            _serialPort.DataReceived += (sender, e) =>
            {
                // Runs on the port's event thread, so the collector is fed from that thread rather
                // than the caller's.
                byte[] chunk = new byte[_serialPort.BytesToRead];
                _serialPort.Read(chunk, 0, chunk.Length);
                SerialCollector.OnDataReceived(chunk);
            };
        }

        private void OpenIfNeeded()
        {
            try
            {
                // A newly built port is not open here; an already-open one is closed and given 100
                // ms before reopening.
                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                    System.Threading.Thread.Sleep(100);  // can hang us up 
                }
                _serialPort.Open();
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only UnauthorizedAccessException, which Open raises when the port is held
                // elsewhere, is wrapped; other failures pass through unchanged.
                throw new IOException($"Failed to open port {_serialPort.PortName}. It may already be in use.", ex);
            }
        }

        #endregion


        public void Dispose()
        {
            if (_ownsPort && _serialPort != null)
            {
                if (_serialPort.IsOpen) _serialPort.Close();
                _serialPort.Dispose();
            }
        }
    }

}
