/*
 * Talks to a USB device through LibUsbDotNet and opens it fresh for every operation. When the
 * device exposes IUsbDevice it selects configuration 1 and claims interface 0, and afterwards it
 * closes the device and calls UsbDevice.Exit. SendUsbData writes a command and reads one reply,
 * and ReadUsbData reads without writing; both leave their result in UsbReceiveDataBuffer and
 * UsbReceivedByteCount, which SendAndReceive and ClearPendingUsbData then use. Endpoints come from
 * the device's own descriptors through GetEndPoints. The device handle is static, so all instances
 * share one handle and each operation replaces it.
 */
using System;
using LibUsbDotNet;
using LibUsbDotNet.Info;
using LibUsbDotNet.Main;
using DalriZo.Manufacturing;
using DalriZo.Utilities.Manufacturing;
using DalriZo.Workstation;
using static DalriZo.Manufacturing.OutputControl;

namespace DalriZo.Utilities
{
    public partial class Print2USB : IDisposable
    {
        /// <summary>
        /// Shared by all instances and non-null only while an operation holds the device, since
        /// every path that opens it sets it back to null when closing.
        /// </summary>
        public static UsbDevice MyUsbDevice;
        /// <summary>
        /// Takes MainForm.vid and MainForm.pid as they stand when the instance is created; the
        /// two-argument constructor replaces this finder.
        /// </summary>
        public UsbDeviceFinder MyUsbFinder = new UsbDeviceFinder(MainForm.vid, MainForm.pid);
        /// <summary>
        /// Holds the last reply, of which only the first UsbReceivedByteCount bytes count; every
        /// send or read clears the buffer and the count before it starts.
        /// </summary>
        public byte[] UsbReceiveDataBuffer = new byte[1024];
        public int UsbReceivedByteCount;
        public string name = string.Empty;
        public uint lpRead;
        private bool USB_fail;
        private bool disposed = false;

        public Print2USB()
        {
        }

