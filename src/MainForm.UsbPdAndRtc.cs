using System;
using System.IO.Ports;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalriZo.Forms;
using DalriZo.Properties;
using DalriZo.Common;
using DalriZo.Utilities;
using System.Globalization;
using System.IO;
using System.Management;
using System.Drawing.Drawing2D;
using System.Threading;

namespace DalriZo
{
    public partial class MainForm : Form, IPrinterWriter
    {
        private void GetBulkDataSent(IAsyncResult ar)
        {
            uint lengthWritten = 0;
            var data = new byte[AppDefaults.DataBufferLength];
            var success = false;
            SendToDeviceDelegate del;
            try
            {
                del = (SendToDeviceDelegate)ar.AsyncState;

                del.EndInvoke(ref data, ref lengthWritten, ref success, ar);

                if (ProgDevice == 0)
                {

                    if ((ar.IsCompleted && success) == true)
                    {
                        TransferSent++;
                    }
                    else
                        MyMarshalToForm(FormActions.AddItemToListBox.ToString(), "USB transfer FAILED!!!");

                    if (TransferSent == 10)
                    {
                        MyMarshalToForm(FormActions.AddItemToListBox.ToString(), "USB transfer sent");
                        TransferSent = 0;
                    }

                    MyMarshalToForm(FormActions.ScrollToBottomOfListBox.ToString(), "");
                    MyMarshalToForm(FormActions.EnableCmdSendandReceiveViaBulkTransfers.ToString(), "");
                }
                else
                {
                    _usbRxReceived = true;
                }

            }
            catch (Exception mwException)
            {
                DisplayException(Name, mwException);
                throw;
            }
        }



        // ReSharper disable ParameterTypeCanBeEnumerable.Local
        private void GetBulkDataReceived(IAsyncResult ar)
        {
            uint lengthRead = 0;
            var success = false;
            var dataBuffer = new byte[AppDefaults.DataBufferLength];
            ReceiveFromDeviceDelegate del;

            try
            {
                del = (ReceiveFromDeviceDelegate)ar.AsyncState;

                del.EndInvoke(ref dataBuffer, ref lengthRead, ref success, ar);

                if (ar.IsCompleted == true)
                {
                    for (int i = 0; i <= Convert.ToInt32(lengthRead) - 1; i++)
                    {
                    }
                }

                if ((ar.IsCompleted && success) == true)
                {
                    ReceiveSent++;
                }
                else
                    MyMarshalToForm(FormActions.AddItemToListBox.ToString(), "USB read FAILED!!!");

                if (ReceiveSent == 10)
                {
                    MyMarshalToForm(FormActions.AddItemToListBox.ToString(), "USB transfer received");
                    ReceiveSent = 0;
                }


                MyMarshalToForm(FormActions.ScrollToBottomOfListBox.ToString(), "");
                MyMarshalToForm(FormActions.EnableCmdSendandReceiveViaBulkTransfers.ToString(), "");

            }
            catch (Exception mwException)
            {
                DisplayException(Name, mwException);
                throw;
            }
        }

        private void RequestToSendDataViaBulkTransfer(byte[] dataBuffer)
        {
            uint lengthWritten = 0;
            var success = false;
            try
            {
                if (dataBuffer == null)
                    throw (new ArgumentNullException("dataBuffer"));

                var transferSentDelegate = new SendToDeviceDelegate(_myWinUsbCommunications.SendDataViaBulkTransfer);
                transferSentDelegate.BeginInvoke(_winUsbHandle, _myDeviceInfo, (uint)dataBuffer.Length, ref dataBuffer,
                    ref lengthWritten, ref success, GetBulkDataSent, transferSentDelegate);

            }
            catch (Exception mwException)
            {

                DisplayException(Name, mwException);
                throw;
            }
        }

