using System;

namespace Ixdalin.Praesideo.LoggingApplication.Library
{
	/// <summary>
	/// Served by the logging server; creates a server object for each viewer.
	/// </summary>
	public interface ILoggingApplicationFactory
	{
		ILoggingApplicationServer Create();
	}
}
