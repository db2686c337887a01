namespace GalraNo.DataAccess.ECLPatient
{
    using System;
    using System.ServiceModel;
    using GalraNo.Contract.ElectronicContentLib;
    using System.IO;

    /// <summary>
    /// EHRDocument Services
    /// </summary>
    [ServiceContract(Namespace = "GalraNo.DataAccess.ECLPatient", Name = "EHRDocument")]
    public interface IEHRDocument
    {
        /// <summary>
        /// Saves the EHR document.
        /// </summary>
        /// <param name="patientDocument">The patient document.</param>
        /// <param name="ehrDocument">The stream passed contains the file contents.</param>
        /// <returns></returns>
        [OperationContract(Name = "SaveEHRDocument")]
        FileProperty SaveEHRDocument(EHRPatientDocument patientDocument, MemoryStream ehrDocument);

        /// <summary>
        /// Gets the EHR document.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetEHRDocument")]
        FileProperty GetEHRDocument(Guid documentId);
    }

    /// <summary>
    /// EHRDocument Services
    /// </summary>
    [ServiceContract(Namespace = "GalraNo.DataAccess.ECLPatient", Name = "EHRDocument")]
    public interface IEHRImage
    {
        /// <summary>
        /// Gets the EHR image.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetEHRDocument")]
        FileProperty GetEHRImage(Guid documentId);
    }
}
