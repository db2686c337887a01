/*
 * Checks a patient medication, its prescriber and a destination pharmacy against cached lists and
 * data-access services, then turns a passing medication into a written new-prescription message
 * that is stored for export. ValidToSend and SendToPharmacy both run the private Validate, which
 * collects each failing rule as a message string rather than stopping at the first. Validate calls
 * IsValidDestination and ValidateDEALimit along the way. SendToPharmacy builds a NewRxRequest only
 * when Validate returns no errors. It fills the request from person, provider, supervisor,
 * pharmacy and medication master records, writes it with NewRxRequestWriter, and then stores
 * history, an export row and an audit entry. Records missing during the build raise exceptions,
 * while rule failures come back inside Result.
 */
#region [ NameSpace and Using Directives ]
namespace GalraNo.Engine.Erx
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;
    using System.Xml;

    using GalraNo.Contract.ClinicalChart;
    using GalraNo.Contract.Erx;
    using GalraNo.Contract.MedicationMaster;
    using GalraNo.Contract.Persons;
    using GalraNo.Core.Logging;
    using GalraNo.DataAccess.Erx;
    using GalraNo.DataAccess.MedicationMaster;
    using GalraNo.DataAccess.Persons;
    using GalraNo.Engine.Erx.SureScripts;
    using GalraNo.iFX.Cache;
    using GalraNo.iFX.Server.Core;

    using Pharmacy = GalraNo.Contract.Pharmacies.Pharmacy;
