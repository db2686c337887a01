using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalraNo.Contract.Persons;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.ClinicalChart
{
    /// <summary>
    /// A patient's chart: the person and the sections loaded for them, for one practice or the
    /// whole enterprise.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ClinicalChart")]
    public class ClinicalChart
    {
        [DataMember]
        public bool EnterpriseChart { get; set; }

        [DataMember]
        public bool ReadOnlyMode { get; set; }

        [DataMember]
        public TimeSpan LoadingTime { get; set; }

        [DataMember]
        public Person Person { get; set; }

        [DataMember]
        public IEnumerable<Patient> Patients { get; set; }

        [DataMember]
        public IEnumerable<PatientExtended> PatientsExtended { get; set; }

        [DataMember]
        public IEnumerable<PatientHistories> Histories { get; set; }

        [DataMember]
        public IEnumerable<PatientEncounter> Encounters { get; set; }

        [DataMember]
        public IEnumerable<PatientAllergy> Allergies { get; set; }

        [DataMember]
        public IEnumerable<PatientDiagnosis> Diagnosis { get; set; }

        [DataMember]
        public IEnumerable<PatientProcedure> Procedures { get; set; }

        [DataMember]
        public IEnumerable<PatientMedication> Medications { get; set; }

        [DataMember]
        public IEnumerable<PatientOrder> Orders { get; set; }

        [DataMember]
        public IEnumerable<ReportedPanel> OrderResults { get; set; }

        [DataMember]
        public GalraNo.Contract.VitalSigns.VitalSigns LatestVitalSigns { get; set; }

        [DataMember]
        public IEnumerable<GalraNo.Contract.ElectronicContentLib.EHRPatientDocument> EhrDocuments { get; set; }

        [DataMember]
        public IEnumerable<GalraNo.Contract.ElectronicContentLib.EHRPatientImage> EhrImages { get; set; }

        [DataMember]
        public IEnumerable<GalraNo.Contract.ElectronicContentLib.ICSPatientDocument> IcsDocuments { get; set; }
    }

    /// <summary>
    /// The outcome of a chart change: whether it succeeded, and the errors when it did not.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ClinicalChartResult")]
    public class ClinicalChartResult
    {
        [DataMember]
        public bool Succeeded { get; set; }

        [DataMember]
        public List<string> Errors { get; set; }
    }

    /// <summary>
    /// The chart's summary: counts of its sections, the latest vital signs and what the user may
    /// view.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ClinicalChartSummary")]
    public class ClinicalChartSummary
    {
        [DataMember]
        public PatientDemographics Demographics { get; set; }

        [DataMember]
        public GalraNo.Contract.VitalSigns.VitalSigns LatestVitalSigns { get; set; }

        [DataMember]
        public TimeSpan LoadingTime { get; set; }

        [DataMember]
        public bool ReadOnlyMode { get; set; }

        [DataMember]
        public int ActiveMedicationsCount { get; set; }

        [DataMember]
        public int PendingRefillsCount { get; set; }

        [DataMember]
        public int UnresolvedAllergiesCount { get; set; }

        [DataMember]
        public int UnresolvedDiagnosisCount { get; set; }

        [DataMember]
        public int ProceduresCount { get; set; }

        [DataMember]
        public int OrdersCount { get; set; }

        [DataMember]
        public int EhrDocumentsCount { get; set; }

        [DataMember]
        public int EhrImagesCount { get; set; }

        [DataMember]
        public int IcsDocumentsCount { get; set; }

        [DataMember]
        public bool ViewAllergiesAllowed { get; set; }

        [DataMember]
        public bool ViewDiagnosisAllowed { get; set; }

        [DataMember]
        public bool ViewImagesAllowed { get; set; }

        [DataMember]
        public bool ViewMedicationsAllowed { get; set; }

        [DataMember]
        public bool ViewOrdersLabsAllowed { get; set; }

        [DataMember]
        public bool ViewProceduresAllowed { get; set; }
    }

    /// <summary>
    /// The patient's registration in one practice.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "Patient")]
    public class Patient
    {
        [DataMember, Column("enterprise_id")]
        public string EnterpriseId { get; set; }

        [DataMember, Column("practice_id")]
        public string PracticeId { get; set; }

        [DataMember, Column("person_id")]
        public Guid PersonId { get; set; }

        [DataMember, Column("med_rec_nbr")]
        public string MedRecNumber { get; set; }

        [DataMember, Column("guar_id")]
        public Guid GuarId { get; set; }

        [DataMember, Column("guar_type")]
        public string GuarType { get; set; }

        [DataMember, Column("pharmacy_code_1_id")]
        public Guid PharmacyCode1Id { get; set; }

        [DataMember, Column("pharmacy_code_2_id")]
        public Guid PharmacyCode2Id { get; set; }

        [DataMember, Column("first_office_enc_date")]
        public DateTime FirstOfficeEncounterDate { get; set; }

        [DataMember, Column("last_office_enc_date")]
        public DateTime LastOfficeEncounterDate { get; set; }

        [DataMember, Column("next_office_enc_date")]
        public DateTime NextOfficeEncounterDate { get; set; }
    }

    /// <summary>
    /// One of the patient's encounters.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "PatientEncounter")]
    public class PatientEncounter
    {
        [DataMember]
        public Guid EncounterId { get; set; }

        [DataMember]
        public string EncounterNumber { get; set; }

        [DataMember]
        public string EnterpriseId { get; set; }

        [DataMember]
        public string PracticeId { get; set; }

        [DataMember]
        public Guid PersonId { get; set; }

        [DataMember]
        public DateTime EncounterTimestamp { get; set; }

        [DataMember]
        public int EncounterTimestampTimeZone { get; set; }

        [DataMember]
        public string EncounterStatus { get; set; }

        [DataMember]
        public bool BillableIndicator { get; set; }

        [DataMember]
        public DateTime BillableTimestamp { get; set; }

        [DataMember]
        public bool ClinicalIndicator { get; set; }

        [DataMember]
        public bool OpticalIndicator { get; set; }

        [DataMember]
        public bool LockedIndicator { get; set; }

        [DataMember]
        public string CaseId { get; set; }

        [DataMember]
        public Guid Cob1PayerId { get; set; }

        [DataMember]
        public Guid FacilityLocationId { get; set; }

        [DataMember]
        public Guid LocationId { get; set; }

        [DataMember]
        public Guid RenderingProviderId { get; set; }

        [DataMember]
        public Guid GuarId { get; set; }

        [DataMember]
        public string GuarType { get; set; }

        [DataMember]
        public string Remarks { get; set; }

        [DataMember]
        public string SiteId { get; set; }

        [DataMember]
        public string SourceProductId { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }
    }

    /// <summary>
    /// How a new encounter takes its defaults from earlier ones.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "EncounterAddSettings")]
    public class EncounterAddSettings
    {
        [DataMember]
        public bool CopyEncounterPayersIndicator { get; set; }

        [DataMember]
        public bool DefaultEncounterDetailsIndicator { get; set; }

        [DataMember]
        public bool DefaultEncounterDiagsIndicator { get; set; }

        [DataMember]
        public bool DefaultEncounterInsuranceIndicator { get; set; }

        [DataMember]
        public Guid PreviousEncounterId { get; set; }

        [DataMember]
        public Guid PreviousBillableEncounterId { get; set; }
    }

    /// <summary>
    /// What an encounter holds.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "EncounterSummary")]
    public class EncounterSummary
    {
        [DataMember]
        public bool HasAllergies { get; set; }
    }

    /// <summary>
    /// Narrows an encounter summary.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "SummaryFilterCriteria")]
    public class SummaryFilterCriteria
    {
    }

    /// <summary>
    /// Narrows a list of lab results.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ResultsFilter")]
    public class ResultsFilter
    {
        /// <summary>
        /// Panels of this battery only.
        /// </summary>
        [DataMember]
        public string ObsBatteryID { get; set; }

        /// <summary>
        /// Panels collected on or after this time.
        /// </summary>
        [DataMember]
        public DateTime? FromDate { get; set; }

        /// <summary>
        /// Panels collected on or before this time.
        /// </summary>
        [DataMember]
        public DateTime? ToDate { get; set; }

        /// <summary>
        /// Results of this observation only.
        /// </summary>
        [DataMember]
        public string ObservationID { get; set; }

        /// <summary>
        /// Results with an abnormal flag only.
        /// </summary>
        [DataMember]
        public bool AbnormalOnly { get; set; }

        /// <summary>
        /// Whether an item is left out, given whether it matched each criterion set for it: with
        /// All it must match every one, with Any at least one. No criteria leaves nothing out.
        /// </summary>
        internal static bool IsFiltered(List<bool> matches, ResultsMatchingMode matchMode)
        {
            if (matches.Count == 0)
            {
                return false;
            }
            return matchMode == ResultsMatchingMode.Any ? !matches.Contains(true) : matches.Contains(false);
        }
    }

    /// <summary>
    /// How a results filter is matched.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ClinicalChart", Name = "ResultsMatchingMode")]
    public enum ResultsMatchingMode
    {
        /// <summary>
        /// Every criterion set must match.
        /// </summary>
        [EnumMember]
        All,

        /// <summary>
        /// One criterion set matching is enough.
        /// </summary>
        [EnumMember]
        Any
    }
}
