namespace DalriZo.Forms
{
    partial class RoleManagerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.RoleNameTextBox = new System.Windows.Forms.TextBox();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.NewRoleGroupBox = new System.Windows.Forms.GroupBox();
            this.AddRoleButton = new System.Windows.Forms.Button();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.RoleNameLabel = new System.Windows.Forms.Label();
            this.RolesListView = new System.Windows.Forms.ListView();
            this.RoleColumnHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.PasswordColumnHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.RemoveRoleGroupBox = new System.Windows.Forms.GroupBox();
            this.RemoveRoleButton = new System.Windows.Forms.Button();
            this.RemoveRoleNameLabel = new System.Windows.Forms.Label();
            this.RemoveRoleTextBox = new System.Windows.Forms.TextBox();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.AdminPanel = new System.Windows.Forms.Panel();
            this.ActiveRolesGroupBox = new System.Windows.Forms.GroupBox();
            this.NewRoleGroupBox.SuspendLayout();
            this.RemoveRoleGroupBox.SuspendLayout();
            this.AdminPanel.SuspendLayout();
            this.ActiveRolesGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // RoleNameTextBox
            // 
            this.RoleNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.RoleNameTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.RoleNameTextBox.Location = new System.Drawing.Point(171, 43);
            this.RoleNameTextBox.Name = "RoleNameTextBox";
            this.RoleNameTextBox.Size = new System.Drawing.Size(259, 30);
            this.RoleNameTextBox.TabIndex = 0;
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PasswordTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.PasswordTextBox.Location = new System.Drawing.Point(171, 88);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.Size = new System.Drawing.Size(259, 30);
            this.PasswordTextBox.TabIndex = 1;
            this.PasswordTextBox.UseSystemPasswordChar = true;
            // 
            // NewRoleGroupBox
            // 
            this.NewRoleGroupBox.Controls.Add(this.AddRoleButton);
            this.NewRoleGroupBox.Controls.Add(this.PasswordLabel);
            this.NewRoleGroupBox.Controls.Add(this.RoleNameLabel);
            this.NewRoleGroupBox.Controls.Add(this.RoleNameTextBox);
            this.NewRoleGroupBox.Controls.Add(this.PasswordTextBox);
            this.NewRoleGroupBox.Location = new System.Drawing.Point(22, 21);
            this.NewRoleGroupBox.Name = "NewRoleGroupBox";
            this.NewRoleGroupBox.Size = new System.Drawing.Size(468, 212);
            this.NewRoleGroupBox.TabIndex = 2;
            this.NewRoleGroupBox.TabStop = false;
            this.NewRoleGroupBox.Text = "Add Role";
            // 
            // AddRoleButton
            // 
            this.AddRoleButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.AddRoleButton.Location = new System.Drawing.Point(171, 139);
            this.AddRoleButton.Name = "AddRoleButton";
            this.AddRoleButton.Size = new System.Drawing.Size(163, 43);
            this.AddRoleButton.TabIndex = 4;
            this.AddRoleButton.Text = "Add Role";
            this.AddRoleButton.UseVisualStyleBackColor = true;
            this.AddRoleButton.Click += new System.EventHandler(this.AddRoleButton_Click);
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.PasswordLabel.Location = new System.Drawing.Point(45, 91);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(109, 25);
            this.PasswordLabel.TabIndex = 3;
            this.PasswordLabel.Text = "Password :";
            // 
            // RoleNameLabel
            // 
            this.RoleNameLabel.AutoSize = true;
            this.RoleNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.RoleNameLabel.Location = new System.Drawing.Point(36, 45);
            this.RoleNameLabel.Name = "RoleNameLabel";
            this.RoleNameLabel.Size = new System.Drawing.Size(119, 25);
            this.RoleNameLabel.TabIndex = 2;
            this.RoleNameLabel.Text = "Role Name :";
            // 
            // RolesListView
            // 
            this.RolesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.RolesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.RoleColumnHeader,
            this.PasswordColumnHeader});
            this.RolesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RolesListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.RolesListView.HideSelection = false;
            this.RolesListView.Location = new System.Drawing.Point(3, 20);
            this.RolesListView.Name = "RolesListView";
            this.RolesListView.Size = new System.Drawing.Size(522, 178);
            this.RolesListView.TabIndex = 3;
            this.RolesListView.UseCompatibleStateImageBehavior = false;
            this.RolesListView.View = System.Windows.Forms.View.Details;
            this.RolesListView.SelectedIndexChanged += new System.EventHandler(this.RolesListView_SelectedIndexChanged);
            // 
            // RoleColumnHeader
            // 
            this.RoleColumnHeader.Text = "Role Name";
            this.RoleColumnHeader.Width = 160;
            // 
            // PasswordColumnHeader
            // 
            this.PasswordColumnHeader.Text = "Password";
            this.PasswordColumnHeader.Width = 160;
            // 
            // RemoveRoleGroupBox
            // 
            this.RemoveRoleGroupBox.Controls.Add(this.RemoveRoleButton);
            this.RemoveRoleGroupBox.Controls.Add(this.RemoveRoleNameLabel);
            this.RemoveRoleGroupBox.Controls.Add(this.RemoveRoleTextBox);
            this.RemoveRoleGroupBox.Location = new System.Drawing.Point(22, 254);
            this.RemoveRoleGroupBox.Name = "RemoveRoleGroupBox";
            this.RemoveRoleGroupBox.Size = new System.Drawing.Size(468, 173);
            this.RemoveRoleGroupBox.TabIndex = 5;
            this.RemoveRoleGroupBox.TabStop = false;
            this.RemoveRoleGroupBox.Text = "Remove Role";
            // 
            // RemoveRoleButton
            // 
            this.RemoveRoleButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.RemoveRoleButton.Location = new System.Drawing.Point(171, 95);
            this.RemoveRoleButton.Name = "RemoveRoleButton";
            this.RemoveRoleButton.Size = new System.Drawing.Size(163, 43);
            this.RemoveRoleButton.TabIndex = 4;
            this.RemoveRoleButton.Text = "Remove Role";
            this.RemoveRoleButton.UseVisualStyleBackColor = true;
            this.RemoveRoleButton.Click += new System.EventHandler(this.RemoveRoleButton_Click);
            // 
            // RemoveRoleNameLabel
            // 
            this.RemoveRoleNameLabel.AutoSize = true;
            this.RemoveRoleNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.RemoveRoleNameLabel.Location = new System.Drawing.Point(36, 45);
            this.RemoveRoleNameLabel.Name = "RemoveRoleNameLabel";
            this.RemoveRoleNameLabel.Size = new System.Drawing.Size(119, 25);
            this.RemoveRoleNameLabel.TabIndex = 2;
            this.RemoveRoleNameLabel.Text = "Role Name :";
            // 
            // RemoveRoleTextBox
            // 
            this.RemoveRoleTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.RemoveRoleTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.RemoveRoleTextBox.Location = new System.Drawing.Point(171, 43);
            this.RemoveRoleTextBox.Name = "RemoveRoleTextBox";
            this.RemoveRoleTextBox.Size = new System.Drawing.Size(259, 30);
            this.RemoveRoleTextBox.TabIndex = 0;
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.CancelBtn.Location = new System.Drawing.Point(807, 272);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(110, 43);
            this.CancelBtn.TabIndex = 7;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.OkButton.Location = new System.Drawing.Point(933, 272);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(110, 43);
            this.OkButton.TabIndex = 8;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // AdminPanel
            // 
            this.AdminPanel.Controls.Add(this.ActiveRolesGroupBox);
            this.AdminPanel.Controls.Add(this.RemoveRoleGroupBox);
            this.AdminPanel.Controls.Add(this.OkButton);
            this.AdminPanel.Controls.Add(this.NewRoleGroupBox);
            this.AdminPanel.Controls.Add(this.CancelBtn);
            this.AdminPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AdminPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.AdminPanel.Location = new System.Drawing.Point(0, 0);
            this.AdminPanel.Name = "AdminPanel";
            this.AdminPanel.Size = new System.Drawing.Size(1073, 474);
            this.AdminPanel.TabIndex = 9;
            // 
            // ActiveRolesGroupBox
            // 
            this.ActiveRolesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ActiveRolesGroupBox.Controls.Add(this.RolesListView);
            this.ActiveRolesGroupBox.Location = new System.Drawing.Point(515, 32);
            this.ActiveRolesGroupBox.Name = "ActiveRolesGroupBox";
            this.ActiveRolesGroupBox.Size = new System.Drawing.Size(528, 201);
            this.ActiveRolesGroupBox.TabIndex = 9;
            this.ActiveRolesGroupBox.TabStop = false;
            this.ActiveRolesGroupBox.Text = "Active Roles";
            // 
            // RoleManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.ClientSize = new System.Drawing.Size(1073, 474);
            this.Controls.Add(this.AdminPanel);
            this.Name = "RoleManagerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Role Manager";
            this.Load += new System.EventHandler(this.RoleManagerForm_Load);
            this.NewRoleGroupBox.ResumeLayout(false);
            this.NewRoleGroupBox.PerformLayout();
            this.RemoveRoleGroupBox.ResumeLayout(false);
            this.RemoveRoleGroupBox.PerformLayout();
            this.AdminPanel.ResumeLayout(false);
            this.ActiveRolesGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        
        private System.Windows.Forms.TextBox RoleNameTextBox;
        private System.Windows.Forms.TextBox PasswordTextBox;
        private System.Windows.Forms.GroupBox NewRoleGroupBox;
        private System.Windows.Forms.Button AddRoleButton;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.Label RoleNameLabel;
        private System.Windows.Forms.ListView RolesListView;
        private System.Windows.Forms.GroupBox RemoveRoleGroupBox;
        private System.Windows.Forms.Button RemoveRoleButton;
        private System.Windows.Forms.Label RemoveRoleNameLabel;
        private System.Windows.Forms.TextBox RemoveRoleTextBox;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.ColumnHeader RoleColumnHeader;
        private System.Windows.Forms.ColumnHeader PasswordColumnHeader;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Panel AdminPanel;
        private System.Windows.Forms.GroupBox ActiveRolesGroupBox;
    }
}
