using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// A sig as a prescriber builds it: quantities, interval and duration as text holding a
    /// value or a low-high range ("1-2").
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class CustomDosageOrder
    {
        /// <summary>
        /// A new order's texts are empty, not null: the sig rules trim and measure them unchecked.
        /// </summary>
        public CustomDosageOrder()
        {
            GcnSeqNo = Admin = Quantity = QuantityUnit = OriginalQuantityUnit = DosageUnit = Route = Interval = Duration = AdditionalText = string.Empty;
        }

        [DataMember]
        public Guid UniqueId { get; set; }

        [DataMember]
        public string GcnSeqNo { get; set; }

        [DataMember]
        public Guid ProviderId { get; set; }

        [DataMember]
        public Guid LocationId { get; set; }

        [DataMember]
        public string Admin { get; set; }

        [DataMember]
        public string Quantity { get; set; }

        [DataMember]
        public string QuantityUnit { get; set; }

        /// <summary>
        /// The quantity unit the order came with; DosagePerUnit holds only while it is kept.
        /// </summary>
        [DataMember]
        public string OriginalQuantityUnit { get; set; }

        [DataMember]
        public double Dosage { get; set; }

        [DataMember]
        public string DosageUnit { get; set; }

        [DataMember]
        public double DosagePerUnit { get; set; }

        [DataMember]
        public string Route { get; set; }

        [DataMember]
        public string Interval { get; set; }

        [DataMember]
        public Interval IntervalType { get; set; }

        [DataMember]
        public CustomDosageOrderIntervalUnit IntervalUnit { get; set; }

        [DataMember]
        public string Duration { get; set; }

        [DataMember]
        public CustomDosageOrderIntervalUnit DurationUnit { get; set; }

        [DataMember]
        public string AdditionalText { get; set; }
    }
}
