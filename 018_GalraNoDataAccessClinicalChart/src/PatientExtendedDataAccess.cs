/*
 * Loads extended patient data for one person from the patient_ template table and returns one
 * entry per practice. Get builds an enterprise filter, an optional practice filter and a person
 * filter. It then asks TemplateSchemaValidator whether the table has the required columns, and
 * queries with the validator's select list only if it does; otherwise the result is empty. Trace
 * lines with the thread id mark the start, a validation failure and the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Core;
using GalraNo.Core.Logging;
using GalraNo.Data;
using GalraNo.Data.Entity;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;
using System.Threading;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// Read-only in-process service whose enterprise and practice fields behave as in the diagnosis
    /// data access: constructor values, replaced by Session when one exists.
    /// </summary>
    [InProcServiceBehavior]
    public class PatientExtendedDataAccess : InProcServiceBase, IPatientExtendedGet
    {
        private string m_enterpriseId = string.Empty;
        private string m_practiceId = string.Empty;

        public PatientExtendedDataAccess()
        {
        }

        public PatientExtendedDataAccess(string enterpriseId, string practiceId)
        {
            m_enterpriseId = enterpriseId;
            m_practiceId = practiceId;

        }

        /// <summary>
        /// Results are keyed by PracticeId; Dictionary.Add throws ArgumentException if two returned
        /// rows share a PracticeId.
        /// </summary>
        public Dictionary<string, PatientExtended> Get(Guid personId, bool enterpriseChart)
        {
            int managedThreadId = Thread.CurrentThread.ManagedThreadId;
            Logger.Trace("Thread " + managedThreadId.ToString() + " PatientExtended DB Start");
            if (Session != null)
            {
                m_enterpriseId = Session.EnterpriseId;
                m_practiceId = Session.PracticeId;
            }

            List<SmartParam> ePPParms = new List<SmartParam>();
            // The enterprise clause is always present, the practice clause is added only for a
            // practice chart, and the person clause comes last. For an enterprise chart this gives
            // enterprise_id = @enterpriseId AND person_id = @personId.
            string enterprisePracticeQry = "enterprise_id = @enterpriseId";
            ePPParms.Add(new SmartParam("@enterpriseId", m_enterpriseId, System.Data.ParameterDirection.Input));

            if (!enterpriseChart)
            {
                enterprisePracticeQry += " AND practice_id = @practiceId";
                ePPParms.Add(new SmartParam("@practiceId", m_practiceId, System.Data.ParameterDirection.Input));
            }
            enterprisePracticeQry += " AND person_id = @personId";
            ePPParms.Add(new SmartParam("@personId", personId, System.Data.ParameterDirection.Input));
            var myResults = new Dictionary<string, PatientExtended>();

            //Get DB Template Spec
            string strTemplate = "patient_";
            // Columns the template table must hold before it is queried.
            string[] strRequiredFields = { "enterprise_id", "practice_id", "person_id", "created_by", "create_timestamp", "modified_by", "modify_timestamp",
			     							"emer_relation", "emer_last", "emer_first", "emer_mi", "emer_addr1", "emer_addr2", "emer_city", "emer_state", "emer_zip",
			     							"emer_phone", "emer_altphone", "emer_altdesc", "blood_type", "NoAllergies" };

            TemplateSchemaValidator validator = new TemplateSchemaValidator();
            if (validator.ValidateTemplateSchema(strTemplate, strRequiredFields))
            {
                // FormattedSelectList is read only after validation succeeds; the query runs on
                // its own client with no transaction option.
                string qry = "SELECT " + validator.FormattedSelectList + " FROM " + strTemplate + " WHERE " + enterprisePracticeQry;

                IEnumerable<PatientExtended> rows = null;
                using (DatabaseClient dbClient = new DatabaseClient(Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    using (var query = new SmartDataTable(qry, dbClient, ePPParms.ToArray()))
                    {
                        rows = new EntityHelper<PatientExtended>(query);
                    }
                }
                foreach (PatientExtended row in rows)
                {
                    myResults.Add(row.PracticeId, row);
                }
            }
            else
            {
                // On failure nothing is queried and the empty dictionary is returned, the same
                // result as a person with no rows.
                Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId.ToString() + " PatientExtended data access - failed to validate Patient_ template schema, extended patient data will not be available");
            }

            Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId.ToString() + " PatientExtended data access done");
            return myResults;
        }
    }
}
