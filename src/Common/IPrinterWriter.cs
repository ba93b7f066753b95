namespace DalriZo.Common
{
    /// <summary>
    /// Sends one configuration write over the link the main window has selected.
    /// </summary>
    public interface IPrinterWriter
    {
        /// <summary>
        /// The header names the field being written; the bytes are the whole write command.
        /// </summary>
        bool SendBytesToPrinter(string header, byte[] bytes);
    }
}