        public Print2USB(int vid, int pid)
        {
            MyUsbFinder = new UsbDeviceFinder(vid, pid);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only has work to do while a handle is still held; because the handle is static,
        /// disposing any instance closes a device opened through another.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (MyUsbDevice != null)
                {
                    if (MyUsbDevice.IsOpen)
                    {
                        if (MyUsbDevice is IUsbDevice wholeUsbDevice)
                        {
                            wholeUsbDevice.ReleaseInterface(0);
                        }
                        MyUsbDevice.Close();
                    }
                    MyUsbDevice = null;
                    UsbDevice.Exit();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Reads and discards until a read returns no bytes; a failed read also leaves the count at
        /// 0, so the loop ends instead of retrying.
        /// </summary>
        public void ClearPendingUsbData()
        {
            do
            {
                ReadUsbData();
            }
            while (UsbReceivedByteCount > 0);
        }

        /// <summary>
        /// Opens the device only to read its descriptor text and closes it again without claiming
        /// an interface; throws when no matching device is found and returns 0 when no line parses.
        /// </summary>
        public int FindMaxPacketSize()
        {
            int maxPacketSize = 0;

            //Empty out any data and counters
            Array.Clear(UsbReceiveDataBuffer, 0, UsbReceiveDataBuffer.Length);
            UsbReceivedByteCount = 0;

            MyUsbDevice = UsbDevice.OpenUsbDevice(MyUsbFinder);
            if (MyUsbDevice == null) throw new Exception("Device Not Found.");
            string deviceInfo = MyUsbDevice.Info.ToString();

            string[] lines = deviceInfo.Split('\n');
            foreach (string text in lines)
            {
                if (text.ToLower().IndexOf("packet") != -1)
                {
                    int index = text.IndexOf(":");
                    // For a line such as "MaxPacketSize0:64", the text from the colon on is ":64",
                    // which becomes "64" once the colon and carriage return are stripped, giving
                    // 64; when several lines mention packet, the last one wins.
                    int.TryParse(text.Substring(index).Replace(":", "").Replace("\r", ""), out maxPacketSize);
                }
            }
            if (MyUsbDevice.IsOpen)
            {
                if (MyUsbDevice is IUsbDevice wholeUsbDevice)
                {
                    wholeUsbDevice.ReleaseInterface(0);
                }
                MyUsbDevice.Close();
            }
            MyUsbDevice = null;

            UsbDevice.Exit();

            return maxPacketSize;

        }

        /// <summary>
        /// Returns false when the send fails; otherwise the reply is copied out of the shared
        /// buffer, and it stays empty when nothing came back, as in simulator mode.
        /// </summary>
        public bool SendAndReceive(byte[] command, int readTimeoutMs, out byte[] response)
        {
            response = Array.Empty<byte>();

            if (!SendUsbData(command))
                return false;

            if (UsbReceivedByteCount > 0)
            {
                response = new byte[UsbReceivedByteCount];
                Array.Copy(UsbReceiveDataBuffer, response, UsbReceivedByteCount);
            }

            return true;
        }

        /// <summary>
        /// Returns false on any failure, with the message shown through PrintMessage unless running
        /// from the command line.
        /// </summary>
        public bool SendUsbData(byte[] dataBytes)
        {
            //Empty out any Receiving Data and counters
            Array.Clear(UsbReceiveDataBuffer, 0, UsbReceiveDataBuffer.Length);
            UsbReceivedByteCount = 0;
            USB_fail = false;

            // In simulator mode nothing is sent and the buffer stays empty, yet the call reports
            // success.
            if (WorkstationTelleNo.Instance.Config.SimulatorModeEnabled)
               return true;

            ErrorCode ec;
            try
            {
                MyUsbDevice = UsbDevice.OpenUsbDevice(MyUsbFinder);
                if (MyUsbDevice == null)
                    throw new Exception($"USB Device with VID=0x{MyUsbFinder.Vid:X4} and PID=0x{MyUsbFinder.Pid:X4} was not Found.");

                // Only a whole device needs configuration 1 selected and interface 0 claimed
                // before its endpoints can be opened.
                if (MyUsbDevice is IUsbDevice wholeUsbDevice)
                {
                    wholeUsbDevice.SetConfiguration(1);
                    wholeUsbDevice.ClaimInterface(0);
                }

                // Returns false with no message when either endpoint is missing; the finally block
                // still closes the device.
                if (!GetEndPoints(out ReadEndpointID readEndpoint, out WriteEndpointID writeEndpoint))
                    return false;
                
                UsbEndpointReader usbReader = MyUsbDevice.OpenEndpointReader(readEndpoint);
                UsbEndpointWriter usbWriter = MyUsbDevice.OpenEndpointWriter(writeEndpoint);

                if (dataBytes.Length > 0)
                {
                    // Send the command
                    int bytesWritten;
                    // The write may wait up to 5000 ms, then the code sleeps 10 ms and reads with
                    // a 100 ms timeout; a read error is ignored, so a silent device gives success
                    // with a count of 0.
                    if ((ec = usbWriter.Write(dataBytes, 5000, out bytesWritten)) != ErrorCode.None)
                        throw new Exception(UsbDevice.LastErrorString);

                    // Wait for Response
                    System.Threading.Thread.Sleep(10);
                    // Then read response to UsbReceived Global
                    if ((ec = usbReader.Read(UsbReceiveDataBuffer, 100, out UsbReceivedByteCount)) != ErrorCode.None)
                    {
                        // Don't throw here, but handle gracefully under the nil response condition
                    }
                }
                else
                    throw new Exception("Nothing to do.");
            }
            catch (Exception ex)
            {
                // An empty command reaches this point as the "Nothing to do." exception, so it
                // fails like any other error.
                if (!CommandLineUtilities.IsRunningCli)
                {
                    PrintMessage($"Send USB data error encountered: {ex.Message}", true);
                }
                
                USB_fail = true;
            }

            finally
            {
                // Runs on every path, the early endpoint return included, so interface 0 is
                // released and the device closed and nulled.
                if (MyUsbDevice != null)
                {
                    if (MyUsbDevice.IsOpen)
                    {
                        if (MyUsbDevice is IUsbDevice wholeUsbDevice)
                        {
                            wholeUsbDevice.ReleaseInterface(0);
                        }
                        MyUsbDevice.Close();
                    }
                    MyUsbDevice = null;
                    UsbDevice.Exit();
                }
            }

            // USB_fail is set only in the catch block, so any path that gets this far without an
            // exception reports success.
            return USB_fail == false;
        }

        /// <summary>
        /// Clears only the bytes, while UsbReceivedByteCount keeps its value; ClearUsbReceived
        /// below does the same.
        /// </summary>
        public void ClearUsbReceiveBuffer()
        {
            Array.Clear(UsbReceiveDataBuffer, 0, UsbReceiveDataBuffer.Length);
        }

        /// <summary>
        /// Reads without writing first; returns false when the device is absent, an endpoint is
        /// missing, or an exception occurs.
        /// </summary>
        public bool ReadUsbData()
        {
            ErrorCode ec;

            //Empty out any Receiving Data and counters
            Array.Clear(UsbReceiveDataBuffer, 0, UsbReceiveDataBuffer.Length);
            UsbReceivedByteCount = 0;
            USB_fail = false;

            try
            {
                MyUsbDevice = UsbDevice.OpenUsbDevice(MyUsbFinder);

                // If the device is open and ready
                if (MyUsbDevice == null) throw new Exception("Device Not Found.");

                // If this is a "whole" usb device (libusb-win32, linux libusb)
                // it will have an IUsbDevice interface. If not (WinUSB) the 
                // variable will be null indicating this is an interface of a 
                // device.
                if (MyUsbDevice is IUsbDevice wholeUsbDevice)
                {
                    // This is a "whole" USB device. Before it can be used, 
                    // the desired configuration and interface must be selected.

                    // Select config #1
                    wholeUsbDevice.SetConfiguration(1);

                    // Claim interface #0.
                    wholeUsbDevice.ClaimInterface(0);
                }

                // Both directions must be found.
                if (!GetEndPoints(out ReadEndpointID readEndpoint, out WriteEndpointID writeEndpoint))
                {
                    // The error box appears only outside the command line, and the result is false
                    // either way.
                    if (!CommandLineUtilities.IsRunningCli)
                    {
                        System.Windows.Forms.MessageBox.Show("Error, missing one or more USB descriptor end points", "Read USB Data", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }

                    return false;
                }

                UsbEndpointReader usbReader = MyUsbDevice.OpenEndpointReader(readEndpoint);
                UsbEndpointWriter usbWriter = MyUsbDevice.OpenEndpointWriter(writeEndpoint);

                // Reads up to 700 bytes into the start of the 1024-byte buffer, waiting at most
                // 200 ms; the error code is not checked, so a timeout leaves the count at whatever
                // arrived.
                ec = usbReader.Read(UsbReceiveDataBuffer, 0, 700, 200, out UsbReceivedByteCount);
            }
            catch (Exception ex)
            {
                OutputControl.PrintMessage("Exception error: \"" + ex.Message + "\"\r\nCheck Printer and Cable.", false);
                USB_fail = true;
            }

            finally
            {
                if (MyUsbDevice != null)
                {
                    if (MyUsbDevice.IsOpen)
                    {
                        if (MyUsbDevice is IUsbDevice wholeUsbDevice)
                        {
                            wholeUsbDevice.ReleaseInterface(0);
                        }
                        MyUsbDevice.Close();
                    }
                    MyUsbDevice = null;
                    UsbDevice.Exit();
                }
            }

            if (USB_fail)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The open device's IN and OUT endpoints, from its descriptors (bit 7 of the address marks
        /// IN); when several share a direction, the last found wins. False when either is missing.
        /// </summary>
        private bool GetEndPoints(out ReadEndpointID readEndpoint, out WriteEndpointID writeEndpoint)
        {
            byte readEndPointRecord = 0;
            byte writeEndPointRecord = 0;
            foreach (UsbConfigInfo configInfo in MyUsbDevice.Configs)
            {
                foreach (UsbInterfaceInfo info in configInfo.InterfaceInfoList)
                {
                    foreach (UsbEndpointInfo endpointInfo in info.EndpointInfoList)
                    {
                        // Bit 7 set marks an IN endpoint, e.g. 0x81 is recorded as the read
                        // endpoint and 0x01 as the write endpoint.
                        if ((endpointInfo.Descriptor.EndpointID & 0x80) == 0x80)
                            readEndPointRecord = endpointInfo.Descriptor.EndpointID;
                        else
                            writeEndPointRecord = endpointInfo.Descriptor.EndpointID;
                    }
                }
            }
            readEndpoint = (ReadEndpointID)readEndPointRecord;
            writeEndpoint = (WriteEndpointID)writeEndPointRecord;
            // A record still at 0 means no endpoint of that direction was seen.
            return readEndPointRecord > 0 && writeEndPointRecord > 0;
        }

        public void ClearUsbReceived()
        {
            //Empty out any Receiving Data and counters
            Array.Clear(UsbReceiveDataBuffer, 0, UsbReceiveDataBuffer.Length);
        }
    }
}
