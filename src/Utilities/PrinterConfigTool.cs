using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System;
using System.Collections.Generic;
using System.Text;

using DalriZo.Manufacturing;
using DalriZo.Configuration;

namespace DalriZo.Utilities
{

    /// <summary>
    /// Converts CommandString into CMDval. A bracketed name such as [ESC] becomes its control code
    /// from Cntrl_Dict, &lt;n&gt; or &lt;0xNN&gt; becomes one byte, and other text adds one byte
    /// per character. Errors show a message box and return with CMDval null or partly filled.
    /// </summary>
    class ParseCmd
    {
        public string CommandString;
        public byte[] CMDval = null;
        /// <summary>
        /// Keys are upper case and lookups upper-case the token, so [esc] works too.
        /// </summary>
        public static readonly IDictionary<string, int> Cntrl_Dict = new Dictionary<string, int>()
{
            {"NUL",    0x00},
            {"SOH",    0x01},
            {"STX",    0x02},
            {"ETX",    0x03},
            {"EOT",    0x04},
            {"ENQ",    0x05},
            {"ACK",    0x06},
            {"BEL",    0x07},
            {"BS",     0x08},
            {"HT",     0x09},
            {"LF",     0x0A},
            {"VT",     0x0B},
            {"FF",     0x0C},
            {"CR",     0x0D},
            {"SO",     0x0E},
            {"SI",     0x0F},
            {"DLE",    0x10},
            {"DC1",    0x11},
            {"DC2",    0x12},
            {"DC3",    0x13},
            {"DC4",    0x14},
            {"NAK",    0x15},
            {"SYN",    0x16},
            {"ETB",    0x17},
            {"CAN",    0x18},
            {"EM",     0x19},
            {"SUB",    0x1A},
            {"ESC",    0x1B},
            {"FS",     0x1C},
            {"GS",     0x1D},
            {"RS",     0x1E},
            {"US",     0x1F},
        };

        public void GetCmdValues()
        {
            string[] Split;
            string pattern = "([[~<>\\]])";
            int count = 0;


            try
            {
                // The capture group makes Regex.Split keep each delimiter ([, ~, <, > or ]) as its
                // own element. For example, "[ESC]<27>AB" gives "", "[", "ESC", "]", "", "<",
                // "27", ">", "AB".
                Split = Regex.Split(CommandString, pattern, RegexOptions.IgnorePatternWhitespace);

                for (int i = 0; i < Split.Length; i++)
                {
                    if (Split[i] == "]")
                    {
                        // Folding "]" onto the previous element marks that element as a dictionary
                        // name. Split always yields an element before a delimiter, so i - 1
                        // exists.
                        Split[i - 1] = Split[i - 1] + "]";
                        Split[i] = string.Empty;
                    }
                    else if (Split[i] == "[")
                    {
                        Split[i] = string.Empty;
                    }
                }

                int j = 0;
                string[][] SortedSplit = new string[Split.Length][];
                for (int i = 0; i < Split.Length; i++)
                {
                    // Length > 1 drops an empty "[]", which leaves just "]".
                    if (Split[i].IndexOf(']') != -1 && Split[i].Length > 1)
                    {
                        SortedSplit[j] = new string[2];
                        SortedSplit[j][0] = Split[i].Replace("]", "").Trim();
                        SortedSplit[j][1] = "Dictionary";
                        j++;
                    }
                    else if (Split[i].IndexOf('<') == 0)
                    {
                        SortedSplit[j] = new string[2];
                        // Concatenating with the unset null slot yields just the following text.
                        // i++ skips that text, and the closing ">" is ignored by the last branch.
                        SortedSplit[j][0] = SortedSplit[j][0] + Split[i + 1];
                        SortedSplit[j][1] = "Decimal";
                        i++;
                        j++;
                    }
                    else if (Split[i] != " " && Split[i] != string.Empty && Split[i] != "]" && Split[i] != "<" && Split[i] != ">")
                    {
                        SortedSplit[j] = new string[2];
                        SortedSplit[j][0] = SortedSplit[j][0] + Split[i].Trim();
                        SortedSplit[j][1] = "Ascii";
                        j++;
                    }
                }
                int EmptyCount = 0;
                for (int i = 0; i < SortedSplit.Length; i++)
                {
                    if (SortedSplit[i] == null)
                        EmptyCount++;
                }
                // Tokens fill SortedSplit from the front, so the null slots are all at the end and
                // the resize removes exactly them.
                Array.Resize(ref SortedSplit, SortedSplit.Length - EmptyCount);
                // One byte per token for now; multi-character Ascii tokens enlarge the array
                // below.
                CMDval = new byte[SortedSplit.Length];

                int offset = 0;

                for (int i = 0; i < SortedSplit.Length; i++)
                {
                    if (SortedSplit[i][1].ToLower() == "dictionary")
                    {
                        int val;
                        // An unknown name aborts here; [NUL] is the known value 0.
                        if (!Cntrl_Dict.TryGetValue(SortedSplit[i][0].ToUpper(), out val))
                        {
                            System.Windows.Forms.MessageBox.Show("Check [] values for proper values");
                            return;
                        }
                        else
                        {
                            // offset counts the extra bytes already written by earlier
                            // multi-character Ascii tokens, so this token lands after them. It
                            // never goes below 0.
                            if (offset > -1) { CMDval[i + offset] = (byte)val; }
                            else { CMDval[i] = (byte)val; }
                        }
                    }
                    if (SortedSplit[i][1].ToLower() == "decimal")
                    {

                        SortedSplit[i][0].IndexOf('x');
                        SortedSplit[i][0].IndexOf('X');
                        if ((SortedSplit[i][0].IndexOf('x') != -1) || (SortedSplit[i][0].IndexOf('X') != -1))
                        {
                            SortedSplit[i][0] = SortedSplit[i][0].Replace("0x", "").Replace("0X", "");
                            // "0x7E" becomes 126. In the default unchecked context the byte cast
                            // keeps only the low 8 bits, e.g. 300 becomes 44.
                            if (offset > -1) { CMDval[i + offset] = (byte)Convert.ToInt32(SortedSplit[i][0], 16); }
                            else { CMDval[i] = (byte)Convert.ToInt32(SortedSplit[i][0], 16); }
                        }
                        else
                        { if (offset > -1) { CMDval[i + offset] = (byte)Convert.ToInt32(SortedSplit[i][0]); } else { CMDval[i] = (byte)Convert.ToInt32(SortedSplit[i][0]); } }// not discovered a 0x.. value yet

                    }
                    if (SortedSplit[i][1].ToLower() == "ascii")
                    {
                        count = 0;
                        foreach (char ch in SortedSplit[i][0])
                        {
                            count++;
                        }
                        // The token already owns one slot, so only count - 1 are added, e.g. "AB"
                        // adds one.
                        System.Array.Resize(ref CMDval, CMDval.Length + count - 1);  //account for added space
                        int count2 = 0;
                        foreach (char ch in SortedSplit[i][0])
                        {
                            if (count == 1)
                            {
                                CMDval[i + offset] = (byte)Convert.ToInt32(ch);
                            }
                            else if (count > 1)
                            {
                                // The first character goes to i + offset, and each later one bumps
                                // offset first. Example: "[ESC] AB <1>" puts ESC at 0, 'A' at 1,
                                // 'B' at 2 and 1 at 3.
                                if (count2 == 1)
                                { offset++; }
                                CMDval[i + offset] = (byte)Convert.ToInt32(ch);
                                count2 = 1;
                            }

                        }

                    }
                }
            }
            catch { System.Windows.Forms.MessageBox.Show("Command Not Stuctured Correctly"); }
        }
    }

