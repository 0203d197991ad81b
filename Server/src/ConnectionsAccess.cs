/*
 * Wraps the "Configured Systems" table, in which each row holds an enabled flag, a system name and
 * a host text, and exposes it as a list of names and a list of connection records. Both properties
 * walk every row of every table in the inherited dataSet each time they are read, so they reflect
 * the current data and return a new array on each call. Initialization errors are logged and
 * swallowed.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

using System.Resources;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	#region Class
	internal class ConnectionsAccess : DataAccess
	{
		#region Fields
		/// <summary>
		/// Only System Name is flagged primary, so each configured system name can appear once.
		/// ConnectionColumns gives the positions used to read these columns from a row.
		/// </summary>
		private ColumnInformation[] columns =
			new ColumnInformation[]  {new ColumnInformation("Enabled", OleDbType.Boolean, 2, false, false)
			, new ColumnInformation("System Name", OleDbType.VarWChar, 50, true, false)
			, new ColumnInformation("System Name or IP Address", OleDbType.VarWChar, 50, false, false)};
		#endregion
	
		public enum ConnectionColumns{Enabled = 0, SystemName, SystemNameOrIpAddress};

		#region Constructors
		public ConnectionsAccess(string dataSource) : base()
		{
			tableName = "Configured Systems";
			try
			{
				this.Initialize(dataSource, columns);
			}
			catch (Exception ex)
			{
				ServerApplication.getInstance().Log("Failed to initialize the configured systems." + ex.ToString());
			}
		}
		#endregion

		#region Properties
		public string[] SystemNames
		{
			get
			{
				// The fixed entry "Logging Server" always comes first, followed by the names of
				// enabled rows in table order; disabled rows are left out. Example: rows (true, A)
				// and (false, B) give [Logging Server, A].
				ArrayList names = new ArrayList();
				names.Add("Logging Server"); //always in list
				foreach(DataTable table in dataSet.Tables)
				{
					foreach(DataRow row in table.Rows)
					{
						if((bool)row.ItemArray[(int)ConnectionColumns.Enabled])
							names.Add((string)row.ItemArray[(int)ConnectionColumns.SystemName]);
					}
				}       

				string[] systemNames = new string[names.Count];
				names.CopyTo(systemNames);
				return systemNames;
			}
		}

        public ConnectionInformation[] ConnectionInformations
        {
            get
            {
                ArrayList list = new ArrayList();
                foreach (DataTable table in dataSet.Tables)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        string address;
                        string hostAndPort = (string)row.ItemArray[(int)ConnectionColumns.SystemNameOrIpAddress];
                        string name = (string)row.ItemArray[(int)ConnectionColumns.SystemName];
                        bool enabled = (bool)row.ItemArray[(int)ConnectionColumns.Enabled];

                        // The address is the text before the first colon, so "plc1:9401" gives
                        // "plc1". Text with no colon, or with a colon at index 0, is used whole.
                        int index = hostAndPort.IndexOf(":");
                        if (index > 0)
                        {
                            address = hostAndPort.Substring(0, index);
                        }
                        else
                        {
                            address = hostAndPort;
                        }
                        int port = 0;

                        list.Add(new ConnectionInformation(address, port, name, enabled));
                    }
                }

                ConnectionInformation[] connectionInformations = new ConnectionInformation[list.Count];
                list.CopyTo(connectionInformations);
                return connectionInformations;
            }
        }
		#endregion
	}
	#endregion
}
