/*
 * Tests logging in, choosing enterprise, practice, location, provider and time zone, logging out,
 * and changing a password. A session id is simply a Guid the test creates. Later calls to other
 * services with the same id see what earlier calls stored under it, until Logout ends the session.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.Mobile.UserSettings;
using Xunit;

[Collection("host")]
public class UserSecurityTests
{
    private static readonly Guid Location = new Guid("11111111-0000-0000-0000-000000000001");
    private static readonly Guid Provider = new Guid("22222222-0000-0000-0000-000000000001");
    private readonly Host host;

    public UserSecurityTests(Host host)
    {
        this.host = host;
    }

    [Fact]
    public void LoginSelectSettingsAndLogout()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret")));
        // The two-argument Login only authenticates; SelectSettings then fixes the session's
        // choices.
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.SelectSettings("00001", "0001", Location, Provider, "America/New York")));

        // Another service called with the same session sees the user and the choices.
        UserSettings settings = host.Call<IUserSettingsManager, UserSettings>(session, s => s.Get());
        Assert.Equal("Main Street Clinic", settings.PracticeName);
        Assert.Equal("Main Street", settings.LocationName);
        Assert.Equal("Lee, Ann  MD", settings.ProviderName);
        // The zone name given at selection comes back as a Windows time zone id.
        Assert.Equal("Eastern Standard Time", settings.WindowsTimeZone);

        host.Call<IUserSecurityManager>(session, s => s.Logout());
        Assert.Equal(1, host.Scalar("SELECT COUNT(*) FROM audit_events WHERE event_name = 'UserLogOff' AND session_id = '" + session + "'"));
        // After Logout the session is gone, so the same call now faults.
        Assert.ThrowsAny<FaultException>(() => host.Call<IUserSettingsManager, UserSettings>(session, s => s.Get()));
    }

    [Fact]
    public void LoginWithPracticeAndRefusals()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret", "00001", "0001", Location, Provider, "Europe/Oslo")));
        Assert.Equal("0001", host.Call<IUserSettingsManager, UserSettings>(session, s => s.Get()).PracticeId);

        // A wrong password, practice 0002 and an unknown login each return false rather than
        // faulting. Each uses a throwaway session.
        Assert.False(host.Call<IUserSecurityManager, bool>(Guid.NewGuid(), s => s.Login("jdoe", "ENC-wrong")));
        Assert.False(host.Call<IUserSecurityManager, bool>(Guid.NewGuid(), s => s.Login("jdoe", "ENC-secret", "00001", "0002", Location, Provider, "Europe/Oslo")));
        Assert.False(host.Call<IUserSecurityManager, bool>(Guid.NewGuid(), s => s.Login("gone", "ENC-gone")));
        // On an established session, choosing practice 0002 through SelectSettings faults instead
        // of returning false.
        Assert.ThrowsAny<FaultException>(() => host.Call<IUserSecurityManager, bool>(session, s => s.SelectSettings("00001", "0002", Location, Provider, "Europe/Oslo")));
        // The count is not filtered by session, so rows from other tests can add to it; that is
        // why the check is "at least".
        Assert.True(Convert.ToInt64(host.Scalar("SELECT COUNT(*) FROM audit_events WHERE event_name = 'LogOnAttemptInvalidLoginIdOrPassword'")) >= 3);
    }

    [Fact]
    public void UpdatePassword()
    {
        // The insert is positional, so the values must follow user_mstr's column order. User 9
        // exists only for this test, so changing its password affects no other test's login.
        host.Execute("INSERT INTO user_mstr VALUES (9, 'pwd', 'ENC-old', 'Pat', 'Word', NULL, 'N', 0)");
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("pwd", "ENC-old")));
        // A wrong current password faults, and the old password still works for the change that
        // follows.
        Assert.ThrowsAny<FaultException>(() => host.Call<IUserSecurityManager>(session, s => s.UpdatePassword("ENC-bad", "ENC-new")));
        host.Call<IUserSecurityManager>(session, s => s.UpdatePassword("ENC-old", "ENC-new"));
        Assert.False(host.Call<IUserSecurityManager, bool>(Guid.NewGuid(), s => s.Login("pwd", "ENC-old")));
        Assert.True(host.Call<IUserSecurityManager, bool>(Guid.NewGuid(), s => s.Login("pwd", "ENC-new")));
    }
}
