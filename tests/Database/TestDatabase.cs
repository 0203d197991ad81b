using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Ixdalin.Praesideo.LoggingApplication.Server;

namespace Tests.Database
{
	/// <summary>
	/// A fresh log database made from the server's schema (logging.sql run by sqlite3, as the
	/// server's build does) in a temp folder that is also its overflow folder, and the server's
	/// LoggingApplicationDatabase singleton made anew on it the way the server finds its database
	/// at start: through DatabaseOptions. The options live in an isolated store in the tests' output
	/// folder, not the user's. Dispose stops the singleton's update threads and removes the folder.
	/// </summary>
	internal sealed class TestDatabase : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "logging-" + Guid.NewGuid().ToString("N"));

		static TestDatabase()
		{
			// Mono keeps a user's isolated stores under XDG_CONFIG_HOME.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "options"));
		}

		/// <summary>A new database; sql, if given, runs on it before the server opens it.</summary>
		public TestDatabase(params string[] sql)
		{
			Directory.CreateDirectory(Folder);
			Sql(".read " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logging.sql"),
				string.Format("UPDATE [Logging Expiration] SET [Overflow File Folder] = '{0}/'", Folder));
			Sql(sql);
			new DatabaseOptions().File = File;
			Start();
		}

		/// <summary>The singleton made anew from the options, as at the server's start.</summary>
		private static void Start()
		{
			FieldInfo singleton = typeof(LoggingApplicationDatabase).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static);
			singleton.SetValue(null, Activator.CreateInstance(typeof(LoggingApplicationDatabase), true));
		}

		/// <summary>The server stopped and started again on the same file.</summary>
		public void Restart()
		{
			Database.Dispose();
			Start();
		}

		/// <summary>
		/// The server's Initialize, waiting until each update thread it starts has read its recent
		/// events: that read replaces what was added to memory before it.
		/// </summary>
		public void Initialize()
		{
			Database.Initialize();
			FieldInfo thread = typeof(EventsAccess).GetField("updateThread", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (EventsAccess events in (EventsAccess[])typeof(LoggingApplicationDatabase).GetField("events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Database))
			{
				Thread update = events == null ? null : (Thread)thread.GetValue(events);
				if (update != null)
				{
					Events.Until(() => (update.ThreadState & (System.Threading.ThreadState.WaitSleepJoin | System.Threading.ThreadState.Stopped)) != 0);
				}
			}
		}

		public string File
		{
			get { return Path.Combine(Folder, "logging.mdb"); }
		}

		public LoggingApplicationDatabase Database
		{
			get { return LoggingApplicationDatabase.getInstance(); }
		}

		/// <summary>Runs SQL statements (or sqlite3 dot-commands) on the file with sqlite3.</summary>
		public void Sql(params string[] statements)
		{
			if (statements.Length == 0)
			{
				return;
			}
			ProcessStartInfo start = new ProcessStartInfo("sqlite3", string.Format("\"{0}\" \"{1}\"", File, string.Join("\" \"", statements)));
			start.UseShellExecute = false;
			using (Process sqlite = Process.Start(start))
			{
				sqlite.WaitForExit();
			}
		}

		public void Dispose()
		{
			try
			{
				Database.Dispose();
			}
			finally
			{
				Directory.Delete(Folder, true);
			}
		}
	}
}
