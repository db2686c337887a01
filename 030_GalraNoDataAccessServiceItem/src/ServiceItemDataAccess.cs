/*
 * Fetches a service item's row from service_item_mstr and maps its description, prices, CPT4 code,
 * default quantity and modifiers into a Sim. The lookup is limited to one library and to rows
 * whose effective window spans the whole date-of-service range. It returns null when nothing
 * matches and rethrows failures unchanged.
 */
using System;
using GalraNo.Contract.ServiceItem;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;
using System.ServiceModel;

namespace GalraNo.DataAccess.ServiceItem
{
    [InProcServiceBehavior]
    public class ServiceItemDataAccess : InProcServiceBase, IServiceItemDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public Sim GetSim(string serviceItemId, Guid libraryId, 
                          DateTime beginDateOfService, DateTime endDateOfService)
        {
            try
            {
                Sim sim = null;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    // eff_date must be on or before the first service day and exp_date on or after
                    // the last. For example, a row effective from day 1 to day 30 matches service
                    // days 5 to 10 but not 5 to 35. With no ORDER BY, if several rows match, only
                    // the first one the reader returns is used.
                    string sql = "SELECT description, place_of_service, cpt4_code_id, current_price, " +
                                 "       current_price_facility, def_quantity, modifier_1, modifier_2 " +
                                 "FROM service_item_mstr " +
                                 "WHERE service_item_id = @serviceItemId AND " +
                                 "      service_item_lib_id = @libraryId AND " +
                                 "      (eff_date <= @beginDateOfService AND exp_date >= @endDateOfService) ";
                    using (SmartDataReader sdr = new SmartDataReader(sql, client,
                                                                new SmartParam("@serviceItemId", serviceItemId),
                                                                new SmartParam("@libraryId", libraryId),
                                                                new SmartParam("@beginDateOfService", beginDateOfService),
                                                                new SmartParam("@endDateOfService", endDateOfService)))
                    {
                        if (sdr.Read())
                        {
                            sim = new Sim();
                            // The library and item ids are copied from the arguments rather than
                            // read back, since the WHERE clause already equates them.
                            sim.SimLibraryId = libraryId;
                            sim.ServiceItemId = serviceItemId;
                            sim.Description = sdr["description"].GetString();
                            // current_price_facility feeds FacilityPrice and current_price feeds
                            // NonFacilityPrice; the numeric columns go through the Safe readers.
                            sim.FacilityPrice = sdr["current_price_facility"].GetDecimalSafe();
                            sim.NonFacilityPrice = sdr["current_price"].GetDecimalSafe();
                            sim.PlaceOfService = sdr["place_of_service"].GetString();
                            sim.CPT4Code = sdr["cpt4_code_id"].GetString();

                            sim.DefQuantity = sdr["def_quantity"].GetInt32Safe();
                            sim.ModifierId1 = sdr["modifier_1"].GetString();
                            sim.ModifierId2 = sdr["modifier_2"].GetString();
                        }
                    }
                }

                return sim;
            }
            catch(Exception ex)
            {
                throw;
            }
        }
    }
}
