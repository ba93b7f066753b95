using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DalriZo.Utilities.Manufacturing;

namespace DalriZo.Common
{
    public static class UIHelper
    {
        /// <summary>
        /// In CLI mode the title is dropped and the text goes to the console; otherwise a modal box
        /// blocks the calling thread.
        /// </summary>
        public static void DisplayMessage(string message, string title = "", bool isError = false)
        {
            // Check if the application is running in CLI mode
            if (CommandLineUtilities.IsRunningCli)
            {
                // Safely redirect the message to standard output
                if (isError)
                {
                    DalriZo.Manufacturing.OutputControl.PrintMessage(message, isError);
                }
                else
                {
                    DalriZo.Manufacturing.OutputControl.PrintMessage(message, false);
                }
            }
            else
            {
                // GUI mode - use MessageBox
                if (isError)
                {
                    // Show error message box
                    MessageBox.Show(message, string.IsNullOrEmpty(title) ? "Error" : title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    // Show information message box
                    MessageBox.Show(message, string.IsNullOrEmpty(title) ? "Information" : title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        // Function to bold the GroupBox header without altering child control fonts
        public static void BoldGroupBoxHeader(GroupBox groupBox)
        {
            if (groupBox == null) return;

            // Step 1: Store original fonts of children
            var originalFonts = new Dictionary<Control, Font>();
            // Children that did not set their own Font inherit it from the parent. Pinning each
            // one to its current font keeps the bold from spreading to them.
            foreach (Control child in groupBox.Controls)
            {
                originalFonts[child] = child.Font; // Save the original font of each child
            }

            // Step 2: Set GroupBox header font to bold
            groupBox.Font = new Font(groupBox.Font, FontStyle.Bold);

            // Step 3: Restore original fonts for children
            foreach (var kvp in originalFonts)
            {
                kvp.Key.Font = kvp.Value; // Restore original font
            }
        }

    }
}
