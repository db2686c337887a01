using System;
using GalraNo.Data;

namespace GalraNo.iFX.Server.Core
{
    /// <summary>
    /// A time read from the database server's clock, with the reference id of the time zone it is
    /// stored under (the session's).
    /// </summary>
    public class ServerDateTime
    {
        public ServerDateTime(TimeZoneDbHelper helper, DateTime serverTime, string timeZone)
        {
            ServerTime = serverTime;
            ReferenceId = helper.ReferenceId(timeZone);
        }

        public DateTime ServerTime { get; private set; }

        public int ReferenceId { get; private set; }
    }
}
