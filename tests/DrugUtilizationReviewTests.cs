/*
 * Drives the drug utilization review engine through the host. The patient's chart is placed
 * straight into the session context instead of being loaded by a service call. Tests build
 * criteria for one drug and run a review, an allergy check or a diagnosis check under a session.
 * They compare the returned problems' types, severities and texts with the reference data in the
 * database. The last test logs in and checks the audit rows by reading dur_audit directly.
 */
using System;
using System.Linq;
using System.ServiceModel.Channels;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.EHR;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Engine.DrugUtilizationReview;
using GalraNo.iFX.Server.SessionManagement;
using Xunit;

/// <summary>
/// Shares the "host" collection's Host and doesn't run in parallel with the other classes in it.
/// </summary>
[Collection("host")]
public class DrugUtilizationReviewTests
{
    private static readonly Guid Patient = new Guid("d1d1d1d1-0000-0000-0000-000000000001");
    private static readonly Guid Elder = new Guid("d1d1d1d1-0000-0000-0000-000000000002");
    /// <summary>
    /// Passed to Login, and then to GetAuditOverrideList as the same id.
    /// </summary>
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");

    private readonly Host host;

    public DrugUtilizationReviewTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// A session whose open chart is the given one, as the chart manager leaves it after loading.
    /// </summary>
    private static Guid OpenChart(PatientAllergy[] allergies, params PatientMedication[] medications)
    {
        var session = Guid.NewGuid();
        // SessionManager.FromMessage finds the session through the id in these SOAP 1.1 headers.
        // So the context it returns belongs to this session id, and later calls under that id see
        // the chart.
        var headers = new MessageHeaders(MessageVersion.Soap11);
        headers.Add(MessageHeader.CreateHeader(SessionManager.HeaderName, SessionManager.HeaderNamespace, session));
        // Diagnosis is set to an empty array rather than left null.
        SessionManager.FromMessage(headers).GetContext<ClinicalContext>().Chart = new ClinicalChart
        {
            Medications = medications,
            Allergies = allergies,
            Diagnosis = new PatientDiagnosis[0],
        };
        return session;
    }

    private static Guid OpenPatientsChart()
    {
        // The second medication has the same GCN and HICL numbers as the amoxicillin criteria
        // (5001 and 601), and the review reports it as a duplicate. The first gives the drug-drug
        // problem.
        return OpenChart(new[] { new PatientAllergy { AllergyId = "7000", AllergyTypeId = 1, Description = "Penicillins" } },
            new PatientMedication { UniqueId = Guid.NewGuid(), RenewParentId = Guid.NewGuid(), NDC_ID = "00001000011", GCN_SeqNo = 5011, HICLSeqNo = 611, BrandName = "Coumabrand" },
            new PatientMedication { UniqueId = Guid.NewGuid(), RenewParentId = Guid.NewGuid(), NDC_ID = "00001000003", GCN_SeqNo = 5001, HICLSeqNo = 601, BrandName = "Amoxbrand" });
    }

    /// <summary>
    /// Age in days counts 365 per year, so 70 years gives 25550 days. Each call gets new unique and
    /// renew-parent ids.
    /// </summary>
    private static DURCriteria Amoxicillin(Guid person, int ageInYears)
    {
        return new DURCriteria
        {
            PersonId = person, GcnSeqNo = 5001, HiclSeqNo = 601, NdcId = "00001000001", GenericName = "amoxicillin", GenericIndicator = true,
            UniqueId = Guid.NewGuid(), RenewParentId = Guid.NewGuid(), PatientAgeInYears = ageInYears, PatientAgeInDays = ageInYears * 365
        };
    }

    private DrugInteractionProblem[] Review(Guid session, DURCriteria criteria)
    {
        // Turns the problems into an array inside the call, before the result leaves it.
        return host.Call<IDrugUtilizationReviewEngine, DrugInteractionProblem[]>(session, s => s.PerformDrugUtilizationReview(criteria).ToArray());
    }

