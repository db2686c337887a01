using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ICS
{
    // The document-imaging records that the ICS services pass: the columns of their tables that the
    // SQL names, and the keys that the services' parameters name.

    /// <summary>
    /// A scan batch: its id and the user who holds its lock.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class Batch : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public Guid BatchID { get; set; }

        [DataMember]
        public int? LockUserID { get; set; }
    }

    /// <summary>
    /// A scanned document: its type, number and description, and the batch it was scanned in.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class Document : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public Guid DocumentID { get; set; }

        [DataMember]
        public string EnterpriseID { get; set; }

        [DataMember]
        public string PracticeID { get; set; }

        [DataMember]
        public Guid DocTypeID { get; set; }

        [DataMember]
        public int DocNumber { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string DeleteInd { get; set; }

        [DataMember]
        public Guid? BatchID { get; set; }
    }

    /// <summary>
    /// A document type (doc_type_mstr) of an enterprise and practice.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class DocumentMaster : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public Guid DocTypeID { get; set; }

        [DataMember]
        public int DocTypeNbr { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string EnterpriseID { get; set; }

        [DataMember]
        public string PracticeID { get; set; }
    }

    /// <summary>
    /// An index of a document: the field it fills and the person and encounter it files the
    /// document under.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class IndexValue : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public Guid DocumentID { get; set; }

        [DataMember]
        public Guid DocFieldID { get; set; }

        [DataMember]
        public Guid PersonID { get; set; }

        [DataMember]
        public Guid? EncID { get; set; }
    }

    /// <summary>
    /// A page of a scanned document: its place in the document, its file and the station and
    /// product that hold its lock.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class Page : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public Guid PageID { get; set; }

        [DataMember]
        public Guid DocumentID { get; set; }

        [DataMember]
        public int SequenceNbr { get; set; }

        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public string SubLocation { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string LockStationID { get; set; }

        [DataMember]
        public int? LockProductID { get; set; }
    }
}
