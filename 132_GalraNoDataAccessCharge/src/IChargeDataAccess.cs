using System;
using System.ServiceModel;

namespace GalraNo.DataAccess.Charge
{
    /// <summary>
    /// Adds and removes pending charges; each call takes a smart transaction id, Guid.Empty for
    /// none.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IChargeDataAccess
    {
        [OperationContract]
        bool AddPendingCharge(PendingCharge pendingCharge, Guid smartTransactionId);

        [OperationContract]
        void DeletePendingCharge(Guid uniqueId, Guid smartTransactionId);
    }
}
