/*
 * Checks the person lookup service for users who log in without a location or provider. It covers
 * which patients each user can find, the audit row written for the search criteria, and the fault
 * raised for an empty filter.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.Mobile.PersonLookup;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

[Collection("host")]
public class PersonLookupTests
{
    private readonly Host host;

    public PersonLookupTests(Host host)
    {
        this.host = host;
    }

    private string[] Find(Guid session, LookupFilter filter)
    {
        // Each result is reduced to "Last, First", so the tests compare plain strings in the order
        // the service returns them.
        return host.Call<IPersonLookupManager, string[]>(session, s => s.Find(filter).Select(r => r.LastName + ", " + r.FirstName).ToArray());
    }

    private Guid Login(string login, string password)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login(login, password, "00001", "0001", Guid.Empty, Guid.Empty, "Europe/Oslo")));
        return session;
    }

    [Fact]
    public void FindsPatientsOfThePracticeAndAuditsTheCriteria()
    {
        Guid session = Login("jdoe", "ENC-secret");

        // Smithers has no patient row in the practice; Brown's privacy level is above the user's.
        Assert.Equal(new[] { "Smith, John" }, Find(session, new LookupFilter { LastName = "Smi" }));
        Assert.Empty(Find(session, new LookupFilter { LastName = "Brown" }));
        LookupResult found = host.Call<IPersonLookupManager, LookupResult[]>(session, s => s.Find(new LookupFilter { DateOfBirth = new DateTime(1970, 1, 2), HomePhone = "555-0101" }).ToArray()).Single();
        Assert.Equal(new Guid("66666666-0000-0000-0000-000000000001"), found.PersonId);
        // The criteria are audited as text that starts with field name and value. ORDER BY
        // audit_id LIMIT 1 picks this session's first criteria row, which belongs to the "Smi"
        // search.
        Assert.StartsWith("LastName=Smi|", (string)host.Scalar("SELECT details FROM audit_events WHERE event_name = 'PersonLookupSearchCriteria' AND session_id = '" + session + "' ORDER BY audit_id LIMIT 1"));

        // A filter with no criteria set is refused with a fault rather than answered with an empty
        // result.
        Assert.ThrowsAny<FaultException>(() => Find(session, new LookupFilter()));
    }

    [Fact]
    public void AUserWhoSeesSharedPatientsOnlyFindsTheIncludedOnes()
    {
        Guid nurse = Login("nurse", "ENC-nurse");
        // The nurse finds Smith by first initial but not Brown, so only the patients included for
        // this user are returned.
        Assert.Equal(new[] { "Smith, John" }, Find(nurse, new LookupFilter { FirstName = "J" }));
        Assert.Empty(Find(nurse, new LookupFilter { LastName = "Brown" }));
    }
}
