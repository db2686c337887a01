/*
 * A data contract for one medication search hit. The data layer fills it by Column name, and
 * service clients receive it through DataMember. GetMedicationFromSearchResult uses only NdcId
 * from a hit to load the full medication record.
 */
using System;
using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// One medication that a search found; a favourite also names its provider order and sig.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class MedicationMasterSearchResult
    {
        [Column("medid")]
        [DataMember]
        public int MedId { get; set; }

        [Column("med_id_desc")]
        [DataMember]
        public string MedIdDesc { get; set; }

        [Column("med_name_id")]
        [DataMember]
        public int MedNameId { get; set; }

        [Column("med_name")]
        [DataMember]
        public string MedName { get; set; }

        [Column("generic_med_id")]
        [DataMember]
        public int GenericMedId { get; set; }

        [Column("generic_name")]
        [DataMember]
        public string GenericMedName { get; set; }

        [Column("generic_indicator")]
        [DataMember]
        public bool IsGenericInd { get; set; }

        /// <summary>
        /// The key that GetMedicationFromSearchResult reads the medication by. An NDC with no
        /// fdb_medication row gives null there.
        /// </summary>
        [Column("ndc_id")]
        [DataMember]
        public string NdcId { get; set; }

        /// <summary>
        /// The GCN sequence number that the dosing-limit and dosage-order reads take as their key.
        /// </summary>
        [Column("gcn_seqno")]
        [DataMember]
        public int GcnSeqNo { get; set; }

        [Column("hicl_seqno")]
        [DataMember]
        public int HiclSeqNo { get; set; }

        /// <summary>
        /// The strength stays text here. GetMedicationByNdcId parses the same column into a dose,
        /// but only when it is a plain number such as "500".
        /// </summary>
        [Column("med_strength")]
        [DataMember]
        public string MedStrength { get; set; }

        [Column("med_strength_uom")]
        [DataMember]
        public string MedStrengthUom { get; set; }

        [Column("med_dosage_form_id")]
        [DataMember]
        public int MedDosageFormId { get; set; }

        [Column("med_dosage_form_desc")]
        [DataMember]
        public string MedDosageFormDesc { get; set; }

        [Column("med_route_id")]
        [DataMember]
        public int MedRouteId { get; set; }

        [Column("med_route_desc")]
        [DataMember]
        public string MedRouteDesc { get; set; }

        /// <summary>
        /// The DEA class code as text, read from the same column as MedicationMaster.DeaId.
        /// </summary>
        [Column("med_ref_dea_cd")]
        [DataMember]
        public string MedRefDeaClassCode { get; set; }

        /// <summary>
        /// The id that GetProviderOrderForId reads a favourite prescription by, including its
        /// quantity, refills and generic flag.
        /// </summary>
        [Column("provider_order_id")]
        [DataMember]
        public Guid ProviderOrderId { get; set; }

        [Column("sig_desc")]
        [DataMember]
        public string SigDesc { get; set; }
    }
}
