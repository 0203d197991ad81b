using System;
using System.Data;
using System.Windows.Forms;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
	/// <summary>
	/// Grid of events; reports its selected row to the main window.
	/// </summary>
	public class EventGrid : DataGrid
	{
		/// <summary>
		/// The vertical scroll bar, used to size the columns.
		/// </summary>
		public new ScrollBar VertScrollBar {
			get {
				return base.VertScrollBar;
			}
		}

		/// <summary>
		/// Select a row.
		/// </summary>
		/// <param name="rowNumber">The row to select</param>
		/// <param name="resetSelection">True to unselect the other rows first</param>
		/// <param name="makeCurrent">True to make the row the current row</param>
		public void SelectRow (int rowNumber, bool resetSelection, bool makeCurrent)
		{
			if (resetSelection) {
				ResetSelection ();
			}
			if (makeCurrent) {
				CurrentRowIndex = rowNumber;
			}
			Select (rowNumber);
		}

		/// <summary>
		/// The height of a row was changed: lay out and draw the grid again.
		/// </summary>
		public void RowHeightChanged ()
		{
			PerformLayout ();
			Invalidate ();
		}

		/// <summary>
		/// Mono's DataGrid edits the current cell on entering the grid, which fails while the
		/// grid has no rows.
		/// </summary>
		protected override void OnEnter (EventArgs e)
		{
			DataView view = DataSource as DataView;
			if (view == null || view.Count > 0) {
				base.OnEnter (e);
			}
		}

		protected override void OnCurrentCellChanged (EventArgs e)
		{
			base.OnCurrentCellChanged (e);
			MainWindow mainWindow = FindForm () as MainWindow;
			if (mainWindow != null) {
				mainWindow.SetSelectedEventNr (Name, CurrentRowIndex + 1);
			}
		}
	}
}
