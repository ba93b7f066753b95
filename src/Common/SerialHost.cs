using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Threading;

namespace DalriZo.Common
{
    /// <summary>
    /// Single owner for the shared SerialPort.
    /// Reads current main-form settings and ensures one open port with the right params.
    /// </summary>
    internal static class SerialHost
    {
        /// <summary>
        /// Every read and write of _port, _overrides and _legacy goes through this lock, so a
        /// rebuild in EnsureOpen cannot race a Write or CloseAll.
        /// </summary>
        private static readonly object _gate = new object();
        private static SerialPort _port;         // created lazily
        /// <summary>
        /// When set, this wins over the main-form values until ClearOverrides runs; the next
        /// EnsureOpen then rebuilds the port if the two differ.
        /// </summary>
        private static SerialSettings? _overrides;                  // if non-null, temporary (e.g., the Sales window's info read)

        // The main window has its own SerialPort instances (serialPort to serialPort3).
        // We'll allow registering those so we can replace them safely when needed.
        private static readonly List<SerialPort> _legacy = new List<SerialPort>();

        /// <summary>Expose the current, owned port (never null after EnsureOpen()).</summary>
        public static SerialPort Port
        {
            get
            {
                lock (_gate)
                {
                    // Null until the first EnsureOpen and again after CloseAll, so callers must
                    // check before using it.
                    return _port;
                }
            }
        }

        /// <summary>Set settings currently in effect (e.g., via Configuration → Serial Comm manager).</summary>
        public static void SetOverrides(SerialSettings settings)
        {
            lock (_gate)
            {
                _overrides = settings;
            }
        }

        /// <summary>Clear any overrides so the port follows the form again.</summary>
        public static void ClearOverrides()
        {
            lock (_gate)
            {
                _overrides = null;
            }
        }

        /// <summary>
        /// Ensures the shared port exists and is OPEN using current settings.
        /// Returns true if port is open; false if it could not open.
        /// </summary>
        public static bool EnsureOpen()
        {
            lock (_gate)
            {
                // Settings are resolved again on every call, so a change in the main form takes
                // effect at the next EnsureOpen, with no event needed.
                var want = ResolveSettingsFromOverridesOrMainForm();

                if (_port == null)
                {
                    // CreatePort only builds the object; Open below may still throw, for example
                    // when another process holds the COM port.
                    _port = CreatePort(want);
                }
                else if (!SettingsEqual(want, CurrentSettingsFromPort(_port)))
                {
                    // Settings changed (e.g., user switched COM or baud) → rebuild port
                    TryClose(_port);
                    // The old instance is closed but not disposed, and a reference handed out
                    // earlier through Port still points at that closed object.
                    _port = CreatePort(want);
                }

                // Open is reached only when the port is closed, so an open port is never reopened
                // and its DTR/RTS lines are left alone.
                if (!_port.IsOpen)
                    _port.Open(); // do NOT stomp DTR/RTS or change sensitivity here

                return _port.IsOpen;
            }
        }

        /// <summary>Bytes queued for transmit in the driver (0 if closed).</summary>
        public static int BytesToWrite
        {
            get
            {
                lock (_gate)
                    return (_port != null && _port.IsOpen) ? _port.BytesToWrite : 0;
            }
        }

        /// <summary>Coalesced write: send multiple frames back-to-back in one driver write.</summary>
        public static int Write(byte[] buffer, int count) => Write(buffer, 0, count);
        /// <summary>
        /// One lock spans the whole write, so frames from different threads are never interleaved.
        /// </summary>
        public static int Write(byte[] buffer, int offset, int count)
        {
            lock (_gate)
            {
                if (_port == null || !_port.IsOpen)
                    throw new System.InvalidOperationException("Serial port not open.");

                try
                {
                    // A timeout or I/O error is logged here and returns -1, the failure the
                    // callers check for.
                    _port.Write(buffer, offset, count);
                }
                catch (Exception ex)
                {
                    DalriZo.Manufacturing.OutputControl.PrintMessage(System.Environment.NewLine +
                        $"SerialHost Write failed {ex.Message}.", false);
                    return -1;
                }
                return count;
            }
        }

        /// <summary>Optional: clear stale RX/TX between steps.</summary>
        public static void DiscardInOut()
        {
            lock (_gate)
            {
                if (_port == null || !_port.IsOpen) return;
                // Each discard has its own try, so a failure on RX still lets TX be cleared.
                try { _port.DiscardInBuffer(); } catch { }
                try { _port.DiscardOutBuffer(); } catch { }
            }
        }