        private void SendAndReceiveViaBulkTransfers(byte[] dataBuffer)
        {
            uint lengthWritten = 0;
            var success = false;
            try
            {
                if (_deviceReady == false)
                    FindMyDevice();

                if (_deviceReady == true)
                {
                    RequestToSendDataViaBulkTransfer((uint)dataBuffer.Length, dataBuffer,
                        ref lengthWritten, ref success);


                    uint lengthRead2 = 0;
                    uint bufferLength2 = Convert.ToUInt32(AppDefaults.DataBufferLength);
                    RequestToReceiveDataViaBulkTransfer(bufferLength2, Datareturn, ref lengthRead2, ref success);
                }
                else
                {
                    MyMarshalToForm(FormActions.EnableCmdSendandReceiveViaBulkTransfers.ToString(), "");

                }
            }
            catch (Exception mwException)
            {
                DisplayException(Name, mwException);
                throw;
            }
        }

        private void SysStatus_CheckedChanged(object sender, EventArgs e)
        {
            if (SysStatus.Checked == true)
            {
                Data2Send[1] = ((byte)(Data2Send[1] & ~0x98));
                Data2Send[1] = ((byte)(Data2Send[1] | 0x00010));
                SysStatusLed_button.BackColor = Color.Lime;
            }
            else
            {
                Data2Send[1] = ((byte)(Data2Send[1] & ~0x98));
                Data2Send[1] = ((byte)(Data2Send[1] | 0x00008));
                SysStatusLed_button.BackColor = Color.Red;
            }
            RequestToSendDataViaBulkTransfer(Data2Send);

        }

        private void DockingBoardOnOff_CB_CheckedChanged(object sender, EventArgs e)
        {
            if (DockingBoardOnOff_CB.Checked == true)
            {
                Data2Send[1] = ((byte)(Data2Send[1] | 0x00080));
                Data2Send[2] = ((byte)(Data2Send[2] | 0x00001));
                RequestToSendDataViaBulkTransfer(Data2Send);
                DockingBoardOnOff_button.BackColor = Color.Lime;

                Thread.Sleep(50);
                Data2Send[1] = ((byte)(Data2Send[1] & ~0x0080));
                RequestToSendDataViaBulkTransfer(Data2Send);

            }
            else
            {
                Data2Send[1] = ((byte)(Data2Send[1] & ~0x0080));
                Data2Send[2] = ((byte)(Data2Send[2] & ~0x00001));
                DockingBoardOnOff_button.BackColor = Color.Red;
                RequestToSendDataViaBulkTransfer(Data2Send);
                Thread.Sleep(100);
                Data2Send[2] = ((byte)(Data2Send[2] | 0x00001));
                RequestToSendDataViaBulkTransfer(Data2Send);

            }
        }

        private void BT_Paired_CheckedChanged(object sender, EventArgs e)
        {
            if (BT_Paired.Checked == true)
            {
                Data2Send[1] = ((byte)(Data2Send[1] | 0x00001));
                BtPairedLed_button.BackColor = Color.Aqua;
            }
            else
            {
                Data2Send[1] = ((byte)(Data2Send[1] & ~0x00081));
                BtPairedLed_button.BackColor = Color.Azure;
            }
            RequestToSendDataViaBulkTransfer(Data2Send);

        }

        private void WifiCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (WifiCheckBox.Checked == true)
            {
                Data2Send[1] = ((byte)(Data2Send[1] | 0x00020));
                WifiLed_button.BackColor = Color.Lime;
            }
            else
            {
                Data2Send[1] = ((byte)(Data2Send[1] & ~0x000A0));
                WifiLed_button.BackColor = Color.Azure;
            }
            RequestToSendDataViaBulkTransfer(Data2Send);

        }

