/*
 * This is the request for both ConvertDocumentPageToImage and GetDocumentPageCount. The formats
 * and page number travel as headers, and the document is the only body member, sent as a stream.
 */
using System.ServiceModel;
using System.Runtime.Serialization;
using System.IO;

namespace GalraNo.Contract.ImageProcessor
{
    [MessageContract]
    public class EHRDocumentPageConversionInfo : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [MessageHeader()]
        public FileFormat InputFormat { get; set; }

        [MessageHeader()]
        public FileFormat OutputFormat { get; set; }

        [MessageHeader()]
        public int PageNumber { get; set; }

        [MessageBodyMember()]
        public Stream InputFileStream { get; set; }
    }
}
