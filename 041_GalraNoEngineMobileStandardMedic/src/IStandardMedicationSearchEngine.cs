/*
 * Declares the service contract for mobile standard medication search, exposing two operations: a
 * filtered medication search returning mobile results, and a lookup of medication class types.
 */
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.iFX.Contract;
using GalraNo.Contract.Mobile.MedicationMaster;
using GalraNo.Contract.Mobile.StandardMedicationSearch;

namespace GalraNo.Engine.Mobile.StandardMedicationSearch
{
    [ServiceContract(Namespace = "http://www.medsearch.example")]
    public interface IStandardMedicationSearchEngine : IService
    {
        [OperationContract]
        IEnumerable<SearchResultMobile> Search(FilterCriteria criteria);
        
        [OperationContract]
        IEnumerable<MedicationClassType> GetMedicationClassTypes();
    }
}
