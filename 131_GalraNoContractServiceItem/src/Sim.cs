using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.ServiceItem
{
    /// <summary>
    /// A billable service item of a service item library, priced for one procedure: its master
    /// values with any fee exception applied, and the price chosen for the place of service.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.ServiceItem", Name = "Sim")]
    public class Sim
    {
        [DataMember]
        public Guid SimLibraryId { get; set; }

        [DataMember]
        public string ServiceItemId { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string CPT4Code { get; set; }

        [DataMember]
        public string PlaceOfService { get; set; }

        [DataMember]
        public decimal NonFacilityPrice { get; set; }

        [DataMember]
        public decimal FacilityPrice { get; set; }

        /// <summary>
        /// The facility or the non-facility price, as the place of service asks.
        /// </summary>
        [DataMember]
        public decimal Price { get; set; }

        [DataMember]
        public int DefQuantity { get; set; }

        [DataMember]
        public string ModifierId1 { get; set; }

        [DataMember]
        public string ModifierId2 { get; set; }

        /// <summary>
        /// True when the item is billed as a member of a service item group.
        /// </summary>
        [DataMember]
        public bool SimGroupMember { get; set; }
    }
}
