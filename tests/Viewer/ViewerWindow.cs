using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using Ixdalin.Praesideo.LoggingApplication.Client;
using Xunit;

namespace Tests.Viewer
{
	/// <summary>
	/// The viewer's main window run as the program runs it, on its own UI thread, with its
	/// remoting file where it looks for it; driven through its menus and dialogs.
	/// </summary>
	internal sealed class ViewerWindow : IDisposable
	{
		public readonly MainWindow Window;
		private readonly Thread ui;
		private readonly string previousFolder = Environment.CurrentDirectory;

		static ViewerWindow()
		{
			// The viewer's settings, like the server's options, in the tests' output folder.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "options"));
		}

		/// <summary>
		/// Starts the viewer; fresh: with no settings file, as at a first start, and the server name
		/// entered in that run; else with the settings the last viewer left.
		/// </summary>
		public ViewerWindow(string serverName, bool fresh = true)
		{
			// The viewer reads "<exe>.config" from the current folder; here the exe is the test host.
			string folder = Path.Combine(Path.GetTempPath(), "viewer-test");
			Directory.CreateDirectory(folder);
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			File.Copy(Path.Combine(bin, "Ixdalin.Praesideo.LoggingApplication.Client.exe.config"),
				Path.Combine(folder, Path.GetFileName(Application.ExecutablePath) + ".config"), true);
			Environment.CurrentDirectory = folder;
			if (fresh)
			{
				foreach (string file in Directory.GetFiles(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "client_v340.xml", SearchOption.AllDirectories))
					File.Delete(file);
				NewSettings();
				PersistentSettings.getInstance().ServerName = serverName;
			}
			else
				NewSettings();
			MainWindow window = null;
			ManualResetEvent created = new ManualResetEvent(false);
			Exception failure = null;
			ui = new Thread(() => {
				try { window = MainWindow.getInstance(); } catch (Exception e) { failure = e; }
				created.Set();
				if (window != null) Application.Run(window);
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			created.WaitOne();
			if (failure != null) throw failure;
			Window = window;
			Until(() => Window.IsHandleCreated);
		}

		/// <summary>The settings read anew from their file, as at a start of the program.</summary>
		private static void NewSettings()
		{
			typeof(PersistentSettings).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(typeof(PersistentSettings), true));
		}

		/// <summary>The rows shown by a grid.</summary>
		public int Rows(string grid)
		{
			return On(() => { DataView view = (DataView)Get<EventGrid>(grid).DataSource; return view == null ? 0 : view.Count; });
		}

		/// <summary>The shown values of a column of a grid, in the grid's order.</summary>
		public string[] Column(string grid, int column)
		{
			return On(() => ((DataView)Get<EventGrid>(grid).DataSource).Cast<DataRowView>().Select(row => row[column].ToString()).ToArray());
		}

		/// <summary>The pixels a control shows on the screen, once its pending drawing is done.</summary>
		public byte[] Shown(string control)
		{
			return On(() => {
				Control target = Get<Control>(control);
				target.Update();
				Rectangle area = target.RectangleToScreen(target.ClientRectangle);
				using (Bitmap image = new Bitmap(area.Width, area.Height))
				using (Graphics graphics = Graphics.FromImage(image))
				using (MemoryStream pixels = new MemoryStream())
				{
					graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
					image.Save(pixels, ImageFormat.Bmp);
					return pixels.ToArray();
				}
			});
		}

		/// <summary>The text of a status bar panel, button or menu item.</summary>
		public string Text(string name)
		{
			return On(() => { object item = Get<object>(name); return item is StatusBarPanel ? ((StatusBarPanel)item).Text : item is Control ? ((Control)item).Text : ((ToolStripItem)item).Text; });
		}

		/// <summary>The items of the Systems menu before its separator.</summary>
		public string[] Systems()
		{
			return On(() => Get<ToolStripMenuItem>("menuSystem").DropDownItems.Cast<ToolStripItem>().TakeWhile(i => !(i is ToolStripSeparator)).Select(i => i.Text).ToArray());
		}

		/// <summary>Clicks an item of the Systems menu.</summary>
		public void ClickSystem(string text)
		{
			Later(() => Get<ToolStripMenuItem>("menuSystem").DropDownItems.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick());
		}

		/// <summary>The lines of the logging status window, opened and closed as the user does.</summary>
		public string[] StatusLines()
		{
			Click("loggingStatus");
			LoggingStatusWindow window = Dialog<LoggingStatusWindow>();
			string[] lines = On(() => ((ListBox)window.Controls["statusList"]).Items.Cast<string>().ToArray());
			Window.Invoke((MethodInvoker)window.Close);
			Until(() => !window.Visible);
			return lines;
		}

		/// <summary>The text of the message box the viewer shows, answered with OK.</summary>
		public string Notice()
		{
			Form box = Dialog<Form>(f => f.GetType().Name == "MessageBoxForm");
			string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
			Window.Invoke((MethodInvoker)(() => box.DialogResult = DialogResult.OK));
			return text;
		}

		/// <summary>A private field of the main window.</summary>
		public T Get<T>(string name)
		{
			return Field<T>(Window, name);
		}

		/// <summary>A private field of an object, looked up in its class and the ones it derives from.</summary>
		public static T Field<T>(object target, string name)
		{
			for (Type type = target.GetType(); ; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null) return (T)field.GetValue(target);
			}
		}

