/*
 * Describes one table column for the table access classes, which pass arrays of these to
 * Initialize: its name, OLE DB type, size, whether it belongs to the primary key and whether it
 * may be empty. The values are fixed at construction and can only be read back through the
 * properties.
 */
using System;
using System.Data.OleDb;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	#region Class
	internal class ColumnInformation
	{
		#region Fields
		private string name;
		private OleDbType type;
		private int size;
		private bool primary;
		private bool allowEmpty;
		#endregion

		#region Constructors
		/// <summary>
		/// This shorter form sets both flags to false, so the column is neither part of the key nor
		/// allowed to be empty.
		/// </summary>
		public ColumnInformation(string name, OleDbType type, int size)
		{
			this.name = name;
			this.type = type;
			this.size = size;
			this.primary = false;
			this.allowEmpty = false;
		}
		
		/// <summary>
		/// The two flags come in the order primary, then allowEmpty, and the column arrays in the
		/// access classes rely on that order.
		/// </summary>
		public ColumnInformation(string name, OleDbType type, int size, bool primary, bool allowEmpty)
		{
			this.name = name;
			this.type = type;
			this.size = size;
			this.primary = primary;
			this.allowEmpty = allowEmpty;
		}
		#endregion

		#region Properties
		public string Name
		{
			get
            {
                return name;
            }
		}
		
		public OleDbType Type
		{
			get
            {
                return type;
            }
		}
		
		public int Size
		{
			get
            {
                return size;
            }
		}

		public bool Primary
		{
			get
            {
                return primary;
            }
		}

		public bool AllowEmpty
		{
			get
            {
                return allowEmpty;
            }
		}
		#endregion
	}
	#endregion
}
