/*
 * Checks edge cases of the printer links: a network query to an address where nothing listens, LPT
 * writes and reads through a plain file used as the port path, and the mapping of command-line
 * model names.
 */
using System.IO;
using System.Linq;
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
        public void NetworkListenerWithNoPrinterGivesAnEmptyReplyNotNull()
        {
            // Nothing listens on 127.0.0.254; callers take an empty RtnItems as a failed write.
            MainForm.NetWrkRecieve received = NetworkComm.NetworkListener("127.0.0.254", FirmwareQuery, "write", false);

            Assert.Equal(0, received.nmbItems);
            // The reply object comes back even on failure; zero items and an empty RtnItems mark
            // that failure.
            Assert.Empty(received.RtnItems);
        }

        [Fact]
        public void LptCommWritesToAndReadsFromItsPort()
        {
            // LPTPortName is static, so it is set back to null once the test is done.
            MainForm.LPTPortName = Path.GetTempFileName();
            var lpt = new LptComm();

            Assert.True(lpt.SendLptData(FirmwareQuery, LptComm.Action.Write));
            Assert.Equal(FirmwareQuery, File.ReadAllBytes(MainForm.LPTPortName));

            byte[] reply = { 0x7E, 0x72, 0x05, (byte)'P', (byte)'1', 0x00 };
            File.WriteAllBytes(MainForm.LPTPortName, reply);
            Assert.True(lpt.SendLptData(null, LptComm.Action.Read));
            // lptReceived can be longer than the reply, so only the first lptbytesRead bytes are
            // compared.
            Assert.Equal(reply, lpt.lptReceived.Take(lpt.lptbytesRead));

            File.Delete(MainForm.LPTPortName);
            MainForm.LPTPortName = null;
        }

        [Fact]
        public void CommandLineModelNamesMapToPrintersAndTheirLinks()
        {
            Assert.Equal("Edge+", CommModelRegistry.NormalizeModelName("edgep"));
            // The command-line spelling need not match case or punctuation: edgep and BOHAWS both
            // map to the display names.
            Assert.Equal("BOHA! WS", CommModelRegistry.NormalizeModelName("BOHAWS"));
            Assert.True(CommModelRegistry.IsSupportedModel(MainForm.Comm.Network, "BOHA! WS"));
            Assert.False(CommModelRegistry.IsSupportedModel(MainForm.Comm.LPTx, "BOHA! WS"));
        }
    }
}
