/*
 * Declares the WCF service contract for a patient's medication list: every member is an operation
 * that a remote client can call. The reads take a person id, while the operations that change the
 * list (adding, renewing, updating, stopping, marking a medication ineffective and adding a note)
 * all take a transaction id. The two prescription checks and the duplicate check take a medication
 * and return their findings without saving anything.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.MedicationMaster;
using GalraNo.iFX.Cache;

namespace GalraNo.Engine.PatientMedication
{
    /// <summary>
    /// The patient's medication list in the chart the session has open: reading, adding,
    /// renewing, updating and stopping medications, their notes, and the prescription checks.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientMedicationEngine
    {
        [OperationContract]
        IEnumerable<Contract.ClinicalChart.PatientMedication> Get(Guid personId);

        [OperationContract]
        int GetActiveCount(Guid personId);

        [OperationContract]
        ClinicalChartResult Add(Contract.ClinicalChart.PatientMedication patientMedication, bool canCreateEncounter, Guid transactionId);

        [OperationContract]
        Contract.ClinicalChart.PatientMedication GetMedicationToRenew(Contract.ClinicalChart.PatientMedication patientMedication);

        /// <summary>
        /// WCF sends the out parameter back in the same reply as the returned result, so a caller
        /// gets the renewed medication together with the outcome.
        /// </summary>
        [OperationContract]
        ClinicalChartResult Renew(Guid providerId, Guid locationId, Contract.ClinicalChart.PatientMedication patientMedication, out Contract.ClinicalChart.PatientMedication medToRenew, bool canCreateEncounter, Guid transactionId);

        [OperationContract]
        ClinicalChartResult Update(Contract.ClinicalChart.PatientMedication patientMedication, Guid transactionId);

        [OperationContract]
        Contract.ClinicalChart.PatientMedication GetPatientMedicationFromMedicationMaster(MedicationMaster med);

        /// <summary>
        /// Findings come back as a sequence of messages rather than as an exception, so one call
        /// can report several problems at once.
        /// </summary>
        [OperationContract]
        IEnumerable<ValidationErrorMessage> ValidatePrescription(Contract.ClinicalChart.PatientMedication med, ValidationPreferences prefs);

        /// <summary>
        /// This check has the same signature as ValidatePrescription but is a separate operation
        /// used for renewals.
        /// </summary>
        [OperationContract]
        IEnumerable<ValidationErrorMessage> ValidatePrescriptionForRenew(Contract.ClinicalChart.PatientMedication med, ValidationPreferences prefs);

        [OperationContract]
        bool IsDuplicateMedication(Contract.ClinicalChart.PatientMedication med, Guid personId);

        [OperationContract]
        string GetLastNote(Guid uniqueId, Guid personId);

        [OperationContract]
        ClinicalChartResult StopMedication(Contract.ClinicalChart.PatientMedication patientMedication, bool markAsIneffective, Guid transactionId);

        [OperationContract]
        void MarkAsIneffective(Contract.ClinicalChart.PatientMedication patientMedication, Guid transactionId);

        [OperationContract]
        void AddNote(RxNote note, Guid transactionId);

        [OperationContract]
        IEnumerable<RxNoteType> GetRxNoteTypes();
    }
}
