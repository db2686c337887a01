/*
 * Builds and runs one parameterized person search. Find turns each filled-in criterion and access
 * rule into a SQL condition with a matching parameter, joins the conditions with AND, and reads
 * the rows into PersonRow objects. The session's practice and user scope both outer joins. The
 * patient row supplies the privacy level and the patient-only check, and the user person filter
 * supplies the sharing flags. The rules arrive as AccessRules, such as those PersonRules.Get
 * builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.PersonLookup
{
    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IPersonLookup
    {
        [OperationContract]
        IEnumerable<PersonRow> Find(FilterCriteria criteria, AccessRules rules);
    }

    /// <summary>
    /// Searches the person table: names from their start, birth date, home phone and SSN exactly;
    /// the practice's patient row gives the privacy level, the user's person filter the sharing.
    /// </summary>
    [InProcServiceBehavior]
    public class PersonLookup : InProcServiceBase, IPersonLookup
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<PersonRow> Find(FilterCriteria criteria, AccessRules rules)
        {
            // Conditions and parameters grow in step. @practice_id and @user_id are always present
            // because the join text uses them even when no condition does.
            var conditions = new List<string>();
            var parameters = new List<SmartParam>
            {
                new SmartParam("@practice_id", Session.PracticeId),
                new SmartParam("@user_id", Session.UserId)
            };
            // The add helper keeps each condition next to its parameter. Values go in as
            // parameters; only the fixed condition text is joined into the SQL.
            Action<string, string, object> add = (condition, name, value) =>
            {
                conditions.Add(condition);
                parameters.Add(new SmartParam(name, value));
            };
            if (!string.IsNullOrEmpty(criteria.LastName))
            {
                // Prefix match: "Smi" becomes "Smi%" and finds "Smith". A null or empty value adds
                // no condition, and the first and middle names follow the same rule.
                add("p.last_name LIKE @last_name", "@last_name", criteria.LastName + "%");
            }

            if (!string.IsNullOrEmpty(criteria.FirstName))
            {
                add("p.first_name LIKE @first_name", "@first_name", criteria.FirstName + "%");
            }

            if (!string.IsNullOrEmpty(criteria.MiddleName))
            {
                add("p.middle_name LIKE @middle_name", "@middle_name", criteria.MiddleName + "%");
            }

            // default(DateTime) has 0 ticks, so an unset birth date adds no condition. Date drops
            // the time: 1980-05-02 14:30 is compared as 1980-05-02 00:00.
            if (criteria.DateOfBirth.Ticks > 0)
            {
                add("p.date_of_birth = @date_of_birth", "@date_of_birth", criteria.DateOfBirth.Date);
            }

            if (!string.IsNullOrEmpty(criteria.HomePhone))
            {
                add("p.home_phone = @home_phone", "@home_phone", criteria.HomePhone);
            }

            if (!string.IsNullOrEmpty(criteria.SSN))
            {
                add("p.ssn = @ssn", "@ssn", criteria.SSN);
            }

            if (criteria.ReturnPatientsOnly)
            {
                // The patient join is an outer join, so pt.person_id is null for persons with no
                // patient row in this practice. This condition keeps only those that have one.
                conditions.Add("pt.person_id IS NOT NULL");
            }

            if (rules.MaxPrivacyLevel.HasValue)
            {
                // ISNULL counts a missing patient row or privacy level as 0. With MaxPrivacyLevel
                // 2, levels 0 to 2 pass and level 3 is left out. A null MaxPrivacyLevel adds no
                // condition.
                add("ISNULL(pt.privacy_level, 0) <= @privacy_level", "@privacy_level", rules.MaxPrivacyLevel.Value);
            }

            if (rules.SharedOnly)
            {
                // A person needs a filter row for this user and practice with incl_ind 'Y', and a
                // missing excl_ind counts as 'N'. Persons with no filter row have a null incl_ind
                // and drop out.
                conditions.Add("x.incl_ind = 'Y' AND ISNULL(x.excl_ind, 'N') <> 'Y'");
            }

            // With no conditions, DefaultIfEmpty supplies "1 = 1", so the WHERE clause stays valid
            // and every person comes back, sorted by last name, then first name.
            string sql = "SELECT p.person_id, p.last_name, p.first_name, p.middle_name, p.date_of_birth, p.home_phone " +
                "FROM person p LEFT OUTER JOIN patient pt ON (pt.person_id = p.person_id) AND (pt.practice_id = @practice_id) " +
                "LEFT OUTER JOIN user_person_filter x ON (x.person_id = p.person_id) AND (x.practice_id = @practice_id) AND (x.user_id = @user_id) " +
                "WHERE " + string.Join(" AND ", conditions.DefaultIfEmpty("1 = 1")) + " ORDER BY p.last_name, p.first_name";
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var sdt = new SmartDataTable(sql, dbClient, parameters.ToArray()))
            {
                // The list is built inside both using blocks, so the rows are read before sdt and
                // dbClient are disposed.
                return new EntityHelper<PersonRow>(sdt).ToList();
            }
        }
    }
}
