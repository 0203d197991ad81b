using System;
using System.Drawing;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
	/// <summary>
	/// The icons of the viewer (blank placeholders), embedded beside this file.
	/// </summary>
	internal class Resources
	{
		internal static Icon App {
			get {
				return Load ("App.ico");
			}
		}

		internal static Icon Log_Viewer_Disc {
			get {
				return Load ("Log_Viewer_Disc.ico");
			}
		}

		private static Icon Load (string name)
		{
			return new Icon (typeof (Resources).Assembly.GetManifestResourceStream (typeof (Resources).Namespace + "." + name));
		}
	}
}
