/*
 * Reads, inserts, updates, deletes and marks as reviewed the patient_allergy rows of one person,
 * and lists the reaction and severity lookup values. Each data method that takes a transaction id
 * behaves the same way. Guid.Empty makes it open its own DatabaseClient on the main database, and
 * its writes are wrapped in Begin/CommitSmartTransaction. Any other value makes it reuse the
 * client SmartTransactionManager returns for that id, without beginning or committing anything.
 * Both read methods build a WHERE clause and parameter list and hand them to GetAllergies, which
 * holds the shared SELECT with its joins. Insert, update and review stamp audit columns from the
 * current Session and the database server's clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.DataAccess.Persons;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// Enterprise and practice ids come from the constructor. Get overwrites them with the
    /// Session's values whenever a Session exists.
    /// </summary>
    [InProcServiceBehavior]
    public class PatientAllergyDataAccess : InProcServiceBase, IPatientAllergyDataAccess, IPatientAllergyGet
    {
        /// <summary>
        /// Scope that Get filters on. It stays empty with the parameterless constructor unless a
        /// Session supplies it.
        /// </summary>
        private string m_enterpriseId = string.Empty;
        private string m_practiceId = string.Empty;

        public PatientAllergyDataAccess()
        {
        }

        /// <summary>
        /// Lets callers without a Session give the scope that Get filters on.
        /// </summary>
        public PatientAllergyDataAccess(string enterpriseId, string practiceId)
        {
            m_enterpriseId = enterpriseId;
            m_practiceId = practiceId;
        }

        /// <summary>
        /// Returns the person's allergies keyed by UniqueId. With enterpriseChart true only the
        /// enterprise filter applies, so rows from every practice of that enterprise come back.
        /// With false, the practice id is added to the filter.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Dictionary<Guid, PatientAllergy> Get(Guid personId, bool enterpriseChart, Guid smartTransactionId)
        {
            // Session values take precedence over constructor values, and the fields keep them for
            // later calls on this instance.
            if (Session != null)
            {
                m_enterpriseId = Session.EnterpriseId;
                m_practiceId = Session.PracticeId;
            }
            var smartParams = new List<SmartParam>();
            var whereClause = "pa.enterprise_id = @enterpriseId";
            smartParams.Add(new SmartParam("@enterpriseId", m_enterpriseId));
            if (!enterpriseChart)
            {
                whereClause += " AND pa.practice_id = @practiceId";
                smartParams.Add(new SmartParam("@practiceId", m_practiceId));
            }
            // This compares an allergy_mstr column in WHERE after a LEFT OUTER JOIN, so allergies
            // without a matching master row are dropped here. GetByUniqueId has no such condition
            // and still returns them.
            whereClause += " AND pa.allergy_type_id = am.allergy_type_id and pa.person_id = @personId ";
            smartParams.Add(new SmartParam("@personId", personId));

            IEnumerable<PatientAllergy> entityItems = null;
            var patientAllergies = new Dictionary<Guid, PatientAllergy>();
            // Guid.Empty gives a private connection that is disposed after the read. Otherwise the
            // caller's client is used and left open.
            if (smartTransactionId == Guid.Empty)
            {
                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    entityItems = GetAllergies(dbClient,whereClause,smartParams);
                }
            }
            else
            {
                // The client is not disposed here because it belongs to the caller's transaction.
                var dbClient = SmartTransactionManager.GetDatabaseClient(smartTransactionId);
                entityItems = GetAllergies(dbClient, whereClause, smartParams);
            }
            
            // Dictionary.Add throws ArgumentException if two rows share a UniqueId. An empty
            // result gives an empty dictionary.
            foreach (var patientAllergy in entityItems)
            {
                patientAllergies.Add(patientAllergy.UniqueId, patientAllergy);
            }
            
            return patientAllergies;
        }

        /// <summary>
        /// Looks up one allergy by uniq_id with no enterprise, practice or person filter. Returns
        /// null when no row matches and the first row if several do.
        /// </summary>
        public PatientAllergy GetByUniqueId (Guid uniqueId, Guid smartTransactionId)
        {
            var smartParams = new List<SmartParam>();
            var whereClause = "pa.uniq_id = @uniqueId";
            smartParams.Add(new SmartParam("@uniqueId", uniqueId));

            if (smartTransactionId == Guid.Empty)
            {
                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    return GetAllergies(dbClient, whereClause, smartParams).FirstOrDefault();
                }
            }
            else
            {
                var dbClient = SmartTransactionManager.GetDatabaseClient(smartTransactionId);
                return GetAllergies(dbClient, whereClause, smartParams).FirstOrDefault();
            }
        }

        /// <summary>
        /// Changes only the columns set in the private Update. The passed object itself is not
        /// modified.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Update(PatientAllergy allergy, Guid smartTransactionId)
        {
        	// With no transaction id, the update runs inside its own begin/commit on a fresh
        	// connection.
        	if (smartTransactionId == Guid.Empty)
        	{
	            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
	            {
	                dbClient.BeginSmartTransaction();
	                Update(dbClient, allergy);
	                dbClient.CommitSmartTransaction();
	            }
			}
			else
			{
				// In the caller's transaction nothing is committed here, so the change becomes
				// permanent only when the caller commits.
				var dbClient = SmartTransactionManager.GetDatabaseClient(smartTransactionId);
	                Update(dbClient, allergy);
			}
        }

        /// <summary>
        /// Inserts one allergy. The private Add also writes creator, modifier and timestamps back
        /// onto the passed object, so the caller sees them afterwards.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Add(PatientAllergy allergy, Guid smartTransactionId)
        {
            if (smartTransactionId == Guid.Empty)
            {
                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    dbClient.BeginSmartTransaction();
                    Add(allergy, dbClient);
                    dbClient.CommitSmartTransaction();
                }
            }
            else
            {
                var dbClient = SmartTransactionManager.GetDatabaseClient(smartTransactionId);
                Add(allergy, dbClient);
            }
        }

        /// <summary>
        /// With its own connection, all inserts share one transaction and the commit is reached
        /// only after every Add has returned. An empty sequence just begins and commits.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void AddAllergies(IEnumerable<PatientAllergy> allergies, Guid smartTransactionId)
        {
            if (smartTransactionId == Guid.Empty)
            {
                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    dbClient.BeginSmartTransaction();
                    foreach (var allergy in allergies)
                    {
                        Add(allergy, dbClient);
                    }
                    dbClient.CommitSmartTransaction();
                }
            }
            else
            {
                var dbClient = SmartTransactionManager.GetDatabaseClient(smartTransactionId);
                foreach (var allergy in allergies)
                {
                    Add(allergy, dbClient);
                }
            }
        }

        /// <summary>
        /// Deletes by uniq_id alone; personId does not enter the statement. The own-connection path
        /// runs with no begin/commit around it.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Delete(Guid personId, Guid uniqId, Guid smartTransactionId)
        {
            var smartParams = new List<SmartParam>();
            var sqlStmt = "DELETE FROM patient_allergy WHERE uniq_id = @uniqId";
            smartParams.Add(new SmartParam("@uniqId", uniqId));
            if (smartTransactionId == Guid.Empty)
            {
                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    dbClient.ExecuteNonQuery(sqlStmt, smartParams.ToArray());
                }
            }
            else
            {
                var dbClient = SmartTransactionManager.GetDatabaseClient(smartTransactionId);
                dbClient.ExecuteNonQuery(sqlStmt, smartParams.ToArray());
            }
        }

        /// <summary>
        /// One audit id is generated for the whole batch, so every allergy reviewed in this call
        /// ends up with the same audit_id, while each still gets its own dur_audit row. Always
        /// returns true. Each ReviewOne opens its own connection and takes no transaction id.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool ReviewAll(IEnumerable<PatientAllergy> patientAllergy)
        {
            var uniqueId = Guid.NewGuid();
            foreach (var patientAllergyObj in patientAllergy)
            {
                ReviewOne(uniqueId, patientAllergyObj);
            }
            return true;
        }

        /// <summary>
        /// Lists reaction master rows not flagged deleted, sorted by description, always on a new
        /// connection.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<AllergyReaction> ListReactions()
        {
            var sqlStmt = "SELECT id, description, note FROM allergy_rxns_mstr where delete_ind = 'N' ORDER BY description";

            IEnumerable<AllergyReaction> entityReactions;
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var rxnReactions = new SmartDataTable(sqlStmt, dbClient))
                {
                    entityReactions = new EntityHelper<AllergyReaction>(rxnReactions);
                }
            }

            return entityReactions;
        }

        /// <summary>
        /// Severity codes come from the generic code_tables rows of type Allergy_Severity, ordered
        /// by code.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<AllergySeverity> ListSeverities()
        {
            IEnumerable<AllergySeverity> entitySeverities;
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var rxnReactions = new SmartDataTable("SELECT code, description FROM code_tables WHERE code_type = 'Allergy_Severity' AND delete_ind = 'N' ORDER BY code", dbClient))
                {
                    entitySeverities = new EntityHelper<AllergySeverity>(rxnReactions);
                }
            }
            return entitySeverities;
        }
        /// <summary>
        /// Shared SELECT for both read paths. Callers supply only the WHERE body and its
        /// parameters, which must use the pa and am aliases defined here.
        /// </summary>
        private IEnumerable<PatientAllergy> GetAllergies(DatabaseClient dbClient, string whereClause, List<SmartParam> parameters)
        {
            
            var noLock = "";
            // The NOLOCK table hint is SQL Server syntax, so other database types get the plain
            // FROM clause.
            if (dbClient.DBType == DatabaseType.SqlServer)
            {
                noLock = " WITH (NOLOCK) ";
            }
            var sqlStmt = "SELECT pa.enterprise_id, pa.practice_id, pa.person_id, pa.enc_id, pa.allergy_id, ";
            sqlStmt += "am.description, pa.date_onset, pa.date_resolved, pa.allergy_type, pa.allergy_comment, pa.location_id, pa.provider_id, ";
            // The review time and reviewer text come from the joined dur_audit row under the
            // aliases WhenReviewed and WhoReviewed. They are null when no audit row matches.
            sqlStmt += "pa.uniq_id, pa.rxn_desc, pa.allergy_type_id, da.create_timestamp WhenReviewed, da.event_text WhoReviewed, ";
            sqlStmt += "pa.source_product_id, pa.created_by, pa.modified_by, pa.create_timestamp_tz, pa.create_timestamp, pa.modify_timestamp_tz, ";
            sqlStmt += "pa.modify_timestamp, pa.severity_code, pa.intolerance_ind, pa.causative_agent, pa.row_timestamp ";
            sqlStmt += "FROM patient_allergy pa " + noLock;
            sqlStmt += "LEFT OUTER JOIN allergy_mstr am ON pa.allergy_id = am.allergy_id AND pa.allergy_type_id = am.allergy_type_id ";
            // A dur_audit row matches only when its audit_id equals the allergy's and its
            // event_data holds the allergy's uniq_id as text, which is what ReviewOne writes.
            sqlStmt += "LEFT OUTER JOIN dur_audit da ON pa.audit_id = da.audit_id AND CAST(pa.uniq_id AS VARCHAR(36)) = da.event_data ";
            sqlStmt += "WHERE " + whereClause + " ";
            using (var allergyTable = new SmartDataTable(sqlStmt, dbClient, parameters.ToArray()))
            {
                return new EntityHelper<PatientAllergy>(allergyTable);
            }
        }

        /// <summary>
        /// Requires a Session: the user id and time zone for the audit fields are read from it with
        /// no null check.
        /// </summary>
        private void Add(PatientAllergy allergy, DatabaseClient dbClient)
        {
            // Takes the database server's current time with the session time zone. ReferenceId
            // supplies the stored time zone value.
            var now = new ServerDateTime(dbClient.TimeZoneDbHelper, dbClient.TimeZoneDbHelper.ServerNow, Session.TimeZone);

            var smartParams = new List<SmartParam>();
            allergy.CreatedBy = Session.UserId.ToString();

            allergy.CreatedWhen = now.ServerTime;
            allergy.CreatedTimeZone = now.ReferenceId;
            // On insert the modified fields equal the created ones.
            allergy.ModifiedWhen = allergy.CreatedWhen;
            allergy.ModifiedBy = Session.UserId.ToString();
            allergy.ModifiedTimeZone = now.ReferenceId;
            var sqlStmt = "INSERT INTO patient_allergy (uniq_id, enterprise_id, practice_id, person_id, enc_id, allergy_id, date_onset, date_resolved, ";
            sqlStmt += "allergy_type, allergy_comment, provider_id, location_id, rxn_desc, created_by, create_timestamp, create_timestamp_tz, modified_by, ";
            sqlStmt += "modify_timestamp, modify_timestamp_tz, allergy_type_id , source_product_id, severity_code, intolerance_ind, causative_agent) ";
            sqlStmt += "VALUES (@uniqId, @enterpriseId, @practiceId, @personId, @encounterId, @allergyId, @dateOnset, @dateResolved, ";
            sqlStmt += "@allergyTP, @allergyComment, @providerId, @locationId, @rxnDesc, @createdBy, @createTimestamp, @createTimeZone, @modifiedBy, ";
            sqlStmt += "@modifyTimestamp, @modifyTimeZone, @allergyTypeId, @sourceProductId, @severityCode, @intoleranceInd, @causativeAgent)";

            smartParams.Add(new SmartParam("@uniqId", allergy.UniqueId));
            smartParams.Add(new SmartParam("@enterpriseId", allergy.EnterpriseId));
            smartParams.Add(new SmartParam("@practiceId", allergy.PracticeId));
            smartParams.Add(new SmartParam("@personId", allergy.PersonId));
            smartParams.Add(new SmartParam("@encounterId", allergy.EncounterId));
            smartParams.Add(new SmartParam("@allergyId", allergy.AllergyId));
            // DateTime.MinValue marks an unknown date and is stored as an empty string. Other
            // dates are stored as eight digits, year then month then day, with no separators.
            smartParams.Add(new SmartParam("@dateOnset", allergy.DateOnset == DateTime.MinValue ? "" : allergy.DateOnset.ToString("yyyyMMdd")));
            smartParams.Add(new SmartParam("@dateResolved", allergy.DateResolved == DateTime.MinValue ? "" : allergy.DateResolved.ToString("yyyyMMdd")));
            // Null LegacyType, SourceProductId, IntoleranceIndicator and CausativeAgent become
            // empty strings. AllergyComment and RxnDesc are passed through as they are.
            smartParams.Add(new SmartParam("@allergyTP", allergy.LegacyType ?? string.Empty));
            smartParams.Add(new SmartParam("@allergyComment", allergy.AllergyComment, DBCommand.DbDataTypes.VarChar));
            smartParams.Add(new SmartParam("@providerId", allergy.ProviderId));
            smartParams.Add(new SmartParam("@locationId", allergy.LocationId));
            smartParams.Add(new SmartParam("@rxnDesc", allergy.RxnDesc, DBCommand.DbDataTypes.VarChar));
            smartParams.Add(new SmartParam("@createdBy", allergy.CreatedBy));
            smartParams.Add(new SmartParam("@createTimestamp", allergy.CreatedWhen));
            smartParams.Add(new SmartParam("@createTimeZone", allergy.CreatedTimeZone));
            smartParams.Add(new SmartParam("@modifiedBy", allergy.ModifiedBy));
            smartParams.Add(new SmartParam("@modifyTimestamp", allergy.ModifiedWhen));
            smartParams.Add(new SmartParam("@modifyTimeZone", allergy.ModifiedTimeZone));
            smartParams.Add(new SmartParam("@allergyTypeId", allergy.AllergyTypeId));
            smartParams.Add(new SmartParam("@sourceProductId", allergy.SourceProductId ?? string.Empty, DBCommand.DbDataTypes.VarChar));
            smartParams.Add(new SmartParam("@severityCode", allergy.SeverityCode, DBCommand.DbDataTypes.String));

            smartParams.Add(new SmartParam("@intoleranceInd", allergy.IntoleranceIndicator ?? "", DBCommand.DbDataTypes.VarChar));

            smartParams.Add(new SmartParam("@causativeAgent", allergy.CausativeAgent ?? string.Empty, DBCommand.DbDataTypes.VarChar));
            dbClient.ExecuteNonQuery(sqlStmt, smartParams.ToArray());
        }

        /// <summary>
        /// Only onset, resolved, comment, reaction, severity, intolerance and the modify audit
        /// columns change. Type, causative agent, provider, location and creator stay as inserted.
        /// </summary>
        private void Update(DatabaseClient dbClient, PatientAllergy allergy)
        {
            var smartParams = new List<SmartParam>();
            var now = new ServerDateTime(dbClient.TimeZoneDbHelper, dbClient.TimeZoneDbHelper.ServerNow, Session.TimeZone);
            
            var sqlStmt = "UPDATE patient_allergy SET date_onset=@dateOnset, date_resolved=@dateResolved, ";
            sqlStmt += "allergy_comment=@allergyComment, rxn_desc=@rxnDesc, ";
            sqlStmt += "severity_code=@severityCode, intolerance_ind=@intoleranceInd, ";
            sqlStmt += "modified_by=@modifiedBy, modify_timestamp=@modifyTimestamp, modify_timestamp_tz=@modifyTimeZone ";
            sqlStmt += "WHERE uniq_id = @uniqId";
            
            // Same date rule as Add: MinValue becomes an empty string, other dates become year,
            // month and day digits.
            smartParams.Add(new SmartParam("@dateOnset", allergy.DateOnset == DateTime.MinValue ? "" : allergy.DateOnset.ToString("yyyyMMdd")));
            smartParams.Add(new SmartParam("@dateResolved", allergy.DateResolved == DateTime.MinValue ? "" : allergy.DateResolved.ToString("yyyyMMdd")));
            smartParams.Add(new SmartParam("@allergyComment", allergy.AllergyComment ?? ""));
            smartParams.Add(new SmartParam("@rxnDesc", allergy.RxnDesc ?? ""));
            smartParams.Add(new SmartParam("@severityCode", allergy.SeverityCode));
            smartParams.Add(new SmartParam("@intoleranceInd", allergy.IntoleranceIndicator ?? ""));
           
            // The modifier comes from the Session, not from the allergy object, and is passed as
            // the user id value itself rather than the string form Add uses.
            smartParams.Add(new SmartParam("@modifiedBy", Session.UserId));
            smartParams.Add(new SmartParam("@modifyTimestamp", now.ServerTime));
            smartParams.Add(new SmartParam("@modifyTimeZone", now.ReferenceId));

            smartParams.Add(new SmartParam("@uniqId", allergy.UniqueId));
            dbClient.ExecuteNonQuery(sqlStmt, smartParams.ToArray());
        }

        /// <summary>
        /// Writes one dur_audit row recording that the current user reviewed the allergy, then
        /// points the allergy row at that audit id. Runs on its own connection with no begin/commit
        /// and always returns true.
        /// </summary>
        private bool ReviewOne(Guid auditId, PatientAllergy patientAllergy)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                var now = new ServerDateTime(dbClient.TimeZoneDbHelper, dbClient.TimeZoneDbHelper.ServerNow, Session.TimeZone);

                // The reviewer name is first name, middle initial and last name joined with single
                // spaces, so an empty middle initial leaves two spaces. SingleOrDefault yields
                // null if the cached user list has no match and throws if it has more than one.
                var userWhoReviewed = ListCache.Lists.Users
                    .Where(users => users.UserId == Session.UserId)
                    .Select(users => users.FirstName + " " + users.MiddleInitial + " " + users.LastName)
                    .SingleOrDefault();

                // Each audit row gets its own uniq_id, separate from the audit id shared by the
                // batch.
                var uniqId = Guid.NewGuid();

                var smartParams = new List<SmartParam>();
                var sqlStmt = "INSERT INTO dur_audit (audit_id, uniq_id, created_by, modified_by, event_type_id, event_data, ";
                sqlStmt += "event_text, dur_source, dur_action, causative_agent, override_text, create_timestamp_tz, modify_timestamp_tz) ";
                sqlStmt += "VALUES (@auditId, @uniqId, @createdBy, @modifiedBy, @eventTypeId, @eventData, ";
                sqlStmt += "@eventText, @durSource, @durAction, @causitiveAgent, @overrideText, @createTZ, @modifyTZ)";
                smartParams.Add(new SmartParam("@auditId", auditId));
                smartParams.Add(new SmartParam("@uniqId", uniqId));
                smartParams.Add(new SmartParam("@createdBy", Session.UserId));
                smartParams.Add(new SmartParam("@modifiedBy", Session.UserId));
                smartParams.Add(new SmartParam("@eventTypeId", 6));
                // Stores the allergy's uniq_id, which GetAllergies joins on as text.
                smartParams.Add(new SmartParam("@eventData", patientAllergy.UniqueId));
                smartParams.Add(new SmartParam("@eventText", userWhoReviewed));
                smartParams.Add(new SmartParam("@durSource", 2));
                smartParams.Add(new SmartParam("@durAction", 1));
                smartParams.Add(new SmartParam("@causitiveAgent", "NA"));
                smartParams.Add(new SmartParam("@overrideText", "NA"));
                smartParams.Add(new SmartParam("@createTZ", now.ReferenceId));
                smartParams.Add(new SmartParam("@modifyTZ", now.ReferenceId));
                // The allergy row is re-pointed only if the audit insert reported at least one
                // affected row.
                if (dbClient.ExecuteNonQuery(sqlStmt, smartParams.ToArray()) > 0)
                {
                    var sqlParams = new List<SmartParam>
                                        {
                                            new SmartParam("@auditId", auditId),
                                            new SmartParam("@uniqId", patientAllergy.UniqueId)
                                        };
                    // Replaces any earlier audit_id, so GetAllergies then reports the latest
                    // review of this allergy.
                    sqlStmt = "UPDATE patient_allergy SET audit_id = @auditId WHERE uniq_id = @uniqId";
                    dbClient.ExecuteNonQuery(sqlStmt, sqlParams.ToArray());
                }
            }
            return true;
        }
    }
}
