/*
 * Sets the thread cultures from an optional command-line culture name, then probes a remoting
 * object on localhost to find out whether another server instance is already running. If the probe
 * reaches the object, or the connection times out, it shows an error message, disposes the server
 * application singleton and returns. Otherwise it enables visual styles and hands control to the
 * singleton's Initialize. The culture is applied before anything else runs on this thread.
 */
using System;
using System.Globalization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using System.Windows.Forms;
using DetectorHelper = Ixdalin.Praesideo.LoggingApplication.Server.ServerApplication.DetectorHelper;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    static class Program
    {
        private const string LOGGINGSERVER_ALREADY_ACTIVE = "LoggingServerAlreadyActive";
        private const string SOCKET_TIME_OUT = "SocketTimeOut";
        private const int DEFAULT_PORT_NUMBER = 9451;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            CultureInfo originalUICulture = Thread.CurrentThread.CurrentUICulture;
            CultureInfo originalCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                if (args.Length > 0)
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(args[0]);
                    // A name longer than two characters, such as "de-DE", also sets the formatting
                    // culture, while a two-letter neutral name such as "de" only sets the UI
                    // culture, since neutral cultures cannot serve as CurrentCulture.
                    if (args[0].Length > 2)
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(args[0]);
                    }
                }
            }
            catch (ArgumentException ae)
            {
                MessageBox.Show(ae.Message + "  " + "Using the default culture.", "Logging Application Server");
                // Restoring both cultures undoes a UI culture that may already have been assigned
                // before the exception was thrown.
                Thread.CurrentThread.CurrentUICulture = originalUICulture;
                Thread.CurrentThread.CurrentCulture = originalCulture;
            }
            catch (NotSupportedException nse)
            {
                MessageBox.Show(nse.Message + "  " + "Using the default culture.", "Logging Application Server");
                Thread.CurrentThread.CurrentUICulture = originalUICulture;
                Thread.CurrentThread.CurrentCulture = originalCulture;
            }

            // This section of code tests to see if the Logging Display Server is already active.
            bool alreadyActive = true;
            bool otherServerProcess = false;
            // Creating a TCP Client channel that used when the main connecting service is probbed.
            System.Collections.IDictionary props = new System.Collections.Hashtable();
            // A one-second timeout keeps the probe from holding up startup when the port is held
            // by a process that does not answer.
            props["timeout"] = 1000;
            TcpClientChannel testClientChannel = new TcpClientChannel(props, null);
            try
            {
                ChannelServices.RegisterChannel(testClientChannel, false);
                DetectorHelper testDetectorHelper = (DetectorHelper)Activator.GetObject(typeof(DetectorHelper), string.Format("tcp://localhost:{0}/DetectorHelper", DEFAULT_PORT_NUMBER));
                // GetObject only builds a proxy, so a method call is needed to force a real round
                // trip to the endpoint.
                testDetectorHelper.ToString();
            }
            catch (RemotingException)
            {
                // No listener answered, so startup continues, and the probe channel is
                // unregistered so that it does not stay registered.
                alreadyActive = false;
                ChannelServices.UnregisterChannel(testClientChannel);
            }
            catch (System.Net.Sockets.SocketException soe)
            {
                // A timeout means something holds the port but did not answer, which gets its own
                // message; other socket errors, such as a refused connection, count as no instance
                // running.
                otherServerProcess = (soe.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut);
                alreadyActive = false;
                ChannelServices.UnregisterChannel(testClientChannel);
            }
            if (alreadyActive || otherServerProcess)
            {
                if (alreadyActive)
                {
                    MessageBox.Show(null, ServerApplication.getInstance().GetResourceString(LOGGINGSERVER_ALREADY_ACTIVE), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(null, ServerApplication.getInstance().GetResourceString(SOCKET_TIME_OUT), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                ServerApplication.getInstance().Dispose();
                return;
            }

            // Carry on and initialize the Logging Display Server.
            Application.EnableVisualStyles();
            Application.DoEvents();
            // Initialize the Main Application and call the first method to run.
            ServerApplication.getInstance().Initialize();
        }
    }
}
