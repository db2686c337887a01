using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// A sig (directions for use) offered for a medication: the dosage order it comes from
    /// (SigKey), or the custom order (CustomSigId), with its dose and how often it is taken.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class Sig
    {
        [DataMember]
        public string SigCategory { get; set; }

        [DataMember]
        public string SigDescription { get; set; }

        [DataMember]
        public int SigKey { get; set; }

        [DataMember]
        public Guid CustomSigId { get; set; }

        [DataMember]
        public double Dosage { get; set; }

        [DataMember]
        public string DosageUnit { get; set; }

        [DataMember]
        public double Interval { get; set; }

        [DataMember]
        public string IntervalUnit { get; set; }

        [DataMember]
        public double Frequency { get; set; }
    }
}
