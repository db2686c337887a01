using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.Common.Resulting
{
    /// <summary>
    /// The lab results of the patient whose chart the session has open.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IPatientResultManager : IService
    {
        /// <summary>
        /// The patient's results.
        /// </summary>
        [OperationContract(Name = "GetPersonResults")]
        IEnumerable<ReportedPanel> Get();

        /// <summary>
        /// The results of one order.
        /// </summary>
        [OperationContract(Name = "GetOrderResults")]
        IEnumerable<ReportedPanel> Get(Guid orderID);

        /// <summary>
        /// The patient's results the filter keeps.
        /// </summary>
        [OperationContract(Name = "GetFilteredResults")]
        IEnumerable<ReportedPanel> Get(ResultsFilter filter, ResultsMatchingMode matchMode);
    }
}
