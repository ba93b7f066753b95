using DalriZo.Configuration;

namespace DalriZo.Workstation
{
    /// <summary>
    /// The one workstation this program runs on; holds the settings ConfigurationTelleNo.Initialize
    /// loaded.
    /// </summary>
    public class WorkstationTelleNo
    {
        public static WorkstationTelleNo Instance { get; } = new WorkstationTelleNo();

        public ConfigurationTelleNo Config { get; set; }
    }
}
