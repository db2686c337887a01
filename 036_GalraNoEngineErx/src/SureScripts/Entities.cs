/*
 * Plain data classes for the parts of a SureScripts message: names, addresses, typed identifiers,
 * contact numbers, the patient, prescriber, pharmacy, medication and routing header. Most classes
 * have constructors that set their strings to empty and create their nested objects, so code that
 * fills a message can write straight into members such as Patient.Address.City, and ToString can
 * concatenate without null checks. Classes without a constructor start with null strings and
 * collections. IdentificationCollection.Find is the lookup side: it returns the id stored under
 * one enumSureScriptsIDType. Name and Address format themselves for display through ToString.
 */
using System;
using System.Collections.Generic;

namespace GalraNo.Engine.Erx.SureScripts
{
    /// <summary>
    /// A person's name in a message; ToString gives "Last, First Middle".
    /// </summary>
    public class Name
    {
        /// <summary>
        /// Starts every part as an empty string, so ToString works on a new Name; a caller that
        /// later assigns null to a part removes that guarantee.
        /// </summary>
        public Name()
        {
            FirstName = LastName = MiddleName = PrefixName = SuffixName = string.Empty;
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public string PrefixName { get; set; }

        public string SuffixName { get; set; }

        /// <summary>
        /// The first and middle names are joined and trimmed, then combined with the last name. For
        /// example, First "Ann", Middle "" gives "Ann", and Last "Lee" makes "Lee, Ann". With an
        /// empty last name the result is "Ann", and with no first or middle name it is just
        /// LastName, which may be empty. LastName.Length expects LastName to be non-null whenever
        /// the first part is non-empty.
        /// </summary>
        public override string ToString()
        {
            var first = (FirstName + " " + MiddleName).Trim();
            return first.Length == 0 ? LastName : LastName.Length == 0 ? first : LastName + ", " + first;
        }
    }

    /// <summary>
    /// An address in a message; ToString gives "Line1 Line2, City, State Zip".
    /// </summary>
    public class Address
    {
        /// <summary>
        /// Starts every part as an empty string, which ToString relies on when it concatenates the
        /// parts.
        /// </summary>
        public Address()
        {
            AddressLine1 = AddressLine2 = City = State = Zip = string.Empty;
        }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        /// <summary>
        /// The three parts are joined with ", " and then trimmed of spaces and commas at both ends,
        /// so empty leading or trailing parts leave no separator. For example, with street "" and
        /// City "Town", State "ST" and Zip "" the join gives ", Town, ST ", which becomes "Town,
        /// ST". Only the ends are trimmed, not the middle.
        /// </summary>
        public override string ToString()
        {
            var street = (AddressLine1 + " " + AddressLine2).Trim();
            return string.Join(", ", new[] { street, City, (State + " " + Zip).Trim() }).Trim(' ', ',');
        }
    }

    /// <summary>
    /// The kind of each Identification. eSPI is the first member, so it is the IdType of an
    /// Identification whose type was never set.
    /// </summary>
    public enum enumSureScriptsIDType
    {
        eSPI, eFILE_ID, eSTATE_LICENSE_NUMBER, eMEDICARE_NUMBER, eMEDICAID_NUMBER, eDENTIST_LICENSE_NUMBER, eUPIN, ePPO_NUMBER,
        eDEA_NUMBER, eSOCIAL_SECURITY, eNPI, ePRIOR_AUTHORIZATION, eNCPDP, ePAYER_ID, eBIN_LOCATION_NUMBER, eHIN, eSECONDARY_COVERAGE,
        eNAIC_CODE, ePROMOTION_NUMBER, ePlanNumber, eCardHolderID, eGroupNumber, eMutuallyDefined, ePersonCode, eFormularyList,
        eCoverageListID, eCoPayID, ePersonalIDNumber, eFacilityNumber, eContractNumber, eElectronicDevicePin, eHCFA, eUserID,
        eFacilityNetworkNumber, eTIN, eSubmitterNumber, eProviderUID
    }

    /// <summary>
    /// One identifier of a party (SPI, NPI, DEA number, NCPDP id, ...).
    /// </summary>
    public class Identification
    {
        public string Id { get; set; }

        public enumSureScriptsIDType IdType { get; set; }
    }

    /// <summary>
    /// The identifiers of one party. More than one entry of the same type may be added.
    /// </summary>
    public class IdentificationCollection : List<Identification>
    {
        /// <summary>
        /// The id of the type; empty when there is none.
        /// </summary>
        public string Find(enumSureScriptsIDType idType)
        {
            // This calls List.Find with a predicate, which returns the first match or null. If two
            // ids of the same type were added, the earlier one wins, and a missing type yields an
            // empty string rather than null.
            var id = Find(i => i.IdType == idType);
            return id == null ? string.Empty : id.Id;
        }
    }

