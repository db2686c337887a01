using System;
using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Contract.Mobile.ClinicalChart
{
    /// <summary>
    /// Compares a record as it was written with the record read back from the database.
    /// </summary>
    public static class PatientSafetyCheck
    {
        /// <summary>
        /// Throws PatientSafetyException when the diagnosis read back is missing or differs from
        /// the one written in a field that both Add and Update store; dates are compared by day, a
        /// null note as empty.
        /// </summary>
        public static void Check(PatientDiagnosis written, PatientDiagnosis stored)
        {
            if (stored == null
                || stored.UniqueId != written.UniqueId
                || stored.PersonId != written.PersonId
                || stored.StatusId != written.StatusId
                || stored.SeverityId != written.SeverityId
                || stored.LocationId != written.LocationId
                || stored.ProviderId != written.ProviderId
                || stored.DxPriority != written.DxPriority
                || (stored.Note ?? string.Empty) != (written.Note ?? string.Empty)
                || stored.DateOnsetSympt.Date != written.DateOnsetSympt.Date
                || stored.DateDiagnosed.Date != written.DateDiagnosed.Date
                || stored.DateResolved.Date != written.DateResolved.Date)
            {
                throw new PatientSafetyException("Patient diagnosis '" + written.UniqueId + "' read back does not match the one written");
            }
        }

        /// <summary>
        /// Throws PatientSafetyException when the allergy read back is missing or differs from the
        /// one written in a field that both Add and Update store; dates are compared by day, null
        /// texts as empty.
        /// </summary>
        public static void Check(PatientAllergy written, PatientAllergy stored)
        {
            if (stored == null
                || stored.UniqueId != written.UniqueId
                || stored.PersonId != written.PersonId
                || (stored.AllergyComment ?? string.Empty) != (written.AllergyComment ?? string.Empty)
                || (stored.RxnDesc ?? string.Empty) != (written.RxnDesc ?? string.Empty)
                || (stored.SeverityCode ?? string.Empty) != (written.SeverityCode ?? string.Empty)
                || (stored.IntoleranceIndicator ?? string.Empty) != (written.IntoleranceIndicator ?? string.Empty)
                || stored.DateOnset.Date != written.DateOnset.Date
                || stored.DateResolved.Date != written.DateResolved.Date)
            {
                throw new PatientSafetyException("Patient allergy '" + written.UniqueId + "' read back does not match the one written");
            }
        }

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

        /// <summary>
        /// Throws PatientSafetyException when the medication read back is missing or differs from
        /// the one written in its patient, encounter, drug, prescriber, sig, quantity, refills or
        /// dates (compared by day), or lacks the note or custom sig written with it; a null text
        /// counts as empty.
        /// </summary>
        public static void Check(PatientMedication written, PatientMedication stored)
        {
            if (stored == null
                || stored.UniqueId != written.UniqueId
                || stored.PersonId != written.PersonId
                || stored.EncounterId != written.EncounterId
                || stored.ProviderId != written.ProviderId
                || stored.LocationId != written.LocationId
                || (stored.NDC_ID ?? string.Empty) != (written.NDC_ID ?? string.Empty)
                || stored.MedIdFromPatientMedication != written.MedIdFromPatientMedication
                || stored.GCN_SeqNo != written.GCN_SeqNo
                || (stored.SigDescription ?? string.Empty) != (written.SigDescription ?? string.Empty)
                || (stored.RXQuantity ?? string.Empty) != (written.RXQuantity ?? string.Empty)
                || (stored.RXRefills ?? string.Empty) != (written.RXRefills ?? string.Empty)
                || stored.StartDate.Date != written.StartDate.Date
                || stored.StopDate.Date != written.StopDate.Date
                || (written.Note != null && (stored.Note == null || (stored.Note.Note ?? string.Empty) != (written.Note.Note ?? string.Empty)))
                || (written.CustomSig != null && stored.CustomSig == null))
            {
                throw new PatientSafetyException("Save operation failed for patient medication id '" + written.UniqueId + "'");
            }
        }
    }
}
