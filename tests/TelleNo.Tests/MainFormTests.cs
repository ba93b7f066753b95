/*
 * Checks how MainForm's constructor turns a role name and password into a window title, a current
 * role and a set of tabs, and how a saved LPT port becomes the link shown at start. The
 * constructor gives each test a settings file rebuilt from defaults, with one Tech role saved.
 * Dispose deletes that file again, so the role, LastLoggedRole and saved link of one test do not
 * carry into the next. MainForm's static LPTPortName is cleared before and after the test that
 * sets it, for the same reason.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalriZo;
using DalriZo.Configuration;
using DalriZo.Security;
using DalriZo.Utilities;
using DalriZo.Workstation;
using Xunit;

namespace TelleNo.Tests
{
    /// <summary>
    /// The main window's constructor reads the saved settings: each test saves a Tech role whose
    /// welcome box was already shown, so only the boxes a test asks for open (Xvfb).
    /// </summary>
    public class MainFormTests : IDisposable
    {
        public MainFormTests()
        {
            ServiceManager.Initialize();
            ConfigurationTelleNo.Initialize();
            // Deleting the file between the two Initialize calls makes the second call start from
            // no saved settings, whatever an earlier run left behind.
            File.Delete(ConfigurationTelleNo.SettingsFile);
            ConfigurationTelleNo.Initialize();
            ConfigurationTelleNo config = WorkstationTelleNo.Instance.Config;
            config.UserRoles.Add(new UserRole("Tech", "tech1"));
            config.LastLoggedRole = "Tech";
            config.WelcomeMessageShown = true;
            config.Save();
        }

        public void Dispose()
        {
            File.Delete(ConfigurationTelleNo.SettingsFile);
        }

        private static string[] TabNames(Form form)
        {
            // Find searches nested controls too. The [0] throws if no control is named
            // MainTabControl, so a renamed tab control fails every tab assertion here.
            return ((TabControl)form.Controls.Find("MainTabControl", true)[0]).TabPages.Cast<TabPage>().Select(t => t.Name).ToArray();
        }

        [Fact]
        public void MatchingNameAndPasswordGetTheRoleItsTitleAndAllTabs()
        {
            using (var form = new MainForm("Tech", "tech1"))
            {
                Assert.Equal("Tech", form.CurrentUserRole.RoleName);
                Assert.Equal("TRANSACT TOOL SET - Tech", form.Text);
                Assert.Contains("RTCPage", TabNames(form));
                Assert.Contains("USBPD", TabNames(form));
            }
        }

        [Fact]
        public void WrongPasswordFallsBackToTheDefaultUserWithoutTheRoleTabs()
        {
            // The invalid-password box and then the welcome box are modal: close each as it opens.
            int boxes = 0;
            // A Windows Forms timer ticks on this thread. The thread is only free while a modal
            // box runs its own message loop inside the constructor, so each tick closes whatever
            // is open and lets the constructor go on.
            var closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    boxes++;
                    box.Close();
                }
            };
            closer.Start();

            using (var form = new MainForm("Tech", "wrong"))
            {
                closer.Dispose();
                // Counting the boxes catches an extra modal prompt, which the timer would
                // otherwise close without notice.
                Assert.Equal(2, boxes);
                Assert.Null(form.CurrentUserRole);
                Assert.Equal("TRANSACT TOOL SET - " + ConfigurationTelleNo.DefaultUser, form.Text);
                Assert.Equal(ConfigurationTelleNo.DefaultUser, WorkstationTelleNo.Instance.Config.LastLoggedRole);
                Assert.Equal(new[] { "TicketPrint", "Downloader", "PrinterConfig", "USBViewPort" }, TabNames(form));
            }
        }

        [Fact]
        public void SavedLptPortIsTheLinkShownAtStart()
        {
            ConfigurationTelleNo config = WorkstationTelleNo.Instance.Config;
            config.CommInterface = "LPTx";
            config.LptPort = "/tmp/lpt-" + Guid.NewGuid().ToString("N");
            config.Save();
            // Cleared so that the port asserted below can only have come from the saved LptPort.
            MainForm.LPTPortName = null;

            var form = new MainForm("Tech", "tech1");
            form.Show();

            Assert.Equal("Parallel Port  " + config.LptPort, form.MainStatusStrip.StatusInterface);
            Assert.Equal(config.LptPort, MainForm.LPTPortName);
            // Closing the main window ends the process (MainForm_FormClosed), so it is only hidden.
            form.Hide();
            MainForm.LPTPortName = null;
        }
    }
}
