/*
 * Declares the in-process service contract whose single Search operation returns procedure master
 * rows that match a set of search criteria.
 */
namespace GalraNo.DataAccess.ProcedureMaster
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using GalraNo.Contract.ProcedureMaster;
    using GalraNo.iFX.Server.Core;

    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IProcedureMasterDataAccess
    {
        [OperationContract]
        IEnumerable<ProcedureMaster> Search(SearchCriteria searchCriteria);
    }
}
