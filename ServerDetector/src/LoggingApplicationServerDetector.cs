using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Runtime.Remoting;

namespace ServerDetector
{
	/// <summary>
	/// Detects if a logging server is running. Notifies the user if so.
	/// </summary>
	public class LoggingApplicationServerDetector
	{
		/// <summary>
		/// Internal class used to detect if a server is running, connects using TCP/IP and port 9451.
		/// </summary>
		internal sealed class DetectorHelper: MarshalByRefObject {}

		/// <summary>
		/// Must match the port the logging server listens on, or a running server is never seen.
		/// </summary>
		private const int DEFAULT_PORT_NUMBER = 9451;

		private const string sCaption = "Uninstaller notification";
		private const string sMessage = "There is still a Praesideo Logging Server running! Close this Logging Server first and then restart the uninstallation process. " + 
			"The uninstallation process will be stopped now; please note that this will create a harmless Windows Installer error.";

		private const int ERROR_OK = 0;
        private const int ERROR_LOGGINGSERVERRUNNING = 1;

        /// <summary>
        /// This is the Entry Point of the Server Detector started by the Logging Application's InstallShield setup program.
        /// </summary>
        /// <returns>0 if no server is running,1 if the Logging Server is still running.</returns>
        [STAThread]
        static int Main()
        {
			// Starts as "running" so that only a failed connection below clears it; any exception
			// type not caught here leaves the uninstall blocked.
			int result = ERROR_LOGGINGSERVERRUNNING;

			// Open the channel
			TcpClientChannel clientChannel = new TcpClientChannel();

			try 
			{
				// Register the channel
				ChannelServices.RegisterChannel( clientChannel, false );
		
				DetectorHelper remoteObject = 
					(DetectorHelper)Activator.GetObject (typeof(DetectorHelper), 
					string.Format("tcp://localhost:{0}/DetectorHelper",DEFAULT_PORT_NUMBER));

				// Calling any method on the proxy forces the actual TCP connection; GetObject
				// alone only builds a proxy and contacts nothing, so without this call a missing
				// server would go unnoticed.
				remoteObject.ToString();
			}
			catch(RemotingException)
			{
				// No server answered on the port, so the uninstall may continue.
				result = ERROR_OK;
				ChannelServices.UnregisterChannel( clientChannel );
			}
			catch(SocketException)
			{
				result = ERROR_OK;
				ChannelServices.UnregisterChannel( clientChannel );
			}

			if (ERROR_LOGGINGSERVERRUNNING == result)
			{
				// Modal; the exit code is returned only after the user dismisses it.
				MessageBox.Show(sMessage, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}

            return result;
        }
    }
}