#endregion



    /// <summary>
    /// Runs in process through InProcServiceBase. Each operation creates its data-access proxies
    /// inside using blocks and disposes them within that same operation, so nothing is kept between
    /// calls.
    /// </summary>
    [InProcServiceBehavior]
    public class ErxEngine : InProcServiceBase, IErxEngine
    {

        /// <summary>
        /// Returns true only when the cached pharmacy list holds a row with this id whose
        /// Surescripts enrollment window covers today, inclusive at both ends, and whose mail-order
        /// and delete flags are both "n" in any letter case. For example, a row enrolled yesterday
        /// and unenrolled today passes, and a row with MailOrderInd "Y" fails. Validate calls this
        /// for the destination and turns a false result into PHARMACY_NOT_SUPPORTED.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool IsValidDestination(Guid pharmacyId)
        {
            bool result = false;
            IEnumerable<GalraNo.iFX.Cache.Pharmacy> searchResult = null;

            // The Where query is deferred, so the cached list is scanned only when Count runs
            // below.
            searchResult = ListCache.Lists.Pharmacies.Where(
                pl =>
                    (pl.PharmacyId == pharmacyId) && (pl.SurescriptsEnrollDate <= DateTime.Today) &&
                    (pl.SurescriptsUnenrollDate >= DateTime.Today) && (pl.MailOrderInd.ToLower() == "n") &&
                    (pl.DeleteInd.ToLower() == "n"));

            if (searchResult != null)
            {
                // Any matching row gives true, including several rows for the same pharmacy id.
                result = searchResult.Count() > 0;
            }

            return result;
        }

        /// <summary>
        /// Runs the same checks as SendToPharmacy but builds and stores nothing, so a caller can
        /// show every problem before sending. Succeeded is true exactly when Validate returned no
        /// messages.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Result ValidToSend(PatientMedication patientMedication, Pharmacy destination, Guid providerId)
        {
            var results = new Result();
            results.Errors = Validate(patientMedication, destination, providerId);
            // Count walks the list Validate returned, and zero messages means success.
            results.Succeeded = results.Errors.Count() == 0;

            return results;
        }

        /// <summary>
        /// Returns the validation errors unchanged when there are any. Otherwise it builds a
        /// NewRxRequest step by step, writes it to XML and, when the write succeeds, stores and
        /// audits it. A record that Validate passed but that is missing here raises an exception. A
        /// supervisor that fails the stricter join below, or a failed XML write, comes back as a
        /// failed Result instead.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Result SendToPharmacy(PatientMedication patientMedication, Pharmacy destination, Guid providerId)
        {
            Result results = new Result();
            results.Errors = Validate(patientMedication, destination, providerId);
            results.Succeeded = results.Errors.Count() == 0;

            if (!results.Succeeded)
            {
                return results;
            }

            // Collects errors found after validation passed. It replaces results.Errors only on
            // the supervisor path and the write-failure path.
            var validationErrors = new List<string>();

            NewRxRequest nrx = new NewRxRequest();
            // Preferences are taken from the session's practice, not from the medication's
            // PracticeId.
            var pracprefs =
                PreferenceCache.Groups.Practice.Where(p => p.PracticeId == Session.PracticeId).FirstOrDefault();

            // Generic substitution is flagged only when the practice preference is on and the
            // medication is neither marked generic-selected nor dispense-as-written. If no
            // preference group exists for the practice, the request keeps its default value.
            if (pracprefs != null &&
                pracprefs.Preference<bool>(PracticePreferenceKey.SubstituteIndicatorSureScripts) == true &&
                patientMedication.IsGenericSelected == false &&
                patientMedication.DispenseAsWritten == false)
            {
                nrx.SubstituteGenericForBrand = true;
            }

            nrx.InternalPharmacy = PreferenceHelper.GetUniversalPreference<bool>(
                false, 
                UniversalPreferenceKey.InternalPharmacyIndicator);
            
            // Every request built here goes out with Stat set to false.
            nrx.Stat = false;

            using (InProcService<PersonDataAccess, IPersonGet> das = new InProcService<PersonDataAccess, IPersonGet>())
            {
                // Validate already fetched this person, and a null there adds PERSON_NOT_FOUND,
                // which stops the send. Reaching this throw therefore needs the record to vanish
                // between the two lookups.
                Person personEntity = das.Proxy.Get(patientMedication.PersonId);

                if (personEntity == null)
                {
                    throw new Exception(
                        string.Format(
                            "unable to send medication ({0}) to pharmacy ({1}), person ({2}) not found",
                            patientMedication.UniqueId,
                            destination.PharmacyId,
                            patientMedication.PersonId));
                }

                nrx.SetPatient(personEntity);
            }

            // if we made it this far we know that the erx provider is valid
            var eRxProvider =
                ListCache.Lists.ErxProviders.Where(
                    p => p.ProviderId == providerId && p.PracticeId == patientMedication.PracticeId).FirstOrDefault();

            // This lookup uses the same provider and practice filter as Validate, so normally the
            // row exists. The throw covers a cache change between the two calls.
            if (eRxProvider == null)
            {
                throw new Exception(
                    string.Format(
                        "unable to send medication ({0}) to pharmacy ({1}), erx provider ({2}) not found",
                        patientMedication.UniqueId,
                        destination.PharmacyId,
                        providerId));
            }

            // The ProviderPractices row is matched on the erx provider's own provider and practice
            // ids. Validate does not check this row for the prescriber, so a missing row shows up
            // only here, as an exception.
            var practiceProvider =
                ListCache.Lists.ProviderPractices.Where(
                    p => p.ProviderId == eRxProvider.ProviderId && p.PracticeId == eRxProvider.PracticeId).FirstOrDefault();

            if (practiceProvider == null)
            {
                throw new Exception(
                    string.Format(
                        "unable to send medication ({0}) to pharmacy ({1}), practice provider ({2}) not found",
                        patientMedication.UniqueId,
                        destination.PharmacyId,
                        providerId));
            }

            // Validate already required a Providers row with this id, so this lookup normally
            // succeeds.
            var practitioner =
                ListCache.Lists.Providers.Where(p => p.ProviderId == eRxProvider.ProviderId).FirstOrDefault();
                                
            if (practitioner == null)
            {
                throw new Exception(
                    string.Format(
                        "unable to send medication ({0}) to pharmacy ({1}), provider ({2}) not found",
                        patientMedication.UniqueId,
                        destination.PharmacyId,
                        providerId));
            }

            // SetPrescriber receives all three records, and each one was required to be non-null
            // above.
            nrx.SetPrescriber(eRxProvider, practiceProvider, practitioner);

            using (InProcService<ErxDataAccess, IErxDataAccess> da = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The relationship is looked up for the medication's ProviderId, not for the
                // providerId argument. Any value other than "SELF", in any letter case, marks the
                // session user as an agent for the prescriber. First throws when the session user
                // is not in the cached users list.
                if (!da.Proxy.GetUserProviderRelationship(patientMedication.ProviderId).ToUpper().Equals("SELF"))
                {
                    var agentUser = ListCache.Lists.Users.Where(p => p.UserId == Session.UserId).First();
                    nrx.SetPrescriberAgent(agentUser);
                }
            }


            // This supervisor query is stricter than the one in Validate. The ProviderPractices
            // row must be in the prescriber's practice, the supervisor must not itself require a
            // supervisor, must not be deleted, and must have at least one of a DeaNumber,
            // NationalProviderId or SpiNbr. Because of this, a supervisor can pass Validate and
            // still fail here.
            if (eRxProvider.RequireSupervisorInd)
            {
                var supervisor =
                    (from pp in ListCache.Lists.ProviderPractices
                     join pm in ListCache.Lists.Providers on pp.ProviderId equals pm.ProviderId
                     join pe in ListCache.Lists.ErxProviders on pp.ProviderId equals pe.ProviderId
                     where
                         (pp.ProviderId == eRxProvider.SupervisingProviderId &&
                          pp.PracticeId == eRxProvider.PracticeId) && (!pe.RequireSupervisorInd && !pm.DeleteInd) &&
                         (!string.IsNullOrEmpty(pp.DeaNumber) || !string.IsNullOrEmpty(pm.NationalProviderId) ||
                          !string.IsNullOrEmpty(pe.SpiNbr))
                     select pp).FirstOrDefault();

                // On this path Errors is replaced with the single SUPERVISOR_NOT_VALID message,
                // and nothing is written or stored.
                if (supervisor == null)
                {
                    validationErrors.Add(Resources.SUPERVISOR_NOT_VALID);
                    results.Errors = validationErrors;
                    results.Succeeded = false;
                    return results;
                }
                else
                {
                    // Each supervisor record is fetched by the supervisor's own provider id. The
                    // erx and practice rows are also filtered by the practice id, which the join
                    // above tied to the prescriber's practice.
                    var supervisingErxProvider =
                        ListCache.Lists.ErxProviders.Where(
                            p => p.ProviderId == supervisor.ProviderId && p.PracticeId == supervisor.PracticeId).FirstOrDefault();
                    var supervisingPracProvider =
                        ListCache.Lists.ProviderPractices.Where(
                            p => p.ProviderId == supervisor.ProviderId && p.PracticeId == supervisor.PracticeId).FirstOrDefault();
                    var supervisingPractitioner =
                        ListCache.Lists.Providers.Where(p => p.ProviderId == supervisor.ProviderId).FirstOrDefault();
                        
                    nrx.SetSupervisor(
                        supervisingErxProvider, supervisingPracProvider,
                        supervisingPractitioner);
                }
            }

            // everything from Pharmacy's perspective
            nrx.SetPharmacy(destination);

            // get the NDC stuff
            MedicationMaster dispensedDrug = null;

            // The dispensed drug is found by the medication's NDC_ID. ValidateDEALimit only
            // reports a missing drug, so a null here is what stops the send, by throwing.
            using (InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess> medicationMasterDas =
                       new InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess>())
            {
                dispensedDrug = medicationMasterDas.Proxy.GetMedicationByNdcId(patientMedication.NDC_ID);
            }

            if (dispensedDrug == null)
            {
                throw new Exception(
                    string.Format(
                        "unable to send medication ({0}) to pharmacy ({1}), medication ndc ({2}) not found",
                        patientMedication.UniqueId,
                        destination.PharmacyId,
                        patientMedication.NDC_ID));
            }

            nrx.SetMedication(patientMedication, dispensedDrug);

            // put the stuff that doesn't belong anywhere else here
            nrx.ProviderId = providerId;
            // The request's provider, person and pharmacy ids, with OrderId, are what
            // AddToErxHistory records below.
            nrx.PersonId = patientMedication.PersonId;
            nrx.PharmacyId = destination.PharmacyId;

            // Each send passes a newly generated Guid. The NcpdpId and SpiNbr passed here were
            // required to be non-empty by Validate.
            nrx.SetTransactionData(destination.NcpdpId, eRxProvider.SpiNbr, Guid.NewGuid(), string.Empty);
            // The session user id is passed as a string, next to the medication's enterprise and
            // practice ids.
            nrx.SetIds(patientMedication.EnterpriseId, patientMedication.PracticeId, Session.UserId.ToString());

            SureScriptsSettings SureScriptsConfig = null;
            using (InProcService<SureScriptsSettingsDataAccess, ISureScriptsSettingsDataAccess> sssDa =
                       new InProcService<SureScriptsSettingsDataAccess, ISureScriptsSettingsDataAccess>())
            {
                // Settings are loaded on every send and handed to the writer before it writes.
                SureScriptsConfig = sssDa.Proxy.GetSettings();
            }

            // The writer is chosen by the request's EnrollmentType, and that same value is stored
            // as the history's enrollment type.
            NewRxRequestWriter writer = new NewRxRequestWriter(nrx.EnrollmentType);
            writer.Settings = SureScriptsConfig;

            // When WriteXML returns false, nothing is stored and the result reports failure.
            if (writer.WriteXML(nrx))
            {
                string enrollmentType = nrx.EnrollmentType.ToString();
                // The message type is read back from the written XML, and that string is what
                // history and export both record.
                string messageType = (new MessageIdentifier(writer.Xml)).GetMessageType().ToString();

                using (InProcService<ErxDataAccess, IErxDataAccess> das = new InProcService<ErxDataAccess, IErxDataAccess>())
                {
                    // The history, export and audit writes share one proxy and run in this order.
                    // History and export both use the header MessageId, and the export row is
                    // stored with "P".
                    das.Proxy.AddToErxHistory(enrollmentType, messageType, writer.Xml, nrx.Header.MessageId,
                        nrx.PharmacyId, nrx.ProviderId, nrx.PersonId, nrx.OrderId);
                    das.Proxy.AddToSureScriptsMsgExport(writer.Xml, messageType, nrx.Header.MessageId, "P");
                    // The audit stores the pharmacy id and name together with the same MessageId.
                    das.Proxy.AuditSentMedication(patientMedication, destination.PharmacyId, destination.Name, nrx.Header.MessageId);
                }
            }
            else
            {
                // A failed write leaves nothing stored, and this message becomes the only error
                // returned.
                validationErrors.Add(
                    string.Format(
                        "unable to send medication ({0}) to pharmacy ({1}), message could not be written",
                        patientMedication.UniqueId,
                        destination.PharmacyId));
                results.Errors = validationErrors;
                results.Succeeded = false;
            }

            // Succeeded stays true from validation unless the write-failure path set it to false.
            return results;
        }

        /// <summary>
        /// This method performs a simple validation of the DTO object
        /// it does not perform all of the business rules and should not be
        /// considered the final word.
        /// </summary>
        /// <param name="patientMedication"></param>
        /// <param name="destination"></param>
        /// <param name="providerId"></param>
        /// <returns></returns>
        private IEnumerable<string> Validate(PatientMedication patientMedication, Pharmacy destination, Guid providerId)
        {
            // Each check appends a message and carries on, so the caller sees every problem at
            // once. An empty list means the medication passed.
            var validationErrors = new List<string>();
            
            // ERX_RX_REQ_024, ERX_RX_REQ_027, ERX_RX_REQ_028
            using (InProcService<PersonDataAccess, IPersonGet> das = new InProcService<PersonDataAccess, IPersonGet>())
            {
                var patient = das.Proxy.Get(patientMedication.PersonId);

                if (patient == null)
                {
                    var sb = new StringBuilder();
                    // When the patient is missing, only this message is added and every patient
                    // field check is skipped.
                    sb.AppendFormat(Resources.PERSON_NOT_FOUND, patientMedication.PersonId);
                    validationErrors.Add(sb.ToString());
                }
                else
                {
                    // firstname
                    if (string.IsNullOrEmpty(patient.FirstName))
                    {
                        var sb = new StringBuilder();
                        sb.AppendFormat(Resources.PATIENT_FIRST_REQUIRED);
                        validationErrors.Add(sb.ToString());
                    }
                    else if (patient.FirstName.Length > 35)
                    {
                        var sb = new StringBuilder();
                        sb.AppendFormat(Resources.PATIENT_FIRST_TOO_LONG, patient.FirstName.Length);
                        validationErrors.Add(sb.ToString());
                    }

                    // lastname
                    if (string.IsNullOrEmpty(patient.LastName))
                    {
                        var sb = new StringBuilder();
                        sb.AppendFormat(Resources.PATIENT_LAST_REQUIRED);
                        validationErrors.Add(sb.ToString());
                    }
                    else if (patient.LastName.Length > 35)
                    {
                        // LastName follows the same rule: it is required and may have at most 35
                        // characters, and the message carries the actual length.
                        var sb = new StringBuilder();
                        sb.AppendFormat(Resources.PATIENT_LAST_TOO_LONG, patient.LastName.Length);
                        validationErrors.Add(sb.ToString());
                    }

                    // gender
                    if (string.IsNullOrEmpty(patient.Sex))
                    {
                        // Only presence is checked, so any non-empty Sex value passes.
                        var sb = new StringBuilder();
                        sb.AppendFormat(Resources.PATIENT_GENDER_REQUIRED);
                        validationErrors.Add(sb.ToString());
                    }

                    // DateOfBirth
                    if (DateTime.Equals(patient.DateOfBirth, DateTime.MinValue))
                    {
                        // A DateOfBirth equal to DateTime.MinValue counts as not set.
                        var sb = new StringBuilder();
                        sb.AppendFormat(Resources.PATIENT_DOB_REQUIRED);
                        validationErrors.Add(sb.ToString());
                    }

                    // address is optional, only its length is validated
                    if (!string.IsNullOrEmpty(patient.AddressLine1) && patient.AddressLine1.Length > 35)
                    {
                        // An empty address passes, and only a value longer than 35 characters is
                        // reported.
                        var sb = new StringBuilder();
                        sb.AppendFormat(Resources.PATIENT_ADDRESS_TOO_LONG, patient.AddressLine1.Length);
                        validationErrors.Add(sb.ToString());
                    }
                }
            }

            // using the session practice id is no good, the Provider could be from a different practice
            var eRxProviders = ListCache.Lists.ErxProviders.Where(p => p.ProviderId == providerId && p.PracticeId == patientMedication.PracticeId);

            if (eRxProviders.Count() == 0)
            {
                // When no erx provider matches both ids, this message is added and the SPI, phone,
                // enrollment, service level and supervisor checks are all skipped.
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.PRESCRIBER_NOT_FOUND, patientMedication.ProviderId);
                validationErrors.Add(sb.ToString());
            }
            else
            {
                // If several rows match, only the first one is checked.
                var eRxProvider = eRxProviders.First();

                // SpiNbr
                if (string.IsNullOrEmpty(eRxProvider.SpiNbr))
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_SPI_REQUIRED);
                    validationErrors.Add(sb.ToString());
                }

                // Either a phone number or a fax number is enough to pass.
                if (string.IsNullOrEmpty(eRxProvider.Phone) && string.IsNullOrEmpty(eRxProvider.Fax))
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_PHONE_REQUIRED);
                    validationErrors.Add(sb.ToString());
                }

                // enrolldate
                if (
                    ((new DateTime(eRxProvider.EnrollDate.Year, eRxProvider.EnrollDate.Month, eRxProvider.EnrollDate.Day) > DateTime.Today) ||
                    (new DateTime(eRxProvider.UnenrollDate.Year, eRxProvider.UnenrollDate.Month, eRxProvider.UnenrollDate.Day) < DateTime.Today)))
                {
                    // Both enrollment dates are cut to their date part before the comparison, so
                    // the window runs from EnrollDate through all of UnenrollDate. For example, an
                    // UnenrollDate of today at 09:00 still passes at any time today.
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_NOT_ENROLLED);
                    validationErrors.Add(sb.ToString());
                }

                // ServiceLevel
                if ((eRxProvider.SureScriptsServiceLevel & 1) == 0)
                {
                    // Only the lowest bit of the service level is tested, so a level of 3 passes
                    // and a level of 2 fails. The level appears in the message as an int.
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_CANNOT_ERX, (int)eRxProvider.SureScriptsServiceLevel);
                    validationErrors.Add(sb.ToString());
                }

                // supervisor
                if (eRxProvider.RequireSupervisorInd)
                {
                    if (eRxProvider.SupervisingProviderId == Guid.Empty)
                    {
                        // A prescriber that requires a supervisor but has an empty
                        // SupervisingProviderId fails here, without any lookups.
                        var sb = new StringBuilder();
                        sb.AppendFormat(Resources.SUPERVISOR_REQUIRED);
                        validationErrors.Add(sb.ToString());
                    }
                    else
                    {
                        // supervising provider
                        var suppProvider = ListCache.Lists.Providers.Where(p => p.ProviderId == eRxProvider.SupervisingProviderId && !string.IsNullOrEmpty(p.NationalProviderId)).FirstOrDefault();

                        // supervising practice
                        var suppProviderPractice = ListCache.Lists.ProviderPractices.Where(p => p.ProviderId == eRxProvider.SupervisingProviderId && !string.IsNullOrEmpty(p.DeaNumber)).FirstOrDefault();

                        // supervising erx provider
                        var suppErxProvider = ListCache.Lists.ErxProviders.Where(p => p.ProviderId == eRxProvider.SupervisingProviderId && !string.IsNullOrEmpty(p.SpiNbr)).FirstOrDefault();

                        // These three lookups ignore the practice, and each one stands alone. Any
                        // one list that holds the supervisor with its identifier is enough to
                        // pass, and the error is added only when none does.
                        if ((suppErxProvider == null) && (suppProviderPractice == null) && (suppProvider == null))
                        {
                            var sb = new StringBuilder();
                            sb.AppendFormat(Resources.SUPERVISOR_NOT_VALID);
                            validationErrors.Add(sb.ToString());
                        }
                    }
                }
            }

            // prescriber - provider
            var provider = ListCache.Lists.Providers.Where(p => p.ProviderId == providerId);

            if (provider == null || provider.Count() == 0)
            {
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.PRESCRIBER_NOT_FOUND, providerId);
                validationErrors.Add(sb.ToString());
            }
            else
            {
                // The prescriber's Providers row is matched by the providerId argument alone,
                // whatever the practice.
                var prov = provider.First();

                // this doesn't honor the setting FACILITY_DEFAULT_DOC_ADDR_IND

                if (string.IsNullOrEmpty(prov.LastName))
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_LAST_REQUIRED);
                    validationErrors.Add(sb.ToString());
                }

                // The prescriber address is required, unlike the patient's, and it may have at
                // most 35 characters.
                if (string.IsNullOrEmpty(prov.AddressLine1))
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_ADDRESS_REQUIRED);
                    validationErrors.Add(sb.ToString());
                }
                else if (prov.AddressLine1.Length > 35)
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_ADDRESS_TOO_LONG, prov.AddressLine1.Length);
                    validationErrors.Add(sb.ToString());
                }

                if (string.IsNullOrEmpty(prov.City))
                {
                    // City, state and zip are checked only for presence, not for length.
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_ADDRESS_CITY_REQUIRED);
                    validationErrors.Add(sb.ToString());
                }

                if (string.IsNullOrEmpty(prov.State))
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_ADDRESS_STATE_REQUIRED);
                    validationErrors.Add(sb.ToString());
                }

                if (string.IsNullOrEmpty(prov.ZipCode))
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PRESCRIBER_ADDRESS_ZIP_REQUIRED);
                    validationErrors.Add(sb.ToString());
                }
            }

            if (string.IsNullOrEmpty(patientMedication.MedicationName))
            {
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.MEDICATION_NAME_REQUIRED);
                validationErrors.Add(sb.ToString());
            }

            // RXRefills is text, and only its presence and length are checked. "12" passes, "1000"
            // adds REFILLS_MAX_LENGTH, and non-numeric text of three characters or fewer is not
            // reported.
            if (string.IsNullOrEmpty(patientMedication.RXRefills))
            {
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.MEDICATION_REFILLS_REQUIRED, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }
            else if (patientMedication.RXRefills.Length > 3)
            {
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.REFILLS_MAX_LENGTH, patientMedication.BrandName, 3);
                validationErrors.Add(sb.ToString());
            }

            // SigText
            if (patientMedication.SigDescription.Length > 140)
            {
                // The three sig checks are independent. A 141-character sig gets only the too-long
                // message, and an empty sig gets only the blank message.
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.SIG_TOO_LONG, patientMedication.SigDescription.Length, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }
            if (patientMedication.SigDescription.Length == 0)
            {
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.SIG_IS_BLANK, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }
            // Only "\n" is searched for, so a lone "\r" is not reported.
            if (patientMedication.SigDescription.Contains("\n"))
            {
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.SIG_CONTAINS_NEWLINE, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }

            // Instructions
            if (patientMedication.RxSpecialInstruction.Length > 210)
            {
                // Special instructions may have at most 210 characters, and an empty value passes.
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.INSTRUCTIONS_TOO_LONG, patientMedication.RxSpecialInstruction.Length, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }

            // Quantity
            int temp;
            // "QS" is rejected by name, and any text that int.TryParse cannot read, such as "2.5"
            // or "10 tabs", adds QUANTITY_NON_NUMERIC. An empty quantity also fails the parse, so
            // it collects both this message and QUANTITY_NOT_SET. A 17-digit quantity overflows
            // int, so it adds this message and QUANTITY_MAX_LENGTH.
            if (patientMedication.RXQuantity.Equals("QS") || !int.TryParse(patientMedication.RXQuantity, out temp))
            {
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.QUANTITY_NON_NUMERIC, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }
            if (patientMedication.RXQuantity.Length == 0)
            {
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.QUANTITY_NOT_SET, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }
            if (patientMedication.RXQuantity.Length > 15)
            {
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.QUANTITY_MAX_LENGTH, patientMedication.BrandName, 15);
                validationErrors.Add(sb.ToString());
            }

            // DaysSupply
            int duration = 0;

            // make sure both the start and stop date are set for durations to be calculated
            if ((patientMedication.StopDate != DateTime.MinValue) && (patientMedication.StartDate != DateTime.MinValue))
            {
                // strange, but the only way this would be less than zero is if the dates are backwards, which is a logic error crash
                duration = (new DateTime(patientMedication.StopDate.Year, patientMedication.StopDate.Month,
                             patientMedication.StopDate.Day) -
                            new DateTime(patientMedication.StartDate.Year, patientMedication.StartDate.Month,
                                patientMedication.StartDate.Day)).Days + 1;
            }

            // this one can be faked or not set, because DaysSupply is an optional field in the schema
            if (duration.ToString().Length > 3)
            {
                // Duration counts both end days after the times are cut off, so a start on the 1st
                // and a stop on the 10th gives 10. It stays 0 when either date is MinValue. Only a
                // count of four or more characters is reported, so 1000 days fails, while -99 has
                // three characters and passes.
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.DURATION_MAX_LENGTH, patientMedication.BrandName, 3);
                validationErrors.Add(sb.ToString());
            }

            // ERX_RX_REQ_055
            if (patientMedication.IsPrescribedElse)
            {
                // A medication prescribed elsewhere is always an error, whatever else passes.
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.PRESCRIBED_ELSEWHERE, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }

            // DEA-SCHEDULE
            ValidateDEALimit(patientMedication, validationErrors);

            // ERX_RX_REQ_057
            if ((patientMedication.StopDate != DateTime.MinValue) && (DateTime.Today > patientMedication.StopDate))
            {
                // StopDate is compared with its time included. A stop of today at midnight is not
                // earlier than today and passes, while any time yesterday fails.
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.MEDICATION_IS_NOT_ACTIVE, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }

            // ERX_RX_REQ_039
            if (patientMedication.CreatedWhen == DateTime.MinValue)
            {
                // A CreatedWhen equal to MinValue counts as a missing written date.
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.MEDICATION_WRITTEN_DATE_REQUIRED, patientMedication.BrandName);
                validationErrors.Add(sb.ToString());
            }

            // A null destination skips every pharmacy check.
            if (destination != null)
            {
                // This check runs against the cached pharmacy list by id only, not against the
                // fields of the passed Pharmacy object.
                if (!IsValidDestination(destination.PharmacyId))
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PHARMACY_NOT_SUPPORTED, destination.Name);
                    validationErrors.Add(sb.ToString());
                }

                // Pharmacy destination missing info
                if (string.IsNullOrEmpty(destination.NcpdpId))
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PHARMACY_NCPDPID_REQUIRED);
                    validationErrors.Add(sb.ToString());
                }

                if (string.IsNullOrEmpty(destination.Name))
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat(Resources.PHARMACY_STORE_NAME_REQUIRED);
                    validationErrors.Add(sb.ToString());
                }
            }

            return validationErrors;
        }

        /// <summary>
        /// retrieves the DEA Code from MED M and compares to the ERX_DEA_Limit universal preference
        /// </summary>
        /// <param name="patientMedication">the medication whose NDC is checked</param>
        /// <param name="validationErrors">list that receives any validation errors</param>
        private void ValidateDEALimit(PatientMedication patientMedication, List<string> validationErrors)
        {
            int deaLimit = PreferenceHelper.GetUniversalPreference<int>(
                0,
                UniversalPreferenceKey.DeaAllowErxControlledSubstances);

            // check for ERX_DEA_LIMIT, ERX_RX_REQ_066
            if ((deaLimit == 1) || (deaLimit > 5) || (deaLimit < 0))
            {
                // Accepted limits are 0, 2, 3, 4 and 5. A limit of 1, a negative value or anything
                // above 5 adds this message and skips the drug check entirely.
                var sb = new StringBuilder();
                sb.AppendFormat(Resources.ERX_DEA_LIMIT_OUT_OF_RANGE, deaLimit);
                validationErrors.Add(sb.ToString());
                return;
            }

            // A limit of 0 is mapped to 6, so that an unset limit and a non-controlled drug share
            // the same value in the comparison below.
            if (deaLimit == 0)
            {
                // no limit set, and none should be checked
                deaLimit = 6;
            }

            // A limit of 2 skips the lookup entirely, so no drug is flagged at that setting.
            if (deaLimit != 2)
            {
                // check MED_M via DA App Service - this should always succeed
                using (InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess> das = new InProcService<MedicationMasterDataAccess, IMedicationMasterDataAccess>())
                {
                    var drugEntity = das.Proxy.GetMedicationByNdcId(patientMedication.NDC_ID);

                    // the Medication should always return
                    // .dea_id can be '0' when it is a non-controlled, set to 6 because that means that limit is null.  
                    if (drugEntity != null)
                    {
                        // A DeaId of 0 is mapped to 6 just below, matching the mapping for an
                        // unset limit.
                        int drugDEA = Convert.ToInt32(drugEntity.DeaId);

                        bool flag = false;
                        if (drugDEA == 0)
                        {
                            drugDEA = 6;
                        }

                        // When the limit was unset (6), any drug whose DEA id is not 0, for
                        // example 2, is flagged. Otherwise a drug is flagged when its DEA id is
                        // below the limit. With a limit of 4, a drug of 3 is flagged, while drugs
                        // of 4, 5 or 0 (mapped to 6) pass.
                        if (deaLimit == 6 && drugDEA != 6)
                        {
                            flag = true;
                        }
                        else if (deaLimit > drugDEA)
                        {
                            flag = true;
                        }

                        if (flag)
                        {
                            var sb = new StringBuilder();
                            // The limit is shown as 0 when it was mapped from 0 to 6, so the
                            // message carries the preference value as set.
                            sb.AppendFormat(Resources.ERX_DEA_LIMIT_EXCEEDED, patientMedication.BrandName, drugDEA, deaLimit == 6 ? 0 : deaLimit);
                            validationErrors.Add(sb.ToString());
                        }
                    }
                    else
                    {
                        // A drug missing from the medication master is reported to the caller and
                        // also logged, and no limit comparison takes place.
                        var sb = new StringBuilder();
                        sb.AppendFormat(Resources.ERX_DEA_LIMIT_NOT_CHECKED, patientMedication.BrandName, patientMedication.NDC_ID);
                        validationErrors.Add(sb.ToString());
                        Logger.Error(string.Format("unable to validate dea limit for ndc ({0})", patientMedication.NDC_ID));
                    }
                }
            }
        }
    }
}
