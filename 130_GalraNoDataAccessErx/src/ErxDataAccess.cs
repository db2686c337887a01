using System;
using System.ServiceModel;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.Erx
{
    /// <summary>
    /// E-prescribing data: the pharmacies' refill requests in the table erx_refill_request.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IErxDataAccess
    {
        [OperationContract]
        int GetPendingRefillsCount(Guid personId, Guid providerId);
    }

    [InProcServiceBehavior]
    public class ErxDataAccess : InProcServiceBase, IErxDataAccess
    {
        /// <summary>
        /// The number of the person's refill requests to the provider that are neither approved
        /// (status A) nor denied (status D).
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public int GetPendingRefillsCount(Guid personId, Guid providerId)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                return Convert.ToInt32(dbClient.ExecuteScalar(
                    "SELECT COUNT(*) FROM erx_refill_request WHERE person_id = @personId AND provider_id = @providerId AND (status IS NULL OR status NOT IN ('A', 'D'))",
                    new SmartParam("@personId", personId), new SmartParam("@providerId", providerId)));
            }
        }
    }
}
