/*
 * Serves lists of patient documents, images and patient IDs by opening an in-process data-access
 * service inside a using block, making one proxy call and returning the resulting sequence.
 * GetICSDocs is the only operation that reads session state. It takes the enterprise, practice and
 * user from the base session and first asks a rules service which document types that user may
 * see. It then passes those types to the patient data access, so the list it returns is limited to
 * them. The overloads that take enterprise and practice arguments pass those values straight
 * through instead of reading the session.
 */
using System;
using System.Collections.Generic;
using GalraNo.iFX.Server.Core;
using GalraNo.Contract.Vault;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.DataAccess;
using GalraNo.DataAccess.ICS;
using GalraNo.DataAccess.ECLPatient;

namespace GalraNo.Engine.ElectronicContentLib
{
    /// <summary>
    /// Runs as an in-process service, and none of its operations asks WCF to create a transaction
    /// scope, so every lookup here runs without one.
    /// </summary>
    [GalraNo.iFX.Server.Core.InProcServiceBehaviorAttribute]
    public class ElectronicContentLibEngine : GalraNo.iFX.Server.Core.InProcServiceBase,IElectronicContentLibEngine
    {
        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ICSPatientDocument> GetICSDocs(Guid PersonID)
        {
            IEnumerable<ICSPatientDocument> pDocumentList;
            // These are read before the try block, so a failure while reading the session reaches
            // the caller unwrapped rather than as the "Error in GetICSDocs" exception.
            string sEnterpriseID =  base.Session.EnterpriseId;
            string sPracticeID = base.Session.PracticeId;
            int nUserID = base.Session.UserId;
            try
            {
                IEnumerable<Guid> userAccesibleTypes;
                // The rules proxy is disposed before the document query opens, so only one
                // in-process service is held at a time.
                using (var query = new InProcService<Rules,DataAccess.ICS.IRules>())
                {
                    userAccesibleTypes = query.Proxy.GetUserAccessibleDocTypes(nUserID, sEnterpriseID, sPracticeID);
                }
                // Only null is treated as a failure here; an empty sequence of types is passed on
                // to the document query unchanged.
                if (userAccesibleTypes == null)
                    throw new ApplicationException("Unable to fetch document types accessible to the user");

                using (var query = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
                {
                    pDocumentList = query.Proxy.GetPatientDocuments(PersonID, userAccesibleTypes);
                }

                return pDocumentList;
            }
            catch (Exception e)
            {
                // Any failure, including the null-types exception above, is rethrown wrapped, with
                // the first exception kept as the inner exception.
                throw new ApplicationException("Error in GetICSDocs", e);
            }
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<EHRPatientDocument> GetEHRDocs(Guid PersonID)
        {
			try
			{
				IEnumerable<EHRPatientDocument> patientEHRDocuments;
				using (var query = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
				{
                    patientEHRDocuments = query.Proxy.GetEHRDocs(PersonID);
				}
				return patientEHRDocuments;
			}
			catch (Exception e)
			{
				throw e;
			}

        }

        /// <summary>
        /// Exposed in the contract as GetEHRDocsEx; enterprise and practice come from the caller
        /// rather than from the session.
        /// </summary>
        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<EHRPatientDocument> GetEHRDocs(Guid PersonID, string enterpriseID, string practiceID)
        {
            try
            {
                IEnumerable<EHRPatientDocument> patientEHRDocuments;
                using (var query = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
                {
                    patientEHRDocuments = query.Proxy.GetEHRDocs(PersonID, enterpriseID, practiceID);
                }
                return patientEHRDocuments;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<EHRPatientImage> GetEHRImages(Guid PersonID)
        {

            try
            {
                IEnumerable<EHRPatientImage> patientEHRImages;
                using ( var query = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
                {
                    patientEHRImages = query.Proxy.GetEHRImages(PersonID);
                }
                return patientEHRImages;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Exposed in the contract as GetEHRImagesEx; like GetEHRDocsEx, it takes its scope from
        /// the arguments.
        /// </summary>
        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<EHRPatientImage> GetEHRImages(Guid PersonID, string enterpriseID, string practiceID)
        {

            try
            {
                IEnumerable<EHRPatientImage> patientEHRImages;
                using (var query = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
                {
                    patientEHRImages = query.Proxy.GetEHRImages(PersonID, enterpriseID, practiceID);
                }
                return patientEHRImages;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Guid> PatientIds(string o)
        {
            // Unlike the other operations this has no try/catch, so data-access exceptions reach
            // the caller exactly as thrown.
            using (var query = new InProcService<ECLPatientDataAccess, IECLPatientDataAccess>())
            {
                IEnumerable<Guid> patientEHRImages = query.Proxy.PatientIds();

                return patientEHRImages;
            }
        }
     

    }
}
