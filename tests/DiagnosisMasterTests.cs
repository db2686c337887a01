/*
 * Tests the diagnosis code search for a session logged in as jdoe at practice 0001. Search takes a
 * text and a flag. With true, it matches the start of the code, description or ICD-9 code, and
 * "i1" finds I10 regardless of case. With false, it matches anywhere in the text, as "ion" in
 * "Essential hypertension".
 */
using System;
using System.Linq;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.DataAccess.DiagnosisMaster;
using Xunit;

[Collection("host")]
public class DiagnosisMasterTests
{
    private readonly Host host;

    public DiagnosisMasterTests(Host host)
    {
        this.host = host;
    }

    [Fact]
    public void SearchesThePracticesCodeLibrary()
    {
        var session = Guid.NewGuid();
        // Unlike the other tests' logins, this one passes Guid.Empty as the provider id.
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret", "00001", "0001", Guid.Empty, Guid.Empty, "Europe/Oslo")));

        // Starts-with matches the code, the description or the ICD-9 code; deleted ICD-9 codes
        // and other libraries are left out.
        var found = host.Call<IDiagnosisMasterDataAccess, string[]>(session, s => s.Search("i1", true).Select(d => d.DiagnosisCodeId + " " + d.Icd9cmCodeId + " " + d.UserDescription).ToArray());
        Assert.Equal(new[] { "I10 401.9 High blood pressure" }, found);

        var contains = host.Call<IDiagnosisMasterDataAccess, string[]>(session, s => s.Search("ion", false).Select(d => d.Description + " " + d.RiskAdjustCodeIndicator).ToArray());
        Assert.Equal(new[] { "Essential hypertension N" }, contains);
        // "250" is matched by the start of the ICD-9 code; this entry's risk-adjust indicator is
        // Y.
        Assert.Equal(new[] { "Type 2 diabetes mellitus Y" }, host.Call<IDiagnosisMasterDataAccess, string[]>(session, s => s.Search("250", true).Select(d => d.Description + " " + d.RiskAdjustCodeIndicator).ToArray()));
    }
}
