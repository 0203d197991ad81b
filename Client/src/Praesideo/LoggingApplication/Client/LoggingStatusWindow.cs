/*
 * A fixed dialog that shows status lines in a scrollable list box with a single OK button; the
 * caller fills it through SetLoggingStatus before showing it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
	/// <summary>
	/// Lists the status lines of the logging server.
	/// </summary>
	public class LoggingStatusWindow : Form
	{
		private ListBox statusList;
		private Button ok;

		public LoggingStatusWindow ()
		{
			statusList = new ListBox ();
			statusList.Name = "statusList";
			statusList.Location = new Point (12, 12);
			statusList.Size = new Size (400, 160);
			// Lets lines wider than the 400-pixel list be scrolled into view.
			statusList.HorizontalScrollbar = true;
			ok = new Button ();
			ok.Name = "ok";
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point (337, 180);
			Controls.AddRange (new Control[] { statusList, ok });
			AcceptButton = ok;
			// OK serves as both accept and cancel button, so Enter and Escape both close the
			// dialog with OK.
			CancelButton = ok;
			ClientSize = new Size (424, 215);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Application.ProductName;
		}

		/// <summary>
		/// Show the given status lines.
		/// </summary>
		/// <param name="status">The status lines (strings)</param>
		public void SetLoggingStatus (ArrayList status)
		{
			// Clearing first makes each call replace the lines rather than append; a null list
			// throws at ToArray.
			statusList.Items.Clear ();
			statusList.Items.AddRange (status.ToArray ());
		}
	}
}
