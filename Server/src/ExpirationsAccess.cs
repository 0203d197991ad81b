/*
 * Reads and changes the per-event-group expiration settings stored in the "Logging Expiration"
 * table. The constructor passes the table name and column layout to the base class's Initialize,
 * logging rather than throwing on failure. Each event group is the row whose index equals the
 * group's numeric value. GetExpirationInformation turns one row into an ExpirationInformation and
 * falls back to defaults on any error, while UpdateValue changes one column in one row or in all
 * group rows and saves through UpdateData straight away.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;

using System.Windows.Forms;

using System.Resources;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	#region Class
	internal class ExpirationsAccess : DataAccess
	{
		#region Constants
		private const int OVERFLOW_FILE_FOLDER_MAX_SIZE = 128;
		#endregion

		#region Fields
		private ColumnInformation[] columns = 
			new ColumnInformation[]  {new ColumnInformation("Event Period", OleDbType.Integer, 4, false, false)
			, new ColumnInformation("Event Period Unit", OleDbType.Integer, 4, false, false)
			, new ColumnInformation("Event Overflow File", OleDbType.Boolean, 2, false, false)
			, new ColumnInformation("Overflow File Folder", OleDbType.VarWChar, OVERFLOW_FILE_FOLDER_MAX_SIZE, false, false)
			, new ColumnInformation("Overflow File Critical Size", OleDbType.Integer, 4, false, false)
			, new ColumnInformation("ID", OleDbType.Integer, 4, true, false)};
		#endregion

		/// <summary>
		/// Order must match the columns array; the ID column has no entry.
		/// </summary>
		public enum ExpirationColumns{EventPeriod = 0, EventPeriodUnit, EventOverflowFile, OverflowFileFolder, OverflowFileCriticalSize};

		#region Constructors
		public ExpirationsAccess(string dataSource) : base()
		{
			// The table name is set before Initialize, which runs after it with the columns below.
			tableName = "Logging Expiration";
			try
			{
				this.Initialize(dataSource, columns);
			}
			catch (Exception ex)
			{
				// The error is only logged, so the object is still created and later reads rely on
				// their catch blocks to return defaults.
				ServerApplication.getInstance().Log(string.Format("Failed to initialize the expiration periods. {0}", ex.ToString()));
			}
		}
		#endregion
	
		public ExpirationInformation GetExpirationInformation(Ixdalin.Praesideo.LoggingApplication.Library.EventGroup group)
		{
			try
			{
				// Row index equals the group's numeric value, so rows must be stored in group
				// order.
				DataRow row = dataSet.Tables[tableName].Rows[(int)group];
				// Each cast unboxes the stored value, so a DBNull or a value of another type
				// throws and leads to the default settings.
				int period = (int)row.ItemArray[(int)(ExpirationColumns.EventPeriod)];
				int unit = (int)row.ItemArray[(int)(ExpirationColumns.EventPeriodUnit)];
				bool overflow = (bool)row.ItemArray[(int)(ExpirationColumns.EventOverflowFile)];
				string folder = (string)row.ItemArray[(int)(ExpirationColumns.OverflowFileFolder)];
				int critsize = (int)row.ItemArray[(int)(ExpirationColumns.OverflowFileCriticalSize)];
				return new ExpirationInformation(period, unit, overflow, folder, critsize);
			}
			catch
			{
				// Any missing row or null field falls back to the defaults.
				return ExpirationInformation.Default;
			}
		}

		public void UpdateValue(Ixdalin.Praesideo.LoggingApplication.Library.EventGroup group, ExpirationColumns column, object newValue)
		{
			if(group != EventGroup.NumberOfGroups)
			{
				// ItemArray hands back a copy, so the changed array must be assigned back to the
				// row for the new value to take effect.
				Object[] after = dataSet.Tables[tableName].Rows[(int)group].ItemArray;
				after[(int)column] = newValue;
				dataSet.Tables[tableName].Rows[(int)group].ItemArray = after;
			}
			else
			{
				// EventGroup.NumberOfGroups updates every row below its own numeric value.
				for(int i = 0; i  < (int)EventGroup.NumberOfGroups; i++)
				{
					Object[] after = dataSet.Tables[tableName].Rows[i].ItemArray;
					after[(int)column] = newValue;
					dataSet.Tables[tableName].Rows[i].ItemArray = after;
				}
			}

			// Changes are saved to the database after every single value update.
			this.UpdateData();
		}

		public string OverflowFolder
		{
			get
			{
				try
				{
					// Row 0 serves as the source of one shared overflow folder, whatever the other
					// rows hold.
					DataRow row = dataSet.Tables[tableName].Rows[0];
					return (string)row.ItemArray[(int)(ExpirationColumns.OverflowFileFolder)];
				}
				catch
				{
					return ExpirationInformation.Default.OverflowFolder;
				}
			}
		}

		public int OverflowCriticalSize
		{
			get
			{
				// Unlike OverflowFolder, this throws when the table has no rows.
				DataRow row = dataSet.Tables[tableName].Rows[0];
				return (int)row.ItemArray[(int)ExpirationColumns.OverflowFileCriticalSize];
			}
		}
	}
	#endregion
}
