/*
 * A read-only record of one configured system: the address and port to connect to, its display
 * name and whether it is enabled. ConnectionsAccess.ConnectionInformations builds these from the
 * rows of its table.
 */
using System.Data.OleDb;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	#region Class
	internal class ConnectionInformation
	{
		#region Fields
		private string address;
        /// <summary>
        /// Holds whatever port the creator passes; ConnectionsAccess passes 0.
        /// </summary>
        private int port;
		private string name;
		private bool enabled;
		#endregion

		#region Constructors
        public ConnectionInformation(string address, int port, string name, bool enabled)
		{
			this.address = address;
            this.port = port;
			this.name = name;
			this.enabled = enabled;
		}
		#endregion

		#region Properties
		public string Address
		{
			get
            {
                return address;
            }
		}

        public int Port
        {
            get { return port; }
        }
		
		public string Name
		{
			get
            {
                return name;
            }
		}
		#endregion

		public bool Enabled
		{
			get
            {
                return enabled;
            }
		}
	}
	#endregion
}
