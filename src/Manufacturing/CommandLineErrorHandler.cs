using System;

namespace DalriZo.Manufacturing
{
    public static class CommandLineErrorHandler
    {
        /// <summary>
        /// Handles command-line error reporting and Process_ID/Error_Code output.
        /// </summary>
        /// <param name="processId">Process ID (3 = CLI mode)</param>
        /// <param name="errorCode">Error or success code (10 = success)</param>
        /// <param name="message">Optional error message</param>
        public static void ExitWithError(int processId, int errorCode, string message = null)
        {
            if (!string.IsNullOrEmpty(message))
                Console.Error.WriteLine(message);

            Console.WriteLine();
            // The Process_ID and Error_Code lines go to standard output, while the message goes to
            // standard error, so callers can parse stdout alone.
            Console.WriteLine($"Process_ID={processId}");
            Console.WriteLine($"Error_Code={errorCode}");
            Console.Out.Flush();
            Console.Error.Flush();
            Environment.Exit(errorCode);
        }

        public static void ExitSuccess(int processId = 3)
        {
            Console.WriteLine();
            Console.WriteLine($"Process_ID={processId}");
            Console.WriteLine("Error_Code=10");
            Console.Out.Flush();
            Console.Error.Flush();
            // Exit code 10 means success, matching the Error_Code line printed above.
            Environment.Exit(10); // Success
        }
    }
}
