/*
 * Loads the service categories assigned to one provider and returns them with a leading "All"
 * entry for choosing no category.
 */
namespace GalraNo.DataAccess.ServiceCategoryMaster
{
    using GalraNo.Contract.ProcedureMaster;
    using GalraNo.Core;
    using GalraNo.Data;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Data.Entity;
    using GalraNo.iFX.Server.Core;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.ServiceModel;

    [InProcServiceBehavior]
    public class ServiceCategoryMasterDataAccess : InProcServiceBase, IServiceCategoryMasterDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ServiceCategoryMaster> Get(Guid providerId)
        {
            IEnumerable<ServiceCategoryMaster> entityHelper = null;

            // Links provider to category through provider_svc_category_mstr and skips deleted
            // providers and categories; an unknown provider id yields no rows.
            var sqlExpression = @"SELECT scm.svc_category_id, scm.description
FROM provider_mstr pm, provider_svc_category_mstr pscm, svc_category_mstr scm
WHERE pm.provider_id = pscm.provider_id
AND pscm.svc_category_id = scm.svc_category_id
AND pm.provider_id = @providerId
AND pm.delete_ind <> 'Y'
AND scm.delete_ind <> 'Y' ";
            var parameters = new List<SmartParam>();
            parameters.Add(new SmartParam("@providerId", providerId, ParameterDirection.Input));

            using (var databaseClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var dataTable = new SmartDataTable(sqlExpression.ToString(), databaseClient, parameters.ToArray()))
                {
                    entityHelper = new EntityHelper<ServiceCategoryMaster>(dataTable);
                }
            }

            // Copies the mapped entities into a list so the extra entry can be inserted.
            var serviceCategoryMasters = new List<ServiceCategoryMaster>(entityHelper);

            // The All entry sets only Description and leaves its other properties at their
            // defaults. It is placed first, so even an empty result returns this one entry.
            var all = new ServiceCategoryMaster();
            all.Description = "All";
            serviceCategoryMasters.Insert(0, all);

            return serviceCategoryMasters;
        }
    }
}
