/*
 * Declares the WCF operation that returns diagnosis records matching a search phrase, plus a
 * startWith flag.
 */
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.DiagnosisMaster
{
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IDiagnosisMasterManager : IService
    {
        [OperationContract]
        IEnumerable<DiagnosisMaster> Search(string searchPhrase, bool startWith);
    }
}