    [Fact]
    public void ReviewFindsEveryProblemOfTheDrugOrderedBySeverity()
    {
        // Age 70 is past the 65 that the geriatric test shows raises no precaution, so a
        // precaution appears here.
        DrugInteractionProblem[] problems = Review(OpenPatientsChart(), Amoxicillin(Patient, 70));

        // Problems come in rising severity, 0, 0, 1, 2, 2; within one level the expected order is
        // the engine's.
        Assert.Equal(new[] { "IneffectiveMedAlert 0 Ineffective: No response", "GeriatricPrecaution 0 amoxicillin", "DrugAllergy 1 Penicillins", "DrugDrug 2 Coumabrand", "DrugDuplicate 2 Amoxbrand" },
            problems.Select(p => p.WarningType + " " + p.SeverityLevel + " " + p.CauseText));
        // Index 2 is the allergy, given the order asserted above.
        DrugInteractionProblem allergy = problems[2];
        Assert.Equal("Drug to allergy interaction - Penicillins", allergy.Warning);
        Assert.Equal("7000", allergy.Cause);
        Assert.True(problems[4].IsRequired);
    }

    [Fact]
    public void DrugInteractionNamesTheAffectedDrugAndCarriesItsMonograph()
    {
        // At age 40 no geriatric precaution arises; only the drug-drug problem is examined.
        DrugInteractionProblem interaction = Review(OpenPatientsChart(), Amoxicillin(Patient, 40)).Single(p => p.WarningType == WarningType.DrugDrug);

        Assert.Equal(EventType.DrugDrug, interaction.EventType);
        Assert.Equal("Drug interaction WARFARIN/AMOXICILLIN (INF), severity level 2", interaction.Warning);
        Assert.Equal("Severe interaction: AMOXICILLIN may increase the effects of WARFARIN. Use together only with close monitoring.", interaction.WarningDetail);
        Assert.Equal("Warfarin and penicillins", interaction.MonographTitle);
        // The monograph text keeps its blank line and trailing spaces as stored.
        Assert.Equal("Penicillins may raise the INR. \n\nMonitor the INR. ", interaction.MonographText);
    }

    [Fact]
    public void GeriatricPrecautionStartsAboveTheGeriatricAge()
    {
        Guid session = OpenChart(new PatientAllergy[0]);
        // The chart has no medications or allergies, so only age can raise a problem. Age 65 gives
        // none and 66 gives one, so the precaution starts only after 65 years.
        Assert.Empty(Review(session, Amoxicillin(Elder, 65)));

        DrugInteractionProblem precaution = Review(session, Amoxicillin(Elder, 66)).Single();
        Assert.Equal("Use amoxicillin with caution in elderly patients.\nOrgan systems: renal, neurologic.", precaution.Warning);
        Assert.Equal("Adjust the dose to renal function.", precaution.WarningDetail);
    }

    [Fact]
    public void AnActiveUnknownDrugWithoutAStopDateRaisesItsStoredAlert()
    {
        // The chart's only medication has a non-numeric NDC id and no stop date.
        Guid session = OpenChart(new PatientAllergy[0], new PatientMedication { UniqueId = Guid.NewGuid(), RenewParentId = Guid.NewGuid(), NDC_ID = "UDM0001", BrandName = "Herbal tea" });
        // Age 65 keeps the geriatric precaution away, so the single problem is the drug's stored
        // alert.
        DrugInteractionProblem alert = Review(session, Amoxicillin(Elder, 65)).Single();
        Assert.Equal(WarningType.UDMAlert + " Herbal tea", alert.WarningType + " " + alert.CauseText);
    }

