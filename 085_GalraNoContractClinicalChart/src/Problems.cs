/*
 * Defines the data contracts for a patient's allergies and diagnoses, plus the small lists that go
 * with them: reactions, allergy severities, diagnosis statuses and diagnosis severities. Each
 * class fixes its wire name and namespace through DataContract, so renaming a class does not
 * change what clients see. DataMember properties are serialized, and a Column attribute ties a
 * property to a database column by name. The few members without a Column are carried on the wire
 * but not named as columns here. Ids and dates are non-nullable value types, so an unset value
 * reads as its type's default rather than null.
 */
using System;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.ClinicalChart
{
    /// <summary>
    /// An allergy on the patient's chart, with who reviewed it last.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientAllergy")]
    public class PatientAllergy
    {
        /// <summary>
        /// The constructor has no body, so every property starts at its type's default until a
        /// reader or caller sets it: Guid.Empty for ids, DateTime.MinValue for dates, 0 for ints
        /// and null for strings.
        /// </summary>
        public PatientAllergy()
        {
        }

        /// <summary>
        /// Key of this allergy row, taken from uniq_id. PersonId and EncounterId below hold the
        /// person and encounter columns instead.
        /// </summary>
        [DataMember, Column("uniq_id")]
        public Guid UniqueId { get; set; }

        [DataMember, Column("enterprise_id")]
        public string EnterpriseId { get; set; }

        [DataMember, Column("practice_id")]
        public string PracticeId { get; set; }

        [DataMember, Column("person_id")]
        public Guid PersonId { get; set; }

        [DataMember, Column("enc_id")]
        public Guid EncounterId { get; set; }

        [DataMember, Column("allergy_id")]
        public string AllergyId { get; set; }

        [DataMember, Column("description")]
        public string Description { get; set; }

        [DataMember, Column("date_onset")]
        public DateTime DateOnset { get; set; }

        /// <summary>
        /// Non-nullable, so a DateResolved that nothing sets stays DateTime.MinValue. A null check
        /// cannot tell a resolved allergy from an unresolved one; only a comparison with that
        /// default can.
        /// </summary>
        [DataMember, Column("date_resolved")]
        public DateTime DateResolved { get; set; }

        [DataMember, Column("allergy_type")]
        public string LegacyType { get; set; }

        [DataMember, Column("allergy_type_id")]
        public int LegacyTypeId { get; set; }

        [DataMember, Column("allergy_type_id")]
        public int AllergyTypeId { get; set; }

        [DataMember, Column("allergy_comment")]
        public string AllergyComment { get; set; }

        [DataMember, Column("location_id")]
        public Guid LocationId { get; set; }

        [DataMember, Column("provider_id")]
        public Guid ProviderId { get; set; }

        [DataMember, Column("rxn_desc")]
        public string RxnDesc { get; set; }

        /// <summary>
        /// WhenReviewed and WhoReviewed hold the last review; unlike the snake_case names around
        /// them, their column names are written in mixed case.
        /// </summary>
        [DataMember, Column("WhenReviewed")]
        public DateTime WhenReviewed { get; set; }

        [DataMember, Column("WhoReviewed")]
        public string WhoReviewed { get; set; }

        /// <summary>
        /// Serialized, but it has no Column attribute, so this mapping names no table column for
        /// it.
        /// </summary>
        [DataMember]
        public Guid AuditId { get; set; }

        [DataMember, Column("source_product_id")]
        public string SourceProductId { get; set; }

        [DataMember, Column("created_by")]
        public string CreatedBy { get; set; }

        [DataMember, Column("create_timestamp")]
        public DateTime CreatedWhen { get; set; }

        /// <summary>
        /// The zone is kept as a separate int beside the DateTime timestamp, which carries no
        /// offset of its own. The modify time uses the same pair.
        /// </summary>
        [DataMember, Column("create_timestamp_tz")]
        public int CreatedTimeZone { get; set; }

        [DataMember, Column("modified_by")]
        public string ModifiedBy { get; set; }

        [DataMember, Column("modify_timestamp")]
        public DateTime ModifiedWhen { get; set; }

        [DataMember, Column("modify_timestamp_tz")]
        public int ModifiedTimeZone { get; set; }

        [DataMember, Column("severity_code")]
        public string SeverityCode { get; set; }

        [DataMember, Column("intolerance_ind")]
        public string IntoleranceIndicator { get; set; }

        [DataMember, Column("causative_agent")]
        public string CausativeAgent { get; set; }

        /// <summary>
        /// The allergy type's text, as LegacyType holds it.
        /// </summary>
        [DataMember]
        public string AllergyType { get; set; }

        /// <summary>
        /// ProviderName and LocationName, like AllergyType, have no Column attribute. They travel
        /// as text beside ProviderId and LocationId, and no column is named for them here.
        /// </summary>
        [DataMember]
        public string ProviderName { get; set; }

        [DataMember]
        public string LocationName { get; set; }
    }

    /// <summary>
    /// An allergic reaction of the reactions list.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "AllergyReaction")]
    public class AllergyReaction
    {
        [DataMember, Column("id")]
        public int Id { get; set; }

        [DataMember, Column("description")]
        public string Description { get; set; }

        [DataMember, Column("note")]
        public string Note { get; set; }
    }

    /// <summary>
    /// An allergy severity code.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "AllergySeverity")]
    public class AllergySeverity
    {
        /// <summary>
        /// Code is the key of this list and is a string, the same type as
        /// PatientAllergy.SeverityCode. Description is its text.
        /// </summary>
        [DataMember, Column("code")]
        public string Code { get; set; }

        [DataMember, Column("description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// A diagnosis on the patient's problem list.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientDiagnosis")]
    public class PatientDiagnosis
    {
        /// <summary>
        /// Same as PatientAllergy: the constructor is empty, so each member keeps its default until
        /// set.
        /// </summary>
        public PatientDiagnosis()
        {
        }

        [DataMember, Column("uniq_id")]
        public Guid UniqueId { get; set; }

        [DataMember, Column("enterprise_id")]
        public string EnterpriseId { get; set; }

        [DataMember, Column("practice_id")]
        public string PracticeId { get; set; }

        [DataMember, Column("person_id")]
        public Guid PersonId { get; set; }

        [DataMember, Column("enc_id")]
        public Guid EncounterId { get; set; }

        [DataMember, Column("provider_id")]
        public Guid ProviderId { get; set; }

        [DataMember]
        public string ProviderName { get; set; }

        [DataMember, Column("location_id")]
        public Guid LocationId { get; set; }

        [DataMember]
        public string LocationName { get; set; }

        /// <summary>
        /// StatusId and SeverityId are Guids, the same type as the keys of DiagnosisStatus and
        /// DiagnosisSeverity below, which carry their descriptions.
        /// </summary>
        [DataMember, Column("status_id")]
        public Guid StatusId { get; set; }

        [DataMember, Column("severity_id")]
        public Guid SeverityId { get; set; }

        [DataMember, Column("diagnosis_code_id")]
        public string DiagnosisCodeId { get; set; }

        [DataMember, Column("icd9cm_code_id")]
        public string Icd9cmCodeId { get; set; }

        /// <summary>
        /// The names cross here: Description is read from icd9cm_description, while the description
        /// column goes to UserDescription.
        /// </summary>
        [DataMember, Column("icd9cm_description")]
        public string Description { get; set; }

        [DataMember, Column("description")]
        public string UserDescription { get; set; }

        [DataMember, Column("date_onset_sympt")]
        public DateTime DateOnsetSympt { get; set; }

        [DataMember, Column("date_diagnosed")]
        public DateTime DateDiagnosed { get; set; }

        [DataMember, Column("date_resolved")]
        public DateTime DateResolved { get; set; }

        [DataMember, Column("note")]
        public string Note { get; set; }

        /// <summary>
        /// Both priorities are ints and default to 0 when unset.
        /// </summary>
        [DataMember, Column("dx_priority")]
        public int DxPriority { get; set; }

        [DataMember, Column("encounter_dx_priority")]
        public int EncounterDxPriority { get; set; }

        [DataMember, Column("source_product_id")]
        public string SourceProductId { get; set; }

        /// <summary>
        /// CreatedBy and ModifiedBy are ints in this class. PatientAllergy holds the same column
        /// names as strings, so the values do not pass between the two classes without conversion.
        /// </summary>
        [DataMember, Column("created_by")]
        public int CreatedBy { get; set; }

        [DataMember, Column("create_timestamp")]
        public DateTime CreateTimestamp { get; set; }

        [DataMember, Column("create_timestamp_tz")]
        public int CreateTimestampTz { get; set; }

        [DataMember, Column("modified_by")]
        public int ModifiedBy { get; set; }

        [DataMember, Column("modify_timestamp")]
        public DateTime ModifyTimestamp { get; set; }

        [DataMember, Column("modify_timestamp_tz")]
        public int ModifyTimestampTz { get; set; }
    }

    /// <summary>
    /// A diagnosis status of the status list.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "DiagnosisStatus")]
    public class DiagnosisStatus
    {
        /// <summary>
        /// Key of a status; PatientDiagnosis.StatusId holds a value of this kind.
        /// </summary>
        [DataMember, Column("status_id")]
        public Guid StatusId { get; set; }

        [DataMember, Column("description")]
        public string Description { get; set; }

        [DataMember, Column("note")]
        public string Note { get; set; }
    }

    /// <summary>
    /// A diagnosis severity of the severity list.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "DiagnosisSeverity")]
    public class DiagnosisSeverity
    {
        /// <summary>
        /// Key of a severity; PatientDiagnosis.SeverityId holds a value of this kind.
        /// </summary>
        [DataMember, Column("severity_id")]
        public Guid SeverityId { get; set; }

        [DataMember, Column("description")]
        public string Description { get; set; }

        [DataMember, Column("note")]
        public string Note { get; set; }
    }
}
