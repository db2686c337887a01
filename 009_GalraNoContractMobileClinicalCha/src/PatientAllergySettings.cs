/*
 * Settings that IPatientAllergyManager.GetSettings returns to set up allergy work: a
 * resolved-allergy default, current location and provider names, the reaction and severity lists
 * to pick from, permission flags and confirmation messages. ExtensionData keeps unrecognised
 * serialized members across round trips.
 */
namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using GalraNo.Contract.ClinicalChart;

  [DataContract(Name = "PatientAllergySettings", Namespace = "GalraNo.Contract.Mobile.ClinicalChart")]
  public class PatientAllergySettings : IExtensibleDataObject {
    public ExtensionDataObject ExtensionData { get; set; }
    public PatientAllergySettings() {
    }

    #region Properties
    [DataMember]
    public bool IncludeResolvedAllergies { get; set; }
    /// <summary>
    /// Delete takes a reason string; these two flags say whether a reason is asked for and whether
    /// one is mandatory.
    /// </summary>
    [DataMember]
    public bool PromptForAllergyDeletionReason { get; set; }
    [DataMember]
    public bool RequireAllergyDeletionReason { get; set; }
    [DataMember]
    public string CurrentLocationName { get; set; }
    [DataMember]
    public string CurrentProviderName { get; set; }
    [DataMember]
    public IEnumerable<AllergyReaction> Reactions { get; set; }
    [DataMember]
    public IEnumerable<AllergySeverity> Severities { get; set; }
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
    public IEnumerable<ConfirmationMessage> ConfirmationMessages { get; set; }

    #endregion
  }
}
