/*
 * Presents the server's status window: the constructor builds the title from the product version,
 * and an outside caller fills the read-only status box with lines and sets the window icon. The
 * window starts hidden, and closing it only hides it again, unless a session end was flagged in
 * WndProc or the window is already hidden. Exit from the menu hides the window first and then
 * tells the server application to exit, which lets the close go through. The menu also opens the
 * options and about dialogs and starts a database version upgrade.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;

using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// application main window form
    /// </summary>
    public class MainWindow : Form
    {
        #region fields

        /// <summary>
        /// Resource key whose text the server application looks up for the exit question.
        /// </summary>
        private const String EXIT_CONFIRMATION = "ExitConfirmation";

        private CultureInfo m_currentCulture;
        
        /// <summary>
        /// Windows message number for the query sent before a log-off or shutdown; WndProc compares
        /// each incoming message against it.
        /// </summary>
        static int WM_QUERYENDSESSION = 0x0011;
        /// <summary>
        /// Static, so it is shared by every MainWindow instance; WndProc sets it and nothing shown
        /// resets it, so once a session end has been queried, every later close is allowed.
        /// </summary>
        private static Boolean systemShutdown = false;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem menuFile;
        private System.Windows.Forms.ToolStripMenuItem menuOptions;
        private System.Windows.Forms.ToolStripMenuItem menuConvertDatabase; 
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem menuExit;
        private System.Windows.Forms.ToolStripMenuItem menuHelp;
        private System.Windows.Forms.ToolStripMenuItem menuAbout;
        private System.Windows.Forms.Label serverStatusDescription;
        private System.Windows.Forms.TextBox loggingStatus;

        #endregion

        #region construction-destruction

        public MainWindow()
        {
            InitializeComponent();

            String version = "";
            String[] versionParts = Application.ProductVersion.Split('.');

            if (versionParts.Length == 4)
            {
                version = String.Format("{0:D1}.{1:D2}.{2:D4}", Int16.Parse(versionParts[0]), Int16.Parse(versionParts[1]), Int16.Parse(versionParts[2]));
            }
            else
            {
                version = Application.ProductVersion;
            }

            this.Text = String.Format("{0} V{1}", Application.ProductName, version);

            Closing += new CancelEventHandler(MainWindow_Closing);
            SystemEvents.SessionEnding +=new SessionEndingEventHandler(MainWindow_SessionEnding);

            // hide the window at startup
            this.Visible = false;

            // Captures the UI culture of the thread that builds the window, once; MainCulture
            // returns this value and does not track later changes.
            m_currentCulture = Thread.CurrentThread.CurrentUICulture;
        }

        #endregion
        #region access

        /// <summary>
        /// gets the main culture
        /// </summary>
        /// <value>The main culture.</value>
        public CultureInfo MainCulture
        {
            get 
            { 
                return m_currentCulture; 
            } 
        }

        /// <summary>
        /// Sets the logging status.
        /// synchronized with user interface thread
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="status">The status.</param>
        /// <param name="windowIcon">The window icon.</param>
        public void SetLoggingStatus(object sender, String[] status, System.Drawing.Icon windowIcon)
        {
            // Every entry is followed by a CRLF, so ["a","b"] becomes "a\r\nb\r\n", and an empty
            // array clears the box; status must not be null.
            WindowIcon = windowIcon;
            loggingStatus.Text = "";

            for (int i = 0; i < status.Length; i++)
            {
                loggingStatus.Text += status[i];
                loggingStatus.Text += "\r\n";
            }

            // Puts the caret at the start with nothing selected.
            loggingStatus.Select(0, 0);
        }

        /// <summary>
        /// Enable or disable the option to convert the database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="optionEnabled"></param>
        public void SetConvertDatabaseEnabled(object sender, Boolean optionEnabled)
        {
            menuConvertDatabase.Enabled = optionEnabled;
        }

        /// <summary>
        /// sets the window icon
        /// </summary>
        public System.Drawing.Icon WindowIcon
        {
            // Write-only; the icon is applied straight to the form.
            set { this.Icon = value; }
        }

        #endregion
        #region overrides

        // This code is needed to trap the shutdown, it is necessary to intercept the shutdown message
        // to ensure the application receives WM_QUERYENDSESSION
        protected override void WndProc(ref Message m)
        {
            // The flag is set before the base handler runs, so the Closing handler that fires
            // during the session end already sees it.
            if(WM_QUERYENDSESSION == m.Msg)
            {  
                systemShutdown = true;
            }
            
            base.WndProc(ref m);
        }
        #endregion

        #region eventhandler

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (systemShutdown || !Visible)
            {
                // During a system shutdown the close is allowed, so the form does not hold up the
                // session end; so is closing the hidden window, which only Exit does (Mono's
                // Application.Exit raises Closing and would be cancelled).
                e.Cancel = false;
                return;
            }

            // instead of closing the window the main form is put in invisible mode.
            this.Hide();
            e.Cancel = true;
        }

        private void MainWindow_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            // Exits the server application on the event thread, then leaves the session end
            // uncancelled.
            ServerApplication.getInstance().Exit();
            e.Cancel = false;
        }

        private void menuOptions_Click(object sender, EventArgs e)
        {
            OptionsWindow optionsDialog = new OptionsWindow();
            optionsDialog.ShowDialog(this);
            // A dialog shown with ShowDialog is not disposed when it closes, so it is disposed
            // here.
            optionsDialog.Dispose();
        }

        private void menuAbout_Click(object sender, EventArgs e)
        {
            AboutWindow aboutDialog = new AboutWindow();
            aboutDialog.SetIcon(Resources.App);
            aboutDialog.ShowDialog(this);
            aboutDialog.Dispose();
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            // Only a Yes answer continues; No leaves the application running.
            DialogResult result = MessageBox.Show(this, ServerApplication.getInstance().GetResourceString(EXIT_CONFIRMATION), 
                                                    Application.ProductName, 
                                                    MessageBoxButtons.YesNo, 
                                                    MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                // Hiding first makes Visible false, so the Closing handler lets the close that the
                // exit causes go through instead of cancelling it.
                this.Hide();
                ServerApplication.getInstance().Exit();
            }
        }

        private void menuConvertDatabase_Click(object sender, EventArgs e)
        {
            // Disable the "convert database" menu item:
            SetConvertDatabaseEnabled(this, false);
            // The upgrade runs on the UI thread. Because the menu item was disabled before it
            // started, it cannot be clicked again during the upgrade; only a later call to
            // SetConvertDatabaseEnabled turns it back on.
            LoggingApplicationDatabase.getInstance().DatabaseVersionUpgrade();
        }
        #endregion
        #region build-generated

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.menuConvertDatabase = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.serverStatusDescription = new System.Windows.Forms.Label();
            this.loggingStatus = new System.Windows.Forms.TextBox();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.menuHelp});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // menuFile
            // 
            this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuOptions,
            this.menuConvertDatabase,
            this.toolStripSeparator1,
            this.menuExit});
            this.menuFile.Name = "menuFile";
            resources.ApplyResources(this.menuFile, "menuFile");
            // 
            // menuOptions
            // 
            this.menuOptions.Name = "menuOptions";
            resources.ApplyResources(this.menuOptions, "menuOptions");
            this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
            // 
            // menuConvertDatabase
            // 
            resources.ApplyResources(this.menuConvertDatabase, "menuConvertDatabase");
            this.menuConvertDatabase.Name = "menuConvertDatabase";
            this.menuConvertDatabase.Click += new System.EventHandler(this.menuConvertDatabase_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // menuExit
            // 
            this.menuExit.Name = "menuExit";
            resources.ApplyResources(this.menuExit, "menuExit");
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAbout});
            this.menuHelp.Name = "menuHelp";
            resources.ApplyResources(this.menuHelp, "menuHelp");
            // 
            // menuAbout
            // 
            this.menuAbout.Name = "menuAbout";
            resources.ApplyResources(this.menuAbout, "menuAbout");
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // serverStatusDescription
            // 
            resources.ApplyResources(this.serverStatusDescription, "serverStatusDescription");
            this.serverStatusDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.serverStatusDescription.Name = "serverStatusDescription";
            // 
            // loggingStatus
            // 
            resources.ApplyResources(this.loggingStatus, "loggingStatus");
            this.loggingStatus.BackColor = System.Drawing.SystemColors.Control;
            this.loggingStatus.Name = "loggingStatus";
            this.loggingStatus.ReadOnly = true;
            // 
            // MainWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.loggingStatus);
            this.Controls.Add(this.serverStatusDescription);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainWindow";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
