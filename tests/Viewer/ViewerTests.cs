/*
 * These tests drive the viewer's main window through ViewerWindow, against a server started in
 * this process (ServerHost) and a PlayedSystem that plays the configured system Hall. Each test
 * seeds the server's database with insert strings from General, Fault and Call. StartServer always
 * adds the HALL row and waits for Hall's login. The test then clicks menus and buttons and waits
 * with Until for grid rows, panel texts or status colours. ShowHistory, LogOn, Options and Print
 * fill the viewer's dialogs as a user would, and Strip makes the printed text comparable without
 * its white space.
 */
using System;
using System.Data;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Ixdalin.Praesideo.LoggingApplication.Library;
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
		/// <summary>
		/// Every server started here gets this row first, so Hall, with id 1, is the one configured
		/// system.
		/// </summary>
		private const string HALL = "INSERT INTO [Configured Systems] VALUES (1, 'Hall', 'localhost')";
		/// <summary>
		/// Seeded rows are written on this day as clock times, so an expected value is T plus an
		/// offset: a row at 10:02:00 shows as T.AddMinutes(2).ToString().
		/// </summary>
		private static readonly DateTime T = new DateTime(2026, 12, 13, 10, 0, 0);
		private const string NO_CONTACT = "No contact with the logging server.";

		/// <summary>
		/// Builds the insert for one general event of the given system.
		/// </summary>
		private static string General(string system, int id, string time)
		{
			// Note the placeholder order: the time fills {2} and the id the last column, so
			// General("Hall", 3, "10:02:00") gives a Hall row at 10:02:00 ending in 3.
			return string.Format("INSERT INTO [General Events] VALUES ('{0}', 'Evacuation set', '2026-12-13 {2}', NULL, NULL, {1})", system, id, time);
		}

		/// <summary>
		/// Builds the insert for one fault event; status is what the fault filter tests look at.
		/// </summary>
		private static string Fault(string system, int id, string status, string time)
		{
			// The status ("New", "Reset") goes to the second column, which Column(grid, 1) reads
			// back.
			return string.Format("INSERT INTO [Fault Events] VALUES ('{0}', '{2}', 'Amplifier overload', '2026-12-13 {3}', 'Amp 1', NULL, NULL, NULL, NULL, NULL, NULL, 'Muted', {1}, 0)", system, id, status, time);
		}

		/// <summary>
		/// Builds the insert for one call event.
		/// </summary>
		private static string Call(string system, int id, string time)
		{
			// The id fills both the third column and the last, which is why the export expects "2"
			// as the third value.
			return string.Format("INSERT INTO [Call Events] VALUES ('{0}', 'Call start', {1}, '2026-12-13 {2}', 'Desk', 'Priority 100', {1})", system, id, time);
		}

		/// <summary>The server with Hall connected to the played system.</summary>
		private static ServerHost StartServer(PlayedSystem system, params string[] sql)
		{
			// HALL comes before the test's rows, so any seeded event's system already exists.
			ServerHost server = ServerHost.Start(new[] { HALL }.Concat(sql).ToArray());
			// LOGIN as the played system's first line means the server has connected to Hall, so
			// events sent after this reach it.
			Assert.StartsWith("LOGIN", system.Next());
			return server;
		}

		[Fact]
		public void StartShowsNoContactThenRefreshConnectsAndShowsRecentEvents()
		{
			// The server in this process stops after the viewer has closed: unloading its domain
			// would fail the viewer's calls with AppDomainUnloadedException, which a viewer in a
			// process of its own never gets.
			ServerHost server = null;
			// The server stays null when the test fails before starting it; the finally disposes
			// it only if it was started.
			try
			{
				using (PlayedSystem system = new PlayedSystem())
				using (ViewerWindow viewer = new ViewerWindow("localhost:9451"))
				{
					// The viewer was pointed at a server that is not running yet, so its status
					// button turns red.
					viewer.Until(() => viewer.Get<Button>("loggingStatus").BackColor == Color.Red);
					Assert.Equal(new[] { NO_CONTACT }, viewer.StatusLines());
					// The keep-alive thread tries the server again after a minute, quietly.
					Thread.Sleep(65000);
					// One event of each kind, so all three grids get a row.
					server = StartServer(system, Fault("Hall", 1, "New", "10:00:00"), Call("Hall", 2, "10:01:00"), General("Hall", 3, "10:02:00"));
					viewer.Click("menuRefresh");
					// The call grid is waited on, and the other grids are asserted after it.
					viewer.Until(() => viewer.Rows("viewCallEvents") == 1);
					Assert.Equal(SystemColors.Control, viewer.Get<Button>("loggingStatus").BackColor);
					// The server itself is listed first and Hall second, each with its accelerator
					// prefix.
					Assert.Equal(new[] { "&1 Logging Server", "&2 Hall" }, viewer.Systems());
					Assert.Equal(1, viewer.Rows("viewFaultEvents"));
					// Hall's event and the server's start.
					Assert.Equal(2, viewer.Rows("viewGeneralEvents"));
					Assert.Equal("Recent events: 1", viewer.Text("blockPanel"));
					Assert.Equal(new[] { "Logging server and viewer are OK." }, viewer.StatusLines());
				}
			}
			finally
			{
				// Disposed only here, after the viewer's using block has closed the viewer.
				if (server != null)
				{
					server.Dispose();
				}
			}
		}
	
		[Fact]
		public void NewEventsAppearLiveAndOldInactiveRowsDropPastTheMaximum()
		{
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system, General("Hall", 1, "10:00:00"), General("Hall", 2, "10:01:00")))
			{
				// Runs in the server's domain: with a maximum of 2, a third Hall event pushes out
				// Hall's oldest inactive row.
				server.Run(host => LoggingApplicationDatabase.getInstance().DatabaseMaxRecentEvents = 2);
				using (ViewerWindow viewer = new ViewerWindow("localhost"))
				{
					// Two Hall rows plus the server's own start event.
					viewer.Until(() => viewer.Rows("viewGeneralEvents") == 3);
					// Shown again and again, the recent events are still sent to the viewer once.
					viewer.Click("menuRefresh");
					viewer.Click("menuRecentEvents");
					viewer.Until(() => viewer.Rows("viewGeneralEvents") == 3);
					// Each server object must hold exactly one EventChanged handler. If refreshing
					// subscribed the viewer again, this count would grow and each event would
					// arrive twice.
					server.Run(host => Assert.All(ServerHost.Field<System.Collections.ArrayList>(LoggingApplicationServerArray.getInstance(), "servers").Cast<LoggingApplicationServer>(),
						each => Assert.Single(ServerHost.Field<MultiEventChangedEventHandler>(each, "EventChanged").GetInvocationList())));
					// The played system sends one new event of each group; the ids are the
					// system's own event numbers.
					system.Event("7", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_GENERAL", "eventType=deNCStartup", "eventAddTime=2026-12-13T10:02:00");
					system.Event("8", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", "eventState=deNew", "eventAddTime=2026-12-13T10:03:00");
					system.Event("9", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_CALL", "callId=5", "eventAddTime=2026-12-13T10:03:30");
					viewer.Until(() => viewer.Rows("viewFaultEvents") == 1 && viewer.Rows("viewCallEvents") == 1);
					// The first row of a grid is shown too, also in a tab not shown before.
					Assert.Equal(1, viewer.On(() => viewer.Get<Client.EventGrid>("viewFaultEvents").VisibleRowCount));
					// Tab 1 holds the calls; switching back afterwards leaves the fault tab for
					// the pixel check below.
					viewer.On(() => viewer.Get<TabControl>("mainPage").SelectedIndex = 1);
					Assert.Equal(1, viewer.On(() => viewer.Get<Client.EventGrid>("viewCallEvents").VisibleRowCount));
					viewer.On(() => viewer.Get<TabControl>("mainPage").SelectedIndex = 0);
					// Newest first; Hall's oldest has gone, the server's start is another system's.
					Assert.Equal(new[] { "Logging Server", "Hall", "Hall" }, viewer.Column("viewGeneralEvents", 0));
					// Skip(1) passes over the server's start row, whose time is the real start
					// time. Hall's rows were at 10:00, 10:01 and 10:02; with the maximum of 2, the
					// row at 10:00 dropped, leaving 10:02 and 10:01.
					Assert.Equal(new[] { T.AddMinutes(2).ToString(), T.AddMinutes(1).ToString() }, viewer.Column("viewGeneralEvents", 2).Skip(1));
					// A changed row is drawn again: the grid shows what it shows after a full redraw.
					system.Event("8", "actAcknowledged", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", "eventState=deAcknowledged", "eventAddTime=2026-12-13T10:03:00", "eventAckTime=2026-12-13T10:04:00");
					viewer.Until(() => viewer.Column("viewFaultEvents", 1)[0] == "Acknowledged");
					// Screen pixels taken after the update. If the changed row had not been
					// redrawn, the forced redraw below would change them and the comparison would
					// fail.
					byte[] shown = viewer.Shown("viewFaultEvents");
					viewer.On(() => { viewer.Get<Client.EventGrid>("viewFaultEvents").Invalidate(); return 0; });
					Assert.True(shown.SequenceEqual(viewer.Shown("viewFaultEvents")), "the changed row was not drawn again");
				}
			}
		}
	
		[Fact]
		public void HistoricalEventsComeWithProgressInBlocks()
		{
			// 10001 events of Hall a second apart from T: one block of 10000 and one of 1.
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system, "WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 10000) " +
				"INSERT INTO [General Events] SELECT 'Hall', 'Evacuation set', datetime('2026-12-13 10:00:00', '+' || i || ' seconds'), NULL, NULL, i FROM n"))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				// Two Systems entries mean the viewer has connected and read the system list.
				viewer.Until(() => viewer.Systems().Length == 2);
				// Tab 2 holds the general events.
				viewer.On(() => viewer.Get<TabControl>("mainPage").SelectedIndex = 2);
				// Start after end: swapped.
				ShowHistory(viewer, T.AddHours(3), T);
				// Waiting for the progress window proves that retrieval shows progress.
				viewer.Dialog<Client.ProgressWindow>();
				viewer.UntilRetrieved(() => viewer.Text("blockPanel") == "Showing events 1 - 10000");
				// The total counts all 10001 rows, while the grid holds only the first block of
				// 10000.
				Assert.Equal("Historical events: 10001", viewer.Text("recordsPanel"));
				Assert.Equal(10000, viewer.Rows("viewGeneralEvents"));
				viewer.Click("nextBlockButton");
				viewer.UntilRetrieved(() => viewer.Text("blockPanel") == "Showing events 10001 - 10001");
				// The second block holds only i = 10000, that is T plus 10000 seconds.
				Assert.Equal(new[] { T.AddSeconds(10000).ToString() }, viewer.Column("viewGeneralEvents", 2));
				// On the last block there is nothing further, so the next button is disabled.
				Assert.False(viewer.On(() => viewer.Get<Button>("nextBlockButton").Enabled));
				viewer.Click("previousBlockButton");
				viewer.UntilRetrieved(() => viewer.Text("blockPanel") == "Showing events 1 - 10000");
			}
		}
	
		/// <summary>Chooses the period of the historical events as the user does.</summary>
		private static void ShowHistory(ViewerWindow viewer, DateTime start, DateTime end)
		{
			// The date window is modal, so the click is queued and Dialog waits for the window to
			// open.
			viewer.Click("menuHistoricalEvents");
			Client.DateSelectionWindow dates = viewer.Dialog<Client.DateSelectionWindow>();
			viewer.On(() => dates.StartDate = start);
			viewer.On(() => dates.EndDate = end);
			// Queued with Later: accepting starts the retrieval with its modal progress window,
			// which would block a waiting Invoke.
			viewer.Later(((Button)dates.AcceptButton).PerformClick);
		}

		[Fact]
		public void SystemsMenuFiltersRecentAndRequeriesHistoricalEvents()
		{
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system, General("Hall", 1, "10:00:00")))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				// Hall's event and the server's start.
				viewer.Until(() => viewer.Rows("viewGeneralEvents") == 2);
				viewer.On(() => viewer.Get<TabControl>("mainPage").SelectedIndex = 2);
				// Clicking the server's entry drops it from the filter, leaving Hall's row only.
				viewer.ClickSystem("&1 Logging Server");
				viewer.Until(() => viewer.Rows("viewGeneralEvents") == 1);
				Assert.Equal(new[] { "Hall" }, viewer.Column("viewGeneralEvents", 0));
				// The period from T to an hour ahead covers both rows, but the filter still leaves
				// only Hall's.
				ShowHistory(viewer, T, DateTime.Now.AddHours(1));
				viewer.UntilRetrieved(() => viewer.Text("recordsPanel") == "Historical events: 1");
				viewer.Click("menuAllSystems");
				// Choosing all systems runs the historical query again, now with the server's
				// start.
				viewer.UntilRetrieved(() => viewer.Text("recordsPanel") == "Historical events: 2");
				Assert.Equal(2, viewer.Rows("viewGeneralEvents"));
			}
		}

		/// <summary>The next command the system gets, its subscriptions aside.</summary>
		private static string Command(PlayedSystem system)
		{
			string line;
			// Skips SUBSCRIBE lines; returns the first other line, or null once the system sends
			// no more.
			while ((line = system.Next()) != null && line.StartsWith("SUBSCRIBE"))
			{
			}
			return line;
		}

		/// <summary>Fills the log on window and clicks its OK; true when it closed.</summary>
		private static bool LogOn(ViewerWindow viewer, string userName, string password)
		{
			// On a wrong password the same window stays open, so the next LogOn finds and fills it
			// again.
			Client.LogOnWindow window = viewer.Dialog<Client.LogOnWindow>();
			viewer.On(() => window.Controls["userName"].Text = userName);
			viewer.On(() => window.Controls["password"].Text = password);
			// Queued before the check below on the same UI thread, so the result is read after the
			// click has run.
			viewer.Later(((Button)window.AcceptButton).PerformClick);
			return viewer.On(() => window.DialogResult == DialogResult.OK);
		}

		[Fact]
		public void AcknowledgeAndResetAskForTheViewerUserUntilLogOff()
		{
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				// Stores the credentials in the server's database that the viewer's log on is
				// checked against.
				server.Run(host => LoggingApplicationDatabase.getInstance().UpdateUserNamePassword(UserType.NetworkController, "operator", "secret"));
				viewer.Until(() => viewer.Systems().Length == 2);
				viewer.Click("menuAcknowledge");
				Assert.False(LogOn(viewer, "operator", "wrong"));
				Assert.True(LogOn(viewer, "operator", "secret"));
				// Only the right password lets the acknowledge through to Hall.
				Assert.Equal("ACKALL", Command(system));
				// No log on window this time: the user stays logged on until menuLogOff.
				viewer.Click("menuReset");
				Assert.Equal("RESETALL", Command(system));

				// Hall gone: its command fails.
				system.Dispose();
				viewer.Until(() => viewer.Get<Button>("loggingStatus").BackColor == Color.Red);
				viewer.Click("menuReset");
				// Notice also answers the box, so Dispose finds no message left open.
				Assert.Equal("Not all fault events could be reset.", viewer.Notice());

				viewer.Click("menuLogOff");
				viewer.Click("menuAcknowledge");
				// After logging off, the user is asked again.
				Assert.False(LogOn(viewer, "operator", "wrong"));
			}
		}
	
		[Fact]
		public void ShowActiveFaultsHidesResetFaults()
		{
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system, Fault("Hall", 1, "New", "10:00:00"), Fault("Hall", 2, "Reset", "10:01:00")))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				viewer.Until(() => viewer.Rows("viewFaultEvents") == 2);
				// Hides faults in the Reset state, leaving the New one.
				viewer.Click("hideShowEventButton");
				viewer.Until(() => viewer.Rows("viewFaultEvents") == 1);
				Assert.Equal(new[] { "New" }, viewer.Column("viewFaultEvents", 1));
				Assert.Equal("Show all faults", viewer.Text("hideShowEventButton"));
				viewer.Click("menuAllSystems");
				// Waits for the menu change to finish, then checks that the fault filter still
				// holds.
				viewer.Until(() => viewer.On(() => viewer.Get<ToolStripMenuItem>("menuAllSystems").Checked));
				Assert.Equal(1, viewer.Rows("viewFaultEvents"));
				viewer.Click("hideShowEventButton");
				viewer.Until(() => viewer.Rows("viewFaultEvents") == 2);
				Assert.Equal("Show active faults", viewer.Text("hideShowEventButton"));
			}
		}

		[Fact]
		public void ExportWritesTheVisibleTabAsCsv()
		{
			string file = Path.Combine(Path.GetTempPath(), "viewer-export.csv");
			// Removes any earlier export, so the wait below sees only this one.
			File.Delete(file);
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system, Fault("Hall", 1, "New", "10:00:00"), Call("Hall", 2, "10:01:00")))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				viewer.Until(() => viewer.Rows("viewCallEvents") == 1);
				// Tab 1 holds the calls, so only the call row is exported.
				viewer.On(() => viewer.Get<TabControl>("mainPage").SelectedIndex = 1);
				viewer.Click("menuExport");
				// The save dialog is found by its title.
				Form dialog = viewer.Dialog<Form>(form => form.Text == "Save As");
				// Mono's save dialog: its file name box and its Save button.
				FileDialog save = ViewerWindow.Field<FileDialog>(dialog, "owner");
				// The file name is typed into the dialog's own box, as a user does.
				viewer.On(() => ViewerWindow.Field<ComboBox>(save, "fileNameComboBox").Text = file);
				viewer.Later(ViewerWindow.Field<Button>(save, "openSaveButton").PerformClick);
				// The file can exist before the dialog has closed, so both are waited for.
				viewer.Until(() => File.Exists(file) && !dialog.Visible);
				// The UI thread is done writing.
				viewer.On(() => 0);
				// One line with no header; each value is quoted and the values are joined by
				// commas.
				Assert.Equal(new[] { string.Join(",", new[] { "Hall", "Call start", "2", T.AddMinutes(1).ToString(), "Desk", "Priority 100" }.Select(v => "\"" + v + "\"")) },
					File.ReadAllLines(file));
			}
		}

		[Fact]
		public void PrintWritesTheVisibleTabOverAsManyPagesAsItNeeds()
		{
			// 150 events of Hall, more than a page holds.
			// In the tests' store of options, where the server reads them, also when this test runs first.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Tests.Database.TestDatabase).TypeHandle);
			// Set above the 151 rows, so none of them is dropped from the recent events.
			new DatabaseOptions().MaxRecentEvents = 1000;
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system, "WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 150) " +
				"INSERT INTO [General Events] SELECT 'Hall', 'Evacuation set', datetime('2026-12-13 10:00:00', '+' || i || ' seconds'), NULL, NULL, i FROM n"))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				// 150 Hall rows plus the server's start.
				viewer.Until(() => viewer.Rows("viewGeneralEvents") == 151);
				viewer.On(() => viewer.Get<TabControl>("mainPage").SelectedIndex = 2);
				// What the grid shows: its caption, the headers and rows of its visible columns.
				string[] shown = viewer.On(() => {
					Client.EventGrid grid = viewer.Get<Client.EventGrid>("viewGeneralEvents");
					// Columns of width 0 are hidden and not printed, so they are left out.
					DataGridColumnStyle[] columns = grid.TableStyles[0].GridColumnStyles.Cast<DataGridColumnStyle>().Where(column => column.Width > 0).ToArray();
					return new[] { "PA Logging Application - General", grid.CaptionText }.Concat(columns.Select(column => column.HeaderText))
						.Concat(((DataView)grid.DataSource).Cast<DataRowView>().Select(row => string.Concat(columns.Select(column => row[column.MappingName].ToString())))).ToArray();
				});
				// Print returns once a new PDF holds the last row, so the whole document is there.
				string text = Print(viewer, shown.Last());
				int at = 0;
				foreach (string line in shown)
				{
					// Each expected line must appear after the one before it, which checks both
					// content and order.
					at = text.IndexOf(Strip(line), at);
					Assert.True(at >= 0, line);
				}
				// pdftotext ends each page with a form feed, so more than one means at least two
				// pages.
				Assert.True(text.Count(c => c == '\f') > 1, "one page");
				// The main window is enabled again once printing has finished.
				Assert.True(viewer.On(() => viewer.Window.Enabled));
			}
		}

		[Fact]
		public void PrintCutsARowTallerThanAPageOffAtThePagesEnd()
		{
			// Extra information that, wrapped in its column, is taller than a page.
			string tall = string.Join(" ", Enumerable.Range(1, 3000).Select(i => "w" + i));
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system, "INSERT INTO [General Events] VALUES ('Hall', 'Evacuation set', '2026-12-13 10:00:00', NULL, '" + tall + "', 1)"))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				viewer.Until(() => viewer.Rows("viewGeneralEvents") == 2);
				viewer.On(() => viewer.Get<TabControl>("mainPage").SelectedIndex = 2);
				// On a page of its own, after the server's start on the first.
				Assert.Matches(@"LoggingServerstarted.*\f-2-.*HallEvacuationset.*w1w2w3", Print(viewer, "w1w2w3"));
				Assert.True(viewer.On(() => viewer.Window.Enabled));
			}
		}

		/// <summary>
		/// Prints the visible tab through File, Print and the dialog's OK; the text of the PDF the
		/// PDF printer writes to ~/PDF, once it holds last: in drawing order, with a column's
		/// wrapped lines joined.
		/// </summary>
		private static string Print(ViewerWindow viewer, string last)
		{
			// The folder the PDF printer writes to.
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
			Directory.CreateDirectory(folder);
			// Files already in the folder are excluded, so an older PDF cannot satisfy the wait.
			string[] before = Directory.GetFiles(folder);
			viewer.Click("menuPrint");
			Form dialog = viewer.Dialog<Form>(form => form.Text == "Print");
			viewer.Later(((Button)dialog.AcceptButton).PerformClick);
			string text = "";
			// Polls each new file until its text holds the stripped last line; text keeps the last
			// file read.
			ServerHost.Wait(() => Directory.GetFiles(folder).Except(before).Any(file => (text = PdfText(file)).Contains(Strip(last))));
			return text;
		}

		private static string PdfText(string file)
		{
			// -raw keeps content stream order and "-" writes to standard output; NFKC folds
			// compatibility characters such as ligatures into plain letters.
			return Strip(ServerProgramTests.Output("pdftotext", string.Format("-raw \"{0}\" -", file)).Normalize(NormalizationForm.FormKC));
		}

		/// <summary>Text without its white space, the form feeds between pages aside.</summary>
		private static string Strip(string text)
		{
			// Matches every white space character except the form feed, so "a b\n\fc" becomes
			// "ab\fc".
			return Regex.Replace(text, @"[^\S\f]", "");
		}

		[Fact]
		public void LoggingStatusListsTheServersStatusLines()
		{
			// No PlayedSystem yet, so the server cannot reach Hall.
			using (ServerHost server = ServerHost.Start(new[] { HALL }))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				viewer.Until(() => viewer.Get<Button>("loggingStatus").BackColor == Color.Red && viewer.Systems().Length == 2);
				Assert.Equal(new[] { "No connection with system Hall." }, viewer.StatusLines());
				// Once the played system exists, the server connects and the status returns to
				// normal.
				using (PlayedSystem system = new PlayedSystem())
				{
					viewer.Until(() => viewer.Get<Button>("loggingStatus").BackColor == SystemColors.Control);
					Assert.Equal(new[] { "Logging server and viewer are OK." }, viewer.StatusLines());
				}
			}
		}

		/// <summary>Enters a server name in the options window and clicks its OK.</summary>
		private static void Options(ViewerWindow viewer, string serverName)
		{
			viewer.Click("menuOptions");
			// Matched by the form's name.
			Form options = viewer.Dialog<Form>(form => form.Name == "OptionsWindow");
			viewer.On(() => options.Controls["textServer"].Text = serverName);
			viewer.Later(((Button)options.AcceptButton).PerformClick);
		}

		[Fact]
		public void OptionsKeepANewServerNameAndReconnect()
		{
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system))
			using (ViewerWindow viewer = new ViewerWindow("localhost"))
			{
				viewer.Until(() => viewer.Rows("viewGeneralEvents") == 1);
				// A server name where the viewer finds no server: the status turns red and the
				// grids empty, but the name is saved.
				Options(viewer, "localhost:9452");
				viewer.Until(() => viewer.Get<Button>("loggingStatus").BackColor == Color.Red && viewer.Rows("viewGeneralEvents") == 0);
				Assert.Equal("localhost:9452", Client.PersistentSettings.getInstance().ServerName);
				// A different name for the server that is running brings the rows back.
				Options(viewer, "127.0.0.1:9451");
				viewer.Until(() => viewer.Rows("viewGeneralEvents") == 1);
				Assert.Equal(SystemColors.Control, viewer.Get<Button>("loggingStatus").BackColor);
			}
		}

		[Fact]
		public void WindowColumnsAndSystemsAreKeptForTheNextStart()
		{
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost server = StartServer(system))
			{
				using (ViewerWindow viewer = new ViewerWindow("localhost"))
				{
					viewer.Until(() => viewer.Rows("viewGeneralEvents") == 1);
					viewer.On(() => viewer.Window.Bounds = new Rectangle(10, 20, 800, 600));
					viewer.On(() => viewer.Get<Client.EventGrid>("viewGeneralEvents").TableStyles[0].GridColumnStyles[0].Width = 123);
					// Unchecking the server's entry empties the general grid, and this selection
					// must survive the restart.
					viewer.ClickSystem("&1 Logging Server");
					viewer.Until(() => viewer.Rows("viewGeneralEvents") == 0);
				}
				// fresh false keeps the settings file the first viewer wrote.
				using (ViewerWindow viewer = new ViewerWindow("localhost", false))
				{
					// The bounds are restored only after the window is shown, so they are waited
					// for.
					viewer.Until(() => viewer.Systems().Length == 2 && viewer.Window.Bounds == new Rectangle(10, 20, 800, 600));
					Assert.Equal(0, viewer.Rows("viewGeneralEvents"));
					Assert.Equal(123, viewer.On(() => viewer.Get<Client.EventGrid>("viewGeneralEvents").TableStyles[0].GridColumnStyles[0].Width));
				}
			}
		}

		[Fact]
		public void AboutShowsTheProduct()
		{
			// The About window needs no server.
			using (ViewerWindow viewer = new ViewerWindow("localhost:9452"))
			{
				viewer.Click("menuAbout");
				AboutWindow about = viewer.Dialog<AboutWindow>();
				// The product name, a newline, then the word Version.
				Assert.StartsWith(BrandInfo.getInstance().ProductName + "\nVersion ", viewer.On(() => about.Controls["product"].Text));
				viewer.Later(((Button)about.AcceptButton).PerformClick);
				viewer.Until(() => !about.Visible);
			}
		}
	}
}
