/*
 * Declares a WCF data contract for appointment view settings, which the appointments service
 * returns from its settings operation.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile.Appointments
{
    [DataContract(Namespace = "GalraNo.Contract.Mobile.Appointments", Name = "AppointmentsSettings")]
    public class AppointmentsSettings : System.Runtime.Serialization.IExtensibleDataObject
    {
        /// <summary>
        /// Keeps incoming members that the data contract serializer does not recognize, so they are
        /// written back out when the object is serialized again.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public bool ViewByResources { get; set; }

        [DataMember]
        public bool ViewAllowed { get; set; }

        [DataMember]
        public DateTime StartOfDay { get; set; }

        [DataMember]
        public DateTime EndOfDay { get; set; }
    }
}
