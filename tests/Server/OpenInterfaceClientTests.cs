/*
 * Runs OpenInterfaceClientArray against a PlayedSystem with a log database from TestDatabase:
 * Start stores the systems and the viewer credentials, restarts and initializes the database, then
 * makes and initializes a new array whose connection and event-change events fill two
 * BlockingCollections. Tests read the commands the system received with Next and wait for raised
 * events with Take, which fails after 20 s. xunit makes a new instance for each test, so each gets
 * its own database and array, and Dispose stops the array before disposing the database.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using Ixdalin.Praesideo.LoggingApplication.Library;
using Ixdalin.Praesideo.LoggingApplication.Server;
using Tests.Database;
using Xunit;

namespace Tests.Server
{
	/// <summary>
	/// The server's connections to its systems, through OpenInterfaceClientArray and the log
	/// database, with a system played on localhost:9401.
	/// </summary>
	public class OpenInterfaceClientTests : IDisposable
	{
		/// <summary>
		/// Every played event carries this add time, which comes back as the stored event time.
		/// </summary>
		private const string ADDED = "eventAddTime=2026-12-13T10:04:05";
		private readonly TestDatabase db = new TestDatabase();
		/// <summary>
		/// Filled from the array's event handlers and read in order by Take.
		/// </summary>
		private readonly BlockingCollection<ConnectionEventArgs> connections = new BlockingCollection<ConnectionEventArgs>();
		private readonly BlockingCollection<EventChangedEventArgs> changes = new BlockingCollection<EventChangedEventArgs>();
		private OpenInterfaceClientArray clients;

		/// <summary>Hall (localhost) and Lobby (given) configured; the stored viewer credentials.</summary>
		private void Start(bool lobbyEnabled, string lobbyAddress)
		{
			DataTable systems = db.Database.Connections.Tables[0];
			systems.Rows.Add(true, "Hall", "localhost");
			systems.Rows.Add(lobbyEnabled, "Lobby", lobbyAddress);
			db.Database.UpdateConnections();
			db.Database.UpdateUserNamePassword(UserType.NetworkController, "operator", "secret");
			// The restart makes the database read the stored systems and credentials before the
			// array is created.
			db.Restart();
			db.Initialize();
			// A new array, as at the server's start: its threads start once.
			clients = (OpenInterfaceClientArray)Activator.CreateInstance(typeof(OpenInterfaceClientArray), true);
			clients.ConnectionBroken += (sender, arguments) => connections.Add(arguments);
			clients.ConnectionEstablished += (sender, arguments) => connections.Add(arguments);
			clients.EventChanged += (sender, arguments) => changes.Add(arguments);
			// The handlers are attached before Initialize, so no early connection event is missed.
			clients.Initialize();
		}

		public void Dispose()
		{
			// clients is null when Start never ran.
			if (clients != null)
			{
				clients.Deinitialize();
			}
			db.Dispose();
		}

		private static T Take<T>(BlockingCollection<T> items)
		{
			T item;
			// The timeout fails the test after 20 s instead of blocking the run.
			Assert.True(items.TryTake(out item, 20000));
			return item;
		}

		private void AssertConnection(string systemName, ConnectionReason reason)
		{
			ConnectionEventArgs connection = Take(connections);
			Assert.Equal(systemName, connection.SystemName);
			Assert.Equal(reason, connection.Reason);
		}

		[Fact]
		public void ConnectsToEnabledSystemsWithStoredCredentials()
		{
			using (PlayedSystem system = new PlayedSystem())
			{
				Start(false, "localhost");
				// The system first receives the log-on with the stored user and password, then
				// three subscriptions.
				Assert.Equal("LOGIN\toperator\tsecret", system.Next());
				Assert.Equal("SUBSCRIBE\ttoiEventGroup_Fault\tTrue", system.Next());
				Assert.Equal("SUBSCRIBE\ttoiEventGroup_Active\tTrue", system.Next());
				Assert.Equal("SUBSCRIBE\ttoiEventGroup_Tracking\tTrue", system.Next());
				AssertConnection("Hall", ConnectionReason.Established);
				Assert.Equal("Hall", clients[0].SystemName);
				// Lobby is disabled, so its place in the array stays null.
				Assert.Null(clients[1]);
			}
		}

		[Fact]
		public void RefusedLogOnIsBadCredentials()
		{
			using (PlayedSystem system = new PlayedSystem())
			{
				// The system refuses the log-on, so the array reports BadCredentials and stays
				// unconnected.
				system.Answer = "OIERROR_BAD_CREDENTIALS";
				Start(false, "localhost");
				AssertConnection("Hall", ConnectionReason.BadCredentials);
				Assert.False(clients[0].Connected);
			}
		}

		[Fact]
		public void LostSystemIsTriedAgainUntilItAnswers()
		{
			// No system listens yet, so the first attempt fails with Unknown.
			Start(false, "localhost");
			AssertConnection("Hall", ConnectionReason.Unknown);
			using (PlayedSystem system = new PlayedSystem())
			{
				// A retry that came before the system listened failed, and is told as well.
				ConnectionEventArgs connection;
				// Retries made before the system listened are reported too, so any number of
				// Unknown may come before Established.
				while ((connection = Take(connections)).Reason == ConnectionReason.Unknown)
				{
				}
				Assert.Equal(ConnectionReason.Established, connection.Reason);
				// Dropping the connection gives Unknown, and the next retry connects again.
				system.Drop();
				AssertConnection("Hall", ConnectionReason.Unknown);
				AssertConnection("Hall", ConnectionReason.Established);
			}
		}

		[Fact]
		public void EventsAreStoredAndReachListeners()
		{
			using (PlayedSystem system = new PlayedSystem())
			{
				Start(false, "localhost");
				AssertConnection("Hall", ConnectionReason.Established);
				system.Event("7", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", "eventState=deNew", ADDED,
					"addEventOriginator.originatorType=DIAG_EVENT_ORIGINATOR_TYPE_UNIT", "addEventOriginator.unitName=Amp 1");
				system.Event("8", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_CALL", "eventType=deCallStart", ADDED, "callPriority=100", "callOutputsNames=Hall");
				system.Event("9", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_GENERAL", "eventType=deNCStartup", ADDED);

				// The first five items are system, status, type, time and originator; with no
				// serial given the originator shows SN 0.
				object[] fault = Take(changes).ItemArray;
				Assert.Equal(new object[] { "Hall", "New", "Amplifier overload", new DateTime(2026, 12, 13, 10, 4, 5), "Amp 1 (SN 0)" },
					new ArraySegment<object>(fault, 0, 5));
				EventChangedEventArgs call = Take(changes);
				Assert.Equal(EventGroup.Call, call.Group);
				// Without chimes or live speech only the priority and the outputs make up the
				// extra information.
				Assert.Equal("Priority 100, [Hall]", call.ItemArray[5]);
				Assert.Equal(EventGroup.General, Take(changes).Group);

				// Id 7 again updates the same fault; the acknowledging user and device come back
				// as op (desk) in column 6.
				system.Event("7", "actAcknowledged", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", "eventState=deAcknowledged", ADDED,
					"eventAckTime=2026-12-13T10:05:00", "acknowledgeEventOriginator.originatorType=DIAG_EVENT_ORIGINATOR_TYPE_USER",
					"acknowledgeEventOriginator.userName=op", "acknowledgeEventOriginator.tcpIpDeviceName=desk");
				fault = Take(changes).ItemArray;
				Assert.Equal("Acknowledged", fault[1]);
				Assert.Equal("op (desk)", fault[6]);
				system.Event("7", "actReset", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", "eventState=deResolved", ADDED,
					"eventResetTime=2026-12-13T10:06:00");
				// The reset action gives Reset although the state sent is deResolved.
				Assert.Equal("Reset", Take(changes).ItemArray[1]);
				// The stored recent fault row agrees with the change event.
				DataTable faults = db.Database.GetRecentEvents(EventGroup.Fault).Tables[0];
				Assert.Equal("Reset", faults.Rows[0][1]);
				Assert.Equal(1, db.Database.GetRecentEvents(EventGroup.Call).Tables[0].Rows.Count);
			}
		}

		[Fact]
		public void EventsStillReachListenersAfterOneFailsToBeStored()
		{
			using (PlayedSystem system = new PlayedSystem())
			{
				Start(false, "localhost");
				AssertConnection("Hall", ConnectionReason.Established);
				// The database file is away: the resync's first fault reads it and fails.
				File.Move(db.File, db.File + ".away");
				try
				{
					system.Event("1", "actExisting", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", ADDED);
					system.Event("2", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_GENERAL", "eventType=deNCStartup", ADDED);
					// The next event still reaches listeners; the file is moved back afterwards so
					// the database and Dispose find it again.
					Assert.Equal(EventGroup.General, Take(changes).Group);
				}
				finally
				{
					File.Move(db.File + ".away", db.File);
				}
			}
		}

		[Fact]
		public void LastExistingEventSynchronizesTheOtherGroups()
		{
			using (PlayedSystem system = new PlayedSystem())
			{
				Start(false, "localhost");
				AssertConnection("Hall", ConnectionReason.Established);
				system.Event("1", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", ADDED);
				system.Event("2", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deUnitMissing", ADDED);
				Take(changes);
				Take(changes);
				// The faults reach the database with the update thread's next write, about once a second.
				System.Threading.Thread.Sleep(2500);
				// The system lists its existing faults again: only the first is still there.
				system.Event("1", "actExisting", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", ADDED);
				// actExistingLast ends the listing: fault 2, no longer listed, is set to Reset.
				system.Event("3", "actExistingLast", "eventGroup=TOI_DIAGEVENTGROUP_GENERAL", "eventType=deNCStartup", ADDED);
				Take(changes);
				DataTable faults = db.Database.GetRecentEvents(EventGroup.Fault).Tables[0];
				// The recent faults are selected by ID: 1 is still New, 2 is Reset.
				Assert.Equal("New", faults.Select("ID = 1")[0][1]);
				Assert.Equal("Reset", faults.Select("ID = 2")[0][1]);
			}
		}

		[Fact]
		public void AcknowledgeAndResetAllAskTheSystems()
		{
			using (PlayedSystem system = new PlayedSystem())
			{
				Start(false, "localhost");
				AssertConnection("Hall", ConnectionReason.Established);
				system.Event("1", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", ADDED);
				Take(changes);
				// The result counts systems that could not be asked; here none, and each call
				// sends its command.
				Assert.Equal(0, clients.AckAllFaults());
				Assert.Equal(0, clients.ResetAllFaults());
				// The log-on and subscription lines are skipped so the next two lines are the
				// commands.
				for (int line = 0; line < 4; line++)
				{
					system.Next(); // LOGIN and three SUBSCRIBE
				}
				Assert.Equal("ACKALL", system.Next());
				Assert.Equal("RESETALL", system.Next());
				// The system answers with events of its own.
				system.Event("1", "actAcknowledged", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", "eventState=deAcknowledged", ADDED);
				Assert.Equal("Acknowledged", Take(changes).ItemArray[1]);
				// Each status change comes from the system's answering events, one change for
				// each.
				system.Event("1", "actReset", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", "eventState=deAcknowledged", ADDED);
				Assert.Equal("Reset", Take(changes).ItemArray[1]);
			}
		}

		[Fact]
		public void SystemThatIsDownCannotBeAsked()
		{
			using (PlayedSystem system = new PlayedSystem())
			{
				// Nothing listens on 127.0.0.2.
				Start(true, "127.0.0.2");
				AssertConnection("Hall", ConnectionReason.Established);
				AssertConnection("Lobby", ConnectionReason.Unknown);
				// One system could not be asked, so each call returns 1.
				Assert.Equal(1, clients.AckAllFaults());
				Assert.Equal(1, clients.ResetAllFaults());
			}
		}
	}
}
