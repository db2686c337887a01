/*
 * Service contract for fetching one Encounter by id; the operation returns null when no encounter
 * matches.
 */
using System;
using System.ServiceModel;

namespace GalraNo.DataAccess.ServiceItem
{
    [ServiceContract(Namespace="http://www.vendor.example")]
    public interface IEncounterDataAccess
    {
        [OperationContract]
        Encounter GetEncounter(Guid encounterId);
    }
}
