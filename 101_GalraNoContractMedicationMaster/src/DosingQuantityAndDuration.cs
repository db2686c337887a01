using System.Runtime.Serialization;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// The quantity to dispense and the days a dosage order lasts; valid only when IsCalculated.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class DosingQuantityAndDuration
    {
        [DataMember]
        public bool IsCalculated { get; set; }

        [DataMember]
        public int Quantity { get; set; }

        [DataMember]
        public int Duration { get; set; }
    }
}
