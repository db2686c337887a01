namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System;
  using System.Collections.Generic;
  using System.ServiceModel;
  using GalraNo.iFX.Contract;
  using GalraNo.Contract.ClinicalChart;
  using GalraNo.Contract.DrugUtilizationReview;

  /// <summary>Patient Diagnosis Service Contract</summary>
  [ServiceContract(Namespace = "http://www.galrano.com")]
  public interface IPatientDiagnosisManager : IService {
    #region OperationContracts
    /// <summary>
    /// Gets Defaults from settings
    /// </summary>
    [OperationContract] 
    PatientDiagnosisSettings GetSettings();

    /// <summary>
    /// Get the diagnosis from the Service
    /// </summary>
    /// <returns>Collection of PatientDiagnosisMobile</returns>
    [OperationContract] 
    IEnumerable<PatientDiagnosisMobile> Get();

    /// <summary>
    /// Add the diagnosis in the service layer. Perform the application
    /// defined validations.
    /// </summary>
    /// <param name="patientDiagnosis">The diagnosis that needs to be added.</param>
    /// <returns>Returns the drug interaction problems</returns>
    [OperationContract] 
    IEnumerable<DrugInteractionProblem> Add(PatientDiagnosisMobile patientDiagnosis);

    /// <summary>
    /// Delete the diagnosis from the service layer. 
    /// </summary>
    /// <param name="peronsId">The person id for the diagnosis that needs to be deleted.</param>
    /// <param name="patientDiagnosisId">The diagnosis that needs to be deleted.</param>
    [OperationContract] 
    void Delete(Guid peronsId, Guid patientDiagnosisId);

    /// <summary>
    /// Update the diagnosis from the service layer.
    ///     Perform the application defined validations.
    /// </summary>
    /// <param name="patientDiagnosis">The diagnosis that needs to be updated.</param>
    [OperationContract] 
    void Update(PatientDiagnosisMobile patientDiagnosis);

    #region DURAudit
    /// <summary>
    /// Create the cancel audit for a cancel activity 创建一个取消活动的取消审核
    /// </summary>
    /// <param name="icd9Code">ICD-9 code of the diagnosis</param>
    /// <param name="reasonText">reason for the cancel</param>
    /// <returns>GUID for the response audit information DUR 响应的GUID为DUR审核信息的</returns>
    [OperationContract]
    Guid CreateDURDiagnosisCancelAudit(string icd9Code, string reasonText);

    /// <summary>
    /// Create the DUR dose check problem list object to indicate what interaction problems were generated and which ones were
    ///     overridden by the physician
    /// 创建DUR剂量检查问题列表对象，以表示哪些交互问题产生了和医师是什么样的原因
    /// </summary>
    /// <returns>The DUR info</returns>
    [OperationContract]
    DURAuditInformation CreateDURAudit(IEnumerable<DrugInteractionProblem> problemList);

    /// <summary>
    /// Get the list of DUR problems that have been marked as an override 得到DUR标记为覆盖的问题列表
    /// </summary>
    /// <returns>The list of DUR overrides</returns>
    [OperationContract]
    IEnumerable<string> GetAuditOverrideList();

    #endregion 
    #endregion
  }
}
