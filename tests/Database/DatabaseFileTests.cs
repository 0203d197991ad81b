/*
 * Tests of how the logging server handles its database file. A missing or read-only file is
 * refused, a version 1.0 file is refused and then converted once with a backup kept, and the
 * database and an overflow file each raise a critical size event. Start restarts and initializes a
 * TestDatabase and gathers the causes of its DatabaseAccess events. Status runs an action with a
 * MainWindow put into the server by reflection and returns the server's status text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Library;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Xunit;
using Column = Ixdalin.Praesideo.LoggingApplication.Server.ExpirationsAccess.ExpirationColumns;

namespace Tests.Database
{
	public class DatabaseFileTests
	{
		[Fact]
		public void AMissingOrReadOnlyFileCannotBeAccessed()
		{
			using (TestDatabase db = new TestDatabase())
			{
				// Appending ".missing" names a file that does not exist; the real file is named
				// again before the read-only case is tried.
				db.Database.DatabaseFile = db.File + ".missing";
				Assert.Equal(new[] { DatabaseAccessError.DatabaseNotAccessible }, Start(db));
				db.Database.DatabaseFile = db.File;
				File.SetAttributes(db.File, FileAttributes.ReadOnly);
				Assert.Equal(new[] { DatabaseAccessError.DatabaseNotAccessible }, Start(db));
			}
		}

		[Fact]
		public void AVersion10DatabaseIsConvertedOnce()
		{
			// These statements make a current file look like version 1.0, without its CallID
			// column, so the server must refuse it and then convert it.
			using (TestDatabase db = new TestDatabase("ALTER TABLE [Call Events] DROP COLUMN [CallID]", "UPDATE [Database Version] SET [Database Version] = '1.0'"))
			{
				Assert.Equal(new[] { DatabaseAccessError.VersionNotCompatible }, Start(db));
				// As the main window's Convert database does.
				Assert.Equal(new[] { "The database was converted; the original is kept as logging0.old.mdb, the converted one is logging.mdb." },
					Status(() => db.Database.DatabaseVersionUpgrade()));
				Assert.True(File.Exists(Path.Combine(db.Folder, "logging0.old.mdb")));
				// The file is now current, so converting it again must report failure.
				Assert.Equal(new[] { "The database conversion failed." }, Status(() => db.Database.DatabaseVersionUpgrade()));

				// The converted file is current, its new column a 32-bit integer as Jet's LONG.
				Assert.Empty(Start(db));
				bool changed;
				db.Database.UpdateEvent(Events.Call("Hall", 7, new DateTime(2026, 12, 3, 13, 4, 5)), out changed);
				Events.Until(() => db.Database.GetHistoricalCount(EventGroup.Call, DateTime.MinValue, DateTime.MaxValue) == 1);
				// Assert.Equal compares the int 7 with the object read from column 2, so a value
				// read back as a 64-bit long would not be equal.
				Assert.Equal(7, db.Database.GetHistoricalEvents(EventGroup.Call, DateTime.MinValue, DateTime.MaxValue).Tables[0].Rows[0][2]);

				// A file whose extension is in capitals gets its backup the same way.
				db.Sql("UPDATE [Database Version] SET [Database Version] = '1.0'");
				// The backup name is the base name plus "0.old" plus the original extension:
				// logging.mdb gives logging0.old.mdb, and LOG.MDB gives LOG0.old.MDB with its
				// capitals kept.
				File.Copy(db.File, Path.Combine(db.Folder, "LOG.MDB"));
				db.Database.DatabaseFile = Path.Combine(db.Folder, "LOG.MDB");
				Assert.Equal(new[] { "The database was converted; the original is kept as LOG0.old.MDB, the converted one is LOG.MDB." },
					Status(() => db.Database.DatabaseVersionUpgrade()));
				// Points the server back at the test's own file for the rest of the run.
				db.Database.DatabaseFile = db.File;
			}
		}

		[Fact]
		public void TheDatabaseAndAnOverflowFileReachTheirCriticalSize()
		{
			// 4900 events of 215 bytes are over 1 MB.
			using (TestDatabase db = new TestDatabase("WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 4899) " +
				"INSERT INTO [General Events] SELECT 'Hall', 'Evacuation set', datetime('2026-12-03 13:04:05', '+' || i || ' seconds'), NULL, NULL, i FROM n"))
			{
				// Both limits are set to 1, which the 4900 inserted rows exceed.
				db.Database.DatabaseCriticalSize = 1;
				db.Database.UpdateExpirationValue(EventGroup.NumberOfGroups, Column.OverflowFileCriticalSize, 1);
				List<CriticalSizeSource> reached = new List<CriticalSizeSource>();
				db.Database.CriticalSizeReached += (sender, arguments) => reached.Add(arguments.Source);
				db.Database.Initialize();
				// Only the database is reported here, because general.csv is not written until
				// afterwards.
				Assert.Equal(new[] { CriticalSizeSource.Database }, reached.ToArray());

				// 1,100,000 bytes is more than 1 MiB (1,048,576 bytes), so the overflow file also
				// passes its limit.
				File.WriteAllBytes(Path.Combine(db.Folder, "general.csv"), new byte[1100000]);
				Events.Until(() => reached.Contains(CriticalSizeSource.OverflowFile));
			}
		}

		/// <summary>The server started on the file its options name: the database access events
		/// it raises (a message box it shows is closed).</summary>
		private static DatabaseAccessError[] Start(TestDatabase db)
		{
			db.Restart();
			List<DatabaseAccessError> causes = new List<DatabaseAccessError>();
			db.Database.DatabaseAccess += (sender, arguments) => causes.Add(arguments.Cause);
			// Tick of a Windows Forms timer runs on the thread's message loop, which a modal
			// dialog keeps pumping. Every 100 ms it closes each modal form, so Initialize does not
			// wait on a message box. ToArray copies the list first, because closing a form changes
			// OpenForms.
			Timer closer = new Timer();
			closer.Interval = 100;
			closer.Tick += (sender, arguments) => { foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToArray()) form.Close(); };
			closer.Start();
			db.Initialize();
			// Stops the timer so that it closes no forms in later tests.
			closer.Dispose();
			return causes.ToArray();
		}

		/// <summary>The server's status after action, with its main window there as at the server's
		/// start; the status is put back to OK and the window taken away after.</summary>
		private static string[] Status(Action action)
		{
			ServerApplication server = ServerApplication.getInstance();
			// The fields are private, so they are reached by reflection; mainWindow is set only
			// for the duration of the action.
			FieldInfo mainWindow = typeof(ServerApplication).GetField("mainWindow", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo status = typeof(ServerApplication).GetField("status", BindingFlags.NonPublic | BindingFlags.Instance);
			using (MainWindow window = new MainWindow())
			{
				mainWindow.SetValue(server, window);
				try
				{
					action();
					string[] text;
					bool error;
					server.GetStatus(out text, out error);
					return text;
				}
				finally
				{
					mainWindow.SetValue(server, null);
					// The status enum type is not named here, so the value 0 is built from the
					// field's own type.
					status.SetValue(server, Enum.ToObject(status.FieldType, 0));
				}
			}
		}
	}
}
