/*
 * Declares the in-process service contract whose Get operation returns the service categories
 * linked to a given provider.
 */
namespace GalraNo.DataAccess.ServiceCategoryMaster
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using GalraNo.Contract.ProcedureMaster;
    using GalraNo.iFX.Server.Core;

    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IServiceCategoryMasterDataAccess
    {
        [OperationContract]
        IEnumerable<ServiceCategoryMaster> Get(Guid providerId);
    }
}
