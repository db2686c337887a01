/*
 * Declares the serializable records the clinical chart holds for one patient: e-mails, equipment
 * reports, clinical reports, template audits, extended details and female history, plus the
 * pregnancy status they use. The classes hold data only and have no methods, so every rule here
 * comes from the attributes. DataContract fixes each type's wire name and namespace, so renaming a
 * class leaves the wire name unchanged. DataMember has no Name, so each property goes on the wire
 * under its own name and renaming a property changes what is sent. In every type except
 * PatientHistories, each property also carries a Column attribute naming a column. The types link
 * to each other only through shared values such as the enterprise, practice, person and encounter
 * ids.
 */
using System;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.ClinicalChart
{
    /// <summary>
    /// An e-mail sent to the patient, with the encounter it belongs to.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientEmail")]
    public class PatientEmail
    {
        /// <summary>
        /// Guid ids are not nullable, so an unset id reads as Guid.Empty rather than as missing.
        /// </summary>
        [DataMember, Column("email_id")]
        public Guid EmailId { get; set; }

        [DataMember, Column("email_desc")]
        public string Description { get; set; }

        [DataMember, Column("email_file")]
        public string FileName { get; set; }

        [DataMember, Column("location")]
        public string Location { get; set; }

        [DataMember, Column("sub_location")]
        public string SubLocation { get; set; }

        [DataMember, Column("enterprise_id")]
        public string EnterpriseId { get; set; }

        [DataMember, Column("practice_id")]
        public string PracticeId { get; set; }

        [DataMember, Column("person_id")]
        public Guid PersonId { get; set; }

        [DataMember, Column("enc_id")]
        public Guid EncounterId { get; set; }

        /// <summary>
        /// Because DateTime is not nullable, an encounter time that was never set reads as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember, Column("enc_timestamp")]
        public DateTime EncounterTimestamp { get; set; }

        /// <summary>
        /// The time zone is kept as a separate int. Nothing here combines it with
        /// EncounterTimestamp, so the two values travel apart.
        /// </summary>
        [DataMember, Column("enc_timestamp_tz")]
        public int EncounterTimestampTimeZone { get; set; }
    }

    /// <summary>
    /// An equipment test report of the patient.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientEquipmentReport")]
    public class PatientEquipmentReport
    {
        /// <summary>
        /// Unlike the other records, this one has no person or encounter id; only its own UniqId
        /// identifies it.
        /// </summary>
        [DataMember, Column("uniq_id")]
        public Guid UniqId { get; set; }

        [DataMember, Column("create_timestamp")]
        public DateTime CreateTimestamp { get; set; }

        [DataMember, Column("equip_report_description")]
        public string Description { get; set; }

        [DataMember, Column("test_status")]
        public string TestStatus { get; set; }
    }

    /// <summary>
    /// A clinical report of the patient, with the encounter it belongs to.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientReport")]
    public class PatientReport
    {
        [DataMember, Column("report_id")]
        public Guid ReportId { get; set; }

        [DataMember, Column("report_desc")]
        public string Description { get; set; }

        [DataMember, Column("enterprise_id")]
        public string EnterpriseId { get; set; }

        [DataMember, Column("practice_id")]
        public string PracticeId { get; set; }

        [DataMember, Column("person_id")]
        public Guid PersonId { get; set; }

        /// <summary>
        /// CaseId is a string here, while TemplateAudit's case id is a Guid; no conversion between
        /// them happens in this code.
        /// </summary>
        [DataMember, Column("case_id")]
        public string CaseId { get; set; }

        [DataMember, Column("enc_id")]
        public Guid EncounterId { get; set; }

        [DataMember, Column("enc_timestamp")]
        public DateTime EncounterTimestamp { get; set; }
    }

    /// <summary>
    /// A medical-record template filled in for one of the patient's encounters.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "TemplateAudit")]
    public class TemplateAudit
    {
        [DataMember, Column("enterprise_id")]
        public string EnterpriseId { get; set; }

        [DataMember, Column("practice_id")]
        public string PracticeId { get; set; }

        [DataMember, Column("enc_id")]
        public Guid EncounterId { get; set; }

        /// <summary>
        /// This is a second encounter Guid beside EncounterId, set independently of it; an unset
        /// one is Guid.Empty.
        /// </summary>
        [DataMember, Column("group_enc_id")]
        public Guid GroupEncounterId { get; set; }

        [DataMember, Column("enc_timestamp")]
        public DateTime EncounterTimestamp { get; set; }

        [DataMember, Column("enc_timestamp_tz")]
        public int EncounterTimestampTimeZone { get; set; }

        [DataMember, Column("template_id")]
        public Guid TemplateId { get; set; }

        [DataMember, Column("template_name")]
        public string TemplateName { get; set; }

        [DataMember, Column("template_display_name")]
        public string TemplateDisplayName { get; set; }

        [DataMember, Column("template_type")]
        public string TemplateType { get; set; }

        /// <summary>
        /// The position is a plain int with no range check here; unset, it reads as 0.
        /// </summary>
        [DataMember, Column("perm_pos")]
        public int PermissionPosition { get; set; }

        /// <summary>
        /// The property name and the column name differ here. Renaming the property changes the
        /// wire name but leaves the Column name as it is.
        /// </summary>
        [DataMember, Column("casemgt_case_id")]
        public Guid CaseId { get; set; }
    }

    /// <summary>
    /// The patient's extended details of one practice: emergency contact, blood type and the
    /// no-known-allergies flag.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientExtended")]
    public class PatientExtended
    {
        [DataMember, Column("enterprise_id")]
        public string EnterpriseId { get; set; }

        [DataMember, Column("practice_id")]
        public string PracticeId { get; set; }

        [DataMember, Column("person_id")]
        public Guid PersonId { get; set; }

        /// <summary>
        /// CreatedBy and ModifiedBy are ints, unlike the Guid ids; each is paired with its
        /// timestamp below.
        /// </summary>
        [DataMember, Column("created_by")]
        public int CreatedBy { get; set; }

        [DataMember, Column("create_timestamp")]
        public DateTime CreateTimestamp { get; set; }

        [DataMember, Column("modified_by")]
        public int ModifiedBy { get; set; }

        [DataMember, Column("modify_timestamp")]
        public DateTime ModifyTimestamp { get; set; }

        [DataMember, Column("emer_relation")]
        public string EmergencyRelation { get; set; }

        [DataMember, Column("emer_last")]
        public string EmergencyLastName { get; set; }

        [DataMember, Column("emer_first")]
        public string EmergencyFirstName { get; set; }

        [DataMember, Column("emer_mi")]
        public string EmergencyMiddleInitial { get; set; }

        [DataMember, Column("emer_addr1")]
        public string EmergencyAddress1 { get; set; }

        [DataMember, Column("emer_addr2")]
        public string EmergencyAddress2 { get; set; }

        [DataMember, Column("emer_city")]
        public string EmergencyCity { get; set; }

        [DataMember, Column("emer_state")]
        public string EmergencyState { get; set; }

        [DataMember, Column("emer_zip")]
        public string EmergencyZip { get; set; }

        [DataMember, Column("emer_phone")]
        public string EmergencyPhone { get; set; }

        [DataMember, Column("emer_altphone")]
        public string EmergencyAlternatePhone { get; set; }

        [DataMember, Column("emer_altdesc")]
        public string EmergencyAlternateDescription { get; set; }

        /// <summary>
        /// Blood type is free text; no set of allowed values is enforced here.
        /// </summary>
        [DataMember, Column("blood_type")]
        public string BloodType { get; set; }

        /// <summary>
        /// The flag is a string, not a bool, so its values are whatever text fills it. Its column
        /// name is written in mixed case, unlike the others.
        /// </summary>
        [DataMember, Column("NoAllergies")]
        public string NoAllergies { get; set; }
    }

    /// <summary>
    /// Whether the patient is pregnant, as recorded in the female history.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PregnancyStatus")]
    public enum PregnancyStatus
    {
        /// <summary>
        /// Unknown is the first member and so has value 0. A PregnancyStatus that is never set, as
        /// in a new PatientHistories or PatientDemographics, therefore reads as Unknown. Enum
        /// values go on the wire by member name, and only members marked EnumMember can be sent.
        /// </summary>
        [EnumMember]
        Unknown,
        [EnumMember]
        No,
        [EnumMember]
        Yes
    }

    /// <summary>
    /// The female history recorded at one encounter: pregnancy, gravida and para counts and
    /// menopause.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientHistories")]
    public class PatientHistories
    {
        /// <summary>
        /// These members carry DataMember only, with no Column attribute, so this record has no
        /// column mapping of its own.
        /// </summary>
        [DataMember]
        public string EnterpriseId { get; set; }

        [DataMember]
        public string PracticeId { get; set; }

        [DataMember]
        public Guid EncounterId { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public DateTime CreateTimestamp { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        [DataMember]
        public DateTime ModifyTimestamp { get; set; }

        /// <summary>
        /// Time-zone ints for the create and modify timestamps, stored apart from the DateTime
        /// values as in PatientEmail.
        /// </summary>
        [DataMember]
        public int CreateTimestampTz { get; set; }

        [DataMember]
        public int ModifyTimestampTz { get; set; }

        [DataMember]
        public PregnancyStatus PregnancyStatus { get; set; }

        /// <summary>
        /// The counts are plain ints with no cross-check. For example, ParaTerm 2, ParaPreterm 1
        /// and ParaAbortion 1 can sit beside Gravid 1, and 0 means either none or unset.
        /// </summary>
        [DataMember]
        public int Gravid { get; set; }

        [DataMember]
        public int LivingChildren { get; set; }

        [DataMember]
        public int ParaLive { get; set; }

        [DataMember]
        public int ParaTerm { get; set; }

        [DataMember]
        public int ParaPreterm { get; set; }

        [DataMember]
        public int ParaAbortion { get; set; }

        /// <summary>
        /// Defaults to false, so false alone does not show that menopause was recorded as absent.
        /// </summary>
        [DataMember]
        public bool Menopausal { get; set; }
    }
}
