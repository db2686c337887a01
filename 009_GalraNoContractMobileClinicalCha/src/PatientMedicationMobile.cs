/*
 * Mobile form of PatientMedication that IPatientMedicationManager sends and receives. It adds
 * encounter time, read-only and ineffective flags, duration, diagnosis text and pediatric dosing
 * data. Its copy constructor copies an instance by reflecting over its fields and properties with
 * a shared filter that accepts every member.
 */
namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System;
  using System.Reflection;
  using System.Runtime.Serialization;
  using GalraNo.Contract.ClinicalChart;
  using GalraNo.Contract.VitalSigns;

  [DataContract(Name = "PatientMedicationMobile", Namespace = "GalraNo.Contract.Mobile.ClinicalChart")]
  public class PatientMedicationMobile : PatientMedication {
    /// <summary>
    /// Returns a filter whose predicate is true for every member, so FindMembers is limited only by
    /// the member types and binding flags.
    /// </summary>
    private static MemberFilter CreateAllFilter() {
      return new MemberFilter(
        (MemberInfo info, object criteria) => {
          return true;
        }
      );
    }
    /// <summary>
    /// Built once when the type is initialized and reused by each copy.
    /// </summary>
    private static MemberFilter _allFilter = PatientMedicationMobile.CreateAllFilter();

    #region Copy Constructor
    /// <summary>
    /// Starts these three strings as empty rather than null; the copy constructor runs this first
    /// and then overwrites them.
    /// </summary>
    public PatientMedicationMobile() : base() {
      this.DiagnosisDescription = string.Empty;
      this.DosingInformation = string.Empty;
      this.DosageUnits = string.Empty;
    }
    public PatientMedicationMobile(PatientMedicationMobile orig) : this() {
      // Copies each field and property value from orig; reference values are assigned, not cloned,
      // so the copy shares lists and objects with orig.
      foreach (var i in orig.GetType().FindMembers(MemberTypes.Field | MemberTypes.Property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, PatientMedicationMobile._allFilter, null)) {
        switch (i.MemberType) {
          case MemberTypes.Field: {
            ((FieldInfo)i).SetValue(this, ((FieldInfo)i).GetValue(orig));
            break;
          }
          case MemberTypes.Property: {
            var pi = (PropertyInfo)i;
            pi.SetValue(this, pi.GetValue(orig, null), null);
            break;
          }
        }
      }
    }
    #endregion

    #region Properties
    [DataMember]
    public DateTime EncounterDateTime { get; set; }
    [DataMember]
    public int EncounterTimeZone { get; set; }
    [DataMember]
    public bool IsReadOnly { get; set; }
    [DataMember]
    public int Duration { get; set; }
    [DataMember]
    public string DiagnosisDescription { get; set; }
    [DataMember]
    public bool MarkedAsIneffective { get; set; }
    // additional pediatric dose info
    [DataMember]
    public string DosingInformation { get; set; }
    [DataMember]
    public bool IsPediatricPatient { get; set; }
    [DataMember]
    public double PatientWeight { get; set; }
    [DataMember]
    public WeightUnits PatientWeightUnits { get; set; }
    [DataMember]
    public double Dosage { get; set; }
    [DataMember]
    public string DosageUnits { get; set; }
    #endregion
  }
}
