/*
 * Exercises the patient-diagnosis service on a chart opened for each session, checking results
 * through the service and in the patient_diagnosis, patient_encounter, audit_events and sig_events
 * tables. Each test logs in, loads a chart and adds diagnoses, then updates or deletes them, so
 * later steps rely on rows the earlier steps made. The two tests on the shared default chart
 * delete what they add. This keeps that chart empty for the other test's Single() calls and for
 * its count of zero after deleting.
 */
using System;
using System.Linq;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.Mobile;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

[Collection("host")]
public class PatientDiagnosisTests
{
    private static readonly Guid Ward = new Guid("66666666-0000-0000-0000-000000000008");
    private static readonly Guid TodaysEncounter = new Guid("e7e7e7e7-0000-0000-0000-000000000008");
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");
    private static readonly Guid MainStreet = new Guid("11111111-0000-0000-0000-000000000001");
    /// <summary>
    /// Id of the one status the settings offer, used for every added diagnosis.
    /// </summary>
    private static readonly Guid Active = new Guid("5a5a5a5a-0000-0000-0000-000000000001");
    private readonly Host host;

    public PatientDiagnosisTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Same login-then-LoadChart sequence as the other chart tests, with this class's own user; the
    /// person defaults to the shared chart.
    /// </summary>
    private Guid OpenChart(Guid? personId = null)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("pdoc", "ENC-pdoc", "00001", "0001", MainStreet, Lee, "Europe/Oslo")));
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(personId ?? Ward)));
        return session;
    }

    /// <summary>
    /// Converts a scalar query's single value to int, for COUNT(*) checks.
    /// </summary>
    private int Count(string sql)
    {
        return Convert.ToInt32(host.Scalar(sql));
    }

    [Fact]
    public void SettingsListAddUpdateDelete()
    {
        Guid session = OpenChart();
        PatientDiagnosisSettings settings = host.Call<IPatientDiagnosisManager, PatientDiagnosisSettings>(session, s => s.GetSettings());
        Assert.True(settings.RiskAdjustIndicator);
        Assert.True(settings.AddAllowed && settings.UpdateAllowed && settings.DeleteAllowed && settings.ViewAllowed);
        // Single() also asserts that the settings offer exactly one status.
        Assert.Equal("Active", settings.Status.Single().Description);
        Assert.Equal("Main Street", settings.CurrentLocationName);

        var added = new PatientDiagnosisMobile { Icd9cmCodeId = "401.9", Description = "Essential hypertension", UserDescription = "Hypertension", StatusId = Active, DateDiagnosed = DateTime.Today };
        // Add returns the drug-interaction problems the new diagnosis raises; exactly one
        // drug-condition warning is expected.
        DrugInteractionProblem[] problems = host.Call<IPatientDiagnosisManager, DrugInteractionProblem[]>(session, s => s.Add(added).ToArray());
        Assert.Equal(WarningType.DrugCondition, problems.Single().WarningType);

        // Single() holds only while the shared chart has no other diagnosis, which relies on the
        // other test deleting its own.
        PatientDiagnosisMobile listed = host.Call<IPatientDiagnosisManager, PatientDiagnosisMobile[]>(session, s => s.Get().ToArray()).Single();
        // The diagnosis is expected on today's encounter at the session's location, and is
        // editable.
        Assert.Equal(TodaysEncounter, listed.EncounterId);
        Assert.Equal("Main Street", listed.LocationName);
        Assert.False(listed.IsReadOnly);

        listed.Note = "Checked";
        host.Call<IPatientDiagnosisManager>(session, s => s.Update(listed));
        Assert.Equal("Checked", host.Scalar("SELECT note FROM patient_diagnosis WHERE uniq_id = '" + listed.UniqueId + "'"));

        // Delete takes the person's id as well as the diagnosis id.
        host.Call<IPatientDiagnosisManager>(session, s => s.Delete(Ward, listed.UniqueId));
        // Counting by person, not by id, also checks that nothing else remains on this chart.
        Assert.Equal(0, Count("SELECT COUNT(*) FROM patient_diagnosis WHERE person_id = '" + Ward + "'"));
        // Each action must have left exactly one audit row of its kind in this session, so the
        // single Get call gives one DiagnosisViewAll.
        foreach (var name in new[] { "DiagnosisAdded", "DiagnosisViewAll", "DiagnosisModified", "DiagnosisRemoved" })
            Assert.Equal(1, Count("SELECT COUNT(*) FROM audit_events WHERE event_name = '" + name + "' AND session_id = '" + session + "'"));
    }

    [Fact]
    public void AConfirmationIsHandedOverOnceAndAResolvedDiagnosisRaisesASignificantEvent()
    {
        Guid session = OpenChart();
        var added = new PatientDiagnosisMobile { Icd9cmCodeId = "250.00", Description = "Diabetes", StatusId = Active };
        host.Call<IPatientDiagnosisManager, DrugInteractionProblem[]>(session, s => s.Add(added).ToArray());

        // The first GetSettings after an add carries one confirmation for it, naming the
        // diagnosis.
        ConfirmationMessage message = host.Call<IPatientDiagnosisManager, PatientDiagnosisSettings>(session, s => s.GetSettings()).ConfirmationMessages.Single();
        Assert.Equal(ConfirmationAction.Add, message.ConfirmationAction);
        Assert.Equal("Diabetes", message.ItemDescription);
        // The second call carries none, so a message is handed over only once.
        // ConfirmationMessages may be null when empty, hence the fallback to an empty array.
        Assert.Empty(host.Call<IPatientDiagnosisManager, PatientDiagnosisSettings>(session, s => s.GetSettings()).ConfirmationMessages ?? new ConfirmationMessage[0]);

        PatientDiagnosisMobile listed = host.Call<IPatientDiagnosisManager, PatientDiagnosisMobile[]>(session, s => s.Get().ToArray()).Single(d => d.Icd9cmCodeId == "250.00");
        listed.DateResolved = DateTime.Today;
        host.Call<IPatientDiagnosisManager>(session, s => s.Update(listed));
        // Setting a resolve date on update raises one DiagnosisResolved significant event, and the
        // date is stored as yyyyMMdd text.
        Assert.Equal(1, Count("SELECT COUNT(*) FROM sig_events WHERE event_name = 'DiagnosisResolved' AND session_id = '" + session + "'"));
        Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), host.Scalar("SELECT date_resolved FROM patient_diagnosis WHERE uniq_id = '" + listed.UniqueId + "'"));
        // Removes the diagnosis so the shared chart is empty again for the other test.
        host.Call<IPatientDiagnosisManager>(session, s => s.Delete(Ward, listed.UniqueId));
    }

    [Fact]
    public void AddsMadeOnOneNewEncounterAreListedAndAnUpdateAuditsOnlyItsChanges()
    {
        Guid xu = new Guid("a0000000-0000-0000-0000-000000000001");
        Guid session = OpenChart(xu);
        foreach (var code in new[] { "401.9", "250.00" })
            host.Call<IPatientDiagnosisManager, DrugInteractionProblem[]>(session, s => s.Add(new PatientDiagnosisMobile { Icd9cmCodeId = code, Description = code, StatusId = Active }).ToArray());
        PatientDiagnosisMobile[] listed = host.Call<IPatientDiagnosisManager, PatientDiagnosisMobile[]>(session, s => s.Get().ToArray());
        Assert.Equal(2, listed.Length);
        // Both adds share one encounter for this person.
        Assert.Equal(1, Count("SELECT COUNT(*) FROM patient_encounter WHERE person_id = '" + xu + "'"));

        listed[0].Note = "Seen";
        host.Call<IPatientDiagnosisManager>(session, s => s.Update(listed[0]));
        // Single value is read because exactly one DiagnosisModified row exists for the session.
        string details = (string)host.Scalar("SELECT details FROM audit_events WHERE event_name = 'DiagnosisModified' AND session_id = '" + session + "'");
        Assert.Contains("Seen", details);
        // Only Note changed, so the details hold its new value but not fields returned with the
        // listed item that kept their value.
        Assert.DoesNotContain("ProviderName", details);
        Assert.DoesNotContain("LocationName", details);
    }

    [Fact]
    public void ADiagnosisOnALockedEncounterIsNotDeleted()
    {
        Guid lars = new Guid("a7000000-0000-0000-0000-000000000002");
        Guid session = OpenChart(lars);
        host.Call<IPatientDiagnosisManager, DrugInteractionProblem[]>(session, s => s.Add(new PatientDiagnosisMobile { Icd9cmCodeId = "401.9", Description = "401.9", StatusId = Active }).ToArray());
        // Locks the encounter directly, then reloads the chart so the session sees the lock.
        host.Execute("UPDATE patient_encounter SET locked_ind = 'Y' WHERE person_id = '" + lars + "'");
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(lars)));
        PatientDiagnosisMobile locked = host.Call<IPatientDiagnosisManager, PatientDiagnosisMobile[]>(session, s => s.Get().ToArray()).Single();
        Assert.True(locked.IsReadOnly);
        // Delete doesn't throw on the read-only diagnosis; the count staying at 1 shows it was
        // kept.
        host.Call<IPatientDiagnosisManager>(session, s => s.Delete(lars, locked.UniqueId));
        Assert.Equal(1, Count("SELECT COUNT(*) FROM patient_diagnosis WHERE person_id = '" + lars + "'"));
    }
}
