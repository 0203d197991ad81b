/*
 * Turns a diagnostic call event received through the open interface into a logged event in the
 * Call group, with a text summary stored in extraInformation. The constructor lets the base class
 * read the common fields, then switches on this.type. For each call event type it builds a
 * comma-separated description from the event's getters, using localized resource strings for the
 * fixed words. V2 event types also record a call ID, which the CallId property exposes for the
 * diagnostic database. Event types the switch does not know are written to the application log.
 */
using System.Globalization;
using System.Text;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    // CallEvent extends the event class for register call
    // command sent to TOs.
    //-------------------------------------------------------
    internal class CallEvent : DiagEvent
    {
        /// <summary>
        /// These constants are keys passed to GetResourceString rather than display text, so the
        /// words that appear in the log come from the resources and can be localized.
        /// </summary>
        const string SPEECH = "Speech";
        const string UNKNOWN_CALL_EVENT = "UnknownCallEvent";
        const string PRIORITY = "Priority";
        const string REPEAT = "Repeat";
        const string INFINITE = "Infinite";
        const string NO_MACRO = "NoMacro";
        const string REPLAY_ORIGINAL_CALL = "ReplayOriginalCall";
        const string PARTIAL = "Partial";
        const string NON_PARTIAL = "NonPartial";
        const string STACKED = "Stacked";
        const string IMMEDIATE = "Immediate";
        const string TIME_SHIFTED = "TimeShifted";
        const string PRE_MONITORED = "PreMonitored";
        const string UNREACHED_ZONES = "UnreachedZones";
        /// <summary>
        /// Compared against getOriginalCallId() in CallStartV2; a value of -1 means the call is not
        /// a replay, and no "replay original call" prefix is written.
        /// </summary>
        const int UNDEFINED_CALLID = -1;

        /// <summary>
        /// Assigned only in the V2 cases, and always masked to its low 31 bits there. A field that
        /// is never assigned defaults to 0, so CallStart, CallChangeResource, CallEnd and unknown
        /// types report CallId 0.
        /// </summary>
        protected uint callId;

        // Call events handled
        //(non-V2 ones are kept for OLD versions)
        //
        // EventType.CallStart
        // EventType.CallChangeResource
        // EventType.CallEnd
        //
        //
        // V2 call events
        //  ID = call ID for ID of all events related to one call)
        //
        // EventType.CallStartV2
        // EventType.CallChangeResourceV2
        // EventType.CallEndV2
        // EventType.CallTimeOutV2
        //
        // CallId property needed to set ID value in Diagnostic Database event table
        public uint CallId
        {
            get { return callId; }
        }

        // Constructor.
        //--------------------------
        public CallEvent(PRAESIDEOOPENINTERFACECOMSERVERLib.IDiagEvent_V0410 idiagEvent, PRAESIDEOOPENINTERFACECOMSERVERLib.TOIActionType eventAction, int eventId)
            : base(idiagEvent, eventAction, eventId)
        {
            // Set the event group.
            //---------------------
            this.group = Library.EventGroup.Call;

            // Each case writes its own summary to extraInformation. CallEnd and the default case
            // never assign it, so for those it keeps whatever value the base constructor left.
            switch (this.type)
            {
                case EventType.CallStart:
                    {
                        // For example, with priority 100, start chimes "C1", messages "M1"
                        // repeated 2 times, live speech, no end chimes and outputs "Z1", the text
                        // reads "Priority 100, C1, M1, Repeat 2, Speech, [Z1]", with Priority,
                        // Repeat and Speech taken from resources.
                        StringBuilder extraText = new StringBuilder();
                        extraText.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                            ServerApplication.getInstance().GetResourceString(PRIORITY),
                            idiagEvent.getCallPriority().ToString(CultureInfo.InvariantCulture)));

                        // Chimes, messages and end chimes are each optional. A null or empty name
                        // list adds nothing, and no separator either.
                        string names = idiagEvent.getCallStartChimesNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}", names));
                        }
                        // The messages to play.
                        //----------------------
                        names = idiagEvent.getCallMessagesNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            int messageRepeatCount = idiagEvent.getCallMessageRepeatCount();
                            string repeatCountMessage;
                            // Any negative repeat count is shown as the localized Infinite word.
                            // Zero and positive counts are printed as invariant-culture numbers.
                            if (messageRepeatCount < 0)
                            {
                                repeatCountMessage = ServerApplication.getInstance().GetResourceString(INFINITE);
                            }
                            else
                            {
                                repeatCountMessage = messageRepeatCount.ToString(CultureInfo.InvariantCulture);
                            }

                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}, {1} {2}", names,
                                ServerApplication.getInstance().GetResourceString(REPEAT), repeatCountMessage));
                        }

                        if (idiagEvent.isCallLiveSpeech())
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}",
                                ServerApplication.getInstance().GetResourceString(SPEECH)));
                        }
                        names = idiagEvent.getCallEndChimesNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}", names));
                        }
                        // The output list is always appended. If getCallOutputsNames returns an
                        // empty string, the text ends in ", []".
                        extraText.Append(string.Format(CultureInfo.InvariantCulture, ", [{0}]", idiagEvent.getCallOutputsNames()));

                        extraInformation = extraText.ToString();
                        break;
                    }
                // Produces the same parts as CallStart, in this order: an optional replay prefix,
                // the macro name, priority, output handling, timing, chimes, messages, speech, end
                // chimes and outputs.
                case EventType.CallStartV2:
                    {
                        StringBuilder extraText = new StringBuilder();
                        callId = (uint)idiagEvent.getCallId();
                        // The mask clears the top bit, so the stored ID never exceeds 2147483647.
                        // For example, a raw value of -5 cast to uint is 0xFFFFFFFB, and masking
                        // gives 0x7FFFFFFB, which is 2147483643.
                        callId &= 0x7fffffff;

                        // The raw original ID is compared with -1 before the cast and the mask.
                        // When it differs, it is masked the same way as callId and written first,
                        // followed by ", ".
                        if (UNDEFINED_CALLID != idiagEvent.getOriginalCallId())
                        {
                            uint originalCallId = (uint)idiagEvent.getOriginalCallId();
                            originalCallId &= 0x7fffffff;
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1}, ",
                                ServerApplication.getInstance().GetResourceString(REPLAY_ORIGINAL_CALL),
                                originalCallId.ToString(CultureInfo.InvariantCulture)));
                        }
                        
                        // The text always contains either the macro name or the localized NoMacro
                        // word at this point. This lets the later parts start with ", "
                        // unconditionally.
                        string names = idiagEvent.getCallMacroName();
                        if(!(string.IsNullOrEmpty(names)))
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, "{0}" , names));
                        }
                        else
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, "{0}", 
                                ServerApplication.getInstance().GetResourceString(NO_MACRO)));
                        }

                        extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0} {1}",
                            ServerApplication.getInstance().GetResourceString(PRIORITY),
                            idiagEvent.getCallPriority().ToString(CultureInfo.InvariantCulture)));

                        // Output handling and timing values not listed in these switches append
                        // nothing. The text then simply skips that part.
                        switch (idiagEvent.getCallOutputHandling())
                        {
                            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallOutputHandling.toOutputPartial:
                                extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}",
                                    ServerApplication.getInstance().GetResourceString(PARTIAL)));
                                break;
                            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallOutputHandling.toOutputNonPartial:
                                extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}",
                                    ServerApplication.getInstance().GetResourceString(NON_PARTIAL)));
                                break;
                            case PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallOutputHandling.toOutputStacked:
                                extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}",
                                    ServerApplication.getInstance().GetResourceString(STACKED)));
                                break;
                        } // switch
                        
                            // The surveillance timing value is shown using the PreMonitored
                            // resource key.
                            switch (idiagEvent.getCallTiming())
                            {
                                case PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallTiming.toCallTimingImmediate:
                                    extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}",
                                        ServerApplication.getInstance().GetResourceString(IMMEDIATE)));
                                    break;
                                case PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallTiming.toCallTimingTimeShifted:
                                    extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}",
                                        ServerApplication.getInstance().GetResourceString(TIME_SHIFTED)));
                                    break;
                                case PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallTiming.toCallTimingSurveillance:
                                    extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}",
                                        ServerApplication.getInstance().GetResourceString(PRE_MONITORED)));
                                    break;
                            } // switch

                        names = idiagEvent.getCallStartChimesNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}", names));
                        }

                        // The messages to play.
                        //----------------------
                        names = idiagEvent.getCallMessagesNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            int messageRepeatCount = idiagEvent.getCallMessageRepeatCount();
                            string repeatCountMessage;
                            if (messageRepeatCount < 0)
                            {
                                repeatCountMessage = ServerApplication.getInstance().GetResourceString(INFINITE);
                            }
                            else
                            {
                                repeatCountMessage = messageRepeatCount.ToString(CultureInfo.InvariantCulture);
                            }

                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}, {1} {2}", names,
                                ServerApplication.getInstance().GetResourceString(REPEAT), repeatCountMessage));
                        }

                        if (idiagEvent.isCallLiveSpeech())
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}",
                                ServerApplication.getInstance().GetResourceString(SPEECH)));
                        }

                        names = idiagEvent.getCallEndChimesNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ", {0}", names));
                        }

                        extraText.Append(string.Format(CultureInfo.InvariantCulture, ", [{0}]", idiagEvent.getCallOutputsNames()));

                        extraInformation = extraText.ToString();
                        break;
                    }

                // The added resources come first as "+[...]" and the removed ones as "-[...]".
                // With both present the text is "+[a], -[b]", with only removed ones it is "-[b]",
                // and with neither it is empty.
                case EventType.CallChangeResource:
                    {
                        // Change resources means add some and/or remove some.
                        // ---------------------------------------------------
                        StringBuilder extraText = new StringBuilder();

                        //  The text for resources to add.
                        //-------------------------------
                        string names = idiagEvent.getAddedResourceNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, "+[{0}]", names));
                        }

                        //  The text for resources to remove.
                        //----------------------------------
                        names = idiagEvent.getRemovedResourceNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            // The separator is written only when an added part precedes it, so the
                            // text never starts with ", ".
                            if (extraText.Length != 0)
                            {
                                extraText.Append(", ");
                            }
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, "-[{0}]", names));
                        }

                        extraInformation = extraText.ToString();
                        break;
                    }
                    case EventType.CallChangeResourceV2:
                    {
                        // Change resources means add some and/or remove some.
                        // ---------------------------------------------------
                        StringBuilder extraText = new StringBuilder();
                        // Same text as CallChangeResource. The call ID is also stored, masked to
                        // 31 bits, so this change can be tied to its call.
                        callId = (uint)idiagEvent.getCallId();
                        callId &= 0x7fffffff;

                        // The text for resources to add.
                        //-------------------------------
                        string names = idiagEvent.getAddedResourceNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, "+[{0}]", names));
                        }

                        // The text for resources to remove.
                        //----------------------------------
                        names = idiagEvent.getRemovedResourceNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            if (extraText.Length != 0)
                            {
                                extraText.Append(", ");
                            }
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, "-[{0}]", names));
                        }
                        extraInformation = extraText.ToString();
                        break;
                    }
                case EventType.CallEndV2:
                    {
                        StringBuilder extraText = new StringBuilder();
                        // The completed state is read first because it is passed to both message
                        // formats below. Some of its values are remapped before use.
                        PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallState endState = idiagEvent.getCallStateCompleted();
                        callId = (uint)idiagEvent.getCallId();
                        callId &= 0x7fffffff;

                        // Only Failed, plus the completed states not listed here, reach the
                        // resource lookup and the database. Active, Starting and Undefined are
                        // all logged as Failed.
                        if (endState == PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallState.toCallStateActive ||
                              endState == PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallState.toCallStateStarting ||
                              endState == PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallState.toCallStateUndefined) // no illegal reasoncodes in the DB

                              endState = PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallState.toCallStateFailed;

                        // Aborted calls are described by end reason and state, and normal
                        // completion by state only. In both cases the enum value's name is used as
                        // the resource key, so each TOICallEndReason and TOICallState name needs a
                        // matching resource string.
                        if (idiagEvent.isCallAborted())
                        {
                            PRAESIDEOOPENINTERFACECOMSERVERLib.TOICallEndReason endReason = idiagEvent.getCallEndReason();

                            // The format string itself comes from resources. It receives the
                            // localized end reason as {0} and the localized end state as {1}.
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ServerApplication.getInstance().GetResourceString("CallEndDiagEventEndReason"),
                                ServerApplication.getInstance().GetResourceString(endReason.ToString()), ServerApplication.getInstance().GetResourceString(endState.ToString())));
                        }
                        else
                        {
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, ServerApplication.getInstance().GetResourceString("CallEndDiagEventStateCompleted"),
                                ServerApplication.getInstance().GetResourceString(endState.ToString())));
                        }
                        extraInformation = extraText.ToString();
                        break;
                    }
                case EventType.CallTimeOutV2:
                    {
                        StringBuilder extraText = new StringBuilder();
                        callId = (uint)idiagEvent.getCallId();
                        callId &= 0x7fffffff;

                        // Passing string.Empty as {1} leaves the localized UnreachedZones word
                        // followed by a single space. The bracketed zone list, if any, follows
                        // directly after that space.
                        extraText.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                            ServerApplication.getInstance().GetResourceString(UNREACHED_ZONES),
                            string.Empty));

                        string names = idiagEvent.getUnreachedResourceNames();
                        if (!(string.IsNullOrEmpty(names)))
                        {
                            // When no unreached resource names are given, the text is only the
                            // UnreachedZones word and the trailing space.
                            extraText.Append(string.Format(CultureInfo.InvariantCulture, "[{0}]", names));
                        }

                        extraInformation = extraText.ToString();
                        break;
                    }

                // The old-style end event adds no text and sets no call ID. It is still created as
                // a Call-group event.
                case EventType.CallEnd:
                    {
                        break;
                    }
                default:
                    {
                        // An unrecognized type does not throw. It is logged with the localized
                        // UnknownCallEvent text and the type name, and construction completes.
                        ServerApplication.getInstance().Log(string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                            ServerApplication.getInstance().GetResourceString(UNKNOWN_CALL_EVENT), (this.type).ToString()));
                        break;
                    }
            }
        }
    }
}
