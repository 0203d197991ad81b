// Stand-in for the open interface's connection to one system (a COM library that only exists
// beside the real device). It talks to a system that a test or a person plays, one line a message,
// UTF-8, fields separated by TAB: LOGIN user password (answered OK, or a text that becomes the
// exception's message), SUBSCRIBE group True|False, ACKALL, RESETALL out; EVENT id action
// name=value... in, raised as diagEvent. The peer closing the connection raises connectionBroken.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PRAESIDEOOPENINTERFACECOMSERVERLib
{
	public delegate void ConnectionBrokenEventHandler();

	public delegate void DiagEventEventHandler(int eventId, TOIActionType action, object eventInfo);

	public class PraesideoOpenInterface_V0410Class
	{
		private const int DEFAULT_PORT = 9401;

		private TcpClient connection;
		private StreamWriter writer;

		public event ConnectionBrokenEventHandler connectionBroken;

		public event DiagEventEventHandler diagEvent;

		/// <summary>Logs on to the system at address:port (0 means 9401); throws when refused.</summary>
		public void connect(string address, int port, string user, string password)
		{
			TcpClient tcp = new TcpClient(address, port == 0 ? DEFAULT_PORT : port);
			Encoding utf8 = new UTF8Encoding(false);
			StreamReader reader = new StreamReader(tcp.GetStream(), utf8);
			StreamWriter output = new StreamWriter(tcp.GetStream(), utf8);
			output.NewLine = "\n";
			output.AutoFlush = true;
			try
			{
				output.WriteLine("LOGIN\t" + user + "\t" + password);
				string answer = reader.ReadLine();
				if (answer != "OK")
				{
					throw new IOException(answer ?? "The system closed the connection.");
				}
			}
			catch
			{
				tcp.Close();
				throw;
			}
			lock (this)
			{
				connection = tcp;
				writer = output;
			}
			Thread thread = new Thread(delegate() { Read(tcp, reader); });
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>Closes the connection without raising connectionBroken.</summary>
		public void disconnect()
		{
			TcpClient tcp;
			lock (this)
			{
				tcp = connection;
				connection = null;
				writer = null;
			}
			if (tcp != null)
			{
				tcp.Close();
			}
		}

		public void setSubscriptionEvents(bool subscribe, TOIDiagEventGroup group)
		{
			Send("SUBSCRIBE\t" + group + "\t" + subscribe);
		}

		public void ackAllFaults()
		{
			Send("ACKALL");
		}

		public void resetAllFaults()
		{
			Send("RESETALL");
		}

		private void Send(string line)
		{
			lock (this)
			{
				if (writer == null)
				{
					throw new InvalidOperationException("Not connected.");
				}
				writer.WriteLine(line);
			}
		}

		/// <summary>Raises diagEvent for each EVENT line until the connection ends.</summary>
		private void Read(TcpClient tcp, StreamReader reader)
		{
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] fields = line.Split('\t');
					if (fields[0] != "EVENT" || fields.Length < 3)
					{
						continue;
					}
					Dictionary<string, string> values = new Dictionary<string, string>();
					for (int i = 3; i < fields.Length; i++)
					{
						int equals = fields[i].IndexOf('=');
						if (equals > 0)
						{
							values[fields[i].Substring(0, equals)] = fields[i].Substring(equals + 1);
						}
					}
					DiagEventEventHandler handler = diagEvent;
					if (handler != null)
					{
						handler(int.Parse(fields[1]), (TOIActionType)Enum.Parse(typeof(TOIActionType), fields[2]), new DiagEvent(values));
					}
				}
			}
			catch (Exception)
			{
				// A failed read, or a line that cannot be read as an event, ends the connection.
			}
			bool broken;
			lock (this)
			{
				broken = connection == tcp;
				if (broken)
				{
					connection = null;
					writer = null;
				}
			}
			tcp.Close();
			ConnectionBrokenEventHandler brokenHandler = connectionBroken;
			if (broken && brokenHandler != null)
			{
				brokenHandler();
			}
		}
	}
}
