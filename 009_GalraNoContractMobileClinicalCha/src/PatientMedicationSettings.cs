/*
 * Settings that IPatientMedicationManager.GetSettings returns: which fields are required (stop
 * date, sig, problem), whether quantity may be non-numeric, whether the internal pharmacy is used,
 * permission flags and confirmation messages. ExtensionData keeps unrecognised serialized members
 * across round trips.
 */
namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  [DataContract(Name = "PatientMedicationSettings", Namespace = "GalraNo.Contract.Mobile.ClinicalChart")]
  public class PatientMedicationSettings : IExtensibleDataObject {
    public ExtensionDataObject ExtensionData { get; set; }
    public PatientMedicationSettings() {
    }

    #region Properties

    [DataMember]
    public bool StopDateRequired { get; set; }
    [DataMember]
    public bool SigRequired { get; set; }
    [DataMember]
    public bool ProblemRequired { get; set; }
    [DataMember]
    public bool AllowNonNumericQuantity { get; set; }
    [DataMember]
    public bool UseInternalPharmacy { get; set; }
    /// <summary>
    /// One permission flag per kind of operation: view, add, delete and update.
    /// </summary>
    [DataMember]
    public bool ViewAllowed { get; set; }
    [DataMember]
    public bool AddAllowed { get; set; }
    [DataMember]
    public bool DeleteAllowed { get; set; }
    [DataMember]
    public bool UpdateAllowed { get; set; }
    [DataMember]
    public System.Collections.Generic.IEnumerable<ConfirmationMessage> ConfirmationMessages { get; set; }
    #endregion
  }
}
