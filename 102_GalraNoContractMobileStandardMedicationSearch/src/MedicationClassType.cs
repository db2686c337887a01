using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.Mobile.StandardMedicationSearch
{
    /// <summary>
    /// A class of medications (a therapeutic class) that searches may be narrowed to.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Mobile.StandardMedicationSearch")]
    public class MedicationClassType
    {
        [Column("class_type_id")]
        [DataMember]
        public int ClassTypeId { get; set; }

        [Column("description")]
        [DataMember]
        public string Description { get; set; }
    }
}
