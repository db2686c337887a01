/*
 * Defines the message and refill-status enums and the classes that describe one SureScripts
 * message, with NewRxRequest building a new prescription from the application's records.
 * SureScriptsMessage creates every part empty, and its setters replace a part from a record:
 * SetTransactionData addresses the header, and the static helper ToPrescriber builds a prescriber
 * or supervisor. Order of calls matters in two places. SetPrescriber replaces the whole
 * Prescriber, so SetPrescriberAgent must come after it. SubstituteGenericForBrand is copied when
 * SetMedication runs, so it must be set first. ToPrescriber skips missing records, but SetPatient,
 * SetPrescriberAgent, SetPharmacy and SetMedication read from their arguments without checking
 * them for null.
 */
using System;
using System.Linq;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Erx;
using GalraNo.Contract.ErxRefills;
using GalraNo.Contract.Persons;
using GalraNo.iFX.Cache;

namespace GalraNo.Engine.Erx.SureScripts
{
    /// <summary>
    /// The SureScripts message types, by the name of the body element.
    /// </summary>
    public enum enumSureScriptsMessageType
    {
        /// <summary>
        /// MessageIdentifier matches a body element's local name against these member names with
        /// Enum.TryParse, which is case-sensitive here, so a name must match the element exactly.
        /// Unknown is both the default value and the fallback result.
        /// </summary>
        Unknown,
        NewRx,
        RefillRequest,
        RefillResponse,
        Status,
        Error,
        Verify
    }

    /// <summary>
    /// The three possible answers to a refill request. eAPPROVED is the default.
    /// </summary>
    public enum enumSureScriptsRefillStatus
    {
        eAPPROVED,
        eAPPROVED_WITH_CHANGES,
        eDENIED
    }

    /// <summary>
    /// What a message is about and who takes part: header, pharmacy, prescriber, supervisor,
    /// patient and medication, with the record ids they stand for.
    /// </summary>
    public abstract class SureScriptsMessage
    {
        /// <summary>
        /// Every participant, the header and the medication start as empty objects, so setters and
        /// readers can fill any part in any order.
        /// </summary>
        protected SureScriptsMessage()
        {
            // New messages are marked Version8. A caller may change this afterwards.
            EnrollmentType = enumEnrollmentType.Version8;
            Header = new RoutingInfo();
            Pharmacy = new Pharmacy();
            Prescriber = new Prescriber();
            Supervisor = new Prescriber();
            Patient = new erxPatient();
            Medication = new Medication();
            OrderId = RxReferenceNumber = string.Empty;
        }

        public enumEnrollmentType EnrollmentType { get; set; }

        public RoutingInfo Header { get; set; }

        public Pharmacy Pharmacy { get; set; }

        public Prescriber Prescriber { get; set; }

        public Prescriber Supervisor { get; set; }

        public erxPatient Patient { get; set; }

        public Medication Medication { get; set; }

        public string OrderId { get; set; }

        public string RxReferenceNumber { get; set; }

        public Guid PersonId { get; set; }

        public Guid ProviderId { get; set; }

        public Guid PharmacyId { get; set; }

        public string EnterpriseId { get; private set; }

        public string PracticeId { get; private set; }

        public string UserId { get; private set; }

        /// <summary>
        /// The only way to set these three ids, because their setters are private.
        /// </summary>
        public void SetIds(string enterpriseId, string practiceId, string userId)
        {
            EnterpriseId = enterpriseId;
            PracticeId = practiceId;
            UserId = userId;
        }

        /// <summary>
        /// Addresses the message from the prescriber to the pharmacy, with its id, the id of the
        /// message it answers (empty for none) and the time now.
        /// </summary>
        public void SetTransactionData(string pharmacyId, string prescriberId, Guid messageId, string relatesToMessageId)
        {
            // The header addresses are built by Utility.ToEMail from the pharmacy's id with the
            // "ncpdp" qualifier and from the prescriber's id with the "spi" qualifier.
            Header.To = Utility.ToEMail(pharmacyId, "ncpdp");
            Header.From = Utility.ToEMail(prescriberId, "spi");
            Header.MessageId = messageId;
            // A null id becomes empty, so the header never holds null here.
            Header.RelatesToMessageId = relatesToMessageId ?? string.Empty;
            // The time is taken at the moment this method runs, in UTC.
            Header.SentTime = DateTime.UtcNow;
        }

        /// <summary>
        /// The supervising provider from their e-prescribing, practice and provider records; any
        /// of them may be missing.
        /// </summary>
        public void SetSupervisor(ErxProvider erxProvider, ProviderPractice practiceProvider, Provider provider)
        {
            Supervisor = ToPrescriber(erxProvider, practiceProvider, provider);
        }