    /// <summary>
    /// eUNKNOWN is the first member, so it is the Type of a ContactNumber that was never assigned
    /// one.
    /// </summary>
    public enum enumSureScriptsCNType
    {
        eUNKNOWN, ePAGER, eCELL, eFAX, eHOME_PHONE, eNIGHT_PHONE, eTELEPHONE, eWORK_PHONE, eEMAIL
    }

    /// <summary>
    /// A phone number (or e-mail) of a party and its kind.
    /// </summary>
    public class ContactNumber
    {
        public string Number { get; set; }

        public enumSureScriptsCNType Type { get; set; }
    }

    public class ContactNumberCollection : List<ContactNumber>
    {
    }

    /// <summary>
    /// eUNKNOWN is the default, and SetPatient leaves it for any sex other than M or F.
    /// </summary>
    public enum enumSureScriptsGender
    {
        eUNKNOWN, eMALE, eFEMALE
    }

    /// <summary>
    /// The patient of a message.
    /// </summary>
    public class erxPatient
    {
        /// <summary>
        /// Creates the nested objects and empties EMailAddress. Gender stays eUNKNOWN and
        /// DateOfBirth stays DateTime.MinValue until they are set.
        /// </summary>
        public erxPatient()
        {
            Name = new Name();
            Address = new Address();
            PatientIds = new IdentificationCollection();
            ContactNumbers = new ContactNumberCollection();
            EMailAddress = string.Empty;
        }

        public Name Name { get; set; }

        public enumSureScriptsGender Gender { get; set; }

        public DateTime DateOfBirth { get; set; }

        public string EMailAddress { get; set; }

        public Address Address { get; set; }

        public IdentificationCollection PatientIds { get; set; }

        public ContactNumberCollection ContactNumbers { get; set; }
    }

    /// <summary>
    /// A prescriber (or supervisor) of a message, with the agent acting for them.
    /// </summary>
    public class Prescriber
    {
        /// <summary>
        /// The same class is used for the prescriber and for the supervisor. Its names, address and
        /// collections start empty, never null.
        /// </summary>
        public Prescriber()
        {
            Name = new Name();
            AgentName = new Name();
            Address = new Address();
            PrescriberIDs = new IdentificationCollection();
            ContactNumbers = new ContactNumberCollection();
            ClinicName = EmailAddress = SpecialtyCode = SpecialtyQualifier = string.Empty;
            // A new prescriber's ServiceLevel is the string "0", not an empty string.
            ServiceLevel = "0";
        }

        public Name Name { get; set; }

        public Name AgentName { get; set; }

        public string ClinicName { get; set; }

        public string EmailAddress { get; set; }

        public Address Address { get; set; }

        public IdentificationCollection PrescriberIDs { get; set; }

        public ContactNumberCollection ContactNumbers { get; set; }

        public string SpecialtyCode { get; set; }

        public string SpecialtyQualifier { get; set; }

        /// <summary>
        /// The transactions the party supports, as ReadTransactionSupport folds them.
        /// </summary>
        public string ServiceLevel { get; set; }
    }

    /// <summary>
    /// The pharmacy of a message.
    /// </summary>
    public class Pharmacy
    {
        /// <summary>
        /// Creates the nested objects and empties the strings. ServiceLevel starts as "0", as for
        /// Prescriber, and LastUpdate stays DateTime.MinValue.
        /// </summary>
        public Pharmacy()
        {
            Address = new Address();
            PharmacyIDs = new IdentificationCollection();
            ContactNumbers = new ContactNumberCollection();
            Pharmacist = new Name();
            PharmacistAgent = new Name();
            EmailAddress = StoreName = Status = string.Empty;
            ServiceLevel = "0";
        }

        public Address Address { get; set; }

        public IdentificationCollection PharmacyIDs { get; set; }

        public ContactNumberCollection ContactNumbers { get; set; }

        public Name Pharmacist { get; set; }

        public Name PharmacistAgent { get; set; }

        public string EmailAddress { get; set; }

        public string StoreName { get; set; }

        public string ServiceLevel { get; set; }

        public string Status { get; set; }

        public DateTime LastUpdate { get; set; }
    }

    /// <summary>
    /// Has no constructor, so PayerIDs and every string start null and both dates start at
    /// DateTime.MinValue.
    /// </summary>
    public class BenefitsCoordination
    {
        public string Consent { get; set; }

        public IdentificationCollection PayerIDs { get; set; }

        public string PayerName { get; set; }

        public string CardholderID { get; set; }

        public string CardholderName { get; set; }

        public string GroupID { get; set; }

        public DateTime EffectiveDate { get; set; }

        public DateTime ExpirationDate { get; set; }

        public string PBMMemberID { get; set; }
    }

    /// <summary>
    /// Has no constructor: its strings start null and both active times start at DateTime.MinValue.
    /// </summary>
    public class DirectoryInformation
    {
        public string PortalID { get; set; }

        public string AccountID { get; set; }

