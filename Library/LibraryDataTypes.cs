using System;
using System.Data;

namespace Ixdalin.Praesideo.LoggingApplication.Library
{
	/// <summary>
	/// The groups of events; the value indexes the per-group arrays and tables.
	/// </summary>
	public enum EventGroup
	{
		Fault = 0,
		General = 1,
		Call = 2,
		NumberOfGroups = 3
	}

	/// <summary>
	/// Occurs when the status of the logging server changes.
	/// </summary>
	public delegate void StatusChangedEventHandler(object sender, StatusChangedEventArgs arguments);

	/// <summary>
	/// Occurs when one or more events have been added or changed.
	/// </summary>
	public delegate void MultiEventChangedEventHandler(object sender, EventChangedEventArgs[] arguments);

	/// <summary>
	/// Occurs when the content of the database has changed.
	/// </summary>
	public delegate void DatabaseContentChangedEventHandler(object sender, EventArgs arguments);

	/// <summary>
	/// The status of the logging server: the reasons of its error, if any.
	/// </summary>
	[Serializable]
	public class StatusChangedEventArgs : EventArgs
	{
		private string[] status;
		private bool error;

		public StatusChangedEventArgs(string[] status, bool error)
		{
			this.status = status;
			this.error = error;
		}

		/// <summary>
		/// The status lines.
		/// </summary>
		public string[] Status
		{
			get { return status; }
		}

		/// <summary>
		/// True when the logging server does not work properly.
		/// </summary>
		public bool Error
		{
			get { return error; }
		}
	}

	/// <summary>
	/// An added or changed event: the values of its row and its group.
	/// </summary>
	[Serializable]
	public class EventChangedEventArgs : EventArgs
	{
		private object[] itemArray;
		private EventGroup group;

		public EventChangedEventArgs(DataRow row, int rowNumber, EventGroup group)
		{
			// A DataRow cannot be serialized, so its values are kept.
			this.itemArray = row.ItemArray;
			this.group = group;
		}

		/// <summary>
		/// The values of the event's row.
		/// </summary>
		public object[] ItemArray
		{
			get { return itemArray; }
		}

		/// <summary>
		/// The group of the event.
		/// </summary>
		public EventGroup Group
		{
			get { return group; }
		}
	}
}
