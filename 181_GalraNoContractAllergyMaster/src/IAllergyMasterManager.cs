using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.AllergyMaster
{
    /// <summary>
    /// The allergy master for the mobile app: allergen search and the base ingredients of a drug
    /// class.
    /// </summary>
    [ServiceContract(Namespace = "http://www.contracts.example")]
    public interface IAllergyMasterManager : IService
    {
        /// <summary>
        /// The allergens whose description starts with (startWith) or contains the phrase.
        /// </summary>
        [OperationContract]
        IEnumerable<AllergyMaster> Search(string searchPhrase, bool startWith);

        [OperationContract]
        IEnumerable<AllergyMaster> GetBaseIngredients(AllergyMaster allergyMaster);
    }
}
