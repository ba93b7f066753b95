using System;
using System.IO;
using System.Runtime.InteropServices;
using DalriZo.Manufacturing;
using DalriZo.Workstation;
using Microsoft.Win32.SafeHandles;

namespace DalriZo.Communication
{
    /// <summary>
    /// Parallel port link: the port named by MainForm.LPTPortName (else the saved
    /// Config.LptPort) is opened as a device path, e.g. /dev/lp0, or LPT1 on Windows. Replies
    /// are returned whole; callers skip the 3-byte reply header themselves.
    /// </summary>
    public class LptComm
    {
        public enum Action { Read, Write, ReadWrite }

        // A reply must start within this time and ends after QuietGapMs of silence.
        private const int ReplyTimeoutMs = 1000;
        private const int QuietGapMs = 50;

        public byte[] lptReceived = new byte[1024];
        public int lptbytesRead;

        public LptComm()
        {
        }

        private static string PortName
        {
            get { return string.IsNullOrEmpty(MainForm.LPTPortName) ? WorkstationTelleNo.Instance?.Config?.LptPort : MainForm.LPTPortName; }
        }

        /// <summary>
        /// Writes the data and/or reads the reply into lptReceived (lptbytesRead bytes). False
        /// when the port cannot be opened or written.
        /// </summary>
        public bool SendLptData(byte[] data, Action action)
        {
            lptbytesRead = 0;
            try
            {
                using (FileStream port = OpenPort(action == Action.Write ? FileAccess.Write : action == Action.Read ? FileAccess.Read : FileAccess.ReadWrite))
                {
                    if (action != Action.Read)
                    {
                        port.Write(data, 0, data.Length);
                        port.Flush();
                    }
                    if (action != Action.Write)
                    {
                        lptbytesRead = ReadReply(port, lptReceived);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                OutputControl.PrintMessage($"[LPT] {PortName}: {ex.Message}", true);
                return false;
            }
        }

        /// <summary>
        /// Sends the file read command and saves the len bytes of file data that come back.
        /// </summary>
        public void ReadFileFromlpt(byte[] cmd, int len, string savePath)
        {
            byte[] fileData = new byte[len];
            int count = 0;
            try
            {
                using (FileStream port = OpenPort(FileAccess.ReadWrite))
                {
                    port.Write(cmd, 0, cmd.Length);
                    port.Flush();
                    count = ReadReply(port, fileData);
                }
            }
            catch (Exception ex)
            {
                OutputControl.PrintMessage($"[LPT] {PortName}: {ex.Message}", true);
            }
            Array.Resize(ref fileData, count);
            File.WriteAllBytes(savePath, fileData);
        }

        /// <summary>
        /// On Windows, FileStream opens no device by name, so CreateFile opens it.
        /// </summary>
        private static FileStream OpenPort(FileAccess access)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return new FileStream(PortName, FileMode.Open, access, FileShare.ReadWrite, 1);
            }
            uint rights = (access & FileAccess.Read) != 0 ? GenericRead : 0;
            rights |= (access & FileAccess.Write) != 0 ? GenericWrite : 0;
            SafeFileHandle handle = CreateFile(PortName, rights, 0, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero);
            if (handle.IsInvalid)
            {
                throw new IOException("Cannot open the port.", Marshal.GetHRForLastWin32Error());
            }
            return new FileStream(handle, access, 1);
        }

        /// <summary>
        /// Reads until the buffer is full or no more bytes come in time. Windows has no poll(): there
        /// one read takes what the port has.
        /// </summary>
        private static int ReadReply(FileStream port, byte[] buffer)
        {
            int count = 0;
            int waitMs = ReplyTimeoutMs;
            while (count < buffer.Length && (Environment.OSVersion.Platform == PlatformID.Win32NT ? count == 0 : DataWaiting(port, waitMs)))
            {
                int n = port.Read(buffer, count, buffer.Length - count);
                if (n <= 0) break;
                count += n;
                waitMs = QuietGapMs;
            }
            return count;
        }

        private static bool DataWaiting(FileStream port, int timeoutMs)
        {
            PollFd[] fds = { new PollFd { fd = port.SafeFileHandle.DangerousGetHandle().ToInt32(), events = PollIn } };
            int ready;
            // Mono's own signals interrupt poll(); it is then started again.
            do
            {
                ready = poll(fds, 1, timeoutMs);
            }
            while (ready < 0 && Marshal.GetLastWin32Error() == EIntr);
            return ready > 0;
        }

        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;
        private const uint OpenExisting = 3;
        private const short PollIn = 1;
        private const int EIntr = 4;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeFileHandle CreateFile(string name, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);
    }
}
