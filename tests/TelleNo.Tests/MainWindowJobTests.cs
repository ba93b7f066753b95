using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalriZo;
using DalriZo.Common;
using DalriZo.Configuration;
using DalriZo.Security;
using DalriZo.Utilities;
using DalriZo.Workstation;
using StandIn;
using Xunit;
using static TelleNo.Tests.TestWindow;

namespace TelleNo.Tests
{
    /// <summary>
    /// The main window's jobs, each through the handler its button calls (the window is shown
    /// only where Load is part of the job), against the printer stand-in at a loopback address of
    /// its own or the docking board stand-in.
    /// </summary>
    public class MainWindowJobTests : IDisposable
    {
        private PrinterStandIn _printer;
        private MainForm _window;

        private void StartPrinter(string model = "Edge+", int pid = 0x1051)
        {
            _printer = TestPrinter.Start(model, pid);
            Environment.SetEnvironmentVariable(PrinterStandIn.UsbVariable, _printer.UsbEndpoint);
            MainForm.pid = pid;
            MainForm.Model = model;
            MainForm.ComMenuItmChk = MainForm.Comm.USB;
        }

        /// <summary>The main window of a user with a role (all tabs), on the USB link or another.</summary>
        private void OpenMainWindow(string link = "UsbToolStripMenuItem")
        {
            ServiceManager.Initialize();
            ConfigurationTelleNo.Initialize();
            var config = WorkstationTelleNo.Instance.Config;
            config.WelcomeMessageShown = true;
            config.UserRoles.Add(new UserRole("Engineering", "secret"));
            config.LastLoggedRole = "Engineering";
            config.Save();
            _window = new MainForm();
            ((ToolStripMenuItem)typeof(MainForm).GetField(link, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_window)).Checked = true;
        }

        public void Dispose()
        {
            _window?.Dispose();
            _printer?.Dispose();
            Environment.SetEnvironmentVariable(PrinterStandIn.UsbVariable, null);
            File.Delete(ConfigurationTelleNo.SettingsFile);
        }

        private T Control<T>(string name) where T : Control => TestWindow.Control<T>(_window, name);

        private void Click(string button, Func<bool> done = null) => TestWindow.Click(_window, button, done);

        [Fact]
        public void DmoFileIsConvertedAndSentAsPrintData()
        {
            StartPrinter();
            OpenMainWindow();
            string dmo = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".dmo");
            File.WriteAllText(dmo, "DEMO TICKET\r\n");

            AnswerFileDialog(dmo);
            Click("SelectPRN");
            Click("SendPrnButton", () => _printer.PrintJobs.Count > 0);
            // A DMO path typed into the box is the one converted and sent.
            File.WriteAllText(dmo + "2.dmo", "SECOND DEMO TICKET\r\n");
            Control<TextBox>("SelectFileTextBox").Text = dmo + "2.dmo";
            Click("SendPrnButton", () => _printer.PrintJobs.Count > 1);

            Assert.Equal(new[] { 13, 20 }, _printer.PrintJobs);
            File.Delete(dmo);
            File.Delete(dmo + "2.dmo");
        }

        [Fact]
        public void DmoSendOverTheNetworkGoesToTheCheckedMechanism()
        {
            StartPrinter();
            OpenMainWindow("NetworkToolStripMenuItem");
            var received = new StringBuilder();
            _printer.Log = line => received.AppendLine(line);
            MainForm.IPAddrText = _printer.Address.ToString();
            string dmo = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".dmo");
            // The status query at the end gets a reply, so the send ends without waiting it out.
            File.WriteAllBytes(dmo, Encoding.ASCII.GetBytes("DEMO TICKET\r\n").Concat(new byte[] { 0x1D, 0x79 }).ToArray());
            Control<RadioButton>("RightMechRadioButton").Checked = true;

            AnswerFileDialog(dmo);
            Click("SelectPRN");
            // No button calls this handler: it is called as a click would, twice.
            Assert.Empty(MessageBoxes(() =>
            {
                for (int sends = 1; sends <= 2; sends++)
                {
                    typeof(MainForm).GetMethod("SendDMOBut_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_window, new object[] { null, EventArgs.Empty });
                    for (DateTime end = DateTime.Now.AddSeconds(10); _printer.PrintJobs.Count < sends && DateTime.Now < end; Thread.Sleep(20)) Application.DoEvents();
                }
            }));

            Assert.Contains("select right mechanism", received.ToString());
            Assert.Equal(new[] { 13, 13 }, _printer.PrintJobs);
            File.Delete(dmo);
        }

