namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    partial class UserNamePasswordWindow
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserNamePasswordWindow));
            this.userNameDescription = new System.Windows.Forms.Label();
            this.passwordDescription = new System.Windows.Forms.Label();
            this.verifyPasswordDescription = new System.Windows.Forms.Label();
            this.userName = new System.Windows.Forms.TextBox();
            this.password = new System.Windows.Forms.TextBox();
            this.verifyPassword = new System.Windows.Forms.TextBox();
            this.OK = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // userNameDescription
            // 
            this.userNameDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.userNameDescription, "userNameDescription");
            this.userNameDescription.Name = "userNameDescription";
            // 
            // passwordDescription
            // 
            this.passwordDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.passwordDescription, "passwordDescription");
            this.passwordDescription.Name = "passwordDescription";
            // 
            // verifyPasswordDescription
            // 
            this.verifyPasswordDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.verifyPasswordDescription, "verifyPasswordDescription");
            this.verifyPasswordDescription.Name = "verifyPasswordDescription";
            // 
            // userName
            // 
            resources.ApplyResources(this.userName, "userName");
            this.userName.Name = "userName";
            this.userName.TextChanged += new System.EventHandler(this.userName_TextChanged);
            // 
            // password
            // 
            resources.ApplyResources(this.password, "password");
            this.password.Name = "password";
            this.password.TextChanged += new System.EventHandler(this.password_TextChanged);
            // 
            // verifyPassword
            // 
            resources.ApplyResources(this.verifyPassword, "verifyPassword");
            this.verifyPassword.Name = "verifyPassword";
            this.verifyPassword.TextChanged += new System.EventHandler(this.verifyPassword_TextChanged);
            // 
            // OK
            // 
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.OK, "OK");
            this.OK.Name = "OK";
            this.OK.UseVisualStyleBackColor = true;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancel, "cancel");
            this.cancel.Name = "cancel";
            this.cancel.UseVisualStyleBackColor = true;
            // 
            // UserNamePasswordWindow
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.verifyPassword);
            this.Controls.Add(this.password);
            this.Controls.Add(this.userName);
            this.Controls.Add(this.verifyPasswordDescription);
            this.Controls.Add(this.passwordDescription);
            this.Controls.Add(this.userNameDescription);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserNamePasswordWindow";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label userNameDescription;
        private System.Windows.Forms.Label passwordDescription;
        private System.Windows.Forms.Label verifyPasswordDescription;
        private System.Windows.Forms.TextBox userName;
        private System.Windows.Forms.TextBox password;
        private System.Windows.Forms.TextBox verifyPassword;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Button cancel;
    }
}
