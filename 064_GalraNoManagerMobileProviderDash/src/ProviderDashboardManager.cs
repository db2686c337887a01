/*
 * Builds the mobile provider dashboard payload: the appointments for one day and a short list of
 * clinical tasks. GetSettings creates one ProviderDashboardSettings object, fills the appointment
 * fields first and then the task field. Appointments are gated by an NGMobile section permission.
 * They come either by resource through the appointments engine, or by provider from the mobile
 * data access, where each is converted, flagged for patient restriction and coloured by status.
 * Tasks are read for the first task tab, capped at three, and each is flagged for restriction.
 * Every data access and engine call runs inside its own disposable InProcService scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraNo.Contract.Appointments;
using GalraNo.Contract.ClinicalTasking;
using GalraNo.Contract.Mobile;
using GalraNo.Contract.Mobile.ProviderDashboard;
using GalraNo.Contract.Mobile.Appointments;
using GalraNo.DataAccess.Appointments;
using GalraNo.DataAccess.ClinicalTasking;
using GalraNo.DataAccess.Mobile.Appointments;
using GalraNo.Engine.Appointments;
using GalraNo.Engine.ClinicalTasking;
using GalraNo.iFX.Cache;
using GalraNo.iFX.PermissionSets;
using GalraNo.iFX.Server.Core;

namespace GalraNo.Manager.Mobile.ProviderDashboard
{
    [IntranetServiceBehavior]
    public class ProviderDashboardManager : ServiceBase, IProviderDashboardManager
    {
        /// <summary>
        /// Section position checked in the NGMobile permission set; both the settings step and
        /// GetAppointments test this same position.
        /// </summary>
        private static int AppointmentsPermissionPermPos = 68;

        /// <summary>
        /// Gets the Provider Dashboard settings, with the appointments for a given date and the tasks for a date range.
        /// </summary>
        public ProviderDashboardSettings GetSettings(DateTime appointmentDate, bool onlyAppointmentsForCurrentProvider, DateTime taskStartDate, DateTime taskEndDate)
        {
            ProviderDashboardSettings settings = new ProviderDashboardSettings();

            // The two helpers write separate fields of the same settings object, so each one only
            // adds to what the other leaves.
            GetAppointmentSettings(settings, appointmentDate, onlyAppointmentsForCurrentProvider);
            GetTaskSettings(settings, taskStartDate, taskEndDate);
            return settings;
        }

        private void GetAppointmentSettings(ProviderDashboardSettings settings, DateTime appointmentDate, bool onlyAppointmentsForCurrentProvider)
        {
            settings.ViewAppointmentsAllowed = this.Session.User.HasPermission(PermissionType.NGMobile, PermissionTokenType.Section, AppointmentsPermissionPermPos);
            // The practice matching the session user must have resources active before the user's
            // own preference is read below.
            settings.ViewAppointmentsByResources = PreferenceCache.Groups.Practice.SingleOrDefault(p => p.PracticeId == this.Session.User.PracticeId).Preference<bool>(PracticePreferenceKey.AppointmentBook_ResourcesActive);
            if (settings.ViewAppointmentsByResources)
            {
                // The user preference defaults to false, so viewing by resource needs both the
                // practice flag and an explicit user opt-in.
                settings.ViewAppointmentsByResources = PreferenceHelper.GetUserPreference<bool>(false, "View Appts By Resource", this.Session.User.EnterpriseId, this.Session.User.PracticeId, this.Session.User.UserId);
            }

            // Without the permission, Appointments is never assigned and keeps the value set when
            // the settings object was created.
            if (settings.ViewAppointmentsAllowed)
            {
                settings.Appointments = GetAppointments(appointmentDate, settings.ViewAppointmentsByResources, onlyAppointmentsForCurrentProvider);
            }
        }

        /// <summary>
        /// Gets a list of appointments
        /// </summary>
        /// <returns>Returns a list of appointments.</returns>
        private IEnumerable<Appointment> GetAppointments(DateTime apptDate, bool viewByResources, bool onlyForCurrentProvider)
        {
            // Checks the permission again, so a direct call without it yields an empty list rather
            // than null.
            if (!this.Session.User.HasPermission(PermissionType.NGMobile, PermissionTokenType.Section, AppointmentsPermissionPermPos))
            {
                return new List<Appointment>();
            }

            // Cancelled appointments are included unless the user has turned this preference off.
            bool showCancelled = PreferenceHelper.GetUserPreference<bool>(true, "Show Cancelled Appts", this.Session.User.UserId);

            // The resource branch returns the engine's result directly, so the restriction flag
            // and status colour mapping below are not applied to it.
            if (viewByResources)
            {
                IEnumerable<Guid> resourceIds;
                using (var dataAccess = new InProcService<AppointmentsDataAccess, IAppointmentsDataAccess>())
                {
                    resourceIds = dataAccess.Proxy.GetUserResources();
                }

                // The same date is passed as both start and end, limiting the query to a single
                // day.
                using (var engine = new InProcService<AppointmentsEngine, IAppointmentsEngine>())
                    return engine.Proxy.Get(resourceIds, apptDate, apptDate, showCancelled);
            }

            // Provider taken from the mobile session context; the data access uses it together
            // with onlyForCurrentProvider.
            Guid providerId = this.Session.GetContext<global::GalraNo.Contract.Mobile.MobileContext>().ProviderId;
            List<Appointment> appointments = new List<Appointment>();            
            IEnumerable<ProviderAppointment> mobileAppointments = null;
            
            using (var dataAccess = new InProcService<AppointmentsDataAccessMobile, IAppointmentsDataAccessMobile>())
            {
                IEnumerable<Guid> resourceIds = dataAccess.Proxy.GetUserProviders();
                mobileAppointments = dataAccess.Proxy.GetProviderAppointments(resourceIds, providerId, apptDate, showCancelled, onlyForCurrentProvider);

                // Conversion runs inside the using block because it needs the same data access
                // proxy that fetched the rows.
                foreach (ProviderAppointment mobileAppointment in mobileAppointments)
                {
                    Appointment convertedAppointment = dataAccess.Proxy.ConvertProviderAppointment(mobileAppointment);
                    appointments.Add(convertedAppointment);
                }
            }

            Dictionary<String, String> statusColorMap = null;
            // The colour map is only fetched when there is at least one appointment to colour.
            if (appointments.Count > 0)
            {
                using (var dataAccess = new InProcService<AppointmentsDataAccess, IAppointmentsDataAccess>())
                {
                    statusColorMap = dataAccess.Proxy.GetStatusColorMap();
                }
            }
            using (var engine = new InProcService<AppointmentsEngine, IAppointmentsEngine>())
            {
                foreach (Appointment appointment in appointments)
                {
                    appointment.Restricted = engine.Proxy.IsPatientRestricted(appointment.PrivacyLevel, appointment.IncludeInd, appointment.ExcludeInd);
                    // Lookup is by upper-cased status, so a status of "Arrived" matches a map key
                    // of "ARRIVED"; a status with no key keeps its current DisplayColorString.
                    if (appointment.Status != null && statusColorMap != null && statusColorMap.ContainsKey(appointment.Status.ToUpper()))
                    {
                        appointment.DisplayColorString = statusColorMap[appointment.Status.ToUpper()];
                    }
                }
            }

            return appointments;
        }

        private void GetTaskSettings(ProviderDashboardSettings settings, DateTime startDate, DateTime endDate)
        {
            using (var engine = new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
            {
                IEnumerable<TaskTab> allTabs = engine.Proxy.GetTabs();
                // The first tab returned becomes the selected tab; First throws if GetTabs returns
                // no tabs.
                Guid selectedTab = allTabs.First().UniqueId;

                // Completed tasks are excluded and at most three tasks are requested.
                settings.Tasks = GetTasks(startDate, endDate, false, allTabs, selectedTab, 3);
            }
        }

        private IEnumerable<ToDoTask> GetTasks(DateTime startDate, DateTime endDate, bool showCompleted, IEnumerable<TaskTab> allTabs, Guid selectedTab, int limitTasks)
        {
            IEnumerable<Guid> restrictCategories;

            using (var engine = new InProcService<ClinicalTaskingEngine, IClinicalTaskingEngine>())
            {
                // Category filter derived from the selected tab, later passed to the task query.
                restrictCategories = engine.Proxy.GetCategoriesByTab(allTabs, selectedTab);

                using (var dataaccess = new InProcService<ClinicalTaskingDataAccess, IClinicalTaskingDataAccess>())
                {
                    // Deleted tasks are hidden by default, while tasks assigned to others are
                    // shown by default.
                    bool showDeleted = PreferenceHelper.GetUserPreference<bool>(false, "Show Deleted Tasks", this.Session.User.UserId);
                    bool showTasksAssignedToOthers = PreferenceHelper.GetUserPreference<bool>(true, "Show Tasks Assigned To Others", this.Session.User.UserId);

                    IEnumerable<global::GalraNo.Contract.ClinicalTasking.ToDoTask> result = dataaccess.Proxy.GetTasks(startDate, endDate, showCompleted, showDeleted, showTasksAssignedToOthers, restrictCategories, limitTasks);
                    foreach (var task in result)
                    {
                        // A task counts as attached only when its person id is present and not
                        // Guid.Empty.
                        bool isAttachedToPatient = task.AttachedPersonId.HasValue && task.AttachedPersonId != System.Guid.Empty; 
                        // For tasks with no attached patient, "Y" is passed in place of their own
                        // IncludeInd.
                        task.IsRestricted = engine.Proxy.IsPatientRestricted(task.PrivacyLevel, isAttachedToPatient ? task.IncludeInd : "Y", task.ExcludeInd);
                    }
                    // The tasks are returned with their IsRestricted values set in the loop above.
                    return result;
                }
            }
        }
    }
}