    /// <summary>
    /// Reads the map, option and config files and turns printer replies into setting values.
    /// Several methods read or write shared tables on MainForm.
    /// </summary>
    public class PrinterConfigTool
    {
        public string file2parse;
        /// <summary>
        /// While false, every Print* method returns at once.
        /// </summary>
        static readonly bool debugPrintParsedFile = false;

        /// <summary>
        /// Returns one row of whitespace-separated columns per line; blank lines and text after the
        /// first ';' are dropped. A row starting with "model" keeps its second and third words as
        /// one column, e.g. "Model ABC 12" gives ["Model", "ABC 12"].
        /// </summary>
        public static string[][] ParseMapFile(string filePath)
        {
            List<string[]> parsedData = new List<string[]>();

            foreach (var line in File.ReadLines(filePath))
            {
                var trimmedLine = line.Trim();

                if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.StartsWith(";"))
                {
                    continue;
                }
                // If the line contains a comment then split it and use the first part
                if (trimmedLine.Contains(";"))
                {
                    trimmedLine = trimmedLine.Split(';')[0].Trim();
                }
                // This checks for the model/firmware section
                if (trimmedLine.StartsWith("model", StringComparison.OrdinalIgnoreCase))
                {
                    var columns = Regex.Split(trimmedLine, @"\s+|\t+")
                                              .Where(s => !string.IsNullOrEmpty(s))
                                              .ToList();

                    // Ensure row 1 has only 2 columns
                    if (columns.Count > 2)
                    {
                        var combined = columns[1] + " " + columns[2];
                        columns.RemoveAt(1);
                        columns[1] = combined;
                    }
                    parsedData.Add(columns.ToArray());
                }
                // For all other sections
                else
                {
                    var columns = Regex.Split(trimmedLine, @"\s+|\t+")
                                              .Where(s => !string.IsNullOrEmpty(s))
                                              .ToArray();
                    if (columns.Length > 0)
                    {
                        parsedData.Add(columns);
                    }
                }
            }
            PrintParsedMapFile(parsedData.ToArray());

