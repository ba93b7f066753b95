using DalriZo.Workstation;

namespace DalriZo
{
    /// <summary>
    /// Parallel port settings of the Port menu: the port's name (LPT1 on Windows, a device path
    /// such as /dev/lp0 elsewhere), opening on the one in use (MainForm.LPTPortName, or the saved
    /// one while that is empty). OK stores it in MainForm.LPTPortName.
    /// </summary>
    public class LPT_Setup : OneValueDialog
    {
        public LPT_Setup()
            : base("LPT Setup", "Port name", "LptPortTextBox",
                string.IsNullOrEmpty(MainForm.LPTPortName) ? WorkstationTelleNo.Instance.Config.LptPort : MainForm.LPTPortName)
        {
        }

        protected override string Accept(string text)
        {
            if (text.Length == 0)
            {
                return "Enter the parallel port name.";
            }
            MainForm.LPTPortName = text;
            return null;
        }
    }
}
