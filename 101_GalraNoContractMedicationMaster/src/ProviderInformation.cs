/*
 * A service data contract that pairs a provider's id with a formatted display name, with no logic.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.MedicationMaster
{
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class ProviderInformation
    {
        [DataMember]
        public Guid ProviderId { get; set; }

        /// <summary>
        /// "Last, First Middle Degree".
        /// </summary>
        [DataMember]
        public string ProviderName { get; set; }
    }
}
