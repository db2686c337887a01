/*
 * Defines the data contract for a provider as GetProviders returns it. It has a Guid id, separate
 * name parts, a degree and a description, whereas UserSettings keeps a single ProviderName string.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.Providers
{
    [DataContract(Namespace = "GalraNo.Contract.Providers")]
    public class Provider
    {
        [DataMember]
        public Guid ProviderId { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string MiddleName { get; set; }

        [DataMember]
        public string Degree { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
