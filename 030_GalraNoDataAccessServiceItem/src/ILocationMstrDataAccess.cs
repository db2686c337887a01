/*
 * Service contract for reading the place_of_service value recorded for a location id.
 */
using System;
using System.ServiceModel;

namespace GalraNo.DataAccess.ServiceItem
{
    [ServiceContract(Namespace="http://www.vendor.example")]
    public interface ILocationMstrDataAccess
    {
        [OperationContract]
        string GetLocationPos(Guid locationId);
    }
}
