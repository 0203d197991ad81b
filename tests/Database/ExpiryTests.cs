/*
 * Checks how expired events leave the database: each group's RemoveExpiredEvents writes them to
 * that group's overflow file when the group has one and then deletes them, keeping faults that are
 * still active, and FlushEvents does the same at once for every event whatever its age. Kept reads
 * an overflow file back and Left reads what remains through GetHistoricalEvents, each taking the
 * extra-information column of the group.
 */
using System.IO;
using System.Linq;
using Ixdalin.Praesideo.LoggingApplication.Library;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Xunit;
using Column = Ixdalin.Praesideo.LoggingApplication.Server.ExpirationsAccess.ExpirationColumns;

namespace Tests.Database
{
	public class ExpiryTests
	{
		/// <summary>
		/// The shared start of every fault insert; only the values differ.
		/// </summary>
		private const string FAULT = "INSERT INTO [Fault Events] ([System Name], [Status], [Event Type], [Event Time], [Extra Information], [ID], [Updated]) VALUES ";

		[Fact]
		public void ExpiredEventsGoToTheOverflowFilesAndActiveFaultsStay()
		{
			// The default period is a year; events of 2020 are expired, those of yesterday not.
			using (TestDatabase db = new TestDatabase(
				"INSERT INTO [General Events] VALUES ('Hall', 'Evacuation set', '2020-01-02 03:04:05', NULL, 'old', 1)",
				"INSERT INTO [General Events] VALUES ('Hall', 'Evacuation set', datetime('now', 'localtime', '-1 day'), NULL, 'recent', 2)",
				"INSERT INTO [Call Events] VALUES ('Hall', 'Call start', 7, '2020-01-02 03:04:05', NULL, 'old', 3)",
				FAULT + "('Hall', 'Reset', 'Amplifier overload', '2020-01-02 03:04:05', 'old reset', 4, 1)",
				FAULT + "('Hall', 'Acknowledged', 'Amplifier overload', '2020-01-02 03:04:06', 'old active', 5, 1)",
				FAULT + "('Hall', 'Reset', 'Amplifier overload', datetime('now', 'localtime', '-1 day'), 'recent reset', 6, 1)"))
			{
				LoggingApplicationDatabase database = db.Database;
				// The call group gets no overflow file, so its expired row is deleted without
				// being written, and call.csv never appears.
				database.UpdateExpirationValue(EventGroup.Call, Column.EventOverflowFile, false);
				// As the server joins them at its next start; their update threads do this at hour 0.
				new GeneralEventsAccess(database.DataSource, database.GetExpirationInformation(EventGroup.General)).RemoveExpiredEvents();
				new FaultEventsAccess(database.DataSource, database.GetExpirationInformation(EventGroup.Fault)).RemoveExpiredEvents();
				new CallEventsAccess(database.DataSource, database.GetExpirationInformation(EventGroup.Call)).RemoveExpiredEvents();

				Assert.Equal(new[] { "old" }, Kept(db, "general.csv", 4));
				// Of the two old faults only the reset one is written out; the acknowledged one is
				// still active and stays.
				Assert.Equal(new[] { "old reset" }, Kept(db, "fault.csv", 11));
				Assert.False(File.Exists(Path.Combine(db.Folder, "call.csv")));
				Assert.Equal(new[] { "recent" }, Left(database, EventGroup.General, 4));
				// The active old fault and the recent reset fault remain, in ascending time.
				Assert.Equal(new[] { "old active", "recent reset" }, Left(database, EventGroup.Fault, 11));
				Assert.Empty(Left(database, EventGroup.Call, 5));

				// Flush: everything but the active faults, at once.
				database.FlushEvents(true, true, true);
				Assert.Equal(new[] { "old", "recent" }, Kept(db, "general.csv", 4));
				Assert.Equal(new[] { "old reset", "recent reset" }, Kept(db, "fault.csv", 11));
				Assert.Empty(Left(database, EventGroup.General, 4));
				Assert.Equal(new[] { "old active" }, Left(database, EventGroup.Fault, 11));
			}
		}

		[Fact]
		public void AnExpiredFaultWhoseDeleteFailedIsRemovedTheNextTime()
		{
			// The trigger aborts every delete on the fault table, so the first removal cannot
			// delete the expired row.
			using (TestDatabase db = new TestDatabase(
				FAULT + "('Hall', 'Reset', 'Amplifier overload', '2020-01-02 03:04:05', 'old reset', 4, 1)",
				"CREATE TRIGGER KeepFaults BEFORE DELETE ON [Fault Events] BEGIN SELECT RAISE(ABORT, 'locked'); END"))
			{
				LoggingApplicationDatabase database = db.Database;
				FaultEventsAccess faults = new FaultEventsAccess(database.DataSource, database.GetExpirationInformation(EventGroup.Fault));
				faults.RemoveExpiredEvents();
				Assert.Equal(new[] { "old reset" }, Left(database, EventGroup.Fault, 11));

				// The next removal, once the database takes the delete again, removes it.
				db.Sql("DROP TRIGGER KeepFaults");
				// The same FaultEventsAccess, called again, still finds the row expired and now
				// deletes it.
				faults.RemoveExpiredEvents();
				Assert.Empty(Left(database, EventGroup.Fault, 11));
			}
		}

		/// <summary>The extra information of each line of an overflow file: quoted fields, the
		/// culture's list separator between them.</summary>
		private static string[] Kept(TestDatabase db, string file, int column)
		{
			// Lines are split on quote, separator, quote, so the first field keeps its opening
			// quote and the last its closing one; the checked columns lie between them.
			string separator = "\"" + System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator + "\"";
			return File.ReadAllLines(Path.Combine(db.Folder, file)).Select(line => line.Split(new[] { separator }, 0)[column]).ToArray();
		}

		/// <summary>The extra information of the events still in the database.</summary>
		private static string[] Left(LoggingApplicationDatabase database, EventGroup group, int column)
		{
			// The range is wide enough for every stored row; a null in the chosen column would
			// fail the string cast.
			return database.GetHistoricalEvents(group, new System.DateTime(2000, 1, 1), new System.DateTime(2100, 1, 1)).Tables[0].Rows
				.Cast<System.Data.DataRow>().Select(row => (string)row[column]).ToArray();
		}
	}
}
