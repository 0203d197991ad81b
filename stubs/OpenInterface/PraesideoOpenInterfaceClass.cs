// Stand-in for the open interface's version object (a COM library that only exists beside the real
// device): tells the stand-in's own assembly version, built from the shared Directory.Build.props.
using System;

namespace PRAESIDEOOPENINTERFACECOMSERVERLib
{
	public class PraesideoOpenInterfaceClass
	{
		/// <summary>The assembly version as "Major.MM.Build", e.g. 1.00.0.</summary>
		public string getVersion()
		{
			Version version = typeof(PraesideoOpenInterfaceClass).Assembly.GetName().Version;
			return version.Major + "." + version.Minor.ToString("d2") + "." + version.Build;
		}
	}
}
