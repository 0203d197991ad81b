using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Library;


namespace Ixdalin.Praesideo.LoggingApplication.Client
{
	/// <summary>
	/// Main window of the logging viewer.
	/// </summary>
	public class MainWindow : Form
	{
		internal struct ColumnInformation
		{
			public int widthPercentage;
			public int minimumColumnWidthForWrapping;
			public string resourceHeaderString;

			public ColumnInformation (int percentage, int wrappingWidth, string resourceString)
			{
				widthPercentage              = percentage;
				minimumColumnWidthForWrapping = wrappingWidth;
				resourceHeaderString         = resourceString;
			}
		}

		private const int COUNT_QUERY_FACTOR = 40;
		private const int FAULT_EVENT_TIME_COLUMN    = 3;
		private const int FAULT_EVENT_STATUS_COLUMN  = 1;
		private const int GENERAL_EVENT_TIME_COLUMN  = 2;
		private const int CALL_EVENT_TIME_COLUMN     = 3;
		private const string STATUS_RESET = "StatusReset";
		private const string ACKNOWLEDGE_FAILED       = "AcknowledgeFailed";
		private const string RESET_FAILED             = "ResetFailed";
		private const string EXPORT_FAILED            = "ExportFailed";
		private const string GENERAL_SERVER_ERROR     = "GeneralServerError";
		private const string NROF_HISTORICAL_EVENTS   = "NrOfHistoricalEvents";
		private const string HISTORICAL_BLOCK_VIEW    = "HistoricalBlockView";
		private const string SELECTED_EVENT           = "SelectedEvent";
		private const string RECENT_EVENTS            = "RecentEvents";
		private const string DEFAULT_SORT             = "[Event Time] DESC, [ID] DESC";
		private const int GRID_BORDER_WIDTH = 2;
		private const int ROW_HEADERS_WIDTH = 15;
		private const float TOP_MARGIN = 30.0F;
		private const int DEFAULT_PORT_NUMBER = 9451;
		private const string GET_RECENT_EVENTS        = "GetRecentEvents";
		private const string GET_HISTORICAL_EVENTS    = "GetHistoricalEvents";
		private const string CONNECTING_TO_SERVER     = "ConnectingToServer";
		private const string LOGGING_SERVER_VIEWER_OK = "LoggingServerViewerOk";
		private const string NO_CONTACT_WITH_LOGGING_SERVER = "NoContactWithLoggingServer";
		private const string FAILED_EVENT_HANDLING    = "FailedEventHandling";
		private const string VIEWING_RECENT_EVENTS    = "ViewingRecentEvents";
		private const string VIEWING_HISTORICAL_EVENTS    = "ViewingHistoricalEvents";
		private const string RESOURCE_FILE = "Ixdalin.Praesideo.LoggingApplication.Client.LoggingApplicationClient";
		private const string SYSTEM_NAME = "System Name";
		private const string EVENT_TIME = "Event Time";
		private const string CH_SYSTEMNAME = "ColumnHeader_SystemName";
		private const string CH_STATUS = "ColumnHeader_Status";
		private const string CH_EVENTTYPE = "ColumnHeader_EventType";
		private const string CH_CALLID = "ColumnHeader_CallID";
		private const string CH_EVENTTIME = "ColumnHeader_EventTime";
		private const string CH_EVENTORIGINATOR = "ColumnHeader_EventOriginator";
		private const string CH_ACKNOWLEDGETIME = "ColumnHeader_AcknowledgeTime";
		private const string CH_ACKNOWLEDGEORIGINATOR = "ColumnHeader_AcknowledgeOriginator";
		private const string CH_RESOLVETIME = "ColumnHeader_ResolveTime";
		private const string CH_RESOLVEORIGINATOR = "ColumnHeader_ResolveOriginator";
		private const string CH_RESETTIME = "ColumnHeader_ResetTime";
		private const string CH_RESETORIGINATOR = "ColumnHeader_ResetOriginator";
		private const string CH_EXTRAINFORMATION = "ColumnHeader_ExtraInformation";
		private const string CH_EMPTY = "ColumnHeader_Empty";
		private const string SHOW_ACTIVE_FAULTS = "ShowActiveFaults";
		private const string SHOW_ALL_FAULTS    = "ShowAllFaults";

		// The only instance of the MainWindow singleton
		private static MainWindow singleton = null;
		private readonly string CONFIGURATION_FILE = string.Format ("{0}.config", Application.ExecutablePath.Replace (Application.StartupPath, "")).Trim (new char[]{ '\\', '/' });

		// general decleration
		private LoggingStatusWindow loggingStatusWindow;
		private int[][] primaryKeyIndices = new int[(int)EventGroup.NumberOfGroups][];
		private int numberOfPagesToPrint;
		private int currentPrintPage = 1;
		private float printerYPosition;
		private bool viewingRecentEvents;
		private bool showResetEvent = true;
		private int maxNumberRecentEvents;
		static private ColumnInformation[,] columns;

		// viewing historical events
		private DateTime historicalStartDate;
		private DateTime historicalEndDate;
		private ResourceManager resourceManager;

		private DataSet dataGeneralEvents;
		private int historicalGeneralEventsBlock;
		private int countHistoricalGeneralEvents;

		private DataSet dataCallEvents;
		private int historicalCallEventsBlock;
		private int countHistoricalCallEvents;

		private int historicalBlockSize;

		private DataSet dataFaultEvents;
		private int historicalFaultEventsBlock;
		private int countHistoricalFaultEvents;

		private Hashtable historicalCallData;
		private Hashtable historicalFaultData;
		private Hashtable historicalGeneralData;
		private int currentHistoricalCallBlockStart;
		private int currentHistoricalFaultBlockStart;
		private int currentHistoricalGeneralBlockStart;

		private EventGrid viewFaultEvents;
		private EventGrid viewCallEvents;
		private EventGrid viewGeneralEvents;

		private Thread historicalEventsThread;
		private DateTime startDate;
		private DateTime endDate;

		private ProgressWindow progress;

		// logging server connection
		private ILoggingApplicationServer server;
		private ILoggingApplicationFactory factory;
		private EventRepeater eventRepeater;
		internal sealed class HistoryData
		{
			public DateTime startDate;
			public DateTime endDate;
			public int      nrEvents;

			public void Reset ()
			{
				startDate = DateTime.Now;
				endDate   = DateTime.Now;
				nrEvents  = 0;
			}
		}

		// login information for setting a lock
		private bool loggedOn;

		// server information (server seem to be alive or not)
		private bool serverOk;
		private bool appRunning;
		private Thread keepAliveThread;

		// reasons why the logging server does not function properly
		private ArrayList status = new ArrayList ();

		private System.Windows.Forms.MenuStrip mainMenu;

		private System.Windows.Forms.ToolStripMenuItem menuFile;
		private System.Windows.Forms.ToolStripMenuItem menuOptions;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem menuExport;
		private System.Windows.Forms.ToolStripMenuItem menuPrint;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem menuExit;

		private System.Windows.Forms.ToolStripMenuItem menuView;
		private System.Windows.Forms.ToolStripMenuItem menuRecentEvents;
		private System.Windows.Forms.ToolStripMenuItem menuHistoricalEvents;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem menuRefresh;
		private System.Windows.Forms.ToolStripMenuItem menuSystem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem menuAllSystems;
		private System.Windows.Forms.ToolStripMenuItem menuAction;
		private System.Windows.Forms.ToolStripMenuItem menuAcknowledge;
		private System.Windows.Forms.ToolStripMenuItem menuReset;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem menuLogOff;
		private System.Windows.Forms.ToolStripMenuItem menuHelp;
		private System.Windows.Forms.ToolStripMenuItem menuAbout;

		private System.Windows.Forms.PrintDialog printDialog;
		private System.Drawing.Printing.PrintDocument printDocument;

		private System.Windows.Forms.Timer timerStart;
		private System.Windows.Forms.Timer timerGetHistoricalEvents;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.StatusBarPanel positionPanel;
		private System.Windows.Forms.StatusBarPanel recordsPanel;
		private System.Windows.Forms.StatusBarPanel blockPanel;
		private System.Windows.Forms.StatusBarPanel actionPanel;
		private System.Windows.Forms.Button previousBlockButton;
		private System.Windows.Forms.Button nextBlockButton;

		private System.Windows.Forms.Button loggingStatus;
		private System.Windows.Forms.TabControl mainPage;
		private System.Windows.Forms.TabPage faultEventsPage;
		private System.Windows.Forms.TabPage callEventsPage;
		private System.Windows.Forms.TabPage generalEventsPage;

		private IContainer components;
		private System.Windows.Forms.Button hideShowEventButton;

		public static MainWindow getInstance ()
		{
			if (singleton == null) {
				singleton = new MainWindow ();
			}
			return singleton;
		}

		/// <summary>
		/// Log on at the logging server with the given user name and password.
		/// </summary>
		/// <param name="userName">The name of the user</param>
		/// <param name="password">The password of the user</param>
		/// <returns>True when the logging server accepted the log on</returns>
		public bool LogOn (string userName, string password)
		{
			byte[] passwordBytes = new byte[password.Length];
			char[] passwordChars = password.ToCharArray ();
			for (int i = 0; i < passwordChars.Length; i ++) {
				passwordBytes[i] = (byte)passwordChars[i];
			}
			SHA1 sha = new SHA1CryptoServiceProvider ();
			byte[] passwordHash = sha.ComputeHash (passwordBytes);

			bool result = false;
			try {
				result = server.LogOn (userName, passwordHash);
			} catch (SocketException) {
				ServerNotOk ();
			} catch (RemotingException) {
				ServerNotOk ();
			} catch (Exception) {
				ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
			}
			return result;
		}

		/// <summary>
		/// The icon shown when the logging server works normally.
		/// </summary>
		public Icon OkIcon {
			get {
				return Resources.App;
			}
		}

		/// <summary>
		/// The icon shown when the logging server does not work properly.
		/// </summary>
		public Icon ErrorIcon {
			get {
				return Resources.Log_Viewer_Disc;
			}
		}

		/// <summary>
		/// Get a localized string from the resources.
		/// </summary>
		/// <param name="resource">The name of the resource string</param>
		/// <returns>The localized string</returns>
		public string GetResourceString (string resource)
		{
			return resourceManager.GetString (resource);
		}

		/// <summary>
		/// Show the number of the selected event in the status bar when the grid
		/// is on the currently selected page.
		/// </summary>
		/// <param name="gridName">The name of the grid in which the event is selected</param>
		/// <param name="eventNr">The number of the selected event</param>
		public void SetSelectedEventNr (string gridName, int eventNr)
		{
			bool visibleGrid = false;
			if (gridName == viewFaultEvents.Name && mainPage.SelectedTab.Name == faultEventsPage.Name) {
				visibleGrid = true;
			} else if (gridName == viewCallEvents.Name && mainPage.SelectedTab.Name == callEventsPage.Name) {
				visibleGrid = true;
			} else if (gridName == viewGeneralEvents.Name && mainPage.SelectedTab.Name == generalEventsPage.Name) {
				visibleGrid = true;
			}
			if (visibleGrid) {
				if (eventNr > 0) {
					actionPanel.Text = String.Format (GetResourceString (SELECTED_EVENT), eventNr.ToString ());
				} else {
					actionPanel.Text = "";
				}
			}
		}

