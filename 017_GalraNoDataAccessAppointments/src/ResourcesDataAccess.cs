using System;
using System.Collections.Generic;
using System.Linq;
using Contracts = GalraNo.Contract.Appointments;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Data;
using System.ServiceModel;

namespace GalraNo.DataAccess.Appointments
{
    [InProcServiceBehavior()]
    public class ResourcesDataAccess : InProcServiceBase, IResourcesDataAccess
    {
        /// <summary>
        /// Get all of the resources for the current practice from the cached lists
        /// </summary>
        /// <returns>A list of all of the resources</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Contracts.Resource> Get(bool includeDeleted)
        {
            // Served from the in-memory list cache rather than the database, so results reflect
            // the cache's contents at call time.
            var resources = ListCache.Lists.Resources.Where(res => res.PracticeId == Session.PracticeId);
            if (!includeDeleted)
                resources = resources.Where(res => !res.DeleteInd);

            //Return new objects
            return resources.Select(res => new Contracts.Resource
            {
                ResourceId = res.ResourceId,
                Description = res.Description,
                ResourceType = ResourcesDAConverter.ToResource(res.ResourceType),
                Details = res.Details,
                ProviderId = res.ProviderId,
                UserId = res.UserId,
                DailyTemplateInd = res.DailyTemplateInd,
                DeleteInd = res.DeleteInd,
                AvailHolidayInd = res.AvailHolidayInd,
                Interval = res.Interval
            }).ToList();
        }

        /// <summary>
        /// Add a resource to the data store
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Add(Contracts.Resource resource)
        {
            // All write operations always throw, so resources can only be read through this class.
            throw new NotImplementedException("");
        }

        /// <summary>
        /// Update a resource in the data store
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Update(Contracts.Resource resource)
        {
            throw new NotImplementedException("");
        }

        /// <summary>
        /// Delete a resource from the data store (should only be soft deleted due to an audit trail being maintained)
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Delete(Guid resourceId)
        {
            throw new NotImplementedException("");
        }

        /// <summary>
        /// Remove a resource from the data store physically (hard delete)
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Destroy(Guid resourceId)
        {
            throw new NotImplementedException("");
        }
    }
}
