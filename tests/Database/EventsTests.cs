/*
 * Stores events through LoggingApplicationDatabase.UpdateEvent for two configured systems, then
 * reads them back as counts and rows between two times and as the recent events kept for each
 * system, newest first, both before and after the server restarts on the same file. Start
 * configures the systems and the recent-event limit before Initialize, and Times takes one
 * DateTime column out of a result. The update threads write asynchronously, so the checks poll
 * through Events.Until.
 */
using System;
using System.Data;
using System.Linq;
using Ixdalin.Praesideo.LoggingApplication.Library;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Xunit;

namespace Tests.Database
{
	public class EventsTests
	{
		/// <summary>
		/// The base time: the first test's events lie within minutes after it, and the second
		/// test's seeded rows start at it.
		/// </summary>
		private static readonly DateTime T = new DateTime(2026, 12, 3, 13, 4, 5);

		[Fact]
		public void EventsAreStoredAndTheNewestComeBackFirst()
		{
			using (TestDatabase db = new TestDatabase())
			{
				// The limit is 2 a system, so of Hall's 3 general and 3 call events only the
				// newest 2 of each stay in memory.
				LoggingApplicationDatabase database = Start(db, 2);
				bool changed;
				// Fault 1 arrives as new; the acknowledgement below carries the same id, so it
				// updates this fault instead of adding one.
				database.UpdateEvent(Events.Fault("Hall", 1, T, "actNew", "deNew"), out changed);
				for (int i = 0; i < 3; i++)
				{
					// Ids 10 to 12 and 20 to 22, one minute apart; i = 2 gives the newest of each
					// group, at T + 2 min.
					database.UpdateEvent(Events.General("Hall", 10 + i, T.AddMinutes(i)), out changed);
					database.UpdateEvent(Events.Call("Hall", 20 + i, T.AddMinutes(i)), out changed);
				}
				// Lobby's event counts in the historical general total (3 Hall + 1 Lobby = 4) but
				// not among Hall's recent events.
				database.UpdateEvent(Events.General("Lobby", 13, T), out changed);
				database.UpdateEvent(Events.Fault("Hall", 1, T, "actAcknowledged", "deAcknowledged", "eventAckTime=2026-12-03T13:05:00",
					"acknowledgeEventOriginator.originatorType=DIAG_EVENT_ORIGINATOR_TYPE_USER", "acknowledgeEventOriginator.userName=Operator",
					"acknowledgeEventOriginator.tcpIpDeviceName=Desk"), out changed);
				// Acknowledging a fault that is already known must report a change.
				Assert.True(changed);
				// Written by the update threads, the acknowledgement too; the oldest beyond 2 a system leave memory.
				Events.Until(() => database.GetHistoricalCount(EventGroup.General, T, T.AddHours(1)) == 4
					&& database.GetHistoricalCount(EventGroup.Call, T, T.AddHours(1)) == 3
					&& "Acknowledged".Equals(database.GetHistoricalEvents(EventGroup.Fault, T, T).Tables[0].Rows[0][1])
					&& database.GetRecentEvents(EventGroup.General, new[] { "Hall" }).Tables[0].Rows.Count == 2);

				// After Restart the singleton is new on the same file, so what follows comes from
				// what the update threads wrote, not from the old memory.
				db.Restart();
				database = db.Database;
				db.Initialize();
				// Hall's recent calls are reloaded up to the limit of 2.
				Events.Until(() => database.GetRecentEvents(EventGroup.Call, new[] { "Hall" }).Tables[0].Rows.Count == 2);
				// With 2 a system, Hall gives T + 2 min and T + 1 min and Lobby its one event at
				// T: three rows, newest first, with the time in column 2.
				Assert.Equal(new[] { T.AddMinutes(2), T.AddMinutes(1), T }, Times(database.GetRecentEvents(EventGroup.General, new[] { "Hall", "Lobby" }), 2));
				DataRow call = database.GetRecentEvents(EventGroup.Call, new[] { "Hall" }).Tables[0].Rows[0];
				// The newest call has id 22; Events.Call also passes the id as callId, so both id
				// columns hold 22, and column 4 stays null.
				Assert.Equal(new object[] { "Hall", 22, T.AddMinutes(2), DBNull.Value, 22 }, new[] { call[0], call[2], call[3], call[4], call[6] });
				DataRow fault = database.GetRecentEvents(EventGroup.Fault, new[] { "Hall" }).Tables[0].Rows[0];
				Assert.Equal("Acknowledged", fault[1]);
				// The acknowledging user and device are stored together as user (device), and the
				// acknowledge time goes in column 5.
				Assert.Equal("Operator (Desk)", fault[6]);
				Assert.Equal(new DateTime(2026, 12, 3, 13, 5, 0), fault[5]);
			}
		}

