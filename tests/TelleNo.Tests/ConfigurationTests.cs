using System.IO;
using DalriZo.Configuration;
using DalriZo.Security;
using DalriZo.Utilities;
using DalriZo.Workstation;
using Xunit;

namespace TelleNo.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void SavedSettingsLoadAgainWithTheirValues()
        {
            ServiceManager.Initialize();
            ConfigurationTelleNo.Initialize();
            var config = WorkstationTelleNo.Instance.Config;
            config.IPAddress = "127.0.0.1";
            config.SerialBaudRate = 115200;
            config.UserRoles.Add(new UserRole("Engineering", "secret"));
            config.Save();

            ConfigurationTelleNo.Initialize();
            var loaded = WorkstationTelleNo.Instance.Config;

            Assert.NotSame(config, loaded);
            Assert.Equal("127.0.0.1", loaded.IPAddress);
            Assert.Equal(115200u, loaded.SerialBaudRate);
            Assert.Contains(loaded.UserRoles, r => r.RoleName == "Engineering" && r.Password == "secret");
            File.Delete(ConfigurationTelleNo.SettingsFile);
        }

        [Fact]
        public void SettingsFileLackingMembersLoadsWithDefaults()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<ConfigurationTelleNo xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><LptPort>/dev/lp0</LptPort></ConfigurationTelleNo>");

            var loaded = DataContractSerializerUtil.LoadXml<ConfigurationTelleNo>(file);

            Assert.Equal("/dev/lp0", loaded.LptPort);
            Assert.Equal("USB", loaded.CommInterface);
            Assert.Equal("0961", loaded.EdgePid);
            Assert.Equal(ConfigurationTelleNo.DefaultUser, loaded.LastLoggedRole);
            Assert.NotNull(loaded.UserRoles);
            Assert.NotNull(loaded.UsbDeviceDescriptors);
            Assert.Equal(string.Empty, loaded.CommandText);
            File.Delete(file);
        }
    }
}
