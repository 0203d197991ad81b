using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ixdalin.Praesideo.LoggingApplication.Server;
using PRAESIDEOOPENINTERFACECOMSERVERLib;
using Xunit;

namespace Tests.Database
{
	/// <summary>
	/// Events as the server gets them from a system: the open interface stand-in's event object for
	/// the values of an EVENT line, made into a DiagEvent as OpenInterfaceClient does.
	/// </summary>
	internal static class Events
	{
		public static DiagEvent Make(string system, int id, string action, DateTime time, params string[] values)
		{
			Dictionary<string, string> named = new Dictionary<string, string>();
			named["eventAddTime"] = time.ToString("s", CultureInfo.InvariantCulture);
			foreach (string value in values)
			{
				named[value.Substring(0, value.IndexOf('='))] = value.Substring(value.IndexOf('=') + 1);
			}
			object info = Activator.CreateInstance(typeof(IDiagEvent_V0410).Assembly.GetType("PRAESIDEOOPENINTERFACECOMSERVERLib.DiagEvent"),
				BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { named }, null);
			DiagEvent diagEvent = DiagEvent.Create((IDiagEvent_V0410)info, (TOIActionType)Enum.Parse(typeof(TOIActionType), action), id);
			diagEvent.SystemName = system;
			return diagEvent;
		}

		public static DiagEvent General(string system, int id, DateTime time)
		{
			return Make(system, id, "actNew", time, "eventGroup=TOI_DIAGEVENTGROUP_GENERAL", "eventType=deEvacSet");
		}

		public static DiagEvent Call(string system, int id, DateTime time)
		{
			return Make(system, id, "actNew", time, "eventGroup=TOI_DIAGEVENTGROUP_CALL", "eventType=deCallStartV2", "callId=" + id);
		}

		/// <summary>A fault, with every originator a system gives once the fault is known.</summary>
		public static DiagEvent Fault(string system, int id, DateTime time, string action, string state, params string[] more)
		{
			string[] values = { "eventGroup=TOI_DIAGEVENTGROUP_FAULT", "eventType=deAmpOverload", "eventState=" + state,
				"addEventOriginator.originatorType=DIAG_EVENT_ORIGINATOR_TYPE_UNIT", "addEventOriginator.unitName=Amp 1",
				"acknowledgeEventOriginator.originatorType=DIAG_EVENT_ORIGINATOR_TYPE_UNKNOWN",
				"resolveEventOriginator.originatorType=DIAG_EVENT_ORIGINATOR_TYPE_UNKNOWN",
				"resetEventOriginator.originatorType=DIAG_EVENT_ORIGINATOR_TYPE_UNKNOWN" };
			return Make(system, id, action, time, values.Concat(more).ToArray());
		}

		/// <summary>Waits at most 20 s for the server's update threads to have done something.</summary>
		public static void Until(Func<bool> done)
		{
			for (int i = 0; i < 200 && !done(); i++)
			{
				Thread.Sleep(100);
			}
			Assert.True(done());
		}
	}
}
