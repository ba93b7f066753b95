/*
 * Moves files and print data between the PC and a printer, and finds the printer's USB board. A
 * download asks the printer for a file picked in the list and saves it to disk. An upload sends a
 * local file in chunks and then refills the list from the printer's directory reply. Each transfer
 * picks its link from ComMenuItmChk (serial or USB) or the LPT menu item, and always runs in the
 * same order: an open command with the file name, then data, then the close command. totalbytesrd
 * and filelen are shared with ChangeProgressBar, which turns them into the bar's percentage. Other
 * handlers send a file over TCP, load a printer configuration from cfg, map and opt files, and
 * detect the USB board through WinUSB and WMI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using DalriZo.Utilities;
using DalriZo.Communication;
using DalriZo.Configuration;
using DalriZo.Manufacturing;
using System.Management;
using Microsoft.Win32.SafeHandles;
using System.Reflection;
using System.Runtime.InteropServices;
using DalriZo.Common;

namespace DalriZo
{
    /// <summary>
    /// Description of MainForm.
    /// </summary>
    public partial class MainForm : Form, IPrinterWriter
    {
        /// <summary>
        /// Reads the file picked in the list from the printer and saves it where the user chooses
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ReadSavebutton_Click(object sender, EventArgs e)
        {
            // Progress events go to ChangeProgressBar; ProgressStatus 0 makes it label the bar as a
            // download.
            ProgressReporter progress = new ProgressReporter();
            progress.ProgressChanged += new ProgBarEventHandler(ChangeProgressBar);
            ProgressStatus = 0;
            FileTransferProgressBar.Value = 0;
            // Any open serialPort3 session is closed before the transfer starts; the method closes
            // the port again when it finishes.
            if (serialPort3.IsOpen) serialPort3.Close();

            FileManager man = new FileManager();
            Print2USB prnusb = new Print2USB();
            LptComm lpt = new LptComm();
            man.FileCmd("ReadFile");
            man.FileCmd("OpenFile");

            byte[] FileBytes, RespBytes = null;
            char[] seperator = new char[] { '\t', ',' };
            int MaxPackSize = 0;
            // Without a selection there is no file name or length to request, so the method stops
            // before touching any link.
            if (FileslistBox.SelectedItem == null)
            {
                MessageBox.Show("No File Selected");
                return;
            }
            string SelectStr = FileslistBox.SelectedItem.ToString();
            string savefilewlocation = null;
            // List rows are built by AddFileToSystem as name padded to 30 characters, a tab, then
            // the size. For example, "LOGO.BMP" padded, a tab, and "1234 Bytes\r\n" splits into
            // the name and "1234 Bytes\r\n". Any "Bytes" text is removed, and Trim strips the
            // spaces and line break, leaving "1234" to parse.
            string[] SplitList = SelectStr.Split(seperator);

            SplitList[0] = SplitList[0].Trim();
            SplitList[SplitList.Length - 1] = SplitList[SplitList.Length - 1].Replace("Bytes", "");
            SplitList[SplitList.Length - 1] = SplitList[SplitList.Length - 1].Trim();
            int FileLen;
            // The length is required on every link: serial requests exactly that many bytes, and
            // USB reads packets until that many have arrived.
            if (!int.TryParse(SplitList[SplitList.Length - 1], out FileLen))
            {
                MessageBox.Show("File Length not Valid");
                return;
            }
            int port;
            // The baud rate text only has to parse when the serial link is selected; on USB or LPT
            // a bad value does not stop the download.
            if (!int.TryParse(SerialComPortBaudRt, out port) && ComMenuItmChk == Comm.Serial)
            {
                MessageBox.Show("SerialComPortBaudRate Length not Valid");
                return;
            }

            progressBarVal = 0;

            // The file name from the list is offered as the default save name.
            SaveFileDialog savefiledialog1 = new SaveFileDialog
            {
                Filter = "All Files|*.*",
                Title = "Save File As",
                FileName = (SplitList[0])
            };

            if (savefiledialog1.ShowDialog() == DialogResult.OK) savefilewlocation = savefiledialog1.FileName;
            if (savefilewlocation == null) return;
            // The chosen file is emptied first because the USB path later opens it with
            // FileMode.Append and must not add to old contents.
            System.IO.File.WriteAllText(savefilewlocation, string.Empty);
            // The second byte of cmd is replaced by Pos when the open command is built below.
            byte[] cmd = { 0x72, 0x00 };
            byte Pos = 0x20;

            byte[] FileBuffer = man.FileCmd("OpenFile");
            byte[] FileBufferClose = man.FileCmd("CloseFile");

            BinaryWriter WrFiletoPrint = new BinaryWriter(File.OpenWrite(savefilewlocation));
            WrFiletoPrint.Close();
            // The name is sent null-terminated. The open command is the OpenFile prefix, then cmd
            // with its last byte set to Pos, then the name. For a prefix of n bytes and "A.TXT",
            // the buffer is n+2+6 bytes, with Pos at index n+1 and the name from n+2.
            SplitList[0] = SplitList[0] + '\0';
            byte[] Filenm = Encoding.ASCII.GetBytes(SplitList[0]);
            int NewLength = FileBuffer.Length;
            Array.Resize(ref FileBuffer, NewLength + cmd.Length + Filenm.Length);
            Array.Copy(cmd, 0, FileBuffer, NewLength, cmd.Length);
            FileBuffer[NewLength + cmd.Length - 1] = Pos;
            Filenm.CopyTo(FileBuffer, NewLength + cmd.Length);

            if (ComMenuItmChk == Comm.Serial)
            {
                // On these serial models an authorize exchange comes before the open command. The
                // code sends the authorize request, waits 100 ms, reads whatever bytes have
                // arrived, and writes back the 4-byte answer that Fat_AuthAnswer computes from
                // them.
                if (Model == Printers.EDGE.ToString() || Model == Printers.EDGEPLUS.ToString() || Model == Printers.M950.ToString())
                {
                    byte[] AuthBufr = man.FileCmd("authorize");
                    Serial3Write(AuthBufr, AuthBufr.Length);
                    System.Threading.Thread.Sleep(100);
                    int NmbBytes = serialPort3.BytesToRead;
                    RespBytes = ReadSerialPort3(NmbBytes);
                    Serial3Write(man.Fat_AuthAnswer(RespBytes), 4);
                    System.Threading.Thread.Sleep(50);
                }
                System.Threading.Thread.Sleep(500);
                Serial3Write(FileBuffer, FileBuffer.Length);
                System.Threading.Thread.Sleep(10);
            }

            if (ComMenuItmChk == Comm.USB)
            {
                Print2USB print2USB = new Print2USB();
                // The USB authorize exchange is used for these models. The first response byte is
                // taken from the receive buffer as it stands after the authorize send, and the
                // rest come from the next ReadUsbData call.
                if (Model == Printers.TR80.ToString() || Model == Printers.M9000V2.ToString() || Model == Printers.M9000V3.ToString())
                {
                    byte[] AuthBufr = man.FileCmd("authorize");
                    print2USB.SendUsbData(AuthBufr);
                    RespBytes = new byte[4];
                    RespBytes[0] = print2USB.UsbReceiveDataBuffer[0];
                    print2USB.ReadUsbData();
                    for (int i = 1; i <= print2USB.UsbReceivedByteCount; i++) RespBytes[i] = print2USB.UsbReceiveDataBuffer[i - 1];
                    print2USB.SendUsbData(man.Fat_AuthAnswer(RespBytes));
                    System.Threading.Thread.Sleep(50);
                }
                // MaxPackSize becomes the byte count each USB read request asks for.
                MaxPackSize = prnusb.FindMaxPacketSize();
                print2USB.SendUsbData(FileBuffer);
            }
            // The LPT link is chosen from its menu item's check state rather than from
            // ComMenuItmChk, so it can run together with the other branches.
            if (lPTxToolStripMenuItem.Checked)
            {
                LptComm lptx = new LptComm();
                lptx.SendLptData(FileBuffer, LptComm.Action.ReadWrite);
            }
            ///Now Read First Chunk
            new ReadFileFromUSB();
            // The read command gets two extra bytes. Indexes 3 and 4 must exist after the resize,
            // so FileCmd("ReadFile") must return at least 3 bytes.
            byte[] FileBuffRd = man.FileCmd("ReadFile");
            Array.Resize(ref FileBuffRd, FileBuffRd.Length + 2);
            Application.DoEvents();

            byte LoByt, HiBytEn;
            // The requested count is stored low byte first. USB asks for one packet size per
            // request, while serial and LPT ask for the whole file at once. For example, FileLen
            // 1500 = 0x05DC gives 0xDC then 0x05. Two bytes hold counts up to 65535.
            if (ComMenuItmChk == Comm.USB)
            {
                LoByt = ((byte)(MaxPackSize & 0xff));
                HiBytEn = ((byte)((MaxPackSize >> 8) & 0xff));

                FileBuffRd[3] = LoByt;
                FileBuffRd[4] = HiBytEn;
            }
            else
            {
                LoByt = ((byte)(FileLen & 0xff));
                HiBytEn = ((byte)((FileLen >> 8) & 0xff));

                FileBuffRd[3] = LoByt;
                FileBuffRd[4] = HiBytEn;
            }

            if (savefilewlocation != null && ComMenuItmChk == Comm.USB)
            {
                totalbytesrd = 0;
                var WrFile = new BinaryWriter(new FileStream(savefilewlocation, FileMode.Append));

                System.Threading.Thread.Sleep(50);

                // filelen is the shared total that ChangeProgressBar divides by.
                filelen = FileLen;
                int TotalPacketLength = 0;
                FileBytes = new byte[prnusb.UsbReceivedByteCount];

                // Each pass resends the read command and then drains packets with ReadUsbData
                // until a read returns zero bytes. The outer loop repeats until totalbytesrd
                // reaches the listed length.
                while (FileLen - totalbytesrd > 0)
                {
                    prnusb.SendUsbData(FileBuffRd);
                    // A read the printer does not answer (no such file, or nothing more) ends the
                    // transfer, which would otherwise ask again forever.
                    if (prnusb.UsbReceivedByteCount == 0)
                    {
                        WrFile.Close();
                        prnusb.SendUsbData(FileBufferClose);
                        MessageBox.Show("No Data Returned");
                        return;
                    }
                    // The array is grown here and then in step with each received count, so
                    // TotalPacketLength always indexes the next free slot.
                    Array.Resize(ref FileBytes, FileBytes.Length + prnusb.UsbReceivedByteCount);
                    while (prnusb.UsbReceivedByteCount > 0)
                    {
                        for (int ByteCount = 0; ByteCount < prnusb.UsbReceivedByteCount; ByteCount++)
                        {
                            FileBytes[TotalPacketLength + ByteCount] = prnusb.UsbReceiveDataBuffer[ByteCount];
                        }

                        TotalPacketLength += prnusb.UsbReceivedByteCount;
                        totalbytesrd += prnusb.UsbReceivedByteCount;

                        System.Threading.Thread.Sleep(10);

                        prnusb.ReadUsbData();

                        Array.Resize(ref FileBytes, FileBytes.Length + prnusb.UsbReceivedByteCount);
                    }
                    // Setting NewVal raises the progress event, which writes a "DOWNLOAD STATUS"
                    // label. The next lines then replace that label with "Download Progress".
                    progress.NewVal = totalbytesrd;
                    // Math.Min keeps the bar and its label within 100 when the printer returns
                    // more bytes than the listed size.
                    FileTransferProgressBar.Value = Math.Min(totalbytesrd * 100 / FileLen, 100);

                    FileTransferStatusLabel.Text = String.Format("Download Progress {0}%", Math.Min(totalbytesrd * 100 / FileLen, 100));
                }
                // The whole file is held in memory and written in one call once every packet has
                // arrived.
                WrFile.Write(FileBytes);
                WrFile.Close();
            }

            if (ComMenuItmChk == Comm.Serial)
            {
                System.Threading.Thread.Sleep(10);
                // The threshold is FileLen only while the read command is written, then it is set
                // back to 5000.
                serialPort3RecBytesThres = FileLen;
                Serial3Write(FileBuffRd, FileBuffRd.Length);
                serialPort3RecBytesThres = 5000;
                int TimeOut = 0;
                // PortRead is set outside this method. The loop polls it every 500 ms and gives up
                // after 11 polls, about 5.5 seconds. On timeout it sends the close command so the
                // printer's file is not left open.
                while (!PortRead)
                {
                    Thread.Sleep(500);
                    TimeOut++;
                    Application.DoEvents();
                    if (TimeOut > 10) break;
                }
                if (TimeOut > 10)
                {
                    Serial3Write(FileBufferClose, FileBufferClose.Length);
                    serialPort3.Close();
                    MessageBox.Show("No Data Returned");
                    return;
                }
                // PortRead is cleared so the next transfer waits for its own data.
                PortRead = false;
                System.Threading.Thread.Sleep(1000);

                // After a one-second pause the code asks for exactly FileLen bytes. A one-byte
                // result is treated as no data.
                FileBytes = ReadSerialPort3(FileLen);
                if (FileBytes.Length == 1)
                {
                    Serial3Write(FileBufferClose, FileBufferClose.Length);
                    serialPort3.Close();
                    MessageBox.Show("No Data was Returned");
                    return;
                }
                // WriteAllBytes replaces the emptied file with the received bytes.
                File.WriteAllBytes(savefilewlocation, FileBytes);
                MessageBox.Show("File Read/Save Complete");
            }
            if (lPTxToolStripMenuItem.Checked)
            {
                // On LPT, ReadFileFromlpt sends the read command and saves the file itself.
                lpt.ReadFileFromlpt(FileBuffRd, FileLen, savefilewlocation);
            }

            // Each active link gets the close command; serial then waits two seconds.
            System.Threading.Thread.Sleep(100);
            if (ComMenuItmChk == Comm.Serial)
            {
                System.Threading.Thread.Sleep(10);
                Serial3Write(FileBufferClose, FileBufferClose.Length);
                System.Threading.Thread.Sleep(2000);
            }
            if (ComMenuItmChk == Comm.USB)
            {
                Print2USB print2USB = new Print2USB();
                print2USB.SendUsbData(FileBufferClose);
            }
            if (lPTxToolStripMenuItem.Checked)
            {
                LptComm lptx = new LptComm();
                lptx.SendLptData(FileBufferClose, LptComm.Action.ReadWrite);
            }
            // The bar and label are set to finished on every path that reaches here, whatever the
            // percentage was.
            FileTransferProgressBar.Value = 100;
            FileTransferStatusLabel.Text = "DOWNLOAD COMPLETE";
            Application.DoEvents();
            serialPort3.Close();
        }

        /// <summary>
        /// Only resets the transfer bar and closes serialPort3.
        /// </summary>
        void FreeSpacebutton_Click(object sender, EventArgs e)
        {
            FileTransferProgressBar.Value = 0;
            byte dr = 1;
            byte[] getspace = new byte[] { 0x1b, 0x1e, 0x73, dr };
            serialPort3.Close();
        }

        void ROMtoFilebutton_Click(object sender, EventArgs e)
        {
            FileTransferProgressBar.Value = 0;
        }

        void FileslistBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            FileTransferProgressBar.Value = 0;
        }


        /// <summary>
        /// add the file specified in FileName to the printer
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="FileslistBox"></param>
        public void AddFileToSystem(string FileName, ListBox FileslistBox)
        {
            // ProgressStatus 1 makes ChangeProgressBar label the bar as an upload.
            FileManager man = new FileManager();
            Print2USB prnusb = new Print2USB();
            ProgressReporter progress = new ProgressReporter();
            progress.ProgressChanged += new ProgBarEventHandler(ChangeProgressBar);
            ProgressStatus = 1;
            byte[] cmd = { 0x77, 0x00 };
            byte Pos = 0x20;

            byte[] FileBuffer = man.FileCmd("OpenFile");
            byte[] FileBufferClose = man.FileCmd("CloseFile");
            byte[] FileBufferDir = man.FileCmd("ListDir");

            const Int16 MaxBytes = 1000;

            // The printer gets only the part after the last backslash. For example,
            // "C:\dir\LOGO.BMP" becomes "LOGO.BMP", and a path with no backslash is sent whole.
            int lastSlash = FileName.Split('\\').Length - 1;
            string FileOnly = FileName.Split('\\')[lastSlash];
            byte[] Filenm = Encoding.ASCII.GetBytes(FileOnly);

            int NewLength = FileBuffer.Length;
            // One extra byte is allocated. Array.Resize fills new slots with zero, so the name is
            // null-terminated like in the download command.
            Array.Resize(ref FileBuffer, NewLength + cmd.Length + Filenm.Length + 1);
            Array.Copy(cmd, 0, FileBuffer, NewLength, cmd.Length);
            FileBuffer[NewLength + cmd.Length - 1] = Pos;
            Filenm.CopyTo(FileBuffer, NewLength + cmd.Length);

            // Only serial and USB are handled here; the upload has no LPT branch.
            if (ComMenuItmChk == Comm.Serial)
            {
                System.Threading.Thread.Sleep(50);
                Serial3Write(FileBuffer, FileBuffer.Length);
                System.Threading.Thread.Sleep(10);
            }

            if (ComMenuItmChk == Comm.USB)
            {
                prnusb.SendUsbData(FileBuffer);
            }

            // The whole local file is loaded before any data is sent.
            byte[] FileBytes = File.ReadAllBytes(FileName);

            byte LoByt;
            byte HiBytEn;
            byte[] FileBytesReduced;

            {
                byte[] FileBuff = man.FileCmd("WriteFile");

                int TotalPackLength = 0;
                totalbytesrd = 0;
                filelen = FileBytes.Length;

                byte[] FileSize = { 0x00, 0x00 };

                // Full 1000-byte chunks are sent while more than 1000 bytes remain. Each chunk is
                // the WriteFile command, a two-byte length low byte first (1000 = 0x03E8 gives
                // 0xE8, 0x03), then the data. For 2500 bytes, two chunks go here and the last 500
                // go below. For exactly 2000 bytes, one chunk goes here and 1000 below.
                while (FileBytes.Length - TotalPackLength > MaxBytes)
                {
                    System.Threading.Thread.Sleep(50);
                    LoByt = ((byte)(MaxBytes & 0xff));
                    HiBytEn = ((byte)((MaxBytes >> 8) & 0xff));

                    FileSize[0] = LoByt;
                    FileSize[1] = HiBytEn;
                    FileBytesReduced = new byte[MaxBytes];
                    Array.Copy(FileBytes, TotalPackLength, FileBytesReduced, 0, MaxBytes);

                    if (ComMenuItmChk == Comm.Serial)
                    {
                        Serial3Write(FileBuff, FileBuff.Length);
                        Serial3Write(FileSize, FileSize.Length);
                        Serial3Write(FileBytesReduced, FileBytesReduced.Length);
                    }

                    if (ComMenuItmChk == Comm.USB)
                    {
                        prnusb.SendUsbData(FileBuff);
                        prnusb.SendUsbData(FileSize);
                        prnusb.SendUsbData(FileBytesReduced);
                        // On USB, when a chunk starts at a multiple of 25000 bytes, a ListDir
                        // request is sent. Its reply is then drained with up to 20 reads 20 ms
                        // apart, stopping at the first empty read.
                        if (TotalPackLength % 25000 == 0 && TotalPackLength != 0)
                        {
                            prnusb.SendUsbData(FileBufferDir);
                            for (int TryCount = 0; TryCount < 20; TryCount++)
                            {
                                Thread.Sleep(20);
                                prnusb.ReadUsbData();
                                if (prnusb.UsbReceivedByteCount == 0) break;
                            }
                        }
                    }
                    System.Threading.Thread.Sleep(75);

                    TotalPackLength += MaxBytes;
                    // totalbytesrd counts bytes sent, which ChangeProgressBar uses for the
                    // percentage.
                    totalbytesrd = TotalPackLength;

                    // Setting NewVal raises the progress event, which recomputes progressPercent
                    // from totalbytesrd and filelen.
                    progress.NewVal = 0;
                    FileTransferProgressBar.Value = progressPercent;
                    Application.DoEvents();
                }

                // The remainder is between 1 and 1000 bytes. An empty file skips it, so only the
                // open and close commands are sent.
                if (FileBytes.Length - (TotalPackLength) > 0)
                {
                    LoByt = ((byte)((FileBytes.Length - TotalPackLength) & 0xff));
                    HiBytEn = ((byte)(((FileBytes.Length - TotalPackLength) >> 8) & 0xff));

                    FileSize[0] = LoByt;
                    FileSize[1] = HiBytEn;
                    FileBytesReduced = new byte[FileBytes.Length - (TotalPackLength)];
                    int tmp1 = FileBytes.Length - TotalPackLength;
                    // Both branches copy from the same offset, because FileBytes.Length - tmp1
                    // equals TotalPackLength, and that is 0 when the file fits in one chunk.
                    if (FileBytes.Length <= MaxBytes)
                    {
                        Array.Copy(FileBytes, 0, FileBytesReduced, 0, FileBytes.Length);
                    }
                    else
                    {
                        Array.Copy(FileBytes, FileBytes.Length - tmp1, FileBytesReduced, 0, FileBytes.Length - TotalPackLength);
                    }
                    if (ComMenuItmChk == Comm.Serial)
                    {
                        Serial3Write(FileBuff, FileBuff.Length);
                        Serial3Write(FileSize, FileSize.Length);
                        Serial3Write(FileBytesReduced, FileBytesReduced.Length);
                        System.Threading.Thread.Sleep(100);
                    }
                    if (ComMenuItmChk == Comm.USB)
                    {
                        prnusb.SendUsbData(FileBuff);
                        prnusb.SendUsbData(FileSize);
                        prnusb.SendUsbData(FileBytesReduced);
                    }
                }
            }
            // The close command ends the write on the printer. Serial then waits one second before
            // the directory request.
            if (ComMenuItmChk == Comm.Serial)
            {
                System.Threading.Thread.Sleep(100);
                Serial3Write(FileBufferClose, FileBufferClose.Length);
                System.Threading.Thread.Sleep(1000);
            }
            if (ComMenuItmChk == Comm.USB)
            {
                prnusb.SendUsbData(FileBufferClose);
            }
            progressBarVal = 100;
            Application.DoEvents();
            System.Threading.Thread.Sleep(500);
            // The list is rebuilt from the printer's directory reply, so it shows what the printer
            // holds after the upload.
            FileslistBox.Items.Clear();
            byte[] FileBytes1 = null;
            string[][] result = null;
            // On serial the directory reply is whatever has arrived 500 ms after the request.
            if (ComMenuItmChk == Comm.Serial)
            {
                Serial3Write(FileBufferDir, FileBufferDir.Length);
                Thread.Sleep(500);
                int NmbBytes = serialPort3.BytesToRead;
                FileBytes1 = ReadSerialPort3(NmbBytes);
            }
            // On USB the reply is collected like a download: copy each packet, read again, and
            // grow the array by the new count until a read returns nothing.
            if (ComMenuItmChk == Comm.USB)
            {
                System.Threading.Thread.Sleep(200);
                prnusb.SendUsbData(FileBufferDir);
                FileBytes1 = new byte[prnusb.UsbReceivedByteCount];
                int TotalPacketLength = 0;
                while (prnusb.UsbReceivedByteCount > 0)
                {
                    for (int ByteCount = 0; ByteCount < prnusb.UsbReceivedByteCount; ByteCount++)
                    {
                        FileBytes1[TotalPacketLength + ByteCount] = prnusb.UsbReceiveDataBuffer[ByteCount];
                    }

                    TotalPacketLength += prnusb.UsbReceivedByteCount;
                    prnusb.ReadUsbData();
                    Array.Resize(ref FileBytes1, FileBytes1.Length + prnusb.UsbReceivedByteCount);
                }
            }
            // ListFiles turns the raw reply into rows of fields. A null result leaves the list
            // empty.
            result = man.ListFiles(FileBytes1);

            //add the file to the list
            if (result != null)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    if (result[i].Length >= 2)
                    {
                        // This is the name-tab-size format that ReadSavebutton_Click splits to
                        // recover the name and length.
                        FileslistBox.Items.Add(string.Format("{0,-30}\t{1}\r\n", result[i][0].Trim(), result[i][1].Trim()));
                    }
                    else
                    {
                        FileslistBox.Items.Add(string.Format("{0}\t\r\n", result[i][0].Trim()));
                    }
                }
            }
            // The upload ends with timer1 stopped and the label showing completion.
            timer1.Enabled = false;
            FileTransferStatusLabel.Text = "UPLOAD COMPLETE";
        }

        public static void SetTabWidth(TextBox textbox, int tabWidth)
        {
            // With a single tab-stop value, the edit control places tab stops every that many
            // units. Here the spacing is tabWidth times the width of "M".
            //measure the length of the letter "M" in the current font
            int letterM
                = (int)textbox.CreateGraphics().MeasureString("M", textbox.Font).Width;
            // For example, tabWidth 4 with an "M" 9 units wide gives one stop value of 36.
            int[] stops = { tabWidth * letterM };
            SendMessage(textbox.Handle, EM_SETTABSTOPS, 1, stops);
        }

        void KillPrt_Click(object sender, EventArgs e)
        {
            // Only sets the KillPrint flag; nothing in this handler stops a job directly.
            KillPrint = 1;
        }

        public static byte ConvertToBCD(Int32 value)
        {
            byte result = 0;
            // The loop body runs once and packs the two lowest decimal digits, tens in the high
            // nibble. For example, 47 gives 0x47, and 123 keeps only "23", giving 0x23.
            for (int i = 0; i < 1; i++)
            {
                result = (byte)(value % 10);
                value /= 10;
                result |= (byte)((value % 10) << 4);
                value /= 10;
            }

            return result;
        }

        public static int ConvertFromBCD(byte value)
        {
            // Each nibble is read as one decimal digit: 0x47 gives 4*10+7 = 47. Nibbles above 9
            // are not checked, so 0x1A gives 20.
            int hdigit = value >> 4;
            int ldigit = value & 0xF;

            return hdigit * 10 + ldigit;
        }

        public int CheckCommSelected()
        {
            // Returns 1 if the USB, serial or network item is checked. Otherwise it shows a
            // message and returns 0.
            if (UsbToolStripMenuItem.Checked) return 1;
            if (SerialToolStripMenuItem.Checked) return 1;
            if (NetworkToolStripMenuItem.Checked) return 1;
            MessageBox.Show("No Communication Selected", "Communication");
            return 0;
        }

        public void RemovePreambleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Flips the flag that SendTCP reads to decide whether to send a preamble. The UI
            // thread then blocks for one second.
            RemovePreamble = !RemovePreamble;
            Thread.Sleep(1000);
        }

        public static NetWrkRecieve SendTCP(string FilePath, string IPA, int MechLocation, int Repeat)
        {
            // The port is 9100, or 9101 when a config has been opened and the model is "boha! ws"
            // in any letter case. This matches the ports shown in the status strip by
            // MainTabControl_MouseClick.
            int tcpport = 9100;
            if (BohaConfig)
            {
                if (Model.ToLower() == "boha! ws") tcpport++;
            }

            NetWrkRecieve RcvdVal = default(NetWrkRecieve);
            RcvdVal.nmbItems = 0;
            byte[] chunk = null;
            Byte[] rcvbuffer = new Byte[256];
            TcpClient tclient = null;
            NetworkStream nstream = null;
            FileStream SourceStream = null;
            int PackSize = 1024;//Ethernet Receive Buffer 1514 bytes
            // Repeat is split into two bytes that sit at indexes 5 and 6 of each preamble. For
            // example, 300 = 0x012C gives hi 0x01 and lo 0x2C. The two preambles differ only in
            // their last byte.
            byte hi = ((byte)((Repeat >> 8) & 0xff));
            byte lo = ((byte)(Repeat & 0xff));
            byte[] PreBambaABufr = new byte[] { 0x1B, 0x52, 0x73, 0x1B, 0x43, hi, lo, 0x05, 0x65 };
            byte[] PreGhostBufr = new byte[] { 0x1B, 0x52, 0x73, 0x1B, 0x43, hi, lo, 0x05, 0x64 };

            try
            {
                tclient = new TcpClient(IPA, tcpport) { ReceiveTimeout = 2000, SendTimeout = 2000 };
                nstream = tclient.GetStream();
                SourceStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                // nmbPks rounds up. A 2500-byte file gives 3 packets of 1024, 1024 and 452 bytes,
                // as the loop below subtracts each full packet from Filelen.
                int nmbPks = Convert.ToInt32(Math.Ceiling((Convert.ToDouble(SourceStream.Length) / Convert.ToDouble(PackSize))));
                int Filelen = (int)SourceStream.Length;
                // MechLocation 0 or 1 picks the preamble. Any other value, or RemovePreamble set,
                // sends the file with no preamble.
                if (MechLocation == 0 && (!RemovePreamble))
                    nstream.Write(PreBambaABufr, 0, 9);
                else if (MechLocation == 1 && (!RemovePreamble))
                    nstream.Write(PreGhostBufr, 0, 9);

                Int32 bytesToSend;
                for (int i = 0; i < nmbPks; i++)
                {
                    if (Filelen > PackSize)
                    {
                        bytesToSend = PackSize;
                        Filelen -= bytesToSend;
                    }
                    else
                    {
                        bytesToSend = Filelen;
                    }
                    chunk = new byte[bytesToSend];
                    SourceStream.Read(chunk, 0, bytesToSend);
                    nstream.Write(chunk, 0, chunk.Length);
                }

                // One read of up to 256 bytes waits for the reply. With the 2000 ms receive
                // timeout, a silent printer throws here. The empty catch then returns nmbItems 0
                // and RtnItems at its default value.
                RcvdVal.nmbItems = nstream.Read(rcvbuffer, 0, rcvbuffer.Length);
                RcvdVal.RtnItems = rcvbuffer;
            }
            catch { }
            finally
            {
                // Closed also when the reply times out or a step throws.
                SourceStream?.Close();
                nstream?.Close();
                tclient?.Close();
            }

            return RcvdVal;
        }

        /// <summary>
        /// Show the version of the software
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The path of VersionFile.txt in the config folder and the running assembly's name are
            // handed to the helper that shows the dialog.
            string rtnString = Path.Combine(TelleNoDirectories.ConfigPath, "VersionFile.txt");
            string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

            VersionDisplayHelper.ShowAboutDialog(this, assemblyName, rtnString);
        }

        /// <summary>
        /// User Select Other Files
        /// Allows users to select a configuration file from elsewhere on the system
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenConfig_Click(object sender, EventArgs e)
        {
            PrinterConfigTool pct = new PrinterConfigTool();
            OpenFileDialog dlg = new OpenFileDialog();

            string PrinterConfigfileNameString = null;

            // BohaConfig is set before the dialog, so it stays true even if the user cancels;
            // SendTCP reads it to choose the port. ConfigOpenTab stays false until every step
            // below succeeds.
            ConfigOpenTab = false;
            BohaConfig = true;
            ShowOutputView(OutputViewType.TextBox);
            dlg.InitialDirectory = TelleNoDirectories.ConfigPath;
            dlg.Title = "Select A File";
            dlg.Filter = "CFG Files (*.cfg)|*.cfg|All Files (*.*)|*.*";

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                PrinterConfigfileNameString = dlg.FileName;
            }
            else
            {
                return;
            }

            // The chosen cfg file is parsed now, but its values are applied only after the map and
            // opt tables are built.
            string[] fileLines = PrinterConfigTool.ParseConfigFile(PrinterConfigfileNameString);

            // Get the firmware model revision string
            string fwModelRev = DeviceConfigManager.FindModelFwRev(this);
            // Trailing line breaks and asterisks are removed. A reply made only of those
            // characters becomes empty and is rejected below.
            fwModelRev = fwModelRev.TrimEnd(new char[] { '\r', '\n', '*' });
            OutputControl.PrintMessage("Hardware Firmware Rev: \"" + fwModelRev + "\"", false);

            // Check for empty string indicating an error occured while retrieving the model string
            if (string.IsNullOrEmpty(fwModelRev))
            {
                MessageBox.Show(Model + " returned empty firmware model revision string",
                                "Get Firmware Model Revision String",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }

            // Locate and set the map file
            string mapFilePath = TelleNo.Common.FileUtilities.GetLatestMapFilePath(fwModelRev, TelleNoDirectories.ConfigPath);
            if (!File.Exists(mapFilePath))
            {
                MessageBox.Show("Map file \"" + mapFilePath + "\" does not exist. Please check the file name.");
                return;
            }

            // The old tables are cleared before reparsing so the old values are not mixed into the
            // new ones.
            if (ParsedMapTable != null) Array.Clear(ParsedMapTable, 0, ParsedMapTable.Length);
            if (ParsedOptTable != null) Array.Clear(ParsedOptTable, 0, ParsedOptTable.Length);
            pct.file2parse = mapFilePath;
            ParsedMapTable = PrinterConfigTool.ParseMapFile(pct.file2parse);
            MapFileNameStatus = Path.GetFileName(mapFilePath);

            // Resolve opt file path from the map file
            string optFilePath = pct.FindOptFilebyModel(ParsedMapTable[0][1], pct.file2parse);
            if (string.IsNullOrEmpty(optFilePath))
            {
                MessageBox.Show("Opt File Does Not Exist in Config Folder");
                ConfigReadButton.Text = "READ";
                return;
            }

            // Complete configuration processing
            ParsedOptTable = PrinterConfigTool.ParseOptFile(optFilePath);
            pct.ConfigGroupItemsNValues(ParsedOptTable);
            // Values from the cfg file are merged into the map table after the opt groups are set
            // up, then shown in the text boxes.
            ParsedMapTable = PrinterConfigTool.UpdateParsedMapTable(ParsedMapTable, fileLines);
            UpdateTextBoxWithCurrentValues();
            ConfigOpenTab = true;

            // Build snapshot from original config file
            _expectedSnapshot = DeviceConfigManager.BuildSnapshotFromConfigFile(PrinterConfigfileNameString);
            UpdateVerifyButtonState();
        }

        /// <summary>
        /// Get File dropped onto the control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PrnFile_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            // Only the first of several dropped files is used.
            SelectFileTextBox.Text = files[0];
        }

        private void PrnFile_DragEnter(object sender, DragEventArgs e)
        {
            // Drops are accepted only when the data is a file list.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
            else e.Effect = DragDropEffects.None;
        }

        void MainTabControl_MouseClick(object sender, MouseEventArgs e)
        {
            // For a BOHAWS printer on the network link, the status strip shows port 9101 while the
            // config tab is selected and 9100 otherwise, matching the ports SendTCP uses.
            if (MainTabControl.SelectedTab == PrinterConfig)
                if ((ComMenuItmChk == Comm.Network) && (Model == Printers.BOHAWS.ToString()))
                {
                    MainStatusStrip.StatusInterface = string.Format("{0} IPAddress: {1} Port: 9101", ComMenuItmChk, IPAddrText);
                }
            if (MainTabControl.SelectedTab != PrinterConfig)
                if ((ComMenuItmChk == Comm.Network) && (Model == Printers.BOHAWS.ToString()))
                {
                    MainStatusStrip.StatusInterface = string.Format("{0} IPAddress: {1} Port: 9100", ComMenuItmChk, IPAddrText);
                }
        }

        /// <summary>
        /// Update the progress bar
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        void ChangeProgressBar(Object source, ProgBarEventArgs e)
        {
            // Percentage done, for example 500 of 2000 bytes gives 25. A printer that sends more
            // than the listed size leaves it at 100, the bar's maximum.
            progressPercent = Math.Min(totalbytesrd * 100 / filelen, 100);
            // ProgressStatus 0 means download and 1 means upload; any other value shows IDLE.
            if (ProgressStatus == 0)
            {
                FileTransferStatusLabel.Text = String.Format("DOWNLOAD STATUS {0}%", progressPercent.ToString());
            }
            else if (ProgressStatus == 1)
            {
                FileTransferStatusLabel.Text = String.Format("UPLOAD STATUS {0}%", progressPercent.ToString());
            }
            else
            {
                FileTransferStatusLabel.Text = "IDLE";
            }
            FileTransferProgressBar.Value = progressPercent;
            Application.DoEvents();
        }

        void CommandTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in the command box runs the same action as the command button.
            if (e.KeyChar == '\r') CommandButton_Click(this, e);
        }

        private void SelectScript_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Title = "Select A File";
            dlg.Filter = "DMO Files|*.dmo|All Files (*.*)|*.*";

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // On cancel, fileNameString keeps its earlier value, which is still copied into
                // the command box.
                fileNameString = dlg.FileName;
            }
            CommandTextBox.Text = fileNameString;
            return;
        }

        private void MainRespTextBox_TextChanged(object sender, EventArgs e)
        {
            // Moving the caret to the end and scrolling keeps the newest response in view, but
            // only while the box is visible.
            if (MainRespTextBox.Visible)
            {
                MainRespTextBox.SelectionStart = MainRespTextBox.TextLength;
                MainRespTextBox.ScrollToCaret();
            }
        }
        private void CmdFindDevice_Click(object sender, EventArgs e)
        {

            // Device search restarts the program: a new instance is started and this window is
            // closed.
            System.Diagnostics.Process.Start(Application.ExecutablePath);
            this.Close();
        }

        private void FindMyDevice()
        {
            try
            {
                string strDevicePathName = string.Empty;

                // The WinUSB path runs only while no device is marked ready. It looks up the
                // device path from the interface GUID and opens a handle. A valid handle is
                // initialized and its speed shown, and an invalid one is closed again.
                if (!_deviceReady)
                {
                    Guid guidInterface = new Guid(DeviceInterfaceGuid);

                    if (_myDeviceManagement.FindDeviceFromGuid(guidInterface, ref strDevicePathName))
                    {
                        _deviceHandle = _myWinUsbCommunications.GetDeviceHandle(strDevicePathName);

                        if (!_deviceHandle.IsInvalid)
                        {
                            _deviceReady = true;
                            _myWinUsbCommunications.InitializeDevice(_deviceHandle, ref _winUsbHandle, ref _myDeviceInfo, 2000);
                            DisplayDeviceSpeed();
                        }
                        else
                        {
                            _deviceReady = false;
                            _myWinUsbCommunications.CloseDeviceHandle(_deviceHandle, _winUsbHandle);
                            LstResults.Items.Add("Device not found.");
                        }
                    }
                    else
                    {
                        LstResults.Items.Add("Device path not found.");
                    }

                }
                else
                {
                    LstResults.Items.Add("The device has been detected.");
                    DisplayDeviceSpeed();
                }

                // The WMI check runs on every call, whether or not the WinUSB step found the
                // device.
                FindDeviceUsingWmi();

                ScrollToBottomOfListBox();
            }
            catch (Exception ex)
            {
                // The exception is shown and then rethrown, so callers still see the failure.
                DisplayException(this.Name, ex);
                throw;
            }
        }

        private bool FindDeviceUsingWmi()
        {
            try
            {
                _deviceDetected = false;

                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");

                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    // A device matches when its PNPDeviceID contains "USB\VID_", VendorID, "&PID_"
                    // and ProductID. Every matching entity is reported.
                    if (managementObject["PNPDeviceID"].ToString().Contains("USB\\VID_" + VendorID + "&PID_" + ProductID))
                    {
                        _deviceDetected = true;

                        MyMarshalToForm(FormActions.AddItemToListBox.ToString(), "--------");
                        MyMarshalToForm(FormActions.AddItemToListBox.ToString(), "My device found (WMI):");

                        // Each name in WmiDeviceProperties is used as a WMI property key, and its
                        // value goes to the list box and the console.
                        foreach (WmiDeviceProperties wmiDeviceProperty in Enum.GetValues(typeof(WmiDeviceProperties)))
                        {
                            MyMarshalToForm(FormActions.AddItemToListBox.ToString(), wmiDeviceProperty.ToString() + ": " +
                                managementObject[wmiDeviceProperty.ToString()]);

                            Console.WriteLine(wmiDeviceProperty.ToString() + ": {0}",
                                managementObject[wmiDeviceProperty.ToString()]);
                        }

                        MyMarshalToForm(FormActions.AddItemToListBox.ToString(), "--------");
                        MyMarshalToForm(FormActions.ScrollToBottomOfListBox.ToString(), "");
                    }
                }
                // When nothing matches, _deviceReady is cleared so the next FindMyDevice call
                // tries the WinUSB path again.
                if (!_deviceDetected)
                {
                    _deviceReady = false;
                    MyMarshalToForm(FormActions.AddItemToListBox.ToString(), "PD Board not found");
                    MyMarshalToForm(FormActions.ScrollToBottomOfListBox.ToString(), "");
                }

                return _deviceDetected;
            }
            catch (Exception ex)
            {
                DisplayException(this.Name, ex);
                throw;
            }
        }

        private void DisplayDeviceSpeed()
        {
            try
            {
                string speedDescription = string.Empty;
                WinUsbCommunications.QueryDeviceSpeed(_winUsbHandle, ref _myDeviceInfo);

                // Speed values other than Low and High leave the description empty, so the line
                // reads "Device is ".
                switch (_myDeviceInfo.DeviceSpeed)
                {
                    case (byte)DeviceSpeed.Low:
                        speedDescription = "low or full speed";
                        break;
                    case (byte)DeviceSpeed.High:
                        speedDescription = "high speed or SuperSpeed";
                        break;
                }
                LstResults.Items.Add("Device is " + speedDescription);
            }
            catch (Exception ex)
            {
                DisplayException(this.Name, ex);
                throw;
            }
        }

        private void ScrollToBottomOfListBox()
        {
            try
            {
                LstResults.SelectedIndex = LstResults.Items.Count - 1;

                // Beyond 1000 items, 800 are removed starting at index 1, so the first item stays.
                // For example, 1001 items leave 201.
                if (LstResults.Items.Count > 1000)
                {
                    for (int i = 1; i <= 800; i++)
                    {
                        LstResults.Items.RemoveAt(1);
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayException(this.Name, ex);
                throw;
            }
        }

        internal static void DisplayException(string name, Exception e)
        {
            try
            {
                // The message shows the exception text, the module name passed in and the name of
                // the method that threw.
                MessageBox.Show("Exception: " + e.Message + Environment.NewLine + "Module: " + name +
                    Environment.NewLine + "Method: " + e.TargetSite.Name, "Unexpected Exception",
                    MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                DisplayException(name, ex);
                throw;
            }
        }

        private void MyMarshalToForm(string action, string textToDisplay)
        {
            try
            {
                object[] array = { action, textToDisplay };
                MarshalToForm marshalToForm = new MarshalToForm(AccessForm);
                // Invoke runs AccessForm on the form's UI thread with the action name and text,
                // and blocks the caller until it finishes. This lets WMI results be reported from
                // any thread.
                Invoke(marshalToForm, array);
            }
            catch (Exception ex)
            {
                DisplayException(this.Name, ex);
                throw;
            }
        }

        private void RequestToReceiveDataViaBulkTransfer(uint bytesToRead, byte[] dataBuffer, ref uint bytesRead, ref bool success)
        {
            try
            {
                // A null buffer is rejected before any transfer is queued.
                if (dataBuffer == null)
                {
                    throw new ArgumentNullException("dataBuffer");
                }
                // Declare an instance of the delegate.
                ReceiveFromDeviceDelegate receiveFromDeviceDelegate =
                    new ReceiveFromDeviceDelegate(_myWinUsbCommunications.ReceiveDataViaBulkTransfer);

                // Use an asynchronous call to the method. GetBulkDataReceived will be called
                // when the method finishes.

                receiveFromDeviceDelegate.BeginInvoke(_winUsbHandle, _myDeviceInfo, bytesToRead, ref dataBuffer,
                    ref bytesRead, ref success, GetBulkDataReceived, receiveFromDeviceDelegate);
            }
            catch (Exception ex)
            {
                DisplayException(this.Name, ex);
                throw;
            }
        }

        private void RequestToSendDataViaBulkTransfer(uint bytesToWrite, byte[] dataBuffer, ref uint bytesWritten, ref bool success)
        {
            try
            {
                if (dataBuffer == null)
                {
                    throw new ArgumentNullException("dataBuffer");
                }
                // Declare an instance of the delegate.
                SendToDeviceDelegate sendToDeviceDelegate =
                    new SendToDeviceDelegate(_myWinUsbCommunications.SendDataViaBulkTransfer);

                // Use an asynchronous call to the method. GetBulkDataSent will be called
                // when the method finishes.

                sendToDeviceDelegate.BeginInvoke(_winUsbHandle, _myDeviceInfo, bytesToWrite, ref dataBuffer, ref bytesWritten,
                    ref success, GetBulkDataSent, sendToDeviceDelegate);
            }
            catch (Exception ex)
            {
                DisplayException(this.Name, ex);
                throw;
            }
        }
    }
}
