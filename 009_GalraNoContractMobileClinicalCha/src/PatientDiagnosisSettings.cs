/*
 * Settings that IPatientDiagnosisManager.GetSettings returns: a risk adjust indicator, the status
 * and severity lists to pick from, current provider and location names, a read-only flag,
 * permission flags and confirmation messages. ExtensionData keeps unrecognised serialized members
 * across round trips.
 */
namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using GalraNo.Contract.ClinicalChart;

  [DataContract(Name = "PatientDiagnosisSettings", Namespace = "GalraNo.Contract.Mobile.ClinicalChart")]
  public class PatientDiagnosisSettings : IExtensibleDataObject {
    public ExtensionDataObject ExtensionData { get; set; }
    public PatientDiagnosisSettings() {
    }

    #region Properties
    [DataMember]
    public bool RiskAdjustIndicator { get; set; }
    [DataMember]
    public IEnumerable<DiagnosisStatus> Status { get; set; }
    [DataMember]
    public IEnumerable<DiagnosisSeverity> Severities { get; set; }
    [DataMember]
    public string CurrentProviderName { get; set; }
    [DataMember]
    public string CurrentLocationName { get; set; }
    [DataMember]
    public bool IsReadOnly { get; set; }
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
