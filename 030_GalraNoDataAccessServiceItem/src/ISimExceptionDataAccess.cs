using System;
using System.ServiceModel;
using GalraNo.Contract.ServiceItem;
using GalraNo.iFX.Server;

namespace GalraNo.DataAccess.ServiceItem
{
    /// <summary>
    /// Clients and service must use this same namespace, since WCF builds the contract's message
    /// and action names from it. Changing it breaks calls from any client built against the current
    /// value. The date-of-service pair bounds every lookup in this contract.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface ISimExceptionDataAccess
    {
        /// <summary>
        /// Returns the full SimException object
        /// </summary>
        [OperationContract]
        SimException GetSimException(
            Guid exceptionId, Guid simLibraryId, string serviceItemId, DateTime beginDateOfService,
            DateTime endDateOfService);

        /// <summary>
        /// Used to identify a SimExceptionID based on criteria (as opposed to when you know the guid)
        /// </summary>
        [OperationContract]
        Guid GetSimExceptionId(
            string practiceId, Guid providerId, Guid locationId, Guid payerId,
            DateTime beginDateOfService, DateTime endDateOfService);
        /// <summary>
        /// Gets the default payer exception id
        /// </summary>
        [OperationContract]
        Guid GetDefaultPayerSimExceptionId(
             string     practiceId, Guid providerId, Guid locationId,
             DateTime beginDateOfService, DateTime endDateOfService);
        /// <summary>
        /// Gets the Simulator Exception ID for a combination of Practice, Provider and Payer
        /// </summary>
        [OperationContract]
        Guid GetDefaultLocationSimExceptionId(string practiceId, Guid providerId,Guid payerId, DateTime beginDateOfService, DateTime endDateOfService);
        /// <summary>
        /// When switching Locations, return a sim value that matches the new location (if one exists) or the default payer, for the location.
        /// </summary>
        [OperationContract]
        Guid GetDefaultPayerDefaultLocationSimExceptionId(string practiceId, Guid providerId, DateTime beginDateOfService, DateTime endDateOfService);
    }
}
