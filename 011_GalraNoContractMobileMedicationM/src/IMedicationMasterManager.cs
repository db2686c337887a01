using System.ServiceModel;
using GalraNo.Contract.MedicationMaster;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.Mobile.MedicationMaster
{
    /// <summary>
    /// A service which manages Medication Master on the server. 
    /// </summary>
    [ServiceContract(Namespace = "http://www.contracts.example")]
    public interface IMedicationMasterManager : IService
    {
        /// <summary>
        /// Retrieves a mobile medication if provided with the search result.
        /// </summary>
        /// <param name="msd"></param>
        [OperationContract]
        MedicationMasterMobile GetMedicationFromSearchResult(SearchResultMobile msd);

        /// <summary>
        /// Validates a medication dosing against limits and returns a warning description if there is any.
        /// </summary>
        /// <param name="criteria"></param>
        [OperationContract]
        string ValidateDosing(DosingCriteria criteria);
    }
}
