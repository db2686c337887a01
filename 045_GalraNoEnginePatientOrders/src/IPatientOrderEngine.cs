/*
 * Declares the service contract for checking whether one of a person's orders is read-only and for
 * listing that person's orders.
 */
namespace GalraNo.Engine.PatientOrders
{
	using System;
	using System.Collections.Generic;
	using System.ServiceModel;
	using GalraNo.iFX.Contract;
    using GalraNo.Contract.ClinicalChart;
    
	/// <summary>
	/// Defines the service contract for the related engine. 
	/// </summary>
	[ServiceContract(Namespace = "http://www.galrano.com")]
	public interface IPatientOrderEngine : IService
	{
        /// <summary>
        /// The order is identified by both the person ID and the order ID.
        /// </summary>
        [OperationContract]
        bool IsReadOnly(Guid personID, Guid orderID);

        [OperationContract]
        IEnumerable<PatientOrder> Get(Guid personID);
	}
}
