/*
 * Reads one person row by id from the main database, maps it to a Person, and replaces its
 * ethnicity, language, race and religion text with descriptions from the cached master lists. The
 * contract exposes a single Get operation, which the in-process service class implements. A call
 * builds a parameterized SELECT, runs it through a database client and data table, then returns
 * null when no row comes back. Otherwise it resolves each lookup id against the cache.
 */
using GalraNo.Contract.Persons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using GalraNo.Core;
using GalraNo.Core.Logging;
using GalraNo.Data;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using GalraNo.iFX.Data.Entity;
using GalraNo.iFX.Server.Core;
namespace GalraNo.DataAccess.Persons
{
    [ServiceContract(Namespace = "http://www.contracts.example")]
    public interface IPersonGet
    {
        [OperationContract]
        Person Get(Guid personId);
    }

    [InProcServiceBehavior]
    public class PersonDataAccess : InProcServiceBase, IPersonGet
    {

        /// <summary>
        /// TransactionScopeRequired is false, so this read does not run inside a transaction scope.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public Person Get(Guid personId)
        {
            // The managed thread id is included so that log lines from concurrent calls can be
            // told apart.
            Logger.Trace("Thread " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + " Person DB Start");
            Person person = null;
            var p = new List<SmartParam>();
            var sqlString = new StringBuilder();

            // Each fragment ends with ", " except the last column, and the FROM fragment starts
            // with a space, so adding or removing columns must keep those separators intact.
            sqlString.Append("SELECT enterprise_id, practice_id, person_id, site_id, person_nbr, other_id_number, last_name, first_name, middle_name, ");
            sqlString.Append("suffix, prefix, degree, prior_last_name, address_line_1, address_line_2, city, state, zip, country, county, country_id, county_id, ");
            sqlString.Append("home_phone, sec_address_line_1, sec_address_line_2, sec_city, sec_state, sec_zip, sec_country_id, sec_county_id, sec_country, ");
            sqlString.Append("sec_county, sec_home_phone, day_phone, day_phone_ext, alt_phone, alt_phone_desc, alt_phone_ext, date_of_birth, sex, ssn, ");
            sqlString.Append("marital_status, expired_ind, expired_date, smoker_ind, veteran_ind, race_id, language_id, religion_id, church_id, race, language, ");
            sqlString.Append("religion, church, student_status, primarycare_prov_id, primarycare_prov_name, image_id, external_id, email_address, ");
            sqlString.Append("int_home_phone, int_work_phone, int_zip, created_by, create_timestamp, modified_by, modify_timestamp, row_timestamp, nickname, ");
            sqlString.Append("uds_homeless_status_id, uds_migrant_worker_status_id, uds_language_barrier_id, uds_primary_med_coverage_id, note, contact_seq, ");
            sqlString.Append("home_phone_comment, day_phone_comment, alt_phone_comment, sec_home_phone_comment, email_address_comment, contact_pref_id, ");
            sqlString.Append("contact_pref_desc, contact_alert_ind, uds_pub_hsng_pri_care_id, uds_school_hlth_ctr_id, self_pay_ind, uds_race_id, uds_ethnicity_id, ");
            sqlString.Append("uds_tribal_affiliation_id, uds_blood_quantum_id, uds_veteran_status, uds_consent_to_treat_ind, community_code_old, create_timestamp_tz, ");
            sqlString.Append("modify_timestamp_tz, mothers_maiden_name, uds_ihs_elig_status_id, uds_tribal_class_id, uds_decendancy_id, uds_consent_to_treat_date, ");
            sqlString.Append("community_code_id, ethnicity, ethnicity_id");
            sqlString.Append(" FROM person WHERE person_id = @personId");
            // The id is bound as a parameter instead of being spliced into the SQL text.
            p.Add(new SmartParam("@personId", personId, System.Data.ParameterDirection.Input));
            // Both the client and the table are disposed when the block exits, so mapping to
            // Person has to finish inside it.
            using (var dbClient = new DatabaseClient(Core.InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var dt = new SmartDataTable(sqlString.ToString(), dbClient, p.ToArray()))
            {
                // DefaultIfEmpty turns an empty result into a single null, so First yields null
                // rather than throwing. If several rows match, only the first is kept.
                person = (new EntityHelper<Person>(dt)).DefaultIfEmpty().First();
            }

            // The lookups below dereference person, so a missing row returns early.
            if (person == null) return null;

            // Each lookup matches on both id and list type, which overwrites the value mapped from
            // the column. SingleOrDefault gives null when nothing matches and throws if two cached
            // items share that id and type.
            person.Ethnicity = ListCache.Lists.MasterLists.Where(item => item.MasterListItemId == person.EthnicityId && item.MasterListType == MasterLists.mstr_list_types.ethnicity_type.ToString()).Select(item => item.MasterListsItemDescription).SingleOrDefault();
            person.Language = ListCache.Lists.MasterLists.Where(item => item.MasterListItemId == person.LanguageId && item.MasterListType == MasterLists.mstr_list_types.language.ToString()).Select(item => item.MasterListsItemDescription).SingleOrDefault();
            person.Race = ListCache.Lists.MasterLists.Where(item => item.MasterListItemId == person.RaceId && item.MasterListType == MasterLists.mstr_list_types.race.ToString()).Select(item => item.MasterListsItemDescription).SingleOrDefault();
            person.Religion = ListCache.Lists.MasterLists.Where(item => item.MasterListItemId == person.ReligionId && item.MasterListType == MasterLists.mstr_list_types.religion.ToString()).Select(item => item.MasterListsItemDescription).SingleOrDefault();

            // The returned person carries the database columns plus the four cache-derived
            // descriptions.
            return person;
        }
    }
}
