/*
 * Exposes allergy master lookups by forwarding each call unchanged to a data access proxy, which
 * is created and disposed within that call.
 */
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.AllergyMaster;
using GalraNo.DataAccess.AllergyMaster;
using GalraNo.iFX.Server.Core;
using AllergyMasterEntity = GalraNo.Contract.AllergyMaster.AllergyMaster;

namespace GalraNo.Manager.Mobile.AllergyMaster
{
    public class AllergyMasterManager : ServiceBase, IAllergyMasterManager
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose() {
            // Base disposal runs only while Disposed is false, so repeated Dispose calls do
            // nothing further.
            if (!Disposed)
                base.Dispose();
        }

        public IEnumerable<AllergyMasterEntity> Search(string searchPhrase, bool startWith) {
            // The using block disposes the wrapper once the proxy's result is returned. The search
            // phrase and startWith flag pass through unchecked.
            using (var dataAccess = new InProcService<AllergyMasterDataAccess, IAllergyMasterDataAccess>())
                return dataAccess.Proxy.Search(searchPhrase, startWith);
        }

        public IEnumerable<AllergyMasterEntity> GetBaseIngredients(AllergyMasterEntity allergyMaster)
        {
            using (var dataAccess = new InProcService<AllergyMasterDataAccess, IAllergyMasterDataAccess>())
                return dataAccess.Proxy.GetBaseIngredients(allergyMaster);
        }
    }
}
