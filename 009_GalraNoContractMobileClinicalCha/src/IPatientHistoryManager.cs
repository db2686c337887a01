using System;
using System.ServiceModel;
using GalraNo.iFX.Contract;
using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Contract.Mobile.ClinicalChart {
  /// <summary>Patient History Service Contract</summary>
  [ServiceContract(Namespace = "http://www.galrano.com")]
  public interface IPatientHistoryManager : IService {
    #region OperationContracts
    #region gets an encounter summary
    /// <summary>
    /// Gets the summary of the encounter
    /// </summary>
    /// <param name="personId">person id</param>
    /// <param name="encounterId">enccounterId</param>
    /// <param name="filterCriteria">encounter filter criteria</param>
    /// <returns>summary</returns>
    [OperationContract]
    EncounterSummary GetEncounterSummary(Guid personId, Guid encounterId, SummaryFilterCriteria filterCriteria);
    #endregion

    #region Encounter
    /// <summary>
    /// 添加病人的就诊
    /// </summary>
    [OperationContract]
    PatientEncounter Add(Guid personId);

    /// <summary>
    /// Returns the person's unlocked encounter for today. Add creates a new encounter for the
    /// person.
    /// </summary>
    [OperationContract]
    PatientEncounter GetUnlockedEncounterForToday(Guid personId);
    #endregion


    #endregion
  }
}
