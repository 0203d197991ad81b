using System.ServiceProcess;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Drawing;
using PRAESIDEOOPENINTERFACECOMSERVERLib; //INamedObject, IUsers, IUser, IUserAccessRight

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// Handles a change of the connection to the network controller
    /// </summary>
    internal delegate void ConnectionEventHandler(object sender, ConnectionEventArgs arguments);

    /// <summary>
    /// Handles the reaching of a critical size mark
    /// </summary>
    internal delegate void CriticalSizeReachedEventHandler(object sender, CriticalSizeReachedEventArgs arguments);

    /// <summary>
    /// Handles a database access problem
    /// </summary>
    internal delegate void DatabaseAccessEventHandler(object sender, DatabaseAccessEventArgs arguments);

    /// <summary>
    /// Handles a change of a diagnostic event
    /// </summary>
    internal delegate void DiagEventChangedEventHandler(object sender, DiagEventChangedEventArgs arguments);

    /// <summary>
    /// Enables or disables the conversion of the database
    /// </summary>
    internal delegate void EnableConvertDatabase(object sender, bool enable);

    /// <summary>
    /// Handles a change of an event
    /// </summary>
    public delegate void EventChangedEventHandler(object sender, Ixdalin.Praesideo.LoggingApplication.Library.EventChangedEventArgs arguments);

    /// <summary>
    /// Handles a change of the logging status
    /// </summary>
    internal delegate void LoggingStatusEventHandler(object sender, string[] arguments, Icon iconWindow);

    /// <summary>
    /// Speciefies the event types which can occure.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Identifier of a UnknownDiagEvent
        /// </summary>
        UnknownDiagEventType = -1,

        /// <summary>
        /// Identifier of a CallChangeResource
        /// </summary>
        CallChangeResource = 257,

        /// <summary>
        /// Identifier of a CallEnd
        /// </summary>
        CallEnd = 258,

        /// <summary>
        /// Identifier of a CallStart
        /// </summary>
        CallStart = 259,

        /// <summary>
        /// Identifier of a CallChangeResourceV2
        /// </summary>
        CallChangeResourceV2 = 261,

        /// <summary>
        /// Identifier of a CallEndV2
        /// </summary>
        CallEndV2 = 262,

        /// <summary>
        /// Identifier of a CallStartV2
        /// </summary>
        CallStartV2 = 263,

        /// <summary>
        /// Identifier of a CallTimeOutV2
        /// </summary>
        CallTimeOutV2 = 264,

        /// <summary>
        /// Identifier of a BoosterSpareSwitch
        /// </summary>
        BoosterSpareSwitch = 514,

        /// <summary>
        /// Identifier of a BoosterSpareSwitchReturn
        /// </summary>
        BoosterSpareSwitchReturn = 515,

        /// <summary>
        /// Identifier of a EvacAcknowledge
        /// </summary>
        EvacAcknowledge = 516,

        /// <summary>
        /// Identifier of a EvacReset
        /// </summary>
        EvacReset = 517,

        /// <summary>
        /// Identifier of a EvacSet
        /// </summary>
        EvacSet = 518,

        /// <summary>
        /// Identifier of a MostHalfPowerModeEnd
        /// </summary>
        MostHalfPowerModeEnd = 519,

        /// <summary>
        /// Identifier of a MostHalfPowerModeStart
        /// </summary>
        MostHalfPowerModeStart = 520,

        /// <summary>
        /// Identifier of a NCStartup
        /// </summary>
        NCStartup = 521,

        /// <summary>
        /// Identifier of a OpenInterfaceConnect
        /// </summary>
        OpenInterfaceConnect = 522,

        /// <summary>
        /// Identifier of a OpenInterfaceDisconnect
        /// </summary>
        OpenInterfaceDisconnect = 523,

        /// <summary>
        /// Identifier of a UnitConnect
        /// </summary>
        UnitConnect = 526,

        /// <summary>
        /// Identifier of a deCallLoggingSuspended
        /// </summary>
        CallLoggingSuspended = 527,

        /// <summary>
        /// Identifier of a deCallLoggingResumed
        /// </summary>
        CallLoggingResumed = 528,

        /// <summary>
        /// Identifier of a BoosterSpareSwitch2
        /// </summary>
        BoosterSpareSwitch2 = 529,

        /// <summary>
        /// Identifier of a BoosterSpareSwitchReturn2
        /// </summary>
        BoosterSpareSwitchReturn2 = 530,

        /// <summary>
        /// Identifier of a deUserLogIn
        /// </summary>
        UserLogIn = 531,

        /// <summary>
        /// Identifier of a deUserLogOut
        /// </summary>
        UserLogOut = 532,

        /// <summary>
        /// Identifier of a deUserLogInFailed
        /// </summary>
        UserLogInFailed = 533,

        /// <summary>
        /// Identifier of a OpenInterfaceConnectFailed
        /// </summary>
        OpenInterfaceConnectFailed = 534,

        /// <summary>
        /// Identifier of a BackupPowerModeStart
        /// </summary>
        BackupPowerModeStart = 535,

        /// <summary>
        /// Identifier of a BackupPowerModeEnd
        /// </summary>
        BackupPowerModeEnd = 536,

        /// <summary>
        /// Identifier of a AmpFailure
        /// </summary>
        AmpFailure = 769,

        /// <summary>
        /// Identifier of a AmpFailureOrOverload
        /// </summary>
        AmpFailureOrOverload = 770,

        /// <summary>
        /// Identifier of a AmpGroundShort
        /// </summary>
        AmpGroundShort = 771,

        /// <summary>
        /// Identifier of a AmpOverheat
        /// </summary>
        AmpOverheat = 772,

        /// <summary>
        /// Identifier of a AmpOverheatMute
        /// </summary>
        AmpOverheatMute = 773,

        /// <summary>
        /// Identifier of a AmpOverload
        /// </summary>
        AmpOverload = 774,

        /// <summary>
        /// Identifier of a AmpShortCircuit
        /// </summary>
        AmpShortCircuit = 775,

        /// <summary>
        /// Identifier of a AudioPathSupervision
        /// </summary>
        AudioPathSupervision = 776,

        /// <summary>
        /// Identifier of a BoosterStandby
        /// </summary>
        BoosterStandby = 777,

        /// <summary>
        /// Identifier of a CallStationExtension
        /// </summary>
        CallStationExtension = 778,

        /// <summary>
        /// Identifier of a CobraNetInterface
        /// </summary>
        CobraNetInterface = 779,

        /// <summary>
        /// Identifier of a CobraNetNetwork
        /// </summary>
        CobraNetNetwork = 780,

        /// <summary>
        /// Identifier of a ConfigurationFile
        /// </summary>
        ConfigurationFile = 781,

        /// <summary>
        /// Identifier of a ConfigurationVersion
        /// </summary>
        ConfigurationVersion = 782,

        /// <summary>
        /// Identifier of a EolFailure
        /// </summary>
        EolFailure = 783,

        /// <summary>
        /// Identifier of a FlashCardChecksum
        /// </summary>
        FlashCardChecksum = 784,

        /// <summary>
        /// Identifier of a FlashCardMissing
        /// </summary>
        FlashCardMissing = 785,

        /// <summary>
        /// Identifier of a IllegalConfiguration
        /// </summary>
        IllegalConfiguration = 786,

        /// <summary>
        /// Identifier of a LineShortCircuit
        /// </summary>
        LineShortCircuit = 787,

        /// <summary>
        /// Identifier of a MemoryError
        /// </summary>
        MemoryError = 788,

        /// <summary>
        /// Identifier of a MicrophoneSupervision
        /// </summary>
        MicrophoneSupervision = 789,

        /// <summary>
        /// Identifier of a PilotToneCalibration
        /// </summary>
        PilotToneCalibration = 790,

        /// <summary>
        /// Identifier of a PowerBackupSupply
        /// </summary>
        PowerBackupSupply = 791,

        /// <summary>
        /// Identifier of a PowerMainSupply
        /// </summary>
        PowerMainSupply = 792,

        /// <summary>
        /// Identifier of a PrerecordedMessagesNames
        /// </summary>
        PrerecordedMessagesNames = 793,

        /// <summary>
        /// Identifier of a RedundantRingBroken
        /// </summary>
        RedundantRingBroken = 794,

        /// <summary>
        /// Identifier of a SysInputContact
        /// </summary>
        SystemInputContact = 795,

        /// <summary>
        /// Identifier of a UnitMissing
        /// </summary>
        UnitMissing = 796,

        /// <summary>
        /// Identifier of a UnitNotConfigured
        /// </summary>
        UnitNotConfigured = 797,

        /// <summary>
        /// Identifier of a UnitReset
        /// </summary>
        UnitReset = 798,

        /// <summary>
        /// Identifier of a UnitUnknownType
        /// </summary>
        UnitUnknownType = 799,

        /// <summary>
        /// Identifier of a UserInjectedFault
        /// </summary>
        UserInjectedFault = 800,

        /// <summary>
        /// Identifier of a WLSBoard
        /// </summary>
        WLSBoard = 801,

        /// <summary>
        /// Identifier of a EndOfLineSupervision
        /// </summary>
        EndOfLineSupervision = 802,

        /// <summary>
        /// Identifier of a LoudspeakerSupervision
        /// </summary>
        LoudspeakerSupervision = 803,

        /// <summary>
        /// Identifier of a IncompatibleHwVersion
        /// </summary>
        IncompatibleHwVersion = 804,

        /// <summary>
        /// Identifier of a RemotePowerSupply
        /// </summary>
        RemotePowerSupply = 805,

        /// <summary>
        /// Identifier of a RemoteBackupSupply
        /// </summary>
        RemoteBackupSupply = 806,

        /// <summary>
        /// Identifier of a RemoteConnection
        /// </summary>
        RemoteConnection = 807,

        /// <summary>
        /// Identifier of a PowerBackupSupply2
        /// </summary>
        PowerBackupSupply2 = 808,

        /// <summary>
        /// Identifier of a PowerMainsSupply2
        /// </summary>
        PowerMainsSupply2 = 809,

        /// <summary>
        /// Identifier of a GroupAFault
        /// </summary>
        GroupAFault = 810,

        /// <summary>
        /// Identifier of a GroupBFault
        /// </summary>
        GroupBFault = 811,

        /// <summary>
        /// Identifier of a ClassASwitchOver
        /// </summary>
        ClassASwitchOver = 812,

        /// <summary>
        /// Identifier of a HundredVLineFault
        /// </summary>
        HundredVLineFault = 813,

        /// <summary>
        /// Identifier of a Wls2CcbSyncDiagEvent
        /// </summary>
        Wls2CcbSyncDiagEvent = 814,

        /// <summary>
        /// Identifier of a BasicAmpMissing
        /// </summary>
        BasicAmpMissing = 815,

        /// <summary>
        /// Identifier of a UnitInvalidFwVersion
        /// </summary>
        UnitInvalidFwVersion = 816,

        /// <summary>
        /// Identifier of a RedundantPowerSupply
        /// </summary>
        RedundantPowerSupply = 817,

        /// <summary>
        /// Identifier of a LineInputSupervision
        /// </summary>
        LineInputSupervision = 818,

        /// <summary>
        /// Identifier of a WLSBoardMainSpare
        /// </summary>
        WLSBoardMainSpare = 819,

        /// <summary>
        /// Identifier of a NoFaults
        /// </summary>
        NoFaults = 820,

        /// <summary>
        /// Identifier of a ZoneLineFault
        /// </summary>
        ZoneLineFault = 821,

        /// <summary>
        /// Identifier of a Omneo Interface
        /// </summary>
        OmneoInterface = 822,

        /// <summary>
        /// Identifier of a Omneo Network
        /// </summary>
        OmneoNetwork = 823,
        
        /// <summary>
        /// Identifier of a Fan failure
        /// </summary>
        AmpFanFault = 824
    }

    /// <summary>
    /// Provides a enumeration of the possible reasons for a connection event
    /// </summary>
    public enum ConnectionReason
    {
        /// <summary>
        /// A connection to the logging server has been established
        /// </summary>
        Established,

        /// <summary>
        /// The connection to the logging server has been lost or could not
        /// be established for unknown reasons
        /// </summary>
        Unknown,

        /// <summary>
        /// The connection to the logging server could not be established due
        /// to incorrect user credential
        /// </summary>
        BadCredentials
    }

    /// <summary>
    /// Tells which store reached its critical size mark. StatusMessage has SM_DatabaseCriticalSize
    /// and SM_OverflowFileCriticalSize for the same two stores. The members have no explicit
    /// values, so Database is 0 and OverflowFile 1; a member inserted before them would shift both
    /// numbers.
    /// </summary>
    public enum CriticalSizeSource
    {
        Database,

        OverflowFile
    }

    /// <summary>
    /// Provides a list of reasons why the logging database can not be accessed.
    /// </summary>
    public enum DatabaseAccessError
    {
        /// <summary>
        /// The database is not accessible due to incorrect path etc.
        /// </summary>
        DatabaseNotAccessible,

        /// <summary>
        /// Implicit value 1, after DatabaseNotAccessible at 0. Its status text counterpart is
        /// SM_DatabaseVersionNotCompatible, and StatusMessage also carries
        /// SM_DatabaseConversionSuccess and SM_DatabaseConversionFailed for the database
        /// conversion.
        /// </summary>
        VersionNotCompatible
    }

    /// <summary>
    /// Provides enumeration of event states
    /// </summary>
    public enum EventState
    {
        /// <summary>
        /// State of a new event
        /// </summary>
        New,

        /// <summary>
        /// Status of an event as acknowledged
        /// </summary>
        Acknowledged,

        /// <summary>
        /// Status of an event as resolved
        /// </summary>
        Resolved,

        /// <summary>
        /// Status of a reset event
        /// </summary>
        Reset
    }

    /// <summary>
    /// Provides the expiration unit time base
    /// </summary>
    public enum ExpirationUnit
    {
        /// <summary>
        /// Expiration unit is years
        /// </summary>
        Year = 0,

        /// <summary>
        /// Expiration unit is month
        /// </summary>
        Month = 1,

        /// <summary>
        /// Expiration unit is weeks
        /// </summary>
        Week = 2,

        /// <summary>
        /// Expiration unit is days
        /// </summary>
        Day = 3
    }

    /// <summary>
    /// Provides an enumaration of status messages
    /// </summary>
    public enum StatusMessage
    {
        /// <summary>
        /// The connection the logging server could not be establieshed. Prefix
        /// only. The used logging server IP address will be added to the
        /// reste of the status message
        /// </summary>
        SM_ConnectionLostPrefix,

        /// <summary>
        /// The connection could not be established because of invalid user
        /// credential
        /// </summary>
        SM_BadUserNamePassword,

        /// <summary>
        /// One of the options has been modified or left unchanged
        /// </summary>
        SM_OptionsChanged,

        /// <summary>
        /// The database has reachted it's user defined critical size mark
        /// </summary>
        SM_DatabaseCriticalSize,

        /// <summary>
        /// The overflow file has reachted it's user defined critical size mark
        /// </summary>
        SM_OverflowFileCriticalSize,

        /// <summary>
        /// The database is not accessible, possible due to an incorrect path
        /// </summary>
        SM_DatabaseNotAccessible,

        /// <summary>
        /// The logging server is running and collecting events from the
        /// network controller
        /// </summary>
        SM_LoggingServerOk,

        /// <summary>
        /// The version of the database is not compatible with the version
        /// expected by the logging server.
        /// </summary>
        SM_DatabaseVersionNotCompatible,

        /// <summary>
        /// Conversion of the old not compatible database was successfull
        /// </summary>
        SM_DatabaseConversionSuccess,

        /// <summary>
        /// Conversion of the old not compatible database failed
        /// </summary>
        SM_DatabaseConversionFailed
    }

    /// <summary>
    /// Provides enumeration of diff event action types
    /// </summary>
    public enum EventAction
    {
        /// <summary>
        /// New event
        /// </summary>
        New = 0,

        /// <summary>
        /// Acknowledged event
        /// </summary>
        Acknowledged = 1,

        /// <summary>
        /// Resolved event
        /// </summary>
        Resolved = 2,

        /// <summary>
        /// Reset event
        /// </summary>
        Reset = 3,

        /// <summary>
        /// Removed event
        /// </summary>
        Removed = 4,

        /// <summary>
        /// Update event
        /// </summary>
        Updated = 5,

        /// <summary>
        /// An existing event
        /// </summary>
        Existing = 6,

        /// <summary>
        /// The last existing event
        /// </summary>
        ExistingLast = 7
    }


    /// <summary>
    /// User Category
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// The logging server user"Logging"
        /// </summary>
        LoggingServer = 0,

        /// <summary>
        /// Any other user, currently "Administrator" and "Operator"
        /// </summary>
        NetworkController = 1
    }

}
