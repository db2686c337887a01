/*
 * Reads the place_of_service column of the location_mstr row with the given id. It returns an
 * empty string when no row matches and rethrows failures unchanged.
 */
using System;
using System.ServiceModel;
using GalraNo.Contract.ServiceItem;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ServiceItem
{
    [InProcServiceBehavior]
    public class LocationMstrDataAccess : InProcServiceBase, ILocationMstrDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public string GetLocationPos(Guid locationId)
        {
            try
            {
                // Default result for an unknown location, so callers see an empty string, not
                // null, in that case.
                string pos = string.Empty;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    // Each fragment ends in a space so the concatenated clauses stay separate
                    // words in the final SQL.
                    string sql = "SELECT place_of_service " +
                                 "FROM location_mstr " +
                                 "WHERE location_id = @locationId ";
                    // Only the first row is read.
                    using (SmartDataReader sdr = new SmartDataReader(sql, client, new SmartParam("@locationId", locationId)))
                    {
                        if(sdr.Read())
                        {
                            pos = sdr["place_of_service"].GetString();
                        }
                    }
                }

                return pos;
            }
            catch(Exception ex)
            {
                throw;
            }
        }
    }
}
