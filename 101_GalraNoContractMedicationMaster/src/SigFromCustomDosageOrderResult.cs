using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// The sig text built from a custom dosage order, or the errors that kept it from being built.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class SigFromCustomDosageOrderResult
    {
        [DataMember]
        public bool Succeeded { get; set; }

        [DataMember]
        public List<string> Errors { get; set; }

        [DataMember]
        public string Sig { get; set; }
    }
}