		[Fact]
		public void HistoricalEventsComeInBlocksBetweenTwoDates()
		{
			// 10001 events of Hall a second apart from T, one of Lobby at T + 5 s, one of Hall before T.
			using (TestDatabase db = new TestDatabase(
				"WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 10000) INSERT INTO [General Events] " +
				"SELECT 'Hall', 'Evacuation set', datetime('2026-12-03 13:04:05', '+' || i || ' seconds'), NULL, NULL, i FROM n",
				"INSERT INTO [General Events] VALUES ('Lobby', 'Evacuation set', '2026-12-03 13:04:10', NULL, NULL, 1)",
				"INSERT INTO [General Events] VALUES ('Hall', 'Evacuation set', '2026-12-03 13:04:04', NULL, NULL, 1)"))
			{
				LoggingApplicationDatabase database = Start(db, 1000);
				DateTime end = T.AddSeconds(10000);
				// T to T + 10000 s holds Hall's 10001 rows and Lobby's one, 10002 in all; Hall's
				// row one second before T is outside the range.
				Assert.Equal(10002, database.GetHistoricalCount(EventGroup.General, T, end));
				Assert.Equal(10002, database.GetHistoricalCount(EventGroup.General, T, end, new[] { "Hall", "Lobby" }));
				Assert.Equal(1, database.GetHistoricalCount(EventGroup.General, T, end, new[] { "Lobby" }));
				// An empty list of systems matches nothing, while the overload without a list
				// counts every system.
				Assert.Equal(0, database.GetHistoricalCount(EventGroup.General, T, end, new string[0]));
				Assert.Equal(0, database.GetHistoricalCount(EventGroup.Fault, T, end));

				// The viewer asks for the next block from the last time of the one before.
				DateTime[] block = Times(database.GetHistoricalEvents(EventGroup.General, T, end), 2);
				// A block holds at most 10000 rows, so the first query returns 10000 of the 10002
				// rows, in ascending time from T.
				Assert.Equal(10000, database.GetHistoricalBlockSize());
				Assert.Equal(10000, block.Length);
				Assert.Equal(T, block[0]);
				Assert.Equal(block.OrderBy(time => time), block);
				// Hall's T..T + 9998 s plus Lobby's row make the first 10000, so block[9999] is T
				// + 9998 s; the next block starts there inclusively and returns end - 2, end - 1
				// and end.
				Assert.Equal(new[] { end.AddSeconds(-2), end.AddSeconds(-1), end }, Times(database.GetHistoricalEvents(EventGroup.General, block[9999], end), 2));
				Assert.Equal("Lobby", database.GetHistoricalEvents(EventGroup.General, T, end, new[] { "Lobby" }).Tables[0].Rows.Cast<DataRow>().Single()[0]);
				Assert.Empty(database.GetHistoricalEvents(EventGroup.General, T, end, new string[0]).Tables[0].Rows);
			}
		}

		/// <summary>The server with the systems Hall and Lobby, keeping maxRecentEvents a system.</summary>
		internal static LoggingApplicationDatabase Start(TestDatabase db, int maxRecentEvents)
		{
			LoggingApplicationDatabase database = db.Database;
			DataTable systems = database.Connections.Tables[0];
			systems.Rows.Add(true, "Hall", "localhost");
			systems.Rows.Add(true, "Lobby", "localhost");
			// The systems are written before the limit is set and before Initialize starts the
			// update threads that use it.
			database.UpdateConnections();
			database.DatabaseMaxRecentEvents = maxRecentEvents;
			db.Initialize();
			return database;
		}

		internal static DateTime[] Times(DataSet events, int column)
		{
			// Each cell is cast directly, so a null in that column would throw.
			return events.Tables[0].Rows.Cast<DataRow>().Select(row => (DateTime)row[column]).ToArray();
		}
	}
}
