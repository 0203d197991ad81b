/*
 * Upgrades an Access (Jet OLE DB) log database file from version 1.0 to 1.1 in place. Convert
 * reads the stored version, copies the file to a numbered backup, opens the connection, adds the
 * CallID column to Call Events if it is missing and rewrites the version record. Each step runs
 * only if the previous one succeeded. The private helpers return true on failure and false on
 * success, and Convert keeps that value in result. The single connection is opened and closed by
 * each operation in turn, so getDatabaseVersion closes it before Convert opens it again.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using System.Text;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    #region Class
    internal class DatabaseConvert
    {
        #region Constants
        /// <summary>
        /// Versions are compared as exact strings against the value in the Database Version table;
        /// only the step from 1.0 to 1.1 is handled.
        /// </summary>
        private const string databaseVersion_V100 = "1.0";
        private const string databaseVersion_V110 = "1.1";
        #endregion
        #region Fields
        private OleDbConnection connection;
        private string databaseOriginalFilename;
        private string databaseBackupFilename;
        private string databaseVersion;
        #endregion
        #region Constructors
        public DatabaseConvert(string databasePath)
        {
            // Jet 4.0 OLE DB settings, with the file path appended as Data Source. The connection
            // is only created here and is opened later, when an operation needs it.
            string oleProp = "Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Registry Path=;Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Database Password=;Password=;Jet OLEDB:Engine Type=5;Jet OLEDB:Global Bulk Transactions=1;Provider=\"Microsoft.Jet.OLEDB.4.0\";Jet OLEDB:System database=;Jet OLEDB:SFP=False;Extended Properties=;Mode=Share Deny None;Jet OLEDB:New Database Password=;Jet OLEDB:Create System Database=False;Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;User ID=Admin;Jet OLEDB:Encrypt Database=False;";
            this.connection = new OleDbConnection(string.Format("{0}Data Source={1}", oleProp, databasePath));
            this.databaseOriginalFilename = databasePath;
        }

        ~DatabaseConvert()
        {
        }

        #endregion
        #region Methods
        /// <summary>
        /// Returns false only when the 1.0 to 1.1 upgrade ran and all three steps succeeded. It
        /// returns true when no upgrade matches (another target, another stored version, or an
        /// unreadable version read as ""), when a step fails, and when an exception escapes, for
        /// example from connection.Open. When a step fails the later steps are skipped and the
        /// connection is still closed.
        /// </summary>
        public bool Convert(string toVersion)
        {
            bool result = false;

            // Get database version
            databaseVersion = getDatabaseVersion();

            // Determine update task
            try
            {
                if ((toVersion == databaseVersion_V110) && (databaseVersion == databaseVersion_V100))
                {
                    // Copy database as a backup
                    result = createDatabaseBackup();
                    // Open database
                    connection.Open();

                    // Update database

                    // Call Events
                    // Add Call Id
                    if (!result)
                    {
                        result = addColumnToTable(ref connection, "Call Events", "CallID", "LONG");
                    }
                    // Update Database Version Number
                    if (!result)
                    {
                        result = updateDatabaseVersion(ref connection, databaseVersion, toVersion);
                    }
                    // Close database
                    connection.Close();
                }
                else
                {
                    // No upgrade required
                    result = true;
                }
            }
            catch
            {
                result = true;
            }

            return result;
        }

        public string DatabaseVersion
        {
            get
            {
                // The version is read once and cached. An empty result is cached too, since only
                // null triggers a read, while Convert reads the version again on each call.
                if (databaseVersion == null)
                {
                    databaseVersion = getDatabaseVersion();
                }
                return databaseVersion;
            }
        }

        private string getDatabaseVersion()
        {
            // Returns "" when the table has no row, when the first value is DBNull, or when any
            // step throws. The catch closes the connection so that a later Open does not find it
            // already open.
            string returnValue = "";
            try
            {
                connection.Open();
                OleDbCommand command = new OleDbCommand("SELECT TOP 1 [Database Version] FROM [Database Version]", connection);
                OleDbDataReader reader = command.ExecuteReader();
                if (reader.Read() && reader[0] != System.DBNull.Value)
                {
                    returnValue = reader[0].ToString();
                }
                reader.Dispose();
                command.Dispose();
                connection.Close();
            }
            catch
            {
                connection.Close();
            }
            return returnValue;
        }

        public string DatabaseOriginalFilename
        {
            get
            {
                return Path.GetFileName(databaseOriginalFilename);
            }
        }

        public string DatabaseBackupFilename
        {
            get
            {
                return Path.GetFileName(databaseBackupFilename);
            }
        }

        private bool createDatabaseBackup()
        {
            // Finds the first unused backup name by counting up from 0. For Logs\log.mdb it tries
            // Logs\log0.old.mdb, then Logs\log1.old.mdb, and so on. If the copy fails it returns
            // true and databaseBackupFilename stays null, so DatabaseBackupFilename returns null.
            ushort backupNumber = 0;
            string backupFile = "";
            // Create backup file filename #
            do
            {
                backupFile = Path.ChangeExtension(databaseOriginalFilename, null) + backupNumber.ToString() + ".old" + Path.GetExtension(databaseOriginalFilename);
                backupNumber++;
            } while (File.Exists(backupFile));

            // Create backup file
            try
            {
                File.Copy(databaseOriginalFilename, backupFile);
            }
            catch
            {
                return true;
            }
            databaseBackupFilename = backupFile;
            return false;
        }

        /// <summary>
        /// Returns false when the column already exists or was added, and true on any exception.
        /// The existence check looks only at the Call Events table, because slot 2 of the
        /// restrictions array is the table name in the OLE DB Columns schema. The new column is
        /// nullable, so existing rows need no value.
        /// </summary>
        private bool addColumnToTable(ref OleDbConnection connection, string tableName, string columnName, string fieldType)
        {
            bool columnExists = false;
            string sqlText = "";
            try
            {
                // See if it's already there
                string[] restrictions = new string[4];
                restrictions[2] = "Call Events";
                DataTable columnSchema = connection.GetSchema("Columns", restrictions);
                foreach (DataRow r in columnSchema.Rows)
                {
                    if (r["COLUMN_NAME"].ToString() == columnName)
                    {
                        // Already there.  Ignore
                        columnExists = true;
                        break;
                    }
                }

                // It's not there, create it.
                if (!columnExists)
                {
                    sqlText = "ALTER TABLE [" + tableName + "] ADD COLUMN [" + columnName + "] " + fieldType + " NULL";
                    OleDbCommand command = new OleDbCommand(sqlText, connection);
                    command.ExecuteNonQuery();
                    command.Dispose();
                }
                return false;
            }
            catch
            {
                return true;
            }
        }

        private bool updateDatabaseVersion(ref OleDbConnection connection, string fromVersion, string toVersion)
        {
            // OLE DB binds ? placeholders by position, not by name, so toVersion must be added
            // before fromVersion to match the SET-then-WHERE order. Only rows holding fromVersion
            // change; if none match, the method still returns false.
            string sql = "UPDATE [Database Version] SET [Database Version] = ? WHERE [Database Version] = ?";
            try
            {
                OleDbCommand command = new OleDbCommand(sql, connection);
                command.Parameters.AddWithValue("@toVersion", (object)toVersion ?? DBNull.Value);
                command.Parameters.AddWithValue("@fromVersion", (object)fromVersion ?? DBNull.Value);
                command.ExecuteNonQuery();
                command.Dispose();
            }
            catch
            {
                return true;
            }
            return false;
        }
        #endregion
    }
    #endregion
}
