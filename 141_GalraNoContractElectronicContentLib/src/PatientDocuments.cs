using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ElectronicContentLib
{
    /// <summary>
    /// Where a document stands in sign-off; stored as ' ' (none), 'P', 'A' or 'R'.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib")]
    public enum DocumentSignOffStatus
    {
        [EnumMember]
        NA = 0,
        [EnumMember]
        Pending,
        [EnumMember]
        SignedOff,
        [EnumMember]
        Rejected,
        /// <summary>
        /// The phone-call note's name for a signed-off document.
        /// </summary>
        Signed = SignedOff
    }

    /// <summary>
    /// A document of the patient's EHR (patient_documents), with its encounter and view categories.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib")]
    public class EHRPatientDocument
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string EnterpriseID { get; set; }

        [DataMember]
        public string PracticeID { get; set; }

        [DataMember]
        public Guid PersonID { get; set; }

        [DataMember]
        public Guid CaseID { get; set; }

        [DataMember]
        public Guid EncounterID { get; set; }

        [DataMember]
        public Guid ParentEncounterID { get; set; }

        [DataMember]
        public DateTime EncounterTime { get; set; }

        [DataMember]
        public short EncounterTimeTz { get; set; }

        [DataMember]
        public DocumentSignOffStatus SignOffStatus { get; set; }

        [DataMember]
        public string AppCreatedBy { get; set; }

        /// <summary>
        /// The security position that guards the document type (security_items.perm_pos).
        /// </summary>
        [DataMember]
        public int PermPos { get; set; }

        [DataMember]
        public IEnumerable<string> Categories { get; set; }

        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public string SubLocation { get; set; }
    }

    /// <summary>
    /// An image of the patient's EHR (patient_images), with its encounter and view categories.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib")]
    public class EHRPatientImage
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string EnterpriseID { get; set; }

        [DataMember]
        public string PracticeID { get; set; }

        [DataMember]
        public Guid PersonID { get; set; }

        [DataMember]
        public Guid CaseID { get; set; }

        [DataMember]
        public Guid EncounterID { get; set; }

        [DataMember]
        public Guid ParentEncounterID { get; set; }

        [DataMember]
        public DateTime EncounterTime { get; set; }

        [DataMember]
        public short EncounterTimeTz { get; set; }

        [DataMember]
        public DocumentSignOffStatus SignOffStatus { get; set; }

        [DataMember]
        public IEnumerable<string> Categories { get; set; }
    }

    /// <summary>
    /// A scanned (ICS) document of the patient: its type, number, pages and view categories.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib")]
    public class ICSPatientDocument
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// The document type's description (doc_type_mstr).
        /// </summary>
        [DataMember]
        public string MasterDescription { get; set; }

        [DataMember]
        public int Nbr { get; set; }

        [DataMember]
        public int PageCount { get; set; }

        [DataMember]
        public Guid EncounterID { get; set; }

        [DataMember]
        public Guid ParentEncounterID { get; set; }

        [DataMember]
        public DateTime EncounterTime { get; set; }

        [DataMember]
        public short EncounterTimeTz { get; set; }

        [DataMember]
        public DocumentSignOffStatus SignOffStatus { get; set; }

        [DataMember]
        public IEnumerable<string> Categories { get; set; }
    }

    /// <summary>
    /// The patient's documents and images: EHR documents, EHR images and ICS documents.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ElectronicContentLib")]
    public class PatientDocument
    {
        [DataMember]
        public IEnumerable<ICSPatientDocument> ICSPatDocs { get; set; }

        [DataMember]
        public IEnumerable<EHRPatientDocument> EHRPatDocs { get; set; }

        [DataMember]
        public IEnumerable<EHRPatientImage> EHRPatImg { get; set; }
    }
}
