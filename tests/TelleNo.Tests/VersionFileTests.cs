/*
 * Checks the version file handler both ways: one test writes values to a new temp path and reads
 * them back, and the other reads a path that does not exist.
 */
using System.IO;
using DalriZo.Utilities;
using Xunit;

namespace TelleNo.Tests
{
    public class VersionFileTests
    {
        [Fact]
        public void WrittenVersionFileReadsBackItsValues()
        {
            // The random folder name is not created first, so this test also relies on the write
            // to create it.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "VersionFile.txt");

            VersionFileHandler.WriteVersionFile(file, "2.1", "1.4", "TelleNo tool", "RBAC");
            VersionFileData data = VersionFileHandler.ReadVersionFileData(file);

            Assert.Equal("2.1", data.appVersion);
            Assert.Equal("1.4", data.rbacVersion);
            Assert.Equal("TelleNo tool", data.appDescription);
            Assert.Equal("RBAC", data.rbacDescription);
            // No build configuration is passed to the write, so the handler must fill it in
            // itself.
            Assert.False(string.IsNullOrEmpty(data.buildConfig));
            // The first stored line must differ from a plain key=value line for the version.
            Assert.NotEqual("AppVersion=2.1", File.ReadAllLines(file)[0]);
        }

        [Fact]
        public void MissingVersionFileGivesBlankData()
        {
            VersionFileData data = VersionFileHandler.ReadVersionFileData(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

            // A missing file gives data with unset fields rather than an exception.
            Assert.Null(data.appVersion);
            Assert.Null(data.buildConfig);
        }
    }
}
