/*
 * Checks database behaviour the server depends on, run against the SQLite file the tests build:
 * date ranges that match the same rows under several thread cultures, the exception type and
 * errors a key violation raises, and a write that waits instead of failing while another process
 * holds an exclusive lock. Each test goes through LoggingApplicationDatabase on a TestDatabase.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Ixdalin.Praesideo.LoggingApplication.Library;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Xunit;

namespace Tests.Database
{
	/// <summary>What the server relies on Jet for, on the stand-in's SQLite file.</summary>
	public class JetRulesTests
	{
		[Fact]
		public void DatesAreMonthDayYearWithTheTimeAsTheCultureWritesIt()
		{
			// The 3rd of December afternoon, and the 12th of March (the day and month swapped).
			using (TestDatabase db = new TestDatabase(
				"INSERT INTO [General Events] VALUES ('Hall', 'Evacuation set', '2026-12-03 13:04:05', NULL, NULL, 1)",
				"INSERT INTO [General Events] VALUES ('Hall', 'Evacuation set', '2026-12-03 13:04:06', NULL, NULL, 2)",
				"INSERT INTO [General Events] VALUES ('Hall', 'Evacuation set', '2026-03-12 13:04:05', NULL, NULL, 3)"))
			{
				// The thread culture is changed per loop and restored in finally so later tests
				// keep the original.
				CultureInfo culture = Thread.CurrentThread.CurrentCulture;
				try
				{
					// Cultures with different date orders and separators; the counts must not
					// change between them.
					foreach (string name in new[] { "en-US", "de-DE", "fi-FI" })
					{
						Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
						DateTime start = new DateTime(2026, 12, 3, 13, 4, 5);
						// Start to start + 1 s takes both the :05 and :06 rows, so both ends are
						// inclusive, and leaves out the row with day and month swapped.
						Assert.Equal(2, db.Database.GetHistoricalCount(EventGroup.General, start, start.AddSeconds(1)));
						// From start + 1 s only the :06 row counts.
						Assert.Equal(1, db.Database.GetHistoricalCount(EventGroup.General, start.AddSeconds(1), start.AddHours(1), new[] { "Hall" }));
					}
				}
				finally
				{
					Thread.CurrentThread.CurrentCulture = culture;
				}
			}
		}

		[Fact]
		public void AKeyViolationIsAnOleDbExceptionWithItsError()
		{
			using (TestDatabase db = new TestDatabase())
			{
				// The options add a system that another server on the file stored meanwhile.
				DataTable systems = db.Database.Connections.Tables[0];
				// sqlite3 stores Hall directly, so the file already has it while the server's
				// table does not.
				db.Sql("INSERT INTO [Configured Systems] VALUES (1, 'Hall', 'localhost')");
				systems.Rows.Add(true, "Hall", "10.0.0.2");
				// Storing Hall a second time violates the key, and the error comes out of
				// UpdateConnections.
				Exception error = Assert.ThrowsAny<Exception>(() => db.Database.UpdateConnections());
				// The type is checked by name and by assembly, as it is defined in the same
				// assembly as LoggingApplicationDatabase.
				Assert.Equal("System.Data.OleDb.OleDbException", error.GetType().FullName);
				Assert.Same(typeof(LoggingApplicationDatabase).Assembly, error.GetType().Assembly);
				// Errors is read dynamically; it holds exactly one entry with the exception's
				// message.
				dynamic errors = ((dynamic)error).Errors;
				Assert.Equal(1, errors.Count);
				Assert.Equal(error.Message, errors[0].Message);
			}
		}

		[Fact]
		public void AWriteWaitsWhileAnotherHoldsTheFile()
		{
			using (TestDatabase db = new TestDatabase())
			{
				DataTable systems = db.Database.Connections.Tables[0];
				systems.Rows.Add(true, "Hall", "localhost");
				ProcessStartInfo start = new ProcessStartInfo("sqlite3", "\"" + db.File + "\"");
				start.UseShellExecute = false;
				start.RedirectStandardInput = true;
				start.RedirectStandardOutput = true;
				using (Process other = Process.Start(start))
				{
					// The echoed word shows the exclusive lock is held before the write starts.
					other.StandardInput.WriteLine("BEGIN EXCLUSIVE; SELECT 'locked';");
					Assert.Equal("locked", other.StandardOutput.ReadLine());
					Task write = Task.Run(() => db.Database.UpdateConnections());
					// After 1.5 s the write must still be waiting; a failed write would have
					// finished and Wait would throw.
					Assert.False(write.Wait(1500));
					other.StandardInput.WriteLine("COMMIT;");
					other.StandardInput.Close();
					// Once the other process commits and its input closes, the waiting write
					// completes.
					write.Wait();
				}
				db.Restart();
				// After a restart Hall is listed, so the delayed write reached the file.
				Assert.Equal(new[] { "Logging Server", "Hall" }, db.Database.ConnectionsSystemNames);
			}
		}
	}
}
