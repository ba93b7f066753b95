namespace DalriZo.Forms
{
    partial class UserLoginForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label UserIdLabel;
        private System.Windows.Forms.TextBox UserLoginPasswordTextBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button LoginButton;
        private System.Windows.Forms.TextBox UserLoginIdTextBox;
        private System.Windows.Forms.Label UserPasswordLabel;
        private System.Windows.Forms.Button CancelLoginButton;
        private System.Windows.Forms.Label LoginTipLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.UserIdLabel = new System.Windows.Forms.Label();
            this.UserLoginPasswordTextBox = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.CancelLoginButton = new System.Windows.Forms.Button();
            this.UserPasswordLabel = new System.Windows.Forms.Label();
            this.UserLoginIdTextBox = new System.Windows.Forms.TextBox();
            this.LoginButton = new System.Windows.Forms.Button();
            this.LoginTipLabel = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // UserIdLabel
            // 
            this.UserIdLabel.AutoSize = true;
            this.UserIdLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UserIdLabel.Location = new System.Drawing.Point(52, 43);
            this.UserIdLabel.Name = "UserIdLabel";
            this.UserIdLabel.Size = new System.Drawing.Size(115, 20);
            this.UserIdLabel.TabIndex = 0;
            this.UserIdLabel.Text = "User Login ID :";
            // 
            // UserLoginPasswordTextBox
            // 
            this.UserLoginPasswordTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.UserLoginPasswordTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UserLoginPasswordTextBox.Location = new System.Drawing.Point(195, 85);
            this.UserLoginPasswordTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.UserLoginPasswordTextBox.Name = "UserLoginPasswordTextBox";
            this.UserLoginPasswordTextBox.PasswordChar = '*';
            this.UserLoginPasswordTextBox.Size = new System.Drawing.Size(167, 26);
            this.UserLoginPasswordTextBox.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.LoginTipLabel);
            this.groupBox1.Controls.Add(this.CancelLoginButton);
            this.groupBox1.Controls.Add(this.UserPasswordLabel);
            this.groupBox1.Controls.Add(this.UserLoginIdTextBox);
            this.groupBox1.Controls.Add(this.LoginButton);
            this.groupBox1.Controls.Add(this.UserIdLabel);
            this.groupBox1.Controls.Add(this.UserLoginPasswordTextBox);
            this.groupBox1.Location = new System.Drawing.Point(10, 9);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox1.Size = new System.Drawing.Size(548, 180);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Role Based Access Control";
            // 
            // CancelLoginButton
            // 
            this.CancelLoginButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CancelLoginButton.Location = new System.Drawing.Point(400, 81);
            this.CancelLoginButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.CancelLoginButton.Name = "CancelLoginButton";
            this.CancelLoginButton.Size = new System.Drawing.Size(86, 32);
            this.CancelLoginButton.TabIndex = 9;
            this.CancelLoginButton.Text = "Cancel";
            this.CancelLoginButton.UseVisualStyleBackColor = true;
            // 
            // UserPasswordLabel
            // 
            this.UserPasswordLabel.AutoSize = true;
            this.UserPasswordLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UserPasswordLabel.Location = new System.Drawing.Point(81, 87);
            this.UserPasswordLabel.Name = "UserPasswordLabel";
            this.UserPasswordLabel.Size = new System.Drawing.Size(86, 20);
            this.UserPasswordLabel.TabIndex = 8;
            this.UserPasswordLabel.Text = "Password :";
            // 
            // UserLoginIdTextBox
            // 
            this.UserLoginIdTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.UserLoginIdTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UserLoginIdTextBox.Location = new System.Drawing.Point(195, 41);
            this.UserLoginIdTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.UserLoginIdTextBox.Name = "UserLoginIdTextBox";
            this.UserLoginIdTextBox.PasswordChar = '*';
            this.UserLoginIdTextBox.Size = new System.Drawing.Size(167, 26);
            this.UserLoginIdTextBox.TabIndex = 7;
            // 
            // LoginButton
            // 
            this.LoginButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LoginButton.Location = new System.Drawing.Point(400, 40);
            this.LoginButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Size = new System.Drawing.Size(86, 32);
            this.LoginButton.TabIndex = 6;
            this.LoginButton.Text = "Login";
            this.LoginButton.UseVisualStyleBackColor = true;
            this.LoginButton.Click += new System.EventHandler(this.LoginButton_Click);
            // 
            // LoginTipLabel
            // 
            this.LoginTipLabel.AutoSize = true;
            this.LoginTipLabel.Location = new System.Drawing.Point(195, 135);
            this.LoginTipLabel.Name = "LoginTipLabel";
            this.LoginTipLabel.Size = new System.Drawing.Size(38, 12);
            this.LoginTipLabel.TabIndex = 10;
            this.LoginTipLabel.Text = "label1";
            // 
            // UserLoginForm
            // 
            this.AcceptButton = this.LoginButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(570, 199);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserLoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "User Login";
            this.Load += new System.EventHandler(this.UserLoginForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
