/*
 * Tests the document imaging data access services. It covers the rule that finds which document
 * types a user may open, the insert, save, read and delete flow of batches, documents, pages and
 * index values, and the lookups of document masters and of persons by their numbers. No test here
 * logs in: enterprise and practice are passed as arguments or set on the records. Insert returns
 * the stored record with its new id, which the later calls use. A deleted document can still be
 * read by id, with DeleteInd "Y", while a deleted batch can no longer be read at all.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.ICS;
using GalraNo.DataAccess.ICS;
using Xunit;

[Collection("host")]
public class DocumentImagingTests
{
    /// <summary>
    /// Seeded ids: the two persons, Ivy's visit, the consent and licence document types, and one
    /// index field of each type.
    /// </summary>
    private static readonly Guid Ivy = new Guid("a4000000-0000-0000-0000-000000000001");
    private static readonly Guid Kay = new Guid("a4000000-0000-0000-0000-000000000002");
    private static readonly Guid IvyVisit = new Guid("a4000000-0000-0000-0000-0000000000e1");
    private static readonly Guid Consent = new Guid("a4000000-0000-0000-0000-0000000000d1");
    private static readonly Guid Licence = new Guid("a4000000-0000-0000-0000-0000000000d2");
    private static readonly Guid ConsentField = new Guid("a4000000-0000-0000-0000-0000000000f1");
    private static readonly Guid LicenceField = new Guid("a4000000-0000-0000-0000-0000000000f2");

    private readonly Host host;

    public DocumentImagingTests(Host host)
    {
        this.host = host;
    }

    [Fact]
    public void AccessibleDocumentTypesNeedTheViewBitInThePractice()
    {
        // Group 1 has bit 2 for referrals; group 2's bits (1 and 5) lack it; group 3 is another practice.
        Guid[] types = host.Call<IRules, Guid[]>(Guid.NewGuid(), s => s.GetUserAccessibleDocTypes(7, "00001", "0001").ToArray());
        Assert.Equal(new[] { new Guid("aaaaaaaa-0000-0000-0000-000000000001") }, types);
        // An empty practice id makes the service fault, which reaches the caller as a
        // FaultException.
        Assert.ThrowsAny<FaultException>(() => host.Call<IRules, Guid[]>(Guid.NewGuid(), s => s.GetUserAccessibleDocTypes(7, "00001", string.Empty).ToArray()));
    }

    [Fact]
    public void BatchesDocumentsPagesAndIndexValuesGoThroughTheDriverOfTheDatabaseVersion()
    {
        Guid s = Guid.NewGuid();
        // A default Batch goes in and comes back with its BatchID set. LockUserID is then saved
        // and read back by that id.
        Batch batch = host.Call<IBatchDataAccess, Batch>(s, b => b.Insert(new Batch()));
        batch.LockUserID = 50;
        host.Call<IBatchDataAccess>(s, b => b.Save(batch));
        Assert.Equal(50, host.Call<IBatchDataAccess, Batch>(s, b => b.GetByID(batch.BatchID)).LockUserID);

        // Two consent forms of Ivy, the first scanned in the batch and filed under her visit, and one of Kay.
        Document[] docs = new[] { Ivy, Ivy, Kay }.Select((person, n) =>
        {
            // n is the position in the person array, so DocNumber and Description run from 1 to 3.
            // Only the first document gets the batch id, and below it gets Ivy's visit as
            // encounter; the others pass null for both.
            Document doc = host.Call<IDocumentDataAccess, Document>(s, d => d.Insert(new Document { EnterpriseID = "00001", PracticeID = "0001", DocTypeID = Consent, DocNumber = n + 1, Description = "Consent " + (n + 1), BatchID = n == 0 ? batch.BatchID : (Guid?)null }));
            // Save takes the value, the document id, the person and an optional encounter. These
            // become the PersonID and EncID read back for the first document.
            host.Call<IIndexValueDataAccess>(s, i => i.Save(new IndexValue { DocFieldID = ConsentField }, doc.DocumentID, person, n == 0 ? IvyVisit : (Guid?)null));
            return doc;
        }).ToArray();
        docs[1].Description = "Consent, signed";
        host.Call<IDocumentDataAccess>(s, d => d.Save(docs[1]));
        // Only Ivy's two consent documents come back, in insert order, with the second one's saved
        // description. Kay's document is left out.
        Assert.Equal(new[] { "Consent 1", "Consent, signed" }, host.Call<IDocumentDataAccess, string[]>(s, d => d.GetDocumentByPersonID_DocTypeID(Ivy, Consent).Select(x => x.Description).ToArray()));
        IndexValue index = host.Call<IDocumentDataAccess, IndexValue[]>(s, d => d.GetIndexeValuesForDoc(docs[0].DocumentID).ToArray()).Single();
        Assert.Equal(new object[] { ConsentField, Ivy, IvyVisit }, new object[] { index.DocFieldID, index.PersonID, index.EncID });
        // The batch lists only the document that was given its id.
        Assert.Equal(docs[0].DocumentID, host.Call<IBatchDataAccess, Document[]>(s, b => b.GetDocuments(batch.BatchID).ToArray()).Single().DocumentID);
        host.Call<IBatchDataAccess>(s, b => b.Delete(batch));
        // Unlike a deleted document, a deleted batch makes GetByID fault instead of returning a
        // record.
        Assert.ThrowsAny<FaultException>(() => host.Call<IBatchDataAccess, Batch>(s, b => b.GetByID(batch.BatchID)));

        // The pages are inserted as numbers 2 and 3. The first is then renumbered to 1 and saved.
        Page first = host.Call<IPageDataAccess, Page>(s, p => p.Insert(new Page { DocumentID = docs[0].DocumentID, SequenceNbr = 2, FileName = "c1.tif" }));
        Page second = host.Call<IPageDataAccess, Page>(s, p => p.Insert(new Page { DocumentID = docs[0].DocumentID, SequenceNbr = 3, FileName = "c2.tif" }));
        first.SequenceNbr = 1;
        host.Call<IPageDataAccess>(s, p => p.Save(first));
        // Sets the page's FileName, Location and SubLocation, read back as the second to fourth
        // values of the assert below.
        host.Call<IPageDataAccess>(s, p => p.UpdatePageLocation(first.PageID, "c1.png", "store", "5000"));
        // Locking with true stores the station and product ids; locking again with false clears
        // LockStationID to null.
        host.Call<IPageDataAccess>(s, p => p.SetLock(first, "ST50", 5001, true));
        Page page = host.Call<IPageDataAccess, Page>(s, p => p.GetByID(first.PageID));
        Assert.Equal(new object[] { 1, "c1.png", "store", "5000", "ST50", 5001 }, new object[] { page.SequenceNbr, page.FileName, page.Location, page.SubLocation, page.LockStationID, page.LockProductID });
        host.Call<IPageDataAccess>(s, p => p.SetLock(first, "ST50", 5001, false));
        Assert.Null(host.Call<IPageDataAccess, Page>(s, p => p.GetByID(first.PageID)).LockStationID);
        // DeleteByID reports whether a row was removed: true the first time, false once the page
        // is gone. Only the first page is left on the document.
        Assert.True(host.Call<IPageDataAccess, bool>(s, p => p.DeleteByID(second.PageID)));
        Assert.False(host.Call<IPageDataAccess, bool>(s, p => p.DeleteByID(second.PageID)));
        Assert.Equal(new[] { first.PageID }, host.Call<IDocumentDataAccess, Guid[]>(s, d => d.GetPages(docs[0].DocumentID).Select(p => p.PageID).ToArray()));

        // GetByID still returns the deleted document, with DeleteInd "Y" and its enterprise and
        // practice kept. But it no longer appears among Ivy's consent documents.
        Assert.True(host.Call<IDocumentDataAccess, bool>(s, d => d.DeleteByID(docs[1].DocumentID)));
        Document deleted = host.Call<IDocumentDataAccess, Document>(s, d => d.GetByID(docs[1].DocumentID));
        Assert.Equal("Y 00001 0001", deleted.DeleteInd + " " + deleted.EnterpriseID + " " + deleted.PracticeID);
        Assert.Equal(new[] { docs[0].DocumentID }, host.Call<IDocumentDataAccess, Guid[]>(s, d => d.GetDocumentByPersonID_DocTypeID(Ivy, Consent).Select(x => x.DocumentID).ToArray()));
    }

    [Fact]
    public void DocumentMastersAndThePersonsThatIndexingFinds()
    {
        Guid s = Guid.NewGuid();
        // The practice's document types, listed by description.
        Assert.Equal(new[] { "Consent form", "Driver licence" }, host.Call<IDocumentMasterDataAccess, string[]>(s, m => m.GetDocMaster("00001", "0001").Select(x => x.Description).ToArray()));
        // Reading by id, by description and by number gives the matching type: 5002 is the licence
        // and 5001 the consent form.
        Assert.Equal(5002, host.Call<IDocumentMasterDataAccess, DocumentMaster>(s, m => m.GetByID(Licence)).DocTypeNbr);
        Assert.Equal(Licence, host.Call<IDocumentMasterDataAccess, DocumentMaster>(s, m => m.GetByDescription("Driver licence")).DocTypeID);
        Assert.Equal(Consent, host.Call<IDocumentMasterDataAccess, DocumentMaster>(s, m => m.GetByNbr(5001)).DocTypeID);
        Assert.Equal(new[] { LicenceField }, host.Call<IDocumentMasterDataAccess, Guid[]>(s, m => m.GetDocIndexes(Licence).Select(i => i.DocFieldID).ToArray()));
        Assert.Equal(LicenceField, host.Call<IDocumentMasterDataAccess, IndexValue>(s, m => m.GetDocIndex(Licence, LicenceField)).DocFieldID);
        // GetDocumentMasterList maps index field ids to the document types that hold them.
        Assert.Equal(new[] { Licence }, host.Call<IDocumentMasterDataAccess, Guid[]>(s, m => m.GetDocumentMasterList(new[] { LicenceField }).Select(x => x.DocTypeID).ToArray()));

        // Each lookup returns the person's Guid: by person number, by MRN and by encounter number.
        Assert.Equal(Kay, host.Call<IIndexValueDataAccess, Guid>(s, i => i.GetPersonIDByPersonNum("P5002")));
        Assert.Equal(Ivy, host.Call<IIndexValueDataAccess, Guid>(s, i => i.GetPersonIDByMRN("MRN5001")));
        Assert.Equal(Ivy, host.Call<IIndexValueDataAccess, Guid>(s, i => i.GetPersonIDByEncNum("5001")));
    }
}
