/*
 * Loads a patient's equipment reports that are not marked deleted, together with each report
 * type's description, and returns them keyed by the report's unique id. Get takes the enterprise
 * and practice ids from the session when one is present, and otherwise uses the constructor's
 * values. It then opens a main-database client and passes it to GetEquipmentReports, which builds
 * the parameterized query. When enterpriseChart is true the practice filter is left out.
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
  public class PatientEquipmentReportDataAccess : InProcServiceBase, IPatientEquipmentReportGet
  {
    #region Private Vars

    /// <summary>
    /// Both ids are empty unless the constructor or the session in Get supplies them. When a
    /// session exists, Get's session values take precedence.
    /// </summary>
    private string m_enterpriseId = string.Empty;
    private string m_practiceId = string.Empty;

    #endregion

    #region Constructors

    public PatientEquipmentReportDataAccess()
    {
    }

    public PatientEquipmentReportDataAccess(string enterpriseId, string practiceId)
    {
      m_enterpriseId = enterpriseId;
      m_practiceId = practiceId;
    }

    #endregion

    #region IPatientEquipmentReport

    [ServiceModel.OperationBehavior(TransactionScopeRequired = false)]
    public Dictionary<Guid, PatientEquipmentReport> Get(Guid personId, bool enterpriseChart)
    {
      if(base.Session != null)
      {
        m_enterpriseId = base.Session.EnterpriseId;
        m_practiceId = base.Session.PracticeId;
      }

      using(DatabaseClient dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
      {
        // UniqId must be unique across the returned rows, or ToDictionary throws.
        return GetEquipmentReports(dbClient, personId, enterpriseChart).ToDictionary(report => report.UniqId);
      }
    }

    #endregion

    #region Private Methods

    private IEnumerable<PatientEquipmentReport> GetEquipmentReports(DatabaseClient dbClient, Guid personId, bool enterpriseChart)
    {
      // Flag for nolock
      string nolock = String.Empty;
      if(dbClient.DBType == DatabaseType.SqlClient)
      {
        // The table hint is SQL Server syntax, so other drivers get plain table names.
        nolock = " WITH (NOLOCK) ";
      }

      List<SmartParam> smartParams = new List<SmartParam>();

      // The left outer join keeps reports whose equip_report_num has no matching type row. For
      // those reports the description comes back null.
      string sql = "SELECT peq.uniq_id, peq.create_timestamp, ert.equip_report_description, peq.test_status FROM Patient_Equip_Rpt peq " + nolock +
                   "LEFT OUTER JOIN Equip_Report_Types ert " + nolock + "ON ert.equip_report_num = peq.equip_report_num ";

      string whereClause = "WHERE peq.enterprise_id = @enterpriseId ";
      smartParams.Add(new SmartParam("@enterpriseId", m_enterpriseId));

      // Only practice-level charts add the @practiceId filter, giving three parameters instead of
      // two. Enterprise charts see reports from every practice.
      if(!enterpriseChart)
      {
        whereClause += "AND peq.practice_id = @practiceId ";
        smartParams.Add(new SmartParam("@practiceId", m_practiceId));
      }

      whereClause += "AND peq.person_id = @personId ";
      smartParams.Add(new SmartParam("@personId", personId));

      // Both cases of the deleted marker are excluded. A NULL delete_ind fails both comparisons as
      // well, so those rows are also left out.
      whereClause += "AND (peq.delete_ind <> 'Y' AND peq.delete_ind <> 'y') ";

      string query = sql + whereClause;

      using(SmartDataTable dt = new SmartDataTable(query, dbClient, smartParams.ToArray()))
      {
        return new EntityHelper<PatientEquipmentReport>(dt);
      }
    }

    #endregion
  }
}
