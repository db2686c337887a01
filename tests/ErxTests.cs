/*
 * Exercises e-prescribing through the hosted engines and data access: pharmacy search, validating
 * and sending a new prescription, the prescriber and DEA rules that refuse a send, refill approval
 * and denial, and reading an imported SureScripts message. Each test logs in with a fresh session
 * or calls without logging in, and builds its medications and pharmacies with the helpers.
 * Outgoing messages are checked by loading the newest pending row of surescripts_msg_export and
 * querying it with namespace-prefixed paths. The refill tests change the statuses of seeded
 * requests. The DEA test adds a preference row and removes it again in a finally block, so the
 * shared database is left as it was found.
 */
using System;
using System.Linq;
using System.Xml;
using GalraNo.Contract.ClinicalChart;
using GalraNo.Contract.Erx;
using GalraNo.Contract.ErxRefills;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.Pharmacies;
using GalraNo.DataAccess.Erx;
using GalraNo.Engine.Erx;
using GalraNo.Engine.Erx.SureScripts;
using GalraNo.Engine.Pharmacies;
using Xunit;
using Pharmacy = GalraNo.Contract.Pharmacies.Pharmacy;

/// <summary>
/// E-prescribing, pharmacy refill requests and the SureScripts message reader, through the hosted
/// engines.
/// </summary>
[Collection("host")]
public class ErxTests
{
    /// <summary>
    /// Seeded ids: Lee is a prescriber whose sends pass validation, Ames one whose setup fails
    /// every prescriber check, and Patty the patient whose refills are worked.
    /// </summary>
    private static readonly Guid Lee = new Guid("22222222-0000-0000-0000-000000000001");
    private static readonly Guid Ames = new Guid("22222222-0000-0000-0000-000000000002");
    private static readonly Guid Patty = new Guid("66666666-0000-0000-0000-0000000000e1");

    private readonly Host host;

    public ErxTests(Host host)
    {
        this.host = host;
    }

