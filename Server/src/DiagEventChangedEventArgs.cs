/*
 * Event data carrying the DiagEvent that changed, readable through Event.
 */
using System;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    #region Class
    [Serializable]
    internal class DiagEventChangedEventArgs : System.EventArgs
    {
        #region Fields
        /// <summary>
        /// Excluded from serialization, so a deserialized copy of these args has a null Event.
        /// </summary>
        [NonSerialized]
        private DiagEvent diagEvent;
        #endregion

        #region Constructors
        public DiagEventChangedEventArgs(DiagEvent diagEvent)
        {
            this.diagEvent = diagEvent;
        }
        #endregion

        #region Properties
        public DiagEvent Event
        {
            get { return diagEvent; }
        }
        #endregion
    }
    #endregion
}
