/*
 * Builds outgoing messages with LINQ to XML. A subclass builds a body element from the protected
 * helpers, and Write adds the header, wraps both in Message and returns the text, which the
 * subclass stores in Xml. Every element takes its namespace from Ns, so the enrollment type fixed
 * at construction decides the namespace and the header layout. Helpers return null for empty
 * values, and XElement drops null content, so absent data writes no element at all. When Settings
 * is null, a new SureScriptsSettings with its own defaults supplies the login and software fields.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using GalraNo.Contract.Erx;
using GalraNo.DataAccess.Erx;

namespace GalraNo.Engine.Erx.SureScripts
{
    /// <summary>
    /// Writes messages as the readers read them: the newer format (Version8) in the NCPDP SCRIPT
    /// namespace with a Security header, the older one (Legacy) in the SureScripts namespace with an
    /// Authentication header and the sending software. The header's login, software and test flag
    /// come from Settings.
    /// </summary>
    public abstract class XMLWriterBase
    {
        /// <summary>
        /// Set once in the constructor; Ns and Write read it to choose the namespace and the header
        /// layout.
        /// </summary>
        private readonly enumEnrollmentType type;

        protected XMLWriterBase(enumEnrollmentType type)
        {
            this.type = type;
        }

        /// <summary>
        /// May stay null; Write substitutes a new SureScriptsSettings in that case.
        /// </summary>
        public SureScriptsSettings Settings { get; set; }

        /// <summary>
        /// The message last written.
        /// </summary>
        public string Xml { get; protected set; }

        /// <summary>
        /// Version8 selects the NCPDP SCRIPT namespace; every other enrollment type gets the
        /// SureScripts messaging namespace.
        /// </summary>
        protected XNamespace Ns
        {
            get { return type == enumEnrollmentType.Version8 ? "http://www.ncpdp.org/schema/SCRIPT" : "http://www.surescripts.com/messaging"; }
        }

        /// <summary>
        /// Builds the header from the message and the settings, appends the format-specific parts,
        /// and wraps the header and the given body in Message.
        /// </summary>
        protected string Write(SureScriptsMessage message, XElement body)
        {
            var settings = Settings ?? new SureScriptsSettings();
            // The flag is written back onto the caller's message header, so a message already
            // marked as a test stays one, and the settings can only turn the flag on.
            message.Header.TestMessageInd = message.Header.TestMessageInd || settings.TestMessageInd;
            // RelatesToMessageID is left out when empty. MessageID is 32 hex digits with no
            // hyphens. SentTime keeps one fraction digit, so 14:05:09.73 becomes 14:05:09.7, and a
            // literal Z is appended to the time as given, without conversion.
            var header = new XElement(Ns + "Header",
                new XElement(Ns + "To", message.Header.To),
                new XElement(Ns + "From", message.Header.From),
                new XElement(Ns + "MessageID", Utility.ToSSGuid(message.Header.MessageId)),
                string.IsNullOrEmpty(message.Header.RelatesToMessageId) ? null : new XElement(Ns + "RelatesToMessageID", message.Header.RelatesToMessageId),
                new XElement(Ns + "SentTime", message.Header.SentTime.ToString("yyyy-MM-ddTHH:mm:ss.f", CultureInfo.InvariantCulture) + "Z"));
            if (type == enumEnrollmentType.Version8)
            {
                // The Sender's secondary identification repeats the login id, and the Receiver's
                // is written empty.
                header.Add(new XElement(Ns + "Security",
                    new XElement(Ns + "UsernameToken", new XElement(Ns + "Username", settings.LoginId), new XElement(Ns + "Password", settings.Password)),
                    new XElement(Ns + "Sender", new XElement(Ns + "SecondaryIdentification", settings.LoginId)),
                    new XElement(Ns + "Receiver", new XElement(Ns + "SecondaryIdentification", string.Empty))));
                header.Add(new XElement(Ns + "SenderSoftware",
                    new XElement(Ns + "SenderSoftwareDeveloper", settings.VendorName),
                    new XElement(Ns + "SenderSoftwareProduct", settings.AppName),
                    new XElement(Ns + "SenderSoftwareVersionRelease", settings.AppVersion)));
                // In Version8, the test flag is always present, as 1 or 0.
                header.Add(new XElement(Ns + "TestMessage", message.Header.TestMessageInd ? "1" : "0"));
            }
            else
            {
                header.Add(new XElement(Ns + "Authentication", new XElement(Ns + "LoginID", settings.LoginId), new XElement(Ns + "Password", settings.Password)));
                header.Add(new XElement(Ns + "AppVersion",
                    new XElement(Ns + "VendorName", settings.VendorName),
                    new XElement(Ns + "AppName", settings.AppName),
                    new XElement(Ns + "ApplicationVersion", settings.AppVersion)));
                // In the older layout, a test message is marked only by an empty TestIndicator
                // element, which is absent otherwise.
                if (message.Header.TestMessageInd)
                {
                    header.Add(new XElement(Ns + "TestIndicator"));
                }
            }

            var document = new XDocument(new XElement(Ns + "Message", header, new XElement(Ns + "Body", body)));
            // Formatting is disabled, so the text has no indentation or line breaks;
            // XDocument.ToString also leaves out any XML declaration.
            return document.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Returns null for null or empty text, so the caller's XElement skips it; whitespace-only
        /// text is still written.
        /// </summary>
        protected XElement Text(string name, string value)
        {
            return string.IsNullOrEmpty(value) ? null : new XElement(Ns + name, value);
        }

        /// <summary>
        /// DateTime.MinValue and Utility.DefaultDate both mean no date and write nothing; any other
        /// value is nested in a Date child as yyyy-MM-dd, and the time of day is dropped.
        /// </summary>
        protected XElement Date(string name, DateTime value)
        {
            return value == DateTime.MinValue || value == Utility.DefaultDate() ? null : new XElement(Ns + name, new XElement(Ns + "Date", value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Skipped when the name is null or its ToString is empty; the parts follow in the order
        /// Last, First, Middle, Suffix, Prefix, each left out when empty.
        /// </summary>
        protected XElement WriteName(string element, Name name)
        {
            return name == null || name.ToString().Length == 0 ? null : new XElement(Ns + element,
                Text("LastName", name.LastName), Text("FirstName", name.FirstName), Text("MiddleName", name.MiddleName),
                Text("Suffix", name.SuffixName), Text("Prefix", name.PrefixName));
        }

        /// <summary>
        /// Skipped like WriteName when the address is null or prints as empty; each line, city,
        /// state and zip is omitted when empty.
        /// </summary>
        protected XElement WriteAddress(Address address)
        {
            return address == null || address.ToString().Length == 0 ? null : new XElement(Ns + "Address",
                Text("AddressLine1", address.AddressLine1), Text("AddressLine2", address.AddressLine2),
                Text("City", address.City), Text("State", address.State), Text("ZipCode", address.Zip));
        }

        /// <summary>
        /// Always returns the element, even with no ids; each id becomes a child named by IdName,
        /// so an eNPI id with value 123 writes an NPI element holding 123.
        /// </summary>
        protected XElement WriteIds(string element, IdentificationCollection ids)
        {
            return new XElement(Ns + element, ids.Select(i => new XElement(Ns + IdName(i.IdType), i.Id)));
        }

        /// <summary>
        /// Returns null for an empty collection; each number gets a Phone with Number and a
        /// Qualifier from PhoneQualifier.
        /// </summary>
        protected XElement WritePhones(ContactNumberCollection numbers)
        {
            return numbers.Count == 0 ? null : new XElement(Ns + "PhoneNumbers", numbers.Select(n =>
                new XElement(Ns + "Phone", new XElement(Ns + "Number", n.Number), new XElement(Ns + "Qualifier", PhoneQualifier(n.Type)))));
        }

        protected XElement WritePharmacy(Pharmacy pharmacy)
        {
            // Identification is written even when the pharmacy has no ids, because WriteIds never
            // returns null.
            return new XElement(Ns + "Pharmacy", WriteIds("Identification", pharmacy.PharmacyIDs), Text("StoreName", pharmacy.StoreName),
                WriteName("Pharmacist", pharmacy.Pharmacist), WriteAddress(pharmacy.Address), Text("EmailAddress", pharmacy.EmailAddress), WritePhones(pharmacy.ContactNumbers));
        }

        protected XElement WritePrescriber(string element, Prescriber prescriber)
        {
            // Child order follows the helpers' order, with the agent's name last and omitted when
            // empty.
            return new XElement(Ns + element, WriteIds("Identification", prescriber.PrescriberIDs), Text("ClinicName", prescriber.ClinicName),
                WriteName("Name", prescriber.Name), WriteAddress(prescriber.Address), Text("Email", prescriber.EmailAddress),
                WritePhones(prescriber.ContactNumbers), WriteName("PrescriberAgent", prescriber.AgentName));
        }

        protected XElement WritePatient(erxPatient patient)
        {
            // eMALE gives M, eFEMALE gives F, and any other value gives U, so Gender is always
            // written.
            string gender = patient.Gender == enumSureScriptsGender.eMALE ? "M" : patient.Gender == enumSureScriptsGender.eFEMALE ? "F" : "U";
            // Unlike the pharmacy and the prescriber, the patient's Identification is left out
            // when there are no ids.
            return new XElement(Ns + "Patient", patient.PatientIds.Count == 0 ? null : WriteIds("Identification", patient.PatientIds),
                WriteName("Name", patient.Name), new XElement(Ns + "Gender", gender), Date("DateOfBirth", patient.DateOfBirth),
                WriteAddress(patient.Address), Text("Email", patient.EMailAddress), WritePhones(patient.ContactNumbers));
        }

        protected XElement WriteMedication(string element, Medication medication)
        {
            // DrugDescription, DrugCoded, Quantity, Refills and Substitutions are always written,
            // even when their parts are empty; DaysSupply, Directions, Note and both dates appear
            // only when set.
            return new XElement(Ns + element,
                new XElement(Ns + "DrugDescription", medication.DrugDescription),
                new XElement(Ns + "DrugCoded", Text("ProductCode", medication.DrugCoded.ProductCode), Text("ProductCodeQualifier", medication.DrugCoded.ProductCodeQualifier),
                    Text("Strength", medication.DrugCoded.Strength), Text("DosageForm", medication.DrugCoded.DosageForm), Text("StrengthUnits", medication.DrugCoded.StrengthUnits)),
                new XElement(Ns + "Quantity", Text("Qualifier", medication.QuantityQualifier), Text("Value", medication.Quantity), Text("CodeListQualifier", medication.CodeListQualifier)),
                Text("DaysSupply", medication.DaysSupplied),
                Text("Directions", medication.Directions),
                Text("Note", medication.Note),
                new XElement(Ns + "Refills", new XElement(Ns + "Qualifier", medication.Refills.RefillType == enumSureScriptRefillType.ePRN ? "PRN" : "R"), new XElement(Ns + "Quantity", medication.Refills.Quantity)),
                new XElement(Ns + "Substitutions", medication.SubstitutionAllowed ? "1" : "0"),
                Date("WrittenDate", medication.WrittenDate),
                Date("LastFillDate", medication.LastFillDate));
        }

        /// <summary>
        /// Maps each known id type to its element name; any other type becomes MutuallyDefined.
        /// </summary>
        private static string IdName(enumSureScriptsIDType idType)
        {
            switch (idType)
            {
                case enumSureScriptsIDType.eSPI: return "SPI";
                case enumSureScriptsIDType.eNPI: return "NPI";
                case enumSureScriptsIDType.eDEA_NUMBER: return "DEANumber";
                case enumSureScriptsIDType.eNCPDP: return "NCPDPID";
                case enumSureScriptsIDType.eSOCIAL_SECURITY: return "SocialSecurity";
                case enumSureScriptsIDType.eSTATE_LICENSE_NUMBER: return "StateLicenseNumber";
                default: return "MutuallyDefined";
            }
        }

        /// <summary>
        /// Maps contact types to two-letter qualifiers; any type not listed, including a plain
        /// phone, falls back to TE.
        /// </summary>
        private static string PhoneQualifier(enumSureScriptsCNType type)
        {
            switch (type)
            {
                case enumSureScriptsCNType.ePAGER: return "BN";
                case enumSureScriptsCNType.eCELL: return "CP";
                case enumSureScriptsCNType.eFAX: return "FX";
                case enumSureScriptsCNType.eHOME_PHONE: return "HP";
                case enumSureScriptsCNType.eNIGHT_PHONE: return "NP";
                case enumSureScriptsCNType.eWORK_PHONE: return "WP";
                case enumSureScriptsCNType.eEMAIL: return "EM";
                default: return "TE";
            }
        }
    }

    /// <summary>
    /// Writes a NewRx message.
    /// </summary>
    public class NewRxRequestWriter : XMLWriterBase
    {
        public NewRxRequestWriter(enumEnrollmentType type)
            : base(type)
        {
        }

        /// <summary>
        /// Writes the message into Xml; false when it has no pharmacy NCPDP id or prescriber SPI to
        /// address it with.
        /// </summary>
        public bool WriteXML(NewRxRequest message)
        {
            // When Find gives an empty result for the pharmacy's NCPDP id or the prescriber's SPI,
            // nothing is written and Xml keeps its previous value.
            if (message.Pharmacy.PharmacyIDs.Find(enumSureScriptsIDType.eNCPDP).Length == 0 ||
                message.Prescriber.PrescriberIDs.Find(enumSureScriptsIDType.eSPI).Length == 0)
            {
                return false;
            }

            Xml = Write(message, new XElement(Ns + "NewRx",
                Text("PrescriberOrderNumber", message.OrderId),
                WritePharmacy(message.Pharmacy),
                WritePrescriber("Prescriber", message.Prescriber),
                message.Supervisor.PrescriberIDs.Count == 0 ? null : WritePrescriber("Supervisor", message.Supervisor),
                WritePatient(message.Patient),
                WriteMedication("MedicationPrescribed", message.Medication)));
            return true;
        }
    }

    /// <summary>
    /// Writes a RefillResponse message: approved (with or without changes), denied with the NCPDP
    /// denial code of the reason, or denied with a new prescription to follow.
    /// </summary>
    public class RefillResponseWriter : XMLWriterBase
    {
        /// <summary>
        /// Refill responses are always written in the Version8 layout.
        /// </summary>
        public RefillResponseWriter()
            : base(enumEnrollmentType.Version8)
        {
        }

        public void WriteXML(RefillResponse message)
        {
            Xml = Write(message, new XElement(Ns + "RefillResponse",
                Text("RxReferenceNumber", message.RxReferenceNumber),
                Text("PrescriberOrderNumber", message.OrderId),
                new XElement(Ns + "Response", WriteStatus(message.ApprovalStatus)),
                WritePharmacy(message.Pharmacy),
                WritePrescriber("Prescriber", message.Prescriber),
                message.Supervisor.PrescriberIDs.Count == 0 && message.Supervisor.Name.ToString().Length == 0 ? null : WritePrescriber("Supervisor", message.Supervisor),
                WritePatient(message.Patient),
                WriteMedication("MedicationPrescribed", message.Medication)));
        }

        /// <summary>
        /// Approval is checked first and chooses ApprovedWithChanges or Approved from Response; a
        /// denial with eDENY_NEWRX_TO_FOLLOW comes next; every other denial writes Denied.
        /// </summary>
        private XElement WriteStatus(ApprovalStatus status)
        {
            if (status.Approved)
            {
                return new XElement(Ns + (status.Response == enumSureScriptsRefillStatus.eAPPROVED_WITH_CHANGES ? "ApprovedWithChanges" : "Approved"), Text("Note", status.Note));
            }

            if (status.DenyReason == GalraNo.Contract.ErxRefills.enumSureScriptsDenyReason.eDENY_NEWRX_TO_FOLLOW)
            {
                return new XElement(Ns + "DeniedNewPrescriptionToFollow", Text("Note", status.Note));
            }

            // The note becomes the DenialReason text; a reason with no code gives null, so
            // DenialReasonCode is omitted.
            return new XElement(Ns + "Denied", Text("DenialReasonCode", DenialCode(status.DenyReason)), Text("DenialReason", status.Note));
        }

        /// <summary>
        /// Maps the seven listed reasons to the codes AA through AG; any other reason returns null.
        /// </summary>
        private static string DenialCode(GalraNo.Contract.ErxRefills.enumSureScriptsDenyReason reason)
        {
            switch (reason)
            {
                case GalraNo.Contract.ErxRefills.enumSureScriptsDenyReason.ePERSON_UNKNOWN: return "AA";
                case GalraNo.Contract.ErxRefills.enumSureScriptsDenyReason.ePERSON_NOT_PATIENT: return "AB";
                case GalraNo.Contract.ErxRefills.enumSureScriptsDenyReason.ePERSON_NO_LONGER_PATIENT: return "AC";
                case GalraNo.Contract.ErxRefills.enumSureScriptsDenyReason.eREFILL_TOO_SOON: return "AD";
                case GalraNo.Contract.ErxRefills.enumSureScriptsDenyReason.eMED_NOT_PRESCRIBED: return "AE";
                case GalraNo.Contract.ErxRefills.enumSureScriptsDenyReason.ePATIENT_CONTACT_PRESCRIBER: return "AF";
                case GalraNo.Contract.ErxRefills.enumSureScriptsDenyReason.eREFILL_NOT_APPROPRIATE: return "AG";
                default: return null;
            }
        }
    }
}
