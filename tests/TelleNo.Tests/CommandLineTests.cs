using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using StandIn;
using Xunit;

namespace TelleNo.Tests
{
    /// <summary>
    /// Runs the built TelleNo.exe with command-line arguments, as a user does (CommandLineHandler
    /// ends the process with Environment.Exit), against the printer stand-in in this process.
    /// </summary>
    public class CommandLineTests
    {
        /// <summary>
        /// The src build output, which holds "Third Party" (the USB filter installer the USB link
        /// starts); its settings file is replaced for a run and put back afterwards.
        /// </summary>
        private static readonly string Exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src", "bin",
            Path.GetFileName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar))), "net48", "TelleNo.exe"));

        /// <summary>
        /// One finished run: the process exit code and the full text TelleNo wrote to standard
        /// output and to standard error.
        /// </summary>
        private sealed class Result
        {
            public int ExitCode;
            public string Out;
            public string Error;
        }

        /// <summary>
        /// One run with these settings (the welcome box already shown, as it blocks a first start).
        /// </summary>
        private static Result Run(PrinterStandIn printer, bool sales, params string[] args)
        {
            // The settings sit under Config/Settings in the exe's folder; saved is null when no
            // file was there, so the finally block deletes the file instead of writing it back.
            string settings = Path.Combine(Path.GetDirectoryName(Exe), "Config", "Settings", "ConfigurationTelleNo.xml");
            string saved = File.Exists(settings) ? File.ReadAllText(settings) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(settings));
            // Only three members are written; with no printer, printer?.Address is null and the
            // IPAddress element is left empty, and sales sets ForceSalesPreview to true.
            File.WriteAllText(settings, "<ConfigurationTelleNo xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">"
                + $"<ForceSalesPreview>{(sales ? "true" : "false")}</ForceSalesPreview><IPAddress>{printer?.Address}</IPAddress>"
                + "<WelcomeMessageShown>true</WelcomeMessageShown></ConfigurationTelleNo>");
            try
            {
                // Arguments are joined with single spaces and not quoted, so each test argument
                // must be free of spaces; the working directory is the temp folder, not the exe's
                // folder.
                var start = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    WorkingDirectory = Path.GetTempPath(),
                };
                // The variable is removed first so a value inherited from the test process cannot
                // give TelleNo a USB printer in a run that passes no printer.
                start.EnvironmentVariables.Remove(PrinterStandIn.UsbVariable);
                if (printer != null) start.EnvironmentVariables[PrinterStandIn.UsbVariable] = printer.UsbEndpoint;
                using (Process process = Process.Start(start))
                {
                    // Both streams are read asynchronously before waiting, so a child that fills
                    // one pipe cannot block while the test waits for it to exit.
                    var output = process.StandardOutput.ReadToEndAsync();
                    var error = process.StandardError.ReadToEndAsync();
                    // After 60 seconds the child is killed and the test fails with whatever
                    // standard output it had written by then.
                    if (!process.WaitForExit(60000))
                    {
                        process.Kill();
                        throw new TimeoutException("TelleNo " + string.Join(" ", args) + " did not end: " + output.Result);
                    }
                    return new Result { ExitCode = process.ExitCode, Out = output.Result, Error = error.Result };
                }
            }
            finally
            {
                // Runs on success, failure and timeout alike, so one run's settings never reach
                // the next.
                if (saved == null) File.Delete(settings);
                else File.WriteAllText(settings, saved);
            }
        }

        /// <summary>
        /// Contains is a substring check, so an expected code of 10 would also accept the text
        /// Error_Code=100; the exact check is the exit code itself, whose failure message shows
        /// both streams.
        /// </summary>
        private static void AssertExit(int code, Result result)
        {
            Assert.True(code == result.ExitCode, $"exit {result.ExitCode}\n{result.Out}\n{result.Error}");
            Assert.Contains("Process_ID=3", result.Out);
            Assert.Contains("Error_Code=" + code, result.Out);
        }

        /// <summary>
        /// Version and help both end with code 10, the same code the successful runs below give.
        /// </summary>
        [Theory]
        [InlineData("-v", "TelleNo CLI Version: 1.1")]
        [InlineData("-h", "-readconfig:<cfg>")]
        public void VersionAndHelpEndWithSuccess(string flag, string text)
        {
            Result result = Run(null, false, flag);

            AssertExit(10, result);
            Assert.Contains(text, result.Out);
        }

        /// <summary>
        /// Each row gives the expected exit code, the message expected on standard error, and then
        /// the arguments; the rows cover codes 12 and 14.
        /// </summary>
        [Theory]
        [InlineData(12, "Missing model (-m: or -model:).", "-comm:usb", "-x")]
        [InlineData(12, "Missing comm (-comm:).", "-m:EDGE", "-x")]
        [InlineData(14, "Missing -exit: command. No actions executed.", "-m:EDGE", "-comm:usb")]
        [InlineData(12, "Unsupported communication type 'bluetooth'.", "-m:EDGE", "-comm:bluetooth", "-x")]
        [InlineData(12, "Model 'Edge' is not supported for Comm 'Network'.", "-m:EDGE", "-comm:network", "-x")]
        [InlineData(12, "Invalid serial parameters.", "-m:TR80", "-comm:serial:/dev/ttyS0:19200", "-x")]
        [InlineData(12, "Invalid arguments.", "-model:PLUS", "-comm:usb", "-ser:", "-exit")]
        public void AMissingOrWrongModelLinkExitOrValueEndsWithItsCode(int code, string message, params string[] args)
        {
            Result result = Run(null, false, args);

            AssertExit(code, result);
            Assert.Contains(message, result.Error);
        }

        [Fact]
        public void SerialNumberIsWrittenToThePrinterAtTheNetworkAddressOfTheSettings()
        {
            using (PrinterStandIn printer = TestPrinter.Start())
            {
                Result result = Run(printer, false, "-m:M9K2", "-comm:network", "-ser:SN4711", "-x");

                AssertExit(10, result);
                Assert.Equal("SN4711", printer.Strings[4]);
            }
        }

        /// <summary>
        /// After the write, string 4 holds SN0001 and table 1 starts 0x11 0x00 0x01 0x2C. Setting
        /// byte 1 of table 1 to 2 then makes the second run's verify fail with code 44, and the
        /// report names that byte as the Font field, expected 0.
        /// </summary>
        [Fact]
        public void ConfigurationIsWrittenAndVerifiedAndAChangedFieldFailsVerification()
        {
            using (PrinterStandIn printer = TestPrinter.Start())
            {
                Result written = Run(printer, false, "-m:PLUS", "-comm:usb", "-readconfig:PLUS-2-22-1.cfg", "-writeconfig", "-verifyconfig", "-x");

                AssertExit(10, written);
                Assert.Contains("[VERIFY] Configuration verified successfully.", written.Out);
                Assert.Equal("SN0001", printer.Strings[4]);
                Assert.Equal(new byte[] { 0x11, 0x00, 0x01, 0x2C }, printer.Table(1).Take(4));

                printer.Change(p => p.Table(1)[1] = 2);
                Result changed = Run(printer, false, "-m:PLUS", "-comm:usb", "-readconfig:PLUS-2-22-1.cfg", "-verifyconfig", "-x");

                AssertExit(44, changed);
                Assert.Contains("Field: Font\n  Expected: 0\n  Actual  : 2", changed.Out);
            }
        }

        [Fact]
        public void FirmwareIsFlashedOverUsbAndSkippedWhenThePrinterHasIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string newer = Path.Combine(folder, "PLUS-2-23-0.cbt");
            string same = Path.Combine(folder, "PLUS-2-22-1.cbt");
            File.WriteAllText(newer, new string('A', 5000));
            File.WriteAllText(same, new string('A', 3000));
            using (PrinterStandIn printer = TestPrinter.Start())
            {
                Result flashed = Run(printer, false, "-m:PLUS", "-comm:usb", "-f:" + newer, "-x");

                AssertExit(10, flashed);
                Assert.Equal(5000, printer.FlashBytes);
                Assert.Empty(printer.PrintJobs);

                Result skipped = Run(printer, false, "-m:PLUS", "-comm:usb", "-flash:" + same, "-x");

                AssertExit(10, skipped);
                Assert.Contains("already up to date. Skipping flash.", skipped.Out);
                Assert.Equal(5000, printer.FlashBytes);
            }
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Sales mode comes from ForceSalesPreview in the settings, and no printer is needed
        /// because both runs fail before any link is used. First throws when the machine lists no
        /// serial port. -ser gives 13. E950-V-2-11 contains neither PLUS nor R and gives 51.
        /// </summary>
        [Fact]
        public void SalesModeRejectsAFlagOutsideItsListAndAFileNotNamedForTheModel()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "E950-V-2-11.cbt");
            File.WriteAllText(file, "firmware");
            string port = SerialPort.GetPortNames().First();

            Result flag = Run(null, true, "-m:PLUS", "-p:" + port, "-ser:1", "-x");
            Result name = Run(null, true, "-m:PLUS", "-p:" + port, "-b:115200", "-f:" + file, "-x");

            AssertExit(13, flag);
            Assert.Contains("Sales mode: unsupported flag '-ser'.", flag.Error);
            AssertExit(51, name);
            Assert.Contains("does not match expected naming for Edge+. Expected name to include: (PLUS) OR (R).", name.Error);
            Directory.Delete(folder, true);
        }
    }
}
