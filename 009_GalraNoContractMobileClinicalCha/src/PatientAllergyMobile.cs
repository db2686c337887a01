/*
 * Extends PatientAllergy with the encounter date and a read-only flag; IPatientAllergyManager
 * returns it from Get and takes it in Add, Update and ReviewAll.
 */
namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System;
  using System.Runtime.Serialization;
  using GalraNo.Contract.ClinicalChart;

  [DataContract(Name = "PatientAllergyMobile", Namespace = "GalraNo.Contract.Mobile.ClinicalChart")]
  public class PatientAllergyMobile : PatientAllergy {
    public PatientAllergyMobile() : base() {
    }
    [DataMember]
    public DateTime EncounterDate { get; set; }
    [DataMember]
    public bool IsReadOnly { get; set; }
  }
}
