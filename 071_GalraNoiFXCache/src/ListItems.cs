/*
 * Plain data records with no behaviour of their own, one class per kind of row: users, security
 * groups and their permission strings, enterprises, practices, locations, providers, codes,
 * resources, master-list items, ingredients, pharmacies, e-prescribing enrollments, site and
 * configuration values. They link only through properties of the same name and type, such as
 * UserId, GroupId, PracticeId, EnterpriseId, ProviderId and LocationId, and the cross-reference
 * classes pair two such ids. Ids differ in type by entity (int for users and groups, string for
 * enterprises and practices, Guid for locations, providers, resources and pharmacies), and delete
 * indicators are char, bool or string depending on the class.
 */
using System;

namespace GalraNo.iFX.Cache
{
    /// <summary>
    /// UserId is an int, unlike the Guid ids of providers and locations, so a Resource's UserId and
    /// ProviderId are matched against different classes.
    /// </summary>
    public class User
    {
        public int UserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleInitial { get; set; }

        public int PrivacyLevel { get; set; }

        /// <summary>
        /// A char, not a bool as on Location or Provider, so an unset value is '\0' rather than
        /// false.
        /// </summary>
        public char DeleteIndicator { get; set; }
    }

    /// <summary>
    /// A group belongs to one enterprise and practice; users join it through UserGroupXref rows,
    /// not through a list on this class.
    /// </summary>
    public class SecurityGroup
    {
        public int GroupId { get; set; }

        public string EnterpriseId { get; set; }

        public string PracticeId { get; set; }
    }

    /// <summary>
    /// One row per user and group pair, so a user in three groups has three rows.
    /// </summary>
    public class UserGroupXref
    {
        public int UserId { get; set; }

        public int GroupId { get; set; }
    }

    /// <summary>
    /// One permission string of a security group; SeqNo orders a group's strings.
    /// </summary>
    public class GroupPerm
    {
        public int GroupId { get; set; }

        public int SeqNo { get; set; }

        public string Info { get; set; }
    }

    public class Enterprise
    {
        public string EnterpriseId { get; set; }

        public string EnterpriseName { get; set; }

        public char DeleteIndicator { get; set; }
    }

    /// <summary>
    /// Carries its EnterpriseId; an Enterprise holds no list of its practices.
    /// </summary>
    public class Practice
    {
        public string PracticeId { get; set; }

        public string EnterpriseId { get; set; }

        public string PracticeName { get; set; }

        public char DeleteIndicator { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }

        public string PhoneNumber { get; set; }

        public string FaxNumber { get; set; }
    }

    public class Location
    {
        public Guid LocationId { get; set; }

        public string LocationName { get; set; }

        /// <summary>
        /// Here the indicator is a bool, unlike the char on Practice.
        /// </summary>
        public bool DeleteIndicator { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }

        public string PhoneNumber { get; set; }

        public string FaxNumber { get; set; }
    }

    public class Provider
    {
        public Guid ProviderId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public string Degree { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Named DeleteInd here, DeleteIndicator elsewhere.
        /// </summary>
        public bool DeleteInd { get; set; }

        public string NationalProviderId { get; set; }

        public string AddressLine1 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }
    }

    /// <summary>
    /// Joins a provider to an enterprise and practice; a provider in several practices has one row
    /// for each.
    /// </summary>
    public class ProviderPractice
    {
        public Guid ProviderId { get; set; }

        public string EnterpriseId { get; set; }

        public string PracticeId { get; set; }

        public bool AttendingIndicator { get; set; }

        public bool DeleteIndicator { get; set; }

        public string DeaNumber { get; set; }
    }

    /// <summary>
    /// Links providers to locations by Guid, while PracticeLocationXref links a string PracticeId
    /// to the same Guid LocationId.
    /// </summary>
    public class ProviderLocationXref
    {
        public Guid ProviderId { get; set; }

        public Guid LocationId { get; set; }
    }

    public class PracticeLocationXref
    {
        public string PracticeId { get; set; }

        public Guid LocationId { get; set; }
    }

    /// <summary>
    /// ZoneName is the key shared with TimeZoneLocation, whose CountryCode matches
    /// CountryCode.Code.
    /// </summary>
    public class TimezoneXref
    {
        public string ZoneName { get; set; }

        public string WindowsZoneName { get; set; }
    }

    public class TimeZoneLocation
    {
        public string ZoneName { get; set; }

        public string CountryCode { get; set; }
    }

    public class CountryCode
    {
        public string Code { get; set; }

        public string DisplayName { get; set; }
    }

    /// <summary>
    /// A diagnosis of a code library, with the ICD-9-CM code it maps to.
    /// </summary>
    public class DiagnosisCode
    {
        public Guid CodeLibraryId { get; set; }

        public string CodeId { get; set; }

