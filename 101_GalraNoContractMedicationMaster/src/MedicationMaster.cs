using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// A medication of the drug database: its identity (NDC, medid, HICL, brand name), its strength
    /// as a dose, and its DEA class.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class MedicationMaster
    {
        [Column("ndc_id")]
        [DataMember]
        public string NdcId { get; set; }

        [Column("medid")]
        [DataMember]
        public int MedId { get; set; }

        [Column("hicl_seqno")]
        [DataMember]
        public int HiclSeqno { get; set; }

        [Column("brand_name")]
        [DataMember]
        public string BrandName { get; set; }

        [Column("gcn_seqno")]
        [DataMember]
        public int GcnSeqno { get; set; }

        [Column("dosage")]
        [DataMember]
        public double Dosage { get; set; }

        [Column("units")]
        [DataMember]
        public string Units { get; set; }

        /// <summary>
        /// The DEA class of a controlled medication; "0" when it is not controlled.
        /// </summary>
        [Column("dea_id")]
        [DataMember]
        public string DeaId { get; set; }
    }
}
