/*
 * Exposes patient encounter operations to the mobile client by forwarding each call to an
 * in-process patient history engine, which is disposed after every call. Add is the only method
 * that validates input, checks a functional permission and writes an audit entry. It also depends
 * on a chart already cached in the session's ClinicalContext, and takes the rendering provider and
 * location from the session's MobileContext, as GetUnlockedEncounterForToday also does.
 * GetEncounterSummary passes its arguments straight through.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.Common.ExceptionHandler;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.EHR;
using GalraNo.Contract.Mobile;
using GalraNo.Engine.PatientHistory;
using GalraNo.iFX.Client.Audit;
using GalraNo.iFX.Contract.Exceptions;
using GalraNo.iFX.Contract.Services;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.PermissionSets;
using GalraNo.iFX.SystemCore.Services.Core;

namespace GalraNo.Manager.Mobile.ClinicalChart
{
    /// <summary>
    /// Manager for the Patient History Services
    /// </summary>
    [IntranetServiceBehavior]
    public class PatientHistoryManager : ServiceBase, IPatientHistoryManager
    {
        /// <summary>
        /// Permission to add a patient encounter
        /// </summary>
        private const int PermissionPatientEncounterAdd = 29;

        /// <summary>
        /// Permission to lock a patient encounter
        /// </summary>
        private const int PermissionPatientEncounterLock = 39;

        /// <summary>
        /// Permission to unlock a patient encounter
        /// </summary>
        private const int PermissionPatientEncounterUnlock = 85;

        /// <summary>
        /// Permission to delete a patient encounter
        /// </summary>
        private const int PermissionPatientEncounterDelete = 86;

        /// <summary>
        /// Allow patient Group to use Allowed function
        /// </summary>
        private const int PermissionAllowPatientGroup = 298;

        /// <summary>
        /// Get the Encounter Summary
        /// </summary>
        /// <param name="personId">person Id</param>
        /// <param name="encounterId">optional encounter Id.</param>
        /// <param name="filterCriteria">encounter filter criteria</param>
        /// <returns>Encounter Summary object</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public EncounterSummary GetEncounterSummary(Guid personId, Guid encounterId, SummaryFilterCriteria filterCriteria)
        {
            using (var proxy = new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
            {
                // No permission or argument check happens here; encounterId and filterCriteria go
                // to the engine unchanged.
                return proxy.Proxy.GetEncounterSummary(personId, encounterId, filterCriteria);
            }
        }

        /// <summary>
        /// Add new encounter
        /// </summary>
        /// <param name="personId"></param>
        /// <returns></returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientEncounter Add(Guid personId)
        {
            // Created before validation so the provider and location fields can be set on it;
            // after Add it is replaced by the encounter the engine returns.
            var encounter = new PatientEncounter();

            // Check for valid Person Id
            if (personId == Guid.Empty)
                throw new ArgumentException("PatientHistoryManager.Add: " + Resources.ExceptionPersonIdRequired);

            // Checked after the empty-id test, so a missing id reports ArgumentException even for
            // a user without the add permission.
            if (!Session.User.HasPermission(PermissionType.Functional, PermissionTokenType.All, PermissionPatientEncounterAdd))
                throw new ApplicationException(string.Format(Resources.ExceptionPermissionPatientEncounter, "add"));
            
            using (var proxy = new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
            {
                string name = "";
                // Without a cached chart nothing is added and a generic Exception is thrown, so a
                // chart must already be cached in the session's ClinicalContext.
                var cc = Session.GetContext<ClinicalContext>().Chart;
                if (cc != null)
                {
                    if (cc.Person != null)
                    {
                        // The name only feeds the audit entry; with no Person on the chart it
                        // stays empty.
                        name = FormatName(cc.Person.LastName, cc.Person.FirstName, cc.Person.MiddleName);
                    }

                    encounter.PersonId = personId;
                    encounter.RenderingProviderId = Session.GetContext<MobileContext>().ProviderId;
                    encounter.LocationId = Session.GetContext<MobileContext>().LocationId;
                    // Reassigning encounter matters: the audit below needs the EncounterId and
                    // EncounterNumber that the engine returns.
                    encounter = proxy.Proxy.Add(personId, encounter, false, Guid.Empty);
                    AuditLog.Context[Session.SessionId].Encounter.NewEncounterCreated(personId, encounter.EncounterId, name,
                                                             encounter.EncounterNumber); // Log PHI Disclosure audit 
                }
                else
                    throw new Exception(String.Format("Unable to obtain a valid chart cache for person_id :{0}",personId));
            }
            return encounter;
        }

        /// <summary>
        /// Get Un locked encounter for today
        /// </summary>
        /// <param name="personId"></param>
        /// <returns></returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientEncounter GetUnlockedEncounterForToday(Guid personId)
        {
            using (var proxy = new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
            {
                // The session's provider and location narrow the search; the remaining flag and
                // Guid.Empty are passed as fixed values.
                return proxy.Proxy.GetUnlockedEncounterForToday(personId, Session.GetContext<MobileContext>().ProviderId, Session.GetContext<MobileContext>().LocationId, true, Guid.Empty);
            }
        }

        /// <summary>
        /// Disposes of the Connection
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // Guards base.Dispose so a second Dispose call does nothing here.
            if (!Disposed)
            {
                base.Dispose();
            }
        }

        private string FormatName(string last, string first, string middle)
        {
            // Same formatting as in ClinicalChartManager: "Doe", "Jane", "Q" gives "Doe, Jane Q",
            // while an empty last name gives "Jane Q" untrimmed, so a null middle leaves a
            // trailing space.
            return string.IsNullOrEmpty(last) ? String.Format("{0} {1}", (first == null ? string.Empty : first.Trim()), (middle == null ? string.Empty : middle.Trim())) : String.Format("{0}, {1} {2}", (last == null ? string.Empty : last.Trim()), (first == null ? string.Empty : first.Trim()), (middle == null ? string.Empty : middle.Trim())).Trim();
        }
    }
}
