/*
 * Data contract for one member of a Sim group: the member's service item id, its quantity and the
 * name of the group it belongs to.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.DataAccess.ServiceItem
{
    [DataContract]
    public class SimGroupMember
    {
        [DataMember]
        public String ServiceItemId { get; set; }
        
        [DataMember]
        public int Quantity { get; set; }
       
        [DataMember]
        public string ServiceItemGroupName { get; set; }
		
    }
}
