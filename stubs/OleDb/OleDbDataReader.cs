// Stand-in for System.Data.OleDb.OleDbDataReader (Jet through OLE DB, which Linux lacks): reads
// the rows of the SQLite command behind the OleDb command stand-in, for the server and for the
// framework's DbDataAdapter, with Jet's 32-bit integers. Only the members these call.
using System.Collections;
using System.Data.Common;
using System.Reflection;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbDataReader : DbDataReader
	{
		private static readonly MethodInfo GetSqliteTypeMethod = typeof(SqliteDataReader).GetMethod("GetSQLiteType", BindingFlags.NonPublic | BindingFlags.Instance);
		private static readonly FieldInfo AffinityField = GetSqliteTypeMethod.ReturnType.GetField("Affinity", BindingFlags.NonPublic | BindingFlags.Instance);

		private readonly SqliteCommand command;
		private readonly SqliteDataReader reader;

		internal OleDbDataReader(SqliteCommand command, SqliteDataReader reader)
		{
			this.command = command;
			this.reader = reader;
		}

		/// <summary>SQLite's 64-bit integers (COUNT, a column added as LONG) as Jet's 32-bit ones.</summary>
		internal static object ToJetValue(object value)
		{
			return value is long ? (object)(int)(long)value : value;
		}

		public override object this[int ordinal]
		{
			get { return GetValue(ordinal); }
		}

		public override int FieldCount
		{
			get { return reader.FieldCount; }
		}

		public override bool IsClosed
		{
			get { return reader.IsClosed; }
		}

		public override int RecordsAffected
		{
			get { return reader.RecordsAffected; }
		}

		public override bool HasRows
		{
			get { return reader.HasRows; }
		}

		public override int Depth
		{
			get { return 0; }
		}

		public override bool Read()
		{
			return OleDbException.Run(reader.Read);
		}

		public override bool NextResult()
		{
			return OleDbException.Run(reader.NextResult);
		}

		public override string GetName(int ordinal)
		{
			return reader.GetName(ordinal);
		}

		public override Type GetFieldType(int ordinal)
		{
			Type type = reader.GetFieldType(ordinal);
			return type == typeof(long) ? typeof(int) : type;
		}

		/// <summary>Text that the command stand-in kept as UTF-8 bytes (it holds a NUL, up to which
		/// Mono.Data.Sqlite would read it as text) is read as those bytes (the schema has no binary
		/// column), told apart by the way SQLite stores it, which Mono.Data.Sqlite keeps to itself.</summary>
		public override object GetValue(int ordinal)
		{
			// Asked first: reading a value as text makes SQLite forget how it was stored.
			if ((TypeAffinity)AffinityField.GetValue(GetSqliteTypeMethod.Invoke(reader, new object[] { ordinal })) == TypeAffinity.Blob)
			{
				byte[] bytes = new byte[reader.GetBytes(ordinal, 0, null, 0, 0)];
				reader.GetBytes(ordinal, 0, bytes, 0, bytes.Length);
				return Encoding.UTF8.GetString(bytes);
			}
			return ToJetValue(OleDbException.Run(() => reader.GetValue(ordinal)));
		}

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
			{
				values[i] = GetValue(i);
			}
			return count;
		}

		public override void Close()
		{
			reader.Close();
			command.Dispose();
		}

		#region DbDataReader members the server never uses
		public override object this[string name] { get { throw new NotSupportedException(); } }
		public override bool GetBoolean(int ordinal) { throw new NotSupportedException(); }
		public override byte GetByte(int ordinal) { throw new NotSupportedException(); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
		public override char GetChar(int ordinal) { throw new NotSupportedException(); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
		public override string GetDataTypeName(int ordinal) { throw new NotSupportedException(); }
		public override DateTime GetDateTime(int ordinal) { throw new NotSupportedException(); }
		public override decimal GetDecimal(int ordinal) { throw new NotSupportedException(); }
		public override double GetDouble(int ordinal) { throw new NotSupportedException(); }
		public override IEnumerator GetEnumerator() { throw new NotSupportedException(); }
		public override float GetFloat(int ordinal) { throw new NotSupportedException(); }
		public override Guid GetGuid(int ordinal) { throw new NotSupportedException(); }
		public override short GetInt16(int ordinal) { throw new NotSupportedException(); }
		public override int GetInt32(int ordinal) { throw new NotSupportedException(); }
		public override long GetInt64(int ordinal) { throw new NotSupportedException(); }
		public override int GetOrdinal(string name) { throw new NotSupportedException(); }
		public override string GetString(int ordinal) { throw new NotSupportedException(); }
		public override bool IsDBNull(int ordinal) { throw new NotSupportedException(); }
		public override DataTable GetSchemaTable() { throw new NotSupportedException(); }
		#endregion
	}
}
