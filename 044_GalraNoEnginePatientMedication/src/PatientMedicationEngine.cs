/*
 * Serves a patient's medication list from the session's clinical chart and writes prescription
 * changes through data-access services. The reads (Get, GetActiveCount, IsDuplicateMedication)
 * filter the chart held in the session's ClinicalContext. Get and GetActiveCount also limit it to
 * the session practice unless the chart is an enterprise chart. Add, Renew and Update first save
 * any custom sig to the medication master to get a dosage id, then hand the medication to the
 * patient-medication data access. They store an attached note only after that call reports
 * success. The validation methods return lists of ValidationErrorMessage built from resource
 * strings instead of throwing, and StopMedication can also record the drug as an
 * ineffective-medication allergy.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.MedicationMaster;
using GalraNo.Data;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.DataAccess.MedicationMaster;
using GalraNo.iFX.Contract;
using GalraNo.iFX.Server.Core;
using GalraNo.Contract.Factory.ClinicalChart;
using GalraNo.iFX.Cache;
using GalraNo.Contract.EHR;
using GalraNo.Core;
using GalraNo.iFX.Core;

namespace GalraNo.Engine.PatientMedication
{
    /// <summary>
    /// Every data-access call below opens its own InProcService wrapper inside a using block, so no
    /// proxy is held by the engine between calls.
    /// </summary>
    [InProcServiceBehavior]
    public class PatientMedicationEngine : InProcServiceBase, IPatientMedicationEngine
    {
        /// <summary>
        /// Returns the chart medications visible to the session practice, or all of them when the
        /// chart is an enterprise chart. When the universal preference for
        /// current-or-most-recently-stopped medications is on, medications are grouped by
        /// RenewParentId, so a prescription and its renewals form one group, and each group is cut
        /// down by selectFromGroup.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Contract.ClinicalChart.PatientMedication> Get(Guid personId)
        {
            IEnumerable<Contract.ClinicalChart.PatientMedication> result = null;
            ClinicalChart chart = Session.GetContext<ClinicalContext>().Chart;
            // The preference defaults to false, so without a stored value the full list in the
            // else branch is returned.
            bool label = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.MedShowCurrentOrMostRecentlyStoppedMedicationsOnly);
            if (label)
            {
                // Picks from one renewal group in three tiers: every entry started by today with
                // no stop date; failing that, every entry with a stop date after today; failing
                // that, the single entry with the latest stop date. For example, a group whose
                // entries stopped two days ago and ten days ago yields only the one stopped two
                // days ago.
                Func<IGrouping<Guid, Contract.ClinicalChart.PatientMedication>, IEnumerable<Contract.ClinicalChart.PatientMedication>> selectFromGroup = g =>
                {
                    IEnumerable<Contract.ClinicalChart.PatientMedication> selected = from g1 in g
                                                                                    where (g1.StartDate <= DateTime.Today && g1.StopDate == DateTime.MinValue) //this one has no stop date and is current
                                                                                    select g1;
                    if (selected.Count() == 0)
                    {
                        selected = from g2 in g
                                   where (g2.StopDate > DateTime.Today) //has future stop date
                                   select g2;
                        if (selected.Count() == 0)
                        {
                            // Open-ended entries that start after today also pass this test, since
                            // DateTime.MinValue is earlier than today, but they sort last. Equal
                            // stop dates are ordered by higher OrgRefills first, and Take(1) keeps
                            // at most one entry.
                            selected = (from g2 in g
                                        where (DateTime.Today >= g2.StopDate) //has stop date in past
                                        orderby g2.StopDate descending, g2.OrgRefills descending // most recent stop date first, then by orgrefills to find 0
                                        select g2).Take(1);
                        }
                    }
                    return selected;
                };

                // The query is deferred, so the filtering and grouping run when the caller
                // enumerates the result. Each group holds at least one medication, so
                // selectFromGroup never sees an empty group.
                var medications = (from m in chart.Medications
                                   where (Session.PracticeId == m.PracticeId || chart.EnterpriseChart)
                                   group m by m.RenewParentId into g
                                   select g).SelectMany(selectFromGroup);

                result = medications.Select(m => m);
            }
            else
            {
                // Without the preference, every practice-visible medication is returned, including
                // stopped and future-dated ones.
                var medications = from m in chart.Medications
                                  where (Session.PracticeId == m.PracticeId || chart.EnterpriseChart)
                                  select m;

                result = medications;
            }
            return result;
        }

        /// <summary>
        /// Counts medications that started on or before today and have either no stop date or a
        /// stop date after today's midnight. A medication stopping tomorrow is counted, while one
        /// whose StopDate is exactly today's date is not.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public int GetActiveCount(Guid personId)
        {
            IEnumerable<Contract.ClinicalChart.PatientMedication> meds = null;

            ClinicalChart chart = null;
            
            chart = Session.GetContext<ClinicalContext>().Chart;

            var medications = from m in chart.Medications
                              join enc in chart.Encounters on m.EncounterId equals enc.EncounterId into temp
                              from e in temp.DefaultIfEmpty()

                              where (Session.PracticeId == m.PracticeId || chart.EnterpriseChart)
                               && m.StartDate <= DateTime.Today //Removses future renewals                              
                               && ((m.StopDate == DateTime.MinValue || m.StopDate > DateTime.Today))
                              select m;

            meds = (medications.Select(m => m));
            return meds.Count();
        }

        /// <summary>
        /// Rejects a medication with an empty UniqueId or a missing NDC_ID by returning Succeeded =
        /// false with one resource message. Otherwise it stores the medication as a new
        /// prescription that is the root of its own renewal chain.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Add(Contract.ClinicalChart.PatientMedication patientMedication, bool canCreateEncounter, Guid transactionId)
        {
            ClinicalChartResult result = new ClinicalChartResult();
            result.Succeeded = true;
            List<string> addErrors = new List<string>();
            using ( InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess> medDADisposable
                = new InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess>())
            {
                // The UniqueId must be set before anything else, because it is copied into
                // RenewParentId and later into the note's MedicationId.
                if (patientMedication.UniqueId == Guid.Empty)
                {
                    result.Succeeded = false;
                    addErrors.Add(Resources.ADD_ERR_UNIQUE_ID_NOT_SET);
                    result.Errors = addErrors;
                    return result;
                }

                // Assign its own ID as the renew parent ID
                // Since this is a new Rx
                patientMedication.RenewParentId = patientMedication.UniqueId;
                // Records the session product that created the prescription, as its string form.
                patientMedication.SourceProductId = Session.ProductId.ToString();
                if (patientMedication.CustomSig != null)
                {
                    using (InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess> mmDADisposable
                        = new InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess>())
                    {
                        try
                        {
                            // On success, the returned id links the medication to the saved custom
                            // dosage order. If the call throws, CustomDosageId keeps whatever
                            // value it already had and the add goes on.
                            patientMedication.CustomDosageId = mmDADisposable.Proxy.SaveCustomDosageOrder(patientMedication.CustomSig, transactionId);
                        }
                        catch (Exception)
                        {
                            // Swallow exception because this should not get logged as an error in NCC
                        }
                    }
                }

                // check if ndcid is valid
                if (String.IsNullOrEmpty(patientMedication.NDC_ID))
                {
                    result.Succeeded = false;
                    addErrors.Add(Resources.ADD_ERR_INVALID_NDC_ID);
                    result.Errors = addErrors;
                    return result;
                }

                // The returned flag decides only whether the note is stored; result.Succeeded was
                // already set to true above.
                bool patientMedUpdated = medDADisposable.Proxy.Add(patientMedication, canCreateEncounter, Session.UserId.ToString(), transactionId);

                if (patientMedUpdated && patientMedication.Note != null)
                {
                    // Links the note to the medication just added, before it is written.
                    patientMedication.Note.MedicationId = patientMedication.UniqueId;
                    medDADisposable.Proxy.AddNote(patientMedication.Note, transactionId);
                }                
                return result;
            }
        }

        /// <summary>
        /// Given an existing medication, this will give a copy of the medication that represents a medication to be renewed.
        /// </summary>
        /// <param name="patientMedication">The medication</param>
        /// <returns>Renewed medication</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Contract.ClinicalChart.PatientMedication GetMedicationToRenew(Contract.ClinicalChart.PatientMedication patientMedication)
        {
            // The copy's duration is kept in whole calendar days, counted inclusively with the
            // time of day removed, and moved to start today. For example, a medication running
            // from day 1 to day 10 gives days = 10, so the renewal stops today plus 9 days. An
            // open-ended medication gives 0 and keeps StopDate at MinValue.
            Contract.ClinicalChart.PatientMedication clonedMemdication = new Contract.ClinicalChart.PatientMedication(patientMedication);
            int days = (clonedMemdication.StopDate != DateTime.MinValue)
                ? (new DateTime(clonedMemdication.StopDate.Year, clonedMemdication.StopDate.Month, clonedMemdication.StopDate.Day)
                    - new DateTime(clonedMemdication.StartDate.Year, clonedMemdication.StartDate.Month, clonedMemdication.StartDate.Day)).Days + 1
                    : 0;
            clonedMemdication.StartDate = DateTime.Today;
            // When the old StopDate precedes its StartDate, days is zero or negative, and the copy
            // keeps the old StopDate unchanged.
            if (days > 0)
            {
                clonedMemdication.StopDate = clonedMemdication.StartDate.AddDays(days - 1);
            }
            return clonedMemdication;
        }

        /// <summary>
        /// Uses an existing medication and modifies it to become a new medication. The end result is a renewal of the medication.
        /// </summary>
        /// <param name="providerId">Provider ID renewing the medication</param>
        /// <param name="locationId">Location where the medication is being renewed</param>
        /// <param name="patientMedication">Medication to be renewed</param>
        /// <param name="medToRenew">New and modified medication (same from the method parameters). </param>
        /// <returns>Result of the operation</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Renew(Guid providerId, Guid locationId, Contract.ClinicalChart.PatientMedication patientMedication, out Contract.ClinicalChart.PatientMedication medToRenew, bool canCreateEncounter, Guid transactionId)
        {
            ClinicalChartResult result = new ClinicalChartResult();
            result.Succeeded = true;
            // Works on a copy, so the caller's patientMedication object is not modified. The copy
            // keeps the original UniqueId until the data access returns the renewal's id below.
            medToRenew = new Contract.ClinicalChart.PatientMedication(patientMedication)
            {
                ProviderId = providerId,
                LocationId = locationId,
                PracticeId = Session.PracticeId,
            };

            // Generic substitution is allowed exactly when the prescription is not marked
            // dispense-as-written.
            medToRenew.IsGenericAllowed = !medToRenew.DispenseAsWritten;

            // Turns "PRN" in any letter case into "PR". DeaRefillLimitCheck treats any refill text
            // beginning with "PR" as PRN.
            if (medToRenew.RXRefills != null && medToRenew.RXRefills.ToUpper() == "PRN")
            {
                medToRenew.RXRefills = "PR";
            }

            if (patientMedication.CustomSig != null)
            {
                using (InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess> mmDADisposable
                    = new InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess>())
                {
                    try
                    {
                        // The dosage id is set on medToRenew, the copy made above, so the renewal
                        // is stored with it.
                        medToRenew.CustomDosageId = mmDADisposable.Proxy.SaveCustomDosageOrder(patientMedication.CustomSig, transactionId);
                    }
                    catch (Exception)
                    {
                        // Swallow exception because this should not get logged as an error in NCC
                    }
                }
            }

            using (InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess> medDADisposable
                = new InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess>())
            {
                // The data access returns the new medication's id; Guid.Empty means no record was
                // created. In that case medToRenew.UniqueId becomes Guid.Empty and the note is
                // skipped.
                Guid chartCenterReturnGuid = medDADisposable.Proxy.Renew(medToRenew, canCreateEncounter, Session.UserId.ToString(), transactionId);
                medToRenew.UniqueId = chartCenterReturnGuid;
                if (chartCenterReturnGuid != Guid.Empty && medToRenew.Note != null)
                {
                    medToRenew.Note.MedicationId = medToRenew.UniqueId;
                    // A renewal note always gets a fresh NoteId here, while Add and Update store
                    // the note with the NoteId the caller supplied.
                    medToRenew.Note.NoteId = Guid.NewGuid();
                    medDADisposable.Proxy.AddNote(medToRenew.Note, transactionId);
                }
            }
            return result;
        }

        /// <summary>
        /// Follows the same pattern as Add without its UniqueId and NDC checks. It saves any custom
        /// sig first, then updates, then stores the note only if the update reports success.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Update(Contract.ClinicalChart.PatientMedication patientMedication, Guid transactionId)
        {
            ClinicalChartResult result = new ClinicalChartResult();
            result.Succeeded = true;

            if (patientMedication.CustomSig != null)
            {

                using (InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess> mmDADisposable
                    = new InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess>())
                {
                    try
                    {
                        patientMedication.CustomDosageId = mmDADisposable.Proxy.SaveCustomDosageOrder(patientMedication.CustomSig, transactionId);
                    }
                    catch (Exception)
                    {
                        // Swallow exception because this should not get logged as an error in NCC
                    }
                }
            }

            using (InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess> medDADisposable
                = new InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess>())
            {
                bool patientMedUpdated = medDADisposable.Proxy.Update(patientMedication, transactionId);

                if (patientMedUpdated && patientMedication.Note != null)
                {
                    patientMedication.Note.MedicationId = patientMedication.UniqueId;
                    medDADisposable.Proxy.AddNote(patientMedication.Note, transactionId);
                }
                return result;
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public Contract.ClinicalChart.PatientMedication GetPatientMedicationFromMedicationMaster(MedicationMaster med)
        {
            // The mapping from a medication master record to a patient medication is done entirely
            // by ClinicalChartFactory.
            Contract.ClinicalChart.PatientMedication patientMed = ClinicalChartFactory.ConvertPatientMedication(med);
            return patientMed;

        }

        /// <summary>
        /// Runs every check and collects all failures instead of stopping at the first one.
        /// IsPrescribedElse exempts most checks, but not the provider and location checks, the
        /// non-numeric refill check, or the quantity range check when a quantity is present.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ValidationErrorMessage> ValidatePrescription(Contract.ClinicalChart.PatientMedication med, ValidationPreferences prefs)
        {
            bool sigRequired = prefs.SigRequired;
            bool stopDateRequired = prefs.StopDateRequired;
            bool diagnosisRequired = prefs.DiagnosisRequired;
            bool allowNonNumericQty = prefs.AllowNonNumericQuantity;

            List<ValidationErrorMessage> errors = new List<ValidationErrorMessage>();

            // A sig is satisfied by either a SigDescription or a CustomSig.
            if (sigRequired && !med.IsPrescribedElse
                && String.IsNullOrEmpty(med.SigDescription)
                && med.CustomSig == null)
            {
                errors.Add(
                    CreateValidationErrorMessage(Resources.VLD_ERR_SIG_REQUIRED, ValidationErrorFieldType.Sig));
            }
            if (stopDateRequired && med.StopDate == DateTime.MinValue && !med.IsPrescribedElse)
            {
                errors.Add(
                    CreateValidationErrorMessage(Resources.VLD_ERR_STOP_DATE_REQUIRED, ValidationErrorFieldType.StopDate));
            }
            if (diagnosisRequired && String.IsNullOrEmpty(med.DiagnosisCode) && !med.IsPrescribedElse)
            {
                errors.Add(
                    CreateValidationErrorMessage(Resources.VLD_ERR_DIAGNOSIS_REQUIRED, ValidationErrorFieldType.Diagnosis));
            }
            if (!med.IsPrescribedElse && med.StartDate == DateTime.MinValue)
            {
                errors.Add(
                    CreateValidationErrorMessage(Resources.VLD_ERR_START_DATE_REQUIRED, ValidationErrorFieldType.StartDate));
            }
            // Reported only when both dates are set. The dates are formatted with
            // ToShortDateString, so the message follows the current culture.
            if (!med.IsPrescribedElse
                && DateTime.Compare(med.StartDate, med.StopDate) > 0
                && med.StartDate > DateTime.MinValue
                && med.StopDate > DateTime.MinValue)
            {
                errors.Add(
                    CreateValidationErrorMessage(string.Format(Resources.VLD_ERR_START_DATE_GT_STOP_DATE, med.StartDate.ToShortDateString(), med.StopDate.ToShortDateString()), ValidationErrorFieldType.StartDate));
            }
            // An empty quantity is an error only when non-numeric quantities are disallowed and
            // the medication is not prescribed elsewhere.
            if (string.IsNullOrEmpty(med.RXQuantity))
            {
                if (!allowNonNumericQty && !med.IsPrescribedElse)
                {
                    errors.Add(
                        CreateValidationErrorMessage(Resources.VLD_ERR_QTY_REQUIRED, ValidationErrorFieldType.Quantity));
                }
            }
            else if (!allowNonNumericQty)
            {
                int intQty = -1;
                // A failed parse leaves intQty at 0, so only whole numbers from 1 to 99999 pass.
                // For example, "10.5", "abc" and "100000" each produce the invalid-quantity error.
                int.TryParse(med.RXQuantity, out intQty);
                if (intQty <= 0 || intQty > 99999)
                {
                    errors.Add(CreateValidationErrorMessage(Resources.VLD_ERR_QTY_INVALID, ValidationErrorFieldType.Quantity));
                }
            }

            if (med.IsSample && !med.IsPrescribedElse && med.ExpirationDate == DateTime.MinValue)
            {
                errors.Add(CreateValidationErrorMessage(Resources.VLD_ERR_SAMPLE_EXP_DATE_INVALID, ValidationErrorFieldType.ExpirationDate));
            }

            if (med.PriorAuthorizationIndicator && !med.IsPrescribedElse && med.PriorAuthorizationDate == DateTime.MinValue)
            {
                errors.Add(CreateValidationErrorMessage(Resources.VLD_ERR_PRIOR_AUTH_DATE_INVALID, ValidationErrorFieldType.PriorAuthDate));
            }

            if (med.ProviderId == Guid.Empty)
            {
                errors.Add(CreateValidationErrorMessage(Resources.VLD_ERR_PROVIDER_REQUIRED, ValidationErrorFieldType.Provider));
            }

            if (med.LocationId == Guid.Empty)
            {
                errors.Add(CreateValidationErrorMessage(Resources.VLD_ERR_LOCATION_REQUIRED, ValidationErrorFieldType.Location));
            }

            if (!med.PRNIndicator)
            {
                int refills;
                // A failed parse, which includes null or "PR" text when PRNIndicator is false,
                // sets refills to 0. The range check below then passes, so non-numeric text yields
                // exactly one refill error.
                if (!int.TryParse(med.RXRefills, out refills))
                {
                    errors.Add(CreateValidationErrorMessage(string.Format(Resources.VLD_ERR_REFILL_QTY_NON_NUMERIC, med.RXRefills), ValidationErrorFieldType.RefillQuantity));
                }
                // Numeric refills outside 0 to 99 are rejected unless the medication is prescribed
                // elsewhere.
                if (refills < 0 || refills > 99)
                {
                    if (!med.IsPrescribedElse)
                    {
                        errors.Add(CreateValidationErrorMessage(Resources.VLD_ERR_REFILL_QTY_INVALID, ValidationErrorFieldType.RefillQuantity));
                    }
                }
            }

            // The DEA check contributes at most one message, and it is added last.
            ValidationErrorMessage deaRefillLimitErr = DeaRefillLimitCheck(med, prefs.DeaId, prefs.CheckDeaRefillLimit, prefs.DeaRefillLimitUserOverride);
            if (deaRefillLimitErr != null)
            {
                errors.Add(deaRefillLimitErr);
            }

            return errors;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ValidationErrorMessage> ValidatePrescriptionForRenew(Contract.ClinicalChart.PatientMedication med, ValidationPreferences prefs)
        {
            var err = new List<ValidationErrorMessage>();

            // Checks the catalog by MedIdFromPatientMedication only. The message shows both that
            // id and the NDC_ID, and it is the only check that can add an error to the returned
            // list.
            if (!IsMedicationAvailable(med))
            {
                err.Add(CreateValidationErrorMessage(string.Format(Resources.VLD_ERR_NO_LONGER_AVAILABLE, med.MedIdFromPatientMedication, med.NDC_ID), ValidationErrorFieldType.DEA_Med_Exclusion));
            }

            string medValue = string.Empty;
            if (!med.IsGenericSelected)
            {
                medValue = med.BrandName;
            }
            else
            {
                medValue = med.GenericName;
            }

            return err;
        }

        /// <summary>
        /// A medication counts as a duplicate when another chart entry has the same NDC_ID,
        /// GCN_SeqNo and med id and starts on the same calendar day. Excluding its own UniqueId
        /// keeps an edited medication from matching itself. Unlike Get, this query does not filter
        /// by practice.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool IsDuplicateMedication(Contract.ClinicalChart.PatientMedication med, Guid personId)
        {
            bool isDupe = false;
            ClinicalChart chart = Session.GetContext<ClinicalContext>().Chart;

            //ignore indications for checking dupes
            var medications = from m in chart.Medications
                              where m.NDC_ID == med.NDC_ID
                              && m.GCN_SeqNo == med.GCN_SeqNo
                              && m.MedIdFromPatientMedication == med.MedIdFromPatientMedication
                              && m.StartDate.Date == med.StartDate.Date
                              && m.UniqueId != med.UniqueId
                              select m;

            if (medications.Count() > 0)
            {
                isDupe = true;
            }

            return isDupe;

        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public string GetLastNote(Guid uniqueId, Guid personId)
        {
            using (InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess> rxDADisposable
                = new InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess>())
            {
                // Passes the request straight to the data access; the engine adds no logic of its
                // own.
                return rxDADisposable.Proxy.GetLastNote(uniqueId, personId);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult StopMedication(Contract.ClinicalChart.PatientMedication patientMedication, bool markAsIneffective, Guid transactionId)
        {
            ClinicalChartResult result = new ClinicalChartResult();
            ServerDateTime serverDateTime = null;
            // The database client is used only to read the server's current time, which is
            // converted to the session time zone and then disposed.
            using (GalraNo.Data.DatabaseClient dc = new GalraNo.Data.DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                serverDateTime = new ServerDateTime(dc.TimeZoneDbHelper, dc.TimeZoneDbHelper.ServerNow, Session.TimeZone);
            }
            // Only the date part is kept, so the stop date is the current day in the session's
            // time zone.
            patientMedication.StopDate = serverDateTime.ServerTime.Date;

            // MarkAsIneffective runs before the update so that the allergy's DateOnset gets the
            // new stop date set above.
            if (markAsIneffective)
            {
                MarkAsIneffective(patientMedication, transactionId);
            }          
            
            using (InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess> medDADisposable
                = new InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess>())
            {
                medDADisposable.Proxy.Update(patientMedication, transactionId);
            }

            // Succeeded is set after the update without reading its return value.
            result.Succeeded = true;
            return result;
        }

        /// <summary>
        /// Writes a Stop-type note with the ineffective-medication text, then adds a patient
        /// allergy keyed by the medication's HICLSeqNo. The two writes use separate data-access
        /// wrappers, so the note is already stored if the allergy add fails.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void MarkAsIneffective(Contract.ClinicalChart.PatientMedication patientMedication, Guid transactionId)
        {
            RxNote note = new RxNote()
            {
                NoteId = Guid.NewGuid(),
                MedicationId = patientMedication.UniqueId,
                Note = Resources.NOTE_TEXT_MARK_INEFFECTIVE,
                NoteType = RxNoteTypeId.Stop,
            };

            using (InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess> rxDADisposable
                = new InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess>())
            {
                rxDADisposable.Proxy.AddNote(note, transactionId);
            }

            // The allergy copies the person, practice, enterprise, encounter, location and
            // provider from the medication. It uses the brand name as its comment and the
            // medication's StopDate as its onset.
            PatientAllergy allergy = new PatientAllergy()
            {
                UniqueId = Guid.NewGuid(),
                AllergyId = patientMedication.HICLSeqNo.ToString(),
                AllergyTypeId = 6,
                EnterpriseId = patientMedication.EnterpriseId,
                PracticeId = patientMedication.PracticeId,
                PersonId = patientMedication.PersonId,
                EncounterId = patientMedication.EncounterId,
                LocationId = patientMedication.LocationId,
                ProviderId = patientMedication.ProviderId,
                AllergyComment = patientMedication.BrandName,
                RxnDesc =Resources.ALLERGY_INEFFECTIVE_DESC,
                Description = Resources.ALLERGY_INEFFECTIVE_DESC,
                DateOnset = patientMedication.StopDate,
            };
            using (InProcService<PatientAllergyDataAccess, IPatientAllergyDataAccess> patientAllergyDADisposable
                = new InProcService<PatientAllergyDataAccess, IPatientAllergyDataAccess>())
            {
                // The allergy add receives Guid.Empty for its transaction id, while the note above
                // uses the caller's transactionId.
                patientAllergyDADisposable.Proxy.Add(allergy, Guid.Empty);
            }
        }
        #region Rx Notes

        ///<summary>
        /// Adds a new note to PatientRxNotes table  
        ///</summary>
        ///<param name = "note">The note</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void AddNote(RxNote note, Guid transactionId)
        {
            using (InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess> rxDADisposable
                = new InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess>())
            {
                // Passes the note through unchanged, so the caller must already have set NoteId
                // and MedicationId.
                rxDADisposable.Proxy.AddNote(note, transactionId);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<RxNoteType> GetRxNoteTypes()
        {
            // Builds the same five note types on every call, with display text taken from
            // Resources.
            List<RxNoteType> rxNoteTypes = new List<RxNoteType>()
            {
                new RxNoteType(RxNoteTypeId.None, Resources.NOTE_TYPE_NONE),
                new RxNoteType(RxNoteTypeId.General, Resources.NOTE_TYPE_GENERAL),
                new RxNoteType(RxNoteTypeId.Patient, Resources.NOTE_TYPE_PATIENT),
                new RxNoteType(RxNoteTypeId.Prescribe, Resources.NOTE_TYPE_PRESCRIBE),
                new RxNoteType(RxNoteTypeId.Stop, Resources.NOTE_TYPE_STOP)   
            };
            return rxNoteTypes;
        }


        #endregion

        #region "Helper Methods"
        /// <summary>
        /// Returns at most one error, and when several conditions hold, the last one assigned wins.
        /// Medications prescribed elsewhere, and those with empty refill text, always return null.
        /// </summary>
        private static ValidationErrorMessage DeaRefillLimitCheck(Contract.ClinicalChart.PatientMedication med, string deaId, bool checkDeaRefillLimit, bool deaRefillLimitUserOverride)
        {
            // True for refill text beginning with "PR" in any case, which covers both "PRN" and
            // the "PR" stored by Renew.
            bool containsPRN = (!String.IsNullOrEmpty(med.RXRefills)
                                && med.RXRefills.ToUpper().StartsWith("PR"))
                                ? true
                                : false;

            ValidationErrorMessage retVal = null;

            if (!med.IsPrescribedElse && !String.IsNullOrEmpty(med.RXRefills))
            {
                // A missing med id sets an error here, but the early return below replaces it with
                // null when the refills are within the limit.
                if (med.MedIdFromPatientMedication == 0)
                {
                    retVal = CreateValidationErrorMessage(Resources.VLD_ERR_DEA_MEDID_REQUIRED, ValidationErrorFieldType.DEA_Med_Exclusion);
                }

                int refillCheck = -1;
                // Numeric, non-PRN refills from 0 to 5 pass. For example, "3" returns null, while
                // "6" or "PRN" goes on to the limit checks.
                if (!containsPRN && (int.TryParse(med.RXRefills, out refillCheck) && (refillCheck <= 5 && refillCheck >= 0)))
                {
                    return null;
                }
                else
                {
                    // A PRN refill gets the PRN error only when the limit check is on and deaId is
                    // not the string "0".
                    if (deaId != "0")
                    {
                        if (containsPRN)
                        {
                            if (checkDeaRefillLimit)
                            {
                                retVal = CreateValidationErrorMessage(Resources.VLD_ERR_DEA_PRN_DUR_SETTING, ValidationErrorFieldType.DEA_Disallow_PRN_Refills);
                            }
                        }
                    }
                    // When the limit check is on, the user has no override and a med id is
                    // present, this replaces any PRN error. For example, refills "6" gives a
                    // refill-quantity message built from "6" and the limit 5.
                    if (checkDeaRefillLimit && !deaRefillLimitUserOverride
                        && med.MedIdFromPatientMedication > 0)
                    {
                        retVal = CreateValidationErrorMessage(
                            string.Format(Resources.VLD_ERR_DEA_REFILL_QTY, med.RXRefills, 5)
                            , ValidationErrorFieldType.RefillQuantity);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Creates a ValidationErrorMessage
        /// </summary>
        /// <param name="message">the messageType</param>
        /// <param name="fieldType">the fieldType</param>
        private static ValidationErrorMessage CreateValidationErrorMessage(string message, ValidationErrorFieldType fieldType)
        {
            ValidationErrorMessage newValidationError = new ValidationErrorMessage()
            {
                Message = message,
                FieldType = fieldType
            };
            return newValidationError;
        }

        /// <summary>
        /// Checks if catalog has the medication
        /// </summary>
        /// <param name="med">med being checked</param>
        /// <returns>a boolean value</returns>
        private static bool IsMedicationAvailable(Contract.ClinicalChart.PatientMedication med)
        {
            using (InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess> medDADisposable
                = new InProcService<PatientMedicationDataAccess, IPatientMedicationDataAccess>())
            {
                // Opens a separate data-access wrapper for this single lookup.
                return medDADisposable.Proxy.IsMedicationAvailable(med.MedIdFromPatientMedication);
            }
        }

        #endregion
           
    }
}