        /// <summary>
        /// Each record is optional. A null record adds nothing, so the fields it would supply keep
        /// the empty values a new Prescriber has. For example, with only the provider record, the
        /// result has an NPI (if present), a name and an address, but no SPI, DEA number or phone
        /// numbers.
        /// </summary>
        protected static Prescriber ToPrescriber(ErxProvider erxProvider, ProviderPractice practiceProvider, Provider provider)
        {
            var prescriber = new Prescriber();
            if (erxProvider != null)
            {
                // AddId and AddNumber skip null or empty values, so the collections hold only the
                // ids and numbers that actually have a value.
                AddId(prescriber.PrescriberIDs, enumSureScriptsIDType.eSPI, erxProvider.SpiNbr);
                AddNumber(prescriber.ContactNumbers, enumSureScriptsCNType.eTELEPHONE, erxProvider.Phone);
                AddNumber(prescriber.ContactNumbers, enumSureScriptsCNType.eFAX, erxProvider.Fax);
            }

            if (practiceProvider != null)
            {
                AddId(prescriber.PrescriberIDs, enumSureScriptsIDType.eDEA_NUMBER, practiceProvider.DeaNumber);
            }

            if (provider != null)
            {
                AddId(prescriber.PrescriberIDs, enumSureScriptsIDType.eNPI, provider.NationalProviderId);
                // Null name and address parts become empty strings, which keeps Name.ToString and
                // Address.ToString free of nulls. Only the first address line is copied.
                prescriber.Name = new Name { LastName = provider.LastName ?? string.Empty, FirstName = provider.FirstName ?? string.Empty, MiddleName = provider.MiddleName ?? string.Empty };
                prescriber.Address = new Address { AddressLine1 = provider.AddressLine1 ?? string.Empty, City = provider.City ?? string.Empty, State = provider.State ?? string.Empty, Zip = provider.ZipCode ?? string.Empty };
            }

            return prescriber;
        }

        /// <summary>
        /// Skips null or empty ids, so Find never returns a blank entry added here.
        /// </summary>
        protected static void AddId(IdentificationCollection ids, enumSureScriptsIDType idType, string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                ids.Add(new Identification { Id = id, IdType = idType });
            }
        }

