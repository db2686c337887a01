/*
 * Publishes lookups of document master records and their index values as a WCF contract: by
 * enterprise and practice IDs, by ID, description or number, and by a set of field IDs. Each
 * method initialises DBVersionHelper, obtains a DocumentMasterDataAccess from
 * DBVersionHelper.Instantiate and forwards the call with the arguments unchanged. The methods
 * differ only in error handling: GetByID, GetDocIndex and GetDocIndexes pass failures to
 * ExceptionHandler.HandleException before rethrowing, GetDocumentMasterList catches and rethrows
 * without it, and the other three have no catch at all.
 */
namespace GalraNo.DataAccess.ICS
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using GalraNo.Contract.ICS;
    using GalraNo.Data;
    using GalraNo.DataAccess.DBVersionProvider;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Server.Core;
	using GalraNo.Core.ExceptionHandling;

#region DocumentMasterDataAccess : class, Class
    [InProcServiceBehavior]
    public class DocumentMasterDataAccess : InProcServiceBase, IDocumentMasterDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual IEnumerable<DocumentMaster> GetDocMaster(string entID, string pracID)
        {
            DBVersionHelper.Initialize();
            DocumentMasterDataAccess dataAccess = (DocumentMasterDataAccess)DBVersionHelper.Instantiate(typeof(DocumentMasterDataAccess));
            // The enterprise and practice ID strings are passed on as given, with no check for
            // null or empty values.
            return dataAccess.GetDocMaster(entID, pracID);
        }

		[OperationBehavior(TransactionScopeRequired = false)]
        public virtual DocumentMaster GetByID(Guid docMstrID)
		{
		    // Initialize, Instantiate and the cast all sit inside the try, so a failure in any of
		    // them also reaches the handler.
		    try
		    {
                DBVersionHelper.Initialize();
                DocumentMasterDataAccess dataAccess = (DocumentMasterDataAccess)DBVersionHelper.Instantiate(typeof(DocumentMasterDataAccess));
                return dataAccess.GetByID(docMstrID);
		    }
		    catch (Exception ex)
		    {
		        ExceptionHandler.HandleException(ex);
				// A bare throw rethrows the same exception with its original stack trace, so the
				// handler call does not swallow the failure; if HandleException itself throws,
				// that exception propagates instead.
				throw;
		    }			
		}

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual DocumentMaster GetByDescription(string docMstrDescription)
        {
            DBVersionHelper.Initialize();
            DocumentMasterDataAccess dataAccess = (DocumentMasterDataAccess)DBVersionHelper.Instantiate(typeof(DocumentMasterDataAccess));
            // The description string is passed through with no null or empty check.
            return dataAccess.GetByDescription(docMstrDescription);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual DocumentMaster GetByNbr(int docMstrNbr)
        {
            DBVersionHelper.Initialize();
            DocumentMasterDataAccess dataAccess = (DocumentMasterDataAccess)DBVersionHelper.Instantiate(typeof(DocumentMasterDataAccess));
            // Any int, zero or negative included, is forwarded; this method sets no range.
            return dataAccess.GetByNbr(docMstrNbr);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual IndexValue GetDocIndex(Guid docMstrID, Guid docFieldID)
        {

            // Same pattern as GetByID: the whole delegation is inside the try, and errors go to
            // the handler and are then rethrown.
            try
            {
                DBVersionHelper.Initialize();
                DocumentMasterDataAccess dataAccess = (DocumentMasterDataAccess)DBVersionHelper.Instantiate(typeof(DocumentMasterDataAccess));
                return dataAccess.GetDocIndex(docMstrID, docFieldID);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                throw;
            }

        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual IEnumerable<IndexValue> GetDocIndexes(Guid docMstrID)
        {
            try
            {
                DBVersionHelper.Initialize();
                DocumentMasterDataAccess dataAccess = (DocumentMasterDataAccess)DBVersionHelper.Instantiate(typeof(DocumentMasterDataAccess));
                return dataAccess.GetDocIndexes(docMstrID);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                throw;
            }

        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual IEnumerable<DocumentMaster> GetDocumentMasterList(IEnumerable<Guid> fieldIDs)
        {
            try
            {
                DBVersionHelper.Initialize();
                DocumentMasterDataAccess dataAccess = (DocumentMasterDataAccess)DBVersionHelper.Instantiate(typeof(DocumentMasterDataAccess));
                // The field ID sequence is forwarded as is, neither copied nor enumerated here.
                return dataAccess.GetDocumentMasterList(fieldIDs);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                throw;
            }
        }
    }

    [ServiceContract(Namespace = "GalraNo.DataAccess.ICS", Name = "DocumentMasterDataAccess")]
    public interface IDocumentMasterDataAccess
    {

        [OperationContract]
        IEnumerable<DocumentMaster> GetDocMaster(string entID, string pracID);

        [OperationContract]
        DocumentMaster GetByID(Guid docMstrID);

        [OperationContract]
        DocumentMaster GetByDescription(string docMstrDescription);

        [OperationContract]
        DocumentMaster GetByNbr(int docMstrNbr);

        /// <summary>
        /// The second parameter has a different name here than in the implementation; C# binds the
        /// interface member to the implementation by signature, not by parameter names.
        /// </summary>
        [OperationContract]
        IndexValue GetDocIndex(Guid docMstrID, Guid indexValudID);

        [OperationContract]
        IEnumerable<IndexValue> GetDocIndexes(Guid docMstrID);

        [OperationContract]
        IEnumerable<DocumentMaster> GetDocumentMasterList(IEnumerable<Guid> fieldIDs);
    }
#endregion DocumentMasterDataAccess
}
