/*
 * Reads one patient_encounter row by its id and copies its four ids and billable timestamp into an
 * Encounter. It returns null when no row exists and rethrows any failure unchanged.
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
    public class EncounterDataAccess : InProcServiceBase, IEncounterDataAccess
    {
        public Encounter GetEncounter(Guid encounterId)
        {
            try
            {
                // Left null unless a row is read, so a missing encounter comes back as null rather
                // than as an empty object.
                Encounter encounter = null;

                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    string sql = "SELECT cob1_payer_id, location_id, rendering_provider_id, facility_location_id, billable_timestamp " +
                                 "FROM patient_encounter " +
                                 "WHERE enc_id = @encounterId ";
                    using (SmartDataReader sdr = new SmartDataReader(sql, client, new SmartParam("@encounterId", encounterId)))
                    {
                        if (sdr.Read())
                        {
                            encounter = new Encounter();
                            // GetGuid yields text here, which is parsed into a Guid. When that
                            // text is null, the text of Guid.Empty is parsed instead, so a missing
                            // id becomes Guid.Empty. Each line reads its column twice.
                            encounter.COB1PayerId = new Guid(sdr["cob1_payer_id"].GetGuid() != null ? sdr["cob1_payer_id"].GetGuid() : Guid.Empty.ToString());
                            encounter.RenderingId = new Guid(sdr["rendering_provider_id"].GetGuid() != null ? sdr["rendering_provider_id"].GetGuid() : Guid.Empty.ToString());
                            encounter.LocationId = new Guid(sdr["location_id"].GetGuid() != null ? sdr["location_id"].GetGuid() : Guid.Empty.ToString());
                            encounter.FacilityLocationId = new Guid(sdr["facility_location_id"].GetGuid() != null ? sdr["facility_location_id"].GetGuid() : Guid.Empty.ToString());
                            encounter.BillableTimestamp = sdr["billable_timestamp"].GetDateTime();
                        }
                    }
                }

                return encounter;
            }
            catch(Exception ex)
            {
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }   
        }
    }
}
