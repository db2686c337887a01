/*
 * Defines the WCF contract for listing a patient's ICS documents, EHR documents and EHR images,
 * along with patient IDs. Because WCF operation names must be unique within a contract, the
 * overloads that take enterprise and practice are given the separate wire names GetEHRDocsEx and
 * GetEHRImagesEx.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.Contract.Vault;

namespace GalraNo.Engine.ElectronicContentLib
{
    //  Service Contract
    [ServiceContract(Name = "ElectronicContentLibEngine", Namespace = "GalraNo.Engine.ElectronicContentLib")]
    public interface IElectronicContentLibEngine
    {
        /// <summary>
        /// In the implementation, this list is limited to the document types the session user is
        /// allowed to access.
        /// </summary>
        [OperationContract]
        IEnumerable<ICSPatientDocument> GetICSDocs(Guid PersonID);
        [OperationContract]
        IEnumerable<EHRPatientDocument> GetEHRDocs(Guid PersonID);
        [OperationContract(Name = "GetEHRDocsEx")]
        IEnumerable<EHRPatientDocument> GetEHRDocs(Guid personID, string enterpriseID, string practiceID);
        [OperationContract]
        IEnumerable<EHRPatientImage> GetEHRImages(Guid PersonID);
        [OperationContract(Name = "GetEHRImagesEx")]
        IEnumerable<EHRPatientImage> GetEHRImages(Guid personID, string enterpriseID, string practiceID);
        [OperationContract(Name = "PatientIds")]
        IEnumerable<Guid> PatientIds(string o);
    }
}
