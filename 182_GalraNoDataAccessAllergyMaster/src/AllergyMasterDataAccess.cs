using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.AllergyMaster
{
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IAllergyMasterDataAccess
    {
        [OperationContract]
        IEnumerable<Contract.AllergyMaster.AllergyMaster> Search(string searchPhrase, bool startWith);

        [OperationContract]
        IEnumerable<Contract.AllergyMaster.AllergyMaster> GetBaseIngredients(Contract.AllergyMaster.AllergyMaster allergyMaster);
    }

    /// <summary>
    /// Reads the allergy master (allergy_mstr) and, for a drug class, its ingredients from the
    /// drug knowledge base.
    /// </summary>
    [InProcServiceBehavior]
    public class AllergyMasterDataAccess : InProcServiceBase, IAllergyMasterDataAccess
    {
        /// <summary>
        /// The allergy type of a drug ingredient, whose allergy id is the ingredient's hic_seqn;
        /// the drug-utilisation review checks these against the patient's medications.
        /// </summary>
        private const int IngredientAllergyTypeId = 1;

        /// <summary>
        /// The allergens whose description starts with the phrase (startWith) or contains it,
        /// by description.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Contract.AllergyMaster.AllergyMaster> Search(string searchPhrase, bool startWith)
        {
            var pattern = (startWith ? string.Empty : "%") + searchPhrase + "%";
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var sdt = new SmartDataTable("SELECT allergy_id, allergy_type_id, description FROM allergy_mstr WHERE description LIKE @pattern ORDER BY description",
                dbClient, new SmartParam("@pattern", pattern)))
            {
                return new EntityHelper<Contract.AllergyMaster.AllergyMaster>(sdt);
            }
        }

        /// <summary>
        /// The base ingredients of a drug class (an allergy group, dam_agcsp): the root
        /// ingredients of the group's ingredients, as the ingredient allergens of the master.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Contract.AllergyMaster.AllergyMaster> GetBaseIngredients(Contract.AllergyMaster.AllergyMaster allergyMaster)
        {
            const string sql = "SELECT DISTINCT am.allergy_id, am.allergy_type_id, am.description FROM dammstr d " +
                "INNER JOIN hictbl h ON h.hic_seqn = d.hic_seqn " +
                "INNER JOIN allergy_mstr am ON am.allergy_id = CAST(h.hic_root AS VARCHAR) AND am.allergy_type_id = @ingredientTypeId " +
                "WHERE CAST(d.dam_agcsp AS VARCHAR) = @allergyId ORDER BY am.description";
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var sdt = new SmartDataTable(sql, dbClient, new SmartParam("@ingredientTypeId", IngredientAllergyTypeId), new SmartParam("@allergyId", allergyMaster.AllergyId)))
            {
                return new EntityHelper<Contract.AllergyMaster.AllergyMaster>(sdt);
            }
        }
    }
}
