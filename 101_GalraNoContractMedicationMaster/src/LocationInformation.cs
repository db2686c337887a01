/*
 * A service data contract that pairs a location's id with its display name, with no logic.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.MedicationMaster
{
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class LocationInformation
    {
        [DataMember]
        public Guid LocationId { get; set; }

        [DataMember]
        public string LocationName { get; set; }
    }
}
