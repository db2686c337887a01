/*
 * Checks what SavePhoneCall has already done when it faults on the document licence. Each save is
 * expected to fail, and the test then looks at the encounters and documents left behind.
 * TodaysEncounters counts the person's encounters stamped today in local time, using SQLite's date
 * functions, to show whether a save created an encounter.
 */
using System;
using System.ServiceModel;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.ElectronicContentLib;
using GalraNo.Contract.Mobile.PhoneCalls;
using GalraNo.Contract.Mobile.UserSecurity;
using Xunit;

[Collection("host")]
public class PhoneCallTests
{
    private static readonly Guid Fone = new Guid("a5000000-0000-0000-0000-000000000001");
    private readonly Host host;

    public PhoneCallTests(Host host)
    {
        this.host = host;
    }

    private void OpenChart(Guid session)
    {
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(Fone)));
    }

    private string Save(Guid session)
    {
        // Returns the fault's message; ThrowsAny also accepts exceptions derived from
        // FaultException.
        return Assert.ThrowsAny<FaultException>(() => host.Call<IPhoneCallManager, EHRPatientDocument>(session, s => s.SavePhoneCall("Called about the results"))).Message;
    }

    private int TodaysEncounters()
    {
        return Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM patient_encounter WHERE person_id = '" + Fone + "' AND date(enc_timestamp) = date('now', 'localtime')"));
    }

    [Fact]
    public void SavePhoneCallStopsAtTheLicenceRefusalAfterReloadingTheDocuments()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("cdoc", "ENC-cdoc", "00001", "0001", new Guid("11111111-0000-0000-0000-000000000001"), new Guid("22222222-0000-0000-0000-000000000001"), "Europe/Oslo")));
        OpenChart(session);

        // With no unlocked encounter today the history engine makes one, so the call goes on to
        // the phone-call document, whose Aspose.Words licence is refused.
        Assert.Contains("Aspose.Words licence", Save(session));
        Assert.Equal(1, TodaysEncounters());

        // On today's encounter, once the chart holds it: the documents are reloaded before the refusal.
        OpenChart(session);
        // Inserts one document row for each encounter the person has, tied to that encounter's
        // enc_id, so that a reload shows up in EhrDocumentsCount.
        host.Execute("INSERT INTO patient_documents (document_id, enterprise_id, practice_id, person_id, enc_id, document_desc) SELECT 'a5000000-0000-0000-0000-0000000000d1', '00001', '0001', person_id, enc_id, 'MobilePhoneCall1' FROM patient_encounter WHERE person_id = '" + Fone + "'");
        Assert.Contains("Aspose.Words licence", Save(session));
        // There is still one encounter, so the second save used the encounter the reloaded chart
        // holds instead of making a new one.
        Assert.Equal(1, TodaysEncounters());
        // A count of 1 shows that the session's documents were reloaded, picking up the inserted
        // row, before the fault.
        Assert.Equal(1, host.Call<IElectronicContentLibManager, ElectronicContentLibSummary>(session, s => s.GetSettings()).EhrDocumentsCount);
    }
}
