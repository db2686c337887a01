/*
 * Gathers into one flat serializable record what the chart shows for a patient: address and
 * contact, identity, emergency contact, ages and office dates, primary care, pharmacies and female
 * history. The class has no logic; whoever fills it sets every value. Nothing here keeps derived
 * values, such as the ages or the pediatric flag, in step with DateOfBirth. The pregnancy value
 * reuses the PregnancyStatus enum declared beside the female history, and the pharmacy list holds
 * the Pharmacy type from the Pharmacies contract.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ClinicalChart
{
    /// <summary>
    /// The patient's demographics as the chart shows them: person, registration, emergency
    /// contact, primary care and pharmacies, and the female history.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientDemographics")]
    public class PatientDemographics
    {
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
        public string Country { get; set; }

        [DataMember]
        public string HomePhone { get; set; }

        [DataMember]
        public string EmailAddress { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string MiddleName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string Sex { get; set; }

        /// <summary>
        /// Identifiers such as SSN are plain strings; no format is checked here.
        /// </summary>
        [DataMember]
        public string SSN { get; set; }

        [DataMember]
        public string Race { get; set; }

        [DataMember]
        public string MaritalStatus { get; set; }

        [DataMember]
        public string OtherId { get; set; }

        [DataMember]
        public string PersonNumber { get; set; }

        [DataMember]
        public string AgeDisplayString { get; set; }

        [DataMember]
        public string PrimaryCareProvider { get; set; }

        [DataMember]
        public string BloodType { get; set; }

        [DataMember]
        public string EmergencyContactAddressLine1 { get; set; }

        [DataMember]
        public string EmergencyContactAddressLine2 { get; set; }

        [DataMember]
        public string EmergencyContactAltPhone { get; set; }

        [DataMember]
        public string EmergencyContactAltPhoneDesc { get; set; }

        [DataMember]
        public string EmergencyContactCity { get; set; }

        [DataMember]
        public string EmergencyContactFirstName { get; set; }

        [DataMember]
        public string EmergencyContactLastName { get; set; }

        [DataMember]
        public string EmergencyContactPhone { get; set; }

        [DataMember]
        public string EmergencyContactRelation { get; set; }

        [DataMember]
        public string EmergencyContactState { get; set; }

        [DataMember]
        public string EmergencyContactZip { get; set; }

        [DataMember]
        public string NoKnownAllergies { get; set; }

        [DataMember]
        public Guid PersonId { get; set; }

        [DataMember]
        public DateTime DateOfBirth { get; set; }

        /// <summary>
        /// Ages in years and in days are stored separately. A patient born 400 days ago would carry
        /// 1 and 400 only if the filler computed both, since this class computes neither.
        /// </summary>
        [DataMember]
        public int AgeInYears { get; set; }

        [DataMember]
        public int AgeInDays { get; set; }

        /// <summary>
        /// The pediatric flag is set by whoever fills the record, not derived from AgeInYears here.
        /// </summary>
        [DataMember]
        public bool IsPediatricPatient { get; set; }

        /// <summary>
        /// The office dates are not nullable, so a patient with no visit of a given kind still
        /// carries a date, which is DateTime.MinValue when unset.
        /// </summary>
        [DataMember]
        public DateTime FirstOfficeDate { get; set; }

        [DataMember]
        public DateTime LastOfficeDate { get; set; }

        [DataMember]
        public DateTime NextOfficeDate { get; set; }

        [DataMember]
        public Guid PrimaryCareProviderId { get; set; }

        /// <summary>
        /// Pharmacy ids are Guids beside PharmacyList; nothing here checks that they appear in the
        /// list.
        /// </summary>
        [DataMember]
        public Guid PrimaryPharmacyId { get; set; }

        [DataMember]
        public Guid SecondaryPharmacyId { get; set; }

        /// <summary>
        /// No constructor assigns this list, so it stays null until set; callers must check for
        /// null before iterating it.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<GalraNo.Contract.Pharmacies.Pharmacy> PharmacyList { get; set; }

        [DataMember]
        public PregnancyStatus PregnancyStatus { get; set; }

        [DataMember]
        public DateTime PregnancyEncounterDate { get; set; }

        [DataMember]
        public int Gravid { get; set; }

        [DataMember]
        public int LivingChildren { get; set; }

        /// <summary>
        /// Parity is one count, unlike the separate para counts of PatientHistories; this class
        /// does not compute it from them.
        /// </summary>
        [DataMember]
        public int Parity { get; set; }

        [DataMember]
        public bool Menopausal { get; set; }
    }
}
