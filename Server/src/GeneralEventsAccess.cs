namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    using System;
    
    /// <summary>
    /// Provides storage for general events and provides functionality for retrieving them.
    /// </summary>
    class GeneralEventsAccess : EventsAccess
    {
        /// <summary>
        /// Initializes an object of this class with a specified data
        /// source name, overflow file name, overflow folder name and an
        /// expiration period definition.
        /// </summary>
        /// <param name="dataSource">Data source name for a .MDB file that is going to be used to store and retrieve general events.</param>
        /// <param name="expirationInfo">Provides the overflow and expiration information for the general events.</param>
        public GeneralEventsAccess(String dataSource, ExpirationInformation expirationInfo)
        {
            // Each event group has its own overflow file, named after the group with the shared
            // extension.
            overflowFile = String.Format("general.{0}", EventsAccess.OVERFLOW_FILE_EXTENSION);
            overflowEnabled = expirationInfo.OverflowEnabled;
            overflowFolder = expirationInfo.OverflowFolder;
            expirationPeriod = expirationInfo.Period;
            expirationUnit = expirationInfo.PeriodUnit;

            tableName = "General Events";
            try
            {
                // Unlike fault events, no column list is passed here: the base class's columns are
                // used.
                Initialize(dataSource);
            }
            catch (Exception e)
            {
                // A failure is only logged, so the object is still created.
                ServerApplication.getInstance().Log(String.Format("Failed to initialize the general events. {0}", e.ToString()));
            }
        }
    }
}
