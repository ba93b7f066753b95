// Stand-in support: the one description of the devices the stand-ins play, shared (linked as
// source) by the stubs that must agree on them (the WMI and LibUsbDotNet replacements).
using System;
using System.Net.Sockets;

namespace StandIn
{
    internal static class StandInDevices
    {
        /// <summary>
        /// "host:port" of the printer stand-in's USB link; unset means no printer on USB.
        /// </summary>
        public const string PrinterUsbVariable = "TELLENO_USB_STANDIN";

        /// <summary>USB-PD docking board played by the native Windows-API stand-in.</summary>
        public const int DockingBoardVid = 0x0613;
        public const int DockingBoardPid = 0x9909;
        public const string DockingBoardInterfaceGuid = "{88bae032-5a81-49f0-bc3d-a4ff138216d6}";

        /// <summary>
        /// Opens the printer stand-in's USB link. On connect the stand-in sends its identity:
        /// VID and PID, two bytes each, big-endian. Returns null when no stand-in is set or reached.
        /// </summary>
        public static TcpClient ConnectPrinter(out int vid, out int pid)
        {
            vid = pid = 0;
            string endpoint = Environment.GetEnvironmentVariable(PrinterUsbVariable);
            if (string.IsNullOrEmpty(endpoint))
            {
                return null;
            }
            try
            {
                string[] parts = endpoint.Split(':');
                var client = new TcpClient(parts[0], int.Parse(parts[1]));
                var hello = new byte[4];
                int got = 0;
                while (got < 4)
                {
                    int n = client.GetStream().Read(hello, got, 4 - got);
                    if (n <= 0) throw new SocketException();
                    got += n;
                }
                vid = (hello[0] << 8) | hello[1];
                pid = (hello[2] << 8) | hello[3];
                return client;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
