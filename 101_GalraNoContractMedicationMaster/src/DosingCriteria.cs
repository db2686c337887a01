using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// The patient and the chosen sig that a dose is checked for, with the ages that part
    /// pediatric, adult and geriatric dosing.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class DosingCriteria
    {
        [DataMember]
        public int GcnSeqNo { get; set; }

        [DataMember]
        public int PoeostrId { get; set; }

        [DataMember]
        public Guid CustomSigId { get; set; }

        [DataMember]
        public int PatientAgeInYears { get; set; }

        [DataMember]
        public int PatientAgeInDays { get; set; }

        [DataMember]
        public double PatientWeightInKg { get; set; }

        [DataMember]
        public int PediatricAgeInYears { get; set; }

        [DataMember]
        public int GeriatricAgeInYears { get; set; }
    }
}
