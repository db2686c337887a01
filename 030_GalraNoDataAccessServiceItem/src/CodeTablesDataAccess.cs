/*
 * Looks up the attribute1 value of the place_serv row in code_tables for a given place-of-service
 * code. It builds a DatabaseClient for each call, reads through a parameterised SmartDataReader,
 * and rethrows any failure unchanged.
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
    public class CodeTablesDataAccess : InProcServiceBase, ICodeTablesDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public string GetPosFacilityInd(string placeOfService)
        {
            try
            {
                // Returned as is when no row matches, so an unknown code yields an empty string
                // rather than null.
                string attribute = string.Empty;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    string sql = "SELECT attribute1 " +
                                 "FROM code_tables " +
                                 "WHERE code_type = 'place_serv' AND " +
                                 "      code = @placeOfService ";
                    // The code is bound as a parameter rather than spliced into the SQL text; if
                    // several rows share the code, only the first row read is used.
                    using (SmartDataReader sdr = new SmartDataReader(sql, client, new SmartParam("@placeOfService", placeOfService)))
                    {
                        if (sdr.Read())
                        {
                            attribute = sdr["attribute1"].GetString();
                        }
                    }
                }

                return attribute;
            }
            catch(Exception ex)
            {
                throw;
            }
        }
    }
}
