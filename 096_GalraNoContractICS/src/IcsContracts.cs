using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ICS
{
    // The document-imaging records that the ICS services pass; no file reads or sets a member of
    // them but the page's, so the others carry only what a newer sender adds.

    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class Batch : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }
    }

    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class Document : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }
    }

    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class DocumentMaster : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }
    }

    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class IndexValue : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }
    }

    /// <summary>
    /// A page of a scanned document: its place in the document and its file.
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
    }
}
