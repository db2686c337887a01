/*
 * Declares the service contract callers use to get the priced SIM entries for a patient procedure
 * performed within an encounter.
 */
namespace GalraNo.Engine.ServiceItem
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using GalraNo.Contract.ClinicalChart;
    using GalraNo.Contract.ServiceItem;

    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IServiceItemEngine
    {
        [OperationContract]
        IEnumerable<Sim> GetSimInfo(PatientProcedure procedure, PatientEncounter encounter);
    }
}
