/*
 * Modal dialog that collects a user ID and password and closes with OK or Cancel, exposing them
 * through UserName and Password. Login trims both fields, keeps the dialog open while the ID is
 * empty, and then sets OK; Cancel empties both values and clears the boxes.
 */
using System;
using System.Windows.Forms;
using DalriZo.Configuration;

namespace DalriZo.Forms
{
    public partial class UserLoginForm : Form
    {
        public string UserName { get; private set; }
        public string Password { get; private set; }

        public UserLoginForm()
        {
            InitializeComponent();

            AcceptButton = LoginButton;

            UserLoginPasswordTextBox.UseSystemPasswordChar = true;

            // Sets the tab order here, overriding the indexes given in the designer.
            UserLoginIdTextBox.TabIndex = 0;
            UserLoginPasswordTextBox.TabIndex = 1;
            LoginButton.TabIndex = 2;

            // Cancel is wired here rather than in the designer.
            CancelLoginButton.Click += CancelLoginButton_Click;
        }

        private void UserLoginForm_Load(object sender, EventArgs e)
        {
            LoginTipLabel.Text = "Tip: You only need to log in once," + Environment.NewLine +
                                 "       unless you change your role.";

            // focus first field
            UserLoginIdTextBox.Focus();
        }

        private void LoginButton_Click(object sender, EventArgs e)
        {
            // Trimming makes an ID of only spaces count as empty, and "  abc " is stored as "abc".
            string enteredUser = (UserLoginIdTextBox.Text ?? string.Empty).Trim();
            string enteredPass = (UserLoginPasswordTextBox.Text ?? string.Empty).Trim();

            if (string.IsNullOrEmpty(enteredUser))
            {
                MessageBox.Show(this, "Please enter your User Login ID.", "Missing User ID",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                UserLoginIdTextBox.Focus();
                return;
            }

            // password is allowed to be blank → falls back to the default user value
            if (string.IsNullOrEmpty(enteredPass))
            {
                enteredPass = ConfigurationTelleNo.DefaultUser;
            }

            UserName = enteredUser;
            Password = enteredPass;

            // On a modal form, setting DialogResult ends ShowDialog with this value.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelLoginButton_Click(object sender, EventArgs e)
        {
            // Explicitly treat as "no login provided"
            UserName = string.Empty;
            // After Cancel these are empty strings, not null.
            Password = string.Empty;

            // Clear fields so it looks fresh next time
            UserLoginIdTextBox.Clear();
            UserLoginPasswordTextBox.Clear();

            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
