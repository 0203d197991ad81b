/*
 * Event data holding the DatabaseAccessError passed at construction, which is never changed
 * afterwards and is readable through Cause.
 */
using System;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	#region Class
	/// <summary>
	///     Contains information from a database access error.
	/// </summary>
	internal class DatabaseAccessEventArgs : System.EventArgs
	{
        private DatabaseAccessError cause;
		#region Constructors
        public DatabaseAccessEventArgs(DatabaseAccessError cause)
        {
            this.cause = cause;
        }
		#endregion

        public DatabaseAccessError Cause
        {
            get { return cause; }
        }
	}
	#endregion
}