        [Fact]
        public void NetworkPrintSendsThePreambleAndThenTheFile()
        {
            StartPrinter();
            OpenMainWindow("NetworkToolStripMenuItem");
            var received = new StringBuilder();
            _printer.Log = line => received.AppendLine(line);
            MainForm.IPAddrText = _printer.Address.ToString();
            string prn = Path.GetTempFileName();
            File.WriteAllBytes(prn, Encoding.ASCII.GetBytes("TICKET\r\n").Concat(new byte[] { 0x1D, 0x79 }).ToArray());

            Control<TextBox>("SelectFileTextBox").Text = prn;
            Click("SendPrnButton", () => _printer.PrintJobs.Count > 0);

            Assert.Matches(@"print preamble[\s\S]*repeat count 1[\s\S]*select left mechanism", received.ToString());
            Assert.Equal(new[] { 8 }, _printer.PrintJobs);
            File.Delete(prn);
        }

        [Fact]
        public void CommandIsSentAsParsedAndAnEmptyOneAsLineEnd()
        {
            StartPrinter();
            OpenMainWindow();
            var output = Control<TextBox>("MainRespTextBox");

            Control<TextBox>("CommandTextBox").Text = "[ESC]~r<5>";
            Click("CommandButton", () => output.Text.Contains("00h"));
            Assert.Contains("1Bh   7Eh   72h   05h", output.Text.Replace("\t", " "));
            Assert.Contains("50h   4Ch   55h   53h", output.Text);

            Control<TextBox>("CommandTextBox").Text = string.Empty;
            Click("CommandButton", () => _printer.PrintJobs.Count > 0);
            Assert.Equal(new[] { 2 }, _printer.PrintJobs);
        }

        [Fact]
        public void PrinterInfoShowsFirmwareBootloaderAndFlashId()
        {
            StartPrinter();
            OpenMainWindow();
            Click("GetPrinterInfoButton", () => Control<TextBox>("FlashIdTextBox").Text.Length == 3);

            Assert.Equal("PLUS-2-22-1", Control<TextBox>("FirmwareRevTextBox").Text);
            Assert.Equal("BOOT-1.04", Control<TextBox>("BootLoaderTextBox").Text);
            Assert.Equal("\u00EF@\u0016", Control<TextBox>("FlashIdTextBox").Text);
        }

        [Fact]
        public void PrinterInfoOverTheParallelPortShowsTheReplyAlone()
        {
            OpenMainWindow("lPTxToolStripMenuItem");
            // The port is a file: each query overwrites its first two bytes and reads the rest,
            // the firmware revision and then the shorter bootloader revision.
            string port = MainForm.LPTPortName = Path.GetTempFileName();
            File.WriteAllText(port, "..PLUS-2-22-1");
            Click("GetPrinterInfoButton", () =>
            {
                if (Control<TextBox>("FirmwareRevTextBox").Text.Length > 0) File.WriteAllText(port, "..BOOT-1.04");
                return Control<TextBox>("FlashIdTextBox").Text.Length > 0;
            });

            Assert.Equal("PLUS-2-22-1", Control<TextBox>("FirmwareRevTextBox").Text);
            Assert.Equal("BOOT-1.04", Control<TextBox>("BootLoaderTextBox").Text);
            File.Delete(port);
            MainForm.LPTPortName = null;
        }

        [Fact]
        public void FirmwareDownloadSendsEveryByteOfTheFile()
        {
            StartPrinter();
            OpenMainWindow();
            string image = Path.GetTempFileName();
            File.WriteAllBytes(image, Enumerable.Range(0, 5000).Select(i => (byte)(0x20 + i % 0x5F)).ToArray());

            AnswerFileDialog(image);
            Click("getFileDLbutton");
            List<string> boxes = MessageBoxes(() => Click("DownloadButton", () => Control<Button>("DownloadButton").Enabled));

            Assert.Equal(new[] { "firmware download" }, boxes);
            // The stand-in takes the bytes before a Reset as the image.
            Assert.Equal(5000, _printer.FlashBytes);
            File.Delete(image);
        }

