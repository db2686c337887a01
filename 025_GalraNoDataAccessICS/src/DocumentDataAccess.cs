/*
 * Publishes document operations as a WCF contract: reading a document by ID, saving, inserting and
 * deleting it, and reading its pages, its index values and the documents for a person and document
 * type pair. Each method initialises DBVersionHelper, obtains an object for the DocumentDataAccess
 * type from DBVersionHelper.Instantiate, casts it to DocumentDataAccess and calls the same virtual
 * method there with the arguments unchanged. No exception handling happens at this level, so any
 * exception propagates out of the operation unchanged.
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

#region DocumentDataAccess : class, Class
    [InProcServiceBehavior]
    public class DocumentDataAccess : InProcServiceBase, IDocumentDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual Document GetByID(Guid ID)
        {
            DBVersionHelper.Initialize();
            // If Instantiate returns a type unrelated to DocumentDataAccess, this cast throws
            // InvalidCastException before the delegate is ever called.
            DocumentDataAccess dataAccess = (DocumentDataAccess)DBVersionHelper.Instantiate(typeof(DocumentDataAccess));
            return dataAccess.GetByID(ID);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual void Save(Document document)
        {
            DBVersionHelper.Initialize();
            DocumentDataAccess dataAccess = (DocumentDataAccess)DBVersionHelper.Instantiate(typeof(DocumentDataAccess));
            dataAccess.Save(document);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual bool DeleteByID(Guid documentID)
        {
            DBVersionHelper.Initialize();
            DocumentDataAccess dataAccess = (DocumentDataAccess)DBVersionHelper.Instantiate(typeof(DocumentDataAccess));
            // The bool result is whatever the delegate reports; this method gives true or false no
            // meaning of its own.
            return dataAccess.DeleteByID(documentID);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual Document Insert(Document document)
        { 
            DBVersionHelper.Initialize();
            DocumentDataAccess dataAccess = (DocumentDataAccess)DBVersionHelper.Instantiate(typeof(DocumentDataAccess));
            return dataAccess.Insert(document);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual List<Page> GetPages(Guid ID)
        {
            DBVersionHelper.Initialize();
            DocumentDataAccess dataAccess = (DocumentDataAccess)DBVersionHelper.Instantiate(typeof(DocumentDataAccess));
            return dataAccess.GetPages(ID);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual IEnumerable<IndexValue> GetIndexeValuesForDoc(Guid documentID)
        {
            DBVersionHelper.Initialize();
            DocumentDataAccess dataAccess = (DocumentDataAccess)DBVersionHelper.Instantiate(typeof(DocumentDataAccess));
            // The sequence is returned without being copied or enumerated here, so any deferred
            // work in it runs only when the caller enumerates it.
            return dataAccess.GetIndexeValuesForDoc(documentID);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual IEnumerable<Document> GetDocumentByPersonID_DocTypeID(Guid personID, Guid docTypeID)
        {
            DBVersionHelper.Initialize();
            DocumentDataAccess dataAccess = (DocumentDataAccess)DBVersionHelper.Instantiate(typeof(DocumentDataAccess));
            // Both IDs go through together; this method does not check either one for Guid.Empty.
            return dataAccess.GetDocumentByPersonID_DocTypeID(personID, docTypeID);
        }
    }

    /// <summary>
    /// The WCF contract name DocumentDataAccess is the class name, not the interface name
    /// IDocumentDataAccess.
    /// </summary>
    [ServiceContract(Namespace = "GalraNo.DataAccess.ICS", Name = "DocumentDataAccess")]
    public interface IDocumentDataAccess
    {
        [OperationContract]
        Document GetByID(Guid ID);

        [OperationContract]
        void Save(Document document);

        [OperationContract]
        bool DeleteByID(Guid documentID);

        [OperationContract]
        Document Insert(Document document);

        [OperationContract]
        List<Page> GetPages(Guid ID);

        [OperationContract]
        IEnumerable<IndexValue> GetIndexeValuesForDoc(Guid documentID);

        [OperationContract]
        IEnumerable<Document> GetDocumentByPersonID_DocTypeID(Guid personID, Guid docTypeID);
    }
#endregion DocumentDataAccess
}