        private void ExtUsbPortEnableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ExtUsbPortEnableCheckBox.Checked == true)
            {
                Data2Send[1] = ((byte)(Data2Send[1] | 0x00002));
                ExtUsbPortEnable_button.BackColor = Color.Lime;

            }
            else
            {
                Data2Send[1] = ((byte)(Data2Send[1] & ~0x00082));
                ExtUsbPortEnable_button.BackColor = Color.Red;
            }
            RequestToSendDataViaBulkTransfer(Data2Send);

        }

        private void UsbPdResetCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (UsbPdResetCheckBox.Checked == true)
            {
                Data2Send[1] = ((byte)(Data2Send[1] & ~0x00088));
                UsbPdReset_button.BackColor = Color.Red;
            }
            else
            {
                Data2Send[1] = ((byte)(Data2Send[1] | 0x00008));
                UsbPdReset_button.BackColor = Color.Lime;
            }
            RequestToSendDataViaBulkTransfer(Data2Send);
        }

        private void EthernetBridgeResetCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (EthernetBridgeResetCheckBox.Checked == true)
            {
                Data2Send[1] = ((byte)(Data2Send[1] & ~0x000C0));
                EthernetBridgeReset_button.BackColor = Color.Red;
            }
            else
            {
                Data2Send[1] = ((byte)(Data2Send[1] | 0x00040));
                EthernetBridgeReset_button.BackColor = Color.Lime;
            }
            RequestToSendDataViaBulkTransfer(Data2Send);
        }

        private void SwVerbutton_Click(object sender, EventArgs e)
        {
            GetSwVersion = 0;
            UsbPdTimer.Start();

        }




        // ReSharper restore ParameterTypeCanBeEnumerable.Local


        private void Startup()
        {
            try
            {
                new WinUsbCommunications();
                _winUsbHandle = new WinUsbCommunications.SafeWinUsbHandle();

                DeviceNotificationsStart();
#if true
                FindMyDevice();
#endif
            }
            catch (Exception mwException)
            {
                DisplayException(Name, mwException);
                throw;
            }

            GetUsbData[0] = (byte)DataCommands.GetButtonStatus;
            Data2Send[0] = (byte)DataCommands.ReadStatus;

            Data2Send[1] = 0x00096;
            Data2Send[2] = 0x00001;

            Data2Send[1] = ((byte)(Data2Send[1] & ~0x00080));

            Data2Send[2] = ((byte)(Data2Send[2] | 0x00001));

            Data2Send[1] = (byte)(Data2Send[1] & ~0x00018);
            Data2Send[1] = (byte)(Data2Send[1] | 0x00050);
        }

        private void Shutdown()
        {
            try
            {
                _myWinUsbCommunications.CloseDeviceHandle(_deviceHandle, _winUsbHandle);
                DeviceNotificationsStop();
            }
            catch (Exception mwException)
            {
                DisplayException(Name, mwException);
                throw;
            }
        }

        private void DeviceNotificationsStop()
        {
            try
            {
                if (_deviceArrivedWatcher != null) _deviceArrivedWatcher.Stop();
                if (_deviceRemovedWatcher != null) _deviceRemovedWatcher.Stop();
            }
            catch (Exception mwException)
            {
                DisplayException(Name, mwException);
                throw;
            }
        }

        private void DeviceNotificationsStart()
        {
            AddDeviceArrivedHandler();

            AddDeviceRemovedHandler();
        }

        private void AddDeviceArrivedHandler()
        {
            var scope = new ManagementScope(@"root\CIMV2") { Options = { EnablePrivileges = true } };

            try
            {
                var watch = new WqlEventQuery
                {
                    EventClassName = "__InstanceCreationEvent",
                    WithinInterval = new TimeSpan(0, 0, 3),
                    Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'"
                };

                _deviceArrivedWatcher = new ManagementEventWatcher(scope, watch);

                _deviceArrivedWatcher.EventArrived += DeviceAdded;

                _deviceArrivedWatcher.Start();

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                if (_deviceArrivedWatcher != null) _deviceArrivedWatcher.Stop();
            }
        }

        private void DeviceAdded(object sender, EventArrivedEventArgs e)
        {
            try
            {
                Console.WriteLine("A USB device has been inserted");
                _deviceDetected = FindDeviceUsingWmi();
            }
            catch (Exception mwException)
            {

                DisplayException(Name, mwException);
                throw;
            }

        }

        private void DeviceRemoved(object sender, EventArgs e)
        {
            try
            {
                Console.WriteLine("A USB device has been removed");
                _deviceDetected = FindDeviceUsingWmi();
            }

            catch (Exception mwException)
            {

                DisplayException(Name, mwException);
                throw;
            }

        }

        private void AddDeviceRemovedHandler()
        {
            var scope = new ManagementScope(@"root\CIMV2") { Options = { EnablePrivileges = true } };

            try
            {
                var watch = new WqlEventQuery
                {
                    EventClassName = "__InstanceDeletionEvent",
                    WithinInterval = new TimeSpan(0, 0, 3),
                    Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'"
                };

                _deviceRemovedWatcher = new ManagementEventWatcher(scope, watch);

                _deviceRemovedWatcher.EventArrived += DeviceRemoved;

                _deviceRemovedWatcher.Start();


            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                if (_deviceRemovedWatcher != null) _deviceRemovedWatcher.Stop();
            }
        }
        private void UsbPdTimer_Tick(object sender, EventArgs e)
        {
            if (!MainTabControl.SelectedTab.Name.Equals(Printers.USBPD.ToString()))
            {
                UsbPdTimer.Enabled = false;
                return;
            }

            Application.DoEvents();
            Array.Clear(Datareturn, 0, Datareturn.Length);
            if (GetSwVersion == 1)
            {
                GetUsbData[0] = (byte)DataCommands.GetButtonStatus;
                SendAndReceiveViaBulkTransfers(GetUsbData);
                Thread.Sleep(50);
                if (Datareturn[0] == (byte)DataCommands.GetButtonStatus)
                {

                    if (((Datareturn[2] & 0x00040) >> 6) == 1)
                    {
                        PowerButtonIndicator.BackColor = Color.Lime;
                        PowerButtonIndicator.Text = "Power Button";
                    }
                    else
                    if (((Datareturn[2] & 0x00040) >> 6) == 0)
                    {
                        PowerButtonIndicator.BackColor = Color.Red;
                        PowerButtonIndicator.Text = "Power Button Pressed";
                    }
                    if (((Datareturn[2] & 0x00020) >> 5) == 1)
                    {
                        CancelPrintButtonIndicator.BackColor = Color.Lime;
                        CancelPrintButtonIndicator.Text = "Cancel Print Button";
                    }
                    else
                      if (((Datareturn[2] & 0x00020) >> 5) == 0)
                    {
                        CancelPrintButtonIndicator.BackColor = Color.Red;
                        CancelPrintButtonIndicator.Text = "Cancel Print Button Pressed";
                    }
                    if (((Datareturn[2] & 0x00010) >> 4) == 1)
                    {
                        InfoButtonIndicator.BackColor = Color.Lime;
                        InfoButtonIndicator.Text = "Info Button";
                    }
                    else
                      if (((Datareturn[2] & 0x00010) >> 4) == 0)
                    {
                        InfoButtonIndicator.BackColor = Color.Red;
                        InfoButtonIndicator.Text = "Info Button Pressed";
                    }

                }
            }
            else
            {
                GetUsbData[0] = (byte)DataCommands.ReadUsbPdResetVer;
                SendAndReceiveViaBulkTransfers(GetUsbData);
                Thread.Sleep(50);
                if (Datareturn[0] == (byte)DataCommands.ReadUsbPdResetVer)
                {
                    if (Datareturn.Length > 2)
                    {
                        for (int i = 0; i <= 6; i++)
                        {
                            Thread.Sleep(50);
                            Datareturn[i] = Datareturn[i + 1];
                        }
                        SwVersionLabel.Text = "Rev " + Encoding.ASCII.GetString(Datareturn, 0, 7).TrimEnd('\0');
                    }

                }
                GetSwVersion = 1;
            }
            Application.DoEvents();
        }
        #region DLFirmware
        private void SelectHexFileButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog xDlg = new OpenFileDialog();

            // Sets the current file name filter string, which determines the choices that appear in the "Save as file type" or "Files of type" box in the dialog box.
            xDlg.Filter = "All Files (*.*)|*.*|HEX Files (*.hex)|*.hex";
            xDlg.Title = "USBPD Open File Dialog";
            xDlg.InitialDirectory = "c:\\";
            xDlg.RestoreDirectory = true;

            xDlg.FilterIndex = 2;

            if (xDlg.ShowDialog() == DialogResult.OK)
            {
                HexFileTextBox.Text = xDlg.FileName;
            }

        }

        private void BootloaderVersionButton_Click(object sender, EventArgs e)
        {
            UsbPdTimer.Stop();
            GetUsbData[0] = (byte)DataCommands.ReadUsbPdBLVer;

            SendAndReceiveViaBulkTransfers(GetUsbData);
            Thread.Sleep(50);
            string Version1 = "BL Rev ";
            if (Datareturn[0] == (byte)DataCommands.ReadUsbPdBLVer)
            {
                if (Datareturn.Length > 2)
                {
                    for (int i = 1; i <= 2; i++)
                    {

                        Thread.Sleep(50);
                        Version1 = Version1 + Datareturn[i].ToString("X2") + " ";
                    }
                }

                Version1 = Version1 + "\tStatus\t " + Datareturn[3].ToString("X2");
                BootloaderVersionLabel.Text = Version1.ToString();
                LstResults.Items.Add(Version1.ToString());
            }
            UsbPdTimer.Start();
        }

        private void EraseButton_Click(object sender, EventArgs e)
        {
            UsbPdTimer.Stop();
            GetUsbData[0] = 0x03;
            SendAndReceiveViaBulkTransfers(GetUsbData);
            Thread.Sleep(50);
            string Version = String.Empty;
            if (Datareturn[0] == (byte)DataCommands.BootLoadStart)
            {
                if (Datareturn.Length > 2)
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        Thread.Sleep(50);
                        Version = Version + Datareturn[i].ToString("X2") + " ";
                    }
                }
                LstResults.Items.Add(Version.ToString());
            }
        }

        private async void HexDownloadButton_Click(object sender, EventArgs e)
        {
            UsbPdTimer.Stop();
            _usbRxReceived = true;
            if (!_deviceReady)
            {
                LstResults.Items.Add("Error - Device not ready");
                return;
            }
            await ProcessHexFile();
        }

        private async Task ProcessHexFile()
        {
            var fileStreamBufferSize = 64;

            var sequenceNumber = 0;
            int lineNumber = 0;

            string datain;

            long percentComplete;


            UsbPdTimer.Stop();

            int lineCount = System.IO.File.ReadAllLines(HexFileTextBox.Text).Count(l => l.Length > 0);

            using (FileStream fileStream = File.OpenRead(HexFileTextBox.Text))
            {
                using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8, true, fileStreamBufferSize))
                {
                    fileStream.Position = 0;

                    while ((datain = streamReader.ReadLine()) != null)
                    {
                        // A blank line holds no record, and lineCount leaves it out.
                        if (datain.Length == 0) continue;

                        if (ProcessLine(datain, sequenceNumber) == true)
                        {
                            sequenceNumber++;
                            lineNumber++;
                            await Task.Delay(5);
                        }
                        else
                        {
                            LstResults.Items.Add("Transfer aborted");
                            return;
                        }

                        percentComplete = (lineNumber * 100 / lineCount);

                        HexDownloadProgressBar.Value = (int)percentComplete;

                        DLProgress.Text = percentComplete.ToString() + " %";
                    }
                }
            }

            byte[] cmdComplete = { 0x05 };

            if (WaitForUsbRx() == false)
            {
                LstResults.Items.Add("Error - USB response not received");
                return;
            }
            await Task.Delay(50);

            SendAndReceiveViaBulkTransfers(cmdComplete);
            await Task.Delay(15);
            if (Datareturn[0] == (byte)DataCommands.BootLoadComplete)
            {
                LstResults.Items.Add("DownLoad Complete");
            }

        }

        private bool ProcessLine(string line, int sequenceNumber)
        {
            ProgDevice = 1;
            Application.DoEvents();
            byte[] hexdata;
            string sValue = null;
            hexdata = new byte[(line.Length >> 1) + 3];   //Payload;

            if (line[0] == ':')

            {
                hexdata[0] = (byte)DataCommands.BootLoadSendDatalo;
            }
            else
            {
                LstResults.Items.Add("Error - sync error");
                return false;
            }

            hexdata[2] = (byte)(sequenceNumber & 0x000ff);
            hexdata[1] = (byte)(((sequenceNumber >> 8) & 0x000ff));

            int i = 1, k = 3;

            while (i < line.Length)
            {
                hexdata[k] = (byte)((GetHexVal(line[i]) << 4) + (GetHexVal(line[i + 1])));
                i += 2;
                k++;
            }


            SendAndReceiveViaBulkTransfers(hexdata);

            if (WaitForUsbRx() == false)
            {
                LstResults.Items.Add("Error - USB response not received");
                return false;
            }

            CountPacket++;
            int stsErrors = 0;
            if (Datareturn[0] == (byte)DataCommands.BootLoadSendDatalo)
            {
                for (int i1 = 0; i1 <= 3; i1++)
                {
                    sValue = sValue + Datareturn[i1].ToString("X2") + " ";
                }
                if (stsErrors == 0) LstResults.Items.Add(sValue.ToString());
            }
            ProgDevice = 0;
            return true;
        }

        private bool WaitForUsbRx()
        {
            const int timeoutMiliSeconds = 1000;
            DateTimeOffset startTime = DateTimeOffset.Now;

            do
            {
                if (DateTimeOffset.Now.Subtract(startTime).TotalMilliseconds > timeoutMiliSeconds)
                    return false;
            }
            while (_usbRxReceived == false) ;


            return true;

        }

        private int GetHexVal(char hex)
        {
            int val = (int)hex;

            if (val <= 57)
                val -= 48;
            else if (val <= 70)
                val = 10 + (val - 65);
            else
                val = 10 + (val - 97);
            return val;
        }

        #endregion DLFirmware

        private void Command07Button_Click(object sender, EventArgs e)
        {

            GetUsbData[0] = 0x07;
            SendAndReceiveViaBulkTransfers(GetUsbData);
            Thread.Sleep(50);
            string Version = String.Empty;
            if (Datareturn[0] == 0x07)
            {
                if (Datareturn.Length > 2)
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        Thread.Sleep(50);
                        Version = Version + Datareturn[i].ToString("X2") + " ";
                    }
                }
                LstResults.Items.Add(Version.ToString());
            }
        }

        private void RtcSetButton_Click(object sender, EventArgs e)
        {
            if (CheckCommSelected() == 0) return;
            Print2USB USBComm = new Print2USB();
            byte[] command = { 0x1B, 0x46, 0x53, 0, 0, 0, 0, 0, 0, 0 };
            TimeSpan tim = DateTime.Now.TimeOfDay;
            int year = 2100 - Int16.Parse(DateTime.Now.ToString("yyyy"));

            command[3] = ConvertToBCD(tim.Seconds);
            command[4] = ConvertToBCD(tim.Minutes);
            command[5] = ConvertToBCD(tim.Hours);
            command[6] = ConvertToBCD((int)DateTime.Now.DayOfWeek);
            if (command[6] == 0) command[6] = 0x07;
            command[7] = ConvertToBCD(Int16.Parse(DateTime.Now.ToString("dd")));
            if (year > 0) command[8] = ConvertToBCD(DateTime.Now.Month);
            else command[8] = (byte)(0x10 | ConvertToBCD(DateTime.Now.Month));
            command[9] = ConvertToBCD(Int16.Parse(DateTime.Now.ToString("yy")));

            if (UsbToolStripMenuItem.Checked)
            {

                USBComm.ReadUsbData();
                if (Model == Printers.BOHAWST2.ToString())
                {
                    Array.Clear(USBComm.UsbReceiveDataBuffer, 0, USBComm.UsbReceiveDataBuffer.Length);
                    USBComm.SendUsbData(command);
                    Thread.Sleep(100);
                    RtcOutputTextBox.Text = "Data Sent:\r\n";
                    for (int ByteCount = 0; ByteCount < command.Length; ByteCount++)
                    {
                        RtcOutputTextBox.Text += command[ByteCount].ToString("X2") + "\t";
                    }
                    RtcOutputTextBox.Text += "\r\nResponse \r\n";
                    if (USBComm.UsbReceivedByteCount > 0)
                    {
                        for (int i = 0; i < USBComm.UsbReceivedByteCount; i++)
                        {
                            RtcOutputTextBox.Text += USBComm.UsbReceiveDataBuffer[i].ToString("X2") + "\t";
                        }
                        RtcOutputTextBox.Text += " \r\n";
                        if (USBComm.UsbReceivedByteCount > 3)
                        {
                            if (USBComm.UsbReceiveDataBuffer[3] == 0x1)
                                RtcOutputTextBox.Text += "Set RTC Successful\r\n";
                            else
                                RtcOutputTextBox.Text += "\r\nSet RTC Not Successful\r\n";
                        }
                    }
                }
            }
            else
        if (SerialToolStripMenuItem.Checked)
            {

            }
            else
        if (NetworkToolStripMenuItem.Checked)
            {


            }
            return;
        }

        private void RtcGetButton_Click(object sender, EventArgs e)
        {
            if (CheckCommSelected() == 0) return;
            Print2USB USBComm = new Print2USB();
            byte[] command = { 0x1B, 0x46, 0x47 };

            int PollCount = 2;
            bool UsbDone = false;
            byte[] Response = new byte[7];
            if (UsbToolStripMenuItem.Checked)
            {

                if (Model == Printers.BOHAWST2.ToString())
                {
                    while (UsbDone == false)
                    {
                        Array.Clear(USBComm.UsbReceiveDataBuffer, 0, USBComm.UsbReceiveDataBuffer.Length);
                        if (USBComm.SendUsbData(command) == false)
                            return;
                        Thread.Sleep(50);
                        RtcOutputTextBox.Text = "Data Sent:\r\n";
                        for (int ByteCount = 0; ByteCount < command.Length; ByteCount++)
                        {
                            RtcOutputTextBox.Text += command[ByteCount].ToString("X2") + "\t";
                        }
                        RtcOutputTextBox.Text += "\r\n\nResponse \r\n";
                        if (USBComm.UsbReceivedByteCount == 10)
                        {
                            for (int i = 0; i < USBComm.UsbReceivedByteCount; i++)
                            {
                                RtcOutputTextBox.Text += USBComm.UsbReceiveDataBuffer[i].ToString("X2") + "\t";
                                if (i > 2) //7, 8,9,10 returned
                                    Response[i - 3] = USBComm.UsbReceiveDataBuffer[i];
                            }
                            RtcOutputTextBox.Text += "\r\n \r\n";
                            UsbDone = true;
                        }
                        else
                             if (PollCount > 0)
                        {
                            PollCount--;
                            continue;
                        }
                        else
                        {
                            RtcOutputTextBox.Text += "No Information returned from Unit";
                            return;
                        }
                    }
                }
            }
            else
        if (SerialToolStripMenuItem.Checked)
            {

            }

            else
        if (NetworkToolStripMenuItem.Checked)
            {
            }
            else
                return;
            if (Response[0] == 0x7F)
            {
                RtcOutputTextBox.Text += "Get Time Error has Occurred";
                return;
            }
            RtcOutputTextBox.Text += "Date:\t\t";
            int second = ConvertFromBCD(Response[0]);
            int minute = ConvertFromBCD(Response[1]);
            int hour = ConvertFromBCD(Response[2]);
            int day = ConvertFromBCD(Response[3]);
            int date = ConvertFromBCD(Response[4]);
            int month = ConvertFromBCD(Response[5]);
            int year = 2000 + ConvertFromBCD(Response[6]);
            if (day == 7)
                day = 0;
            string monthname;
            if (month > 0 && month <= 12)
                monthname = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
            else monthname = "invalid Month";
            string dayname;
            if (day >= 0 && day < 7)
                dayname = CultureInfo.CurrentCulture.DateTimeFormat.DayNames[day];
            else dayname = "invalid";
            if (dayname == "invalid")
                RtcOutputTextBox.Text += monthname + " " + date.ToString() + " " + year.ToString() + "\r\n";
            else
                RtcOutputTextBox.Text += dayname + " " + monthname + " " + date.ToString() + " " + year.ToString() + "\r\n";
            RtcOutputTextBox.Text += "Time (24 hour):\t";
            RtcOutputTextBox.Text += hour.ToString("D2") + ":" + minute.ToString("D2") + ":" + second.ToString("D2") + "\r\n";
        }

        private void MeasFreq_TextChanged(object sender, EventArgs e)
        {
            CalValueTextBox.Text = "Text Changed";
            CalculateCalVal();
        }

        private void SendCal_Click(object sender, EventArgs e)
        {
            if (CheckCommSelected() == 0) return;
            if (CalculateCalVal() == false)
            {
                MessageBox.Show("Calculated Calibration Value Not Valid");
                return;
            }

            Print2USB USBComm = new Print2USB();
            byte[] command = { 0x1B, 0x46, 0x43, calval };

            if (UsbToolStripMenuItem.Checked)
            {

                USBComm.ReadUsbData();
                if (Model == Printers.BOHAWST2.ToString())
                {
                    Thread.Sleep(100);
                    Array.Clear(USBComm.UsbReceiveDataBuffer, 0, USBComm.UsbReceiveDataBuffer.Length);
                    USBComm.SendUsbData(command);
                    RtcOutputTextBox.Text = "Data Sent:\r\n";
                    for (int ByteCount = 0; ByteCount < command.Length; ByteCount++)
                    {
                        RtcOutputTextBox.Text += command[ByteCount].ToString("X2") + "\t";
                    }
                    RtcOutputTextBox.Text += "\r\nResponse \r\n";
                    if (USBComm.UsbReceivedByteCount > 0)
                    {
                        for (int i = 0; i < USBComm.UsbReceivedByteCount; i++)
                        {
                            RtcOutputTextBox.Text += USBComm.UsbReceiveDataBuffer[i].ToString("X2") + "\t";
                        }
                        RtcOutputTextBox.Text += " \r\n";
                        if (USBComm.UsbReceivedByteCount > 3)
                        {
                            if (USBComm.UsbReceiveDataBuffer[3] == 0x1)
                                RtcOutputTextBox.Text += "Set RTC Calibration Successful\r\n";
                            else
                                RtcOutputTextBox.Text += "\r\nSet RTC Calibration Not Successful\r\n";
                        }
                    }
                }
            }
            else
        if (SerialToolStripMenuItem.Checked)
            {

            }
            else
        if (NetworkToolStripMenuItem.Checked)
            {
            }
        }
        public bool CalculateCalVal()
        {
            double target_clock = 32768;
            double mv_freq = 0;
            double cal = 0;
            if (double.TryParse(MeasFrq.Text, out mv_freq) == false)
            {
                MessageBox.Show("Entered Value not a Number"); return false;
            }

            cal = mv_freq * 1000 - target_clock;
            calval = 0;
            if (MeasFrq.Text.Length >= 6)
            {
                if (cal < -16 | cal > 15)
                {
                    MessageBox.Show("Cal Value out of Range for Measured Crystal Frequency \r\nValue " + cal.ToString() + "            Range +15 to -16");
                    return false;
                }
                if (cal < 0)
                    calval = (byte)(((short)Math.Round(cal, MidpointRounding.ToEven) & 0x0f) | 0x10);
                else
                    calval = (byte)(Math.Round(cal, MidpointRounding.ToEven));
                CalValueTextBox.Text = calval.ToString("X2");
            }
            return true;
        }

        private void ConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {

            ConfigAppForm configForm = new ConfigAppForm();
            configForm.StartPosition = FormStartPosition.CenterParent;
            configForm.MainGuiUpdates = SettingsChangedDict.Items;
            configForm.ModelName = Model;
            this.Hide();
            if (configForm.ShowDialog() == DialogResult.OK)
            {
                UpdateMainFormOptions();
                UpdateCommunicationInterface(true);
                EnableDisableTabPage();
            }
            base.Show();


        }

        private void ConfigUSBHardwareIDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UsbHardwareIdForm usbHardwareIdForm = new UsbHardwareIdForm();
            usbHardwareIdForm.StartPosition = FormStartPosition.CenterParent;
            usbHardwareIdForm.ModelName = Model;
            this.Hide();
            if (usbHardwareIdForm.ShowDialog() == DialogResult.OK)
            {
                UpdateCommunicationInterface(true);
            }
            base.Show();
        }
    }
}