        /// <summary>Returns the current open port or null (useful if a legacy caller only needs to write).</summary>
        public static SerialPort GetPortOrNull()
        {
            lock (_gate)
                return _port;
        }

        /// <summary>Close the owned port if open; leaves the SerialPort instance (can reopen later).</summary>
        public static void SafeClose()
        {
            lock (_gate)
            {
                TryClose(_port);
            }
        }

        /// <summary>
        /// Close & dispose the owned port and any registered legacy instances.
        /// Call this on app exit or when switching printer model types.
        /// </summary>
        public static void CloseAll()
        {
            lock (_gate)
            {
                // Our owned instance
                TryClose(_port);
                // Disposed and nulled, so the next EnsureOpen builds a fresh port from the current
                // settings.
                TryDispose(_port);
                _port = null;

                // Any legacy instances we were told about
                foreach (var p in _legacy)
                {
                    TryClose(p);
                    TryDispose(p);
                }
            }
        }

        /// <summary>
        /// Optional helper if you want to gently wait for driver TX to flush before changing modes.
        /// </summary>
        public static void FlushWrites(int maxWaitMs = 500)
        {
            // The wait is bounded. With maxWaitMs 500 and 2 ms sleeps, it makes roughly 250 checks
            // at most, then returns even if bytes are still queued.
            var deadline = DateTime.UtcNow.AddMilliseconds(maxWaitMs);
            while (true)
            {
                SerialPort p;
                // The lock is held only to take the reference, so Write and other callers are not
                // blocked while this loop waits.
                lock (_gate) p = _port;
                if (p == null || !p.IsOpen) break;

                try
                {
                    if (p.BytesToWrite == 0) break;
                }
                catch { break; }

                if (DateTime.UtcNow >= deadline) break;
                Thread.Sleep(2);
            }
        }
        /// <summary>
        /// Register legacy SerialPort instances (e.g., the main window's serialPort to serialPort3).
        /// We will not auto-close them, but we'll include them in CloseAll for hygiene.
        /// </summary>
        public static void RegisterLegacyPorts(params SerialPort[] ports)
        {
            if (ports == null) return;
            lock (_gate)
            {
                foreach (var sp in ports)
                {
                    if (sp == null) continue;
                    // Duplicates are skipped so the same instance is not closed twice.
                    if (!_legacy.Contains(sp)) _legacy.Add(sp);
                }
            }
        }

        // ---------------------------
        // Internals
        // ---------------------------

        private static SerialSettings ResolveSettingsFromOverridesOrMainForm()
        {
            // Called only inside the lock, which is why _overrides is read here without taking it.
            if (_overrides.HasValue)
                return _overrides.Value;

            // Pull exactly what the app already manages
            return new SerialSettings
            {
                PortName = MainForm.SerialComPort ?? "COM1",
                BaudRate = ParseBaud(MainForm.SerialComPortBaudRt),
                Parity = ParseParity(MainForm.SerialComPortParity, Parity.None),
                DataBits = ParseDataBits(MainForm.SerialComPortDataBits, 8),
                StopBits = ParseStopBits(MainForm.SerialComPortStopBits, StopBits.Two),
                Handshake = ParseHandshake(MainForm.SerialComPortHS, Handshake.RequestToSendXOnXOff),
                DtrEnable = true,    // robust default used across devices
                RtsEnable = false,   // do NOT assert RTS when Handshake uses RTS/XON
                ReadTimeoutMs = 5000,
                WriteTimeoutMs = 5000
            };
        }

        private static SerialPort CreatePort(SerialSettings s)
        {
            var sp = new SerialPort(s.PortName, s.BaudRate, s.Parity, s.DataBits, s.StopBits)
            {
                ReadTimeout = s.ReadTimeoutMs > 0 ? s.ReadTimeoutMs : 5000,
                WriteTimeout = s.WriteTimeoutMs > 0 ? s.WriteTimeoutMs : 5000,
                Handshake = s.Handshake,
                DtrEnable = s.DtrEnable,
                // If flow-control is using RTS, don't *assert* RTS manually (driver/either-side controls it)
                RtsEnable = (s.Handshake == Handshake.None) ? s.RtsEnable : false
                // Do NOT enable DiscardNull (false is its default; Mono's
                // SerialPort throws NotImplementedException on setting it)
            };
            // Buffers are only raised to 64 KiB, never shrunk, so larger coalesced writes fit. The
            // sizes must be set before Open.
            sp.WriteBufferSize = Math.Max(sp.WriteBufferSize, 64 * 1024);
            sp.ReadBufferSize = Math.Max(sp.ReadBufferSize, 64 * 1024);

            return sp;
        }

