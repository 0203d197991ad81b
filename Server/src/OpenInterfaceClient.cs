using System;

using PRAESIDEOOPENINTERFACECOMSERVERLib;
using System.Runtime.InteropServices;

using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// application client communicating with a single diag system instance
    /// </summary>
    internal class OpenInterfaceClient
    {
        #region fields
        /// <summary>
        /// client object
        /// </summary>
        private PraesideoOpenInterface_V0410Class client;
        /// <summary>
        /// system name
        /// </summary>
        private String systemName;
        /// <summary>
        /// ip address 
        /// </summary>
        private String address;
        /// <summary>
        /// port
        /// </summary>
        private Int32 port;
        /// <summary>
        /// user name 
        /// </summary>
        private String userName;
        /// <summary>
        /// password
        /// </summary>
        private String password;
        /// <summary>
        /// connected indicator
        /// </summary>
        private Boolean connected;

        #endregion
        #region events

        /// <summary>
        /// connection remotely broken
        /// </summary>
        public event ConnectionEventHandler ConnectionBroken;

        /// <summary>
        /// connection established
        /// </summary>
        public event ConnectionEventHandler ConnectionEstablished;

        /// <summary>
        /// diag events in the system changed
        /// </summary>
        public event DiagEventChangedEventHandler DiagEventChanged;

        #endregion
        #region methods

        /// <summary>
        /// constructs the client of a single system
        /// </summary>
        /// <param name="name">system name</param>
        /// <param name="address">ip address or host name</param>
        /// <param name="port">port</param>
        public OpenInterfaceClient(String name, String address, Int32 port)
        {
            client = new PraesideoOpenInterface_V0410Class();
            systemName = name;
            this.address = address;
            this.port = port;

            // the only credentials stored for a system are those of the network controller user
            SecurityAccess security = LoggingApplicationDatabase.getInstance().getSecurity();
            userName = security.GetUserName(UserType.NetworkController);
            password = security.GetPassword(UserType.NetworkController);

            client.connectionBroken += client_connectionBroken;
            client.diagEvent += client_diagEvent;
        }

        /// <summary>
        /// disconnect from the client
        /// </summary>
        public void Disconnect()
        {
            client.connectionBroken -= client_connectionBroken;
            client.diagEvent -= client_diagEvent;
            client.disconnect();
        }

        /// <summary>
        /// connect with the client
        /// </summary>
        public void Connect()
        {
            // A failure here propagates to the caller, which tells bad credentials apart by the
            // exception message. The established event is not raised and connected stays false.
            client.connect(address, port, userName, password);        
            
            // The client is marked connected before the subscriptions are set. If subscribing
            // fails, the error is logged and the link, which would bring no events, is closed and
            // counted as broken, so that CheckClients connects and subscribes again.
            OnConnectionEstablished(new ConnectionEventArgs(systemName, ConnectionReason.Established));

            try
            {
                // subscribe for events
                client.setSubscriptionEvents(true, TOIDiagEventGroup.toiEventGroup_Fault);
                client.setSubscriptionEvents(true, TOIDiagEventGroup.toiEventGroup_Active);
                client.setSubscriptionEvents(true, TOIDiagEventGroup.toiEventGroup_Tracking);
            }
            catch (Exception ex)
            {
                ServerApplication.getInstance().Log(ex.ToString());
                client.disconnect();
                OnConnectionBroken(new ConnectionEventArgs(systemName));
            }
        }

        /// <summary>
        /// Acknowledge all active faults.
        /// </summary>
        /// <returns>true if successful</returns>
        public Boolean AckAllFaults()
        {
            Boolean result = false;
            // Uses the same lock that guards the connected flag in the other members.
            lock (this)
            {
                // A disconnected client returns false without sending anything. The array counts
                // this as an error.
                if (this.connected == true)
                {
                    try
                    {
                        client.ackAllFaults();
                        result = true;
                    }
                    catch
                    {
                        // Any failure of the command is reported as false rather than thrown.
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reset all faults.
        /// </summary>
        /// <returns>true if reset command was successfully sent</returns>
        public Boolean ResetAllFaults()
        {
            Boolean result = false;
            lock (this)
            {
                if (this.connected == true)
                {
                    try
                    {
                        client.resetAllFaults();
                        result = true;
                    }
                    catch
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        #endregion
        #region access

        /// <summary>
        /// Gets a value indicating whether client connected.
        /// </summary>
        /// <value><c>true</c> if client connected; otherwise, <c>false</c>.</value>
        public Boolean Connected
        {
            get 
            {
                Boolean result = false;

                // Reads the flag under the lock its writers use. CheckClients polls this from its
                // own thread.
                lock (this)
                {
                    result = this.connected;
                }

                return result;
            }
        }

        /// <summary>
        /// gets the system name of client
        /// </summary>
        /// <value>The name of the system.</value>
        public String SystemName
        {
            get { return systemName; }
        }

        #endregion
        #region event handling
        
        /// <summary>
        /// passes on connection established message from client
        /// </summary>
        /// <param name="arguments">connection arguments</param>
        protected virtual void OnConnectionEstablished(ConnectionEventArgs arguments)
        {        
            // The flag is set before listeners run, so a listener that reads Connected sees true.
            lock (this)
            {
                this.connected = true;
            }

            ServerApplication.getInstance().LogInfo(String.Format("OnConnectionEstablished: {0}", systemName));

            if (ConnectionEstablished != null)
            {
                ConnectionEstablished(this, arguments);
            }        
        }

        /// <summary>
        /// passes on connection broken message from client
        /// </summary>
        /// <param name="arguments">connection arguments</param>
        protected virtual void OnConnectionBroken(ConnectionEventArgs arguments)
        {
            ServerApplication.getInstance().LogInfo(String.Format("OnConnectionBroken: {0}", systemName));

            if (ConnectionBroken != null)
            {
                // Listeners run while Connected still reads true. The flag is cleared only
                // afterwards, and CheckClients retries only once it is false.
                ConnectionBroken(this, arguments);
            }

            lock (this)
            {
                connected = false;
            }
        }
        /// <summary>
        /// passes on diag event messages from client
        /// </summary>
        /// <param name="arguments">event arguments</param>
        protected virtual void OnDiagEventChanged(DiagEventChangedEventArgs arguments)
        {
            if (DiagEventChanged != null)
            {
                // An exception from a listener is logged and not thrown back into the COM
                // callback.
                try
                {
                    DiagEventChanged(this, arguments);
                }
                catch (Exception ex)
                {
                    ServerApplication.getInstance().Log(string.Format("OnDiagEventChanged: {0}", ex.ToString()));
                }
            }
        }
        #endregion
        #region callbacks

        private void client_connectionBroken()
        {
            // CheckEvents treats any reason other than Established as a broken link.
            OnConnectionBroken(new ConnectionEventArgs(systemName));
        }

        private void client_diagEvent(int eventId, TOIActionType action, Object eventInfo)
        {    
            try
            {
                // The cast throws if eventInfo is not this interface. Any exception from here on
                // is logged below, where the event is released as at the end.
                IDiagEvent_V0410 serverEvent = (IDiagEvent_V0410)eventInfo;

                DiagEvent diagEvent = DiagEvent.Create(serverEvent, action, eventId);
                diagEvent.SystemName = systemName;

                //if client sends reset event, make sure event state is set
                if (action == TOIActionType.toiActionType_Reset)
                {
                    // faults
                    if (diagEvent.Group == EventGroup.Fault)
                    {
                        // The cast relies on DiagEvent.Create returning a FaultEvent for the Fault
                        // group.
                        FaultEvent fault = (FaultEvent)diagEvent;

                        if (fault.Status != EventState.Reset)
                        {
                            fault.Status = EventState.Reset;

                            // send change event
                            OnDiagEventChanged(new DiagEventChangedEventArgs(diagEvent));
                        }
                    }
                }
                else
                {
                    // send change event
                    OnDiagEventChanged(new DiagEventChangedEventArgs(diagEvent));
                }

                // Runs after the listeners have returned. serverEvent must not be used past this
                // line.
                if (Marshal.IsComObject(serverEvent)) Marshal.ReleaseComObject(serverEvent);
            }
            catch (Exception ex)
            {
                ServerApplication.getInstance().Log(String.Format("client_diagEvent: {0}", ex.ToString()));
                if (Marshal.IsComObject(eventInfo)) Marshal.ReleaseComObject(eventInfo);
            }
        }

        #endregion
    }
}
