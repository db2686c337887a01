/*
 * Calls the server's procedure engines directly instead of going through the mobile services. It
 * covers the procedure master's categories and search, the service item engine that turns a
 * procedure and encounter into priced items, and the procedure charge engine that stores
 * procedures together with their pending charges. Every test logs in as jdoe with provider Lee and
 * no location. Results are checked through the engines, through the data access reached under the
 * name "PatientProcedureDataAccess", and by SQL on pending_charges. Procedures added by a test get
 * new ids, so tests sharing Smith's Encounter don't see each other's rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.ProcedureMaster;
using GalraNo.Contract.ServiceItem;
using GalraNo.DataAccess.ClinicalChart;
using GalraNo.Engine.ProcedureCharge;
using GalraNo.Engine.ServiceItem;
using Xunit;

[Collection("host")]
public class ProceduresTests
{
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");
    private static readonly Guid Smith = new Guid("66666666-0000-0000-0000-000000000001");
    private static readonly Guid Encounter = new Guid("eeeeeeee-0000-0000-0000-000000000001");
    private static readonly Guid MainStreet = new Guid("11111111-0000-0000-0000-000000000001");
    private static readonly Guid Annex = new Guid("11111111-0000-0000-0000-000000000002");
    private static readonly Guid Payer = new Guid("7c000000-0000-0000-0000-000000000001");
    private static readonly Guid Library = new Guid("7a000000-0000-0000-0000-000000000001");

    private readonly Host host;

    public ProceduresTests(Host host)
    {
        this.host = host;
    }

    private Guid LoginAsLee()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret", "00001", "0001", Guid.Empty, Lee, "Europe/Oslo")));
        return session;
    }

    private string[] Search(Guid session, SearchCriteria criteria)
    {
        // Results become "id description" strings, compared in the order the service returns them.
        return host.Call<IProcedureMasterManager, string[]>(session, s => s.Search(criteria).Select(p => p.ServiceItemId + " " + p.ServiceItemDescription).ToArray());
    }

    private Sim[] Sims(Guid session, PatientProcedure procedure, PatientEncounter encounter)
    {
        // One procedure can yield several items; for a group there is one item per member.
        return host.Call<IServiceItemEngine, Sim[]>(session, s => s.GetSimInfo(procedure, encounter).ToArray());
    }

    private PatientProcedure Procedure(Guid session, Guid id)
    {
        // GetByUniqueId still returns a row that has been marked deleted, and the delete test
        // relies on that.
        return host.Call<IPatientProcedureGet, PatientProcedure>("PatientProcedureDataAccess", session, s => s.GetByUniqueId(id, Guid.Empty));
    }

    [Fact]
    public void ProcedureMasterLoadsTheProvidersCategoriesAndSearchesCurrentServiceItems()
    {
        Guid session = LoginAsLee();
        string[] categories = host.Call<IProcedureMasterManager, string[]>(session, s => s.Load().Select(c => c.Description).ToArray());
        // "All" comes first, followed by the provider's categories.
        Assert.Equal(new[] { "All", "Visits", "Vaccines" }, categories);

        Assert.Equal(new[] { "99214 Office visit est. high", "99213 Office visit est. moderate" },
            Search(session, new SearchCriteria { ServiceItemDescription = "Office" }));
    }

    [Fact]
    public void SearchTakesGroupsAlongWithItemsUnlessACategoryNarrowsIt()
    {
        Guid session = LoginAsLee();
        // The * in "F*u" acts as a wildcard, so both Flu items match. With no category set, the
        // FLUSHOT group is listed alongside plain items.
        Assert.Equal(new[] { "FLUSHOT Flu shot with administration", "90658 Flu vaccine" },
            Search(session, new SearchCriteria { ServiceItemDescription = "F*u" }));
        // Narrowing to a category lists its items 90658 and 90471 but not the FLUSHOT group.
        Assert.Equal(new[] { "90658 Flu vaccine", "90471 Immunization admin" },
            Search(session, new SearchCriteria { ServiceCategoryId = new Guid("7b000000-0000-0000-0000-000000000002") }));
        Assert.Equal(new[] { "99214 Office visit est. high", "99213 Office visit est. moderate" },
            Search(session, new SearchCriteria { ServiceItemId = "99", ServiceCategoryId = new Guid("7b000000-0000-0000-0000-000000000001") }));
    }

    [Fact]
    public void ServiceItemEnginePricesTheItemForTheEncountersPlaceOfService()
    {
        Guid session = LoginAsLee();
        // Only the encounter's location and billable time are supplied; the place of service and
        // the price follow from them.
        var encounter = new PatientEncounter { LocationId = MainStreet, BillableTimestamp = new DateTime(2026, 3, 1, 9, 0, 0) };
        Sim sim = Sims(session, new PatientProcedure { ServiceItemId = "99213", ProviderId = Lee }, encounter).Single();
        Assert.Equal("Office visit est. moderate", sim.Description);
        Assert.Equal("99213", sim.CPT4Code);
        Assert.Equal(Library, sim.SimLibraryId);
        Assert.Equal("11", sim.PlaceOfService);
        // For 99213 at MainStreet the item comes with place of service "11", price 120 and default
        // quantity 1.
        Assert.Equal(120m, sim.Price);
        Assert.Equal(1, sim.DefQuantity);
        Assert.False(sim.SimGroupMember);
    }

    [Fact]
    public void EachGroupMemberIsPricedAsItsOwnItemWithTheMembersQuantity()
    {
        Guid session = LoginAsLee();
        var encounter = new PatientEncounter { LocationId = MainStreet, BillableTimestamp = new DateTime(2026, 3, 1) };
        Sim[] sims = Sims(session, new PatientProcedure { ServiceItemId = "FLUSHOT", ProviderId = Lee }, encounter);
        // Each member comes back as an item of its own: 90658 with quantity 1 at 30, and 90471
        // with quantity 2 at 25 per unit.
        Assert.Equal(new[] { "90658 1 30", "90471 2 25" }, sims.Select(s => s.ServiceItemId + " " + s.DefQuantity + " " + s.Price.ToString("0")));
        Assert.True(sims.All(s => s.SimGroupMember));

        // A group with payer and location rows has the members of the rows that match.
        Sim forPayer = Sims(session, new PatientProcedure { ServiceItemId = "VISITPAY", ProviderId = Lee, PayerId = Payer }, encounter).Single();
        Assert.Equal("99213", forPayer.ServiceItemId);
        Assert.True(forPayer.SimGroupMember);
    }

    [Fact]
    public void FeeExceptionAndThePlaceOfServiceChooseThePrice()
    {
        Guid session = LoginAsLee();
        var encounter = new PatientEncounter { LocationId = MainStreet, BillableTimestamp = new DateTime(2026, 3, 1) };

        // The payer's exception at the Annex: its own price and modifier, and a facility place of
        // service, so the master's facility price applies.
        Sim excepted = Sims(session, new PatientProcedure { ServiceItemId = "99214", ProviderId = Lee, PayerId = Payer, LocationId = Annex }, encounter).Single();
        // 140 is kept as the non-facility price from the exception, and the exception also sets
        // the modifier. The exception's place of service "22" turns the charged Price into 100.
        Assert.Equal(140m, excepted.NonFacilityPrice);
        Assert.Equal("22", excepted.PlaceOfService);
        Assert.Equal("25", excepted.ModifierId1);
        Assert.Equal(100m, excepted.Price);

        // No place of service on the item: the location's; the practice derives the location from
        // the encounter's facility when it has one.
        Sim office = Sims(session, new PatientProcedure { ServiceItemId = "99214", ProviderId = Lee }, encounter).Single();
        Assert.Equal("11", office.PlaceOfService);
        // For 99214 with no payer or location, place of service "11" gives 150, while "22" below
        // gives 100. The place of service alone switches the price.
        Assert.Equal(150m, office.Price);
        // The encounter is changed in place, so every call after this also sees the Annex
        // facility, including the fault check.
        encounter.FacilityLocationId = Annex;
        Sim facility = Sims(session, new PatientProcedure { ServiceItemId = "99214", ProviderId = Lee }, encounter).Single();
        Assert.Equal("22", facility.PlaceOfService);
        Assert.Equal(100m, facility.Price);

        // A procedure without a ServiceItemId is refused with a fault.
        Assert.ThrowsAny<FaultException>(() => Sims(session, new PatientProcedure { ProviderId = Lee }, encounter));
    }

    [Fact]
    public void ProcedureChargeEngineAddsTheProcedureWithItsPendingCharge()
    {
        Guid session = LoginAsLee();
        var id = Guid.NewGuid();
        host.Call<IProcedureChargeEngine>(session, s => s.Add(new PatientProcedure
        {
            UniqId = id, PersonId = Smith, EncounterId = Encounter, ProviderId = Lee, LocationId = MainStreet, ServiceDate = new DateTime(2026, 3, 1),
            ServiceItemId = "99213", ServiceItemDesc = "Office visit est. moderate", Cpt4CodeId = "99213", Units = 1, Amount = 120m, DiagnosisCodeId1 = "I10"
        }, Guid.Empty));

        // The dictionary is keyed by UniqId. With false, Get leaves out rows marked deleted, as
        // the delete test shows.
        PatientProcedure added = host.Call<IPatientProcedureGet, Dictionary<Guid, PatientProcedure>>("PatientProcedureDataAccess", session, s => s.Get(Smith, false, Guid.Empty))[id];
        // Add fills in what the caller left out: the service item's library, the diagnosis library
        // for I10, and Guid.Empty for the unused second diagnosis.
        Assert.Equal(Library, added.ServiceItemLibId);
        Assert.Equal(new Guid("44444444-0000-0000-0000-000000000001"), added.DiagnosisCodeLibId1);
        Assert.Equal(Guid.Empty, added.DiagnosisCodeLibId2);
        // Enterprise and practice are the ones chosen at login. CreatedBy 7 matches created_by on
        // the pending charge checked below.
        Assert.Equal("00001 0001 N 7", added.EnterpriseId + " " + added.PracticeId + " " + added.SuppressBillingInd + " " + added.CreatedBy);
        Assert.Equal(new DateTime(2026, 3, 1), added.ServiceDate);
        Assert.Equal(120m, added.Amount);
        // Exactly one pending charge exists, linked to the procedure by uniq_id and to the
        // encounter by enc_id.
        Assert.Equal(1, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM pending_charges WHERE uniq_id = '" + id + "' AND enc_id = '" + Encounter + "' AND created_by = 7")));
    }

    [Fact]
    public void UpdateKeepsThePendingChargeAndDeleteMarksTheProcedureAndDropsIt()
    {
        Guid session = LoginAsLee();
        var id = Guid.NewGuid();
        var procedure = new PatientProcedure { UniqId = id, PersonId = Smith, EncounterId = Encounter, ServiceItemId = "99213", Units = 1, Amount = 120m };
        host.Call<IProcedureChargeEngine>(session, s => s.Add(procedure, Guid.Empty));

        // The stored copy is read back and changed, not the object first sent to Add.
        procedure = Procedure(session, id);
        procedure.Units = 2;
        procedure.Amount = 240m;
        host.Call<IProcedureChargeEngine>(session, s => s.Update(procedure, Guid.Empty));
        Assert.Equal(240m, Procedure(session, id).Amount);
        // The update changes the row but leaves a single pending charge rather than adding a
        // second.
        Assert.Equal(1, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM pending_charges WHERE uniq_id = '" + id + "'")));

        host.Call<IProcedureChargeEngine>(session, s => s.Delete(Smith, id, Guid.Empty));
        Assert.True(Procedure(session, id).DeleteIndicator);
        Assert.False(host.Call<IPatientProcedureGet, Dictionary<Guid, PatientProcedure>>("PatientProcedureDataAccess", session, s => s.Get(Smith, false, Guid.Empty)).ContainsKey(id));
        // Delete marks the procedure, hides it from Get and removes its pending charge.
        Assert.Equal(0, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM pending_charges WHERE uniq_id = '" + id + "'")));
    }

    [Fact]
    public void AProcedureWhoseChargeFailsIsRolledBack()
    {
        Guid session = LoginAsLee();
        var id = new Guid("7f000000-0000-0000-0000-000000000001");
        Assert.ThrowsAny<FaultException>(() => host.Call<IProcedureChargeEngine>(session,
            s => s.Add(new PatientProcedure { UniqId = id, PersonId = Smith, EncounterId = Encounter, ServiceItemId = "99213", Units = 1 }, Guid.Empty)));
        // After the fault no procedure with that id exists, so the procedure was not kept without
        // its charge.
        Assert.Null(Procedure(session, id));
    }
}
