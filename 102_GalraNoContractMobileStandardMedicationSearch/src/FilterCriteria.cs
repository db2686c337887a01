using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile.StandardMedicationSearch
{
    /// <summary>
    /// A medication search: the start of the medication's name, and whether only generic or only
    /// brand medications are wanted.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Mobile.StandardMedicationSearch")]
    public class FilterCriteria
    {
        [DataMember]
        public string MedicationName { get; set; }

        [DataMember]
        public bool GenericOnly { get; set; }

        [DataMember]
        public bool BrandOnly { get; set; }
    }
}
