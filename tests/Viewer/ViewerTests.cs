using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Client = Ixdalin.Praesideo.LoggingApplication.Client;
using Tests.Server;
using Tests.ServerProgram;
using Xunit;

namespace Tests.Viewer
{
	/// <summary>
	/// The viewer's jobs as a user does them, against the server program run in the test (ServerHost)
	/// with the system Hall played on localhost.
	/// </summary>
	public class ViewerTests
	{
		private const string HALL = "INSERT INTO [Configured Systems] VALUES (1, 'Hall', 'localhost')";
		private static readonly DateTime T = new DateTime(2026, 12, 13, 10, 0, 0);
		private const string NO_CONTACT = "No contact with the logging server.";

		private static string General(string system, int id, string time)
		{
			return string.Format("INSERT INTO [General Events] VALUES ('{0}', 'Evacuation set', '2026-12-13 {2}', NULL, NULL, {1})", system, id, time);
		}

		private static string Fault(string system, int id, string status, string time)
		{
			return string.Format("INSERT INTO [Fault Events] VALUES ('{0}', '{2}', 'Amplifier overload', '2026-12-13 {3}', 'Amp 1', NULL, NULL, NULL, NULL, NULL, NULL, 'Muted', {1}, 0)", system, id, status, time);
		}

		private static string Call(string system, int id, string time)
		{
			return string.Format("INSERT INTO [Call Events] VALUES ('{0}', 'Call start', {1}, '2026-12-13 {2}', 'Desk', 'Priority 100', {1})", system, id, time);
		}

		/// <summary>The server with Hall connected to the played system.</summary>
		private static ServerHost StartServer(PlayedSystem system, params string[] sql)
		{
			ServerHost server = ServerHost.Start(new[] { HALL }.Concat(sql).ToArray());
			Assert.StartsWith("LOGIN", system.Next());
			return server;
		}

		// Job 1

		[Fact]
		public void StartShowsNoContactThenRefreshConnectsAndShowsRecentEvents()
		{
			using (ViewerWindow viewer = new ViewerWindow("localhost:9451"))
			{
				viewer.Until(() => viewer.Get<Button>("loggingStatus").BackColor == Color.Red);
				Assert.Equal(new[] { NO_CONTACT }, viewer.StatusLines());
				using (PlayedSystem system = new PlayedSystem())
				using (ServerHost server = StartServer(system, Fault("Hall", 1, "New", "10:00:00"), Call("Hall", 2, "10:01:00"), General("Hall", 3, "10:02:00")))
				{
					viewer.Click("menuRefresh");
					viewer.Until(() => viewer.Rows("viewCallEvents") == 1);
					Assert.Equal(SystemColors.Control, viewer.Get<Button>("loggingStatus").BackColor);
					Assert.Equal(new[] { "&1 Logging Server", "&2 Hall" }, viewer.Systems());
					Assert.Equal(1, viewer.Rows("viewFaultEvents"));
					// Hall's event and the server's start.
					Assert.Equal(2, viewer.Rows("viewGeneralEvents"));
					Assert.Equal("Recent events: 1", viewer.Text("blockPanel"));
					Assert.Equal(new[] { "Logging server and viewer are OK." }, viewer.StatusLines());
				}
			}
		}
	
		// Job 2

		[Fact]
		public void NewEventsAppearLiveAndOldInactiveRowsDropPastTheMaximum()
		{
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system, General("Hall", 1, "10:00:00"), General("Hall", 2, "10:01:00")))
			{
				server.Run(host => LoggingApplicationDatabase.getInstance().DatabaseMaxRecentEvents = 2);
				using (ViewerWindow viewer = new ViewerWindow("localhost"))
				{
					viewer.Until(() => viewer.Rows("viewGeneralEvents") == 3);
					system.Event("7", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_GENERAL", "eventType=deNCStartup", "eventAddTime=2026-12-13T10:02:00");
					system.Event("8", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", "eventState=deNew", "eventAddTime=2026-12-13T10:03:00");
					viewer.Until(() => viewer.Rows("viewFaultEvents") == 1);
					// Newest first; Hall's oldest has gone, the server's start is another system's.
					Assert.Equal(new[] { "Logging Server", "Hall", "Hall" }, viewer.Column("viewGeneralEvents", 0));
					Assert.Equal(new[] { T.AddMinutes(2).ToString(), T.AddMinutes(1).ToString() }, viewer.Column("viewGeneralEvents", 2).Skip(1));
				}
			}
		}
	
		// Job 3

		[Fact]
		public void HistoricalEventsComeWithProgressInBlocks()
		{
			// 10001 events of Hall a second apart from T: one block of 10000 and one of 1.
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system, "WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 10000) " +
				"INSERT INTO [General Events] SELECT 'Hall', 'Evacuation set', datetime('2026-12-13 10:00:00', '+' || i || ' seconds'), NULL, NULL, i FROM n"))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				viewer.Until(() => viewer.Systems().Length == 2);
				viewer.On(() => viewer.Get<TabControl>("mainPage").SelectedIndex = 2);
				viewer.Click("menuHistoricalEvents");
				Client.DateSelectionWindow dates = viewer.Dialog<Client.DateSelectionWindow>();
				// Start after end: swapped.
				viewer.On(() => dates.StartDate = T.AddHours(3));
				viewer.On(() => dates.EndDate = T);
				viewer.Later(((Button)dates.AcceptButton).PerformClick);
				viewer.Dialog<Client.ProgressWindow>();
				viewer.Until(() => viewer.Text("blockPanel") == "Showing events 1 - 10000");
				Assert.Equal("Historical events: 10001", viewer.Text("recordsPanel"));
				Assert.Equal(10000, viewer.Rows("viewGeneralEvents"));
				viewer.Click("nextBlockButton");
				viewer.Until(() => viewer.Text("blockPanel") == "Showing events 10001 - 10001");
				Assert.Equal(new[] { T.AddSeconds(10000).ToString() }, viewer.Column("viewGeneralEvents", 2));
				Assert.False(viewer.On(() => viewer.Get<Button>("nextBlockButton").Enabled));
				viewer.Click("previousBlockButton");
				viewer.Until(() => viewer.Text("blockPanel") == "Showing events 1 - 10000");
			}
		}
	}
}
