/*
 * Builds and runs a parameterized SQL search over service items and returns at most 100 rows as
 * ProcedureMaster entities. Search asks BuildSQL for the query text, and BuildSQL fills the
 * parameter list it shares with Search. BuildWhere appends LIKE and category conditions, giving
 * each parameter name a suffix so that two calls can coexist in one query. With no service
 * category, the query is a UNION of group rows and item rows; with a category, items are joined to
 * the category cross-reference table.
 */
namespace GalraNo.DataAccess.ProcedureMaster
{
    using GalraNo.Contract.ProcedureMaster;
    using GalraNo.Core;
    using GalraNo.Data;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Data.Entity;
    using GalraNo.iFX.Server.Core;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.ServiceModel;
    using GalraNo.iFX.Cache;

    [InProcServiceBehavior]
    public class ProcedureMasterDataAccess : InProcServiceBase, IProcedureMasterDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ProcedureMaster> Search(SearchCriteria searchCriteria)
        {
            // BuildSQL adds every bound value to this list as it composes the text, so the list
            // has to be filled before the query runs.
            var parameters = new List<SmartParam>();
            var sqlExpression = this.BuildSQL(searchCriteria, ref parameters);

            IEnumerable<ProcedureMaster> entityHelper = null;
            using (var databaseClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                using (var dataTable = new SmartDataTable(sqlExpression.ToString(), databaseClient, parameters.ToArray()))
                {
                    // Maps the rows of the result table to ProcedureMaster entities.
                    entityHelper = new EntityHelper<ProcedureMaster>(dataTable);
                }
            }

            return entityHelper;
        }

        private string BuildSQL(SearchCriteria searchCriteria, ref List<SmartParam> parameters)
        {
            int max = Convert.ToInt32(100);
            string sqlExpression = "";
            string sWhere1 = "";

            // Today's date as yyyyMMdd text, compared with eff_date and exp_date with both ends
            // inclusive.
            var dt = DateTime.Now;
            string currDate = dt.ToString("yyyyMMdd");

            sWhere1 = "WHERE sim.service_item_lib_id = @serviceItemLibIdParam1 ";
            // The library id comes from the current session's practice preference keyed by
            // service_item_category_ind. It restricts both halves of the query.
            Guid serviceItemLibID = PreferenceCache.Groups.Practice.SingleOrDefault(p => p.PracticeId == this.Session.PracticeId).Preference<Guid>(PracticePreferenceKey.service_item_category_ind);
            parameters.Add(new SmartParam("@serviceItemLibIdParam1", serviceItemLibID, ParameterDirection.Input));

            // Suffix 1 yields names such as @descriptionParam1, which keeps them apart from the
            // suffix 2 names made for the group half.
            this.BuildWhere(searchCriteria, ref parameters, ref sWhere1, "1");

            // A null or empty category means no category filter, so groups from sim_groups are
            // offered alongside the items.
            if (searchCriteria.ServiceCategoryId == null || searchCriteria.ServiceCategoryId == System.Guid.Empty)
            {
                string sWhere2 = "WHERE sim.service_item_lib_id = @serviceItemLibIdParam2 ";
                parameters.Add(new SmartParam("@serviceItemLibIdParam2", serviceItemLibID, ParameterDirection.Input));

                this.BuildWhere(searchCriteria, ref parameters, ref sWhere2, "2");
                // Turns "sim.service_item_id LIKE" into "sim.service_item_group_name LIKE". The
                // parameter @service_item_idParam2 has no space after service_item_id, so its name
                // is left unchanged.
                sWhere2 = sWhere2.Replace("service_item_id ", "service_item_group_name ");
                // Group rows report their group name as service_item_id and a blank cpt4_code_id.
                // The item half is left open, so sWhere1, the date range and the delete check
                // appended below apply to it alone.
                sqlExpression = "SELECT sim.description AS service_item_desc, sim.service_item_group_name AS service_item_id, ' ' AS cpt4_code_id " + "FROM sim_groups sim " + sWhere2 + " AND sim.delete_ind <> 'Y' " + "UNION " +
                                "SELECT sim.description AS service_item_desc, sim.service_item_id AS service_item_id, sim.cpt4_code_id AS cpt4_code_id " + "FROM service_item_mstr sim " + "LEFT OUTER JOIN code_tables ct " + "ON sim.place_of_service = ct.code " + "AND ct.delete_ind <> 'Y' " + "AND ct.code_type = 'place_serv' ";
            }
            else
            {
                // Items are paired with svc_xref_mstr rows; the condition tying the two on
                // service_item_id comes from the WHERE text.
                sqlExpression = "SELECT DISTINCT sim.description AS service_item_desc, sim.service_item_id AS service_item_id, sim.cpt4_code_id AS cpt4_code_id " + "FROM svc_xref_mstr x, service_item_mstr sim " + "LEFT OUTER JOIN code_tables ct " + "ON sim.place_of_service = ct.code " + "AND ct.delete_ind <> 'Y' " + "AND ct.code_type = 'place_serv' ";
            }

            sqlExpression += sWhere1;

            sqlExpression = sqlExpression + " AND ('" + currDate + "' >= sim.eff_date  AND '" +
                                  currDate + "' <= sim.exp_date ) ";

            // Adds the category condition and the item join again, beside those BuildWhere put in
            // sWhere1, under a parameter name of its own.
            if (searchCriteria.ServiceCategoryId != null && searchCriteria.ServiceCategoryId != System.Guid.Empty)
            {
                string sSvcCategory = " AND x.svc_category_id = @svc_category_idParam4Category ";
                parameters.Add(new SmartParam("@svc_category_idParam4Category", searchCriteria.ServiceCategoryId, ParameterDirection.Input));
                sqlExpression += sSvcCategory;
                sqlExpression += " AND sim.service_item_id = x.service_item_id ";
            }

            sqlExpression += " AND sim.delete_ind <> 'Y' ";

            // Wraps the query as a derived table so the cap and the ordering apply to all rows.
            // For example, SELECT TOP 100 * FROM (...) AS service_item_mstr ORDER BY 1 sorts by
            // service_item_desc.
            sqlExpression = "SELECT TOP " + max.ToString() + " * " + "FROM (" + sqlExpression + ") AS service_item_mstr ";

            sqlExpression += "ORDER BY 1 ";

            return sqlExpression;
        }

