using System;
using System.Text;
using System.IO;
using System.Resources;
using System.Data;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// This class acts as an intermediate class between the database and the server. This class 
    /// implements the singleton pattern.
    /// </summary>
    internal sealed class LoggingApplicationDatabase : IDisposable
    {
        #region private data members
            /// <summary>
            /// Required database version
            /// </summary>
            private const string requiredDatabaseVersion = "1.1";

            /// <summary>
            /// Symbolic name for a description about a database that's not accessible
            /// </summary>
            private const string DATABASE_NOT_ACCESSIBLE = "SM_DatabaseNotAccessible";
            
            /// <summary>
            /// Arrays with the diagnostic events
            /// </summary>
            private EventsAccess[] events = new EventsAccess[EventsAccess.NUMBER_EVENT_GROUPS];
            
            /// <summary>
            /// Strores the connection data and indicates whether the server is connected to a system
            /// </summary>
            private ConnectionsAccess connections;
            
            /// <summary>
            /// Strores the expiration date data (for all event types)
            /// </summary>
            private ExpirationsAccess expirations;
            
            /// <summary>
            /// Stores the name and information about the log database
            /// </summary>
            private DatabaseOptions database;
            
            /// <summary>
            /// Stores the security data
            /// </summary>
            private SecurityAccess security;

            /// <summary>
            /// Event that is fired after a change of a settings parameter has been made
            /// </summary>
            public event EventHandler SettingsChanged;
            
            /// <summary>
            /// Watcher for the database file
            /// </summary>
            private FileSystemWatcher databaseWatcher;
            
            /// <summary>
            /// Watcher for the overflow files
            /// </summary>
            private FileSystemWatcher overflowFilesWatcher;

            /// <summary>
            /// Event that is fired when the database can not be accessed
            /// </summary>
            internal event DatabaseAccessEventHandler DatabaseAccess;
            
            /// <summary>
            /// Event that is fired whenever the critical size is reached
            /// </summary>
            internal event CriticalSizeReachedEventHandler CriticalSizeReached;
            
            /// <summary>
            /// Portion of the name of the original database file, before it is converted
            /// </summary>
            private string databaseFilenameOriginal;
            
            /// <summary>
            /// Name of the back up database file, that is created before the database file is converted
            /// </summary>
            private string databaseFilenameBackup;
        #endregion

        #region class methods
            /// <summary>
            /// The singleton instance
            /// </summary>
            private static readonly LoggingApplicationDatabase singleton = new LoggingApplicationDatabase();
        
            /// <summary>
            /// Returns the singleton instance.
            /// </summary>
            /// <returns>singleton instance</returns>
            public static LoggingApplicationDatabase getInstance()
            {
                // The instance is built by the static initializer, so the first call runs the
                // constructor, which opens every access object on the configured database file.
                // Initialize must still be called before events are read or watchers run.
                return singleton;
            }
        #endregion

        #region public methods
            /// <summary>
            /// Closes the database access
            /// </summary>
            public void Dispose()
            {
                // Every slot is filled by the constructor, so no null check is needed here. The
                // watchers exist only once Initialize has run.
                for (int i = 0; i < EventsAccess.NUMBER_EVENT_GROUPS; i++)
                {
                    events[i].Dispose();
                }
                if (databaseWatcher != null)
                {
                    databaseWatcher.Dispose();
                }
                if (overflowFilesWatcher != null)
                {
                    overflowFilesWatcher.Dispose();
                }
            }

            /// <summary>
            /// Provides the most recent events of the given group. Only events up to the maximum recent events will 
            /// be given.
            /// </summary>
            /// <param name="group">event group</param>
            /// <param name="selectedSystems">selected systems as filter criteria</param> 
            /// <returns>most recent events</returns>
            public DataSet GetRecentEvents(EventGroup group, string[] selectedSystems)
            {
                // The group value indexes the events array directly, so only Fault, General and
                // Call are valid; NumberOfGroups or any cast value outside that range throws
                // IndexOutOfRangeException.
                return events[(int)group].GetRecentEvents(selectedSystems);
            }

            /// <summary>
            /// Provides the most recent events of the given group. Only events up to the maximum recent events will 
            /// be given.
            /// </summary>
            /// <param name="group">event group</param>
            /// <returns>most recent events</returns>
            public DataSet GetRecentEvents(EventGroup group)
            {
                return events[(int)group].GetRecentEvents();
            }

            /// <summary>
            /// Provides the historical events of the given group. Only events up to the block size will be given.
            /// </summary>
            /// <param name="group">event group</param>
            /// <param name="startDate">start date</param>
            /// <param name="endDate">end date</param>
            /// <param name="selectedSystems">selected systems as filter criteria</param> 
            /// <returns>historical events</returns>
            public DataSet GetHistoricalEvents(EventGroup group, DateTime startDate, DateTime endDate, string[] selectedSystems)
            {
                // The block size is read from the database options on every call, so a changed
                // setting applies to the next query without a restart.
                return events[(int)group].GetHistoricalEvents(database.HistoricalBlockSize, startDate, 
                    endDate, selectedSystems);
            }

            /// <summary>
            /// Provides the historical events of the given group. Only events up to the block size will be given.
            /// </summary>
            /// <param name="group">event group</param>
            /// <param name="startDate">start date</param>
            /// <param name="endDate">end date</param>
            /// <returns>historical events</returns>
            public DataSet GetHistoricalEvents(EventGroup group, DateTime startDate, DateTime endDate)
            {
                return events[(int)group].GetHistoricalEvents(database.HistoricalBlockSize, startDate, endDate);
            }

            /// <summary>
            /// Provides the amount of historical events of the given group.
            /// </summary>
            /// <param name="group">event group</param>
            /// <param name="startDate">start date</param>
            /// <param name="endDate">end date</param>
            /// <param name="selectedSystems">selected systems as filter criteria</param> 
            /// <returns>historical events</returns>
            public int GetHistoricalCount(EventGroup group, DateTime startDate, DateTime endDate,
                string[] selectedSystems)
            {
                return events[(int)group].GetHistoricalCount(startDate, endDate, selectedSystems);
            }

            /// <summary>
            /// Provides the amount of historical events of the given group.
            /// </summary>
            /// <param name="group">event group</param>
            /// <param name="startDate">start date</param>
            /// <param name="endDate">end date</param>
            /// <returns>historical events</returns>
            public int GetHistoricalCount(EventGroup group, DateTime startDate, DateTime endDate)
            {
                return events[(int)group].GetHistoricalCount(startDate, endDate);
            }

            /// <summary>
            /// Returns the size of blocks loaded by historical queries.
            /// </summary>
            public int GetHistoricalBlockSize()
            {
                return database.HistoricalBlockSize;
            }

            /// <summary>
            /// Interprets the event type and calls the respective event access method.
            /// </summary>
            /// <param name="systemName">system name</param>
            /// <param name="eventType">event type</param>
            /// <param name="originator">originating device</param>
            /// <param name="information">further information</param>
            /// <param name="id">event ID</param>
            public void WriteEvent(string systemName, string eventType, string originator,
                string information, int id)
            {
                // Server events are always written to the General group, whatever the event type
                // is.
                events[(int)EventGroup.General].ServerEvent(systemName, eventType,
                    originator, information, id);
            }

            /// <summary>
            /// Updates diagnostic event information
            /// </summary>
            /// <param name="eventInfo">event information</param>
            /// <returns>data row of new/updated event</returns>
            /// <param name="existingEventChanged">indicates whether the given event is an existing event with new information (except time stamp)</param>
            internal DataRow UpdateEvent(DiagEvent eventInfo, out bool existingEventChanged)
            {
                // The event is stored in its own group first, so the other groups are synchronized
                // against a state that already holds it.
                DataRow result = events[(int)eventInfo.Group].UpdateEvent(eventInfo, out existingEventChanged);
                // ExistingLast marks the final event of a system's existing set. Only then are the
                // other groups brought in line for that system; the group that received the event
                // is skipped because it is already current.
                if (eventInfo.Action == EventAction.ExistingLast)
                {
                    // The loop relies on EventGroup numbering the groups from zero up to
                    // NumberOfGroups, matching the array slots.
                    for (EventGroup group = 0; group < EventGroup.NumberOfGroups; group++)
                    {
                        if (group != eventInfo.Group)
                        {
                            events[(int)group].Synchronize(eventInfo.SystemName);
                        }
                    }
                }
                return result;
            }
        #endregion

        #region IDatabaseAccess Members
            /// <summary>
            /// Provides the name of the log database.
            /// </summary>
            public string DataSource { get { return database.File; } }
        #endregion
        #region IConnectionsAccess Members
            /// <summary>
            /// Provides a dataset converted from connection information
            /// </summary>
            public DataSet Connections { get { return connections.GetData(); } }

            /// <summary>
            /// Updates the connection informations and ensures the changes are accepted
            /// </summary>
            public void UpdateConnections()
            {
                connections.UpdateData();
                // Listeners are told only after the update returns; if UpdateData throws, no
                // SettingsChanged is raised.
                OnSettingsChanged(new EventArgs());
            }

            /// <summary>
            /// Provides an array with all system names of which data should be received
            /// </summary>
            public string[] ConnectionsSystemNames { get { return connections.SystemNames; } }

            /// <summary>
            /// Provides an array with all Praesideo systems the certain logging application is respnsible for
            /// </summary>
            internal ConnectionInformation[] ConnectionInformations
            {
                get { return connections.ConnectionInformations; }
            }
        #endregion

        #region IExpirationsAccess Members
            /// <summary>
            /// Provides a table with the expiration times per event type and the critical size of the database as well
            /// as the critical size per overflow file.
            /// </summary>
            public DataSet Expirations
            {
                get { return expirations.GetData(); }
            }

            /// <summary>
            /// Provides a given event type's off line expiration information
            /// </summary>
            /// <param name="group">event group</param>
            /// <returns>expiration information</returns>
            internal ExpirationInformation GetExpirationInformation(EventGroup group)
            {
                return expirations.GetExpirationInformation(group);
            }

            /// <summary>
            /// Updates the expiration information for a given event type and ensures the changes are accepted
            /// </summary>
            /// <param name="group">event group</param>
            /// <param name="column">column to be updated</param>
            /// <param name="newValue">new value</param>
            internal void UpdateExpirationValue(EventGroup group, ExpirationsAccess.ExpirationColumns column, 
                object newValue)
            {
                // An empty value is ignored with no event raised. A null value throws
                // NullReferenceException here rather than being skipped.
                if (newValue.ToString().Length > 0)
                {
                    expirations.UpdateValue(group, column, newValue);
                    OnSettingsChanged(new EventArgs());
                }
            }

            /// <summary>
            /// Provides the critical size for overflow files. This information is a minimum size of bytes that 
            /// may written to overflow files. Only that information that really is kept is counted.
            /// </summary>
            public int OverflowCriticalSize { get { return expirations.OverflowCriticalSize; } }
        #endregion
        #region ILogDatabaseAccess Members
            /// <summary>
            /// Provides the current database file path
            /// </summary>
            public string DatabaseFile { 
                get 
                { 
                    return database.File; 
                } 
                set 
                {
                    database.File = value;
                    // Only the stored path changes. The access objects and the watcher keep the
                    // file they were built with until they are created again.
                    OnSettingsChanged(new EventArgs());
                } 
            }

            /// <summary>
            /// Provides the critical size of the database. If this critical size is reached a warning message is sent to 
            /// all connected systems.
            /// </summary>
            public int DatabaseCriticalSize
            {
                get
                {
                    return database.CriticalSize;
                }
                set
                {
                    database.CriticalSize = value;
                    OnSettingsChanged(new EventArgs());
                }
            }

            /// <summary>
            /// Provides the maximum recent events per system. This information is a minimum amount of recent events that 
            /// should be kept for each system and event type. Only that information that really is kept is counted.
            /// </summary>
            public int DatabaseMaxRecentEvents
            {
                get
                {
                    return database.MaxRecentEvents;
                }
                set
                {
                    database.MaxRecentEvents = value;
                    OnSettingsChanged(new EventArgs());
                }
            }

            /// <summary>
            /// Updates the user name and password and ensures the changes are accepted
            /// </summary>
            public void UpdateUserNamePassword(UserType userType, string userName, string password)
            {
                // SettingsChanged is raised only when the security store reports that the update
                // took effect.
                if (getSecurity().UpdateUserNamePassword(userType, userName, password))
                {
                    OnSettingsChanged(new EventArgs());
                }
            }

            /// <summary>
            /// Provides security information also inside the database.
            /// </summary>
            public SecurityAccess getSecurity()
            {
                return security;
            }

            /// <summary>
            /// Indicates whether the log database exists and is not read only
            /// </summary>
            public bool DatabaseFileAccessible
            {
                get
                {
                    bool result = true;
                    try
                    {
                        // FileInfo reports a missing file through Exists rather than throwing;
                        // invalid path characters or denied access throw and count as
                        // inaccessible.
                        FileInfo databaseInfo = new FileInfo(database.File);
                        if (!databaseInfo.Exists)
                        {
                            result = false;
                        }
                        // For a missing file, Attributes holds -1, which includes the ReadOnly
                        // bit, so this check also yields false; the result is the same either way.
                        if ((databaseInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            result = false;
                        }
                    }
                    catch 
                    {
                        result = false;
                    }
                    // Every read of this property that fails shows a modal box.
                    // ServiceNotification lets it appear even with no interactive desktop, and the
                    // calling thread waits until it is closed.
                    if (!result)
                    {
                        MessageBox.Show(null, ServerApplication.getInstance().GetResourceString(DATABASE_NOT_ACCESSIBLE), Application.ProductName, 
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 
                            MessageBoxOptions.ServiceNotification);
                    }
                    return result;
                }
            }

            /// <summary>
            /// Indicates whether the log database has the required version
            /// </summary>
            public bool DatabaseVersionCompatible
            {
                get
                {
                    bool result = true;
                    try
                    {
                        // Any failure to open the file or read its version counts as incompatible,
                        // so callers cannot tell an unreadable database from an old one.
                        DatabaseConvert databaseConvert = new DatabaseConvert(database.File);
                        // An ordinal string comparison: "1.1" matches only itself, so a newer
                        // version is treated as incompatible as well.
                        if (string.Equals(databaseConvert.DatabaseVersion, requiredDatabaseVersion))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    catch 
                    {
                        result = false;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Checks if the database version is outdated and converts the database to the current version if necessary
            /// </summary>
            public void DatabaseVersionUpgrade()
            {
                // Locking on the singleton keeps two upgrades from converting the same file at
                // once, but any other code that locks this instance also waits here.
                lock (this)
                {
                    DatabaseConvert databaseConvert = new DatabaseConvert(getInstance().DatabaseFile);
                    // A false return from Convert is treated as success here and true as failure.
                    // The backup and original names are kept only on the success path, so after a
                    // failure they keep their previous values, which are null if no upgrade has
                    // succeeded yet.
                    if (!databaseConvert.Convert(requiredDatabaseVersion))
                    {
                        this.databaseFilenameOriginal = databaseConvert.DatabaseOriginalFilename;
                        this.databaseFilenameBackup = databaseConvert.DatabaseBackupFilename;
                        ServerApplication.getInstance().DatabaseConversionSuccess();
                    }
                    else
                    {
                        ServerApplication.getInstance().DatabaseConversionFailed();
                    }
                }
            }

            /// <summary>
            /// Portion of the name of the original database file, before it is converted
            /// </summary>
            public string DatabaseFilenameOriginal
            {
                get
                {
                    return this.databaseFilenameOriginal;
                }
            }

            /// <summary>
            /// Name of the back up database file, that is created before the database file is converted
            /// </summary>
            public string DatabaseFilenameBackup
            {
                get
                {
                    return this.databaseFilenameBackup;
                }
            }
        #endregion
        #region ILogFileAccess Members
            /// <summary>
            /// Indicates whether the log database exists and is larger than the critical size
            /// </summary>
            public bool DatabaseLargerThanCriticalSize 
            { 
                get
                {
                    // The sum is kept in an int. If the tables together exceed int.MaxValue bytes
                    // it overflows to a negative value and the check reports false.
                    int totalSize = 0;

                    for (EventGroup group = 0; group < EventGroup.NumberOfGroups; group++)
                    {
                        totalSize += events[(int)group].TableSize;
                    }
                    // CriticalSize is in megabytes. For example, 100 MB gives 100 * FROM_MB bytes;
                    // this product is also computed in int.
                    if (totalSize > (EventsAccess.FROM_MB * database.CriticalSize))
                    {
                        return true;
                    }
                    return false;
                } 
            }
            
            /// <summary>
            /// Indicates whether the current overflow file exists and is larger than the critical size
            /// </summary>
            public bool OverflowFilesLargerThanCriticalSize 
            { 
                get
                {
                    bool result = false;

                    // Only the current file of each group is examined. The pattern "{0}.{1:D2}"
                    // places the extension after the group name in lower case, as the access classes write
                    // it, e.g. "fault.<ext>"; D2 affects the extension only if OVERFLOW_FILE_EXTENSION is an integer.
                    DirectoryInfo di = new DirectoryInfo(expirations.OverflowFolder);
                    for (int i = 0; i < EventsAccess.NUMBER_EVENT_GROUPS; i++)
                    {
                        EventGroup group = (EventGroup)i;
                        ExpirationInformation info = expirations.GetExpirationInformation(group);

                        FileInfo[] overflowFiles = di.GetFiles(string.Format("{0}.{1:D2}", group.ToString().ToLowerInvariant(), EventsAccess.OVERFLOW_FILE_EXTENSION));
                        if (overflowFiles.Length > 0)
                        {
                            // The limit is widened to long before multiplying, so large megabyte
                            // limits cannot overflow. For example, 3000 MB becomes 3000 * FROM_MB
                            // bytes.
                            long maxSize = info.CriticalSize;
                            maxSize = maxSize * EventsAccess.FROM_MB;
                            // The loop keeps running after one file is over its limit, so the
                            // result is true if any group is over its limit.
                            if (overflowFiles[0].Length > maxSize)
                            {
                                result = true;
                            }
                        }
                    }

                    return result;
                } 
            }
        #endregion
        #region IFlushEvents Members
            /// <summary>
            /// Flushes the events
            /// </summary>
            /// <param name="flushFaultEvents">indicator whether to flush fault events</param>
            /// <param name="flushGeneralEvents">indicator whether to flush general events</param>
            /// <param name="flushCallEvents">indicator whether to flush call events</param>
            public void FlushEvents(bool flushFaultEvents, bool flushGeneralEvents, bool flushCallEvents)
            {
                if (flushFaultEvents)
                {
                    events[(int)EventGroup.Fault].FlushEvents();
                }
                if (flushGeneralEvents)
                {
                    events[(int)EventGroup.General].FlushEvents();
                }
                if (flushCallEvents)
                {
                    events[(int)EventGroup.Call].FlushEvents();
                }
            }			
        #endregion

        #region public methods
            /// <summary>
            /// Establishes all necessary informations.
            /// </summary>
            public void Initialize()
            {
                InitializeEvents();
                // The events are loaded before the file check, so they are in place even when the
                // database cannot be used. The property may also show a message box here.
                if (!DatabaseFileAccessible)
                {
                    OnDatabaseAccess(new DatabaseAccessEventArgs(DatabaseAccessError.DatabaseNotAccessible));
                }
                else
                {
                    // Watchers are started only for a database that can be accessed, and before
                    // the version check, so an incompatible database is still watched for size.
                    InitializeWatchers();
                    if (!DatabaseVersionCompatible)
                    {
                        OnDatabaseAccess(new DatabaseAccessEventArgs(DatabaseAccessError.VersionNotCompatible));
                    }
                    else
                    {
                        if (DatabaseLargerThanCriticalSize)
                        {
                            OnCriticalSizeReached(new CriticalSizeReachedEventArgs(CriticalSizeSource.Database));
                        }
                    }
                }
                // The overflow check runs in every case, even when the database failed, because
                // overflow files are kept apart from the database.
                if (OverflowFilesLargerThanCriticalSize)
                {
                    OnCriticalSizeReached(new CriticalSizeReachedEventArgs(CriticalSizeSource.OverflowFile));
                }
            }
        #endregion

        #region private methods
            /// <summary>
            /// Loads the events for every group
            /// </summary>
            private void InitializeEvents()
            {
                string[] systemNames = connections.SystemNames;
                for (int i = 0; i < EventsAccess.NUMBER_EVENT_GROUPS; i++)
                {
                    events[i].Initialize(systemNames);
                }
            }

            /// <summary>
            /// Creates database and overflow file watchers
            /// </summary>
            private void InitializeWatchers()
            {
                DirectoryInfo di = new DirectoryInfo(database.Path);
                if (di.Exists)
                {
                    FileInfo fi = new FileInfo(database.File);
                    if (fi.Exists)
                    {
                        // The watcher is created only if both the folder and the file exist;
                        // otherwise no database size warnings come from file changes.
                        databaseWatcher = new FileSystemWatcher(database.Path, database.FileShort);
                        databaseWatcher.NotifyFilter = NotifyFilters.Size;
                        databaseWatcher.Changed += new FileSystemEventHandler(databaseWatcher_Changed);
                        databaseWatcher.EnableRaisingEvents = true;
                    }
                }

                di = new DirectoryInfo(expirations.OverflowFolder);
                if (di.Exists)
                {
                    overflowFilesWatcher = new FileSystemWatcher(expirations.OverflowFolder, 
                        string.Format("*.{0}", EventsAccess.OVERFLOW_FILE_EXTENSION));
                }
                else
                {
                    // A missing overflow folder is replaced by the default one: the watcher, the
                    // stored setting and all three groups switch to it, so files are written to
                    // and watched in the same place. If the default folder does not exist either,
                    // the FileSystemWatcher constructor throws.
                    overflowFilesWatcher = new FileSystemWatcher(ExpirationInformation.Default.OverflowFolder,
                        string.Format("*.{0}", EventsAccess.OVERFLOW_FILE_EXTENSION));
                    // NumberOfGroups is passed as the group here, in place of any single group,
                    // because the folder setting applies to every group.
                    expirations.UpdateValue(EventGroup.NumberOfGroups, 
                        ExpirationsAccess.ExpirationColumns.OverflowFileFolder,
                        ExpirationInformation.Default.OverflowFolder);

                    events[(int)EventGroup.Fault].OverflowFolder = ExpirationInformation.Default.OverflowFolder;
                    events[(int)EventGroup.General].OverflowFolder = ExpirationInformation.Default.OverflowFolder;
                    events[(int)EventGroup.Call].OverflowFolder = ExpirationInformation.Default.OverflowFolder;
                }

                overflowFilesWatcher.NotifyFilter = NotifyFilters.Size;
                overflowFilesWatcher.Changed += new FileSystemEventHandler(overflowFilesWatcher_Changed);
                overflowFilesWatcher.EnableRaisingEvents = true;
            }
        #endregion
            
        #region private constructors
            /// <summary>
            /// Prevents a default instance of the LoggingApplicationDatabase class from being created from outside 
            /// (Singleton pattern).
            /// </summary>
            private LoggingApplicationDatabase() 
            { 
                // The options are read first because every access object below is opened on the
                // database file they name. Each group's access object receives that group's
                // expiration data at creation.
                database = new DatabaseOptions();
                this.connections = new ConnectionsAccess(database.File);
                this.expirations = new ExpirationsAccess(database.File);
                this.security = new SecurityAccess(database.File);
                ExpirationInformation expirationInformation = expirations.GetExpirationInformation(EventGroup.Fault);
                events[(int)EventGroup.Fault] = new FaultEventsAccess(database.File, expirationInformation);
                expirationInformation = expirations.GetExpirationInformation(EventGroup.General);
                events[(int)EventGroup.General] = new GeneralEventsAccess(database.File, expirationInformation);
                expirationInformation = expirations.GetExpirationInformation(EventGroup.Call);
                events[(int)EventGroup.Call] = new CallEventsAccess(database.File, expirationInformation);
            }
        #endregion

    #region event methods
            /// <summary>
            /// Ensures any registered event handler for the SettingsChanged event are executed.
            /// </summary>
            /// <param name="arguments">event arguments</param>
            private void OnSettingsChanged(EventArgs arguments)
            {
                // The lock is taken on the delegate that was read when the call was made;
                // subscribing or unsubscribing replaces that object, so this does not serialize
                // raises against changes to the handlers. Handlers run on the caller's thread.
                if (SettingsChanged != null)
                {
                    lock (SettingsChanged)
                    {
                        SettingsChanged(this, arguments);
                    }
                }
            }

            /// <summary>
            /// Ensures any registered event handler for the CriticalSizeReached event are executed.
            /// </summary>
            /// <param name="arguments">event arguments</param>
            private void OnCriticalSizeReached(CriticalSizeReachedEventArgs arguments)
            {
                if (CriticalSizeReached != null)
                {
                    lock (CriticalSizeReached)
                    {
                        CriticalSizeReached(this, arguments);
                    }
                }
            }

            /// <summary>
            /// Ensures any registered event handler for the DatabaseAccess event are executed.
            /// </summary>
            /// <param name="arguments">event arguments</param>
            private void OnDatabaseAccess(DatabaseAccessEventArgs arguments)
            {
                if (DatabaseAccess != null)
                {
                    lock (DatabaseAccess)
                    {
                        DatabaseAccess(this, arguments);
                    }
                }
            }

            /// <summary>
            /// Eventhandler fired when the database file size changes.
            /// </summary>
            private void databaseWatcher_Changed(object sender, FileSystemEventArgs e)
            {
                // FileSystemWatcher runs this on a thread pool thread and can raise it several
                // times for one write, so listeners may get repeated warnings.
                if (DatabaseLargerThanCriticalSize)
                {
                    OnCriticalSizeReached(new CriticalSizeReachedEventArgs(CriticalSizeSource.Database));
                }
            }

            /// <summary>
            /// Eventhandler fired when the overflow files size changes.
            /// </summary>
            private void overflowFilesWatcher_Changed(object sender, FileSystemEventArgs e)
            {
                // This is raised for any overflow file that changes size, but the check covers
                // every group's current file.
                if (OverflowFilesLargerThanCriticalSize)
                {
                    OnCriticalSizeReached(new CriticalSizeReachedEventArgs(CriticalSizeSource.OverflowFile));
                }
            }
        #endregion
    }
}
