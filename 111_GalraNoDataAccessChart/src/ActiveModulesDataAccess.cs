using System;
using System.ServiceModel;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// Which session edits a person's chart, kept in the table active_modules: one session at a
    /// time may edit it, and while one does the chart is read-only to the others.
    /// </summary>
    [InProcServiceBehavior]
    public class ActiveModulesDataAccess : InProcServiceBase, IActiveModules
    {
        /// <summary>
        /// Takes edit access to the person's chart for the session. False when another session
        /// holds it.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool EditMode(Guid personId, string sessionId, string sourceApplication)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                int others = Convert.ToInt32(dbClient.ExecuteScalar(
                    "SELECT COUNT(*) FROM active_modules WHERE person_id = @personId AND session_id <> @sessionId",
                    new SmartParam("@personId", personId), new SmartParam("@sessionId", sessionId)));
                if (others > 0)
                    return false;

                int own = Convert.ToInt32(dbClient.ExecuteScalar(
                    "SELECT COUNT(*) FROM active_modules WHERE person_id = @personId AND session_id = @sessionId",
                    new SmartParam("@personId", personId), new SmartParam("@sessionId", sessionId)));
                if (own == 0)
                {
                    dbClient.ExecuteNonQuery(
                        "INSERT INTO active_modules (person_id, session_id, source_application, create_timestamp) VALUES (@personId, @sessionId, @sourceApplication, @now)",
                        new SmartParam("@personId", personId), new SmartParam("@sessionId", sessionId),
                        new SmartParam("@sourceApplication", sourceApplication), new SmartParam("@now", DateTime.Now));
                }
                return true;
            }
        }

        /// <summary>
        /// True while another session than the caller's holds edit access to the person's chart.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool ReadOnlyMode(Guid personId)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                return Convert.ToInt32(dbClient.ExecuteScalar(
                    "SELECT COUNT(*) FROM active_modules WHERE person_id = @personId AND session_id <> @sessionId",
                    new SmartParam("@personId", personId), new SmartParam("@sessionId", Session.SessionId))) > 0;
            }
        }
    }
}
