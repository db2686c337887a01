using System;
using System.ServiceModel;
using GalraNo.iFX.Contract;
using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Contract.Mobile.ClinicalChart {
  /// <summary>
  /// Clinical Chart Service Contract
  /// </summary>
  [ServiceContract(Namespace = "http://www.galrano.com")]
  public interface IClinicalChartManager : IService {
    #region OperationContracts
    #region load chart and get summary
    /// <summary>
    /// this method will retrieve summary, load default settings
    /// </summary>
    [OperationContract] 
    bool LoadChart(Guid personId);

    /// <summary>
    /// Summary of the chart loaded by LoadChart. It takes no person id, so it relies on a LoadChart
    /// call made earlier.
    /// </summary>
    [OperationContract] 
    ClinicalChartSummary GetSummary();

    [OperationContract]
    bool EditMode(Guid personId);

    [OperationContract]
    bool ReadOnlyMode(Guid personId);

    #endregion
    #endregion
  }
}
