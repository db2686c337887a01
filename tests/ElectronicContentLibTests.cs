/*
 * Drives the electronic content library service. It lists a patient's documents, fetches their
 * files from the file system or from a separate database, and checks the faults raised when page
 * rendering is refused. Tests point document and page rows at files they write under a new temp
 * folder, by updating the location columns directly. Preferences that move file storage into a
 * database are deleted in a finally block. The preference cache is cleared both before and after,
 * so the change takes effect at once and doesn't outlast the test.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using GalraNo.Contract.ElectronicContentLib;
using GalraNo.Contract.ImageProcessor;
using GalraNo.Contract.Mobile.ElectronicContentLib;
using GalraNo.Contract.Mobile.UserSecurity;
using GalraNo.Contract.Vault;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.DataAccess.ECLPatient;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Core;
using Xunit;

/// <summary>
/// Shares the "host" collection's Host and doesn't run in parallel with the other classes in it.
/// </summary>
[Collection("host")]
public class ElectronicContentLibTests
{
    /// <summary>
    /// Ids of patients, a document and an ICS document held in the database; tests read these rows
    /// and repoint their file locations.
    /// </summary>
    private static readonly Guid Dora = new Guid("dddddddd-0000-0000-0000-000000000001");
    private static readonly Guid Ed = new Guid("dddddddd-0000-0000-0000-000000000002");
    private static readonly Guid VisitNote = new Guid("dddddddd-d0c0-0000-0000-000000000001");
    private static readonly Guid Card = new Guid("dddddddd-1c50-0000-0000-000000000001");
    private readonly Host host;

    public ElectronicContentLibTests(Host host)
    {
        this.host = host;
    }

    private Guid Login()
    {
        var session = Guid.NewGuid();
        Assert.True(host.Call<IUserSecurityManager, bool>(session, s => s.Login("jdoe", "ENC-secret", "00001", "0001", Guid.Empty, Guid.Empty, "Europe/Oslo")));
        return session;
    }

    /// <summary>
    /// Copies the returned stream in full inside the call and hands back its bytes, so callers
    /// compare plain byte arrays.
    /// </summary>
    private byte[] Fetch(Guid session, FetchRequest request)
    {
        return host.Call<IElectronicContentLibManager, byte[]>(session, s =>
        {
            var copy = new MemoryStream();
            s.FetchFile(request).FileByteStream.CopyTo(copy);
            return copy.ToArray();
        });
    }

    [Fact]
    public void ListsThePatientsDocumentsAndFetchesTheirFiles()
    {
        Guid session = Login();

        // Dora's chart spans the practices, so her EHR documents are those of the session's practice.
        PatientDocument docs = host.Call<IElectronicContentLibManager, PatientDocument>(session, s => s.GetPatientDocs(Dora));
        EHRPatientDocument note = docs.EHRPatDocs.Single();
        Assert.Equal("Visit note", note.Description);
        Assert.Equal(DocumentSignOffStatus.SignedOff, note.SignOffStatus);
        Assert.Equal(12, note.PermPos);
        Assert.Equal(new[] { "Notes" }, note.Categories);
        EHRPatientImage image = docs.EHRPatImg.Single();
        Assert.Equal(new[] { "Photos" }, image.Categories);

        // The deleted ICS document is left out; the deleted page is not counted; the categories come from ng_get_images.
        ICSPatientDocument card = docs.ICSPatDocs.Single();
        Assert.Equal("Insurance card", card.MasterDescription);
        Assert.Equal(2, card.PageCount);
        Assert.Equal(DocumentSignOffStatus.Pending, card.SignOffStatus);
        Assert.Equal(new[] { "Insurance" }, card.Categories);

        // Ed's chart is of one practice, so all his EHR documents are listed.
        Assert.Equal("Consult", host.Call<IElectronicContentLibManager, PatientDocument>(session, s => s.GetPatientDocs(Ed)).EHRPatDocs.Single().Description);

        // Files asked for in their stored format come as they are, from the file system.
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(Path.Combine(folder, "0001"));
        File.WriteAllText(Path.Combine(folder, "0001", "visit.doc"), "visit note");
        File.WriteAllText(Path.Combine(folder, "p2.png"), "page two");
        // The document's file sits at location plus sub_location, here the folder's 0001
        // subfolder. The page rows get an empty sub_location, so their files sit in the folder
        // itself.
        host.Execute("UPDATE patient_documents SET location = '" + folder + "', sub_location = '0001' WHERE document_id = '" + VisitNote + "'");
        host.Execute("UPDATE page SET location = '" + folder + "', sub_location = '' WHERE document_id = '" + Card + "'");
        Assert.Equal("visit note", System.Text.Encoding.ASCII.GetString(Fetch(session, new FetchRequest { EntityId = VisitNote, repository = DocumentRepository.EHRDocument, FrameNbr = 1, ContentFormat = FileFormat.NativeDataFile })));
        // Frame 2 asks for the second page, whose file is p2.png.
        Assert.Equal("page two", System.Text.Encoding.ASCII.GetString(Fetch(session, new FetchRequest { EntityId = Card, repository = DocumentRepository.ICSDocument, FrameNbr = 2, ContentFormat = FileFormat.ICSPXML })));

        // A patient with any indexed document, EHR document or image is listed: Ed has only an EHR document.
        Assert.Equal(new[] { Dora, Ed }, host.Call<IElectronicContentLibManager, Guid[]>(session, s => s.PatientIds(string.Empty).ToArray()).Intersect(new[] { Dora, Ed }).OrderBy(id => id));
    }

    [Fact]
    public void AFileStoredInADatabaseComesFromTheDatabaseThatItsLocationNames()
    {
        Guid session = Login();
        string vault = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        // Writes the file's bytes into binarydatadoc under the document's id, in a new database
        // file; the fetch below must read them from there.
        using (var db = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, "Data Source=" + vault))
        {
            db.ExecuteNonQuery("INSERT INTO binarydatadoc (binaryid, binarydata) VALUES (@id, @data)", new SmartParam("@id", VisitNote), new SmartParam("@data", System.Text.Encoding.ASCII.GetBytes("stored note")));
        }

        // Points the main database connection string at the new file and turns on database
        // storage.
        host.Execute("INSERT INTO universal_preferences VALUES ('MainDbConnectionString', 'Data Source=" + vault + "'); INSERT INTO system_preferences VALUES ('DoEnableDbStorage', '1')");
        // ListCache keeps loaded lists in a private static dictionary named Loaded. Clearing it
        // through reflection makes the service read the preferences just inserted.
        var cache = (IDictionary)typeof(ListCache).GetField("Loaded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        cache.Clear();
        try
        {
            Assert.Equal("stored note", System.Text.Encoding.ASCII.GetString(Fetch(session, new FetchRequest { EntityId = VisitNote, repository = DocumentRepository.EHRDocument, FrameNbr = 1, ContentFormat = FileFormat.NativeDataFile })));
        }
        finally
        {
            host.Execute("DELETE FROM universal_preferences WHERE item_name = 'MainDbConnectionString'; DELETE FROM system_preferences WHERE item_name = 'DoEnableDbStorage'");
            // Cleared again after the rows are deleted, so later tests reload the preferences
            // without them.
            cache.Clear();
        }
    }

    [Fact]
    public void PageImagesAndConversionsStopAtTheLicenceRefusal()
    {
        Guid session = Login();
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(Path.Combine(folder, "0001"));
        // The file exists, so the faults below don't come from a missing file.
        File.WriteAllText(Path.Combine(folder, "0001", "visit.doc"), "visit note");
        host.Execute("UPDATE patient_documents SET location = '" + folder + "', sub_location = '0001' WHERE document_id = '" + VisitNote + "'");

        // Rendering a page, counting pages and converting to PDF all fault.
        Assert.ThrowsAny<FaultException>(() => host.Call<IElectronicContentLibManager, int>(session, s => s.GetEHRDocumentPage(new EHRDocumentPageRequest { DocumentId = VisitNote, PageNumber = 1 }).TotalPages));
        Assert.ThrowsAny<FaultException>(() => host.Call<IElectronicContentLibManager, int>(session, s => s.GetEHRDocumentPageCount(VisitNote)));
        Assert.ThrowsAny<FaultException>(() => Fetch(session, new FetchRequest { EntityId = VisitNote, repository = DocumentRepository.EHRDocument, FrameNbr = 1, ContentFormat = FileFormat.PDF }));
        // The service's log file, under Logs beside the program, holds the reason for the refusal.
        string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "GalraNo.log"));
        Assert.Contains("GetEHRDocumentPage - an error occured retreiving the ehr document page: The solution key for solution 'GalraNo' is refused", log);
    }

    [Fact]
    public void PagesOfADocumentInSequenceWithoutTheDeleted()
    {
        // Calls the data access class directly, without a session or service call.
        Assert.Equal(new[] { "p1.png", "p2.png" }, new ECLPatientDataAccess().GetPagesForDocument(Card).Select(p => p.FileName).ToArray());
    }
}
