/*
 * Serves a mobile client's clinical chart for one patient at a time. It keeps the loaded chart in
 * the session's ClinicalContext and the current patient id in its MobileContext. LoadChart must
 * run first, because GetSummary reads both of those without loading anything itself and fails on a
 * null chart. GetSummary combines counts taken from the cached chart with live counts from the
 * demographics, medication, order and eRx services, plus per-section view permissions. EditMode
 * and ReadOnlyMode query an active-modules data access directly for a given person, apart from the
 * cache.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.Common.ExceptionHandler;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.DataAccess.Erx;
using GalraNo.DataAccess.ReferenceData;
using GalraNo.Engine.PatientDemographics;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.EHR;
using GalraNo.Contract.Mobile;
using GalraNo.Contract.Persons;
using GalraNo.Contract.VitalSigns;
using GalraNo.Engine.PatientMedication;
using GalraNo.Engine.PatientOrders;
using GalraNo.SigEvents;
using GalraNo.iFX.Client.Audit;
using GalraNo.iFX.Contract.Exceptions;
using GalraNo.iFX.Contract.Services;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.PermissionSets;
using GalraNo.iFX.SystemCore.Services.Core;

namespace GalraNo.Manager.Mobile.ClinicalChart
{
    /// <summary>
    /// Manager for the Clinical Chart Services
    /// </summary>
    [IntranetServiceBehavior]
    public class ClinicalChartManager : ServiceBase, IClinicalChartManager
    {
        /// <summary>
        /// Bit positions in the Mobile permission set, passed to Session.User.HasPermission in
        /// GetSummary to decide which chart sections the client may show.
        /// </summary>
        private static int AllergiesPermissionPermPos = 23;
        private static int ProblemListPermissionPermPos = 25;
        private static int LabPermissionPermPos = 60;
        private static int MedicationsPermissionPermPos = 24;
        private static int ProceduresPermissionPermPos = 26;
        private static int ImagesPermissionPermPos = 28;
        private static int EHRDocsRosettaPermissionPermPos = 664;
        private static int EHRDocsRTFPermissionPermPos = 662;
        private static int EHRDocsUnassignedPermissionPermPos = 663;

        /// <summary>
        /// Loads up a chart for the person.
        /// </summary>
        /// <param name="personId">PersonId of the patient to load</param>
        /// <returns>Success (True/False)</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool LoadChart(Guid personId)
        {
            // The chart is reloaded and replaces the session's cached chart on every call, even
            // for the same person; a null result clears the cache and makes the method return
            // false.
            var cda = new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart = cda.Load(personId, Session.User.EnterpriseId, Session.User.PracticeId, Session.User.UserId.ToString());
            if (Session.GetContext<ClinicalContext>().Chart != null)
            {
                //if the same person can make multiple desktop connections at the same time.
                // then we need some way to avoid loading the chart for the same person multiple times. 
                if (Session.GetContext<MobileContext>().PersonId != personId)
                {
                    // Access is logged only when the patient changes, so reloading the same chart
                    // writes no second audit entry. Example: loading person A twice logs once;
                    // loading A, then B, then A logs three times.
                    Session.GetContext<MobileContext>().PersonId = personId;

                    //Fetch patient name
                    var name = string.Empty;
                    GalraNo.Contract.ClinicalChart.Patient pd = null;
                    var cc = Session.GetContext<ClinicalContext>().Chart;
                    if (cc != null)
                    {
                        if (cc.Person != null)
                        {
                            name = FormatName(cc.Person.LastName, cc.Person.FirstName, cc.Person.MiddleName);
                        }
                        if (cc.Patients != null)
                        {
                            // SingleOrDefault yields null when the chart has no patient record for
                            // the user's practice, which skips the SIG event below, and throws if
                            // more than one record matches.
                            pd = cc.Patients.Where(p=>p.PracticeId == Session.User.PracticeId).SingleOrDefault();
                        }
                    }
                    if (pd != null)
                    {
                        SigEventClient.Context[Session.SessionId].Chart.ChartAccessed(personId, name, pd.MedRecNumber); //Log SIG Event
                    }
                    // The audit entry is written whether or not a practice patient record was
                    // found.
                    AuditLog.Context[Session.SessionId].Chart.ChartAccessed(personId, name);

                    Session.GetContext<MobileContext>().PersonId = personId;
                }
            }
            
            // True exactly when the data access returned a chart for the person.
            return Session.GetContext<ClinicalContext>().Chart != null;
        }


        /// <summary>
        /// Gets the summary meta data
        /// </summary>
        /// <returns>Summary Object</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartSummary GetSummary()
        {
            
            var cs = new ClinicalChartSummary();

            using (var pd = new InProcService<PatientDemographicsEngine, IPatientDemographicsEngine>())
            {
                cs.Demographics = pd.Proxy.Get(Session.GetContext<MobileContext>().PersonId);
            }
            // A null chart here, when LoadChart was not called or found nothing, throws on the
            // first property read below.
            var cc = Session.GetContext<ClinicalContext>().Chart;

            cs.LatestVitalSigns = cc.LatestVitalSigns;
            cs.LoadingTime = cc.LoadingTime;
            cs.ReadOnlyMode = cc.ReadOnlyMode;
            // Left-joins each allergy to encounters by EncounterId, then drops rows with no
            // encounter, so only allergies tied to an encounter in the chart count, and an allergy
            // whose EncounterId matches two encounters counts twice. Rows with AllergyTypeId 6 are
            // excluded, and a DateResolved equal to DateTime.MinValue marks an allergy as
            // unresolved. Example: A1 on a listed encounter and unresolved, A2 on an unlisted
            // encounter, and A3 of type 6 give 1.
            cs.UnresolvedAllergiesCount =
                cc.Allergies.GroupJoin(cc.Encounters, 
                                        a => a.EncounterId, 
                                        e => e.EncounterId,
                                        (a, temp) => new { a,temp })
                                        .SelectMany(a => a.temp.DefaultIfEmpty(),
                                                    (a, t) => new { a, t })
                                        .Where(a => a.t!=null && a.a.a.AllergyTypeId != 6 && a.a.a.DateResolved == DateTime.MinValue)
                                        .Select(a => a.t)
                                        .Count();

            // Counts distinct diagnosis codes rather than rows: two unresolved diagnoses with the
            // same Icd9cmCodeId count once.
            cs.UnresolvedDiagnosisCount = cc.Diagnosis.Where(d => d.DateResolved == DateTime.MinValue).Select(d => d.Icd9cmCodeId).Distinct().Count();
            cs.ProceduresCount = cc.Procedures.Count();

            using (var pm = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
            {
                cs.ActiveMedicationsCount = pm.Proxy.GetActiveCount(Session.GetContext<MobileContext>().PersonId);
            }

            using (var po = new InProcService<PatientOrderEngine, IPatientOrderEngine>())
            {
                // The full order list is fetched and enumerated just to count it.
                cs.OrdersCount = po.Proxy.Get(Session.GetContext<MobileContext>().PersonId).Count();
            }

            // Pending refills are scoped to both the patient and the session's provider.
            using (var eda = new InProcService<ErxDataAccess, IErxDataAccess>())
                cs.PendingRefillsCount = eda.Proxy.GetPendingRefillsCount(Session.GetContext<MobileContext>().PersonId,
                                                                          Session.GetContext<MobileContext>().ProviderId);

            cs.IcsDocumentsCount = cc.IcsDocuments.Count();
            cs.EhrImagesCount = cc.EhrImages.Count();
            cs.EhrDocumentsCount = cc.EhrDocuments.Count();

            // Each flag checks one Mobile permission position; the counts above are computed
            // whatever these flags turn out to be.
            cs.ViewAllergiesAllowed = Session.User.HasPermission(PermissionType.Mobile, PermissionTokenType.All, AllergiesPermissionPermPos);
            cs.ViewDiagnosisAllowed = Session.User.HasPermission(PermissionType.Mobile, PermissionTokenType.All, ProblemListPermissionPermPos);
            cs.ViewMedicationsAllowed = Session.User.HasPermission(PermissionType.Mobile, PermissionTokenType.All, MedicationsPermissionPermPos);
            cs.ViewOrdersLabsAllowed = Session.User.HasPermission(PermissionType.Mobile, PermissionTokenType.All, LabPermissionPermPos);
            cs.ViewProceduresAllowed = Session.User.HasPermission(PermissionType.Mobile, PermissionTokenType.All, ProceduresPermissionPermPos);
            cs.ViewImagesAllowed = Session.User.HasPermission(PermissionType.Mobile, PermissionTokenType.All, ImagesPermissionPermPos);
            
            return cs;
        }

        /// <summary>
        /// Determines whether this instance provides edit access.
        /// </summary>
        /// <param name="personId">The person id.</param>
        /// <returns>True/False to enabling modules</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool EditMode(Guid personId)
        {
            using (var eP = new InProcService<GalraNo.DataAccess.ClinicalChart.ActiveModulesDataAccess, GalraNo.DataAccess.ClinicalChart.IActiveModules>())
            {
                // The service wrapper is disposed as the using block exits, after the result is
                // taken.
                return eP.Proxy.EditMode(personId, Session.SessionId, Session.ProductId.ToString());
            }
        }

        /// <summary>
        /// Determines whether is read only mode
        /// </summary>
        /// <param name="personId">The person id.</param>
        /// <returns>True/False to enabling modules</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool ReadOnlyMode(Guid personId)
        {
            using (var eP = new InProcService<GalraNo.DataAccess.ClinicalChart.ActiveModulesDataAccess, GalraNo.DataAccess.ClinicalChart.IActiveModules>())
            {
                // Queried live for the given person, so it can differ from the ReadOnlyMode cached
                // on the chart that GetSummary reports.
                return eP.Proxy.ReadOnlyMode(personId);
            }
        }


        private string FormatName(string last, string first, string middle)
        {
            // Gives "Last, First Middle" with each part trimmed and the whole result trimmed, e.g.
            // " Doe", "Jane", null gives "Doe, Jane". With no last name it gives "First Middle"
            // untrimmed, since Trim binds only to the second branch: "", "Jane", null gives "Jane
            // ".
            return string.IsNullOrEmpty(last) ? String.Format("{0} {1}", (first == null ? string.Empty : first.Trim()), (middle == null ? string.Empty : middle.Trim())) : String.Format("{0}, {1} {2}", (last == null ? string.Empty : last.Trim()), (first == null ? string.Empty : first.Trim()), (middle == null ? string.Empty : middle.Trim())).Trim();
        }

        /// <summary>
        /// Disposes of the Connection
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // The Disposed check makes repeated Dispose calls no-ops here.
            if (!Disposed)
            {
                base.Dispose();
            }
        }
    }
}
