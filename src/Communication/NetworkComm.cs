using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using DalriZo.Manufacturing;

namespace DalriZo.Communication
{
    /// <summary>
    /// Raw TCP link to a network printer: port 9100, or 9101 for the "BOHA! WS" model while the
    /// configuration is in use (MainForm.BohaConfig). Replies are returned whole; callers skip the
    /// 3-byte reply header themselves.
    /// </summary>
    public static class NetworkComm
    {
        private const int ConnectTimeoutMs = 2000;
        // A "read" waits this long for the reply to start; a "write" only this short, since most
        // writes get no reply.
        private const int ReadReplyTimeoutMs = 2000;
        private const int WriteReplyTimeoutMs = 250;
        // A reply ends after this much silence, as on the serial link.
        private const int QuietGapMs = 50;
        private const int ReplyBufferLength = 1024;

        private static int Port
        {
            get { return MainForm.BohaConfig && string.Equals(MainForm.Model, "boha! ws", StringComparison.OrdinalIgnoreCase) ? 9101 : 9100; }
        }

        /// <summary>
        /// Sends data and collects the reply. RtnItems is empty when the printer could not be
        /// reached, and otherwise a 1024-byte buffer of which nmbItems bytes were received (0 when
        /// no reply came in time).
        /// </summary>
        public static MainForm.NetWrkRecieve NetworkListener(string ip, byte[] data, string mode, bool verbose)
        {
            MainForm.NetWrkRecieve received = new MainForm.NetWrkRecieve { nmbItems = 0, RtnItems = new byte[0] };
            try
            {
                using (TcpClient client = Connect(ip))
                {
                    NetworkStream stream = client.GetStream();
                    stream.Write(data, 0, data.Length);
                    received.RtnItems = new byte[ReplyBufferLength];
                    client.ReceiveTimeout = mode == "read" ? ReadReplyTimeoutMs : WriteReplyTimeoutMs;
                    try
                    {
                        int n;
                        while (received.nmbItems < ReplyBufferLength
                            && (n = stream.Read(received.RtnItems, received.nmbItems, ReplyBufferLength - received.nmbItems)) > 0)
                        {
                            received.nmbItems += n;
                            client.ReceiveTimeout = QuietGapMs;
                        }
                    }
                    catch (IOException)
                    {
                        // The read timed out: the reply (if any) is complete.
                    }
                }
                if (verbose)
                {
                    OutputControl.PrintMessage($"[Network] {ip}:{Port} sent {Hex(data, data.Length)}, received {Hex(received.RtnItems, received.nmbItems)}", false);
                }
            }
            catch (Exception ex)
            {
                OutputControl.PrintMessage($"[Network] {ip}:{Port} {ex.GetBaseException().Message}", true);
            }
            return received;
        }

        /// <summary>
        /// Sends a print file; the same job as MainForm.SendTCP, whose result RtnItems is never null
        /// here.
        /// </summary>
        public static MainForm.NetWrkRecieve SendTCP(string file, string ip, int mech, int repeat)
        {
            MainForm.NetWrkRecieve received = MainForm.SendTCP(file, ip, mech, repeat);
            received.RtnItems = received.RtnItems ?? new byte[0];
            return received;
        }

        /// <summary>
        /// Sends data to an M9000 V1, which gives no reply.
        /// </summary>
        public static void M9000NetworkWriter(string ip, byte[] data)
        {
            try
            {
                using (TcpClient client = Connect(ip))
                {
                    client.GetStream().Write(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                OutputControl.PrintMessage($"[Network] {ip}:{Port} {ex.GetBaseException().Message}", true);
            }
        }

        private static TcpClient Connect(string ip)
        {
            TcpClient client = new TcpClient();
            if (!client.ConnectAsync(ip, Port).Wait(ConnectTimeoutMs))
            {
                client.Close();
                throw new TimeoutException("No connection within " + ConnectTimeoutMs + " ms.");
            }
            return client;
        }

        private static string Hex(byte[] bytes, int count)
        {
            return string.Join(" ", bytes.Take(count).Select(b => b.ToString("X2")));
        }
    }
}