        [Fact]
        public void FirmwareDownloadRefusesAMissingFileAndStopsWhenAborted()
        {
            StartPrinter();
            OpenMainWindow();
            string image = Path.GetTempFileName();
            // 200 USB writes: the download is still going when Abort is clicked.
            File.WriteAllBytes(image, Enumerable.Repeat((byte)0x41, 400000).ToArray());
            Func<bool> done = () => Control<Button>("DownloadButton").Enabled;

            AnswerFileDialog(image);
            Click("getFileDLbutton");
            List<string> boxes = MessageBoxes(() =>
            {
                Click("DownloadButton");
                Click("AbortDownloadButton", done);
                File.Delete(image);
                Click("DownloadButton", done);
            });

            Assert.Equal(new[] { "Firmware Downloader", "Firmware Downloader" }, boxes);
            Assert.Equal(0, _printer.FlashBytes);
        }

        [Fact]
        public void RtcIsSetReadBackAndCalibrated()
        {
            StartPrinter("BOHA! WS_T2", 0x9900);
            OpenMainWindow();
            var output = Control<TextBox>("RtcOutputTextBox");

            Click("RTCSetbutton");
            Assert.Contains("Set RTC Successful", output.Text);
            Click("RTCGetbutton");
            Assert.Contains(DateTime.Now.ToString("dddd MMMM d yyyy"), output.Text);
            Control<TextBox>("MeasFrq").Text = "32.770";
            Click("SendCal");
            Assert.Contains("Set RTC Calibration Successful", output.Text);
            Assert.Equal(2, _printer.Calibration);
        }

        [Fact]
        public void DockingBoardIsFoundGivesItsVersionAndTakesAHexFile()
        {
            OpenMainWindow();
            WorkstationTelleNo.Instance.Config.PrinterName = "USBPD";
            // Not USB: there Load would set up the USB filter, and a later window's Load would stop
            // at a box failing to uninstall it (the test host has no "Third Party" folder).
            WorkstationTelleNo.Instance.Config.CommInterface = "Network";
            WorkstationTelleNo.Instance.Config.IPAddress = "127.0.0.1";
            string hex = Path.GetTempFileName();
            File.WriteAllLines(hex, new[] { ":0400000001020304F2", ":00000001FF" });
            var results = Control<ListBox>("LstResults");

            Assert.Empty(MessageBoxes(() =>
            {
                // Load finds the board.
                _window.Show();
                Control<TabControl>("MainTabControl").SelectedTab = Control<TabPage>("USBPD");
                // The tab reads the reply 50 ms after sending 0x83; a reply that lands later leaves
                // only "Rev", and a user clicks again.
                Func<bool> versionShown = () => Control<Label>("SwVersionLabel").Text.StartsWith("Rev 1.04");
                for (int click = 0; click < 3 && !versionShown(); click++) Click("SwVerbutton", versionShown);
                Click("EraseButton");
                AnswerFileDialog(hex);
                Click("SelectHexFileButton");
                Click("HexDownloadButton", () => results.Items.Contains("DownLoad Complete"));
                Click("BootloaderVersionButton");
                // Leaving the tab stops its polling. Transfers still under way (a read whose reply a
                // later packet overwrote waits out the board's 2 s pipe timeout) call back into the
                // window, so it has to outlive them.
                Control<TabControl>("MainTabControl").SelectedIndex = 0;
                for (DateTime end = DateTime.Now.AddSeconds(2.5); DateTime.Now < end; Thread.Sleep(20)) Application.DoEvents();
            }));

            Assert.Contains("Device is low or full speed", results.Items.Cast<string>());
            Assert.Contains("My device found (WMI):", results.Items.Cast<string>());
            Assert.StartsWith("Rev 1.04", Control<Label>("SwVersionLabel").Text);
            // Status 00 after the end: the board took every line, in order, with its checksum.
            Assert.Equal("BL Rev 01 02 \tStatus\t 00", Control<Label>("BootloaderVersionLabel").Text);
            File.Delete(hex);
        }

        [Fact]
        public void NoPrinterFailsTheUsbSendAndTheSerialDownload()
        {
            ConfigurationTelleNo.Initialize();
            Environment.SetEnvironmentVariable(PrinterStandIn.UsbVariable, null);
            string image = Path.GetTempFileName();

            Assert.False(new Print2USB().SendUsbData(new byte[] { 0x02, 0x4B }));

            // The Download button shows the exception's message.
            MainForm.ComMenuItmChk = MainForm.Comm.Serial;
            MainForm.SerialComPort = "/dev/ttyUSB-none";
            Assert.Throws<IOException>(() => new FlashProcessor("Edge+", null).FlashFirmware(image));
            MainForm.ComMenuItmChk = MainForm.Comm.USB;
            File.Delete(image);
        }

