using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Tests.Database;

namespace Tests.ServerProgram
{
	/// <summary>
	/// Runs the server's exe as `mono &lt;exe&gt; [culture]` does, in an application domain of its own:
	/// unloading it drops the server's singletons, its channel on 9451 and its windows, so every
	/// test starts a fresh server. Test code runs inside it through Run and takes each window the
	/// server opens with Next.
	/// </summary>
	internal sealed class ServerHost : MarshalByRefObject, IDisposable
	{
		public const string EXE = "Ixdalin.Praesideo.LoggingApplication.Server.exe";

		private AppDomain domain;
		private ServerHost inside;

		// Inside the server's domain.
		private Thread main;
		private Thread watcher;
		private Control pump;
		private string directory;
		public TestDatabase Database;
		private volatile bool watching = true;
		private volatile bool closeWindows = true;
		private readonly List<Form> seen = new List<Form>();
		private readonly BlockingCollection<Form> windows = new BlockingCollection<Form>();
		public readonly List<string> Notices = new List<string>();
		/// <summary>Set by a test that has exited the server itself.</summary>
		public bool Exited;

		/// <summary>
		/// Starts a server on a fresh database (sql, if given, run on it first) with the given
		/// arguments, and waits until it serves viewers or its Main has returned.
		/// </summary>
		public static ServerHost Start(string[] sql, params string[] args)
		{
			ServerHost host = new ServerHost();
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = Path.Combine(setup.ApplicationBase, EXE + ".config");
			host.domain = AppDomain.CreateDomain("server", null, setup);
			host.inside = (ServerHost)host.domain.CreateInstanceAndUnwrap(typeof(ServerHost).Assembly.FullName, typeof(ServerHost).FullName);
			host.inside.Launch(sql, args);
			return host;
		}

		/// <summary>Runs test code in the server's domain; it must capture nothing.</summary>
		public void Run(Action<ServerHost> body)
		{
			string failure = inside.Execute(body);
			if (failure != null)
			{
				throw new Exception(failure);
			}
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Stops the server and unloads its domain; a server that would not stop (after a failed
		/// test) is left to end with the test process.
		/// </summary>
		public void Dispose()
		{
			if (inside.Stop())
			{
				AppDomain.Unload(domain);
			}
		}

		public string Execute(Action<ServerHost> body)
		{
			try
			{
				body(this);
				return null;
			}
			catch (Exception exception)
			{
				return exception.ToString();
			}
		}

		public void Launch(string[] sql, string[] args)
		{
			directory = Environment.CurrentDirectory;
			main = new Thread(() =>
			{
				// Windows Forms must start on the server's thread, before the watcher and the
				// database touch it: its quit message goes to the thread it started on.
				Application.Idle += CreatePump;
				Database = new TestDatabase(sql);
				Environment.CurrentDirectory = Database.Folder;
				watcher = new Thread(Watch);
				watcher.IsBackground = true;
				watcher.Start();
				AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, EXE), args);
			});
			main.SetApartmentState(ApartmentState.STA);
			main.IsBackground = true;
			main.Start();
			// Serving once both types are registered: Application.Run follows at once.
			Wait(() => !main.IsAlive || (pump != null && RemotingConfiguration.GetRegisteredWellKnownServiceTypes().Length == 2));
			closeWindows = false;
		}

		/// <summary>A control of the window thread, to run code on it.</summary>
		private void CreatePump(object sender, EventArgs e)
		{
			Application.Idle -= CreatePump;
			Control control = new Control();
			control.CreateControl();
			IntPtr handle = control.Handle;
			pump = control;
		}

		/// <summary>Whether the server's Main is still running.</summary>
		public bool Running
		{
			get { return main.IsAlive; }
		}

		/// <summary>Runs an action on the server's window thread and waits for it.</summary>
		public void Ui(Action action)
		{
			pump.Invoke(action);
		}

		/// <summary>Like Ui, without waiting: for actions that open a modal window.</summary>
		public void UiLater(Action action)
		{
			pump.BeginInvoke(action);
		}

		/// <summary>The next window the server opens, waiting at most 20 s.</summary>
		public Form Next()
		{
			Form form;
			if (!windows.TryTake(out form, 20000))
			{
				throw new TimeoutException("no window");
			}
			return form;
		}

		public static void Wait(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!condition())
			{
				if (DateTime.Now > end)
				{
					throw new TimeoutException();
				}
				Thread.Sleep(50);
			}
		}

		/// <summary>The text of a message box, empty for another window.</summary>
		public static string NoticeText(Form form)
		{
			FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return text == null ? "" : (string)text.GetValue(form);
		}

		/// <summary>Answers a message box or dialog as its button would.</summary>
		public void Answer(Form form, DialogResult result)
		{
			Ui(() => form.DialogResult = result);
		}

		/// <summary>
		/// Queues each window that opens (the status window aside) for Next; while the server
		/// starts or stops, closes it instead and keeps a message box's text in Notices.
		/// </summary>
		private void Watch()
		{
			while (watching)
			{
				Thread.Sleep(50);
				Form[] forms;
				try
				{
					forms = (Form[])new ArrayList(Application.OpenForms).ToArray(typeof(Form));
				}
				catch (InvalidOperationException)
				{
					continue;
				}
				foreach (Form form in forms)
				{
					if (seen.Contains(form) || form is MainWindow || !form.Visible || !form.IsHandleCreated)
					{
						continue;
					}
					seen.Add(form);
					if (closeWindows)
					{
						lock (Notices)
						{
							Notices.Add(NoticeText(form));
						}
						Form target = form;
						form.BeginInvoke((MethodInvoker)(() => target.Close()));
					}
					else
					{
						windows.Add(form);
					}
				}
			}
		}

		public bool Stop()
		{
			closeWindows = true;
			try
			{
				if (main.IsAlive && pump != null)
				{
					// As the File menu's Exit does after its confirmation; windows a failed test
					// left open go first, unasked.
					pump.BeginInvoke((MethodInvoker)(() =>
					{
						foreach (Form form in new ArrayList(Application.OpenForms))
						{
							if (!(form is MainWindow))
							{
								form.Dispose();
							}
						}
						if (!Exited)
						{
							Field<MainWindow>(ServerApplication.getInstance(), "mainWindow").Hide();
							ServerApplication.getInstance().Exit();
						}
					})).AsyncWaitHandle.WaitOne(60000);
					// Mono drops a quit message now and then (see ViewerWindow.Dispose): once more.
					if (!main.Join(10000))
					{
						pump.BeginInvoke((MethodInvoker)Application.ExitThread);
					}
				}
				return main.Join(60000);
			}
			finally
			{
				watching = false;
				Environment.CurrentDirectory = directory;
				foreach (IChannel channel in ChannelServices.RegisteredChannels)
				{
					ChannelServices.UnregisterChannel(channel);
				}
				Directory.Delete(Database.Folder, true);
			}
		}

		/// <summary>A private field of an object of the server.</summary>
		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>Calls a private method of an object of the server.</summary>
		public static object Call(object target, string name, params object[] arguments)
		{
			return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, arguments);
		}
	}
}
