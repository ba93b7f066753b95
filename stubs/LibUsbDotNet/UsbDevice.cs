// Stand-in for LibUsbDotNet (not served by the package registry): only what TelleNo calls.
namespace LibUsbDotNet
{
    public abstract class UsbDevice
    {
    }
}
