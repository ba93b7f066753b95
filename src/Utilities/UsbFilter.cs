/*
 * Runs install-filter.exe from the application's "Third Party" folder with elevation, either to
 * install a USB filter for one VID and PID or to remove the filter from all devices. A single
 * lazily created instance holds the IDs and whether an install has completed. Uninstalling
 * discards that instance, so the next access to Instance starts over with no IDs and IsConfigured
 * false.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Class for creating a USB Filter for communicating with a USB printer and Checking if USB Filter has been created
    /// </summary>
    public class UsbFilter
    {
        private const string _filterFileName = "install-filter.exe";

        private static UsbFilter instance = null;
        private static readonly object padlock = new object();

        private bool _isConfigured;
        private string _vid;
        private string _pid;

        public bool IsConfigured => _isConfigured;

        private UsbFilter() { }

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// check stops two threads from both creating one.
        /// </summary>
        public static UsbFilter Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new UsbFilter();
                        }
                    }
                }

                return instance;
            }
        }

        public static bool IsInstantiated => instance != null;

        public string Vid
        {
            get => _vid;
            set => _vid = value;
        }

        public string Pid
        {
            get => _pid;
            set => _pid = value;
        }

        /// <summary>
        /// Null or empty counts as valid here, as does a run of hex digits of any length, such as
        /// "0483".
        /// </summary>
        private static bool IsHexId(string value)
        {
            return string.IsNullOrEmpty(value) || value.All(Uri.IsHexDigit);
        }

        /// <summary>
        /// Blocks until the installer exits; failures, a declined elevation prompt included, are
        /// shown in a message box rather than thrown.
        /// </summary>
        public void UsbBuildFilter()
        {
            try
            {
                if (!IsHexId(Vid) || !IsHexId(Pid))
                    throw new ArgumentException("Invalid USB VID or PID.");

                string path = Path.Combine(Application.StartupPath, "Third Party", _filterFileName);

                // With Vid "0483" and Pid "5740", the arguments become install
                // --device=USB\VID_0483.PID_5740.
                using var process = new System.Diagnostics.Process
                {
                    StartInfo =
                    {
                        FileName = path,
                        UseShellExecute = true,
                        Verb = "runas", // Ask for elevation
                        Arguments = "install --device=USB\\VID_" + Vid + ".PID_" + Pid
                    }
                };

                process.Start();
                process.WaitForExit();
                // Set once the process exits, whatever its exit code.
                _isConfigured = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " \"install-filter.exe\"", "Install USB Filter Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void UninstallUsbFilter()
        {
            try
            {
                string path = Path.Combine(Application.StartupPath, "Third Party", _filterFileName);

                using var process = new System.Diagnostics.Process
                {
                    StartInfo =
                    {
                        FileName = path, // Path to the filter removal executable
                        UseShellExecute = true,
                        Verb = "runas", // Ask for elevation
                        Arguments = $"uninstall --all-devices"
                    }
                };

                process.Start();
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message ?? "", "Error occurred during Uninstall USB filter", MessageBoxButtons.OK);
            }
            finally
            {
                // Runs even when the uninstall failed, so the state is reset and IsInstantiated
                // turns false either way.
                _isConfigured = false;
                instance = null;
            }
        }
    }
}
