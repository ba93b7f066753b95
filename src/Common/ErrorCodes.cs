namespace DalriZo.Common
{
    /// <summary>
    /// First argument of CommandLineErrorHandler.ExitWithError: the Process_ID line. Every command
    /// line exit prints Process_ID=3.
    /// </summary>
    public static class ErrorClass
    {
        public const int SERIAL = 3;
    }

    /// <summary>
    /// Second argument of CommandLineErrorHandler.ExitWithError: the Error_Code line and exit code,
    /// numbered as the command line already prints them (20: the communication port failed).
    /// </summary>
    public static class ErrorCode
    {
        public const int OPEN_FAILED = 20;
    }
}
