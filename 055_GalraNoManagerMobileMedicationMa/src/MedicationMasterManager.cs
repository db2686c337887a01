/*
 * Serves medication-master lookups and dosing checks to mobile clients by passing each call to an
 * in-process engine. Mobile contract types are mapped up to engine types, and results are mapped
 * back down. Each method opens and disposes its own engine proxy, so calls share no engine state.
 */
namespace GalraNo.Manager.Mobile.MedicationMaster
{
    using System.ServiceModel;

    using GalraNo.Contract.Mobile;
    using GalraNo.Contract.Mobile.MedicationMaster;
    using GalraNo.Contract.MedicationMaster;
    using GalraNo.Engine.MedicationMaster;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Server.Core;

    public class MedicationMasterManager : ServiceBase, IMedicationMasterManager
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // Repeated calls reach the base disposal only while Disposed is still false.
            if (!Disposed)
                base.Dispose();
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public MedicationMasterMobile GetMedicationFromSearchResult(SearchResultMobile msd)
        {
            MedicationMasterMobile item = null;
            // The proxy is disposed at the end of this block, after the engine result has been
            // mapped and renamed.
            using (var service = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                item = service.Proxy.GetMedicationFromSearchResult(msd.MapUp<SearchResultMobile, MedicationMasterSearchResult>()).MapDown<MedicationMaster, MedicationMasterMobile>();
                // The engine's record is overwritten with the search hit's description, so the
                // returned name always matches what the client picked from the results.
                item.MedicationName = msd.MedIdDesc;
            }
            return item;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public string ValidateDosing(DosingCriteria criteria)
        {
            string status = null;
            using (var service = new InProcService<MedicationMasterEngine, IMedicationMasterEngine>())
            {
                // The provider id comes from the caller's session context rather than the
                // criteria, and the engine's status string is returned unchanged.
                status = service.Proxy.ValidateDosing(this.Session.GetContext<MobileContext>().ProviderId, criteria);
            }

            return status;
        }
    }
}
