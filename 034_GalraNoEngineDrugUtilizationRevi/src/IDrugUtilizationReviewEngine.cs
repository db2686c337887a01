using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.iFX.Contract;

namespace GalraNo.Engine.DrugUtilizationReview
{
    /// <summary>
    /// The drug utilisation review: the checks of a drug, an allergy or a diagnosis against the
    /// patient's chart, the preferences they follow, and the audits of overridden or cancelled
    /// alerts.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IDrugUtilizationReviewEngine : IService
    {
        [OperationContract]
        DURPreferences GetDURPreferences();

        /// <summary>
        /// Every check of the drug against the open chart, ordered by severity.
        /// </summary>
        [OperationContract]
        IEnumerable<DrugInteractionProblem> PerformDrugUtilizationReview(DURCriteria durCriteria);

        /// <summary>
        /// The patient's active medications that the allergies are allergic to.
        /// </summary>
        [OperationContract]
        IEnumerable<DrugInteractionProblem> PerformAllergyToDrugCheck(IEnumerable<DURAllergyCriteria> criteria, DURPreferences prefs);

        /// <summary>
        /// The patient's medications that the diagnosis contraindicates.
        /// </summary>
        [OperationContract]
        IEnumerable<DrugInteractionProblem> PerformContraindicationsCheckForAllMeds(PatientDiagnosis patientDiagnosis, DURPreferences prefs);

        /// <summary>
        /// The override reasons the provider keeps in use, in their order.
        /// </summary>
        [OperationContract]
        IEnumerable<string> GetAuditOverrideList(Guid providerId);

        [OperationContract]
        DURAuditInformation CreateDURAudit(IEnumerable<DrugInteractionProblem> problemList, Guid transactionId);

        [OperationContract]
        Guid CreateDURCancelAudit(DURCriteria criteria, string reasonText, Guid transactionId);

        [OperationContract]
        Guid CreateDURAllergyCancelAudit(Guid personId, string allergyId, string reasonText, Guid transactionId);

        [OperationContract]
        Guid CreateDURDiagnosisCancelAudit(Guid personId, string icd9Code, string reasonText, Guid transactionId);
    }
}
