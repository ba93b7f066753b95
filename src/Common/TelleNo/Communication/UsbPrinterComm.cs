using System;
using System.IO;
using DalriZo.Utilities;

namespace DalriZo.Common.TelleNo.Communication
{
    public sealed class UsbPrinterComm : IPrinterComm, IDisposable
    {
        // Expose the Print2USB so DeviceConfigManager can send and read through it directly
        public Print2USB GetPrint2Usb()
        {
            return _usb;
        }


        // Internal instance of the USB driver
        private readonly Print2USB _usb = new Print2USB();

        
        /// <summary>
        /// Unlike the network and LPT classes, a missing reply returns null here rather than
        /// throwing.
        /// </summary>
        public byte[] SendReadCommand(byte[] command)
        {
            // 1) Clear any stale data
            _usb.ReadUsbData();

            // 2) Send the command
            _usb.SendUsbData(command);

            // 3) If the driver outputs UsbReceivedByteCount, return the exact array
            if (_usb.UsbReceivedByteCount >= 3)
            {
                // copy only the valid portion
                var response = new byte[_usb.UsbReceivedByteCount];
                // Replies shorter than 3 bytes are treated as no data and give null.
                Array.Copy(_usb.UsbReceiveDataBuffer, response, _usb.UsbReceivedByteCount);
                return response;
            }

            // 4) No data / error
            return null;
        }



        public bool SendWriteCommand(byte[] command)
        {
            return _usb.SendUsbData(command);
        }

        public bool ReadResponseData()
        {
            return _usb.ReadUsbData();
        }

        public void Dispose()
        {
        }
    }
}
