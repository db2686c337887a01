using System;
using System.ServiceModel;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.Charge
{
    /// <summary>
    /// The pending charges in pending_charges. Guid.Empty as the smart transaction id opens and
    /// disposes its own connection; any other value runs on the client that SmartTransactionManager
    /// holds for that transaction.
    /// </summary>
    [InProcServiceBehavior]
    public class ChargeDataAccess : InProcServiceBase, IChargeDataAccess
    {
        /// <summary>
        /// Writes the pending charge; true when its row went in.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool AddPendingCharge(PendingCharge pendingCharge, Guid smartTransactionId)
        {
            string sql = "INSERT INTO pending_charges (uniq_id, practice_id, enc_id, created_by, create_timestamp, modified_by, modify_timestamp) " +
                         "VALUES (@uniqId, @practiceId, @encounterId, @createdBy, getdate(), @modifiedBy, getdate())";
            SmartParam[] parameters =
            {
                new SmartParam("@uniqId", pendingCharge.UniqueId),
                new SmartParam("@practiceId", pendingCharge.PracticeId),
                new SmartParam("@encounterId", pendingCharge.EncounterId),
                new SmartParam("@createdBy", pendingCharge.CreatedBy),
                new SmartParam("@modifiedBy", pendingCharge.ModifiedBy)
            };
            return Execute(sql, parameters, smartTransactionId) == 1;
        }

        /// <summary>
        /// Removes the pending charge of the given id, if there is one.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void DeletePendingCharge(Guid uniqueId, Guid smartTransactionId)
        {
            Execute("DELETE FROM pending_charges WHERE uniq_id = @uniqId", new[] { new SmartParam("@uniqId", uniqueId) }, smartTransactionId);
        }

        private static int Execute(string sql, SmartParam[] parameters, Guid smartTransactionId)
        {
            if (smartTransactionId == Guid.Empty)
            {
                using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    return client.ExecuteNonQuery(sql, parameters);
                }
            }

            return SmartTransactionManager.GetDatabaseClient(smartTransactionId).ExecuteNonQuery(sql, parameters);
        }
    }
}
