using System.Runtime.Serialization;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// A kind of prescription note with its display text.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class RxNoteType
    {
        public RxNoteType(RxNoteTypeId id, string description)
        {
            Id = id;
            Description = description;
        }

        [DataMember]
        public RxNoteTypeId Id { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
