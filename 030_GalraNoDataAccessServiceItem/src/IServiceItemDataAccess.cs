/*
 * Service contract for fetching the Sim row of a service item in a library whose effective window
 * covers a date-of-service range.
 */
using System;
using GalraNo.Contract.ServiceItem;
using System.ServiceModel;

namespace GalraNo.DataAccess.ServiceItem
{
    [ServiceContract(Namespace="http://www.vendor.example")]
    public interface IServiceItemDataAccess
    {
        [OperationContract]
        Sim GetSim(string serviceItemId, Guid libraryId, 
                   DateTime beginDateOfService, DateTime endDateOfService);
    }
}
