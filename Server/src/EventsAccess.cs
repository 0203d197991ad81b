using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Threading;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	/// <summary>
	/// Base class for all data tables that deal with Event information.  
	/// </summary>
	internal class EventsAccess : DataAccess, IDisposable
	{
		#region DataColumns

		/// <summary>
		/// Indexes for the data columns of the Event tables.
		/// </summary>
		public enum EventColumns
		{
			/// <summary>
			/// The name of the system that generated the diagnostic event.
			/// </summary>
			SystemName,
		
			/// <summary>
			/// The type of the  diagnostic event.
			/// </summary>
			EventType,
		
			/// <summary>
			/// The time of the occurence of the diagnostic event.
			/// </summary>
			EventTime,
		
			/// <summary>
			/// The person or system component which caused the occurence of the diagnostic event.
			/// </summary>
			EventOriginator,
		
			/// <summary>
			/// Extra information specific to the diagnostic event.
			/// </summary>
			ExtraInformation,
		
			/// <summary>
			/// Unique diagnostic event id
			/// </summary>
			ID
		
		}

		private ColumnInformation[] columns = new ColumnInformation[]
		{new ColumnInformation("System Name", OleDbType.VarWChar, 50, true, false),
		new ColumnInformation("Event Type", OleDbType.VarWChar, 80, false, false),
		new ColumnInformation("Event Time", OleDbType.DBTimeStamp, 0, true, false),
		new ColumnInformation("Event Originator", OleDbType.VarWChar, 50, false, true),
		new ColumnInformation("Extra Information", OleDbType.VarWChar, 0, false, true),
		new ColumnInformation("ID", OleDbType.Integer, 0, true, false)};

		#endregion

		#region CONSTANTS

		/// <summary>
		/// The maximun number of Expired Event which will be removed.
		/// </summary>
		protected const int REMOVE_EXPIRED_EVENTS_NUMBER = 100000;

		/// <summary>
		/// 'ORDER BY' clause
		/// </summary>
		protected const string ORDER_BY_TEXT = " ORDER BY";

		/// <summary>
		/// 'ORDER BY [Event Time] DESC' 
		/// </summary>
		protected const string ORDER_DESCENDING_TEXT = ORDER_BY_TEXT + " [Event Time] DESC";

		/// <summary>
		/// 'ORDER BY [Event Time] ASC'
		/// </summary>
		protected const string ORDER_ASCENDING_TEXT = ORDER_BY_TEXT + " [Event Time] ASC";

		/// <summary>
		/// The number of items in the Primary Key Array for the events data tables
		/// </summary>
		protected const int PRIMARY_KEY_NUMBER_OF_ITEMS = 3;

		/// <summary>
		/// The number of bytes in a event record.
		/// </summary>
		private const int EVENT_RECORD_SIZE = 215;

		/// <summary>
		/// The extension of the overflow files.
		/// </summary>
		public static string OVERFLOW_FILE_EXTENSION = "csv";

		/// <summary>
		/// The number of event groups: fault, general and call.
		/// </summary>
		public const int NUMBER_EVENT_GROUPS = (int)Library.EventGroup.NumberOfGroups;

		/// <summary>
		/// The number of bytes in a megabyte.
		/// </summary>
		public const int FROM_MB = 1024 * 1024;
		#endregion

		#region Attributes

		/// <summary>
		/// Flag indicating whether events will be written to a file when they expire.
		/// </summary>
		protected bool overflowEnabled;

		/// <summary>
		/// The directory where overflow files are stored.
		/// </summary>
		protected string overflowFolder;

		/// <summary>
		/// The file where stored in the overflow folder where 'expired' events are written.
		/// </summary>
		protected string overflowFile;

		/// <summary>
		/// The ExpirationUnit type: day, week, month or year
		/// </summary>
		protected ExpirationUnit expirationUnit;

		/// <summary>
		/// The expiration period: number of days, weeks, months or years
		/// </summary>
		protected int expirationPeriod;

		/// <summary>
		/// Thread for updated database.
		/// </summary>
		protected Thread updateThread;

		/// <summary>
		/// Flag to stop update.
		/// </summary>
		protected bool stopUpdate;

		/// <summary>
		/// flag to check if data table synchronized.
		/// </summary>
		protected bool synchronized;

		/// <summary>
		/// The systems whose events are read by the update thread.
		/// </summary>
		private string[] m_systems;
		
		#endregion

		#region public Properties
		/// <summary>
		/// Saves the location where the overflow file will be created.
		/// </summary>
		public string OverflowFolder
		{
			set {overflowFolder = value;}
		}

		#endregion

		/// <summary>
		/// Last database error which says that the Insert command has is corrupt
		/// </summary>
		protected static OleDbError duplicateError = null;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public EventsAccess()
		{
			stopUpdate = false;
			synchronized = false;
		}

		#region Public methods
		
		#region Implementation of System.IDisposable

		/// <summary>
		/// Calls this class <see cref="Dispose()"/> method followed by 
		/// <see cref="DataAccess.Dispose()"/> method.
		/// </summary>
		public void Dispose()
		{
			stopUpdate = true;
			if (updateThread != null && updateThread.IsAlive)
			{
				// Disposal waits at most two seconds for the update thread to see stopUpdate and
				// finish.
				updateThread.Join(2000);
			}

			base.Dispose();
		}

		#endregion Implementation of System.IDisposable

		/// <summary>
		/// Inserts a new event into the dataset if it does not exist yet.
		/// </summary>
		/// <param name="eventInfo"></param>
		/// <param name="existingEventChanged"></param>
		/// <returns></returns>
		public virtual DataRow UpdateEvent(DiagEvent eventInfo, out bool existingEventChanged) 
		{
			DataRow newRow = null;
			existingEventChanged = false;
			object[] primaryKey;

			try
			{
				lock(dataSet)
				{
					primaryKey = GetPrimaryKeyValues(eventInfo);
					// Find uses the table's three-part key: system name, time and id. An event
					// repeated with the same key is ignored and null is returned.
					if (dataSet.Tables[tableName].Rows.Find(primaryKey) == null)
					{
						newRow = dataSet.Tables[tableName].Rows.Add(new object[]
							     {eventInfo.SystemName,
										TranslateEventItem.Type(eventInfo.Type),
									    eventInfo.Time,
										eventInfo.Originator,
										eventInfo.ExtraInformation,
										eventInfo.Id});
					}
				}
			}

			catch(Exception ex)
			{
				ServerApplication.getInstance().Log(ex.ToString());
			}
			return newRow;
		}

		/// <summary>
		/// Flushes dataset to the data base.
		/// </summary>
		public virtual void FlushEvents()
		{
			// With DateTime.MaxValue as the cutoff, every event dated before midnight of the last
			// representable day is selected, which in practice removes everything. The per-system
			// reload that follows then finds nothing left to show.
			RemoveExpiredEvents(DateTime.MaxValue);
			ReadDataSet(LoggingApplicationDatabase.getInstance().ConnectionsSystemNames, true);
		}

		/// <summary>
		/// Removes all expired diag events and write in the file if flag 
		/// overflowEnabled is true.
		/// </summary>
		public virtual void RemoveExpiredEvents()
		{
			DateTime expireTime = DateTime.Now;
			DateTime now = DateTime.Now;

			// Any other unit leaves the cutoff at now.
			switch (expirationUnit)
			{
				case ExpirationUnit.Year:
					expireTime = now.AddYears(-expirationPeriod);
					break;
				case ExpirationUnit.Month:
					expireTime = now.AddMonths(-expirationPeriod);
					break;
				case ExpirationUnit.Week:
					// A week is seven days, so a period of 2 weeks cuts off 14 days back.
					expireTime = now.AddDays(-7 * expirationPeriod);
					break;
				case ExpirationUnit.Day:
					expireTime = now.AddDays(-expirationPeriod);
					break;
			}

			RemoveExpiredEvents(expireTime);
			ReadDataSet(LoggingApplicationDatabase.getInstance().ConnectionsSystemNames, true);

		}

		/// <summary>
		/// Returns a dataset contain a number of data tables from different 
		/// systems which recently occured.
		/// </summary>
		/// <returns></returns>
		public virtual DataSet GetRecentEvents()
		{
			lock(dataSet)
			{
				return dataSet.Copy();
			}
		}

		/// <summary>
		/// Returns a number of data tables from different systems which recently occured.
		/// </summary>
		/// <returns></returns>
		public virtual DataSet GetRecentEvents( string[] selectedSystems )
		{
			StringBuilder searchString = new StringBuilder("");
			
			for (int i = 0; i < selectedSystems.Length; i++)
			{
				// Single quotes are doubled so that a system name containing a quote stays one
				// string literal in the filter.
				searchString.Append(String.Format("[{0}] = '{1}'", columns[(int)EventColumns.SystemName].Name, selectedSystems[i].Replace("'","''")));
				
				if (i < selectedSystems.Length - 1)
					searchString.Append(" OR ");
			}
			// With no systems given, the filter matches only rows whose system name is empty,
			// giving an empty result.
			if (selectedSystems.Length == 0)
			{
				//We need to create impossible query = meaning that no records 
				//should be found since there are no active systems to show events for
				searchString.Append(String.Format("[{0}] = ''", columns[(int)EventColumns.SystemName].Name));
			}
			
			DataSet returnObject;
			DataView dataView;
	
			lock(dataSet)
			{
				dataView = dataSet.Tables[0].DefaultView;
				dataView.RowFilter = searchString.ToString();
				// Newest events come first, and ID orders events that share the same time.
				dataView.Sort = string.Format("[{0}] DESC, [{1}] DESC", columns[(int)EventColumns.EventTime].Name, columns[(int)EventColumns.ID].Name);
				
				//Copy the resultant FilteredTable to a New table.
				
				DataSet filteredEvents = dataSet.Clone();
				DataTable newTable = filteredEvents.Tables[tableName];
				
				// Rows are copied by value into a clone, so the caller's set is independent of the
				// live set and its row states.
				for (int i = 0; i < dataView.Count; i++)
				{
					DataRow row = dataView[i].Row;
					
					//create a new row
					DataRow newRow = newTable.NewRow();
							
					//set the newRow with the ItemArray of the initial row
					newRow.ItemArray = row.ItemArray;
					
					//attach the new row to the table.
					filteredEvents.Tables[tableName].Rows.Add(newRow);
				}
				returnObject = filteredEvents;
			}
			return returnObject;
		}

		/// <summary>
		/// Returns a historical dataset that contain a number of data tables from 
		/// different systems which reached the period constraint.
		/// </summary>
		/// <param name="maxHistoricalEvents"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="selectedSystems"></param>
		/// <returns></returns>
		public virtual DataSet GetHistoricalEvents( int maxHistoricalEvents, DateTime startDate,
			DateTime endDate, string[] selectedSystems)
		{
			OleDbCommand cmd = CreateSelectCommand(maxHistoricalEvents);
			StringBuilder sb = new StringBuilder(cmd.CommandText);

			// The index is taken before DESC becomes ASC. That replacement only changes text after
			// the ORDER BY position, so the insert point stays valid.
			int orderByIndex = sb.ToString().IndexOf(ORDER_BY_TEXT);
			sb.Replace("DESC", "ASC");

			// Dates go into the query as month/day/year literals inside # marks. The time comes
			// from ToLongTimeString, so it follows the current culture's long time format.
			string query = " WHERE ([{0}] >= #{1}/{2}/{3} {4}#) AND " +
				"([{0}] <= #{5}/{6}/{7} {8}#)";

			StringBuilder whereClause = new StringBuilder(String.Format(query,
				columns[(int)EventColumns.EventTime].Name, startDate.Month.ToString(),
				startDate.Day.ToString(), startDate.Year.ToString(), startDate.ToLongTimeString(),
				endDate.Month.ToString(), endDate.Day.ToString(),
				endDate.Year.ToString(), endDate.ToLongTimeString()));
			
			whereClause.Append(" AND (");
		
			if (selectedSystems.Length > 0)
			{
				for (int i = 0; i < selectedSystems.Length; i++)
				{
					whereClause.Append(String.Format("([{0}] = '{1}')", columns[(int)EventColumns.SystemName].Name, selectedSystems[i].Replace("'","''") ));

					if (i < selectedSystems.Length - 1)
					{
						whereClause.Append(" OR ");
					}
				}
			}
			else
			{
				// No systems selected: a condition no row meets, so nothing is found.
				whereClause.Append("1 = 0");
			}

			whereClause.Append(")");
			
			sb = sb.Insert(orderByIndex, whereClause);
			cmd.CommandText = sb.ToString();

			DataSet ds = null;
			lock(dataAdapter)
			{
				// The shared adapter's select command is swapped only under the lock and is always
				// restored, so other users of the adapter see the base query.
				dataAdapter.SelectCommand = cmd;
				ds = GetDataCopy();
				dataAdapter.SelectCommand = selectCommand;
			}
			return ds;
		}

		/// <summary>
		/// Returns a historical dataset that contain a number of data tables 
		/// from different systems which reached the period constraint
		/// </summary>
		/// <param name="maxHistoricalEvents"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		public virtual DataSet GetHistoricalEvents(int maxHistoricalEvents, DateTime startDate, DateTime endDate)
		{
			OleDbCommand cmd = CreateSelectCommand(maxHistoricalEvents);
			StringBuilder sb = new StringBuilder(cmd.CommandText);

			// The index is taken before DESC becomes ASC. That replacement only changes text after
			// the ORDER BY position, so the insert point stays valid.
			int orderByIndex = sb.ToString().IndexOf(ORDER_BY_TEXT);
			sb.Replace("DESC", "ASC");

			string query = " WHERE ([{0}] >= #{1}/{2}/{3} {4}#) AND " +
				"([{0}] <= #{5}/{6}/{7} {8}#)";

			StringBuilder whereClause = new StringBuilder(String.Format(query,
				columns[(int)EventColumns.EventTime].Name, startDate.Month.ToString(),
				startDate.Day.ToString(), startDate.Year.ToString(), startDate.ToLongTimeString(),
				endDate.Month.ToString(), endDate.Day.ToString(),
				endDate.Year.ToString(), endDate.ToLongTimeString()));

			sb = sb.Insert(orderByIndex, whereClause);
			cmd.CommandText = sb.ToString();

			DataSet ds = null;
			lock(dataAdapter)
			{
				// The shared adapter's select command is swapped only under the lock and is always
				// restored, so other users of the adapter see the base query.
				dataAdapter.SelectCommand = cmd;
				ds = GetDataCopy();
				dataAdapter.SelectCommand = selectCommand;
			}
			return ds;
		}

		/// <summary>
		/// Returns total event's number of different systems which reached the period constraint.
		/// </summary>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="selectedSystems"></param>
		/// <returns></returns>
		public virtual int GetHistoricalCount(DateTime startDate, DateTime endDate, string[] selectedSystems)
		{
			OleDbCommand cmd = CreateSelectCommand();

			string query = "SELECT Count([{0}]) AS CountOfEvents FROM [{1}] HAVING" +
				" ([{0}]>=#{2}/{3}/{4} {5}# AND [{0}]<=#{6}/{7}/{8} {9}# AND (";

			StringBuilder sb = new StringBuilder(String.Format(query, columns[(int)EventColumns.EventTime].Name,	
				tableName, startDate.Month.ToString(), startDate.Day.ToString(), startDate.Year.ToString(),
				startDate.ToLongTimeString(), endDate.Month.ToString(), endDate.Day.ToString(),
				endDate.Year.ToString(), endDate.ToLongTimeString()));

			if (selectedSystems.Length > 0)
			{
				for (int i = 0; i < selectedSystems.Length; i++)
				{
					sb.Append(String.Format("([{0}] = '{1}')", columns[(int)EventColumns.SystemName].Name, selectedSystems[i].Replace("'","''") ));

					if (i < selectedSystems.Length - 1)
					{
						sb.Append(" OR ");
					}
				}
			}
			else
			{
				// No systems selected: a condition no row meets, so none is counted.
				sb.Append("1 = 0");
			}

			sb.Append("))");
			cmd.CommandText = sb.ToString();
			
			DataSet ds = new DataSet();
			lock(dataAdapter)
			{
				dataAdapter.SelectCommand = cmd;
				dataAdapter.Fill(ds, tableName);
				dataAdapter.SelectCommand = selectCommand;
			}
			// The count comes back as the first column of the only row, read as an int.
			return (int)ds.Tables[0].Rows[0].ItemArray[0];
		}

		/// <summary>
		/// Returns total event's number of different systems which reached the period constraint.
		/// </summary>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		public virtual int GetHistoricalCount(DateTime startDate, DateTime endDate)
		{
			OleDbCommand cmd = CreateSelectCommand();

			string query = "SELECT Count([{0}]) AS CountOfEvents FROM [{1}] HAVING" +
				" ([{0}]>=#{2}/{3}/{4} {5}# AND [{0}]<=#{6}/{7}/{8} {9}#)";

			StringBuilder sb = new StringBuilder(String.Format(query, columns[(int)EventColumns.EventTime].Name,	
				tableName, startDate.Month.ToString(), startDate.Day.ToString(), startDate.Year.ToString(),
				startDate.ToLongTimeString(), endDate.Month.ToString(), endDate.Day.ToString(),
				endDate.Year.ToString(), endDate.ToLongTimeString()));

			cmd.CommandText = sb.ToString();
			
			DataSet ds = new DataSet();
			lock(dataAdapter)
			{
				dataAdapter.SelectCommand = cmd;
				dataAdapter.Fill(ds, tableName);
				dataAdapter.SelectCommand = selectCommand;
			}
			// The count comes back as the first column of the only row, read as an int.
			return (int)ds.Tables[0].Rows[0].ItemArray[0];
		}

		#endregion

		#region Overridden methods

		/// <summary>
		/// Does nothing, this is done in the update thread.
		/// </summary>
		public override void UpdateData() {}

		/// <summary>
		/// Updates the dataSet and sohould fire events in the future.
		/// </summary>
		/// <param name="systemName"></param>
		/// <param name="eventType"></param>
		/// <param name="originator"></param>
		/// <param name="information"></param>
		/// <param name="id"></param>
		public void ServerEvent(string systemName, string eventType, string originator,	string information, int id)
		{
			try
			{
				lock(dataSet)
				{
					object[] primaryKey = new object[PRIMARY_KEY_NUMBER_OF_ITEMS];
					primaryKey[0] = systemName;
					primaryKey[1] = DateTime.Now;
					primaryKey[2] = id;
					if (dataSet.Tables[tableName].Rows.Find(primaryKey) == null)
					{
						dataSet.Tables[tableName].Rows.Add(new object[]
							   {systemName, 
								eventType,
								DateTime.Now.ToString("G"), 
								originator, 
								information, 
								id});
					}
				}
			}

			catch(Exception ex)
			{
				ServerApplication.getInstance().Log(ex.ToString());
			}

			try
			{
				UpdateData();
			}

			catch(Exception ex)
			{
				ServerApplication.getInstance().Log(ex.ToString());
			}
		}

		/// <summary>
		/// Returns the size of the table in bytes
		/// </summary>
		public virtual int TableSize
		{
			get
			{
				string query = string.Format("SELECT COUNT(*) FROM [{0}]", tableName);
				// A separate connection is used so the query does not disturb the state of the
				// shared one.
				OleDbConnection connection = new OleDbConnection(this.connection.ConnectionString);
				OleDbCommand command = new OleDbCommand(query, connection);
				connection.Open();
				int numberOfRows;
				try
				{
					numberOfRows = (int)command.ExecuteScalar();
				}
				finally
				{
					connection.Close();
				}
				// This is an estimate, not measured storage. For example, 1000 rows give 1000 *
				// 215 = 215000 bytes.
				return numberOfRows * EVENT_RECORD_SIZE;
			}
		}

		/// <summary>
		/// Synchronizes data set according to new system definition, still have to do it.
		/// </summary>
		/// <param name="systemName"></param>
		public virtual void Synchronize(string systemName) {}

		#endregion Overridden methods

		#region Properties

		/// <summary>
		/// indicates whether table changes resd.
		/// </summary>
		public bool Synchronized 
		{
			get {return synchronized;}
			set {synchronized = value;}
		}
	
		
		#endregion Properties

		/// <summary>
		/// Removes the rows from the data set that have expired (not within the valid time period)
		/// </summary>
		public virtual void RemoveOldestRowsPerSystem() 
		{
			LoggingApplicationDatabase db = LoggingApplicationDatabase.getInstance();
			int maximumRowsPerSystem = db.DatabaseMaxRecentEvents;
			string[] systemNames = db.ConnectionsSystemNames;
			
			lock(dataSet)
			{
				for (int j = 0; j < systemNames.Length; j++)
				{
					DataView dataView = dataSet.Tables[0].DefaultView;
					// Single quotes are doubled so that a system name containing a quote stays one
					// string literal in the filter.
					dataView.RowFilter = String.Format("[{0}] = '{1}'", columns[(int)EventColumns.SystemName].Name, systemNames[j].Replace("'","''"));
					dataView.Sort = string.Format("[{0}]", columns[(int)EventColumns.EventTime].Name);
									
					// Rows are sorted oldest first, so the oldest inactive rows beyond
					// DatabaseMaxRecentEvents are dropped. For example, 120 rows with a limit of
					// 100 removes the 20 oldest inactive rows.
					if (dataView.Count > maximumRowsPerSystem)
					{							
						int numberOfRowsToRemove = dataView.Count - maximumRowsPerSystem;
						int rowPointer = 0;
						for (int i = 0; i < numberOfRowsToRemove; i++)
						{	
							bool removedRow = false;
							do
							{
								//always remove a row in the dataset that is not active, and first remove				
								//exeeded events (where ExpirationTime is zero and EventTime is greater than MaximumRowsPerSystem)
								if (rowPointer < dataView.Count )
								{
									DataRow currentRow = dataView[rowPointer].Row;
									if ( !IsActive(currentRow) )
									{
										//remove row
										dataSet.Tables[0].Rows.Remove(currentRow);
										removedRow = true;
									
									}
									else
									{
										//row is active so skip it
										rowPointer++;
									}
								}
								else
								{
									//escape the loop
									i = numberOfRowsToRemove;
									break;
								}
							} while (!removedRow);
						}
					}
				}
			}
		}

		/// <summary>
		/// Initializes the variables and starts the update thread.
		/// </summary>
		public virtual void Initialize(string[] systems)
		{
			m_systems = systems;
			try
			{
				updateThread = new Thread(new ThreadStart(Update));
				updateThread.Name = "Update " + tableName;
				// The update thread runs below normal priority, so the regular work of the process
				// comes first.
				updateThread.Priority = ThreadPriority.BelowNormal;
				updateThread.Start();
			}

			catch(Exception ex)
			{
				ServerApplication.getInstance().Log(ex.ToString());
			}
			// This lets one failing row leave its error in RowError instead of aborting the whole
			// Update, which CheckForErrors depends on.
			dataAdapter.ContinueUpdateOnError = true;
		}

		/// <summary>
		/// Initializes variables and starts update thread.
		/// </summary>
		/// <param name="dataSource"></param>
		protected void Initialize(string dataSource)
		{
			try
			{
				Initialize(dataSource, columns);
			}

			catch(Exception ex)
			{
				ServerApplication.getInstance().Log(string.Format("Failed to initialize the events. {0}", ex.ToString()));
			}
			// Every query builder here looks for ORDER_BY_TEXT and inserts its WHERE clause in
			// front of it, so the base select must end with this ordering.
			selectCommand.CommandText += ORDER_DESCENDING_TEXT;
		}

		/// <summary>
		/// Removes all expired events from dataset.
		/// </summary>
		/// <param name="dateTime"></param>
		protected virtual void RemoveExpiredEvents(DateTime dateTime)
		{
			FileStream fileStream = null;
			StreamWriter streamWriter = null;
			try
			{
				bool fileOpened = false;
			
				if (overflowEnabled)
				{
					//check that the ovverflow folder is formatted with a '/' or '\' at the end
					switch (overflowFolder[overflowFolder.Length - 1])
					{
						case '/':
							break;
						case '\\':
							break;
						default:
							// The folder and the file name are joined by plain concatenation, so
							// the folder must end in a separator. The added backslash is kept in
							// the field for later runs.
							overflowFolder += "\\";
							break;
					}

					//the folder was valid, now try and get the file

					try
					{
						//open file for writing only
						fileStream = File.Open(overflowFolder + overflowFile, FileMode.Append, FileAccess.Write, FileShare.Read);
						streamWriter = new StreamWriter(fileStream);
						fileOpened = true;
					}

					catch (Exception ex)
					{
						ServerApplication.getInstance().Log(ex.ToString());
					}
				}

				//if the overflow is not enabled or if it is enabled and the file was opened

				if (!overflowEnabled || overflowEnabled && (fileOpened != false))
				{
					bool continueRemoving;
					object[] previousLastItems = null;

					//loop to run out all records that have the same expiry time
					do
					{
						DataSet events = GetExpiredEvents(dateTime);
						DateTime latestExpiredEventTime = DateTime.MinValue;

						//detect if there are any expired events
						int numberOfRecords = events.Tables[tableName].Rows.Count;
						int numberOfDeletedEvents = 0;
						if (numberOfRecords > 0)
						{
							continueRemoving = true;

							//determine the latest event time
							numberOfRecords = events.Tables[tableName].Rows.Count;
							DataRow row = events.Tables[tableName].Rows[numberOfRecords - 1];
							// The rows are in ascending time order, so the last row holds the
							// latest expired time in this chunk. The batch delete removes
							// everything in the database up to this time.
							latestExpiredEventTime = EventTime(row);

							//stop when the last expired event equals the one of the previous pass
							if (previousLastItems != null)
							{
								object[] lastItems = row.ItemArray;
								if (lastItems.Length == previousLastItems.Length)
								{
									bool sameItems = true;
									for (int k = 0; k < lastItems.Length; k++)
									{
										// This compares field by field. A DBNull in a column still
										// compares equal to a DBNull, because DBNull.Value is a
										// single instance.
										if (!previousLastItems[k].Equals(lastItems[k]))
										{
											sameItems = false;
											break;
										}
									}
									if (sameItems)
									{
										continueRemoving = false;
									}
								}
							}
						}
						else
						{
							continueRemoving = false;
						}
						
						// With overflow on, a row is deleted only after WriteToFile succeeds, so
						// no event leaves the database without first being appended to the file.
						if (continueRemoving && overflowEnabled)
						{

							//write the events to file before removing them
							try
							{
								foreach (DataRow row in events.Tables[tableName].Rows)
								{
									try
									{
										if (WriteToFile(row, streamWriter))
										{
											row.Delete();
											numberOfDeletedEvents++;
										}
									}

									catch (Exception ex)
									{
										ServerApplication.getInstance().Log(ex.ToString());
									}
								}
								try
								{
									streamWriter.Flush();
								}

								catch(System.IO.IOException ioe)
								{
									ServerApplication.getInstance().Log(ioe.ToString());
								}
							}

							catch (Exception ex)
							{
								ServerApplication.getInstance().Log(ex.ToString());
							}
						}
						else if (!overflowEnabled)
						{
							//if no overflow is enabled, just remove the events from the events list
							RemoveEvents(events);
							numberOfDeletedEvents = numberOfRecords;
						}
						
						
						//update the database using dataAdapter delete
						if (numberOfDeletedEvents > numberOfRecords / 2)
						{
							BatchDeleteEventsFromDB(latestExpiredEventTime, events);
						}
						else
						{
							UpdateData(events);
						}

						//remember the last remaining event for the next pass
						numberOfRecords = events.Tables[tableName].Rows.Count;
						if (numberOfRecords > 0)
						{
							// The last row is remembered after deletion has been applied. Rows
							// marked deleted are still counted here, so this is the chunk's last
							// row as read.
							previousLastItems = events.Tables[tableName].Rows[numberOfRecords - 1].ItemArray;
						}
						else
						{
							previousLastItems = null;
						}

						// Each chunk can hold up to 100000 rows, so it is released and collected
						// before the next one is read.
						events.Dispose();
						GC.Collect();
					} while (continueRemoving);
				}

				// The writer and stream exist only when overflow is enabled, and they stay open
				// across every pass of the loop.
				if (overflowEnabled)
				{
					//close file
					if (streamWriter != null)
						streamWriter.Close();

					if (fileStream != null)
						fileStream.Dispose();
				}
			}

			catch (Exception ex)
			{
				ServerApplication.getInstance().Log(ex.ToString());
				// The file is closed also when the removal failed.
				if (streamWriter != null)
					streamWriter.Close();
			}
		}

		/// <summary>
		/// Writes an event row into file.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="streamWriter"></param>
		/// <returns></returns>
		protected virtual bool WriteToFile(DataRow row, StreamWriter streamWriter)
		{
			StringBuilder sb = new StringBuilder("");

			//Write event row

			for (int i = 0; i < row.ItemArray.Length; i++)
			{
				// Each field is wrapped in double quotes. The separator follows the current
				// culture's list separator, so the file's delimiter depends on the machine's
				// regional settings.
				sb.Append("\"" + row[i].ToString() + "\"");
			
				if (i < row.ItemArray.Length - 1)
				{
					sb.Append(Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator);
				}
			}

			//we want each record on a separate line.
			streamWriter.WriteLine(sb.ToString());
			try
			{
				streamWriter.Flush();
			}

			catch(System.IO.IOException ioe)
			{
				ServerApplication.getInstance().Log(ioe.ToString());
				return false;
			}

			// A failed flush returns false, and other write failures surface as exceptions,
			// which the caller catches per row.
			return true;
		}

		/// <summary>
		/// Remove events from dataset.
		/// </summary>
		/// <param name="events"></param>
		protected virtual void RemoveEvents(DataSet events)
		{
			//update the dataset with the revomed items
			foreach (DataRow row in events.Tables[tableName].Rows)
			{
				row.Delete();
			}
		}

		/// <summary>
		/// Checks whether this row is active.
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		protected virtual bool IsActive(DataRow row)
		{
			// By default no row is active, so trimming removes strictly by age.
			return false;
		}

		/// <summary>
		/// Returns the primary key values of diagnostic events in the dataset.
		/// </summary>
		/// <param name="eventInfo"></param>
		/// <returns></returns>
		protected object[] GetPrimaryKeyValues(DiagEvent eventInfo)
		{
			object[] primaryKey = new object[PRIMARY_KEY_NUMBER_OF_ITEMS];
			primaryKey[0] = eventInfo.SystemName;
			primaryKey[1] = eventInfo.Time;
			primaryKey[2] = eventInfo.Id;
			return primaryKey;
		}

		/// <summary>
		/// Creates a normal select command.
		/// </summary>
		/// <returns></returns>
		protected OleDbCommand CreateSelectCommand()
		{
			OleDbCommand cmd = new OleDbCommand();
			cmd.Connection = connection;

			StringBuilder sb = new StringBuilder(selectCommand.CommandText);
			// Removing the TOP clause makes the command read all matching rows.
			sb = sb.Replace(SELECT_TOP, " ");
			cmd.CommandText = sb.ToString();

			return cmd;
		}

		/// <summary>
		/// Creates a select command limited to a maximum number of events.
		/// </summary>
		/// <returns></returns>
		protected OleDbCommand CreateSelectCommand(int maxRecentEvents)
		{
			OleDbCommand cmd = new OleDbCommand();
			cmd.Connection = connection;

			string selectCommandText = selectCommand.CommandText;
			// Only the number inside SELECT_TOP is replaced, giving a TOP limited to
			// maxRecentEvents.
			string limitedSelectTop = SELECT_TOP.Replace(
				SELECT_TOP_MAXIMUM_NUMBER.ToString(),
				maxRecentEvents.ToString());

			selectCommandText = selectCommandText.Replace(SELECT_TOP, limitedSelectTop);

			cmd.CommandText = selectCommandText;

			return cmd;
		}

		/// <summary>
		/// Returns the Event Time value for a particular row in the data set.
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		protected virtual DateTime EventTime(DataRow row)
		{
			return (DateTime)row[(int)EventColumns.EventTime];
		}

		/// <summary>
		/// Deletes rows from the database which is no eary than particular dateTime value.
		/// </summary>
		/// <param name="dateTime"></param>
		/// <param name="expiredEvents"></param>
		protected virtual void BatchDeleteEventsFromDB(DateTime dateTime, DataSet expiredEvents)
		{
			// The <= comparison includes events at exactly the given time, matching the latest
			// expired row of the chunk.
			string deleteCommandText = "DELETE FROM [{0}] WHERE ([{1}] <= ?)";

			OleDbCommand command = new OleDbCommand(
				String.Format(deleteCommandText, tableName, columns[(int)EventColumns.EventTime].Name),
				connection);
			command.Parameters.AddWithValue("@dateTime", dateTime);

			lock(dataAdapter)
			{
				//Since the dataAdapter changes resets the connectio's state to closed after Update, we must 
				//open a connection here.
				if (connection.State != ConnectionState.Open)
				{
					connection.Open();
				}
			
				command.ExecuteNonQuery();

				// The connection is closed after the delete, so the adapter finds it closed as
				// usual when it opens it for its own Update.
				connection.Close();

				//accept changes before copying the remaining rows
				expiredEvents.AcceptChanges();

				int numberRecords = expiredEvents.Tables[tableName].Rows.Count;
				if (numberRecords > 0)
				{
					//create a set a clones for expired events
					DataRowCollection rows = expiredEvents.Tables[tableName].Rows;

					DataSet eventsClone = new DataSet();
					eventsClone.Tables.Add(expiredEvents.Tables[tableName].Clone());

					// The rows left were not written to the file but were deleted above, so they
					// are added back to the database as new rows.
					for (int i = 0; i < numberRecords; i++)
					{
						eventsClone.Tables[tableName].Rows.Add(rows[i].ItemArray);
					}
					base.UpdateData(eventsClone);
				}
			}
		}

		/// <summary>
		/// Returns a dataSet which contents expired events.
		/// </summary>
		/// <param name="dateTime"></param>
		/// <returns></returns>
		protected virtual DataSet GetExpiredEvents(DateTime dateTime)
		{
			DataSet expired = new DataSet();
			OleDbCommand cmd = new OleDbCommand();
			cmd.Connection = connection;

			//Base on the time diff between remove interval, select a chunk of data
			StringBuilder selectCmdTxt = new StringBuilder(selectCommand.CommandText);
			selectCmdTxt = selectCmdTxt.Replace(
								SELECT_TOP,
								SELECT_TOP.Replace(SELECT_TOP_MAXIMUM_NUMBER.ToString(), REMOVE_EXPIRED_EVENTS_NUMBER.ToString())
			);
			// Expired events are read oldest first, so each pass takes the oldest chunk of at most
			// REMOVE_EXPIRED_EVENTS_NUMBER rows. The ORDER BY position is looked up after this
			// swap, on the final text.
			selectCmdTxt = selectCmdTxt.Replace(ORDER_DESCENDING_TEXT, ORDER_ASCENDING_TEXT);
			int orderByIndex = selectCmdTxt.ToString().IndexOf(ORDER_BY_TEXT);

	
			// Only the date part of dateTime is used. Everything before midnight at the start of
			// that day counts as expired, so any cutoff time within one day selects the same rows.
			string whereClause = String.Format(" WHERE ([{0}] < #{1}/{2}/{3} 00:00:00#)",
				columns[(int)EventColumns.EventTime].Name, dateTime.Month.ToString(),
				dateTime.Day.ToString(), dateTime.Year.ToString());

			selectCmdTxt = selectCmdTxt.Insert(orderByIndex, whereClause);
			cmd.CommandText = selectCmdTxt.ToString();

			expired.Clear();

			//properly obtain data
			lock(dataAdapter)
			{
				dataAdapter.SelectCommand = cmd;
				dataAdapter.Fill(expired, tableName);
				dataAdapter.SelectCommand = selectCommand;
			}
			return expired;
		}

		/// <summary>
		/// Update thread function.
		/// </summary>
		private void Update()
		{
			bool checkRemove = true;
			try
			{
				ReadDataSet(m_systems, false);
			}

			catch(OleDbException ole)
			{
				ServerApplication.getInstance().Log("UpdateThread: " + ole.ToString());
				stopUpdate = true;
			}
	
			if (!stopUpdate)
			{
				lock(dataSet)
				{
					// This runs once per process, because the field is static. A copy of an
					// existing row is inserted so the database reports a key violation, and that
					// error's message is kept. CheckForErrors then skips row errors that are only
					// duplicate inserts.
					if (duplicateError == null)
					{
						try
						{
							if (dataSet.Tables[tableName].Rows.Count > 0)
							{
								//copy the first row and send it to the database, for 
								//comparison purposes, to see if an exception is thrown
								//if the row is corrupt, it has to be deleted later.
								DataSet test = dataSet.Clone();
								DataRow newTestRow = test.Tables[tableName].NewRow();
								DataRow firstRow = dataSet.Tables[tableName].Rows[0];

								newTestRow.ItemArray = firstRow.ItemArray;

								test.Tables[tableName].Rows.Add(newTestRow);

								lock(dataAdapter)
								{
									base.UpdateData(test);
								}
							}
						}

						catch(OleDbException oleException)
						{
							// Only the first error in the exception is kept, and its Message is
							// what later row errors are compared against.
							if (oleException.Errors.Count > 0)
							{
								duplicateError = oleException.Errors[0];
							}
						}
					}
				}
				LoggingApplicationDatabase.getInstance();
				DataSet updated = null;
				while(!stopUpdate)
				{
					try
					{
						// Changes are collected and written at most about once a second.
						Thread.Sleep(1000);

						lock(dataSet)
						{
							if (dataSet.HasChanges())
							{
								updated = dataSet.GetChanges();
								// Changes are accepted before the database write, so the in-memory
								// set never resends them. Rows that fail are only logged through
								// CheckForErrors and are not retried.
								dataSet.AcceptChanges();
								// Trimming runs after the changes are taken, so rows dropped here
								// are removed from memory only and remain in the database.
								RemoveOldestRowsPerSystem();
							}
							else
							{
								updated = null;
							}
						}
					
						if (updated != null)
						{
							try
							{
								lock(dataAdapter)
								{
									dataAdapter.Update(updated, tableName);
								}
								CheckForErrors(updated);
							}

							catch(Exception ex)
							{
								ServerApplication.getInstance().Log(string.Format("{0}: Failed to update {1} changed/new events\n{2}",
									tableName, updated.Tables[0].Rows.Count.ToString(), ex.ToString()));
							}
							updated.Clear();
							updated = null;
						}

						// Expired events are removed once during hour 0. checkRemove is re-armed
						// in any later hour, so the next midnight triggers removal again.
						if (DateTime.Now.Hour == 0)
						{
							if (checkRemove)
							{
								RemoveExpiredEvents();
								checkRemove = false;
							}
						}
						else if (!checkRemove)
						{
							checkRemove = true;
						}
					}

					catch(Exception ex)
					{
						ServerApplication.getInstance().Log("UpdateThread: " + ex.ToString());
					}
				}

				//Append pending changes to the database
				base.UpdateData();
			}
		}

		/// <summary>
		/// Checks a dataset if there rows contain error, log the rows if there are.
		/// </summary>
		/// <param name="input"></param>
		private void CheckForErrors(DataSet input)
		{
			for (int i = 0; i < input.Tables[0].Rows.Count; i++)
			{
				DataRow row = input.Tables[0].Rows[i]; 
				StringBuilder recordItems = new StringBuilder("");
						
				if (row.RowError != String.Empty)
				{
					if (duplicateError == null || (duplicateError != null && row.RowError != duplicateError.Message))
					{
			
						for (int j = 0; j < row.ItemArray.Length; j++)
						{
							recordItems.Append(String.Format(@"'{0}' ", row[j]));
						}
						ServerApplication.getInstance().Log(String.Format("{0}: error updating record:{1}\n{2}", tableName, recordItems.ToString(), row.RowError));
					}
				}
			}
		}

		/// <summary>
		/// Reads dataset.
		/// </summary>
		/// <param name="systems"></param>
		/// <param name="saveChanges"></param>
		private void ReadDataSet(string[] systems, bool saveChanges)
		{
			lock(dataSet)
			{
				if (saveChanges)
				{
					// With saveChanges, pending edits are written before Clear so they are not
					// lost.
					if (dataSet.HasChanges())
					{
						lock(dataAdapter)
						{
							dataAdapter.Update(dataSet.GetChanges(), tableName);
						}
					}
				}
				// The set is cleared and then reloaded per system. Each system gets at most
				// DatabaseMaxRecentEvents of its newest rows, so the total can reach that limit
				// times the number of systems.
				dataSet.Clear();
			
				int maxRecentEvents = LoggingApplicationDatabase.getInstance().DatabaseMaxRecentEvents;

				for (int i = 0; i < systems.Length; i++)
				{
					DataSet systemEvents = new DataSet(tableName);
					OleDbCommand cmd = CreateSelectCommand(maxRecentEvents);
					StringBuilder sb = new StringBuilder(cmd.CommandText);

					int orderByIndex = sb.ToString().IndexOf(ORDER_BY_TEXT);
					StringBuilder whereClause = new StringBuilder(" WHERE (");
					// Single quotes are doubled so that a system name containing a quote stays one
					// string literal in the query.
					whereClause.Append(String.Format("[{0}] = '{1}')", columns[(int)EventColumns.SystemName].Name, systems[i].Replace("'", "''")));

					sb = sb.Insert(orderByIndex, whereClause);
					cmd.CommandText = sb.ToString();
					
					lock(dataAdapter)
					{
						dataAdapter.SelectCommand = cmd;
						dataAdapter.Fill(systemEvents, tableName);
						// Rows are merged one system at a time, and each temporary set is released
						// afterwards to keep peak memory at one system's rows.
						dataSet.Merge(systemEvents);
						dataAdapter.SelectCommand = selectCommand;
					}
					systemEvents.Dispose();
					GC.Collect();
				}
			}
		}
	}
}
