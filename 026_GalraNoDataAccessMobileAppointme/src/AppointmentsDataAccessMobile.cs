/*
 * Serves mobile appointment lookups in process, taking enterprise, practice and user from Session.
 * GetProviderAppointments builds a parameterized SQL query over the appointment, person, patient
 * and provider tables for one day and maps the rows to ProviderAppointment entities.
 * GetUserProviders reads the user's saved provider IDs from preferences.
 * ConvertProviderAppointment maps a ProviderAppointment onto the general Appointment contract. The
 * methods share no state, and a caller can pass GetUserProviders output as the providers argument.
 */
namespace GalraNo.DataAccess.Mobile.Appointments
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using GalraNo.Core;
    using GalraNo.iFX.Cache;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Data;
    using GalraNo.iFX.Data.Entity;
    using GalraNo.iFX.Server;
    using GalraNo.iFX.Server.Core;
    using GalraNo.Data;
    using GalraNo.Contract.Appointments;
    using GalraNo.Contract.Mobile.Appointments;

    [InProcServiceBehavior()]
    public class AppointmentsDataAccessMobile : InProcServiceBase, IAppointmentsDataAccessMobile
    {
        #region APPOINTMENT

        #region GetProviderAppointments
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<ProviderAppointment> GetProviderAppointments(IEnumerable<Guid> providers, Guid providerId, DateTime apptDate, bool showCancelled, bool onlyForCurrentProvider)
        {
            // A null provider list returns an empty result before any database work, even when
            // onlyForCurrentProvider would not have used the list.
            if (providers == null)
            {
                return new List<ProviderAppointment>();
            }

            var strProviders = "";
            var providerParams = new List<SmartParam>();

            var idx = 0;
            if (!onlyForCurrentProvider)
            {
                // Each provider gets its own numbered placeholder so the IDs travel as parameters,
                // not as SQL text; for three providers strProviders becomes
                // "@provider_0,@provider_1,@provider_2" and providerParams holds the three
                // matching values.
                foreach (var prov in providers)
                {
                    var paramName = "@provider_" + idx;
                    if (idx == 0)
                    {
                        strProviders = paramName;
                    }
                    else
                    {
                        strProviders = strProviders + "," + paramName;
                    }
                    providerParams.Add(new SmartParam(paramName, prov));

                    idx++;
                }

                strProviders = "a.provider_id IN (" + strProviders + ") ";
            }

            // An empty list falls back to the single providerId. This also replaces the "IN ()"
            // clause that the loop leaves behind when providers has no items.
            var useCurrentProvider = onlyForCurrentProvider || providers.Count() == 0;
            if (useCurrentProvider)
            {
                // With no usable provider list and no current provider there is nothing to filter
                // on, so an empty result is returned.
                if (providerId == Guid.Empty)
                {
                    return new List<ProviderAppointment>();
                }
                strProviders = "a.provider_id = @provider_id ";
            }

            // The window runs from midnight to 23:59:59 of apptDate's day, so the time part of
            // apptDate is ignored.
            var startDate = apptDate.Date;
            var stopDate = apptDate.Date.Add(new TimeSpan(23, 59, 59));
    
            using (var dbclient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                const string sql = "SELECT a.pat_apt_hist_id, a.appointment_date, a.date_cancelled, a.reason, a.appt_subject, a.room, a.status, p.last_name person_last_name, p.first_name person_first_name, p.middle_name person_middle_name, p.person_id, pt.privacy_level, pv.description as provider_description ";
                // A nonzero share type turns on the user_person_filter join and its
                // incl_ind/excl_ind columns. The same flag later adds @user_id, so the SQL and the
                // parameter list must change together.
                var bSharedPatients = UserFilterHelper.GetPatientShareType(Session.EnterpriseId, Session.PracticeId, Session.UserId) != 0;
                var sql2 = "";
                if (bSharedPatients)
                {
                    sql2 = sql + ", x.incl_ind, x.excl_ind ";
                }
                else
                {
                    sql2 = sql;
                }
                sql2 += "FROM provider_mstr pv WITH(NOLOCK), ((pat_apt_hist a WITH(NOLOCK) INNER JOIN person p WITH(NOLOCK) ON (a.person_id = p.person_id)) ";
                sql2 += "LEFT OUTER JOIN patient pt WITH(NOLOCK) ON (pt.enterprise_id = a.enterprise_id) AND (pt.practice_id = a.practice_id) AND (pt.person_id = a.person_id) ";
                if (bSharedPatients)
                {
                    sql2 += "LEFT OUTER JOIN user_person_filter x WITH(NOLOCK) ON (x.enterprise_id = a.enterprise_id) AND (x.practice_id = a.practice_id) AND (x.person_id = a.person_id) AND (x.user_id = @user_id) ";
                }
                sql2 += ") ";
                sql2 += "WHERE (a.enterprise_id = @enterprise_id) AND (a.practice_id = @practice_id) AND (a.provider_id = pv.provider_id) ";

                // Even when cancellations are hidden, rows whose cancellation date falls inside
                // the same day window are still kept.
                if (!showCancelled)
                {
                    sql2 += "AND (a.date_cancelled IS NULL OR a.date_cancelled BETWEEN @cancel_date_start AND @cancel_date_stop) ";
                }

                sql2 += "AND (a.appointment_date BETWEEN @start_date AND @stop_date) ";

                // strProviders comes last in the WHERE clause and ends with a space, which the
                // ORDER BY text depends on.
                sql2 = sql2 + "AND (a.delete_ind = 'N') AND " + strProviders;

                sql2 += "ORDER BY a.appointment_date";

                //start createing the smart param list
                var listParams = new List<SmartParam>();
                if (bSharedPatients)
                {
                    listParams.Add(new SmartParam("@user_id", Session.UserId));
                }
                listParams.Add(new SmartParam("@enterprise_id", Session.EnterpriseId));
                listParams.Add(new SmartParam("@practice_id", Session.PracticeId));
                listParams.Add(new SmartParam("@start_date", startDate));
                listParams.Add(new SmartParam("@stop_date", stopDate));

                // Only one of the two provider parameter sets is supplied, matching whichever
                // clause strProviders holds.
                if (useCurrentProvider)
                {
                    listParams.Add(new SmartParam("@provider_id", providerId));
                }
                else
                {
                    listParams.AddRange(providerParams);
                }

                if (!showCancelled)
                {
                    listParams.Add(new SmartParam("@cancel_date_start", startDate));
                    listParams.Add(new SmartParam("@cancel_date_stop", stopDate));
                }

                using (var dt = new SmartDataTable(sql2, dbclient, listParams.ToArray()))
                {
                    return new EntityHelper<ProviderAppointment>(dt);
                }
            }
        }
        #endregion
        #region GetUserProviders
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Guid> GetUserProviders()
        {
            // Each stored preference string may hold several provider IDs separated by spaces.
            var providerIds = PreferenceHelper.GetUserPreferences<string>("ApptProviders", Session.EnterpriseId, Session.PracticeId, Session.UserId);

            List<Guid> providers = new List<Guid>();
            foreach (string providerId in providerIds)
            {
                // Empty and one-character tokens are dropped. Any other token must parse as a
                // Guid, or the constructor throws FormatException. Two GUIDs joined by a space
                // yield two entries, in order.
                providers.AddRange(providerId.Split(' ')
                    .Where(line => !string.IsNullOrEmpty(line) && line.Length > 1)
                    .Select(line => new Guid(line)));
            }
            return providers;
        }
        #endregion
        
        #region ConvertProviderAppointment
        [OperationBehavior(TransactionScopeRequired = false)]
        public Contract.Appointments.Appointment ConvertProviderAppointment(ProviderAppointment appt)
        {
            // Fields the mobile entity lacks get fixed values, such as Duration 0 and an empty
            // color string. Cancelled is true whenever DateCancelled differs from
            // DateTime.MinValue, so a MinValue date counts as not cancelled.
            return new Contract.Appointments.Appointment
            {
                UniqueId = appt.UniqueId,
                PersonId = appt.PersonId,
                ApptDate = appt.ApptDate,
                Duration = 0,
                PersonLastName = appt.PersonLastName,
                PersonFirstName = appt.PersonFirstName,
                PersonMiddleName = appt.PersonMiddleName,
                Reason = appt.Reason,
                Subject = appt.Subject,
                Room = appt.Room,
                Status = appt.Status,
                DisplayColorString = string.Empty,
                PrivacyLevel = appt.PrivacyLevel,
                IncludeInd = appt.IncludeInd,
                ExcludeInd = appt.ExcludeInd,
                Cancelled = appt.DateCancelled != DateTime.MinValue,
                Restricted = false,           //we don't need to know about the restricted for mobile implementation
                ResourceDescription = appt.ProviderDescription
            };
            
        }
        #endregion

        #endregion
    }
}
