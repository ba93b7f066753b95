// Stand-in for LibUsbDotNet (not served by the package registry): only what TelleNo calls.
// The device is the printer stand-in (stubs/PrinterStandIn), reached over TCP loopback at the
// endpoint named by StandInDevices.PrinterUsbVariable. One TCP connection is one open device.
//
// Loopback framing (integers big-endian):
//   on connect, stand-in -> host: VID (2) PID (2)                       (StandInDevices.ConnectPrinter)
//   host 'D'                              -> MaxPacketSize0 (1) IN endpoint (1) OUT endpoint (1)
//   host 'W' endpoint (1) length (4) data -> length accepted (4), sent once the device has taken the data
//   host 'R' endpoint (1) max (4) timeout ms (4)
//                                         -> length (4) data; length 0 when nothing came within the timeout
// A read returns at most one reply of the device (one bulk transfer); what does not fit in max stays
// for the next read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using LibUsbDotNet.Info;
using LibUsbDotNet.Main;
using StandIn;

namespace LibUsbDotNet
{
    /// <summary>A "whole" device (as libusb gives on Linux), so callers select configuration and interface.</summary>
    public interface IUsbDevice
    {
        bool SetConfiguration(byte config);
        bool ClaimInterface(int interfaceID);
        bool ReleaseInterface(int interfaceID);
    }

    public class UsbDevice : IUsbDevice
    {
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;

        public static string LastErrorString { get; internal set; } = string.Empty;

        public UsbDeviceInfo Info { get; }

        /// <summary>Configuration 1 with interface 0 holding the stand-in's IN and OUT bulk endpoints.</summary>
        public List<UsbConfigInfo> Configs { get; }

        public bool IsOpen => _client.Connected;

        private UsbDevice(TcpClient client, int vid, int pid)
        {
            _client = client;
            _stream = client.GetStream();
            Send(new byte[] { (byte)'D' });
            byte[] descriptor = Receive(3);
            Info = new UsbDeviceInfo(vid, pid, descriptor[0]);
            Configs = new List<UsbConfigInfo> { new UsbConfigInfo(descriptor[1], descriptor[2]) };
        }

        /// <summary>
        /// The stand-in printer when it is listening and its VID and PID match the finder; null
        /// otherwise, as when no such device is plugged in.
        /// </summary>
        public static UsbDevice OpenUsbDevice(UsbDeviceFinder finder)
        {
            TcpClient client = StandInDevices.ConnectPrinter(out int vid, out int pid);
            if (client == null || vid != finder.Vid || pid != finder.Pid)
            {
                client?.Close();
                LastErrorString = $"No USB device with VID=0x{finder.Vid:X4} PID=0x{finder.Pid:X4}.";
                return null;
            }
            try
            {
                return new UsbDevice(client, vid, pid);
            }
            catch (IOException ex)
            {
                client.Close();
                LastErrorString = ex.Message;
                return null;
            }
        }

        /// <summary>Nothing global is held: each device owns only its connection.</summary>
        public static void Exit()
        {
        }

        public bool Close()
        {
            _client.Close();
            return true;
        }

        public bool SetConfiguration(byte config)
        {
            return config == 1;
        }

        public bool ClaimInterface(int interfaceID)
        {
            return interfaceID == 0;
        }

        public bool ReleaseInterface(int interfaceID)
        {
            return interfaceID == 0;
        }

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID)
        {
            return new UsbEndpointReader(this, (byte)readEndpointID);
        }

        public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID writeEndpointID)
        {
            return new UsbEndpointWriter(this, (byte)writeEndpointID);
        }

        /// <summary>One framed exchange; a broken or silent link gives an error code, not an exception.</summary>
        internal ErrorCode Transfer(byte[] request, int timeout, Func<ErrorCode> readReply)
        {
            try
            {
                _client.ReceiveTimeout = timeout + 2000;
                _client.SendTimeout = timeout;
                Send(request);
                return readReply();
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
                LastErrorString = ex.Message;
                return ErrorCode.IoSyncFailed;
            }
        }

        internal void Send(byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
        }

        internal byte[] Receive(int count)
        {
            var bytes = new byte[count];
            for (int got = 0; got < count;)
            {
                int n = _stream.Read(bytes, got, count - got);
                if (n <= 0) throw new IOException("The USB device went away.");
                got += n;
            }
            return bytes;
        }

        internal static byte[] Frame(byte op, byte endpoint, params int[] numbers)
        {
            var frame = new byte[2 + 4 * numbers.Length];
            frame[0] = op;
            frame[1] = endpoint;
            for (int i = 0; i < numbers.Length; i++)
            {
                PutInt(frame, 2 + 4 * i, numbers[i]);
            }
            return frame;
        }

        internal static void PutInt(byte[] bytes, int offset, int value)
        {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }

        internal static int GetInt(byte[] bytes)
        {
            return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
        }
    }

    public class UsbEndpointReader
    {
        private readonly UsbDevice _device;
        private readonly byte _endpoint;

        internal UsbEndpointReader(UsbDevice device, byte endpoint)
        {
            _device = device;
            _endpoint = endpoint;
        }

        public ErrorCode Read(byte[] buffer, int timeout, out int transferLength)
        {
            return Read(buffer, 0, buffer.Length, timeout, out transferLength);
        }

        /// <summary>Waits up to timeout ms for the device's next reply; IoTimedOut with 0 bytes when none came.</summary>
        public ErrorCode Read(byte[] buffer, int offset, int count, int timeout, out int transferLength)
        {
            int length = 0;
            ErrorCode ec = _device.Transfer(UsbDevice.Frame((byte)'R', _endpoint, count, timeout), timeout, () =>
            {
                length = UsbDevice.GetInt(_device.Receive(4));
                Array.Copy(_device.Receive(length), 0, buffer, offset, length);
                return length > 0 ? ErrorCode.None : ErrorCode.IoTimedOut;
            });
            transferLength = length;
            return ec;
        }
    }

    public class UsbEndpointWriter
    {
        private readonly UsbDevice _device;
        private readonly byte _endpoint;

        internal UsbEndpointWriter(UsbDevice device, byte endpoint)
        {
            _device = device;
            _endpoint = endpoint;
        }

        public ErrorCode Write(byte[] buffer, int timeout, out int transferLength)
        {
            byte[] frame = UsbDevice.Frame((byte)'W', _endpoint, buffer.Length);
            Array.Resize(ref frame, frame.Length + buffer.Length);
            buffer.CopyTo(frame, frame.Length - buffer.Length);
            int length = 0;
            ErrorCode ec = _device.Transfer(frame, timeout, () =>
            {
                length = UsbDevice.GetInt(_device.Receive(4));
                return ErrorCode.None;
            });
            transferLength = length;
            return ec;
        }
    }
}
