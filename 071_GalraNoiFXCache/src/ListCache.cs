/*
 * Reads reference tables of the main database into typed lists and keeps each list for the rest of
 * the process. Every property of the nested Lists class passes its SELECT text and a row-to-object
 * mapping to Load, which uses that text as the key of a shared concurrent dictionary. The first
 * call for a key opens a DatabaseClient with the process instance and the main database settings,
 * fills a SmartDataTable, maps each SmartRow and stores the resulting array. Later calls return
 * that stored array without touching the database, and no entry is ever removed or refreshed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;

namespace GalraNo.iFX.Cache
{
    /// <summary>
    /// The reference lists of the main database, each read from its table on first use and kept
    /// for the life of the process.
    /// </summary>
    public static class ListCache
    {
        /// <summary>
        /// Keyed by the exact SQL text, each value being the T[] built for that text. Because Load
        /// casts with the caller's T, one SQL string must always be read with the same element
        /// type.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> Loaded = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Runs each distinct query once. GetOrAdd may run the factory on more than one thread at
        /// once for a new key, so two first callers can each open a client and query, but only one
        /// array is kept and both get it. If the query or the mapping throws, nothing is stored and
        /// the next call tries again.
        /// </summary>
        internal static IEnumerable<T> Load<T>(string sql, Func<SmartRow, T> read)
        {
            return (IEnumerable<T>)Loaded.GetOrAdd(sql, s =>
            {
                // The client and the table live only for this factory call, and both are disposed
                // before the array is stored.
                using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
                using (var sdt = new SmartDataTable(s, dbClient))
                {
                    // ToArray reads every row now; a lazy Select would be enumerated only after
                    // the using blocks had disposed the table and the client. Every later caller
                    // receives this same array instance.
                    return sdt.Select(read).ToArray();
                }
            });
        }

        /// <summary>
        /// Turns a flag column into a bool. Only the exact string "Y" gives true, so "y", "N", an
        /// empty value or anything else gives false.
        /// </summary>
        private static bool IsYes(SmartValue value)
        {
            return value.GetString() == "Y";
        }

        /// <summary>
        /// Each property maps columns by the names in its own SELECT list, through SmartRow's name
        /// indexer, which looks each name up with the table's Ordinal, so every name in a mapping
        /// must appear in its query. Changing a property's SQL text, even its spacing, creates a
        /// new cache entry and a new database read.
        /// </summary>
        public static class Lists
        {
            public static IEnumerable<MasterLists> MasterLists
            {
                get { return Load("SELECT mstr_list_item_id, mstr_list_type, mstr_list_item_desc FROM mstr_lists", r => new MasterLists { MasterListItemId = r["mstr_list_item_id"].GetSysGuid(), MasterListType = r["mstr_list_type"].GetString(), MasterListsItemDescription = r["mstr_list_item_desc"].GetString() }); }
            }

            public static IEnumerable<User> Users
            {
                // delete_ind is kept as a char here, as it is in Enterprises, Practices,
                // DiagnosisCodes and ICD9Codes. Locations, Providers, ProviderPractices, Resources
                // and ErxProviders turn it into a bool through IsYes, and Pharmacies keep it as a
                // string.
                get { return Load("SELECT user_id, first_name, last_name, mi, privacy_level, delete_ind FROM user_mstr", r => new User { UserId = r["user_id"].GetInt32Safe(), FirstName = r["first_name"].GetString(), LastName = r["last_name"].GetString(), MiddleInitial = r["mi"].GetString(), PrivacyLevel = r["privacy_level"].GetInt32Safe(), DeleteIndicator = r["delete_ind"].GetChar() }); }
            }

            public static IEnumerable<SecurityGroup> SecurityGroups
            {
                get { return Load("SELECT group_id, enterprise_id, practice_id FROM security_groups", r => new SecurityGroup { GroupId = r["group_id"].GetInt32Safe(), EnterpriseId = r["enterprise_id"].GetString(), PracticeId = r["practice_id"].GetString() }); }
            }

            public static IEnumerable<UserGroupXref> UserGroupXrefs
            {
                get { return Load("SELECT user_id, group_id FROM user_group_xref", r => new UserGroupXref { UserId = r["user_id"].GetInt32Safe(), GroupId = r["group_id"].GetInt32Safe() }); }
            }

            public static IEnumerable<GroupPerm> GroupPerms
            {
                // info is kept as the raw string beside its seq_no, and nothing here decodes it.
                // The query has no ORDER BY, so rows come in whatever order the database returns
                // them.
                get { return Load("SELECT group_id, seq_no, info FROM security_group_perms", r => new GroupPerm { GroupId = r["group_id"].GetInt32Safe(), SeqNo = r["seq_no"].GetInt32Safe(), Info = r["info"].GetString() }); }
            }

            public static IEnumerable<Enterprise> Enterprises
            {
                get { return Load("SELECT enterprise_id, enterprise_name, delete_ind FROM enterprise", r => new Enterprise { EnterpriseId = r["enterprise_id"].GetString(), EnterpriseName = r["enterprise_name"].GetString(), DeleteIndicator = r["delete_ind"].GetChar() }); }
            }

            public static IEnumerable<Practice> Practices
            {
                get { return Load("SELECT practice_id, enterprise_id, practice_name, delete_ind, address_line_1, address_line_2, city, state, zip, phone, fax FROM practice", r => new Practice { PracticeId = r["practice_id"].GetString(), EnterpriseId = r["enterprise_id"].GetString(), PracticeName = r["practice_name"].GetString(), DeleteIndicator = r["delete_ind"].GetChar(), AddressLine1 = r["address_line_1"].GetString(), AddressLine2 = r["address_line_2"].GetString(), City = r["city"].GetString(), State = r["state"].GetString(), ZipCode = r["zip"].GetString(), PhoneNumber = r["phone"].GetString(), FaxNumber = r["fax"].GetString() }); }
            }

            public static IEnumerable<Location> Locations
            {
                // Location ids are read with GetSysGuid while practice and enterprise ids are read
                // with GetString, and the xref lists below carry the same mix of types.
                get { return Load("SELECT location_id, location_name, delete_ind, address_line_1, address_line_2, city, state, zip, phone, fax FROM location_mstr", r => new Location { LocationId = r["location_id"].GetSysGuid(), LocationName = r["location_name"].GetString(), DeleteIndicator = IsYes(r["delete_ind"]), AddressLine1 = r["address_line_1"].GetString(), AddressLine2 = r["address_line_2"].GetString(), City = r["city"].GetString(), State = r["state"].GetString(), ZipCode = r["zip"].GetString(), PhoneNumber = r["phone"].GetString(), FaxNumber = r["fax"].GetString() }); }
            }

            public static IEnumerable<Provider> Providers
            {
                get { return Load("SELECT provider_id, first_name, last_name, middle_name, degree, description, delete_ind, national_provider_id, address_line_1, city, state, zip FROM provider_mstr", r => new Provider { ProviderId = r["provider_id"].GetSysGuid(), FirstName = r["first_name"].GetString(), LastName = r["last_name"].GetString(), MiddleName = r["middle_name"].GetString(), Degree = r["degree"].GetString(), Description = r["description"].GetString(), DeleteInd = IsYes(r["delete_ind"]), NationalProviderId = r["national_provider_id"].GetString(), AddressLine1 = r["address_line_1"].GetString(), City = r["city"].GetString(), State = r["state"].GetString(), ZipCode = r["zip"].GetString() }); }
            }

            public static IEnumerable<ProviderPractice> ProviderPractices
            {
                // Both attending_ind and delete_ind go through IsYes, so a lowercase or empty flag
                // reads as false.
                get { return Load("SELECT provider_id, enterprise_id, practice_id, attending_ind, delete_ind, dea_nbr FROM provider_practice_mstr", r => new ProviderPractice { ProviderId = r["provider_id"].GetSysGuid(), EnterpriseId = r["enterprise_id"].GetString(), PracticeId = r["practice_id"].GetString(), AttendingIndicator = IsYes(r["attending_ind"]), DeleteIndicator = IsYes(r["delete_ind"]), DeaNumber = r["dea_nbr"].GetString() }); }
            }

            public static IEnumerable<ProviderLocationXref> ProviderLocationXrefs
            {
                get { return Load("SELECT provider_id, location_id FROM provider_location_xref", r => new ProviderLocationXref { ProviderId = r["provider_id"].GetSysGuid(), LocationId = r["location_id"].GetSysGuid() }); }
            }

            public static IEnumerable<PracticeLocationXref> PracticeLocationXrefs
            {
                get { return Load("SELECT practice_id, location_id FROM practice_location_xref", r => new PracticeLocationXref { PracticeId = r["practice_id"].GetString(), LocationId = r["location_id"].GetSysGuid() }); }
            }

            public static IEnumerable<TimezoneXref> TimezoneXrefs
            {
                // With no ORDER BY, the list keeps the order the database returned on the first
                // read for the whole life of the process.
                get { return Load("SELECT zone_name, windows_zone_name FROM timezone_xref", r => new TimezoneXref { ZoneName = r["zone_name"].GetString(), WindowsZoneName = r["windows_zone_name"].GetString() }); }
            }

            public static IEnumerable<TimeZoneLocation> TimeZoneLocations
            {
                get { return Load("SELECT zone_name, country_code FROM timezone_locations", r => new TimeZoneLocation { ZoneName = r["zone_name"].GetString(), CountryCode = r["country_code"].GetString() }); }
            }

            public static IEnumerable<DiagnosisCode> DiagnosisCodes
            {
                get { return Load("SELECT code_lib_id, diagnosis_code_id, icd9cm_code_id, description, user_description, delete_ind FROM diagnosis_code_mstr", r => new DiagnosisCode { CodeLibraryId = r["code_lib_id"].GetSysGuid(), CodeId = r["diagnosis_code_id"].GetString(), ICD9CodeId = r["icd9cm_code_id"].GetString(), Description = r["description"].GetString(), UserDescription = r["user_description"].GetString(), DeleteIndicator = r["delete_ind"].GetChar() }); }
            }

            public static IEnumerable<ICD9Code> ICD9Codes
            {
                get { return Load("SELECT icd9cm_code_id, risk_adjust_code_ind, delete_ind FROM icd9cm_code_mstr", r => new ICD9Code { ICD9CodeId = r["icd9cm_code_id"].GetString(), RiskAdjustCodeIndicator = r["risk_adjust_code_ind"].GetString(), DeleteIndicator = r["delete_ind"].GetChar() }); }
            }

            public static IEnumerable<Resource> Resources
            {
                // phys_id is read with GetSysGuidSafe, unlike resource_id, and three indicator
                // columns go through IsYes.
                get { return Load("SELECT resource_id, practice_id, description, resource_type, details, phys_id, user_id, daily_template_ind, avail_holiday_ind, interval, delete_ind FROM resources", r => new Resource { ResourceId = r["resource_id"].GetSysGuid(), PracticeId = r["practice_id"].GetString(), Description = r["description"].GetString(), ResourceType = r["resource_type"].GetString(), Details = r["details"].GetString(), ProviderId = r["phys_id"].GetSysGuidSafe(), UserId = r["user_id"].GetInt32Safe(), DailyTemplateInd = IsYes(r["daily_template_ind"]), AvailHolidayInd = IsYes(r["avail_holiday_ind"]), Interval = r["interval"].GetInt32Safe(), DeleteInd = IsYes(r["delete_ind"]) }); }
            }

            public static IEnumerable<CountryCode> CountryCodes
            {
                get { return Load("SELECT code, display_name FROM country_codes", r => new CountryCode { Code = r["code"].GetString(), DisplayName = r["display_name"].GetString() }); }
            }

            /// <summary>
            /// The ingredients of each ingredient list (HICL), from the drug knowledge base.
            /// </summary>
            public static IEnumerable<IngredientToListEntry> IngredientToListEntries
            {
                get { return Load("SELECT hicl_seqno, hic_seqn FROM hiclseqnohic", r => new IngredientToListEntry { ListSequenceNumber = r["hicl_seqno"].GetInt32Safe(), IngredientCodeSequenceNumber = r["hic_seqn"].GetInt32Safe() }); }
            }

            /// <summary>
            /// The ingredient codes (HIC) with the root code of their hierarchy.
            /// </summary>
            public static IEnumerable<IngredientCode> IngredientCodes
            {
                get { return Load("SELECT hic_seqn, hic_root FROM hictbl", r => new IngredientCode { SequenceNumber = r["hic_seqn"].GetInt32Safe(), IngredientCodeRoot = r["hic_root"].GetInt32Safe() }); }
            }

            public static IEnumerable<Pharmacy> Pharmacies
            {
                // The four enroll and unenroll dates are read with GetDateTime. mail_order_ind and
                // delete_ind stay strings, so callers compare them against the stored text rather
                // than a bool.
                get { return Load("SELECT pharmacy_id, name, address_line_1, address_line_2, city, state, zip, phone, alt_phone, alt_phone_desc, fax, ncpdp_id, chief_pharm_name, surescripts_enroll_date, surescripts_unenroll_date, rxhub_enroll_date, rxhub_unenroll_date, mail_order_ind, delete_ind FROM pharmacy_mstr", r => new Pharmacy { PharmacyId = r["pharmacy_id"].GetSysGuid(), Name = r["name"].GetString(), AddressLine1 = r["address_line_1"].GetString(), AddressLine2 = r["address_line_2"].GetString(), City = r["city"].GetString(), State = r["state"].GetString(), Zip = r["zip"].GetString(), Phone = r["phone"].GetString(), AlternatePhone = r["alt_phone"].GetString(), AltPhoneDesc = r["alt_phone_desc"].GetString(), Fax = r["fax"].GetString(), NcpdpId = r["ncpdp_id"].GetString(), ChiefPharmName = r["chief_pharm_name"].GetString(), SurescriptsEnrollDate = r["surescripts_enroll_date"].GetDateTime(), SurescriptsUnenrollDate = r["surescripts_unenroll_date"].GetDateTime(), RxhubEnrollDate = r["rxhub_enroll_date"].GetDateTime(), RxhubUnenrollDate = r["rxhub_unenroll_date"].GetDateTime(), MailOrderInd = r["mail_order_ind"].GetString(), DeleteInd = r["delete_ind"].GetString() }); }
            }

            /// <summary>
            /// The providers enrolled for e-prescribing, one row a provider and practice.
            /// </summary>
            public static IEnumerable<ErxProvider> ErxProviders
            {
                // supervising_provider_id uses GetSysGuidSafe and service_level uses GetInt32Safe;
                // only require_supervisor_ind goes through IsYes.
                get { return Load("SELECT provider_id, practice_id, spi_nbr, phone, fax, enroll_date, unenroll_date, service_level, require_supervisor_ind, supervising_provider_id FROM erx_provider_mstr", r => new ErxProvider { ProviderId = r["provider_id"].GetSysGuid(), PracticeId = r["practice_id"].GetString(), SpiNbr = r["spi_nbr"].GetString(), Phone = r["phone"].GetString(), Fax = r["fax"].GetString(), EnrollDate = r["enroll_date"].GetDateTime(), UnenrollDate = r["unenroll_date"].GetDateTime(), SureScriptsServiceLevel = r["service_level"].GetInt32Safe(), RequireSupervisorInd = IsYes(r["require_supervisor_ind"]), SupervisingProviderId = r["supervising_provider_id"].GetSysGuidSafe() }); }
            }

            public static IEnumerable<LocalSiteInfo> LocalSites
            {
                // Only site_id is read. An empty table gives an empty array that is cached like
                // any other, so rows added later are never seen.
                get { return Load("SELECT site_id FROM local_site_info", r => new LocalSiteInfo { SiteId = r["site_id"].GetString() }); }
            }

            public static IEnumerable<ConfigurationOption> ConfigOptions
            {
                // Options are not filtered by app, key or instance here. Every row is loaded and
                // kept, so a changed option_value is seen only after the process restarts.
                get { return Load("SELECT app_name, key_name, instance_name, option_value FROM configuration_options", r => new ConfigurationOption { AppName = r["app_name"].GetString(), KeyName = r["key_name"].GetString(), InstanceName = r["instance_name"].GetString(), OptionValue = r["option_value"].GetString() }); }
            }
        }
    }
}
