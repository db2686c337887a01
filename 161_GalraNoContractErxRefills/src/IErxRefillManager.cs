using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.ErxRefills
{
    /// <summary>
    /// The pharmacies' refill requests for the patient whose chart the session has open and the
    /// session's provider: their list and details, the drug-utilisation review of the medication
    /// asked for, and approval or denial.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IErxRefillManager : IService
    {
        /// <summary>
        /// The number of pending refill requests.
        /// </summary>
        [OperationContract]
        int GetPendingRefillsCount();

        /// <summary>
        /// The pending refill requests.
        /// </summary>
        [OperationContract]
        IEnumerable<RefillRequest> GetPendingRefills();

        /// <summary>
        /// A refill request as the pharmacy sent it.
        /// </summary>
        [OperationContract]
        DetailedRefillRequest GetDetailedRefillRequest(RefillRequest refill);

        /// <summary>
        /// The medication that approving the refill request would renew, to review before approval.
        /// </summary>
        [OperationContract]
        PatientMedicationMobile GetMedicationToDurFromRefillRequest(RefillRequest refill);

        /// <summary>
        /// The drug-utilisation review of a medication against the open chart.
        /// </summary>
        [OperationContract]
        IEnumerable<DrugInteractionProblem> PerformDrugUtilizationReview(DURCriteria durCriteria);

        /// <summary>
        /// Records the reviewed problems and their overrides; answers the audit's id.
        /// </summary>
        [OperationContract]
        Guid SubmitDrugUtilizationReview(IEnumerable<DrugInteractionProblem> problemList);

        /// <summary>
        /// The provider's reasons for overriding a drug-utilisation problem.
        /// </summary>
        [OperationContract]
        IEnumerable<string> GetAuditOverrideList();

        /// <summary>
        /// Approves a refill request.
        /// </summary>
        [OperationContract]
        RefillResult Approve(ApprovedRefillRequest approvedRefillRequest);

        /// <summary>
        /// Denies a refill request.
        /// </summary>
        [OperationContract]
        RefillResult Deny(DeniedRefillRequest deniedRefillRequest);
    }
}
