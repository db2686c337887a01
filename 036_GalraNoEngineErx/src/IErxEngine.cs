using System;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Erx;
using Pharmacy = GalraNo.Contract.Pharmacies.Pharmacy;

namespace GalraNo.Engine.Erx
{
    /// <summary>
    /// E-prescribing: whether a pharmacy takes electronic prescriptions, the checks of a
    /// prescription before sending, and sending it (a NewRx message queued for SureScripts).
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IErxEngine
    {
        [OperationContract]
        bool IsValidDestination(Guid pharmacyId);

        [OperationContract]
        Result ValidToSend(PatientMedication patientMedication, Pharmacy destination, Guid providerId);

        [OperationContract]
        Result SendToPharmacy(PatientMedication patientMedication, Pharmacy destination, Guid providerId);
    }
}
