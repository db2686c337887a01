/*
 * Extends PatientDiagnosis with the encounter time and a read-only flag, under the non-mobile data
 * contract namespace.
 */
namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System;
  using System.Runtime.Serialization;
  using GalraNo.Contract.ClinicalChart;
  using GalraNo.iFX.Data.Entity;

  [DataContract(Name = "PatientDiagnosisMobile", Namespace = "GalraNo.Contract.ClinicalChart")]
  public class PatientDiagnosisMobile : PatientDiagnosis {
    public PatientDiagnosisMobile() : base() {
    }

    #region Properties
    /// <summary>
    /// Column names the data column for each property; the time zone is kept separately as an int.
    /// </summary>
    [DataMember]
    [Column("enc_timestamp")]
    public DateTime EncounterTimestamp { get; set; }
    [Column("enc_timestamp_tz")]
    [DataMember]
    public int EncounterTimestampTimeZone { get; set; }
    [DataMember]
    public bool IsReadOnly { get; set; }
    
    #endregion
  }
}
