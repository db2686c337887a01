/*
 * Defines the medication, medication note, procedure and prescription-validation records that the
 * chart exchanges. PatientMedication is the only type with behaviour. Its copy constructor takes
 * every property from another medication in declaration order, so the copy keeps the source's
 * UniqueId. A medication holds at most one RxNote in Note, and ValidationErrorMessage pairs a
 * ValidationErrorFieldType with its text. DataContract gives every type an explicit name in one
 * namespace, so renaming a class leaves its wire name unchanged, but renaming a property or an
 * enum member changes what is sent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ClinicalChart
{
    /// <summary>
    /// A medication on the patient's medication list, with its prescription.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientMedication")]
    public class PatientMedication
    {
        /// <summary>
        /// Declaring the copy constructor removes the implicit parameterless one, so this keeps new
        /// PatientMedication() compiling. It sets nothing: Guids stay empty, strings, CustomSig and
        /// Note stay null, dates stay at DateTime.MinValue and flags stay false.
        /// </summary>
        public PatientMedication()
        {
        }

        /// <summary>
        /// A copy of another medication; the sig and the note are shared with it, not copied.
        /// </summary>
        public PatientMedication(PatientMedication other)
        {
            // A null other throws NullReferenceException here, before any property is set. Every
            // property is listed in this block, so a property added to the class must be added
            // here too, or copies will leave it at its default.
            UniqueId = other.UniqueId;
            EnterpriseId = other.EnterpriseId;
            PracticeId = other.PracticeId;
            PersonId = other.PersonId;
            EncounterId = other.EncounterId;
            ProviderId = other.ProviderId;
            LocationId = other.LocationId;
            MedicationName = other.MedicationName;
            BrandName = other.BrandName;
            GenericName = other.GenericName;
            GenericIndicator = other.GenericIndicator;
            IsGenericAllowed = other.IsGenericAllowed;
            IsGenericSelected = other.IsGenericSelected;
            MedIdFromPatientMedication = other.MedIdFromPatientMedication;
            GCN_SeqNo = other.GCN_SeqNo;
            HICLSeqNo = other.HICLSeqNo;
            NDC_ID = other.NDC_ID;
            POEOStrId = other.POEOStrId;
            CustomDosageId = other.CustomDosageId;
            CustomSig = other.CustomSig;
            SigDescription = other.SigDescription;
            RxSpecialInstruction = other.RxSpecialInstruction;
            RXQuantity = other.RXQuantity;
            RXRefills = other.RXRefills;
            OrgRefills = other.OrgRefills;
            RefillsLeft = other.RefillsLeft;
            DiagnosisCode = other.DiagnosisCode;
            StartDate = other.StartDate;
            StopDate = other.StopDate;
            ExpirationDate = other.ExpirationDate;
            CreatedWhen = other.CreatedWhen;
            DispenseAsWritten = other.DispenseAsWritten;
            IsPrescribedElse = other.IsPrescribedElse;
            IsSample = other.IsSample;
            PRNIndicator = other.PRNIndicator;
            PriorAuthorizationIndicator = other.PriorAuthorizationIndicator;
            PriorAuthorizationDate = other.PriorAuthorizationDate;
            LastAuditType = other.LastAuditType;
            RenewParentId = other.RenewParentId;
            SourceProductId = other.SourceProductId;
            // RxNote is a class, so after copying, copy.Note.Note = "x" also changes
            // other.Note.Note, while copy.Note = new RxNote() leaves the source's note alone.
            Note = other.Note;
        }

        [DataMember]
        public Guid UniqueId { get; set; }

        [DataMember]
        public string EnterpriseId { get; set; }

        [DataMember]
        public string PracticeId { get; set; }

        [DataMember]
        public Guid PersonId { get; set; }

        [DataMember]
        public Guid EncounterId { get; set; }

        [DataMember]
        public Guid ProviderId { get; set; }

        [DataMember]
        public Guid LocationId { get; set; }

        [DataMember]
        public string MedicationName { get; set; }

        [DataMember]
        public string BrandName { get; set; }

        [DataMember]
        public string GenericName { get; set; }

        /// <summary>
        /// The three generic flags are independent bools. Nothing here keeps them consistent; for
        /// example, IsGenericSelected may be true while IsGenericAllowed is false.
        /// </summary>
        [DataMember]
        public bool GenericIndicator { get; set; }

        [DataMember]
        public bool IsGenericAllowed { get; set; }

        [DataMember]
        public bool IsGenericSelected { get; set; }

        [DataMember]
        public int MedIdFromPatientMedication { get; set; }

        /// <summary>
        /// These int drug codes read as 0 when unset; 0 is not told apart from a real code here.
        /// </summary>
        [DataMember]
        public int GCN_SeqNo { get; set; }

        [DataMember]
        public int HICLSeqNo { get; set; }

        [DataMember]
        public string NDC_ID { get; set; }

        [DataMember]
        public int POEOStrId { get; set; }

        [DataMember]
        public Guid CustomDosageId { get; set; }

        /// <summary>
        /// The sig as the prescriber built it, when it is not one of the drug database's orders.
        /// </summary>
        [DataMember]
        public GalraNo.Contract.MedicationMaster.CustomDosageOrder CustomSig { get; set; }

        [DataMember]
        public string SigDescription { get; set; }

        [DataMember]
        public string RxSpecialInstruction { get; set; }

        /// <summary>
        /// Quantity and the three refill values are strings, so "30" is text and no arithmetic or
        /// range check happens here. RefillsLeft is not derived from RXRefills or OrgRefills in
        /// this class.
        /// </summary>
        [DataMember]
        public string RXQuantity { get; set; }

        [DataMember]
        public string RXRefills { get; set; }

        [DataMember]
        public string OrgRefills { get; set; }

        [DataMember]
        public string RefillsLeft { get; set; }

        [DataMember]
        public string DiagnosisCode { get; set; }

        /// <summary>
        /// The start, stop, expiration and prior-authorization dates are not nullable. An unset one
        /// is DateTime.MinValue, so a medication with no stop still carries some StopDate value.
        /// </summary>
        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime StopDate { get; set; }

        [DataMember]
        public DateTime ExpirationDate { get; set; }

        [DataMember]
        public DateTime CreatedWhen { get; set; }

        /// <summary>
        /// These bools default to false. A medication built with the parameterless constructor is
        /// therefore not dispense-as-written, not a sample, not PRN and not marked for prior
        /// authorization until set.
        /// </summary>
        [DataMember]
        public bool DispenseAsWritten { get; set; }

        [DataMember]
        public bool IsPrescribedElse { get; set; }

        [DataMember]
        public bool IsSample { get; set; }

        [DataMember]
        public bool PRNIndicator { get; set; }

        [DataMember]
        public bool PriorAuthorizationIndicator { get; set; }

        [DataMember]
        public DateTime PriorAuthorizationDate { get; set; }

        [DataMember]
        public string LastAuditType { get; set; }

        [DataMember]
        public Guid RenewParentId { get; set; }

        [DataMember]
        public string SourceProductId { get; set; }

        /// <summary>
        /// Only one note fits here, or null for none.
        /// </summary>
        [DataMember]
        public RxNote Note { get; set; }
    }

    /// <summary>
    /// A note on a medication.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "RxNote")]
    public class RxNote
    {
        [DataMember]
        public Guid NoteId { get; set; }

        /// <summary>
        /// Nothing in this class ties MedicationId to the UniqueId of the PatientMedication that
        /// holds the note.
        /// </summary>
        [DataMember]
        public Guid MedicationId { get; set; }

        [DataMember]
        public string Note { get; set; }

        [DataMember]
        public GalraNo.Contract.MedicationMaster.RxNoteTypeId NoteType { get; set; }
    }

    /// <summary>
    /// A procedure done for the patient, with its charge details.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientProcedure")]
    public class PatientProcedure
    {
        [DataMember]
        public Guid UniqId { get; set; }

        [DataMember]
        public string EnterpriseId { get; set; }

        [DataMember]
        public string PracticeId { get; set; }

        [DataMember]
        public Guid PersonId { get; set; }

        [DataMember]
        public Guid EncounterId { get; set; }

        [DataMember]
        public DateTime EncTimestamp { get; set; }

        [DataMember]
        public Guid ProviderId { get; set; }

        [DataMember]
        public Guid LocationId { get; set; }

        [DataMember]
        public Guid PayerId { get; set; }

        [DataMember]
        public string PlaceOfService { get; set; }

        [DataMember]
        public DateTime ServiceDate { get; set; }

        [DataMember]
        public Guid ServiceItemLibId { get; set; }

        [DataMember]
        public string ServiceItemId { get; set; }

        [DataMember]
        public string ServiceItemDesc { get; set; }

        [DataMember]
        public string Cpt4CodeId { get; set; }

        [DataMember]
        public string ModifierId1 { get; set; }

        [DataMember]
        public string ModifierId2 { get; set; }

        /// <summary>
        /// Units is an int and Amount a decimal, and nothing here multiplies them. Two units need
        /// not carry twice any per-unit price; Amount is taken as given.
        /// </summary>
        [DataMember]
        public int Units { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        /// <summary>
        /// The suppress-billing value is a string while DeleteIndicator is a bool, so the two flags
        /// are read differently.
        /// </summary>
        [DataMember]
        public string SuppressBillingInd { get; set; }

        [DataMember]
        public bool DeleteIndicator { get; set; }

        [DataMember]
        public string SourceProductId { get; set; }

        [DataMember]
        public string ProviderName { get; set; }

        [DataMember]
        public string LocationName { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }

        /// <summary>
        /// There are eight string code slots, numbered 1 to 8, with eight Guid library slots below.
        /// An unused code slot reads as null and an unused library slot as Guid.Empty.
        /// </summary>
        [DataMember]
        public string DiagnosisCodeId1 { get; set; }

        [DataMember]
        public string DiagnosisCodeId2 { get; set; }

        [DataMember]
        public string DiagnosisCodeId3 { get; set; }

        [DataMember]
        public string DiagnosisCodeId4 { get; set; }

        [DataMember]
        public string DiagnosisCodeId5 { get; set; }

        [DataMember]
        public string DiagnosisCodeId6 { get; set; }

        [DataMember]
        public string DiagnosisCodeId7 { get; set; }

        [DataMember]
        public string DiagnosisCodeId8 { get; set; }

        [DataMember]
        public Guid DiagnosisCodeLibId1 { get; set; }

        [DataMember]
        public Guid DiagnosisCodeLibId2 { get; set; }

        [DataMember]
        public Guid DiagnosisCodeLibId3 { get; set; }

        [DataMember]
        public Guid DiagnosisCodeLibId4 { get; set; }

        [DataMember]
        public Guid DiagnosisCodeLibId5 { get; set; }

        [DataMember]
        public Guid DiagnosisCodeLibId6 { get; set; }

        [DataMember]
        public Guid DiagnosisCodeLibId7 { get; set; }

        [DataMember]
        public Guid DiagnosisCodeLibId8 { get; set; }
    }

    /// <summary>
    /// The field a prescription validation message is about.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ValidationErrorFieldType")]
    public enum ValidationErrorFieldType
    {
        /// <summary>
        /// Dosage is the first member and so has value 0. An unset FieldType in a
        /// ValidationErrorMessage therefore reads as Dosage, not as "no field".
        /// </summary>
        [EnumMember]
        Dosage,
        [EnumMember]
        Sig,
        [EnumMember]
        Quantity,
        [EnumMember]
        RefillQuantity,
        [EnumMember]
        StartDate,
        [EnumMember]
        StopDate,
        [EnumMember]
        ExpirationDate,
        [EnumMember]
        PriorAuthDate,
        [EnumMember]
        Diagnosis,
        [EnumMember]
        Provider,
        [EnumMember]
        Location,
        [EnumMember]
        DEA_Med_Exclusion,
        [EnumMember]
        DEA_Disallow_PRN_Refills
    }

    /// <summary>
    /// A message of a prescription validation, with the field it is about.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ValidationErrorMessage")]
    public class ValidationErrorMessage
    {
        /// <summary>
        /// Every message carries exactly one field; a message about several fields needs one
        /// instance per field.
        /// </summary>
        [DataMember]
        public ValidationErrorFieldType FieldType { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
