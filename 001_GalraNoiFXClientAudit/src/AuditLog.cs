using System;
using System.Linq;
using GalraNo.Core;
using GalraNo.iFX.Contract.Audit;
using GalraNo.Data;
using GalraNo.iFX.Core;

namespace GalraNo.iFX.Client.Audit
{
    /// <summary>
    /// The audit trail: AuditLog.Context[sessionId] gives the events a session can record, and
    /// each event is written as a row of the table audit_events.
    /// </summary>
    public static class AuditLog
    {
        private static readonly AuditContexts Contexts = new AuditContexts();

        public static AuditContexts Context
        {
            get { return Contexts; }
        }

        internal static void Write(string sessionId, string category, string eventName, params object[] details)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                dbClient.ExecuteNonQuery(
                    "INSERT INTO audit_events (session_id, category, event_name, details, create_timestamp) VALUES (@sessionId, @category, @eventName, @details, @now)",
                    new SmartParam("@sessionId", sessionId),
                    new SmartParam("@category", category),
                    new SmartParam("@eventName", eventName),
                    new SmartParam("@details", string.Join("|", details)),
                    new SmartParam("@now", DateTime.Now));
            }
        }
    }

    public class AuditContexts
    {
        public AuditContext this[string sessionId]
        {
            get { return new AuditContext(sessionId); }
        }
    }

    public class AuditContext
    {
        private readonly string sessionId;

        internal AuditContext(string sessionId)
        {
            this.sessionId = sessionId;
        }

        public ApplicationAccessAudit ApplicationAccess
        {
            get { return new ApplicationAccessAudit(sessionId); }
        }

        public SystemAudit SystemAudit
        {
            get { return new SystemAudit(sessionId); }
        }

        public ChartAudit Chart
        {
            get { return new ChartAudit(sessionId); }
        }

        public EncounterAudit Encounter
        {
            get { return new EncounterAudit(sessionId); }
        }

        public OrderAudit Order
        {
            get { return new OrderAudit(sessionId); }
        }
    }

    public class ApplicationAccessAudit
    {
        private const string Category = "ApplicationAccess";
        private readonly string sessionId;

        internal ApplicationAccessAudit(string sessionId)
        {
            this.sessionId = sessionId;
        }

        public void SuccessfulLogOn(string productId, string enterpriseId, string practiceId, int userId, int attemptNumber, string account)
        {
            AuditLog.Write(sessionId, Category, "SuccessfulLogOn", productId, enterpriseId, practiceId, userId, attemptNumber, account);
        }

        public void LogOnAttemptInvalidLoginIdOrPassword(string productId, string enterpriseId, string practiceId, int attemptNumber, string loginId, string detail)
        {
            AuditLog.Write(sessionId, Category, "LogOnAttemptInvalidLoginIdOrPassword", productId, enterpriseId, practiceId, attemptNumber, loginId, detail);
        }

        public void UserLogOff()
        {
            AuditLog.Write(sessionId, Category, "UserLogOff");
        }
    }

    public class SystemAudit
    {
        private readonly string sessionId;

        internal SystemAudit(string sessionId)
        {
            this.sessionId = sessionId;
        }

        /// <summary>
        /// Records the criteria of a person search, one field=value detail a criterion.
        /// </summary>
        public void PersonLookupSearchCriteria(DataTrail[] criteria)
        {
            AuditLog.Write(sessionId, "SystemAudit", "PersonLookupSearchCriteria", criteria.Select(c => (object)(c.FieldName + "=" + c.NewValue)).ToArray());
        }
    }

    public class ChartAudit
    {
        private readonly string sessionId;

        internal ChartAudit(string sessionId)
        {
            this.sessionId = sessionId;
        }

        /// <summary>
        /// Records that the person's chart was opened.
        /// </summary>
        public void ChartAccessed(Guid personId, string name)
        {
            AuditLog.Write(sessionId, "Chart", "ChartAccessed", personId, name);
        }
    }

    public class EncounterAudit
    {
        private readonly string sessionId;

        internal EncounterAudit(string sessionId)
        {
            this.sessionId = sessionId;
        }

        /// <summary>
        /// Records that an encounter was created for the person.
        /// </summary>
        public void NewEncounterCreated(Guid personId, Guid encounterId, string name, string encounterNumber)
        {
            AuditLog.Write(sessionId, "Encounter", "NewEncounterCreated", personId, encounterId, name, encounterNumber);
        }
    }

    public class OrderAudit
    {
        private readonly string sessionId;

        internal OrderAudit(string sessionId)
        {
            this.sessionId = sessionId;
        }

        /// <summary>
        /// Records that the person's orders were viewed, and from where.
        /// </summary>
        public void OrdersViewed(Guid personId, string name, string source)
        {
            AuditLog.Write(sessionId, "Order", "OrdersViewed", personId, name, source);
        }
    }
}
