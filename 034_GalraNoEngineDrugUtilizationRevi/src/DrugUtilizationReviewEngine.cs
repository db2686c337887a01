/*
 * Runs drug utilization review for a patient. It checks a medication being prescribed, an allergy
 * being recorded or a diagnosis against the patient's chart and reference data, and turns each
 * finding into a DrugInteractionProblem with a severity, cause and warning text.
 * PerformDrugUtilizationReview reads preferences once through GetDURPreferences and hands the same
 * criteria and preferences to each Perform...Check. It then merges their lists and sorts them by
 * severity. Most checks read the chart from the session's ClinicalContext or open a short-lived
 * data-access service, filter rows by stop or resolve date against IncludeStoppedToday, and build
 * problems through a Create... helper that skips any problem IsDuplicateProblem already finds in
 * its list. The audit methods write a problem list, or a single cancellation problem, through the
 * same data-access service under one audit id.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;

using GalraNo.DataAccess.DrugUtilizationReview;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.EHR;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;

#endregion

namespace GalraNo.Engine.DrugUtilizationReview
{
    /// <summary>
    /// Provides drug utilization review services
    /// </summary>
    [InProcServiceBehavior]
    public class DrugUtilizationReviewEngine : InProcServiceBase, IDrugUtilizationReviewEngine
    {
        #region Private Variables

        /// <summary>
        /// Keys of per-user preferences, read in GetDURPreferences with the session's enterprise,
        /// practice and user ids. The two level keys hold the user's own severity thresholds, which
        /// Display compares against when UseContraindicationLevel is false.
        /// </summary>
        private const string DUR_USE_CONTRAINDICATION_LEVEL_PREF = "MED_COND_INTX_LEV_USED";
        private const string DUR_CONTRAINDICATION_DIRECT_LEVEL_PREF = "MED_DIRCOND_INTX_LEVEL";
        private const string DUR_CONTRAINDICATION_RELATED_LEVEL_PREF = "MED_RELCOND_INTX_LEVEL";

        #endregion

        #region IDrugUtilizationReviewEngine Members
        /// <summary>
        /// Get the Dur Preferences
        /// </summary>
        /// <returns>The DUR preferences</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public DURPreferences GetDURPreferences()
        {
            // Universal preferences apply system-wide, while user preferences are looked up per
            // enterprise, practice and user from the session. Each call passes a default as its
            // first argument: true for the three main checks, false for UDM alerts, stopped-today
            // and reason-required flags, 3 for both contraindication levels and 65 for the
            // geriatric age.
            DURPreferences durPreferences = new DURPreferences()
            {
                CheckInteraction = PreferenceHelper.GetUniversalPreference<bool>(true, UniversalPreferenceKey.DURInteractionCheck),
                CheckContraindications = PreferenceHelper.GetUniversalPreference<bool>(true, UniversalPreferenceKey.DURContraindications),
                CheckDuplicateMeds = PreferenceHelper.GetUniversalPreference<bool>(true, UniversalPreferenceKey.DURDuplicateMed),
                IsCheckUDM = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.UseDrugInteractionU1Alerts),
                IncludeStoppedToday = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.MedsStoppedTodayOverride),
                TextRequiredForContraindication = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.DURContraindicatedReasonRequired),
                TextRequiredForAllergy = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.DURInteractionReasonRequired),
                TextRequiredForDrug = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.DURCrossTherapyReasonRequired),
                TextRequiredForDuplicateMedication = PreferenceHelper.GetUniversalPreference<bool>(false, UniversalPreferenceKey.DURDuplMedReasonRequired),
                ContraindicationDirectLevelDefault = PreferenceHelper.GetUniversalPreference<int>(3, UniversalPreferenceKey.DurContraIndicationsDirectLevelDefault),
                ContraindicationRelatedLevelDefault = PreferenceHelper.GetUniversalPreference<int>(3, UniversalPreferenceKey.DurContraIndicationsRelatedLevelDefault),
                GeriatricAge = PreferenceHelper.GetUniversalPreference<int>(65, UniversalPreferenceKey.DURGeriatricAge),
                UseContraindicationLevel = PreferenceHelper.GetUserPreference<bool>(false, DUR_USE_CONTRAINDICATION_LEVEL_PREF, Session.EnterpriseId, Session.PracticeId, Session.UserId),
                ContraindicationDirectLevel = PreferenceHelper.GetUserPreference<int>(3, DUR_CONTRAINDICATION_DIRECT_LEVEL_PREF, Session.EnterpriseId, Session.PracticeId, Session.UserId),
                ContraindicationRelatedLevel = PreferenceHelper.GetUserPreference<int>(3, DUR_CONTRAINDICATION_RELATED_LEVEL_PREF, Session.EnterpriseId, Session.PracticeId, Session.UserId)

            };

            // A new object is built on every call, so the next review sees preference changes
            // without any cache held in this class.
            return durPreferences;
        }

        /// <summary>
        /// Check the patient to determine if he/she is allergic to the specified DUR Criteria.
        /// Looks through all drug-to-allergy interactions (specifically all heirarchies linked to both the allergy
        /// and to the medication).  This check is distinct from PerformDrugUtilizationReview as explained below:
        /// When saving the medication, record requires allergies to exist. This records does not. We also only
        /// check heirarchies here. Not specific DAMs.
        /// </summary>
        /// <param name="durCriteria">Criteria to use</param>
        /// <returns>A Collection of interaction problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformAllergyToDrugInteractionsCheck(DURAllergyCriteria durCriteria)
        {
            // Starts as an empty list, so a disabled interaction check returns an empty result
            // rather than null.
            IEnumerable<DrugInteractionProblem> interationProblemList = new List<DrugInteractionProblem>();
            Guid patientId = durCriteria.PersonId;
            DURAllergyCriteria criteria = new DURAllergyCriteria(durCriteria);
            criteria.PersonId = durCriteria.PersonId;
            DURPreferences prefs = GetDURPreferences();

            // CheckInteraction false turns off the whole allergy-to-drug check, and the empty list
            // is returned without calling the data-access layer.
            if (prefs != null)
            {
                if (prefs.CheckInteraction == false)
                {
                    return interationProblemList;
                }
            }

            // PerformAllergyToDrugCheck accepts several allergies at once; a one-item list lets it
            // serve a single allergy.
            List<DURAllergyCriteria> durCriteriaList = new List<DURAllergyCriteria>();
            durCriteriaList.Add(criteria);

            interationProblemList = PerformAllergyToDrugCheck(durCriteriaList, prefs);

            return interationProblemList;
        }

        /// <summary>
        /// Performs contraindication check for new diagnosis
        /// </summary>
        /// <param name="patientDiagnosis">Patient Diagnosis for which to check</param>
        /// <returns>List of DrugInteracationProblems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformContraindicationsCheckForNewDiagnosis(PatientDiagnosis patientDiagnosis)
        {
            IEnumerable<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();

            // Get DURPreferences
            DURPreferences prefs = GetDURPreferences();
            // Unlike the medication review, this path tests neither CheckInteraction nor
            // CheckContraindications. Every stored contraindication for the diagnosis code that
            // passes the end-date filter becomes a problem, and Display decides only whether it is
            // flagged for showing.
            interactionProblemList = PerformContraindicationsCheckForAllMeds(patientDiagnosis, prefs);

            return interactionProblemList;
        }

        /// <summary>
        /// Calls all Drug utilization checks
        /// </summary>
        /// <param name="durCriteria">Crierteria to use</param>
        /// <returns>Interaction problem list ordered by severity level</returns>
        public IEnumerable<DrugInteractionProblem> PerformDrugUtilizationReview(DURCriteria durCriteria)
        {
            // Stays empty, not null, when CheckInteraction is off, so callers can always enumerate
            // the result.
            IEnumerable<DrugInteractionProblem> interationProblemList = new List<DrugInteractionProblem>();
            Guid patientId = durCriteria.PersonId;

            // One list per check, each initialised empty. This lets the Union chain below work
            // even for skipped checks: CI, DTA and DTD when a new-med UDM alert blocks them, and
            // PREC and GER when meaningful use is disabled.
            IEnumerable<DrugInteractionProblem> interactionProblemListDUM = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteractionProblem> interactionProblemListDTD = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteractionProblem> interactionProblemListCI = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteractionProblem> interactionProblemListDTA = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteractionProblem> interactionProblemListDMC = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteractionProblem> interactionProblemListUDM = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteractionProblem> interactionProblemListUDA = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteractionProblem> interactionProblemListINEFF = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteractionProblem> interactionProblemListPREC = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteractionProblem> interactionProblemListGER = new List<DrugInteractionProblem>();

            // The checks receive a copy of the caller's criteria, with PersonId assigned from the
            // original.
            DURCriteria criteria = new DURCriteria(durCriteria);
            criteria.PersonId = durCriteria.PersonId;

            // Get DURPreferences
            DURPreferences prefs = GetDURPreferences();


            // When CheckInteraction is false, no check runs at all. That includes
            // duplicate-medication, stored UDM, UDA and ineffective alerts, even though some of
            // these have switches of their own.
            if (prefs != null)
            {
                if (prefs.CheckInteraction == false)
                {
                    return interationProblemList;
                }
            }

            // perform DUM
            interactionProblemListDUM = PerformNewMedUDMCheck(criteria, prefs);

            // perform contraindication,DDA,DDD check only if there is no DUM or IsCheckUDM is false
            if (interactionProblemListDUM == null || interactionProblemListDUM.Count() <= 0 || !prefs.IsCheckUDM)
            {
                // perform contraindication check
                interactionProblemListCI = PerformContraindicationsCheck(criteria, prefs);

                // perform Drug to Allergy
                interactionProblemListDTA = PerformDrugToAllergyCheck(criteria, prefs);

                // perform Drug to Drug check
                interactionProblemListDTD = PerformDrugToDrugCheck(criteria, prefs);
            }

            // perform Duplicate Meds
            interactionProblemListDMC = PerformDuplicateMedicationCheck(criteria, prefs);

            // perform stored DUM
            interactionProblemListUDM = PerformUDMCheck(criteria, prefs);

            // perform stored UDA
            interactionProblemListUDA = PerformUDACheck(criteria);

            // perform Ineffective Med Alert
            interactionProblemListINEFF = PerformIneffectiveCheck(criteria, prefs);

            // perform pediatric precautions
            if (!criteria.DisableMeaningfulUse)
            {
                // Pediatric and geriatric precautions both run only when DisableMeaningfulUse is
                // false. Pediatric rows are matched by age in days; geriatric rows by age in years
                // against GeriatricAge.
                interactionProblemListPREC = PerformPediatricPrecautionsCheck(criteria, prefs);

                // perform geriatric precautions
                interactionProblemListGER = PerformGeriatricPrecautionsCheck(criteria, prefs);
            }
            // Union concatenates the lists in the order written and drops any item equal, under
            // DrugInteractionProblem's equality, to one already yielded. IsDuplicateProblem is not
            // applied across checks; each helper uses it only inside its own list.
            interationProblemList = 
                interactionProblemListDUM.Union(interactionProblemListCI).Union(interactionProblemListDTA).
                                               Union(interactionProblemListDTD).Union(interactionProblemListDMC).
                                               Union(interactionProblemListUDM).Union(interactionProblemListUDA).
                                               Union(interactionProblemListINEFF).Union(interactionProblemListPREC).
                                               Union(interactionProblemListGER);

            // OrderBy is a stable, deferred sort. Problems of equal severity keep the union order
            // (new-med UDM first, then contraindications, drug-allergy, drug-drug, duplicates and
            // so on), and the query runs when the caller enumerates it. Severity -1 (drug-allergy
            // with no ingredient data) and severity 0 (UDM, UDA and ineffective alerts) sort ahead
            // of level 1.
            interationProblemList = interationProblemList.OrderBy<DrugInteractionProblem, int>(dip => dip.SeverityLevel);

            return interationProblemList;
        }

        /// <summary>
        /// This checks to see if the Recent medication being prescribed already exists in the patient's chart.
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR Preferences to use</param>
        /// <returns>A Collection of interaction problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformDuplicateMedicationCheck(DURCriteria criteria, DURPreferences prefs)
        {
            // Stays empty when CheckDuplicateMeds is false or the session has no chart.
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();

            // Check only if preferences dictate to do it
            if (prefs.CheckDuplicateMeds)
            {
                // The chart comes from the session's clinical context, not from criteria.PersonId,
                // so the patient's chart has to be loaded into the session before this check runs.
                ClinicalChart chart = this.Session.GetContext<ClinicalContext>().Chart;

                if (chart != null)
                {
                    // Active medications.
                    IEnumerable<PatientMedication> medicationList = chart.Medications;
                    
                    // Keeps medications with no stop date (DateTime.MinValue) or a stop date in
                    // the future; a med stopping today is kept only when IncludeStoppedToday is
                    // true. Example: today is the 10th and StopDate is the 10th, so the med is
                    // kept with IncludeStoppedToday and dropped without it; a StopDate of the 11th
                    // is kept either way. The filter is deferred and reruns on each enumeration
                    // below.
                    medicationList = medicationList.Where(med => 
                        (med.StopDate == DateTime.MinValue ||
                        (med.StopDate.Date >= DateTime.Now.Date && prefs.IncludeStoppedToday) ||
                        (med.StopDate.Date > DateTime.Now.Date && !prefs.IncludeStoppedToday)));

                    // NDCs beginning with UDM, in any letter case, are matched by exact NDC text;
                    // all other drugs are matched by HICL sequence number.
                    bool isUDMCode = false;
                    if (criteria.NdcId != null)
                    {
                        isUDMCode = criteria.NdcId.ToUpper().StartsWith("UDM") ? true : false;

                        if (!isUDMCode)
                        {
                            // A non-UDM drug without a positive HICL sequence number cannot be
                            // matched. The check therefore ends with a single
                            // not-enough-information problem, and since the duplicate test runs on
                            // a still-empty list, the early return is always taken.
                            if (criteria.HiclSeqNo <= 0)
                            {
                                DrugInteractionProblem dip = new DrugInteractionProblem();
                                dip.Description = Resources.DUR_WARNING_NOT_ENOUGH_INFO;

                                if (!IsDuplicateProblem(interactionProblemList, dip))
                                {
                                    interactionProblemList.Add(dip);
                                    return interactionProblemList;
                                }
                            }
                        }
                    }
                    

                    // Records each NDC or HICL for which a duplicate problem was already raised,
                    // so several matching chart entries produce only one problem per key.
                    List<string> rootNDCIdList = new List<string>();
                    List<int> hicSeqNoList = new List<int>();

                    int index1 = medicationList != null ? medicationList.Count() : 0;

                    // In review mode the medication under review is itself in the chart. Only the
                    // first entry with the same GCN and UniqueId is skipped; later entries that
                    // match both are compared normally.
                    bool reviewItemFound = false;
                    foreach (PatientMedication patMedItem1 in medicationList)
                    {
                        if (prefs.IsReviewMode && !reviewItemFound)
                        {
                            if (patMedItem1.GCN_SeqNo == criteria.GcnSeqNo && patMedItem1.UniqueId == criteria.UniqueId)
                            {
                                reviewItemFound = true;
                                continue;
                            }
                        }

                        int renewCount = 0;
                        bool isRenewed = false;

                        // An entry whose UniqueId equals its RenewParentId heads a renewal chain.
                        // It is skipped when any other chart entry naming it as RenewParentId has
                        // more original refills. Example: the head has OrgRefills "2" and a child
                        // has "3"; since 3 > 2 the head is skipped and only the child is compared.
                        // Empty OrgRefills counts as 0; a non-numeric value makes Convert.ToInt32
                        // throw.
                        if (patMedItem1.UniqueId == patMedItem1.RenewParentId)
                        {
                            renewCount = string.IsNullOrEmpty(patMedItem1.OrgRefills) ? 0 : Convert.ToInt32(patMedItem1.OrgRefills);

                            foreach (PatientMedication patMedItem2 in medicationList)
                            {
                                if (!(patMedItem2.UniqueId == patMedItem1.UniqueId) && patMedItem2.RenewParentId == patMedItem1.UniqueId)
                                {
                                    int childStatus = string.IsNullOrEmpty(patMedItem2.OrgRefills) ? 0 : Convert.ToInt32(patMedItem2.OrgRefills);
                                    if (childStatus > renewCount)
                                    {
                                        isRenewed = true;
                                        break;
                                    }
                                }
                            }

                            if (isRenewed)
                            {
                                continue;
                            }
                        }

                        if (isUDMCode)
                        {
                            // UDM drugs match only on identical NDC text, and this comparison is
                            // case-sensitive even though the UDM prefix test is not.
                            if (criteria.NdcId == patMedItem1.NDC_ID)
                            {
                                bool isFoundRootNDCId = false;
                                foreach (string rootNDCId in rootNDCIdList)
                                {
                                    if (rootNDCId == patMedItem1.NDC_ID)
                                    {
                                        isFoundRootNDCId = true;
                                        break;
                                    }
                                }
                                if (!isFoundRootNDCId)
                                {
                                    // With IsCheckUDM on, a match becomes a severity 0 UDM alert
                                    // for the prescribed drug instead of a duplicate problem. The
                                    // NDC is not recorded here, but CreateUDMAlert's own duplicate
                                    // test stops later matches from adding the same alert.
                                    if (prefs.IsCheckUDM)
                                    {
                                        String medName = criteria.GenericIndicator ? criteria.GenericName : criteria.BrandName;
                                        CreateUDMAlert(0, criteria.NdcId, medName, ref interactionProblemList);
                                    }
                                    else
                                    {
                                        CreateDuplicateMedProblem(patMedItem1, criteria, ref interactionProblemList, prefs.TextRequiredForDuplicateMedication);
                                        rootNDCIdList.Add(patMedItem1.NDC_ID);
                                    }
                                }
                            }

                        }
                        else
                        {
                            // A non-UDM match needs the same HICL sequence number and a different
                            // UniqueId, so the medication being edited never matches itself.
                            if ((patMedItem1.HICLSeqNo == criteria.HiclSeqNo) && (patMedItem1.UniqueId != criteria.UniqueId))
                            {
                                bool isFoundRootHicSeqNo = false;
                                foreach (int RootHicSeqNo in hicSeqNoList)
                                {
                                    if (RootHicSeqNo == patMedItem1.HICLSeqNo)
                                    {
                                        isFoundRootHicSeqNo = true;
                                        break;
                                    }
                                }
                                if (!isFoundRootHicSeqNo)
                                {
                                    // Entries in the same renewal chain as the prescribed drug
                                    // (equal RenewParentId) are not reported. Every match shares
                                    // criteria.HiclSeqNo, so the first reported match fills
                                    // hicSeqNoList and all later matches are skipped: this branch
                                    // yields at most one problem.
                                    if (!(patMedItem1.RenewParentId == criteria.RenewParentId))
                                    {
                                        CreateDuplicateMedProblem(patMedItem1, criteria, ref interactionProblemList, prefs.TextRequiredForDuplicateMedication);
                                        hicSeqNoList.Add(patMedItem1.HICLSeqNo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return interactionProblemList;
        }

        /// <summary>
        /// Check all patient's medication for Unknown Drug Message(U1)
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR Preferences to use</param>
        /// <returns>A Collection of interaction problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformUDMCheck(DURCriteria criteria, DURPreferences prefs)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            // Scans the whole chart rather than the prescribed drug, so every stored UDM
            // medication raises an alert on each review.
            ClinicalChart chart = this.Session.GetContext<ClinicalContext>().Chart;

            if (chart != null)
            {
                IEnumerable<PatientMedication> medicationList = chart.Medications;

                // Active medications.
                
                IEnumerable<PatientMedication> medList = null;
                if (prefs.IncludeStoppedToday)
                {
                    // Only medications whose NDC starts with "UDM" (case-insensitive) and that have
                    // no stop date or a stop date on or after today raise a stored-UDM alert. Stop
                    // dates after today count only when stopped-today meds are excluded.
                    medList = medicationList.Where(m => (m.StopDate == DateTime.MinValue || m.StopDate.Date >= DateTime.Now.Date) && m.NDC_ID.ToUpper().StartsWith("UDM"));
                }
                else
                {
                    // Stricter variant: a medication stopping today no longer counts, only one
                    // with no stop date or a stop date after today. The UDM prefix test is
                    // case-insensitive through ToUpper.
                    medList = medicationList.Where(m => (m.StopDate == DateTime.MinValue || m.StopDate.Date > DateTime.Now.Date) && m.NDC_ID.ToUpper().StartsWith("UDM"));
                }

                if (medList != null)
                {
                    String medName;
                    foreach (PatientMedication med in medList)
                    {
                        // The name follows the chart medication's own IsGenericSelected flag. The
                        // duplicate test compares this name, not the NDC, so two UDM meds with the
                        // same displayed name give one alert.
                        medName = med.IsGenericSelected ? med.GenericName : med.BrandName;
                        CreateUDMAlert(0, med.NDC_ID, medName, ref interactionProblemList);
                    }
                }
            }

            return interactionProblemList;
        }

        /// <summary>
        /// Check all patient's allergies for Unknown Drug Allergy Message(U2)
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <returns>A Collection of interaction problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformUDACheck(DURCriteria criteria)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            ClinicalChart chart = this.Session.GetContext<ClinicalContext>().Chart;

            if (chart != null)
            {
                IEnumerable<PatientAllergy> allergyList = chart.Allergies;

                // Only allergies whose AllergyTypeId is 5 are reported, one severity 0 alert each.
                // Allergies with the same description collapse into one, because CauseText and
                // WarningDetail are both built from the description.
                IEnumerable<PatientAllergy> allergyListDam = allergyList.Where(a => a.AllergyTypeId == 5);

                if (allergyListDam != null)
                {
                    foreach (PatientAllergy pa in allergyListDam)
                    {
                        CreateUDAAlert(0, pa, ref interactionProblemList);
                    }
                }
            }

            return interactionProblemList;
        }

        /// <summary>
        /// Check all patient's allege resolved for ineffective meds (AD2) rules based on excluded ones
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR Preferences to use</param>
        /// <returns>A collection of interaction problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformIneffectiveCheck(DURCriteria criteria, DURPreferences prefs)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            // The chart is only tested for presence; the allergy rows come from the data-access
            // layer for criteria.PersonId.
            ClinicalChart chart = this.Session.GetContext<ClinicalContext>().Chart;

            if (chart != null)
            {
                IEnumerable<PatientAllergy> allergyList = null;

                using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
                {
                    allergyList = service.Proxy.GetIneffectiveAllergies(criteria.PersonId);
                }

                // An ineffective-allergy row applies when its AllergyId text equals the prescribed
                // HICL sequence number and it is unresolved or resolved in the future; a row
                // resolved today counts only under IncludeStoppedToday. Example: HiclSeqNo 1234
                // matches AllergyId "1234" but not "01234".
                if (allergyList != null)
                {
                    // resloved after certain days 
                    allergyList = allergyList.Where(a => a.AllergyId == criteria.HiclSeqNo.ToString() && 
                        (a.DateResolved == DateTime.MinValue ||
                        (a.DateResolved.Date >= DateTime.Now.Date && prefs.IncludeStoppedToday) ||
                        (a.DateResolved.Date > DateTime.Now.Date && !prefs.IncludeStoppedToday)));
                    foreach (PatientAllergy pa in allergyList)
                    {
                        // CauseText wraps the allergy comment and the detail adds the onset date,
                        // so two rows count as distinct in the duplicate test when either the
                        // comment or the onset date differs.
                        CreateIneffectiveMedAlert(0, pa, ref interactionProblemList);
                    }
                }
            }

            return interactionProblemList;
        }

        /// <summary>
        /// When the medication is of NDC that starts with UDM (for unknown drug), the medication should be flagged to
        /// be reviewed.  This check is performed when the medication is about to be saved in order to flag the provider.
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR Preferences to use</param>
        /// <returns>List of interaction problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformNewMedUDMCheck(DURCriteria criteria, DURPreferences prefs)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            // Returns at most one severity 0 alert, and only when IsCheckUDM is on and the NDC
            // starts with UDM in any letter case; a null NdcId gives an empty list. A non-empty
            // result makes PerformDrugUtilizationReview skip the contraindication, drug-allergy
            // and drug-drug checks.
            if (prefs.IsCheckUDM && criteria.NdcId != null && criteria.NdcId.ToUpper().StartsWith("UDM"))
            {
                String medName = criteria.GenericIndicator ? criteria.GenericName : criteria.BrandName;
                CreateUDMAlert(0, criteria.NdcId, medName, ref interactionProblemList);
            }
            return interactionProblemList;
        }

        /// <summary>
        /// Pediatric Precautions Check
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR Preferences to use</param>
        /// <returns>A collection of interaction Problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformPediatricPrecautionsCheck(DURCriteria criteria, DURPreferences prefs)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            IEnumerable<PediatricPrecaution> precautionList = null;

            using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
            {
                // Precautions are looked up by the prescribed drug's GCN sequence number; their
                // MinAge and MaxAge are in days.
                precautionList = service.Proxy.GetPediatricPrecautions(criteria.GcnSeqNo);
            }

            if (precautionList != null)
            {
                // The range is inclusive at both ends: a patient aged 365 days matches a
                // precaution with MinAge 0 and MaxAge 365. Each matching precaution becomes an
                // alert carrying its own severity.
                precautionList = precautionList.Where(p => criteria.PatientAgeInDays >= p.MinAge && criteria.PatientAgeInDays <= p.MaxAge);

                foreach (PediatricPrecaution p in precautionList)
                {
                    CreatePediatricPrecautionAlert(p, criteria, ref interactionProblemList);
                }
            }
            return interactionProblemList;
        }

        /// <summary>
        /// Geriatric Precautions Check
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR Preferences to use</param>
        /// <returns>A collection of interaction Problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformGeriatricPrecautionsCheck(DURCriteria criteria, DURPreferences prefs)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            IEnumerable<GeriatricPrecaution> precautionList = null;

            // The test is strictly greater than GeriatricAge: with the default 65, a patient aged
            // 65 gets no geriatric check and one aged 66 does. Every precaution returned for the
            // GCN then becomes an alert, with no further age filter.
            if (criteria.PatientAgeInYears > prefs.GeriatricAge)
            {
                using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
                {
                    precautionList = service.Proxy.GetGeriatricPrecautions(criteria.GcnSeqNo);
                }

                if (precautionList != null)
                {
                    foreach (GeriatricPrecaution p in precautionList)
                    {
                        CreateGeriatricPrecautionAlert(p, criteria, ref interactionProblemList);
                    }
                }
            }

            return interactionProblemList;
        }

        /// <summary>
        /// This methods returns list of cancelled DUR Alerts/Override for the provider
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<string> GetAuditOverrideList(Guid providerId)
        {
            IEnumerable<string> DURAlertList = null;
            // A fresh in-process data-access service is created and disposed for this single call,
            // the same pattern every data read in this class follows.
            using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
            {
                DURAlertList = service.Proxy.GetAuditOverrideList(providerId);
            }

            return DURAlertList;
        }

        /// <summary>
        /// This methods creates DUR cancel audit on Rx, Renew, Changes, Stop or delete
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Guid CreateDURCancelAudit(DURCriteria criteria, string reasonText, Guid transactionId)
        {
            string cause = string.Empty;
            string causeText = string.Empty;

            if (criteria != null)
            {
                // The cause key has the form UniqueId|NDC|GCN, with an empty middle field when
                // NdcId is null. Example: UniqueId U, no NDC and GCN 42 give "U||42".
                causeText = string.Format("{0}|{1}|{2}", criteria.UniqueId, criteria.NdcId != null ? criteria.NdcId : string.Empty, criteria.GcnSeqNo.ToString());
                cause = criteria.GenericIndicator ? criteria.GenericName : criteria.BrandName;
            }

            // GenerateDURCancelAudit takes cause before causeText, so the pipe-joined key is
            // stored as the problem's Cause and the drug name as its CauseText. The returned id is
            // the patient's id unless that id is Guid.Empty.
            return this.GenerateDURCancelAudit(criteria.PersonId, causeText, cause, reasonText, transactionId);
        }

        /// <summary>
        /// This methods creates DUR cancel audit on allergy add, change stop, delete or inactive
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Guid CreateDURAllergyCancelAudit(Guid personId, string allergyId, string reasonText, Guid transactionId)
        {
            // The allergy id fills both Cause and CauseText of the cancellation record.
            return this.GenerateDURCancelAudit(personId, allergyId, allergyId, reasonText, transactionId);
        }
                
        /// <summary>
        /// This methods creates DUR cancel audit on diagnosis related alerts
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Guid CreateDURDiagnosisCancelAudit(Guid personId, string icd9Code, string reasonText, Guid transactionId)
        {
            // The diagnosis code fills both Cause and CauseText of the cancellation record.
            return this.GenerateDURCancelAudit(personId, icd9Code, icd9Code, reasonText, transactionId);
        }

        /// <summary>
        /// This methods creates DUR Audit details to the log.dm_alert_details & log.dm_alert table
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public DURAuditInformation CreateDURAudit(IEnumerable<DrugInteractionProblem> problemList, Guid transactionId)
        {
            DURAuditInformation durAudit = new DURAuditInformation();
            // One new audit id groups every row written for this list.
            Guid durAuditId = Guid.NewGuid();
            int auditMask = 0;

            // Get the alert type mask
            foreach(DrugInteractionProblem dip in problemList)
            {
                // Adds the integer value of each problem's WarningType. If the enum values are
                // distinct bit flags, the sum equals their bitwise OR only while each type occurs
                // once; two problems of one type add its value twice. An empty list gives mask 0
                // and writes no rows, yet a new AuditId is still returned.
                auditMask = auditMask + (int)dip.WarningType;
            }

            // save all the information in log.dm_alert and log.dm_alert_details
            SaveDURAudit(problemList, durAuditId, transactionId);
            durAudit.AuditId = durAuditId;
            durAudit.AuditMask = auditMask;

            return durAudit;
        }

        /// <summary>
        /// Performs the Drug to allergy check on the patient.  A patient's allergies are matched against the Medication being checked.
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR-Preference to be used</param>
        /// <returns>A Collection of interaction problems</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformDrugToAllergyCheck(DURCriteria criteria, DURPreferences prefs)
        {
            // create a list of DII to be returned
            List<DrugInteractionProblem> drugInteractionProblemList = new List<DrugInteractionProblem>();

            // Without a chart in the session, no drug-to-allergy problem is produced at all.
            ClinicalChart chart = this.Session.GetContext<ClinicalContext>().Chart;
            if (chart != null)
            {
                IEnumerable<DrugAllergyMaster> patientAllergyDAMList = null;
                IEnumerable<DrugAllergyMaster> checkingDAMList = null;
                IEnumerable<DrugAllergyMaster> checkingDAMList1 = null;

                using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
                {
                    // Builds the prescribed drug's ingredient rows from the in-memory ListCache.
                    // It keeps entries whose ListSequenceNumber equals the HICL and left-joins
                    // them to ingredient codes to get each code's sequence number and root. The
                    // query is deferred: it is evaluated at Any() and again at the foreach,
                    // creating new DrugAllergyMaster objects each time, and it does not use the
                    // data-access service around it.
                    checkingDAMList = from a in ListCache.Lists.IngredientToListEntries
                                      where (a.ListSequenceNumber == criteria.HiclSeqNo)
                                      join c in ListCache.Lists.IngredientCodes on a.IngredientCodeSequenceNumber equals c.SequenceNumber into temp
                                      from c in temp.DefaultIfEmpty()
                                      select new DrugAllergyMaster()
                                      {
                                          HicSeqn = c.SequenceNumber,
                                          HicRoot = c.IngredientCodeRoot,
                                      };
                    // Drug-side DAM rows for the same HICL, read from the database and compared
                    // below against the patient's allergy DAM rows.
                    checkingDAMList1 = service.Proxy.GetMedicationDAMList(criteria.HiclSeqNo);
                    
                    patientAllergyDAMList = service.Proxy.GetPatientAllergyDAMList(criteria.PersonId);
                }
                // Check for Blank Allergies and Allergy Multum returning blanks
                if (checkingDAMList != null && checkingDAMList.Any())
                {
                    // Nested loop comparing each ingredient with each chart allergy that has a
                    // non-empty id. A text match on the ingredient's sequence number or root, for
                    // an allergy of AllergyTypeId 1, gives a severity 1 problem. The allergy's id
                    // and description are copied onto the ingredient row so the problem names the
                    // allergy.
                    foreach (DrugAllergyMaster dam in checkingDAMList)
                    {
                        foreach (PatientAllergy patAllergy in chart.Allergies)
                        {
                            if (!String.IsNullOrEmpty(patAllergy.AllergyId))
                            {
                                if (patAllergy.AllergyId == dam.HicSeqn.ToString() ||
                                    patAllergy.AllergyId == dam.HicRoot.ToString())
                                {
                                    if (patAllergy.AllergyTypeId == 1)
                                    {
                                        dam.AllergyId = patAllergy.AllergyId;
                                        dam.Description = patAllergy.Description;

                                        CreateDrugToAllergyProblem(1, dam, prefs, ref drugInteractionProblemList, true);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no ingredient rows for this HICL (including a HICL of 0 or less), the
                    // drug itself is reported with severity -1. Its HICL becomes the Cause and its
                    // displayed name the description; -1 selects the default description text in
                    // CreateDrugToAllergyProblem.
                    string causeText = criteria.GenericIndicator ? criteria.GenericName : criteria.BrandName;
                    DrugAllergyMaster dam = new DrugAllergyMaster();
                    dam.AllergyId = criteria.HiclSeqNo.ToString();
                    dam.Description = causeText;
                    CreateDrugToAllergyProblem(-1, dam, prefs, ref drugInteractionProblemList, true);
                }

                // Runs in both branches. The database DAM rows are matched by hierarchy, group and
                // cross-sensitivity, which can add severity 1 to 3 problems next to the ingredient
                // matches above. Problems with identical text, severity and type are added once.
                DrugToAllergyCheck(patientAllergyDAMList, checkingDAMList1, prefs, ref drugInteractionProblemList, prefs.IncludeStoppedToday, true);
            }
            
            return drugInteractionProblemList;
        }

        /// <summary>
        /// Performs the Allergy to drug check against the patient's medications
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR Preferences to use</param>
        /// <returns>List of DrugInteractionProblem</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformAllergyToDrugCheck(IEnumerable<DURAllergyCriteria> criteria, DURPreferences prefs)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();

            IEnumerable<DrugAllergyMaster> allergyToDrugInteractions = null;
            // Each criteria item is checked on its own. Items whose AllergyId is not an integer,
            // or whose AllergyTypeId is neither 1 nor 3, produce nothing.
            foreach (DURAllergyCriteria item in criteria)
            {
                int allergyId = 0;
                if (int.TryParse(item.AllergyId, out allergyId))
                {
                    // allergy
                    if (item.AllergyTypeId == 1 || item.AllergyTypeId == 3)
                    {
                        using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
                        {
                            // Fetches the DAM rows linked to this allergy; AllergyToDrugCheck then
                            // compares them with every active medication in the session chart.
                            allergyToDrugInteractions = service.Proxy.GetAllergyToDrugInteractions(allergyId);
                        }
                        if (allergyToDrugInteractions != null)
                        {
                            AllergyToDrugCheck(item.PersonId, allergyToDrugInteractions, prefs, ref interactionProblemList, prefs.IncludeStoppedToday);
                        }
                    }
                }
            }
            return interactionProblemList;
        }

        /// <summary>
        /// Performs the Drug to Drug check on a patient. A patient's medications are matched against the medication being checked.
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR/Preferences to use</param>
        /// <returns>List of DII without Interaction Problem Text</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformDrugToDrugCheck(DURCriteria criteria, DURPreferences prefs)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            IEnumerable<DrugInteraction> drugInteractionList = null;

            using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
            {
                // Get all active drugs for the patient.  This list of drugs is matched against the one being checked.
                drugInteractionList = service.Proxy.GetPatientDrugInteractionList(criteria.PersonId, criteria.GcnSeqNo);
            }

            if (drugInteractionList != null)
            {
                // Stop-date filter on the interacting drugs. Severity comes from each row's Level,
                // so levels outside 1, 2, 3 and 9 get the default detail text.
                drugInteractionList = drugInteractionList.Where(d => 
                    (d.DateStopped == DateTime.MinValue) ||
                    (d.DateStopped.Date > DateTime.Now.Date && !prefs.IncludeStoppedToday) ||
                    (d.DateStopped.Date >= DateTime.Now.Date && prefs.IncludeStoppedToday)
                    );

                // For each drug in the list returned we need to see if it is in the patients list as well
                foreach (DrugInteraction patMedItem in drugInteractionList)
                {
                    CreateDrugToDrugProblem(patMedItem, ref interactionProblemList, prefs.TextRequiredForDrug);
                }
            }
            return interactionProblemList;
        }

        /// <summary>
        /// Performs contraindication check of the medication against the patient's diagnoses.
        /// </summary>
        /// <param name="criteria">Criteria to use</param>
        /// <param name="prefs">DUR/Preferences to use</param>
        /// <returns>List of DrugInteractionProblem</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformContraindicationsCheck(DURCriteria criteria, DURPreferences prefs)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            // Runs only when CheckContraindications is on and the session chart holds at least one
            // diagnosis; with no diagnoses, the data-access layer is not called.
            if (prefs.CheckContraindications)
            {
                IEnumerable<Contraindication> patContraIndList = null;
                ClinicalChart chart = this.Session.GetContext<ClinicalContext>().Chart;

                if (chart != null && chart.Diagnosis != null && chart.Diagnosis.Count() > 0)
                {
                    using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
                    {
                        // The GCN sequence number is passed as text, together with the NDC.
                        patContraIndList = service.Proxy.GetByPatientIdAndNewDiagnosis(criteria.PersonId, criteria.GcnSeqNo.ToString(), criteria.NdcId);
                    }

                    if (patContraIndList != null)
                    {
                        // Keeps rows whose EndDate is unset or in the future; a row ending today
                        // is kept only under IncludeStoppedToday.
                        patContraIndList = patContraIndList.Where(m => (m.EndDate == DateTime.MinValue) ||
                                                                       (m.EndDate.Date >= DateTime.Now.Date && prefs.IncludeStoppedToday) || 
                                                                       (m.EndDate.Date > DateTime.Now.Date && !prefs.IncludeStoppedToday));
                        
                        foreach (Contraindication patConInd in patContraIndList)
                        {
                            // SelectedGeneric is set from the prescription's GenericIndicator
                            // before the problem is built, because GenerateWarning uses it to
                            // choose the drug name in the warning detail. CauseText instead
                            // follows criteria.IsGenericOK.
                            patConInd.SelectedGeneric = criteria.GenericIndicator;
                            this.CreateContraIndicationProblem(patConInd, criteria, chart.Diagnosis, prefs, ref interactionProblemList);
                        }
                    }
                }
            }
            return interactionProblemList;
        }

        /// <summary>
        /// Performs contraindication check for all medications.
        /// </summary>
        /// <param name="patientDiagnosis">pass removed diagnosis</param>
        /// <param name="prefs">DUR Preferences to use</param>
        /// <returns>List of DrugInteractionProblem</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteractionProblem> PerformContraindicationsCheckForAllMeds(PatientDiagnosis patientDiagnosis, DURPreferences prefs)
        {
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            Guid patientId = patientDiagnosis.PersonId;
            using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
            {
                // Looks up contraindications by patient and diagnosis code, across the patient's
                // medications rather than a single drug.
                IEnumerable<Contraindication> patContraIndList = service.Proxy.GetByDiagnosisCode(patientDiagnosis.PersonId, patientDiagnosis.Icd9cmCodeId);
                patContraIndList = patContraIndList.Where(c => 
                                                            (c.EndDate == DateTime.MinValue) ||
                                                            (c.EndDate.Date >= DateTime.Now.Date && prefs.IncludeStoppedToday) ||
                                                            (c.EndDate.Date > DateTime.Now.Date && !prefs.IncludeStoppedToday));
                if (patContraIndList != null)
                {
                    foreach (Contraindication patConInd in patContraIndList)
                    {
                        // Description is overwritten with the diagnosis's user description, which
                        // the no-criteria overload of CreateContraIndicationProblem passes to
                        // GenerateWarning as the diagnosis text.
                        patConInd.Description = patientDiagnosis.UserDescription;
                        this.CreateContraIndicationProblem(patConInd, prefs, ref interactionProblemList);
                    }
                }
            }
            return interactionProblemList;
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when any chart medication shares the criteria's GCN sequence number; an empty list
        /// gives false.
        /// </summary>
        private bool IsDuplicateMedication(IEnumerable<PatientMedication> medicationList, DURCriteria criteria)
        {
            IEnumerable<PatientMedication> dupMeds = medicationList.Where(s => s.GCN_SeqNo == criteria.GcnSeqNo);
            return ((dupMeds != null) && (dupMeds.Count() > 0));
        }
       
        /// <summary>
        /// Severity is fixed at 2 and Cause is the matching chart entry's GCN, while the warning
        /// detail names the drug being prescribed.
        /// </summary>
        private void CreateDuplicateMedProblem(PatientMedication patMedItem, DURCriteria criteria, ref List<DrugInteractionProblem> interactionProblemList, bool textRequiredForDuplicateMedication)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();
            interactionProblem.Description = Resources.DUR_DESC_DUPLICATE;
            interactionProblem.IsRequired = textRequiredForDuplicateMedication;
            interactionProblem.Cause = patMedItem.GCN_SeqNo.ToString();
            interactionProblem.CauseText = patMedItem.IsGenericSelected ? patMedItem.GenericName : patMedItem.BrandName;
            interactionProblem.Warning = Resources.DUR_DESC_DUPLICATE;
            interactionProblem.WarningType = WarningType.DrugDuplicate;
            interactionProblem.EventType = EventType.DrugDuplicate;
            interactionProblem.SeverityLevel = 2;
            // Concatenation binds tighter than the conditional, so a generic prescription shows
            // only the generic name and a brand one shows "Brand (Generic)". Example: brand X with
            // generic y gives "X (y)".
            string warning = string.Format(Resources.DUR_WARNING_DETAIL_DUPLICATE, 
                                criteria.GenericIndicator ? criteria.GenericName : criteria.BrandName + " (" + criteria.GenericName + ")");
            interactionProblem.WarningDetail = warning;
            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }
        }

        /// <summary>
        /// Builds an unknown-drug alert that never requires reason text; a null NDC becomes Cause
        /// "0".
        /// </summary>
        private void CreateUDMAlert(int severityLevel, string ndc, string medName, ref List<DrugInteractionProblem> interactionProblemList)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();
            string warning = string.Format(Resources.DUR_WARNING_DETAIL_UDM, medName);

            interactionProblem.SeverityLevel = severityLevel;
            interactionProblem.Cause = ndc == null ? "0" : ndc;
            interactionProblem.CauseText = medName;
            interactionProblem.WarningType = WarningType.UDMAlert;
            interactionProblem.EventType = EventType.UDMAlert;
            interactionProblem.Warning = Resources.DUR_WARNING_UDM;
            interactionProblem.Description = Resources.DUR_DESC_UDM;
            interactionProblem.IsRequired = false;
            interactionProblem.WarningDetail = warning;
            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }
        }

        /// <summary>
        /// Cause is the allergy id, and both CauseText and the detail come from the allergy
        /// description.
        /// </summary>
        private void CreateUDAAlert(int severityLevel, PatientAllergy pa, ref List<DrugInteractionProblem> interactionProblemList)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();
            string warning = string.Format(Resources.DUR_WARNING_DETAIL_UDA, pa.Description);

            interactionProblem.SeverityLevel = severityLevel;
            interactionProblem.Cause = pa.AllergyId;
            interactionProblem.CauseText = pa.Description;
            interactionProblem.WarningType = WarningType.UDAAlert;
            interactionProblem.EventType = EventType.UDAAlert;
            interactionProblem.Warning = Resources.DUR_WARNING_UDA;
            interactionProblem.Description = Resources.DUR_DESC_UDA;
            interactionProblem.IsRequired = false;
            interactionProblem.WarningDetail = warning;
            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }
        }

        private void CreateIneffectiveMedAlert(int severityLevel, PatientAllergy pa, ref List<DrugInteractionProblem> interactionProblemList)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();
            // ToShortDateString formats the onset date in the current culture, so the detail text
            // varies with the server's culture settings.
            string warning = string.Format(Resources.DUR_WARNING_DETAIL_INEFFECTIVE, pa.AllergyComment, pa.DateOnset.ToShortDateString());

            interactionProblem.SeverityLevel = severityLevel;
            interactionProblem.Cause = pa.AllergyId;
            interactionProblem.CauseText = string.Format(Resources.DUR_CAUSE_TEXT_INEFFECTIVE, pa.AllergyComment);
            interactionProblem.WarningType = WarningType.IneffectiveMedAlert;
            interactionProblem.EventType = EventType.IneffectiveMedAlert;
            interactionProblem.Warning = Resources.DUR_WARNING_INEFFECTIVE;
            interactionProblem.Description = Resources.DUR_DESC_INEFFECTIVE;
            interactionProblem.IsRequired = false;
            interactionProblem.WarningDetail = warning;
            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }
        }

        /// <summary>
        /// Severity copies the precaution's level. The headline starts with a level-specific text
        /// and ends with an age range phrased in months, months to years, years or days.
        /// </summary>
        private void CreatePediatricPrecautionAlert(PediatricPrecaution precaution, DURCriteria criteria, ref List<DrugInteractionProblem> interactionProblemList)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();
            
            interactionProblem.SeverityLevel = precaution.SeverityLevel;
            interactionProblem.Cause = criteria.GcnSeqNo.ToString();
            interactionProblem.CauseText = criteria.GenericIndicator ? criteria.GenericName : criteria.BrandName;
            interactionProblem.IsRequired = false;
            interactionProblem.WarningType = WarningType.PediatricPrecaution;
            interactionProblem.EventType = EventType.PediatricPrecaution;
            interactionProblem.Description = Resources.DUR_DESC_PED_PRECAUTION;

            // generate warning based on severity level
            StringBuilder sbWarning = new StringBuilder();

            switch (precaution.SeverityLevel)
            {
                case 1:
                    sbWarning.Append(Resources.DUR_WARNING_PED_PRECAUTION_SL_1);
                    break;
                case 2:
                    sbWarning.Append(Resources.DUR_WARNING_PED_PRECAUTION_SL_2);
                    break;
                case 3:
                    sbWarning.Append(Resources.DUR_WARNING_PED_PRECAUTION_SL_3);
                    break;
                default:
                    sbWarning.Append(Resources.DUR_WARNING_PED_PRECAUTION_SL_DEFAULT);
                    break;
            }

            // Ages are converted only when they fall on whole months or years (see GetAgeInMonths
            // and GetAgeInYears). Example: MinAge 30 and MaxAge 180 give 1 and 6 months and take
            // this first branch.
            if (this.GetAgeInMonths(precaution.MinAge) >= 0 && this.GetAgeInMonths(precaution.MaxAge) > 0 && this.GetAgeInYears(precaution.MinAge) == 0 && this.GetAgeInYears(precaution.MaxAge) <= 1)
            {
                sbWarning.Append(string.Format(Resources.DUR_WARNING_PED_PRECAUTION_END_MM, this.GetAgeInMonths(precaution.MinAge).ToString(), this.GetAgeInMonths(precaution.MaxAge).ToString()));
            }
            else if (this.GetAgeInMonths(precaution.MinAge) > 0 && this.GetAgeInYears(precaution.MinAge) == 0 && this.GetAgeInYears(precaution.MaxAge) > 1)
            {
                // Example: with MinAge 60 and MaxAge 1095, months of 1095 is 0 (1095 % 30 is 15),
                // so the first branch fails and "2 months to 3 years" is used.
                sbWarning.Append(string.Format(Resources.DUR_WARNING_PED_PRECAUTION_END_MY, this.GetAgeInMonths(precaution.MinAge).ToString(), this.GetAgeInYears(precaution.MaxAge).ToString()));
            }
            else if (this.GetAgeInYears(precaution.MinAge) >= 0 && this.GetAgeInYears(precaution.MaxAge) > 0)
            {
                // Example: with MinAge 0 and MaxAge 365, months of 365 is 0, so the first two
                // branches fail and years gives 0 to 1.
                sbWarning.Append(string.Format(Resources.DUR_WARNING_PED_PRECAUTION_END_YY, this.GetAgeInYears(precaution.MinAge).ToString(), this.GetAgeInYears(precaution.MaxAge).ToString()));
            }
            else
            {
                // Falls back to raw days when no whole conversion applies. Example: MinAge 10 and
                // MaxAge 20 give 10 to 20 days.
                sbWarning.Append(string.Format(Resources.DUR_WARNING_PED_PRECAUTION_END_DD, precaution.MinAge.ToString(), precaution.MaxAge.ToString()));
            }

            interactionProblem.Warning = sbWarning.ToString();
            // The detail is the precaution text itself, so the duplicate test tells apart
            // precautions that share level and headline by that text.
            interactionProblem.WarningDetail = precaution.Precaution;

            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }
        }

        /// <summary>
        /// No SeverityLevel is set here, so geriatric problems keep whatever DrugInteractionProblem
        /// sets by default; the precaution's level only picks the headline text.
        /// </summary>
        private void CreateGeriatricPrecautionAlert(GeriatricPrecaution precaution, DURCriteria criteria, ref List<DrugInteractionProblem> interactionProblemList)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();

            // DII Cause
            interactionProblem.Cause = criteria.GcnSeqNo.ToString();
            interactionProblem.CauseText = criteria.GenericIndicator ? criteria.GenericName : criteria.BrandName;
            interactionProblem.Description = Resources.DUR_DESC_GER_PRECAUTION;
            interactionProblem.IsRequired = false;
            interactionProblem.WarningType = WarningType.GeriatricPrecaution;
            interactionProblem.EventType = EventType.GeriatricPrecaution;

            // generate warning based on severity level
            StringBuilder sbWarning = new StringBuilder();

            string medName = criteria.GenericIndicator ? criteria.GenericName : criteria.BrandName;
            switch (precaution.SeverityLevel)
            {
                case 1:
                    sbWarning.Append(string.Format(Resources.DUR_WARNING_GER_PRECAUTION_SL_1, medName));
                    break;
                case 2:
                    sbWarning.Append(string.Format(Resources.DUR_WARNING_GER_PRECAUTION_SL_2, medName));
                    break;
                default:
                    // For levels other than 1 and 2, the default text is formatted with the level
                    // number instead of the drug name.
                    sbWarning.Append(string.Format(Resources.DUR_WARNING_GER_PRECAUTION_SL_DEFAULT, precaution.SeverityLevel.ToString()));
                    break;
            }

            // Get organs in precaution to append to the warning string
            sbWarning.Append("\n");
            // Organ list: each flagged organ system is appended, followed by ", ".
            sbWarning.Append(Resources.DUR_WARNING_GER_PRECAUTION_ORGAN_SYSTEM);
            if(precaution.RenalIndicator)
            {
                sbWarning.Append(Resources.DUR_WARNING_GER_PRECAUTION_RNL);
                sbWarning.Append(", ");
            }
            if (precaution.HepaticIndicator)
            {
                sbWarning.Append(Resources.DUR_WARNING_GER_PRECAUTION_HEP);
                sbWarning.Append(", ");
            }
            if (precaution.CardiovascularIndicator)
            {
                sbWarning.Append(Resources.DUR_WARNING_GER_PRECAUTION_CARD);
                sbWarning.Append(", ");
            }
            if (precaution.PulmonaryIndicator)
            {
                sbWarning.Append(Resources.DUR_WARNING_GER_PRECAUTION_PULM);
                sbWarning.Append(", ");
            }
            if (precaution.NeurologicIndicator)
            {
                sbWarning.Append(Resources.DUR_WARNING_GER_PRECAUTION_NEUR);
                sbWarning.Append(", ");
            }
            if (precaution.EndocrineIndicator)
            {
                sbWarning.Append(Resources.DUR_WARNING_GER_PRECAUTION_END);
                sbWarning.Append(", ");
            }
            // Removes the trailing ", " left by the last organ appended before the period is
            // added. Example: with two organs flagged the text ends in "<first>, <second>, ", and
            // the last two characters are cut.
            if(sbWarning.ToString().Substring(sbWarning.Length - 2, 1) == ",")
            {
                sbWarning.Remove(sbWarning.Length - 2, 2);
            }

            sbWarning.Append(".");

            interactionProblem.Warning = sbWarning.ToString();
            interactionProblem.WarningDetail = precaution.Comment;

            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }
        }

        /// <summary>
        /// Returns a month count only for day counts that are an exact multiple of 30 or one day
        /// short of one; anything else, and anything under 30, gives 0. Examples: 60 gives 2; 59
        /// gives 2 (59 % 30 = 29, round(1.97) = 2); 45 gives 0; 20 gives 0.
        /// </summary>
        private int GetAgeInMonths(int ageInDays)
        {
            if (ageInDays >= 30)
            {
                // check to see if day divide by 30 == 0 (30 days) or 29 (31 days/leap year)
                if ((ageInDays % 30 == 0) || (ageInDays % 30 == 29))
                {
                    // Decimal division before rounding keeps the fraction, and with remainder 29
                    // the quotient sits just below the next whole month, so it rounds up.
                    return (int)Math.Round((decimal)ageInDays / 30);
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Same rule in years with 365: 730 gives 2; 729 gives 2 (729 % 365 = 364); 365 gives 1;
        /// 500 gives 0. A range below 365 days yields 0 years, which the pediatric wording branches
        /// rely on.
        /// </summary>
        private int GetAgeInYears(int ageInDays)
        {
            if (ageInDays >= 365)
            {
                // check to see if day divide by 365 == 0 (365 days) or 364 (366 days/leap year)
                if ((ageInDays % 365 == 0) || (ageInDays % 365 == 364))
                {
                    return (int)Math.Round((decimal)ageInDays / 365);
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Writes one audit row per problem, all under the same audit and transaction ids, and
        /// opens a fresh data-access service for every row. It returns true once all calls
        /// complete; an exception from any call ends the loop.
        /// </summary>
        private bool SaveDURAudit(IEnumerable<DrugInteractionProblem> dipList, Guid auditId, Guid transactionId)
        {
            foreach (DrugInteractionProblem dip in dipList)
            {
                using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
                {
                    service.Proxy.AddMedDURAudit(dip, auditId, transactionId);
                }
            }
            return true;
        }

        private Guid GenerateDURCancelAudit(Guid personId, string cause, string causeText, string reasonText, Guid transactionId)
        {
            // create DII
            DrugInteractionProblem dip = new DrugInteractionProblem();
            // The cancellation is recorded as a required, displayed problem that carries the
            // user's reason as OverrideText and the session user as creator.
            dip.IsRequired = true;
            dip.Display = true;           
            // The headline is a fixed English string, whereas every other problem takes its
            // headline from resources.
            dip.Warning = "Rx Cancelled in DUR";
            dip.EventType = EventType.DURCancelled;
            dip.Cause = cause;
            dip.CauseText = causeText;
            dip.OverrideText = reasonText;
            dip.CreatedBy = this.Session.UserId;

            // Create DII List
            List<DrugInteractionProblem> interactionProblemList = new List<DrugInteractionProblem>();
            interactionProblemList.Add(dip);

            // Use the person id as audit id, or a new one when it is empty
            Guid durAuditId = personId;
            if (durAuditId == Guid.Empty)
                durAuditId = Guid.NewGuid();

            // save information in log.dm_alert and log.dm_alert_details
            this.SaveDURAudit(interactionProblemList, durAuditId, transactionId);
            // Callers get back the patient id, or the newly generated id, as the audit id.
            return durAuditId;
        }
        /// <summary>
        /// isDrugToAllergy chooses between the drug-to-allergy texts, with the allergy id as Cause,
        /// and the allergy-to-drug texts, with the description as Cause. Severities 1, 2, 3 and -1
        /// each select a description; any other level leaves Description unset.
        /// </summary>
        private void CreateDrugToAllergyProblem(int severityLevel, DrugAllergyMaster dam, DURPreferences prefs, ref List<DrugInteractionProblem> interactionProblemList, bool isDrugToAllergy)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();

            interactionProblem.SeverityLevel = severityLevel;
            interactionProblem.IsRequired = prefs.TextRequiredForAllergy;
            if (isDrugToAllergy)
            {
                interactionProblem.Cause = dam.AllergyId;
            }
            else
            {
                interactionProblem.Cause = dam.Description;
            }
            interactionProblem.WarningType = WarningType.DrugAllergy;
            interactionProblem.EventType = EventType.DrugAllergy;
            if (isDrugToAllergy)
            {
                interactionProblem.Warning = string.Format(Resources.DUR_WARNING_DRUG_TO_ALLERGY, dam.Description == null ? string.Empty : "- " + dam.Description);
            }
            else
            {
                interactionProblem.Warning = string.Format(Resources.DUR_WARNING_ALLERGY_TO_DRUG, dam.Description == null ? string.Empty : "- " + dam.Description);
            }
            interactionProblem.OverrideText = string.Empty;
            switch (severityLevel)
            {
                case 1:
                    interactionProblem.Description = Resources.DUR_DESC_DRUG_TO_ALLERGY_SEV_1;
                    break;
                case 2:
                    interactionProblem.Description = Resources.DUR_DESC_DRUG_TO_ALLERGY_SEV_2;
                    break;
                case 3:
                    interactionProblem.Description = Resources.DUR_DESC_DRUG_TO_ALLERGY_SEV_3;
                    break;
                case -1:
                    interactionProblem.Description = Resources.DUR_DESC_DRUG_TO_ALLERGY_DEFAULT;
                    break;
            }

            // Severity -1 (no ingredient data) puts the bare description in the detail instead of
            // a formatted sentence.
            if (severityLevel == -1)
            {
                interactionProblem.WarningDetail = dam.Description;
                interactionProblem.CauseText = dam.Description;
            }
            else
            {
                if (isDrugToAllergy)
                {
                    interactionProblem.WarningDetail = string.Format(Resources.DUR_WARNING_DETAIL_DRUG_TO_ALLERGY, dam.Description);
                }
                else
                {
                    interactionProblem.WarningDetail = string.Format(Resources.DUR_WARNING_DETAIL_ALLERGY_TO_DRUG, dam.Description);
                }
                interactionProblem.CauseText = dam.Description;
            }
            // The detail always ends with ".\r\n" and the severity description. For severity -1
            // with description D, that gives D + ".\r\n" + the default text.
            interactionProblem.WarningDetail = interactionProblem.WarningDetail + ".\r\n" + interactionProblem.Description;

            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }
        }

        /// <summary>
        /// Allergy-to-drug direction: the allergy's DAM rows are checked against the DAM rows of
        /// every active medication in the session chart, with one data-access call per medication.
        /// </summary>
        private void AllergyToDrugCheck(Guid personId, IEnumerable<DrugAllergyMaster> checkingDAMList, DURPreferences prefs, ref List<DrugInteractionProblem> drugInteractionProblems, bool includeStoppedToday)
        {
            // get active medications with same gcn_seqno
            if (checkingDAMList != null)
            {
                ClinicalChart chart = this.Session.GetContext<ClinicalContext>().Chart;
                ServerDateTime serverDateTime = null;
                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    // Server time, converted to the session's time zone, sets the stop-date cutoff
                    // here, whereas the other checks use the local DateTime.Now.
                    serverDateTime = new ServerDateTime(client.TimeZoneDbHelper, client.TimeZoneDbHelper.ServerNow, this.Session.TimeZone);
                }

                if (chart != null)
                {
                    IEnumerable<PatientMedication> patientMedList = chart.Medications;

                    // StopDate is compared, time of day included, against midnight of the server
                    // date. Example: a stop at 15:00 today is later than today's midnight, so it
                    // passes the first date clause even when includeStoppedToday is false.
                    patientMedList = patientMedList.Where(m => m.StopDate == DateTime.MinValue ||
                                    (m.StopDate > serverDateTime.ServerTime.Date && !includeStoppedToday) ||
                                    (m.StopDate >= serverDateTime.ServerTime.Date && includeStoppedToday == true)
                                    );

                    foreach (PatientMedication pm in patientMedList)
                    {
                        IEnumerable<DrugAllergyMaster> patientAllergyDAMList = null;

                        using (InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess> service = new InProcService<DrugUtilizationReviewDataAccess, IDrugUtilizationReviewDataAccess>())
                        {
                            patientAllergyDAMList = service.Proxy.GetDrugToAllergyInteractions(pm.HICLSeqNo);
                        }

                        if (patientAllergyDAMList != null)
                        {
                            // The roles swap here. The medication's DAM rows take the
                            // patient-allergy slot and the allergy's rows take the checking slot,
                            // and drugToAllergyCheck is false, so the allergy-to-drug texts and
                            // the description-based Cause are used.
                            this.DrugToAllergyCheck(patientAllergyDAMList, checkingDAMList, prefs, ref drugInteractionProblems, includeStoppedToday, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both lists must be non-empty. For each unresolved row of the first list, the best match
        /// over the second list sets the severity: 1 for an exact HICL or root match, otherwise 2
        /// for the same allergy group, otherwise 3 for the same cross-sensitivity. No match gives
        /// no problem.
        /// </summary>
        private void DrugToAllergyCheck(IEnumerable<DrugAllergyMaster> patientAllergyDAMList, IEnumerable<DrugAllergyMaster> checkingDAMList, DURPreferences prefs, ref List<DrugInteractionProblem> drugInteractionProblems, bool includeStoppedToday,bool drugToAllergyCheck)
        {
            if (patientAllergyDAMList != null && patientAllergyDAMList.Count() > 0
                && checkingDAMList != null && checkingDAMList.Count() > 0)
            {
                // Keeps rows that are unresolved or resolved after today. A row resolved today
                // stays only under includeStoppedToday, and there its full time value is compared
                // with today's midnight.
                IEnumerable<DrugAllergyMaster> recordset =
                    patientAllergyDAMList.Where(pa =>
                        (pa.DateResolved == DateTime.MinValue) ||
                        (pa.DateResolved.Date > DateTime.Now.Date && !includeStoppedToday) ||
                        (pa.DateResolved >= DateTime.Now.Date && includeStoppedToday));

                foreach (DrugAllergyMaster patAllergy in recordset)
                {
                    int severityLevel = 0;

                    // Level 1 can never drop back: the group branch requires a level other than 1
                    // and the cross-sensitivity branch requires level 0, so the lowest level
                    // matched wins. Example: a group match gives 2, a later exact match gives 1,
                    // and a later cross-sensitivity match leaves it at 1.
                    foreach (DrugAllergyMaster drugAD in checkingDAMList)
                    {
                        //If there is an exact match on the HICL the check is complete. On the BlackList Design meeting defect 18398
                        if (patAllergy.HicSeqn == drugAD.HicSeqn || patAllergy.HicRoot == drugAD.HicSeqn)
                        {
                            severityLevel = 1;
                        }
                        else if (patAllergy.AllergyGroup == drugAD.AllergyGroup && severityLevel != 1) //Defect 30647
                        {
                            severityLevel = 2;
                        }
                        else if (patAllergy.CrossSensitivity == drugAD.CrossSensitivity && severityLevel == 0)
                        {
                            severityLevel = 3;
                        }
                    }
                    
                    if (severityLevel > 0)
                    {
                        // The problem describes the first-list row, whose id or description
                        // becomes the Cause.
                        this.CreateDrugToAllergyProblem(severityLevel, patAllergy, prefs, ref drugInteractionProblems,drugToAllergyCheck);
                    }
                }
            }
        }

        /// <summary>
        /// Severity is the interaction's Level. The headline combines description, clinical effect
        /// code and level, and the level's detail template is filled with the sentence from
        /// GetActionString.
        /// </summary>
        private void CreateDrugToDrugProblem(DrugInteraction drugInteraction, ref List<DrugInteractionProblem> interactionProblemList, bool textRequiredForDrugToDrugInteraction)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();
            
            interactionProblem.Description = Resources.DUR_DESC_DRUG_TO_DRUG;
            interactionProblem.IsRequired = textRequiredForDrugToDrugInteraction;
            interactionProblem.Cause = drugInteraction.GCNSeqNo.ToString();
            interactionProblem.CauseText = drugInteraction.MedicationName;
            interactionProblem.WarningType = WarningType.DrugDrug;
            interactionProblem.EventType = EventType.DrugDrug;
            interactionProblem.SeverityLevel = drugInteraction.Level;
            interactionProblem.MonographTitle = drugInteraction.MonographTitle;
            interactionProblem.MonographText = drugInteraction.Monograph;
            interactionProblem.Warning = string.Format(Resources.DUR_WARNING_DRUG_TO_DRUG, drugInteraction.Description, drugInteraction.ClinicalEffect, drugInteraction.Level);
            string warningDetail = string.Empty;
            switch (interactionProblem.SeverityLevel)
            {
                case 1:
                    warningDetail = Resources.DUR_WARNING_DETAIL_DRUG_TO_DRUG_SEV_1;
                    break;
                case 2:
                    warningDetail = Resources.DUR_WARNING_DETAIL_DRUG_TO_DRUG_SEV_2;
                    break;
                case 3:
                    warningDetail = Resources.DUR_WARNING_DETAIL_DRUG_TO_DRUG_SEV_3;
                    break;
                // Level 9 has its own detail text; levels outside 1, 2, 3 and 9 use the default.
                case 9:
                    warningDetail = Resources.DUR_WARNING_DETAIL_DRUG_TO_DRUG_SEV_9;
                    break;
                default:
                    warningDetail = Resources.DUR_WARNING_DETAIL_DRUG_TO_DRUG_DEFAULT;                    
                    break;
            }
            interactionProblem.WarningDetail = string.Format(warningDetail, GetActionString(drugInteraction));

            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }

        }

        /// <summary>
        /// Splits Description at its first "/" into two drug names and orders them by the effect
        /// code: codes ending in F put the second name first. Example: "A/B" with code INF gives "B
        /// &lt;effect text&gt; A", and with INL gives "A &lt;effect text&gt; B". Returns empty when
        /// the interaction, its description or its effect is null.
        /// </summary>
        private string GetActionString(DrugInteraction drugInteraction)
        {
            string actionString = string.Empty;

            if (drugInteraction != null &&
                drugInteraction.Description != null &&
                drugInteraction.ClinicalEffect != null)
            {
                int count = drugInteraction.Description.IndexOf("/");
                string drug1 = drugInteraction.Description.Substring(0, count);
                string drug2 = drugInteraction.Description.Substring(count + 1);
                actionString = string.Format("{0} {1} {2}",
                    drugInteraction.ClinicalEffect.EndsWith("F") ? drug2 : drug1,
                    this.GetClinicalEffectDescription(drugInteraction),
                    drugInteraction.ClinicalEffect.EndsWith("F") ? drug1 : drug2);
            }

            return actionString;
        }

        /// <summary>
        /// Maps the nine listed effect codes to their resource texts; any other code, or null,
        /// yields an empty string, so the action sentence then has an empty middle part.
        /// </summary>
        private string GetClinicalEffectDescription(DrugInteraction drugInteraction)
        {
            string clinicalEffectRule = string.Empty;

            if (drugInteraction != null && drugInteraction.ClinicalEffect != null)
            {
                switch (drugInteraction.ClinicalEffect)
                {
                    case "INF":
                        clinicalEffectRule = Resources.CLINICAL_EFFECT_INF_DESC;
                        break;
                    case "DEF":
                        clinicalEffectRule = Resources.CLINICAL_EFFECT_DEF_DESC;
                        break;
                    case "INL":
                        clinicalEffectRule = Resources.CLINICAL_EFFECT_INL_DESC;
                        break;
                    case "DEL":
                        clinicalEffectRule = Resources.CLINICAL_EFFECT_DEL_DESC;
                        break;
                    case "ARF":
                        clinicalEffectRule = Resources.CLINICAL_EFFECT_ARF_DESC;
                        break;
                    case "ARL":
                        clinicalEffectRule = Resources.CLINICAL_EFFECT_ARL_DESC;
                        break;
                    case "MAR":
                        clinicalEffectRule = Resources.CLINICAL_EFFECT_MAR_DESC;
                        break;
                    case "MXF":
                        clinicalEffectRule = Resources.CLINICAL_EFFECT_MXF_DESC;
                        break;
                    case "MXL":
                        clinicalEffectRule = Resources.CLINICAL_EFFECT_MXL_DESC;
                        break;
                }
            }

            return clinicalEffectRule;
        }

        /// <summary>
        /// Problem for a prescribed drug. Cause is the contraindicated diagnosis code, and the
        /// diagnosis text comes from the first chart diagnosis with that code, or is empty when
        /// none matches. Problems that fail Display are still added, with Display false and the
        /// short warning as detail.
        /// </summary>
        private void CreateContraIndicationProblem(Contraindication patContraInd, DURCriteria criteria, IEnumerable<PatientDiagnosis> patDiagList, DURPreferences prefs, ref List<DrugInteractionProblem> interactionProblemList)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();

            interactionProblem.Description = Resources.DUR_DESC_CONTRAINDICATION;
            interactionProblem.IsRequired = prefs.TextRequiredForContraindication;
            interactionProblem.Cause = patContraInd.SearchICD9M;
            interactionProblem.WarningType = WarningType.DrugCondition;
            interactionProblem.EventType = EventType.DrugCondition;
            interactionProblem.SeverityLevel = patContraInd.SeverityLevel;
            string warningDetail = string.Empty;
            IEnumerable<PatientDiagnosis> diagnosisDescList = patDiagList.Where(d => d.Icd9cmCodeId == patContraInd.SearchICD9M);
            if (diagnosisDescList.Count() > 0)
            {
                warningDetail = diagnosisDescList.First().UserDescription;
            }

            // The name here follows IsGenericOK, while GenerateWarning uses SelectedGeneric; " Rx"
            // is appended.
            interactionProblem.CauseText = (criteria.IsGenericOK ? patContraInd.GenericName : patContraInd.BrandName) + " Rx";
            interactionProblem.Warning = string.Format(Resources.DUR_WARNING_CONTRAINDICATION, patContraInd.SearchICD9M);
            interactionProblem.WarningDetail = interactionProblem.Warning;

            interactionProblem.Display = this.Display(patContraInd,
                                        prefs.UseContraindicationLevel,
                                        prefs.ContraindicationDirectLevelDefault,
                                        prefs.ContraindicationDirectLevel,
                                        prefs.ContraindicationRelatedLevelDefault,
                                        prefs.ContraindicationRelatedLevel);

            if (interactionProblem.Display)
            {
                interactionProblem.WarningDetail = this.GenerateWarning(patContraInd, warningDetail);
            }

            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }
        }

        /// <summary>
        /// Variant for the diagnosis-driven check: Cause and CauseText both come from the brand
        /// name, and the diagnosis text is the Description the caller set on the contraindication.
        /// </summary>
        private void CreateContraIndicationProblem(Contraindication patContraInd, DURPreferences prefs, ref List<DrugInteractionProblem> interactionProblemList)
        {
            DrugInteractionProblem interactionProblem = new DrugInteractionProblem();
            interactionProblem.Description = Resources.DUR_DESC_CONTRAINDICATION;
            interactionProblem.IsRequired = prefs.TextRequiredForContraindication;
            interactionProblem.Cause = patContraInd.BrandName;
            interactionProblem.WarningType = WarningType.DrugCondition;
            interactionProblem.EventType = EventType.DrugCondition;
            interactionProblem.SeverityLevel = patContraInd.SeverityLevel;
            interactionProblem.CauseText = patContraInd.BrandName + " Rx";
            interactionProblem.Warning = string.Format(Resources.DUR_WARNING_CONTRAINDICATION, patContraInd.SearchICD9M);
            interactionProblem.WarningDetail = interactionProblem.Warning;

            interactionProblem.Display = this.Display(patContraInd,
                                        prefs.UseContraindicationLevel,
                                        prefs.ContraindicationDirectLevelDefault,
                                        prefs.ContraindicationDirectLevel,
                                        prefs.ContraindicationRelatedLevelDefault,
                                        prefs.ContraindicationRelatedLevel);

            if (interactionProblem.Display)
            {
                // On this path, Description and the diagnosis argument are the same string, so for
                // a NavCode other than 1 the additional-detail template receives it twice.
                interactionProblem.WarningDetail = this.GenerateWarning(patContraInd, patContraInd.Description);
            }
            if (!IsDuplicateProblem(interactionProblemList, interactionProblem))
            {
                interactionProblemList.Add(interactionProblem);
            }
        }

        /// <summary>
        /// Builds the contraindication sentence. For NavCode 1 it is the diagnosis description plus
        /// " exists."; otherwise it is the additional-detail template with the contraindication and
        /// diagnosis descriptions. A severity 1, 2 or default template then adds the drug name
        /// chosen by SelectedGeneric.
        /// </summary>
        private string GenerateWarning(Contraindication contraindication, string diagnosisDescription)
        {
            string drugName = string.Empty;
            string description = diagnosisDescription;

            // If NavCode is not 1, means user entered NavCode 2 means user didn't entry any Diagnosiscode,
            // 3 is when he is not able to search diagnosis code
            if (contraindication.NavCode != 1)
            {
                description = string.Format(Resources.DUR_WARNING_DETAIL_CONTRAINDICATION_ADDITIONAL, contraindication.Description, diagnosisDescription);
            }
            else
            {
                description = description + " exists.";
            }

            string warningDetail = string.Empty;

            switch (contraindication.SeverityLevel)
            {
                case 1:
                    warningDetail = string.Format(Resources.DUR_WARNING_DETAIL_CONTRAINDICATION_SEV_1, contraindication.SelectedGeneric ? contraindication.GenericName : contraindication.BrandName, description);
                    break;
                case 2:
                    warningDetail = string.Format(Resources.DUR_WARNING_DETAIL_CONTRAINDICATION_SEV_2, contraindication.SelectedGeneric ? contraindication.GenericName : contraindication.BrandName, description);
                    break;
                default:
                    warningDetail = string.Format(Resources.DUR_WARNING_DETAIL_CONTRAINDICATION_DEFAULT, contraindication.SelectedGeneric ? contraindication.GenericName : contraindication.BrandName, description);
                    break;
            }

            return warningDetail;
        }


        /// <summary>
        /// Picks the threshold by NavCode (1 is direct, any other value related) and by
        /// UseContraindicationLevel: true uses the universal default level, false the user's own
        /// level. A problem is shown when its severity is at or below that threshold. Example:
        /// NavCode 1, UseContraindicationLevel false and a user direct level of 2 show severities 1
        /// and 2 and hide 3.
        /// </summary>
        private bool Display(Contraindication contraindication,
                             bool useContraindicationLevel,
                             int contraindicationDURDirectLevel,
                             int contraindicationDirectLevel,
                             int contraindicationDURRelatedLevel,
                             int contraindicationRelatedLevel)
        {
            int directLevel = 0;
            bool direct = contraindication.NavCode == 1 ? true : false;
                        
            if (direct)
            {
                directLevel = useContraindicationLevel ? contraindicationDURDirectLevel : contraindicationDirectLevel;
            }
            else
            {
                directLevel = useContraindicationLevel ? contraindicationDURRelatedLevel : contraindicationRelatedLevel;
            }

            return contraindication.SeverityLevel <= directLevel;
        }

        /// <summary>
        /// Two problems count as the same when CauseText, SeverityLevel, WarningDetail and
        /// WarningType all match; Cause, Warning and Description are not compared. Example: two
        /// drug-to-drug rows for different GCNs whose names, levels and detail text coincide
        /// collapse into one. Only the list passed in is searched.
        /// </summary>
        private bool IsDuplicateProblem(IEnumerable<DrugInteractionProblem> interactionProblemList, DrugInteractionProblem itemToCheck)
        {
            IEnumerable<DrugInteractionProblem> dupProblems = interactionProblemList.Where(s => 
                                s.CauseText == itemToCheck.CauseText && 
                                s.SeverityLevel == itemToCheck.SeverityLevel && 
                                s.WarningDetail == itemToCheck.WarningDetail &&
                                s.WarningType == itemToCheck.WarningType);
            return ((dupProblems != null) && (dupProblems.Count() > 0));
        }

        #endregion
    }
}
