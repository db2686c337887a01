using System;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// A provider's favourite prescription: its sig (a dosage order or a custom one), quantity,
    /// refills and whether a generic may be given.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class ProviderOrder
    {
        [Column("poe_ostr_id")]
        [DataMember]
        public int PoeostrId { get; set; }

        [Column("custom_sig_id")]
        [DataMember]
        public Guid CustomSigId { get; set; }

        [Column("sig_desc")]
        [DataMember]
        public string SigDescription { get; set; }

        [Column("quantity")]
        [DataMember]
        public string Quantity { get; set; }

        [Column("refills")]
        [DataMember]
        public int Refills { get; set; }

        [Column("generic_ok_ind")]
        [DataMember]
        public bool GenericOk { get; set; }
    }
}
