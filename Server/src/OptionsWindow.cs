/******************************************************************************
$Namespace: LoggingApplication$
$Workfile: OptionsWindow.cs$
$Revision: 407$
$Modtime: 13/05/11 14:44$
******************************************************************************/

using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// The options window to operate optional settings
    /// for the Logging Server.
    /// </summary>
    public class OptionsWindow : System.Windows.Forms.Form
    {
        #region ResourceIdentifiers

        /// <summary>
        /// Key passed to ServerApplication.GetResourceString for the question shown before flushing
        /// events; the other keys in this block are looked up the same way for error texts and
        /// column headers.
        /// </summary>
        private const string FLUSH_EVENTS_CONFIRMATION = "FlushEventsConfirmation";
        private const string INVALID_OVERFLOWFILE_VALUES = "InvalidOverFlowFileValues";
        private const string INVALID_DATABASEFILE_VALUES = "InvalidDataBaseFileValues";
        private const string INVALID_MAXRECENTEVENTS_VALUES = "InvalidMaxRecentEventsValues";
        private const string ENABLED = "Enabled";
        private const string SYSTEM_NAME = "SystemName";
        private const string SYSTEM_NAME_OR_IP_ADDRESS = "SystemNameOrIpAddress";
        private const string WRITING_INFORMATION = "WritingInformation";
        private const string ERROR_CONNECTIONS_VALUE_EMPTY = "ErrorConnectionsValueEmpty";
        private const string ERROR_CONNECTIONS_VALUE_NOT_UNIQUE = "ErrorConnectionsValueNotUnique";
        private const string ERROR_CONNECTIONS_UPDATE = "ErrorConnectionsUpdate";

        /// <summary>
        /// Applied to the system name column's grid text box as MaxLength, so a typed name stops at
        /// 16 characters; the address column below gets 32.
        /// </summary>
        private const int SYSTEM_NAME_MAX_LENGTH = 16;
        private const int SYSTEM_NAME_OR_IP_ADDRESS_MAX_LENGTH = 32;

        /// <summary>
        /// Resource key for the message shown by DatabaseFileValid when the configured database
        /// file cannot be used.
        /// </summary>
        private const string DATABASE_NOT_ACCESSIBLE = "SM_DatabaseNotAccessible";
        /// <summary>
        /// Format for the default data folder: common application data folder, short company name,
        /// product name, then "V" and the formatted product version. For example, version text
        /// "4.02.0123" gives a folder ending in the product name, " V4.02.0123\Programs\Logging
        /// Server".
        /// </summary>
        private const string DEFAULT_DATABASE_PATH = "{0}\\{1}\\{2} V{3}\\Programs\\Logging Server";
        
        #endregion

        #region Constants

        /// <summary>
        /// Default value of critical size for multimedia overflow files (in KB).
        /// </summary>
        private const int DEFAULT_OVERFLOW_CRITICAL_SIZE = 1000;
        
        /// <summary>
        /// Minimum value of critical size for multimedia overflow files (in KB).
        /// </summary>
        private const int MINIMUM_OVERFLOW_CRITICAL_SIZE = 100;
        
        /// <summary>
        /// Maximum value of critical size for multimedia overflow files (in KB).
        /// </summary>
        private const int MAXIMUM_OVERFLOW_CRITICAL_SIZE = 5120;
        
        /// <summary>
        /// Minimum value of period for logging expiration.
        /// </summary>
        private const int EVENTS_PERIOD_MINIMUM = 1;

        /// <summary>
        /// Maximum value of period for logging expiration.
        /// </summary>
        private const int EVENTS_PERIOD_MAXIMUM = 99;

        /// <summary>
        /// Minimum value of critical size for Database file (in MB).
        /// </summary>
        private const int MINIMUM_DB_CRITICAL_SIZE = 100;

        /// <summary>
        /// Maximum value of critical size for Database file (in MB).
        /// </summary>
        private const int MAXIMUM_DB_CRITICAL_SIZE = 2048;

        /// <summary>
        /// Minimum value of recent events.
        /// </summary>
        private const int MIN_RECENT_EVENTS = 1;

        /// <summary>
        /// Maximum value of recent events.
        /// </summary>
        private const int MAX_RECENT_EVENTS = 10000;

        #endregion

        #region Attributes

        /// <summary>
        /// Starting folder for the overflow folder browser and the database file dialog, and the
        /// default overflow folder text. The constructor sets it to the versioned data folder if
        /// that folder exists, otherwise to the executable's folder.
        /// </summary>
        private string m_defaultDatabaseLocation;

        /// <summary>
        /// Result of the database file check made once in the constructor. It decides which pages
        /// are filled and enabled, and whether FormClosing touches the connections grid. It is not
        /// recomputed when the user picks another file.
        /// </summary>
        private bool databaseFileFound;
        /// <summary>
        /// Gate checked by every event handler. It stays false until the end of the constructor, so
        /// control changes made while loading values (spin values, combo indexes, check boxes,
        /// texts) are not written back to the database and do not open dialogs.
        /// </summary>
        private bool m_updateHandlersEnabled;

        /// <summary>
        /// A copy of dataset with the connections.
        /// </summary>
        private DataSet dataConnections;

        /// <summary>
        /// The resource manager which contains culture dependent resources.
        /// </summary>
        private ResourceManager m_resources;

        #endregion

        #region Windows Forms Controls

        private System.Windows.Forms.Button OKbutton;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl pageControl;
        private System.Windows.Forms.TabPage connectionsPage;
        private System.Windows.Forms.TabPage databasePage;
        private System.Windows.Forms.DataGrid viewConnections;
        private System.Windows.Forms.GroupBox groupDatabase;
        private System.Windows.Forms.Button browseDatabaseFile;
        private System.Windows.Forms.TextBox databaseFile;
        private System.Windows.Forms.Label criticalSizeDescription;
        private System.Windows.Forms.TextBox criticalSize;
        private System.Windows.Forms.Label criticalSizeUnityDescription;
        private System.Windows.Forms.GroupBox groupRecentEvents;
        private System.Windows.Forms.Label maxRecentEventsDescription;
        private System.Windows.Forms.TextBox maxRecentEvents;
        private System.Windows.Forms.GroupBox groupFlushEvents;
        private System.Windows.Forms.Label flushDescription;
        private System.Windows.Forms.CheckBox flushFaultEvents;
        private System.Windows.Forms.CheckBox flushGeneralEvents;
        private System.Windows.Forms.CheckBox flushCallEvents;
        private System.Windows.Forms.Button flushEvents;
        private System.Windows.Forms.TabPage loggingExpirationPage;
        private System.Windows.Forms.GroupBox groupOverflowFile;
        private System.Windows.Forms.GroupBox groupPeriods;
        private System.Windows.Forms.Label generalEventsPeriodDescription;
        private System.Windows.Forms.Label faultEventsPeriodDescription;
        private System.Windows.Forms.NumericUpDown faultEventsPeriod;
        private System.Windows.Forms.Label callEventsPeriodDescription;
        private System.Windows.Forms.CheckBox faultEventsOverflow;
        private System.Windows.Forms.ComboBox faultEventsUnit;
        private System.Windows.Forms.NumericUpDown generalEventsPeriod;
        private System.Windows.Forms.CheckBox generalEventsOverflow;
        private System.Windows.Forms.ComboBox generalEventsUnit;
        private System.Windows.Forms.NumericUpDown callEventsPeriod;
        private System.Windows.Forms.ComboBox callEventsUnit;
        private System.Windows.Forms.CheckBox callEventsOverflow;
        private System.Windows.Forms.Label folderDescription;
        private System.Windows.Forms.TextBox overflowFileFolder;
        private System.Windows.Forms.Button browseOverflowFileFolder;
        private System.Windows.Forms.Label overflowCriticalSizeDescription;
        private System.Windows.Forms.TextBox overflowCriticalSize;
        private System.Windows.Forms.Label overflowCriticalSizeUnity;
        private System.Windows.Forms.TabPage securityPage;
        private System.Windows.Forms.GroupBox groupServerAuthentication;
        private System.Windows.Forms.CheckBox useAuthentication;
        private System.Windows.Forms.Button serverUserNamePassword;
        private System.Windows.Forms.GroupBox groupViewerAuthentication;
        private System.Windows.Forms.TextBox userName;
        private System.Windows.Forms.Label userNameDescription;
        private System.Windows.Forms.Button viewerUserNamePassword;
        private System.Windows.Forms.Timer changeCurrentCellTimer;
        private Label WriteInformationLabel;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the OptionsWindow class.
        /// </summary>
        /// <remarks>
        /// It uses the InitializeComponent() method to render the form.
        /// </remarks>
        public OptionsWindow()
        {
            // Builds all controls and wires their events first; the handlers stay inert because
            // m_updateHandlersEnabled is still false.
            InitializeComponent();

            m_resources = new System.Resources.ResourceManager(typeof(OptionsWindow));

            string[] version;

            version = System.Windows.Forms.Application.ProductVersion.Split('.');
            if (version.Length == 4)
            {
                string productVersion = string.Format("{0:D1}.{1:D2}.{2:D4}", Int16.Parse(version[0]),
                                                                              Int16.Parse(version[1]),
                                                                              Int16.Parse(version[2]));

                m_defaultDatabaseLocation = string.Format(DEFAULT_DATABASE_PATH, Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), BrandInfo.getInstance().CompanyShort,
                                                          BrandInfo.getInstance().ProductName, productVersion);

                // The versioned folder is only a default if it is already on disk; nothing here
                // creates it.
                if (!Directory.Exists(m_defaultDatabaseLocation))
                {
                    m_defaultDatabaseLocation = Path.GetDirectoryName(Application.ExecutablePath);
                }
            }
            else
            {
                m_defaultDatabaseLocation = Path.GetDirectoryName(Application.ExecutablePath);
            }

            // Checks the file quietly (false means no message box); the error box is only shown
            // later from FormClosing.
            databaseFileFound = DatabaseFileValid(false);

            // With a usable file all four pages are loaded from the database. Otherwise only the
            // database page is loaded, so the user can still pick another file, and every part
            // that reads or writes database content is disabled.
            if (databaseFileFound)
            {
                InitializeConnectionsPage();
                InitializeExpirationsPage();
                InitializeDatabasePage();
                InitializeSecurityPage();
            }
            else
            {
                // The database file name, critical size and recent-event limit come from the
                // database object's settings, so they can be shown even when the file itself is
                // not usable.
                InitializeDatabasePage();

                connectionsPage.Enabled               = false;
                
                groupRecentEvents.Enabled             = false;

                groupFlushEvents.Enabled              = false;

                criticalSizeUnityDescription.Enabled  = false;
                criticalSizeDescription.Enabled       = false;
                criticalSize.Enabled                  = false;

                loggingExpirationPage.Enabled         = false;
            
                securityPage.Enabled                  = false;
            }

            // From here on, user changes to any control are written straight to the database
            // object.
            m_updateHandlersEnabled = true;

            // The information label is filled from the application's resource strings, not from
            // the form's own resources.
            WriteInformationLabel.Text = ServerApplication.getInstance().GetResourceString(WRITING_INFORMATION);
        }

        /// <summary>
        /// Initialize the connections page and its controls.
        /// </summary>
        private void InitializeConnectionsPage()
        {
            // Any failure while binding or styling the grid is logged and the page stays as far as
            // it got; the constructor goes on.
            try
            {
                // The grid edits this DataSet directly, so every cell change lands in the database
                // object's connection data. UpdateConnectionsData later pushes it to storage.
                dataConnections = LoggingApplicationDatabase.getInstance().Connections;
                
                // Bind the dataset connections with the data grid connections
                string tableName = dataConnections.DataSetName;
                // The table inside the DataSet is looked up by the DataSet's own name everywhere
                // in this class, so the table must carry that same name.
                viewConnections.SetDataBinding(dataConnections, tableName);

                // Set the default value of columns
                dataConnections.Tables[tableName].Columns[(int)ConnectionsAccess.ConnectionColumns.Enabled].DefaultValue = true;
                // New rows start with these values. Because every new row gets the same name and
                // address, OptionsWindow_ColumnChanged replaces them with generated unique values
                // when they clash.
                dataConnections.Tables[tableName].Columns[(int)ConnectionsAccess.ConnectionColumns.SystemName].DefaultValue = "System..";
                dataConnections.Tables[tableName].Columns[(int)ConnectionsAccess.ConnectionColumns.SystemNameOrIpAddress].DefaultValue = "localhost";
        
                // Add event handlers after the datagrid is properly binded
                dataConnections.Tables[tableName].ColumnChanged += new DataColumnChangeEventHandler(OptionsWindow_ColumnChanged);
                // ColumnChanging vets a proposed value before it is stored; ColumnChanged reacts
                // after it is stored. RowDeleted saves after a delete.
                dataConnections.Tables[tableName].ColumnChanging += new DataColumnChangeEventHandler(OptionsWindow_ColumnChanging);
                dataConnections.Tables[tableName].RowDeleted += new DataRowChangeEventHandler(OptionsWindow_RowDeleted);
                // Define a table style and set dataset table name as table mapping 
                DataGridTableStyle connectionsStyle = new DataGridTableStyle();
                // The style only applies to the grid when its MappingName equals the bound table's
                // name. The loop below relies on the column styles that exist for that table once
                // the style is added.
                connectionsStyle.MappingName = tableName;
                viewConnections.TableStyles.Add(connectionsStyle);
            
                // Set the column width; the order of the array corresponds to the column order
                int[] columnWidth = {75,212,212};

                // Widths go in column order: 75 for the Enabled check box, 212 for each of the two
                // text columns.
                for (int index = 0; index < viewConnections.TableStyles[tableName].GridColumnStyles.Count; index++)
                {
                    DataGridColumnStyle columnStyle = viewConnections.TableStyles[tableName].GridColumnStyles[index];
                    columnStyle.Width = columnWidth[index];
                }
            
                // Configure columns header, maximum length and enable nullable property
                DataGridBoolColumn enabledColumnStyle = (DataGridBoolColumn)(viewConnections.TableStyles[tableName].GridColumnStyles[(int)ConnectionsAccess.ConnectionColumns.Enabled]);
                // With nulls disallowed the check box only switches between checked and unchecked,
                // with no third empty state.
                enabledColumnStyle.AllowNull = false;
                enabledColumnStyle.HeaderText = ServerApplication.getInstance().GetResourceString(ENABLED);
    
                DataGridTextBoxColumn systemNameColumnStyle = (DataGridTextBoxColumn)(viewConnections.TableStyles[tableName].GridColumnStyles[(int)ConnectionsAccess.ConnectionColumns.SystemName]);
                // MaxLength on the grid's edit box limits typing; it does not check values that
                // are already stored.
                systemNameColumnStyle.TextBox.MaxLength = SYSTEM_NAME_MAX_LENGTH;
                systemNameColumnStyle.HeaderText = ServerApplication.getInstance().GetResourceString(SYSTEM_NAME);
            
                DataGridTextBoxColumn systemIPColumnStyle = (DataGridTextBoxColumn)(viewConnections.TableStyles[tableName].GridColumnStyles[(int)ConnectionsAccess.ConnectionColumns.SystemNameOrIpAddress]);
                systemIPColumnStyle.TextBox.MaxLength = SYSTEM_NAME_OR_IP_ADDRESS_MAX_LENGTH;
                systemIPColumnStyle.HeaderText = ServerApplication.getInstance().GetResourceString(SYSTEM_NAME_OR_IP_ADDRESS);

                // Mono's check box column starts as if row 0 were being edited, unchecked, and
                // commits that on the first cell move or EndEdit, clearing the first system's
                // Enabled: that edit is aborted first.
                viewConnections.EndEdit(enabledColumnStyle, 0, true);
            }
            catch (Exception exception)
            {
                // Binding or styling failures are only logged. The grid may then show the table
                // unstyled, or not at all.
                ServerApplication.getInstance().Log(string.Format("Failed to initialize the Connection tab. {0}", exception.ToString()));
            }
        }

        /// <summary>
        /// Initialize the expirations page and its controls.
        /// </summary>
        private void InitializeExpirationsPage()
        {
            // set defaults before requesting data from database
            faultEventsPeriod.Maximum        = EVENTS_PERIOD_MAXIMUM;
            // Maximum is set before Minimum. The spin boxes then accept 1..99; the designer's
            // starting value of 1 lies inside that range.
            faultEventsPeriod.Minimum        = EVENTS_PERIOD_MINIMUM;
            // Unit defaults to the first list entry. These, like the default folder and size
            // below, are what stays visible if the database read fails.
            faultEventsUnit.SelectedIndex    = 0;

            generalEventsPeriod.Maximum      = EVENTS_PERIOD_MAXIMUM;
            generalEventsPeriod.Minimum      = EVENTS_PERIOD_MINIMUM;
            generalEventsUnit.SelectedIndex  = 0;

            callEventsPeriod.Maximum         = EVENTS_PERIOD_MAXIMUM;
            callEventsPeriod.Minimum         = EVENTS_PERIOD_MINIMUM;
            callEventsUnit.SelectedIndex     = 0;

            overflowFileFolder.Text          = m_defaultDatabaseLocation;
            overflowCriticalSize.Text        = DEFAULT_OVERFLOW_CRITICAL_SIZE.ToString();

            ExpirationInformation expInfo;

            // A stored period outside 1..99 makes the Value assignment throw. The rest of this
            // block is then skipped and the failure is logged, so later groups keep their
            // defaults.
            try
            {
                expInfo = LoggingApplicationDatabase.getInstance().GetExpirationInformation(EventGroup.Fault);
                faultEventsPeriod.Value        = expInfo.Period;
                // The stored unit is used directly as a list index, so the enum order must match
                // the order of the four unit entries in each combo box.
                faultEventsUnit.SelectedIndex  = (int)expInfo.PeriodUnit;
                faultEventsOverflow.Checked    = expInfo.OverflowEnabled;

                expInfo = LoggingApplicationDatabase.getInstance().GetExpirationInformation(EventGroup.General);
                generalEventsPeriod.Value        = expInfo.Period;
                generalEventsUnit.SelectedIndex  = (int)expInfo.PeriodUnit;
                generalEventsOverflow.Checked    = expInfo.OverflowEnabled;

                expInfo = LoggingApplicationDatabase.getInstance().GetExpirationInformation(EventGroup.Call);
                callEventsPeriod.Value        = expInfo.Period;
                callEventsUnit.SelectedIndex  = (int)expInfo.PeriodUnit;
                callEventsOverflow.Checked    = expInfo.OverflowEnabled;

                // The overflow folder and size are shared by all groups. They are read from the
                // call-event record, the last one fetched, and written under
                // EventGroup.NumberOfGroups.
                overflowFileFolder.Text          = expInfo.OverflowFolder;
                // The KB size is shown as plain text; overflowCriticalSize_Leave validates it only
                // when the user edits it.
                overflowCriticalSize.Text        = expInfo.CriticalSize.ToString();
            
                // This filter is attached here in addition to the one attached in
                // InitializeComponent.
                overflowCriticalSize.KeyPress += new KeyPressEventHandler(overflowCriticalSize_KeyPress);
            }
            catch (Exception exception)
            {
                ServerApplication.getInstance().Log(string.Format("Failed to initialize the Expirations tab. {0}", exception.ToString()));
            }
        }

        /// <summary>
        /// Initialize the database page and its controls.
        /// </summary>
        private void InitializeDatabasePage()
        {
            // set default before requesting data from database
            databaseFile.Text = LoggingApplicationDatabase.getInstance().DatabaseFile;
            // Critical size in MB and the recent-event limit are shown as plain text; their Leave
            // handlers validate them against 100..2048 and 1..MaxRecentEvents.
            criticalSize.Text = LoggingApplicationDatabase.getInstance().DatabaseCriticalSize.ToString();
            maxRecentEvents.Text = LoggingApplicationDatabase.getInstance().DatabaseMaxRecentEvents.ToString();
        }

        /// <summary>
        /// Initialize the security page and its controls.
        /// </summary>
        private void InitializeSecurityPage()
        {
            // An empty server user name is read as "authentication off". Setting Checked below
            // does not open the credentials dialog, because the handler gate is still closed.
            string userName = LoggingApplicationDatabase.getInstance().getSecurity().GetUserName(UserType.LoggingServer);

            if (userName.Length == 0)
            {
                useAuthentication.Checked = false;
            }
            else
            {
                useAuthentication.Checked = true;
            }
            // The button to change the server credentials is only usable while authentication is
            // on.
            serverUserNamePassword.Enabled = useAuthentication.Checked;

            // The field this.userName (a read-only text box) is meant here, not the local variable
            // of the same name above.
            this.userName.Text = LoggingApplicationDatabase.getInstance().getSecurity().GetUserName(UserType.NetworkController);
        }

        #endregion

        #region Constraint Checking

        /// <summary>
        /// Checks if database file exists and it is accessible for read and write
        /// in case is not valid, the PopUp window can be shown.
        /// </summary>
        /// <param name="showPopUp">show a PopUp window if database file is not accessible.</param>
        /// <returns>true if database file is valid.</returns>
        private bool DatabaseFileValid(bool showPopUp)
        {
            // Starts valid; any failed test below turns it to false, and later tests cannot turn
            // it back.
            bool validated = true;

            try
            {
                // An invalid or empty path makes FileInfo or its members throw; the catch below
                // treats that as not valid.
                FileInfo databaseInfo = new FileInfo(LoggingApplicationDatabase.getInstance().DatabaseFile);

                if (!databaseInfo.Exists)
                {
                    validated = false;
                }

                // A read-only file fails the check because this window and the server need to
                // write to it.
                if ((databaseInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    validated = false;
                }
            }
            catch
            {
                // Any exception, such as a malformed path or denied access, counts as an unusable
                // file.
                validated = false;
            }

            if (!validated)
            {
                if (showPopUp)
                {
                    // No owner window is passed; ServiceNotification lets the box appear even
                    // without an active desktop window.
                    MessageBox.Show(null, ServerApplication.getInstance().GetResourceString(DATABASE_NOT_ACCESSIBLE), 
                                       Application.ProductName, 
                                       MessageBoxButtons.OK, 
                                       MessageBoxIcon.Error,
                                       MessageBoxDefaultButton.Button1,
                                       MessageBoxOptions.ServiceNotification);
                }
            }

            return validated;
        }

        /// <summary>
        /// Check if the overflow critical size can be validated without changing focus.
        /// if not set the focus back to overflowFileFolder and leave OptionWindow in modified state.
        /// </summary>
        /// <returns></returns>
        private bool OverflowCriticalSizeValid()
        {
            // Returns false only when the box holds an edit that its Leave handler did not accept;
            // an unedited box is valid.
            bool validated = true;

            // Modified is cleared only by overflowCriticalSize_Leave after a value in range is
            // stored, so it marks text the database has not taken yet.
            if (overflowCriticalSize.Modified)
            {
                // If the box has focus, moving focus away raises its Leave event, which validates
                // and stores the value. Otherwise the handler is called directly, with the same
                // effect.
                if (overflowCriticalSize.Focused)
                {
                    overflowFileFolder.Focus();
                }
                else
                {
                    overflowCriticalSize_Leave(this, new EventArgs());
                }

                // Still modified means empty, no number or out of range, and the caller cancels
                // closing.
                if (overflowCriticalSize.Modified)
                {
                    validated = false;
                }
            }

            return validated;
        }

        /// <summary>
        /// Check if the critical size can be validated without changing focus.
        /// if not move the focus to OKbutton (on every page) and leave OptionWindow in modified state.
        /// </summary>
        /// <returns></returns>
        private bool DatabaseCriticalSizeValid()
        {
            // Same scheme as OverflowCriticalSizeValid, for the database critical size in MB, with
            // focus moved to the OK button, which is visible on every page.
            bool validated = true;

            if (criticalSize.Modified)
            {
                if (criticalSize.Focused)
                {
                    OKbutton.Focus();
                }
                else
                {
                    criticalSize_Leave(this, new EventArgs());
                }

                // Still modified means criticalSize_Leave refused the text (empty, no number, or
                // outside 100..2048) and has already shown its error box.
                if (criticalSize.Modified)
                {
                    validated = false;
                }
            }
            return validated;
        }


        /// <summary>
        /// Check if the maximum recent events can be validated without changing focus.
        /// if not move the focus to OKbutton (on every page) and leave OptionWindow in modified state.
        /// </summary>
        /// <returns></returns>
        private bool MaxRecentEventsValid()
        {
            // Same scheme for the recent-event limit; its upper bound is MaxRecentEvents, which
            // depends on the connection count.
            bool validated = true;

            if (maxRecentEvents.Modified)
            {
                if (maxRecentEvents.Focused)
                {
                    OKbutton.Focus();
                }
                else
                {
                    maxRecentEvents_Leave(this, new EventArgs());
                }

                // Still modified means maxRecentEvents_Leave refused the text and has shown the
                // allowed range.
                if (maxRecentEvents.Modified)
                {
                    validated = false;
                }
            }
            return validated;
        }


        /// <summary>
        /// Verifies if the column value of current row is unique.
        /// </summary>
        /// <param name="currentRow">The current row.</param>
        /// <param name="columnIndex">The index of the column to be checked.</param>
        /// <param name="columnValue">The value to be checked.</param>
        /// <returns><b>true</b> if column value is unique.</returns>
        private bool IsConnectionsValueUnique(DataRow currentRow, int columnIndex, object columnValue)
        {
            // Compares against the committed rows of the shared connections table. A new row that
            // is still detached is not in Rows, so it is checked against every existing row.
            string tableName = dataConnections.DataSetName;
            bool unique = true;

            foreach (DataRow row in dataConnections.Tables[tableName].Rows)
            {
                // The row being edited is skipped by reference, so its own old value never counts
                // as a clash. Values are compared with object.Equals: with rows "A" and "B",
                // proposing "B" for row A returns false.
                if (!row.Equals(currentRow) && row[columnIndex].Equals(columnValue))
                {
                    unique = false;
                    break;
                }
            }

            return unique;
        }

        /// <summary>
        /// Creates a default value for a column to keep unique behavior.
        /// </summary>
        /// <param name="columnIndex">The index of the column to be created.</param>
        /// <returns>The default value.</returns>
        private object GetConnectionsUniqueValue(int columnIndex)
        {
            // Builds a value the column does not hold yet, from the column header text plus a
            // counter.
            string tableName = dataConnections.DataSetName;

            // Get all column values
            ArrayList usedValues = new ArrayList();
            // Every current value of the column is collected once, so each candidate below is a
            // list lookup.
            foreach (DataRow row in dataConnections.Tables[tableName].Rows)
            {
                usedValues.Add(row[columnIndex]);
            }

            // Create a new column value that is unique and not empty
            DataGridColumnStyle columnStyle = viewConnections.TableStyles[tableName].GridColumnStyles[columnIndex];
            // The counter starts at 1 and goes up until a free text is found. With header "Name"
            // and "Name 1" already used, the result is "Name 2".
            bool unique = false;
            int index = 1;
            object uniqueValue = null;
            string value;

            // The loop ends because the table holds finitely many values, so some counter value is
            // always free.
            do
            {
                value = String.Format("{0} {1}", columnStyle.HeaderText, index);

                if (!usedValues.Contains(value))
                {
                    unique = true;
                }

                if (unique)
                {
                    uniqueValue = value;
                }
                index++;

            } while (!unique);

            // Returns the first free "<header> <n>" text as a string object, ready to store in the
            // row.
            return uniqueValue;   
        }

        #endregion

        /// <summary>
        /// Updates database connections.
        /// </summary>
        private void UpdateConnectionsData()
        {
            // Exceptions from saving or parsing are logged, not shown to the user.
            try
            {
                // Nothing is written when the DataSet has no pending changes, so repeated calls
                // from the handlers are cheap.
                if (dataConnections.HasChanges())
                {
                    // Saving may change the number of connections, and with it the recent-event
                    // cap, so the limit box is checked against the new cap right after.
                    LoggingApplicationDatabase.getInstance().UpdateConnections();

                    // Cap after the save. For example, 10000 with 4 connections gives 2500.
                    int maxRecentEvents = MaxRecentEvents;

                    // adjust the text of the maxRecentEvents field only if the text box is not empty and its value is bigger than the MaxRecentEvents
                    if (this.maxRecentEvents.Text.Length == 0)
                    {
                        // An empty box is filled with the cap; only the text changes here, and
                        // maxRecentEvents_Leave stores it when the box is next validated.
                        this.maxRecentEvents.Text = maxRecentEvents.ToString();
                    }
                    else
                    {
                        // A text that is no number throws here; the catch logs it after the
                        // connections have already been saved.
                        int maxRecentEventsValue = int.Parse(this.maxRecentEvents.Text);

                        // Only lowers the shown value: with a cap of 2500, "5000" becomes "2500"
                        // and "100" stays.
                        if (maxRecentEventsValue > maxRecentEvents)
                        {
                            this.maxRecentEvents.Text = maxRecentEvents.ToString();
                        }
                    }                
                }
            }
            catch (System.Exception exception)
            {
                ServerApplication.getInstance().Log(string.Format("Failed to update connections data. {0}", exception.ToString()));
            }
        }

        #region User Interface

        /// <summary>
        /// Shows a folder browser on the thread of the window.
        /// </summary>
        private void ShowFolderBrowser()
        
        {
            // Called on the worker thread started by browseOverflowFileFolder_Click.
            // InvokeRequired is then true, so the same method runs again on the window's thread,
            // and the worker blocks in Invoke until the dialog closes.
            if (this.InvokeRequired)
            {
                // The lambda re-enters this method, and on the window's thread it takes the else
                // branch below.
                MethodInvoker methodInvoker = new MethodInvoker(() => { ShowFolderBrowser();});
                this.Invoke(methodInvoker);
            }
            else
            {
                // Configure folder browser
                FolderBrowserDialog folderBrowser = new FolderBrowserDialog();

                folderBrowser.Description  = "Select the folder where the overflow files are stored.";
                // Browsing starts in the default data folder, not in the folder currently typed in
                // the box.
                folderBrowser.SelectedPath = m_defaultDatabaseLocation;
                // RootFolder is set after SelectedPath; the browser then offers the whole computer
                // as its tree.
                folderBrowser.RootFolder   = Environment.SpecialFolder.MyComputer;

                // Show folder browser
                DialogResult dialogResult = folderBrowser.ShowDialog(this);

                // Update shown path with browsed path
                if (dialogResult == DialogResult.OK)
                {
                    // Setting Text raises overflowFileFolder_TextChanged, which stores the folder
                    // in the database.
                    overflowFileFolder.Text = folderBrowser.SelectedPath;
                }
            }            
        }

        /// <summary>
        /// Shows error dialog with information for the user.
        /// </summary>
        private void OverflowCriticalSizeError()
        {
            // The resource text receives the KB limits 100 and 5120 as format arguments {0} and
            // {1}.
            MessageBox.Show(this, string.Format(ServerApplication.getInstance().GetResourceString(INVALID_OVERFLOWFILE_VALUES), MINIMUM_OVERFLOW_CRITICAL_SIZE, MAXIMUM_OVERFLOW_CRITICAL_SIZE), "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows error dialog with information for the user.
        /// </summary>
        private void CriticalSizeError()
        {
            // The resource text receives the MB limits 100 and 2048 as format arguments.
            MessageBox.Show(this, string.Format(ServerApplication.getInstance().GetResourceString(INVALID_DATABASEFILE_VALUES), MINIMUM_DB_CRITICAL_SIZE, MAXIMUM_DB_CRITICAL_SIZE), "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows error dialog with information for the user.
        /// </summary>
        private void MaxRecentEventsSizeError()
        {
            // The upper limit shown is the current MaxRecentEvents, so the message follows the
            // connection count, for example 1 and 5000 with two connections.
            MessageBox.Show(this, string.Format(ServerApplication.getInstance().GetResourceString(INVALID_MAXRECENTEVENTS_VALUES), MIN_RECENT_EVENTS, MaxRecentEvents), "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Updates the user name and password saved on the database.
        /// </summary>
        /// <param name="userType">The user's type.</param>
        /// <param name="userName">The username for this user.</param>
        /// <param name="password">The password to access the system.</param>
        private void UpdateUserNamePassword(UserType userType, string userName, string password)
        {
            // Thin pass-through; empty strings are used by useAuthentication_CheckedChanged to
            // switch server authentication off.
            LoggingApplicationDatabase.getInstance().UpdateUserNamePassword(userType, userName, password);
        }

        #endregion

        /// <summary>
        /// Sets the current cell safely.
        /// </summary>
        /// <param name="grid">The edited data grid.</param>
        /// <param name="cell">The new current cell.</param>
        private void SetCurrentCell(DataGrid grid, DataGridCell cell)
        {
            // Assigning CurrentCell can throw, for example for a cell the grid cannot select. It
            // is logged so the timer tick can still move back and save.
            try            
            {
                grid.CurrentCell = cell;
            }
            catch (System.Exception exception)
            {
                ServerApplication.getInstance().Log(exception.ToString());
            }
        }

        #region Properties

        /// <summary>
        /// Recent-event limit shared across connections: 10000 divided by the connection count,
        /// with integer division. With 3 connections it is 3333; with none the full 10000 applies
        /// and no division by zero happens.
        /// </summary>
        private int MaxRecentEvents
        {
            get
            {
                // get the connections list
                string[] connections = LoggingApplicationDatabase.getInstance().ConnectionsSystemNames;

                int maxEvents = MAX_RECENT_EVENTS;

                if (connections.Length > 0)
                {
                    // Integer division rounds down, so the caps multiplied back together never
                    // exceed 10000.
                    maxEvents = MAX_RECENT_EVENTS / connections.Length;
                }

                return maxEvents;
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Started by OptionsWindow_ColumnChanged after the first edit of a new row. It moves the
        /// grid's current cell away and back so the grid ends the edit on that row, then saves.
        /// </summary>
        private void changeCurrentCellTimer_Tick(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Disabled first so the tick acts once per start rather than repeating every
                // interval.
                changeCurrentCellTimer.Enabled = false;
                // Save current cell
                DataGridCell currentCell = viewConnections.CurrentCell;

                // Set current cell to another row/column to allow update additional columns
                if (dataConnections.Tables[dataConnections.DataSetName].Rows.Count == 0)
                {
                    // With no committed rows there is no row 0 to move to, so a row index past the
                    // end is used. SetCurrentCell absorbs the exception if the grid refuses it.
                    SetCurrentCell(viewConnections, new DataGridCell(dataConnections.Tables[dataConnections.DataSetName].Rows.Count + 1, currentCell.ColumnNumber));
                }
                else
                {
                    // With committed rows, the top-left cell is a place the grid can always move
                    // to.
                    SetCurrentCell(viewConnections, new DataGridCell(0, 0));
                }

                // Return to current cell            
                SetCurrentCell(viewConnections, currentCell);

                // Saves after the move, once the new row has had the chance to join the table.
                UpdateConnectionsData();
            }
        }

        private void OptionsWindow_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                try
                {
                    // Ends the row's edit so the value just changed is kept in the row before it
                    // is inspected below.
                    e.Row.EndEdit();

                    // Check if is the first edited column in new row
                    if (e.Row.RowState == DataRowState.Detached)
                    {
                        // Check unique value for system name
                        int fieldIndex = (int)ConnectionsAccess.ConnectionColumns.SystemName;

                        // The generated "<header> n" value replaces only a clashing name; a unique
                        // default is kept. The address column below is treated the same way.
                        if (!IsConnectionsValueUnique(e.Row, fieldIndex, e.Row[fieldIndex]))
                        {
                            e.Row[fieldIndex] = GetConnectionsUniqueValue(fieldIndex);
                        }

                        // Check unique value for IP address
                        fieldIndex = (int)ConnectionsAccess.ConnectionColumns.SystemNameOrIpAddress;

                        if (!IsConnectionsValueUnique(e.Row, fieldIndex, e.Row[fieldIndex]))
                        {
                            e.Row[fieldIndex] = GetConnectionsUniqueValue(fieldIndex);
                        }
                        // The grid only commits the new row when the current cell moves, which the
                        // timer does once this event has finished.
                        changeCurrentCellTimer.Start();
                    }

                    // Runs for every column change, including the Enabled check box, which is not
                    // vetted in ColumnChanging.
                    UpdateConnectionsData();
                }
                catch (System.Exception exception)
                {
                    ServerApplication.getInstance().Log(exception.ToString());
                }
            }
        }

        private void OptionsWindow_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Deleting a row changes the connection count, so the save also re-checks the
                // recent-event cap.
                UpdateConnectionsData();
            }
        }

        private void OptionsWindow_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Runs before the new value is stored; changing e.ProposedValue here changes what
                // the row receives.
                string tableName = dataConnections.DataSetName;

                // Save old value column
                object old = e.Row[e.Column];

                // int.MinValue marks "not one of the two text columns". The Enabled column is then
                // left unchecked.
                int columnIndex = int.MinValue;

                // Columns are matched by name against the mapping names of the grid's column
                // styles, which are the table's column names.
                if (e.Column.ColumnName.Equals(viewConnections.TableStyles[tableName].GridColumnStyles[(int)ConnectionsAccess.ConnectionColumns.SystemName].MappingName))
                {
                    columnIndex = (int)ConnectionsAccess.ConnectionColumns.SystemName;
                }
                else if (e.Column.ColumnName.Equals(viewConnections.TableStyles[tableName].GridColumnStyles[(int)ConnectionsAccess.ConnectionColumns.SystemNameOrIpAddress].MappingName))
                {
                    columnIndex = (int)ConnectionsAccess.ConnectionColumns.SystemNameOrIpAddress;
                }

                if (columnIndex != int.MinValue)
                {
                    DataGridColumnStyle columnStyle = viewConnections.TableStyles[tableName].GridColumnStyles[columnIndex];

                    // Empty text is refused for both columns: the error box names the column and
                    // the old value is put back.
                    if (string.IsNullOrEmpty((string)e.ProposedValue))
                    {
                        // Display a message error
                        MessageBox.Show(this, string.Format(ServerApplication.getInstance().GetResourceString(ERROR_CONNECTIONS_VALUE_EMPTY), columnStyle.HeaderText),
                            string.Format(ServerApplication.getInstance().GetResourceString(ERROR_CONNECTIONS_UPDATE), columnStyle.HeaderText),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);

                        // Restoring the old value keeps the row as it was before the edit.
                        e.ProposedValue = old;

                    }
                    else if (!IsConnectionsValueUnique(e.Row, columnIndex, e.ProposedValue))
                    {
                        // Display a message error
                        MessageBox.Show(this, string.Format(ServerApplication.getInstance().GetResourceString(ERROR_CONNECTIONS_VALUE_NOT_UNIQUE), columnStyle.HeaderText),
                            string.Format(ServerApplication.getInstance().GetResourceString(ERROR_CONNECTIONS_UPDATE), columnStyle.HeaderText),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);

                        // Verify if old value is unique so does not change the value
                        // If not, then put a default unique value
                        if (IsConnectionsValueUnique(e.Row, columnIndex, old))
                        {
                            // If the old value is still unique, the row keeps it.
                            e.ProposedValue = old;
                        }
                        else
                        {
                            // If the old value also clashes (for example a new row still holding
                            // the shared default), a generated "<header> n" value is used instead.
                            e.ProposedValue = GetConnectionsUniqueValue(columnIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every step of the spin box is written to the database at once; there is no separate
        /// apply step.
        /// </summary>
        private void faultEventsPeriod_ValueChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.Fault, ExpirationsAccess.ExpirationColumns.EventPeriod, faultEventsPeriod.Value);
            }
        }

        /// <summary>
        /// Handled swallows each key, so the period changes only through the spin buttons or arrow
        /// keys and stays in 1..99.
        /// </summary>
        private void faultEventsPeriod_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // no key input is accepted, the value can only be changed with the spin buttons
                e.Handled = true;
            }
        }

        private void faultEventsUnit_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // The list index is stored as the unit value, matching how
                // InitializeExpirationsPage maps the stored unit back to an index.
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.Fault, ExpirationsAccess.ExpirationColumns.EventPeriodUnit, faultEventsUnit.SelectedIndex);
            }
        }

        private void faultEventsOverflow_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Overflow on or off for fault events is stored as soon as the box changes.
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.Fault, ExpirationsAccess.ExpirationColumns.EventOverflowFile, faultEventsOverflow.Checked);
            }
        }

        private void generalEventsPeriod_ValueChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Same scheme as the fault period, for general events.
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.General, ExpirationsAccess.ExpirationColumns.EventPeriod, generalEventsPeriod.Value);
            }
        }

        private void generalEventsPeriod_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // no key input is accepted, the value can only be changed with the spin buttons
                e.Handled = true;
            }
        }

        private void generalEventsUnit_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // The unit index for general events is stored as soon as the selection changes.
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.General, ExpirationsAccess.ExpirationColumns.EventPeriodUnit, generalEventsUnit.SelectedIndex);
            }

        }

        private void generalEventsOverflow_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Overflow on or off for general events is stored as soon as the box changes.
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.General, ExpirationsAccess.ExpirationColumns.EventOverflowFile, generalEventsOverflow.Checked);
            }
        }

        private void callEventsPeriod_ValueChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Same scheme as the fault period, for call events.
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.Call, ExpirationsAccess.ExpirationColumns.EventPeriod, callEventsPeriod.Value);
            }
        }

        private void callEventsPeriod_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // no key input is accepted, the value can only be changed with the spin buttons
                e.Handled = true;
            }
        }

        private void callEventsUnit_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // The unit index for call events is stored as soon as the selection changes.
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.Call, ExpirationsAccess.ExpirationColumns.EventPeriodUnit, callEventsUnit.SelectedIndex);
            }

        }

        private void callEventsOverflow_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Overflow on or off for call events is stored as soon as the box changes.
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.Call, ExpirationsAccess.ExpirationColumns.EventOverflowFile, callEventsOverflow.Checked);
            }

        }

        private void overflowFileFolder_TextChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // The folder is shared by all groups, so it is stored under NumberOfGroups. It is
                // written on every keystroke and is not checked to exist.
                LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.NumberOfGroups, ExpirationsAccess.ExpirationColumns.OverflowFileFolder, overflowFileFolder.Text);
            }

        }

        private void overflowCriticalSize_Leave(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // An empty box shows the error and keeps Modified set, so
                // OverflowCriticalSizeValid reports it when the window is closed.
                if (overflowCriticalSize.Text.Length == 0)
                {
                    OverflowCriticalSizeError();
                }
                else
                {
                    int value;

                    // Pasted text passes the key filter; a text that is no number is refused too.
                    if (!Int32.TryParse(overflowCriticalSize.Text, out value) || value < MINIMUM_OVERFLOW_CRITICAL_SIZE || value > MAXIMUM_OVERFLOW_CRITICAL_SIZE)
                    {
                        OverflowCriticalSizeError();
                        // Returns with Modified still set, so the window cannot close until a
                        // valid size is entered.
                        return;
                    }

                    // Cleared before storing so the closing check sees the text as accepted. For
                    // example, "2048" passes, while "50" or "6000" stop at the error above.
                    overflowCriticalSize.Modified = false;

                    // The accepted range is 100..5120 KB. It is stored under
                    // EventGroup.NumberOfGroups, like the folder.
                    LoggingApplicationDatabase.getInstance().UpdateExpirationValue(EventGroup.NumberOfGroups, ExpirationsAccess.ExpirationColumns.OverflowFileCriticalSize, value);

                }
            }
        }

        /// <summary>
        /// Checks the text as if the typed character were added at the end, whatever the caret
        /// position.
        /// </summary>
        private void overflowCriticalSize_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                try
                {
                    // Control keys such as Backspace always pass, so editing is never blocked.
                    if (!char.IsControl(e.KeyChar))
                    {
                        // if the resulting text is not a valid number the parse fails and the input is not shown in text box
                        int newValue = int.Parse(overflowCriticalSize.Text + e.KeyChar);
                    }
                }
                catch
                {
                    // Digits keep the text a valid int. A letter, or digits that push it past the
                    // int range, make the parse throw and drop the key.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Closing first commits any grid edit in progress, then runs the field checks, and cancels
        /// the close if any of them fails.
        /// </summary>
        private void OptionsWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // The grid is only touched when it was bound, which requires a usable database
                // file at startup.
                if (dataConnections != null && databaseFileFound)
                {
                    // Fixes empty row madness
                    DataGridCell currentCell = viewConnections.CurrentCell;
                    int columnIndex = currentCell.ColumnNumber;
                    int rowIndex = viewConnections.CurrentCell.RowNumber;

                    DataGridColumnStyle columnStyle =
                        viewConnections.TableStyles[dataConnections.DataSetName].GridColumnStyles[columnIndex];

                    // Ending the edit with abort false commits pending cell text, so
                    // ColumnChanging and ColumnChanged vet and store it before closing.
                    viewConnections.EndEdit(columnStyle, rowIndex, false);
                }

                // The checks run in this order and stop at the first failure, so at most one error
                // box appears per attempt. The file check runs last and is the only one that shows
                // its box here.
                if (!(OverflowCriticalSizeValid() && DatabaseCriticalSizeValid() && MaxRecentEventsValid() && DatabaseFileValid(true)))
                {
                    // Cancelling keeps the window open with the refused value still in its box.
                    e.Cancel = true;
                }
                else
                {
                    if (dataConnections != null && databaseFileFound)
                    {
                        // Stopped so a pending tick cannot move cells or save after the window is
                        // gone.
                        changeCurrentCellTimer.Stop();
                        //Remove event handlers before closing
                        dataConnections.Tables[dataConnections.DataSetName].ColumnChanged -= new DataColumnChangeEventHandler(OptionsWindow_ColumnChanged);
                        // The handlers sit on a table from the database object. Removing them
                        // keeps that table from calling back into this closed window; a new
                        // delegate to the same method removes the one added earlier.
                        dataConnections.Tables[dataConnections.DataSetName].ColumnChanging -= new DataColumnChangeEventHandler(OptionsWindow_ColumnChanging);
                        dataConnections.Tables[dataConnections.DataSetName].RowDeleted -= new DataRowChangeEventHandler(OptionsWindow_RowDeleted);
                    }
                }
            }
        }

        private void databaseFile_TextChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Every change, typed or chosen in the browse dialog, replaces the database file
                // name at once. It is only checked again for usability when the window closes.
                LoggingApplicationDatabase.getInstance().DatabaseFile = databaseFile.Text;
            }
        }

        private void criticalSize_Leave(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // An empty box shows the error and keeps Modified set, so
                // DatabaseCriticalSizeValid blocks closing.
                if (criticalSize.Text.Length == 0)
                {
                    CriticalSizeError();
                }
                else
                {
                    int value;

                    // The accepted range is 100..2048 MB; a pasted text that is no number is refused.
                    if (!Int32.TryParse(criticalSize.Text, out value) || value < MINIMUM_DB_CRITICAL_SIZE || value > MAXIMUM_DB_CRITICAL_SIZE)
                    {
                        CriticalSizeError();
                        return;
                    }

                    // Cleared before storing so DatabaseCriticalSizeValid sees the text as
                    // accepted.
                    criticalSize.Modified = false;

                    // Parses the text again; it already passed TryParse above, so this cannot
                    // fail.
                    LoggingApplicationDatabase.getInstance().DatabaseCriticalSize = Int32.Parse(criticalSize.Text);
                }
            }
        }

        /// <summary>
        /// Same key filter as the overflow size: a key that would not leave a valid int at the end
        /// of the text is dropped.
        /// </summary>
        private void criticalSize_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                try
                {
                    if (!char.IsControl(e.KeyChar))
                    {
                        // if the resulting text is not a valid number the parse fails and the input is not shown in text box
                        int newValue = int.Parse(criticalSize.Text + e.KeyChar);
                    }
                }
                catch
                {
                    e.Handled = true;
                }
            }
        }

        private void maxRecentEvents_Leave(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                if (maxRecentEvents.Text.Length == 0)
                {
                    // An empty box shows the range error and keeps Modified set, so
                    // MaxRecentEventsValid blocks closing.
                    MaxRecentEventsSizeError();
                }
                else
                {
                    int value;

                    // The upper bound depends on the connection count, for example 1..5000 with 2
                    // connections. A pasted text that is no number is refused.
                    if (!Int32.TryParse(maxRecentEvents.Text, out value) || value < MIN_RECENT_EVENTS || value > MaxRecentEvents)
                    {
                        MaxRecentEventsSizeError();
                        return;
                    }

                    // Cleared before storing so MaxRecentEventsValid sees the text as accepted.
                    maxRecentEvents.Modified = false;

                    // Only a value within 1..MaxRecentEvents reaches this line.
                    LoggingApplicationDatabase.getInstance().DatabaseMaxRecentEvents = Int32.Parse(maxRecentEvents.Text);
                }
            }
        }

        /// <summary>
        /// Same key filter as the size boxes; only the Leave handler checks the range.
        /// </summary>
        private void maxRecentEvents_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                try
                {
                    if (!char.IsControl(e.KeyChar))
                    {
                        // if the resulting text is not a valid number the parse fails and the input is not shown in text box
                        int newValue = int.Parse(maxRecentEvents.Text + e.KeyChar);
                    }
                }
                catch
                {
                    e.Handled = true;
                }
            }
        }

        private void useAuthentication_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // Checking the box asks for server credentials first; only confirmed credentials
                // are stored.
                if (useAuthentication.Checked)
                {
                    UserNamePasswordWindow userNamePasswordForm = new UserNamePasswordWindow("Server ");

                    DialogResult dialogResult = userNamePasswordForm.ShowDialog(this);

                    if (dialogResult == DialogResult.OK)
                    {
                        UpdateUserNamePassword(UserType.LoggingServer, userNamePasswordForm.UserName,
                                               userNamePasswordForm.Password);
                    }
                    else
                    {
                        // Cancelling unchecks the box. That raises this handler again, which takes
                        // the else branch and stores empty credentials.
                        useAuthentication.Checked = false;
                    }
                }
                else
                {
                    // Unchecking stores an empty user name and password, which
                    // InitializeSecurityPage reads as authentication off.
                    UpdateUserNamePassword(UserType.LoggingServer, "", "");
                }
                // Runs after any nested call too, so the button follows the final state of the
                // box.
                serverUserNamePassword.Enabled = useAuthentication.Checked;
            }
        }

        private void browseOverflowFileFolder_Click(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // The folder browser is started from a separate thread set to STA, the apartment
                // the shell dialog needs. ShowFolderBrowser then marshals the dialog back to this
                // window's thread, and the click handler returns at once.
                Thread folderBrowserThread = new Thread(ShowFolderBrowser);
                folderBrowserThread.SetApartmentState(ApartmentState.STA);
                folderBrowserThread.Start();
            }
        }

        private void browseDatabaseFile_Click(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                // Starts in the default data folder and, with RestoreDirectory, leaves the
                // process's current directory as it was after the dialog.
                dlg.InitialDirectory = m_defaultDatabaseLocation;
                dlg.RestoreDirectory = true;
                dlg.Multiselect = false;

                DialogResult dialogResult = dlg.ShowDialog(this);
                if (dialogResult == DialogResult.OK)
                {
                    // Setting the text raises databaseFile_TextChanged, which stores the new file
                    // name.
                    databaseFile.Text = dlg.FileName;
                }
            }
        }

        private void serverUserNamePassword_Click(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                // The dialog opens prefilled with the stored server user name; the password is
                // entered again.
                string userName = LoggingApplicationDatabase.getInstance().getSecurity().GetUserName(UserType.LoggingServer);

                UserNamePasswordWindow userNamePasswordForm = new UserNamePasswordWindow("Server ");
                userNamePasswordForm.UserName = userName;

                DialogResult dialogResult = userNamePasswordForm.ShowDialog(this);
                if (dialogResult == DialogResult.OK)
                {
                    // Stored only on OK; cancelling keeps the old credentials.
                    UpdateUserNamePassword(UserType.LoggingServer, userNamePasswordForm.UserName,
                                           userNamePasswordForm.Password);
                }
            }
        }

        private void viewerUserNamePassword_Click(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                UserNamePasswordWindow userNamePasswordForm = new UserNamePasswordWindow("Viewer ");
                // Prefilled from the read-only box, which InitializeSecurityPage filled with the
                // stored viewer user name.
                userNamePasswordForm.UserName = userName.Text;
                DialogResult dialogResult = userNamePasswordForm.ShowDialog(this);
                if (dialogResult == DialogResult.OK)
                {
                    // The box is updated together with the stored credentials so it shows what was
                    // saved.
                    userName.Text = userNamePasswordForm.UserName;
                    UpdateUserNamePassword(UserType.NetworkController, userNamePasswordForm.UserName,
                                           userNamePasswordForm.Password);
                }
            }
        }

        /// <summary>
        /// Flushing needs a Yes to the question and at least one checked event group; otherwise
        /// nothing is deleted.
        /// </summary>
        private void flushEvents_Click(object sender, System.EventArgs e)
        {
            if (m_updateHandlersEnabled)
            {
                DialogResult dialogResult =
                    MessageBox.Show(this, ServerApplication.getInstance().GetResourceString(FLUSH_EVENTS_CONFIRMATION),
                                    Application.ProductName,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1);

                if (dialogResult == DialogResult.Yes)
                {
                    // Repaints the window once the question box has closed, before the flush
                    // blocks the window's thread.
                    Refresh();
                    if (flushFaultEvents.Checked || flushGeneralEvents.Checked || flushCallEvents.Checked)
                    {
                        this.Cursor = Cursors.WaitCursor;
                        // The three check boxes are passed as flags for fault, general and call
                        // events, in that order.
                        LoggingApplicationDatabase.getInstance().FlushEvents(flushFaultEvents.Checked, flushGeneralEvents.Checked, flushCallEvents.Checked);

                        // Notify the database content has changed
                        ServerApplication.getInstance().DatabaseContentHasChanged();
                        this.Cursor = Cursors.Default;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer container, which holds the timer; the base class disposes the
            // controls.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the controls, lays them out from the form's resources and attaches the handlers.
        /// Those handlers fire while the constructor fills in values, but do nothing until
        /// m_updateHandlersEnabled is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(OptionsWindow));
            this.OKbutton = new System.Windows.Forms.Button();
            this.pageControl = new System.Windows.Forms.TabControl();
            this.connectionsPage = new System.Windows.Forms.TabPage();
            this.viewConnections = new System.Windows.Forms.DataGrid();
            this.databasePage = new System.Windows.Forms.TabPage();
            this.groupFlushEvents = new System.Windows.Forms.GroupBox();
            this.flushEvents = new System.Windows.Forms.Button();
            this.flushCallEvents = new System.Windows.Forms.CheckBox();
            this.flushGeneralEvents = new System.Windows.Forms.CheckBox();
            this.flushFaultEvents = new System.Windows.Forms.CheckBox();
            this.flushDescription = new System.Windows.Forms.Label();
            this.groupRecentEvents = new System.Windows.Forms.GroupBox();
            this.maxRecentEvents = new System.Windows.Forms.TextBox();
            this.maxRecentEventsDescription = new System.Windows.Forms.Label();
            this.groupDatabase = new System.Windows.Forms.GroupBox();
            this.criticalSizeUnityDescription = new System.Windows.Forms.Label();
            this.criticalSize = new System.Windows.Forms.TextBox();
            this.criticalSizeDescription = new System.Windows.Forms.Label();
            this.browseDatabaseFile = new System.Windows.Forms.Button();
            this.databaseFile = new System.Windows.Forms.TextBox();
            this.loggingExpirationPage = new System.Windows.Forms.TabPage();
            this.groupOverflowFile = new System.Windows.Forms.GroupBox();
            this.overflowCriticalSizeUnity = new System.Windows.Forms.Label();
            this.overflowCriticalSize = new System.Windows.Forms.TextBox();
            this.overflowCriticalSizeDescription = new System.Windows.Forms.Label();
            this.browseOverflowFileFolder = new System.Windows.Forms.Button();
            this.overflowFileFolder = new System.Windows.Forms.TextBox();
            this.folderDescription = new System.Windows.Forms.Label();
            this.groupPeriods = new System.Windows.Forms.GroupBox();
            this.callEventsOverflow = new System.Windows.Forms.CheckBox();
            this.callEventsUnit = new System.Windows.Forms.ComboBox();
            this.callEventsPeriod = new System.Windows.Forms.NumericUpDown();
            this.generalEventsUnit = new System.Windows.Forms.ComboBox();
            this.generalEventsOverflow = new System.Windows.Forms.CheckBox();
            this.generalEventsPeriod = new System.Windows.Forms.NumericUpDown();
            this.faultEventsUnit = new System.Windows.Forms.ComboBox();
            this.faultEventsOverflow = new System.Windows.Forms.CheckBox();
            this.faultEventsPeriod = new System.Windows.Forms.NumericUpDown();
            this.callEventsPeriodDescription = new System.Windows.Forms.Label();
            this.generalEventsPeriodDescription = new System.Windows.Forms.Label();
            this.faultEventsPeriodDescription = new System.Windows.Forms.Label();
            this.securityPage = new System.Windows.Forms.TabPage();
            this.groupViewerAuthentication = new System.Windows.Forms.GroupBox();
            this.viewerUserNamePassword = new System.Windows.Forms.Button();
            this.userName = new System.Windows.Forms.TextBox();
            this.userNameDescription = new System.Windows.Forms.Label();
            this.groupServerAuthentication = new System.Windows.Forms.GroupBox();
            this.serverUserNamePassword = new System.Windows.Forms.Button();
            this.useAuthentication = new System.Windows.Forms.CheckBox();
            this.changeCurrentCellTimer = new System.Windows.Forms.Timer(this.components);
            this.WriteInformationLabel = new System.Windows.Forms.Label();
            this.pageControl.SuspendLayout();
            this.connectionsPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.viewConnections)).BeginInit();
            this.databasePage.SuspendLayout();
            this.groupFlushEvents.SuspendLayout();
            this.groupRecentEvents.SuspendLayout();
            this.groupDatabase.SuspendLayout();
            this.loggingExpirationPage.SuspendLayout();
            this.groupOverflowFile.SuspendLayout();
            this.groupPeriods.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.callEventsPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.generalEventsPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.faultEventsPeriod)).BeginInit();
            this.securityPage.SuspendLayout();
            this.groupViewerAuthentication.SuspendLayout();
            this.groupServerAuthentication.SuspendLayout();
            this.SuspendLayout();
            // 
            // OKbutton
            // 
            this.OKbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.OKbutton, "OKbutton");
            this.OKbutton.Name = "OKbutton";
            this.OKbutton.UseVisualStyleBackColor = true;
            // 
            // pageControl
            // 
            this.pageControl.Controls.Add(this.connectionsPage);
            this.pageControl.Controls.Add(this.databasePage);
            this.pageControl.Controls.Add(this.loggingExpirationPage);
            this.pageControl.Controls.Add(this.securityPage);
            resources.ApplyResources(this.pageControl, "pageControl");
            this.pageControl.Name = "pageControl";
            this.pageControl.SelectedIndex = 0;
            // 
            // connectionsPage
            // 
            this.connectionsPage.BackColor = System.Drawing.SystemColors.Control;
            this.connectionsPage.Controls.Add(this.viewConnections);
            resources.ApplyResources(this.connectionsPage, "connectionsPage");
            this.connectionsPage.Name = "connectionsPage";
            // 
            // viewConnections
            // 
            resources.ApplyResources(this.viewConnections, "viewConnections");
            this.viewConnections.DataMember = " ";
            this.viewConnections.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.viewConnections.Name = "viewConnections";
            // 
            // databasePage
            // 
            this.databasePage.BackColor = System.Drawing.SystemColors.Control;
            this.databasePage.Controls.Add(this.groupFlushEvents);
            this.databasePage.Controls.Add(this.groupRecentEvents);
            this.databasePage.Controls.Add(this.groupDatabase);
            resources.ApplyResources(this.databasePage, "databasePage");
            this.databasePage.Name = "databasePage";
            // 
            // groupFlushEvents
            // 
            this.groupFlushEvents.Controls.Add(this.flushEvents);
            this.groupFlushEvents.Controls.Add(this.flushCallEvents);
            this.groupFlushEvents.Controls.Add(this.flushGeneralEvents);
            this.groupFlushEvents.Controls.Add(this.flushFaultEvents);
            this.groupFlushEvents.Controls.Add(this.flushDescription);
            this.groupFlushEvents.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupFlushEvents, "groupFlushEvents");
            this.groupFlushEvents.Name = "groupFlushEvents";
            this.groupFlushEvents.TabStop = false;
            // 
            // flushEvents
            // 
            resources.ApplyResources(this.flushEvents, "flushEvents");
            this.flushEvents.Name = "flushEvents";
            this.flushEvents.UseVisualStyleBackColor = true;
            this.flushEvents.Click += new System.EventHandler(this.flushEvents_Click);
            // 
            // flushCallEvents
            // 
            this.flushCallEvents.Checked = true;
            this.flushCallEvents.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.flushCallEvents, "flushCallEvents");
            this.flushCallEvents.Name = "flushCallEvents";
            this.flushCallEvents.UseVisualStyleBackColor = true;
            // 
            // flushGeneralEvents
            // 
            this.flushGeneralEvents.Checked = true;
            this.flushGeneralEvents.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.flushGeneralEvents, "flushGeneralEvents");
            this.flushGeneralEvents.Name = "flushGeneralEvents";
            this.flushGeneralEvents.UseVisualStyleBackColor = true;
            // 
            // flushFaultEvents
            // 
            this.flushFaultEvents.Checked = true;
            this.flushFaultEvents.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.flushFaultEvents, "flushFaultEvents");
            this.flushFaultEvents.Name = "flushFaultEvents";
            this.flushFaultEvents.UseVisualStyleBackColor = true;
            // 
            // flushDescription
            // 
            this.flushDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.flushDescription, "flushDescription");
            this.flushDescription.Name = "flushDescription";
            // 
            // groupRecentEvents
            // 
            this.groupRecentEvents.Controls.Add(this.maxRecentEvents);
            this.groupRecentEvents.Controls.Add(this.maxRecentEventsDescription);
            this.groupRecentEvents.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupRecentEvents, "groupRecentEvents");
            this.groupRecentEvents.Name = "groupRecentEvents";
            this.groupRecentEvents.TabStop = false;
            // 
            // maxRecentEvents
            // 
            resources.ApplyResources(this.maxRecentEvents, "maxRecentEvents");
            this.maxRecentEvents.Name = "maxRecentEvents";
            this.maxRecentEvents.Leave += new System.EventHandler(this.maxRecentEvents_Leave);
            this.maxRecentEvents.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.maxRecentEvents_KeyPress);
            // 
            // maxRecentEventsDescription
            // 
            this.maxRecentEventsDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.maxRecentEventsDescription, "maxRecentEventsDescription");
            this.maxRecentEventsDescription.Name = "maxRecentEventsDescription";
            // 
            // groupDatabase
            // 
            this.groupDatabase.Controls.Add(this.criticalSizeUnityDescription);
            this.groupDatabase.Controls.Add(this.criticalSize);
            this.groupDatabase.Controls.Add(this.criticalSizeDescription);
            this.groupDatabase.Controls.Add(this.browseDatabaseFile);
            this.groupDatabase.Controls.Add(this.databaseFile);
            this.groupDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupDatabase, "groupDatabase");
            this.groupDatabase.Name = "groupDatabase";
            this.groupDatabase.TabStop = false;
            // 
            // criticalSizeUnityDescription
            // 
            this.criticalSizeUnityDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.criticalSizeUnityDescription, "criticalSizeUnityDescription");
            this.criticalSizeUnityDescription.Name = "criticalSizeUnityDescription";
            // 
            // criticalSize
            // 
            resources.ApplyResources(this.criticalSize, "criticalSize");
            this.criticalSize.Name = "criticalSize";
            this.criticalSize.Leave += new System.EventHandler(this.criticalSize_Leave);
            this.criticalSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.criticalSize_KeyPress);
            // 
            // criticalSizeDescription
            // 
            this.criticalSizeDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.criticalSizeDescription, "criticalSizeDescription");
            this.criticalSizeDescription.Name = "criticalSizeDescription";
            // 
            // browseDatabaseFile
            // 
            resources.ApplyResources(this.browseDatabaseFile, "browseDatabaseFile");
            this.browseDatabaseFile.Name = "browseDatabaseFile";
            this.browseDatabaseFile.UseVisualStyleBackColor = true;
            this.browseDatabaseFile.Click += new System.EventHandler(this.browseDatabaseFile_Click);
            // 
            // databaseFile
            // 
            resources.ApplyResources(this.databaseFile, "databaseFile");
            this.databaseFile.Name = "databaseFile";
            this.databaseFile.TextChanged += new System.EventHandler(this.databaseFile_TextChanged);
            // 
            // loggingExpirationPage
            // 
            this.loggingExpirationPage.Controls.Add(this.groupOverflowFile);
            this.loggingExpirationPage.Controls.Add(this.groupPeriods);
            resources.ApplyResources(this.loggingExpirationPage, "loggingExpirationPage");
            this.loggingExpirationPage.Name = "loggingExpirationPage";
            // 
            // groupOverflowFile
            // 
            this.groupOverflowFile.Controls.Add(this.overflowCriticalSizeUnity);
            this.groupOverflowFile.Controls.Add(this.overflowCriticalSize);
            this.groupOverflowFile.Controls.Add(this.overflowCriticalSizeDescription);
            this.groupOverflowFile.Controls.Add(this.browseOverflowFileFolder);
            this.groupOverflowFile.Controls.Add(this.overflowFileFolder);
            this.groupOverflowFile.Controls.Add(this.folderDescription);
            this.groupOverflowFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupOverflowFile, "groupOverflowFile");
            this.groupOverflowFile.Name = "groupOverflowFile";
            this.groupOverflowFile.TabStop = false;
            // 
            // overflowCriticalSizeUnity
            // 
            resources.ApplyResources(this.overflowCriticalSizeUnity, "overflowCriticalSizeUnity");
            this.overflowCriticalSizeUnity.Name = "overflowCriticalSizeUnity";
            // 
            // overflowCriticalSize
            // 
            resources.ApplyResources(this.overflowCriticalSize, "overflowCriticalSize");
            this.overflowCriticalSize.Name = "overflowCriticalSize";
            this.overflowCriticalSize.Leave += new System.EventHandler(this.overflowCriticalSize_Leave);
            this.overflowCriticalSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.overflowCriticalSize_KeyPress);
            // 
            // overflowCriticalSizeDescription
            // 
            this.overflowCriticalSizeDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.overflowCriticalSizeDescription, "overflowCriticalSizeDescription");
            this.overflowCriticalSizeDescription.Name = "overflowCriticalSizeDescription";
            // 
            // browseOverflowFileFolder
            // 
            resources.ApplyResources(this.browseOverflowFileFolder, "browseOverflowFileFolder");
            this.browseOverflowFileFolder.Name = "browseOverflowFileFolder";
            this.browseOverflowFileFolder.UseVisualStyleBackColor = true;
            this.browseOverflowFileFolder.Click += new System.EventHandler(this.browseOverflowFileFolder_Click);
            // 
            // overflowFileFolder
            // 
            resources.ApplyResources(this.overflowFileFolder, "overflowFileFolder");
            this.overflowFileFolder.Name = "overflowFileFolder";
            this.overflowFileFolder.TextChanged += new System.EventHandler(this.overflowFileFolder_TextChanged);
            // 
            // folderDescription
            // 
            this.folderDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.folderDescription, "folderDescription");
            this.folderDescription.Name = "folderDescription";
            // 
            // groupPeriods
            // 
            this.groupPeriods.Controls.Add(this.callEventsOverflow);
            this.groupPeriods.Controls.Add(this.callEventsUnit);
            this.groupPeriods.Controls.Add(this.callEventsPeriod);
            this.groupPeriods.Controls.Add(this.generalEventsUnit);
            this.groupPeriods.Controls.Add(this.generalEventsOverflow);
            this.groupPeriods.Controls.Add(this.generalEventsPeriod);
            this.groupPeriods.Controls.Add(this.faultEventsUnit);
            this.groupPeriods.Controls.Add(this.faultEventsOverflow);
            this.groupPeriods.Controls.Add(this.faultEventsPeriod);
            this.groupPeriods.Controls.Add(this.callEventsPeriodDescription);
            this.groupPeriods.Controls.Add(this.generalEventsPeriodDescription);
            this.groupPeriods.Controls.Add(this.faultEventsPeriodDescription);
            this.groupPeriods.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupPeriods, "groupPeriods");
            this.groupPeriods.Name = "groupPeriods";
            this.groupPeriods.TabStop = false;
            // 
            // callEventsOverflow
            // 
            this.callEventsOverflow.Checked = true;
            this.callEventsOverflow.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.callEventsOverflow, "callEventsOverflow");
            this.callEventsOverflow.Name = "callEventsOverflow";
            this.callEventsOverflow.UseVisualStyleBackColor = true;
            this.callEventsOverflow.CheckedChanged += new System.EventHandler(this.callEventsOverflow_CheckedChanged);
            // 
            // callEventsUnit
            // 
            this.callEventsUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.callEventsUnit.Items.AddRange(new object[] {
            resources.GetString("callEventsUnit.Items"),
            resources.GetString("callEventsUnit.Items1"),
            resources.GetString("callEventsUnit.Items2"),
            resources.GetString("callEventsUnit.Items3")});
            resources.ApplyResources(this.callEventsUnit, "callEventsUnit");
            this.callEventsUnit.Name = "callEventsUnit";
            this.callEventsUnit.SelectedIndexChanged += new System.EventHandler(this.callEventsUnit_SelectedIndexChanged);
            // 
            // callEventsPeriod
            // 
            resources.ApplyResources(this.callEventsPeriod, "callEventsPeriod");
            this.callEventsPeriod.Name = "callEventsPeriod";
            this.callEventsPeriod.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.callEventsPeriod.ValueChanged += new System.EventHandler(this.callEventsPeriod_ValueChanged);
            this.callEventsPeriod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.callEventsPeriod_KeyPress);
            // 
            // generalEventsUnit
            // 
            this.generalEventsUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.generalEventsUnit.FormattingEnabled = true;
            this.generalEventsUnit.Items.AddRange(new object[] {
            resources.GetString("generalEventsUnit.Items"),
            resources.GetString("generalEventsUnit.Items1"),
            resources.GetString("generalEventsUnit.Items2"),
            resources.GetString("generalEventsUnit.Items3")});
            resources.ApplyResources(this.generalEventsUnit, "generalEventsUnit");
            this.generalEventsUnit.Name = "generalEventsUnit";
            this.generalEventsUnit.SelectedIndexChanged += new System.EventHandler(this.generalEventsUnit_SelectedIndexChanged);
            // 
            // generalEventsOverflow
            // 
            this.generalEventsOverflow.Checked = true;
            this.generalEventsOverflow.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.generalEventsOverflow, "generalEventsOverflow");
            this.generalEventsOverflow.Name = "generalEventsOverflow";
            this.generalEventsOverflow.UseVisualStyleBackColor = true;
            this.generalEventsOverflow.CheckedChanged += new System.EventHandler(this.generalEventsOverflow_CheckedChanged);
            // 
            // generalEventsPeriod
            // 
            resources.ApplyResources(this.generalEventsPeriod, "generalEventsPeriod");
            this.generalEventsPeriod.Name = "generalEventsPeriod";
            this.generalEventsPeriod.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.generalEventsPeriod.ValueChanged += new System.EventHandler(this.generalEventsPeriod_ValueChanged);
            this.generalEventsPeriod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.generalEventsPeriod_KeyPress);
            // 
            // faultEventsUnit
            // 
            this.faultEventsUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.faultEventsUnit.Items.AddRange(new object[] {
            resources.GetString("faultEventsUnit.Items"),
            resources.GetString("faultEventsUnit.Items1"),
            resources.GetString("faultEventsUnit.Items2"),
            resources.GetString("faultEventsUnit.Items3")});
            resources.ApplyResources(this.faultEventsUnit, "faultEventsUnit");
            this.faultEventsUnit.Name = "faultEventsUnit";
            this.faultEventsUnit.SelectedIndexChanged += new System.EventHandler(this.faultEventsUnit_SelectedIndexChanged);
            // 
            // faultEventsOverflow
            // 
            this.faultEventsOverflow.Checked = true;
            this.faultEventsOverflow.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.faultEventsOverflow, "faultEventsOverflow");
            this.faultEventsOverflow.Name = "faultEventsOverflow";
            this.faultEventsOverflow.UseVisualStyleBackColor = true;
            this.faultEventsOverflow.CheckedChanged += new System.EventHandler(this.faultEventsOverflow_CheckedChanged);
            // 
            // faultEventsPeriod
            // 
            resources.ApplyResources(this.faultEventsPeriod, "faultEventsPeriod");
            this.faultEventsPeriod.Name = "faultEventsPeriod";
            this.faultEventsPeriod.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.faultEventsPeriod.ValueChanged += new System.EventHandler(this.faultEventsPeriod_ValueChanged);
            this.faultEventsPeriod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.faultEventsPeriod_KeyPress);
            // 
            // callEventsPeriodDescription
            // 
            this.callEventsPeriodDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.callEventsPeriodDescription, "callEventsPeriodDescription");
            this.callEventsPeriodDescription.Name = "callEventsPeriodDescription";
            // 
            // generalEventsPeriodDescription
            // 
            this.generalEventsPeriodDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.generalEventsPeriodDescription, "generalEventsPeriodDescription");
            this.generalEventsPeriodDescription.Name = "generalEventsPeriodDescription";
            // 
            // faultEventsPeriodDescription
            // 
            this.faultEventsPeriodDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.faultEventsPeriodDescription, "faultEventsPeriodDescription");
            this.faultEventsPeriodDescription.Name = "faultEventsPeriodDescription";
            // 
            // securityPage
            // 
            this.securityPage.Controls.Add(this.groupViewerAuthentication);
            this.securityPage.Controls.Add(this.groupServerAuthentication);
            resources.ApplyResources(this.securityPage, "securityPage");
            this.securityPage.Name = "securityPage";
            // 
            // groupViewerAuthentication
            // 
            this.groupViewerAuthentication.Controls.Add(this.viewerUserNamePassword);
            this.groupViewerAuthentication.Controls.Add(this.userName);
            this.groupViewerAuthentication.Controls.Add(this.userNameDescription);
            this.groupViewerAuthentication.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupViewerAuthentication, "groupViewerAuthentication");
            this.groupViewerAuthentication.Name = "groupViewerAuthentication";
            this.groupViewerAuthentication.TabStop = false;
            // 
            // viewerUserNamePassword
            // 
            resources.ApplyResources(this.viewerUserNamePassword, "viewerUserNamePassword");
            this.viewerUserNamePassword.Name = "viewerUserNamePassword";
            this.viewerUserNamePassword.UseVisualStyleBackColor = true;
            this.viewerUserNamePassword.Click += new System.EventHandler(this.viewerUserNamePassword_Click);
            // 
            // userName
            // 
            this.userName.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.userName, "userName");
            this.userName.Name = "userName";
            this.userName.ReadOnly = true;
            // 
            // userNameDescription
            // 
            this.userNameDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.userNameDescription, "userNameDescription");
            this.userNameDescription.Name = "userNameDescription";
            // 
            // groupServerAuthentication
            // 
            this.groupServerAuthentication.Controls.Add(this.serverUserNamePassword);
            this.groupServerAuthentication.Controls.Add(this.useAuthentication);
            this.groupServerAuthentication.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupServerAuthentication, "groupServerAuthentication");
            this.groupServerAuthentication.Name = "groupServerAuthentication";
            this.groupServerAuthentication.TabStop = false;
            // 
            // serverUserNamePassword
            // 
            resources.ApplyResources(this.serverUserNamePassword, "serverUserNamePassword");
            this.serverUserNamePassword.Name = "serverUserNamePassword";
            this.serverUserNamePassword.UseVisualStyleBackColor = true;
            this.serverUserNamePassword.Click += new System.EventHandler(this.serverUserNamePassword_Click);
            // 
            // useAuthentication
            // 
            resources.ApplyResources(this.useAuthentication, "useAuthentication");
            this.useAuthentication.Name = "useAuthentication";
            this.useAuthentication.UseVisualStyleBackColor = true;
            this.useAuthentication.CheckedChanged += new System.EventHandler(this.useAuthentication_CheckedChanged);
            // 
            // changeCurrentCellTimer
            // 
            this.changeCurrentCellTimer.Tick += new System.EventHandler(this.changeCurrentCellTimer_Tick);
            // 
            // WriteInformationLabel
            // 
            this.WriteInformationLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.WriteInformationLabel, "WriteInformationLabel");
            this.WriteInformationLabel.Name = "WriteInformationLabel";
            // 
            // OptionsWindow
            // 
            this.AcceptButton = this.OKbutton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.WriteInformationLabel);
            this.Controls.Add(this.pageControl);
            this.Controls.Add(this.OKbutton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsWindow";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OptionsWindow_FormClosing);
            this.pageControl.ResumeLayout(false);
            this.connectionsPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.viewConnections)).EndInit();
            this.databasePage.ResumeLayout(false);
            this.groupFlushEvents.ResumeLayout(false);
            this.groupRecentEvents.ResumeLayout(false);
            this.groupRecentEvents.PerformLayout();
            this.groupDatabase.ResumeLayout(false);
            this.groupDatabase.PerformLayout();
            this.loggingExpirationPage.ResumeLayout(false);
            this.groupOverflowFile.ResumeLayout(false);
            this.groupOverflowFile.PerformLayout();
            this.groupPeriods.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.callEventsPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.generalEventsPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.faultEventsPeriod)).EndInit();
            this.securityPage.ResumeLayout(false);
            this.groupViewerAuthentication.ResumeLayout(false);
            this.groupViewerAuthentication.PerformLayout();
            this.groupServerAuthentication.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
