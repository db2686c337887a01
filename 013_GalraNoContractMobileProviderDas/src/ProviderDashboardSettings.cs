/*
 * Carries the dashboard result as a data contract: two appointment-view flags plus the appointment
 * and task collections.
 */
namespace GalraNo.Contract.Mobile.ProviderDashboard
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using GalraNo.Contract.Appointments;
    using GalraNo.Contract.ClinicalTasking;

    [DataContract(Name = "ProviderDashboardSettings", Namespace = "GalraNo.Contract.Mobile.ProviderDashboard")]
    public class ProviderDashboardSettings
    {
        /// <summary>
        /// Each member is serialized under its property name, since no DataMember sets a Name.
        /// </summary>
        [DataMember]
        public bool ViewAppointmentsByResources { get; set; }

        [DataMember]
        public bool ViewAppointmentsAllowed { get; set; }

        /// <summary>
        /// This stays null unless assigned, because the property has no initializer.
        /// </summary>
        [DataMember]
        public IEnumerable<Appointment> Appointments { get; set; }

        [DataMember]
        public IEnumerable<ToDoTask> Tasks { get; set; }
    }
}
