/*
 * This is the header-only request for ApplyICSAnnotations, which returns nothing. It carries a
 * file path, a document ID, a sequence number and an image format.
 */
using System;
using System.ServiceModel;

namespace GalraNo.Contract.ImageProcessor
{
    [MessageContract()]
    public class ICSAnnotationInfo
    {
        [MessageHeader()]
        public string FilePath { get; set; }

        [MessageHeader()]
        public Guid DocumentID { get; set; }

        [MessageHeader()]
        public int SequenceNumber { get; set; }

        [MessageHeader()]
        public FileFormat ImageFormat { get; set; }
    }
}
