using System;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using System.Text;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Sends one command and saves every reply byte to a file, reading until the printer stops
    /// sending.
    /// </summary>
    class ReadFileFromUSB
    {
        public static UsbDevice MyUsbDevice;
        /// <summary>
        /// A static initializer, so the VID and PID are taken from MainForm when the type is first
        /// used; later changes there do not reach this finder.
        /// </summary>
        public static UsbDeviceFinder MyUsbFinder =  new UsbDeviceFinder(MainForm.vid, MainForm.pid);
        public byte[] UsbReceived = new byte[1024];
        public int USBbytesRead;
        public string name = string.Empty;
        public uint lpRead;
        private bool USB_fail;

        /// <summary>
        /// An empty command throws "Nothing to do.", which the catch turns into a message box and a
        /// false return.
        /// </summary>
        public bool ReadFileFromUsb(byte[] command, int NumBytesToRead, string filepath)
        {
            ErrorCode ec = ErrorCode.None; // success by default

            //Empty out any Receiving Data and counters
            Array.Clear(UsbReceived, 0, UsbReceived.Length);
            USBbytesRead = 0;
            USB_fail = false;
            BinaryWriter fs = null;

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

                // Get end point values
                ReadEndpointID readendpoint = ReadEndpointID.Ep01;
                WriteEndpointID writeendpoint = WriteEndpointID.Ep02;

                // Endpoints depend on the model name string; models not listed here, such as M950
                // or Edge+, stop with a message before any file is opened.
                if (MainForm.Model == Printers.BOHAWST2.ToString())
                {
                    readendpoint = ReadEndpointID.Ep01;
                    writeendpoint = WriteEndpointID.Ep02;
                }
                else if (MainForm.Model == Printers.EDGE.ToString() || MainForm.Model == Printers.TR80.ToString() || MainForm.Model == Printers.M9000V2.ToString() || MainForm.Model == Printers.M9000V3.ToString())
                {
                    readendpoint = ReadEndpointID.Ep01;
                    writeendpoint = WriteEndpointID.Ep01;
                }
                else if (MainForm.Model == Printers.E880.ToString() || MainForm.Model == Printers.E8850.ToString() || MainForm.Model == Printers.M9000V1.ToString())
                {
                    readendpoint = ReadEndpointID.Ep02;
                    writeendpoint = WriteEndpointID.Ep01;
                }
                else
                {
                    MessageBox.Show("No Model Selected");
                    return false;
                }

                UsbEndpointReader usbReader = MyUsbDevice.OpenEndpointReader(readendpoint);
                UsbEndpointWriter usbWriter = MyUsbDevice.OpenEndpointWriter(writeendpoint);

                // Opened only after the model check, so an unsupported model leaves no file
                // behind.
                fs = new BinaryWriter(File.OpenWrite(filepath));

                if (command.Length > 0)
                {
                    // Send the command
                    int bytesWritten;

                    ec = usbWriter.Write(command, 2000, out bytesWritten);

                    if (ec != ErrorCode.None) throw new Exception(UsbDevice.LastErrorString);

                    int total = 0;
                    int dif = 0;
                    string value = null;
                    USBbytesRead = 0;

                    Array.Clear(UsbReceived, 0, UsbReceived.Length);

                    // Wait for Response
                    System.Threading.Thread.Sleep(50);

                    // Then read response to UsbReceived Global
                    ec = usbReader.Read(UsbReceived, 100, out USBbytesRead);

                    // dataBytes holds the current chunk, filebytes the whole reply collected so
                    // far.
                    byte[] dataBytes = new byte[USBbytesRead];
                    byte[] filebytes = new byte[USBbytesRead];

                    for (int i = 0; i < (USBbytesRead); i++)
                    {
                        dataBytes[i] = UsbReceived[i];
                        filebytes[i] = UsbReceived[i];
                    }

                    value += Encoding.Default.GetString(dataBytes);
                    dif += USBbytesRead;

                    // Keeps reading while the previous read returned bytes; a 100 ms read that
                    // gets nothing ends the file. Reads of 64, 64 and 10 bytes followed by 0 give
                    // a 138-byte file.
                    while (USBbytesRead > 0)
                    {

                        Array.Clear(UsbReceived, 0, UsbReceived.Length);

                        System.Threading.Thread.Sleep(100);
                        // The error code is not checked; a failed read that reports zero bytes
                        // ends the loop like the end of data.
                        ec = usbReader.Read(UsbReceived, 100, out USBbytesRead);

                        dataBytes = new byte[USBbytesRead];

                        // Grows the array by the new chunk; with 64 bytes held and 10 new, the
                        // length becomes 74 and copying starts at offset 64.
                        Array.Resize(ref filebytes, (filebytes.Length + USBbytesRead));
                        int offset = filebytes.Length - USBbytesRead;

                        for (int i = 0; i < (USBbytesRead); i++)
                        {
                            dataBytes[i] = UsbReceived[i];
                            filebytes[offset + i] = UsbReceived[i];
                        }

                        value += Encoding.Default.GetString(dataBytes);
                        dif += USBbytesRead;

                    }

                    // Written in one go after the reply ends, in place of what the file held; if the
                    // first read returned nothing, an empty file is written.
                    fs.BaseStream.SetLength(0);
                    fs.Write(filebytes);
                    fs.Flush();
                    fs.Close();
                }
                else
                    throw new Exception("Nothing to do.");
            }
            catch
            {
                ec.ToString();
                MessageBox.Show("Message Exception Experienced\r\nCheck Printer and Cable");
                USB_fail = true;
            }

            finally
            {
                // Runs after success or failure, so the file is closed, interface 0 is released
                // and the device closed either way.
                fs?.Close();
                if (MyUsbDevice != null)
                {
                    if (MyUsbDevice.IsOpen)
                    {
                        // If this is a "whole" usb device (libusb-win32, linux libusb-1.0)
                        // it exposes an IUsbDevice interface. If not (WinUSB) the 
                        // 'wholeUsbDevice' variable will be null indicating this is 
                        // an interface of a device; it does not require or support 
                        // configuration and interface selection.
                        if (MyUsbDevice is IUsbDevice wholeUsbDevice)
                        {
                            wholeUsbDevice.ReleaseInterface(0);
                        }
                        MyUsbDevice.Close();
                    }
                    MyUsbDevice = null;
                    // Free usb resources
                    UsbDevice.Exit();
                }
            }

            if (USB_fail)
            {
                return false;
            }

            return true;
        }

    }
}
