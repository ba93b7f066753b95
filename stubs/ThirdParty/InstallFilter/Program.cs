// Stand-in for install-filter.exe, the Windows USB filter-driver installer that UsbFilter starts from
// "Third Party" with "install --device=USB\VID_xxxx.PID_yyyy" or "uninstall --all-devices". There is
// no driver to install here: each call is recorded (time and arguments) in install-filter.log beside
// the program, and it succeeds.
using System;
using System.IO;

namespace StandIn
{
    public static class InstallFilter
    {
        public static int Main(string[] args)
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install-filter.log");
            File.AppendAllText(log, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {string.Join(" ", args)}{Environment.NewLine}");
            return 0;
        }
    }
}