        protected static void AddNumber(ContactNumberCollection numbers, enumSureScriptsCNType type, string number)
        {
            if (!string.IsNullOrEmpty(number))
            {
                numbers.Add(new ContactNumber { Number = number, Type = type });
            }
        }
    }

    /// <summary>
    /// A new prescription to a pharmacy.
    /// </summary>
    public class NewRxRequest : SureScriptsMessage
    {
        /// <summary>
        /// This value is read only when SetMedication runs; changing it afterwards does not change
        /// Medication.SubstitutionAllowed.
        /// </summary>
        public bool SubstituteGenericForBrand { get; set; }

        public bool InternalPharmacy { get; set; }

        public bool Stat { get; set; }

        /// <summary>
        /// Replaces the whole patient, dropping any ids or numbers added before. The person record
        /// must not be null.
        /// </summary>
        public void SetPatient(Person person)
        {
            Patient = new erxPatient();
            Patient.Name = new Name { LastName = person.LastName ?? string.Empty, FirstName = person.FirstName ?? string.Empty, MiddleName = person.MiddleName ?? string.Empty };
            // The static string.Equals accepts null, so a missing Sex gives eUNKNOWN. For example,
            // "m" gives eMALE, "F" gives eFEMALE, and "U" gives eUNKNOWN.
            Patient.Gender = string.Equals(person.Sex, "M", StringComparison.OrdinalIgnoreCase) ? enumSureScriptsGender.eMALE :
                string.Equals(person.Sex, "F", StringComparison.OrdinalIgnoreCase) ? enumSureScriptsGender.eFEMALE : enumSureScriptsGender.eUNKNOWN;
            Patient.DateOfBirth = person.DateOfBirth;
            Patient.EMailAddress = person.Email ?? string.Empty;
            Patient.Address = new Address { AddressLine1 = person.AddressLine1 ?? string.Empty, AddressLine2 = person.AddressLine2 ?? string.Empty, City = person.City ?? string.Empty, State = person.State ?? string.Empty, Zip = person.Zip ?? string.Empty };
            // The home phone is the only contact number taken from the person record.
            AddNumber(Patient.ContactNumbers, enumSureScriptsCNType.eHOME_PHONE, person.HomePhone);
        }

        /// <summary>
        /// The prescriber from their e-prescribing, practice and provider records.
        /// </summary>
        public void SetPrescriber(ErxProvider erxProvider, ProviderPractice practiceProvider, Provider provider)
        {
            // Replaces the whole Prescriber, including any agent name set earlier.
            Prescriber = ToPrescriber(erxProvider, practiceProvider, provider);
        }

        /// <summary>
        /// The user who sends on the prescriber's behalf.
        /// </summary>
        public void SetPrescriberAgent(User agent)
        {
            // The agent's middle initial is stored as the middle name.
            Prescriber.AgentName = new Name { LastName = agent.LastName ?? string.Empty, FirstName = agent.FirstName ?? string.Empty, MiddleName = agent.MiddleInitial ?? string.Empty };
        }

        public void SetPharmacy(GalraNo.Contract.Pharmacies.Pharmacy pharmacy)
        {
            // Replaces the whole pharmacy, so ServiceLevel returns to "0" and any earlier ids or
            // numbers are dropped.
            Pharmacy = new Pharmacy();
            Pharmacy.StoreName = pharmacy.Name ?? string.Empty;
            AddId(Pharmacy.PharmacyIDs, enumSureScriptsIDType.eNCPDP, pharmacy.NcpdpId);
            Pharmacy.Address = new Address { AddressLine1 = pharmacy.AddressLine1 ?? string.Empty, AddressLine2 = pharmacy.AddressLine2 ?? string.Empty, City = pharmacy.City ?? string.Empty, State = pharmacy.State ?? string.Empty, Zip = pharmacy.Zip ?? string.Empty };
            AddNumber(Pharmacy.ContactNumbers, enumSureScriptsCNType.eTELEPHONE, pharmacy.PhoneNumber);
            AddNumber(Pharmacy.ContactNumbers, enumSureScriptsCNType.eFAX, pharmacy.Fax);
        }

        /// <summary>
        /// The prescribed medication (its id is the prescriber's order number) and the drug
        /// dispensed, by NDC: quantity, days supply from the start and stop dates, directions,
        /// counted refills and the date written.
        /// </summary>
        public void SetMedication(PatientMedication patientMedication, GalraNo.Contract.MedicationMaster.MedicationMaster dispensedDrug)
        {
            // The order id is the medication's UniqueId, converted by Utility.ToSSGuid.
            OrderId = Utility.ToSSGuid(patientMedication.UniqueId);
            Medication = new Medication();
            Medication.DrugDescription = patientMedication.MedicationName ?? string.Empty;
            Medication.DrugCoded.ProductCode = patientMedication.NDC_ID ?? string.Empty;
            Medication.DrugCoded.ProductCodeQualifier = "ND";
            // A dosage of 0 leaves Strength empty. Otherwise it is written with the invariant
            // culture, so 2.5 becomes "2.5" whatever the server's culture.
            Medication.DrugCoded.Strength = dispensedDrug.Dosage == 0 ? string.Empty : dispensedDrug.Dosage.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Medication.DrugCoded.StrengthUnits = dispensedDrug.Units ?? string.Empty;
            Medication.Quantity = patientMedication.RXQuantity ?? string.Empty;
            Medication.QuantityQualifier = "38";
            // DateTime.MinValue marks a date that is not set. Days supply is filled only when both
            // dates are set; otherwise it stays empty.
            if (patientMedication.StopDate != DateTime.MinValue && patientMedication.StartDate != DateTime.MinValue)
            {
                // Counts both end days and ignores the time of day. For example, a start on the
                // 1st and a stop on the 10th differ by 9 days, so the result is "10".
                Medication.DaysSupplied = ((patientMedication.StopDate.Date - patientMedication.StartDate.Date).Days + 1).ToString();
            }

            Medication.Directions = patientMedication.SigDescription ?? string.Empty;
            Medication.Note = patientMedication.RxSpecialInstruction ?? string.Empty;
            Medication.Refills.Quantity = patientMedication.RXRefills ?? string.Empty;
            // Refills are always sent as eREFILLS, never as ePRN, whatever the count.
            Medication.Refills.RefillType = enumSureScriptRefillType.eREFILLS;
            Medication.WrittenDate = patientMedication.CreatedWhen;
            // Copied here, so SubstituteGenericForBrand must be set before this method is called.
            Medication.SubstitutionAllowed = SubstituteGenericForBrand;
        }
    }

    /// <summary>
    /// A pharmacy's request to refill a prescription, as read from its message.
    /// </summary>
    public class RxRefillRequest : SureScriptsMessage
    {
    }

    /// <summary>
    /// The prescriber's answer to a refill request.
    /// </summary>
    public class ApprovalStatus
    {
        public enumSureScriptsRefillStatus Response { get; set; }

        public bool Approved { get; set; }

        public string Note { get; set; }

        public enumSureScriptsDenyReason DenyReason { get; set; }
    }

    /// <summary>
    /// The answer to a pharmacy's refill request.
    /// </summary>
    public class RefillResponse : SureScriptsMessage
    {
        /// <summary>
        /// ApprovalStatus is created here so a new response has one. Its Response is eAPPROVED and
        /// Approved is false until they are set.
        /// </summary>
        public RefillResponse()
        {
            ApprovalStatus = new ApprovalStatus();
        }

        public ApprovalStatus ApprovalStatus { get; set; }
    }
}
