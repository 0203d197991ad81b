namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    using PRAESIDEOOPENINTERFACECOMSERVERLib;
    using Ixdalin.Praesideo.LoggingApplication.Library;

    /// <summary>
    /// Handler for general events.
    /// </summary>
    class GeneralEvent : DiagEvent
    {
        /// <summary>
        /// Resource key for the serial number label shown in the extra information text.
        /// </summary>
        private const string SN = "Sn";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="idiagEvent">Event data as given by the OpenInterface server.</param>
        /// <param name="eventAction">TOIActionType</param>
        /// <param name="eventId">Event ID.</param>
        public GeneralEvent(IDiagEvent_V0410 idiagEvent, TOIActionType eventAction, int eventId)
            : base(idiagEvent, eventAction, eventId)
        {
            this.group = EventGroup.General;
            // Only the booster spare-switch events carry extra information. The other known types
            // keep whatever the base constructor set.
            switch (type)
            {
                case EventType.BoosterSpareSwitch:
                    // Spare booster name followed by the localized serial label and the serial
                    // number in lowercase hexadecimal, for example 255 appears as "ff".
                    this.extraInformation = string.Format("{0} ({1} {2})", idiagEvent.getSpareBoosterName(), 
                        ServerApplication.getInstance().GetResourceString(SN), 
                        idiagEvent.getSpareBoosterSerialNr().ToString("x"));
                    break;
                case EventType.BoosterSpareSwitch2:
                    this.extraInformation = string.Format("{0}", idiagEvent.getSpareBoosterName());
                    break;

                case EventType.BoosterSpareSwitchReturn:
                    // Nothing to do.
                    break;
                case EventType.EvacAcknowledge:
                    // Nothing to do.
                    break;
                case EventType.EvacReset:
                    // Nothing to do.
                    break;
                case EventType.EvacSet:
                    // Nothing to do.
                    break;
                case EventType.MostHalfPowerModeEnd:
                    // Nothing to do.
                    break;
                case EventType.MostHalfPowerModeStart:
                    // Nothing to do.
                    break;
                case EventType.NCStartup:
                    // Nothing to do.
                    break;
                case EventType.OpenInterfaceConnect:
                    // Nothing to do.
                    break;
                case EventType.OpenInterfaceDisconnect:
                    // Nothing to do.
                    break;
                case EventType.UnitConnect:
                    // Nothing to do.
                    break;
                case EventType.CallLoggingSuspended:
                    // Nothing to do.
                    break;
                case EventType.CallLoggingResumed:
                    // Nothing to do.
                    break;
                case EventType.BoosterSpareSwitchReturn2:
                    // Nothing to do.
                    break;
                case EventType.UserLogIn:
                    // Nothing to do.
                    break;
                case EventType.UserLogOut:
                    // Nothing to do.
                    break;
                case EventType.UserLogInFailed:
                    // Nothing to do.
                    break;
                case EventType.OpenInterfaceConnectFailed:
                    // Nothing to do.
                    break;
                case EventType.BackupPowerModeStart:
                    // Nothing to do.
                    break;
                case EventType.BackupPowerModeEnd:
                    // Nothing to do.
                    break;

                // Unknown types are only logged, and the event is still created.
                default:
                    ServerApplication.getInstance().Log(string.Format("Unknown/unhandled general event: type={0}", type.ToString()));
                    break;
            }
            return;
        }
    }
}
