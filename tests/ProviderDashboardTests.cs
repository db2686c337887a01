/*
 * Checks the provider dashboard that GetSettings builds from one day's appointments and a separate
 * task date range. It compares a user who may view appointments with one who may not. Dashboard
 * logs in with a provider and no location before asking for the settings.
 */
using System;
using System.Linq;
using GalraNo.Contract.Appointments;
using GalraNo.Contract.Mobile.ProviderDashboard;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

[Collection("host")]
public class ProviderDashboardTests
{
    private static readonly DateTime Day = new DateTime(2026, 3, 5);
    private static readonly DateTime TasksStart = new DateTime(2026, 4, 1);
    private static readonly DateTime TasksEnd = new DateTime(2026, 4, 30);
    private readonly Host host;

    public ProviderDashboardTests(Host host)
    {
        this.host = host;
    }

    private ProviderDashboardSettings Dashboard(string login, string password)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login(login, password, "00001", "0001", Guid.Empty, new Guid("22222222-0000-0000-0000-000000000001"), "Europe/Oslo")));
        return host.Call<IProviderDashboardManager, ProviderDashboardSettings>(session, s => s.GetSettings(Day, false, TasksStart, TasksEnd));
    }

    [Fact]
    public void DayAppointmentsAndTopTasksOfFirstTab()
    {
        ProviderDashboardSettings settings = Dashboard("jdoe", "ENC-secret");
        Assert.True(settings.ViewAppointmentsAllowed);
        Assert.False(settings.ViewAppointmentsByResources);
        Appointment appointment = settings.Appointments.Single();
        Assert.Equal("Brown", appointment.PersonLastName);
        Assert.Equal("Green", appointment.DisplayColorString);
        // The one appointment is for a restricted patient and carries the name of its display
        // colour.
        Assert.True(appointment.Restricted);
        // Tasks are compared in order, so the ordering of the service is part of the check.
        Assert.Equal(new[] { "Recheck A1C", "Review CBC", "Call lab" }, settings.Tasks.Select(t => t.Subject).ToArray());
    }

    [Fact]
    public void WithoutTheSectionPermissionOnlyTasks()
    {
        ProviderDashboardSettings settings = Dashboard("nurse", "ENC-nurse");
        Assert.False(settings.ViewAppointmentsAllowed);
        // Without the permission, Appointments is null rather than an empty array, and tasks still
        // come back.
        Assert.Null(settings.Appointments);
        Assert.Equal(new[] { "Triage call" }, settings.Tasks.Select(t => t.Subject).ToArray());
    }
}
