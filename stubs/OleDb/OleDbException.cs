// Stand-in for System.Data.OleDb.OleDbException, OleDbErrorCollection and OleDbError (Jet through
// OLE DB, which Linux lacks): every error of the SQLite engine behind the OleDb stand-in reaches
// the server as an OleDbException with one error. Only the members the server calls.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbException : DbException
	{
		private readonly OleDbErrorCollection errors;

		private OleDbException(string message, SqliteException cause) : base(message, cause)
		{
			errors = new OleDbErrorCollection(new OleDbError(message));
		}

		public OleDbErrorCollection Errors
		{
			get { return errors; }
		}

		/// <summary>Runs work on the engine, its errors turned into OleDbException. Jet words a key
		/// violation alike for every table, which the server relies on (it keeps one such message
		/// and compares others with it), so a constraint message drops the names of the columns.</summary>
		internal static T Run<T>(Func<T> work)
		{
			try
			{
				return work();
			}
			catch (SqliteException e)
			{
				string message = e.Message;
				if (e.ErrorCode == SQLiteErrorCode.Constraint && message.LastIndexOf(':') > 0)
				{
					message = message.Substring(0, message.LastIndexOf(':'));
				}
				throw new OleDbException(message, e);
			}
		}
	}

	public sealed class OleDbErrorCollection
	{
		private readonly OleDbError[] errors;

		internal OleDbErrorCollection(params OleDbError[] errors)
		{
			this.errors = errors;
		}

		public int Count
		{
			get { return errors.Length; }
		}

		public OleDbError this[int index]
		{
			get { return errors[index]; }
		}
	}

	public sealed class OleDbError
	{
		private readonly string message;

		internal OleDbError(string message)
		{
			this.message = message;
		}

		public string Message
		{
			get { return message; }
		}
	}
}
