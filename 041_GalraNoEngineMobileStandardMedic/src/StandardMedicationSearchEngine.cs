/*
 * Runs a standard medication search through an in-process data-access proxy, then filters the rows
 * by their generic indicator and copies each kept row into a mobile result with a sequential Id.
 * Medication class types come straight from the same data-access service without changes. Each
 * call opens and disposes its own proxy, and the engine keeps no state between calls.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GalraNo.Contract.Mobile.MedicationMaster;
using GalraNo.Contract.Mobile.StandardMedicationSearch;
using GalraNo.DataAccess.Mobile.StandardMedicationSearch;
using GalraNo.iFX.Server.Core;
using System.Transactions;
using System.ServiceModel;
using GalraNo.Contract.MedicationMaster;	

namespace GalraNo.Engine.Mobile.StandardMedicationSearch
{
    public class StandardMedicationSearchEngine : InProcServiceBase, IStandardMedicationSearchEngine
    {
        /// <summary>
        /// The service host does not wrap this operation in a transaction scope.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SearchResultMobile> Search(FilterCriteria criteria)
        {
            IEnumerable<SearchResultMobile> results = null;

            IEnumerable<MedicationMasterSearchResult> mmResults = null;

            // The proxy lives only for this one call and is disposed when the using block ends,
            // which is before the rows in mmResults are enumerated further down.
            using (InProcService<StandardMedicationSearchDataAccess, IStandardMedicationSearchDataAccess> instance = new InProcService<StandardMedicationSearchDataAccess, IStandardMedicationSearchDataAccess>())
            {
                mmResults = instance.Proxy.Search(criteria);           
            }
            // The lambdas capture this counter, so Ids are handed out when the results are
            // materialised below: 0, 1, 2 and so on, in the order of the filtered rows.
            // The list is built once, so enumerating it again yields the same Ids.
            int id = 0;

            // A filter applies only when exactly one flag is set. If both flags are set or neither
            // is set, control falls to the else branch and every row is kept, so GenericOnly true
            // with BrandOnly true returns generics and brands alike.
            if (criteria.GenericOnly && !criteria.BrandOnly)
            {
                results = mmResults.Where(s => s.IsGenericInd == true).Select(s => new SearchResultMobile { Id = id++, GcnSeqNo = s.GcnSeqNo, GenericMedId = s.GenericMedId, GenericMedName = s.GenericMedName, HiclSeqNo = s.HiclSeqNo, IsGenericInd = s.IsGenericInd, MedDosageFormId = s.MedDosageFormId, MedIdDesc = s.MedIdDesc, MedNameId = s.MedNameId, MedRefDeaClassCode = s.MedRefDeaClassCode, MedRouteDesc = s.MedRouteDesc, MedRouteId = s.MedRouteId, MedStrengthUom = s.MedStrengthUom, MedId = s.MedId, NdcId = s.NdcId, MedName = s.MedName, MedStrength = s.MedStrength, MedDosageFormDesc = s.MedDosageFormDesc });
            }
            else if (criteria.BrandOnly && !criteria.GenericOnly )
            {
                // Brand rows are the ones whose IsGenericInd compares equal to false.
                results = mmResults.Where(s => s.IsGenericInd == false).Select(s => new SearchResultMobile { Id = id++, GcnSeqNo = s.GcnSeqNo, GenericMedId = s.GenericMedId, GenericMedName = s.GenericMedName, HiclSeqNo = s.HiclSeqNo, IsGenericInd = s.IsGenericInd, MedDosageFormId = s.MedDosageFormId, MedIdDesc = s.MedIdDesc, MedNameId = s.MedNameId, MedRefDeaClassCode = s.MedRefDeaClassCode, MedRouteDesc = s.MedRouteDesc, MedRouteId = s.MedRouteId, MedStrengthUom = s.MedStrengthUom, MedId = s.MedId, NdcId = s.NdcId, MedName = s.MedName, MedStrength = s.MedStrength, MedDosageFormDesc = s.MedDosageFormDesc });
            }
            else
            {
                // No filter applies here, so every row is mapped in the order the data access
                // returned it.
                results = mmResults.Select(s => new SearchResultMobile { Id = id++, GcnSeqNo = s.GcnSeqNo, GenericMedId = s.GenericMedId, GenericMedName = s.GenericMedName, HiclSeqNo = s.HiclSeqNo, IsGenericInd = s.IsGenericInd, MedDosageFormId = s.MedDosageFormId, MedIdDesc = s.MedIdDesc, MedNameId = s.MedNameId, MedRefDeaClassCode = s.MedRefDeaClassCode, MedRouteDesc = s.MedRouteDesc, MedRouteId = s.MedRouteId, MedStrengthUom = s.MedStrengthUom, MedId = s.MedId, NdcId = s.NdcId, MedName = s.MedName, MedStrength = s.MedStrength, MedDosageFormDesc = s.MedDosageFormDesc });
            }
            // ToList forces the deferred Where and Select to run here. That enumerates mmResults
            // once and runs the Id-assigning lambda exactly once for each kept row.
            return results.ToList();
        }

        /// <summary>
        /// Hands back the data-access result without changes, using a proxy of its own that is
        /// disposed as the method returns.
        /// </summary>
        public IEnumerable<MedicationClassType> GetMedicationClassTypes()
        {
            using (InProcService<StandardMedicationSearchDataAccess, IStandardMedicationSearchDataAccess> instance = new InProcService<StandardMedicationSearchDataAccess, IStandardMedicationSearchDataAccess>())
            {
                return instance.Proxy.GetMedicationClassTypes();
            }
        }

        /// <summary>
        /// The body is empty because the engine holds no resources of its own between calls.
        /// </summary>
        public void Dispose()
        {
        }   
    }
}
