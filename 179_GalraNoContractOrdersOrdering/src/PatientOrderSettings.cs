using System.Runtime.Serialization;

namespace GalraNo.Contract.Orders.Ordering
{
    /// <summary>
    /// What the user may do with orders.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.Orders.Ordering", Name = "PatientOrderSettings")]
    public class PatientOrderSettings
    {
        /// <summary>
        /// Whether the user may view orders and results.
        /// </summary>
        [DataMember]
        public bool ViewAllowed { get; set; }
    }
}
