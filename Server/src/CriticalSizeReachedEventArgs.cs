/*
 * Event data naming the CriticalSizeSource that reached its critical size; the source is set once
 * at construction and exposed read-only.
 */
using System;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	#region Class
	/// <summary>
	///     Contains information from a system database status signal.
	/// </summary>
	internal class CriticalSizeReachedEventArgs : System.EventArgs
	{
        private CriticalSizeSource source;
		#region Constructors
		public CriticalSizeReachedEventArgs(CriticalSizeSource source)
		{
            this.source = source;
		}
		#endregion

        public CriticalSizeSource Source
        {
            get
            {
                return source;
            }
        }
	}
	#endregion
}
