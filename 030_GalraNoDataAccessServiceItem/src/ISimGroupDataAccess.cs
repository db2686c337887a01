using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.iFX.Server;
using GalraNo.Contract.ServiceItem;

namespace GalraNo.DataAccess.ServiceItem
{
    /// <summary>
    /// This shares the namespace used by the sim exception contract, so both contracts resolve
    /// under one name. Each call here is keyed by sim library id plus service item id. The
    /// existence check can answer before a caller fetches the group members.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface ISimGroupDataAccess
    {
        /// <summary>
        /// Returns a boolean indicating of Payer/Location overrides exist for this service item + simulator
        /// </summary>
        [OperationContract]
        bool SimGroupLocationPayerExists(Guid simLibraryId, string serviceItemId);

        /// <summary>
        /// Retrieves a group of Payer/Location values for a specific Payer/Location combination
        /// </summary>
        /// <returns>A collection of the members of basically an "OR group" of exception members</returns>
        [OperationContract]
        IEnumerable<SimGroupMember> GetSimGroupLocationPayer(Guid simLibraryId, string serviceItemId, Guid payerId, Guid locationId);

        /// <summary>
        /// Returns a collection of sim group members for a specific simulator/serviceItem combination
        /// </summary>
        /// <returns>A collection of the members of basically an "OR group" of exception members</returns>
        [OperationContract]
        IEnumerable<SimGroupMember> GetSimGroupMembers(Guid simLibraryId, string serviceItemId);
    }
}
