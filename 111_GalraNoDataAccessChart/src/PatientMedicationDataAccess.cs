/*
 * Reads and writes a patient's medication rows and the notes attached to them, using SQL built
 * from two parallel lists, Columns and Values. The two lists are kept in the same order. Insert
 * uses them side by side, Update zips them into SET pairs, and Read selects the same columns back.
 * Parameters supplies a value for every name in Values, plus @userId and @now. Each public method
 * reaches the database through Run, which either borrows the client of a smart transaction or
 * opens and disposes a connection just for the call. A DateTime.MinValue date and a NULL column
 * map to each other in both directions, and booleans are stored as Y/N text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.MedicationMaster;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// A patient's medications in the table patient_medication and their notes in
    /// patient_rx_notes. Each write runs in the smart transaction whose id it is given, or on a
    /// connection of its own when the id is Guid.Empty.
    /// </summary>
    [InProcServiceBehavior]
    public class PatientMedicationDataAccess : InProcServiceBase, IPatientMedicationDataAccess, IPatientMedicationGet
    {
        /// <summary>
        /// Column list shared by Insert, Update and Read. Its order must match Values entry for
        /// entry, because Update splits both on commas and pairs them by position. A new column has
        /// to be added here, at the same position in Values, in Parameters and, to be loaded, in
        /// Read.
        /// </summary>
        private const string Columns =
            "uniq_id, enterprise_id, practice_id, person_id, enc_id, provider_id, location_id, medication_name, brand_name, " +
            "generic_name, generic_ind, generic_allowed_ind, selected_generic_ind, medid, gcn_seqno, hicl_seqno, ndc_id, poe_ostr_id, " +
            "custom_dosage_order_id, sig_desc, rx_special_instruction, rx_quantity, rx_refills, org_refills, refills_left, diagnosis_code, " +
            "start_date, date_stopped, expiration_date, dispense_as_written_ind, prescribed_elsewhere_ind, sample_ind, prn_ind, " +
            "prior_auth_ind, prior_auth_date, last_audit_type, renew_parent_id, source_product_id";

        private const string Values =
            "@uniqId, @enterpriseId, @practiceId, @personId, @encId, @providerId, @locationId, @medicationName, @brandName, " +
            "@genericName, @genericInd, @genericAllowedInd, @selectedGenericInd, @medId, @gcnSeqNo, @hiclSeqNo, @ndcId, @poeOstrId, " +
            "@customDosageOrderId, @sigDesc, @rxSpecialInstruction, @rxQuantity, @rxRefills, @orgRefills, @refillsLeft, @diagnosisCode, " +
            "@startDate, @dateStopped, @expirationDate, @dispenseAsWrittenInd, @prescribedElsewhereInd, @sampleInd, @prnInd, " +
            "@priorAuthInd, @priorAuthDate, @lastAuditType, @renewParentId, @sourceProductId";

        /// <summary>
        /// The person's medications keyed by id: of the session's practice, or of the whole
        /// enterprise when enterpriseChart is true.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Dictionary<Guid, PatientMedication> Get(Guid personId, bool enterpriseChart)
        {
            // The parameters are collected in a list because the practice filter adds a third one
            // only for a practice-level chart.
            var smartParams = new List<SmartParam>();
            // The enterprise always comes from the session, not from the caller, so the result
            // never spans enterprises.
            var whereClause = "enterprise_id = @enterpriseId AND person_id = @personId";
            smartParams.Add(new SmartParam("@enterpriseId", Session.EnterpriseId));
            smartParams.Add(new SmartParam("@personId", personId));
            // When enterpriseChart is false the rows are narrowed to the session's practice. When
            // it is true, rows from every practice of the session's enterprise come back.
            if (!enterpriseChart)
            {
                whereClause += " AND practice_id = @practiceId";
                smartParams.Add(new SmartParam("@practiceId", Session.PracticeId));
            }
            // Runs on a connection of its own. An empty result gives an empty dictionary, and
            // ToDictionary would throw if two rows shared a uniq_id.
            return Run(Guid.Empty, dbClient => Read(dbClient, whereClause, smartParams.ToArray())).ToDictionary(m => m.UniqueId);
        }

        /// <summary>
        /// One medication by its id; null when there is none.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public PatientMedication GetByUniqueId(Guid medicationUniqueId, Guid smartTransactionId)
        {
            // Runs on the transaction's client when the id is not empty. Read returns a list, and
            // FirstOrDefault turns an empty list into null.
            return Run(smartTransactionId, dbClient => Read(dbClient, "uniq_id = @uniqId", new SmartParam("@uniqId", medicationUniqueId))).FirstOrDefault();
        }

        /// <summary>
        /// One note by its id; null when there is none.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public RxNote GetNoteByUniqueId(Guid noteId, Guid smartTransactionId)
        {
            return Run(smartTransactionId, dbClient =>
            {
                // The table is disposed when the block ends, so FirstOrDefault must pull the row
                // inside the using block, before Run returns.
                using (var table = new SmartDataTable("SELECT note_id, medication_id, note_type, note FROM patient_rx_notes WHERE note_id = @noteId", dbClient, new SmartParam("@noteId", noteId)))
                {
                    return table.Cast<SmartRow>().Select(ReadNote).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Stores a new medication by the given user. A medication with no encounter is tied to a
        /// new encounter when canCreateEncounter allows it, and is not stored otherwise. True
        /// when the medication was stored.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool Add(PatientMedication medication, bool canCreateEncounter, string userId, Guid transactionId)
        {
            // Add only forwards to Insert, which Renew shares.
            return Insert(medication, canCreateEncounter, userId, transactionId);
        }

        /// <summary>
        /// Stores the renewal as a new medication under a new id, in the renewal chain the
        /// medication names, and returns that id; Guid.Empty when it was not stored.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Guid Renew(PatientMedication medication, bool canCreateEncounter, string userId, Guid transactionId)
        {
            // The incoming id is kept so it can become the parent of the renewal.
            Guid copiedId = medication.UniqueId;
            // The renewal gets a fresh id on the passed object itself. The caller therefore sees
            // the new UniqueId and RenewParentId after the call, even when Insert does not store
            // the row.
            medication.UniqueId = Guid.NewGuid();
            // Only a medication without a parent becomes the parent, so every renewal in a chain
            // points to the same root. Example: renewing A gives B with parent A, and renewing B
            // gives C with parent A, not B.
            if (medication.RenewParentId == Guid.Empty)
                medication.RenewParentId = copiedId;
            // Insert may also fill in EncounterId on the same object when it creates an encounter.
            return Insert(medication, canCreateEncounter, userId, transactionId) ? medication.UniqueId : Guid.Empty;
        }

        /// <summary>
        /// Writes the medication's values over its stored row. True when the row was there.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool Update(PatientMedication medication, Guid transactionId)
        {
            // Builds the SET list by turning each column and parameter pair into "column =
            // @param". The pairs for uniq_id, enterprise_id and person_id are dropped, so an
            // update never moves a row to another id, enterprise or person. The trailing space in
            // each StartsWith test makes it match the whole column name only; for example,
            // practice_id = @practiceId is kept.
            string set = string.Join(", ", Columns.Split(',').Zip(Values.Split(','), (c, v) => c.Trim() + " = " + v.Trim())
                .Where(s => !s.StartsWith("uniq_id ") && !s.StartsWith("enterprise_id ") && !s.StartsWith("person_id ")));
            // @uniqId still comes from Parameters for the WHERE clause, and @userId there is the
            // session user, used only for modified_by. The result is true when at least one row
            // changed and false when no row has that id.
            return Run(transactionId, dbClient => dbClient.ExecuteNonQuery(
                "UPDATE patient_medication SET " + set + ", modified_by = @userId, modify_timestamp = @now WHERE uniq_id = @uniqId",
                Parameters(medication, Session.UserId.ToString()))) > 0;
        }

        /// <summary>
        /// The text of the medication's latest note; empty when it has none.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public string GetLastNote(Guid uniqueId, Guid personId)
        {
            return Run(Guid.Empty, dbClient =>
            {
                // The join on patient_medication with person_id returns a note only when its
                // medication belongs to the given person. TOP 1, ordered by create_timestamp
                // descending, picks the newest note.
                using (var table = new SmartDataTable(
                    "SELECT TOP 1 n.note FROM patient_rx_notes n INNER JOIN patient_medication m ON m.uniq_id = n.medication_id " +
                    "WHERE n.medication_id = @medicationId AND m.person_id = @personId ORDER BY n.create_timestamp DESC",
                    dbClient, new SmartParam("@medicationId", uniqueId), new SmartParam("@personId", personId)))
                {
                    // When no note matches, FirstOrDefault yields null and the result becomes an
                    // empty string.
                    return table.Cast<SmartRow>().Select(r => r["note"].GetString()).FirstOrDefault() ?? string.Empty;
                }
            });
        }

        /// <summary>
        /// Stores a note on a medication, by the session's user.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void AddNote(RxNote note, Guid transactionId)
        {
            // A note without an id gets a new one here, but that id is not written back to the
            // note object. A null text is stored as an empty string, and the timestamp is this
            // process's local time from DateTime.Now.
            Run(transactionId, dbClient => dbClient.ExecuteNonQuery(
                "INSERT INTO patient_rx_notes (note_id, medication_id, note_type, note, created_by, create_timestamp) " +
                "VALUES (@noteId, @medicationId, @noteType, @note, @createdBy, @now)",
                new SmartParam("@noteId", note.NoteId == Guid.Empty ? Guid.NewGuid() : note.NoteId),
                new SmartParam("@medicationId", note.MedicationId),
                new SmartParam("@noteType", (int)note.NoteType),
                new SmartParam("@note", note.Note ?? string.Empty),
                new SmartParam("@createdBy", Session.UserId),
                new SmartParam("@now", DateTime.Now)));
        }

        /// <summary>
        /// True while the medication id is in the drug database.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool IsMedicationAvailable(int medId)
        {
            // Counts the matching rows of fdb_medication on a connection of its own. Any count
            // above zero means the medication is available.
            return Run(Guid.Empty, dbClient => Convert.ToInt32(dbClient.ExecuteScalar(
                "SELECT COUNT(*) FROM fdb_medication WHERE medid = @medId", new SmartParam("@medId", medId)))) > 0;
        }

        /// <summary>
        /// Sets the patient's "no active medications" flag (Y/N) in the practice.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void SetNoActiveMedsInd(Guid personId, string practiceId, string flag, Guid transactionid)
        {
            // Updates the patient_ rows of the person in the given practice, storing the flag
            // exactly as passed. When no row matches, nothing changes.
            Run(transactionid, dbClient => dbClient.ExecuteNonQuery(
                "UPDATE patient_ SET NoActiveMeds = @flag WHERE person_id = @personId AND practice_id = @practiceId",
                new SmartParam("@flag", flag), new SmartParam("@personId", personId), new SmartParam("@practiceId", practiceId)));
        }

        /// <summary>
        /// Shared by Add and Renew. If EncounterId is empty, the insert either stops and returns
        /// false before any database work, or first creates an encounter under the same transaction
        /// id. In the second case the new encounter's id is written into the medication before the
        /// parameters are built.
        /// </summary>
        private bool Insert(PatientMedication medication, bool canCreateEncounter, string userId, Guid transactionId)
        {
            if (medication.EncounterId == Guid.Empty)
            {
                if (!canCreateEncounter)
                    return false;
                // The in-process encounter service is created for this one Add call and disposed
                // right after it.
                using (var encounters = new InProcService<EncounterHistoryDataAccess, IEncounterHistoryDataAccess>())
                {
                    // The encounter copies the medication's enterprise, practice, person,
                    // location, provider and source product, and is marked clinical. The
                    // medication keeps whatever EncounterId the Add result carries.
                    medication.EncounterId = encounters.Proxy.Add(new PatientEncounter
                    {
                        EncounterId = Guid.NewGuid(),
                        EnterpriseId = medication.EnterpriseId,
                        PracticeId = medication.PracticeId,
                        PersonId = medication.PersonId,
                        LocationId = medication.LocationId,
                        RenderingProviderId = medication.ProviderId,
                        ClinicalIndicator = true,
                        SourceProductId = medication.SourceProductId
                    }, new EncounterAddSettings(), transactionId).EncounterId;
                }
            }

            // Writes every column in Columns plus the created and modified stamps. Both stamps use
            // the same @userId and @now, so a new row starts with its modified values equal to its
            // created values. True when a row was inserted.
            return Run(transactionId, dbClient => dbClient.ExecuteNonQuery(
                "INSERT INTO patient_medication (" + Columns + ", created_by, create_timestamp, modified_by, modify_timestamp) " +
                "VALUES (" + Values + ", @userId, @now, @userId, @now)",
                Parameters(medication, userId))) > 0;
        }

        /// <summary>
        /// With a non-empty id, the work runs on the client the transaction manager holds for that
        /// transaction, and that client is not disposed here. With Guid.Empty, a new client on the
        /// main database is opened and disposed after the work. The work must therefore finish
        /// reading its results before it returns, which is why callers use ToList, FirstOrDefault
        /// or a scalar inside the lambda.
        /// </summary>
        private static T Run<T>(Guid smartTransactionId, Func<DatabaseClient, T> work)
        {
            if (smartTransactionId != Guid.Empty)
                return work(SmartTransactionManager.GetDatabaseClient(smartTransactionId));
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                return work(dbClient);
        }

        /// <summary>
        /// Selects Columns plus create_timestamp under the caller's WHERE text, which may only use
        /// the parameters passed along with it. A Y/N column becomes true only for exactly "Y"; any
        /// other text gives false. Dates go through Date, so a NULL date becomes DateTime.MinValue.
        /// </summary>
        private static List<PatientMedication> Read(DatabaseClient dbClient, string whereClause, params SmartParam[] parameters)
        {
            using (var table = new SmartDataTable("SELECT " + Columns + ", create_timestamp FROM patient_medication WHERE " + whereClause, dbClient, parameters))
            {
                return table.Cast<SmartRow>().Select(row => new PatientMedication
                {
                    UniqueId = row["uniq_id"].GetSysGuid(),
                    EnterpriseId = row["enterprise_id"].GetString(),
                    PracticeId = row["practice_id"].GetString(),
                    PersonId = row["person_id"].GetSysGuid(),
                    EncounterId = row["enc_id"].GetSysGuidSafe(),
                    ProviderId = row["provider_id"].GetSysGuidSafe(),
                    LocationId = row["location_id"].GetSysGuidSafe(),
                    MedicationName = row["medication_name"].GetString(),
                    BrandName = row["brand_name"].GetString(),
                    GenericName = row["generic_name"].GetString(),
                    GenericIndicator = row["generic_ind"].GetString() == "Y",
                    IsGenericAllowed = row["generic_allowed_ind"].GetString() == "Y",
                    IsGenericSelected = row["selected_generic_ind"].GetString() == "Y",
                    MedIdFromPatientMedication = row["medid"].GetInt32Safe(),
                    GCN_SeqNo = row["gcn_seqno"].GetInt32Safe(),
                    HICLSeqNo = row["hicl_seqno"].GetInt32Safe(),
                    NDC_ID = row["ndc_id"].GetString(),
                    POEOStrId = row["poe_ostr_id"].GetInt32Safe(),
                    CustomDosageId = row["custom_dosage_order_id"].GetSysGuidSafe(),
                    SigDescription = row["sig_desc"].GetString(),
                    RxSpecialInstruction = row["rx_special_instruction"].GetString(),
                    RXQuantity = row["rx_quantity"].GetString(),
                    RXRefills = row["rx_refills"].GetString(),
                    OrgRefills = row["org_refills"].GetString(),
                    RefillsLeft = row["refills_left"].GetString(),
                    DiagnosisCode = row["diagnosis_code"].GetString(),
                    StartDate = Date(row["start_date"]),
                    StopDate = Date(row["date_stopped"]),
                    ExpirationDate = Date(row["expiration_date"]),
                    CreatedWhen = Date(row["create_timestamp"]),
                    DispenseAsWritten = row["dispense_as_written_ind"].GetString() == "Y",
                    IsPrescribedElse = row["prescribed_elsewhere_ind"].GetString() == "Y",
                    IsSample = row["sample_ind"].GetString() == "Y",
                    PRNIndicator = row["prn_ind"].GetString() == "Y",
                    PriorAuthorizationIndicator = row["prior_auth_ind"].GetString() == "Y",
                    PriorAuthorizationDate = Date(row["prior_auth_date"]),
                    LastAuditType = row["last_audit_type"].GetString(),
                    RenewParentId = row["renew_parent_id"].GetSysGuidSafe(),
                    SourceProductId = row["source_product_id"].GetString()
                }).ToList();
            }
        }

        /// <summary>
        /// note_type is cast straight to RxNoteTypeId, so a stored number outside the enum still
        /// yields a value without an error.
        /// </summary>
        private static RxNote ReadNote(SmartRow row)
        {
            return new RxNote
            {
                NoteId = row["note_id"].GetSysGuid(),
                MedicationId = row["medication_id"].GetSysGuid(),
                NoteType = (RxNoteTypeId)row["note_type"].GetInt32Safe(),
                Note = row["note"].GetString()
            };
        }

        /// <summary>
        /// The reading half of the date mapping: a NULL column becomes DateTime.MinValue, which
        /// Date(DateTime) turns back into NULL, so an absent date survives a read and write round
        /// trip.
        /// </summary>
        private static DateTime Date(SmartValue value)
        {
            return value.IsNull ? DateTime.MinValue : value.GetDateTime();
        }

        private static SmartParam[] Parameters(PatientMedication m, string userId)
        {
            return new[]
            {
                new SmartParam("@uniqId", m.UniqueId),
                new SmartParam("@enterpriseId", m.EnterpriseId),
                new SmartParam("@practiceId", m.PracticeId),
                new SmartParam("@personId", m.PersonId),
                new SmartParam("@encId", m.EncounterId),
                new SmartParam("@providerId", m.ProviderId),
                new SmartParam("@locationId", m.LocationId),
                new SmartParam("@medicationName", m.MedicationName),
                new SmartParam("@brandName", m.BrandName),
                new SmartParam("@genericName", m.GenericName),
                new SmartParam("@genericInd", YesNo(m.GenericIndicator)),
                new SmartParam("@genericAllowedInd", YesNo(m.IsGenericAllowed)),
                new SmartParam("@selectedGenericInd", YesNo(m.IsGenericSelected)),
                new SmartParam("@medId", m.MedIdFromPatientMedication),
                new SmartParam("@gcnSeqNo", m.GCN_SeqNo),
                new SmartParam("@hiclSeqNo", m.HICLSeqNo),
                new SmartParam("@ndcId", m.NDC_ID),
                new SmartParam("@poeOstrId", m.POEOStrId),
                new SmartParam("@customDosageOrderId", m.CustomDosageId),
                new SmartParam("@sigDesc", m.SigDescription),
                new SmartParam("@rxSpecialInstruction", m.RxSpecialInstruction),
                new SmartParam("@rxQuantity", m.RXQuantity),
                new SmartParam("@rxRefills", m.RXRefills),
                new SmartParam("@orgRefills", m.OrgRefills),
                new SmartParam("@refillsLeft", m.RefillsLeft),
                new SmartParam("@diagnosisCode", m.DiagnosisCode),
                new SmartParam("@startDate", Date(m.StartDate)),
                new SmartParam("@dateStopped", Date(m.StopDate)),
                new SmartParam("@expirationDate", Date(m.ExpirationDate)),
                new SmartParam("@dispenseAsWrittenInd", YesNo(m.DispenseAsWritten)),
                new SmartParam("@prescribedElsewhereInd", YesNo(m.IsPrescribedElse)),
                new SmartParam("@sampleInd", YesNo(m.IsSample)),
                new SmartParam("@prnInd", YesNo(m.PRNIndicator)),
                new SmartParam("@priorAuthInd", YesNo(m.PriorAuthorizationIndicator)),
                new SmartParam("@priorAuthDate", Date(m.PriorAuthorizationDate)),
                new SmartParam("@lastAuditType", m.LastAuditType),
                new SmartParam("@renewParentId", m.RenewParentId),
                new SmartParam("@sourceProductId", m.SourceProductId),
                new SmartParam("@userId", userId),
                new SmartParam("@now", DateTime.Now)
            };
        }

        /// <summary>
        /// DateTime.MinValue means no date and is stored as NULL.
        /// </summary>
        private static object Date(DateTime value)
        {
            // Example: an unset StopDate, whose default is DateTime.MinValue, is written as NULL;
            // any other date is written unchanged.
            return value == DateTime.MinValue ? (object)DBNull.Value : value;
        }

        private static string YesNo(bool value)
        {
            // The counterpart of Read's test for "Y": true is stored as Y and false as N.
            return value ? "Y" : "N";
        }
    }
}
