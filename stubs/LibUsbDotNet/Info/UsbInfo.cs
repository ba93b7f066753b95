// Stand-in for LibUsbDotNet (not served by the package registry): only what TelleNo calls.
using System.Collections.Generic;

namespace LibUsbDotNet.Info
{
    public class UsbDeviceInfo
    {
        private readonly int _vid;
        private readonly int _pid;
        private readonly int _maxPacketSize0;

        internal UsbDeviceInfo(int vid, int pid, int maxPacketSize0)
        {
            _vid = vid;
            _pid = pid;
            _maxPacketSize0 = maxPacketSize0;
        }

        /// <summary>One "Name:Value" line per descriptor field.</summary>
        public override string ToString()
        {
            return $"VendorID:0x{_vid:X4}\r\nProductID:0x{_pid:X4}\r\nMaxPacketSize0:{_maxPacketSize0}\r\n";
        }
    }

    public class UsbConfigInfo
    {
        public List<UsbInterfaceInfo> InterfaceInfoList { get; }

        internal UsbConfigInfo(byte readEndpoint, byte writeEndpoint)
        {
            InterfaceInfoList = new List<UsbInterfaceInfo> { new UsbInterfaceInfo(readEndpoint, writeEndpoint) };
        }
    }

    public class UsbInterfaceInfo
    {
        public List<UsbEndpointInfo> EndpointInfoList { get; }

        internal UsbInterfaceInfo(byte readEndpoint, byte writeEndpoint)
        {
            EndpointInfoList = new List<UsbEndpointInfo> { new UsbEndpointInfo(readEndpoint), new UsbEndpointInfo(writeEndpoint) };
        }
    }

    public class UsbEndpointInfo
    {
        public UsbEndpointDescriptor Descriptor { get; }

        internal UsbEndpointInfo(byte endpointID)
        {
            Descriptor = new UsbEndpointDescriptor { EndpointID = endpointID };
        }
    }

    public class UsbEndpointDescriptor
    {
        public byte EndpointID { get; internal set; }
    }
}
