/*
 * Reads and writes patient encounters, converting between patient_encounter rows and
 * PatientEncounter objects. GetHistory and Add share the Columns list, and Read and Parameters
 * mirror each other: Y/N text for booleans and NULL for an unset billable timestamp, in both
 * directions. Add runs through Run so it can join a caller's transaction. Update, Delete, Lock and
 * Unlock go through Change, which always opens its own connection and turns the affected row count
 * into a ClinicalChartResult.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// A patient's encounters in the table patient_encounter: the history, and adding, changing,
    /// deleting, locking and unlocking one.
    /// </summary>
    [InProcServiceBehavior]
    public class EncounterHistoryDataAccess : InProcServiceBase, IEncounterHistoryGet, IEncounterHistoryDataAccess
    {
        /// <summary>
        /// Used both as the SELECT list in GetHistory and as the INSERT column list in Add, whose
        /// VALUES placeholders follow the same order. A column added here needs a placeholder
        /// there, an entry in Parameters and a line in Read.
        /// </summary>
        private const string Columns =
            "enc_id, enc_nbr, enterprise_id, practice_id, person_id, enc_timestamp, enc_timestamp_tz, enc_status, " +
            "billable_ind, billable_timestamp, clinical_ind, optical_ind, locked_ind, case_id, cob1_payer_id, " +
            "facility_location_id, location_id, rendering_provider_id, guar_id, guar_type, remarks, site_id, " +
            "source_product_id, created_by, modified_by";

        /// <summary>
        /// The person's encounters keyed by encounter id: of the session's practice, or of the
        /// whole enterprise when enterpriseChart is true.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Dictionary<Guid, PatientEncounter> GetHistory(Guid personId, bool enterpriseChart)
        {
            // The enterprise is always filtered, the practice only for a practice chart. With
            // enterpriseChart false the clause becomes enterprise_id = @enterpriseId AND person_id
            // = @personId AND practice_id = @practiceId, with three parameters bound from the
            // session and the person id.
            var smartParams = new List<SmartParam>();
            var whereClause = "enterprise_id = @enterpriseId AND person_id = @personId";
            smartParams.Add(new SmartParam("@enterpriseId", Session.EnterpriseId));
            smartParams.Add(new SmartParam("@personId", personId));
            if (!enterpriseChart)
            {
                whereClause += " AND practice_id = @practiceId";
                smartParams.Add(new SmartParam("@practiceId", Session.PracticeId));
            }

            // Keyed by encounter id; Dictionary.Add throws ArgumentException if the query returns
            // the same enc_id twice.
            var encounters = new Dictionary<Guid, PatientEncounter>();
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var table = new SmartDataTable("SELECT " + Columns + " FROM patient_encounter WHERE " + whereClause, dbClient, smartParams.ToArray()))
            {
                foreach (SmartRow row in table)
                {
                    var encounter = Read(row);
                    encounters.Add(encounter.EncounterId, encounter);
                }
            }
            return encounters;
        }

        /// <summary>
        /// Stores a new encounter, numbered next in its practice and stamped now. With
        /// CopyEncounterPayersIndicator and DefaultEncounterInsuranceIndicator set, it takes the
        /// payer of the previous billable encounter. Returns the stored encounter.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientEncounter Add(PatientEncounter encounter, EncounterAddSettings addSettings, Guid smartTransactionId)
        {
            // With a non-empty smartTransactionId, the payer lookup, the number lookup and the
            // insert all share the caller's connection.
            return Run(smartTransactionId, dbClient =>
            {
                // The previous billable encounter's payer is copied only when all of these hold:
                // both settings are on, a previous encounter is named, and the caller left
                // Cob1PayerId empty. A payer already given is kept.
                if (addSettings.CopyEncounterPayersIndicator && addSettings.DefaultEncounterInsuranceIndicator && addSettings.PreviousBillableEncounterId != Guid.Empty && encounter.Cob1PayerId == Guid.Empty)
                {
                    SmartValue payer = dbClient.ExecuteSmartValue("SELECT cob1_payer_id FROM patient_encounter WHERE enc_id = @encId", new SmartParam("@encId", addSettings.PreviousBillableEncounterId));
                    encounter.Cob1PayerId = payer.GetSysGuidSafe();
                }

                // The next number is the highest enc_nbr in the encounter's enterprise and
                // practice plus one, so 41 becomes 42. ISNULL makes the first encounter of a
                // practice number 1. The result is stored as text.
                encounter.EncounterNumber = Convert.ToString(dbClient.ExecuteScalar(
                    "SELECT ISNULL(MAX(enc_nbr), 0) + 1 FROM patient_encounter WHERE enterprise_id = @enterpriseId AND practice_id = @practiceId",
                    new SmartParam("@enterpriseId", encounter.EnterpriseId), new SmartParam("@practiceId", encounter.PracticeId)));
                // One timestamp is taken so that the defaulted encounter and billable times and
                // the create and modify timestamps all match.
                DateTime now = DateTime.Now;
                // DateTime.MinValue stands for not set, and only then is the time filled in. The
                // billable time is filled in only for a billable encounter.
                if (encounter.EncounterTimestamp == DateTime.MinValue)
                    encounter.EncounterTimestamp = now;
                if (encounter.BillableIndicator && encounter.BillableTimestamp == DateTime.MinValue)
                    encounter.BillableTimestamp = now;

                // @now appears twice, binding the one value to both create_timestamp and
                // modify_timestamp. EncounterId comes from the caller and is not generated here.
                dbClient.ExecuteNonQuery(
                    "INSERT INTO patient_encounter (" + Columns + ", create_timestamp, modify_timestamp) VALUES (" +
                    "@encId, @encNbr, @enterpriseId, @practiceId, @personId, @encTimestamp, @encTimestampTz, @encStatus, " +
                    "@billableInd, @billableTimestamp, @clinicalInd, @opticalInd, @lockedInd, @caseId, @cob1PayerId, " +
                    "@facilityLocationId, @locationId, @renderingProviderId, @guarId, @guarType, @remarks, @siteId, " +
                    "@sourceProductId, @createdBy, @modifiedBy, @now, @now)",
                    Parameters(encounter, now));
                // The same object is returned, now carrying its number, any copied payer and the
                // defaulted timestamps.
                return encounter;
            });
        }

        /// <summary>
        /// Deletes the person's encounter.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Delete(Guid personId, Guid encounterId)
        {
            // Because of the person_id condition, an encounter id belonging to another person
            // deletes nothing and reports Encounter not found.
            return Change("DELETE FROM patient_encounter WHERE enc_id = @encId AND person_id = @personId",
                new SmartParam("@encId", encounterId), new SmartParam("@personId", personId));
        }

        /// <summary>
        /// Writes the encounter's values over its stored row.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Update(PatientEncounter encounter)
        {
            // Only enc_id picks the row. enc_nbr, enterprise, practice, person, site, source
            // product, created_by and create_timestamp are not in the SET list, so Update leaves
            // them as stored, while modify_timestamp is set to now.
            return Change(
                "UPDATE patient_encounter SET enc_timestamp = @encTimestamp, enc_timestamp_tz = @encTimestampTz, enc_status = @encStatus, " +
                "billable_ind = @billableInd, billable_timestamp = @billableTimestamp, clinical_ind = @clinicalInd, optical_ind = @opticalInd, " +
                "locked_ind = @lockedInd, case_id = @caseId, cob1_payer_id = @cob1PayerId, facility_location_id = @facilityLocationId, " +
                "location_id = @locationId, rendering_provider_id = @renderingProviderId, guar_id = @guarId, guar_type = @guarType, " +
                "remarks = @remarks, modified_by = @modifiedBy, modify_timestamp = @now WHERE enc_id = @encId",
                Parameters(encounter, DateTime.Now));
        }

        /// <summary>
        /// Locks the person's encounter.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Lock(Guid encounterId, Guid personId)
        {
            // Lock and Unlock write the same Y and N that YesNo produces and Read recognises.
            return Change("UPDATE patient_encounter SET locked_ind = 'Y' WHERE enc_id = @encId AND person_id = @personId",
                new SmartParam("@encId", encounterId), new SmartParam("@personId", personId));
        }

        /// <summary>
        /// Unlocks the person's encounter.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ClinicalChartResult Unlock(Guid encounterId, Guid personId)
        {
            return Change("UPDATE patient_encounter SET locked_ind = 'N' WHERE enc_id = @encId AND person_id = @personId",
                new SmartParam("@encId", encounterId), new SmartParam("@personId", personId));
        }

        /// <summary>
        /// Nothing in the code names the table of patient groups, so there are none to read.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public List<Guid> GetGroupsPersonIds(Guid groupId)
        {
            // Every call throws, whatever the group id.
            throw new NotSupportedException("Patient groups are not stored.");
        }

        /// <summary>
        /// The transaction's client is not disposed here; only the client this method opens itself
        /// is disposed. The result of work is returned either way.
        /// </summary>
        private static T Run<T>(Guid smartTransactionId, Func<DatabaseClient, T> work)
        {
            // Inside the caller's transaction its connection is used; otherwise a connection of
            // its own.
            if (smartTransactionId != Guid.Empty)
                return work(SmartTransactionManager.GetDatabaseClient(smartTransactionId));
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                return work(dbClient);
        }

        private static ClinicalChartResult Change(string sql, params SmartParam[] parameters)
        {
            // Change always passes Guid.Empty, so these writes use a fresh connection and run
            // outside any caller transaction.
            int rows = Run(Guid.Empty, dbClient => dbClient.ExecuteNonQuery(sql, parameters));
            // Succeeded means at least one row changed. Errors is never null and stays empty on
            // success, so callers can read it without a null check.
            var result = new ClinicalChartResult { Succeeded = rows > 0, Errors = new List<string>() };
            if (rows == 0)
                result.Errors.Add("Encounter not found.");
            return result;
        }

        /// <summary>
        /// Parameter names must match the placeholders in Add and Update. An unset
        /// BillableTimestamp is sent as DBNull, which Read turns back into DateTime.MinValue;
        /// EncounterTimestamp is passed unchanged.
        /// </summary>
        private static SmartParam[] Parameters(PatientEncounter e, DateTime now)
        {
            return new[]
            {
                new SmartParam("@encId", e.EncounterId),
                new SmartParam("@encNbr", e.EncounterNumber),
                new SmartParam("@enterpriseId", e.EnterpriseId),
                new SmartParam("@practiceId", e.PracticeId),
                new SmartParam("@personId", e.PersonId),
                new SmartParam("@encTimestamp", e.EncounterTimestamp),
                new SmartParam("@encTimestampTz", e.EncounterTimestampTimeZone),
                new SmartParam("@encStatus", e.EncounterStatus),
                new SmartParam("@billableInd", YesNo(e.BillableIndicator)),
                new SmartParam("@billableTimestamp", e.BillableTimestamp == DateTime.MinValue ? (object)DBNull.Value : e.BillableTimestamp),
                new SmartParam("@clinicalInd", YesNo(e.ClinicalIndicator)),
                new SmartParam("@opticalInd", YesNo(e.OpticalIndicator)),
                new SmartParam("@lockedInd", YesNo(e.LockedIndicator)),
                new SmartParam("@caseId", e.CaseId),
                new SmartParam("@cob1PayerId", e.Cob1PayerId),
                new SmartParam("@facilityLocationId", e.FacilityLocationId),
                new SmartParam("@locationId", e.LocationId),
                new SmartParam("@renderingProviderId", e.RenderingProviderId),
                new SmartParam("@guarId", e.GuarId),
                new SmartParam("@guarType", e.GuarType),
                new SmartParam("@remarks", e.Remarks),
                new SmartParam("@siteId", e.SiteId),
                new SmartParam("@sourceProductId", e.SourceProductId),
                new SmartParam("@createdBy", e.CreatedBy),
                new SmartParam("@modifiedBy", e.ModifiedBy),
                new SmartParam("@now", now)
            };
        }

        /// <summary>
        /// Read treats only the exact text Y as true, so NULL or any other stored value reads back
        /// as false.
        /// </summary>
        private static string YesNo(bool value)
        {
            return value ? "Y" : "N";
        }

        /// <summary>
        /// Null encounter and billable timestamps become DateTime.MinValue, the same not-set value
        /// that Add and Parameters test for.
        /// </summary>
        private static PatientEncounter Read(SmartRow row)
        {
            return new PatientEncounter
            {
                EncounterId = row["enc_id"].GetSysGuid(),
                EncounterNumber = row["enc_nbr"].GetString(),
                EnterpriseId = row["enterprise_id"].GetString(),
                PracticeId = row["practice_id"].GetString(),
                PersonId = row["person_id"].GetSysGuid(),
                EncounterTimestamp = row["enc_timestamp"].IsNull ? DateTime.MinValue : row["enc_timestamp"].GetDateTime(),
                EncounterTimestampTimeZone = row["enc_timestamp_tz"].GetInt32Safe(),
                EncounterStatus = row["enc_status"].GetString(),
                BillableIndicator = row["billable_ind"].GetString() == "Y",
                BillableTimestamp = row["billable_timestamp"].IsNull ? DateTime.MinValue : row["billable_timestamp"].GetDateTime(),
                ClinicalIndicator = row["clinical_ind"].GetString() == "Y",
                OpticalIndicator = row["optical_ind"].GetString() == "Y",
                LockedIndicator = row["locked_ind"].GetString() == "Y",
                CaseId = row["case_id"].GetString(),
                Cob1PayerId = row["cob1_payer_id"].GetSysGuidSafe(),
                FacilityLocationId = row["facility_location_id"].GetSysGuidSafe(),
                LocationId = row["location_id"].GetSysGuidSafe(),
                RenderingProviderId = row["rendering_provider_id"].GetSysGuidSafe(),
                GuarId = row["guar_id"].GetSysGuidSafe(),
                GuarType = row["guar_type"].GetString(),
                Remarks = row["remarks"].GetString(),
                SiteId = row["site_id"].GetString(),
                SourceProductId = row["source_product_id"].GetString(),
                CreatedBy = row["created_by"].GetInt32Safe(),
                ModifiedBy = row["modified_by"].GetInt32Safe()
            };
        }
    }
}
