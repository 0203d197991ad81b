using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
				db.Database.DatabaseFile = db.File + ".missing";
				Assert.Equal(new[] { DatabaseAccessError.DatabaseNotAccessible }, Start(db));
				db.Database.DatabaseFile = db.File;
				File.SetAttributes(db.File, FileAttributes.ReadOnly);
				Assert.Equal(new[] { DatabaseAccessError.DatabaseNotAccessible }, Start(db));
			}
		}

		[Fact]
		public void TheDatabaseAndAnOverflowFileReachTheirCriticalSize()
		{
			// 4900 events of 215 bytes are over 1 MB.
			using (TestDatabase db = new TestDatabase("WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 4899) " +
				"INSERT INTO [General Events] SELECT 'Hall', 'Evacuation set', datetime('2026-12-03 13:04:05', '+' || i || ' seconds'), NULL, NULL, i FROM n"))
			{
				db.Database.DatabaseCriticalSize = 1;
				db.Database.UpdateExpirationValue(EventGroup.NumberOfGroups, Column.OverflowFileCriticalSize, 1);
				List<CriticalSizeSource> reached = new List<CriticalSizeSource>();
				db.Database.CriticalSizeReached += (sender, arguments) => reached.Add(arguments.Source);
				db.Database.Initialize();
				Assert.Equal(new[] { CriticalSizeSource.Database }, reached.ToArray());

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
			Timer closer = new Timer();
			closer.Interval = 100;
			closer.Tick += (sender, arguments) => { foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToArray()) form.Close(); };
			closer.Start();
			db.Database.Initialize();
			closer.Dispose();
			return causes.ToArray();
		}
	}
}
