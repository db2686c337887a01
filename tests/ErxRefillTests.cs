/*
 * Drives one pharmacy refill workflow end to end against the hosted services. A provider logs in,
 * loads one patient's chart into the session and works that chart's two pending refill requests.
 * The first request goes through drug-utilisation review, an override of its one interaction, an
 * audit row and an approval tied to that audit. The second is refused approval with no fills and
 * is then denied. Every call reuses the same session Guid, so the login and the loaded chart carry
 * over between calls. The database is then queried directly for the queued responses, statuses,
 * completed tasks, the renewal and the audit event.
 */
using System;
using System.Linq;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.ErxRefills;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

/// <summary>
/// Pharmacy refill requests and their drug-utilisation review through
/// ErxRefillManager, on the chart that ClinicalChartManager.LoadChart opened.
/// </summary>
[Collection("host")]
public class ErxRefillTests
{
    /// <summary>
    /// Ids of rows in the database that Host seeds: the patient whose chart is loaded, the
    /// medication the first request renews, the provider passed to Login and another Guid passed to
    /// Login.
    /// </summary>
    private static readonly Guid Rhea = new Guid("a2000000-0000-0000-0000-000000000001");
    private static readonly Guid Amoxicillin = new Guid("a2000000-0000-0000-0000-0000000000d1");
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");
    private static readonly Guid MainStreet = new Guid("11111111-0000-0000-0000-000000000001");
    /// <summary>
    /// Shared fixture: the "host" collection gives every test class in it one Host, so rows changed
    /// here stay visible to the collection's other tests.
    /// </summary>
    private readonly Host host;

    public ErxRefillTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Host resolves the service from the contract name without its leading I, here
    /// ErxRefillManager, and sends the session as a message header.
    /// </summary>
    private T Call<T>(Guid session, Func<IErxRefillManager, T> call)
    {
        return host.Call(session, call);
    }

    [Fact]
    public void RefillRequestsAreReviewedApprovedAndDenied()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("rxdoc", "ENC-rxdoc", "00001", "0001", MainStreet, Lee, "Europe/Oslo")));
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(Rhea)));

        // No patient is passed, so the count and the lists come from the chart that LoadChart put
        // in this session.
        Assert.Equal(2, Call(session, s => s.GetPendingRefillsCount()));
        RefillRequest[] pending = Call(session, s => s.GetPendingRefills().ToArray());
        Assert.Equal(new[] { "a2000000-0000-0000-0000-0000000000b1", "a2000000-0000-0000-0000-0000000000b2" }, pending.Select(r => r.RequestId.ToString()));
        DetailedRefillRequest details = Call(session, s => s.GetDetailedRefillRequest(pending[0]));
        Assert.Equal("Refill, Rhea: Amoxicillin 500 mg capsule, 30, 2 refills", details.PatientName + ": " + details.MedicationName + ", " + details.Quantity + ", " + details.Refills + " refills");

        // The medication to review is the one the request renews, its duration counted in days.
        PatientMedicationMobile medication = Call(session, s => s.GetMedicationToDurFromRefillRequest(pending[0]));
        Assert.Equal(Amoxicillin, medication.UniqueId);
        Assert.Equal(10, medication.Duration);

        // The criteria are built from the medication returned above, so the review runs on exactly
        // the drug that the request renews.
        var criteria = new DURCriteria { GcnSeqNo = medication.GCN_SeqNo, HiclSeqNo = medication.HICLSeqNo, NdcId = medication.NDC_ID, GenericName = "amoxicillin", UniqueId = medication.UniqueId, RenewParentId = medication.RenewParentId };
        DrugInteractionProblem[] problems = Call(session, s => s.PerformDrugUtilizationReview(criteria).ToArray());
        // The medication renewed is no duplicate of itself; warfarin interacts with it.
        DrugInteractionProblem interaction = problems.Single();
        Assert.Equal("DrugDrug Coumabrand", interaction.WarningType + " " + interaction.CauseText);
        Assert.Equal(new[] { "Benefit outweighs the risk", "Patient tolerated it before" }, Call(session, s => s.GetAuditOverrideList().ToArray()));
        // The override text is taken from the list just returned, and it reappears in the audit
        // row checked below.
        interaction.OverrideText = "Benefit outweighs the risk";
        // The returned audit id is passed to the approval below as MedicationDurAuditId, which
        // links the approval to this review.
        Guid audit = Call(session, s => s.SubmitDrugUtilizationReview(new[] { interaction }));
        Assert.Equal("Coumabrand Benefit outweighs the risk", host.Scalar("SELECT causative_agent || ' ' || override_text FROM dur_audit WHERE audit_id = '" + audit + "'"));

        RefillResult approved = Call(session, s => s.Approve(new ApprovedRefillRequest { Request = pending[0], Refills = 2, MedicationUniqueIdToRenew = Amoxicillin, MedicationDurAuditId = audit, Note = "OK" }));
        // The errors are joined into the assertion message, so a failed approval shows why it
        // failed.
        Assert.True(approved.Succeeded, string.Join("; ", approved.Errors));
        // A request approved without a fill is refused; it is denied then.
        Assert.Equal(new[] { "At least one fill must be approved." },
            Call(session, s => s.Approve(new ApprovedRefillRequest { Request = pending[1], Refills = 0, MedicationUniqueIdToRenew = Amoxicillin }).Errors));
        RefillResult denied = Call(session, s => s.Deny(new DeniedRefillRequest { Request = pending[1], Reason = enumSureScriptsDenyReason.ePATIENT_CONTACT_PRESCRIBER, Note = "Call us" }));
        Assert.True(denied.Succeeded, string.Join("; ", denied.Errors));

        // Each answer is queued as a RefillResponse to its request's message and completes its task;
        // the renewal is on today's encounter, the one encounter that the three answers made or found.
        Assert.Equal(2, host.Scalar("SELECT COUNT(*) FROM surescripts_msg_export WHERE msg_type = 'RefillResponse' AND status = 'P' AND (msg_xml LIKE '%<RelatesToMessageID>a20000000000000000000000000000a1<%<Approved%' OR msg_xml LIKE '%<RelatesToMessageID>a20000000000000000000000000000a2<%<Denied>%')"));
        // UNION ALL keeps both task flags, so the expected text holds the request statuses A and D
        // followed by the two tasks' Y flags.
        Assert.Equal("A D Y Y", host.Scalar("SELECT group_concat(x, ' ') FROM (SELECT status AS x FROM erx_refill_request WHERE person_id = '" + Rhea + "' UNION ALL SELECT task_completed FROM user_todo_list WHERE pat_acct_id = '" + Rhea + "')"));
        // date(..., 'localtime') compares calendar days only, so the time of day of the encounter
        // does not matter.
        Assert.Equal(1, host.Scalar("SELECT COUNT(*) FROM patient_medication m JOIN patient_encounter e ON e.enc_id = m.enc_id WHERE m.renew_parent_id = '" + Amoxicillin + "' AND date(e.enc_timestamp) = date('now', 'localtime')"));
        Assert.Equal(1, host.Scalar("SELECT COUNT(*) FROM patient_encounter WHERE person_id = '" + Rhea + "'"));
        Assert.Equal(0, Call(session, s => s.GetPendingRefillsCount()));
        // Handling the refill also recorded a MedicationPrinted audit event for this session, and
        // its details name the patient.
        Assert.Contains("Refill, Rhea", (string)host.Scalar("SELECT details FROM audit_events WHERE event_name = 'MedicationPrinted' AND session_id = '" + session + "'"));
    }
}
