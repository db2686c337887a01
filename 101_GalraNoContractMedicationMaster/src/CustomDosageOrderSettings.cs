using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// The choices offered when building a custom dosage order.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class CustomDosageOrderSettings
    {
        [DataMember]
        public List<string> AdminOptions { get; set; }

        [DataMember]
        public List<string> RouteOptions { get; set; }

        [DataMember]
        public IEnumerable<SigUnit> QuantityOptions { get; set; }
    }
}
