using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
    /// <summary>
    ///  Class used to retreive and store settings used by the Logging Application.
    /// </summary>
    sealed class PersistentSettings
    {
        /// <summary>Name of the settings file in isolated storage.</summary>
        private const string FILE_NAME = "client_v340.xml";
        /// <summary>
        /// Used whenever the settings file could not be read or holds no application row.
        /// </summary>
        private const string DEFAULT_SERVER_NAME = "localhost";

        /// <summary>
        ///  Default values for the settings.
        /// </summary>
        private readonly Size   DEFAULT_SIZE        = new Size(1024, 768);
        /// <summary>
        /// Used when there is no stored position or it lies outside the primary screen.
        /// </summary>
        private readonly Point  DEFAULT_LOCATION    = new Point(0, 0);
        private readonly FormWindowState DEFAULT_WINDOWSTATE = FormWindowState.Normal;

        /// <summary>
        ///  Dataset containing the persistent settings in
        ///  a table format.
        /// </summary>
        private PersistentData data;


        /// <summary>
        /// Reflects whether we were able to read the persistent backup file
        /// If so we use these values, if not we use the defaults.
        /// </summary>
        private bool dataFileUnreadable;

        #region Singleton Accessor

        /// <summary>
        ///  Single instance of the settings class.
        /// </summary>
        private static readonly PersistentSettings singleton = new PersistentSettings();


        /// <summary>
        ///  Privte constructor.
        /// </summary>
        private PersistentSettings()
        {
            // The dataset must exist before Read() fills it, so this order is needed.
            data = new PersistentData();
            // A missing or unreadable file only sets dataFileUnreadable; construction never fails
            // because of it.
            Read();
        }

        /// <summary>
        ///  Returns the single instance of the settings class.
        /// </summary>
        /// <returns>Single instance of the settings class.</returns>
        static public PersistentSettings getInstance()
        {
            // The instance is built by the static initializer, so the settings file is read once,
            // on first use of the class.
            return singleton;
        }
        #endregion

        #region Public Access

        /// <summary>
        ///  Name of server machine as entered in settings form.
        /// </summary>
        public string ServerName
        {
            get
            {
                string retVal = DEFAULT_SERVER_NAME;
                // After a failed read, the getter returns the default until a setter has written
                // the settings, because the flag is only cleared by a successful Read() or Write().
                if (!dataFileUnreadable)
                {
                    try
                    {
                        // Indexing an empty table throws, and the empty catch leaves the default
                        // in place.
                        PersistentData.ApplicationRow dataRow = (PersistentData.ApplicationRow)data.Application.Rows[0];
                        retVal = dataRow.ServerName;
                    }
                    catch {}//leave it unchanged
                }
                return (retVal);
            }
            set
            {
                try
                {
                    // Creates the single application row on first write, so setters work even when
                    // no file was read.
                    PersistentData.ApplicationRow dataRow = GetApplicationRow();
                    dataRow.ServerName = value;
                }
                catch { }//leave it unchanged
                // Every setter rewrites the whole settings file, even when the assignment threw.
                Write();
            }
        }

        /// <summary>
        ///  Size of the main window at close.
        /// </summary>
        public Size WindowSize
        {
            get
            {
                Size retVal = DEFAULT_SIZE;
                if (!dataFileUnreadable)
                {
                    try
                    {
                        PersistentData.ApplicationRow dataRow = (PersistentData.ApplicationRow)data.Application.Rows[0];
                        retVal.Width    = dataRow.Width;
                        retVal.Height   = dataRow.Height;
                    }
                    catch { }//leave it unchanged
                }
                return (retVal);
            }
            set
            {
                try
                {
                    PersistentData.ApplicationRow dataRow = GetApplicationRow();
                    dataRow.Width   = value.Width;
                    dataRow.Height  = value.Height;
                }
                catch { }//leave it unchanged
                Write();
            }
        }

        /// <summary>
        ///  Top left corner of the main window at close.
        /// </summary>
        public Point WindowLocation
        {
            get
            {
                Point retVal = DEFAULT_LOCATION;
                if (!dataFileUnreadable)
                {
                    try
                    {
                        PersistentData.ApplicationRow dataRow = 
                            (PersistentData.ApplicationRow)data.Application.Rows[0];

                        // Only the top-left corner is tested against the primary screen, so a
                        // position on a secondary monitor falls back to (0,0). A window whose
                        // corner is on screen can still extend past the edge.
                        if ( dataRow.X < Screen.PrimaryScreen.Bounds.Left 
                            || dataRow.X > Screen.PrimaryScreen.Bounds.Right 
                            || dataRow.Y < Screen.PrimaryScreen.Bounds.Top 
                            || dataRow.Y > Screen.PrimaryScreen.Bounds.Bottom)
                        {
                            retVal = DEFAULT_LOCATION;
                        }
                        else
                        {
                            retVal.X = dataRow.X;
                            retVal.Y = dataRow.Y;
                        }
                    }
                    catch { }//leave it unchanged
                }
                return (retVal);
            }
            set
            {
                try
                {
                    PersistentData.ApplicationRow dataRow = GetApplicationRow();
                    dataRow.X   = value.X;
                    dataRow.Y   = value.Y;
                }
                catch {}//leave it unchanged
                Write();
            }
        }

        public FormWindowState WindowState
        {
            get
            {
                FormWindowState retVal = DEFAULT_WINDOWSTATE;
                if (!dataFileUnreadable)
                {
                    try
                    {
                        PersistentData.ApplicationRow dataRow = (PersistentData.ApplicationRow)data.Application.Rows[0];
                        // The stored int is cast without range checking, so an out-of-range value
                        // gives an undefined FormWindowState.
                        retVal = (FormWindowState) dataRow.State;
                    }
                    catch { }//leave it unchanged
                }
                return (retVal);
            }
            set
            {
                try
                {
                    PersistentData.ApplicationRow dataRow = GetApplicationRow();
                    // Stored as an int, so the file holds the enum's numeric value.
                    dataRow.State = (int)value;
                }
                catch { }//leave it unchanged
                Write();
            }
        }

        /// <summary>
        /// Read in to the parameter columnStyles the column widths previously stored for the current event group.
        /// </summary>
        /// <param name="group">The group we are interested in (input).</param>
        /// <param name="columnStyles">The columnStyles we want to read (updated).</param>
        /// <returns>true if columnStyles updated, false if there are no stored columns and so no need to update (actually any column present in the
        /// columnStyles but not with a headertext value in the data table is deemed to be missing) </returns>
        public bool GetGridColumnValues(EventGroup group, GridColumnStylesCollection columnStyles)
        {
            // On a failed read the caller keeps its own default widths.
            if (!dataFileUnreadable)
            {
                PersistentData.GridColumnsRow columnRow;

                // Key order matches the GridColumns primary key: column mapping name first, then
                // event group name.
                object[] key = new object[2];
                key[1] = group.ToString();


                for (int colN = 0; colN < columnStyles.Count; ++colN)
                {
                    DataGridColumnStyle column = columnStyles[colN];

                    // The same key array is reused, with only the column part changed on each
                    // pass.
                    key[0] = column.MappingName;
                    columnRow = (PersistentData.GridColumnsRow)data.GridColumns.Rows.Find(key);
                    if (columnRow != null)
                    {
                        // A stored width of zero or less is accepted only for columns with empty
                        // header text, which are hidden. For any visible column it counts as
                        // missing data.
                        if (columnRow.Width > 0 || column.HeaderText == "")
                        {
                            column.Width = columnRow.Width;
                        }
                        else
                        {
                            // Returning early leaves the earlier columns already resized, so the
                            // update can be partial even when the result is false.
                            return false;
                        }
                    }
                    else
                    {
                        // A column with no stored row means the stored layout does not match this
                        // grid, so the caller should use its defaults.
                        return false;
                    }
                }
                return true;
            }
            return false;   /*  defaults no stored data exist or data file corrupt*/
        }


        /// <summary>
        /// Store in the data the widths of the columns specified in the parameter columnStyles.
        /// </summary>
        /// <param name="group">The event group we are interested in (input).</param>
        /// <param name="columnStyles">The columnStyles whose widths we are to store (input).</param>
        public void SetGridColumnValues(EventGroup group, GridColumnStylesCollection columnStyles)
        {
            PersistentData.GridColumnsRow columnRow;

            object[] key = new object[2];
            // Rows are keyed per group, so each event group keeps its own column widths.
            key[1] = group.ToString();

            for (int colN = 0; colN < columnStyles.Count; ++colN)
            {
                DataGridColumnStyle column = columnStyles[colN];

                key[0] = column.MappingName;
                columnRow = (PersistentData.GridColumnsRow)data.GridColumns.Rows.Find(key);
                if (columnRow != null)
                {
                    columnRow.Width = column.Width;
                }
                else    // add a new data row
                {
                    // Name and Group must both be set before the row is added, because together
                    // they form the key Find uses.
                    columnRow = data.GridColumns.NewGridColumnsRow();
                    columnRow.Name = column.MappingName;
                    columnRow.Group = group.ToString();
                    columnRow.Width = column.Width;
                    data.GridColumns.AddGridColumnsRow(columnRow);
                }
            }
            // This writes even when dataFileUnreadable is set. The file then holds only what was
            // set in this session, and those values are read back from then on.
            Write();
        }

        /// <summary>
        /// Read in to the parameter menuItems the System Menu setting previously stored for the current application.
        /// </summary>
        /// <param name="menuItems">The menu items we are interested in (updated).</param>
        public void GetSystemMenuValues(ToolStripItemCollection menuItems)
        {
            try
            {
                // The foreach casts each item to ToolStripMenuItem. A separator or other item type
                // throws, and the empty catch ends the loop there, skipping the remaining items.
                foreach (ToolStripMenuItem item in menuItems)
                {
                    // Items are matched by their displayed text, so a stored choice only applies
                    // under the same UI language.
                    PersistentData.SystemMenuRow menuRow = (PersistentData.SystemMenuRow)data.SystemMenu.Rows.Find(item.Text);
                    if (menuRow != null)
                    {
                        item.Checked = menuRow.Checked;
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Store in the data the checked state of the items specified in the parameter menuItems.
        /// </summary>
        /// <param name="menuItems">The menu items whose checked state we are to store (input).</param>
        public void SetSystemMenuValues(ToolStripItemCollection menuItems)
        {
            try
            {
                foreach (ToolStripMenuItem item in menuItems)
                {
                    PersistentData.SystemMenuRow menuRow = (PersistentData.SystemMenuRow)data.SystemMenu.Rows.Find(item.Text);
                    if (menuRow != null)
                    {
                        menuRow.Checked = item.Checked;
                    }
                    else    // add a new data row
                    {
                        menuRow = data.SystemMenu.NewSystemMenuRow();
                        menuRow.Text = item.Text;
                        menuRow.Checked = item.Checked;
                        data.SystemMenu.AddSystemMenuRow(menuRow);
                    }
                }
            }
            catch
            {
            }
            // Write happens even if the loop stopped early, so a partial set of menu states is
            // saved.
            Write();
        }
        #endregion

        #region Read-Write Methods
        /// <summary>
        ///  Reads the settings from isolated storage and populates the 
        ///  private variables using the retrieved values.
        /// </summary>
        private void Read()
        {
            IsolatedStorageFile   isoStore = null;
            try
            {
                // Get the userstore for the application
                isoStore = IsolatedStorageFile.GetUserStoreForAssembly();

                // FileMode.Open throws when the file does not exist yet, as on first run, and that
                // ends in the corrupt flag.
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(
                    FILE_NAME, FileMode.Open, FileAccess.Read, isoStore);

                // Closing the reader also closes the isolated storage stream under it, also when
                // the XML is bad.
                using (StreamReader reader = new StreamReader(isoStream))
                {
                    // ReadXml merges into the dataset created in the constructor.
                    data.ReadXml(reader);
                }
                // Cleared here and by Write(), so any failure, whether a missing file or bad XML,
                // forces defaults for every getter until the settings are written.
                dataFileUnreadable = false;
            }
            catch (Exception)
            {
                dataFileUnreadable = true;
                // not critical, do not log file request
            }
            if (isoStore != null)
            {
                isoStore.Dispose();
                isoStore.Close();
            }
        }

        /// <summary>
        ///  Writes the current settings to isolated storage.
        /// </summary>
        private void Write()
        {
            IsolatedStorageFile isoStore = null;
            try
            {
                // Get the userstore for the application
                isoStore = IsolatedStorageFile.GetUserStoreForAssembly();

                // FileMode.Create truncates, so the file always holds the full dataset rather than
                // appended changes.
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(
                    FILE_NAME, FileMode.Create, FileAccess.Write, isoStore);
                
                // If WriteXml throws, the writer is still closed, though the file may be left
                // truncated.
                using (StreamWriter writer = new StreamWriter(isoStream))
                {
                    data.WriteXml(writer);
                }
                // The file now holds the settings in memory, so the getters read them.
                dataFileUnreadable = false;
            }
            catch (Exception)
            {
                // not critical, do not log file request
            }
            if (isoStore != null)
            {
                isoStore.Dispose();
                isoStore.Close();
            }
        }

        private PersistentData.ApplicationRow GetApplicationRow()
        {
            PersistentData.ApplicationRow dataRow = null;
            // There is at most one application row; all getters read index 0.
            if (data.Application.Rows.Count == 0)
            {
                dataRow = data.Application.NewApplicationRow();
                data.Application.AddApplicationRow(dataRow);
            }
            else
            {
                dataRow = (PersistentData.ApplicationRow)data.Application.Rows[0];
            }
            return(dataRow);
        }
        #endregion

    }
}
