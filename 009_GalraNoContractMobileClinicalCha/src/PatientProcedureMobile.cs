/*
 * Extends PatientProcedure with a read-only flag, under the non-mobile data contract namespace
 * used on the wire.
 */
using System.Runtime.Serialization;
using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Contract.Mobile.ClinicalChart {
  [DataContract(Name = "PatientProcedureMobile", Namespace = "GalraNo.Contract.ClinicalChart")]
  public class PatientProcedureMobile : PatientProcedure {
    #region Properties
    [DataMember]
    public bool IsReadOnly { get; set; }
    #endregion
  }
}
