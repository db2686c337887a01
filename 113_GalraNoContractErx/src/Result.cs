using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GalraNo.Contract.Erx
{
    /// <summary>
    /// The outcome of an e-prescribing step: whether it succeeded, and the errors when it did not.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Erx", Name = "Result")]
    public class Result
    {
        [DataMember]
        public bool Succeeded { get; set; }

        [DataMember]
        public IEnumerable<string> Errors { get; set; }
    }

    /// <summary>
    /// The SureScripts enrollment a message follows.
    /// </summary>
    public enum enumEnrollmentType
    {
        Legacy,
        Version8
    }
}
