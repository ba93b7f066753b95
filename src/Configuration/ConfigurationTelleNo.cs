/*
 * Holds the application settings as a data contract that is read from and written to one XML file
 * in the settings folder. Both the constructor and the pre-deserialization hook run SetDefaults,
 * so a new object and a loaded one start from the same values, and members absent from the file
 * keep them. Initialize loads the file, or creates and saves a default object when the load gives
 * null, and then installs the result as the workstation's Config. Save writes the whole object
 * back to the same path.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using DalriZo.Security;
using DalriZo.Utilities;
using DalriZo.Workstation;

namespace DalriZo.Configuration
{
    /// <summary>
    /// The application settings, kept in Config\Settings\ConfigurationTelleNo.xml. A value missing
    /// from a loaded file keeps its default.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ConfigurationTelleNo
    {
        /// <summary>
        /// Starting value of LastLoggedRole, both for a new object and for a file that lacks that
        /// member.
        /// </summary>
        public static string DefaultUser = "Default";
        /// <summary>
        /// Read once, when the type is initialized, from the USB descriptors class.
        /// </summary>
        public static string TactVendorId = TelleNoUsbDeviceDescriptors.TactVendorId;

        /// <summary>
        /// Rebuilt on each access from SettingsPath, so the file name is always
        /// "ConfigurationTelleNo.xml" in the current settings folder.
        /// </summary>
        public static string SettingsFile => Path.Combine(TelleNoDirectories.SettingsPath, nameof(ConfigurationTelleNo) + ".xml");

        /// <summary>
        /// Has no DataMember attribute, so it is never written to the file; SetDefaults creates a
        /// new one on construction and before each load.
        /// </summary>
        public TelleNoUsbDeviceDescriptors UsbDeviceDescriptors { get; private set; }

        [DataMember] public List<UserRole> UserRoles { get; set; }
        [DataMember] public string LastLoggedRole { get; set; }
        [DataMember] public bool WelcomeMessageShown { get; set; }
        [DataMember] public bool ForceSalesPreview { get; set; }
        [DataMember] public bool SuppressMessages { get; set; }
        [DataMember] public bool SimulatorModeEnabled { get; set; }
        [DataMember] public bool AutoConfigRead { get; set; }

        // Main window
        [DataMember] public string PrinterName { get; set; }
        [DataMember] public string CommInterface { get; set; }
        [DataMember] public string CommandText { get; set; }
        [DataMember] public string FileNameText { get; set; }
        [DataMember] public string FirmwareFileNameText { get; set; }
        [DataMember] public string IPAddress { get; set; }
        [DataMember] public string LptPort { get; set; }
        /// <summary>
        /// The settings form edits this with a number box that goes no higher than 5000.
        /// </summary>
        [DataMember] public uint PrintDelayMs { get; set; }
        [DataMember] public bool ReportAsciiOption { get; set; }
        [DataMember] public bool TranscriptOption { get; set; }
        [DataMember] public bool RemovePreambleOption { get; set; }
        [DataMember] public bool PrinterStatusRequired { get; set; }

        // Serial link
        [DataMember] public uint SerialBaudRate { get; set; }
        [DataMember] public string SerialComPort { get; set; }
        [DataMember] public uint SerialDataBits { get; set; }
        [DataMember] public string SerialParity { get; set; }
        [DataMember] public string SerialStopBits { get; set; }
        [DataMember] public string SerialFlowControl { get; set; }

        // USB product ids (hex)
        [DataMember] public string EdgePid { get; set; }
        [DataMember] public string EdgePlusPid { get; set; }
        [DataMember] public string TR80Pid { get; set; }
        [DataMember] public string M9000V1Pid { get; set; }
        [DataMember] public string M9000V2Pid { get; set; }
        [DataMember] public string M9000V3Pid { get; set; }
        [DataMember] public string E880Pid { get; set; }
        [DataMember] public string E8850Pid { get; set; }
        [DataMember] public string BohaWsT2Pid { get; set; }
        [DataMember] public string M950Pid { get; set; }
        [DataMember] public string UltraPid { get; set; }
        [DataMember] public string UsbPdPid { get; set; }
        [DataMember] public string XlDockingPid { get; set; }

        // Print validation
        [DataMember] public string PvEdgePid { get; set; }
        [DataMember] public string PvEdgePlusPid { get; set; }
        [DataMember] public string PvM950Pid { get; set; }
        [DataMember] public string PvPrinterName { get; set; }
        [DataMember] public string PvSerialComPort { get; set; }
        [DataMember] public uint PvSerialBaudRate { get; set; }
        [DataMember] public bool PvShowPrinterModel { get; set; }
        [DataMember] public bool PvStatusAutoPollEnabled { get; set; }
        [DataMember] public int PvStatusPollIntervalMs { get; set; }
        [DataMember] public string LastSelectedEndpointText { get; set; }
        [DataMember] public string PvSampleFirmwareEdge { get; set; }
        [DataMember] public string PvSampleFirmwareEdgePlus { get; set; }
        [DataMember] public string PvSampleFirmwareE950 { get; set; }
        [DataMember] public bool ShowPrinterStatusDetails { get; set; }
        [DataMember] public bool EnableDataLog { get; set; }
        [DataMember] public bool EnableCancelFirmwareDownload { get; set; }
        [DataMember] public int TbarBaudValue { get; set; }

        public ConfigurationTelleNo()
        {
            SetDefaults();
        }

        /// <summary>
        /// The serializer skips constructors; it calls this before reading, so members the file
        /// lacks keep these values.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            SetDefaults();
        }

        /// <summary>
        /// Every value set here is the one a loaded file keeps when it lacks that member; members
        /// not set here start at false or zero.
        /// </summary>
        private void SetDefaults()
        {
            UsbDeviceDescriptors = new TelleNoUsbDeviceDescriptors();
            UserRoles = new List<UserRole>();
            LastLoggedRole = DefaultUser;
            PrinterName = Printers.EDGE.ToString();
            CommInterface = "USB";
            // The chained assignment sets each of these to empty rather than leaving it null, so
            // code reading them needs no null check.
            CommandText = FileNameText = FirmwareFileNameText = IPAddress = LptPort = string.Empty;
            SerialComPort = PvSerialComPort = PvPrinterName = LastSelectedEndpointText = string.Empty;
            PvSampleFirmwareEdge = PvSampleFirmwareEdgePlus = PvSampleFirmwareE950 = string.Empty;
            SerialBaudRate = 19200;
            SerialDataBits = 8;
            SerialParity = "None";
            SerialStopBits = "One";
            SerialFlowControl = "None";
            // The main and print validation ids start out equal but are stored separately, so
            // editing one does not change the other.
            EdgePid = PvEdgePid = "0961";
            EdgePlusPid = PvEdgePlusPid = "1051";
            M950Pid = PvM950Pid = "6001";
            TR80Pid = "8881";
            M9000V1Pid = M9000V2Pid = M9000V3Pid = "9000";
            BohaWsT2Pid = "9900";
            UsbPdPid = "9909";
            E880Pid = E8850Pid = UltraPid = XlDockingPid = "0000";
            PvSerialBaudRate = 9600;
            PvShowPrinterModel = true;
            PvStatusPollIntervalMs = 1000;
            TbarBaudValue = 4;
        }

        /// <summary>
        /// Creates the folders, loads the settings file (or writes one with the defaults) and
        /// hands the settings to the workstation.
        /// </summary>
        public static void Initialize()
        {
            // Also creates the config folder above it, and does nothing when both already exist.
            Directory.CreateDirectory(TelleNoDirectories.SettingsPath);
            ConfigurationTelleNo config = DataContractSerializerUtil.LoadXml<ConfigurationTelleNo>(SettingsFile);
            // A null result leads to a default object being saved at once, so the next start finds
            // a file to load.
            if (config == null)
            {
                config = new ConfigurationTelleNo();
                config.Save();
            }
            // ConfigAppForm reads WorkstationTelleNo.Instance.Config when it is constructed, so
            // this must run before that form is created.
            WorkstationTelleNo.Instance.Config = config;
        }

        public void Save()
        {
            // Writes every data member, including values the settings form has just set through
            // reflection.
            DataContractSerializerUtil.SaveXml(this, SettingsFile);
        }
    }
}
