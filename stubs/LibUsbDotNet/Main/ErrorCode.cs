// Stand-in for LibUsbDotNet (not served by the package registry): only what TelleNo calls.
namespace LibUsbDotNet.Main
{
    public enum ErrorCode
    {
        None = 0,
    }
}
