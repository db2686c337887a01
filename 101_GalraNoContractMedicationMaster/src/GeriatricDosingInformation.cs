using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// Geriatric dose limits of a medication (by GCN sequence number); 999999.999999 stands for no data.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class GeriatricDosingInformation
    {
        [Column("min_quantity")]
        [DataMember]
        public double MinQuantity { get; set; }

        [Column("max_quantity")]
        [DataMember]
        public double MaxQuantity { get; set; }

        [Column("dose_units")]
        [DataMember]
        public string DoseUnits { get; set; }
    }
}
