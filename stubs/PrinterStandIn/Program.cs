// Printer stand-in program: PrinterStandIn.exe [model [pid [firmware [serial-link|- [usb-port [address]]]]]]
// (defaults Edge+ 1051 PLUS-2-22-1 /dev/ttyUSB7 9300 127.0.0.1; "-" plays no serial printer). Network
// ports are 9100 and 9101 on that loopback address. Reads commands from stdin to change its state while it runs; quit or Ctrl+C
// ends it (a closed stdin does not).
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace StandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(int i, string fallback) => args.Length > i ? args[i] : fallback;
            string serial = Arg(3, "/dev/ttyUSB7");
            var printer = new PrinterStandIn(Arg(0, "Edge+"), Convert.ToInt32(Arg(1, "1051"), 16), Arg(2, "PLUS-2-22-1"),
                9100, 9101, int.Parse(Arg(4, "9300")), serial == "-" ? null : serial);
            printer.Address = System.Net.IPAddress.Parse(Arg(5, "127.0.0.1"));
            printer.Start();
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            Console.WriteLine($"{printer.Model} (VID {printer.Vid:X4} PID {printer.Pid:X4}) firmware {printer.Firmware}");
            Console.WriteLine($"network: {printer.Address}:{printer.NetworkPort} and :{printer.ConfigPort}");
            Console.WriteLine($"usb:     export {PrinterStandIn.UsbVariable}={printer.UsbEndpoint}");
            if (serial != "-")
            {
                Console.WriteLine($"serial:  {serial}; run TelleNo with LD_PRELOAD={Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libptyshim.so")}");
            }
            Console.WriteLine("commands: set table <t> <addr> <value> | set string <id> <text> | fault paperout|cover|jam|none | show | quit");
            new Thread(() => ReadCommands(printer, stop)) { IsBackground = true }.Start();
            stop.WaitOne();
            printer.Dispose();
        }

        private static void ReadCommands(PrinterStandIn printer, ManualResetEvent stop)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (w.Length == 5 && w[0] == "set" && w[1] == "table")
                        printer.Change(p => p.Table(Number(w[2]))[Number(w[3])] = Number(w[4]));
                    else if (w.Length >= 4 && w[0] == "set" && w[1] == "string")
                        printer.Change(p => p.Strings[Number(w[2])] = string.Join(" ", w.Skip(3)));
                    else if (w.Length == 2 && w[0] == "fault")
                        printer.Change(p => p.Fault = (Fault)Enum.Parse(typeof(Fault), w[1], true));
                    else if (w.FirstOrDefault() == "quit")
                        stop.Set();
                    else if (w.FirstOrDefault() != "show")
                        throw new FormatException("not a command");
                    Console.WriteLine(printer.Show());
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
                {
                    Console.WriteLine("? " + ex.Message);
                }
            }
        }

        private static byte Number(string text)
        {
            return text.StartsWith("0x") ? Convert.ToByte(text.Substring(2), 16) : byte.Parse(text);
        }
    }
}
