using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// A unit a sig's quantity is given in (tablet, capsule, ...).
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class SigUnit
    {
        [Column("unit_desc")]
        [DataMember]
        public string UnitDescription { get; set; }
    }
}
