/*
 * Stores call events in the "Call Events" table of the inherited in-memory dataSet, built by
 * Initialize from the columns array below. Before initialization it copies the expiration and
 * overflow settings from an ExpirationInformation. UpdateEvent adds a row for an incoming call
 * event only when no row with the same primary-key values exists, and does so under a lock on the
 * shared dataSet. CallEventColumns gives the column positions and must follow the order of the
 * columns array; EventTime uses it to read each row's timestamp. Initialization failures are
 * logged rather than thrown, so the object is still constructed.
 */
using System;
using System.Data;
using System.Data.OleDb;

using System.Windows.Forms;

using System.Resources;
using Ixdalin.Praesideo.LoggingApplication.Library;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    #region Class
    internal class CallEventsAccess : EventsAccess
    {
        #region Constants
        private const string FAILEDINITIALIZECALLEVENTS = "FailedInitializeCallEvents";
        #endregion
        #region Fields
        /// <summary>
        /// Column order defines the row layout: UpdateEvent's value array and CallEventColumns both
        /// follow it. Three columns are flagged primary (System Name, Event Time, ID), so a row is
        /// identified by that combination.
        /// </summary>
        private ColumnInformation[] columns =
            new ColumnInformation[]  {
                new ColumnInformation("System Name", OleDbType.VarWChar, 50, true, false)
			   ,new ColumnInformation("Event Type", OleDbType.VarWChar, 80, false, false)
                , new ColumnInformation("CallID", OleDbType.Integer, 0, false, false)
			   ,new ColumnInformation("Event Time", OleDbType.DBTimeStamp, 0, true, false)
			   ,new ColumnInformation("Event Originator", OleDbType.VarWChar, 50, false, true)
			   ,new ColumnInformation("Extra Information", OleDbType.VarWChar, 0, false, true)
			   ,new ColumnInformation("ID", OleDbType.Integer, 0, true, false)};
        #endregion

        #region Constructors
        public CallEventsAccess(string dataSource, ExpirationInformation expirationInfo)
            : base()
        {
            // The overflow and expiration settings are copied into inherited fields before
            // Initialize runs.
            this.overflowFile = string.Format("call.{0}", OVERFLOW_FILE_EXTENSION);
            overflowEnabled = expirationInfo.OverflowEnabled;
            overflowFolder = expirationInfo.OverflowFolder;
            expirationPeriod = expirationInfo.Period;
            expirationUnit = expirationInfo.PeriodUnit;

            this.tableName = "Call Events";
            try
            {
                this.Initialize(dataSource, columns);
            }
            catch (Exception ex)
            {
                // An exception from Initialize is logged after the resource text looked up with
                // the FailedInitializeCallEvents key, and construction continues.
                ServerApplication.getInstance().Log(string.Format("{0} {1}", ServerApplication.getInstance().GetResourceString(FAILEDINITIALIZECALLEVENTS), ex.ToString()));
            }
            this.selectCommand.CommandText += CallEventsAccess.ORDER_DESCENDING_TEXT;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the newly added row, or null when a row with the same key values already exists
        /// or any step throws; the exception is logged, not rethrown. existingEventChanged is set
        /// to false on entry. eventInfo must be a CallEvent: otherwise the cast for CallId throws,
        /// lands in the catch and yields null.
        /// </summary>
        public override DataRow UpdateEvent(DiagEvent eventInfo, out bool existingEventChanged)
        {
            DataRow inserted = null;
            existingEventChanged = false;

            // Locking the shared dataSet makes the Find and the Add one step, so two threads
            // cannot both miss Find and add the same key.
            lock (this.dataSet)
            {
                try
                {
                    object[] primaryKeys = this.GetPrimaryKeyValues(eventInfo);

                    // See if the row already exists in the table
                    if (this.dataSet.Tables[this.tableName].Rows.Find(primaryKeys) == null)
                    {
                        // Values are positional and must match the order of the columns array;
                        // Event Type holds the translated text of the event type, not its raw
                        // value.
                        inserted = this.dataSet.Tables[this.tableName].Rows.Add(new object[]{eventInfo.SystemName, // "System Name"
                                                                                             TranslateEventItem.Type(eventInfo.Type), // "Event Type"
                                                                                             ((CallEvent)eventInfo).CallId,
																							 eventInfo.Time,  // "Event Time"
																							 eventInfo.Originator, // "Event Originator"
																							 eventInfo.ExtraInformation,
                                                                                             eventInfo.Id});
                    }

                }
                catch (Exception ex)
                {
                    ServerApplication.getInstance().Log(ex.ToString());
                }
            }

            return inserted;
        }

        /// <summary>
        /// Reads the Event Time column at its CallEventColumns position (3); the cast expects the
        /// cell to hold a DateTime.
        /// </summary>
        protected override DateTime EventTime(DataRow row)
        {
            return (DateTime)row[(int)(CallEventColumns.EventTime)];
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// Positions in the columns array, from SystemName at 0 through ID at 6. Adding or
        /// reordering columns means changing both together.
        /// </summary>
        public enum CallEventColumns
        {
            SystemName = 0
                , EventType
                , CallID
                , EventTime
                , EventOriginator
                , ExtraInformation
                , ID
        }
        #endregion
    }
    #endregion
}