    [Fact]
    public void NewAllergyIsCheckedAgainstTheActiveMedications()
    {
        Guid session = OpenPatientsChart();
        // Preferences are fetched within the same call and passed to the check.
        DrugInteractionProblem[] problems = host.Call<IDrugUtilizationReviewEngine, DrugInteractionProblem[]>(session,
            s => s.PerformAllergyToDrugCheck(new[] { new DURAllergyCriteria { PersonId = Patient, AllergyTypeId = 1, AllergyId = "7000" } }, s.GetDURPreferences()).ToArray());

        // Only amoxicillin matches the Penicillins allergy; the other medication raises nothing.
        DrugInteractionProblem problem = problems.Single();
        Assert.Equal("Allergy to drug interaction - amoxicillin", problem.Warning);
        // The message's XML carries the detail's line break as a plain newline.
        Assert.Equal("A current medication contains amoxicillin, to which the patient is allergic.\nDirect match: the patient is allergic to an ingredient of the drug", problem.WarningDetail);
    }

    [Fact]
    public void DiagnosisIsCheckedAgainstThePatientsMedications()
    {
        var diagnosis = new PatientDiagnosis { PersonId = Patient, Icd9cmCodeId = "401.9", UserDescription = "Hypertension" };
        // No chart is placed in this fresh session. Only the diagnosis is given, and the problem
        // found names a medication that none of the test charts hold.
        DrugInteractionProblem problem = host.Call<IDrugUtilizationReviewEngine, DrugInteractionProblem[]>(Guid.NewGuid(),
            s => s.PerformContraindicationsCheckForAllMeds(diagnosis, s.GetDURPreferences()).ToArray()).Single();

        Assert.Equal(WarningType.DrugCondition, problem.WarningType);
        Assert.Equal("Sudabrand Rx", problem.CauseText);
        Assert.True(problem.Display);
        Assert.Equal("Relative contraindication: use Sudabrand with caution, because Hypertension exists.", problem.WarningDetail);
    }

    [Fact]
    public void OverrideReasonsAndAuditsAreRecorded()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret", "00001", "0001", Guid.Empty, Lee, "Europe/Oslo")));
        Assert.Equal(new[] { "Benefit outweighs the risk", "Patient tolerated it before" },
            host.Call<IDrugUtilizationReviewEngine, string[]>(session, s => s.GetAuditOverrideList(Lee).ToArray()));

        // The second problem has neither cause text nor override text.
        var problems = new[]
        {
            new DrugInteractionProblem { WarningType = WarningType.DrugDrug, EventType = EventType.DrugDrug, Cause = "5011", CauseText = "Coumabrand", OverrideText = "Benefit outweighs the risk" },
            new DrugInteractionProblem { WarningType = WarningType.DrugDuplicate, EventType = EventType.DrugDuplicate, Cause = "5001" },
        };
        DURAuditInformation audit = host.Call<IDrugUtilizationReviewEngine, DURAuditInformation>(session, s => s.CreateDURAudit(problems, Guid.Empty));
        Assert.Equal(5, audit.AuditMask);
        // Joins the audit rows in event type order. IFNULL turns missing values into empty
        // strings, which is why the second row reads "3" followed by two spaces.
        Assert.Equal("1 Coumabrand Benefit outweighs the risk, 3  ", host.Scalar("SELECT group_concat(event_type_id || ' ' || IFNULL(causative_agent, '') || ' ' || IFNULL(override_text, ''), ', ') FROM (SELECT * FROM dur_audit WHERE audit_id = '" + audit.AuditId + "' ORDER BY event_type_id)"));

        // The cancel audit returns the criteria's person id, and its dur_audit row is stored with
        // that id as audit_id.
        Guid cancel = host.Call<IDrugUtilizationReviewEngine, Guid>(session, s => s.CreateDURCancelAudit(Amoxicillin(Elder, 70), "Patient declined", Guid.Empty));
        Assert.Equal(Elder, cancel);
        Assert.Equal("10 7 amoxicillin Rx Cancelled in DUR Patient declined", host.Scalar("SELECT event_type_id || ' ' || created_by || ' ' || causative_agent || ' ' || event_text || ' ' || override_text FROM dur_audit WHERE audit_id = '" + Elder + "'"));
    }
}
