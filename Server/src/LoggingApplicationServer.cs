using System;
using System.Collections;
using System.Data;
using System.Threading;
using System.Runtime.Remoting.Lifetime;
using System.Reflection.Emit;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	/// <summary>
	/// Implementation of the Logging Application Server object.
	/// </summary>
	internal class LoggingApplicationServer : MarshalByRefObject, ILoggingApplicationServer, IDisposable, ISponsor
	{
		/// <summary>
		/// Queue of single event changes waiting for the sender thread, guarded by locking the list
		/// itself. The array's callback fills it and SendEventChanges drains it in batches.
		/// </summary>
		ArrayList eventChanges;
		/// <summary>
		/// Cleared by Dispose to end the sender loop. The loop tests it after each sleep and after
		/// each batch it sends.
		/// </summary>
		bool alive = false;
		Thread eventChangeThread = null;

		/// <summary>
		/// Occurs when the server status changes.
		/// </summary>
		public event StatusChangedEventHandler StatusChanged;
		/// <summary>
		/// Occurs when the event database changes.
		/// </summary>
		public event MultiEventChangedEventHandler EventChanged;
		/// <summary>
		/// Occurs when the database has changed.
		/// </summary>
		public event DatabaseContentChangedEventHandler DatabaseContentChanged;

		/// <summary>
		/// Constructor
		/// </summary>
		public LoggingApplicationServer()
		{
			// Singleton array...	
			LoggingApplicationServerArray array = LoggingApplicationServerArray.getInstance();
			// Once added, the singleton array keeps this server referenced until Dispose removes
			// it, whether or not any client still holds it.
			array.Add(this);
			array.StatusChanged += new StatusChangedEventHandler(LoggingApplicationServerArray_StatusChanged); 
			array.EventChanged += new EventChangedEventHandler(LoggingApplicationServerArray_EventChanged); 
			array.DatabaseContentChanged += new DatabaseContentChangedEventHandler(LoggingApplicationServerArray_DatabaseContentChanged);
			// Initialise our own version of event changes...
			this.eventChanges = new ArrayList();
			// Must be true before the thread starts, or the loop would see false and exit on its
			// first test.
			this.alive = true;
			// Each server has its own sender thread, so a slow client delays only the batches of
			// the server it is connected to.
			this.eventChangeThread = new Thread(new ThreadStart(SendEventChanges));
			this.eventChangeThread.Start();
		}


		/// <summary>
		/// A viewer's calls, KeepAlive among them, renew the lease; a server left without calls,
		/// by a viewer gone without Dispose, expires and is disposed by Renewal.
		/// </summary>
		public override Object InitializeLifetimeService() 
		{ 
			ILease lease = (ILease)base.InitializeLifetimeService();
			// Registering as sponsor makes the lease call Renewal before it expires.
			lease.Register(this);
			return lease; 
		} 

		public TimeSpan Renewal(ILease lease)
		{
			// Dispose comes first so the singleton array drops this server and the sender thread
			// stops. Returning zero then lets the lease lapse.
			Dispose();
			return TimeSpan.Zero;
		}



		/// <summary>
		/// Returns all events recorded by the server within the limits of the
		/// maximum size determined by the event log capcity.
		/// </summary>
		public void GetRecentEvents(string[] selectedSystems, out DataSet generalEvents, out DataSet callEvents, out DataSet faultEvents, out int maxRecentEvents)
		{
			LoggingApplicationDatabase database = LoggingApplicationDatabase.getInstance();

			faultEvents = database.GetRecentEvents(EventGroup.Fault, selectedSystems);
			generalEvents = database.GetRecentEvents(EventGroup.General, selectedSystems);
			callEvents = database.GetRecentEvents(EventGroup.Call, selectedSystems);
			// Tells the client the cap that applies to each of the three recent-event sets.
			maxRecentEvents = database.DatabaseMaxRecentEvents;
		}

		/// <summary>
		/// Returns all events recorded by the server within the limits of the
		/// maximum size determined by the event log capcity.
		/// </summary>
		public void GetRecentEvents(out DataSet generalEvents, out DataSet callEvents, out DataSet faultEvents, out int maxRecentEvents)
		{
			LoggingApplicationDatabase database = LoggingApplicationDatabase.getInstance();

			string[] systemNames = LoggingApplicationDatabase.getInstance().ConnectionsSystemNames;

			faultEvents = database.GetRecentEvents(EventGroup.Fault);
			generalEvents = database.GetRecentEvents(EventGroup.General);
			callEvents = database.GetRecentEvents(EventGroup.Call);
			maxRecentEvents = database.DatabaseMaxRecentEvents;
		}

		/// <summary>
		/// Returns a set of events for a particular date.
		/// </summary>
		public void GetHistoricalEvents(EventGroup group, DateTime startDate, DateTime endDate, string[] selectedSystems, out DataSet events)
		{
			LoggingApplicationDatabase database = LoggingApplicationDatabase.getInstance();
		
			events = database.GetHistoricalEvents(group, startDate, endDate, selectedSystems);
		}

		/// <summary>
		/// Returns a set of events for a particular date.
		/// </summary>
		public void GetHistoricalEvents(EventGroup group, DateTime startDate, DateTime endDate, out DataSet events)
		{
			LoggingApplicationDatabase database = LoggingApplicationDatabase.getInstance();
		
			events = database.GetHistoricalEvents(group, startDate, endDate);
		}

		/// <summary>
		/// The count of the number of stored data rows for the specified date range and selected systems.
		/// </summary>
		/// <param name="blockSize">Maximum block of data to be downloaded at once from the server</param>
		public void GetHistoricalCount(DateTime startDate, DateTime endDate, string[] selectedSystems, EventGroup group, out int count, out int blockSize)
		{
			LoggingApplicationDatabase database = LoggingApplicationDatabase.getInstance();

			count = database.GetHistoricalCount(group, startDate, endDate, selectedSystems);
			blockSize = database.GetHistoricalBlockSize();
		}

		/// <summary>
		/// The count of the number of stored data rows for the specified date range.
		/// </summary>
		/// <param name="blockSize">Maximum block of data to be downloaded at once from the server</param>
		public void GetHistoricalCount(DateTime startDate, DateTime endDate, EventGroup group, out int count, out int blockSize)
		{
			LoggingApplicationDatabase database = LoggingApplicationDatabase.getInstance();
			
			 //count all the events during that time period
			count = database.GetHistoricalCount(group, startDate, endDate);
			blockSize = database.GetHistoricalBlockSize();
		}

		/// <summary>
		/// Acknowledges all unacknowledged fault events.
		/// </summary>
		/// <returns>The number of events now acknowledged</returns>
		public int AcknowledgeAllFaultEvents()
		{
			return LoggingApplicationServerArray.getInstance().AcknowledgeAllFaultEvents();
		}

		/// <summary>
		/// Resets all unreset fault events.
		/// </summary>
		/// <returns>The number of events now reset</returns>
		public int ResetAllFaultEvents()
		{
			return LoggingApplicationServerArray.getInstance().ResetAllFaultEvents();
		}


		/// <summary>
		/// A list of all the systems names in the connections database.
		/// </summary>
		public string[] SystemNames 
		{
			get 
			{
				return LoggingApplicationDatabase.getInstance().ConnectionsSystemNames;
			}
		}

		/// <summary>
		/// Returns the server status string.
		/// </summary>
		public void GetStatus(out string[] status, out bool error)
		{
			ServerApplication.getInstance().GetStatus(out status, out error);
		}

		/// <summary>
		/// Call from client to keep the server alive.
		/// </summary>
		public void KeepAlive()
		{
		}

		/// <summary>
		/// Authorise user to connect to database
		/// </summary>
		public bool LogOn(string userName, byte[] password)
		{
			bool userVerified = false;

			// userName must not be null. Only the network controller's user name is accepted, and
			// the comparison is ordinal and case-sensitive.
			if (userName.Equals(LoggingApplicationDatabase.getInstance().getSecurity().GetUserName(UserType.NetworkController)))
			{
				string ConvertedPassword = "";
				// Each byte becomes the char with the same code, e.g. bytes 0x61 0x62 give "ab".
				// The stored hash must therefore arrive one byte per character.
				for (int i = 0; i < password.Length; i++)
				{
					ConvertedPassword += (char)password[i];
				}

				// A wrong name and a wrong hash both return false, so the caller cannot tell which
				// one failed.
				if (ConvertedPassword.Equals(LoggingApplicationDatabase.getInstance().getSecurity().GetPasswordHash(UserType.NetworkController)))
				{
					userVerified = true;
				}
			}
			return userVerified;
		}

		/// <summary>
		/// Changes are queued only while some client listens. Changes arriving with no subscriber
		/// are dropped, not kept for later.
		/// </summary>
		public void LoggingApplicationServerArray_EventChanged(object sender, EventChangedEventArgs arguments)
		{
			// Save the event changes as they come in...
			if (this.EventChanged != null)
			{
				lock (this.eventChanges)
				{
					this.eventChanges.Add(arguments);
				}
			}
		}

		public void LoggingApplicationServerArray_StatusChanged(object sender, StatusChangedEventArgs arguments)
		{
			StatusChangedEventHandler statusChanged = this.StatusChanged;
			if (statusChanged != null)
			{	
				lock (statusChanged)
				{
					Delegate[] eventHandlerList = statusChanged.GetInvocationList();
	
					foreach (Delegate eventHandler in eventHandlerList)
					{
						StatusChangedEventHandler handler = (StatusChangedEventHandler)eventHandler;
						
						try 
						{ 
							handler(null, arguments);
						}
						catch (Exception exception)
						{
							// A client whose call throws is unsubscribed, so later notifications
							// never retry it. The loop still calls the rest of the snapshot taken
							// above.
							StatusChanged -= handler;
							ServerApplication.getInstance().Log(string.Format("Failed to notify client of status change. {0}", exception.ToString()));
						}
					}
				}
			}
		}

		public void LoggingApplicationServerArray_DatabaseContentChanged(object sender, EventArgs arguments)
		{
			DatabaseContentChangedEventHandler databaseContentChanged = this.DatabaseContentChanged;
			if (databaseContentChanged != null)
			{	
				lock (databaseContentChanged)
				{
					Delegate[] eventHandlerList = databaseContentChanged.GetInvocationList();
	
					foreach (Delegate eventHandler in eventHandlerList)
					{
						DatabaseContentChangedEventHandler handler = (DatabaseContentChangedEventHandler)eventHandler;
						
						try 
						{ 
							handler(null, arguments);
						}
						catch (Exception exception)
						{
							DatabaseContentChanged -= handler;
							ServerApplication.getInstance().Log(string.Format("Failed to notify client of database content changed. {0}", exception.ToString()));
						}
					}
				}
			}
		}

		/// <summary>
		/// This can run twice, from the client and from Renewal. Removing a server or delegate that
		/// is already gone does nothing. The new delegates match those added in the constructor
		/// because delegate equality compares target and method.
		/// </summary>
		public void Dispose()
		{
			// Singleton array...	
			LoggingApplicationServerArray array = LoggingApplicationServerArray.getInstance();
			array.Remove(this);
			array.StatusChanged -= new StatusChangedEventHandler(LoggingApplicationServerArray_StatusChanged); 
			array.EventChanged -= new EventChangedEventHandler(LoggingApplicationServerArray_EventChanged);
			array.DatabaseContentChanged -= new DatabaseContentChangedEventHandler(LoggingApplicationServerArray_DatabaseContentChanged);

			if (this.eventChangeThread != null)
			{	// Signal the checker to stop and wait for it...
				this.alive = false;
				// Waits at most one second. A handler blocked for longer leaves the thread running
				// until it next reads alive.
				this.eventChangeThread.Join(1000);
			}
		}

		/// <summary>
		/// Returns the translated text of the reset state.
		/// </summary>
		public string translateResetStatus()
		{
			return TranslateEventItem.Status(EventState.Reset);
		}

		/// <summary>
		/// This method triggers a new thread to run. Once run it sends all the
		/// new event changes to all the clients. Passing this task to a thread
		/// will allow the clients to still use the server while it is sending
		/// out event changes.
		/// </summary>
		private void SendEventChanges()
		{
			while (this.alive)
			{
				// Polling every 100 ms groups bursts into one call per client. For example, 40
				// rows arriving within 100 ms go out as one array of 40.
				Thread.Sleep(100);
				// Read once: a client may unsubscribe its last handler at any moment.
				MultiEventChangedEventHandler eventChanged = this.EventChanged;
				if (eventChanged != null)
				{
					lock (eventChanged)
					{
						EventChangedEventArgs[] events = null;
						// Copy and clear under the list lock, then notify outside it. This way the
						// array's callback can keep queuing while slow client calls are in
						// progress.
						lock (this.eventChanges)
						{
							if (this.eventChanges.Count > 0)
							{
								events = new EventChangedEventArgs[this.eventChanges.Count];
								this.eventChanges.CopyTo(events);
								this.eventChanges.Clear();
							}
						}
						// An empty pass sends nothing and goes back to sleep.
						if (events != null)
						{
							Delegate[] eventHandlerList = eventChanged.GetInvocationList();
	
							foreach (Delegate eventHandler in eventHandlerList)
							{
								MultiEventChangedEventHandler handler = (MultiEventChangedEventHandler)eventHandler;
						
								try 
								{ 
									handler(null, events);
								}
								catch (Exception exception)
								{
									// A failing client is unsubscribed and loses this batch. The
									// other clients still receive it.
									EventChanged -= handler;
									ServerApplication.getInstance().Log(string.Format("Failed to notify client of event change. {0}", exception.ToString()));
								}
							}
						}
					}
				}
			}
		}
	}
}
