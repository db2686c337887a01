/*
 * Settings that IPatientProcedureManager.GetSettings returns: a dental procedure flag, current
 * location and provider names, permission flags and confirmation messages. Unlike the other
 * settings classes it has no explicit constructor and uses the non-mobile data contract namespace.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Contract.Mobile.ClinicalChart {
  [DataContract(Name = "PatientProcedureSettings", Namespace = "GalraNo.Contract.ClinicalChart")]
  public class PatientProcedureSettings : IExtensibleDataObject {
    public ExtensionDataObject ExtensionData { get; set; }
    [DataMember]
    public bool UseDentalProc { get; set; }
    [DataMember]
    public string CurrentLocationName { get; set; }
    [DataMember]
    public string CurrentProviderName { get; set; }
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
  }
}
