/*
 * Turns one printer status byte into a message box listing its fault bits. The method returns true
 * when any fault was shown, so a caller can stop the print job.
 */
using System.Windows.Forms;
using System.Text;

namespace DalriZo.Utilities
{
    public static class PrinterStatusHandler
    {
        public static bool PrinterStatusErrors(int printerId, byte errorFlags)
        {
            // Id 0 is named the right printer; any other id is named the left printer.
            string printerName = printerId == 0 ? "Right Printer" : "Left Printer";
            StringBuilder errorMessage = new StringBuilder();

            // Check for no errors
            if (errorFlags == 24)
            {
                // The builder is still empty here, so the value 24 returns false with no message
                // box.
                return errorMessage.Length > 0;
            }

            // Loop through each bit flag the error codes
            for (int i = 0; i < 8; i++)
            {
                // Bits 3 and 4 have no case below, so they add no text. For example, 36 sets bits
                // 2 and 5, which gives "Printer Jam" and "Paper Out".
                ushort currentbit = (ushort)(1 << i);
                if ((errorFlags & currentbit) != 0)
                {
                    switch (i)
                    {
                        case 0:
                            errorMessage.Append("Block Printer");
                            errorMessage.Append("\r\n");
                            break;

                        case 1:
                            errorMessage.Append("Printer Disabled");
                            errorMessage.Append("\r\n");
                            break;

                        case 2:
                            errorMessage.Append("Printer Jam");
                            errorMessage.Append("\r\n");
                            break;

                        case 5:
                            errorMessage.Append("Paper Out");
                            errorMessage.Append("\r\n");
                            break;

                        case 6:
                            errorMessage.Append("Cover Open");
                            errorMessage.Append("\r\n");
                            break;

                        case 7:
                            errorMessage.Append("Printer missing");
                            errorMessage.Append("\r\n");
                            break;
                    }
                }
            }

            // The box is shown only when at least one known bit was set.
            if (errorMessage.Length > 0)
            {
                errorMessage.Append("Cancelling the print job!");
                MessageBox.Show($"{errorMessage}", printerName + " Status", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // Return true if any error messages were generated, indicating a problem
            return errorMessage.Length > 0;
        }
    }
}
