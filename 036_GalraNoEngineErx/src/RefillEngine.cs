/*
 * Turns incoming pharmacy refill requests into provider decisions and outgoing refill responses.
 * Each operation loads the stored request message and parses it with a RefillRequestReader chosen
 * by the message type. GetDetailedRefillRequest flattens the parsed request for display. Approve
 * and Deny build a RefillResponse from it, write the XML, record it in erx history and the export
 * queue, complete the workflow task, write a patient email text file through CreatePatientEmail,
 * and then mark the request with that email's id. Every data-access call opens its own
 * InProcService in a using block, and provider and user data come from ListCache while settings
 * come from PreferenceCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.IO;

using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Erx;
using GalraNo.Contract.ErxRefills;
using GalraNo.Core.Logging;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.DataAccess.Erx;
using GalraNo.Engine.Erx.SureScripts;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Server.Core;

namespace GalraNo.Engine.Erx
{
    /// <summary>
    /// Session, used below for enterprise, practice and user ids, is read directly by the response
    /// setup and the email record. Its values must match the caller that owns the refill request.
    /// </summary>
    [InProcServiceBehavior]
    public class RefillEngine : InProcServiceBase, IRefillEngine
    {
        /// <summary>
        /// Returns a RefillRequest resolved from the given RequestId
        /// </summary>
        /// <param name="requestId">RequestId of the RefillRequest</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public DetailedRefillRequest GetDetailedRefillRequest(Guid requestId)
        {
            // Stays null until both the stored message and its parsed form are found, so the
            // method either returns a fully populated object or throws.
            DetailedRefillRequest detailedRefillRequest = null;
            RequestMessage requestMessage = null;

            // retreive request message
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The raw stored message is looked up by the same RequestId that identifies the
                // refill request. Its Type picks the parser and its Message holds the data to
                // parse.
                requestMessage = erxDataAccess.Proxy.GetRequestMessage(requestId);
            }
            // A missing message is an exception here, not an empty result. The id is put in the
            // message so the failing request can be traced.
            if (requestMessage == null)
            {
                // The plain Exception type is used, so callers cannot tell this failure from the
                // parse failure below except by the message text.
                throw new Exception(string.Format("unable to load erx request message for id ({0})", requestId));
            }

            // create reader based on message type (V8R2b5 vs. 10.4)
            var refillRequestReader = new RefillRequestReader(requestMessage.Type);

            // parse refill request from message data
            var refillRequest = refillRequestReader.GetRxRefillRequest(requestMessage.Message);
            // The reader can return null for a message it cannot turn into a refill request. That
            // case is raised as an exception that carries the same id.
            if (refillRequest == null)
            {
                throw new Exception(string.Format("unable to load rx refill request for id ({0})", requestId));
            }

            // populate details
            detailedRefillRequest = new DetailedRefillRequest();

            // OrderId and RxReferenceNumber come from the pharmacy's message unchanged. Approve
            // and Deny later copy them from the reparsed request into the response.
            detailedRefillRequest.OrderId = refillRequest.OrderId;
            detailedRefillRequest.RxReferenceNumber = refillRequest.RxReferenceNumber;
            // This is the message id from the request header as parsed, not a new id. Approve and
            // Deny convert the same header value with Utility.ToSSGuid to relate their responses.
            detailedRefillRequest.MessageId = refillRequest.Header.MessageId;
            

            // Patient and prescriber names are rendered by the ToString of the parsed name
            // objects, so their layout is set by that type.
            detailedRefillRequest.PatientName = refillRequest.Patient.Name.ToString();
            detailedRefillRequest.ProviderName = refillRequest.Prescriber.Name.ToString();

            // Only the first listed number is used. When the list is empty, an empty string is
            // stored, so this field is never left null by this branch.
            if (refillRequest.Prescriber.ContactNumbers.Count > 0)
            {
                detailedRefillRequest.ProviderContactNumber = refillRequest.Prescriber.ContactNumbers[0].Number;
            }
            else
            {
                // Uses an empty string rather than null, like the supervisor and pharmacy branches
                // below.
                detailedRefillRequest.ProviderContactNumber = string.Empty;
            }

            // Clinic name and specialty code are copied as sent. The specialty stays a code and is
            // not translated to a description.
            detailedRefillRequest.ProviderClinicName = refillRequest.Prescriber.ClinicName;
            detailedRefillRequest.ProviderSpecialty = refillRequest.Prescriber.SpecialtyCode;
            // The agent and supervisor names go through ToString in the same way as the prescriber
            // name above.
            detailedRefillRequest.PrescriberAgentName = refillRequest.Prescriber.AgentName.ToString();
            detailedRefillRequest.SupervisorName = refillRequest.Supervisor.Name.ToString();

            // The supervisor contact number follows the same first-or-empty rule as the
            // prescriber's.
            if (refillRequest.Supervisor.ContactNumbers.Count > 0)
            {
                detailedRefillRequest.SupervisorContactNumber = refillRequest.Supervisor.ContactNumbers[0].Number;
            }
            else
            {
                detailedRefillRequest.SupervisorContactNumber = string.Empty;
            }

            // The supervisor clinic name and specialty code are copied without translation.
            detailedRefillRequest.SupervisorClinicName = refillRequest.Supervisor.ClinicName;
            detailedRefillRequest.SupervisorSpecialty = refillRequest.Supervisor.SpecialtyCode;

            // The pharmacy store name is copied, and the address is flattened to one string by the
            // parsed address object's ToString.
            detailedRefillRequest.PharmacyName = refillRequest.Pharmacy.StoreName;
            detailedRefillRequest.PharmacyAddress = refillRequest.Pharmacy.Address.ToString();

            // The pharmacy phone uses the same first-or-empty rule as the prescriber and
            // supervisor numbers.
            if (refillRequest.Pharmacy.ContactNumbers.Count > 0)
            {
                detailedRefillRequest.PharmacyContactNumber = refillRequest.Pharmacy.ContactNumbers[0].Number;
            }
            else
            {
                detailedRefillRequest.PharmacyContactNumber = string.Empty;
            }

            // The drug description and days supplied come straight from the medication element of
            // the message.
            detailedRefillRequest.MedicationName = refillRequest.Medication.DrugDescription;
            detailedRefillRequest.DaysSupply = refillRequest.Medication.DaysSupplied;
            // A parsed date equal to Utility.DefaultDate() is turned into DateTime.MinValue, so
            // consumers need to check for only one "no date" value.
            detailedRefillRequest.LastFillDate = refillRequest.Medication.LastFillDate == Utility.DefaultDate() ?
                DateTime.MinValue : refillRequest.Medication.LastFillDate;
            // WrittenDate follows the same sentinel mapping as LastFillDate.
            detailedRefillRequest.WrittenDate = refillRequest.Medication.WrittenDate == Utility.DefaultDate() ?
                DateTime.MinValue : refillRequest.Medication.WrittenDate;
            // The substitution flag and directions (Sig) are copied as parsed.
            detailedRefillRequest.Substitution = refillRequest.Medication.SubstitutionAllowed;
            detailedRefillRequest.Sig = refillRequest.Medication.Directions;

            // The pharmacy's note is copied onto the details for display.
            detailedRefillRequest.Note = refillRequest.Medication.Note;
            // Strength is kept as sent. The dosage form and strength units arrive coded and are
            // turned into readable descriptions by the Utility helpers.
            detailedRefillRequest.Strength = refillRequest.Medication.DrugCoded.Strength;
            detailedRefillRequest.DosageForm = Utility.GetDoseFormDescription(refillRequest.Medication.DrugCoded.DosageForm);
            detailedRefillRequest.Units = Utility.GetUnitDescription(refillRequest.Medication.DrugCoded.StrengthUnits);
            // The coded product code becomes NdcId.
            detailedRefillRequest.NdcId = refillRequest.Medication.DrugCoded.ProductCode;
            // The refill quantity is copied as the message gives it, with no check that it is a
            // number.
            detailedRefillRequest.Refills = refillRequest.Medication.Refills.Quantity;

            // By default the displayed quantity is the numeric quantity from the message.
            string quantity = refillRequest.Medication.Quantity;
            // The qualifier is upper-cased and trimmed before comparing. For example, a quantity
            // of "30" with qualifier " prn" is shown as "PRN" rather than 30.
            if (string.Equals("PRN", refillRequest.Medication.QuantityQualifier.ToUpper().Trim()))
            {
                quantity = "PRN";
            }

            detailedRefillRequest.Quantity = quantity;

            // All fields are set from the one parsed request. No database state is changed by this
            // method.
            return detailedRefillRequest;
        }

        /// <summary>
        /// Returns a PatientMedication corresponding to that identfied by the unique id
        /// </summary>
        /// <param name="messageId">message unique id corresponding to medication</param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientMedication GetPatientMedicationToRenewFromRefillRequestMessageId(Guid messageId)
        {
            // Holds the medication found by the third lookup. The method throws before this point
            // if either earlier lookup fails.
            PatientMedication medicationToRenew = null;

            // load up support refill stuffs (medication unique id originally found here)
            ErxRefillDetails erxRefillDetails = null;
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The refill details row is keyed by the message id and supplies the person and
                // NDC used for the next lookup.
                erxRefillDetails = erxDataAccess.Proxy.GetErxRefillDetails(messageId);
            }
            if (erxRefillDetails == null)
            {
                // Without the details there is no person or NDC to search by, so the method stops
                // with an exception.
                throw new Exception(string.Format("unable to load erx refill details for id ({0})", messageId));
            }

            // hope someone hasn't messed up the medication coding in the meantime >.<
            Guid medicationUniqueIdToRenew = Guid.Empty;
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The person and NDC pair is mapped to a medication unique id on the patient's
                // chart. The medication is found by drug code, not by a stored link.
                medicationUniqueIdToRenew = erxDataAccess.Proxy.GetRefillMedicationUniqueId(erxRefillDetails.PersonId, erxRefillDetails.NdcId);
            }
            // Guid.Empty from the lookup means no chart medication matched this person and NDC,
            // and that case is raised as an exception.
            if (medicationUniqueIdToRenew == Guid.Empty)
            {
                throw new Exception(string.Format("unable to load refill medication for person ({0}) and ndc ({1})",
                    erxRefillDetails.PersonId, erxRefillDetails.NdcId));
            }

            // load medication to renew
            using (var patientMedicationDataAccess = new InProcService<PatientMedicationDataAccess, IPatientMedicationGet>())
            {
                // The full PatientMedication is loaded by unique id, with Guid.Empty passed as the
                // second argument. It is returned without a further null check.
                medicationToRenew = patientMedicationDataAccess.Proxy.GetByUniqueId(medicationUniqueIdToRenew, Guid.Empty);
            }

            return medicationToRenew;
        }

        /// <summary>
        /// Approves the given refill request 
        /// </summary>
        /// <param name="approvedRefillRequest">details of refill / renewal approval</param>
        /// <param name="encounterId">encounter context of refill request approval</param>
        /// <returns>resulting response with indicator to success and error messages</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public RefillResult Approve(ApprovedRefillRequest approvedRefillRequest, Guid encounterId)
        {
            // The result starts as a success and shares the errors list. Business-rule failures
            // add a message, set Succeeded false and return, while missing data throws.
            var refillResult = new RefillResult();
            var errors = new List<string>();
            refillResult.Succeeded = true;
            refillResult.Errors = errors;

            // Refills counts total fills, including the first one, so zero or fewer is rejected
            // before anything is loaded or written.
            if (approvedRefillRequest.Refills < 1)
            {
                var message = new StringBuilder();
                message.AppendFormat(Resources.INVALID_REFILL_AMOUNT);
                errors.Add(message.ToString());
                refillResult.Succeeded = false;
                return refillResult;
            }

            // load up support refill stuffs (medication unique id originally found here)
            ErxRefillDetails erxRefillDetails = null;
            // The refill details are keyed by the request id. They supply the pharmacy, DEA class,
            // provider, person and requested amounts used below.
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                erxRefillDetails = erxDataAccess.Proxy.GetErxRefillDetails(approvedRefillRequest.Request.RequestId);
            }
            if (erxRefillDetails == null)
            {
                throw new Exception(string.Format("approve refill failed, unable to load erx refill details for ({0})", approvedRefillRequest.Request.RequestId));
            }
            // A pharmacy name and id are both needed because the response, history rows and
            // dispense audit are all tied to the requesting pharmacy.
            if (string.IsNullOrEmpty(erxRefillDetails.PharmacyName) || erxRefillDetails.PharmacyId == Guid.Empty)
            {
                throw new Exception(string.Format("approve refill failed, unable to find requesting pharmacy for ({0})",
                    approvedRefillRequest.Request.RequestId));
            }

            // Any DEA class above zero stops the approval with a formatted message that includes
            // the class. For example, class 2 returns REFILL_DEA_NOT_SUPPORTED with 2, and class 0
            // goes on.
            int deaClass = Convert.ToInt32(erxRefillDetails.DeaClass);
            if (deaClass > 0)
            {
                var message = new StringBuilder();
                message.AppendFormat(Resources.REFILL_DEA_NOT_SUPPORTED, deaClass);
                errors.Add(message.ToString());
                refillResult.Succeeded = false;
                return refillResult;
            }

            // hope someone hasn't messed up the medication coding in the meantime >.<
            PatientMedication medicationToRenew = null;
            using (var patientMedicationDataAccess = new InProcService<PatientMedicationDataAccess, IPatientMedicationGet>())
            {
                // The medication to renew is taken from the caller's MedicationUniqueIdToRenew,
                // not looked up again by NDC. Its PracticeId scopes the provider lookups below.
                medicationToRenew = patientMedicationDataAccess.Proxy.GetByUniqueId(approvedRefillRequest.MedicationUniqueIdToRenew, Guid.Empty);
            }
            if (medicationToRenew == null)
            {
                throw new Exception(string.Format("approve refill failed, unable to load medication id ({0})",
                    approvedRefillRequest.MedicationUniqueIdToRenew));
            }

            // The eRx provider must exist for this provider in the medication's practice.
            // DefaultIfEmpty().First() yields null when there is no match, and that null is raised
            // as an exception.
            ErxProvider eRxProvider = ListCache.Lists.ErxProviders.Where(p => p.ProviderId == erxRefillDetails.ProviderId
                && p.PracticeId == medicationToRenew.PracticeId).DefaultIfEmpty().First();
            if (eRxProvider == null)
            {
                throw new Exception(string.Format("approve refill failed, unable to load provider ({0})", erxRefillDetails.ProviderId));
            }

            // Guid.Empty means no supervisor substitution. The response then keeps the supervisor
            // from the incoming request.
            var supervisingProviderId = Guid.Empty;
            // lookup supervisor on refill request (if supervisor required on eRx)
            if (eRxProvider.RequireSupervisorInd)
            {
                // Finds the provider's configured supervisor in the same practice, joined to
                // Providers and ErxProviders. The supervisor needs at least one of a DEA number,
                // NPI or SPI, must not itself require supervision, and must not be deleted. The
                // ErxProviders join matches on ProviderId only. Deny uses a stricter filter that
                // needs all three identifiers.
                var supervisor = ListCache.Lists.ProviderPractices.Where(pp => pp.ProviderId == eRxProvider.SupervisingProviderId
                    && pp.PracticeId == eRxProvider.PracticeId)
                    .Join(ListCache.Lists.Providers, pp => pp.ProviderId, pm => pm.ProviderId, (pp, pm) => new { pp, pm })
                    .Join(ListCache.Lists.ErxProviders, p => p.pp.ProviderId, pe => pe.ProviderId, (p, pe) => new { p, pe })
                    .Where(p => (!string.IsNullOrEmpty(p.p.pp.DeaNumber)
                        || !string.IsNullOrEmpty(p.p.pm.NationalProviderId)
                        || !string.IsNullOrEmpty(p.pe.SpiNbr))
                        && !p.pe.RequireSupervisorInd
                        && !p.p.pm.DeleteInd).Select(p => p.p.pp).DefaultIfEmpty().First();

                // validate supervisor
                if (supervisor == null)
                {
                    // A supervisor-required provider with no eligible supervisor is a business
                    // failure reported in the result, and nothing has been renewed yet.
                    errors.Add(Resources.SUPERVISOR_REQUIRED);
                    refillResult.Succeeded = false;
                    return refillResult;
                }

                // The supervisor's eRx record is looked up again by both provider and practice, so
                // an eRx entry only in another practice does not count.
                var ErxSupervisor = ListCache.Lists.ErxProviders.Where(p => p.ProviderId == supervisor.ProviderId && p.PracticeId == supervisor.PracticeId).DefaultIfEmpty().First();

                // validate supervising provider
                if (ErxSupervisor == null)
                {
                    errors.Add(Resources.SUPERVISOR_REQUIRED);
                    refillResult.Succeeded = false;
                    return refillResult;
                }

                // From here on, a non-empty id makes the response build its supervisor block from
                // cached data instead of copying it from the request.
                supervisingProviderId = ErxSupervisor.ProviderId;
            }
            
            
            // have med & no renewal, attempt renewal
            var newMedicationUnqiueId = Guid.Empty;
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The approved count includes the first fill, so the renewal stores one fewer. For
                // example, approving 3 renews with 2 remaining refills.
                int remainingRefills = approvedRefillRequest.Refills - 1;
                // RenewMedication creates the renewed chart medication and returns its new unique
                // id, which is reloaded later for the dispense audit.
                newMedicationUnqiueId = erxDataAccess.Proxy.RenewMedication(approvedRefillRequest.MedicationUniqueIdToRenew, remainingRefills,
                    encounterId, approvedRefillRequest.MedicationDurAuditId,
                    erxRefillDetails.RequestedAmount, erxRefillDetails.ProviderId);
            }
            // An empty id means the renewal was not created. That is reported as an error result,
            // and no response message is written.
            if (newMedicationUnqiueId == Guid.Empty)
            {
                errors.Add(Resources.UNABLE_TO_RENEW_MEDICATION);
                refillResult.Succeeded = false;
                return refillResult;
            }

            // load up incoming request message
            RequestMessage requestMessage = null;
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The request message is loaded again to build the outgoing response. This happens
                // after the renewal, so a missing message here throws with the renewal already
                // stored.
                requestMessage = erxDataAccess.Proxy.GetRequestMessage(approvedRefillRequest.Request.RequestId);
            }
            if (requestMessage == null)
            {
                throw new Exception(string.Format("approve refill failed, unable to load erx request message for id ({0})",
                    approvedRefillRequest.Request.RequestId));
            }

            // create reader based on message type (V8R2b5 vs. 10.4)
            var refillRequestReader = new RefillRequestReader(requestMessage.Type);

            // parse refill request from message data
            var refillRequest = refillRequestReader.GetRxRefillRequest(requestMessage.Message);

            // create response for later rxhistory updates
            var refillResponse = new RefillResponse();
            // The response is stamped with the current session's enterprise, practice and user
            // before the transaction data is set.
            refillResponse.SetIds(Session.EnterpriseId, Session.PracticeId, Session.UserId.ToString());
            refillResponse.PersonId = erxRefillDetails.PersonId;
            refillResponse.ProviderId = erxRefillDetails.ProviderId;
            refillResponse.PharmacyId = erxRefillDetails.PharmacyId;

            // The sender and receiver ids come from the request header's From and To values
            // through Utility.GetIDFromEMail.
            var from = Utility.GetIDFromEMail(refillRequest.Header.From);
            var to = Utility.GetIDFromEMail(refillRequest.Header.To);
            // Each response gets a new message id, which later keys the history row, the export
            // row and the link on the refill request.
            var messageId = Guid.NewGuid();

            // load message id for rxhistory
            var relatesToMessageId = Utility.ToSSGuid(refillRequest.Header.MessageId);

            refillResponse.SetTransactionData(from, to, messageId, relatesToMessageId);
            // The test-message flag is copied from the request so a test request gets a test
            // response.
            refillResponse.Header.TestMessageInd = refillRequest.Header.TestMessageInd;

            // load message elements via static message request
            refillResponse.Pharmacy = refillRequest.Pharmacy;
            // The prescriber block is reused from the request, while the supervisor block depends
            // on the lookup above.
            refillResponse.Prescriber = refillRequest.Prescriber;

            // With no supervisor resolved, the request's own supervisor element is echoed back.
            if (supervisingProviderId == Guid.Empty)
            {
                refillResponse.Supervisor = refillRequest.Supervisor;
            }
            else
            {
                // The supervisor's eRx, practice and provider records are looked up for the
                // medication's practice and passed together to SetSupervisor.
                var eRxSupervisor = ListCache.Lists.ErxProviders.Where(p => p.ProviderId == supervisingProviderId
                    && p.PracticeId == medicationToRenew.PracticeId).DefaultIfEmpty().First();
                var supervisorUniversalProvider = ListCache.Lists.ProviderPractices.Where(p => p.ProviderId == supervisingProviderId
                    && p.PracticeId == medicationToRenew.PracticeId).DefaultIfEmpty().First();
                var supervisorProvider = ListCache.Lists.Providers.Where(p => p.ProviderId == supervisingProviderId).DefaultIfEmpty().First();

                // Only a missing Providers row throws here. The other two lookups can be null when
                // they reach SetSupervisor.
                if (supervisorProvider == null)
                {
                    throw new Exception(string.Format("approve refill failed, unable to load supervising provider for id ({0})", 
                        supervisingProviderId));
                }

                refillResponse.SetSupervisor(eRxSupervisor, supervisorUniversalProvider, supervisorProvider);
            }


            // load message elements via static message request
            refillResponse.Patient = refillRequest.Patient;
            // The patient and medication elements come from the request. The medication element is
            // edited below to show what was approved.
            refillResponse.Medication = refillRequest.Medication;

            // load up refill reference numbers
            refillResponse.RxReferenceNumber = refillRequest.RxReferenceNumber;
            refillResponse.OrderId = refillRequest.OrderId;

            // set response to come from message and set other flags
            var refillStatus = enumSureScriptsRefillStatus.eAPPROVED;
            // Starts at 0, so a value that cannot be converted counts as zero requested refills.
            int requestedRefills = 0;
            try
            {
                // The renewal has already been stored at this point. A requested quantity that
                // does not convert is logged and counted as 0, so the approval still completes.
                requestedRefills = Convert.ToInt32(erxRefillDetails.RequestedRefillQuantity);
            }
            catch (Exception)
            {
                // The log keeps the raw requested value and the message id, and the approval goes
                // on instead of failing.
                Logger.Error(string.Format("unable to convert requested refill quantity of '{0}' ToInt32 for message ({1})",
                    erxRefillDetails.RequestedRefillQuantity, erxRefillDetails.MessageId));
            }

            // Any difference between the approved count and the requested count marks the response
            // as approved with changes. For example, requested "2" and approved 2 gives eAPPROVED,
            // and requested "2" with approved 3 gives eAPPROVED_WITH_CHANGES.
            if (approvedRefillRequest.Refills != requestedRefills)
            {
                refillStatus = enumSureScriptsRefillStatus.eAPPROVED_WITH_CHANGES;
            }

            // The status, the provider's note and Approved = true go into the approval block that
            // the writer serializes.
            refillResponse.ApprovalStatus.Response = refillStatus;
            refillResponse.ApprovalStatus.Note = approvedRefillRequest.Note;
            refillResponse.ApprovalStatus.Approved = true;

            // load up values from regEngine renewal
            refillResponse.Medication.Refills.Quantity = approvedRefillRequest.Refills.ToString();
            // The response carries the full approved count, for example "3", while the stored
            // renewal received 2. The refill type is fixed to a number of refills.
            refillResponse.Medication.Refills.RefillType = enumSureScriptRefillType.eNUMBER_OF_REFILLS;
            // The written date is reset to the current local time of the server.
            refillResponse.Medication.WrittenDate = DateTime.Now;

            // load config for use in msg exports
            SureScriptsSettings refillResponseSettings = null;
            using (var settingsDataAccess = new InProcService<SureScriptsSettingsDataAccess, ISureScriptsSettingsDataAccess>())
            {
                // The message settings are loaded before the writer runs, because WriteXML uses
                // them.
                refillResponseSettings = settingsDataAccess.Proxy.GetSettings();
            }

            // create outgoing message
            var refillResponseWriter = new RefillResponseWriter();
            // Settings must be set before WriteXML. The writer's Xml property then feeds the
            // history, export and email-independent updates below.
            refillResponseWriter.Settings = refillResponseSettings;
            refillResponseWriter.WriteXML(refillResponse);
                    
            // insert rxhistory
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The enrollment type is recorded as the responsibility of the new history row.
                var responseResponsibility = refillResponse.EnrollmentType.ToString();
                var msgType = enumSureScriptsMessageType.RefillResponse.ToString();

                // db-tier handles date
                erxDataAccess.Proxy.UpdateErxHistory(approvedRefillRequest.Request.RequestId, msgType, refillResponseWriter.Xml);
                // A new history row stores the response XML under the response's own message id,
                // together with pharmacy, provider, person and order.
                erxDataAccess.Proxy.AddToErxHistory(responseResponsibility, msgType, refillResponseWriter.Xml, refillResponse.Header.MessageId, refillResponse.PharmacyId, refillResponse.ProviderId, refillResponse.PersonId, refillResponse.OrderId);
                // The XML is queued for export under the same message id, with the literal "P"
                // passed as the last argument.
                erxDataAccess.Proxy.AddToSureScriptsMsgExport(refillResponseWriter.Xml, msgType, refillResponse.Header.MessageId, "P");
                // The refill request is linked to the response message id so it can be traced to
                // its answer.
                erxDataAccess.Proxy.UpdateErxRefillRequest(approvedRefillRequest.Request.RequestId, refillResponse.Header.MessageId);
            }

            // reload medication for message export (so correct bit of xml)
            PatientMedication patientMedicationCurrent = null;
            using (var patientMedicationDataAccess = new InProcService<PatientMedicationDataAccess, IPatientMedicationGet>())
            {
                // The renewed medication is loaded by the id returned from RenewMedication, not by
                // the original id, so the audit records the new entry.
                patientMedicationCurrent = patientMedicationDataAccess.Proxy.GetByUniqueId(newMedicationUnqiueId, Guid.Empty);
            }

            // add dispense audit with pharmacy
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The dispense audit ties the renewed medication to the requesting pharmacy and to
                // the response message id.
                erxDataAccess.Proxy.AuditSentMedication(patientMedicationCurrent, erxRefillDetails.PharmacyId, erxRefillDetails.PharmacyName, refillResponse.Header.MessageId);
                
                // complete workskitem (might already be done by issue editing)
                if (!erxDataAccess.Proxy.IsWorkflowTaskAccepted(approvedRefillRequest.Request.WorkflowTaskId))
                {
                    // complete providerworkflow
                    erxDataAccess.Proxy.CompleteErxRefillRequestWorkflowTask(approvedRefillRequest.Request.WorkflowTaskId);
                }
            }

            // send email to patient
            var emailId = SendRefillApprovedEmail(erxRefillDetails, encounterId, approvedRefillRequest.Refills, approvedRefillRequest.Note);

            // update erxRefilRequest table
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The status is updated last, with "A" and the id of the email just created. A
                // failure in the email step leaves this status unchanged.
                erxDataAccess.Proxy.UpdateErxRefillRequestStatus(approvedRefillRequest.Request.RequestId, emailId, "A");
            }
            // The result returned here still has Succeeded true and no errors.
            return refillResult;
        }

        /// <summary>
        /// Denys the given refill request
        /// </summary>
        /// <param name="deniedRefillRequest">details of refill / renewal denial</param>
        /// <param name="encounterId">encounter context of refill request denial</param>
        /// <returns>resulting response with indicator to success and error messages</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public RefillResult Deny(DeniedRefillRequest deniedRefillRequest, Guid encounterId)
        {
            // The result starts as a success. Only the supervisor checks below turn it into a
            // failure; other problems surface as exceptions from the calls.
            var refillResult = new RefillResult();
            refillResult.Succeeded = true;
            var errors = new List<string>();
            refillResult.Errors = errors;

            // load up support refill stuffs (medication unique id originally found here)
            ErxRefillDetails erxRefillDetails = null;
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // Loads the same refill details as Approve. Here they supply the person, provider,
                // pharmacy and NDC for the response and lookups.
                erxRefillDetails = erxDataAccess.Proxy.GetErxRefillDetails(deniedRefillRequest.Request.RequestId);
            }

            // load up incoming request message
            RequestMessage requestMessage = null;
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The stored request message is parsed again to build the denial from the original
                // elements.
                requestMessage = erxDataAccess.Proxy.GetRequestMessage(deniedRefillRequest.Request.RequestId);
            }

            // create reader based on message type (V8R2b5 vs. 10.4)
            var refillRequestReader = new RefillRequestReader(requestMessage.Type);

            // parse refill request from message data
            var refillRequest = refillRequestReader.GetRxRefillRequest(requestMessage.Message);

            // create response for later rxhistory updates
            var refillResponse = new RefillResponse();
            // Identity and transaction setup follow the same steps as Approve: session ids,
            // request parties, a new message id and a link to the request's id.
            refillResponse.SetIds(Session.EnterpriseId, Session.PracticeId, Session.UserId.ToString());
            refillResponse.PersonId = erxRefillDetails.PersonId;
            refillResponse.ProviderId = erxRefillDetails.ProviderId;
            refillResponse.PharmacyId = erxRefillDetails.PharmacyId;

            // The sender and receiver ids are taken from the request header in the same way as in
            // Approve.
            var from = Utility.GetIDFromEMail(refillRequest.Header.From);
            var to = Utility.GetIDFromEMail(refillRequest.Header.To);
            // Each denial gets a new message id, which keys the history, export and refill-request
            // link below.
            var messageId = Guid.NewGuid();

            // load message id for rxhistory
            var relatesToMessageId = Utility.ToSSGuid(refillRequest.Header.MessageId);

            // The response is related to the request's converted header message id, and the test
            // flag is copied from the request.
            refillResponse.SetTransactionData(from, to, messageId, relatesToMessageId);
            refillResponse.Header.TestMessageInd = refillRequest.Header.TestMessageInd;

            // load message elements via static message request
            refillResponse.Pharmacy = refillRequest.Pharmacy;
            // The pharmacy, prescriber, patient and medication elements are reused from the parsed
            // request.
            refillResponse.Prescriber = refillRequest.Prescriber;

            // load message elements via static message request
            refillResponse.Patient = refillRequest.Patient;
            refillResponse.Medication = refillRequest.Medication;

            // hope someone hasn't messed up the medication coding in the meantime >.<
            // load up support refill stuffs (medication unique id originally found here)
            var medicationUniqueIdToRenew = Guid.Empty;
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // Unlike Approve, the medication is found again from person and NDC, because the
                // denial carries no chosen medication id.
                medicationUniqueIdToRenew = erxDataAccess.Proxy.GetRefillMedicationUniqueId(erxRefillDetails.PersonId, erxRefillDetails.NdcId);
            }

            // load current medication from medication unique id
            PatientMedication patientMedicationToRenew = null;
            using (var patientMedicationDataAccess = new InProcService<PatientMedicationDataAccess, IPatientMedicationGet>())
            {
                // This can yield no medication, and the provider lookup below allows for that.
                patientMedicationToRenew = patientMedicationDataAccess.Proxy.GetByUniqueId(medicationUniqueIdToRenew, Guid.Empty);
            }

            // The patientMedicationToRenew null test inside the predicate means a missing
            // medication gives a null provider instead of an exception, so the supervisor step is
            // skipped.
            ErxProvider eRxProvider = ListCache.Lists.ErxProviders.Where(p => p.ProviderId == erxRefillDetails.ProviderId
                && patientMedicationToRenew != null && p.PracticeId == patientMedicationToRenew.PracticeId).DefaultIfEmpty().First();

            // The default Guid.Empty means the request's own supervisor element is used.
            var supervisingProviderId = Guid.Empty;
            // lookup supervisor on refill request (if supervisor required on eRx)
            if (eRxProvider != null && eRxProvider.RequireSupervisorInd)
            {
                // The supervisor filter here needs a DEA number, NPI and SPI all present, stricter
                // than Approve's any-of rule. The supervisor also must not require supervision and
                // must not be deleted.
                var supervisor = ListCache.Lists.ProviderPractices.Where(pp => pp.ProviderId == eRxProvider.SupervisingProviderId
                    && pp.PracticeId == eRxProvider.PracticeId)
                    .Join(ListCache.Lists.Providers, pp => pp.ProviderId, pm => pm.ProviderId, (pp, pm) => new { pp, pm })
                    .Join(ListCache.Lists.ErxProviders, p => p.pp.ProviderId, pe => pe.ProviderId, (p, pe) => new { p, pe })
                    .Where(p => !string.IsNullOrEmpty(p.p.pp.DeaNumber)
                        && !string.IsNullOrEmpty(p.p.pm.NationalProviderId)
                        && !p.pe.RequireSupervisorInd
                        && !string.IsNullOrEmpty(p.pe.SpiNbr)
                        && !p.p.pm.DeleteInd).Select(p => p.p.pp).DefaultIfEmpty().First();

                // validate supervisor
                if (supervisor == null)
                {
                    // A missing eligible supervisor returns a failed result before any response is
                    // written or any status changes.
                    errors.Add(Resources.SUPERVISOR_REQUIRED);
                    refillResult.Succeeded = false;
                    return refillResult;
                }

                // The supervisor's eRx record must exist for its own provider and practice.
                var ErxSupervisor = ListCache.Lists.ErxProviders.Where(p => p.ProviderId == supervisor.ProviderId && p.PracticeId == supervisor.PracticeId).DefaultIfEmpty().First();

                // validate supervising provider
                if (ErxSupervisor == null)
                {
                    errors.Add(Resources.SUPERVISOR_REQUIRED);
                    refillResult.Succeeded = false;
                    return refillResult;
                }

                // A non-empty id here means eRxProvider matched, which in turn means
                // patientMedicationToRenew was not null. The practice lookups below depend on
                // that.
                supervisingProviderId = ErxSupervisor.ProviderId;
            }

            if (supervisingProviderId == Guid.Empty)
            {
                refillResponse.Supervisor = refillRequest.Supervisor;
            }
            else
            {
                // Unlike Approve, no lookup result is checked before SetSupervisor, so it receives
                // whatever the cache queries return.
                var eRxSupervisor = ListCache.Lists.ErxProviders.Where(p => p.ProviderId == supervisingProviderId
                    && p.PracticeId == patientMedicationToRenew.PracticeId).DefaultIfEmpty().First();
                var supervisorUniversalProvider = ListCache.Lists.ProviderPractices.Where(p => p.ProviderId == supervisingProviderId
                    && p.PracticeId == patientMedicationToRenew.PracticeId).DefaultIfEmpty().First();
                var supervisorProvider = ListCache.Lists.Providers.Where(p => p.ProviderId == supervisingProviderId).DefaultIfEmpty().First();

                refillResponse.SetSupervisor(eRxSupervisor, supervisorUniversalProvider, supervisorProvider);
            }

            // load up refill reference numbers
            refillResponse.RxReferenceNumber = refillRequest.RxReferenceNumber;
            // The order id and reference number tie the denial back to the pharmacy's request.
            refillResponse.OrderId = refillRequest.OrderId;

            // set response to come from message and set other flags
            refillResponse.ApprovalStatus.Response = enumSureScriptsRefillStatus.eDENIED;
            // The provider's note and chosen reason go into the approval block, with Approved set
            // to false.
            refillResponse.ApprovalStatus.Note = deniedRefillRequest.Note;
            refillResponse.ApprovalStatus.Approved = false;
            refillResponse.ApprovalStatus.DenyReason = deniedRefillRequest.Reason;

            // note denial quantity and type
            refillResponse.Medication.Refills.Quantity = "0";
            // A denial reports zero refills as a number of refills, and the written date is reset
            // to the current local time.
            refillResponse.Medication.Refills.RefillType = enumSureScriptRefillType.eNUMBER_OF_REFILLS;
            refillResponse.Medication.WrittenDate = DateTime.Now;

            var refillResponseSettings = new SureScriptsSettings();

            using (var settingsDataAccess = new InProcService<SureScriptsSettingsDataAccess, ISureScriptsSettingsDataAccess>())
            {
                // The settings object created above is replaced by the stored settings before the
                // writer runs.
                refillResponseSettings = settingsDataAccess.Proxy.GetSettings();
            }

            // create outgoing message
            var refillResponseWriter = new RefillResponseWriter();
            refillResponseWriter.Settings = refillResponseSettings;
            // WriteXML must run before the history calls, because they read
            // refillResponseWriter.Xml.
            refillResponseWriter.WriteXML(refillResponse);

            // insert rxhistory
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The history and export steps match Approve: responsibility and message type,
                // then the update, add, export and link calls.
                var responseResponsibility = refillResponse.EnrollmentType.ToString();
                var msgType = enumSureScriptsMessageType.RefillResponse.ToString();

                // db-tier handles date
                erxDataAccess.Proxy.UpdateErxHistory(deniedRefillRequest.Request.RequestId, msgType, refillResponseWriter.Xml);
                // The new history row is keyed by the denial's own message id.
                erxDataAccess.Proxy.AddToErxHistory(responseResponsibility, msgType, refillResponseWriter.Xml, refillResponse.Header.MessageId, refillResponse.PharmacyId, refillResponse.ProviderId, refillResponse.PersonId, refillResponse.OrderId);
                // The denial XML is queued for export with the same "P" argument as approvals.
                erxDataAccess.Proxy.AddToSureScriptsMsgExport(refillResponseWriter.Xml, msgType, refillResponse.Header.MessageId, "P");
                // The refill request is linked to the denial's message id.
                erxDataAccess.Proxy.UpdateErxRefillRequest(deniedRefillRequest.Request.RequestId, refillResponse.Header.MessageId);
            }

            // check if messagecompleted
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The workflow task is completed only if it is not already accepted, so repeating
                // the call on an accepted task does not complete it twice.
                if (!erxDataAccess.Proxy.IsWorkflowTaskAccepted(deniedRefillRequest.Request.WorkflowTaskId))
                {
                    // complete message
                    erxDataAccess.Proxy.CompleteErxRefillRequestWorkflowTask(deniedRefillRequest.Request.WorkflowTaskId);
                }
            }

            // send email to patient
            var emailId = SendRefillDeniedEmail(erxRefillDetails, encounterId, deniedRefillRequest.Reason, deniedRefillRequest.Note);

            // update erxRefilRequest table
            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The final status is "D" with the denial email's id, written after the email has
                // been created.
                erxDataAccess.Proxy.UpdateErxRefillRequestStatus(deniedRefillRequest.Request.RequestId, emailId, "D");
            }
            return refillResult;
        }

        /// <summary>
        /// Sends refill approved email to the patient
        /// </summary>
        private Guid SendRefillApprovedEmail(ErxRefillDetails erxRefillDetails, Guid encounterId, int refills, string note)
        {
            // Approval emails carry eNONE as the deny reason. Only the refill count and note
            // change the text.
            return CreatePatientEmail(erxRefillDetails, encounterId, true, refills, enumSureScriptsDenyReason.eNONE,note);
        }

        /// <summary>
        /// Sends refill denied email to the patient
        /// </summary>
        private Guid SendRefillDeniedEmail(ErxRefillDetails erxRefillDetails, Guid encounterId, enumSureScriptsDenyReason denyReason,string note)
        {
            // Denial emails pass 0 refills, which the approved branch would otherwise read. Only
            // the reason and note matter here.
            return CreatePatientEmail(erxRefillDetails, encounterId, false, 0, denyReason,note);
        }

        /// <summary>
        /// Builds a plain-text summary of the decision and writes it as a .txt file under the
        /// document save location. It then stores an ErxPatientEmail record pointing at that file
        /// and returns the new email id for the refill status update.
        /// </summary>
        private Guid CreatePatientEmail(ErxRefillDetails erxRefillDetails, Guid encounterId, bool approved, int refills, enumSureScriptsDenyReason denyReason, string note)
        {
            // The template has twenty placeholders, {0} to {19}, filled in order by the
            // string.Format call below. Adding a field means changing both places together.
            string strEmailTemplate =
                "Medication Renewal Request\r\nTime: {0}\r\nUser: {1}, {2}\r\n\r\nPharmacy\r\n{3}" +
                "\r\n{4}\r\n{5}, {6} {7}\r\n{8}\r\n" +
                "\r\nPrescription\r\n" +
                "Request Date: {9}\r\nPrescription: {10}\r\n" +
                "SIG: {11}\r\nQuantiy: {12}\r\nDays supply: {13}\r\nRefills: {14}\r\nLast filled: {15}\r\n" +
                "Notes from Pharmacy: {16}\r\nNotes to Pharmacy: {17}\r\n{18} ({19})\r\n";

            // The current session user's last name and first name are read from the cached user
            // list and printed as "Last, First".
            string user =
                ListCache.Lists.Users.Where(p => p.UserId == Session.UserId).DefaultIfEmpty().First().LastName;
            string firstName =
                ListCache.Lists.Users.Where(p => p.UserId == Session.UserId).DefaultIfEmpty().First().FirstName;


            string status = string.Empty;
            string approveMsg = string.Empty;
            if (approved)
            {
                status = "APPROVED";
                // The refill count includes the first fill. For example, 1 gives "1 fill with no
                // refills", 2 gives "1 fill with 1 refill" and 4 gives "1 fill with 3 refills".
                int intRefill = refills - 1;
                if (intRefill == 0)
                {
                    approveMsg = "1 fill with no refills";
                }
                else
                {
                    approveMsg = string.Format("1 fill with {0} refill{1}", intRefill, (intRefill > 1 ? "s" : ""));
                }
            }
            else
            {
                status = "DENIED";
                // Each deny reason maps to a fixed phrase. Both eNONE and any unlisted value fall
                // back to "Other".
                switch (denyReason)
                {
                    case enumSureScriptsDenyReason.ePERSON_UNKNOWN:
                        approveMsg = "Person unknown to prescriber";
                        break;
                    case enumSureScriptsDenyReason.ePERSON_NOT_PATIENT:
                        approveMsg = "Person never a patient";
                        break;
                    case enumSureScriptsDenyReason.ePERSON_NO_LONGER_PATIENT:
                        approveMsg = "Person no longer a patient";
                        break;
                    case enumSureScriptsDenyReason.eREFILL_TOO_SOON:
                        approveMsg = "Refill requested too soon";
                        break;
                    case enumSureScriptsDenyReason.eMED_NOT_PRESCRIBED:
                        approveMsg = "Medication never prescribed";
                        break;
                    case enumSureScriptsDenyReason.ePATIENT_CONTACT_PRESCRIBER:
                        approveMsg = "Patient must contact provider first";
                        break;
                    case enumSureScriptsDenyReason.eREFILL_NOT_APPROPRIATE:
                        approveMsg = "Refill not appropriate";
                        break;
                    case enumSureScriptsDenyReason.eDENY_NEWRX_TO_FOLLOW:
                        approveMsg = "Denial - New prescription to follow";
                        break;
                    case enumSureScriptsDenyReason.eNONE:
                        approveMsg = "Other";
                        break;
                    default:
                        approveMsg = "Other";
                        break;
                }
            }

            // populate template
            var email = string.Format(strEmailTemplate,
                                      DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"),
                                      user,
                                      firstName,
                                      erxRefillDetails.PharmacyName,
                                      erxRefillDetails.PharmacyAddressLine1,
                                      erxRefillDetails.PharmacyCity,
                                      erxRefillDetails.PharmacyState,
                                      erxRefillDetails.PharmacyZip,
                                      FormatPhoneNumber(erxRefillDetails.PharmacyPhone),
                                      erxRefillDetails.CreateTimestamp,
                                      erxRefillDetails.RequestedMed,
                                      erxRefillDetails.Sig,
                                      erxRefillDetails.RequestedAmount,
                                      erxRefillDetails.DaysSupply,
                                      erxRefillDetails.RequestedRefillQuantity,
                                      FormatDate(erxRefillDetails.LastFillDate),
                                      erxRefillDetails.Notes,
                                      note,
                                      status,
                                      approveMsg);

            //set the id for the email
            var emailId = Guid.NewGuid();

            // An empty path is kept when no save-location preference exists. Path.Combine then
            // returns only the file name, so the file is created relative to the working
            // directory.
            var emailPath = string.Empty;
            // The preference key and the enum are compared as ints because they are different enum
            // types.
            var universalPreference = PreferenceCache.Groups.Universal.Where(p => (int)p.UniversalPreferenceKey == (int)enumUserPreference.PersonDocumentSaveLocation).DefaultIfEmpty().First();
            if (universalPreference != null) emailPath = universalPreference.UserPreferenceValue.GetString();

            // The blob flag comes from the first system preference group, and First() throws if
            // that group list is empty.
            var storeEmailAsBlob = PreferenceCache.Groups.System.First().Preference<bool>(SystemInformationKey.BlobStorageInd);
            var blobDSN = string.Empty;

            if (storeEmailAsBlob)
            {
                // The blob data source name is looked up only when blob storage is on. Otherwise
                // it stays empty on the record.
                universalPreference = PreferenceCache.Groups.Universal.Where(p => (int)p.UniversalPreferenceKey == (int)enumUserPreference.BlobDataSourceName).DefaultIfEmpty().First();
                if (universalPreference != null) blobDSN = universalPreference.UserPreferenceValue.GetString();
            }

            //create the file path for the email attachment
            var emailFilePath = string.Empty;
            try
            {
                // The email id becomes the file name with a .txt extension. For example, a
                // location of C:\docs gives C:\docs\ followed by the id and .txt.
                emailFilePath = Path.ChangeExtension(Path.Combine(emailPath, emailId.ToString()), "txt");
            }
            catch (ArgumentException aex)
            {
                // An invalid path is logged and rethrown with the ArgumentException as inner
                // exception, before any file or record is written.
                Logger.Error("unable to format file path for patient email");
                throw new Exception("approve refill failed, see inner exception", aex);
            }

            //create and save the email attachment
            using (StreamWriter fileStreamWriter = new StreamWriter(emailFilePath))
            {
                // The whole filled template is written as one line of text plus a newline, and the
                // file is closed when the using block ends.
                fileStreamWriter.WriteLine(email);
            }

            //save email
            var patientEmail = new ErxPatientEmail();
            // The record stores where the file lives, whether it is to be kept as a blob, and
            // which encounter, person, practice and user it belongs to.
            patientEmail.BlobDSN = blobDSN;
            patientEmail.EmailFilePath = emailFilePath;
            patientEmail.EmailId = emailId;
            patientEmail.EncounterId = encounterId;
            patientEmail.Enterprise = Session.EnterpriseId;
            patientEmail.PersonId = erxRefillDetails.PersonId;
            patientEmail.Practice = Session.PracticeId;
            patientEmail.StoreAsBlob = storeEmailAsBlob;
            patientEmail.UserId = Session.UserId;

            using (var erxDataAccess = new InProcService<ErxDataAccess, IErxDataAccess>())
            {
                // The record is added after the file exists, so it always points at a file written
                // in this call.
                erxDataAccess.Proxy.AddPatientEmail(patientEmail);
            }
            // The same id names the file and is stored on the refill request by the caller.
            return emailId;
        }

        /// <summary>
        /// Returns a formatted string representing a phone number
        /// </summary>
        /// <param name="value">value to be formatted</param>
        /// <returns>formatted string</returns>
        private string FormatPhoneNumber(string value)
        {
            // The value is trimmed before measuring. A 10-character value such as "1234567890"
            // becomes "(123) 456-7890", a 7-character value such as "1234567" becomes "123-4567",
            // and any other length is returned trimmed but otherwise unchanged.
            value = value.Trim();
            string phoneNumber = value;

            if (value.Length == 10)
            {
                phoneNumber = string.Format("({0}) {1}-{2}", value.Substring(0, 3), value.Substring(3, 3), value.Substring(6, 4));
            }
            else if (value.Length == 7)
            {
                phoneNumber = string.Format("{0}-{1}", value.Substring(0, 3), value.Substring(3, 4));
            }

            return phoneNumber;
        }

        /// <summary>
        /// Returns a Formatted date string
        /// </summary>
        /// <param name="value">date as yyyymmdd</param>
        private string FormatDate(string value)
        {
            // The input is expected as yyyymmdd. After trimming, any length other than 8 returns
            // an empty string, so the email shows a blank last-fill date.
            value = value.Trim();

            if (value.Length != 8)
                return "";

            // Placeholder {0} is the "/" separator used twice, so yyyymmdd is reordered into
            // mm/dd/yyyy. For example, "12345678" becomes "56/78/1234". The characters are not
            // checked to be digits.
            string str = string.Format("{1}{0}{2}{0}{3}", new object[] { @"/", value.Substring(4, 2),
                value.Substring(6, 2), value.Substring(0, 4) });

            return str;
        }
    }
}
