/*
 * Applies an optional culture name from the first command-line argument to the UI thread and then
 * runs the main window. An invalid name shows a message box and falls back to the cultures the
 * thread started with.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] Args)
        {
            CultureInfo oldUICulture = Thread.CurrentThread.CurrentUICulture;
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                if (Args.Length != 0)
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(Args[0]);  
                    // A name such as "nl" changes only the UI language, while "nl-NL" also changes
                    // the formatting culture used for dates and numbers.
                    if (Args[0].Length > 2)
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(Args[0]);
                    }
                }
            }
            catch (ArgumentException eArg)
            {
                MessageBox.Show(eArg.Message+"  Using the default Culture.", "Logging Application Client");
             	// Both cultures are restored because the UI culture may already have changed
             	// before the second constructor threw.
             	Thread.CurrentThread.CurrentUICulture = oldUICulture;
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }
            catch (NotSupportedException eNs)
            {
                MessageBox.Show(eNs.Message + "  Using the default Culture.", "Logging Application Client");
             	Thread.CurrentThread.CurrentUICulture = oldUICulture;
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }

            Application.SetCompatibleTextRenderingDefault(false);
            Application.EnableVisualStyles();
            Application.DoEvents();
            
            // Blocks in the message loop until the main window closes.
            Application.Run(MainWindow.getInstance());
        }
    }
}
