/*
 * Implements a service contract for patient encounters: building a summary, adding, finding or
 * creating today's encounter, deleting and updating. Reads come from the session's clinical chart,
 * the list and preference caches, or the history and patient data access services. Writes go
 * through an InProcService proxy to EncounterHistoryDataAccess, which is disposed after each call.
 * Add is the central path. It stamps session identity on the encounter, loads the patient's
 * encounter history and guarantor, applies guarantor rules, and then, unless the caller asks for a
 * plain add, copies practice defaults and previous-encounter values before persisting.
 * GetUnlockedEncounterForToday either returns an existing encounter or falls back to Add.
 */
namespace GalraNo.Engine.PatientHistory
{
    using System;
    using System.Data;
    using System.Linq;

    using System.Data.SqlClient;

    using System.Collections;
    using System.Collections.Generic;

    using System.ServiceModel;

    using GalraNo.iFX.Cache;
    using GalraNo.iFX.Contract;
    using GalraNo.iFX.Server.Core;
    using GalraNo.Contract.EHR;
    using GalraNo.DataAccess.ClinicalChart;
    using GalraNo.Contract.ClinicalChart;

    /// <summary>
    /// Service contract exposed in the namespace given here; each member below is a separate
    /// operation.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientHistoryEngine
    {
        [OperationContract]
        EncounterSummary GetEncounterSummary(Guid personId, Guid encounterId, SummaryFilterCriteria filterCriteria);
        [OperationContract]
        PatientEncounter Add(Guid currentPersonId, PatientEncounter encounter, Boolean addPatientEncounterOnlyIndicator, Guid smartTransactionId);
        [OperationContract]
        PatientEncounter GetUnlockedEncounterForToday(Guid personId, Guid providerId, Guid locationId, Boolean clinical, Guid smartTransactionId);
        [OperationContract]
        ClinicalChartResult Delete(Guid personId, Guid encounterId);
        [OperationContract]
        ClinicalChartResult Update(PatientEncounter encounter);
    }

    /// <summary>
    /// Runs in-process, and relies on the inherited Session for enterprise, practice, user, product
    /// and the clinical chart context.
    /// </summary>
    [InProcServiceBehavior]
    public class PatientHistoryEngine : InProcServiceBase, IPatientHistoryEngine
    {
        #region Public Methods

        private static String STR_FILTER_BILLABLE_ENCOUNTERS = "Filter Billable Encounters";
        private static String STR_FILTER_OPTICAL_ENCOUNTERS = "Filter Optical Encounters";

