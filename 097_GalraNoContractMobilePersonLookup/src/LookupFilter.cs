using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile.PersonLookup
{
    /// <summary>
    /// What a patient search asks for; names match from their start, the rest exactly.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Mobile.PersonLookup")]
    public class LookupFilter
    {
        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string MiddleName { get; set; }

        [DataMember]
        public DateTime DateOfBirth { get; set; }

        [DataMember]
        public string HomePhone { get; set; }

        [DataMember]
        public string SSN { get; set; }
    }

    /// <summary>
    /// A person found: the id that opens the chart, and the fields a search matches on.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Mobile.PersonLookup")]
    public class LookupResult
    {
        [DataMember]
        public Guid PersonId { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string MiddleName { get; set; }

        [DataMember]
        public DateTime DateOfBirth { get; set; }

        [DataMember]
        public string HomePhone { get; set; }
    }
}
