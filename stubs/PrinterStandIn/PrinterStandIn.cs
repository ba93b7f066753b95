// Printer stand-in: plays one ticket printer for TelleNo (there is no printer on these machines).
// It answers the commands TelleNo sends (DeviceConfigManager, MainForm*, FlashProcessor, the Sales
// and print-validation windows) from its own state (tables, strings, status, clock, files) on three
// links at once: TCP (network link, ports 9100 and 9101), the USB link of the LibUsbDotNet stand-in
// (TCP loopback, framing in Links.cs) and a serial pty (Links.cs). Replies are the same on every link.
// Each link is parsed as a byte stream: a known command is handled where it starts, also inside print
// data; other bytes are print data, counted per job (a job ends after 1 s of silence or when its TCP
// connection closes). After the bootloader query or speed switch (02 42 / 02 48 <code>) other bytes
// are a firmware image instead, swallowed and counted until 1 s of silence; a Reset (1B 7E 58) while a
// print job is open turns that job into a firmware image (a USB flash has no other marker). Opening a
// file needs a correct authorize answer first for the models and links AuthorizeNeeded names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIn
{
    public enum Fault
    {
        None,
        PaperOut,
        Cover,
        Jam,
    }

    public sealed partial class PrinterStandIn : IDisposable
    {
        /// <summary>The commands the printer knows, hex; "?" is any byte, "..." runs to a 00, "#" is a count of bytes that follow.</summary>
        private static readonly string[][] Commands = new[]
        {
            "1B 79 ?",                  // diagnostic-mode preamble
            "1B 7E 7E ?",               // diagnostic mode: 01 enter, FF leave
            "1B 7E 72 ?",               // string field read (05 = firmware revision)
            "1B 7E 66",                 // firmware revision (TR80)
            "1B 7E 67 ? ? ?",           // table read: table, 00, count
            "1B 7E 77 ? ...",           // string write: bank, ASCII, 00
            "1B 7E 62 ? ? ? ?",         // bits write: page, address, mask, value
            "1B 7E 63 ? ? #",           // bytes write: page, address, n, n bytes MSB first
            "1B 7E 61",                 // file system: authorize
            "1B 7E 4F ? ? ...",         // open file: 72 read / 77 write, 20, name, 00
            "1B 7E 52 ? ?",             // read file: count, little-endian
            "1B 7E 57",                 // write file: length (2, little-endian) and data follow
            "1B 7E 43",                 // close file
            "1B 7E 44",                 // list directory
            "1B 7E 58",                 // reset
            "00 02 ?",                  // printer information, serial form
            "02 4B",                    // firmware revision
            "02 42",                    // bootloader revision; the bootloader listens
            "02 45",                    // flash id
            "02 48 ?",                  // bootloader speed switch
            "05 14",                    // mechanism status (ENQ 20)
            "05 65",                    // select left mechanism
            "05 64",                    // select right mechanism
            "1B 52 73",                 // print preamble
            "1B 43 ? ?",                // repeat count, MSB first
            "1D 79",                    // status
            "1B 46 53 ? ? ? ? ? ? ?",   // clock set: s m h dow date month year, BCD
            "1B 46 47",                 // clock get
            "1B 46 43 ?",               // clock calibrate
        }.Select(c => c.Split(' ')).ToArray();

        private enum Mode { Command, Bootloader, Flashing, AuthAnswer, WriteLength, WriteData }

        /// <summary>Parser state of one link.</summary>
        private sealed class Link
        {
            public readonly string Name;
            public readonly List<byte> Pending = new List<byte>();
            public Mode Mode;
            public int Needed;
            public int Printing;
            public int Flashed;
            public DateTime LastSeen = DateTime.Now;

            public Link(string name)
            {
                Name = name;
            }
        }

        private readonly object _gate = new object();
        private readonly Random _random = new Random();
        private byte[] _challenge;
        private TimeSpan _clockOffset;
        private string _openFile;
        private bool _openForWrite;
        private int _openPosition;

        public string Model { get; }
        public int Vid { get; } = 0x0613;
        public int Pid { get; }
        public string Bootloader { get; set; } = "BOOT-1.04";
        public byte[] FlashId { get; set; } = { 0xEF, 0x40, 0x16 };

        /// <summary>Table pages of 256 bytes, created zeroed when first used.</summary>
        public Dictionary<byte, byte[]> Tables { get; } = new Dictionary<byte, byte[]>();

        /// <summary>String fields by bank; 05 is the firmware revision, 04 the serial number.</summary>
        public Dictionary<byte, string> Strings { get; } = new Dictionary<byte, string>();

        public Dictionary<string, List<byte>> Files { get; } = new Dictionary<string, List<byte>>();

        /// <summary>Bytes of print data per ended job, in arrival order.</summary>
        public List<int> PrintJobs { get; } = new List<int>();

        /// <summary>Size of the last firmware image received.</summary>
        public int FlashBytes { get; private set; }

        public Fault Fault { get; set; }
        public bool DiagnosticMode { get; private set; }
        public bool Authorized { get; private set; }
        public byte Calibration { get; private set; }

        public Action<string> Log { get; set; } = Console.WriteLine;

        public string Firmware => Strings.TryGetValue(5, out string fw) ? fw : string.Empty;

        /// <summary>The models whose file commands need an authorize first, on serial and on USB.</summary>
        private bool AuthorizeNeeded(Link link)
        {
            return (link.Name == "serial" && (Model == "Edge" || Model == "Edge+" || Model == "M950"))
                || (link.Name == "usb" && (Model == "TR80" || Model == "M9000 V2" || Model == "M9000 V3"));
        }

        public byte[] Table(byte page)
        {
            if (!Tables.TryGetValue(page, out byte[] table))
            {
                Tables[page] = table = new byte[256];
            }
            return table;
        }

        /// <summary>Changes the state between exchanges.</summary>
        public void Change(Action<PrinterStandIn> change)
        {
            lock (_gate) change(this);
        }

        public string Show()
        {
            lock (_gate)
            {
                var text = new StringBuilder($"{Model}: diagnostic mode {(DiagnosticMode ? "on" : "off")}, fault {Fault}, authorized {Authorized}\n");
                foreach (var s in Strings) text.AppendLine($"string {s.Key:X2} = \"{s.Value}\"");
                foreach (var t in Tables) text.AppendLine($"table {t.Key}: " + string.Join(" ", t.Value.Select((v, i) => v == 0 ? null : $"{i}={v}").Where(x => x != null)));
                foreach (var f in Files) text.AppendLine($"file {f.Key}: {f.Value.Count} bytes");
                return text.Append($"print jobs (bytes): {string.Join(", ", PrintJobs)}; last firmware image: {FlashBytes} bytes").ToString();
            }
        }

        /// <summary>Takes bytes the host sent on a link; returns the replies, one array per USB transfer.</summary>
        private List<byte[]> Feed(Link link, byte[] data, int count)
        {
            lock (_gate)
            {
                link.LastSeen = DateTime.Now;
                link.Pending.AddRange(data.Take(count));
                return Parse(link, false);
            }
        }

        /// <summary>The link went quiet: a partial command is print data, a job or firmware image ends.</summary>
        private void Flush(Link link)
        {
            lock (_gate)
            {
                Parse(link, true);
                if (link.Mode == Mode.Flashing)
                {
                    FlashBytes = link.Flashed;
                    Write(link, $"firmware image ended: {FlashBytes} bytes");
                }
                if (link.Mode == Mode.Flashing || link.Mode == Mode.Bootloader)
                {
                    link.Mode = Mode.Command;
                }
                if (link.Printing > 0)
                {
                    PrintJobs.Add(link.Printing);
                    link.Printing = 0;
                    Write(link, $"print job #{PrintJobs.Count} ended: {PrintJobs.Last()} bytes");
                }
            }
        }

        private List<byte[]> Parse(Link link, bool end)
        {
            var replies = new List<byte[]>();
            byte[] b = link.Pending.ToArray();
            int p = 0;
            int printed = 0;
            int printStart = -1;
            int flashed = 0;
            while (p < b.Length)
            {
                int avail = b.Length - p;
                int used;
                if (link.Mode == Mode.Flashing)
                {
                    used = avail;
                    flashed += used;
                    link.Flashed += used;
                }
                else if (link.Mode == Mode.AuthAnswer || link.Mode == Mode.WriteLength)
                {
                    used = link.Mode == Mode.AuthAnswer ? 4 : 2;
                    if (avail < used) break;
                    TakeAnswerOrLength(link, b.Skip(p).Take(used).ToArray());
                }
                else if (link.Mode == Mode.WriteData)
                {
                    used = Math.Min(avail, link.Needed);
                    if (_openFile != null && _openForWrite)
                    {
                        Files[_openFile].AddRange(b.Skip(p).Take(used));
                    }
                    link.Needed -= used;
                    link.Mode = link.Needed == 0 ? Mode.Command : Mode.WriteData;
                    Write(link, $"write file data: {used} bytes to {_openFile ?? "(no open file)"}");
                }
                else
                {
                    used = CommandLength(b, p, out string[] command);
                    if (used < 0 && !end) break;
                    if (used > 0)
                    {
                        replies.AddRange(Handle(link, string.Join(" ", command), b.Skip(p).Take(used).ToArray()));
                    }
                    else if (link.Mode == Mode.Bootloader)
                    {
                        link.Mode = Mode.Flashing;
                        link.Flashed = 0;
                        continue;
                    }
                    else
                    {
                        // Print data runs to the next byte that may start a command.
                        used = 1;
                        while (p + used < b.Length && Array.IndexOf(new byte[] { 0x00, 0x02, 0x05, 0x1B, 0x1D }, b[p + used]) < 0) used++;
                        link.Printing += used;
                        printed += used;
                        printStart = printStart < 0 ? p : printStart;
                    }
                }
                p += used;
            }
            if (printed > 0)
            {
                Write(link, $"<- {Hex(b.Skip(printStart).ToArray(), printed)}  print data {printed} bytes ({link.Printing} in this job so far)");
            }
            if (flashed > 0)
            {
                Write(link, $"firmware data {flashed} bytes ({link.Flashed} so far)");
            }
            link.Pending.Clear();
            link.Pending.AddRange(b.Skip(p));
            return replies;
        }

        /// <summary>Length of the command at b[p]; 0 when none starts there, -1 when more bytes are needed.</summary>
        private static int CommandLength(byte[] b, int p, out string[] command)
        {
            int result = 0;
            command = null;
            foreach (string[] c in Commands)
            {
                int length = Match(c, b, p);
                if (length > 0)
                {
                    command = c;
                    return length;
                }
                result = Math.Min(result, length);
            }
            return result;
        }

        private static int Match(string[] c, byte[] b, int p)
        {
            for (int i = 0; i < c.Length; i++)
            {
                if (p + i >= b.Length) return -1;
                if (c[i] == "...")
                {
                    int nul = Array.IndexOf(b, (byte)0, p + i);
                    return nul < 0 ? -1 : nul - p + 1;
                }
                if (c[i] == "#")
                {
                    int length = i + 1 + b[p + i];
                    return p + length <= b.Length ? length : -1;
                }
                if (c[i] != "?" && Convert.ToByte(c[i], 16) != b[p + i]) return 0;
            }
            return c.Length;
        }

        private void TakeAnswerOrLength(Link link, byte[] bytes)
        {
            if (link.Mode == Mode.AuthAnswer)
            {
                Authorized = _challenge != null && bytes.Select((x, i) => (byte)~x == _challenge[i]).All(ok => ok);
                link.Mode = Mode.Command;
                Write(link, $"<- {Hex(bytes, 4)}  authorize answer: {(Authorized ? "correct" : "wrong")}");
                return;
            }
            link.Needed = bytes[0] | (bytes[1] << 8);
            link.Mode = link.Needed > 0 ? Mode.WriteData : Mode.Command;
            Write(link, $"<- {Hex(bytes, 2)}  write file length {link.Needed}");
        }

        private List<byte[]> Handle(Link link, string pattern, byte[] c)
        {
            var replies = new List<byte[]>();
            string what;
            switch (pattern)
            {
                case "1B 79 ?":
                    what = "diagnostic-mode preamble";
                    break;
                case "1B 7E 7E ?":
                    DiagnosticMode = c[3] != 0xFF;
                    what = DiagnosticMode ? "enter diagnostic mode" : "leave diagnostic mode";
                    break;
                case "1B 7E 72 ?":
                    Strings.TryGetValue(c[3], out string text);
                    replies.Add(Concat(new byte[] { 0x7E, 0x72, c[3] }, Encoding.ASCII.GetBytes(text ?? string.Empty), new byte[1]));
                    what = $"read string {c[3]:X2}";
                    break;
                case "1B 7E 66":
                    replies.Add(Concat(new byte[] { 0x7E, 0x66 }, Encoding.ASCII.GetBytes(Firmware), new byte[1]));
                    what = "firmware revision";
                    break;
                case "1B 7E 67 ? ? ?":
                    replies.Add(Concat(new byte[] { 0x7E, 0x67, c[5] }, Table(c[3]).Take(c[5]).ToArray()));
                    what = $"read table {c[3]}, {c[5]} bytes";
                    break;
                case "1B 7E 77 ? ...":
                    Strings[c[3]] = Encoding.ASCII.GetString(c, 4, c.Length - 5);
                    what = $"write string {c[3]:X2} = \"{Strings[c[3]]}\"";
                    break;
                case "1B 7E 62 ? ? ? ?":
                    Table(c[3])[c[4]] = (byte)((Table(c[3])[c[4]] & ~c[5]) | (c[6] & c[5]));
                    what = $"write bits: table {c[3]} address {c[4]} mask {c[5]:X2} -> {Table(c[3])[c[4]]:X2}";
                    break;
                case "1B 7E 63 ? ? #":
                    Array.Copy(c, 6, Table(c[3]), c[4], Math.Min(c[5], 256 - c[4]));
                    what = $"write {c[5]} bytes: table {c[3]} address {c[4]}";
                    break;
                case "1B 7E 61":
                    // The USB host takes the challenge's first byte from the command's own read and
                    // the other three from the next read: two transfers.
                    _challenge = new byte[4];
                    for (int i = 0; i < 4; i++)
                    {
                        do _challenge[i] = (byte)_random.Next(256); while (_challenge[i] == 0x11 || _challenge[i] == 0x13);
                    }
                    replies.Add(_challenge.Take(1).ToArray());
                    replies.Add(_challenge.Skip(1).ToArray());
                    link.Mode = Mode.AuthAnswer;
                    what = "authorize: challenge";
                    break;
                case "1B 7E 4F ? ? ...":
                    what = OpenFile(link, c[3] == 0x77, Encoding.ASCII.GetString(c, 5, c.Length - 6));
                    break;
                case "1B 7E 52 ? ?":
                    int count = c[3] | (c[4] << 8);
                    byte[] chunk = _openFile != null && !_openForWrite ? Files[_openFile].Skip(_openPosition).Take(count).ToArray() : new byte[0];
                    _openPosition += chunk.Length;
                    if (chunk.Length > 0) replies.Add(chunk);
                    what = $"read file {_openFile ?? "(no open file)"}: {chunk.Length} of {count} bytes";
                    break;
                case "1B 7E 57":
                    link.Mode = Mode.WriteLength;
                    what = "write file";
                    break;
                case "1B 7E 43":
                    what = $"close file {_openFile ?? "(none open)"}";
                    _openFile = null;
                    break;
                case "1B 7E 44":
                    string list = string.Concat(Files.Select(f => $"{f.Key},{f.Value.Count}\r\n"));
                    if (list.Length > 0) replies.Add(Encoding.ASCII.GetBytes(list));
                    what = $"list directory: {Files.Count} files";
                    break;
                case "1B 7E 58":
                    what = "reset";
                    if (link.Printing > 0)
                    {
                        FlashBytes = link.Printing;
                        link.Printing = 0;
                        what += $": the {FlashBytes} bytes before it were a firmware image";
                    }
                    DiagnosticMode = Authorized = false;
                    _openFile = null;
                    break;
                case "00 02 ?":
                    return Handle(link, $"02 {c[2]:X2}", c.Skip(1).ToArray());
                case "02 4B":
                    replies.Add(Encoding.ASCII.GetBytes(Firmware));
                    what = "firmware revision";
                    break;
                case "02 42":
                    replies.Add(Encoding.ASCII.GetBytes(Bootloader));
                    link.Mode = Mode.Bootloader;
                    what = "bootloader revision; the bootloader listens at 19200";
                    break;
                case "02 45":
                    replies.Add(FlashId);
                    what = "flash id";
                    break;
                case "02 48 ?":
                    int baud = Array.IndexOf(new byte[] { 0x26, 0x39, 0x73, 0xE6, 0x2E }, c[2]);
                    link.Mode = Mode.Bootloader;
                    what = baud < 0 ? $"bootloader speed: unknown code {c[2]:X2}" : $"bootloader speed {new[] { 38400, 57600, 115200, 230400, 460800 }[baud]}";
                    break;
                case "05 14":
                    byte mech = (byte)(0x18 | new byte[] { 0x00, 0x20, 0x40, 0x04 }[(int)Fault]);
                    replies.Add(new byte[] { 0x05, 0x14, 0x00, mech, 0x00, 0x00, mech });
                    what = $"mechanism status ({Fault})";
                    break;
                case "05 65":
                case "05 64":
                    what = c[1] == 0x65 ? "select left mechanism" : "select right mechanism";
                    break;
                case "1B 52 73":
                    what = "print preamble";
                    break;
                case "1B 43 ? ?":
                    what = $"repeat count {(c[2] << 8) | c[3]}";
                    break;
                case "1D 79":
                    byte b0 = (byte)((Fault == Fault.None ? 0x01 : 0) | (Fault == Fault.PaperOut ? 0x20 : 0x02) | (Fault == Fault.Cover ? 0x08 : 0));
                    byte b1 = (byte)((Fault == Fault.PaperOut ? 0 : 0x04) | (Fault == Fault.Jam ? 0x80 : 0));
                    replies.Add(new byte[] { 0x1D, 0x79, b0, b1 });
                    what = $"status ({Fault})";
                    break;
                case "1B 46 53 ? ? ? ? ? ? ?":
                    bool set = false;
                    try
                    {
                        var time = new DateTime(2000 + Bcd(c[9]), Bcd((byte)(c[8] & 0x1F)), Bcd(c[7]), Bcd(c[5]), Bcd(c[4]), Bcd(c[3]));
                        _clockOffset = time - DateTime.Now;
                        set = true;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                    replies.Add(new byte[] { 0x1B, 0x46, 0x53, (byte)(set ? 0x01 : 0x00) });
                    what = set ? $"set clock {DateTime.Now + _clockOffset:yyyy-MM-dd HH:mm:ss}" : "set clock: not a date";
                    break;
                case "1B 46 47":
                    DateTime now = DateTime.Now + _clockOffset;
                    int dow = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
                    replies.Add(new byte[] { 0x1B, 0x46, 0x47, ToBcd(now.Second), ToBcd(now.Minute), ToBcd(now.Hour), ToBcd(dow), ToBcd(now.Day), ToBcd(now.Month), ToBcd(now.Year % 100) });
                    what = $"get clock {now:yyyy-MM-dd HH:mm:ss}";
                    break;
                case "1B 46 43 ?":
                    Calibration = c[3];
                    replies.Add(new byte[] { 0x1B, 0x46, 0x43, 0x01 });
                    what = $"calibrate clock {c[3]}";
                    break;
                default:
                    what = "not a command this printer knows";
                    break;
            }
            Write(link, $"<- {Hex(c, c.Length)}  {what}" + (replies.Count > 0 ? $"  -> {Hex(Concat(replies.ToArray()), 64)}" : string.Empty));
            return replies;
        }

        private string OpenFile(Link link, bool forWrite, string name)
        {
            if (AuthorizeNeeded(link) && !Authorized)
            {
                return $"open {name}: refused, not authorized";
            }
            if (!forWrite && !Files.ContainsKey(name))
            {
                return $"open {name}: no such file";
            }
            if (forWrite)
            {
                Files[name] = new List<byte>();
            }
            _openFile = name;
            _openForWrite = forWrite;
            _openPosition = 0;
            return $"open {name} for {(forWrite ? "write" : "read")}";
        }

        private static int Bcd(byte value)
        {
            return (value >> 4) * 10 + (value & 0x0F);
        }

        private static byte ToBcd(int value)
        {
            return (byte)(((value / 10) << 4) | (value % 10));
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(x => x).ToArray();
        }

        private static string Hex(byte[] bytes, int count)
        {
            count = Math.Min(count, bytes.Length);
            string hex = BitConverter.ToString(bytes, 0, Math.Min(count, 32)).Replace('-', ' ');
            return count > 32 ? hex + " ..." : hex;
        }

        private void Write(Link link, string text)
        {
            Log?.Invoke($"{DateTime.Now:HH:mm:ss.fff} {link.Name,-8} {text}");
        }
    }
}
