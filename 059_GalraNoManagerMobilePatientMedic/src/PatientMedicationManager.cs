using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.Erx;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.MedicationMaster;
using GalraNo.Contract.Mobile.StandardMedicationSearch;
using GalraNo.Contract.MedicationMaster;
using GalraNo.Contract.Pharmacies;
using GalraNo.Core;
using GalraNo.Core.Logging;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.DataAccess.MedicationMaster;
using GalraNo.Engine.DrugUtilizationReview;
using GalraNo.Engine.Erx;
using GalraNo.Engine.MedicationMaster;
using GalraNo.Engine.PatientDemographics;
using GalraNo.Engine.PatientHistory;
using GalraNo.Engine.PatientMedication;
using GalraNo.Engine.Pharmacies;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Client.Audit;
using GalraNo.iFX.Contract.Audit;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Formatter;
using GalraNo.iFX.PermissionSets;
using GalraNo.iFX.Server.Core;
using GalraNo.Contract.Mobile;
using GalraNo.Engine.Mobile.FavoriteMedicationSearch;
using GalraNo.Engine.Mobile.StandardMedicationSearch;
using GalraNo.Manager.Mobile.PatientMedication;
using GalraNo.SigEvents;
using SigUnit = GalraNo.Contract.MedicationMaster.SigUnit;


namespace GalraNo.Manager.Mobile.PatientMedication
{
    /// <summary>
    /// Service implementation of the mobile IPatientMedicationManager contract. It holds no
    /// instance state of its own beyond what ServiceBase provides; everything shared between calls
    /// lives in the session's MobileContext and ClinicalContext, so the order in which the client
    /// calls operations matters (for example a write followed by GetSettings to collect its
    /// confirmation).
    /// </summary>
    [IntranetServiceBehavior]
    public class PatientMedicationManager : ServiceBase, GalraNo.Contract.Mobile.ClinicalChart.IPatientMedicationManager
    {
        #region constant variable

        /// <summary>
        /// User-preference key read in GetValidationPreferences for the per-user override of the
        /// DEA refill-limit check; it is looked up at enterprise, practice and user scope.
        /// </summary>
        private const string USER_PREF_MED_DUR_DEA_CHECK = "MED_DUR_DEACHECK";
        /// <summary>
        /// Operation ids passed to Session.User.OperationAllowed; the sig, problem and stop-date
        /// ids are read both in GetSettings and in GetValidationPreferences, so what the client is
        /// told is required matches what server-side validation enforces.
        /// </summary>
        private const long SEC_PREF_MEDICATION_SIG_REQUIRED = 70;
        private const long SEC_PREF_MEDICATION_PROBLEM_REQUIRED = 295;
        private const long SEC_PREF_MEDICATION_STOP_DATE_REQUUIRED = 71;
        /// <summary>
        /// Read only in Add, where the OperationAllowed result is forwarded to the engine's Add
        /// call as its createNewEncounter argument.
        /// </summary>
        private const long SEC_PREF_CREATE_ENCOUNTER = 29;
        /// <summary>
        /// Permission position used with PermissionTokenType.Encounter in every HasPermission check
        /// in this class; Read, Add, Update, Delete and CreatePrescriptions are all tested at this
        /// same position.
        /// </summary>
        private const int MedicationsPermissionPermPos = 24;

        #endregion constant variable

        #region IPatientMedicationManager

        /// <summary>
        ///     Closes out the current resource.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // The Disposed guard keeps base.Dispose from running a second time when the service
            // host disposes an instance that was already closed.
            if (!this.Disposed)
            {
                base.Dispose();
            }
        }

        /// <summary>
        ///     Gets the patient medication settings.
        /// </summary>
        /// <returns>the patient medication settings</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationSettings GetSettings()
        {
            // create our patient medication setting object
            GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationSettings settings = new GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationSettings();

            // set the patient medication settings
            settings.AllowNonNumericQuantity = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.MedicationsAllowNonNumericRxQuantity);
            // These three flags use the same OperationAllowed ids as GetValidationPreferences, so
            // the client's required-field markers agree with the errors
            // PerformPrescriptionValidation will return.
            settings.ProblemRequired = this.Session.User.OperationAllowed(SEC_PREF_MEDICATION_PROBLEM_REQUIRED);
            settings.SigRequired = this.Session.User.OperationAllowed(SEC_PREF_MEDICATION_SIG_REQUIRED);
            settings.StopDateRequired = this.Session.User.OperationAllowed(SEC_PREF_MEDICATION_STOP_DATE_REQUUIRED);
            // Fixed to false here; no preference or permission is consulted for it.
            settings.UseInternalPharmacy = false;

