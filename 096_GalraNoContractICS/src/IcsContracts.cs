using System.Runtime.Serialization;

namespace GalraNo.Contract.ICS
{
    // The document-imaging records that the ICS services pass; no file reads or sets a member of
    // them, so they carry only what a newer sender adds.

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

    [DataContract(Namespace = "GalraNo.Contract.ICS")]
    public class Page : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }
    }
}
