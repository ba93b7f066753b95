/*
 * Shows real WinForms dialogs, finds their controls by name through the TestWindow helpers,
 * presses OK or a named button, and checks the static MainForm fields or the saved configuration
 * the dialog changed. The constructor resets ServiceManager and the settings before each test.
 * Tests that save settings reload them with ConfigurationTelleNo.Initialize to prove the values
 * reached the file, then delete the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DalriZo;
using DalriZo.Configuration;
using DalriZo.Forms;
using DalriZo.Utilities;
using DalriZo.Workstation;
using Xunit;
using static TelleNo.Tests.TestWindow;

// Every test class shares the one settings file and WorkstationTelleNo.Instance.Config.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelleNo.Tests
{
    /// <summary>
    /// Each test shows a dialog (Xvfb), sets its controls and presses its OK button.
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// The second Initialize runs with the settings file gone, so the configuration starts from
        /// defaults rather than from what an earlier test saved.
        /// </summary>
        public DialogTests()
        {
            // Each test starts from the default settings.
            ServiceManager.Initialize();
            ConfigurationTelleNo.Initialize();
            File.Delete(ConfigurationTelleNo.SettingsFile);
            ConfigurationTelleNo.Initialize();
        }

        /// <summary>
        /// DialogResult is read before Dispose; a dialog that refuses its input leaves it at None,
        /// as the network test shows.
        /// </summary>
        private static DialogResult PressOk(Form form)
        {
            form.AcceptButton.PerformClick();
            DialogResult result = form.DialogResult;
            form.Dispose();
            return result;
        }

        [Fact]
        public void SerialSettingsAreAppliedToTheMainFormFields()
        {
            MainForm.SerialComPort = "/dev/ttyUSB7";
            // With these fields cleared, the dialog's own defaults fill them: the test expects
            // data bits 8 and stop bits One though it sets neither.
            MainForm.SerialComPortBaudRt = MainForm.SerialComPortDataBits = MainForm.SerialComPortParity = null;
            MainForm.SerialComPortStopBits = MainForm.SerialComPortHS = null;
            var form = new SerialPortSettingsForm();
            form.Show();
            Control<ComboBox>(form, "BaudRateComboBox").SelectedItem = "115200";
            Control<ComboBox>(form, "ParityComboBox").SelectedItem = "Even";
            Control<ComboBox>(form, "HandshakeComboBox").SelectedItem = "XOnXOff";

            Assert.Equal(DialogResult.OK, PressOk(form));
            Assert.Equal("/dev/ttyUSB7", MainForm.SerialComPort);
            Assert.Equal("115200", MainForm.SerialComPortBaudRt);
            Assert.Equal("8", MainForm.SerialComPortDataBits);
            Assert.Equal("Even", MainForm.SerialComPortParity);
            Assert.Equal("One", MainForm.SerialComPortStopBits);
            Assert.Equal("XOnXOff", MainForm.SerialComPortHS);
        }

        [Fact]
        public void NetworkSetupSetsAValidAddressAndRefusesAnInvalidOne()
        {
            MainForm.IPAddrText = "10.0.0.1";
            var form = new NetworkSetup();
            form.Show();
            // A host name with a port is refused: DialogResult stays None and IPAddrText keeps its
            // old value, and the same open form is then given a valid address.
            Control<TextBox>(form, "IpAddressTextBox").Text = "printer.local:9100";
            form.AcceptButton.PerformClick();
            Assert.Equal(DialogResult.None, form.DialogResult);
            Assert.Equal("10.0.0.1", MainForm.IPAddrText);

            Control<TextBox>(form, "IpAddressTextBox").Text = "192.168.1.50";
            Assert.Equal(DialogResult.OK, PressOk(form));
            Assert.Equal("192.168.1.50", MainForm.IPAddrText);
        }

        [Fact]
        public void ModelSelectKeepsTheModelOnlyWhereTheLinkAllowsIt()
        {
            // Sets the link and model MainForm starts with, presses OK and returns the model the
            // dialog left. On the network link, M9000 V1 is kept, while Edge+ becomes BOHA! WS.
            string Choose(MainForm.Comm link, string model)
            {
                MainForm.ComMenuItmChk = link;
                MainForm.Model = model;
                var form = new ModelSelect();
                form.Show();
                Click(form, "OkButton");
                form.Dispose();
                return MainForm.Model;
            }

            Assert.Equal("M9000 V1", Choose(MainForm.Comm.Network, "M9000 V1"));
            Assert.Equal("BOHA! WS", Choose(MainForm.Comm.Network, "Edge+"));
            // Serial disables Ultra: no model is chosen for the user.
            Assert.Equal(string.Empty, Choose(MainForm.Comm.Serial, "Ultra"));
            // The link is a static field shared by all tests, so it is set back to USB.
            MainForm.ComMenuItmChk = MainForm.Comm.USB;
        }

        [Fact]
        public void UsbProductIdIsSavedAndRegisteredAgain()
        {
            // The descriptors are registered from the configuration first, so the dialog's save
            // can register them again. The hex text 0A62 must then read back as product ID 0x0A62
            // for EDGE.
            WorkstationTelleNo.Instance.Config.UsbDeviceDescriptors.RegisterDescriptorsConfig();
            var form = new UsbHardwareIdForm();
            form.Show();
            Control<TextBox>(form, "EdgePid").Text = "0A62";

            Assert.Equal(DialogResult.OK, PressOk(form));
            Assert.Equal(0x0A62, ServiceManager.UsbDeviceDescriptor.GetProductId(Printers.EDGE));
            ConfigurationTelleNo.Initialize();
            Assert.Equal("0A62", WorkstationTelleNo.Instance.Config.EdgePid);
            File.Delete(ConfigurationTelleNo.SettingsFile);
        }

        [Fact]
        public void SettingsSaveTheMainWindowsUnsavedChanges()
        {
            // MainGuiUpdates carries the main window's unsaved values by setting name; pressing OK
            // saves them, and the text True becomes TranscriptOption true after reload.
            var form = new ConfigAppForm { MainGuiUpdates = new Dictionary<string, string> { { "IPAddress", "10.1.2.3" }, { "Transcript", "True" } } };
            form.Show();

            Assert.Equal(DialogResult.OK, PressOk(form));
            ConfigurationTelleNo.Initialize();
            Assert.Equal("10.1.2.3", WorkstationTelleNo.Instance.Config.IPAddress);
            Assert.True(WorkstationTelleNo.Instance.Config.TranscriptOption);
            File.Delete(ConfigurationTelleNo.SettingsFile);
        }
    }
}
