/*
 * Carries a request for ConvertFormat. Both formats travel as SOAP message headers, and the input
 * file is the only body member, sent as a stream.
 */
using System.ServiceModel;
using System.Runtime.Serialization;
using System.IO;

namespace GalraNo.Contract.ImageProcessor
{
    [MessageContract]
    public class ConversionInfo : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }
        [MessageHeader()]
        public FileFormat InputFormat { get; set; }

        [MessageHeader()]
        public FileFormat OutputFormat { get; set; }

        [MessageBodyMember()]
        public Stream InputFileStream { get; set; }
    }
}
