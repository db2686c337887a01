/*
 * Exercises the patient-allergy and allergy-master services through the Host that xUnit hands to
 * every class in the "host" collection, whose tests run one at a time rather than in parallel.
 * Each test logs a fresh session in and loads a chart, so every later call on that session Guid
 * acts on that chart. Results are checked both through the service contracts and by reading tables
 * such as patient_allergy, audit_events, sig_events and dur_audit directly with Host.Scalar.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.AllergyMaster;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

[Collection("host")]
public class PatientAllergyTests
{
    /// <summary>
    /// Fixed ids the tests expect the database to hold: the default chart's person, that person's
    /// encounter for today, and the two ids passed to Login.
    /// </summary>
    private static readonly Guid Alder = new Guid("a3000000-0000-0000-0000-000000000001");
    /// <summary>
    /// The encounter a new allergy on the default chart is expected to land on.
    /// </summary>
    private static readonly Guid TodaysEncounter = new Guid("a3000000-0000-0000-0000-0000000000e1");
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");
    private static readonly Guid MainStreet = new Guid("11111111-0000-0000-0000-000000000001");
    private readonly Host host;

    public PatientAllergyTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Logs a new session in with fixed credentials, then loads the chart of personId, or of the
    /// default person when it is null. Both calls must return true or the test fails here, before
    /// any allergy call is made.
    /// </summary>
    private Guid OpenChart(Guid? personId = null)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("adoc", "ENC-adoc", "00001", "0001", MainStreet, Lee, "Europe/Oslo")));
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(personId ?? Alder)));
        return session;
    }

    /// <summary>
    /// Runs one scalar query through the host and converts the result to int, so the query must
    /// yield a single numeric value such as a COUNT(*).
    /// </summary>
    private int Count(string sql)
    {
        return Convert.ToInt32(host.Scalar(sql));
    }

    /// <summary>
    /// includeResolved false leaves resolved allergies out, as the test shows when a resolved entry
    /// drops off the active list.
    /// </summary>
    private PatientAllergyMobile[] List(Guid session, bool includeResolved)
    {
        return host.Call<IPatientAllergyManager, PatientAllergyMobile[]>(session, s => s.Get(includeResolved).ToArray());
    }

    /// <summary>
    /// Sorting the descriptions keeps the string independent of service order. Comparing both
    /// halves at once checks that the list and the summary count agree, e.g. "Latex,
    /// Sulfamethoxazole / 2".
    /// </summary>
    private string Active(Guid session)
    {
        // The open chart's active allergies, and the chart summary's count of them
        return string.Join(", ", List(session, false).Select(a => a.Description).OrderBy(d => d)) + " / "
            + host.Call<IClinicalChartManager, int>(session, s => s.GetSummary().UnresolvedAllergiesCount);
    }

    /// <summary>
    /// Builds a minimal allergy with today's onset for personId, or the default person.
    /// acceptDuplicate true lets an allergy already on today's encounter be added again, as the
    /// second add of 4201 shows.
    /// </summary>
    private PatientAllergyAddResultMobile Add(Guid session, string allergyId, int typeId, bool acceptDuplicate, Guid? personId = null)
    {
        var allergy = new PatientAllergyMobile { PersonId = personId ?? Alder, AllergyId = allergyId, AllergyTypeId = typeId, DateOnset = DateTime.Today };
        return host.Call<IPatientAllergyManager, PatientAllergyAddResultMobile>(session, s => s.Add(allergy, acceptDuplicate));
    }

    [Fact]
    public void SettingsListAddUpdateDeleteAndReview()
    {
        Guid session = OpenChart();
        PatientAllergySettings settings = host.Call<IPatientAllergyManager, PatientAllergySettings>(session, s => s.GetSettings());
        // Reactions and severities come from fixed lookup data, in this order.
        Assert.Equal(new[] { "Hives", "Wheezing" }, settings.Reactions.Select(r => r.Description));
        Assert.Equal(new[] { "Mild", "Severe" }, settings.Severities.Select(r => r.Description));
        // The logged-in user needs every permission for the add, update and delete steps below.
        Assert.True(settings.AddAllowed && settings.UpdateAllowed && settings.DeleteAllowed && settings.ViewAllowed);
        Assert.Equal("Main Street", settings.CurrentLocationName);
        // The chart starts with two allergies but only one active: with resolved ones it lists
        // Latex and Peanuts, without them only Latex, and the summary count is 1.
        Assert.Equal("Latex, Peanuts", string.Join(", ", List(session, true).Select(a => a.Description).OrderBy(d => d)));
        Assert.Equal("Latex / 1", Active(session));

        // A new allergy goes on today's encounter and is checked against the chart's medications.
        PatientAllergyAddResultMobile added = Add(session, "4001", 1, false);
        Assert.True(added.SuccessFlag);
        // Single() also asserts that exactly one drug-interaction warning came back.
        Assert.Equal("Allergy to drug interaction - sulfamethoxazole sodium", added.DrugInteractionProblems.Single().Warning);
        Assert.Equal(1, Count("SELECT COUNT(*) FROM patient_allergy WHERE allergy_id = '4001' AND allergy_type_id = 1 AND enc_id = '" + TodaysEncounter + "'"));
        Assert.Equal("Latex, Sulfamethoxazole / 2", Active(session));

        // A drug class is added as its base ingredients; one already on today's encounter is refused unless accepted.
        PatientAllergyAddResultMobile refused = Add(session, "4201", 2, false);
        // The class 4201 expands to ingredients that include 4001, already on today's encounter.
        // Without acceptance the add fails, and the message names the clashing ingredient.
        Assert.False(refused.SuccessFlag);
        Assert.Equal("Sulfamethoxazole", refused.ResponseMessage);
        Assert.True(Add(session, "4201", 2, true).SuccessFlag);
        // Once accepted, both ingredients are added, so Sulfamethoxazole appears twice and the
        // active count goes from 2 to 4.
        Assert.Equal("Latex, Sulfadiazine, Sulfamethoxazole, Sulfamethoxazole / 4", Active(session));

        // First picks one of the two 4001 entries. Both were added this session on today's
        // encounter, so either one is editable.
        PatientAllergyMobile resolved = List(session, false).First(a => a.AllergyId == "4001");
        Assert.Equal(TodaysEncounter, resolved.EncounterId);
        Assert.False(resolved.IsReadOnly);
        resolved.RxnDesc = "Hives";
        // A resolve date should take the entry off the active list.
        resolved.DateResolved = DateTime.Today;
        host.Call<IPatientAllergyManager>(session, s => s.Update(resolved));
        // date_resolved is stored as yyyyMMdd text, so the reaction and date joined by a space
        // must match this string exactly.
        Assert.Equal("Hives " + DateTime.Today.ToString("yyyyMMdd"), host.Scalar("SELECT rxn_desc || ' ' || date_resolved FROM patient_allergy WHERE uniq_id = '" + resolved.UniqueId + "'"));
        // Resolving one Sulfamethoxazole entry drops the count from 4 to 3.
        Assert.Equal("Latex, Sulfadiazine, Sulfamethoxazole / 3", Active(session));

        // 4003 is the Sulfadiazine the class expanded to; Single fails if more than one exists.
        Guid sulfadiazine = List(session, false).Single(a => a.AllergyId == "4003").UniqueId;
        host.Call<IPatientAllergyManager>(session, s => s.Delete(sulfadiazine, "Entered in error"));
        // The delete takes a reason and is expected to remove the row outright.
        Assert.Equal(0, Count("SELECT COUNT(*) FROM patient_allergy WHERE uniq_id = '" + sulfadiazine + "'"));
        Assert.Equal("Latex, Sulfamethoxazole / 2", Active(session));

        // Reviews every allergy, resolved ones included. Each must then carry the logged-in user's
        // name as reviewer.
        host.Call<IPatientAllergyManager>(session, s => s.ReviewAll(List(session, true)));
        Assert.All(List(session, true), a => Assert.Equal("Ivy  Doe", a.WhoReviewed));
        // Distinct event names are sorted and joined, so each of these four names must have at
        // least one audit row in this session.
        Assert.Equal("AllergyAdded AllergyRemoved AllergyResolved AllergyViewAll", host.Scalar("SELECT group_concat(event_name, ' ') FROM (SELECT DISTINCT event_name FROM audit_events WHERE session_id = '" + session + "' AND event_name LIKE 'Allergy%' ORDER BY event_name)"));
        // Only the resolve raised a significant event, and exactly once.
        Assert.Equal(1, Count("SELECT COUNT(*) FROM sig_events WHERE event_name = 'AllergyResolved' AND session_id = '" + session + "'"));
    }

    [Fact]
    public void AlertAuditsOverrideReasonsAndAnAllergyTheChartDoesNotHold()
    {
        Guid session = OpenChart();
        // The override reasons are a fixed list, in this order.
        Assert.Equal(new[] { "Benefit outweighs the risk", "Patient tolerated it before" },
            host.Call<IPatientAllergyManager, string[]>(session, s => s.GetAuditOverrideList().ToArray()));

        // The cancel audit's returned id is expected to equal the chart person's id, and the next
        // line reads the row back by that id.
        Assert.Equal(Alder, host.Call<IPatientAllergyManager, Guid>(session, s => s.CreateDURAllergyCancelAudit("4001", "Patient declined")));
        // Event type, creator, causative agent and reason are joined by spaces. The agent is the
        // allergy id passed in.
        Assert.Equal("10 40 4001 Patient declined", host.Scalar("SELECT event_type_id || ' ' || created_by || ' ' || causative_agent || ' ' || override_text FROM dur_audit WHERE audit_id = '" + Alder + "'"));

        // A drug-allergy problem carrying an override reason, shaped like one the review would
        // report.
        var problem = new DrugInteractionProblem { WarningType = WarningType.DrugAllergy, EventType = EventType.DrugAllergy, Cause = "sulfamethoxazole sodium", CauseText = "sulfamethoxazole sodium", OverrideText = "Benefit outweighs the risk" };
        DURAuditInformation audit = host.Call<IPatientAllergyManager, DURAuditInformation>(session, s => s.CreateDURAudit(new[] { problem }));
        // With a single drug-allergy problem, the mask equals that warning type's integer value.
        Assert.Equal((int)WarningType.DrugAllergy, audit.AuditMask);
        Assert.Equal("Benefit outweighs the risk", host.Scalar("SELECT override_text FROM dur_audit WHERE audit_id = '" + audit.AuditId + "'"));

        // An allergy whose UniqueId the chart doesn't hold; updating it must surface on the client
        // as a FaultException.
        var foreign = new PatientAllergyMobile { PersonId = Alder, UniqueId = Guid.NewGuid(), AllergyId = "A4001", AllergyTypeId = 4 };
        Assert.ThrowsAny<FaultException>(() => host.Call<IPatientAllergyManager>(session, s => s.Update(foreign)));
    }

    [Fact]
    public void AllergyMasterSearchAndBaseIngredients()
    {
        // Allergy-master lookups are made on a new session Guid that was never logged in.
        Guid session = Guid.NewGuid();
        // The tests expect true to match only at the start of a description and false anywhere in
        // it, both ignoring case. So "sulfa"/true finds both sulfonamides, "METHOX"/false finds
        // 4001, and "methox"/true finds nothing.
        Assert.Equal(new[] { "Sulfadiazine", "Sulfamethoxazole" }, host.Call<IAllergyMasterManager, string[]>(session, s => s.Search("sulfa", true).Select(a => a.Description).ToArray()));
        Assert.Equal(new[] { "4001 1" }, host.Call<IAllergyMasterManager, string[]>(session, s => s.Search("METHOX", false).Select(a => a.AllergyId + " " + a.LegacyAllergyTypeId).ToArray()));
        Assert.Empty(host.Call<IAllergyMasterManager, AllergyMaster[]>(session, s => s.Search("methox", true).ToArray()));

        // A class entry built in memory. Its base ingredients come back ordered by description,
        // not by id, so 4003 comes before 4001.
        var sulfonamides = new AllergyMaster { AllergyId = "4201", LegacyAllergyTypeId = 2, Description = "Sulfonamide antibacterials" };
        Assert.Equal(new[] { "4003 Sulfadiazine", "4001 Sulfamethoxazole" },
            host.Call<IAllergyMasterManager, string[]>(session, s => s.GetBaseIngredients(sulfonamides).Select(a => a.AllergyId + " " + a.Description).ToArray()));
    }

    [Fact]
    public void AnAllergyAddedOnTheEncounterItMakesIsListed()
    {
        Guid yoon = new Guid("a0000000-0000-0000-0000-000000000002");
        Guid session = OpenChart(yoon);
        // The two adds leave exactly one encounter for this person, so the second reuses the
        // encounter the first one used, and both allergies are listed.
        Assert.True(Add(session, "4003", 1, false, yoon).SuccessFlag);
        Assert.True(Add(session, "4001", 1, false, yoon).SuccessFlag);
        Assert.Equal(2, List(session, false).Length);
        Assert.Equal(1, Count("SELECT COUNT(*) FROM patient_encounter WHERE person_id = '" + yoon + "'"));
    }

    [Fact]
    public void AnAllergyOnALockedEncounterIsNotDeleted()
    {
        Guid liv = new Guid("a7000000-0000-0000-0000-000000000003");
        Guid session = OpenChart(liv);
        Assert.True(Add(session, "4003", 1, false, liv).SuccessFlag);
        // Locks the encounter directly in the database, then reloads the chart so the session sees
        // the lock.
        host.Execute("UPDATE patient_encounter SET locked_ind = 'Y' WHERE person_id = '" + liv + "'");
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(liv)));
        PatientAllergyMobile locked = List(session, false).Single();
        Assert.True(locked.IsReadOnly);
        // Delete doesn't throw on the read-only allergy; the row count staying at 1 shows it was
        // left in place.
        host.Call<IPatientAllergyManager>(session, s => s.Delete(locked.UniqueId, "Entered in error"));
        Assert.Equal(1, Count("SELECT COUNT(*) FROM patient_allergy WHERE person_id = '" + liv + "'"));
    }
}
