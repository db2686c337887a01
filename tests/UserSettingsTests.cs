/*
 * Checks that the user-settings pick lists (enterprises, practices, locations, providers) are
 * narrowed to the logged-in user's groups, and that the country and time zone lookups return the
 * expected rows. Every call goes through the shared host with a session Guid. The constructor logs
 * that session in first, so each test runs as an authenticated user.
 */
using System;
using System.Linq;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.Mobile.UserSettings;
using Xunit;

[Collection("host")]
public class UserSettingsTests
{
    private readonly Host host;
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own session and login.
    /// </summary>
    private readonly Guid session = Guid.NewGuid();

    public UserSettingsTests(Host host)
    {
        this.host = host;
        // Settings calls rely on a logged-in session, so a failed login stops the test here,
        // before any settings call.
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret")));
    }

    [Fact]
    public void PickListsFollowTheUsersGroups()
    {
        // Group 3's enterprise is deleted; groups 1 and 2 give the same enterprise and practice once.
        var enterprises = host.Call<IUserSettingsManager, string[]>(session, s => s.GetEnterprises().Select(e => e.EnterpriseId + " " + e.Name).ToArray());
        Assert.Equal(new[] { "00001 North Health" }, enterprises);
        var practices = host.Call<IUserSettingsManager, string[]>(session, s => s.GetPractices("00001").Select(p => p.EnterpriseId + " " + p.Name).ToArray());
        Assert.Equal(new[] { "00001 Main Street Clinic" }, practices);

        // The practice-location cross-reference is used while the universal preference is unset.
        var locations = host.Call<IUserSettingsManager, string[]>(session, s => s.GetLocations("0001").Select(l => l.Name).ToArray());
        Assert.Equal(new[] { "Annex" }, locations);

        // For jdoe, passing Guid.Empty as the location must return both providers of practice
        // 0001, in this order.
        var providers = host.Call<IUserSettingsManager, string[]>(session, s => s.GetProviders("00001", "0001", Guid.Empty).Select(p => p.LastName).ToArray());
        Assert.Equal(new[] { "Ames", "Lee" }, providers);

        // With the location cross-reference on, only the location's own providers.
        Guid nurse = Guid.NewGuid();
        // A second session logged in as another user, whose settings enable the location
        // cross-reference.
        Assert.True(host.Call<IUserSecurityManager, bool>(nurse, s => s.Login("nurse", "ENC-nurse")));
        Assert.Equal(new[] { "Ames" }, host.Call<IUserSettingsManager, string[]>(nurse, s => s.GetProviders("00001", "0001", new Guid("11111111-0000-0000-0000-000000000001")).Select(p => p.LastName).ToArray()));
        Assert.Equal(new[] { "Lee" }, host.Call<IUserSettingsManager, string[]>(nurse, s => s.GetProviders("00001", "0001", new Guid("11111111-0000-0000-0000-000000000002")).Select(p => p.LastName).ToArray()));
    }

    [Fact]
    public void CountriesAndTimeZones()
    {
        var countries = host.Call<IUserSettingsManager, string[]>(session, s => s.GetCountries().Select(c => c.CountryCode + " " + c.CountryName).ToArray());
        // The repeated US row is part of the expected result, so the country list is not
        // de-duplicated.
        Assert.Equal(new[] { "NO Norway", "US United States", "US United States" }, countries);
        var zones = host.Call<IUserSettingsManager, string[]>(session, s => s.GetTimeZones("US").Select(z => z.ZoneName + " " + z.WindowsZoneName).ToArray());
        Assert.Equal(new[] { "America/Chicago Central Standard Time", "America/New_York Eastern Standard Time" }, zones);
        // An unknown country code must give an empty list rather than throw.
        Assert.Empty(host.Call<IUserSettingsManager, string[]>(session, s => s.GetTimeZones("XX").Select(z => z.ZoneName).ToArray()));
    }
}