    /// <summary>
    /// Each call opens a new session, and the test fails at once if the login is refused.
    /// </summary>
    private Guid LoginAsLee()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret", "00001", "0001", Guid.Empty, Lee, "Europe/Oslo")));
        return session;
    }

    /// <summary>
    /// Every call gets a new UniqueId, so each send has its own audit row. The ndc parameter swaps
    /// the drug code while the names stay those of amoxicillin.
    /// </summary>
    private static PatientMedication Amoxicillin(string ndc = "00001000001")
    {
        return new PatientMedication
        {
            UniqueId = Guid.NewGuid(), EnterpriseId = "00001", PracticeId = "0001", PersonId = Patty, ProviderId = Lee,
            MedicationName = "Amoxicillin 500 mg capsule", BrandName = "Amoxicillin", NDC_ID = ndc,
            SigDescription = "Take 1 capsule three times a day", RxSpecialInstruction = "", RXQuantity = "30", RXRefills = "2",
            StartDate = DateTime.Today, StopDate = DateTime.Today.AddDays(9), CreatedWhen = DateTime.Today
        };
    }

    /// <summary>
    /// Builds a pharmacy from the fields given here rather than from a search, so a pharmacy that
    /// search would not return can still be passed to SendToPharmacy.
    /// </summary>
    private static Pharmacy Pharmacy(string id, string name, string ncpdp)
    {
        return new Pharmacy { PharmacyId = new Guid(id), Name = name, NcpdpId = ncpdp, AddressLine1 = "1 Main St", City = "Springfield", State = "IL", Zip = "62701", PhoneNumber = "2175550101" };
    }

    /// <summary>
    /// Unset fields are empty strings, and with every field empty Search reports that criteria are
    /// required.
    /// </summary>
    private static PharmacySearchCriteria Criteria(string name = "", string city = "")
    {
        return new PharmacySearchCriteria { Name = name, AddressLine1 = "", AddressLine2 = "", City = city, PhoneNumber = "" };
    }

    /// <summary>
    /// ExecuteScalar returns the first row, so the descending order picks the newest pending
    /// message. relatesTo narrows the query to the response to one incoming message. With no
    /// matching row there is no text to load, and the test fails.
    /// </summary>
    private XmlDocument Queued(string messageType, string relatesTo = null)
    {
        var doc = new XmlDocument();
        doc.LoadXml((string)host.Scalar("SELECT msg_xml FROM surescripts_msg_export WHERE msg_type = '" + messageType + "' AND status = 'P'" +
            (relatesTo == null ? "" : " AND msg_xml LIKE '%<RelatesToMessageID>" + relatesTo + "</RelatesToMessageID>%'") + " ORDER BY create_timestamp DESC"));
        return doc;
    }

    /// <summary>
    /// Binds prefix s to the root element's namespace and rewrites the path to use it.
    /// "/Message/Header/To" becomes "/s:Message/s:Header/s:To". "//NewRx/Patient" first becomes
    /// "/s:/s:NewRx/s:Patient" and then "//s:NewRx/s:Patient". A missing node gives null, which
    /// fails the string comparison.
    /// </summary>
    private static string Text(XmlDocument doc, string path)
    {
        var nsm = new XmlNamespaceManager(doc.NameTable);
        nsm.AddNamespace("s", doc.DocumentElement.NamespaceURI);
        XmlNode node = doc.SelectSingleNode(path.Replace("/", "/s:").Replace("/s:/s:", "//s:"), nsm);
        return node == null ? null : node.InnerText;
    }

    [Fact]
    public void PrescriptionIsSearchedValidatedAndQueuedAsNewRx()
    {
        Guid session = LoginAsLee();
        // false searches retail pharmacies, while true returns the mail-order one in the next
        // test. "SPRING" finds the Springfield pharmacy, so the city match is partial and ignores
        // case.
        Pharmacy[] found = host.Call<IPharmacyEngine, Pharmacy[]>(session, s => s.SearchERX(Criteria(city: "SPRING"), false).Pharmacies.ToArray());
        Assert.Equal(new[] { "Main Street Pharmacy 1234567" }, found.Select(p => p.Name + " " + p.NcpdpId));

        // ValidToSend runs the checks without queuing anything; a separate medication is sent next
        // so that its UniqueId can be found in the audit table.
        Result valid = host.Call<IErxEngine, Result>(session, s => s.ValidToSend(Amoxicillin(), found[0], Lee));
        Assert.True(valid.Succeeded, string.Join("; ", valid.Errors));

        PatientMedication medication = Amoxicillin();
        Result sent = host.Call<IErxEngine, Result>(session, s => s.SendToPharmacy(medication, found[0], Lee));
        Assert.True(sent.Succeeded, string.Join("; ", sent.Errors));

        XmlDocument newRx = Queued("NewRx");
        // Both addresses are built from ids: the pharmacy's NCPDP id from the search and the
        // prescriber's SPI, which is asserted again in the prescriber block.
        Assert.Equal("mailto:1234567.ncpdp@surescripts.com", Text(newRx, "/Message/Header/To"));
        Assert.Equal("mailto:6301875277001.spi@surescripts.com", Text(newRx, "/Message/Header/From"));
        Assert.Equal("1", Text(newRx, "/Message/Header/TestMessage"));
        Assert.Equal("6301875277001", Text(newRx, "//NewRx/Prescriber/Identification/SPI"));
        Assert.Equal("1234567893", Text(newRx, "//NewRx/Prescriber/Identification/NPI"));
        Assert.Equal("Doe", Text(newRx, "//NewRx/Prescriber/PrescriberAgent/LastName"));
        Assert.Equal("Scriptson", Text(newRx, "//NewRx/Patient/Name/LastName"));
        // The birth date is written in year-month-day form.
        Assert.Equal("1985-03-04", Text(newRx, "//NewRx/Patient/DateOfBirth/Date"));
        Assert.Equal("00001000001", Text(newRx, "//NewRx/MedicationPrescribed/DrugCoded/ProductCode"));
        Assert.Equal("30", Text(newRx, "//NewRx/MedicationPrescribed/Quantity/Value"));
        // Ten days: the helper starts the medication today and stops it nine days later, and both
        // days are counted.
        Assert.Equal("10", Text(newRx, "//NewRx/MedicationPrescribed/DaysSupply"));
        Assert.Equal("2", Text(newRx, "//NewRx/MedicationPrescribed/Refills/Quantity"));
        // Convert.ToInt64 accepts whatever numeric type the count comes back as.
        Assert.Equal(1L, Convert.ToInt64(host.Scalar("SELECT COUNT(*) FROM erx_sent_medication_audit WHERE pharmacy_name = 'Main Street Pharmacy' AND uniq_id = '" + medication.UniqueId + "'")));
    }

    [Fact]
    public void PharmacySearchPicksMailOrderOrRetailAndNeedsThreeLetters()
    {
        // true searches mail-order pharmacies, matched here by the partial name "MEDS".
        PharmacySearchResult mail = host.Call<IPharmacyEngine, PharmacySearchResult>(Guid.NewGuid(), s => s.SearchERX(Criteria(name: "MEDS"), true));
        Assert.Equal(new[] { "Mail Meds" }, mail.Pharmacies.Select(p => p.Name));
        Assert.Empty(host.Call<IPharmacyEngine, Pharmacy[]>(Guid.NewGuid(), s => s.SearchERX(Criteria(name: "old corner"), false).Pharmacies.ToArray()));

        // Two letters are too few; the failure comes back in the result rather than as a fault.
        PharmacySearchResult tooShort = host.Call<IPharmacyEngine, PharmacySearchResult>(Guid.NewGuid(), s => s.SearchERX(Criteria(name: "ma"), false));
        Assert.False(tooShort.Succeeded);
        Assert.Equal(new[] { "The /Name/ Search Field must have atleast 3 characters" }, tooShort.Errors);
        // Search, unlike SearchERX, is called here with every criterion empty.
        Assert.Equal(new[] { "The Search Criteria is Required to search Pharmacy List" },
            host.Call<IPharmacyEngine, string[]>(Guid.NewGuid(), s => s.Search(Criteria()).Errors.ToArray()));
    }

    [Fact]
    public void PrescriberWithoutErxSetUpAndUnenrolledPharmacyAreRefused()
    {
        Guid session = LoginAsLee();
        // Every failing rule is collected, not just the first, in the fixed order asserted below:
        // prescriber setup, enrolment and service level, the address fields, and then the
        // pharmacy.
        Result result = host.Call<IErxEngine, Result>(session,
            s => s.SendToPharmacy(Amoxicillin(), Pharmacy("f1f1f1f1-0000-0000-0000-000000000003", "Old Corner Drug", "1111111"), Ames));
        Assert.False(result.Succeeded);
        Assert.Equal(new[]
        {
            "The prescriber's SureScripts id (SPI) is required.",
            "The prescriber's phone or fax number is required.",
            "The prescriber is not enrolled for e-prescribing today.",
            "The prescriber's SureScripts service level (0) does not allow new prescriptions.",
            "The prescriber's address is required.",
            "The prescriber's city is required.",
            "The prescriber's state is required.",
            "The prescriber's zip code is required.",
            "The pharmacy Old Corner Drug does not take electronic prescriptions."
        }, result.Errors);
        // The same pharmacy id is also refused as a destination when checked on its own.
        Assert.False(host.Call<IErxEngine, bool>(session, s => s.IsValidDestination(new Guid("f1f1f1f1-0000-0000-0000-000000000003"))));
    }

    [Fact]
    public void ControlledSubstancesFollowTheDeaLimit()
    {
        Guid session = LoginAsLee();
        // The NDC is the drug that MedicationMasterTests reads with DEA class 2, while the name in
        // the message is the helper's brand name. A null pharmacy adds no error of its own.
        Result oxycodone = host.Call<IErxEngine, Result>(session, s => s.ValidToSend(Amoxicillin("00001000004"), null, Lee));
        Assert.Equal(new[] { "Amoxicillin is a schedule 2 controlled substance, which the e-prescribing DEA limit (0) does not allow." }, oxycodone.Errors);

        // A limit of 2 lets schedule 2 drugs be sent.
        host.Execute("INSERT INTO universal_preferences VALUES ('DeaAllowErxControlledSubstances', '2')");
        try
        {
            Assert.True(host.Call<IErxEngine, Result>(session, s => s.ValidToSend(Amoxicillin("00001000004"), null, Lee)).Succeeded);
            // A limit of 1 is rejected for any medication, even the default uncontrolled one.
            host.Execute("UPDATE universal_preferences SET item_value = '1' WHERE item_name = 'DeaAllowErxControlledSubstances'");
            Assert.Equal(new[] { "The e-prescribing DEA limit (1) is not valid; it must be 0 or 2 to 5." },
                host.Call<IErxEngine, Result>(session, s => s.ValidToSend(Amoxicillin(), null, Lee)).Errors);
        }
        finally
        {
            // Removing the row restores the default limit of 0 for the other tests that share the
            // database, even when an assertion above failed.
            host.Execute("DELETE FROM universal_preferences WHERE item_name = 'DeaAllowErxControlledSubstances'");
        }
    }

    [Fact]
    public void RefillRequestsAreListedDetailedApprovedAndDenied()
    {
        Guid session = LoginAsLee();
        // Counts and lists refills by patient and provider straight from data access. before lets
        // the end of the test check that exactly two requests left the pending list.
        int before = host.Call<IErxDataAccess, int>(session, s => s.GetPendingRefillsCount(Patty, Lee));
        RefillRequest[] pending = host.Call<IErxDataAccess, RefillRequest[]>(session, s => s.GetPendingRefills(Patty, Lee).ToArray());
        Assert.Equal(before, pending.Length);
        // Single also proves that each of the two seeded requests is listed exactly once.
        RefillRequest first = pending.Single(r => r.RequestId == new Guid("9b9b9b9b-0000-0000-0000-000000000001"));
        RefillRequest second = pending.Single(r => r.RequestId == new Guid("9b9b9b9b-0000-0000-0000-000000000002"));

        DetailedRefillRequest details = host.Call<IRefillEngine, DetailedRefillRequest>(session, s => s.GetDetailedRefillRequest(first.RequestId));
        Assert.Equal("Scriptson, Patty", details.PatientName);
        Assert.Equal("Lee, Ann", details.ProviderName);
        Assert.Equal("207Q00000X", details.ProviderSpecialty);
        Assert.Equal("Main Street Pharmacy: 1 Main St, Springfield, IL 62701 (2175550101)", details.PharmacyName + ": " + details.PharmacyAddress + " (" + details.PharmacyContactNumber + ")");
        Assert.Equal("Amoxicillin 500 mg capsule 500 mg Capsule, 30, 2 refills", details.MedicationName + " " + details.Strength + " " + details.Units + " " + details.DosageForm + ", " + details.Quantity + ", " + details.Refills + " refills");
        Assert.Equal(new DateTime(2026, 1, 2), details.LastFillDate);
        // MessageId is the incoming message that the response relates to; the queued response is
        // found by it below, written without dashes.
        Assert.Equal(new Guid("9a9a9a9a-0000-0000-0000-000000000001"), details.MessageId);

        var medication = new Guid("9d9d9d9d-0000-0000-0000-000000000001");
        // The response carries the 3 refills approved here, while the renewed medication row ends
        // up holding 2.
        RefillResult approved = host.Call<IRefillEngine, RefillResult>(session,
            s => s.Approve(new ApprovedRefillRequest { Request = first, Refills = 3, MedicationUniqueIdToRenew = medication, Note = "OK" }, Guid.NewGuid()));
        Assert.True(approved.Succeeded, string.Join("; ", approved.Errors));
        XmlDocument response = Queued("RefillResponse", "9a9a9a9a000000000000000000000001");
        Assert.Equal("mailto:1234567.ncpdp@surescripts.com", Text(response, "/Message/Header/To"));
        Assert.Equal("OK", Text(response, "//RefillResponse/Response/ApprovedWithChanges/Note"));
        Assert.Equal("3", Text(response, "//RefillResponse/MedicationPrescribed/Refills/Quantity"));
        // The pharmacy's prescription number is carried back from the request into the response.
        Assert.Equal("RX-1001", Text(response, "//RefillResponse/RxReferenceNumber"));
        Assert.Equal("A", host.Scalar("SELECT status FROM erx_refill_request WHERE request_id = '9b9b9b9b-0000-0000-0000-000000000001'"));
        Assert.Equal("2", host.Scalar("SELECT rx_refills FROM patient_medication WHERE renew_parent_id = '" + medication + "'"));
        // Approval also completes the request's workflow task.
        Assert.Equal("Y", host.Scalar("SELECT task_completed FROM user_todo_list WHERE task_id = '9c9c9c9c-0000-0000-0000-000000000001'"));

        RefillResult denied = host.Call<IRefillEngine, RefillResult>(session,
            s => s.Deny(new DeniedRefillRequest { Request = second, Reason = enumSureScriptsDenyReason.eREFILL_TOO_SOON, Note = "Too early" }, Guid.NewGuid()));
        Assert.True(denied.Succeeded, string.Join("; ", denied.Errors));
        XmlDocument denial = Queued("RefillResponse", "9a9a9a9a000000000000000000000002");
        // The deny reason enum is written as its SureScripts code.
        Assert.Equal("AD", Text(denial, "//RefillResponse/Response/Denied/DenialReasonCode"));
        Assert.Equal("D", host.Scalar("SELECT status FROM erx_refill_request WHERE request_id = '9b9b9b9b-0000-0000-0000-000000000002'"));
        // The denial creates a patient email whose file path is location plus '/' plus file name,
        // and that file's text names the reason.
        string notice = (string)host.Scalar("SELECT location || '/' || email_file FROM patient_email WHERE email_id = (SELECT email_id FROM erx_refill_request WHERE request_id = '9b9b9b9b-0000-0000-0000-000000000002')");
        Assert.Contains("DENIED (Refill requested too soon)", System.IO.File.ReadAllText(notice));

        // Exactly the two requests handled here have left the pending count.
        Assert.Equal(before - 2, host.Call<IErxDataAccess, int>(session, s => s.GetPendingRefillsCount(Patty, Lee)));
    }

    [Fact]
    public void RefillsOfControlledSubstancesAndOfNoFillsAreRefused()
    {
        Guid session = LoginAsLee();
        // Only the two ids are set; the engine reads the rest of the request from the database.
        var request = new RefillRequest { RequestId = new Guid("9b9b9b9b-0000-0000-0000-000000000003"), WorkflowTaskId = new Guid("9c9c9c9c-0000-0000-0000-000000000003") };
        Assert.Equal(new[] { "Refills of schedule 2 controlled substances cannot be approved electronically." },
            host.Call<IRefillEngine, RefillResult>(session, s => s.Approve(new ApprovedRefillRequest { Request = request, Refills = 1 }, Guid.NewGuid())).Errors);
        // With zero fills, only the fill-count error comes back, not the schedule 2 one.
        Assert.Equal(new[] { "At least one fill must be approved." },
            host.Call<IRefillEngine, RefillResult>(session, s => s.Approve(new ApprovedRefillRequest { Request = request, Refills = 0 }, Guid.NewGuid())).Errors);
        // Neither refusal touched the request: its status is still a database null.
        Assert.Equal(DBNull.Value, host.Scalar("SELECT status FROM erx_refill_request WHERE request_id = '9b9b9b9b-0000-0000-0000-000000000003'"));

        // Patty's chart holds no medication of the requested NDC; the request is denied all the same.
        RefillResult denied = host.Call<IRefillEngine, RefillResult>(session,
            s => s.Deny(new DeniedRefillRequest { Request = request, Reason = enumSureScriptsDenyReason.eREFILL_TOO_SOON, Note = "" }, Guid.NewGuid()));
        Assert.True(denied.Succeeded, string.Join("; ", denied.Errors));
        Assert.Equal("D", host.Scalar("SELECT status FROM erx_refill_request WHERE request_id = '9b9b9b9b-0000-0000-0000-000000000003'"));
    }

    [Fact]
    public void SureScriptsReaderReadsTheHeaderAndFoldsTransactionSupport()
    {
        var doc = new XmlDocument();
        // An imported message row supplies the XML, queried with the same namespace binding that
        // Text uses.
        doc.LoadXml((string)host.Scalar("SELECT msg_xml FROM surescripts_msg_import WHERE message_id = '9a9a9a9a-0000-0000-0000-000000000001'"));
        var nsm = new XmlNamespaceManager(doc.NameTable);
        nsm.AddNamespace("s", doc.DocumentElement.NamespaceURI);

        // The enrollment version decides which header flags are read: the default-constructed
        // reader below leaves TestMessageInd and AuthenticateInd false on the same header.
        var reader = new XMLReaderBase(enumEnrollmentType.Version8);
        RoutingInfo header = reader.ReadHeader(doc.SelectSingleNode("/s:Message/s:Header", nsm));
        Assert.Equal(new Guid("9a9a9a9a-0000-0000-0000-000000000001"), header.MessageId);
        Assert.Equal("mailto:1234567.ncpdp@surescripts.com", header.From);
        Assert.True(header.TestMessageInd);
        Assert.Equal(new DateTime(2026, 1, 5, 10, 0, 0), header.SentTime);
        // The TransactionSupport element is reduced to a single string value.
        Assert.Equal("9", reader.ReadTransactionSupport(doc.SelectSingleNode("//s:Prescriber/s:TransactionSupport", nsm)));

        RoutingInfo legacy = new XMLReaderBase().ReadHeader(doc.SelectSingleNode("/s:Message/s:Header", nsm));
        Assert.False(legacy.TestMessageInd);
        Assert.False(legacy.AuthenticateInd);
    }
}
