/*
 * Reads drug utilization review data from the main database and writes one audit record. The reads
 * cover a patient's allergies, geriatric and pediatric precautions for a GCN sequence number,
 * drug-to-allergy mappings, drug-drug interactions, contraindications and a provider's audit
 * override comments. Each public method builds a parameter list and a SQL string, opens its own
 * DatabaseClient from Settings, and fills an EntityHelper or list inside nested using blocks
 * before returning it. The class holds no fields, so the methods share no state and can be called
 * in any order. Interaction rows are enriched with monograph text by a private helper that runs
 * further queries per row, and the audit write can join an existing transaction by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.Data;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;
namespace GalraNo.DataAccess.DrugUtilizationReview
{
    /// <summary>
    /// In-process service implementation of IDrugUtilizationReviewDataAccess; every query method
    /// opens and disposes its own connection, so no call depends on an earlier one.
    /// </summary>
    [InProcServiceBehavior]
    public class DrugUtilizationReviewDataAccess : InProcServiceBase,
        IDrugUtilizationReviewDataAccess
    {
        #region Public Methods
        #region GetIneffectiveAllergies(personId)
        /// <summary>
        /// Returns the patient's patient_allergy rows whose allergy_type_id is 6 or 9, with
        /// DISTINCT removing repeated rows; a person with no matching rows yields an empty result
        /// rather than an error from the query.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<PatientAllergy> GetIneffectiveAllergies(
            Guid personId)
        {
            IEnumerable<PatientAllergy> allergies = null;
            // The parameter name must match the @person_id placeholder in the WHERE clause
            // exactly, or the value will not be bound.
            List<SmartParam> smartParams = new List<SmartParam>();
            smartParams.Add(new SmartParam("@person_id", personId, ParameterDirection.Input));
            StringBuilder query = new StringBuilder();
            query.Append("SELECT DISTINCT pa.uniq_id, ");
            query.Append(" pa.enterprise_id,");
            query.Append(" pa.practice_id,");
            query.Append(" pa.location_id,");
            query.Append(" pa.provider_id,");
            query.Append(" pa.person_id,");
            query.Append(" pa.enc_id,");
            query.Append(" pa.date_onset,");
            query.Append(" pa.allergy_id,");
            query.Append(" pa.allergy_type_id,");
            // These four columns are selected as null under their own names, so the result still
            // carries drug_allergy_id, description, note and snomed_concept_id while their values
            // stay empty.
            query.Append(" null as drug_allergy_id,");
            query.Append(" null as description,");
            query.Append(" null as note,");
            query.Append(" null as snomed_concept_id,");
            query.Append(" pa.allergy_type,");
            query.Append(" pa.rxn_desc,");
            query.Append(" pa.date_resolved,");
            query.Append(" pa.allergy_comment,");
            query.Append(" pa.created_by,");
            query.Append(" pa.create_timestamp,");
            query.Append(" pa.modified_by,");
            query.Append(" pa.modify_timestamp,");
            query.Append(" pa.create_timestamp_tz,");
            query.Append(" pa.modify_timestamp_tz ");
            query.Append("FROM patient_allergy pa ");
            // person_id and allergy_type_id are unqualified here, which resolves to pa because
            // patient_allergy is the only table in FROM.
            query.Append("WHERE person_id = @person_id AND allergy_type_id IN (6, 9) ");

            // The client is built from the process instance and the main database driver and
            // connection string; both using blocks end before the return.
            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (SmartDataTable sdt = new SmartDataTable(query.ToString(),
                    client, smartParams.ToArray()))
                {
                    // The EntityHelper is constructed inside the inner using block, while the
                    // SmartDataTable is still undisposed.
                    allergies = new EntityHelper<PatientAllergy>(sdt);
                }
            }
            return allergies;
        }
        #endregion GetIneffectiveAllergies(personId)

        #region GetGeriatricPrecautions(gcnSeqNo)
        /// <summary>
        /// Retrieves geriatric precautions by GCN_SEQNO from rGERIGC0, data returned from rGERIMA0
        /// </summary>
        /// <param name="gcnSeqNo">GCN sequence number of the drug</param>
        /// <returns>A list of geriatric precautions</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<GeriatricPrecaution> GetGeriatricPrecautions(int gcnSeqNo)
        {
            IEnumerable<GeriatricPrecaution> precautions = null;

            // SmartParams 
            List<SmartParam> smartParams = new List<SmartParam>();
            // The GCN sequence number is bound as a parameter rather than concatenated into the
            // SQL text.
            smartParams.Add(new SmartParam("@gcn_seqno",
                gcnSeqNo, System.Data.ParameterDirection.Input));

            StringBuilder query = new StringBuilder();
            // The subquery collects every geri_code mapped to the GCN in rgerigc0, and the outer
            // query returns each rgerima0 row whose geri_code is in that set; because IN is used,
            // a code mapped twice to the same GCN does not duplicate the master rows.
            query.Append("SELECT geri_code, geri_desc, geri_sl, geri_rnl, geri_hep, geri_card, geri_pulm, ");
            query.Append("geri_neur, geri_end, geri_cmnt ");
            query.Append("FROM rgerima0 ");
            query.Append("WHERE geri_code IN ");
            query.Append("(SELECT geri_code FROM rgerigc0 WHERE gcn_seqno = @gcn_seqno)");
            
            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                  Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (SmartDataTable sdt = new SmartDataTable(query.ToString(),
                    client, smartParams.ToArray()))
                {
                    // An unmapped GCN gives an empty set from the subquery and therefore no
                    // precaution rows.
                    precautions = new EntityHelper<GeriatricPrecaution>(sdt);
                }
            }
            return precautions;
        }
        #endregion GetGeriatricPrecautions(gcnSeqNo)

        #region GetPediatricPrecautions(gcnSeqNo)
        /// <summary>
        /// Retrieves pediatric precautions by GCN_SEQNO from rPEDIGC0, data returned from rPEDIMA0
        /// </summary>
        /// <param name="gcnSeqNo">GCN sequence number of the drug</param>
        /// <returns>A list of pediatric precautions</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<PediatricPrecaution> GetPediatricPrecautions(int gcnSeqNo)
        {
            IEnumerable<PediatricPrecaution> precautions = null;

            // SmartParams 
            List<SmartParam> smartParams = new List<SmartParam>();
            smartParams.Add(new SmartParam("@gcn_seqno",
                gcnSeqNo, System.Data.ParameterDirection.Input));

            StringBuilder query = new StringBuilder();
            // Same two-step lookup as the geriatric query: rpedigc0 maps the GCN to pedi_code
            // values, and rpedima0 supplies the age range and precaution columns for each of those
            // codes.
            query.Append("SELECT pedi_code, pedi_desc, pedi_sl, pedi_minag, pedi_maxag, pedi_prctn ");
            query.Append("FROM rpedima0 ");
            query.Append("WHERE pedi_code IN ");
            query.Append("(SELECT pedi_code FROM rpedigc0 WHERE gcn_seqno = @gcn_seqno)");

            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                  Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (SmartDataTable sdt = new SmartDataTable(query.ToString(),
                    client, smartParams.ToArray()))
                {
                    precautions = new EntityHelper<PediatricPrecaution>(sdt);
                }
            }
            return precautions;
        }
        #endregion GetPediatricPrecautions(gcnSeqNo)
        #region GetAuditOverrideList(providerId)
        /// <summary>
        /// Returns the comments text of the provider's rows in dur_audit_override_xref that have
        /// in_use_ind 'Y', ordered by sort_order; provider_id and sort_order are selected but only
        /// comments is read, and no matching rows gives an empty list, not null.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<string> GetAuditOverrideList(Guid providerId)
        {
            List<string> overrideList = new List<string>();
            List<SmartParam> smartParams = new List<SmartParam>();
            smartParams.Add(new SmartParam("@provider_id", providerId,
                ParameterDirection.Input));

            StringBuilder query = new StringBuilder();
            query.Append("SELECT provider_id, sort_order, comments ");
            query.Append("FROM dur_audit_override_xref ");
            query.Append("WHERE provider_id = @provider_id ");
            query.Append("AND in_use_ind = 'Y' ORDER BY sort_order");

            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                  Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // A forward-only reader is enough here because each row is consumed once and
                // turned into a single string.
                using (SmartDataReader sdr = new SmartDataReader(query.ToString(),
                    client, smartParams.ToArray()))
                {
                    while (sdr.Read())
                    {
                        // One string is added per row, so repeated comments are kept, in
                        // sort_order sequence.
                        overrideList.Add(sdr["comments"].ToString());
                    }
                }
            }
            return overrideList;
        }
        #endregion GetAuditOverrideList(providerId)

        #region AddMedDURAudit(dip, auditId)
        /// <summary>
        /// Records one drug interaction problem through the ng_med_audit_dur stored procedure.
        /// dur_source and dur_action are always 1, and uniq_event_id is a new Guid on every call,
        /// so two calls with the same auditId still produce distinct event ids. An empty
        /// transactionId makes the call use its own connection; any other value reuses the client
        /// registered with SmartTransactionManager, so the write becomes part of that transaction.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void AddMedDURAudit(DrugInteractionProblem dip,
            Guid auditId, Guid transactionId)
        {
            int responseCode = 0;
            string responseMessage = string.Empty;

            // SmartParams 
            List<SmartParam> smartParams = new List<SmartParam>();
            // The result code and message are InputOutput parameters seeded with 0 and an empty
            // string; like the other names here they carry no "@" prefix, because they go to a
            // stored procedure rather than to a SQL text.
            SmartParam spResponseCode =
                new SmartParam("po_result_code", responseCode,
                    System.Data.ParameterDirection.InputOutput);
            SmartParam spResponseMessage =
                new SmartParam("po_result_message", responseMessage,
                    System.Data.ParameterDirection.InputOutput);
            smartParams.Add(spResponseCode);
            smartParams.Add(spResponseMessage);
            smartParams.Add(new SmartParam("uniq_audit_id", auditId,
                System.Data.ParameterDirection.Input));
            smartParams.Add(new SmartParam("created_by", dip.CreatedBy,
                System.Data.ParameterDirection.Input));
            smartParams.Add(new SmartParam("event_type_id", dip.EventType,
                System.Data.ParameterDirection.Input));
            smartParams.Add(new SmartParam("dur_source", 1,
                System.Data.ParameterDirection.Input));
            smartParams.Add(new SmartParam("dur_action", 1,
                System.Data.ParameterDirection.Input));
            // Cause, Warning, CauseText and OverrideText of the problem are passed through
            // unchanged as event data, event text, causative agent and override text.
            smartParams.Add(new SmartParam("event_data", dip.Cause,
                System.Data.ParameterDirection.Input));
            smartParams.Add(new SmartParam("event_text", dip.Warning,
                System.Data.ParameterDirection.Input));
            smartParams.Add(new SmartParam("uniq_event_id", Guid.NewGuid(),
                System.Data.ParameterDirection.Input));
            smartParams.Add(new SmartParam("causative_agent", dip.CauseText,
                System.Data.ParameterDirection.Input));
            smartParams.Add(new SmartParam("override_text", dip.OverrideText,
                System.Data.ParameterDirection.Input));
            string procedure = "ng_med_audit_dur";
            // The timestamp parameters are added only inside each branch because ServerDateTime
            // needs a client's TimeZoneDbHelper and server clock, which exist only once a client
            // is obtained.
            if (transactionId == Guid.Empty)
            {
                using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                    Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    // Combines the database server's current time with the session time zone; its
                    // ReferenceId is sent for both the create and the modify time zone columns, so
                    // a new audit row starts with matching values.
                    ServerDateTime serverDateTime = new ServerDateTime(client.TimeZoneDbHelper, client.TimeZoneDbHelper.ServerNow, Session.TimeZone);
                    smartParams.Add(new SmartParam("create_timestamp_tz", serverDateTime.ReferenceId, ParameterDirection.Input));
                    smartParams.Add(new SmartParam("modify_timestamp_tz", serverDateTime.ReferenceId, ParameterDirection.Input));
                    // The procedure runs on this private connection and the client is disposed
                    // when the using block ends.
                    client.ExecuteStoredProcedure(procedure, smartParams.ToArray());
                }
            }
            else
            {
                // This client comes from the transaction manager and is not disposed in this
                // method, so it stays available to the rest of the transaction.
                DatabaseClient client = SmartTransactionManager.GetDatabaseClient(transactionId);
                ServerDateTime serverDateTime = new ServerDateTime(client.TimeZoneDbHelper, client.TimeZoneDbHelper.ServerNow, Session.TimeZone);
                smartParams.Add(new SmartParam("create_timestamp_tz", serverDateTime.ReferenceId, ParameterDirection.Input));
                smartParams.Add(new SmartParam("modify_timestamp_tz", serverDateTime.ReferenceId, ParameterDirection.Input));
                // Runs on the transaction's connection, so whether the audit row is kept depends
                // on how that transaction finishes.
                client.ExecuteStoredProcedure(procedure, smartParams.ToArray());
            }
        }
        #endregion AddMedDURAudit(dip, auditId)

        #region GetDrugToAllergyInteractions(HIC_SEQNO)
        /// <summary>
        /// Method to Get Drug To Allergy Interactions
        /// </summary>
        /// <param name="hiclSeqno">The hicl seqno
        /// </param>
        /// <returns>
        /// returns the HICseqid , root and description field values
        /// </returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugAllergyMaster> GetDrugToAllergyInteractions(int hiclSeqno)
        {
            IEnumerable<DrugAllergyMaster> drugAllergy = null;
            List<SmartParam> smartParams = new List<SmartParam>();
            smartParams.Add(new SmartParam("@hicl_seqno", hiclSeqno, ParameterDirection.Input));

            StringBuilder dugAllergyQuery = new StringBuilder();
            // Joins hiclseqnohic to hictbl on hic_seqn to list each HIC entry linked to the given
            // hicl_seqno; for example, a hicl_seqno mapped to hic_seqn 1 and 2 gives two rows,
            // each with its root and description, and DISTINCT removes repeats.
            dugAllergyQuery.Append("SELECT DISTINCT h.hic_seqn, h.hic_root, h.hic_desc as description ");
            dugAllergyQuery.Append("FROM hiclseqnohic hs, hictbl h ");
            dugAllergyQuery.Append("WHERE h.hic_seqn = hs.hic_seqn ");
            dugAllergyQuery.Append("AND hs.hicl_seqno = @hicl_seqno");

            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                 Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (SmartDataTable sdt = new SmartDataTable(dugAllergyQuery.ToString(),
                    client, smartParams.ToArray()))
                {
                    // A hicl_seqno with no mapping gives an empty result.
                    drugAllergy = new EntityHelper<DrugAllergyMaster>(sdt);
                }
            }

            return drugAllergy;
        }
        #endregion GetDrugToAllergyInteractions(HIC_SEQNO)

        #region GetAllergyToDrugInteractions(HIC_SEQNO)
        /// <summary>
        /// Method to Get Allergy To Drug Interactions
        /// </summary>
        /// <param name="hicSeqno">The hic seqno
        /// </param>
        /// <returns>
        /// returns the Allergy Conceptid , HICseqid , class description field values
        /// </returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugAllergyMaster> GetAllergyToDrugInteractions(int hicSeqno)
        {
            IEnumerable<DrugAllergyMaster> drugAllergy = null;
            List<SmartParam> smartParams = new List<SmartParam>();
            smartParams.Add(new SmartParam("@hic_seqno", hicSeqno, ParameterDirection.Input));

            StringBuilder dugAllergyQuery = new StringBuilder();
            // hic_seqn is returned twice, once under the alias allergy_id; the inner joins to
            // damacsdesc and damagcdesc on dam_agccs and dam_agcsp add the two class descriptions,
            // so a dammstr row lacking either description is dropped.
            dugAllergyQuery.Append("SELECT DISTINCT d.hic_seqn as allergy_id, d.hic_seqn, d.dam_agcsp, ");
            dugAllergyQuery.Append("d.dam_agccs, c.dam_agccsd, s.dam_agcspd ");
            dugAllergyQuery.Append("FROM dammstr d, damacsdesc c, damagcdesc s ");
            dugAllergyQuery.Append("WHERE c.dam_agccs = d.dam_agccs ");
            dugAllergyQuery.Append("AND s.dam_agcsp = d.dam_agcsp ");
            dugAllergyQuery.Append("AND d.hic_seqn = @hic_seqno"); 

            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                 Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (SmartDataTable sdt = new SmartDataTable(dugAllergyQuery.ToString(),
                    client, smartParams.ToArray()))
                {
                    // Both this method and the one above fill DrugAllergyMaster, each setting only
                    // the columns its query selects.
                    drugAllergy = new EntityHelper<DrugAllergyMaster>(sdt);
                }
            }

            return drugAllergy;
        }
        #endregion GetAllergyToDrugInteractions(HIC_SEQNO)

        #region GetMedicationDAMList(hiclSeqn)
        /// <summary>
        /// Method to Get Medication DAM List
        /// </summary>
        /// <param name="hiclSeqn">The hicl seqno
        /// </param>
        /// <returns>
        /// returns the Medication Allergy DAM List
        /// </returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugAllergyMaster> GetMedicationDAMList(int hiclSeqn)
        {
            IEnumerable<DrugAllergyMaster> drugAllergies = null;
            List<SmartParam> smartParams = new List<SmartParam>();
            // The placeholder here is @hicl_seqn, not @hicl_seqno as in the earlier query; the
            // SmartParam name must match it.
            smartParams.Add(new SmartParam("@hicl_seqn", hiclSeqn, ParameterDirection.Input)); 

            StringBuilder queryString = new StringBuilder();
            // Path of the join: the hicl_seqno gives its hic_seqn entries, each must appear as a
            // dam_concept_id in rdamapm0, gets its description from hictbl and class codes from
            // dammstr, then the concept is matched in rmedmhl0 and its type mapped through
            // fdb_allergy_type_mstr, keeping only allergy_type_id 6 or 1.
            queryString.Append("SELECT DISTINCT am.dam_concept_id as allergy_id, ");
            queryString.Append("d.hic_seqn, d.dam_agcsp, d.dam_agccs, ");
            queryString.Append("h.hic_desc as description ");
            queryString.Append("FROM hiclseqnohic hs ");
            queryString.Append("INNER JOIN rdamapm0 am ON hs.hic_seqn = dam_concept_id ");
            queryString.Append("INNER JOIN hictbl h ON  h.hic_seqn = hs.hic_seqn ");
            queryString.Append("INNER JOIN dammstr d ON d.hic_seqn = h.hic_seqn ");
            queryString.Append("INNER JOIN rmedmhl0 m ON am.dam_concept_id = m.med_concept_id ");
            queryString.Append("INNER JOIN fdb_allergy_type_mstr fatm ON fatm.legacy_type_id = m.med_concept_id_typ ");
            queryString.Append("WHERE hs.hicl_seqno = @hicl_seqn ");
            // Every join is INNER, so a missing link at any step removes that row from the result.
            queryString.Append("AND fatm.allergy_type_id IN (6, 1) ");

            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (SmartDataTable sdt = new SmartDataTable(queryString.ToString(),
                    client, smartParams.ToArray()))
                {
                    drugAllergies = new EntityHelper<DrugAllergyMaster>(sdt);
                }
            }
            return drugAllergies;
        }
        #endregion GetMedicationDAMList(hiclSeqn)

        #region GetPatientAllergyDAMList(patientId)
        /// <summary>
        /// Method to Get Patient Allergy DAM List
        /// </summary>
        /// <param name="patientId">The patient id
        /// </param>
        /// <returns>
        /// returns the Patient Allergy DAM List
        /// </returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugAllergyMaster> GetPatientAllergyDAMList(Guid patientId)
        {
            IEnumerable<DrugAllergyMaster> drugAllergies = null;
            List<SmartParam> smartParams = new List<SmartParam>();
            // The same Guid is bound twice under two names because each half of the UNION below
            // uses its own placeholder.
            smartParams.Add(new SmartParam("@person_id", patientId, ParameterDirection.Input));
            smartParams.Add(new SmartParam("@patient_id", patientId, ParameterDirection.Input));  

            StringBuilder queryString = new StringBuilder();
            // First half: matches the patient's allergy_id text against dam_agcsp cast to VARCHAR
            // and joins allergy_mstr on both id and type, excluding types 4 and 5 inside the join
            // condition; hic_seqn is selected as null in both halves.
            queryString.Append("SELECT DISTINCT am.allergy_id, null as hic_seqn, h.hic_root, d.dam_agcsp, d.dam_agccs, am.description, pa.date_resolved ");
            queryString.Append("FROM dammstr d ");
            queryString.Append("INNER JOIN patient_allergy pa ON pa.allergy_id = CAST(d.dam_agcsp AS VARCHAR) ");
            queryString.Append("INNER JOIN allergy_mstr am ON ");
            queryString.Append("(pa.allergy_id = am.allergy_id AND pa.allergy_type_id = am.allergy_type_id");
            queryString.Append(" AND (pa.allergy_type_id <> 5 AND pa.allergy_type_id <> 4)) ");
            queryString.Append("INNER JOIN hictbl h ON h.hic_seqn = d.hic_seqn ");
            queryString.Append("WHERE pa.person_id = @person_id ");
            // Second half: the same shape, but the allergy_id is matched against hic_seqn cast to
            // VARCHAR. For example, an allergy_id of "123" can match a dammstr row with dam_agcsp
            // 123 in the first half or one with hic_seqn 123 in this half.
            queryString.Append(" UNION SELECT DISTINCT am.allergy_id, null as hic_seqn, h.hic_root, d.dam_agcsp, d.dam_agccs, am.description, p.date_resolved ");
            queryString.Append("FROM dammstr d INNER JOIN patient_allergy p on p.allergy_id = CAST(d.hic_seqn AS VARCHAR) ");
            queryString.Append("INNER JOIN allergy_mstr am on am.allergy_id = p.allergy_id and am.allergy_type_id = p.allergy_type_id ");
            queryString.Append("INNER JOIN hictbl h ON h.hic_seqn = d.hic_seqn ");
            queryString.Append("WHERE p.person_id = @patient_id ");
            // UNION removes rows that come out identical from both halves, and ORDER BY 1 sorts on
            // allergy_id; date_resolved is returned but not filtered, so resolved allergies are
            // included.
            queryString.Append("AND (p.allergy_type_id <> 5 AND p.allergy_type_id <> 4) ORDER BY 1");

            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                 Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (SmartDataTable sdt = new SmartDataTable(queryString.ToString(),
                    client, smartParams.ToArray()))
                {
                    drugAllergies = new EntityHelper<DrugAllergyMaster>(sdt);
                }
            }

            return drugAllergies;
        }
        #endregion GetPatientAllergyDAMList(patientId)

        #region GetPatientDrugInteractionList(patientId, gcnSeqNo)
        /// <summary>
        /// Gets the list of drug-drug interactions for a patient
        /// based on a medication being prescribed
        /// </summary>
        /// <param name="patientId">The patientId</param>
        /// <param name="gcnSeqNo">The GCN sequence number</param>
        /// <returns>List of DrugInteractions</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DrugInteraction> GetPatientDrugInteractionList(Guid patientId, int gcnSeqNo)
        {
            IEnumerable<DrugInteraction> drugInteractions = null;
            List<DrugInteraction> interactions = null;
            List<SmartParam> smartParams = new List<SmartParam>();
            smartParams.Add(new SmartParam("@person_id", patientId,
                ParameterDirection.Input));
            smartParams.Add(new SmartParam("@gcn_seqno", gcnSeqNo,
                ParameterDirection.Input));

            StringBuilder searchQuery = new StringBuilder();
            // Finds the patient's medications whose interaction code pairs with a code of the new
            // drug: the subquery maps each di_code of the new GCN to 32000 minus that code, and
            // the outer query keeps patient medications carrying one of those results.
            searchQuery.Append("SELECT dim.di_code, dim.di_desc, dim.sig_lvl, dim.mono_id, f.gcn_seqno, pm.date_stopped, ");
            // Looks up clinical_effect on the paired code: for an outer row with di_code 31900 it
            // reads the row with di_code 100; the scalar subquery must return at most one row.
            searchQuery.Append("(SELECT clinical_effect FROM drug_inter_master WHERE di_code = (32000-dim.di_code)) AS clinical_effect, ");
            // The medication name shown follows the patient's selection: generic_name when
            // selected_generic_ind is 'Y', otherwise brand_name.
            searchQuery.Append("(CASE pm.selected_generic_ind WHEN 'Y' THEN f.generic_name ELSE f.brand_name END) AS medication_name ");
            searchQuery.Append("FROM drug_inter_master dim ");
            searchQuery.Append("INNER JOIN drug_inter_codes dic ON dim.di_code = dic.di_code ");
            searchQuery.Append("INNER JOIN fdb_medication f ON dic.gcn_seqno = f.gcn_seqno ");
            searchQuery.Append("INNER JOIN patient_medication pm ON f.ndc_id = pm.ndc_id ");
            searchQuery.Append("WHERE pm.person_id = @person_id ");
            searchQuery.Append(" AND dic.di_code IN ");
            // Worked example: if the new drug has di_code 100, the subquery yields 31900, and a
            // patient medication linked to code 31900 is returned; date_stopped is selected but
            // not filtered, so stopped medications can match too.
            searchQuery.Append("(SELECT 32000-dim.di_code ");
            searchQuery.Append(" FROM DRUG_INTER_MASTER dim ");
            searchQuery.Append(" INNER JOIN drug_inter_codes dic ON dim.di_code = dic.di_code ");
            searchQuery.Append(" AND dic.gcn_seqno = @gcn_seqno)");

            using (DatabaseClient client = new DatabaseClient(
                InstanceMgr.ProcessInstance,
                    Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (SmartDataTable sdt = new SmartDataTable(searchQuery.ToString(), client,
                    smartParams.ToArray()))
                {
                    drugInteractions = new EntityHelper<DrugInteraction>(sdt);
                }
            }
            // interactions stays null if no EntityHelper was produced; otherwise each row gets
            // monograph data before being listed, and each SetMonographData call can open up to
            // two further connections.
            if (drugInteractions != null) // Find any monograpah data
            {
                interactions = new List<DrugInteraction>();
                for (int i = 0; i < drugInteractions.Count(); i++)
                {
                    DrugInteraction di = drugInteractions.ToArray()[i];

                    // The row is added after the ref call, so the list receives whatever
                    // SetMonographData assigned.
                    SetMonographData(ref di);
                    interactions.Add(di);
                }
            }
            return interactions;
        }
        #endregion GetPatientDrugInteractionList(patientId, gcnSeqNo)
        #region GetByPatientIdAndNewDiagnosis(PersonId,gcnSeqno,ndcId)
        /// <summary>
        /// Method to get the contraindications of a medication for the patient's diagnoses
        /// </summary>
        /// <param name="patientId">The patient
        /// </param>
        /// <returns>
        /// returns Contraindications List
        /// </returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Contraindication> GetByPatientIdAndNewDiagnosis(Guid patientId, string gcnSeqNo, string ndcId)
        {
            IEnumerable<Contraindication> contraindication = null;
            List<SmartParam> smartParams = new List<SmartParam>();
            smartParams.Add(new SmartParam("@person_id", patientId, ParameterDirection.Input));
            smartParams.Add(new SmartParam("@gcn_seq_no", gcnSeqNo, ParameterDirection.Input));
            smartParams.Add(new SmartParam("@ndc_id", ndcId, ParameterDirection.Input));

            StringBuilder queryString = new StringBuilder();
            // Returns contraindications of one medication, identified by both GCN and NDC, against
            // the patient's diagnoses: rfmlisr0 rows whose search_icd9m equals a diagnosis code of
            // the patient are linked through rddcmma1 and rddcmg0 to the medication.
            queryString.Append("SELECT DISTINCT r.ddxcn,r.dxid,r.ddxcn_sl,s.fml_nav_code,x.dxid_desc56,f.generic_indicator, ");
            queryString.Append("f.generic_name,f.brand_name,s.search_icd9m, p.date_resolved as end_date ");
            queryString.Append("FROM rfmlisr0 s ");
            queryString.Append("INNER JOIN rddcmma1 r ON s.RELATED_DXID = r.DXID ");
            queryString.Append("INNER JOIN rfmldx0 x ON s.related_dxid = x.dxid ");
            queryString.Append("INNER JOIN rddcmg0 rdd ON r.ddxcn = rdd.ddxcn ");
            queryString.Append("INNER JOIN fdb_medication f ON rdd.gcn_seqno = f.gcn_seqno ");
            // Diagnoses are matched by code only, and date_resolved is returned as end_date
            // without filtering, so resolved diagnoses also produce rows.
            queryString.Append("INNER JOIN patient_diagnosis p ON s.search_icd9m = p.icd9cm_code_id ");
            queryString.Append("INNER JOIN icd9cm_code_mstr d ON d.icd9cm_code_id = p.icd9cm_code_id ");
            queryString.Append("WHERE f.gcn_seqno = @gcn_seq_no ");
            queryString.Append("AND f.ndc_id = @ndc_id ");
            // Only fml_clin_code '03' rows and icd9cm codes of type 'D' are kept; the order is by
            // fml_nav_code, then ddxcn_sl.
            queryString.Append("AND s.fml_clin_code = '03' ");
            queryString.Append("AND d.icd9cm_code_type = 'D' ");
            queryString.Append("AND p.person_id = @person_id ");
            queryString.Append("ORDER BY s.fml_nav_code, r.ddxcn_sl");
            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (SmartDataTable sdt = new SmartDataTable(queryString.ToString(),
                    client, smartParams.ToArray()))
                {
                    contraindication = new EntityHelper<Contraindication>(sdt);
                }
            }
            return contraindication;
        }
        #endregion GetByPatientIdAndNewDiagnosis(PersonId,gcnSeqno,ndcId)
        #region GetByDiagnosisCode(PersonId,gcnSeqno,ndcId)
        /// <summary>
        /// Method to check Contraindication data
        /// </summary>
        /// <param name="patientId">The patient
        /// </param>
        /// <returns>
        /// returns Contraindications List
        /// </returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Contraindication> GetByDiagnosisCode(Guid patientId, string icd9Code)
        {
            IEnumerable<Contraindication> contraindication = null;
            List<SmartParam> smartParams = new List<SmartParam>();
            smartParams.Add(new SmartParam("@person_id", patientId, ParameterDirection.Input));
            smartParams.Add(new SmartParam("@icd9_code", icd9Code, ParameterDirection.Input));

            StringBuilder queryString = new StringBuilder();
            // The reverse lookup of the query above: the diagnosis code is fixed and the patient's
            // medications are scanned, so ndc_id and gcn_seqno are returned to identify which
            // medication each row concerns.
            queryString.Append("SELECT DISTINCT r.ddxcn,r.dxid,r.ddxcn_sl,s.fml_nav_code,x.dxid_desc56,f.generic_indicator, ");
            queryString.Append("f.ndc_id, f.gcn_seqno, f.generic_name,f.brand_name,s.search_icd9m, p.date_stopped as end_date ");
            queryString.Append("FROM rfmlisr0 s ");
            queryString.Append("INNER JOIN rddcmma1 r ON s.RELATED_DXID = r.DXID ");
            queryString.Append("INNER JOIN rfmldx0 x ON s.related_dxid = x.dxid ");
            queryString.Append("INNER JOIN rddcmg0 rdd ON r.ddxcn = rdd.ddxcn ");
            queryString.Append("INNER JOIN fdb_medication f ON rdd.gcn_seqno = f.gcn_seqno ");
            // A patient medication matches only when both its gcn_seqno and its ndc_id agree with
            // the contraindicated product; end_date comes from date_stopped and is not filtered.
            queryString.Append("INNER JOIN patient_medication p ON p.gcn_seqno = rdd.gcn_seqno AND p.ndc_id = f.ndc_id ");
            queryString.Append("WHERE p.person_id = @person_id ");
            queryString.Append("AND s.fml_clin_code = '03' ");
            queryString.Append("AND s.search_icd9m = @icd9_code ");
            queryString.Append("ORDER BY s.fml_nav_code, r.ddxcn_sl");
            using (DatabaseClient client = new DatabaseClient(InstanceMgr.ProcessInstance,
                Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // This SmartDataTable overload takes an extra boolean argument, false here, unlike
                // the other queries in this class.
                using (SmartDataTable sdt = new SmartDataTable(queryString.ToString(),
                    client, false, smartParams.ToArray()))
                {
                    contraindication = new EntityHelper<Contraindication>(sdt);
                }
            }
            return contraindication;
        }
        #endregion GetByDiagnosisCode(PersonId,gcnSeqno,ndcId)
        #endregion Public Methods
        #region Private Methods

        #region SetMonographData(ref DrugInteraction di)
        /// <summary>
        /// Fills MonographTitle and Monograph only when MonoId is positive, and each only when it
        /// is still empty, so values already present are kept and cause no query.
        /// </summary>
        private void SetMonographData(ref DrugInteraction di)
        {
            if (di.MonoId > 0)
            {
                if (string.IsNullOrEmpty(di.MonographTitle))
                {
                    List<SmartParam> smartParams = new List<SmartParam>();
                    smartParams.Add(new SmartParam("@monograph_id", di.MonoId,
                        ParameterDirection.Input));
                    StringBuilder searchQuery = new StringBuilder();
                    searchQuery.Append("SELECT mono_desc FROM drug_inter_mono ");
                    // Only the first 'T' row is read; the query has no ORDER BY, so if several
                    // exist the one returned is not fixed.
                    searchQuery.Append("WHERE mono_id = @monograph_id AND mono_section = 'T'");

                    using (DatabaseClient client = new DatabaseClient(
                        InstanceMgr.ProcessInstance,
                            Settings.MainDbDriver, Settings.MainDbConnectionString))
                    {
                        using (SmartDataReader sdr = new SmartDataReader(searchQuery.ToString(),
                            client, smartParams.ToArray()))
                        {
                            if (sdr.Read())
                            {
                                di.MonographTitle = ((NGValue)sdr["mono_desc"]).GetString();
                            }
                        }
                    }
                }
                if (string.IsNullOrEmpty(di.Monograph))
                {
                    List<SmartParam> smartParams = new List<SmartParam>();
                    smartParams.Add(new SmartParam("@monograph_id", di.MonoId,
                        ParameterDirection.Input));

                    StringBuilder searchQuery = new StringBuilder();
                    searchQuery.Append("SELECT mono_desc FROM drug_inter_mono ");
                    // The body comes from every non-'T' row in mono_line order; an empty line is
                    // not appended itself but marks a paragraph break before the next non-empty
                    // line.
                    searchQuery.Append("WHERE mono_id = @monograph_id AND mono_section <> 'T' ");
                    searchQuery.Append("ORDER BY mono_line");
                    StringBuilder descBuilder = new StringBuilder();

                    using (DatabaseClient client = new DatabaseClient(
                        InstanceMgr.ProcessInstance,
                            Settings.MainDbDriver, Settings.MainDbConnectionString))
                    {
                        using (SmartDataReader sdr = new SmartDataReader(searchQuery.ToString(),
                            client, smartParams.ToArray()))
                        {
                            // firstOne records that an empty line was seen since the last text
                            // line; the descBuilder.Length check keeps leading empty lines from
                            // adding a break at the start.
                            bool firstOne = false;
                            while (sdr.Read())
                            {
                                string line = ((NGValue)sdr["mono_desc"]).GetString();

                                if (line.Length == 0)
                                {
                                    firstOne = true;
                                }
                                else
                                {
                                    if (firstOne && descBuilder.Length > 0)
                                    {
                                        // Worked example: lines "A", "", "B" build "A " then, on
                                        // seeing the empty line, "A \n\nB "; several empty lines
                                        // in a row still give one break, and trailing empty lines
                                        // add none.
                                        descBuilder.Append("\n\n");
                                    }
                                
                                    descBuilder.Append(line);
                                    descBuilder.Append(" ");
                                    firstOne = false;
                                }
                            }
                            // If no rows are found Monograph becomes an empty string, so a later
                            // call for the same object will query again.
                            di.Monograph = descBuilder.ToString();
                            // The body is cut to its first 8192 characters; shorter text is kept
                            // as built, including its trailing space.
                            if (di.Monograph.Length > 8192)
                            {
                                di.Monograph = di.Monograph.Substring(0, 8192);
                            }
                        }
                    }
                }
            }
        }
        #endregion SetMonographData(ref DrugInteraction di)


        #endregion Private Methods
    }
}
