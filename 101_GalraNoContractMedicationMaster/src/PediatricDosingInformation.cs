using System.Runtime.Serialization;
using GalraNo.iFX.Data.Entity;

namespace GalraNo.Contract.MedicationMaster
{
    /// <summary>
    /// Pediatric dose limits of a medication for an age range in days (0-0 for any age): dose
    /// quantities, drug-form units and not-to-exceed values; 999999.999999 stands for no data.
    /// </summary>
    [DataContract(Namespace = "GalraNo.Contract.MedicationMaster")]
    public class PediatricDosingInformation
    {
        [Column("min_age")] [DataMember] public int MinAge { get; set; }
        [Column("max_age")] [DataMember] public int MaxAge { get; set; }
        [Column("min_quantity")] [DataMember] public double MinQuantity { get; set; }
        [Column("max_quantity")] [DataMember] public double MaxQuantity { get; set; }
        [Column("dose_units")] [DataMember] public string DoseUnits { get; set; }
        [Column("min_units")] [DataMember] public double MinUnits { get; set; }
        [Column("max_units")] [DataMember] public double MaxUnits { get; set; }
        [Column("drug_form")] [DataMember] public string DrugForm { get; set; }
        [Column("nte_quantity")] [DataMember] public double NteQuantity { get; set; }
        [Column("nte_dose_units")] [DataMember] public string NteDoseUnits { get; set; }
        [Column("nte_units")] [DataMember] public double NteUnits { get; set; }
        [Column("nte_units_form")] [DataMember] public string NteUnitsForm { get; set; }
    }
}
