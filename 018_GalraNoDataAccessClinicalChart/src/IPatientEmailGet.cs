using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.ClinicalChart
{
    /// <summary>
    /// Defines contract to service to return all PatienEmail data for a personId.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientEmailGet
    {
        /// <summary>
        /// Returns all Patient Email for a personId.
        /// </summary>
        /// <param name="personId">Selects the Patient Email data to return.</param>
        /// <returns>A collection of Patient Email.</returns>
        [OperationContract]
        Dictionary<Guid, PatientEmail> Get(Guid personId, bool enterpriseChart);
    }
}
