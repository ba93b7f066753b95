using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DalriZo.Configuration;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Converts DMO files to PRN using PrintScriptConverter.exe.
    /// </summary>
    internal class DmoConverter
    {
        public void DMOtoPRN(string dmoFile)
        {
            // The output name is fixed, so any earlier TACT.prn is removed first; a file left
            // after this call can only come from this run of the converter.
            string prnFile = Path.Combine(TelleNoDirectories.InstalledPath, "TACT.prn");
            if (File.Exists(prnFile))
            {
                File.Delete(prnFile);
            }

            try
            {
                string converterExe = Path.Combine(TelleNoDirectories.InstalledPath, "Third Party\\PrintScriptConverter.exe");

                // Arguments are fixed names resolved against the working directory, so the dmoFile
                // parameter is never passed; the input must already have been copied to TACT.dmo
                // by CopyFile.
                ProcessStartInfo psInfo = new ProcessStartInfo()
                {
                    FileName = converterExe,
                    Arguments = "TACT.dmo TACT.prn",
                    WorkingDirectory = TelleNoDirectories.InstalledPath,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                // Start the converter process
                using (Process process = Process.Start(psInfo))
                {
                    if (process == null)
                        throw new InvalidOperationException("Failed to start PrintScriptConverter.exe.");

                    // Blocks the calling thread until the converter exits; its exit code is not
                    // checked, so a failed conversion only shows up as a missing TACT.prn.
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing executable, is reported in a dialog and
                // swallowed, so callers get no exception.
                MessageBox.Show(
                    $"Cannot find or run PrintScriptConverter.exe in the application directory.\r\n" +
                    $"Details: {ex.Message}",
                    "DMO to PRN Conversion Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }

        /// <summary>
        /// Copies the selected .dmo file to the app directory as TACT.dmo, 
        /// and returns the path where the final .prn file is expected (TACT.prn).
        /// </summary>
        /// <param name="fileToCopy">Path to the .dmo file to copy.</param>
        /// <returns>Full path to the final .prn file (still needs to be generated).</returns>
        public string CopyFile(string fileToCopy)
        {
            string splitParm = "\\";
            // The last path segment is read and discarded; a path ending in a separator still has
            // a segment, but a null path throws here.
            string[] arr_Filename = fileToCopy.Split(new[] { splitParm }, StringSplitOptions.RemoveEmptyEntries);

            _ = arr_Filename[arr_Filename.Length - 1];

            FileInfo dmoFileInfo = new FileInfo(fileToCopy);

            // The destination for the copied .dmo
            string destinationDmo = Path.Combine(TelleNoDirectories.InstalledPath, "TACT.dmo");

            // If the TACT.dmo already exists, remove it to prevent stale data
            if (File.Exists(destinationDmo))
            {
                File.Delete(destinationDmo);
            }

            // Copy the selected .dmo file into the installation directory
            dmoFileInfo.CopyTo(destinationDmo);

            // Return the path to the to-be-generated .prn file
            // The returned path is where DMOtoPRN writes, not a file created here.
            return Path.Combine(TelleNoDirectories.InstalledPath, "TACT.prn");
        }
    }
}
