/*
 * Lists a mobile session's pending e-prescription refill requests and lets the provider inspect
 * them, check the medication and then approve or deny each one. Every operation opens a
 * short-lived in-process service, calls one data access or engine proxy and disposes it when its
 * using block ends. Person, provider and location come from the session's MobileContext, not from
 * the caller. Only request ids, review criteria, problem lists and approve or deny requests come
 * from the caller. A typical flow lists refills, loads details and the medication to renew, runs a
 * drug utilization review and records its audit, then calls Approve or Deny. Both of those need an
 * unlocked encounter for today and then reload the medications section of the chart held in
 * ClinicalContext.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using GalraNo.iFX.Server.Core;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.ErxRefills;
using GalraNo.Contract.EHR;
using GalraNo.Contract.Mobile;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.DataAccess.Erx;
using GalraNo.Engine.Erx;
using GalraNo.Engine.PatientDemographics;
using GalraNo.Engine.PatientHistory;
using GalraNo.Engine.DrugUtilizationReview;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.iFX.Core;
using GalraNo.iFX.Formatter;
using GalraNo.iFX.Contract.Audit;
using GalraNo.iFX.Client.Audit;

#endregion

namespace GalraNo.Manager.Mobile.ErxRefills
{
    [GalraNo.iFX.Server.Core.IntranetServiceBehaviorAttribute]
    public class ErxRefillManager : ServiceBase, IErxRefillManager
    {
        #region Public Methods

        #region Dispose

        /// <summary>
        /// Forwards to the base only while it reports not yet disposed, so a repeated call does
        /// nothing here.
        /// </summary>
        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            if (!base.Disposed)
            {
                base.Dispose();
            }
        }

        #endregion

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public Int32 GetPendingRefillsCount()
        {
            using (InProcService<ErxDataAccess, IErxDataAccess> svc = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The count is filtered by both the session's person id and provider id.
                return svc.Proxy.GetPendingRefillsCount(Session.GetContext<MobileContext>().PersonId, Session.GetContext<MobileContext>().ProviderId);
            }
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<RefillRequest> GetPendingRefills()
        {
            using (InProcService<ErxDataAccess, IErxDataAccess> svc = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // Uses the same person and provider filter as the count.
                return svc.Proxy.GetPendingRefills(Session.GetContext<MobileContext>().PersonId, Session.GetContext<MobileContext>().ProviderId);
            }
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public DetailedRefillRequest GetDetailedRefillRequest(RefillRequest refill)
        {
            using (InProcService<RefillEngine, IRefillEngine> svc = new InProcService<RefillEngine, IRefillEngine>())
            {
                // Only the request id of the passed refill is used.
                return svc.Proxy.GetDetailedRefillRequest(refill.RequestId);
            }
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public PatientMedicationMobile GetMedicationToDurFromRefillRequest(RefillRequest refill)
        {
            using (InProcService<RefillEngine, IRefillEngine> svc = new InProcService<RefillEngine, IRefillEngine>())
            {
                PatientMedicationMobile ret = null;

                // Looks up the medication that the refill request would renew, keyed by the
                // request id.
                PatientMedication medicationToDur = svc.Proxy.GetPatientMedicationToRenewFromRefillRequestMessageId(refill.RequestId);

                if (medicationToDur != null)
                {
                    // After mapping to the mobile shape, the encounter date and time zone are
                    // cleared and the record is marked editable.
                    ret = medicationToDur.MapDown<PatientMedication, PatientMedicationMobile>();
                    ret.EncounterDateTime = DateTime.MinValue;
                    ret.EncounterTimeZone = 0;
                    ret.IsReadOnly = false;
                    // Duration counts calendar days inclusively, with time of day dropped. For
                    // example, a start of 3 March 14:00 and a stop of 5 March 09:00 become dates 3
                    // and 5, a difference of 2, plus 1 gives 3. A stop date of DateTime.MinValue
                    // gives 0.
                    ret.Duration = ret.StopDate != DateTime.MinValue ? (new DateTime(ret.StopDate.Year, ret.StopDate.Month, ret.StopDate.Day) - new DateTime(ret.StartDate.Year, ret.StartDate.Month, ret.StartDate.Day)).Days + 1 : 0;
                }
                else
                {
                    // A missing medication is raised as an error naming the request id rather than
                    // returned as null.
                    throw new Exception(string.Format("unable to find the medication to dur from refill request ({0})", refill.RequestId));
                }

                return ret;
            }
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformDrugUtilizationReview(DURCriteria durCriteria)
        {
            IEnumerable<DrugInteractionProblem> ret = null;

            // Works on a new criteria object built from the caller's. The person id is always
            // replaced with the session's, whatever the caller sent.
            DURCriteria criteria = new DURCriteria(durCriteria);
            criteria.PersonId = Session.GetContext<MobileContext>().PersonId;

            Guid personId = criteria.PersonId;

            using (InProcService<PatientDemographicsEngine, GalraNo.Engine.PatientDemographics.IPatientDemographicsEngine> patientDemographicsSvc = new InProcService<PatientDemographicsEngine, GalraNo.Engine.PatientDemographics.IPatientDemographicsEngine>())
            {
                // Patient age in days and in years is read from demographics before the review, so
                // the engine receives both.
                PatientDemographics patientInfo = patientDemographicsSvc.Proxy.Get(personId);

                criteria.PatientAgeInDays = patientInfo.AgeInDays;
                criteria.PatientAgeInYears = patientInfo.AgeInYears;
            }

            using (InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine> svc = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
            {
                // Meaningful use is always disabled for reviews run through this path.
                criteria.DisableMeaningfulUse = true;

                ret = svc.Proxy.PerformDrugUtilizationReview(criteria);
            }

            return ret;
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public Guid SubmitDrugUtilizationReview(IEnumerable<DrugInteractionProblem> problemList)
        {
            using (InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine> svc = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
            {
                // Creates the audit with Guid.Empty as the second argument. The caller receives
                // only the new audit id.
                DURAuditInformation result = svc.Proxy.CreateDURAudit(problemList, Guid.Empty);

                return result.AuditId;
            }
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<string> GetAuditOverrideList()
        {
            using (InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine> svc = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
            {
                // The list of override choices is looked up for the session's provider.
                return svc.Proxy.GetAuditOverrideList(Session.GetContext<MobileContext>().ProviderId);
            }
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public RefillResult Approve(ApprovedRefillRequest approvedRefillRequest)
        {

            RefillResult ret = null;
            PatientEncounter encounter = null;

            using (InProcService<PatientHistoryEngine, IPatientHistoryEngine> svc = new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
            {
                // Finds today's unlocked encounter for the session's person, provider and
                // location. Its id is passed to the engine so the approval is recorded against it.
                encounter = svc.Proxy.GetUnlockedEncounterForToday(Session.GetContext<MobileContext>().PersonId, Session.GetContext<MobileContext>().ProviderId, Session.GetContext<MobileContext>().LocationId, true, Guid.Empty);
            }

            using (InProcService<RefillEngine, IRefillEngine> svc = new InProcService<RefillEngine, IRefillEngine>())
            {
                ret = svc.Proxy.Approve(approvedRefillRequest, encounter.EncounterId);
            }

            // The chart refresh and the audit entry happen only when the engine reports success.
            if (ret.Succeeded)
            {
                ClinicalChartDataAccess ccda = new ClinicalChartDataAccess();
                // Reloads the medications section into the session's chart. This must come before
                // the patient name is read below.
                Session.GetContext<ClinicalContext>().Chart = ccda.GetClinicalChart(Session.GetContext<ClinicalContext>().Chart, ChartSection.PatientMedications);

                string patientName = string.Empty;

                ClinicalChart chart = Session.GetContext<ClinicalContext>().Chart;
                // If no chart is loaded, the patient name stays empty in the audit entry.
                if (chart != null)
                {
                    patientName = Formatter.ToFullName(chart.Person.LastName, chart.Person.FirstName, chart.Person.MiddleName);
                }

                // Builds the data trail from a plain new object with metadata omitted.
                DataTrail[] lg = DataTrailHelper.ToDataTrail(new object(), OmitType.MetaData);

                // Writes a MedicationPrinted entry under this session's audit context, carrying
                // the person id, the unique id of the renewed medication and the patient name.
                AuditLog.Context[this.Session.SessionId].ChartSummary.MedicationPrinted(Session.GetContext<MobileContext>().PersonId, approvedRefillRequest.MedicationUniqueIdToRenew, patientName, string.Empty, lg);
            }

            return ret;
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public RefillResult Deny(DeniedRefillRequest deniedRefillRequest)
        {
            RefillResult ret = null;
            PatientEncounter encounter = null;

            using (InProcService<PatientHistoryEngine, IPatientHistoryEngine> svc = new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
            {
                // Uses the same lookup of today's unlocked encounter as Approve, and its id goes
                // to the engine's Deny.
                encounter = svc.Proxy.GetUnlockedEncounterForToday(Session.GetContext<MobileContext>().PersonId, Session.GetContext<MobileContext>().ProviderId, Session.GetContext<MobileContext>().LocationId, true, Guid.Empty);
            }

            using (InProcService<RefillEngine, IRefillEngine> svc = new InProcService<RefillEngine, IRefillEngine>())
            {
                ret = svc.Proxy.Deny(deniedRefillRequest, encounter.EncounterId);
            }

            {
                // Unlike Approve, the medications section is reloaded whatever the result reports,
                // and no audit entry is written.
                ClinicalChartDataAccess ccda = new ClinicalChartDataAccess();
                Session.GetContext<ClinicalContext>().Chart = ccda.GetClinicalChart(Session.GetContext<ClinicalContext>().Chart, ChartSection.PatientMedications);

                return ret;
            }
        }

        #endregion
    }
}
