/*
 * Declares a WCF service contract with one operation that returns dashboard settings for an
 * appointment date, a provider filter and a task date range.
 */
namespace GalraNo.Contract.Mobile.ProviderDashboard
{
    using System;
    using System.ServiceModel;

    using GalraNo.iFX.Contract;

    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IProviderDashboardManager : IService
    {
                [OperationContract]
                ProviderDashboardSettings GetSettings(
            DateTime appointmentDate,
            bool onlyAppointmentsForCurrentProvider,
            DateTime taskStartDate,
            DateTime taskEndDate);
    }
}
