/*
 * Sends five EVENT lines from a PlayedSystem through the open interface's diagEvent callback into
 * DiagEvent.Create, then checks the subclass each becomes and its texts through
 * TranslateEventItem. Events arrive on another thread, so they go through a BlockingCollection and
 * Take waits up to 10 s for each, in the order sent.
 */
using System.Collections.Concurrent;
using Ixdalin.Praesideo.LoggingApplication.Server;
using PRAESIDEOOPENINTERFACECOMSERVERLib;
using Xunit;

namespace Tests.Server
{
	/// <summary>
	/// A diagnostic event from a system becomes an event with readable texts.
	/// </summary>
	public class DiagEventTests
	{
		[Fact]
		public void SystemEventsBecomeEventsWithTexts()
		{
			using (PlayedSystem system = new PlayedSystem())
			{
				PraesideoOpenInterface_V0410Class openInterface = new PraesideoOpenInterface_V0410Class();
				BlockingCollection<DiagEvent> events = new BlockingCollection<DiagEvent>();
				// As OpenInterfaceClient.client_diagEvent calls it.
				openInterface.diagEvent += (id, action, info) => events.Add(DiagEvent.Create((IDiagEvent_V0410)info, action, id));
				openInterface.connect("localhost", 0, "user", "secret");
				try
				{
					// Serial number 255 is shown as SN ff, in hex, and an overheat mute gets Muted
					// as its extra information.
					system.Event("1", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverheatMute", "eventState=deNew",
						"addEventOriginator.originatorType=DIAG_EVENT_ORIGINATOR_TYPE_UNIT", "addEventOriginator.unitType=DEVICE_UNIT_TYPE_AMPLIFIER",
						"addEventOriginator.unitSerialNr=255");
					// Priority, chime names and live speech are joined with commas, and the output
					// names are added in brackets.
					system.Event("2", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_CALL", "eventType=deCallStart", "callPriority=100",
						"callStartChimesNames=Gong", "callLiveSpeech=True", "callOutputsNames=Hall,Lobby");
					// Serial 4660 is shown as SN 1234, its hex form.
					system.Event("3", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_GENERAL", "eventType=deBoosterSpareSwitch",
						"spareBoosterName=Spare 1", "spareBoosterSerialNr=4660");
					// A type number with no name becomes Unknown event type.
					system.Event("4", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_GENERAL", "eventType=9999");
					// The completion state is added after Ended.
					system.Event("5", "actNew", "eventGroup=TOI_DIAGEVENTGROUP_CALL", "eventType=deCallEndV2",
						"callStateCompleted=toCallStateCompletedUnsatisfactory");

					// The event group decides the subclass: FAULT gives a FaultEvent.
					FaultEvent fault = Assert.IsType<FaultEvent>(Take(events));
					Assert.Equal("Amplifier overheat mute", TranslateEventItem.Type(fault.Type));
					Assert.Equal("New", TranslateEventItem.Status(fault.Status));
					Assert.Equal("Amplifier (SN ff)", fault.Originator);
					Assert.Equal("Muted", fault.ExtraInformation);

					CallEvent call = Assert.IsType<CallEvent>(Take(events));
					Assert.Equal("Call start", TranslateEventItem.Type(call.Type));
					Assert.Equal("Priority 100, Gong, Live speech, [Hall,Lobby]", call.ExtraInformation);

					GeneralEvent general = Assert.IsType<GeneralEvent>(Take(events));
					Assert.Equal("Switched to spare amplifier", TranslateEventItem.Type(general.Type));
					Assert.Equal("Spare 1 (SN 1234)", general.ExtraInformation);

					Assert.Equal("Unknown event type", TranslateEventItem.Type(Take(events).Type));
					Assert.Equal("Ended, completed unsatisfactorily", Take(events).ExtraInformation);
				}
				finally
				{
					openInterface.disconnect();
				}
			}
		}

		private static DiagEvent Take(BlockingCollection<DiagEvent> events)
		{
			DiagEvent diagEvent;
			// TryTake fails the test after 10 s without an event instead of blocking.
			Assert.True(events.TryTake(out diagEvent, 10000));
			return diagEvent;
		}
	}
}
