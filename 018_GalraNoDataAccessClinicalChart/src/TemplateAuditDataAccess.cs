/*
 * Reads a person's template audit rows from the main database and returns them as TemplateAudit
 * entities, joined to their encounter and, where present, the encounter's case. Get chooses the
 * enterprise and practice ids, taking them from the Session when one exists and otherwise from the
 * constructor, and adds a practice filter unless the enterprise chart is requested.
 * GetTemplateAudit builds and runs the SQL. Before the rows are mapped to entities, it fills blank
 * display names from FormatTemplateName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalraNo.Core;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Data;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.DataAccess.ClinicalChart
{
    [InProcServiceBehavior]
    public class TemplateAuditDataAccess : InProcServiceBase, ITemplateAuditGet
    {
        /// <summary>
        /// Fallback ids for use when there is no Session; the parameterless constructor leaves them
        /// as empty strings.
        /// </summary>
        string m_enterpriseId = String.Empty;
        string m_practiceId = String.Empty;

        #region Construction
        public TemplateAuditDataAccess()
        {
        }

        public TemplateAuditDataAccess(string enterpriseId, string practiceId)
        {
            m_enterpriseId = enterpriseId;
            m_practiceId = practiceId;
        }
        #endregion

        /// <summary>
        /// The method only runs a SELECT, so no WCF transaction scope is opened for it.
        /// </summary>
        [System.ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
        public Dictionary<Guid, TemplateAudit> Get(Guid personId, bool enterpriseChart)
        {
            string enterpriseId = m_enterpriseId;
            string practiceId = m_practiceId;
            // Session ids take precedence over the ids given to the constructor, which matter only
            // when Session is null.
            if (Session != null)
            {
                enterpriseId = Session.EnterpriseId;
                practiceId = Session.PracticeId;
            }

            List<SmartParam> parameters = new List<SmartParam>();

            string whereClause = String.Empty;
            // The clause starts with AND because it is appended after the enterprise condition; an
            // enterprise chart skips it and returns rows from every practice in the enterprise.
            if (!enterpriseChart)
            {
                whereClause += "AND ta.practice_id = @practiceId ";
                parameters.Add(new SmartParam("@practiceId", practiceId));
            }

            using (DatabaseClient dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // Each row is keyed by a new random Guid, so keys differ between calls and do not
                // identify an audit; callers must read the values.
                return GetTemplateAudit(dbClient, enterpriseId, personId, whereClause, parameters).ToDictionary(audit => Guid.NewGuid());
            }
        }

        private IEnumerable<TemplateAudit> GetTemplateAudit(DatabaseClient dbClient, string enterpriseId, Guid personId, string whereClause, List<SmartParam> parameters)
        {
            // The NOLOCK hint is added only for SQL Server; other database types get an empty
            // string.
            string nolock = String.Empty;
            if (dbClient.DBType == DatabaseType.SqlServer)
            {
                nolock = " WITH (NOLOCK) ";
            }

            string extraColumn = String.Empty;
            // The first hint follows template_audit, and patient_encounter joins with a comma;
            // whereClause2 ties ta.enc_id to p.enc_id, so audits without a matching encounter are
            // dropped.
            string joinTables = nolock + ", patient_encounter p " + nolock;
            string whereClause2 = "ta.enc_id = p.enc_id AND ";

            // The outer join keeps audits whose encounter has no case, with a null
            // casemgt_case_id.
            joinTables += " left outer join patient_case C ON p.casemgt_case_id = C.casemgt_case_id ";
            extraColumn = ", C.casemgt_case_id ";

            // A null enterprise id is bound as an empty string.
            parameters.Add(new SmartParam("@enterpriseId", enterpriseId ?? String.Empty));

            string queryString = String.Empty;
            // Arguments fill the placeholders in order: the case column, the hint after templates,
            // the join text, the encounter join, the practice filter, then personId, which is
            // written into the text while the ids are bound as parameters. Only medical_records
            // and group_med_records audits of templates with a null source_template are returned.
            queryString = String.Format(
                "SELECT ta.enterprise_id, ta.practice_id, p.enc_timestamp, p.enc_timestamp_tz, ta.enc_id, ta.group_enc_id, " +
                "T.template_name, T.template_id, T.template_type, T.perm_pos, T.template_display_name {0}" +
                "FROM templates T {1},  template_audit ta {2}" + 
                "WHERE {3} " + 
                "ta.enterprise_id = @enterpriseId {4}" +
                "AND ta.person_id = '{5}' AND T.template_id = ta.template_id AND (ta.template_type = 'medical_records' OR ta.template_type = 'group_med_records') AND T.source_template is NULL ",
                extraColumn, nolock, joinTables, whereClause2, whereClause, personId);

            using (SmartDataTable dt = new SmartDataTable(queryString, dbClient, parameters.ToArray()))
            {
                foreach (SmartRow row in dt)
                {
                    // A blank or whitespace display name is replaced before mapping; for example,
                    // template_name "chief_complaint" becomes "Chief Complaint".
                    if (string.IsNullOrWhiteSpace(row["template_display_name"].ToString()))
                    {
                        row["template_display_name"] = FormatTemplateName(row["template_name"].ToString());
                    }
                }
                return new EntityHelper<TemplateAudit>(dt);
            }
        }

        /// <summary>
        /// The name is trimmed, each underscore becomes a space, and the first character plus each
        /// character after an underscore is upper-cased, with the rest left as is. For example, "
        /// hpi__note " becomes "Hpi  Note", with two spaces for the doubled underscore.
        /// </summary>
        private string FormatTemplateName(string strName)
        {
            strName = strName.Trim();
            int i = strName.Length;
            StringBuilder stringName = new StringBuilder();
            bool nextUpper = true;

            for (int s = 0; s < i; s++)
            {
                if (strName[s] == '_')
                {
                    stringName.Append(" ");
                    nextUpper = true;
                    continue;
                }
                if (nextUpper)
                {
                    stringName.Append(strName[s].ToString().ToUpper());
                    nextUpper = false;
                    continue;
                }
                stringName.Append(strName[s]);
            }
            return stringName.ToString();
        }
    }
}
