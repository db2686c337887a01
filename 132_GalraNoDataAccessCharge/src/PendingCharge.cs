using System;
using System.Runtime.Serialization;

namespace GalraNo.DataAccess.Charge
{
    /// <summary>
    /// A charge waiting to be billed, one for each procedure entered: its id is the procedure's.
    /// </summary>
    [DataContract]
    public class PendingCharge
    {
        [DataMember]
        public Guid UniqueId { get; set; }

        [DataMember]
        public string PracticeId { get; set; }

        [DataMember]
        public Guid EncounterId { get; set; }

        [DataMember]
        public int CreatedBy { get; set; }

        [DataMember]
        public int ModifiedBy { get; set; }
    }
}
