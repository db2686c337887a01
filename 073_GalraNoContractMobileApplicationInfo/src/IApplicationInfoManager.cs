/*
 * Defines the WCF operations for these diagnostics. All of them take no arguments except Log.
 * ServiceHosts serves them through ApplicationInfoManager on a BasicHttpBinding endpoint whose
 * address is the base address plus that class's name.
 */
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.iFX.Contract;
using GalraNo.iFX.Server.Logging;

namespace GalraNo.Contract.Mobile.ApplicationInfo
{
    /// <summary>
    /// Service health and diagnostics for the mobile app.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IApplicationInfoManager : IService
    {
        [OperationContract]
        bool GetDatabaseStatus();

        [OperationContract]
        bool GetEmptyResponse();

        [OperationContract]
        ApplicationInformation GetApplicationInfo();

        [OperationContract]
        IEnumerable<FileVersion> Logs();

        /// <summary>
        /// This is the one operation here that takes a request message.
        /// </summary>
        [OperationContract]
        LogResponse Log(LogRequest request);
    }
}
