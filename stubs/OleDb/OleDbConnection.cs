// Stand-in for System.Data.OleDb.OleDbConnection with the Jet 4.0 provider, which Linux lacks: the
// database file named by the connection string's Data Source is an SQLite file, opened through
// Mono.Data.Sqlite. Compiled into the server; only the members the server calls.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : DbConnection
	{
		private const string DATA_SOURCE = "Data Source=";

		private string connectionString = "";

		/// <summary>The open SQLite connection, or null.</summary>
		internal SqliteConnection Sqlite;

		public OleDbConnection() {}

		public OleDbConnection(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>Exactly the text set: the Jet options followed by Data Source=path.</summary>
		public override string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value; }
		}

		/// <summary>The path after the last Data Source=, a Windows path's \ read as a separator.</summary>
		public override string DataSource
		{
			get
			{
				int start = connectionString.LastIndexOf(DATA_SOURCE, StringComparison.OrdinalIgnoreCase);
				string path = start < 0 ? "" : connectionString.Substring(start + DATA_SOURCE.Length).Split(';')[0];
				return path.Replace('\\', Path.DirectorySeparatorChar);
			}
		}

		public override ConnectionState State
		{
			get { return Sqlite == null ? ConnectionState.Closed : Sqlite.State; }
		}

		/// <summary>Opens the file, which must exist (Jet creates none); a busy file is waited for
		/// by each statement (Mono.Data.Sqlite retries up to its 30 second command timeout).</summary>
		public override void Open()
		{
			if (State != ConnectionState.Closed)
			{
				throw new InvalidOperationException("The connection is already open.");
			}
			Sqlite = new SqliteConnection(DATA_SOURCE + DataSource + ";FailIfMissing=True");
			OleDbException.Run(() => { Sqlite.Open(); return 0; });
		}

		public override void Close()
		{
			if (Sqlite != null)
			{
				Sqlite.Dispose();
				Sqlite = null;
			}
		}

		/// <summary>"Columns" with restriction [2] a table name gives a row per column, COLUMN_NAME.</summary>
		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			return OleDbException.Run(() => Sqlite.GetSchema(collectionName, restrictionValues));
		}

		#region DbConnection members the server never uses
		public override string Database { get { throw new NotSupportedException(); } }
		public override string ServerVersion { get { throw new NotSupportedException(); } }
		public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }
		protected override DbCommand CreateDbCommand() { throw new NotSupportedException(); }
		#endregion
	}
}
