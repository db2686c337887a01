/*
 * This is the reply to ConvertDocumentPageToImage. The rendered page comes back as a file path,
 * with the document's page total alongside it in the headers.
 */
using System.ServiceModel;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ImageProcessor
{
    [MessageContract]    
    public class EHRDocumentPageOutput : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [MessageHeader()]
        public string OutputFilePath { get; set; }

        [MessageHeader()]
        public int TotalPages { get; set; }
    }
}
