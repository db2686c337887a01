/*
 * Defines the data contracts for the enterprise, practice and location lists that
 * IUserSettingsManager serves. A Practice carries the id of its enterprise, but a Location carries
 * no parent id.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.OrganizationalUnits
{
    [DataContract(Namespace = "GalraNo.Contract.OrganizationalUnits")]
    public class Enterprise
    {
        [DataMember]
        public string EnterpriseId { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [DataContract(Namespace = "GalraNo.Contract.OrganizationalUnits")]
    public class Practice
    {
        [DataMember]
        public string EnterpriseId { get; set; }

        [DataMember]
        public string PracticeId { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [DataContract(Namespace = "GalraNo.Contract.OrganizationalUnits")]
    public class Location
    {
        /// <summary>
        /// This is a Guid, unlike the string ids of Enterprise and Practice;
        /// UserSettings.LocationId uses the same type.
        /// </summary>
        [DataMember]
        public Guid LocationId { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
