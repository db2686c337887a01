using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.Mobile.PersonLookup
{
    /// <summary>
    /// Patient search for the mobile app.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IPersonLookupManager : IService
    {
        [OperationContract]
        IEnumerable<LookupResult> Find(LookupFilter lookupFilter);
    }
}
