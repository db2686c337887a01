/*
 * Declares the WCF service contract for pharmacy lookup: a general search, and an ERX search whose
 * flag switches between mail-order and non-mail-order pharmacies.
 */
using System.ServiceModel;
using GalraNo.iFX.Contract;
using GalraNo.Contract.Pharmacies;

namespace GalraNo.Engine.Pharmacies
{
    [ServiceContract(Namespace = "http://www.contracts.example")]
    public interface IPharmacyEngine : IService
    {
        [OperationContract]
        PharmacySearchResult Search(PharmacySearchCriteria filter);

        [OperationContract]
        PharmacySearchResult SearchERX(PharmacySearchCriteria filter, bool includeMailOrder);
    }
}
