/*
 * Service contract for looking up a place-of-service code's attribute1 value in code_tables.
 */
using System.ServiceModel;

namespace GalraNo.DataAccess.ServiceItem
{
    [ServiceContract(Namespace="http://www.vendor.example")]
    public interface ICodeTablesDataAccess
    {
        [OperationContract]
        string GetPosFacilityInd(string placeOfService);
    }
}
