using System;
using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Contract.Mobile.ClinicalChart
{
    /// <summary>
    /// Thrown when the record the database holds after a write is not the record that was written.
    /// </summary>
    [Serializable]
    public class PatientSafetyException : Exception
    {
        /// <summary>
        /// An exception with the given message.
        /// </summary>
        public PatientSafetyException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Compares a record as written with the record read back in the same transaction.
    /// </summary>
    public static class PatientSafetyCheck
    {
        /// <summary>
        /// Throws PatientSafetyException when the stored procedure is missing or deleted, or its
        /// patient, encounter, service item, units or amount differ from those written.
        /// </summary>
        public static void Check(PatientProcedure written, PatientProcedure stored)
        {
            if (stored == null || stored.DeleteIndicator
                || stored.PersonId != written.PersonId
                || stored.EncounterId != written.EncounterId
                || stored.ServiceItemId != written.ServiceItemId
                || stored.Units != written.Units
                || stored.Amount != written.Amount)
            {
                throw new PatientSafetyException("Save operation failed for patient procedure id '" + written.UniqId + "'");
            }
        }
    }
}
