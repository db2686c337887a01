/*
 * This is a WCF service contract. VerifyImage and SplitImage take plain strings, while the other
 * operations exchange this namespace's message contracts, passing files as streams or paths.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace GalraNo.Contract.ImageProcessor
{
    [ServiceContract(Namespace = "GalraNo.Contract.ImageProcessor") ]
    public interface IImageProcessor
    {

        [OperationContract]
        bool VerifyImage(string SourceFile);

        [OperationContract]
        IEnumerable<string> SplitImage(string sourceFile, string destPath);

        [OperationContract]
        ConversionOutput ConvertFormat(ConversionInfo convertInfo);

        [OperationContract]
        void ApplyICSAnnotations(ICSAnnotationInfo icsAnnotation);

        [OperationContract]
        EHRDocumentPageOutput ConvertDocumentPageToImage(EHRDocumentPageConversionInfo convertInfo);

        /// <summary>
        /// This takes the same request type as page conversion, so one message type serves both
        /// calls.
        /// </summary>
        [OperationContract]
        EHRDocumentPageCount GetDocumentPageCount(EHRDocumentPageConversionInfo convertInfo);
    }    
}
