/*
 * Declares the appointment read contract: appointments for a date or a date range, status colors
 * as a list or an upper-case keyed map, and resource ids taken from user preferences or from a
 * provider.
 */
using System;
using System.Collections.Generic;
using Contracts = GalraNo.Contract.Appointments;
using System.ServiceModel;

namespace GalraNo.DataAccess.Appointments
{
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IAppointmentsDataAccess
    {        
        /// <summary>
        /// Get Appointments for the provided resource and apptDate and EHRDetailOverride
        /// </summary>        
        /// <returns>A list of all of the appointments</returns>
        [OperationContract]
        IEnumerable<Contracts.Appointment> GetAppointments(IEnumerable<Guid> resources, DateTime apptDate, bool EHRDetailOverride, bool showCancelled);

        /// <summary>
        /// Both dates are inclusive, and results come newest date first.
        /// </summary>
        [OperationContract]
        IEnumerable<Contracts.Appointment> GetAppointmentsInRange(IEnumerable<Guid> resources, DateTime startDate, DateTime endDate, bool EHRDetailOverride, bool showCancelled);

        [OperationContract]
        Dictionary<string, string> GetStatusColorMap();

        [OperationContract]
        IEnumerable<Contracts.StatusColor> GetStatusColors();

        [OperationContract]
        IEnumerable<Guid> GetUserResources();

        /// <summary>
        /// Returns at most one resource id, taken from the first matching row.
        /// </summary>
        [OperationContract]
        IEnumerable<Guid> GetUserResourceForCurrentProvider(Guid providerId);
    }
}
