// Stand-in for the enums of the open interface (a COM library that only exists beside the real
// device): the members the server names. Values travel on the wire as member names; a value that
// is not sent reads as the first member (0).
namespace PRAESIDEOOPENINTERFACECOMSERVERLib
{
	/// <summary>What happened to an event (the action field of an EVENT line).</summary>
	public enum TOIActionType
	{
		actNew, actAcknowledged, actResolved, actReset, actRemoved, actUpdated, actExisting, actExistingLast,
		toiActionType_Reset = actReset
	}

	/// <summary>The group of an event, and the groups a client subscribes to.</summary>
	public enum TOIDiagEventGroup
	{
		TOI_DIAGEVENTGROUP_FAULT, TOI_DIAGEVENTGROUP_GENERAL, TOI_DIAGEVENTGROUP_CALL,
		toiEventGroup_Fault, toiEventGroup_Active, toiEventGroup_Tracking
	}

	public enum TOIDiagEventState { deNew, deAcknowledged, deResolved, deReset }

	public enum TOIDiagEventType
	{
		deUnknownDiagEventType,
		deAmpFailure, deAmpFailureOrOverload, deFanFault, deAmpGroundShort, deAmpOverheat,
		deAmpOverheatMute, deAmpOverload, deAmpShortCircuit, deAudioPathSupervision,
		deBoosterSpareSwitch, deBoosterSpareSwitch2, deBoosterSpareSwitchReturn,
		deBoosterSpareSwitchReturn2, deBoosterStandby, deCallChangeResource, deCallEnd, deCallStart,
		deCallChangeResourceV2, deCallEndV2, deCallStartV2, deCallTimeOutV2, deCallLoggingResumed,
		deCallLoggingSuspended, deCallStationExtension, deClassASwitchOver, deCobraNetInterface,
		deCobraNetNetwork, deConfigurationFile, deConfigurationVersion, deEolFailure, deEolSupervision,
		deEvacAcknowledge, deEvacReset, deEvacSet, deFlashCardChecksum, deFlashCardMissing,
		deGroupAFault, deGroupBFault, deHundredVLineFault, deIllegalConfiguration,
		deIncompatibleHwVersion, deLineShortCircuit, deLoudspeakerSupervision, deMemoryError,
		deMicrophoneSupervision, deMostHalfPowerModeEnd, deMostHalfPowerModeStart, deNCStartup,
		deOpenInterfaceConnect, deOpenInterfaceDisconnect, dePilotToneCalibration, dePowerBackupSupply,
		dePowerBackupSupply2, dePowerMainsSupply2, dePowerMainSupply, dePrerecordedMessagesNames,
		deRedundantRingBroken, deSysInputContact, deUnitConnect, deUnitMissing, deUnitNotConfigured,
		deUnitReset, deUnitUnknownType, deUserInjectedFault, deZoneLineFault, deWLSBoard,
		deRemotePowerSupply, deRemoteBackupSupply, deRemoteConnection, deWls2CcbSyncEvent,
		deBasicAmpMissing, deUnitInvalidFwVersion, deRedundantPowerSupply, deUserLogIn, deUserLogOut,
		deUserLogInFailed, deOpenInterfaceConnectFailed, deLineInputSupervision, deWLSBoardMainSpare,
		deNoFaults, deBackupPowerModeStart, deBackupPowerModeEnd, deOmneoInterface, deOmneoNetwork
	}

	public enum TOIUnitType
	{
		DEVICE_UNIT_TYPE_NOTAVAILABLE, DEVICE_UNIT_TYPE_SYSTEMCONTROLLER, DEVICE_UNIT_TYPE_AMPLIFIER,
		DEVICE_UNIT_TYPE_MASTERSTATION, DEVICE_UNIT_TYPE_FIBERINTERFACE, DEVICE_UNIT_TYPE_AUDIOINTERFACE,
		DEVICE_UNIT_TYPE_COBRANETINTERFACE, DEVICE_UNIT_TYPE_MULTICHANNELINTERFACE,
		DEVICE_UNIT_TYPE_ANNOUNCEMENTSTACKER, DEVICE_UNIT_TYPE_OMNEO
	}

	public enum TOIEventOriginatorType
	{
		DIAG_EVENT_ORIGINATOR_TYPE_UNKNOWN, DIAG_EVENT_ORIGINATOR_TYPE_INT_AIM, DIAG_EVENT_ORIGINATOR_TYPE_ANALOG_AOM,
		DIAG_EVENT_ORIGINATOR_TYPE_CONTACT, DIAG_EVENT_ORIGINATOR_TYPE_USER, DIAG_EVENT_ORIGINATOR_TYPE_UNIT,
		DIAG_EVENT_ORIGINATOR_TYPE_GROUP, DIAG_EVENT_ORIGINATOR_TYPE_GROUP_MEMBER_UNIT
	}

	public enum TOIChipType
	{
		ToiChipTypeUnknown, ToiChipTypeCnm, ToiChipTypeCpu, ToiChipTypeMmp, ToiChipTypeCcb, ToiChipTypeRcs, ToiChipTypeOmneo
	}

	public enum TOICallOutputHandling { toOutputPartial, toOutputNonPartial, toOutputStacked }

	public enum TOICallTiming { toCallTimingImmediate, toCallTimingTimeShifted, toCallTimingSurveillance }

	public enum TOICallState
	{
		toCallStateUndefined, toCallStateStarting, toCallStateActive, toCallStateCompletedUnsatisfactory, toCallStateFailed
	}

	/// <summary>The server names no member of this one: a reason travels as its number.</summary>
	public enum TOICallEndReason { }
}
