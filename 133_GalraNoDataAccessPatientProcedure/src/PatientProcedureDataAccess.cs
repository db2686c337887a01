/*
 * Stores and reads a patient's procedure charges in patient_procedure as PatientProcedure objects.
 * Every public operation ends in one of two private helpers: Execute for INSERT and UPDATE
 * statements, and Select for queries; each picks its database client from the smart transaction
 * id. Add and Update share their id, charge and diagnosis parameters through Parameters, then
 * append their own: Add appends the owner and audit values from the procedure, and Update appends
 * the session user. Only Get filters by the session's enterprise and practice. GetByUniqueId and
 * Update go by id alone, and Delete goes by id and person.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Data access for a patient's procedures in patient_procedure. Each operation takes a smart
    /// transaction id: Guid.Empty opens and disposes its own connection, any other value runs on
    /// the client held by SmartTransactionManager for that transaction. A deleted procedure keeps
    /// its row, marked by delete_ind.
    /// </summary>
    [InProcServiceBehavior]
    public class PatientProcedureDataAccess : InProcServiceBase, IPatientProcedureDataAccess, IPatientProcedureGet
    {
        /// <summary>
        /// Add's column list and Select's query both use this string. Its order must match Add's
        /// VALUES list one for one, where delete_ind takes the literal 'N'. A new column also needs
        /// a value there, a SET entry in Update if it may change, and a mapping in the row reader.
        /// </summary>
        private const string Columns =
            "uniq_id, enterprise_id, practice_id, person_id, enc_id, enc_timestamp, provider_id, location_id, payer_id, " +
            "place_of_service, service_date, service_item_lib_id, service_item_id, service_item_desc, cpt4_code_id, " +
            "modifier_1, modifier_2, units, amount, suppress_billing_ind, delete_ind, source_product_id, created_by, modified_by, " +
            "diagnosis_code_id_1, diagnosis_code_id_2, diagnosis_code_id_3, diagnosis_code_id_4, " +
            "diagnosis_code_id_5, diagnosis_code_id_6, diagnosis_code_id_7, diagnosis_code_id_8, " +
            "diagnosis_code_lib_id_1, diagnosis_code_lib_id_2, diagnosis_code_lib_id_3, diagnosis_code_lib_id_4, " +
            "diagnosis_code_lib_id_5, diagnosis_code_lib_id_6, diagnosis_code_lib_id_7, diagnosis_code_lib_id_8";

        /// <summary>
        /// The patient's procedures that are not deleted, by id: of the whole enterprise for an
        /// enterprise chart, else of the session's practice only.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Dictionary<Guid, PatientProcedure> Get(Guid personId, bool enterpriseChart, Guid smartTransactionId)
        {
            var parameters = new List<SmartParam>();
            // The practice condition is appended with a leading AND, so this string must stay a
            // complete condition on its own. In SQL a NULL delete_ind also fails <> 'Y', so such
            // rows are left out; rows written by Add always carry 'N'.
            string where = "person_id = @personId AND enterprise_id = @enterpriseId AND delete_ind <> 'Y'";
            parameters.Add(new SmartParam("@personId", personId));
            // The enterprise comes from the session, not from the caller, so even an enterprise
            // chart shows only procedures of the session's enterprise.
            parameters.Add(new SmartParam("@enterpriseId", Session.EnterpriseId));
            if (!enterpriseChart)
            {
                where += " AND practice_id = @practiceId";
                // For a practice chart, only rows of the session's practice match, even when the
                // person has procedures in other practices of the enterprise.
                parameters.Add(new SmartParam("@practiceId", Session.PracticeId));
            }

            // Keyed by uniq_id; ToDictionary throws if two rows share an id. No match gives an
            // empty dictionary, not null.
            return Select(where, parameters.ToArray(), smartTransactionId).ToDictionary(p => p.UniqId);
        }

        /// <summary>
        /// The procedure of the given id, deleted or not; null when there is none.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientProcedure GetByUniqueId(Guid patientProcedureId, Guid smartTransactionId)
        {
            // Neither deleted rows nor rows of another enterprise or practice are filtered out
            // here. SingleOrDefault throws when more than one row carries the id.
            return Select("uniq_id = @uniqId", new[] { new SmartParam("@uniqId", patientProcedureId) }, smartTransactionId).SingleOrDefault();
        }

        /// <summary>
        /// Writes the procedure as given; its id, enterprise, practice and library must be set.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Add(PatientProcedure procedure, Guid smartTransactionId)
        {
            // Both timestamps come from the database clock via getdate(). Every new row starts
            // with delete_ind 'N', so Get finds it until Delete marks it.
            string sql = "INSERT INTO patient_procedure (" + Columns + ", create_timestamp, modify_timestamp) VALUES (" +
                         "@uniqId, @enterpriseId, @practiceId, @personId, @encounterId, @encTimestamp, @providerId, @locationId, @payerId, " +
                         "@placeOfService, @serviceDate, @serviceItemLibId, @serviceItemId, @serviceItemDesc, @cpt4CodeId, " +
                         "@modifier1, @modifier2, @units, @amount, @suppressBillingInd, 'N', @sourceProductId, @createdBy, @modifiedBy, " +
                         "@dx1, @dx2, @dx3, @dx4, @dx5, @dx6, @dx7, @dx8, @dxLib1, @dxLib2, @dxLib3, @dxLib4, @dxLib5, @dxLib6, @dxLib7, @dxLib8, " +
                         "getdate(), getdate())";
            var parameters = Parameters(procedure);
            // Unlike Update, the owner, encounter and audit values all come from the procedure
            // itself and the session is not consulted, so the caller must set CreatedBy and
            // ModifiedBy.
            parameters.Add(new SmartParam("@enterpriseId", procedure.EnterpriseId));
            parameters.Add(new SmartParam("@practiceId", procedure.PracticeId));
            parameters.Add(new SmartParam("@personId", procedure.PersonId));
            parameters.Add(new SmartParam("@encounterId", procedure.EncounterId));
            parameters.Add(new SmartParam("@encTimestamp", procedure.EncTimestamp));
            parameters.Add(new SmartParam("@sourceProductId", procedure.SourceProductId));
            parameters.Add(new SmartParam("@createdBy", procedure.CreatedBy));
            parameters.Add(new SmartParam("@modifiedBy", procedure.ModifiedBy));
            Execute(sql, parameters.ToArray(), smartTransactionId);
        }

        /// <summary>
        /// Rewrites the procedure's charge details and diagnoses; who it is for, its encounter and
        /// its creation stay as added. The session user is recorded as the modifier.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Update(PatientProcedure procedure, Guid smartTransactionId)
        {
            // Matches on uniq_id alone and leaves delete_ind out of the SET list, so updating a
            // deleted procedure rewrites its details while it stays deleted.
            string sql = "UPDATE patient_procedure SET provider_id = @providerId, location_id = @locationId, payer_id = @payerId, " +
                         "place_of_service = @placeOfService, service_date = @serviceDate, service_item_lib_id = @serviceItemLibId, " +
                         "service_item_id = @serviceItemId, service_item_desc = @serviceItemDesc, cpt4_code_id = @cpt4CodeId, " +
                         "modifier_1 = @modifier1, modifier_2 = @modifier2, units = @units, amount = @amount, suppress_billing_ind = @suppressBillingInd, " +
                         "diagnosis_code_id_1 = @dx1, diagnosis_code_id_2 = @dx2, diagnosis_code_id_3 = @dx3, diagnosis_code_id_4 = @dx4, " +
                         "diagnosis_code_id_5 = @dx5, diagnosis_code_id_6 = @dx6, diagnosis_code_id_7 = @dx7, diagnosis_code_id_8 = @dx8, " +
                         "diagnosis_code_lib_id_1 = @dxLib1, diagnosis_code_lib_id_2 = @dxLib2, diagnosis_code_lib_id_3 = @dxLib3, diagnosis_code_lib_id_4 = @dxLib4, " +
                         "diagnosis_code_lib_id_5 = @dxLib5, diagnosis_code_lib_id_6 = @dxLib6, diagnosis_code_lib_id_7 = @dxLib7, diagnosis_code_lib_id_8 = @dxLib8, " +
                         "modified_by = @modifiedBy, modify_timestamp = getdate() WHERE uniq_id = @uniqId";
            // procedure.ModifiedBy is ignored because @modifiedBy is bound to the session user.
            // Parameters already carries @uniqId for the WHERE clause, so no id parameter is added
            // here.
            var parameters = Parameters(procedure);
            parameters.Add(new SmartParam("@modifiedBy", Session.UserId));
            Execute(sql, parameters.ToArray(), smartTransactionId);
        }

        /// <summary>
        /// Marks the patient's procedure deleted.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Delete(Guid personId, Guid procedureUniqId, Guid smartTransactionId)
        {
            // Because person_id must match as well as uniq_id, an id paired with another person's
            // id updates no row. Running it again on a deleted row only renews modified_by and
            // modify_timestamp.
            string sql = "UPDATE patient_procedure SET delete_ind = 'Y', modified_by = @modifiedBy, modify_timestamp = getdate() " +
                         "WHERE uniq_id = @uniqId AND person_id = @personId";
            Execute(sql, new[] { new SmartParam("@modifiedBy", Session.UserId), new SmartParam("@uniqId", procedureUniqId), new SmartParam("@personId", personId) }, smartTransactionId);
        }

        /// <summary>
        /// The parameters that Add and Update share: the id, the charge details and the diagnoses.
        /// The service date is kept as yyyyMMdd text, empty when unset.
        /// </summary>
        private static List<SmartParam> Parameters(PatientProcedure procedure)
        {
            // An unset ServiceDate (DateTime.MinValue) is sent as empty text. Any other date is
            // sent as eight digits, year then month then day, with no separators and no time of
            // day. The parameter names here must match both Add's VALUES list and Update's SET
            // list.
            var parameters = new List<SmartParam>
            {
                new SmartParam("@uniqId", procedure.UniqId),
                new SmartParam("@providerId", procedure.ProviderId),
                new SmartParam("@locationId", procedure.LocationId),
                new SmartParam("@payerId", procedure.PayerId),
                new SmartParam("@placeOfService", procedure.PlaceOfService),
                new SmartParam("@serviceDate", procedure.ServiceDate == DateTime.MinValue ? "" : procedure.ServiceDate.ToString("yyyyMMdd")),
                new SmartParam("@serviceItemLibId", procedure.ServiceItemLibId),
                new SmartParam("@serviceItemId", procedure.ServiceItemId),
                new SmartParam("@serviceItemDesc", procedure.ServiceItemDesc),
                new SmartParam("@cpt4CodeId", procedure.Cpt4CodeId),
                new SmartParam("@modifier1", procedure.ModifierId1),
                new SmartParam("@modifier2", procedure.ModifierId2),
                new SmartParam("@units", procedure.Units),
                new SmartParam("@amount", procedure.Amount),
                new SmartParam("@suppressBillingInd", procedure.SuppressBillingInd),
                new SmartParam("@dx1", procedure.DiagnosisCodeId1),
                new SmartParam("@dx2", procedure.DiagnosisCodeId2),
                new SmartParam("@dx3", procedure.DiagnosisCodeId3),
                new SmartParam("@dx4", procedure.DiagnosisCodeId4),
                new SmartParam("@dx5", procedure.DiagnosisCodeId5),
                new SmartParam("@dx6", procedure.DiagnosisCodeId6),
                new SmartParam("@dx7", procedure.DiagnosisCodeId7),
                new SmartParam("@dx8", procedure.DiagnosisCodeId8),
                new SmartParam("@dxLib1", procedure.DiagnosisCodeLibId1),
                new SmartParam("@dxLib2", procedure.DiagnosisCodeLibId2),
                new SmartParam("@dxLib3", procedure.DiagnosisCodeLibId3),
                new SmartParam("@dxLib4", procedure.DiagnosisCodeLibId4),
                new SmartParam("@dxLib5", procedure.DiagnosisCodeLibId5),
                new SmartParam("@dxLib6", procedure.DiagnosisCodeLibId6),
                new SmartParam("@dxLib7", procedure.DiagnosisCodeLibId7),
                new SmartParam("@dxLib8", procedure.DiagnosisCodeLibId8)
            };
            // Returned as a List rather than an array so Add and Update can append their own
            // parameters before calling ToArray.
            return parameters;
        }

        /// <summary>
        /// The row count from ExecuteNonQuery is dropped, so Add, Update and Delete cannot report
        /// how many rows they touched. For example, a Delete whose person id does not own the
        /// procedure simply changes no row.
        /// </summary>
        private static void Execute(string sql, SmartParam[] parameters, Guid smartTransactionId)
        {
            if (smartTransactionId == Guid.Empty)
            {
                using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    client.ExecuteNonQuery(sql, parameters);
                }
            }
            else
            {
                // The transaction's client is used as returned and is not disposed here.
                SmartTransactionManager.GetDatabaseClient(smartTransactionId).ExecuteNonQuery(sql, parameters);
            }
        }

        private static List<PatientProcedure> Select(string where, SmartParam[] parameters, Guid smartTransactionId)
        {
            // The where text is joined into the SQL as written. Every caller passes a fixed
            // condition from this class, and all values go in through parameters.
            string sql = "SELECT " + Columns + " FROM patient_procedure WHERE " + where;
            if (smartTransactionId == Guid.Empty)
            {
                using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    // The inner Select returns a fully built list, so the connection can be
                    // disposed as soon as it returns.
                    return Select(client, sql, parameters);
                }
            }

            // As in Execute, the transaction's client is not disposed.
            return Select(SmartTransactionManager.GetDatabaseClient(smartTransactionId), sql, parameters);
        }

        private static List<PatientProcedure> Select(DatabaseClient client, string sql, SmartParam[] parameters)
        {
            var procedures = new List<PatientProcedure>();
            // The table is disposed once every row has been copied into procedures.
            using (var table = new SmartDataTable(sql, client, parameters))
            {
                foreach (SmartRow row in table)
                {
                    // Each row maps column for column back into a PatientProcedure.
                    // DeleteIndicator is true only when delete_ind is exactly 'Y', and
                    // service_date is read with GetDateTime from the text that Parameters wrote.
                    procedures.Add(new PatientProcedure
                    {
                        UniqId = row["uniq_id"].GetSysGuid(),
                        EnterpriseId = row["enterprise_id"].GetString(),
                        PracticeId = row["practice_id"].GetString(),
                        PersonId = row["person_id"].GetSysGuidSafe(),
                        EncounterId = row["enc_id"].GetSysGuidSafe(),
                        EncTimestamp = row["enc_timestamp"].GetDateTime(),
                        ProviderId = row["provider_id"].GetSysGuidSafe(),
                        LocationId = row["location_id"].GetSysGuidSafe(),
                        PayerId = row["payer_id"].GetSysGuidSafe(),
                        PlaceOfService = row["place_of_service"].GetString(),
                        ServiceDate = row["service_date"].GetDateTime(),
                        ServiceItemLibId = row["service_item_lib_id"].GetSysGuidSafe(),
                        ServiceItemId = row["service_item_id"].GetString(),
                        ServiceItemDesc = row["service_item_desc"].GetString(),
                        Cpt4CodeId = row["cpt4_code_id"].GetString(),
                        ModifierId1 = row["modifier_1"].GetString(),
                        ModifierId2 = row["modifier_2"].GetString(),
                        Units = row["units"].GetInt32Safe(),
                        Amount = row["amount"].GetDecimalSafe(),
                        SuppressBillingInd = row["suppress_billing_ind"].GetString(),
                        DeleteIndicator = row["delete_ind"].GetString() == "Y",
                        SourceProductId = row["source_product_id"].GetString(),
                        CreatedBy = row["created_by"].GetInt32Safe(),
                        ModifiedBy = row["modified_by"].GetInt32Safe(),
                        DiagnosisCodeId1 = row["diagnosis_code_id_1"].GetString(),
                        DiagnosisCodeId2 = row["diagnosis_code_id_2"].GetString(),
                        DiagnosisCodeId3 = row["diagnosis_code_id_3"].GetString(),
                        DiagnosisCodeId4 = row["diagnosis_code_id_4"].GetString(),
                        DiagnosisCodeId5 = row["diagnosis_code_id_5"].GetString(),
                        DiagnosisCodeId6 = row["diagnosis_code_id_6"].GetString(),
                        DiagnosisCodeId7 = row["diagnosis_code_id_7"].GetString(),
                        DiagnosisCodeId8 = row["diagnosis_code_id_8"].GetString(),
                        DiagnosisCodeLibId1 = row["diagnosis_code_lib_id_1"].GetSysGuidSafe(),
                        DiagnosisCodeLibId2 = row["diagnosis_code_lib_id_2"].GetSysGuidSafe(),
                        DiagnosisCodeLibId3 = row["diagnosis_code_lib_id_3"].GetSysGuidSafe(),
                        DiagnosisCodeLibId4 = row["diagnosis_code_lib_id_4"].GetSysGuidSafe(),
                        DiagnosisCodeLibId5 = row["diagnosis_code_lib_id_5"].GetSysGuidSafe(),
                        DiagnosisCodeLibId6 = row["diagnosis_code_lib_id_6"].GetSysGuidSafe(),
                        DiagnosisCodeLibId7 = row["diagnosis_code_lib_id_7"].GetSysGuidSafe(),
                        DiagnosisCodeLibId8 = row["diagnosis_code_lib_id_8"].GetSysGuidSafe()
                    });
                }
            }

            // The list is empty when no row matched, never null. Get turns it into a dictionary,
            // and GetByUniqueId into at most one procedure.
            return procedures;
        }
    }
}