        [Fact]
        public void UsbSendWorksOnceThePrinterIsBackAndClearingStopsWhenItIsGone()
        {
            ConfigurationTelleNo.Initialize();
            Environment.SetEnvironmentVariable(PrinterStandIn.UsbVariable, null);
            MainForm.pid = 0x1051;
            var usb = new Print2USB();
            Assert.False(usb.SendUsbData(new byte[] { 0x02, 0x4B }));

            StartPrinter();
            Assert.True(usb.SendUsbData(new byte[] { 0x02, 0x4B }));
            // The reply's byte count is left from that send; the failed reads after it count none.
            _printer.Dispose();
            Assert.True(Task.Run(usb.ClearPendingUsbData).Wait(5000));
        }

        [Fact]
        public void ListedUsbDeviceIsPickedAlsoWhenItsDescriptionHasAHyphen()
        {
            StartPrinter();
            OpenMainWindow();
            MainForm.pid = 0;
            var devices = Control<ListBox>("DeviceListBox");

            Click("ListUsbDevicesButton");
            string printer = devices.Items.Cast<string>().Single(d => d.StartsWith("USB Printing Support - "));
            int hyphenated = devices.Items.Add("Thermal-Ticket " + printer);

            // The boxes of the USB filter installer, which the test host lacks, are closed.
            Assert.DoesNotContain("Manual USB Connect", MessageBoxes(() => devices.SelectedIndex = hyphenated));
            Assert.Equal(0x1051, MainForm.pid);
        }

        [Fact]
        public void ReadFileSavesWhatThePrinterHolds()
        {
            StartPrinter();
            OpenMainWindow();
            byte[] content = Enumerable.Range(0, 200).Select(i => (byte)i).ToArray();
            _printer.Change(p => p.Files["LOG.BIN"] = new List<byte>(content));
            var files = Control<ListBox>("FileslistBox");
            files.Items.Add(string.Format("{0,-30}\t{1}\r\n", "LOG.BIN", content.Length));
            files.Items.Add(string.Format("{0}\t\r\n", "LOG.BIN"));
            files.SelectedIndex = 0;
            string saved = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            AnswerFileDialog(saved);
            Click("ReadSavebutton");

            Assert.Equal(content, File.ReadAllBytes(saved));

            // A listed size below the file's: the printer sends more, and the bar stops at 100.
            files.Items[0] = string.Format("{0,-30}\t{1}\r\n", "LOG.BIN", 100);
            files.SelectedIndex = 0;
            File.Delete(saved);
            AnswerFileDialog(saved);
            Click("ReadSavebutton");
            Assert.Equal(content.Take(100), File.ReadAllBytes(saved).Take(100));

            // A file the printer no longer holds ends in a box; an entry without a size is refused
            // before the save dialog.
            files.Items[0] = string.Format("{0,-30}\t{1}\r\n", "GONE.BIN", 100);
            files.SelectedIndex = 0;
            File.Delete(saved);
            AnswerFileDialog(saved);
            List<string> boxes = MessageBoxes(() => Click("ReadSavebutton"));
            files.SelectedIndex = 1;
            boxes.AddRange(MessageBoxes(() => Click("ReadSavebutton")));
            Assert.Equal(2, boxes.Count);
            File.Delete(saved);
        }

        [Fact]
        public void ReadFileFromUsbClosesTheFileOnFailureAndThenSavesJustTheNextReply()
        {
            StartPrinter();
            MainForm.Model = "Edge";
            object reader = Activator.CreateInstance(typeof(MainForm).Assembly.GetType("DalriZo.Utilities.ReadFileFromUSB"));
            string saved = Path.GetTempFileName();
            File.WriteAllText(saved, new string('x', 100));
            bool Read(byte[] command) => (bool)reader.GetType().GetMethod("ReadFileFromUsb").Invoke(reader, new object[] { command, 0, saved });

            // An empty command fails after the file is opened.
            Assert.Single(MessageBoxes(() => Assert.False(Read(new byte[0]))));
            Assert.Equal(100, File.ReadAllBytes(saved).Length);

            Assert.True(Read(new byte[] { 0x1B, 0x7E, 0x72, 0x05 }));
            Assert.Equal(Encoding.ASCII.GetBytes("~r\u0005PLUS-2-22-1\0"), File.ReadAllBytes(saved));
            File.Delete(saved);
        }
    }
}
