/*
 * Turns the command-line arguments of a manufacturing run into actions on a printer.
 * HandleArguments parses each "key:value" argument into a dictionary and folds short aliases into
 * long names. It then picks the model, builds a communication string and initializes that link
 * once. After validation it runs each remaining key through the handler table filled by
 * InitializeCommandLineHandlers. Handlers share state through MainForm statics and this instance:
 * -readconfig leaves the parsed map and option tables and an expected snapshot, which -writeconfig
 * and the deferred verification read, so -readconfig must come before both. When the configuration
 * forces sales mode, a smaller flag set is accepted and the serial link is built from port and
 * baud.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using DalriZo.Common;
using DalriZo.Communication;
using DalriZo.Configuration;
using DalriZo.Utilities;
using DalriZo.Utilities.Manufacturing;
using TelleNo.Common;

namespace DalriZo.Manufacturing
{
    /// <summary>
    /// HandleArguments is the only public method here that runs commands; the constructor only
    /// prepares the handler table and shared helpers.
    /// </summary>
    public class CommandLineHandler
    {
        public static class CommandLineVersion
        {
            // Version reported by "ttcli -vers". This is independent of the
            // application's own version number.
            public static readonly string CliVersion = "1.1";
        }

        // === Sales-mode allowlist (ASCII only) ===
        private static readonly HashSet<string> SalesAllowedFlags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "-m","-model",
        "-p","-port",
        "-b","-baud",
        "-f","-flash",
        "-x","-exit",
        "-h","-help","-v","-vers","-u"
    };

        /// <summary>
        /// Maps a model string, compared case-insensitively, to groups of file-name tokens used by
        /// the sales-mode -flash check. A name passes when it contains any token from any group, so
        /// splitting tokens into groups only changes how the expected text reads in the error
        /// message.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, string[][]>
    SalesFirmwareNameTokenSetsByModel = new System.Collections.Generic.Dictionary<string, string[][]>(System.StringComparer.OrdinalIgnoreCase)
{
    // EDGE accepts "EDGE" or "E"
    { Printers.EDGE.ToString(), new[] { new[] { "EDGE" }, new[] { "E" } } },

    // EDGE PLUS accepts "PLUS" or "R"
    { Printers.EDGEPLUS.ToString(), new[] { new[] { "PLUS" }, new[] { "R" } } },

    // E950: accept E950 or any letter form
    { Printers.M950.ToString(), new[] { new[] { "E950" }, new[] { "IUU","IUN","V","S","U","W","H" } } },
};


        // Works for token sets: the name matches when it contains any token of any set
        private static bool SalesNameMatchesModelTokenSets(string fileName, string modelToken, out string expectation)
        {
            // expectation stays null on blank input and on every path that returns true, so
            // callers print a hint only after a real token miss.
            expectation = null;
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(modelToken)) return false;

            // Only the file-name part is tested, uppercased with the invariant culture, so folder
            // names never match a token. "c:\edge\x.cbt" is tested as "X.CBT", which holds neither
            // "EDGE" nor "E".
            var upper = Path.GetFileName(fileName).ToUpperInvariant();

            string[][] sets;
            // A model with no entry, or with an empty group list, is not restricted, and any file
            // name passes.
            if (!SalesFirmwareNameTokenSetsByModel.TryGetValue(modelToken, out sets) || sets == null || sets.Length == 0)
            {
                // No rule defined → don't block
                return true;
            }

            // Any token of any set passes
            foreach (var set in sets)
            {
                if (set == null || set.Length == 0) continue;
                for (int i = 0; i < set.Length; i++)
                {
                    var t = set[i];
                    // Tokens are compared as substrings with ordinal matching after both sides are
                    // uppercased. A one-letter token such as "E" therefore matches any name
                    // holding that letter anywhere, including the extension. "PLUS-2.21.CBT"
                    // passes the EDGEPLUS entry through "PLUS".
                    if (!string.IsNullOrWhiteSpace(t) &&
                        upper.IndexOf(t.ToUpperInvariant(), StringComparison.Ordinal) >= 0)
                    {
                        return true;
                    }
                }
            }

            // Build a human-readable expectation: (A, B) OR (C)...
            var opts = new System.Collections.Generic.List<string>();
            // The groups are rebuilt as text only after no token matched; for the M950 entry this
            // yields "(E950) OR (IUU, IUN, V, S, U, W, H)".
            foreach (var set in sets)
            {
                if (set != null && set.Length > 0)
                    opts.Add("(" + string.Join(", ", set) + ")");
            }
            expectation = string.Join(" OR ", opts);

            return false;
        }


        /// <summary>
        /// Keyed by the canonical flag text left after ApplyAliases, plus "-h". Each handler
        /// receives the whole parsed context, so it can read other flags such as -comm.
        /// </summary>
        private readonly Dictionary<string, Action<CommandLineContext>> _commandHandlers;
        private readonly MainForm _mainProgram;
        private readonly BitsAndStringsHandler _bitsAndStringsHandler;

        /// <summary>
        /// Static, so the value is shared by every instance and outlives any one handler object.
        /// </summary>
        private static string _savedBaudRate;

        /// <summary>
        /// Built by the -readconfig handler from the .cfg file and read by RunConfigVerification.
        /// It stays null when -readconfig was not given, which that method reports as an error.
        /// </summary>
        private ConfigSnapshot _expectedSnapshot;

        /// <summary>
        /// Set by the -verifyconfig handler, so verification runs in PerformDeferredActions after
        /// every other command rather than at its position in the argument loop.
        /// </summary>
        private bool _verifyConfigRequested;


        /// <summary>
        /// Static property over the static field, so a value written through it is seen by every
        /// caller.
        /// </summary>
        public static string SavedBaudRate
        {
            get => _savedBaudRate;
            set => _savedBaudRate = value;
        }
        /// <summary>
        /// The handlers are lambdas over this instance. They read _mainProgram and
        /// _bitsAndStringsHandler when invoked, not when registered, so the order of the
        /// assignments below only matters for the descriptor registration.
        /// </summary>
        public CommandLineHandler(MainForm mainForm)
        {
            _mainProgram = mainForm;
            _verifyConfigRequested = false;

            _bitsAndStringsHandler = new BitsAndStringsHandler(_mainProgram);
            _commandHandlers = new Dictionary<string, Action<CommandLineContext>>();

            //Init Static Device translation table(Centralized)
            MainForm.Config.UsbDeviceDescriptors.RegisterDescriptorsConfig();

            InitializeCommandLineHandlers();
        }


        /// <summary>
        /// Set only from MainForm.Config.ForceSalesPreview at the start of HandleArguments. It
        /// changes which flags are allowed, how the comm string is built, the help text, the
        /// validation rules and the -flash name check.
        /// </summary>
        private bool _salesMode = false;

        /// <summary>
        /// The phases run in a fixed order: parse, sales-mode switch, aliases, a lone -help or
        /// -vers, the sales allowlist, the model, the comm string, one-time link init, validation,
        /// the -exit check, the handler loop, deferred verification, then ExitSuccess. Each failure
        /// goes through CommandLineErrorHandler.ExitWithError with its own pair of numbers.
        /// </summary>
        public void HandleArguments(string[] args)
        {


            // Small helper to copy a value from alias → canonical if needed.
            void ApplyAliases(CommandLineContext ctx)
            {
                // Moves an alias value to its long name. When both are given, the long name's
                // value is kept and the alias is dropped: "-m:A -model:B" leaves only "-model" =
                // "B".
                void Move(string from, string to)
                {
                    if (ctx.ParsedArgs.ContainsKey(from))
                    {
                        if (!ctx.ParsedArgs.ContainsKey(to))
                            ctx.ParsedArgs[to] = ctx.ParsedArgs[from];
                        ctx.ParsedArgs.Remove(from);
                    }
                }



                // Short → long
                Move("-m", "-model");
                Move("-p", "-port");
                Move("-b", "-baud");
                Move("-f", "-flash");

                // Empty-value flags: remove the alias (don’t inject) so the existing
                // zero-arg path (vers/help) can trigger and avoid duplicate "-vers".
                if (ctx.ParsedArgs.ContainsKey("-v"))
                {
                    // Valueless flags follow the same rule. "-v" becomes "-vers" with an empty
                    // value, so a run with only "-v" leaves one key and reaches the early -vers
                    // branch.
                    if (!ctx.ParsedArgs.ContainsKey("-vers")) ctx.ParsedArgs["-vers"] = string.Empty;
                    ctx.ParsedArgs.Remove("-v");
                }
                if (ctx.ParsedArgs.ContainsKey("-x"))
                {
                    if (!ctx.ParsedArgs.ContainsKey("-exit")) ctx.ParsedArgs["-exit"] = string.Empty;
                    ctx.ParsedArgs.Remove("-x");
                }

                // "-sales" is removed before the allowlist check, so passing it never fails that
                // check; sales mode itself comes only from the configuration.
                if (ctx.ParsedArgs.ContainsKey("-sales")) ctx.ParsedArgs.Remove("-sales");
            }
            // ParseArguments stops at the first repeated key, so arguments after it are absent
            // from the context.
            var context = ParseArguments(args);

            // Sales mode is set before the early -help branch so that PrintHelpAndExit prints the
            // sales text.
            if (MainForm.Config.ForceSalesPreview)
            {
                _salesMode = true;
                OutputControl.PrintMessage("[CLI] Sales mode active (Serial-only, -flash only).", false);
            }
            ApplyAliases(context);

            // Handle -vers or -help early, before other checks
            if (context.ParsedArgs.Count == 1)
            {
                // -help and -vers short-circuit only when they are the sole key. "-vers -x" has
                // two keys and falls through to the model check. "-h" is not aliased, so both
                // spellings are tested.
                if (context.ParsedArgs.ContainsKey("-help") || context.ParsedArgs.ContainsKey("-h"))
                {
                    _commandHandlers["-help"](context);
                    return;
                }

                if (context.ParsedArgs.ContainsKey("-vers"))
                {

                    _commandHandlers["-vers"](context);
                    return;
                }
            }


            // Sales mode: only the allowed flags
            if (_salesMode)
            {
                // Runs after ApplyAliases, so short forms have already become long names. Any key
                // outside SalesAllowedFlags, compared case-insensitively, is rejected; -comm is
                // one such key.
                foreach (var k in context.ParsedArgs.Keys)
                {
                    if (!SalesAllowedFlags.Contains(k))
                        CommandLineErrorHandler.ExitWithError(3, 13,
                            "Sales mode: unsupported flag '" + k + "'. Allowed: -flash, -model|-m, -port|-p, -baud|-b, -help|-h, -vers|-v, -exit|-x.");
                }
            }

            // === MODEL AND COMM PARSING SECTION ===
            var model = context.ParsedArgs.ContainsKey("-model") ? context.ParsedArgs["-model"] : null;

            // A model is required in both modes, before any communication setup.
            if (string.IsNullOrWhiteSpace(model))
                CommandLineErrorHandler.ExitWithError(3, 12, "Missing model (-m: or -model:).");


            // Handle all printer aliases (TR80, M950, E950, etc.), before NormalizeModelName
            if (Printers.PrinterAliasMap.TryGetValue(model, out var aliasPrinter))
            {
                model = aliasPrinter.ToString();  // <--- "TR80" or "M950"
            }

            // The normalized name becomes MainForm.Model, which later steps read: the USB init,
            // the sales file-name check and the TR80 test in -flash all use it.
            var normalizedModel = CommModelRegistry.NormalizeModelName(model);
            MainForm.Model = normalizedModel;

            MainForm.pid = DalriZo.Common.DeviceInitializer.GetPidFromModel(normalizedModel); // needed for USB INIT

            // === Build 'comm' for both CLI and Sales
            string commStr = null;

            // In sales mode, "-m:EDGE -p:COM4" with no baud builds
            // "serial:COM4:115200:NONE:NONE:1:8". That string has seven colon-separated parts,
            // which the Serial case below requires.
            if (_salesMode)
            {
                // Sales mode: derive serial from -port/-baud, ignore -comm completely
                var salesPort = context.ParsedArgs.ContainsKey("-port") ? context.ParsedArgs["-port"] : null;

                if (string.IsNullOrWhiteSpace(salesPort))
                    CommandLineErrorHandler.ExitWithError(3, 12, "Missing port (-p: or -port:).");

                // === Port existence check (raw name) ===
                var ports = System.IO.Ports.SerialPort.GetPortNames();
                // The port must appear in SerialPort.GetPortNames, compared case-insensitively, so
                // "com4" matches "COM4". The error lists every name found.
                if (!ports.Contains(salesPort, StringComparer.OrdinalIgnoreCase))
                {
                    CommandLineErrorHandler.ExitWithError(
                        3, 23,
                        "Port not found: " + salesPort + ". Available: " + string.Join(", ", ports));
                }

                // A missing -baud defaults to 115200. The raw text, not the parsed number, goes
                // into the comm string.
                string baudStr = context.ParsedArgs.ContainsKey("-baud") ? context.ParsedArgs["-baud"] : "115200";

                // === Validate baud rate ===
                if (!int.TryParse(baudStr, out int baudVal))
                {
                    CommandLineErrorHandler.ExitWithError(3, 12,
                        "Invalid baud rate: " + baudStr + ". Must be a numeric value.");
                }

                // Only these five rates pass; 57600, for example, parses as a number but is
                // rejected.
                var supported = new int[] { 9600, 19200, 115200, 230400, 460800 };
                if (!supported.Contains(baudVal))
                {
                    CommandLineErrorHandler.ExitWithError(3, 12,
                        string.Format("Unsupported baud rate: {0}. Supported values: {1}",
                            baudVal,
                            string.Join(", ", supported)));
                }

                // Fixed sane framing for “sales”
                string parity = "NONE";
                string flow = "NONE";
                string stop = "1";
                string data = "8";

                commStr = string.Format("serial:{0}:{1}:{2}:{3}:{4}:{5}",
                                        salesPort, baudStr, parity, flow, stop, data);
            }
            else
            {
                // Non-sales mode: -comm is required (unchanged)
                commStr = context.ParsedArgs.ContainsKey("-comm") ? context.ParsedArgs["-comm"] : null;
                // Outside sales mode, the whole link description comes from -comm, for example
                // "serial:COM3:19200:NONE:NONE:1:8" or "usb".
                if (string.IsNullOrWhiteSpace(commStr))
                    CommandLineErrorHandler.ExitWithError(3, 12, "Missing comm (-comm:).");
            }

            // Splitting on every colon puts the transport in the first part and its parameters
            // after it; "usb" yields a single part.
            var commParts = commStr.Split(':');
            // === Check the first token only ===
            var baseComm = commParts[0]; // "usb", "serial", or "network"

            // Parsing ignores case, so "usb", "USB" and "Usb" all select MainForm.Comm.USB.
            if (!Enum.TryParse(baseComm, true, out MainForm.Comm parsedComm))
                CommandLineErrorHandler.ExitWithError(3, 12, "Unsupported communication type '" + baseComm + "'.");

            // The check uses the normalized name, while the error text shows the model after alias
            // mapping.
            if (!CommModelRegistry.IsSupportedModel(parsedComm, normalizedModel))
                CommandLineErrorHandler.ExitWithError(3, 12,
                    string.Format("Model '{0}' is not supported for Comm '{1}'.", model, parsedComm));

            // ComMenuItmChk records the chosen link for later steps: the -ser handler picks its
            // transport from it, and -flash uses it to decide on the reset.
            MainForm.ComMenuItmChk = parsedComm;
            OutputControl.PrintMessage($"[CLI] Comm: {parsedComm}, Model: {normalizedModel}");

            // === CALL DEVICE INIT ONCE, before handling other commands ===
            try
            {
                // The link is initialized once here, before validation and before any command, so
                // every handler finds it configured. Any exception thrown in this block is
                // reported as a single "Failed to configure communication" error.
                switch (parsedComm)
                {
                    case MainForm.Comm.USB:
                        {
                            // Hand the model and VID to the unified CLI USB init.
                            if (!Common.DeviceInitializer.TryInitializeUsbInterfaceForCli(MainForm.Model, MainForm.vid, out string usbInitError))
                            {
                                CommandLineErrorHandler.ExitWithError(3, 22, usbInitError);
                            }
                            break;
                        }


                    case MainForm.Comm.Serial:
                        // Parts map by position: [1] port, [2] baud, [3] parity, [4] flow control
                        // (stored as SerialComPortHS), [5] stop bits, [6] data bits. The values
                        // are stored as text with no further checks here.
                        if (commParts.Length != 7)
                        {
                            CommandLineErrorHandler.ExitWithError(3, 12,
                                "Invalid serial parameters. Expected: -comm:serial:ComPort:Baud:Parity:FlowControl:StopBits:DataBits");
                        }

                        MainForm.SerialComPort = commParts[1];
                        MainForm.SerialComPortBaudRt = commParts[2];
                        MainForm.SerialComPortParity = commParts[3];
                        MainForm.SerialComPortHS = commParts[4];
                        MainForm.SerialComPortStopBits = commParts[5];
                        MainForm.SerialComPortDataBits = commParts[6];

                        OutputControl.PrintMessage($"[CLI] Serial Config: {MainForm.SerialComPort}, {MainForm.SerialComPortBaudRt}, {MainForm.SerialComPortParity}, {MainForm.SerialComPortHS}, {MainForm.SerialComPortStopBits}, {MainForm.SerialComPortDataBits}");
                        break;

                    case MainForm.Comm.Network:
                        // The address comes from the settings, as the Port -> Network menu takes it.
                        MainForm.IPAddrText = MainForm.Config.IPAddress;
                        break;

                    // LPTx gets no setup in this step.
                    case MainForm.Comm.LPTx:

                        break;


                }
            }
            catch (Exception ex)
            {
                CommandLineErrorHandler.ExitWithError(3, 20, "Failed to configure communication: " + ex.Message);
            }

            // === VALIDATION ===
            if (!ValidateArguments(context))
            {
                CommandLineErrorHandler.ExitWithError(3, 12, "Invalid arguments.");

            }

            // Handle exit case separately
            if (!context.ParsedArgs.ContainsKey("-exit"))
            {
                // -exit is required for any command to run, and this check comes after the link
                // has already been initialized.
                CommandLineErrorHandler.ExitWithError(3, 14, "Missing -exit: command. No actions executed.");
            }

            // === EXECUTION PHASE ===
            foreach (var key in context.ParsedArgs.Keys)
            {
                // In sales mode, keys outside this list are skipped without error; "-u" passes the
                // allowlist but is skipped here.
                if (_salesMode && key != "-flash" && key != "-help" && key != "-h" && key != "-vers" && key != "-exit" && key != "-model" && key != "-port" && key != "-baud" && key != "-f" && key != "-m" && key != "-p" && key != "-b")
                    continue;

                // The keys skipped here have no entry in _commandHandlers, so skipping them keeps
                // the else branch from reporting them as unknown commands.
                if (key == "-exit") continue; // Deferred until the end
                if (key == "-model" || key == "-m") continue; // Already processed
                if (key == "-port" || key == "-p") continue; // Processed with comm
                if (key == "-baud" || key == "-b") continue; // Processed with comm
                if (key == "-comm") continue; // Processed with model
                if (key == "-u" || key == "-d" || key == "-s") continue; // Processed with SetMessageLevel
                if (string.IsNullOrEmpty(key)) continue;

                // Commands run in the dictionary's enumeration order, so -writeconfig relies on
                // -readconfig having run before it in this loop; -verifyconfig only sets a flag. A
                // handler's exception becomes one error naming the key, and a key with no handler
                // is reported as unknown.
                if (_commandHandlers.TryGetValue(key, out var handler))
                {
                    try
                    {
                        handler?.Invoke(context);
                    }
                    catch (Exception ex)
                    {
                        CommandLineErrorHandler.ExitWithError(3, 60, $"Command '{key}' failed with exception: {ex.Message}");
                    }
                }
                else
                {
                    CommandLineErrorHandler.ExitWithError(3, 13, $"Unknown command: {key}");
                }
            }

            //Special deferred commands
            PerformDeferredActions();

            // Success is reported after the command loop and the deferred verification.
            CommandLineErrorHandler.ExitSuccess(3);
        }

        /// <summary>
        /// Each handler reads its own value from context.ParsedArgs by its canonical key. That key
        /// is present because the loop only invokes a handler for a key it found.
        /// </summary>
        private void InitializeCommandLineHandlers()
        {
            // Prints the CLI version string, which is separate from the application version, and
            // reports success itself.
            _commandHandlers["-vers"] = context =>
            {
                Console.WriteLine("TelleNo CLI Version: " + CommandLineVersion.CliVersion);
                CommandLineErrorHandler.ExitSuccess(3);
            };

            _commandHandlers["-help"] = _ =>
            {
                PrintHelpAndExit();
            };

            // ApplyAliases does not fold "-h" into "-help", so "-h" needs its own entry; it shares
            // the same delegate.
            _commandHandlers["-h"] = _commandHandlers["-help"];

            _commandHandlers["-ser"] = context =>
            {
                // ValidateArguments has already rejected an empty -ser value before this handler
                // runs.
                var serialNumber = context.ParsedArgs["-ser"];
                var comm = context.ParsedArgs.ContainsKey("-comm") ? context.ParsedArgs["-comm"] : null;

                // -comm is tested here only for presence and for the error text. The transport
                // itself is chosen from ComMenuItmChk, which was set during init.
                if (string.IsNullOrEmpty(comm))
                {
                    CommandLineErrorHandler.ExitWithError(3, 20, "Missing required communication port (-comm:).");
                }

                // Sets a static transport on BitsAndStringsHandler to match the link chosen in
                // HandleArguments. Network needs none, because IPAddrText was set during init.
                switch (MainForm.ComMenuItmChk)
                {
                    case MainForm.Comm.USB:
                        BitsAndStringsHandler.Print2Usb = new Print2USB();
                        break;
                    case MainForm.Comm.Serial:
                        BitsAndStringsHandler.Port = _mainProgram.serialPort3;
                        break;
                    case MainForm.Comm.LPTx:
                        BitsAndStringsHandler.LptComm = new LptComm();
                        break;
                    case MainForm.Comm.Network:
                        // The address was taken from the settings during init. No extra steps needed here.
                        break;
                    default:
                        CommandLineErrorHandler.ExitWithError(3, 20, "Unsupported comm port: " + comm);
                        break;
                }

                // Passes the serial number with the name "SerialNumber"; a false result is
                // reported as a write failure.
                if (!_bitsAndStringsHandler.HandleBitsAndStrings(serialNumber, "SerialNumber"))
                {
                    CommandLineErrorHandler.ExitWithError(3, 31, "Failed to write serial number to device.");
                }
            };

            _commandHandlers["-readconfig"] = context =>
            {
                var rawCfg = context.ParsedArgs["-readconfig"];
                if (string.IsNullOrWhiteSpace(rawCfg))
                    CommandLineErrorHandler.ExitWithError(3, 12, "Missing config file path.");

                // A relative path is tried against the current directory first, then against
                // TelleNoDirectories.ConfigPath. "config.cfg" tries "<cwd>\config.cfg" and then
                // the config folder. For a rooted path, Path.Combine returns that path itself, so
                // the fallback tests the same file.
                string configPath = Path.IsPathRooted(rawCfg)
                    ? rawCfg
                    : Path.Combine(Directory.GetCurrentDirectory(), rawCfg);

                if (!File.Exists(configPath))
                {
                    string tryConfigs = Path.Combine(TelleNoDirectories.ConfigPath, rawCfg);
                    if (File.Exists(tryConfigs)) configPath = tryConfigs;
                    else CommandLineErrorHandler.ExitWithError(3, 12, "Config file not found: " + rawCfg);
                }


                //  --- map/opt files are discovered from firmware, not from the .cfg
                var configTool = new PrinterConfigTool();

                // 1) read the CFG: one "name value" line per field, applied to the map below
                var cfgLines = PrinterConfigTool.ParseConfigFile(configPath);

                // 2) Find the firmware revision    
                string FWRevision = Common.DeviceConfigManager.FindModelFwRev(_mainProgram);
                // The firmware revision is read from the printer and selects the map file, so the
                // link must already work when this handler runs.
                if (string.IsNullOrWhiteSpace(FWRevision))
                    CommandLineErrorHandler.ExitWithError(3, 22, "Failed to determine modelFromPrinter from firmware.");

                OutputControl.PrintMessage("Firmware revision: \"" + FWRevision + "\"");

                // 3) Find the map file based on Most Recent matching fw version and file name only
                string mapPath = FileUtilities.GetLatestMapFilePath(FWRevision, TelleNoDirectories.ConfigPath);
                // GetLatestMapFilePath picks the map from the revision and the config folder; a
                // path that does not exist is reported with its full text.
                if (!File.Exists(mapPath))
                    CommandLineErrorHandler.ExitWithError(3, 12, "Map file not found: " + mapPath);

                // Must be set here to correlate the opt to the map
                MainForm.ParsedMapTable = PrinterConfigTool.ParseMapFile(mapPath);


                // 4) In the map look for an option file— build a path to the matching opt file
                //    ParsedMapTable[0][1] is the model named on the map's first row

                string optPath = configTool.FindOptFilebyModel(MainForm.ParsedMapTable[0][1], mapPath);
                // The opt file is found from the model named in the map, so the map must be parsed
                // first. Its rows are then grouped by ConfigGroupItemsNValues before the CFG
                // values are merged into the map.
                if (string.IsNullOrWhiteSpace(optPath))
                    CommandLineErrorHandler.ExitWithError(3, 12, "Missing option file.");

                // 5) Load opt and configure groups/fields (MainForm.ConfigGroupNValues)
                MainForm.ParsedOptTable = PrinterConfigTool.ParseOptFile(optPath);
                // Must run after ParseOptFile, whose rows it groups.
                configTool.ConfigGroupItemsNValues(MainForm.ParsedOptTable); // fills ConfigGroupNValues

                // 6) Append each field's CFG value to its map row
                MainForm.ParsedMapTable = PrinterConfigTool.UpdateParsedMapTable(MainForm.ParsedMapTable, cfgLines);

                // Logging
                OutputControl.PrintMessage("[CLI] Config file '" + configPath + "' loaded and map/opt files processed.");

                //  Build the snapshot for comparison ---
                _expectedSnapshot = DalriZo.Common.DeviceConfigManager.BuildSnapshotFromConfigFile(configPath);

            };

            // -writeconfig command (deferred via method)
            _commandHandlers["-writeconfig"] = context =>
            {
                // Must have loaded config first
                if (MainForm.ParsedMapTable == null || MainForm.ParsedMapTable.Length == 0)
                    CommandLineErrorHandler.ExitWithError(3, 40, "No config loaded. Run -readconfig first.");

                // Reaching here requires a non-empty ParsedMapTable, which -readconfig sets. The
                // form is passed as both arguments of WriteConfiguration.
                OutputControl.PrintMessage("[CLI] Starting Write Configuration...");

                var ok = Common.DeviceConfigManager.WriteConfiguration(_mainProgram, _mainProgram);
                if (!ok)
                    CommandLineErrorHandler.ExitWithError(3, 43, "Write configuration failed.");

                OutputControl.PrintMessage("[CLI] WriteConfig completed.");
            };

            // -verifyconfig – defers verification after all other commands complete
            _commandHandlers["-verifyconfig"] = context =>
            {
                // Any value, such as "-verifyconfig:yes", is rejected. "-verifyconfig:" with
                // nothing after the colon parses to an empty value and is accepted.
                if (!string.IsNullOrEmpty(context.ParsedArgs["-verifyconfig"]))
                {
                    CommandLineErrorHandler.ExitWithError(3, 12,
                        "-verifyconfig should not take a value. Use simply -verifyconfig.");
                }

                _verifyConfigRequested = true; // defer execution until after all other commands
                return;
            };


            _commandHandlers["-flash"] = context =>
            {
                // ParseArguments already trimmed the value. This step also drops outer quotes:
                // "\"C:\fw\a.cbt\"" becomes C:\fw\a.cbt, while spaces inside the path are kept.
                // The existence test below runs only for a non-empty path; an empty one falls
                // through to the directory search.
                var flashPath = context.ParsedArgs.ContainsKey("-flash") ? context.ParsedArgs["-flash"] : null;
                // strip any accidental quotes just in case
                flashPath = flashPath?.Trim().Trim('"');

                // Verify the specified file exists
                if (!string.IsNullOrWhiteSpace(flashPath) && !File.Exists(flashPath))
                    CommandLineErrorHandler.ExitWithError(3, 50, $"Firmware file not found: {flashPath}");

                // Sales mode: the firmware file name must match the selected model
                if (_salesMode)
                {
                    string salesModel = MainForm.Model;
                    // In sales mode the name check runs before the directory search. An empty path
                    // makes the helper return false with a null expectation, so the message
                    // carries no expected-name hint.
                    if (!SalesNameMatchesModelTokenSets(flashPath, salesModel, out string expectation))
                    {
                        CommandLineErrorHandler.ExitWithError(3, 51,
                            "Firmware file \"" + Path.GetFileName(flashPath) + "\" does not match expected naming for " + salesModel + ". " +
                            (string.IsNullOrEmpty(expectation) ? "" : "Expected name to include: " + expectation + "."));
                    }
                }

                // If no file specified, look for one in the current directory
                if (string.IsNullOrWhiteSpace(flashPath))
                {
                    // The patterns are tried in this order, and the first pattern with any match
                    // wins. Within it, the first entry returned by Directory.GetFiles is taken, so
                    // with both "a.sbt" and "b.cbt" present, "b.cbt" is used.
                    string[] searchPatterns = new[] { "*.cbt", "*.sbt", "*.prn" };

                    foreach (var pattern in searchPatterns)
                    {
                        var found = Directory.GetFiles(Environment.CurrentDirectory, pattern);
                        if (found.Length > 0)
                        {
                            flashPath = found[0]; // Automatically select the first found
                            OutputControl.PrintMessage($"[CLI] No file specified. Using found file: {Path.GetFileName(flashPath)}");
                            break;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(flashPath))
                        CommandLineErrorHandler.ExitWithError(3, 50, "No file specified and no *.cbt, *.sbt, or *.prn files found in the current directory.");
                }

                // Pre-flash firmware comparison to avoid unnecessary flashing
                bool skipFlash = false;

                // The version pre-check runs only while CommandLineUtilities.IsRunningCli is true.
                // A match sets skipFlash, and the handler returns before any FlashProcessor is
                // created.
                if (CommandLineUtilities.IsRunningCli)
                {

                    // Read current printer firmware
                    var printerFw = Common.DeviceConfigManager.FindModelFwRev(_mainProgram);
                    if (string.IsNullOrWhiteSpace(printerFw))
                        CommandLineErrorHandler.ExitWithError(3, 22, "Unable to read firmware ID from printer.");

                    OutputControl.PrintMessage($"Firmware revision: {printerFw}");

                    // Get file name without extension
                    var fileFw = Path.GetFileNameWithoutExtension(flashPath);

                    // The variant-aware comparison is used only for the TR80 model with a .cbt
                    // file; every other model or extension goes through the normalized string
                    // comparison below.
                    bool isTr80 = string.Equals(MainForm.Model, Printers.TR80.ToString(), StringComparison.OrdinalIgnoreCase);
                    string ext = Path.GetExtension(flashPath)?.ToLowerInvariant();

                    if (isTr80 && string.Equals(ext, ".cbt", StringComparison.OrdinalIgnoreCase))
                    {
                        // TR80 compare: "TR80-01-208.cbt" vs "TR80M-01-208.cbt" (variant-aware)                                                                   
                        // Parse CBT filename
                        if (!FirmwareMatcher.TryParseCbt(flashPath,
                                out string fileModel, out string fileCbtVar, out int fileRev))
                        {
                            CommandLineErrorHandler.ExitWithError(3, 12,
                                "[CLI] TR80 CBT filename not in expected format (TR80-01-208.cbt): " +
                                Path.GetFileName(flashPath));
                        }

                        // Parse printer firmware
                        string printerModel = "";
                        int printerRev = -1;
                        string printerVariant = null;

                        if (!FirmwareMatcher.TryParsePrinterRev(printerFw,
                                out printerModel, out printerRev, out printerVariant))
                        {
                            CommandLineErrorHandler.ExitWithError(3, 12,
                                "[CLI] Unable to parse TR80 printer firmware string: " + printerFw);
                        }

                        // A version match needs the model, compared case-insensitively, and the
                        // integer revision to agree; the variant is compared only after that.
                        bool modelMatch = string.Equals(fileModel, printerModel,
                                                            StringComparison.OrdinalIgnoreCase);
                        bool revMatch = (fileRev == printerRev);

                        bool sameVersion = modelMatch && revMatch;

                        // On a version match, the printer must report a variant equal to the
                        // file's, including case, for the flash to be skipped; a missing or
                        // different variant is an error and no flash follows. On a mismatch the
                        // variant is not compared and flashing proceeds. The proceed message pads
                        // the revision to three digits: model "X", revision 5 and variant "M"
                        // print "X-005 (variant M)".
                        if (sameVersion)
                        {
                            // If we're skipping, DO NOT print “Will flash…”
                            if (string.IsNullOrEmpty(printerVariant))
                            {
                                // Printer didn’t report the device type → ambiguous
                                CommandLineErrorHandler.ExitWithError(3, 22,
                                    "[CLI] TR80 variant not reported by printer; refusing to flash to avoid a cross-variant mismatch.");
                            }

                            // Require exact match for TR80 variant: TR80 vs TR80M
                            if (string.Equals(fileCbtVar, printerVariant, StringComparison.Ordinal))
                            {
                                skipFlash = true;
                                OutputControl.PrintMessage(
                                    "[CLI] TR80 firmware '" + printerFw +
                                    "' (variant " + printerVariant + ") already installed. Skipping flash.");
                            }
                            else
                            {
                                CommandLineErrorHandler.ExitWithError(3, 12,
                                    "[CLI] TR80 variant mismatch: file=" + fileCbtVar +
                                    " ↔ printer=" + printerVariant +
                                    ". Aborting to avoid flashing the wrong image.");
                                // (no "Will flash" message when skipping)
                            }
                        }
                        else
                        {
                            // Only print “Will flash…” when we are NOT skipping
                            OutputControl.PrintMessage(
                                string.Format(
                                    "[CLI] Proceeding with flash. File: \"{0}\" → Printer: {1}-{2:000}{3}",
                                    Path.GetFileName(flashPath),
                                    printerModel, printerRev,
                                    string.IsNullOrEmpty(printerVariant) ? "" : " (variant " + printerVariant + ")"));
                        }                            

                    }
                    else
                    {
                        // Normalize: strip '-', '_', spaces, and trailing '*' before comparing
                        var normPrinterFw = NormalizeFirmware(printerFw);
                        // Both sides lose '-', '_', spaces and trailing '*', then are compared
                        // ignoring case. Printer "EDGE-2-21*" and file "edge_2_21.cbt" give
                        // "EDGE221" and "edge221", so the flash is skipped.
                        var normFileFw = NormalizeFirmware(fileFw);

                        if (string.Equals(normPrinterFw, normFileFw, StringComparison.OrdinalIgnoreCase))
                        {
                            skipFlash = true;
                            OutputControl.PrintMessage($"[CLI] Firmware '{printerFw}' already up to date. Skipping flash.");
                        }
                        else
                        {
                            OutputControl.PrintMessage(
                                $"[CLI] Firmware revision: \"{printerFw}\" Image file name: \"{fileFw}\". " +
                                $"Continue to flash...");
                        }
                    }
                }
                // --- Only short-circuit if we are running CLI ---

                if (CommandLineUtilities.IsRunningCli && skipFlash)
                {
                    // Skip USB init + flash entirely when firmware already matches
                    return;
                }

                // --- END version pre-check ---               



                // --- Flash requested  USB/Serial init is handled ---

                var flashProcessor = new DalriZo.Common.FlashProcessor(
                    MainForm.Model, _mainProgram, _mainProgram.MainStatusStrip, default);

                // A false result from FlashFirmware is reported as a flash failure, and the USB
                // reset below runs only after a successful flash.
                bool success = flashProcessor.FlashFirmware(flashPath);
                if (!success)
                    CommandLineErrorHandler.ExitWithError(3, 52, "[CLI] Firmware flashing failed.");

                // A USB flash ends with the printer's Reset, as the Download button sends it; a
                // serial flash ends when the image stops.
                if (MainForm.ComMenuItmChk == MainForm.Comm.USB)
                    flashProcessor.ResetPrinterAfterFlash();

                OutputControl.PrintMessage(Environment.NewLine + "[CLI]Firmware flash completed successfully.");
            };
        }

        /// <summary>
        /// Prints one of two texts, chosen by _salesMode, then reports success. It is reached
        /// through the -help and -h handlers.
        /// </summary>
        private void PrintHelpAndExit()
        {
            if (_salesMode)
            {
                Console.WriteLine();
                Console.WriteLine("TelleNo CLI (Sales)");
                Console.WriteLine("---------------------");
                Console.WriteLine("Purpose: Flash printer firmware over SERIAL.");
                Console.WriteLine();
                Console.WriteLine("Required:");
                Console.WriteLine("  -m | -model:<EDGE|PLUS|E950>");
                Console.WriteLine("  -p | -port:<COMx>");
                Console.WriteLine("  -f | -flash:<file.cbt>");
                Console.WriteLine("  -x | -exit");
                Console.WriteLine();
                Console.WriteLine("Optional:");
                Console.WriteLine("  -b | -baud:<rate>  (default 115200)");
                Console.WriteLine("                     Supported: 9600, 19200, 115200, 230400, 460800");
                Console.WriteLine("  -h | -help         (this help)");
                Console.WriteLine("  -v | -vers         (version)");
                Console.WriteLine("  -u | -u            (verbose)");
                Console.WriteLine();
                Console.WriteLine("Examples:");
                Console.WriteLine("  ttcli -m:EDGE -p:COM4 -f:\"EDGE-2.21.cbt\" -x");
                Console.WriteLine("  ttcli -m:PLUS -p:COM3 -b:115200 -f:\"PLUS-2.21.cbt\" -x");
                Console.WriteLine("  ttcli -m:E950 -p:COM6 -f:\"M950-2.10.cbt\" -x");
                Console.WriteLine("  ttcli -h");

                // If ExitSuccess returns, this return keeps the general help from following the
                // sales text.
                CommandLineErrorHandler.ExitSuccess(3);
                return;
            }

            // Non-sales, legacy help
            Console.WriteLine("\nTact Tool Command Line Interface - Usage Help");
            Console.WriteLine("--------------------------------------------------");
            Console.WriteLine("Required:");
            Console.WriteLine("  -comm:<type:...>     Communication type and parameters.");
            Console.WriteLine("                       Supported types:");
            Console.WriteLine("                         -comm:usb");
            Console.WriteLine("                         -comm:serial:COMx:baud:parity:flow:stop:data");
            Console.WriteLine("  -model:<model>       Target printer model (see list below).");
            Console.WriteLine("  -exit                Terminates CLI execution after commands.");
            Console.WriteLine();

            Console.WriteLine("Optional:");
            Console.WriteLine("  -ser:<serial>        Programs serial number.");
            Console.WriteLine("  -flash:<file>        Flashes firmware (.cbt/.sbt/.prn).");
            Console.WriteLine("  -readconfig:<cfg>    Reads a .cfg file and loads expected values.");
            Console.WriteLine("  -writeconfig         Programs the loaded configuration to printer.");
            Console.WriteLine("  -verifyconfig        Verifies current printer config vs loaded config.");
            Console.WriteLine("  -vers                Displays CLI application version.");
            Console.WriteLine("  -h or -help          Displays this help message.");
            Console.WriteLine();

            Console.WriteLine("Supported Printer Models:");
            Console.WriteLine("  EDGE");
            Console.WriteLine("  EDGEP");
            Console.WriteLine("  TR80");
            Console.WriteLine("  M9000V1");
            Console.WriteLine("  M9000V2");
            Console.WriteLine("  M9000V3");
            Console.WriteLine("  E880");
            Console.WriteLine("  BOHAWS");
            Console.WriteLine("  BOHAWST2");
            Console.WriteLine("  M950");
            Console.WriteLine("  ULTRA");
            Console.WriteLine();

            Console.WriteLine("Model Name Aliases (Shorthand):");
            Console.WriteLine("  E950  ->  Epic 950");
            Console.WriteLine("  EDGE  ->  Epic Edge");
            Console.WriteLine("  PLUS  ->  Epic Edge+");
            Console.WriteLine("  M9K1  ->  M9000 V1");
            Console.WriteLine("  M9K2  ->  M9000 V2");
            Console.WriteLine("  M9K3  ->  M9000 V3");
            Console.WriteLine("  BHS1  ->  BOHAWS");
            Console.WriteLine("  BHS2  ->  BOHAWST2");
            Console.WriteLine("  ULT1  ->  Ultra");
            Console.WriteLine();

            Console.WriteLine("Examples:");
            Console.WriteLine("  ttcli -comm:usb -model:BOHAWST2 -flash:\"c:\\fw images\\T2\\boha_printer_update.sbt\" -exit");
            Console.WriteLine("  ttcli -comm:serial:COM3:19200:NONE:NONE:1:8 -model:M950 -readconfig:config.cfg -verifyconfig -exit");
            Console.WriteLine("  ttcli -comm:serial:COM3:115200:NONE:NONE:1:8 -model:PLUS -readconfig:config.cfg -writeconfig -verifyconfig -exit");
            Console.WriteLine("  ttcli -comm:usb -model:E950 -ser:S123456789 -exit");

            CommandLineErrorHandler.ExitSuccess(3);
        }

        /// <summary>
        /// Each argument is split at its first colon only: "-comm:serial:COM3:19200:NONE:NONE:1:8"
        /// gives key "-comm" and value "serial:COM3:19200:NONE:NONE:1:8". Keys are lowercased with
        /// the current culture. Values keep their case but lose surrounding spaces, and a bare flag
        /// such as "-x" gets an empty value.
        /// </summary>
        private CommandLineContext ParseArguments(string[] args)
        {
            var context = new CommandLineContext();
            foreach (var arg in args)
            {
                var parts = arg.Trim().Split(new[] { ':' }, 2);
                var key = parts[0].ToLower();
                var value = parts.Length > 1 ? parts[1].Trim() : string.Empty;

                // A key repeated after lowercasing records a message and returns at once. "-ser:A
                // -SER:B" keeps only "-ser" = "A" and drops every later argument. "-m" and
                // "-model" are different keys here; ApplyAliases resolves them later.
                if (context.ParsedArgs.ContainsKey(key))
                {
                    context.ValidationMessage = $"Duplicate command: {key}";
                    return context;
                }

                context.ParsedArgs[key] = value;
            }
            return context;
        }
        /// <summary>
        /// Uppercases with the invariant culture, then matches the EDGE and M9000 families by
        /// prefix and TR80, BOHAWST2 and M950 by exact name. "edgeplus" gives true, and a blank
        /// model gives false.
        /// </summary>
        private static bool RequiresFwCheck(string normalizedModel)
        {
            if (string.IsNullOrWhiteSpace(normalizedModel)) return false;

            // Normalize to uppercase for stable comparison
            normalizedModel = normalizedModel.ToUpperInvariant();

            return
                normalizedModel.StartsWith("EDGE") ||
                normalizedModel.StartsWith("M9000") ||
                normalizedModel == Printers.TR80.ToString() ||
                normalizedModel == Printers.BOHAWST2.ToString() ||
                normalizedModel == Printers.M950.ToString();
        }


        //  === VALIDATION ===
        private bool ValidateArguments(CommandLineContext context)
        {
            // Runs after the link is initialized and checks only presence or emptiness. On failure
            // it stores a reason in context.ValidationMessage and returns false. In sales mode
            // only model and port are checked, in both spellings.
            if (_salesMode)
            {
                // Sales requires a model and a port
                if (!context.ParsedArgs.ContainsKey("-model") && !context.ParsedArgs.ContainsKey("-m"))
                {
                    context.ValidationMessage = "Missing model (-m: or -model:).";
                    return false;
                }
                if (!context.ParsedArgs.ContainsKey("-port") && !context.ParsedArgs.ContainsKey("-p"))
                {
                    context.ValidationMessage = "Missing port (-p: or -port:).";
                    return false;
                }
                return true;
            }

            // An optional flag given with an empty value fails; a flag that is absent passes.
            if (context.ParsedArgs.ContainsKey("-comm") && string.IsNullOrWhiteSpace(context.ParsedArgs["-comm"]))
            {
                context.ValidationMessage = "Communication port (-comm:) is empty or missing.";
                return false;
            }

            if (context.ParsedArgs.ContainsKey("-ser") && string.IsNullOrWhiteSpace(context.ParsedArgs["-ser"]))
            {
                context.ValidationMessage = "Serial number (-ser:) is empty or missing.";
                return false;
            }

            if (context.ParsedArgs.ContainsKey("-readconfig") && string.IsNullOrWhiteSpace(context.ParsedArgs["-readconfig"]))
            {
                context.ValidationMessage = "Configuration path (-readconfig:) is empty or missing.";
                return false;
            }

            // An empty -flash is only a warning, printed unless
            // CommandLineUtilities.SuppressMessages is set, because the -flash handler then
            // searches the current directory.
            if (context.ParsedArgs.ContainsKey("-flash") && string.IsNullOrWhiteSpace(context.ParsedArgs["-flash"]) && !CommandLineUtilities.SuppressMessages)
            {
                Console.WriteLine("[CLI] Warning: No path specified for -flash. Will attempt default.");
            }

            return true;
        }

        private void PerformDeferredActions()
        {

            // Called after the command loop, so verification reads the printer after any
            // -writeconfig or -flash in the same run.
            if (_verifyConfigRequested) RunConfigVerification();

        }

        private void RunConfigVerification()
        {

            // Verification needs the snapshot built by -readconfig; without it an error is
            // reported.
            if (_expectedSnapshot == null)
            {
                CommandLineErrorHandler.ExitWithError(3, 40, "-verifyconfig requires -readconfig:<cfgfile> earlier in the command line.");
            }

            OutputControl.PrintMessage("[CLI] Reading configuration table for verification...");

            // Only snapshot values whose field ID is in OriginFieldIDsFromOpt are compared. If
            // that set is null, the ?. yields null, which is not true, so no value is kept. Any
            // exception from reading, filling or comparing is reported with its message only.
            try
            {
                // 1) Read actual device values by field name
                var deviceConfig = Common.DeviceConfigManager.ReadDeviceConfig(_mainProgram);

                // 2) Fill the writable field IDs (OriginFieldIDs) for the CFG-derived snapshot
                DalriZo.Common.DeviceConfigManager.PopulateOriginFieldIDs(_expectedSnapshot,
                                                                                MainForm.ParsedMapTable,
                                                                                MainForm.ParsedOptTable);

                // 3) Build a Field-ID-keyed expected dictionary from the snapshot
                var expectedByFieldId = _expectedSnapshot.Values
                                             .Where(kvp => _expectedSnapshot.OriginFieldIDsFromOpt?.Contains(kvp.Key) == true)
                                             .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                // 4) Compare snapshot dictionaries (expected vs actual)
                var mismatches = Common.DeviceConfigManager.CompareSnapshots(expectedByFieldId, deviceConfig);


                // 5) Report results
                if (mismatches.Count == 0)
                {
                    Console.WriteLine("\n[VERIFY] Configuration verified successfully.");
                }
                else
                {
                    // The plural follows the count: one difference prints "1 mismatch", three
                    // print "3 mismatches".
                    Console.WriteLine($"\n[VERIFY] {mismatches.Count} mismatch{(mismatches.Count > 1 ? "es" : "")} found:");
                    foreach (var m in mismatches)
                    {
                        Console.WriteLine("Field: " + m.FieldID + "\n  Expected: " + m.Expected + "\n  Actual  : " + m.Actual);
                    }

                    // Every mismatch is printed first, then a single error covers them all.
                    CommandLineErrorHandler.ExitWithError(3, 44, "\n[VERIFY] Configuration mismatch detected.");
                }

            }

            catch (Exception ex)
            {
                CommandLineErrorHandler.ExitWithError(3, 42, ex.Message);
            }
        }

        // ==================== Version Compare Helpers ====================

        // Normalizes firmware strings by stripping common separators and
        // trailing artifacts that appear in readbacks and filenames.
        // Examples transformed:
        //   "PLUS-2-22-1"     -> "PLUS221"
        //   "PLUS-2-22-1*"    -> "PLUS221"
        //   "M9000-V2-1-3*"   -> "M9000V213"
        //   "M9000 V2 1 3"    -> "M9000V213"
        //   "E950-V-2-10"     -> "E950V210"
        internal static string NormalizeFirmware(string s)
        {
            // Null, empty or whitespace-only input gives an empty string.
            if (string.IsNullOrWhiteSpace(s)) return string.Empty;

            // Trim whitespace/newlines and trailing '*'
            s = s.Trim().TrimEnd('*', '\r', '\n');

            var sb = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                // Only these three separators are removed; dots and every other character stay, so
                // "2.21" keeps its dot.
                if (ch == '-' || ch == '_' || ch == ' ') continue; // strip separators
                sb.Append(ch);
            }
            return sb.ToString();
        }

    }
}
