/*
 * This is the reply to GetDocumentPageCount. It holds only the document's page total, sent as a
 * message header, with no body member.
 */
using System.ServiceModel;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ImageProcessor
{
    [MessageContract]    
    public class EHRDocumentPageCount : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [MessageHeader()]
        public int TotalPages { get; set; }
    }
}
