/*
 * Runs the server exe in a ServerHost and tests it from outside, as a user or a viewer would. The
 * test code inside host.Run executes in the server's domain. There it reaches private fields
 * through ServerHost.Field and ServerHost.Call. It acts on the window thread with Ui or, for
 * anything that opens a modal window, UiLater, then takes that window with Next and answers it.
 * PlayedSystem stands in for a network system on localhost, and viewers reach the server by
 * remoting on port 9451. Query and Windows read results through sqlite3 and xdotool.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Library;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Tests.Database;
using Tests.Server;
using Xunit;

namespace Tests.ServerProgram
{
	/// <summary>
	/// The server program as a user runs it: its start, status, windows, options, its service for
	/// viewers and its exit. Each test starts the exe in a ServerHost.
	/// </summary>
	public class ServerProgramTests
	{
		/// <summary>
		/// Alpha's address is localhost, where a PlayedSystem listens, so tests that start one see
		/// the server's LOGIN line.
		/// </summary>
		private const string ALPHA = "INSERT INTO [Configured Systems] VALUES (1, 'Alpha', 'localhost')";

		/// <summary>
		/// These static properties read the server's singletons, so they mean the running server
		/// only inside a host.Run body; outside it they would read the test domain's own statics.
		/// </summary>
		private static ServerApplication Application
		{
			get { return ServerApplication.getInstance(); }
		}

		private static LoggingApplicationDatabase Database
		{
			get { return LoggingApplicationDatabase.getInstance(); }
		}

		private static MainWindow Window
		{
			get { return ServerHost.Field<MainWindow>(Application, "mainWindow"); }
		}

		private static NotifyIcon Tray
		{
			get { return ServerHost.Field<NotifyIcon>(Application, "notifyIcon"); }
		}

		/// <summary>
		/// Compares against the server's own resource texts, not literals;
		/// Text("SM_BadUserNamePassword", "Beta") fills Beta into the format's first placeholder.
		/// </summary>
		private static string Text(string key, params object[] values)
		{
			return string.Format(Application.GetResourceString(key), values);
		}

		private static string[] Status(out bool error)
		{
			string[] status;
			Application.GetStatus(out status, out error);
			return status;
		}

		/// <summary>
		/// Activator.GetObject only builds a proxy; the Create call needs a TCP channel in the
		/// calling domain, which the server's domain has and the tests outside it register
		/// themselves.
		/// </summary>
		private static ILoggingApplicationServer Viewer()
		{
			return ((ILoggingApplicationFactory)Activator.GetObject(typeof(ILoggingApplicationFactory), "tcp://localhost:9451/LoggingApplicationFactory")).Create();
		}

		/// <summary>Clicks a menu item of the status window, as the user does.</summary>
		private static void Click(ServerHost server, string menuItem)
		{
			// UiLater, because the click may open a modal window and Invoke would then wait until
			// it closes; the test takes that window with Next.
			server.UiLater(() => ServerHost.Field<ToolStripMenuItem>(Window, menuItem).PerformClick());
		}

		private static void DoubleClickTray(ServerHost server)
		{
			// There is no mouse here, so the NotifyIcon's non-public OnDoubleClick is called
			// through reflection, raising the same event a real double-click does.
			server.UiLater(() => ServerHost.Call(Tray, "OnDoubleClick", EventArgs.Empty));
		}

		/// <summary>Takes the next window, which must be a message box with the given text, and answers it.</summary>
		private static void Notice(ServerHost server, string text, DialogResult answer = DialogResult.OK)
		{
			// Throws TimeoutException after 20 s if no window opens.
			Form notice = server.Next();
			// NoticeText gives "" for a window that is not a message box, so any other window
			// fails here.
			Assert.Equal(text, ServerHost.NoticeText(notice));
			server.Answer(notice, answer);
		}

		/// <summary>Shows a page of the options window, as clicking its tab does.</summary>
		private static void Page(ServerHost server, OptionsWindow options, string page)
		{
			server.Ui(() => ServerHost.Field<TabControl>(options, "pageControl").SelectedTab = ServerHost.Field<TabPage>(options, page));
		}

		/// <summary>Fills a user name and password window and clicks its OK.</summary>
		private static void Fill(ServerHost server, Form window, string userName, string password, string verify)
		{
			server.Ui(() =>
			{
				// Controls are looked up by name; a log-on window has no verify box, which is why
				// 633 passes null for it.
				window.Controls["userName"].Text = userName;
				window.Controls["password"].Text = password;
				if (window.Controls["verifyPassword"] != null)
				{
					window.Controls["verifyPassword"].Text = verify;
				}
			});
			// The click is queued, not waited for, because OK may show a notice modally, as at
			// 634.
			server.UiLater(() => ((Button)window.AcceptButton).PerformClick());
		}

		[Fact]
		public void StartConnectsSystemsAndServesViewersFromTheTray()
		{
			// The played system listens before the server starts and connects; the usings dispose
			// the host first, then the system.
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost host = ServerHost.Start(new[] { ALPHA }, "de"))
			{
				// Waiting for LOGIN makes sure the server has connected before any status is
				// checked.
				Assert.StartsWith("LOGIN", system.Next());
				host.Run(server =>
				{
					Assert.Empty(server.Notices);
					Assert.True(server.Running);
					Assert.Equal("de", Window.MainCulture.Name);
					Assert.False(Window.Visible);
					Assert.True(Tray.Visible);
					Assert.NotNull(Tray.Icon);
					bool error;
					// Exactly one status line, the OK text, and no error flag.
					Assert.Equal(new[] { Text("SM_LoggingServerOk") }, Status(out error));
					Assert.False(error);

					DataSet general, call, fault;
					int maxRecentEvents;
					Viewer().GetRecentEvents(out general, out call, out fault, out maxRecentEvents);
					Assert.Equal("Logging Server started", general.Tables[0].Rows[0]["Event Type"]);
					// GetObject makes no connection by itself; the call on the proxy is what shows
					// the second registered type is served.
					Activator.GetObject(typeof(ServerApplication.DetectorHelper), "tcp://localhost:9451/DetectorHelper").ToString();
				});
			}
		}

		[Fact]
		public void UnknownCultureGivesNoticeAndDefaultCulture()
		{
			using (ServerHost host = ServerHost.Start(new string[0], "xx-Nowhere"))
			{
				host.Run(server =>
				{
					// The culture notice came while the server started, so the watcher closed it
					// and kept its text; Single also proves there was no other.
					Assert.EndsWith("Using the default culture.", Assert.Single(server.Notices));
					Assert.True(server.Running);
					Assert.Equal(Thread.CurrentThread.CurrentUICulture, Window.MainCulture);
				});
			}
		}

		[Fact]
		public void SecondStartSaysAlreadyActiveAndExits()
		{
			// The second server finds the first active; its Main returns after its notice, which
			// ends Launch's wait through !main.IsAlive.
			using (ServerHost first = ServerHost.Start(new string[0]))
			using (ServerHost second = ServerHost.Start(new string[0]))
			{
				second.Run(server =>
				{
					Assert.False(server.Running);
					Assert.Equal(new[] { Text("LoggingServerAlreadyActive") }, server.Notices);
				});
				first.Run(server => Assert.True(server.Running));
			}
		}

		[Fact]
		public void StatusListsEachConditionUntilAConversionResultReplacesThem()
		{
			using (PlayedSystem beta = new PlayedSystem())
			{
				// Set before the server starts, so Beta's LOGIN gets this answer and its
				// connection is closed at once.
				beta.Answer = "OIERROR_BAD_CREDENTIALS";
				using (ServerHost host = ServerHost.Start(new[] {
					"INSERT INTO [Configured Systems] VALUES (1, 'Beta', 'localhost')",
					"INSERT INTO [Configured Systems] VALUES (1, 'Gamma', '127.0.0.4')" }))
				{
					host.Run(server =>
					{
						bool error;
						// Both failures arrive on their own threads, so the test waits until both
						// lines are listed; nothing listens at Gamma's address.
						ServerHost.Wait(() => Status(out error).Length == 2);
						string[] status = Status(out error);
						Assert.True(error);
						Assert.Contains(Text("SM_BadUserNamePassword", "Beta"), status);
						Assert.Contains(Text("SM_ConnectionLostPrefix", "Gamma"), status);

						// The tray paints a bitmap of its own, which it disposes when given another
						// icon: a status that stays an error must keep it for a paint meanwhile.
						System.Drawing.Bitmap shown = ServerHost.Field<System.Drawing.Bitmap>(Tray, "icon_bitmap");
						// Changing an option is what adds the options-changed line, the first of
						// the four after the two system lines.
						Database.DatabaseCriticalSize = 200;
						// The database's non-public raise methods fire its events as a real size
						// limit or access failure would.
						ServerHost.Call(Database, "OnCriticalSizeReached", new CriticalSizeReachedEventArgs(CriticalSizeSource.Database));
						ServerHost.Call(Database, "OnCriticalSizeReached", new CriticalSizeReachedEventArgs(CriticalSizeSource.OverflowFile));
						ServerHost.Call(Database, "OnDatabaseAccess", new DatabaseAccessEventArgs(DatabaseAccessError.DatabaseNotAccessible));
						status = Status(out error);
						Assert.Equal(new[] { Text("SM_OptionsChanged"), Text("SM_DatabaseCriticalSize"), Text("SM_OverflowFileCriticalSize"), Text("SM_DatabaseNotAccessible") },
							status.Skip(2).ToArray());
						// The status window shows each line followed by CRLF; read on the window
						// thread that owns the text box.
						server.Ui(() => Assert.Equal(string.Join("\r\n", status) + "\r\n", ServerHost.Field<TextBox>(Window, "loggingStatus").Text));
						// Reading Width of a disposed Bitmap throws, so this is the check that the
						// painted bitmap stayed alive.
						Assert.NotEqual(0, shown.Width);

						// The lost systems stay: no repeat of their loss would list them again.
						Application.DatabaseConversionFailed();
						// The conversion result replaces the four database lines but keeps the two
						// system lines, and stays an error.
						Assert.Equal(status.Take(2).Concat(new[] { Text("SM_DatabaseConversionFailed") }), Status(out error));
						Assert.True(error);
					});
				}
			}
		}

		[Fact]
		public void IncompatibleDatabaseEnablesConvertWhichConvertsIt()
		{
			// Dropping a column and setting version 1.0 leaves a database the server calls
			// incompatible, so it starts with only that status.
			using (ServerHost host = ServerHost.Start(new[] {
				"ALTER TABLE [Call Events] DROP COLUMN [CallID]", "UPDATE [Database Version] SET [Database Version] = '1.0'" }))
			{
				host.Run(server =>
				{
					bool error;
					Assert.Equal(new[] { Text("SM_DatabaseVersionNotCompatible") }, Status(out error));
					ToolStripMenuItem convert = ServerHost.Field<ToolStripMenuItem>(Window, "menuConvertDatabase");
					Assert.True(convert.Enabled);
					// Ui waits for the click handler, so the conversion has finished and the menu
					// item is disabled when the next line runs.
					server.Ui(() => convert.PerformClick());
					Assert.False(convert.Enabled);
					Assert.Equal(new[] { Text("SM_DatabaseConversionSuccess", Database.DatabaseFilenameBackup, Database.DatabaseFilenameOriginal) }, Status(out error));
					Assert.True(Database.DatabaseVersionCompatible);
				});
			}
		}

		[Fact]
		public void TrayDoubleClickOpensStatusWindowOnceTheServerUserLogsOn()
		{
			using (ServerHost host = ServerHost.Start(new string[0]))
			{
				host.Run(server =>
				{
					// No server user is stored yet, so the double-click opens the status window
					// without asking.
					DoubleClickTray(server);
					ServerHost.Wait(() => Window.Visible);
					// Closing only hides the window: the same mainWindow is shown again at 637.
					server.Ui(() => Window.Close());
					Assert.False(Window.Visible);

					// Once a server user exists, the double-click asks for it first.
					Database.UpdateUserNamePassword(UserType.LoggingServer, "admin", "secret");
					DoubleClickTray(server);
					Form logOn = server.Next();
					Fill(server, logOn, "admin", "wrong", null);
					// The wrong password gets a notice, and the same log-on window stays open for
					// the second try.
					Notice(server, Text("InvalidUsernamePassword"));
					Assert.False(Window.Visible);
					Fill(server, logOn, "admin", "secret", null);
					ServerHost.Wait(() => Window.Visible);
				});
			}
		}

		[Fact]
		public void OptionsAreStoredAndRaiseOptionsChanged()
		{
			using (ServerHost host = ServerHost.Start(new[] { ALPHA, "INSERT INTO [Configured Systems] VALUES (1, 'Beta', '127.0.0.5')" }))
			{
				host.Run(server =>
				{
					// Set by the flush at 685, which the test then waits for.
					bool contentChanged = false;
					Application.DatabaseContentChanged += (sender, arguments) => contentChanged = true;
					Click(server, "menuOptions");
					OptionsWindow options = (OptionsWindow)server.Next();
					DataSet connections = ServerHost.Field<DataSet>(options, "dataConnections");
					DataTable table = connections.Tables[connections.DataSetName];
					string configured = "SELECT [System Name] FROM [Configured Systems] ORDER BY 1";
					server.Ui(() =>
					{
						// As the grid does: the Delete key on a row, typing in a cell, typing in its
						// last line, which makes a new row.
						CurrencyManager rows = (CurrencyManager)options.BindingContext[connections, connections.DataSetName];
						// With Alpha and Beta listed, RemoveAt(1) drops Beta, and Rows[0] has
						// Alpha renamed to Echo; column 1 is the system name, as 667 reads back.
						rows.RemoveAt(1);
						table.Rows[0][1] = "Echo";
						rows.AddNew();
						((DataRowView)rows.Current)[1] = "Delta";
						rows.EndCurrentEdit();
					});
					// Grid edits reach the database file before OK is clicked; sqlite3 prints one
					// name per line in ORDER BY 1 order.
					ServerHost.Wait(() => Query(server.Database.File, configured) == "Delta\nEcho\n");

					server.Ui(() =>
					{
						ServerHost.Field<NumericUpDown>(options, "callEventsPeriod").Value = 5;
						ServerHost.Field<ComboBox>(options, "callEventsUnit").SelectedIndex = (int)ExpirationUnit.Week;
						ServerHost.Field<CheckBox>(options, "callEventsOverflow").Checked = false;
						ServerHost.Field<TextBox>(options, "overflowFileFolder").Text = "/tmp/";
						ServerHost.Field<TextBox>(options, "overflowCriticalSize").Text = "2000";
						// Setting Text in code clears Modified, so it is set afterwards, as typing
						// would, for the leave checks and OK to take the value.
						ServerHost.Field<TextBox>(options, "overflowCriticalSize").Modified = true;
						ServerHost.Field<TextBox>(options, "criticalSize").Text = "300";
						ServerHost.Field<TextBox>(options, "criticalSize").Modified = true;
						ServerHost.Field<TextBox>(options, "maxRecentEvents").Text = "500";
						ServerHost.Field<TextBox>(options, "maxRecentEvents").Modified = true;
					});

					Page(server, options, "databasePage");
					server.UiLater(() => ServerHost.Field<Button>(options, "flushEvents").PerformClick());
					// Flushing asks first; Yes lets it go on and raise DatabaseContentChanged.
					Notice(server, Text("FlushEventsConfirmation"), DialogResult.Yes);
					ServerHost.Wait(() => contentChanged);

					Page(server, options, "securityPage");
					server.UiLater(() => ServerHost.Field<Button>(options, "viewerUserNamePassword").PerformClick());
					Form viewer = server.Next();
					// The window's title begins with the prefix it was made with, as 784 shows for
					// "Server ".
					Assert.StartsWith("Viewer ", viewer.Text);
					Fill(server, viewer, "viewer", "secret1", "secret1");
					// Closed before the next click, as for a user: Mono's modal loop would run that
					// click, and the window it opens, before the viewer user is stored.
					ServerHost.Wait(() => !viewer.Visible);
					// Queued, because checking the box opens the server user window modally.
					server.UiLater(() => ServerHost.Field<CheckBox>(options, "useAuthentication").Checked = true);
					Fill(server, server.Next(), "admin", "secret2", "secret2");
					// The server user is stored only after its window has closed, so the test
					// polls for it.
					ServerHost.Wait(() => Database.getSecurity().GetUserName(UserType.LoggingServer) == "admin");
					Assert.Equal("viewer", Database.getSecurity().GetUserName(UserType.NetworkController));
					Assert.Equal("secret1", Database.getSecurity().GetPassword(UserType.NetworkController));

					// OK stores every option at once; the values below are read back from the
					// database.
					server.Ui(() => options.AcceptButton.PerformClick());
					ServerHost.Wait(() => !options.Visible);
					ExpirationInformation call = Database.GetExpirationInformation(EventGroup.Call);
					Assert.Equal(new object[] { 5, ExpirationUnit.Week, false, "/tmp/", 2000 },
						new object[] { call.Period, call.PeriodUnit, call.OverflowEnabled, call.OverflowFolder, call.CriticalSize });
					Assert.Equal(new[] { 300, 500 }, new[] { Database.DatabaseCriticalSize, Database.DatabaseMaxRecentEvents });
					// Leaving the grid's first cell keeps the first system enabled.
					Assert.Equal(new[] { "Logging Server", "Echo", "Delta" }, Database.ConnectionsSystemNames);
					bool error;
					Assert.Contains(Text("SM_OptionsChanged"), Status(out error));
				});
			}
		}

		[Fact]
		public void OptionsRefuseEmptyDuplicateAndOutOfRangeValues()
		{
			using (ServerHost host = ServerHost.Start(new[] { ALPHA, "INSERT INTO [Configured Systems] VALUES (1, 'Beta', '127.0.0.5')" }))
			{
				host.Run(server =>
				{
					Click(server, "menuOptions");
					OptionsWindow options = (OptionsWindow)server.Next();
					DataSet connections = ServerHost.Field<DataSet>(options, "dataConnections");
					DataTable table = connections.Tables[connections.DataSetName];
					// Found by name, so the grid's row order does not matter.
					DataRow alpha = table.Select("[System Name] = 'Alpha'")[0];
					// Queued, because the refused edit shows a modal notice; the row keeps its old
					// value.
					server.UiLater(() => alpha[1] = "");
					Notice(server, Text("ErrorConnectionsValueEmpty", Text("SystemName")));
					server.UiLater(() => alpha[2] = "127.0.0.5");
					Notice(server, Text("ErrorConnectionsValueNotUnique", Text("SystemNameOrIpAddress")));
					Assert.Equal(new object[] { "Alpha", "localhost" }, new[] { alpha[1], alpha[2] });

					// Checked on leaving each box, as the Tab key does; a refused box stays modified,
					// which keeps the window open. The recent events are shared by the server and the
					// two systems. Pasted text passes the key filter: a text that is no number is
					// refused like a number out of range.
					string[] fields = { "overflowCriticalSize", "criticalSize", "maxRecentEvents" };
					// One round of numbers just outside each range and one of text that is no
					// number: 99 < 100, 2049 > 2048, and 10001 > 10000 / 3, which is 3333 in
					// integer division.
					string[][] wrongs = { new[] { "99", "2049", "10001" }, new[] { "1OO", "2 GB", "all" } };
					string[] notices = { Text("InvalidOverFlowFileValues", 100, 5120), Text("InvalidDataBaseFileValues", 100, 2048), Text("InvalidMaxRecentEventsValues", 1, 10000 / 3) };
					// Kept to prove at 765 that none of the refused values was stored.
					int criticalSize = Database.DatabaseCriticalSize;
					foreach (string[] wrong in wrongs)
					for (int i = 0; i < fields.Length; i++)
					{
						string kept = null;
						server.Ui(() =>
						{
							kept = ServerHost.Field<TextBox>(options, fields[i]).Text;
							ServerHost.Field<TextBox>(options, fields[i]).Text = wrong[i];
							ServerHost.Field<TextBox>(options, fields[i]).Modified = true;
						});
						// Leave handlers are called by name; Notice waits until the handler's box
						// opens, so the shared i is read before the loop moves on.
						server.UiLater(() => ServerHost.Call(options, fields[i] + "_Leave", options, EventArgs.Empty));
						Notice(server, notices[i]);
						bool refused = false;
						server.Ui(() =>
						{
							// A refused box is one that is still Modified after its check.
							refused = ServerHost.Field<TextBox>(options, fields[i]).Modified;
							// The old text is restored and Modified cleared, so the next box and
							// the final OK are not refused for this one.
							ServerHost.Field<TextBox>(options, fields[i]).Text = kept;
							ServerHost.Field<TextBox>(options, fields[i]).Modified = false;
						});
						Assert.True(refused);
					}
					server.Ui(() => options.AcceptButton.PerformClick());
					ServerHost.Wait(() => !options.Visible);
					Assert.Equal(criticalSize, Database.DatabaseCriticalSize);
				});
			}
		}

		[Fact]
		public void UserNamePasswordWindowRefusesShortOrUnequalPasswords()
		{
			using (ServerHost host = ServerHost.Start(new string[0]))
			{
				host.Run(server =>
				{
					UserNamePasswordWindow window = null;
					Button ok = null;
					server.Ui(() =>
					{
						// Made on the window thread, which must own its handles for the Ui calls
						// below.
						window = new UserNamePasswordWindow("Server ");
						ok = (Button)window.AcceptButton;
					});
					Assert.Equal("Server User Name and Password", window.Text);
					// A 3-character user name, a 4-character password, and a verify that differs
					// only in case each keep OK disabled.
					string[][] refused = { new[] { "adm", "secret", "secret" }, new[] { "admin", "secr", "secr" }, new[] { "admin", "secret", "secreT" } };
					foreach (string[] input in refused)
					{
						server.Ui(() => { ServerHost.Field<TextBox>(window, "userName").Text = input[0]; ServerHost.Field<TextBox>(window, "password").Text = input[1]; ServerHost.Field<TextBox>(window, "verifyPassword").Text = input[2]; });
						Assert.False(ok.Enabled);
					}
					// Equal to the culture's eyes, not to the character: OK opens, and the click refuses.
					server.Ui(() => { ServerHost.Field<TextBox>(window, "password").Text = "caf\u00e9s"; ServerHost.Field<TextBox>(window, "verifyPassword").Text = "cafe\u0301s"; });
					Assert.True(ok.Enabled);
					// ShowDialog blocks, so it is queued, and Next hands back the same window.
					server.UiLater(() => window.ShowDialog());
					Assert.Same(window, server.Next());
					server.UiLater(() => ok.PerformClick());
					Notice(server, Text("Unequal_Passwords"));
					// The refusal leaves the window open; Cancel then closes it.
					Assert.True(window.Visible);
					server.Answer(window, DialogResult.Cancel);
				});
			}
		}

		[Fact]
		public void ViewersAreServedOverTcpAndGetChangesPushed()
		{
			// Port 0 lets the test domain listen on any free port, so the server can call back
			// into it with pushed changes; Full lets objects passed by reference be deserialized.
			Hashtable properties = new Hashtable();
			properties["port"] = 0;
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;
			TcpChannel channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), provider);
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost host = ServerHost.Start(new[] { ALPHA }))
			{
				ChannelServices.RegisterChannel(channel, false);
				try
				{
					ILoggingApplicationServer viewer = Viewer();
					// The repeater forwards each remote event to its local one; pushed collects
					// all three kinds in arrival order.
					EventRepeater repeater = new EventRepeater();
					BlockingCollection<object> pushed = new BlockingCollection<object>();
					repeater.StatusChangedLocally += (sender, arguments) => pushed.Add(arguments);
					repeater.EventChangedLocally += (sender, arguments) => pushed.Add(arguments);
					repeater.DatabaseContentChangedLocally += (sender, arguments) => pushed.Add("content");
					viewer.StatusChanged += repeater.StatusChangedEventHandler;
					viewer.EventChanged += repeater.EventChangedEventHandler;
					viewer.DatabaseContentChanged += repeater.DatabaseContentChangedEventHandler;

					// The server lists itself first, then each configured system.
					Assert.Equal(new[] { "Logging Server", "Alpha" }, viewer.SystemNames);
					viewer.KeepAlive();
					string[] status;
					bool error;
					viewer.GetStatus(out status, out error);
					Assert.False(error);
					// Storing a viewer user changes the options, and the status change is pushed
					// to this viewer.
					host.Run(server => Database.UpdateUserNamePassword(UserType.NetworkController, "viewer", "secret1"));
					object change;
					Assert.True(pushed.TryTake(out change, 10000));
					Assert.Contains("The options have changed", ((StatusChangedEventArgs)change).Status[0]);
					SHA1 sha1 = new SHA1CryptoServiceProvider();
					// LogOn takes the SHA-1 hash of the ASCII password, not the password.
					Assert.True(viewer.LogOn("viewer", sha1.ComputeHash(Encoding.ASCII.GetBytes("secret1"))));
					Assert.False(viewer.LogOn("viewer", sha1.ComputeHash(Encoding.ASCII.GetBytes("secret2"))));
					Assert.Equal("Reset", viewer.translateResetStatus());

					DataSet general, call, fault;
					int maxRecentEvents, count, blockSize;
					viewer.GetRecentEvents(out general, out call, out fault, out maxRecentEvents);
					// Only the server's start event has been logged so far.
					Assert.Equal(1, general.Tables[0].Rows.Count);
					viewer.GetHistoricalCount(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(2), EventGroup.General, out count, out blockSize);
					viewer.GetHistoricalEvents(EventGroup.General, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(2), out general);

					Assert.StartsWith("LOGIN", system.Next());
					viewer.AcknowledgeAllFaultEvents();
					viewer.ResetAllFaultEvents();
					string line;
					// The number of SUBSCRIBE lines before ACKALL is not fixed, so they are
					// skipped until it comes.
					while ((line = system.Next()) != "ACKALL")
					{
						Assert.StartsWith("SUBSCRIBE", line);
					}
					Assert.Equal("RESETALL", system.Next());

					host.Run(server => Application.DatabaseContentHasChanged());
					Assert.True(pushed.TryTake(out change, 10000));
					Assert.Equal("content", change);
					// PlayedSystem joins the fields with tabs after EVENT; a fault event comes
					// back as an array of one EventChangedEventArgs.
					system.Event("1", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverheatMute", "eventState=deNew");
					Assert.True(pushed.TryTake(out change, 10000));
					EventChangedEventArgs pushedEvent = Assert.Single((EventChangedEventArgs[])change);
					Assert.Equal(EventGroup.Fault, pushedEvent.Group);
					((IDisposable)viewer).Dispose();
				}
				finally
				{
					// Unregistered even on failure, so a later test can register its own channel.
					ChannelServices.UnregisterChannel(channel);
				}
			}
		}

		[Fact]
		public void ViewerGoneWithoutDisposeIsLetGo()
		{
			using (ServerHost host = ServerHost.Start(new string[0]))
			{
				// Short leases: a viewer's server lives on its calls, KeepAlive among them.
				host.Run(server =>
				{
					// Set in the server's domain, where the viewer's server object and its lease
					// live; the 100 ms poll lets an expired lease be noticed soon.
					LifetimeServices.LeaseTime = TimeSpan.FromSeconds(5);
					LifetimeServices.RenewOnCallTime = TimeSpan.FromSeconds(5);
					LifetimeServices.LeaseManagerPollTime = TimeSpan.FromMilliseconds(100);
				});
				// A client channel suffices: this viewer subscribes to nothing and is dropped
				// without Dispose.
				TcpClientChannel channel = new TcpClientChannel();
				ChannelServices.RegisterChannel(channel, false);
				try
				{
					Viewer().KeepAlive();
				}
				finally
				{
					ChannelServices.UnregisterChannel(channel);
				}
				host.Run(server =>
				{
					// Slot 0 holds this viewer's server until its 5 s lease runs out with no
					// further call, well within Wait's 60 s.
					Assert.NotNull(LoggingApplicationServerArray.getInstance()[0]);
					ServerHost.Wait(() => LoggingApplicationServerArray.getInstance()[0] == null);
				});
			}
		}

		[Fact]
		public void AboutAndExitAfterConfirmation()
		{
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost host = ServerHost.Start(new[] { ALPHA }))
			{
				Assert.StartsWith("LOGIN", system.Next());
				host.Run(server =>
				{
					DoubleClickTray(server);
					ServerHost.Wait(() => Window.Visible);
					Click(server, "menuAbout");
					// The About window is modal and is closed through its result.
					server.Answer(Assert.IsType<AboutWindow>(server.Next()), DialogResult.OK);

					Click(server, "menuExit");
					// No keeps the server running; only Yes exits.
					Notice(server, Text("ExitConfirmation"), DialogResult.No);
					Assert.True(server.Running);
					Click(server, "menuExit");
					Notice(server, Text("ExitConfirmation"), DialogResult.Yes);
					// Tells Stop that the server has exited already, so it does not exit it again.
					server.Exited = true;
				});
				// The systems are disconnected after the event is written.
				Assert.True(system.Closed.WaitOne(30000));
				// The database is read from outside through sqlite3 once the system's connection
				// has closed.
				host.Run(server => Assert.Contains("Logging Server stopped", Query(server.Database.File, "SELECT [Event Type] FROM [General Events]")));
			}
		}

		[Fact]
		public void ExitEndsTheServersOwnProcessAndFreesItsPort()
		{
			// As a user runs it: its own process, its icon in a tray, clicked with xdotool.
			using (TestDatabase database = new TestDatabase())
			using (Process tray = Process.Start("trayer", "--edge top --align left --widthtype pixel --width 40 --heighttype pixel --height 40"))
			{
				string bin = AppDomain.CurrentDomain.BaseDirectory;
				ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, ServerHost.EXE) + "\"");
				start.UseShellExecute = false;
				// The server runs in the database's folder, as Launch does for a hosted server.
				start.WorkingDirectory = database.Folder;
				start.RedirectStandardError = true;
				// Windows an earlier test left open, with the names the server's windows take.
				string[] old = Windows("^PA Logging Application");
				using (Process server = Process.Start(start))
				{
					// Standard error is read while the server runs, so a full pipe cannot stall
					// it.
					Task<string> errors = server.StandardError.ReadToEndAsync();
					try
					{
						// The icon shows once the server runs; its double-click opens the status window.
						string window = null;
						// Double-clicks the tray icon until a new status window appears, since the
						// icon shows only once the server runs.
						ServerHost.Wait(() => Output("xdotool", "search --name ^panel$ windowraise mousemove 14 14 click --repeat 2 --delay 80 1") != null &&
							(window = Windows("^PA Logging Application V").Except(old).FirstOrDefault()) != null);
						// alt+f then x opens the File menu and picks Exit.
						Output("xdotool", "windowfocus --sync " + window + " key --delay 300 alt+f x");
						ServerHost.Wait(() => Windows("^PA Logging Application$").Except(old).Any());
						// Return answers the exit confirmation with its default button.
						Output("xdotool", "key Return");
						Assert.True(server.WaitForExit(20000), "the server did not end");
						Assert.Equal(0, server.ExitCode);
						// Nothing but the line Mono's X11 driver writes at some starts.
						Assert.Equal("", errors.Result.Replace("Could not set X locale modifiers\n", ""));
						// Nothing listens on 9451 any more, so connecting throws.
						Assert.Throws<SocketException>(() => new TcpClient("localhost", 9451));
					}
					finally
					{
						// Kills a server that did not end, so the test leaves no process behind.
						if (!server.HasExited)
						{
							server.Kill();
						}
						tray.Kill();
					}
				}
			}
		}

		private static string[] Windows(string name)
		{
			// xdotool prints one window id per line; no match gives an empty array.
			return Output("xdotool", "search --onlyvisible --name \"" + name + "\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private static string Query(string file, string sql)
		{
			// sqlite3 prints each row on a line of its own, so a column reads back as
			// "Delta\nEcho\n".
			return Output("sqlite3", string.Format("\"{0}\" \"{1}\"", file, sql));
		}

		/// <summary>What a program writes to its standard output.</summary>
		internal static string Output(string program, string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo(program, arguments);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process process = Process.Start(start))
			{
				// Output is read to its end before waiting, so the program cannot block on a full
				// pipe.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}
	}
}
