/*
 * Serves a provider's favorite medications as service operations: each operation opens its own
 * in-process data-access client, calls the data-access method of the same name, and disposes the
 * client when the call returns. The two searches then copy each result into a mobile result object
 * with a sequential id, while favorite groups are passed back as returned. Nothing is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.Mobile.FavoriteMedicationSearch;
using GalraNo.DataAccess.Mobile.FavoriteMedicationSearch;
using GalraNo.iFX.Contract;
using GalraNo.iFX.Server.Core;
using GalraNo.Contract.MedicationMaster;
using GalraNo.Contract.Mobile.MedicationMaster;

namespace GalraNo.Engine.Mobile.FavoriteMedicationSearch
{
    /// <summary>
    /// Has no fields, so each operation call is self-contained and any number may run side by side.
    /// </summary>
    public class FavoriteMedicationSearchEngine : InProcServiceBase, IFavoriteMedicationSearchEngine
    {
        /// <summary>
        /// The operation does not require a transaction scope.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SearchResultMobile> SearchAllFavorites(string medName, Guid providerId)
        {

            IEnumerable<MedicationMasterSearchResult> searchResults = null;
            // The using block disposes the client before the results are mapped, so mapping relies
            // on the returned sequence still being enumerable without the client.
            using (var client = new InProcService<FavoriteMedicationSearchDataAccess, IFavoriteMedicationSearchDataAccess>())
            {
                searchResults = client.Proxy.SearchAllFavorites(medName, providerId);
            }
            return FilterSearchResults(searchResults);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SearchResultMobile> SearchByFavoritesGroup(string medName, Guid favoritesGroupId)
        {
            
            IEnumerable<MedicationMasterSearchResult> searchResults = null;
            using (var client = new InProcService<FavoriteMedicationSearchDataAccess, IFavoriteMedicationSearchDataAccess>())
            {
                // Narrows the search to one favorites group by its id, in place of the provider id
                // used above.
                searchResults = client.Proxy.SearchByFavoritesGroup(medName, favoritesGroupId);
            }
            return FilterSearchResults(searchResults);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<FavoriteGroup> GetFavoriteGroups(Guid providerId)
        {
            using (var client = new InProcService<FavoriteMedicationSearchDataAccess, IFavoriteMedicationSearchDataAccess>())
            {
                // The sequence is returned without being copied, so the caller enumerates it after
                // the client has been disposed.
                return client.Proxy.GetFavoriteGroups(providerId);
            }
        }

        /// <summary>
        /// Despite the name, nothing is dropped: every source result becomes one mobile result with
        /// the same field values. Null input gives null, empty input gives an empty list, and ids
        /// restart at 0 on every call.
        /// </summary>
        private static IEnumerable<SearchResultMobile> FilterSearchResults(IEnumerable<MedicationMasterSearchResult> searchResults)
        {
            if (searchResults == null)
            {
                // Callers of both searches get null rather than an empty list here.
                return null;
            }

            int id = 0;
            // The projection is run once, by the ToList below, so ids are assigned in source
            // order starting at 0 (three results get 0, 1, 2), and enumerating the list again
            // yields the same ids.
            IEnumerable<SearchResultMobile> results = searchResults.Select(s => new SearchResultMobile
            {
                GcnSeqNo = s.GcnSeqNo,
                GenericMedId = s.GenericMedId,
                GenericMedName = s.GenericMedName,
                HiclSeqNo = s.HiclSeqNo,
                IsGenericInd = s.IsGenericInd,
                MedDosageFormId = s.MedDosageFormId,
                MedIdDesc = s.MedIdDesc,
                MedNameId = s.MedNameId,
                MedRefDeaClassCode = s.MedRefDeaClassCode,
                MedRouteDesc = s.MedRouteDesc,
                MedRouteId = s.MedRouteId,
                MedStrengthUom = s.MedStrengthUom,
                MedId = s.MedId,
                NdcId = s.NdcId,
                MedName = s.MedName,
                MedStrength = s.MedStrength,
                MedDosageFormDesc = s.MedDosageFormDesc,
                ProviderOrderId = s.ProviderOrderId,
                SigDesc = s.SigDesc,
                Id = id++

            });

            return results.ToList();
        }
    }

    /// <summary>
    /// Contract under which the three engine operations are exposed as a service.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IFavoriteMedicationSearchEngine : IService
    {
        [OperationContract]
        IEnumerable<SearchResultMobile> SearchAllFavorites(string medName, Guid providerId);

        [OperationContract]
        IEnumerable<SearchResultMobile> SearchByFavoritesGroup(string medName, Guid favoritesGroupId);

        [OperationContract]
        IEnumerable<FavoriteGroup> GetFavoriteGroups(Guid providerId);
    }
}
