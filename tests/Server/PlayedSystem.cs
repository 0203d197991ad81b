using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.Server
{
	/// <summary>
	/// A system played on localhost for the open interface stand-in: answers each LOGIN line with
	/// Answer, records every line it receives and sends the EVENT lines a test gives it.
	/// </summary>
	internal sealed class PlayedSystem : IDisposable
	{
		public const int PORT = 9401;
		public string Answer = "OK";
		public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
		/// <summary>Set when the server has closed the connection.</summary>
		public readonly ManualResetEvent Closed = new ManualResetEvent(false);
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, PORT);
		private TcpClient connection;
		private StreamWriter writer;

		public PlayedSystem()
		{
			listener.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Serve()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
					StreamWriter output = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
					string line = reader.ReadLine();
					if (Answer != "OK")
					{
						Received.Add(line);
						output.WriteLine(Answer);
						client.Close();
						continue;
					}
					// The writer is kept before the LOGIN line is seen and answered, so that a test
					// may send events as soon as it has seen it.
					lock (this)
					{
						connection = client;
						writer = output;
						Received.Add(line);
						output.WriteLine(Answer);
					}
					Thread read = new Thread(() => { try { while ((line = reader.ReadLine()) != null) Received.Add(line); } catch (IOException) {} Closed.Set(); });
					read.IsBackground = true;
					read.Start();
				}
			}
			catch (SocketException) {}
			catch (ObjectDisposedException) {}
		}

		/// <summary>The next line the system received, waiting at most 10 s.</summary>
		public string Next()
		{
			string line;
			return Received.TryTake(out line, 10000) ? line : null;
		}

		/// <summary>Sends an EVENT line made of the given fields.</summary>
		public void Event(params string[] fields)
		{
			lock (this)
			{
				writer.WriteLine("EVENT\t" + string.Join("\t", fields));
			}
		}

		/// <summary>Closes the connection as a system that goes down does.</summary>
		public void Drop()
		{
			lock (this)
			{
				if (connection != null) connection.Close();
				connection = null;
			}
		}

		public void Dispose()
		{
			listener.Stop();
			Drop();
		}
	}
}
