/*
 * Data contract for one Sim exception override, carrying its id, place of service, non-facility
 * and facility amounts and two modifiers; the amounts are kept as text, not numbers.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.DataAccess.ServiceItem
{
    [DataContract]
    public class SimException
    {
        [DataMember]
        public Guid ExceptionId { get; set; }

        [DataMember]
        public string PlaceOfService { get; set; }

        [DataMember]
        public string NonFacilityPrice { get; set; }

        [DataMember]
        public string FacilityPrice { get; set; }

        [DataMember]
        public string ModifierId1 { get; set; }

        [DataMember]
        public string ModifierId2 { get; set; }
    }
}