            // Each flag mirrors a HasPermission check made with the same token type and position,
            // so the client can hide actions the server would refuse; Add, Read and Update match
            // the guards on Add, Get and Update below.
            settings.AddAllowed = this.Session.User.HasPermission(PermissionType.Add, PermissionTokenType.Encounter, MedicationsPermissionPermPos) == true;
            settings.DeleteAllowed = this.Session.User.HasPermission(PermissionType.Delete, PermissionTokenType.Encounter, MedicationsPermissionPermPos) == true;
            settings.ViewAllowed = this.Session.User.HasPermission(PermissionType.Read, PermissionTokenType.Encounter, MedicationsPermissionPermPos) == true;
            settings.UpdateAllowed = this.Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Encounter, MedicationsPermissionPermPos) == true;

            // Confirmation messages are handed over only when the last write recorded in
            // MobileContext was a medication write and its list is non-null and non-empty;
            // otherwise ConfirmationMessages on the settings stays at its default.
            if (this.Session.GetContext<MobileContext>().ConfirmationItemType == ConfirmationItemType.Medication)
            {
                if (this.Session.GetContext<MobileContext>().ConfirmationMessages != null)
                {
                    if (this.Session.GetContext<MobileContext>().ConfirmationMessages.Any())
                    {
                        settings.ConfirmationMessages = this.Session.GetContext<MobileContext>().ConfirmationMessages;
                    }
                }
            }

            // The reset runs on every call, whether or not messages were returned, so a
            // confirmation is delivered at most once; a second GetSettings sees ItemType None and
            // an empty list until another write sets them again.
            this.Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.None;
            this.Session.GetContext<MobileContext>().ConfirmationMessages = new List<ConfirmationMessage>();

            return settings;
        }

        /// <summary>
        ///     Gets a list of medications based on the patient in context
        /// </summary>
        /// <returns>the first 500 medications</returns>
        /// <remarks>all medications are sent in TimeZone in context
        /// As it is observed, for displaying a list of medications LINQ orderby is faster than SQL ORDER BY</remarks>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<PatientMedicationMobile> Get()
        {
            // A missing Read permission yields null rather than an exception, so callers must
            // treat null as "nothing to show".
            if (!this.Session.User.HasPermission(PermissionType.Read, PermissionTokenType.Encounter, MedicationsPermissionPermPos))
            {
                Logger.Trace(String.Format("user ({0}) does not have permission to load medications", this.Session.User.UserId));
                return null;
            }

            // Stays empty when the chart has no Person, in which case the audit entry below is
            // written with an empty name.
            var lastName = String.Empty;

            // The chart is whatever an earlier call put in ClinicalContext; Add, Renew,
            // StopMedication, Update and SendToPharmacy reload it, which is how a new medication's
            // encounter becomes available to the join below.
            var chart = this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart;

            if (chart == null)
            {
                Logger.Trace(String.Format("clinical chart is missing, unable to load medications for ({0})", this.Session.GetContext<MobileContext>().PersonId));
                return null;
            }

            // Builds "Last, First" from the chart's person; the middle name is not used here,
            // unlike the Formatter.ToFullName calls in the write methods.
            if (chart.Person != null)
                lastName = String.Format("{0}, {1}", chart.Person.LastName, chart.Person.FirstName);

            // The view-all audit entry is written before any medication is loaded, so it is
            // recorded even if the engine call below throws.
            AuditLog.Context[this.Session.SessionId].ChartSummary.MedicationViewAll(this.Session.GetContext<MobileContext>().PersonId, lastName);

            // InProcService wraps the engine and exposes it through Proxy; the using block
            // disposes it when the method leaves the block.
            using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
            {
                // Medications are loaded by the PersonId held in MobileContext, not by the chart's
                // person, so both contexts must refer to the same patient.
                var medications = engine.Proxy.Get(this.Session.GetContext<MobileContext>().PersonId);

                // Group join plus DefaultIfEmpty is a left outer join: a medication whose
                // EncounterId is not among chart.Encounters still appears, paired with a null
                // encounter.
                var combined =
                    from m in medications
                    join enc in chart.Encounters on m.EncounterId equals enc.EncounterId
                    into temp
                    from e in temp.DefaultIfEmpty()
                    select new { m, e };

                // Sorted newest start date first, then mapped to the mobile model; when the
                // encounter is null the details step is skipped, so IsReadOnly, Duration and
                // DiagnosisDescription keep whatever MapDown gave them.
                var medicationsWithEncounterInfo = from c in combined
                                                   orderby c.m.StartDate descending
                                                   select c.m.MapDown<Contract.ClinicalChart.PatientMedication, PatientMedicationMobile>(med =>
                                                     {

                                                         // Passing false skips the dosage lookups in
                                                         // SetPatientMedicationMobileDetails, which would
                                                         // otherwise make up to three data-access calls per
                                                         // listed medication.
                                                         if (med != null && c.e != null)
                                                             SetPatientMedicationMobileDetails(med, c.e, false);

                                                         return med;
                                                     });

                // The query is deferred: the join, sort, mapping and detail lookups run when the
                // caller enumerates the result. Because the projection follows the orderby, only
                // the 500 rows with the latest start dates are mapped; with 620 medications, the
                // 120 oldest are never mapped or returned.
                return medicationsWithEncounterInfo.Take(500);
            }
        }

        /// <summary>
        ///     Gets a medication by unique id
        /// </summary>
        /// <param name="uniqueId">the id of the medication</param>
        /// <returns>a patient medication model</returns>
        /// <remarks>the medication is send in server timezone</remarks>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientMedicationMobile GetByUniqueId(Guid uniqueId)
        {
            // Same Read check as Get; failure returns null and logs the requested id.
            if (!this.Session.User.HasPermission(PermissionType.Read, PermissionTokenType.Encounter, MedicationsPermissionPermPos))
            {
                Logger.Trace(String.Format("user ({0}) does not have permission to load medication ({1})", this.Session.User.UserId, uniqueId));
                return null;
            }

            // The chart supplies the encounters used to fill encounter time and read-only state;
            // without it nothing is returned.
            var chart = this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart;

            if (chart == null)
            {
                Logger.Trace(String.Format("clinical chart is missing, unable to load medication ({0})", uniqueId));
                return null;
            }

            PatientMedicationMobile medication = null;

            using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
            {
                var medications = engine.Proxy.Get(this.Session.GetContext<MobileContext>().PersonId);

                // An empty or null medication list throws a plain Exception; a non-empty list with
                // no match for uniqueId instead reaches First below, which throws
                // InvalidOperationException.
                if (medications != null && medications.Count() > 0)
                {
                    // Filtering on UniqueId before the join means at most the matching medications
                    // are joined and mapped.
                    var combined = from m in medications.Where(m => m.UniqueId == uniqueId)
                                   join enc in chart.Encounters on m.EncounterId equals enc.EncounterId
                                   into temp
                                   from e in temp.DefaultIfEmpty()
                                   select new { m, e };
                    var medicationWithEncounterInfo = from c in combined
                                                      select c.m.MapDown<Contract.ClinicalChart.PatientMedication, PatientMedicationMobile>(med =>
                                                         {
                                                             if (med != null && c.e != null)
                                                             {
                                                                 // Passing true makes
                                                                 // SetPatientMedicationMobileDetails fill Dosage and
                                                                 // DosageUnits, which the single-item screen shows
                                                                 // but the list does not.
                                                                 this.SetPatientMedicationMobileDetails(med, c.e, true);
                                                             }
                                                             return med;
                                                         });

                    // First enumerates the deferred query, so the mapping and detail lookups run
                    // here while the engine is still open.
                    medication = medicationWithEncounterInfo.First();
                }
                else
                {
                    // Rethrown to the caller as-is; nothing is logged here.
                    throw new Exception(String.Format("unable to load patient medication ({0})", uniqueId));
                }
            }

            // Null is returned only on the early permission and chart exits; the engine path
            // either assigns a medication or throws.
            return medication;
        }

        /// <summary>
        ///     Adds a medication
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <returns>a result</returns>
        /// <remarks>the medication is received in the user timezone in mobile context- timezone of the clinic for
        ///         returning the current timezone abbreviation appends the time zone details from Service context.
        /// Provider Id is to recalculate sig based on provider in medication.</remarks>
        [FaultContract(typeof(ValidationErrorMessage))]
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Add(Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // Returned as constructed when the Add permission is missing; no transaction is
            // started in that case.
            var result = new ClinicalChartResult();

            if (!this.Session.User.HasPermission(PermissionType.Add, PermissionTokenType.Encounter, MedicationsPermissionPermPos))
            {
                Logger.Trace(String.Format("user ({0}) does not have permission to add medication ({1})", this.Session.User.UserId, patientMedication.MedicationName));
                return result;
            }

            // Every engine and data-access call below receives this id so they all belong to one
            // unit of work; the catch block rolls it back on any exception.
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                // Marking a new medication ineffective stops it on the server's current date,
                // overwriting any stop date the client sent.
                if (patientMedication.MarkedAsIneffective)
                {
                    patientMedication.StopDate = DateTime.Today;
                }

                // Read before the encounter is resolved and passed unchanged to the engine's Add.
                bool createNewEncounter = this.Session.User.OperationAllowed(SEC_PREF_CREATE_ENCOUNTER);

                // Sets patientMedication.EncounterId to today's unlocked encounter for the
                // context's patient, provider and location, or throws, which sends control to the
                // rollback below.
                this.CreateNewEncounter(ref patientMedication, smartTransactionId);

                using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
                {
                    // Each save gives the note a fresh NoteId; PerformPatientSafetyComparison
                    // later reads the note back by this same id.
                    if (patientMedication.Note != null)
                    {
                        patientMedication.Note.NoteId = Guid.NewGuid();
                    }
                    // A new custom sig gets a fresh UniqueId and the medication's CustomDosageId
                    // is pointed at it, so the saved medication references the sig stored in this
                    // call.
                    if (patientMedication.CustomSig != null)
                    {
                        // Must run before CustomDosageId is copied, otherwise the medication would
                        // point at the client's old sig id.
                        patientMedication.CustomSig.UniqueId = Guid.NewGuid();
                        patientMedication.CustomDosageId = patientMedication.CustomSig.UniqueId;
                    }
                    // MapUp is called again at each step that needs the contract model, so each
                    // engine call sees the mobile model's values as set above, including the new
                    // EncounterId, NoteId and sig ids.
                    result = engine.Proxy.Add(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), createNewEncounter, smartTransactionId);

                    if (patientMedication.MarkedAsIneffective)
                    {
                        // Runs after Add inside the same transaction, so a failure here also
                        // undoes the add.
                        engine.Proxy.MarkAsIneffective(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), smartTransactionId);
                    }
                }

                // Reads the just-saved medication back inside the open transaction and compares it
                // with what was sent; if the check throws, the whole add is rolled back.
                this.PerformPatientSafetyComparison(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), smartTransactionId);

                // Commit is reached only after save, optional ineffective marking and safety check
                // all returned without throwing.
                SmartTransactionManager.Commit(smartTransactionId);
            }
            catch (Exception)
            {
                // Rollback and rethrow skip all following steps, so a failed transaction leaves no
                // confirmation message, chart refresh or audit entry.
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }

            // Set after the transaction but before result.Succeeded is tested, so an add the
            // engine reports as unsuccessful still leaves an Add confirmation for the next
            // GetSettings.
            this.Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Medication;

            // ItemId is the UniqueId that came from the client; the message describes the
            // medication by its MedicationName.
            ConfirmationMessage confirmationMessage = new ConfirmationMessage
            {
                ConfirmationAction = ConfirmationAction.Add,
                ItemDescription = patientMedication.MedicationName,
                ItemId = patientMedication.UniqueId,
                ItemSelectable = true
            };

            // A new single-item list replaces any earlier confirmations rather than appending to
            // them.
            var confirmationMessages = new List<ConfirmationMessage>();
            confirmationMessages.Add(confirmationMessage);

            this.Session.GetContext<MobileContext>().ConfirmationMessages = confirmationMessages;

            // An unsuccessful engine result returns before the chart refresh and audit entry; the
            // log line records name, NDC and med id to identify the medication.
            if (!result.Succeeded)
            {
                Logger.Trace(String.Format("failed to add medication({0}:{1}:{2})", patientMedication.MedicationName, patientMedication.NDC_ID, patientMedication.MedIdFromPatientMedication));
                return result;
            }

            // get our clinical chart information for the mobile context
            ClinicalChartDataAccess chartAccess = new ClinicalChartDataAccess();
            // Reloads header and medications sections into the session chart so later Get and
            // GetByUniqueId calls see the new medication and its encounter.
            this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart = chartAccess.GetClinicalChart(this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart, ChartSection.Header | ChartSection.Medications);

            string lastName = string.Empty;
            {
                // The chart read here is the one just reloaded, so the audit name reflects current
                // data; it stays empty if chart or person is null.
                var chart = this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart;
                if (chart != null)
                {
                    if (chart.Person != null)
                        lastName = Formatter.ToFullName(chart.Person.LastName, chart.Person.FirstName, chart.Person.MiddleName);
                }
            }

            // The audit entry carries a data trail built from the mobile model with
            // OmitType.Mobile, along with patient id, medication id and display name.
            AuditLog.Context[this.Session.SessionId].ChartSummary.MedicationAdded(this.Session.GetContext<MobileContext>().PersonId, patientMedication.UniqueId, lastName, patientMedication.MedicationName, DataTrailHelper.ToDataTrail(patientMedication,OmitType.Mobile));

            return result;
        }

        /// <summary>
        ///     Updates a medication
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <returns>a result</returns>
        /// <remarks>The medication is received in the user timezone in mobile context- timezone of the clinic for
        ///          returning the current timezone abbreviation appends the time zone details from Service context.
        /// Provider Id is to recalculate sig based on provider in medication.</remarks>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Update(Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // Returned as constructed when the Update permission is missing.
            var result = new ClinicalChartResult();

            // Update is gated only by the Update permission; unlike Add, no encounter is resolved,
            // so the medication keeps the EncounterId the client sent.
            if (!this.Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Encounter, MedicationsPermissionPermPos))
            {
                Logger.Trace(String.Format("user ({0}) does not have permission to update medication ({1})", this.Session.User.UserId, patientMedication.UniqueId));
                return result;
            }

            // One transaction covers save, optional ineffective marking and the safety comparison.
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                // As in Add, marking ineffective overwrites the stop date with the server's
                // current date.
                if (patientMedication.MarkedAsIneffective)
                {
                    patientMedication.StopDate = DateTime.Today;
                }

                // Every update stores the note under a new NoteId; the safety comparison reads it
                // back by that id.
                if (patientMedication.Note != null)
                {
                    patientMedication.Note.NoteId = Guid.NewGuid();
                }
                // A custom sig present on the model is stored as a new sig record, and
                // CustomDosageId is moved to it.
                if (patientMedication.CustomSig != null)
                {
                    patientMedication.CustomSig.UniqueId = Guid.NewGuid();
                    patientMedication.CustomDosageId = patientMedication.CustomSig.UniqueId;
                }
                using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
                {
                    // The contract model is mapped after the id changes above so the engine
                    // receives them.
                    result = engine.Proxy.Update(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), smartTransactionId);

                    if (patientMedication.MarkedAsIneffective)
                    {
                        // Runs after the update in the same transaction, so both succeed or both
                        // are rolled back.
                        engine.Proxy.MarkAsIneffective(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), smartTransactionId);
                    }
                }

                // Compares the stored row with the sent values before commit; a mismatch that
                // throws rolls back the update.
                this.PerformPatientSafetyComparison(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), smartTransactionId);

                // Commit only after every step above returned normally.
                SmartTransactionManager.Commit(smartTransactionId);
            }
            catch (Exception)
            {
                // On failure nothing below runs, so no confirmation, chart refresh, audit or sig
                // event is produced.
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }

            //Creating confirmation messages 
            this.Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Medication;

            // Built before result.Succeeded is tested, so an unsuccessful update still leaves an
            // Update confirmation for GetSettings.
            ConfirmationMessage confirmationMessage = new ConfirmationMessage
            {
                ConfirmationAction = ConfirmationAction.Update,
                ItemDescription = patientMedication.MedicationName,
                ItemId = patientMedication.UniqueId,
                ItemSelectable = true
            };

            var confirmationMessages = new List<ConfirmationMessage>();
            confirmationMessages.Add(confirmationMessage);

            this.Session.GetContext<MobileContext>().ConfirmationMessages = confirmationMessages;

            //Creating confirmation messages 

            if (!result.Succeeded)
            {
                // Failure returns early without refreshing the chart or auditing.
                Logger.Trace(String.Format("failed to update medication({0})", patientMedication.UniqueId));
                return result;
            }

            // get our clinical chart information for the mobile context
            ClinicalChartDataAccess chartAccess = new ClinicalChartDataAccess();
            // Only the medications section is reloaded here, whereas Add and Renew also reload the
            // header.
            this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart = chartAccess.GetClinicalChart(this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart, ChartSection.Medications);

            string lastName = string.Empty;
            {
                var chart = this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart;
                if (chart != null)
                {
                    if (chart.Person != null)
                        lastName = Formatter.ToFullName(chart.Person.LastName, chart.Person.FirstName, chart.Person.MiddleName);
                }
            }

            // Every successful update is audited as a modification, including updates that stop
            // the medication.
            AuditLog.Context[this.Session.SessionId].ChartSummary.MedicationModified(this.Session.GetContext<MobileContext>().PersonId, patientMedication.UniqueId, lastName, patientMedication.MedicationName, DataTrailHelper.ToDataTrail(patientMedication,OmitType.Mobile));
            // DateTime.MinValue means no stop date; any real stop date also raises a
            // MedicationStopped sig event with the brand name and the date in short-date form.
            if (patientMedication.StopDate != DateTime.MinValue)
                SigEventClient.Context[this.Session.SessionId].ChartSummary.MedicationStopped(this.Session.GetContext<MobileContext>().PersonId, patientMedication.EncounterId, patientMedication.BrandName, patientMedication.StopDate.ToShortDateString());

            return result;
        }

        /// <summary>
        ///     Gets a medication to renew.
        /// </summary>
        /// <param name="patientMedication">The patient medication.</param>
        /// <returns>a patient medication model</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientMedicationMobile GetMedicationToRenew(Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // No permission check is made; the model is mapped up, passed to the engine and its
            // answer mapped back without saving anything.
            using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
            {
                var med = engine.Proxy.GetMedicationToRenew(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>())
                                        .MapDown<Contract.ClinicalChart.PatientMedication, PatientMedicationMobile>();

                return med;

            }
        }

        /// <summary>
        ///     Renews a patient medication
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <returns>a result</returns>
        /// <remarks>the medication is received in the user timezone in mobile context- timezone of the clinic for returning 
        ///           current timezone abbreviation appends the time zone details from Service context.</remarks>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Renew(Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // Returned as constructed when either permission is missing.
            var result = new ClinicalChartResult();

            // Renewal needs both Add and Update permissions; lacking either one refuses it.
            if (!this.Session.User.HasPermission(PermissionType.Add, PermissionTokenType.Encounter, MedicationsPermissionPermPos) ||
                !this.Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Encounter, MedicationsPermissionPermPos))
            {
                Logger.Trace(String.Format("user ({0}) does not have permission to renew medication ({1})", this.Session.User.UserId, patientMedication.UniqueId));
                return result;
            }

            // One transaction covers encounter lookup, renewal and the safety comparison.
            var smartTransactionId = SmartTransactionManager.Begin();

            // The copy is taken before CreateNewEncounter changes EncounterId, so
            // patientMedicationToRenew keeps the original encounter until the engine's output
            // replaces it.
            var patientMedicationToRenew = patientMedication.Copy<Contract.Mobile.ClinicalChart.PatientMedicationMobile>();

            try
            {
                // Points the medication at today's unlocked encounter, or throws and rolls back.
                this.CreateNewEncounter(ref patientMedication, smartTransactionId);

                // This initial value is overwritten by the out argument of the engine's Renew
                // below.
                var medToRenew = patientMedicationToRenew.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>();

                // Only the custom sig gets a new id here; unlike Add and Update, the note id is
                // not regenerated.
                if (patientMedication.CustomSig != null)
                {
                    patientMedication.CustomSig.UniqueId = Guid.NewGuid();
                    patientMedication.CustomDosageId = patientMedication.CustomSig.UniqueId;
                }

                using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
                {
                    // The renewal uses provider and location from MobileContext; the engine
                    // returns its result and, through medToRenew, the medication record it
                    // produced.
                    result = engine.Proxy.Renew(this.Session.GetContext<MobileContext>().ProviderId, this.Session.GetContext<MobileContext>().LocationId,
                                            patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), out medToRenew, false, smartTransactionId);
                    // The renewed medication is mapped to the mobile model and given encounter
                    // details from the session chart; a renewed encounter not in the chart leaves
                    // Enc null, which SetPatientMedicationMobileDetails accepts.
                    patientMedicationToRenew = medToRenew.MapDown<Contract.ClinicalChart.PatientMedication, Contract.Mobile.ClinicalChart.PatientMedicationMobile>(renewed =>
                                                                                                                                                                   {
                                                                                                                                                                       var chart = this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart;
                                                                                                                                                                       var Enc = chart.Encounters.Where(m => m.EncounterId == renewed.EncounterId).FirstOrDefault();
                                                                                                                                                                       // Passing true also loads dosage for the renewed
                                                                                                                                                                       // medication, whose data trail feeds the audit entry
                                                                                                                                                                       // below.
                                                                                                                                                                       this.SetPatientMedicationMobileDetails(renewed, Enc, true);
                                                                                                                                                                       return renewed;
                                                                                                                                                                   });
                }

                // The comparison uses the engine's renewed record, not the client's model, because
                // that is the row the renewal stored.
                this.PerformPatientSafetyComparison(medToRenew, smartTransactionId);

                // Commit follows only when renewal and safety check both returned normally.
                SmartTransactionManager.Commit(smartTransactionId);
            }
            catch (Exception)
            {
                // Rethrowing after rollback skips confirmation, chart refresh, audit and sig
                // event.
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }

            this.Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Medication;

            // The confirmation names the client's medication and its UniqueId, not the renewed
            // record's id.
            ConfirmationMessage confirmationMessage = new ConfirmationMessage
            {
                ConfirmationAction = ConfirmationAction.Renew,
                ItemDescription = patientMedication.MedicationName,
                ItemId = patientMedication.UniqueId,
                ItemSelectable = true
            };

            var confirmationMessages = new List<ConfirmationMessage>();
            confirmationMessages.Add(confirmationMessage);

            this.Session.GetContext<MobileContext>().ConfirmationMessages = confirmationMessages;

            // An unsuccessful renewal returns without logging, chart refresh or audit.
            if (!result.Succeeded)
            {
                return result;
            }

            // get our clinical chart information for the mobile context
            ClinicalChartDataAccess chartAccess = new ClinicalChartDataAccess();
            // Reloads header and medications so the renewed medication is in the session chart.
            this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart = chartAccess.GetClinicalChart(this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart, ChartSection.Header | ChartSection.Medications);

            string lastName = string.Empty;
            // Here the patient's name comes from the demographics engine rather than from the
            // session chart as in the other write methods.
            using (var engine = new InProcService<PatientDemographicsEngine, IPatientDemographicsEngine>())
            {
                var person = engine.Proxy.Get(this.Session.GetContext<MobileContext>().PersonId);
                lastName = Formatter.ToFullName(person.FirstName, person.LastName, person.MiddleName);
            }

            // The data trail is built from the renewed medication returned by the engine.
            DataTrail[] dataTrails = DataTrailHelper.ToDataTrail(patientMedicationToRenew, OmitType.Mobile);

            // Both entries use the renewed medication: its UniqueId and BrandName for the audit,
            // its EncounterId, MedicationName and RefillsLeft for the sig event.
            AuditLog.Context[this.Session.SessionId].ChartSummary.MedicationRenewed(this.Session.GetContext<MobileContext>().PersonId, patientMedicationToRenew.UniqueId, lastName, patientMedicationToRenew.BrandName, dataTrails);
            SigEventClient.Context[this.Session.SessionId].ChartSummary.MedicationRenewed(this.Session.GetContext<MobileContext>().PersonId, patientMedicationToRenew.EncounterId, patientMedicationToRenew.MedicationName, patientMedicationToRenew.RefillsLeft);

            return result;
        }

        /// <summary>
        ///     Retrieves a medication using a search result
        /// </summary>
        /// <param name="mmsr">a search result</param>
        /// <returns>a patient medication model</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientMedicationMobile GetMedicationFromSearchResult(SearchResultMobile mmsr)
        {
            // Stays null when the search result cannot be resolved to a master record.
            PatientMedicationMobile medication = null;
            MedicationMaster medicationMaster = null;

            // The mobile search result is mapped to the master search-result contract and resolved
            // to a MedicationMaster record; null skips every step below.
            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                medicationMaster = engine.Proxy.GetMedicationFromSearchResult(mmsr.MapUp<GalraNo.Contract.Mobile.MedicationMaster.SearchResultMobile, MedicationMasterSearchResult>());

            if (medicationMaster != null)
            {
                using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
                {
                    // The engine builds a patient medication from the master record; the lines
                    // after it then set context and display fields that the master record alone
                    // does not determine.
                    medication = engine.Proxy.GetPatientMedicationFromMedicationMaster(medicationMaster)
                                             .MapDown<Contract.ClinicalChart.PatientMedication, PatientMedicationMobile>();
                    // Provider, location and patient come from MobileContext and enterprise and
                    // practice from the user, so the new medication belongs to the current
                    // session.
                    medication.ProviderId = this.Session.GetContext<MobileContext>().ProviderId;
                    medication.LocationId = this.Session.GetContext<MobileContext>().LocationId;
                    medication.EnterpriseId = this.Session.User.EnterpriseId;
                    medication.PracticeId = this.Session.User.PracticeId;
                    medication.PersonId = this.Session.GetContext<MobileContext>().PersonId;
                    // Names come from the search result the user picked, and dosage and units from
                    // the master record.
                    medication.GenericName = mmsr.GenericMedName;
                    medication.MedicationName = mmsr.MedIdDesc;
                    medication.Dosage = medicationMaster.Dosage;
                    medication.DosageUnits = medicationMaster.Units;
                }

                // A search result tied to a provider order takes its sig, refills and quantity
                // from that order; otherwise, when the medication has a GCN sequence number, the
                // default dosage order is used.
                if (mmsr.ProviderOrderId != Guid.Empty)
                {
                    ProviderOrder providerOrder = null;

                    using (var dataAccess = new InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess>())
                    {
                        // A null order leaves the medication with only the fields set above.
                        providerOrder = dataAccess.Proxy.GetProviderOrderForId(mmsr.ProviderOrderId);
                    }

                    if (providerOrder != null)
                    {
                        using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                        {
                            // NOTE: used to compute RX quantity as sig quantity * number of days per sig duration
                            medication.StartDate = DateTime.Today;
                            DosingQuantityAndDuration dosingQuantityAndDuration = null;
                            // A provider order with a custom sig is calculated from that custom
                            // dosage order; otherwise its POEOStr dosage order is used.
                            if (providerOrder.CustomSigId != Guid.Empty)
                            {
                                var customDosageOrder = engine.Proxy.GetCustomDosageOrderForId(providerOrder.CustomSigId, Guid.Empty);
                                dosingQuantityAndDuration = engine.Proxy.CalculateDosingQuantityAndDurationFromCustomDosageOrder(customDosageOrder);
                            }
                            else
                            {
                                dosingQuantityAndDuration = engine.Proxy.CalculateDosingQuantityAndDurationFromDosageOrder(providerOrder.PoeostrId);
                            }
                            // When the engine could not calculate, Quantity, Duration and StopDate
                            // are left as mapped.
                            if (dosingQuantityAndDuration.IsCalculated)
                            {
                                medication.RXQuantity = dosingQuantityAndDuration.Quantity.ToString();
                                medication.Duration = dosingQuantityAndDuration.Duration;
                                // Duration counts the start day, so the stop date is start plus
                                // Duration minus one; a 10-day duration starting today ends nine
                                // days from today.
                                medication.StopDate = medication.StartDate.AddDays(medication.Duration - 1);
                            }
                        }

                        // These assignments run after the calculation, so RXQuantity ends up as
                        // the provider order's quantity while Duration and StopDate keep the
                        // calculated values.
                        medication.RXRefills = providerOrder.Refills.ToString();
                        medication.RXQuantity = providerOrder.Quantity;
                        medication.GenericIndicator = providerOrder.GenericOk;
                        medication.SigDescription = providerOrder.SigDescription;
                        medication.CustomDosageId = providerOrder.CustomSigId;
                        medication.POEOStrId = providerOrder.PoeostrId;
                    }
                }
                else if (medication.GCN_SeqNo > 0)
                {
                    DosageOrder dosageOrder = null;
                    using (var dataAccess = new InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess>())
                    {
                        // The default dosage order for the GCN supplies POEOStrId and the sig
                        // text; null leaves the medication without a sig.
                        dosageOrder = dataAccess.Proxy.GetDefaultOrder(medicationMaster.GcnSeqno);
                    }

                    if (dosageOrder != null)
                    {
                        // Stored first because the quantity calculation below reads it from the
                        // medication.
                        medication.POEOStrId = dosageOrder.PoeOstrId;

                        using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                        {
                            // The sig description is generated from the default dosage order by
                            // the engine.
                            medication.SigDescription = engine.Proxy.GetSigFromDosageOrder(dosageOrder);

                            // NOTE: used to compute RX quantity as sig quantity * number of days per sig duration
                            medication.StartDate = DateTime.Today;
                            // Start date is set to today just before, so StopDate below is counted
                            // from today.
                            DosingQuantityAndDuration dosingQuantityAndDuration =
                                engine.Proxy.CalculateDosingQuantityAndDurationFromDosageOrder(medication.POEOStrId);
                            if (dosingQuantityAndDuration.IsCalculated)
                            {
                                medication.RXQuantity = dosingQuantityAndDuration.Quantity.ToString();
                                medication.Duration = dosingQuantityAndDuration.Duration;
                                // Same inclusive rule: a 7-day duration gives a stop date six days
                                // after today.
                                medication.StopDate = medication.StartDate.AddDays(medication.Duration - 1);
                            }
                        }
                    }
                }
            }
            // Null when the search result did not resolve; otherwise the filled medication, not
            // yet saved.
            return medication;
        }

        /// <summary>
        ///     Performs prescription validation
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <returns>a list of validation errors</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<GalraNo.Contract.ClinicalChart.ValidationErrorMessage> PerformPrescriptionValidation(GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // get the validation preferences
            ValidationPreferences preferences = this.GetValidationPreferences(patientMedication);

            // return the errors
            return PerformValidation(patientMedication, preferences).ToArray();
        }

        /// <summary>
        ///     Performs prescription validation
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <returns>a list of validation errors</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<GalraNo.Contract.ClinicalChart.ValidationErrorMessage> PerformPrescriptionValidationForRenew(GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // get the validation preferences
            ValidationPreferences preferences = this.GetValidationPreferences(patientMedication);

            // perform validation 
            var validations = PerformValidation(patientMedication, preferences);

            // perform the validation
            var renewValidations = PerformValidationForRenew(patientMedication, preferences);

            // return the results
            return validations.Union(renewValidations).ToArray();
        }

        /// <summary>
        ///     Performs dosing validation
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <returns>a list of errors</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ValidationErrorMessage PerformDosingValidation(GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // declare our validation error result
            ValidationErrorMessage errorMessage = null;

            // get the patient id
            Guid patientPersonId = this.Session.GetContext<MobileContext>().PersonId;

            // make sure we have a patient id
            if (patientPersonId != Guid.Empty)
            {
                // create our dosing criteria and add properties
                DosingCriteria dosingCriteria = new DosingCriteria();

                // Age in days and years comes from demographics for the context patient, so the
                // dosing check uses current age rather than anything the client sent.
                using (var engine = new InProcService<PatientDemographicsEngine, IPatientDemographicsEngine>())
                {
                    // retrieve our patient age in years and days
                    var patient = engine.Proxy.Get(patientPersonId);
                    // Both age forms are passed on; the engine's dosing rules receive both.
                    dosingCriteria.PatientAgeInDays = patient.AgeInDays;
                    dosingCriteria.PatientAgeInYears = patient.AgeInYears;
                }

                // get our gcn sequence number
                dosingCriteria.GcnSeqNo = patientMedication.GCN_SeqNo;

                // get our preference for geriatric age in years
                dosingCriteria.GeriatricAgeInYears = PreferenceHelper.GetUniversalPreference<int>(65, UniversalPreferenceKey.DurManagementPatientAgeGeriatricMinInYears);

                // we don't like hard-coded values, but 18 has been in the DUR Template for the last 5 releases and it will be like this for a while longer until we decide to make it an user preference
                dosingCriteria.PediatricAgeInYears = 18;

                // this is required for patients who use select a med directly from a prescriber order,
                // then retrieve their patient medication from a previous provider order id
                dosingCriteria.PoeostrId = patientMedication.POEOStrId;

                // Provider-order and custom-sig ids let the engine check the dosage actually
                // chosen rather than only the GCN default.
                dosingCriteria.CustomSigId = patientMedication.CustomDosageId;

                // retrieve and string messages from the dosing validation
                string dosingValidationMessage = null;

                // The engine returns a message string; a null or empty one means no dosing
                // problem.
                using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                {
                    // The check is run for the provider in MobileContext; a non-empty message
                    // becomes one error with FieldType Dosage, and an empty patient id skips all
                    // of this and returns null.
                    dosingValidationMessage = engine.Proxy.ValidateDosing(this.Session.GetContext<MobileContext>().ProviderId, dosingCriteria);
                }

                // see if we have a message
                if (!String.IsNullOrEmpty(dosingValidationMessage) == true)
                    errorMessage = new ValidationErrorMessage() { Message = dosingValidationMessage, FieldType = ValidationErrorFieldType.Dosage };
            }

            // return our validation error
            return errorMessage;
        }

        /// <summary>
        ///     Determines if medication is a duplicate
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <param name="personId">the id of the patient</param>
        /// <returns>true if duplicate, false otherwise</returns>
        [OperationBehavior]
        public bool IsDuplicateMedication(Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication, Guid personId)
        {
            // The engine's answer is returned unchanged; the patient comes from the personId
            // argument, not from MobileContext.
            bool result = false;

            using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
            {
                // Duplicate detection is done by the engine against the given person's
                // medications.
                result = engine.Proxy.IsDuplicateMedication(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), personId);
            }

            return result;
        }

        /// <summary>
        ///     Stops a medication
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <param name="markAsIneffective">the stop as ineffective indicator</param>
        /// <returns>a result</returns>
        /// <remarks>the medication is received in the user timezone in mobile context- timezone of the clinic for
        ///          returning the current timezone abbreviation appends the time zone details from Service context</remarks>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult StopMedication(Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication, bool markAsIneffective)
        {
            // Returned with Succeeded set to false when the Update permission is missing.
            var result = new ClinicalChartResult();

            // Stopping is gated by the Update permission, as Update and MarkAsIneffective are.
            if (!this.Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Encounter, MedicationsPermissionPermPos))
            {
                Logger.Trace(String.Format("user ({0}) does not have permission to update medication ({1})", this.Session.User.UserId, patientMedication.UniqueId));
                result.Succeeded = false;
                return result;
            }

            // The stop is one engine call in its own transaction.
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
                {
                    // markAsIneffective is passed to the engine along with the medication; this
                    // method does not change the stop date itself.
                    result = engine.Proxy.StopMedication(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), markAsIneffective, smartTransactionId);
                    // Commit runs inside the using block, before the engine wrapper is disposed.
                    SmartTransactionManager.Commit(smartTransactionId);
                }
            }
            catch (Exception)
            {
                // Rollback and rethrow; Succeeded is set on the local result, which is discarded
                // by the rethrow.
                SmartTransactionManager.Rollback(smartTransactionId);
                result.Succeeded = false;
                throw;
            }

            //Creating confirmation messages 
            this.Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Medication;

            // A stop is confirmed with ConfirmationAction.Update, set before the success check
            // like the other writes.
            ConfirmationMessage confirmationMessage = new ConfirmationMessage
            {
                ConfirmationAction = ConfirmationAction.Update,
                ItemDescription = patientMedication.MedicationName,
                ItemId = patientMedication.UniqueId,
                ItemSelectable = true
            };

            var confirmationMessages = new List<ConfirmationMessage>();
            confirmationMessages.Add(confirmationMessage);

            this.Session.GetContext<MobileContext>().ConfirmationMessages = confirmationMessages;

            //Creating confirmation messages 

            if (!result.Succeeded)
            {
                // Failure returns without chart refresh, audit or sig event.
                Logger.Trace(String.Format("failed to stop medication({0})", patientMedication.UniqueId));
                return result;
            }

            // get our clinical chart information for the mobile context
            ClinicalChartDataAccess chartAccess = new ClinicalChartDataAccess();
            // Only the medications section is reloaded, as in Update.
            this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart = chartAccess.GetClinicalChart(this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart, ChartSection.Medications);

            string lastName = string.Empty;
            {
                var chart = this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart;
                if (chart != null)
                {
                    if (chart.Person != null)
                        lastName = Formatter.ToFullName(chart.Person.LastName, chart.Person.FirstName, chart.Person.MiddleName);
                }
            }

            // A stop is audited as a modification using the client's model for the data trail.
            AuditLog.Context[this.Session.SessionId].ChartSummary.MedicationModified(this.Session.GetContext<MobileContext>().PersonId, patientMedication.UniqueId, lastName, patientMedication.MedicationName, DataTrailHelper.ToDataTrail(patientMedication,OmitType.Mobile));
            // The sig event uses the client's StopDate; a model sent without a stop date
            // (MinValue) raises no MedicationStopped event.
            if (patientMedication.StopDate != DateTime.MinValue)
                SigEventClient.Context[this.Session.SessionId].ChartSummary.MedicationStopped(this.Session.GetContext<MobileContext>().PersonId, patientMedication.EncounterId, patientMedication.BrandName, patientMedication.StopDate.ToShortDateString());

            return result;
        }

        /// <summary>
        ///     Marks a medication as ineffective
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void MarkAsIneffective(Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // Returns silently without a permission; no result or exception tells the caller it
            // was refused.
            if (!this.Session.User.HasPermission(PermissionType.Update, PermissionTokenType.Encounter, MedicationsPermissionPermPos))
            {
                Logger.Trace(String.Format("user ({0}) does not have permission to update medication ({1})", this.Session.User.UserId, patientMedication.UniqueId));
                // Nothing is logged beyond the trace line, and no confirmation message is set by
                // this method at all.
                return;
            }

            // Own transaction around the one engine call.
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
                {
                    // Unlike Add and Update, this path does not set StopDate before marking; the
                    // engine receives the model as the client sent it.
                    engine.Proxy.MarkAsIneffective(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), smartTransactionId);
                    SmartTransactionManager.Commit(smartTransactionId);
                }
            }
            catch (Exception)
            {
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }
        }

        /// <summary>
        ///     Get medication information
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <returns>medication information</returns>
        /// <remarks>returns data in server timezone</remarks>
        [OperationBehavior(TransactionScopeRequired = false)]
        public GalraNo.Contract.Mobile.ClinicalChart.MedicationInformation GetMedicationInformation(GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // Starts empty; each section below fills its part, and parts that depend on the chart
            // stay at defaults when no chart is loaded.
            GalraNo.Contract.Mobile.ClinicalChart.MedicationInformation medicationInformation = new GalraNo.Contract.Mobile.ClinicalChart.MedicationInformation();

            var chart = this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart;

            if (chart != null)
            {
                // Weight comes from the chart's latest vital signs; with no chart or no vital
                // signs, weight and units keep their defaults.
                var vitalSign = chart.LatestVitalSigns;

                if (vitalSign != null)
                {
                    medicationInformation.PatientWeight = vitalSign.Weight;
                    medicationInformation.PatientWeightUnits = vitalSign.WeightUnits;
                }
            }

            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                // Any unit other than KiloGrams, including an unset default, is treated as pounds
                // by RecalculatePediatricDosing.
                bool isWeightInKg = medicationInformation.PatientWeightUnits == GalraNo.Contract.VitalSigns.WeightUnits.KiloGrams;

                // With no recorded weight the weight is 0, and GetDosingInformation then sends no
                // weight to the engine, giving age-based dosing only.
                medicationInformation.DosingInformation = this.RecalculatePediatricDosing(patientMedication.GCN_SeqNo, medicationInformation.PatientWeight, isWeightInKg);
                
                // Location, provider, sig unit and PRN reason lists are engine lookups independent
                // of the medication.
                medicationInformation.LocationList = engine.Proxy.GetLocationList();
                medicationInformation.ProviderList = engine.Proxy.GetProviderList();
                // The sig list uses the medication's own ProviderId, while GetSigList also passes
                // the context provider for the full list.
                medicationInformation.SigList = this.GetSigList(patientMedication.MedIdFromPatientMedication, patientMedication.GCN_SeqNo, patientMedication.ProviderId);
                medicationInformation.SigUnitList = engine.Proxy.GetSigUnitList();
                medicationInformation.PrnReasonList = engine.Proxy.GetPrnReasonList();
            }

            // Problems shown for selection are the chart's diagnoses; without a chart ProblemList
            // keeps its default.
            if (chart != null)
                medicationInformation.ProblemList = chart.Diagnosis;

            // Empty string when MobileContext has no patient.
            medicationInformation.LastNote = this.GetLastNote(patientMedication.UniqueId);

            using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
            {
                // Note types come from the patient-medication engine.
                medicationInformation.RxNoteTypes = engine.Proxy.GetRxNoteTypes();
            }

            using (var engine = new InProcService<PatientDemographicsEngine, IPatientDemographicsEngine>())
            {
                // The pediatric flag is taken from demographics for the context patient, not from
                // age values computed here.
                var patientInfo = engine.Proxy.Get(this.Session.GetContext<MobileContext>().PersonId);
                medicationInformation.IsPediatricPatient = patientInfo.IsPediatricPatient;
            }

            return medicationInformation;
        }

        /// <summary>
        ///     Adds a new note
        /// </summary>
        /// <param name="note">a note information</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void AddNote(GalraNo.Contract.ClinicalChart.RxNote note)
        {
            // No permission check is made before adding the note.
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
                {
                    // Commit runs inside the using block after the engine stores the note.
                    engine.Proxy.AddNote(note, smartTransactionId);
                    SmartTransactionManager.Commit(smartTransactionId);
                }
            }
            catch (Exception)
            {
                // Any failure rolls back and is rethrown to the caller.
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }
        }

        /// <summary>
        ///     Runs the drug utilization review
        /// </summary>
        /// <param name="durCriteria">a criteria</param>
        /// <returns>a collection of problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> RunDrugUtilizationReview(DURCriteria durCriteria)
        {
            // Stays null when MobileContext has no patient, which is also what the method then
            // returns.
            IEnumerable<DrugInteractionProblem> problemList = null;

            // copy our DUR criteria using the copy constructor
            DURCriteria updatedCriteria = new DURCriteria(durCriteria);

            // set our person id
            updatedCriteria.PersonId = this.Session.GetContext<MobileContext>().PersonId;

            // make sure we have a person id to continue
            if (updatedCriteria.PersonId != Guid.Empty)
            {
                // we have to retrieve the age for our DUR criteria 
                using (var engine = new InProcService<PatientDemographicsEngine, IPatientDemographicsEngine>())
                {
                    // The criteria copy gets the patient from MobileContext and ages from
                    // demographics, so values the client put in those fields are replaced and the
                    // caller's criteria object is left unchanged.
                    var patient = engine.Proxy.Get(updatedCriteria.PersonId);

                    // Age in days and years both feed the review engine's age-based checks.
                    updatedCriteria.PatientAgeInDays = patient.AgeInDays;
                    updatedCriteria.PatientAgeInYears = patient.AgeInYears;
                }

                // we have to call our engine passing the patient id and provider id only, the method doesn't return a result
                using (var engine = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
                {
                    // Set on every review from this service, whatever the client sent in that
                    // field.
                    updatedCriteria.DisableMeaningfulUse = true;
                    // The engine returns the list of interaction problems found for the completed
                    // criteria.
                    problemList = engine.Proxy.PerformDrugUtilizationReview(updatedCriteria);
                }
            }

            if (problemList != null)
            {
                // ToList forces the Select so each problem has its monograph text and title
                // blanked before being returned.
                problemList.Select(pl =>
                {
                    
                    // Empty strings replace the monograph fields in what is returned to the mobile
                    // client.
                    pl.MonographText = string.Empty;
                    pl.MonographTitle = string.Empty;
                    return pl;
                }).ToList();
            }
            
            

            // return our problem list accessing the data using our time zone context
            return problemList != null ? problemList.ToArray() : null;
        }

        /// <summary>
        ///     Creates a DUR cancel audit
        /// </summary>
        /// <param name="criteria">a DUR criteria</param>
        /// <param name="reasonText">a reason</param>
        /// <returns>an audit id</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Guid CreateDURCancelAudit(DURCriteria criteria, string reasonText)
        {
            // The cancel audit is written in its own transaction.
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var engine = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
                {
                    // The engine returns the new audit id; the commit happens before it is
                    // returned.
                    Guid auditId = engine.Proxy.CreateDURCancelAudit(criteria, reasonText, smartTransactionId);
                    SmartTransactionManager.Commit(smartTransactionId);
                    return auditId;
                }
            }
            catch (Exception)
            {
                // A failure rolls back and rethrows, so no audit id is returned.
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }
        }

        /// <summary>
        ///     Creates a DUR audit
        /// </summary>
        /// <param name="problemList">a collection of problems</param>
        /// <returns>a DUR audit information</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public DURAuditInformation CreateDURAudit(IEnumerable<DrugInteractionProblem> problemList)
        {
            // The DUR audit for the reviewed problems is stored in its own transaction.
            var smartTransactionId = SmartTransactionManager.Begin();

            try
            {
                using (var engine = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
                {
                    // The engine's audit information is returned only after commit succeeds.
                    var auditInformation = engine.Proxy.CreateDURAudit(problemList, smartTransactionId);
                    SmartTransactionManager.Commit(smartTransactionId);
                    return auditInformation;
                }
            }
            catch (Exception)
            {
                // Rolled back and rethrown on any failure.
                SmartTransactionManager.Rollback(smartTransactionId);
                throw;
            }
        }

        /// <summary>
        ///     Get a list of override logs
        /// </summary>
        /// <returns>a collection of overrides</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<string> GetAuditOverrideList()
        {
            // Null when MobileContext has no provider; otherwise the engine's list for that
            // provider.
            IEnumerable<string> auditOverrideList = null;

            // get our provider id
            Guid providerId = this.Session.GetContext<MobileContext>().ProviderId;

            // make sure the provider id is not empty
            if (providerId != Guid.Empty)
            {
                // create our drug utilization review engine
                using (var engine = new InProcService<DrugUtilizationReviewEngine, IDrugUtilizationReviewEngine>())
                {
                    // access our overrides
                    auditOverrideList = engine.Proxy.GetAuditOverrideList(providerId);
                }
            }

            // return the override reasons
            return auditOverrideList;
        }

        /// <summary>
        ///     Gets a patient default pharmacy
        /// </summary>
        /// <param name="personId">a person id</param>
        /// <returns>a collection of pharmacies</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<GalraNo.Contract.Pharmacies.Pharmacy> GetPatientDefaultPharmacies(Guid personId)
        {
            // Always non-null; stays empty when no usable default pharmacy is found.
            var result = new List<GalraNo.Contract.Pharmacies.Pharmacy>();

            // Guid.Empty marks "no pharmacy" for either slot.
            Guid pharmacyId1 = Guid.Empty, pharmacyId2 = Guid.Empty;
            using (var patientEngine = new InProcService<GalraNo.DataAccess.ClinicalChart.PatientDataAccess, GalraNo.DataAccess.ClinicalChart.IPatientGet>())
            {
                // The data-access Get returns a keyed collection; only its first entry's pharmacy
                // ids are read.
                var patients = patientEngine.Proxy.Get(personId, false);

                if (patients != null)
                {
                    // Both slots are read from the same first patient entry.
                    pharmacyId1 = patients.First().Value.PharmacyCode1Id;
                    pharmacyId2 = patients.First().Value.PharmacyCode2Id;
                }
            }

            // The eRx engine and pharmacy cache are consulted only when at least one slot is set.
            if (pharmacyId1 != Guid.Empty || pharmacyId2 != Guid.Empty)
            {
                using (var erxEngine = new InProcService<ErxEngine, IErxEngine>())
                {
                    // Each id is tested separately; one that is not a valid e-prescribing
                    // destination is reset to Guid.Empty so it is excluded below.
                    if (erxEngine.Proxy.IsValidDestination(pharmacyId1) == false)
                        pharmacyId1 = Guid.Empty;
                    if (erxEngine.Proxy.IsValidDestination(pharmacyId2) == false)
                        pharmacyId2 = Guid.Empty;

                    // Matching pharmacies are projected from the cached pharmacy list into the
                    // contract type, field by field.
                    result = (from pl in ListCache.Lists.Pharmacies.Where(pl => pl.PharmacyId == pharmacyId1 || pl.PharmacyId == pharmacyId2)
                              select new GalraNo.Contract.Pharmacies.Pharmacy()
                              {
                                  PharmacyId = pl.PharmacyId,
                                  Name = pl.Name,
                                  AddressLine1 = pl.AddressLine1,
                                  AddressLine2 = pl.AddressLine2,
                                  City = pl.City,
                                  State = pl.State,
                                  Zip = pl.Zip,
                                  PhoneNumber = pl.Phone,
                                  AlternatePhoneNumber = pl.AlternatePhone,
                                  AlternatePhoneNumberDescription = pl.AltPhoneDesc,
                                  Fax = pl.Fax,
                                  NcpdpId = pl.NcpdpId,
                                  ChiefPharmName = pl.ChiefPharmName
                              }).ToList();
                    // An empty result after validation is logged as "not valid for e-prescribing"
                    // to tell it apart from having no default at all.
                    if (result.Count() == 0)
                    {
                        Logger.Trace(string.Format("default pharmacies not valid for e-prescribing for person ({0})", personId));
                    }
                }
            }
            else
            {
                // Logged when the patient record held no default pharmacy in either slot.
                Logger.Trace(string.Format("no default pharmacy for person ({0})", personId));
            }

            // Returned as an array, empty rather than null when nothing qualified.
            return result.ToArray();
        }

        /// <summary>
        ///     Validates a medication
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <returns>a result</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public GalraNo.Contract.Erx.Result ValidateMedication(GalraNo.Contract.ClinicalChart.PatientMedication patientMedication)
        {
            // Validation is done without a destination, so only the medication and the context
            // provider are checked.
            using (var engine = new InProcService<ErxEngine, IErxEngine>())
            {
                // The engine's result is returned unchanged.
                return engine.Proxy.ValidToSend(patientMedication, null, this.Session.GetContext<MobileContext>().ProviderId);
            }
        }

        /// <summary>
        ///     Validates a medication
        /// </summary>
        /// <param name="patientMedication">a physical medication</param>
        /// <param name="destination">a pharmacy</param>
        /// <returns>a result</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public GalraNo.Contract.Erx.Result ValidateMedicationAndPharmacy(GalraNo.Contract.ClinicalChart.PatientMedication patientMedication, GalraNo.Contract.Pharmacies.Pharmacy destination)
        {
            // Same engine call as ValidateMedication but including the chosen pharmacy.
            using (var engine = new InProcService<ErxEngine, IErxEngine>())
            {
                // Provider comes from MobileContext, not from the medication.
                return engine.Proxy.ValidToSend(patientMedication, destination, this.Session.GetContext<MobileContext>().ProviderId);
            }
        }

        /// <summary>
        ///     Sends a medication to a pharmacy
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <param name="destination">a pharmacy to which it will be sent to</param>
        /// <returns>a result</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public GalraNo.Contract.Erx.Result SendToPharmacy(GalraNo.Contract.ClinicalChart.PatientMedication patientMedication, GalraNo.Contract.Pharmacies.Pharmacy destination)
        {
            // Sending requires the CreatePrescriptions permission at the medications position.
            if (!this.Session.User.HasPermission(PermissionType.CreatePrescriptions, PermissionTokenType.Encounter, MedicationsPermissionPermPos))
            {
                Logger.Trace(String.Format("user ({0}) does not have permission to send medication ({1})", this.Session.User.UserId, patientMedication.UniqueId));
                // A missing permission is reported as a failed Result carrying one error,
                // formatted from Resources.NO_PERMISSION with "eRx", instead of an exception.
                var errors = new List<string>() { String.Format(Resources.NO_PERMISSION, "eRx") };
                var result = new GalraNo.Contract.Erx.Result() { Succeeded = false, Errors = errors };
                return result;
            }

            // Name for the audit in "Last, First" form; empty when the chart or its person is
            // missing.
            string lastName = string.Empty;
            {
                var chart = this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart;
                if (chart != null)
                {
                    if (chart.Person != null)
                        lastName = String.Format("{0}, {1}", chart.Person.LastName, chart.Person.FirstName);
                }
            }

            // The data trail is built from the contract medication being sent.
            DataTrail[] dataTrails = DataTrailHelper.ToDataTrail(patientMedication, OmitType.Mobile);

            // The MedicationPrinted audit entry is written before the send, so it is recorded even
            // when the engine call fails or throws.
            AuditLog.Context[this.Session.SessionId].ChartSummary.MedicationPrinted(this.Session.GetContext<MobileContext>().PersonId, patientMedication.UniqueId, lastName, patientMedication.MedicationName, dataTrails);

            using (var engine = new InProcService<ErxEngine, IErxEngine>())
            {
                // The engine sends on behalf of the provider in MobileContext.
                var result = engine.Proxy.SendToPharmacy(patientMedication, destination, this.Session.GetContext<MobileContext>().ProviderId);
                // The SaveAndDefine confirmation is set whatever the send result was.
                this.Session.GetContext<MobileContext>().ConfirmationItemType = ConfirmationItemType.Medication;

                // Identifies the sent medication by its UniqueId and name for the next GetSettings
                // call.
                ConfirmationMessage confirmationMessage = new ConfirmationMessage
                {
                    ConfirmationAction = ConfirmationAction.SaveAndDefine,
                    ItemDescription = patientMedication.MedicationName,
                    ItemId = patientMedication.UniqueId,
                    ItemSelectable = true
                };

                // Replaces any earlier confirmation list with this single message.
                var confirmationMessages = new List<ConfirmationMessage>();
                confirmationMessages.Add(confirmationMessage);

                this.Session.GetContext<MobileContext>().ConfirmationMessages = confirmationMessages;

                // get our clinical chart information for the mobile context
                ClinicalChartDataAccess chartAccess = new ClinicalChartDataAccess();
                // Reloads header and medications so the session chart reflects the sent
                // prescription.
                this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart = chartAccess.GetClinicalChart(this.Session.GetContext<GalraNo.Contract.EHR.ClinicalContext>().Chart, ChartSection.Header | ChartSection.Medications);   

                // The engine's result is returned unchanged, including failures.
                return result;
            }
        }

        /// <summary>
        ///     Searches erxpharmacies
        /// </summary>
        /// <param name="filter">a filter</param>
        /// <returns>a search result</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PharmacySearchResult SearchERX(PharmacySearchCriteria filter)
        {
            using (var engine = new InProcService<PharmacyEngine, IPharmacyEngine>())
            {
                // The criteria are passed straight through with a fixed false flag.
                return engine.Proxy.SearchERX(filter, false);
            }
        }

        /// <summary>
        ///     Searches for medications
        /// </summary>
        /// <remarks>
        ///     this method assumes the user context is loaded
        /// </remarks>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SearchResultMobile> Search(FilterCriteria criteria)
        {
            // Names shorter than three characters are refused: "ab" logs a warning and returns
            // null, while "abc" reaches the engine.
            if (string.IsNullOrEmpty(criteria.MedicationName) || criteria.MedicationName.Length < 3)
            {
                Logger.Warning("unable to search for medication, medication name empty or less than 3 characters");
                return null;
            }

            using (var engine = new InProcService<StandardMedicationSearchEngine, IStandardMedicationSearchEngine>())
            {
                // The standard search engine is given the client's criteria unchanged.
                return engine.Proxy.Search(criteria);
            }
        }

        /// <summary>
        ///     Gets a collection of medication class types
        /// </summary>
        /// <returns>a collection of medication class types</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<MedicationClassType> GetMedicationClassTypes()
        {
            using (var engine = new InProcService<StandardMedicationSearchEngine, IStandardMedicationSearchEngine>())
            {
                // Engine list returned unchanged.
                return engine.Proxy.GetMedicationClassTypes();
            }
        }

        /// <summary>
        ///     Searches for all favorite medications
        /// </summary>
        /// <returns>a collection of medications</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SearchResultMobile> GetAllFavorites()
        {
            using (var engine = new InProcService<FavoriteMedicationSearchEngine, IFavoriteMedicationSearchEngine>())
            {
                // An empty filter asks the favorites search for every favorite of the context
                // provider.
                return engine.Proxy.SearchAllFavorites(String.Empty, this.Session.GetContext<MobileContext>().ProviderId);
            }
        }

        /// <summary>
        ///     Searches for medications belonging to the favorite list
        /// </summary>
        /// <param name="medicationName">a medication name</param>
        /// <returns>a collection of medications</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SearchResultMobile> SearchFavorites(string medicationName)
        {
            using (var engine = new InProcService<FavoriteMedicationSearchEngine, IFavoriteMedicationSearchEngine>())
            {
                // Same engine call as GetAllFavorites, filtered by the given medication name.
                return engine.Proxy.SearchAllFavorites(medicationName, this.Session.GetContext<MobileContext>().ProviderId);
            }
        }

        /// <summary>
        ///     Recalculate the pediatric dosing using a weight
        /// </summary>
        /// <param name="gcnSeqNo">a drug gcn sequence number</param>
        /// <param name="pediatricWeight">a patient weight</param>
        /// <param name="isWeightInKg">weight is in kg</param>
        /// <returns>a dosing information</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public string RecalculatePediatricDosing(int gcnSeqNo, double pediatricWeight, bool isWeightInKg)
        {
            // Taken as kilograms unless the flag says otherwise.
            double weightInKg = pediatricWeight;

            // convert weightInKg from lb to kilogram
            if (isWeightInKg == false)
            {
                // Pounds to kilograms by the exact factor 0.45359237: 44 lb gives about 19.96 kg.
                weightInKg = pediatricWeight * 0.45359237;
            }

            // call our underlying dosing method
            return this.GetDosingInformation(gcnSeqNo, weightInKg);
        }

        /// <summary>
        ///     Gets the custom sig headers
        /// </summary>
        /// <returns>a collection of headers</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public CustomDosageOrderSettings GetCustomDosageOrderSettings()
        {
            // Admin and route choices are fixed lists; only the quantity units come from the
            // engine.
            CustomDosageOrderSettings customSigSettings = new CustomDosageOrderSettings();
            // The admin verbs offered for a custom sig, in display order.
            string[] adminOptions = new string[] { "Apply", "Chew", "Infuse", "Inhale", "Inject", "Instill", "Place", "Spray", "Take", "Wash" };
            customSigSettings.AdminOptions = new List<string>(adminOptions);
            // The route names offered for a custom sig, in display order.
            string[] routeOptions = new string[] { "Buccal", "Combination", "Dental", "Epidural", "Topical", "Intra-arterial", 
                                    "Intracavernosal", "Intradermal", "Injection", "Implant", "Intramuscular", "Inhalation", "Intraocular", "Intraperitoneal", 
                                    "Irrigation", "Intravesical", "Intrathecal", "Intrauterine", "Intravenous", "Intra-articular", "Mucous Membrane", "Nasal", 
                                    "Ophthalmic", "Oral", "Otic", "Perfusion", "Rectal", "Subcutaneous", "Sublingual", "Transdermal", "Translingual", "Urethral", 
                                    "Vaginal","In Vitro", "Misc.(Non-Drug; Combo Route)", "Intrapleural", "Intratracheal", "Hemodialysis", "Subdermal", "Periodontal", "Percutaneous" };
            customSigSettings.RouteOptions = new List<string>(routeOptions);

            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                // Quantity choices reuse the same sig-unit list that GetMedicationInformation
                // returns.
                customSigSettings.QuantityOptions = engine.Proxy.GetSigUnitList();
            }

            return customSigSettings;
        }

        /// <summary>
        ///     Translates custom dosage order to sig as user cannot enter a sig while creating custom sig
        /// </summary>
        /// <returns>sig</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public SigFromCustomDosageOrderResult GetSigFromCustomDosageOrder(CustomDosageOrder customDosageOrder)
        {
            // The engine turns the custom dosage order into sig text and returns its result
            // unchanged.
            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                return engine.Proxy.GetSigFromCustomDosageOrder(customDosageOrder);
            }
        }

        /// <summary>
        ///     Recalculates quantity and duration from new sig by calculating the value of DosingQuantityAndDuration
        /// </summary>
        /// <param name="med">The med to get the default duration and quantity set</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientMedicationMobile RecalculateQuantityDurationStopDateFromNewSig(PatientMedicationMobile med)
        {
            // A medication prescribed elsewhere is returned untouched; no quantity or dates are
            // recalculated.
            if (med.IsPrescribedElse)
            {
                return med;
            }

            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                DosingQuantityAndDuration dosingQuantityAndDuration = null;
                // Sig sources are tried in order: the custom sig on the model, then the POEOStr
                // dosage order, then a stored custom dosage order by CustomDosageId.
                if(med.CustomSig != null)
                {
                    dosingQuantityAndDuration = engine.Proxy.CalculateDosingQuantityAndDurationFromCustomDosageOrder(med.CustomSig);
                }
                else if(med.POEOStrId > 0)
                {
                    // Only positive POEOStr ids are looked up.
                    dosingQuantityAndDuration = engine.Proxy.CalculateDosingQuantityAndDurationFromDosageOrder(med.POEOStrId);
                }
                else if(med.CustomDosageId != Guid.Empty)
                {
                    // A stored custom sig that cannot be found leaves dosingQuantityAndDuration
                    // null.
                    var customDoageOrder = engine.Proxy.GetCustomDosageOrderForId(med.CustomDosageId, Guid.Empty);
                    if (customDoageOrder != null)
                    {
                        dosingQuantityAndDuration = engine.Proxy.CalculateDosingQuantityAndDurationFromCustomDosageOrder(customDoageOrder);
                    }
                }

                // With no source or an uncalculated result, the medication is returned unchanged.
                if (dosingQuantityAndDuration != null && dosingQuantityAndDuration.IsCalculated)
                {
                    med.RXQuantity = dosingQuantityAndDuration.Quantity.ToString();
                    med.Duration = dosingQuantityAndDuration.Duration;
                    // Stop date is derived from the new duration, counting the start day: start
                    // plus Duration minus one.
                    med.StopDate = med.StartDate.AddDays(med.Duration - 1);
                }
            }

            return med;
        }

        /// <summary>
        ///     Recalculates quantity and duration from new stop date by calculating the value of DosingQuantityAndDuration
        /// </summary>
        /// <param name="med">The med to get the default duration and quantity set</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientMedicationMobile RecalculateQuantityDurationFromNewStopDate(PatientMedicationMobile med)
        {
            // Medications prescribed elsewhere are not recalculated.
            if (med.IsPrescribedElse)
            {
                return med;
            }

            // Both dates must be set; MinValue in either returns the medication unchanged.
            if (med.StopDate == DateTime.MinValue || med.StartDate == DateTime.MinValue)
            {
                return med;
            }

            // A stop date before the start date is left as entered, with no recalculation.
            if (med.StopDate < med.StartDate)
            {
                return med;
            }

            DateTime stopDate = med.StopDate;
            DateTime startDate = med.StartDate;

            // Duration counts both ends: same day gives 1, and a stop nine days after the start
            // gives 9 + 1 = 10.
            int duration = 1;
            if (stopDate > startDate)
            {
                duration = (stopDate - startDate).Days + 1;
            }

            // The dosing calculation takes a custom dosage order, so each sig source is turned
            // into one whose duration is the day count just computed.
            CustomDosageOrder customDosageOrder = null;
            if (med.CustomSig != null)
            {
                // Quantity and interval come from the model's custom sig; duration is replaced by
                // the new day count.
                customDosageOrder = new CustomDosageOrder()
                {
                    Quantity = med.CustomSig.Quantity,
                    Duration = duration.ToString(),
                    DurationUnit = CustomDosageOrderIntervalUnit.Day,
                    IntervalType = med.CustomSig.IntervalType,
                    Interval = med.CustomSig.Interval,
                    IntervalUnit = med.CustomSig.IntervalUnit
                };
            }
            else if (med.POEOStrId > 0)
            {
                // A POEOStr dosage order is first converted to a custom dosage order so its
                // quantity and interval can be reused.
                using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                {
                    var dosageOrder = engine.Proxy.GetCustomDosageOrderFromDosageOrder(med.POEOStrId);

                    // No convertible order leaves the medication unchanged.
                    if (dosageOrder == null)
                    {
                        return med;
                    }

                    // Built like the custom-sig case, with quantity and interval from the
                    // converted order.
                    customDosageOrder = new CustomDosageOrder()
                    {
                        Quantity = dosageOrder.Quantity,
                        Duration = duration.ToString(),
                        DurationUnit = CustomDosageOrderIntervalUnit.Day,
                        IntervalType = dosageOrder.IntervalType,
                        Interval = dosageOrder.Interval,
                        IntervalUnit = dosageOrder.IntervalUnit
                    };
                }
            }
            else if (med.CustomDosageId != Guid.Empty)
            {
                // A stored custom dosage order is used as loaded, including its own stored
                // duration.
                using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                {
                    customDosageOrder = engine.Proxy.GetCustomDosageOrderForId(med.CustomDosageId, Guid.Empty);

                    // A missing stored order returns the medication unchanged.
                    if (customDosageOrder == null)
                    {
                        return med;
                    }
                }
            }

            DosingQuantityAndDuration dosingQuantityAndDuration = null;
            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                // Quantity and duration are computed from the assembled custom dosage order.
                dosingQuantityAndDuration = engine.Proxy.CalculateDosingQuantityAndDurationFromCustomDosageOrder(customDosageOrder);
            }

            // Only quantity and duration are updated; the stop date the user entered is kept.
            if (dosingQuantityAndDuration != null && dosingQuantityAndDuration.IsCalculated)
            {
                med.RXQuantity = dosingQuantityAndDuration.Quantity.ToString();
                med.Duration = dosingQuantityAndDuration.Duration;
            }

            return med;
        }

        /// <summary>
        ///     Recalculates quantity and stop date from new duration by calculating the value of DosingQuantityAndDuration
        /// </summary>
        /// <param name="med">The med to get the default duration and quantity set</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientMedicationMobile RecalculateQuantityStopDateFromNewDuration(PatientMedicationMobile med)
        {
            // Medications prescribed elsewhere are returned as they are.
            if (med.IsPrescribedElse)
            {
                return med;
            }

            // A zero or negative duration is ignored.
            if (med.Duration <= 0)
            {
                return med;
            }

            // Without a start date no stop date can be derived, so nothing changes.
            if (med.StartDate == DateTime.MinValue)
            {
                return med;
            }

            // As in the stop-date variant, every sig source becomes a custom dosage order, here
            // carrying the duration the user entered.
            CustomDosageOrder customDosageOrder = null;
            if (med.CustomSig != null)
            {
                // Quantity and interval come from the custom sig; the duration in days is the
                // model's Duration.
                customDosageOrder = new CustomDosageOrder()
                {
                    Quantity = med.CustomSig.Quantity,
                    Duration = med.Duration.ToString(),
                    DurationUnit = CustomDosageOrderIntervalUnit.Day,
                    IntervalType = med.CustomSig.IntervalType,
                    Interval = med.CustomSig.Interval,
                    IntervalUnit = med.CustomSig.IntervalUnit
                };
            }
            else if (med.POEOStrId > 0)
            {
                // A POEOStr dosage order is converted so its quantity and interval can be reused.
                using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                {
                    var dosageOrder = engine.Proxy.GetCustomDosageOrderFromDosageOrder(med.POEOStrId);

                    // No convertible order means no recalculation.
                    if (dosageOrder == null)
                    {
                        return med;
                    }

                    // Same construction as the custom-sig case, using the converted order's
                    // quantity and interval.
                    customDosageOrder = new CustomDosageOrder()
                    {
                        Quantity = dosageOrder.Quantity,
                        Duration = med.Duration.ToString(),
                        DurationUnit = CustomDosageOrderIntervalUnit.Day,
                        IntervalType = dosageOrder.IntervalType,
                        Interval = dosageOrder.Interval,
                        IntervalUnit = dosageOrder.IntervalUnit
                    };
                }
            }
            else if (med.CustomDosageId != Guid.Empty)
            {
                // A stored custom dosage order is used as loaded.
                using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                {
                    customDosageOrder = engine.Proxy.GetCustomDosageOrderForId(med.CustomDosageId, Guid.Empty);

                    // Missing stored order returns the medication unchanged.
                    if (customDosageOrder == null)
                    {
                        return med;
                    }
                }
            }

            DosingQuantityAndDuration dosingQuantityAndDuration = null;
            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                // The engine computes quantity and duration from the assembled order.
                dosingQuantityAndDuration = engine.Proxy.CalculateDosingQuantityAndDurationFromCustomDosageOrder(customDosageOrder);
            }

            if (dosingQuantityAndDuration != null && dosingQuantityAndDuration.IsCalculated)
            {
                med.RXQuantity = dosingQuantityAndDuration.Quantity.ToString();
                // The stop date uses the engine's Duration, counting the start day: a calculated
                // duration of 5 ends four days after the start. med.Duration itself is not
                // overwritten here.
                med.StopDate = med.StartDate.AddDays(dosingQuantityAndDuration.Duration - 1);
            }

            return med;
        }

        /// <summary>
        ///     Gets the custom dosage order that belongs to a sig
        /// </summary>
        /// <param name="sig">The sig</param>
        /// <param name="gcnSeqNo">The GCN sequence no.</param>
        /// <returns>the custom dosage order</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public CustomDosageOrder GetCustomDosageOrderFromSig(Contract.Mobile.MedicationMaster.MobileSig sig, int gcnSeqNo)
        {
            // Null when neither lookup finds an order.
            CustomDosageOrder customDosageOrder = null;

            // A sig with a custom id is loaded as a custom dosage order; any other sig is treated
            // as a dosage order keyed by SigKey and converted.
            if (!sig.CustomSigId.Equals(Guid.Empty))
            {
                using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                {
                    // Looked up by the sig's custom id with Guid.Empty as second argument, as
                    // elsewhere in this class.
                    customDosageOrder = engine.Proxy.GetCustomDosageOrderForId(sig.CustomSigId, Guid.Empty);
                }
            }
            else
            {
                using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
                {
                    // SigKey is passed where the other conversion calls pass a POEOStr id.
                    customDosageOrder = engine.Proxy.GetCustomDosageOrderFromDosageOrder(sig.SigKey);
                }
            }

            if (customDosageOrder != null)
            {
                // The GCN number is stored as text, and provider and location come from
                // MobileContext.
                customDosageOrder.GcnSeqNo = gcnSeqNo.ToString();
                customDosageOrder.ProviderId = this.Session.GetContext<MobileContext>().ProviderId;
                customDosageOrder.LocationId = this.Session.GetContext<MobileContext>().LocationId;
            }

            return customDosageOrder;
        }

        #endregion IPatientMedicationManager

        #region helper methods

        /// <summary>
        ///     Sets the encounter, diagnosis, duration, read only and dosing details of a medication
        /// </summary>
        /// <param name="patientMedicationMobile">a patient medication model</param>
        /// <param name="encounter">the encounter of the medication</param>
        /// <param name="includeDosingDetail">a value indicating whether the dosage is loaded</param>
        private void SetPatientMedicationMobileDetails(PatientMedicationMobile patientMedicationMobile, GalraNo.Contract.ClinicalChart.PatientEncounter encounter, bool includeDosingDetail)
        {
            // Encounter time and time zone are filled only when an encounter was found.
            if (encounter != null)
            {
                patientMedicationMobile.EncounterDateTime = encounter.EncounterTimestamp;
                patientMedicationMobile.EncounterTimeZone = encounter.EncounterTimestampTimeZone;
            }

            // Description is looked up in the cached diagnosis list by matching ICD9CodeId to the
            // medication's DiagnosisCode.
            var diagnosisCode = ListCache.Lists.DiagnosisCodes.Where(d => d.ICD9CodeId == patientMedicationMobile.DiagnosisCode).FirstOrDefault();

            if (diagnosisCode != null)
            {
                patientMedicationMobile.DiagnosisDescription = diagnosisCode.Description;
            }

            // DiagnosisDescription is never left null, so the client always receives a string.
            if (patientMedicationMobile.DiagnosisDescription == null)
            {
                patientMedicationMobile.DiagnosisDescription = string.Empty;
            }

            // Inclusive day count from date parts only: a start and stop on the same day give 1,
            // and no stop date gives 0.
            patientMedicationMobile.Duration = patientMedicationMobile.StopDate != DateTime.MinValue
                ? (patientMedicationMobile.StopDate.Date - patientMedicationMobile.StartDate.Date).Days + 1
                : 0;

            // Read-only rules are checked in order and the first match wins: another practice's
            // medication, a locked encounter, a stop date today or earlier, or a last audit type
            // of "E", "P" or "F".
            bool isReadOnly = false;
            if (patientMedicationMobile.PracticeId != this.Session.User.PracticeId)
            {
                isReadOnly = true;
            }
            else if (encounter != null && encounter.LockedIndicator)
            {
                isReadOnly = true;
            }
            else if (patientMedicationMobile.StopDate != DateTime.MinValue && DateTime.Today >= patientMedicationMobile.StopDate)
            {
                // A stop date of today already makes the medication read-only, because the test is
                // today greater than or equal to the stop date.
                isReadOnly = true;
            }
            else if (patientMedicationMobile.LastAuditType == "E" || patientMedicationMobile.LastAuditType == "P" || patientMedicationMobile.LastAuditType == "F")
            {
                isReadOnly = true;
            }

            patientMedicationMobile.IsReadOnly = isReadOnly;

            // Dosage comes from the first source found: the POEOStr dosage order, then the custom
            // dosage order, then the GCN's default order; each found source returns at once.
            if (includeDosingDetail)
            {
                using (var dataAccess = new InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess>())
                {
                    if (patientMedicationMobile.POEOStrId > 0)
                    {
                        // Only positive POEOStr ids are looked up; a missing order falls through
                        // to the next source.
                        var dosageOrder = dataAccess.Proxy.GetDosageOrderFromPoeostrid(patientMedicationMobile.POEOStrId);
                        if (dosageOrder != null)
                        {
                            patientMedicationMobile.Dosage = dosageOrder.DosageLow;
                            patientMedicationMobile.DosageUnits = dosageOrder.DosageUnitLow;
                            return;
                        }
                    }

                    if (patientMedicationMobile.CustomDosageId != Guid.Empty)
                    {
                        // A missing custom dosage order falls through to the GCN default.
                        var customDosageOrder = dataAccess.Proxy.GetCustomDosageOrder(patientMedicationMobile.CustomDosageId, Guid.Empty);
                        if (customDosageOrder != null)
                        {
                            patientMedicationMobile.Dosage = customDosageOrder.DosageLow;
                            patientMedicationMobile.DosageUnits = customDosageOrder.DosageUnitLow;
                            return;
                        }
                    }

                    // The last source; if it is also missing, Dosage and DosageUnits keep their
                    // mapped values.
                    var defaultOrder = dataAccess.Proxy.GetDefaultOrder(patientMedicationMobile.GCN_SeqNo);
                    if (defaultOrder != null)
                    {
                        patientMedicationMobile.Dosage = defaultOrder.DosageLow;
                        patientMedicationMobile.DosageUnits = defaultOrder.DosageUnitLow;
                    }
                }
            }
        }

        /// <summary>
        ///     Calculates the dosing information.
        ///     NOTE: processes the PRN differently than without pediatric weight since now we can sum up the weight dosages
        /// </summary>
        /// <param name="gcnSeqNo">The GCN sequence no.</param>
        /// <param name="pediatricWeight">The pediatric weight.</param>
        /// <returns>the dosing information based on the pediatric weight</returns>
        private string GetDosingInformation(int gcnSeqNo, double pediatricWeight)
        {
            // Same geriatric and pediatric thresholds as PerformDosingValidation, with 65 as the
            // default when the preference is unset.
            DosingCriteria dosingCriteria = new DosingCriteria();
            dosingCriteria.GeriatricAgeInYears = PreferenceHelper.GetUniversalPreference<int>(65, UniversalPreferenceKey.DurManagementPatientAgeGeriatricMinInYears);

            // we don't like hard-coded values, but 18 has been in the DUR Template for the last 5 releases and it will be like this for a while longer until we decide to make it an usee preferences
            dosingCriteria.PediatricAgeInYears = 18;

            using (var engine = new InProcService<PatientDemographicsEngine, IPatientDemographicsEngine>())
            {
                // Ages come from demographics for the MobileContext patient.
                var patient = engine.Proxy.Get(this.Session.GetContext<MobileContext>().PersonId);
                dosingCriteria.PatientAgeInDays = patient.AgeInDays;
                dosingCriteria.PatientAgeInYears = patient.AgeInYears;

                // A weight of 0 or less is not passed, so the engine receives no weight and gives
                // dosing information without it.
                if (pediatricWeight > 0)
                {
                    dosingCriteria.PatientWeightInKg = pediatricWeight;
                }
            }

            // set our gcn sequence number
            dosingCriteria.GcnSeqNo = gcnSeqNo;

            // declare our result
            string dosingInformation = string.Empty;

            // process dosing information
            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                // The engine's text is returned as-is; string.Empty stays only if the call returns
                // it.
                dosingInformation = engine.Proxy.GetDosingInformation(dosingCriteria);
            }

            return dosingInformation;
        }

        /// <summary>
        ///     Gets the sig list.
        /// </summary>
        /// <param name="medId">The medication id.</param>
        /// <param name="gcnSeqNo">The GCN sequence no.</param>
        /// <param name="providerId">The provider id.</param>
        /// <returns>the collection of sigs</returns>
        private IEnumerable<MobileSig> GetSigList(int medId, int gcnSeqNo, Guid providerId)
        {
            var sigs = new List<MobileSig>();
            // The practice preference chooses between the simple and the full sig list;
            // SingleOrDefault expects at most one preference group per practice.
            bool simpleSigList = PreferenceCache.Groups.Practice.SingleOrDefault(p => p.PracticeId == this.Session.User.PracticeId).Preference<bool>(PracticePreferenceKey.MedicationsUseSimpleSigs);

            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                IEnumerable<GalraNo.Contract.MedicationMaster.Sig> userSigs;
                // The simple list is keyed by medication id; the full list by GCN, the
                // medication's provider and the context provider.
                if (simpleSigList == true)
                {
                    userSigs = engine.Proxy.GetSimpleSigList(medId, providerId);
                }
                else
                {
                    userSigs = engine.Proxy.GetFullSigList(gcnSeqNo, providerId, this.Session.GetContext<MobileContext>().ProviderId);
                }

                // Ids are list positions assigned afresh on each call, 0, 1, 2 and so on, so they
                // only identify a sig within the list just returned.
                int counter = 0;
                foreach (var sig in userSigs)
                {
                    var mobileSig = sig.MapDown<GalraNo.Contract.MedicationMaster.Sig, MobileSig>();
                    mobileSig.Id = counter++;
                    sigs.Add(mobileSig);
                }
            }

            return sigs;
        }

        /// <summary>
        ///     Gets the last prescription note.
        /// </summary>
        /// <param name="uniqueId">The unique id.</param>
        /// <returns>the last prescription note</returns>
        private string GetLastNote( Guid uniqueId)
        {
            // create our default note value
            string note = string.Empty;

            // make sure the patient id is not empty
            if (this.Session.GetContext<MobileContext>().PersonId != Guid.Empty)
            {
                // With an empty patient id in MobileContext no lookup is made and the empty
                // default is returned.
                using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
                {
                    // The engine finds the last note by medication id and patient.
                    note = engine.Proxy.GetLastNote(uniqueId, this.Session.GetContext<MobileContext>().PersonId);
                }
            }

            return note;
        }

        /// <summary>
        ///     Executes the engine validation.
        /// </summary>
        /// <param name="patientMedication">The patient medication.</param>
        /// <param name="prefs">The preferences.</param>
        /// <returns>a collection of validation errors</returns>
        private static IEnumerable<ValidationErrorMessage> PerformValidation(GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication, ValidationPreferences prefs)
        {
            // Returns whatever the engine produces for the mapped medication and preferences.
            IEnumerable<ValidationErrorMessage> messages = null;

            using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
            {
                // Validation runs on the contract model, using the preferences assembled by
                // GetValidationPreferences.
                messages = engine.Proxy.ValidatePrescription(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), prefs);
            }

            return messages;
        }

        /// <summary>
        /// Renewal-specific checks; PerformPrescriptionValidationForRenew merges their messages
        /// with the standard ones through Union, which drops duplicates by equality.
        /// </summary>
        private static IEnumerable<ValidationErrorMessage> PerformValidationForRenew(GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication, ValidationPreferences prefs)
        {
            IEnumerable<ValidationErrorMessage> messages = null;

            using (var engine = new InProcService<PatientMedicationEngine, IPatientMedicationEngine>())
            {
                // Same inputs as PerformValidation but the engine's renew rules.
                messages = engine.Proxy.ValidatePrescriptionForRenew(patientMedication.MapUp<Contract.Mobile.ClinicalChart.PatientMedicationMobile, Contract.ClinicalChart.PatientMedication>(), prefs);
            }

            return messages;
        }

        /// <summary>
        ///     Gets the validation preferences.
        /// </summary>
        /// <param name="patientMedication">The patient medication.</param>
        /// <returns>the validation preferences</returns>
        private ValidationPreferences GetValidationPreferences(GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication)
        {
            // create our validation preference object
            ValidationPreferences preferences = new ValidationPreferences();

            // populate the validation preferences!
            preferences.AllowNonNumericQuantity = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.MedicationsAllowNonNumericRxQuantity);
            // Universal preferences default to false when unset.
            preferences.CheckDeaRefillLimit = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.MedicationsCheckDeaRefillLimit);
            // The per-user DEA override is read at enterprise, practice and user scope.
            preferences.DeaRefillLimitUserOverride = PreferenceHelper.GetUserPreference<bool>(false, USER_PREF_MED_DUR_DEA_CHECK, this.Session.User.EnterpriseId, this.Session.User.PracticeId, this.Session.User.UserId);

            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                // The DEA id depends on the medication's med id and GCN, so validation preferences
                // are computed per medication, not once per session.
                preferences.DeaId = engine.Proxy.GetDeaId(patientMedication.MedIdFromPatientMedication, patientMedication.GCN_SeqNo);
            }

            // Same OperationAllowed ids as GetSettings, so client markers and server validation
            // agree.
            preferences.DiagnosisRequired = this.Session.User.OperationAllowed(SEC_PREF_MEDICATION_PROBLEM_REQUIRED);
            preferences.SigRequired = this.Session.User.OperationAllowed(SEC_PREF_MEDICATION_SIG_REQUIRED);
            preferences.StopDateRequired = this.Session.User.OperationAllowed(SEC_PREF_MEDICATION_STOP_DATE_REQUUIRED);

            // return our validation preferences
            return preferences;
        }

        /// <summary>
        ///     Creates a new encounter unless one exists that is not locked
        /// </summary>
        /// <param name="patientMedication">a patient medication model</param>
        /// <param name="transactionId">the id of the logical unit of work to which this operation belongs</param>
        private void CreateNewEncounter(ref GalraNo.Contract.Mobile.ClinicalChart.PatientMedicationMobile patientMedication, Guid transactionId)
        {
            // Used by Add and Renew before saving; it may only set EncounterId or throw.
            using (var engine = new InProcService<PatientHistoryEngine, IPatientHistoryEngine>())
            {
                // Today's unlocked encounter is requested for the context patient, provider and
                // location, inside the caller's transaction.
                var patientEncounter = engine.Proxy.GetUnlockedEncounterForToday(this.Session.GetContext<MobileContext>().PersonId,
                                                                                            this.Session.GetContext<MobileContext>().ProviderId, this.Session.GetContext<MobileContext>().LocationId, true, transactionId);

                // The medication is attached to whatever encounter the engine returns.
                if (patientEncounter != null)
                {
                    patientMedication.EncounterId = patientEncounter.EncounterId;
                }
                else
                {
                    // With no encounter the exception ends the caller's try block, so the caller
                    // rolls back.
                    throw new Exception("unable to obtain a valid encounter for today");
                }
            }
        }

        /// <summary>
        /// Reads the stored medication inside the caller's open transaction and compares it with
        /// the values that were sent; PatientSafetyCheck.Check decides on a mismatch.
        /// </summary>
        private void PerformPatientSafetyComparison(Contract.ClinicalChart.PatientMedication cachedMedication, Guid smartTransactionId)
        {
            //fetch the actual DB value of medication and compare it with cached medication
            var DBMedication = default(GalraNo.Contract.ClinicalChart.PatientMedication);

            #region Get DataAccesService

            using (var dataAccess = new InProcService<PatientMedicationDataAccess, IPatientMedicationGet>())
            {
                // The stored row is read by the sent medication's UniqueId within the same
                // transaction, so uncommitted writes are visible.
                DBMedication = dataAccess.Proxy.GetByUniqueId(cachedMedication.UniqueId, smartTransactionId);
                if (cachedMedication.Note != null)
                {
                    // The note is read by the NoteId assigned before the save and attached to the
                    // stored copy so both sides include it.
                    var notes = dataAccess.Proxy.GetNoteByUniqueId(cachedMedication.Note.NoteId, smartTransactionId);
                    DBMedication.Note = notes;
                }
            }

            using (var engine = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                // A custom sig is read back by the id assigned before the save; if it is not
                // found, the stored copy keeps the CustomSig it was loaded with.
                if (cachedMedication.CustomSig != null)
                {
                    var customsig = engine.Proxy.GetCustomDosageOrderForId(cachedMedication.CustomSig.UniqueId, smartTransactionId);
                    if (customsig != null)
                    {
                        DBMedication.CustomSig = customsig;
                    }
                }
            }
            #endregion

            //perform patient safey comparison
            PatientSafetyCheck.Check(cachedMedication, DBMedication);
        }

        /// <summary>
        /// Throws PatientSafetyException when a medication with this id can still be read in the
        /// given transaction, and returns quietly when the lookup yields null.
        /// </summary>
        private void PerformPatientSafetyDeleteCheck(Guid patientMedicationId, Guid smartTransactionid)
        {
            #region Get DataAccesService

            using (var dataAccess = new InProcService<PatientMedicationDataAccess, IPatientMedicationGet>())
            {
                // Lookup runs in the caller's transaction.
                var DBMedication = dataAccess.Proxy.GetByUniqueId(patientMedicationId, smartTransactionid);

                if (DBMedication != null)
                {
                    // The message names the medication id that was still found.
                    throw new PatientSafetyException("Delete operation failed for patient medication id '" + patientMedicationId.ToString() + "'");
                }
            }
            #endregion
        }
        #endregion helper methods

    }
}
