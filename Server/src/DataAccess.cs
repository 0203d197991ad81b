/*
 * Holds a set of OLE DB Jet objects for one database table: an adapter, its four commands, a
 * shared connection and a shared DataSet. InitializeComponent creates and wires these objects. A
 * derived class then calls Initialize with the data source and column descriptions, which
 * generates the SELECT, INSERT, UPDATE and DELETE SQL, adds their positional parameters, loads the
 * table and sets its primary key. After that, GetData and GetDataCopy reload rows and UpdateData
 * writes changes back, with locks on the shared objects around each adapter call.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	// DataAccess is base for OLE data access.
	//----------------------------------------
	internal class DataAccess : System.ComponentModel.Component
	{
		#region Class Constants
        /// <summary>
        /// Every generated SELECT is capped at this many rows, so a table holding more rows is only
        /// partly loaded.
        /// </summary>
        protected const int SELECT_TOP_MAXIMUM_NUMBER = 15000;
		#endregion

		#region Private Fields
		private System.ComponentModel.Container components;
		#endregion

		#region Protected Fields
		protected OleDbDataAdapter dataAdapter;
		protected OleDbCommand selectCommand;
		protected OleDbCommand insertCommand;
		protected OleDbCommand updateCommand;
		protected OleDbCommand deleteCommand;
		protected OleDbConnection connection;
		protected DataSet dataSet;
		protected string tableName;
        /// <summary>
        /// Evaluates to "TOP 15000 ". The trailing space separates it from the first column name in
        /// the SELECT text.
        /// </summary>
        protected readonly string SELECT_TOP = String.Concat("TOP ", SELECT_TOP_MAXIMUM_NUMBER.ToString(), " ");
		#endregion

		#region Overloaded Constructors
		/// <summary>
		/// Adding this component to the container lets the container dispose of it.
		/// </summary>
		public DataAccess(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		public DataAccess()
		{
			InitializeComponent();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Clears and refills the shared DataSet, then returns that same instance. A caller holding
		/// the result will see it emptied and reloaded by the next GetData call.
		/// </summary>
		public DataSet GetData()
		{
			// All access to the adapter is serialized on this object, because the shared dataSet
			// and the command parameters are not safe to use from several threads at once. The
			// shared dataSet is locked as well, as its other users lock it.
			lock(dataSet)
			lock(dataAdapter)
			{
				dataSet.Clear();
				dataAdapter.Fill(dataSet, tableName);
			}
            return dataSet;
		}

		/// <summary>
		/// Fills a new DataSet owned by the caller. Only the adapter is locked, because the shared
		/// DataSet is not touched.
		/// </summary>
		public DataSet GetDataCopy()
		{
			DataSet copySet = new DataSet(tableName);

			lock(dataAdapter)
			{
				copySet.Clear();
				dataAdapter.Fill(copySet, tableName);
			}

			return copySet;
		}

		/// <summary>
		/// Sends the inserted, changed and deleted rows of the shared DataSet to the database,
		/// using the commands built by Initialize.
		/// </summary>
		public virtual void UpdateData()
		{
			lock(dataSet)
			lock(dataAdapter)
			{
				dataAdapter.Update(dataSet, tableName);
			}
		}

		/// <summary>
		/// Same as the other overload, but applies the changes held in the caller's DataSet instead
		/// of the shared one.
		/// </summary>
		public virtual void UpdateData(DataSet data)
		{
			lock(dataAdapter)
			{
				dataAdapter.Update(data, tableName);
			}
		}
		#endregion

		#region Protected Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && (null != components))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Uses tableName, which this class never sets, so it must already hold the table name.
		/// Each call appends to the connection string, the table mapping and the command
		/// parameters. For example, columns A (primary) and B on table T give "SELECT TOP 15000
		/// [A], [B] FROM [T]", "INSERT INTO [T] ([A], [B]) VALUES (?, ?)", "UPDATE [T] SET [A] = ?,
		/// [B] = ? WHERE ([A] = ?)" and "DELETE FROM [T] WHERE ([A] = ?)".
		/// </summary>
		protected void Initialize(string dataSource, ColumnInformation[] columns)
		{
			// append the data source to the connection string for the
			// provided data source
			connection.ConnectionString = String.Format("{0}Data Source={1}", connection.ConnectionString, dataSource);

			// create the column mappings for the table in the database
			DataColumnMapping[] mappings = new DataColumnMapping[columns.Length];

			int columnsIndex;

			for (columnsIndex = 0; columnsIndex < columns.Length; columnsIndex++)
			{
				// Each source column maps to a DataSet column of the same name.
				mappings[columnsIndex] = new DataColumnMapping(columns[columnsIndex].Name, columns[columnsIndex].Name);
			}

			// add the mappings to the database
			dataAdapter.TableMappings.AddRange(new DataTableMapping[] {
				new DataTableMapping("Table", tableName, mappings)
			});


			//
			// initialize the data adapter commands
			//
			StringBuilder sqlText;

            // build the select command
            sqlText = new StringBuilder("SELECT ");
            sqlText.Append(SELECT_TOP);
			for (columnsIndex = 0; columnsIndex < (columns.Length); columnsIndex++)
			{
				sqlText.Append(String.Format("[{0}]", columns[columnsIndex].Name));
				if (columnsIndex < (columns.Length - 1))
				{
					sqlText.Append(", ");
				}
			}

			sqlText.Append(String.Format(" FROM [{0}]", tableName));
			selectCommand.CommandText = sqlText.ToString();

			// build the insert command
			StringBuilder valuesAppender = new StringBuilder("");

			// OLE DB parameters are positional, so one "?" and one parameter are added per column
			// in the same order. Each parameter is bound to its column as the source column.
			sqlText = new StringBuilder(String.Format("INSERT INTO [{0}] (", tableName));
			for (columnsIndex = 0; columnsIndex < (columns.Length); columnsIndex++)
			{
				sqlText.Append(String.Format("[{0}]", columns[columnsIndex].Name));
				valuesAppender.Append("?");
				if (columnsIndex < (columns.Length - 1))
				{
					sqlText.Append(", ");
					valuesAppender.Append(", ");
				}

				// add the parameter
				insertCommand.Parameters.Add(new OleDbParameter(columns[columnsIndex].Name, columns[columnsIndex].Type, columns[columnsIndex].Size, columns[columnsIndex].Name));
			}

			sqlText.Append(String.Format(") VALUES ({0})", valuesAppender));
			insertCommand.CommandText = sqlText.ToString();

			// build the compound primary key
			int numberOfPrimaryKeys = 0;
			// The key count is needed in advance so the loop below knows when to stop adding " AND
			// " between key conditions.
			for (columnsIndex = 0; columnsIndex < columns.Length; columnsIndex++)
			{
				if (columns[columnsIndex].Primary)
				{
					numberOfPrimaryKeys++;
				}
			}

			int primaryKeysFound = 0;
			StringBuilder whereClause = new StringBuilder(" WHERE ");

			// build the update command
			sqlText = new StringBuilder(String.Format("UPDATE [{0}] SET ", tableName));
			// Every column is set, including the key columns. The "New" parameters are added in
			// column order, matching the "?" placeholders in the SET list.
			for (columnsIndex = 0; columnsIndex < columns.Length; columnsIndex++)
			{
				sqlText.Append(String.Format("[{0}] = ?", columns[columnsIndex].Name));
				if (columns[columnsIndex].Primary)
				{
					whereClause.Append(String.Format("([{0}] = ?)", columns[columnsIndex].Name));
					primaryKeysFound++;
					if (primaryKeysFound < numberOfPrimaryKeys)
					{
						whereClause.Append(" AND ");
					}
				}
				if (columnsIndex < (columns.Length - 1))
				{
					sqlText.Append(", ");
				}

				// add the parameter
				updateCommand.Parameters.Add(new OleDbParameter(String.Format("New{0}", columns[columnsIndex].Name), columns[columnsIndex].Type, columns[columnsIndex].Size, columns[columnsIndex].Name));
			}

			// The key parameters come after all SET parameters because their "?" marks appear
			// last, in the WHERE clause. They read DataRowVersion.Original, so a row whose key was
			// edited is still found by its old key.
			for (columnsIndex = 0; columnsIndex < columns.Length; columnsIndex++)
			{
				if (columns[columnsIndex].Primary)
				{
					updateCommand.Parameters.Add(new OleDbParameter(String.Format("Original{0}", columns[columnsIndex].Name), columns[columnsIndex].Type, columns[columnsIndex].Size, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), columns[columnsIndex].Name, DataRowVersion.Original, null));
				}
			}
			sqlText.Append(whereClause.ToString());
			updateCommand.CommandText = sqlText.ToString();


			// build the delete command
			sqlText = new StringBuilder(String.Format("DELETE FROM [{0}]{1}", tableName, whereClause));
			// The delete text reuses the same WHERE clause, so its parameters are the original key
			// values only, in column order.
			for (columnsIndex = 0; columnsIndex < columns.Length; columnsIndex++)
			{
				if (columns[columnsIndex].Primary)
				{
					deleteCommand.Parameters.Add(new OleDbParameter(String.Format("Original{0}", columns[columnsIndex].Name), columns[columnsIndex].Type, columns[columnsIndex].Size, ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), columns[columnsIndex].Name, DataRowVersion.Original, null));
				}
			}
			deleteCommand.CommandText = sqlText.ToString();

			//
			// initialize the dataset
			//
			dataSet.DataSetName = tableName;
			// The first fill happens here, once the SELECT text exists, so the table and its
			// columns are available for the primary key setup below.
			dataSet.Clear();
			dataAdapter.Fill(dataSet, tableName);

			// set primary keys
			if (numberOfPrimaryKeys > 0)
			{
				// The key columns are set in their column order. With no primary columns, the
				// table is left without a key.
				DataColumn[] primaryKeys;
				primaryKeys = new DataColumn[numberOfPrimaryKeys];
				DataColumnCollection tableColumns = dataSet.Tables[tableName].Columns;

				int primaryKeyIndex = 0;
				for (columnsIndex = 0; columnsIndex < columns.Length; columnsIndex++)
				{
					if (columns[columnsIndex].Primary)
					{
						primaryKeys[primaryKeyIndex] = tableColumns[columns[columnsIndex].Name];
						primaryKeyIndex++;
					}
				}

				dataSet.Tables[tableName].PrimaryKey = primaryKeys;
			}
		}
		#endregion

		#region Generated Member Initializer

		/// <summary>
		/// Creates the adapter and its four commands and attaches them to one shared connection.
		/// The connection string uses the Jet 4.0 provider with Share Deny None mode; it has no
		/// Data Source until Initialize appends one.
		/// </summary>
		private void InitializeComponent()
		{
			this.dataAdapter = new System.Data.OleDb.OleDbDataAdapter();
			this.selectCommand = new System.Data.OleDb.OleDbCommand();
			this.insertCommand = new System.Data.OleDb.OleDbCommand();
			this.updateCommand = new System.Data.OleDb.OleDbCommand();
			this.deleteCommand = new System.Data.OleDb.OleDbCommand();
			this.connection = new System.Data.OleDb.OleDbConnection();
			this.dataSet = new System.Data.DataSet();
			this.dataAdapter.DeleteCommand = this.deleteCommand;
			this.dataAdapter.InsertCommand = this.insertCommand;
			this.dataAdapter.SelectCommand = this.selectCommand;
			this.dataAdapter.UpdateCommand = this.updateCommand;
			this.selectCommand.Connection = this.connection;
			this.insertCommand.Connection = this.connection;
			this.updateCommand.Connection = this.connection;
			this.deleteCommand.Connection = this.connection;
			this.connection.ConnectionString = "Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Registry Path=;Jet OLEDB:Database Loc" +
				"king Mode=1;Jet OLEDB:Database Password=;Password=;Jet OLEDB:Engine Type=5;Jet O" +
				"LEDB:Global Bulk Transactions=1;Provider=\"Microsoft.Jet.OLEDB.4.0\";Jet OLEDB:Syste" +
				"m database=;Jet OLEDB:SFP=False;Extended Properties=;Mode=Share Deny None;Jet OLE" +
				"DB:New Database Password=;Jet OLEDB:Create System Database=False;Jet OLEDB:Don\'t" +
				" Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;Use" +
				"r ID=Admin;Jet OLEDB:Encrypt Database=False;";
			((System.ComponentModel.ISupportInitialize)(this.dataSet)).EndInit();

		}
		#endregion
	}
}
