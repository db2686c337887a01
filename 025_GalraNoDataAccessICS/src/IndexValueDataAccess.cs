/*
 * Publishes index value saving and person ID lookups as a WCF contract. Save forwards an index
 * value together with document and person IDs and an optional encounter ID, and three lookups each
 * turn one string into a Guid. Each method initialises DBVersionHelper, obtains an
 * IndexValueDataAccess from DBVersionHelper.Instantiate and forwards the call; only Save wraps
 * this in a try that reports failures to ExceptionHandler.HandleException and rethrows.
 */
namespace GalraNo.DataAccess.ICS
{
    using System;
    using System.ServiceModel;
    using GalraNo.Contract.ICS;
    using GalraNo.Data;
    using GalraNo.DataAccess.DBVersionProvider;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Server.Core;
	using GalraNo.Core.ExceptionHandling;
    using GalraNo.Core;

    #region IndexValueDataAccess : class, Class
    [InProcServiceBehavior]
    public class IndexValueDataAccess : InProcServiceBase, IIndexValueDataAccess
    {
       [OperationBehavior(TransactionScopeRequired = false)]
        public virtual void Save(IndexValue iVal, Guid document_id, Guid person_id, Nullable<Guid> encId)
        {
           try
           {
               // Failures in Initialize, Instantiate or the cast are inside the try too, so they
               // also reach the handler before the bare throw rethrows them with their original
               // stack trace.
               DBVersionHelper.Initialize();
               IndexValueDataAccess dataAccess = (IndexValueDataAccess)DBVersionHelper.Instantiate(typeof(IndexValueDataAccess));
               // encId may be null; it is passed on as a null Nullable<Guid> with nothing
               // substituted.
               dataAccess.Save(iVal, document_id, person_id, encId);
           }
           catch (Exception ex)
           {
               ExceptionHandler.HandleException(ex);
               throw;
           }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual Guid GetPersonIDByPersonNum(string personNum)
        {
            DBVersionHelper.Initialize();
            IndexValueDataAccess dataAccess = (IndexValueDataAccess)DBVersionHelper.Instantiate(typeof(IndexValueDataAccess));
            // Guid is a value type, so this lookup can never return null; the string argument is
            // forwarded without checks.
            return dataAccess.GetPersonIDByPersonNum(personNum);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual Guid GetPersonIDByMRN(string mrn)
        {
            DBVersionHelper.Initialize();
            IndexValueDataAccess dataAccess = (IndexValueDataAccess)DBVersionHelper.Instantiate(typeof(IndexValueDataAccess));
            return dataAccess.GetPersonIDByMRN(mrn);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual Guid GetPersonIDByEncNum(string encNum)
        {
            DBVersionHelper.Initialize();
            IndexValueDataAccess dataAccess = (IndexValueDataAccess)DBVersionHelper.Instantiate(typeof(IndexValueDataAccess));
            return dataAccess.GetPersonIDByEncNum(encNum);
        }
    }

    [ServiceContract(Namespace = "GalraNo.DataAccess.ICS", Name = "IndexValueDataAccess")]
    public interface IIndexValueDataAccess
    {
        [OperationContract]
        void Save(IndexValue iVal, Guid document_id, Guid person_id, Guid? encId);

        [OperationContract]
        Guid GetPersonIDByPersonNum(string personNum);

        [OperationContract]
        Guid GetPersonIDByMRN(string mrn);

        [OperationContract]
        Guid GetPersonIDByEncNum(string encNum);
    }
#endregion IndexValueDataAccess
}
