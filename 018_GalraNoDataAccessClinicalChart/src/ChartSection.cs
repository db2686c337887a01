using System;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// Chart parts to load, combined as bit flags; bit 0 is not used by any section.
    /// </summary>
    [Flags]
    public enum ChartSection
    {
        None = 0,
        Person = 1 << 1,
        Patient = 1 << 2,

        /// <summary>
        /// The chart's banner: the person and their patient records.
        /// </summary>
        Header = Person | Patient,
        Encounters = 1 << 3,
        Allergies = 1 << 4,
        Diagnosis = 1 << 5,
        Procedures = 1 << 6,

        /// <summary>
        /// The procedures with the encounters they belong to.
        /// </summary>
        ProceduresClinical = Procedures | Encounters,
        Medications = 1 << 7,
        Orders = 1 << 8,
        EhrImages = 1 << 9,
        EhrDocuments = 1 << 10,
        IcsDocuments = 1 << 11,

        /// <summary>
        /// The patient's documents and images: EHR images, EHR documents and ICS documents.
        /// </summary>
        Documents = EhrImages | EhrDocuments | IcsDocuments,
        Templates = 1 << 12,
        Reports = 1 << 13,
        Emails = 1 << 14,
        EquipmentReports = 1 << 15,

        /// <summary>
        /// The diagnoses with the encounters they are joined to when listed.
        /// </summary>
        DiagnosisForUpdate = Diagnosis | Encounters,

        /// <summary>
        /// The allergies with the encounters they are joined to when listed.
        /// </summary>
        BasicAllergies = Allergies | Encounters,

        /// <summary>
        /// The medications with the encounters they were prescribed in.
        /// </summary>
        PatientMedications = Medications | Encounters,

        /// <summary>
        /// All sets bits 0 to 19, so it covers every section above and any later ones up to bit 19.
        /// </summary>
        All = (1 << 20) - 1
    }
}
