/*
 * A small fixed-size dialog that asks for a start and an end moment, each edited to the second in
 * its own date-time picker. OK and Cancel close it with their dialog result, and the caller reads
 * StartDate and EndDate afterwards or presets them before showing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
	/// <summary>
	/// Asks for the period of the historical events.
	/// </summary>
	public class DateSelectionWindow : Form
	{
		private DateTimePicker startDate;
		private DateTimePicker endDate;

		public DateSelectionWindow ()
		{
			// The start defaults to midnight of today and the end to the current moment, so an
			// untouched dialog covers today up to now.
			startDate = NewPicker ("startDate", 12, DateTime.Today);
			endDate = NewPicker ("endDate", 40, DateTime.Now);
			Label startDescription = new Label ();
			startDescription.Text = "From:";
			startDescription.Location = new Point (12, 15);
			startDescription.Size = new Size (60, 20);
			Label endDescription = new Label ();
			endDescription.Text = "To:";
			endDescription.Location = new Point (12, 43);
			endDescription.Size = new Size (60, 20);
			Button ok = new Button ();
			ok.Name = "ok";
			ok.Text = "OK";
			// Because the button has a DialogResult, clicking it closes a dialog shown with
			// ShowDialog and returns OK without any click handler.
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point (116, 72);
			Button cancel = new Button ();
			cancel.Name = "cancel";
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new Point (197, 72);
			Controls.AddRange (new Control[] { startDescription, startDate, endDescription, endDate, ok, cancel });
			// Enter clicks OK and Escape clicks Cancel.
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new Size (284, 107);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Application.ProductName;
		}

		private DateTimePicker NewPicker (string name, int y, DateTime value)
		{
			DateTimePicker picker = new DateTimePicker ();
			picker.Name = name;
			// Custom format is needed for CustomFormat to take effect; the format shows
			// year-month-day and 24-hour time with seconds.
			picker.Format = DateTimePickerFormat.Custom;
			picker.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			picker.Location = new Point (76, y);
			picker.Size = new Size (196, 20);
			// The value is set last; a value outside the picker's MinDate and MaxDate throws
			// ArgumentOutOfRangeException.
			picker.Value = value;
			return picker;
		}

		public DateTime StartDate {
			get {
				return startDate.Value;
			}
			set {
				startDate.Value = value;
			}
		}

		public DateTime EndDate {
			get {
				return endDate.Value;
			}
			set {
				endDate.Value = value;
			}
		}
	}
}
