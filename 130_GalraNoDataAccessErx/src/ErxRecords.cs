using System;
using System.Runtime.Serialization;
using GalraNo.Contract.Erx;

namespace GalraNo.DataAccess.Erx
{
    /// <summary>
    /// A stored SureScripts message and the format it is written in.
    /// </summary>
    [DataContract(Namespace = "GalraNo.DataAccess.Erx", Name = "RequestMessage")]
    public class RequestMessage
    {
        [DataMember]
        public enumEnrollmentType Type { get; set; }

        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>
    /// A refill request as stored: who and what it is for, what the pharmacy asked for, and the
    /// requesting pharmacy's name, address and phone.
    /// </summary>
    [DataContract(Namespace = "GalraNo.DataAccess.Erx", Name = "ErxRefillDetails")]
    public class ErxRefillDetails
    {
        [DataMember]
        public Guid MessageId { get; set; }

        [DataMember]
        public Guid PersonId { get; set; }

        [DataMember]
        public Guid ProviderId { get; set; }

        [DataMember]
        public Guid PharmacyId { get; set; }

        [DataMember]
        public string NdcId { get; set; }

        [DataMember]
        public string DeaClass { get; set; }

        [DataMember]
        public string RequestedMed { get; set; }

        [DataMember]
        public string Sig { get; set; }

        [DataMember]
        public string RequestedAmount { get; set; }

        [DataMember]
        public string DaysSupply { get; set; }

        [DataMember]
        public string RequestedRefillQuantity { get; set; }

        [DataMember]
        public string LastFillDate { get; set; }

        [DataMember]
        public string Notes { get; set; }

        [DataMember]
        public DateTime CreateTimestamp { get; set; }

        [DataMember]
        public string PharmacyName { get; set; }

        [DataMember]
        public string PharmacyAddressLine1 { get; set; }

        [DataMember]
        public string PharmacyCity { get; set; }

        [DataMember]
        public string PharmacyState { get; set; }

        [DataMember]
        public string PharmacyZip { get; set; }

        [DataMember]
        public string PharmacyPhone { get; set; }
    }

    /// <summary>
    /// A patient notice of a refill decision: the text file written and where it is filed.
    /// </summary>
    [DataContract(Namespace = "GalraNo.DataAccess.Erx", Name = "ErxPatientEmail")]
    public class ErxPatientEmail
    {
        [DataMember]
        public Guid EmailId { get; set; }

        [DataMember]
        public string EmailFilePath { get; set; }

        [DataMember]
        public bool StoreAsBlob { get; set; }

        [DataMember]
        public string BlobDSN { get; set; }

        [DataMember]
        public Guid EncounterId { get; set; }

        [DataMember]
        public string Enterprise { get; set; }

        [DataMember]
        public string Practice { get; set; }

        [DataMember]
        public Guid PersonId { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }

    /// <summary>
    /// The settings written into every outgoing SureScripts message header: the account's login,
    /// the sending software and whether messages are test messages.
    /// </summary>
    [DataContract(Namespace = "GalraNo.DataAccess.Erx", Name = "SureScriptsSettings")]
    public class SureScriptsSettings
    {
        [DataMember]
        public string LoginId { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string VendorName { get; set; }

        [DataMember]
        public string AppName { get; set; }

        [DataMember]
        public string AppVersion { get; set; }

        [DataMember]
        public bool TestMessageInd { get; set; }
    }
}
