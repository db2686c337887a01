/*
 * Drives the medication service on charts opened per session. Every medication call goes through
 * the Call helper, so each result depends on the chart LoadChart last opened for that session.
 * Tests that add medications use their own persons, so each test's Single() sees only its own
 * rows. Many assertions join several fields into one space-separated string, so a single Equal
 * checks them all and shows every value when it fails.
 */
using System;
using System.Linq;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.DrugUtilizationReview;
using GalraNo.Contract.Erx;
using GalraNo.Contract.MedicationMaster;
using GalraNo.Contract.Mobile.ClinicalChart;
using GalraNo.Contract.Mobile.MedicationMaster;
using GalraNo.Contract.Mobile.StandardMedicationSearch;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.Pharmacies;
using Xunit;
using MedicationInformation = GalraNo.Contract.Mobile.ClinicalChart.MedicationInformation;

/// <summary>
/// The medication list, medication search and prescription building, the drug-utilisation
/// review and e-prescribing through PatientMedicationManager,
/// on the chart that ClinicalChartManager.LoadChart opened.
/// </summary>
[Collection("host")]
public class PatientMedicationTests
{
    private static readonly Guid Max = new Guid("a1000000-0000-0000-0000-000000000001");
    /// <summary>
    /// The tests on this chart add no medication. They expect it to hold exactly one already: the
    /// amoxicillin the review reports as the interacting drug and the pharmacy test sends.
    /// </summary>
    private static readonly Guid Mia = new Guid("a1000000-0000-0000-0000-000000000002");
    private static readonly Guid Ann = new Guid("a6000000-0000-0000-0000-000000000001");
    private static readonly Guid TodaysEncounter = new Guid("a1000000-0000-0000-0000-000000000011");
    /// <summary>
    /// Provider order id of a favourite that GetAllFavorites must include.
    /// </summary>
    private static readonly Guid WarfarinFavorite = new Guid("a1000000-0000-0000-0000-000000000041");
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");
    private static readonly Guid MainStreet = new Guid("11111111-0000-0000-0000-000000000001");
    private readonly Host host;

