/*
 * Parses the text of a refill request into an RxRefillRequest. It finds the body by XPath under a
 * prefix bound to the root element's own namespace. It then fills the header, order numbers,
 * pharmacy, prescriber, supervisor, patient and one medication through the base reader's helpers.
 * Both malformed XML and a message with no RefillRequest body give null instead of an exception.
 */
using System;
using System.Xml;
using GalraNo.Contract.Erx;

namespace GalraNo.Engine.Erx.SureScripts
{
    /// <summary>
    /// Reads a pharmacy's RefillRequest message: header, pharmacy, prescriber, supervisor, patient
    /// and the medication dispensed (or, without one, the one prescribed).
    /// </summary>
    public class RefillRequestReader : XMLReaderBase
    {
        /// <summary>
        /// The prefix in every XPath here; it is bound to whatever namespace the root element
        /// carries, so the same queries match either namespace.
        /// </summary>
        private const string Alias = "def";

        public RefillRequestReader(enumEnrollmentType type)
            : base(type)
        {
        }

        /// <summary>
        /// The refill request of the message; null when the text is not a refill request.
        /// </summary>
        public RxRefillRequest GetRxRefillRequest(string message)
        {
            try
            {
                var document = new XmlDocument();
                document.LoadXml(message);

                var nsm = new XmlNamespaceManager(document.NameTable);
                nsm.AddNamespace(Alias, document.DocumentElement.NamespaceURI);

                string query = "/def:Message/def:Body/def:RefillRequest";
                XmlNode body = document.SelectSingleNode(query, nsm);
                if (body == null)
                {
                    return null;
                }

                var request = new RxRefillRequest();
                request.Header = ReadHeader(document.SelectSingleNode("/def:Message/def:Header", nsm));
                request.RxReferenceNumber = ReadSingleNode(body, "RxReferenceNumber");
                request.OrderId = ReadSingleNode(body, "PrescriberOrderNumber");
                // Each party is read from the direct child element, with the absolute XPath of
                // that child passed along for the base reader.
                request.Pharmacy = ReadPharmacy(body["Pharmacy"], nsm, Alias, query + "/def:Pharmacy");
                request.Prescriber = ReadPrescriber(body["Prescriber"], nsm, Alias, query + "/def:Prescriber");
                request.Supervisor = ReadPrescriber(body["Supervisor"], nsm, Alias, query + "/def:Supervisor");
                request.Patient = ReadPatient(body["Patient"], nsm, Alias, query + "/def:Patient");

                // A MedicationDispensed child wins when present; otherwise MedicationPrescribed is
                // queried, and if neither exists the list is empty.
                string medication = body["MedicationDispensed"] != null ? "MedicationDispensed" : "MedicationPrescribed";
                var medications = ReadMedications(document.SelectNodes(query + "/def:" + medication, nsm), nsm, Alias, query + "/def:" + medication);
                if (medications.Count > 0)
                {
                    // Only the first medication found is kept; with none, Medication is left as
                    // the new request has it.
                    request.Medication = (Medication)medications[0];
                }

                return request;
            }
            catch (XmlException)
            {
                // Malformed text is reported the same way as a message that is not a refill
                // request.
                return null;
            }
        }
    }
}
