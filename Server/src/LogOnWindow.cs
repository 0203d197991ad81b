/*
 * Shows the logging server's log-on dialog and checks the typed credentials against the
 * LoggingServer user in the security store. The user name must match, and the hash of the typed
 * password must equal the stored hash, before the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	/// <summary>
	/// Log on window for the logging server.
	/// </summary>
	public class LogOnWindow : LogOnBaseWindow
	{
		/// <summary>
		/// Resource key for the failure message text, looked up through
		/// ServerApplication.GetResourceString.
		/// </summary>
		const string INVALID_USERNAME_PASSWORD = "InvalidUsernamePassword";

		private System.ComponentModel.IContainer components;

		public LogOnWindow()
		{
			InitializeComponent();

			this.StartPosition = FormStartPosition.CenterScreen;

			// Puts the product name in front of the caption already set by the base window or the
			// designer.
			this.Text = string.Format("{0} {1}", Application.ProductName, this.Text);
		}

		private void ok_Click(object sender, System.EventArgs e)
		{
			string loggingAppUserName = base.UserName;

			string loggingAppPassword = base.Password;

			bool userVerified = false;

			// The password is hashed only after the user name matches, so a mismatch in either one
			// leaves userVerified false.
			if (loggingAppUserName.Equals(LoggingApplicationDatabase.getInstance().getSecurity().GetUserName(UserType.LoggingServer)))
			{
				string passwordHash = LoggingApplicationDatabase.getInstance().getSecurity().HashPassword(UserType.LoggingServer, loggingAppPassword);
				if (passwordHash.Equals(LoggingApplicationDatabase.getInstance().getSecurity().GetPasswordHash(UserType.LoggingServer)))
				{
					userVerified = true;
					this.DialogResult = DialogResult.OK;
				}

			}
			if (!userVerified)
			{
				// None overrides any result set by the button click, so the modal dialog stays
				// open for another try after the error box is closed.
				this.DialogResult = DialogResult.None;
				MessageBox.Show(this, ServerApplication.getInstance().GetResourceString(INVALID_USERNAME_PASSWORD), Application.ProductName + " Log On Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);

			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ok
			// 
			this.ok.Click +=new EventHandler(ok_Click); 
			// 
			// LogOnWindow
			// 
			this.ClientSize = new System.Drawing.Size(258, 107);
			this.Name = "LogOnWindow";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}

}
