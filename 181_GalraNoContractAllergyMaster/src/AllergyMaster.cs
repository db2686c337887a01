using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.AllergyMaster
{
    /// <summary>
    /// An allergen of the allergy master (allergy_mstr): a drug ingredient (type 1, its id the
    /// ingredient's hic_seqn), a drug class (type 2, its id the allergy group dam_agcsp) or another
    /// allergen.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.AllergyMaster")]
    public class AllergyMaster
    {
        [Column("allergy_id")]
        [DataMember]
        public string AllergyId { get; set; }

        [Column("description")]
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// The allergy type as patient_allergy and allergy_mstr keep it.
        /// </summary>
        [Column("allergy_type_id")]
        [DataMember]
        public int LegacyAllergyTypeId { get; set; }
    }
}
