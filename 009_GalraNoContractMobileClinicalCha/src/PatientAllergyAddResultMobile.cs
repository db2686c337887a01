/*
 * Result of IPatientAllergyManager.Add: a success flag, a message, and any drug interaction
 * problems found, which CreateDURAudit accepts as its problem list.
 */
namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using GalraNo.Contract.DrugUtilizationReview;

  [DataContract(Name = "PatientAllergyAddResultMobile", Namespace = "GalraNo.Contract.Mobile.ClinicalChart")]
  public class PatientAllergyAddResultMobile {
    [DataMember]
    public bool SuccessFlag { get; set; }
    [DataMember]
    public string ResponseMessage { get; set; }
    [DataMember]
    public IEnumerable<DrugInteractionProblem> DrugInteractionProblems { get; set; }
  }
}
