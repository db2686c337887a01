/*
 * Defines a serializable time zone data contract that carries a zone name, a country code and a
 * Windows zone name.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.TimeZones
{
    [DataContract(Namespace = "GalraNo.Contract.TimeZones", Name = "TimeZone")]
    public class TimeZone : IExtensibleDataObject
    {
        /// <summary>
        /// Keeps unrecognized serialized members so they survive a round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember()]
        public string ZoneName { get; set; }

        [DataMember()]
        public string CountryCode { get; set; }

        [DataMember()]
        public string WindowsZoneName { get; set; }
    }
}
