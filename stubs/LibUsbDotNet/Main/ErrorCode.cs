// Stand-in for LibUsbDotNet (not served by the package registry): only what TelleNo calls.
namespace LibUsbDotNet.Main
{
    public enum ErrorCode
    {
        None = 0,
        /// <summary>A read got nothing within its timeout.</summary>
        IoTimedOut,
        /// <summary>The link to the device broke.</summary>
        IoSyncFailed,
    }

    /// <summary>IN endpoint addresses (bit 7 set); any address casts from its byte.</summary>
    public enum ReadEndpointID : byte
    {
        Ep01 = 0x81,
        Ep02 = 0x82,
    }

    /// <summary>OUT endpoint addresses; any address casts from its byte.</summary>
    public enum WriteEndpointID : byte
    {
        Ep01 = 0x01,
        Ep02 = 0x02,
    }

    public class UsbDeviceFinder
    {
        public int Vid { get; }
        public int Pid { get; }

        public UsbDeviceFinder(int vid, int pid)
        {
            Vid = vid;
            Pid = pid;
        }
    }
}
