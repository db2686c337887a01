namespace GalraNo.Contract.Mobile.ClinicalChart {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.ServiceModel;
  using GalraNo.iFX.Contract;
  using GalraNo.Contract.ClinicalChart;
  using GalraNo.Contract.DrugUtilizationReview;

  /// <summary>Patient Procedure Service Contract  </summary>
  [ServiceContract(Namespace = "http://www.galrano.com")]
  public interface IPatientProcedureManager : IService {
    #region OperationContracts
    /// <summary>Gets the Settings</summary>
    /// <returns>Patient Procedure Settings</returns>
    [OperationContract]
    PatientProcedureSettings GetSettings();

    /// <summary>Get the procedures from the Service</summary>
    /// <returns>Collection of PatientProcedureMobile</returns>
    [OperationContract]
    IEnumerable<PatientProcedureMobile> Get();

    /// <summary>
    /// Add the procedures in the service layer. Perform the application
    /// defined validations.
    /// </summary>
    /// <param name="patientProcedure">The procedure that needs to be added.</param>
    /// <returns>Returns a Validation code</returns>
    [OperationContract] 
    bool Add(PatientProcedureMobile patientProcedure);

    /// <summary>
    /// Delete the procedures from the service layer. 
    /// </summary>
    /// <param name="patientProcedureId">The procedure identifier.</param>
    [OperationContract] 
    bool Delete(Guid patientProcedureId);

    /// <summary>
    /// Update the procedures from the service layer.
    ///     Perform the application defined validations.
    /// </summary>
    /// <param name="patientProcedure">The procedure that needs to be updated.</param>
    [OperationContract] 
    bool Update(PatientProcedureMobile patientProcedure);
    #endregion
  }
}
