/*
 * Declares a WCF service contract for looking up drug review data by patient, provider or drug
 * sequence number, and for recording one audit entry. Every member is an operation that callers
 * reach through the service, and no bodies are given here.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.DrugUtilizationReview;

namespace GalraNo.DataAccess.DrugUtilizationReview
{
	/// <summary>
	/// Interface of the Drug Utilization Review data access.
	/// </summary>
	[ServiceContract(Namespace = "http://www.vendor.example")]
	public interface IDrugUtilizationReviewDataAccess
	{
		/// <summary>
		/// Gets the Ineffective Allergies in the Patient
		/// </summary>
		/// <param name="personId">PersonId of the patient</param>
		/// <returns>Collection of Ineffective Allergy object</returns>
		[OperationContract]
		IEnumerable<PatientAllergy> GetIneffectiveAllergies(Guid personId);
        [OperationContract]
        IEnumerable<PediatricPrecaution> GetPediatricPrecautions(int gcnSeqNo);
        [OperationContract]
        IEnumerable<GeriatricPrecaution> GetGeriatricPrecautions(int gcnSeqNo);

        [OperationContract]
        IEnumerable<string> GetAuditOverrideList(Guid providerId);

        /// <summary>
        /// The only operation that writes and returns nothing; the caller supplies both the audit
        /// and transaction ids.
        /// </summary>
        [OperationContract]
        void AddMedDURAudit(DrugInteractionProblem dip, Guid auditId, Guid transactionId);

        [OperationContract]
        IEnumerable<DrugAllergyMaster> GetDrugToAllergyInteractions(int hiclSeqno);

        /// <summary>
        /// Takes a hicSeqno, a different key from the hiclSeqno used by the drug-to-allergy lookup
        /// above.
        /// </summary>
        [OperationContract]
        IEnumerable<DrugAllergyMaster> GetAllergyToDrugInteractions(int hicSeqno);

        [OperationContract]
        IEnumerable<DrugAllergyMaster> GetMedicationDAMList(int hiclSeqn);

        [OperationContract]
        IEnumerable<DrugAllergyMaster> GetPatientAllergyDAMList(Guid patientId);

        [OperationContract]
        IEnumerable<DrugInteraction> GetPatientDrugInteractionList(Guid patientId, int gcnSeqNo);

        /// <summary>
        /// Here gcnSeqNo is a string rather than the int used elsewhere, so callers must convert
        /// it.
        /// </summary>
        [OperationContract]
        IEnumerable<Contraindication> GetByPatientIdAndNewDiagnosis(Guid patientId, string gcnSeqNo, string ndcId);

        /// <summary>
        /// Filters by an icd9Code string as well as the patient id.
        /// </summary>
        [OperationContract]
        IEnumerable<Contraindication> GetByDiagnosisCode(Guid patientId, string icd9Code);
	}
}
