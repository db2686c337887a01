using System;
using System.Collections.Generic;
using System.Linq;
using Contracts = GalraNo.Contract.Appointments;
using System.ServiceModel;

namespace GalraNo.DataAccess.Appointments
{
    /// <summary>
    /// ResourcesDataAccess serves Get from the cache, and its write operations always throw.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IResourcesDataAccess
    {
        /// <summary>
        /// Get all of the resources from the underlying data store
        /// </summary>
        /// <returns>A list of all of the resources</returns>
        [OperationContract]
        IEnumerable<Contracts.Resource> Get(bool includeDeleted);

        /// <summary>
        /// Add a resource to the data store
        /// </summary>
        [OperationContract]
        void Add(Contracts.Resource resource);

        /// <summary>
        /// Update a resource in the data store
        /// </summary>
        [OperationContract]
        void Update(Contracts.Resource resource);

        /// <summary>
        /// Delete a resource from the data store (only soft delete due to audit trail)
        /// </summary>
        [OperationContract]
        void Delete(Guid resourceId);

        /// <summary>
        /// Remove a resource from the data store physically
        /// </summary>
        [OperationContract]
        void Destroy(Guid resourceId);
    }
}
