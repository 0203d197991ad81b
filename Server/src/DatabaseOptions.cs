/*
 * Holds the database file path, a critical size, a recent-event limit and a historical block size,
 * kept in a per-user, per-assembly isolated storage file. The constructor first picks a default
 * folder, then ReadOptions fills every field from the stored lines or from defaults, and
 * WriteOptions is called when anything was missing or unparsable. The File, CriticalSize and
 * MaxRecentEvents setters each write all four values back at once, while HistoricalBlockSize can
 * only come from the stored file or its default. FileShort and Path split File by plain string
 * search, not through System.IO.Path.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    #region Class
    /// <summary>
    /// Database file path and size options, persisted per user in isolated storage as four lines in
    /// a fixed order.
    /// </summary>
    internal class DatabaseOptions
    {
        #region Constants
        /// <summary>
        /// The four placeholders are filled in order with the common application data folder, the
        /// brand's short company name, the product name and the formatted version.
        /// </summary>
        private const string DEFAULT_DATABASE_PATH = @"{0}\{1}\{2} V{3}\Programs\Logging Server";
        private const string DEFAULT_DATABASE_FILE = "logging.mdb";
        private const string STORAGE_NAME = "db";
        private const int DEFAULT_CRITICAL_SIZE = 1536;
        private const int DEFAULT_MAX_RECENT_EVENTS = 1000;
        private const int DEFAULT_HISTORICAL_BLOCK_SIZE = 10000;
        #endregion

        #region Fields
        private string m_defaultDatabaseLocation;
        private string file;
        private int criticalSize;
        private int maxRecentEvents;
        private int historicalBlockSize;
        #endregion

        #region Constructors
        public DatabaseOptions()
        {
            // A product version such as "1.2.3333.0" splits into four parts; any other part count
            // goes straight to the executable folder.
            string[] fourPartVersion = System.Windows.Forms.Application.ProductVersion.Split('.');
            // The versioned folder is used only for a four-part version that exists on disk;
            // otherwise the executable's folder is used.
            if (fourPartVersion.Length == 4)
            {
                //convert version to the format: 
                // 1.02.3333
                string formattedVersion = string.Format("{0:D1}.{1:D2}.{2:D4}",
                                                           Int16.Parse(fourPartVersion[0]), Int16.Parse(fourPartVersion[1]), Int16.Parse(fourPartVersion[2]));
                m_defaultDatabaseLocation = string.Format(DatabaseOptions.DEFAULT_DATABASE_PATH,
                                                            System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
                                                            BrandInfo.getInstance().CompanyShort,
                                                            BrandInfo.getInstance().ProductName,
                                                            formattedVersion);
                // The folder is only checked, never created, so a missing versioned folder
                // silently switches the default to the executable's own folder.
                if (!Directory.Exists(m_defaultDatabaseLocation))
                {
                    m_defaultDatabaseLocation = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                }
            }
            else
            {
                m_defaultDatabaseLocation = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            }

            // Writes the file back when any value was missing or invalid so defaults are stored.
            if (!this.ReadOptions())
            {
                this.WriteOptions();
            }
        }
        #endregion

        #region Properties
        public string FileShort
        {
            get
            {
                // Returns the text after the last separator, or empty when there is none.
                string filePath = File.Replace("/", @"\");
                int index = filePath.LastIndexOf(@"\");
                if (index >= 0)
                {
                    filePath = filePath.Substring(index + 1); // +1 to remove back slash
                }
                else
                {
                    filePath = string.Empty;
                }

                return filePath;
            }
        }

        public string Path
        {
            get
            {
                string filePath = File;
                string fileShort = FileShort;
                string directoryPath = string.Empty;
                if (!string.IsNullOrEmpty(fileShort))
                {
                    // Returns the directory including its trailing separator, e.g. "C:\db\log.mdb"
                    // gives "C:\db\".
                    int index = filePath.LastIndexOf(fileShort);
                    directoryPath = filePath.Substring(0, index);
                }
                else // remarks: no sub-folder for DB path.
                {
                    // With no file name part, the whole value is returned, so "log.mdb" gives
                    // "log.mdb" and "C:\db\" gives "C:\db\".
                    directoryPath = filePath;
                }
                return directoryPath;
            }
        }

        public string File
        {
            get
            {
                return file;
            }

            // Each setter rewrites the whole options file at once.
            set
            {
                file = value;
                this.WriteOptions();
            }
        }

        public int CriticalSize
        {
            get
            {
                return criticalSize;
            }

            set
            {
                // The value is stored and written as given, with no range check.
                criticalSize = value;
                this.WriteOptions();
            }
        }

        public int MaxRecentEvents
        {
            get
            {
                return maxRecentEvents;
            }

            set
            {
                maxRecentEvents = value;
                this.WriteOptions();
            }
        }

        /// <summary>
        /// No setter exists, so this value changes only through ReadOptions.
        /// </summary>
        public int HistoricalBlockSize
        {
            get
            {
                return historicalBlockSize;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true only when all four lines were present and parsed; a partial file keeps the
        /// lines it has and fills the rest from defaults, e.g. a file with only a path keeps that
        /// path and takes the three default numbers.
        /// </summary>
        private bool ReadOptions()
        {
            bool optionsRead = true;
            IsolatedStorageFile storage = null;
            try
            {
                // The store is chosen by user and assembly identity, so another user or another
                // assembly reads and writes a separate options file.
                storage = IsolatedStorageFile.GetUserStoreForAssembly();
                IsolatedStorageFileStream fileStream = null;
                StreamReader reader = null;
                try
                {
                    // FileMode.Open throws FileNotFoundException when the options file has never
                    // been written, which is handled below by loading all defaults.
                    fileStream = new IsolatedStorageFileStream(DatabaseOptions.STORAGE_NAME, FileMode.Open, FileAccess.Read, storage);
                    reader = new StreamReader(fileStream);
                    
                    // Lines must be read in the order WriteOptions writes them: file, critical
                    // size, recent events, block size.
                    string value = reader.ReadLine();
                    if (value != null)
                    {
                        // An empty first line is accepted as an empty path, not replaced by the
                        // default file.
                        this.file = value;
                    }
                    else
                    {
                        this.file = string.Format("{0}\\{1}", m_defaultDatabaseLocation, DEFAULT_DATABASE_FILE);
                        optionsRead = false;
                    }

                    value = reader.ReadLine();
                    if (value != null)
                    {
                        // A line that is not a whole number, such as "abc", throws FormatException
                        // and sends every field, including an already read path, back to its
                        // default.
                        this.criticalSize = Int32.Parse(value);
                    }
                    else
                    {
                        this.criticalSize = DEFAULT_CRITICAL_SIZE;
                        optionsRead = false;
                    }

                    value = reader.ReadLine();
                    if (value != null)
                    {
                        this.maxRecentEvents = Int32.Parse(value);
                    }
                    else
                    {
                        this.maxRecentEvents = DEFAULT_MAX_RECENT_EVENTS;
                        optionsRead = false;
                    }

                    value = reader.ReadLine();
                    if (value != null)
                    {
                        this.historicalBlockSize = Int32.Parse(value);
                    }
                    else
                    {
                        this.historicalBlockSize = DEFAULT_HISTORICAL_BLOCK_SIZE;
                        optionsRead = false;
                    }
                        
                }
                catch (FileNotFoundException)
                {
                    this.file = string.Format("{0}\\{1}", m_defaultDatabaseLocation, DEFAULT_DATABASE_FILE);
                    this.criticalSize = DEFAULT_CRITICAL_SIZE;
                    this.maxRecentEvents = DEFAULT_MAX_RECENT_EVENTS;
                    this.historicalBlockSize = DEFAULT_HISTORICAL_BLOCK_SIZE;
                    optionsRead = false;
                }
                catch (FormatException)
                {
                    // This resets the path read from the first line as well, so a single bad
                    // number loses a valid stored path.
                    this.file = string.Format("{0}\\{1}", m_defaultDatabaseLocation, DEFAULT_DATABASE_FILE);
                    this.criticalSize = DEFAULT_CRITICAL_SIZE;
                    this.maxRecentEvents = DEFAULT_MAX_RECENT_EVENTS;
                    this.historicalBlockSize = DEFAULT_HISTORICAL_BLOCK_SIZE;
                    optionsRead = false;
                }
                finally
                {
                    // Closing the reader closes the stream, so the stream is cleared to avoid a
                    // second close.
                    if (reader != null)
                    {
                        reader.Close();
                        fileStream = null;
                    }
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
            }
            catch (IsolatedStorageException)
            {
                // Failing to open the store at all gives the same full set of defaults as a
                // missing file.
                this.file = string.Format("{0}\\{1}", m_defaultDatabaseLocation, DEFAULT_DATABASE_FILE);
                this.criticalSize = DEFAULT_CRITICAL_SIZE;
                this.maxRecentEvents = DEFAULT_MAX_RECENT_EVENTS;
                this.historicalBlockSize = DEFAULT_HISTORICAL_BLOCK_SIZE;
                optionsRead = false;
            }
            finally
            {
                if (storage != null)
                {
                    storage.Dispose();
                    storage.Close();
                }
            }
            return optionsRead;
        }

        /// <summary>
        /// Writes the four values, one per line, in the order ReadOptions expects; only isolated
        /// storage errors are caught and logged, and any other exception leaves the method after
        /// the finally block runs.
        /// </summary>
        private void WriteOptions()
        {
            IsolatedStorageFile storage = null;
            IsolatedStorageFileStream fileStream = null;
            StreamWriter writer = null;
            try
            {
                storage = IsolatedStorageFile.GetUserStoreForAssembly();
                // OpenOrCreate does not truncate, so shorter new content may leave old trailing
                // bytes.
                fileStream = new IsolatedStorageFileStream(DatabaseOptions.STORAGE_NAME, FileMode.OpenOrCreate, FileAccess.Write, storage);
                writer = new StreamWriter(fileStream);
                // A null path is written as an empty line, which ReadOptions later reads back as
                // an empty path.
                writer.WriteLine(this.file);
                writer.WriteLine(this.criticalSize.ToString());
                writer.WriteLine(this.maxRecentEvents.ToString());
                writer.WriteLine(this.historicalBlockSize.ToString());
            }
            catch (IsolatedStorageException ex)
            {
                ServerApplication.getInstance().Log(string.Format("WriteOptions: {0}", ex.ToString()));
            }
            finally
            {
                if (writer != null)
                {
                    // Closing the writer flushes its buffered lines into the stream; without it
                    // the written values might not reach the file.
                    writer.Close();
                    fileStream = null;
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (storage != null)
                {
                    storage.Dispose();
                    storage.Close();
                }
            }
        }
        #endregion
    }
    #endregion
}
