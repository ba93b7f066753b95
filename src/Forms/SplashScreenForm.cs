using System;
using System.Drawing;
using System.Windows.Forms;
using DalriZo.Configuration;
using System.IO;
using DalriZo.Utilities;

namespace DalriZo.Forms
{
    public partial class SplashScreenForm : Form
    {
        public string UserEnteredUserName { get; private set; }
        public string UserEnteredPassword { get; private set; }
        private readonly string _initialFirmwareFile;
        /// <summary>
        /// initialFirmwareFile may be null; it is only passed on to MainForm.
        /// </summary>
        public SplashScreenForm(string initialFirmwareFile = null)
        {
            InitializeComponent();
            InitializeSplashScreen();
            DoubleBuffered = true;
            _initialFirmwareFile = initialFirmwareFile;
        }

        private void InitializeSplashScreen()
        {
            // Tick is subscribed here, not in the designer, so this must run only once per
            // instance; a second subscription would open the main form twice per tick.
            SplashTimer.Enabled = true;
            SplashTimer.Interval = 3000; // 3 seconds
            SplashTimer.Tick += SplashTimer_Tick;
            SplashTimer.Start();

            // Default fallback
            UserEnteredUserName = ConfigurationTelleNo.DefaultUser;

            //
            // Developer shortcut: Ctrl + Shift + L (handler wired in InitializeComponent)
            //
            this.KeyPreview = true;
        }

        private void SplashScreenForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.Shift && e.KeyCode == Keys.L)
            {
                // Stop auto-timer so we don't also auto-continue
                ShowLoginDialog();
            }
        }


        private void SplashScreen_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stop first: the main form's ShowDialog keeps pumping messages, so a running timer would
        /// tick again every 3 seconds and open another main form.
        /// </summary>
        private void SplashTimer_Tick(object sender, EventArgs e)
        {
            SplashTimer.Stop();
            OpenMainForm();
        }

        /// <summary>
        /// OK and Cancel both continue to the main form. On Cancel the user name stays at
        /// ConfigurationTelleNo.DefaultUser and the password stays null, because the login form's
        /// values are only read on OK.
        /// </summary>
        private void ShowLoginDialog()
        {
            // Stop the auto-timer so we don't double-open if tick already fired
            SplashTimer.Stop();

            // Show login dialog
            UserLoginForm loginForm = new UserLoginForm();
            DialogResult loginResult = loginForm.ShowDialog();
            // Its UserName and Password stay readable once the closed dialog is released.
            loginForm.Dispose();

            if (loginResult == DialogResult.OK)
            {
                // Valid login
                UserEnteredUserName = loginForm.UserName;
                UserEnteredPassword = loginForm.Password;

                SplashTimer.Stop();
                OpenMainForm();
            }
            else if (loginResult == DialogResult.Cancel)
            {
                // They hit Cancel (but not destructive because user clicked Cancel on purpose).
                SplashTimer.Stop();
                OpenMainForm();
            }
            else
            {
                // If loginResult is something else (e.g. None), restart timer so we don't hang
                SplashTimer.Start();
            }
        }

        /// <summary>
        /// This blocks until the main form closes; the splash stays hidden meanwhile and closes
        /// afterwards.
        /// </summary>
        private void OpenMainForm()
        {
            MainForm mainForm = new MainForm(UserEnteredUserName, UserEnteredPassword, _initialFirmwareFile);
            Hide();
            mainForm.ShowDialog();
            Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawVersionOverlay(e.Graphics);
        }

        /// <summary>
        /// This runs on every paint, so the version file is read again each time. With appVersion
        /// "2.1" and a blank rbacVersion, the text is "v2.1    |    v—". Any read error falls back
        /// to ProductVersion.
        /// </summary>
        private void DrawVersionOverlay(Graphics g)
        {
            if (g == null) return;

            string paintVersionFilePath = Path.Combine(@"C:\Dorlenix\Test Tool\Config", "VersionFile.txt");

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            string versionText;

            try
            {
                VersionFileData vdata = VersionFileHandler.ReadVersionFileData(paintVersionFilePath);

                // Prefer what's inside VersionFile.txt
                string appVersion = !string.IsNullOrWhiteSpace(vdata.appVersion)
                    ? vdata.appVersion
                    : Application.ProductVersion;

                string rbacVersion = !string.IsNullOrWhiteSpace(vdata.rbacVersion)
                    ? vdata.rbacVersion
                    : "—";

                versionText = "v" + appVersion + "    |    v" + rbacVersion;
            }
            catch
            {
                // Fallback if file missing/corrupt
                versionText = "DorleNix Tool v" + Application.ProductVersion;
            }

            using (Font watermarkFont = new Font("Segoe UI", 6.5f, FontStyle.Bold, GraphicsUnit.Point))
            {
                SizeF size = g.MeasureString(versionText, watermarkFont);

                float x = 38f;
                // The text sits 40 pixels above the bottom edge. With the 422-pixel client height
                // and 12-pixel text, y = 422 - 40 - 12 = 370.
                float y = ClientSize.Height - 40 - size.Height;

                using (SolidBrush watermarkBrush = new SolidBrush(Color.FromArgb(88, 104, 121)))
                {
                    g.DrawString(versionText, watermarkFont, watermarkBrush, x, y);
                }
            }
        }
    }
}
