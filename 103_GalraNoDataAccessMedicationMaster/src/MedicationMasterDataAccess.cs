/*
 * Reads the medication master tables and writes providers' custom dosage orders, all in-process.
 * Each call opens its own DatabaseClient on the main database named in Settings and disposes it
 * before returning. The one exception is a save inside a caller's smart transaction, which reuses
 * that transaction's client. Most reads go through Read<T>, which maps result columns onto
 * contract types by their Column names. Drug-database and custom orders share one column list, so
 * both map to DosageOrder, and GetCustomDosageOrder reads back the columns that
 * SaveCustomDosageOrder writes. The only shared state is the constant SQL text; the range parsers
 * are static.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.MedicationMaster;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.MedicationMaster
{
    /// <summary>
    /// The contract the class below implements. Every operation is a read except
    /// SaveCustomDosageOrder.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IMedicationMasterDataAccess
    {
        [OperationContract]
        Contract.MedicationMaster.MedicationMaster GetMedicationFromSearchResult(MedicationMasterSearchResult msd);

        [OperationContract]
        Contract.MedicationMaster.MedicationMaster GetMedicationByNdcId(string ndcId);

        [OperationContract]
        IEnumerable<DosingInformation> GetDosingInformation(int gcnSeqNo);

        [OperationContract]
        IEnumerable<GeriatricDosingInformation> GetGeriatricDosingInformation(int gcnSeqNo);

        [OperationContract]
        IEnumerable<PediatricDosingInformation> GetPediatricDosingInformation(int gcnSeqNo);

        [OperationContract]
        IEnumerable<DosageOrder> GetBasicDefaultOrderList(int medId, Guid providerId);

        [OperationContract]
        DosageOrder GetDefaultOrder(int gcnSeqNo);

        [OperationContract]
        IEnumerable<DosageOrder> GetNonDefaultOrders(int gcnSeqNo);

        [OperationContract]
        IEnumerable<DosageOrder> GetCustomOrdersForProvider(int gcnSeqNo, Guid providerId);

        [OperationContract]
        IEnumerable<DosageOrder> GetMostUsedOrders(int gcnSeqNo, Guid providerId);

        [OperationContract]
        DosageOrder GetDosageOrderFromPoeostrid(int poeostrid);

        [OperationContract]
        DosageOrder GetCustomDosageOrder(Guid id, Guid transactionId);

        [OperationContract]
        IEnumerable<SigUnit> GetAllSigUnits();

        [OperationContract]
        string GetDeaId(int medId, int gcnSeqNo);

        [OperationContract]
        Guid SaveCustomDosageOrder(CustomDosageOrder customDosageOrder, Guid transactionId);

        [OperationContract]
        ProviderOrder GetProviderOrderForId(Guid providerOrderId);
    }

    /// <summary>
    /// Reads the medication master: medications, the dosage orders of the drug database and the
    /// providers' custom ones, dose limits by age group, and sig units. Missing dose limits read
    /// as 999999.999999 (no data), missing dose form amounts as 0 (as custom orders store them),
    /// missing texts as empty.
    /// </summary>
    [InProcServiceBehavior]
    public class MedicationMasterDataAccess : InProcServiceBase, IMedicationMasterDataAccess
    {
        /// <summary>
        /// Spliced into the SQL text rather than bound as a parameter, so it must stay a numeric
        /// literal. It reaches callers as the double 999999.999999.
        /// </summary>
        private const string NO_DATA = "999999.999999";

        /// <summary>
        /// Shared by both order queries so that Read&lt;DosageOrder&gt; maps either table the same
        /// way. NULLIF followed by ISNULL turns both null and empty amounts into '0', so an empty
        /// dose_form_amt_low reads as "0". The numeric dose, frequency, interval and duration
        /// columns get no ISNULL.
        /// </summary>
        private const string ORDER_COLUMNS = "o.poe_ostr_id, o.gcn_seqno, o.sig_category, ISNULL(o.sig_desc, '') AS sig_desc, o.route_desc_cd, " +
            "ISNULL(o.admin_direction, '') AS admin_direction, ISNULL(o.admin_direction_2, '') AS admin_direction_2, ISNULL(o.route, '') AS route, " +
            "ISNULL(NULLIF(o.dose_form_amt_low, ''), '0') AS dose_form_amt_low, ISNULL(NULLIF(o.dose_form_amt_high, ''), '0') AS dose_form_amt_high, " +
            "ISNULL(o.dose_form_unit_low, '') AS dose_form_unit_low, ISNULL(o.dose_form_unit_high, '') AS dose_form_unit_high, " +
            "o.dose_low, o.dose_high, ISNULL(o.dose_unit_low, '') AS dose_unit_low, ISNULL(o.dose_unit_high, '') AS dose_unit_high, " +
            "o.frequency_low, o.frequency_high, o.interval_low, o.interval_high, " +
            "ISNULL(o.interval_unit_low, '') AS interval_unit_low, ISNULL(o.interval_unit_high, '') AS interval_unit_high, " +
            "o.duration_low, o.duration_high, ISNULL(o.duration_unit_low, '') AS duration_unit_low, ISNULL(o.duration_unit_high, '') AS duration_unit_high, " +
            "ISNULL(o.additional_text_fdb, '') AS additional_text_fdb";

        /// <summary>
        /// Selects an empty additional_text_custom so drug-database rows have the same columns as
        /// custom rows. The trailing space lets a WHERE or JOIN clause be appended directly.
        /// </summary>
        private const string STANDARD_ORDERS = "SELECT " + ORDER_COLUMNS + ", '' AS additional_text_custom FROM dosage_order o ";

        /// <summary>
        /// Adds dosage_order_id, which the standard query lacks, so only custom orders come back
        /// with a UniqueId.
        /// </summary>
        private const string CUSTOM_ORDERS = "SELECT " + ORDER_COLUMNS + ", o.dosage_order_id, ISNULL(o.additional_text_custom, '') AS additional_text_custom FROM custom_dosage_order o ";

        [OperationBehavior(TransactionScopeRequired = false)]
        public Contract.MedicationMaster.MedicationMaster GetMedicationFromSearchResult(MedicationMasterSearchResult msd)
        {
            // Only the hit's NDC is used. A null msd throws NullReferenceException.
            return GetMedicationByNdcId(msd.NdcId);
        }

        /// <summary>
        /// The medication of the NDC: its identity, GCN, dose, units and DEA class; null when not found.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Contract.MedicationMaster.MedicationMaster GetMedicationByNdcId(string ndcId)
        {
            // FirstOrDefault runs inside both using blocks, so the row is read before the table
            // and client are disposed. No match gives null, and several matches give the first
            // row.
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var sdt = new SmartDataTable("SELECT ndc_id, medid, hicl_seqno, ISNULL(brand_name, '') AS brand_name, gcn_seqno, med_strength, med_strength_uom, ISNULL(med_ref_dea_cd, '0') AS med_ref_dea_cd FROM fdb_medication WHERE ndc_id = @ndc_id",
                dbClient, new SmartParam("@ndc_id", ndcId)))
            {
                // The strength is the medication's dose when it is one number ("500"); a combined
                // strength ("10-325") gives no dose.
                return sdt.Select(row =>
                {
                    double dosage;
                    // If the parse fails, dosage stays 0: "10-325" gives Dosage 0 while "500"
                    // gives 500. The invariant culture keeps "." as the decimal point whatever the
                    // server's locale.
                    double.TryParse(row["med_strength"].ConvertTo<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out dosage);
                    return new Contract.MedicationMaster.MedicationMaster
                    {
                        NdcId = row["ndc_id"].ConvertTo<string>(),
                        MedId = row["medid"].ConvertTo<int>(),
                        HiclSeqno = row["hicl_seqno"].ConvertTo<int>(),
                        BrandName = row["brand_name"].ConvertTo<string>(),
                        GcnSeqno = row["gcn_seqno"].ConvertTo<int>(),
                        Dosage = dosage,
                        Units = row["med_strength_uom"].ConvertTo<string>(),
                        DeaId = row["med_ref_dea_cd"].ConvertTo<string>()
                    };
                }).FirstOrDefault();
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DosingInformation> GetDosingInformation(int gcnSeqNo)
        {
            // Returns one entry per adult limit row and an empty list when the GCN has none.
            // dose_units gets no ISNULL default.
            return Read<DosingInformation>("SELECT ISNULL(min_quantity, " + NO_DATA + ") AS min_quantity, ISNULL(max_quantity, " + NO_DATA + ") AS max_quantity, dose_units " +
                "FROM dosing_adult WHERE gcn_seqno = @gcn_seqno", new SmartParam("@gcn_seqno", gcnSeqNo));
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<GeriatricDosingInformation> GetGeriatricDosingInformation(int gcnSeqNo)
        {
            // Reads dosing_geriatric in the same shape as the adult read.
            return Read<GeriatricDosingInformation>("SELECT ISNULL(min_quantity, " + NO_DATA + ") AS min_quantity, ISNULL(max_quantity, " + NO_DATA + ") AS max_quantity, dose_units " +
                "FROM dosing_geriatric WHERE gcn_seqno = @gcn_seqno", new SmartParam("@gcn_seqno", gcnSeqNo));
        }

        /// <summary>
        /// Every age range of the medication; a range without ages reads as 0-0 (any age).
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<PediatricDosingInformation> GetPediatricDosingInformation(int gcnSeqNo)
        {
            // ORDER BY min_age lists the youngest range first. The not-to-exceed values default to
            // 0, not to NO_DATA, so a missing not-to-exceed limit reads as 0.
            return Read<PediatricDosingInformation>("SELECT ISNULL(min_age, 0) AS min_age, ISNULL(max_age, 0) AS max_age, " +
                "ISNULL(min_quantity, " + NO_DATA + ") AS min_quantity, ISNULL(max_quantity, " + NO_DATA + ") AS max_quantity, dose_units, " +
                "ISNULL(min_units, " + NO_DATA + ") AS min_units, ISNULL(max_units, " + NO_DATA + ") AS max_units, drug_form, " +
                "ISNULL(nte_quantity, 0) AS nte_quantity, nte_dose_units, ISNULL(nte_units, 0) AS nte_units, nte_units_form " +
                "FROM dosing_pediatric WHERE gcn_seqno = @gcn_seqno ORDER BY min_age", new SmartParam("@gcn_seqno", gcnSeqNo));
        }

        /// <summary>
        /// The drug database's orders for the medication, the default first.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DosageOrder> GetBasicDefaultOrderList(int medId, Guid providerId)
        {
            // Takes every order of every GCN that the medid maps to; providerId is not used by the
            // query. A default_ind of 'Y' sorts as 0 ahead of all others, null included, and ties
            // break by poe_ostr_id.
            return Read<DosageOrder>(STANDARD_ORDERS + "WHERE o.gcn_seqno IN (SELECT m.gcn_seqno FROM fdb_medication m WHERE m.medid = @medid) " +
                "ORDER BY CASE o.default_ind WHEN 'Y' THEN 0 ELSE 1 END, o.poe_ostr_id", new SmartParam("@medid", medId));
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public DosageOrder GetDefaultOrder(int gcnSeqNo)
        {
            // If several rows are marked default, the lowest poe_ostr_id wins. None gives null.
            return Read<DosageOrder>(STANDARD_ORDERS + "WHERE o.gcn_seqno = @gcn_seqno AND o.default_ind = 'Y' ORDER BY o.poe_ostr_id",
                new SmartParam("@gcn_seqno", gcnSeqNo)).FirstOrDefault();
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DosageOrder> GetNonDefaultOrders(int gcnSeqNo)
        {
            // ISNULL counts a null default_ind as non-default. With the 'Y' test in
            // GetDefaultOrder, every order of the GCN falls under exactly one of the two filters.
            return Read<DosageOrder>(STANDARD_ORDERS + "WHERE o.gcn_seqno = @gcn_seqno AND ISNULL(o.default_ind, 'N') <> 'Y' ORDER BY o.poe_ostr_id",
                new SmartParam("@gcn_seqno", gcnSeqNo));
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DosageOrder> GetCustomOrdersForProvider(int gcnSeqNo, Guid providerId)
        {
            // Sorts on the raw o.sig_desc column, not the ISNULL alias, so null descriptions sort
            // wherever the database places nulls.
            return Read<DosageOrder>(CUSTOM_ORDERS + "WHERE o.gcn_seqno = @gcn_seqno AND o.provider_id = @provider_id ORDER BY o.sig_desc",
                new SmartParam("@gcn_seqno", gcnSeqNo), new SmartParam("@provider_id", providerId));
        }

        /// <summary>
        /// The drug database's orders of the medication that the provider has used, most used first.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<DosageOrder> GetMostUsedOrders(int gcnSeqNo, Guid providerId)
        {
            // The inner join drops orders the provider never used, and each usage row yields one
            // order row. Ties in use_count have no further order.
            return Read<DosageOrder>(STANDARD_ORDERS + "INNER JOIN dosage_order_usage u ON u.poe_ostr_id = o.poe_ostr_id " +
                "WHERE o.gcn_seqno = @gcn_seqno AND u.provider_id = @provider_id ORDER BY u.use_count DESC",
                new SmartParam("@gcn_seqno", gcnSeqNo), new SmartParam("@provider_id", providerId));
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public DosageOrder GetDosageOrderFromPoeostrid(int poeostrid)
        {
            // Null when no row has this poe_ostr_id.
            return Read<DosageOrder>(STANDARD_ORDERS + "WHERE o.poe_ostr_id = @poe_ostr_id", new SmartParam("@poe_ostr_id", poeostrid)).FirstOrDefault();
        }

        /// <summary>
        /// A custom dosage order by its id; the transaction id names the caller's unit of work
        /// and does not narrow the read.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public DosageOrder GetCustomDosageOrder(Guid id, Guid transactionId)
        {
            // Reads on a fresh client rather than through SmartTransactionManager. Null when no
            // row has this id.
            return Read<DosageOrder>(CUSTOM_ORDERS + "WHERE o.dosage_order_id = @dosage_order_id", new SmartParam("@dosage_order_id", id)).FirstOrDefault();
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<SigUnit> GetAllSigUnits()
        {
            // Sorted alphabetically by unit_desc.
            return Read<SigUnit>("SELECT unit_desc FROM sig_unit ORDER BY unit_desc");
        }

        /// <summary>
        /// The DEA class of the medication; null when it is not found.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public string GetDeaId(int medId, int gcnSeqNo)
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var cmd = dbClient.CreateDBCommand("SELECT ISNULL(med_ref_dea_cd, '0') FROM fdb_medication WHERE medid = @medid AND gcn_seqno = @gcn_seqno",
                new SmartParam("@medid", medId), new SmartParam("@gcn_seqno", gcnSeqNo)))
            {
                object dea = cmd.ExecuteScalar();
                // ExecuteScalar yields null when no row matches; null and DBNull both map to null.
                // A matching row with no DEA class returns "0".
                return dea == null || dea is DBNull ? null : Convert.ToString(dea, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Stores a provider's custom dosage order in custom_dosage_order, in the columns
        /// GetCustomDosageOrder reads, and returns its id: a new one when the order has none,
        /// otherwise the order's own id, whose row is replaced. The interval goes to the
        /// frequency columns for doses per unit and to the interval columns for one dose every so
        /// many units. A non-empty transaction id runs the write in that smart transaction.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Guid SaveCustomDosageOrder(CustomDosageOrder customDosageOrder, Guid transactionId)
        {
            // When a caller supplies an existing UniqueId, the save overwrites that order.
            Guid id = customDosageOrder.UniqueId == Guid.Empty ? Guid.NewGuid() : customDosageOrder.UniqueId;
            // A range stays at 0 when its text is empty. Text that is not a number or range throws
            // FormatException from the parser before anything is written.
            double quantityLow = 0, quantityHigh = 0, intervalLow = 0, intervalHigh = 0, durationLow = 0, durationHigh = 0;
            if (!string.IsNullOrEmpty(customDosageOrder.Quantity))
                ParseHighLowValues(customDosageOrder.Quantity, ref quantityLow, ref quantityHigh);
            if (!string.IsNullOrEmpty(customDosageOrder.Interval))
                ParseHighLowValues(customDosageOrder.Interval, ref intervalLow, ref intervalHigh);
            if (!string.IsNullOrEmpty(customDosageOrder.Duration))
                ParseHighLowValues(customDosageOrder.Duration, ref durationLow, ref durationHigh);
            // For example, Interval "4-6" with IntervalPeriod stores interval_low 4, interval_high
            // 6 and both frequencies 0. With FrequencyInterval the same numbers go to
            // frequency_low and frequency_high.
            bool frequency = customDosageOrder.IntervalType == Interval.FrequencyInterval;
            int gcnSeqNo;
            // An empty or non-numeric GcnSeqNo stores 0.
            int.TryParse(customDosageOrder.GcnSeqNo, out gcnSeqNo);

            // parameters[0] must stay the id, because the delete binds only that one. Amounts go
            // in as invariant text. Units go in as lower-case enum names, so Day becomes "day",
            // and the duration unit is stored only when a duration was given.
            var parameters = new[]
            {
                new SmartParam("@dosage_order_id", id),
                new SmartParam("@provider_id", customDosageOrder.ProviderId),
                new SmartParam("@gcn_seqno", gcnSeqNo),
                new SmartParam("@admin_direction", customDosageOrder.Admin ?? string.Empty),
                new SmartParam("@route", customDosageOrder.Route ?? string.Empty),
                new SmartParam("@dose_form_amt_low", quantityLow.ToString(CultureInfo.InvariantCulture)),
                new SmartParam("@dose_form_amt_high", quantityHigh.ToString(CultureInfo.InvariantCulture)),
                new SmartParam("@dose_form_unit_low", customDosageOrder.QuantityUnit ?? string.Empty),
                new SmartParam("@dose_low", customDosageOrder.Dosage),
                new SmartParam("@dose_unit_low", customDosageOrder.DosageUnit ?? string.Empty),
                new SmartParam("@frequency_low", frequency ? intervalLow : 0),
                new SmartParam("@frequency_high", frequency ? intervalHigh : 0),
                new SmartParam("@interval_low", frequency ? 0 : intervalLow),
                new SmartParam("@interval_high", frequency ? 0 : intervalHigh),
                new SmartParam("@interval_unit_low", customDosageOrder.IntervalUnit.ToString().ToLower()),
                new SmartParam("@duration_low", durationLow),
                new SmartParam("@duration_high", durationHigh),
                new SmartParam("@duration_unit_low", string.IsNullOrEmpty(customDosageOrder.Duration) ? string.Empty : customDosageOrder.DurationUnit.ToString().ToLower()),
                new SmartParam("@additional_text_custom", customDosageOrder.AdditionalText ?? string.Empty)
            };
            // Delete then insert replaces any row with the same id. For a new id, the delete
            // removes nothing.
            const string delete = "DELETE FROM custom_dosage_order WHERE dosage_order_id = @dosage_order_id";
            const string insert = "INSERT INTO custom_dosage_order (dosage_order_id, provider_id, gcn_seqno, admin_direction, route, " +
                "dose_form_amt_low, dose_form_amt_high, dose_form_unit_low, dose_low, dose_unit_low, frequency_low, frequency_high, " +
                "interval_low, interval_high, interval_unit_low, duration_low, duration_high, duration_unit_low, additional_text_custom) " +
                "VALUES (@dosage_order_id, @provider_id, @gcn_seqno, @admin_direction, @route, @dose_form_amt_low, @dose_form_amt_high, " +
                "@dose_form_unit_low, @dose_low, @dose_unit_low, @frequency_low, @frequency_high, @interval_low, @interval_high, " +
                "@interval_unit_low, @duration_low, @duration_high, @duration_unit_low, @additional_text_custom)";
            // Without a caller transaction, the delete and insert run in their own smart
            // transaction, which commits only after both statements have run.
            if (transactionId == Guid.Empty)
            {
                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                {
                    dbClient.BeginSmartTransaction();
                    dbClient.ExecuteNonQuery(delete, parameters[0]);
                    dbClient.ExecuteNonQuery(insert, parameters);
                    dbClient.CommitSmartTransaction();
                }
            }
            else
            {
                // Runs on the caller's client and leaves both the commit and the disposal to the
                // owner of that transaction.
                var dbClient = SmartTransactionManager.GetDatabaseClient(transactionId);
                dbClient.ExecuteNonQuery(delete, parameters[0]);
                dbClient.ExecuteNonQuery(insert, parameters);
            }

            return id;
        }

        /// <summary>
        /// A provider's favourite prescription by its id; null when there is none.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public ProviderOrder GetProviderOrderForId(Guid providerOrderId)
        {
            // quantity stays text as stored. Null when the id matches no row.
            return Read<ProviderOrder>("SELECT poe_ostr_id, custom_sig_id, sig_desc, quantity, refills, generic_ok_ind " +
                "FROM provider_order WHERE provider_order_id = @provider_order_id", new SmartParam("@provider_order_id", providerOrderId)).FirstOrDefault();
        }

        /// <summary>
        /// Reads a value or a low-high range ("2", "1-2", "0.5 - 1") into low and high; a single
        /// value leaves high at 0. Text that is no number or range throws a FormatException.
        /// </summary>
        public static void ParseHighLowValues(string value, ref double low, ref double high)
        {
            // For example, "0.5 - 1" splits into "0.5" and "1", giving low 0.5 and high 1, while
            // "2" gives low 2 and high 0.
            string[] parts = SplitRange(value);
            low = double.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture);
            high = parts.Length > 1 ? double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>
        /// As the double form, for whole numbers only.
        /// </summary>
        public static void ParseHighLowValues(string value, ref int low, ref int high)
        {
            string[] parts = SplitRange(value);
            // "1.5" throws FormatException here, because NumberStyles.Integer allows no decimal
            // point.
            low = int.Parse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture);
            high = parts.Length > 1 ? int.Parse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture) : 0;
        }

        private static string[] SplitRange(string value)
        {
            // Every '-' splits, so "-1" gives an empty first part, which then fails to parse with
            // FormatException. "1-2-3" gives three parts and throws just below.
            string[] parts = value.Split('-').Select(p => p.Trim()).ToArray();
            if (parts.Length > 2)
            {
                throw new FormatException(string.Format("'{0}' is not a value or a low-high range", value));
            }

            return parts;
        }

        /// <summary>
        /// The return value is built with ToList before the usings dispose the table and client, so
        /// the list outlives the connection. The new() constraint lets the mapper construct each T.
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
