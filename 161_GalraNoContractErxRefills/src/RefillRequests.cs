using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ErxRefills
{
    /// <summary>
    /// A pharmacy's refill request waiting for the provider: the request and its workflow task.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ErxRefills", Name = "RefillRequest")]
    public class RefillRequest
    {
        [DataMember]
        public Guid RequestId { get; set; }

        [DataMember]
        public Guid WorkflowTaskId { get; set; }
    }

    /// <summary>
    /// The provider's approval of a refill request: how many fills (the first one included), the
    /// medication to renew, the drug-utilisation audit and a note to the pharmacy.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ErxRefills", Name = "ApprovedRefillRequest")]
    public class ApprovedRefillRequest
    {
        [DataMember]
        public RefillRequest Request { get; set; }

        [DataMember]
        public int Refills { get; set; }

        [DataMember]
        public Guid MedicationUniqueIdToRenew { get; set; }

        [DataMember]
        public Guid MedicationDurAuditId { get; set; }

        [DataMember]
        public string Note { get; set; }
    }

    /// <summary>
    /// The provider's denial of a refill request: the reason and a note to the pharmacy.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ErxRefills", Name = "DeniedRefillRequest")]
    public class DeniedRefillRequest
    {
        [DataMember]
        public RefillRequest Request { get; set; }

        [DataMember]
        public enumSureScriptsDenyReason Reason { get; set; }

        [DataMember]
        public string Note { get; set; }
    }

    /// <summary>
    /// A refill request as the pharmacy sent it: patient, prescriber, supervisor, pharmacy and the
    /// medication asked for.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ErxRefills", Name = "DetailedRefillRequest")]
    public class DetailedRefillRequest
    {
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string RxReferenceNumber { get; set; }

        [DataMember]
        public Guid MessageId { get; set; }

        [DataMember]
        public string PatientName { get; set; }

        [DataMember]
        public string ProviderName { get; set; }

        [DataMember]
        public string ProviderContactNumber { get; set; }

        [DataMember]
        public string ProviderClinicName { get; set; }

        [DataMember]
        public string ProviderSpecialty { get; set; }

        [DataMember]
        public string PrescriberAgentName { get; set; }

        [DataMember]
        public string SupervisorName { get; set; }

        [DataMember]
        public string SupervisorContactNumber { get; set; }

        [DataMember]
        public string SupervisorClinicName { get; set; }

        [DataMember]
        public string SupervisorSpecialty { get; set; }

        [DataMember]
        public string PharmacyName { get; set; }

        [DataMember]
        public string PharmacyAddress { get; set; }

        [DataMember]
        public string PharmacyContactNumber { get; set; }

        [DataMember]
        public string MedicationName { get; set; }

        [DataMember]
        public string DaysSupply { get; set; }

        [DataMember]
        public DateTime LastFillDate { get; set; }

        [DataMember]
        public DateTime WrittenDate { get; set; }

        [DataMember]
        public bool Substitution { get; set; }

        [DataMember]
        public string Sig { get; set; }

        [DataMember]
        public string Note { get; set; }

        [DataMember]
        public string Strength { get; set; }

        [DataMember]
        public string DosageForm { get; set; }

        [DataMember]
        public string Units { get; set; }

        [DataMember]
        public string NdcId { get; set; }

        [DataMember]
        public string Refills { get; set; }

        [DataMember]
        public string Quantity { get; set; }
    }

    /// <summary>
    /// The outcome of an approval or denial: whether it succeeded, and the errors when it did not.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ErxRefills", Name = "RefillResult")]
    public class RefillResult
    {
        [DataMember]
        public bool Succeeded { get; set; }

        [DataMember]
        public List<string> Errors { get; set; }
    }

    /// <summary>
    /// Why a refill request is denied, as SureScripts codes it.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ErxRefills")]
    public enum enumSureScriptsDenyReason
    {
        [EnumMember]
        eNONE,
        [EnumMember]
        ePERSON_UNKNOWN,
        [EnumMember]
        ePERSON_NOT_PATIENT,
        [EnumMember]
        ePERSON_NO_LONGER_PATIENT,
        [EnumMember]
        eREFILL_TOO_SOON,
        [EnumMember]
        eMED_NOT_PRESCRIBED,
        [EnumMember]
        ePATIENT_CONTACT_PRESCRIBER,
        [EnumMember]
        eREFILL_NOT_APPROPRIATE,
        [EnumMember]
        eDENY_NEWRX_TO_FOLLOW
    }
}
