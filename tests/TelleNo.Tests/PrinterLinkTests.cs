using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DalriZo;
using DalriZo.Communication;
using DalriZo.Manufacturing;
using Xunit;

namespace TelleNo.Tests
{
    public class PrinterLinkTests
    {
        private static readonly byte[] FirmwareQuery = { 0x1B, 0x7E, 0x72, 0x05 };

        [Fact]
        public async Task NetworkListenerReturnsThePrintersWholeReply()
        {
            // Plays the printer on the port NetworkComm uses (on an address of its own, so that a
            // printer stand-in on 127.0.0.1 does not matter): the reply carries the 3-byte header.
            var printer = new TcpListener(IPAddress.Parse("127.0.0.3"), 9100);
            printer.Start();
            Task<byte[]> served = Task.Run(() =>
            {
                using (TcpClient client = printer.AcceptTcpClient())
                {
                    var command = new byte[4];
                    client.GetStream().Read(command, 0, command.Length);
                    byte[] reply = { 0x7E, 0x72, 0x05, (byte)'P', (byte)'1', 0x00 };
                    client.GetStream().Write(reply, 0, reply.Length);
                    return command;
                }
            });

            MainForm.NetWrkRecieve received = NetworkComm.NetworkListener("127.0.0.3", FirmwareQuery, "read", false);
            printer.Stop();

            Assert.Equal(FirmwareQuery, await served);
            Assert.Equal(new byte[] { 0x7E, 0x72, 0x05, (byte)'P', (byte)'1', 0x00 }, received.RtnItems.Take(received.nmbItems));
        }

        [Fact]
        public void NetworkListenerWithNoPrinterGivesAnEmptyReply()
        {
            // Nothing listens on 127.0.0.2; callers take an empty RtnItems as a failed write.
            MainForm.NetWrkRecieve received = NetworkComm.NetworkListener("127.0.0.2", FirmwareQuery, "write", false);

            Assert.Equal(0, received.nmbItems);
            Assert.Empty(received.RtnItems);
        }

        [Fact]
        public void LptCommWritesToAndReadsFromItsPort()
        {
            MainForm.LPTPortName = Path.GetTempFileName();
            var lpt = new LptComm();

            Assert.True(lpt.SendLptData(FirmwareQuery, LptComm.Action.Write));
            Assert.Equal(FirmwareQuery, File.ReadAllBytes(MainForm.LPTPortName));

            byte[] reply = { 0x7E, 0x72, 0x05, (byte)'P', (byte)'1', 0x00 };
            File.WriteAllBytes(MainForm.LPTPortName, reply);
            Assert.True(lpt.SendLptData(null, LptComm.Action.Read));
            Assert.Equal(reply, lpt.lptReceived.Take(lpt.lptbytesRead));

            File.Delete(MainForm.LPTPortName);
            MainForm.LPTPortName = null;
        }

        [Fact]
        public void CommandLineModelNamesMapToPrintersAndTheirLinks()
        {
            Assert.Equal("Edge+", CommModelRegistry.NormalizeModelName("edgep"));
            Assert.Equal("BOHA! WS", CommModelRegistry.NormalizeModelName("BOHAWS"));
            Assert.True(CommModelRegistry.IsSupportedModel(MainForm.Comm.Network, "BOHA! WS"));
            Assert.False(CommModelRegistry.IsSupportedModel(MainForm.Comm.LPTx, "BOHA! WS"));
        }
    }
}
