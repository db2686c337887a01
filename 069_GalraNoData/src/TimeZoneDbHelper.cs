using System;
using System.Globalization;

namespace GalraNo.Data
{
    /// <summary>
    /// The database server's clock and its time zone references, read through a client.
    /// </summary>
    public class TimeZoneDbHelper
    {
        private readonly DatabaseClient client;

        internal TimeZoneDbHelper(DatabaseClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// The server's current time.
        /// </summary>
        public DateTime ServerNow
        {
            get { return Convert.ToDateTime(client.ExecuteScalar("SELECT getdate()"), CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The reference id under which the time zone is stored beside timestamps; an unknown zone
        /// gives 0.
        /// </summary>
        public int ReferenceId(string timeZone)
        {
            return new SmartValue(client.ExecuteScalar("SELECT reference_id FROM timezone_reference WHERE zone_name = @zone", new SmartParam("@zone", timeZone))).GetInt32Safe();
        }
    }
}
