/*
 * Reads and writes patient diagnosis rows, and lists the status and severity lookup values they
 * refer to. Each public operation that takes a transaction id treats Guid.Empty as "no
 * transaction": the method opens its own DatabaseClient from the main settings and disposes it.
 * Any other value borrows the client held by SmartTransactionManager, so the work joins that
 * transaction. Get and GetByUniqueId each pass a WHERE fragment and its parameters to
 * GetDiagnosis, which builds the shared joined SELECT. Update and Add stamp audit columns from the
 * session user and the database server time, and take the diagnosis code library id from the
 * practice preference cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Persons;
using GalraNo.Contract.VitalSigns;
using GalraNo.Core;
using GalraNo.Core.Logging;
using GalraNo.Data;
using GalraNo.Data.Entity;
using static GalraNo.Data.DBCommand;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// In-process service implementing both the full diagnosis data access contract and the
    /// read-only get contract over one set of SQL statements; the enterprise and practice fields
    /// are its only instance state.
    /// </summary>
    [InProcServiceBehavior]
    public class PatientDiagnosisDataAccess : InProcServiceBase, IPatientDiagnosisDataAccess, IPatientDiagnosisGet
    {
        /// <summary>
        /// Enterprise scope used by Get; set by the two-argument constructor and replaced by
        /// Session.EnterpriseId whenever a session exists, so the constructor value matters only
        /// when Get runs without a session.
        /// </summary>
        private string m_enterpriseId = string.Empty;
        /// <summary>
        /// Practice scope used by Get only when enterpriseChart is false; overwritten from Session
        /// the same way as the enterprise id.
        /// </summary>
        private string m_practiceId = string.Empty;

        /// <summary>
        /// Leaves both scope fields empty, so without a Session, Get filters on empty enterprise
        /// and practice ids.
        /// </summary>
        public PatientDiagnosisDataAccess()
        {
        }

        /// <summary>
        /// Lets a caller with no session fix the enterprise and practice that Get filters on.
        /// </summary>
        public PatientDiagnosisDataAccess(string enterpriseId, string practiceId)
        {
            m_enterpriseId = enterpriseId;
            m_practiceId = practiceId;

        }

        /// <summary>
        /// Returns every diagnosis of one person keyed by UniqueId. With enterpriseChart true only
        /// the enterprise must match, so rows from all of its practices are included; with false
        /// the practice must match as well.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Dictionary<Guid, PatientDiagnosis> Get(Guid personId, bool enterpriseChart, Guid smartTransactionId)
        {
            string enterprisePracticeQry = String.Empty;
            List<SmartParam> ePPParms = new List<SmartParam>();

            // Session values take precedence over constructor values and are written into the
            // fields, so they stay on this instance for later calls.
            if (Session != null)
            {
                m_enterpriseId = Session.EnterpriseId;
                m_practiceId = Session.PracticeId;
            }

            if (enterpriseChart)
            {
                // Enterprise-wide chart: only the enterprise parameter is added, so a row from any
                // practice in the enterprise matches.
                enterprisePracticeQry = "pd.enterprise_id = @enterpriseId";
                ePPParms.Add(new SmartParam("@enterpriseId", m_enterpriseId, System.Data.ParameterDirection.Input));
            }
            else
            {
                // Practice chart: both enterprise and practice ids must match.
                enterprisePracticeQry = "pd.enterprise_id = @enterpriseId AND pd.practice_id = @practiceId";
                ePPParms.Add(new SmartParam("@enterpriseId", m_enterpriseId, System.Data.ParameterDirection.Input));
                ePPParms.Add(new SmartParam("@practiceId", m_practiceId, System.Data.ParameterDirection.Input));
            }
            // The person parameter is added in both branches; its clause is appended to the text
            // below with a leading AND.
            ePPParms.Add(new SmartParam("@personId", personId, System.Data.ParameterDirection.Input));

            IEnumerable<PatientDiagnosis> rows = null;
            // Guid.Empty means no caller transaction, so a private client is opened and disposed
            // when the using block ends.
            if (smartTransactionId == Guid.Empty)
            {
                using (DatabaseClient dbClient = new DatabaseClient(Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    rows = GetDiagnosis(dbClient, enterprisePracticeQry + " AND pd.person_id = @personId ", ePPParms);
                }
            }
            else
            {
                // The borrowed client is not disposed here; its lifetime belongs to the
                // transaction that owns it.
                rows = GetDiagnosis(SmartTransactionManager.GetDatabaseClient(smartTransactionId), enterprisePracticeQry + " AND pd.person_id = @personId ", ePPParms);
            }
            var resultDictionary = new Dictionary<Guid, PatientDiagnosis>();
            foreach (PatientDiagnosis diagnosis in rows)
            {
                // Dictionary.Add throws ArgumentException if two returned rows carry the same
                // UniqueId.
                resultDictionary.Add(diagnosis.UniqueId, diagnosis);
            }

            return resultDictionary;
        }
        #region Diagnosis
        /// <summary>
        /// Looks up one diagnosis by uniq_id alone, with no enterprise, practice or person filter.
        /// SingleOrDefault returns null when no row matches and throws InvalidOperationException if
        /// more than one does. A diagnosis whose ICD-9-CM code finds no master row is not returned,
        /// because of the join in GetDiagnosis.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientDiagnosis GetByUniqueId(Guid patientDiagnosisIds, Guid smartTransactionId)
        {
            List<SmartParam> parms = new List<SmartParam>();
            parms.Add(new SmartParam("@pdId", patientDiagnosisIds));
            // The fragment refers to the pd alias that GetDiagnosis defines; the leading space
            // keeps it apart from the AND it is appended to.
            string whereClause = " pd.uniq_id = @pdId";
            if (smartTransactionId == Guid.Empty)
            {
                using (DatabaseClient dbClient = new DatabaseClient(Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    return GetDiagnosis(dbClient, whereClause, parms).SingleOrDefault();
                }
            }
            else
            {
                return GetDiagnosis(SmartTransactionManager.GetDatabaseClient(smartTransactionId), whereClause, parms).SingleOrDefault();
            }
        }

        /// <summary>
        /// Builds one SELECT over patient_diagnosis with its status and severity descriptions and
        /// its ICD-9-CM code row. It appends the caller's WHERE fragment after an AND and maps the
        /// result to PatientDiagnosis through EntityHelper. The fragment must name columns through
        /// the pd alias and may use only parameters present in the list.
        /// </summary>
        private IEnumerable<PatientDiagnosis> GetDiagnosis(DatabaseClient dbClient, string whereClause, List<SmartParam> parameters)
        {
            string tableHintDirection = "";
            // NOLOCK is SQL Server hint syntax, so it is left empty for any other database type;
            // the same string follows each of the four tables.
            if (dbClient.DBType == DatabaseType.SqlServer)
            {
                tableHintDirection = " WITH (NOLOCK) ";
            }

            // Status and severity use LEFT OUTER JOINs, so a missing master row yields a null
            // description. icd9cm_code_mstr is joined through the WHERE condition instead, so a
            // diagnosis whose icd9cm_code_id has no match is dropped. Rows sort by dx_priority,
            // then create_timestamp.
            string qry = "SELECT pd.enterprise_id, pd.practice_id, pd.person_id, pd.uniq_id, pd.enc_id, pd.provider_id, pd.location_id, " +
                           "pd.status_id, dsm.description AS status_description, pd.severity_id, sm.description AS severity_description, " +
                           "pd.diagnosis_code_id, pd.icd9cm_code_id, icd9cm.description icd9cm_description, pd.description, icd9cm.risk_adjust_code_ind, " +
                           "pd.date_onset_sympt, pd.date_diagnosed, pd.date_resolved, pd.note, pd.dx_priority, pd.encounter_dx_priority, pd.source_product_id, " +
                           "pd.created_by, pd.modified_by, pd.create_timestamp, pd.modify_timestamp, pd.create_timestamp_tz, pd.modify_timestamp_tz, pd.row_timestamp " +
                           "FROM patient_diagnosis pd " + tableHintDirection + 
                           "LEFT OUTER JOIN diagnosis_status_mstr dsm " + tableHintDirection +
                           " ON pd.status_id = dsm.status_id " +
                            "LEFT OUTER JOIN diagnosis_severity_mstr sm " + tableHintDirection +
                           " ON pd.severity_id = sm.severity_id , " +
                           "icd9cm_code_mstr icd9cm " + tableHintDirection +
                           " WHERE pd.icd9cm_code_id = icd9cm.icd9cm_code_id AND " + 
                           whereClause + 
                           " ORDER BY pd.dx_priority, pd.create_timestamp ";
            // The parameter list is passed as an array; EntityHelper wraps the filled table as the
            // returned PatientDiagnosis sequence.
            using (var query = new SmartDataTable(qry, dbClient, parameters.ToArray()))
            {
                return new EntityHelper<PatientDiagnosis>(query);
            }
        }

        /// <summary>
        /// Saves edits to an existing diagnosis, on a private client or inside the given
        /// transaction.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Update(PatientDiagnosis diagnosis, Guid smartTransactionId)
        {
            if (smartTransactionId == Guid.Empty)
            {
                using (DatabaseClient dbClient = new DatabaseClient(Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    Update(dbClient, diagnosis);
                }
            }
            else
            {
                Update(SmartTransactionManager.GetDatabaseClient(smartTransactionId), diagnosis);
            }
        }

        /// <summary>
        /// Rewrites the editable columns of the row matched by UniqueId. Enterprise, practice,
        /// person, encounter, code ids, description, creation stamps, source product and encounter
        /// priority are left as stored. Needs a non-null Session for the user, practice and time
        /// zone.
        /// </summary>
        private void Update(DatabaseClient dbClient, PatientDiagnosis diagnosis)
        {
            // Server time is read through the client's time zone helper and paired with the
            // session time zone; ServerTime goes to modify_timestamp and ReferenceId goes to
            // modify_timestamp_tz.
            ServerDateTime svrNow = new ServerDateTime(dbClient.TimeZoneDbHelper, dbClient.TimeZoneDbHelper.ServerNow, this.Session.TimeZone);

            List<SmartParam> parameters = new List<SmartParam>();

            // SingleOrDefault throws if the cache holds two entries for the session's practice.
            // Its default code library id is written on every update, replacing the library id the
            // row had.
            PracticePreference codeLibPreference = PreferenceCache.Groups.Practice.Where(p => p.PracticeId == Session.PracticeId).SingleOrDefault();
            Guid codeLibId = codeLibPreference.Preference<Guid>(PracticePreferenceKey.DiagnosisDefaultCodeLibId);

            string qry = "UPDATE patient_diagnosis " +
                         "SET ";
            qry += "diagnosis_code_lib_id=@codeLibId, ";
            qry += "date_onset_sympt=@dateOnsetSympt, date_diagnosed=@dateDiagnosed, note=@note, status_id=@statusId, severity_id=@severityId, ";
            qry += "location_id=@locationId, provider_id=@providerId, ";
            qry += "dx_priority=@dxPriority, date_resolved=@dateResolved, ";
            qry += "modified_by=@modifiedBy, modify_timestamp=@modifyTimestamp, modify_timestamp_tz=@modifyTimeZone ";
            qry += "WHERE uniq_id = @uniqId";
            parameters.Add(new SmartParam("@codeLibId", codeLibId, System.Data.ParameterDirection.Input));
            // DateTime.MinValue stands for "not set" and is sent as an empty string; any other
            // date is sent as an eight-digit year, month, day string with no separators, and the
            // time of day is dropped.
            parameters.Add(new SmartParam("@dateOnsetSympt", diagnosis.DateOnsetSympt == DateTime.MinValue ? "" : diagnosis.DateOnsetSympt.ToString("yyyyMMdd"), System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@dateDiagnosed", diagnosis.DateDiagnosed == DateTime.MinValue ? "" : diagnosis.DateDiagnosed.ToString("yyyyMMdd"), System.Data.ParameterDirection.Input));
            // A null note is stored as an empty string.
            parameters.Add(new SmartParam("@note", diagnosis.Note ?? "", System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@statusId", diagnosis.StatusId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@severityId", diagnosis.SeverityId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@locationId", diagnosis.LocationId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@providerId", diagnosis.ProviderId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@dxPriority", diagnosis.DxPriority, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@dateResolved", diagnosis.DateResolved == DateTime.MinValue ? "" : diagnosis.DateResolved.ToString("yyyyMMdd"), System.Data.ParameterDirection.Input));
            // modified_by always comes from the session user, not from the entity, and the
            // entity's own modify fields are not changed by this method.
            parameters.Add(new SmartParam("@modifiedBy", Session.UserId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@modifyTimestamp", svrNow.ServerTime, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@modifyTimeZone", svrNow.ReferenceId, System.Data.ParameterDirection.Input));
            // UniqueId is the only match key; the affected row count from ExecuteNonQuery is not
            // checked, so an unknown id changes nothing without an error here.
            parameters.Add(new SmartParam("@uniqId", diagnosis.UniqueId, System.Data.ParameterDirection.Input));

            dbClient.ExecuteNonQuery(qry, parameters.ToArray());
        }

        /// <summary>
        /// Inserts a new diagnosis, on a private client or inside the given transaction.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Add(PatientDiagnosis diagnosis, Guid smartTransactionId)
        {
            if (smartTransactionId == Guid.Empty)
            {
                using (DatabaseClient dbClient = new DatabaseClient(Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    Add(dbClient, diagnosis);
                }
            }
            else
            {
                Add(SmartTransactionManager.GetDatabaseClient(smartTransactionId), diagnosis);
            }
        }

        /// <summary>
        /// Inserts one row under the caller-supplied UniqueId; no id is generated here. Before the
        /// insert it overwrites the entity's enterprise, practice and audit fields from the session
        /// and server time, so the caller's object holds the stored values afterwards.
        /// </summary>
        private void Add(DatabaseClient dbClient, PatientDiagnosis diagnosis)
        {
            ServerDateTime svrNow = new ServerDateTime(dbClient.TimeZoneDbHelper, dbClient.TimeZoneDbHelper.ServerNow, this.Session.TimeZone);

            List<SmartParam> parameters = new List<SmartParam>();

            // Same code library lookup as in Update; the new row gets the practice's default
            // library id.
            PracticePreference codeLibPreference = PreferenceCache.Groups.Practice.Where(p => p.PracticeId == Session.PracticeId).SingleOrDefault();
            Guid codeLibId = codeLibPreference.Preference<Guid>(PracticePreferenceKey.DiagnosisDefaultCodeLibId);

            // Set the new PatientDiagnosis attributes
            diagnosis.PersonId = diagnosis.PersonId;
            // Enterprise and practice always come from the session, whatever values the entity
            // carried.
            diagnosis.PracticeId = Session.PracticeId;
            diagnosis.EnterpriseId = Session.EnterpriseId;
            diagnosis.LocationId = diagnosis.LocationId;
            diagnosis.ProviderId = diagnosis.ProviderId;
            diagnosis.CreatedBy = Session.UserId;
            // Create and modify stamps share one server instant and time zone reference, so a new
            // row starts with equal create and modify times.
            diagnosis.CreateTimestamp = svrNow.ServerTime;
            diagnosis.CreateTimestampTz = svrNow.ReferenceId;
            diagnosis.ModifyTimestamp = diagnosis.CreateTimestamp;
            diagnosis.ModifiedBy = Session.UserId;
            diagnosis.ModifyTimestampTz = svrNow.ReferenceId;

            // Columns and VALUES placeholders pair by position, so both lists must keep the same
            // order when either changes.
            string qry = "INSERT INTO patient_diagnosis (";
            qry += "uniq_id, enterprise_id, practice_id, person_id, enc_id, diagnosis_code_id, icd9cm_code_id, diagnosis_code_lib_id, ";
            qry += "description, date_onset_sympt, date_diagnosed, date_resolved, location_id, provider_id, ";
            qry += "note, status_id, severity_id, dx_priority, created_by, create_timestamp, modified_by, ";
            qry += "modify_timestamp, source_product_id, create_timestamp_tz, modify_timestamp_tz, encounter_dx_priority) ";
            qry += "VALUES (@uniqId, @enterpriseId, @practiceId, @personId, @encounterId, @diagnosisCodeId, @icd9cmCodeId, @codeLibId, ";
            qry += "@userDescription, @dateOnsetSympt, @dateDiagnosed, @dateResolved, @locationId, @providerId, ";
            qry += "@note, @statusId, @severityId, @dxPriority, @createdBy, @createTimestamp, @modifiedBy, ";
            qry += "@modifyTimestamp, @sourceProductId, @createTimeZone, @modifyTimeZone, @encounterDxPriority)";

            parameters.Add(new SmartParam("@uniqId", diagnosis.UniqueId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@enterpriseId", diagnosis.EnterpriseId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@practiceId", diagnosis.PracticeId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@personId", diagnosis.PersonId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@encounterId", diagnosis.EncounterId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@diagnosisCodeId", diagnosis.DiagnosisCodeId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@icd9cmCodeId", diagnosis.Icd9cmCodeId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@codeLibId", codeLibId, System.Data.ParameterDirection.Input));
            // Description, note and source product are typed explicitly as strings; unlike Update,
            // a null note is not replaced by an empty string here.
            parameters.Add(new SmartParam("@userDescription", diagnosis.UserDescription, DbDataTypes.String, System.Data.ParameterDirection.Input));
            // Dates follow the same rule as in Update: MinValue becomes an empty string, other
            // dates become eight digits with no separators.
            parameters.Add(new SmartParam("@dateOnsetSympt", diagnosis.DateOnsetSympt == DateTime.MinValue ? "" : diagnosis.DateOnsetSympt.ToString("yyyyMMdd"), System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@dateDiagnosed", diagnosis.DateDiagnosed == DateTime.MinValue ? "" : diagnosis.DateDiagnosed.ToString("yyyyMMdd"), System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@dateResolved", diagnosis.DateResolved == DateTime.MinValue ? "" : diagnosis.DateResolved.ToString("yyyyMMdd"), System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@locationId", diagnosis.LocationId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@providerId", diagnosis.ProviderId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@note", diagnosis.Note, DbDataTypes.String, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@statusId", diagnosis.StatusId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@severityId", diagnosis.SeverityId, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@dxPriority", diagnosis.DxPriority, DbDataTypes.Int, System.Data.ParameterDirection.Input));
            // These audit parameters read back the fields set above, so the row matches the
            // stamped entity.
            parameters.Add(new SmartParam("@createdBy", diagnosis.CreatedBy, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@createTimestamp", diagnosis.CreateTimestamp, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@modifiedBy", diagnosis.ModifiedBy, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@modifyTimestamp", diagnosis.ModifyTimestamp, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@sourceProductId", diagnosis.SourceProductId, DbDataTypes.String, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@createTimeZone", diagnosis.CreateTimestampTz, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@modifyTimeZone", diagnosis.ModifyTimestampTz, System.Data.ParameterDirection.Input));
            parameters.Add(new SmartParam("@encounterDxPriority", diagnosis.EncounterDxPriority, DbDataTypes.Int, System.Data.ParameterDirection.Input));

            dbClient.ExecuteNonQuery(qry, parameters.ToArray());

        }

        /// <summary>
        /// Deletes one diagnosis, matched by uniq_id alone, on a private client or inside the given
        /// transaction.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Delete(Guid personId, Guid patientDiagnosisId, Guid smartTransactionId)
        {
            List<SmartParam> parms = new List<SmartParam>(); ;
            parms.Add(new SmartParam("@uniqId", patientDiagnosisId, System.Data.ParameterDirection.Input));
            if (smartTransactionId == Guid.Empty)
            {
                using (var dbClient = new DatabaseClient(Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    dbClient.ExecuteNonQuery("DELETE FROM patient_diagnosis WHERE uniq_id = @uniqId", parms.ToArray());
                }
            }
            else
            {
                // Inside a transaction the borrowed client runs the delete and is left open for
                // its owner.
                SmartTransactionManager.GetDatabaseClient(smartTransactionId).ExecuteNonQuery("DELETE FROM patient_diagnosis WHERE uniq_id = @uniqId", parms.ToArray());
            }
        }

        /// <summary>
        /// Returns diagnosis statuses whose delete_ind is 'N', sorted by description; it takes no
        /// transaction id and always opens its own client.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DiagnosisStatus> ListStatus()
        {
            IEnumerable<DiagnosisStatus> rows;
            using (DatabaseClient dbClient = new DatabaseClient(Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var query = new SmartDataTable("SELECT status_id, description, note FROM diagnosis_status_mstr WHERE delete_ind = 'N' ORDER BY description", dbClient))
                {
                    rows = new EntityHelper<DiagnosisStatus>(query);
                }
            }
            return rows;
        }


        /// <summary>
        /// Returns diagnosis severities whose delete_ind is 'N', sorted by description, on its own
        /// client like ListStatus.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DiagnosisSeverity> ListSeverities()
        {
            IEnumerable<DiagnosisSeverity> rows;
            using (DatabaseClient dbClient = new DatabaseClient(Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var query = new SmartDataTable("SELECT severity_id, description, note FROM diagnosis_severity_mstr WHERE delete_ind = 'N' ORDER BY description", dbClient))
                {
                    rows = new EntityHelper<DiagnosisSeverity>(query);
                }
            }
            return rows;
        }
        #endregion
    }
}
