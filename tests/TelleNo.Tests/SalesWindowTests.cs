/*
 * Tests the sales-side status decoders and the Sales window's firmware, status and print tabs.
 * StatusDecoderTests feeds raw status replies to the decoder of each model. SalesWindowTests
 * builds a fresh settings file and a SalesFirmwareDownloadForm for each test. It installs a
 * WindowsFormsSynchronizationContext so the window's awaits resume on the test thread, and hands
 * in port lists through RequestPrinterPorts and SetEndpoints. The tests pump messages with Until
 * rather than block that thread, and Dispose restores the thread's earlier context.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DalriZo;
using DalriZo.Configuration;
using DalriZo.Forms.Sales;
using DalriZo.RBAC_PV.PrintingValidation.Models;
using DalriZo.RBAC_PV.PrintingValidation.Services;
using DalriZo.User_Controls;
using DalriZo.Utilities;
using DalriZo.Workstation;
using StandIn;
using Xunit;

namespace TelleNo.Tests
{
    public class StatusDecoderTests
    {
        [Fact]
        public void StatusDecodersReadReadyAndFaultReplies()
        {
            foreach (string model in new[] { "E950", "EDGE", "PLUS" })
            {
                // All three model decoders must agree on every reply below.
                StatusDto Decode(params byte[] reply) => StatusDecoders.For(model).Decode(reply);

                // Ready needs a reply with no fault: paper out, cover open and jam each clear it.
                Assert.True(Decode(0x1D, 0x79, 0x03, 0x04).Ready);
                StatusDto paperOut = Decode(0x1D, 0x79, 0x21, 0x00);
                Assert.True(paperOut.PaperOut == true && !paperOut.Ready);
                StatusDto cover = Decode(0x1D, 0x79, 0x09, 0x04);
                Assert.True(cover.CoverOpen == true && !cover.Ready);
                StatusDto jam = Decode(0x1D, 0x79, 0x01, 0x84);
                Assert.True(jam.PaperJam == true && !jam.Ready);
                // Chassis open is reported but does not stop printing.
                Assert.True(Decode(0x1D, 0x79, 0x11, 0x04).Ready);

                // A single byte still decodes, but the jam flag is then null rather than false.
                StatusDto oneByte = Decode(0x01);
                Assert.True(oneByte.Ready);
                Assert.Null(oneByte.PaperJam);
                Assert.False(Decode(0x21).Ready);
                Assert.False(Decode(0x09).Ready);
                Assert.False(Decode(0x01, 0x80).Ready);
            }
        }
    }

    /// <summary>
    /// The Sales window (Xvfb). The tests hand its port lists in where the window's WMI code would:
    /// the print-validation port is a known printer's caption naming the printer stand-in's pty, linked
    /// as COMn in the current directory, where Mono opens that port (under the pty shim: see TelleNo.Tests.csproj).
    /// </summary>
    public class SalesWindowTests : IDisposable
    {
        /// <summary>
        /// The same object as MainForm.Config and the workstation config, so settings changed in a
        /// test reach the window.
        /// </summary>
        private readonly ConfigurationTelleNo _config;
        private readonly SalesFirmwareDownloadForm _form;
        /// <summary>
        /// The context this thread had before the test; Dispose puts it back so the Forms context
        /// set here does not outlive the test.
        /// </summary>
        private readonly SynchronizationContext _testContext = SynchronizationContext.Current;
        /// <summary>
        /// Read each time the window asks for ports, so changing it and calling RefreshPrinterPorts
        /// hands the window a new port list.
        /// </summary>
        private string _port;

        public SalesWindowTests()
        {
            ServiceManager.Initialize();
            ConfigurationTelleNo.Initialize();
            // Deleting the file between the two Initialize calls makes each test start from
            // default settings.
            File.Delete(ConfigurationTelleNo.SettingsFile);
            ConfigurationTelleNo.Initialize();
            _config = MainForm.Config = WorkstationTelleNo.Instance.Config;
            _config.ShowPrinterStatusDetails = true;
            // As under Application.Run: the window's awaits come back to its own thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            _form = new SalesFirmwareDownloadForm();
            // The print-validation port list, where the window's WMI lookup would give it.
            Find<PrintValidationControl>("printValidationControl1").RequestPrinterPorts = () => new[] { _port };
            _form.Show();
        }

        public void Dispose()
        {
            _form.Dispose();
            SynchronizationContext.SetSynchronizationContext(_testContext);
        }

        private T Find<T>(string name) where T : Control => TestWindow.Control<T>(_form, name);

        /// <summary>
        /// Runs the window's message loop until the condition holds (at most 10 s), resting between
        /// turns: Mono restarts a serial read's timeout whenever a collection interrupts it, and a
        /// busy loop here collects so often that the window's 50 ms status reads would never end.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // The condition is checked once more after the loop, so a timeout fails the test
            // instead of returning quietly.
            Assert.True(condition());
        }

        private static PrinterStandIn StartSerialPrinter()
        {
            // A random COM name for each printer keeps the serial links of separate tests apart.
            // PID 0x6001 is the same one that appears in the port caption.
            return TestPrinter.Start("M950", 0x6001, "E950-1-00", "COM" + new Random().Next(100000));
        }

        /// <summary>The print-validation tab with the stand-in's port and the 950 model, confirmed.</summary>
        private PrintValidationControl OpenPrintValidation(PrinterStandIn printer)
        {
            // The caption's last brackets name the printer's serial link, and its 0613:6001 pair
            // carries the printer's PID.
            _port = "M950 (0613:6001) — USB Serial Port (" + printer.SerialLink + ")";
            Find<TabControl>("SalesTabControl").SelectedIndex = 1;
            var pv = Find<PrintValidationControl>("printValidationControl1");
            // The new port may not be the selected one after the first refresh, so the refresh is
            // repeated until it is.
            Until(() =>
            {
                pv.RefreshPrinterPorts();
                return pv.SelectedPortCaption == _port;
            });
            pv.SetPrinterModel("Epic 950");
            Find<CheckBox>("UserConfirmCheckBox").Checked = true;
            return pv;
        }

        [Fact]
        public void FirmwareFileMustFitTheSelectedPrintersNameTokens()
        {
            var downloader = Find<FirmwareDownloaderControl>("firmwareDownloaderControl1");
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            string fits = Path.Combine(directory, "E950-1-01.cbt");
            string other = Path.Combine(directory, "PLUS-2-23-0.cbt");
            File.WriteAllBytes(fits, new byte[16]);
            File.WriteAllBytes(other, new byte[16]);

            // The endpoint the window builds from the WMI entry of a 950 on COM5.
            downloader.SetEndpoints(new[]
            {
                new FirmwareDownloaderControl.EndpointItem
                {
                    // Model E950 on COM5 brings in the 950 naming rules: E950-1-01 starts with
                    // E950 and fits, while PLUS-2-23-0 does not.
                    Text = "E950 (0613:6001) — USB Serial Port (COM5)", Value = @"USB\VID_0613&PID_6001\1",
                    Model = "E950", ComPortName = "COM5", Vid = "0613", Pid = "6001"
                }
            });
            Find<ComboBox>("cmbEndpoint").SelectedIndex = 0;

            downloader.FirmwarePath = fits;
            Assert.True(downloader.AcceptBtn.Enabled);

            downloader.FirmwarePath = other;
            // Pending messages are pumped before checking that the file that does not fit disables
            // Accept and logs the expected name prefixes.
            Application.DoEvents();
            Assert.False(downloader.AcceptBtn.Enabled);
            Assert.Contains("Selected file does not match expected naming for M950. Expected: Starts with: E950, IUU, IUN, V, S, U, W, H. Selected: PLUS-2-23-0.cbt",
                Find<RichTextBox>("txtStatus").Text);
            Directory.Delete(directory, true);
        }

        [Fact]
        public void GetStatusShowsReadyThenTheFaultThePrinterReports()
        {
            using (PrinterStandIn printer = StartSerialPrinter())
            {
                OpenPrintValidation(printer);
                var status = Find<Label>("StatusLabel");
                var log = Find<RichTextBox>("DataLogRichTextBox");

                Find<Button>("GetStatusButton").PerformClick();
                Until(() => status.Text == "Printer Ready");
                // The log records the raw reply from the serial link, 1D 79 03 04 for a ready
                // printer.
                Assert.Contains("RX[E950] ← " + printer.SerialLink + ": 1D 79 03 04", log.Text);

                // Change alters the printer's state; the next status request has to report it as
                // offline with its fault.
                printer.Change(p => p.Fault = Fault.PaperOut);
                // The second click waits until the button is enabled again after the first
                // request.
                Until(() => Find<Button>("GetStatusButton").Enabled);
                Find<Button>("GetStatusButton").PerformClick();
                Until(() => status.Text == "Printer Offline");
                Until(() => log.Text.Contains("Status: Offline | Paper Out"));
            }
        }

        [Fact]
        public void GetStatusIsDroppedWhenTheRefreshedPortListSelectsAnotherPort()
        {
            using (PrinterStandIn printer = StartSerialPrinter())
            {
                PrintValidationControl pv = OpenPrintValidation(printer);
                Find<Button>("GetStatusButton").PerformClick();
                Until(() => Find<Label>("StatusLabel").Text == "Printer Ready");

                // The printer is unplugged; the refresh selects the port that is left.
                _port = "COM3 (0403:6001) — USB Serial Port (COM3)";
                pv.RefreshPrinterPorts();
                Until(() => pv.SelectedPortCaption == _port);
                // A status read for the old port must not land after the switch, so the label
                // shows Printer Offline for the new selection.
                Assert.Equal("Printer Offline", Find<Label>("StatusLabel").Text);
            }
        }

        [Fact]
        public void AutoPollReadsTheStatusWithoutAClickUntilTheWindowCloses()
        {
            _config.PvStatusAutoPollEnabled = true;
            using (PrinterStandIn printer = StartSerialPrinter())
            {
                OpenPrintValidation(printer);

                // With auto-poll on, the manual button stays disabled and Ready arrives without a
                // click.
                Assert.False(Find<Button>("GetStatusButton").Enabled);
                Until(() => Find<Label>("StatusLabel").Text == "Printer Ready");

                int queries = 0;
                // Every logged exchange counts as a query. Interlocked is used because the
                // callback may run on the printer's own thread.
                printer.Log = line => Interlocked.Increment(ref queries);
                _form.Close();
                // Messages are pumped for 2.5 s after Close; any poll still running would log a
                // query in that time.
                for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 2500; Thread.Sleep(10))
                {
                    Application.DoEvents();
                }
                Assert.Equal(0, queries);
            }
        }

        [Fact]
        public void PrintFileSendsEachCopyToThePort()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".prn");
            byte[] ticket = Encoding.ASCII.GetBytes("TEST TICKET\r\nLINE 2\r\n");
            File.WriteAllBytes(file, ticket);
            using (PrinterStandIn printer = StartSerialPrinter())
            {
                PrintValidationControl pv = OpenPrintValidation(printer);
                Find<Button>("GetStatusButton").PerformClick();
                Until(() => Find<Label>("StatusLabel").Text == "Printer Ready");
                pv.FileNameText = file;
                // Two copies of the 21-byte ticket mean the printer must receive 42 bytes in all.
                pv.CopiesToPrint = 2;

                Find<Button>("PrintFileButton").PerformClick();
                Until(() => Find<RichTextBox>("DataLogRichTextBox").Text.Contains("Completed sending 2 of 2 copies."));
                // A print job ends after 1 s of silence.
                Until(() =>
                {
                    int printed = 0;
                    // PrintJobs is read inside Change and summed over all jobs, since the copies
                    // may land in one job or in two.
                    printer.Change(p => printed = p.PrintJobs.Sum());
                    return printed == 2 * ticket.Length;
                });
            }
            File.Delete(file);
        }
    }
}
