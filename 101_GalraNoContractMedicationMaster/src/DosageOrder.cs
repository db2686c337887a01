/*
 * Carries one dosage order between the data layer and service clients. Column names the result-set
 * column that the data layer maps into each property, and DataMember exposes each property to
 * clients. The drug database's orders and custom orders are read with one shared column list, so
 * both arrive in this same shape. Equals and GetHashCode look only at PoeOstrId and UniqueId, so
 * two reads of one order compare equal even when their texts differ.
 */
using System;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// A dosage order of the drug database (PoeOstrId), or a provider's custom one (UniqueId):
    /// amounts, dose, frequency, interval and duration, each as a low-high range.
    /// Two orders are equal when both identifiers are.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class DosageOrder
    {
        [Column("poe_ostr_id")] [DataMember] public int PoeOstrId { get; set; }
        /// <summary>
        /// Only the custom-order query selects dosage_order_id. The drug database's orders carry no
        /// such column.
        /// </summary>
        [Column("dosage_order_id")] [DataMember] public Guid UniqueId { get; set; }
        [Column("gcn_seqno")] [DataMember] public int GcnSeqNo { get; set; }
        [Column("sig_category")] [DataMember] public string SigCategory { get; set; }
        [Column("sig_desc")] [DataMember] public string SigDescription { get; set; }
        [Column("route_desc_cd")] [DataMember] public int RouteDescriptionCode { get; set; }
        [Column("admin_direction")] [DataMember] public string AdminDirection { get; set; }
        [Column("admin_direction_2")] [DataMember] public string AdminDirectionSecondary { get; set; }
        [Column("route")] [DataMember] public string Route { get; set; }
        /// <summary>
        /// Kept as text. The queries turn a null or empty amount into "0", and custom orders store
        /// their numbers formatted with the invariant culture, for example "0.5".
        /// </summary>
        [Column("dose_form_amt_low")] [DataMember] public string DosageFormAmountLow { get; set; }
        [Column("dose_form_amt_high")] [DataMember] public string DosageFormAmountHigh { get; set; }
        /// <summary>
        /// A saved custom order writes only the low unit column. ISNULL reads a null unit back as
        /// empty.
        /// </summary>
        [Column("dose_form_unit_low")] [DataMember] public string DosageFormAmountUnitLow { get; set; }
        [Column("dose_form_unit_high")] [DataMember] public string DosageFormAmountUnitHigh { get; set; }
        [Column("dose_low")] [DataMember] public double DosageLow { get; set; }
        [Column("dose_high")] [DataMember] public double DosageHigh { get; set; }
        [Column("dose_unit_low")] [DataMember] public string DosageUnitLow { get; set; }
        [Column("dose_unit_high")] [DataMember] public string DosageUnitHigh { get; set; }
        /// <summary>
        /// A custom order's Interval goes into the frequency pair when it counts doses per unit,
        /// and into the interval pair when it means one dose every so many units. The other pair is
        /// 0.
        /// </summary>
        [Column("frequency_low")] [DataMember] public double FrequencyLow { get; set; }
        [Column("frequency_high")] [DataMember] public double FrequencyHigh { get; set; }
        [Column("interval_low")] [DataMember] public double IntervalLow { get; set; }
        [Column("interval_high")] [DataMember] public double IntervalHigh { get; set; }
        [Column("interval_unit_low")] [DataMember] public string IntervalUnitLow { get; set; }
        [Column("interval_unit_high")] [DataMember] public string IntervalUnitHigh { get; set; }
        [Column("duration_low")] [DataMember] public double DurationLow { get; set; }
        [Column("duration_high")] [DataMember] public double DurationHigh { get; set; }
        [Column("duration_unit_low")] [DataMember] public string DurationUnitLow { get; set; }
        [Column("duration_unit_high")] [DataMember] public string DurationUnitHigh { get; set; }
        [Column("additional_text_fdb")] [DataMember] public string AdditionalTextFdb { get; set; }
        /// <summary>
        /// Always empty for drug-database orders, whose query selects '' in this column.
        /// </summary>
        [Column("additional_text_custom")] [DataMember] public string AdditionalTextCustom { get; set; }

        public override bool Equals(object obj)
        {
            // The as-cast yields null for null or for any other type, so those compare unequal.
            var other = obj as DosageOrder;
            return other != null && other.PoeOstrId == PoeOstrId && other.UniqueId == UniqueId;
        }

        public override int GetHashCode()
        {
            // Both keys feed the hash, as both feed Equals, so orders that are equal always share
            // a hash code.
            return PoeOstrId ^ UniqueId.GetHashCode();
        }
    }
}
