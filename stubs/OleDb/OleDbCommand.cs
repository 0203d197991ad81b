// Stand-in for System.Data.OleDb.OleDbCommand with the Jet 4.0 provider, which Linux lacks: runs
// the command on the SQLite file of its OleDbConnection stand-in, after putting the Jet SQL the
// server writes into SQLite's words. Compiled into the server; only the members the server calls.
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommand : DbCommand
	{
		private static readonly Regex SelectTop = new Regex(@"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
		private static readonly Regex DateLiteral = new Regex(@"#(\d+)/(\d+)/(\d+) ([^#]+)#");
		private static readonly Regex Having = new Regex(@"\bHAVING\b", RegexOptions.IgnoreCase);

		private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();
		private OleDbConnection connection;

		public OleDbCommand() {}

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			CommandText = commandText;
			this.connection = connection;
		}

		public override string CommandText { get; set; }

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set { connection = (OleDbConnection)value; }
		}

		public new OleDbParameterCollection Parameters
		{
			get { return parameters; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return parameters; }
		}

		/// <summary>Jet hands back no 64-bit integers, so COUNT(*) comes as an int.</summary>
		public override object ExecuteScalar()
		{
			using (SqliteCommand command = CreateSqliteCommand())
			{
				return OleDbDataReader.ToJetValue(OleDbException.Run(command.ExecuteScalar));
			}
		}

		public override int ExecuteNonQuery()
		{
			using (SqliteCommand command = CreateSqliteCommand())
			{
				return OleDbException.Run(command.ExecuteNonQuery);
			}
		}

		public new OleDbDataReader ExecuteReader()
		{
			return (OleDbDataReader)base.ExecuteReader();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			SqliteCommand command = CreateSqliteCommand();
			try
			{
				return new OleDbDataReader(command, OleDbException.Run(() => command.ExecuteReader(behavior)));
			}
			catch
			{
				command.Dispose();
				throw;
			}
		}

		/// <summary>The values are bound by position to the ? marks, as Jet does. Text holding a NUL
		/// character (the server's password hashes can) goes as its UTF-8 bytes, which SQLite keeps
		/// whole; Mono.Data.Sqlite would read its text back only up to the NUL.</summary>
		private SqliteCommand CreateSqliteCommand()
		{
			SqliteCommand command = new SqliteCommand(ToSqlite(CommandText), connection.Sqlite);
			foreach (OleDbParameter parameter in parameters)
			{
				SqliteParameter sqliteParameter = new SqliteParameter();
				string text = parameter.Value as string;
				sqliteParameter.Value = text != null && text.IndexOf('\0') >= 0 ? Encoding.UTF8.GetBytes(text) : parameter.Value;
				command.Parameters.Add(sqliteParameter);
			}
			return command;
		}

		/// <summary>The Jet the server writes, in SQLite's words: SELECT TOP n ... ends in LIMIT n; a
		/// date literal #month/day/year time# (the time as the current culture writes it) becomes the
		/// text SQLite keeps a date as; HAVING with no GROUP BY keeps the rows that meet it, as WHERE.</summary>
		internal static string ToSqlite(string jet)
		{
			string sql = DateLiteral.Replace(jet, literal =>
				new DateTime(int.Parse(literal.Groups[3].Value), int.Parse(literal.Groups[1].Value), int.Parse(literal.Groups[2].Value))
					.Add(DateTime.Parse(literal.Groups[4].Value, CultureInfo.CurrentCulture).TimeOfDay)
					.ToString(@"\'yyyy-MM-dd HH:mm:ss\'", CultureInfo.InvariantCulture));
			Match top = SelectTop.Match(sql);
			if (top.Success)
			{
				sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
			}
			if (sql.IndexOf("GROUP BY", StringComparison.OrdinalIgnoreCase) < 0)
			{
				sql = Having.Replace(sql, "WHERE");
			}
			return sql;
		}

		#region DbCommand members the server never uses
		public override int CommandTimeout { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override CommandType CommandType { get { return CommandType.Text; } set { throw new NotSupportedException(); } }
		public override bool DesignTimeVisible { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override UpdateRowSource UpdatedRowSource { get { return UpdateRowSource.None; } set { throw new NotSupportedException(); } }
		protected override DbTransaction DbTransaction { get { return null; } set { throw new NotSupportedException(); } }
		public override void Cancel() { throw new NotSupportedException(); }
		public override void Prepare() { throw new NotSupportedException(); }
		protected override DbParameter CreateDbParameter() { throw new NotSupportedException(); }
		#endregion
	}
}
