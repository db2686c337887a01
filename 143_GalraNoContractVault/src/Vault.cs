using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using GalraNo.Contract.ImageProcessor;

namespace GalraNo.Contract.Vault
{
    /// <summary>
    /// Where a stored file belongs. In the database each repository has its blob table
    /// (binarydatadoc, binarydataimg, ...); the EHR's documents are those of document management
    /// and its images those of document imaging.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Vault")]
    public enum DocumentRepository
    {
        [EnumMember]
        DocumentNone = 0,
        [EnumMember]
        DocumentManagement,
        [EnumMember]
        DocumentImaging,
        [EnumMember]
        DocumentVoice,
        [EnumMember]
        DocumentNote,
        [EnumMember]
        DocumentEMail,
        [EnumMember]
        DocumentEquipment,
        [EnumMember]
        FileSystem,
        /// <summary>
        /// A page of a scanned (ICS) document, kept on the file system.
        /// </summary>
        [EnumMember]
        ICSDocument,
        EHRDocument = DocumentManagement,
        EHR = DocumentManagement,
        EHRImage = DocumentImaging
    }

    /// <summary>
    /// Asks for a stored file: the document, image or ICS document, its page (frame, from 1) and
    /// the format the caller wants it in.
    /// </summary>
    [MessageContract]
    public class FetchRequest
    {
        [MessageHeader]
        public Guid EntityId { get; set; }

        [MessageHeader]
        public int FrameNbr { get; set; }

        [MessageHeader]
        public DocumentRepository repository { get; set; }

        [MessageHeader]
        public FileFormat ContentFormat { get; set; }
    }

    /// <summary>
    /// A stored file: its content is the streamed body; name, length and format travel as
    /// headers.
    /// </summary>
    [MessageContract]
    public class NGFileInfo
    {
        [MessageHeader]
        public string FileName { get; set; }

        [MessageHeader]
        public long Length { get; set; }

        [MessageHeader]
        public FileFormat BinaryType { get; set; }

        [MessageBodyMember]
        public Stream FileByteStream { get; set; }
    }
}

namespace GalraNo.Contract.Vault.Common
{
    /// <summary>
    /// Imported by the mobile document contract; none of its types is called.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