		/// <summary>
		/// Events changed at the logging server are added to or updated in the recent events.
		/// </summary>
		/// <param name="sender">The object that sends the event</param>
		/// <param name="arguments">The changed events</param>
		public void eventRepeater_EventChanged (object sender, EventChangedEventArgs[] arguments)
		{
			if (viewingRecentEvents) {
				if (InvokeRequired) {
					MultiEventChangedEventHandler eh = new MultiEventChangedEventHandler (eventRepeater_EventChanged);
					Invoke (eh, new object[] { sender, arguments });
					return;
				}
				try {
					lock (this) {
						viewCallEvents.SuspendLayout ();
						viewGeneralEvents.SuspendLayout ();
						viewFaultEvents.SuspendLayout ();
						for (int i = 0; i < arguments.Length; i ++) {
							switch (arguments[i].Group) {
								case EventGroup.Fault:
									UpdateRow (viewFaultEvents, dataFaultEvents, arguments[i].Group, arguments[i].ItemArray);
									if (mainPage.SelectedTab.Name == faultEventsPage.Name) {
										blockPanel.Text = String.Format (GetResourceString (RECENT_EVENTS), dataFaultEvents.Tables[0].DefaultView.Count);
									}
									break;
								case EventGroup.General:
									UpdateRow (viewGeneralEvents, dataGeneralEvents, arguments[i].Group, arguments[i].ItemArray);
									if (mainPage.SelectedTab.Name == generalEventsPage.Name) {
										blockPanel.Text = String.Format (GetResourceString (RECENT_EVENTS), dataGeneralEvents.Tables[0].DefaultView.Count);
									}
									break;
								case EventGroup.Call:
									UpdateRow (viewCallEvents, dataCallEvents, arguments[i].Group, arguments[i].ItemArray);
									if (mainPage.SelectedTab.Name == callEventsPage.Name) {
										blockPanel.Text = String.Format (GetResourceString (RECENT_EVENTS), dataCallEvents.Tables[0].DefaultView.Count);
									}
									break;
							}
						}
						viewCallEvents.ResumeLayout (true);
						viewGeneralEvents.ResumeLayout (true);
						viewFaultEvents.ResumeLayout (true);
					}
				} catch (Exception) {
					ShowMessageBox (GetResourceString (FAILED_EVENT_HANDLING), MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// The status of the logging server changed.
		/// </summary>
		/// <param name="sender">The object that sends the event</param>
		/// <param name="arguments">The new status of the logging server</param>
		public void eventRepeater_StatusChanged (object sender, StatusChangedEventArgs arguments)
		{
			if (InvokeRequired) {
				StatusChangedEventHandler eh = new StatusChangedEventHandler (eventRepeater_StatusChanged);
				Invoke (eh, new object[] { sender, arguments });
				return;
			}
			status.Clear ();
			if (arguments.Error) {
				status.AddRange (arguments.Status);
				loggingStatus.BackColor = Color.Red;
				Icon = ErrorIcon;
			} else {
				loggingStatus.BackColor = SystemColors.Control;
				Icon = OkIcon;
			}

			// update the logging status window
			if (loggingStatusWindow != null) {
				loggingStatusWindow.SetLoggingStatus (GetCurrentStatus ());
			}
		}

		/// <summary>
		/// The content of the database of the logging server changed, so the
		/// viewed events are retrieved again.
		/// </summary>
		/// <param name="sender">The object that sends the event</param>
		/// <param name="arguments">The event arguments</param>
		public void eventRepeater_DatabaseContentChanged (object sender, EventArgs arguments)
		{
			if (InvokeRequired) {
				DatabaseContentChangedEventHandler eh = new DatabaseContentChangedEventHandler (eventRepeater_DatabaseContentChanged);
				Invoke (eh, new object[] { sender, arguments });
				return;
			}
			this.Refresh ();
			if (serverOk) {
				if (viewingRecentEvents) {
					this.Cursor = Cursors.WaitCursor;
					UpdateStatusBar (GET_RECENT_EVENTS);
					try {
						GetRecentEventsFromServer ();
					} catch (SocketException) {
						ServerNotOk ();
					} catch (RemotingException) {
						ServerNotOk ();
					} catch (Exception) {
						ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
					}
					ClearStatusBar ();
					this.Cursor = Cursors.Default;
					mainPage_SelectedIndexChanged (null, null);
					System.GC.Collect ();
				} else {
					historicalEventsRefresh ();
				}
			}
		}

		private MainWindow ()
		{
			this.resourceManager = new ResourceManager(RESOURCE_FILE, typeof(MainWindow).Assembly);
			Icon = OkIcon;

			// Required for Windows Form Designer support
			InitializeComponent ();
			InitializeAddOnComponent ();
			RemotingConfiguration.Configure (CONFIGURATION_FILE, false);

			// restore the size, location and state of the window when
			// it was closed
			Size = PersistentSettings.getInstance ().WindowSize;
			Location = PersistentSettings.getInstance ().WindowLocation;
			WindowState = PersistentSettings.getInstance ().WindowState;
			this.timerStart.Interval = 1000;
			this.timerStart.Enabled = true;
		}

		static MainWindow ()
		{
			// column layout per event group: fault, general and call events
			columns = new ColumnInformation[,] {
				{
					new ColumnInformation (6, 0, CH_SYSTEMNAME),
					new ColumnInformation (7, 0, CH_STATUS),
					new ColumnInformation (9, 16, CH_EVENTTYPE),
					new ColumnInformation (7, 6, CH_EVENTTIME),
					new ColumnInformation (9, 0, CH_EVENTORIGINATOR),
					new ColumnInformation (7, 6, CH_ACKNOWLEDGETIME),
					new ColumnInformation (9, 0, CH_ACKNOWLEDGEORIGINATOR),
					new ColumnInformation (7, 6, CH_RESOLVETIME),
					new ColumnInformation (9, 0, CH_RESOLVEORIGINATOR),
					new ColumnInformation (7, 6, CH_RESETTIME),
					new ColumnInformation (9, 0, CH_RESETORIGINATOR),
					new ColumnInformation (14, 16, CH_EXTRAINFORMATION),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY)
				},
				{
					new ColumnInformation (20, 0, CH_SYSTEMNAME),
					new ColumnInformation (20, 16, CH_EVENTTYPE),
					new ColumnInformation (15, 6, CH_EVENTTIME),
					new ColumnInformation (15, 0, CH_EVENTORIGINATOR),
					new ColumnInformation (30, 16, CH_EXTRAINFORMATION),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY)
				},
				{
					new ColumnInformation (20, 0, CH_SYSTEMNAME),
					new ColumnInformation (15, 16, CH_EVENTTYPE),
					new ColumnInformation (5, 6, CH_CALLID),
					new ColumnInformation (15, 6, CH_EVENTTIME),
					new ColumnInformation (15, 0, CH_EVENTORIGINATOR),
					new ColumnInformation (30, 16, CH_EXTRAINFORMATION),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY),
					new ColumnInformation (0, 0, CH_EMPTY)
				}
			};
		}

		private void Initialize ()
		{
			appRunning = true;
			this.Cursor = Cursors.WaitCursor;
			// connect to logging server and request recent events
			UpdateStatusBar (CONNECTING_TO_SERVER);
			try {
				viewingRecentEvents = true;
				menuAction.Enabled = true;
				InitializeServer ();
				InitializeSystemMenu ();
				ServerOk ();
			} catch {
				// empty dataset (+set all datagrids to no data)
				// because of restoring settings
				lock (this) {
					ClearDataSet (dataCallEvents);
					ClearDataSet (dataFaultEvents);
					ClearDataSet (dataGeneralEvents);
				}

				// put the logging server status on offline and
				// disable certain buttons
				ServerNotOk ();
			}

			if (keepAliveThread == null) {
				keepAliveThread = new Thread (new ThreadStart (KeepAlive));
				keepAliveThread.Name = "KeepAlive";
				keepAliveThread.Start ();
			}
			ClearStatusBar ();

			this.Cursor = Cursors.Default;
		}

		private void KeepAlive ()
		{
			int count = 0;

			while (appRunning) {
				try {
					if (serverOk) {
						server.KeepAlive ();
						Thread.Sleep (1000);
					} else {
						Thread.Sleep (1000);
						count ++;
						if (count > 60) {
							count = 0;
							if (appRunning) {
								getInstance().Invoke (new MethodInvoker (ReInitializeServer));
							}
						}
					}
				} catch (SocketException) {
					ServerNotOk ();
				} catch (RemotingException) {
					ServerNotOk ();
				} catch (TargetInvocationException) {
					// Mono's Invoke wraps what ReInitializeServer throws: the server is still not reached.
					ServerNotOk ();
				} catch (Exception) {
					ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
				}
			}
		}

		private void ReInitializeServer ()
		{
			InitializeServer ();
			InitializeSystemMenu ();
		}

		/// <summary>
		/// Connect to the logging server and subscribe to its events.
		/// </summary>
		private void InitializeServer ()
		{
			this.Cursor = Cursors.WaitCursor;
			OptionsWindow optWindow = null;
			try {
				// connect to the logging server
				optWindow = new OptionsWindow ();
				string serverName = optWindow.ServerName;
				int idx = serverName.LastIndexOf (":");
				int port = DEFAULT_PORT_NUMBER;
				if (idx >= 0) {
					port = Int32.Parse (serverName.Substring (idx + 1));
					serverName = serverName.Substring (0, idx);
				}

				factory = (ILoggingApplicationFactory)Activator.GetObject (typeof(ILoggingApplicationFactory), String.Format ("tcp://{0}:{1}/LoggingApplicationFactory", serverName, port.ToString ()));

				// ask for recent events
				server = factory.Create ();
				eventRepeater = new EventRepeater ();
				eventRepeater.EventChangedLocally += new MultiEventChangedEventHandler (eventRepeater_EventChanged);
				eventRepeater.StatusChangedLocally += new StatusChangedEventHandler (eventRepeater_StatusChanged);
				eventRepeater.DatabaseContentChangedLocally += new DatabaseContentChangedEventHandler (eventRepeater_DatabaseContentChanged);

				server.StatusChanged += new StatusChangedEventHandler (eventRepeater.StatusChangedEventHandler);
				server.DatabaseContentChanged += new DatabaseContentChangedEventHandler (eventRepeater.DatabaseContentChangedEventHandler);

				ServerOk ();

				// retrieve the status of the logging server
				bool error = false;
				string[] statusReasons = null;
				server.GetStatus (out statusReasons, out error);
				eventRepeater_StatusChanged (this, new StatusChangedEventArgs (statusReasons, error));
			} catch {
				factory = null;
				server = null;
				eventRepeater = null;
				ServerNotOk ();
				this.Cursor = Cursors.Default;
				throw;
			}

			this.Cursor = Cursors.Default;
		}

		private void DeinitializeServer ()
		{
			if (server != null) {
				if (serverOk) {
					try {
						server.StatusChanged -= new StatusChangedEventHandler (eventRepeater.StatusChangedEventHandler);
						server.DatabaseContentChanged -= new DatabaseContentChangedEventHandler (eventRepeater.DatabaseContentChangedEventHandler);
						if (viewingRecentEvents) {
							server.EventChanged -= new MultiEventChangedEventHandler (eventRepeater.EventChangedEventHandler);
						}
						eventRepeater.StatusChangedLocally -= new StatusChangedEventHandler (eventRepeater_StatusChanged);
						eventRepeater.EventChangedLocally -= new MultiEventChangedEventHandler (eventRepeater_EventChanged);
						eventRepeater.DatabaseContentChangedLocally -= new DatabaseContentChangedEventHandler (eventRepeater_DatabaseContentChanged);
						eventRepeater = null;

						((IDisposable)server).Dispose ();
					} catch {
						// nothing
					}
				}
				server = null;
				ServerNotOk ();
			}
		}

		/// <summary>
		/// Initialization method that wasn't generated by MS Visual Studio.NET.
		/// </summary>
		private void InitializeAddOnComponent ()
		{
			// add ons for the tab pages
			viewFaultEvents = new EventGrid ();
			viewCallEvents = new EventGrid ();
			viewGeneralEvents = new EventGrid ();

			faultEventsPage.SuspendLayout ();
			((System.ComponentModel.ISupportInitialize)(this.viewFaultEvents)).BeginInit ();
			callEventsPage.SuspendLayout ();
			((System.ComponentModel.ISupportInitialize)(this.viewCallEvents)).BeginInit ();
			generalEventsPage.SuspendLayout ();
			((System.ComponentModel.ISupportInitialize)(this.viewGeneralEvents)).BeginInit ();

			this.faultEventsPage.Controls.Add (this.viewFaultEvents);
			this.viewFaultEvents.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.viewFaultEvents.DataMember = "";
			this.viewFaultEvents.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.viewFaultEvents.Location = new System.Drawing.Point (1, 1);
			this.viewFaultEvents.Name = "viewFaultEvents";
			this.viewFaultEvents.ReadOnly = true;
			this.viewFaultEvents.RowHeadersVisible = false;
			this.viewFaultEvents.Size = new System.Drawing.Size (679, 318);
			this.viewFaultEvents.TabIndex = 0;
			this.callEventsPage.Controls.Add (this.viewCallEvents);
			this.viewCallEvents.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.viewCallEvents.DataMember = "";
			this.viewCallEvents.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.viewCallEvents.Location = new System.Drawing.Point (1, 1);
			this.viewCallEvents.Name = "viewCallEvents";
			this.viewCallEvents.ReadOnly = true;
			this.viewCallEvents.RowHeadersVisible = false;
			this.viewCallEvents.Size = new System.Drawing.Size (679, 318);
			this.viewCallEvents.TabIndex = 0;
			this.generalEventsPage.Controls.Add (this.viewGeneralEvents);
			this.viewGeneralEvents.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.viewGeneralEvents.DataMember = "";
			this.viewGeneralEvents.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.viewGeneralEvents.Location = new System.Drawing.Point (1, 1);
			this.viewGeneralEvents.Name = "viewGeneralEvents";
			this.viewGeneralEvents.ReadOnly = true;
			this.viewGeneralEvents.RowHeadersVisible = false;
			this.viewGeneralEvents.RowHeaderWidth = 0;
			this.viewGeneralEvents.Size = new System.Drawing.Size (679, 318);
			this.viewGeneralEvents.TabIndex = 0;

			// printer
			printDocument.DocumentName = Application.ProductName;

			faultEventsPage.ResumeLayout (false);
			((System.ComponentModel.ISupportInitialize)(this.viewFaultEvents)).EndInit ();
			callEventsPage.ResumeLayout (false);
			((System.ComponentModel.ISupportInitialize)(this.viewCallEvents)).EndInit ();
			generalEventsPage.ResumeLayout (false);
			((System.ComponentModel.ISupportInitialize)(this.viewGeneralEvents)).EndInit ();

			// determine the current version
			string version = "";
			string[] versionNrs = Application.ProductVersion.Split (new char[]{'.'});
			if (versionNrs.Length != 4) {
				version = Application.ProductVersion;
			} else {
				version = String.Format ("{0:D1}.{1:D2}.{2:D4}", Int16.Parse (versionNrs[0]), Int16.Parse (versionNrs[1]), Int16.Parse (versionNrs[2]));
			}
			Text = String.Format ("{0} V{1}", Application.ProductName, version);

			// start and end date
			historicalStartDate = DateTime.MinValue;
			historicalEndDate   = DateTime.MinValue;

			// no logging status
			this.loggingStatusWindow = null;
		}

		/// <summary>
		/// Returns all the system names which are checked in the menu
		/// </summary>
		private string[] CheckedSystems {
			get {
				ArrayList selectedSystems = new ArrayList ();
				foreach (ToolStripItem item in menuSystem.DropDownItems) {
					if (item is ToolStripSeparator) {
						break;
					}
					ToolStripMenuItem mitem = item as ToolStripMenuItem;
					if (mitem != null && mitem.Checked) {
						// determine the systemname
						int idx = item.Text.IndexOf (" ");
						if (idx >= 0) {
							 selectedSystems.Add (item.Text.Substring (idx + 1));
						} else {
							selectedSystems.Add (item.Text);
						}
					}
				}
				string[] systems = new string[selectedSystems.Count];
				selectedSystems.CopyTo (systems);
				return systems;
			}
		}

		/// <summary>
		/// Count all the events that will be retrieved from the historical server.
		///
		/// The count of the three event types will be counted. After this is determined
		/// the size of the resulting dataset is known.
		/// </summary>
		private void CountAndRetrieveHistoricalEvents ()
		{
			try {
				// count all of historical events
				DateTime begin = DateTime.Now;
				if (menuAllSystems.Checked) {
					server.GetHistoricalCount (historicalStartDate, historicalEndDate, EventGroup.General, out this.countHistoricalGeneralEvents, out this.historicalBlockSize);
					server.GetHistoricalCount (historicalStartDate, historicalEndDate, EventGroup.Call,   out this.countHistoricalCallEvents,    out this.historicalBlockSize);
					server.GetHistoricalCount (historicalStartDate, historicalEndDate, EventGroup.Fault,  out this.countHistoricalFaultEvents,   out this.historicalBlockSize);
				} else {
					string[] checkedSystems = CheckedSystems;
					server.GetHistoricalCount (historicalStartDate, historicalEndDate, checkedSystems, EventGroup.General, out this.countHistoricalGeneralEvents, out this.historicalBlockSize);
					server.GetHistoricalCount (historicalStartDate, historicalEndDate, checkedSystems, EventGroup.Call,    out this.countHistoricalCallEvents,    out this.historicalBlockSize);
					server.GetHistoricalCount (historicalStartDate, historicalEndDate, checkedSystems, EventGroup.Fault,   out this.countHistoricalFaultEvents,   out this.historicalBlockSize);
				}
				// determine the minimum time that is required for the query
				if (progress != null) {
					TimeSpan diff = DateTime.Now - begin;
					Invoke (new EventHandler ((sender, e) =>
						{
							progress.ProgressMaximum = (int)(diff.TotalSeconds * COUNT_QUERY_FACTOR);
						}
					));
				}
				// retrieve all the historical events from the after having counted them
				GetHistoricalEvents ();
			} catch (SocketException) {
				ServerNotOk ();
			} catch (RemotingException) {
				ServerNotOk ();
			} catch (ThreadAbortException) {
				// main thread finished
			} catch (Exception) {
				ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		///  Count all the events that will be retrieved from the historical server.
		/// </summary>
		/// <param name="group">Type of events for counting them</param>
		/// <param name="count">The number of counted events</param>
		private void CountAndRetrieveHistoricalEvents (EventGroup group, out int count)
		{
			count = 0;

			try {
				// count all of historical events
				DateTime begin = DateTime.Now;
				if (menuAllSystems.Checked) {
					server.GetHistoricalCount (historicalStartDate, historicalEndDate, group, out count, out this.historicalBlockSize);
				} else {
					server.GetHistoricalCount (historicalStartDate, historicalEndDate, CheckedSystems, group, out count, out this.historicalBlockSize);
				}
				// determine the minimum time that is required for the query
				if (progress != null) {
					TimeSpan diff = DateTime.Now - begin;
					Invoke (new EventHandler ((sender, e) =>
						{
							progress.ProgressMaximum = (int)(diff.TotalSeconds * COUNT_QUERY_FACTOR);
						}
					));
				}
				// retrieve all the historical events from the after having counted them
				switch (group) {
					case EventGroup.Call:    GetHistoricalCallEvents ();    break;
					case EventGroup.Fault:   GetHistoricalFaultEvents ();   break;
					case EventGroup.General: GetHistoricalGeneralEvents (); break;
				}
			} catch (SocketException) {
				ServerNotOk ();
			} catch (RemotingException) {
				ServerNotOk ();
			} catch (ThreadAbortException) {
				// main thread finished
			} catch (Exception) {
				ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Count the amount of requested call events and then get the
		/// events.
		/// </summary>
		private void CountAndRetrieveHistoricalCallEvents ()
		{
			CountAndRetrieveHistoricalEvents (EventGroup.Call, out this.countHistoricalCallEvents);
		}

		/// <summary>
		/// Count the amount of requested general events and then get the
		/// events.
		/// </summary>
		private void CountAndRetrieveHistoricalGeneralEvents ()
		{
			CountAndRetrieveHistoricalEvents (EventGroup.General, out this.countHistoricalGeneralEvents);
		}

		/// <summary>
		/// Count the amount of requested fault events and then get the
		/// events.
		/// </summary>
		private void CountAndRetrieveHistoricalFaultEvents ()
		{
			CountAndRetrieveHistoricalEvents (EventGroup.Fault, out this.countHistoricalFaultEvents);
		}

		/// <summary>
		/// Retrieve the historical events again, starting at the first block.
		/// </summary>
		private void historicalEventsRefresh ()
		{
			this.Cursor = Cursors.WaitCursor;

			// update the block numbers
			this.historicalGeneralEventsBlock = 1;
			this.historicalFaultEventsBlock = 1;
			this.historicalCallEventsBlock = 1;
			this.currentHistoricalCallBlockStart = 1;
			this.currentHistoricalFaultBlockStart = 1;
			this.currentHistoricalGeneralBlockStart = 1;
			this.historicalCallData = new Hashtable ();
			this.historicalFaultData = new Hashtable ();
			this.historicalGeneralData = new Hashtable ();

			try {
				// empty dataset and set all datagrids to no data
				lock (this) {
					ClearDataSet (dataCallEvents);
					ClearDataSet (dataFaultEvents);
					ClearDataSet (dataGeneralEvents);
					viewingRecentEvents = false;
					menuAction.Enabled = false;
				}
				this.Refresh ();

				// request the historical events
				UpdateStatusBar (GET_HISTORICAL_EVENTS);
				viewFaultEvents.CaptionText = "";
				viewCallEvents.CaptionText = "";
				viewGeneralEvents.CaptionText = "";

				historicalEventsThread = new Thread (new ThreadStart (CountAndRetrieveHistoricalEvents));
				historicalEventsThread.Start ();
				timerGetHistoricalEvents.Start ();
				progress = new ProgressWindow ();
				progress.ShowDialog (this);

				timerGetHistoricalEvents.Stop ();
				historicalEventsThread.Abort ();
				historicalEventsThread = null;
			} catch (SocketException) {
				ServerNotOk ();
			} catch (RemotingException) {
				ServerNotOk ();
			} catch (Exception) {
				ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
			}
			ClearStatusBar ();
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Retrieve the recent events from the logging server and attach them to the grids.
		/// </summary>
		private void GetRecentEventsFromServer ()
		{
			lock (this) {
				int numberOfRows;

				// reset the datasets
				ClearDataSet (dataCallEvents);
				ClearDataSet (dataFaultEvents);
				ClearDataSet (dataGeneralEvents);
				this.Refresh ();
				// request the recent events
				server.GetRecentEvents (out dataGeneralEvents, out dataCallEvents, out dataFaultEvents, out numberOfRows);

				// determine maximum number of recent events to display
				maxNumberRecentEvents = numberOfRows * ConfiguredSystems.Length;

				// indices of the primary keys used for find the correct row in a dataset
				SetPrimaryKeyIndices (EventGroup.Call, dataCallEvents.Tables[0].PrimaryKey);
				SetPrimaryKeyIndices (EventGroup.Fault, dataFaultEvents.Tables[0].PrimaryKey);
				SetPrimaryKeyIndices (EventGroup.General, dataGeneralEvents.Tables[0].PrimaryKey);

				// attach the data to the datagrids
				SetTableStyles (viewGeneralEvents, dataGeneralEvents, EventGroup.General);
				dataGeneralEvents.Tables[0].DefaultView.ListChanged += new ListChangedEventHandler (GeneralDefaultView_ListChanged);

				SetTableStyles (viewCallEvents, dataCallEvents, EventGroup.Call);
				dataCallEvents.Tables[0].DefaultView.ListChanged += new ListChangedEventHandler (CallDefaultView_ListChanged);

				SetTableStyles (viewFaultEvents, dataFaultEvents, EventGroup.Fault);
				dataFaultEvents.Tables[0].DefaultView.ListChanged += new ListChangedEventHandler (FaultDefaultView_ListChanged);

				// update the filter for recent events viewing
				UpdateFilterForRecentEvents ();
			}
		}

		/// <summary>
		/// Get the current status of the logging server.
		/// </summary>
		/// <returns>
		/// A list held by an ArrayList of all the reasons why the logging server does not
		/// function properly.
		/// </returns>
		private ArrayList GetCurrentStatus () {
			ArrayList statusList = new ArrayList (status);
			if (serverOk) {
				if (statusList.Count == 0) {
					statusList.Add (resourceManager.GetString (LOGGING_SERVER_VIEWER_OK));
				}
			} else {
				statusList.Add (resourceManager.GetString (NO_CONTACT_WITH_LOGGING_SERVER));
			}
			return statusList;
		}

		/// <summary>
		/// Fill the "Systems" menu with the systems known by the logging server.
		/// </summary>
		private void InitializeSystemMenu ()
		{
			// remove all the items before the first separator item
			List<ToolStripItem> itemsToRemove = new List<ToolStripItem> ();
			ToolStripSeparator separator = null;
			foreach (ToolStripItem item in menuSystem.DropDownItems) {
				separator = item as ToolStripSeparator;
				if (separator != null) {
					break;
				}
				itemsToRemove.Add (item);
			}
			if (separator != null) {
				foreach (ToolStripItem currentStripItem in itemsToRemove) {
					menuSystem.DropDownItems.Remove(currentStripItem);
				}

				// add all logging applications as menu items before the separator
				if (serverOk) {
					string[] systems = server.SystemNames;
					for (int i = 0; i < systems.Length; i++) {
						string systemName;
						if (i < 9) {
							systemName = String.Format ("&{0} {1}", (i + 1).ToString (), systems[i]);
						} else {
							systemName = String.Format ("{0} {1}", (i + 1).ToString (), systems[i]);
						}
						ToolStripMenuItem menu = new ToolStripMenuItem (systemName, null, menuSystemX_Click);
						menu.Checked = true;
						menu.Enabled =! menuAllSystems.Checked;
						menuSystem.DropDownItems.Insert (menuSystem.DropDownItems.IndexOf (separator), menu);
					}
				}

				// restore the setting
				PersistentSettings.getInstance ().GetSystemMenuValues (menuSystem.DropDownItems);

				// Adjust setting in case "Selected systems" is selected
				for (int i = 0; i < menuSystem.DropDownItems.Count - 2; i ++) {
					menuSystem.DropDownItems[i].Enabled = ! menuAllSystems.Checked;
				}

				// update the recent events
				menuRefresh.PerformClick ();
			}
		}

		/// <summary>
		/// Invoke this method when it can be determined the server is offline.
		/// </summary>
		private void ServerNotOk ()
		{
			if (appRunning) {
				if (InvokeRequired) {
					EventHandler eh = null;
					if (eh == null) {
						eh = new EventHandler((sender, e) =>
							{
								ServerNotOk ();
							}
						);
					}
					Invoke (eh);
					return;
				}
				serverOk = false;
				loggingStatus.BackColor = Color.Red;
				this.Icon = ErrorIcon;
				menuRecentEvents.Enabled = serverOk;
				menuHistoricalEvents.Enabled = serverOk;
				menuAcknowledge.Enabled = serverOk;
				menuReset.Enabled = serverOk;

				// update the logging status window
				if (loggingStatusWindow != null) {
					this.loggingStatusWindow.SetLoggingStatus (GetCurrentStatus ());
				}
			}
		}

		/// <summary>
		/// Invoke this method when it can be determined the server is working normally
		/// </summary>
		private void ServerOk ()
		{
			serverOk = true;
			menuRecentEvents.Enabled = serverOk;
			menuHistoricalEvents.Enabled = serverOk;
			menuAcknowledge.Enabled = serverOk;
			menuReset.Enabled = serverOk;
		}

		/// <summary>
		/// Show a message box on the user interface thread.
		/// </summary>
		/// <param name="errorText">The text to show</param>
		/// <param name="icon">The icon to show</param>
		private void ShowMessageBox (string errorText, MessageBoxIcon icon)
		{
			if (InvokeRequired) {
				EventHandler eh = null;
				if (eh == null) {
					eh = new EventHandler((sender, e) =>
						{
							ShowMessageBox (errorText, icon);
						}
					);
				}
				Invoke (eh);
				return;
			}
			MessageBox.Show (this, errorText, Application.ProductName, MessageBoxButtons.OK, icon);
		}

		/// <summary>
		/// Create the table styles of a grid and attach the data to it.
		/// </summary>
		/// <param name="grid">The grid to attach the data to</param>
		/// <param name="dataSet">The data for the grid</param>
		/// <param name="group">The type of events in the data</param>
		private void SetTableStyles (EventGrid grid, DataSet dataSet, EventGroup group)
		{
			if (grid != null && dataSet != null && dataSet.Tables.Count > 0) {
				lock (grid) {
					if (grid.TableStyles.Count == 0) {
						foreach (DataTable table in dataSet.Tables) {
							DataGridTableStyle tableStyle = new DataGridTableStyle ();
							tableStyle.MappingName = table.TableName;
							tableStyle.RowHeadersVisible = false;
							tableStyle.RowHeaderWidth = ROW_HEADERS_WIDTH;
							for (int i = 0; i < table.Columns.Count; i ++) {
								MultiLineColumn gridColumn = new MultiLineColumn ();
								gridColumn.AutoAdjustHeight = true;
								gridColumn.HeaderText = table.Columns[i].ColumnName;
								gridColumn.MappingName = table.Columns[i].ColumnName;
								if (table.Columns[i].DataType == typeof (DateTime)) {
									gridColumn.Format = "G";
									gridColumn.NullText = string.Empty;
								}
								gridColumn.MinimumColumnWidthForWrapping = columns[(int)group, i].minimumColumnWidthForWrapping;
								tableStyle.GridColumnStyles.Add (gridColumn);
							}

							tableStyle.AllowSorting = false;

							grid.TableStyles.Add (tableStyle);

							SetColumnStyles (grid, table.TableName, dataSet, group);
						}

						// default sorting (when tableStyles are created = set Datasource)
						dataSet.Tables[0].DefaultView.Sort = DEFAULT_SORT;
					}

					DataView dataView = (DataView)grid.DataSource;
					string sortString = DEFAULT_SORT;
					if (dataView != null) {
						sortString = dataView.Sort;
					}
					dataSet.Tables[0].DefaultView.Sort = sortString;
					grid.DataSource = dataSet.Tables[0].DefaultView;
				}
			}
		}

		/// <summary>
		/// Set the header texts and widths of the columns of a grid.
		/// </summary>
		/// <param name="grid">The grid of which the columns are set</param>
		/// <param name="tableName">The name of the table style</param>
		/// <param name="dataSet">The data of the grid</param>
		/// <param name="group">The type of events in the grid</param>
		private void SetColumnStyles (EventGrid grid, string tableName, DataSet dataSet, EventGroup group)
		{
			int count = grid.TableStyles[tableName].GridColumnStyles.Count;
			for (int j = 0; j < count; j ++) {
				DataGridColumnStyle columnStyle = grid.TableStyles[tableName].GridColumnStyles[j];
				columnStyle.HeaderText = GetResourceString (columns[(int)group, j].resourceHeaderString);
			}

			PersistentSettings pSettings = PersistentSettings.getInstance ();
			if (! pSettings.GetGridColumnValues(group, grid.TableStyles[tableName].GridColumnStyles)) {
				// calculate width of grid
				int gridWidth = grid.Width - (GRID_BORDER_WIDTH + GRID_BORDER_WIDTH);
				if (grid.TableStyles[tableName].RowHeadersVisible) {
					gridWidth = gridWidth - grid.TableStyles[tableName].RowHeaderWidth;
				}
				if (grid.VertScrollBar.Visible) {
					gridWidth = gridWidth - grid.VertScrollBar.Width;
				}

				// set column widths according to the percentage for this column
				for (int j = 0; j < count; j ++) {
					DataGridColumnStyle columnStyle = grid.TableStyles[tableName].GridColumnStyles[j];
					columnStyle.Width = (gridWidth * columns[(int)group, j].widthPercentage)/100;
				}

				// persist the settings
				pSettings.SetGridColumnValues(group, grid.TableStyles[tableName].GridColumnStyles);
			}
		}

		/// <summary>
		/// Let the user log on.
		/// </summary>
		private void LogOn ()
		{
			LogOnWindow logOnWindow = new LogOnWindow ();
			DialogResult result = logOnWindow.ShowDialog (this);
			if (result == DialogResult.OK) {
				loggedOn = true;
				menuLogOff.Enabled = loggedOn;
			}
		}

		/// <summary>
		/// Log the user off.
		/// </summary>
		private void LogOff ()
		{
			loggedOn = false;
			menuLogOff.Enabled = loggedOn;
		}

		/// <summary>
		/// Get the historical call events requested by the user.
		/// </summary>
		private void GetHistoricalCallEvents ()
		{
			if (this.menuAllSystems.Checked) {
				server.GetHistoricalEvents (EventGroup.Call, this.startDate, this.endDate, out this.dataCallEvents);
			} else {
				server.GetHistoricalEvents (EventGroup.Call, this.startDate, this.endDate, CheckedSystems, out this.dataCallEvents);
			}

			HistoryData callHistoryData = null;
			FillHistoricalData (out callHistoryData, this.dataCallEvents, CALL_EVENT_TIME_COLUMN);
			this.historicalCallData.Remove (this.historicalCallEventsBlock.ToString ());
			this.historicalCallData.Add (this.historicalCallEventsBlock.ToString (), callHistoryData);
		}

		/// <summary>
		/// Get the historical general events requested by the user
		/// </summary>
		private void GetHistoricalGeneralEvents ()
		{
			if (this.menuAllSystems.Checked) {
				server.GetHistoricalEvents (EventGroup.General, this.startDate, this.endDate, out this.dataGeneralEvents);
			} else {
				server.GetHistoricalEvents (EventGroup.General, this.startDate, this.endDate, CheckedSystems, out this.dataGeneralEvents);
			}

			HistoryData generalHistoryData = null;
			FillHistoricalData (out generalHistoryData, this.dataGeneralEvents, GENERAL_EVENT_TIME_COLUMN);
			this.historicalGeneralData.Remove (this.historicalGeneralEventsBlock.ToString ());
			this.historicalGeneralData.Add (this.historicalGeneralEventsBlock.ToString (), generalHistoryData);
		}

		/// <summary>
		/// Get the historical fault events requested by the user.
		/// </summary>
		private void GetHistoricalFaultEvents ()
		{
			if (this.menuAllSystems.Checked) {
				server.GetHistoricalEvents (EventGroup.Fault, this.startDate, this.endDate, out this.dataFaultEvents);
			} else {
				server.GetHistoricalEvents (EventGroup.Fault, this.startDate, this.endDate, CheckedSystems, out this.dataFaultEvents);
			}

			HistoryData faultHistoryData = null;
			FillHistoricalData (out faultHistoryData, this.dataFaultEvents, FAULT_EVENT_TIME_COLUMN);
			this.historicalFaultData.Remove (this.historicalFaultEventsBlock.ToString ());
			this.historicalFaultData.Add (this.historicalFaultEventsBlock.ToString (), faultHistoryData);
		}

		/// <summary>
		/// Get the historical events requested by the user.
		/// </summary>
		private void GetHistoricalEvents ()
		{
			// request for all historical events
			this.startDate = this.historicalStartDate;
			this.endDate = this.historicalEndDate;
			GetHistoricalCallEvents ();
			GetHistoricalFaultEvents ();
			GetHistoricalGeneralEvents ();
		}

		/// <summary>
		/// "Fill" the HistoryData class with the correct values depending on the given dataset and column
		/// </summary>
		/// <param name="hData">The filled history data</param>
		/// <param name="dSet">The dataset holding the events</param>
		/// <param name="column">The column holding the event time</param>
		private void FillHistoricalData (out HistoryData hData, DataSet dSet, int column)
		{
			hData = new HistoryData ();
			if (dSet.Tables[0].Rows.Count > 0) {
				DataRow lastRow = dSet.Tables[0].Rows[dSet.Tables[0].Rows.Count - 1];
				DataRow firstRow = dSet.Tables[0].Rows[0];
				hData.startDate = (DateTime)(firstRow.ItemArray[column]);
				hData.endDate = (DateTime)(lastRow.ItemArray[column]);
				hData.nrEvents = dSet.Tables[0].Rows.Count;
			} else {
				hData.startDate = DateTime.Now;
				hData.endDate = DateTime.Now;
				hData.nrEvents = 0;
			}
		}

		/// <summary>
		/// Update the status bar at the bottom of the UI.
		/// </summary>
		/// <param name="resourceName">The status to show at the bottom of the UI</param>
		private void UpdateStatusBar (string resourceName)
		{
			this.positionPanel.Text = resourceManager.GetString (resourceName);
		}

		/// <summary>
		/// Clear the status bar
		/// </summary>
		private void ClearStatusBar ()
		{
			this.positionPanel.Text = "";
		}

		/// <summary>
		/// Determine whether an event is still active (a fault event that is not reset).
		/// </summary>
		/// <param name="group">The type of the event</param>
		/// <param name="row">The row holding the event</param>
		/// <returns>True when the event is active</returns>
		private bool IsEventActive (EventGroup group, DataRow row)
		{
			bool active = false;
			if (group == EventGroup.Fault) {
				string eventStatus = (string)row[FAULT_EVENT_STATUS_COLUMN];
				if (eventStatus != GetResourceString (STATUS_RESET)) {
					active = true;
				}
			}
			return active;
		}

		/// <summary>
		/// Update an event in the dataset or add it, removing old inactive events.
		/// </summary>
		/// <param name="grid">The grid showing the dataset</param>
		/// <param name="dataSet">The dataset holding the events</param>
		/// <param name="group">The type of the event</param>
		/// <param name="items">The values of the event</param>
		private void UpdateRow (EventGrid grid, DataSet dataSet, EventGroup group, object[] items)
		{
			if (dataSet != null) {
				object[] primaryKeyvalues = GetPrimaryKeyValues (group, items);

				DataRow row = dataSet.Tables[0].Rows.Find (primaryKeyvalues);
				if (row != null) {
					// update the row
					row.ItemArray = items;
					// Mono's DataGrid does not draw a row again when its values change.
					grid.Invalidate ();
				} else {
					int eventCount = 0;

					// determine maximum number of recent events to display
					string[] systems = ConfiguredSystems;
					if (systems.Length != 0) {
						eventCount = maxNumberRecentEvents / systems.Length;
					}

					// count number of events per system
					DataView dataView = new DataView (dataSet.Tables[0],
							String.Format ("[{0}] = '{1}'", SYSTEM_NAME, ((string)items[0]).Replace ("'", "''")),
							String.Format ("[{0}]", EVENT_TIME),
							DataViewRowState.CurrentRows);

					// remove old rows
					int start = 0;
					for (int i = 0, upperI = dataView.Count - eventCount; i <= upperI; i ++) {
						bool foundRow = false;
						do {
							if (start < dataView.Count) {
								DataRow currentRow = dataView[start].Row;
								if (! IsEventActive (group, currentRow)) {
									dataSet.Tables[0].Rows.Remove (currentRow);
									foundRow = true;
								} else {
									start ++;
								}
							} else {
								i = upperI;
								break;
							}
						} while (! foundRow);
					}

					// no row found = so add a new one
					dataSet.Tables[0].Rows.Add (items);
					// Mono's DataGrid makes no row of its own for the first row added to an empty
					// grid, so it neither shows the row nor can be entered: the grid is bound anew.
					DataView shown = (DataView)grid.DataSource;
					if (shown.Count == 1) {
						grid.DataSource = null;
						grid.DataSource = shown;
					}
				}
			}
		}

		/// <summary>
		/// Clear a dataset.
		/// </summary>
		/// <param name="dataSet">The dataset which to clear</param>
		private void ClearDataSet (DataSet dataSet) {
			if (dataSet != null) {
				dataSet.Clear ();
				dataSet.Dispose ();
			}
			System.GC.Collect ();
		}

		/// <summary>
		/// All the system names in the "Systems" menu.
		/// </summary>
		private string[] ConfiguredSystems {
			get  {
				ArrayList systemNames = new ArrayList ();
				foreach (ToolStripItem item in menuSystem.DropDownItems) {
					if (item is ToolStripSeparator) {
						break;
					}
					int idx = item.Text.IndexOf (" ");
					if (idx >= 0) {
						 systemNames.Add (item.Text.Substring (idx + 1));
					} else {
						systemNames.Add (item.Text);
					}
				}
				string[] names = new string[systemNames.Count];
				systemNames.CopyTo (names);
				return names;
			}
		}

		/// <summary>
		/// Store the column indices of the primary key of an event type.
		/// </summary>
		private void SetPrimaryKeyIndices (EventGroup group, DataColumn[] primary)
		{
			if (primary != null && primaryKeyIndices[(int) group] == null) {
				primaryKeyIndices[(int)group] = new int[primary.Length];
				for (int i = 0; i < primary.Length; i ++) {
					primaryKeyIndices[(int)group][i] = primary[i].Ordinal;
				}
			}
		}

		/// <summary>
		/// Filter the recent events on the selected systems.
		/// </summary>
		private void UpdateFilterForRecentEvents ()
		{
			if (dataCallEvents != null && dataFaultEvents != null && dataGeneralEvents != null) {
				if (menuAllSystems.Checked) {
					dataCallEvents.Tables[0].DefaultView.RowFilter = "";
					dataFaultEvents.Tables[0].DefaultView.RowFilter = showResetEvent ? "" : "(status <> '" + server.translateResetStatus () + "')";
					dataGeneralEvents.Tables[0].DefaultView.RowFilter = "";
				} else {
					StringBuilder filter = new StringBuilder ("");
					string[] systems = CheckedSystems;
					filter.Append ("(");
					for (int i = 0; i < systems.Length; i ++) {
						if (filter.Length > 1) {
							filter.Append (" OR ");
						}
						filter.Append (String.Format ("[{0}] = '{1}'", SYSTEM_NAME, systems[i].Replace ("'", "''")));
					}
					if (systems.Length == 0) {
						filter.Append (String.Format ("[{0}] = ''", SYSTEM_NAME));
					}
					filter.Append (")");
					dataCallEvents.Tables[0].DefaultView.RowFilter = filter.ToString ();
					dataGeneralEvents.Tables[0].DefaultView.RowFilter = filter.ToString ();

					if (!showResetEvent) {
						filter.Append (" AND (status <> '" + server.translateResetStatus () + "')");
					}

					dataFaultEvents.Tables[0].DefaultView.RowFilter = filter.ToString ();
				}
				mainPage_SelectedIndexChanged (null, null);
			}
		}

		/// <summary>
		/// Get the primary key values of an event.
		/// </summary>
		private object[] GetPrimaryKeyValues (EventGroup group, object[] items)
		{
			int count = primaryKeyIndices[(int) group].Length;
			object[] primaryKeyvalues = new object[count];
			for (int i = 0; i < count; i ++) {
				primaryKeyvalues[i] = items[primaryKeyIndices[(int) group][i]];
			}
			return primaryKeyvalues;
		}

		/// <summary>
		/// Retrieve the current block of historical events of a type while showing the progress.
		/// </summary>
		private void GetCurrentBlock (EventGroup group)
		{
			ThreadStart getThread = null;
			switch (group) {
				case EventGroup.Call:    getThread = new ThreadStart (CountAndRetrieveHistoricalCallEvents);   break;
				case EventGroup.Fault:   getThread = new ThreadStart (CountAndRetrieveHistoricalFaultEvents);   break;
				case EventGroup.General: getThread = new ThreadStart (CountAndRetrieveHistoricalGeneralEvents); break;
			}
			if (getThread != null) {
				historicalEventsThread = new Thread (getThread);
				historicalEventsThread.Start ();
				timerGetHistoricalEvents.Start ();
				progress = new ProgressWindow ();
				progress.ShowDialog (this);
				timerGetHistoricalEvents.Stop ();
				historicalEventsThread.Abort ();
				historicalEventsThread = null;
			}
		}

		/// <summary>
		/// Retrieve the next block of historical events.
		/// </summary>
		private void NextBlock (DataSet dataSet, EventGroup group, ref int historicalEventsBlock, ref int currentHistoricalBlockStart, Hashtable historicalData)
		{
			lock (this) {
				ClearDataSet (dataSet);
			}
			this.Refresh ();

			// get block from the start
			this.startDate = this.historicalStartDate;
			this.endDate = this.historicalEndDate;

			// get the current block
			HistoryData currentHistoryData = (HistoryData)historicalData[historicalEventsBlock.ToString ()];
			if (currentHistoryData != null) {
				// set the new start to the end date of the last event for the
				// current block
				this.startDate = currentHistoryData.endDate.AddSeconds (1);
				currentHistoricalBlockStart = currentHistoricalBlockStart + currentHistoryData.nrEvents;
			}
			historicalEventsBlock = historicalEventsBlock + 1;

			GetCurrentBlock (group);
		}

		/// <summary>
		/// Retrieve the previous block of historical events.
		/// </summary>
		private void PreviousBlock (DataSet dataSet, EventGroup group, ref int historicalEventsBlock, ref int currentHistoricalBlockStart, Hashtable historicalData)
		{
			lock (this) {
				ClearDataSet (dataSet);
			}
			this.Refresh ();

			// get block from the start
			this.startDate = this.historicalStartDate;
			this.endDate = this.historicalEndDate;

			// delete end block
			historicalData.Remove (historicalEventsBlock.ToString ());
			historicalEventsBlock = historicalEventsBlock - 1;
			if (historicalEventsBlock <= 1) {
				historicalEventsBlock = 1;
				currentHistoricalBlockStart = 1;
			} else {
				// get the previous block
				HistoryData previousHistoryBlock = (HistoryData)historicalData[historicalEventsBlock.ToString ()];
				if (previousHistoryBlock != null) {
					// set the new start to the start date of the previous block
					this.startDate = previousHistoryBlock.startDate;
					currentHistoricalBlockStart = currentHistoricalBlockStart - previousHistoryBlock.nrEvents;
				}
			}

			GetCurrentBlock (group);
		}

		/// <summary>
		/// When the menu "Exit" is selected by the user the application closes.
		/// </summary>
		private void menuExit_Click (object sender, System.EventArgs e)
		{
			Close ();
		}

		/// <summary>
		/// All the systems in the "Systems" menu are enabled.
		/// </summary>
		private void menuAllSystems_Click (object sender, System.EventArgs e)
		{
			this.Refresh ();

			menuAllSystems.Checked = ! menuAllSystems.Checked;
			// do not make it possible anymore to check/uncheck the systems
			foreach (ToolStripItem item in menuSystem.DropDownItems) {
				if (item is ToolStripSeparator) {
					break;
				}
				ToolStripMenuItem mitem = item as ToolStripMenuItem;
				if (mitem != null) {
					mitem.Enabled = ! menuAllSystems.Checked;
				}
			}

			// persist the status
			PersistentSettings.getInstance ().SetSystemMenuValues (menuSystem.DropDownItems);

			// recent events can be sorted (is only done at client side because server will send again all events)
			if (viewingRecentEvents) {
				UpdateFilterForRecentEvents ();
			} else {
				historicalEventsRefresh ();
			}
		}

		/// <summary>
		/// Each of the systems in the list "Systems" can be enabled or disabled.
		/// </summary>
		private void menuSystemX_Click (object sender, System.EventArgs e)
		{
			this.Refresh ();

			ToolStripMenuItem menu = (ToolStripMenuItem)sender;
			menu.Checked = ! menu.Checked;
			// persist the status
			PersistentSettings.getInstance ().SetSystemMenuValues (menuSystem.DropDownItems);

			// recent events can be sorted (is only done at client side because server will send again all events)
			if (viewingRecentEvents) {
				UpdateFilterForRecentEvents ();
			} else {
				historicalEventsRefresh ();
			}
		}

		/// <summary>
		/// The "About" window is shown.
		/// </summary>
		private void menuAbout_Click (object sender, System.EventArgs e)
		{
			AboutWindow about = new AboutWindow ();
			about.SetIcon (Resources.App);
			about.ShowDialog (this);
		}

		/// <summary>
		/// An option dialog is shown when this menu item is selected. After
		/// clicking "OK", the new settings for logging server are applied.
		/// </summary>
		private void menuOptions_Click (object sender, System.EventArgs e)
		{
			OptionsWindow optionsWindow = new OptionsWindow ();
			DialogResult result = optionsWindow.ShowDialog (this);
			if (result == DialogResult.OK) {

				appRunning = false;
				keepAliveThread.Join ();
				keepAliveThread = null;

				// stop the logging client
				DeinitializeServer ();

				// store the size and location of the window
				PersistentSettings pSettings = PersistentSettings.getInstance ();
				pSettings.WindowSize = Size;
				pSettings.WindowLocation = Location;
				pSettings.WindowState = WindowState;

				// empty dataset + set all datagrids to no data
				// because of restoring settings
				lock (this) {
					ClearDataSet (dataCallEvents);
					ClearDataSet (dataFaultEvents);
					ClearDataSet (dataGeneralEvents);
				}

				// start the logging client
				timerStart.Enabled = true;
			}
		}

		/// <summary>
		/// The date selection window is show. After the user has clicked "OK",
		/// the selection of the events is updated accordingly.
		/// </summary>
		private void menuHistoricalEvents_Click (object sender, System.EventArgs e)
		{
			DateSelectionWindow dateSelectionWindow = new DateSelectionWindow ();
			if (historicalStartDate != DateTime.MinValue && historicalEndDate != DateTime.MinValue) {
				dateSelectionWindow.StartDate = this.historicalStartDate;
				dateSelectionWindow.EndDate = this.historicalEndDate;
			}
			DialogResult result = dateSelectionWindow.ShowDialog (this);
			if (result == DialogResult.OK) {
				this.Refresh ();
				if (server != null) {
					try {
						server.EventChanged -= new MultiEventChangedEventHandler (eventRepeater.EventChangedEventHandler);
					} catch (SocketException) {
						ServerNotOk ();
					} catch (RemotingException) {
						ServerNotOk ();
					} catch (Exception) {
						ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
					}
				}
				DateTime startTime = dateSelectionWindow.StartDate;
				DateTime endTime = dateSelectionWindow.EndDate;
				if (startTime > endTime) {
					DateTime tmp = endTime;
					endTime = startTime;
					startTime = tmp;
				}

				historicalStartDate = startTime;
				historicalEndDate = endTime;

				this.historicalEventsRefresh ();
				mainPage_SelectedIndexChanged (null, null);
			}
			System.GC.Collect ();
		}

		/// <summary>
		/// The recent events are displayed.
		/// </summary>
		private void menuRecentEvents_Click (object sender, System.EventArgs e)
		{
			this.Refresh ();

			this.Cursor = Cursors.WaitCursor;
			// get recent events
			UpdateStatusBar (GET_RECENT_EVENTS);
			String caption       = resourceManager.GetString (VIEWING_RECENT_EVENTS);
			viewFaultEvents.CaptionText   = caption;
			viewCallEvents.CaptionText    = caption;
			viewGeneralEvents.CaptionText = caption;

			this.viewingRecentEvents = true;
			this.menuAction.Enabled = true;

			try {
				if (server != null) {
					this.server.EventChanged -= new MultiEventChangedEventHandler (eventRepeater.EventChangedEventHandler);
					this.server.EventChanged += new MultiEventChangedEventHandler (eventRepeater.EventChangedEventHandler);
				}
				GetRecentEventsFromServer ();
			} catch (SocketException) {
				ServerNotOk ();
			} catch (RemotingException) {
				ServerNotOk ();
			} catch (Exception) {
				ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
			}
			ClearStatusBar ();
			this.Cursor = Cursors.Default;
			mainPage_SelectedIndexChanged (null, null);
			System.GC.Collect ();
		}

		/// <summary>
		/// The logging status window is shown.
		/// </summary>
		private void loggingStatus_Click (object sender, System.EventArgs e)
		{
			this.loggingStatusWindow = new LoggingStatusWindow();
			this.loggingStatusWindow.SetLoggingStatus (GetCurrentStatus ());
			this.loggingStatusWindow.ShowDialog(this);
			this.loggingStatusWindow.Dispose ();
			this.loggingStatusWindow = null;
		}

		/// <summary>
		/// The current currently selected page is printed.
		/// </summary>
		private void menuPrint_Click (object sender, System.EventArgs e)
		{
			printDialog.Document     = printDocument;
			DialogResult result = printDialog.ShowDialog (this);
			if (result == DialogResult.OK) {
				printerYPosition = 0.0F;
				printDialog.Document.Print ();
			}
		}

		/// <summary>
		/// The current currently selected page is exported.
		/// </summary>
		private void menuExport_Click (object sender, System.EventArgs e)
		{
			Stream fileStream;
			StreamWriter writer = null;

			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
			saveFileDialog.RestoreDirectory = true;

			if(saveFileDialog.ShowDialog() == DialogResult.OK) {
				try {
					if ((fileStream = saveFileDialog.OpenFile()) != null) {
						writer = new StreamWriter(fileStream);

						DataView dataView = null;
						EventGroup group = EventGroup.Fault;
						String gridName = mainPage.SelectedTab.Text;
						if (gridName.Equals (faultEventsPage.Text) && this.dataFaultEvents != null) {
							dataView = this.dataFaultEvents.Tables[0].DefaultView;
							group = EventGroup.Fault;
						} else if (gridName.Equals (generalEventsPage.Text) && this.dataGeneralEvents != null) {
							dataView = this.dataGeneralEvents.Tables[0].DefaultView;
							group = EventGroup.General;
						} else if (this.dataCallEvents != null) {
							dataView = this.dataCallEvents.Tables[0].DefaultView;
							group = EventGroup.Call;
						}
						if (dataView != null) {
							foreach (DataRowView rowView in dataView) {
								StringBuilder sb = new StringBuilder ("");
								bool needSeperator = false;
								for (int i = 0; i < dataView.Table.Columns.Count; i ++) {
									if (columns[(int)group, i].widthPercentage != 0) {
										if (needSeperator) {
											sb.Append (Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator);
										}
										sb.Append ("\"" + rowView[i].ToString ().Replace ("\"", "\"\"") + "\"");
										needSeperator = true;
									}
								}
								writer.WriteLine (sb.ToString ());
								writer.Flush ();
							}
						}
						writer.Flush ();
						writer.Close ();
					}
				} catch(IOException ex) {
					ShowMessageBox (String.Format (GetResourceString (EXPORT_FAILED), ex.Message), MessageBoxIcon.Exclamation);
				} catch (Exception ex) {
					// any other failure, such as a denied access, is told as well
					ShowMessageBox (String.Format (GetResourceString (EXPORT_FAILED), ex.Message), MessageBoxIcon.Exclamation);
				} finally {
					if (writer != null) {
						try {
							writer.Close ();
						} catch (Exception) {
							// ignore any other exception
						} finally {
							writer = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// The view is refreshed (recent events or historical events).
		/// </summary>
		private void menuRefresh_Click (object sender, System.EventArgs e)
		{
			this.Refresh ();

			if (! serverOk) {
				try {
					ReInitializeServer ();
				} catch (SocketException) {
				} catch (RemotingException) {
				} catch (Exception) {
					ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
				}
			} else {
				if (viewingRecentEvents) {
					menuRecentEvents.PerformClick ();
				} else {
					EventGroup eventGroup = EventGroup.Fault;
					DataSet dataSet = null;
					int historicalEventsBlock = 0;
					Hashtable historicalData = null;
					if (mainPage.SelectedTab.Name == faultEventsPage.Name) {
						eventGroup = EventGroup.Fault;
						dataSet = this.dataFaultEvents;
						historicalEventsBlock = this.historicalFaultEventsBlock;
						historicalData = this.historicalFaultData;

					} else if (mainPage.SelectedTab.Name == callEventsPage.Name) {
						eventGroup = EventGroup.Call;
						dataSet = this.dataCallEvents;
						historicalEventsBlock = this.historicalCallEventsBlock;
						historicalData = this.historicalCallData;
					} else if (mainPage.SelectedTab.Name == generalEventsPage.Name) {
						eventGroup = EventGroup.General;
						dataSet = this.dataGeneralEvents;
						historicalEventsBlock = this.historicalGeneralEventsBlock;
						historicalData = this.historicalGeneralData;
					}
					if (dataSet != null) {
						lock (this) {
							ClearDataSet (dataSet);
						}
						this.Refresh ();

						// get block from the start
						this.startDate = this.historicalStartDate;
						this.endDate = this.historicalEndDate;

						// get the current block
						HistoryData currentHistoryData = (HistoryData) historicalData[historicalEventsBlock.ToString ()];
						if (currentHistoryData != null) {
							// set the new start to the start date of the current block
							this.startDate = currentHistoryData.startDate;
						}

						// set the max count for the progress window
						GetCurrentBlock (eventGroup);
					}
				}
			}
		}

		/// <summary>
		/// The logged on user acknowledges all the fault events from the currently
		/// viewed logging system.
		/// </summary>
		private void menuAcknowledge_Click (object sender, System.EventArgs e)
		{
			if (! loggedOn) {
				LogOn ();
			}
			if (loggedOn) {
				try {
					int result = server.AcknowledgeAllFaultEvents ();
					if (result != 0) {
						ShowMessageBox (GetResourceString (ACKNOWLEDGE_FAILED), MessageBoxIcon.Exclamation);
					}
				} catch (SocketException) {
					ServerNotOk ();
				} catch (RemotingException) {
					ServerNotOk ();
				} catch (Exception) {
					ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// The logged on user resets all the fault events from the currently
		/// viewed logging system.
		/// </summary>
		private void menuReset_Click (object sender, System.EventArgs e)
		{
			if (! loggedOn) {
				LogOn ();
			}
			if (loggedOn) {
				try {
					int result = server.ResetAllFaultEvents ();
					if (result != 0) {
						ShowMessageBox (GetResourceString (RESET_FAILED), MessageBoxIcon.Exclamation);
					}
				} catch (SocketException) {
					ServerNotOk ();
				} catch (RemotingException) {
					ServerNotOk ();
				} catch (Exception) {
					ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// The logged on user logs off.
		/// </summary>
		private void menuLogOff_Click (object sender, System.EventArgs e)
		{
			LogOff ();
		}

		/// <summary>
		/// Automatically start the logging viewer.
		/// </summary>
		private void timerStart_Tick (object sender, System.EventArgs e)
		{
			this.timerStart.Enabled = false;

			Size = PersistentSettings.getInstance ().WindowSize;
			Location = PersistentSettings.getInstance ().WindowLocation;
			WindowState = PersistentSettings.getInstance ().WindowState;
			Initialize ();
		}

		/// <summary>
		/// The first or last new row must be selected.
		/// </summary>
		private void GeneralDefaultView_ListChanged (object sender, ListChangedEventArgs e)
		{
			if (ListChangedType.ItemAdded == e.ListChangedType) {
				this.viewGeneralEvents.SelectRow (e.NewIndex, true, true);
			}
		}

		/// <summary>
		/// The first or last new row must be selected.
		/// </summary>
		private void CallDefaultView_ListChanged (object sender, ListChangedEventArgs e)
		{
			if (ListChangedType.ItemAdded == e.ListChangedType) {
				this.viewCallEvents.SelectRow (e.NewIndex, true, true);
			}
		}

		/// <summary>
		/// The first or last new row must be selected.
		/// </summary>
		private void FaultDefaultView_ListChanged (object sender, ListChangedEventArgs e)
		{
			if (ListChangedType.ItemAdded == e.ListChangedType) {
				this.viewFaultEvents.SelectRow (e.NewIndex, true, true);
			}
		}

		/// <summary>
		/// Print document which holds the complete grid for the selected tab.
		/// </summary>
		/// <param name="sender">The object that sends the event</param>
		/// <param name="e">The print page arguments that contains number of pages expected</param>
		private void printDocument_PrintPage (object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			PrinterHelper printerHelper = new PrinterHelper (e.Graphics, TOP_MARGIN, printerYPosition, e.PageBounds);
			Font fieldHeaderFont = new Font ("Arial", 8, FontStyle.Bold | FontStyle.Underline);
			Font rowFont         = new Font ("Arial", 8, FontStyle.Regular);
			EventGrid grid       = null;
			String gridName      = "";
			if (mainPage.SelectedTab.Name == faultEventsPage.Name) {
				grid            = viewFaultEvents;
				gridName        = faultEventsPage.Text;
			} else if (mainPage.SelectedTab.Name == generalEventsPage.Name) {
				grid            = viewGeneralEvents;
				gridName        = generalEventsPage.Text;
			} else if (mainPage.SelectedTab.Name == callEventsPage.Name) {
				grid            = viewCallEvents;
				gridName        = callEventsPage.Text;
			}

			// print page number
			Font pageNumberFont  = new Font ("Arial", 12, FontStyle.Italic);
			printerHelper.PrintPageNumber (this.currentPrintPage, pageNumberFont);
			pageNumberFont.Dispose ();

			// print header for first page only
			if (this.currentPrintPage == 1) {
				// application name + grid name
				Font headerFont = new Font ("Arial", 18, FontStyle.Bold);
				float[] headerTabs = { 1.0F };
				string headerLine = String.Format ("{0} - {1}", Application.ProductName, gridName);
				printerHelper.DrawStringToPrinter (headerLine, headerFont, 0, headerTabs, true);
				headerFont.Dispose ();
				printerHelper.IncrementYPosition (20.0F);

				// date selection
				headerFont = new Font ("Arial", 12, FontStyle.Regular);
				headerTabs = new float[] { 1.0F };
				printerHelper.DrawStringArrayToPrinter (new string[] { grid.CaptionText }, headerFont, headerTabs, true);
				headerFont.Dispose ();
				printerHelper.IncrementYPosition (20.0F);
				this.printerYPosition = printerHelper.YPosition;

				// determine the number of pages to print
				if (grid.TableStyles.Count != 0) {
					this.numberOfPagesToPrint = printerHelper.CalculateGridRequiredPages (grid, fieldHeaderFont, rowFont, grid.TableStyles[0], this.printDocument.PrinterSettings.PrintRange);
				} else {
					this.numberOfPagesToPrint = 1;
				}
			}

			// print the grid
			if (grid.DataSource != null) {
				DataView dataview = (DataView)grid.DataSource;
				printerHelper.DrawGridToPrinter (grid, fieldHeaderFont, rowFont, grid.TableStyles[dataview.Table.TableName], this.currentPrintPage, this.printDocument.PrinterSettings.PrintRange);
			}
			fieldHeaderFont.Dispose ();
			rowFont.Dispose ();

			this.currentPrintPage ++;
			if (this.currentPrintPage > this.numberOfPagesToPrint) {
				e.HasMorePages = false;
				this.currentPrintPage = 1;
			} else {
				e.HasMorePages = true;
			}
		}

		/// <summary>
		/// Update the status bar and recorded events according to the selected page.
		/// </summary>
		private void mainPage_SelectedIndexChanged (object sender, EventArgs e)
		{
			EventGrid grid = null;
			Hashtable historicalData = null;
			int totalEventCount = 0;
			int currentHistoricalBlockStart = 0;
			int historicalEventsBlock = 0;
			if (mainPage.SelectedTab.Name == faultEventsPage.Name) {
				grid       = viewFaultEvents;
				historicalData = historicalFaultData;
				totalEventCount = countHistoricalFaultEvents;
				currentHistoricalBlockStart = currentHistoricalFaultBlockStart;
				historicalEventsBlock = historicalFaultEventsBlock;
				hideShowEventButton.Enabled = true;
			} else if (mainPage.SelectedTab.Name == callEventsPage.Name) {
				grid       = viewCallEvents;
				historicalData = historicalCallData;
				totalEventCount = countHistoricalCallEvents;
				currentHistoricalBlockStart = currentHistoricalCallBlockStart;
				historicalEventsBlock = historicalCallEventsBlock;
				hideShowEventButton.Enabled = false;
			} else if (mainPage.SelectedTab.Name == generalEventsPage.Name) {
				grid       = viewGeneralEvents;
				historicalData = historicalGeneralData;
				totalEventCount = countHistoricalGeneralEvents;
				currentHistoricalBlockStart = currentHistoricalGeneralBlockStart;
				historicalEventsBlock = historicalGeneralEventsBlock;
				hideShowEventButton.Enabled = false;
			}
			if (grid != null) {
				grid.Focus ();
				if (viewingRecentEvents) {
					previousBlockButton.Enabled = false;
					nextBlockButton.Enabled     = false;
					int rows = 0;
					if (grid.DataSource != null) {
						rows = ((DataView)grid.DataSource).Table.DefaultView.Count;
					}
					recordsPanel.Text = "";
					blockPanel.Text = String.Format (GetResourceString (RECENT_EVENTS), rows);
				} else {
					HistoryData history = (HistoryData)historicalData[historicalEventsBlock.ToString ()];
					int rows = 0;
					if (history != null) {
						rows = history.nrEvents;
						if ((rows + currentHistoricalBlockStart - 1) >= totalEventCount) {
							totalEventCount = currentHistoricalBlockStart + rows - 1;
						}
					}
					recordsPanel.Text = String.Format (GetResourceString (NROF_HISTORICAL_EVENTS), totalEventCount);
					if (rows == 0) {
						blockPanel.Text = "";
					} else {
						blockPanel.Text = String.Format (GetResourceString (HISTORICAL_BLOCK_VIEW), currentHistoricalBlockStart, (rows + currentHistoricalBlockStart - 1));
					}
					if (historicalEventsBlock <= 1) {
						previousBlockButton.Enabled = false;
					} else {
						previousBlockButton.Enabled = true;
					}
					if ((rows < historicalBlockSize) || ((rows + currentHistoricalBlockStart - 1) >= totalEventCount)) {
						nextBlockButton.Enabled = false;
					} else {
						nextBlockButton.Enabled = true;
					}
				}
				if (grid.CurrentRowIndex >= 0) {
					actionPanel.Text = String.Format (GetResourceString (SELECTED_EVENT), (grid.CurrentRowIndex + 1));
				} else {
					actionPanel.Text = "";
				}
			}
		}

		/// <summary>
		/// Store the state of the main window before closing.
		/// </summary>
		private void MainWindow_FormClosing (object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			this.appRunning = false;
			PersistentSettings pSettings = PersistentSettings.getInstance ();
			pSettings.SetSystemMenuValues (menuSystem.DropDownItems);
			if (viewCallEvents.TableStyles.Count > 0) {
				pSettings.SetGridColumnValues (EventGroup.Call,    viewCallEvents.TableStyles[0].GridColumnStyles);
			}
			if (viewFaultEvents.TableStyles.Count > 0) {
				pSettings.SetGridColumnValues (EventGroup.Fault,   viewFaultEvents.TableStyles[0].GridColumnStyles);
			}
			if (viewGeneralEvents.TableStyles.Count > 0) {
				pSettings.SetGridColumnValues (EventGroup.General, viewGeneralEvents.TableStyles[0].GridColumnStyles);
			}
			pSettings.WindowSize     = Size;
			pSettings.WindowLocation = Location;
			pSettings.WindowState    = WindowState;
		}

		/// <summary>
		/// Update the progress while the historical events are retrieved and show
		/// them when they have arrived.
		/// </summary>
		private void timerGetHistoricalEvents_Tick (object sender, System.EventArgs e)
		{
			this.Refresh ();
			bool finishedHistoricalEvents = historicalEventsThread.Join (100);
			if (progress != null) {
				++ progress.ProgressValue;
			}
			if (finishedHistoricalEvents) {
				if (progress != null) {
					progress.ProgressValue = progress.ProgressMaximum;
				}
				this.timerGetHistoricalEvents.Stop ();

				String caption = String.Format ("{0} {1} - {2}",
						resourceManager.GetString (VIEWING_HISTORICAL_EVENTS),
						historicalStartDate.ToString ("G"),
						historicalEndDate.ToString ("G"));
				viewFaultEvents.CaptionText   = caption;
				viewCallEvents.CaptionText    = caption;
				viewGeneralEvents.CaptionText = caption;

				SetTableStyles (viewCallEvents, dataCallEvents, EventGroup.Call);
				SetTableStyles (viewFaultEvents, dataFaultEvents, EventGroup.Fault);
				SetTableStyles (viewGeneralEvents, dataGeneralEvents, EventGroup.General);

				ClearStatusBar ();
				this.Cursor = Cursors.Default;
				mainPage_SelectedIndexChanged (null, null);
				// wait a little while in order to show 100% for tha progress bar
				Thread.Sleep (500);
				if (progress != null) {
					progress.Close ();
				}
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Show the next block of historical events of the selected page.
		/// </summary>
		private void nextBlock_Click (object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;

			// get the events
			UpdateStatusBar (GET_HISTORICAL_EVENTS);
			try {
				if (mainPage.SelectedTab.Name == faultEventsPage.Name) {
					NextBlock (dataFaultEvents, EventGroup.Fault, ref historicalFaultEventsBlock, ref  currentHistoricalFaultBlockStart, this.historicalFaultData);
				} else if (mainPage.SelectedTab.Name == callEventsPage.Name) {
					NextBlock (dataCallEvents, EventGroup.Call, ref historicalCallEventsBlock, ref  currentHistoricalCallBlockStart, this.historicalCallData);
				} else if (mainPage.SelectedTab.Name == generalEventsPage.Name) {
					NextBlock (dataGeneralEvents, EventGroup.General, ref historicalGeneralEventsBlock, ref  currentHistoricalGeneralBlockStart, this.historicalGeneralData);
				}
			} catch (SocketException) {
				ServerNotOk ();
			} catch (RemotingException) {
				ServerNotOk ();
			} catch (Exception) {
				ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
			}
			System.GC.Collect ();
			ClearStatusBar ();
			this.Cursor = Cursors.Default;
			mainPage_SelectedIndexChanged (null, null);
		}

		/// <summary>
		/// Show the previous block of historical events of the selected page.
		/// </summary>
		private void previousBlock_Click (object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;

			// get the events
			UpdateStatusBar (GET_HISTORICAL_EVENTS);
			try {
				if (mainPage.SelectedTab.Name == faultEventsPage.Name) {
					PreviousBlock (dataFaultEvents, EventGroup.Fault, ref historicalFaultEventsBlock, ref  currentHistoricalFaultBlockStart, this.historicalFaultData);
				} else if (mainPage.SelectedTab.Name == callEventsPage.Name) {
					PreviousBlock (dataCallEvents, EventGroup.Call, ref historicalCallEventsBlock, ref  currentHistoricalCallBlockStart, this.historicalCallData);
				} else if (mainPage.SelectedTab.Name == generalEventsPage.Name) {
					PreviousBlock (dataGeneralEvents, EventGroup.General, ref historicalGeneralEventsBlock, ref  currentHistoricalGeneralBlockStart, this.historicalGeneralData);
				}
			} catch (SocketException) {
				ServerNotOk ();
			} catch (RemotingException) {
				ServerNotOk ();
			} catch (Exception) {
				ShowMessageBox (GetResourceString (GENERAL_SERVER_ERROR), MessageBoxIcon.Exclamation);
			}
			System.GC.Collect ();
			ClearStatusBar ();
			this.Cursor = Cursors.Default;
			mainPage_SelectedIndexChanged (null, null);
		}

		/// <summary>
		///   Allow user to toggle the visibility of a reset fault event
		/// </summary>
		private void hideShowEventButton_Click (object sender, System.EventArgs e)
		{
			EventGrid grid = null;
			if (mainPage.SelectedTab.Name == faultEventsPage.Name) {
				grid = viewFaultEvents;
			}

			if (grid != null) {

				if (showResetEvent) {
					showResetEvent = false;
					this.hideShowEventButton.Text = resourceManager.GetString (SHOW_ALL_FAULTS);
				} else {
					showResetEvent = true;
					this.hideShowEventButton.Text = resourceManager.GetString (SHOW_ACTIVE_FAULTS);
				}

			}
			UpdateFilterForRecentEvents ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose ();
			}

			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container ();
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager (typeof (MainWindow));
			this.mainMenu = new System.Windows.Forms.MenuStrip ();
			this.menuFile = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuOptions = new System.Windows.Forms.ToolStripMenuItem ();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator ();
			this.menuExport = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuPrint = new System.Windows.Forms.ToolStripMenuItem ();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator ();
			this.menuExit = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuView = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuRecentEvents = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuHistoricalEvents = new System.Windows.Forms.ToolStripMenuItem ();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator ();
			this.menuRefresh = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuSystem = new System.Windows.Forms.ToolStripMenuItem ();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator ();
			this.menuAllSystems = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuAction = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuAcknowledge = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuReset = new System.Windows.Forms.ToolStripMenuItem ();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator ();
			this.menuLogOff = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuHelp = new System.Windows.Forms.ToolStripMenuItem ();
			this.menuAbout = new System.Windows.Forms.ToolStripMenuItem ();
			this.printDialog = new System.Windows.Forms.PrintDialog ();
			this.printDocument = new System.Drawing.Printing.PrintDocument ();
			this.timerStart = new System.Windows.Forms.Timer(this.components);
			this.timerGetHistoricalEvents = new System.Windows.Forms.Timer(this.components);
			this.statusBar = new System.Windows.Forms.StatusBar ();
			this.positionPanel = new System.Windows.Forms.StatusBarPanel ();
			this.recordsPanel = new System.Windows.Forms.StatusBarPanel ();
			this.blockPanel = new System.Windows.Forms.StatusBarPanel ();
			this.actionPanel = new System.Windows.Forms.StatusBarPanel ();
			this.previousBlockButton = new System.Windows.Forms.Button ();
			this.nextBlockButton = new System.Windows.Forms.Button ();
			this.loggingStatus = new System.Windows.Forms.Button ();
			this.mainPage = new System.Windows.Forms.TabControl ();
			this.faultEventsPage = new System.Windows.Forms.TabPage ();
			this.callEventsPage = new System.Windows.Forms.TabPage ();
			this.generalEventsPage = new System.Windows.Forms.TabPage ();
			this.hideShowEventButton = new System.Windows.Forms.Button ();
			this.mainMenu.SuspendLayout ();
			((System.ComponentModel.ISupportInitialize)(this.positionPanel)).BeginInit ();
			((System.ComponentModel.ISupportInitialize)(this.recordsPanel)).BeginInit ();
			((System.ComponentModel.ISupportInitialize)(this.blockPanel)).BeginInit ();
			((System.ComponentModel.ISupportInitialize)(this.actionPanel)).BeginInit ();
			this.mainPage.SuspendLayout ();
			this.SuspendLayout ();
			this.mainMenu.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
			this.menuFile,
			this.menuView,
			this.menuSystem,
			this.menuAction,
			this.menuHelp});
			componentResourceManager.ApplyResources (this.mainMenu, "mainMenu");
			this.mainMenu.Name = "mainMenu";
			this.menuFile.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
			this.menuOptions,
			this.toolStripSeparator1,
			this.menuExport,
			this.menuPrint,
			this.toolStripSeparator2,
			this.menuExit});
			this.menuFile.Name = "menuFile";
			componentResourceManager.ApplyResources (this.menuFile, "menuFile");
			this.menuOptions.Name = "menuOptions";
			componentResourceManager.ApplyResources (this.menuOptions, "menuOptions");
			this.menuOptions.Click += new System.EventHandler (this.menuOptions_Click);
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			componentResourceManager.ApplyResources (this.toolStripSeparator1, "toolStripSeparator1");
			this.menuExport.Name = "menuExport";
			componentResourceManager.ApplyResources (this.menuExport, "menuExport");
			this.menuExport.Click += new System.EventHandler (this.menuExport_Click);
			this.menuPrint.Name = "menuPrint";
			componentResourceManager.ApplyResources (this.menuPrint, "menuPrint");
			this.menuPrint.Click += new System.EventHandler (this.menuPrint_Click);
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			componentResourceManager.ApplyResources (this.toolStripSeparator2, "toolStripSeparator2");
			this.menuExit.Name = "menuExit";
			componentResourceManager.ApplyResources (this.menuExit, "menuExit");
			this.menuExit.Click += new System.EventHandler (this.menuExit_Click);
			this.menuView.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
			this.menuRecentEvents,
			this.menuHistoricalEvents,
			this.toolStripSeparator3,
			this.menuRefresh});
			this.menuView.Name = "menuView";
			componentResourceManager.ApplyResources (this.menuView, "menuView");
			this.menuRecentEvents.Name = "menuRecentEvents";
			componentResourceManager.ApplyResources (this.menuRecentEvents, "menuRecentEvents");
			this.menuRecentEvents.Click += new System.EventHandler (this.menuRecentEvents_Click);
			this.menuHistoricalEvents.Name = "menuHistoricalEvents";
			componentResourceManager.ApplyResources (this.menuHistoricalEvents, "menuHistoricalEvents");
			this.menuHistoricalEvents.Click += new System.EventHandler (this.menuHistoricalEvents_Click);
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			componentResourceManager.ApplyResources (this.toolStripSeparator3, "toolStripSeparator3");
			this.menuRefresh.Name = "menuRefresh";
			componentResourceManager.ApplyResources (this.menuRefresh, "menuRefresh");
			this.menuRefresh.Click += new System.EventHandler (this.menuRefresh_Click);
			this.menuSystem.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
			this.toolStripSeparator4,
			this.menuAllSystems});
			this.menuSystem.Name = "menuSystem";
			componentResourceManager.ApplyResources (this.menuSystem, "menuSystem");
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			componentResourceManager.ApplyResources (this.toolStripSeparator4, "toolStripSeparator4");
			this.menuAllSystems.Name = "menuAllSystems";
			componentResourceManager.ApplyResources (this.menuAllSystems, "menuAllSystems");
			this.menuAllSystems.Click += new System.EventHandler (this.menuAllSystems_Click);
			this.menuAction.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
			this.menuAcknowledge,
			this.menuReset,
			this.toolStripSeparator5,
			this.menuLogOff});
			this.menuAction.Name = "menuAction";
			componentResourceManager.ApplyResources (this.menuAction, "menuAction");
			this.menuAcknowledge.Name = "menuAcknowledge";
			componentResourceManager.ApplyResources (this.menuAcknowledge, "menuAcknowledge");
			this.menuAcknowledge.Click += new System.EventHandler (this.menuAcknowledge_Click);
			this.menuReset.Name = "menuReset";
			componentResourceManager.ApplyResources (this.menuReset, "menuReset");
			this.menuReset.Click += new System.EventHandler (this.menuReset_Click);
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			componentResourceManager.ApplyResources (this.toolStripSeparator5, "toolStripSeparator5");
			componentResourceManager.ApplyResources (this.menuLogOff, "menuLogOff");
			this.menuLogOff.Name = "menuLogOff";
			this.menuLogOff.Click += new System.EventHandler (this.menuLogOff_Click);
			this.menuHelp.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
			this.menuAbout});
			this.menuHelp.Name = "menuHelp";
			componentResourceManager.ApplyResources (this.menuHelp, "menuHelp");
			this.menuAbout.Name = "menuAbout";
			componentResourceManager.ApplyResources (this.menuAbout, "menuAbout");
			this.menuAbout.Click += new System.EventHandler (this.menuAbout_Click);
			this.printDialog.UseEXDialog = true;
			this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler (this.printDocument_PrintPage);
			this.timerStart.Tick += new System.EventHandler(this.timerStart_Tick);
			this.timerGetHistoricalEvents.Interval = 1000;
			this.timerGetHistoricalEvents.Tick += new System.EventHandler(this.timerGetHistoricalEvents_Tick);
			componentResourceManager.ApplyResources (this.statusBar, "statusBar");
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange (new System.Windows.Forms.StatusBarPanel[] {
			this.positionPanel,
			this.recordsPanel,
			this.blockPanel,
			this.actionPanel});
			this.statusBar.ShowPanels = true;
			this.statusBar.SizingGrip = false;
			this.positionPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			componentResourceManager.ApplyResources (this.positionPanel, "positionPanel");
			this.recordsPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			componentResourceManager.ApplyResources (this.recordsPanel, "recordsPanel");
			this.blockPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			componentResourceManager.ApplyResources (this.blockPanel, "blockPanel");
			this.actionPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			componentResourceManager.ApplyResources (this.actionPanel, "actionPanel");
			componentResourceManager.ApplyResources (this.previousBlockButton, "previousBlockButton");
			this.previousBlockButton.Name = "previousBlockButton";
			this.previousBlockButton.UseVisualStyleBackColor = true;
			this.previousBlockButton.Click += new System.EventHandler (this.previousBlock_Click);
			componentResourceManager.ApplyResources (this.nextBlockButton, "nextBlockButton");
			this.nextBlockButton.Name = "nextBlockButton";
			this.nextBlockButton.UseVisualStyleBackColor = true;
			this.nextBlockButton.Click += new System.EventHandler (this.nextBlock_Click);
			componentResourceManager.ApplyResources (this.loggingStatus, "loggingStatus");
			this.loggingStatus.BackColor = System.Drawing.SystemColors.Control;
			this.loggingStatus.Name = "loggingStatus";
			this.loggingStatus.UseVisualStyleBackColor = false;
			this.loggingStatus.Click += new System.EventHandler (this.loggingStatus_Click);
			this.mainPage.Controls.Add (this.faultEventsPage);
			this.mainPage.Controls.Add (this.callEventsPage);
			this.mainPage.Controls.Add (this.generalEventsPage);
			componentResourceManager.ApplyResources (this.mainPage, "mainPage");
			this.mainPage.Name = "mainPage";
			this.mainPage.SelectedIndex = 0;
			this.mainPage.SelectedIndexChanged += new System.EventHandler (this.mainPage_SelectedIndexChanged);
			componentResourceManager.ApplyResources (this.faultEventsPage, "faultEventsPage");
			this.faultEventsPage.Name = "faultEventsPage";
			componentResourceManager.ApplyResources (this.callEventsPage, "callEventsPage");
			this.callEventsPage.Name = "callEventsPage";
			componentResourceManager.ApplyResources (this.generalEventsPage, "generalEventsPage");
			this.generalEventsPage.Name = "generalEventsPage";
			componentResourceManager.ApplyResources (this.hideShowEventButton, "hideShowEventButton");
			this.hideShowEventButton.Name = "hideShowEventButton";
			this.hideShowEventButton.UseVisualStyleBackColor = true;
			this.hideShowEventButton.Click += new System.EventHandler (this.hideShowEventButton_Click);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			componentResourceManager.ApplyResources (this, "$this");
			this.Controls.Add (this.hideShowEventButton);
			this.Controls.Add (this.mainPage);
			this.Controls.Add (this.loggingStatus);
			this.Controls.Add (this.nextBlockButton);
			this.Controls.Add (this.previousBlockButton);
			this.Controls.Add (this.statusBar);
			this.Controls.Add (this.mainMenu);
			this.MainMenuStrip = this.mainMenu;
			this.Name = "MainWindow";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler (this.MainWindow_FormClosing);
			this.mainMenu.ResumeLayout (false);
			this.mainMenu.PerformLayout ();
			((System.ComponentModel.ISupportInitialize)(this.positionPanel)).EndInit ();
			((System.ComponentModel.ISupportInitialize)(this.recordsPanel)).EndInit ();
			((System.ComponentModel.ISupportInitialize)(this.blockPanel)).EndInit ();
			((System.ComponentModel.ISupportInitialize)(this.actionPanel)).EndInit ();
			this.mainPage.ResumeLayout (false);
			this.ResumeLayout (false);
			this.PerformLayout ();
		}
		#endregion
	}
}
