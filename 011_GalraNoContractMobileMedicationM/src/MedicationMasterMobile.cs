/*
 * Adds a serialized medication name to the inherited medication master data contract.
 */
using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile.MedicationMaster
{
    [DataContract(Name = "MedicationMasterMobile", Namespace = "GalraNo.Contract.Mobile.MedicationMaster")]
    public class MedicationMasterMobile : GalraNo.Contract.MedicationMaster.MedicationMaster
    {
        public MedicationMasterMobile() : base()
        {
            // The empty default applies only to constructed instances; data contract
            // deserialization bypasses constructors.
            MedicationName = string.Empty;
        }

        [DataMember]
        public string MedicationName { get; set; }
    }
}
