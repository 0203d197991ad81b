using System;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
	/// <summary>
	/// Log on window of the logging viewer: OK only when the logging server accepts the user.
	/// </summary>
	public class LogOnWindow : LogOnBaseWindow
	{
		public LogOnWindow ()
		{
			ok.Click += new EventHandler (ok_Click);
			StartPosition = FormStartPosition.CenterParent;
			Text = string.Format ("{0} {1}", Application.ProductName, Text);
		}

		private void ok_Click (object sender, EventArgs e)
		{
			if (MainWindow.getInstance ().LogOn (UserName, Password)) {
				DialogResult = DialogResult.OK;
			} else {
				DialogResult = DialogResult.None;
			}
		}
	}
}
