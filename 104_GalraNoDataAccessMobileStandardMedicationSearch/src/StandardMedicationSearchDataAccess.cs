/*
 * Looks up standard medications whose description begins with the given text, and lists the
 * medication class types sorted by description. Both operations hand their SQL and parameters to
 * one private Read helper, which opens a connection, runs the query and returns the rows as a list
 * of the requested contract type.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.MedicationMaster;
using GalraNo.Contract.Mobile.StandardMedicationSearch;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.Mobile.StandardMedicationSearch
{
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IStandardMedicationSearchDataAccess
    {
        [OperationContract]
        IEnumerable<MedicationMasterSearchResult> Search(FilterCriteria criteria);

        [OperationContract]
        IEnumerable<MedicationClassType> GetMedicationClassTypes();
    }

    /// <summary>
    /// Searches the medication master by the start of the medication's description.
    /// </summary>
    [InProcServiceBehavior]
    public class StandardMedicationSearchDataAccess : InProcServiceBase, IStandardMedicationSearchDataAccess
    {
        /// <summary>
        /// Select list used by Search; the m alias must match the alias given to fdb_medication in
        /// its FROM clause.
        /// </summary>
        private const string MEDICATION_COLUMNS = "m.medid, m.med_id_desc, m.med_name_id, m.med_name, m.generic_med_id, m.generic_name, m.generic_indicator, " +
            "m.ndc_id, m.gcn_seqno, m.hicl_seqno, m.med_strength, m.med_strength_uom, m.med_dosage_form_id, m.med_dosage_form_desc, " +
            "m.med_route_id, m.med_route_desc, m.med_ref_dea_cd";

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<MedicationMasterSearchResult> Search(FilterCriteria criteria)
        {
            // The prefix match is built by appending % to the name, so "ami" becomes "ami%" and
            // matches every description starting with ami. A null name concatenates to just "%",
            // which matches all rows, and a % or _ inside the name acts as a LIKE wildcard.
            return Read<MedicationMasterSearchResult>("SELECT " + MEDICATION_COLUMNS + " FROM fdb_medication m WHERE m.med_id_desc LIKE @med_name ORDER BY m.med_id_desc",
                new SmartParam("@med_name", criteria.MedicationName + "%"));
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<MedicationClassType> GetMedicationClassTypes()
        {
            return Read<MedicationClassType>("SELECT class_type_id, description FROM medication_class_type ORDER BY description");
        }

        private static List<T> Read<T>(string sql, params SmartParam[] parameters) where T : new()
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var sdt = new SmartDataTable(sql, dbClient, parameters))
            {
                // ToList enumerates every row while the table and connection are still open,
                // before the using blocks dispose them.
                return new EntityHelper<T>(sdt).ToList();
            }
        }
    }
}
