using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using Timer = System.Timers.Timer;

namespace DalriZo.Utilities
{
    // A Reusable Helper Class for Collecting and Processing Serial Multi-Frame
    // Responses.  It handles:
    // Idle-timeout (Timer auto-detection of end-of-response when no more bytes arrive for N ms),
    // Saving all frames,
    // Optionally trimming a given number of bytes from the start of each frame.
    public class SerialResponseCollector
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so TimerElapsed takes the same lock
        /// as the frame list.
        /// </summary>
        private readonly Timer _timer;
        private readonly int _timeoutMs;
        private readonly int _trailingBytesToTrim;
        private readonly List<byte[]> _frames = new List<byte[]>();
        private readonly object _lock = new object();
        private readonly ManualResetEventSlim _ready = new ManualResetEventSlim(initialState: false);

        public SerialResponseCollector(int idleTimeoutMs = 50, int trailingBytesToTrim = 3)
        {
            _timeoutMs = idleTimeoutMs;
            _trailingBytesToTrim = trailingBytesToTrim;
            _timer = new Timer(_timeoutMs);
            _timer.Elapsed += TimerElapsed;
            // Fires once per idle gap; each new chunk restarts it.
            _timer.AutoReset = false;
        }

        /// <summary>
        /// Call before a new request so WaitForResponse waits for fresh data instead of the last
        /// reply.
        /// </summary>
        public void Reset()
        {
            lock (_lock)
            {
                _frames.Clear();
                _ready.Reset();
            }
        }

        /// <summary>
        /// Null or empty chunks are ignored and do not restart the timer. With the 50 ms default,
        /// chunks at 0, 30 and 60 ms mark the reply ready at about 110 ms.
        /// </summary>
        public void OnDataReceived(byte[] data)
        {
            if (data == null || data.Length == 0) return;

            lock (_lock)
            {
                // Stores the caller's array itself, so that array must not be reused for the next
                // chunk.
                _frames.Add(data);
                _timer.Stop();
                _timer.Start(); // restart the idle-timer
            }
        }

        private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_lock)
            {
                _timer.Stop();
                _ready.Set();
            }
        }

        /// <summary>
        /// False means no idle gap was seen in time; frames gathered so far can still be read.
        /// </summary>
        public bool WaitForResponse(int totalWaitMs)
        {
            return _ready.Wait(totalWaitMs);
        }

        // Different ways of providing the response back
        public byte[][] GetFrameArray(bool trim = false, int trimCount = 0)
        {
            lock (_lock)
            {
                return _frames
                    .Select(frame =>
                    {
                        // Only frames longer than trimCount are trimmed; a 10-byte frame with
                        // trimCount 3 gives 7 bytes from index 3, while a 3-byte frame comes back
                        // whole.
                        if (trim && trimCount > 0 && frame.Length > trimCount)
                        {
                            byte[] result = new byte[frame.Length - trimCount];
                            Array.Copy(frame, trimCount, result, 0, result.Length);
                            return result;
                        }
                        return frame;
                    })
                    .ToArray();
            }
        }

        public byte[] GetFlattenedBytes(bool trim = false, int trimCount = 0)
        {
            // Flatten all frames into a single array
            return GetFrameArray(trim, trimCount)
                   .SelectMany(b => b)
                   .ToArray();
        }

        /// <summary>
        /// ASCII decoding turns bytes above 0x7F into '?'; NULs and then whitespace are trimmed
        /// from both ends.
        /// </summary>
        public string GetAsciiString(bool trim = false, int trimCount = 0)
        {
            // Get all data flatten into one array
            byte[] flatBytes = GetFlattenedBytes(trim, trimCount);

            // Convert the byte array to a string
            return Encoding.ASCII.GetString(flatBytes).Trim('\0').Trim();
        }

        /// <summary>
        /// As GetAsciiString(), with the control characters (below 0x20, and 0x7F) left out
        /// unless wanted.
        /// </summary>
        public string GetAsciiString(bool wantControlCharacters)
        {
            string text = GetAsciiString();
            return wantControlCharacters ? text : new string(text.Where(c => c >= 0x20 && c != 0x7F).ToArray());
        }
    }
}