        private static SerialSettings CurrentSettingsFromPort(SerialPort sp)
        {
            return new SerialSettings
            {
                PortName = sp.PortName,
                BaudRate = sp.BaudRate,
                Parity = sp.Parity,
                DataBits = sp.DataBits,
                StopBits = sp.StopBits,
                Handshake = sp.Handshake,
                DtrEnable = sp.DtrEnable,
                RtsEnable = sp.RtsEnable,
                ReadTimeoutMs = sp.ReadTimeout,
                WriteTimeoutMs = sp.WriteTimeout
            };
        }

        /// <summary>
        /// Any difference, timeouts included, forces a close and rebuild. Only the port name is
        /// compared without regard to case. The wanted settings (a) are compared as CreatePort
        /// builds them, so a zero timeout or RTS under a handshake does not rebuild every time.
        /// </summary>
        private static bool SettingsEqual(SerialSettings a, SerialSettings b)
        {
            return
                string.Equals(a.PortName, b.PortName, StringComparison.OrdinalIgnoreCase) &&
                a.BaudRate == b.BaudRate &&
                a.Parity == b.Parity &&
                a.DataBits == b.DataBits &&
                a.StopBits == b.StopBits &&
                a.Handshake == b.Handshake &&
                a.DtrEnable == b.DtrEnable &&
                (a.Handshake == Handshake.None ? a.RtsEnable : false) == b.RtsEnable &&
                (a.ReadTimeoutMs > 0 ? a.ReadTimeoutMs : 5000) == b.ReadTimeoutMs &&
                (a.WriteTimeoutMs > 0 ? a.WriteTimeoutMs : 5000) == b.WriteTimeoutMs;
        }

        private static void TryClose(SerialPort sp)
        {
            try
            {
                if (sp != null && sp.IsOpen)
                {
                    // Give the driver a moment to drain before closing rather than abort writes.
                    int start = Environment.TickCount;
                    // TickCount subtraction stays correct across wraparound, so the 500 ms drain
                    // limit still holds after TickCount overflows.
                    while (sp.BytesToWrite > 0 && Environment.TickCount - start < 500)
                        System.Threading.Thread.Sleep(2);
                    sp.Close();
                }
            }
            catch { /* ignore */ }
        }

        private static void TryDispose(SerialPort sp)
        {
            try { sp?.Dispose(); } catch { }
        }

        // ---------- Parsing helpers ----------
        public static int ParseBaud(string s)
        {
            // Null, blank or non-numeric input gives 19200. Any integer is accepted unchecked,
            // including 0 or negative values.
            if (!int.TryParse((s ?? "19200").Trim(), out int b)) b = 19200;
            return b;
        }

        private static int ParseDataBits(string s, int defVal)
        {
            // Only 5 to 8 are accepted, the range SerialPort allows for data bits.
            if (int.TryParse((s ?? "").Trim(), out int n) && n >= 5 && n <= 8) return n;
            return defVal;
        }

        private static Parity ParseParity(string s, Parity defVal)
        {
            // The match is case-sensitive, so "none" falls to the default.
            switch ((s ?? "").Trim())
            {
                case "None": return Parity.None;
                case "Even": return Parity.Even;
                case "Odd": return Parity.Odd;
                case "Mark": return Parity.Mark;
                case "Space": return Parity.Space;
                default: return defVal;
            }
        }

        private static StopBits ParseStopBits(string s, StopBits defVal)
        {
            switch ((s ?? "").Trim())
            {
                case "1":
                case "One": return StopBits.One;
                case "1.5":
                case "OnePointFive": return StopBits.OnePointFive;
                case "2":
                case "Two": return StopBits.Two;
                default: return defVal;
            }
        }

        private static Handshake ParseHandshake(string s, Handshake defVal)
        {
            switch ((s ?? "").Trim())
            {
                case "None": return Handshake.None;
                case "XOnXOff": return Handshake.XOnXOff;
                case "RequestToSend": return Handshake.RequestToSend;
                case "RequestToSendXOnXOff": return Handshake.RequestToSendXOnXOff;
                default: return defVal;
            }
        }

        // Small struct to group settings
        internal struct SerialSettings
        {
            public string PortName;
            public int BaudRate;
            public Parity Parity;
            public int DataBits;
            public StopBits StopBits;
            public Handshake Handshake;
            public bool DtrEnable;
            public bool RtsEnable;
            public int ReadTimeoutMs;
            public int WriteTimeoutMs;
        }
    }
}