		/// <summary>Runs f on the UI thread.</summary>
		public T On<T>(Func<T> f)
		{
			return (T)Window.Invoke(f);
		}

		/// <summary>Runs an action on the UI thread without waiting (it may open a modal dialog).</summary>
		public void Later(Action action)
		{
			Window.BeginInvoke(action);
		}

		/// <summary>Clicks a menu item or button without waiting (it may open a modal dialog).</summary>
		public void Click(string name)
		{
			Window.BeginInvoke((MethodInvoker)(() => {
				object item = Get<object>(name);
				if (item is ToolStripItem) ((ToolStripItem)item).PerformClick(); else ((Button)item).PerformClick();
			}));
		}

		/// <summary>The open dialog of type T, waiting for it.</summary>
		public T Dialog<T>(Func<T, bool> which = null) where T : Form
		{
			T dialog = null;
			Until(() => (dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f != Window && (which == null || which(f)))) != null);
			return dialog;
		}

		/// <summary>Waits until the UI thread is idle and condition holds.</summary>
		public void Until(Func<bool> condition, int milliseconds = 30000)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!(Window.IsHandleCreated && On(condition)))
			{
				Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out");
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Like Until, once the retrieval of historical events has ended: the viewer fills the
		/// window before it closes the progress window, and the user can go on only then.
		/// </summary>
		public void UntilRetrieved(Func<bool> condition)
		{
			Until(() => condition() && Get<Thread>("historicalEventsThread") == null, 60000);
		}

		/// <summary>
		/// Closes the viewer as the user does, leaves no channel or window behind and then
		/// fails if a message box was left open.
		/// </summary>
		public void Dispose()
		{
			Thread keepAlive = Get<Thread>("keepAliveThread");
			List<string> notices = new List<string>();
			try
			{
				// Dialogs first: each modal loop must end before the main window can close.
				Form dialog;
				for (int i = 0; i < 50 && (dialog = On(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Window))) != null; i++)
				{
					FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (text != null) notices.Add((string)text.GetValue(dialog));
					Window.Invoke((MethodInvoker)dialog.Close);
					Thread.Sleep(200);
				}
				Window.Invoke((MethodInvoker)Window.Close);
				// Mono drops the quit message of a main form whose window is destroyed before the
				// loop reads it, and the loop runs on: the viewer is closed once its form is disposed.
				Assert.True(ui.Join(10000) || Window.IsDisposed, "the viewer did not close");
				if (keepAlive != null) Assert.True(keepAlive.Join(60000), "the keep-alive thread did not end");
			}
			finally
			{
				typeof(MainWindow).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				foreach (IChannel channel in ChannelServices.RegisteredChannels.Where(c => c.ChannelName == "tcp"))
					ChannelServices.UnregisterChannel(channel);
				Environment.CurrentDirectory = previousFolder;
			}
			Assert.Empty(notices);
		}
	}
}
