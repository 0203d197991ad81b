using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
	/// <summary>
	/// Shows the progress while historical events are retrieved.
	/// </summary>
	public class ProgressWindow : Form
	{
		private ProgressBar progressBar;

		public ProgressWindow ()
		{
			progressBar = new ProgressBar ();
			progressBar.Location = new Point (12, 12);
			progressBar.Size = new Size (300, 23);
			Controls.Add (progressBar);
			ClientSize = new Size (324, 47);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Application.ProductName;
		}

		public int ProgressMaximum {
			get {
				return progressBar.Maximum;
			}
			set {
				progressBar.Maximum = value;
			}
		}

		/// <summary>
		/// The progress; a value past the maximum shows as the maximum.
		/// </summary>
		public int ProgressValue {
			get {
				return progressBar.Value;
			}
			set {
				progressBar.Value = Math.Min (value, progressBar.Maximum);
			}
		}
	}
}
