/*
 * Drives the mobile patient-procedure service through the shared Host. Each test logs in on a new
 * session and loads one person's chart into it. It then adds, lists, changes and removes
 * procedures, and checks the results both through the service and by reading the patient_procedure
 * and audit_events tables with SQL. Later manager calls act on the chart held by that session, so
 * the login must come first and LoadChart second.
 */
using System;
using System.Linq;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

[Collection("host")]
public class PatientProcedureTests
{
    private static readonly Guid Pike = new Guid("66666666-0000-0000-0000-0000000000f1");
    private static readonly Guid Quade = new Guid("66666666-0000-0000-0000-0000000000f2");
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");
    private static readonly Guid MainStreet = new Guid("11111111-0000-0000-0000-000000000001");
    private static readonly Guid LockedProcedure = new Guid("e9e9e9e9-0000-0000-0000-0000000000f1");
    private readonly Host host;

    public PatientProcedureTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Returns a new session id in which a user is logged in at MainStreet for provider Lee and the
    /// given person's chart is loaded; a refused login or load stops the test at its assert.
    /// </summary>
    private Guid OpenChart(Guid personId)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("prdoc", "ENC-prdoc", "00001", "0001", MainStreet, Lee, "Europe/Oslo")));
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(personId)));
        return session;
    }

    private PatientProcedureMobile[] Get(Guid session)
    {
        // ToArray runs inside the lambda, so host.Call hands back a finished array rather than a
        // sequence still to be enumerated.
        return host.Call<IPatientProcedureManager, PatientProcedureMobile[]>(session, s => s.Get().ToArray());
    }

    [Fact]
    public void SettingsListAddUpdateDelete()
    {
        Guid session = OpenChart(Quade);
        PatientProcedureSettings settings = host.Call<IPatientProcedureManager, PatientProcedureSettings>(session, s => s.GetSettings());
        Assert.True(settings.AddAllowed && settings.UpdateAllowed && settings.DeleteAllowed && settings.ViewAllowed);
        Assert.Equal("Main Street", settings.CurrentLocationName);
        Assert.Empty(Get(session));

        // Added to today's encounter, made for it, and priced for Main Street.
        Assert.True(host.Call<IPatientProcedureManager, bool>(session, s => s.Add(new PatientProcedureMobile { ServiceItemId = "99213", Units = 1 })));
        PatientProcedureMobile added = Get(session).Single();
        Assert.False(added.IsReadOnly);
        Assert.Equal(120m, added.Amount);
        Assert.Equal("Office visit est. moderate", added.ServiceItemDesc);
        // After the add, the settings carry exactly one confirmation message, and it is for the
        // Add action.
        Assert.Equal("Add", host.Call<IPatientProcedureManager, string>(session, s => s.GetSettings().ConfirmationMessages.Single().ConfirmationAction.ToString()));

        added.Units = 2;
        Assert.True(host.Call<IPatientProcedureManager, bool>(session, s => s.Update(added)));
        Assert.Equal(2, Convert.ToInt32(host.Scalar("SELECT units FROM patient_procedure WHERE uniq_id = '" + added.UniqId + "'")));

        Assert.True(host.Call<IPatientProcedureManager, bool>(session, s => s.Delete(added.UniqId)));
        // Delete only marks the row with delete_ind 'Y', and Get leaves marked rows out.
        Assert.Equal("Y", host.Scalar("SELECT delete_ind FROM patient_procedure WHERE uniq_id = '" + added.UniqId + "'"));
        Assert.Empty(Get(session));
        // Three audit rows for this session: one for the add, one for the update and one for the
        // delete.
        Assert.Equal(3, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM audit_events WHERE event_name IN ('ProcedureAdded', 'ProcedureModified', 'ProcedureRemoved') AND session_id = '" + session + "'")));
    }

    [Fact]
    public void AGroupAddsEachMemberAndALockedEncountersProcedureIsNotUpdatedOrDeleted()
    {
        Guid session = OpenChart(Pike);
        Assert.True(host.Call<IPatientProcedureManager, bool>(session, s => s.Add(new PatientProcedureMobile { ServiceItemId = "FLUSHOT", Units = 1 })));
        // Adding the group stores one procedure per member, each with that member's units. For
        // example, 90471 gets 2 units and amount 50, which matches the 25 per unit that
        // ProceduresTests prices it at (2 × 25). The seeded locked procedure is filtered out and
        // the strings are sorted, so Get's order plays no part.
        Assert.Equal(new[] { "90471 2 50", "90658 1 30" },
            Get(session).Where(p => p.UniqId != LockedProcedure).Select(p => p.ServiceItemId + " " + p.Units + " " + p.Amount.ToString("0")).OrderBy(x => x));

        PatientProcedureMobile locked = Get(session).Single(p => p.UniqId == LockedProcedure);
        // The seeded LockedProcedure is shown as read-only.
        Assert.True(locked.IsReadOnly);
        locked.Units = 5;
        // Update and Delete on it return false instead of faulting, and the table confirms that
        // units stay 1 and delete_ind stays 'N'.
        Assert.False(host.Call<IPatientProcedureManager, bool>(session, s => s.Update(locked)));
        Assert.Equal(1, Convert.ToInt32(host.Scalar("SELECT units FROM patient_procedure WHERE uniq_id = '" + LockedProcedure + "'")));
        Assert.False(host.Call<IPatientProcedureManager, bool>(session, s => s.Delete(LockedProcedure)));
        Assert.Equal("N", host.Scalar("SELECT delete_ind FROM patient_procedure WHERE uniq_id = '" + LockedProcedure + "'"));
    }
}
