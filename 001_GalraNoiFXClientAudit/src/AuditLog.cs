using System;
using System.Collections.Generic;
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

        public ChartSummaryAudit ChartSummary
        {
            get { return new ChartSummaryAudit(sessionId); }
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

    public class ChartSummaryAudit
    {
        private const string Category = "ChartSummary";
        private readonly string sessionId;

        internal ChartSummaryAudit(string sessionId)
        {
            this.sessionId = sessionId;
        }

        /// <summary>
        /// Records that the person's problem list was viewed.
        /// </summary>
        public void DiagnosisViewAll(Guid personId, string name)
        {
            AuditLog.Write(sessionId, Category, "DiagnosisViewAll", personId, name);
        }

        /// <summary>
        /// Records a diagnosis added to the problem list, with its fields.
        /// </summary>
        public void DiagnosisAdded(Guid personId, Guid diagnosisId, string name, string description, DataTrail[] dataTrail)
        {
            Write("DiagnosisAdded", personId, diagnosisId, name, description, dataTrail);
        }

        /// <summary>
        /// Records a diagnosis removed from the problem list, with its fields.
        /// </summary>
        public void DiagnosisRemoved(Guid personId, Guid diagnosisId, string name, string description, DataTrail[] dataTrail)
        {
            Write("DiagnosisRemoved", personId, diagnosisId, name, description, dataTrail);
        }

        /// <summary>
        /// Records a diagnosis changed and resolved, with the fields that changed.
        /// </summary>
        public void DiagnosisResolved(Guid personId, Guid diagnosisId, string name, string description, DataTrail[] dataTrail)
        {
            Write("DiagnosisResolved", personId, diagnosisId, name, description, dataTrail);
        }

        /// <summary>
        /// Records a diagnosis changed, with the fields that changed.
        /// </summary>
        public void DiagnosisModified(Guid personId, Guid diagnosisId, string name, string description, DataTrail[] dataTrail)
        {
            Write("DiagnosisModified", personId, diagnosisId, name, description, dataTrail);
        }

        /// <summary>
        /// Records that the person's allergies were viewed.
        /// </summary>
        public void AllergyViewAll(Guid personId, string name)
        {
            AuditLog.Write(sessionId, Category, "AllergyViewAll", personId, name);
        }

        /// <summary>
        /// Records an allergy added for the person, with its fields.
        /// </summary>
        public void AllergyAdded(Guid personId, Guid allergyId, string name, string description, DataTrail[] dataTrail)
        {
            Write("AllergyAdded", personId, allergyId, name, description, dataTrail);
        }

        /// <summary>
        /// Records an allergy added for the person as already resolved, with its fields.
        /// </summary>
        public void AllergyResolvedAdded(Guid personId, Guid allergyId, string name, string description, DataTrail[] dataTrail)
        {
            Write("AllergyResolvedAdded", personId, allergyId, name, description, dataTrail);
        }

        /// <summary>
        /// Records an allergy of the person removed, with its fields.
        /// </summary>
        public void AllergyRemoved(Guid personId, Guid allergyId, string name, string description, DataTrail[] dataTrail)
        {
            Write("AllergyRemoved", personId, allergyId, name, description, dataTrail);
        }

        /// <summary>
        /// Records an allergy of the person changed and resolved, with the fields that changed.
        /// </summary>
        public void AllergyResolved(Guid personId, Guid allergyId, string name, string description, DataTrail[] dataTrail)
        {
            Write("AllergyResolved", personId, allergyId, name, description, dataTrail);
        }

        /// <summary>
        /// Records an allergy of the person changed, with the fields that changed.
        /// </summary>
        public void AllergyModified(Guid personId, Guid allergyId, string name, string description, DataTrail[] dataTrail)
        {
            Write("AllergyModified", personId, allergyId, name, description, dataTrail);
        }

        /// <summary>
        /// Records a medication printed or sent for the person, with its fields.
        /// </summary>
        public void MedicationPrinted(Guid personId, Guid medicationId, string name, string description, DataTrail[] dataTrail)
        {
            Write("MedicationPrinted", personId, medicationId, name, description, dataTrail);
        }

        /// <summary>
        /// Records that the person's procedure list was viewed.
        /// </summary>
        public void ProcedureViewAll(Guid personId, string name)
        {
            AuditLog.Write(sessionId, "ChartSummary", "ProcedureViewAll", personId, name);
        }

        /// <summary>
        /// Records a procedure added for the person, with its fields.
        /// </summary>
        public void ProcedureAdded(Guid personId, Guid procedureId, string name, string description, IEnumerable<DataTrail> dataTrail)
        {
            WriteProcedure("ProcedureAdded", personId, procedureId, name, description, dataTrail);
        }

        /// <summary>
        /// Records a procedure of the person changed, with its changed fields.
        /// </summary>
        public void ProcedureModified(Guid personId, Guid procedureId, string name, string description, IEnumerable<DataTrail> dataTrail)
        {
            WriteProcedure("ProcedureModified", personId, procedureId, name, description, dataTrail);
        }

        /// <summary>
        /// Records a procedure of the person removed, with its fields.
        /// </summary>
        public void ProcedureRemoved(Guid personId, Guid procedureId, string name, string description, IEnumerable<DataTrail> dataTrail)
        {
            WriteProcedure("ProcedureRemoved", personId, procedureId, name, description, dataTrail);
        }

        /// <summary>
        /// Records that the person's medication list was viewed.
        /// </summary>
        public void MedicationViewAll(Guid personId, string name)
        {
            AuditLog.Write(sessionId, Category, "MedicationViewAll", personId, name);
        }

        /// <summary>
        /// Records a medication added for the person, with its fields.
        /// </summary>
        public void MedicationAdded(Guid personId, Guid medicationId, string name, string medicationName, DataTrail[] dataTrail)
        {
            Write("MedicationAdded", personId, medicationId, name, medicationName, dataTrail);
        }

        /// <summary>
        /// Records a medication of the person changed or stopped, with its fields.
        /// </summary>
        public void MedicationModified(Guid personId, Guid medicationId, string name, string medicationName, DataTrail[] dataTrail)
        {
            Write("MedicationModified", personId, medicationId, name, medicationName, dataTrail);
        }

        /// <summary>
        /// Records a medication of the person renewed, with the renewal's fields.
        /// </summary>
        public void MedicationRenewed(Guid personId, Guid medicationId, string name, string medicationName, DataTrail[] dataTrail)
        {
            Write("MedicationRenewed", personId, medicationId, name, medicationName, dataTrail);
        }

        private void WriteProcedure(string eventName, Guid personId, Guid procedureId, string name, string description, IEnumerable<DataTrail> dataTrail)
        {
            var details = new object[] { personId, name, procedureId, description }
                .Concat(dataTrail.Select(d => (object)(d.FieldName + "=" + d.NewValue)));
            AuditLog.Write(sessionId, "ChartSummary", eventName, details.ToArray());
        }

        private void Write(string eventName, Guid personId, Guid itemId, string name, string description, DataTrail[] dataTrail)
        {
            AuditLog.Write(sessionId, Category, eventName, personId, itemId, name, description,
                string.Join(";", dataTrail.Select(d => d.FieldName + "=" + d.NewValue)));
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
