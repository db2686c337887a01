/*
 * Searches favourite orders by medication description prefix and lists the favourite groups a
 * provider may see. FAVORITES holds the shared select, joins and prefix filter, ending with a
 * space so each method can append AND and its own condition. VISIBLE is the group visibility rule,
 * reused by the all-favourites search and the group list. Every query goes through the private
 * Read helper, which opens its own connection and returns a fully read list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.MedicationMaster;
using GalraNo.Contract.Mobile.FavoriteMedicationSearch;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.Mobile.FavoriteMedicationSearch
{
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IFavoriteMedicationSearchDataAccess
    {
        [OperationContract]
        IEnumerable<MedicationMasterSearchResult> SearchAllFavorites(string medName, Guid providerId);

        [OperationContract]
        IEnumerable<MedicationMasterSearchResult> SearchByFavoritesGroup(string medName, Guid favoritesGroupId);

        [OperationContract]
        IEnumerable<FavoriteGroup> GetFavoriteGroups(Guid providerId);
    }

    /// <summary>
    /// Searches the favourite prescriptions (provider orders) by the start of the medication's
    /// description: a provider sees the orders of their own groups and of every group that is
    /// not private.
    /// </summary>
    [InProcServiceBehavior]
    public class FavoriteMedicationSearchDataAccess : InProcServiceBase, IFavoriteMedicationSearchDataAccess
    {
        /// <summary>
        /// Orders are tied to medications through ndc_id with inner joins. An order whose NDC has
        /// no fdb_medication row drops out, and an NDC with several medication rows yields one
        /// result row per match.
        /// </summary>
        private const string FAVORITES = "SELECT m.medid, m.med_id_desc, m.med_name_id, m.med_name, m.generic_med_id, m.generic_name, m.generic_indicator, " +
            "m.ndc_id, m.gcn_seqno, m.hicl_seqno, m.med_strength, m.med_strength_uom, m.med_dosage_form_id, m.med_dosage_form_desc, " +
            "m.med_route_id, m.med_route_desc, m.med_ref_dea_cd, po.provider_order_id, po.sig_desc " +
            "FROM provider_order po INNER JOIN favorite_order_group g ON g.order_group_id = po.order_group_id " +
            "INNER JOIN fdb_medication m ON m.ndc_id = po.ndc_id WHERE m.med_id_desc LIKE @med_name ";

        /// <summary>
        /// A group is visible when the provider owns it or its private flag is not Y. ISNULL makes
        /// a missing flag count as N, so a group with no flag is shown to everyone. For example,
        /// another provider's group flagged Y is hidden, while one flagged N or NULL is shown.
        /// </summary>
        private const string VISIBLE = "(g.provider_id = @provider_id OR ISNULL(g.private_group_ind, 'N') <> 'Y')";

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<MedicationMasterSearchResult> SearchAllFavorites(string medName, Guid providerId)
        {
            return Read<MedicationMasterSearchResult>(FAVORITES + "AND " + VISIBLE + " ORDER BY m.med_id_desc, po.sig_desc",
                new SmartParam("@med_name", medName + "%"), new SmartParam("@provider_id", providerId));
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<MedicationMasterSearchResult> SearchByFavoritesGroup(string medName, Guid favoritesGroupId)
        {
            // Rows are narrowed by the group id alone, without VISIBLE, so no provider id is bound
            // in this query.
            return Read<MedicationMasterSearchResult>(FAVORITES + "AND g.order_group_id = @order_group_id ORDER BY m.med_id_desc, po.sig_desc",
                new SmartParam("@med_name", medName + "%"), new SmartParam("@order_group_id", favoritesGroupId));
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<FavoriteGroup> GetFavoriteGroups(Guid providerId)
        {
            return Read<FavoriteGroup>("SELECT g.order_group_id, g.provider_id, g.private_group_ind, g.group_name, g.seq_num, g.default_ind " +
                "FROM favorite_order_group g WHERE " + VISIBLE + " ORDER BY g.seq_num, g.group_name", new SmartParam("@provider_id", providerId));
        }

        /// <summary>
        /// ToList reads all rows before the table and connection are disposed.
        /// </summary>
        private static List<T> Read<T>(string sql, params SmartParam[] parameters) where T : new()
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var sdt = new SmartDataTable(sql, dbClient, parameters))
            {
                return new EntityHelper<T>(sdt).ToList();
            }
        }
    }
}