        /// <summary>
        /// Only HasAllergies is computed, from the chart already loaded in the session rather than
        /// from a database read.
        /// </summary>
        public EncounterSummary GetEncounterSummary(Guid personId, Guid encounterId, SummaryFilterCriteria filterCriteria)
        {
            ClinicalChart clinicalChart = Session.GetContext<ClinicalContext>().Chart;
            EncounterSummary results = new EncounterSummary();

            // The flag is set when at least one allergy in the chart carries this encounter id;
            // with none, the summary keeps its default values.
            if (clinicalChart.Allergies.Where(s => s.EncounterId == encounterId).OrderBy(s => s.DateOnset).Count() > 0)
                results.HasAllergies = true;

            return results;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientEncounter Add(Guid currentPersonId, PatientEncounter patientEncounter, Boolean addPatientEncounterOnlyIndicator, Guid smartTransactionId)
        {
            // Starts with the defaults of a new EncounterAddSettings; a plain add sends it on
            // without changes.
            EncounterAddSettings addSettings = new EncounterAddSettings();

            // Fill in a few values.
            patientEncounter.EnterpriseId = Session.EnterpriseId;
            patientEncounter.PracticeId = Session.PracticeId;
            // A fresh id is always generated, so any EncounterId supplied by the caller is
            // discarded.
            patientEncounter.EncounterId = Guid.NewGuid();
            patientEncounter.CreatedBy = Session.UserId;
            patientEncounter.ModifiedBy = Session.UserId;

            patientEncounter.CaseId = Guid.Empty.ToString();

            // SingleOrDefault throws if the cache holds more than one local site, so exactly one
            // site row is expected.
            LocalSiteInfo localSiteInfo = ListCache.Lists.LocalSites.SingleOrDefault();
            if (String.IsNullOrEmpty(localSiteInfo.SiteId) == true)
            {
                throw new ApplicationException("Local_site_info.Site_id cannot be empty or null.");
            }
            patientEncounter.SiteId = localSiteInfo.SiteId;
            patientEncounter.EncounterStatus = "U";

            //Set SourceProductId from SourceApplication
            patientEncounter.SourceProductId = Session.ProductId.ToString();

            // Get embedded information for the patient encounter list or retrieve the history.
            Patient patientInformation = null;
            List<PatientEncounter> patientEncounters = null;
            // When the encounter is for the person already open in the session, the chart in
            // memory supplies history and patient, which avoids two data access calls.
            if (patientEncounter.PersonId == currentPersonId)
            {
                ClinicalChart clinicalChart = Session.GetContext<ClinicalContext>().Chart;
                // The list stays null when the chart has no encounters; the loop below then has
                // nothing to add, and the null is replaced further down.
                if (clinicalChart.Encounters.Count() > 0)
                    patientEncounters = new List<PatientEncounter>();

                foreach (PatientEncounter pe in clinicalChart.Encounters)
                    patientEncounters.Add(pe);

                // Several patient rows may exist for one person, so the row for the session's
                // practice is chosen.
                patientInformation = clinicalChart.Patients.Where(p => p.PracticeId == Session.PracticeId).SingleOrDefault();
            }
            else
            {
                using (InProcService<EncounterHistoryDataAccess, IEncounterHistoryGet> srv = new InProcService<EncounterHistoryDataAccess, IEncounterHistoryGet>())
                {
                    // Values of the returned dictionary become the history list; the false
                    // argument is passed through unchanged.
                    Dictionary<Guid, PatientEncounter> res = srv.Proxy.GetHistory(patientEncounter.PersonId, false);
                    patientEncounters = res.Values.ToList();
                }

                using (InProcService<PatientDataAccess, IPatientGet> srv = new InProcService<PatientDataAccess, IPatientGet>())
                {
                    patientInformation = srv.Proxy.Get(patientEncounter.PersonId, false).SingleOrDefault().Value;
                }
            }

            // From here on, both the history and the patient are non-null, so the rest of Add
            // needs no null checks on them.
            if (patientEncounters == null)
                patientEncounters = new List<PatientEncounter>();
            if (patientInformation == null)
                patientInformation = new Patient();

            // Do the Guarantor logic before adding the encounter.
            DoGuarantorLogic(patientEncounter, patientInformation.GuarId, patientInformation.GuarType);

            // Add the encounter.
            do
            {
                // Don't do any special logic, but break out as soon as possible.
                if (addPatientEncounterOnlyIndicator == true)
                    break;

                // We need to query a few things.
                PatientEncounter lastPatientEncounter = null;
                PatientEncounter lastPatientEncounterBillable = null;
                PracticeDefaultsPreference defaultsPreference = null;

                // Exactly one PracticeDefaults row must exist for the session's practice; zero or
                // several rows abort the add before anything is persisted.
                IEnumerable<PracticeDefaultsPreference> defaultsPreferences = PreferenceCache.Groups.PracticeDefaults.Where(s => s.PracticeId == Session.PracticeId);
                if (defaultsPreferences.Count() != 1)
                    throw new ApplicationException("PracticeDefaults record not found or wrong count for practice_id (" + Session.PracticeId + ").");
                defaultsPreference = defaultsPreferences.First();

                // These three flags only steer the data access Add, while the next three are
                // written onto the encounter itself.
                addSettings.DefaultEncounterDetailsIndicator = defaultsPreference.Preference<Boolean>(PracticeDefaultsKey.DefaultEncounterDetails);
                addSettings.DefaultEncounterInsuranceIndicator = defaultsPreference.Preference<Boolean>(PracticeDefaultsKey.DefaultEncounterInsurance);
                addSettings.DefaultEncounterDiagsIndicator = defaultsPreference.Preference<Boolean>(PracticeDefaultsKey.DefaultEncounterDiags);
                patientEncounter.BillableIndicator = defaultsPreference.Preference<Boolean>(PracticeDefaultsKey.DefaultEncounterBillable);
                patientEncounter.ClinicalIndicator = defaultsPreference.Preference<Boolean>(PracticeDefaultsKey.DefaultEncounterClinical);
                patientEncounter.OpticalIndicator = defaultsPreference.Preference<Boolean>(PracticeDefaultsKey.DefaultEncounterOptical);

                // Product rules run after the practice defaults, so they can only turn an
                // indicator on. GalraNo forces both clinical and optical on, and these settings
                // override any indicator the caller passed in.
                if (Session.ProductId == SourceApplication.GalraNo || Session.ProductId == SourceApplication.EMRDocs)
                {
                    patientEncounter.ClinicalIndicator = true;
                }
                if (Session.ProductId == SourceApplication.BFM)
                {
                    patientEncounter.BillableIndicator = true;
                }
                if (Session.ProductId == SourceApplication.GalraNo)
                {
                    patientEncounter.OpticalIndicator = true;
                }

                // Picks the newest encounter for this practice and person by EncounterTimestamp.
                // The billable-only pick below orders by BillableTimestamp.
                IOrderedEnumerable<PatientEncounter> lastEncounters = patientEncounters.Where(s => s.PracticeId == Session.PracticeId && s.PersonId == patientEncounter.PersonId).OrderByDescending(s => s.EncounterTimestamp);
                // Count is checked before First so that an empty history, such as a patient's
                // first visit, leaves PreviousEncounterId at Guid.Empty.
                if (lastEncounters != null && lastEncounters.Count() > 0)
                {
                    lastPatientEncounter = lastEncounters.First();
                    addSettings.PreviousEncounterId = lastPatientEncounter.EncounterId;
                }

                // Example: with encounters A (billable, billed on the 5th) and B (not billable,
                // newest), the general pick is B and the billable pick is A.
                IOrderedEnumerable<PatientEncounter> lastEncountersBillable = patientEncounters.Where(s => s.PracticeId == Session.PracticeId && s.PersonId == patientEncounter.PersonId && s.BillableIndicator == true).OrderByDescending(s => s.BillableTimestamp);
                if (lastEncountersBillable != null && lastEncountersBillable.Count() > 0)
                {
                    lastPatientEncounterBillable = lastEncountersBillable.First();
                    addSettings.PreviousBillableEncounterId = lastPatientEncounterBillable.EncounterId;
                }

                // PreviousEncounterId is non-empty only when a previous encounter was found above,
                // so this block is skipped for a first encounter.
                if (addSettings.PreviousEncounterId != Guid.Empty)
                {
                    do
                    {
                        // If the settings do not want to default the encounter details from the last encounter, break.

                        if (!addSettings.DefaultEncounterDetailsIndicator)
                            break;

                        if (lastPatientEncounter == null)
                            break;

                        // Runs after DoGuarantorLogic, so the guarantor values on the encounter
                        // are already filled when the copy starts.
                        FillEncounterFieldsFromPreviousEncounter(patientEncounter, lastPatientEncounter);
                    } while (false);
                }

                // Set the insurance settings.
                addSettings.CopyEncounterPayersIndicator = true;
            } while (false);

            // Persistence happens for both paths, the plain add and the full add; the returned
            // encounter replaces the local reference.
            using (InProcService<EncounterHistoryDataAccess, IEncounterHistoryDataAccess> proxy = new InProcService<EncounterHistoryDataAccess, IEncounterHistoryDataAccess>())
            {
                patientEncounter = proxy.Proxy.Add(patientEncounter, addSettings, smartTransactionId);
            }

            return patientEncounter;
        }

        /// <summary>
        /// Guarantor precedence: the values already on the encounter, then the patient's guarantor,
        /// then the patient as their own guarantor with type "P".
        /// </summary>
        private void DoGuarantorLogic(PatientEncounter encounter, Guid guarantorId, String guarantorType)
        {
            Boolean guarantorIsFilled = encounter.GuarId != Guid.Empty;
            Boolean guarantorTypeIsFilled = (encounter.GuarType != null && encounter.GuarType != "");
            // If either value is missing, both are overwritten. Example: GuarId set and GuarType
            // empty, with the patient's guarantor G of type T, gives G and T, not the original id.
            if ((guarantorIsFilled == false || guarantorTypeIsFilled == false))
            {
                // One or both guarantor values are missing.  Fill them in.

                if (guarantorId == Guid.Empty)
                {
                    // Don't have a patient above with a guarantor.  Default to the patient.
                    encounter.GuarId = encounter.PersonId;
                    encounter.GuarType = "P";
                }
                else
                {
                    // Have a patient above.  Default to the patient's guarantor.
                    encounter.GuarId = guarantorId;
                    encounter.GuarType = guarantorType;
                }
            }

            // If we got this far and we either don't have a guarantor id or a guarantor type, throw an error.
            Boolean guarantorId2IsFilled = encounter.GuarId != Guid.Empty;
            Boolean guarantorType2IsFilled = (encounter.GuarType != null && encounter.GuarType != "");
            if ((guarantorId2IsFilled == false || guarantorType2IsFilled == false))
            {
                throw new ApplicationException("Invalid guar_id and/or guar_type values.  Both of these must be set.");
            }
        }

        /// <summary>
        /// Fills only fields the caller left unset, so values already on the new encounter are
        /// kept.
        /// </summary>
        private void FillEncounterFieldsFromPreviousEncounter(PatientEncounter encounter, PatientEncounter previousEncounter)
        {
            // Only null counts as unset for Remarks; an empty string is kept as it is.
            if (encounter.Remarks == null)
                encounter.Remarks = previousEncounter.Remarks;

            if (encounter.RenderingProviderId == Guid.Empty)
                encounter.RenderingProviderId = previousEncounter.RenderingProviderId;

            if (encounter.LocationId == Guid.Empty)
                encounter.LocationId = previousEncounter.LocationId;

            if (encounter.GuarId == Guid.Empty)
                encounter.GuarId = previousEncounter.GuarId;

            if (encounter.GuarType == null)
                encounter.GuarType = previousEncounter.GuarType;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientEncounter GetUnlockedEncounterForToday(Guid personId, Guid providerId, Guid locationId, Boolean clinical, Guid smartTransactionId)
        {
            // The clock is read once, so every comparison below uses the same local date.
            DateTime now = DateTime.Now;
            ClinicalChart clinicalChart = Session.GetContext<ClinicalContext>().Chart;

            IEnumerable<PatientEncounter> lastEncounter;

            // The option is looked up per product name and practice; SingleOrDefault throws if
            // more than one matching option exists, and no match means sharing is off.
            ConfigurationOption config = ListCache.Lists.ConfigOptions.Where(opt => (opt.AppName == Session.ProductId.ToString() && opt.KeyName == "AllowSharedEncounters" && opt.InstanceName == Session.PracticeId)).SingleOrDefault();

            // The value is compared without regard to case, so "true" and "True" both enable this
            // branch.
            if (config != null && config.OptionValue.ToUpper() == "TRUE")
            {
                // With the option on, only encounters created by the current product count, and
                // the newest unlocked one from today is taken.
                lastEncounter = clinicalChart.Encounters.Where(s => s.EncounterTimestamp.Date == now.Date && s.LockedIndicator == false && s.SourceProductId.ToUpper() == Session.ProductId.ToString().ToUpper()).OrderByDescending(s => s.EncounterTimestamp).Take(1);
            }
            else
            {
                // With the option off, the newest unlocked encounter from today is taken, whatever
                // product created it.
                lastEncounter = clinicalChart.Encounters.Where(s => s.EncounterTimestamp.Date == now.Date && s.LockedIndicator == false).OrderByDescending(s => s.EncounterTimestamp).Take(1);
            }

            // An existing encounter is returned as is, and no settings or defaults are applied to
            // it.
            if (lastEncounter.Count() != 0)
                return lastEncounter.ElementAt(0);

            PatientEncounter newEncounter = new PatientEncounter();
            newEncounter.PersonId = personId;
            newEncounter.RenderingProviderId = providerId;
            newEncounter.LocationId = locationId;
            newEncounter.ClinicalIndicator = clinical;

            // personId is passed as the current person, so Add reads history from the session
            // chart. Because the plain-add flag is false, the practice defaults in Add replace the
            // clinical value set above.
            return this.Add(personId, newEncounter, false, smartTransactionId);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Delete(Guid personId, Guid encounterId)
        {
            // The result of the data access delete is returned unchanged; the proxy is disposed
            // once the call completes.
            using (InProcService<EncounterHistoryDataAccess, IEncounterHistoryDataAccess> proxy = new InProcService<EncounterHistoryDataAccess, IEncounterHistoryDataAccess>())
            {
                return proxy.Proxy.Delete(personId, encounterId);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Update(PatientEncounter encounter)
        {
            // Forwards the encounter as given; none of the defaulting done in Add is applied on
            // update.
            using (InProcService<EncounterHistoryDataAccess, IEncounterHistoryDataAccess> proxy = new InProcService<EncounterHistoryDataAccess, IEncounterHistoryDataAccess>())
            {
                return proxy.Proxy.Update(encounter);
            }
        }
        #endregion


    }

}
