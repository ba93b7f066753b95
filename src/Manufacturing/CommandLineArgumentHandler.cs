/*
 * Parses command-line arguments of the form key:value into a dictionary, checks them, and runs a
 * caller-supplied action for each key. HandleArguments calls ParseArguments, then
 * ValidateArguments, then requires an -exit key, and dispatches only when every earlier check
 * passes. Each failure and the final success go through CommandLineErrorHandler, which prints
 * Process_ID and Error_Code and ends the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalriZo.Manufacturing
{
    public class CommandLineContext
    {
        /// <summary>
        /// Keys are lowercased switch names such as -ser; values keep their case and may be empty.
        /// </summary>
        public Dictionary<string, string> ParsedArgs { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Non-empty means parsing or validation failed; HandleArguments prints it before exiting
        /// with code 12.
        /// </summary>
        public string ValidationMessage { get; set; } = string.Empty;
    }

    public class CommandLineArgumentHandler
    {
        private readonly Dictionary<string, Action<CommandLineContext>> _commandHandlers;

        /// <summary>
        /// The dictionary reference is stored as given; unless its comparer ignores case, its keys
        /// must be lowercase to match the parsed keys.
        /// </summary>
        public CommandLineArgumentHandler(Dictionary<string, Action<CommandLineContext>> handlers)
        {
            _commandHandlers = handlers;
        }

        public void HandleArguments(string[] args)
        {
            CommandLineContext context = ParseArguments(args);
            if (!ValidateArguments(context))
            {
                CommandLineErrorHandler.ExitWithError(3, 12, context.ValidationMessage);
                return;
            }

            // -exit itself is also looked up below, so the handler dictionary needs an -exit entry
            // or the run stops with error 13.
            if (!context.ParsedArgs.ContainsKey("-exit"))
            {
                CommandLineErrorHandler.ExitWithError(3, 14, "Missing -exit: command. No actions executed.");
                return;
            }

            // A registered null action is skipped by ?.Invoke; the first key without an entry ends
            // the process with code 13, after earlier handlers have already run.
            foreach (var kvp in context.ParsedArgs)
            {
                if (_commandHandlers.TryGetValue(kvp.Key, out Action<CommandLineContext> handler))
                {
                    handler?.Invoke(context);
                }
                else
                {
                    CommandLineErrorHandler.ExitWithError(3, 13, "Unknown command: " + kvp.Key);
                    return;
                }
            }

            CommandLineErrorHandler.ExitSuccess(3);
        }

        private CommandLineContext ParseArguments(string[] args)
        {
            var ctx = new CommandLineContext();

            foreach (var arg in args)
            {
                // Splits at the first colon only, so "-writecfg:C:\cfg.bin" gives key "-writecfg"
                // and value "C:\cfg.bin"; an argument with no colon gets an empty value.
                var parts = arg.Split(new[] { ':' }, 2); // always split from left to right
                var key = parts[0].ToLower();        // like -ser
                var value = parts.Length > 1 ? parts[1] : string.Empty;  // after first :

                // Keys compare after lowercasing, so "-ser:1" and "-SER:2" are duplicates; parsing
                // stops at the first duplicate and the remaining arguments are dropped.
                if (ctx.ParsedArgs.ContainsKey(key))
                {
                    ctx.ValidationMessage = $"Duplicate command: {key}";
                    return ctx;
                }

                ctx.ParsedArgs[key] = value;
            }

            return ctx;
        }

        private bool ValidateArguments(CommandLineContext context)
        {
            // A duplicate found during parsing fails here before any value checks.
            if (!string.IsNullOrEmpty(context.ValidationMessage))
                return false;

            // Only these four switches need a non-blank value; others, including -exit, may be
            // empty.
            if (context.ParsedArgs.ContainsKey("-ser") && string.IsNullOrWhiteSpace(context.ParsedArgs["-ser"]))
            {
                context.ValidationMessage = "Serial number (-ser:) is empty or missing.";
                return false;
            }

            if (context.ParsedArgs.ContainsKey("-writecfg") && string.IsNullOrWhiteSpace(context.ParsedArgs["-writecfg"]))
            {
                context.ValidationMessage = "Configuration path (-writecfg:) is empty or missing.";
                return false;
            }

            if (context.ParsedArgs.ContainsKey("-verifycfg") && string.IsNullOrWhiteSpace(context.ParsedArgs["-verifycfg"]))
            {
                context.ValidationMessage = "Configuration path (-verifycfg:) is empty or missing.";
                return false;
            }

            if (context.ParsedArgs.ContainsKey("-flash") && string.IsNullOrWhiteSpace(context.ParsedArgs["-flash"]))
            {
                context.ValidationMessage = "Firmware path (-flash:) is empty or missing.";
                return false;
            }

            return true;
        }
    }

}
