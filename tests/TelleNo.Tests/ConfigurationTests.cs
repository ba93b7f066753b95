/*
 * Loads a settings file holding only LptPort through DataContractSerializerUtil and checks that
 * every other member checked comes back with its default or a non-null empty value, not null.
 */
using System.IO;
using DalriZo.Configuration;
using DalriZo.Utilities;
using Xunit;

namespace TelleNo.Tests
{
    public class ConfigurationTests
    {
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
