/*
 * Wraps one diagnostic fault event from the Praesideo open-interface COM server as a
 * logging-server object. After the DiagEvent base constructor runs, the constructor sets the group
 * to Fault and converts the acknowledge, resolve and reset times and the state through
 * TranslateEventItem. It then builds a type-specific extra-information text and reads the three
 * originator objects, releasing each COM wrapper after use. getExtraInformation switches on the
 * inherited type field and fills localized resource strings with values read from the event. The
 * properties expose the captured values, and only Status can be changed after construction.
 */
namespace Ixdalin.Praesideo.LoggingApplication.Server {
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Text;

  internal class FaultEvent : DiagEvent {
    /// <summary>
    /// These constants are resource names passed to GetResourceString, not the displayed text; the
    /// shown text comes from the application's resources, so renaming one breaks the lookup.
    /// </summary>
    private const string MUTED = "Muted";
    private const string CONNECTEDCONFIGURED = "ConnectedConfigured";
    private const string FAULTCODE = "FaultCode";
    private const string VERSIONEXPECTED = "VersionExpected";
    private const string VERSIONREQUIRED = "VersionRequired";
    private const string FLASH = "Flash";
    private const string EEPROM = "Eeprom";
    private const string CNM = "Cnm";
    private const string CPU = "Cpu";
    private const string MMP = "Mmp";
    private const string UNKNOWN = "Unknown";
    private const string SN = "Sn";
    private const string CCB = "Ccb";
    private const string RCS = "Rcs";
    private const string OMNEO = "Omneo";

    /// <summary>
    /// Each originator string stays null when the COM server returns no matching originator object;
    /// each time holds whatever TranslateEventItem.EventDateTime gives for the raw value.
    /// </summary>
    protected EventState status;
    protected DateTime acknowledgeTime;
    protected string acknowledgeOriginator;
    protected DateTime resolveTime;
    protected string resolveOriginator;
    protected DateTime resetTime;
    protected string resetOriginator;

    public FaultEvent(PRAESIDEOOPENINTERFACECOMSERVERLib.IDiagEvent_V0410 idiagEvent,
                      PRAESIDEOOPENINTERFACECOMSERVERLib.TOIActionType eventAction,
                      int eventId) 
              : base(idiagEvent, eventAction, eventId) { 
      // Get event data specific for faults:
      this.group = Library.EventGroup.Fault;
      // These reads use the same idiagEvent the base constructor received, so the COM object must
      // still be valid here.
      this.acknowledgeTime = TranslateEventItem.EventDateTime(idiagEvent.getEventAckTime());
      this.resolveTime = TranslateEventItem.EventDateTime(idiagEvent.getEventResolveTime());
      this.resetTime = TranslateEventItem.EventDateTime(idiagEvent.getEventResetTime());
      this.status = TranslateEventItem.Status(idiagEvent.getEventState());
      // This virtual call runs during construction, so an override in a subclass runs before that
      // subclass's own constructor body and must not depend on fields set there.
      this.extraInformation = this.getExtraInformation(idiagEvent);

      // Originator of the acknowledge fault
      var acknowledgeOriginatorObject = idiagEvent.getAcknowledgeEventOriginatorObject() as
                                PRAESIDEOOPENINTERFACECOMSERVERLib.IEventOriginator_V0410;
      // The "as" cast yields null both when no originator is returned and when the object lacks
      // IEventOriginator_V0410; either way the originator field stays null.
      if (acknowledgeOriginatorObject != null) {
        this.acknowledgeOriginator = DiagEvent.getOriginator(acknowledgeOriginatorObject);
        // The originator text is read before the release, because the wrapper cannot be used
        // afterwards; the IsComObject check keeps ReleaseComObject from throwing ArgumentException
        // on a non-COM object.
        if (System.Runtime.InteropServices.Marshal.IsComObject(acknowledgeOriginatorObject)) System.Runtime.InteropServices.Marshal.ReleaseComObject(acknowledgeOriginatorObject);
      }

      // Originator of the resolve fault
      var resolveOriginatorObject = idiagEvent.getResolveEventOriginatorObject() as
                                    PRAESIDEOOPENINTERFACECOMSERVERLib.IEventOriginator_V0410;
      if (resolveOriginatorObject != null) {
        this.resolveOriginator = DiagEvent.getOriginator(resolveOriginatorObject);
        // Same pattern as the acknowledge originator: read first, then release the COM wrapper.
        if (System.Runtime.InteropServices.Marshal.IsComObject(resolveOriginatorObject)) System.Runtime.InteropServices.Marshal.ReleaseComObject(resolveOriginatorObject);
      }

      // Originator of the reset fault
      var resetOriginatorObject = idiagEvent.getResetEventOriginatorObject() as 
                                  PRAESIDEOOPENINTERFACECOMSERVERLib.IEventOriginator_V0410;
      if (resetOriginatorObject != null) {
        this.resetOriginator = DiagEvent.getOriginator(resetOriginatorObject);
        // Same pattern again for the reset originator; the three blocks are independent, so any of
        // them may leave its field null.
        if (System.Runtime.InteropServices.Marshal.IsComObject(resetOriginatorObject)) System.Runtime.InteropServices.Marshal.ReleaseComObject(resetOriginatorObject);
      }
    }