            return parsedData.ToArray();
        }

        /// <summary>
        /// Each kept row has three fields: the first two words and the rest of the line with inner
        /// spaces, e.g. "Speed Print 1 Fast mode" gives ["Speed", "Print", "1 Fast mode"]. Lines
        /// with fewer than three fields are skipped.
        /// </summary>
        public static string[][] ParseOptFile(string filePath)
        {
            List<string[]> parsedData = new List<string[]>();

            var lines = File.ReadLines(filePath);

            foreach (var line in lines)
            {
                string trimmedLine = line.Trim();
                if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.StartsWith(";"))
                    continue; // Skip empty lines or comments

                // Captures the full label as the third field
                var match = Regex.Match(trimmedLine, @"^(\S+)\s+(\S+)\s+(.*)$");
                if (!match.Success)
                    continue;

                string field1 = match.Groups[1].Value;
                string field2 = match.Groups[2].Value;
                string field3 = match.Groups[3].Value;

                parsedData.Add(new string[] { field1, field2, field3 });
            }

            PrintParsedOptFile(parsedData.ToArray());
            return parsedData.ToArray();
        }

        /// <summary>
        /// Splits on tabs or runs of two or more spaces, so single spaces stay inside a value. Each
        /// result is "name value" joined by one space, e.g. "Speed    Fast mode" gives "Speed Fast
        /// mode". Lines starting with "//" or lacking a value are dropped.
        /// </summary>
        public static string[] ParseConfigFile(string filePath)
        {
            List<string> parsedData = new List<string>();

            foreach (var line in File.ReadAllLines(filePath))
            {
                var trimmedLine = line.Trim();

                // Skip empty lines or comments
                if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.StartsWith("//"))
                {
                    continue;
                }
                // Split each line by tabs or multiple spaces
                var columns = Regex.Split(trimmedLine, @"\t+|\s{2,}");

                // Process only if we have at least two columns
                if (columns.Length >= 2)
                {
                    var variableName = columns[0].Trim();
                    // Only the first non-blank column after the name is used.
                    var value = columns.Skip(1).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s))?.Trim();

                    if (!string.IsNullOrWhiteSpace(variableName) && !string.IsNullOrWhiteSpace(value))
                        parsedData.Add($"{variableName} {value}");
                }
            }
            PrintParsedConfigFile(parsedData.ToArray());
            return parsedData.ToArray();
        }

        /// <summary>
        /// Each row whose id has a config line gets that value appended as an extra column. Rows
        /// without a match are left out of the result.
        /// </summary>
        public static string[][] UpdateParsedMapTable(string[][] parsedMapTable, string[] parsedConfigFile)
        {
            List<string[]> updatedTable = new List<string[]>();

            foreach (var row in parsedMapTable)
            {
                string parameterId = row[0]; // Assuming ID is in the first column

                // Find the matching line in the config file
                string matchedLine = parsedConfigFile.FirstOrDefault(configLine => configLine.StartsWith(parameterId + " "));

                if (!string.IsNullOrEmpty(matchedLine))
                {
                    // Assuming the format is "Variable Value 0", we split by spaces
                    string[] configParts = matchedLine.Split(new[] { ' ' }, 2);
                    // The StartsWith match guarantees text after the first space. Splitting only
                    // there keeps inner spaces, e.g. "Speed \"Fast mode\"" gives "Fast mode" once
                    // the quotes are removed.
                    string currentVal = configParts[1];

                    // Remove surrounding quotes if present
                    if (currentVal.StartsWith("\"") && currentVal.EndsWith("\""))
                    {
                        currentVal = currentVal.Substring(1, currentVal.Length - 2);
                    }
                    // Add the current value to the row
                    List<string> updatedRow = new List<string>(row)
            {
                currentVal // Add current value from config file
            };

                    updatedTable.Add(updatedRow.ToArray());
                }
            }

            return updatedTable.ToArray(); // Return the updated table with Current Value values
        }

        // Prints the Parsed Configfile file - for debugging
        public static void PrintParsedConfigFile(string[] parsedConfigFile)
        {
            if (!debugPrintParsedFile) return;

            OutputControl.PrintMessage($"{Environment.NewLine}[Parsed Config File]");

            foreach (string config in parsedConfigFile)
            {
                OutputControl.PrintMessage(config);
            }
        }
        // Prints the Parsed Map file - for debugging
        public static void PrintParsedMapFile(string[][] parsedMap)
        {
            if (!debugPrintParsedFile) return;

            OutputControl.PrintMessage($"{Environment.NewLine}[Parsed Map File]");

            foreach (string[] data in parsedMap)
            {
                OutputControl.PrintMessage(string.Join(", ", data));
            }
        }

        public static void PrintParsedOptFile(string[][] parsedOptFile)
        {
            if (!debugPrintParsedFile) return;

            OutputControl.PrintMessage($"{Environment.NewLine}[Parsed Opt File]");

            foreach (string[] row in parsedOptFile)
            {
                OutputControl.PrintMessage(string.Join(", ", row));
            }
        }

        /// <summary>
        /// A new array is built on each call, so callers may change it.
        /// </summary>
        public byte[] GetDiagModeCommand()
        {
            return new byte[]
            {
                0x1B, 0x79, 0x02,
                0x1B, 0x79, 0x08,
                0x1B, 0x7E, 0x7E, 0x01
            };
        }

        /// <summary>
        /// A relative name is looked up under TelleNoDirectories.ConfigPath; a rooted path is
        /// checked as given.
        /// </summary>
        public bool FindFile(string FWModel)
        {
            string FullPath = FWModel;
            if (!Path.IsPathRooted(FullPath))
            {
                FullPath = TelleNoDirectories.ConfigPath + "\\" + FWModel;
            }

            return File.Exists(FullPath);
        }

        /// <summary>
        /// Parses file2parse and sets mapFileNameMatched when the file name matches a value on a
        /// row whose first column is exactly "Firmware", case-sensitive. The value itself is
        /// compared ignoring case.
        /// </summary>
        public string[][] ReadMap(out bool mapFileNameMatched)
        {
            // Default returned state
            mapFileNameMatched = false;

            // Parses the map file bringing it into C#
            string[][] parsedMapFile = ParseMapFile(file2parse);

            // Extract filename without extension
            string mapFileName = Path.GetFileNameWithoutExtension(file2parse);
            if (parsedMapFile == null || string.IsNullOrEmpty(mapFileName))
            {
                return parsedMapFile;  // Preserve original behavior
            }
            // Extract base name but preserve letters, numbers, and punctuation
            Match mapMatch = Regex.Match(mapFileName, @"^(.*?[-_][\d\.]+)(?:_\d+)?$");
            // Drops a trailing "_n" after a version, e.g. "ABC_1.20_3" gives "ABC_1.20". A name
            // with no "-" or "_" before digits is used whole.
            string extractedMapName = mapMatch.Success ? mapMatch.Groups[1].Value : mapFileName;
            // Normalize "_" to "-" before Regex.Escape() and preserve original letters/punctuation
            extractedMapName = extractedMapName.Replace('_', '-');
            // Escape the string for Regex (which leaves "-" as it is) and let "-" match "-" or "_"
            // Allow append of anything that's not a digit
            string escapedMap = @"^" + Regex.Escape(extractedMapName).Replace("-", "[-_]") + @"(\D|$)";
            // Compare against model names - Ignore case comparison
            mapFileNameMatched = parsedMapFile
                .Where(subArray => subArray != null && subArray[0].Equals("Firmware"))
                .Any(subArray => subArray.Any(item => item != null && Regex.IsMatch(item, escapedMap, RegexOptions.IgnoreCase)));

            // Returns the parsed Map file passed
            return parsedMapFile;
        }

        /// <summary>
        /// Returns one [table number, byte count] pair per table in the map. A table is counted
        /// wherever column 3 changes between rows, so rows of one table must be contiguous; a table
        /// that reappears later is counted again.
        /// </summary>
        public byte[][] getTablesandBytes(string[][] parsedMapTable)
        {
            var prevTableNumber = string.Empty;
            string currTableNumber;
            int numberOfTables = 0;
            float num;
            byte[][] tablesections;
            float highestDotValue; // Store the highest 'x' value in the xx.x format
            int wasTableVarFoundFlag = 0;

            for (int i = 0; i < parsedMapTable.Length; i++)
            {
                // IndexOf gives -1 when column 1 has no '.', so only "byte.bit" rows are counted.
                num = parsedMapTable[i][1].IndexOf('.', 0);
                if (num != -1 && parsedMapTable[i].Length > 3 && i > 1)
                {
                    currTableNumber = parsedMapTable[i][3]; //current table #

                    if (prevTableNumber != currTableNumber && currTableNumber != null)
                    {
                        prevTableNumber = currTableNumber;
                        numberOfTables++;
                    }
                }
            }
            tablesections = new byte[numberOfTables][];
            prevTableNumber = string.Empty;
            numberOfTables = 0;
            for (int i = 0; i < parsedMapTable.Length; i++)
            {
                num = parsedMapTable[i][1].IndexOf('.', 0);
                if (num != -1 && parsedMapTable[i].Length > 3)
                {
                    currTableNumber = parsedMapTable[i][3]; //current table #

                    if (prevTableNumber != currTableNumber && currTableNumber != null)
                    {
                        prevTableNumber = currTableNumber;
                        tablesections[numberOfTables] = new byte[2];
                        tablesections[numberOfTables][0] = (byte)Convert.ToInt32(prevTableNumber);

                        numberOfTables++;
                    }
                }
            }
            highestDotValue = 0;
            wasTableVarFoundFlag = 0;
            numberOfTables = 0; // Initialize the number of tables

            // Find the largest y xx.-.- number for each group of xx.
            for (int i = 0; i < parsedMapTable.Length; i++)
            {
                // Keeps the highest byte number per table; "12.6" parses to 12.6 and the cast
                // keeps its byte, 12. The index advances only when a row for another
                // table follows a matched one, so rows must follow the order of tablesections.
                if (parsedMapTable[i][1].IndexOf('.', 0) != -1 && parsedMapTable[i].Length >= 4 && !string.Equals(parsedMapTable[i][0], "firmware", StringComparison.OrdinalIgnoreCase) && tablesections.Length >= 1) // there is a '.' in the 2nd column
                {
                    if (parsedMapTable[i][3] == tablesections[numberOfTables][0].ToString()) // the 3rd column's table number matches what is in the tablesections[][] number
                    {
                        // split the number in half by comma to find the biggest
                        num = Convert.ToSingle(parsedMapTable[i][1]);
                        if (num > highestDotValue) // if the number is bigger than the previous then store it and move on
                        {
                            highestDotValue = num;
                            tablesections[numberOfTables][1] = (byte)highestDotValue; //largest number
                        }
                        wasTableVarFoundFlag = 1;
                    }
                    else // it finished going through the table so move to the next one
                    {
                        if (wasTableVarFoundFlag == 1)
                        {
                            numberOfTables++;
                            highestDotValue = 0;
                        }
                    }
                }
            }

            // Turns the highest byte index into a byte count: one more, or two more when the
            // widths (column 2) of fields in that byte add up to over 8. For example, highest byte
            // 12 with widths 4 + 4 gives 13, and a 16-bit field at 12.0 gives 14.
            for (int i = 0; i < tablesections.Length; i++)
            {
                string tableNum = tablesections[i][0].ToString();
                string byteNum = tablesections[i][1].ToString();
                int x = 0;

                for (int j = 0; j < parsedMapTable.Length; j++)
                {
                    if (parsedMapTable[j][1].IndexOf('.', 0) != -1 && parsedMapTable[j].Length >= 4 && !string.Equals(parsedMapTable[j][0], "firmware", StringComparison.OrdinalIgnoreCase))
                    {
                        if (tableNum == parsedMapTable[j][3])
                        {
                            string[] split = parsedMapTable[j][1].Split('.');
                            if (byteNum == Convert.ToByte(split[0]).ToString())
                            {
                                x = x + Convert.ToInt32(parsedMapTable[j][2]);
                            }
                        }
                    }

                }
                if (x > 8)
                {
                    tablesections[i][1] = (byte)(tablesections[i][1] + 2);
                }
                else
                {
                    tablesections[i][1] = (byte)(tablesections[i][1] + 1);
                }
            }
            return tablesections;
        }

        /// <summary>
        /// When column 1 is "00", the last byte is column 3, which Convert.ToByte requires to be 0
        /// to 255. Every other row gets the fixed six-byte command.
        /// </summary>
        public byte[] BuildCommand(string[] Parse)
        {
            int Value = 0;

            byte[] ReturnVal;

            if (Parse[1] == "00")
            {
                ReturnVal = new byte[] { 0x1B, 0x7E, 0x72, 0x01 };
                Value = Convert.ToByte(Parse[3]);
                ReturnVal[3] = (byte)Value;
            }
            else
            {
                ReturnVal = new byte[] { 0x1B, 0x7E, 0x67, 0x01, 0x00, 0x18 };  //Need to populate proper bytes to request depending on # of values desired.
            }

            return ReturnVal;
        }

        /// <summary>
        /// The table goes in byte 3 and the count in byte 5; byte 4 stays 0.
        /// </summary>
        public byte[] BuildCommand(byte Table, byte NumberOfBytes)
        {
            //Need to populate proper bytes to request depending on # of values desired. //x18 = 24
            return new[] { (byte)0x1B, (byte)0x7E, (byte)0x67, Table, (byte)0x00 , NumberOfBytes };
        }

        // Just a function to check if data was stored into the array CurrentData
        public static void PrintCurrentData(byte[][] CurrentData)
        {
            // Writes to the console; null rows are reported rather than skipped.
            if (CurrentData == null || CurrentData.Length == 0)
            {
                Console.WriteLine("CurrentData is empty or null.");
                return;
            }

            for (int i = 0; i < CurrentData.Length; i++)
            {
                if (CurrentData[i] == null)
                {
                    Console.WriteLine($"CurrentData[{i}] is null.");
                }
                else
                {
                    for (int j = 0; j < CurrentData[i].Length; j++)
                    {
                        Console.WriteLine($"CurrentData[{i}][{j}] = 0x{CurrentData[i][j]:X2}");
                    }
                }
            }
        }

        // Read in the byte[][] back from the printer and interogate where each map value is and populate it.
        public void PopulateCurrentValues(string[][] parsedMapTable, byte[][] receivedData, byte[][] tableNbytes)
        {
            // Appends each "byte.bit" field's value twice to its map row. receivedData[k] must be
            // the reply for tableNbytes[k]. Column 2 is the field width in bits, and column 3 is
            // the table number.
            byte bitSelectionFormat;

            int tableindex = 0;

            try
            {
                for (int i = 0; i < parsedMapTable.Length; i++) //pull the current values off of the printer while we are already cycling through it all
                {
                    // Length < 5 limits column 1 to forms such as "12.3".
                    if (parsedMapTable[i][1].IndexOf('.', 0) != -1 && parsedMapTable[i].Length > 3 && parsedMapTable[i][1].Length < 5 && parsedMapTable[i][1] != "00")// it has a dot in it
                    {
                        var VariableTable = parsedMapTable[i][1].Split('.');
                        var RemValue = Convert.ToByte(VariableTable[0]);
                        var startBit = Convert.ToInt32(VariableTable[1]);

                        //Find where the Table is in the array of tables
                        for (int j = 0; j < tableNbytes.Length; j++)
                        {
                            // If no entry matches, tableindex keeps the value from the previous
                            // row, or 0 at first.
                            if (tableNbytes[j][0].ToString() == parsedMapTable[i][3])
                            {
                                tableindex = j;
                                break;
                            }
                        }

                        var NumofBytes = Convert.ToByte(parsedMapTable[i][2]);
                        var numOfBytesToConvert = 0;
                        byte bitMask = 0;

                        if (NumofBytes < 8) // this will convert a range of bytes into bits and then convert those bits to decimal
                        {
                            for (int x = 0; x < NumofBytes; x++)
                            {
                                // A width of 3 gives mask 0b111 = 7.
                                bitMask = (byte)((bitMask << 1) + 1);
                            }
                            try
                            {
                                if (parsedMapTable[i][3] != null)
                                {
                                    bitSelectionFormat = receivedData[tableindex][RemValue];
                                }
                                else { return; }
                                bitMask <<= startBit;
                                // Example: byte 0xB4, start bit 2, width 3 gives mask 0x1C; 0xB4 &
                                // 0x1C = 0x14, and shifting right by 2 gives 5.
                                bitSelectionFormat = (byte)((bitSelectionFormat & bitMask) >> startBit);
                                AppendValues(ref parsedMapTable[i], bitSelectionFormat.ToString(), bitSelectionFormat.ToString());
                            }
                            catch(IndexOutOfRangeException)
                            {
                                // The row gets no appended values and the loop moves on.
                                OutputControl.PrintMessage($"[Warning] Skipped field '{parsedMapTable[i][0]}' at table {tableindex}, byte {RemValue}");
                                continue;
                            }
                        }
                        else //just copy over the bytes straight over since it is an 8 incrimented byte amount  // this is for fields that are 8-bits wide
                        {
                            bitSelectionFormat = 0;
                            double bitSelectionFormat2 = 0;
                            if ((NumofBytes % 8) == 0)
                            {
                                // For a 16-bit field the first byte is the high one: 0x01 then
                                // 0x2C gives 300.
                                numOfBytesToConvert = NumofBytes / 8;

                                try
                                {
                                    for (int a = 0; a < numOfBytesToConvert; a++)
                                    {
                                        bitSelectionFormat2 = (long)bitSelectionFormat2 << 8 | receivedData[tableindex][RemValue + a];

                                    }
                                    AppendValues(ref parsedMapTable[i], bitSelectionFormat2.ToString(), bitSelectionFormat2.ToString());
                                }
                                catch (IndexOutOfRangeException)
                                {
                                    OutputControl.PrintMessage($"[Warning] Skipped field '{parsedMapTable[i][0]}' at table {tableindex} (byte index: {RemValue + numOfBytesToConvert - 1})");
                                    continue;
                                }
                            }
                            else
                            {
                                // Widths of 8 or more that are not a multiple of 8 only raise this
                                // box, and the row gets no value.
                                System.Windows.Forms.MessageBox.Show("Program Not Set Up for Map table");
                            }
                        }

                        bitMask = 0;
                    }
                }
            }
            catch (Exception ae)
            {
                // Any other exception ends the whole pass; rows not yet reached get no values.
                OutputControl.PrintMessage("Error occurred populating parsed map table " + ae.Message);
                OutputControl.PrintMessage("Where: " + ae.StackTrace);
            }
        }


        /// <summary>
        /// Builds MainForm.ConfigGroupNValues with one array per group name from column 1 of the
        /// option rows. Each array holds the name followed by its variable names. parsedOptionArray
        /// must not be empty.
        /// </summary>
        public void ConfigGroupItemsNValues(string[][] parsedOptionArray)
        {
            int x = 1;
            int j;

            // x starts at 1 for the first row's group and grows at each change between
            // neighbouring rows.
            for (int i = 1; i < parsedOptionArray.Length; i++)
            {
                if (parsedOptionArray[i - 1][1] != parsedOptionArray[i][1])
                {
                    x++;
                }
            }

            MainForm.ConfigGroupNValues = new string[x][];
            MainForm.ConfigGroupNValues[0] = new string[1];
            MainForm.ConfigGroupNValues[0][0] = parsedOptionArray[0][1];

            x = 1;
            for (int i = 1; i < parsedOptionArray.Length; i++)
            {
                if (parsedOptionArray[i - 1][1] != parsedOptionArray[i][1])
                {
                    MainForm.ConfigGroupNValues[x] = new string[1];
                    MainForm.ConfigGroupNValues[x][0] = parsedOptionArray[i][1];
                    x++;
                }
            }

            // A group name seen again is nulled here; the gaps are closed below.
            for (int i = 0; i < MainForm.ConfigGroupNValues.Length; i++)
            {
                for (int e = 0; e < MainForm.ConfigGroupNValues.Length - 1; e++)
                {
                    if (i != e)
                    {
                        if (MainForm.ConfigGroupNValues[i] != null && MainForm.ConfigGroupNValues[e] != null && MainForm.ConfigGroupNValues[i][0] == MainForm.ConfigGroupNValues[e][0])
                        { MainForm.ConfigGroupNValues[i] = null; }
                    }
                }
            }

            // Each pass shifts everything after the first null slot up by one. Repeated passes
            // leave the non-null entries together at the front, which the resize below relies on.
            for (int f = 0; f <= 1000; f++) // sloppy repetition to remove null values 
            {
                for (int i = 0; i < MainForm.ConfigGroupNValues.Length - 1; i++)
                {
                    if (MainForm.ConfigGroupNValues[i] == null || MainForm.ConfigGroupNValues[i].Length == 0)
                    {
                        MainForm.ConfigGroupNValues[i] = MainForm.ConfigGroupNValues[i + 1]; // push the next value into the first spot that is null
                        MainForm.ConfigGroupNValues[i + 1] = null; //remove the item that was shifted up to the previous spot
                    }
                }
            }
            j = 0;
            for (int i = 0; i < MainForm.ConfigGroupNValues.Length; i++) //find out how many null values are left so the array can be resized
            {
                if (MainForm.ConfigGroupNValues[i] != null)
                { j++; }
            }
            // Keeps the first j entries, which are the non-null ones after the shifting above.
            Array.Resize(ref MainForm.ConfigGroupNValues, j);

            // Must run after the group list is final, since it appends to each group's array in
            // place.
            PrinterVariables(parsedOptionArray);
        }
        
        // Sorts all of the different printer variables to their section group
        private void PrinterVariables(string[][] parsedOptionArray)
        {
            // Appends each option row's variable name (column 0) to its group's array; consecutive
            // rows with the same name add it once.
            int x = 0;
            string tempgrp = null;
            string temp = string.Empty;

            for (int i = 0; i < MainForm.ConfigGroupNValues.Length; i++) // for each group
            {
                tempgrp = MainForm.ConfigGroupNValues[i][0];
                x = 0;
                for (int j = 0; j < parsedOptionArray.Length; j++) //find all of the variables that belong to it
                {
                    if (parsedOptionArray[j][1] == tempgrp)
                    {
                        if (temp != parsedOptionArray[j][0])
                        {
                            temp = parsedOptionArray[j][0];
                            Array.Resize(ref MainForm.ConfigGroupNValues[i], MainForm.ConfigGroupNValues[i].Length + 1);
                            MainForm.ConfigGroupNValues[i][MainForm.ConfigGroupNValues[i].Length - 1] = temp;
                            x++;
                        }
                    }
                }
            }
        }

        // Gets the VARIABLE NUMERICAL value of the map table
        public string GetCurrentVal(string printerVar)
        {
            // Returns the map value for printerVar, or its option label when one matches. It first
            // writes "\0" into null last two columns of non-"setup" rows of
            // MainForm.ParsedMapTable, which the local ParsedMapTable also refers to. Rows need at
            // least two columns.
            string val = string.Empty;
            string[][] ParsedMapTable = MainForm.ParsedMapTable;
            string[][] ParsedOptTable = MainForm.ParsedOptTable;

            // Convert null to "\0" for faster/easier searching in future
            for (int i = 0; i < MainForm.ParsedMapTable.Length; i++)
            {
                if (MainForm.ParsedMapTable[i][MainForm.ParsedMapTable[i].Length - 1] == null && MainForm.ParsedMapTable[i][0].ToLower() != "setup")
                {
                    MainForm.ParsedMapTable[i][MainForm.ParsedMapTable[i].Length - 1] = "\0";
                }
                if (MainForm.ParsedMapTable[i][MainForm.ParsedMapTable[i].Length - 2] == null && MainForm.ParsedMapTable[i][0].ToLower() != "setup")
                {
                    MainForm.ParsedMapTable[i][MainForm.ParsedMapTable[i].Length - 2] = "\0";
                }
            }
            // Firmware_ID is looked up under the map's "Firmware" row name.
            if (printerVar == "Firmware_ID")
            {
                printerVar = "Firmware";
            }

            //Find the scanned printer var then the value next to it in the map table
            for (int i = 0; i < ParsedMapTable.Length; i++)
            {
                // Check for matching printer variable
                if (ParsedMapTable[i][0].ToLower() == printerVar.ToLower())
                {
                    // The last column holds the value appended by PopulateCurrentValues or
                    // UpdateParsedMapTable. Only the first matching row is used.
                    val = ParsedMapTable[i][ParsedMapTable[i].Length - 1];
                    break;
                }
            }
            //Find the scanned printer var then the equivalent "meaning" associated with that printervar VALUE in the opt file
            for (int i = 0; i < ParsedOptTable.Length; i++)
            {
                if (ParsedOptTable[i][0].ToLower() == printerVar.ToLower())
                {
                    // A label that starts with the value, has no '%' and does not start with 'S'
                    // replaces the value, minus its first two characters and any tabs. For
                    // example, value "1" with label "1 Fast" gives "Fast". Every matching opt row
                    // is checked, so a later match can change val again.
                    if (ParsedOptTable[i][1].ToLower() != "none" && !string.IsNullOrEmpty(val) && ParsedOptTable[i][2].IndexOf(val) == 0 && ParsedOptTable[i][2].IndexOf('%') == -1 && ParsedOptTable[i][2].IndexOf('S') != 0)//found the firstword - ignore if textvalue has % or S in it
                    {
                        val = ParsedOptTable[i][2].Remove(0, 2).Replace("\t", string.Empty);
                    }
                    // For labels holding both "%i" and "-", the text from "%i" on is appended with
                    // "%i" replaced by a space.
                    if (ParsedOptTable[i][2].IndexOf("%i") != -1 && ParsedOptTable[i][2].IndexOf("-") != -1)
                    {
                        val = val + " " + ParsedOptTable[i][2].Substring(ParsedOptTable[i][2].IndexOf("%i"));
                        val = val.Replace("%i", " ");
                    }
                }
            }
            return val;
        }

        /// <summary>
        /// Returns the first .opt file in the map file's folder, without subfolders, that has a
        /// line containing "model" whose tab-separated parts include modelToCheckFor as a
        /// substring, ignoring case. Returns null if none matches. An empty modelToCheckFor matches
        /// any such line, and file order is whatever Directory.GetFiles gives.
        /// </summary>
        public string FindOptFilebyModel(string modelToCheckFor, string mapFilePath)
        {
            string optFilePathThatMatches = null;

            string[] optFiles = Directory.GetFiles(Path.GetDirectoryName(mapFilePath), "*.opt", SearchOption.TopDirectoryOnly);

            foreach (string optfile in optFiles)
            {
                using (StreamReader optLine = new StreamReader(optfile))
                {
                    string fileLine = null;
                    while (!optLine.EndOfStream)
                    {
                        fileLine = optLine.ReadLine();
                        if (fileLine != null && fileLine.IndexOf("model", StringComparison.OrdinalIgnoreCase) != -1) // found the model section
                        {
                            // Check if any segment matches the model to check (case-insensitive)
                            if (fileLine.Split('\t').Any(s => s.IndexOf(modelToCheckFor, StringComparison.OrdinalIgnoreCase) != -1))
                            {
                                optFilePathThatMatches = optfile;
                                break;
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(optFilePathThatMatches))
                {
                    break; // exit loop early since match was found
                }
            }
            return optFilePathThatMatches;
        }

        /// <summary>
        /// Arrays cannot grow, so a copy two longer replaces the caller's array. Passing ref
        /// parsedMapTable[i] replaces that row in the table itself.
        /// </summary>
        public void AppendValues(ref string[] targetArray, string val1, string val2)
        {
            // Create a new array that's large enough to accommodate the existing values and two new values
            string[] newArray = new string[targetArray.Length + 2];

            // Copy the original values from the targetArray into the new array
            Array.Copy(targetArray, newArray, targetArray.Length);

            // Append the two new values to the end of the new array
            newArray[newArray.Length - 2] = val1;
            newArray[newArray.Length - 1] = val2;
            /* An example of a parsed Map table that's been appended to:
            [][]
            [0]: [ Main_light, 09.0, 4, 0, 24, 24 ]
            [1]: [ Main_medium, 09.0, 4, 9, 13, 13]
            ----- Populated value ------^  ^-- Numerical Value                */

            // Update the targetArray reference to point to the new array
            targetArray = newArray;
        }
    }
}
