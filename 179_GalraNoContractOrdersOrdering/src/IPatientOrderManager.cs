using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.Orders.Ordering
{
    /// <summary>
    /// The orders of the patient whose chart the session has open.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientOrderManager : IService
    {
        /// <summary>
        /// Whether the order can only be viewed.
        /// </summary>
        [OperationContract]
        bool IsReadOnly(Guid orderID);

        /// <summary>
        /// The patient's orders.
        /// </summary>
        [OperationContract]
        IEnumerable<PatientOrder> Get();

        /// <summary>
        /// What the user may do with orders.
        /// </summary>
        [OperationContract]
        PatientOrderSettings GetSettings();
    }
}
