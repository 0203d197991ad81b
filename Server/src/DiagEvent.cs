using Ixdalin.Praesideo.LoggingApplication.Library;
using PRAESIDEOOPENINTERFACECOMSERVERLib;
using System;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// The diagnosis event read from the client
    /// </summary>
    internal class DiagEvent
    {
        #region Private Members

        //Constants for device types
        private const string NETWORK_CONTROLLER = "NetworkController";
        /// <summary>
        /// These are resource keys passed to GetResourceString, not display text. The logged text
        /// comes from that lookup, so changing a literal changes which resource is read.
        /// </summary>
        private const string AMPLIFIER = "Amplifier";
        private const string CALLSTATION = "CallStation";
        private const string FIBER_INTERFACE = "FiberInterface";
        private const string AUDIO_EXPANDER = "AudioExpander";
        private const string COBRANET_EXPANDER = "CobraNetExpander";
        private const string MULTI_CHANNEL_INTERFACE = "MultiChannelInterface";
        private const string CALL_STACKER = "CallStacker";
        private const string OMNEO_INTERFACE = "OmneoInterface";
        private const string UNKNOWN_UNIT_TYPE = "UnknownUnitType";
        private const string SN = "Sn";
        private const string IP = "Ip";

        protected EventGroup group;
        protected string systemName;
        protected DateTime time;
        protected EventType type;
        protected string originator;
        protected string extraInformation;
        protected int id;
        protected EventAction action;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Constructs a DiagEvent from an IDiagEvent
        /// </summary>
        /// <param name="idiagEvent"></param>
        public DiagEvent(IDiagEvent_V0410 idiagEvent, TOIActionType eventAction, int eventId)
        {
            //Get the data from the diagEvent
            time = TranslateEventItem.EventDateTime(idiagEvent.getEventAddTime());
            type = TranslateEventItem.Type(idiagEvent.getEventType());

            //Get the event generator if available
            IEventOriginator_V0410 originatorObject = idiagEvent.getAddEventOriginatorObject() as IEventOriginator_V0410;
            // The originator object may not implement IEventOriginator_V0410. In that case
            // originator stays null, not empty, and Originator returns null.
            if (originatorObject != null)
            {
                this.originator = getOriginator(originatorObject);
                // getOriginator has already read every string it needs, so the COM reference is
                // released here at once instead of waiting for finalization.
                if (Marshal.IsComObject(originatorObject)) Marshal.ReleaseComObject(originatorObject);
            }

            //Set default second level of detail values
            this.extraInformation = string.Empty;
            this.id = eventId;
            this.action = TranslateEventItem.Action(eventAction);
        }

        #endregion Constructor

        #region Public Factories

        /// <summary>
        /// Creates a DiagEvent from a TOIDiagEvent and returns it
        /// </summary>
        /// <param name="idiagEvent"></param>
        /// <param name="eventAction"></param>
        /// <returns></returns>
        public static DiagEvent Create(IDiagEvent_V0410 idiagEvent, TOIActionType eventAction, int eventId)
        {
            DiagEvent diagEvent = null;
            // Only the fault, general and call groups are handled. Any other group returns null,
            // so callers must check the result.
            switch (idiagEvent.getEventGroup())
            {
                case TOIDiagEventGroup.TOI_DIAGEVENTGROUP_FAULT:
                    {
                        diagEvent = new FaultEvent(idiagEvent, eventAction, eventId);
                        break;
                    }
                case TOIDiagEventGroup.TOI_DIAGEVENTGROUP_GENERAL:
                    {
                        diagEvent = new GeneralEvent(idiagEvent, eventAction, eventId);
                        break;
                    }
                case TOIDiagEventGroup.TOI_DIAGEVENTGROUP_CALL:
                    {
                        diagEvent = new CallEvent(idiagEvent, eventAction, eventId);
                        break;
                    }
            }
            return diagEvent;
        }


        #endregion Public Factories

        #region Public Properties

        public EventGroup Group
        {
            get { return this.group; }
        }

        public string SystemName
        {
            get
            {
                return systemName;
            }
            set
            {
                systemName = value;
            }
        }

        public EventType Type
        {
            get { return this.type; }
        }

        public DateTime Time
        {
            get { return this.time; }
        }

        public string Originator
        {
            get { return this.originator; }
        }

        public string ExtraInformation
        {
            get { return this.extraInformation; }
        }

        public int Id
        {
            get { return this.id; }
        }

        public EventAction Action
        {
            get { return this.action; }
        }

        #endregion Public Properties

        #region Protected Functions

        /// <summary>
        /// Returns the unit type of an IEventOriginator as a string
        /// </summary>
        /// <param name="ieventOriginator"></param>
        /// <returns></returns>
        protected static string getUnitType(IEventOriginator_V0410 ieventOriginator)
        {
            // Unit types not listed below give an empty string.
            string unitType = string.Empty;
            switch (ieventOriginator.getUnitType())
            {
                case  TOIUnitType.DEVICE_UNIT_TYPE_SYSTEMCONTROLLER:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(NETWORK_CONTROLLER);
                        break;
                    }
                case TOIUnitType.DEVICE_UNIT_TYPE_AMPLIFIER:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(AMPLIFIER);
                        break;
                    }
                case  TOIUnitType.DEVICE_UNIT_TYPE_MASTERSTATION:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(CALLSTATION);
                        break;
                    }
                case  TOIUnitType.DEVICE_UNIT_TYPE_FIBERINTERFACE:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(FIBER_INTERFACE);
                        break;
                    }
                case TOIUnitType.DEVICE_UNIT_TYPE_AUDIOINTERFACE:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(AUDIO_EXPANDER);
                        break;
                    }
                case  TOIUnitType.DEVICE_UNIT_TYPE_COBRANETINTERFACE:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(COBRANET_EXPANDER);
                        break;
                    }
                case  TOIUnitType.DEVICE_UNIT_TYPE_MULTICHANNELINTERFACE:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(MULTI_CHANNEL_INTERFACE);
                        break;
                    }
                case  TOIUnitType.DEVICE_UNIT_TYPE_ANNOUNCEMENTSTACKER:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(CALL_STACKER);
                        break;
                    }
                case TOIUnitType.DEVICE_UNIT_TYPE_OMNEO:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(OMNEO_INTERFACE);
                        break;
                    }
                case  TOIUnitType.DEVICE_UNIT_TYPE_NOTAVAILABLE:
                    {
                        unitType = ServerApplication.getInstance().GetResourceString(UNKNOWN_UNIT_TYPE);
                        break;
                    }
            }
            return unitType;
        }

        /// <summary>
        /// Returns the originator of an IEventoriginator as a string.  Appends information to the end of the returned. string depending on the orginator type.  
        /// The information appended are:
        /// Input:  (orginators unit name if any) (serial number) input name
        /// Output:  (orginators unit name if any) (serial number) output name
        /// Input contact:  (orginators unit name if any) (serial number) contact name
        /// Tcp user:  user name (ip address or device name)
        /// Unit:  (orginators unit name or unit type if any) (serial number)
        /// Unit member group:  (orginators unit name or unit type if any) (serial number)
        /// Unit member group member:  (orginators unit name or unit type if any) (serial number) user id
        /// </summary>
        /// <param name="ieventOriginator"></param>
        /// <returns></returns>
        protected static string getOriginator(IEventOriginator_V0410 ieventOriginator)
        {
            // UNKNOWN and any type not listed leave the originator empty.
            string originator = string.Empty;

            switch (ieventOriginator.getOriginatorType())
            {
                case TOIEventOriginatorType.DIAG_EVENT_ORIGINATOR_TYPE_INT_AIM:
                    {
                        // Example: unit "Amp 1" with serial 0x1a and input "Mic" gives "Amp 1
                        // (<Sn> 1a) Mic", where <Sn> is the resource text.
                        originator = string.Format(CultureInfo.InvariantCulture, "{0} {1}", UnitNameSerialNumber(ieventOriginator), ieventOriginator.getAudioInputName());
                        break;
                    }
                case TOIEventOriginatorType.DIAG_EVENT_ORIGINATOR_TYPE_ANALOG_AOM:
                    {
                        originator = string.Format(CultureInfo.InvariantCulture, "{0} {1}", UnitNameSerialNumber(ieventOriginator), ieventOriginator.getAudioOutputName());
                        break;
                    }
                case TOIEventOriginatorType.DIAG_EVENT_ORIGINATOR_TYPE_CONTACT:
                    {
                        originator = string.Format(CultureInfo.InvariantCulture, "{0} {1}", UnitNameSerialNumber(ieventOriginator), ieventOriginator.getInputContactName());
                        break;
                    }
                case TOIEventOriginatorType.DIAG_EVENT_ORIGINATOR_TYPE_USER:
                    {
                        originator = UserNameIpAddress(ieventOriginator);
                        break;
                    }
                case TOIEventOriginatorType.DIAG_EVENT_ORIGINATOR_TYPE_UNIT:
                    {
                        originator = UnitNameSerialNumber(ieventOriginator);
                        break;
                    }
                case TOIEventOriginatorType.DIAG_EVENT_ORIGINATOR_TYPE_GROUP:
                    {
                        originator = UnitNameSerialNumber(ieventOriginator);
                        break;
                    }
                case  TOIEventOriginatorType.DIAG_EVENT_ORIGINATOR_TYPE_GROUP_MEMBER_UNIT:
                    {
                        originator = string.Format(CultureInfo.InvariantCulture, "{0} {1}", UnitNameSerialNumber(ieventOriginator), ieventOriginator.getUserId());
                        break;
                    }
                case TOIEventOriginatorType.DIAG_EVENT_ORIGINATOR_TYPE_UNKNOWN:
                    {
                        break;
                    }
            }
            return originator;
        }

        /// <summary>
        /// Returns the name of the unit followed by its serial number.  If the unit has no name, the unit type is used
        /// instead when it is known.  The serial number is always appended.
        /// </summary>
        /// <param name="ioriginator"></param>
        /// <returns></returns>
        protected static string UnitNameSerialNumber(IEventOriginator_V0410 ioriginator)
        {
            // The serial is written in lowercase hex with no prefix, so 255 becomes "ff".
            StringBuilder fullName = new StringBuilder("");

            //Get unit name if non empty
            if (!String.IsNullOrEmpty(ioriginator.getUnitName()))
            {
                fullName.Append(string.Format(CultureInfo.InvariantCulture, "{0} ", ioriginator.getUnitName()));
            }
            //Get unit type name if known
            else if (ioriginator.getUnitType() != TOIUnitType.DEVICE_UNIT_TYPE_NOTAVAILABLE)
            {
                // A type missing from the switch in getUnitType gives an empty name, which leaves
                // a single leading space before the bracket.
                fullName.Append(string.Format(CultureInfo.InvariantCulture, "{0} ", getUnitType(ioriginator)));
            }

            //Always append serial number
            fullName.Append(string.Format(CultureInfo.InvariantCulture, "({0} {1})",
                ServerApplication.getInstance().GetResourceString(SN),
                ioriginator.getUnitSerialNr().ToString("x", CultureInfo.InvariantCulture)));

            return fullName.ToString();
        }

        /// <summary>
        /// Returns the ip address and device name in the form user name (ip address) if tcp ip device name is empty, 
        /// otherwise returns username (tcp ip device name)
        /// </summary>
        /// <param name="ioriginator"></param>
        /// <returns></returns>
        protected static string UserNameIpAddress(IEventOriginator_V0410 ioriginator)
        {
            String ipDeviceName = ioriginator.getTcpIpDeviceName();
            string retVal = string.Empty;
            // A non-empty device name takes precedence. The numeric address is only formatted when
            // the name is null or empty.
            if (string.IsNullOrEmpty(ipDeviceName))
            {
                // The value from getIpAddress is treated as host order with the first octet in the
                // high byte. Swapping puts the bytes in the order IPAddress(long) expects. For
                // example, 0xC0A80001 becomes 0x0100A8C0 on a little-endian host and prints as
                // 192.168.0.1.
                long addr = IPAddress.HostToNetworkOrder(ioriginator.getIpAddress());
                addr = addr & 0xFFFFFFFF;
                IPAddress ip = new IPAddress(addr);

                retVal = string.Format(CultureInfo.InvariantCulture, "{0} ({1} {2})", ioriginator.getUserName(), ServerApplication.getInstance().GetResourceString(IP), ip.ToString());
            }
            else
            {
                retVal = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", ioriginator.getUserName(), ipDeviceName);
            }
            return retVal;
        }
        #endregion Protected Functions
    }
}
