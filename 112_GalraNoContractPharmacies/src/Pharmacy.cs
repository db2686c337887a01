/*
 * Data contracts for pharmacy lookups: a pharmacy record, the fields a search can match on, and
 * the result that carries either the pharmacies found or the error texts. All three classes are
 * plain property bags serialized as data contracts in the GalraNo.Contract.Pharmacies namespace.
 * Only members marked DataMember are carried.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalraNo.Contract.Pharmacies
{
    /// <summary>
    /// A pharmacy: its name, address, phone numbers and NCPDP id.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Pharmacies", Name = "Pharmacy")]
    public class Pharmacy
    {
        [DataMember]
        public Guid PharmacyId { get; set; }

        /// <summary>
        /// The NCPDP id is kept as text.
        /// </summary>
        [DataMember]
        public string NcpdpId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ChiefPharmName { get; set; }

        [DataMember]
        public string AddressLine1 { get; set; }

        [DataMember]
        public string AddressLine2 { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string Zip { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        [DataMember]
        public string AlternatePhoneNumber { get; set; }

        /// <summary>
        /// Describes AlternatePhoneNumber and travels with it.
        /// </summary>
        [DataMember]
        public string AlternatePhoneNumberDescription { get; set; }

        [DataMember]
        public string Fax { get; set; }
    }

    /// <summary>
    /// What a pharmacy search matches on.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Pharmacies", Name = "PharmacySearchCriteria")]
    public class PharmacySearchCriteria
    {
        /// <summary>
        /// Every criterion is a string. Nothing in this contract says which criteria are required
        /// or how they are combined.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string AddressLine1 { get; set; }

        [DataMember]
        public string AddressLine2 { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }
    }

    /// <summary>
    /// The pharmacies a search found, or the errors when it failed.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Pharmacies", Name = "PharmacySearchResult")]
    public class PharmacySearchResult
    {
        /// <summary>
        /// Succeeded and Errors are separate members, and the contract itself does not require one
        /// to exclude the other.
        /// </summary>
        [DataMember]
        public bool Succeeded { get; set; }

        [DataMember]
        public List<string> Errors { get; set; }

        /// <summary>
        /// Declared as IEnumerable, so the sender may assign any sequence of Pharmacy. It is
        /// enumerated when the result is serialized.
        /// </summary>
        [DataMember]
        public IEnumerable<Pharmacy> Pharmacies { get; set; }
    }
}
