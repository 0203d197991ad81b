using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using System.Runtime.Remoting;
using System.ServiceProcess;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Globalization;

using Ixdalin.Praesideo.LoggingApplication.Library;


namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    #region ServerApplication

    /// <summary>
    /// The container for all the components.
    /// </summary>
    sealed class ServerApplication : ServiceBase
    {
        #region Server status

        /// <summary>
        /// Bit flags, one per condition, combined with | and tested with &amp;. OK (zero) means no
        /// condition is set. Anything else puts GetStatus into its error state, including
        /// DatabaseConversionSuccess.
        /// </summary>
        enum Status
        {
            OK = 0x00,

            SettingsChanged = 0x01,

            ConnectionLost = 0x02,

            DatabaseCriticalSize = 0x04,
            
            OverflowCriticalSize = 0x08,

            DatabaseNotAccessible = 0x10,

            DatabaseVersionNotCompatible = 0x20,

            DatabaseConversionSuccess = 0x40,

            DatabaseConversionFailed = 0x80
        }

        #endregion


        #region Private constants

        /// <summary>
        /// Key for incorrect open-interface message in the resource file
        /// </summary>
        private const string INCORRECT_OPEN_INTERFACE_VERSION = "IncorrectOpenInterfaceVersion";

        /// <summary>
        /// Key for Open Interface missing or not registered 
        /// message in the resource file
        /// </summary>
        private const string OPEN_INTERFACE_MISSING_OR_NOT_REGISTERED = "OpenInterfaceMissingOrNotRegistered";

        /// <summary>
        /// Tray icon size.
        /// </summary>
        private const int SYSTRAYICONSIZE = 16;

        #endregion


        #region Private members

        /// <summary>
        /// Reference to the only instance of the server application.
        /// </summary>
        private static readonly ServerApplication singleton = new ServerApplication();

        #endregion


        #region Public constants

        /// <summary>
        /// Resource files for logging application server.
        /// </summary>
        public const string RESOURCE_FILE = "Ixdalin.Praesideo.LoggingApplication.Server.LoggingApplicationServerStrings";

        /// <summary>
        /// THe logging server's name.
        /// </summary>
        public const string LOGGING_SERVER_NAME = "Logging Server";

        /// <summary>
        /// The service's name.
        /// </summary>
        public const string SERVICE_NAME = "Logging Server";

        #endregion


        #region Public events

        /// <summary>
        /// Fired when status changes.
        /// </summary>
        public event StatusChangedEventHandler StatusChanged;


        /// <summary>
        /// Fired when content of database changes.
        /// </summary>
        public event DatabaseContentChangedEventHandler DatabaseContentChanged;

        #endregion


        #region Private member variables

        /// <summary>
        /// The logging application servers.
        /// </summary>
        private LoggingApplicationServerArray servers;

        /// <summary>
        /// The open interface clients.
        /// </summary>
        private OpenInterfaceClientArray clients;

        /// <summary>
        /// The main window.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// The log-on window.
        /// </summary>
        private LogOnWindow logOn;

        /// <summary>
        /// Current status.
        /// </summary>
        private Status status;

        /// <summary>
        /// Keep track if connection is lost from delivery server
        /// </summary>
        private Hashtable connectionLost;

        /// <summary>
        /// The resource manager.
        /// </summary>
        private ResourceManager resourceManager;

        /// <summary>
        /// The open interface.
        /// </summary>
        private PRAESIDEOOPENINTERFACECOMSERVERLib.PraesideoOpenInterfaceClass m_openInterface;

        /// <summary>
        /// The systray icon.
        /// </summary>
        private NotifyIcon notifyIcon;

        /// <summary>
        /// The 'open interface running' systray icon, made once.
        /// </summary>
        private Icon okIconSystray = Icon.FromHandle(new Icon(Resources.App, SYSTRAYICONSIZE, SYSTRAYICONSIZE).ToBitmap().GetHicon());

        /// <summary>
        /// The 'error-condition' systray icon, made once.
        /// </summary>
        private Icon errorIconSystray = Icon.FromHandle(new Icon(Resources.Log_Server_Disc, SYSTRAYICONSIZE, SYSTRAYICONSIZE).ToBitmap().GetHicon());

        /// <summary>
        /// The component container.
        /// </summary>
        private IContainer components;
        

        #endregion


        #region Public methods

        /// <summary>
        /// Get reference to the only instance of the server application.
        /// </summary>
        /// <returns></returns>
		public static ServerApplication getInstance()
		{
            return ServerApplication.singleton;
		}

        /// <summary>
        /// Tell service to exit.
        /// </summary>
        public void Exit()
        {
            // Everything is torn down before the message loop ends, because Application.Exit makes
            // the blocked Application.Run in Initialize return.
            DeInitialize();
			Application.Exit();
        }

        /// <summary>
        /// Log a message.
        /// </summary>
        /// <param name="message">
        /// The message to be logged.
        /// </param>
        public void Log(string message)
        {
            try
            {
                // Failures writing to the event log are ignored, so logging can never stop the
                // service.
                EventLog.WriteEntry(message, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception)
            {
                // Just swallow any exceptions
            }
        }

        /// <summary>
        /// Log a message.
        /// </summary>
        /// <param name="message">
        /// The message to be logged.
        /// </param>
        public void LogInfo(string message)
        {
            try
            {
                // Like Log, but writes at Information level.
                EventLog.WriteEntry(message, System.Diagnostics.EventLogEntryType.Information);
            }
            catch (Exception)
            {
                // Just swallow any exceptions
            }
        }

        /// <summary>
        /// Get the current status.
        /// </summary>
        /// <param name="currentStatus">
        /// The current status.
        /// </param>
        /// <param name="error">
        /// Returns true if the status is in 'error' condition, false otherwise.
        /// </param>
        public void GetStatus(out string[] currentStatus, out bool error)
        {
            // Find language format
            CultureInfo cultureInfo;
            // The main window's chosen language is used once the window exists. Before that, the
            // thread's UI culture is used.
            if (this.mainWindow == null)
            {
                cultureInfo = Thread.CurrentThread.CurrentUICulture;
            }
            else
            {
                cultureInfo = this.mainWindow.MainCulture;
            }

            ArrayList messages = new ArrayList();

            // Assume an error until the final check shows that no flag at all is set.
            error = true;
            if ((status & Status.ConnectionLost) == Status.ConnectionLost)
            {
                // One message per system in connectionLost, so two lost systems give two lines.
                // The reason recorded for each system picks the wording.
                foreach (DictionaryEntry kvp in this.connectionLost)
                {
                    if ((ConnectionReason)kvp.Value == ConnectionReason.BadCredentials)
                    {
                        messages.Add(string.Format(this.resourceManager.GetString(StatusMessage.SM_BadUserNamePassword.ToString(), cultureInfo), kvp.Key.ToString()));
                    }
                    else
                    {
                        messages.Add(string.Format(this.resourceManager.GetString(StatusMessage.SM_ConnectionLostPrefix.ToString(), cultureInfo), kvp.Key.ToString()));
                    }                    
                }
            }
            if ((status & Status.SettingsChanged) == Status.SettingsChanged)
            {
                messages.Add(this.resourceManager.GetString(StatusMessage.SM_OptionsChanged.ToString(), cultureInfo));
            }
            if ((status & Status.DatabaseCriticalSize) == Status.DatabaseCriticalSize)
            {
                messages.Add(this.resourceManager.GetString(StatusMessage.SM_DatabaseCriticalSize.ToString(), cultureInfo));
            }
            if ((status & Status.OverflowCriticalSize) == Status.OverflowCriticalSize)
            {
                messages.Add(this.resourceManager.GetString(StatusMessage.SM_OverflowFileCriticalSize.ToString(), cultureInfo));
            }
            if ((status & Status.DatabaseNotAccessible) == Status.DatabaseNotAccessible)
            {
                messages.Add(this.resourceManager.GetString(StatusMessage.SM_DatabaseNotAccessible.ToString(), cultureInfo));
            }
            if ((status & Status.DatabaseVersionNotCompatible) == Status.DatabaseVersionNotCompatible)
            {
                messages.Add(this.resourceManager.GetString(StatusMessage.SM_DatabaseVersionNotCompatible.ToString(), cultureInfo));
            }
            if ((status & Status.DatabaseConversionSuccess) == Status.DatabaseConversionSuccess)
            {
                messages.Add(string.Format(this.resourceManager.GetString(StatusMessage.SM_DatabaseConversionSuccess.ToString(), cultureInfo),
                                LoggingApplicationDatabase.getInstance().DatabaseFilenameBackup,
                                LoggingApplicationDatabase.getInstance().DatabaseFilenameOriginal));
            }
            if ((status & Status.DatabaseConversionFailed) == Status.DatabaseConversionFailed)
            {
                messages.Add(this.resourceManager.GetString(StatusMessage.SM_DatabaseConversionFailed.ToString(), cultureInfo));
            }
            // The OK text is added only when no bit is set. As a result, an error list and the OK
            // line never appear together.
            if (status == Status.OK)
            {
                error = false;
                messages.Add(this.resourceManager.GetString(StatusMessage.SM_LoggingServerOk.ToString(), cultureInfo));
            }

            // The ArrayList is copied into a typed array so callers get a plain string[]. With
            // status OK, the array holds exactly one element.
            currentStatus = new string[messages.Count];
            messages.CopyTo(currentStatus);
        }

        /// <summary>
        /// Return a single string from resources.
        /// </summary>
        /// <param name="resource">Resource key.</param>
        /// <returns>String value for resource.</returns>
        public string GetResourceString(string resource)
        {
            // Find language format
            CultureInfo cultureInfo;
            // The same culture choice as in GetStatus. The result is null when the key is missing
            // from the resources.
            if (this.mainWindow == null)
            {
                cultureInfo = Thread.CurrentThread.CurrentUICulture;
            }
            else
            {
                cultureInfo = this.mainWindow.MainCulture;
            }

            return this.resourceManager.GetString(resource, cultureInfo);
        }

        /// <summary>
        /// 'Open interface running' icon.
        /// </summary>
        public Icon OkIcon
        {
            get
            {
                return Resources.App;
            }
        }

        /// <summary>
        /// 'Open interface running' icon for systray.
        /// </summary>
        public Icon OkIconSystray
        {
            get
            {
                // Made once at the tray's size (16×16, or the nearest the icon holds) through a
                // bitmap and GetHicon, and handed out again: the tray disposes and copies anew the
                // bitmap it paints, on the thread that sets its icon, only when given another
                // icon, and the copy is quick, as the icon's bitmap is made with it.
                return okIconSystray;
            }
        }

        /// <summary>
        /// 'Error-condition' icon.
        /// </summary>
        public Icon ErrorIcon
        {
            get
            {
                return Resources.Log_Server_Disc;
            }
        }

        /// <summary>
        /// 'Error-condition' icon for systray.
        /// </summary>
        public Icon ErrorIconSystray
        {
            get
            {
                // Made once, like OkIconSystray, from the error icon.
                return errorIconSystray;
            }
        }

        /// <summary>
        /// Disposing components disposes the NotifyIcon added to it in InitializeComponent, which
        /// removes the tray icon.
        /// </summary>
        public void Dispose() 
        {
            components.Dispose();
        }

        /// <summary>
		/// Initialize the components.
		/// </summary>
		public void Initialize()
        {
            // Check version of open interface dll, if not correct version exit application
            if (!CheckOpenInterfaceVersion())
            {
                // When the version check fails, the tray icon is removed and Initialize returns
                // before any database, client or remoting setup.
                Dispose();
                return;
            }

            // Get current database settings
            LoggingApplicationDatabase database = LoggingApplicationDatabase.getInstance();

            // Create main window
            mainWindow = new MainWindow();

            // The main window must exist before this call, because SetLoggingStatus reads
            // mainWindow.InvokeRequired. The call also sets the first tray icon and status text.
            SetLoggingStatus();

			// Create application servers
			servers = LoggingApplicationServerArray.getInstance();

            // Register for settings changed event
            database.SettingsChanged += new EventHandler(LoggingApplicationDatabase_SettingsChanged);

            // Register for critical size reached event
            database.CriticalSizeReached += new CriticalSizeReachedEventHandler(LoggingApplicationDatabase_CriticalSizeReached);

            // Register for database access event
            database.DatabaseAccess += new DatabaseAccessEventHandler(LoggingApplicationDatabase_DatabaseAccess);

			// Initialize database
			database.Initialize();

            // Add event to database that Logging server has started
            database.WriteEvent(ServerApplication.LOGGING_SERVER_NAME, "Logging Server started", "", "", DateTime.Now.GetHashCode());

            // Create open interface clients
            clients = OpenInterfaceClientArray.getInstance();

            // Register for connection established and broken events
            clients.ConnectionBroken += new ConnectionEventHandler(clients_ConnectionBroken);
            // Handlers are attached before clients.Initialize. Connection events raised while the
            // clients start up are therefore not missed.
            clients.ConnectionEstablished += new ConnectionEventHandler(clients_ConnectionEstablished);

            // Initialize clients
            clients.Initialize();

            // Register the ILoggingApplicationFactory class on the
            // remoting system.
            string configurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

            try
            {
                // Reads the remoting channels from the program's configuration file, the
                // executable's name with ".config" appended, beside it, whatever the current
                // directory (a service's is the system folder).
                RemotingConfiguration.Configure(configurationFile, false);
                // Each singleton type is served at a fixed URI, which remote clients must use
                // unchanged.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(LoggingApplicationFactory), "LoggingApplicationFactory", WellKnownObjectMode.Singleton);
                // DetectorHelper is published only so that another process can check whether a
                // server is already running.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(DetectorHelper), "DetectorHelper", WellKnownObjectMode.Singleton);

                // Display main window.
                Application.Run();
            }
            catch (RemotingException)
            {
                // Remoting errors raised while running the message loop are also caught here. They
                // end in the same shutdown.
                MessageBox.Show(null, getInstance().GetResourceString("RemotingError"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DeInitialize();
                Dispose();
            }
		}

        /// <summary>
        /// Notify database content has been changed.
        /// </summary>
        public void DatabaseContentHasChanged()
        {
            OnDatabaseContentChanged();
        }

        /// <summary>
        /// Notify database conversion has been completed successful.
        /// </summary>
        public void DatabaseConversionSuccess()
        {
            LoggingApplicationDatabase_DatabaseConversionComplete(this, false);
        }

        /// <summary>
        /// Notify database conversion failed.
        /// </summary>
        public void DatabaseConversionFailed()
        {
            LoggingApplicationDatabase_DatabaseConversionComplete(this, true);
        }

        #endregion

        #region Protected methods
		
        protected override void OnStart(string[] args)
        {
            // Just to prevent error dialog on installation
            Log("Starting service");

            // Initialize ends in Application.Run, which blocks until Exit is called. It runs on a
            // thread of its own, so that OnStart returns to the service manager.
            base.OnStart(args);
            Thread initializeThread = new Thread(new ThreadStart(Initialize));
            initializeThread.SetApartmentState(ApartmentState.STA);
            initializeThread.IsBackground = true;
            initializeThread.Start();
        }

        protected override void OnStop()
        {
            // Just to prevent error dialog on installation
            Log("Stopping service");
            
            // DeInitialize also disposes components. Calling Exit or OnStop more than once repeats
            // the stop event and the disposals.
            DeInitialize();
            
            base.OnStop();
        }
        
        #endregion

        #region Private methods

        /// <summary>
        /// Hide constructor in singleton.
        /// </summary>
        private ServerApplication()
		{
            resourceManager = new ResourceManager(ServerApplication.RESOURCE_FILE, typeof(ServerApplication).Assembly);
			// Every bit starts cleared, so the first status shown is OK.
			status = Status.OK;
			connectionLost = new Hashtable();
			// The tray icon is created and made visible in the constructor, before the version
			// check runs.
			InitializeComponent();

            // We must name our service here
            this.ServiceName = ServerApplication.SERVICE_NAME;
		}

        /// <summary>
        /// Deinitialize everything (free memory) before exiting.
        /// </summary>
        private void DeInitialize()
        {
            // Get current database settings
            LoggingApplicationDatabase database = LoggingApplicationDatabase.getInstance();

            // Unregister for settings changed event
            database.SettingsChanged -= new System.EventHandler(LoggingApplicationDatabase_SettingsChanged);

            // Unregister for critical size reached event
            database.CriticalSizeReached -= new CriticalSizeReachedEventHandler(LoggingApplicationDatabase_CriticalSizeReached);

            // Unregister for database access event
            database.DatabaseAccess -= new DatabaseAccessEventHandler(LoggingApplicationDatabase_DatabaseAccess);

            // Add event to database that Logging server has ended
            database.WriteEvent(ServerApplication.LOGGING_SERVER_NAME, "Logging Server stopped", "", "", DateTime.Now.GetHashCode());

            // Free database
            database.Dispose();

            // Deinitialize clients; both are unset when Initialize stopped at the version check
            if (clients != null)
            {
                clients.Deinitialize();
            }

            // Destroy application servers
            if (servers != null)
            {
                servers.Dispose();
            }
            components.Dispose();
        }

        /// <summary>
        /// Handle database's settings changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arguments"></param>
        private void LoggingApplicationDatabase_SettingsChanged(object sender, EventArgs arguments)
        {
            // Check if status has changed
            Status newStatus;
            // Locks this instance because the database, client and conversion handlers may run on
            // different threads. Each does a read-modify-write of status under the same lock.
            lock (this)
            {
                newStatus = status | Status.SettingsChanged;
                // The status is refreshed only when the flag was not already set. Repeated
                // settings-changed events therefore cause no extra icon or window updates.
                if (status != newStatus)
                {
                    status = newStatus;
                    SetLoggingStatus();
                }
            }
        }

        /// <summary>
        /// Handle database's databsase accesss event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arguments"></param>
        private void LoggingApplicationDatabase_DatabaseAccess(object sender, DatabaseAccessEventArgs arguments)
        {
            // Check if database access condition has changed
            Status newStatus;
            lock (this)
            {
                newStatus = status;
                // Causes other than the two listed leave newStatus equal to status, so nothing
                // changes. This handler only ever sets flags and never clears them.
                switch (arguments.Cause)
                {
                    case DatabaseAccessError.DatabaseNotAccessible:
                        newStatus = status | Status.DatabaseNotAccessible;
                        break;

                    case DatabaseAccessError.VersionNotCompatible:
                        newStatus = status | Status.DatabaseVersionNotCompatible;
                        break;
                }

                if (status != newStatus)
                {
                    status = newStatus;
                    SetLoggingStatus();
                }
            }
        }

        /// <summary>
        /// Handle database's critical size reached event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arguments"></param>
        private void LoggingApplicationDatabase_CriticalSizeReached(object sender, CriticalSizeReachedEventArgs arguments)
        {
            // Check if critial size condition has changed
            Status newStatus;
            lock (this)
            {
                newStatus = status;
                // Any source other than Database or OverflowFile leaves status unchanged. Neither
                // flag is cleared here.
                switch (arguments.Source)
                {
                    case CriticalSizeSource.Database:
                        newStatus = status | Status.DatabaseCriticalSize;
                        break;

                    case CriticalSizeSource.OverflowFile:
                        newStatus = status | Status.OverflowCriticalSize;
                        break;
                }

                if (status != newStatus)
                {
                    status = newStatus;
                    SetLoggingStatus();
                }
            }
        }

        /// <summary>
        /// Handle database conversion is complete event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="conversionError"></param>
        private void LoggingApplicationDatabase_DatabaseConversionComplete(object sender, bool conversionError)
        {
            // Check if conversion status has changed
            Status newStatus;
            lock (this)
            {
                // Unlike the other handlers, this one replaces the status instead of OR-ing into
                // it. A conversion result clears every earlier flag but ConnectionLost, which stays
                // while connectionLost has entries: no repeat event would set it again.
                newStatus = status & Status.ConnectionLost;
                if (!conversionError)
                {
                    newStatus |= Status.DatabaseConversionSuccess;
                }
                else
                {
                   newStatus |= Status.DatabaseConversionFailed;  
                }

                // Reporting the same conversion result twice in a row does not refresh the status
                // a second time.
                if (status != newStatus)
                {
                    status = newStatus;
                    SetLoggingStatus();
                }
            }
        }

        /// <summary>
        /// Initialize the components.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            notifyIcon = new NotifyIcon(this.components);
            // Mono's NotifyIcon(IContainer) does not add itself: without this, disposing components
            // leaves the icon to a finalizer that runs after the message loop is gone.
            components.Add(notifyIcon);

            // Update notify icon
            this.notifyIcon.Text = "";
            this.notifyIcon.Visible = true;

            // Register for systray double-click.
            notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
        }

        /// <summary>
        /// Handle client connection lost event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arguments"></param>
        private void clients_ConnectionBroken(object sender, ConnectionEventArgs arguments)
        {
            lock (this)
            {
                // The first loss for a system records its reason and raises ConnectionLost.
                if (!this.connectionLost.Contains(arguments.SystemName))
                {
                    this.connectionLost.Add(arguments.SystemName, arguments.Reason);
                    this.status |= Status.ConnectionLost;
                    SetLoggingStatus();
                }
                else if ((ConnectionReason)this.connectionLost[arguments.SystemName] != arguments.Reason)
                {
                    this.connectionLost[arguments.SystemName] = arguments.Reason;
                    this.status |= Status.ConnectionLost;
                    SetLoggingStatus();
                }
            }
        }

        /// <summary>
        /// Handle client connection established event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arguments"></param>
        private void clients_ConnectionEstablished(object sender, ConnectionEventArgs arguments)
        {
            lock (this)
            {
                // Removing a system that was never recorded does nothing in a Hashtable.
                this.connectionLost.Remove(arguments.SystemName);
                // ConnectionLost is cleared only when no system remains lost. If A and B are lost
                // and A reconnects, the flag stays set because of B.
                if (this.connectionLost.Count == 0)
                {
                    this.status &= ~Status.ConnectionLost;
                }
                // The status is refreshed even when the flag stays set, so the message for the
                // reconnected system disappears.
                SetLoggingStatus();
            }
        }

        /// <summary>
        /// Set current logging status.
        /// </summary>
        private void SetLoggingStatus()
        {
            // Get status

            bool error;
            string[] statusText;
            GetStatus(out statusText, out error);

            // Update systray icon

            Icon statusIcon;
            if (error)
            {
                notifyIcon.Icon = this.ErrorIconSystray;
                statusIcon = this.ErrorIcon;
            }
            else
            {
                notifyIcon.Icon = this.OkIconSystray;
                statusIcon = this.OkIcon;
            }

            // Update main window

            if (mainWindow.InvokeRequired)
            {
                // We are running on a different thread
                // BeginInvoke does not wait, so the handler can release its lock without blocking
                // on the UI thread.
                mainWindow.BeginInvoke(new LoggingStatusEventHandler(mainWindow.SetLoggingStatus), new object[] { this, statusText, statusIcon });

                // Set convert database button; using another delegate, when update again fails we need to clear the statement
                if ((status & Status.DatabaseVersionNotCompatible) == Status.DatabaseVersionNotCompatible)
                {
                    mainWindow.BeginInvoke(new EnableConvertDatabase(mainWindow.SetConvertDatabaseEnabled), new object[] { this, true });
                }
            }
            else
            {
                // Same thread
                mainWindow.SetLoggingStatus(this, statusText, statusIcon);

                // Set convert database button; using another delegate, when update again fails we need to clear the statement
                if ((status & Status.DatabaseVersionNotCompatible) == Status.DatabaseVersionNotCompatible)
                {
                    mainWindow.SetConvertDatabaseEnabled(this, true);
                }
            }

            // Notify others
            OnStatusChanged(new StatusChangedEventArgs(statusText, error));
        }

        /// <summary>
        /// Fire event when status changes.
        /// </summary>
        /// <param name="arguments">
        /// The new status.
        /// </param>
        private void OnStatusChanged(StatusChangedEventArgs arguments)
        {
            if (StatusChanged != null) StatusChanged(this, arguments);   
        }
        
        /// <summary>
        /// Fire event when database content changes.
        /// </summary>
        private void OnDatabaseContentChanged()
        {
            if (DatabaseContentChanged != null) DatabaseContentChanged(this, null);   
        }

        /// <summary>
        /// Handle double-click on systray.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void notifyIcon_DoubleClick(object sender, System.EventArgs e)
        {
			// Double-clicking a visible window only restores it and brings it forward.
			if (mainWindow.Visible)
			{
				mainWindow.WindowState = FormWindowState.Normal;
				mainWindow.Activate();
			}
            else if (logOn != null)
            {
                logOn.Activate();
            }
            else
            {
                // Check for security information
                LoggingApplicationDatabase database = LoggingApplicationDatabase.getInstance();
                string userName = database.getSecurity().GetUserName(UserType.LoggingServer);
                // An empty user name means no log-on is configured, so the window opens directly.
                if (userName.Length == 0)
                {
                    mainWindow.Visible = true;
                    mainWindow.Activate();
                }
                else
                {
                    logOn = new LogOnWindow();
                    // ShowDialog blocks until the dialog closes. Only OK reveals the main window,
                    // and the dialog is released whatever the result.
                    DialogResult result = logOn.ShowDialog(mainWindow);
                    if (result == DialogResult.OK)
                    {
                        mainWindow.Visible = true;
                        mainWindow.Show();
                    }
                    logOn.Dispose();
                    logOn = null;
                }
            }
		}

        /// <summary>
        /// This method checks that the version of praesideo open interface matches 
        /// this version of logging server. If the open interface version isn't 
        /// compatible then the application is shutdown with message box.
        /// </summary>
        /// <returns>True if open interface version is correct.</returns>
        private bool CheckOpenInterfaceVersion()
        {
            bool returnStatus = false;

            try
            {
                // Creating the COM object throws when the interface is not registered. The catch
                // below handles that case.
                m_openInterface = new PRAESIDEOOPENINTERFACECOMSERVERLib.PraesideoOpenInterfaceClass();
                string apiVersion = m_openInterface.getVersion();

                Version productVersion = new Version(Application.ProductVersion);
                string assemblyVersion = productVersion.Major + "." + productVersion.Minor.ToString("d2") + "." + productVersion.Build.ToString();

                // if different versions, prompt user and exit
                if (!apiVersion.Equals(assemblyVersion))
                {
                    // Prompt user that the version numbers don't match and exit
                    MessageBox.Show(null,
                        string.Format(getInstance().GetResourceString(INCORRECT_OPEN_INTERFACE_VERSION), apiVersion, assemblyVersion),
                        Application.ProductVersion,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                else
                {
                    returnStatus = true; //versions match so we retrun true;
                }
            }
            catch
            {
                //display a message box and exit
                MessageBox.Show(null, getInstance().GetResourceString(OPEN_INTERFACE_MISSING_OR_NOT_REGISTERED), Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // True only when the COM object was created and its version string matched.
            return returnStatus;
        }
        
        #endregion


        #region Helper classes

        /// <summary>
        /// Helper class to detect if server is already started.
        /// </summary>
        internal sealed class DetectorHelper : MarshalByRefObject
        {
            #region Constructors

            public DetectorHelper()
            {}

            #endregion
        }

        #endregion
    }    
    #endregion
}
