/*
 * Drives the PrinterConfig jobs: building write commands from map rows, turning read bytes back
 * into field values, and the open, edit, write, read and verify sequence through MainForm and
 * ConfigEditForm against a PrinterStandIn on a network link. The static MainForm tables carry data
 * between the window, the edit form and the tests, so each test sets the ones it reads. Private
 * handlers and builders are reached through Call. The TestWindow helpers pump messages on this
 * thread while jobs and message boxes run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalriZo;
using DalriZo.Common;
using DalriZo.Configuration;
using DalriZo.Utilities;
using DalriZo.Workstation;
using StandIn;
using Xunit;
using static TelleNo.Tests.TestWindow;

namespace TelleNo.Tests
{
    /// <summary>
    /// The printer configuration jobs (PrinterConfig tab) with the shipped Edge+ PLUS-2-22-1 files.
    /// </summary>
    public class PrinterConfigTests
    {
        private static object Call(object target, string method, params object[] args)
        {
            // A Type as target means a static method, invoked with no instance; any other target
            // is an instance call on its own type. Public and non-public members are searched
            // alike.
            Type type = target as Type ?? target.GetType();
            return type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(target is Type ? null : target, args);
        }

        [Fact]
        public void WriteCommandsFollowTheFieldsKind()
        {
            string[][] map =
            {
                new[] { "Serial_Number", "00", "0", "04", "SN1" },
                new[] { "Print_Darkness", "0.0", "2", "1", "2" },
                new[] { "Auto_Cut", "0.4", "1", "1", "1" },
                new[] { "Font", "1.0", "8", "1", "2" },
                new[] { "Ticket_Length", "2.0", "16", "1", "450" },
                new[] { "Print_Darkness", "0.0", "2", "1", "Dark" },
                new[] { "Setup", "LockValue", "AA" },
            };
            // BuildWriteCommand is static; it is passed the whole map table, a row index and null
            // as its third argument.
            byte[] Command(int index) => (byte[])Call(typeof(DeviceConfigManager), "BuildWriteCommand", map, index, null);

            // A string row: its number 04 follows the command bytes, then the text, then a closing
            // 0x00.
            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x77, 0x04, (byte)'S', (byte)'N', (byte)'1', 0x00 }, Command(0));
            // Sub-byte fields give a mask and then the value placed under it. Width 2 at 0.0 gives
            // mask 0x03 with value 2, and width 1 at 0.4 gives 0x10 both as mask and as value 1.
            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x62, 0x01, 0x00, 0x03, 0x02 }, Command(1));
            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x62, 0x01, 0x00, 0x10, 0x10 }, Command(2));
            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x63, 0x01, 0x01, 0x01, 0x02 }, Command(3));
            // Row 4 (address 2.0, width 16, value 450) gives 0x02 twice before the value, then 450
            // with its high byte first: 0x01 0xC2.
            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x63, 0x01, 0x02, 0x02, 0x01, 0xC2 }, Command(4));
            // A value that is no number, and a row with no field address, have no command.
            Assert.Null(Command(5));
            Assert.Null(Command(6));
        }

        [Fact]
        public void ReadValuesTakeEveryByteOfWideFields()
        {
            string[][] map = { new[] { "Print_Count", "1.0", "32", "1" } };
            byte[][] table = { new byte[] { 0x00, 0x0A, 0x0B, 0x0C, 0x0D } };

            // The 32-bit field takes four bytes with the high byte first: 0x0A 0x0B 0x0C 0x0D give
            // 0x0A0B0C0D = 168496141, which is stored as text in column 4 of the row.
            new PrinterConfigTool().PopulateCurrentValues(map, table, new[] { new byte[] { 1, 5 } });

            Assert.Equal("168496141", map[0][4]);
        }

        /// <summary>The main window, started on a Network link to the printer stand-in.</summary>
        private static MainForm OpenNetworkWindow(PrinterStandIn printer)
        {
            // The window is built from the saved settings, so the link, address and printer name
            // are saved before MainForm is created.
            ConfigurationTelleNo.Initialize();
            WorkstationTelleNo.Instance.Config.WelcomeMessageShown = true;
            WorkstationTelleNo.Instance.Config.PrinterName = "Edge+";
            WorkstationTelleNo.Instance.Config.CommInterface = "Network";
            WorkstationTelleNo.Instance.Config.IPAddress = printer.Address.ToString();
            WorkstationTelleNo.Instance.Config.Save();
            var form = new MainForm();
            form.Show();
            return form;
        }

        [Fact]
        public void OpenedFileIsEditedWrittenReadBackAndVerifiedAgainstTheFile()
        {
            using (PrinterStandIn printer = TestPrinter.Start())
            {
                // A fresh start: no option table parsed yet.
                MainForm.ParsedOptTable = null;
                MainForm form = OpenNetworkWindow(printer);

                // Only one box, captioned Verify, may stop the whole sequence; any other box means
                // a step failed.
                Assert.Equal(new[] { "Verify" }, MessageBoxes(() =>
                {
                    // The dialog is answered by a timer, so it has to be armed before the click
                    // that opens it.
                    AnswerFileDialog(Path.Combine(TelleNoDirectories.ConfigPath, "PLUS-2-22-1.cfg"));
                    Click(form, "OpenConfigButton");

                    var edit = new ConfigEditForm();
                    edit.Show();
                    ((ListBox)edit.Controls["CategoryListBox"]).SelectedItem = "Printing";
                    Call(edit, "CategoryListBox_DoubleClick", edit, EventArgs.Empty);
                    ((ComboBox)edit.Controls["Print_Darkness"]).SelectedItem = "2 Dark";
                    edit.Controls["Ticket_Length"].Text = "450";
                    Click(edit, "SaveNExitbutton");

                    // The write runs on a task of its own and leaves diagnostic mode last.
                    Click(form, "ConfigWriteButton", () => printer.Table(1)[3] == 0xC2 && !printer.DiagnosticMode);
                    Click(form, "ConfigReadButton");
                    Click(form, "ConfigVerifyButton");
                }));
                // 450 sits at bytes 2 and 3 of table 1, the same byte the write's done condition
                // polls. Verify compares the printer with the opened file, not with the edits, so
                // only the two edited fields are listed, with the file's values as Expected.
                Assert.Equal(new byte[] { 0x12, 0x00, 0x01, 0xC2 }, printer.Table(1).Take(4));
                Assert.Equal("SN0001", printer.Strings[4]);
                // The serial number reads back padded with a NUL: no mismatch.
                Assert.Equal(new[] { "Print_Darkness 1 2", "Ticket_Length 300 450" },
                    ((List<ConfigMismatch>)Control<DataGridView>(form, "verifyGridView").DataSource).Select(m => $"{m.FieldID} {m.Expected} {m.Actual}"));
                form.Dispose();
                // Removes the Network settings OpenNetworkWindow saved, so later tests start from
                // defaults.
                File.Delete(ConfigurationTelleNo.SettingsFile);
            }
        }

        [Fact]
        public void FailedReadLeavesDiagnosticModeAndFreesTheReadButton()
        {
            using (PrinterStandIn printer = TestPrinter.Start())
            {
                MainForm form = OpenNetworkWindow(printer);

                // The table read is answered after the network link's 2 s wait.
                bool slow = true;
                // Only the first table read is held past the 2 s wait, so the read fails with an
                // empty-captioned box; clearing the flag keeps later reads fast.
                printer.Log = line => { if (slow && line.Contains("read table")) { slow = false; Thread.Sleep(2500); } };
                Assert.Equal(new[] { string.Empty }, MessageBoxes(() => Click(form, "ConfigReadButton")));
                // Even after a failed read, the printer must have been taken out of diagnostic
                // mode.
                Assert.False(printer.DiagnosticMode);

                // Over USB the printer is gone after its first serial number reply.
                MainForm.ComMenuItmChk = MainForm.Comm.USB;
                ((ToolStripMenuItem)typeof(MainForm).GetField("UsbToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Checked = true;
                MainForm.pid = printer.Pid;
                Environment.SetEnvironmentVariable(PrinterStandIn.UsbVariable, printer.UsbEndpoint);
                // Once the serial number string has been read, the USB variable points at another
                // endpoint. Later USB exchanges then fail, and the read reports through the Read
                // Config Data box.
                printer.Log = line => { if (line.Contains("read string 04")) Environment.SetEnvironmentVariable(PrinterStandIn.UsbVariable, "127.0.0.1:1"); };
                Assert.Equal(new[] { "Read Config Data" }, MessageBoxes(() => Click(form, "ConfigReadButton")));
                // The READ caption shows the failure path gave the button back.
                Assert.Equal("READ", Control<Button>(form, "ConfigReadButton").Text);

                Environment.SetEnvironmentVariable(PrinterStandIn.UsbVariable, null);
                form.Dispose();
                File.Delete(ConfigurationTelleNo.SettingsFile);
            }
        }

        [Fact]
        public void EditSkipsAReversedRangeAndKeepsAValueNoOptionLists()
        {
            // The value 2 for Copies lies in its 1-3 range; the value 7 for Speed could only come
            // from the reversed 9-1 range.
            MainForm.ParsedMapTable = new[] { new[] { "Copies", "2.0", "8", "1", "2" }, new[] { "Speed", "3.0", "8", "1", "7" } };
            MainForm.ParsedOptTable = new[]
            {
                new[] { "Copies", "Printing", "1-3%idots" }, new[] { "Copies", "Printing", "Y CanBeWritten" },
                new[] { "Speed", "Printing", "9-1%iips" }, new[] { "Speed", "Printing", "0 Slow" }, new[] { "Speed", "Printing", "Y CanBeWritten" },
            };
            MainForm.ConfigGroupNValues = new[] { new[] { "Printing", "Copies", "Speed" } };
            var edit = new ConfigEditForm();
            edit.Show();
            ((ListBox)edit.Controls["CategoryListBox"]).SelectedItem = "Printing";
            Call(edit, "CategoryListBox_DoubleClick", edit, EventArgs.Empty);

            // A range whose start passes its end adds no items, so Speed's 7 matches none.
            Assert.Equal(new[] { "0 Slow" }, ((ComboBox)edit.Controls["Speed"]).Items.Cast<string>());
            Assert.Null(((ComboBox)edit.Controls["Speed"]).SelectedItem);
            Click(edit, "SaveNExitbutton");
            // Saving leaves both values as they were: Speed keeps 7 even though its list has no
            // item for it.
            Assert.Equal(new[] { "2", "7" }, MainForm.ParsedMapTable.Select(row => row[4]));
        }
    }
}
