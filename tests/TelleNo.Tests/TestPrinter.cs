using System;
using System.Net;
using StandIn;

namespace TelleNo.Tests
{
    internal static class TestPrinter
    {
        /// <summary>
        /// The printer stand-in, started on the network port TelleNo uses at a random loopback
        /// address of its own, so that other printers on this machine do not matter.
        /// </summary>
        public static PrinterStandIn Start(string model = "Edge+", int pid = 0x1051, string firmware = "PLUS-2-22-1", string serialLink = null)
        {
            var random = new Random();
            var printer = new PrinterStandIn(model, pid, firmware, networkPort: 9100, serialLink: serialLink)
            {
                Address = new IPAddress(new byte[] { 127, (byte)random.Next(1, 255), (byte)random.Next(1, 255), (byte)random.Next(2, 255) }),
                Log = null
            };
            printer.Start();
            return printer;
        }
    }
}
