/*
 * Checks medication search, favourites, building a medication from a search result, and dose
 * validation against age-based daily maximums. Search and favourites calls use a fresh session
 * that never logged in, so they need no login. Dose validation runs in a session logged in as Lee,
 * and Lee's custom sig is not found from a session without that login. ValidateDosing fixes the
 * drug and the age cut-offs and varies only the ages and the sig, returning the warning text or
 * null.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.MedicationMaster;
using GalraNo.Contract.Mobile.MedicationMaster;
using GalraNo.Contract.Mobile.StandardMedicationSearch;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Engine.Mobile.FavoriteMedicationSearch;
using GalraNo.Engine.Mobile.StandardMedicationSearch;
using Xunit;

[Collection("host")]
public class MedicationMasterTests
{
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");

    private readonly Host host;

    public MedicationMasterTests(Host host)
    {
        this.host = host;
    }

    private Guid LoginAsLee()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret", "00001", "0001", Guid.Empty, Lee, "Europe/Oslo")));
        return session;
    }

    /// <summary>
    /// Each row is shown as Id and description. The Ids run 0, 1, 2 again within each filtered
    /// result, so they number rows rather than identify drugs.
    /// </summary>
    private string[] Search(FilterCriteria criteria)
    {
        return host.Call<IStandardMedicationSearchEngine, string[]>(Guid.NewGuid(), s => s.Search(criteria).Select(r => r.Id + " " + r.MedIdDesc).ToArray());
    }

    /// <summary>
    /// The pediatric and geriatric cut-offs are fixed at 18 and 65 years, and for children the age
    /// in days chooses among the pediatric ranges.
    /// </summary>
    private string ValidateDosing(Guid session, int ageInYears, int ageInDays, int poeostrId, Guid customSigId = default(Guid))
    {
        var criteria = new DosingCriteria
        {
            GcnSeqNo = 5001, PoeostrId = poeostrId, CustomSigId = customSigId, PatientAgeInYears = ageInYears, PatientAgeInDays = ageInDays,
            PediatricAgeInYears = 18, GeriatricAgeInYears = 65
        };
        return host.Call<IMedicationMasterManager, string>(session, s => s.ValidateDosing(criteria));
    }

    [Fact]
    public void SearchesMedicationsByNameWithGenericOrBrandFilter()
    {
        Assert.Equal(new[] { "0 Amoxbrand 500 mg tablet", "1 Amoxicillin 250 mg/5 mL suspension", "2 Amoxicillin 500 mg capsule" },
            Search(new FilterCriteria { MedicationName = "Amox" }));
        Assert.Equal(new[] { "0 Amoxicillin 250 mg/5 mL suspension", "1 Amoxicillin 500 mg capsule" },
            Search(new FilterCriteria { MedicationName = "Amox", GenericOnly = true }));
        Assert.Equal(new[] { "0 Amoxbrand 500 mg tablet" }, Search(new FilterCriteria { MedicationName = "Amox", BrandOnly = true }));
        // Setting both filters returns all three results, the same as setting neither.
        Assert.Equal(3, Search(new FilterCriteria { MedicationName = "Amox", GenericOnly = true, BrandOnly = true }).Length);
        Assert.Equal(new[] { "Analgesics", "Antibiotics" },
            host.Call<IStandardMedicationSearchEngine, string[]>(Guid.NewGuid(), s => s.GetMedicationClassTypes().Select(c => c.Description).ToArray()));
    }

    [Fact]
    public void FavoritesShowTheProvidersOwnAndSharedGroupsOnly()
    {
        Assert.Equal(new[] { "My antibiotics", "Clinic favourites" },
            host.Call<IFavoriteMedicationSearchEngine, string[]>(Guid.NewGuid(), s => s.GetFavoriteGroups(Lee).Select(g => g.FavoriteGroupName).ToArray()));

        SearchResultMobile[] all = host.Call<IFavoriteMedicationSearchEngine, SearchResultMobile[]>(Guid.NewGuid(), s => s.SearchAllFavorites("Amox", Lee).ToArray());
        Assert.Equal(new[] { "0 Amoxbrand 500 mg tablet: Take 1 tablet daily", "1 Amoxicillin 500 mg capsule: Take 1 capsule three times a day" },
            all.Select(r => r.Id + " " + r.MedIdDesc + ": " + r.SigDesc));
        // The first favourite carries the id of its provider order.
        Assert.Equal(new Guid("cccccccc-0000-0000-0000-000000000002"), all[0].ProviderOrderId);

        // An empty name returns the whole group.
        string[] inGroup = host.Call<IFavoriteMedicationSearchEngine, string[]>(Guid.NewGuid(),
            s => s.SearchByFavoritesGroup("", new Guid("bbbbbbbb-0000-0000-0000-000000000003")).Select(r => r.SigDesc).ToArray());
        Assert.Equal(new[] { "Take 5 mL twice a day" }, inGroup);
    }

    [Fact]
    public void MedicationFromSearchResultTakesTheChosenNameAndTheMastersDoseAndDeaClass()
    {
        MedicationMasterMobile med = host.Call<IMedicationMasterManager, MedicationMasterMobile>(Guid.NewGuid(),
            s => s.GetMedicationFromSearchResult(new SearchResultMobile { NdcId = "00001000004", MedIdDesc = "Oxycodone-APAP 10-325" }));
        Assert.Equal("Oxycodone-APAP 10-325", med.MedicationName);
        Assert.Equal("2", med.DeaId);
        Assert.Equal(5003, med.GcnSeqno);
        // Dosage comes back as 0 for this drug, while the amoxicillin below gives 500 mg.
        Assert.Equal(0, med.Dosage);

        med = host.Call<IMedicationMasterManager, MedicationMasterMobile>(Guid.NewGuid(),
            s => s.GetMedicationFromSearchResult(new SearchResultMobile { NdcId = "00001000001", MedIdDesc = "Amoxicillin 500 mg capsule" }));
        Assert.Equal(500, med.Dosage);
        Assert.Equal("mg", med.Units);

        // An unknown medication leaves no record to name: the call fails.
        Assert.ThrowsAny<FaultException>(() => host.Call<IMedicationMasterManager, MedicationMasterMobile>(Guid.NewGuid(),
            s => s.GetMedicationFromSearchResult(new SearchResultMobile { NdcId = "99999999999" })));
    }

    [Fact]
    public void DosingIsCheckedAgainstTheDailyMaximumOfThePatientsAgeGroup()
    {
        Guid session = LoginAsLee();

        // Adults: 500 mg three times a day is 1500 mg, above 1000; 250 mg every 6 hours is exactly 1000.
        Assert.Equal("A dose of 500 mg exceeds the recommended maximum of 1000 mg/day.", ValidateDosing(session, 40, 14600, 9001));
        // A total equal to the maximum passes: 4 × 250 = 1000 mg.
        Assert.Null(ValidateDosing(session, 40, 14600, 9002));

        // 7000 mg every 2 weeks is 500 mg a day.
        Assert.Null(ValidateDosing(session, 40, 14600, 9003));

        // Geriatric patients: at most 500 mg a day.
        Assert.Equal("A dose of 250 mg exceeds the recommended maximum of 500 mg/day.", ValidateDosing(session, 70, 25550, 9002));

        // Children: the age range in days picks the limit.
        Assert.Null(ValidateDosing(session, 5, 1825, 9001));
        Assert.Equal("A dose of 500 mg exceeds the recommended maximum of 100 mg/day.", ValidateDosing(session, 0, 100, 9001));

        // The prescriber's custom sig (1000 mg twice a day), and a sig that is not offered.
        Assert.Equal("A dose of 1000 mg exceeds the recommended maximum of 1000 mg/day.",
            ValidateDosing(session, 40, 14600, 0, new Guid("aaaaaaaa-0000-0000-0000-000000000001")));
        // An unknown sig gives null, not a warning.
        Assert.Null(ValidateDosing(session, 40, 14600, 4242));

        // Another provider does not see Lee's custom sig.
        Assert.Null(ValidateDosing(Guid.NewGuid(), 40, 14600, 0, new Guid("aaaaaaaa-0000-0000-0000-000000000001")));
    }
}
