using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DalriZo;
using DalriZo.Common;
using DalriZo.Configuration;
using DalriZo.Utilities;
using DalriZo.Workstation;
using StandIn;
using Xunit;

namespace TelleNo.Tests
{
    /// <summary>
    /// The printer configuration jobs (PrinterConfig tab) with the shipped Edge+ PLUS-2-22-1 files.
    /// </summary>
    public class PrinterConfigTests
    {
        private static string Shipped(string name) => Path.Combine(TelleNoDirectories.ConfigPath, name);

        private static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            return type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(target is Type ? null : target, args);
        }

        private static string Value(string field) => MainForm.ParsedMapTable.First(row => row[0] == field).Last();

        /// <summary>
        /// Runs a job on the test thread (under Mono a window made on another thread breaks the
        /// marshalling of later windows); a message box it stops at is closed and fails the test.
        /// </summary>
        private static void WithoutMessageBoxes(Action job)
        {
            string shown = null;
            var timer = new System.Windows.Forms.Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (box == null) return;
                shown = box.Text;
                box.Close();
            };
            timer.Start();
            try { job(); }
            finally { timer.Dispose(); }
            Assert.Null(shown);
        }

        [Fact]
        public void OpenedConfigFileFillsTheTablesAndTheListingByGroup()
        {
            // What OpenConfig_Click does once the printer has named its firmware revision.
            var tool = new PrinterConfigTool();
            string map = global::TelleNo.Common.FileUtilities.GetLatestMapFilePath("PLUS-2-22-1", TelleNoDirectories.ConfigPath);
            MainForm.ParsedMapTable = PrinterConfigTool.ParseMapFile(map);
            MainForm.ParsedOptTable = PrinterConfigTool.ParseOptFile(tool.FindOptFilebyModel(MainForm.ParsedMapTable[0][1], map));
            tool.ConfigGroupItemsNValues(MainForm.ParsedOptTable);
            MainForm.ParsedMapTable = PrinterConfigTool.UpdateParsedMapTable(MainForm.ParsedMapTable, PrinterConfigTool.ParseConfigFile(Shipped("PLUS-2-22-1.cfg")));

            Assert.Equal(new[] { "Ticket_Length", "2.0", "16", "1", "300" }, MainForm.ParsedMapTable.First(row => row[0] == "Ticket_Length"));
            Assert.Equal(new[] { "Serial_Number", "Identity", "S Serial number, up to 16 characters" }, MainForm.ParsedOptTable[0]);
            Assert.Equal(16, MainForm.ParsedOptTable.Length);
            Assert.Equal(new[] { new[] { "Identity", "Serial_Number" }, new[] { "Printing", "Print_Darkness", "Auto_Cut", "Font", "Ticket_Length" } },
                MainForm.ConfigGroupNValues);
            Assert.Equal("Normal", tool.GetCurrentVal("Print_Darkness"));
            Assert.Equal("SN0001", tool.GetCurrentVal("Serial_Number"));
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
            byte[] Command(int index) => (byte[])Call(typeof(DeviceConfigManager), "BuildWriteCommand", map, index, null);

            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x77, 0x04, (byte)'S', (byte)'N', (byte)'1', 0x00 }, Command(0));
            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x62, 0x01, 0x00, 0x03, 0x02 }, Command(1));
            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x62, 0x01, 0x00, 0x10, 0x10 }, Command(2));
            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x63, 0x01, 0x01, 0x01, 0x02 }, Command(3));
            Assert.Equal(new byte[] { 0x1B, 0x7E, 0x63, 0x01, 0x02, 0x02, 0x01, 0xC2 }, Command(4));
            // A value that is no number, and a row with no field address, have no command.
            Assert.Null(Command(5));
            Assert.Null(Command(6));
        }

        [Fact]
        public void VerifyReportsOnlyTheWritableFieldsThatDiffer()
        {
            // What ConfigVerifyButton_Click does with the opened file and the read-back values.
            MainForm.ParsedMapTable = PrinterConfigTool.ParseMapFile(Shipped("PLUS-2-22-1.map"));
            MainForm.ParsedOptTable = PrinterConfigTool.ParseOptFile(Shipped("PLUS-2-22-1.opt"));
            ConfigSnapshot expected = DeviceConfigManager.BuildSnapshotFromConfigFile(Shipped("PLUS-2-22-1.cfg"));
            DeviceConfigManager.PopulateOriginFieldIDs(expected, MainForm.ParsedMapTable, MainForm.ParsedOptTable);
            var expectedFields = expected.Values.Where(kvp => expected.OriginFieldIDsFromOpt.Contains(kvp.Key)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            // The printer pads its strings with NULs; the firmware field is not compared.
            var actual = expected.Values.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            actual["Serial_Number"] = "SN0001\0\0";
            actual["Font"] = "2";
            actual["Firmware"] = "PLUS-2-22-9";

            Assert.Empty(DeviceConfigManager.CompareSnapshots(expectedFields, expectedFields));
            Assert.Equal(new[] { "Font 0 2" },
                DeviceConfigManager.CompareSnapshots(expectedFields, actual).Select(m => $"{m.FieldID} {m.Expected} {m.Actual}"));
        }

        [Fact]
        public void ReadEditWriteReadRoundTripsThroughThePrinter()
        {
            using (PrinterStandIn printer = TestPrinter.Start())
            {
                printer.Change(p => { p.Table(1)[0] = 0x11; p.Table(1)[3] = 0x2C; p.Table(1)[2] = 0x01; p.Strings[4] = "SN0001"; });
                ConfigurationTelleNo.Initialize();
                WorkstationTelleNo.Instance.Config.WelcomeMessageShown = true;
                WorkstationTelleNo.Instance.Config.PrinterName = "Edge+";
                WorkstationTelleNo.Instance.Config.CommInterface = "Network";
                WorkstationTelleNo.Instance.Config.IPAddress = printer.Address.ToString();
                WorkstationTelleNo.Instance.Config.Save();
                // A fresh start: no option table parsed yet.
                MainForm.ParsedOptTable = null;

                WithoutMessageBoxes(() =>
                {
                    var form = new MainForm();
                    form.Show();
                    Call(form, "ConfigRead_Click", form, EventArgs.Empty);
                    Assert.Equal(new[] { "SN0001\0", "1", "1", "0", "300" },
                        new[] { "Serial_Number", "Print_Darkness", "Auto_Cut", "Font", "Ticket_Length" }.Select(Value));

                    var edit = new ConfigEditForm();
                    edit.Show();
                    ((ListBox)edit.Controls["CategoryListBox"]).SelectedItem = "Printing";
                    Call(edit, "CategoryListBox_DoubleClick", edit, EventArgs.Empty);
                    ((ComboBox)edit.Controls["Print_Darkness"]).SelectedItem = "2 Dark";
                    edit.Controls["Ticket_Length"].Text = "450";
                    Call(edit, "SaveNExitbutton_Click", edit, EventArgs.Empty);

                    Call(form, "PerformWriteConfig");
                    Assert.Equal(new byte[] { 0x12, 0x00, 0x01, 0xC2 }, printer.Table(1).Take(4));
                    Assert.Equal("SN0001", printer.Strings[4]);

                    Call(form, "ConfigRead_Click", form, EventArgs.Empty);
                    Assert.Equal(new[] { "2", "1", "450" }, new[] { "Print_Darkness", "Auto_Cut", "Ticket_Length" }.Select(Value));
                    form.Dispose();
                });
                File.Delete(ConfigurationTelleNo.SettingsFile);
            }
        }
    }
}
