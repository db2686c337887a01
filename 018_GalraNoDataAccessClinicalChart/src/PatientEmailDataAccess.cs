/*
 * Loads a patient's emails, each paired with the encounter it belongs to, and returns them keyed
 * by email id. Get takes the enterprise and practice ids from the session when one is present, and
 * otherwise keeps the ids given to the constructor. It then opens a client on the main database
 * and passes it to GetEmails, which builds a parameterized join of patient_email with
 * patient_encounter. The enterpriseChart flag decides whether results are limited to the current
 * practice.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalraNo.Contract.ClinicalChart;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;
using GalraNo.Data;
using GalraNo.Core;
using GalraNo.iFX.Core;
using ServiceModel = System.ServiceModel;

namespace GalraNo.DataAccess.ClinicalChart
{
  [InProcServiceBehavior]
  public class PatientEmailDataAccess : InProcServiceBase, IPatientEmailGet
  {
    #region Private Vars

    /// <summary>
    /// Both ids stay empty unless the constructor sets them or Get copies them from the session.
    /// When a session exists, its values replace whatever the constructor supplied.
    /// </summary>
    private string m_enterpriseId = string.Empty;
    private string m_practiceId = string.Empty;

    #endregion

    #region Constructors

    public PatientEmailDataAccess()
    {
    }

    public PatientEmailDataAccess(string enterpriseId, string practiceId)
    {
      m_enterpriseId = enterpriseId;
      m_practiceId = practiceId;
    }

    #endregion

    #region IPatientEmail

    [ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
    public Dictionary<Guid, PatientEmail> Get(Guid personId, bool enterpriseChart)
    {
      if(base.Session != null)
      {
        m_enterpriseId = base.Session.EnterpriseId;
        m_practiceId = base.Session.PracticeId;
      }

      using(DatabaseClient dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
      {
        // ToDictionary throws if two rows share an EmailId. DISTINCT only removes rows that are
        // identical in every selected column, so it does not prevent this.
        return GetEmails(dbClient, personId, enterpriseChart).ToDictionary(report => report.EmailId);
      }
    }

    #endregion

    #region Private Methods

    private IEnumerable<PatientEmail> GetEmails(DatabaseClient dbClient, Guid personId, bool enterpriseChart)
    {
      // Flag for nolock
      string nolock = String.Empty;
      // The table hint is SQL Server syntax, so other drivers get plain table names.
      if(dbClient.DBType == DatabaseType.SqlClient)
      {
        nolock = " WITH (NOLOCK) ";
      }

      List<SmartParam> smartParams = new List<SmartParam>();

      string sql = "SELECT DISTINCT p.enterprise_id, p.practice_id, p.person_id, p.enc_timestamp, p.enc_timestamp_tz, p.enc_id, e.email_desc, e.email_id, e.email_file, e.location, e.sub_location " +
                   "FROM patient_email e " + nolock + ", patient_encounter p " + nolock + " ";

      string whereClause = "WHERE e.enterprise_id = @enterpriseId ";
      smartParams.Add(new SmartParam("@enterpriseId", m_enterpriseId));

      // With enterpriseChart false the query carries three parameters: enterprise, practice and
      // person. With true it carries only two, and emails from any practice of the enterprise are
      // returned.
      if(!enterpriseChart)
      {
        whereClause += "AND e.practice_id = @practiceId ";
        smartParams.Add(new SmartParam("@practiceId", m_practiceId));
      }

      whereClause += "AND e.person_id = @personId ";
      smartParams.Add(new SmartParam("@personId", personId));

      whereClause += "AND p.enterprise_id = e.enterprise_id ";

      if(!enterpriseChart)
      {
        whereClause += "AND p.practice_id = e.practice_id ";
      }

      // This is an inner join written in the WHERE clause, so an email with no matching encounter
      // row is dropped from the result.
      whereClause += "AND p.person_id = e.person_id AND p.enc_id = e.enc_id ";

      string query = sql + whereClause;

      using(SmartDataTable dt = new SmartDataTable(query, dbClient, smartParams.ToArray()))
      {
        return new EntityHelper<PatientEmail>(dt);
      }
    }

    #endregion
  }
}
