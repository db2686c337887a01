/*
 * Carries what IPatientMedicationManager.GetMedicationInformation returns for one medication. It
 * holds the lists a client picks from (providers, locations, sigs, sig units, PRN reasons,
 * diagnoses and note types), the last note, and the patient's dosing context. Only members marked
 * DataMember are serialized, and ExtensionData keeps members the serializer does not recognise so
 * they survive a round trip.
 */
namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System.Collections.Generic;

  using System.Runtime.Serialization;

  using GalraNo.Contract.MedicationMaster;
  using GalraNo.Contract.ClinicalChart;
  using GalraNo.Contract.Mobile.MedicationMaster;
  using GalraNo.Contract.VitalSigns;

  [DataContract(Name = "MedicationInformation", Namespace = "GalraNo.Contract.Mobile.ClinicalChart")]
  public class MedicationInformation : IExtensibleDataObject {
    public ExtensionDataObject ExtensionData { get; set; }
    [DataMember]
    public string DosingInformation { get; set; }
    [DataMember]
    public IEnumerable<ProviderInformation> ProviderList { get; set; }
    [DataMember]
    public IEnumerable<LocationInformation> LocationList { get; set; }
    [DataMember]
    public IEnumerable<MobileSig> SigList { get; set; }
    [DataMember]
    public IEnumerable<SigUnit> SigUnitList { get; set; }
    [DataMember]
    public IEnumerable<string> PrnReasonList { get; set; }
    [DataMember]
    public IEnumerable<PatientDiagnosis> ProblemList { get; set; }
    [DataMember]
    public string LastNote { get; set; }
    [DataMember]
    public bool IsPediatricPatient { get; set; }
    [DataMember]
    public IEnumerable<RxNoteType> RxNoteTypes { get; set; }
    /// <summary>
    /// Read together with PatientWeightUnits; RecalculatePediatricDosing instead takes a weight
    /// with an is-kilograms flag.
    /// </summary>
    [DataMember]
    public double PatientWeight { get; set; }
    [DataMember]
    public WeightUnits PatientWeightUnits { get; set; }
  }
}
