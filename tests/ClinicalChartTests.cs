/*
 * Tests the chart manager for sessions logged in as cdoc at practice 0001. LoadChart must be
 * called on a session before GetSummary, which reports on the chart that this session loaded.
 * Loading also writes one ChartAccessed row to audit_events and one to sig_events for the session.
 * EditMode and ReadOnlyMode work per session and per person: while one session holds a chart for
 * editing, other sessions see it as read-only.
 */
using System;
using System.Linq;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.ElectronicContentLib;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

[Collection("host")]
public class ClinicalChartTests
{
    private static readonly Guid Quill = new Guid("66666666-0000-0000-0000-000000000004");
    private static readonly Guid Yates = new Guid("66666666-0000-0000-0000-000000000005");
    private static readonly Guid Dora = new Guid("dddddddd-0000-0000-0000-000000000001");
    private readonly Host host;

    public ClinicalChartTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Each call makes a new, independent session, so calling it twice gives the editor and the
    /// other session in the locking test.
    /// </summary>
    private Guid Login()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("cdoc", "ENC-cdoc", "00001", "0001", Guid.Empty, new Guid("22222222-0000-0000-0000-000000000001"), "Europe/Oslo")));
        return session;
    }

    [Fact]
    public void OpenChartAndSummary()
    {
        Guid session = Login();
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(Quill)));
        ClinicalChartSummary summary = host.Call<IClinicalChartManager, ClinicalChartSummary>(session, s => s.GetSummary());

        // The stopped medication and the other practice's are not active.
        Assert.Equal(1, summary.ActiveMedicationsCount);
        Assert.False(summary.ReadOnlyMode);
        Assert.True(summary.ViewMedicationsAllowed);
        // Host.Scalar runs raw SQL on the host's database. The session Guid's text form is matched
        // against session_id, so exactly one row is expected for this session in each table.
        Assert.Equal(1, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM audit_events WHERE event_name = 'ChartAccessed' AND session_id = '" + session + "'")));
        Assert.Equal(1, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM sig_events WHERE event_name = 'ChartAccessed' AND session_id = '" + session + "'")));
    }

    [Fact]
    public void TheChartHoldsThePatientsDocumentsAndImages()
    {
        Guid session = Login();
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(Dora)));
        ClinicalChartSummary summary = host.Call<IClinicalChartManager, ClinicalChartSummary>(session, s => s.GetSummary());

        // The chart is of the session's practice: its EHR document and image, and the ICS document not deleted.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { summary.EhrDocumentsCount, summary.EhrImagesCount, summary.IcsDocumentsCount });
        PatientDocument docs = host.Call<IElectronicContentLibManager, PatientDocument>(session, s => s.GetPatientDocs(Dora));
        // The three lists of the patient's documents (EHR documents, EHR images and ICS documents)
        // each hold the one item counted in the summary.
        Assert.Equal(new[] { "Visit note", "Wound photo", "Card front" }, new[] { docs.EHRPatDocs.Single().Description, docs.EHRPatImg.Single().Description, docs.ICSPatDocs.Single().Description });
    }

    [Fact]
    public void ChartIsReadOnlyToOthersWhileOneSessionEditsIt()
    {
        Guid editor = Login();
        Guid other = Login();
        // Before anyone edits the chart, it is not read-only to the other session.
        Assert.False(host.Call<IClinicalChartManager, bool>(other, s => s.ReadOnlyMode(Yates)));

        // Asking again for edit mode from the session that already holds it still succeeds.
        Assert.True(host.Call<IClinicalChartManager, bool>(editor, s => s.EditMode(Yates)));
        Assert.True(host.Call<IClinicalChartManager, bool>(editor, s => s.EditMode(Yates)));
        // While the editor holds the chart, the other session is refused edit mode and sees the
        // chart as read-only; the editor itself does not.
        Assert.False(host.Call<IClinicalChartManager, bool>(other, s => s.EditMode(Yates)));
        Assert.True(host.Call<IClinicalChartManager, bool>(other, s => s.ReadOnlyMode(Yates)));
        Assert.False(host.Call<IClinicalChartManager, bool>(editor, s => s.ReadOnlyMode(Yates)));

        // The summary's ReadOnlyMode follows the same lock: it is true for the other session and
        // false for the editor, after each has loaded the chart.
        host.Call<IClinicalChartManager, bool>(other, s => s.LoadChart(Yates));
        Assert.True(host.Call<IClinicalChartManager, ClinicalChartSummary>(other, s => s.GetSummary()).ReadOnlyMode);
        host.Call<IClinicalChartManager, bool>(editor, s => s.LoadChart(Yates));
        Assert.False(host.Call<IClinicalChartManager, ClinicalChartSummary>(editor, s => s.GetSummary()).ReadOnlyMode);
    }
}
