/*
 * Loads appointments for a set of resources over a date span and fills in display fields on each.
 * Get asks the appointments data access for either one day or a range, and fetches status colors
 * in the same service scope. It then marks each appointment as restricted, picks its display color
 * and builds its start date and time. IsPatientRestricted uses the session's user and practice to
 * decide restriction, so both methods depend on the current Session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.Appointments;
using GalraNo.DataAccess.Appointments;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Contract;
using GalraNo.iFX.Server.Core;

namespace GalraNo.Engine.Appointments
{
    [ServiceContract(Namespace = "http://www.services.example")]
    public interface IAppointmentsEngine : IService 
    {
        [OperationContract]
        IEnumerable<Appointment> Get(IEnumerable<Guid> resources, DateTime startDate, DateTime stopDate, bool showCancelled);

        [OperationContract]
        bool IsPatientRestricted(int privacyLevel, string includeInd, string excludeInd);
    }

    [InProcServiceBehavior]
    public class AppointmentsEngine : InProcServiceBase, IAppointmentsEngine
    {
        public const int ApptRoomMaxLength = 32;
        public const int ApptSubjectMaxLength = 40;
        public const int ApptStatusMaxLength = 32;

		public void Dispose()
		{
		}

        public IEnumerable<Appointment> Get(IEnumerable<Guid> resources, DateTime startDate, DateTime stopDate, bool showCancelled)
        {
            // The practice's PatientShare preference for the session's practice is passed to both
            // data queries.
            var patientShare = PreferenceCache.Groups.Practice.SingleOrDefault(p => p.PracticeId == Session.PracticeId).Preference<bool>(PracticePreferenceKey.PatientShare);

            List<Appointment> appointments;
            IEnumerable<StatusColor> statusColors = null;

            // The results are materialized with ToList inside this block because the service is
            // disposed before the loop below runs.
            using (InProcService<AppointmentsDataAccess, IAppointmentsDataAccess> service = new InProcService<AppointmentsDataAccess, IAppointmentsDataAccess>())
            {
                string startDateShort = ApptsDAConverter.ToShortDateString(startDate);
                string stopDateShort = ApptsDAConverter.ToShortDateString(stopDate);

                // Comparing the short-date strings treats two values on the same calendar day as a
                // single-day list even if their times differ, and that query then uses only
                // startDate.
                if (startDateShort == stopDateShort) // Single Day list
                {
                    appointments = service.Proxy.GetAppointments(resources, startDate, patientShare, showCancelled).ToList();
                }
                else // Date Range list
                {
                    appointments = service.Proxy.GetAppointmentsInRange(resources, startDate, stopDate, patientShare, showCancelled).ToList();
                }

                // Status colors are fetched only when there are appointments; otherwise
                // statusColors stays null and the color lookup below is skipped.
                if (appointments.Count > 0)
                {
                    statusColors = service.Proxy.GetStatusColors();
                }
            }

            // Select the display color for each appointment
            foreach (Appointment appt in appointments)
            {
                appt.Restricted = IsPatientRestricted(appt.PrivacyLevel, appt.IncludeInd, appt.ExcludeInd);

                if (appt.Status != null && statusColors != null)
                {
                    // Statuses match case-insensitively and the first match wins; with no match
                    // the appointment keeps its existing DisplayColorString.
                    var statusClr = statusColors.Where(sc => sc.Status.ToUpper() == appt.Status.ToUpper()).FirstOrDefault();
                    if (statusClr != null)
                    {
                        appt.DisplayColorString = statusClr.Color;
                    }
                }

                // ApptDateShort is read as year (chars 0-3), month (4-5) and day (6-7), and
                // BeginTime as hour (0-1) and minute (2-3), so "0930" gives 09:30:00; values of
                // any other length leave ApptDate unchanged.
                if (appt.ApptDateShort != null && appt.ApptDateShort.Trim().Length == 8 && appt.BeginTime != null && appt.BeginTime.Trim().Length == 4)
                {
                    appt.ApptDate = new DateTime(Int32.Parse(appt.ApptDateShort.Substring(0, 4)),
                                                 Int32.Parse(appt.ApptDateShort.Substring(4, 2)),
                                                 Int32.Parse(appt.ApptDateShort.Substring(6, 2)),
                                                 Int32.Parse(appt.BeginTime.Substring(0, 2)),
                                                 Int32.Parse(appt.BeginTime.Substring(2, 2)),
                                                 0);
                }
            }

            return appointments;
        }

        /// <summary>
        /// An appointment above the user's privacy level is always restricted. Otherwise Usual and
        /// ExcludeSensitive restrict it unless it is included ("Y") and not excluded, ExcludeAll
        /// restricts it only when excluded, and any other share type leaves it unrestricted.
        /// </summary>
        public bool IsPatientRestricted(int privacyLevel, string includeInd, string excludeInd)
        {
            if (privacyLevel > ListCache.Lists.Users.Where(u => u.UserId == Session.UserId).SingleOrDefault().PrivacyLevel)
            {
                return true;
            }

            var exclude = (excludeInd == "Y") ? true : false;

            PatientShareType patientShare = UserFilterHelper.GetPatientShareType(Session.EnterpriseId, Session.PracticeId, Session.UserId);

            switch (patientShare)
            {
                case PatientShareType.Usual:
                case PatientShareType.ExcludeSensitive:
                    return exclude || includeInd != "Y";

                case PatientShareType.ExcludeAll:
                    return exclude;
            }

            return false;
        }

    }
}
