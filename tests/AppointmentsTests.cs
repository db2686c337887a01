/*
 * Tests the mobile appointments service, and the events and resources data access, against the
 * host's seeded data for one fixed day. Each test logs in first and passes the returned session
 * Guid to every later call. The results therefore follow that user's permission, preferences,
 * resources and providers. Get takes the day, a flag that picks the view by resources (true) or by
 * providers (false), and a flag that limits the result to the current provider.
 */
using System;
using System.Linq;
using GalraNo.Contract.Appointments;
using GalraNo.Contract.Mobile.Appointments;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.DataAccess.Appointments;
using Xunit;
using AppointmentsSettings = GalraNo.Contract.Mobile.Appointments.AppointmentsSettings;
using IAppointmentsManager = GalraNo.Contract.Mobile.Appointments.IAppointmentsManager;

[Collection("host")]
public class AppointmentsTests
{
    /// <summary>
    /// The one day that the seeded appointments are read for: 5 March 2026.
    /// </summary>
    private static readonly DateTime Day = new DateTime(2026, 3, 5);
    private readonly Host host;

    public AppointmentsTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Logs in with the given credentials at enterprise 00001, practice 0001, a fixed provider and
    /// the Europe/Oslo time zone. It asserts success and returns the session Guid. That Guid is the
    /// only link between the login and the calls that follow, so each of them must pass it.
    /// </summary>
    private Guid Login(string login, string password)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login(login, password, "00001", "0001", Guid.Empty, new Guid("22222222-0000-0000-0000-000000000001"), "Europe/Oslo")));
        return session;
    }

    [Fact]
    public void DayByResourcesAndByProviders()
    {
        Guid session = Login("jdoe", "ENC-secret");

        // The user's resources; the cancelled appointment is hidden by the user's preference.
        Appointment byResource = host.Call<IAppointmentsManager, Appointment[]>(session, s => s.Get(Day, true, false).ToArray()).Single();
        Assert.Equal("Smith", byResource.PersonLastName);
        Assert.Equal(new DateTime(2026, 3, 5, 9, 30, 0), byResource.ApptDate);
        Assert.Equal("Green", byResource.DisplayColorString);
        Assert.Equal("Room 1", byResource.ResourceDescription);
        Assert.False(byResource.Restricted);

        // The user's providers, from the appointment history; a privacy level above the user's restricts.
        Appointment byProvider = host.Call<IAppointmentsManager, Appointment[]>(session, s => s.Get(Day, false, false).ToArray()).Single();
        Assert.Equal("Brown", byProvider.PersonLastName);
        Assert.Equal("Ames, Bob DO", byProvider.ResourceDescription);
        Assert.Equal("Green", byProvider.DisplayColorString);
        Assert.True(byProvider.Restricted);

        // Only the current provider's: none that day.
        Assert.Empty(host.Call<IAppointmentsManager, Appointment[]>(session, s => s.Get(Day, false, true).ToArray()));
    }

    [Fact]
    public void SettingsFollowPermissionAndPreferences()
    {
        AppointmentsSettings settings = host.Call<IAppointmentsManager, AppointmentsSettings>(Login("jdoe", "ENC-secret"), s => s.GetSettings());
        Assert.True(settings.ViewAllowed);
        Assert.True(settings.ViewByResources);
        // Only the time of day is compared: the date part of StartOfDay and EndOfDay is not
        // checked here.
        Assert.Equal(new TimeSpan(7, 30, 0), settings.StartOfDay.TimeOfDay);
        Assert.Equal(new TimeSpan(18, 0, 0), settings.EndOfDay.TimeOfDay);

        // Without the appointments permission: no appointments and no view.
        Guid nurse = Login("nurse", "ENC-nurse");
        Assert.False(host.Call<IAppointmentsManager, AppointmentsSettings>(nurse, s => s.GetSettings()).ViewAllowed);
        // Without the permission, the service gives an empty array rather than a fault.
        Assert.Empty(host.Call<IAppointmentsManager, Appointment[]>(nurse, s => s.Get(Day, true, false).ToArray()));
    }

    [Fact]
    public void EventsAndResourcesOfThePractice()
    {
        Guid session = Login("jdoe", "ENC-secret");
        // Get(false) returns only Checkup, while Get(true) also returns Retired, whose DeleteInd
        // is set. So the flag brings in deleted events. The order of the names is asserted as
        // well.
        Assert.Equal(new[] { "Checkup" }, host.Call<IEventsDataAccess, string[]>(session, s => s.Get(false).Select(e => e.Name).ToArray()));
        Event[] events = host.Call<IEventsDataAccess, Event[]>(session, s => s.Get(true).ToArray());
        Assert.Equal(new[] { "Checkup", "Retired" }, events.Select(e => e.Name).ToArray());
        Assert.True(events[0].PrintOutguideInd);
        Assert.True(events[1].DeleteInd);

        // Likewise, Get(false) gives the single room, of type Place, and Get(true) gives two
        // resources.
        Resource room = host.Call<IResourcesDataAccess, Resource[]>(session, s => s.Get(false).ToArray()).Single();
        Assert.Equal(ResourceType.Place, room.ResourceType);
        Assert.Equal(2, host.Call<IResourcesDataAccess, Resource[]>(session, s => s.Get(true).ToArray()).Length);
    }
}
