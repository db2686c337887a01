/*
 * Reads one person's female history data from the Histories_ table joined to patient_encounter and
 * returns it keyed by encounter id. This data covers pregnancy status, gravida and para counts,
 * and menopause. The enterprise and practice ids that scope the query come from the constructor,
 * or from the session when one exists. The practice filter is dropped for an enterprise-wide
 * chart. The expected columns are first checked against the Histories_ template schema. If that
 * check fails, no query runs, a trace is written and an empty dictionary is returned.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.Threading;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Core;
using GalraNo.Core.InstanceManagement;
using GalraNo.Core.Logging;
using GalraNo.Core.Messaging;
using GalraNo.Core.Security;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Core.IO;
using GalraNo.iFX.Server.Core;

#endregion

namespace GalraNo.DataAccess.ClinicalChart
{
    [InProcServiceBehavior]
    public class PatientHistoriesDataAccess : InProcServiceBase,
                                               IPatientHistoriesGet
    {
        #region Local Variables

        /// <summary>
        /// Both ids default to empty strings and are bound as query parameters in Get. Get
        /// overwrites them whenever Session is non-null, so constructor values are used only when
        /// there is no session.
        /// </summary>
        private string m_enterpriseId = string.Empty;
        private string m_practiceId = string.Empty;

        #endregion

        #region Constructors

        public PatientHistoriesDataAccess()
        {
        }

        public PatientHistoriesDataAccess(
            string enterpriseId,
            string practiceId)
        {
            m_enterpriseId = enterpriseId;
            m_practiceId = practiceId;
        }

        #endregion
        /// <summary>
        ///  Get Patient's History Detail
        /// </summary>

        [OperationBehavior(TransactionScopeRequired = false)]
        public Dictionary<Guid, PatientHistories> Get(Guid personId, bool enterpriseChart)
        {
            string threadDisplayName = "Thread ";
            Logger.Trace(threadDisplayName + Thread.CurrentThread.ManagedThreadId + " PatientHistories DB Start");

            // The session ids replace the fields on this instance, so they also carry into later
            // calls.
            if (Session != null)
            {
                m_enterpriseId = Session.EnterpriseId;
                m_practiceId = Session.PracticeId;

                }

            Dictionary<Guid, PatientHistories> patientHistories = new Dictionary<Guid, PatientHistories>();

            List<SmartParam> parameters = new List<SmartParam>();

            // The filter is built step by step. With enterpriseChart true it ends as
            // "h.enterprise_id = @enterpriseId AND h.person_id = @personId AND h.enc_id =
            // pe.enc_id ". With false, the practice condition sits between the enterprise and
            // person conditions.
            string whereClause = "h.enterprise_id = @enterpriseId";
            parameters.Add(new SmartParam("@enterpriseId", m_enterpriseId, ParameterDirection.Input));
            if (enterpriseChart == false)
            {
                whereClause = whereClause + " AND h.practice_id = @practiceId";
                parameters.Add(new SmartParam("@practiceId", m_practiceId, ParameterDirection.Input));
            }

            whereClause = whereClause + " AND h.person_id = @personId";
            // This is the join condition between the two tables. Its trailing space keeps it apart
            // from the ORDER BY text, which is appended with no leading space.
            whereClause = whereClause + " AND h.enc_id = pe.enc_id ";

            parameters.Add(new SmartParam("@personId", personId, ParameterDirection.Input));
            
            var selectColumns = "h.enterprise_id, h.practice_id, h.enc_id, h.created_by, h.create_timestamp, h.modified_by, h.modify_timestamp, h.create_timestamp_tz, h.modify_timestamp_tz, h.pregnantNow, h.gravida, h.living, h.paraLive, h.paraTerm, h.paraPreTerm, h.paraAbortion, h.post_menop, pe.enc_timestamp ";

            // The select list ends in a space so that FROM is not glued to the last column. Rows
            // come back with the most recently modified history first.
            var patientHistoriesQueryText = "SELECT " + selectColumns + 
                                     "FROM Histories_ h, patient_encounter pe WHERE " + whereClause +
                                     "ORDER BY h.modify_timestamp DESC";
            const string templateName = "Histories_";
            // These names are the Histories_ columns in the select list. pe.enc_timestamp is left
            // out because it belongs to patient_encounter.
            var columnNames = new string[] { "enterprise_id", "practice_id", "enc_id", "created_by", "create_timestamp", "modified_by", "modify_timestamp", "create_timestamp_tz", "modify_timestamp_tz", "pregnantNow", "gravida", "living", "paraLive", "paraTerm", "paraPreTerm", "paraAbortion", "post_menop" };
            var validator = new TemplateSchemaValidator();
            // The query runs only if every listed column passes schema validation.
            if (validator.ValidateTemplateSchema(templateName, columnNames))
            {
                // The database client and the result table are disposed when the block ends,
                // including when row mapping throws.
                using (DatabaseClient databaseClientHist = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                using (SmartDataTable historyData = new SmartDataTable(patientHistoriesQueryText, databaseClientHist, parameters.ToArray()))
                {
                    if (historyData.Count > 0)
                    {
                        foreach (SmartRow historyRow in historyData)
                        {
                            PatientHistories patientHistory = new PatientHistories();
                            patientHistory.EnterpriseId = historyRow["enterprise_id"].GetString();
                            patientHistory.PracticeId = historyRow["practice_id"].GetString();
                            patientHistory.EncounterId = historyRow["enc_id"].GetSysGuid();
                            patientHistory.CreatedBy = historyRow["created_by"].GetInt32Safe();
                            patientHistory.CreateTimestamp = historyRow["create_timestamp"].GetDateTime();
                            patientHistory.ModifiedBy = historyRow["modified_by"].GetInt32Safe();
                            patientHistory.ModifyTimestamp = historyRow["modify_timestamp"].GetDateTime();
                            patientHistory.CreateTimestampTz = historyRow["create_timestamp_tz"].GetInt32Safe();
                            patientHistory.ModifyTimestampTz = historyRow["modify_timestamp_tz"].GetInt32Safe();
                            // A null or empty pregnantNow becomes Unknown. Otherwise Enum.Parse
                            // reads the text as a member name or a number. Text that is neither
                            // makes it throw, and the whole call fails.
                            patientHistory.PregnancyStatus = historyRow["pregnantNow"].IsNullOrEmpty ? PregnancyStatus.Unknown : (PregnancyStatus)Enum.Parse(typeof(PregnancyStatus), historyRow["pregnantNow"].GetString());
                            patientHistory.Gravid = historyRow["gravida"].GetInt32Safe();
                            patientHistory.LivingChildren = historyRow["living"].GetInt32Safe();
                            patientHistory.ParaLive = historyRow["paraLive"].GetInt32Safe();
                            patientHistory.ParaTerm = historyRow["paraTerm"].GetInt32Safe();
                            patientHistory.ParaPreterm = historyRow["paraPreTerm"].GetInt32Safe();
                            patientHistory.ParaAbortion = historyRow["paraAbortion"].GetInt32Safe();
                            // When post_menop is null, Menopausal keeps the default that
                            // PatientHistories gives it. A value of 1 maps to true and any other
                            // value maps to false.
                            if (historyRow["post_menop"].IsNullOrEmpty == false)
                            {
                                if (historyRow["post_menop"].GetInt32Safe() == 1)
                                {
                                    patientHistory.Menopausal = true;
                                }
                                else
                                {
                                    patientHistory.Menopausal = false;
                                }
                            }
                            // Each encounter id may appear only once. A second row with the same
                            // enc_id makes Dictionary.Add throw an ArgumentException.
                            patientHistories.Add(patientHistory.EncounterId, patientHistory);
                        }
                    }
                }
            }
            else
            {
                Logger.Trace(String.Format(threadDisplayName + "{0} {1}", Thread.CurrentThread.ManagedThreadId, "PatientHistories data access - failed to validate Histories_ template schema, extended female demographics data will not be available"));
            }
            // This closing trace is written on both paths, whether the query ran or the schema
            // check failed.
            Logger.Trace(true, threadDisplayName + Thread.CurrentThread.ManagedThreadId + " PatientHistories data access done");

            return patientHistories;
        }
    }
}
