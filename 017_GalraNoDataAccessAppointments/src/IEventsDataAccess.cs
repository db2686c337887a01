using System;
using System.Collections.Generic;
using System.Linq;
using Contracts = GalraNo.Contract.Appointments;
using System.ServiceModel;

namespace GalraNo.DataAccess.Appointments
{
    /// <summary>
    /// Only Get is served by EventsDataAccess; the write operations always throw there.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IEventsDataAccess
    {
        /// <summary>
        /// Get all of the events from the underlying data store
        /// </summary>
        /// <returns>A list of all of the events</returns>
        [OperationContract]
        IEnumerable<Contracts.Event> Get(bool includeDeleted);

        /// <summary>
        /// Add an event to the data store
        /// </summary>
        [OperationContract]
        void Add(Contracts.Event evnt);

        /// <summary>
        /// Update an event in the data store
        /// </summary>
        [OperationContract]
        void Update(Contracts.Event evnt);

        /// <summary>
        /// Delete an event from the data store (only soft delete due to audit trail)
        /// </summary>
        [OperationContract]
        void Delete(Guid eventId);

        /// <summary>
        /// Remove an event from the data store physically
        /// </summary>
        [OperationContract]
        void Destroy(Guid eventId);
    }
}
