/*
 * Publishes batch operations as a WCF service contract and implements each one by forwarding it.
 * Every method runs the same steps: DBVersionHelper.Initialize, then DBVersionHelper.Instantiate
 * for the BatchDataAccess type, then a call to the same-named method on the returned object, cast
 * to BatchDataAccess, with the arguments unchanged. The class declares no fields and keeps nothing
 * between calls.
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

    [InProcServiceBehavior]
    public class BatchDataAccess : InProcServiceBase, IBatchDataAccess
    {
        /// <summary>
        /// With TransactionScopeRequired set to false, WCF runs the operation without a transaction
        /// scope; every operation in this class uses the same setting.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual Contract.ICS.Batch GetByID(Guid batchID)
        {
            // Initialize runs on every call and before Instantiate, so no method depends on an
            // earlier call having prepared the helper.
            DBVersionHelper.Initialize();
            // The cast succeeds only if Instantiate returns a BatchDataAccess or a subclass,
            // otherwise it throws InvalidCastException; since GetByID is virtual, the next line
            // runs the override of the returned object's runtime type.
            BatchDataAccess dataAccess = (BatchDataAccess)DBVersionHelper.Instantiate(typeof(BatchDataAccess));
            // Whatever the delegate returns, null included, is handed back untouched.
            return dataAccess.GetByID(batchID);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual void Save(Contract.ICS.Batch batch)
        {
            DBVersionHelper.Initialize();
            BatchDataAccess dataAccess = (BatchDataAccess)DBVersionHelper.Instantiate(typeof(BatchDataAccess));
            dataAccess.Save(batch);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual void Delete(Contract.ICS.Batch batch)
        {
            DBVersionHelper.Initialize();
            BatchDataAccess dataAccess = (BatchDataAccess)DBVersionHelper.Instantiate(typeof(BatchDataAccess));
            dataAccess.Delete(batch);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual Contract.ICS.Batch Insert(Contract.ICS.Batch batch)
        {
            DBVersionHelper.Initialize();
            BatchDataAccess dataAccess = (BatchDataAccess)DBVersionHelper.Instantiate(typeof(BatchDataAccess));
            return dataAccess.Insert(batch);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual List<Document> GetDocuments(Guid batchID)
        {
            DBVersionHelper.Initialize();
            BatchDataAccess dataAccess = (BatchDataAccess)DBVersionHelper.Instantiate(typeof(BatchDataAccess));
            return dataAccess.GetDocuments(batchID);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual void SetLock(Contract.ICS.Batch batch, int userID, bool lockON)
        {
            DBVersionHelper.Initialize();
            BatchDataAccess dataAccess = (BatchDataAccess)DBVersionHelper.Instantiate(typeof(BatchDataAccess));
            // The user ID and lock flag reach the delegate without any check here.
            dataAccess.SetLock(batch, userID, lockON);
        }
    }

    /// <summary>
    /// Clients see this contract under the name Batch in the GalraNo.DataAccess.ICS namespace, not
    /// under the interface name.
    /// </summary>
    [ServiceContract(Namespace = "GalraNo.DataAccess.ICS", Name = "Batch")]
    public interface IBatchDataAccess
    {
        [OperationContract]
        Contract.ICS.Batch GetByID(Guid batchID);

        [OperationContract]
        void Save(Batch batch);

        [OperationContract]
        void Delete(Batch batch);

        [OperationContract]
        Batch Insert(Batch batch);

        [OperationContract]
        List<Document> GetDocuments(Guid batchID);

        [OperationContract]
        void SetLock(Batch batch, int userID, bool lockON);
    }
}