        /// <summary>
        /// Appends one condition to sWhere for each filled criterion and adds the matching
        /// parameter, named with sPostfix.
        /// </summary>
        private void BuildWhere(SearchCriteria searchCriteria,
            ref List<SmartParam> parameters, ref string sWhere, string sPostfix)
        {
            if (searchCriteria.ServiceItemDescription != null &&
                searchCriteria.ServiceItemDescription != string.Empty)
            {
                // Treats * as the wildcard and makes every match a prefix match, so 'ab*c' becomes
                // 'ab%c%'. The criteria object is changed in place, so a second call sees the
                // converted value and adds no extra %.
                searchCriteria.ServiceItemDescription = searchCriteria.ServiceItemDescription.Replace("*", "%");
                if (!searchCriteria.ServiceItemDescription.EndsWith("%"))
                {
                    searchCriteria.ServiceItemDescription += "%";
                }

                sWhere = sWhere + "AND sim.description LIKE @descriptionParam" + sPostfix + " ";
                parameters.Add(new SmartParam("@descriptionParam" + sPostfix,
                    searchCriteria.ServiceItemDescription, ParameterDirection.Input));
            }

            if (searchCriteria.ServiceItemId != null &&
                searchCriteria.ServiceItemId != string.Empty)
            {
                searchCriteria.ServiceItemId = searchCriteria.ServiceItemId.Replace("*", "%");
                if (!searchCriteria.ServiceItemId.EndsWith("%"))
                {
                    searchCriteria.ServiceItemId += "%";
                }

                sWhere = sWhere + "AND sim.service_item_id LIKE @service_item_idParam" + sPostfix + " ";
                parameters.Add(new SmartParam("@service_item_idParam" + sPostfix,
                    searchCriteria.ServiceItemId, ParameterDirection.Input));
            }

            // This condition uses the alias x, which only the category form of the query declares.
            if (searchCriteria.ServiceCategoryId != null &&
                searchCriteria.ServiceCategoryId != System.Guid.Empty)
            {
                sWhere = sWhere + "AND x.svc_category_id = @svc_category_idParam" + sPostfix + " ";
                parameters.Add(new SmartParam("@svc_category_idParam" + sPostfix,
                    searchCriteria.ServiceCategoryId, ParameterDirection.Input));
                sWhere += "AND sim.service_item_id = x.service_item_id ";
            }
        }
    }
}
