/*
 * Defines the WCF contract a mobile client uses to read its saved settings and fill its
 * pick-lists. Each list call takes the id chosen one level up: an enterprise id for practices, a
 * practice id for locations, and a country code for time zones. Providers need the enterprise,
 * practice and location ids together.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GalraNo.Contract.OrganizationalUnits;
using GalraNo.Contract.Providers;
using GalraNo.Contract.TimeZones;
using GalraNo.iFX.Contract;
using TimeZone = GalraNo.Contract.TimeZones.TimeZone;

namespace GalraNo.Contract.Mobile.UserSettings
{
    /// <summary>
    /// The session's settings and the pick-lists a user chooses them from.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IUserSettingsManager : IService
    {
        [OperationContract]
        UserSettings Get();

        [OperationContract]
        IEnumerable<Country> GetCountries();

        /// <summary>
        /// TimeZone is the contract type from GalraNo.Contract.TimeZones, aliased above so that it
        /// does not clash with System.TimeZone.
        /// </summary>
        [OperationContract]
        IEnumerable<TimeZone> GetTimeZones(string countryCode);

        [OperationContract]
        IEnumerable<Enterprise> GetEnterprises();

        [OperationContract]
        IEnumerable<Practice> GetPractices(string enterpriseId);

        [OperationContract]
        IEnumerable<Location> GetLocations(string practiceId);

        /// <summary>
        /// The enterprise and practice ids are strings but the location id is a Guid, matching the
        /// id types of Enterprise, Practice and Location.
        /// </summary>
        [OperationContract]
        IEnumerable<Provider> GetProviders(string enterpriseId, string practiceId, Guid locationId);
    }
}
