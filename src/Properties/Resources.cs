using System.Drawing;
using System.Resources;

namespace DalriZo.Properties
{
    /// <summary>
    /// The application's icons, read from Resources.resx (blank placeholders).
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("DalriZo.Properties.Resources", typeof(Resources).Assembly);

        internal static Icon dorlenix_main_printer_fw_download => (Icon)ResourceManager.GetObject(nameof(dorlenix_main_printer_fw_download));

        internal static Icon transact_main_printer_fw_download => (Icon)ResourceManager.GetObject(nameof(transact_main_printer_fw_download));
    }
}
