namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Text;
    using Ixdalin.Praesideo.LoggingApplication.Library;
    
    /// <summary>
    /// Provides storage for fault events and provides functionality for retrieving them.
    /// </summary>
    class FaultEventsAccess : EventsAccess
    {
        /// <summary>
        /// Row count times this size gives the approximate table size in bytes; 1,000 events report
        /// 345,000 bytes.
        /// </summary>
        private const int FAULT_EVENT_RECORD_SIZE = 345;
        /// <summary>
        /// Upper limit on rows read back during a full synchronization of one system.
        /// </summary>
        private const int SYNCHRONIZE_MAX_NUMBER_OF_EVENTS = 300;

        /// <summary>
        /// Names of systems whose resync has started but not yet finished; a name is added on the
        /// first Existing or ExistingLast event and removed by Synchronize.
        /// </summary>
        private ArrayList synchronizeSystems;

        /// <summary>
        /// The order of these entries must match FaultEventColumns, because rows are read and
        /// written by position. System Name, Event Time and ID are the entries flagged as key
        /// columns, and the same three values form the search key used with Rows.Find.
        /// </summary>
        private ColumnInformation[] columns = new ColumnInformation[]
        {
            new ColumnInformation("System Name", OleDbType.VarWChar, 50, true, false), // 0
            new ColumnInformation("Status", OleDbType.VarWChar, 50, false, false),     // 1
            new ColumnInformation("Event Type", OleDbType.VarWChar, 100, false, false),// 2
            new ColumnInformation("Event Time", OleDbType.DBTimeStamp, 0, true, false),// 3
            new ColumnInformation("Event Originator", OleDbType.VarWChar, 50, false, true), // 4
            new ColumnInformation("Acknowledge Time", OleDbType.DBTimeStamp, 0, false, true),// 5
            new ColumnInformation("Acknowledge Originator", OleDbType.VarWChar, 50, false, true), // 6
            new ColumnInformation("Resolve Time", OleDbType.DBTimeStamp, 0, false, true), // 7
            new ColumnInformation("Resolve Originator", OleDbType.VarWChar, 50, false, true), // 8
            new ColumnInformation("Reset Time", OleDbType.DBTimeStamp, 0, false, true), // 9
            new ColumnInformation("Reset Originator", OleDbType.VarWChar, 50, false, true), // 10
            new ColumnInformation("Extra Information", OleDbType.VarWChar, 0, false, true), // 11
            new ColumnInformation("ID", OleDbType.Integer, 0, true, false),              // 12
            new ColumnInformation("Updated", OleDbType.Boolean, 2, false, true)          // 13
        };

        /// <summary>
        /// Each value is the column index into the columns array and into row item arrays, so
        /// reordering one without the other misplaces data.
        /// </summary>
        public enum FaultEventColumns
        {
            SystemName,
            Status,
            Type,
            Time,
            Originator,
            AcknowledgeTime,
            AcknowledgeOriginator,
            ResolveTime,
            ResolveOriginator,
            ResetTime,
            ResetOriginator,
            ExtraInformation,
            ID,
            Updated
        }
        
        /// <summary>
        /// Initializes an object of this class with a specified data
        /// source name, overflow file name, overflow folder name and an
        /// expiration period definition.
        /// </summary>
        /// <param name="dataSource">Data source name for a .MDB file that is going to be used to store and retrieve fault events.</param>
        /// <param name="expirationInfo">Provides the overflow and expiration information for the fault events.</param>
        public FaultEventsAccess(String dataSource, ExpirationInformation expirationInfo)
        {
            overflowFile = String.Format("fault.{0}", EventsAccess.OVERFLOW_FILE_EXTENSION);
            overflowEnabled = expirationInfo.OverflowEnabled;
            overflowFolder = expirationInfo.OverflowFolder;
            expirationPeriod = expirationInfo.Period;
            expirationUnit = expirationInfo.PeriodUnit;

            tableName = "Fault Events";
            synchronizeSystems = new ArrayList();
            try
            {
                // A failure here is only logged, so the object can exist without an initialized
                // table.
                Initialize(dataSource, columns);
            }
            catch (Exception e)
            {
                ServerApplication.getInstance().Log(String.Format("Failed to initialize the fault events. {0}", e.ToString()));
            }

            // If a new event is added to the table it should be seen first in the server
            // side (from where the list of events is inserted to the clients script).
            selectCommand.CommandText += ORDER_DESCENDING_TEXT;
        }

        /// <summary>
        /// Updates the database and dataset with given event information.
        /// 
        /// If the event is changed &quot;existingEventChanged&quot; returns indicator for that.
        /// </summary>
        /// <param name="eventInfo">
        /// Event information that is used to update the event table in the
        /// database.
        /// </param>
        /// <param name="existingEventChanged">
        /// True, if the existing event was changed by the event information,
        /// false otherwise.
        /// </param>
        /// <returns>The updated data row or null if the row was not updated.</returns>
        public override DataRow UpdateEvent(DiagEvent eventInfo, out bool existingEventChanged)
        {
            FaultEvent faultEvent = (FaultEvent)eventInfo;
            DataRow eventRow = null;
            existingEventChanged = false;

            // Every change to the shared dataset is made under this lock, and the database write
            // after it runs outside the lock.
            lock (dataSet)
            {
                switch (faultEvent.Action)
                {
                    case EventAction.New:
                        eventRow = NewEvent(faultEvent, out existingEventChanged);
                        break;
                    case EventAction.Existing:
                        // The first event of a resync clears the Updated flag of the system's
                        // active faults, so that events still reported set it back to true.
                        PrepareSynchronization(eventInfo.SystemName);
                        eventRow = NewEvent(faultEvent, out existingEventChanged);
                        break;
                    case EventAction.ExistingLast:
                        PrepareSynchronization(eventInfo.SystemName);
                        // A NoFaults event only marks the end of the list and is not stored as a
                        // row. The system is still synchronized, so all of its active faults get
                        // reset.
                        if (EventType.NoFaults != eventInfo.Type)
                        {
                            eventRow = NewEvent(faultEvent, out existingEventChanged);
                        }
                        Synchronize(eventInfo.SystemName);
                        break;
                    case EventAction.Acknowledged:
                        eventRow = ChangedEvent(faultEvent, null, out existingEventChanged);
                        break;
                    case EventAction.Resolved:
                        eventRow = ChangedEvent(faultEvent, null, out existingEventChanged);
                        break;
                    case EventAction.Reset:
                        eventRow = ChangedEvent(faultEvent, null, out existingEventChanged);
                        break;
                    case EventAction.Updated:
                        eventRow = ChangedEvent(faultEvent, null, out existingEventChanged);
                        break;
                    case EventAction.Removed:
                        eventRow = ChangedEvent(faultEvent, null, out existingEventChanged);
                        break;
                }
            }
            try
            {
                // A null row means nothing new or changed, so the database is not written.
                if (eventRow != null)
                {
                    UpdateData();
                }
            }
            catch (Exception e)
            {
                ServerApplication.getInstance().Log(e.ToString());
            }
            return eventRow;
        }

        /// <summary>
        /// This function returns approximate size of the database table.
        /// 
        /// The size is given in bytes. The calculation is done simply
        /// multiplying the number of event rows with the size of an event row.
        /// </summary>
        /// <returns>Approximate size of the database table in bytes.</returns>
        public override int TableSize
        {
            get
            {
                String sizeCommand = String.Format("SELECT COUNT(*) FROM [{0}]", tableName);

                // A separate connection is opened from the same connection string, so the shared
                // connection is not opened or closed here.
                OleDbConnection connection = new OleDbConnection(this.connection.ConnectionString);
                OleDbCommand command = new OleDbCommand(sizeCommand, connection);

                connection.Open();
                int numberOfEvents;
                try
                {
                    numberOfEvents = (int)command.ExecuteScalar();
                }
                finally
                {
                    connection.Close();
                }

                return numberOfEvents * FAULT_EVENT_RECORD_SIZE;
            }
        }
        /// <summary>
        /// Synchronizes all active fault events in the given system from the database.
        /// 
        /// If an active event is not listed in the (limited size) event list then it is set reset
        /// and reset time and originator updated.
        /// </summary>
        /// <param name="systemName">Name of the system that will be synchronized.</param>
        public override void Synchronize(String systemName)
        {
            // Runs only when PrepareSynchronization has begun a resync for this system. Otherwise
            // the call does nothing.
            if (synchronizeSystems.Contains(systemName))
            {
                lock (dataSet)
                {
                    SynchronizeFaultEvents(systemName);
                }
                synchronizeSystems.Remove(systemName);
            }
        }

        /// <summary>
        /// Generates a data set of fault events for the given systems
        /// by retrieving them from the database. Only active (not reset)
        /// faults are retrieved.
        /// 
        /// The events are ordered by the event time so that the newest
        /// event is first in the set.
        /// 
        /// The fault event is a &quot;virtual&quot; that stands for the whole
        /// group of the fault events. Because of that the events of the
        /// saved group must be under &quot;virtual&quot; fault event in the
        /// output tree. Therefore, the maximum number of retrieved events
        /// (because of performance reasons) is limited.
        /// </summary>
        /// <param name="systems">Systems whose active fault events are retrieved.</param>
        public override void Initialize(String[] systems)
        {
            try
            {
                base.Initialize(systems);

                lock (dataSet)
                {
                    for (int systemIndex = 0; systemIndex < systems.Length; ++systemIndex)
                    {
                        DataSet activeEvents = new DataSet(tableName);
                        OleDbCommand activeEventsCommand = CreateSelectCommand();
                        StringBuilder commandText = new StringBuilder(activeEventsCommand.CommandText);
                        // The WHERE clause must come before ORDER BY, so it is inserted at the
                        // position of the ORDER BY text.
                        int positionOfInsert = commandText.ToString().IndexOf(ORDER_BY_TEXT);
                        String whereCondition = String.Format(" WHERE ([{0}] = '{1}') AND ([{2}] <> '{3}')",
                            columns[(int)FaultEventColumns.SystemName].Name,
                            systems[systemIndex].Replace("'", "''"),
                            columns[(int)FaultEventColumns.Status].Name,
                            TranslateEventItem.Status(EventState.Reset));
                        commandText = commandText.Insert(positionOfInsert, whereCondition);
                        activeEventsCommand.CommandText = commandText.ToString();
                        lock (dataAdapter)
                        {
                            dataAdapter.SelectCommand = activeEventsCommand;
                            dataAdapter.Fill(activeEvents, tableName);
                            dataSet.Merge(activeEvents);
                            // The adapter is shared, so its default select command is put back
                            // before the lock is released.
                            dataAdapter.SelectCommand = selectCommand;
                        }
                        // To optimize memory consumption.
                        activeEvents.Dispose();
                        // The temporary dataset is released after each system, so memory use does
                        // not grow with the number of systems.
                        GC.Collect();
                    }
                }
            }
            catch (Exception e)
            {
                ServerApplication.getInstance().Log(e.ToString());
            }
        }

        /// <summary>
        /// Writes the event data row to the file.
        /// 
        /// Returns true, if the event was written, false otherwise.
        /// </summary>
        /// <param name="row">A data row that contains the event information.</param>
        /// <param name="streamWriter">A stream writer for the output file.</param>
        /// <returns>True, if the event was written to the file, false otherwise (the event is active event).</returns>
        protected override Boolean WriteToFile(DataRow row, StreamWriter streamWriter)
        {
            Boolean rowWritten = false;

            // Not to save active events
            if (false == IsActive(row))
            {
                // Active faults are never written to the overflow file.
                rowWritten = base.WriteToFile(row, streamWriter);
            }
            return rowWritten;
        }

        /// <summary>
        /// Removes the inactive events from a dataset.
        /// </summary>
        /// <param name="events">A dataset contains the removed events.</param>
        protected override void RemoveEvents(DataSet events)
        {
            // force to remove the events without delay
            foreach (DataRow row in events.Tables[tableName].Rows)
            {
                // Active events should not be removed
                // from the table.
                if (false == IsActive(row))
                {
                    // Only reset rows are marked deleted. Active faults stay in the table whatever
                    // their age.
                    row.Delete();
                }
            }
        }

        /// <summary>
        /// Returns if the event is active from a given data row.
        /// </summary>
        /// <param name="row">A data row that contains an event information.</param>
        /// <returns>True, if the event is not reset, false otherwise.</returns>
        protected override Boolean IsActive(DataRow row)
        {
            Boolean active = true;
            String resetString = TranslateEventItem.Status(EventState.Reset);
            // Only the exact reset status text makes a row inactive. Any other status, including
            // unknown text, counts as active.
            String eventStatus = (String)row[(int)FaultEventColumns.Status];
            if (resetString == eventStatus)
            {
                // The event is not active
                active = false;
            }
            return active;
        }

        /// <summary>
        /// Returns the event time from a given data row.
        /// </summary>
        /// <param name="row">A data row that contains an event information.</param>
        /// <returns>The event time value.</returns>
        protected override DateTime EventTime(DataRow row)
        {
            return (DateTime)row[(int)FaultEventColumns.Time];
        }

        /// <summary>
        /// Deletes the events from a database by time and active status.
        /// 
        /// Because fault events can be active also after a (long) expiry
        /// period, the fault events (also those, which should be removed)
        /// that are active are &quot;postponed&quot; and the active
        /// status is removed from therm.
        /// </summary>
        /// <param name="lastEventTime">A last event time that can be saved.</param>
        /// <param name="expiredEvents">A data set that contains the all events before expiry date.</param>
        protected override void BatchDeleteEventsFromDB(DateTime lastEventTime, DataSet expiredEvents)
        {
            // Only reset events up to the last saved time are deleted, so active faults are kept.
            String deleteCommandText = "DELETE FROM [{0}] WHERE ([{1}] <= ?) AND ([{2}] = '{3}')";
            Object[] columnValues = new Object[4];
            columnValues[0] = tableName;
            columnValues[1] = columns[(int)FaultEventColumns.Time].Name;
            columnValues[2] = columns[(int)FaultEventColumns.Status].Name;
            columnValues[3] = TranslateEventItem.Status(EventState.Reset);
            OleDbCommand batchDeleteCommand = new OleDbCommand(String.Format(deleteCommandText, columnValues), connection);
            batchDeleteCommand.Parameters.AddWithValue("@lastEventTime", lastEventTime);
            lock (dataAdapter)
            {
                connection.Open();
                try
                {
                    batchDeleteCommand.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
                // Drops the rows marked deleted. The rows left were not written to the file but
                // were deleted above, so they are added back to the database as new rows.
                expiredEvents.AcceptChanges();
                Int32 count = expiredEvents.Tables[tableName].Rows.Count;
                if (count > 0)
                {
                    DataRowCollection rows = expiredEvents.Tables[tableName].Rows;
                    DataSet backToDb = new DataSet();
                    backToDb.Tables.Add(expiredEvents.Tables[tableName].Clone());
                    for (int i = 0; i < count; i++)
                    {
                        backToDb.Tables[tableName].Rows.Add(rows[i].ItemArray);
                    }
                    UpdateData(backToDb);
                }
            }
        }

        /// <summary>
        /// Returns a data set containing the events &quot;below&quot;
        /// (expiration date) the specified date (time is ignored).
        /// 
        /// The number of events under expiration date is limited because
        /// of performance reasons. Therefore the events will be removed
        /// in &quot;small&quot; batches but during several iterations.
        /// </summary>
        /// <param name="dateTime">A date value that indicates the expiration date.</param>
        /// <returns>A dataset containing expired events.</returns>
        protected override DataSet GetExpiredEvents(DateTime dateTime)
        {
            DataSet expiredEvents = new DataSet();

            OleDbCommand expiredEventsCommand = new OleDbCommand();
            expiredEventsCommand.Connection = connection;
            StringBuilder commandText = new StringBuilder(this.selectCommand.CommandText);
            // Lowers the row limit of the default select to the batch size, so expired events are
            // handled in batches over several passes.
            String selectTopText = SELECT_TOP.Replace(SELECT_TOP_MAXIMUM_NUMBER.ToString(),
                REMOVE_EXPIRED_EVENTS_NUMBER.ToString());
            commandText = commandText.Replace(SELECT_TOP, selectTopText);
            // Oldest events first, so each batch removes the oldest expired events.
            commandText = commandText.Replace(ORDER_DESCENDING_TEXT, ORDER_ASCENDING_TEXT);
            int positionOfInsert = commandText.ToString().IndexOf(ORDER_BY_TEXT);
            // The cutoff is midnight of the given date, so every event on that day itself is kept.
            String whereCondition = String.Format(" WHERE ([{0}] < #{1}/{2}/{3} 00:00:00#) AND ([{4}] = '{5}')",
                columns[(int)FaultEventColumns.Time].Name,
                dateTime.Month.ToString(),
                dateTime.Day.ToString(),
                dateTime.Year.ToString(),
                columns[(int)FaultEventColumns.Status].Name,
                TranslateEventItem.Status(EventState.Reset));
            commandText = commandText.Insert(positionOfInsert, whereCondition);
            expiredEventsCommand.CommandText = commandText.ToString();

            expiredEvents.Clear();
            lock (dataAdapter)
            {
                dataAdapter.SelectCommand = expiredEventsCommand;
                dataAdapter.Fill(expiredEvents, tableName);
                dataAdapter.SelectCommand = this.selectCommand;
            }
            return expiredEvents;
        }

        /// <summary>
        /// DateTime.MinValue means "not set" and becomes null, which is stored as an empty database
        /// value.
        /// </summary>
        private Object AcknowledgeTime(FaultEvent faultEvent)
        {
            Object acknowledgeTime = null;
            if (faultEvent.AcknowledgeTime != DateTime.MinValue)
            {
                acknowledgeTime = faultEvent.AcknowledgeTime;
            }
            return acknowledgeTime;
        }

        private Object ResolveTime(FaultEvent faultEvent)
        {
            Object resolveTime = null;
            if (faultEvent.ResolveTime != DateTime.MinValue)
            {
                resolveTime = faultEvent.ResolveTime;
            }
            return resolveTime;
        }

        private Object ResetTime(FaultEvent faultEvent)
        {
            Object resetTime = null;
            if (faultEvent.ResetTime != DateTime.MinValue)
            {
                resetTime = faultEvent.ResetTime;
            }
            return resetTime;
        }

        /// <summary>
        /// Add an new event to the event database table.
        /// </summary>
        /// <param name="faultEvent"> Event data.</param>
        /// <param name="existingEventChanged">
        /// True, if the existing event was changed by the event information,
        /// false otherwise.
        /// </param>
        /// <returns>The updated data row or null if the row was not updated.</returns>
        private DataRow NewEvent(FaultEvent faultEvent, out bool existingEventChanged)
        {
            existingEventChanged = false;
            DataRow newEvent = null;
            try
            {
                // The same event can appear several times 
                // because of that duplicates are checked.
                Object[] searchKey = GetPrimaryKeyValues(faultEvent);
                // The key is system name, event time and ID. A repeated event updates the existing
                // row and does not add a second one.
                newEvent = dataSet.Tables[tableName].Rows.Find(searchKey);
                if (null == newEvent)
                {
                    newEvent = dataSet.Tables[tableName].Rows.Add(
                        faultEvent.SystemName,
                        TranslateEventItem.Status(faultEvent.Status),
                        TranslateEventItem.Type(faultEvent.Type),
                        faultEvent.Time,
                        faultEvent.Originator,
                        AcknowledgeTime(faultEvent),
                        faultEvent.AcknowledgeOriginator,
                        ResolveTime(faultEvent),
                        faultEvent.ResolveOriginator,
                        ResetTime(faultEvent),
                        faultEvent.ResetOriginator,
                        faultEvent.ExtraInformation,
                        faultEvent.Id,
                        true);
                }
                else
                {
                    // There is already same event.
                    // If the event is tried to be added first time it was not added and the
                    // acknowledge, reset etc. events are looged. In this case the event should be added normally.
                    newEvent = ChangedEvent(faultEvent, newEvent, out existingEventChanged);
                }
            }
            catch (Exception e)
            {
                ServerApplication.getInstance().Log(e.ToString());
            }
            return newEvent;
        }

        /// <summary>
        /// Change the event to the event database table.
        /// The event is identified based of its primary key field values.
        /// </summary>
        /// <param name="faultEvent"> Event data.</param>
        /// <param name="rowToChange">Row to change. If this parameter is not null then it is used instead of finding based of
        /// primary key. This is used when a new item is changed (optimization).</param>
        /// <param name="existingEventChanged">
        /// True, if the existing event was changed by the event information,
        /// false otherwise.
        /// </param>
        /// <returns>The updated data row or null if the row was not updated.</returns>
        private DataRow ChangedEvent(FaultEvent faultEvent, DataRow rowToChange, out bool existingEventChanged)
        {
            DataRow row = rowToChange;
            existingEventChanged = false;
            if (null == row)
            {
                Object[] searchKey = GetPrimaryKeyValues(faultEvent);
                row = dataSet.Tables[tableName].Rows.Find(searchKey);
            }
            if (row != null)
            {
                Object value;
                Boolean changed = false;
                Object[] rowArray = row.ItemArray;
                value = AcknowledgeTime(faultEvent);
                // A time that is not set never clears a time already stored, nor does an originator
                // that is not given. Status values, in contrast, always overwrite.
                if ((value != null) && (false == value.Equals(rowArray[(int)FaultEventColumns.AcknowledgeTime])))
                {
                    changed = true;
                    rowArray[(int)FaultEventColumns.AcknowledgeTime] = value;
                }
                value = faultEvent.AcknowledgeOriginator;
                // A null originator (none given with the event) is skipped like an unset time.
                if ((value != null) && (false == value.Equals(rowArray[(int)FaultEventColumns.AcknowledgeOriginator])))
                {
                    changed = true;
                    rowArray[(int)FaultEventColumns.AcknowledgeOriginator] = faultEvent.AcknowledgeOriginator;
                }

                value = ResolveTime(faultEvent);
                if ((value != null) && (false == value.Equals(rowArray[(int)FaultEventColumns.ResolveTime])))
                {
                    changed = true;
                    rowArray[(int)FaultEventColumns.ResolveTime] = value;
                }
                value = faultEvent.ResolveOriginator;
                if ((value != null) && (false == value.Equals(rowArray[(int)FaultEventColumns.ResolveOriginator])))
                {
                    changed = true;
                    rowArray[(int)FaultEventColumns.ResolveOriginator] = faultEvent.ResolveOriginator;
                }

                value = ResetTime(faultEvent);
                if ((value != null) && (false == value.Equals(rowArray[(int)FaultEventColumns.ResetTime])))
                {
                    changed = true;
                    rowArray[(int)FaultEventColumns.ResetTime] = value;
                }
                value = faultEvent.ResetOriginator;
                if ((value != null) && (false == value.Equals(rowArray[(int)FaultEventColumns.ResetOriginator])))
                {
                    changed = true;
                    rowArray[(int)FaultEventColumns.ResetOriginator] = faultEvent.ResetOriginator;
                }

                value = TranslateEventItem.Status(faultEvent.Status);
                if (false == value.Equals(rowArray[(int)FaultEventColumns.Status]))
                {
                    changed = true;
                    rowArray[(int)FaultEventColumns.Status] = value;
                }

                value = faultEvent.ExtraInformation;
                if (false == value.Equals(rowArray[(int)FaultEventColumns.ExtraInformation]))
                {
                    changed = true;
                    rowArray[(int)FaultEventColumns.ExtraInformation] = value;
                }
                if (changed)
                {
                    rowArray[(int)FaultEventColumns.Updated] = true;
                    // All the changes are written back in one assignment, so the row is modified
                    // only once.
                    row.ItemArray = rowArray;
                    existingEventChanged = true;
                }
                else
                {
                    // An unchanged row still counts as reported in the resync, but null is
                    // returned so that nothing is written or broadcast.
                    row[(int)FaultEventColumns.Updated] = true;
                    row = null;
                }
            }
            // If the first changed event is not anyway added try
            // to add it as a new event (this can happen in rare cases)
            else if (rowToChange == null)
            {
                row = NewEvent(faultEvent, out existingEventChanged);
            }
            return row;
        }

        /// <summary>
        /// Resets all active events &quot;Updated&quot; column value in
        /// the dataset for the given system.
        /// </summary>
        /// <param name="systemName">Active fault events for the system are reset.</param>
        private void ResetUpdateValuesOfActiveFaultEvents(String systemName)
        {
            OleDbCommand activeEventsCommand = CreateSelectCommand();
            StringBuilder commandText = new StringBuilder(activeEventsCommand.CommandText);
            int positionOfInsert = commandText.ToString().IndexOf(ORDER_BY_TEXT);
            String whereCondition = String.Format(" WHERE ([{0}] = '{1}') AND ([{2}] <> '{3}')",
                columns[(int)FaultEventColumns.SystemName].Name,
                systemName.Replace("'", "''"),
                columns[(int)FaultEventColumns.Status].Name,
                TranslateEventItem.Status(EventState.Reset));
            commandText = commandText.Insert(positionOfInsert, whereCondition);
            activeEventsCommand.CommandText = commandText.ToString();

            DataSet activeEvents = null;
            lock (dataAdapter)
            {
                dataAdapter.SelectCommand = activeEventsCommand;
                // The database is queried here, not the dataset, so active rows not loaded into
                // memory are also found. Only rows present in the dataset are cleared.
                activeEvents = GetDataCopy();
                dataAdapter.SelectCommand = selectCommand;
            }
            int numberOfActiveEvents = activeEvents.Tables[tableName].Rows.Count;
            for (int eventIndex = 0; eventIndex < numberOfActiveEvents; ++eventIndex)
            {
                DataRow databaseRow = activeEvents.Tables[tableName].Rows[eventIndex];
                Object[] searchKey = new Object[PRIMARY_KEY_NUMBER_OF_ITEMS] {
                    databaseRow[(int)FaultEventColumns.SystemName], 
                    databaseRow[(int)FaultEventColumns.Time], 
                    databaseRow[(int)FaultEventColumns.ID]  };

                DataRow change = dataSet.Tables[tableName].Rows.Find(searchKey);
                if (change != null)
                {
                    change[(int)FaultEventColumns.Updated] = false;
                }
            }
        }

        /// <summary>
        /// Synchronizes (full synchronization) the fault events of the
        /// given system.
        /// </summary>
        /// <param name="systemName">System name, which must be synchronized.</param>
        private void SynchronizeFaultEvents(String systemName)
        {
            synchronized = true;
            lock (dataAdapter)
            {
                // Writes pending Updated flags first, so the following query on Updated = 0 sees
                // the current state.
                dataAdapter.Update(dataSet, tableName);
            }
            OleDbCommand activeEventsCommand = CreateSelectCommand(SYNCHRONIZE_MAX_NUMBER_OF_EVENTS);
            StringBuilder commandText = new StringBuilder(activeEventsCommand.CommandText);
            int positionOfInsert = commandText.ToString().IndexOf(ORDER_BY_TEXT);
            // Rows still at Updated = 0 were not reported during this resync. At most 300 of them
            // are handled in one pass.
            String whereCondition = String.Format(" WHERE ([{0}] = '{1}') AND ([{2}] = 0)",
                columns[(int)FaultEventColumns.SystemName].Name,
                systemName.Replace("'", "''"),
                columns[(int)FaultEventColumns.Updated].Name);
            commandText = commandText.Insert(positionOfInsert, whereCondition);
            activeEventsCommand.CommandText = commandText.ToString();

            DataSet activeEvents = null;
            lock (dataAdapter)
            {
                dataAdapter.SelectCommand = activeEventsCommand;
                activeEvents = GetDataCopy();
                dataAdapter.SelectCommand = selectCommand;
            }
            int numberOfActiveEvents = activeEvents.Tables[tableName].Rows.Count;
            String resetEventString = TranslateEventItem.Status(EventState.Reset);
            lock (dataSet)
            {
                for (int eventIndex = 0; eventIndex < numberOfActiveEvents; ++eventIndex)
                {
                    DataRow databaseRow = activeEvents.Tables[tableName].Rows[eventIndex];
                    Object[] searchKey = new Object[PRIMARY_KEY_NUMBER_OF_ITEMS] { 
                        databaseRow[(int)FaultEventColumns.SystemName],
                        databaseRow[(int)FaultEventColumns.Time],
                        databaseRow[(int)FaultEventColumns.ID]  };

                    DataRow change = dataSet.Tables[tableName].Rows.Find(searchKey);
                    if (change != null)
                    {
                        // The event was not in active list (synchronize list) => it is reset.
                        change[(int)FaultEventColumns.Status] = resetEventString;
                        change[(int)FaultEventColumns.Updated] = true;
                        // Each fault reset here is passed to EventChange, so it is handled like
                        // any other change.
                        LoggingApplicationServerArray.getInstance().EventChange(change, 0, EventGroup.Fault);
                    }
                }
            }
            try
            {
                lock (dataAdapter)
                {
                    dataAdapter.Update(dataSet, tableName);
                }
            }
            catch (Exception e)
            {
                ServerApplication.getInstance().Log(e.ToString());
            }
        }

        private void PrepareSynchronization(String systemName)
        {
            // Only the first event of a resync clears the Updated flags. Later events of the same
            // resync must not clear them again.
            if (false == synchronizeSystems.Contains(systemName))
            {
                ResetUpdateValuesOfActiveFaultEvents(systemName);
                synchronizeSystems.Add(systemName);
            }
        }

    }
}
