// Printer stand-in (see PrinterStandIn.cs): its three links.
// Network: TCP on 127.0.0.1, the print port (9100) and the configuration port (9101); replies go back
// on the connection that asked, and a connection's print data is one job.
// USB: the device side of the LibUsbDotNet stand-in, TCP on 127.0.0.1 (integers big-endian):
//   on connect                       -> VID (2) PID (2)
//   'D'                              -> MaxPacketSize0 (1) IN endpoint (1) OUT endpoint (1)
//   'W' endpoint (1) length (4) data -> length accepted (4), once the printer has handled the data
//   'R' endpoint (1) max (4) timeout ms (4)
//                                    -> length (4) data: the next queued reply, at most max bytes (the
//                                       rest stays queued); length 0 when none came within the timeout
//   One connection is one open of the device; the reply queue belongs to the printer, so a reply
//   written through one open can be read through the next, as on a real device.
// Serial: a pty linked as e.g. /dev/ttyUSB7. The stand-in holds the slave side open itself (raw), so
// the host may close it and reopen it at any baud (a pty has none) while the stand-in keeps reading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace StandIn
{
    public sealed partial class PrinterStandIn
    {
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly List<byte[]> _usbReplies = new List<byte[]>();
        private readonly Link _usb = new Link("usb");
        private readonly Link _serial = new Link("serial");
        private Timer _idle;
        private int _master = -1;
        private int _slave = -1;
        private volatile bool _stopped;

        /// <summary>Ports given as 0 are picked free by Start. A null serial link plays no serial printer.</summary>
        public PrinterStandIn(string model = "Edge+", int pid = 0x1051, string firmware = "PLUS-2-22-1",
            int networkPort = 0, int configPort = 0, int usbPort = 0, string serialLink = null)
        {
            Model = model;
            Pid = pid;
            Strings[5] = firmware;
            NetworkPort = networkPort;
            ConfigPort = configPort;
            UsbPort = usbPort;
            SerialLink = serialLink;
            Files["CONFIG.TXT"] = new List<byte>(Encoding.ASCII.GetBytes($"{model} {firmware}\r\n"));
        }

        public int NetworkPort { get; private set; }
        public int ConfigPort { get; private set; }
        public int UsbPort { get; private set; }
        public string SerialLink { get; }

        /// <summary>The loopback address the links listen on (127.0.0.1 unless set before Start).</summary>
        public IPAddress Address { get; set; } = IPAddress.Loopback;

        /// <summary>
        /// The environment variable the LibUsbDotNet stand-in reads (StandInDevices.PrinterUsbVariable,
        /// not linked here: a public type in two assemblies is ambiguous to a test that sees both).
        /// </summary>
        public const string UsbVariable = "TELLENO_USB_STANDIN";

        /// <summary>The value for UsbVariable.</summary>
        public string UsbEndpoint => $"{Address}:{UsbPort}";

        /// <summary>The endpoints ReadFileFromUSB expects of each model.</summary>
        private byte InEndpoint => (byte)(Model == "E880" || Model == "E8850" || Model == "M9000 V1" ? 0x82 : 0x81);
        private byte OutEndpoint => (byte)(Model == "Edge" || Model == "TR80" || Model.StartsWith("M9000") || Model == "E880" || Model == "E8850" ? 0x01 : 0x02);

        public void Start()
        {
            NetworkPort = Listen(NetworkPort, client => ServeNetwork(client, NetworkPort));
            ConfigPort = Listen(ConfigPort, client => ServeNetwork(client, ConfigPort));
            UsbPort = Listen(UsbPort, ServeUsb);
            if (SerialLink != null)
            {
                OpenSerial();
            }
            _idle = new Timer(_ =>
            {
                foreach (Link link in new[] { _usb, _serial })
                {
                    lock (_gate)
                    {
                        if (DateTime.Now - link.LastSeen > TimeSpan.FromSeconds(1)) Flush(link);
                    }
                }
            }, null, 250, 250);
        }

        public void Dispose()
        {
            _stopped = true;
            _idle?.Dispose();
            lock (_clients)
            {
                _listeners.ForEach(l => l.Stop());
                _clients.ForEach(c => c.Close());
            }
            if (_master >= 0)
            {
                Native.unlink(SerialLink);
                Native.close(_slave);
                Native.close(_master);
                _master = -1;
            }
        }

        private int Listen(int port, Action<TcpClient> serve)
        {
            var listener = new TcpListener(Address, port);
            listener.Start();
            _listeners.Add(listener);
            Run(() =>
            {
                while (!_stopped)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (_clients) _clients.Add(client);
                    Run(() =>
                    {
                        try
                        {
                            serve(client);
                        }
                        finally
                        {
                            client.Close();
                            lock (_clients) _clients.Remove(client);
                        }
                    });
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>A background thread; a link that goes away just ends it.</summary>
        private static void Run(Action action)
        {
            new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        private void ServeNetwork(TcpClient client, int port)
        {
            var link = new Link($"tcp:{port}");
            NetworkStream stream = client.GetStream();
            var buffer = new byte[4096];
            try
            {
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    byte[] reply = Concat(Feed(link, buffer, n).ToArray());
                    stream.Write(reply, 0, reply.Length);
                }
            }
            finally
            {
                Flush(link);
            }
        }

        private void ServeUsb(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            stream.Write(new[] { (byte)(Vid >> 8), (byte)Vid, (byte)(Pid >> 8), (byte)Pid }, 0, 4);
            int op;
            while ((op = stream.ReadByte()) >= 0)
            {
                byte[] reply;
                if (op == 'D')
                {
                    reply = new byte[] { 64, InEndpoint, OutEndpoint };
                }
                else if (op == 'W')
                {
                    byte[] head = ReadExactly(stream, 5);
                    byte[] data = ReadExactly(stream, GetInt(head, 1));
                    List<byte[]> replies = Feed(_usb, data, data.Length);
                    lock (_usbReplies)
                    {
                        _usbReplies.AddRange(replies);
                        Monitor.PulseAll(_usbReplies);
                    }
                    reply = IntBytes(data.Length);
                }
                else
                {
                    byte[] head = ReadExactly(stream, 9);
                    byte[] data = TakeUsbReply(GetInt(head, 1), GetInt(head, 5));
                    reply = Concat(IntBytes(data.Length), data);
                }
                stream.Write(reply, 0, reply.Length);
            }
        }

        /// <summary>The oldest queued USB reply, waiting up to timeout ms for one.</summary>
        private byte[] TakeUsbReply(int max, int timeout)
        {
            DateTime deadline = DateTime.Now.AddMilliseconds(timeout);
            lock (_usbReplies)
            {
                while (_usbReplies.Count == 0)
                {
                    int left = (int)(deadline - DateTime.Now).TotalMilliseconds;
                    if (left <= 0) return new byte[0];
                    Monitor.Wait(_usbReplies, left);
                }
                byte[] head = _usbReplies[0];
                _usbReplies.RemoveAt(0);
                if (head.Length > max)
                {
                    _usbReplies.Insert(0, head.Skip(max).ToArray());
                }
                return head.Take(max).ToArray();
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var bytes = new byte[count];
            for (int got = 0; got < count;)
            {
                int n = stream.Read(bytes, got, count - got);
                if (n <= 0) throw new IOException("The host closed the link.");
                got += n;
            }
            return bytes;
        }

        private static int GetInt(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }

        private static byte[] IntBytes(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private void OpenSerial()
        {
            _master = Native.posix_openpt(Native.O_RDWR | Native.O_NOCTTY);
            if (_master < 0 || Native.grantpt(_master) != 0 || Native.unlockpt(_master) != 0)
            {
                throw new IOException($"No pty (errno {Marshal.GetLastWin32Error()}).");
            }
            string slave = Marshal.PtrToStringAnsi(Native.ptsname(_master));
            _slave = Native.open(slave, Native.O_RDWR | Native.O_NOCTTY);
            var termios = new byte[256];
            Native.tcgetattr(_slave, termios);
            Native.cfmakeraw(termios);
            Native.tcsetattr(_slave, 0, termios);
            // A link left by an earlier run is replaced.
            if (Native.readlink(SerialLink, new byte[256], 256) >= 0)
            {
                Native.unlink(SerialLink);
            }
            if (Native.symlink(slave, SerialLink) != 0)
            {
                throw new IOException($"Cannot link {SerialLink} to {slave} (errno {Marshal.GetLastWin32Error()}).");
            }
            Run(ReadSerial);
        }

        private void ReadSerial()
        {
            var buffer = new byte[4096];
            var poll = new Native.PollFd { fd = _master, events = Native.POLLIN };
            while (!_stopped)
            {
                if (Native.poll(ref poll, 1, 200) <= 0) continue;
                int n = Native.read(_master, buffer, buffer.Length);
                if (n <= 0) continue;
                byte[] reply = Concat(Feed(_serial, buffer, n).ToArray());
                if (reply.Length > 0) Native.write(_master, reply, reply.Length);
            }
        }

        private static class Native
        {
            public const int O_RDWR = 2;
            public const int O_NOCTTY = 0x100;
            public const short POLLIN = 1;

            [StructLayout(LayoutKind.Sequential)]
            public struct PollFd
            {
                public int fd;
                public short events;
                public short revents;
            }

            [DllImport("libc", SetLastError = true)] public static extern int posix_openpt(int flags);
            [DllImport("libc", SetLastError = true)] public static extern int grantpt(int fd);
            [DllImport("libc", SetLastError = true)] public static extern int unlockpt(int fd);
            [DllImport("libc")] public static extern IntPtr ptsname(int fd);
            [DllImport("libc", SetLastError = true)] public static extern int open(string path, int flags);
            [DllImport("libc")] public static extern int close(int fd);
            [DllImport("libc")] public static extern int tcgetattr(int fd, byte[] termios);
            [DllImport("libc")] public static extern int tcsetattr(int fd, int when, byte[] termios);
            [DllImport("libc")] public static extern void cfmakeraw(byte[] termios);
            [DllImport("libc")] public static extern int poll(ref PollFd fds, int count, int timeout);
            [DllImport("libc")] public static extern int read(int fd, byte[] buffer, int count);
            [DllImport("libc")] public static extern int write(int fd, byte[] buffer, int count);
            [DllImport("libc", SetLastError = true)] public static extern int symlink(string target, string link);
            [DllImport("libc")] public static extern int readlink(string path, byte[] buffer, int size);
            [DllImport("libc")] public static extern int unlink(string path);
        }
    }
}
