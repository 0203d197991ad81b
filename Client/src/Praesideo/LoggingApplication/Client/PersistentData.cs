/*
 * A hand-built typed DataSet of three tables: a row of main window settings, column widths keyed
 * by column name and group, and the checked state of menu items keyed by their text. Each table
 * overrides GetRowType and NewRowFromBuilder so that NewRow creates its own row class, whose
 * properties cast the stored column values to typed ones. Those casts assume a value is present:
 * reading a column that holds DBNull throws InvalidCastException, so callers check IsNull first.
 */
using System;
using System.Data;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
	/// <summary>
	/// The settings of the viewer as a typed data set, read and written as XML.
	/// </summary>
	public class PersistentData : DataSet
	{
		/// <summary>
		/// The tables are created when the fields initialize, before the constructor adds them to
		/// the set.
		/// </summary>
		private ApplicationDataTable application = new ApplicationDataTable ();
		private GridColumnsDataTable gridColumns = new GridColumnsDataTable ();
		private SystemMenuDataTable systemMenu = new SystemMenuDataTable ();

		public PersistentData ()
		{
			DataSetName = "PersistentData";
			Tables.Add (application);
			Tables.Add (gridColumns);
			Tables.Add (systemMenu);
		}

		public ApplicationDataTable Application {
			get {
				return application;
			}
		}

		public GridColumnsDataTable GridColumns {
			get {
				return gridColumns;
			}
		}

		public SystemMenuDataTable SystemMenu {
			get {
				return systemMenu;
			}
		}

		/// <summary>
		/// The one row of the main window's settings; every column may be null.
		/// </summary>
		public class ApplicationDataTable : DataTable
		{
			public ApplicationDataTable () : base ("Application")
			{
				Columns.Add ("ServerName", typeof (string));
				// Five nullable integer columns follow the string column, in this order.
				foreach (string name in new string[] { "Width", "Height", "X", "Y", "State" }) {
					Columns.Add (name, typeof (int));
				}
			}

			public ApplicationRow NewApplicationRow ()
			{
				// The cast succeeds only because NewRowFromBuilder below returns an
				// ApplicationRow.
				return (ApplicationRow)NewRow ();
			}

			public void AddApplicationRow (ApplicationRow row)
			{
				// This table has no primary key, so nothing stops a second row from being added.
				Rows.Add (row);
			}

			protected override Type GetRowType ()
			{
				return typeof (ApplicationRow);
			}

			protected override DataRow NewRowFromBuilder (DataRowBuilder builder)
			{
				return new ApplicationRow (builder);
			}
		}

		public class ApplicationRow : DataRow
		{
			/// <summary>
			/// Internal, so rows are made only through the table's NewRow.
			/// </summary>
			internal ApplicationRow (DataRowBuilder builder) : base (builder)
			{
			}

			public string ServerName {
				// Casting DBNull to string throws InvalidCastException; the same holds for each
				// property below.
				get { return (string)this["ServerName"]; }
				set { this["ServerName"] = value; }
			}

			public int Width {
				get { return (int)this["Width"]; }
				set { this["Width"] = value; }
			}

			public int Height {
				get { return (int)this["Height"]; }
				set { this["Height"] = value; }
			}

			public int X {
				get { return (int)this["X"]; }
				set { this["X"] = value; }
			}

			public int Y {
				get { return (int)this["Y"]; }
				set { this["Y"] = value; }
			}

			public int State {
				get { return (int)this["State"]; }
				set { this["State"] = value; }
			}
		}

		/// <summary>
		/// The width of each column of each event group's grid.
		/// </summary>
		public class GridColumnsDataTable : DataTable
		{
			public GridColumnsDataTable () : base ("GridColumns")
			{
				DataColumn name = Columns.Add ("Name", typeof (string));
				DataColumn group = Columns.Add ("Group", typeof (string));
				Columns.Add ("Width", typeof (int));
				// A composite key: adding a row whose Name and Group both match an existing row
				// throws ConstraintException, and Rows.Find takes both values in this order.
				PrimaryKey = new DataColumn[] { name, group };
			}

			public GridColumnsRow NewGridColumnsRow ()
			{
				return (GridColumnsRow)NewRow ();
			}

			public void AddGridColumnsRow (GridColumnsRow row)
			{
				Rows.Add (row);
			}

			protected override Type GetRowType ()
			{
				return typeof (GridColumnsRow);
			}

			protected override DataRow NewRowFromBuilder (DataRowBuilder builder)
			{
				return new GridColumnsRow (builder);
			}
		}

		public class GridColumnsRow : DataRow
		{
			internal GridColumnsRow (DataRowBuilder builder) : base (builder)
			{
			}

			public string Name {
				get { return (string)this["Name"]; }
				set { this["Name"] = value; }
			}

			public string Group {
				get { return (string)this["Group"]; }
				set { this["Group"] = value; }
			}

			public int Width {
				get { return (int)this["Width"]; }
				set { this["Width"] = value; }
			}
		}

		/// <summary>
		/// The checked state of each item of the "Systems" menu.
		/// </summary>
		public class SystemMenuDataTable : DataTable
		{
			public SystemMenuDataTable () : base ("SystemMenu")
			{
				DataColumn text = Columns.Add ("Text", typeof (string));
				Columns.Add ("Checked", typeof (bool));
				// Keyed on the menu text alone, so each text may appear only once.
				PrimaryKey = new DataColumn[] { text };
			}

			public SystemMenuRow NewSystemMenuRow ()
			{
				return (SystemMenuRow)NewRow ();
			}

			public void AddSystemMenuRow (SystemMenuRow row)
			{
				Rows.Add (row);
			}

			protected override Type GetRowType ()
			{
				return typeof (SystemMenuRow);
			}

			protected override DataRow NewRowFromBuilder (DataRowBuilder builder)
			{
				return new SystemMenuRow (builder);
			}
		}

		public class SystemMenuRow : DataRow
		{
			internal SystemMenuRow (DataRowBuilder builder) : base (builder)
			{
			}

			public string Text {
				get { return (string)this["Text"]; }
				set { this["Text"] = value; }
			}

			public bool Checked {
				// Throws InvalidCastException while Checked is null.
				get { return (bool)this["Checked"]; }
				set { this["Checked"] = value; }
			}
		}
	}
}
