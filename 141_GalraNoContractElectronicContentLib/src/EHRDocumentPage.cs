using System;
using System.IO;
using System.ServiceModel;

namespace GalraNo.Contract.ElectronicContentLib
{
    /// <summary>
    /// Asks for one page (from 1) of an EHR document as an image.
    /// </summary>
    [MessageContract]
    public class EHRDocumentPageRequest
    {
        [MessageHeader]
        public Guid DocumentId { get; set; }

        [MessageHeader]
        public int PageNumber { get; set; }
    }

    /// <summary>
    /// One page of an EHR document as an image: the stream is the body, the rest travels as
    /// headers.
    /// </summary>
    [MessageContract]
    public class EHRDocumentPage
    {
        [MessageHeader]
        public Guid DocumentId { get; set; }

        [MessageHeader]
        public int CurrentPage { get; set; }

        [MessageHeader]
        public int TotalPages { get; set; }

        [MessageHeader]
        public long PageStreamLength { get; set; }

        [MessageBodyMember]
        public Stream PageStream { get; set; }
    }
}
