/*
 * Lets the user pick a print file and sends its bytes to a printer over USB, serial, network or
 * parallel port, while keeping a record of connection settings that differ from the saved
 * configuration. The two send handlers read the whole file into memory. They can write a hex
 * transcript into MainRespTextBox, then make one pass per label count through the checked
 * interface menu item, awaiting a delay between passes. Pending changes live in
 * SettingsChangedDict through AddChangedDictionary and RemoveFromChangedDictionary, and each call
 * recomputes the status strip's DirtyData flag. Each interface menu handler saves the old model
 * and interface and runs its dialogs, restoring both and calling
 * UpdateCommunicationInterface(false) on cancel. Otherwise it records the changed entries and
 * calls the matching Initialize…Interface method, which sets the menu checks, the status text and
 * the USB filter state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalriZo.Communication;
using DalriZo.Configuration;
using DalriZo.Properties;
using DalriZo.Utilities;
using DalriZo.Common;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Security;

namespace DalriZo
{
    public partial class MainForm : Form, IPrinterWriter
    {
        /// <summary>
        /// Stores the chosen path in fileNameString and hands it to UpdatePrnDataString. It then
        /// shows that path in SelectFileTextBox and records it as a pending "PrintFileName" change
        /// unless it matches the saved Config.FileNameText.
        /// </summary>
        private void SelectPrnDmoFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog()
            {
                Title = "Select A File",
                Filter ="PRN, DMO, SBT, CBT Files (*.prn;*.prn;*.dmo;*.sbt;*.cbt)|*.prn;*.prn;*.dmo;*.sbt;*.cbt|" +
                        "All Files (*.*)|*.*"
            };
            if (file.ShowDialog() == DialogResult.OK)
            {
                fileNameString = file.FileName;
                UpdatePrnDataString(fileNameString);
            }

            // This also runs when the dialog is cancelled, so the box then shows whatever path
            // fileNameString already held.
            SelectFileTextBox.Text = fileNameString;
            
            // A path equal to the saved one removes the pending entry, so the dirty flag can clear
            // again when the user returns to the saved file.
            if (!SelectFileTextBox.Text.Equals(Config.FileNameText))
            {
                AddChangedDictionary("PrintFileName", fileNameString);
            }
            else
            {
                RemoveFromChangedDictionary("PrintFileName");
            }
        }

        /// <summary>
        /// Sends the selected file NumTck times through whichever interface menu item is checked,
        /// with an awaited Delay between passes. On BOHAWST2 the printer status can be checked
        /// first. It can also write a hex transcript of the data and a per-pass progress line. The
        /// run stops early when no interface is checked or when NetwrkErr or KillPrint is set after
        /// a pass.
        /// </summary>
        private async void SendPrintButton_Click(object sender, EventArgs e)
        {
            BohaConfig = false;
            Print2USB PrintUsb = new Print2USB();
            LptComm LPT = new LptComm();

            // Delay is passed to Task.Delay after each pass, so it is in milliseconds; NumTck is
            // the number of passes.
            int Delay=Convert.ToInt32(DelayNumericUpDown.Value);
            int NumTck=Convert.ToInt32(LabelCountNumericUpDown.Value);
            // Repeat only reaches the network sends, where it is passed to SendTCP.
            int Repeat = (int)RepeatCountNumericUpDown.Value;

            // 4 is the value kept when no mech radio button is checked, and the network branch
            // reports it as "No Mech Selected".
            int SelectMech = 4 ;
            // TicketCount is only the denominator of the "n/TicketCount" progress counter. It is
            // doubled for both mechs because the network path then writes two progress lines per
            // pass, for example 3 labels give 1/6 through 6/6.
            int TicketCount = Convert.ToInt32(LabelCountNumericUpDown.Value);
            DateTime clock = new DateTime();
            StringBuilder SentStr = new StringBuilder(500);
            StringBuilder ClearStr = new StringBuilder(500);
            // LineCount first numbers the bytes in the transcript headers and is reset to 1 later
            // to count sent tickets.
            int LineCount = 1;

            // These flags are checked after every pass, so they are cleared here so that a stop
            // from an earlier run does not end this one at once.
            NetwrkErr = 0;
            KillPrint = 0;

            SetTabWidth(MainRespTextBox, 1);
            if (BothMechsRadioButton.Checked)
            { TicketCount *= 2; }

            // The text box is what gets sent, so a path typed by hand is used even if the file
            // dialog was never opened.
            fileNameString = SelectFileTextBox.Text;

            if (string.IsNullOrEmpty(fileNameString))
            {
                MessageBox.Show("No PRN/DMO File Selected");
                return;
            }

            FileStream read;

            // A path without ".dmo" anywhere in it is sent as raw PRN data. A DMO file is
            // converted here, so the file in the box is the one sent, and swapped for the PRN file
            // stored in convertedPrnFile; fileNameString is repointed so the network path sends that
            // file too.
            if (fileNameString.ToLower().IndexOf(".dmo") == -1) // PRN
            {
                read = new FileStream(fileNameString, FileMode.Open, FileAccess.Read);
            }
            else // DMO
            {
                UpdatePrnDataString(fileNameString);
                read = new FileStream(convertedPrnFile, FileMode.Open, FileAccess.Read);
                fileNameString = convertedPrnFile;
            }
            // The length is narrowed to int and the whole file is held in one buffer; every pass
            // resends this same buffer.
            int TotalLength = (int)read.Length;
            byte[] fileData = new byte[TotalLength];
            MainRespTextBox.Clear();

            // Radio buttons map to SelectMech 0 for left, 1 for right and 2 for both; only the
            // network branch uses this number.
            if (LeftMechRadioButton.Checked)
            {SelectMech = 0;}
            if (RightMechRadioButton.Checked)
            {SelectMech = 1;}
            if (BothMechsRadioButton.Checked)
            {SelectMech = 2;}

            // The file is read and closed before anything is sent or checked, so the status check
            // below cannot leave it open.
            read.Read(fileData, 0, TotalLength);
            read.Close();

            // Get Printer Status
            if (PrinterStatusCheckBox.Visible && PrinterStatusCheckBox.Checked)
            {
                if (GetUsbPrinterStatus()) // return true if error
                {
                    return;
                }
            }

            // Transcript
            if (TranscriptCheckBox.Checked)
            {
                // Each transcript row starts with "<n>", where n is the 1-based index of the row's
                // first byte. Ten tab-separated hex bytes follow, then the same bytes as text.
                // LineCount rises once per byte, so the second row's header is <11> and the
                // third's is <21>.
                SentStr.Append(string.Format("<{0}>\t\t\t", LineCount)); // Print Line 1 header

                for (int i = 0; i < TotalLength; i++) // Convert data to HEX and print
                {
                    string str = string.Format("{0}\t", fileData[i].ToString("X2"));
                    SentStr.Append(str);
                    string str1;

                    // Bytes up to 32, space included, show as a dot. Higher bytes become the char
                    // with that code through Convert.ToChar.
                    if (fileData[i] <= 32) // If character is a control character
                    {
                        str1 = ".";
                    }
                    else
                    {
                        str1 = string.Format("{0}", Convert.ToChar(fileData[i])); // Copy out data
                    }

                    ClearStr.Append(str1);
                    LineCount++;

                    // After every tenth byte the row's text column is appended and ClearStr is
                    // emptied for the next row.
                    if ((i + 1) % 10 == 0)  // Add end of line after 10 characters
                    {
                        SentStr.Append("\t" + ClearStr.ToString());
                        ClearStr.Clear();
                        // The number of tabs after the header shrinks as the number grows wider:
                        // three tabs below 10, two up to 10000 and one beyond, to keep the hex
                        // columns lined up.
                        if (LineCount < 10)
                        {
                            SentStr.Append(string.Format("\r\n<{0}>\t\t\t", LineCount));
                        }
                        else if (LineCount >= 10 && LineCount <= 10000)
                        {
                            SentStr.Append(string.Format("\r\n<{0}>\t\t", LineCount));
                        }
                        else
                        {
                            SentStr.Append(string.Format("\r\n<{0}>\t", LineCount));
                        }
                    }
                }

                // The block ends with an empty line, which the progress code in the loop below
                // then overwrites.
                MainRespTextBox.AppendText(SentStr.ToString()+"\r\n\r\n");
            }

            // LineCount now counts tickets sent for the "n/TicketCount" progress text.
            LineCount = 1;
            // These byte sequences are written ahead of the data on BOHAWST2 over USB: SendMechLT
            // before a left-mech send and SendMechRT before a right-mech send.
            byte[] SendMechLT = { 5, 0x65 };
            byte[] SendMechRT = { 0x1b, 0x52, 0x73, 0x1b, 0x43, 0, 0, 5, 0x64 };

            // Each pass sends the whole buffer once, or twice when both mechs are chosen. It then
            // processes pending UI events, awaits Delay and checks the stop flags.
            for (int i = 0; i < NumTck; i++) // Send data up to 1000 times 
            {
                // On multi-pass runs for models other than BOHAWS, the last line of the text box
                // is replaced rather than appended, so the timestamp and counter update in place,
                // for example "<time>\t2/5".
                if (NumTck > 1)
                {
                    if (Model != Utilities.Printers.BOHAWS.ToString())
                    {
                        if (MainRespTextBox.Lines.Length > 0)
                        {
                            string[] lines = MainRespTextBox.Lines;
                            clock = DateTime.Now;
                            SentStr.Clear();
                            SentStr.Append(string.Format("<{0}>\t{1}/{2}\t\t", clock, LineCount++, TicketCount));
                            lines[(lines.Length - 1)] = SentStr.ToString();
                            MainRespTextBox.Lines = lines;
                        }
                    }
                }
                // The caret is moved to the end of the text and scrolled into view so the newest
                // output stays visible.
                int pos = MainRespTextBox.Text.Length > 0 ? MainRespTextBox.Text.Length - 1 : 0;
                MainRespTextBox.Select(pos, 0);
                MainRespTextBox.Focus();
                MainRespTextBox.ScrollToCaret();

                if (UsbToolStripMenuItem.Checked) // Single printer USB 
                {
                    // Only BOHAWST2 gets a mech prefix before the data over USB. For both mechs it
                    // sends SendMechLT plus the data, then SendMechRT plus the data. Other models
                    // get the raw data, and the mech choice is ignored.
                    if (Model == Utilities.Printers.BOHAWST2.ToString())
                    {
                        if (LeftMechRadioButton.Checked)
                        {
                            PrintUsb.SendUsbData(SendMechLT);
                            PrintUsb.SendUsbData(fileData);
                        }
                        else if (RightMechRadioButton.Checked)
                        {
                            PrintUsb.SendUsbData(SendMechRT);
                            PrintUsb.SendUsbData(fileData);
                        }
                        else if (BothMechsRadioButton.Checked)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                if(j==0)
                                    { PrintUsb.SendUsbData(SendMechLT); }
                                if(j==1)
                                    {PrintUsb.SendUsbData(SendMechRT); }
                                PrintUsb.SendUsbData(fileData);
                               
                            }
                        }
                    }
                    else
                    {
                        PrintUsb.SendUsbData(fileData);
                    }
                }
                else if (SerialToolStripMenuItem.Checked) // Serial
                {
                    // SerialComPortEnabled is set by InitializeSerialInterface. Without it a
                    // message is shown on every pass and the loop carries on instead of returning.
                    if (SerialComPortEnabled)
                    {
                        Serial1Write(fileData, TotalLength);
                    }
                    else
                    {
                        MessageBox.Show("Serial Console Not Setup");
                    }
                }
                else if (NetworkToolStripMenuItem.Checked) // Network
                {
                    BohaWS BohaStr = new BohaWS();
                    string PrnsToPrnt = string.Empty;
                    NetWrkRecieve TcpRcvPkts;
                    // The network path passes the file path, not fileData, together with the IP
                    // address, the mech number and Repeat. For a DMO file the path was already
                    // switched to the converted PRN file.
                    if (SelectMech == 0 || SelectMech == 1)
                    {
                        TcpRcvPkts = SendTCP(fileNameString, IPAddrText, SelectMech, Repeat);
                        if(SelectMech==0)
                            {PrnsToPrnt = "Left";}
                        else
                            {PrnsToPrnt = "Right";}
                        // One transcript line per send: the timestamp, the ticket counter, then
                        // each of TcpRcvPkts.nmbItems returned bytes as "0x" with two hex digits.
                        if (TranscriptCheckBox.Checked)
                        {
                            clock = DateTime.Now;
                            SentStr.Clear();
                            SentStr.Append(string.Format("<{0}>\t{1}/{2}\t\t", clock, LineCount++, TicketCount));
                            for (int k = 0; k < TcpRcvPkts.nmbItems; k++)
                            {
                                SentStr.Append("0x" + TcpRcvPkts.RtnItems[k].ToString("X2") +"\t");
                            }
                            SentStr.Append("\r\n");
                            MainRespTextBox.AppendText(SentStr.ToString());
                        }
                    }
                    else if (SelectMech == 2)
                    {
                        // SelectMech is 2 here, so j runs 0 and then 1, and it is passed as the
                        // mech number: left first, then right.
                        for (int j = 0; j < SelectMech; j++)
                        {
                            if (j == 0)
                            {PrnsToPrnt = "Left";}
                            else
                            {PrnsToPrnt = "Right";}
                            TcpRcvPkts = NetworkComm.SendTCP(fileNameString, IPAddrText, j, Repeat);
                            // A 100 ms pause separates the left and right sends within one pass.
                            await Task.Delay(100);
                            if (TranscriptCheckBox.Checked)
                            {
                                clock = DateTime.Now;
                                SentStr.Clear();
                                SentStr.Append(string.Format("<{0}>\t{1}/{2}\t\t", clock, LineCount++, TicketCount));
                                for (int k = 0; k < TcpRcvPkts.nmbItems; k++)
                                {
                                    SentStr.Append("0x" + TcpRcvPkts.RtnItems[k].ToString("X2") + "\t");
                                    
                                }
                                SentStr.Append("\r\n");
                                MainRespTextBox.AppendText(SentStr.ToString());
                            }
                        }
                    }
                    else
                    { MessageBox.Show("No Mech Selected"); }
                }
                else if (lPTxToolStripMenuItem.Checked)
                {
                    LPT.SendLptData(fileData, LptComm.Action.Write);
                }
                else
                {
                    // Returning here ends the run on the first pass, unlike the serial and mech
                    // messages above.
                    MessageBox.Show("No Communication Selected");
                    return;
                }
                // DoEvents and the awaited delay keep the form responsive between passes, so
                // another handler can set KillPrint or NetwrkErr during a run.
                Application.DoEvents();
                await Task.Delay(Delay);

                // The flags are read after the delay, so a stop raised during a pass ends the run
                // before the next pass starts.
                if (NetwrkErr == -1 || KillPrint == 1)
                {
                    return;
                }
            }
            // Clear from Memory
            fileNameString = string.Empty;
            // Thread.Sleep blocks the UI thread for one second here, unlike the awaited delays
            // inside the loop.
            if (RemovePreamble)
            {
                System.Threading.Thread.Sleep(1000);
            }
        } // sendprint_click;

        /// <summary>
        /// Picks a DMO file, copies it with DmoConverter.CopyFile into convertedPrnFile and
        /// converts it with DMOtoPRN. On cancel, fileNameString keeps its earlier value and both
        /// calls still run on it.
        /// </summary>
        private void SelectDMO_Click(object sender, EventArgs e)
        {
            DmoConverter DMOprt = new DmoConverter();

            OpenFileDialog file = new OpenFileDialog() // Open Select File Dialog
            {
                Title = "Select A File",
                Filter = "DMO Files (*.dmo)|*.dmo|" + // Options
                         "All Files (*.*)|*.*" //Select All
            };

            if (file.ShowDialog() == DialogResult.OK) // If button pressed
            {
                fileNameString = file.FileName; //Store file name path
            }
            // convertedPrnFile receives the copied file that SendPrintButton_Click and
            // SendDMOBut_Click later read as the PRN data. The DMO file is converted after the copy
            // is made.
            convertedPrnFile = DMOprt.CopyFile(fileNameString);
            DMOprt.DMOtoPRN(fileNameString);
        }

        /// <summary>
        /// Sends the file named by convertedPrnFile NumTck times. Unlike SendPrintButton_Click, it
        /// does no status check, adds no mech prefixes over USB and has no LPT branch. It checks no
        /// stop flags and writes its hex dump only after all passes.
        /// </summary>
        private async void SendDMOBut_Click(object sender, EventArgs e)
        {
            int Delay = Convert.ToInt32(DelayNumericUpDown.Value);
            int NumTck = Convert.ToInt32(LabelCountNumericUpDown.Value);
            // A DMO must have been picked and converted first. convertedPrnFile holds the file that
            // gets sent.
            if(string.IsNullOrEmpty(convertedPrnFile))
            {
                MessageBox.Show("No DMO File Selected");
                return;
            }

            int SelectMech = 4;
            if (LeftMechRadioButton.Checked)
            {SelectMech = 0;}
            if (RightMechRadioButton.Checked)
            {SelectMech = 1;}
            if (BothMechsRadioButton.Checked)
            {SelectMech = 2;}
            string PrnsToPrnt = string.Empty;
            // Repeat is narrowed to a byte here; an explicit decimal-to-byte conversion throws
            // OverflowException for values above 255.
            byte Repeat = (byte)RepeatCountNumericUpDown.Value;
            NetWrkRecieve TcpRcvPkts = new NetWrkRecieve();
            Print2USB PrintUsb = new Print2USB();

            // The whole converted file is read into ReadFileData once and reused for every pass.
            FileStream read = new FileStream(convertedPrnFile, FileMode.Open, FileAccess.Read);
            int TotalLength = (int)read.Length;
            int sentdata = 0;
            byte[] ReadFileData = new byte[TotalLength];
            read.Read(ReadFileData, 0, TotalLength);
            read.Close();

            for (int i = 0; i < NumTck; i++) // Send data up to 1000 times 
            {
                // sentdata becomes 1 as soon as the loop runs once, that is whenever NumTck is
                // above zero.
                sentdata = 1;
                if (UsbToolStripMenuItem.Checked) // Single printer USB
                {
                    PrintUsb.SendUsbData(ReadFileData);
                }
                else if (SerialToolStripMenuItem.Checked) // Serial
                {
                    if (SerialComPortEnabled)
                    {
                        Serial1Write(ReadFileData, TotalLength);
                    }
                   else
                    {
                        MessageBox.Show("Serial Console Not Setup");
                    }
                }
                else if (NetworkToolStripMenuItem.Checked) // Network
                {
                    if (SelectMech == 0 || SelectMech == 1)
                    {
                        TcpRcvPkts = NetworkComm.SendTCP(convertedPrnFile, IPAddrText, SelectMech, Repeat);
                        if (SelectMech == 0)
                        {
                            PrnsToPrnt = "Left";
                        }
                        else
                        {
                            PrnsToPrnt = "Right";
                        }
                        if (TranscriptCheckBox.Checked)
                        {
                            // Each reply is shown under a "Recieved From Left/Right Printer"
                            // heading, with its bytes in unpadded hex, so 5 prints as 0x5. Every
                            // += rebuilds the whole Text of the text box.
                            MainRespTextBox.Text += string.Format("Recieved From {0} Printer:  \r\n", PrnsToPrnt);
                            for (int j = 0; j < TcpRcvPkts.nmbItems; j++)
                            {
                                MainRespTextBox.Text += "0x" + TcpRcvPkts.RtnItems[j].ToString("X") + "   ";
                            }
                            MainRespTextBox.Text += "\r\n";
                        }
                    }
                    else if (SelectMech == 2)
                    {
                        // As in SendPrintButton_Click, j 0 and 1 are passed as the left and right
                        // mech numbers, but here with no pause between them.
                        for (int j = 0; j < SelectMech; j++)
                        {
                            if (j == 0)
                            {
                                PrnsToPrnt = "Left";
                            }
                            else
                            {
                                PrnsToPrnt = "Right";
                            }
                            TcpRcvPkts = NetworkComm.SendTCP(convertedPrnFile, IPAddrText, j, Repeat);
                            if (TranscriptCheckBox.Checked)
                            {
                                MainRespTextBox.Text += string.Format("Recieved From {0} Printer:  \r\n", PrnsToPrnt);
                                for (int k = 0; k < TcpRcvPkts.nmbItems; k++)
                                {
                                    MainRespTextBox.Text += "0x" + TcpRcvPkts.RtnItems[k].ToString("X") + "   ";
                                }
                                MainRespTextBox.Text += "\r\n";
                            }
                        }
                    }
                    else
                    {
                        // A missing mech choice ends this handler, whereas SendPrintButton_Click
                        // continues with its next pass.
                        MessageBox.Show("No Mech Selected");
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("No Communication Selected");
                    return;
                }
                await Task.Delay(Delay);
            }
            // After all passes the transcript gets the sent bytes as two-digit hex, ten per line.
            if (TranscriptCheckBox.Checked)
            {
                if (sentdata == 1)
                {
                    // k is 1-based, so k % 10 breaks the line after the 10th, 20th and later
                    // bytes, and byte k - 1 is the one printed.
                    for (int k = 1; k <= TotalLength; k++)
                    {
                        MainRespTextBox.Text += ReadFileData[k - 1].ToString("X2") + " ";
                        if (k % 10 == 0)
                        {
                            MainRespTextBox.Text += "\r\n";
                        }
                    }
                    MainRespTextBox.Text += "\r\n";
                }
                for (int j = 0; j < TotalLength; j++)
                {
                    MainRespTextBox.Text += ReadFileData[j].ToString("X2") + " ";
                    if ((j + 1) % 10 == 0)
                    {
                        MainRespTextBox.Text += "\r\n";
                    }
                }
            }
            fileNameString = string.Empty;
        }

        #region Configuration Settings Dictionary

        /// <summary>
        /// DirtyData is true exactly when at least one pending change is held.
        /// </summary>
        private void UpdateDirtyDataFlag()
        {
            MainStatusStrip.DirtyData = SettingsChangedDict.Items.Count > 0 ? true : false;
        }

        /// <summary>
        /// Records a pending setting under its entry name, such as "Printer" or "Interface", and
        /// refreshes the dirty flag.
        /// </summary>
        private void AddChangedDictionary(string keyItem, string valueSetting)
        {
            SettingsChangedDict.Items[keyItem] = valueSetting;
            UpdateDirtyDataFlag();
        }

        /// <summary>
        /// Drops a pending entry once its value matches the saved configuration again, and
        /// refreshes the dirty flag.
        /// </summary>
        private void RemoveFromChangedDictionary(string keyItem)
        {
            SettingsChangedDict.Items.Remove(keyItem);
            UpdateDirtyDataFlag();
        }

        /// <summary>
        /// Compares the current Model and ComMenuItmChk with the saved printer and interface and
        /// adds or removes the "Printer" and "Interface" entries. It shows the status checkbox only
        /// for BOHAWST2.
        /// </summary>
        private void RefreshModelDependents()
        {
            // update model specified and restore setting if match is found
            if (!Model.Equals(Config.PrinterName))
            {
                AddChangedDictionary("Printer", Model);
            }
            else
            {
                RemoveFromChangedDictionary("Printer");
            }

            // update comm interface specified and restore setting if match is found
            if (!ComMenuItmChk.ToString().Equals(Config.CommInterface))
            {
                AddChangedDictionary("Interface", ComMenuItmChk.ToString());
            }
            else
            {
                RemoveFromChangedDictionary("Interface");
            }

            // update whether or not to display printer status
            if (Model.Equals(Utilities.Printers.BOHAWST2.ToString()))
            {
                PrinterStatusCheckBox.Visible = true;
            }
            else
            {
                PrinterStatusCheckBox.Visible = false;
            }
        }

        /// <summary>
        /// Records the IP address and interface as pending or clears them, sets status-checkbox
        /// visibility and refreshes the tabs. With an empty address it first runs NetworkSetup and
        /// ModelSelect, then takes IPAddrText; cancelling either dialog returns with ComMenuItmChk
        /// left at Network.
        /// </summary>
        private void UpdateIpAddressConfig(string ipAddress, string comm)
        {
            if(String.IsNullOrEmpty(ipAddress))
            {
                ComMenuItmChk = Comm.Network;

                NetworkSetup ntwrk = new NetworkSetup();
                if(ntwrk.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                ModelSelect ModelForm = new ModelSelect();
                if (ModelForm.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                ipAddress = IPAddrText;
            }

            // update ip address specified and restore setting if match is found
            if (!ipAddress.Equals(Config.IPAddress))
            {
                AddChangedDictionary("IPAddress", ipAddress);
            }
            else
            {
                RemoveFromChangedDictionary("IPAddress");
            }

            // update comm interface specified and restore setting if match is found
            if (!comm.Equals(Config.CommInterface))
            {
                AddChangedDictionary("Interface", comm.ToString());
            }
            else
            {
                RemoveFromChangedDictionary("Interface");
            }

            // update whether or not to display printer status
            if (Model.Equals(Utilities.Printers.BOHAWST2.ToString()))
            {
                PrinterStatusCheckBox.Visible = true;
            }
            else
            {
                PrinterStatusCheckBox.Visible = false;
            }

            // this will enable/disable mechoptions and repeat elements for boha/boha2/xl
            EnableDisableTabPage();
        }

        /// <summary>
        /// Returns true when the Enq20 request cannot be sent or the reply reports an error for the
        /// selected mech. Status byte 6 is checked for the left mech and byte 3 for the right. With
        /// no mech radio button checked it returns false.
        /// </summary>
        private bool GetUsbPrinterStatus()
        {
            bool PrinterError = false;
            Print2USB Ps = new Print2USB();
            byte[] Enq20 = { 0x05, 20 };
            byte[] statusReply = new byte[10];

			if (Ps.SendUsbData(Enq20) == false)
            {
                MessageBox.Show("ENQ20 command failed");
                return true;
            }

			int Count=0;
			int Num=0;

			// Count runs 0 to 5, six rounds. Each round appends the bytes currently in
			// UsbReceiveDataBuffer at offset Num, then reads again. Replies of 4 and then 6 bytes
			// would fill statusReply[0..3] and then [4..9].
			for (Count=0; Count <= 5; Count++)
			{
				for (int i = 0; i < Ps.UsbReceivedByteCount; i++)
				{
                    statusReply[Num+i] = Ps.UsbReceiveDataBuffer[i];
				}
				
				Num += Ps.UsbReceivedByteCount;
                Ps.ReadUsbData();
			}

            if(LeftMechRadioButton.Checked)
            {
                if (PrinterStatusHandler.PrinterStatusErrors(1, statusReply[6])) // 1 = Left Printer
                {
                    PrinterError = true;
                }
            }
            else if (RightMechRadioButton.Checked)
            {
                if (PrinterStatusHandler.PrinterStatusErrors(0, statusReply[3])) // 0 = Right Printer
                {
                    PrinterError = true;
                }
            }
            else if (BothMechsRadioButton.Checked)
            {
                if(PrinterStatusHandler.PrinterStatusErrors(1, statusReply[6]) || PrinterStatusHandler.PrinterStatusErrors(0, statusReply[3])) // Both Printer
                {
                    PrinterError = true;
                }
            }
            return PrinterError;
        }

        /// <summary>
        /// Records the interface as pending or clears it, and shows the status checkbox only for
        /// BOHAWST2; the lptPort argument is not read.
        /// </summary>
        private void UpdateLptConfig(string lptPort, string comm)
        {
            // update comm interface specified and restore setting if match is found
            if (!comm.Equals(Config.CommInterface))
            {
                AddChangedDictionary("Interface", comm);
            }
            else
            {
                RemoveFromChangedDictionary("Interface");
            }

            // update whether or not to display printer status
            if (Model.Equals(Utilities.Printers.BOHAWST2.ToString()))
            {
                PrinterStatusCheckBox.Visible = true;
            }
            else
            {
                PrinterStatusCheckBox.Visible = false;
            }

        }
        /// <summary>
        /// Compares each serial field with the saved value and adds or removes its entry. Baud rate
        /// and data bits are compared as numbers after Convert.ToUInt32, which throws
        /// FormatException on non-numeric text.
        /// </summary>
        private void UpdateSerialPortConfig()
        {
            // update com port specified and restore setting if match is found
            if (!SerialComPort.Equals(Config.SerialComPort))
            {
                AddChangedDictionary("ComPort", SerialComPort);
            }
            else
            {
                RemoveFromChangedDictionary("ComPort");
            }

            // update baud rate specified and restore setting if match is found
            uint BaudRate1 = System.Convert.ToUInt32(SerialComPortBaudRt);
            if (Config.SerialBaudRate != BaudRate1)
            {
                AddChangedDictionary("BaudRate", BaudRate1.ToString());
            }
            else
            {
                RemoveFromChangedDictionary("BaudRate");
            }

            // update parity specified and restore setting if match is found
            if (!SerialComPortParity.Equals(Config.SerialParity))
            {
                AddChangedDictionary("Parity", SerialComPortParity);
            }
            else
            {
                RemoveFromChangedDictionary("Parity");
            }

            // update stop bits specified and restore setting if match is found
            if (!SerialComPortStopBits.Equals(Config.SerialStopBits))
            {
                AddChangedDictionary("StopBits", SerialComPortStopBits);
            }
            else
            {
                RemoveFromChangedDictionary("StopBits");
            }

            // update data bits specified and restore setting if match is found
            uint DataBits1 = System.Convert.ToUInt32(SerialComPortDataBits);
            if (Config.SerialDataBits != DataBits1)
            {
                AddChangedDictionary("DataBits", DataBits1.ToString());
            }
            else
            {
                RemoveFromChangedDictionary("DataBits");
            }

            // update flow control specified and restore setting if match is found
            if (!SerialComPortHS.Equals(Config.SerialFlowControl))
            {
                AddChangedDictionary("FlowControl", SerialComPortHS);
            }
            else
            {
                RemoveFromChangedDictionary("FlowControl");
            }

        }

        /// <summary>
        /// Switches the menu to USB, builds the pid for Model and sets up the USB filter when
        /// needed. It then sets the mech and repeat controls and the status text, and refreshes the
        /// model entries. A pid of 0, or declining the install dialog, returns before any of these
        /// later steps.
        /// </summary>
        private void InitializeUsbInterface(bool usbDeviceChanged=false, bool showInstallDialog = false)
        {
            ComMenuItmChk = Comm.USB;
            UsbToolStripMenuItem.Checked = true;
            SerialToolStripMenuItem.Checked = false;
            NetworkToolStripMenuItem.Checked = false;
            lPTxToolStripMenuItem.Checked = false;
            
            // build pid
            pid = DeviceInitializer.GetPidFromModel(Model);

            // return if pid setup unsuccessful
            if(pid == 0)
            {
                return;
            }

            UsbFilter filterInstance = UsbFilter.Instance;

            // if usb device/model changed or filter is not currently configured
            if(usbDeviceChanged || !filterInstance.IsConfigured)
            {
                // show usb filer driver installation dialog
                if(showInstallDialog && new FilterInstallDialg().ShowDialog() != DialogResult.Yes)
                {
                    return;
                }                

                // invoke filter driver
                DeviceInitializer.SetupUsbFilter(Model, vid, pid);
            }

            // Mech options are enabled only for BOHAWS, BOHAWST2 and XLDOCKING. Repeat is disabled
            // for BOHAWST2 over USB, where SendPrintButton_Click routes mechs with byte prefixes
            // instead.
            if(Model != Utilities.Printers.BOHAWS.ToString() && Model != Utilities.Printers.BOHAWST2.ToString() && Model != Utilities.Printers.XLDOCKING.ToString())
            {
                MechOptionsGroupBox.Enabled = false;
                RepeatCountNumericUpDown.Enabled = false;
            }
            else
            {
                MechOptionsGroupBox.Enabled = true;
                RepeatCountNumericUpDown.Enabled = !Model.Equals(Utilities.Printers.BOHAWST2.ToString());
            }

            // vid and pid are shown as four hex digits, so a pid of 26 reads "Pid: 0x001A".
            MainStatusStrip.StatusInterface = string.Format("USB Vid: 0x{0} Pid: 0x{1}", vid.ToString("X4"), pid.ToString("X4"));
            RefreshModelDependents();
            
        }
        
        /// <summary>
        /// Switches the menu to serial and enables serial sends. With newConfigData it copies the
        /// saved port settings into the working fields. It then sets the status text, refreshes the
        /// model entries and removes the USB filter if one exists.
        /// </summary>
        private void InitializeSerialInterface(bool newConfigData = false)
        {
            ComMenuItmChk = Comm.Serial;
            SerialToolStripMenuItem.Checked = true;
            UsbToolStripMenuItem.Checked = false;
            NetworkToolStripMenuItem.Checked = false;
            lPTxToolStripMenuItem.Checked = false;

            SerialComPortEnabled = true;

            // empress and edge use the same commands on serial port
            if (Model.Equals(Utilities.Printers.EDGEPLUS.ToString()))
            {
                // The model is rewritten before RefreshModelDependents runs, so the pending
                // "Printer" entry compares EDGE, not EDGEPLUS, with the saved printer.
                Model = Utilities.Printers.EDGE.ToString();
            }

            // update local variable fields from configuration class
            if (newConfigData)
            {
                SerialComPort = Config.SerialComPort;
                SerialComPortDataBits = Config.SerialDataBits.ToString();
                SerialComPortBaudRt = Config.SerialBaudRate.ToString();
                SerialComPortParity = Config.SerialParity;
                SerialComPortStopBits = Config.SerialStopBits;
                SerialComPortHS = Config.SerialFlowControl;
            }

            // The status line lists the interface name, port, data bits, baud rate, parity, stop
            // bits and flow control, separated by colons.
            MainStatusStrip.StatusInterface = string.Format(string.Format("{0} {1} : {2} : {3} : {4} : {5} : {6}", ComMenuItmChk, SerialComPort, SerialComPortDataBits, SerialComPortBaudRt, SerialComPortParity, SerialComPortStopBits, SerialComPortHS));
            
            RefreshModelDependents();

            // return if filter instance is not currently set
            if (UsbFilter.IsInstantiated)
            {
                UsbFilter.Instance.UninstallUsbFilter();
            }
        }

        /// <summary>
        /// Switches the menu to network, shows the address and port, sets the mech and repeat
        /// controls and records the IP and interface entries. It then removes the USB filter if one
        /// exists.
        /// </summary>
        private void InitializeNetworkInterface()
        {
            ComMenuItmChk = Comm.Network;
            NetworkToolStripMenuItem.Checked = true;
            UsbToolStripMenuItem.Checked = false;
            SerialToolStripMenuItem.Checked = false;
            lPTxToolStripMenuItem.Checked = false;

            // The saved address is restored only when no change is pending, so an address just
            // entered in NetworkSetup is kept.
            if (!MainStatusStrip.DirtyData)
            {
                IPAddrText = Config.IPAddress;
            }

            // Only the displayed port differs: 9101 for BOHAWS while the PrinterConfig tab is
            // selected, otherwise 9100.
            if (MainTabControl.SelectedTab == PrinterConfig && Model == Utilities.Printers.BOHAWS.ToString())
            {
                MainStatusStrip.StatusInterface = string.Format("{0} IPAddress: {1} Port: 9101", ComMenuItmChk, IPAddrText);
            }
            else
            {
                MainStatusStrip.StatusInterface = string.Format("{0} IPAddress: {1} Port: 9100", ComMenuItmChk, IPAddrText);
            }
		
            // Unlike the USB path, repeat stays enabled for BOHAWST2 here.
            if(Model != Utilities.Printers.BOHAWS.ToString() && Model != Utilities.Printers.BOHAWST2.ToString() && Model != Utilities.Printers.XLDOCKING.ToString())
            {
                MechOptionsGroupBox.Enabled = false;
                RepeatCountNumericUpDown.Enabled = false;
            }
            else
            {
                MechOptionsGroupBox.Enabled = true;
                RepeatCountNumericUpDown.Enabled = true;
            }

            // If IPAddrText is empty, UpdateIpAddressConfig runs the network and model dialogs
            // again before recording anything.
            UpdateIpAddressConfig(IPAddrText, ComMenuItmChk.ToString());

            // return if filter instance is not currently set
            if(UsbFilter.IsInstantiated)
            {
                UsbFilter.Instance.UninstallUsbFilter();
            }
        }

        /// <summary>
        /// Switches the menu to the parallel port, shows the port name, records the interface entry
        /// and removes the USB filter if one exists.
        /// </summary>
        private void InitializeLptInterface()
        {
            ComMenuItmChk = Comm.LPTx;
            lPTxToolStripMenuItem.Checked = true;
            UsbToolStripMenuItem.Checked = false;
            SerialToolStripMenuItem.Checked = false;
            NetworkToolStripMenuItem.Checked = false;

            // As for the IP address: the saved port is restored only when no unsaved change is
            // pending, so a port just entered in LPT Setup is not overwritten.
            if (!MainStatusStrip.DirtyData)
            {
                LPTPortName = Config.LptPort;
            }

            MainStatusStrip.StatusInterface = "Parallel Port  " + LPTPortName;
            
            // The port entry itself is tracked by lPTxToolStripMenuItem_Click; this call only
            // updates the interface entry and the checkbox.
            UpdateLptConfig(Config.LptPort, ComMenuItmChk.ToString());

            // return if filter instance is not currently set
            if (UsbFilter.IsInstantiated)
            {
                UsbFilter.Instance.UninstallUsbFilter();
            }

        }
        #endregion Configuration Settings Dictionary

        /// <summary>
        /// Runs ModelSelect for USB. On cancel it restores the old model and interface through
        /// UpdateCommunicationInterface(false). Otherwise it records the printer entry, refreshes
        /// the tabs and initializes USB.
        /// </summary>
        private void UsbToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool usbDeviceChanged = false;
            Comm oldCommInterface = ComMenuItmChk;
            string oldModel = Model;
            ComMenuItmChk = Comm.USB; 

            ModelSelect ModelForm = new ModelSelect();
            DialogResult dr = ModelForm.ShowDialog();
            if (dr != DialogResult.OK)
            {
                Model = oldModel;
                ComMenuItmChk = oldCommInterface;
                UpdateCommunicationInterface(false);
		        return;
            }

            if (!Model.Equals(Config.PrinterName))
            {
                AddChangedDictionary("Printer", Model);
            }
            else
            {
                RemoveFromChangedDictionary("Printer");
            }

            EnableDisableTabPage();
            bool showInstallDialog = false;
		
            // A model that differs from the one before the dialog forces filter setup and shows
            // the install dialog. The same model only re-runs setup if the filter is not
            // configured.
            if (!oldModel.Equals(Model))
            {
                usbDeviceChanged = true;
                showInstallDialog = true;
            }

            InitializeUsbInterface(usbDeviceChanged, showInstallDialog);
    
        }

        /// <summary>
        /// Runs the serial settings dialog, then ModelSelect. The serial entries are recorded
        /// between them, so they stay pending even if the model dialog is then cancelled.
        /// </summary>
        private void SerialToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string oldModel = Model;
            Comm oldCommInterface = ComMenuItmChk;
            ComMenuItmChk = Comm.Serial;

            SerialPortSettingsForm Port = new SerialPortSettingsForm();
            DialogResult dr = Port.ShowDialog();
            if (dr != DialogResult.OK)
            {
                Model = oldModel;
                ComMenuItmChk = oldCommInterface;
                UpdateCommunicationInterface(false);
		        return;
            }
            UpdateSerialPortConfig();

            ModelSelect ModelForm = new ModelSelect();
            DialogResult dr2 = ModelForm.ShowDialog();
            if (dr2 != DialogResult.OK)
            {
                Model = oldModel;
                ComMenuItmChk = oldCommInterface;
                UpdateCommunicationInterface(false);
		        return;
            }

            if (!Model.Equals(Config.PrinterName))
            {
                AddChangedDictionary("Printer", Model);
            }
            else
            {
                RemoveFromChangedDictionary("Printer");
            }

            EnableDisableTabPage();

            // Called without newConfigData, so the port settings just chosen in the dialog are
            // kept and not reloaded from Config.
            InitializeSerialInterface();
        }
        
        /// <summary>
        /// Runs NetworkSetup, then ModelSelect, and restores the previous state if either is
        /// cancelled. It records the printer and IP entries before InitializeNetworkInterface,
        /// which keeps the new address because DirtyData is set once the address differs from the
        /// saved one.
        /// </summary>
        private void NetworkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string oldModel = Model;
            Comm oldCommInterface = ComMenuItmChk;
            ComMenuItmChk = Comm.Network;

            NetworkSetup ntwrk = new NetworkSetup();
            if(ntwrk.ShowDialog() != DialogResult.OK)
            {
                Model = oldModel;
                ComMenuItmChk = oldCommInterface;
                UpdateCommunicationInterface(false);
		        return;
            }

            // get Printer Model and IP address options
            ModelSelect ModelForm = new ModelSelect();
            if(ModelForm.ShowDialog() != DialogResult.OK)
            {
                Model = oldModel;
                ComMenuItmChk = oldCommInterface;
                UpdateCommunicationInterface(false);
		        return;
            }
 
		    // update model specified and restore setting if match is found
 		    if (!Model.Equals(Config.PrinterName))
            {
                AddChangedDictionary("Printer", Model);
            }
            else
            {
                RemoveFromChangedDictionary("Printer");
            }

            // update ip address specified and restore setting if match is found
            if (!IPAddrText.Equals(Config.IPAddress))
            {
                AddChangedDictionary("IPAddress", IPAddrText);
            }
            else
            {
                RemoveFromChangedDictionary("IPAddress");
            }

            EnableDisableTabPage();
            InitializeNetworkInterface();
        }
  
        /// <summary>
        /// Runs LPT Setup centred on this form, then ModelSelect, restoring the previous state if
        /// either is cancelled. It records the printer and LPT port entries before
        /// InitializeLptInterface, so the port entered in the dialog is not replaced by the saved
        /// one.
        /// </summary>
        private void lPTxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string oldModel = Model;
            Comm oldCommInterface = ComMenuItmChk;
            ComMenuItmChk = Comm.LPTx;

            LPT_Setup lptSetup = new LPT_Setup()
            {
                StartPosition = FormStartPosition.CenterParent
            };

            DialogResult dr = lptSetup.ShowDialog();
            if (dr != DialogResult.OK)
            {
                Model = oldModel;
                ComMenuItmChk = oldCommInterface;
                UpdateCommunicationInterface(false);
		        return;
            }
        
            ModelSelect ModelForm = new ModelSelect();
            ModelForm.ShowDialog();
            if (ModelForm.DialogResult != DialogResult.OK)
            {
                Model = oldModel;
                ComMenuItmChk = oldCommInterface;
                UpdateCommunicationInterface(false);
		        return;
            }

            // update model specified and restore setting if match is found
            if (!Model.Equals(Config.PrinterName))
            {
                AddChangedDictionary("Printer", Model);
            }
            else
            {
                RemoveFromChangedDictionary("Printer");
            }

            // update lpt port specified and restore setting if match is found
            if (!LPTPortName.Equals(Config.LptPort))
            {
                AddChangedDictionary("LptPort", LPTPortName);
            }
            else
            {
                RemoveFromChangedDictionary("LptPort");
            }

            EnableDisableTabPage();
            InitializeLptInterface();
        }
    } // Class     
} // Namespace
