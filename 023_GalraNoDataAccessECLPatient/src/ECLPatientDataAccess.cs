/*
 * Reads a patient's scanned documents, EHR documents and EHR images from the main database,
 * together with page file locations, the set of person IDs that own any of them, and single
 * storage records. Each read method opens its own DatabaseClient from Settings, builds a SELECT,
 * and maps each reader column onto a contract object, turning NULLs into empty strings,
 * Guid.Empty, zero or a fixed date. The document and image listings then run a second query for
 * view categories, group the category names by document or image ID, and attach each group to the
 * matching item. Failures inside the query block are rethrown as DataException with the cause kept
 * as InnerException. Only GetICSDocs reads the enterprise, practice and user fields, and it first
 * refreshes them from the session when one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.Data;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.Core;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.Data;
using GalraNo.Core;
using GalraNo.Contract.ECL;

namespace GalraNo.DataAccess.ECLPatient
{
    /// <summary>
    /// In-process service behind IECLPatientDataAccess. Most methods read only their arguments and
    /// the database, but GetICSDocs writes the three scope fields. One instance used for several
    /// calls therefore carries whichever session values were copied last, and those values also
    /// stay in place after the call returns.
    /// </summary>
    [InProcServiceBehavior()]
    public class ECLPatientDataAccess : InProcServiceBase, IECLPatientDataAccess
    {
        #region Private Variables
        /// <summary>
        /// Enterprise scope used by GetICSDocs when enterpriseChart is true, and sent as
        /// pi_enterprise_id to the category lookup. It stays empty under the parameterless
        /// constructor until a session supplies it.
        /// </summary>
        private string m_enterpriseId = string.Empty;
        /// <summary>
        /// Practice scope used by GetICSDocs when enterpriseChart is false, and sent as
        /// pi_practice_id to the category lookup.
        /// </summary>
        private string m_practiceId = string.Empty;
        /// <summary>
        /// Sent as pi_user_id to the category lookup in GetICSDocs. Once a session is seen, it
        /// holds the session's UserId converted to text.
        /// </summary>
        private string m_userId = string.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves all three scope fields as empty strings, so GetICSDocs depends on Session to fill
        /// them before it builds its filter.
        /// </summary>
        public ECLPatientDataAccess()
        {
           
        }

        /// <summary>
        /// Sets the scope fields directly for callers that have no session. GetICSDocs still
        /// overwrites them whenever Session is non-null, so these values only count when no session
        /// is attached.
        /// </summary>
        public ECLPatientDataAccess(string enterpriseId, string practiceId, string userId)
        {
            m_enterpriseId = enterpriseId;
            m_practiceId = practiceId;
            m_userId = userId;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Lists one person's scanned documents, scoped to either the current practice or the whole
        /// enterprise. Each item carries encounter data, type description, document number,
        /// sign-off status, count of live pages and view categories. The attribute tells WCF that
        /// this operation runs without a required transaction scope.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ICSPatientDocument> GetICSDocs(Guid personID, bool enterpriseChart)
        {

            // Session values take priority over constructor values. Because they are written into
            // the fields instead of locals, they also persist for any later call on this instance.
            if (this.Session != null)
            {
                m_enterpriseId = this.Session.EnterpriseId;
                m_practiceId = this.Session.PracticeId;
                m_userId = this.Session.UserId.ToString();
            }

            // Guid.Empty stands for a missing person. The check runs before any query is built, so
            // no connection is opened for it, and this exception is not wrapped in DataException.
            if (personID == Guid.Empty)
            {
                throw new ArgumentNullException("PersonID is NULL");
            }

            ICSPatientDocument patientDocument;
            List<ICSPatientDocument> patientDocuments = new List<ICSPatientDocument>();

            // Matches documents through their index_value person link and keeps only those whose
            // delete_ind is 'N'. The person GUID is formatted into a quoted literal in its
            // standard hyphenated form.
            string docTypeAttribute = String.Format(" where iv.person_id = '{0}' and d.delete_ind = 'N'", personID.ToString());
            // Chart scope: false keeps the current practice's documents, true widens the set to
            // the whole enterprise. Either ID is appended exactly as held, without quotes, so the
            // field must already hold text that SQL accepts at that spot.
            if (!enterpriseChart)
                docTypeAttribute = docTypeAttribute + " AND d.practice_id = " + m_practiceId;
            else
                docTypeAttribute = docTypeAttribute + " AND d.enterprise_id = " + m_enterpriseId;

            // The select order fixes the reader indices used below: 0 enc_timestamp, 1
            // enc_timestamp_tz, 2 enc_id, 3 parent_enc_id, 4 type description, 5 doc_number, 6
            // document_id, 7 document description, 8 first page create_timestamp, 9
            // signoff_status, 10 page_count. Reordering columns here means renumbering every
            // reader call.
            StringBuilder queryStr = new StringBuilder();
            queryStr.Append("select pe.enc_timestamp, pe.enc_timestamp_tz, iv.enc_id, pe.parent_enc_id, dm.description, d.doc_number, d.document_id, d.description, pg.create_timestamp, i.signoff_status");
            // Correlated count of the document's pages whose delete_ind is not 'Y'. A page with
            // NULL delete_ind makes the comparison unknown, so it is not counted either.
            queryStr.Append(",(select count(*) from page where document_id = d.document_id and delete_ind <> 'Y') as page_count");
            queryStr.Append(" from document d with (NOLOCK) inner join index_value iv with (NOLOCK) on d.document_id = iv.document_id ");
            // The inner join on sequence_nbr 1 drops any document that has no first-page row. That
            // page's create_timestamp is the fallback encounter time read at index 8.
            queryStr.Append(" inner join page pg with (NOLOCK) on d.document_id = pg.document_id AND pg.sequence_nbr = 1 ");
            // A left join keeps documents that are not tied to an encounter. For them every pe
            // column, including the timestamp and parent encounter, comes back NULL.
            queryStr.Append(" left join patient_encounter pe with (NOLOCK) on iv.enc_id = pe.enc_id ");
            queryStr.Append(" inner join doc_type_mstr dm on d.doc_type_id = dm.doc_type_id ");
            // A left outer join, so documents without a patient_ics_images row still appear, with
            // a NULL signoff_status that maps to NA below.
            queryStr.Append(" left outer join patient_ics_images i with (NOLOCK) on d.document_id = i.document_id ");
            queryStr.Append(docTypeAttribute);
            // Sorts by ascending encounter time, then type description, then document number from
            // highest to lowest, then description. In SQL Server, NULL encounter times sort first.
            // A document linked to this person by several index_value rows appears once for each
            // of them.
            queryStr.Append(" order by pe.enc_timestamp, dm.description, d.doc_number DESC, d.description");

            try
            {
                // The same client serves both the document query and the category lookup. Its
                // using block disposes it when the method returns or throws.
                using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand dbCmd = client.CreateDBCommand(queryStr.ToString()))
                    {
                        // Rows are consumed in query order, so the returned list keeps the SQL
                        // sort.
                        using (IDataReader dtrdPatientDocument = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            while (dtrdPatientDocument.Read())
                            {
                                patientDocument = new ICSPatientDocument();

                                // Encounter time falls back first to the first page's create time,
                                // then to DateTime.MinValue. A document with no encounter whose
                                // first page was created at some moment gets that moment. One with
                                // neither value gets MinValue.
                                if (dtrdPatientDocument.IsDBNull(0))
                                {
                                    if (dtrdPatientDocument.IsDBNull(8))
                                        patientDocument.EncounterTime = DateTime.MinValue;
                                    else
                                        patientDocument.EncounterTime = dtrdPatientDocument.GetDateTime(8);
                                }
                                else
                                    patientDocument.EncounterTime = dtrdPatientDocument.GetDateTime(0);

                                // A NULL time-zone offset becomes 0. The column is read with
                                // GetInt16.
                                if (dtrdPatientDocument.IsDBNull(1))
                                    patientDocument.EncounterTimeTz = 0;
                                else
                                    patientDocument.EncounterTimeTz = dtrdPatientDocument.GetInt16(1);

                                // A document with no encounter link gets Guid.Empty here, which
                                // marks it as unattached.
                                if (dtrdPatientDocument.IsDBNull(2))
                                    patientDocument.EncounterID = Guid.Empty;
                                else
                                    patientDocument.EncounterID = dtrdPatientDocument.GetGuid(2);

                                if (dtrdPatientDocument.IsDBNull(3))
                                    patientDocument.ParentEncounterID = Guid.Empty;
                                else
                                    patientDocument.ParentEncounterID = dtrdPatientDocument.GetGuid(3);

                                // type description from doc_type_mstr. The inner join on
                                // doc_type_mstr already drops documents whose type has no master
                                // row.
                                if (dtrdPatientDocument.IsDBNull(4))
	                                patientDocument.MasterDescription = string.Empty;
                                else
                                    patientDocument.MasterDescription = dtrdPatientDocument.GetString(4);

                                // doc_number is read as Int32. NULL becomes 0.
                                if (dtrdPatientDocument.IsDBNull(5))
                                    patientDocument.Nbr = 0;
                                else
                                    patientDocument.Nbr = dtrdPatientDocument.GetInt32(5);

                                // This ID is also the key used later to attach categories. A NULL
                                // document_id would give Guid.Empty and could then only match a
                                // category group keyed by Guid.Empty.
                                if (dtrdPatientDocument.IsDBNull(6))
                                    patientDocument.ID = Guid.Empty;
                                else                                    
	                                patientDocument.ID = dtrdPatientDocument.GetGuid(6);

                                if (dtrdPatientDocument.IsDBNull(7))
                                    patientDocument.Description = string.Empty;
                                else
                                    patientDocument.Description = dtrdPatientDocument.GetString(7);

                                // A NULL signoff_status is turned into a single space so that it
                                // falls into the NA branch below.
                                string temp;
                                if (dtrdPatientDocument.IsDBNull(9))
                                    temp = " ";
                                else
                                    temp = dtrdPatientDocument.GetString(9);

                                // Case-sensitive, untrimmed match of the one-letter code: P is
                                // pending, A is signed off, R is rejected. Any other text,
                                // including a padded code such as "P " or an empty string, matches
                                // no branch. SignOffStatus then keeps whatever value the new
                                // object started with.
                                if (temp == " ")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.NA;
                                else if (temp == "P")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.Pending;
                                else if (temp == "A")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.SignedOff;
                                else if (temp == "R")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.Rejected;

                                // Reads the correlated page_count as Int32. COUNT never yields
                                // NULL, so the NULL branch only guards the reader call.
                                if (dtrdPatientDocument.IsDBNull(10))
                                    patientDocument.PageCount = 0;
                                else
                                    patientDocument.PageCount = dtrdPatientDocument.GetInt32(10);

                                patientDocuments.Add(patientDocument);
                            }
                            // The document reader is closed before the category query runs on the
                            // same client.
                            dtrdPatientDocument.Close();
                        }
                    }               

                    //Get the view attributes
                    String doccategorysql = "ng_get_images";
                    // Five named parameters for ng_get_images: an empty station, then the user,
                    // enterprise and practice taken from the fields, and the person GUID. The
                    // result must expose document_id and cat_desc columns, because they are read
                    // by name below.
                    List<SmartParam> sparams = new List<SmartParam>() 
                    {
                        new SmartParam("pi_station", string.Empty),
                        new SmartParam("pi_user_id", m_userId),
                        new SmartParam("pi_enterprise_id", m_enterpriseId),
                        new SmartParam("pi_practice_id", m_practiceId),
                        new SmartParam("pi_person_id", personID)
                    };

                    // Groups category names by document ID. For example, rows (D1,"Labs"),
                    // (D1,"X-Ray") and (D2,NULL) give D1 → ["Labs","X-Ray"] and no entry at all
                    // for D2.
                    Dictionary<Guid, List<String>> docCategories = new Dictionary<Guid, List<string>>();
                    using (SmartDataTable categoryTable = new SmartDataTable(doccategorysql, client, false, sparams.ToArray()))
                    {
                        foreach (SmartRow row in categoryTable)
                        {
                            // GetSysGuid and GetString convert the row values before the emptiness
                            // check. The ID column is document_id here and image_id in the image
                            // methods.
                            Guid _doc_or_img_id = row["document_id"].GetSysGuid();
                            String _cat_desc = row["cat_desc"].GetString();
                            // NULL or empty names are skipped. A document whose rows carry no
                            // category therefore gets no dictionary entry, and its Categories is
                            // left untouched.
                            if (!String.IsNullOrEmpty(_cat_desc))
                            {
                                // A name seen twice for one ID is added twice. Nothing removes
                                // duplicates from a list.
                                if (docCategories.ContainsKey(_doc_or_img_id))
                                {
                                    docCategories[_doc_or_img_id].Add(_cat_desc);
                                }
                                else
                                {
                                    docCategories.Add(_doc_or_img_id, new List<String>() { _cat_desc });
                                }
                            }
                        }
                        categoryTable.Dispose();
                    }

                    // Update the categories that were found
                    patientDocuments
                        .Where(d => docCategories.ContainsKey(d.ID))
                        .Update(d => d.Categories = docCategories[d.ID]);

                    // The lambda above assigns the dictionary's own list instance, so documents
                    // that share an ID share one list. Because the list already implements
                    // IEnumerable of this type, Cast returns it as is, and the caller gets the
                    // list itself.
                    return patientDocuments.Cast<ICSPatientDocument>();

                }
            }
            catch (Exception ex)
            {
                // Any failure inside the try, from opening the client through the category lookup,
                // reaches the caller as DataException with the cause kept as InnerException.
                throw new DataException("Error getting documents from database.", ex);
            }
        }

        /// <summary>
        /// Lists one person's EHR documents across every enterprise and practice. Each item carries
        /// encounter fields, sign-off status, creator, security position and view categories.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<EHRPatientDocument> GetEHRDocs(Guid personID)
        {
            // Guid.Empty is rejected before any query is built. This exception is not wrapped in
            // DataException.
            if (personID == Guid.Empty)
            {
                throw new ArgumentNullException("PersonID is NULL");
            }

            EHRPatientDocument patientDocument;
            List<EHRPatientDocument> patientDocuments = new List<EHRPatientDocument>();

            StringBuilder queryStr = new StringBuilder();
            // Reader indices: 0 enterprise_id, 1 practice_id, 2 person_id, 3 case_id, 4
            // enc_timestamp, 5 enc_timestamp_tz, 6 enc_id, 7 parent_enc_id, 8 document_desc, 9
            // document_id, 10 signoff_status, 11 app_created_by, 12 perm_pos. The enterprise,
            // practice, person and case values all come from the encounter row.
            queryStr.Append(" SELECT p.enterprise_id, p.practice_id, p.person_id, p.case_id, p.enc_timestamp, p.enc_timestamp_tz, p.enc_id, p.parent_enc_id, ");
            queryStr.Append(" d.document_desc, d.document_id, d.signoff_status, d.app_created_by, s.perm_pos ");
            queryStr.Append(" FROM patient_documents d WITH (NOLOCK) ");
            // The security item is matched by its description text, with item_type 'D' and a
            // delete_ind of 'N'. Because this is a left outer join, a document with no such item
            // keeps a NULL perm_pos. A description that matches several items yields one row per
            // item.
            queryStr.Append(" LEFT OUTER JOIN security_items s WITH (NOLOCK) ON d.document_desc = s.description AND ");
            queryStr.Append(" s.item_type = 'D' and s.delete_ind = 'N' ");
            // The inner join drops documents whose enc_id has no encounter row.
            queryStr.Append(" INNER JOIN patient_encounter p WITH (NOLOCK) on d.enc_id = p.enc_id ");
            // The person filter is applied to both the document and its encounter. Nothing narrows
            // the rows by enterprise or practice.
            queryStr.Append(String.Format(" WHERE d.person_id = '{0}' ", personID));
            queryStr.Append(String.Format(" AND p.person_id = '{0}' ", personID));
            // Ordered by encounter time, then document description. NULL encounter times cannot
            // occur as a join miss here, because the join is inner.
            queryStr.Append(" ORDER BY p.enc_timestamp, d.document_desc");

            try
            {
                using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand dbCmd = client.CreateDBCommand(queryStr.ToString()))
                    {
                        using (IDataReader dtrdPatientDocument = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            while (dtrdPatientDocument.Read())
                            {
                                patientDocument = new EHRPatientDocument();

                                // NULL enterprise or practice values become empty strings rather
                                // than null.
                                if (dtrdPatientDocument.IsDBNull(0))
                                    patientDocument.EnterpriseID = "";
                                else
                                    patientDocument.EnterpriseID = dtrdPatientDocument.GetString(0);

                                if (dtrdPatientDocument.IsDBNull(1))
                                    patientDocument.PracticeID = "";
                                else
                                    patientDocument.PracticeID = dtrdPatientDocument.GetString(1);

                                if (dtrdPatientDocument.IsDBNull(2))
                                    patientDocument.PersonID = Guid.Empty;
                                else
                                    patientDocument.PersonID = dtrdPatientDocument.GetGuid(2);

                                if (dtrdPatientDocument.IsDBNull(3))
                                    patientDocument.CaseID = Guid.Empty;
                                else
                                    patientDocument.CaseID = dtrdPatientDocument.GetGuid(3);

                                // A NULL encounter time becomes DateTime.MaxValue here, while
                                // GetICSDocs uses MinValue for the same case.
                                if (dtrdPatientDocument.IsDBNull(4))
                                    patientDocument.EncounterTime = DateTime.MaxValue;
                                else
                                    patientDocument.EncounterTime = dtrdPatientDocument.GetDateTime(4);

                                if (dtrdPatientDocument.IsDBNull(5))
                                    patientDocument.EncounterTimeTz = 0;
                                else
                                    patientDocument.EncounterTimeTz = dtrdPatientDocument.GetInt16(5);

                                if (dtrdPatientDocument.IsDBNull(6))
                                    patientDocument.EncounterID = Guid.Empty;
                                else
                                    patientDocument.EncounterID = dtrdPatientDocument.GetGuid(6);

                                if (dtrdPatientDocument.IsDBNull(7))
                                    patientDocument.ParentEncounterID = Guid.Empty;
                                else
                                    patientDocument.ParentEncounterID = dtrdPatientDocument.GetGuid(7);

                                if (dtrdPatientDocument.IsDBNull(8))
                                    patientDocument.Description = string.Empty;
                                else
                                    patientDocument.Description = dtrdPatientDocument.GetString(8);

                                if (dtrdPatientDocument.IsDBNull(9))
                                    patientDocument.ID = Guid.Empty;
                                else
                                    patientDocument.ID = dtrdPatientDocument.GetGuid(9);

                                // A NULL code becomes a single space so that it lands on NA. The
                                // code is not trimmed in this overload.
                                string temp;
                                if (dtrdPatientDocument.IsDBNull(10))
                                    temp = " ";
                                else
                                    temp = dtrdPatientDocument.GetString(10);

                                // Exact, case-sensitive comparison. A stored code with padding,
                                // such as "A ", matches none of these branches, and SignOffStatus
                                // keeps its initial value.
                                if (temp == " ")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.NA;
                                else if (temp == "P")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.Pending;
                                else if (temp == "A")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.SignedOff;
                                else if (temp == "R")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.Rejected;

                                if (dtrdPatientDocument.IsDBNull(11))
                                    patientDocument.AppCreatedBy = string.Empty;
                                else
                                    patientDocument.AppCreatedBy = dtrdPatientDocument.GetString(11);

                                // perm_pos is NULL when no security item matched, and it is then
                                // stored as 0.
                                if (dtrdPatientDocument.IsDBNull(12))
                                    patientDocument.PermPos = 0;
                                else
                                    patientDocument.PermPos = dtrdPatientDocument.GetInt32(12);


                                patientDocuments.Add(patientDocument);
                            }
                            dtrdPatientDocument.Close();
                        }
                    }

                    //Get the view attributes
                    string query = string.Format(@"select pd.document_id, pd.document_desc, vh.cat_id, vcm.cat_desc from
patient_documents pd left join view_history vh
on 
pd.enc_id = vh.enc_id 
and pd.document_desc = vh.[object_id]
and vh.object_type = 'D'
left join view_categories_mstr vcm
on vh.cat_id = vcm.cat_id
where pd.person_id = '{0}'", personID);

                    // The category query matches each document to view_history by encounter and by
                    // document_desc equal to object_id, with object_type 'D'. It is scoped by
                    // person only. A document with no history row comes back with a NULL cat_desc
                    // and is skipped below.
                    Dictionary<Guid, List<String>> docCategories = new Dictionary<Guid, List<string>>();
                    // The SQL text is handed over with no parameters, because the person GUID is
                    // already formatted into it.
                    using (SmartDataTable categoryTable = new SmartDataTable(query, client, false))
                    {
                        foreach (SmartRow row in categoryTable)
                        {
                            // The key is the document_id column, which is the same value stored in
                            // ID above, so the attachment step can match on it.
                            Guid _doc_or_img_id = row["document_id"].GetSysGuid();
                            String _cat_desc = row["cat_desc"].GetString();
                            if (!String.IsNullOrEmpty(_cat_desc))
                            {
                                if (docCategories.ContainsKey(_doc_or_img_id))
                                {
                                    docCategories[_doc_or_img_id].Add(_cat_desc);
                                }
                                else
                                {
                                    docCategories.Add(_doc_or_img_id, new List<String>() { _cat_desc });
                                }
                            }
                        }
                        categoryTable.Dispose();
                    }

                    // Update the categories that were found
                    patientDocuments
                        .Where(d => docCategories.ContainsKey(d.ID))
                        .Update(d => d.Categories = docCategories[d.ID]);

                    // The list is returned as is. Documents with no category rows keep Categories
                    // as constructed.
                    return patientDocuments.Cast<EHRPatientDocument>();

                }

            }
            catch (Exception ex)
            {
                // Failures from the reader or the category table reach the caller as
                // DataException, with the cause kept inside.
                throw new DataException("Error getting documents from database.", ex);
            }
        }

        /// <summary>
        /// The same listing as the person-only overload, but the document and its encounter must
        /// both belong to the given enterprise and practice. The sign-off code is also trimmed
        /// before it is matched.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<EHRPatientDocument> GetEHRDocs(Guid personID, string enterpriseID, string practiceID)
        {
            if (personID == Guid.Empty)
            {
                throw new ArgumentNullException("PersonID is NULL");
            }
            // Null or empty IDs are rejected before any query is built. A string of only spaces
            // passes this check.
            if (enterpriseID == null || enterpriseID == "")
            {
                throw new ArgumentNullException("Invalid Enterprise ID");
            }
            if (practiceID == null || practiceID == "")
            {
                throw new ArgumentNullException("Invalid Practice ID");
            }

            // Doubling each single quote keeps the value inside the '...' literal it is formatted
            // into. For example, ab'c becomes ab''c and still reads back as ab'c.
            string safeEnterpriseID = enterpriseID.Replace("'", "''");
            string safePracticeID = practiceID.Replace("'", "''");

            EHRPatientDocument patientDocument;
            List<EHRPatientDocument> patientDocuments = new List<EHRPatientDocument>();

            StringBuilder queryStr = new StringBuilder();
            queryStr.Append(" SELECT p.enterprise_id, p.practice_id, p.person_id, p.case_id, p.enc_timestamp, p.enc_timestamp_tz, p.enc_id, p.parent_enc_id, ");
            queryStr.Append(" d.document_desc, d.document_id, d.signoff_status, d.app_created_by, s.perm_pos ");
            queryStr.Append(" FROM patient_documents d WITH (NOLOCK) ");
            queryStr.Append(" LEFT OUTER JOIN security_items s WITH (NOLOCK) ON d.document_desc = s.description AND ");
            queryStr.Append(" s.item_type = 'D' and s.delete_ind = 'N' ");
            queryStr.Append(" INNER JOIN patient_encounter p WITH (NOLOCK) on d.enc_id = p.enc_id ");
            // The document row and its encounter row must each carry the same enterprise, practice
            // and person.
            queryStr.Append(String.Format(" WHERE d.enterprise_id = '{0}' AND d.practice_id = '{1}' AND d.person_id = '{2}' ", safeEnterpriseID, safePracticeID, personID));
            queryStr.Append(String.Format(" AND p.enterprise_id = '{0}' AND p.practice_id = '{1}' AND p.person_id = '{2}' ", safeEnterpriseID, safePracticeID, personID));
            queryStr.Append(" ORDER BY p.enc_timestamp, d.document_desc");

            try
            {
                using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand dbCmd = client.CreateDBCommand(queryStr.ToString()))
                    {
                        using (IDataReader dtrdPatientDocument = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            while (dtrdPatientDocument.Read())
                            {
                                patientDocument = new EHRPatientDocument();

                                if (dtrdPatientDocument.IsDBNull(0))
                                    patientDocument.EnterpriseID = "";
                                else
                                    patientDocument.EnterpriseID = dtrdPatientDocument.GetString(0);

                                if (dtrdPatientDocument.IsDBNull(1))
                                    patientDocument.PracticeID = "";
                                else
                                    patientDocument.PracticeID = dtrdPatientDocument.GetString(1);

                                if (dtrdPatientDocument.IsDBNull(2))
                                    patientDocument.PersonID = Guid.Empty;
                                else
                                    patientDocument.PersonID = dtrdPatientDocument.GetGuid(2);

                                if (dtrdPatientDocument.IsDBNull(3))
                                    patientDocument.CaseID = Guid.Empty;
                                else
                                    patientDocument.CaseID = dtrdPatientDocument.GetGuid(3);

                                if (dtrdPatientDocument.IsDBNull(4))
                                    patientDocument.EncounterTime = DateTime.MaxValue;
                                else
                                    patientDocument.EncounterTime = dtrdPatientDocument.GetDateTime(4);

                                if (dtrdPatientDocument.IsDBNull(5))
                                    patientDocument.EncounterTimeTz = 0;
                                else
                                    patientDocument.EncounterTimeTz = dtrdPatientDocument.GetInt16(5);

                                if (dtrdPatientDocument.IsDBNull(6))
                                    patientDocument.EncounterID = Guid.Empty;
                                else
                                    patientDocument.EncounterID = dtrdPatientDocument.GetGuid(6);

                                if (dtrdPatientDocument.IsDBNull(7))
                                    patientDocument.ParentEncounterID = Guid.Empty;
                                else
                                    patientDocument.ParentEncounterID = dtrdPatientDocument.GetGuid(7);

                                if (dtrdPatientDocument.IsDBNull(8))
                                    patientDocument.Description = string.Empty;
                                else
                                    patientDocument.Description = dtrdPatientDocument.GetString(8);

                                if (dtrdPatientDocument.IsDBNull(9))
                                    patientDocument.ID = Guid.Empty;
                                else
                                    patientDocument.ID = dtrdPatientDocument.GetGuid(9);

                                string temp;
                                // A NULL code becomes the empty string here instead of a space,
                                // because the trim and match below expect "".
                                if (dtrdPatientDocument.IsDBNull(10))
                                    temp = "";
                                else
                                    temp = dtrdPatientDocument.GetString(10);

                                // Trimming maps a padded code such as "P " to "P", and a blank
                                // code to "". Those stored forms then reach the intended branch,
                                // unlike in the untrimmed overloads.
                                temp = temp.Trim();

                                // After trimming, "" is NA and P, A and R map as before.
                                // Lower-case letters or other codes leave SignOffStatus at its
                                // initial value.
                                if (temp == "")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.NA;
                                else if (temp == "P")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.Pending;
                                else if (temp == "A")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.SignedOff;
                                else if (temp == "R")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.Rejected;

                                if (dtrdPatientDocument.IsDBNull(11))
                                    patientDocument.AppCreatedBy = string.Empty;
                                else
                                    patientDocument.AppCreatedBy = dtrdPatientDocument.GetString(11);

                                if (dtrdPatientDocument.IsDBNull(12))
                                    patientDocument.PermPos = 0;
                                else
                                    patientDocument.PermPos = dtrdPatientDocument.GetInt32(12);

                                patientDocuments.Add(patientDocument);
                            }
                            dtrdPatientDocument.Close();
                        }
                    }

                    //Get the view attributes
                    string query = string.Format(@"select pd.document_id, pd.document_desc, vh.cat_id, vcm.cat_desc from
patient_documents pd left join view_history vh
on 
pd.enc_id = vh.enc_id 
and pd.document_desc = vh.[object_id]
and vh.object_type = 'D'
left join view_categories_mstr vcm
on vh.cat_id = vcm.cat_id
where pd.person_id = '{0}' AND pd.enterprise_id = '{1}' AND pd.practice_id = '{2}'", personID, safeEnterpriseID, safePracticeID);

                    // The groups are built exactly as in the person-only overload. The query
                    // feeding them is limited to the same enterprise and practice, using the same
                    // quote-doubled values.
                    Dictionary<Guid, List<String>> docCategories = new Dictionary<Guid, List<string>>();
                    using (SmartDataTable categoryTable = new SmartDataTable(query, client, false))
                    {
                        foreach (SmartRow row in categoryTable)
                        {
                            Guid _doc_or_img_id = row["document_id"].GetSysGuid();
                            String _cat_desc = row["cat_desc"].GetString();
                            if (!String.IsNullOrEmpty(_cat_desc))
                            {
                                if (docCategories.ContainsKey(_doc_or_img_id))
                                {
                                    docCategories[_doc_or_img_id].Add(_cat_desc);
                                }
                                else
                                {
                                    docCategories.Add(_doc_or_img_id, new List<String>() { _cat_desc });
                                }
                            }
                        }
                        categoryTable.Dispose();
                    }

                    // Update the categories that were found
                    patientDocuments
                        .Where(d => docCategories.ContainsKey(d.ID))
                        .Update(d => d.Categories = docCategories[d.ID]);

                    // Cast returns the same list, with categories already attached.
                    return patientDocuments.Cast<EHRPatientDocument>();

                }

            }
            catch (Exception ex)
            {
                throw new DataException("Error getting documents from database.", ex);
            }
        }

        /// <summary>
        /// Lists one person's EHR images across every enterprise and practice, with encounter
        /// fields, sign-off status and view categories.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<EHRPatientImage> GetEHRImages(Guid personID)
        {
            // Guid.Empty is rejected before any query is built. This exception is not wrapped.
            if (personID == Guid.Empty)
            {
                throw new ArgumentNullException("PersonID is NULL");
            }

            EHRPatientImage patientImage;
            List<EHRPatientImage> patientImages = new List<EHRPatientImage>();

            StringBuilder queryStr = new StringBuilder();
            // Reader indices 0 to 7 match the EHR document query. After them come 8 image_desc, 9
            // image_id and 10 signoff_status. Images have no creator or security-position column.
            queryStr.Append(" SELECT p.enterprise_id, p.practice_id, p.person_id, p.case_id, p.enc_timestamp, p.enc_timestamp_tz, p.enc_id, p.parent_enc_id, ");
            queryStr.Append(" i.image_desc, i.image_id, i.signoff_status ");
            // The comma join, together with the enc_id equality below, acts as an inner join.
            // Images whose encounter row is missing are left out.
            queryStr.Append(" FROM patient_images i WITH (NOLOCK), patient_encounter p WITH (NOLOCK) ");
            queryStr.Append(String.Format(" WHERE i.person_id = '{0}' ", personID));         
            queryStr.Append(String.Format(" AND p.person_id = '{0}' ", personID));
            queryStr.Append(" AND p.enc_id = i.enc_id ");
            queryStr.Append(" ORDER BY p.enc_timestamp, i.image_desc");
            
            try
            {
                using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand dbCmd = client.CreateDBCommand(queryStr.ToString()))
                    {
                        using (IDataReader dtrdPatientImage = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            while (dtrdPatientImage.Read())
                            {
                                patientImage = new EHRPatientImage();

                                if (dtrdPatientImage.IsDBNull(0))
                                    patientImage.EnterpriseID = "";
                                else
                                    patientImage.EnterpriseID = dtrdPatientImage.GetString(0);

                                if (dtrdPatientImage.IsDBNull(1))
                                    patientImage.PracticeID = "";
                                else
                                    patientImage.PracticeID = dtrdPatientImage.GetString(1);

                                if (dtrdPatientImage.IsDBNull(2))
                                    patientImage.PersonID = Guid.Empty;
                                else
                                    patientImage.PersonID = dtrdPatientImage.GetGuid(2);

                                if (dtrdPatientImage.IsDBNull(3))
                                    patientImage.CaseID = Guid.Empty;
                                else
                                    patientImage.CaseID = dtrdPatientImage.GetGuid(3);

                                if (dtrdPatientImage.IsDBNull(4))
                                    patientImage.EncounterTime = DateTime.MaxValue;
                                else
                                    patientImage.EncounterTime = dtrdPatientImage.GetDateTime(4);

                                if (dtrdPatientImage.IsDBNull(5))
                                    patientImage.EncounterTimeTz = 0;
                                else
                                    patientImage.EncounterTimeTz = dtrdPatientImage.GetInt16(5);

                                if (dtrdPatientImage.IsDBNull(6))
                                    patientImage.EncounterID = Guid.Empty;
                                else
                                    patientImage.EncounterID = dtrdPatientImage.GetGuid(6);

                                if (dtrdPatientImage.IsDBNull(7))
                                    patientImage.ParentEncounterID = Guid.Empty;
                                else
                                    patientImage.ParentEncounterID = dtrdPatientImage.GetGuid(7);

                                if (dtrdPatientImage.IsDBNull(8))
                                    patientImage.Description = string.Empty;
                                else
                                    patientImage.Description = dtrdPatientImage.GetString(8);

                                if (dtrdPatientImage.IsDBNull(9))
                                    patientImage.ID = Guid.Empty;
                                else
                                    patientImage.ID = dtrdPatientImage.GetGuid(9);

                                string temp;
                                // A NULL code becomes "", and Trim then maps padded or blank codes
                                // before the match, as in the scoped document overload.
                                if (dtrdPatientImage.IsDBNull(10))
                                    temp = "";
                                else
                                    temp = dtrdPatientImage.GetString(10);

                                temp = temp.Trim();

                                // After trimming, "" is NA and P, A and R map to their statuses.
                                // Anything else leaves SignOffStatus at its initial value.
                                if (temp == "")
                                    patientImage.SignOffStatus = DocumentSignOffStatus.NA;
                                else if (temp == "P")
                                    patientImage.SignOffStatus = DocumentSignOffStatus.Pending;
                                else if (temp == "A")
                                    patientImage.SignOffStatus = DocumentSignOffStatus.SignedOff;
                                else if (temp == "R")
                                    patientImage.SignOffStatus = DocumentSignOffStatus.Rejected;

                                patientImages.Add(patientImage);
                            }
                            dtrdPatientImage.Close();
                        }
                    }

                    //Get the view attributes
                    string query = string.Format(@"select patimg.image_id, patimg.image_desc, vh.cat_id, vcm.cat_desc from
patient_images patimg left join view_history vh
on 
patimg.enc_id = vh.enc_id 
and patimg.orig_image_file = vh.[object_id]
and vh.object_type = 'I'
left join view_categories_mstr vcm
on vh.cat_id = vcm.cat_id
where patimg.person_id = '{0}'", personID);

                    // Groups category names by image ID. The query matches view_history by
                    // encounter and by orig_image_file equal to object_id, with object_type 'I',
                    // rather than by description.
                    Dictionary<Guid, List<String>> docCategories = new Dictionary<Guid, List<string>>();
                    using (SmartDataTable categoryTable = new SmartDataTable(query, client, false))
                    {
                        foreach (SmartRow row in categoryTable)
                        {
                            // The key is read from the image_id column, so it lines up with ID set
                            // from index 9.
                            Guid _doc_or_img_id = row["image_id"].GetSysGuid();
                            String _cat_desc = row["cat_desc"].GetString();
                            if (!String.IsNullOrEmpty(_cat_desc))
                            {
                                if (docCategories.ContainsKey(_doc_or_img_id))
                                {
                                    docCategories[_doc_or_img_id].Add(_cat_desc);
                                }
                                else
                                {
                                    docCategories.Add(_doc_or_img_id, new List<String>() { _cat_desc });
                                }
                            }
                        }
                        categoryTable.Dispose();
                    }

                    // Update the categories that were found
                    patientImages
                        .Where(d => docCategories.ContainsKey(d.ID))
                        .Update(d => d.Categories = docCategories[d.ID]);

                    // The list itself is returned, with categories attached where any were found.
                    return patientImages.Cast<EHRPatientImage>();

                }
            }
            catch (Exception ex)
            {
                // Failures are wrapped in DataException with an image-specific message.
                throw new DataException("Error getting images from database.", ex);
            }
        }

        /// <summary>
        /// Images for the person limited to the given enterprise and practice on both the image row
        /// and its encounter. Unlike the person-only image overload, the sign-off code here is not
        /// trimmed.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<EHRPatientImage> GetEHRImages(Guid personID, string enterpriseID, string practiceID)
        {
            if (personID == Guid.Empty)
            {
                throw new ArgumentNullException("PersonID is NULL");
            }
            // Null or empty IDs are rejected. Whitespace-only values pass through to the query.
            if (enterpriseID == null || enterpriseID == "")
            {
                throw new ArgumentNullException("Invalid Enterprise ID");
            }
            if (practiceID == null || practiceID == "")
            {
                throw new ArgumentNullException("Invalid Practice ID");
            }

            // Single quotes are doubled so that each ID stays within its quoted literal in both
            // queries.
            string safeEnterpriseID = enterpriseID.Replace("'", "''");
            string safePracticeID = practiceID.Replace("'", "''");

            EHRPatientImage patientImage;
            List<EHRPatientImage> patientImages = new List<EHRPatientImage>();

            StringBuilder queryStr = new StringBuilder();
            queryStr.Append(" SELECT p.enterprise_id, p.practice_id, p.person_id, p.case_id, p.enc_timestamp, p.enc_timestamp_tz, p.enc_id, p.parent_enc_id, ");
            queryStr.Append(" i.image_desc, i.image_id, i.signoff_status ");
            queryStr.Append(" FROM patient_images i WITH (NOLOCK), patient_encounter p WITH (NOLOCK) ");
            // The image filter and the encounter filter each repeat the enterprise, practice and
            // person conditions.
            queryStr.Append(String.Format(" WHERE i.enterprise_id = '{0}' AND i.practice_id = '{1}' AND i.person_id = '{2}' ", safeEnterpriseID, safePracticeID, personID));   
            queryStr.Append(String.Format(" AND p.enterprise_id = '{0}' AND p.practice_id = '{1}' AND p.person_id = '{2}' ", safeEnterpriseID, safePracticeID, personID));
            queryStr.Append(" AND p.enc_id = i.enc_id ");
            queryStr.Append(" ORDER BY p.enc_timestamp, i.image_desc");

            try
            {
                using (var client = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand dbCmd = client.CreateDBCommand(queryStr.ToString()))
                    {
                        using (IDataReader dtrdPatientImage = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            while (dtrdPatientImage.Read())
                            {
                                patientImage = new EHRPatientImage();

                                if (dtrdPatientImage.IsDBNull(0))
                                    patientImage.EnterpriseID = "";
                                else
                                    patientImage.EnterpriseID = dtrdPatientImage.GetString(0);

                                if (dtrdPatientImage.IsDBNull(1))
                                    patientImage.PracticeID = "";
                                else
                                    patientImage.PracticeID = dtrdPatientImage.GetString(1);

                                if (dtrdPatientImage.IsDBNull(2))
                                    patientImage.PersonID = Guid.Empty;
                                else
                                    patientImage.PersonID = dtrdPatientImage.GetGuid(2);

                                if (dtrdPatientImage.IsDBNull(3))
                                    patientImage.CaseID = Guid.Empty;
                                else
                                    patientImage.CaseID = dtrdPatientImage.GetGuid(3);

                                if (dtrdPatientImage.IsDBNull(4))
                                    patientImage.EncounterTime = DateTime.MaxValue;
                                else
                                    patientImage.EncounterTime = dtrdPatientImage.GetDateTime(4);

                                if (dtrdPatientImage.IsDBNull(5))
                                    patientImage.EncounterTimeTz = 0;
                                else
                                    patientImage.EncounterTimeTz = dtrdPatientImage.GetInt16(5);

                                if (dtrdPatientImage.IsDBNull(6))
                                    patientImage.EncounterID = Guid.Empty;
                                else
                                    patientImage.EncounterID = dtrdPatientImage.GetGuid(6);

                                if (dtrdPatientImage.IsDBNull(7))
                                    patientImage.ParentEncounterID = Guid.Empty;
                                else
                                    patientImage.ParentEncounterID = dtrdPatientImage.GetGuid(7);

                                if (dtrdPatientImage.IsDBNull(8))
                                    patientImage.Description = string.Empty;
                                else
                                    patientImage.Description = dtrdPatientImage.GetString(8);

                                if (dtrdPatientImage.IsDBNull(9))
                                    patientImage.ID = Guid.Empty;
                                else
                                    patientImage.ID = dtrdPatientImage.GetGuid(9);

                                string temp;
                                // A NULL code becomes a single space. The code is not trimmed, so
                                // a padded value such as "R " matches no branch below.
                                if (dtrdPatientImage.IsDBNull(10))
                                    temp = " ";
                                else
                                    temp = dtrdPatientImage.GetString(10);

                                // Exact, case-sensitive match against the untrimmed code.
                                // Unmatched text leaves SignOffStatus at its initial value.
                                if (temp == " ")
                                    patientImage.SignOffStatus = DocumentSignOffStatus.NA;
                                else if (temp == "P")
                                    patientImage.SignOffStatus = DocumentSignOffStatus.Pending;
                                else if (temp == "A")
                                    patientImage.SignOffStatus = DocumentSignOffStatus.SignedOff;
                                else if (temp == "R")
                                    patientImage.SignOffStatus = DocumentSignOffStatus.Rejected;

                                patientImages.Add(patientImage);
                            }
                            dtrdPatientImage.Close();
                        }
                    }

                    //Get the view attributes
                    string query = string.Format(@"select patimg.image_id, patimg.image_desc, vh.cat_id, vcm.cat_desc from
patient_images patimg left join view_history vh
on 
patimg.enc_id = vh.enc_id 
and patimg.orig_image_file = vh.[object_id]
and vh.object_type = 'I'
left join view_categories_mstr vcm
on vh.cat_id = vcm.cat_id
where patimg.person_id = '{0}' AND patimg.enterprise_id = '{1}' AND patimg.practice_id = '{2}'", personID, safeEnterpriseID, safePracticeID);

                    // Same grouping as the person-only image overload, narrowed to the given
                    // enterprise and practice.
                    Dictionary<Guid, List<String>> docCategories = new Dictionary<Guid, List<string>>();
                    using (SmartDataTable categoryTable = new SmartDataTable(query, client, false))
                    {
                        foreach (SmartRow row in categoryTable)
                        {
                            Guid _doc_or_img_id = row["image_id"].GetSysGuid();
                            String _cat_desc = row["cat_desc"].GetString();
                            if (!String.IsNullOrEmpty(_cat_desc))
                            {
                                if (docCategories.ContainsKey(_doc_or_img_id))
                                {
                                    docCategories[_doc_or_img_id].Add(_cat_desc);
                                }
                                else
                                {
                                    docCategories.Add(_doc_or_img_id, new List<String>() { _cat_desc });
                                }
                            }
                        }
                        categoryTable.Dispose();
                    }

                    // Update the categories that were found
                    patientImages
                        .Where(d => docCategories.ContainsKey(d.ID))
                        .Update(d => d.Categories = docCategories[d.ID]);

                    // The list itself is returned, with categories attached where found.
                    return patientImages.Cast<EHRPatientImage>();

                }
            }
            catch (Exception ex)
            {
                throw new DataException("Error getting images from database.", ex);
            }
        }

        /// <summary>
        /// Returns the location, sub-location and file name of one page row. The page's delete_ind
        /// is ignored, so a deleted page is still found.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public FileProperty GetPage(Guid pageId)
        {
            // Guid.Empty is rejected before any query is built.
            if (pageId == Guid.Empty)
            {
                throw new ArgumentNullException("PageID is NULL");
            }

            FileProperty fileProperty = null;
            
            try
            {
                StringBuilder queryStr = new StringBuilder();
                queryStr.Append(" SELECT location, sub_location, file_name from page ");
                // The page GUID is formatted into a quoted literal.
                queryStr.Append(String.Format(" WHERE PAGE_ID = '{0}'", pageId.ToString()));

                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand dbCmd = dbClient.CreateDBCommand(queryStr.ToString()))
                    {
                        using (IDataReader dtrdPatientDocument = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            // If several rows match, each one overwrites fileProperty and the last
                            // one read is returned. NULL parts become empty strings.
                            while (dtrdPatientDocument.Read())
                            {
                                fileProperty = new FileProperty();

                                if (dtrdPatientDocument.IsDBNull(0))
                                    fileProperty.Location = "";
                                else
                                    fileProperty.Location = dtrdPatientDocument.GetString(0);

                                if (dtrdPatientDocument.IsDBNull(1))
                                    fileProperty.SubLocation = "";
                                else
                                    fileProperty.SubLocation = dtrdPatientDocument.GetString(1);

                                if (dtrdPatientDocument.IsDBNull(2))
                                    fileProperty.FileName = "";
                                else
                                    fileProperty.FileName = dtrdPatientDocument.GetString(2);
                            }
                            dtrdPatientDocument.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Reader or connection failures are wrapped in DataException with the cause kept.
                throw new DataException("Error getting page from database.", ex);
            }

            // This check sits outside the try, so a missing page reaches the caller as
            // ApplicationException rather than being wrapped in DataException.
            if (fileProperty == null)
            {
                throw new ApplicationException("Page not found in database for PageID: " );
            }

            return(fileProperty);
        }

        /// <summary>
        /// Returns the file location of the page whose document_id and sequence_nbr equal the
        /// arguments. Deleted pages are not excluded.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public FileProperty GetPage(Guid documentId, int Sequence)
        {
            // Only the document ID is checked. Any integer, including zero or a negative one, is
            // passed through as the sequence.
            if (documentId == Guid.Empty)
            {
                throw new ArgumentNullException("DocumentID is NULL");
            }
            FileProperty fileProperty = null;
            
            try
            {
                StringBuilder queryStr = new StringBuilder();
                queryStr.Append(" SELECT location, sub_location, file_name from page ");
                // The sequence is formatted as a bare number, and the document GUID as a quoted
                // literal.
                queryStr.Append(String.Format(" WHERE document_id = '{0}' and sequence_nbr = {1}", documentId.ToString(), Sequence));

                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand dbCmd = dbClient.CreateDBCommand(queryStr.ToString()))
                    {
                        using (IDataReader dtrdPatientDocument = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            // When several pages share the sequence, the last row read wins.
                            while (dtrdPatientDocument.Read())
                            {
                                fileProperty = new FileProperty();

                                if (dtrdPatientDocument.IsDBNull(0))
                                    fileProperty.Location = "";
                                else
                                    fileProperty.Location = dtrdPatientDocument.GetString(0);

                                if (dtrdPatientDocument.IsDBNull(1))
                                    fileProperty.SubLocation = "";
                                else
                                    fileProperty.SubLocation = dtrdPatientDocument.GetString(1);

                                if (dtrdPatientDocument.IsDBNull(2))
                                    fileProperty.FileName = "";
                                else
                                    fileProperty.FileName = dtrdPatientDocument.GetString(2);
                            }
                            dtrdPatientDocument.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                throw new DataException("Error getting document from database.", ex);
            }

            // Outside the try, so no match gives ApplicationException naming the document ID and
            // sequence, rather than DataException.
            if (fileProperty == null)
            {
                throw new ApplicationException("FileLocation not found for DocumentID: " + documentId + ", Sequence: " + Sequence);
            }

            return (fileProperty);
        }

        /// <summary>
        /// The document's pages that are not deleted, in sequence, each with its file.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<GalraNo.Contract.ICS.Page> GetPagesForDocument(Guid docunmentId)
        {
            // Guid.Empty is rejected before any connection is opened.
            if (docunmentId == Guid.Empty)
            {
                throw new ArgumentNullException("DocumentID is NULL");
            }

            List<GalraNo.Contract.ICS.Page> pages = new List<GalraNo.Contract.ICS.Page>();
            try
            {
                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    // The document ID goes in as a bound SmartParam rather than formatted text.
                    // Pages whose delete_ind is 'Y' or NULL are excluded by the <> comparison, and
                    // ordering by sequence_nbr gives page order.
                    using (DBCommand dbCmd = dbClient.CreateDBCommand(" SELECT page_id, sequence_nbr, location, sub_location, file_name from page WHERE document_id = @documentId and delete_ind <> 'Y' order by sequence_nbr", new SmartParam("@documentId", docunmentId)))
                    {
                        using (IDataReader dtrdPage = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            while (dtrdPage.Read())
                            {
                                GalraNo.Contract.ICS.Page page = new GalraNo.Contract.ICS.Page();
                                // DocumentID is copied from the argument rather than read from the
                                // row, since the query filters on it.
                                page.DocumentID = docunmentId;
                                // NULL columns become Guid.Empty, 0 or "". sequence_nbr is read as
                                // Int32.
                                page.PageID = dtrdPage.IsDBNull(0) ? Guid.Empty : dtrdPage.GetGuid(0);
                                page.SequenceNbr = dtrdPage.IsDBNull(1) ? 0 : dtrdPage.GetInt32(1);
                                page.Location = dtrdPage.IsDBNull(2) ? "" : dtrdPage.GetString(2);
                                page.SubLocation = dtrdPage.IsDBNull(3) ? "" : dtrdPage.GetString(3);
                                page.FileName = dtrdPage.IsDBNull(4) ? "" : dtrdPage.GetString(4);
                                pages.Add(page);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new DataException("Error getting pages from database.", ex);
            }

            // A document with no live pages yields an empty list, not the not-found exception that
            // GetPage throws.
            return pages;
        }

        /// <summary>
        /// Lists a person's live documents whose type is in allowedDocTypesIDs, with encounter
        /// data, sign-off status and page count but no categories. This method neither checks
        /// personID against Guid.Empty nor filters by practice or enterprise.
        /// </summary>
        public IEnumerable<ICSPatientDocument> GetPatientDocuments(Guid personID, IEnumerable<Guid> allowedDocTypesIDs)
        {
            ICSPatientDocument patientDocument;
            List<ICSPatientDocument> patientDocuments = new List<ICSPatientDocument>();

            StringBuilder sbb = new StringBuilder();
            // Builds a quoted, comma-separated list. For example, IDs a and b give "'a','b',", and
            // the Trim below turns that into "'a','b'".
            foreach (var docTypeID in allowedDocTypesIDs)
            {
                sbb.Append("'");
                sbb.Append(docTypeID.ToString() + "',");
            }

            string docTypesParam;
            // An empty sequence leaves the builder empty, so the method returns an empty list
            // without touching the database. A null sequence throws NullReferenceException at the
            // foreach, outside the try.
            if (sbb.Length > 1)
            {
                docTypesParam = sbb.ToString().Trim(',');
            }
            else
            {
                return patientDocuments;
            }

            StringBuilder queryStr = new StringBuilder();
            // There is no page join here, so documents without pages are kept with a page_count of
            // 0. The indices are 0 to 7 as in GetICSDocs, then 8 signoff_status and 9 page_count.
            queryStr.Append("select pe.enc_timestamp, pe.enc_timestamp_tz, iv.enc_id, pe.parent_enc_id, dm.description, d.doc_number, d.document_id, d.description, i.signoff_status");
            queryStr.Append(",(select count(*) from page where document_id = d.document_id and delete_ind <> 'Y') as page_count");
            queryStr.Append(" from document d with (NOLOCK) inner join index_value iv with (NOLOCK) on d.document_id = iv.document_id ");
            queryStr.Append(" left join patient_encounter pe with (NOLOCK) on iv.enc_id = pe.enc_id ");
            queryStr.Append(" inner join doc_type_mstr dm on d.doc_type_id = dm.doc_type_id ");
            queryStr.Append(" left outer join patient_ics_images i with (NOLOCK) on d.document_id = i.document_id ");
            // The deletion filter sits inside the subquery. For a deleted document or an unknown
            // person, the subquery yields no row, the comparison is unknown, and the row is
            // dropped. Only live documents of an existing person remain.
            queryStr.Append(String.Format(" where iv.person_id = (select person_id from person where person_id = '{0}' and d.delete_ind = 'N')", personID.ToString()));
            // The type filter uses the quoted GUID list built above.
            queryStr.Append(String.Format(" and d.doc_type_id in ({0})", docTypesParam));
            queryStr.Append(" order by pe.enc_timestamp, dm.description, d.doc_number DESC, d.description");

            try
            {
                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (DBCommand dbCmd = dbClient.CreateDBCommand(queryStr.ToString()))
                    {
                        using (IDataReader dtrdPatientDocument = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            while (dtrdPatientDocument.Read())
                            {
                                patientDocument = new ICSPatientDocument();

                                // A NULL encounter time becomes the current local time at read, so
                                // an unattached document can show a different time on each call.
                                if (dtrdPatientDocument.IsDBNull(0))
                                    patientDocument.EncounterTime = DateTime.Now;
                                else
                                    patientDocument.EncounterTime = dtrdPatientDocument.GetDateTime(0);

                                if (dtrdPatientDocument.IsDBNull(1))
                                    patientDocument.EncounterTimeTz = 0;
                                else
                                    patientDocument.EncounterTimeTz = dtrdPatientDocument.GetInt16(1);

                                if (dtrdPatientDocument.IsDBNull(2))
                                    patientDocument.EncounterID = Guid.Empty;
                                else
                                    patientDocument.EncounterID = dtrdPatientDocument.GetGuid(2);

                                if (dtrdPatientDocument.IsDBNull(3))
                                    patientDocument.ParentEncounterID = Guid.Empty;
                                else
                                    patientDocument.ParentEncounterID = dtrdPatientDocument.GetGuid(3);

                                if (dtrdPatientDocument.IsDBNull(4))
                                    patientDocument.MasterDescription = string.Empty;
                                else
                                    patientDocument.MasterDescription = dtrdPatientDocument.GetString(4);

                                if (dtrdPatientDocument.IsDBNull(5))
                                    patientDocument.Nbr = 0;
                                else
                                    patientDocument.Nbr = dtrdPatientDocument.GetInt32(5);

                                if (dtrdPatientDocument.IsDBNull(6))
                                    patientDocument.ID = Guid.Empty;
                                else
                                    patientDocument.ID = dtrdPatientDocument.GetGuid(6);

                                if (dtrdPatientDocument.IsDBNull(7))
                                    patientDocument.Description = string.Empty;
                                else
                                    patientDocument.Description = dtrdPatientDocument.GetString(7);

                                // A NULL code becomes "", and Trim maps blank or padded codes
                                // before the match.
                                string temp;
                                if (dtrdPatientDocument.IsDBNull(8))
                                    temp = "";
                                else
                                    temp = dtrdPatientDocument.GetString(8);

                                temp = temp.Trim();

                                // After trimming, "" is NA and P, A and R map to their statuses.
                                // Other text leaves SignOffStatus unchanged from the new object.
                                if (temp == "")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.NA;
                                else if (temp == "P")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.Pending;
                                else if (temp == "A")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.SignedOff;
                                else if (temp == "R")
                                    patientDocument.SignOffStatus = DocumentSignOffStatus.Rejected;

                                // count(*) never returns NULL, so PageCount is the number of pages
                                // whose delete_ind is not 'Y'.
                                if (dtrdPatientDocument.IsDBNull(9))
                                    patientDocument.PageCount = 0;
                                else
                                    patientDocument.PageCount = dtrdPatientDocument.GetInt32(9);

                                patientDocuments.Add(patientDocument);
                            }
                            dtrdPatientDocument.Close();
                        }
                    }
                }
                // The list is returned from inside the try, after the reader, command and client
                // have been disposed.
                return patientDocuments;
            }
            catch (Exception ex)
            {
                // Any reader or connection failure becomes DataException with the cause kept.
                throw new DataException("Error getting patient documents from database.", ex);
            }
        }

        /// <summary>
        /// Returns every distinct person ID that appears in index_value, patient_documents or
        /// patient_images.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Guid> PatientIds()
        {
            var pidGuids = new List<Guid>();
            try
            {
                var queryStr = new StringBuilder();
                queryStr.Append(" select iv.person_id from index_value iv");
                queryStr.Append(" where not iv.person_id is null");
                // UNION, not UNION ALL, removes duplicates, so a person present in all three
                // tables appears once. Each branch excludes NULLs, so GetGuid(0) never meets a
                // NULL value.
                queryStr.Append(" union select pd.person_id from patient_documents pd where not pd.person_id is null");
                queryStr.Append(" union select pimg.person_id from patient_images pimg where not pimg.person_id is null");

                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (var dbCmd = dbClient.CreateDBCommand(queryStr.ToString()))
                    {
                        using (var reader = dbCmd.ExecuteReader(CommandBehavior.Default))
                        {
                            while (reader.Read())
                            {
                                // IDs are collected in whatever order the database returns them,
                                // because the query has no ORDER BY.
                                pidGuids.Add(reader.GetGuid(0));
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // The error is handed to the shared exception handler and then rethrown without
                // wrapping, unlike the DataException used elsewhere in this class.
                Core.ExceptionHandling.ExceptionHandler.HandleException(ex);
                throw ex;
            }
            return pidGuids;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Storage> GetStorage()
        {
            throw new Exception("Not Implemented");
        }

        /// <summary>
        /// Loads one storage record by ID, or returns null when no row matches.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Storage GetStorageByID(Guid storageID)
        {
            // The all-zero GUID, equal to Guid.Empty, is rejected before any query is built.
            if (storageID == new Guid("00000000-0000-0000-0000-000000000000"))
            {
                throw new ArgumentNullException("Invalid Storage ID");
            }
            
            Storage storage = null;

            StringBuilder queryStr = new StringBuilder();
            queryStr.Append(" select  workgroup_id, description, connection_info, ip_address, storage_type, note, import_ind ");
            queryStr.Append(" from storage where storage_id = '" + storageID.ToString() + "'");

            // There is no try block here, so database and conversion errors reach the caller
            // unwrapped.
            using (DatabaseClient dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (DBCommand dbCmd = dbClient.CreateDBCommand(queryStr.ToString()))
                {
                    using (IDataReader dtrdAnnotation = dbCmd.ExecuteReader(CommandBehavior.Default))
                    {
                        // With several matching rows, each one replaces storage and the last one
                        // wins. With none, storage stays null.
                        while (dtrdAnnotation.Read())
                        {
                            storage = new Storage();

                            // StorageID is copied from the argument rather than read from the row.
                            storage.StorageID = storageID;

                            // A NULL workgroup becomes the all-zero GUID.
                            if (!dtrdAnnotation.IsDBNull(0))
                                storage.WorkgroupID = dtrdAnnotation.GetGuid(0);
                            else
                                storage.WorkgroupID = new Guid("00000000-0000-0000-0000-000000000000");

                            // description and connection_info are read without a NULL check, so
                            // the row must hold values in both for GetString to succeed.
                            storage.Description = dtrdAnnotation.GetString(1);
                            storage.ConnectionInfo = dtrdAnnotation.GetString(2);
                            
                            // ip_address is read as decimal and converted with Convert.ToUInt64.
                            // That call rounds to the nearest integer and throws OverflowException
                            // for negative or too-large values. NULL becomes 0.
                            if (!dtrdAnnotation.IsDBNull(3))
                                storage.IPAddress = Convert.ToUInt64(dtrdAnnotation.GetDecimal(3));
                            else
                                storage.IPAddress = 0;

                            if (!dtrdAnnotation.IsDBNull(4))
                            {
                                // ToUpper makes the match case-insensitive, so "file" and "File"
                                // both give File. Any other text gives AzureFile, and NULL
                                // defaults to File.
                                if (dtrdAnnotation.GetString(4).ToUpper() == "FILE")
                                {
                                    storage.StorageType = StrorageType.File;
                                }
                                else
                                {
                                    storage.StorageType = StrorageType.AzureFile;
                                }
                            }
                            else
	                            storage.StorageType = StrorageType.File;

                            if (!dtrdAnnotation.IsDBNull(5))
                                storage.Note = dtrdAnnotation.GetString(5);
                            else
                                storage.Note = "";

                            if (!dtrdAnnotation.IsDBNull(6))
                            {
                                // "Y" or "y" enables import. Any other text, or NULL, leaves it
                                // false.
                                if (dtrdAnnotation.GetString(6).ToUpper() == "Y")
                                {
                                    storage.IsImportEnabled = true;
                                }
                                else
                                {
                                    storage.IsImportEnabled = false;
                                }
                            }
                            else
                                storage.IsImportEnabled = false;
                        }
                    }
                }
            }

            // Returns null when nothing matched, unlike GetPage, which throws in that case.
            return storage;
        }
        #endregion
    }
}
