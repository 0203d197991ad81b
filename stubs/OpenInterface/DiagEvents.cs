// Stand-in for the event objects of the open interface (a COM library that only exists beside the
// real device): the getters the server calls, each reading the value of an EVENT line named like
// the getter without its get/is and with a lower-case first letter (an indexed one: name.index).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PRAESIDEOOPENINTERFACECOMSERVERLib
{
	public interface IDiagEvent_V0410
	{
		TOIDiagEventGroup getEventGroup();
		TOIDiagEventType getEventType();
		TOIDiagEventState getEventState();
		DateTime getEventAddTime();
		DateTime getEventAckTime();
		DateTime getEventResolveTime();
		DateTime getEventResetTime();
		object getAddEventOriginatorObject();
		object getAcknowledgeEventOriginatorObject();
		object getResolveEventOriginatorObject();
		object getResetEventOriginatorObject();
		int getNrDetectedCstExtensions();
		int getNrConfiguredCstExtensions();
		int getErrorCode();
		string getErrorDescription();
		string getLoadedConfigVersion();
		string getExpectedConfigVersion();
		int getNrWls2Slaves();
		int getWls2SlaveAddress(int index);
		string getWls2SlaveName(int index);
		string getCurrentHWVersion();
		string getMinimalHWVersion();
		string getCurrentFwVersion();
		string getRequiredFwVersion();
		bool isFlashMemoryError();
		bool isEepromMemoryError();
		string getMissingMessages();
		TOIChipType getChipType();
		string getZoneNames();
		string getSpareBoosterName();
		int getSpareBoosterSerialNr();
		int getCallId();
		int getOriginalCallId();
		int getCallPriority();
		string getCallMacroName();
		TOICallOutputHandling getCallOutputHandling();
		TOICallTiming getCallTiming();
		string getCallStartChimesNames();
		string getCallMessagesNames();
		int getCallMessageRepeatCount();
		bool isCallLiveSpeech();
		string getCallEndChimesNames();
		string getCallOutputsNames();
		string getAddedResourceNames();
		string getRemovedResourceNames();
		string getUnreachedResourceNames();
		TOICallState getCallStateCompleted();
		bool isCallAborted();
		TOICallEndReason getCallEndReason();
	}

	public interface IEventOriginator_V0410
	{
		TOIEventOriginatorType getOriginatorType();
		TOIUnitType getUnitType();
		string getUnitName();
		int getUnitSerialNr();
		string getAudioInputName();
		string getAudioOutputName();
		string getInputContactName();
		int getUserId();
		string getUserName();
		string getTcpIpDeviceName();
		int getIpAddress();
	}

	/// <summary>
	/// Named values of an EVENT line (under a prefix for an originator). An absent value reads as
	/// 0, "", False, the enum's first member, or 1970-01-01 for a time.
	/// </summary>
	internal class NamedValues
	{
		protected readonly IDictionary<string, string> values;
		protected readonly string prefix;

		internal NamedValues(IDictionary<string, string> values, string prefix)
		{
			this.values = values;
			this.prefix = prefix;
		}

		protected string Text(string name)
		{
			string value;
			return values.TryGetValue(prefix + name, out value) ? value : "";
		}

		protected int Number(string name)
		{
			string value = Text(name);
			return value.Length == 0 ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
		}

		protected bool Flag(string name)
		{
			string value = Text(name);
			return value.Length != 0 && bool.Parse(value);
		}

		protected DateTime Time(string name)
		{
			string value = Text(name);
			return value.Length == 0 ? new DateTime(1970, 1, 1)
				: DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}

		protected T Member<T>(string name)
		{
			string value = Text(name);
			return value.Length == 0 ? default(T) : (T)Enum.Parse(typeof(T), value);
		}

		/// <summary>The originator whose values carry this prefix, or null when none is sent.</summary>
		protected object Originator(string name)
		{
			foreach (string key in values.Keys)
			{
				if (key.StartsWith(name + ".", StringComparison.Ordinal))
				{
					return new EventOriginator(values, name + ".");
				}
			}
			return null;
		}
	}

	internal class DiagEvent : NamedValues, IDiagEvent_V0410
	{
		internal DiagEvent(IDictionary<string, string> values) : base(values, "") {}

		public TOIDiagEventGroup getEventGroup() { return Member<TOIDiagEventGroup>("eventGroup"); }
		public TOIDiagEventType getEventType() { return Member<TOIDiagEventType>("eventType"); }
		public TOIDiagEventState getEventState() { return Member<TOIDiagEventState>("eventState"); }
		public DateTime getEventAddTime() { return Time("eventAddTime"); }
		public DateTime getEventAckTime() { return Time("eventAckTime"); }
		public DateTime getEventResolveTime() { return Time("eventResolveTime"); }
		public DateTime getEventResetTime() { return Time("eventResetTime"); }
		public object getAddEventOriginatorObject() { return Originator("addEventOriginator"); }
		public object getAcknowledgeEventOriginatorObject() { return Originator("acknowledgeEventOriginator"); }
		public object getResolveEventOriginatorObject() { return Originator("resolveEventOriginator"); }
		public object getResetEventOriginatorObject() { return Originator("resetEventOriginator"); }
		public int getNrDetectedCstExtensions() { return Number("nrDetectedCstExtensions"); }
		public int getNrConfiguredCstExtensions() { return Number("nrConfiguredCstExtensions"); }
		public int getErrorCode() { return Number("errorCode"); }
		public string getErrorDescription() { return Text("errorDescription"); }
		public string getLoadedConfigVersion() { return Text("loadedConfigVersion"); }
		public string getExpectedConfigVersion() { return Text("expectedConfigVersion"); }
		public int getNrWls2Slaves() { return Number("nrWls2Slaves"); }
		public int getWls2SlaveAddress(int index) { return Number("wls2SlaveAddress." + index); }
		public string getWls2SlaveName(int index) { return Text("wls2SlaveName." + index); }
		public string getCurrentHWVersion() { return Text("currentHWVersion"); }
		public string getMinimalHWVersion() { return Text("minimalHWVersion"); }
		public string getCurrentFwVersion() { return Text("currentFwVersion"); }
		public string getRequiredFwVersion() { return Text("requiredFwVersion"); }
		public bool isFlashMemoryError() { return Flag("flashMemoryError"); }
		public bool isEepromMemoryError() { return Flag("eepromMemoryError"); }
		public string getMissingMessages() { return Text("missingMessages"); }
		public TOIChipType getChipType() { return Member<TOIChipType>("chipType"); }
		public string getZoneNames() { return Text("zoneNames"); }
		public string getSpareBoosterName() { return Text("spareBoosterName"); }
		public int getSpareBoosterSerialNr() { return Number("spareBoosterSerialNr"); }
		public int getCallId() { return Number("callId"); }
		public int getOriginalCallId() { return Number("originalCallId"); }
		public int getCallPriority() { return Number("callPriority"); }
		public string getCallMacroName() { return Text("callMacroName"); }
		public TOICallOutputHandling getCallOutputHandling() { return Member<TOICallOutputHandling>("callOutputHandling"); }
		public TOICallTiming getCallTiming() { return Member<TOICallTiming>("callTiming"); }
		public string getCallStartChimesNames() { return Text("callStartChimesNames"); }
		public string getCallMessagesNames() { return Text("callMessagesNames"); }
		public int getCallMessageRepeatCount() { return Number("callMessageRepeatCount"); }
		public bool isCallLiveSpeech() { return Flag("callLiveSpeech"); }
		public string getCallEndChimesNames() { return Text("callEndChimesNames"); }
		public string getCallOutputsNames() { return Text("callOutputsNames"); }
		public string getAddedResourceNames() { return Text("addedResourceNames"); }
		public string getRemovedResourceNames() { return Text("removedResourceNames"); }
		public string getUnreachedResourceNames() { return Text("unreachedResourceNames"); }
		public TOICallState getCallStateCompleted() { return Member<TOICallState>("callStateCompleted"); }
		public bool isCallAborted() { return Flag("callAborted"); }
		public TOICallEndReason getCallEndReason() { return Member<TOICallEndReason>("callEndReason"); }
	}

	internal class EventOriginator : NamedValues, IEventOriginator_V0410
	{
		internal EventOriginator(IDictionary<string, string> values, string prefix) : base(values, prefix) {}

		public TOIEventOriginatorType getOriginatorType() { return Member<TOIEventOriginatorType>("originatorType"); }
		public TOIUnitType getUnitType() { return Member<TOIUnitType>("unitType"); }
		public string getUnitName() { return Text("unitName"); }
		public int getUnitSerialNr() { return Number("unitSerialNr"); }
		public string getAudioInputName() { return Text("audioInputName"); }
		public string getAudioOutputName() { return Text("audioOutputName"); }
		public string getInputContactName() { return Text("inputContactName"); }
		public int getUserId() { return Number("userId"); }
		public string getUserName() { return Text("userName"); }
		public string getTcpIpDeviceName() { return Text("tcpIpDeviceName"); }
		public int getIpAddress() { return Number("ipAddress"); }
	}
}
