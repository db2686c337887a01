/*
 * Declares the WCF service operations for fetching the appointments on a given date, with two
 * filtering flags, and for fetching the settings that control how appointments are viewed.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.Appointments;

namespace GalraNo.Contract.Mobile.Appointments
{
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IAppointmentsManager : GalraNo.iFX.Contract.IService
    {

        [OperationContract]
        IEnumerable<Appointment> Get(DateTime apptDate, bool viewByResources, bool onlyForCurrentProvider);

        [OperationContract]
        AppointmentsSettings GetSettings();
    }
}
