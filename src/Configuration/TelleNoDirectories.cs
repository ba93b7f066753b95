using System;
using System.IO;
using DalriZo.Utilities;

namespace DalriZo.Configuration
{
    /// <summary>
    /// The folders TelleNo works in, built from the Folders names: Config and Config\Settings
    /// under the executable's (Exec) folder, which also holds TACT.prn/TACT.dmo and "Third Party".
    /// </summary>
    public static class TelleNoDirectories
    {
        public static string InstalledPath => AppDomain.CurrentDomain.BaseDirectory;
        public static string ConfigPath => Path.Combine(InstalledPath, Folders.Config.ToString());
        public static string SettingsPath => Path.Combine(ConfigPath, Folders.Settings.ToString());
        public static string PvImagesPath => Path.Combine(InstalledPath, Folders.PvImages.ToString());
    }
}
