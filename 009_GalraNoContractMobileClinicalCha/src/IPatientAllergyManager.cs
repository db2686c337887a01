namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System;
  using System.Collections.Generic;
  using System.ServiceModel;
  using GalraNo.Contract.ClinicalChart;
  using GalraNo.iFX.Contract;
  using GalraNo.Contract.DrugUtilizationReview;

  /// <summary>
  /// Service Layer Contract for Clinical Chart Allergies
  /// 	获取病人的过敏反应
  /// </summary>
  [ServiceContract(Namespace = "http://www.galrano.com")]
  public interface IPatientAllergyManager : IService {
    #region OperationContracts

    /// <summary>
    /// For setting changes, 用于设置更改
    /// </summary>
    [OperationContract]
    PatientAllergySettings GetSettings();

    /// <summary>
    /// Get allergy list being reviewed
    /// 获取病人过敏原集合
    /// </summary>
    /// <param name="includeResolved">resolved flag, 过敏原信息(是否为已解决的过敏)</param>
    /// <returns>Patient Allergies</returns>
    [OperationContract]
    IEnumerable<PatientAllergyMobile> Get(bool includeResolved);

    /// <summary>
    /// Add the Allergy, 添加过敏原
    /// </summary>
    /// <param name="acceptDuplicate">accept a duplicate allergy</param>
    /// <returns>add result</returns>
    [OperationContract]
    PatientAllergyAddResultMobile Add(PatientAllergyMobile patientAllergy, bool acceptDuplicate);

    /// <summary>
    /// Delete the allergy 根据过敏原Id和删除原因删除一个过敏原集合
    /// </summary>
    /// <param name="patientAllergyId">allergy id</param>
    /// <param name="reason">reason</param>
    [OperationContract]
    void Delete(Guid patientAllergyId, string reason);

    /// <summary>
    /// Update the allergy 更新一个过敏原集合
    /// </summary>
    /// <param name="patientAllergy">allergy info</param>
    [OperationContract]
    void Update(PatientAllergyMobile patientAllergy);

    /// <summary>Review Allergies 审核过敏原信息</summary>
    /// <param name="patientAllergy">patientAllergy</param>
    [OperationContract]
    void ReviewAll(IEnumerable<PatientAllergyMobile> patientAllergy);

    #region DURAudit
    /// <summary>
    /// Create the DUR Audit 获得对象guid的审计信息
    /// </summary>
    /// <param name="allergyId">存储过敏原id的字符串</param>
    /// <param name="reasonText">reason text</param>
    /// <returns>guid of the audit info object</returns>
    [OperationContract]
    Guid CreateDURAllergyCancelAudit(string allergyId, string reasonText);

    /// <summary>
    /// 使用问题体创建DUR问题的列表，如果一个问题需要被覆盖的话
    /// </summary>
    /// <param name="problemList">list of problems</param>
    /// <returns>the object of the audit information</returns>
    /// <remarks>This method builds the list of  DUR problems that require an override</remarks>
    [OperationContract]
    DURAuditInformation CreateDURAudit(IEnumerable<DrugInteractionProblem> problemList);

    /// <summary>
    ///得到DUR问题的列表，如果一个问题需要被覆盖的话
    /// </summary>
    /// <returns>覆盖列表 List of Override </returns>
    [OperationContract]
    IEnumerable<string> GetAuditOverrideList();

    #endregion
    #endregion
  }
}
