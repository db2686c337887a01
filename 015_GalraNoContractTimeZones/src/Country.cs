/*
 * Defines a serializable data contract that pairs a country's name with its code.
 */
using System.Runtime.Serialization;

namespace GalraNo.Contract.TimeZones
{
    [DataContract(Namespace = "GalraNo.Contract.TimeZones", Name = "Country")]
    public class Country: IExtensibleDataObject
    {
        /// <summary>
        /// Holds members the serializer did not recognize, so that they are written back out on
        /// reserialization.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember()]
        public string CountryName { get; set; }

        [DataMember()]
        public string CountryCode { get; set; }
    }
}
