using System.Drawing;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// The server's icons: blank placeholders embedded from the Resources folder.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The application icon, shown while the server works properly.
        /// </summary>
        internal static Icon App
        {
            get { return Load("App.ico"); }
        }

        /// <summary>
        /// The icon shown while the server is in an error condition.
        /// </summary>
        internal static Icon Log_Server_Disc
        {
            get { return Load("Log_Server_Disc.ico"); }
        }

        private static Icon Load(string name)
        {
            return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("Ixdalin.Praesideo.LoggingApplication.Server." + name));
        }
    }
}