    ///<summary> Get the extra info for the specific type of event </summary>
    protected virtual string getExtraInformation(PRAESIDEOOPENINTERFACECOMSERVERLib.IDiagEvent_V0410 idiagEvent) {
      // Get the event info specific for the type of fault
      string extraInfo = string.Empty;
      // Each branch returns an empty string unless it assigns extraInfo; only the default branch
      // also writes a log line.
      switch (this.type) {
        case EventType.AmpOverheatMute:
          extraInfo = ServerApplication.getInstance().GetResourceString(FaultEvent.MUTED);
          break;
        case EventType.CallStationExtension:
          // The CONNECTEDCONFIGURED resource is filled with the detected count as {0} and the
          // configured count as {1}.
          extraInfo = string.Format(ServerApplication.getInstance().GetResourceString(
                                     FaultEvent.CONNECTEDCONFIGURED),
                                     idiagEvent.getNrDetectedCstExtensions().ToString(),
                                     idiagEvent.getNrConfiguredCstExtensions().ToString());
          break;
        case EventType.CobraNetInterface:
        case EventType.CobraNetNetwork:
        case EventType.OmneoInterface:
        case EventType.OmneoNetwork:
          int faultCode = idiagEvent.getErrorCode();
          // Shifting and then masking keeps only bits 16 to 23 of the error code. Example:
          // 0x00AB1234 >> 16 gives 0xAB, and & 0xFF keeps 0xAB, so 171 is shown. Because the mask
          // drops the sign bits, the result is always 0 to 255, even for a negative code.
          faultCode = faultCode >> 16;
          faultCode = faultCode & 0x000000FF;
          extraInfo = String.Format(ServerApplication.getInstance().GetResourceString(
                                     FaultEvent.FAULTCODE), faultCode.ToString());
          break;
        case EventType.ConfigurationVersion:
          // The VERSIONEXPECTED resource takes the loaded version as {0} and the expected version
          // as {1}.
          extraInfo = String.Format(ServerApplication.getInstance().GetResourceString(
                                    FaultEvent.VERSIONEXPECTED), 
                                    idiagEvent.getLoadedConfigVersion(),
                                    idiagEvent.getExpectedConfigVersion());
          break;
        case EventType.EndOfLineSupervision:
        case EventType.LoudspeakerSupervision:
          // Lists every slave as "[address in lower-case hex, name]", separated by ", ". Example:
          // slaves 10 "A" and 255 "B" give "[a, A], [ff, B]". With zero slaves the loop does not
          // run and the text is empty.
          StringBuilder builder = new StringBuilder("");
          int nrOfWls2Slaves = idiagEvent.getNrWls2Slaves();
          for (int i = 0; i < nrOfWls2Slaves; i++) {
            int address = idiagEvent.getWls2SlaveAddress(i);
            string name = idiagEvent.getWls2SlaveName(i);
            builder.Append(string.Format("[{0}, {1}]", address.ToString("x"), name));
            // The separator is added only between entries, so no trailing ", " appears after the
            // last slave.
            if (i < nrOfWls2Slaves - 1) {
              builder.Append(", ");
            }
          }
          extraInfo = builder.ToString();
          break;
        case EventType.IncompatibleHwVersion:
          // VERSIONREQUIRED is shared with UnitInvalidFwVersion below; here {0} is the current and
          // {1} the minimal hardware version.
          extraInfo = String.Format(ServerApplication.getInstance().GetResourceString(
                                    FaultEvent.VERSIONREQUIRED),
                                    idiagEvent.getCurrentHWVersion(),
                                    idiagEvent.getMinimalHWVersion());
          break;
        case EventType.MemoryError:
          // Flash comes first and EEPROM second, joined by ", " only when both are set. Example:
          // both errors give "Flash, Eeprom" in resource text, and neither gives an empty string.
          StringBuilder memoryErrors = new StringBuilder();
          if (idiagEvent.isFlashMemoryError()) {
            memoryErrors.Append(ServerApplication.getInstance().GetResourceString(FaultEvent.FLASH));
          }
          if (idiagEvent.isEepromMemoryError()) {
            if (memoryErrors.Length != 0) {
              memoryErrors.Append(", ");
            }
            memoryErrors.Append(ServerApplication.getInstance().GetResourceString(FaultEvent.EEPROM));
          }
          extraInfo = memoryErrors.ToString();
          break;
        case EventType.PrerecordedMessagesNames:
          extraInfo = idiagEvent.getMissingMessages();
          break;
        case EventType.UnitReset:
          // Chip types not listed here fall through without a match and leave extraInfo empty,
          // with no log entry.
          switch (idiagEvent.getChipType()) {
            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOIChipType.ToiChipTypeCnm:
              extraInfo = ServerApplication.getInstance().GetResourceString(FaultEvent.CNM);  
              break;
            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOIChipType.ToiChipTypeCpu:
              extraInfo = ServerApplication.getInstance().GetResourceString(FaultEvent.CPU);
              break;
            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOIChipType.ToiChipTypeMmp:
              extraInfo = ServerApplication.getInstance().GetResourceString(FaultEvent.MMP);
              break;
            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOIChipType.ToiChipTypeUnknown:
              extraInfo = ServerApplication.getInstance().GetResourceString(FaultEvent.UNKNOWN);
              break;
            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOIChipType.ToiChipTypeCcb:
              extraInfo = ServerApplication.getInstance().GetResourceString(FaultEvent.CCB);
              break;
            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOIChipType.ToiChipTypeRcs:
              extraInfo = ServerApplication.getInstance().GetResourceString(FaultEvent.RCS);
              break;
            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOIChipType.ToiChipTypeOmneo:
              extraInfo = ServerApplication.getInstance().GetResourceString(FaultEvent.OMNEO);
              break;
          }
          break;
        case EventType.UserInjectedFault:
          // These three branches pass the text from the COM server through unchanged.
          extraInfo = idiagEvent.getErrorDescription();
          break;
        case EventType.ZoneLineFault:
          extraInfo = idiagEvent.getZoneNames();
          break;
        case EventType.UnitInvalidFwVersion:
          // VERSIONREQUIRED is reused for firmware, with the current version as {0} and the
          // required version as {1}.
          extraInfo = String.Format(ServerApplication.getInstance().GetResourceString(
                                    FaultEvent.VERSIONREQUIRED),
                                    idiagEvent.getCurrentFwVersion(),
                                    idiagEvent.getRequiredFwVersion());
          break;
        // Listed types are known faults that carry no extra text; listing them keeps them out of
        // the default branch and its log line.
        case EventType.AmpFailure:
        case EventType.AmpFailureOrOverload:
        case EventType.AmpGroundShort:
        case EventType.AmpOverheat:
        case EventType.AmpOverload:
        case EventType.AmpShortCircuit:
        case EventType.AudioPathSupervision:
        case EventType.BoosterStandby:
        case EventType.ConfigurationFile:
        case EventType.EolFailure:
        case EventType.FlashCardChecksum:
        case EventType.FlashCardMissing:
        case EventType.IllegalConfiguration:
        case EventType.LineShortCircuit:
        case EventType.MicrophoneSupervision:
        case EventType.PilotToneCalibration:
        case EventType.PowerBackupSupply:
        case EventType.PowerMainSupply:
        case EventType.RedundantRingBroken:
        case EventType.SystemInputContact:
        case EventType.UnitMissing:
        case EventType.UnitNotConfigured:
        case EventType.UnitUnknownType:
        case EventType.WLSBoard:
        case EventType.RemotePowerSupply:
        case EventType.RemoteBackupSupply:
        case EventType.RemoteConnection:
        case EventType.PowerBackupSupply2:
        case EventType.PowerMainsSupply2:
        case EventType.GroupAFault:
        case EventType.GroupBFault:
        case EventType.ClassASwitchOver:
        case EventType.HundredVLineFault:
        case EventType.Wls2CcbSyncDiagEvent:
        case EventType.BasicAmpMissing:
        case EventType.RedundantPowerSupply:
        case EventType.LineInputSupervision:
        case EventType.WLSBoardMainSpare:
        case EventType.NoFaults:
        case EventType.AmpFanFault:
          // No extra information for these fault types
          break;

        // Other events are not handled here, but are written in the logfile for debugging
        default:
          // Types missing from every case list are logged, and an empty string is still returned,
          // so construction continues for new or unknown fault types.
          ServerApplication.getInstance().Log("Unknown/unhandled fault event: type=" + this.type.ToString());
          break;
      }

      return extraInfo;
    }

    #region -- Properties --

    /// <summary>
    /// Status is the only writable property, so the state can be updated after construction; the
    /// times and originators stay as read from the COM event.
    /// </summary>
    public EventState Status { get { return this.status; } set { this.status = value; } }
    public DateTime AcknowledgeTime { get { return this.acknowledgeTime; } }
    public string AcknowledgeOriginator { get { return this.acknowledgeOriginator; } }
    public DateTime ResolveTime { get { return this.resolveTime; } }
    public string ResolveOriginator { get { return this.resolveOriginator; } }
    public DateTime ResetTime { get { return this.resetTime; } }
    public string ResetOriginator { get { return this.resetOriginator; } }
    #endregion

  }
}
