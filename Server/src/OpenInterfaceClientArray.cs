/*
 * Holds one client for each enabled connection entry in the database and funnels everything those
 * clients report through a single blocking queue. Initialize connects each client and then starts
 * two threads. CheckClients reconnects any client that is not connected, and CheckEvents takes
 * queue items one at a time. A diag change is written to the database before EventChanged
 * listeners hear of it, while connection items go to the ConnectionEstablished or ConnectionBroken
 * listeners. Deinitialize stops the reconnect thread, disconnects the clients, and stops the event
 * thread last. Both threads can be started only once, so Initialize must run once before
 * Deinitialize.
 */
using System;
using System.Data;
using System.Collections;
using System.Threading;

using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// container and administrator for clients
    /// </summary>
    internal sealed class OpenInterfaceClientArray
    {
        #region fields 

        /// <summary>
        /// The static initializer runs the private constructor once; it creates the two threads but
        /// does not start them.
        /// </summary>
        private static readonly OpenInterfaceClientArray singleton = new OpenInterfaceClientArray();

        /// <summary>
        /// items for client queue
        /// </summary>
        private BlockingQueue eventQueue = new BlockingQueue();

        /// <summary>
        /// collection of open-interface-clients
        /// </summary>
        private ArrayList clients;
        /// <summary>
        /// watching clients thread
        /// </summary>
        private Thread checkClientsThread;
        /// <summary>
        /// check clients indicator
        /// </summary>
        private Boolean checkClients;
        /// <summary>
        /// check client event queue thread
        /// </summary>
        private Thread checkEventsThread;
        /// <summary>
        /// check events indicator
        /// </summary>
        private Boolean checkEvents;

        /// <summary>
        /// Only the starting capacity; the list grows past it if there are more connection entries.
        /// </summary>
        private const int DEFAULT_CLIENT_CAPACITY = 64;
        /// <summary>
        /// Milliseconds each Dequeue waits. When no item arrives, CheckEvents loops and rechecks
        /// checkEvents, which bounds how long Deinitialize waits on an idle queue.
        /// </summary>
        private const int QUEUE_TIMEOUT = 1000;

        #endregion

        #region events

        /// <summary>
        /// connection with a system broken
        /// </summary>
        internal event ConnectionEventHandler ConnectionBroken;

        /// <summary>
        /// establishing communication with a previously unknown 
        /// or failed system
        /// </summary>
        internal event ConnectionEventHandler ConnectionEstablished;

        /// <summary>
        /// event changes
        /// </summary>
        internal event EventChangedEventHandler EventChanged;

        #endregion
        #region access

        public static OpenInterfaceClientArray getInstance()
        {
            return OpenInterfaceClientArray.singleton;
        }

        #endregion
        #region methods
        /// <summary>
        /// connect with all clients
        /// </summary>
        public void Initialize()
        {
            OpenInterfaceClient client;
            ConnectionReason reasonNotConnected;

            foreach (ConnectionInformation info in LoggingApplicationDatabase.getInstance().ConnectionInformations)
            {
                // Disabled entries get no client at all, so CheckClients never tries them and the
                // fault commands skip them.
                if (info.Enabled == false)
                {
                    continue;
                }

                // create and enroll new clients
                client = new OpenInterfaceClient(info.Name, info.Address, info.Port);
                // Handlers are attached before Connect because Connect itself raises the
                // established event, which must reach the queue.
                client.ConnectionBroken += new ConnectionEventHandler(client_ConnectionBroken);
                client.ConnectionEstablished += new ConnectionEventHandler(client_ConnectionEstablished);
                client.DiagEventChanged += new DiagEventChangedEventHandler(client_DiagEventChanged);

                try
                {
                    client.Connect();
                }
                catch (Exception ex)
                {
                    reasonNotConnected = ConnectionReason.Unknown;

                    // Only an exact match on this message counts as bad credentials; any other
                    // failure is reported as Unknown.
                    if (ex.Message.CompareTo("OIERROR_BAD_CREDENTIALS") == 0)
                    {
                        reasonNotConnected = ConnectionReason.BadCredentials;
                    }

                    // The failure goes through the same queue path as a client's own broken event,
                    // with this array as sender.
                    client_ConnectionBroken(this, new ConnectionEventArgs(info.Name, reasonNotConnected));
                }

                // Clients that failed to connect are kept as well; they stay marked not connected,
                // so CheckClients retries them.
                clients.Add(client);
            }

            // Both threads start only after every client is in the list. Thread.Start throws if it
            // is called again, so a second Initialize fails here.
            checkEventsThread.Start();
            checkClientsThread.Start();
        }

        /// <summary>
        /// shuts down all connections
        /// </summary>
        public void Deinitialize()
        {
            // The reconnect thread is stopped first so it cannot reconnect a client while it is
            // being disconnected. Join can wait out a 3-second or 2-second sleep plus a connect
            // attempt.
            this.checkClients = false;
            this.checkClientsThread.Join();

            // shut down open interface
            foreach (OpenInterfaceClient client in clients)
            {
                // Handlers are detached before disconnecting, so nothing a client raises from here
                // on is queued.
                client.ConnectionBroken -= client_ConnectionBroken;
                client.ConnectionEstablished -= client_ConnectionEstablished;
                client.DiagEventChanged -= client_DiagEventChanged;
                
                // disconnect client
                try
                {
                    client.Disconnect();
                }
                catch (Exception ex)
                {
                    ServerApplication.getInstance().Log(ex.ToString());
                }
            }

            // The event thread is stopped last, so items queued before this point can still be
            // handled. Once the loop sees the flag, any items left in the queue are not processed.
            this.checkEvents = false;
            this.checkEventsThread.Join();
        }

        /// <summary>
        /// returns a client from the array node
        /// </summary>
        /// <param name="index">node index</param>
        /// <value>client</value>
        internal OpenInterfaceClient this[Int32 index]
        {
            get
            {
                // An index outside 0 to Count-1 returns null instead of throwing.
                if (index < this.clients.Count && index >= 0)
                {
                    return (OpenInterfaceClient)this.clients[index];
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
        #region private methods

        /// <summary>
        /// Acknowledge all active faults.
        /// </summary>
        /// <returns>number of errors (0 indicates success)</returns>
        public Int32 AckAllFaults()
        {
            Int32 errorCount = 0;

            foreach (OpenInterfaceClient client in clients)
            {
                // A client counts as an error when it is not connected or the command threw. For
                // example, with three clients of which one is disconnected, the result is 1; with
                // no clients it is 0.
                if (!client.AckAllFaults())
                {
                    errorCount++;
                }
            }

            return errorCount;
        }

        /// <summary>
        /// Reset all faults.
        /// </summary>
        /// <returns>number of errors (0 indicates success)</returns>
        public Int32 ResetAllFaults()
        {
            Int32 errorCount = 0;

            foreach (OpenInterfaceClient client in clients)
            {
                if (!client.ResetAllFaults())
                {
                    errorCount++;
                }
            }

            return errorCount;
        }

        /// <summary>
        /// constructs a new client container
        /// </summary>
        private OpenInterfaceClientArray()
        {
            // Filled only by Initialize; no shown code removes clients, and the list is not
            // locked.
            clients = new ArrayList(DEFAULT_CLIENT_CAPACITY);

            // connection establisher threads
            checkEvents = true;
            // Created here but started in Initialize.
            checkEventsThread = new Thread(new ThreadStart(CheckEvents));
            checkEventsThread.Name = "checkEventsQueue";

            checkClients = true;
            checkClientsThread = new Thread(new ThreadStart(CheckClients));
            checkClientsThread.Name = "CheckClientConnections";
        }
        #endregion
        #region request handling

        /// <summary>
        /// checks connections
        /// tries to connect to client if connection is determined lost
        /// holds sleeping time if connection was determined active
        /// </summary>
        private void CheckClients()
        {                   
            while (checkClients == true)
            {
                try
                {
                    ConnectionReason reason;

                    foreach (OpenInterfaceClient client in clients)
                    {
                        // The flag is checked before each client, so Deinitialize does not wait
                        // for a whole pass to finish.
                        if (checkClients == false)
                        {
                            return;
                        }

                        if (client.Connected == false)
                        {
                            try
                            {
                                // Each disconnected client costs a 3-second pause before its
                                // attempt. For example, four disconnected clients make a pass last
                                // at least 12 seconds, plus the 2-second pause after it.
                                System.Threading.Thread.Sleep(3000);
                                client.Connect();
                            }
                            catch (Exception ex)
                            {
                                reason = ConnectionReason.Unknown;

                                if (ex.Message.CompareTo("OIERROR_BAD_CREDENTIALS") == 0)
                                {
                                    reason = ConnectionReason.BadCredentials;
                                }

                                // Every failed attempt queues another broken event, so listeners
                                // hear one for each retry until the client connects.
                                client_ConnectionBroken(this, new ConnectionEventArgs(client.SystemName, reason));
                            }
                        }
                    }

                    System.Threading.Thread.Sleep(2000);

                    // Request garbage collection as a workaround to avoid memory leaks
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    // Catching here keeps the reconnect thread running after an unexpected error;
                    // the loop starts a new pass.
                    ServerApplication.getInstance().Log(string.Format("Check clients: {0}", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// checks all connection event queues in turn
        /// </summary>
        private void CheckEvents()
        {
            while (this.checkEvents)
            {
                object queueItem = this.eventQueue.Dequeue(QUEUE_TIMEOUT);

                if (queueItem != null)
                {
                    DiagEventChangedEventArgs diagEventArgument = queueItem as DiagEventChangedEventArgs;

                    if (diagEventArgument != null)
                    {
                        // An event the database fails on must not end this thread and with it
                        // all later events.
                        try
                        {
                            ProcessDiagEventChanged(diagEventArgument);
                        }
                        catch (Exception ex)
                        {
                            ServerApplication.getInstance().Log(String.Format("Failed to process diag event. {0}", ex.ToString()));
                        }
                    }
                    else
                    {
                        ConnectionEventArgs connectionEventArgument = queueItem as ConnectionEventArgs;

                        if (connectionEventArgument != null)
                        {
                            // Any reason other than Established, including Unknown and
                            // BadCredentials, goes to the broken listeners.
                            if (connectionEventArgument.Reason == ConnectionReason.Established)
                            {
                                this.ProcessConnectionEstablished(connectionEventArgument);
                            }
                            else
                            {
                                this.ProcessConnectionBroken(connectionEventArgument);
                            }
                        }
                        else
                        {
                            // Anything queued that is neither kind of argument is logged and
                            // dropped.
                            ServerApplication.getInstance().Log("Unexpected event type.");
                        }
                    }
                }
            }
        }

        #endregion
        #region event handling

        private void client_ConnectionBroken(object sender, ConnectionEventArgs arguments)
        {
            // Callbacks only enqueue, so the processing runs on checkEventsThread and
            // not on the callback thread.
            this.eventQueue.Enqueue(arguments);
        }

        private void client_ConnectionEstablished(object sender, ConnectionEventArgs arguments)
        {
            this.eventQueue.Enqueue(arguments);
        }

        private void client_DiagEventChanged(object sender, DiagEventChangedEventArgs arguments)
        {
            this.eventQueue.Enqueue(arguments);
        }

        private void ProcessConnectionBroken(ConnectionEventArgs arguments)
        {
            if (this.ConnectionBroken != null)
            {
                // Each listener is called separately, so one that throws is logged and the rest
                // are still notified.
                lock (this.ConnectionBroken)
                {
                    Delegate[] listeners = this.ConnectionBroken.GetInvocationList();

                    foreach (var listener in listeners)
                    {
                        ConnectionEventHandler handler = (ConnectionEventHandler)listener;

                        try
                        {
                            handler(this, arguments);
                        }
                        catch (Exception ex)
                        {
                            ServerApplication.getInstance().Log(String.Format("Failed to notify client of connection broken. {0}", ex.ToString()));
                        }
                    }
                }
            }
        }

        private void ProcessConnectionEstablished(ConnectionEventArgs arguments)
        {
            if (this.ConnectionEstablished != null)
            {
                lock (this.ConnectionEstablished)
                {
                    Delegate[] listeners = this.ConnectionEstablished.GetInvocationList();

                    foreach (var listener in listeners)
                    {
                        ConnectionEventHandler handler = (ConnectionEventHandler)listener;

                        try
                        {
                            handler(this, arguments);
                        }
                        catch (Exception ex)
                        {
                            ServerApplication.getInstance().Log(String.Format("Failed to notify client of connection established. {0}", ex.ToString()));
                        }
                    }
                }
            }
        }

        private void ProcessDiagEventChanged(DiagEventChangedEventArgs arguments)
        {
            Boolean newEvent;
            // Int32.MinValue is passed for an event that already existed, and 0 for one the
            // database reports as new.
            Int32 eventIndex = Int32.MinValue;

            // The database update happens first and once per event, before any listener runs; it
            // returns the row and says through newEvent whether the event was new.
            DataRow eventRow = LoggingApplicationDatabase.getInstance().UpdateEvent(arguments.Event, out newEvent);
            if (newEvent)
            {
                eventIndex = 0;
            }

            // Listeners are only told of events for which the update returned a row.
            if (EventChanged != null && eventRow != null)
            {
                lock (EventChanged)
                {
                    Delegate[] listeners = this.EventChanged.GetInvocationList();

                    foreach (var listener in listeners)
                    {
                        EventChangedEventHandler handler = (EventChangedEventHandler)listener;

                        try
                        {
                            // Each listener gets its own argument object built from the same row,
                            // index and group.
                            handler(this, new EventChangedEventArgs(eventRow, eventIndex, arguments.Event.Group));
                        }
                        catch (Exception ex)
                        {
                            ServerApplication.getInstance().Log(String.Format("Failed to notify client of event change. {0}", ex.ToString()));
                        }
                    }
                }
            }
        }
        #endregion
    }
}
