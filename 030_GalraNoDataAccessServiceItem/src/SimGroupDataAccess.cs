/*
 * Reads Sim group membership. One method checks whether any location/payer rule rows exist for a
 * group, one lists a group's members filtered by those rules for a payer and location, and one
 * lists all members regardless of rules. The service item id passed in is matched against
 * service_item_group_name, so a group is addressed by that name within a library. Each call uses
 * its own DatabaseClient and rethrows failures unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using GalraNo.Contract.ServiceItem;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ServiceItem
{
    [InProcServiceBehavior]
    public class SimGroupDataAccess : InProcServiceBase, ISimGroupDataAccess
    {
        /// <summary>
        /// Returns false both when the group has no rule rows and when the group name is unknown,
        /// since the query only looks at sim_group_location_payer.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool SimGroupLocationPayerExists(Guid simLibraryId, string serviceItemId)
        {
            try
            {
                // Defaults to false, so an empty result reads as no rules.
                bool exists = false;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    // SELECT 1 only tests existence: one row is enough to set the result, and no
                    // columns are read.
                    string sql = "SELECT 1 " +
                                 "FROM sim_group_location_payer " +
                                 "WHERE service_item_lib_id = @simLibraryId AND " +
                                 "      service_item_group_name = @serviceItemId ";

                    using (SmartDataReader sdr = new SmartDataReader(sql, client, new SmartParam("@simLibraryId", simLibraryId), 
                                                                                  new SmartParam("@serviceItemId", serviceItemId)))
                    {
                        if(sdr.Read())
                        {
                            exists = true;
                        }
                    }
                }

                return exists;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SimGroupMember> GetSimGroupLocationPayer(Guid simLibraryId, string serviceItemId, Guid payerId, Guid locationId)
        {
            try
            {
                // Returned empty, never null, when no member qualifies.
                List<SimGroupMember> simGroupMembers = new List<SimGroupMember>();

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    List<SmartParam> parms = new List<SmartParam>();
                    // The join keeps members whose group has a rule row in
                    // sim_group_location_payer under the same library and group name; the payer
                    // and location filters are appended below. A member is returned once per
                    // qualifying rule row.
                    string sql = "SELECT sgm.service_item_id, sgm.quantity, sgm.service_item_group_name " +
                                 "FROM sim_group_members sgm, sim_group_location_payer sglp " +
                                 "WHERE sgm.service_item_lib_id = sglp.service_item_lib_id AND " +
                                 "      sgm.service_item_lib_id = @simLibraryId AND " +
                                 "      sgm.service_item_group_name = sglp.service_item_group_name AND " +
                                 "      sgm.service_item_group_name = @serviceItemId ";

                    parms.Add(new SmartParam("@simLibraryId", simLibraryId, ParameterDirection.Input));
                    parms.Add(new SmartParam("@serviceItemId", serviceItemId, ParameterDirection.Input));

                    // Guid.Empty means no payer was given, so only rules covering all payers pass.
                    // Otherwise a rule passes if it covers all payers or names this payer.
                    // @payerId is added only in that branch, which keeps parameters and
                    // placeholders in step.
                    if (payerId == Guid.Empty)
                        sql += "AND sglp.all_payer_ind = 'Y' ";
                    else
                    {
                        sql += "AND (sglp.all_payer_ind = 'Y' or sglp.payer_id = @payerId) ";
                        parms.Add(new SmartParam("@payerId", payerId, ParameterDirection.Input));
                    }

                    // The same choice applies to location. For example, an empty payerId with a
                    // set locationId gives '... AND sglp.all_payer_ind = 'Y' AND (sglp.all_loc_ind
                    // = 'Y' or sglp.location_id = @locationId) Order by seq_nbr ' with three
                    // parameters: library, group name and location.
                    if (locationId == Guid.Empty)
                        sql += "AND sglp.all_loc_ind = 'Y' ";
                    else
                    {
                        sql += "AND (sglp.all_loc_ind = 'Y' or sglp.location_id = @locationId) ";
                        parms.Add(new SmartParam("@locationId", locationId, ParameterDirection.Input));
                    }

                    // Members come back in seq_nbr order, which becomes the order of the returned
                    // list.
                    sql += "Order by seq_nbr ";

                    using (SmartDataReader sdr = new SmartDataReader(sql, client, parms.ToArray()))
                    {
                        while (sdr.Read())
                        {
                            SimGroupMember simGroupMember = new SimGroupMember()
                            {
                                ServiceItemId = sdr["service_item_id"].GetString(),
                                Quantity = sdr["quantity"].GetInt32(),
                                ServiceItemGroupName = sdr["service_item_group_name"].GetString()
                            };

                            simGroupMembers.Add(simGroupMember);
                        }
                    }
                }

                return simGroupMembers;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists every member of the group in the library with no rule filtering and no ORDER BY,
        /// so list order follows whatever the database returns.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SimGroupMember> GetSimGroupMembers(Guid simLibraryId, string serviceItemId)
        {
            try
            {
                List<SimGroupMember> simGroupMembers = new List<SimGroupMember>();

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    string sql = "SELECT service_item_id, quantity, service_item_group_name " +
                                 "FROM sim_group_members " +
                                 "WHERE service_item_lib_id = @simLibraryId AND " +
                                 "      service_item_group_name = @serviceItemId ";

                    using (SmartDataReader sdr = new SmartDataReader(sql, client, new SmartParam("@simLibraryId", simLibraryId), 
                                                                                  new SmartParam("@serviceItemId", serviceItemId)))
                    {
                        while(sdr.Read())
                        {
                            SimGroupMember simGroupMember = new SimGroupMember()
                            {
                                ServiceItemId = sdr["service_item_id"].GetString(),
                                Quantity = sdr["quantity"].GetInt32(),
                                ServiceItemGroupName = sdr["service_item_group_name"].GetString()
                            };

                            simGroupMembers.Add(simGroupMember);
                        }
                    }
                }

                return simGroupMembers;
            }
            catch (Exception ex)
            {
                throw;
            }
        }    
    }
}
