/*
 * Declares the service contract for returning a person's reported panels in three ways: all of
 * them, those of one order, or those that pass a filter under a given matching mode.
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
	public interface IPatientResultEngine : IService
	{
        [OperationContract]
        IEnumerable<ReportedPanel> GetPersonResults(Guid personID);

        [OperationContract]
        IEnumerable<ReportedPanel> GetOrderResults(Guid personID, Guid oderID);

        [OperationContract]
        IEnumerable<ReportedPanel> GetFilteredResults(Guid personID, ResultsFilter filter, ResultsMatchingMode matchMode);
    }
}
