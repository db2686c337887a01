using System;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.ErxRefills;

namespace GalraNo.Engine.Erx
{
    /// <summary>
    /// Pharmacies' refill requests: their details, the medication to renew, approval and denial
    /// (a RefillResponse message queued for SureScripts).
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IRefillEngine
    {
        [OperationContract]
        DetailedRefillRequest GetDetailedRefillRequest(Guid requestId);

        [OperationContract]
        PatientMedication GetPatientMedicationToRenewFromRefillRequestMessageId(Guid messageId);

        [OperationContract]
        RefillResult Approve(ApprovedRefillRequest approvedRefillRequest, Guid encounterId);

        [OperationContract]
        RefillResult Deny(DeniedRefillRequest deniedRefillRequest, Guid encounterId);
    }
}