    public PatientMedicationTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Logs in with this class's own user and loads personId's chart; both calls must return true.
    /// </summary>
    private Guid OpenChart(Guid personId)
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("mdoc", "ENC-mdoc", "00001", "0001", MainStreet, Lee, "Europe/Oslo")));
        Assert.True(host.Call<IClinicalChartManager, bool>(session, s => s.LoadChart(personId)));
        return session;
    }

    /// <summary>
    /// Routes one call to the medication manager on the given session. Calls that return nothing
    /// wrap it in a lambda returning 0 to fit the Func.
    /// </summary>
    private T Call<T>(Guid session, Func<IPatientMedicationManager, T> call)
    {
        return host.Call<IPatientMedicationManager, T>(session, call);
    }

    /// <summary>
    /// Sorting by creation time makes index 0 the older of an original and its renewal.
    /// </summary>
    private PatientMedicationMobile[] Get(Guid session)
    {
        return Call(session, s => s.Get().OrderBy(m => m.CreatedWhen).ToArray());
    }

    /// <summary>
    /// Builds a complete amoxicillin prescription with a caller-chosen id. Start today and stop
    /// nine days later make the 10 days the service reports as Duration. HICLSeqNo 601 reappears as
    /// the allergy id recorded when the drug is stopped as ineffective.
    /// </summary>
    private static PatientMedicationMobile Amoxicillin(Guid personId, string id)
    {
        return new PatientMedicationMobile
        {
            UniqueId = new Guid(id), EnterpriseId = "00001", PracticeId = "0001", PersonId = personId, ProviderId = Lee, LocationId = MainStreet,
            MedicationName = "Amoxicillin 500 mg capsule", BrandName = "Amoxicillin", GenericName = "amoxicillin", NDC_ID = "00001000001",
            MedIdFromPatientMedication = 1001, GCN_SeqNo = 5001, HICLSeqNo = 601, POEOStrId = 9001,
            SigDescription = "Take 1 capsule three times a day", RXQuantity = "30", RXRefills = "2", StartDate = DateTime.Today, StopDate = DateTime.Today.AddDays(9)
        };
    }

    [Fact]
    public void MedicationIsAddedToTodaysEncounterUpdatedRenewedAndStopped()
    {
        Guid session = OpenChart(Max);
        PatientMedicationSettings settings = Call(session, s => s.GetSettings());
        Assert.True(settings.AddAllowed && settings.UpdateAllowed && settings.DeleteAllowed && settings.ViewAllowed && settings.SigRequired);
        // Sig is required here, but a problem and a stop date are not.
        Assert.False(settings.ProblemRequired || settings.StopDateRequired);

        PatientMedicationMobile amoxicillin = Amoxicillin(Max, "a1000000-0000-0000-0000-000000000101");
        // The prescribe note goes in with the medication and is stored against its id in
        // patient_rx_notes.
        amoxicillin.Note = new RxNote { Note = "Take with food", NoteType = RxNoteTypeId.Prescribe };
        // A complete prescription validates with no messages.
        Assert.Empty(Call(session, s => s.PerformPrescriptionValidation(amoxicillin).ToArray()));
        Assert.True(Call(session, s => s.Add(amoxicillin)).Succeeded);
        // The add leaves one confirmation for the next GetSettings.
        Assert.Equal("Add", Call(session, s => s.GetSettings().ConfirmationMessages.Single().ConfirmationAction.ToString()));

        PatientMedicationMobile listed = Get(session).Single();
        Assert.Equal(TodaysEncounter, listed.EncounterId);
        // Duration counts both the start and stop days: today to today + 9 is 10.
        Assert.Equal(10, listed.Duration);
        Assert.False(listed.IsReadOnly);
        Assert.Equal("Take with food", host.Scalar("SELECT note FROM patient_rx_notes WHERE medication_id = '" + listed.UniqueId + "'"));
        PatientMedicationMobile one = Call(session, s => s.GetByUniqueId(listed.UniqueId));
        Assert.Equal("500 mg", one.Dosage + " " + one.DosageUnits);
        // A second amoxicillin with a different id counts as a duplicate of the one just added.
        Assert.True(Call(session, s => s.IsDuplicateMedication(Amoxicillin(Max, "a1000000-0000-0000-0000-000000000102"), Max)));

        listed.RXQuantity = "40";
        Assert.True(Call(session, s => s.Update(listed)).Succeeded);
        Assert.Equal("40", Get(session).Single().RXQuantity);
        Call(session, s => { s.AddNote(new RxNote { NoteId = new Guid("a1000000-0000-0000-0000-000000000103"), MedicationId = listed.UniqueId, Note = "Call if a rash appears", NoteType = RxNoteTypeId.General }); return 0; });
        MedicationInformation information = Call(session, s => s.GetMedicationInformation(listed));
        // The latest note is reported, not the prescribe note added with the medication.
        Assert.Equal("Call if a rash appears", information.LastNote);
        Assert.Equal(5, information.RxNoteTypes.Count());

        // The renewal is a new prescription of the same chain, from today for as many days.
        PatientMedicationMobile toRenew = Call(session, s => s.GetMedicationToRenew(Get(session).Single()));
        // Renewal from today keeps the 10-day span, so it stops at today + 9.
        Assert.Equal(DateTime.Today.AddDays(9), toRenew.StopDate);
        Assert.True(Call(session, s => s.Renew(toRenew)).Succeeded);
        PatientMedicationMobile[] both = Get(session);
        Assert.Equal(2, both.Length);
        // Both the original and its renewal carry the original's id as renew parent, so the chain
        // is identified by its first prescription.
        Assert.Equal(new[] { listed.UniqueId, listed.UniqueId }, both.Select(m => m.RenewParentId));

        // Stopping as ineffective, or marking so, records a note and an allergy to the drug.
        Assert.True(Call(session, s => s.StopMedication(both[0], false)).Succeeded);
        // The second one is stopped as ineffective and then marked ineffective. Both medications
        // end with today as stop date and read-only.
        Assert.True(Call(session, s => s.StopMedication(both[1], true)).Succeeded);
        Call(session, s => { s.MarkAsIneffective(both[1]); return 0; });
        Assert.All(Get(session), m => Assert.True(m.StopDate == DateTime.Today && m.IsReadOnly));
        // The two ineffective actions are each expected to record one allergy of type 6 to HICL
        // 601.
        Assert.Equal(2, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM patient_allergy WHERE allergy_id = '601' AND allergy_type_id = 6 AND person_id = '" + Max + "'")));
        Assert.Equal(5, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM audit_events WHERE event_name IN ('MedicationAdded', 'MedicationModified', 'MedicationRenewed') AND session_id = '" + session + "'")));
    }

    [Fact]
    public void PrescriptionIsBuiltFromSearchFavouritesAndSigs()
    {
        Guid session = OpenChart(Mia);
        // A three-letter name gives three matches, but a two-letter name gives null rather than an
        // empty result.
        Assert.Equal(3, Call(session, s => s.Search(new FilterCriteria { MedicationName = "Amox" }).Count()));
        Assert.Null(Call(session, s => s.Search(new FilterCriteria { MedicationName = "Am" })));
        Assert.Equal(2, Call(session, s => s.GetMedicationClassTypes().Count()));
        Assert.Contains(WarfarinFavorite, Call(session, s => s.GetAllFavorites().Select(f => f.ProviderOrderId).ToArray()));

        // A favourite brings its prescription; a searched drug its default sig and the figures of that sig.
        SearchResultMobile favorite = Call(session, s => s.SearchFavorites("Warf").Single());
        PatientMedicationMobile warfarin = Call(session, s => s.GetMedicationFromSearchResult(favorite));
        // The favourite brings its prescription, filled in with this chart's person.
        Assert.Equal("5011 Take 1 tablet daily 30 3 True " + Mia, warfarin.GCN_SeqNo + " " + warfarin.SigDescription + " " + warfarin.RXQuantity + " " + warfarin.RXRefills + " " + warfarin.GenericIndicator + " " + warfarin.PersonId);
        SearchResultMobile capsule = Call(session, s => s.Search(new FilterCriteria { MedicationName = "Amoxicillin 500" }).Single());
        PatientMedicationMobile amoxicillin = Call(session, s => s.GetMedicationFromSearchResult(capsule));
        // The searched capsule gets its default sig: 30 capsules over 10 days, stopping at today +
        // 9.
        Assert.Equal("9001 30 10 " + DateTime.Today.AddDays(9).ToShortDateString(), amoxicillin.POEOStrId + " " + amoxicillin.RXQuantity + " " + amoxicillin.Duration + " " + amoxicillin.StopDate.ToShortDateString());

        // A 100-day-old's limit is 100 mg a day; 500 mg three times a day exceeds it.
        Assert.Equal("A dose of 500 mg exceeds the recommended maximum of 100 mg/day.", Call(session, s => s.PerformDosingValidation(amoxicillin).Message));

        // A prescription without its sig or quantity fails the code's validation.
        PatientMedicationMobile incomplete = Amoxicillin(Mia, "a1000000-0000-0000-0000-000000000201");
        incomplete.SigDescription = null;
        incomplete.RXQuantity = null;
        // The messages come in this order: sig first, then quantity.
        Assert.Equal(new[] { "A sig is required.", "A quantity is required." }, Call(session, s => s.PerformPrescriptionValidation(incomplete).Select(m => m.Message).ToArray()));
        incomplete.MedIdFromPatientMedication = 4242;
        // An unknown medication id makes renew validation report it unavailable, naming the id and
        // NDC. Contains allows other messages alongside.
        Assert.Contains("The medication (medication id 4242, NDC 00001000001) is no longer available.", Call(session, s => s.PerformPrescriptionValidationForRenew(incomplete).Select(m => m.Message).ToArray()));

        // 10-20 mg/kg a day for Mia's 5 kg, whether given in kg or read from her vital signs in pounds.
        string dosing = Call(session, s => s.RecalculatePediatricDosing(2001, 5, true));
        Assert.Equal("50 MG/DAY - 100 MG/DAY", dosing);
        // 11.023113109243878 lb is 5 kg at about 2.2046 lb per kg, so the pound reading gives the
        // same range.
        Assert.Equal(dosing, Call(session, s => s.RecalculatePediatricDosing(2001, 11.023113109243878, false)));
        PatientMedicationMobile byWeight = Amoxicillin(Mia, "a1000000-0000-0000-0000-000000000202");
        byWeight.GCN_SeqNo = 2001;
        // With GCN 2001, the medication information applies the same weight-based dosing and flags
        // the patient as paediatric.
        MedicationInformation information = Call(session, s => s.GetMedicationInformation(byWeight));
        Assert.True(information.IsPediatricPatient);
        Assert.Equal(dosing, information.DosingInformation);

        // Sigs: the default sig of GCN 5001 (1 capsule 3 times a day for 10 days) made 2 capsules for 5 days.
        Assert.Equal(10, Call(session, s => s.GetCustomDosageOrderSettings().AdminOptions.Count()));
        // Sig key 9001 with GCN 5001 yields quantity 1, interval 3, duration 10, and the session's
        // provider.
        CustomDosageOrder order = Call(session, s => s.GetCustomDosageOrderFromSig(new MobileSig { SigKey = 9001 }, 5001));
        Assert.Equal("1 3 10 5001 " + Lee, order.Quantity + " " + order.Interval + " " + order.Duration + " " + order.GcnSeqNo + " " + order.ProviderId);
        order.Quantity = "2";
        order.Duration = "5";
        SigFromCustomDosageOrderResult sig = Call(session, s => s.GetSigFromCustomDosageOrder(order));
        Assert.True(sig.Succeeded);
        // Quantity 2 of the 500 mg capsule shows as 1000MG in the sig text.
        Assert.Equal("Take 2 capsule(s) (1000MG) by oral route 3 times per day for 5 day(s)", sig.Sig);

        var med = new PatientMedicationMobile { CustomSig = order, StartDate = DateTime.Today };
        med = Call(session, s => s.RecalculateQuantityDurationStopDateFromNewSig(med));
        // 2 capsules, 3 times a day, for 5 days is 30, and 5 days from today stops at today + 4.
        Assert.Equal("30 5 " + DateTime.Today.AddDays(4).ToShortDateString(), med.RXQuantity + " " + med.Duration + " " + med.StopDate.ToShortDateString());
        med.StopDate = DateTime.Today.AddDays(9);
        med = Call(session, s => s.RecalculateQuantityDurationFromNewStopDate(med));
        // Stretching the stop date to today + 9 makes 10 days, so the quantity doubles to 60.
        Assert.Equal("60 10", med.RXQuantity + " " + med.Duration);
        med = new PatientMedicationMobile { POEOStrId = 9001, StartDate = DateTime.Today, Duration = 7 };
        med = Call(session, s => s.RecalculateQuantityStopDateFromNewDuration(med));
        // The default sig of 9001 over 7 days is 1 × 3 × 7 = 21, stopping at today + 6.
        Assert.Equal("21 " + DateTime.Today.AddDays(6).ToShortDateString(), med.RXQuantity + " " + med.StopDate.ToShortDateString());

        // 1 capsule every 2 weeks for 4 weeks is 2 capsules; a new duration is a count of days.
        med = Call(session, s => s.RecalculateQuantityDurationStopDateFromNewSig(new PatientMedicationMobile { POEOStrId = 9003, StartDate = DateTime.Today }));
        // Sig 9003 alone gives its default 4 weeks as 28 days, and one capsule every 14 days over
        // 28 days is 2.
        Assert.Equal("2 28", med.RXQuantity + " " + med.Duration);
        med = new PatientMedicationMobile { POEOStrId = 9003, StartDate = DateTime.Today, Duration = 14 };
        med = Call(session, s => s.RecalculateQuantityStopDateFromNewDuration(med));
        // 14 days at one capsule per 14 days is 1, stopping at today + 13.
        Assert.Equal("1 " + DateTime.Today.AddDays(13).ToShortDateString(), med.RXQuantity + " " + med.StopDate.ToShortDateString());
    }

    [Fact]
    public void MedicationFromASearchResultIsAddedWithTheDrugsIdentity()
    {
        Guid session = OpenChart(Ann);
        SearchResultMobile result = Call(session, s => s.Search(new FilterCriteria { MedicationName = "Warfarin" }).Single());
        PatientMedicationMobile warfarin = Call(session, s => s.GetMedicationFromSearchResult(result));
        Assert.True(Call(session, s => s.Add(warfarin)).Succeeded);
        PatientMedicationMobile listed = Get(session).Single();
        // The stored row keeps the search result's NDC, medication id, HICL number and brand.
        Assert.Equal("00001000011 1011 611 Coumabrand", listed.NDC_ID + " " + listed.MedIdFromPatientMedication + " " + listed.HICLSeqNo + " " + listed.BrandName);
    }

    [Fact]
    public void DrugUtilizationReviewRunsOnTheOpenChartAndItsAlertsAreAudited()
    {
        Guid session = OpenChart(Mia);
        // UniqueId equals RenewParentId, which matches how an original prescription heads its own
        // renewal chain.
        var warfarin = new DURCriteria { GcnSeqNo = 5011, HiclSeqNo = 611, NdcId = "00001000011", GenericName = "warfarin", GenericIndicator = true, UniqueId = new Guid("a1000000-0000-0000-0000-000000000301"), RenewParentId = new Guid("a1000000-0000-0000-0000-000000000301") };
        // Warfarin against the chart's amoxicillin gives exactly one drug-drug interaction.
        DrugInteractionProblem interaction = Call(session, s => s.RunDrugUtilizationReview(warfarin).ToArray()).Single();
        Assert.Equal(WarningType.DrugDrug, interaction.WarningType);
        Assert.Equal("amoxicillin", interaction.CauseText);
        // Concatenating checks that both monograph fields are empty; null + null also gives "" in
        // C#.
        Assert.Equal("", interaction.MonographText + interaction.MonographTitle);

        Assert.Equal(new[] { "Benefit outweighs the risk", "Patient tolerated it before" }, Call(session, s => s.GetAuditOverrideList().ToArray()));
        interaction.OverrideText = "Benefit outweighs the risk";
        DURAuditInformation audit = Call(session, s => s.CreateDURAudit(new[] { interaction }));
        Assert.Equal("Benefit outweighs the risk", host.Scalar("SELECT override_text FROM dur_audit WHERE audit_id = '" + audit.AuditId + "'"));
        warfarin.PersonId = Mia;
        // The cancel audit is expected to return the chart person's id, set on the criteria just
        // before.
        Assert.Equal(Mia, Call(session, s => s.CreateDURCancelAudit(warfarin, "Parent declined")));
    }

    [Fact]
    public void PrescriptionIsValidatedAndSentToADefaultPharmacy()
    {
        Guid session = OpenChart(Mia);
        // The chart's person is expected to have exactly one default pharmacy.
        Pharmacy pharmacy = Call(session, s => s.GetPatientDefaultPharmacies(Mia).Single());
        Assert.Equal("Main Street Pharmacy", pharmacy.Name);
        // A pharmacy built in memory, which the pharmacy validation rejects for not taking
        // electronic prescriptions.
        Pharmacy oldCorner = new Pharmacy { PharmacyId = new Guid("f1f1f1f1-0000-0000-0000-000000000003"), Name = "Old Corner Drug", NcpdpId = "1111111" };
        // Blank fields are passed as empty strings, so only City filters, and one pharmacy
        // matches.
        Assert.Equal(new[] { "Main Street Pharmacy" }, Call(session, s => s.SearchERX(new PharmacySearchCriteria { Name = "", AddressLine1 = "", AddressLine2 = "", City = "SPRING", PhoneNumber = "" }).Pharmacies.Select(p => p.Name).ToArray()));

        // Wraps the chart's single medication in the contract type that validation and sending
        // take.
        var prescription = new PatientMedication(Get(session).Single());
        Result valid = Call(session, s => s.ValidateMedication(prescription));
        // The errors are joined into the failure message so a failing run shows why.
        Assert.True(valid.Succeeded, string.Join("; ", valid.Errors));
        Assert.Equal(new[] { "The pharmacy Old Corner Drug does not take electronic prescriptions." }, Call(session, s => s.ValidateMedicationAndPharmacy(prescription, oldCorner).Errors.ToArray()));

        Result sent = Call(session, s => s.SendToPharmacy(prescription, pharmacy));
        Assert.True(sent.Succeeded, string.Join("; ", sent.Errors));
        // Sending leaves a SaveAndDefine confirmation for the next GetSettings.
        Assert.Equal("SaveAndDefine", Call(session, s => s.GetSettings().ConfirmationMessages.Single().ConfirmationAction.ToString()));
        Assert.Equal(1, Convert.ToInt32(host.Scalar("SELECT COUNT(*) FROM erx_history WHERE msg_type = 'NewRx' AND person_id = '" + Mia + "'")));
        // One NewRx history row must exist for the person, and its exported message, joined
        // through message_id and in status P, must carry the patient's last name in its XML.
        Assert.Contains("<LastName>Medley</LastName>", (string)host.Scalar("SELECT m.msg_xml FROM surescripts_msg_export m INNER JOIN erx_history h ON h.message_id = m.message_id WHERE m.status = 'P' AND h.person_id = '" + Mia + "'"));
    }
}
