/*
 * Loads the patient rows of one person, either in one practice or across every practice of the
 * enterprise, and returns them keyed by practice id. The scope comes from the Session when one
 * exists, otherwise from the constructor. The query runs on a new connection on every call, with
 * trace log lines marking its start and end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Core;
using GalraNo.Core.Logging;
using GalraNo.Data;
using GalraNo.DataAccess.Persons;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// Read-only access to the patient table. The scope fields are used only by Get.
    /// </summary>
    [InProcServiceBehavior]
    public class PatientDataAccess : InProcServiceBase, IPatientGet
    {
        private string m_enterpriseId = string.Empty;
        private string m_practiceId = string.Empty;

        public PatientDataAccess()
        {
            
        }

        /// <summary>
        /// Lets callers without a Session give the scope that Get filters on.
        /// </summary>
        public PatientDataAccess(string enterpriseId, string practiceId)
        {
            m_enterpriseId = enterpriseId;
            m_practiceId = practiceId;
        }

        /// <summary>
        /// With enterpriseChart false only rows in the scope practice are read. With true, rows
        /// from every practice in the enterprise are read, each becoming its own dictionary entry.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
    	public Dictionary<string, Patient> Get(Guid personId, bool enterpriseChart)
        {
            // Session values replace the constructor ones and stay in the fields for later calls
            // on this instance.
            if (Session != null)
            {
                m_enterpriseId = Session.EnterpriseId;
                m_practiceId = Session.PracticeId;
            }
            // Including the thread id lets the start and end trace lines of concurrent calls be
            // paired.
            Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId + " Patient DB Start");
            var smartParams = new List<SmartParam>();
            var whereClause = "enterprise_id = @enterpriseId";
            smartParams.Add(new SmartParam("@enterpriseId", m_enterpriseId));
            if (!enterpriseChart)
            {
                whereClause += " AND practice_id = @practiceId";
                smartParams.Add(new SmartParam("@practiceId", m_practiceId));
            }
            whereClause += " AND person_id = @personId";
            smartParams.Add(new SmartParam("@personId", personId));

            var sqlStmt =
                "SELECT enterprise_id, practice_id, person_id, first_office_enc_date, last_office_enc_date, next_office_enc_date, " +
                "pharmacy_code_1_id, pharmacy_code_2_id, default_location_id, privacy_level, suppress_billing_ind, " +
                "preferred_provider_id, financial_class, site_id, med_rec_nbr, guar_id, guar_type, contact_person_id, user_defined1, " +
                "user_defined2, user_defined3, user_defined4, user_defined5, user_defined6, user_defined7, user_defined8, " +
                "print_stmt_ind, last_letter_date, rendering_prov_id, co_managed_ind, co_managed_prov_id, mrkt_plan_id, " +
                "mrkt_source_id, mrkt_source_type, mrkt_comments, referring_prov_id, last_print_statement_date, privacy_notice_code_id, " +
                "privacy_notice_issued, privacy_notice_received, nxmd_enrollment, privacy_notice_notes, head_of_household_id, outsource_exempt_ind, mrkt_details, " +
                "first_office_enc_date, last_office_enc_date, next_office_enc_date, " +
                "pharmacy_code_1_id, pharmacy_code_2_id, preferred_provider_id, " +
                "created_by, create_timestamp, modified_by, modify_timestamp, create_timestamp_tz, modify_timestamp_tz " +
                "FROM patient WHERE " + whereClause;
            
            IEnumerable<Patient> entityItems = null;
        	// Always a new connection, disposed after the read; this method takes no transaction
        	// id.
        	using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
            	using (var patientTable = new SmartDataTable(sqlStmt, dbClient, smartParams.ToArray()))
            	{
            		entityItems = new EntityHelper<Patient>(patientTable);
            	}
            }
            
            var patients = new Dictionary<string, Patient>();
            foreach (var patient in entityItems)
            {
                // Keyed by PracticeId, so two rows for the same practice make Dictionary.Add throw
                // ArgumentException. No rows gives an empty dictionary.
                patients.Add(patient.PracticeId, patient);
            }

            Logger.Trace("Thread " + Thread.CurrentThread.ManagedThreadId + " Patient data access done");
            return patients;
        }
    }
}
