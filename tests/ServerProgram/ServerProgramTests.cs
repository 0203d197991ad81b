using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Library;
using Ixdalin.Praesideo.LoggingApplication.Server;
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
		private const string ALPHA = "INSERT INTO [Configured Systems] VALUES (1, 'Alpha', 'localhost')";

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

		private static ILoggingApplicationServer Viewer()
		{
			return ((ILoggingApplicationFactory)Activator.GetObject(typeof(ILoggingApplicationFactory), "tcp://localhost:9451/LoggingApplicationFactory")).Create();
		}

		/// <summary>Clicks a menu item of the status window, as the user does.</summary>
		private static void Click(ServerHost server, string menuItem)
		{
			server.UiLater(() => ServerHost.Field<ToolStripMenuItem>(Window, menuItem).PerformClick());
		}

		private static void DoubleClickTray(ServerHost server)
		{
			server.UiLater(() => ServerHost.Call(Tray, "OnDoubleClick", EventArgs.Empty));
		}

		/// <summary>Takes the next window, which must be a message box with the given text, and answers it.</summary>
		private static void Notice(ServerHost server, string text, DialogResult answer = DialogResult.OK)
		{
			Form notice = server.Next();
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
				window.Controls["userName"].Text = userName;
				window.Controls["password"].Text = password;
				if (window.Controls["verifyPassword"] != null)
				{
					window.Controls["verifyPassword"].Text = verify;
				}
			});
			server.UiLater(() => ((Button)window.AcceptButton).PerformClick());
		}

		// Job 1

		[Fact]
		public void StartConnectsSystemsAndServesViewersFromTheTray()
		{
			using (PlayedSystem system = new PlayedSystem())
			using (ServerHost host = ServerHost.Start(new[] { ALPHA }, "de"))
			{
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
					Assert.Equal(new[] { Text("SM_LoggingServerOk") }, Status(out error));
					Assert.False(error);

					DataSet general, call, fault;
					int maxRecentEvents;
					Viewer().GetRecentEvents(out general, out call, out fault, out maxRecentEvents);
					Assert.Equal("Logging Server started", general.Tables[0].Rows[0]["Event Type"]);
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
					Assert.EndsWith("Using the default culture.", Assert.Single(server.Notices));
					Assert.True(server.Running);
					Assert.Equal(Thread.CurrentThread.CurrentUICulture, Window.MainCulture);
				});
			}
		}

		// Job 2

		[Fact]
		public void SecondStartSaysAlreadyActiveAndExits()
		{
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

		// Job 3

		[Fact]
		public void StatusListsEachConditionUntilAConversionResultReplacesThem()
		{
			using (PlayedSystem beta = new PlayedSystem())
			{
				beta.Answer = "OIERROR_BAD_CREDENTIALS";
				using (ServerHost host = ServerHost.Start(new[] {
					"INSERT INTO [Configured Systems] VALUES (1, 'Beta', 'localhost')",
					"INSERT INTO [Configured Systems] VALUES (1, 'Gamma', '127.0.0.4')" }))
				{
					host.Run(server =>
					{
						bool error;
						ServerHost.Wait(() => Status(out error).Length == 2);
						string[] status = Status(out error);
						Assert.True(error);
						Assert.Contains(Text("SM_BadUserNamePassword", "Beta"), status);
						Assert.Contains(Text("SM_ConnectionLostPrefix", "Gamma"), status);

						Database.DatabaseCriticalSize = 200;
						ServerHost.Call(Database, "OnCriticalSizeReached", new CriticalSizeReachedEventArgs(CriticalSizeSource.Database));
						ServerHost.Call(Database, "OnCriticalSizeReached", new CriticalSizeReachedEventArgs(CriticalSizeSource.OverflowFile));
						ServerHost.Call(Database, "OnDatabaseAccess", new DatabaseAccessEventArgs(DatabaseAccessError.DatabaseNotAccessible));
						status = Status(out error);
						Assert.Equal(new[] { Text("SM_OptionsChanged"), Text("SM_DatabaseCriticalSize"), Text("SM_OverflowFileCriticalSize"), Text("SM_DatabaseNotAccessible") },
							status.Skip(2).ToArray());
						server.Ui(() => Assert.Equal(string.Join("\r\n", status) + "\r\n", ServerHost.Field<TextBox>(Window, "loggingStatus").Text));

						Application.DatabaseConversionFailed();
						Assert.Equal(new[] { Text("SM_DatabaseConversionFailed") }, Status(out error));
						Assert.True(error);
					});
				}
			}
		}

		[Fact]
		public void IncompatibleDatabaseEnablesConvertWhichConvertsIt()
		{
			using (ServerHost host = ServerHost.Start(new[] {
				"ALTER TABLE [Call Events] DROP COLUMN [CallID]", "UPDATE [Database Version] SET [Database Version] = '1.0'" }))
			{
				host.Run(server =>
				{
					bool error;
					Assert.Equal(new[] { Text("SM_DatabaseVersionNotCompatible") }, Status(out error));
					ToolStripMenuItem convert = ServerHost.Field<ToolStripMenuItem>(Window, "menuConvertDatabase");
					Assert.True(convert.Enabled);
					server.Ui(() => convert.PerformClick());
					Assert.False(convert.Enabled);
					Assert.Equal(new[] { Text("SM_DatabaseConversionSuccess", Database.DatabaseFilenameBackup, Database.DatabaseFilenameOriginal) }, Status(out error));
					Assert.True(Database.DatabaseVersionCompatible);
				});
			}
		}

		// Job 4

		[Fact]
		public void TrayDoubleClickOpensStatusWindowOnceTheServerUserLogsOn()
		{
			using (ServerHost host = ServerHost.Start(new string[0]))
			{
				host.Run(server =>
				{
					DoubleClickTray(server);
					ServerHost.Wait(() => Window.Visible);
					server.Ui(() => Window.Close());
					Assert.False(Window.Visible);

					Database.UpdateUserNamePassword(UserType.LoggingServer, "admin", "secret");
					DoubleClickTray(server);
					Form logOn = server.Next();
					Fill(server, logOn, "admin", "wrong", null);
					Notice(server, Text("InvalidUsernamePassword"));
					Assert.False(Window.Visible);
					Fill(server, logOn, "admin", "secret", null);
					ServerHost.Wait(() => Window.Visible);
				});
			}
		}

		private static string Query(string file, string sql)
		{
			ProcessStartInfo start = new ProcessStartInfo("sqlite3", string.Format("\"{0}\" \"{1}\"", file, sql));
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process sqlite = Process.Start(start))
			{
				string output = sqlite.StandardOutput.ReadToEnd();
				sqlite.WaitForExit();
				return output;
			}
		}
	}
}
