/*
 * Declares the WCF contracts a mobile client uses for electronic content: a serializable summary
 * of counts and an image-viewing flag, and a service returning settings, document pages, patient
 * documents, files, patient ids and a stream. Several operations come as a synchronous method plus
 * a Begin/End pair under one operation name, so clients may call either form.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using GalraNo.iFX.Contract;
using System.Collections;
using GalraNo.Contract.Vault.Common;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.Contract.Vault;
using System.IO;

namespace GalraNo.Contract.Mobile.ElectronicContentLib
{
	/// <summary>
	/// Serialized under the ClinicalChartSummary name and namespace rather than the class name, so
	/// both ends must agree on those strings.
	/// </summary>
	[DataContract(Name = "ClinicalChartSummary",Namespace = "GalraNo.Contract.ClinicalChart")]
    public class ElectronicContentLibSummary : IExtensibleDataObject
    {
        /// <summary>
        /// Keeps members this type does not know, so they survive a read-then-write round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public bool ViewImagesAllowed { get; set; }
        [DataMember]
        public int EhrDocumentsCount { get; set; }
        [DataMember]
        public int IcsDocumentsCount { get; set; }
        [DataMember]
        public int EhrImagesCount { get; set; }
    }
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IElectronicContentLibManager : IService
    {
        [OperationContract]
        ElectronicContentLibSummary GetSettings();
        [OperationContract]
        EHRDocumentPage GetEHRDocumentPage(EHRDocumentPageRequest request);
        [OperationContract]
        int GetEHRDocumentPageCount(Guid documentId);

        [OperationContract(Name = "GetPatientDocs", IsOneWay = false)]
        GalraNo.Contract.ElectronicContentLib.PatientDocument GetPatientDocs(Guid personID);

        /// <summary>
        /// Shares the GetPatientDocs name with the method above, so WCF treats both as one
        /// operation; the End method carries no attribute, as the async pattern expects.
        /// </summary>
        [OperationContract(Name = "GetPatientDocs", IsOneWay = false, AsyncPattern = true)]
        IAsyncResult BeginGetPatientDocs(Guid personID, AsyncCallback callback, object state);

        GalraNo.Contract.ElectronicContentLib.PatientDocument EndGetPatientDocs(IAsyncResult result);

        [OperationContract(Name = "FetchFile", IsOneWay = false)]
        GalraNo.Contract.Vault.NGFileInfo FetchFile(GalraNo.Contract.Vault.FetchRequest request);

        [OperationContract(Name = "FetchFile", IsOneWay = false, AsyncPattern = true)]
        IAsyncResult BeginFetchFile(GalraNo.Contract.Vault.FetchRequest request, AsyncCallback callback, object state);

        GalraNo.Contract.Vault.NGFileInfo EndFetchFile(IAsyncResult result);

        [OperationContract(Name = "PatientIds", IsOneWay = false)]
        IEnumerable<Guid> PatientIds(string o);

        [OperationContract(Name = "PatientIds", IsOneWay = false, AsyncPattern = true)]
        IAsyncResult BeginPatientIds(string o, AsyncCallback callback, object state);

        IEnumerable<Guid> EndPatientIds(IAsyncResult result);

        /// <summary>
        /// Returns the body as a Stream, which WCF can send streamed rather than as a buffered
        /// serialized message.
        /// </summary>
        [OperationContract]
        Stream GetStream(string aa);
    }




}
