/*
 * The contract through which a viewer talks to the logging server: three events push status, event
 * and database changes, and the methods return recent or historical events as DataSets through out
 * parameters, acknowledge or reset fault events, report status, keep the link alive and check a
 * log on. Most queries come in two overloads, one of which narrows the result to the given system
 * names.
 */
using System;
using System.Data;

namespace Ixdalin.Praesideo.LoggingApplication.Library
{
	/// <summary>
	/// The logging server as a viewer sees it.
	/// </summary>
	public interface ILoggingApplicationServer
	{
		event StatusChangedEventHandler StatusChanged;
		event MultiEventChangedEventHandler EventChanged;
		event DatabaseContentChangedEventHandler DatabaseContentChanged;

		/// <summary>
		/// Fills one DataSet for each of the general, call and fault groups, plus the maximum
		/// number of recent events.
		/// </summary>
		void GetRecentEvents(string[] selectedSystems, out DataSet generalEvents, out DataSet callEvents, out DataSet faultEvents, out int maxRecentEvents);
		void GetRecentEvents(out DataSet generalEvents, out DataSet callEvents, out DataSet faultEvents, out int maxRecentEvents);
		void GetHistoricalEvents(EventGroup group, DateTime startDate, DateTime endDate, string[] selectedSystems, out DataSet events);
		void GetHistoricalEvents(EventGroup group, DateTime startDate, DateTime endDate, out DataSet events);
		void GetHistoricalCount(DateTime startDate, DateTime endDate, string[] selectedSystems, EventGroup group, out int count, out int blockSize);
		void GetHistoricalCount(DateTime startDate, DateTime endDate, EventGroup group, out int count, out int blockSize);
		int AcknowledgeAllFaultEvents();
		int ResetAllFaultEvents();
		string[] SystemNames { get; }
		void GetStatus(out string[] status, out bool error);
		void KeepAlive();
		/// <summary>
		/// Takes the password as bytes rather than as text.
		/// </summary>
		bool LogOn(string userName, byte[] password);
		string translateResetStatus();
	}
}
