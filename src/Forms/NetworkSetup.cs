using System.Net;
using DalriZo.Workstation;

namespace DalriZo
{
    /// <summary>
    /// Network settings of the Port menu: the printer's IP address, opening on the one in use
    /// (MainForm.IPAddrText, or the saved one while that is empty). OK takes only an address that
    /// parses and stores it in MainForm.IPAddrText.
    /// </summary>
    public class NetworkSetup : OneValueDialog
    {
        public NetworkSetup()
            : base("Network Setup", "IP address", "IpAddressTextBox",
                string.IsNullOrEmpty(MainForm.IPAddrText) ? WorkstationTelleNo.Instance.Config.IPAddress : MainForm.IPAddrText)
        {
        }

        protected override string Accept(string text)
        {
            if (!IPAddress.TryParse(text, out IPAddress address))
            {
                return "Enter a valid IP address.";
            }
            // The parsed form is stored, so the address shown is the one the link connects to.
            MainForm.IPAddrText = address.ToString();
            return null;
        }
    }
}
