namespace DalriZo.Common.TelleNo.Communication
{
    /// <summary>
    /// One link to the printer (USB, serial, network or parallel port), as DeviceConfigManager
    /// uses it to read the configuration tables.
    /// </summary>
    public interface IPrinterComm
    {
        /// <summary>
        /// Sends a command and returns the printer's reply, header included.
        /// </summary>
        byte[] SendReadCommand(byte[] command);

        bool SendWriteCommand(byte[] command);

        /// <summary>
        /// Reads (and so drains) whatever reply is still waiting.
        /// </summary>
        bool ReadResponseData();
    }
}
