/*
 * Serves the e-prescribing refill workflow against the main database. It reads pending refill
 * requests, their incoming SureScripts message and their details, renews a medication from an old
 * row, and writes to the message history, the outgoing queue, the sent-medication audit, the task
 * list and the patient e-mail records. Each operation opens its own DatabaseClient and disposes it
 * on return, and none takes a transaction id, so a workflow that renews, records history and
 * completes a task performs separate writes. Most writes stamp Session.UserId and the database
 * server's getdate().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.ErxRefills;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.Erx
{
    /// <summary>
    /// E-prescribing data: the pharmacies' refill requests in the table erx_refill_request with their
    /// incoming SureScripts messages (surescripts_msg_import), the message history (erx_history),
    /// the queue of outgoing messages (surescripts_msg_export), the audit of sent medications and
    /// the patient notices of refill decisions.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IErxDataAccess
    {
        /// <summary>
        /// Pending means a status that is NULL or is neither A nor D.
        /// </summary>
        [OperationContract]
        int GetPendingRefillsCount(Guid personId, Guid providerId);

        [OperationContract]
        IEnumerable<RefillRequest> GetPendingRefills(Guid personId, Guid providerId);

        [OperationContract]
        RequestMessage GetRequestMessage(Guid requestId);

        [OperationContract]
        ErxRefillDetails GetErxRefillDetails(Guid requestId);

        /// <summary>
        /// Matches on person and NDC, not on a medication id.
        /// </summary>
        [OperationContract]
        Guid GetRefillMedicationUniqueId(Guid personId, string ndcId);

        [OperationContract]
        Guid RenewMedication(Guid medicationUniqueId, int refills, Guid encounterId, Guid durAuditId, string quantity, Guid providerId);

        [OperationContract]
        string GetUserProviderRelationship(Guid providerId);

        /// <summary>
        /// orderId may be null and is stored as an empty string.
        /// </summary>
        [OperationContract]
        void AddToErxHistory(string enrollmentType, string messageType, string xml, Guid messageId, Guid pharmacyId, Guid providerId, Guid personId, string orderId);

        [OperationContract]
        void UpdateErxHistory(Guid requestId, string messageType, string xml);

        [OperationContract]
        void AddToSureScriptsMsgExport(string xml, string messageType, Guid messageId, string status);

        [OperationContract]
        void AuditSentMedication(PatientMedication medication, Guid pharmacyId, string pharmacyName, Guid messageId);

        [OperationContract]
        void UpdateErxRefillRequest(Guid requestId, Guid responseMessageId);

        /// <summary>
        /// Setting status to A or D takes the request out of the pending count and list.
        /// </summary>
        [OperationContract]
        void UpdateErxRefillRequestStatus(Guid requestId, Guid emailId, string status);

        [OperationContract]
        bool IsWorkflowTaskAccepted(Guid workflowTaskId);

        [OperationContract]
        void CompleteErxRefillRequestWorkflowTask(Guid workflowTaskId);

        [OperationContract]
        void AddPatientEmail(ErxPatientEmail patientEmail);
    }

    [InProcServiceBehavior]
    public class ErxDataAccess : InProcServiceBase, IErxDataAccess
    {
        /// <summary>
        /// SQL fragment for an undecided request: a NULL status, or any status other than A and D.
        /// GetPendingRefills splices it into its WHERE clause, while GetPendingRefillsCount spells
        /// out the same condition inline, so both must change together to keep the count and the
        /// list in step.
        /// </summary>
        private const string Pending = "(status IS NULL OR status NOT IN ('A', 'D'))";

        /// <summary>
        /// The number of the person's refill requests to the provider that are neither approved
        /// (status A) nor denied (status D).
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public int GetPendingRefillsCount(Guid personId, Guid providerId)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // COUNT(*) is converted with Convert.ToInt32 and is zero when nothing is pending.
                return Convert.ToInt32(dbClient.ExecuteScalar(
                    "SELECT COUNT(*) FROM erx_refill_request WHERE person_id = @personId AND provider_id = @providerId AND (status IS NULL OR status NOT IN ('A', 'D'))",
                    new SmartParam("@personId", personId), new SmartParam("@providerId", providerId)));
            }
        }

        /// <summary>
        /// The same pending requests as GetPendingRefillsCount counts, oldest first.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<RefillRequest> GetPendingRefills(Guid personId, Guid providerId)
        {
            // The client and the table are both disposed when the method returns, so ToList reads
            // the rows before that happens.
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var table = new SmartDataTable(
                "SELECT request_id, workflow_task_id FROM erx_refill_request WHERE person_id = @personId AND provider_id = @providerId AND " + Pending + " ORDER BY create_timestamp",
                dbClient, new SmartParam("@personId", personId), new SmartParam("@providerId", providerId)))
            {
                // Only the request and task ids are loaded; GetErxRefillDetails supplies the rest.
                return table.Cast<SmartRow>().Select(r => new RefillRequest { RequestId = r["request_id"].GetSysGuid(), WorkflowTaskId = r["workflow_task_id"].GetSysGuidSafe() }).ToList();
            }
        }

        /// <summary>
        /// The incoming SureScripts message of a refill request and the format it is in (Legacy for
        /// the versions before 8, else Version8); null when the request or its message is missing.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public RequestMessage GetRequestMessage(Guid requestId)
        {
            // The inner JOIN drops a request whose message_id has no row in
            // surescripts_msg_import, which is why a missing message also gives null.
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var table = new SmartDataTable(
                "SELECT m.msg_version, m.msg_xml FROM erx_refill_request r JOIN surescripts_msg_import m ON m.message_id = r.message_id WHERE r.request_id = @requestId",
                dbClient, new SmartParam("@requestId", requestId)))
            {
                // A version text beginning with "7" is Legacy, and anything else is Version8; for
                // example, "7.1" gives Legacy and "8.0" gives Version8. Only the first row is
                // used.
                return table.Cast<SmartRow>().Select(r => new RequestMessage
                {
                    Type = r["msg_version"].GetString().StartsWith("7") ? GalraNo.Contract.Erx.enumEnrollmentType.Legacy : GalraNo.Contract.Erx.enumEnrollmentType.Version8,
                    Message = r["msg_xml"].GetString()
                }).FirstOrDefault();
            }
        }

        /// <summary>
        /// A refill request with what the pharmacy asked for and the pharmacy's name, address and
        /// phone; null when there is no such request.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ErxRefillDetails GetErxRefillDetails(Guid requestId)
        {
            // The LEFT JOIN keeps the request even when its pharmacy is not in pharmacy_mstr; the
            // pharmacy columns then come back NULL.
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var table = new SmartDataTable(
                "SELECT r.message_id, r.person_id, r.provider_id, r.pharmacy_id, r.ndc_id, r.dea_class, r.requested_med, r.sig, r.requested_amount, r.days_supply, " +
                "r.requested_refill_quantity, r.last_fill_date, r.notes, r.create_timestamp, p.name, p.address_line_1, p.city, p.state, p.zip, p.phone " +
                "FROM erx_refill_request r LEFT JOIN pharmacy_mstr p ON p.pharmacy_id = r.pharmacy_id WHERE r.request_id = @requestId",
                dbClient, new SmartParam("@requestId", requestId)))
            {
                // Amounts, days supply, refill quantity and last fill date are read as strings
                // with no parsing here. create_timestamp is read with GetDateTime, with no NULL
                // check.
                return table.Cast<SmartRow>().Select(r => new ErxRefillDetails
                {
                    MessageId = r["message_id"].GetSysGuidSafe(),
                    PersonId = r["person_id"].GetSysGuid(),
                    ProviderId = r["provider_id"].GetSysGuid(),
                    PharmacyId = r["pharmacy_id"].GetSysGuidSafe(),
                    NdcId = r["ndc_id"].GetString(),
                    DeaClass = r["dea_class"].GetString(),
                    RequestedMed = r["requested_med"].GetString(),
                    Sig = r["sig"].GetString(),
                    RequestedAmount = r["requested_amount"].GetString(),
                    DaysSupply = r["days_supply"].GetString(),
                    RequestedRefillQuantity = r["requested_refill_quantity"].GetString(),
                    LastFillDate = r["last_fill_date"].GetString(),
                    Notes = r["notes"].GetString(),
                    CreateTimestamp = r["create_timestamp"].GetDateTime(),
                    PharmacyName = r["name"].GetString(),
                    PharmacyAddressLine1 = r["address_line_1"].GetString(),
                    PharmacyCity = r["city"].GetString(),
                    PharmacyState = r["state"].GetString(),
                    PharmacyZip = r["zip"].GetString(),
                    PharmacyPhone = r["phone"].GetString()
                }).FirstOrDefault();
            }
        }

        /// <summary>
        /// The person's latest medication of the NDC; Guid.Empty when there is none.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Guid GetRefillMedicationUniqueId(Guid personId, string ndcId)
        {
            // When the person has several medications with the NDC, TOP 1 ordered by
            // create_timestamp descending returns the one created last.
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var table = new SmartDataTable(
                "SELECT TOP 1 uniq_id FROM patient_medication WHERE person_id = @personId AND ndc_id = @ndcId ORDER BY create_timestamp DESC",
                dbClient, new SmartParam("@personId", personId), new SmartParam("@ndcId", ndcId)))
            {
                // No matching row gives Guid.Empty.
                return table.Count == 0 ? Guid.Empty : table[0]["uniq_id"].GetSysGuid();
            }
        }

        /// <summary>
        /// Renews a medication for a refill: a copy written today in the encounter by the provider,
        /// with the given refills and quantity, whose parent is the old one; the old one stops today.
        /// Gives the new medication's id, or Guid.Empty when the old one is not found.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Guid RenewMedication(Guid medicationUniqueId, int refills, Guid encounterId, Guid durAuditId, string quantity, Guid providerId)
        {
            // Columns carried over unchanged from the old row. The prescribing fields (encounter,
            // provider, quantity, refills, start date, parent, audit type and creator) are set
            // fresh. Stop, expiration and prior-authorization columns are not listed, so the new
            // row gets the table's defaults for them.
            const string Copied =
                "enterprise_id, practice_id, person_id, location_id, medication_name, brand_name, generic_name, generic_ind, generic_allowed_ind, " +
                "selected_generic_ind, medid, gcn_seqno, hicl_seqno, ndc_id, poe_ostr_id, custom_dosage_order_id, sig_desc, rx_special_instruction, " +
                "diagnosis_code, dispense_as_written_ind, prescribed_elsewhere_ind, sample_ind, prn_ind, source_product_id";
            // The id is made before the insert so it can be returned.
            var newId = Guid.NewGuid();
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // INSERT ... SELECT copies the old row in one statement. @refills fills
                // rx_refills, org_refills and refills_left alike, so refills 3 stores "3" in all
                // three. renew_parent_id takes the old row's own uniq_id, unlike
                // PatientMedicationDataAccess.Renew, which keeps an existing parent.
                int added = dbClient.ExecuteNonQuery(
                    "INSERT INTO patient_medication (uniq_id, enc_id, provider_id, rx_quantity, rx_refills, org_refills, refills_left, start_date, renew_parent_id, last_audit_type, created_by, create_timestamp, " + Copied + ") " +
                    "SELECT @newId, @encId, @providerId, @quantity, @refills, @refills, @refills, getdate(), uniq_id, 'Renewed', @userId, getdate(), " + Copied +
                    " FROM patient_medication WHERE uniq_id = @oldId",
                    new SmartParam("@newId", newId), new SmartParam("@encId", encounterId), new SmartParam("@providerId", providerId),
                    new SmartParam("@quantity", quantity), new SmartParam("@refills", refills.ToString()),
                    new SmartParam("@userId", Session.UserId.ToString()), new SmartParam("@oldId", medicationUniqueId));
                // Zero rows inserted means no row has the old id, and the old row is then left as
                // it was.
                if (added == 0)
                {
                    return Guid.Empty;
                }

                // The old medication is stopped only after the copy succeeded, as a second
                // statement on the same client.
                dbClient.ExecuteNonQuery(
                    "UPDATE patient_medication SET date_stopped = getdate(), modified_by = @userId, modify_timestamp = getdate() WHERE uniq_id = @oldId",
                    new SmartParam("@userId", Session.UserId.ToString()), new SmartParam("@oldId", medicationUniqueId));
            }

            return newId;
        }

        /// <summary>
        /// How the session's user stands to the provider: SELF when the user is the provider, else
        /// the recorded relationship, AGENT when none is recorded.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public string GetUserProviderRelationship(Guid providerId)
        {
            // Looks up the pair of session user and provider. With no row the answer is AGENT;
            // otherwise it is the stored relationship text from the first row.
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var table = new SmartDataTable(
                "SELECT relationship FROM erx_user_provider_xref WHERE user_id = @userId AND provider_id = @providerId",
                dbClient, new SmartParam("@userId", Session.UserId), new SmartParam("@providerId", providerId)))
            {
                return table.Count == 0 ? "AGENT" : table[0]["relationship"].GetString();
            }
        }

        /// <summary>
        /// Records a message sent or received in the e-prescribing history.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void AddToErxHistory(string enrollmentType, string messageType, string xml, Guid messageId, Guid pharmacyId, Guid providerId, Guid personId, string orderId)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // history_id is new on every call, so recording the same message twice makes two
                // rows.
                dbClient.ExecuteNonQuery(
                    "INSERT INTO erx_history (history_id, enrollment_type, msg_type, msg_xml, message_id, pharmacy_id, provider_id, person_id, order_id, created_by, create_timestamp) " +
                    "VALUES (@historyId, @enrollmentType, @messageType, @xml, @messageId, @pharmacyId, @providerId, @personId, @orderId, @userId, getdate())",
                    new SmartParam("@historyId", Guid.NewGuid()), new SmartParam("@enrollmentType", enrollmentType), new SmartParam("@messageType", messageType),
                    new SmartParam("@xml", xml), new SmartParam("@messageId", messageId), new SmartParam("@pharmacyId", pharmacyId),
                    new SmartParam("@providerId", providerId), new SmartParam("@personId", personId), new SmartParam("@orderId", orderId ?? string.Empty),
                    new SmartParam("@userId", Session.UserId));
            }
        }

        /// <summary>
        /// Records the response to a refill request on the history row of the request's message.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void UpdateErxHistory(Guid requestId, string messageType, string xml)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // Finds the history row through the request's message_id. When the request is
                // missing or has no message_id, the subquery yields NULL, the comparison matches
                // nothing, and no row changes.
                dbClient.ExecuteNonQuery(
                    "UPDATE erx_history SET response_msg_type = @messageType, response_xml = @xml, modify_timestamp = getdate() " +
                    "WHERE message_id = (SELECT message_id FROM erx_refill_request WHERE request_id = @requestId)",
                    new SmartParam("@messageType", messageType), new SmartParam("@xml", xml), new SmartParam("@requestId", requestId));
            }
        }

        /// <summary>
        /// Queues an outgoing SureScripts message with its status (P = pending).
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void AddToSureScriptsMsgExport(string xml, string messageType, Guid messageId, string status)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // export_id is new on every call, and the status is stored exactly as passed.
                dbClient.ExecuteNonQuery(
                    "INSERT INTO surescripts_msg_export (export_id, message_id, msg_type, msg_xml, status, create_timestamp) VALUES (@exportId, @messageId, @messageType, @xml, @status, getdate())",
                    new SmartParam("@exportId", Guid.NewGuid()), new SmartParam("@messageId", messageId), new SmartParam("@messageType", messageType),
                    new SmartParam("@xml", xml), new SmartParam("@status", status));
            }
        }

        /// <summary>
        /// Records that a medication was sent to a pharmacy in the message.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void AuditSentMedication(PatientMedication medication, Guid pharmacyId, string pharmacyName, Guid messageId)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // Only the medication's id, person, name and NDC are copied, together with the
                // pharmacy name the caller gives. The audit row keeps those values as they were
                // when the message was sent.
                dbClient.ExecuteNonQuery(
                    "INSERT INTO erx_sent_medication_audit (audit_id, uniq_id, person_id, medication_name, ndc_id, pharmacy_id, pharmacy_name, message_id, created_by, create_timestamp) " +
                    "VALUES (@auditId, @uniqId, @personId, @medicationName, @ndcId, @pharmacyId, @pharmacyName, @messageId, @userId, getdate())",
                    new SmartParam("@auditId", Guid.NewGuid()), new SmartParam("@uniqId", medication.UniqueId), new SmartParam("@personId", medication.PersonId),
                    new SmartParam("@medicationName", medication.MedicationName), new SmartParam("@ndcId", medication.NDC_ID),
                    new SmartParam("@pharmacyId", pharmacyId), new SmartParam("@pharmacyName", pharmacyName), new SmartParam("@messageId", messageId),
                    new SmartParam("@userId", Session.UserId));
            }
        }

        /// <summary>
        /// Links a refill request to the message that answered it.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void UpdateErxRefillRequest(Guid requestId, Guid responseMessageId)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // Overwrites any response id recorded earlier for the request.
                dbClient.ExecuteNonQuery(
                    "UPDATE erx_refill_request SET response_message_id = @messageId WHERE request_id = @requestId",
                    new SmartParam("@messageId", responseMessageId), new SmartParam("@requestId", requestId));
            }
        }

        /// <summary>
        /// Sets a refill request's status (A = approved, D = denied) and the patient notice sent.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void UpdateErxRefillRequestStatus(Guid requestId, Guid emailId, string status)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // status and email_id are set together. Once the status is A or D, the request
                // leaves the Pending set read by GetPendingRefillsCount and GetPendingRefills.
                dbClient.ExecuteNonQuery(
                    "UPDATE erx_refill_request SET status = @status, email_id = @emailId WHERE request_id = @requestId",
                    new SmartParam("@status", status), new SmartParam("@emailId", emailId), new SmartParam("@requestId", requestId));
            }
        }

        /// <summary>
        /// Whether the refill request's task is already completed.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public bool IsWorkflowTaskAccepted(Guid workflowTaskId)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // True when any user_todo_list row with the task id has task_completed = 'Y'; a
                // task that is missing gives false.
                return Convert.ToInt32(dbClient.ExecuteScalar(
                    "SELECT COUNT(*) FROM user_todo_list WHERE task_id = @taskId AND task_completed = 'Y'",
                    new SmartParam("@taskId", workflowTaskId))) > 0;
            }
        }

        /// <summary>
        /// Completes the refill request's task.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void CompleteErxRefillRequestWorkflowTask(Guid workflowTaskId)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // Marks every row with the task id as completed, after which
                // IsWorkflowTaskAccepted returns true. A repeated call only restamps modified_by
                // and modify_timestamp.
                dbClient.ExecuteNonQuery(
                    "UPDATE user_todo_list SET task_completed = 'Y', modified_by = @userId, modify_timestamp = getdate() WHERE task_id = @taskId",
                    new SmartParam("@userId", Session.UserId), new SmartParam("@taskId", workflowTaskId));
            }
        }

        /// <summary>
        /// Files the patient notice of a refill decision with the person's e-mails.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void AddPatientEmail(ErxPatientEmail patientEmail)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // The file path is split in two: the file name goes to email_file and the
                // directory to location, so a path out\n1.eml stores n1.eml and out. The
                // description is always "Medication Renewal Request", sub_location is empty, and
                // StoreAsBlob is stored as Y or N.
                dbClient.ExecuteNonQuery(
                    "INSERT INTO patient_email (email_id, enterprise_id, practice_id, person_id, enc_id, email_desc, email_file, location, sub_location, store_as_blob_ind, blob_dsn, created_by, create_timestamp) " +
                    "VALUES (@emailId, @enterpriseId, @practiceId, @personId, @encId, 'Medication Renewal Request', @emailFile, @location, '', @storeAsBlob, @blobDsn, @userId, getdate())",
                    new SmartParam("@emailId", patientEmail.EmailId), new SmartParam("@enterpriseId", patientEmail.Enterprise), new SmartParam("@practiceId", patientEmail.Practice),
                    new SmartParam("@personId", patientEmail.PersonId), new SmartParam("@encId", patientEmail.EncounterId),
                    new SmartParam("@emailFile", System.IO.Path.GetFileName(patientEmail.EmailFilePath)), new SmartParam("@location", System.IO.Path.GetDirectoryName(patientEmail.EmailFilePath)),
                    new SmartParam("@storeAsBlob", patientEmail.StoreAsBlob ? "Y" : "N"), new SmartParam("@blobDsn", patientEmail.BlobDSN), new SmartParam("@userId", patientEmail.UserId));
            }
        }
    }
}
