using System;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;

namespace GalraNo.Engine.PatientDemographics
{
    /// <summary>
    /// The demographics of the patient whose chart the session has open.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientDemographicsEngine
    {
        [OperationContract]
        GalraNo.Contract.ClinicalChart.PatientDemographics Get(Guid personId);
    }
}
