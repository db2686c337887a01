/*
 * Service contract for recording, changing and removing a patient's procedure, each operation
 * taking a transaction id to join.
 */
using System;
using System.ServiceModel;

using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Engine.ProcedureCharge
{
    #region Procedure Charge Engine Interface

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IProcedureChargeEngine
    {
        [OperationContract]
        void Add(PatientProcedure procedure, Guid smartTransactionId);

        [OperationContract]
        void Update(PatientProcedure procedure, Guid smartTransactionId);

        /// <summary>
        /// Delete identifies the procedure by both person and procedure id.
        /// </summary>
        [OperationContract]
        void Delete(Guid personId, Guid procedureUniqueId, Guid smartTransactionId);
    }

    #endregion
}