        public string ServiceLevel { get; set; }

        public DateTime ActiveStartTime { get; set; }

        public DateTime ActiveEndTime { get; set; }
    }

    /// <summary>
    /// The drug of a medication as coded: product code (NDC), strength, form and units.
    /// </summary>
    public class CodedDrug
    {
        /// <summary>
        /// Every code and unit starts as an empty string. NewRxRequest.SetMedication fills
        /// ProductCode, its qualifier, Strength and StrengthUnits.
        /// </summary>
        public CodedDrug()
        {
            DosageForm = DrugDBCode = DrugDBCodeQualifier = Strength = StrengthUnits = ProductCode = ProductCodeQualifier = string.Empty;
        }

        public string DosageForm { get; set; }

        public string DrugDBCode { get; set; }

        public string DrugDBCodeQualifier { get; set; }

        public string Strength { get; set; }

        public string StrengthUnits { get; set; }

        public string ProductCode { get; set; }

        public string ProductCodeQualifier { get; set; }
    }

    public enum enumSureScriptRefillType
    {
        eREFILLS, ePRN, eNUMBER_OF_REFILLS
    }

    /// <summary>
    /// The refills of a medication: how many, and whether counted or as needed.
    /// </summary>
    public class MedicationRefills
    {
        /// <summary>
        /// Quantity is text and starts empty. RefillType defaults to eREFILLS, its first member.
        /// </summary>
        public MedicationRefills()
        {
            Quantity = string.Empty;
        }

        public string Quantity { get; set; }

        public enumSureScriptRefillType RefillType { get; set; }
    }

    /// <summary>
    /// A medication of a message: the drug, quantity, days supply, directions, refills and dates.
    /// </summary>
    public class Medication
    {
        /// <summary>
        /// Creates the coded drug and refills and empties the text fields. WrittenDate and
        /// LastFillDate stay DateTime.MinValue, SubstitutionAllowed stays false, and HashValue
        /// stays null.
        /// </summary>
        public Medication()
        {
            DrugCoded = new CodedDrug();
            Refills = new MedicationRefills();
            DrugDescription = QuantityQualifier = Quantity = CodeListQualifier = DaysSupplied = Directions = Note = string.Empty;
        }

        public string DrugDescription { get; set; }

        public CodedDrug DrugCoded { get; set; }

        public string QuantityQualifier { get; set; }

        public string Quantity { get; set; }

        public string CodeListQualifier { get; set; }

        public string DaysSupplied { get; set; }

        public string Directions { get; set; }

        public MedicationRefills Refills { get; set; }

        public DateTime WrittenDate { get; set; }

        public DateTime LastFillDate { get; set; }

        public string Note { get; set; }

        public bool SubstitutionAllowed { get; set; }

        public string HashValue { get; set; }
    }

    /// <summary>
    /// The SureScripts login of the sender or receiver (newer format).
    /// </summary>
    public class SecurityEntity
    {
        public string SecondaryIdentification { get; set; }

        public string TertiaryIdentification { get; set; }
    }

    public class MailBox
    {
        public string MailboxID { get; set; }

        public string AcknowledgementID { get; set; }

        public string DeliveredID { get; set; }
    }

    /// <summary>
    /// The sending software named in the older format's header.
    /// </summary>
    public class AppVersion
    {
        public AppVersion()
        {
            ApplicationVersion = AppName = VendorName = string.Empty;
        }

        public string ApplicationVersion { get; set; }

        public string AppName { get; set; }

        public string VendorName { get; set; }
    }

    /// <summary>
    /// A message header: who to and from (SureScripts mailbox addresses), the ids, the time sent,
    /// the login and whether it is a test message.
    /// </summary>
    public class RoutingInfo
    {
        /// <summary>
        /// Empties the addresses, ids and login strings and creates the nested parts. MessageId
        /// stays Guid.Empty, SentTime stays DateTime.MinValue and both flags stay false until
        /// SureScriptsMessage.SetTransactionData or another caller sets them.
        /// </summary>
        public RoutingInfo()
        {
            To = From = LoginId = Password = RelatesToMessageId = SMSVersion = string.Empty;
            AppVersion = new AppVersion();
            Sender = new SecurityEntity();
            Receiver = new SecurityEntity();
            MailBox = new MailBox();
        }

        public string To { get; set; }

        public string From { get; set; }

        public Guid MessageId { get; set; }

        public string RelatesToMessageId { get; set; }

        public DateTime SentTime { get; set; }

        public string LoginId { get; set; }

        public string Password { get; set; }

        public bool AuthenticateInd { get; set; }

        public bool TestMessageInd { get; set; }

        public string SMSVersion { get; set; }

        public AppVersion AppVersion { get; set; }

        public SecurityEntity Sender { get; set; }

        public SecurityEntity Receiver { get; set; }

        public MailBox MailBox { get; set; }
    }
}
