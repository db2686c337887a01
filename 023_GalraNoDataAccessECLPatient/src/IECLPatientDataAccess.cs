namespace GalraNo.DataAccess.ECLPatient
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using GalraNo.Contract.ICS;
    using GalraNo.Contract.ElectronicContentLib;
    using GalraNo.Contract.ECL;

    /// <summary>
    /// ECL Patient Data Access Service Contract
    /// </summary>   
    [ServiceContract(Namespace = "GalraNo.DataAccess.ECLPatient", Name = "ECLPatientDataAccess")]
    public interface IECLPatientDataAccess
    {
        /// <summary>
        /// Gets the ICS docs.
        /// </summary>
        /// <param name="personID">The person ID.</param>
        /// <param name="enterpriseChart">Specifies whether to collect the enterprise chart.</param>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<GalraNo.Contract.ElectronicContentLib.ICSPatientDocument> GetICSDocs(Guid personID, bool enterpriseChart);

        /// <summary>
        /// Gets the page.
        /// </summary>
        /// <param name="pageId">The page id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetICSPageById")]
        GalraNo.Contract.ElectronicContentLib.FileProperty GetPage(Guid pageId);

        /// <summary>
        /// Gets the page.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        /// <param name="Sequence">The sequence.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetICSPageByDocumentId")]
        GalraNo.Contract.ElectronicContentLib.FileProperty GetPage(Guid documentId, int Sequence);

        /// <summary>
        /// Gets the pages for document.
        /// </summary>
        /// <param name="docunmentId">The docunment id.</param>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<Page> GetPagesForDocument(Guid docunmentId);

        /// <summary>
        /// Gets the EHR docs.
        /// </summary>
        /// <param name="personID">The person ID.</param>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<EHRPatientDocument> GetEHRDocs(Guid personID);

        /// <summary>
        /// Gets the EHR docs.
        /// </summary>
        /// <param name="personID">The person ID.</param>
        /// <param name="enterpriseID">The enterprise ID.</param>
        /// <param name="practiceID">The practice ID.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetEHRDocsEx")]
        IEnumerable<EHRPatientDocument> GetEHRDocs(Guid personID, string enterpriseID, string practiceID);

        /// <summary>
        /// Gets the EHR images.
        /// </summary>
        /// <param name="personID">The person ID.</param>
        /// <returns></returns>
        [OperationContract]
        IEnumerable<EHRPatientImage> GetEHRImages(Guid personID);

        /// <summary>
        /// Gets the EHR images.
        /// </summary>
        /// <param name="personID">The person ID.</param>
        /// <param name="enterpriseID">The enterprise ID.</param>
        /// <param name="practiceID">The practice ID.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetEHRImagesEx")]
        IEnumerable<EHRPatientImage> GetEHRImages(Guid personID, string enterpriseID, string practiceID);

        /// <summary>
        /// Gets the patient documents.
        /// </summary>
        /// <param name="personID">The person ID.</param>
        /// <param name="allowedDocTypeIDs">The allowed doc typeIDs.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetPatientDocuments")]
        IEnumerable<ICSPatientDocument> GetPatientDocuments(Guid personID, IEnumerable<Guid> allowedDocTypeIDs);

        /// <summary>
        /// Gets the patient ID.
        /// </summary>
        /// <returns></returns>
        [OperationContract(Name = "GetPatientIds")]
        IEnumerable<Guid> PatientIds();

        /// <summary>
        /// Gets the storage.
        /// </summary>
        /// <returns></returns>
        [OperationContract(Name = "GetStorage")]
        IEnumerable<Storage> GetStorage();

        /// <summary>
        /// Gets the storage by ID.
        /// </summary>
        /// <param name="storageID">The storage ID.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetStorageByID")]
        Storage GetStorageByID(Guid storageID);
    }
}
