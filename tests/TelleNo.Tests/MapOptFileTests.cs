/*
 * Exercises the map and option file helpers: the lock check over a parsed map and an option file,
 * the choice of the newest map for a firmware revision, command-text parsing, matching a map to
 * its firmware row, and parsing a printer's file listing. The map check reads the static
 * MainForm.ParsedMapTable rather than a path. The first test therefore sets that table before each
 * check and clears it at the end.
 */
using System;
using System.IO;
using DalriZo;
using DalriZo.Configuration;
using DalriZo.Utilities;
using TelleNo.Common;
using Xunit;

namespace TelleNo.Tests
{
    public class MapOptFileTests
    {
        private static string Shipped(string name) => Path.Combine(TelleNoDirectories.ConfigPath, name);

        [Fact]
        public void ShippedMapAndOptPassTheLockCheckAndAChangedLineFails()
        {
            var cvm = new ConfigVerifyMapOptFile();
            string changedMap = Path.GetTempFileName();
            string changedOpt = Path.GetTempFileName();
            // Changing one value in each copy is enough for the lock value stored in the file to
            // stop matching the one the check calculates.
            File.WriteAllText(changedMap, File.ReadAllText(Shipped("PLUS-2-22-1.map")).Replace("Font            1.0     8", "Font            1.0     4"));
            File.WriteAllText(changedOpt, File.ReadAllText(Shipped("PLUS-2-22-1.opt")).Replace("1 Normal", "1 Medium"));

            MainForm.ParsedMapTable = PrinterConfigTool.ParseMapFile(Shipped("PLUS-2-22-1.map"));
            Assert.True(cvm.ConfigVerifyMap(out _, out _));
            Assert.True(cvm.ConfigVerifyOpt(Shipped("PLUS-2-22-1.opt"), out _, out _));

            MainForm.ParsedMapTable = PrinterConfigTool.ParseMapFile(changedMap);
            // On failure both out values are still filled, so the test can see that the calculated
            // and stored values differ.
            Assert.False(cvm.ConfigVerifyMap(out string calculated, out string stored));
            Assert.NotEqual(calculated, stored);
            Assert.False(cvm.ConfigVerifyOpt(changedOpt, out _, out _));

            MainForm.ParsedMapTable = null;
            File.Delete(changedMap);
            File.Delete(changedOpt);
        }

        [Fact]
        public void LatestMapFilePathPicksTheNewestMapOfTheRevision()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            foreach (string name in new[] { "PLUS-2-22-1.map", "PLUS_2_22_1_3.map", "PLUS_2_22_1_12.map", "PLUS-2-22-10.map", "PLUS_2_22_1_20.opt" })
            {
                File.WriteAllText(Path.Combine(dir, name), string.Empty);
            }

            // Of the two underscore names for revision 1, _12 wins over _3, so the trailing build
            // is compared as a number, not as text. PLUS-2-22-10 and the .opt file are never
            // candidates.
            Assert.Equal(Path.Combine(dir, "PLUS_2_22_1_12.map"), FileUtilities.GetLatestMapFilePath("PLUS-2-22-1", dir));
            // When the folder holds no map of that revision, the path of a file named after the
            // revision itself is still returned, though no such file exists.
            Assert.Equal(Path.Combine(dir, "TR80-01-2.08.map"), FileUtilities.GetLatestMapFilePath("TR80-01-2.08", dir));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TypedCommandPutsEachTokenAfterTheCharactersBeforeIt()
        {
            // As CommandButton_Click parses the command box's text.
            object Parse(string command)
            {
                // ParseCmd is created and driven by reflection, through its CommandString field,
                // its GetCmdValues method and its CMDval result. An empty list of message boxes
                // means the parse raised no error box.
                object parse = Activator.CreateInstance(typeof(MainForm).Assembly.GetType("DalriZo.Utilities.ParseCmd"));
                parse.GetType().GetField("CommandString").SetValue(parse, command);
                Assert.Empty(TestWindow.MessageBoxes(() => parse.GetType().GetMethod("GetCmdValues").Invoke(parse, null)));
                return parse.GetType().GetField("CMDval").GetValue(parse);
            }

            Assert.Equal(new byte[] { 0x48, 0x65, 0x6C, 0x6C, 0x6F, 0x1B, 0x64, 0x03 }, Parse("Hello[ESC]d<3>"));
            // [NUL] is a control name like the others.
            Assert.Equal(new byte[] { 0x41, 0x00, 0x42 }, Parse("A[NUL]B"));
        }

        [Fact]
        public void MapFileNamedWithUnderscoresMatchesItsFirmwareRow()
        {
            string map = Path.Combine(Path.GetTempPath(), "PLUS_2_22_1.map");
            // The file name uses underscores and so does the Firmware row, and ReadMap reports the
            // match through its out flag.
            File.WriteAllText(map, "Model Edge+\nFirmware PLUS_2_22_1\n");

            new PrinterConfigTool { file2parse = map }.ReadMap(out bool matched);

            Assert.True(matched);
            File.Delete(map);
        }

        [Fact]
        public void ListFilesParsesADirectoryReply()
        {
            // The blank line and the trailing NUL must give no entries. Only the two name,size
            // lines come back, each split at its comma.
            byte[] reply = System.Text.Encoding.ASCII.GetBytes("CONFIG.TXT,22\r\n\r\nLOGO.BIN,1200\r\n\0");

            string[][] files = new FileManager().ListFiles(reply);

            Assert.Equal(new[] { new[] { "CONFIG.TXT", "22" }, new[] { "LOGO.BIN", "1200" } }, files);
        }
    }
}
