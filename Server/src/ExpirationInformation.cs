/*
 * Holds the log retention settings as a read-only value passed to table access classes such as
 * CallEventsAccess. They are the period and its unit, whether expired events overflow to files,
 * the overflow folder and the critical size. Default builds a fresh instance with one year,
 * overflow enabled, the application-data folder and a critical size of 1000.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.OleDb;

using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
	#region Class
	internal class ExpirationInformation
	{
		#region Constants
		private const int DEFAULT_PERIOD = 1;
		/// <summary>
		/// Kept as an int because the constructor takes the unit as an int.
		/// </summary>
		private const int DEFAULT_UNIT = (int)ExpirationUnit.Year;
		private const bool DEFAULT_OVERFLOW = true;
		/// <summary>
		/// Maps the executable folder under Program Files to the same path under common application
		/// data, with a trailing separator. Where there is no Program Files folder (Mono gives "") it
		/// is the executable folder itself.
		/// </summary>
		private static string DEFAULT_FOLDER = 
					Path.GetDirectoryName(Application.ExecutablePath).Replace(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\") + @"\";
		private const int DEFAULT_CRITICAL_SIZE = 1000;
		#endregion

		#region Fields
		private int period;
		/// <summary>
		/// Stored as an int and cast to ExpirationUnit when read, so any int is accepted and
		/// returned as that enum value.
		/// </summary>
		private int periodUnit;
		private bool overflowEnabled;
		private string overflowFolder;
		private int criticalSize;
		#endregion
	
		#region Constructors
		public ExpirationInformation(int period, int periodUnit, bool overflowEnabled, string overflowFolder, int criticalSize)
		{
			this.period = period;
			this.periodUnit = periodUnit;
			this.overflowEnabled = overflowEnabled;
			this.overflowFolder = overflowFolder;
			this.criticalSize = criticalSize;
		}
		#endregion

		#region Properties
		public int Period
		{
			get
            {
                return period;
            }
		}

		public ExpirationUnit PeriodUnit
		{
			get
            {
                return (ExpirationUnit)periodUnit;
            }
		}

		public bool OverflowEnabled
		{
			get
            {
                return overflowEnabled;
            }
		}

		public string OverflowFolder
		{
			get
            {
                return overflowFolder;
            }
		}
	
		public int CriticalSize
		{
			get
            {
                return criticalSize;
            }
		}

		/// <summary>
		/// Each read returns a new object, so callers never share or change one another's defaults.
		/// </summary>
		public static ExpirationInformation Default
		{
			get
            {
                return new ExpirationInformation(DEFAULT_PERIOD, DEFAULT_UNIT, DEFAULT_OVERFLOW, DEFAULT_FOLDER, DEFAULT_CRITICAL_SIZE);
            }
		}
		#endregion
	}
	#endregion
}
