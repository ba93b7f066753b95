/*
 * Holds command-line settings and helpers. The communication method, CLI-mode flag and
 * message-suppression flag are static, so all callers share them, while an instance only carries a
 * MainForm reference. CheckForSuppressionAndDebug reads the arguments to set suppression, may
 * pause for a key press, then prints the welcome text. GetBaudRateCommand turns a baud string into
 * a standard rate and its command bytes, falling back to 19200.
 */
using System;
using System.Collections.Generic;
using DalriZo.Manufacturing;
using static DalriZo.MainForm;

namespace DalriZo.Utilities.Manufacturing
{
    public class CommandLineUtilities
    {
        public MainForm MainProgram { get; set; }

        /// <summary>
        /// The global communication method set by command-line arguments (default = USB).
        /// </summary>
        public static MainForm.Comm Comm { get; set; } = MainForm.Comm.USB;

        /// <summary>
        /// Indicates if the program is running in CLI mode.
        /// </summary>
        public static bool IsRunningCli { get; set; } = false;

        public static byte[] GetBaudRateCommand(string input, out string standardizedBaud)
        {
            // Null, empty or whitespace input returns the 19200 default without looking in the
            // map.
            if (string.IsNullOrWhiteSpace(input))
            {
                standardizedBaud = "19200";
                return new byte[] { 0x00, 0x02, 0x42 };
            }

            // Trimming and lowercasing lets " 115.2K " match the "115.2k" key and yield "115200".
            // For a known key the map's own array is returned, so changes to it persist.
            string normalizedInput = input.Trim().ToLower();

            if (BaudRateMap.TryGetValue(normalizedInput, out var result))
            {
                standardizedBaud = result.BaudRate;
                return result.Command;
            }

            // Default to 19.2k if the input is unrecognized
            standardizedBaud = "19200";
            return new byte[] { 0x00, 0x02, 0x42 };
        }

        /// <summary>
        /// Each rate is listed under its shorthand and its full number, with the same rate string
        /// and equal command bytes. Keys are lowercase to match the normalized input.
        /// </summary>
        static readonly Dictionary<string, (string BaudRate, byte[] Command)> BaudRateMap = new Dictionary<string, (string, byte[])>()
        {
            { "19.2k", ("19200", new byte[] { 0x00, 0x02, 0x42 }) },
            { "19200", ("19200", new byte[] { 0x00, 0x02, 0x42 }) },
            { "38.4k", ("38400", new byte[] { 0x02, 0x48, 0x26 }) },
            { "38400", ("38400", new byte[] { 0x02, 0x48, 0x26 }) },
            { "57.6k", ("57600", new byte[] { 0x02, 0x48, 0x39 }) },
            { "57600", ("57600", new byte[] { 0x02, 0x48, 0x39 }) },
            { "115.2k", ("115200", new byte[] { 0x02, 0x48, 0x73 }) },
            { "115200", ("115200", new byte[] { 0x02, 0x48, 0x73 }) },
            { "230.4k", ("230400", new byte[] { 0x02, 0x48, 0xE6 }) },
            { "230400", ("230400", new byte[] { 0x02, 0x48, 0xE6 }) },
            { "460.8k", ("460800", new byte[] { 0x02, 0x48, 0x2E }) },
            { "460800", ("460800", new byte[] { 0x02, 0x48, 0x2E }) }
        };
        
        public static bool SuppressMessages { get; set; } = false;

        public CommandLineUtilities() { }

        public CommandLineUtilities(MainForm mainProgram)
        {
            MainProgram = mainProgram;
        }

        public static void ShowWelcomeMessage()
        {
            OutputControl.PrintMessage("Welcome to TelleNo Command-Line Interface", false);
            OutputControl.PrintMessage("Processing your commands...", false);
        }

        public static void CheckForSuppressionAndDebug(string[] args)
        {
            bool debug = false;
            // Flags are applied in order and ignore case, so the last of -s and -u wins: "-s -u"
            // leaves messages unsuppressed.
            foreach (string arg in args)
            {
                if (arg.Equals("-u", StringComparison.OrdinalIgnoreCase))
                    SuppressMessages = false;
                if (arg.Equals("-s", StringComparison.OrdinalIgnoreCase))
                    SuppressMessages = true;
                if (arg.Equals("-d", StringComparison.OrdinalIgnoreCase))
                    debug = true;
            }

            // With -d, the welcome text waits for a key press on the console.
            if (debug)
            {
                Console.WriteLine("Press any key to continue...");
                Console.ReadKey();
            }

            ShowWelcomeMessage();
        }
    }
}
