/*
 * Converts values from the Open Interface COM library (diagnostic event states, event types and
 * action types) into the server's own EventState, EventType and EventAction enums. It also turns
 * the server enums into display strings through a ResourceManager over the server strings in
 * ServerApplication's assembly, using the enum member name as the key. The UI culture for those
 * lookups is read once, when the class's static fields are first initialized, from whichever
 * thread first touches the class. All methods are static and the constructor is private.
 * EventDateTime returns DateTime.MinValue for any timestamp dated 1 January 1970.
 */
using System;
using System.Text;
using System.Globalization;
using PRAESIDEOOPENINTERFACECOMSERVERLib;
using System.Resources;
using System.Threading;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// Provides methods for the translation of events between internal and
    /// external representations
    /// </summary>
    class TranslateEventItem
    {
        /// <summary>
        /// Uses the resources of ServerApplication
        /// </summary>
        private static readonly ResourceManager resourceMgr =
            new ResourceManager("Ixdalin.Praesideo.LoggingApplication.Server.LoggingApplicationServerStrings", typeof(ServerApplication).Assembly);

        /// <summary>
        /// Uses the resources of the current user interface
        /// </summary>
        private static CultureInfo resourceCulture = Thread.CurrentThread.CurrentUICulture;

        /// <summary>
        /// Used in <see cref="Ixdalin.Praesideo.LoggingApplication.Server.TranslateEventItem.EventDateTime(System.DateTime)"/>.
        /// </summary>
        private static readonly DateTime NULL_DATE_TIME = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// Only static members, no instances
        /// </summary>
        private TranslateEventItem()
        {
        }

        /// <summary>
        /// Translates a <c>IxdalinPA.TOIDiagEventState</c> to a <c>IxdalinPA.Audiopassport.LoggingApplication.EventState</c>
        /// </summary>
        /// <param name="eventState"><c>IxdalinPA.TOIDiagEventState</c>The value to
        /// be translated</param>
        /// <returns><c>IxdalinPA.Audiopassport.LoggingApplication.EventState</c>The
        /// translation of <paramref name="eventState"/></returns>
        public static EventState Status(TOIDiagEventState eventState)
        {
            // Returned unchanged when eventState matches none of the four cases below, because the
            // switch has no default branch; any such value therefore reads as New.
            EventState externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventState.New;

            // Each library state maps one to one onto the server state of the same meaning;
            // EventState declares no explicit values, so the results are New 0, Acknowledged 1,
            // Resolved 2 and Reset 3.
            switch (eventState)
            {
                case TOIDiagEventState.deNew:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventState.New;
                    break;

                case TOIDiagEventState.deAcknowledged:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventState.Acknowledged;
                    break;

                case TOIDiagEventState.deResolved:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventState.Resolved;
                    break;

                // Reset is the last EventState member; removed, updated and existing events have
                // no state here and appear only as actions in Action.
                case TOIDiagEventState.deReset:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventState.Reset;
                    break;
            }
            // Status(EventState) can turn this result into display text, using the member name,
            // for example "Resolved", as the resource key.
            return externalValue;
        }

        /// <summary>
        /// Translates a <c>IxdalinPA.Audiopassport.LoggingApplication.EventState</c>
        /// to a resource string
        /// </summary>
        /// <param name="eventState"><c>IxdalinPA.Audiopassport.LoggingApplication.EventState</c>the value 
        /// to be translated</param>
        /// <returns><c>IxdalinPA.Audiopassport.LoggingApplication.EventState</c>translation
        /// of <paramref name="eventState"/></returns>
        public static String Status(EventState eventState)
        {
            // No further internationalization needed because it'my internal
            // resource file
            return resourceMgr.GetString(eventState.ToString(), resourceCulture);
        }

        /// <summary>
        /// Translates a <c>IxdalinPA.TOIDiagEventType</c> to a
        /// <c>IxdalinPA.Audiopassport.LoggingApplication.EventType</c>
        /// </summary>
        /// <param name="eventType"><c>IxdalinPA.TOIDiagEventType</c> the value to
        /// be translated</param>
        /// <returns><c>IxdalinPA.Audiopassport.LoggingApplication.EventType</c>the
        /// translation of <paramref name="eventType"/></returns>
        public static EventType Type(TOIDiagEventType eventType)
        {
            // Starts at -1, the unknown value; the default branch sets it again after logging, so
            // an explicit unknown type and an unmapped one both yield -1.
            EventType externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UnknownDiagEventType;
            // Each listed library type maps to exactly one server type, and the order of the cases
            // has no effect on the result; a library value without a case here reaches the default
            // branch.
            switch (eventType)
            {
                // The amplifier faults fall in the 769 to 775 range: AmpFailure is 769 and
                // AmpFailureOrOverload is 770.
                case TOIDiagEventType.deAmpFailure:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.AmpFailure;
                    break;

                case TOIDiagEventType.deAmpFailureOrOverload:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.AmpFailureOrOverload;
                    break;

                // The library name has no Amp prefix, but the result is AmpFanFault, value 824,
                // the highest EventType value.
                case TOIDiagEventType.deFanFault:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.AmpFanFault;
                    break;

                // AmpGroundShort is 771; it is listed after the fan fault even though its value
                // lies between 770 and 772.
                case TOIDiagEventType.deAmpGroundShort:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.AmpGroundShort;
                    break;

                case TOIDiagEventType.deAmpOverheat:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.AmpOverheat;
                    break;

                case TOIDiagEventType.deAmpOverheatMute:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.AmpOverheatMute;
                    break;

                case TOIDiagEventType.deAmpOverload:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.AmpOverload;
                    break;

                case TOIDiagEventType.deAmpShortCircuit:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.AmpShortCircuit;
                    break;

                case TOIDiagEventType.deAudioPathSupervision:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.AudioPathSupervision;
                    break;

                // BoosterSpareSwitch yields 514 and BoosterSpareSwitch2 yields 529, so the second
                // variant is not next to the first in value.
                case TOIDiagEventType.deBoosterSpareSwitch:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.BoosterSpareSwitch;
                    break;

                case TOIDiagEventType.deBoosterSpareSwitch2:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.BoosterSpareSwitch2;
                    break;

                // The return variants are BoosterSpareSwitchReturn 515 and
                // BoosterSpareSwitchReturn2 530.
                case TOIDiagEventType.deBoosterSpareSwitchReturn:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.BoosterSpareSwitchReturn;
                    break;

                case TOIDiagEventType.deBoosterSpareSwitchReturn2:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.BoosterSpareSwitchReturn2;
                    break;

                case TOIDiagEventType.deBoosterStandby:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.BoosterStandby;
                    break;

                // The first call variants take 257 to 259 and the V2 variants take 261 to 264; no
                // EventType member has the value 260.
                case TOIDiagEventType.deCallChangeResource:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallChangeResource;
                    break;

                case TOIDiagEventType.deCallEnd:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallEnd;
                    break;

                case TOIDiagEventType.deCallStart:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallStart;
                    break;

                // The V2 call events are CallChangeResourceV2 261, CallEndV2 262, CallStartV2 263
                // and CallTimeOutV2 264; only the time-out has no first-variant counterpart.
                case TOIDiagEventType.deCallChangeResourceV2:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallChangeResourceV2;
                    break;

                case TOIDiagEventType.deCallEndV2:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallEndV2;
                    break;

                case TOIDiagEventType.deCallStartV2:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallStartV2;
                    break;

                case TOIDiagEventType.deCallTimeOutV2:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallTimeOutV2;
                    break;

                // Resumed (528) and suspended (527) are listed in the reverse of their numeric
                // order.
                case TOIDiagEventType.deCallLoggingResumed:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallLoggingResumed;
                    break;

                case TOIDiagEventType.deCallLoggingSuspended:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallLoggingSuspended;
                    break;

                case TOIDiagEventType.deCallStationExtension:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CallStationExtension;
                    break;

                case TOIDiagEventType.deClassASwitchOver:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.ClassASwitchOver;
                    break;

                // CobraNetInterface is 779 and CobraNetNetwork is 780.
                case TOIDiagEventType.deCobraNetInterface:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CobraNetInterface;
                    break;

                case TOIDiagEventType.deCobraNetNetwork:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.CobraNetNetwork;
                    break;

                case TOIDiagEventType.deConfigurationFile:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.ConfigurationFile;
                    break;

                case TOIDiagEventType.deConfigurationVersion:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.ConfigurationVersion;
                    break;

                case TOIDiagEventType.deEolFailure:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.EolFailure;
                    break;

                // End-of-line supervision becomes EndOfLineSupervision 802, a member separate from
                // EolFailure 783 above.
                case TOIDiagEventType.deEolSupervision:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.EndOfLineSupervision;
                    break;

                // The evacuation events are EvacAcknowledge 516, EvacReset 517 and EvacSet 518.
                case TOIDiagEventType.deEvacAcknowledge:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.EvacAcknowledge;
                    break;

                case TOIDiagEventType.deEvacReset:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.EvacReset;
                    break;

                case TOIDiagEventType.deEvacSet:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.EvacSet;
                    break;

                case TOIDiagEventType.deFlashCardChecksum:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.FlashCardChecksum;
                    break;

                case TOIDiagEventType.deFlashCardMissing:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.FlashCardMissing;
                    break;

                // GroupAFault is 810 and GroupBFault is 811.
                case TOIDiagEventType.deGroupAFault:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.GroupAFault;
                    break;

                case TOIDiagEventType.deGroupBFault:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.GroupBFault;
                    break;

                case TOIDiagEventType.deHundredVLineFault:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.HundredVLineFault;
                    break;

                case TOIDiagEventType.deIllegalConfiguration:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.IllegalConfiguration;
                    break;

                case TOIDiagEventType.deIncompatibleHwVersion:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.IncompatibleHwVersion;
                    break;

                case TOIDiagEventType.deLineShortCircuit:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.LineShortCircuit;
                    break;

                case TOIDiagEventType.deLoudspeakerSupervision:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.LoudspeakerSupervision;
                    break;

                case TOIDiagEventType.deMemoryError:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.MemoryError;
                    break;

                case TOIDiagEventType.deMicrophoneSupervision:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.MicrophoneSupervision;
                    break;

                // MostHalfPowerModeEnd is 519 and MostHalfPowerModeStart is 520, so end comes
                // before start in value.
                case TOIDiagEventType.deMostHalfPowerModeEnd:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.MostHalfPowerModeEnd;
                    break;

                case TOIDiagEventType.deMostHalfPowerModeStart:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.MostHalfPowerModeStart;
                    break;

                // NCStartup is 521, followed by OpenInterfaceConnect 522 and
                // OpenInterfaceDisconnect 523 below.
                case TOIDiagEventType.deNCStartup:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.NCStartup;
                    break;

                case TOIDiagEventType.deOpenInterfaceConnect:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.OpenInterfaceConnect;
                    break;

                case TOIDiagEventType.deOpenInterfaceDisconnect:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.OpenInterfaceDisconnect;
                    break;

                case TOIDiagEventType.dePilotToneCalibration:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.PilotToneCalibration;
                    break;

                // PowerBackupSupply is 791 and PowerBackupSupply2 is 808; the mains pair gives
                // PowerMainSupply 792 and PowerMainsSupply2 809, and the server names keep the
                // library's Main and Mains spellings.
                case TOIDiagEventType.dePowerBackupSupply:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.PowerBackupSupply;
                    break;

                case TOIDiagEventType.dePowerBackupSupply2:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.PowerBackupSupply2;
                    break;

                case TOIDiagEventType.dePowerMainsSupply2:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.PowerMainsSupply2;
                    break;

                case TOIDiagEventType.dePowerMainSupply:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.PowerMainSupply;
                    break;

                case TOIDiagEventType.dePrerecordedMessagesNames:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.PrerecordedMessagesNames;
                    break;

                case TOIDiagEventType.deRedundantRingBroken:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.RedundantRingBroken;
                    break;

                // The library name is shortened, but the server member is SystemInputContact,
                // value 795.
                case TOIDiagEventType.deSysInputContact:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.SystemInputContact;
                    break;

                // UnitConnect 526 lies in the 514 to 536 range, while UnitMissing,
                // UnitNotConfigured, UnitReset and UnitUnknownType take 796 to 799.
                case TOIDiagEventType.deUnitConnect:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UnitConnect;
                    break;

                case TOIDiagEventType.deUnitMissing:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UnitMissing;
                    break;

                case TOIDiagEventType.deUnitNotConfigured:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UnitNotConfigured;
                    break;

                case TOIDiagEventType.deUnitReset:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UnitReset;
                    break;

                case TOIDiagEventType.deUnitUnknownType:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UnitUnknownType;
                    break;

                // An explicit unknown type maps to -1 here, without the log entry that the default
                // branch writes.
                case TOIDiagEventType.deUnknownDiagEventType:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UnknownDiagEventType;
                    break;

                case TOIDiagEventType.deUserInjectedFault:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UserInjectedFault;
                    break;

                case TOIDiagEventType.deZoneLineFault:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.ZoneLineFault;
                    break;

                // WLSBoard is 801; WLSBoardMainSpare, 819, is handled further down.
                case TOIDiagEventType.deWLSBoard:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.WLSBoard;
                    break;

                // The remote supply and connection events map to 805, 806 and 807.
                case TOIDiagEventType.deRemotePowerSupply:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.RemotePowerSupply;
                    break;

                case TOIDiagEventType.deRemoteBackupSupply:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.RemoteBackupSupply;
                    break;

                case TOIDiagEventType.deRemoteConnection:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.RemoteConnection;
                    break;

                // The library name ends in SyncEvent, but the server member ends in SyncDiagEvent;
                // its value is 814.
                case TOIDiagEventType.deWls2CcbSyncEvent:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.Wls2CcbSyncDiagEvent;
                    break;

                case TOIDiagEventType.deBasicAmpMissing:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.BasicAmpMissing;
                    break;

                // UnitInvalidFwVersion is 816, set apart from the other unit types at 796 to 799.
                case TOIDiagEventType.deUnitInvalidFwVersion:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UnitInvalidFwVersion;
                    break;

                case TOIDiagEventType.deRedundantPowerSupply:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.RedundantPowerSupply;
                    break;

                // The user login events are UserLogIn 531, UserLogOut 532 and UserLogInFailed 533,
                // and OpenInterfaceConnectFailed 534 follows below.
                case TOIDiagEventType.deUserLogIn:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UserLogIn;
                    break;

                case TOIDiagEventType.deUserLogOut:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UserLogOut;
                    break;

                case TOIDiagEventType.deUserLogInFailed:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UserLogInFailed;
                    break;

                case TOIDiagEventType.deOpenInterfaceConnectFailed:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.OpenInterfaceConnectFailed;
                    break;

                case TOIDiagEventType.deLineInputSupervision:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.LineInputSupervision;
                    break;

                case TOIDiagEventType.deWLSBoardMainSpare:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.WLSBoardMainSpare;
                    break;

                // NoFaults, 820, is translated like any fault type; nothing in this method treats
                // it in a special way.
                case TOIDiagEventType.deNoFaults:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.NoFaults;
                    break;

                // BackupPowerModeStart 535 and BackupPowerModeEnd 536 lie in the 514 to 536 range,
                // not in the 769 to 824 range that holds PowerBackupSupply.
                case TOIDiagEventType.deBackupPowerModeStart:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.BackupPowerModeStart;
                    break;

                case TOIDiagEventType.deBackupPowerModeEnd:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.BackupPowerModeEnd;
                    break;

                // OmneoInterface is 822 and OmneoNetwork is 823.
                case TOIDiagEventType.deOmneoInterface:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.OmneoInterface;
                    break;

                case TOIDiagEventType.deOmneoNetwork:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.OmneoNetwork;
                    break;

                // Reached by any library value with no case above; the event is logged and still
                // translated, so the caller gets -1 rather than an exception.
                default:
                    // The message is formatted with the invariant culture; the library enum's
                    // ToString gives the member name, or the bare number for a value with no name,
                    // for example "Unknown diagnostic event: type = 1234".
                    ServerApplication.getInstance().Log(
                        string.Format(CultureInfo.InvariantCulture,
                            "Unknown diagnostic event: type = {0}",
                            eventType.ToString()));
                    // Repeats the initial -1, so this branch does not depend on the starting
                    // value.
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventType.UnknownDiagEventType;
                    break;
            }
            // Type(EventType) turns the result into display text with the member name as key, for
            // example "AmpFanFault", or "UnknownDiagEventType" for -1.
            return externalValue;
        }


        /// <summary>
        /// Translates a <c>IxdalinPA.Audiopassport.LoggingApplication.EventType</c>
        /// to a resource string
        /// </summary>
        /// <param name="eventType"><c>IxdalinPA.Audiopassport.LoggingApplication.EventType</c>the value 
        /// to be translated</param>
        /// <returns><c>IxdalinPA.Audiopassport.LoggingApplication.EventType</c>translation
        /// of <paramref name="eventType"/></returns>
        public static String Type(EventType eventType)
        {
            // No further internationalization needed because it'my internal
            // resource file
            return resourceMgr.GetString(eventType.ToString(), resourceCulture);
        }


        /// <summary>
        /// Translates a <c>IxdalinPA.TOIActionType</c> to a <c>IxdalinPA.Audiopassport.LoggingApplication.EventAction</c>
        /// </summary>
        /// <param name="eventAction"><c>IxdalinPA.TOIActionType</c> the value to
        /// be translated</param>
        /// <returns><c>IxdalinPA.Audiopassport.LoggingApplication.EventAction</c>the
        /// translation of <paramref name="eventAction"/></returns>
        public static EventAction Action(TOIActionType eventAction)
        {
            // Returned when eventAction matches none of the eight cases, because the switch has no
            // default branch; an unmapped action therefore reads as a new event.
            EventAction externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventAction.New;

            // The eight library actions map one to one onto EventAction, whose explicit values run
            // from New 0 to ExistingLast 7, so an int cast of the result stays in the range 0 to
            // 7.
            switch (eventAction)
            {
                case TOIActionType.actNew:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventAction.New;
                    break;

                case TOIActionType.actAcknowledged:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventAction.Acknowledged;
                    break;

                case TOIActionType.actResolved:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventAction.Resolved;
                    break;

                case TOIActionType.actReset:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventAction.Reset;
                    break;

                // Removed 4 and Updated 5 have no matching EventState; they exist only as actions.
                case TOIActionType.actRemoved:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventAction.Removed;
                    break;

                case TOIActionType.actUpdated:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventAction.Updated;
                    break;

                // Existing 6 and ExistingLast 7 keep separate values, so a caller can tell the
                // last existing event apart from the ones before it.
                case TOIActionType.actExisting:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventAction.Existing;
                    break;

                case TOIActionType.actExistingLast:
                    externalValue = Ixdalin.Praesideo.LoggingApplication.Server.EventAction.ExistingLast;
                    break;
            }
            return externalValue;
        }

        /// <summary>
        /// Translates a <see cref="System.DateTime"/> representig an event time to it's internal
        /// representation.
        /// </summary>
        /// <param name="eventDateTime">Date/Time of an <see cref="LoggingApplicationInt.EventItem"/>.</param>
        /// <returns>Date/Time of the event in internal representation.</returns>
        public static DateTime EventDateTime(DateTime eventDateTime)
        {
            // This is the result for a timestamp on the null date; DateTime.MinValue is midnight
            // on 1 January of year 1.
            DateTime datetime = DateTime.MinValue;

            // Only the date part is compared, so any time of day on 1 January 1970 counts as the
            // null date; for example, 1970-01-01 13:45 gives DateTime.MinValue.
            DateTime dt = eventDateTime.Date;
            // NULL_DATE_TIME is already at midnight, so its Date equals itself; DateTime.Equals
            // compares ticks and ignores Kind, so a UTC and a local 1970-01-01 both match.
            if (!dt.Equals(NULL_DATE_TIME.Date))
            {
                // Any other date passes through with its time and Kind unchanged; for example,
                // 2010-05-03 08:00 is returned as it was given.
                datetime = eventDateTime;
            }
            return datetime;
        }
    }
}
