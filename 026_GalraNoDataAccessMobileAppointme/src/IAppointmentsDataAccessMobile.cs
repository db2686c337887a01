/*
 * Declares the WCF service contract for mobile appointment data: fetching one day's provider
 * appointments, reading the user's saved provider IDs, and converting a provider appointment to
 * the general Appointment type.
 */
namespace GalraNo.DataAccess.Mobile.Appointments
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    using GalraNo.Contract.Mobile.Appointments;
    using GalraNo.Contract.Appointments;

    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IAppointmentsDataAccessMobile
    {
        #region APPOINTMENT
        [OperationContract]
        IEnumerable<ProviderAppointment> GetProviderAppointments(IEnumerable<Guid> providers, Guid providerId, DateTime apptDate, bool showCancelled, bool onlyForCurrentProvider);

        [OperationContract]
        IEnumerable<Guid> GetUserProviders();

        [OperationContract]
        Appointment ConvertProviderAppointment(ProviderAppointment appt);
        #endregion
    }
}
