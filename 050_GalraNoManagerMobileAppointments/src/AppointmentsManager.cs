/*
 * Serves mobile appointment requests by returning one day's appointments for the signed-in user
 * and the settings a client needs to show them. Get returns an empty list unless the user holds
 * the department status permission at AppointmentsPermissionPermPos. Otherwise it reads the
 * cancelled-appointment preference and takes one of two paths. The resource path collects resource
 * ids and has the engine build the appointments. The provider path loads and converts provider
 * appointments through the mobile data access, then sets restriction flags and status colors.
 * GetSettings checks the same permission and uses practice and user preferences to choose the view
 * mode and the day's time window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using GalraNo.iFX.Server.Core;
using GalraNo.iFX.Contract;
using GalraNo.iFX.PermissionSets;
using GalraNo.iFX.Cache;

using GalraNo.Contract.Mobile;
using GalraNo.Contract.Appointments;
using GalraNo.Contract.Mobile.Appointments;
using AppointmentsSettings = GalraNo.Contract.Mobile.Appointments.AppointmentsSettings;
using IAppointmentsManager = GalraNo.Contract.Mobile.Appointments.IAppointmentsManager;

using GalraNo.Engine.Appointments;
using GalraNo.DataAccess.Appointments;
using GalraNo.DataAccess.Mobile.Appointments;


namespace GalraNo.Manager.Mobile.Appointments
{
    [IntranetServiceBehavior]
    public class AppointmentsManager : ServiceBase, IAppointmentsManager
    {
        #region IService Members

        /// <summary>
        /// Calls the base Dispose only while Disposed is false, so disposing twice does not reach
        /// ServiceBase a second time.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            if (!Disposed)
                base.Dispose();
        }

        #endregion

        #region IAppointmentsManager Members

        /// <summary>
        /// Get and GetSettings both check the appointments permission at this position.
        /// </summary>
        internal static int AppointmentsPermissionPermPos = 68;
        
        public IEnumerable<Appointment> Get(DateTime apptDate, bool viewByResources, bool onlyForCurrentProvider)
        {
            // Starts empty so the failed permission check and the resource path have a value to
            // return; the provider path returns its own list instead.
            IEnumerable<Appointment> appConvts = new List<Appointment>();

            #region Permission Check
            if (!Session.User.HasPermission(PermissionType.Department, PermissionTokenType.StatusDepartment, AppointmentsPermissionPermPos))
                return appConvts;
            #endregion

            // The same flag goes to both paths and decides whether cancelled appointments are
            // included.
            var bCancelledAppt = PreferenceHelper.GetUserPreference(true, "Show Cancelled Appts", Session.User.UserId);

            if (viewByResources)
            {
                #region View Appointments By Resources

                IEnumerable<Guid> lstResourceIds = null;

                using (var dataAccess = new InProcService<AppointmentsDataAccess, IAppointmentsDataAccess>())
                {
                    // Takes either every resource of the user or only the resources linked to the
                    // provider held in the MobileContext.
                    if (!onlyForCurrentProvider)
                    {
                        lstResourceIds = dataAccess.Proxy.GetUserResources();
                    }
                    else
                    {
                        lstResourceIds = dataAccess.Proxy.GetUserResourceForCurrentProvider(Session.GetContext<MobileContext>().ProviderId);
                    }
                }

                // apptDate is passed as both the start and the end, so the engine queries a single
                // day.
                using (var engine = new InProcService<AppointmentsEngine, IAppointmentsEngine>())
                    appConvts = engine.Proxy.Get(lstResourceIds, apptDate, apptDate, bCancelledAppt);

                #endregion View Appointments By Resources
            }
            else
            {
                #region View Appointments By Providers

                // The context's provider id is passed to the provider query alongside
                // onlyForCurrentProvider, which the data access uses to narrow the result.
                var userOid = Session.GetContext<MobileContext>().ProviderId;

                var result = new List<Appointment>();
                IEnumerable<ProviderAppointment> providerApppointments = null;
                using (var mobileDataAccess = new InProcService<AppointmentsDataAccessMobile, IAppointmentsDataAccessMobile>())
                {
                    var lstProviderIds = mobileDataAccess.Proxy.GetUserProviders();
                    providerApppointments = mobileDataAccess.Proxy.GetProviderAppointments(lstProviderIds, userOid, apptDate, bCancelledAppt, onlyForCurrentProvider);
                    // Each ProviderAppointment is converted into an Appointment while the mobile
                    // data access proxy is still open.
                    foreach (var proAppt in providerApppointments)
                    {
                        var appt = mobileDataAccess.Proxy.ConvertProviderAppointment(proAppt);
                        result.Add(appt);
                    }
                }

                Dictionary<string, string> colorMap = null;
                // The color map is fetched only when at least one appointment exists, so colorMap
                // stays null for an empty day.
                if(result.Count > 0)
                {
                    using(var dataAccess = new InProcService<AppointmentsDataAccess, IAppointmentsDataAccess>())
                    {
                        colorMap = dataAccess.Proxy.GetStatusColorMap();
                    }
                }
                using (var engine = new InProcService<AppointmentsEngine, IAppointmentsEngine>())
                {
                    foreach (Appointment appt in result)
                    {
                        appt.Restricted = engine.Proxy.IsPatientRestricted(appt.PrivacyLevel, appt.IncludeInd,appt.ExcludeInd);
                        
                         // The status is upper-cased before lookup. Appointments with a null
                         // status or an unmatched key keep their current DisplayColorString.
                         if (appt.Status !=null && colorMap != null && colorMap.ContainsKey(appt.Status.ToUpper()))
                        {
                            appt.DisplayColorString = colorMap[appt.Status.ToUpper()];
                        }
                        
                    }
                }

                // The provider branch returns here, so the final return is reached only from the
                // resource path.
                return result;
                #endregion View Appointments By Providers
            }

            return appConvts;
        }
	    /// <summary>
	    /// The resource view is on only when the practice allows user-specific schedule views and
	    /// the user's "View Appts By Resource" preference is also set.
	    /// </summary>
	    public AppointmentsSettings GetSettings()
        {
            var appSettings = new AppointmentsSettings();

            //Appt Permission
            appSettings.ViewAllowed = Session.User.HasPermission(PermissionType.Department, PermissionTokenType.StatusDepartment, AppointmentsPermissionPermPos);

            //View By Resources
            appSettings.ViewByResources = PreferenceCache.Groups.Practice.SingleOrDefault(p => p.PracticeId == Session.User.PracticeId).Preference<bool>(PracticePreferenceKey.CanSelectUserSpecificScheduleView);
            // The user preference is read only when the practice setting is true, so it cannot
            // turn the view on by itself.
            if (appSettings.ViewByResources)
                appSettings.ViewByResources = PreferenceHelper.GetUserPreference(false, "View Appts By Resource", Session.User.EnterpriseId, Session.User.PracticeId, Session.User.UserId);

            if (appSettings.ViewByResources)
            {
                var pdp = PreferenceCache.Groups.PracticeDefaults.Where(s => s.PracticeId == Session.User.PracticeId).SingleOrDefault();
                var startDateTime = pdp.Preference<string>(PracticeDefaultsKey.SchedulerTimeRangeStart);
                var endDateTime = pdp.Preference<string>(PracticeDefaultsKey.SchedulerTimeRangeEnd);

                // Time-range values are read as HHmm strings: the first two characters give the
                // hour and the next two the minutes, so "0830" gives 08:30. A string shorter than
                // four characters makes Substring throw.
                var startHour = Convert.ToInt32(startDateTime.Substring(0, 2));
                var startMin = Convert.ToInt32(startDateTime.Substring(2, 2));

                // Only the date part of the current time is used, so StartOfDay and EndOfDay carry
                // today's date with the configured times.
                var sampleDt = DateTime.Now;

                appSettings.StartOfDay = new DateTime(sampleDt.Year, sampleDt.Month, sampleDt.Day, startHour, startMin, 0);

                var endHour = Convert.ToInt32(endDateTime.Substring(0, 2));
                var endMin = Convert.ToInt32(endDateTime.Substring(2, 2));

                appSettings.EndOfDay = new DateTime(sampleDt.Year, sampleDt.Month, sampleDt.Day, endHour, endMin, 0);
            }
            else
            {
                // Without the resource view, the window is fixed at 07:00 to 19:00 today.
                var sampleDt = DateTime.Now;
                appSettings.StartOfDay = new DateTime(sampleDt.Year, sampleDt.Month, sampleDt.Day, 7, 0, 0);
                appSettings.EndOfDay = new DateTime(sampleDt.Year, sampleDt.Month, sampleDt.Day, 19, 0, 0);
            }
            return appSettings;
	    }
        #endregion
    }
}
