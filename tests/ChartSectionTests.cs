/*
 * Tests the clinical chart section readers for a session logged in as jdoe at practice 0001. Each
 * reader is resolved by its service name, such as "PatientEmailDataAccess", with its interface as
 * the contract. Each Get takes a person id and a flag. With false, the results are those of the
 * practice; with true, they span the practices of the enterprise but leave out another
 * enterprise's. Results come back as dictionaries keyed by Guid, except the extended data, which
 * is keyed by practice id. Vital signs are read as the latest set and as the full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.VitalSigns;
using GalraNo.DataAccess.ClinicalChart;
using Xunit;

[Collection("host")]
public class ChartSectionTests
{
    /// <summary>
    /// Smith has seeded rows in every section. Brown is used for the empty cases: no emails across
    /// the enterprise and no vital signs.
    /// </summary>
    private static readonly Guid Smith = new Guid("66666666-0000-0000-0000-000000000001");
    private static readonly Guid Brown = new Guid("66666666-0000-0000-0000-000000000002");
    private readonly Host host;

    public ChartSectionTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Every Get below takes only a person and a flag, so the practice that the results are limited
    /// to comes from this session's login at 00001/0001.
    /// </summary>
    private Guid Login()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret", "00001", "0001", Guid.Empty, new Guid("22222222-0000-0000-0000-000000000001"), "Europe/Oslo")));
        return session;
    }

    [Fact]
    public void ChartSectionsOfThePractice()
    {
        Guid session = Login();

        // Values.Single also asserts that Smith has exactly one email in the practice.
        PatientEmail email = host.Call<IPatientEmailGet, Dictionary<Guid, PatientEmail>>("PatientEmailDataAccess", session, s => s.Get(Smith, false)).Values.Single();
        Assert.Equal("Lab letter", email.Description);
        Assert.Equal(new DateTime(2026, 3, 1, 9, 0, 0), email.EncounterTimestamp);

        Assert.Equal("Discharge summary", host.Call<IPatientReportGet, Dictionary<Guid, PatientReport>>("PatientReportDataAccess", session, s => s.Get(Smith, false)).Values.Single().Description);

        // The extended data is keyed by practice id, so "0001" picks the row of the session's
        // practice.
        PatientExtended extended = host.Call<IPatientExtendedGet, Dictionary<string, PatientExtended>>("PatientExtendedDataAccess", session, s => s.Get(Smith, false))["0001"];
        Assert.Equal("A+", extended.BloodType);
        Assert.Equal("Mary", extended.EmergencyFirstName);

        PatientHistories history = host.Call<IPatientHistoriesGet, Dictionary<Guid, PatientHistories>>("PatientHistoriesDataAccess", session, s => s.Get(Smith, false)).Values.Single();
        Assert.Equal(PregnancyStatus.Unknown, history.PregnancyStatus);
        Assert.Equal(2, history.Gravid);
        Assert.True(history.Menopausal);

        PatientOrder order = host.Call<IPatientOrderGet, Dictionary<Guid, PatientOrder>>("PatientOrderDataAccess", session, s => s.Get(Smith, false)).Values.Single();
        Assert.Equal("Lipid panel", order.OrderDescription);
        Assert.Equal("Doe, Jane", order.SignoffPerson);
        Assert.Equal("Lee, Ann MD", order.OrderingProvider);
        Assert.Equal("Main Street", order.TestLocation);
        Assert.True(order.HasComments);

        // Blank display names are made from the template name.
        TemplateAudit audit = host.Call<ITemplateAuditGet, Dictionary<Guid, TemplateAudit>>("TemplateAuditDataAccess", session, s => s.Get(Smith, false)).Values.Single();
        // The audit's stored display name is blank, so "Vital Signs" is built from the template's
        // name.
        Assert.Equal("Vital Signs", audit.TemplateDisplayName);

        // The deleted report ('y') is left out.
        PatientEquipmentReport report = host.Call<IPatientEquipmentReportGet, Dictionary<Guid, PatientEquipmentReport>>("PatientEquipmentReportDataAccess", session, s => s.Get(Smith, false)).Values.Single();
        Assert.Equal("ECG", report.Description);
    }

    [Fact]
    public void EnterpriseChartSpansThePractices()
    {
        Guid session = Login();
        // Across the enterprise, Smith has two emails and two equipment reports, against one of
        // each in the practice.
        Assert.Equal(2, host.Call<IPatientEmailGet, Dictionary<Guid, PatientEmail>>("PatientEmailDataAccess", session, s => s.Get(Smith, true)).Count);
        Assert.Equal(2, host.Call<IPatientEquipmentReportGet, Dictionary<Guid, PatientEquipmentReport>>("PatientEquipmentReportDataAccess", session, s => s.Get(Smith, true)).Count);
        // Smith's order in another enterprise is left out.
        Assert.Equal(2, host.Call<IPatientOrderGet, Dictionary<Guid, PatientOrder>>("PatientOrderDataAccess", session, s => s.Get(Smith, true)).Count);
        // Dictionary order is not part of the result, so the names are sorted before they are
        // compared.
        Assert.Equal(new[] { "Progress Note", "Vital Signs" }, host.Call<ITemplateAuditGet, Dictionary<Guid, TemplateAudit>>("TemplateAuditDataAccess", session, s => s.Get(Smith, true)).Values.Select(a => a.TemplateDisplayName).OrderBy(n => n).ToArray());
        Assert.Empty(host.Call<IPatientEmailGet, Dictionary<Guid, PatientEmail>>("PatientEmailDataAccess", session, s => s.Get(Brown, true)));
    }

    [Fact]
    public void LatestAndAllVitalSigns()
    {
        Guid session = Login();
        // The latest set is Smith's reading of 1 March 2026 at 09:05, temperature in Fahrenheit.
        VitalSigns latest = host.Call<IPatientVitalSignsDataAccess, VitalSigns>("PatientVitalSignsDataAccess", session, s => s.GetLatestVitalSigns(Smith));
        Assert.Equal(175, latest.Weight);
        Assert.Equal(118, latest.SystolicBloodPressure);
        Assert.Equal(98.6, latest.Tempurature);
        Assert.Equal(TempuratureUnits.Fahrenheit, latest.TempuratureUnits);
        Assert.Equal(new DateTime(2026, 3, 1, 9, 5, 0), latest.MeasurementDate);

        VitalSigns[] all = host.Call<IPatientVitalSignsDataAccess, VitalSigns[]>("PatientVitalSignsDataAccess", session, s => s.GetVitalSigns(Smith).ToArray());
        // The full list is compared in order: its first entry has the same weight (175) as the
        // latest set, and the second carries the 80 diastolic pressure.
        Assert.Equal(new double[] { 175, 180 }, all.Select(v => v.Weight).ToArray());
        Assert.Equal(80, all[1].DiastolicBloodPressure);

        // A person with no readings gives null from GetLatestVitalSigns, not an empty object or a
        // fault.
        Assert.Null(host.Call<IPatientVitalSignsDataAccess, VitalSigns>("PatientVitalSignsDataAccess", session, s => s.GetLatestVitalSigns(Brown)));
    }
}
