using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// A medication of the drug database: its strength as a dose, and its DEA class.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class MedicationMaster
    {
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
