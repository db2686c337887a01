using System;
using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Contract.Factory.ClinicalChart
{
    /// <summary>
    /// Makes clinical chart records from the records of the master files.
    /// </summary>
    public static class ClinicalChartFactory
    {
        /// <summary>
        /// A new patient medication, with a new id, for a medication of the medication master.
        /// </summary>
        public static PatientMedication ConvertPatientMedication(GalraNo.Contract.MedicationMaster.MedicationMaster med)
        {
            return new PatientMedication
            {
                UniqueId = Guid.NewGuid(),
                NDC_ID = med.NdcId,
                MedIdFromPatientMedication = med.MedId,
                HICLSeqNo = med.HiclSeqno,
                BrandName = med.BrandName,
                GCN_SeqNo = med.GcnSeqno
            };
        }

        /// <summary>
        /// The allergen of the allergy master that a patient allergy names: its id, description
        /// and type.
        /// </summary>
        public static GalraNo.Contract.AllergyMaster.AllergyMaster ConvertAllergyMaster(PatientAllergy allergy)
        {
            return new GalraNo.Contract.AllergyMaster.AllergyMaster
            {
                AllergyId = allergy.AllergyId,
                Description = allergy.Description,
                LegacyAllergyTypeId = allergy.AllergyTypeId
            };
        }

        /// <summary>
        /// A new patient allergy to an allergen of the allergy master, of the allergen's type.
        /// </summary>
        public static PatientAllergy ConvertPatientAllergy(GalraNo.Contract.AllergyMaster.AllergyMaster allergyMaster)
        {
            return new PatientAllergy
            {
                AllergyId = allergyMaster.AllergyId,
                Description = allergyMaster.Description,
                LegacyTypeId = allergyMaster.LegacyAllergyTypeId
            };
        }
    }
}
