/*
 * Loads reported lab panels and their result rows for a patient or for one order, and maps them
 * into ReportedPanel objects that each carry a list of ReportedResult entries. The patient lookups
 * call a stored procedure with enterprise, practice and person parameters. The order lookup runs
 * inline SQL, with an optional filter on the confidential indicator. All paths hand an open data
 * reader to the private GetResults mapper, which reads it to the end and closes it. That mapper
 * groups rows into panels by the unique_obr_num Guid and calls ReadReportedResult for each usable
 * result row.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.ServiceModel;
using System.Data.SqlClient;
using System.Data;

using GalraNo.iFX.Server.Core;
using GalraNo.Core;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Orders;
using GalraNo.Data;
using GalraNo.Data.Filters;
using GalraNo.iFX.Core;
using IDbCommand = System.Data.IDbCommand;
using GalraNo.iFX.Server;
using GalraNo.iFX.Server.ContractsDataAccess;
using GalraNo.iFX.Server.ContractsDB;
using GalraNo.iFX.Data;
using GalraNo.Core.Communication;
using GalraNo.Core.Communication.Messages;
using GalraNo.Core.ImageChunk;
using GalraNo.Core.ProcessInterface;
using IsolationLevel = System.Data.IsolationLevel;
using Convert = GalraNo.Contract.Orders.Convert;

namespace GalraNo.DataAccess.ClinicalChart
{
	/// <summary>
	/// Patient specific Result Data Access Service
	/// </summary>
	[InProcServiceBehavior]
	public class PatientResultDataAccess : InProcServiceBase, IPatientResultGet, IPatientResultCrud
	{
		/// <summary>
		/// User Stored Procedure used for Getting all panel and result information
		/// </summary>
		static readonly string GetResultsSP = "ng_lab_get_results";
		/// <summary>
		/// The SQL used to select all results from an order.
		/// </summary>
		static readonly string GetResultsByOrderSql =
			"SELECT r.obs_batt_id, r.test_desc, x.obs_id, " +
			"			x.result_desc, x.observ_value, x.abnorm_flags, r.coll_date_time, l.create_timestamp AS orderTime, " +
			"			x.units, x.ref_range, x.obx_seq_num, r.unique_obr_num, x.obs_date_time, NULL as enc_id, " +
			"			x.create_timestamp AS resultTime, x.result_seq_num, x.comment_ind, r.ngn_order_num, " +
			"			x.result_comment AS comments, r.create_timestamp AS panelTime, r.obr_comment, " +
			"			r.order_result_stat AS panelStatus, x.observ_result_stat, r.ng_test_desc, x.clinical_name, " +
			"			x.prod_id_code1, x.prod_id_code1_txt, x.prod_id_code1_typ, r.spec_src_code1, r.spec_src_code1_txt, " +
			"             r.coll_date_time_tz, l.create_timestamp_tz as order_create_timestamp_tz, r.date_time_reported, " +
			"			r.date_time_reported_tz, r.create_timestamp_tz as panel_create_timestamp_tz, x.obs_date_time_tz, " +
			"			x.loinc_code " +
			" FROM lab_nor l, lab_results_obr_p r " +
			"LEFT JOIN lab_results_obx x ON (r.unique_obr_num = x.unique_obr_num AND (x.delete_ind != 'Y' OR x.delete_ind IS NULL)) " +
			"WHERE l.order_num = @orderNum " +
			"AND l.order_num = r.ngn_order_num " +
			"AND (r.delete_ind != 'Y' OR r.delete_ind IS NULL){0} " +
			"ORDER BY r.test_desc, r.create_timestamp DESC, x.result_seq_num, x.result_desc";

		/// <summary>
		/// Enterprise and practice IDs used by Get; they come from the two-argument constructor and
		/// are replaced by the session values whenever a session exists.
		/// </summary>
		private string m_enterpriseId = string.Empty;
		private string m_practiceId = string.Empty;

		/// <summary>
		/// Tells the row mappers which lookup produced the reader; the order query passes Order and
		/// both person lookups pass Person.
		/// </summary>
		private enum GetResultsBy
		{
			Order,
			Encounter,
			Person
		}
		#region Read
		/// <summary>
		/// Constructor default
		/// </summary>
		public PatientResultDataAccess()
		{
            
		}

        public PatientResultDataAccess(string enterpriseId, string practiceId)
        {
            m_enterpriseId = enterpriseId;
            m_practiceId = practiceId;
        }

		/// <summary>
		/// Retrieves a set of reported panels using a person ID
		/// </summary>
		/// <param name="personId"></param>
		/// <param name="enterpriseChart"></param>
		/// <returns></returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public Dictionary<Guid, ReportedPanel> Get(Guid personId, bool enterpriseChart)
		{
            // Session values take precedence over constructor values, so the constructor IDs only
            // matter when the service runs without a session.
            if (Session != null)
            {
                m_enterpriseId = Session.EnterpriseId;
                m_practiceId = Session.PracticeId;
            }
			IEnumerable<ReportedPanel> reportedPanels = null;
			SmartParam personIdParam = new SmartParam("pi_person_id", personId);
            SmartParam enterpriseIdParam = new SmartParam("pi_enterprise_id", m_enterpriseId);
            // For an enterprise-wide chart the stored procedure receives an empty practice ID
            // instead of the current practice.
            SmartParam practiceIdParam = new SmartParam("pi_practice_id", enterpriseChart ? string.Empty : m_practiceId);

            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var dbCommand = dbClient.CreateDBCommand(GetResultsSP, enterpriseIdParam, practiceIdParam, personIdParam))
            {
                // The mapper reads the whole reader into a list and closes it, so the panels are
                // complete before the command and client are disposed.
                reportedPanels = GetResults(dbCommand.ExecuteReader(), GetResultsBy.Person);
            }

            var result = new Dictionary<Guid, ReportedPanel>();
		    // Only the first 125 panels in reader order are kept. Panel IDs are unique because the
		    // mapper builds one panel per unique_obr_num, so Add does not meet a duplicate key.
		    foreach (ReportedPanel rp in reportedPanels.Take(125))
		    {
                rp.PracticeID = m_practiceId;
		        result.Add(rp.PanelID, rp);
		    }
			return result;
		}
		
		/// <summary>
		/// Gets all results on an order
		/// </summary>
		/// <param name="orderID">Order ID</param>
		/// <param name="showConfidential"></param>
		/// <returns></returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public IEnumerable<ReportedPanel> GetResults(Guid orderID, bool showConfidential)
		{
			// The @orderNum parameter is bound to l.order_num, which the query joins to
			// r.ngn_order_num.
			SmartParam orderParam = new SmartParam("@orderNum", orderID);
			string sql = null;

			// The {0} slot in GetResultsByOrderSql sits after the panel delete check. It stays
			// empty when confidential panels are shown; otherwise it adds a filter on
			// r.confidential_ind.
			if (showConfidential)
			{
				sql = string.Format(GetResultsByOrderSql, string.Empty);
			}
			else
			{
				sql = string.Format(GetResultsByOrderSql, " AND r.confidential_ind = @confidential");
			}

			using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
			{
				if (showConfidential)
				{
					using (var dbCommand = dbClient.CreateDBCommand(sql, orderParam))
					{
						return GetResults(dbCommand.ExecuteReader(), GetResultsBy.Order);
					}
				}
				// When confidential panels are hidden, @confidential is bound to 'N', so only
				// panels whose confidential_ind equals 'N' are returned.
				using (var dbCommand = dbClient.CreateDBCommand(sql, orderParam, new SmartParam("@confidential", 'N')))
				{
					return GetResults(dbCommand.ExecuteReader(), GetResultsBy.Order);
				}
			}
		}
		/// <summary>
		/// Gets Reported Results using an enterprise id, practice id, and person id.
		/// </summary>
		/// <param name="enterpriseID"></param>
		/// <param name="practiceID"></param>
		/// <param name="personID"></param>
		/// <returns></returns>
		[OperationBehavior(TransactionScopeRequired=false)]
		public IEnumerable<ReportedPanel> GetResults(string enterpriseID, string practiceID, Guid personID)
		{
			SmartParam personIdParam = new SmartParam("pi_person_id", personID);
			SmartParam enterpriseIdParam = new SmartParam("pi_enterprise_id", enterpriseID);
			SmartParam practiceIdParam = new SmartParam("pi_practice_id", practiceID);
			
			using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
			using (var dbCommand = dbClient.CreateDBCommand(GetResultsSP, enterpriseIdParam, practiceIdParam, personIdParam))
			{
				return GetResults(dbCommand.ExecuteReader(), GetResultsBy.Person);
			}
		}
		#endregion
		#region Add

		public void AddPanel(ReportedPanel panel)
		{
			throw new NotImplementedException("");
		}

		#endregion
		#region Access	
		private ReportedResult ReadReportedResult(Guid panelID, string obsID, IDataReader reader, GetResultsBy resultsBy)
		{
			// Ordinals are looked up again on every call, once for each result row, because the
			// reader is already positioned on the current row by the caller.
			int orderTimeIndex = reader.GetOrdinal("resultTime");
			int seqNumIndex = reader.GetOrdinal("obx_seq_num");
			int clinicalNameIndex = reader.GetOrdinal("clinical_name");
			int valueIndex = reader.GetOrdinal("observ_value");
			int abnormIndex = reader.GetOrdinal("abnorm_flags");
			int unitsIndex = reader.GetOrdinal("units");
			int refRangeIndex = reader.GetOrdinal("ref_range");
			int resDtIndex = reader.GetOrdinal("obs_date_time");
			int resSeqNumIndex = reader.GetOrdinal("result_seq_num");
			int commentIndex = reader.GetOrdinal("comments");
			int statIndex = reader.GetOrdinal("observ_result_stat");
			int resDtTzIndex = reader.GetOrdinal("obs_date_time_tz");

			ReportedResult rvTmp = new ReportedResult(); // result holder

			rvTmp.PanelID = panelID;
			rvTmp.ObservationID = obsID;
			// obx_seq_num is read without a null check, so every result row passed here must carry
			// a value in that column.
			rvTmp.ObxSequence = reader.GetInt32(seqNumIndex);

			if (!reader.IsDBNull(clinicalNameIndex))
			{
				rvTmp.ClinicalName = reader.GetString(clinicalNameIndex);
			}
			if (!reader.IsDBNull(valueIndex))
			{
				rvTmp.Value = reader.GetString(valueIndex);
			}
			if (!reader.IsDBNull(abnormIndex))
			{
				rvTmp.Flag = reader.GetString(abnormIndex);
			}
			if (!reader.IsDBNull(unitsIndex))
			{
				rvTmp.Units = reader.GetString(unitsIndex);
			}
			if (!reader.IsDBNull(refRangeIndex))
			{
				rvTmp.Range = reader.GetString(refRangeIndex);
			}
			if (!reader.IsDBNull(resDtIndex))
			{
				rvTmp.ObsDateTime = reader.GetDateTime(resDtIndex);
			}
			if (!reader.IsDBNull(resSeqNumIndex))
			{
				rvTmp.DisplaySequence = reader.GetInt32(resSeqNumIndex);
			}
			if (!reader.IsDBNull(commentIndex))
			{
				rvTmp.Comment = reader.GetString(commentIndex);
			}
			// A status that is null or an empty string leaves ResultStatus at its default instead
			// of being converted.
			if (!reader.IsDBNull(statIndex))
			{
				string result = reader.GetString(statIndex);
				if (!string.IsNullOrEmpty(result))
				{
					rvTmp.ResultStatus = Convert.ToResultStatus(result);
				}
			}
			return rvTmp;
		}
		/// <summary>
		/// Turns the flat joined rows into panels. Rows for one panel repeat its columns once per
		/// result. For example, two rows that share panel G, with observation IDs A and B, give one
		/// panel G whose Results hold A and B. Panels are returned in the order of their first row,
		/// so the query's ORDER BY decides their order.
		/// </summary>
		IEnumerable<ReportedPanel> GetResults(IDataReader reader, GetResultsBy resultsBy)
		{
			// Temporary method to map sql rows into complex relationship 
			//    between panels and results
			Hashtable temporary = new Hashtable();
			// results list
			IList<ReportedPanel> results = new List<ReportedPanel>();

			try
			{
				// temporary place holder for panels
				ReportedPanel currentPanel = null;
				// cache the ordinals for these values so we don't have to anymore
				int battIDIndex = reader.GetOrdinal("obs_batt_id");
				int testDescIndex = reader.GetOrdinal("test_desc");
				int obsIDIndex = reader.GetOrdinal("obs_id");
				int orderIDIndex = reader.GetOrdinal("ngn_order_num");
				int panelIDIndex = reader.GetOrdinal("unique_obr_num");
				int orderTimeIndex = reader.GetOrdinal("orderTime");
				int panelNameIndex = reader.GetOrdinal("ng_test_desc");
				int collTimeIndex = reader.GetOrdinal("coll_date_time");
				int panelTimeIndex = reader.GetOrdinal("panelTime");
				int obrCommentIndex = reader.GetOrdinal("obr_comment");
				int panelStatusIndex = reader.GetOrdinal("panelStatus");
				int commentIndIndex = reader.GetOrdinal("comment_ind");
				int collectedTzIndex = reader.GetOrdinal("coll_date_time_tz");
				int orderTimeTzIndex = reader.GetOrdinal("order_create_timestamp_tz");
				int panelTimeTzIndex = reader.GetOrdinal("panel_create_timestamp_tz");

				while (reader.Read())
				{
					// if we dont have a results field, ignore the row as it is part of a panel with no results
					if (!reader.IsDBNull(battIDIndex) && !reader.IsDBNull(testDescIndex))
					{
						// cache the panel id
						Guid panelID = reader.GetGuid(panelIDIndex);
						// if we already have the panel in the hash, grab it.
						if (temporary.ContainsKey(panelID))
						{
							currentPanel = (ReportedPanel)temporary[panelID];
						}
						else
						{	// build a new panel
							// Panel-level fields are set only from the first row seen for each
							// panel; later rows for that panel add results only.
							currentPanel = new ReportedPanel();
							currentPanel.PanelID = panelID;
							currentPanel.OrderID = reader.GetGuid(orderIDIndex);
							currentPanel.ObsBatteryID = reader.GetString(battIDIndex);
							currentPanel.OrderCreateDateTime = reader.GetDateTime(orderTimeIndex);

							if (!reader.IsDBNull(panelNameIndex))
							{
								currentPanel.GalraNoDescription = reader.GetString(panelNameIndex);
							}

							// The panel is stored in both collections: the hashtable for lookup
							// and the list for the returned order.
							temporary[panelID] = currentPanel;
							results.Add(currentPanel);

							if (!reader.IsDBNull(collTimeIndex))
							{
								currentPanel.CollectionDateTime = reader.GetDateTime(collTimeIndex);
							}
							if (!reader.IsDBNull(panelTimeIndex))
							{
								currentPanel.CreateDate = reader.GetDateTime(panelTimeIndex);
							}
							if (!reader.IsDBNull(obrCommentIndex))
							{
								currentPanel.PanelComment = reader.GetString(obrCommentIndex);
							}
							if (!reader.IsDBNull(panelStatusIndex))
							{
								string result = reader.GetString(panelStatusIndex);
								if (!string.IsNullOrEmpty(result))
								{
									currentPanel.ResultStatus = Convert.ToResultStatus(result);
								}
							}
						}
						// cache the observation id
						if (!reader.IsDBNull(obsIDIndex))
						{
							// document and image results are not read as reported results
							string obsID = reader.GetString(obsIDIndex);
							// Because of the LEFT JOIN, a panel with no result rows gives one row
							// with a null obs_id, so it is returned with an empty Results list.
							// Rows whose IDs match the document or image observation IDs are also
							// left out of Results.
							if (obsID != ReportedDocument.DocumentObsID && obsID != ReportedDocument.ImageObsID)
							{
								ReportedResult rvTmp = ReadReportedResult(panelID, obsID, reader, resultsBy);
								// add the result to the current panel
								currentPanel.Results.Add(rvTmp);
							}
						}
					}
				}
			}
			finally
			{
				// The reader is closed whether the mapping finishes or throws, so callers never
				// close it themselves.
				if (reader != null)
				{
					// make sure to close the reader
					reader.Close();
				}
			}
			return results;
		}
		#endregion
    }
}
