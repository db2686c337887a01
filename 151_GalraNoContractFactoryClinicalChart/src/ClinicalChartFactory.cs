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
                GCN_SeqNo = med.GcnSeqno
            };
        }
    }
}
