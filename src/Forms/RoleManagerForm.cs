/*
 * Shows, adds and removes the user roles held in the workstation's configuration. The form takes
 * the config at construction, and every add or remove acts directly on its UserRoles list, after
 * which LoadUserRoles rebuilds the list view from that list. A removal saves the configuration at
 * once, while an addition is saved only when OK is pressed or a later removal saves. Cancel only
 * closes with a Cancel result, and the list keeps any changes already made.
 */
using DalriZo.Configuration;
using DalriZo.Manufacturing;
using DalriZo.Security;
using DalriZo.Workstation;
using System;
using System.Linq;
using System.Windows.Forms;

namespace DalriZo.Forms
{
    public partial class RoleManagerForm : Form
    {
        private ConfigurationTelleNo Config { get; }

        public RoleManagerForm()
        {
            this.InitializeComponent();
            this.Config = WorkstationTelleNo.Instance.Config;
        }

        private void RoleManagerForm_Load(object sender, EventArgs e)
        {
            this.LoadUserRoles();
        }

        private void LoadUserRoles()
        {
            // Clearing first keeps rows from doubling up, since this runs again after every add
            // and remove.
            this.RolesListView.Items.Clear();
            // Populate RolesListView with configured user roles
            foreach (UserRole userRole in this.Config.UserRoles)
            {
                ListViewItem item = new ListViewItem(userRole.RoleName);

                // A null or empty password gets a blank cell, and any other password gets the same
                // eight-asterisk mask, so the mask length says nothing about the real password.
                string passwordMask = string.IsNullOrEmpty(userRole.Password) ? string.Empty : "********";
                item.SubItems.Add(passwordMask);
                this.RolesListView.Items.Add(item);
            }
        }

        private void CreateNewUserRole(string roleName, string password)
        {
            UserRole userRole = new UserRole(roleName, password);
            this.Config.UserRoles.Add(userRole);
        }

        private void AddRoleButton_Click(object sender, EventArgs e)
        {
            string roleName = this.RoleNameTextBox.Text;
            string password = this.PasswordTextBox.Text;

            // Both fields must be non-empty, or the click does nothing and shows no message.
            if (!string.IsNullOrEmpty(roleName) && !string.IsNullOrEmpty(password))
            {
                // The new role is not saved here; it reaches storage only through a later
                // Config.Save.
                this.CreateNewUserRole(roleName, password);
                this.LoadUserRoles();
            }
        }

        private void RemoveRoleButton_Click(object sender, EventArgs e)
        {
            string roleName = this.RemoveRoleTextBox.Text;

            if (!string.IsNullOrEmpty(roleName))
            {
                this.RemoveUserRole(roleName);
            }

            // Runs even when the box is empty, so every click refreshes the list.
            this.LoadUserRoles();
        }

        private void RemoveUserRole(string roleName)
        {
            // Matching is exact and case-sensitive, and only the first role with that name is
            // removed.
            UserRole roleToRemove = this.Config.UserRoles.FirstOrDefault(role => role.RoleName == roleName);

            if (roleToRemove != null)
            {
                this.Config.UserRoles.Remove(roleToRemove);
                // Saving here also writes any roles added earlier while the form was open.
                this.Config.Save();

                // Find the ListViewItem corresponding to the role name
                foreach (ListViewItem item in this.RolesListView.Items)
                {
                    if (item.Text == roleName)
                    {
                        this.RolesListView.Items.Remove(item);
                        break;
                    }
                }

                // Clear the role name textbox
                this.RemoveRoleTextBox.Text = string.Empty;

                MessageBox.Show($"Role '{roleName}' removed successfully.", "Role Removed", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show($"Role '{roleName}' not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void RolesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.RolesListView.SelectedItems.Count > 0)
            {
                // Only the first selected row is used; its name goes into the remove box, ready
                // for Remove Role.
                string strSelected = this.RolesListView.SelectedItems[0].Text;
                this.RemoveRoleTextBox.Text = strSelected;
            }

        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Nothing is saved or reverted here.
            this.DialogResult = DialogResult.Cancel;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // If Save throws, the next line is never reached and the form stays open.
            this.Config.Save();
            this.DialogResult = DialogResult.OK;
        }
    }
}
