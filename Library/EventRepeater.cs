using System;

namespace Ixdalin.Praesideo.LoggingApplication.Library
{
	/// <summary>
	/// The viewer's callback object: the server calls its handlers, which raise
	/// the same events locally in the viewer.
	/// </summary>
	public class EventRepeater : MarshalByRefObject
	{
		public event MultiEventChangedEventHandler EventChangedLocally;
		public event StatusChangedEventHandler StatusChangedLocally;
		public event DatabaseContentChangedEventHandler DatabaseContentChangedLocally;

		public EventRepeater()
		{
		}

		/// <summary>
		/// Lives as long as the viewer holds it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void EventChangedEventHandler(object sender, EventChangedEventArgs[] arguments)
		{
			MultiEventChangedEventHandler handler = EventChangedLocally;
			if (handler != null)
			{
				handler(sender, arguments);
			}
		}

		public void StatusChangedEventHandler(object sender, StatusChangedEventArgs arguments)
		{
			StatusChangedEventHandler handler = StatusChangedLocally;
			if (handler != null)
			{
				handler(sender, arguments);
			}
		}

		public void DatabaseContentChangedEventHandler(object sender, EventArgs arguments)
		{
			DatabaseContentChangedEventHandler handler = DatabaseContentChangedLocally;
			if (handler != null)
			{
				handler(sender, arguments);
			}
		}
	}
}
