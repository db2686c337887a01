namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ServiceModel;
  using GalraNo.iFX.Contract;
  using GalraNo.Contract.ClinicalChart;
  using GalraNo.Contract.VitalSigns;
  using GalraNo.Contract.Pharmacies;
  using GalraNo.Contract.MedicationMaster;
  using GalraNo.Contract.Erx;
  using GalraNo.Contract.DrugUtilizationReview;
  using GalraNo.Contract.Mobile.MedicationMaster;
  using GalraNo.Contract.Mobile.StandardMedicationSearch;

  /// <summary>Medication Service Contract</summary>
  [ServiceContract(Namespace = "http://www.galrano.com")]
  public interface IPatientMedicationManager : IService {
    #region OperationContracts

    /// <summary>Get medication defaults/settings</summary>
    /// <returns>medication settings</returns>
    [OperationContract]
    PatientMedicationSettings GetSettings();

    /// <summary>Get medications</summary>
    /// <returns>list of medications</returns>
    [OperationContract]
    IEnumerable<PatientMedicationMobile> Get();

    /// <summary>
    /// Fetches a single medication by its unique id. Get returns the whole list.
    /// </summary>
    [OperationContract]
    PatientMedicationMobile GetByUniqueId(Guid uniqueId);



    /// <summary>
    /// 从搜索结果获取病人药物
    /// </summary>
    /// <param name="mmsr">搜索结果类</param>
    /// <returns>病人药物</returns>
    [OperationContract]
    PatientMedicationMobile GetMedicationFromSearchResult(SearchResultMobile mmsr);


    /// <summary>添加一个药物</summary>
    /// <param name="patientMedication">medication</param>
    /// <returns>object with result</returns>
    [OperationContract]
    ClinicalChartResult Add(PatientMedicationMobile patientMedication);

    /// <summary>Update </summary>
    /// <param name="patientMedication">medication</param>
    /// <returns>object with result</returns>
    [OperationContract]
    ClinicalChartResult Update(PatientMedicationMobile patientMedication);

    /// <summary>Renew </summary>
    /// <param name="patientMedication">medication</param>
    /// <returns>object with result</returns>
    [OperationContract]
    ClinicalChartResult Renew(PatientMedicationMobile patientMedication);

    /// <summary>
    /// get the medication for renewal
    /// 重新获得药物
    /// </summary>
    /// <param name="patientMedication">medication</param>
    /// <returns>medication - renew</returns>
    [OperationContract]
    PatientMedicationMobile GetMedicationToRenew(PatientMedicationMobile patientMedication);

    /// <summary>Perform Dosing Validation</summary>
    /// <param name="patientMedication">medication</param>
    /// <returns>validation message</returns>
    [OperationContract]
    ValidationErrorMessage PerformDosingValidation(PatientMedicationMobile patientMedication);

    /// <summary>Perform PrescriptionValidation</summary>
    /// <param name="patientMedication">medication</param>
    /// <returns>validation message</returns>
    [OperationContract]
    IEnumerable<ValidationErrorMessage> PerformPrescriptionValidation(PatientMedicationMobile patientMedication);

    /// <summary>Perform PerformPrescriptionValidationForRenew 重新执行 执行处方验证</summary>
    /// <param name="patientMedication">medication</param>
    /// <returns>validation message</returns>
    [OperationContract]
    IEnumerable<ValidationErrorMessage> PerformPrescriptionValidationForRenew(PatientMedicationMobile patientMedication);

    /// <summary>Is Original Duplicate</summary>
    /// <param name="patientMedication">medication</param>
    /// <param name="personId">person id</param>
    /// <returns>true if the medication is a duplicate</returns>
    [OperationContract]
    bool IsDuplicateMedication(PatientMedicationMobile patientMedication, Guid personId);

    /// <summary>Stop Medication 停止药物服用</summary>
    /// <param name="patientMedication">medication</param>
    /// <param name="markAsIneffective">Mark As Ineffective</param>
    /// <returns>object with result</returns>
    [OperationContract]
    ClinicalChartResult StopMedication(PatientMedicationMobile patientMedication, bool markAsIneffective);

    /// <summary>Mark As Ineffective</summary>
    /// <param name="patientMedication">medication</param>
    [OperationContract]
    void MarkAsIneffective(PatientMedicationMobile patientMedication);

    #region Medication Attributes

    /// <summary>得到药物的其他属性</summary>
    /// <param name="patientMedication">medication</param>
    /// <returns>medication info</returns>
    /// <remarks>This medthod retrieved the following data:
    ///		Diagnosis list - with the diagnosis locked on this medication
    ///		ProviderList - with the encounter provider overridden
    ///		SigList - list of Sigs
    ///		SigUnitList - List of SigUnits
    ///		PrnList - List of PRN reasons
    /// </remarks>
    [OperationContract]
    MedicationInformation GetMedicationInformation(PatientMedicationMobile patientMedication);



    /// <summary>Add a note to the medication</summary>
    /// <param name="note">the note</param>
    [OperationContract]
    void AddNote(RxNote note);

    /// <summary>Performs the DUR check which does dose checking, duplicate therapy and all drug interactions</summary>
    /// <param name="criteria">The criteria for which types to run</param>
    /// <returns>The list of interaction problems, which can be used later for override validations and audit information</returns>
    [OperationContract]
    IEnumerable<DrugInteractionProblem> RunDrugUtilizationReview(DURCriteria criteria);

    /// <summary>
    /// 为DUR调用创建审核取消信息,为了让医生判断交互问题是什么样的
    /// </summary>
    /// <param name="criteria">原来的过滤器用于DUR调用的Regenerate</param>
    /// <param name="reasonText">取消问题的原因</param>
    /// <returns>GUID代表存储的审计对象</returns>
    /// <remarks>Creates the audit-cancel info object for the DUR call regeneration to indicate what interation problems the physician
    ///   viewed, but decided to cancel the check</remarks>
    [OperationContract]
    Guid CreateDURCancelAudit(DURCriteria criteria, string reasonText);

    /// <summary>
    /// 创建DUR的审计信息对象
    /// </summary>
    /// <param name="problemList">The DUR problems that have been checked and selected.</param>
    /// <returns>审计对象的DUR检查</returns>
    [OperationContract]
    DURAuditInformation CreateDURAudit(IEnumerable<DrugInteractionProblem> problemList);

    /// <summary>
    /// Get all the Override list for Audit
    /// </summary>
    /// <returns>The list of override reasons</returns>
    /// <remarks>当医师在DUR问题上被特权时调用来获取列表</remarks>
    [OperationContract]
    IEnumerable<string> GetAuditOverrideList();
    #endregion

    #region ERx

    /// <summary>
    /// Gets the default pharmacies for the patient
    /// </summary>
    /// <param name="personId">The person identifier.</param>
    /// <returns>patient defaults (本药房默认)</returns>
    [OperationContract]
    IEnumerable<Pharmacy> GetPatientDefaultPharmacies(Guid personId);

    /// <summary>
    /// Validates the medication 验证药物
    /// </summary>
    /// <param name="patientMedication">The patient medication.</param>
    /// <returns>字符代表的错误信息</returns>
    [OperationContract]
    Result ValidateMedication(PatientMedication patientMedication);

    /// <summary>
    /// Validates the medication and the pharmacy 验证病人药物
    /// </summary>
    /// <param name="patientMedication">The patient medication 验证过的药物</param>
    /// <param name="destination">The pharmacy 药房</param>
    /// <returns>The result</returns>
    [OperationContract]
    Result ValidateMedicationAndPharmacy(PatientMedication patientMedication, Pharmacy destination);

    /// <summary>
    /// Sends to pharmacy
    /// </summary>
    /// <param name="patientMedication">The patient medication</param>
    /// <param name="destination">The pharmacy 药房</param>
    /// <returns>The result 结果返回</returns>
    [OperationContract]
    Result SendToPharmacy(PatientMedication patientMedication, Pharmacy destination);

    /// <summary>
    /// Search Pharmacy 搜索药房
    /// </summary>
    /// <param name="filter">The pharmacy search criteria</param>
    /// <returns>The pharmacy search result</returns>
    [OperationContract]
    PharmacySearchResult SearchERX(PharmacySearchCriteria filter);
    #endregion

    /// <summary>病人药物搜索过滤器</summary>
    /// <param name="criteria">The criteria</param>
    /// <returns>The list of medication</returns>
    [OperationContract]
    IEnumerable<SearchResultMobile> Search(FilterCriteria criteria);

    /// <summary>获得药物种类</summary>
    /// <returns>药物种类集合</returns>
    [OperationContract]
    IEnumerable<MedicationClassType> GetMedicationClassTypes();

    /// <summary>获得最喜欢药物搜索集合</summary>
    /// <returns>药物收藏库</returns>
    [OperationContract]
    IEnumerable<SearchResultMobile> GetAllFavorites();

    /// <summary>
    ///  Searches for favorites, given a medication name
    /// </summary>
    /// <param name="medicationName">The favorites medication name</param>
    /// <returns>The list of medications</returns>
    [OperationContract]
    IEnumerable<SearchResultMobile> SearchFavorites(string medicationName);

    /// <summary>Recalculates pediatric dosing</summary>
    /// <param name="gcnSeqNo">The GCN sequence number</param>
    /// <param name="pediatricWeight">The pediatric weight</param>
    /// <param name="isWeightInKg">True if the weight is in kilograms</param>
    /// <returns>The pediatric dosing information</returns>
    [OperationContract]
    string RecalculatePediatricDosing(int gcnSeqNo, double pediatricWeight, bool isWeightInKg);
    //药物剂量信息
    [OperationContract]
    CustomDosageOrderSettings GetCustomDosageOrderSettings();
    //根据定制的医嘱得到sig
    [OperationContract]
    SigFromCustomDosageOrderResult GetSigFromCustomDosageOrder(CustomDosageOrder customDosageOrder);
    //根据新sig重新计算总量、库存天数和停用日期
    [OperationContract]
    PatientMedicationMobile RecalculateQuantityDurationStopDateFromNewSig(PatientMedicationMobile med);
    //根据新的停用日期重新计算总量和库存天数
    [OperationContract]
    PatientMedicationMobile RecalculateQuantityDurationFromNewStopDate(PatientMedicationMobile med);
    //根据新的时间重新计算总量和停用日期
    [OperationContract]
    PatientMedicationMobile RecalculateQuantityStopDateFromNewDuration(PatientMedicationMobile med);

    /// <summary>
    /// Reverse of GetSigFromCustomDosageOrder. It builds a custom dosage order from a sig for the
    /// given GCN sequence number.
    /// </summary>
    [OperationContract]
    CustomDosageOrder GetCustomDosageOrderFromSig(MobileSig sig, int gcnSeqNo);
    #endregion

  }
}
