/*
 * Serializable data contract carrying the COB1 payer, rendering provider, location, facility
 * location and billable timestamp of one patient encounter, as filled by GetEncounter.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.DataAccess.ServiceItem
{
    [DataContract]
    public class Encounter
    {
        [DataMember]
        public Guid COB1PayerId { get; set; }

        [DataMember]
        public Guid RenderingId { get; set; }

        [DataMember]
        public Guid LocationId { get; set; }

        [DataMember]
        public Guid FacilityLocationId { get; set; }

        [DataMember]
        public DateTime BillableTimestamp { get; set; }
    }
}
