using System.Runtime.Serialization;

namespace GalraNo.iFX.Contract.Audit
{
    /// <summary>
    /// One field of an audited record: where it was, its name, and its old and new values.
    /// </summary>
    [DataContract]
    public class DataTrail
    {
        public DataTrail(string location, string fieldName, string oldValue, string newValue, string description)
        {
            Location = location;
            FieldName = fieldName;
            OldValue = oldValue;
            NewValue = newValue;
            Description = description;
        }

        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string OldValue { get; set; }

        [DataMember]
        public string NewValue { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
