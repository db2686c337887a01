/*
 * Answers appointment queries for the session's practice against the main database.
 * GetAppointments and GetAppointmentsInRange each build one SQL statement from the shared select
 * and join text in GetAppointmentsSelect. They add a parameterized resource IN list from
 * GetResourceInClause and their own WHERE filters, then map the rows to Appointment contracts. The
 * session's enterprise, practice and user ids feed both the filters and the patient-share join.
 * Status colors and user resources come from stored preferences rather than tables. A provider's
 * resource is read straight from the resources table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Contracts = GalraNo.Contract.Appointments;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;
using GalraNo.iFX.Data.Entity;
using System.ServiceModel;
using GalraNo.Data;
using GalraNo.Core;

namespace GalraNo.DataAccess.Appointments
{
    [InProcServiceBehavior()]
    public class AppointmentsDataAccess : InProcServiceBase, IAppointmentsDataAccess
    {
        /// <summary>
        /// Get the appointments of the provided resources on the provided date
        /// </summary>
        /// <returns>A list of the appointments</returns>
        public IEnumerable<Contracts.Appointment> GetAppointments(IEnumerable<Guid> resources, DateTime apptDate, bool EHRDetailOverride, bool showCancelled)
        {
            // A null or empty list returns an empty list before any connection opens; with no ids,
            // GetResourceInClause would emit an empty "IN ()".
            if (resources == null || resources.Count() == 0)
                return new List<Contracts.Appointment>();

            List<SmartParam> parameters = new List<SmartParam>();
            // Adds one @resource_idN parameter per id to the same list that the practice, date and
            // share parameters are appended to below.
            string resourceInClause = GetResourceInClause(resources, parameters);

            using (DatabaseClient db = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // When the user's share type is anything but None, extra filter columns and a join
                // are added, and the join references @enterprise_id and @user_id. Those two
                // parameters are added further down under the same flag, so the two must stay in
                // step.
                bool share = UserFilterHelper.GetPatientShareType(Session.EnterpriseId, Session.PracticeId, Session.UserId) != PatientShareType.None;
                string sql = GetAppointmentsSelect(EHRDetailOverride, share);
                sql += "WHERE (a.practice_id = @practice_id) AND (a.appt_type IS NULL OR a.appt_type <> 'D') ";
                if (!showCancelled)
                    sql += "AND (a.cancel_ind = 'N') ";

                // resourceInClause starts and ends with a space, so it joins "AND " here and the
                // following ORDER BY without any extra spacing.
                sql += "AND (a.appt_date = @appt_date) AND (a.person_id IS NOT NULL) AND (a.delete_ind = 'N') AND " + resourceInClause;
                sql += "ORDER BY a.begintime";

                if (share)
                {
                    parameters.Add(new SmartParam("@enterprise_id", Session.EnterpriseId));
                    parameters.Add(new SmartParam("@user_id", Session.UserId));
                }
                parameters.Add(new SmartParam("@practice_id", Session.PracticeId));
                // The date is sent as an eight-digit yyyyMMdd string, not as a DateTime value.
                parameters.Add(new SmartParam("@appt_date", ApptsDAConverter.ToShortDateString(apptDate)));

                using (SmartDataTable dt = new SmartDataTable(sql, db, parameters.ToArray()))
                {
                    // EntityHelper maps rows to Appointment contracts by the column names in the
                    // select, including the details and event aliases.
                    return new EntityHelper<Contracts.Appointment>(dt);
                }
            }
        }

        /// <summary>
        /// Get the appointments of the provided resources between the provided dates
        /// </summary>
        /// <returns>A list of the appointments</returns>
        public IEnumerable<Contracts.Appointment> GetAppointmentsInRange(IEnumerable<Guid> resources, DateTime startDate, DateTime endDate, bool EHRDetailOverride, bool showCancelled)
        {
            if (resources == null || resources.Count() == 0)
                return new List<Contracts.Appointment>();

            List<SmartParam> parameters = new List<SmartParam>();
            string resourceInClause = GetResourceInClause(resources, parameters);

            using (DatabaseClient db = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                bool share = UserFilterHelper.GetPatientShareType(Session.EnterpriseId, Session.PracticeId, Session.UserId) != PatientShareType.None;
                string sql = GetAppointmentsSelect(EHRDetailOverride, share);
                sql += "WHERE (a.practice_id = @practice_id) AND (a.appt_type IS NULL OR a.appt_type <> 'D') ";
                if (!showCancelled)
                    sql += "AND (a.cancel_ind = 'N') ";

                // Both bounds are inclusive. When startDate equals endDate this selects the same
                // rows as GetAppointments, though in a different order.
                sql += "AND (a.appt_date >= @start_date) AND (a.appt_date <= @end_date) AND (a.person_id IS NOT NULL) AND (a.delete_ind = 'N') AND " + resourceInClause;
                // Sorts the newest date first, and within a date by ascending begin time.
                sql += "ORDER BY a.appt_date DESC, a.begintime";

                if (share)
                {
                    parameters.Add(new SmartParam("@enterprise_id", Session.EnterpriseId));
                    parameters.Add(new SmartParam("@user_id", Session.UserId));
                }
                parameters.Add(new SmartParam("@practice_id", Session.PracticeId));
                parameters.Add(new SmartParam("@start_date", ApptsDAConverter.ToShortDateString(startDate)));
                parameters.Add(new SmartParam("@end_date", ApptsDAConverter.ToShortDateString(endDate)));

                using (SmartDataTable dt = new SmartDataTable(sql, db, parameters.ToArray()))
                {
                    return new EntityHelper<Contracts.Appointment>(dt);
                }
            }
        }

        /// <summary>
        /// Get the appointment status colors keyed by the upper case status
        /// </summary>
        public Dictionary<string, string> GetStatusColorMap()
        {
            Dictionary<string, string> colorMap = new Dictionary<string, string>();
            IEnumerable<Contracts.StatusColor> statusColors = GetStatusColors();
            foreach (Contracts.StatusColor statusColor in statusColors)
            {
                // Keys are upper-cased, so statuses that differ only in case collide.
                // Dictionary.Add then throws ArgumentException.
                colorMap.Add(statusColor.Status.ToUpper(), statusColor.Color);
            }
            return colorMap;
        }

        /// <summary>
        /// Get the appointment status colors from the practice preferences ("status|color" entries)
        /// </summary>
        public IEnumerable<Contracts.StatusColor> GetStatusColors()
        {
            List<Contracts.StatusColor> statusColors = new List<Contracts.StatusColor>();
            // Passes -1 as the last argument, where GetUserResources passes Session.UserId.
            IEnumerable<string> preferences = PreferenceHelper.GetUserPreferences<string>("ApptColorMap", Session.EnterpriseId, Session.PracticeId, -1);
            foreach (string preference in preferences)
            {
                if (string.IsNullOrEmpty(preference))
                    continue;

                string[] parts = preference.Split('|');
                // Needs at least two parts, both non-empty before trimming; further parts are
                // ignored. Example: "Arrived | Green|x" yields Status "Arrived" and Color "Green".
                if (parts.Length > 1 && !string.IsNullOrEmpty(parts[0]) && !string.IsNullOrEmpty(parts[1]))
                {
                    statusColors.Add(new Contracts.StatusColor
                    {
                        Status = parts[0].Trim(),
                        Color = parts[1].Trim()
                    });
                }
            }
            return statusColors;
        }

        /// <summary>
        /// Get the resource of the provided provider
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Guid> GetUserResourceForCurrentProvider(Guid providerId)
        {
            List<Guid> resources = new List<Guid>();
            string sql = "SELECT resource_id FROM resources WHERE phys_id = @providerId";
            using (DatabaseClient db = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                SmartDataTable dt = new SmartDataTable(sql, db, new SmartParam("@providerId", providerId));
                // Only the first row is used, so at most one id is returned even if several
                // resources share the provider.
                if (dt.Count > 0)
                    resources.Add(dt[0]["resource_id"].GetSysGuidSafe());
            }
            return resources;
        }

        /// <summary>
        /// Get the resources stored in the user's preferences
        /// </summary>
        public IEnumerable<Guid> GetUserResources()
        {
            IEnumerable<string> preferences = PreferenceHelper.GetUserPreferences<string>("ApptResources", Session.EnterpriseId, Session.PracticeId, Session.UserId);
            List<Guid> resources = new List<Guid>();
            foreach (string preference in preferences)
            {
                // Each preference is a space-separated list; tokens of one character or less are
                // dropped, and each remaining token is parsed by new Guid, which throws
                // FormatException on bad text.
                resources.AddRange(preference.Split(' ')
                    .Where(line => !string.IsNullOrEmpty(line) && line.Length > 1)
                    .Select(line => new Guid(line)));
            }
            return resources;
        }

        private string GetAppointmentsSelect(bool EHRDetailOverride, bool share)
        {
            string sql = "SELECT a.appt_id, e.event_id, a.appt_date, a.begintime, a.endtime, a.duration, a.cancel_ind, ";
            // With the override, details and event come from a.details and e.event. Otherwise the
            // aliases swap sources: e.event is returned as details and a.description as event.
            if (EHRDetailOverride)
                sql += "a.details, e.event, ";
            else
                sql += "e.event details, a.description event, ";

            sql += "a.workflow_room, a.workflow_status, p.last_name, p.first_name, p.middle_name, p.person_id, r.resource_id, a.rendering_provider_id, a.location_id, pt.privacy_level, r.description ";
            if (share)
                sql += ", x.incl_ind, x.excl_ind ";

            // Joining appointment_members gives one row per member resource. An appointment booked
            // on two of the requested resources therefore appears twice, once per resource_id.
            sql += "FROM appointments a WITH(NOLOCK) " +
                "INNER JOIN appointment_members am WITH(NOLOCK) ON (a.appt_id = am.appt_id) AND (a.appt_date = am.appt_date) AND (a.practice_id = am.practice_id) " +
                "INNER JOIN resources r WITH(NOLOCK) ON (am.resource_id = r.resource_id) AND (am.practice_id = r.practice_id) " +
                "INNER JOIN events e WITH(NOLOCK) ON (a.event_id = e.event_id) AND (a.practice_id = e.practice_id) " +
                "INNER JOIN person p WITH(NOLOCK) ON (a.person_id = p.person_id) " +
                "LEFT OUTER JOIN patient pt WITH(NOLOCK) ON (a.practice_id = pt.practice_id) AND (a.person_id = pt.person_id) ";
            if (share)
                sql += "LEFT OUTER JOIN user_person_filter x WITH(NOLOCK) ON (x.enterprise_id = @enterprise_id) AND (x.practice_id = a.practice_id) AND (x.person_id = a.person_id) AND (x.user_id = @user_id) ";

            return sql;
        }

        private string GetResourceInClause(IEnumerable<Guid> resources, List<SmartParam> parameters)
        {
            string inClause = string.Empty;
            int index = 0;
            foreach (Guid resource in resources)
            {
                string paramName = "@resource_id" + index;
                if (index == 0)
                    inClause = paramName;
                else
                    inClause += "," + paramName;
                parameters.Add(new SmartParam(paramName, resource));
                index++;
            }
            // Example: two ids produce " am.resource_id IN (@resource_id0,@resource_id1) " with
            // two matching parameters added.
            inClause = " am.resource_id IN (" + inClause + ") ";
            return inClause;
        }
    }
}
