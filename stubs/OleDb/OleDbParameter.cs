// Stand-in for System.Data.OleDb.OleDbParameter, OleDbParameterCollection and OleDbType (Jet
// through OLE DB, which Linux lacks): what the framework's DbDataAdapter needs to fill a command's
// values from a row; the OleDb command stand-in binds them by position. Only the members the
// server calls.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.OleDb
{
	public enum OleDbType
	{
		Integer = 3,
		Boolean = 11,
		DBTimeStamp = 135,
		VarWChar = 202
	}

	/// <summary>The value's own type says how SQLite keeps it, so the OleDbType and size are not
	/// needed.</summary>
	public sealed class OleDbParameter : DbParameter
	{
		/// <summary>
		/// The dataType and size arguments are dropped here, unlike the real OleDbParameter, which
		/// keeps them as its OleDbType and Size.
		/// </summary>
		public OleDbParameter(string name, OleDbType dataType, int size, string sourceColumn)
		{
			ParameterName = name;
			SourceColumn = sourceColumn;
			SourceVersion = DataRowVersion.Current;
			Direction = ParameterDirection.Input;
		}

		/// <summary>
		/// The dbType, size, precision and scale arguments are dropped here, while the real
		/// constructor keeps each of them.
		/// </summary>
		public OleDbParameter(string parameterName, OleDbType dbType, int size, ParameterDirection direction,
			bool isNullable, byte precision, byte scale, string srcColumn, DataRowVersion srcVersion, object value)
		{
			ParameterName = parameterName;
			Direction = direction;
			IsNullable = isNullable;
			SourceColumn = srcColumn;
			SourceVersion = srcVersion;
			Value = value;
		}

		internal OleDbParameter(string name, object value)
		{
			ParameterName = name;
			Direction = ParameterDirection.Input;
			Value = value;
		}

		public override string ParameterName { get; set; }
		public override ParameterDirection Direction { get; set; }
		public override bool IsNullable { get; set; }
		public override string SourceColumn { get; set; }
		public override DataRowVersion SourceVersion { get; set; }
		public override object Value { get; set; }

		#region DbParameter members the server never uses
		/// <summary>
		/// DbType and Size throw NotSupportedException here, where the real class returns and
		/// stores them.
		/// </summary>
		public override DbType DbType { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override int Size { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override bool SourceColumnNullMapping { get { return false; } set { throw new NotSupportedException(); } }
		public override void ResetDbType() { throw new NotSupportedException(); }
		#endregion
	}

	public sealed class OleDbParameterCollection : DbParameterCollection
	{
		private readonly List<OleDbParameter> parameters = new List<OleDbParameter>();

		/// <summary>
		/// The parameter is not checked against other collections here, while the real Add throws
		/// ArgumentException for a parameter already held by another OleDbParameterCollection.
		/// </summary>
		public OleDbParameter Add(OleDbParameter parameter)
		{
			parameters.Add(parameter);
			return parameter;
		}

		public OleDbParameter AddWithValue(string parameterName, object value)
		{
			return Add(new OleDbParameter(parameterName, value));
		}

		public override int Count
		{
			get { return parameters.Count; }
		}

		public override IEnumerator GetEnumerator()
		{
			return parameters.GetEnumerator();
		}

		public override int Add(object value)
		{
			Add((OleDbParameter)value);
			return parameters.Count - 1;
		}

		protected override DbParameter GetParameter(int index)
		{
			return parameters[index];
		}

		#region DbParameterCollection members the server never uses
		public override object SyncRoot { get { throw new NotSupportedException(); } }
		public override void AddRange(Array values) { throw new NotSupportedException(); }
		public override void Clear() { throw new NotSupportedException(); }
		public override bool Contains(object value) { throw new NotSupportedException(); }
		public override bool Contains(string value) { throw new NotSupportedException(); }
		public override void CopyTo(Array array, int index) { throw new NotSupportedException(); }
		public override int IndexOf(object value) { throw new NotSupportedException(); }
		public override int IndexOf(string parameterName) { throw new NotSupportedException(); }
		public override void Insert(int index, object value) { throw new NotSupportedException(); }
		public override void Remove(object value) { throw new NotSupportedException(); }
		public override void RemoveAt(int index) { throw new NotSupportedException(); }
		public override void RemoveAt(string parameterName) { throw new NotSupportedException(); }
		protected override DbParameter GetParameter(string parameterName) { throw new NotSupportedException(); }
		protected override void SetParameter(int index, DbParameter value) { throw new NotSupportedException(); }
		protected override void SetParameter(string parameterName, DbParameter value) { throw new NotSupportedException(); }
		#endregion
	}
}