        /// <summary>
        /// Matches ICD9Code.ICD9CodeId, which holds that code's risk-adjust indicator.
        /// </summary>
        public string ICD9CodeId { get; set; }

        public string Description { get; set; }

        public string UserDescription { get; set; }

        public char DeleteIndicator { get; set; }
    }

    public class ICD9Code
    {
        public string ICD9CodeId { get; set; }

        /// <summary>
        /// A string, not a bool or char, so callers compare its text.
        /// </summary>
        public string RiskAdjustCodeIndicator { get; set; }

        public char DeleteIndicator { get; set; }
    }

    /// <summary>
    /// A resource of the appointment book: a person, place or thing that appointments book.
    /// </summary>
    public class Resource
    {
        public Guid ResourceId { get; set; }

        public string PracticeId { get; set; }

        public string Description { get; set; }

        public string ResourceType { get; set; }

        public string Details { get; set; }

        /// <summary>
        /// Not nullable, so a resource set without a provider holds Guid.Empty, and one without a
        /// user holds UserId 0.
        /// </summary>
        public Guid ProviderId { get; set; }

        public int UserId { get; set; }

        public bool DailyTemplateInd { get; set; }

        public bool AvailHolidayInd { get; set; }

        public int Interval { get; set; }

        public bool DeleteInd { get; set; }
    }

    /// <summary>
    /// An item of a master list (races, languages, religions, ethnicities), named by its list
    /// type.
    /// </summary>
    public class MasterLists
    {
        /// <summary>
        /// MasterListType is a string, so comparing it with a member needs ToString, which gives
        /// the member name as written, e.g. "ethnicity_type".
        /// </summary>
        public enum mstr_list_types
        {
            ethnicity_type,
            language,
            race,
            religion
        }

        public Guid MasterListItemId { get; set; }

        public string MasterListType { get; set; }

        public string MasterListsItemDescription { get; set; }
    }

    /// <summary>
    /// IngredientCodeSequenceNumber has the type and name of IngredientCode.SequenceNumber, and
    /// ListSequenceNumber names the list an ingredient belongs to.
    /// </summary>
    public class IngredientToListEntry
    {
        public int ListSequenceNumber { get; set; }

        public int IngredientCodeSequenceNumber { get; set; }
    }

    public class IngredientCode
    {
        public int SequenceNumber { get; set; }

        public int IngredientCodeRoot { get; set; }
    }

    public class Pharmacy
    {
        public Guid PharmacyId { get; set; }

        public string Name { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Phone { get; set; }

        public string AlternatePhone { get; set; }

        public string AltPhoneDesc { get; set; }

        public string Fax { get; set; }

        public string NcpdpId { get; set; }

        public string ChiefPharmName { get; set; }

        /// <summary>
        /// These four dates are non-nullable DateTime, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime SurescriptsEnrollDate { get; set; }

        public DateTime SurescriptsUnenrollDate { get; set; }

        public DateTime RxhubEnrollDate { get; set; }

        public DateTime RxhubUnenrollDate { get; set; }

        /// <summary>
        /// Both indicators are strings here, unlike the char or bool indicators of the other
        /// classes.
        /// </summary>
        public string MailOrderInd { get; set; }

        public string DeleteInd { get; set; }
    }

    /// <summary>
    /// A provider's e-prescribing enrollment in a practice: SureScripts id (SPI), contact numbers,
    /// enrollment window, service level (bit flags, 1 = new prescriptions) and supervision.
    /// </summary>
    public class ErxProvider
    {
        public Guid ProviderId { get; set; }

        public string PracticeId { get; set; }

        public string SpiNbr { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public DateTime EnrollDate { get; set; }

        /// <summary>
        /// Non-nullable: a provider with no unenroll date set holds DateTime.MinValue.
        /// </summary>
        public DateTime UnenrollDate { get; set; }

        public int SureScriptsServiceLevel { get; set; }

        public bool RequireSupervisorInd { get; set; }

        /// <summary>
        /// A Guid, not nullable, so Guid.Empty stands in when RequireSupervisorInd is false and no
        /// supervisor is set.
        /// </summary>
        public Guid SupervisingProviderId { get; set; }
    }

    /// <summary>
    /// The local site: the id new records are stamped with.
    /// </summary>
    public class LocalSiteInfo
    {
        public string SiteId { get; set; }
    }

    /// <summary>
    /// A configuration option: its value for one application, key and instance (e.g. a practice).
    /// </summary>
    public class ConfigurationOption
    {
        /// <summary>
        /// AppName, KeyName and InstanceName together pick one OptionValue.
        /// </summary>
        public string AppName { get; set; }

        public string KeyName { get; set; }

        public string InstanceName { get; set; }

        public string OptionValue { get; set; }
    }
}
