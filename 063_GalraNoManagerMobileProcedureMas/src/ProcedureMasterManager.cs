namespace GalraNo.Manager.Mobile.ProcedureMaster
{
    using System.Collections.Generic;
    using System.ServiceModel;

    using GalraNo.Contract.Mobile;
    using GalraNo.Contract.ProcedureMaster;
    using GalraNo.DataAccess.ProcedureMaster;
    using GalraNo.DataAccess.ServiceCategoryMaster;
    using GalraNo.iFX.Contract.Data;
    using GalraNo.iFX.Server.Core;

    public class ProcedureMasterManager : ServiceBase, IProcedureMasterManager
    {
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // The Disposed check keeps a repeated Dispose call from reaching the base class again.
            if (!Disposed)
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// Loads the service category master.
        /// </summary>
        /// <returns>Returns all the service category masters</returns>
        public IEnumerable<ServiceCategoryMaster> Load()
        {
            // A fresh in-process service is created per call and disposed on return.
            using (var inProc = new InProcService<ServiceCategoryMasterDataAccess, IServiceCategoryMasterDataAccess>())
            {
                // The provider comes from the session's mobile context, not from the caller, so
                // only the signed-in provider's categories are returned.
                return inProc.Proxy.Get(this.Session.GetContext<MobileContext>().ProviderId);
            }
        }

        /// <summary>
        /// Searches the procedure master.
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <returns>Returns all the Procedure Masters</returns>
        public IEnumerable<Contract.ProcedureMaster.ProcedureMaster> Search(SearchCriteria searchCriteria)
        {
            using (var inProc = new InProcService<ProcedureMasterDataAccess, IProcedureMasterDataAccess>())
            {
                // The criteria are passed through unchanged and are not narrowed to the provider,
                // so any filtering rests on what the caller supplies.
                return inProc.Proxy.Search(searchCriteria);
            }
        }
    }
}
