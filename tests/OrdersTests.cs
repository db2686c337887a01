/*
 * Checks that viewing orders and results follows the user's lab permission. A permitted user loads
 * a chart and reads its orders, which logs one audit event. That user then reads its result panels
 * whole, by order, and filtered to abnormal results. A user without the permission sees
 * ViewAllowed as false and gets a fault from both services.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Common.Resulting;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.Orders.Ordering;
using Xunit;

[Collection("host")]
public class OrdersTests
{
    private static readonly Guid Quill = new Guid("66666666-0000-0000-0000-000000000004");
    private static readonly Guid LabOrder = new Guid("e4e4e4e4-0000-0000-0000-000000000015");
    private readonly Host host;

    public OrdersTests(Host host)
    {
        this.host = host;
    }

    private Guid Login(string login, string password)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login(login, password, "00001", "0001", Guid.Empty, new Guid("22222222-0000-0000-0000-000000000001"), "Europe/Oslo")));
        return session;
    }

    [Fact]
    public void OrdersAndResultsOfTheChart()
    {
        Guid session = Login("rdoc", "ENC-rdoc");
        // Orders and results are read from the chart loaded into this session; no patient is
        // passed to them.
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(Quill)));

        Assert.True(host.Call<IPatientOrderManager, PatientOrderSettings>(session, s => s.GetSettings()).ViewAllowed);
        Assert.Contains(LabOrder, host.Call<IPatientOrderManager, Guid[]>(session, s => s.Get().Select(o => o.OrderNumber).ToArray()));
        // Reading the orders logs exactly one OrdersViewed event for this session.
        Assert.Equal(1, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM audit_events WHERE event_name = 'OrdersViewed' AND session_id = '" + session + "'")));

        ReportedPanel[] all = host.Call<IPatientResultManager, ReportedPanel[]>(session, s => s.Get().ToArray());
        // Sorting makes the check independent of the order in which the panels come back.
        Assert.Equal(new[] { "GLU", "LIPID" }, all.Select(p => p.ObsBatteryID).OrderBy(b => b).ToArray());
        Assert.Equal(2, host.Call<IPatientResultManager, ReportedPanel[]>(session, s => s.Get(LabOrder).ToArray()).Length);

        // Abnormal results only: the lipid panel keeps its high cholesterol, the glucose panel goes.
        ReportedPanel[] abnormal = host.Call<IPatientResultManager, ReportedPanel[]>(session, s => s.Get(new ResultsFilter { AbnormalOnly = true }, ResultsMatchingMode.All).ToArray());
        Assert.Equal("LIPID", Assert.Single(abnormal).ObsBatteryID);
        Assert.Equal("CHOL", Assert.Single(abnormal[0].Results).ObservationID);
        // The chart's panel keeps both of its results.
        Assert.Equal(2, host.Call<IPatientResultManager, ReportedPanel[]>(session, s => s.Get().ToArray()).Single(p => p.ObsBatteryID == "LIPID").Results.Count);
    }

    [Fact]
    public void WithoutTheLabPermissionNoOrdersOrResults()
    {
        Guid nurse = Login("nurse", "ENC-nurse");
        Assert.False(host.Call<IPatientOrderManager, PatientOrderSettings>(nurse, s => s.GetSettings()).ViewAllowed);
        // The refusal reaches the client as a FaultException, not as an empty list.
        Assert.ThrowsAny<FaultException>(() => host.Call<IPatientOrderManager, Guid[]>(nurse, s => s.Get().Select(o => o.OrderNumber).ToArray()));
        Assert.ThrowsAny<FaultException>(() => host.Call<IPatientResultManager, ReportedPanel[]>(nurse, s => s.Get().ToArray()));
    }
}
