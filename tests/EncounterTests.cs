/*
 * Tests the patient history manager's encounter calls. Each session logs in cdoc with provider Lee
 * and loads the person's chart. Add creates an encounter with status "U" and the session's
 * provider as rendering provider, stores a patient_encounter row and writes a NewEncounterCreated
 * audit event. GetUnlockedEncounterForToday reuses today's unlocked shared encounter of the
 * product when one exists and otherwise creates one.
 */
using System;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

[Collection("host")]
public class EncounterTests
{
    private static readonly Guid Ulm = new Guid("66666666-0000-0000-0000-000000000006");
    private static readonly Guid Voss = new Guid("66666666-0000-0000-0000-000000000007");
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");
    private readonly Host host;

    public EncounterTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Logs in and loads the given person's chart in one new session, asserting that both succeed.
    /// The provider passed here, Lee, is the one that Add sets as rendering provider.
    /// </summary>
    private Guid OpenChart(Guid personId)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("cdoc", "ENC-cdoc", "00001", "0001", Guid.Empty, Lee, "Europe/Oslo")));
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(personId)));
        return session;
    }

    [Fact]
    public void SummaryAddAndTodaysEncounter()
    {
        Guid session = OpenChart(Ulm);
        // The seeded encounter shows allergies. A random encounter id gives a summary without them
        // rather than a fault.
        Assert.True(host.Call<IPatientHistoryManager, EncounterSummary>(session, s => s.GetEncounterSummary(Ulm, new Guid("e7e7e7e7-0000-0000-0000-000000000001"), new SummaryFilterCriteria())).HasAllergies);
        Assert.False(host.Call<IPatientHistoryManager, EncounterSummary>(session, s => s.GetEncounterSummary(Ulm, Guid.NewGuid(), new SummaryFilterCriteria())).HasAllergies);

        PatientEncounter added = host.Call<IPatientHistoryManager, PatientEncounter>(session, s => s.Add(Ulm));
        Assert.Equal("U", added.EncounterStatus);
        Assert.Equal(Lee, added.RenderingProviderId);
        // The row and the audit event are checked directly in the host's database, with the ids as
        // text.
        Assert.Equal(1, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM patient_encounter WHERE enc_id = '" + added.EncounterId + "'")));
        Assert.Equal(1, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM audit_events WHERE event_name = 'NewEncounterCreated' AND session_id = '" + session + "'")));

        // The loaded chart has no encounter of today, so a new one is made.
        PatientEncounter today = host.Call<IPatientHistoryManager, PatientEncounter>(session, s => s.GetUnlockedEncounterForToday(Ulm));
        // Even the encounter added just above is not returned: a different one is made, dated
        // today.
        Assert.NotEqual(added.EncounterId, today.EncounterId);
        Assert.Equal(DateTime.Today, today.EncounterTimestamp.Date);
    }

    [Fact]
    public void TodaysUnlockedSharedEncounterOfTheProductIsReused()
    {
        Guid session = OpenChart(Voss);
        // The locked one and the later one of another product are passed over.
        Assert.Equal(new Guid("e7e7e7e7-0000-0000-0000-000000000002"), host.Call<IPatientHistoryManager, PatientEncounter>(session, s => s.GetUnlockedEncounterForToday(Voss)).EncounterId);
    }

    [Fact]
    public void AddNeedsAPerson()
    {
        Guid session = OpenChart(Voss);
        // An empty person id makes Add fault.
        Assert.ThrowsAny<System.ServiceModel.FaultException>(() => host.Call<IPatientHistoryManager, PatientEncounter>(session, s => s.Add(Guid.Empty)));
    }
}
