using System;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;

namespace GalraNo.SigEvents
{
    /// <summary>
    /// Significant events: SigEventClient.Context[sessionId] gives the events a session can
    /// raise, and each is written as a row of the table sig_events.
    /// </summary>
    public static class SigEventClient
    {
        private static readonly SigEventContexts Contexts = new SigEventContexts();

        public static SigEventContexts Context
        {
            get { return Contexts; }
        }

        internal static void Raise(string sessionId, string category, string eventName, params object[] details)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                dbClient.ExecuteNonQuery(
                    "INSERT INTO sig_events (session_id, category, event_name, details, create_timestamp) VALUES (@sessionId, @category, @eventName, @details, @now)",
                    new SmartParam("@sessionId", sessionId),
                    new SmartParam("@category", category),
                    new SmartParam("@eventName", eventName),
                    new SmartParam("@details", string.Join("|", details)),
                    new SmartParam("@now", DateTime.Now));
            }
        }
    }

    public class SigEventContexts
    {
        public SigEventContext this[string sessionId]
        {
            get { return new SigEventContext(sessionId); }
        }
    }

    public class SigEventContext
    {
        private readonly string sessionId;

        internal SigEventContext(string sessionId)
        {
            this.sessionId = sessionId;
        }

        public ApplicationAccessEvents ApplicationAccess
        {
            get { return new ApplicationAccessEvents(sessionId); }
        }

        public ChartEvents Chart
        {
            get { return new ChartEvents(sessionId); }
        }

        public ChartSummaryEvents ChartSummary
        {
            get { return new ChartSummaryEvents(sessionId); }
        }
    }

    public class ApplicationAccessEvents
    {
        private const string Category = "ApplicationAccess";
        private readonly string sessionId;

        internal ApplicationAccessEvents(string sessionId)
        {
            this.sessionId = sessionId;
        }

        public void ValidLogin(string enterpriseId, string practiceId, int userId, string account, string workstation, string detail)
        {
            SigEventClient.Raise(sessionId, Category, "ValidLogin", enterpriseId, practiceId, userId, account, workstation, detail);
        }

        public void ValidLogoutEHR()
        {
            SigEventClient.Raise(sessionId, Category, "ValidLogoutEHR");
        }
    }

    public class ChartEvents
    {
        private readonly string sessionId;

        internal ChartEvents(string sessionId)
        {
            this.sessionId = sessionId;
        }

        /// <summary>
        /// Raised when the person's chart is opened, with the patient's medical record number.
        /// </summary>
        public void ChartAccessed(Guid personId, string name, string medRecNumber)
        {
            SigEventClient.Raise(sessionId, "Chart", "ChartAccessed", personId, name, medRecNumber);
        }
    }

    public class ChartSummaryEvents
    {
        private readonly string sessionId;

        internal ChartSummaryEvents(string sessionId)
        {
            this.sessionId = sessionId;
        }

        /// <summary>
        /// Raised when a diagnosis on the person's problem list is resolved.
        /// </summary>
        public void DiagnosisResolved(Guid personId, Guid encounterId, string description)
        {
            SigEventClient.Raise(sessionId, "ChartSummary", "DiagnosisResolved", personId, encounterId, description);
        }

        /// <summary>
        /// Raised when one of the person's allergies is resolved.
        /// </summary>
        public void AllergyResolved(Guid personId, Guid encounterId, string description)
        {
            SigEventClient.Raise(sessionId, "ChartSummary", "AllergyResolved", personId, encounterId, description);
        }

        /// <summary>
        /// Raised when one of the person's allergies is deleted, with the allergy's fields.
        /// </summary>
        public void AllergyDeleted(string allergyId, Guid personId, Guid encounterId, int allergyTypeId, string reaction, string dateOnset, string comment, string dateResolved, Guid auditId)
        {
            SigEventClient.Raise(sessionId, "ChartSummary", "AllergyDeleted", allergyId, personId, encounterId, allergyTypeId, reaction, dateOnset, comment, dateResolved, auditId);
        }

        /// <summary>
        /// Raised when a medication of the person is stopped, with its stop date.
        /// </summary>
        public void MedicationStopped(Guid personId, Guid encounterId, string medicationName, string stopDate)
        {
            SigEventClient.Raise(sessionId, "ChartSummary", "MedicationStopped", personId, encounterId, medicationName, stopDate);
        }

        /// <summary>
        /// Raised when a medication of the person is renewed, with the refills left.
        /// </summary>
        public void MedicationRenewed(Guid personId, Guid encounterId, string medicationName, string refillsLeft)
        {
            SigEventClient.Raise(sessionId, "ChartSummary", "MedicationRenewed", personId, encounterId, medicationName, refillsLeft);
        }
    }
}
