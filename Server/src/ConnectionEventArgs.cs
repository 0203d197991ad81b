/*
 * Carries a system name and the reason for a connection change as event data. The one-argument
 * constructor records the reason as ConnectionReason.Unknown; both values are fixed once
 * constructed.
 */
using System;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	#region Class
	internal class ConnectionEventArgs : System.EventArgs
	{
        private string systemName;
        private ConnectionReason reason;
		#region Constructors
        public ConnectionEventArgs(string name)
        {
            systemName = name;
            reason = ConnectionReason.Unknown;
        }
        public ConnectionEventArgs(string name, ConnectionReason connectionReason)
        {
            systemName = name;
            reason = connectionReason;
        }
		#endregion

		public string SystemName
		{
			get { return systemName; }
		}

        public ConnectionReason Reason
        {
            get { return reason; }
        }
	}
	#endregion
}
