/*
 * Looks up Sim exception data. GetSimException returns the override detail of one exception for a
 * service item, and four id finders search provider_practice_payers for the exception id that
 * applies to a practice and provider over a date range. The finders share one base query and
 * differ only in how payer and location are matched: either by exact id or by the
 * default_payer_ind and default_location_ind flags. Each method builds its own DatabaseClient,
 * reads at most one row, returns null or Guid.Empty when nothing matches, and rethrows failures
 * unchanged.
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
    public class SimExceptionDataAccess : InProcServiceBase, ISimExceptionDataAccess
    {
        /// <summary>
        /// Shared WHERE core for the four id finders. The row must belong to the practice and
        /// provider, and its eff_date to exp_date window must contain both the first and the last
        /// service day. Each date is bound twice under distinct names, one per placeholder. The
        /// text ends in a space so the appended AND clause joins cleanly. For example, a window of
        /// day 1 to day 30 passes for service days 3 to 9 but fails for 3 to 40, because exp_date
        /// &gt;= day 40 is false.
        /// </summary>
        private const string baseSimExceptionSql = "SELECT sim_exception_id, contract_exception_id " +
                                                    "FROM provider_practice_payers " +
                                                    "WHERE practice_id = @practiceId AND " +
                                                    "      provider_id = @providerId AND " +
                                                    "      eff_date <= @BeginDateOfService1 AND " +
                                                    "      exp_date >= @BeginDateOfService2 AND " +
                                                    "      eff_date <= @EndDateOfService1 AND " +
                                                    "      exp_date >= @EndDateOfService2 ";

        /// <summary>
        /// Joins the exception detail to the Sim master row and to the exception header on library
        /// and exception ids. A detail row is returned only if its exception is not flagged deleted
        /// and its matching service item is effective over the whole service range.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public SimException GetSimException(Guid exceptionId, Guid simLibraryId, string serviceItemId,
                                            DateTime beginDateOfService, DateTime endDateOfService)
        {
            try
            {
                // Stays null when the join finds no row, so a missing override comes back as null.
                SimException simException = null;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    string sql = "SELECT sie.amt, sie.place_of_service, sie.sim_exception_id, sie.fac_amt, sie.modifier_1, sie.modifier_2 " +
                                 "FROM sim_exception_detail sie, service_item_mstr sim, sim_exception e " +
                                 "WHERE sie.sim_exception_id = @exceptionId AND " +
                                 "      sie.service_item_lib_id = @simLibraryId AND " +
                                 "      sie.service_item_lib_id = sim.service_item_lib_id AND " +
                                 "      sie.sim_exception_detail_id = sim.sim_exception_detail_id AND " +
                                 "      sie.service_item_lib_id = e.service_item_lib_id AND " +
                                 "      sie.sim_exception_id = e.sim_exception_id AND " +
                                 "      sim.service_item_id = @serviceItemId AND " +
                                 "      (sim.eff_date <= @beginDateOfService AND sim.exp_date >= @endDateOfService) AND " +
                                 "      e.delete_ind <> 'Y'";
                    // Five parameters match the five placeholders; @exceptionId and @simLibraryId
                    // also steer the joins through the sie columns they filter.
                    using (SmartDataReader sdr = new SmartDataReader(sql, client,
                                                                new SmartParam("@exceptionId", exceptionId),
                                                                new SmartParam("@simLibraryId", simLibraryId),
                                                                new SmartParam("@serviceItemId", serviceItemId),
                                                                new SmartParam("@beginDateOfService", beginDateOfService),
                                                                new SmartParam("@endDateOfService", endDateOfService)))
                    {
                        if (sdr.Read())
                        {
                            simException = new SimException();
                            // ExceptionId is taken from the argument, which the WHERE clause
                            // already equates. The amounts are read as strings to match the
                            // text-typed properties of SimException.
                            simException.ExceptionId = exceptionId;
                            simException.NonFacilityPrice = sdr["amt"].GetString();
                            simException.FacilityPrice = sdr["fac_amt"].GetString();
                            simException.PlaceOfService = sdr["place_of_service"].GetString();
                            simException.ModifierId1 = sdr["modifier_1"].GetString();
                            simException.ModifierId2 = sdr["modifier_2"].GetString();
                        }
                    }
                }

                return simException;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Finder with the tightest match: payer and location must both equal the given ids. It
        /// returns Guid.Empty when no row qualifies.
        /// </summary>
        public Guid GetSimExceptionId(string practiceId, Guid providerId, Guid locationId, Guid payerId, DateTime beginDateOfService, DateTime endDateOfService)
        {
            try
            {
                // Guid.Empty is the not-found result for this finder and the three below it.
                Guid simExceptionId = Guid.Empty;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver,
                                                                  Settings.MainDbConnectionString))
                {
                    // Appended after the base query's trailing space, giving '... exp_date >=
                    // @EndDateOfService2 AND payer_id = @payerId AND location_id = @locationId '.
                    string sql = baseSimExceptionSql +
                        "AND payer_id = @payerId AND location_id = @locationId ";

                    // The parameter names must stay in step with the placeholders in
                    // baseSimExceptionSql and in the appended clause.
                    using (SmartDataReader sdr = new SmartDataReader(sql, client, new SmartParam("@practiceId", practiceId),
                                                  new SmartParam("@providerId", providerId),
                                                  new SmartParam("@payerId", payerId),
                                                  new SmartParam("@locationId", locationId),
                                                  new SmartParam("@BeginDateOfService1", beginDateOfService),
                                                  new SmartParam("@BeginDateOfService2", beginDateOfService),
                                                  new SmartParam("@EndDateOfService1", endDateOfService),
                                                  new SmartParam("@EndDateOfService2", endDateOfService)))
                    {
                        if (sdr.Read())
                        {
                            // Only the first matching row is used; sim_exception_id is parsed from
                            // the reader's text into a Guid.
                            simExceptionId = new Guid(sdr["sim_exception_id"].GetGuid());
                        }
                    }
                }

                return simExceptionId;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like GetSimExceptionId, but the payer is not matched by id: only rows flagged
        /// default_payer_ind = 'Y' qualify, while location must still equal locationId.
        /// </summary>
        public Guid GetDefaultPayerSimExceptionId(string practiceId, Guid providerId, Guid locationId, DateTime beginDateOfService, DateTime endDateOfService)
        {
            try
            {
                Guid simExceptionId = Guid.Empty;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver,
                                                                  Settings.MainDbConnectionString))
                {
                    string sql = baseSimExceptionSql +
                        "AND default_payer_ind = 'Y' AND location_id = @locationId ";

                    // No @payerId is bound here, since the SQL has no payer placeholder; the seven
                    // names are the base query's six plus @locationId.
                    using (SmartDataReader sdr = new SmartDataReader(sql, client, new SmartParam("@practiceId", practiceId),
                                                  new SmartParam("@providerId", providerId),
                                                  new SmartParam("@locationId", locationId),
                                                  new SmartParam("@BeginDateOfService1", beginDateOfService),
                                                  new SmartParam("@BeginDateOfService2", beginDateOfService),
                                                  new SmartParam("@EndDateOfService1", endDateOfService),
                                                  new SmartParam("@EndDateOfService2", endDateOfService)))
                    {
                        if (sdr.Read())
                        {
                            simExceptionId = new Guid(sdr["sim_exception_id"].GetGuid());
                        }
                    }
                }

                return simExceptionId;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirror of the previous finder: payer must equal payerId, while location is matched not
        /// by id but by default_location_ind = 'Y'.
        /// </summary>
        public Guid GetDefaultLocationSimExceptionId(string practiceId, Guid providerId, Guid payerId, DateTime beginDateOfService, DateTime endDateOfService)
        {
            try
            {
                Guid simExceptionId = Guid.Empty;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver,
                                                                  Settings.MainDbConnectionString))
                {
                    string sql = baseSimExceptionSql +
                        "AND payer_id = @payerId AND default_location_ind = 'Y' ";

                    // Seven parameters: the base six plus @payerId, with no @locationId because
                    // the appended clause has no location placeholder.
                    using (SmartDataReader sdr = new SmartDataReader(sql, client, new SmartParam("@practiceId", practiceId),
                                                  new SmartParam("@providerId", providerId),
                                                  new SmartParam("@payerId", payerId),

                                                  new SmartParam("@BeginDateOfService1", beginDateOfService),
                                                  new SmartParam("@BeginDateOfService2", beginDateOfService),
                                                  new SmartParam("@EndDateOfService1", endDateOfService),
                                                  new SmartParam("@EndDateOfService2", endDateOfService)))
                    {
                        if (sdr.Read())
                        {
                            simExceptionId = new Guid(sdr["sim_exception_id"].GetGuid());
                        }
                    }
                }

                return simExceptionId;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loosest finder: neither payer nor location is matched by id. The row must have both
        /// default_payer_ind and default_location_ind set to 'Y', so only the base six parameters
        /// are bound.
        /// </summary>
        public Guid GetDefaultPayerDefaultLocationSimExceptionId(string practiceId, Guid providerId, DateTime beginDateOfService, DateTime endDateOfService)
        {
            try
            {
                Guid simExceptionId = Guid.Empty;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver,
                                                                  Settings.MainDbConnectionString))
                {
                    string sql = baseSimExceptionSql +
                        "AND default_payer_ind = 'Y' AND default_location_ind = 'Y' ";

                    using (SmartDataReader sdr = new SmartDataReader(sql, client, new SmartParam("@practiceId", practiceId),
                                                  new SmartParam("@providerId", providerId),
                                                  new SmartParam("@BeginDateOfService1", beginDateOfService),
                                                  new SmartParam("@BeginDateOfService2", beginDateOfService),
                                                  new SmartParam("@EndDateOfService1", endDateOfService),
                                                  new SmartParam("@EndDateOfService2", endDateOfService)))
                    {
                        // If several default rows qualify, the first one the reader returns wins,
                        // as there is no ORDER BY.
                        if (sdr.Read())
                        {
                            simExceptionId = new Guid(sdr["sim_exception_id"].GetGuid());
                        }
                    }
                }

                return simExceptionId;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
