/*
 * This is the reply to ConvertFormat. Every member is a header, so the result comes back as a file
 * path with its format, not as file content.
 */
using System.ServiceModel;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ImageProcessor
{
    [MessageContract]    
    public class ConversionOutput : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [MessageHeader()]
        public FileFormat OutputFormat { get; set; }

        [MessageHeader()]
        public string OutputFilePath { get; set; }
    }
}
