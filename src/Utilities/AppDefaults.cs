namespace DalriZo.Utilities
{
    public static class AppDefaults
    {
        /// <summary>
        /// Size of one bulk transfer to and from the USB-PD docking board.
        /// </summary>
        public const int DataBufferLength = 64;
    }
}
