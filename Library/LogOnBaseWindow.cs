/*
 * A fixed log on dialog with a user name box and a masked password box. OK has no DialogResult, so
 * clicking it does not close the form: a subclass hooks the protected ok button and sets
 * DialogResult itself, leaving it None to keep the dialog open. Cancel closes with Cancel, and the
 * caller reads UserName and Password afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.Praesideo.LoggingApplication.Library
{
	/// <summary>
	/// Asks for a user name and a password; subclasses check them when OK is clicked.
	/// </summary>
	public class LogOnBaseWindow : Form
	{
		private Label userNameDescription;
		private Label passwordDescription;
		private TextBox userName;
		private TextBox password;
		protected Button ok;
		private Button cancel;

		public LogOnBaseWindow()
		{
			userNameDescription = new Label();
			userNameDescription.Text = "User name:";
			userNameDescription.Location = new Point(12, 15);
			userNameDescription.Size = new Size(80, 20);
			userName = new TextBox();
			userName.Name = "userName";
			userName.Location = new Point(96, 12);
			userName.Size = new Size(150, 20);
			passwordDescription = new Label();
			passwordDescription.Text = "Password:";
			passwordDescription.Location = new Point(12, 43);
			passwordDescription.Size = new Size(80, 20);
			password = new TextBox();
			password.Name = "password";
			// Shows the system's masking character instead of the typed text.
			password.UseSystemPasswordChar = true;
			password.Location = new Point(96, 40);
			password.Size = new Size(150, 20);
			// Protected so subclasses can attach their own Click handler to it.
			ok = new Button();
			ok.Name = "ok";
			ok.Text = "OK";
			ok.Location = new Point(90, 72);
			cancel = new Button();
			cancel.Name = "cancel";
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new Point(171, 72);

			Controls.AddRange(new Control[] { userNameDescription, userName, passwordDescription, password, ok, cancel });
			// Enter clicks OK and so runs the subclass's handler as a mouse click would.
			AcceptButton = ok;
			CancelButton = cancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(258, 107);
			Text = "Log On";
		}

		public string UserName
		{
			// An empty box returns an empty string, not null.
			get { return userName.Text; }
		}

		public string Password
		{
			get { return password.Text; }
		}
	}
}
