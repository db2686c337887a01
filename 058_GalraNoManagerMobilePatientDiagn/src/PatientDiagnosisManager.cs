/*
 * Serves a mobile client's patient problem list by reading diagnoses from the session's cached
 * clinical chart and adding, updating or deleting them. Get, Add, Update and Delete first check
 * the problem-list permission and return quietly (null or nothing) when it is denied. Each write
 * opens a smart transaction, saves through the diagnosis data access service and reads the row
 * back inside the same transaction to verify it, then commits or rolls back. After a successful
 * write the code stores one confirmation message in the mobile context, reloads the chart's
 * diagnosis section and writes an audit entry. GetSettings hands those messages to the client once
 * and then clears them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.EHR;
using GalraNo.Contract.Mobile;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Core.Logging;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.Engine.DrugUtilizationReview;
using GalraNo.Engine.PatientHistory;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Client.Audit;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Server.Core;
using GalraNo.SigEvents;

using GalraNo.iFX.PermissionSets;

using GalraNo.iFX.Formatter;

namespace GalraNo.Manager.Mobile.PatientDiagnosis
{
    using PatientDiagnosis = GalraNo.Contract.ClinicalChart.PatientDiagnosis;
    [IntranetServiceBehavior]
    public class PatientDiagnosisManager : ServiceBase, IPatientDiagnosisManager
    {
        /// <summary>
        /// Permission position for the problem list, used by every HasPermission call in this
        /// class. It is static and not readonly, so assigning it changes the checks for all
        /// instances.
        /// </summary>
        internal static int ProblemListPermissionPermPos = 25;
		/// <summary>
        /// Dispose
        /// </summary>
		[OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // Returns early when already disposed, so the base cleanup does not run a second time.
            if (Disposed)
                return;

            base.Dispose();
        }
        public PatientDiagnosisSettings GetSettings()
        {
            var patientDiagnosisSettings = new PatientDiagnosisSettings();

            // SingleOrDefault throws if the preference cache holds more than one entry for the
            // session's practice.
            var preferenceValue =
                PreferenceCache.Groups.Practice.SingleOrDefault(
                    p => p.PracticeId == Session.User.PracticeId).Preference<string>(
                        PracticePreferenceKey.RiskAdjustIndicator);
            preferenceValue = preferenceValue.Trim();
            // The value is trimmed and upper-cased before comparing, so " y " gives true. Any
            // other text, including "YES", gives false.
            patientDiagnosisSettings.RiskAdjustIndicator = preferenceValue.ToUpper() == "Y";

            // Both lookup lists are read through one in-process data access instance, which is
            // disposed at the end of the block.
            using (var dataAccess = new InProcService<PatientDiagnosisDataAccess, IPatientDiagnosisDataAccess>())
            {
                patientDiagnosisSettings.Status = dataAccess.Proxy.ListStatus();
                patientDiagnosisSettings.Severities = dataAccess.Proxy.ListSeverities();
            }

            //Get service object data & combine with data access embedded in service object.
            patientDiagnosisSettings.CurrentLocationName = this.Session.GetContext<MobileContext>().Location.LocationName;
            patientDiagnosisSettings.CurrentProviderName = this.Session.GetContext<MobileContext>().Provider.Description;

            // These flags only let the client show or hide actions. Get, Add, Delete and Update
            // still repeat the same checks on the server.
            patientDiagnosisSettings.AddAllowed = Session.User.HasPermission(PermissionType.Create, PermissionTokenType.Normal, ProblemListPermissionPermPos);
            patientDiagnosisSettings.DeleteAllowed = Session.User.HasPermission(PermissionType.Delete, PermissionTokenType.Normal, ProblemListPermissionPermPos);
            patientDiagnosisSettings.ViewAllowed = Session.User.HasPermission(PermissionType.Read, PermissionTokenType.Normal, ProblemListPermissionPermPos);
            patientDiagnosisSettings.UpdateAllowed = Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Normal, ProblemListPermissionPermPos);

            // Messages are passed on only when they belong to diagnoses and the list is non-empty.
            if (Session.GetContext<MobileContext>().ConfirmationItemType == ConfirmationItemType.Diagnosis
                && Session.GetContext<MobileContext>().ConfirmationMessages != null
                && Session.GetContext<MobileContext>().ConfirmationMessages.Any())
            {
                patientDiagnosisSettings.ConfirmationMessages = Session.GetContext<MobileContext>().ConfirmationMessages;
            }

            //Clear out the ConfirmationMessages
            Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.None;
            Session.GetContext<MobileContext>().ConfirmationMessages = new List<ConfirmationMessage>();

            return patientDiagnosisSettings;
        }

        public IEnumerable<PatientDiagnosisMobile> Get()
        {
            // Returns null, not an empty sequence, when read permission is missing.
            if (!Session.User.HasPermission(PermissionType.Read, PermissionTokenType.Normal, ProblemListPermissionPermPos))
            {
                Logger.Trace(string.Format("user ({0}) does not have permission to get diagnoses", Session.User.UserId));
                return null;
            }

            var chart = Session.GetContext<ClinicalContext>().Chart;

            // The left join followed by the t != null filter works as an inner join. Diagnoses
            // whose EncounterId matches no encounter in the cached chart are dropped, and the rest
            // are sorted by newest encounter first. The query is deferred, so the mapping delegate
            // runs only at the ToArray call below.
            var diagnoses = (from m in chart.Diagnosis
                             join e in chart.Encounters on m.EncounterId equals e.EncounterId
                                into temp
                             from t in temp.DefaultIfEmpty()
                             select new { m, t })
                            .Where(d => d.t != null).OrderByDescending(d => d.t.EncounterTimestamp)
                            .Select(d => d.m.MapDown<PatientDiagnosis, PatientDiagnosisMobile>(
                                delegate(PatientDiagnosisMobile pditem)
                                {
                                    if (pditem != null)
                                    {
                                        if (d.t != null)
                                        {
                                            // A row is read-only when it belongs to another
                                            // practice or its encounter is locked. These are the
                                            // same conditions Delete enforces on the server.
                                            pditem.IsReadOnly = (pditem.PracticeId != Session.User.PracticeId || d.t.LockedIndicator);
                                            pditem.EncounterTimestamp = d.t.EncounterTimestamp;
                                            pditem.EncounterTimestampTimeZone = d.t.EncounterTimestampTimeZone;
                                        }
                                        // Display names come from the list cache. SingleOrDefault
                                        // yields null when the id is not cached and throws if the
                                        // id appears twice.
                                        pditem.ProviderName = ListCache.Lists.Providers.Where(pl => pl.ProviderId == d.m.ProviderId).Select(pl => pl.Description).SingleOrDefault();
                                        pditem.LocationName = ListCache.Lists.Locations.Where(ll => ll.LocationId == d.m.LocationId).Select(ll => ll.LocationName).SingleOrDefault();
                                    }
                                    return pditem;
                                } ));

            var patientName = Session.GetContext<ClinicalContext>().Chart.Person.LastName
                .ToFullName(Session.GetContext<ClinicalContext>().Chart.Person.FirstName, Session.GetContext<ClinicalContext>().Chart.Person.MiddleName);
            // The view-all audit entry is written before the deferred query runs, so it is logged
            // even if mapping later fails.
            AuditLog.Context[Session.SessionId].ChartSummary.DiagnosisViewAll(Session.GetContext<MobileContext>().PersonId, patientName);

            // ToArray materializes and maps the whole list, and Take then caps the result at the
            // 1000 diagnoses with the newest encounters.
            return diagnoses.ToArray().Take(1000);
        }

        public IEnumerable<DrugInteractionProblem> Add(PatientDiagnosisMobile patientDiagnosis)
        {
            // Returns null when create permission is missing. When a contraindication check does
            // run, the result is an array of problems.
            if (!Session.User.HasPermission(PermissionType.Create, PermissionTokenType.Normal, ProblemListPermissionPermPos))
            {
                Logger.Trace(string.Format("user ({0}) does not have permission to add a diagnosis", Session.User.UserId));
                return null;
            }

            // A fresh id is assigned when the client sends none. The confirmation message and the
            // audit entry below then carry the same id as the saved row.
            if (patientDiagnosis.UniqueId == Guid.Empty)
                patientDiagnosis.UniqueId = Guid.NewGuid();

            // Ownership and location fields are always overwritten from the session, whatever the
            // client sent.
            patientDiagnosis.EnterpriseId = Session.User.EnterpriseId;
            patientDiagnosis.PracticeId = Session.User.PracticeId;
            patientDiagnosis.PersonId = Session.GetContext<MobileContext>().PersonId;
            patientDiagnosis.ProviderId = Session.GetContext<MobileContext>().ProviderId;
            patientDiagnosis.LocationId = Session.GetContext<MobileContext>().LocationId;
            patientDiagnosis.SourceProductId = Session.ProductId.ToString();   


            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var phe = new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
                {
                    // A diagnosis must attach to an unlocked encounter for today for this person,
                    // provider and location. When none is returned, the exception reaches the
                    // catch block and rolls the transaction back.
                    var encounter = phe.Proxy.GetUnlockedEncounterForToday(Session.GetContext<MobileContext>().PersonId,
                        Session.GetContext<MobileContext>().ProviderId, Session.GetContext<MobileContext>().LocationId, true, smartTransactionId);
                    if (encounter != null)
                        patientDiagnosis.EncounterId = encounter.EncounterId;
                    else
                        throw new ApplicationException(string.Format(CultureInfo.CurrentUICulture,
                                                                     Resources.ExceptionEncounterNotAvailable));
                }

                using (var pda = new InProcService<PatientDiagnosisDataAccess, IPatientDiagnosisDataAccess>())
                {
                    pda.Proxy.Add(patientDiagnosis.MapUp<PatientDiagnosisMobile, PatientDiagnosis>(), smartTransactionId);
                }

                // The comparison reads the row back within the open transaction. An exception from
                // the check rolls the add back.
                PerformPatientSafetyComparison(patientDiagnosis.MapUp<PatientDiagnosisMobile, PatientDiagnosis>(), smartTransactionId);

                SmartTransactionManager.Commit(smartTransactionId);
            }
            catch (Exception)
            {
                // Rollback happens before rethrowing, and the bare throw keeps the original stack
                // trace.
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }

            // The confirmation is recorded only after the commit succeeds.
            Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Diagnosis;
            var chm = new ConfirmationMessage
                          {
                              ConfirmationAction = ConfirmationAction.Add,
                              ItemDescription = patientDiagnosis.Description,
                              ItemId = patientDiagnosis.UniqueId,
                              ItemSelectable = true
                          };
            var chl = new List<ConfirmationMessage>();
            chl.Add(chm);
            Session.GetContext<MobileContext>().ConfirmationMessages = chl;

            // The chart's diagnosis section is reloaded so the session cache, and therefore the
            // next Get, includes the new row.
            var cda = new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart =
                cda.GetClinicalChart(Session.GetContext<ClinicalContext>().Chart, ChartSection.DiagnosisForUpdate);

            var patientName = Session.GetContext<ClinicalContext>().Chart.Person.LastName
                .ToFullName(Session.GetContext<ClinicalContext>().Chart.Person.FirstName, Session.GetContext<ClinicalContext>().Chart.Person.MiddleName);

            // The data trail leaves out source-system and non-string values.
            var dataTrail = DataTrailHelper.ToDataTrail(patientDiagnosis, OmitType.SourceSystem | OmitType.NonStringValues);
            AuditLog.Context[Session.SessionId].ChartSummary.DiagnosisAdded(Session.GetContext<MobileContext>().PersonId, patientDiagnosis.UniqueId, patientName, patientDiagnosis.Description, dataTrail);

            // This step runs after the commit, so a failure here does not undo the saved
            // diagnosis. Preferences are fetched through a second engine instance. When no
            // preferences are returned, Add returns null and no contraindication check runs.
            using (var durEngine = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
            {
                DURPreferences durPreference = null;
                using (var engineDUR = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
                {
                    durPreference = engineDUR.Proxy.GetDURPreferences();
                }
                if (durPreference != null)
                {
                    // Every current medication is checked against the new diagnosis. The problems
                    // returned are what a caller can later pass to CreateDURAudit.
                    var problemList = durEngine.Proxy.PerformContraindicationsCheckForAllMeds(patientDiagnosis.MapUp<PatientDiagnosisMobile, PatientDiagnosis>(), durPreference);
                    return problemList.ToArray();
                }
                return null;
            }
        }

		/// <summary>
		/// Re-reads the diagnosis by UniqueId, passing the transaction id so the read happens
		/// inside the uncommitted transaction. The cached copy and the stored copy are then handed
		/// to PatientSafetyCheck.Check.
		/// </summary>
		private void PerformPatientSafetyComparison(PatientDiagnosis cachedDiagnosis, Guid smartTransactionId)
        {
            PatientDiagnosis dbDiagnosis = null;

            using (var diagnosisGet = new InProcService<PatientDiagnosisDataAccess, IPatientDiagnosisGet>())
            {
                dbDiagnosis = diagnosisGet.Proxy.GetByUniqueId(cachedDiagnosis.UniqueId, smartTransactionId);
            }

            PatientSafetyCheck.Check(cachedDiagnosis, dbDiagnosis);
        }

        public void Delete(Guid personId, Guid patientDiagnosisId)
        {
            if (!Session.User.HasPermission(PermissionType.Delete, PermissionTokenType.Normal, ProblemListPermissionPermPos))
            {
                Logger.Trace(string.Format("user ({0}) does not have permission to delete a diagnosis", Session.User.UserId));
                return;
            }

            var chart = Session.GetContext<ClinicalContext>().Chart;
            // Single throws if the id is not in the cached chart exactly once.
            var patientDiagnosis = chart.Diagnosis.Where(pd => pd.UniqueId == patientDiagnosisId).Single();
            // Diagnoses from another practice, or on a locked encounter, are refused silently,
            // with only a trace entry and no exception.
            if (patientDiagnosis.PracticeId != Session.User.PracticeId
                || chart.Encounters.Any(e => e.EncounterId == patientDiagnosis.EncounterId && e.LockedIndicator))
            {
                Logger.Trace(string.Format("user ({0}) cannot delete diagnosis ({1}) outside the current practice or on a locked encounter", Session.User.UserId, patientDiagnosisId));
                return;
            }

            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var pda = new InProcService<PatientDiagnosisDataAccess, IPatientDiagnosisDataAccess>())
                {
                    // The PersonId comes from the cached diagnosis.
                    pda.Proxy.Delete(patientDiagnosis.PersonId, patientDiagnosisId, smartTransactionId);
                }

                // The delete is verified inside the same transaction. If the row is still
                // readable, an exception triggers rollback.
                PerformPatientSafetyDeleteCheck(patientDiagnosisId, smartTransactionId);

                SmartTransactionManager.Commit(smartTransactionId);
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }

            Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Diagnosis;
            var chm = new ConfirmationMessage
            {
                ConfirmationAction = ConfirmationAction.Delete,
                ItemDescription = patientDiagnosis.Description,
                ItemId = patientDiagnosisId,
                ItemSelectable = false
            };
            var chl = new List<ConfirmationMessage>();
            chl.Add(chm);
            Session.GetContext<MobileContext>().ConfirmationMessages = chl;

            var cda = new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart =
                cda.GetClinicalChart(Session.GetContext<ClinicalContext>().Chart, ChartSection.DiagnosisForUpdate);

            // The name is taken from the chart reference captured before the reload.
            var patientName = chart.Person.LastName
                .ToFullName(chart.Person.FirstName, chart.Person.MiddleName);

            var dataTrail = DataTrailHelper.ToDataTrail(patientDiagnosis, OmitType.SourceSystem | OmitType.NonStringValues);
            // The description and data trail come from the cached copy, because the row no longer
            // exists.
            AuditLog.Context[Session.SessionId].ChartSummary.DiagnosisRemoved(patientDiagnosis.PersonId, patientDiagnosis.UniqueId, patientName, patientDiagnosis.Description, dataTrail);
        }

		/// <summary>
		/// Throws PatientSafetyException when the diagnosis can still be read by its id after
		/// deletion, which makes Delete roll back.
		/// </summary>
		private void PerformPatientSafetyDeleteCheck(Guid patientDiagnosisId, Guid smartTransactionId)
        {
            using (var diagnosisGet = new InProcService<PatientDiagnosisDataAccess, IPatientDiagnosisGet>())
            {
                var queryResult = diagnosisGet.Proxy.GetByUniqueId(patientDiagnosisId, smartTransactionId);
                if (queryResult != null)
                {
                    throw new PatientSafetyException("Delete operation failed for patient diagnosis id '" + patientDiagnosisId.ToString() + "'");
                }
            }
        }
        public void Update(PatientDiagnosisMobile patientDiagnosis)
        {
            if (!Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Normal, ProblemListPermissionPermPos))
            {
                Logger.Trace(string.Format("user ({0}) does not have permission to update a diagnosis", Session.User.UserId));
                return;
            }

            // The update must target a diagnosis already in the cached chart and owned by the
            // session's practice. Otherwise the method returns without saving.
            var originalDiagnosis = Session.GetContext<ClinicalContext>().Chart.Diagnosis.Where(pdiag => pdiag.UniqueId == patientDiagnosis.UniqueId).SingleOrDefault();
            if (originalDiagnosis == null || originalDiagnosis.PracticeId != Session.User.PracticeId)
            {
                Logger.Trace(string.Format("user ({0}) cannot update diagnosis ({1}) outside the current chart or practice", Session.User.UserId, patientDiagnosis.UniqueId));
                return;
            }

            // PersonId comes from the cached original and PracticeId from the session, so these
            // two fields cannot be changed by the client. All other fields are saved as sent.
            patientDiagnosis.PersonId = originalDiagnosis.PersonId;
            patientDiagnosis.PracticeId = Session.User.PracticeId;

            // The same mapped object is written and then compared with the re-read row.
            var pd = patientDiagnosis.MapUp<PatientDiagnosisMobile, PatientDiagnosis>();

            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var pda = new InProcService<PatientDiagnosisDataAccess, IPatientDiagnosisDataAccess>())
                {
                    pda.Proxy.Update(pd, smartTransactionId);
                }

                PerformPatientSafetyComparison(pd, smartTransactionId);

                SmartTransactionManager.Commit(smartTransactionId);
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }

            Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Diagnosis;
            var chm = new ConfirmationMessage
            {
                ConfirmationAction = ConfirmationAction.Modify,
                ItemDescription = patientDiagnosis.Description,
                ItemId = patientDiagnosis.UniqueId,
                ItemSelectable = true
            };
            var chl = new List<ConfirmationMessage>();
            chl.Add(chm);
            Session.GetContext<MobileContext>().ConfirmationMessages = chl;

            // pd has already been saved, so blanking these display names affects only the
            // comparison used for the audit trail.
            pd.LocationName = string.Empty;
            pd.ProviderName = string.Empty;
            // The data trail is built from the differences between the cached pre-update diagnosis
            // and the saved values.
            var aDataTrail = DataTrailHelper.ToDataTrail(originalDiagnosis.CompareTo(pd));

            var cda = new ClinicalChartDataAccess();
            Session.GetContext<ClinicalContext>().Chart = cda.GetClinicalChart(Session.GetContext<ClinicalContext>().Chart, ChartSection.DiagnosisForUpdate);

            var patientName = Session.GetContext<ClinicalContext>().Chart.Person.LastName
                .ToFullName(Session.GetContext<ClinicalContext>().Chart.Person.FirstName, Session.GetContext<ClinicalContext>().Chart.Person.MiddleName);

            // DateTime.MinValue means unresolved. Any other date logs a resolution and raises a
            // signal event using the client-supplied EncounterId. Otherwise a plain modification
            // is logged.
            if (patientDiagnosis.DateResolved != DateTime.MinValue)
            {
                AuditLog.Context[Session.SessionId].ChartSummary.DiagnosisResolved(patientDiagnosis.PersonId, patientDiagnosis.UniqueId, patientName, patientDiagnosis.Description, aDataTrail.ToArray());
                SigEventClient.Context[Session.SessionId].ChartSummary.DiagnosisResolved(patientDiagnosis.PersonId, patientDiagnosis.EncounterId, patientDiagnosis.Description);
            }
            else
            {
                AuditLog.Context[Session.SessionId].ChartSummary.DiagnosisModified(patientDiagnosis.PersonId, patientDiagnosis.UniqueId, patientName, patientDiagnosis.Description, aDataTrail.ToArray());
            }
        }

        /// <summary>
        /// Runs in its own smart transaction, committed inside the engine scope before the new
        /// audit id is returned. The person comes from the mobile context.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Guid CreateDURDiagnosisCancelAudit(string icd9Code, string reasonText)
        {
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var engineDUR = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
                {
                    // Records a cancelled diagnosis DUR check, identified by the icd9Code and
                    // reasonText supplied by the caller.
                    var durCancelDiagnosisAuditId = engineDUR.Proxy.CreateDURDiagnosisCancelAudit(Session.GetContext<MobileContext>().PersonId, icd9Code, reasonText, smartTransactionId);
                    SmartTransactionManager.Commit(smartTransactionId);
                    return durCancelDiagnosisAuditId;
                }
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }
        }

        /// <summary>
        /// Same commit-or-rollback pattern, recording a problem list such as the one Add returns.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public DURAuditInformation CreateDURAudit(IEnumerable<DrugInteractionProblem> problemList)
        {
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var engineDUR = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
                {
                    var durAuditInformation = engineDUR.Proxy.CreateDURAudit(problemList, smartTransactionId);
                    SmartTransactionManager.Commit(smartTransactionId);
                    return durAuditInformation;
                }
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<string> GetAuditOverrideList()
        {
            IEnumerable<string> auditOverrideList = null;

            // The override list is scoped to the provider in the mobile context.
            var providerId = Session.GetContext<MobileContext>().ProviderId;

            using (var engine = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
            {
                // ToArray materializes the list while the engine is still open. A deferred
                // sequence would otherwise be enumerated after the engine is disposed.
                auditOverrideList = engine.Proxy.GetAuditOverrideList(providerId).ToArray();
            }

            return auditOverrideList;
        }
    }
}
