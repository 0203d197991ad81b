/*
 * Keeps one shared list of connected LoggingApplicationServer objects and passes status,
 * database-content and event-change notifications on to them. The single instance is created when
 * the type is first used, and its constructor subscribes to OpenInterfaceClientArray and
 * ServerApplication. Each relay handler copies its own event delegate, locks that copy and calls
 * every subscriber in turn. Each server subscribes to these events when it is created and
 * unsubscribes in its Dispose, which also removes it from the list. Fault acknowledge and reset
 * requests are passed straight to OpenInterfaceClientArray, which returns the count of affected
 * events.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection.Emit;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	internal sealed class LoggingApplicationServerArray : IDisposable
	{
		// Delegates...

		public event StatusChangedEventHandler StatusChanged;
		public event EventChangedEventHandler EventChanged;
		public event DatabaseContentChangedEventHandler DatabaseContentChanged;

		// Instance variables...

		ArrayList servers;

		// Singleton...

		readonly static LoggingApplicationServerArray singleton = new LoggingApplicationServerArray();

		public static LoggingApplicationServerArray getInstance()
		{
			return singleton;
		}


		internal void Add(LoggingApplicationServer server)
		{
			this.servers.Add(server);
		}

		internal void Remove(LoggingApplicationServer server)
		{
			this.servers.Remove(server);
		}

		internal LoggingApplicationServer this[int index]
		{
			get
			{
				// An out-of-range index, including any index when the list is empty, gives null
				// instead of throwing.
				if (index < this.servers.Count && index >= 0)
				{
					return (LoggingApplicationServer)this.servers[index];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Acknowledges all unacknowledged fault events.
		/// </summary>
		/// <returns>The number of events now acknowledged</returns>
		public int AcknowledgeAllFaultEvents()
		{
			return OpenInterfaceClientArray.getInstance().AckAllFaults();
		}

		/// <summary>
		/// Resets all unreset fault events.
		/// </summary>
		/// <returns>The number of events now reset</returns>
		public int ResetAllFaultEvents()
		{
			return OpenInterfaceClientArray.getInstance().ResetAllFaults();
		}


		/// <summary>
		/// Wraps a single row in EventChangedEventArgs and sends it through the same fan-out as
		/// events raised by OpenInterfaceClientArray. Subscribers therefore receive both with this
		/// instance as sender.
		/// </summary>
		public void EventChange(DataRow row, int rowNumber, EventGroup group)
		{
			OpenInterfaceClientArray_EventChanged(this, new EventChangedEventArgs( row, rowNumber, group ));
		}

		public void Dispose()
		{
			// LoggingApplicationServer.Dispose removes the server from this list, so the loop
			// keeps taking element 0 until the list is empty. Without that removal the loop would
			// not end.
			while (this.servers.Count > 0)
			{
				LoggingApplicationServer server = (LoggingApplicationServer)this.servers[0];
				server.Dispose();
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		private LoggingApplicationServerArray()
		{
			this.servers = new ArrayList();

			// Logging Application is plugged in directly to OpenInterfaceClientArray
			OpenInterfaceClientArray.getInstance().EventChanged += new EventChangedEventHandler(OpenInterfaceClientArray_EventChanged); 

			ServerApplication.getInstance().StatusChanged += new StatusChangedEventHandler(ServerApplication_StatusChanged);
			ServerApplication.getInstance().DatabaseContentChanged += new DatabaseContentChangedEventHandler(ServerApplication_DatabaseContentChanged);
		}

		private void ServerApplication_StatusChanged(object sender, StatusChangedEventArgs arguments)
		{
			StatusChangedEventHandler statusChanged = this.StatusChanged;
			if (statusChanged != null)
			{	
				// Locking the copied delegate serialises concurrent raises of the same invocation
				// list. A later subscribe creates a new combined delegate, which this lock does
				// not cover.
				lock (statusChanged)
				{
					Delegate[] eventHandlerList = statusChanged.GetInvocationList();
	
					foreach (Delegate eventHandler in eventHandlerList)
					{
						StatusChangedEventHandler handler = (StatusChangedEventHandler)eventHandler;
						
						// A subscriber that throws is logged and skipped, but it stays subscribed,
						// and the remaining handlers still run.
						try 
						{ 
							handler(this, arguments);
						}
						catch (Exception exception)
						{
							ServerApplication.getInstance().Log(string.Format("Failed to notify client of status change. {0}", exception.ToString()));
						}
					}
				}
			}
		}

		private void ServerApplication_DatabaseContentChanged(object sender, EventArgs arguments)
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
							handler(this, arguments);
						}
						catch (Exception exception)
						{
							ServerApplication.getInstance().Log(string.Format("Failed to notify client of database content changed. {0}", exception.ToString()));
						}
					}
				}
			}
		}

		private void OpenInterfaceClientArray_EventChanged(object sender, EventChangedEventArgs arguments)
		{
			EventChangedEventHandler eventChanged = this.EventChanged;
			if (eventChanged != null)
			{	
				lock (eventChanged)
				{
					Delegate[] eventHandlerList = eventChanged.GetInvocationList();
	
					foreach (Delegate eventHandler in eventHandlerList)
					{
						EventChangedEventHandler handler = (EventChangedEventHandler)eventHandler;
						
						try 
						{ 
							// Each handler is called with this instance as sender and the same
							// arguments object.
							handler(this, arguments);
						}
						catch (Exception exception)
						{
							ServerApplication.getInstance().Log(string.Format("Failed to notify client of event change. {0}", exception.ToString()));
						}
					}
				}
			}
		}
	}
}
