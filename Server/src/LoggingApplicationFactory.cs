using System;
using Ixdalin.Praesideo.LoggingApplication.Library;
using System.Windows.Forms;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// Factory class to create server instances
    /// </summary>
    internal class LoggingApplicationFactory : MarshalByRefObject, ILoggingApplicationFactory
    {
        /// <summary>
        /// Creates a new LoggingApplicationFactory
        /// </summary>
        public LoggingApplicationFactory()
        {

        }

        /// <summary>
        /// Creates an instance of a server and returns the reference
        /// </summary>
        /// <returns>Reference to a ILoggingApplicationServer</returns>
        public ILoggingApplicationServer Create()
        {
	        // Each call creates a separate server object; it is passed to the remote caller as a
	        // reference, not a copy.
	        return new LoggingApplicationServer();
        }
    }
}
