// Stand-in for System.Data.OleDb.OleDbDataAdapter (Jet through OLE DB, which Linux lacks): the
// framework's DbDataAdapter fills and updates through the OleDb command stand-ins it is given.
using System.Data.Common;

namespace System.Data.OleDb
{
	public sealed class OleDbDataAdapter : DbDataAdapter
	{
	}
}
